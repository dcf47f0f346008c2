/*
 * Adds a press-and-hold gesture to an NGUI button and sends the button's event through a named
 * event group. NGUI input notifications (hover, press, click, double click and drag) decide
 * whether to fire eventType, based on the trigger setting. Update times a continuous press and
 * fires holdEventType once the press lasts m_HoldCheckTime seconds. Releasing after that point
 * fires holdEndEventType. Every dispatch goes through _SendEvent to the sysEventController group
 * named by eventGroup and carries any arguments stored in values. A sound effect plays only when
 * that dispatch succeeds.
 */
using UnityEngine;

/// <summary>
///   NGUI拡張用ボタン
/// </summary>
public class NGUIButtonHoldExtention : MonoBehaviour
{

  // Start済みかどうか
  bool mStarted = false;

  // マウスカーソルがこのGameObjectの上にあるかどうか
  bool mHighlighted = false;

  // 発火するイベントの種類
  public enum Trigger
  {
    OnClick,
    OnMouseOver,
    OnMouseOut,
    OnPress,
    OnRelease,
    OnDoubleClick,
  }

  public string eventGroup;
  public string eventType;

  public string seKeyDefault = string.Empty;
  public float volumeDefault = 1.0f;

  public string seKeyHoldStart = string.Empty;
  public float volumeHoldStart = 1.0f;

  public string seKeyHoldEnd = string.Empty;
  public float volumeHoldEnd = 1.0f;

  public Trigger trigger = Trigger.OnClick;

  private string holdEventType;
  private string holdEndEventType;

  public float m_HoldCheckTime = 0.5f;
  private bool m_IsPressed = false;
  private bool m_IsDragged = false;
  private bool m_IsHolded = false;
  private float m_Elapse = 0.0f;
  /// <summary>
  /// Hold timing runs only when at least one hold event name has been set through SetHoldEvent or
  /// SetHoldEndEvent.
  /// </summary>
  public bool isHoldActive
  {
    get { return (!System.String.IsNullOrEmpty(holdEventType) || (!System.String.IsNullOrEmpty(holdEndEventType))); }
  }
  public bool isHold
  {
    get { return m_IsHolded; }
  }
  public bool isPressed
  {
    get { return m_IsPressed; }
  }
  public float touchTime
  {
    get { return m_Elapse; }
  }
  public float touchTimeRate
  {
    // Progress of the current press toward the hold threshold, clamped to 0..1. With the default
    // of 0.5 seconds, a press held for 0.2 seconds gives 0.4.
    get { return Mathf.Clamp01(m_Elapse / m_HoldCheckTime); }
  }

  void OnEnable()
  {
    // Re-applies the hover state when the component is re-enabled after Start while it was last
    // highlighted, so the OnMouseOver and OnMouseOut triggers see the current pointer state.
    if (mStarted && mHighlighted) OnHover(UICamera.IsHighlighted(gameObject));
  }

  void Awake()
  {
    values.Initialize();
  }

  void Start()
  {
    mStarted = true;
  }

  void Update()
  {
    // The timer advances only while the button is pressed, not yet held and not being dragged.
    // Dragging pauses the timer without resetting it. Reaching the threshold fires the hold event
    // once per press.
    if ((isHoldActive == true) && (m_IsPressed == true) && (m_IsHolded == false) && (m_IsDragged == false))
    {
      m_Elapse += sysTimerManager.DeltaTime;

      if (m_Elapse >= m_HoldCheckTime)
      {
        // 押し続けている
        m_IsHolded = true;
        HoldSend();
      }
    }
  }

  /// <summary>
  /// マウスカーソルがのGameObjectの上に来たらこのメソッドが呼ばれます
  /// </summary>
  void OnHover(bool isOver)
  {
    if (enabled)
    {
      if ((isOver && trigger == Trigger.OnMouseOver) ||
        (!isOver && trigger == Trigger.OnMouseOut))
      {
        Send();
      }

      mHighlighted = isOver;
    }
  }

  /// <summary>
  /// マウスボタンが押されたらこのメソッドが呼ばれます
  /// </summary>
  void OnPress(bool isPressed)
  {
    if (enabled)
    {
      if ((isPressed && trigger == Trigger.OnPress) ||
        (!isPressed && trigger == Trigger.OnRelease))
      {
        Send();
      }

      // A new press restarts timing from zero and clears the held state. A release after the
      // threshold fires the hold-end event. m_IsHolded stays true after release until the next
      // press, so isHold still reports the finished hold.
      m_IsPressed = isPressed;
      if (m_IsPressed == true)
      {
        m_Elapse = 0.0f;
        m_IsHolded = false;
      }
      else
      {
        if (m_IsHolded == true)
        {
          HoldEndSend();
        }
      }
    }
  }

