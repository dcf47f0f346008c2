/*
 * Turns touch, pinch and mouse wheel input into a scroll position and zoom for a camera, tracked
 * in screen space. Update, called once per frame with a function that reads a touch's position,
 * moves a target point m_TouchPos from drags and flicks, eases the current point m_Pos toward it,
 * then holds m_Pos inside screen bounds with a wall or spring. SetRange and SetCameraPos turn
 * world coordinates into these screen values by projecting through the camera as if it sat at the
 * origin, and GetCameraPos converts back at depth m_Zoom. Initialize supplies the camera, and
 * SetZoomRange should come before SetRange, whose zoom is clamped to that range, which starts at
 * zero.
 */
using UnityEngine;

public class sysInputScroller
{
    public delegate Vector2 GetTouchPosFunc(sysInputManager.TouchInfo touchInfo);

    public enum Mode
    {
        SCROLL_X,
        SCROLL_Y,
        SCROLL_XY,
    }

    public enum RangeSuppression
    {
        WALL,
        SPRING,
    }

    public static float FLICK_STRENGTH = 20.0f;
    public static float SCROLL_SPEED = 0.1f;

    Mode m_Mode = Mode.SCROLL_XY;
    bool m_Enable = true;

    bool m_Touch;
    bool m_Pinch;
    bool m_Flick;

    Camera m_Camera;

    int m_TouchId;
    int m_TouchFrame;

    /// <summary>
    /// Raw touch position at touch start, the target point that m_Pos eases toward, and the
    /// target's previous value.
    /// </summary>
    Vector2 m_TouchPosStart = Vector2.zero;
    Vector2 m_TouchPosPrev = Vector2.zero;
    Vector2 m_TouchPos = Vector2.zero;

    /// <summary>
    /// m_Pos is the eased scroll position and m_PosStart its value at touch start; m_PosMin and
    /// m_PosMax are screen bounds derived from the world range m_RangeMin and m_RangeMax.
    /// </summary>
    Vector2 m_PosStart = Vector2.zero;
    Vector2 m_Pos = Vector2.zero;
    Vector2 m_PosMin = Vector2.zero;
    Vector2 m_PosMax = Vector2.zero;
    Vector2 m_RangeMin = Vector2.zero;
    Vector2 m_RangeMax = Vector2.zero;
    public Vector2 rangeMin { get { return m_RangeMin; } }
    public Vector2 rangeMax { get { return m_RangeMax; } }

    float m_PinchLength;
    float m_PinchStartZoom;
    float m_PinchZoom;

    float m_Zoom;
    float m_ZoomMin;
    float m_ZoomMax;

    float m_ZoomRatio = 2.0f;
    float m_FlickStrength = 20.0f;
    float m_ScrollSpeed = 0.1f;

    /// <summary>
    /// Per-edge handling once m_Pos crosses a bound; each starts as WALL, the enum's first value.
    /// </summary>
    RangeSuppression m_Left;
    RangeSuppression m_Right;
    RangeSuppression m_Top;
    RangeSuppression m_Bottom;

    bool m_ZoomValid;

    public void Initialize(Camera cam, Mode mode, float flickStrength, float scrollSpeed)
    {
        m_Camera = cam;
        m_Mode = mode;
        m_FlickStrength = flickStrength;
        m_ScrollSpeed = scrollSpeed;
    }

    public void Reset()
    {
        m_Touch = false;
        m_Pinch = false;
    }

    public void Release()
    {
        m_Camera = null;
    }

