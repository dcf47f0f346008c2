/*
 * Builds and runs a menu panel of buttons that opens web pages, a balance window or another view.
 * During the load state the panel prefab is requested under this view's id, then turned into a
 * button container whose named buttons are bound to touch events, each routed to one handler
 * registered in Initialize. The panel stays hidden until the open state activates it and starts
 * its open animation, moving to "main" once that finishes. The close state plays the close
 * animation, moves to "idle" when it finishes, then hides the root again. The handlers push new
 * views onto the shared view controller.
 */
using System;
using UnityEngine;

public class appHomeOtherInOtherView : sysViewBase
{
    /// <summary>
    /// Each value indexes a slot in the touch event table. MAX is the count used to size that
    /// table, so any new event must go before it.
    /// </summary>
    private enum TouchEvent
    {
        RETURN,
        COPY_RIGHT,
        CREDIT,
        TERMS_OF_SERVICE,
        PRIVACY_POLICY,
        BOUGHT,
        WARTIME_CAREER,
        MAX
    }

    /// <summary>
    /// Created in StateLoad_End from the loaded prefab and set back to null by Release. The open
    /// and close states use it without a null check, so they rely on loading having built it.
    /// </summary>
    private appUIButtonContainer m_BtnContainer = null;

    /// <summary>
    /// Plays the panel's open and close animation. The open and close states poll its IsOpened and
    /// IsClosed flags each step.
    /// </summary>
    private appUiOpenCloseController m_OpenClose = null;

    private readonly string RESOURCE_PATH = "Prefabs/UI/Other/Panel_OtherInOther.prefab";

    public appHomeOtherInOtherView(string id)
        : base(id)
    {
    }

    public override void Initialize(sysViewController controller)
    {
        base.Initialize(controller);

        // Sizing by MAX gives every enum value below its own slot before the handlers are
        // registered.
        touchEvent.Initialize((int)TouchEvent.MAX);
        touchEvent.SetProcess(0, TouchEvent.RETURN, OnTouchReturn);
        touchEvent.SetProcess(0, TouchEvent.COPY_RIGHT, OnCopyRight);
        touchEvent.SetProcess(0, TouchEvent.CREDIT, OnCredit);
        touchEvent.SetProcess(0, TouchEvent.TERMS_OF_SERVICE, OnTermsOfService);
        touchEvent.SetProcess(0, TouchEvent.PRIVACY_POLICY, OnPrivacyPolicy);
        touchEvent.SetProcess(0, TouchEvent.BOUGHT, OnBought);
        touchEvent.SetProcess(0, TouchEvent.WARTIME_CAREER, OnWartimeCareer);
    }

