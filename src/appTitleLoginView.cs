/*
 * Decides between creating a new account and logging in to an existing one, and then runs that
 * request. StateMain_Begin picks the first phase from whether a valid UUID is stored and from the
 * migrate flag. StateMain_Main turns the current phase into a touch event each frame, and the
 * handlers then move to another phase. Each request handler sets ConnectWait before queueing its
 * network call, so no event is sent while the call is in flight. On error, the handler restores
 * the phase so the event is sent again. Sign-up success leads to Login, and login success saves
 * the user data, pops this view and sets End.
 */
using UnityEngine;

/// <summary>
/// <see cref="appTitleView" />用のViewクラス.
/// </summary>
public class appTitleLoginView : sysViewBase
{
	//----------------------------------------------------------------.
	// 定数.
	//----------------------------------------------------------------.
	private enum TouchEvent
	{
		/// <summary>
		/// Each event matches the phase of the same name, through the switch in StateMain_Main.
		/// </summary>
		NAME_ENTRY,
		SIGNUP,
		LOGIN,

		MAX
	}
	
	//----------------------------------------------------------------.
	// 変数.
	//----------------------------------------------------------------.
	
	/// <summary>
	/// フェーズ
	/// </summary>
	private enum Phase
	{
		/// <summary>
		/// End and ConnectWait have no case in StateMain_Main, so no event is sent in those phases.
		/// </summary>
		NameEntry,
		Signup,
		Login,
        End ,
        ConnectWait ,
	}
	/// <summary>
	/// The phase is written only through SetPhase, which also resets the state timer and the proc
	/// counter.
	/// </summary>
	private Phase				m_Phase;
    /// <summary>
    /// This flag is true only when migration was asked for and a migrate session exists. It is
    /// cleared after the migration result has been reported.
    /// </summary>
    private bool m_IsMigrate;
    
    //----------------------------------------------------------------.
    //----------------------------------------------------------------.
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name='id'>
	/// 識別ＩＤ.
	/// </param>
	public appTitleLoginView( string id )
		: this(id, false)
	{
	}

    /// <summary>
    /// Passing false, as the one-argument constructor does, turns off the migrate handling
    /// completely.
    /// </summary>
    public appTitleLoginView(string id, bool isMigrate)
        : base(id)
    {
        if(isMigrate == true)
        {
            // Asking for migration has no effect unless a migrate session is actually present.
            m_IsMigrate = appInterruptMigrateSession.HaveMigrateSession();
        }
        else
        {
            m_IsMigrate = false;
        }
    }

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name='controller'>コントローラ.</param>
	public override void Initialize( sysViewController controller )
	{
		// The base call runs first, so the touch-event setup below works on an initialized view.
		base.Initialize( controller );
		
		// Handlers must be bound before StateMain_Main starts sending events.
		SetupUITouchEvent();
	}

	/// <summary>
	/// Release this instance.
	/// </summary>
	public override void Release()
	{
		base.Release();
	}

	/// <summary>
	/// UIボタンに対するタッチイベント設定.
	/// </summary>
	private void SetupUITouchEvent()
	{
		// The event table is sized to hold the three events NAME_ENTRY, SIGNUP and LOGIN.
		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess((int)TouchEvent.NAME_ENTRY,	TouchEvent.NAME_ENTRY,	OnTouchNameEntry);
		touchEvent.SetProcess(0,							TouchEvent.SIGNUP,		OnTouchSignup);
		touchEvent.SetProcess(0,							TouchEvent.LOGIN,		OnTouchLogin);
	}
	
	/// <summary>
	/// 名前を入力するイベント
	/// </summary>
	private bool OnTouchNameEntry(sysEventController.Message msg)
	{
        // The loading overlay is removed before the name-entry view is pushed on top.
        NGUILoading.DisactivateDestroy();

		// The phase is set to Signup before the push. StateMain_Main moves on to Login once a
		// valid UUID exists; while none exists, the Signup phase sends SIGNUP.
		SetPhase(Phase.Signup);
		
		viewController.Push( "playerMake", new appPlayerMakeView("playerMake") );
		
		return false;
	}

