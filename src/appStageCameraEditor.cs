/*
 * Editor camera that scrolls freely on both axes with zoom enabled, all delegated to a
 * sysInputScroller. Initialize fixes the range to -300..300 in X and -200..200 in Y and records
 * the camera operator's position, which ResetInit later restores. OnLock resets the scroller, and
 * OnEnabled applies the shared CAMERA_ZOOM value. Input feeds touch positions each call, and
 * Update does nothing.
 */
using UnityEngine;

public class appStageCameraEditor : sysCameraBase {
    private sysInputScroller m_InputScroller = new sysInputScroller();
	/// <summary>
	/// Operator position captured in Initialize; ResetInit moves the camera back here.
	/// </summary>
	private Vector3 m_PrePos = Vector3.zero;

    public appStageCameraEditor(string name) : base(name){
    }


    // +------------------------------------------------
    // メンバ変数：定数.
    // +------------------------------------------------
    private static float DEFAULT_DEPTH = -1000.0f;


    // +------------------------------------------------
    // カメラの挙動.
    // +------------------------------------------------
    public override void Initialize() {
        base.Initialize();

		m_InputScroller.Initialize(Camera.main, sysInputScroller.Mode.SCROLL_XY, sysInputScroller.FLICK_STRENGTH, sysInputScroller.SCROLL_SPEED);
		// Zoom range runs from -1000 to 0, deeper than the stage camera's default of -250.
		m_InputScroller.SetZoomRange(DEFAULT_DEPTH, 0.0f);
		m_InputScroller.ZoomEnable(200.0f);
		m_InputScroller.SetRange (-300.0f, -200.0f, 300.0f, 200.0f, -250.0f);
        m_InputScroller.SetLeftRightRageSuppression(sysInputScroller.RangeSuppression.SPRING);
        m_InputScroller.SetTopRageSuppression(sysInputScroller.RangeSuppression.SPRING);
        m_InputScroller.SetBottomRageSuppression(sysInputScroller.RangeSuppression.WALL);

		// Captured after the scroller is configured, so ResetInit returns to where the operator
		// stood when this camera initialized.
		m_PrePos = appCameraOperator.instance.transform.position;
    }

    public override void Release() {
        m_InputScroller.Release();
        base.Release();
	}


    // 更新.
    public override void Update() {
        
    }


    // 操作
    public override void Input() {

		m_InputScroller.Update((sysInputManager.TouchInfo touchInfo) => {
			return touchInfo.pos;
		});
    }


    // 取得.
    public override float GetRangeMinX() {
        return m_InputScroller.GetRangeMin().x;
	}

	public override float GetRangeMaxX() {
		return m_InputScroller.GetRangeMax().x;
	}

	public override float GetRangeMinY() {
		return m_InputScroller.GetRangeMin().y;
	}

	public override float GetRangeMaxY() {
		return m_InputScroller.GetRangeMax().y;
	}


    // 範囲設定.
    public override void SetRange(float minx, float miny, float maxx, float maxy) {
		m_InputScroller.SetRange(minx, miny, maxx, maxy);
    }

    public override void SetRangeMinX(float minx) {
		// Replaces only the left bound, passing the other three current bounds back unchanged.
		m_InputScroller.SetRange
        (
			minx,
			m_InputScroller.rangeMin.y,
			m_InputScroller.rangeMax.x,
			m_InputScroller.rangeMax.y
		);
    }

    public override void SetRangeMaxX(float maxx) {
		m_InputScroller.SetRange
        (
			m_InputScroller.rangeMin.x,
			m_InputScroller.rangeMin.y,
            maxx,
			m_InputScroller.rangeMax.y
		);
    }

    
    // ゲーム上の座標.
    public override Vector3 GetPos() {
		return m_InputScroller.GetCameraPos();
    }

    public override void SetPos(Vector3 pos) {
		m_InputScroller.SetCameraPos(pos);
    }


	// ズーム.
	public override float GetZoom()
	{
		return m_InputScroller.GetZoom();
	}

	public override void SetZoom(float zoom)
	{
		m_InputScroller.SetZoom(zoom);
	}


    public void ResetInit() {
        m_InputScroller.SetCameraPos(m_PrePos);
    }


    public override bool IsMove() {
        return m_InputScroller.IsMove();
    }

    public override void OnEnabled()
    {
        // Reads CAMERA_ZOOM without seeding it first; among these files,
        // appStageCameraDefault.Initialize is the code that seeds the key.
        m_InputScroller.SetZoom(appCommon.instance.valueList.GetFieldFloat("CAMERA_ZOOM"));
    }
    public override void OnDisabled() {

    }
    public override void OnLock() {
        // Locking clears the scroller's state through Reset.
        m_InputScroller.Reset();
    }

}
