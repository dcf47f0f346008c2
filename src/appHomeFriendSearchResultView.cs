/*
 * Shows the result of a friend search and lets the user send that person a friend application. On
 * load it reads the first found user from appHomeParams and fills a nested UIPlayer panel with
 * their name, rank, last login and leader character. The view moves through the base class's load,
 * open, main and close states. StateLoad_End builds the button container, the open/close
 * controller and the player panel, and the open and close states then depend on them. Pressing
 * prefer sends a friend-apply request through appNetwork, showing a loading overlay and disabling
 * input. On success a confirmation window rolls back to "friendSearch". If the other user has
 * already sent a request, a window offers to accept it instead; success stores the updated friend
 * lists and opens the friend list.
 */
using UnityEngine;
using System;

public class appHomeFriendSearchResultView : sysViewBase {
  /// <summary>
  /// Queued in StateLoad_Main only after the character icon atlas has finished loading, and stored
  /// under this view's id.
  /// </summary>
  private readonly string RESOURCE_PATH = "Prefabs/UI/Friend/Panel_FriendSearchResult.prefab";
  private appUIButtonContainer			 m_BtnContainer;
  private appUiOpenCloseController	 m_OpenClose;
  private UIPlayer                   m_UIPlayer;
  /// <summary>
  /// Target of both the apply and the accept requests; set only when a found user exists, so it
  /// keeps the default 0 otherwise.
  /// </summary>
  private Int64                      m_TargetId;
  /// <summary>
  /// Kept after setup so OnError can put the user's name into the already-received message.
  /// </summary>
  private appNetworkElement.DataUserSummary m_FoundUserSummary;

  //=========================================================================
  public appHomeFriendSearchResultView(string id)
  : base(id) {
  }

  //---------------------------------------------------
  private enum TouchEvent {
    RETURN,
    PREFER,
    /// <summary>
    /// Used only as the slot count passed to touchEvent.Initialize, so it must stay last.
    /// </summary>
    MAX,
  }

	//-------------------------------------------------------------------------
	// 初期化 : ボタン・パラメータの設定を行う
	//-------------------------------------------------------------------------
	public override void Initialize(sysViewController controller) {
		base.Initialize(controller);
		// The table is sized by MAX so both the RETURN and PREFER ids index valid slots.
		touchEvent.Initialize((int)TouchEvent.MAX);
		
		touchEvent.SetProcess((int)TouchEvent.RETURN, (int)TouchEvent.RETURN, OnTouchReturn);
		// PREFER is dispatched to OnPrefer; BindEvent routes Btn_Prefer to this id.
		touchEvent.SetProcess((int)TouchEvent.RETURN, (int)TouchEvent.PREFER, OnPrefer);
	}

  //---------------------------------------------
  public override void Update() {
   base.Update();
    // Stays null until StateLoad_End has run Setup and found a "Player" child, so frames before
    // that skip it.
    if (m_UIPlayer != null) {
      m_UIPlayer.Update();
    }
  }
  
	//---------------------------------------------
	private void Setup () {
		// Both steps search under m_BtnContainer.RootObject, so they can only run after
		// StateLoad_End has created the container.
		ObjectsSetup();
		BindEvent();
	}
	
