/*
 * Detects the end of action m_iValue on a boss action-group owner. Each read records in lastAction
 * whether that action is running, so reading enabled changes state, and each end is reported by
 * one read only. An end is a different current action after action N was seen. It can also be the
 * group going inactive while the boss is not in a damaged condition.
 */
using UnityEngine;

public class appGambitCondition_ObjectActionEnd : appGambitCondition_ObjectInt
{
	/// <summary>
	/// Set while action N was current at the last read; an end is reported only after this has been
	/// set.
	/// </summary>
	private bool	lastAction = false;

	public appGambitCondition_ObjectActionEnd()
	{
	}

	public override bool enabled
	{
		get
		{
			bool	act_end = false;

			appObjectElement	objElem = m_ObjectElement;
			if(objElem != null){
				appCharaBossActGrp	boss = objElem.GetOwner() as appCharaBossActGrp;
				if(boss){
					sysActionGroupController.ActionGroupParam	act_grp = appGambitCondition.GetInterruptActGrp(boss);
					if(act_grp != null){
						if(act_grp.isActive){
							sysActionGroup	currentActGrp = act_grp.currentActGrp;
							if(currentActGrp != null){
								// While action N keeps running, the result stays false and only
								// the flag is refreshed.
								if(currentActGrp.actId == m_iValue){
									lastAction = true;
								}
								else if(lastAction){
									lastAction = false;

									act_end = true;
								}
							}
						}
						else if(lastAction){
							lastAction = false;

							// A stop caused by damage clears the flag without reporting an end, so
							// that end of the action is never reported.
							if(!boss.IsConditionDamaged){
								// ダメージモーションでなければ終了
								act_end = true;
							}
						}
					}
				}
			}

			return act_end;
		}
	}

	public override string ToString()
	{
		if(m_ObjectElement == GetElement()){
			if(m_iValue > 0) {
				return "自身のアクション" + m_iValue + "が終わったら";
			}

			return "自身のアクションが終わったら";
		}
		else if(m_ObjectElement != null){
			if(m_iValue > 0) {
				return m_ObjectElement.GetName() + "のアクション" + m_iValue + "が終わったら";
			}

			return m_ObjectElement.GetName() + "のアクションが終わったら";
		}
		return "XのアクションNが終わったら";
	}
}