    public void Update(GetTouchPosFunc get_touch_pos)
    {
        if (m_Enable && sysInputManager.touchCount > 0)
        {
            // Three or more touches cancel both gestures and return before easing and bound
            // handling, so the scroll freezes for that frame.
            if (sysInputManager.touchCount > 2)
            {
                m_Touch = false;
                m_Pinch = false;
                return;
            }

            if (m_ZoomValid)
            {
                if (sysInputManager.touchCount == 2)
                {
                    {
                        // ピンチ
                        Vector3 delta = Vector3.zero;

                        m_Touch = false;

                        if (!m_Pinch)
                        {
                            m_Pinch = true;

                            // On the first pinch frame the finger distance and the current zoom
                            // become the baseline the pinch is measured against.
                            delta = get_touch_pos(sysInputManager.touchInfo[0]) - get_touch_pos(sysInputManager.touchInfo[1]);
                            m_PinchLength = delta.magnitude;
                            m_PinchStartZoom = m_Zoom;
                            m_PinchZoom = m_Zoom;
                        }


                        delta = get_touch_pos(sysInputManager.touchInfo[0]) - get_touch_pos(sysInputManager.touchInfo[1]);
                        float len = delta.magnitude;

                        // The zoom target shifts by 0.0025 times m_ZoomRatio per pixel of distance
                        // change. Example: baseline 200, now 700, ratio 2 gives (700 - 200) × 2 ×
                        // 0.0025 = 2.5 above the start zoom; pinching closer gives a negative
                        // change.
                        if (len < m_PinchLength)
                        {
                            m_PinchZoom = m_PinchStartZoom + (len - m_PinchLength) * m_ZoomRatio * 0.0025f;
                        }
                        else
                        {
                            m_PinchZoom = m_PinchStartZoom + (len - m_PinchLength) * m_ZoomRatio * 0.0025f;
                        }

                        // While any gap remains, each frame moves the zoom 10% of the gap, so the
                        // 2.5 change in that example is reached gradually.
                        if (Mathf.Abs(m_PinchZoom - m_Zoom) > 0.0f)
						{
							float zoom = m_Zoom + (m_PinchZoom - m_Zoom) * 0.1f;

							// The world point at the screen centre is read at the old zoom,
							// SetRange stores the new zoom clamped to the zoom range and
							// recomputes the bounds, and SetCameraPos places the same x and y at
							// the new depth, keeping the view centred while zooming.
							Vector3 pos = GetCameraCenterPos(-m_Zoom);

							SetRange(m_RangeMin.x, m_RangeMin.y, m_RangeMax.x, m_RangeMax.y, zoom);
							SetCameraPos(new Vector3(pos.x, pos.y, m_Zoom));
						}
                    }

                    // Pinch frames end here, skipping drag, easing and bound handling.
                    return;
                }
                else
                {
                    m_Pinch = false;
                }
            }

            {
                sysInputManager.TouchInfo info = sysInputManager.touchInfo[0];

                if (info != null)
                {
                    Vector2 posTouch = get_touch_pos(info);

                    if (!m_Touch)
                    {
                        m_TouchId = info.uniqid;
                        m_Flick = false;

                        m_Touch = true;
                        m_TouchFrame = 0;

                        m_PosStart = m_Pos;
                        m_TouchPosStart = posTouch;
                        m_TouchPos = m_Pos;
                        m_TouchPosPrev = m_Pos;
                    }

                    // While a touch is tracked, a different finger in slot 0 is ignored until
                    // m_Touch is cleared, and such frames skip easing.
                    if (m_TouchId != info.uniqid)
                    {
                        return;
                    }

                    // The finger's offset is added to the scroll position held at touch start.
                    // Example: start position (100, 100) and a finger moving from (300, 300) to
                    // (320, 290) give a target of (120, 90).
                    posTouch = m_PosStart + (posTouch - m_TouchPosStart);

                    Vector2 delta2 = posTouch - m_TouchPosPrev;

                    // Changes of 2 pixels or less from m_TouchPosPrev are ignored; on a larger
                    // change the old target becomes m_TouchPosPrev.
                    if (delta2.sqrMagnitude > 2.0f * 2.0f)
                    {
                        m_TouchPosPrev = m_TouchPos;
                        m_TouchPos = posTouch;
                    }
                }
            }
        }
        else
        {
            // This branch also runs while input is disabled, ending any drag as a release would.
            if (!m_Pinch)
            {
                if (m_Touch == true)
                {
                    Vector2 delta = m_TouchPos - m_Pos;
                    float len = delta.magnitude;

                    // A release counts as a flick when easing ran last frame, m_TouchFrame is
                    // under 20 and more than 5 pixels of gap remain; the gap is then extended by
                    // m_FlickStrength. Example: a gap of (8, 0) with strength 20 moves the target
                    // 160 pixels further.
                    if (m_TouchFrame > 0 && m_TouchFrame < 20 && len > 5.0f)
                    {
                        m_Flick = true;
                        m_TouchFrame = 0;

                        m_TouchPos = m_TouchPos + delta * m_FlickStrength;
                    }
                }
            }

            m_Touch = false;
            m_Pinch = false;
        }

        {
            Vector2 delta = m_TouchPos - m_Pos;
            float len = 0.0f;

            switch (m_Mode)
            {
                case Mode.SCROLL_X: len = Mathf.Abs(delta.x); break;
                case Mode.SCROLL_Y: len = Mathf.Abs(delta.y); break;
                default: len = delta.magnitude; break;
            }

            // A gap of 10 pixels or less, measured along the scrolled axis in the single-axis
            // modes, stops easing without snapping, so m_Pos can rest up to 10 pixels from the
            // target.
            if (len > 10.0f)
            {
                // Normal easing closes half the gap each frame, while a flick uses m_ScrollSpeed
                // instead. Example: a 100 pixel gap closes by 50 normally, or by 10 with speed 0.1
                // while flicking.
                float spd = m_ScrollSpeed;

                if (len < 20.0f)
                {
                    // m_TouchFrame restarts at 1 whenever the gap is under 20, so it counts
                    // consecutive frames with a gap of 20 or more, which the flick test and IsMove
                    // read.
                    m_TouchFrame = 0;
                }
                m_TouchFrame++;

                if (!m_Flick)
                {
                    spd = 0.5f;
                }

                switch (m_Mode)
                {
                    case Mode.SCROLL_X: m_Pos.x += delta.x * spd; break;
                    case Mode.SCROLL_Y: m_Pos.y += delta.y * spd; break;
                    default: m_Pos += delta * spd; break;
                }
            }
            else
            {
                m_Flick = false;
                m_TouchFrame = 0;
            }
        }

        if (m_Mode == Mode.SCROLL_X || m_Mode == Mode.SCROLL_XY)
        {
            // Bounds apply after easing every frame, touching or not. WALL pins target and
            // position to the bound; SPRING pulls each 20% of the way back per frame. Example:
            // bound 0 and position -50 become -40, then -32.
            if (m_Pos.x < m_PosMin.x)
            {
                switch (m_Left)
                {
                    case RangeSuppression.WALL:
                        {
                            m_TouchPos.x = m_PosMin.x;
                            m_Pos.x = m_PosMin.x;
                        } break;
                    case RangeSuppression.SPRING:
                        {
                            m_TouchPos.x += (m_PosMin.x - m_TouchPos.x) * 0.2f;
                            m_Pos.x += (m_PosMin.x - m_Pos.x) * 0.2f;
                        } break;
                }
            }
            else if (m_Pos.x > m_PosMax.x)
            {
                switch (m_Right)
                {
                    case RangeSuppression.WALL:
                        {
                            m_TouchPos.x = m_PosMax.x;
                            m_Pos.x = m_PosMax.x;
                        } break;
                    case RangeSuppression.SPRING:
                        {
                            m_TouchPos.x += (m_PosMax.x - m_TouchPos.x) * 0.2f;
                            m_Pos.x += (m_PosMax.x - m_Pos.x) * 0.2f;
                        } break;
                }
            }
        }

        if (m_Mode == Mode.SCROLL_Y || m_Mode == Mode.SCROLL_XY)
        {
            if (m_Pos.y < m_PosMin.y)
            {
                // Bottom pairs with m_PosMin.y and top with m_PosMax.y.
                switch (m_Bottom)
                {
                    case RangeSuppression.WALL:
                        {
                            m_TouchPos.y = m_PosMin.y;
                            m_Pos.y = m_PosMin.y;
                        } break;
                    case RangeSuppression.SPRING:
                        {
                            m_TouchPos.y += (m_PosMin.y - m_TouchPos.y) * 0.2f;
                            m_Pos.y += (m_PosMin.y - m_Pos.y) * 0.2f;
                        } break;
                }
            }
            else if (m_Pos.y > m_PosMax.y)
            {
                switch (m_Top)
                {
                    case RangeSuppression.WALL:
                        {
                            m_TouchPos.y = m_PosMax.y;
                            m_Pos.y = m_PosMax.y;
                        } break;
                    case RangeSuppression.SPRING:
                        {
                            m_TouchPos.y += (m_PosMax.y - m_TouchPos.y) * 0.2f;
                            m_Pos.y += (m_PosMax.y - m_Pos.y) * 0.2f;
                        } break;
                }
            }
        }

        if (m_Enable && m_ZoomValid)
        {
            // Each frame the wheel reading times m_ZoomRatio is added to the zoom, then recentred
            // the same way as a pinch step.
            float zoom = m_Zoom + sysInputManager.GetMouseWheel() * m_ZoomRatio;

            if (zoom != m_Zoom)
            {
                Vector3 pos = GetCameraCenterPos(-m_Zoom);

                SetRange(m_RangeMin.x, m_RangeMin.y, m_RangeMax.x, m_RangeMax.y, zoom);
                SetCameraPos(new Vector3(pos.x, pos.y, m_Zoom));
            }
        }
    }

