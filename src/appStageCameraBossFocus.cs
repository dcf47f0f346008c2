/*
 * Staged boss camera that steps from WAIT to MOVE to FOCUS to END on accumulated time. It starts
 * from the previous camera's position and eases toward a point offset from the target, or from the
 * current area's start when absolute. After the focus time it calls SelfPop, which subclasses
 * override to trigger the boss's matching pop. Timing and placement come from
 * StageCameraBossParam, with defaults used when it is null.
 */
using UnityEngine;

/// <summary>
/// ボスキャラ指定 演出の元クラス.
/// </summary>
public class appStageCameraBossFocus : sysCameraBase
{
	//---------------------------------------------------------------------------------
	// DEFINE.

	// 更新種別
	protected enum UpdateType
	{
		WAIT = 0,
		MOVE,
		FOCUS,
		END,
		NUM,
	};

	//---------------------------------------------------------------------------------
	// PROTECTED MEMBERS.
	protected appObject					m_Target;
	protected bool						m_AutoOffset;
	
	protected float						m_ProcTime;
	protected UpdateType				m_UpdateType;
	
	protected appBossElement.StageCameraBossParam	m_StageCameraBossParam;

	//! カメラ位置情報.
	protected Vector3 m_Pos = Vector3.zero;
	protected Vector3 m_InitPos = Vector3.zero;

	//---------------------------------------------------------------------------------
	// PUBLIC MEMBERS.

	// ターゲットからのオフセット
	public virtual Vector3 TargetOffset
	{
		get
		{
			// With no param, the getters fall back to defaults: zero offset, relative placement,
			// distance 200, no wait, move time 1.0 and no focus time.
			if(m_StageCameraBossParam != null)
			{
				return m_StageCameraBossParam.TargetOffset;
			}
			return Vector3.zero;
		}
	}
	public virtual bool IsAbsolute
	{
		get
		{
			if(m_StageCameraBossParam != null)
			{
				return m_StageCameraBossParam.IsAbsolute;
			}
			return false;
		}
	}
	public virtual float Distance
	{
		get
		{
			if(m_StageCameraBossParam != null)
			{
				return m_StageCameraBossParam.Distance;
			}
			return 200.0f;
		}
	}

	// 待ち時間
	public virtual float WaitTime
	{
		get
		{
			if(m_StageCameraBossParam != null)
			{
				return m_StageCameraBossParam.WaitTime;
			}
			return 0.0f;
		}
	}

	// 移動時間
	public virtual float MoveTime
	{
		get
		{
			if(m_StageCameraBossParam != null)
			{
				return m_StageCameraBossParam.MoveTime;
			}
			return 1.0f;
		}
	}

	// 停止時間
	public virtual float FocusTime
	{
		get
		{
			if(m_StageCameraBossParam != null)
			{
				return m_StageCameraBossParam.FocusTime;
			}
			return 0.0f;
		}
	}

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appStageCameraBossFocus(string name, appObject target, appBossElement.StageCameraBossParam param) : base(name)
	{
		m_Target = target;
		m_StageCameraBossParam = param;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		// ポーズではカメラワークが変わるものではない
		isValidPause = false;
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	public override void Release()
	{
		base.Release();
	}

	/// <summary>
	/// メン処理.
	/// </summary>
	public override void Update()
	{
		// On the first Update the start position given by OnEnabled is captured as the move
		// origin. The timer is reset on leaving WAIT, but the type is then MOVE, so the origin is
		// not captured again.
		if(m_UpdateType == UpdateType.WAIT && m_ProcTime == 0)
		{
			m_InitPos = m_Pos;
		}
		m_ProcTime += sysTimerManager.DeltaTime;

		// switch trigger.
		switch (m_UpdateType)
		{
			// ただ待つ
			case UpdateType.WAIT:
				if (m_ProcTime >= WaitTime)
				{
					m_ProcTime = 0.0f;
					m_UpdateType = UpdateType.MOVE;
				}
				break;

			// 移動
			case UpdateType.MOVE:

				// The destination is rebuilt every frame, so the move follows a target that is
				// still moving.
				Vector3 pos = m_Target.GetPos();

				if(IsAbsolute == false)
				{
					pos += TargetOffset;
				}
				else
				{
					appStageSetting.AreaInfo areaInfo = appTeamManager.localTeam.stageSetting.GetCurrentArea();
					// If no current area exists, pos stays at the target position with no offset
					// added.
					if(areaInfo != null)
					{
						Vector3 cameraBasePos = areaInfo.offset + areaInfo.start;
						pos = cameraBasePos + TargetOffset;
					}

				}
				pos.z -= Distance;

				// The same vertical offset the follow camera applies is used, with the pulled-back
				// z as zoom.
				float offsetY = appGameCameraFollow.CalcOffsetY(m_AutoOffset, pos.z);
				pos.y += offsetY;

				if (m_ProcTime >= MoveTime)
				{
					m_ProcTime = 0.0f;
					m_Pos = pos;
					m_UpdateType = UpdateType.FOCUS;
				}
				else
				{
				
					// イージング計算
					float maxTime = MoveTime * Application.targetFrameRate;
					float nowTime = m_ProcTime * Application.targetFrameRate;
					// targetFrameRate cancels out, so t is m_ProcTime / MoveTime. progress = 2t /
					// (t² + 1) gives 0 at t = 0, 0.8 at t = 0.5 and 1 at t = 1, an ease-out.
					float t = nowTime / maxTime;

					float progress = t / (t * t + 1);
					progress *= 2;

					m_Pos = Vector3.Lerp(m_InitPos, pos, progress);
				}
				break;

			// 定点演出時間
			case UpdateType.FOCUS:
				// With no focus time the camera stays in FOCUS and SelfPop is never called.
				if(FocusTime <= 0.0f)
				{
					// 演出時間無しなら何も起きない
					break;
				}
				else
				{
					if (m_ProcTime >= FocusTime)
					{
						m_ProcTime = 0.0f;
						m_UpdateType = UpdateType.END;

						SelfPop();
					}
				}
				break;

			case UpdateType.END:
				break;
		}
	}

	/// <summary>
	/// Base pop: only an appCharaBoss target reacts, with its focus pop.
	/// </summary>
	virtual protected void SelfPop()
	{
		appCharaBoss ab = m_Target as appCharaBoss;
		if (ab != null)
		{
			ab.CameraPopFocus();
		}
	}

	/// <summary>
	/// カメラの位置情報を取得.
	/// </summary>
	public override Vector3 GetPos()
	{
		return m_Pos;
	}

	/// <summary>
	/// 有効.
	/// </summary>
	public override void OnEnabled(sysCameraBase prevCamera)
	{
		m_Pos = prevCamera.GetPos();

		// The auto offset flag is inherited only from a follow camera. Otherwise it stays false.
		m_AutoOffset = false;
		if (prevCamera is appGameCameraFollow)
		{
			appGameCameraFollow followCamera = prevCamera as appGameCameraFollow;
			m_AutoOffset = followCamera.GetAutoOffsetY();
		}
	}

	/// <summary>
	/// OnDisabled
	/// </summary>
	public override void OnDisabled()
	{
	}

	/// <summary>
	/// ポーズ解除時.
	/// </summary>
	public override void OnLock()
	{
	}
}
