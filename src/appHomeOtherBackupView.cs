/*
 * Drives the backup screen: a return button, a help link, and a backup button that asks for
 * confirmation before saving through appGooglePlayGamesUtility. Besides the standard load, open,
 * main and close states, it adds "signin" and "backup" states. Confirming the dialog requests
 * signin, which shows a loading overlay and starts sign-in. Success moves on to backup; failure
 * removes the overlay and returns to main. Backup starts the save and, once the utility is no
 * longer busy, removes the overlay and returns to main.
 */
using UnityEngine;

public class appHomeOtherBackupView : sysViewBase
{
	private appUIButtonContainer m_BtnContainer;
	private appUiOpenCloseController m_OpenClose;

	public appHomeOtherBackupView(string id) : base(id)
	{}

	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );
		
		// Setup touch event.
		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess((int)EventPhase.StateMain, TouchEvent.RETURN, new sysEventController.EventProcess(this.OnTouchReturn));
		touchEvent.SetProcess((int)EventPhase.StateMain, TouchEvent.ATTENTION, new sysEventController.EventProcess(this.OnAttention));
		touchEvent.SetProcess((int)EventPhase.StateMain, TouchEvent.BACKUP, new sysEventController.EventProcess(this.OnBackup));
		
		// These two states are entered only through RequestState: signin from the parameterless
		// OnBackup, and backup from StateSignin_Main.
		m_State.AddState("signin", new sysStateMachine.StateMethod(this.StateSignin_Begin), new sysStateMachine.StateMethod(this.StateSignin_Main), new sysStateMachine.StateMethod(this.StateSignin_End));
		m_State.AddState("backup", new sysStateMachine.StateMethod(this.StateBackup_Begin), new sysStateMachine.StateMethod(this.StateBackup_Main), new sysStateMachine.StateMethod(this.StateBackup_End));
	}

	private void Setup()
	{
		this.BindEvent();
	}

	private void BindEvent()
	{
		// The return button also takes a sound name and a float; the other two buttons use the
		// short overload.
		m_BtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.RETURN, "btnBack", 1.0f);
		m_BtnContainer.BindButtonToEvent("Btn_Attention", TouchEvent.ATTENTION);
		m_BtnContainer.BindButtonToEvent("Btn_Backup", TouchEvent.BACKUP);
	}

	/// @brief リリース.
	public override void Release()
	{
		if (m_BtnContainer != null)
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}

		base.Release();
	}

	/// @brief Load開始.
	protected override void StateLoad_Begin(sysStateMachine state)
	{
	    m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, RESOURCE_PATH, null));
	}

	/// @brief Load終了.
	protected override void StateLoad_End(sysStateMachine state)
	{
		// Read back with the same view-id key that StateLoad_Begin used.
		sysAssetLoader.RequestInfo info = m_Requests.Get(GetId());
		
		if(info != null)
		{
			m_BtnContainer = appUIUtil.SetupButtonContainer(info, GetId());
			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize(m_BtnContainer.RootObject);
			
			this.Setup();
			
			// The root stays hidden until StateOpen_Begin.
			m_BtnContainer.RootObject.SetActive(false);
		}
	}

	/// @brief Open開始.
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		m_BtnContainer.RootObject.SetActive(true);
		m_OpenClose.Open();
	}

	/// @brief Open主体.
	protected override void StateOpen_Main(sysStateMachine state)
	{
		// Polled every frame until the open animation finishes.
		if (m_OpenClose.IsOpened == true)
		{
			state.RequestState("main");
		}
	}

	protected override void StateOpen_End(sysStateMachine state)
	{
		m_OpenEnd = true;
	}

	/// @brief Close開始.
	protected override void StateClose_Begin(sysStateMachine state)
	{
		m_OpenClose.Close();
	}

	/// @brief Close主体.
	protected override void StateClose_Main(sysStateMachine state)
	{
		// Polled every frame until the close animation finishes.
		if (m_OpenClose.IsClosed == true)
		{
			state.RequestState("idle");
		}
	}
	
	/// @brief Close終了.
	protected override void StateClose_End(sysStateMachine state)
	{
		m_CloseEnd = true;
		m_BtnContainer.RootObject.SetActive(false);
	}

	protected void StateSignin_Begin(sysStateMachine state)
	{
		// NGUILoadingを表示は完全に手動操作.
		NGUILoading.Create( "loading", false );
		
		// The result is read later by StateSignin_Main through IsBusy and IsSignin.
		appGooglePlayGamesUtility.Instance.Signin();
	}

	protected void StateSignin_Main(sysStateMachine state)
	{
		// Skips polling for the first 0.1 s of the state. For example, at a state time of 0.05 it
		// returns, and at 0.12 it checks IsBusy.
		if( state.time <= 0.1f )
			return;
		
		if( appGooglePlayGamesUtility.Instance.IsBusy == false )
		{
			if( appGooglePlayGamesUtility.Instance.IsSignin == true )
			{
				// The overlay stays up through the backup state, which removes it when that state
				// finishes.
				m_State.RequestState("backup");
			}
			else
			{
				// When sign-in ends without IsSignin, the overlay is removed here, because the
				// backup state that would otherwise remove it is skipped.
				if( NGUILoading.HasInstance() )
					NGUILoading.Destroy();
				m_State.RequestState("main");
			}
		}
	}

	protected void StateSignin_End(sysStateMachine state)
	{}

	protected void StateBackup_Begin(sysStateMachine state)
	{
		// The outcome of the backup is not checked; StateBackup_Main waits only for IsBusy to
		// become false.
		appGooglePlayGamesUtility.Instance.Backup();
	}

	protected void StateBackup_Main(sysStateMachine state)
	{
		// Uses the same 0.1 s delay before the first busy check as the signin state.
		if( state.time <= 0.1f )
			return;
		
		if( appGooglePlayGamesUtility.Instance.IsBusy == false )
		{
			if( NGUILoading.HasInstance() )
				NGUILoading.Destroy();
			m_State.RequestState("main");
		}
	}
	
	protected void StateBackup_End(sysStateMachine state)
	{}

	private bool OnAttention(sysEventController.Message msg)
	{
		// The help URL comes from COMMON, "URL", "base", "help". An empty value opens nothing, but
		// the sound still plays.
		string url = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "URL", "base", "help");
		if( !string.IsNullOrEmpty(url))
		{
			Application.OpenURL(url);
		}
		appSoundManager.instance.PlaySE( "btnNext" );
		return false;
	}

	private bool OnBackup(sysEventController.Message msg)
	{
		// A two-button dialog. Only the left button has a callback set here: the parameterless
		// OnBackup overload.
		appCommonWindowView backupConfirm = new appCommonWindowView("backupConfirm", appCommonWindowView.WindowType.DOUBLE);

		if(backupConfirm != null)
		{
			// The title and message come from the UI table under "Other" and "Backup". If that set
			// is missing, SetTitle and SetMessage are not called.
			appMessageParam.MessageSet backupMessageSet = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Other", "Backup");
			if(backupMessageSet != null)
			{
				backupConfirm.SetTitle(backupMessageSet.GetString("title"));
				backupConfirm.SetMessage(backupMessageSet.GetString("message"));
			}
		
			appMessageParam.MessageSet baseMessageSet = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.COMMON, "System", "base");
			if(baseMessageSet != null)
			{
				// Index 0 is the left, confirming button ("yes"); index 1 is "no". Both labels
				// come from the local COMMON "System" and "base" set.
				backupConfirm.SetButtonLabel(baseMessageSet.GetString("yes"),0);
				backupConfirm.SetButtonLabel(baseMessageSet.GetString("no"), 1);
			}
			// コールバック指定.
			backupConfirm.SetOnDoubleLeft(OnBackup);
			// Pushed onto the view controller above this view.
			viewController.Push( backupConfirm.GetId(), backupConfirm );	
			appSoundManager.instance.PlaySE( "btnNext" );
		}
		return false;
	}

	private void OnBackup()
	{
		// Starts the signin, then backup, chain. This overload is separate from the touch handler
		// of the same name.
		this.m_State.RequestState("signin");
	}

	enum TouchEvent
	{
		RETURN,
		ATTENTION,
		BACKUP,
		
		/// <summary>
		/// MAX equals the event count (3) and is used to size the touch table.
		/// </summary>
		MAX,
	}

	private readonly string RESOURCE_PATH = "Prefabs/UI/Other/Panel_OtherBackup.prefab";
}
