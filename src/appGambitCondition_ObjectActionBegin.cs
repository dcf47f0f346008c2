/*
 * Holds while the target's owner is an appCharaBossActGrp whose interrupt action group is active
 * and running the group with actId m_iValue. It stays true for as long as that group runs, not
 * only at its start. Owners of other types, an inactive group or a missing current group all give
 * false. The description omits the number when m_iValue is 0 or less.
 */
using UnityEngine;

public class appGambitCondition_ObjectActionBegin : appGambitCondition_ObjectInt
{
	public appGambitCondition_ObjectActionBegin()
	{
	}

	public override bool enabled
	{
		get
		{
			bool	act_begin = false;

			appObjectElement	objElem = m_ObjectElement;
			if(objElem != null){
				appCharaBossActGrp	boss = objElem.GetOwner() as appCharaBossActGrp;
				if(boss){
					// The interrupt group is looked up on each read, so a boss with no action
					// group behaviour simply yields false.
					sysActionGroupController.ActionGroupParam	act_grp = appGambitCondition.GetInterruptActGrp(boss);
					if(act_grp != null && act_grp.isActive){
						sysActionGroup	currentActGrp = act_grp.currentActGrp;
						if(currentActGrp != null){
							act_begin = (currentActGrp.actId == m_iValue);
						}
					}
				}
			}

			return act_begin;
		}
	}
	public override string ToString()
	{
		if(m_ObjectElement == GetElement()){
			if(m_iValue > 0) {
				return "自身のアクション" + m_iValue + "が始まったら";
			}

			return "自身のアクションが始まったら";
		}
		else if(m_ObjectElement != null){
			if(m_iValue > 0) {
				return m_ObjectElement.GetName() + "のアクション" + m_iValue + "が始まったら";
			}

			return m_ObjectElement.GetName() + "のアクションが始まったら";
		}
		return "XのアクションNが始まったら";
	}
}
