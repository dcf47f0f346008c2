/*
 * Friend search screen. It shows the player's own friend code and lets them enter a code to look
 * up. OnSearch checks the input: an empty or own code opens a message window, and non-numeric text
 * is rejected silently. Otherwise it sends a friend-find request. On success, the found user is
 * stored in appHomeParams and this view is replaced by appHomeFriendSearchResultView, which reads
 * that user while loading. The input's BoxCollider2D is turned on only in the main state and while
 * input is enabled. Beginners instead get a notice whose button leaves the screen.
 */
using UnityEngine;
using System;

public class appHomeFriendSearchView : sysViewBase {
  private readonly string RESOURCE_PATH = "Prefabs/UI/Friend/Panel_FriendSearch.prefab";
  private appUIButtonContainer			 m_BtnContainer;
  private appUiOpenCloseController	 m_OpenClose;
  /// <summary>
  /// Its value is the text parsed as a friend code in OnSearch.
  /// </summary>
  private UIInput                    m_InputId;
  /// <summary>
  /// Collider on the input object, switched together with input enable/disable and the view states.
  /// </summary>
  private BoxCollider2D              m_Collider;

  //=========================================================================
  public appHomeFriendSearchView(string id)
  : base(id) {
  }

  //---------------------------------------------------
  private enum TouchEvent {
    RETURN,
    SEARCH,
    MAX,
  }

	//-------------------------------------------------------------------------
	// 初期化 : ボタン・パラメータの設定を行う
	//-------------------------------------------------------------------------
	public override void Initialize(sysViewController controller) {
		base.Initialize(controller);
		touchEvent.Initialize((int)TouchEvent.MAX);
		
		touchEvent.SetProcess((int)TouchEvent.RETURN, (int)TouchEvent.RETURN, OnTouchReturn);
		touchEvent.SetProcess((int)TouchEvent.RETURN, (int)TouchEvent.SEARCH, OnSearch);
	}
	
	//---------------------------------------------
	private void Setup () {
		ObjectsSetup();
		BindEvent();
	}
	
	//---------------------------------------------
	private void ObjectsSetup() {
    GameObject pInput = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Input", true);
    if (pInput != null) {
      m_InputId = pInput.GetComponent<UIInput>();

      m_Collider = pInput.GetComponent<BoxCollider2D>();
      if (m_Collider != null) {
       // Starts disabled; StateMain_Begin or OnInputEnable turns it on.
       m_Collider.enabled = false;
      }
    }

    GameObject pParent = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Id", true);
    if (pParent != null) {
      UILabel pLabel = NGUIUtil.FindChildComponentAll<UILabel>(pParent, "Value", true);
      if (pLabel != null) {
        // Pads to nine digits grouped by three with the current culture's separator, e.g. 12345678
        // becomes "012,345,678" under a comma-grouping culture.
        pLabel.text = appPlayerPrefs.playerData.friend_code.ToString("000,000,000");
      }
    }
	}
	
	//---------------------------------------------
	private void BindEvent() {
    m_BtnContainer.BindButtonToEvent("Btn_Return", (int)TouchEvent.RETURN, "btnBack");
    // Bound without a sound; OnSearch plays "btnNext" on the paths that open a window or send a
    // request.
    m_BtnContainer.BindButtonToEvent("Btn_Search", (int)TouchEvent.SEARCH);
	}

