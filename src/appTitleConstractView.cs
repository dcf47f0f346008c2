/*
 * Presents the terms-of-use agreement panel on the title screen and records the player's consent.
 * StateLoad_Begin requests the panel prefab under the key "constract". StateLoad_End turns it into
 * a button container and binds its buttons to the TouchEvent handlers registered in Initialize.
 * The open and close states drive an open/close controller and wait on its IsOpened and IsClosed
 * flags before requesting "main" or "idle". Agreeing saves the contract version and pops the view,
 * while the other buttons open web pages or a notice window and leave the panel in place.
 */
using UnityEngine;

public class appTitleConstractView : sysViewBase {
	/// <summary>
	/// Event ids bound to the panel's buttons; MAX sizes the touch event table in
	/// SetupUITouchEvent, so any new id must be placed before it.
	/// </summary>
	private enum TouchEvent {
		READCONSTRACT,
		AGREE,
		DISAGREE,
		PRIVACY_POLICY,

		MAX,
	}

	/// <summary>
	/// Built from the loaded prefab in StateLoad_End; its RootObject is the panel root that the
	/// open and close states show and hide.
	/// </summary>
	private appUIButtonContainer	m_BtnContainer	= null;
	private appUiOpenCloseController	m_OpenClose	= null;

	public appTitleConstractView( string id ) : base( id ) {

	}

	public override void Initialize( sysViewController controller ) {
		base.Initialize( controller );
		SetupUITouchEvent();
	}

	/// <summary>
	/// Only the button container is released here, and it is nulled so that a second call skips it.
	/// </summary>
	public override void Release() {
		base.Release();
		if( m_BtnContainer != null ) {
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
	}

	private void SetupUITouchEvent() {
        touchEvent.Initialize((int)TouchEvent.MAX );
        touchEvent.SetProcess(0, TouchEvent.READCONSTRACT, OnTouchReadConstract);
        touchEvent.SetProcess(0, TouchEvent.AGREE, OnTouchAgree);
        touchEvent.SetProcess(0, TouchEvent.DISAGREE, OnTouchDisagree);
        touchEvent.SetProcess(0, TouchEvent.PRIVACY_POLICY, OnTouchPrivacyPolicy);
	}

	//--------------------------------------------------------------------
	//タッチイベント
	//--------------------------------------------------------------------
	private bool OnTouchReadConstract(sysEventController.Message msg) {
		appWebDisplayView view = new appWebDisplayView( "legal" );
		if( view != null ) {
			// The web view is pushed, and the sound played, only when the localized legal URL is
			// non-empty; with no entry the tap does nothing visible.
			string url = appLocalMessageParam.GetString( appLocalMessageParam.Category.COMMON, "URL", "base", "legal" );
			if( string.IsNullOrEmpty(url) == false ) {
				view.ChangeLoadUrl( url );
				viewController.Push( view.GetId(), view );
                appSoundManager.instance.PlaySE("btnNext");
            }
		}
		return	false;
	}

	private bool OnTouchAgree(sysEventController.Message msg) {
		// Stores the configured contract version as the accepted one and saves it before popping,
		// so the consent is kept after this view closes.
		appPlayerPrefs.SetLastContractId( appCommonParam.GetConstInt( appCommonParam.Category.SYSTEM, appCommonParam.CONTRACT_VER ) );
		appPlayerPrefs.SaveSystem();
		viewController.Pop();
        appSoundManager.instance.PlaySE("btnNext");
        return	false;
	}

	private bool OnTouchDisagree(sysEventController.Message msg) {
		// Shows a one-button notice instead of closing, so the player cannot leave the panel
		// without agreeing.
		NGUIWindowBase window = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);

		if(window != null) {
			string ok = "OK";
			// Falls back to the literal "OK" label when the localized messages are not available.
			if(appLocalMessageParam.isValid){
				ok = appLocalMessageParam.GetString(
							appLocalMessageParam.Category.COMMON,
							"System",
							"base",
							"ok");
			}

			string message = "同意が必要です";
            appSystemWindow.SetTitleText(string.Empty);
            appSystemWindow.SetMessageText(message);

			window.valueList.SetField("ok", ok);

			// 終了時に閉じる.
			window.AddEvent(NGUIWindowBase.EVENT_CLOSED, (desc) => {
						appSystemWindow.Destroy();	// ウィンドウを削除.
					});

			// 閉じるボタンを消す.
			window.SetChildActive("Close", false);
						
			// 最後のボタンイベントを検知する.
			window.AddEvent(NGUIWindowBase.EVENT_ENTER, (desc) =>
				{
					appSystemWindow.instance.Disactivate();
				});
		}
        appSoundManager.instance.PlaySE("btnNext");
        return	false;
	}

