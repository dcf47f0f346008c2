/*
 * Runs a gimmick's DEAD action. OnBegin records the ground height below the owner and turns off
 * the "geo_floor" geometry hit. If the owner is not displayed, its element is hidden, or it is
 * sleeping, the element is destroyed at once. Otherwise the death is shown with the "dead"
 * animation, a dead model, or a random X shake with the floor hit check off. Update destroys the
 * element when that animation ends; without the animation it waits until the owner has fallen far
 * enough below the recorded height. IsActionChangeTo returns false for NUT and passes every other
 * type to the base check.
 */
using UnityEngine;

/// <summary>
/// アクションクラス.
/// </summary>
public class appGimmickAction_Dead : appGimmickAction
{
	private float m_Height;
	private bool m_Animate;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appGimmickAction_Dead(appGimmick owner) :
		base("dead", Type.DEAD, owner)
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
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override void Update()
	{
		base.Update();

		// m_Animate is set in OnBegin and chooses which destroy condition applies here.
		if (m_Animate) {
			if (m_Owner.IsAnimEnd()) {
				m_Owner.element.Destroy();
			}
		} else {
			// The owner's top edge must drop more than 5 below the ground height read in OnBegin.
			// For example, with ground y 0 and body height 1, the element is destroyed once
			// position y is below -6.
			if ((m_Owner.GetPos().y + m_Owner.GetBodyHeight()) < (m_Height - 5f)) {
				m_Owner.element.Destroy();
			}
		}
	}

	/// <summary>
	/// 指定したアクションに遷移可能かどうかのチェック.
	/// </summary>
	/// <returns>指定のが遷移可能であれば true</returns>
	public override bool IsActionChangeTo(Type actionType)
	{
		switch (actionType) {
		case Type.NUT:
			return false;
		}

		return base.IsActionChangeTo(actionType);
	}
	public override bool IsActionChangeFrom(Type actionType)
	{
		return base.IsActionChangeFrom(actionType);
	}

	/// <summary>
	/// 動作開始.
	/// </summary>
	public override void OnBegin()
	{
		base.OnBegin();

		// This is read before the floor hit is turned off, and before any early return.
		m_Height = m_Owner.GetGroundDownPos().y;

		m_Owner.SetGeoHitEnable(false, "geo_floor");

		// The instant path still forces the OBJECT_DEAD gambit update before destroying, but it
		// skips sound, animation and effects.
		if (m_Owner.isEnableDisp == false ||
			m_Owner.element.IsDisp() == false ||
			m_Owner.element.IsOption(appObjectElement.OPTION_SLEEP)
		) {
			m_Owner.UpdateGambitForce(appGambitCondition.Type.OBJECT_DEAD);
			m_Owner.element.Destroy();
			return;
		}

		// enableShake is always true here, so the shake runs whenever there is neither a dead
		// animation nor dead model 0.
		bool enableShake = true;

		// 死亡SE.
		if (m_Owner.IsDefaultLayer()) {
			appSoundManager.instance.PlaySE("gimmickDead");
		}

		if (m_Owner.HasAnim(appGimmickAnim.DEAD))
		{
			m_Animate = true;
			m_Owner.PlayAnim(appGimmickAnim.DEAD, 1.0f);
		}
		else
		{
			m_Animate = false;

			if (m_Owner.HasDeadModel(0))
			{
				m_Owner.ChangeDeadModel(0);
			}
			else
			{
				if (enableShake) {
					m_Owner.shaker.Reset();
					// The integer Random.Range excludes its upper bound, so the random argument
					// runs from -0xffff up to 0xfffe.
					m_Owner.shaker.ShakeX(sysShaker.Type.RANDOM, UnityEngine.Random.Range(-0xffff, 0xffff), 0f, new Vector3(0.2f, 0f, 0f), 1f);
				}

				m_Owner.SetHitCheckFloor(false);
			}
		}

		m_Owner.UpdateGambitForce(appGambitCondition.Type.OBJECT_DEAD);

		if (m_Owner.element.IsOption(appObjectElement.OPTION_CHECKPOINT)) {
			appEffectFactory.Create("eff_towerclear", m_Owner.GetPosDrawOffset());
		}

		// Each "dead" effect spawns at the body center plus draw offset. Looping ones stop once
		// their time passes 1.0, once the owner is null, or once the owner leaves the DEAD action.
		appObjectData.EffectBase data = m_Owner.element.data.GetEffect("dead");
		if (data != null) {
			string[] names = data.GetEffectNames();
			if (names != null) {
				for (int i = 0; i < names.Length; i++) {
					sysEffect eff = appEffectFactory.Create(names[i], m_Owner.GetBodyCenter(0.2f) + m_Owner.GetDrawOffset());
					if (eff != null) {
						if (eff.IsLoopFlag()) {
							eff.SetEventUpdate((sysEffect eff_) => {
								if (eff_.GetTime() > 1.0f || m_Owner == null || m_Owner.GetActionType() != (int)appGimmick.ActionType.DEAD) {
									eff_.Stop();
								}
							});
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// 動作終了.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();
	}
}
