/*
 * Backstep for a networked character. OnAction snaps the owner to the received position, stores it
 * as the move and attack point, and turns the display direction to match the event.
 */
using System;

/// <summary>
/// Action(Multi). バックステップ.
/// </summary>
public class appCharaAction_MultiBackStep : appCharaAction_BackStep
{
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appCharaAction_MultiBackStep(appChara owner) : base(owner)
	{
		//! マルチ攻撃アクションオーナー.
		m_OwnerMulti = owner as appCharaMultiPlayer;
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
