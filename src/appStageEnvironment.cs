/*
 * Drives the fog, the ambient colour and two scene lights from a table of per-area settings. Setup
 * stores the table, finds the two lights as the first two children of the current scene's light
 * root, and applies area 0 at once. AreaSetup starts a change from one area index to another. Each
 * Update in the Changing state then blends all four parameter groups toward the next area after
 * each group's own start delay. Once all four finish, the state becomes Blink if any target group
 * blinks and Wait otherwise, and both states oscillate blinking groups between base and blink
 * values on a sine wave.
 */
using UnityEngine;

public class appStageEnvironment
{
	/// <summary>
	/// Wait is the first member and so the default: after Setup and before any AreaSetup, Update
	/// already runs the blinks of area 0 through StateWait.
	/// </summary>
	private enum State
	{
		Wait,
		Changing,
		Blink,
	}

	private State m_State;
	/// <summary>
	/// One completion flag per group; each group stops blending once its own rate reaches 1,
	/// independently of the others.
	/// </summary>
	private bool m_ChangeEndFog;
	private bool m_ChangeEndAmbient;
	private bool m_ChangeEndLight00;
	private bool m_ChangeEndLight01;
	/// <summary>
	/// Transitions and blinks write fog distances only to these fields; only UpdateParam sets the
	/// RenderSettings distances.
	/// </summary>
	private float m_FogStartDist;
	private float m_FogEndDist;
	/// <summary>
	/// Indices into m_AreaInfo; both are 0 after Setup and are replaced by AreaSetup.
	/// </summary>
	private int m_AreaIndexPrev;
	private int m_AreaIndexNext;
	/// <summary>
	/// Seconds since AreaSetup, shared by all four groups and compared with each group's StartTime.
	/// </summary>
	private float m_TimeChange;
	/// <summary>
	/// Per-group blink phase in seconds, wrapped by UpdateTime and zeroed when a transition ends in
	/// Blink.
	/// </summary>
	private float m_TimeBlinkFog;
	private float m_TimeBlinkAmbient;
	private float m_TimeBlinkLight00;
	private float m_TimeBlinkLight01;

	appStageSetting.AreaInfo[] m_AreaInfo;

	private Transform m_Light00Transform;
	private Light m_Light00;

	private Transform m_Light01Transform;
	private Light m_Light01;

	/// <summary>
	/// Indexes m_AreaInfo, so it needs Setup to have supplied the table first.
	/// </summary>
	public override string ToString() { return string.Format("appStageEnvironment_{0}_{1}", m_AreaInfo[m_AreaIndexPrev].mapId, m_AreaInfo[m_AreaIndexPrev].index); }

	/**
	 * 霧開始距離.
	 */
	public float FogStartDist { get { return m_FogStartDist; } set { m_FogStartDist = value; } }

	/**
	 * 霧終了距離.
	 */
	public float FogEndDist { get { return m_FogEndDist; } set { m_FogEndDist = value; } }

	/**
	 * エリアパラメータ更新.
	 */
	public void UpdateParam(appStageSetting.AreaInfo areaInfo)
	{
		// 霧オン、霧開始終了距離設定.
		RenderSettings.fog = true;
		// Applies one area's base values directly, with no blending.
		RenderSettings.fogStartDistance = areaInfo.fog00.Near;
		RenderSettings.fogEndDistance = areaInfo.fog00.Far;
		// Mirrors the applied distances so the FogStartDist and FogEndDist properties match
		// RenderSettings right after this call.
		m_FogStartDist = RenderSettings.fogStartDistance;
		m_FogEndDist = RenderSettings.fogEndDistance;
		// 霧色設定.
		RenderSettings.fogColor = areaInfo.fog00.BaseColor;
		// アンビエント設定.
		RenderSettings.ambientLight = areaInfo.ambient00.BaseColor;
		// Each light is optional: with no light root both stay null, and only fog and ambient are
		// applied.
		if (m_Light00 != null)
		{
			// ライト00色設定.
			m_Light00.color = areaInfo.light00.BaseColor;
			// ライト00強度設定.
			m_Light00.intensity = areaInfo.light00.Intensity;
			// ライト00回転設定.
			m_Light00Transform.rotation = Quaternion.Euler(areaInfo.light00.Rotate);
		}
		if (m_Light01 != null)
		{
			// ライト01色設定.
			m_Light01.color = areaInfo.light01.BaseColor;
			// ライト01強度設定.
			m_Light01.intensity = areaInfo.light01.Intensity;
			// ライト01回転設定.
			m_Light01Transform.rotation = Quaternion.Euler(areaInfo.light01.Rotate);
		}
	}

