/*
 * Shows one event message, received through the constructor, in a panel loaded from a built-in
 * prefab, and moves it through the base view's load, open, main and close states. Load end builds
 * the button container and the open/close controller, binds the background collider, fills the
 * "SelectMsg" child with the message, and moves the panel 3000 units right. The open state waits
 * 0.2 seconds, lays out the grid and scroll view while the panel is off screen, then moves it back
 * and plays the open animation. Both touch handlers pop this view from the view controller.
 */
using UnityEngine;

/**
 * お知らせのメッセージ画面クラス
 */
public class appInfomationMsgView : sysViewBase
{
	//--------------------------------------------------------------------------
	// メンバ変数
	//--------------------------------------------------------------------------
	private appUIButtonContainer m_BtnContainer;
	/// <summary>
	/// Created in StateLoad_End on the loaded root; the open and close states start it and poll
	/// IsOpened and IsClosed.
	/// </summary>
	private appUiOpenCloseController m_OpenClose;
	
	private GameObject m_SelectMsgObj;
	private appEventMessageController m_SelectMsgCtrl;
	private appNetworkElement.DataEventMessage m_EventMsg;

	private UIGrid m_GridRoot;
	private UIScrollView m_ScrollView;

	/// <summary>
	/// Root position saved in StateLoad_End before the 3000 shift and restored in step 10 of
	/// StateOpen_Main.
	/// </summary>
	private Vector3 m_PrePos = Vector3.zero;

	//--------------------------------------------------------------------------
	// メンバ関数
	//--------------------------------------------------------------------------
	/** コンストラクタ */
	public appInfomationMsgView(string id, appNetworkElement.DataEventMessage msgData) : base(id)
	{
		// Used only by SetupUI, which passes it to the message controller.
		m_EventMsg = msgData;
	}

	//////////////////////////////////////////////////////////////////////
	// セットアップ


