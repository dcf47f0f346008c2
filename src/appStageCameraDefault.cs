/*
 * Horizontal-scrolling stage camera that hands input, position, range and zoom to one
 * sysInputScroller. Initialize takes the zoom depth from the shared CAMERA_ZOOM value, seeding it
 * with -250 when absent, and bounds scrolling by the stage setting. OnEnabled reapplies
 * CAMERA_ZOOM, so a value changed elsewhere takes effect. Input feeds touch positions to the
 * scroller, and Update does nothing.
 */
using UnityEngine;

public class appStageCameraDefault : sysCameraBase {
    private sysInputScroller m_InputScroller = new sysInputScroller();


    public appStageCameraDefault(string name) : base(name) {
    }


    // +------------------------------------------------
    // メンバ変数：定数.
    // +------------------------------------------------
    private static float DEFAULT_DEPTH = -250.0f;


    // +------------------------------------------------
    // カメラの挙動.
    // +------------------------------------------------
    // 初期化.
    public override void Initialize()
    {
        base.Initialize();

        appStageSetting setting = appTeamManager.localTeam.GetStageSetting();
        appCommon common = appCommon.instance;

        // Seeds the shared value only when the key is absent, so an already stored zoom is kept
        // rather than overwritten.
        if (!common.valueList.HasField("CAMERA_ZOOM")) common.valueList.SetField("CAMERA_ZOOM", DEFAULT_DEPTH);
        float zoom_depth = common.valueList.GetFieldFloat("CAMERA_ZOOM");
			
		m_InputScroller.Initialize(Camera.main, sysInputScroller.Mode.SCROLL_X, sysInputScroller.FLICK_STRENGTH, sysInputScroller.SCROLL_SPEED);
		// Zoom range runs from the stored depth up to 0.
		m_InputScroller.SetZoomRange(zoom_depth, 0.0f);
        // X spans the stage's left and right positions and Y spans 0 to 50, with the stored depth
        // as the fifth argument; without a stage setting, X falls back to 0 to 50.
        if (setting != null) {
            m_InputScroller.SetRange(setting.GetLeftPos(), 0.0f, setting.GetRightPos(), 50.0f, zoom_depth);

        } else {
            m_InputScroller.SetRange(0.0f, 0.0f, 50.0f, 50.0f, zoom_depth);
        }
        m_InputScroller.SetLeftRightRageSuppression(sysInputScroller.RangeSuppression.SPRING);
        m_InputScroller.SetTopRageSuppression(sysInputScroller.RangeSuppression.SPRING);
        m_InputScroller.SetBottomRageSuppression(sysInputScroller.RangeSuppression.WALL);
    }


    // 終了.
    public override void Release()
	{
        m_InputScroller.Release();
        base.Release();
    }


    // 更新.
    public override void Update() {
     
    }


    // 操作
    public override void Input()
    {
		m_InputScroller.Update((sysInputManager.TouchInfo touchInfo) => {
			return touchInfo.pos;
		});
    }


    // 範囲設定.
    public override void SetRange(float minx, float miny, float maxx, float maxy) {
        m_InputScroller.SetRange(minx, miny, maxx, maxy);
    }

    public override void SetRangeMinX(float minx) {
        // Changes only the left bound by passing the scroller's current other three bounds back in
        // unchanged.
        m_InputScroller.SetRange(
            minx,
            m_InputScroller.rangeMin.y,
            m_InputScroller.rangeMax.x,
            m_InputScroller.rangeMax.y
		);
    }

    public override void SetRangeMaxX(float maxx) {
        m_InputScroller.SetRange(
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

    public override bool IsMove() {
        return m_InputScroller.IsMove();
    }

    public override void OnEnabled()
    {
        m_InputScroller.SetZoom(appCommon.instance.valueList.GetFieldFloat("CAMERA_ZOOM"));
    }

}
