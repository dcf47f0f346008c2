/// <summary>
/// Fetches the player's server data in a fixed chain of seven requests: characters, friends,
/// missions, quest clear data, mail, collection, then the information list. StateMain_Main maps the
/// current Phase to a TouchEvent and sends it. Each handler builds a network element, sets the
/// phase to ConnectWait so nothing more is sent while the request is pending, and queues the
/// request. Each OnSuccess stores its response in appPlayerPrefs or a related cache and sets the
/// next phase, and the last one sets End and pops the view. The error callbacks close the loading
/// icon and tips window, and the retry callbacks open a tips window.
/// </summary>
public class appTitleGetUserParamView : sysViewBase {
	private enum TouchEvent {
		GET_CHARA_PARAM,
        GET_FRIEND_PARAM,
        GET_MISSION_PARAM,
        GET_QUEST_CLEAR_DATA,
		GET_MAIL_LIST,
		GET_COLLECTION,
		GET_INFORMATION_LIST,

		MAX,
	}

	/// <summary>
	/// Order of the fetch steps. ConnectWait and End have no case in StateMain_Main, so nothing is
	/// sent while in them. GetCharaParam is 0, the default of m_Phase, so the chain starts there
	/// without an explicit SetPhase.
	/// </summary>
	private enum Phase {
		GetCharaParam,
		GetFriendParam,
		GetMissionParam,
		GetQuestClearData,
		GetMailList,
		GetCollection,
		GetInformationList,

		End,
		ConnectWait,
	}
	private Phase	m_Phase;

	public appTitleGetUserParamView( string id ) : base( id ) {

	}

	public override void Initialize( sysViewController controller ) {
		base.Initialize( controller );

		SetupUITouchEvent();

		StartLoadingIcon();
	}

	public override void Release() {
		base.Release();

		CloseLoadingIcon();
	}

	//---------------------------------
	//ローディング
	private void StartLoadingIcon() {
	}
	private void CloseLoadingIcon() {
	}

	private void SetupUITouchEvent() {
        touchEvent.Initialize((int)TouchEvent.MAX );
        touchEvent.SetProcess(0, TouchEvent.GET_CHARA_PARAM, OnTouchGetCharaParam);
        touchEvent.SetProcess(0, TouchEvent.GET_FRIEND_PARAM, OnTouchGetFriendParam);
        touchEvent.SetProcess(0, TouchEvent.GET_MISSION_PARAM, OnTouchGetMissionParam);
        touchEvent.SetProcess(0, TouchEvent.GET_QUEST_CLEAR_DATA, OnTouchGetQuestClearData);
		touchEvent.SetProcess(0, TouchEvent.GET_MAIL_LIST, OnTouchGetMailList);
		touchEvent.SetProcess(0, TouchEvent.GET_COLLECTION, OnTouchGetCollection);
		touchEvent.SetProcess(0, TouchEvent.GET_INFORMATION_LIST, OnTouchGetInformationList);
	}
	//--------------------------------------------------------------------
	//タッチイベント
	//--------------------------------------------------------------------
	private bool OnTouchGetCharaParam( sysEventController.Message msg ) {
		appNetElm_CharList elm = new appNetElm_CharList();
		// Every step repeats the same error and retry callbacks; only the element type, the
		// request arguments and what OnSuccess stores differ.
		elm.SetMaintenanceCountProc( appNetworkElement.MaintenanceCountProc.Update );
		StartLoadingIcon();
		// On an error, the loading icon and any tips window are closed.
		elm.OnErrBegin = () => {
			CloseLoadingIcon();
			appTipsManager.CloseDeactivate();
		};
		// On retry, a large tips window opens with random tips and both page buttons.
		elm.AtRetry = () => {
			appTipsManager.ActivateRequestParam tipsReq = new appTipsManager.ActivateRequestParam();
			tipsReq.ActiveButtonNext = true;
			tipsReq.ActiveButtonPrev = true;
			tipsReq.IsRandom = true;
			appTipsManager.CreateAndActive(
				appTipsParam.DispType.GAMEOVER,
				appTipsManager.TipsWindowType.BIG_WINDOW,
				tipsReq);
		};

		// Only advances to the friend step when a response is parsed; a null response leaves the
		// phase at ConnectWait, while the later steps advance either way.
		elm.OnSuccess = (appNetworkElement) =>
		{
			appNetElm_CharList.Response param = appNetworkElement.GetResponse<appNetElm_CharList.Response>();

			if(param != null)
			{
				// Character data is stored first, then all flags are updated from it, and only
				// then is the player data saved.
				appPlayerPrefs.SetCharaData(param.user_chars);
				appPlayerPrefs.UpdateCharaFlagAll();
				appPlayerPrefs.SavePlayer();
				SetPhase( Phase.GetFriendParam );
			}
		};
		// ConnectWait is set before queuing, so the next StateMain_Main tick does not send
		// GET_CHARA_PARAM a second time.
		SetPhase( Phase.ConnectWait );
		appNetwork.instance.RequestAdd(elm);
		return	false;
	}

