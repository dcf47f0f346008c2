/*
 * Controls the in-game window, showing one of six named sub-windows of the Panel_GameWindow prefab
 * chosen by WINDOW_TYPE: pause, game over, start, host or guest continue, and clear. The type
 * indexes WindowName, picks button bindings and labels in ActivateWindow, and decides the state
 * path. Game over and clear enter their own states, which pop the view after a timer or a touch;
 * the other types use the base open and then "main", where StateMain_Main may send CLOSE by
 * itself. Initialize sets battleInfo.isPause, and for a single-player pause it also pauses
 * everything and pushes a "menu" pause that Release pops. Quit opens a yes/no retire window with
 * its own "retire" pause, and "yes" runs OnRetire.
 */
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// 遊行中のウィンドウ制御.
/// </summary>
public class appGameWindowView : appUIWindowViewBase
{
	/// <summary>タッチイベント.</summary>
	private enum TouchEvent
	{
		RESUME = 0,	// ゲームに戻る.
		QUIT,		// ゲームを終了する.
		CLOSE,		// ゲームウィンドウ閉じる.
		EDIT,		// マッチング編成ボタン.
		CONTINUE,	// コンティニュー.
		SE_START2,
		SE_START3,

		MAX,
	};

	/// <summary>ウィンドウタイプ.</summary>
	public enum WINDOW_TYPE
	{
		PAUSE = 0,	// ポーズ画面.
		GAMEOVER,	// ゲームオーバー.
		START,		// 遊行開始.
		CONTINUE_HOST,	// コンティニュー(オーナー視点).
		CONTINUE_GUEST,	// コンティニュー(ゲスト視点).
		GAMECLEAR,	// ゲームクリア.
		MAX,
	}

	private WINDOW_TYPE m_WindowType;

	/// <summary>
	/// Sub-window names handed to Window.Activate, one for each WINDOW_TYPE in order.
	/// </summary>
	private string[] WindowName = new string[]
	{
		"Pause",
		"GameOver",
		"Start",
		"ContinueHost",
		"ContinueGuest",
		"Clear",
	};

	/// <summary>
	/// 自動で閉じる場合は true.
	/// </summary>
	private bool m_IsAutoClose = false;

	/// <summary>
	/// 経過時間.
	/// </summary>
	private float m_Elapse = 0;

	/// <summary>
	/// 閉じるまでの時間.
	/// </summary>
	private float m_WaitTime = 1.0f;


	/// <summary>
	/// クエスト名前
	/// </summary>
	private UILabel m_QuestName;

	public appGameWindowView( string id , WINDOW_TYPE wtype )
		: base( id )
	{
		m_WindowType = wtype;

		if( m_WindowType == WINDOW_TYPE.START ) {
			m_IsAutoClose = true;
		}
	}


