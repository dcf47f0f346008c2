/*
 * Shares one Camera among users by reference count: IncRef enables it and hands it out, and DecRef
 * disables it when the count returns to zero, returning true then.
 */
using UnityEngine;

[AddComponentMenu("Scripts/System/Layout/sysLayoutCamera")]
public class sysLayoutCamera : sysMonoBehaviour
{
    Camera m_Camera;
    int m_RefCount;

    public Camera camera { get { return m_Camera; } }

    // Use this for initialization
    protected virtual void Awake()
    {
        // Reuses the GameObject's Camera or adds one.
        m_Camera = (Camera)gameObject.GetComponent(typeof(Camera));

        if (m_Camera == null)
        {
            m_Camera = gameObject.AddComponent<Camera>();
        }
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    public override void Release()
    {
        // Still-referenced cameras only produce a log; the release goes ahead.
        if (m_RefCount > 0) { sysDebugMenu.LogError("参照されているカメラを削除しようとしている"); }

        base.Release();
    }

    public Camera IncRef()
    {
        m_RefCount++;

        m_Camera.enabled = true;

        return m_Camera;
    }

    public bool DecRef()
    {
        m_RefCount--;

        if (m_RefCount == 0)
        {
            m_Camera.enabled = false;

            return true;
        }

        return false;
    }
}
