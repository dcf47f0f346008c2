/*
 * Adds a fuse spark to the projectile action. After the base setup, OnBegin attaches
 * "Eff_cannonspark01" to the owner's "cannon_eff01" child. The spark is stopped on the first
 * animation event, in OnEnd, or in Release.
 */
using UnityEngine;

/// <summary>
/// 発射台共通のアクションクラス.
/// </summary>
public class appGimmickAction_ProjectileCannon : appGimmickAction_Projectile
{
	private sysEffect m_FuseEffect = null;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appGimmickAction_ProjectileCannon(appGimmick owner) :
		base(owner)
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override bool Initialize(sysActionController controller)
	{
		if (!base.Initialize(controller)) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public override void Release()
	{
		base.Release();

		if (m_FuseEffect != null) {
			m_FuseEffect.Stop(true);
			m_FuseEffect = null;
		}
	}

	/// <summary>
	/// アニメーションイベント.
	/// </summary>
	public override void OnAnimation(sysAnimationEvent.Action action)
	{
		// エフェクトを止める.
		if (m_FuseEffect != null) {
			// The field is cleared after Stop, so whichever stop point runs later finds null and
			// does nothing.
			m_FuseEffect.Stop(true);
			m_FuseEffect = null;
		}
	}

	/// <summary>
	/// 動作開始.
	/// </summary>
	public override void OnBegin()
	{
		base.OnBegin();

		// 導火線エフェクト生成.
		GameObject ptMuzzle = NGUIUtil.FindChildAll(m_Owner.gameObject, "cannon_eff01");
		// This runs even when the base OnBegin has already requested NUT for lack of an attack
		// param.
		m_FuseEffect = appEffectFactory.Create("Eff_cannonspark01", ptMuzzle.transform, true, true);
	}

	/// <summary>
	/// 動作終了.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();

		// 導火線エフェクトを止める.
		if (m_FuseEffect != null) {
			m_FuseEffect.Stop(true);
			m_FuseEffect = null;
		}
	}
}
