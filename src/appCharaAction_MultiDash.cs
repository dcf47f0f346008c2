using System;

/// <summary>
/// Action(Multi). 移動.
/// </summary>
public class appCharaAction_MultiDash : appCharaAction
{
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appCharaAction_MultiDash(appChara owner) : base("dash", Type.DASH, owner)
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

		// A false return means the character is not moving, so the dash falls back to the idle
		// clip.
		if(MultiPlayer_UpdateMove(appCharaAnim.DASH) == false){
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

		// The dash registers its own attack info, so dash contact can deal DASH damage.
		SetAttackInfo(appObject.DamageType.DASH, "dash");

		m_Owner.CreateEffect_Dash("eff_dashA", null, UnityEngine.Vector3.left);
	}

	/// <summary>
	/// 終了イベント.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();
	}
}
