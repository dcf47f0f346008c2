/*
 * Drives a friend menu view. It loads a shared friend panel prefab, binds the panel's buttons and
 * banner to touch events, and routes each touch to open another friend view or to close this one.
 * The work follows the base state machine through load, open, main and close. Loading can first
 * fetch the friend list from the network and then loads the prefab. Load end builds the buttons
 * and badges and hides the panel. Opening waits for the banner download, then shows and animates
 * the panel before switching to main. Friend and request data fetched here are stored in
 * appPlayerPrefs, and BadgeRefresh reads them back.
 */
using UnityEngine;

public class appFriendTopView : sysViewBase
{
    /// <summary>
    /// Touch event ids; MAX is not an event but the count (7) passed to touchEvent.Initialize, so
    /// any new event must go before it.
    /// </summary>
    public enum TouchEvent : int
    {
        INVITE,
        SEARCH,
        FRIEND_LIST,
        REQUEST_LIST,
        BANNER,
		/// <summary>
		/// No button is bound to this in SetupButtonFriend; it is reached through the banner
		/// handler or an event sent to touchEvent.
		/// </summary>
		FIRST_FRIEND,
        CLOSE,
        MAX
    }

    appUIButtonContainer	m_BtnContainerFriend;

    /// <summary>
    /// Plays the panel's open and close animation; the open and close states poll IsOpened and
    /// IsClosed to know when to move on.
    /// </summary>
    appUiOpenCloseController	m_OpenClose;
	appUIBadge					m_BadgeList;
	appUIBadge					m_BadgeRequest;

	appBannerController			m_BannerCtrl;

    //-------------------------------------
    // interface.
    //
    public appFriendTopView(string id) : base(id) { }

    public override void Initialize(sysViewController controller)
    {
        base.Initialize(controller);

		// Created here, before any state runs, because SetupUIFriend and StateOpen_Begin both use
		// it later.
		m_BannerCtrl = new appBannerController();
		m_BannerCtrl.enableSpriteSnap = true;
		m_BannerCtrl.Initialize( 20 );

        // Touchイベント設定
        SetupTouchEventFriend();
    }
    public override void Release()
    {
        base.Release();

		if( m_BannerCtrl != null )
		{
			m_BannerCtrl.Release();
			m_BannerCtrl = null;
		}

        if (m_OpenClose != null)
        {
            // Only the reference is dropped; no release method is called on the controller.
            m_OpenClose = null;
        }
        ReleaseFriend();
    }

    public void ReleaseFriend()
    {
        if (m_BtnContainerFriend != null)
        {
            m_BtnContainerFriend.Release();
            m_BtnContainerFriend = null;
        }
    }

    //-------------------------------------
    // Internal.
    //
    private void SetupTouchEventFriend()
    {
        // Must run before the SetProcess calls, since it sizes the table by the MAX count.
        touchEvent.Initialize((int)TouchEvent.MAX);
        touchEvent.SetProcess((int)sysEventController.State.MAIN,
            TouchEvent.INVITE, OnInvite);
        touchEvent.SetProcess((int)sysEventController.State.MAIN,
            TouchEvent.SEARCH, OnSearch);
        touchEvent.SetProcess((int)sysEventController.State.MAIN,
            TouchEvent.FRIEND_LIST, OnFriendList);
        touchEvent.SetProcess((int)sysEventController.State.MAIN,
            TouchEvent.REQUEST_LIST, OnRequestList);
        touchEvent.SetProcess((int)sysEventController.State.MAIN,
            TouchEvent.BANNER, OnTouchBanner );
        touchEvent.SetProcess((int)sysEventController.State.MAIN,
            TouchEvent.FIRST_FRIEND, OnFirstFriend);

        touchEvent.SetProcess((int)sysEventController.State.MAIN,
            TouchEvent.CLOSE, OnClose);

        return;
    }

    private bool OnInvite(sysEventController.Message msg)
    {
        // ClosePush opens the invite view under the id "friendInvite"; the list and request
        // handlers below use the same pattern with their own ids.
        viewController.ClosePush("friendInvite",
            new appHomeFriendInviteView("friendInvite"));
        appSoundManager.instance.PlaySE("btnNext", 1f);

        return false;
    }