	//---------------------------------------------
	private void ObjectsSetup() {
    // If the prefab has no "Player" child, no panel is built, and Update and Release skip it.
    GameObject pParent = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Player", true);
    if (pParent != null) {
      UIPlayer pUi = new UIPlayer(pParent);
      if (pUi != null) {
        appNetworkElement.DataUserSummary[] pFound = appHomeParams.Instance.GetFoundFriends();
        // Only the first found user is shown. With a null or empty array, the labels keep their
        // prefab text and m_TargetId stays 0.
        if (pFound != null && pFound.Length > 0)  {
          m_FoundUserSummary = pFound[0];
          m_TargetId = pFound[0].id;

          pUi.SetName(m_FoundUserSummary.name);
          pUi.SetRank(m_FoundUserSummary.rank);
          // login_at is turned into an elapsed-time value by GetDifTime, then into display text by
          // ConvTimeAgoToString.
          pUi.SetLoginAt(appUIUtil.ConvTimeAgoToString(appNetworkUtil.GetDifTime(m_FoundUserSummary.login_at), false));
          // The leader character supplies the icon id, the level and the luck values shown on the
          // panel.
          appNetworkElement.DataChara pChara = m_FoundUserSummary.leader_user_char;
          pUi.SetId(pChara.char_id);
          // The extension stats are cast to int here and widened back to float by
          // UIPlayer.SetLevel for the max-level check.
          pUi.SetLevel((int)pChara.level, (int)pChara.extend_hp, (int)pChara.extend_attack, (int)pChara.extend_speed);
          pUi.SetLuck(pChara.luck, pChara.bonus_luck, pChara.extend_luck);

          // The title label is always cleared.
          pUi.SetTitle(string.Empty);
        }

        // The panel is kept even when no user was found, so Update and Release still drive its
        // character icon.
        m_UIPlayer = pUi;
      }
    }
	}
	
	//---------------------------------------------
	private void BindEvent() {
    m_BtnContainer.BindButtonToEvent("Btn_Return", (int)TouchEvent.RETURN, "btnBack");
    // Return and Cancel both raise RETURN with the "btnBack" sound. Prefer is bound without a
    // sound because OnPrefer plays "btnNext" itself.
    m_BtnContainer.BindButtonToEvent("Btn_Cancel", (int)TouchEvent.RETURN, "btnBack");
    m_BtnContainer.BindButtonToEvent("Btn_Prefer", (int)TouchEvent.PREFER);
	}

