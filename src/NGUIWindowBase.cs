/*
 * Base window that runs its open and close transitions through tween groups and reports when they
 * finish as named events. Open or Close starts the matching tween group and raises m_FlagActive.
 * Update then polls IsOpened or IsClosed each frame; when the transition finishes, it sends
 * EVENT_OPENED or EVENT_CLOSED once and clears m_FlagActive. Callbacks are registered per key with
 * AddEvent, and handlers such as OnYes and OnNo forward to SendEvent. When m_OperationActive is
 * set, this class also controls the GameObject's active state: Initialize hides it, Open shows it,
 * and it is hidden again after a close finishes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///   ウィンドウベースクラス
/// </summary>
[AddComponentMenu("Scripts/System/NGUI/NGUIWindowBase")]
public class NGUIWindowBase : MonoBehaviour
{
  //! ActiveSelf状態操作制御
  [SerializeField]
  private bool m_OperationActive = true;
  // 選択肢関係
  public static string EVENT_OPENED = "ON_OPENED";
  public static string EVENT_CLOSED = "ON_CLOSED";
  public static string EVENT_RETRY = "ON_RETRY";
  public static string EVENT_BACK = "ON_BACK";
  public static string EVENT_YES = "ON_YES";
  public static string EVENT_NO = "ON_NO";
  public static string EVENT_ENTER = "ON_ENTER";

  // オープンアニメ
  public static int TWEEN_GRP_OPEN = 0;
  // クローズアニメ
  public static int TWEEN_GRP_CLOSE = 1;
  // ユーザー定義アニメ開始番号
  public static int TWEEN_GRP_USER = 10;

  /// <summary>
  /// m_FlagActive means a transition is still waiting to finish, and m_FlagOpen and m_FlagClose say
  /// which one. Because m_FlagClose starts true, a fresh window reports true from both IsClose and
  /// IsClosed.
  /// </summary>
  protected bool m_FlagActive;
  protected bool m_FlagOpen;
  protected bool m_FlagClose = true;

  // イベント情報
  public struct EventDesc
  {
    public string key;
    public System.Object obj;

    public EventMethod method;

    public EventDesc(string _key, EventMethod _method, System.Object _obj)
    {
      this.key = _key;
      this.obj = _obj;
      this.method = _method;
    }

    /// <summary>
    /// The callback receives a copy of this struct, so its obj field carries the context object
    /// passed to AddEvent.
    /// </summary>
    public void Call()
    {
      if (this.method != null)
      {
        this.method(this);
      }
    }
  }

  public delegate void EventMethod(EventDesc desc);

  protected Dictionary<string, EventDesc> m_Events = new Dictionary<string, EventDesc>();

  protected NGUITweenList m_TweenList = new NGUITweenList();

  public bool isOperationActive
  {
    get { return m_OperationActive; }
  }
  public NGUITweenList tweenList
  {
    get { return m_TweenList; }
  }

  //! プロパティリスト
  [SerializeField]
  private sysValueList m_ValueList = new sysValueList();

  public sysValueList valueList
  {
    get { return m_ValueList; }
  }

  //  初期化
  protected virtual void Awake()
  {
    Initialize();
  }
  public virtual void Initialize()
  {
    m_Events.Clear();
    m_ValueList.Clear();

    // TweenListを初期化
    m_TweenList.Initialize(this.gameObject, true);

    //  OBJの表示操作はここで行う。それ以外はデリゲートから
    if (m_OperationActive)
    {
      this.gameObject.SetActive(false);
    }
  }
  public virtual void Release()
  {
    m_Events.Clear();
    m_ValueList.Clear();
  }

  // Update is called once per frame
  public virtual void Update()
  {
    // Nothing is polled until Open or Close raises m_FlagActive, and each transition fires its
    // event at most once.
    if (!m_FlagActive)
    {
      return;
    }

    // 反応
    if (m_FlagOpen)
    {
      //  オープン動作チェック
      if (IsOpened())
      {
        // open event
        SendEvent(EVENT_OPENED);
        m_FlagActive = false;
      }
    }
    else if (m_FlagClose)
    {
      if (IsClosed())
      {
        //  クローズ動作チェック
        // close event
        SendEvent(EVENT_CLOSED);
        m_FlagActive = false;
        if (m_OperationActive)
        {
          // The object is hidden only here, after the close tween ends, so Close itself leaves the
          // window visible while the animation plays.
          this.gameObject.SetActive(false);
        }
      }
    }
  }

  // 特定のParent以下のGameObjectのActive状態を変更する
  public void SetChildActive(string objectName, bool sw)
  {
    GameObject obj = NGUIUtil.FindChildAll(this.gameObject, objectName);
    if (obj != null)
    {
      obj.SetActive(sw);
    }
  }
  //  オープン
  public void Open()
  {
    NGUITweenList.Group openGroup = m_TweenList.GetGroup(TWEEN_GRP_OPEN);
    if (openGroup != null)
    {
      openGroup.Play(true);
    }

    m_FlagActive = true;
    m_FlagOpen = true;
    m_FlagClose = false;

    //  OBJの表示操作はここで行う。それ以外はデリゲートから
    if (m_OperationActive)
    {
      this.gameObject.SetActive(true);
    }
  }
  //  クローズ
  public void Close()
  {
    NGUITweenList.Group closeGroup = m_TweenList.GetGroup(TWEEN_GRP_CLOSE);
    if (closeGroup != null)
    {
      closeGroup.Play(true);
    }

    m_FlagActive = true;
    m_FlagOpen = false;
    m_FlagClose = true;
  }
  //  オープン中？
  public bool IsOpen()
  {
    return m_FlagOpen;
  }
  //  クローズ中？
  public bool IsClose()
  {
    return m_FlagClose;
  }
  public bool IsOpened()
  {
    if (m_FlagOpen)
    {
      //  オープン動作チェック
      NGUITweenList.Group openGroup = m_TweenList.GetGroup(TWEEN_GRP_OPEN);
      if (openGroup != null)
      {
        // With an open group, the window counts as opened when that group reports IsDisable.
        // Without one, it counts as opened on the first Update after Open.
        return openGroup.IsDisable();
      }
      return true;
    }

    return false;
  }
  public bool IsClosed()
  {
    if (m_FlagClose)
    {
      //  クローズ動作チェック
      NGUITweenList.Group closeGroup = m_TweenList.GetGroup(TWEEN_GRP_CLOSE);
      if (closeGroup != null)
      {
        return closeGroup.IsDisable();
      }
      // With no close group, the window counts as closed at once.
      return true;
    }

    return false;
  }

  //  イベント設定
  public virtual void AddEvent(string key, EventMethod method, System.Object obj)
  {
    // Only the first registration for each key is kept. Later AddEvent calls with the same key are
    // ignored until Initialize or Release clears the table.
    if (!m_Events.ContainsKey(key))
    {
      EventDesc desc = new EventDesc(key, method, obj);

      m_Events.Add(key, desc);
    }
  }
  public virtual void AddEvent(string key, EventMethod method)
  {
    AddEvent(key, method, null);
  }
  //  イベント呼び出し
  public virtual void SendEvent(string key)
  {
    EventDesc desc;
    // Keys with no registered callback are ignored.
    if (m_Events.TryGetValue(key, out desc))
    {
      desc.Call();
    }
  }
  public virtual void OnEnter()
  {
    SendEvent(EVENT_ENTER);
  }
  public virtual void OnYes()
  {
    SendEvent(EVENT_YES);
  }
  public virtual void OnNo()
  {
    SendEvent(EVENT_NO);
  }
  public virtual void OnRetry()
  {
    SendEvent(EVENT_RETRY);
  }
  public virtual void OnBack()
  {
    SendEvent(EVENT_BACK);
  }
}
