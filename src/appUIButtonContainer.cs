/*
 * Keeps a root GameObject and a list of its UIButton components, and attaches message components
 * to buttons, tweens and 2D colliders so their input is raised as view events. Initialize collects
 * the buttons, and the name-based lookups then search that list by GameObject name. The many
 * overloads fill in defaults (empty sound key, volume 1.0, OnClick trigger, button left enabled)
 * before reaching one core method per component kind. Button, hold and collider bindings tag their
 * component with group "view" and an event type made of the owner id, "@" and the event id's text.
 * Release destroys the root, while ReleaseOnlyRef only hides it and drops the reference.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ボタンウィジットの配分とボタンイベント取得処理を行う
/// </summary>
public class appUIButtonContainer
{
	// 親になるウィジットゲームオブジェクト.
	GameObject m_RootObject = null;
	
	/// <summary>
	/// ルートオブジェクト.
	/// </summary>
	public GameObject RootObject { get { return m_RootObject; } }

	// 持っているボタンの配列.
	List<UIButton> m_ButtonList = new List<UIButton>();
	
	/// <summary>
	/// ボタンリスト.
	/// </summary>
	public List<UIButton> ButtonList { get { return m_ButtonList; } }

	/// <summary>
	/// オーナーId.
	/// </summary>
	string m_OwnerId = string.Empty;

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize( string viewId, GameObject uiRootObj  )
	{
		// A null root returns before anything is stored, leaving the owner id, root and button
		// list as they were.
		if( uiRootObj == null ){ return; }

		m_OwnerId = viewId;
		m_RootObject = uiRootObj ;

		// Passing true includes buttons under inactive children, so hidden buttons can still be
		// found and bound.
		UIButton[] buttons = m_RootObject.GetComponentsInChildren<UIButton>( true );

		// Appends rather than replaces, so initializing twice lists each button twice.
		m_ButtonList.AddRange( buttons );
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public void Release()
	{
        m_ButtonList.Clear();

		if( m_RootObject != null )
		{
			// Destroys the whole UI hierarchy under the root; the list was cleared first, so the
			// container keeps no references to its buttons.
			GameObject.Destroy( m_RootObject );
			m_RootObject = null;
		}
	}

	/// <summary>
	/// 参照のみ解放.
	/// </summary>
	public void ReleaseOnlyRef()
	{
        m_ButtonList.Clear();

		if( m_RootObject != null )
		{
			// Unlike Release, the object survives but is hidden, and the container no longer
			// refers to it.
			m_RootObject.SetActive( false );
			m_RootObject = null;
		}
	}

	/// <summary>
	/// パネルデプスの再計算.
	/// </summary>
	public void RecalculatePanelDepth( int panelDepth )
	{
		// 自分のパネルデプスを相対値で再計算する.
		UIPanel[] uiPanels = m_RootObject.GetComponentsInChildren<UIPanel>( true );
		if( uiPanels == null )
		{
			Debug.LogWarning( "UIPanel がありません >> " + m_RootObject.name );
		}
		else
		{
			foreach( UIPanel uiPanel in uiPanels )
			{
				// Depths are shifted, not set: panels at 1 and 2 with panelDepth 10 become 11 and
				// 12, and a second call adds 10 again.
				uiPanel.depth += panelDepth;
			}
		}
	}

	/// <summary>
	/// ボタンを配分
	/// </summary>
    public void AddButton( UIButton button )
    {
        // There is no duplicate check; adding the same button twice lists it twice.
        m_ButtonList.Add(button);
    }

	/// <summary>
	/// ボタンを削除.
	/// </summary>
	public void RemoveButton( UIButton button )
	{
		// List.Remove drops only the first occurrence of the button.
		m_ButtonList.Remove( button );
	}

	/// <summary>
	/// 削除ボタン名で検索して削除.
	/// </summary>
	/// <param name="btnName">Button name.</param>
	public void RemoveButton( string btnName )
	{
		// Collects every listed button with that name and removes each one; an empty name logs a
		// warning and removes nothing.
		UIButton[] removeBtns = GetSearchButtonArray( btnName );
		if( removeBtns == null )
		{
			return;
		}
		
		foreach( UIButton removeBtn in removeBtns )
		{
			RemoveButton( removeBtn );
		}
	}

	/// <summary>
	/// ボタン無効化.
	/// </summary>
	public void DisableAllButton()
	{
		// Applies to every listed button, including those under inactive objects collected by
		// Initialize.
		m_ButtonList.ForEach
        (
            (UIButton o) =>
            {
    			o.isEnabled = false;
            }
		);
	}

	/// <summary>
	/// 全ボタン有効化.
	/// </summary>
	public void EnableAllButton()
	{
		m_ButtonList.ForEach
        (
            (UIButton o) =>
            {
    			o.isEnabled = true;
            }
		);
	}

	/// <summary>
	/// ボタン取得
	/// </summary>
	public UIButton GetSearchButton( string buttonName )
	{
		if( string.IsNullOrEmpty( buttonName ) )
		{
            return null;
		}

		// Matches the button's GameObject name exactly and returns the first match in list order,
		// or null; an empty name returns null without a warning.
		return m_ButtonList.Find( (UIButton o) => { return o.name == buttonName; } );
	}

	/// <summary>
	/// ボタン配列を取得
	/// </summary>
	public UIButton[] GetSearchButtonArray( string buttonName )
	{
		if( string.IsNullOrEmpty( buttonName ) )
		{
            Debug.LogWarning( "ボタンコンポーネント " + buttonName + " が見つかりません" );
			return null;
		}

		// FindAll returns an empty list when nothing matches, so an unknown name yields an empty
		// array rather than null; only an empty name gives null.
		List<UIButton> buttons = m_ButtonList.FindAll( (UIButton o) => { return o.name == buttonName; } );
		
		if( buttons != null )
		{
			return buttons.ToArray();
		}
		
		return null;
	}

	/// <summary>
	/// ボタン配列を取得
	/// </summary>
	public UIButton[] GetSearchButtonArray( string[] buttonNames )
	{
		if( buttonNames == null || buttonNames.Length == 0 )
		{
			return null;
		}

		// The result has one slot per name, in the same order, holding the first match or null
		// where a name is empty or not found.
		UIButton[] buttons = new UIButton[buttonNames.Length];
		
		for( int i = 0, max = buttonNames.Length ; i<max; ++i )
		{
			buttons[i] = GetSearchButton( buttonNames[i] );
		}

		return buttons;
	}

	/// <summary>
	/// ボタンイベントにバインド
	/// </summary>
	public UIButtonViewMessage BindButtonToEvent( string buttonName, object eventId )
	{
		// Defaults are no sound, volume 1.0, the OnClick trigger, and the button left enabled.
		return BindButtonToEvent( buttonName, eventId, string.Empty, 1.0f );
	}

	/// <summary>
	/// ボタンイベントにバインド
	/// </summary>
	public UIButtonViewMessage BindButtonToEvent( string buttonName, object eventId, bool enable )
	{
		return BindButtonToEvent( buttonName, eventId, string.Empty, 1.0f ,
		                         UIButtonViewMessage.Trigger.OnClick,
		                         enable );
	}

	/// <summary>
	/// ボタンイベントにバインド
	/// </summary>
	public UIButtonViewMessage BindButtonToEvent( string buttonName, object eventId,
	                                             		string seKey, float volume = 1.0f )
	{
		// Uses the OnClick trigger and passes enable true, which leaves the button's enabled state
		// unchanged.
		return BindButtonToEvent( buttonName,eventId,seKey,volume ,
		                         UIButtonViewMessage.Trigger.OnClick,true );
	}
	
	/// <summary>
	/// ボタンイベントにバインド
	/// </summary>
	public UIButtonViewMessage BindButtonToEvent( string buttonName,
	                                             object eventId ,
	                                             string seKey,
	                                             float volume ,
		                                         bool enable )
	{
		return BindButtonToEvent( buttonName,
		                         eventId,
		                         seKey,
		                         volume ,
		                         UIButtonViewMessage.Trigger.OnClick,
		                         enable );
	}
	
	/// <summary>
	/// ボタンイベントにバインド
	/// </summary>
	public UIButtonViewMessage BindButtonToEvent( string buttonName,
	                                             object eventId ,
	                                             string seKey,
	                                             float volume ,
	                                             UIButtonViewMessage.Trigger trigger,
		                                         bool enable )
	{
		UIButton button = GetSearchButton( buttonName );
		if( button == null )
		{
			Debug.LogWarning( "ボタンコンポーネント " + buttonName + " が見つかりません" );
			return null;
			
		}
		// A false enable disables the button before binding; true leaves its current state, so it
		// does not re-enable a disabled button.
		if( !enable )
		{
			button.isEnabled = false;
		}

		return BindButtonToEvent( button , eventId , seKey , volume , trigger );
	}

	/// <summary>
	/// ボタンイベントにバインド
	/// </summary>
	public UIButtonViewMessage[] BindButtonToEventArray( string buttonName,
	                                                    object eventId )
	{
		// Defaults are no sound, volume 1.0 and the OnClick trigger; every listed button with this
		// name is bound, not just the first.
		return BindButtonToEventArray( buttonName, eventId, string.Empty,
		                              1.0f, UIButtonViewMessage.Trigger.OnClick );
	}
	
	/// <summary>
	/// ボタンイベントにバインド
	/// </summary>
	public UIButtonViewMessage[] BindButtonToEventArray( string buttonName,
	                                                    object eventId ,
	                                                    string seKey,
	                                                    float volume )
	{
		return BindButtonToEventArray( buttonName , eventId , seKey ,
		                              volume , UIButtonViewMessage.Trigger.OnClick );
	}
	
	/// <summary>
	/// ボタンイベントにバインド
	/// </summary>
	public UIButtonViewMessage[] BindButtonToEventArray( string buttonName, object eventId ,
	                                                    string seKey, float volume ,
	                                                    UIButtonViewMessage.Trigger trigger )
	{
		// An unknown name gives an empty array, which the array binder turns into null.
		UIButton[] buttons = GetSearchButtonArray( buttonName );
		if( buttons == null )
		{
			return null;
		}

		return BindButtonToEvent( buttons , eventId , seKey , volume , trigger );
	}

	/// <summary>
	/// ボタンイベントにバインド
	/// </summary>
	public UIButtonViewMessage[] BindButtonToEventArray( string[] buttonNames,
	                                                   object eventId, string seKey,
	                                                   float volume )
	{
		return BindButtonToEventArray( buttonNames, eventId, seKey, volume,
		                           UIButtonViewMessage.Trigger.OnClick );
	}
	
	/// <summary>
	/// ボタンイベントにバインド
	/// </summary>
	public UIButtonViewMessage[] BindButtonToEventArray( string[] buttonNames,
	                                                   object eventId, string seKey,
	                                                   float volume, UIButtonViewMessage.Trigger trigger )
	{
		// Names that were not found leave null slots, which the array binder skips.
		UIButton[] buttons = GetSearchButtonArray( buttonNames );
		if( buttons == null )
		{
			return null;
		}
		
		return BindButtonToEvent( buttons , eventId , seKey , volume , trigger );
	}

	/// <summary>
	/// ボタンイベントにバインド
	/// </summary>
	public UIButtonViewMessage BindButtonToEvent( UIButton button,
	                                            object eventId )
	{
		return BindButtonToEvent( button, eventId, string.Empty,
		                         1.0f, UIButtonViewMessage.Trigger.OnClick );
	}
	
	/// <summary>
	/// ボタンイベントにバインド
	/// </summary>
	public UIButtonViewMessage BindButtonToEvent( UIButton button ,
	                                            object eventId ,
	                                            string seKey ,
	                                            float volume = 1.0f )
	{
		return BindButtonToEvent( button , eventId , seKey , volume , UIButtonViewMessage.Trigger.OnClick );
	}
	
	/// <summary>
	/// ボタンイベントにバインド
	/// </summary>
	public UIButtonViewMessage BindButtonToEvent( UIButton button, object eventId ,
	                                            string seKey, float volume ,
	                                            UIButtonViewMessage.Trigger trigger )
	{
		// A missing button logs the event id and returns null instead of binding.
		if( button == null || button.gameObject == null )
		{
			appDebugMenu.LogWarning( "failure set >> " + eventId.ToString() );
			
			return null;
		}

		// AddComponent adds a new component on every call, so binding one button twice leaves two
		// message components on it.
		UIButtonViewMessage cmp = button.gameObject.AddComponent<UIButtonViewMessage>();

		if( cmp != null )
		{
			cmp.eventGroup = "view";
			// For example, owner id "home" with TouchEvent.SINGLE gives "home@SINGLE", since an
			// enum's ToString returns its member name.
			cmp.eventType = m_OwnerId + "@"+ eventId.ToString();
			cmp.trigger = trigger;
            // The volume is used only when a sound key is given.
            if( !string.IsNullOrEmpty(seKey) )
                cmp.SetSESetting( seKey , volume );
		}

		return cmp;
	}

	/// <summary>
	/// ボタンイベントにバインド
	/// </summary>
	public UIButtonViewMessage[] BindButtonToEvent( UIButton[] buttons,
	                                              object eventId, string seKey,
	                                              float volume )
	{
		return BindButtonToEvent( buttons, eventId, seKey, volume,
		                          UIButtonViewMessage.Trigger.OnClick );
	}
	
	/// <summary>
	/// ボタンイベントにバインド
	/// </summary>
	public UIButtonViewMessage[] BindButtonToEvent( UIButton[] buttons ,
	                                               object eventId, string seKey,
	                                               float volume,
	                                               UIButtonViewMessage.Trigger trigger )
	{
		// Null or empty input returns null, not an empty array.
		if( buttons == null || buttons.Length == 0 )
		{
			return null;
		}

		List<UIButtonViewMessage> cmpList = new List<UIButtonViewMessage>();
		
		foreach( UIButton button in buttons )
		{
			// Null entries are skipped, so the result can be shorter than the input and its
			// indices need not line up with it.
			if( button == null )
			{
				continue;
			}

			UIButtonViewMessage cmp = button.gameObject.AddComponent<UIButtonViewMessage>();

			cmp.eventGroup = "view";
			cmp.eventType = m_OwnerId + "@"+ eventId.ToString();
			cmp.trigger = trigger;
            if( !string.IsNullOrEmpty(seKey) )
                cmp.SetSESetting( seKey , volume );

			cmpList.Add( cmp );
		}

		return cmpList.ToArray();
	}

	/// <summary>
	/// 長押し時に該当した場合のみ発火するButton取得
	/// </summary>
	public NGUIButtonHoldExtention BindHoldButtonToEvent( string buttonName, object eventId )
	{
		// Defaults the hold trigger to OnClick.
		return BindHoldButtonToEvent( buttonName, eventId, NGUIButtonHoldExtention.Trigger.OnClick );
	}

	/// <summary>
	/// 長押し時に該当した場合のみ発火するButton取得
	/// </summary>
	public NGUIButtonHoldExtention BindHoldButtonToEvent( string buttonName, object eventId, NGUIButtonHoldExtention.Trigger trigger )
	{
		// Binds only the first listed button with this name.
		UIButton button = GetSearchButton( buttonName );
		if( button == null )
		{
			Debug.LogWarning( "ボタンコンポーネント " + buttonName + " が見つかりません" );
			return null;
		}
		
		return BindHoldButtonToEvent( button, eventId, trigger );
	}

	/// <summary>
	/// 長押し時に該当した場合のみ発火するButton取得
	/// </summary>
	public NGUIButtonHoldExtention[] BindHoldButtonToEventArray( string buttonName, object eventId )
	{
		return BindHoldButtonToEventArray( buttonName, eventId, NGUIButtonHoldExtention.Trigger.OnClick );
	}
	
	/// <summary>
	/// 長押し時に該当した場合のみ発火するButton取得
	/// </summary>
	public NGUIButtonHoldExtention[] BindHoldButtonToEventArray( string buttonName, object eventId, NGUIButtonHoldExtention.Trigger trigger )
	{
		// An unknown name gives an empty array, which passes this null check and produces an empty
		// result without a warning.
		UIButton[] buttons = GetSearchButtonArray( buttonName );
		if( buttons == null )
		{
			Debug.LogWarning( "ボタンコンポーネント " + buttonName + " が見つかりません" );
			return null;
		}
		
		return BindHoldButtonToEventArray( buttons, eventId, trigger );
	}

	/// <summary>
	/// 長押し時に該当した場合のみ発火するButton取得
	/// </summary>
	public NGUIButtonHoldExtention GetHoldButton( string buttonName )
	{
		UIButton button = GetSearchButton( buttonName );
		if( button == null )
		{
			Debug.LogWarning( "ボタンコンポーネント " + buttonName + " が見つかりません" );
			return null;
		}
		
		// Adds a hold component to the first button with that name.
		return GetHoldButton( button );
	}

	/// <summary>
	/// 長押し時に該当した場合のみ発火するButton取得
	/// </summary>
	public NGUIButtonHoldExtention[] GetHoldButtonArray( string buttonName )
	{
		// Adds one hold component per listed button with that name.
		UIButton[] buttons = GetSearchButtonArray( buttonName );
		if( buttons == null )
		{
			Debug.LogWarning( "ボタンコンポーネント " + buttonName + " が見つかりません" );
			return null;
		}
		
		return GetHoldButtonArray( buttons );
	}

	/// <summary>
	/// 長押し時に該当した場合のみ発火するButtonイベントにバインド
	/// </summary>
	public NGUIButtonHoldExtention BindHoldButtonToEvent( UIButton button, object eventId )
	{
		return BindHoldButtonToEvent( button, eventId, NGUIButtonHoldExtention.Trigger.OnClick );
	}
	
	/// <summary>
	/// ボタンイベントにバインド
	/// </summary>
	public NGUIButtonHoldExtention BindHoldButtonToEvent( UIButton button, object eventId, NGUIButtonHoldExtention.Trigger trigger )
	{
		// Uses the same event group and type format as the click bindings; the button must not be
		// null.
		NGUIButtonHoldExtention cmp = button.gameObject.AddComponent<NGUIButtonHoldExtention>();
		cmp.eventGroup = "view";
		cmp.eventType = m_OwnerId + "@"+ eventId.ToString();
		cmp.trigger = trigger;
		
		return cmp;
	}

	/// <summary>
	/// 長押し時に該当した場合のみ発火するButtonイベントにバインド
	/// </summary>
	public NGUIButtonHoldExtention[] BindHoldButtonToEventArray( UIButton[] buttons,
	                                                           object eventId )
	{
		return BindHoldButtonToEventArray( buttons, eventId, NGUIButtonHoldExtention.Trigger.OnClick );
	}
	
	/// <summary>
	/// 長押し時に該当した場合のみ発火するButtonイベントにバインド
	/// </summary>
	public NGUIButtonHoldExtention[] BindHoldButtonToEventArray( UIButton[] buttons,
	                                                           object eventId,
	                                                           NGUIButtonHoldExtention.Trigger trigger )
	{
		List<NGUIButtonHoldExtention> cmpList = new List<NGUIButtonHoldExtention>();
		
		foreach( UIButton button in buttons )
		{
			// Entries are not filtered here, so every element must be a non-null button.
			NGUIButtonHoldExtention cmp = button.gameObject.AddComponent<NGUIButtonHoldExtention>();
			cmp.eventGroup = "view";
			cmp.eventType = m_OwnerId + "@"+ eventId.ToString();
			cmp.trigger = trigger;
			
			cmpList.Add( cmp );
		}
		
		return cmpList.ToArray();
	}
	
	/// <summary>
	/// 長押し時に該当した場合のみ発火するButton取得
	/// </summary>
	public NGUIButtonHoldExtention GetHoldButton( UIButton button )
	{
		// Sets only the event group; eventType and trigger keep the component's own defaults.
		NGUIButtonHoldExtention cmp = button.gameObject.AddComponent<NGUIButtonHoldExtention>();
		cmp.eventGroup = "view";
		
		return cmp;
	}
	
	/// <summary>
	/// 長押し時に該当した場合のみ発火するButton取得
	/// </summary>
	public NGUIButtonHoldExtention[] GetHoldButtonArray( UIButton[] buttons )
	{
		List<NGUIButtonHoldExtention> cmpList = new List<NGUIButtonHoldExtention>();
		
		foreach( UIButton button in buttons )
		{
			NGUIButtonHoldExtention cmp = button.gameObject.AddComponent<NGUIButtonHoldExtention>();
			cmp.eventGroup = "view";

			cmpList.Add( cmp );
		}
		
		return cmpList.ToArray();
	}


	/// <summary>
	/// tweenにバインド
	/// </summary>
	public UITweenViewMessage BindTweenToEvent( string tweenName , object eventId ,
	                                          float targetTime, string seKey, float volume )
	{
		// Searches below the root by name; the object found must carry a UITweener, or the next
		// overload returns null.
		GameObject tweenTarget = NGUIUtil.FindChildAll( RootObject , tweenName );

		if( tweenTarget != null )
		{
			return BindTweenToEvent( tweenTarget.GetComponent<UITweener>() , eventId ,
			                        targetTime, seKey, volume );
		}

		return null;
	}

	/// <summary>
	/// tweenにバインド
	/// </summary>
	public UITweenViewMessage BindTweenToEvent( UITweener tween , object eventId ,
	                                          float targetTime, string seKey, float volume )
	{
		if( tween == null )
		{
			return null;
		}

		// The tween message gets the target tweener and time, but no event group or event type.
		UITweenViewMessage cmp = tween.gameObject.AddComponent<UITweenViewMessage>();
		if( cmp != null )
		{
			cmp.targetTweener = tween;
			cmp.targetTime = targetTime;
            // The sound setting is applied only when a key is given.
            if( !string.IsNullOrEmpty(seKey) )
                cmp.SetSESetting( seKey , volume );
		}

		return cmp;
	}

	/// <summary>
	/// 2Dコライダーをボタンイベントにバインド
	/// </summary>
	public UIButtonViewMessage BindCollider2DToEvent( string name, object eventId , string seKey,
	                                                 float volume ,
	                                                 UIButtonViewMessage.Trigger trigger = UIButtonViewMessage.Trigger.OnClick )
	{
		// Looks the object up below the root by name; if it has no BoxCollider2D, the next
		// overload returns null.
		GameObject objPtr = NGUIUtil.FindChildAll( RootObject , name );
		
		if( objPtr != null )
		{
			return BindCollider2DToEvent( objPtr.GetComponent<BoxCollider2D>() ,
			                             eventId , seKey , volume , trigger );
		}
		
		return null;
	}
	
	/// <summary>
	/// 2Dコライダーをボタンイベントにバインド
	/// </summary>
	public UIButtonViewMessage BindCollider2DToEvent( BoxCollider2D col2d , object eventId ,
	                                                 string seKey , float volume ,
	                                                 UIButtonViewMessage.Trigger trigger )
	{
		if( col2d == null )
		{
			return null;
		}
		
		// The collider's message component gets the same event group and event type format as a
		// button binding.
		UIButtonViewMessage cmp = col2d.gameObject.AddComponent<UIButtonViewMessage>();
		if( cmp != null )
		{
			cmp.eventGroup = "view";
			cmp.eventType = m_OwnerId + "@"+ eventId.ToString();
			cmp.trigger = trigger;
            if( !string.IsNullOrEmpty(seKey) )
                cmp.SetSESetting( seKey , volume );
		}
		
		return cmp;
	}
}
