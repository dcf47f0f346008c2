using UnityEngine;

public class appHomeOtherInviteView : appUIWindowViewBase {
	private string[] WINDOW_NAME = new string[]{
		"MakeFriend",
		"BeFriend",
		"EnableLater"
	};

	public enum WINDOW_TYPE
	{
		MAKE_FRIEND,
		BE_FRIEND,
		ENABLE_LATER,
		MAX
	}

	private WINDOW_TYPE m_WindowType;
	private InviterIcon m_InviterIcon;

	public enum Phase 
	{
		WaitSceneOpen,
		MakeFriend,
		WaitURLScheme,
		BeFriend,
		EnableLater,
		WaitWindowProc,
		ConnectInvitationJoin,
		WaitConnect,
		NotFoundInviter,
		WaitNotFoundInviter,
		SuccessBeFirstFriend,
		WaitSuccessBeFirstFriend,
		FailureBeFirstFriend,
		WaitFailureBeFirstFriend,
		End,
		PostEnd
	}

	private Phase m_Phase = Phase.MakeFriend;
	private Phase m_FirstPhase = Phase.MakeFriend;

	public enum DispType
	{
		PostTutorial,
		OnMenu
	}

	private DispType m_DispType = DispType.OnMenu;

	public appHomeOtherInviteView(string id, DispType dispType) : base(id) {
		m_DispType = dispType;
		m_WindowType = WINDOW_TYPE.MAKE_FRIEND;
	}

	public static bool IsCheckInviteEnd(int phase)
	{
		return (((int)Phase.End <= phase) || ((int)Phase.EnableLater == phase));
	}

	private void SaveInvitePhase(Phase phase)
	{
		if(DispType.PostTutorial == m_DispType) {
			if(phase == Phase.MakeFriend
			|| phase == Phase.BeFriend
			|| phase == Phase.EnableLater
			|| phase == Phase.End) {
				appPlayerPrefs.SetInvitePhasePostTutorial((int)phase);
			}
		} else if(DispType.OnMenu == m_DispType) {
			if(appPlayerPrefs.playerData.is_beginner && phase == Phase.MakeFriend) {
				appPlayerPrefs.isInvitePhaseReset = true;
			}
		}
	}
	
	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);
		
		SetupTouchEvent();
		
		m_State.AddState("friendDesc", StateFirstFriendDesc_Begin, StateFirstFriendDesc_Main);

		if(DispType.PostTutorial == m_DispType) {
			DisableInputHomeMain();
		}
	}

	private void EnableInputHomeMain()
	{
		sysViewLayer layer = viewController.GetLayer("homeMain");
		if(layer != null) {
			appCommonMenuView commonMenu = layer.GetView<appCommonMenuView>();
			if(commonMenu != null) {
				commonMenu.inputOuter = true;
			}
		}
	}

	private void DisableInputHomeMain()
	{
		sysViewLayer layer = viewController.GetLayer("homeMain");
		if(layer != null) {
			appCommonMenuView commonMenu = layer.GetView<appCommonMenuView>();
			if(commonMenu != null) {
				commonMenu.inputOuter = false;
			}
		}
	}

	public override void Release()
	{
		base.Release();

		if(m_InviterIcon != null) {
			m_InviterIcon.Release();
			m_InviterIcon = null;
		}

		if(m_BtnContainer != null) {
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
		
		appUIAtlasContainer.instance.Unload("atlas_banner");
		appUIAtlasContainer.instance.Unload("atlas_charactericondivision");

		if(DispType.PostTutorial == m_DispType) {
			EnableInputHomeMain();
		}
	}
	
	private void SetupUI()
	{
		if(m_BtnContainer == null || m_BtnContainer.RootObject == null) {
			return;
		}
		
		if(m_WindowType == WINDOW_TYPE.MAKE_FRIEND) {
			GameObject title = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Title", true);
			if(title != null) {
				title.SetActive(m_DispType == DispType.OnMenu);
				UILabel label = NGUIUtil.FindChildComponentAll<UILabel>(title, "Label", true);
				if(label != null) {
					string id = "invite_android";
#if (UNITY_IOS && !UNITY_EDITOR)
					id = "invite_android";
#else
					id = "invite_android";
#endif
					label.fontSize = 26;
					string str = appMessageParam.GetString(appMessageParam.Category.UI, "Other", "Top", id);
					if(!string.IsNullOrEmpty(str)) {
						label.text = str;
					}
				}
			}
			
			UILabel descLabel = NGUIUtil.FindChildComponentAll<UILabel>(m_BtnContainer.RootObject, "Message", true);
			if(descLabel != null) {
				string id = "desc_android";
#if (UNITY_IOS && !UNITY_EDITOR)
				id = "desc_android";
#else
				id = "desc_android";
#endif
				string str = appMessageParam.GetString(appMessageParam.Category.UI, "Invite", "MakeFriend", id);
				if(!string.IsNullOrEmpty(str)) {
					descLabel.text = str;
				}
			}
			
			GameObject anObj = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "middle_android");
			GameObject ipObj = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "middle_ios");
			
#if (UNITY_IOS && !UNITY_EDITOR)
			if(ipObj != null) {
				ipObj.SetActive(false);
			}
			if(anObj != null) {
				anObj.SetActive(true);
			}
#else
			if(ipObj != null) {
				ipObj.SetActive(false);
			}
			if(anObj != null) {
				anObj.SetActive(true);
			}
#endif
		} else if(m_WindowType == WINDOW_TYPE.BE_FRIEND) {
			GameObject pObj = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Player", true);
			if(m_InviterIcon == null && pObj != null) {
				m_InviterIcon = new InviterIcon(pObj);
			}
			if(appNetworkUtil.IsValidServerId(appPlayerPrefs.invitePlayerData.id)) {
				m_InviterIcon.SetPlayerData(appPlayerPrefs.invitePlayerData);
			} else {
				if(pObj != null) {
					pObj.SetActive(false);
				}
			}
		} else if(m_WindowType == WINDOW_TYPE.ENABLE_LATER) {
			GameObject anObj = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "middle_android");
			GameObject ipObj = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "middle_ios");
			
