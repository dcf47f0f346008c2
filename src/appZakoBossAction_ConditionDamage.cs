//--------------------------------------------------------------------------
// ボスのブロー遷移アクション用メッセージ.
//--------------------------------------------------------------------------
//[Header]
//[Source]
//--------------------------------------------------------------------------
// Include.
//--------------------------------------------------------------------------
using UnityEngine;

/// <summary>
/// クラス.
/// </summary>
public class appZakoBossAction_ConditionDamage : appCharaAction_ConditionDamage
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
    public appZakoBossAction_ConditionDamage( appChara owner )
            : base( owner )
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
	/// ダメージ処理更新.
	/// </summary>
	protected override void _Dizzy_Update()
	{
		// ダメージ値を見て遷移できれば.
		if( m_Phase == 0 && m_Owner.IsAnimEnd() )
		{
			// Dizziness is reset only at the end of the first phase's animation, before the base
			// advances the phase.
			appCharaBoss boss = m_Owner as appCharaBoss;

			if( boss != null )
			{
				boss.ResetDizzy( this.type );
			}
		}

		base._Dizzy_Update();
	}

	/// <summary>
	/// アクションに変更された.
	/// </summary>
	public override void OnChanged()
	{
		// Each change into this stun is broadcast to the other players.
		SendAction();
	}

	/// <summary>
	/// ボスの同期アクションの発動.
	/// </summary>
	public override void SendAction()
	{
		appCharaBoss.ConnectSyncDizzy( m_Owner as appCharaBoss, (int)actionType );
	}
}
