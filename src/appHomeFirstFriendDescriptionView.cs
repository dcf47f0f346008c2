/*
 * Shows a first-friend description panel with a single close button. The prefab is requested under
 * the fixed key "firstFriend" in StateLoad_Begin and read back under that same key in
 * StateLoad_End, where the button container and the open/close animator are built and the root is
 * hidden. Opening shows the root and waits for the open animation to finish before going to main.
 * Closing waits for the close animation to finish, then hides the root again.
 */
using UnityEngine;

public class appHomeFirstFriendDescriptionView : sysViewBase
{
	private appUIButtonContainer m_BtnContainer;
	private appUiOpenCloseController m_OpenClose;

	public appHomeFirstFriendDescriptionView(string id) : base(id)
	{}

	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );
		
		// Setup touch event.
		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess((int)EventPhase.StateMain, TouchEvent.RETURN, new sysEventController.EventProcess(this.OnTouchReturn));
	}

	/// <summary>
	/// Empty; it is called from StateLoad_End just before BindEvent.
	/// </summary>
	private void ObjectsInitialize( GameObject root )
	{
	}
	
	private void BindEvent( GameObject root )
	{
		// Pressing the close button raises RETURN, which Initialize sends to OnTouchReturn in the
		// main phase only.
		m_BtnContainer.BindButtonToEvent("Btn_Close", TouchEvent.RETURN);
	}

	
	/// @brief リリース.
	public override void Release()
	{
		// Stays null if loading never built a container; in that case only the base release runs.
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
	    m_Requests.Add( "firstFriend", appAsset.loader.LoadBuiltin(true, RESOURCE_PATH, null));
	}

	/// @brief Load終了.
	protected override void StateLoad_End(sysStateMachine state)
	{
		sysAssetLoader.RequestInfo info = m_Requests.Get("firstFriend");
		
		if(info != null)
		{
			// The open and close states use the m_BtnContainer and m_OpenClose that are set here.
			m_BtnContainer = appUIUtil.SetupButtonContainer(info, "firstFriend");
			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize(m_BtnContainer.RootObject);
			
			this.ObjectsInitialize(m_BtnContainer.RootObject);
			this.BindEvent(m_BtnContainer.RootObject);
			
			// The root stays hidden until StateOpen_Begin activates it.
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
		// Polled every frame; main is requested only once the open animation reports that it is
		// done.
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
		// Polled every frame until the close animation ends, then goes to idle.
		if (m_OpenClose.IsClosed == true)
		{
			state.RequestState("idle");
		}
	}
	
	/// @brief Close終了.
	protected override void StateClose_End(sysStateMachine state)
	{
		m_CloseEnd = true;
		// Hides the root again, which matches the hidden state that StateLoad_End leaves.
		m_BtnContainer.RootObject.SetActive(false);
	}


	enum TouchEvent
	{
		RETURN,
		
		MAX,
	}
	
	private readonly string RESOURCE_PATH = "Prefabs/UI/Other/Panel_FirstFriendDescription.prefab";
}