	// 初期化.
	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );

		//---------------------------------.
		//	タッチイベント初期化.
		//---------------------------------.
		this.touchEvent.Initialize( (int)TouchEvent.MAX );

		this.touchEvent.SetProcess( 0	, TouchEvent.RESUME	, this.OnTouchResume );
		this.touchEvent.SetProcess( 0	, TouchEvent.QUIT	, this.OnTouchQuit );
		this.touchEvent.SetProcess( 0	, TouchEvent.CLOSE	, this.OnTouchClose );
		this.touchEvent.SetProcess( 0	, TouchEvent.EDIT	, this.OnTouchEdit );
		this.touchEvent.SetProcess( 0	, TouchEvent.CONTINUE, this.OnTouchContinue );
		this.touchEvent.SetProcess( 0	, TouchEvent.SE_START2	, this.PlaySound2 );
		this.touchEvent.SetProcess( 0	, TouchEvent.SE_START3	, this.PlaySound3 );

		//---------------------------------.
		//	状態初期化.
		//---------------------------------.
		m_State.AddState( "gameover"	, this.StateGameOver_Begin, this.StateGameOver_Main, null ); 
		m_State.AddState( "gameclear"	, this.StateGameClear_Begin, this.StateGameClear_Main, null ); 

		// In multiplayer a pause window does not stop the game, but isPause is set for every type.
		if( m_WindowType == WINDOW_TYPE.PAUSE ) {
			// マルチの時は、ポーズで停止させない.
			if( appCommon.instance.battleInfo.isMultiPlay == false ) {
				sysPauseProc.PauseAll( true );
				m_PauseProc = sysPauseProc.Push( "menu" );
			}
		}

		appCommon.instance.battleInfo.isPause = true;
	}


	// 解放.
	public override void Release()
	{
		appCommon.instance.battleInfo.isPause = false;

		// Mirrors Initialize: the pause is popped only when it was pushed, that is, for a
		// single-player pause.
		if( m_WindowType == WINDOW_TYPE.PAUSE ) {
			// マルチの時は、ポーズで停止させていないので行わない.
			if( appCommon.instance.battleInfo.isMultiPlay == false ) {
				//前ポーズに戻す.
				sysPauseProc.Pop( m_PauseProc );
				m_PauseProc = sysPauseProc.Default;
				sysPauseProc.PauseAll( false );
			}
		}
		
		base.Release();
	}


	/// <summary>
	/// 背景UIの更新.
	/// </summary>
	public override void UpdateBackground()
	{
		// While a pause window is up and the local area is loading, an open "checkRetire"
		// confirmation on top is popped.
		base.UpdateBackground();

		// ポーズウィンドウの場合.
		if( m_WindowType == WINDOW_TYPE.PAUSE ) {
			// ローカル領域ロード時.
			if( appStageSetting.IsLocalAreaLoad() == true ) {
				// リタイア確認ウィンドウが開いていれば閉じる.
				appCommonWindowView view = viewController.GetCurrentView<appCommonWindowView>();
				if( view != null ) {
					if( view.GetId() == "checkRetire" ) {
						// 閉じる.
						viewController.Pop();
					}
				}
			}
		}
	}

	/// <summary>
	/// SetupButton and SetupLabels read the container and Window.current, so they must run after
	/// Activate.
	/// </summary>
	protected override NGUIWindowBase ActivateWindow() {
		NGUIWindowBase window = Window.Activate( WindowName[(int)m_WindowType] );

		// コンテナセットアップ.
		SetupButton();
		SetupLabels();

		return window;
	}

	/// <summary>
	/// 閉じる.
	/// </summary>
	protected override bool OnTouchClose( sysEventController.Message msg ) {
		// Forwards to OnTouchReturn with a null message.
		OnTouchReturn( null );
		return false;
	}

	/// <summary>
	/// 復帰.
	/// </summary>
	private bool OnTouchResume( sysEventController.Message msg )
	{
		appSoundManager.instance.PlaySE( "btnNext" );

		// (今開いている)ゲームウィンドウ削除.
		viewController.Pop();

		return false;
	}

	/// <summary>
	/// ゲームが終了する.
	/// </summary>
	private bool OnTouchQuit( sysEventController.Message msg ) {
		// ローカル領域ロード時.
		if( appStageSetting.IsLocalAreaLoad() == true ) {
			// 何もしない.
			return true;
		}

		appSoundManager.instance.PlaySE( "btnBack" );

		// 中断してますか？
		appCommonWindowView window = new appCommonWindowView( "checkRetire" , appCommonWindowView.WindowType.DOUBLE , false );

		if( window != null ) {
			// A "retire" pause is pushed for the confirmation. Both the yes and the no callbacks
			// pop it, and yes runs OnRetire first.
			sysPauseProc pauseProc = sysPauseProc.Push( "retire" );
			window.SetPauseProc( pauseProc );

			// リタイアメッセージ.
			appMessageParam.MessageSet call = appMessageParam.GetMessageSet( appMessageParam.Category.UI , "Panel_Game" , "Retire" );
			if( call != null ) {
				window.SetTitle( call.GetString( "title" ) );
				window.SetMessage( call.GetString( "message" ) );

				// はい、いいえ
				appMessageParam.MessageSet sys = appLocalMessageParam.GetMessageSet( appLocalMessageParam.Category.COMMON , "System" , "base" );
				if( sys != null ) {
					window.SetButtonLabel( sys.GetString( "yes" ) , 0 );
					window.SetButtonLabel( sys.GetString( "no" ) , 1 );
				}

				// リタイアする.
				window.SetOnDoubleLeft( () => {
						// はい.
						this.OnRetire();

						sysPauseProc.Pop( pauseProc );
					}
				);
				
				// リタイアしない.
				window.SetOnDoubleRight( () => {
						// いいえ.
						sysPauseProc.Pop( pauseProc );
					}
				);
				
				viewController.Push( window.GetId(), window );
			}
		}

		return false;
	}

	/// <summary>
	/// ゲーム終了する.
	/// </summary>
	private bool OnRetire()
	{
		// ローカルエリア.
		if( appStageSetting.IsLocalAreaLoad() == true ) {
			return false;
		}

		// 今表示しているのがポーズメニューならポーズメニューを閉じる.
		sysViewLayer layer = viewController.GetCurrentLayer();

		// If the top layer is "continue" or "pause", it is popped before the player state changes.
		if( layer != null ) {
			if( ( layer.GetId() == "continue" )
			||	( layer.GetId() == "pause" )
			) {
				viewController.Pop();
			}
		}

		// Continue and pause windows mark the player RETIRE; game over, start and clear mark
		// BACKHOME.
		if( ( m_WindowType == WINDOW_TYPE.CONTINUE_HOST )
		||	( m_WindowType == WINDOW_TYPE.CONTINUE_GUEST )
		||	( m_WindowType == WINDOW_TYPE.PAUSE )
		) {
			appTeamManager.localPlayer.SetState( appTeamPlayer.State.RETIRE );
		} else {
			appTeamManager.localPlayer.SetState( appTeamPlayer.State.BACKHOME );
		}

		// マルチビューの取得.
		appGameMultiView gameMultiView = sysSceneManager.instance.current.viewController.GetView( "gameMain" ) as appGameMultiView;
		// Only a non-master Photon client disconnects, both the multi view and the Photon manager.
		if( gameMultiView != null ) {
			if( appPhotonManager.HasInstance() && appPhotonManager.instance.IsMasterClient() == false ) {
				// 切断.
				gameMultiView.Disconnect();
				appPhotonManager.instance.Disconnect();
			}
		}

		return true;
	}

	/// <summary>
	/// 編成する.
	/// </summary>
	private bool OnTouchEdit( sysEventController.Message msg ) {
		
		return false;
	}

	/// <summary>
	/// ゲーム再開する(マルチ).
	/// </summary>
	private bool OnTouchContinue( sysEventController.Message msg )
	{
		// Pops this window first, then marks the local player REVIVE.
		appSoundManager.instance.PlaySE( "btnNext" );
		
		// (今開いている)ゲームウィンドウ削除.
		viewController.Pop();
		
		appTeamManager.localPlayer.SetState( appTeamPlayer.State.REVIVE );
		
		return false;
	}

	public bool PlaySound2( sysEventController.Message msg )
	{
		// Plays only for the START window.
		if( m_WindowType == WINDOW_TYPE.START )
		{
			appSoundManager.instance.PlaySE( "startMarch2" );
		}

		return false;
	}
	
	public bool PlaySound3( sysEventController.Message msg )
	{
		if( m_WindowType == WINDOW_TYPE.START )
		{
			appSoundManager.instance.PlaySE( "startMarch3" );
		}
		
		return false;
	}

	
	private void SetupLabels()
	{
		NGUIWindowBase window = Window.current;
		if ( window == null )
		{
			return;
		}
		
		switch( m_WindowType )
		{
		case WINDOW_TYPE.PAUSE:
			// Pause window: the stage name and quest name are joined with a space, and only when
			// both are found.
			appGameParam.BattleInfo battleInfo	= appCommon.instance.battleInfo;
			appStageParam.QuestData questData	= ( battleInfo != null )? battleInfo.questData : null;

			// 現在プレイ中のクエストを表記する.
			UILabel stageName = window.valueList.GetFieldUILabel( "stageName" ) ;
			if( stageName != null ) {
				appStageParam.Data stageData = ( questData != null )? appStageParam.GetData( (int)questData.GetStageId() ) : null;

				if( ( questData != null ) && ( stageData != null ) ) {
					string stageNameText = stageData.GetName();
					string questNameText = questData.GetName();

					stageName.text = stageNameText + " " + questNameText;
				}
			}

			// タイムアタック記録.
			UILabel record = window.valueList.GetFieldUILabel( "timeRecord" ) ;
			if( record != null ) {

				bool isExistClearTime = false;
				// Single-player only. A recorded time counts when IsNotClear returns false.
				float recordTime = 0.0f;

				// クリア記録.
				if( battleInfo != null ) {
					if( battleInfo.isMultiPlay == false ) {
					if( questData != null ) {
						appEventParam.ClearInfo.RecordTimes times = appEventParam.GetClearTimes( questData.GetStageId() );
						if( times != null ) {
							recordTime = times.GetClearTimeSingle( questData.GetIdToLong() );
	
							// クリアしている.
							if( appEventParam.ClearInfo.RecordTimes.IsNotClear( recordTime ) == false ) {
								isExistClearTime = true;
							}
						}
					}
					}
				}

				if( isExistClearTime == true ) {
					// Truncates to hundredths and pads, so 65.678 becomes 6567, then 65.67, then
					// "065.67", shown as "065:67". Without a record the label's parent is hidden
					// instead.
					string recordTimeString = ( Mathf.FloorToInt( recordTime * 100.0f ) * 0.01f ).ToString( "000.00" );

					record.text = recordTimeString.Replace( "." , ":" );
				} else {
					Transform par = record.transform.parent;
					if( par != null ) {
						par.gameObject.SetActive( false );
					}
				}
			}
			break;
		case WINDOW_TYPE.CONTINUE_HOST:
			// Host continue: the player's totalMoney is placed into the "orbNum" message.
			appMessageParam.MessageSet call = appMessageParam.GetMessageSet( appMessageParam.Category.UI , "Panel_Game" , "Continue" );
			if( call != null ) {
				UILabel label = window.valueList.GetFieldUILabel( "haveOrbNum" ) ;
				if( label != null ) {
					label.text = call.GetString( "orbNum" , appPlayerPrefs.playerData.totalMoney.ToString() );
				}
			}
			break;
		default:

			break;
		}
	}

	/// <summary>
	/// ボタンシステムの初期化.
	/// </summary>
	private void SetupButton() {
		// Returns early before the container exists; after binding, the quest name label is filled
		// whenever it is present.
		if( m_BtnContainer == null ) {
			return;
		}

		switch( m_WindowType )
		{
		case WINDOW_TYPE.PAUSE:
			m_BtnContainer.BindButtonToEvent( "PResume", TouchEvent.RESUME );
			// The third argument is false while the tutorial is running.
			m_BtnContainer.BindButtonToEvent( "PQuit", TouchEvent.QUIT, ( appCommon.instance.IsTutorial() == false ) );

			break;
		case WINDOW_TYPE.START:
			m_BtnContainer.BindTweenToEvent( "BG", null, 0.09f, "startMarch2", 1.0f );
			m_BtnContainer.BindTweenToEvent( "SwordR", null, 0.3f, "startMarch3", 1.0f );
			break;
		case WINDOW_TYPE.CONTINUE_HOST:
			m_BtnContainer.BindButtonToEvent( "CHYes", TouchEvent.CONTINUE );
			m_BtnContainer.BindButtonToEvent( "CHNo", TouchEvent.QUIT );
			break;
		}

		m_QuestName = NGUIUtil.FindChildComponentAll<UILabel>( m_BtnContainer.RootObject, "QuestName", true );
		if( m_QuestName != null )
		{
			appStageParam.QuestData questParam = appCommon.instance.battleInfo.questData;
			if( questParam != null )
			{
				m_QuestName.text = appCommon.instance.battleInfo.questData.GetName();
			}
		}
	}
	//---------------------------------------------------------------
	//	ステートコールバック.
	//---------------------------------------------------------------
	// 読み込み開始.
	protected override void StateLoad_Begin( sysStateMachine state )
	{
		// 画面を構築するのに必要なリソースの読み込み開始.
		m_Requests.Add( "pause" , appAsset.loader.LoadBuiltin( true , "Prefabs/UI/InGame/Panel_GameWindow.prefab" , null ) );
	}
	
	// 読み込み終了.
	protected override void StateLoad_End( sysStateMachine state )
	{
		//---------------------------------.
		//	リソースを所定の場所に配置.
		//---------------------------------.

		// ポーズ画面ロード済み.
		sysAssetLoader.RequestInfo loadedObject = m_Requests.Get( "pause" );

		// The loaded prefab is stored under the key "pause". Close is bound as an array because
		// several objects share that name.
		if( loadedObject != null ) {
			SetupLoadedWindowObject( loadedObject );
		}

		// 閉じるボタン(複数箇所にある).
		m_BtnContainer.BindButtonToEventArray( "Close" , TouchEvent.CLOSE );
	}

	// ゲーム全体オープン
	protected override void StateOpen_Begin( sysStateMachine state )
	{
		// Game over and clear activate their window and wait for EVENT_OPENED before requesting
		// their own state, or request it at once if there is no window. All other types use the
		// base open.
		string nextState = "main";

		switch( m_WindowType )
		{
		case WINDOW_TYPE.GAMEOVER:
			nextState = "gameover";
			appSoundManager.instance.StopBGM();
			appSoundManager.instance.PlaySE( "withdrawal", 1.0f );
			break;
		case WINDOW_TYPE.GAMECLEAR:
			nextState = "gameclear";
			appSoundManager.instance.PlaySE( "startMarch2", 1.0f );
			break;
		default:
			base.StateOpen_Begin( state );
			return;	
		}

		NGUIWindowBase window = ActivateWindow();

		if( window != null ) {
			window.AddEvent( NGUIWindowBase.EVENT_OPENED, ( NGUIWindowBase.EventDesc desc ) => {
				this.m_State.RequestState( nextState );
			});
		} else {
			this.m_State.RequestState( nextState );
		}
	}

	// テクスチャ等ゲーム遂行に必要なコンポーネントが出揃って処理開始.
	protected override void StateMain_Main( sysStateMachine state )
	{
		base.StateMain_Main( state );

		// The elapsed time is accumulated only while auto close is pending, so it stops growing
		// once CLOSE has been sent.
		if( m_IsAutoClose == true ) {
			//!< 経過時間.
			m_Elapse += sysTimerManager.DeltaTime;

			//!< wait処理.
			if( m_Elapse >= m_WaitTime ) {
				//!< takeover.
				this.touchEvent.Send( (int)TouchEvent.CLOSE );

				m_IsAutoClose = false;
			}
		}

		// The clear target is updated every frame. Once the battle is cleared, CLOSE is sent and
		// the per-type checks are skipped.
		appCommon.instance.battleInfo.UpdateClearTarget();


		// クリアしていたらとじる.
		if( appCommon.instance.IsBattleClear() ) {
			// takeover.
			this.touchEvent.Send( (int)TouchEvent.CLOSE );

			return;
		}

		switch( m_WindowType )
		{
		case WINDOW_TYPE.PAUSE:
			// ローカルエリア.
			if( appStageSetting.IsLocalAreaLoad() == true ) {
				// Close and Leave.
				//!< takeover.
				this.touchEvent.Send( (int)TouchEvent.CLOSE );
			}
			break;
		case WINDOW_TYPE.GAMEOVER:
			break;

		case WINDOW_TYPE.CONTINUE_GUEST:
			bool flag;//Roomが存在しなくなったら、閉じる

			// Guest continue closes when this side is not the room host or is disconnected.
			// Otherwise it closes when the room is gone or the master state is GAMING, RETIRE,
			// GAME_OVER or GAME_CLEAR.
			if( ( appPhotonManager.IsRoomHost() == false ) || ( appPhotonManager.IsConnected() == false ) ) {
				//オーナー以外は問答無用で、閉じる
				//!< takeover.
				this.touchEvent.Send( (int)TouchEvent.CLOSE );
			} else {
				Room room = appPhotonManager.instance.GetRoom();

				flag = ( room == null );

				if( flag == false ) {
					//オーナーならさまざまな場合閉じる
					appTeamManager.MasterState masterState = appPhotonUtil.GetState( room );

					flag |= ( masterState == appTeamManager.MasterState.GAMING );

					flag |= ( masterState == appTeamManager.MasterState.RETIRE );
					flag |= ( masterState == appTeamManager.MasterState.GAME_OVER );
					flag |= ( masterState == appTeamManager.MasterState.GAME_CLEAR );
				}

				if( flag == true ) {
					// (ゲスト視点)閉じる判定.
					this.touchEvent.Send( (int)TouchEvent.CLOSE );
				}
			}
			break;
		}
	}


	private void StateGameOver_Begin( sysStateMachine state )
	{
		
	}
	
	private void StateGameOver_Main( sysStateMachine state )
	{
		// More than 3 seconds into this state, the view is popped and the local player is set to
		// GAMEOVER.
		if( state.GetTime() > 3.0f ) {
			// 終了準備完了.

			// ゲーム終了.
			viewController.Pop();

			appTeamManager.localPlayer.SetState( appTeamPlayer.State.GAMEOVER );
		}
	}


	private void StateGameClear_Begin( sysStateMachine state )
	{
	}
	
	private void StateGameClear_Main( sysStateMachine state )
	{
		bool bFlag = true;
		bool bFlagPage = false;

		// Either a touch or 3 seconds in this state pops the view.
		bFlagPage |= ( sysInputManager.IsTouchDown() == bFlag );	// 画面がタッチされた.

		bFlagPage |= ( state.time >= 3.0f );		// オートページ送り.

		// ページ送り、もしくは戻るボタン.
		if( bFlagPage ) {
			// ゲーム終了.
			viewController.Pop();
		}
	}
}
