//--------------------------------------------------------------------------
// ボスの攻撃用メッセージ.
//--------------------------------------------------------------------------
//[Header]
//[Source]
//--------------------------------------------------------------------------
// Include.
//--------------------------------------------------------------------------
using System;
using UnityEngine;

/// <summary>
/// クラス.
/// </summary>
public class appZakoBossAction_Attack : appCharaAction_Attack
{
	//==============================
	// クラス.
	//==============================

	//==============================
	// 変数.
	//==============================

	//==============================
	// プロパティ.
	//==============================

	//==============================
	// 変数(static).
	//==============================

	//==============================
	// 関数(static).
	//==============================

	//==============================
	// 関数.
	//==============================

	/// <summary>
	/// コンストラクタ.
	/// </summary>
    public appZakoBossAction_Attack( appChara owner )
        : base( "syncAttack", appCharaAction.Type.ATTACK, owner )
	{
		// 次の攻撃を入れられる.
		m_EnableCombo = true;
	}

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appZakoBossAction_Attack( string name, appCharaAction.Type actType, appChara owner )
		: base( name, actType, owner )
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override bool Initialize( sysActionController controller )
	{
		//親の処理をよぶ.
		if( base.Initialize(controller) == false ){
			return false;
		}

		// 成功.
		return true;
	}

	/// <summary>
	/// リリース.
	/// </summary>
	public override void Release()
	{
		//親の処理をよぶ.
		base.Release();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override void Update()
	{
		//親の処理をよぶ.
		base.Update();
	}

	/// <summary>
	/// アクション変更可能か(自分からチェック).
	/// </summary>
	/// <<!>> 派生先で制御しながらオーバーライドされることを想定した設計.
	public override bool IsActionChangeTo( appCharaAction.Type actionType )
	{
		//親の処理をよぶ.
		if( base.IsActionChangeTo(actionType) == false )
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// アクション変更可能か(先からチェックされる場合).
	/// </summary>
	/// <<!>> 派生先で制御しながらオーバーライドされることを想定した設計.
	public override bool IsActionChangeFrom( appCharaAction.Type actionType )
	{
		//親の処理をよぶ.
		if( base.IsActionChangeFrom(actionType) == false )
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// 攻撃開始.
	/// ジャンプアタックからの演出もあるので自身の振る舞いは外で制御.
	/// </summary>
	protected override bool PlayAttackAnm( appObject.AttackParam attackParam, bool combo )
	{
		// アタック再生.
		if( base.PlayAttackAnm( attackParam, combo ) == false )
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// アニメーションが通知して来たら発行する.
	/// </summary>
	/// <param name="action">アニメーションイベント設定.</param>
	/// <<!>> 派生先で制御しながらオーバーローバーライドされることを想定した設計.
	public override void OnAnimation( sysAnimationEvent.Action action )
	{
		//親の処理をよぶ.
		base.OnAnimation( action );
	}

	/// <summary>
	/// AttackParamが取得できない時に発行される.
	/// </summary>
	public override void OnNullAttackParam()
	{
		//親の処理をよぶ.
		base.OnNullAttackParam();
	}

	/// <summary>
	/// 開始処理.
	/// </summary>
	/// <<!>> 派生先で制御しながらオーバーローバーライドされることを想定した設計.
	public override void OnBegin()
	{
		//親の処理をよぶ.
		base.OnBegin();
	}

	/// <summary>
	/// アクションに変更された.
	/// </summary>
	public override void OnChanged()
	{
		// Every change into this state is broadcast, so the other players replay the same attack.
		SendAction();
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	/// <<!>> 派生先で制御しながらオーバーローバーライドされることを想定した設計.
	public override void OnEnd()
	{
		//親の処理をよぶ.
		base.OnEnd();
	}

	/// <summary>
	/// ボスの同期アクションの発動.
	/// </summary>
	public override void SendAction()
	{
		// The cast gives null for non-boss owners, and that null is passed on as is.
		appCharaBoss.ConnectSyncAction( m_Owner as appCharaBoss, (int)actionType );
	}
}
