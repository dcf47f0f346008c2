/*
 * Side-scrolling follow camera. Each Update eases the zoom, lens shift, automatic vertical offset
 * and position toward a target, and CalcTarget builds that target from either the followed
 * character or a fixed point. CalcTarget places the followed point at 75% of the screen width,
 * clamps x to [m_MinX, m_MaxX], and chooses y by whether the character is on the floor. GetPos
 * adds the eased auto offset on top of m_Pos. OnDisabled caches the edge world points, and the
 * edge getters return those cached values until OnEnabled runs.
 */
using UnityEngine;

/// <summary>
/// 横スクロールのカメラ.
/// </summary>
public class appGameCameraFollow : sysCameraBase
{
	//---------------------------------------------------------------------------------
	// CONSTANTS.

	private static float CAMERA_INTERP = 0.04f;

	//---------------------------------------------------------------------------------
	// PRIVATE MEMBERS.

	//! キャラクタ.
	private appChara m_Chara;

	//! 自動縦オフセット（画面いっぱい表示）.
	private float m_AutoOffsetY;
	//! 自動縦オフセット補間用（画面いっぱい表示）.
	private float m_TargetAutoOffsetY;

	//! 確定の縦オフセット.
	private float m_OffsetY;

	//! ズーム値.
	private float m_Zoom;
	//! ズーム値補間用.
	private float m_ZoomTarget;

	//! X座標移動の最小値.
	private float m_MinX;
	//! X座標移動の最大値.
	private float m_MaxX;

	//! 自動縦オフセットを有効にするか.
	private bool m_FlagAutoOffsetY;

	//! カメラ位置のターゲット
	private Vector3 m_TargetPos = Vector3.zero;
	//! キャラからではなく指定ポジションを追う際の補間レート
	private float m_InterpRate = CAMERA_INTERP;

	//! カメラの位置情報.
	private Vector3 m_Pos = new Vector3();

	//! シフトの目標値.
	private Vector2 m_LensShiftValue = Vector2.zero;

	private bool m_IsValid = true;

	private Vector3 m_CenterWorldPoint = Vector3.zero;
	private Vector3 m_LeftCenterWorldPoint = Vector3.zero;
	private Vector3 m_RightCenterWorldPoint = Vector3.zero;
	private Vector3 m_TopCenterWorldPoint = Vector3.zero;
	private Vector3 m_BottomCenterWorldPoint = Vector3.zero;

	//---------------------------------------------------------------------------------
	// PUBLIC MEMBERS.

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appGameCameraFollow(string name) : base(name)
	{
	}