	private bool OnTouchPrivacyPolicy(sysEventController.Message msg) {
		// Same flow as the legal page, but it uses the "privacy" URL entry and the view id
		// "credit".
		appWebDisplayView view = new appWebDisplayView( "credit" );
		if( view != null ) {
			string url = appLocalMessageParam.GetString( appLocalMessageParam.Category.COMMON, "URL", "base", "privacy" );
			if( string.IsNullOrEmpty(url) == false ) {
				view.ChangeLoadUrl( url );
				viewController.Push( view.GetId(), view );
                appSoundManager.instance.PlaySE("btnNext");
            }
		}
		return	false;
	}

	private void SetupButton() {
		if( m_BtnContainer == null ) {
			return;
		}
		m_BtnContainer.BindButtonToEvent("Read", TouchEvent.READCONSTRACT );
		m_BtnContainer.BindButtonToEvent("Agree", TouchEvent.AGREE );
		m_BtnContainer.BindButtonToEvent("Disagree", TouchEvent.DISAGREE );

		// The privacy policy link is a 2D collider on the "Msg" child rather than a named button;
		// when no collider is found, no handler is bound to it.
		BoxCollider2D collodercal = NGUIUtil.FindChildComponentAll<BoxCollider2D>(m_BtnContainer.RootObject, "Msg", true);
        if ( collodercal != null ) {
            m_BtnContainer.BindCollider2DToEvent(collodercal, TouchEvent.PRIVACY_POLICY, "btnNext", 1.0f, UIButtonViewMessage.Trigger.OnClick);

        }
        
	}

	private void SetupUI() {
	}

	//#################################################################
	//状態
	//#################################################################
	//読み込み.
	protected override void		StateLoad_Begin(sysStateMachine state) {
		// The request is stored under "constract" so that StateLoad_End can fetch the same result
		// by key.
		m_Requests.Add( "constract", appAsset.loader.LoadBuiltin(true, "Prefabs/UI/Title/Panel_Constract.prefab", null) );
	}

	protected override void		StateLoad_End(sysStateMachine state) {
		m_BtnContainer = appUIUtil.SetupButtonContainer( m_Requests.Get("constract"), GetId() );
		m_OpenClose = new appUiOpenCloseController();
		// The open/close controller is created here because it needs the root object of the loaded
		// prefab.
		m_OpenClose.Initialize( m_BtnContainer.RootObject );

		SetupButton();
		SetupUI();

		// Kept hidden until StateOpen_Begin activates the root and calls Open.
		m_BtnContainer.RootObject.SetActive(false);
	}

	//開く.
	protected override void		StateOpen_Begin(sysStateMachine state) {
		//ルートをオン.
		m_BtnContainer.RootObject.SetActive(true);

		//UIオープン.
		m_OpenClose.Open();
	}

	protected override void		StateOpen_Main(sysStateMachine state) {
		// Polled each update; the view stays in the open state until the controller reports fully
		// opened.
		if( m_OpenClose.IsOpened == true ) {
			state.RequestState("main");
		}
	}

	protected override void		StateOpen_End(sysStateMachine state) {
		base.StateOpen_End(state);
	}

	//閉じる.
	protected override void		StateClose_Begin(sysStateMachine state) {
		//UI閉じる.
		m_OpenClose.Close();
	}

	protected override void		StateClose_Main(sysStateMachine state) {

		// Polled each update; the view stays in the close state until Close has finished.
		if( m_OpenClose.IsClosed == true ) {
			//状態を閉じるに.
			state.RequestState("idle");
		}		
	}

	protected override void		StateClose_End(sysStateMachine state) {
		// Marks closing as finished and hides the root, so the panel stays invisible until it is
		// opened again.
		m_CloseEnd = true;
		m_BtnContainer.RootObject.SetActive(false);
	}

	//メイン状態.
	protected override void		StateMain_Main(sysStateMachine state) {
		base.StateMain_Main(state);
    }
}