	public void Setup(appStageSetting.AreaInfo[] areaInfo)
	{
		m_AreaInfo = areaInfo;
		// エリア情報取得.
		m_AreaIndexPrev = 0;
		m_AreaIndexNext = 0;
		appScene scene = sysSceneManager.instance.current as appScene;
		if (scene != null)
		{
			GameObject lightRoot = scene.lightRoot;
			if (lightRoot != null)
			{
				// Needs the light root to have at least two children: child 0 drives light 00 and
				// child 1 drives light 01; a child without a Light leaves its field null, which
				// the null checks skip.
				m_Light00Transform = lightRoot.transform.GetChild(0);
				m_Light00 = m_Light00Transform.GetComponent<Light>();
				m_Light01Transform = lightRoot.transform.GetChild(1);
				m_Light01 = m_Light01Transform.GetComponent<Light>();
			}
		}
		// Applies area 0 immediately, so the array must hold at least one entry.
		UpdateParam(m_AreaInfo[0]);
	}

	/// <summary>
	/// Restarts the clock and all four completion flags; blending then starts from the prev area's
	/// configured values rather than from the values currently applied.
	/// </summary>
	public void AreaSetup(int prev, int next)
	{
		m_AreaIndexPrev = prev;
		m_AreaIndexNext = next;
		m_ChangeEndFog = false;
		m_ChangeEndAmbient = false;
		m_ChangeEndLight00 = false;
		m_ChangeEndLight01 = false;
		m_TimeChange = 0;
		m_State = State.Changing;
	}

	private void StateWait()
	{
		StateBlink();
	}

