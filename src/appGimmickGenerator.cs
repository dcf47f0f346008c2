/*
 * A gimmick that spawns instances on a timer while gambit commands allow it. OnGambitEvent turns
 * spawning on for ATTACK_1 to ATTACK_3. It turns spawning off for ESCAPE and the three NUT
 * commands, and leaves the flag alone for ACTION_1 to ACTION_6 and any other type. UpdateAi clears
 * the flag when the element is inactive, not displayed or sleeping. While spawning is off the
 * timer is held at zero, so each restart waits a full generator interval.
 */
using UnityEngine;

/// <summary>
/// ギミックジェネレーター生成.
/// </summary>
[AddComponentMenu("Scripts/Objects/Gimmick/appGimmickGenerator")]
public class appGimmickGenerator : appGimmick
{
	protected bool m_ActionStart;
	protected float m_Timer;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appGimmickGenerator()
	{
	}

	/// <summary>
	/// 初期化前処理.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// マルチ用初期化.
	/// </summary>
	public override void InitializeMulti() {
	}

	public override void Release()
	{
		base.Release();
	}

	/// <summary>
	/// アクション設定.
	/// </summary>
	protected override void SetupAction()
	{
		base.SetupAction();
	}

	/// <summary>
	/// ギャンビットイベント.
	/// </summary>
	public override void OnGambitEvent(appGambitCommand.Type gambitType)
	{
		base.OnGambitEvent(gambitType);

		switch (gambitType) {
		case appGambitCommand.Type.ATTACK_1:		// 攻撃.
			m_ActionStart = true;
			break;
		case appGambitCommand.Type.ATTACK_2:
			m_ActionStart = true;
			break;
		case appGambitCommand.Type.ATTACK_3:
			m_ActionStart = true;
			break;
		case appGambitCommand.Type.ESCAPE:		// 逃げる.
			m_ActionStart = false;
			break;
		case appGambitCommand.Type.NUT_STOP:
			m_ActionStart = false;
			break;
		case appGambitCommand.Type.NUT_MOVE_LR:
			m_ActionStart = false;
			break;
		case appGambitCommand.Type.NUT_MOVE_RANGE_LR:
			m_ActionStart = false;
			break;
		case appGambitCommand.Type.ACTION_1:
			break;
		case appGambitCommand.Type.ACTION_2:
			break;
		case appGambitCommand.Type.ACTION_3:
			break;
		case appGambitCommand.Type.ACTION_4:
			break;
		case appGambitCommand.Type.ACTION_5:
			break;
		case appGambitCommand.Type.ACTION_6:
			break;
		}
	}

	/// <summary>
	/// AI更新.
	/// </summary>
	protected override void UpdateAi()
	{
		if (m_Element.IsActive() == false ||
			isEnableDisp == false ||
			m_Element.IsOption(appObjectElement.OPTION_SLEEP)
		) {
			// The flag is cleared, not just skipped, so after the element wakes a new ATTACK
			// command is needed before spawning resumes.
			m_ActionStart = false;
			return;
		}

		// 実行制御.
		if (m_ActionStart == false) {
			m_Timer = 0.0f;
			return;
		}

		// インスタンス生成.
		m_Timer += sysTimerManager.DeltaTime;
		if (m_Timer >= m_Element.generator.interval) {
			// The timer is reset only when InstantiateGen returns an instance. For example, with
			// an interval of 2, a failed spawn at 2.0 is retried on every later update until one
			// succeeds.
			if (m_Element.InstantiateGen() != null) {
				m_Timer = 0.0f;
			}
		}
	}
}
