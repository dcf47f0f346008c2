/*
 * Knockback reaction for a networked character, reusing one execution object for the action's
 * lifetime. OnAction sets the move and attack points, the facing and the hit stop, and reads the
 * knockback mode and direction from the event's work values, then starts the run. Update asks for
 * NUT as soon as the run reports it has finished. OnEnd ends the run and clears m_EnableAction, so
 * the next entry again needs an event.
 */
using System;
using UnityEngine;

/// <summary>
/// Action(Multi). ノックバック.
/// </summary>
public class appCharaAction_MultiNockback : appCharaAction
{
	/// <summary>
	/// スタートイベント許可.
	/// </summary>
	protected bool m_EnableAction = false;

	/// <summary>
	/// ノックバック.
	/// </summary>
	protected appCharaAction_Nockback.Execute m_Nockback = new appCharaAction_Nockback.Execute();
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appCharaAction_MultiNockback(appChara owner) : base("nockback", Type.NOCKBACK, owner)
	{
		// The same execution object is bound to the owner once and reused by every knockback.
		m_Nockback.SetOwner(owner);
		
		SetSame(true);

		//! マルチ攻撃アクションオーナー.
		m_OwnerMulti = owner as appCharaMultiPlayer;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override bool Initialize(sysActionController controller)
	{
		if(!base.Initialize(controller)){
			return(false);
		}

		return(true);
	}
	
	/// <summary>
	/// 解放.
	/// </summary>
	public override void Release()
	{
		base.Release();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override void Update()
	{
		base.Update();

		//! ノックバック.
		if(!m_Nockback.Update()){
			// A false result from the run means it has finished.
			m_Owner.RequestAction(appCharaAction.Type.NUT);
			return;
		}
	}

	/// <summary>
	/// 遷移要求チェック(動作中の更新に影響するため注意).
	/// </summary>
	public override bool IsActionChangeTo(appCharaAction.Type actionType)
	{
		if(!base.IsActionChangeTo(actionType)){
			return(false);
		}

		return(true);
	}

	/// <summary>
	/// 遷移要求チェック(動作中の更新に影響するため注意).
	/// </summary>
	public override bool IsActionChangeFrom(appCharaAction.Type actionType)
	{
		if(!base.IsActionChangeFrom(actionType)){
			return(false);
		}
		
		//! ハードキャンセル.
		if(actionType == appCharaAction.Type.GUARD){
			return(false);
		}

		//! ハードキャンセル.
		if(actionType == appCharaAction.Type.ANGER
		|| actionType == appCharaAction.Type.BLOW
		|| actionType == appCharaAction.Type.DEAD
		|| actionType == appCharaAction.Type.START){
			// Entry is refused from GUARD, ANGER, BLOW, DEAD or START, when the owner lacks a
			// DAMAGE clip, or before OnAction has run.
			return(false);
		}

		if(!m_Owner.HasAnim(appCharaAnim.DAMAGE)){
			return(false);
		}

		if(!m_EnableAction){
			return(false);
		}

		return(true);
	}
	
	/// <summary>
	/// アクションイベント.
	/// </summary>
	public override void OnAction(object obj)
	{
		appBattleEventData_ObjectActionPosDirc eventData = (appBattleEventData_ObjectActionPosDirc)obj;
		if(eventData != null){
			// Without the immediate flag, only the move point changes; the element's position is
			// not set here.
			m_OwnerMulti.SetMovePoint(eventData.pos);
			m_OwnerMulti.SetAttackPoint(eventData.pos);

			if(eventData.isDircRight){
				m_Owner.SetDispDircRight();
			}else{
				m_Owner.SetDispDircLeft();
			}

			if(eventData.work != null){
				if(eventData.work.Length >= 1){
					// Values are hundredths, so work[0] = 50 gives a 0.5 hit stop.
					m_OwnerMulti.SetMultiHitStop(eventData.work[0] * 0.01f);
				}
			
				if(eventData.work.Length >= 3){
					// work[1] is cast directly to the mode enum. Begin runs before SetDirc, so the
					// direction is applied to a run that has already started.
					m_Nockback.SetMode((appCharaAction_Nockback.Execute.Mode)eventData.work[1]);
					m_Nockback.Begin();

					// Only a value of 1 means right; any other value means left.
					m_Nockback.SetDirc((eventData.work[2] == 1)? Vector3.right : Vector3.left);
				}
			}
		}

		// This is set even when eventData is null.
		m_EnableAction = true;
	}

	/// <summary>
	/// 開始イベント.
	/// </summary>
	public override void OnBegin()
	{
		base.OnBegin();

		m_Owner.PlayAnim(appCharaAnim.DAMAGE, 1.0f);

		//! 操作時間リセット.
		m_Owner.ResetOperationTime();
	}

	/// <summary>
	/// 終了イベント.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();
		
		// Ends the shared run so the next knockback starts fresh.
		m_Nockback.End();

		m_EnableAction = false;
	}
}