	private void StateChanging()
	{
		m_TimeChange += sysTimerManager.DeltaTime;
		appStageSetting.AreaInfo areaInfoPrev = m_AreaInfo[m_AreaIndexPrev];
		appStageSetting.AreaInfo areaInfoNext = m_AreaInfo[m_AreaIndexNext];
		if (m_ChangeEndFog == false)
		{
			appStageSetting.ParamFog paramFogPrev = areaInfoPrev.fog00;
			appStageSetting.ParamFog paramFogNext = areaInfoNext.fog00;
			// Until the target area's StartTime passes, the group keeps its current values; delay
			// and duration both come from the target area.
			if (m_TimeChange >= paramFogNext.StartTime)
			{
				float elapsedTime = m_TimeChange - paramFogNext.StartTime;
				// Example: StartTime 1, AnimateTime 2 and m_TimeChange 2 give rate 0.5, the
				// midpoint; from m_TimeChange 3 on, the rate clamps to 1 and the group is marked
				// done.
				float rate = elapsedTime / paramFogNext.AnimateTime;
				if (rate >= 1)
				{
					rate = 1;
					m_ChangeEndFog = true;
				}
				RenderSettings.fogColor = Color.Lerp(paramFogPrev.BaseColor, paramFogNext.BaseColor, rate);
				// Distances go only to the fields, not to RenderSettings.
				m_FogStartDist = Mathf.Lerp(paramFogPrev.Near, paramFogNext.Near, rate);
				m_FogEndDist = Mathf.Lerp(paramFogPrev.Far, paramFogNext.Far, rate);
			}
		}

		if (m_ChangeEndAmbient == false)
		{
			appStageSetting.ParamAmbient paramAmbientPrev = areaInfoPrev.ambient00;
			appStageSetting.ParamAmbient paramAmbientNext = areaInfoNext.ambient00;
			if (m_TimeChange >= paramAmbientNext.StartTime)
			{
				float elapsedTime = m_TimeChange - paramAmbientNext.StartTime;
				float rate = elapsedTime / paramAmbientNext.AnimateTime;
				if (rate >= 1)
				{
					rate = 1;
					m_ChangeEndAmbient = true;
				}
				RenderSettings.ambientLight = Color.Lerp(paramAmbientPrev.BaseColor, paramAmbientNext.BaseColor, rate);
			}
		}

		if (m_ChangeEndLight00 == false)
		{
			appStageSetting.ParamLight paramLightPrev = areaInfoPrev.light00;
			appStageSetting.ParamLight paramLightNext = areaInfoNext.light00;
			if (m_TimeChange >= paramLightNext.StartTime)
			{
				float elapsedTime = m_TimeChange - paramLightNext.StartTime;
				float rate = elapsedTime / paramLightNext.AnimateTime;
				if (rate >= 1)
				{
					rate = 1;
					m_ChangeEndLight00 = true;
				}
				if (m_Light00 != null)
				{
					m_Light00.color = Color.Lerp(paramLightPrev.BaseColor, paramLightNext.BaseColor, rate);
					m_Light00.intensity = Mathf.Lerp(paramLightPrev.Intensity, paramLightNext.Intensity, rate);
					// Rotation is blended as quaternions built from each area's Euler angles, not
					// angle by angle.
					m_Light00Transform.rotation = Quaternion.Lerp(Quaternion.Euler(paramLightPrev.Rotate), Quaternion.Euler(paramLightNext.Rotate), rate);
				}
			}
		}

		if (m_ChangeEndLight01 == false)
		{
			appStageSetting.ParamLight paramLightPrev = areaInfoPrev.light01;
			appStageSetting.ParamLight paramLightNext = areaInfoNext.light01;
			if (m_TimeChange >= paramLightNext.StartTime)
			{
				float elapsedTime = m_TimeChange - paramLightNext.StartTime;
				float rate = elapsedTime / paramLightNext.AnimateTime;
				if (rate >= 1)
				{
					rate = 1;
					m_ChangeEndLight01 = true;
				}
				if (m_Light01 != null)
				{
					m_Light01.color = Color.Lerp(paramLightPrev.BaseColor, paramLightNext.BaseColor, rate);
					m_Light01.intensity = Mathf.Lerp(paramLightPrev.Intensity, paramLightNext.Intensity, rate);
					m_Light01Transform.rotation = Quaternion.Lerp(Quaternion.Euler(paramLightPrev.Rotate), Quaternion.Euler(paramLightNext.Rotate), rate);
				}
			}
		}

		// Changing ends only when all four groups have reached rate 1, so the slowest group's
		// StartTime plus AnimateTime sets the transition length.
		if (m_ChangeEndFog == true && m_ChangeEndAmbient == true && 
		    m_ChangeEndLight00 == true && m_ChangeEndLight01 == true)
		{
			if (areaInfoNext.fog00.Blink == true || areaInfoNext.ambient00.Blink == true || 
			    areaInfoNext.light00.Blink == true || areaInfoNext.light01.Blink == true)
			{
				m_State = State.Blink;
				// ブリンク時間をリセット.
				m_TimeBlinkFog = 0;
				m_TimeBlinkAmbient = 0;
				m_TimeBlinkLight00 = 0;
				m_TimeBlinkLight01 = 0;
			}
			else
			{
				// Wait still calls StateBlink, which changes nothing here because no target group
				// has Blink set; blink timers are not reset on this path.
				m_State = State.Wait;
			}
		}
	}

