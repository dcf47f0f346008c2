//--------------------------------------------------------------------------
// ボスの待機用メッセージ.
//--------------------------------------------------------------------------
//［Header］
//［Source］
//--------------------------------------------------------------------------
// Include.
//--------------------------------------------------------------------------
using System;
using UnityEngine;

/// <summary>
/// クラス.
/// </summary>
public class appBossAction_SerialNut : appBossAction
{
	//## クラス ##
	//## 変数 ##
	//## プロパティ ##
	//## 変数(static) ##
	//## 関数(static) ##
	//## 関数 ##

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appBossAction_SerialNut( appChara owner ) : base("serial_nut", appBossAction.Type.SERIAL_NUT, owner )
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
	public override bool IsActionChangeTo( appBossAction.Type actionType )
	{
		//親の処理をよぶ.
		return base.IsActionChangeTo(actionType);
	}

	/// <summary>
	/// アクション変更可能か(先からチェックされる場合).
	/// </summary>
	/// <<!>> 派生先で制御しながらオーバーライドされることを想定した設計.
	public override bool IsActionChangeFrom( appBossAction.Type actionType )
	{
		//親の処理をよぶ.
		return base.IsActionChangeFrom(actionType);
	}

	/// <summary>
	/// 開始処理.
	/// </summary>
	public override void OnBegin()
	{
		//親の処理をよぶ.
		base.OnBegin();

		// A serial wait skips the animation change, so whatever is playing continues.
		appBossAction_Attack.ToNutInfo info = GetWork() as appBossAction_Attack.ToNutInfo;

		if( info != null && info.isSerial )
		{
			return;
		}

		// Before the boss has appeared, it idles in "appear_loop" when that animation exists,
		// otherwise in NUT.
		if( bossActGrp.IsAppeared() )
		{
			// Avoids restarting NUT when it is already playing, which would reset the animation.
			if( m_Owner.GetAnim() != appCharaAnim.NUT )
			{
				m_Owner.PlayAnim( appCharaAnim.NUT, 1f );
			}
		}
		else
		{
			string anim = appCharaAnim.NUT;
			if( m_Owner.HasAnim( "appear_loop" ) )
			{
				anim = "appear_loop";
			}
			m_Owner.PlayAnim( anim, 1f );
		}

	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	/// <<!>> 派生先で制御しながらオーバーライドされることを想定した設計.
	public override void OnEnd()
	{
		//親の処理をよぶ.
		base.OnEnd();
	}

}