	//---------------------------------------------
	public override void Release () {
		// Resources are released in this order: button container, player panel, base, then the
		// atlas.
		if(m_BtnContainer != null) {
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
    if (m_UIPlayer != null) {
      m_UIPlayer.Release();
      m_UIPlayer = null;
    }
		base.Release();

    // Balances the AtlasLoad made in StateLoad_Begin.
    appUIAtlasContainer.instance.Unload("atlas_charactericondivision");
	}
	
	//-------------------------------------------------------------------------
	// 読込
	//-------------------------------------------------------------------------
	protected override void StateLoad_Begin (sysStateMachine state) {
    // Starts the atlas load; StateLoad_Main polls IsBusy before requesting the prefab.
    appUIAtlasContainer.instance.AtlasLoad("atlas_charactericondivision", true);
	}

	//---------------------------------------------
	protected override void StateLoad_Main (sysStateMachine state) {
		// proc 0 waits each frame for the atlas and queues the prefab once. From proc 10 on, every
		// call goes to the base load handling.
		switch (state.proc) {
		case 0:
      if (!appUIAtlasContainer.instance.IsBusy()) {
        // StateLoad_End looks the request up by the same GetId() key.
        m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, RESOURCE_PATH));

        state.proc = 10; // NEXT
      }
			break;

    case 10:
      base.StateLoad_Main(state);
      break;
		}
	}
	
	//---------------------------------------------
	protected override void StateLoad_End (sysStateMachine state) {
		var request = m_Requests.Get(GetId());		
    if(request != null) {
      m_BtnContainer = appUIUtil.SetupButtonContainer(m_Requests.Get(GetId()), GetId());
      m_OpenClose = new appUiOpenCloseController();
      m_OpenClose.Initialize(m_BtnContainer.RootObject);

      // Must run after the container exists, because ObjectsSetup and BindEvent look up children
      // of its root object.
      Setup();
      // The root stays hidden until StateOpen_Begin activates it.
      m_BtnContainer.RootObject.SetActive(false);
    }
  }
	
	//-------------------------------------------------------------------------
	// 開く
	//-------------------------------------------------------------------------
	protected override void StateOpen_Begin (sysStateMachine state) {
    m_BtnContainer.RootObject.SetActive(true);
		m_OpenClose.Open();

    // After Open(), the OPEN tween group is played forward; a missing group is skipped.
    var items = m_OpenClose.TweenList.GetGroup((int)appUiOpenCloseController.TweenID.OPEN);
    if(items != null) {
      items.Play(true);
    }
	}
	
	//---------------------------------------------
	protected override void StateOpen_Main (sysStateMachine state) {
		// Polled each frame; the view moves to "main" once the open animation reports it has
		// finished.
		if(m_OpenClose.IsOpened) {
			state.RequestState("main");
		}
	}
	
	//---------------------------------------------
	protected override void StateOpen_End (sysStateMachine state) {
		m_OpenEnd = true;
	}
	
	//-------------------------------------------------------------------------
	// 閉じる
	//-------------------------------------------------------------------------
	protected override void StateClose_Begin (sysStateMachine state) {
		m_OpenClose.Close();
	}
	
	//---------------------------------------------
	protected override void StateClose_Main (sysStateMachine state) {
		if(m_OpenClose.IsClosed) {
			state.RequestState("idle");
		}
	}
	
	//---------------------------------------------
	protected override void StateClose_End (sysStateMachine state) {
		m_CloseEnd = true;
    // The root is hidden only after the close animation has finished in StateClose_Main.
    m_BtnContainer.RootObject.SetActive(false);
	}

  //-------------------------------------------------------------------------
  // 決定
  //-------------------------------------------------------------------------
  private bool OnPrefer(sysEventController.Message msg) {
    // Uses the id captured in ObjectsSetup; with no found user this is 0.
    appNetElm_FriendApply elm = new appNetElm_FriendApply(
      new appNetElm_FriendApply.Request() {
        target_user_id = m_TargetId
      }
    );

    if (elm != null) {
      // Callbacks are attached before the element is queued. OnErrorBegin removes the overlay and
      // OnError restores input.
      elm.OnSuccess = OnSuccess;
      elm.OnErrBegin = OnErrorBegin;
      elm.OnError = OnError;

      appNetwork.instance.RequestAdd(elm);

      // The overlay is created only if none exists. OnSuccess and OnErrorBegin destroy it.
      if (!NGUILoading.HasInstance()) {
        NGUILoading.Create("connecting");
      }
      // Input stays disabled until OnSuccess or OnError re-enables it.
      OnInputDisable();
      appSoundManager.instance.PlaySE("btnNext");
    }

    return false;
  }

  //---------------------------------------------------
  private void OnPreferEnd () {
    // Runs from the success window's button and returns the view stack to the "friendSearch"
    // entry.
    viewController.Rollback("friendSearch");
  }

  //---------------------------------------------------
  private void OnSuccess(appNetworkElement elm) {

    // Single-button window; its title and message come from the UI Friend/Search message set.
    appCommonWindowView v = new appCommonWindowView("friendRequest", appCommonWindowView.WindowType.SINGLE);
    if (v != null) {
      appMessageParam.MessageSet mset = appMessageParam.GetMessageSet(
                                appMessageParam.Category.UI,
                                "Friend",
                                "Search");
      if (mset != null) {
        v.SetTitle(mset.GetString("applyTitle"));
        v.SetMessage(mset.GetString("applyMsg"));
      }

      var okStr = appLocalMessageParam.GetString(
                                appLocalMessageParam.Category.COMMON,
                                "System",
                                "base",
                                "ok");
      v.SetButtonLabel(okStr, 0);
      // Closing the window with its button leads to OnPreferEnd.
      v.SetOnSingle(OnPreferEnd);
      viewController.Push(v.GetId(), v);
    }

    // The overlay is removed and input restored after the window has been pushed.
    if (NGUILoading.HasInstance()) { NGUILoading.Destroy(); }
    OnInputEnable();
  }

  //---------------------------------------------------
  private void OnErrorBegin() {
    // Only the overlay is handled here; input is restored in OnError.
    if (NGUILoading.HasInstance()) { NGUILoading.Destroy(); }
  }

  //---------------------------------------------------
  private void OnError(appNetworkElement elm) {
    var res = elm.GetResponse<appNetworkElement.ResponseCommon>();
    // Only FRIEND_ALREADY_RECEIVED opens a window. Any other status, or no response, just
    // re-enables input below.
    if (res != null && res.resultStatus == appNetwork.ResultStatus.FRIEND_ALREADY_RECEIVED) {
      appCommonWindowView v = new appCommonWindowView("friendRequest", appCommonWindowView.WindowType.SINGLE);
      if (v != null) {
        string msg;
        appMessageParam.MessageSet mset = appMessageParam.GetMessageSet(
                                  appMessageParam.Category.UI,
                                  "Friend",
                                  "Search");
        if (mset != null) {
          v.SetTitle(mset.GetString("isApplyTitle"));
          msg = mset.GetString("isApplyMsg");
          // Replaces every "<n>" placeholder in the text with the found user's name.
          msg = msg.Replace("<n>", m_FoundUserSummary.name);
          v.SetMessage(msg);
        }

        // The OK label comes from the common local message set, unlike the title and message.
        appMessageParam.MessageSet mset2 = appLocalMessageParam.GetMessageSet(
                                  appLocalMessageParam.Category.COMMON,
                                  "System",
                                  "base");
        if (mset2 != null) {
          v.SetButtonLabel(mset2.GetString("ok"), 0);
        }
          
        // Pressing OK sends an accept request for the same target instead of a new application.
        v.SetOnSingle(OnReceivedAccept);
        viewController.Push(v.GetId(), v);
      }    
    } 

    // Runs whether or not a window was shown.
    OnInputEnable();
  }

  //---------------------------------------------------
  private void OnReceivedAccept() {
    // Accepts the request from the user in m_TargetId.
    appNetElm_FriendAccept elm = new appNetElm_FriendAccept(
      new appNetElm_FriendAccept.Request() {
        friend_id = m_TargetId
      }
    );

    if (elm != null) {
      // Stores the friend list and the pending received requests from the response before
      // navigating.
      elm.OnSuccess = (appNetworkElement _elm) => {
        var res = _elm.GetResponse<appNetElm_FriendAccept.Response>();
        if (res != null) {
          // 現在のフレンドデータ取得
          appPlayerPrefs.SetBuddyFriend(res.friend_list);

          // 申請中のフレンドデータ取得
          appPlayerPrefs.receivedFriendDatas = res.receiverd_friend_request_list;
        }

        // Rolls back to "friendTop", then opens the friend list in LIST mode on top of it.
        viewController.Rollback("friendTop");
        viewController.ClosePush("friendList", new appHomeFriendListView("friendList", appHomeFriendListView.ViewMode.LIST));

        if (NGUILoading.HasInstance()) {
          NGUILoading.Destroy();
        }
        OnInputEnable();
      };

      // As with the apply request, the error path first removes the overlay.
      elm.OnErrBegin = () => {
        if (NGUILoading.HasInstance()) {
          NGUILoading.Destroy();
        }
      };

      // Only input is restored on failure; no message window is shown here.
      elm.OnError = (appNetworkElement _elm) => {
        OnInputEnable();
      };

      appNetwork.instance.RequestAdd(elm);

      if (!NGUILoading.HasInstance()) {
        NGUILoading.Create("connecting");
      }
      // Input stays disabled until one of the callbacks above re-enables it.
      OnInputDisable();
    }
  }

  //---------------------------------------------------------
  private class UIPlayer {
    /// <summary>
    /// Each widget reference is looked up once by child name in the constructor. Any that is not
    /// found stays null, and its setter then does nothing.
    /// </summary>
    private appUICharaDataIcon m_DataIcon;
    private appUILuckIcon m_LuckIcon;
    private UILabel m_Name;
    private UILabel m_Title;
    private UILabel m_Rank;
    private UILabel m_LoginAt;
    private GameObject m_IsBeginer;

    public UIPlayer(GameObject root) {
      GameObject pObj = null;
      // Chara情報
      m_DataIcon = new appUICharaDataIcon(
                          NGUIUtil.FindChildAll(root, "Chara", true),
                          appUICharaDataIcon.IconType.LIST);

      appUICharaIcon pIcon = m_DataIcon.charaIcon;
      if (pIcon != null) {
        // Passes the names of the icon's child parts; the last one is empty.
        pIcon.SetIconObjects("Chara", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow", string.Empty);
      }
      m_DataIcon.SetLevelLabel("LvLabel");
      m_DataIcon.SetLvMaxObject("Max");
      m_DataIcon.SetLvMaxWithTas("MaxRainbow");

      // 運情報
      m_LuckIcon = new appUILuckIcon(
                          NGUIUtil.FindChildAll(root, "Luck", true),
                          false);
      if (m_LuckIcon != null) {
        m_LuckIcon.SetBack("LuckSprite");
        m_LuckIcon.SetBackMax("LuckMaxSprite");
        m_LuckIcon.SetLuckLabel("LuckLabel");
        m_LuckIcon.SetLuckMax("LuckMax");
        m_LuckIcon.SetExtLuckLabel("ExtLuck");
      }  

      // The name label sits directly under root, while the title, rank and last-play labels are
      // found inside their named parent objects.
      m_Name =    NGUIUtil.FindChildComponentAll<UILabel>(root, "PlayerName", true);
      pObj =      NGUIUtil.FindChildAll(root, "Title", true);
      if (pObj != null) {
        m_Title =   NGUIUtil.FindChildComponentAll<UILabel>(pObj, "Name", true);
      }
      pObj =      NGUIUtil.FindChildAll(root, "Rank", true);
      if (pObj != null) {
        m_Rank =    NGUIUtil.FindChildComponentAll<UILabel>(pObj, "Value", true);
      }
      pObj = NGUIUtil.FindChildAll(root, "LastPlay", true);
      if (pObj != null) {
        m_LoginAt = NGUIUtil.FindChildComponentAll<UILabel>(pObj, "Value", true);
      }
      pObj = NGUIUtil.FindChildAll(root, "BeginnerIcon", true);
      if (pObj != null) {
        m_IsBeginer = pObj;
        // The beginner icon is hidden when found, and nothing in this view shows it again.
        m_IsBeginer.SetActive(false);
      }
    }

    //---------------------------------------------------------
    public void Update() {
      if (m_DataIcon != null) {
        m_DataIcon.Update();
      }
    }

    //---------------------------------------------------------
    public void Release() {
      // Only the data icon is released; the labels belong to the prefab hierarchy.
      if (m_DataIcon != null) {
        m_DataIcon.Release();
      }
    }

    //---------------------------------------------------------
    public void SetId(int id) {
      if (m_DataIcon != null) {
        m_DataIcon.SetCharaParamId(id, true);
      }
    }

    //---------------------------------------------------------
    public void SetLevel(int value, float extHp, float extAtk, float extSpd) {
      if (m_DataIcon != null) { 
        m_DataIcon.SetLevel(value);
        // The extension stats are checked against the object registered with SetLvMaxWithTas
        // ("MaxRainbow").
        m_DataIcon.CheckAndActivateLvMaxWithTas(extHp, extAtk, extSpd); 
      } 
    }

    //---------------------------------------------------------
    public void SetName(string name) {
      if (m_Name != null) { m_Name.text = name; }
    }

    //---------------------------------------------------------
    public void SetTitle(string title) {
      if (m_Title != null) { m_Title.text = title; }
    }

    //---------------------------------------------------------
    public void SetRank(int value) {
      if (m_Rank != null) { m_Rank.text = value.ToString(); }
    }

    //---------------------------------------------------------
    public void SetLuck(int luck, int bonus, int ext) {
      if (m_LuckIcon != null) {
        m_LuckIcon.SetLuckValue(luck, bonus, ext);
      }
    }

    //---------------------------------------------------------
    public void SetLoginAt(string text) {
      if (m_LoginAt != null) { m_LoginAt.text = text; }
    }

    //---------------------------------------------------------
    public long GetId() {
      // Returns the data icon's friendId, or 0 when there is no data icon.
      return m_DataIcon != null ? m_DataIcon.friendId : 0;
    }
  }
}
