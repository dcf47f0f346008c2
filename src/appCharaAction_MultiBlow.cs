/*
 * Launch reaction for a networked character. OnBegin plays BLOW_LOOP. OnAction snaps the position
 * and reads hit stop, travel direction and upward speed from the event's work values, which are
 * given in hundredths. While the loop plays, Update pushes the owner along m_Dirc. On landing it
 * switches to BLOW, creates a drop item and plays a sound, and once that clip ends it returns to
 * NUT. The owner is made invincible on every frame of the action.
 */
using System;
using UnityEngine;

/// <summary>
/// Action(Multi). 打ち上げ.
/// </summary>
public class appCharaAction_MultiBlow : appCharaAction
{
	/// <summary>
	/// 動作許可.
	/// </summary>
	protected bool m_EnableAction = false;
	
	/// <summary>
	/// 移動先.
	/// </summary>
	protected Vector3 m_Dirc = Vector3.zero;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appCharaAction_MultiBlow(appChara owner) : base("blow", Type.BLOW, owner)
	{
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

		//! ループ.
		if(m_Owner.GetAnim() == appCharaAnim.BLOW_LOOP){
			//! 着地したらダウン.
			if(m_Owner.GetUpperSpeedReq() == 0.0f && m_Owner.IsFloorHitResult()){
				// Landing means the requested upward speed is zero and the floor was hit. After
				// the switch to BLOW, later frames take the else branch and wait for that clip to
				// end.
				m_Owner.PlayAnim(appCharaAnim.BLOW, 1.0f);
				
				//! ドロップ生成.
				m_Owner.CreateDropItem(appCommonParam.DropType.BLOW);
				
				// The sound plays only on the default layer.
				if(m_Owner.IsDefaultLayer()){
					//! SE.
					appSoundManager.instance.PlaySE("dmgDown");
				}
			}

			//! 進行方向.
			m_Owner.SetFowardSpeed(2.5f);
			// Speed and direction are applied on every loop frame, including the landing frame.
			m_Owner.SetMoveDirc(m_Dirc);
		}else{
			if(m_Owner.IsAnimEnd()){
				m_Owner.RequestAction(appCharaAction.Type.NUT);
				return;
			}
		}

		//! 無敵.
		m_Owner.SetInvin(1);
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
		if(actionType == appCharaAction.Type.ANGER
		|| actionType == appCharaAction.Type.GUARD
		|| actionType == appCharaAction.Type.DEAD
		|| actionType == appCharaAction.Type.START){
			// Entry is refused from ANGER, GUARD, DEAD or START, when the owner lacks a BLOW_LOOP
			// clip, or before OnAction has run.
			return(false);
		}

		if(!m_Owner.HasAnim(appCharaAnim.BLOW_LOOP)){
			return(false);
		}

		if(!m_EnableAction){
			// m_EnableAction is set only by OnAction and cleared by OnEnd, so a blow needs a
			// received event each time.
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
			m_OwnerMulti.SetMovePoint(eventData.pos, true);
			m_OwnerMulti.SetAttackPoint(eventData.pos);

			if(eventData.work != null){
				if(eventData.work.Length >= 1){
					// For example, work[0] = 25 gives a hit stop of 0.25. SetMultiHitStop ignores
					// values of zero or less.
					m_OwnerMulti.SetMultiHitStop(eventData.work[0] * 0.01f);
				}
			
				// All five entries are needed. For example, work values 100, 0, 0 give m_Dirc (1,
				// 0, 0), and work[4] = 300 gives an upward speed of 3.0.
				if(eventData.work.Length >= 5){
					m_Dirc.x = eventData.work[1] * 0.01f;
					m_Dirc.y = eventData.work[2] * 0.01f;
					m_Dirc.z = eventData.work[3] * 0.01f;
					m_Owner.SetUpperSpeed(eventData.work[4] * 0.01f);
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

		m_Owner.PlayAnim(appCharaAnim.BLOW_LOOP, 1.0f);

		//! フラグ初期化.
		m_Owner.SetAirFlying(false);
		
		//! 操作時間リセット.
		m_Owner.ResetOperationTime();
	}

	/// <summary>
	/// 終了イベント.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();
		
		if(m_Owner.isAirMode){
			// OnBegin cleared air flying, so it is restored here if the owner is still in air
			// mode.
			m_Owner.SetAirFlying(true);
		}
		
		m_EnableAction = false;
	}
}
