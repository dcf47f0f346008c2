using System;
using UnityEngine;

/// <summary>
/// Action(Multi). 待機.
/// </summary>
public class appCharaAction_MultiNut : appCharaAction
{
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appCharaAction_MultiNut(appChara owner) : base("nut", Type.NUT, owner)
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

		// RUN plays while following a target; idle resumes once stopped.
		if(MultiPlayer_UpdateMove(appCharaAnim.RUN) == false){
			//! アニメーション.
			if(m_Owner.GetAnim() != appCharaAnim.NUT){
				m_Owner.PlayAnim(appCharaAnim.NUT, 1.0f);
			}
		}
	}

	/// <summary>
	/// 遷移要求チェック(動作中の更新に影響するため注意).
	/// </summary>
	public override bool IsActionChangeTo(appCharaAction.Type actionType)
	{
		return(base.IsActionChangeTo(actionType));
	}

	/// <summary>
	/// 遷移要求チェック(動作中の更新に影響するため注意).
	/// </summary>
	public override bool IsActionChangeFrom(appCharaAction.Type actionType)
	{
		return(base.IsActionChangeFrom(actionType));
	}
	
	/// <summary>
	/// 開始イベント.
	/// </summary>
	public override void OnBegin()
	{
		base.OnBegin();
		
		//! アニメーション.
		if(m_Owner.GetAnim() != appCharaAnim.NUT){
			m_Owner.PlayAnim(appCharaAnim.NUT, 1.0f);
		}
	}

	/// <summary>
	/// 終了イベント.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();
	}
}