    public void InputEnable()
    {
        m_Enable = true;
    }

    public void InputDisable()
    {
        m_Enable = false;
    }

    public void SetZoom(float zoom)
    {
        SetRange(m_RangeMin.x, m_RangeMin.y, m_RangeMax.x, m_RangeMax.y, zoom);
    }

    public float GetZoom() { return m_Zoom; }

    public void SetPos(float x, float y)
    {
        // Target and position are set together, so no easing follows.
        m_Pos.x = m_TouchPos.x = x;
        m_Pos.y = m_TouchPos.y = y;
    }

    public void SetPos(Vector2 pos)
    {
        SetPos(pos.x, pos.y);
    }

    public Vector2 GetPos() { return m_Pos; }

    public void SetCameraPos(float x, float y, float z)
    {
        SetCameraPos(new Vector3(x, y, z));
    }

    public void SetCameraPos(Vector2 pos)
    {
        if (m_Camera != null)
        {
            // Clamps to the world range, then projects with the camera moved to the origin for the
            // call, so the result reflects rotation and projection but not the camera's position,
            // which is restored afterwards. This overload projects at depth 0 and leaves m_Zoom
            // unchanged.
            if (pos.x < m_RangeMin.x) { pos.x = m_RangeMin.x; }
            else if (pos.x > m_RangeMax.x) { pos.x = m_RangeMax.x; }

            if (pos.y < m_RangeMin.y) { pos.y = m_RangeMin.y; }
            else if (pos.y > m_RangeMax.y) { pos.y = m_RangeMax.y; }

            Vector3 p = m_Camera.transform.position;
            m_Camera.transform.position = Vector3.zero;
            m_Pos = m_TouchPos = m_Camera.WorldToScreenPoint(pos);
            m_Camera.transform.position = p;
        }
        else
        {
            m_Pos = m_TouchPos = Vector2.zero;
        }
    }

