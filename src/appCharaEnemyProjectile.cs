/*
 * An enemy component that adds a projectile attack action to the actions the base class sets up,
 * and otherwise passes its calls to the base unchanged. Its per-frame update does nothing until
 * the character is initialized, and nothing while it is paused.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Objects/Enemy/appCharaEnemyProjectile")]

// 敵キャラクタークラス.
public class appCharaEnemyProjectile : appCharaEnemy
{
	// コンストラクタ.
	public appCharaEnemyProjectile() { }
	
	/*
	 * 
	 * Unityクラスのメソッド.
	 * 
	 */
	// 起動後1回だけ.
	protected override void Awake()
	{
		base.Awake();
	}

	// 初期化処理.
	public override void InitializeMulti()
	{
	}

	// 開放時の処理.
	public override void Release()
	{
		base.Release();
	}

	// フレーム毎の更新前処理.
	protected override void Update()
	{
		// Returning first means none of the base per-frame work runs before initialization or
		// during a pause.
		if (!this.isInitialized || this.isPaused) return;

		base.Update();
	}

	// 攻撃力の取得.
	public override float GetAtk()
	{
		return base.GetAtk();
	}

	// ギミック攻撃力を取得.
	public override float GetAtkGimmick()
	{
		return base.GetAtkGimmick();
	}

	/*
	 * 
	 * libClass用メソッド.
	 * 
	 */
	// ライフの設定.
	public override void SetLife(float life, bool force)
	{
		base.SetLife(life, force);
	}


	/*
	 *
	 * appCharaMultiクラスのメソッド.
	 *
	 */
	// アクション設定.
	protected override void SetupAction()
	{
		base.SetupAction();

		if (m_Action != null)
		{
			// Adding the action only when the base has created the action list keeps a missing
			// list from throwing. The added action waits for the projectile, fires, and then hands
			// control back to NUT.
			m_Action.Add(new appCharaEnemyProjectileAction_Attack(this));
		}
	}

	// 死亡時の処理.
	protected override void OnDead()
	{
		base.OnDead();
	}
	
	// ダメージ：ライフ減算のみ.
	public override void OnDamageLifeDown(appObject.DamageMessageRegister msgReg, float damage)
	{
		base.OnDamageLifeDown(msgReg, damage);
	}
}
