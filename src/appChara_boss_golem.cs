/*
 * Holds the golem's own actions. The bit death action plays "dead" and then destroys the bit's
 * GameObject once the golem is dead, and otherwise runs the gashadokuro death. The golem
 * condition-damage action redistributes the weak point when dizziness ends.
 */
using UnityEngine;

/// <summary>
/// ビットの死亡演出.
/// 本体が死んでいたら死亡アニメを再生して消えます.
/// </summary>
public class appBossActionBit_Dead : appGashaBossAction_Dead
{
    private bool alreadyDead;

    public appBossActionBit_Dead(appChara owner) : base(owner)
    { }

    public override void Update()
    {
        // Once "dead" has started, the base death no longer runs. The GameObject is destroyed when
        // that animation ends.
        if (alreadyDead)
        {
            // アニメーションが終了したら消えます。
            if ("dead" == m_Owner.GetAnim() && m_Owner.IsAnimEnd())
            {
                UnityEngine.Object.Destroy(m_Owner.gameObject);
            }
            return;
        }

        appCharaBossBit bit = m_Owner as appCharaBossBit;
        // Unity's bool conversion is false for null or destroyed objects, so a missing or
        // destroyed golem keeps the base death running.
        if (bit && bit.golem && bit.golem.IsDead())
        {
            m_Owner.PlayAnim("dead");
            alreadyDead = true;
        }
        else
        {
            base.Update();
        }
    }

    public override void OnBegin()
    {
        appCharaBossBit bit = m_Owner as appCharaBossBit;
        if (bit != null)
        {
            bit.FlagStatic = true;
        }

        base.OnBegin();
    }
}

/// <summary>
/// 機械仕掛けのゴーレム対応の状態異常ダメージ.
/// </summary>
public class appBossActionGolem_ConditionDamage : appBossAction_ConditionDamage
{
    public appBossActionGolem_ConditionDamage(appChara owner) : base(owner)
    { }

    protected override void _Dizzy_End()
    {
        base._Dizzy_End();
        appCharaBossGolem golem = m_Owner as appCharaBossGolem;
        // After the dizzy ends, the weak point is cleared and reassigned to a random living bit.
        if (golem)
            golem.ResetWeakPoint();
    }
}
