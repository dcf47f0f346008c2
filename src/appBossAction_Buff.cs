/*
 * Runs a boss buff action that applies a list of conditions to the boss once its animation has
 * finished. OnBegin copies the condition entries from the action's work parameters into a held
 * list. When the owner's animation ends, Update applies every held entry to the boss element and
 * then requests the neutral action.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class appBossAction_Buff : appBossAction
{
    /// <summary>
    /// Held between OnBegin and the animation's end. Only a non-empty parameter list replaces it,
    /// so otherwise the previous run's entries are applied again.
    /// </summary>
    private List<appCondition.ParamInfo> m_ConditionParamInfoList = new List<appCondition.ParamInfo>();
    
    //--------------------------------------------------------------------------
    /**
     * constructor
     */
    //--------------------------------------------------------------------------
    public appBossAction_Buff(appCharaBoss owner)
        : base("buff", Type.BUFF, owner)
    {
    }

    //--------------------------------------------------------------------------
    /**
     * constructor
     */
    //--------------------------------------------------------------------------
    public appBossAction_Buff(string name, Type actType, appCharaBoss owner)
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

        // Nothing is applied while the animation is still playing, so the buff takes effect only
        // at its end.
        if(m_Owner.IsAnimEnd() )
        {
            for (int i = 0; i < m_ConditionParamInfoList.Count; i++)
            {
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
            appBossActionWorkInfoParam.BuffParam actParam = workInfo.actParam as appBossActionWorkInfoParam.BuffParam;
            if (actParam != null && actParam.conditionParamList != null && actParam.conditionParamList.Count > 0)
            {
                m_ConditionParamInfoList.Clear();
                m_ConditionParamInfoList.AddRange(actParam.conditionParamList);
            }
        }
    }
}
