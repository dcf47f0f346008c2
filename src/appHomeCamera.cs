using UnityEngine;

/// <summary>
/// ホーム画面専用の稼動カメラ.
/// </summary>
public class appHomeCamera : MonoBehaviour
{
	public enum MoveType
	{
		STREIGHT,
		LERP

	}

	//---------------------------------------------------------------------------------
	// PRIVATE MEMBERS.

	//! カメラコンポーネント
	private Camera m_Camera;
	//! 初期位置
	private Vector3 m_InitPos = Vector3.zero;
	//! 移動タイプ
	private MoveType m_MoveType;

	// STREIGHT時の補間基準値
	private float m_MoveDuration;

	// LERP時の補間レート
	private float m_LerpRate;
	//  LERP時の終点判定しきい値
	private float m_EndThreshold;

	// 移動始点
	private Vector3 m_BasePos = Vector3.zero;
	// 移動終点
	private Vector3 m_TagPos = Vector3.zero;

	private string m_Request = string.Empty;

	// ステートマシン
	private sysStateMachine m_State;

	/// <summary>
	/// The ids stay -1 until the states are added in Awake.
	/// </summary>
	int m_InitState = -1;
	int m_IdleState = -1;
	int m_MoveState = -1;

	//---------------------------------------------------------------------------------
	// PUBLIC MEMBERS.

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appHomeCamera()
	{
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	private void Awake()
	{
		// If no Camera is on this object, Position reads as zero and writes are ignored.
		Camera component = gameObject.GetComponent<Camera>();
		if (component != null)
		{
			m_Camera = component;

			m_InitPos = m_Camera.transform.position;
		}

		m_State = new sysStateMachine();
		m_State.Initialize();

		m_InitState = m_State.AddState("init", StateInit_Begin, StateInit_Main, StateInit_End);
		m_IdleState = m_State.AddState("idle", StateIdle_Begin, StateIdle_Main, StateIdle_End);
		m_MoveState = m_State.AddState("move", StateMove_Begin, StateMove_Main, StateMove_End);

		m_State.Reset("init");
	}

	/// <summary>
	/// 位置情報.
	/// </summary>
	public Vector3 Position
	{
		get
		{
			return m_Camera != null ? m_Camera.transform.position : Vector3.zero;
		}
		private set
		{
			if (m_Camera != null)
			{
				m_Camera.transform.position = value;
			}
		}
	}

	/// <summary>
	/// 初期位置.
	/// </summary>
	public Vector3 InitPos
	{
		get
		{
			return m_InitPos;
		}
	}

	/// <summary>
	/// ステートがinitかどうか.
	/// </summary>
	public bool IsInitState
	{
		get
		{
			// A state counts as current if it is running, queued in the machine, or still pending
			// in m_Request.
			return m_State != null ?
				(m_State.GetCurrentState() == m_InitState
				|| m_State.GetRequestState() == m_InitState
				|| m_Request == "init") :
				false;
		}
	}

	/// <summary>
	/// ステートがidleかどうか.
	/// </summary>
	public bool IsIdleState
	{
		get
		{
			return m_State != null ?
				(m_State.GetCurrentState() == m_IdleState
				 || m_State.GetRequestState() == m_IdleState
				 || m_Request == "idle") :
				false;
		}
	}

	/// <summary>
	/// ステートがmoveかどうか.
	/// </summary>
	public bool IsMoveState
	{
		get
		{
			return m_State != null ?
				(m_State.GetCurrentState() == m_MoveState
				 || m_State.GetRequestState() == m_MoveState
				 || m_Request == "move") :
				false;
		}
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	private void Update()
	{
		if (m_State != null)
		{
			m_State.Update();
		}
	}

	/// <summary>
	/// 初期化状態の開始処理.
	/// <param name="state">ステートマシン.</param>
	/// </summary>
	private void StateInit_Begin(sysStateMachine state)
	{
		// The init state only forwards to idle.
		state.RequestState("idle");
	}

	/// <summary>
	/// 初期化状態更新処理.
	/// <param name="state">ステートマシン.</param>
	/// </summary>
	private void StateInit_Main(sysStateMachine state)
	{
	}

	/// <summary>
	/// 初期化状態の終了処理.
	/// <param name="state">ステートマシン.</param>
	/// </summary>
	private void StateInit_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// 待機状態の開始処理.
	/// <param name="state">ステートマシン.</param>
	/// </summary>
	private void StateIdle_Begin(sysStateMachine state)
	{
	}

	/// <summary>
	/// 待機状態更新処理.
	/// <param name="state">ステートマシン.</param>
	/// </summary>
	private void StateIdle_Main(sysStateMachine state)
	{
		// Move requests are taken up only from idle. A request made during a move waits until the
		// move returns to idle.
		if(!string.IsNullOrEmpty(m_Request))
		{
			state.RequestState(m_Request);
			m_Request = string.Empty;
		}
	}

	/// <summary>
	/// 待機状態の終了処理.
	/// <param name="state">ステートマシン.</param>
	/// </summary>
	private void StateIdle_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// 移動状態の開始処理.
	/// <param name="state">ステートマシン.</param>
	/// </summary>
	private void StateMove_Begin(sysStateMachine state)
	{
	}

	/// <summary>
	/// 移動状態更新処理.
	/// <param name="state">ステートマシン.</param>
	/// </summary>
	private void StateMove_Main(sysStateMachine state)
	{
		switch(m_MoveType)
		{
			case MoveType.STREIGHT:

				float time = state.time;
				// Progress is elapsed time over duration. For example, 0.5 s of a 2 s move gives
				// 0.25. The end check below snaps exactly to the target.
				float rate = time > 0.0f? state.time / m_MoveDuration : 0.0f;

				Position = Vector3.Lerp(m_BasePos, m_TagPos, rate);

				if(time >= m_MoveDuration)
				{
					Position = m_TagPos;
					state.RequestState("idle");
				}

				break;

			case MoveType.LERP:

				// Each frame closes m_LerpRate of the remaining gap, so the move slows near the
				// end. It finishes once the remaining distance drops under m_EndThreshold.
				Position = Vector3.Lerp(Position, m_TagPos, m_LerpRate);

				Vector3 distance = m_TagPos - Position;
				// Squared values are compared to avoid a square root.
				float threshold = m_EndThreshold * m_EndThreshold;

				if(distance.sqrMagnitude < threshold)
				{
					Position = m_TagPos;
					state.RequestState("idle");
				}

				break;
		}

	}

	/// <summary>
	/// 移動状態の終了処理.
	/// <param name="state">ステートマシン.</param>
	/// </summary>
	private void StateMove_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// 直線的にキャラクタの元へ移動する状態へ遷移
	/// </summary>
	/// <param name="tagPos">Tag position.</param>
	/// <param name="duration">Duration.</param>
	public void RequestMoveStreight(Vector3 tagPos, float duration)
	{
		m_Request = "move";

		m_MoveType = MoveType.STREIGHT;
		m_BasePos = Position;
		m_TagPos = tagPos;

		// A duration of zero or less becomes 1 second, which also keeps the division above away
		// from zero.
		m_MoveDuration = duration > 0.0f? duration : 1.0f;
	}

	/// <summary>
	/// 補間移動でキャラクタの元へ移動する状態へ遷移
	/// </summary>
	/// <param name="tagPos">Tag position.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="endThreshold">End threshold.</param>
	public void RequestMoveLerp(Vector3 tagPos, float rate, float endThreshold)
	{
		m_Request = "move";

		m_MoveType = MoveType.LERP;
		m_BasePos = Position;
		m_TagPos = tagPos;

		// A rate or threshold of zero or less falls back to 0.1. A zero rate would never reach the
		// target.
		m_LerpRate = rate > 0.0f? rate : 0.1f;
		m_EndThreshold = endThreshold > 0.0f? endThreshold : 0.1f;
	}

	/// <summary>
	/// カメラを初期化.
	/// </summary>
	public void Reset()
	{
		SetPositionForce(m_InitPos);

		// The position is applied now. The state change to idle is only requested.
		m_State.RequestState("idle");
	}

	/// <summary>
	/// 位置を強制的にセット.
	/// </summary>
	/// <param name="pos">Position.</param>
	public void SetPositionForce(Vector3 pos)
	{
		Position = pos;
	}
}
