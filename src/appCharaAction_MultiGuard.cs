/*
 * Guard for a networked character. OnBegin plays the DEFENCE clip. Nockback starts a fresh
 * knockback run, and Update advances it each frame until it reports completion, then moves the
 * owner toward its move point. While the owner is action-paused, Update does nothing after the
 * base update.
 */
using System;
using UnityEngine;

/// <summary>
/// Action(Multi). ガード.
/// </summary>
public class appCharaAction_MultiGuard : appCharaAction
{
	/// <summary>
	/// ノックバック.
	/// </summary>
	private appCharaAction_Nockback.Execute m_Nockback = null;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appCharaAction_MultiGuard(appChara owner) : base("guard", Type.GUARD, owner)
	{
		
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
		
		if(m_Owner.IsActionPause()){
			// A pause also stops the knockback and movement.
			return;
		}

		//! ノックバック.
		if(m_Nockback != null){
			if(!m_Nockback.Update()){
				// Update returning false marks the run as finished, and the reference is dropped.
				m_Nockback = null;
			}
		}

		MultiPlayer_UpdateMove(null);
	}

	/// <summary>
	/// ガード中の後方ノックバック.
	/// </summary>
	public void Nockback(appCharaAction_Nockback.Execute.Mode mode)
	{
		//! アビリティによる後方ノックバック無効.
		if(m_Owner.isAlly && m_Owner.ability.HasType(appAbility.Type.ACTION_GUARD_NOKCBACK)){
			// An ally with the ACTION_GUARD_NOKCBACK ability ignores guard knockback.
			return;
		}

		// Each call replaces any run in progress with a new one.
		m_Nockback = new appCharaAction_Nockback.Execute();
		m_Nockback.SetOwner(m_Owner);
		m_Nockback.SetMode(mode);
		m_Nockback.Begin();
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

		return(true);
	}

	/// <summary>
	/// 開始イベント.
	/// </summary>
	public override void OnBegin()
	{
		base.OnBegin();

		//! アニメーション.
		m_Owner.PlayAnim(appCharaAnim.DEFENCE, 1.0f);
	}

	/// <summary>
	/// 終了イベント.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();
		// Any unfinished knockback is discarded when the guard ends.
		m_Nockback = null;
	}
}
