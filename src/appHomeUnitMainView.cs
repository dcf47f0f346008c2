/*
 * Shows the unit top menu: the prefab is requested in the load state, and at load end it is
 * wrapped in a button container with an open/close controller, and its buttons are bound to touch
 * events, and its root is hidden. The open state shows the root, starts the opening and waits on
 * IsOpened before asking for "main". The close state waits on IsClosed, asks for "idle", then
 * hides the root. Of the button handlers, only the composite one acts, by handing a unit list view
 * to the view controller.
 */
using UnityEngine;

public class appHomeUnitMainView : sysViewBase
{
	private enum TouchEvent
	{
		RETURN = 0,
		ORGANIZE,
		COMPOSITE,
		EVOLVE,
		SALE,
		EVOLVE_ITEM_LIST,
		UNIT_LIST,
		REFERENCE,
		MAX
	}

	private appUIButtonContainer m_BtnContainer;
	private appUiOpenCloseController m_OpenClose;

	public appHomeUnitMainView(string id) : base(id) {}

	static readonly string PREFAB_NAME = "Prefabs/UI/Unit/Panel_UnitTop.prefab";

	override public void Initialize(sysViewController controller)
	{
		base.Initialize(controller);

		// The table is sized to MAX so that every TouchEvent value below has a slot, and each
		// handler is registered in process 0.
		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess(0, TouchEvent.RETURN, OnTouchReturn);
		touchEvent.SetProcess(0, TouchEvent.ORGANIZE, OnOrganize);
		touchEvent.SetProcess(0, TouchEvent.COMPOSITE, OnComposite);
		touchEvent.SetProcess(0, TouchEvent.EVOLVE, OnEvolve);
		touchEvent.SetProcess(0, TouchEvent.SALE, OnSale);
		touchEvent.SetProcess(0, TouchEvent.EVOLVE_ITEM_LIST, OnEvolveItemList);
		touchEvent.SetProcess(0, TouchEvent.UNIT_LIST, OnUnitList);
		touchEvent.SetProcess(0, TouchEvent.REFERENCE, OnReference);
	}

	void ButtonSetup()
	{
		// Only the return button passes a sound name and volume, and the teaming button is the
		// only one whose trailing flag is false.
		m_BtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.RETURN, "btnBack", 1.0f, true);
		m_BtnContainer.BindButtonToEvent("btn_teaming", TouchEvent.ORGANIZE, false);
		m_BtnContainer.BindButtonToEvent("btn_strengthen", TouchEvent.COMPOSITE, true);
		m_BtnContainer.BindButtonToEvent("btn_evolution", TouchEvent.EVOLVE, true);
		m_BtnContainer.BindButtonToEvent("btn_sale", TouchEvent.SALE, true);
		m_BtnContainer.BindButtonToEvent("btn_evolution_item_list", TouchEvent.EVOLVE_ITEM_LIST, true);
		m_BtnContainer.BindButtonToEvent("btn_team_list", TouchEvent.UNIT_LIST, true);
		m_BtnContainer.BindButtonToEvent("btn_team_reference", TouchEvent.REFERENCE, true);
	}

	public override void Release()
	{
		// The container is released before the base view, and the field is nulled so a second
		// Release skips it.
		if(m_BtnContainer != null)
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
		base.Release();
	}

	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// The key "unitMain" must match the one StateLoad_End reads back.
		m_Requests.Add("unitMain", appAsset.loader.LoadBuiltin(true, PREFAB_NAME));
	}

	protected override void StateLoad_End(sysStateMachine state)
	{
		var request = m_Requests.Get("unitMain");
		if(request != null)
		{
			m_BtnContainer = appUIUtil.SetupButtonContainer(request, GetId());
		}

		// The controller is bound to the same root the buttons live on, and the root is hidden
		// afterwards so nothing shows until StateOpen_Begin.
		m_OpenClose = new appUiOpenCloseController();
		m_OpenClose.Initialize(m_BtnContainer.RootObject);
		ButtonSetup();
		m_BtnContainer.RootObject.SetActive(false);
	}

	protected override void StateOpen_Begin(sysStateMachine state)
	{
		// The root is activated before Open so the opening runs on a visible object.
		m_BtnContainer.RootObject.SetActive(true);
		m_OpenClose.Open();
	}

	protected override void StateOpen_Main(sysStateMachine state)
	{
		// Polled every frame while opening, and the state only moves to "main" once the open has
		// finished.
		if(m_OpenClose.IsOpened)
		{
			m_State.RequestState("main");
		}
	}

	protected override void StateOpen_End(sysStateMachine state)
	{
		m_OpenEnd = true;
	}

	protected override void StateClose_Begin(sysStateMachine state)
	{
		m_OpenClose.Close();
	}

	protected override void StateClose_Main(sysStateMachine state)
	{
		// Polled every frame while closing, and the state falls back to "idle" once closed.
		if(m_OpenClose.IsClosed)
		{
			m_State.RequestState("idle");
		}
	}

	protected override void StateClose_End(sysStateMachine state)
	{
		// The root is hidden at the end of the close, which mirrors the activation in
		// StateOpen_Begin.
		m_BtnContainer.RootObject.SetActive(false);
		m_CloseEnd = true;
	}

	bool OnOrganize(sysEventController.Message msg)
	{
		return false;
	}

	bool OnComposite(sysEventController.Message msg)
	{
		// The list view is created with the id "selectCompositeUnit" and the COMPOSITE window
		// type, then passed to ClosePush under that id.
		appHomeUnitListView view = new appHomeUnitListView("selectCompositeUnit", appHomeUnitListView.WindowType.COMPOSITE);
		if(view != null)
		{
			viewController.ClosePush(view.GetId(), view);
		}
		return false;
	}

	bool OnEvolve(sysEventController.Message msg)
	{
		return false;
	}

	bool OnSale(sysEventController.Message msg)
	{
		return false;
	}

	bool OnEvolveItemList(sysEventController.Message msg)
	{
		return false;
	}

	bool OnUnitList(sysEventController.Message msg)
	{
		return false;
	}

	bool OnReference(sysEventController.Message msg)
	{
		return false;
	}
}
