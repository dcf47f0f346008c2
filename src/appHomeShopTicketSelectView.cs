/*
 * Shows the shop's ticket selection panel. On load it instantiates the prefab, collects the
 * numbered ticket entries, sets each owned count to 0 and binds every numbered ticket button to a
 * single buy event. Opening and closing run the panel's open/close tween and toggle its root
 * object. Tapping any ticket pushes a yes/no confirmation window.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ショップ チケット選択画面.
/// </summary>
public class appHomeShopTicketSelectView : sysViewBase
{
	private enum TouchEvent
	{
		RETURN = 0,
		BUY_TICKET,

		MAX
	}

	/// <summary>
	/// Collects entries named Btn_Ticket01, Btn_Ticket02 and so on in order, stopping at the first
	/// missing number. A gap therefore hides every later entry, and finding none gives an empty
	/// array.
	/// </summary>
	private class UITicketSelect
	{
		private UITicket[] m_Tickets = null;

		public UITicketSelect(GameObject root)
		{
			List<UITicket> tickets = new List<UITicket>();
			int cnt = 1;
			// The "00" format pads to two digits: 1 becomes "01" and 12 stays "12", while 100
			// gives "100".
			GameObject ticket = NGUIUtil.FindChildAll(root, "Btn_Ticket" + cnt.ToString("00"));
			while (ticket != null) {
				tickets.Add (new UITicket(ticket));
				ticket = NGUIUtil.FindChildAll(root, "Btn_Ticket" + (++cnt).ToString("00"));
			}
			m_Tickets = tickets.ToArray();
		}

		public UITicket[] GetTickets()
		{
			return m_Tickets;
		}
	}

	/// <summary>
	/// Any label lookup may fail; the matching setter then ignores its value.
	/// </summary>
	private class UITicket
	{
		private UILabel m_Name = null;
		private UILabel m_Price = null;
		private UILabel m_Possess = null;

		public UITicket(GameObject root)
		{
			m_Name = NGUIUtil.FindChildComponentAll<UILabel>(root, "Name");
			m_Price = NGUIUtil.FindChildComponentAll<UILabel>(root, "Price");
			m_Possess = NGUIUtil.FindChildComponentAll<UILabel>(root, "ValueLabel");
		}

		public void SetName(string value)
		{
			if (m_Name != null) {
				m_Name.text = value;
			}
		}

		public void SetPrice(string value)
		{
			if (m_Price != null) {
				m_Price.text = value;
			}
		}

		public void SetPossess(string value)
		{
			if (m_Possess != null) {
				m_Possess.text = value;
			}
		}
	}

	/// <summary>
	/// ボタンコンテナ.
	/// </summary>
	private appUIButtonContainer m_BtnContainer = null;
	/// <summary>
	/// 画面開閉コントローラー.
	/// </summary>
	private appUiOpenCloseController m_OpenClose = null;

	private UITicketSelect m_UI = null;

	private readonly string RESOURCE_PATH = "Prefabs/UI/Shop/Panel_ShopTicketSelect.prefab";

	public appHomeShopTicketSelectView(string id) :
		base(id)
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="controller">Controller.</param>
	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);

		// タッチイベント設定.
		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess(0, TouchEvent.RETURN, OnTouchReturn);
		// Every ticket button is bound to this one BUY_TICKET value in BindEvent.
		touchEvent.SetProcess(0, (object)TouchEvent.BUY_TICKET, OnTicket);
	}

	/// <summary>
	/// セットアップ.
	/// </summary>
	private void Setup()
	{
		// Both steps read m_BtnContainer, so Setup may only run after StateLoad_End has created
		// it.
		ObjectSetup();

		BindEvent();
	}

	private void ObjectSetup()
	{
		m_UI = new UITicketSelect(m_BtnContainer.RootObject);
		UITicket[] tickets = m_UI.GetTickets();
		for (int i = 0; i < tickets.Length; i++) {
			tickets[i].SetPossess("0");
		}
	}

	private void BindEvent()
	{
		m_BtnContainer.BindButtonToEvent(
			"Btn_Return",
			TouchEvent.RETURN,
			"btnBack",
			1f);

		// Uses the same numbered walk as UITicketSelect, so buttons and display entries line up
		// whenever both find the same names.
		int cnt = 1;
		UIButton ticket = NGUIUtil.FindChildComponentAll<UIButton>(m_BtnContainer.RootObject, "Btn_Ticket" + cnt.ToString("00"));
		while(ticket != null)
		{
			m_BtnContainer.BindButtonToEvent(
				ticket,
				(object)TouchEvent.BUY_TICKET,
				"btnNext",
				1f);
			ticket = NGUIUtil.FindChildComponentAll<UIButton>(m_BtnContainer.RootObject, "Btn_Ticket" + (++cnt).ToString("00"));
		}
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public override void Release()
	{
		if(m_BtnContainer != null)
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}

		base.Release();
	}

	protected override void StateLoad_Begin(sysStateMachine state)
	{
		m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, RESOURCE_PATH));
	}

	protected override void StateLoad_End(sysStateMachine state)
	{
		sysAssetLoader.RequestInfo prefab_req = m_Requests.Get(GetId());
		// The prefab is set up and then hidden until StateOpen_Begin shows it.
		if (prefab_req != null) {
			m_BtnContainer = appUIUtil.SetupButtonContainer(prefab_req, GetId());
			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize(m_BtnContainer.RootObject);

			Setup();
			m_BtnContainer.RootObject.SetActive(false);
		}
	}

	protected override void StateOpen_Begin(sysStateMachine state)
	{
		// ボタンコンテナの表示.
		m_BtnContainer.RootObject.SetActive(true);
		// 画面オープン開始.
		m_OpenClose.Open();
	}

	protected override void StateOpen_Main(sysStateMachine state)
	{
		// 画面が開き終わったら完了へ.
		if(m_OpenClose.IsOpened)
		{
			state.RequestState("main");
		}
	}

	protected override void StateOpen_End(sysStateMachine state)
	{
		// 開く完了フラグをON.
		m_OpenEnd = true;
	}

	protected override void StateClose_Begin(sysStateMachine state)
	{
		m_OpenClose.Close();
	}

	protected override void StateClose_Main(sysStateMachine state)
	{
		// 画面クローズを待つ.
		if(m_OpenClose.IsClosed)
		{
			state.RequestState("idle");
		}
	}

	protected override void StateClose_End(sysStateMachine state)
	{
		// 閉じる完了フラグをON.
		m_CloseEnd = true;
		// Hidden again after closing, so the next open starts from an inactive root just as after
		// loading.
		m_BtnContainer.RootObject.SetActive(false);
	}

	private bool OnTicket(sysEventController.Message msg)
	{
		// Only the left button gets a handler (OnBuyTicket); the right button gets no callback
		// here.
		appCommonWindowView winView = new appCommonWindowView("ticketConfirm", appCommonWindowView.WindowType.DOUBLE);

		if (winView != null)
		{
			winView.SetTitle("オーブ消費確認");
			winView.SetMessage("オーブ１個でクエスト「○○○○○○○○○○」\nx回分のチケットと交換できます\n\n現在所持数：xxxxx\n\nチケットを取得しますか？");
			winView.SetButtonLabel("はい", 0);
			winView.SetButtonLabel("いいえ", 1);
			winView.SetOnDoubleLeft(this.OnBuyTicket);
			viewController.Push(winView.GetId(), winView);
		}
		
		return false;
	}

	private void OnBuyTicket()
	{
		Debug.Log("チケット購入");
	}
}
