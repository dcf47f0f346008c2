/*
 * Result-screen camera that frames the local team's players without user input. OnEnabled starts
 * from the previous camera's position and depth, and copies its auto Y-offset setting when that
 * camera was a follow camera. Each Update then computes a target from the players and eases toward
 * it, and GetPos reports the eased position.
 */
using UnityEngine;

public class appStageCameraResult : sysCameraBase
{
    float m_Depth;
    bool m_AutoOffset;
    Vector3 m_Pos = Vector3.zero;


    public appStageCameraResult(string name) : base(name)
    {
    }


    // カメラの挙動.
    public override void Initialize()
    {
        base.Initialize();
        isValidPause = false;
    }

    public override void Release()
    {
        base.Release();
    }

    public override void Update()
    {
        Vector3 centerpos = Vector3.zero;
        // These track the minimum and maximum draw X of the players, and their spread is compared
        // with the visible width below.
        float left = float.MaxValue, right = float.MinValue;
        int num = 0;
        appTeamManager.localTeam.CallPlayerObject((appObject obj) => {
            Vector3 pos = obj.GetPosDrawOffset();
            if (left > pos.x)
            {
                left = pos.x;
            }
            if (right < pos.x)
            {
                right = pos.x;
            }
            centerpos += pos;
            num++;
        });

        // Average player Z, used as the depth at which the screen's left and right edges are
        // measured.
        float defaultDepth = centerpos.z / num;
        Vector3 leftWorldPos = GetLeftCenterWorldPoint(defaultDepth);
        Vector3 rightWorldPos = GetRightCenterWorldPoint(defaultDepth);

        float distLR = Mathf.Abs(leftWorldPos.x - rightWorldPos.x);
        float drawDistLR = Mathf.Abs(left - right);

        centerpos.x /= num;
        centerpos.y /= num;

        // When the visible width exceeds 1.5 times the player spread, depth moves 15 forward from
        // the current position: a width of 100 against a spread of 40 takes -200 to -185.
        if (distLR > drawDistLR * 1.5f)
        {
            m_Depth = m_Pos.z + 15;
        }

        // Depth is capped at -130, so the camera never comes closer than that.
        if (m_Depth > -130)
        {
            m_Depth = -130;
        }
        centerpos.z = m_Depth;

        float offsetY = appGameCameraFollow.CalcOffsetY(m_AutoOffset, centerpos.z);

        centerpos.y += offsetY;

        Vector3 def = centerpos - m_Pos;
        // Covers 10% of the remaining offset per update and snaps once within 0.1: moving from x 0
        // toward 10, it goes to 1, then 1.9.
        if (def.magnitude > 0.1f)
        {
            m_Pos = m_Pos + def * 0.1f;
        }
        else
        {
            m_Pos = centerpos;
        }
    }

    public override Vector3 GetPos()
    {
        return m_Pos;
    }

    public override void OnEnabled(sysCameraBase prevCamera)
    {
        m_Pos = prevCamera.GetPos();
        m_Depth = m_Pos.z;
        m_AutoOffset = false;
        if (prevCamera is appGameCameraFollow)
        {
            appGameCameraFollow followCamera = prevCamera as appGameCameraFollow;
            m_AutoOffset = followCamera.GetAutoOffsetY();
        }
    }

    public override void OnDisabled()
    {

    }

    public override void OnLock()
    {
    }
}
