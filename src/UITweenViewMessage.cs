/*
 * Plays a sound effect once a target tween has run for at least targetTime seconds. Update
 * computes elapsed time as tweenFactor times duration. The first time that value reaches
 * targetTime, Send marks the message as sent, disables the component and plays the sound.
 */
using UnityEngine;

/// <summary>
///   Tween再生中のメッセージ送信
/// </summary>
public class UITweenViewMessage : MonoBehaviour
{
  public UITweener targetTweener
  {
    set { m_TargetTweener = value; }
  }

  public string eventGroup;
  public string eventType;

  public string seKey = string.Empty;
  public float volume = 1.0f;

  public float targetTime = 1.0f;

  public sysValueList values = new sysValueList();

  private UITweener m_TargetTweener;
  private bool m_Sended = false;

  // Use this for initialization
  void Awake()
  {
    m_Sended = false;
    values.Initialize();
  }

  // Update is called once per frame
  void Update()
  {
    if (m_Sended)
    {
      return;
    }

    if (m_TargetTweener != null)
    {
      // With a duration of 2 and a tweenFactor of 0.6, time is 1.2, which reaches the default
      // targetTime of 1.0.
      float time = m_TargetTweener.tweenFactor * m_TargetTweener.duration;
      if (time >= targetTime)
      {
        Send();
      }
    }
  }

  void Send()
  {
    m_Sended = true;
    this.enabled = false;
    PlaySound();
  }

  public void SetSESetting(string key, float vol)
  {
    this.seKey = key;
    this.volume = vol;
  }

  public void SetSESetting(string key)
  {
    SetSESetting(key, this.volume);
  }

  void PlaySound()
  {
    if (!string.IsNullOrEmpty(this.seKey))
    {
      sysMonoSingleton<sysSoundManager>.instance.PlaySE(this.seKey, this.volume);
    }
  }
}
