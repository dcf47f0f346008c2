/*
 * Jump for a networked character; OnAction snaps the owner to the received position, stores it as
 * the move and attack point, and sets the facing from the event.
 */
using System;

/// <summary>
/// Action(Multi). ジャンプ.
/// </summary>
public class appCharaAction_MultiJump : appCharaAction_Jump
{
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appCharaAction_MultiJump(appChara owner) : base(owner)
	{
		
	}

	/// <summary>
	/// アクションイベント.
	/// </summary>
	public override void OnAction(object obj)
	{
		appBattleEventData_ObjectActionPosDirc eventData = (appBattleEventData_ObjectActionPosDirc)obj;
		if(eventData != null){
			m_OwnerMulti.SetMovePoint(eventData.pos, true);
			m_OwnerMulti.SetAttackPoint(eventData.pos);

			if(eventData.isDircRight){
				m_Owner.SetDispDircRight();
			}else{
				m_Owner.SetDispDircLeft();
			}
		}
	}
}