    public void SetCameraPos(Vector3 pos)
    {
        if (m_Camera != null)
        {
            if (pos.x < m_RangeMin.x) { pos.x = m_RangeMin.x; }
            else if (pos.x > m_RangeMax.x) { pos.x = m_RangeMax.x; }

            if (pos.y < m_RangeMin.y) { pos.y = m_RangeMin.y; }
            else if (pos.y > m_RangeMax.y) { pos.y = m_RangeMax.y; }

            Vector3 p = m_Camera.transform.position;
            m_Camera.transform.position = Vector3.zero;
            m_Pos = m_TouchPos = m_Camera.WorldToScreenPoint(pos);
            m_Camera.transform.position = p;

            // The z component becomes the zoom without clamping.
            m_Zoom = pos.z;
        }
        else
        {
            m_Pos = m_TouchPos = Vector2.zero;
        }
    }

    public Vector3 GetCameraPos()
    {
        if (m_Camera != null)
        {
            Vector3 p = m_Camera.transform.position;
            m_Camera.transform.position = Vector3.zero;
			// Reverses SetCameraPos by unprojecting m_Pos at depth m_Zoom with the camera at the
			// origin.
			Vector3 pos = m_Camera.ScreenToWorldPoint(new Vector3(m_Pos.x, m_Pos.y, m_Zoom));
			m_Camera.transform.position = p;

            return pos;
        }
        else
        {
            return Vector3.zero;
        }
    }

