using UnityEngine;

/*
 * 衝撃
 */
public class appBossAction_ConditionDamage_Harpy : appBossAction_ConditionDamage
{    
    /// <summary>
    /// Height recorded when dizziness begins, so the harpy can fly back to it after recovering.
    /// </summary>
    float fallHeight;

    //===================================================================

    public appBossAction_ConditionDamage_Harpy(appChara owner) : base(owner)
    {
    }

    private static readonly string ANIM_FALL = "dizzy_fall";
    private static readonly string ANIM_LAND = "dizzy_land";

    /*
     * めまい更新
     */
    protected override void _Dizzy_Update()
    {
        // Phases 0, 5, 10, 15, 20 run in order: fall, land, dizzy loop, recover, return to flight
        // or NUT.
        switch(m_Phase)
        {
            case 0:
                if(m_Owner.IsAnimEnd() == true)
                {
                    // boss is dereferenced here before the null check below.
                    boss.SetFall(true);

                    m_Owner.PlayAnim(ANIM_FALL, 1.0f);
                    m_Phase = 5;

                    if (boss != null)
                    {
                        boss.ResetDizzy(type);
                    }
                }
                break;

            case 5:             // 着地
                // Phase 5 waits for floor contact however long the fall takes.
                if(boss.GetFloorHitResult().isHit == true)
                {
                    m_Owner.PlayAnim(ANIM_LAND, 1.0f);
                    m_Phase = 10;
                }
                break;

            case 10:
                if (m_Owner.IsAnimEnd() == true)
                {
                    appSoundManager.instance.PlaySE(DIZZY_SE_NAME);
                    m_Owner.PlayAnim(appCharaAnim.DIZZY_LOOP, 1.0f);
                    m_Phase = 15;
                }
                break;

            case 15:
                // The loop lasts until the condition is removed from the owner.
                if(m_Owner.condition.HasType(m_ConditionType) == false)
                {
                    m_Phase = 20;
                    m_Owner.PlayAnim(appCharaAnim.DIZZY_END, 1.0f);
                }
                else
                {
                    UpdateDizzySE();
                }
                break;

            case 20:
                if (m_Owner.IsAnimEnd() == true)
                {
                    appCharaBossHarpy harpy = m_Owner as appCharaBossHarpy;
                    // A harpy returns to its recorded height; any other boss goes to NUT.
                    if(harpy)
                    {
                        harpy.SetFly(fallHeight);
                    }
                    else
                    {
                        m_Owner.RequestAction(appBossAction.Type.NUT);
                    }
                }
                break;
        }

        // Runs every frame in every phase, not only during the loop.
        UpdateDizzyTimer();
    }

    protected override void _Dizzy_Begin()
    {
        base._Dizzy_Begin();

        appCharaBossHarpy harpy = m_Owner as appCharaBossHarpy;
        if (harpy)
        {
            // For a non-harpy owner fallHeight stays 0, though it is not used in that case.
            fallHeight = harpy.GetPos().y;
        }
    }
}
