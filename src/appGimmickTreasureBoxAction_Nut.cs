/*
 * Waiting action of a treasure box. OnBegin plays the wait animation, faces the box right, sets
 * its upward speed from GetUpperPower, and turns damage hits off. Update turns damage hits back on
 * once the owner ignores gravity. For a treasure box it waits until the action timer passes 0.2
 * and a floor hit has occurred, and sets forward speed from GetForwardPower until then. Auto-open
 * boxes do not enable hits; they count delayOpenTime down and force death once it drops below
 * zero.
 */
using UnityEngine;

/// <summary>
/// アクションクラス.
/// </summary>
public class appGimmickTreasureBoxAction_Nut : appGimmickAction
{
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appGimmickTreasureBoxAction_Nut(appGimmick owner) :
		base("nut", Type.NUT, owner)
	{
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override void Update()
	{
		base.Update();

		// Nothing here runs after damage hits are enabled, so an auto-open box keeps counting down
		// because its hits stay off.
		if (m_Owner.IsDamageHitEnable() == false)
		{
			if (m_Owner.IsIgnoreGrv())
			{
				m_Owner.SetDamageHitEnable(true);
			}
			else
			{
				appGimmickTreasureBox owner_ = m_Owner as appGimmickTreasureBox;
				if (owner_ != null)
				{
					// ダメージが入るようになるのは最低時間が経過してから.
					if (m_Timer > 0.2f && m_Owner.IsFloorHitResult()) {
						bool autoOpen = owner_.IsAutoOpen();
						if (autoOpen) {
							owner_.delayOpenTime -= sysTimerManager.DeltaTime;
							if (owner_.delayOpenTime < 0.0f) {
								owner_.SetForceDead(true);
							}
						}
						else {
							m_Owner.SetDamageHitEnable(true);
						}
					} else {
						m_Owner.SetFowardSpeed(owner_.GetForwardPower());
					}
				}
			}
		}
	}

	/// <summary>
	/// 動作開始.
	/// </summary>
	public override void OnBegin()
	{
		base.OnBegin();

		m_Owner.PlayAnim(appGimmickAnim.NUT, 1.0f);

		appGimmickTreasureBox owner_ = m_Owner as appGimmickTreasureBox;

		m_Owner.SetMoveDircRight();
		// A non-treasure owner gets an upward speed of 0.
		m_Owner.SetUpperSpeed((owner_ != null) ? owner_.GetUpperPower() : 0.0f);

		m_Owner.SetDamageHitEnable(false);
	}

	/// <summary>
	/// 動作終了.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();
	}
}
