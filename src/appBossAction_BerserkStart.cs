/*
 * Runs a boss berserk-start action. On begin it loads condition entries from the action's work
 * parameters, applies every BERSERK-type entry at once and pushes the berserk camera. The entries
 * left in the list are applied to the boss when the action's animation ends, and the neutral
 * action is then requested. On end the boss element's berserk values are reset and the camera
 * state pushed at begin is popped, so OnBegin and OnEnd work as a pair.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//==============================================================================
/**
 * appBossAction_BerserkStart
 */
//==============================================================================
public class appBossAction_BerserkStart : appBossAction
{
    /// <summary>
    /// Condition entries copied from the work parameters. OnBegin removes the BERSERK entries it
    /// applies, so the animation-end pass in Update only sees the others.
    /// </summary>
    private List<appCondition.ParamInfo> m_ConditionParamInfoList = new List<appCondition.ParamInfo>();
    
    //--------------------------------------------------------------------------
    /**
     * constructor
     */
    //--------------------------------------------------------------------------
    public appBossAction_BerserkStart(appCharaBoss owner)
        : base("berserkStart", Type.BERSERK_START, owner)
    {
    }

    //--------------------------------------------------------------------------
    /**
     * constructor
     */
    //--------------------------------------------------------------------------
    public appBossAction_BerserkStart(string name, Type actType, appCharaBoss owner)
        : base(name, actType, owner)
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

        if( m_Owner.IsAnimEnd() )
        {
            for (int i = 0; i < m_ConditionParamInfoList.Count; i++)
            {
                // Non-BERSERK entries are applied only here, after the owner's animation has
                // finished, not when the action begins.
                boss.condition.Add(boss.element, m_ConditionParamInfoList[i]);
            }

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

        appBossActionWorkInfo workInfo = GetWork() as appBossActionWorkInfo;
        if (workInfo != null)
        {
            appBossActionWorkInfoParam.BerserkStartParam actParam = workInfo.actParam as appBossActionWorkInfoParam.BerserkStartParam;
            if (actParam != null && actParam.conditionParamList != null && actParam.conditionParamList.Count > 0)
            {
                // The list is replaced only when the parameters carry a non-empty list. Otherwise
                // the entries left from an earlier run stay and are reused.
                m_ConditionParamInfoList.Clear();
                m_ConditionParamInfoList.AddRange(actParam.conditionParamList);
            }
        }

        // Each BERSERK entry is applied at begin and removed from the list, so the animation-end
        // pass in Update does not apply it a second time.
        for (int i = 0; i < m_ConditionParamInfoList.Count; i++)
        {
            if (m_ConditionParamInfoList[i].type == appCondition.Type.BERSERK)
            {
                boss.condition.Add(boss.element, m_ConditionParamInfoList[i]);
                m_ConditionParamInfoList.RemoveAt(i);
                i--;
                if (i < 0)
                {
                    i = 0;
                }
            }
        }

        if (boss != null)
        {
            boss.CameraPushBerserk();
        }
    }

    //--------------------------------------------------------------------------
    /**
     * End
     */
    //--------------------------------------------------------------------------
    public override void OnEnd()
    {
        base.OnEnd();

        // Berserk values are reset only when the boss element is an appBossElement; for other
        // element types nothing is reset.
        appBossElement element = boss.element as appBossElement;
        if (element != null)
        {
            element.ResetBerserkValues();
        }

        if (boss != null)
        {
            // Pops the camera state pushed by CameraPushBerserk in OnBegin.
            boss.CameraPopBerserk();
        }
    }
}
