/*
 * The hero character on the home screen, which idles in NUT and plays ATTACK at random intervals
 * of 5 to 8 seconds. It sets its type in Awake, starts the timer when initialized, and shows
 * itself with NUT once loading finishes.
 */
using UnityEngine;
using System;
/// <summary>
/// ホームキャラ(プレイヤー).
/// </summary>
[AddComponentMenu("Scripts/Ui/Home/Chara/appHomeCharaPlayer")]
public class appHomeCharaPlayer : appHomeChara
{
	private float m_ElapseThink = 0.0f;
	private float m_ThinkInterval = 1.0f;

	public override string ToString()
	{
		return "homePlayer_" + GetId();
	}

	protected override void Awake()
	{
		base.Awake();
		// HERO is set before Initialize runs, so SetupData does not take the KOBUN branch and
		// loads real data.
		m_CharaType = CharaType.HERO;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override bool Initialize(int lv, string charaId)
	{
		if (base.Initialize(lv, charaId) == false)
		{
			return false;
		}
		ResetThink();
		return true;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public bool Initialize(int lv, string charaId, int kobunNum)
	{
		if (base.Initialize(lv, charaId) == false)
		{
			return false;
		}
		ResetThink();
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
	protected override void Update()
	{
		if (isInitialized == false || isPaused == true)
		{
			return;
		}
		// The base Update repeats these checks and then advances loading or runs UpdateAi.
		base.Update();
	}

	/// <summary>
	/// AI更新.
	/// </summary>
	protected override void UpdateAi()
	{
		m_ElapseThink += sysTimerManager.DeltaTime;
		// For example, with an interval of 6.2, ATTACK plays after 6.2 seconds and a new interval
		// is drawn. In between, NUT is restarted whenever a clip ends.
		if (m_ElapseThink >= m_ThinkInterval)
		{
			ResetThink();
			PlayAnim(appCharaAnim.ATTACK);
		}
		else
		{
			if (IsAnimEnd() && GetAnim() != appCharaAnim.NUT)
			{
				PlayAnim(appCharaAnim.NUT);
			}
		}
	}

	private void ResetThink()
	{
		m_ElapseThink = 0.0f;
		// Draws a float between 5 and 8 seconds.
		m_ThinkInterval = UnityEngine.Random.Range(5.0f, 8.0f);
	}

	/// <summary>
	/// 子分作成.
	/// </summary>
	public override void CreateKobun()
	{
	}

	/// <summary>
	/// ステート終了.
	/// </summary>
	protected override void StateSetup_End(sysStateMachine state)
	{
		base.StateSetup_End(state);

		// Makes sure the character is shown and starts the idle clip as soon as loading completes.
		SetDisp(true);
		PlayAnim(appCharaAnim.NUT);
	}
}
