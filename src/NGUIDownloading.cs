/*
 * Keeps a single persistent downloading-window list reachable through a static reference. Create
 * tears down any current instance through DisactivateDestroy. It then instantiates the
 * Singleton/NGUIDownloading prefab under the object tagged SINGLETON_DIR, if such an object
 * exists. The static reference is assigned only when Initialize runs on the new object.
 */
using UnityEngine;

/// <summary>
///   ダウンロード中ウィンドウ管理
///   static参照、DontDestroy
/// </summary>
[AddComponentMenu("Scripts/System/NGUI/NGUIDownloading")]
public class NGUIDownloading : NGUIWindowList
{
  public static NGUIDownloading m_Instance = null;
  public static bool HasInstance()
  {
    return m_Instance!=null;
  }
  public static NGUIDownloading instance
  {
    get{return m_Instance;}
  }

  //! インスタンス作成
  public static void Create()
  {
    //  現在無効なら作り直し
    DisactivateDestroy();
    // The prefab loads even while an old instance still exists, so both can exist together until
    // the old instance's current window reports closing.
    UnityEngine.Object obj = Resources.Load("Singleton/NGUIDownloading");

    if (obj != null)
    {
      GameObject go = UnityEngine.Object.Instantiate(obj) as GameObject;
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
  //! インスタンス作成
  public static NGUIWindowBase Create(string activateName, bool back)
  {
    Create();

    // Returns null when no instance registered itself during Create.
    if(m_Instance!=null)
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
        // The old instance is destroyed only after its current window fires EVENT_CLOSED following
        // Disactivate. With no current window it is deactivated but left alive, and m_Instance is
        // not cleared here.
        m_Instance.current.AddEvent(NGUIWindowBase.EVENT_CLOSED,
          (NGUIWindowBase.EventDesc desc) =>
          {
            NGUIDownloading inst = (NGUIDownloading)desc.obj;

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
  //! 現在表示ウィンドウを取得
  public static NGUIWindowBase GetCurrentWindow()
  {
    if (m_Instance != null)
    {
      return m_Instance.current;
    }
    return null;
  }
  //  初期化
  public override void Initialize()
  {
    // Registers this object as the static instance and keeps it across scene loads.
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
