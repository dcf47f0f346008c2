/*
 * Viewer camera that scrolls on both axes with zoom, delegated to a sysInputScroller. It works
 * like the editor camera but passes a smaller zoom-enable value and adds an optional input gate.
 * Initialize fixes the range to -300..300 in X and -200..200 in Y and records the operator
 * position for ResetInit. Each Input call first consults the gate, if set, to enable or disable
 * scroller input, then feeds touch positions. OnEnabled applies the shared CAMERA_ZOOM value, and
 * OnLock resets the scroller.
 */
using System;
using UnityEngine;

public class appViewerCamera : sysCameraBase {
    private sysInputScroller m_InputScroller = new sysInputScroller();
    private Vector3 m_PrePos = Vector3.zero;
    /// <summary>
    /// Optional input gate: when set, a true return disables scroller input and a false return
    /// enables it.
    /// </summary>
    private Func<bool> m_InputCallback = null;
    public appViewerCamera(string name) : base(name) {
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
        m_InputScroller.SetZoomRange(DEFAULT_DEPTH, 0.0f);
        // Passes 100 to ZoomEnable, where the editor camera passes 200.
        m_InputScroller.ZoomEnable(100.0f);
        m_InputScroller.SetRange(-300.0f, -200.0f, 300.0f, 200.0f, -250.0f);
        m_InputScroller.SetLeftRightRageSuppression(sysInputScroller.RangeSuppression.SPRING);
        m_InputScroller.SetTopRageSuppression(sysInputScroller.RangeSuppression.SPRING);
        m_InputScroller.SetBottomRageSuppression(sysInputScroller.RangeSuppression.WALL);

        // Stored for ResetInit, which moves the camera back to this operator position.
        m_PrePos = appCameraOperator.instance.transform.position;
    }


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
        // Checked on every Input call before the scroller update, so input follows the callback
        // each frame. After ResetInputCallback clears the gate, whichever state was applied last
        // stays in place.
        if (m_InputCallback != null)
        {
            if (!m_InputCallback())
            {
                m_InputScroller.InputEnable();
            }
            else
            {
                m_InputScroller.InputDisable();
            }
        }

        m_InputScroller.Update((sysInputManager.TouchInfo touchInfo) => {
            return touchInfo.pos;
        });
    }


    public void ResetInputCallback()
    {
        m_InputCallback = null;
    }

    public void SetInputCallback(Func<bool> callback)
    {
        m_InputCallback = callback;
    }

    // 取得.
    public override float GetRangeMinX()
    {
        return m_InputScroller.GetRangeMin().x;
    }

    public override float GetRangeMaxX()
    {
        return m_InputScroller.GetRangeMax().x;
    }

    public override float GetRangeMinY()
    {
        return m_InputScroller.GetRangeMin().y;
    }

    public override float GetRangeMaxY()
    {
        return m_InputScroller.GetRangeMax().y;
    }


    // 範囲設定.
    public override void SetRange(float minx, float miny, float maxx, float maxy)
    {
        m_InputScroller.SetRange(minx, miny, maxx, maxy);
    }

    public override void SetRangeMinX(float minx)
    {
        // Changes only the left bound, feeding the current other three bounds back in.
        m_InputScroller.SetRange
        (
            minx,
            m_InputScroller.rangeMin.y,
            m_InputScroller.rangeMax.x,
            m_InputScroller.rangeMax.y
        );
    }

    public override void SetRangeMaxX(float maxx)
    {
        m_InputScroller.SetRange
        (
            m_InputScroller.rangeMin.x,
            m_InputScroller.rangeMin.y,
            maxx,
            m_InputScroller.rangeMax.y
        );
    }


    // ゲーム上の座標.
    public override Vector3 GetPos()
    {
        return m_InputScroller.GetCameraPos();
    }

    public override void SetPos(Vector3 pos)
    {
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


    public void ResetInit()
    {
        m_InputScroller.SetCameraPos(m_PrePos);
    }


    public override bool IsMove() 
	{
        return m_InputScroller.IsMove();
    }

    public override void OnEnabled()
    {
        // CAMERA_ZOOM is read here but not seeded, so the stored value is applied as it stands.
        m_InputScroller.SetZoom(appCommon.instance.valueList.GetFieldFloat("CAMERA_ZOOM"));
    }
    public override void OnDisabled()
    {

    }
    public override void OnLock()
    {
        // Locking clears the scroller's state through Reset.
        m_InputScroller.Reset();
    }
}