	/// <summary>
	/// サインアップイベント
	/// </summary>
	private bool OnTouchSignup(sysEventController.Message msg)
	{
		// モーダル有効.
        appUIUtil.StartConnectingIcon();
		
        // サインアップ（ユーザの新規アカウント登録）リクエスト
        appNetElm_UserSignup.Request req = new appNetElm_UserSignup.Request();
        // UUIDの有無によって生成するかどうか分岐
        req.uuid = (appPlayerPrefs.IsValidUuid()) ? appPlayerPrefs.GetUuid() : appPlayerPrefs.MakeUuid();
		// The account name comes from the player data that the name-entry flow filled in.
		req.name = appPlayerPrefs.playerData.name;
		appNetElm_UserSignup api = new appNetElm_UserSignup(req);
        // カウント管理の挙動
		api.SetMaintenanceCountProc(appNetworkElement.MaintenanceCountProc.Update);

        // ネットエラー.
        api.OnErrBegin = ()=>
        {
            // The connecting icon is closed when a network error starts, and shown again if the
            // request is retried.
            appUIUtil.CloseConnectingIcon();
        };
        api.AtRetry = ()=>
        {
            appUIUtil.StartConnectingIcon();
        };

        // エラー失敗
        api.OnError = (appNetworkElement elm)=>
        {
            // After a failure the phase goes back to Signup, so StateMain_Main sends SIGNUP again
            // and repeats the request.
            SetPhase(Phase.Signup);
        };

        // 成功
        api.OnSuccess = (appNetworkElement elm)=>
        {
            // モーダル解除.
            appUIUtil.CloseConnectingIcon();
            
	        appNetElm_UserSignup.Response response = elm.GetResponse<appNetElm_UserSignup.Response>();
	        // A null response leaves the phase at ConnectWait, so no further event is sent.
	        if(response == null)
	        {
	            return;
	        }
	        
			// プレイヤーデータを格納
			appPlayerPrefs.playerData = response.user;
			
			// UUIDを保存
			appPlayerPrefs.SetUuid(req.uuid);

            // ローカルに同じIDを記録.
            appPlayerPrefs.SetLocalUserId(response.user.id);
			
			// システムデータを保存
			appPlayerPrefs.SaveSystem();
	        
	        // プレイヤーデータを保存
	        appPlayerPrefs.SavePlayer();

			// The UUID is stored only after a successful sign-up, and then the login runs with it.
			SetPhase(Phase.Login);

            // The REGISTRATION event is sent only when an appMAT instance exists.
            if(appMAT.HasInstance == true)
            {
                appMAT.Instance.CallEvent(appMAT.CallEventType.REGISTRATION);
            }
        };

		// This is set before the request is queued, so the switch does not send SIGNUP again while
		// the call is waiting.
		SetPhase(Phase.ConnectWait);
		
        // API実行キューへ追加
        appNetwork.instance.RequestAdd(api);
		
		return false;
	}
	