#if (UNITY_IOS && !UNITY_EDITOR)
			if(ipObj != null) {
				ipObj.SetActive(false);
			}
			if(anObj != null) {
				anObj.SetActive(true);
			}
#else
			if(ipObj != null) {
				ipObj.SetActive(false);
			}
			if(anObj != null) {
				anObj.SetActive(true);
			}
#endif
		}
	}
	
	protected override NGUIWindowBase ActivateWindow() {
		NGUIWindowBase window = Window.Activate(WINDOW_NAME[(int)m_WindowType]);
		
		SetupButton();
		
		SetupUI();

		return window;
	}
	
	public override void UpdateEvent() {
		base.UpdateEvent();
	}
	
	public override void  Update ()
	{
		base.Update();
	}

	public override void UpdateBackground()
	{
		base.UpdateBackground();
	}
	
	private void OpenSystemWindowNotFoundInviter() {
		NGUIWindowBase window = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
		if(window != null) {
			string okLabel = "OK";
			if(appLocalMessageParam.isValid) {
				okLabel = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "System", "base", "ok");
			}
			string title = string.Empty;
			string desc = "招待者が見つかりません";
			appMessageParam.MessageSet ms = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Invite", "NotFound");
			if(ms != null) {
				title = ms.GetString("title");
				desc = ms.GetString("desc");
			}
			
			appSystemWindow.SetTitleText(title);
			appSystemWindow.SetMessageText(desc);
			window.valueList.SetField("ok", okLabel);
			
			window.AddEvent(NGUIWindowBase.EVENT_CLOSED, (NGUIWindowBase.EventDesc evDesc) => {
				appSystemWindow.Destroy();
			});
			window.SetChildActive("Close", false);
			window.AddEvent(NGUIWindowBase.EVENT_ENTER, (NGUIWindowBase.EventDesc evDesc) => {
				SetPhase(Phase.EnableLater);
				appSystemWindow.instance.Disactivate();
			});
		}
		
		//入力再開
		OnInputEnable();
	}
	
	private void OpenSystemWindowSuccessBeFirstFriend() {
		NGUIWindowBase window = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
		if(window != null) {
			string okLabel = "OK";
			if(appLocalMessageParam.isValid) {
				okLabel = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "System", "base", "ok");
			}
			string title = string.Empty;
			string desc = "フレンド成立";
			appMessageParam.MessageSet ms = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Invite", "Success");
			if(ms != null) {
				title = ms.GetString("title");
				desc = ms.GetString("desc");
			}
			
			appSystemWindow.SetTitleText(title);
			appSystemWindow.SetMessageText(desc);
			window.valueList.SetField("ok", okLabel);
			
			window.AddEvent(NGUIWindowBase.EVENT_CLOSED, (NGUIWindowBase.EventDesc evDesc) => {
				appSystemWindow.Destroy();
			});
			window.SetChildActive("Close", false);
			window.AddEvent(NGUIWindowBase.EVENT_ENTER, (NGUIWindowBase.EventDesc evDesc) => {
				SetPhase(Phase.End);
				appSystemWindow.instance.Disactivate();
			});
		}
		
		//入力再開
		OnInputEnable();
	}
	
	private void OpenSystemWindowFailureBeFirstFriend() {
		NGUIWindowBase window = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
		if(window != null) {
			string okLabel = "OK";
			if(appLocalMessageParam.isValid) {
				okLabel = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "System", "base", "ok");
			}
			string title = string.Empty;
			string desc = "初フレンドに鳴れませんでした";
			appMessageParam.MessageSet ms = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Invite", "Failure");
			if(ms != null) {
				title = ms.GetString("title");
				desc = ms.GetString("desc");
			}
			
			appSystemWindow.SetTitleText(title);
			appSystemWindow.SetMessageText(desc);
			window.valueList.SetField("ok", okLabel);
			
			window.AddEvent(NGUIWindowBase.EVENT_CLOSED, (NGUIWindowBase.EventDesc evDesc) => {
				appSystemWindow.Destroy();
			});
			window.SetChildActive("Close", false);
			window.AddEvent(NGUIWindowBase.EVENT_ENTER, (NGUIWindowBase.EventDesc evDesc) => {
				SetPhase(Phase.End);
				appSystemWindow.instance.Disactivate();
			});
		}
		
		//入力再開
		OnInputEnable();
	}

	private void OnEstablishSuccessFirstFriend(appNetworkElement elm)
	{
		appNetElm_FriendEstablish.Response res = elm.GetResponse<appNetElm_FriendEstablish.Response>();
		if (res != null) {
			appPlayerPrefs.SetBuddyFriend(res.friend_list);
			appPlayerPrefs.receivedFriendDatas = res.receiverd_friend_request_list;
		}

		SetPhase(Phase.SuccessBeFirstFriend);

		CloseConnectingIcon();
		//入力再開
		OnInputEnable();
	}

	private void OnEstablishErrorBeginFirstFriend()
	{
		CloseConnectingIcon();
	}

	private void OnEstablishErrorEndFirstFriend(appNetworkElement elm)
	{
		bool isOpenWindow = false;

		if (elm != null) {
			appNetworkElement.ResponseCommon resCommon = elm.GetResponse<appNetworkElement.ResponseCommon>();
			if (resCommon != null) {
				if (resCommon.resultStatus == appNetwork.ResultStatus.FRIEND_ALREADY_RECEIVED) {
					appCommonWindowView dialog = new appCommonWindowView("friendRequest", appCommonWindowView.WindowType.DOUBLE, false);
					if (dialog != null) {
						appMessageParam.MessageSet ms = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Friend", "Search");
						if(ms != null) {
							dialog.SetTitle(ms.GetString("isApplyTitle"));
							string message = ms.GetString("isApplyMsg");
							if (appNetworkUtil.IsValidServerId(appPlayerPrefs.invitePlayerData.id)) {
								message = message.Replace("<n>", appPlayerPrefs.invitePlayerData.name);
							}
							dialog.SetMessage(message);
						}
						
						appMessageParam.MessageSet ms2 = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.COMMON, "System", "base");
						if(ms2 != null) {
							dialog.SetButtonLabel(ms2.GetString("yes"), (int)appCommonWindowView.WindowButtons.LEFT);
							dialog.SetButtonLabel(ms2.GetString("no"), (int)appCommonWindowView.WindowButtons.RIGHT);
						}
						dialog.SetOnDoubleLeft(new System.Action(OnReceivedAccept));
						dialog.SetOnDoubleRight(new System.Action(() => { SetPhase(Phase.FailureBeFirstFriend); }));

						viewController.Push(dialog.GetId(), dialog);
						
						isOpenWindow = true;
					}
				}
			}
		}

		//入力再開
		OnInputEnable();

		if (isOpenWindow == false) {
			SetPhase(Phase.FailureBeFirstFriend);
		}
	}

	private void OnReceivedAccept()
	{
		appNetElm_FriendAccept elm = new appNetElm_FriendAccept(new appNetElm_FriendAccept.Request() {
			friend_id = appPlayerPrefs.invitePlayerData.id
		});
		if (elm != null) {
			elm.OnSuccess = new System.Action<appNetworkElement>((appNetworkElement e) => {
				appNetElm_FriendAccept.Response res = e.GetResponse<appNetElm_FriendAccept.Response>();
				if (res != null) {
					appPlayerPrefs.SetBuddyFriend(res.friend_list);
					appPlayerPrefs.receivedFriendDatas = res.receiverd_friend_request_list;
				}
				
				SetPhase(Phase.SuccessBeFirstFriend);
				
				CloseConnectingIcon();
				//入力再開
				OnInputEnable();
			});
			elm.OnErrBegin = new System.Action(() => {
				CloseConnectingIcon();
			});
			elm.OnError = new System.Action<appNetworkElement>((appNetworkElement e) => {
				SetPhase(Phase.FailureBeFirstFriend);
				OnInputEnable();
			});
			appNetwork.instance.RequestAdd(elm);

			StartConnectingIcon();
			OnInputDisable();
		}
	}

	private void SetPhase(Phase phase) 
	{ 
		if(DispType.OnMenu == m_DispType && phase == Phase.EnableLater) {
			phase = Phase.End;
		}
		m_Phase = phase; 
		m_State.time = 0.0f; 
		m_State.proc = 0;
		SaveInvitePhase(m_Phase);
		
		if(m_Phase == Phase.MakeFriend) {
			m_WindowType = WINDOW_TYPE.MAKE_FRIEND;
		} else if(m_Phase == Phase.BeFriend) {
			m_WindowType = WINDOW_TYPE.BE_FRIEND;
		} else if(m_Phase == Phase.EnableLater) {
			m_WindowType = WINDOW_TYPE.ENABLE_LATER;
		}
	}
	
	public enum TouchEvent
	{
		CLOSE,
		MAKE_YES,
		MAKE_NO,
		BE_YES,
		BE_NO,
		LATER_OK,
		FRIEND_DESC,
		CONNECT_INVITATIONJOIN,
		
		MAX,
		NONE,
	}
	
	private void SetupTouchEvent()
	{
		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess(0, TouchEvent.CLOSE, OnTouchClose);
		
		touchEvent.SetProcess(0, TouchEvent.MAKE_YES, OnTouchMakeYes);
		touchEvent.SetProcess(0, TouchEvent.MAKE_NO, OnTouchMakeNo);

		touchEvent.SetProcess(0, TouchEvent.BE_YES, OnTouchBeYes);
		touchEvent.SetProcess(0, TouchEvent.BE_NO, OnTouchBeNo);
		
		touchEvent.SetProcess(0, TouchEvent.FRIEND_DESC, OnFriendDisc);

		touchEvent.SetProcess(0, TouchEvent.LATER_OK, OnLaterOk);
		
		touchEvent.SetProcess(0, TouchEvent.CONNECT_INVITATIONJOIN, OnConnectInvitationJoin);
	}
	
	private bool OnTouchMakeYes(sysEventController.Message msg)
	{
		string url = "http://www.game-portal.example/redirect/index.html";
		sysUtilPlugin.OpenURL(url);
		
		if(Window != null) {
			Window.Disactivate();
		}
		m_IsResume = false;
		
		SetPhase(Phase.WaitURLScheme);
		appSoundManager.instance.PlaySE("btnNext");
		OnInputDisable();
		return false;
	}
	
	private bool OnTouchMakeNo(sysEventController.Message msg)
	{
		if(Window != null) {
			Window.Disactivate();
		}
		SetPhase(Phase.EnableLater);
		appSoundManager.instance.PlaySE("btnBack");
		return false;
	}

	private bool OnTouchBeYes(sysEventController.Message msg)
	{
		if(Window != null) {
			Window.Disactivate();
		}
		appNetElm_FriendEstablish elm = new appNetElm_FriendEstablish(new appNetElm_FriendEstablish.Request() {
			friend_id = appPlayerPrefs.invitePlayerData.id
		});
		if(elm != null) {
			elm.OnSuccess = new System.Action<appNetworkElement>(OnEstablishSuccessFirstFriend);
			elm.OnErrBegin = new System.Action(OnEstablishErrorBeginFirstFriend);
			elm.OnError = new System.Action<appNetworkElement>(OnEstablishErrorEndFirstFriend);
			appNetwork.instance.RequestAdd(elm);
			
			if(!NGUILoading.HasInstance()) {
				NGUILoading.Create("connecting", true);
			}
			
			OnInputDisable();
		}
		
		SetPhase(Phase.WaitConnect);
		appSoundManager.instance.PlaySE("btnNext");
		return false;
	}
	
	private bool OnTouchBeNo(sysEventController.Message msg)
	{
		if(Window != null) {
			Window.Disactivate();
		}
		SetPhase(Phase.EnableLater);
		appSoundManager.instance.PlaySE("btnBack");
		return false;
	}

	private bool OnLaterOk(sysEventController.Message msg)
	{
		SetPhase(Phase.End);
		appSoundManager.instance.PlaySE("btnBack");
		return false;
	}
	
	private bool OnConnectInvitationJoin(sysEventController.Message msg)
	{
		appNetElm_InvitationJoin elm = new appNetElm_InvitationJoin(new appNetElm_InvitationJoin.Request() {
			friend_code = appPlayerPrefs.GetInvitatePlayerFriendCode()
		});
		elm.SetMaintenanceCountProc(appNetworkElement.MaintenanceCountProc.Update);
		
		StartConnectingIcon();
		elm.OnSuccess = new System.Action<appNetworkElement>(e => {
			appNetElm_InvitationJoin.Response res = e.GetResponse<appNetElm_InvitationJoin.Response>();
			if (res != null) {
				appPlayerPrefs.invitePlayerData = res.invite_user;
			}
			
			SetPhase(Phase.BeFriend);
			
			CloseConnectingIcon();
			OnInputEnable();
		});
		elm.OnErrBegin = new System.Action(() => {
			CloseConnectingIcon();
		});
		elm.OnError = new System.Action<appNetworkElement>(e => {
			SetPhase(Phase.NotFoundInviter);
			OnInputEnable();
		});
		
		SetPhase(Phase.WaitConnect);
		appNetwork.instance.RequestAdd(elm);
		return false;
	}
	
	private bool OnFriendDisc(sysEventController.Message msg)
	{
		string current = m_State.GetCurrentStateName();
		if(current != "main") {
			return false;
		}
		m_State.RequestState("friendDesc");
		appSoundManager.instance.PlaySE("btnNext");
		return false;
	}
	
	private void SetupButton() {
		if(m_BtnContainer == null) {
			return;
		}
		
		switch(m_WindowType) {
		case WINDOW_TYPE.MAKE_FRIEND:
			m_BtnContainer.BindButtonToEvent("btn_Return", TouchEvent.CLOSE);
			m_BtnContainer.BindButtonToEvent("btn_MakeYes", TouchEvent.MAKE_YES);
			m_BtnContainer.BindButtonToEvent("btn_MakeNo", TouchEvent.MAKE_NO);
			m_BtnContainer.BindButtonToEvent("ButtonBanner", TouchEvent.FRIEND_DESC);
			break;
		case WINDOW_TYPE.BE_FRIEND:
			m_BtnContainer.BindButtonToEvent("btn_BeYes", TouchEvent.BE_YES);
			m_BtnContainer.BindButtonToEvent("btn_BeNo", TouchEvent.BE_NO);
			break;
		case WINDOW_TYPE.ENABLE_LATER:
			m_BtnContainer.BindButtonToEvent("btn_LaterOk", TouchEvent.LATER_OK);
			break;
		default:
			break;
		}
	}

	private void StartConnectingIcon()
	{
		if(!NGUILoading.HasInstance()) {
			NGUILoading.Create("connecting", true);
		}
	}
	
	private void CloseConnectingIcon()
	{
		if(NGUILoading.HasInstance()) {
			NGUILoading.Destroy();
		}
	}
	
	protected override void StateLoad_Begin(sysStateMachine state) {
		//atlas_banner
		appUIAtlasContainer.instance.AtlasLoad("atlas_banner");
		appUIAtlasContainer.instance.AtlasLoad("atlas_charactericondivision");

		m_Requests.Add("otherInvite", appAsset.loader.LoadBuiltin(true, "Prefabs/UI/Other/Panel_OtherInviteWindow.prefab"));
	}
	
	protected override void StateLoad_Main(sysStateMachine state) {
		switch(state.proc) {
		case 0:
			if(appUIAtlasContainer.instance.IsBusy()) {
				break;
			}
			state.proc = 10;
			break;
		case 10:
			base.StateLoad_Main(state);
			break;
		}
	}
	
	protected override void StateLoad_End(sysStateMachine state) {
		base.StateLoad_End(state);
		
		sysAssetLoader.RequestInfo ri = m_Requests.Get("otherInvite");
		if(ri != null) {
			SetupLoadedWindowObject(ri);
		}
	}
	
	protected override void StateOpen_Begin(sysStateMachine state) {
		Phase phase = Phase.MakeFriend;

		if(DispType.PostTutorial == m_DispType) {
			phase = (Phase)appPlayerPrefs.GetInvitePhasePostTutorial();
			if((int)Phase.NotFoundInviter <= (int)phase && (int)phase <= (int)Phase.WaitFailureBeFirstFriend) {
				phase = Phase.End;
			}
		}

		if(phase != Phase.MakeFriend && phase != Phase.WaitSceneOpen) {
			m_FirstPhase = phase;
		}

		if(phase == Phase.BeFriend) {
			m_FirstPhase = Phase.ConnectInvitationJoin;
		}

		state.RequestState("main");
	}
	
	protected override void StateOpen_Main(sysStateMachine state) {
	}
	
	protected override void StateOpen_End(sysStateMachine state) {
		base.StateOpen_End (state);
	}

	protected override void StateMain_Begin(sysStateMachine state) {
		base.StateMain_Begin (state);

		SetPhase(Phase.WaitSceneOpen);
		
		OnInputEnable();
	}
	
	protected override void StateMain_Main(sysStateMachine state) {
		switch(m_Phase) {
		case Phase.WaitSceneOpen: {
				if(sysSceneManager.instance.current.IsIdle()) {
					SetPhase(m_FirstPhase);
				}
			} break;
		case Phase.MakeFriend: {
				ActivateWindow();
				SetPhase(Phase.WaitWindowProc);
			} break;
		case Phase.WaitURLScheme: {
				MainProc_WaitURLScheme(state);
			} break;
		case Phase.ConnectInvitationJoin: {
				OnConnectInvitationJoin(null);
			} break;
		case Phase.NotFoundInviter: {
				OpenSystemWindowNotFoundInviter();
				SetPhase(Phase.WaitNotFoundInviter);
			} break;
		case Phase.BeFriend: {
				ActivateWindow();
				SetPhase(Phase.WaitWindowProc);
				if(m_InviterIcon != null) {
					m_InviterIcon.Update();
				}
			} break;
		case Phase.EnableLater: {
				OnInputEnable();
				ActivateWindow();
				SetPhase(Phase.WaitWindowProc);
			} break;
		case Phase.SuccessBeFirstFriend: {
				OpenSystemWindowSuccessBeFirstFriend();
				SetPhase(Phase.WaitSuccessBeFirstFriend);
				appPlayerPrefs.playerData.is_beginner = false;
			} break;
		case Phase.FailureBeFirstFriend: {
				OpenSystemWindowFailureBeFirstFriend();
				SetPhase(Phase.WaitFailureBeFirstFriend);
			} break;
		case Phase.End: {
				OnTouchClose(null);
				SetPhase(Phase.PostEnd);
			} break;
		case Phase.PostEnd: {
			} break;
		case Phase.WaitWindowProc : {
				if(m_InviterIcon != null) {
					m_InviterIcon.Update();
				}
			} break;
		case Phase.WaitConnect:
		case Phase.WaitNotFoundInviter:
		case Phase.WaitSuccessBeFirstFriend:
		case Phase.WaitFailureBeFirstFriend:
		default: break;
		}
	}
	
	protected override void StateMain_End(sysStateMachine state) {
		base.StateMain_End(state);
	}

	private class InviterIcon 
	{
		private appUICharaDataIcon	m_DataIcon;
		private appUILuckIcon		m_LuckIcon;
		private UILabel				m_Name;
		private UILabel				m_Title;
		private UILabel				m_Rank;
		private UILabel				m_FriendCode;
		private UILabel				m_LoginAt;
		
		private GameObject m_IsBeginer;
		
		public InviterIcon(GameObject root) 
		{
			GameObject obj = null;

			m_DataIcon = new appUICharaDataIcon(NGUIUtil.FindChildAll(root, "Chara", true), appUICharaDataIcon.IconType.LIST);
			appUICharaIcon icon = m_DataIcon.charaIcon;
			if(icon != null) {
				icon.SetIconObjects(
					"Chara",
					"BG",
					"Attribute",
					"Weapon",
					"LightBG",
					"Frame",
					"FrameRainbow"
				);
			}
			m_DataIcon.SetLevelLabel("LvLabel");
			m_DataIcon.SetLvMaxObject("Max");
			m_DataIcon.SetLvMaxWithTas("MaxRainbow");
			
			m_LuckIcon = new appUILuckIcon(NGUIUtil.FindChildAll(root, "Luck", true), false);
			if(m_LuckIcon != null) {
				m_LuckIcon.SetBack("LuckSprite");
				m_LuckIcon.SetBackMax("LuckMaxSprite");
				m_LuckIcon.SetLuckLabel("LuckLabel");
				m_LuckIcon.SetLuckMax("LuckMax");
				m_LuckIcon.SetExtLuckLabel("ExtLuck");
			}
			
			m_Name = NGUIUtil.FindChildComponentAll<UILabel>(root, "PlayerName", true);
			
			obj = NGUIUtil.FindChildAll(root, "Title", true);
			if(obj != null) {
				m_Title = NGUIUtil.FindChildComponentAll<UILabel>(obj, "Name", true);
			}
			obj = NGUIUtil.FindChildAll(root, "RankObj", true);
			if(obj != null) {
				m_Rank = NGUIUtil.FindChildComponentAll<UILabel>(obj, "Value", true);
			}
			obj = NGUIUtil.FindChildAll(root, "IdObj", true);
			if(obj != null) {
				m_FriendCode = NGUIUtil.FindChildComponentAll<UILabel>(obj, "Value", true);
			}
			obj = NGUIUtil.FindChildAll(root, "LastPlay", true);
			if(obj != null) {
				m_LoginAt = NGUIUtil.FindChildComponentAll<UILabel>(obj, "Value", true);
			}
			
			
			obj = NGUIUtil.FindChildAll(root, "BeginnerIcon", true);
			if(obj != null) {
				m_IsBeginer = obj;
				m_IsBeginer.SetActive(false);
			}
		}
		
		public void Update() 
		{
			if(m_DataIcon != null) {
				if(!m_DataIcon.isIconSetuped) {
					m_DataIcon.Update();
				}
			}
		}
		
		public void Release() 
		{
			if(m_DataIcon != null) {
				m_DataIcon.Release();
			}
		}

		public void SetPlayerData(appNetworkElement.DataUserSummary data)
		{
			SetName(data.name);
			SetRank(data.rank);
			SetLoginAt(appUIUtil.ConvTimeAgoToString(appNetworkUtil.GetDifTime(data.login_at), false));
			SetFriendCode(data.friend_code);

			appNetworkElement.DataChara dataChara = data.leader_user_char;
			SetId(dataChara.char_id);
			SetLevel((int)dataChara.level, (int)dataChara.extend_hp, (int)dataChara.extend_attack, (int)dataChara.extend_speed);
			SetLuck(dataChara.luck, dataChara.bonus_luck, dataChara.extend_luck);
			SetTitle(string.Empty);
		}
		
		private void SetId(int id)
		{
			if (m_DataIcon != null) {
				m_DataIcon.SetCharaParamId(id, true);
			}
		}
		
		private void SetLevel(int value, float extHp, float extAtk, float extSpd)
		{
			if(m_DataIcon != null) {
				m_DataIcon.SetLevel(value);
				m_DataIcon.CheckAndActivateLvMaxWithTas(extHp, extAtk, extSpd);
			}
		}
		
		private void SetName(string name)
		{
			if(m_Name != null) {
				m_Name.text = name;
			}
		}
		
		private void SetTitle(string title)
		{
			if(m_Title != null) {
				m_Title.text = title;
			}
		}
		
		private void SetRank(int value)
		{
			if(m_Rank != null) {
				m_Rank.text = value.ToString();
			}
		}
		
		private void SetFriendCode(long value)
		{
			if(m_FriendCode != null) {
				m_FriendCode.text = value.ToString();
			}
		}
		
		private void SetLuck(int luck, int bonus, int ext)
		{
			if(m_LuckIcon != null) {
				m_LuckIcon.SetLuckValue(luck, bonus, ext);
			}
		}
		
		private void SetLoginAt(string text)
		{
			if(m_LoginAt != null) {
				m_LoginAt.text = text;
			}
		}
	}

	public void SetResume() 
	{
		appDebugMenu.LogWarning("invite view set resume");
		m_IsResume = true;
	}

	private bool m_IsResume = false;

	private void MainProc_WaitURLScheme(sysStateMachine state)
	{
		if(!NGUILoading.HasInstance()) {
			NGUILoading.Create("loading");
		}
		
		if(!m_IsResume) {
			return;
		}

		int inviteProc = PlayerPrefs.GetInt("inviteProc", -1);
		if(inviteProc == 1) {
			string key = "invitation";
			string code = PlayerPrefs.GetString(key);
			appPlayerPrefs.SetInvitatePlayerFriendCode(code);
			PlayerPrefs.DeleteKey(key);
			PlayerPrefs.DeleteKey("inviteProc");
			SetPhase(Phase.ConnectInvitationJoin);
		} else if(inviteProc > 1) {
			PlayerPrefs.DeleteKey("inviteProc");
			SetPhase(Phase.NotFoundInviter);
		} else {
			if(state.time > 15f) {
				SetPhase(Phase.NotFoundInviter);
			}
		}

		if(m_Phase != Phase.WaitURLScheme) {
			if(NGUILoading.HasInstance()) {
				NGUILoading.Destroy();
			}
		}
	}

	private void StateFirstFriendDesc_Begin(sysStateMachine state)
	{
		viewController.Push("firstFriend", new appHomeFirstFriendDescriptionView("firstFriend"));
	}
	
	private void StateFirstFriendDesc_Main(sysStateMachine state)
	{
		appHomeFirstFriendDescriptionView view = viewController.GetCurrentView() as appHomeFirstFriendDescriptionView;
		if (view == null) {
			state.RequestState("main");
		}
	}
}