	private bool OnTouchGetFriendParam( sysEventController.Message msg ) {
		appNetElm_FriendList elm = new appNetElm_FriendList();
		elm.SetMaintenanceCountProc( appNetworkElement.MaintenanceCountProc.Update );
		StartLoadingIcon();

		elm.OnErrBegin = () => {
			CloseLoadingIcon();
			appTipsManager.CloseDeactivate();
		};
		elm.AtRetry = () => {
			appTipsManager.ActivateRequestParam tipsReq = new appTipsManager.ActivateRequestParam();
			tipsReq.ActiveButtonNext = true;
			tipsReq.ActiveButtonPrev = true;
			tipsReq.IsRandom = true;
			appTipsManager.CreateAndActive(
				appTipsParam.DispType.GAMEOVER,
				appTipsManager.TipsWindowType.BIG_WINDOW,
				tipsReq);
		};

		elm.OnSuccess = (appNetworkElement) =>
		{
			appNetElm_FriendList.Response param = appNetworkElement.GetResponse<appNetElm_FriendList.Response>();

			if(param != null)
			{
				appPlayerPrefs.SetBuddyFriend(param.friend_list);
				// The received friend requests are kept in their own field, apart from the buddy
				// list set just above.
				appPlayerPrefs.receivedFriendDatas = param.receiverd_friend_request_list;
			}
			// Set outside the null check, so a missing response still moves on to the mission
			// step.
			SetPhase( Phase.GetMissionParam);
		};
		SetPhase( Phase.ConnectWait );
		appNetwork.instance.RequestAdd(elm);
		return	false;
	}

	private bool OnTouchGetMissionParam( sysEventController.Message msg ) {
		appNetElm_AchievementList elm = new appNetElm_AchievementList();
		elm.SetMaintenanceCountProc( appNetworkElement.MaintenanceCountProc.Update );
		StartLoadingIcon();

		elm.OnErrBegin = () => {
			CloseLoadingIcon();
			appTipsManager.CloseDeactivate();
		};
		elm.AtRetry = () => {
			appTipsManager.ActivateRequestParam tipsReq = new appTipsManager.ActivateRequestParam();
			tipsReq.ActiveButtonNext = true;
			tipsReq.ActiveButtonPrev = true;
			tipsReq.IsRandom = true;
			appTipsManager.CreateAndActive(
				appTipsParam.DispType.GAMEOVER,
				appTipsManager.TipsWindowType.BIG_WINDOW,
				tipsReq);
		};

		elm.OnSuccess = (appNetworkElement) =>
		{
			appNetElm_AchievementList.Response param = appNetworkElement.GetResponse<appNetElm_AchievementList.Response>();

			if(param != null)
			{
				// Achievements and mission progress come from the same response and are stored
				// through two separate setters.
				appPlayerPrefs.SetAchievementDatas(param.user_achievements);
				appPlayerPrefs.SetAchievementProgressData(param.mission_progress);
			}
			SetPhase( Phase.GetQuestClearData );
		};
		SetPhase( Phase.ConnectWait );
		appNetwork.instance.RequestAdd(elm);
		return	false;
	}

	private bool OnTouchGetQuestClearData( sysEventController.Message msg ) {
		appNetElm_UserQuestStatuses elm = new appNetElm_UserQuestStatuses();
		elm.SetMaintenanceCountProc( appNetworkElement.MaintenanceCountProc.Update );
		StartLoadingIcon();

		elm.OnErrBegin = () => {
			CloseLoadingIcon();
			appTipsManager.CloseDeactivate();
		};
		elm.AtRetry = () => {
			appTipsManager.ActivateRequestParam tipsReq = new appTipsManager.ActivateRequestParam();
			tipsReq.ActiveButtonNext = true;
			tipsReq.ActiveButtonPrev = true;
			tipsReq.IsRandom = true;
			appTipsManager.CreateAndActive(
				appTipsParam.DispType.GAMEOVER,
				appTipsManager.TipsWindowType.BIG_WINDOW,
				tipsReq);
		};

		elm.OnSuccess = (appNetworkElement) =>
		{
			appNetElm_UserQuestStatuses.Response param = appNetworkElement.GetResponse<appNetElm_UserQuestStatuses.Response>();

			if(param != null)
			{
				// Quest clear statuses go into a stage clear graph in appEventParam rather than
				// into appPlayerPrefs.
				appEventParam.CreateStageClearGraph(param.user_quest_groups);
			}
			SetPhase( Phase.GetMailList);
		};
		SetPhase( Phase.ConnectWait );
		appNetwork.instance.RequestAdd(elm);
		return	false;
	}