	/// <summary>
	/// ログインのタッチイベント
	/// </summary>
	/// <param name="msg"></param>
	private bool OnTouchLogin(sysEventController.Message msg)
	{
		// モーダル有効.
        appUIUtil.StartConnectingIcon();

		// Login identifies the device by the stored UUID and by Unity's
		// SystemInfo.deviceUniqueIdentifier.
		appNetElm_UserLogin api = new appNetElm_UserLogin(new appNetElm_UserLogin.Request() {
			uuid = appPlayerPrefs.GetUuid(),
			device_token = SystemInfo.deviceUniqueIdentifier
		});
		// カウント管理の挙動
		api.SetMaintenanceCountProc(appNetworkElement.MaintenanceCountProc.Update);
		
        // ネットエラー.
        api.OnErrBegin = ()=>
        {
            appUIUtil.CloseConnectingIcon();
        };
        api.AtRetry = ()=>
        {
            appUIUtil.StartConnectingIcon();
        };

		// API結果.
		api.OnError = (appNetworkElement elm)=>
		{
            // After a failure the phase goes back to Login, so the next main update sends LOGIN
            // again.
            SetPhase(Phase.Login);
			
            // マイグレートの失敗.
            if(m_IsMigrate == true)
            {
                appNetworkElement.ResponseCommon common = elm.GetResponse<appNetworkElement.ResponseCommon>();
                // A USER_NOT_FOUND result during migration is reported as NoUser once, and the
                // flag is then cleared. Later failures are treated as plain login errors.
                if(common != null && common.resultStatus == appNetwork.ResultStatus.USER_NOT_FOUND)
                {
                    appInterruptMigrateSession.CallNewBKS(appInterruptMigrateSession.ResultType.NoUser);
                    m_IsMigrate = false;
                }
            }
		};

        api.OnSuccess = (appNetworkElement elm)=>
        {
            // モーダル解除.
            appUIUtil.CloseConnectingIcon();
            
	        appNetElm_UserLogin.Response response = elm.GetResponse<appNetElm_UserLogin.Response>();
	        if(response == null)
	        {
	        	// A null response leaves the phase at ConnectWait.
	        	return;
	        }
            
            // -1 means no local user is stored yet. For example, if the stored ID is 100 and the
            // response gives 200, the player, option and suspend data are deleted and 200 is
            // recorded. If both are 100, the data is kept.
            long localId = appPlayerPrefs.GetLocalUserId();

            // ローカルに記録されているユーザーとは違う場合.保存データはクリアする.
            if(localId == -1)
            {
                appPlayerPrefs.SetLocalUserId(response.user.id);
            }
            else if(localId != response.user.id)
            {
                // The local data belongs to a different user, so it is cleared, the new ID is
                // recorded, and every category is saved again.
                appPlayerPrefs.DeletePlayer();
                appPlayerPrefs.DeleteOption();
                appPlayerPrefs.DeleteSuspend();

                appPlayerPrefs.SetLocalUserId(response.user.id);

                appPlayerPrefs.SaveSystem();
                appPlayerPrefs.SavePlayer();
                appPlayerPrefs.SaveOption();
                appPlayerPrefs.SaveSuspend();
            }

			appPlayerPrefs.playerData = response.user;
            // The session ID from the response is used by later network requests.
            appNetwork.instance.SetSessionId(response.session_id);

            appPlayerPrefs.nextDayAtTime = response.next_day_at;

            // フレンドコード.
            appPlayerPrefs.SetFriendCode(response.user.friend_code);

            // マイグレートの有無.
            appPlayerPrefs.isHadMigrated = response.migration_completed;

            // 返金同意.
            appPlayerPrefs.isRefundAccept = response.refund_accepted;

            // 保存しておく.
            appPlayerPrefs.Save();

            // カスタムタグを設定.
            appBugsnagSetup.RefreshCustomTag(appPlayerPrefs.GetUserId(), appPlayerPrefs.GetUserName());

            // ログイン終了.
            viewController.Pop();
            // End has no case in StateMain_Main, so no further login events are sent after the
            // view is popped.
            SetPhase(Phase.End);

            if(appMAT.HasInstance == true)
            {
                appMAT.Instance.CallEvent(appMAT.CallEventType.LOGIN);
            }

            // マイグレートの成功.
            if(m_IsMigrate == true)
            {
                // Migrated is reported only when the server says that migration has completed.
                if(response.migration_completed == true)
                {
                    // データを切り替えた後の処理.
                    appInterruptMigrateSession.CallNewBKS(appInterruptMigrateSession.ResultType.Migrated);
                    m_IsMigrate = false;
                }
            }
        };

		SetPhase(Phase.ConnectWait);
		
		// API実行キューへ追加
		appNetwork.instance.RequestAdd(api);
		
		return false;
	}
	
	
	
	/// <summary>
	/// フェーズの設定
	/// </summary>
	private void SetPhase(Phase phase)
	{
		// Resetting the time and proc makes each new phase start its timing from zero.
		m_State.time = 0.0f;
		m_State.proc = 0;
		m_Phase = phase;
	}
	
	
	//---------------------------------------------------
	// 以下ステートのメソッド群
	
	/// <summary>
	/// UI初期化.
	/// </summary>
	private void SetupUI()
	{
		
	}
	
	
	
