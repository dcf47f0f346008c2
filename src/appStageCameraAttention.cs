using UnityEngine;

/// <summary>
/// ステージ演出用の指定位置へ移動するカメラ.
/// </summary>
public class appStageCameraAttention : sysCameraBase
{
	//---------------------------------------------------------------------------------
	// PRIVATE MEMBERS.

	//! ステートマシン.
	private sysStateMachine m_State;

	//! 目標位置.
	private Vector3 m_TagPos = Vector3.zero;

	//! カメラ位置.
	private Vector3 m_Pos = Vector3.zero;
	//! カメラ位置用の速度.
	private Vector3 m_Dir = Vector3.zero;

	//! X座標移動の最小値.
	private float m_MinX = float.MinValue;
	//! X座標移動の最大値.
	private float m_MaxX = float.MaxValue;

	//---------------------------------------------------------------------------------
	// PUBLIC MEMBERS.

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appStageCameraAttention(string name) : base(name)
	{
		m_State = new sysStateMachine();
		m_State.AddState("init",
						 StateInit_Begin);

		m_State.AddState("going",
						 StateGoing_Begin,
						 StateGoing);

		m_State.AddState("end",
						 StateEnd_Begin);

		m_State.Reset("init");
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	public override void Update()
	{
		m_State.Update();
	}

	/// <summary>
	/// カメラの位置情報を設定.
	/// </summary>
	/// <param name="pos">カメラの位置情報.</param>
	public override void SetPos(Vector3 pos)
	{
		m_Pos = pos;
	}

	/// <summary>
	/// カメラの位置情報を取得.
	/// </summary>
	public override Vector3 GetPos()
	{
		return m_Pos;
	}

	/// <summary>
	/// 移動先位置を切り替え.
	/// </summary>
	/// <param name="obj">指定のゲームオブジェクト.</param>
	/// <param name="offset">オフセット.</param>
	public void SetTargetPos(GameObject obj, Vector3 offset)
	{
		m_TagPos = obj.transform.position + offset;
	}

	/// <summary>
	/// 移動先位置を切り替え.
	/// </summary>
	/// <param name="pos">指定の位置情報.</param>
	public void SetTargetPos(Vector3 pos)
	{
		m_TagPos = pos;
	}

	/// <summary>
	/// 移動先位置を切り替え.
	/// </summary>
	/// <param name="pos">指定の位置情報.</param>
	/// <param name="offset">オフセット.</param>
	public void SetTargetPos(Vector3 pos, Vector3 offset)
	{
		m_TagPos = pos + offset;
	}

	/// <summary>
	/// カメラ位置の制御範囲を指定.
	/// </summary>
	public override void SetRange(float minx, float miny, float maxx, float maxy)
	{
		m_MinX = minx;
		m_MaxX = maxx;

		if (m_Pos.x < m_MinX)
		{
			m_Pos.x = m_MinX;
		}

		if (m_Pos.x > m_MaxX)
		{
			m_Pos.x = m_MaxX;
		}
	}

	/// <summary>
	/// Ｘ座標値の最小値を指定.
	/// </summary>
	public override void SetRangeMinX(float minx)
	{
		m_MinX = minx;
	}

	/// <summary>
	/// Ｘ座標値の最大値を指定.
	/// </summary>
	public override void SetRangeMaxX(float maxx)
	{
		m_MaxX = maxx;
	}

	/// <summary>
	/// 初期化状態の開始処理.
	/// <param name="state">ステートマシン.</param>
	/// </summary>
	private void StateInit_Begin(sysStateMachine state)
	{
		m_State.RequestState("going");
	}

	/// <summary>
	/// 移動中状態の開始処理.
	/// <param name="state">ステートマシン.</param>
	/// </summary>
	private void StateGoing_Begin(sysStateMachine state)
	{
		// The direction is fixed once on entering going. Later SetTargetPos calls do not steer it.
		m_Dir = (m_TagPos - m_Pos).normalized;
	}

	/// <summary>
	/// 移動中状態更新処理.
	/// <param name="state">ステートマシン.</param>
	/// </summary>
	private void StateGoing(sysStateMachine state)
	{
		// Moves a fixed 0.3 units per update, independent of frame time.
		m_Pos += m_Dir * 0.3f;

		// Only the target X is clamped. The camera position itself is not clamped while moving.
		m_TagPos.x = Mathf.Clamp(m_TagPos.x, m_MinX, m_MaxX);

		Vector3 afterDir = m_TagPos - m_Pos;
		Vector3 afterDirNor = afterDir.normalized;

		float dot = Vector3.Dot(m_Dir, afterDirNor);
		// Reaching or passing the target (the remaining direction turns a right angle or more
		// from the original heading) ends the move and snaps to the target.
		if (dot <= 0.0f)
		{
			m_Pos = m_TagPos;
			m_State.RequestState("end");
		}
	}

	/// <summary>
	/// 終了状態の開始処理.
	/// <param name="state">ステートマシン.</param>
	/// </summary>
	private void StateEnd_Begin(sysStateMachine state)
	{
	}

	/// <summary>
	/// カメラが稼動中かどうかを取得.
	/// <returns>true=稼動中、false=完了.</returns>
	/// </summary>
	public override bool IsMove()
	{
		// The camera counts as moving until the state named end is current.
		return m_State.GetCurrentStateName() != "end";
	}
}
