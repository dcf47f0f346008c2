using UnityEngine;

/// <summary>
/// Friend screen listing either the player's friends (LIST), who can be removed, or the friend
/// requests received (REQUEST), which can be accepted or refused. The lists come from /friend/list.
/// </summary>
public class appHomeFriendListView : sysViewBase {
  public enum ViewMode {
    LIST,     // フレンド一覧
    REQUEST,  // 申請一覧
  }

  private readonly string RESOURCE_PATH = "Prefabs/UI/Friend/Panel_FriendList.prefab";
  private appUIButtonContainer       m_BtnContainer;
  private appUiOpenCloseController   m_OpenClose;
  private ViewMode                   m_Mode;
  /// <summary>
  /// Rows are built by index from this array. SelectTarget checks the index a button carries
  /// against it.
  /// </summary>
  private appNetworkElement.DataFriend[] m_Friends;
  /// <summary>
  /// Set by the last tapped row. OnRemoveYes reads it after the confirm window closes.
  /// </summary>
  private long                       m_TargetId;

  //=========================================================================
  public appHomeFriendListView(string id, ViewMode mode)
  : base(id) {
    m_Mode = mode;
  }

  //---------------------------------------------------
  private enum TouchEvent {
    RETURN,
    ACCEPT,
    REFUSE,
    REMOVE,
    MAX,
  }

	//-------------------------------------------------------------------------
	// 初期化 : ボタン・パラメータの設定を行う
	//-------------------------------------------------------------------------
	public override void Initialize(sysViewController controller) {
		base.Initialize(controller);
		// Sized to MAX so every TouchEvent value has a slot.
		touchEvent.Initialize((int)TouchEvent.MAX);

		touchEvent.SetProcess((int)TouchEvent.RETURN, (int)TouchEvent.RETURN, OnTouchReturn);
		touchEvent.SetProcess((int)TouchEvent.RETURN, (int)TouchEvent.ACCEPT, OnAccept);
		touchEvent.SetProcess((int)TouchEvent.RETURN, (int)TouchEvent.REFUSE, OnRefuse);
		touchEvent.SetProcess((int)TouchEvent.RETURN, (int)TouchEvent.REMOVE, OnRemove);
	}

	//---------------------------------------------
	private void Setup () {
    // LIST reads the stored friends and REQUEST the received requests. The /friend/list call
    // during load refreshes both when it succeeds.
    m_Friends = (m_Mode == ViewMode.LIST) ? appPlayerPrefs.GetFriends() : appPlayerPrefs.receivedFriendDatas;
    // A null list counts as empty.
    int num = (m_Friends != null) ? m_Friends.Length : 0;

    // One template "Item" row is duplicated per friend; an empty list hides it and shows "Empty".
    GameObject item = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Item", true);
    GameObject[] rows = (item != null) ? appUIUtil.DuplicateObject(item, num) : null;
    for (int i = 0; rows != null && i < rows.Length; i++) {
      // Names run Item01, Item02 and on, one per friend.
      rows[i].name = "Item" + (i + 1).ToString("00");
      rows[i].transform.localPosition = Vector3.down * i;
      SetupRow(rows[i], m_Friends[i], i);
    }

    GameObject empty = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Empty", true);
    if (empty != null) {
      empty.SetActive(num == 0);
    }

    // Inactive grids are included, so every grid lays out the duplicated rows.
    UIGrid[] grids = m_BtnContainer.RootObject.GetComponentsInChildren<UIGrid>(true);
    foreach (var grid in grids) {
      grid.Reposition();
    }

    m_BtnContainer.BindButtonToEvent("Btn_Return", (int)TouchEvent.RETURN, "btnBack");
	}

	//---------------------------------------------
	private void SetupRow(GameObject row, appNetworkElement.DataFriend friend, int index) {
    appNetworkElement.DataUserSummary user = friend.friend_user;
    SetLabel(row, "PlayerName", user.name);
    SetLabel(NGUIUtil.FindChildAll(row, "Rank", true), "Value", user.rank.ToString());
    SetLabel(NGUIUtil.FindChildAll(row, "LastPlay", true), "Value",
             appUIUtil.ConvTimeAgoToString(appNetworkUtil.GetDifTime(user.login_at), false));

    // A listed friend is no longer new once shown.
    if (m_Mode == ViewMode.LIST) {
      // Clearing the flag per row means every friend shown in the list is marked as seen.
      appPlayerPrefs.ChangeFriendFlagNewOff(user.id);
    }

    // Only the current mode's buttons are shown. Hidden buttons are never bound.
    BindRowButton(row, "Btn_Accept", TouchEvent.ACCEPT, index, m_Mode == ViewMode.REQUEST);
    BindRowButton(row, "Btn_Refuse", TouchEvent.REFUSE, index, m_Mode == ViewMode.REQUEST);
    BindRowButton(row, "Btn_Remove", TouchEvent.REMOVE, index, m_Mode == ViewMode.LIST);
	}