  /// <summary>
  /// マウスボタンが押された後放されたらこのメソッドが呼ばれます
  /// </summary>
  void OnClick()
  {
    // NGUI delivers OnClick after the release, so a press that became a hold suppresses the normal
    // click event.
    if (m_IsHolded == true)
    {
      return;
    }

    if (enabled)
    {
      if (trigger == Trigger.OnClick)
      {
        Send();
      }
    }
  }

  /// <summary>
  /// マウスボタンがダブルクリックされたらこのメソッドが呼ばれます
  /// </summary>
  void OnDoubleClick()
  {
    if (enabled)
    {
      if (trigger == Trigger.OnDoubleClick)
      {
        Send();
      }
    }
  }

  /// <summary>
  /// マウスでドラッグされたらこのメソッドが呼ばれます
  /// </summary>
  void OnDragStart()
  {
    m_IsDragged = true;
  }

  /// <summary>
  /// マウスでドラッグされた後に放されたらこのメソッドが呼ばれます
  /// </summary>
  void OnDragEnd()
  {
    m_IsDragged = false;
  }

  // eventType を sysEventController経由で発行
  void Send()
  {
    if(_SendEvent(eventType))
    {
      PlaySound(seKeyDefault, volumeDefault);
    }
  }
  void HoldSend()
  {
    if (_SendEvent(holdEventType))
    {
      PlaySound(seKeyHoldStart, volumeHoldStart);
    }
  }
  void HoldEndSend()
  {
    if(_SendEvent(holdEndEventType))
    {
      PlaySound(seKeyHoldEnd, volumeHoldEnd);
    }
  }
  /// <summary>
  /// Returns false, which skips the sound, when the event name is empty or no group exists for
  /// eventGroup. Otherwise it sends the event and copies each stored value into the message, using
  /// the callback only when the list has entries.
  /// </summary>
  bool _SendEvent(string _eventType)
  {
    if (string.IsNullOrEmpty(_eventType)) return false;

    sysEventController.Group group = sysEventController.GetGroup(this.eventGroup);
    if (group != null)
    {
      if (values.list.Count > 0)
      {
        group.Send(_eventType, delegate (sysEventController.Message message)
        {
          for (int i = 0; i < values.list.Count; i++)
          {
            message.AddField(values.list[i]);
          }
        });
      }
      else
      {
        group.Send(_eventType);
      }

      // 発火
      return true;
    }
    return false;
  }

  public void SetSESettingDefault(string key, float vol)
  {
    this.seKeyDefault= key;
    this.volumeDefault = vol;
  }

  public void SetSESettingDefault(string key)
  {
    // Changes only the key and keeps the current volume; the other single-argument setters behave
    // the same way.
    SetSESettingDefault(key, this.volumeDefault);
  }

  public void SetSESettingHoldStart(string key, float vol)
  {
    this.seKeyHoldStart = key;
    this.volumeHoldStart = vol;
  }

  public void SetSESettingHoldStart(string key)
  {
    SetSESettingHoldStart(key, this.volumeHoldStart);
  }

  public void SetSESettingEnd(string key, float vol)
  {
    this.seKeyHoldEnd = key;
    this.volumeHoldEnd = vol;
  }
  public void SetSESettingEnd(string key)
  {
    SetSESettingEnd(key, this.volumeHoldEnd);
  }

  void PlaySound(string seKey, float volume)
  {
    if (!string.IsNullOrEmpty(seKey))
    {
      sysMonoSingleton<sysSoundManager>.instance.PlaySE(seKey, volume);
    }
  }

  public void SetHoldEvent(string viewId, System.Object eventId)
  {
    // Builds the event name as viewId@eventId, so SetHoldEvent("Home", 3) yields "Home@3". Setting
    // it also makes isHoldActive true.
    holdEventType = viewId + "@" + eventId.ToString();
  }

  public void SetHoldEndEvent(string viewId, System.Object eventId)
  {
    holdEndEventType = viewId + "@" + eventId.ToString();
  }

  /// <summary>
  /// Arguments attached to every event this button sends. The SetArg overloads append, so repeated
  /// calls add more fields, and the overloads without a key pass null as the field name.
  /// </summary>
  public sysValueList values = new sysValueList();

  public void SetArg(GameObject arg)
  {
    values.AddField(null, arg);
  }
  public void SetArg(string arg)
  {
    values.AddField(null, arg);
  }
  public void SetArg(string key, string arg)
  {
    values.AddField(key, arg);
  }
  public void SetArg(int arg)
  {
    values.AddField(null, arg);
  }
  public void SetArg(string key, int arg)
  {
    values.AddField(key, arg);
  }
  public void SetArg(float arg)
  {
    values.AddField(null, arg);
  }
  public void SetArg(string key, float arg)
  {
    values.AddField(key, arg);
  }
}
