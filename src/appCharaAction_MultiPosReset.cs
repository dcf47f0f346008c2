using System;
using UnityEngine;

/// <summary>
/// Action(Multi). 位置リセット(強制移動).
/// </summary>
public class appCharaAction_MultiPosReset : appCharaAction_PosReset
{
	/// <summary>
	/// リセット位置.
	/// </summary>
	private Vector3 m_ResetPos;
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appCharaAction_MultiPosReset(appChara owner) : base("posreset", Type.POSRESET, owner)
	{
		
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// 移動更新.
	/// </summary>
	protected override void UpdatePhase_On()
	{
		base.UpdatePhase_On();

		// The move and attack targets are set to the reset point so the follow logic does not pull
		// the character back.
		m_OwnerMulti.SetMovePoint(m_Pos);
		m_OwnerMulti.SetAttackPoint(m_Pos);
		
		//! 位置設定.
		m_OwnerMulti.SetPos(m_OwnerMulti.GetMovePoint());
	}

	/// <summary>
	/// リセット座標取得.
	/// </summary>
	protected override Vector3 GetResetPos()
	{
		//! 受信位置.
		return(m_ResetPos);
	}
	
	/// <summary>
	/// アクションイベント.
	/// </summary>
	public override void OnAction(object obj)
	{
		appBattleEventData_ObjectActionPosDirc eventData = (appBattleEventData_ObjectActionPosDirc)obj;
		if(eventData != null){
			//! 位置.
			m_ResetPos = eventData.pos;
		}
	}

	/// <summary>
	/// 開始イベント.
	/// </summary>
	public override void OnBegin()
	{
		base.OnBegin();
	}

	/// <summary>
	/// 終了イベント.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();
	}
}
