/*
 * Shows the official-links panel: a return button and three buttons that each open an external
 * URL. After the prefab loads under the view id, Setup binds the four buttons to TouchEvent
 * values, and Initialize maps each value to a handler for the main phase. Each link handler reads
 * its URL from the COMMON local message table under "URL" and "base" with its own key, opens the
 * URL when it is non-empty, and plays the same sound either way. Opening and closing run the panel
 * animation and switch to main or idle once it finishes.
 */
using UnityEngine;

public class appHomeOfficialSitesView : sysViewBase
{
	private appUIButtonContainer m_BtnContainer;
	private appUiOpenCloseController m_OpenClose;

	public appHomeOfficialSitesView(string id) : base(id)
	{}

	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );
		
		// Setup touch event.
		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess((int)EventPhase.StateMain, TouchEvent.RETURN, new sysEventController.EventProcess(this.OnTouchReturn));
		// Each link event has its own handler, and all of them are registered for the main phase
		// only.
		touchEvent.SetProcess((int)EventPhase.StateMain, TouchEvent.OFFICIAL_SITE, new sysEventController.EventProcess(this.OnOfficialSite));
		touchEvent.SetProcess((int)EventPhase.StateMain, TouchEvent.TWITTER, new sysEventController.EventProcess(this.OnTwitter));
		touchEvent.SetProcess((int)EventPhase.StateMain, TouchEvent.YOU_TUBE, new sysEventController.EventProcess(this.OnYoutube));
	}

	/// <summary>
	/// Called once from StateLoad_End after the container exists. ObjectsSetup is empty, so only
	/// BindEvent has any effect.
	/// </summary>
	private void Setup()
	{
		ObjectsSetup();
		BindEvent();
	}

	private void ObjectsSetup()
	{

	}
	
	private void BindEvent()
	{
		// The return button uses the longer overload, which also takes a sound name and a float;
		// the link buttons use the short form.
		m_BtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.RETURN, "btnBack", 1.0f);
		m_BtnContainer.BindButtonToEvent("btn_officialSite", TouchEvent.OFFICIAL_SITE);
		m_BtnContainer.BindButtonToEvent("btn_twitter", TouchEvent.TWITTER);
		m_BtnContainer.BindButtonToEvent("btn_movingImage", TouchEvent.YOU_TUBE);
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
		// Read back with the same view-id key that StateLoad_Begin used for the request.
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
		// Hides the root again, which matches the state left after loading.
		m_BtnContainer.RootObject.SetActive(false);
	}

	private bool OnOfficialSite(sysEventController.Message msg)
	{
		// The lookup path is COMMON, "URL", "base", "top". If the value is missing or empty, no
		// URL is opened, but the sound below still plays.
		string officialSiteUrl = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "URL", "base", "top");
		if( !string.IsNullOrEmpty(officialSiteUrl))
		{
			Application.OpenURL(officialSiteUrl);
		}
		appSoundManager.instance.PlaySE( "btnNext" );
		// Returns false on every path, as the other two link handlers do.
		return false;
	}

	private bool OnTwitter(sysEventController.Message msg)
	{
		// Same pattern as OnOfficialSite, using the key "twitter".
		string twitterUrl = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "URL", "base", "twitter");
		if( !string.IsNullOrEmpty(twitterUrl))
		{
			Application.OpenURL(twitterUrl);
		}
		appSoundManager.instance.PlaySE( "btnNext" );
		return false;
	}

	private bool OnYoutube(sysEventController.Message msg)
	{
		// Same pattern again, using the key "youtube".
		string youtubeUrl = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "URL", "base", "youtube");
		if( !string.IsNullOrEmpty(youtubeUrl))
		{
			Application.OpenURL(youtubeUrl);
		}
		appSoundManager.instance.PlaySE( "btnNext" );
		return false;
	}

	enum TouchEvent
	{
		RETURN,
		OFFICIAL_SITE,
		TWITTER,
		YOU_TUBE,
		
		/// <summary>
		/// MAX equals the number of events (4) and is passed to touchEvent.Initialize as the table
		/// size.
		/// </summary>
		MAX,
	}

	private readonly string RESOURCE_PATH = "Prefabs/UI/Other/Panel_OtherOfficial.prefab";
}
