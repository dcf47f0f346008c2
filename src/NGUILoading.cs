/*
 * Keeps a single persistent loading-window list behind a static reference and reuses it rather
 * than recreating it. When no instance is registered, Create first looks for an object tagged
 * UILOADINGROOT. It instantiates the Singleton/NGUILoading prefab under SINGLETON_DIR only if no
 * such object is found. When an instance is already registered, Create deactivates and disables it
 * instead.
 */
using UnityEngine;

/// <summary>
///   ローディングウィンドウ管理
///   static参照、DontDestroy
/// </summary>
[AddComponentMenu("Scripts/System/NGUI/NGUILoading")]
public class NGUILoading : NGUIWindowList
{
  public static NGUILoading m_Instance = null;
  public static bool HasInstance()
  {
    return m_Instance!=null;
  }
  public static NGUILoading instance
  {
    get{return m_Instance;}
  }

  //! インスタンス作成
  public static void Create()
  {
    if (m_Instance == null)
    {
      GameObject go = GameObject.FindWithTag("UILOADINGROOT");
      // An object that already has the UILOADINGROOT tag is used as is, and nothing more is done
      // with it here.
      if(go == null)
      {
        UnityEngine.Object obj = Resources.Load("Singleton/NGUILoading");

        if (obj != null)
        {
          go = UnityEngine.Object.Instantiate(obj) as GameObject;
          if (go != null)
          {
            GameObject dir = GameObject.FindGameObjectWithTag("SINGLETON_DIR");
            if (dir != null)
            {
              go.transform.parent = dir.transform;
            }
          }
        }
      }
    }
    else
    {
      // The existing instance is kept and reset rather than destroyed, so the Activate call in the
      // two-argument Create reuses it.
      m_Instance.Disactivate();
      m_Instance.Disable();
    }
  }
  //! インスタンス作成
  public static NGUIWindowBase Create(string activateName, bool back = true)
  {
    // back defaults to true here, unlike the downloading manager's version.
    Create();

    if (m_Instance != null)
    {
      return m_Instance.Activate(activateName, back);
    }
    
    return null;
  }
  //! インスタンス削除
  public static void Destroy()
  {
    if (m_Instance != null)
    {
      m_Instance.Release();
      GameObject.Destroy(m_Instance.gameObject);
      m_Instance = null;
    }
  }

  public static void DisactivateDestroy()
  {
    if(m_Instance!=null)
    {
      //  削除
      if (m_Instance.current != null)
      {
        // Destruction waits for the current window's EVENT_CLOSED, and m_Instance keeps pointing
        // at the deactivated object.
        m_Instance.current.AddEvent(NGUIWindowBase.EVENT_CLOSED,
          (NGUIWindowBase.EventDesc desc) =>
          {
            NGUILoading inst = (NGUILoading)desc.obj;

            if (inst != null)
            {
              inst.Release();
              GameObject.Destroy(inst.gameObject);
            }
          }, m_Instance);
      }

      m_Instance.Disactivate();
    }
  }
  //  初期化
  public override void Initialize()
  {
    m_Instance = this;

    DontDestroyOnLoad(this);
  }
  public override void Release()
  {
  }

  void Update()
  {
  
  }
}
