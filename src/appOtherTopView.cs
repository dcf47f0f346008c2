/*
 * Runs the "other" menu panel: each menu button is bound to a TouchEvent id whose handler opens
 * another view, pushes the title scene, or pops this view. Handlers are registered in Initialize
 * and the buttons are bound in StateLoad_End once the prefab is loaded, while the invite button is
 * decided at each open: it is bound and shown only when the player has no friends and is flagged
 * as a beginner. At the end of loading, the view also asks the home main view, if its layer
 * exists, to show its background.
 */
using System.Linq.Expressions;
using UnityEngine;

public class appOtherTopView : sysViewBase
{
	/// <summary>
	/// Button ids; MAX equals 10, the count passed to touchEvent.Initialize, and NONE comes after
	/// it.
	/// </summary>
	public enum TouchEvent
	{
		INFORMATION,
		CAPTURE,
		OFFICIAL,
		SUPORT,
		TITLE,
		OPTION,
		OTHER,
		BACKUP,
		INVITE,
		CLOSE,
		MAX,
		NONE
	}

	private appUIButtonContainer m_BtnContainer;

	private appUiOpenCloseController m_OpenClose;

	public appOtherTopView(string id) : base(id)
	{
	}

	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);
		this.SetupTouchEvent();
	}

	/// <summary>
	/// The base release runs before the container is released, the opposite order from the two home
	/// views.
	/// </summary>
	public override void Release()
	{
		base.Release();
		if (this.m_BtnContainer != null)
		{
			this.m_BtnContainer.Release();
			this.m_BtnContainer = null;
		}
	}

	public override void UpdateEvent()
	{
		base.UpdateEvent();
	}

	public override void Update()
	{
		base.Update();
	}

	public override void UpdateBackground()
	{
		base.UpdateBackground();
	}

	/// <summary>
	/// Registers every id below MAX; INVITE's handler is registered here, but its button is bound
	/// only in StateOpen_Begin.
	/// </summary>
	private void SetupTouchEvent()
	{
		this.touchEvent.Initialize(10);
		this.touchEvent.SetProcess(0, appOtherTopView.TouchEvent.INFORMATION, new sysEventController.EventProcess(this.OnInformation));
		this.touchEvent.SetProcess(0, appOtherTopView.TouchEvent.CAPTURE, new sysEventController.EventProcess(this.OnCapture));
		this.touchEvent.SetProcess(0, appOtherTopView.TouchEvent.OFFICIAL, new sysEventController.EventProcess(this.OnOfficial));
		this.touchEvent.SetProcess(0, appOtherTopView.TouchEvent.SUPORT, new sysEventController.EventProcess(this.OnSuport));
		this.touchEvent.SetProcess(0, appOtherTopView.TouchEvent.TITLE, new sysEventController.EventProcess(this.OnTitle));
		this.touchEvent.SetProcess(0, appOtherTopView.TouchEvent.OPTION, new sysEventController.EventProcess(this.OnOption));
		this.touchEvent.SetProcess(0, appOtherTopView.TouchEvent.OTHER, new sysEventController.EventProcess(this.OnOther));
		this.touchEvent.SetProcess(0, appOtherTopView.TouchEvent.BACKUP, new sysEventController.EventProcess(this.OnBackup));
		this.touchEvent.SetProcess(0, appOtherTopView.TouchEvent.CLOSE, new sysEventController.EventProcess(this.OnTouchClose));
		this.touchEvent.SetProcess(0, appOtherTopView.TouchEvent.INVITE, new sysEventController.EventProcess(this.OnInvite));
	}

	/// <summary>
	/// Pushes the information view on top of this one and passes it the id of the current layer.
	/// </summary>
	private bool OnInformation(sysEventController.Message msg)
	{
		this.viewController.Push("info", new appInfomationView("info", this.viewController.GetCurrentLayer().GetId()));
		appSoundManager.instance.PlaySE("btnNext", 1f);
		return false;
	}

	/// <summary>
	/// Only plays the sound; no view is opened.
	/// </summary>
	private bool OnCapture(sysEventController.Message msg)
	{
		appSoundManager.instance.PlaySE("btnNext", 1f);
		return false;
	}

	/// <summary>
	/// Unlike the other menu handlers, this one plays no sound.
	/// </summary>
	private bool OnOfficial(sysEventController.Message msg)
	{
		this.viewController.ClosePush("official", new appHomeOfficialSitesView("official"));
		return false;
	}

	private bool OnSuport(sysEventController.Message msg)
	{
		this.viewController.ClosePush("otherSuport", new appHomeOtherSuportView("otherSuport"));
		appSoundManager.instance.PlaySE("btnNext", 1f);
		return false;
	}

	/// <summary>
	/// Pushes the "title" scene onto the current scene instead of changing views.
	/// </summary>
	private bool OnTitle(sysEventController.Message msg)
	{
		sysSceneManager.instance.current.PushScene("title");
		appSoundManager.instance.PlaySE("btnNext", 1f);
		return false;
	}

	private bool OnOption(sysEventController.Message msg)
	{
		this.viewController.ClosePush("option", new appHomeOtherOptionView("option"));
		appSoundManager.instance.PlaySE("btnNext", 1f);
		return false;
	}

	private bool OnOther(sysEventController.Message msg)
	{
		this.viewController.ClosePush("otherInOther", new appHomeOtherInOtherView("otherInOther"));
		appSoundManager.instance.PlaySE("btnNext", 1f);
		return false;
	}

	private bool OnBackup(sysEventController.Message msg)
	{
		this.viewController.ClosePush("backup", new appHomeOtherBackupView("backup"));
		appSoundManager.instance.PlaySE("btnNext", 1f);
		return false;
	}

	private bool OnInvite(sysEventController.Message msg)
	{
		this.viewController.ClosePush("invite", new appHomeOtherInviteView("invite", appHomeOtherInviteView.DispType.OnMenu));
		appSoundManager.instance.PlaySE("btnNext", 1f);
		return false;
	}

	/// <summary>
	/// Pops the top of the view stack and plays the back sound.
	/// </summary>
	private bool OnTouchClose(sysEventController.Message msg)
	{
		this.viewController.Pop();
		appSoundManager.instance.PlaySE("btnBack", 1f);
		return false;
	}

	/// <summary>
	/// Binds every menu button except btn_invite, which StateOpen_Begin handles.
	/// </summary>
	private void SetupButton()
	{
		this.m_BtnContainer.BindButtonToEvent("btn_info", appOtherTopView.TouchEvent.INFORMATION);
		this.m_BtnContainer.BindButtonToEvent("btn_gameInfo", appOtherTopView.TouchEvent.CAPTURE);
		this.m_BtnContainer.BindButtonToEvent("btn_official", appOtherTopView.TouchEvent.OFFICIAL);
		this.m_BtnContainer.BindButtonToEvent("btn_support", appOtherTopView.TouchEvent.SUPORT);
		this.m_BtnContainer.BindButtonToEvent("btn_toTitle", appOtherTopView.TouchEvent.TITLE);
		this.m_BtnContainer.BindButtonToEvent("btn_option", appOtherTopView.TouchEvent.OPTION);
		this.m_BtnContainer.BindButtonToEvent("btn_other", appOtherTopView.TouchEvent.OTHER);
		this.m_BtnContainer.BindButtonToEvent("btn_backup", appOtherTopView.TouchEvent.BACKUP);
		this.m_BtnContainer.BindButtonToEvent("Close", appOtherTopView.TouchEvent.CLOSE);
	}

	/// <summary>
	/// The invite label's font size is set to 26 whenever the label exists, but its text is
	/// replaced only when the message lookup returns a non-empty string, so an unknown key keeps
	/// the prefab's text.
	/// </summary>
	private void SetupUI()
	{
		GameObject inviteButton = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "btn_invite");
		if (inviteButton != null)
		{
			UILabel label = NGUIUtil.FindChildComponentAll<UILabel>(inviteButton, "btn_label");
			if (label != null)
			{
				string text = "invite_android";
				label.fontSize = 26;
				string text2 = appMessageParam.GetString(appMessageParam.Category.UI, "Other", "Top", text);
				if (!string.IsNullOrEmpty(text2))
				{
					label.text = text2;
				}
			}
		}
	}

	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// The request key is the fixed "otherTop" instead of the view id, and StateLoad_End reads
		// it back with that key.
		this.m_Requests.Add("otherTop", appAsset.loader.LoadBuiltin(true, "Prefabs/UI/Other/Panel_OtherTop.prefab", null));
	}

	protected override void StateLoad_Main(sysStateMachine state)
	{
		base.StateLoad_Main(state);
	}

	protected override void StateLoad_End(sysStateMachine state)
	{
		base.StateLoad_End(state);
		this.m_BtnContainer = appUIUtil.SetupButtonContainer(this.m_Requests.Get("otherTop"), this.GetId());
		this.m_OpenClose = new appUiOpenCloseController();
		this.m_OpenClose.Initialize(this.m_BtnContainer.RootObject);
		this.SetupButton();
		this.SetupUI();
		// If the home main layer or its view is absent, the background is left as it is.
		sysViewLayer layer = this.viewController.GetLayer("homeMain");
		if (layer != null)
		{
			appHomeMainView view = layer.GetView<appHomeMainView>();
			if (view != null)
			{
				view.SetBackgroundActive(true);
			}
		}
		// Hidden until StateOpen_Begin activates it.
		this.m_BtnContainer.RootObject.SetActive(false);
	}

	protected override void StateOpen_Begin(sysStateMachine state)
	{
		this.m_BtnContainer.RootObject.SetActive(true);
		this.m_OpenClose.Open();
		// Checked on every open, so the button follows the current friend count: with zero friends
		// and the beginner flag it is bound and activated, and otherwise it is hidden.
		// BindButtonToEvent is called again on each open that qualifies.
		if (appPlayerPrefs.GetFriendCount() == 0 && appPlayerPrefs.playerData.is_beginner)
		{
			UIButtonViewMessage message = this.m_BtnContainer.BindButtonToEvent("btn_invite", appOtherTopView.TouchEvent.INVITE);
			if (message != null)
			{
				message.gameObject.SetActive(true);
			}
		}
		else
		{
			GameObject inviteButton = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "btn_invite");
			if (inviteButton != null)
			{
				inviteButton.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Requests "main" once the controller reports IsOpened.
	/// </summary>
	protected override void StateOpen_Main(sysStateMachine state)
	{
		if (this.m_OpenClose.IsOpened)
		{
			state.RequestState("main");
		}
	}

	protected override void StateOpen_End(sysStateMachine state)
	{
		base.StateOpen_End(state);
	}

	protected override void StateClose_Begin(sysStateMachine state)
	{
		this.m_OpenClose.Close();
	}

	protected override void StateClose_Main(sysStateMachine state)
	{
		if (this.m_OpenClose.IsClosed)
		{
			state.RequestState("idle");
		}
	}

	/// <summary>
	/// The panel is hidden only after StateClose_Main has seen IsClosed.
	/// </summary>
	protected override void StateClose_End(sysStateMachine state)
	{
		this.m_CloseEnd = true;
		this.m_BtnContainer.RootObject.SetActive(false);
	}

	protected override void StateMain_Begin(sysStateMachine state)
	{
		base.StateMain_Begin(state);
	}

	protected override void StateMain_Main(sysStateMachine state)
	{
	}

	protected override void StateMain_End(sysStateMachine state)
	{
		base.StateMain_End(state);
	}
}