    private bool OnSearch(sysEventController.Message msg)
    {
        viewController.ClosePush("friendSearch",
            new appHomeFriendSearchView("friendSearch"));
        appSoundManager.instance.PlaySE("btnNext", 1f);


        return false;
    }

    private bool OnFriendList(sysEventController.Message msg)
    {
        // The friend list and request list share one view class and differ only in ViewMode.
        viewController.ClosePush("friendList",
            new appHomeFriendListView("friendList",
                appHomeFriendListView.ViewMode.LIST));
        appSoundManager.instance.PlaySE("btnNext", 1f);


        return false;
    }

    private bool OnRequestList(sysEventController.Message msg)
    {
        viewController.ClosePush("friendRequest",
            new appHomeFriendListView("friendRequest",
                appHomeFriendListView.ViewMode.REQUEST));
        appSoundManager.instance.PlaySE("btnNext", 1f);

        return false;
    }

    private bool OnClose(sysEventController.Message msg)
    {
        viewController.Pop();
        appSoundManager.instance.PlaySE("btnBack", 1f);

        return false;
    }

	private bool OnTouchBanner( sysEventController.Message msg )
	{
		if( m_BannerCtrl != null )
		{
			// Routes the banner touch by the current banner's destination: two destinations reuse
			// the button handlers, and any other destination is left to the banner controller.
			var dest = m_BannerCtrl.GetCurrentParamMoveDest();
			switch(dest){
			case appBannerController.MoveDest.friendInvent:
				OnInvite(msg);
				break;
			case appBannerController.MoveDest.firstFriend:
				OnFirstFriend(msg);
				break;
			default:
				m_BannerCtrl.IsPushed();
				break;
			}
		}
		return false;
	}

	private bool OnFirstFriend( sysEventController.Message msg )
	{
		// Unlike the other targets, this uses Push rather than ClosePush and plays no sound.
		viewController.Push( "firstFriend", new appHomeFirstFriendDescriptionView("firstFriend"));
		
		return false;
	}

    private void SetupButtonFriend()
    {
        m_BtnContainerFriend.BindButtonToEvent(
            "Close",
            TouchEvent.CLOSE);
        m_BtnContainerFriend.BindButtonToEvent(
            "btn_invite",
            TouchEvent.INVITE);
        m_BtnContainerFriend.BindButtonToEvent(
            "btn_search",
            TouchEvent.SEARCH);
        m_BtnContainerFriend.BindButtonToEvent(
            "btn_list",
            TouchEvent.FRIEND_LIST);
        m_BtnContainerFriend.BindButtonToEvent(
			"btn_request",
            TouchEvent.REQUEST_LIST);

		// The banner is bound through a 2D collider rather than a button, with its click sound
		// passed along here.
		m_BtnContainerFriend.BindCollider2DToEvent(
			"BannerPanel", TouchEvent.BANNER, "btnNext", 1f, UIButtonViewMessage.Trigger.OnClick );
    }
    //buttonのイベントの登録

    private void SetupUIFriend()
    {
		// Both badge objects are searched for under the prefab root, so this needs the button
		// container from CreateButtonContainerFriend.
		m_BadgeList = new appUIBadge(NGUIUtil.FindChildAll( m_BtnContainerFriend.RootObject, "BadgeList", true ));
		m_BadgeRequest = new appUIBadge(NGUIUtil.FindChildAll( m_BtnContainerFriend.RootObject, "BadgeRequest", true ));

		// Refreshes the badges at once so they match the stored data before the panel is first
		// shown.
		BadgeRefresh();

		var banner = NGUIUtil.FindChildAll( m_BtnContainerFriend.RootObject, "Banner" );
		if( banner != null )
		{
			m_BannerCtrl.SetRootObject( banner );
		}
    }

    //friendのview生成時に使用するview

    private void LoadResourceFriend()
    {
        string path = "Prefabs/UI/Home/CommonMenu/Panel_CommonFriend.prefab";
        // Queues the prefab load under the key "cmnFriend"; CreateButtonContainerFriend reads it
        // back with that key in StateLoad_End.
        m_Requests.Add("cmnFriend", appAsset.loader.LoadBuiltin(true, path, null));
    }
    //読み込み時に使うResourceの工程