	//---------------------------------------------
	public override void Release () {
		if(m_BtnContainer != null) {
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
		base.Release();
	}
	
	//-------------------------------------------------------------------------
	// 読込
	//-------------------------------------------------------------------------
	protected override void StateLoad_Begin (sysStateMachine state) {
		// Stored under this view's id so StateLoad_End can find it.
		m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, RESOURCE_PATH));
	}

	//---------------------------------------------
	protected override void StateLoad_End (sysStateMachine state) {
		var request = m_Requests.Get(GetId());		
    if(request != null) {
      m_BtnContainer = appUIUtil.SetupButtonContainer(request, GetId());
      m_OpenClose = new appUiOpenCloseController();
      m_OpenClose.Initialize(m_BtnContainer.RootObject);

      Setup();
      m_BtnContainer.RootObject.SetActive(false);
    }
  }

	//-------------------------------------------------------------------------
	// 開く
	//-------------------------------------------------------------------------
	protected override void StateOpen_Begin (sysStateMachine state) {
    m_BtnContainer.RootObject.SetActive(true);
		m_OpenClose.Open();
    // Input and the collider stay off during the open animation.
    OnInputDisable();
	}

  //---------------------------------------------
  protected override void StateOpen_Main (sysStateMachine state) {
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
    // The field is made untappable as soon as closing starts.
    if (m_Collider != null) {
      m_Collider.enabled = false;
    }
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
    m_BtnContainer.RootObject.SetActive(false);
	}

  //---------------------------------------------
  protected override void StateMain_Begin(sysStateMachine state) {
    base.StateMain_Begin(state);

    // For beginners, a notice window is pushed and the method returns early, so the collider is
    // not enabled.
    if (appPlayerPrefs.playerData.is_beginner) {
      appMessageParam.MessageSet mset = appMessageParam.GetMessageSet(
        appMessageParam.Category.UI,
        "Friend",
        "Search");
      if (mset != null) {
        appCommonWindowView v = new appCommonWindowView("begnner", appCommonWindowView.WindowType.SINGLE);
        if (v != null) {
          v.SetTitle(mset.GetString("beginnerTitle"));
          v.SetMessage(mset.GetString("beginnerMsg"));
          v.SetButtonLabel(appLocalMessageParam.GetString(
                                    appLocalMessageParam.Category.COMMON,
                                    "System",
                                    "base",
                                    "ok"), 0);
          // Closing the notice behaves like pressing return, plus the back sound.
          v.SetOnSingle(() => {
            OnTouchReturn(null);
            appSoundManager.instance.PlaySE("btnBack");
          });
          viewController.Push(v.GetId(), v);
          return;
        }
      }
    }
    if (m_Collider != null) {
      m_Collider.enabled = true;
    }
  }

  //---------------------------------------------
  protected override void StateMain_End(sysStateMachine state) {
    base.StateMain_End(state);
    if (m_Collider != null) {
      m_Collider.enabled = false;
    }
  }

  //---------------------------------------------
  protected override bool OnTouchReturn(sysEventController.Message msg) {
    // While the on-screen keyboard is visible, return is ignored.
    if (TouchScreenKeyboard.visible) { return false; }
    return base.OnTouchReturn(msg);
  }

  //---------------------------------------------
  private bool OnSearch(sysEventController.Message msg) {
    if (TouchScreenKeyboard.visible) { return false; }
    if (m_InputId == null) { return false; }
    // Input is turned off during the check. The parse failure path restores it directly, and the
    // empty-input and own-code windows restore it from their OK buttons.
    OnInputDisable();

    bool bFlag = false;
    
    //入力内容チェック
    string text = m_InputId.value;
    appCommonWindowView v = null;
    // An empty field gets an "inputEmpty" message window instead of a request.
    bFlag = string.IsNullOrEmpty(text);
    if (bFlag) {
      appMessageParam.MessageSet mset = appMessageParam.GetMessageSet(
                appMessageParam.Category.UI,
                "Friend",
                "Search");
      if (mset != null) {
        v = new appCommonWindowView("searchResult", appCommonWindowView.WindowType.SINGLE);
        if (v != null) {
          v.SetTitle(mset.GetString("inputEmptyTitle"));
          v.SetMessage(mset.GetString("inputEmptyMsg"));
          v.SetButtonLabel(appLocalMessageParam.GetString(
                                    appLocalMessageParam.Category.COMMON,
                                    "System",
                                    "base",
                                    "ok"), 0);
          v.SetOnSingle(this.OnInputEnable);
          viewController.Push(v.GetId(), v);
          appSoundManager.instance.PlaySE("btnNext");
        }
      }
      return false;
    }


    Int64 id;
    // Default integer parsing accepts surrounding spaces and a sign but not group separators:
    // "012345678" gives 12345678, while "012,345,678" or "12a" fails and input is re-enabled with
    // no message.
    bFlag = Int64.TryParse(text, out id);
    if (!bFlag) {
      OnInputEnable();
      return false;
    }

    // Entering your own code opens an "own" message window instead of searching.
    if (id == appPlayerPrefs.playerData.friend_code) {
      appMessageParam.MessageSet mset = appMessageParam.GetMessageSet(
                appMessageParam.Category.UI,
                "Friend",
                "Search");
      if (mset != null) {
        v = new appCommonWindowView("searchResult", appCommonWindowView.WindowType.SINGLE);
        if (v != null) {
          v.SetTitle(mset.GetString("ownTitle"));
          v.SetMessage(mset.GetString("ownMsg"));
          v.SetButtonLabel(appLocalMessageParam.GetString(
                                              appLocalMessageParam.Category.COMMON, 
                                              "System",
                                              "base",
                                              "ok"), 0);
          v.SetOnSingle(this.OnInputEnable);
          viewController.Push(v.GetId(), v);
          appSoundManager.instance.PlaySE("btnNext");
        }
      }
      return false;
    }

    appNetElm_FriendFind.Request req = new appNetElm_FriendFind.Request();
    if (req != null) {
      req.friend_code = id;
    }

    appNetElm_FriendFind elm = new appNetElm_FriendFind(req);
    if (elm != null) {
      elm.OnSuccess = this.OnSearchSuccess;
      elm.OnErrBegin = this.OnSearchErrorBegin;
      elm.OnError = this.OnSearchError;
    }
      // Input stays disabled until OnSearchSuccess or OnSearchError re-enables it.
      appNetwork.instance.RequestAdd(elm);

      if (!NGUILoading.HasInstance()) {
        NGUILoading.Create("connecting");
      }
      appSoundManager.instance.PlaySE("btnNext");
    return false;
  }

  //---------------------------------------------------
  private void OnSearchSuccess(appNetworkElement elm) {
    appNetElm_FriendFind.Response res = elm.GetResponse<appNetElm_FriendFind.Response>();
    if (res != null) {
      // The found user is stored before the result view is created, because that view reads it
      // while loading.
      appHomeParams.Instance.SetFoundFriend(res.friend_user);

      // Closes this view and pushes the result view under "searchResult".
      viewController.ClosePush("searchResult", new appHomeFriendSearchResultView("searchResult"));
    }

    if (NGUILoading.HasInstance()) {
      NGUILoading.Destroy();
    }
    OnInputEnable();
  }

  //---------------------------------------------------
  private void OnSearchErrorBegin() {
    // Only the overlay is removed here; input is restored in OnSearchError.
    if (NGUILoading.HasInstance()) {
      NGUILoading.Destroy();
    }
  }

  //---------------------------------------------------
  private void OnSearchError(appNetworkElement elm) {
      OnInputEnable();
  }
      
  //---------------------------------------------------
  public override void OnInputEnable() {
    // Each enable or disable also switches the input field's collider.
    base.OnInputEnable();
    if (m_Collider != null) {
      m_Collider.enabled = true;
    }
  }
 
  //---------------------------------------------------
  public override void OnInputDisable() {
    base.OnInputDisable();
    if (m_Collider != null) {
      m_Collider.enabled = false;
    }
  }
}
