/*
 * Drives the title sequence as a chain of phases: opening movie or day change, version and
 * restriction checks, terms, login and migrate session, download, parameter setup, user data,
 * purchase and tutorial checks, quest resume, information, and finally the home scene. On each
 * main tick StateMain_Main switches on m_Phase and calls a small StateMain_ method, which usually
 * just sends the matching touch event. The handler bound to that event in Initialize sets the next
 * phase and usually pushes the child view that performs the step. After construction m_Phase
 * changes only through SetPhase, which also resets m_State.proc and time. Restricted and
 * service-end cases park the flow in DontProc, and End has no case in the switch, so nothing more
 * is dispatched.
 */
using UnityEngine;

public class appTitleRootView : sysViewBase
{
	///////////////////////////////////////////////////
	// constants

	// phase
	private enum Phase
	{
		Movie,
		ChangeDay,
		CheckVersion,
		Contract,
		Title,
		Login,
		MigrateSession,
		Download,
		SetupParam,
		GetUserParam,
		CheckPurchase,
		CheckTutorial,

		/// <summary>
		/// Resume and CheckNextDay are the only phases that step through m_State.proc across
		/// several ticks instead of finishing in one.
		/// </summary>
		Resume,
		Information,
		CheckNextDay,
		ToHome,

		/// <summary>
		/// End and DontProc do no work: End follows a pushed scene change, and DontProc holds the
		/// flow on whatever view was last pushed.
		/// </summary>
		End,
		Maintenance,
		ExistLogin,
		SurviceEnd,
		CheckConstraint,
		DontProc,	// 何もしない
	}

	// touch event
	private enum TouchEvent
	{
		/// <summary>
		/// There is one event per dispatched phase plus TOTITLE. MAX sizes the table given to
		/// touchEvent.Initialize, so new events must sit above it.
		/// </summary>
		MOVIE,
		CHANGE_DAY,
		CHECKVERSION,
		CONTRACT,
		TITLE,
		LOGIN,
		MIGRATE_SESSION,
		DOWNLOAD,
		SETUPPARAM,
		GETUSERPARAM,
		CHECKPURCHASE,
		CHECKTUTORIAL,

		RESUME,
		INFORMATION,
		TOHOME,
		TOTITLE,

		MAINTENANCE,
		EXIST_LOGIN,
		CHECK_CONSTRAINT,
		SURVICE_END,

		MAX,
	}

	///////////////////////////////////////////////////
	// properties

	// local
	private Phase m_Phase = Phase.Movie;
	/// <summary>
	/// Set when a valid UUID is stored at construction. CheckConstraint treats this as already
	/// signed up, and Title uses it to skip Login.
	/// </summary>
	private bool  m_IsSignup;
	/// <summary>
	/// Set when a migrate session existed at construction. CheckConstraint and ExistLogin read it,
	/// while StateMain_MigrateSession checks the session again live.
	/// </summary>
	private bool  m_IsMigrate;

	///////////////////////////////////////////////////
	// callbacks

	// constructor
	public appTitleRootView( string id )
		: base( id )
	{
		SetPhase(Phase.Movie);

		// Both flags are captured once, before any login or migrate view runs, so later changes to
		// the stored UUID or session do not change the branches that read them.
		m_IsSignup = appPlayerPrefs.IsValidUuid();
		m_IsMigrate = appInterruptMigrateSession.HaveMigrateSession();
	}