	/// <summary>
	/// ロードのステート：開始.
	/// </summary>
	/// <param name='state'>ステート管理.</param>
	protected override void StateLoad_Begin( sysStateMachine state )
	{
	}

	/// <summary>
	/// ロードのステート：終了.
	/// </summary>
	/// <param name='state'>ステート管理.</param>
	protected override void StateLoad_End( sysStateMachine state )
	{
	}

	/// <summary>
	/// 開くのステート：開始.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateOpen_Begin( sysStateMachine state )
	{
	}

	/// <summary>
	/// 開くのステート：メイン.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateOpen_Main( sysStateMachine state )
	{
		state.RequestState( "main" );
	}

	/// <summary>
	/// 開くのステート：終了.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateOpen_End( sysStateMachine state )
	{
        base.StateOpen_End(state);
	}

	/// <summary>
	/// 閉じるのステート：開始.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateClose_Begin( sysStateMachine state )
	{
	}

	/// <summary>
	/// 閉じるのステート：メイン.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateClose_Main( sysStateMachine state )
	{
		state.RequestState( "idle" );
	}

	/// <summary>
	/// 閉じるのステート：終了.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateClose_End( sysStateMachine state )
	{
		m_CloseEnd = true;
	}
	
	/// <summary>
	/// メインステート　開始.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateMain_Begin( sysStateMachine state )
	{
        // Decision table for the first phase. With no UUID and migration on, NoUser is reported
        // and the name entry is shown. A valid UUID leads to Login. With no UUID and no migration,
        // the name entry is shown.
        base.StateMain_Begin(state);

        // ローカルにUUIDがない.かつマイグレートフローの場合.
        if(appPlayerPrefs.IsValidUuid() == false && m_IsMigrate == true)
        {
            // データ切り替え失敗.
            appInterruptMigrateSession.CallNewBKS(appInterruptMigrateSession.ResultType.NoUser);
            m_IsMigrate = false;

            SetPhase(Phase.NameEntry);
        }
        // ローカルにUUIDがあるか.マイグレートフローなら.
        else if(appPlayerPrefs.IsValidUuid() == true || m_IsMigrate == true)
        {
            // The first branch already handles the case with no UUID and migration on, so this
            // branch is reached only when a valid UUID is stored.
            SetPhase(Phase.Login);
        }
        // ローカルにUUIDがない場合.
        else
        {
            SetPhase(Phase.NameEntry);
        }
	}
	
	/// <summary>
	/// メインステート・メイン.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateMain_Main( sysStateMachine state )
	{
        // The base update runs before the phase dispatch below.
        base.StateMain_Main(state);

        // サインアップが終了したとき.
        if(m_Phase == Phase.Signup && appPlayerPrefs.IsValidUuid() == true)
        {
            // A valid UUID during Signup means sign-up has finished, so the view switches to Login
            // before the switch below.
            SetPhase(Phase.Login);
        }
		
		switch(m_Phase)
		{
		// 名前の入力.
		case Phase.NameEntry		: StateMain_NameEntry();	break;
		// サインアップ.
		case Phase.Signup			: StateMain_Signup();		break;
		// ログイン.
		case Phase.Login			: StateMain_Login();		break;
		}
	}
	
	/// <summary>
	/// メインステートの　名前の入力.
	/// </summary>
	protected void StateMain_NameEntry()
	{
		// Sends the NAME_ENTRY event each frame the view stays in this phase; its handler
		// OnTouchNameEntry moves the phase to Signup.
		touchEvent.Send(TouchEvent.NAME_ENTRY);
	}
	
	/// <summary>
	/// メインステートの　サインアップ.
	/// </summary>
	protected void StateMain_Signup()
	{
		// Sends the SIGNUP event each frame the view stays in this phase; its handler sets
		// ConnectWait, so it is not sent again while the request waits.
		touchEvent.Send(TouchEvent.SIGNUP);
	}
	
	/// <summary>
	/// メインステートの　ログイン.
	/// </summary>
	protected void StateMain_Login()
	{
		// Sends the LOGIN event each frame the view stays in this phase; its handler sets
		// ConnectWait before queueing the login request.
		touchEvent.Send(TouchEvent.LOGIN);
	}
}
