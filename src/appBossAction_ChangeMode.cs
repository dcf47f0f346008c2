/*
 * Switches the boss to another battle mode at the end of a transition animation. OnBegin reads the
 * next mode name, display flip flag, angle offset and fall flag from the work parameters. Update
 * requests the neutral action once the animation ends. OnEnd passes the stored values to
 * ChangeBattleMode before it runs the base end logic.
 */
using UnityEngine;
using System;

//==============================================================================
/**
 * appBossAction_ChangeMode
 *
 * 行動モード変更
 *
 */
//==============================================================================

public class appBossAction_ChangeMode : appBossAction
{
    private string          m_NextMode = string.Empty;
    private bool            m_IsDispFlipHH = false;
    private float           m_AngleOffset = 0f;
    private bool            m_OnModeIsFall = false;

    //--------------------------------------------------------------------------
    /**
     * constructor
     */
    //--------------------------------------------------------------------------
    public appBossAction_ChangeMode(appCharaBoss owner)
        : base("changeMode", Type.CHANGE_MODE, owner)
    {
    }

    //--------------------------------------------------------------------------
    /**
     * Update
     */
    //--------------------------------------------------------------------------
    public override void Update()
    {
        base.Update();

        if ( m_Owner.IsAnimEnd())
        {
            boss.RequestActionNeutral();
        }
    }

    //--------------------------------------------------------------------------
    /**
     * begin
     */
    //--------------------------------------------------------------------------
    public override void OnBegin()
    {
        base.OnBegin();
        // Only the mode name is cleared on each run. Without parameters, the flip, angle and fall
        // values keep what an earlier run stored, and the mode passed on end is empty.
        m_NextMode = string.Empty;

        appBossActionWorkInfo workInfo = GetWork() as appBossActionWorkInfo;
        if (workInfo != null)
        {
            appBossActionWorkInfoParam.ChangeModeParam actParam = workInfo.actParam as appBossActionWorkInfoParam.ChangeModeParam;
            if( actParam != null )
            {
                m_NextMode = actParam.nextMode;
                m_IsDispFlipHH = actParam.isDispFlipHH;
                m_AngleOffset = actParam.angleOffset;
                m_OnModeIsFall = actParam.isFall;
            }
        }
    }

    //--------------------------------------------------------------------------
    /**
     * end
     */
    //--------------------------------------------------------------------------
    public override void OnEnd()
    {
        // The mode is changed here, before base.OnEnd, using the values captured in OnBegin rather
        // than any read at end time.
        boss.ChangeBattleMode(m_NextMode, m_IsDispFlipHH, m_AngleOffset, m_OnModeIsFall );

        base.OnEnd();
    }
}
