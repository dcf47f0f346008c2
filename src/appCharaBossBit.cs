/*
 * Runs one golem bit on top of the gashadokuro boss. It adds a floating move and its own death
 * action, marks itself OPTION_NOT_BOSS with no weak point, and turns action-group resets and all
 * camera focus pushes and pops into no-ops.
 */
using UnityEngine;

[AddComponentMenu( "Scripts/Objects/Chara/Boss/necromancer/appCharaBossBit" )]
public class appCharaBossBit : appCharaBossGashadokuro
{
    /// <summary>
    /// Set by appCharaBossGolem.InitializeWeakPoint and read by appBossActionBit_Dead to tell
    /// whether the golem is dead.
    /// </summary>
    public appCharaBossGolem golem { get; set; }
    protected override void SetupAction()
    {
        base.SetupAction();

        if (m_Action != null)
        {
            // 戦闘演出
            m_Action.Add( (int)appBossAction.Type.FLOATING, new appBossAction_MoveAirSpline( this ) );

            // 死亡演出
            m_Action.Add(appBossAction.Type.DEAD, new appBossActionBit_Dead(this));
        }
        // Falling is switched off and the not-boss option set after the actions are registered.
        SetFall(false);
        bossElem.SetOption( appObjectElement.OPTION_NOT_BOSS );

        NoWeakPoint();
    }

    /// <summary>
    /// アクショングループのリセット処理.
    /// </summary>
    /// 待機中にリセットしてはならない
    public override void ResetActionGroup()
    {
    }


    /// <summary>
    /// 死亡開始.
    /// </summary>
    protected override void OnDead()
    {
        ReleaseUiLifeGauge();

        sysMonoSingleton<sysSecurityLog>.instance.AddEnemyKillNum(this);

        //ボス特有リソースの開放
        m_Condition.Clear();
        SetDamageHitEnable(false);

        // A bit that was never displayed forces the OBJECT_DEAD gambit and destroys its element at
        // once. The death action is still requested afterwards.
        if (!isEnableDisp)
        {// 出现していない
            UpdateGambitForce(appGambitCondition.Type.OBJECT_DEAD);
            m_ElementBase.Destroy();
        }

        ReleaseUiAttackCount();

        m_CountDownEnabled = false;
        m_DeadPos = this.GetPos();
        RequestDeadAction();
    }

    //カメラスコープを操作しない（するとお互いの影響で解けてしまう。）
    public override void CameraPushFocus()
    {
    }
    public override void CameraPopFocus()
    {
    }

    public override void CameraPushDizzy()
    {
    }

    public override void CameraPopDizzy()
    {
    }

    public override void CameraPushAnger()
    {
    }

    public override void CameraPopAnger()
    {
    }
}