    private void CreateButtonContainerFriend(GameObject rootObj)
    {
        // The rootObj argument is not used; the container comes from the loaded request and is
        // tied to this view's id.
        m_BtnContainerFriend = appUIUtil.SetupButtonContainer(
            m_Requests.Get("cmnFriend"),
            GetId());
    }
    //button生成

    protected override void StateChange(sysStateMachine state)
    {
    }

    //-------------------------------------
    // State.
    //
    protected override void StateLoad_Begin(sysStateMachine state)
    {
		// Required.
		string path_suffix = "_ja";
                // Loads the word atlas whose name is the base name joined with the suffix.
                appUIAtlasContainer.instance.AtlasLoad( "atlas_word"+ path_suffix, true );

	}
    protected override void StateLoad_Main(sysStateMachine state)
    {
        // Proc steps: 0 goes to 10; 10 either starts the friend API (then 20) or skips it (then
        // 30); 30 queues the prefab; 40 hands over to the base loader each frame.
        switch (state.proc)
        {
            case 0:
                state.proc = 10; // set next proc number.
                break;
            case 10:
                if(appPlayerPrefs.callFriendApi)
                {
                    CallFriendListApi();
                    // The flag is cleared once the call is started, so later loads skip the
                    // network call until something sets it again.
                    appPlayerPrefs.callFriendApi = false;
                    state.proc = 20;
                }
                else
                {
                   state.proc = 30;
                }
                break;
			// Step 20 never advances by itself; the code that sets proc to 30 is in the success
			// and error callbacks of CallFriendListApi.
			case 20:
				break;
			case 30:
                LoadResourceFriend();
                state.proc = 40; // set next proc number.
                break;
            case 40:
                base.StateLoad_Main(state);
                break;
        }
    }

    protected override void StateLoad_End(sysStateMachine state)
    {
        base.StateLoad_End(state);
        // Must follow base.StateLoad_End, and the buttons, badges and banner root all depend on
        // the container built here.
        CreateButtonContainerFriend(null);

        m_OpenClose = new appUiOpenCloseController();
        m_OpenClose.Initialize(m_BtnContainerFriend.RootObject);

        SetupButtonFriend();
        SetupUIFriend();

        sysViewLayer layer = viewController.GetLayer("homeMain");
        if (layer != null)
        {
            appHomeMainView view = layer.GetView<appHomeMainView>();
            if (view != null)
            {
                view.SetBackgroundActive( true );
            }
        }
        // The panel stays hidden until StateOpen_Main step 10 activates it.
        m_BtnContainerFriend.RootObject.SetActive(false);
    }

    //friendAPIを呼ぶ
    private void CallFriendListApi()
    {
        appNetElm_FriendList api = new appNetElm_FriendList();
        api.OnCnctEnd = () =>
        {
            if(NGUILoading.HasInstance())
            {
                // Removes the loading overlay when the connection ends, whether or not the overlay
                // was created by this call.
                NGUILoading.Destroy();
            }

        };
        api.OnError = (appNetworkElement elm) =>
        {
			// On error, nothing is stored, but loading still moves on to the resource step.
			state.proc = 30;
        };
        api.OnSuccess = (appNetworkElement elm) =>
        {
            appNetElm_FriendList.Response response = api.GetResponse<appNetElm_FriendList.Response>();
            if (response != null)
            {
                appPlayerPrefs.SetBuddyFriend(response.friend_list);
                // These are the lists that BadgeRefresh later reads to decide whether the badges
                // are shown.
                appPlayerPrefs.receivedFriendDatas = response.receiverd_friend_request_list;
            }
			state.proc = 30;
        };
        // Creates the overlay only if one is not already shown, to avoid stacking a second one.
        if (!NGUILoading.HasInstance())
        {
            NGUILoading.Create( "connecting", true );
        }
        appNetwork.instance.RequestAdd(api);
    }
    
    protected override void StateOpen_Begin(sysStateMachine state)
    {
		if( m_BannerCtrl != null )
		{
			m_BannerCtrl.UnloadAtlas();
			m_BannerCtrl.SetParam( appNetworkElement.DataBanner.DispId.Friend );
			m_BannerCtrl.SetSingleBanner( false );
			m_BannerCtrl.RequestLoad();

			// The icon started here is closed in StateOpen_Main step 0 once the banner has
			// finished loading.
			appUIUtil.StartLoadingIcon();
		}
    }

