/// <summary>
/// 喰らい判定(動かない)
/// </summary>
public class appBossAction_Nut : appBossAction
{
    /// <summary>
    /// Registers the action as "nut" with Type.NUT; the move attack requests this type when the
    /// boss hits a wall or floor.
    /// </summary>
    public appBossAction_Nut( appChara owner ) : base( "nut", Type.NUT, owner )
    {
        
    }

    /// <summary>
    /// 初期化。
    /// </summary>
    public override bool Initialize( sysActionController controller )
    {
        if (base.Initialize(controller) == false)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 破棄。
    /// </summary>
    public override void Release()
    {
        base.Release();
    }

    /// <summary>
    /// 更新処理。
    /// </summary>
    public override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// アクションチェンジ可能チェック。遷移先に対して。
    /// </summary>
    public override bool IsActionChangeTo(Type actionType)
    {
        // Defers entirely to the base checks.
        return base.IsActionChangeTo(actionType);
    }


    /// <summary>
    /// アクションチェンジ可能チェック。遷移もとに対して。
    /// </summary>
    public override bool IsActionChangeFrom(Type actionType)
    {
        return base.IsActionChangeFrom(actionType);
    }

    /// <summary>
    /// 挙動に入る前の処理。
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();

        // Once the boss has appeared, NUT starts only if it is not already playing, so entering
        // again does not restart it.
        if( this.bossActGrp.IsAppeared() )
        {
            if (m_Owner.GetAnim() != appCharaAnim.NUT)
            {
                m_Owner.PlayAnim(appCharaAnim.NUT, 1.0f);
            }
        }
        else
        {
            // 出現中。
            string animName = appCharaAnim.NUT;

            // While the boss is still appearing, "appear_loop" is used when the owner has it,
            // otherwise NUT, and it is always restarted.
            if( m_Owner.HasAnim( "appear_loop" ) )
            {
                animName = "appear_loop";
            }

            m_Owner.PlayAnim(animName, 1.0f);
        }
    }

    /// <summary>
    /// 挙動から抜けた後の処理。
    /// </summary>
    public override void OnEnd()
    {
        base.OnEnd();
    }
}