	/// <summary>
	/// 自動縦オフセット値の算出.
	/// </summary>
	public static float CalcOffsetY(bool autoOffset, float zoom)
	{
		// 現在の画面比.
		float scrAspect = (float)Screen.width / Screen.height;

		if (autoOffset == false)
		{
			// 1.778 is about 16:9, so the offset is zero at that aspect. At an aspect of 2.0 this
			// gives 0.222 * 1.2 = 0.266.
			return (scrAspect - 1.778f) * 1.2f;
		}
		else
		{
			// With auto offset the aspect term is steeper and zoom adds to it. At aspect 2.0 and
			// zoom -100: 0.355 - 3.5 = -3.145.
			return (scrAspect - 1.778f) * 1.6f + zoom * 0.035f;
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		m_MinX = 0;

		m_MaxX = 50;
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
		float deltaT = sysTimerManager.DeltaTime;
		// Caps deltaT at three times sysTimerManager.Fps, which bounds zoomRate. With deltaT 0.02,
		// zoomRate is 0.05, so zoom closes 5% of its remaining gap.
		deltaT = deltaT > (sysTimerManager.Fps * 3.0f) ? (sysTimerManager.Fps * 3.0f) : deltaT;
		float zoomRate = deltaT * 2.5f;
		m_Zoom += (m_ZoomTarget - m_Zoom) * zoomRate;
		// The auto offset is recomputed from the zoom just eased, then eased separately into
		// m_TargetAutoOffsetY below.
		m_AutoOffsetY = CalcOffsetY(m_FlagAutoOffsetY, m_Zoom);
		// CalcTarget reads the freshly eased m_Zoom and the previous frame's m_Pos.y, so it must
		// run after the zoom step.
		Vector3 targetPos = CalcTarget(false);
		// Lens shift, offset and x/y move a fixed fraction per call, m_InterpRate (0.04 by
		// default), which is not scaled by deltaT. z jumps straight to the target.
		m_LensShift += (m_LensShiftValue - m_LensShift) * m_InterpRate;
		m_TargetAutoOffsetY += (m_AutoOffsetY - m_TargetAutoOffsetY) * m_InterpRate;
		m_Pos.x += (targetPos.x - m_Pos.x) * m_InterpRate;
		m_Pos.y += (targetPos.y - m_Pos.y) * m_InterpRate;
		m_Pos.z = targetPos.z;
	}

	//! 現在のズーム値でカメラ移動値を算出
	public Vector3 CalcTarget(bool everyFollow)
	{
		Camera cam = Camera.main;
		Vector3 groundPos = (m_Chara != null) ? m_Chara.GetGroundDownPos() : m_TargetPos;
		float depth = m_Zoom;
		float borderRate = 0.75f;

		// Projects the point at 75% of the screen width, at depth m_Zoom, into the world.
		// diffAdjust is the camera x minus that point's x. Adding it to the ground x puts the
		// followed point at 75% of the screen width.
		Vector3 borderScreenPos = new Vector3(Screen.width * borderRate, 0, depth);
		Vector3 borderWorldPos = cam.ScreenToWorldPoint(borderScreenPos);
		float diffAdjust = cam.transform.position.x - borderWorldPos.x;

		float posx = groundPos.x + diffAdjust;
		float posy = m_Pos.y;

		Vector3 buf = groundPos;
		// Only x is clamped to the range. y and z are set below without limits.
		buf.x = Mathf.Clamp(posx, m_MinX, m_MaxX);

		if (everyFollow == false)
		{
			// While the followed character's floor-hit result is false, y keeps the current camera
			// height. Otherwise y is the ground height plus the fixed offset. With no character, y
			// always follows.
			if (m_Chara != null && m_Chara.IsFloorHitResult() == false)
			{
				buf.y = posy;
			}
			else
			{
				buf.y += m_OffsetY;
			}
		}
		else
		{
			// everyFollow, used when snapping, always takes ground height plus offset, so a snap
			// never keeps a stale height.
			buf.y += m_OffsetY;
		}

		// m_Zoom serves as both the projection depth above and the camera z.
		buf.z = m_Zoom;

		return buf;
	}

	/// <summary>
	/// カメラのＸ座標値の最小値を取得.
	/// </summary>
	public override float GetRangeMinX()
	{
		return m_MinX;
	}

	/// <summary>
	/// カメラのＸ座標値の最大値を取得.
	/// </summary>
	public override float GetRangeMaxX()
	{
		return m_MaxX;
	}

	/// <summary>
	/// カメラ位置の制御範囲を指定.
	/// </summary>
	public override void SetRange(float minx, float miny, float maxx, float maxy)
	{
		m_MinX = minx;
		m_MaxX = maxx;

		// Only the x bounds are kept. The current position is clamped right away, so the camera
		// cannot sit outside a new range for a frame.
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
		// Unlike SetRange, this does not clamp m_Pos. The new bound applies through CalcTarget on
		// the next Update.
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
	/// カメラの位置情報を取得.
	/// </summary>
	public override Vector3 GetPos()
	{
		Vector3 pos = m_Pos;
		// The returned height includes the eased auto offset, but SetPos stores a raw value.
		// Reading back after SetPos therefore differs by m_TargetAutoOffsetY.
		pos.y += m_TargetAutoOffsetY;
		return pos;
	}

	/// <summary>
	/// カメラの位置情報を設定.
	/// <param name="pos">カメラの位置情報.</param>
	/// </summary>
	public override void SetPos(Vector3 pos)
	{
		m_Pos = pos;
	}

	/// <summary>
	/// ズーム値を取得.
	/// </summary>
	public override float GetZoom()
	{
		// Returns the zoom target, not the current eased zoom.
		return m_ZoomTarget;
	}

	/// <summary>
	/// ズーム値を設定.
	/// </summary>
	public override void SetZoom(float zoom)
	{
		m_ZoomTarget = zoom;
	}

	/// <summary>
	///  縦方向の固定オフセットを取得.
	/// </summary>
	public override float GetOffsetY()
	{
		return m_OffsetY;
	}

	/// <summary>
	/// 縦方向に固定値でオフセットを設定.
	/// </summary>
	public override void SetOffsetY(float offset)
	{
		m_OffsetY = offset;
	}

	/// <summary>
	/// Ｘ、Ｙ方向にカメラ中心をシフト.
	/// ※現在の手法では力技でX座標を上げているので|x|の数値が12を超える場合、
	/// 右側描画のStrength部分で奇妙な動作をします.
	/// </summary>
	public override void SetLensShift(float x, float y)
	{
		m_LensShiftValue.x = x;
		m_LensShiftValue.y = y;
	}

	/// <summary>
	/// Ｘ、Ｙ方向にカメラ中心をシフト 即時設定
	/// 呼び出す際に注意が必要
	/// ※現在の手法では力技でX座標を上げているので|x|の数値が12を超える場合、
	/// 右側描画のStrength部分で奇妙な動作をします.
	/// </summary>
	public void SetLensShiftImmidiate(float x, float y)
	{
		m_LensShiftValue.x = x;
		m_LensShiftValue.y = y;
		// Copying the target into the current shift skips the per-frame easing in Update.
		m_LensShift = m_LensShiftValue;
	}

	/// <summary>
	/// 縦方向のカメラオフセットを有効にするか設定.
	/// </summary>
	/// <param name="sw">If set to <c>true</c> sw.</param>
	public void SetAutoOffsetY(bool sw)
	{
		// 縦方向のカメラオフセットを有効にするか設定.
		m_FlagAutoOffsetY = sw;
	}

	/// <summary>
	/// 縦方向のカメラオフセットを・即時・ 有効にするか設定.
	/// </summary>
	/// <param name="sw">If set to <c>true</c> sw.</param>
	public void SetAutoOffsetYImmidiate(bool sw)
	{
		// 縦方向のカメラオフセットを・即時・ 有効にするか設定.
		m_FlagAutoOffsetY = sw;
		// Snaps both the eased offset and the zoom to their targets. The next Update then
		// recomputes m_AutoOffsetY from an equal zoom and finds no gap.
		m_TargetAutoOffsetY = CalcOffsetY(m_FlagAutoOffsetY, m_ZoomTarget);
		m_Zoom = m_ZoomTarget;
	}

	/// <summary>
	/// 縦方向のカメラオフセットを有効かどうか取得.
	/// </summary>
	/// <returns><c>true</c> if this instance is auto offset Y; otherwise, <c>false</c>.</returns>
	public bool GetAutoOffsetY()
	{
		// 縦方向のカメラオフセットを有効かどうか.
		return m_FlagAutoOffsetY;
	}

	/// <summary>
	/// カメラが追うキャラクターを変更.
	/// </summary>
	/// <param name="chara">キャラクタ</param>
	/// <param name="leap">trueなら座標を通常のように補間せずそのまま使う</param>
	/// <param name="interpRate">補間レート。デフォルトはCAMERA_INTERP</param>
	public void ChangeFollowTarget(appChara chara, bool leap, float interpRate)
	{
		m_Chara = chara;

		m_InterpRate = interpRate;

		// When leap is false, zoom and position snap to the new target at once. When leap is true,
		// Update eases toward it at interpRate.
		if (!leap)
		{
			m_Zoom = m_ZoomTarget;
			m_Pos = CalcTarget(true);
		}
	}
	public void ChangeFollowTarget(appChara chara, bool leap)
	{
		// Uses the default rate CAMERA_INTERP, 0.04.
		ChangeFollowTarget(chara, leap, CAMERA_INTERP);
	}
	/// <summary>
	/// カメラが追う座標を変更
	/// </summary>
	/// <param name="target">座標</param>
	/// <param name="leap">trueなら座標を通常のように補間せずそのまま使う</param>
	public void ChangeFollowTarget(Vector3 target, bool leap, float interpRate)
	{
		// Clearing the character makes CalcTarget use m_TargetPos, and y then always follows the
		// target.
		m_Chara = null;

		m_TargetPos = target;

		m_InterpRate = interpRate;

		if (!leap)
		{
			m_Zoom = m_ZoomTarget;
			m_Pos = CalcTarget(true);
		}
	}
	public void ChangeFollowTarget(Vector3 target, bool leap)
	{
		ChangeFollowTarget(target, leap, CAMERA_INTERP);
	}

	/// <summary>
	/// カメラの中心のワールド座標を取得.
	/// <param name="z">レイヤ用Z値.</param>
	/// <returns>カメラの中心のワールド座標.</returns>
	/// </summary>
	public override Vector3 GetCenterWorldPoint(float z)
	{
		// While disabled, each edge getter returns the value cached by OnDisabled instead of
		// computing it live.
		if (!m_IsValid)
		{
			return m_CenterWorldPoint;
		}
		return base.GetCenterWorldPoint(z);
	}

	/// <summary>
	/// カメラの左端中心のワールド座標を取得.
	/// <param name="z">レイヤ用Z値.</param>
	/// <returns>カメラの左端中心のワールド座標.</returns>
	/// </summary>
	public override Vector3 GetLeftCenterWorldPoint(float z)
	{
		if (!m_IsValid)
		{
			return m_LeftCenterWorldPoint;
		}
		return base.GetLeftCenterWorldPoint(z);
	}

	/// <summary>
	/// カメラの右端中心のワールド座標を取得.
	/// <param name="z">レイヤ用Z値.</param>
	/// <returns>カメラの右端中心のワールド座標.</returns>
	/// </summary>
	public override Vector3 GetRightCenterWorldPoint(float z)
	{
		if (!m_IsValid)
		{
			return m_RightCenterWorldPoint;
		}
		return base.GetRightCenterWorldPoint(z);
	}

	/// <summary>
	/// カメラの上端中心のワールド座標を取得.
	/// <param name="z">レイヤ用Z値.</param>
	/// <returns>カメラの上端中心のワールド座標.</returns>
	/// </summary>
	public override Vector3 GetTopCenterWorldPoint(float z)
	{
		if (!m_IsValid)
		{
			return m_TopCenterWorldPoint;
		}
		return base.GetTopCenterWorldPoint(z);
	}

	/// <summary>
	/// カメラの下端中心のワールド座標を取得.
	/// <param name="z">レイヤ用Z値.</param>
	/// <returns>カメラの下端中心のワールド座標.</returns>
	/// </summary>
	public override Vector3 GetBottomCenterWorldPoint(float z)
	{
		if (!m_IsValid)
		{
			return m_BottomCenterWorldPoint;
		}
		return base.GetBottomCenterWorldPoint(z);
	}

	/// <summary>
	/// 有効.
	/// </summary>
	public override void OnEnabled()
	{
		// Refreshes the auto offset from the current zoom. m_TargetAutoOffsetY still eases toward
		// it in Update.
		m_AutoOffsetY = CalcOffsetY(m_FlagAutoOffsetY, m_Zoom);

		m_IsValid = true;
	}

	/// <summary>
	/// 無効.
	/// </summary>
	public override void OnDisabled()
	{
		appObjectLayer layer = appTeamManager.localPlayer.GetObjectLayer();
		if (layer != null)
		{
			Vector3 layerDepth = layer.GetDepth();

			// These calls run while m_IsValid is still true, so they compute live values through
			// the base class. m_IsValid must be cleared after them. If the layer is null, the
			// previous cached points remain.
			m_CenterWorldPoint = GetCenterWorldPoint(layerDepth.z);
			m_LeftCenterWorldPoint = GetLeftCenterWorldPoint(layerDepth.z);
			m_RightCenterWorldPoint = GetRightCenterWorldPoint(layerDepth.z);
			m_TopCenterWorldPoint = GetTopCenterWorldPoint(layerDepth.z);
			m_BottomCenterWorldPoint = GetBottomCenterWorldPoint(layerDepth.z);
		}

		m_IsValid = false;
	}
}
