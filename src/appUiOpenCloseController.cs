/*
 * Drives a UI object's open and close animations from NGUI tween groups found under it and tracks
 * a four-step state: opening, opened, closing and closed. Open and Close play a group and hook the
 * finish of that group's first tween to OnOpened or OnClosed; with no tween list or no matching
 * group they finish at once. OnOpened then starts the middle group, and each finish fires the
 * callback set through OpenedEvent or ClosedEvent. Until Initialize runs there is no tween list,
 * so Open and Close complete immediately.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Ui/appUiOpenCloseController")]
public class appUiOpenCloseController
{
	enum STATE
	{
		OPENING,
		OPENED,
		CLOSING,
		CLOSED,
	}

	public delegate void EventCallback();

	public static readonly int OPEN_TWEEN_GROUP_ID = 0;
	public static readonly int CLOSE_TWEEN_GROUP_ID = 1;// 1or-1(開閉使用パターンに応じて使う)
	public static readonly int OPENED_TWEEN_GROUP_ID = 2;
	public enum TWEEN { OPEN = 0 }
	public enum TweenID { OPEN = 0 }
	public enum Type { LIGHT = 3 }

	NGUITweenList	m_TweenList;
	public NGUITweenList TweenList { get { return m_TweenList; } }

	STATE m_State = STATE.CLOSED;
	public bool IsOpening { get { return m_State == STATE.OPENING; } }
	public bool IsOpened { get { return m_State == STATE.OPENED; } }
	public bool IsOpen { get { return m_State == STATE.OPENED || m_State == STATE.OPENING; } }
	public bool IsClosing { get { return m_State == STATE.CLOSING; } }
	public bool IsClosed { get { return m_State == STATE.CLOSED; } }
	public bool IsClose { get { return m_State == STATE.CLOSED || m_State == STATE.CLOSING ; } }

	/// <summary>
	/// Group played by StartMiddle after an open finishes; the constructor sets it to
	/// OPENED_TWEEN_GROUP_ID, which is 2.
	/// </summary>
	int m_MiddleTweenGroupId = -1;
	int m_OpenedGroupId = -1;
	
	/// <summary>
	/// Opendメソッドの終了時に呼ばれる.
	/// </summary>
	EventCallback m_OpenedCallback;
	public EventCallback OpenedEvent { set{ m_OpenedCallback = value; } }

	/// <summary>
	/// Closeメソッドの終了時に呼ばれる.
	/// </summary>
	EventCallback m_ClosedCallback;
	public EventCallback ClosedEvent { set{ m_ClosedCallback = value; } }

	bool m_DontPlayMiddleTween;
	public bool DontPlayMiddleTween { set { m_DontPlayMiddleTween = value; } }

	/// <summary>
	/// Closing & Opening中のtweenのgroupIdを指定しなおします.
	/// </summary>
	public int middleTweenGroupId {
		set { m_MiddleTweenGroupId = value; }
	}


	/// <summary>
	/// tweenの再生をポーズします.
	/// </summary>
	public bool TweenPause(bool isPaused)
	{ return m_TweenList.TweenPause(isPaused); }

	public appUiOpenCloseController()
	{
		//Openingの終わりでOpenedが再生されるので設定は2
		m_MiddleTweenGroupId = OPENED_TWEEN_GROUP_ID;
	}

	public void Initialize( GameObject gobj )
	{
		Initialize(gobj, false);
	}
	public void Initialize( GameObject gobj, bool includeInactive )
	{
		m_TweenList = new NGUITweenList();
		m_TweenList.Initialize(gobj, includeInactive);

		// Sets the state to closed and fires any closed callback that is already set.
		OnClosed();
	}

	public void Release()
	{
		if( m_TweenList != null ) {
			m_TweenList.Release();
			m_TweenList = null;
		}
	}

	public void Open()
	{
		Open(OPEN_TWEEN_GROUP_ID);
	}

	public void Open( int tweenGroupId )
	{
		m_State = STATE.OPENING;

		if( TweenList != null ) {
			NGUITweenList.Group group = TweenList.GetGroup(tweenGroupId);
			if( group != null ) {
				// Only the first tween's finish is hooked, so the group counts as opened when that
				// tween ends, even if others in the group run longer.
				group.tweens[0].SetOnFinished( () => { OnOpened(); } );
				group.Play(true);

				// Recorded only when a group actually played; Close uses it to stop an open that
				// is still in progress.
				m_OpenedGroupId = tweenGroupId;
			} else {
				OnOpened();
			}
		} else {
			OnOpened();
		}
	}
	
	protected void OnOpened()
	{
		m_State = STATE.OPENED;
		
		if( m_OpenedCallback != null ) {
			m_OpenedCallback();
		}

		//拡大終了時なので、ここで再生
		StartMiddle();
	}

	public void Close()
	{
		Close(CLOSE_TWEEN_GROUP_ID);
	}
	
	public void Close( int tweenGroupId )
	{
		/*
		Closingしか使わないイージング動作の場合だけ
		Openingのアニメを切る必要がある。
		*/
		if( m_State == STATE.OPENING && m_TweenList != null && m_OpenedGroupId != -1 ) {
			// An open still in progress is cut by disabling its tweens, so it stops moving, and
			// its finish hook, which would call OnOpened and overwrite the closing state, does not
			// fire while they stay disabled.
			NGUITweenList.Group group = TweenList.GetGroup(m_OpenedGroupId);
			if( group != null ) {
				UITweener[] tweens = TweenList.GetGroup(m_OpenedGroupId).tweens;
				if( tweens != null ) {
					for( int i = 0, max = tweens.Length; i < max; i++ ) {
						if( tweens[i] != null ) {
							tweens[i].enabled = false;
						}
					}
				}
			}
		}

		CloseOnly(tweenGroupId);
	}

	/// <summary>
	/// 非表示の後にアニメを再生することもあるでしょ
	/// </summary>
	public void CloseOnly( int tweenGroupId )
	{
		// The state turns to closing before the group plays; with no group, OnClosed runs
		// immediately and the state goes straight to closed.
		m_State = STATE.CLOSING;
		
		if( TweenList != null ) {
			NGUITweenList.Group group = TweenList.GetGroup(tweenGroupId);
			if( group != null ) {
				group.tweens[0].SetOnFinished( () => { OnClosed(); } );
				group.Play(true);
			} else {
				OnClosed();
			}
		} else {
			OnClosed();
		}
	}

	protected void OnClosed()
	{
		m_State = STATE.CLOSED;
		
		if( m_ClosedCallback != null ) {
			m_ClosedCallback();
		}
	}

	/// <summary>
	/// Opened&Closedの間に再生するTween(GroupId:middle_tween_idのTween)を開始します..
	/// </summary>
	void StartMiddle()
	{
		// m_DontPlayMiddleTween turns off starting, stopping and resuming the middle group alike.
		if( !m_DontPlayMiddleTween ) {
			if( TweenList != null ) {
				NGUITweenList.Group group = TweenList.GetGroup(m_MiddleTweenGroupId);
				if( group != null ) {
					group.Play(true);
				}
			}
		}
	}

	/// <summary>
	/// Opened&Closedの間に停止するTween
	/// </summary>
	public void StopMiddle()
	{
		// Disabling rather than resetting leaves each tween at its current point, so ResumeMiddle
		// continues from there. This needs TweenList, so call it between Initialize and Release.
		if( !m_DontPlayMiddleTween ) {
			NGUITweenList.Group group = TweenList.GetGroup(m_MiddleTweenGroupId);
			if( group != null ) {
				UITweener[] tweens = group.tweens;
				if( tweens != null ) {
					for( int i = 0, max = tweens.Length; i < max; i++ ) {
						if( tweens[i] != null ) {
							tweens[i].enabled = false;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Opened&Closedの間に停止するTweenを継続再生
	/// </summary>
	public void ResumeMiddle()
	{
		if( !m_DontPlayMiddleTween ) {
			NGUITweenList.Group group = TweenList.GetGroup(m_MiddleTweenGroupId);
			if( group != null ) {
				UITweener[] tweens = group.tweens;
				if( tweens != null ) {
					for( int i = 0, max = tweens.Length; i < max; i++ ) {
						if( tweens[i] != null ) {
							tweens[i].enabled = true;
						}
					}
				}
			}
		}
	}

	public void Reset( int tweenGroupId )
	{
		// Returns each tween of the group to its start values; like StopMiddle, it needs TweenList
		// to exist.
		NGUITweenList.Group group = TweenList.GetGroup(tweenGroupId);
		if( group != null ) {
			UITweener[] tweens = group.tweens;
			if( tweens != null ) {
				for( int i = 0, max = tweens.Length; i < max; i++ ) {
					if( tweens[i] != null ) {
						tweens[i].ResetToBeginning();
					}
				}
			}
		}
	}

	/// <summary>
	/// Tween のグループ再生を確認する.
	/// 再生中がtrue
	/// </summary>
	public bool IsPlaying( int tweenGroupId )
	{
		if( TweenList == null ) {
			return false;
		}

		NGUITweenList.Group group = TweenList.GetGroup(tweenGroupId);
		if( group != null ) {
			// True when the group reports itself enabled; a missing list or group counts as not
			// playing.
			return group.IsEnable();
		}
		return false;
	}
}