    /// <summary>
    /// Must run only after m_BtnContainer exists, because BindEvent binds through it. StateLoad_End
    /// calls this right after building the container.
    /// </summary>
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
        // Only the return button passes the extra "btnBack" and 1.0f arguments. The other buttons
        // use the defaults.
        m_BtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.RETURN, "btnBack", 1.0f);
        m_BtnContainer.BindButtonToEvent("Btn_CopyRight", TouchEvent.COPY_RIGHT);
        m_BtnContainer.BindButtonToEvent("Btn_Credit", TouchEvent.CREDIT);
        m_BtnContainer.BindButtonToEvent("Btn_TermsOfService", TouchEvent.TERMS_OF_SERVICE);
        m_BtnContainer.BindButtonToEvent("Btn_PrivacyPolicy", TouchEvent.PRIVACY_POLICY);
        m_BtnContainer.BindButtonToEvent("Btn_Bought", TouchEvent.BOUGHT);
        m_BtnContainer.BindButtonToEvent("Btn_WartimeCareer", TouchEvent.WARTIME_CAREER);
    }


    /// <summary>
    /// The null check skips the container when loading never built one. The field is cleared so a
    /// later call does not release it twice.
    /// </summary>
    public override void Release()
    {
        if (null != m_BtnContainer)
        {
            m_BtnContainer.Release();
            m_BtnContainer = null;
        }
        base.Release();
    }


    /// <summary>
    /// The request is stored under the view id so that StateLoad_End can fetch the same request.
    /// </summary>
    protected override void StateLoad_Begin(sysStateMachine state)
    {
        // Register the loading information.
        m_Requests.Add(this.GetId(), appAsset.loader.LoadBuiltin(true, RESOURCE_PATH));
    }


    protected override void StateLoad_End(sysStateMachine state)
    {
        sysAssetLoader.RequestInfo requestInfo = m_Requests.Get(this.GetId());
        // All setup below runs only when a request is found under this view's id.
        if (requestInfo != null)
        {
            // Setup the instance.
            m_BtnContainer = appUIUtil.SetupButtonContainer(requestInfo, this.GetId());
            m_OpenClose = new appUiOpenCloseController();
            // The controller is given the container's root object, so the container must be built
            // first.
            m_OpenClose.Initialize(m_BtnContainer.RootObject);

            this.Setup();

            // Initially object is deactived.
            m_BtnContainer.RootObject.SetActive(false);
        }
    }


    protected override void StateOpen_Begin(sysStateMachine state)
    {
        // The root is activated before Open so the animation plays on a visible object.
        m_BtnContainer.RootObject.SetActive(true);

        m_OpenClose.Open();
    }

    protected override void StateOpen_Main(sysStateMachine state)
    {
        // Checked on each step of the open state. Once the animation reports it has opened, the
        // state machine moves to "main".
        if (m_OpenClose.IsOpened)
        {
            state.RequestState("main");
        }
    }

    protected override void StateOpen_End(sysStateMachine state)
    {
        // The flag is inherited from sysViewBase and is set as the open state ends.
        m_OpenEnd = true;
    }


    protected override void StateClose_Begin(sysStateMachine state)
    {
        m_OpenClose.Close();
    }


    protected override void StateClose_Main(sysStateMachine state)
    {
        // Works like StateOpen_Main: the state machine moves to "idle" only after the close
        // animation reports it has closed.
        if (m_OpenClose.IsClosed)
        {
            state.RequestState("idle");
        }
    }


    protected override void StateClose_End(sysStateMachine state)
    {
        m_CloseEnd = true;

        // Hiding the root after the close animation leaves the panel in the same inactive state it
        // had after loading.
        m_BtnContainer.RootObject.SetActive(false);
    }

    //*****************************************************************************
    //! @brief  指定されたURLの情報をかく
    //*****************************************************************************
    private bool OnCopyRight(sysEventController.Message msg)
    {
        appWebDisplayView nextView = new appWebDisplayView("copyRight");

        if (null != nextView)
        {
            // If the looked-up URL is null or empty, nothing is pushed, no sound plays and the new
            // view is simply dropped.
            string url = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "URL", "base","copyright" );

            if (false == string.IsNullOrEmpty(url))
            {
                nextView.ChangeLoadUrl(url);
                viewController.Push(nextView.GetId(), nextView);

                appSoundManager.instance.PlaySE("btnNext");
            }
        }

        return false;
    }

    //*****************************************************************************
    //! @brief  クレジット表示
    //*****************************************************************************
    private bool OnCredit(sysEventController.Message msg)
    {
        appWebDisplayView nextView = new appWebDisplayView("credit");

        if (null != nextView)
        {
            // Same flow as OnCopyRight, but it reads the "credit" URL key.
            string url = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "URL", "base", "credit");

            if (false == string.IsNullOrEmpty(url))
            {
                nextView.ChangeLoadUrl(url);
                viewController.Push(nextView.GetId(), nextView);

                appSoundManager.instance.PlaySE("btnNext");
            }
        }

        return false;
    }

    //*****************************************************************************
    //! @brief  規約
    //*****************************************************************************
    private bool OnTermsOfService(sysEventController.Message msg)
    {
		// The URL is read before the view is built. Both must be valid before anything is pushed.
		string url = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "URL", "base", "legal");		
		appWebDisplayView nextView = new appWebDisplayView("credit");

		if( null != nextView && false == string.IsNullOrEmpty(url) )
		{
			nextView.ChangeLoadUrl(url);
			viewController.Push(nextView.GetId(), nextView);

			appSoundManager.instance.PlaySE("btnNext");
		}
        return false;    
    }

    //*****************************************************************************
    //! @brief  プライバシー表示
    //*****************************************************************************
    private bool OnPrivacyPolicy(sysEventController.Message msg)
    {
        appWebDisplayView nextView = new appWebDisplayView("credit");

        if (null != nextView)
        {
			// Reads the "privacy" key under the same rule: an empty URL pushes nothing.
			string url = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "URL", "base", "privacy");

			if (false == string.IsNullOrEmpty(url))
            {
                nextView.ChangeLoadUrl(url);
                viewController.Push(nextView.GetId(), nextView);

                appSoundManager.instance.PlaySE("btnNext");
            }
        }
        return false;
    }
	
	    //*****************************************************************************
    //! @brief  課金     <bought>：現在の有料＋GP額  <handout>：現在の無料＋GP額
    //*****************************************************************************
    private bool OnBought(sysEventController.Message msg)
    {
        // A single-button common window that shows the player's current balances.
        appCommonWindowView nextView = new appCommonWindowView("bought", appCommonWindowView.WindowType.SINGLE, false);

        if (null != nextView)
        {
			appMessageParam.MessageSet messageSet = appMessageParam.GetMessageSet(appMessageParam.Category.UI,"Other", "Bought");

            // If the message set is missing, no window is pushed and no sound plays.
            if (null != messageSet)
            {
                nextView.SetTitle(messageSet.GetString("title"));

                string message = messageSet.GetString("message");
                // Replace swaps every occurrence of the tag. For example, "Paid <bought> Free
                // <handout>" with charge_money 120 and free_money 30 becomes "Paid 120 Free 30".
                message = message.Replace("<bought>", appPlayerPrefs.playerData.charge_money.ToString());
                message = message.Replace("<handout>", appPlayerPrefs.playerData.free_money.ToString());

                nextView.SetMessage(message);

                string buttonLabel= appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "System", "base", "ok");
				
				// The label goes on button index 0, the window's only button.
				nextView.SetButtonLabel(buttonLabel, 0);
                viewController.Push(nextView.GetId(), nextView);

                appSoundManager.instance.PlaySE("btnNext");
            }
        }

        return false;
    }

    /// <summary>
    /// Unlike the other handlers, this one calls ClosePush instead of Push and plays the sound with
    /// no checks.
    /// </summary>
    private bool OnWartimeCareer(sysEventController.Message msg)
    {
		// 一旦閉じて、WartimeCareerを開く        
		viewController.ClosePush( "wartimeCareer", new appHomeWartimeCareerView("wartimeCareer"));		

        // SE再生
        appSoundManager.instance.PlaySE("btnNext");

        return false;
    }



}
