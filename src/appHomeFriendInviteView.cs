/// <summary>
/// Shows the friend invitation panel and lets the player send an invitation through LINE or mail.
/// Loading first loads a character icon atlas and then the panel prefab; when loading ends the
/// buttons are bound and the panel stays hidden until the open state shows it and plays its open
/// animation. In the main state the LINE and mail buttons each ask the server to generate an
/// invitation message and move the view to the invite state. A successful request hands the message
/// to the platform plugin and moves the view to the wait state, which pops the view after
/// INVITE_WAIT_TIME. The m_IsEndInvite flag and the current state name together block a second
/// invitation while one is in flight.
/// </summary>
public class appHomeFriendInviteView : sysViewBase
{
	// =========================================================
	// define

	const float INVITE_WAIT_TIME = 0.5f;

	// タッチイベント
	enum TouchEvent
	{
		/// <summary>
		/// These values are the event ids passed to touchEvent.SetProcess and to BindButtonToEvent,
		/// so each entry ties one button to one handler.
		/// </summary>
		RETURN = 0,
		LINE_START,
		MAIL_START,

		/// <summary>
		/// Not a button: its integer value sizes the touch event table in Initialize, so any new
		/// event must be added above it.
		/// </summary>
		MAX,
	}

	/// <summary>
	/// Loaded as a built-in asset in StateLoad_Main and read back under this view's id in
	/// StateLoad_End.
	/// </summary>
	readonly string RESOURCE_PATH = "Prefabs/UI/Friend/Panel_FriendAttract.prefab";

	// =========================================================
	// members

	appUIButtonContainer m_BtnContainer;
	/// <summary>
	/// Drives the panel's open and close animation; the open and close states poll its IsOpened and
	/// IsClosed flags to know when to move on.
	/// </summary>
	appUiOpenCloseController m_OpenClose;

	/// <summary>
	/// 招待処理を行ったか
	/// </summary>
	private bool	m_IsEndInvite = true;

	// =========================================================
	// functions

	//--------------------------------------------------------------------------------------
	///**
	// @brief コンストラクタ
	//*/
	//--------------------------------------------------------------------------------------
	public appHomeFriendInviteView( string id ):base(id)
	{
	}