	/** 初期化 */
	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);

		SetupTouchEvent();

	}

	/** 破棄 */
	public override void Release()
	{
		base.Release();

		// ボタンコンテナの解放
		if( m_BtnContainer != null )
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
	}

	//-------------------------------------
	// ボタン系のタッチイベントのセットアップ.
	//
	private enum TweenGroup
	{
		MESSAGE_OPEN = 3,
		MESSAGE_CLOSE = 4,
	}

	private enum TouchEvent
	{
		OK,
		SELECT_MSG_CLOSE,
		MAX
	}

	/** ボタン系のタッチイベントのセットアップ */
	private void SetupTouchEvent()
	{
		// Sized to MAX so slots exist for OK (0) and SELECT_MSG_CLOSE (1).
		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess(0,						TouchEvent.OK,						OnTouchOk);
		touchEvent.SetProcess(0,			TouchEvent.SELECT_MSG_CLOSE,		OnTouchSelectClose);
	}
	
	/** お知らせ画面に戻る.*/
	protected bool OnTouchOk(sysEventController.Message msg)
	{
		// Pops first, then hides the message object if SetupUI found one.
		viewController.Pop();


		if( m_SelectMsgObj != null )
		{
			m_SelectMsgObj.SetActive(false);
		}

		return false;
	}

	/** お知らせ画面に戻る.*/
	protected bool OnTouchSelectClose(sysEventController.Message msg)
	{
		viewController.Pop();

		// Only the background close plays the back sound; OK is silent.
		appSoundManager.instance.PlaySE("btnBack");
		
		return false;
	}


	//--------------------------------------------------------------------------
	/** UI部分のセットアップ */
	private void SetupUI()
	{
		// If "SelectMsg" is missing, the grid and scroll view stay null and StateOpen_Main skips
		// their layout calls.
		m_SelectMsgObj = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "SelectMsg");
		if( m_SelectMsgObj != null )
		{
			// The label names are set before SetParam receives the message.
			m_SelectMsgCtrl = m_SelectMsgObj.AddComponent<appEventMessageController>();

			if( m_SelectMsgCtrl != null )
			{
				m_SelectMsgCtrl.categoryLabelName = "ctgLabel";
				m_SelectMsgCtrl.dayLabelName = "dayLabel";
				m_SelectMsgCtrl.messageLabelName = "labelText";
				m_SelectMsgCtrl.SetParam(m_EventMsg,false);
			}
			
			m_GridRoot = m_SelectMsgObj.GetComponentInChildren<UIGrid>();
			if( m_GridRoot != null )
			{
				// Searched upward from the grid, so the scroll view must be on the grid or one of
				// its ancestors.
				m_ScrollView = m_GridRoot.GetComponentInParent<UIScrollView>();
			}
		}
	}

	private void SetupButton()
	{
		if( m_BtnContainer == null ) return;
		
		// Only the "scrollBgCol" collider is bound; nothing here binds OK to a button.
		m_BtnContainer.BindButtonToEvent("scrollBgCol", TouchEvent.SELECT_MSG_CLOSE);
	}
		
		 
	//--------------------------------------------------------------------------
	// 読み込みステート
	//--------------------------------------------------------------------------
	/** 読み込み開始 */
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// アセットの読み込み.
		m_Requests.Add("infoMsg", appAsset.loader.LoadBuiltin(true, "Prefabs/UI/Title/Panel_InformationMsg.prefab"));
	}

	/** 読み込み待ち */
	protected override void StateLoad_Main(sysStateMachine state)
	{
		base.StateLoad_Main(state);
	}

	/** 読み込み終了 */
	protected override void StateLoad_End(sysStateMachine state)
	{
		// ボタンコンテナのセットアップ
		m_BtnContainer = appUIUtil.SetupButtonContainer(m_Requests.Get("infoMsg"), GetId());

		m_OpenClose = new appUiOpenCloseController();
		m_OpenClose.Initialize(m_BtnContainer.RootObject);

		{
			// ボタンを割り当てる
			SetupButton();

			// UI部分のセットアップ
			SetupUI();

			// Example: a root at (0,0,0) sits at (3000,0,0) until open step 10, so the grid and
			// scroll layout happen out of view.
			m_PrePos = m_BtnContainer.RootObject.transform.localPosition;
			Vector3 pos = m_PrePos;
			pos.x += 3000f;
			m_BtnContainer.RootObject.transform.localPosition = pos;
		}
	}



	//--------------------------------------------------------------------------
	// 開くステート
	//--------------------------------------------------------------------------
	/** 開くステート開始 */
	protected override void StateOpen_Begin(sysStateMachine state)
	{
	}

	/** 開くステート終了待ち */
	protected override void StateOpen_Main(sysStateMachine state)
	{
		// Each call runs at most one step: 0 waits, 10 restores the position, 20 shows and opens,
		// 30 waits for the animation.
		switch (state.proc)
		{
		case 0:
			// state.time counts time spent in the open state, so layout waits 0.2 seconds.
			if( state.time > 0.2f)
			{
				if(m_GridRoot != null){
					m_GridRoot.Reposition();
				}
				if(m_ScrollView != null){
					m_ScrollView.ResetPosition();
				}
				state.proc = 10;
			}
			break;
		case 10:
			m_BtnContainer.RootObject.transform.localPosition = m_PrePos;
			// Deactivated here and reactivated next step, so activation happens at the restored
			// position.
			m_BtnContainer.RootObject.SetActive(false);
			state.proc = 20;
			break;
		case 20:
			// 表示開始
			m_BtnContainer.RootObject.SetActive(true);

			// 開き開始.
			m_OpenClose.Open();
			state.proc = 30;
			break;
		case 30:
			// 開き終わったら状態遷移.
			if(m_OpenClose.IsOpened == true)
			{
				state.RequestState("main");
				// Step 40 has no case, so nothing else runs while the change to main is pending.
				state.proc = 40;
			}
			break;
		}
	}

	/** 開くステート終了 */
	protected override void StateOpen_End(sysStateMachine state)
	{
		base.StateOpen_End(state);
	}


	//--------------------------------------------------------------------------
	// 閉じるステート
	//--------------------------------------------------------------------------
	/** 閉じるステート開始 */
	protected override void StateClose_Begin(sysStateMachine state)
	{
		// 閉じ開始.
		m_OpenClose.Close();
	}

	/** 閉じるステート終了待ち */
	protected override void StateClose_Main(sysStateMachine state)
	{
		// 閉じ終わったら状態遷移.
		if(m_OpenClose.IsClosed == true)
		{
			state.RequestState("idle");
		}
	}

	/** 閉じるステート終了 */
	protected override void StateClose_End(sysStateMachine state)
	{
		// Flags the close as finished before hiding the root.
		m_CloseEnd = true;

		// 非表示開始.
		m_BtnContainer.RootObject.SetActive(false);
	}



	//--------------------------------------------------------------------------
	// メインステート
	//--------------------------------------------------------------------------
	/** メインステート */
	protected override void StateMain_Main(sysStateMachine state)
	{
		base.StateMain_Main( state );
	}	
}