	private void StateBlink()
	{
		// Uses the next area, which after a finished transition is the area now shown.
		appStageSetting.AreaInfo areaInfoNext = m_AreaInfo[m_AreaIndexNext];
		if (areaInfoNext.fog00.Blink == true)
		{
			BlinkFog(areaInfoNext.fog00);
		}
		if (areaInfoNext.ambient00.Blink == true)
		{
			BlinkAmbient(areaInfoNext.ambient00);
		}
		if (areaInfoNext.light00.Blink == true)
		{
			BlinkLight00(areaInfoNext.light00);
		}
		if (areaInfoNext.light01.Blink == true)
		{
			BlinkLight01(areaInfoNext.light01);
		}
	}

	public void Update()
	{
		// Nothing runs until Setup has supplied the area table.
		if (m_AreaInfo == null)
		{
			return;
		}

		switch(m_State)
		{
		case State.Wait:// 待機.
			StateWait();
			break;
		case State.Changing:// 変更中.
			StateChanging();
			break;
		case State.Blink:// 待機点滅.
			StateBlink();
			break;
		}
	}

	private static float CalcRate(float time, float interval)
	{						
		// Maps phase to a 0..1 sine: time 0 gives 0.5, a quarter interval gives 1, half gives 0.5
		// and three quarters gives 0; for example interval 2 and time 0.5 give sin(π/2)=1, so rate
		// 1.
		return ((Mathf.Sin((time / interval) * Mathf.PI * 2) + 1) / 2);
	}

	private static float UpdateTime(float time, float interval)
	{
		time += sysTimerManager.DeltaTime;
		if (time >= interval)
		{
			// Wraps back by one interval per call; for example interval 2, time 1.9 plus delta 0.3
			// gives 0.2.
			time -= interval;
		}
		return time;
	}

	private void BlinkFog(appStageSetting.ParamFog paramFog)
	{
		float rate = Blink(paramFog, ref m_TimeBlinkFog);
		// Rate 0 shows the base values and rate 1 the blink values.
		RenderSettings.fogColor = Color.Lerp(paramFog.BaseColor, paramFog.BlinkColor, rate);
		m_FogStartDist = Mathf.Lerp(paramFog.Near, paramFog.BlinkNear, rate);
		m_FogEndDist = Mathf.Lerp(paramFog.Far, paramFog.BlinkFar, rate);
	}

	private void BlinkAmbient(appStageSetting.ParamAmbient paramAmbient)
	{
		float rate = Blink(paramAmbient, ref m_TimeBlinkAmbient);
		RenderSettings.ambientLight = Color.Lerp(paramAmbient.BaseColor, paramAmbient.BlinkColor, rate);
	}

	private void BlinkLight00(appStageSetting.ParamLight paramLight)
	{
		float rate = Blink(paramLight, ref m_TimeBlinkLight00);
		if (m_Light00 != null)
		{
			m_Light00.color = Color.Lerp(paramLight.BaseColor, paramLight.BlinkColor, rate);
			m_Light00.intensity = Mathf.Lerp(paramLight.Intensity, paramLight.BlinkIntensity, rate);
			m_Light00Transform.rotation = Quaternion.Lerp(Quaternion.Euler(paramLight.Rotate), Quaternion.Euler(paramLight.BlinkRotate), rate);
		}
	}

	private void BlinkLight01(appStageSetting.ParamLight paramLight)
	{
		float rate = Blink(paramLight, ref m_TimeBlinkLight01);
		if (m_Light01 != null)
		{
			m_Light01.color = Color.Lerp(paramLight.BaseColor, paramLight.BlinkColor, rate);
			m_Light01.intensity = Mathf.Lerp(paramLight.Intensity, paramLight.BlinkIntensity, rate);
			m_Light01Transform.rotation = Quaternion.Lerp(Quaternion.Euler(paramLight.Rotate), Quaternion.Euler(paramLight.BlinkRotate), rate);
		}
	}

	private static float Blink(appStageSetting_AreaInfo_Param param, ref float time)
	{
		float interval = param.BlinkInterval;
		// A zero or negative interval pins the group at its base values and leaves its timer
		// unchanged.
		if (interval <= 0)
		{
			return 0f;
		}
		time = UpdateTime(time, interval);

		return CalcRate(time, interval);
	}
}