    protected override void StateOpen_Main(sysStateMachine state)
    {
        switch (state.proc)
        {
        case 0:
			if( m_BannerCtrl != null )
			{
				// Leaving proc at 0 makes this step run again next frame until the download ends.
				if( m_BannerCtrl.IsLoadEnd() == false )
				{
					// Wait banner download.
					break;
				}
				appUIUtil.CloseLoadingIcon();
			}
            state.proc = 10;
            break;
        case 10:
            if (m_BtnContainerFriend != null)
            {
                m_BtnContainerFriend.RootObject.SetActive(true);
            }
            if (m_OpenClose != null)
            {
                m_OpenClose.Open();
            }

			if( m_BannerCtrl != null )
			{
				m_BannerCtrl.Setup();
				m_BannerCtrl.SetUpdateSprite( true );
			}
			
			state.proc = 20;
            break;
        case 20:
	 		if( m_BannerCtrl != null )
			{
				m_BannerCtrl.Update();
			}
			
            // Once the open animation ends, this requests the main state, stops sprite updates and
            // sets proc to 100, which matches no case, so the remaining frames do nothing.
            if (m_OpenClose.IsOpened)
            {
				state.RequestState("main");
                m_BannerCtrl.SetUpdateSprite(false);
                state.proc = 100;
            }
            break;
        }
    }
    protected override void StateOpen_End(sysStateMachine state)
    {
        base.StateOpen_End(state);

        // If the front entry in the home input queue names this view, its touch event is replayed
        // now that the view is open, and the entry is removed.
        appHomeParams.HomeInputQueue home = appHomeParams.Instance.GetTopQueue();
        if (home != null)
        {
            if (home.viewName == GetId())
            {
                touchEvent.Send(home.touchEvent);
                appHomeParams.Instance.DequeueInput();
            }
        }
    }

    protected override void StateClose_Begin(sysStateMachine state)
    {
        m_OpenClose.Close();
    }
    protected override void StateClose_Main(sysStateMachine state)
    {
        // Polls each frame until the close animation ends, then goes to idle.
        if (m_OpenClose.IsClosed)
        {
            state.RequestState("idle");
        }
    }
    protected override void StateClose_End(sysStateMachine state)
    {
        m_CloseEnd = true;		
    }

    protected override void StateMain_Begin(sysStateMachine state)
    {
        base.StateMain_Begin(state);
    }
    protected override void StateMain_Main(sysStateMachine state)
    {
        base.StateMain_Main(state);
		if( m_BannerCtrl != null )
		{
			m_BannerCtrl.Update();
		}
    }
    protected override void StateMain_End(sysStateMachine state)
    {
        base.StateMain_End(state);
    }

    ///
    /// 画面の描画時の処理
    public override void OnActiveEnable()
    {
        base.OnActiveEnable();
        // Refreshes the badges each time the view becomes active, so that counts changed by other
        // views are shown.
        BadgeRefresh();
    }

	void BadgeRefresh()
	{
		if( m_BadgeList != null )
		{
			var friends = appPlayerPrefs.GetFriends();
			if( friends != null ){
				// Reflect new friend count.
				friends = System.Array.FindAll(friends, (appNetworkElement.DataFriend f) => appPlayerPrefs.IsFriendFlagNew(f.friend_user.id) );

				if( friends.Length > 0 )
				{
					// The shown count is capped at 99; for example, 150 new friends show as 99.
					int num = Mathf.Clamp(friends.Length, 0, 99);
					m_BadgeList.Activate();
					m_BadgeList.SetNum( num );
				}
				else
				{
					m_BadgeList.Deactivate();
				}
			}
			else
			{
				m_BadgeList.Deactivate();
			}
		}

		if( m_BadgeRequest != null )
		{
			var requests = appPlayerPrefs.receivedFriendDatas;
			// The request badge only shows or hides and displays no number.
			if( requests != null && requests.Length > 0 )
			{
				m_BadgeRequest.Activate();
			}
			else
			{
				m_BadgeRequest.Deactivate();
			}
		}
	}
}