	private bool OnTouchGetMailList( sysEventController.Message msg ) {
		appNetElm_MailList.Request param = new appNetElm_MailList.Request();
		// Only one request with offset 0 is made here, and its mail list replaces
		// appPlayerPrefs.mailDatas as a whole.
		param.offset = 0;

		appNetElm_MailList elm = new appNetElm_MailList(param);
		elm.SetMaintenanceCountProc( appNetworkElement.MaintenanceCountProc.Update );
		StartLoadingIcon();

		elm.OnErrBegin = () => {
			CloseLoadingIcon();
			appTipsManager.CloseDeactivate();
		};
		elm.AtRetry = () => {
			appTipsManager.ActivateRequestParam tipsReq = new appTipsManager.ActivateRequestParam();
			tipsReq.ActiveButtonNext = true;
			tipsReq.ActiveButtonPrev = true;
			tipsReq.IsRandom = true;
			appTipsManager.CreateAndActive(
				appTipsParam.DispType.GAMEOVER,
				appTipsManager.TipsWindowType.BIG_WINDOW,
				tipsReq);
		};

		elm.OnSuccess = (appNetworkElement) =>
		{
			appNetElm_MailList.Response mail_param = appNetworkElement.GetResponse<appNetElm_MailList.Response>();

			if(mail_param != null)
			{
				appPlayerPrefs.mailDatas = mail_param.user_mails;
			}

			SetPhase( Phase.GetCollection );
		};
		SetPhase( Phase.ConnectWait );
		appNetwork.instance.RequestAdd(elm);
		return	false;
	}

	private bool OnTouchGetCollection( sysEventController.Message msg ) {
		appNetElm_CharCollectionList elm = new appNetElm_CharCollectionList();
		elm.SetMaintenanceCountProc( appNetworkElement.MaintenanceCountProc.Update );
		StartLoadingIcon();

		elm.OnErrBegin = () => {
			CloseLoadingIcon();
			appTipsManager.CloseDeactivate();
		};
		elm.AtRetry = () => {
			appTipsManager.ActivateRequestParam tipsReq = new appTipsManager.ActivateRequestParam();
			tipsReq.ActiveButtonNext = true;
			tipsReq.ActiveButtonPrev = true;
			tipsReq.IsRandom = true;
			appTipsManager.CreateAndActive(
				appTipsParam.DispType.GAMEOVER,
				appTipsManager.TipsWindowType.BIG_WINDOW,
				tipsReq);
		};

		elm.OnSuccess = (appNetworkElement) =>
		{
			appNetElm_CharCollectionList.Response param = appNetworkElement.GetResponse<appNetElm_CharCollectionList.Response>();

			if(param != null)
			{
				// Collection data is stored only when a response is parsed, but the phase below
				// advances in either case.
				appPlayerPrefs.SetCollectionData(param.user_char_collections);
				
			}

			SetPhase( Phase.GetInformationList );
		};
		SetPhase( Phase.ConnectWait );
		appNetwork.instance.RequestAdd(elm);
		return	false;
	}