	//--------------------------------------------------------------------------------------
	///**
	// @brief 初期化
	//*/
	//--------------------------------------------------------------------------------------
	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );
		// Registers the two invitation states beside the base class states. OnLine and OnMail
		// compare the current state name against these exact strings, so renaming a state here
		// means changing those checks too.
		m_State.AddState( "invite",
						  new sysStateMachine.StateMethod(StateInvite_Begin),
						  new sysStateMachine.StateMethod(StateInvite_Main),
						  new sysStateMachine.StateMethod(StateInvite_End) );
		m_State.AddState( "wait",
						  new sysStateMachine.StateMethod(StateWait_Begin),
						  new sysStateMachine.StateMethod(StateWait_Main),
						  new sysStateMachine.StateMethod(StateWait_End) );

		// タッチイベント定義
		touchEvent.Initialize( (int)TouchEvent.MAX );
		// Handlers are registered under group 0, and BindEvent later ties the prefab's buttons to
		// the same TouchEvent ids, so both steps must use matching ids.
		touchEvent.SetProcess( 0, TouchEvent.RETURN, this.OnTouchReturn );
		touchEvent.SetProcess( 0, TouchEvent.LINE_START, this.OnLine );
		touchEvent.SetProcess( 0, TouchEvent.MAIL_START, this.OnMail );

		// Starts true so the first tap on either invite button passes the guard in OnLine and
		// OnMail.
		m_IsEndInvite = true;
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	void Setup()
	{
		ObjectsSetup();
		
		BindEvent();
	}

	/// <summary>
	/// オブジェクトのセットアップ
	/// </summary>
	void ObjectsSetup()
	{
	}

	/// <summary>
	/// イベントの紐付け
	/// </summary>
	void BindEvent()
	{
		// Binds prefab buttons by name. Only the return button gets a sound name and a value of
		// 1.0; the invite buttons take the defaults of BindButtonToEvent and play their own sound
		// in their handlers.
		m_BtnContainer.BindButtonToEvent( "Btn_Return", TouchEvent.RETURN, "btnBack", 1.0f );
		m_BtnContainer.BindButtonToEvent( "Btn_Line", TouchEvent.LINE_START );
		m_BtnContainer.BindButtonToEvent( "Btn_Mail", TouchEvent.MAIL_START );
	}

	//--------------------------------------------------------------------------------------
	///**
	// @brief 開放
	/// 必要に応じて派生先でオーバーライド.
	//*/
	//--------------------------------------------------------------------------------------
	public override void Release()
	{
		// The container exists only if StateLoad_End found a request result, so it is released
		// only when set; nulling it keeps a second Release from touching it.
		if( m_BtnContainer != null )
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
		
		base.Release();

		// Unloads the atlas that StateLoad_Begin loaded; the two calls are paired by the same
		// atlas name.
		appUIAtlasContainer.instance.Unload( "atlas_charactericondivision" );
	}

	//--------------------------------------------------------------------------------------
	///**
	// @brief ロード状態初期処理
	/// 必要に応じて派生先でオーバーライド.
	//*/
	//--------------------------------------------------------------------------------------
	protected override void StateLoad_Begin( sysStateMachine state )
	{
		// The atlas load starts here, and StateLoad_Main waits for it before issuing the prefab
		// request.
		appUIAtlasContainer.instance.AtlasLoad( "atlas_charactericondivision", true );
	}

	//--------------------------------------------------------------------------------------
	///**
	// @brief ロード状態更新処理
	//*/
	//--------------------------------------------------------------------------------------
	protected override void StateLoad_Main( sysStateMachine state )
	{
		// Step 0 waits for the atlas container to finish, then queues the prefab load under this
		// view's id and jumps to step 10. At step 10 the base class handles the rest of loading.
		switch( state.proc )
		{
			case 0:
				if( appUIAtlasContainer.instance.IsBusy() == false )
				{
					m_Requests.Add( GetId(), appAsset.loader.LoadBuiltin( true, RESOURCE_PATH, null  ) );
					state.proc = 10;
				}
				break;
			case 10:
				base.StateLoad_Main( state );
				break;
		}
	}

	//--------------------------------------------------------------------------------------
	///**
	// @brief ロード状態終了処理
	//*/
	//--------------------------------------------------------------------------------------
	protected override void StateLoad_End( sysStateMachine state )
	{
		// When the result is null, no button container or open/close controller is created. The
		// open and close states use both of them directly, so they rely on this lookup succeeding.
		sysAssetLoader.RequestInfo info = m_Requests.Get( GetId() );
		if( info != null )
		{			
			// Buttonの設定
			m_BtnContainer = appUIUtil.SetupButtonContainer( info, GetId() );

			// 開閉のコントール用
			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize( m_BtnContainer.RootObject );

			Setup();

			// The panel is hidden right after setup and is shown again only in StateOpen_Begin.
			m_BtnContainer.RootObject.SetActive( false );
		}
	}

	//--------------------------------------------------------------------------------------
	///**
	// @brief 開く状態の開始処理
	//*/
	//--------------------------------------------------------------------------------------
	protected override void StateOpen_Begin( sysStateMachine state )
	{
		// The root is activated before Open so the animation runs on a visible object.
		m_BtnContainer.RootObject.SetActive( true );
		m_OpenClose.Open();
	}

	//--------------------------------------------------------------------------------------
	///**
	// @brief 開く状態の更新処理
	//*/
	//--------------------------------------------------------------------------------------
	protected override void StateOpen_Main( sysStateMachine state )
	{
		// Polled every frame until the open animation ends. Switching to main runs StateOpen_End
		// and then StateMain_Begin, which enables input.
		if( m_OpenClose.IsOpened == true )
		{
			// メイン状態にする
			state.RequestState( "main" );
		}
	}

	//--------------------------------------------------------------------------------------
	///**
	// @brief 開く状態の終了処理
	//*/
	//--------------------------------------------------------------------------------------
	protected override void StateOpen_End( sysStateMachine state )
	{
		m_OpenEnd = true;
	}

	//--------------------------------------------------------------------------------------
	///**
	// @brief 閉じる状態の開始処理
	//*/
	//--------------------------------------------------------------------------------------
	protected override void StateClose_Begin( sysStateMachine state )
	{
		m_OpenClose.Close();
	}

	//--------------------------------------------------------------------------------------
	///**
	// @brief 閉じる状態の更新処理
	//*/
	//--------------------------------------------------------------------------------------
	protected override void StateClose_Main( sysStateMachine state )
	{
		// Once closed, the view goes to idle, and StateClose_End marks the close as finished and
		// hides the panel root.
		if( m_OpenClose.IsClosed == true )
		{
			state.RequestState( "idle" );
		}
	}

	//--------------------------------------------------------------------------------------
	///**
	// @brief 閉じる状態の終了処理
	//*/
	//--------------------------------------------------------------------------------------
	protected override void StateClose_End( sysStateMachine state )
	{
		m_CloseEnd = true;
		m_BtnContainer.RootObject.SetActive( false );
	}

	//--------------------------------------------------------------------------------------
	///**
	// @brief メイン状態の開始処理
	//*/
	//--------------------------------------------------------------------------------------
	protected override void StateMain_Begin( sysStateMachine state )
	{
		// 入力を開始する
		this.OnInputEnable();
	}

	//--------------------------------------------------------------------------------------
	///**
	// @brief メイン状態の更新処理
	//*/
	//--------------------------------------------------------------------------------------
	protected override void StateMain_Main( sysStateMachine state )
	{
	}

	//--------------------------------------------------------------------------------------
	///**
	// @brief メイン状態の終了処理
	//*/
	//--------------------------------------------------------------------------------------
	protected override void StateMain_End( sysStateMachine state )
	{
		// 入力を終了する
		this.OnInputDisable();
	}
	#region Invite
	/// <summary>
	/// LINE,MAIL送信時のロジック
	/// </summary>
	/// <param name="state">State.</param>
	protected void StateInvite_Begin( sysStateMachine state )
	{
	}
	/// <summary>
	/// Runs every frame while the invitation request is in flight and keeps a loading indicator
	/// shown; the request callbacks are what move the view out of this state.
	/// </summary>
	protected void StateInvite_Main( sysStateMachine state )
	{
		if( !NGUILoading.HasInstance() )
		{
			NGUILoading.Create( "loading", false );
		}
	}
	protected void StateInvite_End( sysStateMachine state )
	{
	}

	protected void StateWait_Begin( sysStateMachine state )
	{
	}
	/// <summary>
	/// Runs after a successful send and keeps a loading indicator up until the timer check below
	/// ends the wait.
	/// </summary>
	protected void StateWait_Main( sysStateMachine state )
	{
		if( !NGUILoading.HasInstance() )
		{
			NGUILoading.Create( "loading", false );
		}

		// For example, a frame with state.time at 0.4 keeps waiting, while one at 0.5 or more sets
		// the flag, so the invite buttons are accepted again.
		if( state.time >= INVITE_WAIT_TIME )
		{
			m_IsEndInvite = true;
		}

		if( m_IsEndInvite )
		{
			if( NGUILoading.HasInstance() )
			{
				NGUILoading.Destroy();
			}
			// Removes the indicator first, then pops this view from the view controller, so the
			// panel leaves on its own after each successful send.
			viewController.Pop();
		}
	}
	protected void StateWait_End( sysStateMachine state )
	{
	}
	#endregion


	#region Event
	//--------------------------------------------------------------------------------------
	/*!
	 * @brief Line開始イベント処理
	 */
	//--------------------------------------------------------------------------------------
	private bool OnLine( sysEventController.Message msg )
	{
		// Two guards: the flag rejects taps between the request going out and its result, and the
		// state-name check rejects taps while the invite or wait state is current.
		if( !m_IsEndInvite)
		{
			// 招待処理が行われていたら
			return false;
		}

		if( m_State.GetCurrentStateName() == "invite"||
			m_State.GetCurrentStateName() == "wait" )
		{
			// 招待処理中だったら
			return false;
		}

		// Cleared before the request goes out and set back to true by the wait state or on a
		// failed request, so a second tap before then is rejected by the check above.
		m_IsEndInvite = false;
		m_State.RequestState( "invite" );
		// The request carries only the send type; the server response supplies the message text
		// that OnLineSend passes to LINE.
		appNetElm_InvitationGenerate.Request req = new appNetElm_InvitationGenerate.Request();
		if( req != null )
		{
			req.send_type = appNetElm_InvitationGenerate.Request.SenderType.LINE;
		}
		appNetElm_InvitationGenerate elm = new appNetElm_InvitationGenerate( req );
		if( elm != null )
		{
			// On success the message goes to LINE and the view enters the wait state. The
			// connecting indicator is removed here, and the wait state then shows its own loading
			// indicator until it pops the view.
			elm.OnSuccess = delegate( appNetworkElement element ){
				appNetElm_InvitationGenerate.Response res = element.GetResponse<appNetElm_InvitationGenerate.Response>();
				if( res != null )
				{
					OnLineSend( res.invitation_message );
				}
				if( NGUILoading.HasInstance() )
				{
					NGUILoading.Destroy();
				}
				OnInputEnable();
			};
			// Removes the indicator as soon as error handling starts; OnError then restores the
			// flag and the main state.
			elm.OnErrBegin = delegate {
				if( NGUILoading.HasInstance() )
				{
					NGUILoading.Destroy();
				}
			};
			// On failure the indicator the invite state kept up is removed and the view returns to
			// the main state with m_IsEndInvite true, so both invite buttons can be used again.
			elm.OnError = delegate( appNetworkElement element ) {
				if( NGUILoading.HasInstance() )
				{
					NGUILoading.Destroy();
				}
				m_IsEndInvite = true;
				m_State.RequestState( "main" );
				OnInputEnable();
			};
		}
		// The element is queued first; creating the indicator is skipped if one already exists.
		appNetwork.instance.RequestAdd( elm );
		if( !NGUILoading.HasInstance() )
		{
			NGUILoading.Create( "connecting", true );
		}

		// 遷移が終わるまで、入力を拒否
		OnInputDisable();
		// Input stays disabled until OnSuccess or OnError enables it again. This handler, like the
		// other touch handlers here, returns false.
		appSoundManager.instance.PlaySE( "btnNext" );
		return false;
	}

	//--------------------------------------------------------------------------------------
	/*!
	 * @brief Mail開始イベント処理
	 */
	//--------------------------------------------------------------------------------------
	private bool OnMail( sysEventController.Message msg )
	{
		// Uses the same guards and request flow as OnLine; only the send type and the success
		// handler differ.
		if( !m_IsEndInvite)
		{
			// 招待処理が行われていたら
			return false;
		}

		if( m_State.GetCurrentStateName() == "invite"||
			m_State.GetCurrentStateName() == "wait" )
		{
			// 招待処理中だったら
			return false;
		}

		m_IsEndInvite = false;
		m_State.RequestState( "invite" );
		appNetElm_InvitationGenerate.Request req = new appNetElm_InvitationGenerate.Request();
		if( req != null )
		{
			// With eMail as the send type, the server generates the text that OnMailSend passes on
			// as the mail body.
			req.send_type = appNetElm_InvitationGenerate.Request.SenderType.eMail;
		}
		appNetElm_InvitationGenerate elm = new appNetElm_InvitationGenerate( req );
		if( elm != null )
		{
			elm.OnSuccess = delegate( appNetworkElement element ){
				appNetElm_InvitationGenerate.Response res = element.GetResponse<appNetElm_InvitationGenerate.Response>();
				if( res != null )
				{
					OnMailSend( res.invitation_message );
				}
				if( NGUILoading.HasInstance() )
				{
					NGUILoading.Destroy();
				}
				OnInputEnable();
			};
			elm.OnErrBegin = delegate {
				if( NGUILoading.HasInstance() )
				{
					NGUILoading.Destroy();
				}
			};
			elm.OnError = delegate( appNetworkElement element ) {
				if( NGUILoading.HasInstance() )
				{
					NGUILoading.Destroy();
				}
				m_IsEndInvite = true;
				m_State.RequestState( "main" );
				OnInputEnable();
			};
		}
		appNetwork.instance.RequestAdd( elm );
		if( !NGUILoading.HasInstance() )
		{
			NGUILoading.Create( "connecting", true );
		}

		// 遷移が終わるまで、入力を拒否
		OnInputDisable();
		appSoundManager.instance.PlaySE( "btnNext" );
		return false;
	}

	//--------------------------------------------------------------------------------------
	/*!
	 * @brief Line送信イベント処理
	 */
	//--------------------------------------------------------------------------------------
	private bool OnLineSend( string msg )
	{
		// Hands the generated message to the platform plugin, then requests the wait state, which
		// later pops this view.
		sysUtilPlugin.SendLINE( msg );
		m_State.RequestState( "wait" );
		return false;
	}

	//--------------------------------------------------------------------------------------
	/*!
	 * @brief Mail送信イベント処理
	 */
	//--------------------------------------------------------------------------------------
	private bool OnMailSend( string body )
	{
		string subject = string.Empty;
		body = UnityEngine.WWW.EscapeURL( body );
		sysUtilPlugin.SendMail( subject, body );
		m_State.RequestState( "wait" );
		return false;
	}

	#endregion
}