	// initialize
	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );

		// touch event
		touchEvent.Initialize(
			(int)TouchEvent.MAX
		);
		// Senders only raise events, so a phase advances solely through the handler bound here.
		// All twenty events below MAX are bound in slot 0.
		touchEvent.SetProcess( 0, TouchEvent.MOVIE,            new sysEventController.EventProcess(OnTouchMovie) );
		touchEvent.SetProcess( 0, TouchEvent.CHANGE_DAY,       new sysEventController.EventProcess(OnTouchChangeDay) );
		touchEvent.SetProcess( 0, TouchEvent.CHECKVERSION,     new sysEventController.EventProcess(OnTouchCheckVersion) );
		touchEvent.SetProcess( 0, TouchEvent.CONTRACT,         new sysEventController.EventProcess(OnTouchContract) );
		touchEvent.SetProcess( 0, TouchEvent.TITLE,            new sysEventController.EventProcess(OnTouchTitle) );
		touchEvent.SetProcess( 0, TouchEvent.LOGIN,            new sysEventController.EventProcess(OnTouchLogin) );
		touchEvent.SetProcess( 0, TouchEvent.MIGRATE_SESSION,  new sysEventController.EventProcess(OnTouchMigrateSession) );
		touchEvent.SetProcess( 0, TouchEvent.DOWNLOAD,         new sysEventController.EventProcess(OnTouchDownload) );
		touchEvent.SetProcess( 0, TouchEvent.SETUPPARAM,       new sysEventController.EventProcess(OnTouchSetupParam) );
		touchEvent.SetProcess( 0, TouchEvent.GETUSERPARAM,     new sysEventController.EventProcess(OnTouchGetUserParam) );
		touchEvent.SetProcess( 0, (object)TouchEvent.CHECKPURCHASE,    new sysEventController.EventProcess(OnTouchCheckPurchase) );
		touchEvent.SetProcess( 0, TouchEvent.CHECKTUTORIAL,    new sysEventController.EventProcess(OnTouchCheckTutorial) );
		touchEvent.SetProcess( 0, TouchEvent.RESUME,           new sysEventController.EventProcess(OnTouchResume) );
		touchEvent.SetProcess( 0, TouchEvent.INFORMATION,      new sysEventController.EventProcess(OnTouchInformation) );
		touchEvent.SetProcess( 0, TouchEvent.TOHOME,           new sysEventController.EventProcess(OnTouchToHome) );
		touchEvent.SetProcess( 0, TouchEvent.TOTITLE,          new sysEventController.EventProcess(OnTouchToTitle) );
		touchEvent.SetProcess( 0, TouchEvent.MAINTENANCE,      new sysEventController.EventProcess(OnTouchMaintenance) );
		touchEvent.SetProcess( 0, TouchEvent.EXIST_LOGIN,      new sysEventController.EventProcess(OnTouchExistLogin) );
		touchEvent.SetProcess( 0, (object)TouchEvent.SURVICE_END,      new sysEventController.EventProcess(OnTouchSurviceEnd) );
		touchEvent.SetProcess( 0, (object)TouchEvent.CHECK_CONSTRAINT, new sysEventController.EventProcess(OnTouchCheckConstraint) );
	}

	// release
	public override void Release()
	{
		base.Release();
	}

	// call when active to enable.
	public override void OnActiveEnable()
	{
		base.OnActiveEnable();
	}

	// メンテナンス
	private bool OnTouchMaintenance( sysEventController.Message msg )
	{
		// Closes any loading tips window and replaces the top view with the maintenance view. The
		// phase is left unchanged.
		appTipsManager.CloseDeactivate();
		viewController.Pop();
		viewController.Push( "maintenance", new appTitleMaintenanceView("maintenance") );
		return false;
	}

	// ムービー確認
	private bool OnTouchMovie( sysEventController.Message msg )
	{
		// When the stored day has rolled over, the movie is skipped and the day-change view runs
		// instead. Both paths continue at CheckVersion.
		if( appPlayerPrefs.IsPassNewDay() )
		{
			SetPhase(Phase.ChangeDay);

			return false;
		}

		// The next phase is set before the push, so the next StateMain_Main tick dispatches
		// CheckVersion rather than the movie again.
		SetPhase(Phase.CheckVersion);
		
		viewController.Push( "movie", new appTitleMovieView("movie") );

		return false;
	}

	// 日付変更
	private bool OnTouchChangeDay( sysEventController.Message msg )
	{
		SetPhase(Phase.CheckVersion);

		viewController.Push( "nextDay", new appChangeNextDayView("nextDay") );

		return false;
	}

	// バージョンチェック
	private bool OnTouchCheckVersion( sysEventController.Message msg )
	{
		// The version check is always followed by the restriction check, which picks the login
		// path.
		SetPhase(Phase.CheckConstraint);

		viewController.Push( "checkVersion", new appTitleCheckVersionView("checkVersion") );

		return false;
	}

	// 制限状態
	private bool OnTouchCheckConstraint( sysEventController.Message msg )
	{
		// With no restriction, a pending migrate session or an existing signup goes to ExistLogin,
		// and a new player goes to Contract. Example: a fresh install with no UUID and no session
		// runs Contract, then Title, then Login.
		if( appPlayerPrefs.constraintState == appPlayerPrefs.ConstraintState.None )
		{
			if( m_IsMigrate )
			{
				// 引き継ぎセッションはユーザー登録済みなので問題ない
				SetPhase(Phase.ExistLogin);
			}
			else if( m_IsSignup )
			{
				// 通常サインアップ済みの場合
				SetPhase(Phase.ExistLogin);
			}
			else if( m_IsSignup )
			{
				// 再ダウンロードの場合
				// バージョンチェックが済んでいる場合
				int contractId = appCommonParam.GetConstInt( appCommonParam.Category.SYSTEM, appCommonParam.CONTRACT_VER );
				int lastContractId = appPlayerPrefs.GetLastContractId();

				if( contractId == lastContractId )
				{
					SetPhase(Phase.ExistLogin);
				}
				else
				{
					SetPhase(Phase.Contract);
				}
			}
			else
			{
				SetPhase(Phase.Contract);
			}
		}
		else if( appPlayerPrefs.constraintState == appPlayerPrefs.ConstraintState.Constraint )
		{
			// Under restriction, a signed-up player can still log in. Others go to Title, which
			// then parks in DontProc.
			if( m_IsSignup )
			{
				SetPhase(Phase.ExistLogin);
			}
			else
			{
				SetPhase(Phase.Title);
			}
		}
		else if( appPlayerPrefs.constraintState == appPlayerPrefs.ConstraintState.Close )
		{
			// A closed service ends the flow on the service-end dialog.
			SetPhase(Phase.SurviceEnd);
		}

		// If the state matches none of the three values, m_Phase stays CheckConstraint and the
		// event is sent again on the next main tick.
		return false;
	}

	// 約款画面
	private bool OnTouchContract( sysEventController.Message msg )
	{
		// After the terms view, Title decides between Download and Login.
		SetPhase(Phase.Title);

		viewController.Push( "constract", new appTitleConstractView("constract") );
		
		return false;
	}

	// タイトル
	private bool OnTouchTitle( sysEventController.Message msg )
	{
		// The title view is pushed in every case. The restriction states only stop the root flow
		// behind it by moving to DontProc.
		if(
			appPlayerPrefs.constraintState == appPlayerPrefs.ConstraintState.Constraint ||
			appPlayerPrefs.constraintState == appPlayerPrefs.ConstraintState.Close )
		{
			SetPhase(Phase.DontProc);
		}
		else if( appPlayerPrefs.constraintState == appPlayerPrefs.ConstraintState.None )
		{
			// A signed-up player skips Login and MigrateSession and goes straight to Download.
			if( m_IsSignup )
			{
				SetPhase(Phase.Download);
			}
			else
			{
				SetPhase(Phase.Login);
			}
		}

		viewController.Push( "titleMain", new appTitleMainView("titleMain") );
		
		return false;
	}

	// ログイン
	private bool OnTouchLogin( sysEventController.Message msg )
	{
		// Login is always followed by MigrateSession, which falls through to Download when no
		// session is present.
		SetPhase(Phase.MigrateSession);

		viewController.Push( "login", new appTitleLoginView("login") );

		return false;
	}

	// 引き継ぎセッション
	private bool OnTouchMigrateSession( sysEventController.Message msg )
	{
		SetPhase(Phase.Download);

		viewController.Push( "migSess", new appMigrateSessionView("migSess") );
		
		return false;
	}

	// ダウンロード
	private bool OnTouchDownload( sysEventController.Message msg )
	{
		// Order from here: Download, then SetupParam (master tables loaded by
		// appTitleSetupParamView), then GetUserParam.
		SetPhase(Phase.SetupParam);

		viewController.Push( "download", new appTitleDownloadView("download") );
		
		return false;
	}

	// パラメータセットアップ
	private bool OnTouchSetupParam( sysEventController.Message msg )
	{
		SetPhase(Phase.GetUserParam);

		viewController.Push( "setupparam", new appTitleSetupParamView("setupparam") );
		
		return false;
	}

	// ユーザーパラメータ取得
	private bool OnTouchGetUserParam( sysEventController.Message msg )
	{
		// セーフモードではない場合にビルトイン
		if ( !appPlayerPrefs.GetSafeMode() )
		{
			// 背景模様
			appAsset.loader.BgLoad("textures/atlas_infoimage");		// HOMEの情報用
			// These background loads are queued while user parameters are fetched and are skipped
			// entirely in safe mode. Nothing in this view waits for them to finish.
			appAsset.loader.BgLoad("textures/atlas_information");	// 情報画面
			appAsset.loader.BgLoad("textures/atlas_home");			// ホーム画面
			appAsset.loader.BgLoad("textures/atlas_charactericondivision"); // キャラクター図鑑
			
			// 継承前プリファブ内でAtlasをしようしているものをロードさせておく
			appAsset.loader.BgLoadBuiltin( "atlas/texture/atlas_item.png" );

			// シェーダー
			appAsset.loader.BgLoadAssetBundle("shader");

			// SE
			appAsset.loader.BgLoadAssetBundle("se_all");

			// ボイス
			appAsset.loader.BgLoadAssetBundle("voice_all");
			
			// EXP
			appAsset.loader.BgLoad( "exp_tbl" );

			//能力の内容を記録する
			appAsset.loader.BgLoad( "abilities" );
			
			// ボムエフェクトをロード
			appAsset.loader.BgLoad( "bomb_effects" );

			//仕掛け演出ロード
			appAsset.loader.BgLoad( "gimmicks" );

			//実績をロード
			appAsset.loader.BgLoad ("achievements");
			
			//設定系パックロード
			appAsset.loader.BgLoadPack( "pack_settings",new string[]{
				"chara_settings.txt",
				"gimmick_settings.txt",
				"weather_settings.txt"});

			appAsset.loader.BgLoadPack( "pack_bosssettings", new string[]{
				"boss_settings.txt"});

			appAsset.loader.BgLoadPack( "pack_tips", new string[]{
				"tips.txt"});
		}

		
		// 年齢制限
		if( appPlayerPrefs.GetMoneyLimitAge() != appPlayerPrefs.MoneyLimitType.NONE )
		{
			// 購入制限があった場合は、引き継ぎまでの間に状態をチェックする
			SetPhase(Phase.CheckPurchase);
		}
		else
		{
			// Without an age-based purchase limit, CheckPurchase is skipped. Both paths end at
			// CheckTutorial.
			SetPhase(Phase.CheckTutorial);
		}

		viewController.Push( "getparam", new appTitleGetUserParamView("getparam") );
		
		return false;
	}

	// 購入制限チェック
	private bool OnTouchCheckPurchase( sysEventController.Message msg )
	{
		SetPhase(Phase.CheckTutorial);

		viewController.Push( "checkpurchase", new appTitleCheckPurchaseView("checkpurchase") );
		
		return false;
	}

	// チュートリアルチェック
	private bool OnTouchCheckTutorial( sysEventController.Message msg )
	{
		// バトルで使用するパラメータをRAMに残しておく
		{
			// Queues a background load of the root asset for each member of the current deck so
			// battle data stays in memory. Null members, characters with no stored data, and
			// entries without param or root are skipped.
			appPlayerPrefs.UserDeckParam deckParam = appPlayerPrefs.CurrentDeck;
			if( deckParam != null )
			{
				appPlayerPrefs.UserDeckParam.MemberParam[] memberParams = deckParam.list;
				if( memberParams != null )
				{
					appNetworkElement.DataChara dataChara = new appNetworkElement.DataChara();

					// ロードできる状態なら動的にロードし、memoryAssetにテーブルを保持しておく
					for( int ii = 0; ii < memberParams.Length; ii++ )
					{
						if( memberParams[ii] == null )
						{
							continue;
						}

						// TryGetCharaData overwrites dataChara through out, so the instance
						// created above only serves as an initial value.
						if( appPlayerPrefs.TryGetCharaData( memberParams[ii].id, out dataChara ) )
						{
							if( dataChara.param == null )
							{
								continue;
							}

							if( dataChara.param.root == null )
							{
								continue;
							}

							appObjectData.AssetBase root = dataChara.param.root.GetAsset();
							if( root != null )
							{
								appAsset.loader.BgLoad( root.GetFileName() );
							}
						}
					}
				}
			}
		}

		// チュートリアルを途中で抜けていた場合はチュートリアルスキップ画面を表示
		if(appPlayerPrefs.IsTutorial()){
			// The skip view is pushed, and the phase still moves to Resume in the same call, so
			// resume checking follows once the main loop runs again.
			viewController.Push( "tutorialskip", new appTitleTutorialSkipView("tutorialskip") );
		}

		SetPhase(Phase.Resume);
		
		return false;
	}

	// リジューム
	private bool OnTouchResume( sysEventController.Message msg )
	{
		// Closes the loading tips opened by earlier phases before showing the resume window, then
		// moves on to Information.
		appTipsManager.CloseDeactivate();

		SetPhase(Phase.Information);

		viewController.Push( "titleResume", new appTitleWindowView( "titleResume", appTitleWindowView.WINDOW_TYPE.RESUME ) );

		return false;
	}

	// インフォメーション
	private bool OnTouchInformation( sysEventController.Message msg )
	{
		appTipsManager.CloseDeactivate();

		SetPhase(Phase.CheckNextDay);

		// The information view is given the id of the layer currently on top.
		viewController.Push( "info", new appInfomationView( "info", viewController.GetCurrentLayer().GetId() ) );
		
		return false;
	}

	// ホームへ
	private bool OnTouchToHome( sysEventController.Message msg )
	{
		// 招待フェーズのリセット処理
		if (appPlayerPrefs.isInvitePhaseReset) {
			// The invite phase reset runs only when its flag is set, just before leaving for home.
			appPlayerPrefs.ResetInvitePhasePostTutorial();
		}

		// End has no case in StateMain_Main, so the root stops dispatching. bgmContinue is set
		// before PushScene so the pushed scene sees it.
		SetPhase(Phase.End);

		sysSceneManager.instance.current.bgmContinue = true;
		sysSceneManager.instance.current.PushScene( "home" );
		
		return false;
	}
	private bool OnTouchToTitle( sysEventController.Message msg )
	{
		SetPhase(Phase.End);

		sysSceneManager.instance.current.bgmContinue = true;
		// Chosen by CheckNextDay when the day has rolled over, so the player returns to the title
		// scene instead of going home.
		sysSceneManager.instance.current.PushScene( "title", true ); // コネクション開始させたくない
		
		return false;
	}

	// バージョンチェック
	private bool OnTouchExistCheckVersion( sysEventController.Message msg )
	{
		SetPhase(Phase.ExistLogin);

		viewController.Push( "checkVersion", new appTitleCheckVersionView("checkVersion") );

		return false;
	}

	// 再ダウンロード時（サインアップ）へ
	private bool OnTouchExistLogin( sysEventController.Message msg )
	{
		// 引き継ぎをしていたら、ログイン画面を出した後すぐに引き継ぎに戻る
		if( m_IsMigrate )
		{
			SetPhase(Phase.MigrateSession);
		}
		else
		{
			SetPhase(Phase.Title);
		}

		viewController.Push( "login", new appTitleLoginView( "login", m_IsMigrate ) );

		return false;
	}

	// サービス終了
	private bool OnTouchSurviceEnd( sysEventController.Message msg )
	{
		// Builds a single-button dialog whose button quits the application. Title, message, button
		// label and quit handler are set only when the message set is found, but the dialog is
		// pushed either way.
		appCommonWindowView cmnWindow = new appCommonWindowView( "surviceEnd", appCommonWindowView.WindowType.SINGLE, false );

		if( cmnWindow != null )
		{
			appMessageParam.MessageSet messageSet = appLocalMessageParam.GetMessageSet( appLocalMessageParam.Category.UI, "Constraint", "SurviceEnd" );
			if( messageSet != null )
			{
				cmnWindow.SetTitle( messageSet.GetString("title") );
				cmnWindow.SetMessage( messageSet.GetString("message") );

				cmnWindow.SetButtonLabel( messageSet.GetString("btn_Quit"), 0 );
				cmnWindow.SetOnSingle( () => { Application.Quit(); } );
			}

			viewController.Push( cmnWindow.GetId(), cmnWindow );

			appSoundManager.instance.PlaySE( "btnNext" );
		}

		// DontProc keeps the main loop idle behind the dialog.
		SetPhase(Phase.DontProc);

		return false;
	}


	///////////////////////////////////////////////////
	// internals

	// change phase
	private void SetPhase( Phase phase )
	{
    	// Resetting proc and time makes every phase start at step 0. Resume and CheckNextDay
    	// branch on proc and would otherwise start mid-way.
    	m_State.proc	= 0;
    	m_State.time	= 0.0f;
    
    	m_Phase			= phase;
	}


	// state
	protected override void StateChange(sysStateMachine state)
	{
	}

	// state : load-begin
	protected override void StateLoad_Begin(sysStateMachine state)
	{
	}

	// state : load-end
	protected override void StateLoad_End(sysStateMachine state)
	{
	}

	// state : open-begin
	protected override void StateOpen_Begin(sysStateMachine state)
	{
	}

	// state : open-main
	protected override void StateOpen_Main(sysStateMachine state)
	{
		base.StateOpen_Main(state);
	}

	// state : open-end
	protected override void StateOpen_End(sysStateMachine state)
	{
		m_OpenEnd = true;
	}


	// state : close-begin
	protected override void StateClose_Begin(sysStateMachine state)
	{
	}

	// state : close-main
	protected override void StateClose_Main(sysStateMachine state)
	{
		base.StateClose_Main(state);
	}

	// state : close-end
	protected override void StateClose_End(sysStateMachine state)
	{
		m_CloseEnd = true;
	}


	// state : main-start
	protected override void StateMain_Begin(sysStateMachine state)
	{
		base.StateMain_Begin(state);

		// The start phase is decided on every entry to the main state, overriding the Movie phase
		// set by the constructor.
		DecideStartProc();
	}

	// 開始位置を決める
	void DecideStartProc()
	{
		//開始前にメンテナンスかどうかのチェック
		if(appPlayerPrefs.isMaintenance){
			// Maintenance is checked before anything else, so the movie and every later phase are
			// bypassed.
			SetPhase(Phase.Maintenance);
			return;
		}

		SetPhase(Phase.Movie);

	}

	// state : main
	protected override void StateMain_Main(sysStateMachine state)
	{
		// In every phase except Movie, the home BGM is started whenever it is not already playing.
		if( m_Phase != Phase.Movie &&
			!appSoundManager.instance.IsPlayBGM("home") )
		{
			appSoundManager.instance.PlayBGM("home");
		}

		// Each tick runs only the step for the current phase. Most steps send one event, whose
		// handler sets the phase for a later tick.
		switch( m_Phase )
		{
		case Phase.Maintenance	  : StateMain_Maintenance();	break;

		case Phase.Movie          : StateMain_Movie();          break;
		case Phase.ChangeDay      : StateMain_ChangeDay();      break;
		case Phase.Contract       : StateMain_Constract();      break;
		case Phase.Title          : StateMain_Title();          break;

		case Phase.CheckVersion   : StateMain_CheckVersion();   break;
		case Phase.Login          : StateMain_Login();          break;
		case Phase.MigrateSession : StateMain_MigrateSession(); break;
		case Phase.Download       : StateMain_Download();       break;
		case Phase.SetupParam     : StateMain_SetupParam();     break;
		case Phase.GetUserParam   : StateMain_GetUserParam();   break;
		case Phase.CheckPurchase  : StateMain_GetCheckPurchase(); break;
		case Phase.CheckTutorial  : StateMain_GetCheckTutorial(); break;

		case Phase.Resume         : StateMain_Resume();         break;
		case Phase.Information    : StateMain_Information();    break;
		case Phase.CheckNextDay   : StateMain_CheckNextDay();   break;
		case Phase.ToHome         : StateMain_ToHome();         break;

		case Phase.ExistLogin     : StateMain_ExistLogin();     break;

		case Phase.SurviceEnd     : StateMain_SurviceEnd();     break;
		case Phase.CheckConstraint: StateMain_CheckConstraint();break;

		case Phase.DontProc		  : break;	// 何もなし
		}
	}

	// state : main-end
	protected override void StateMain_End(sysStateMachine state)
	{
		base.StateMain_End(state);
	}


	// 接続確認
	protected void StateMain_CheckConnection()
	{
	}


	// メンテナンス
	protected void StateMain_Maintenance()
	{
		touchEvent.Send( TouchEvent.MAINTENANCE );
	}


	// ムービー確認
	protected void StateMain_Movie()
	{
		touchEvent.Send( TouchEvent.MOVIE );
	}

	// 日付変更
	protected void StateMain_ChangeDay()
	{
		touchEvent.Send( TouchEvent.CHANGE_DAY );
	}

	// 約款画面
	protected void StateMain_Constract()
	{
		touchEvent.Send( TouchEvent.CONTRACT );
	}

	// タイトル
	protected void StateMain_Title()
	{
		touchEvent.Send( TouchEvent.TITLE );
	}

	// バージョンチェック
	protected void StateMain_CheckVersion()
	{
		touchEvent.Send( TouchEvent.CHECKVERSION );
	}

	// ログイン
	protected void StateMain_Login()
	{
		touchEvent.Send( TouchEvent.LOGIN );
	}

	// 引き継ぎセッション
	protected void StateMain_MigrateSession()
	{
		// Checks the session at this moment rather than using m_IsMigrate. With no session,
		// Download follows without pushing the migrate view.
		if( appInterruptMigrateSession.HaveMigrateSession() )
		{
			touchEvent.Send( TouchEvent.MIGRATE_SESSION );
		}
		else
		{
			SetPhase(Phase.Download);
		}
	}


	// ダウンロード
	protected void StateMain_Download()
	{
		touchEvent.Send( TouchEvent.DOWNLOAD );
	}

	// パラメータセットアップ
	protected void StateMain_SetupParam()
	{
		// ロード中Tips演出
		{
			// Opens the big tips window for the parameter load. Later phases such as Resume and
			// Information close it with CloseDeactivate.
			appTipsManager.ActivateRequestParam param = new appTipsManager.ActivateRequestParam();
			param.ActiveButtonNext = true;
			param.ActiveButtonPrev = true;
			param.IsRandom = true;
			
			appTipsManager.CreateAndActive( appTipsParam.DispType.ADD_DOWNLOAD, appTipsManager.TipsWindowType.BIG_WINDOW, param );
		}

		touchEvent.Send( TouchEvent.SETUPPARAM );
	}

	// ユーザーパラメータ取得
	protected void StateMain_GetUserParam()
	{
		// ロード中Tips演出
		{
			appTipsManager.ActivateRequestParam param = new appTipsManager.ActivateRequestParam();
			param.ActiveButtonNext = true;
			param.ActiveButtonPrev = true;
			param.IsRandom = true;
			
			appTipsManager.CreateAndActive( appTipsParam.DispType.GAMEOVER, appTipsManager.TipsWindowType.BIG_WINDOW, param );
		}

		touchEvent.Send( TouchEvent.GETUSERPARAM );
	}

	// 購入制限チェック
	protected void StateMain_GetCheckPurchase()
	{
		touchEvent.Send( (object)TouchEvent.CHECKPURCHASE );
	}

	// チュートリアルチェック
	protected void StateMain_GetCheckTutorial()
	{
		touchEvent.Send( TouchEvent.CHECKTUTORIAL );
	}

	// リジューム
	protected void StateMain_Resume()
	{
		// Step 0 decides and queues the request. Step 10 has no case, so later ticks wait until
		// OnSuccess sends RESUME. Example: with no stored quest, the phase becomes Information on
		// the same tick.
		switch( m_State.proc )
		{
		case 0:

			// サーバーにクエストが残っているかを確認する
			sysJson resumeJson = appPlayerPrefs.GetQuest();
			// A missing quest record, or an id that fails server-id validation, skips resume and
			// goes to Information.
			if( resumeJson == null )
			{
				SetPhase(Phase.Information);
				break;
			}

			long questID = resumeJson.GetFieldLong("quest_id");
			if( !appNetworkUtil.IsValidServerId(questID) )
			{
				SetPhase(Phase.Information);
				break;
			}

			// サーバーに接続して、クエスト情報を取得する
			appNetElm_QuestResume.Request request = new appNetElm_QuestResume.Request();
			request.user_quest_id = questID;

			// APIの登録
			appNetElm_QuestResume api = new appNetElm_QuestResume( request );
			api.SetMaintenanceCountProc( appNetworkElement.MaintenanceCountProc.Update );
			api.OnErrBegin = () =>
			{
				// ロード中Tips演出終了
				appTipsManager.CloseDeactivate();
			};
			
			// エラー発生時にホームに移動するので、処理の必要なし
			api.OnError = ( appNetworkElement elm ) =>
			{
				// An INVALID_PARAMETER result clears the locally stored quest. Other errors leave
				// it in place.
				if( elm != null )
				{
					appNetworkElement.ResponseCommon resCommon = elm.GetResponse<appNetworkElement.ResponseCommon>();
					if( resCommon != null )
					{
						if( resCommon.resultStatus == appNetwork.ResultStatus.INVALID_PARAMETER )
						{
							appPlayerPrefs.ClearQuest();
						}
					}
				}
			};

			// A retry reopens the tips window that OnErrBegin closed.
			api.AtRetry = () =>
			{
				// ロード中Tips演出開始
				appTipsManager.ActivateRequestParam param = new appTipsManager.ActivateRequestParam();
				param.ActiveButtonNext = true;
				param.ActiveButtonPrev = true;
				param.IsRandom = true;
				
				appTipsManager.CreateAndActive( appTipsParam.DispType.GAMEOVER, appTipsManager.TipsWindowType.BIG_WINDOW, param );
			};
			
			// クエスト情報を確定する
			api.OnSuccess = ( appNetworkElement elm ) =>
			{
				// The response is read from api rather than from elm, and resumeData is stored
				// before RESUME is sent.
				appNetElm_QuestResume.Response resume = api.GetResponse<appNetElm_QuestResume.Response>();
				if( resume != null )
				{
					appPlayerPrefs.resumeData = resume.resume;

					touchEvent.Send( TouchEvent.RESUME );
				}
			};

			// API実行スタック
			appNetwork.instance.RequestAdd( api );

			// From here, only a network callback moves the flow forward.
			m_State.proc = 10;
			break;
		}
	}

	// インフォメーション
	protected void StateMain_Information()
	{
		touchEvent.Send( TouchEvent.INFORMATION );
	}

	// 日付更新チェック
	protected void StateMain_CheckNextDay()
	{
		// Steps: 0 decides whether the clock needs a server adjustment, 100 waits for it, and 10
		// chooses between the title and home.
		switch (m_State.proc)
		{
			case 0:
			{
				// When client time disagrees with the absolute time, or a new day has passed, the
				// server time adjustment runs first.
				if (appNetworkUtil.CheckAbsoluteTimeAndClientTime() || appPlayerPrefs.IsPassNewDay())
				{
					// サーバーと端末の時間に差異があるのでサーバーに補正をかける
					appNetElm_AdjustTime adjustTime = new appNetElm_AdjustTime();

					adjustTime.OnCnctEnd = () =>
					{
						this.m_State.proc = 10;
						appUIUtil.CloseConnectingIcon();
					};

					// proc is set to 100 before the request is queued, so the wait step is in
					// place when OnCnctEnd later sets 10.
					m_State.proc = 100;
					appNetwork.instance.RequestAdd( adjustTime );
					appUIUtil.StartConnectingIcon();
				}
				else
				{
					state.proc = 10;
				}
				break;
			}
			case 10:
			{
				// The day check is repeated after any adjustment. A rolled-over day returns to the
				// title, otherwise the phase moves to ToHome.
				if ( appPlayerPrefs.IsPassNewDay() )
				{
					touchEvent.Send( TouchEvent.TOTITLE );
				}
				else
				{
					SetPhase( Phase.ToHome );
				}
				break;
			}
			case 100:
			default:
			{
				break;
			}
		}
	}

	// ホームへ
	protected void StateMain_ToHome()
	{
		{
			// Opens the tips window before TOHOME pushes the home scene.
			appTipsManager.ActivateRequestParam param = new appTipsManager.ActivateRequestParam();
			param.ActiveButtonNext = true;
			param.ActiveButtonPrev = true;
			param.IsRandom = true;
			
			appTipsManager.CreateAndActive( appTipsParam.DispType.GAMEOVER, appTipsManager.TipsWindowType.BIG_WINDOW, param );
		}
		
		touchEvent.Send( TouchEvent.TOHOME );
	}

	// 再ダウンロード時（サインアップ）へ
	protected void StateMain_ExistLogin()
	{
		touchEvent.Send( TouchEvent.EXIST_LOGIN );
	}

	// 制限状態かチェック
	protected void StateMain_CheckConstraint()
	{
		touchEvent.Send( (object)TouchEvent.CHECK_CONSTRAINT );
	}

	// サービス終了
	protected void StateMain_SurviceEnd()
	{
		touchEvent.Send( (object)TouchEvent.SURVICE_END );
	}
}