	private bool OnTouchGetInformationList( sysEventController.Message msg )
	{
		// The request carries the platform id stored in appPlayerPrefs, cast to int.
		appNetElm_InformationList.Request arg = new appNetElm_InformationList.Request() { platform_id = (int)appPlayerPrefs.GetPlatformId() };
		appNetElm_InformationList elm = new appNetElm_InformationList(arg);
		elm.SetMaintenanceCountProc( appNetworkElement.MaintenanceCountProc.Update );
		StartLoadingIcon();

		elm.OnErrBegin = () => {
			CloseLoadingIcon();
			appTipsManager.CloseDeactivate();
	    };
		elm.AtRetry = () => {
			appTipsManager.ActivateRequestParam tipsReq = new appTipsManager.ActivateRequestParam();
			tipsReq.ActiveButtonNext = true;
			tipsReq.ActiveButtonPrev = true;
			tipsReq.IsRandom = true;
			appTipsManager.CreateAndActive(
	    	appTipsParam.DispType.GAMEOVER,
				appTipsManager.TipsWindowType.BIG_WINDOW,
				tipsReq);
		};

		elm.OnSuccess = (appNetworkElement) =>
		{
			appNetElm_InformationList.Response param = appNetworkElement.GetResponse<appNetElm_InformationList.Response>();

			if(param != null)
			{
				// Event messages, gacha lineup, shop items and game events are assigned directly;
				// stage events and the beginner bonus go through setters, and banners go into
				// appBannerParam.
				appPlayerPrefs.eventMsgDatas = param.event_messages;
				appPlayerPrefs.gachaLineupDatas = param.gacha_lineups;
				appPlayerPrefs.shopItemDatas = param.shop_items;
				appPlayerPrefs.gameEventDatas = param.game_events;
				appPlayerPrefs.SetStageEventData(param.stage_events);
				appPlayerPrefs.SetBegginerBonusData(param.beginnerBonus);
				appBannerParam.Create(param.banners);

			}

			// End has no case in StateMain_Main, so once it is set no further request is sent, and
			// the view pops itself.
			SetPhase( Phase.End );
			viewController.Pop();
		};
		SetPhase( Phase.ConnectWait );
		appNetwork.instance.RequestAdd(elm);

		return	false;
	}


	//パラメーター変更.
	private void SetPhase( Phase phase ) {
		// Callers include network callbacks, so a phase change here takes effect on the next
		// StateMain_Main tick, with the timer and step counter already reset.
		m_State.time = 0.0f;
		m_State.proc = 0;
		m_Phase = phase;
	}

	//#################################################################
	//状態
	//#################################################################
	//読み込み.
	protected override void		StateLoad_Begin(sysStateMachine state) {
	}

	protected override void		StateLoad_End(sysStateMachine state) {
	}

	//開く.
	protected override void		StateOpen_Begin(sysStateMachine state) {
	}

	protected override void		StateOpen_Main(sysStateMachine state) {
		state.RequestState("main");
	}

	protected override void		StateOpen_End(sysStateMachine state) {
		base.StateOpen_End(state);
	}

	//閉じる.
	protected override void		StateClose_Begin(sysStateMachine state) {
	}

	protected override void		StateClose_Main(sysStateMachine state) {
		state.RequestState("idle");
	}

	protected override void		StateClose_End(sysStateMachine state) {
		m_CloseEnd = true;
	}

	//メイン状態.
	protected override void		StateMain_Main(sysStateMachine state) {
		base.StateMain_Main(state);

		// Each tick sends at most one event; because every handler sets ConnectWait at once, each
		// request is sent a single time.
		switch( m_Phase ) {
		case	Phase.GetCharaParam:
			StateMain_GetCharaParam();
			break;
		case	Phase.GetFriendParam:
			StateMain_GetFriendParam();
			break;
		case	Phase.GetMissionParam:
			StateMain_GetMissionParam();
			break;
		case	Phase.GetQuestClearData:
			StateMain_GetQuestClearData();
			break;
		case	Phase.GetMailList:
			StateMain_GetMailData();
			break;
		case	Phase.GetCollection:
			StateMain_GetCollection();
			break;
		case	Phase.GetInformationList:
			StateMain_GetInformationData();
			break;
		}
	}

	/// <summary>
	/// These forward to the touch event table, so each fetch runs through the OnTouch handler
	/// registered for it in SetupUITouchEvent.
	/// </summary>
	protected void	StateMain_GetCharaParam() {
		touchEvent.Send( TouchEvent.GET_CHARA_PARAM );
	}

	protected void	StateMain_GetFriendParam() {
		touchEvent.Send( TouchEvent.GET_FRIEND_PARAM );
	}

	protected void	StateMain_GetMissionParam() {
		touchEvent.Send( TouchEvent.GET_MISSION_PARAM );
	}
	protected void	StateMain_GetQuestClearData() {
		touchEvent.Send( TouchEvent.GET_QUEST_CLEAR_DATA );
	}

	protected	void	StateMain_GetMailData() {
		touchEvent.Send( TouchEvent.GET_MAIL_LIST );
	}

	protected void	StateMain_GetCollection() {
		touchEvent.Send( TouchEvent.GET_COLLECTION );
	}
	protected void	StateMain_GetInformationData() {
		touchEvent.Send( TouchEvent.GET_INFORMATION_LIST );
	}
}
