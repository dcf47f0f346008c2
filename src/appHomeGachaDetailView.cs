/*
 * Shows a gacha lineup's details: the title from the lineup name and the description parsed into a
 * grid of entries. SetLineupData must be called before loading finishes, because Setup reads
 * m_LineupData. After loading, the panel is moved 3000 units right. It is activated there,
 * off-screen, so the grid can lay out. After 0.2 seconds the grid is repositioned and the panel
 * moved back. The panel is then deactivated and reactivated on the next frame before the open
 * animation plays.
 */
using UnityEngine;

public class appHomeGachaDetailView : sysViewBase {
  private static readonly string PREFAB_NAME = "Prefabs/UI/Gacha/Panel_GachaDetail.prefab";

  private appUIButtonContainer m_BtnContainer;
  private appUiOpenCloseController m_OpenClose;
	private UILabel m_Title;

  // データ
  appNetworkElement.DataGachaLineup m_LineupData;

  GameObject m_SelectMsgObj;

  UIGrid m_GridRoot;
  UIScrollView m_ScrollView;

  /// <summary>
  /// The panel's local position from the prefab, restored in StateOpen_Main after the off-screen
  /// layout.
  /// </summary>
  Vector3 m_PrePos = Vector3.zero;
  
  //=========================================================================
  public appHomeGachaDetailView(string id) : base(id) {
  }

  //---------------------------------------------------
  private enum TouchEvent {
    RETURN,
    MAX,
  }

	//-------------------------------------------------------------------------
	// 初期化 : ボタン・パラメータの設定を行う
	//-------------------------------------------------------------------------
	public override void Initialize(sysViewController controller) {
		base.Initialize(controller);
		touchEvent.Initialize((int)TouchEvent.MAX);
		
    touchEvent.SetProcess((int)TouchEvent.RETURN, (int)TouchEvent.RETURN, OnTouchReturn);
	}
	
	//---------------------------------------------
	private void Setup () {
    var objTitle = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Title", true);
    if (objTitle != null) {
      m_Title = NGUIUtil.FindChildComponentAll<UILabel>(objTitle, "Label", true);
    }

    // OK is bound to RETURN, so it closes the view like a back action.
    m_BtnContainer.BindButtonToEvent("Btn_OK", (int)TouchEvent.RETURN);
		if(m_Title != null) {
			m_Title.text = m_LineupData.name;
		}

    // 出現キャラクター一覧
    m_SelectMsgObj = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Window");
    if (m_SelectMsgObj != null) {
      var grid = NGUIUtil.FindChildComponentAll<UIGridArrange>(
                                    m_BtnContainer.RootObject,
                                    "grid", true);
      if (grid != null) {
        if (!string.IsNullOrEmpty(m_LineupData.description)) {
          // The description is parsed into the arranged grid; a null or empty description leaves
          // it empty.
          appUiEventMessageParse.ParseExt(m_LineupData.description, grid);
        }
      }

      // The first UIGrid under "Window" and its parent scroll view are reset in StateOpen_Main
      // once layout has had time to run.
      m_GridRoot = m_SelectMsgObj.GetComponentInChildren<UIGrid>();
      if (m_GridRoot != null) {
        m_ScrollView = m_GridRoot.GetComponentInParent<UIScrollView>();
      }
    }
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
		m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, PREFAB_NAME));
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

      m_PrePos = m_BtnContainer.RootObject.transform.localPosition;
      Vector3 wk = m_PrePos;
      // Moves the panel off-screen, e.g. from x 0 to x 3000, while it is first activated.
      wk.x += 3000;
      m_BtnContainer.RootObject.transform.localPosition = wk;
    }
  }
	
	//-------------------------------------------------------------------------
	// 開く
	//-------------------------------------------------------------------------
	protected override void StateOpen_Begin (sysStateMachine state) {
    m_BtnContainer.RootObject.SetActive(true);
  }
	
	//---------------------------------------------
	protected override void StateOpen_Main(sysStateMachine state) {
    // Steps: 0 waits for layout and resets the grid; 10 moves back and deactivates; 20 reactivates
    // and opens; 30 waits for the animation.
    switch (state.proc) {
    case 0:
    // state.time must exceed 0.2 seconds before the grid and scroll view are reset.
    if (state.time > 0.2f) {
      if (m_GridRoot != null) {
        m_GridRoot.Reposition();
      }
      if (m_ScrollView != null) {
        m_ScrollView.ResetPosition();
      }

        state.proc = 10;
      }
      break;

    case 10:
      m_BtnContainer.RootObject.transform.localPosition = m_PrePos;
      // Deactivated here and reactivated in proc 20 on a later call before the open animation
      // starts.
      m_BtnContainer.RootObject.SetActive(false);
      state.proc = 20;
      break;

    case 20:
      m_BtnContainer.RootObject.SetActive(true);
      m_OpenClose.Open();
      state.proc = 30;
      break;

    case 30:
      if(m_OpenClose.IsOpened) {
        state.RequestState("main");
        // proc 40 matches no case, so further calls do nothing until the state changes.
        state.proc = 40;
      }
      break;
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
			m_State.RequestState("idle");
		}
	}
	
	//---------------------------------------------
	protected override void StateClose_End (sysStateMachine state) {
		m_BtnContainer.RootObject.SetActive(false);
		m_CloseEnd = true;
	}

  //-------------------------------------------------------------------------
  public void SetLineupData(appNetworkElement.DataGachaLineup lineup) {
    // Must be set before StateLoad_End runs Setup, which reads its name and description.
    m_LineupData = lineup;
  }

}
