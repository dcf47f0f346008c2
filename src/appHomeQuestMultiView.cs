/*
 * Runs the multiplayer quest screen. A guest picks an open room from a lobby list fetched from the
 * matching API and joins it over Photon. A host creates a Photon room and keeps it registered with
 * the matching API until the game starts. Loading is a chain of phases inside StateLoad_Main:
 * friend list, GPS, the host's master server, prefabs and atlases, UI setup and icon wait. After
 * that, string-named states (lobby, connect, joinRoom, mainRoom, closeRoom, disconnect) are
 * stepped from UpdateBackground, with m_Phase and state.proc as sub-steps that SetPhase resets
 * together. The static cancel flag decides whether Release leaves the Photon room and destroys the
 * manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// クエスト：マルチビュー
/// </summary>
public class appHomeQuestMultiView : sysViewBase
{
	// ロビープレファブのパス
	readonly string LOBBY_PREFAB_PATH = "Prefabs/UI/Quest/Panel_QuestMultiLobby.prefab";
	// ルーム
	readonly string ROOM_PREFAB_PATH = "Prefabs/UI/Quest/Panel_QuestMultiRoom.prefab";
	// 再試行アクティブ化までの遅延
	const float RETRY_DISABLE_TIME = 5f;

	// ロビーのみプレイヤー情報アニメ番号
	const int NONE_ANIM_OPEN = 21;
	/// <summary>
	/// Both values are tween group ids on the lobby open/close controller: 21 plays the no-rooms
	/// announcement and 20 plays its dismissal, and LobbyRefresh switches between them through
	/// m_PrevNoneFlag. The value 20 also serves as a state.proc step number in the GPS load phase.
	/// </summary>
	const int NONE_ANIM_CLOSE = 20;


	/// <summary>
	/// モード
	/// </summary>
	public enum ViewMode
	{
		/// <summary>
		/// GUEST browses the lobby and joins an existing room; HOST skips the lobby list, creates
		/// its own room and registers it with the matching API.
		/// </summary>
		GUEST,
		HOST,

		/// <summary>
		/// MAX is the value m_Mode holds before the constructor stores the real mode.
		/// </summary>
		MAX,
		/// <summary>
		/// These aliases share their values with HOST and GUEST, so no comparison or switch can
		/// tell them apart from the base modes.
		/// </summary>
		COMEBACK = HOST,	// 募集から戻る
		LOBBYBACK = GUEST,	// ロビーへ戻る
	}

	/// <summary>
	/// フェーズ
	/// </summary>
	private enum Phase : int
	{
		/// <summary>
		/// Sub-step inside the current state-machine state. It is read by the load, connect,
		/// disconnect, lobby-open and main-room handlers, and every change through SetPhase also
		/// restarts state.time and state.proc.
		/// </summary>
		NONE	= 0,

		/// <summary>
		/// The load phases run CALL_FRIEND_API, then LOAD_GPS, then LOAD_APIHOST_WAIT for a host
		/// only, then LOAD_LOADING, LOAD_SETUP and LOAD_UIWAIT. LOAD_IDLE has no handler; it is a
		/// stop point entered after a failure pops this view.
		/// </summary>
		CALL_FRIEND_API,
		
		LOAD_GPS,
		LOAD_APIHOST_WAIT,
		LOAD_LOADING,
		LOAD_SETUP,
		LOAD_UIWAIT,
		LOAD_IDLE,
		
		/// <summary>
		/// Used by the connect and disconnect states. A guest passes through them after choosing a
		/// room or after an error.
		/// </summary>
		CONNECT,
		CONNECT_WAIT,
		DISCONNECT,
		DISCONNECT_WAIT,
		
		/// <summary>
		/// Used by the openLobby state. LOBY_IDLE has no case and is the stop point after a null
		/// room-list response pops the view.
		/// </summary>
		LOBY_APIROOMLIST,
		LOBY_APIROOMLIST_WAIT,
		LOBY_REFRESH,
		LOBY_OEPN,
		LOBY_IDLE,
		
		/// <summary>
		/// Stepped by StateMainRoom_Main. A host runs JOINED_ROOM, JOINED_ROOM_WAIT,
		/// JOINED_APIREGISTER(_WAIT) and JOINED_GAME_WAIT, then loops back to register or close as
		/// the room fills and empties. A guest goes from JOINED_ROOM_WAIT straight to
		/// JOINED_GAME_WAIT.
		/// </summary>
		JOINED_ROOM,
		JOINED_ROOM_WAIT,
		JOINED_APIREGISTER,
		JOINED_APIREGISTER_WAIT,
		JOINED_APIREGISTERCLOSE,
		JOINED_APIREGISTERCLOSE_WAIT,
		JOINED_GAME_WAIT,
		/// <summary>
		/// Set by StartGame. Its handler returns true without acting, so the room state idles here
		/// after the game scene is pushed.
		/// </summary>
		GAME_START_WAIT,

		MAX,
	}

	/// <summary>
	/// Event ids registered in Initialize and bound to prefab buttons in BindEvent. The numeric
	/// values index a table sized by MAX, so new ids must go before MAX.
	/// </summary>
	private enum TouchEvent : int
	{
		RETURN_FROM_LOBBY = 0,
		RETRY,
		ROOM,
		SHOW_STATUS_IN_LOBBY,
		SHOW_STATUS_IN_ROOM,
		RETURN_FROM_ROOM,
		TOGAME,

		MAX,
	}

	private ViewMode m_Mode = ViewMode.MAX;
	private Phase m_Phase;

	/// <summary>
	/// Request objects are kept in fields so later frames can poll IsSuccess. They also act as
	/// flags: a non-null m_MatchingRegister makes PhaseApiRegister send a keep-alive instead of a
	/// new registration, and a non-null m_MatchingClose makes the close waits block until it
	/// succeeds.
	/// </summary>
	private appNetElm_MatchingHosts m_MatchingHosts;
	private appNetElm_MatchingLists m_MatchingList;
	private appNetElm_MatchingRegisters m_MatchingRegister;
	private appNetElm_MatchingSustain m_MatchingSustain;
	private appNetElm_MatchingClose m_MatchingClose;

	/// <summary>
	/// Built from the loaded prefabs in LOAD_SETUP and null before then. Release releases and
	/// clears both containers.
	/// </summary>
	private appUIButtonContainer m_BtnContainerLobby;
	private appUiOpenCloseController m_OpenCloseLobby;
	private appUIButtonContainer m_BtnContainerRoom;
	private appUiOpenCloseController m_OpenCloseRoom;

	private UIQuestMulti m_UI;
	/// <summary>
	/// Set whenever this view creates a Photon manager. On a cancelled exit, Release destroys the
	/// manager only when this is true.
	/// </summary>
	private bool m_IsCreated;
	/// <summary>
	/// True while the host's room is registered with the matching API. It switches
	/// PhaseJoinedGameWait between register and close, and tells StateClose_Main whether a close
	/// request must be sent on exit.
	/// </summary>
	private bool m_IsRoomOpen;

	/// <summary>
	/// Exists only during the GPS load step and is released as soon as one reading finishes.
	/// </summary>
	private sysLocation m_Location;
	/// <summary>
	/// x holds latitude and y holds longitude; both are copied into the room-list and register
	/// requests. They stay zero when GPS is disabled, because that path skips the reading.
	/// </summary>
	private Vector2 m_LocationPos = Vector2.zero;

	/// <summary>
	/// Hash of the room's team description at the last full RoomRefresh. IsNeedRefresh compares
	/// against it, and RoomRefresh zeroes it before redrawing.
	/// </summary>
	private int m_RoomHash;

	/// <summary>
	/// Filled by OnRoom by splitting a lobby slot's key, then used by the connect state to create
	/// the manager and join the room.
	/// </summary>
	private string m_MasterServer	= string.Empty;
	private string m_RoomName		= string.Empty;

	/// <summary>
	/// Set by each completed RoomRefresh and consumed on the next JOINED_GAME_WAIT frame, where it
	/// lets an open 'checkStart' confirmation be popped once.
	/// </summary>
	private bool m_IsCloseForce;

	/// <summary>
	/// Lobby retry button. OnRetry disables it, and Update and UpdateBackground re-enable it after
	/// the cooldown.
	/// </summary>
	private UIButton m_BtnRetry;
	/// <summary>
	/// Seconds accumulated since OnRetry disabled the button; only counted while the button is
	/// disabled.
	/// </summary>
	private float m_RetryElapsedTime;

	/// <summary>
	/// True while the no-rooms announcement is shown, so LobbyRefresh plays the open or close group
	/// only on a change rather than on every refresh.
	/// </summary>
	private bool m_PrevNoneFlag;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public appHomeQuestMultiView(string id, ViewMode mode) : base(id)
	{
		// The mode is fixed for the life of the view; all host and guest branches below read
		// m_Mode.
		m_Mode = mode;
	}

	/// <summary>
	/// キャンセルフラグ
	/// </summary>
	private static bool m_IsCanceled = true;
	/// <summary>
	/// Static, so the value is shared by every instance and outlives this view. Initialize and
	/// OnTouchReturn set it true; OnRoom and StartGame clear it. Release reads it to decide whether
	/// to remove this player, leave the room and tear down Photon.
	/// </summary>
	public  static bool IsCancel{ get{ return m_IsCanceled; } set{ m_IsCanceled = value; } }


	/// <summary>
	/// 初期化
	/// </summary>
	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);

		// イベント登録
		{
			// Each TouchEvent is registered under group 0 with its handler. BindEvent later maps
			// prefab buttons to the same ids, so both methods must agree on them.
			touchEvent.Initialize((int)TouchEvent.MAX);
			touchEvent.SetProcess(0,	TouchEvent.RETURN_FROM_LOBBY,		new sysEventController.EventProcess(OnTouchReturn));
			touchEvent.SetProcess(0,	TouchEvent.RETRY,					new sysEventController.EventProcess(OnRetry));
			touchEvent.SetProcess(0,	TouchEvent.ROOM,					new sysEventController.EventProcess(OnRoom));
			touchEvent.SetProcess(0,	TouchEvent.SHOW_STATUS_IN_LOBBY,	new sysEventController.EventProcess(OnShowStatusInLobby));
			touchEvent.SetProcess(0,	TouchEvent.SHOW_STATUS_IN_ROOM,		new sysEventController.EventProcess(OnShowStatusInRoom));
			touchEvent.SetProcess(0,	TouchEvent.RETURN_FROM_ROOM,		new sysEventController.EventProcess(OnReturnFromRoom));
			touchEvent.SetProcess(0,	TouchEvent.TOGAME,					new sysEventController.EventProcess(OnToGame));
		}

		// ステート登録
		{
			// These names are the strings passed to RequestState throughout the view. openLobby,
			// openRoom, joinLobby and joinRoom have no end handler. Load, open, close and main
			// come from the base view and are overridden further down.
			m_State.AddState("connect",			new sysStateMachine.StateMethod(this.StateConnect_Begin),	new sysStateMachine.StateMethod(this.StateConnect_Main),	new sysStateMachine.StateMethod(this.StateConnect_End) );
			m_State.AddState("disconnect",		new sysStateMachine.StateMethod(this.StateDisconnect_Begin),new sysStateMachine.StateMethod(this.StateDisconnect_Main),	new sysStateMachine.StateMethod(this.StateDisconnect_End) );
			m_State.AddState("openLobby",		new sysStateMachine.StateMethod(this.StateOpenLobby_Begin),	new sysStateMachine.StateMethod(this.StateOpenLobby_Main),	null );
			m_State.AddState("mainLobby",		new sysStateMachine.StateMethod(this.StateMainLobby_Begin),	new sysStateMachine.StateMethod(this.StateMainLobby_Main),	new sysStateMachine.StateMethod(this.StateMainLobby_End) );
			m_State.AddState("closeLobby",		new sysStateMachine.StateMethod(this.StateCloseLobby_Begin),new sysStateMachine.StateMethod(this.StateCloseLobby_Main),	new sysStateMachine.StateMethod(this.StateCloseLobby_End) );
			m_State.AddState("openRoom",		new sysStateMachine.StateMethod(this.StateOpenRoom_Begin),	new sysStateMachine.StateMethod(this.StateOpenRoom_Main),	null );
			m_State.AddState("mainRoom",		new sysStateMachine.StateMethod(this.StateMainRoom_Begin),	new sysStateMachine.StateMethod(this.StateMainRoom_Main),	new sysStateMachine.StateMethod(this.StateMainRoom_End) );
			m_State.AddState("closeRoom",		new sysStateMachine.StateMethod(this.StateCloseRoom_Begin),	new sysStateMachine.StateMethod(this.StateCloseRoom_Main),	new sysStateMachine.StateMethod(this.StateCloseRoom_End) );
			m_State.AddState("joinLobby",		new sysStateMachine.StateMethod(this.StateJoinLobby_Begin),	new sysStateMachine.StateMethod(this.StateJoinLobby_Main),	null );
			m_State.AddState("joinRoom",		new sysStateMachine.StateMethod(this.StateJoinRoom_Begin),	new sysStateMachine.StateMethod(this.StateJoinRoom_Main),	null);
		}


		// Starting cancelled means that leaving by any route other than OnRoom or StartGame makes
		// Release leave the Photon room.
		m_IsCanceled = true;
	}

	/// <summary>
	/// オブジェクト初期化
	/// </summary>
	private void ObjectsInitialize()
	{
		// m_UI is built only when both prefab containers exist. LOAD_SETUP creates each container
		// only if its load request returned info.
		if( m_BtnContainerRoom != null
		&&	m_BtnContainerLobby != null
		){
			m_UI = new UIQuestMulti(m_BtnContainerLobby.RootObject, m_BtnContainerRoom.RootObject);
			// The lobby and room panels both show the saved passcode setting. The lobby's player
			// count starts at 0, which hides every room slot until LobbyRefresh fills them.
			m_UI.Lobby.SetPassword(appPlayerPrefs.multiRoomPassEnable, appPlayerPrefs.multiRoomPasscode);
			m_UI.Lobby.SetPlayersNum(0);
			if( m_OpenCloseLobby != null )
			{
				// Clearing m_PrevNoneFlag while the lobby controller starts with the dismissal
				// group means the first LobbyRefresh that finds no rooms plays the announcement.
				m_PrevNoneFlag = false;
				m_OpenCloseLobby.Open(NONE_ANIM_CLOSE);
			}

			m_UI.Room.SetPassword(appPlayerPrefs.multiRoomPassEnable, appPlayerPrefs.multiRoomPasscode);

			// Both panels start hidden; StateOpenLobby_Main and StateOpenRoom_Begin activate them
			// when needed.
			m_BtnContainerLobby.RootObject.SetActive(false);
			m_BtnContainerRoom.RootObject.SetActive(false);

			// ホストのみ開始ボタン
			{
				// The start button exists only for a host. A guest's game starts from
				// PhaseJoinedGameWait when the room's state becomes TOGAME.
				GameObject objBtnStart = NGUIUtil.FindChildAll(m_BtnContainerRoom.RootObject, "Btn_Start", true);
				if( objBtnStart != null )
				{
					objBtnStart.SetActive( m_Mode == ViewMode.HOST );
				}
			}

			// 再試行更新ボタン
			m_BtnRetry	= NGUIUtil.FindChildComponentAll<UIButton>(m_BtnContainerLobby.RootObject, "Btn_Retry", true);
		}
	}
	/// <summary>
	/// イベントバインド
	/// </summary>
	private void BindEvent()
	{
		{
			// Buttons are looked up by name in the prefab. A button missing from the prefab is
			// skipped, not reported.
			m_BtnContainerLobby.BindButtonToEvent("Btn_Return", TouchEvent.RETURN_FROM_LOBBY );
			m_BtnContainerLobby.BindButtonToEvent("Btn_Retry", TouchEvent.RETRY );

			// Six lobby slots, Room01 to Room06, are bound. A tap fires ROOM and a hold fires
			// SHOW_STATUS_IN_LOBBY, both carrying the zero-based slot index under the field
			// 'index', which OnRoom and OnShowStatusInLobby read back.
			for(int i = 0;i < 6;i ++)
			{
				UIButton btn = NGUIUtil.FindChildComponentAll<UIButton>(m_BtnContainerLobby.RootObject, "Room" + (i + 1).ToString("00"), true);
				if( btn != null )
				{
					NGUIButtonHoldExtention hold = m_BtnContainerLobby.BindHoldButtonToEvent(btn, TouchEvent.ROOM );
					if( hold != null )
					{
						hold.values.SetField("index", i);
						hold.SetHoldEvent(GetId(), TouchEvent.SHOW_STATUS_IN_LOBBY);
					}
				}
			}
		}

		{
			m_BtnContainerRoom.BindButtonToEvent("Btn_Return", TouchEvent.RETURN_FROM_ROOM );
			m_BtnContainerRoom.BindButtonToEvent("Btn_Start", TouchEvent.TOGAME );

			// Three room slots, Player01 to Player03, are bound. Tap and hold both fire
			// SHOW_STATUS_IN_ROOM with the slot index, so tapping a player also opens the status
			// view.
			for(int i = 0;i < 3;i ++)
			{
				UIButton btn = NGUIUtil.FindChildComponentAll<UIButton>(m_BtnContainerRoom.RootObject, "Player" + (i + 1).ToString("00"), true);
				if( btn != null )
				{
					NGUIButtonHoldExtention hold = m_BtnContainerRoom.BindHoldButtonToEvent(btn, TouchEvent.SHOW_STATUS_IN_ROOM );
					if( hold != null )
					{
						hold.values.SetField("index", i);
						hold.SetHoldEvent(GetId(), TouchEvent.SHOW_STATUS_IN_ROOM);
					}
				}
			}
		}
	}

	/// <summary>
	/// 更新（表示前）
	/// </summary>
	public override void Update()
	{
		// Unlike UpdateBackground, this does not step m_State. It only ticks the slot icons and
		// the retry cooldown.
		base.Update();

		if( m_UI != null )
		{
			m_UI.Update();
		}

		// The check runs before the time is added, so the button re-enables on the first frame
		// after the total passes RETRY_DISABLE_TIME. For example, with 0.1 s frames it comes back
		// on the frame after the total reaches about 5.1 s.
		if( m_BtnRetry != null && m_BtnRetry.isEnabled == false )
		{
			if( m_RetryElapsedTime > RETRY_DISABLE_TIME )
			{
				m_BtnRetry.isEnabled = true;
			}
			
			m_RetryElapsedTime += sysTimerManager.DeltaTime;
		}
	}
	/// <summary>
	/// 更新（表示中）
	/// </summary>
	public override void UpdateBackground()
	{
		base.UpdateBackground();

		if( m_State != null )
		{
			// Steps the state machine. Every state Begin, Main and End handler in this view runs
			// from here, once per frame.
			m_State.Update(true);
		}

		if( m_UI != null )
		{
			m_UI.Update();
		}

		if( m_BtnRetry != null && m_BtnRetry.isEnabled == false )
		{
			if( m_RetryElapsedTime > RETRY_DISABLE_TIME )
			{
				m_BtnRetry.isEnabled = true;
			}
			
			m_RetryElapsedTime += sysTimerManager.DeltaTime;
		}
	}

	/// <summary>
	/// 開放
	/// </summary>
	public override void Release()
	{
		// LOAD
		if( m_Location != null )
		{
			// Stops the location lookup if the view is released during the GPS step.
			m_Location.Release();
			m_Location = null;
		}

		if( m_BtnContainerLobby != null )
		{
			m_BtnContainerLobby.Release();
			m_BtnContainerLobby = null;
		}
		if( m_BtnContainerRoom != null )
		{
			m_BtnContainerRoom.Release();
			m_BtnContainerRoom = null;
		}

		// Runs only on a cancelled exit: this player is removed from the team and leaves the room,
		// then the manager is destroyed if this view created it, and any loading overlay is
		// removed. After OnRoom or StartGame clears the flag, the Photon session is left
		// untouched.
		if( m_IsCanceled )
		{
			if( appPhotonManager.HasInstance() )
			{
				// 抜ける前に自分削除
				{
					appPhoton network = appPhotonManager.instance.GetNetwork();
					if( network != null )
					{
						Player player = appPhotonManager.instance.GetPlayer();
						if( player != null )
						{
							// The removal message is sent while still in the room, before
							// OpLeaveRoom.
							appPhotonManager.instance.Send_RemoveTeamMember(player.ID);
						}
						network.OpLeaveRoom();
					}
					// Called even when no network object exists, so the manager's own room state
					// is cleared in every cancelled case.
					appPhotonManager.instance.LeaveRoom();
				}
			}

			if( m_IsCreated )
			{
				appPhotonManager.DestroyInstance();
			}

			if( NGUILoading.HasInstance() )
			{
				NGUILoading.Destroy();
			}
		}

		if( m_UI != null )
		{
			m_UI.Release();
			m_UI = null;
		}

		base.Release();

		// Unloads the character icon atlas loaded in StateLoad_Begin. The word atlas loaded there
		// is not unloaded here.
		appUIAtlasContainer.instance.Unload("atlas_charactericondivision");
	}

	/// <summary>
	/// フェーズをセット
	/// </summary>
	private void SetPhase(Phase phase)
	{
		// Restarting state.time on every phase change makes the 15, 20 and 30 second checks
		// measure time spent in the current phase. Restarting proc makes a new phase's switch
		// start at case 0.
		m_Phase = phase;
		m_State.time = 0f;
		m_State.proc = 0;
	}
	/// <summary>
	/// フェーズ
	/// </summary>
	private Phase GetPhase()
	{
		return m_Phase;
	}

	#region ステート
	/// <summary>
	/// 読み込み開始
	/// </summary>
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// アトラス
		{
			// Only the Japanese word atlas is requested, because the suffix is fixed.
			string suffix = "_ja";

			appUIAtlasContainer.instance.AtlasLoad("atlas_word" 				+ suffix, true);
			appUIAtlasContainer.instance.AtlasLoad("atlas_charactericondivision", true);
		}

		// Both prefabs are requested together and collected in LOAD_SETUP under the keys
		// 'multiLobby' and 'multiRoom'.
		m_Requests.Add("multiLobby",		appAsset.loader.LoadBuiltin( true, LOBBY_PREFAB_PATH, null ) );
		m_Requests.Add("multiRoom",			appAsset.loader.LoadBuiltin( true, ROOM_PREFAB_PATH, null ) );
		
		// 事前準備
		SetPhase(Phase.CALL_FRIEND_API);
	}

	/// <summary>
	/// 読み込み中
	/// </summary>
	protected override void StateLoad_Main(sysStateMachine state)
	{
		switch( m_Phase )
		{
		// The first phase is set by StateLoad_Begin. Each later phase is entered through SetPhase,
		// either from this switch or from network callbacks.
		case Phase.CALL_FRIEND_API:
			switch( state.proc )
			{
			case 0:
				// The friend list is fetched only when the saved flag asks for it. On success,
				// buddies and received requests are stored and the flag is cleared, so later
				// visits skip the call.
				if( appPlayerPrefs.callFriendApi )
				{
					appNetElm_FriendList network = new appNetElm_FriendList();
					if( network != null )
					{
						// Connection end removes the 'connecting' overlay whether the request
						// succeeded or failed.
						network.OnCnctEnd = delegate()
						{
							// ロード解除
							if (NGUILoading.HasInstance()) {
								NGUILoading.Destroy();
							}
						};
						network.OnError = delegate(appNetworkElement elm)
						{
							// 失敗してもマルチはできるように
							SetPhase(Phase.LOAD_GPS);
						};
						network.OnSuccess = delegate(appNetworkElement elm)
						{
							appNetElm_FriendList.Response response = network.GetResponse<appNetElm_FriendList.Response>();
							if( response != null )
							{
								// ローカルへ保存
								appPlayerPrefs.SetBuddyFriend(response.friend_list);
								appPlayerPrefs.receivedFriendDatas = response.receiverd_friend_request_list;							
							}

							// 取得しなくてよいようにフラグを落としておく
							appPlayerPrefs.callFriendApi = false;

							// 成功でGPSへ
							SetPhase(Phase.LOAD_GPS);
						};
					}

					// ロード
					if( !NGUILoading.HasInstance() ) {
						NGUILoading.Create("connecting", true);
					}

					// proc 10 is an idle wait. Only the success or error callback leaves this
					// phase, by calling SetPhase(LOAD_GPS).
					appNetwork.instance.RequestAdd(network);

					state.proc = 10;
				}
				else
				{
					// フレンド取得しなくてよいのでGPSへ
					SetPhase(Phase.LOAD_GPS);
				}
				break;
			//--------------------------------------
			case 10:
				break;
			}
			break;

		case Phase.LOAD_GPS:
			switch( state.proc )
			{
			// 位置情報の取得が可能ならOKへ
			case 0:
				// With GPS disabled, proc is parked at 999, which has no case, until the error
				// window's button sets 100. Location lookup is skipped and m_LocationPos stays
				// zero.
				if( sysLocation.isGPSEnable == false )
				{
					state.proc = 999;
					appSystemWindow.CreateErrorOk( "gps_ok", null, delegate(){
						state.proc = 100;
					}, "btnNext");
					return;
				}

				// A 'gpschk' overlay covers the lookup; case 10 removes it before the next step.
				NGUILoading.Create("gpschk", true);
				m_Location = new sysLocation();
				m_Location.Start();
				state.proc = 10;
				break;
			//----------------------------------------
			case 10:
				// Polled every frame until the service is no longer busy. Success moves to proc 20
				// at once; failure parks at 999 and moves to 20 only after the error window is
				// dismissed, so the lobby request then uses whatever position was read.
				m_Location.Update();
				if( m_Location.IsBusy() ) return;
				m_LocationPos = m_Location.location;
				appDebugMenu.Log("location > " + m_LocationPos.x + ", " + m_LocationPos.y);
				if( m_Location.result != sysLocation.Result.Success )
				{
					state.proc = 999;
					NGUILoading.DisactivateDestroy();
					appSystemWindow.CreateErrorOk( "gps_ok", null, delegate(){
						state.proc = NONE_ANIM_CLOSE;
					}, "btnNext");
				}
				else
				{
					NGUILoading.DisactivateDestroy();
					state.proc = NONE_ANIM_CLOSE;
				}
				
				// The location object is released right after one reading, whatever the result.
				m_Location.Release();
				m_Location = null;
				break;
			//----------------------------------------
			case 20:
				// Waits for the GPS overlay to finish being removed before step 100 creates the
				// 'loading' overlay.
				if( !NGUILoading.HasInstance() )
				{
					state.proc = 100;
				}
				break;
			//----------------------------------------	
			case 100:
				if( !NGUILoading.HasInstance() )
				{
					NGUILoading.Create("loading", false);
				}

				// A guest needs no master server yet, because it connects only after choosing a
				// room. A host asks the matching API for one and creates its Photon manager with
				// it in LOAD_APIHOST_WAIT.
				if( m_Mode == ViewMode.GUEST )
				{
					SetPhase(Phase.LOAD_LOADING);
				}
				else
				{
					// マスターサーバー取得
					m_MatchingHosts = new appNetElm_MatchingHosts();
					appNetwork.instance.RequestAdd( m_MatchingHosts );
					// Only an error whose response has no common body pops this view and parks
					// loading at LOAD_IDLE. Other errors leave the phase waiting on IsSuccess.
					m_MatchingHosts.OnError = delegate(appNetworkElement elm)
					{
						if( elm != null )
						{
							appNetworkElement.ResponseCommon common = elm.GetResponse<appNetworkElement.ResponseCommon>();
							if( common == null )
							{
								// 再投稿可能
								viewController.Pop();
								SetPhase(Phase.LOAD_IDLE);
							}
						}
 					};
					SetPhase(Phase.LOAD_APIHOST_WAIT);
				}
				break;
			}
			break;
		case Phase.LOAD_APIHOST_WAIT:
			// Polled until the host request succeeds. A successful call with a null response also
			// pops the view.
			if( !m_MatchingHosts.IsSuccess ) break;
			appNetElm_MatchingHosts.Response matchingHost = m_MatchingHosts.GetResponse<appNetElm_MatchingHosts.Response>();
			if( matchingHost == null )
			{
				viewController.Pop();
				SetPhase(Phase.LOAD_IDLE);
				return;
			}
			{
				// Any earlier manager is destroyed first, so the host's session always uses the
				// returned host address. m_IsCreated marks it for destruction on a cancelled exit.
				appPhotonManager.DestroyInstance();
				appPhotonManager.CreateInstance(appPlayerPrefs.playerData.name, matchingHost.host);
				m_IsCreated = true;
				SetPhase(Phase.LOAD_LOADING);
			}
			break;
		
		case Phase.LOAD_LOADING:
			// Waits for all atlases and both prefab requests before building any UI from them.
			if( appUIAtlasContainer.instance.IsBusy() ) return;
			if( m_Requests.IsBusy() ) return;
			SetPhase(Phase.LOAD_SETUP);
			break;
		
		case Phase.LOAD_SETUP:
			{
				sysAssetLoader.RequestInfo info = m_Requests.Get("multiLobby");
				if( info != null ) {
					// Each container and its open/close controller are created only if their
					// prefab request info exists.
					m_BtnContainerLobby	= appUIUtil.SetupButtonContainer(info, GetId());
					m_OpenCloseLobby	= new appUiOpenCloseController();
					m_OpenCloseLobby.Initialize(m_BtnContainerLobby.RootObject);
				}
				info = m_Requests.Get("multiRoom");
				if( info != null ) {
					m_BtnContainerRoom	= appUIUtil.SetupButtonContainer(info, GetId());
					m_OpenCloseRoom		= new appUiOpenCloseController();
					m_OpenCloseRoom.Initialize(m_BtnContainerRoom.RootObject);
				}
				
				// ObjectsInitialize builds m_UI and the retry button from the two containers;
				// BindEvent then wires the containers' buttons to the TouchEvent ids.
				ObjectsInitialize();
				BindEvent();
				SetPhase(Phase.LOAD_UIWAIT);	
			}
			break;

		case Phase.LOAD_UIWAIT:
			// Slot icons keep updating here. Control passes to the base load handling only once
			// every lobby and room slot icon reports its setup done.
			m_UI.Update();

			if( m_UI.IsIconSetuped() )
			{
				base.StateLoad_Main(state);
			}
			break;
		}
	}
	/// <summary>
	/// 読み込み終了
	/// </summary>
	protected override void StateLoad_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// 開始
	/// </summary>
	protected void StateConnect_Begin(sysStateMachine state)
	{
		SetPhase(Phase.CONNECT);
	}
	/// <summary>
	/// メイン
	/// </summary>
	protected void StateConnect_Main(sysStateMachine state)
	{
		switch( m_Phase )
		{
		case Phase.CONNECT:
			// Reached after closeLobby; OnRoom has already stored the chosen entry's server and
			// room name. A new Photon manager is created on that master server.
			appPhotonManager.DestroyInstance();
			appPhotonManager.CreateInstance(appPlayerPrefs.playerData.name, m_MasterServer);
			m_IsCreated = true;
			SetPhase(Phase.CONNECT_WAIT);
			break;

		case Phase.CONNECT_WAIT:
			// A null manager, a Photon error, or more than 20 s without reaching the Photon lobby
			// pushes the error view. Its callback sends a guest back to the lobby.
			if( appPhotonManager.instance == null || appPhotonManager.IsError() )
			{
				appDebugMenu.LogWarning("join lobby failed");
				this.viewController.Push("disconnect", new appPhotonErrorView("disconnect", appPhotonErrorView.ErrorCode.FAILED, OnPhotonErrorCallback));
				return;
			}
			if( state.time > 20f )
			{
				appDebugMenu.LogWarning("join lobby failed");
				this.viewController.Push("disconnect", new appPhotonErrorView("disconnect", appPhotonErrorView.ErrorCode.FAILED, OnPhotonErrorCallback));
				return;
			}
			if( appPhotonManager.instance.IsJoinedLobby() )
			{
				// Once in the Photon lobby, the room is checked before joining. For example, a
				// room already holding PLAYER_MAX players gives FAILED_ROOM_CLOSE, the error view
				// is shown and JoinRoom is never called.
				appPhotonErrorView.ErrorCode code = IsValidRoom(appPhotonManager.instance.GetRoomInfo(m_RoomName));
				if( code != appPhotonErrorView.ErrorCode.NONE )
				{
					appDebugMenu.LogWarning("join room");
					this.viewController.Push("disconnect", new appPhotonErrorView("disconnect", code, OnPhotonErrorCallback));
					return;
				}

				appPhotonManager.instance.JoinRoom(m_RoomName);
				state.RequestState("joinRoom");
			}
			break;
		}
	}
	/// <summary>
	/// 終了
	/// </summary>
	protected void StateConnect_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// 開始
	/// </summary>
	protected void StateDisconnect_Begin(sysStateMachine state)
	{
		SetPhase(Phase.DISCONNECT);
	}
	/// <summary>
	/// メイン
	/// </summary>
	protected void StateDisconnect_Main(sysStateMachine state)
	{
		switch( m_Phase )
		{
		case Phase.DISCONNECT:
			// Destroys the Photon manager, and on the next frame reopens the lobby list. Guests
			// pass through here when leaving a room or after an error.
			appPhotonManager.DestroyInstance();
			SetPhase(Phase.DISCONNECT_WAIT);
			break;

		case Phase.DISCONNECT_WAIT:
			state.RequestState("openLobby");
			break;
		}
	}
	/// <summary>
	/// 終了
	/// </summary>
	protected void StateDisconnect_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// 開始
	/// </summary>
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		base.StateOpen_Begin(state);
	}
	/// <summary>
	/// メイン
	/// </summary>
	protected override void StateOpen_Main(sysStateMachine state)
	{
		// In this view a host reaches joinLobby and waits for its manager to enter the Photon
		// lobby before creating a room. A guest goes straight to the room list, since it connects
		// only after choosing a room.
		if( m_Mode == ViewMode.HOST )
		{
			state.RequestState("joinLobby");
		}
		else
		{
			state.RequestState("openLobby");
		}
	}
	/// <summary>
	/// 終了
	/// </summary>
	protected override void StateOpen_End(sysStateMachine state)
	{
		// Marks the open step done for the base view once the machine leaves the open state.
		m_OpenEnd = true;
	}

	/// <summary>
	/// 開始
	/// </summary>
	protected override void StateClose_Begin(sysStateMachine state)
	{
	}
	/// <summary>
	/// メイン
	/// </summary>
	protected override void StateClose_Main(sysStateMachine state)
	{
		switch( state.proc )
		{
		case 0:
			// Only a host with a registered room sends a close request, so the matching API stops
			// listing the room. Every other case skips straight to the wait step.
			if( m_Mode == ViewMode.HOST )
			{
				if( !NGUILoading.HasInstance() )
				{
					NGUILoading.Create("loading", false);
				}
				if( m_IsRoomOpen )
				{
					m_MatchingClose = new appNetElm_MatchingClose();
					appNetwork.instance.RequestAdd(m_MatchingClose);
					m_IsRoomOpen = false;
				}
			}
			state.proc = 10;
			break;

		case 10:
			{
				// Ends when no close request was sent or the request has succeeded. All three
				// matching requests are then dropped and 'idle' is requested; proc 999 has no
				// case, so nothing more runs here.
				bool isWaitEnd = true;
				if( m_MatchingClose != null )
				{
					if( !m_MatchingClose.IsSuccess )
					{
						isWaitEnd = false;
					}
				}

				if( isWaitEnd )
				{
					NGUILoading.DisactivateDestroy();
					m_MatchingRegister = null;
					m_MatchingSustain = null;
					m_MatchingClose = null;
					state.RequestState("idle");	
					state.proc = 999;
				}
			}
			break;
		}
	}
	/// <summary>
	/// 終了
	/// </summary>
	protected override void StateClose_End(sysStateMachine state)
	{
		m_CloseEnd = true;
	}

	/// <summary>
	/// ロビー参加_開始
	/// </summary>
	private void StateJoinLobby_Begin(sysStateMachine state)
	{
	}
	/// <summary>
	/// ロビー参加_メイン
	/// </summary>
	private void StateJoinLobby_Main(sysStateMachine state)
	{
		// A null manager, a Photon error or more than 20 s without reaching the lobby pushes the
		// error view. Its callback runs OnTouchReturn, which rolls back to deck selection.
		if( appPhotonManager.instance == null || appPhotonManager.IsError() )
		{
			appDebugMenu.LogWarning("join lobby failed");
			this.viewController.Push("disconnect", new appPhotonErrorView("disconnect", appPhotonErrorView.ErrorCode.FAILED, delegate(){
				OnTouchReturn(null);
			}));
			return;
		}
		if( state.time > 20f )
		{
			appDebugMenu.LogWarning("join lobby failed");
			this.viewController.Push("disconnect", new appPhotonErrorView("disconnect", appPhotonErrorView.ErrorCode.FAILED, delegate(){
				OnTouchReturn(null);
			}));
			return;
		}

		// In this view joinLobby is requested only for a host, so the host branch creates a room
		// next.
		if( appPhotonManager.instance.IsJoinedLobby() )
		{
			if( m_Mode == ViewMode.HOST )
			{
				state.RequestState("joinRoom");
			}
			else
			{
				state.RequestState("openLobby");
			}
		}
	}

	/// <summary>
	/// ロビー開く_開始
	/// </summary>
	private void StateOpenLobby_Begin(sysStateMachine state)
	{
		// The overlay created here is removed by StateMainLobby_Begin, or earlier by the list
		// request's error start.
		if( !NGUILoading.HasInstance() )
		{
			NGUILoading.Create("loading", false);
		}

		// Entering LOBY_APIROOMLIST also resets proc to 0. LOBY_OEPN relies on that zero to open
		// the panel only once.
		SetPhase(Phase.LOBY_APIROOMLIST);
		// Plays the lobby's light tween on every list reload, including retries.
		NGUITweenList.Group group = m_OpenCloseLobby.TweenList.GetGroup((int)appUiOpenCloseController.Type.LIGHT);
		if( group != null )
		{
			group.Play(true);
		}
	}
	/// <summary>
	/// ロビー開く_メイン
	/// </summary>
	private void StateOpenLobby_Main(sysStateMachine state)
	{
		switch( m_Phase )
		{
		case Phase.LOBY_APIROOMLIST:
			{
				appNetElm_MatchingLists.Request request = new appNetElm_MatchingLists.Request();
				// The position from the GPS step is sent so the server can pick rooms. It is (0,0)
				// when GPS was skipped.
				request.latitude		= m_LocationPos.x;
				request.longitude		= m_LocationPos.y;
				// The passcode goes as three digits, so 7 becomes '007'. It is sent only when the
				// pass option is on and the code is not negative; otherwise the field is empty.
				request.passcode		= (appPlayerPrefs.multiRoomPassEnable && appPlayerPrefs.multiRoomPasscode >= 0 )? appPlayerPrefs.multiRoomPasscode.ToString("000") : string.Empty;

				m_MatchingList = new appNetElm_MatchingLists(request);
				appNetwork.instance.RequestAdd( m_MatchingList );
				
				// The loading overlay is removed as soon as an error starts, before the error
				// callback runs.
				m_MatchingList.OnErrBegin = delegate()
				{
					if (NGUILoading.HasInstance()) {
						NGUILoading.DisactivateDestroy();
					}
				};
				// On error the lobby still advances: straight to mainLobby if the panel is already
				// open, as on a retry, or to LOBY_OEPN to open it with the slots drawn earlier.
				m_MatchingList.OnError = delegate(appNetworkElement elm)
				{
					// 閉じていなければ
					if( m_OpenCloseLobby.IsOpened )
					{
						state.RequestState("mainLobby");	
					}
					else
					{
						SetPhase(Phase.LOBY_OEPN);
					}
				};

				SetPhase(Phase.LOBY_APIROOMLIST_WAIT);
			}
			break;

		case Phase.LOBY_APIROOMLIST_WAIT:
			// Polled until the list request succeeds. A null response pops the view and parks at
			// LOBY_IDLE.
			if( !m_MatchingList.IsSuccess ) break;
			appNetElm_MatchingLists.Response matchingList = m_MatchingList.GetResponse<appNetElm_MatchingLists.Response>();
			if( matchingList == null ) 
			{
				viewController.Pop();
				SetPhase(Phase.LOBY_IDLE);
				break;
			}
			// Slots are filled before the panel is shown or the lobby becomes idle.
			LobbyRefresh();
			if( m_OpenCloseLobby.IsOpened )
			{
				state.RequestState("mainLobby");
			}
			else
			{
				SetPhase(Phase.LOBY_OEPN);
			}
			break;
		
		case Phase.LOBY_OEPN:
			// proc gates the open call, so the panel is activated and opened once; later frames
			// only poll until IsOpened.
			if( m_OpenCloseLobby.IsOpened )
			{
				state.RequestState("mainLobby");
			}
			else
			{
				if( state.proc == 0 )
				{
					state.proc ++;
					m_BtnContainerLobby.RootObject.SetActive(true);
					m_OpenCloseLobby.Open();
				}
			}
			break;
		}
	}

	/// <summary>
	/// ロビー_開始
	/// </summary>
	private void StateMainLobby_Begin(sysStateMachine state)
	{
		// Input is enabled only while the machine sits in mainLobby or mainRoom; their end
		// handlers disable it again.
		OnInputEnable();

		if( NGUILoading.HasInstance() )
		{
			NGUILoading.DisactivateDestroy();
		}
	}
	/// <summary>
	/// ロビー_メイン
	/// </summary>
	private void StateMainLobby_Main(sysStateMachine state)
	{
		// Checked every frame while idle in the lobby. When appPlayerPrefs.IsPassNewDay reports
		// true, the title scene is pushed.
		if( appPlayerPrefs.IsPassNewDay() )
		{
			// ホームに戻すために、タイトルへ飛ばす
			if( sysSceneManager.HasInstance() )
			{
				if ( sysSceneManager.instance.current != null ) {
					sysSceneManager.instance.current.PushScene("title");
				}
			}
			return;
		}
	}
	/// <summary>
	/// ロビー_終了
	/// </summary>
	private void StateMainLobby_End(sysStateMachine state)
	{
		OnInputDisable();
	}

	/// <summary>
	/// ロビー閉じる_開始
	/// </summary>
	private void StateCloseLobby_Begin(sysStateMachine state)
	{
		// The lobby panel plays its close animation. Its root stays active until the end handler
		// hides it.
		m_OpenCloseLobby.Close();
	}
	/// <summary>
	/// ロビー閉じる_メイン
	/// </summary>
	private void StateCloseLobby_Main(sysStateMachine state)
	{
		// Connect starts only after the close animation ends. It uses the server and room name
		// stored by OnRoom.
		if( m_OpenCloseLobby.IsClosed )
		{
			state.RequestState("connect");
		}
	}
	/// <summary>
	/// ロビー閉じる_終了
	/// </summary>
	private void StateCloseLobby_End(sysStateMachine state)
	{
		// Hides the lobby root; StateOpenLobby_Main activates it again when the lobby reopens.
		m_BtnContainerLobby.RootObject.SetActive(false);
	}

	/// <summary>
	/// ルーム参加_開始
	/// </summary>
	private void StateJoinRoom_Begin(sysStateMachine state)
	{
		// Only a host creates a room here, with PLAYER_MAX slots and the saved passcode when the
		// option is on. A guest's JoinRoom call was already made in the connect state.
		if( m_Mode == ViewMode.HOST )
		{
			if( appPlayerPrefs.multiRoomPassEnable )
			{
				appPhotonManager.instance.CreateRoom(appCommonParam.PLAYER_MAX, appPlayerPrefs.multiRoomPasscode);
			}
			else
			{
				appPhotonManager.instance.CreateRoom(appCommonParam.PLAYER_MAX);
			}
		}	
	}
	/// <summary>
	/// ルーム参加_メイン
	/// </summary>
	private void StateJoinRoom_Main(sysStateMachine state)
	{
		// A guest's failures report FAILED_ROOM_JOIN. While the manager still exists, IsValidRoom
		// can refine this, for example to FAILED_VERSION or FAILED_ROOM_CLOSE.
		appPhotonErrorView.ErrorCode codeError = appPhotonErrorView.ErrorCode.FAILED;
		if( m_Mode == ViewMode.GUEST )
		{
			codeError = appPhotonErrorView.ErrorCode.FAILED_ROOM_JOIN;
		}
		if( appPhotonManager.instance == null || appPhotonManager.IsError() )
		{
			if( m_Mode == ViewMode.GUEST && appPhotonManager.instance != null )
			{
				appPhotonErrorView.ErrorCode code = IsValidRoom(appPhotonManager.instance.GetRoomInfo(m_RoomName));
				if( code != appPhotonErrorView.ErrorCode.NONE )
				{
					codeError = code;
				}
			}

			appDebugMenu.LogWarning("join room failed");
			this.viewController.Push("disconnect", new appPhotonErrorView("disconnect", codeError, OnPhotonErrorCallback));
			return;
		}

		if( m_Mode == ViewMode.GUEST )
		{
			Room room = appPhotonManager.instance.GetRoom();
			// A guest with still no room after 5 s gives up early. Every client times out at 20 s.
			if( room == null && state.time > 5f )
			{
				appDebugMenu.LogWarning("room not exist");
				this.viewController.Push("disconnect", new appPhotonErrorView("disconnect", codeError, OnPhotonErrorCallback));
				return;
			}
		}

		if( state.time > 20f )
		{
			appDebugMenu.LogWarning("join room timeout");
			this.viewController.Push("disconnect", new appPhotonErrorView("disconnect", codeError, OnPhotonErrorCallback));
			return;
		}

		// Moves to openRoom as soon as Photon reports the join.
		if( appPhotonManager.instance.IsJoined() )
		{
			state.RequestState("openRoom");
		}
	}

	/// <summary>
	/// ルーム開く_開始
	/// </summary>
	private void StateOpenRoom_Begin(sysStateMachine state)
	{
		// 表示
		m_BtnContainerRoom.RootObject.SetActive(true);
		// The room panel opens first; StateOpenRoom_Main waits for IsOpened before entering
		// mainRoom.
		m_OpenCloseRoom.Open();

		// Publishes this player's ids, troop, ENTRY state and summed team stats as Photon
		// properties. RoomRefresh on every client reads them back from the member.
		Player player = appPhotonManager.instance.GetPlayer();
		if( player != null )
		{
			// 設定
			appPhotonUtil.SetCustomId(	player, appPlayerPrefs.GetUuid() );
			appPhotonUtil.SetUserId(	player, appPlayerPrefs.GetUserId() );
			appPhotonUtil.SetTroops(	player, appPlayerPrefs.GetUuid(), appCommon.instance.playerDesc );
			appPhotonUtil.SetState(		player, appTeamPlayer.State.ENTRY );

			// ステータス取得
			float life = 0f;
			// Holds one attack total per attribute, indexed by the AttrType value.
			float[] attack = new float[ (int)appCommonParam.AttrType.MAX ];
			for( int i = 0; i < attack.Length; ++i )
			{
				attack[i] = 0;
			}
			float speed = 0;
			int speedNum = 0;
			int memberCount = appCommon.instance.playerDesc.GetValidMemberCount();
			for( int i = 0; i < memberCount; ++i )
			{
				appTeamPlayer.Desc.Param param = appCommon.instance.playerDesc.GetParam(i);
				if( param != null )
				{
					// フレンド
					if( param.isFriend)
					{
						// Friend members are looked up by their parsed id and level in the
						// character table. Their extend values are scaled by 0.001 and truncated,
						// so an extendHp of 2500 adds 2, and the attack goes to NONE's slot when
						// the character data is missing.
						int id = 0;
						int.TryParse(param.id, out id);
						appCharaParam.Data data = appCharaParam.GetData(id);
						appCharaParam.Data.Param data_param = (data != null) ? data.GetParam(param.lv) : null;
						life += (data_param != null) ? data_param.GetLife() : 0;
						life += (int)((param.extendHp) * 0.001f);
						appCommonParam.AttrType attr = (data != null)? data.GetAttrType() : appCommonParam.AttrType.NONE;
						attack[(int)attr] += (data_param != null) ? data_param.GetAtk() : 0;
						attack[(int)attr] += (int)((param.extendAtk) * 0.001f);
						speed += (data_param != null)? data_param.GetMoveSpeed() : 0;
						speed += (int)((param.extendSpd) * 0.001f);
						speedNum ++;
					}
					else
					{
						// Own members use stored character data, and their realExt values are
						// added without scaling. A member whose data or parameters are missing
						// adds nothing and is not counted for speed.
						appNetworkElement.DataChara character;
						if( appPlayerPrefs.TryGetCharaData(param.dataId, out character) )
						{
							appCharaParam.Data.Param data_param = character.param;
							if(data_param != null)
							{
								life += data_param.GetLife();
								life += character.realExtHp;
								appCommonParam.AttrType attr = data_param.GetAttrType();
								attack[(int)attr] += data_param.GetAtk();

								attack[(int)attr] += character.realExtAtk;
								speed += data_param.GetMoveSpeed();
								speed += character.realExtSpd;
								speedNum ++;
							}
						}
					}
				}
			}
			appPhotonUtil.SetLifeMax(player, life);
			// Speed is averaged over the counted members, so speeds 100 and 120 give 110. A zero
			// total sends 0. speed changes only alongside speedNum++, so the division never runs
			// with a zero count.
			appPhotonUtil.SetSpeed(player, speed > 0? (int)(speed / speedNum) : 0);
			for( int i = 0; i < attack.Length; ++i )
			{
				appPhotonUtil.SetAtkMax(player, attack[i], (appCommonParam.AttrType)i);
			}

			appTeamPlayer.Desc.Param leader = appCommon.instance.playerDesc.GetLeader();
			appNetworkElement.DataChara getLeader;
			// The leader's extension values are published only when the leader's stored character
			// data exists.
			if( leader != null && appPlayerPrefs.TryGetCharaData(leader.dataId, out getLeader))
			{
				appPhotonUtil.SetLeaderExHP(player, getLeader.realExtHp);
				appPhotonUtil.SetLeaderExAtk(player, getLeader.realExtAtk);
				appPhotonUtil.SetLeaderExSpd(player, getLeader.realExtSpd);
			}
		}

		// 表示更新
		RoomRefresh();
	}
	/// <summary>
	/// ルーム開く_メイン
	/// </summary>
	private void StateOpenRoom_Main(sysStateMachine state)
	{
		appPhotonErrorView.ErrorCode codeError = appPhotonErrorView.ErrorCode.FAILED;
		if( m_Mode == ViewMode.GUEST )
		{
			codeError = appPhotonErrorView.ErrorCode.FAILED_ROOM_JOIN;
		}
		if( appPhotonManager.instance == null || appPhotonManager.IsError() )
		{
			appDebugMenu.LogWarning("photon error");
			this.viewController.Push("disconnect", new appPhotonErrorView("disconnect", codeError, OnPhotonErrorCallback));
			return;
		}

		if( state.time > 20f )
		{
			appDebugMenu.LogWarning("open room timeout");
			this.viewController.Push("disconnect", new appPhotonErrorView("disconnect", codeError, OnPhotonErrorCallback));
			return;
		}

		// Waits until the room reports a host, then for the open animation, before entering
		// mainRoom. The 20 s timeout covers both waits.
		if( !appPhotonManager.IsRoomHost() )
		{
			return;
		}

		if( m_OpenCloseRoom.IsOpened )
		{
			state.RequestState("mainRoom");
		}
	}

	/// <summary>
	/// ルーム_開始
	/// </summary>
	private void StateMainRoom_Begin(sysStateMachine state)
	{
		OnInputEnable();

		// The overlay created here is removed by PhaseJoinedGameWait once registration finishes.
		if( !NGUILoading.HasInstance() )
		{
			NGUILoading.Create("loading", false);
		}

		// Entering at JOINED_ROOM restarts the joining phases every time mainRoom begins.
		SetPhase(Phase.JOINED_ROOM);
	}
	/// <summary>
	/// ルーム_メイン
	/// </summary>
	private void StateMainRoom_Main(sysStateMachine state)
	{
		// The two request-wait phases are polled before the connection checks. A pending register,
		// keep-alive or close request is awaited without checking Photon's state on those frames.
		if( m_Phase == Phase.JOINED_APIREGISTER_WAIT )
		{
			PhaseApiRegisterWait();
			return;
		}
		if( m_Phase == Phase.JOINED_APIREGISTERCLOSE_WAIT )
		{
			PhaseApiRegisterCloseWait();
			return;
		}

		if( appPhotonManager.instance == null || appPhotonManager.IsError() )
		{
			appDebugMenu.LogWarning("photon error");
			this.viewController.Push("disconnect", new appPhotonErrorView("disconnect", appPhotonErrorView.ErrorCode.FAILED, OnPhotonErrorCallback));
			return;
		}

		// A room without a host counts as a failure for a host and as DISCONNECT_HOST for a guest.
		if( !appPhotonManager.IsRoomHost() )
		{
			appDebugMenu.LogWarning("host not exist");
			if( m_Mode == ViewMode.HOST )
			{
				this.viewController.Push("disconnect", new appPhotonErrorView("disconnect", appPhotonErrorView.ErrorCode.FAILED, OnPhotonErrorCallback));
			}
			else
			{
				this.viewController.Push("disconnect", new appPhotonErrorView("disconnect", appPhotonErrorView.ErrorCode.DISCONNECT_HOST, OnPhotonErrorCallback));
			}
			return;
		}

		Player player = appPhotonManager.instance.GetPlayer();
		// With no local player, the master client shows an error and other clients just pop the
		// view.
		if( player == null )
		{
			appDebugMenu.LogWarning("player null");
			if( appPhotonManager.instance.IsMasterClient() )
			{
				this.viewController.Push("disconnect", new appPhotonErrorView("disconnect", appPhotonErrorView.ErrorCode.FAILED, OnPhotonErrorCallback));
			}
			else
			{
				viewController.Pop();
			}
			return;
		}

		Room room = appPhotonManager.instance.GetRoom();
		// Having no room, or being back in the Photon lobby, means the room was left, and the view
		// is popped.
		if( ( room == null ) || appPhotonManager.instance.IsJoinedLobby() )
		{
			viewController.Pop();
			return;
		}

		// 処理
		if( appPhotonManager.instance.GetClientState() == ClientState.Joined )
		{
			// Phase handlers run only while the client state is Joined. A false return from any
			// handler skips the redraw check this frame.
			bool isRefresh = true;
			switch( m_Phase )
			{
			case Phase.JOINED_ROOM:
				isRefresh = PhaseJoinedRoom(player, room);
				if( !isRefresh ) return;
				break;
			case Phase.JOINED_ROOM_WAIT:
				isRefresh = PhaseJoinedRoomWait(player, room);
				if( !isRefresh ) return;
				break;
			case Phase.JOINED_APIREGISTER:
				isRefresh = PhaseApiRegister(player, room);
				if( !isRefresh ) return;
				break;
			case Phase.JOINED_APIREGISTERCLOSE:
				isRefresh = PhaseApiRegisterClose(player, room);
				if( !isRefresh ) return;
				break;
			case Phase.JOINED_GAME_WAIT:
				// パス有効期限切れのため、閉じる
				if( appPlayerPrefs.IsPassNewDay() )
				{
					if( sysSceneManager.HasInstance() )
					{
						if ( sysSceneManager.instance.current != null ) {
							sysSceneManager.instance.current.PushScene("title");
						}
					}
					return;
				}
				// 強制抜け時ウィンドウを閉じる
				{
					appCommonWindowView window = this.viewController.GetCurrentView<appCommonWindowView>();
					// A 'checkStart' window is popped only on a JOINED_GAME_WAIT frame right after
					// a RoomRefresh set m_IsCloseForce, so a roster change closes an open start
					// prompt. The flag is cleared on every pass.
					if( window != null && window.GetId() == "checkStart" && m_IsCloseForce )
					{
						viewController.Pop();
					}
					m_IsCloseForce = false;
				}
				isRefresh = PhaseJoinedGameWait(player, room);
				if( !isRefresh ) return;
				break;
			case Phase.GAME_START_WAIT:
				isRefresh = PhaseGameStartWait(player, room);
				if( !isRefresh ) return;
				break;
			}
		}
		
		// 更新
		if( IsNeedRefresh() )
		{
			// Redraws only when the team description's hash differs from the hash stored by the
			// last RoomRefresh.
			RoomRefresh();
		}
	}
	/// <summary>
	/// ルーム_終了
	/// </summary>
	private void StateMainRoom_End(sysStateMachine state)
	{
		OnInputDisable();
		// Leaving the main room state always leaves the Photon room while a manager exists,
		// whatever the reason for the exit.
		if( appPhotonManager.instance != null )
		{
			appPhotonManager.instance.LeaveRoom();
		}
	}

	/// <summary>
	/// ルーム参加
	/// </summary>
	private bool PhaseJoinedRoom(Player player, Room room)
	{
		// The master client adds itself to team 0. Other clients wait until the room's team
		// description has at least one team, then ask to be placed automatically. In both cases
		// the next phase waits until this player appears in the team.
		if( appPhotonManager.instance.IsMasterClient() )
		{
			appPhotonManager.instance.Send_AddTeamMember(0, player.ID);
			SetPhase(Phase.JOINED_ROOM_WAIT);
		}
		else
		{
			appTeam.Desc teamDesc = appPhotonUtil.GetTeamDesc(room);
			if( teamDesc != null && teamDesc.list.Count > 0 )
			{
				appPhotonManager.instance.Send_AddTeamMemberAuto( player.ID );
				SetPhase(Phase.JOINED_ROOM_WAIT);
			}
		}
		return true;
	}
	/// <summary>
	/// ルーム参加完了待ち
	/// </summary>
	private bool PhaseJoinedRoomWait(Player player, Room room)
	{
		// state.time restarted when JOINED_ROOM_WAIT began. If this player is still not listed
		// after 15 s, the master client shows an error; other clients leave the room and pop the
		// view.
		appTeam.Desc teamDesc = appPhotonUtil.GetTeamDesc(room);
		// 全員も自分たちの状態を持っている時
		if( teamDesc != null && teamDesc.GetParamFromPlayerId(player.ID, appPlayerPrefs.GetUserId()) != null )
		{
			if( m_Mode == ViewMode.HOST )
			{
				SetPhase(Phase.JOINED_APIREGISTER);
			}
			else
			{
				SetPhase(Phase.JOINED_GAME_WAIT);
			}
		}
		
		// 読み込んだ時間から15秒経って入れなかった場合
		if( state.time >= 15f )
		{
			// ホストで入れなかった場合失敗
			if( appPhotonManager.instance.IsMasterClient() )
			{
				appDebugMenu.LogWarning("in room timeout");
				appPhotonErrorView.ErrorCode code = appPhotonErrorView.ErrorCode.FAILED;
				if( m_Mode == ViewMode.GUEST )
				{
					code = appPhotonErrorView.ErrorCode.FAILED_ROOM_JOIN;
				}
				this.viewController.Push("disconnect", new appPhotonErrorView("disconnect", code, OnPhotonErrorCallback));
			}
			else
			{
				// メンバーに入れない場合自動でルームから抜ける
				appPhotonManager.instance.LeaveRoom();
				viewController.Pop();
			}
			// false stops the room redraw check for this frame.
			return false;
		}
		return true;
	}
	/// <summary>
	/// 募集開始
	/// </summary>
	private bool PhaseApiRegister(Player player, Room room)
	{
		// The first call registers the room. Once m_MatchingRegister exists, each later call sends
		// a keep-alive instead, as with the 30 s re-calls from PhaseJoinedGameWait.
		if( m_MatchingRegister == null )
		{
			// チーム取得
			appNetElm_MatchingRegisters.Request request = new appNetElm_MatchingRegisters.Request();
			request.latitude	= m_LocationPos.x;
			request.longitude	= m_LocationPos.y;
			// The master address and room name go to the server. OnRoom later splits a lobby
			// entry's 'host_name@room_id' key back into these two parts.
			request.hostname	= appPhotonManager.GetMasterServerAddress();
			request.room_id		= room.Name;
			// A pass of -1 means no passcode and is sent empty. Any other value is padded to three
			// digits.
			request.passcode	= appPhotonUtil.GetPass(room) != -1? appPhotonUtil.GetPass(room).ToString("000") : string.Empty;

			appTeamPlayer.Desc team = appCommon.instance.playerDesc;
			appTeamPlayer.Desc.Param leader = (team != null)? team.GetLeader() : null;
			if( leader != null )
			{
				request.user_char_id	= leader.dataId;
			}
			
			// The quest id comes from the shared value list. It is left unchanged when the field
			// is empty, and int.TryParse sets it to 0 when the text is not a number.
			string quest = appCommon.instance.valueList.GetFieldString("quest");
			if( !string.IsNullOrEmpty(quest) )
			{
				int.TryParse(quest, out request.quest_id);
			}

			if( team != null )
			{
				List<appTeamPlayer.Desc.Param> list = new List<appTeamPlayer.Desc.Param>();
				int memberCount = team.GetValidMemberCount();
				for( int i = 0; i < memberCount; ++i )
				{
					appTeamPlayer.Desc.Param param = team.GetParam(i);
					if( param.isValid && param.isFriend == false)
					{
						list.Add(param);
					}
				}

				// Only valid, non-friend members are sorted, highest luck plus extendLuck first,
				// and the first entry's data id is sent. For example, 30+5 outranks 32+0.
				Comparison<appTeamPlayer.Desc.Param> comp = delegate(appTeamPlayer.Desc.Param a, appTeamPlayer.Desc.Param b)
				{
					int bonus_a = (a.luck + a.extendLuck);
					int bonus_b = (b.luck + b.extendLuck);
					return bonus_b.CompareTo(bonus_a);
				};
				list.Sort(comp);
				request.team_luck_user_char_id = list[0].dataId;
			}

			m_MatchingRegister = new appNetElm_MatchingRegisters(request);
			appNetwork.instance.RequestAdd(m_MatchingRegister);
		}
		else
		{
			// チームに参加してるので生存確認
			m_MatchingSustain = new appNetElm_MatchingSustain();
			appNetwork.instance.RequestAdd(m_MatchingSustain);
		}

		// The room is marked open as soon as the request is queued. PhaseApiRegisterWait then
		// waits for the request to succeed.
		m_IsRoomOpen = true;
		SetPhase(Phase.JOINED_APIREGISTER_WAIT);

		return true;
	}
	/// <summary>
	/// 募集開始完了待ち
	/// </summary>
	private bool PhaseApiRegisterWait()
	{
		// Returns false while either request is still running. After success only the keep-alive
		// is dropped; m_MatchingRegister stays set, so later calls send keep-alives.
		if( m_MatchingSustain != null )
		{
			if( !m_MatchingSustain.IsSuccess ) return false;
		}
		if( m_MatchingRegister != null )
		{
			if( !m_MatchingRegister.IsSuccess ) return false;
		}

		// 次回用
		m_MatchingSustain = null;
		// 成功で進行
		SetPhase(Phase.JOINED_GAME_WAIT);

		return true;
	}
	/// <summary>
	/// 募集закрыть
	/// </summary>
	private bool PhaseApiRegisterClose(Player player, Room room)
	{
		// Sent once the room is full. Clearing m_IsRoomOpen makes PhaseJoinedGameWait register
		// again after a player leaves.
		m_MatchingClose = new appNetElm_MatchingClose();
		appNetwork.instance.RequestAdd(m_MatchingClose);

		m_IsRoomOpen = false;

		SetPhase(Phase.JOINED_APIREGISTERCLOSE_WAIT);

		return true;
	}
	/// <summary>
	/// 募集закрыть完了待ち
	/// </summary>
	private bool PhaseApiRegisterCloseWait()
	{
		if( m_MatchingClose != null )
		{
			if( !m_MatchingClose.IsSuccess ) return false;
		}

		// After the close succeeds the registration is dropped, so the next PhaseApiRegister sends
		// a new registration rather than a keep-alive.
		m_MatchingRegister = null;
		m_MatchingClose = null;

		// 成功で進行
		SetPhase(Phase.JOINED_GAME_WAIT);

		return true;
	}
	/// <summary>
	/// ゲーム開始待ち
	/// </summary>
	private bool PhaseJoinedGameWait(Player player, Room room)
	{
		// Removes the overlay from StateMainRoom_Begin; any later call finds none.
		if( NGUILoading.HasInstance() )
		{
			NGUILoading.DisactivateDestroy();
		}

		// When the room is at or above PLAYER_MAX, the host closes and hides the Photon room and,
		// while still registered, moves to close the registration. Below the limit it reopens the
		// room, registers if not registered, and re-calls PhaseApiRegister after 30 s in this
		// phase.
		if( appPhotonManager.instance.IsMasterClient() )
		{
			// 募集閉じるか見る
			if( room.PlayerCount >= appCommonParam.PLAYER_MAX )
			{
				// 閉じる
				if( room.IsOpen )
				{
					room.IsOpen = false;
					room.IsVisible = false;
				}
				if( m_IsRoomOpen )
				{
					SetPhase(Phase.JOINED_APIREGISTERCLOSE);
					return false;
				}
			}
			else
			{
				// 解放する
				if( !room.IsOpen )
				{
					room.IsOpen = true;
					room.IsVisible = true;
				}
				// 募集中じゃない
				if( !m_IsRoomOpen )
				{
					// 再度呼ぶ
					SetPhase(Phase.JOINED_APIREGISTER);
					return false;
				}
				// 再呼び出し
				if( state.time >= 30f )
				{
					// 再度呼ぶ
					SetPhase(Phase.JOINED_APIREGISTER);
					return false;
				}
			}

			// ルームにアタッチしているパラメータ渡し
			{
				appTeam.Desc teamDesc = appPhotonUtil.GetTeamDesc(room);
				// The host must find itself in the room's team description. Otherwise the error
				// view is pushed.
				if( teamDesc == null || teamDesc.GetParamFromPlayerId(player.ID, appPlayerPrefs.GetUserId()) == null )
				{
					appDebugMenu.LogWarning("team player not exist > " + player.ID);
					this.viewController.Push("disconnect", new appPhotonErrorView("disconnect", appPhotonErrorView.ErrorCode.FAILED, OnPhotonErrorCallback));
					return false;
				}

				// Members whose Photon player is no longer in the room are collected first, then
				// removed, and the team description is written back in a single update.
				List<int> removeList = new List<int>();
				for( int i = 0; i < teamDesc.list.Count; ++i )
				{
					appTeam.Desc.Param param = teamDesc.list[i];
					if( param != null )
					{
						for( int j = 0; j < param.members.Count; ++j )
						{
							appTeam.Desc.Member member = param.members[j];
							if( room.GetPlayer(member.id) == null )
							{
								removeList.Add(member.id);
							}
						}
					}
				}
				if( removeList.Count > 0 )
				{
					for( int i = 0; i < removeList.Count; ++i )
					{
						teamDesc.Remove(removeList[i]);
					}
					appPhotonUtil.SetTeamDesc(room, teamDesc);
				}
			}
		}
		else
		{
			// A guest dropped from the team leaves the room and pops the view.
			appTeam.Desc teamDesc = appPhotonUtil.GetTeamDesc(room);
			if( teamDesc == null || teamDesc.GetParamFromPlayerId(player.ID, appPlayerPrefs.GetUserId()) == null )
			{
				OnDisconnectFromRoom();
				return false;
			}

			// When the host marks the room TOGAME, the guest starts too. OnToGame does not read
			// its message, so passing null is enough.
			if( appPhotonUtil.GetState(room) == appTeamManager.MasterState.TOGAME )
			{
				OnToGame(null);
			}
		}

		return true;
	}
	/// <summary>
	/// ゲーム開始待ち
	/// </summary>
	private bool PhaseGameStartWait(Player player, Room room)
	{
		// StartGame has already pushed the game scene, so there is nothing left to do.
		return true;
	}

	// 切断
	private void OnDisconnectFromRoom()
	{
		// Leaves the Photon room without touching the cancel flag.
		appPhotonManager.instance.LeaveRoom();
		viewController.Pop();
	}

	/// <summary>
	/// ルーム閉じる_開始
	/// </summary>
	private void StateCloseRoom_Begin(sysStateMachine state)
	{
	}
	/// <summary>
	/// ルーム閉じる_メイン
	/// </summary>
	private void StateCloseRoom_Main(sysStateMachine state)
	{
		switch( state.proc )
		{
		case 0:
			// Plays the room panel's close animation, then waits for IsClosed before hiding the
			// panel.
			m_OpenCloseRoom.Close();
			state.proc = 10;
			break;
		case 10:
			{
				bool isWaitEnd = true;

				if( !m_OpenCloseRoom.IsClosed )
				{
					isWaitEnd = false;
				}

				// ルームから抜けたい場合
				if( isWaitEnd )
				{
					// A guest goes to disconnect, which reopens the lobby list. A host leaves
					// through OnTouchReturn. proc 999 has no case, so this runs only once.
					NGUILoading.DisactivateDestroy();

					// 非活性にする
					m_BtnContainerRoom.RootObject.SetActive(false);

 					// ロビーに戻りたい場合
					if( m_Mode == ViewMode.GUEST )
					{
						state.RequestState("disconnect");
					}
					// ホストの場合戻る
					else if( m_Mode == ViewMode.HOST )
					{
						OnTouchReturn(null);
					}
					state.proc = 999;
				}
			}
			break;
		}
	}
	/// <summary>
	/// ルーム閉じる_終了
	/// </summary>
	private void StateCloseRoom_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// メイン_開始
	/// </summary>
	protected override void StateMain_Begin(sysStateMachine state)
	{
	}
	/// <summary>
	/// メイン_メイン
	/// </summary>
	protected override void StateMain_Main(sysStateMachine state)
	{
	}
	#endregion

	/// <summary>
	/// フォトンエラー時のコールバック
	/// </summary>
	void OnPhotonErrorCallback()
	{
		// ホストはホームに帰す
		if( m_Mode == ViewMode.HOST )
		{
			OnTouchReturn(null);
		}
		// ゲストはロビーへ戻す
		else if( m_Mode == ViewMode.GUEST )
		{
			// A guest inside a room goes through closeRoom, which ends in disconnect. From any
			// other state it disconnects directly.
			string name = m_State.GetCurrentStateName();
			if( name == "openRoom" || name == "mainRoom" )
			{
				m_State.RequestState("closeRoom");
			}
			else
			{
				m_State.RequestState("disconnect");
			}
		}

		// ルーム情報リセット
		if( m_UI != null && m_UI.Room != null )
		{
			// Zeroing the stored user ids makes the next RoomRefresh redraw every slot.
			m_UI.Room.Reset();
		}
	}

	//--------------------------------------------------------
	// コールバック
	//--------------------------------------------------------
	/// <summary>
	/// 戻る処理
	/// </summary>
	protected override bool OnTouchReturn(sysEventController.Message msg)
	{
		// Marks the exit as cancelled, so Release leaves the room, then rolls the controller back
		// to 'deckSelect'. Every handler here returns false.
		IsCancel = true;
		viewController.Rollback("deckSelect");
		appSoundManager.instance.PlaySE("btnBack", 1f);
		return false;
	}

	/// <summary>
	/// 更新
	/// </summary>
	private bool OnRetry(sysEventController.Message msg)
	{
		// Acts only while the lobby is idle. It reloads the room list and disables the retry
		// button until the 5 s cooldown passes.
		if( m_State.GetCurrentStateName() == "mainLobby" )
		{
			m_State.RequestState("openLobby");
			if( m_BtnRetry != null )
			{
				m_BtnRetry.isEnabled = false;
				m_RetryElapsedTime = 0f;
			}

			appSoundManager.instance.PlaySE("btnNext", 1f);
		}
		return false;
	}

	/// <summary>
	/// ルーム
	/// </summary>
	private bool OnRoom(sysEventController.Message msg)
	{
		sysValue value;
		if( msg.valueList.TryGetField("index", out value) )
		{
			int index = value.v_int;

			UILobbyPlayerInfo info = m_UI.Lobby.GetPlayerInfo(index);
			if( info == null ) return false;

			// <ホストURL>@<ルームID>という形で渡している
			string[] values = info.Key.Split('@');
			// A key without exactly one '@' is rejected. For example, a slot never filled keeps an
			// empty key, which splits into one part.
			if( values.Length != 2 )
			{
				appDebugMenu.LogWarning("room info list not key > " + info.Key);
				return false;
			}

			m_MasterServer	= values[0];
			m_RoomName		= values[1];

			NGUILoading.Create("loading", false);

			// closeLobby leads on to connect, which uses the two parts just stored.
			state.RequestState("closeLobby");
			
			// Clearing the cancel flag means a later Release will not leave the room or destroy
			// the manager unless the flag is set again.
			m_IsCanceled = false;
			appSoundManager.instance.PlaySE("btnNext", 1f);
		}

		return false;
	}

	/// <summary>
	/// 状態を表示する（ロビーのみ）
	/// </summary>
	private bool OnShowStatusInLobby(sysEventController.Message msg)
	{
		sysValue value;
		if( !msg.valueList.TryGetField("index", out value) ) return false;
		int index = value.v_int;

		// Opens the status view for the slot host's leader, using the level, luck and extension
		// values LobbyRefresh stored in the slot.
		UILobbyPlayerInfo info = m_UI.Lobby.GetPlayerInfo(index);
		if( info == null ) return false;

		// クリックしたらステータスを表示する
		appHomeUnitStatusView view = new appHomeUnitStatusView( "unitStatus", info.GetCharParamId(), appHomeUnitStatusView.ViewMode.PARAM );
		if( view != null )
		{
			// パラメータはセット
			float exHp = info.GetExHp();
			float exAtk = info.GetExAttack();
			float exSpd = info.GetExSpeed();
			view.SetLevel(info.GetLevel());
			view.SetLuck(info.GetLeaderLuck(), info.GetLeaderBonusLuck(), info.GetLeaderExtLuck());
			view.SetExtParams(exHp, exAtk, exSpd);

			viewController.Push( view.GetId(), view );
		}

		return false;
	}

	/// <summary>
	/// 状態を表示する（ルームのみ）
	/// </summary>
	private bool OnShowStatusInRoom(sysEventController.Message msg)
	{
		sysValue value;
		if( !msg.valueList.TryGetField("index", out value) ) return false;
		int index = value.v_int;
		
		// Uses the luck split made by UIRoomPlayerInfo.SetLuck, so the view receives base luck and
		// bonus separately.
		UIRoomPlayerInfo info = m_UI.Room.GetPlayer(index);
		if( info == null ) return false;

		// クリックしたらステータスを表示する
		appHomeUnitStatusView view = new appHomeUnitStatusView( "unitStatus", info.GetCharParamId(), appHomeUnitStatusView.ViewMode.PARAM );
		if( view != null )
		{
			// パラメータはセット
			float exHp = info.GetExHp();
			float exAtk = info.GetExAttack();
			float exSpd = info.GetExSpeed();
			view.SetLevel(info.GetLevel());
			view.SetLuck(info.GetLuck(), info.GetBonusLuck(), info.GetExtLuck());
			view.SetExtParams(exHp, exAtk, exSpd);

			viewController.Push( view.GetId(), view );
		}

		return false;
	}

	/// <summary>
	/// ルームから戻る
	/// </summary>
	private bool OnReturnFromRoom(sysEventController.Message msg)
	{
		// closeRoom plays the panel animation, then disconnects a guest or sends a host back.
		// Resetting the ids forces a full redraw on the next entry.
		state.RequestState("closeRoom");

		appSoundManager.instance.PlaySE("btnBack", 1f);

		// 解放する
		if( m_UI != null && m_UI.Room != null )
		{
			m_UI.Room.Reset();
		}
		return false;
	}
	/// <summary>
	/// ゲーム開始
	/// </summary>
	private bool OnToGame(sysEventController.Message msg)
	{
		// Ignored when Photon is not connected or there is no room.
		if( !appPhotonManager.IsConnected() ) return false;

		Room room = appPhotonManager.instance.GetRoom();
		if( room == null ) return false;

		// ホストかつ二人以下だったらメッセージ表示
		if( m_Mode == ViewMode.HOST
		&&	room.PlayerCount <= 2
		){
			// A host with two or fewer players gets a yes/no prompt, and only 'yes' starts the
			// game. The id 'checkStart' is what JOINED_GAME_WAIT looks for to close this prompt
			// after a roster change.
			appCommonWindowView view = new appCommonWindowView("checkStart", appCommonWindowView.WindowType.DOUBLE, false);
			if( view != null )
			{
				appMessageParam.MessageSet message = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Quest", "Multi");
				if( message != null )
				{
					view.SetTitle(message.GetString("startConfirmTitle"));
					view.SetMessage(message.GetString("startConfirmMsg"));
				}

				string yes	= appLocalMessageParam.GetString( appLocalMessageParam.Category.COMMON, "System", "base", "yes" );
				string no	= appLocalMessageParam.GetString( appLocalMessageParam.Category.COMMON, "System", "base", "no" );
				view.SetButtonLabel( yes, (int)appCommonWindowView.Button.LEFT  );
				view.SetButtonLabel( no,  (int)appCommonWindowView.Button.RIGHT );
				view.SetOnDoubleLeft(delegate()
				{
					StartGame(room);
					appSoundManager.instance.PlaySE("btnNext", 1f);
				});
				viewController.Push( view.GetId(), view );
				appSoundManager.instance.PlaySE("btnNext", 1f);
			}
		}
		else
		{
			StartGame(room);
			appSoundManager.instance.PlaySE("btnNext", 1f);
		}

		return false;
	}

	private void StartGame(Room room)
	{
		// Clearing the cancel flag first means leaving this view keeps the Photon session.
		m_IsCanceled = false;

		Player player = appPhotonManager.instance.GetPlayer();
		if( player != null )
		{
			appPhotonUtil.SetState(player, appTeamPlayer.State.TOGAME);
		}

		// The master client closes and hides the room and sets the room state to TOGAME. Guests
		// poll for that state in PhaseJoinedGameWait.
		if( appPhotonManager.instance.IsMasterClient() )
		{
			room.IsOpen = false;
			room.IsVisible = false;
			appPhotonUtil.SetState(room, appTeamManager.MasterState.TOGAME);
		}

		// 保存
		{
			// The room's quest becomes the shared 'quest' value, and 'map' is cleared.
			appCommon.instance.valueList.SetField("quest",	appPhotonUtil.GetQuestName(room));
			appCommon.instance.valueList.SetField("map",	string.Empty);
		}

		// バディ更新
		appHomeQuestFriendSelectView.UpdateBuddyDispCount();

		// The game scene is pushed before the 'multi_start' window is filled with quest and map
		// names.
		sysSceneManager.instance.current.PushScene("game");
		
		string questName = string.Empty;
		string mapName = string.Empty;
		appStageParam.Data stageParam = appStageParam.GetDataFromQuestId(appPhotonUtil.GetQuestName(room));
		if( stageParam != null )
		{
			questName = stageParam.GetName();
		}
		appStageParam.QuestData questData = appStageParam.GetQuestData(appPhotonUtil.GetQuestName(room));
		if( questData != null )
		{
			mapName = questData.GetName();
		}

		// Labels missing from the window are skipped. Names stay empty when no stage or quest data
		// matches.
		var window = NGUILoading.Create("multi_start", true);
		if (window != null) {
			var labelQuestName = window.valueList.GetFieldUILabel("questName");
			if (null != labelQuestName) {
				labelQuestName.text = questName;
			}
			var labelMapName = window.valueList.GetFieldUILabel("mapName");
			if (null != labelMapName) {
				labelMapName.text = mapName;
			}
		}

		// Parks the room state so no joining phase runs again.
		SetPhase(Phase.GAME_START_WAIT);
	}

	//--------------------------------------------------------
	// 
	//--------------------------------------------------------
	/// <summary>
	/// 更新が必要かどうか
	/// </summary>
	private bool IsNeedRefresh()
	{
		// ルーム取得
		appTeam.Desc teamDesc = null;
		{
			// With no room or no team description there is nothing to redraw.
			Room room = appPhotonManager.instance.GetRoom();
			if( room == null )
			{
				return false;
			}
			teamDesc = appPhotonUtil.GetTeamDesc(room);
			if( teamDesc == null )
			{
				return false;
			}
		}

		// Uses the team description's GetHashCode. RoomRefresh stores 0 before redrawing, so a
		// refresh that returns early leaves 0, and a later non-zero hash triggers another.
		return m_RoomHash != teamDesc.GetHashCode();
	}

	/// <summary>
	/// ロビー更新
	/// </summary>
	private void LobbyRefresh()
	{
		// Nothing is drawn until a room-list request exists.
		if( m_MatchingList == null )
		{
			return;
		}

		int playerMax = m_UI.Lobby.GetPlayerMax();
		int playerIndex = 0;

		appNetElm_MatchingLists.Response matchingList = m_MatchingList.GetResponse<appNetElm_MatchingLists.Response>();
		if( matchingList != null )
		{
			if( matchingList.matching_hosts != null )
			{
				for( int i = 0; i < matchingList.matching_hosts.Length; ++i )
				{
					appNetworkElement.DataMachingObject matching = matchingList.matching_hosts[i];
					// Entries with an invalid server quest id or leader character id are skipped
					// and take no slot.
					if( !appNetworkUtil.IsValidServerId(matching.quest_id) ) continue;
					if( !appNetworkUtil.IsValidServerId(matching.user_char.char_id) ) continue;

					// Each accepted entry takes the next slot. The loop stops once all slots are
					// used, so extra entries are not shown.
					UILobbyPlayerInfo info = m_UI.Lobby.GetPlayerInfo(playerIndex);
					if( info != null )
					{
						appNetworkElement.DataFriend friend;
						// Friend data is looked up by the host's user id to decide whether the
						// buddy gauge shows.
						bool isFriend = appPlayerPrefs.TryGetFriendData(matching.host_user.id, out friend);

						// プレイヤー情報
						info.Activate();
						info.SetName(matching.host_user.name);
						appNetworkElement.DataChara data = matching.user_char;
						info.SetId(data.char_id);
						info.SetExHp(data.realExtHp);
						info.SetExAttack(data.realExtAtk);
						info.SetExSpeed(data.realExtSpd);
						info.SetLevel((int)data.level);
						info.SetLeaderLuck(data.luck, data.bonus_luck, data.extend_luck);
						appNetworkElement.DataTeamLuck data_luck = matching.team_luck;
						info.SetTeamLuck(data_luck.luck, data_luck.bonus_luck, data_luck.extend_luck);
						
						// バディ状態
						if( isFriend )
						{
							bool isRankMax = friend.buddy_point_locked;
							int point = friend.buddy_point;

							// The buddy gauge fill is 1 when the points are locked, otherwise
							// points divided by the 'kizuna_max' constant. For example, 30 of 120
							// gives 0.25, and zero or negative points give 0.
							float rate = 0f;
							if( isRankMax )
							{
								rate = 1f;
							}
							else
							{
								rate = (point > 0)? point / (float)appCommonParam.GetConstInt(appCommonParam.Category.SYSTEM, "kizuna_max") : 0f;
							}

							info.SetLigature(true, rate, isRankMax);
						}
						else
						{
							info.SetLigature( false, 0f, false );
						}

						// Host name and room id are joined with '@'; OnRoom splits them back
						// apart.
						info.Key = matching.host_name + "@" + matching.room_id;

						// クエスト名
						string questId = matching.quest_id.ToString();
						// Quest and stage names are set only when quest data exists, so a slot can
						// keep names from an earlier refresh.
						appStageParam.QuestData quest_data = appStageParam.GetQuestData( questId );
						if( quest_data != null )
						{
							appStageParam.Data data2 = appStageParam.GetDataFromQuestId( questId );
							if( data2 != null )
							{
								info.SetStageName(data2.GetName());
							}
							info.SetQuestName( quest_data.GetName() );
						}
					}
					
					playerIndex ++;
					if( playerIndex >= playerMax ) break;
				}
			}
		}

		// 空白情報で埋める
		for( int i = playerIndex; i < playerMax; ++i )
		{
			// Slots past the last filled one are hidden.
			UILobbyPlayerInfo info = m_UI.Lobby.GetPlayerInfo(i);
			if( info != null )
			{
				info.Deactivate();
			}
		}

		// ないアナウンスはアニメを再生する
		if( playerIndex <= 0 )
		{
			// The no-rooms announcement plays once when the list becomes empty. When rooms
			// reappear, its tweens are reset and disabled and the dismissal group plays.
			if( !m_PrevNoneFlag && m_OpenCloseLobby != null )
			{
				NGUITweenList.Group group = m_OpenCloseLobby.TweenList.GetGroup( NONE_ANIM_OPEN );
				if( group != null )
				{
					group.Play(true);
				}

				m_PrevNoneFlag = true;
			}
		}
		// ある場合アニメを停止して終了アニメを再生
		else
		{
			if( m_PrevNoneFlag && m_OpenCloseLobby != null)
			{
				NGUITweenList.Group group = m_OpenCloseLobby.TweenList.GetGroup( NONE_ANIM_OPEN );
				if( group != null )
				{
					foreach( UITweener tweener in group.tweens )
					{
						tweener.ResetToBeginning();
						tweener.enabled = false;
					}
				}

				group = m_OpenCloseLobby.TweenList.GetGroup( NONE_ANIM_CLOSE );
				if( group != null )
				{
					group.Play(true);
				}
				m_PrevNoneFlag = false;
			}
		}
	}

	/// <summary>
	/// ルーム更新
	/// </summary>
	private void RoomRefresh()
	{
		// Zeroed first, so an early return leaves a hash that IsNeedRefresh will not match.
		m_RoomHash = 0;

		// ルームイン
		Room room = appPhotonManager.instance.GetRoom();
		appTeam.Desc desc = (room != null)? appPhotonUtil.GetTeamDesc(room) : null;
		if( desc == null ) return;

		// The caption shows the quest name when quest data exists.
		appStageParam.QuestData data = appStageParam.GetQuestData( appPhotonUtil.GetQuestName(room) );
		if( data != null )
		{
			m_UI.Room.SetCaption( data.GetName() );
		}

		// index counts displayed slots. A team whose first member is missing, has no leader, or
		// has an invalid leader id is skipped without using a slot.
		int index = 0;
		int maxPlayers = desc.list.Count;
		for( int i = 0;i < maxPlayers;++i )
		{
			appTeam.Desc.Param param = desc.list[i];
			if( param == null ) continue;
			if( param.members.Count <= 0 ) continue;

			// Only each team's first member is shown.
			Player member = room.GetPlayer(param.members[0].id);
			if( member == null ) continue;

			appTeamPlayer.Desc teamDesc = appPhotonUtil.GetTroops(member);
			appTeamPlayer.Desc.Param teamParam = (teamDesc != null)? teamDesc.GetLeader() : null;
			if( teamParam == null ) continue;

			int charParamId;
			// A leader id that parses but is not a valid server id is hidden. An id that does not
			// parse falls through with charParamId 0.
			if( int.TryParse(teamParam.id, out charParamId) && !appNetworkUtil.IsValidServerId(charParamId) )
			{
				// キャラ表示しないため出さない
				continue;
			}

			// Slots are filled in team order. A slot that already holds this member's user id is
			// counted but not rewritten, so only changed slots are redrawn.
			UIRoomPlayerInfo info = m_UI.Room.GetPlayer(index);
			if( info == null ) continue;

			// リーダー反映
			if( appPhotonUtil.GetUserId(member) == info.UserId )
			{
				index ++;
				continue;
			}

			info.UserId = appPhotonUtil.GetUserId(member);

			appNetworkElement.DataFriend friend;
			bool isFriend = appPlayerPrefs.TryGetFriendData(appPhotonUtil.GetUserId(member), out friend);

			// プレイヤー情報
			info.SetName(member.NickName);
			info.SetSubName(string.Empty);
			info.SetLife((int)appPhotonUtil.GetLifeMax(member));
			info.SetSpeed(( int )appPhotonUtil.GetSpeed(member));
			info.SetExHp(appPhotonUtil.GetLeaderExHP(member));
			info.SetExAttack(appPhotonUtil.GetLeaderExAtk(member));
			info.SetExSpeed(appPhotonUtil.GetLeaderExSpd(member));

			// バディ状態
			if( isFriend )
			{
				bool isRankMax = friend.buddy_point_locked;
				int point = friend.buddy_point;

				float rate = 0f;
				if( isRankMax )
				{
					rate = 1f;
				}
				else
				{
					rate = (point > 0)? point / (float)appCommonParam.GetConstInt(appCommonParam.Category.SYSTEM, "kizuna_max") : 0f;
				}

				info.SetLigature(true, rate, isRankMax);
			}
			else
			{
				info.SetLigature( false, 0f, false );
			}

			// id
			info.SetCharParamId(charParamId);
			info.SetLevel(teamParam.lv);
			// The leader's id is passed so SetLuck can split off the rarity bonus.
			info.SetLuck(teamParam.luck, teamParam.extendLuck, teamParam.id);

			// チームラック
			appTeamPlayer.Desc.Param team_luck = GetTeamLuckUnit(teamDesc);
			// The team luck unit is the luckiest own member of the member's troop. With none, the
			// row is cleared.
			if( team_luck != null )
			{
				info.SetTeamLuck(team_luck.luck, team_luck.extendLuck, team_luck.id);
			}
			else
			{
				info.SetTeamLuck(0, 0, string.Empty);
			}

			// Attribute index 0 is skipped. Positive attacks fill slots in attribute order, and
			// the remaining slots up to four are cleared; for example, two attributes fill slots 0
			// and 1, and slots 2 and 3 get NONE with '0'.
			int attackCount = 0; 
			for(int j = 0;j < ( int )appCommonParam.AttrType.MAX;++j)
			{
				if( 0 < j && j < (int)appCommonParam.AttrType.MAX )
				{
					int attack = (int)appPhotonUtil.GetAtkMax(member, (appCommonParam.AttrType)j);
					if( attack > 0 )
					{
						info.SetAttribute(attackCount, (appCommonParam.AttrType)j, attack.ToString());
						attackCount ++;
					}
				}
			}
			// Clears the leftover attribute slots up to four.
			for(;attackCount < 4;attackCount ++)
			{
				info.SetAttribute(attackCount, appCommonParam.AttrType.NONE, "0");
			}

			// アニメ
			NGUITweenList.Group group = m_OpenCloseRoom.TweenList.GetGroup( (int)appUiOpenCloseController.Type.LIGHT );
			if( group != null )
			{
				group.Play(true);
			}

			index ++;
		}
		// Slots from index onward become empty waiting placeholders.
		m_UI.Room.SetPlayersNum(index);

		// パーティ分のプレイヤーが入ってなかったらボタンダメ押し
		if( m_BtnContainerRoom != null )
		{
			UIButton btnStart = m_BtnContainerRoom.GetSearchButton("Btn_Start");
			if( btnStart != null )
			{
				// The start button is enabled only with at least two displayed players.
				btnStart.isEnabled = index > 1;
			}
		}

		// ハッシュ取って終わり
		m_RoomHash = desc.GetHashCode();
		// The hash of the drawn description is stored; the flag lets JOINED_GAME_WAIT close an
		// open start prompt.
		m_IsCloseForce = true;
	}

	/// <summary>
	/// ルームが有効かどうか
	/// </summary>
	appPhotonErrorView.ErrorCode IsValidRoom(RoomInfo roomInfo)
	{
		// Checks run in order: missing room, version property mismatch, closed or hidden room,
		// full room. The first failing check decides the code.
		if( roomInfo == null )
		{
			return appPhotonErrorView.ErrorCode.FAILED_ROOM_CLOSE;
		}

		string version = appPhotonUtil.GetVersion(roomInfo);
		// The room's version property must equal this fixed string exactly.
		if( version != "1.4.0.3" )
		{
			return appPhotonErrorView.ErrorCode.FAILED_VERSION;
		}

		// 開いてなかったら撥ねる
		if( roomInfo.IsOpen == false || roomInfo.IsVisible == false )
		{
			return appPhotonErrorView.ErrorCode.FAILED_ROOM_CLOSE;
		}

		// 満員だったら撥ねる
		if( roomInfo.PlayerCount >= appCommonParam.PLAYER_MAX )
		{
			return appPhotonErrorView.ErrorCode.FAILED_ROOM_CLOSE;
		}

		return appPhotonErrorView.ErrorCode.NONE;
	}
	/// <summary>
	/// マッチング情報の取得
	/// </summary>
	appNetworkElement.DataMachingObject GetMatchingObject(RoomInfo roomInfo)
	{
		// Finds the lobby entry whose room_id equals the room's name. Returns the type's default
		// when there is no list, no entries or no match.
		if( m_MatchingList == null )
		{
			return default(appNetworkElement.DataMachingObject);
		}

		appNetElm_MatchingLists.Response matchingList = m_MatchingList.GetResponse<appNetElm_MatchingLists.Response>();
		if( matchingList == null || matchingList.matching_hosts == null )
		{
			return default(appNetworkElement.DataMachingObject);
		}

		string name = roomInfo.Name;
		for( int i = 0; i < matchingList.matching_hosts.Length; ++ i )
		{
			if( matchingList.matching_hosts[i].room_id == name )
			{
				return matchingList.matching_hosts[i];
			}
		}

		return default(appNetworkElement.DataMachingObject);
	}

	/// <summary>
	/// チーム値を一位を返す
	/// </summary>
	private appTeamPlayer.Desc.Param GetTeamLuckUnit(appTeamPlayer.Desc desc)
	{
		// Uses the same order as PhaseApiRegister: valid own members by luck plus extendLuck,
		// highest first. Returns null when no member qualifies.
		if( desc == null ) return null;

		List<appTeamPlayer.Desc.Param> applyList = new List<appTeamPlayer.Desc.Param>();
		int count = desc.GetValidMemberCount();
		for (int param_index = 0; param_index < count; param_index++)
		{
			appTeamPlayer.Desc.Param param = desc.GetParam(param_index);
			if(param == null || !param.isValid || param.isFriend)
			{
				continue;
			}
			applyList.Add(param);
		}
		if( applyList.Count <= 0 ) return null;

		Comparison<appTeamPlayer.Desc.Param> comp = delegate(appTeamPlayer.Desc.Param a, appTeamPlayer.Desc.Param b)
		{
			int bonus_a = (a.luck + a.extendLuck);
			int bonus_b = (b.luck + b.extendLuck);
			return bonus_b.CompareTo(bonus_a);
		};
		applyList.Sort(comp);
		return applyList[0];
	}

	#region クラス
	/// <summary>
	/// ＵＩ
	/// </summary>
	private class UIQuestMulti
	{
		/// <summary>
		/// Owns the lobby and room wrappers. Update, IsIconSetuped and Release pass through to
		/// both.
		/// </summary>
		public UIQuestMulti(GameObject lobbyRoot, GameObject roomRoot)
		{
			m_Lobby = new UILobby(lobbyRoot);
			m_Room = new UIRoom(roomRoot);
		}

		public UILobby Lobby
		{
		    get{ return m_Lobby; }
		}
		public UIRoom Room
		{
			get{ return m_Room; }
		}

		public void Update()
		{
			if( m_Room != null )
			{
				m_Room.Update();
			}
			if( m_Lobby != null )
			{
				m_Lobby.Update();
			}
		}
		/// <summary>
		/// True only when both wrappers report every icon ready. A released wrapper counts as
		/// ready.
		/// </summary>
		public bool IsIconSetuped()
		{
			if( m_Room != null )
			{
				if( m_Room.IsIconSetuped() == false ) return false;
			}
			if( m_Lobby != null )
			{
				if( m_Lobby.IsIconSetuped() == false ) return false;
			}
			return true;
		}

		public void Release()
		{
			if( m_Room != null )
			{
				m_Room.Release();
				m_Room = null;
			}
			if( m_Lobby != null )
			{
				m_Lobby.Release();
				m_Lobby = null;
			}
		}

		private UILobby	m_Lobby;
		private UIRoom	m_Room;
	}

	/// <summary>
	/// ロビー
	/// </summary>
	private class UILobby
	{
		/// <summary>
		/// Wraps the lobby root and its password labels.
		/// </summary>
		public UILobby(GameObject root)
		{
			m_Root = root;
			m_PasswordTitle = NGUIUtil.FindChildComponentAll<UILabel>(root, "PasswordLabel", true);
			m_Password		= NGUIUtil.FindChildComponentAll<UILabel>(root, "PasswordFrameLabel", true);
			List<UILobbyPlayerInfo> list = new List<UILobbyPlayerInfo>();
			int i = 1;
			// Collects Room01, Room02 and so on until a name is missing, so the slot count follows
			// the prefab. GetPlayerMax returns that count.
			GameObject info = NGUIUtil.FindChildAll(root, "Room" + i.ToString("00"), true);
			while( info != null )
			{
				list.Add( new UILobbyPlayerInfo( info ) );
				info = NGUIUtil.FindChildAll(root, "Room" + (++i).ToString("00"), true);
			}
			m_PlayerInfos = list.ToArray();
		}

		public void Update()
		{
			if( m_PlayerInfos != null
			&&	m_PlayerInfos.Length > 0
			){
				foreach( UILobbyPlayerInfo info in m_PlayerInfos )
				{
					info.Update();
				}
			}
		}
		public bool IsIconSetuped()
		{
			if( m_PlayerInfos != null
			&&	m_PlayerInfos.Length > 0
			){
				foreach( UILobbyPlayerInfo info in m_PlayerInfos )
				{
					if( info.IsIconSetuped() == false ) return false;
				}
			}
			return true;
		}

		public void Release()
		{
			if( m_PlayerInfos != null
			&&	m_PlayerInfos.Length > 0
			){
				foreach( UILobbyPlayerInfo info in m_PlayerInfos )
				{
					info.Release();
				}
				m_PlayerInfos = null;
			}
		}

		public void Activate()
		{
			if( m_Root != null )
			{
				m_Root.SetActive(true);
			}
		}
		public void Deactivate()
		{
			if( m_Root != null )
			{
				m_Root.SetActive(false);
			}
		}

		// パス表示
		public void SetPassword(bool enable, int pass)
		{
			// The password row is the title label's parent, and it is toggled only when its state
			// differs.
			if( m_PasswordTitle != null && m_PasswordTitle.transform.parent != null )
			{
				GameObject obj = m_PasswordTitle.transform.parent.gameObject;
				if( obj.activeSelf != enable )
				{
					obj.SetActive(enable);
				}
			}
			if( m_Password != null )
			{
				string passStr = string.Empty;
				// A negative code shows an empty label; any other code is padded to three digits.
				if( pass >= 0 )
				{
					passStr = pass.ToString("000");
				}
				m_Password.text = passStr;
			}
		}

		// 表示することができる分表示する
		public void SetPlayersNum(int num)
		{
			// Slots below num are shown and the rest are hidden; num 0 hides every slot.
			for(int i = 0;i < m_PlayerInfos.Length;i ++)
			{
				if( i < num )
				{
					m_PlayerInfos[i].Activate();
				}
				else
				{
					m_PlayerInfos[i].Deactivate();
				}
			}
		}

		// インデックスからプレイヤー情報を取得
		public UILobbyPlayerInfo GetPlayerInfo(int index)
		{
			// Returns null for an index out of range, which callers treat as no slot.
			if( index >= 0 && index < m_PlayerInfos.Length )
			{
				return m_PlayerInfos[index];
			}
			return null;
		}
		// アクティブになっているプレイヤーの数
		public int GetPlayersNum()
		{
			// Counts slots whose root is active.
			int count = 0;
			foreach( UILobbyPlayerInfo param in m_PlayerInfos)
			{
				if( param.IsActive ) count ++;
			}
			return count;
		}
		// インデックスからプレイヤー情報を取得
		public int GetPlayerMax()
		{
			return m_PlayerInfos.Length;
		}

		// 参加プレイヤー情報
		private GameObject			m_Root;
		
		// パスワード
		private UILabel				m_PasswordTitle;
		private UILabel				m_Password;
		
		private UILobbyPlayerInfo[]	m_PlayerInfos;
	}

	/// <summary>
	/// ロビー参加プレイヤー情報
	/// </summary>
	private class UILobbyPlayerInfo
	{
		public UILobbyPlayerInfo(GameObject root)
		{
			// Finds the slot's icon, luck, name, quest, stage and buddy widgets. With a null root
			// every widget stays null and the widget setters do nothing.
			if( root != null)
			{
				// root = Gemeobject
				m_Root = root;

				// CharacterIcon
				m_DataIcon		= new appUICharaDataIcon(NGUIUtil.FindChildAll(root, "CharaButton", true), appUICharaDataIcon.IconType.LIST);
				
				// チームラック
				m_TeamLuckIcon	= new appUILuckIcon(NGUIUtil.FindChildAll(root, "ValueRoot", true), false);

				// 名前
				m_Name			= NGUIUtil.FindChildComponentAll<UILabel>(root, "PlayerName", true);

				// クエスト名
				m_Quest			= NGUIUtil.FindChildComponentAll<UILabel>(root, "QuestName", true);

				// ステージ名
				m_Stage			= NGUIUtil.FindChildComponentAll<UILabel>(root, "StageName", true);

				// バディ情報
				m_LigatureSpr	= NGUIUtil.FindChildComponentAll<UISprite>(root, "LigatureSpr", true);
				m_LigatureRoot	= NGUIUtil.FindChildAll(root, "Ligature", true);
				m_LigatureComp	= NGUIUtil.FindChildAll(root, "SpriteAchievement", true);

				// Icon設定
				if( m_DataIcon != null )
				{
					appUICharaIcon icon = m_DataIcon.charaIcon;
					if (icon != null) {
						// Maps the icon's parts to these child names, with no empty-state object
						// for lobby slots.
						icon.SetIconObjects(
											"Chara",			"BG", 
											"Attribute",		"Weapon", 
											"LightBG",			"Frame",
											"FrameRainbow",     string.Empty
											);
					}
					m_DataIcon.SetLevelLabel("LvLabel");

					m_DataIcon.SetLvMaxObject("Max");
					m_DataIcon.SetLvMaxWithTas("MaxRainbow");					
				}
				if( m_TeamLuckIcon != null )
				{
					m_TeamLuckIcon.SetBack("LuckSprite");
					m_TeamLuckIcon.SetBackMax("LuckMaxSprite");
					m_TeamLuckIcon.SetLuckLabel("LuckLabel");
					m_TeamLuckIcon.SetLuckMax("LuckMax");
					m_TeamLuckIcon.SetExtLuckLabel("NumberLabel");
				}
			}
		}

		/// <summary>
		/// False when the slot has no root.
		/// </summary>
		public bool IsActive
		{
			get{ return m_Root != null ? m_Root.activeSelf : false; }
		}

		/// <summary>
		/// Empty until LobbyRefresh stores 'host@room'.
		/// </summary>
		public string Key{ get{ return m_Key; } set{ m_Key = value; } }

		public void Update()
		{
			if( m_DataIcon != null )
			{
				m_DataIcon.Update();
			}
		}

		public bool IsIconSetuped()
		{
			if( m_DataIcon != null )
			{
				return m_DataIcon.isIconSetuped;
			}
			return true;
		}

		public void Release()
		{
			if( m_DataIcon != null )
			{
				m_DataIcon.Release();
				m_DataIcon = null;
			}
		}

		public void Activate()
		{
			if( m_Root != null )
			{
				m_Root.SetActive(true);
			}
		}
		public void Deactivate()
		{
			if( m_Root != null )
			{
				m_Root.SetActive(false);
			}
		}

		public void SetId(int id)
		{
			if( m_DataIcon != null )
			{
				m_DataIcon.SetCharaParamId(id, true);
			}
		}
		public void SetName(string name)
		{
			if( m_Name != null )
			{
				m_Name.text = name;
			}
		}
		public void SetLevel(int value)
		{
			if( m_DataIcon != null )
			{
				m_DataIcon.SetLevel(value);
				m_DataIcon.ChangeDispType(appUICharaDataIcon.DispType.LEVEL);
				// Extension values are multiplied by 1000 for the max-level check, so SetExHp,
				// SetExAttack and SetExSpeed must run before SetLevel, as LobbyRefresh does.
				m_DataIcon.CheckAndActivateLvMaxWithTas(m_ExHp * 1000, m_ExAttack * 1000, m_ExSpeed * 1000);
			}
			m_Level = value;
		}
		/// <summary>
		/// リーダーのラック
		/// </summary>
		public void SetLeaderLuck(int luck, int bonus, int ext)
		{
			m_LeaderLuck = luck;
			m_LeaderBonusLuck = bonus;
			m_LeaderExtLuck = ext;
		}
		/// <summary>
		/// パーティのラック
		/// </summary>
		public void SetTeamLuck(int luck, int bonus, int ext)
		{
			if( m_TeamLuckIcon != null )
			{
				m_TeamLuckIcon.SetLuckValue(luck, bonus, ext);
				// The grid under the luck icon is repositioned after the value changes its layout.
				UIGrid grid = m_TeamLuckIcon.Root.GetComponentInChildren<UIGrid>();
				if( grid != null )
				{
					grid.Reposition();
				}
			}
		}
		public void SetLigature(bool isEnable, float rate, bool isComplete)
		{
			if( m_LigatureRoot != null )
			{
				m_LigatureRoot.SetActive(isEnable);
			}
			if( m_LigatureSpr != null )
			{
				m_LigatureSpr.fillAmount = rate;
			}
			if( m_LigatureComp != null )
			{
				m_LigatureComp.SetActive(isComplete);
			}
		}
		public void SetQuestName(string name)
		{
			if( m_Quest != null )
			{
				m_Quest.text = name;
			}
		}
		public void SetStageName(string name)
		{
			if( m_Stage != null )
			{
				m_Stage.text = name;
			}
		}
		public void SetExHp(float ex)
		{
			m_ExHp = ex;
		}
		public void SetExAttack(float ex)
		{
			m_ExAttack = ex;
		}
		public void SetExSpeed(float ex)
		{
			m_ExSpeed = ex;
		}

		public int GetCharParamId()
		{
			return (m_DataIcon != null) ? m_DataIcon.paramId : 0;
		}
		public int GetLevel()
		{
			return m_Level;
		}
		public int GetLeaderLuck(){ return m_LeaderLuck; }
		public int GetLeaderBonusLuck(){ return m_LeaderBonusLuck; }
		public int GetLeaderExtLuck(){ return m_LeaderExtLuck; }
		public float GetExHp()
		{
			return m_ExHp;
		}
		public float GetExAttack()
		{
			return m_ExAttack;
		}
		public float GetExSpeed()
		{
			return m_ExSpeed;
		}

		/// <summary>
		/// Stays empty until LobbyRefresh sets it, and OnRoom rejects an empty key.
		/// </summary>
		private string				m_Key = string.Empty;
		
		private GameObject			m_Root;
		private appUICharaDataIcon	m_DataIcon;
		private appUILuckIcon		m_TeamLuckIcon;
		private UILabel				m_Name;
		private UILabel				m_Quest;
		private UILabel				m_Stage;
		
		private GameObject			m_LigatureRoot;
		private UISprite			m_LigatureSpr;
		private GameObject			m_LigatureComp;
		
		/// <summary>
		/// Level starts at 1 and leader luck at 1 until LobbyRefresh sets them.
		/// </summary>
		private int					m_Level = 1;
		private int m_LeaderLuck = 1;
		private int m_LeaderBonusLuck;
		private int m_LeaderExtLuck;
		private float m_ExHp;
		private float m_ExAttack;
		private float m_ExSpeed;
	}

	/// <summary>
	/// ルーム参加プレイヤー情報クラス
	/// </summary>
	private class UIRoom
	{
		/// <summary>
		/// UIRoom設定
		/// </summary>
		public UIRoom(GameObject root)
		{
			// Wraps the room root, its caption and password labels.
			m_Root = root;
			
			// コメント部分 ラベル取得
			GameObject caption = NGUIUtil.FindChildAll(root, "Caption", true);
			// The caption label is looked up only inside the 'Caption' child.
			m_Caption = (caption != null)? NGUIUtil.FindChildComponentAll<UILabel>(caption, "Label", true) : null;
			
			// パス
			m_PasswordTitle	= NGUIUtil.FindChildComponentAll<UILabel>(root, "PasswordLabel", true);
			m_Password		= NGUIUtil.FindChildComponentAll<UILabel>(root, "PasswordFrameLabel", true);

			// プレーヤー情報取得
			List<UIRoomPlayerInfo> list = new List<UIRoomPlayerInfo>();
			int i = 1;
			
			// Rootの子要素Player01取得
			GameObject info = NGUIUtil.FindChildAll(root, "Player" + i.ToString("00"), true);
			
			// Player各種取得
			while( info != null )
			{
				// Collects Player01, Player02 and so on until a name is missing. The constructor
				// then marks every slot as waiting.
				list.Add( new UIRoomPlayerInfo( info ) );
				info = NGUIUtil.FindChildAll(root, "Player" + (++i).ToString("00"), true);
			}
			m_PlayerInfos = list.ToArray();
			
			// 表示を最初はないことにしておく
			SetPlayersNum(0);
		}

		/// <summary>
		/// 更新
		/// </summary>
		public void Update()
		{
			if( m_PlayerInfos != null
			&&	m_PlayerInfos.Length > 0
			){
				foreach( UIRoomPlayerInfo info in m_PlayerInfos )
				{
					info.Update();
				}
			}
		}
		/// <summary>
		/// アイコンが完了したかどうか
		/// </summary>
		public bool IsIconSetuped()
		{
			if( m_PlayerInfos != null
			&&	m_PlayerInfos.Length > 0
			){
				foreach( UIRoomPlayerInfo info in m_PlayerInfos )
				{
					if( info.IsIconSetuped() == false ) return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 開放
		/// </summary>
		public void Release()
		{
			if( m_PlayerInfos != null
			&&	m_PlayerInfos.Length > 0
			){
				foreach( UIRoomPlayerInfo info in m_PlayerInfos )
				{
					info.Release();
				}
				m_PlayerInfos = null;
			}
		}

		/// <summary>
		/// 表示
		/// </summary>
		public void Activate()
		{
			if( m_Root != null )
			{
				m_Root.SetActive(true);
			}
		}
		/// <summary>
		/// 非表示
		/// </summary>
		public void Deactivate()
		{
			if( m_Root != null )
			{
				m_Root.SetActive(false);
			}
		}

		/// <summary>
		/// キャプション設定
		/// </summary>
		public void SetCaption(string value)
		{
			if( m_Caption != null )
			{
				m_Caption.text = value;
			}
		}
		
		/// <summary>
		/// パスワード設定
		/// </summary>
		public void SetPassword(bool enable, int pass)
		{
			// パス表示
			if( m_PasswordTitle != null && m_PasswordTitle.transform.parent != null )
			{
				GameObject obj = m_PasswordTitle.transform.parent.gameObject;
				if( obj.activeSelf != enable )
				{
					obj.SetActive(enable);
				}
			}
			if( m_Password != null )
			{
				string passStr = string.Empty;
				if( pass >= 0 )
				{
					passStr = pass.ToString("000");
				}
				m_Password.text = passStr;
			}
		}
		
		/// <summary>
		/// プレイヤー編成者数インスペクター表示・非表示設定
		/// </summary>
		public void SetPlayersNum(int num)
		{
			for(int i = 0;i < m_PlayerInfos.Length;i ++)
			{
				if( i < num )
				{
					// Filled slots get their collider back and lose the waiting icon. The others
					// lose the collider, so taps on them are ignored, show the waiting icon and
					// are reset to empty.
					m_PlayerInfos[i].SetEnableCollider(true);
					m_PlayerInfos[i].SetEnableWaitingIcon(false);
					m_PlayerInfos[i].Activate();
				}
				else
				{
					m_PlayerInfos[i].SetEnableCollider(false);
					m_PlayerInfos[i].SetEnableWaitingIcon(true);
					m_PlayerInfos[i].SetEmpty();
				}
			}
		}

		/// <summary>
		/// ユーザーIDリセット
		/// </summary>
		public void Reset()
		{
			// Safe after Release has nulled the array. Zero ids make RoomRefresh redraw every
			// slot.
			for(int i = 0; m_PlayerInfos != null && i < m_PlayerInfos.Length;i ++)
			{
				if( m_PlayerInfos[i] != null )
				{
					m_PlayerInfos[i].UserId = 0;
				}
			}
		}

		/// <summary>
		/// プレイヤー情報取得
		/// </summary>
		public UIRoomPlayerInfo GetPlayer(int index)
		{
			if( index >= 0 && index < m_PlayerInfos.Length )
			{
				return m_PlayerInfos[index];
			}
			return null;
		}
		
		// ★メンバ変数★
		// 利用されるオブジェクト元Root
		private GameObject			m_Root;
		
		// テキスト関係読み込み
		private UILabel				m_Caption;
		private UILabel				m_PasswordTitle;
		private UILabel				m_Password;
		
		// 利用されるプレーヤー情報まとめて格納
		private UIRoomPlayerInfo[]	m_PlayerInfos;
	}

	/// <summary>
	/// ルーム参加プレイヤー情報
	/// </summary>
	private class UIRoomPlayerInfo
	{
		/// <summary>
		/// プレイヤー情報設定
		/// </summary>
		public UIRoomPlayerInfo(GameObject root)
		{
			// Finds the slot's collider, icon, labels, attribute entries, buddy and waiting
			// widgets.
			if( root != null)
			{
				// root = Gemeobject
				m_Root = root;
				// The collider is switched off on empty slots so they ignore taps.
				m_RootCollider	= root.GetComponent<BoxCollider2D>();

				// CharacterIcon
				m_DataIcon		= new appUICharaDataIcon(NGUIUtil.FindChildAll(root, "CharaButton", true), appUICharaDataIcon.IconType.LIST);
				
				// チームラック
				m_TeamLuckIcon	= new appUILuckIcon(NGUIUtil.FindChildAll(root, "ValueRoot", true), false);

				// 名前
				m_Name			= NGUIUtil.FindChildComponentAll<UILabel>(root, "PlayerName", true);
				m_SubName		= NGUIUtil.FindChildComponentAll<UILabel>(root, "PlayerTitle", true);
				
				// HP取得
				m_Life			= NGUIUtil.FindChildComponentAll<UILabel>(root, "LifeLabel", true);

				// スピード
				m_Speed			= NGUIUtil.FindChildComponentAll<UILabel>(root, "SpeedLabel", true);

				// 属性表示
				List<UIAttribute> list = new List<UIAttribute>();
				int i = 1;
				// Collects Attribute01, Attribute02 and so on until a name is missing.
				GameObject info = NGUIUtil.FindChildAll(root, "Attribute" + i.ToString("00"), true);
				while( info != null )
				{
					list.Add( new UIAttribute( info ) );
					info = NGUIUtil.FindChildAll(root, "Attribute" + (++i).ToString("00"), true);
				}
				m_Attributes = list.ToArray();

				// バディ情報
				m_LigatureRoot	= NGUIUtil.FindChildAll(root, "LigatureRoot", true);
				m_Ligature		= NGUIUtil.FindChildComponentAll<UISprite>(root, "Ligature", true);
				m_LigatureComp	= NGUIUtil.FindChildAll(root, "SpriteAchievement", true);

				// ウェイティング
				m_WaitingIcon	= NGUIUtil.FindChildAll(root, "SpriteWaiting", true);

				// Icon設定
				if( m_DataIcon != null )
				{
					appUICharaIcon icon = m_DataIcon.charaIcon;
					if (icon != null) {
						icon.SetIconObjects(
							"Chara",			"BG", 
							"Attribute",		"Weapon", 
							"LightBG",			"Frame",
							"FrameRainbow",     "Empty"
							);
					}
				}
				if( m_DataIcon != null )
				{
					m_DataIcon.SetLevelLabel("LvLabel");
					m_DataIcon.SetLvMaxObject("Max");
					
					m_DataIcon.SetLvMaxWithTas("MaxRainbow");					
				}
				if( m_TeamLuckIcon != null )
				{
					m_TeamLuckIcon.SetBack("LuckSprite");
					m_TeamLuckIcon.SetBackMax("LuckMaxSprite");
					m_TeamLuckIcon.SetLuckLabel("LuckLabel");
					m_TeamLuckIcon.SetLuckMax("LuckMax");
					m_TeamLuckIcon.SetExtLuckLabel("NumberLabel");
				}
			}
		}
		
		/// <summary>
		/// 0 means the slot holds no player; RoomRefresh compares this id to skip redrawing.
		/// </summary>
		public long UserId
		{
			get{ return m_UserId; }
			set{ m_UserId = value; }
		}
		
		// セットを空にする
		public void SetEmpty()
		{
			// Shows the slot as waiting: zero id, empty icon, the 'playerWaiting' text, zero
			// stats, cleared luck and buddy gauge, and the first four attribute slots cleared.
			if( m_Root != null )
			{
				Activate();
				m_UserId = 0;
				
				if( m_DataIcon != null )
				{
					m_DataIcon.SetEmpty();
				}
				string waiting = string.Empty;
				appMessageParam.MessageSet message = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Quest", "Multi" );
				if( message != null )
				{
					waiting = message.GetString("playerWaiting");
				}
				SetName(waiting);
				SetSubName(string.Empty);
				SetLife(0);
				SetSpeed(0);
				SetLuck(0, 0, string.Empty);
				SetTeamLuck(0, 0, string.Empty);
				SetLigature(false, 0f, false);
				for(int i = 0; i < 4; i++)
				{
					SetAttribute(i, appCommonParam.AttrType.NONE, "0");
				}
				// Slot 0 is cleared again with an empty value instead of '0'.
				SetAttribute(0, appCommonParam.AttrType.NONE, string.Empty);
				SetExHp(0f);
				SetExAttack(0f);
				SetExSpeed(0f);
			}
		}
		
		public void Update()
		{
			if( m_DataIcon != null )
			{
				m_DataIcon.Update();
			}
		}

		public bool IsIconSetuped()
		{
			if( m_DataIcon != null )
			{
				return m_DataIcon.isIconSetuped;
			}
			return true;
		}

		public void Release()
		{
			if( m_DataIcon != null )
			{
				m_DataIcon.Release();
				m_DataIcon = null;
			}
		}

		public void Activate()
		{
			if( m_Root != null )
			{
				m_Root.SetActive(true);
			}
		}
		public void Deactivate()
		{
			if( m_Root != null )
			{
				m_Root.SetActive(false);
			}
		}

		public void SetEnableCollider(bool isEnable)
		{
			if( m_RootCollider != null && m_RootCollider.enabled != isEnable )
			{
				m_RootCollider.enabled = isEnable;
			}
		}
		public void SetCharParamId(int id)
		{
			if( m_DataIcon != null )
			{
				m_DataIcon.SetCharaParamId(id, true);
			}
		}
		public void SetLevel(int value)
		{
			if( m_DataIcon != null )
			{
				m_DataIcon.SetLevel(value);
				m_DataIcon.ChangeDispType(appUICharaDataIcon.DispType.LEVEL);
				// Extension values are multiplied by 1000 for the max-level check, so SetExHp,
				// SetExAttack and SetExSpeed must run first. RoomRefresh sets them before
				// SetLevel.
				m_DataIcon.CheckAndActivateLvMaxWithTas(m_ExHP * 1000, m_ExAtk * 1000, m_ExSpd * 1000);
			}

			m_Level = value;
		}
		public void SetName(string name)
		{
			if( m_Name != null )
			{
				m_Name.text = name;
			}
		}
		public void SetSubName(string name)
		{
			// A null name is written as an empty string.
			if( string.IsNullOrEmpty(name) ) name = string.Empty;
			if( m_SubName != null )
			{
				m_SubName.text = name;
			}
		}
		public void SetLife(int value)
		{
			if( m_Life != null )
			{
				Transform top = m_Life.transform.parent;
				if( top != null )
				{
					// The stat row is hidden for a value of 0 or less, but the text is still set.
					top.gameObject.SetActive(value > 0);
				}
				m_Life.text = value.ToString();
			}
		}
		public void SetSpeed(int value)
		{
			if( m_Speed != null )
			{
				Transform top = m_Speed.transform.parent;
				if( top != null )
				{
					top.gameObject.SetActive(value > 0);
				}
				m_Speed.text = value.ToString();
			}
		}
		public void SetLuck(int luck, int ext, string charId)
		{
			// ボーナスラックを考慮して表示値を低くします
			int id;
			// When the id matches character data with a rarity, luck at or above that rarity's
			// maximum has the rarity bonus split off. With a maximum of 50 and a bonus of 10, luck
			// 50 is stored as 40 plus bonus 10; luck below 50 keeps bonus 0. Without matching
			// data, luck is stored unchanged.
			appCharaParam.Data charParam = null;
			if( int.TryParse(charId, out id) )
			{
				charParam = appCharaParam.GetData(id);
			}
			int bonus = 0;
			if( charParam != null )
			{
				appRarityParam.Rarity rarity = appRarityParam.GetRarityParam(charParam.GetRarity());
				if( rarity != null )
				{
					bonus = luck >= rarity.GetLuckMax() ? rarity.GetBonusLuck() : 0;
					luck -= bonus;
				}
			}

			m_Luck = luck;
			m_BonusLuck = bonus;
			m_ExtLuck = ext;
		}
		public void SetTeamLuck(int luck, int ext, string charId)
		{
			// The team luck row is hidden for luck of 0 or less, and the method stops there
			// without touching the value.
			if( m_TeamLuckIcon != null && m_TeamLuckIcon.Root != null )
			{
				Transform top = m_TeamLuckIcon.Root.transform.parent;
				if( top != null )
				{
					top.gameObject.SetActive(luck > 0);
					UIGrid grid = top.GetComponentInChildren<UIGrid>();
					if( grid != null )
					{
						grid.Reposition();
					}
				}
			}

			// Luck of 0 or less returns before any bonus or icon update.
			if( luck <= 0 ) return;

			// ボーナスラックを考慮して表示値を低くします
			int id;
			appCharaParam.Data charParam = null;
			if( int.TryParse(charId, out id) )
			{
				charParam = appCharaParam.GetData(id);
			}
			int bonus = 0;
			if( charParam != null )
			{
				appRarityParam.Rarity rarity = appRarityParam.GetRarityParam(charParam.GetRarity());
				if( rarity != null )
				{
					bonus = luck >= rarity.GetLuckMax() ? rarity.GetBonusLuck() : 0;
					luck -= bonus;
				}
			}
			
			if( m_TeamLuckIcon != null )
			{
				// The icon root is reactivated before the value is written.
				if( !m_TeamLuckIcon.Root.activeSelf )
				{
					m_TeamLuckIcon.Root.SetActive(true);
				}
				m_TeamLuckIcon.SetLuckValue(luck, bonus, ext);
			}
		}
		public void SetLigature(bool isActive, float rate, bool isComplete)
		{
			if( m_LigatureRoot != null && m_LigatureRoot.activeSelf != isActive )
			{
				m_LigatureRoot.SetActive( isActive );
			}
			if( m_Ligature != null)
			{
				m_Ligature.fillAmount = rate;
			}
			if( m_LigatureComp != null )
			{
				m_LigatureComp.SetActive(isComplete);
			}
		}
		public void SetAttribute(int index, appCommonParam.AttrType type, string value)
		{
			// NONE and MAX hide the entry; any other type shows it.
			if( type == appCommonParam.AttrType.NONE || type == appCommonParam.AttrType.MAX )
			{
				m_Attributes[index].SetEnable(false);
			}
			else
			{
				m_Attributes[index].SetEnable(true);
			}
			if( index >= 0 && index < m_Attributes.Length )
			{
				m_Attributes[index].SetType(type);
				m_Attributes[index].SetValue(value);
			}
		}

		public void SetExHp(float value)
		{
			m_ExHP = value;
		}
		public void SetExAttack(float value)
		{
			m_ExAtk = value;
		}
		public void SetExSpeed(float value)
		{
			m_ExSpd = value;
		}

		public void SetEnableWaitingIcon(bool isEnable)
		{
			if( m_WaitingIcon == null )
			{
				return;
			}
			if( m_WaitingIcon.activeSelf != isEnable )
			{
				m_WaitingIcon.SetActive(isEnable);
			}
		}
		
		public int GetCharParamId()
		{
			return ( m_DataIcon != null )? m_DataIcon.paramId : 0;
		}
		public string GetName()
		{
			return ( m_Name != null )? m_Name.text : string.Empty;
		}
		public float GetLife()
		{
			if( m_Life == null )
			{
				return 0f;
			}
			float value = 0f;
			// Parses the displayed label text, returning 0 when the label is missing or the text
			// is not a number.
			if( !float.TryParse(m_Life.text, out value) )
			{
				return 0f;
			}
			return value;
		}
		public int GetLevel()
		{
			return m_Level;
		}
		public int GetLuck(){ return m_Luck; }
		public int GetBonusLuck(){ return m_BonusLuck; }
		public int GetExtLuck(){ return m_ExtLuck; }

		public float GetExHp()
		{
			return m_ExHP;
		}
		public float GetExAttack()
		{
			return m_ExAtk;
		}
		public float GetExSpeed()
		{
			return m_ExSpd;
		}

		// ★メンバ変数★
		private long m_UserId;

		// ルートObject,コライダー コライダーはタップ停止機能で使用
		private GameObject			m_Root;
		private BoxCollider2D		m_RootCollider;

		// プレイヤー情報のロード用
		private appUICharaDataIcon	m_DataIcon;
		private appUILuckIcon		m_TeamLuckIcon;
		private UILabel				m_Name;
		private UILabel				m_SubName;
		private UILabel				m_Life;
		private UILabel				m_Speed;
		private UIAttribute[]		m_Attributes;
		private GameObject			m_LigatureRoot;
		private UISprite			m_Ligature;
		private GameObject			m_LigatureComp;
		private GameObject			m_WaitingIcon;
		
		private int					m_Level;
		/// <summary>
		/// Luck starts at 1 until SetLuck runs.
		/// </summary>
		private int m_Luck = 1;
		private int m_BonusLuck;
		private int m_ExtLuck;
		private float m_ExHP;
		private float m_ExAtk;
		private float m_ExSpd;
	}

	/// <summary>
	/// 属性情報
	/// </summary>
	private class UIAttribute
	{
		/// <summary>
		/// 属性情報設定
		/// </summary>
		public UIAttribute(GameObject root)
		{
			if( root != null)
			{
				m_Root = root;
				// Finds the entry's icon sprite and value label; with a null root they stay null
				// and the setters do nothing.
				m_Type	= NGUIUtil.FindChildComponentAll<UISprite>(m_Root, "AttributeCaption", true);
				m_Value	= NGUIUtil.FindChildComponentAll<UILabel>(m_Root, "AttributeAttack", true);
			}
		}

		/// <summary>
		/// 属性タイプ設定
		/// </summary>
		public void SetType(appCommonParam.AttrType type)
		{
			// The sprite name comes from appUIUtil for the given type and is written only when the
			// sprite exists.
			string spriteName = appUIUtil.GetAttributeIconName(type);
			if( m_Type != null )
			{
				m_Type.spriteName = spriteName;
			}
		}
		/// <summary>
		/// 値設定
		/// </summary>
		public void SetValue(string value)
		{
			if( m_Value != null )
			{
				m_Value.text = value;
			}
		}
		/// <summary>
		/// 表示非表示設定
		/// </summary>
		public void SetEnable(bool isEnable)
		{
			if( m_Root == null )
			{
				return;
			}
			// Toggled only when the active state differs.
			if( m_Root.activeSelf != isEnable )
			{
				m_Root.SetActive( isEnable );
			}
		}

		// ★メンバ変数★
		private GameObject	m_Root;
		private UISprite	m_Type;
		private UILabel		m_Value;
	}	
	#endregion
}
