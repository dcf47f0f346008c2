/*
 * Shows the wartime-career panel, whose Return button goes back and whose Title button hands over
 * to the player-title view. It follows the same lifecycle as the player-title panel: load the
 * prefab under the view id, build the button container and open/close controller, bind the
 * buttons, keep the panel hidden until opening, and hide it again once closing has finished.
 */
using UnityEngine;

public class appHomeWartimeCareerView : sysViewBase
{
	/// <summary>
	/// MAX equals 2, the count passed to touchEvent.Initialize.
	/// </summary>
	private enum TouchEvent
	{
		RETURN,
		TITLE,
		MAX
	}

	private static readonly string RESOURCE_PATH = "Prefabs/UI/Other/Panel_WartimeCareer.prefab";

	private appUIButtonContainer m_BtnContainer;

	private appUiOpenCloseController m_OpenClose;

	public appHomeWartimeCareerView(string id) : base(id)
	{
	}

	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);
		this.touchEvent.Initialize(2);
		this.touchEvent.SetProcess(0, appHomeWartimeCareerView.TouchEvent.RETURN, new sysEventController.EventProcess(this.OnTouchReturn));
		this.touchEvent.SetProcess(0, appHomeWartimeCareerView.TouchEvent.TITLE, new sysEventController.EventProcess(this.OnChange));
	}

	private void Setup()
	{
		this.ObjectsSetup();
		this.BindEvent();
	}

	private void ObjectsSetup()
	{
	}

	private void BindEvent()
	{
		this.m_BtnContainer.BindButtonToEvent("Btn_Return", appHomeWartimeCareerView.TouchEvent.RETURN, "btnBack", 1f);
		this.m_BtnContainer.BindButtonToEvent("Btn_Title", appHomeWartimeCareerView.TouchEvent.TITLE);
	}

	public override void Release()
	{
		if (this.m_BtnContainer != null)
		{
			this.m_BtnContainer.Release();
			this.m_BtnContainer = null;
		}
		base.Release();
	}

	protected override void StateLoad_Begin(sysStateMachine state)
	{
		this.m_Requests.Add(this.GetId(), appAsset.loader.LoadBuiltin(true, appHomeWartimeCareerView.RESOURCE_PATH, null));
	}

	/// <summary>
	/// With no request stored under the id, nothing is built.
	/// </summary>
	protected override void StateLoad_End(sysStateMachine state)
	{
		sysAssetLoader.RequestInfo request = this.m_Requests.Get(this.GetId());
		if (request != null)
		{
			this.m_BtnContainer = appUIUtil.SetupButtonContainer(request, this.GetId());
			this.m_OpenClose = new appUiOpenCloseController();
			this.m_OpenClose.Initialize(this.m_BtnContainer.RootObject);
			this.Setup();
			// Hidden until StateOpen_Begin activates it.
			this.m_BtnContainer.RootObject.SetActive(false);
		}
	}

	protected override void StateOpen_Begin(sysStateMachine state)
	{
		this.m_BtnContainer.RootObject.SetActive(true);
		this.m_OpenClose.Open();
	}

	protected override void StateOpen_Main(sysStateMachine state)
	{
		if (this.m_OpenClose.IsOpened)
		{
			state.RequestState("main");
		}
	}

	protected override void StateOpen_End(sysStateMachine state)
	{
		this.m_OpenEnd = true;
	}

	protected override void StateClose_Begin(sysStateMachine state)
	{
		this.m_OpenClose.Close();
	}

	/// <summary>
	/// Waits for the controller to report IsClosed before requesting "idle"; the panel is hidden
	/// afterwards in StateClose_End.
	/// </summary>
	protected override void StateClose_Main(sysStateMachine state)
	{
		if (this.m_OpenClose.IsClosed)
		{
			state.RequestState("idle");
		}
	}

	protected override void StateClose_End(sysStateMachine state)
	{
		this.m_CloseEnd = true;
		this.m_BtnContainer.RootObject.SetActive(false);
	}

	/// <summary>
	/// Creates a new appHomePlayerTitleView under the id "playerTitle" on every tap and passes it
	/// to ClosePush.
	/// </summary>
	private bool OnChange(sysEventController.Message msg)
	{
		this.viewController.ClosePush("playerTitle", new appHomePlayerTitleView("playerTitle"));
		appSoundManager.instance.PlaySE("btnNext", 1f);
		return false;
	}
}