	//---------------------------------------------
	private void SetLabel(GameObject root, string name, string text) {
    // A missing root or label is skipped, so a row without that field still builds.
    UILabel label = (root != null) ? NGUIUtil.FindChildComponentAll<UILabel>(root, name, true) : null;
    if (label != null) {
      label.text = text;
    }
	}

	//---------------------------------------------
	private void BindRowButton(GameObject row, string name, TouchEvent ev, int index, bool active) {
    UIButton button = NGUIUtil.FindChildComponentAll<UIButton>(row, name, true);
    if (button == null) {
      return;
    }
    button.gameObject.SetActive(active);
    if (active) {
      UIButtonViewMessage message = m_BtnContainer.BindButtonToEvent(button, (int)ev, "btnNext");
      if (message != null) {
        // The row index travels with the message, and SelectTarget reads it back.
        message.values.SetField("index", index);
      }
    }
	}

	//---------------------------------------------
	public override void Release () {
		// Null check lets Release run before loading has built the container.
		if(m_BtnContainer != null) {
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
		base.Release();
	}

	//-------------------------------------------------------------------------
	// 読込
	//-------------------------------------------------------------------------
	protected override void StateLoad_Main (sysStateMachine state) {
		switch (state.proc) {
		case 0:
      // The list is fetched first so the rows show the server's current friends and requests.
      CallFriendListApi(state);
      // Step 5 does nothing. The network callbacks set proc to 10.
      state.proc = 5;
      break;

    case 5:
      // Waits for the /friend/list callback, which moves on to step 10 either way.
      break;

    case 10:
      // The prefab is requested only after /friend/list has answered, with either success or
      // error.
      m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, RESOURCE_PATH));
      state.proc = 20;
      break;

    case 20:
      // Once the prefab is queued, the base class handles the rest of the load.
      base.StateLoad_Main(state);
      break;
		}
	}

	//---------------------------------------------
	protected override void StateLoad_End (sysStateMachine state) {
    var request = m_Requests.Get(GetId());
    // Setup needs the container, so it runs here, once the prefab has loaded.
    if(request != null) {
      m_BtnContainer = appUIUtil.SetupButtonContainer(request, GetId());
      m_OpenClose = new appUiOpenCloseController();
      m_OpenClose.Initialize(m_BtnContainer.RootObject);

      Setup();
      // The panel stays hidden until StateOpen_Begin turns it on.
      m_BtnContainer.RootObject.SetActive(false);
    }
  }

	//---------------------------------------------
	private void CallFriendListApi(sysStateMachine state) {
    appNetElm_FriendList api = new appNetElm_FriendList();
    // Removes the indicator shown below when the connection ends, whatever the result.
    api.OnCnctEnd = () => {
      if (NGUILoading.HasInstance()) {
        NGUILoading.Destroy();
      }
    };
    // An error keeps the stored lists, so the screen still opens.
    api.OnError = (appNetworkElement elm) => {
      state.proc = 10;
    };
    api.OnSuccess = (appNetworkElement elm) => {
      // Stores the response so Setup reads the fresh lists.
      SetFriendList(api.GetResponse<appNetElm_FriendList.Response>());
      state.proc = 10;
    };
    // An indicator shown by another caller is reused.
    if (!NGUILoading.HasInstance()) {
      NGUILoading.Create("connecting", true);
    }
    appNetwork.instance.RequestAdd(api);
	}

	//---------------------------------------------
	private void SetFriendList(appNetElm_FriendList.Response res) {
    // A null response leaves the stored lists as they were.
    if (res != null) {
      appPlayerPrefs.SetBuddyFriend(res.friend_list);
      appPlayerPrefs.receivedFriendDatas = res.receiverd_friend_request_list;
    }
	}

	//-------------------------------------------------------------------------
	// 開く
	//-------------------------------------------------------------------------
	protected override void StateOpen_Begin (sysStateMachine state) {
    // Activated before Open so the open animation can be seen.
    m_BtnContainer.RootObject.SetActive(true);
		m_OpenClose.Open();
	}

	//---------------------------------------------
	protected override void StateOpen_Main (sysStateMachine state) {
		// Stays in the open state until the animation finishes, then moves to main.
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
    // Hidden after the close animation so the panel is not left on screen while idle.
    m_BtnContainer.RootObject.SetActive(false);
	}

  //-------------------------------------------------------------------------
  // 操作
  //-------------------------------------------------------------------------
  private bool SelectTarget(sysEventController.Message msg) {
    // A missing index reads as -1 and fails the range check.
    int index = msg.valueList.GetFieldInt("index", -1);
    if (m_Friends == null || index < 0 || index >= m_Friends.Length) {
      return false;
    }
    // The user id is kept rather than the index, because the confirm window for remove comes
    // before the request is sent.
    m_TargetId = m_Friends[index].friend_user.id;
    return true;
  }

  //---------------------------------------------------
  private bool OnAccept(sysEventController.Message msg) {
    if (SelectTarget(msg)) {
      appNetElm_FriendAccept elm = new appNetElm_FriendAccept(
        new appNetElm_FriendAccept.Request() { friend_id = m_TargetId });
      elm.OnSuccess = (appNetworkElement e) => {
        var res = e.GetResponse<appNetElm_FriendAccept.Response>();
        // The lists from the response are stored before Reopen, so the new view has them even if
        // its own /friend/list call fails.
        if (res != null) {
          appPlayerPrefs.SetBuddyFriend(res.friend_list);
          appPlayerPrefs.receivedFriendDatas = res.receiverd_friend_request_list;
        }
        Reopen();
      };
      Request(elm);
    }
    return false;
  }

  //---------------------------------------------------
  private bool OnRefuse(sysEventController.Message msg) {
    if (SelectTarget(msg)) {
      // Refuse takes an array of ids. Here it holds only the selected friend.
      appNetElm_FriendRefuse elm = new appNetElm_FriendRefuse(
        new appNetElm_FriendRefuse.Request() { friend_ids = new long[] { m_TargetId } });
      elm.OnSuccess = (appNetworkElement e) => {
        var res = e.GetResponse<appNetElm_FriendRefuse.Response>();
        if (res != null) {
          appPlayerPrefs.SetBuddyFriend(res.friend_list);
          appPlayerPrefs.receivedFriendDatas = res.receiverd_friend_request_list;
        }
        Reopen();
      };
      Request(elm);
    }
    return false;
  }

  //---------------------------------------------------
  private bool OnRemove(sysEventController.Message msg) {
    if (!SelectTarget(msg)) {
      return false;
    }
    // Removing asks first; only "yes" sends /friend/unfriend.
    appCommonWindowView v = new appCommonWindowView("friendRemove", appCommonWindowView.WindowType.DOUBLE);
    appMessageParam.MessageSet mset = appLocalMessageParam.GetMessageSet(
                              appLocalMessageParam.Category.COMMON,
                              "System",
                              "base");
    if (mset != null) {
      // Without the message set, the buttons keep their default labels.
      v.SetButtonLabel(mset.GetString("yes"), (int)appCommonWindowView.ButtonIndex.DOUBLE_YES);
      v.SetButtonLabel(mset.GetString("no"), (int)appCommonWindowView.ButtonIndex.DOUBLE_NO);
    }
    // Only the left button, yes, has a handler here.
    v.SetOnDoubleLeft(OnRemoveYes);
    viewController.Push(v.GetId(), v);
    return false;
  }

  //---------------------------------------------------
  private void OnRemoveYes() {
    appNetElm_FriendUnfriend elm = new appNetElm_FriendUnfriend(
      new appNetElm_FriendUnfriend.Request() { friend_id = m_TargetId });
    elm.OnSuccess = (appNetworkElement e) => {
      var res = e.GetResponse<appNetElm_FriendUnfriend.Response>();
      if (res != null) {
        appPlayerPrefs.SetBuddyFriend(res.friend_list);
        appPlayerPrefs.receivedFriendDatas = res.receiverd_friend_request_list;
      }
      Reopen();
    };
    Request(elm);
  }

  //---------------------------------------------------
  private void Request(appNetworkElement elm) {
    // Input stays off from sending until the connection ends, success or not, so a row cannot be
    // tapped twice.
    elm.OnCnctEnd = () => {
      if (NGUILoading.HasInstance()) {
        NGUILoading.Destroy();
      }
      OnInputEnable();
    };
    appNetwork.instance.RequestAdd(elm);
    if (!NGUILoading.HasInstance()) {
      NGUILoading.Create("connecting");
    }
    OnInputDisable();
  }

  //---------------------------------------------------
  private void Reopen() {
    // The screen is built again from the updated lists.
    viewController.Rollback("friendTop");
    // The new view with the same id and mode runs its whole load again, including /friend/list.
    viewController.ClosePush(GetId(), new appHomeFriendListView(GetId(), m_Mode));
  }
}