    public Vector3 GetCameraCenterPos(float z)
    {
        if (m_Camera != null)
        {
            // Unlike the other conversions, this one uses the camera at its actual position.
            return m_Camera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, z));
        }
        else
        {
            return Vector3.zero;
        }
    }

    public void SetRange(float minx, float miny, float maxx, float maxy, float zoom)
    {
        m_RangeMin.x = minx;
        m_RangeMin.y = miny;
        m_RangeMax.x = maxx;
        m_RangeMax.y = maxy;

        // The zoom is clamped first; if SetZoomRange was never called both limits are 0, so the
        // zoom becomes 0.
        if (zoom < m_ZoomMin)
        {
            zoom = m_ZoomMin;
        }
        else if (zoom > m_ZoomMax)
        {
            zoom = m_ZoomMax;
        }

        if (m_Camera != null)
        {
            Vector3 p = m_Camera.transform.position;
            m_Camera.transform.position = Vector3.zero;
            Vector3 min = m_Camera.WorldToScreenPoint(new Vector3(minx, miny, zoom));
            Vector3 max = m_Camera.WorldToScreenPoint(new Vector3(maxx, maxy, zoom));
            m_Camera.transform.position = p;

            // The world maximum corner's screen point becomes the lower bound and the minimum
            // corner's the upper bound, and the edge tests in Update read them that way.
            m_PosMin.x = max.x; 
            m_PosMin.y = max.y; 
            m_PosMax.x = min.x;
            m_PosMax.y = min.y;
        }
        else
        {
            // With no camera the world values serve directly as screen bounds.
            m_PosMin.x = minx;
            m_PosMin.y = miny;
            m_PosMax.x = maxx;
            m_PosMax.y = maxy;
        }

        m_Zoom = zoom;
    }

    public void SetRange(float minx, float miny, float maxx, float maxy)
    {
        // Same as the five-argument form, except that the current m_Zoom is kept unclamped.
        m_RangeMin.x = minx;
        m_RangeMin.y = miny;
        m_RangeMax.x = maxx;
        m_RangeMax.y = maxy;

        if (m_Camera != null)
        {
            Vector3 p = m_Camera.transform.position;
            m_Camera.transform.position = Vector3.zero;
            Vector3 min = m_Camera.WorldToScreenPoint(new Vector3(minx, miny, m_Zoom));
            Vector3 max = m_Camera.WorldToScreenPoint(new Vector3(maxx, maxy, m_Zoom));
            m_Camera.transform.position = p;

            m_PosMin.x = max.x; 
            m_PosMin.y = max.y; 
            m_PosMax.x = min.x;
            m_PosMax.y = min.y;
        }
        else
        {
            m_PosMin.x = minx;
            m_PosMin.y = miny;
            m_PosMax.x = maxx;
            m_PosMax.y = maxy;
        }
    }

    public Vector2 GetRangeMin() { return m_PosMin; }
    public Vector2 GetRangeMax() { return m_PosMax; }

    public void SetZoomRange(float min, float max)
    {
        m_ZoomMin = min;
        m_ZoomMax = max;
    }

    public void ZoomEnable()
    {
        m_ZoomValid = true;
        m_ZoomRatio = 2.0f;
    }

    public void ZoomEnable(float ratio)
    {
        m_ZoomValid = true;
        m_ZoomRatio = ratio;
    }

    public void ZoomDisable()
    {
        m_ZoomValid = false;
    }

    public void SetLeftRightRageSuppression(RangeSuppression supp)
    {
        m_Left = supp;
        m_Right = supp;
    }

    public void SetLeftRageSuppression(RangeSuppression supp)
    {
        m_Left = supp;
    }

    public void SetRightRageSuppression(RangeSuppression supp)
    {
        m_Right = supp;
    }

    public void SetTopBottomRageSuppression(RangeSuppression supp)
    {
        m_Top = supp;
        m_Bottom = supp;
    }

    public void SetTopRageSuppression(RangeSuppression supp)
    {
        m_Top = supp;
    }

    public void SetBottomRageSuppression(RangeSuppression supp)
    {
        m_Bottom = supp;
    }

    public bool IsMove()
    {
        // True while easing is running, including the coasting after a flick.
        return m_TouchFrame > 0;
    }
}
