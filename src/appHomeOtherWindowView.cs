/*
 * Drives one settings dialog of the home screen, chosen by ViewMode at construction: sound volume,
 * nickname, screen direction, auto lock, safe mode, in-play screen reverse, or data download. Of
 * the prefab's per-mode windows, only the one for the chosen mode is activated, given touch-event
 * bindings and wrapped by one of the nested UI helpers through UIOtherWindow. Most decision
 * handlers copy control values into appPlayerPrefs, save them and close through OnTouchClose.
 * Screen reverse and bundle download instead go through two extra states of m_State that block
 * input until they request "main" again, and the nickname path closes only after a network reply.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/*
	appHomeOtherWindowView.
*/
public class appHomeOtherWindowView : appUIWindowViewBase
{
	//=======================================
	// define.
	//=======================================
	// touch event type.
	private enum TouchEvent
	{
		/// <summary>
		/// Each value is a handler slot in touchEvent; Initialize sizes the table with MAX and
		/// registers one handler per value, so a new entry needs both a value here and a SetProcess
		/// call.
		/// </summary>
		RETURN = 0,						// もどる.
		SOUND_DECISION,					// サウンド決定.
		NICKNAME_DECISION,				// ニックネーム決定.
		DIRECTION_DECISION,				// 画面の向き決定.
		AUTOLOCK_DECISION,				// 自動ロック決定.
		SAFE_MODE_DECISION,				// セーフモード決定.
		SCREEN_REVERSE_DECISION,		// プレイ中の上下反転設定.
		CONNECT_END,					// 通信終了.
		CHECK_DATA_SIZE,				// データサイズチェック.
		CHANGE_DOWNLOAD_SPLIT,			// 一括ダウンロードに変更.

		MAX
	}

	// 表示モード.
	public enum ViewMode
	{
		/// <summary>
		/// The order here must match WINDOW_KEYS, because ActivateWindow and BindEvent index that
		/// array with (int)mode; for example DIRECTION (2) selects "Direction".
		/// </summary>
		SOUND = 0,			// サウンド.
		NICK_NAME,			// ニックネーム.
		DIRECTION,			// 画面の向き.
		AUTO_LOCK,			// 自動ロック.
		SAFE_MODE,			// セーフモード.
		SCREEN_REVERSE,		// プレイ中の上下反転.
		DOWNLOAD,			// データダウンロード.

		MAX,
	}

	//=======================================
	// variable.
	//=======================================
	private UIOtherWindow		m_UI = null;
	/// <summary>
	/// Window keys indexed by ViewMode; the entry at each position names the child window activated
	/// for that mode.
	/// </summary>
	private readonly string[]	WINDOW_KEYS = new string[] { "Sound", "NickName", "Direction", "AutoLock", "SafeMode", "ScreenReverse", "Download" };
	/// <summary>
	/// Set once by the constructor and read by ActivateWindow, ObjectsSetup, BindEvent and the
	/// input enable and disable overrides to choose mode-specific behaviour.
	/// </summary>
	private ViewMode			m_Mode = ViewMode.MAX;

	//=======================================
	// public.
	//=======================================
	// 汎用ウィンドウ.
	static readonly string RESOURCE_PATH = "Prefabs/UI/Other/Panel_OtherWindow.prefab";

	/// <summary>
	/// The mode is only stored here; the window, helpers and bindings are built later, once the
	/// prefab has loaded in StateLoad_End.
	/// </summary>
	public appHomeOtherWindowView( string id, ViewMode mode )
		: base( id )
	{
		m_Mode	= mode;
	}

	// ウィンドウを作成.
	override protected NGUIWindowBase ActivateWindow()
	{
		// Activates only the child window named for m_Mode, so every other mode's window stays
		// inactive.
		return Window.Activate( WINDOW_KEYS[ (int)m_Mode ] );
	}

	/* 初期化. */
	public override void Initialize( sysViewController controller )
	{
		// 基底処理.
		base.Initialize( controller );

		// Every TouchEvent value gets a handler, even ones whose button BindEvent binds only in a
		// different mode; CONNECT_END has no button and is sent only from the nickname network
		// callback.
		touchEvent.Initialize( (int)TouchEvent.MAX );
		touchEvent.SetProcess( 0, TouchEvent.RETURN, OnTouchClose );                            /* もどる. */
		touchEvent.SetProcess( 0, TouchEvent.SOUND_DECISION, OnSoundDecision );                /* サウンド決定. */
		touchEvent.SetProcess( 0, TouchEvent.NICKNAME_DECISION, OnNickNameDecision );          /* ニックネーム決定. */
		touchEvent.SetProcess( 0, TouchEvent.DIRECTION_DECISION, OnDirectionDecision );        /* 画面の向き決定. */
		touchEvent.SetProcess( 0, TouchEvent.AUTOLOCK_DECISION, OnAutoLockDecision );          /* 自動ロック決定. */
		touchEvent.SetProcess( 0, TouchEvent.SAFE_MODE_DECISION, OnSafeModeDesision );          /* セーフモード決定. */
		touchEvent.SetProcess( 0, TouchEvent.SCREEN_REVERSE_DECISION, OnScreenReverseDesision );/* 上下反転決定. */
		touchEvent.SetProcess( 0, TouchEvent.CHECK_DATA_SIZE, OnCheckDownloadSize );            /* DLサイズチェック. */
		touchEvent.SetProcess( 0, TouchEvent.CHANGE_DOWNLOAD_SPLIT, OnChangeDownloadMode );     /* 一括ロード. */
		touchEvent.SetProcess( 0, TouchEvent.CONNECT_END, OnConnectEnd );


		// Both extra states follow the Begin/Main/End pattern: Begin disables input, Main advances
		// until it requests "main", End restores input.
		m_State.AddState( "screenReverse",
			new sysStateMachine.StateMethod( StateScreenReverse_Begin ),
			new sysStateMachine.StateMethod( StateScreenReverse_Main ),
			new sysStateMachine.StateMethod( StateScreenReverse_End ) );

		m_State.AddState( "download",
			new sysStateMachine.StateMethod( StateDownload_Begin ),
			new sysStateMachine.StateMethod( StateDownload_Main ),
			new sysStateMachine.StateMethod( StateDownload_End ) );
	}

	/* セットアップ. */
	private void Setup()
	{
		// Order matters: BindEvent looks up windows that exist only after the loaded prefab is set
		// up, and ObjectsSetup builds m_UI, which the handlers bound here read.
		ObjectsSetup();
		BindEvent();
	}
	/* オブジェクトセットアップ. */
	private void ObjectsSetup()
	{
		// m_BtnContainer.RootObject comes from the loaded prefab, so this cannot run before
		// SetupLoadedWindowObject.
		m_UI	= new UIOtherWindow( m_BtnContainer.RootObject, m_Mode );

		// NickName is non-null only in NICK_NAME mode, so the field is pre-filled with the saved
		// player name only there.
		if( m_UI.NickName != null )
		{
			m_UI.NickName.SetValue( appPlayerPrefs.playerData.name );
		}
	}
	/* イベントを紐付ける. */
	private void BindEvent()
	{
		// Holds true and is compared with isDownloadSplit below, so the split panel shows when
		// that preference is true.
		bool flag	= true;
		NGUIWindowBase win		= null;
		UIButton btn			= null;
		// Each mode block binds the same two buttons, Btn_Return to RETURN and Btn_Decision to
		// that mode's decision event; only the block matching m_Mode runs, and any missing window
		// or button is skipped.
		if( m_Mode == ViewMode.SOUND )
		{
			win	= Window.GetWindow( WINDOW_KEYS[ (int)ViewMode.SOUND ] );
			if( win != null )
			{
				btn	= NGUIUtil.FindChildComponentAll<UIButton>( win.gameObject, "Btn_Return", true );
				if( btn != null )
				{
					m_BtnContainer.BindButtonToEvent( btn, TouchEvent.RETURN );
				}

				btn	= NGUIUtil.FindChildComponentAll<UIButton>( win.gameObject, "Btn_Decision", true );
				if( btn != null )
				{
					m_BtnContainer.BindButtonToEvent( btn, TouchEvent.SOUND_DECISION, "btnNext" );
				}
			}
		}

		if( m_Mode == ViewMode.NICK_NAME )
		{
			win	= Window.GetWindow( WINDOW_KEYS[ (int)ViewMode.NICK_NAME ] );
			if( win != null )
			{
				btn	= NGUIUtil.FindChildComponentAll<UIButton>( win.gameObject, "Btn_Return", true );
				if( btn != null )
				{
					m_BtnContainer.BindButtonToEvent( btn, TouchEvent.RETURN );
				}

				btn	= NGUIUtil.FindChildComponentAll<UIButton>( win.gameObject, "Btn_Decision", true );
				if( btn != null )
				{
					m_BtnContainer.BindButtonToEvent( btn, TouchEvent.NICKNAME_DECISION, "btnNext" );
				}
			}
		}

		if( m_Mode == ViewMode.DIRECTION )
		{
			win = Window.GetWindow( WINDOW_KEYS[ (int)ViewMode.DIRECTION ] );
			if( win != null )
			{
				btn	= NGUIUtil.FindChildComponentAll<UIButton>( win.gameObject, "Btn_Return", true );
				if( btn != null )
				{
					m_BtnContainer.BindButtonToEvent( btn, TouchEvent.RETURN );
				}

				btn	= NGUIUtil.FindChildComponentAll<UIButton>( win.gameObject, "Btn_Decision", true );
				if( btn != null )
				{
					m_BtnContainer.BindButtonToEvent( btn, TouchEvent.DIRECTION_DECISION, "btnNext" );
				}
			}
		}

		if( m_Mode == ViewMode.AUTO_LOCK )
		{
			win = Window.GetWindow( WINDOW_KEYS[ (int)ViewMode.AUTO_LOCK ] );
			if( win != null )
			{
				btn	= NGUIUtil.FindChildComponentAll<UIButton>( win.gameObject, "Btn_Return", true );
				if( btn != null )
				{
					m_BtnContainer.BindButtonToEvent( btn, TouchEvent.RETURN );
				}

				btn	= NGUIUtil.FindChildComponentAll<UIButton>( win.gameObject, "Btn_Decision", true );
				if( btn != null )
				{
					m_BtnContainer.BindButtonToEvent( btn, TouchEvent.AUTOLOCK_DECISION, "btnNext" );
				}
			}
		}

		if( m_Mode == ViewMode.SAFE_MODE )
		{
			win = Window.GetWindow( WINDOW_KEYS[ (int)ViewMode.SAFE_MODE ] );
			if( win != null )
			{
				btn	= NGUIUtil.FindChildComponentAll<UIButton>( win.gameObject, "Btn_Return", true );
				if( btn != null )
				{
					m_BtnContainer.BindButtonToEvent( btn, TouchEvent.RETURN );
				}

				btn	= NGUIUtil.FindChildComponentAll<UIButton>( win.gameObject, "Btn_Decision", true );
				if( btn != null )
				{
					m_BtnContainer.BindButtonToEvent( btn, TouchEvent.SAFE_MODE_DECISION, "btnNext" );
				}
			}
		}

		if( m_Mode == ViewMode.SCREEN_REVERSE )
		{
			win = Window.GetWindow( WINDOW_KEYS[ (int)ViewMode.SCREEN_REVERSE ] );
			if( win != null )
			{
				btn	= NGUIUtil.FindChildComponentAll<UIButton>( win.gameObject, "Btn_Return", true );
				if( btn != null )
				{
					m_BtnContainer.BindButtonToEvent( btn, TouchEvent.RETURN );
				}

				btn	= NGUIUtil.FindChildComponentAll<UIButton>( win.gameObject, "Btn_Decision", true );
				if( btn != null )
				{
					m_BtnContainer.BindButtonToEvent( btn, TouchEvent.SCREEN_REVERSE_DECISION, "btnNext" );
				}
			}
		}

		// The download window has two panels; the two SetActive calls below use opposite tests of
		// isDownloadSplit, so exactly one panel is visible: SplitDownload (size check) when true,
		// BundleDownload (switch to split) when false.
		if( m_Mode == ViewMode.DOWNLOAD )
		{
			win = Window.GetWindow( WINDOW_KEYS[ (int)ViewMode.DOWNLOAD ] );
			if( win != null )
			{
				// Title.
				GameObject obj	= NGUIUtil.FindChildAll( win.gameObject, "Title", true );
				if( obj != null )
				{
					btn	= NGUIUtil.FindChildComponentAll<UIButton>( obj, "Btn_Return", true );
					if( btn != null )
					{
						m_BtnContainer.BindButtonToEvent( btn, TouchEvent.RETURN );
					}
				}

				// 分割.
				obj	= NGUIUtil.FindChildAll( win.gameObject, "SplitDownload", true );
				if( obj != null )
				{
					btn	= NGUIUtil.FindChildComponentAll<UIButton>( obj, "Btn_isCheck", true );
					if( btn != null )
					{
						m_BtnContainer.BindButtonToEvent( btn, TouchEvent.CHECK_DATA_SIZE );
					}

					btn	= NGUIUtil.FindChildComponentAll<UIButton>( obj, "Btn_Return", true );
					if( btn != null )
					{
						m_BtnContainer.BindButtonToEvent( btn, TouchEvent.RETURN );
					}

					obj.SetActive( appPlayerPrefs.isDownloadSplit == flag );
				}

				// 一括.
				obj	= NGUIUtil.FindChildAll( win.gameObject, "BundleDownload", true );
				if( obj != null )
				{
					btn	= NGUIUtil.FindChildComponentAll<UIButton>( obj, "Btn_Change", true );
					if( btn != null )
					{
						m_BtnContainer.BindButtonToEvent( btn, TouchEvent.CHANGE_DOWNLOAD_SPLIT );
					}

					btn	= NGUIUtil.FindChildComponentAll<UIButton>( obj, "Btn_Return", true );
					if( btn != null )
					{
						m_BtnContainer.BindButtonToEvent( btn, TouchEvent.RETURN );
					}

					obj.SetActive( appPlayerPrefs.isDownloadSplit == false );
				}

				btn = NGUIUtil.FindChildComponentAll<UIButton>( win.gameObject, "" );
			}
		}
	}
	
	/* 汎用更新. */
	public override void Update()
	{
		// m_UI stays null until the prefab has loaded, hence the check; its Update only does work
		// in NICK_NAME mode.
		base.Update();

		if( m_UI != null )
		{
			m_UI.Update();
		}
	}

	/* 待機. */
	protected override void StateLoad_Begin( sysStateMachine state )
	{
		// リソースを読み込み.
		m_Requests.Add( GetId(), appAsset.loader.LoadBuiltin( true, RESOURCE_PATH ) );
	}
	/// <summary>
	/// Runs after the builtin prefab request stored under this view's id; setup happens only when
	/// that request is found, but input is disabled in either case and is expected to be enabled
	/// again later by the open and main states.
	/// </summary>
	protected override void StateLoad_End( sysStateMachine state )
	{
		// ダイアログの初期化.
		sysAssetLoader.RequestInfo info	= m_Requests.Get( GetId() );
		if( info != null )
		{
			// ロードしたウィンドウをセットアップ.
			SetupLoadedWindowObject( info );

			// 画面セットアップ.
			Setup();
		}

		// 初期時はタッチ処理禁止.
		OnInputDisable();
	}

	/* 開き中. */
	protected override void StateOpen_Begin( sysStateMachine state )
	{
		base.StateOpen_Begin( state );
	}

	/* メイン. */
	protected override void StateMain_Begin( sysStateMachine state )
	{
		base.StateMain_Begin( state );
	}
	protected override void StateMain_End( sysStateMachine state )
	{
		base.StateMain_End( state );
	}

	#region ScreenReverse
	/* 上下反転処理. */
	private void StateScreenReverse_Begin( sysStateMachine state )
	{
		OnInputDisable();
	}
	private void StateScreenReverse_Main( sysStateMachine state )
	{
		// proc steps 0 → 10 → 20 → 100 run one per call; 100 has no case, so the state idles until
		// the requested "main" takes over.
		switch( state.proc )
		{
			case 0:
			{
				UIScreenReverse scn	= m_UI.ScreenReverse;
				if( scn != null )
				{
					// Shows the InputShotOut object so touches are blocked while the setting is
					// applied; StateScreenReverse_End hides it again.
					scn.SetActiveInputShotOut( true );
				}
				state.proc	= 10;
			}
			break;

			case 10:
			{
				// The stored flag is read from the toggle, so the saved value matches what the
				// checkbox shows.
				appPlayerPrefs.ScreenReverse	= m_UI.ScreenReverse.GetCheck();
				appPlayerPrefs.SaveOption();
				state.proc	= 20;
				// Resetting time here makes the 0.5 second wait in step 20 count from the save.
				state.time	= 0.0f;
			}
			break;

			case 20:
			{
				if( state.time > 0.5f )
				{
					state.RequestState( "main" );
					state.proc	= 100;
				}
			}
			break;
		}
	}
	/// <summary>
	/// Undoes StateScreenReverse_Begin and step 0: hides the blocker and re-enables input,
	/// including the nickname collider logic in OnInputEnable.
	/// </summary>
	private void StateScreenReverse_End( sysStateMachine state )
	{
		UIScreenReverse scn	= m_UI.ScreenReverse;
		if( scn != null )
		{
			scn.SetActiveInputShotOut( false );
		}

		OnInputEnable();
	}
	#endregion

	#region Donwload
	private void StateDownload_Begin( sysStateMachine state )
	{
		OnInputDisable();
	}
	private void StateDownload_Main( sysStateMachine state )
	{
		// Polled every frame; the download counts as finished once no appHomeDownloadView is found
		// in the view controller any more.
		appHomeDownloadView view	= m_ViewController.GetView<appHomeDownloadView>();
		if( view == null )
		{
			// 一括表示モードにする.
			appPlayerPrefs.isDownloadSplit				= false;
			appPlayerPrefs.SaveOption();

			// ダウンロード完了ダイアログ.
			appCommonWindowView dlg	= new appCommonWindowView( "downloadEnd", appCommonWindowView.WindowType.SINGLE, false );
			if( dlg != null )
			{
				string t	= "ダウンロード完了";
				string m	= "ダウンロードが完了しました。";
				string b	= "OK";

				// 共通メッセージを取得.
				appMessageParam.MessageSet common	=
					appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Other", "Download" );
				// The Japanese literals are fallbacks used only when the "Other/Download" message
				// set is missing; the OK label is always replaced by the local common message.
				if( common != null )
				{
					t	= common.GetString( "doneTitle" );
					m	= common.GetString( "doneMessage" );
				}
				// 共通メッセージを取得.
				b	= appLocalMessageParam.GetString(
					appLocalMessageParam.Category.COMMON, "System", "base", "ok" );

				dlg.SetTitle( t );
				dlg.SetMessage( m );
				dlg.SetButtonLabel( b );
				// Pressing OK runs OnClose, which closes this settings window as well.
				dlg.SetOnSingle( OnClose );

				viewController.Push( dlg.GetId(), dlg );
			}

			// ステートリクエスト.
			state.RequestState( "main" );
		}
	}
	private void StateDownload_End( sysStateMachine state )
	{
		OnInputEnable();
	}
	#endregion

	/* 戻るが押された. */
	protected override bool OnTouchReturn( sysEventController.Message msg )
	{
		// ソフトウェアキーボード表示中の場合は処理を行わない.
		if( TouchScreenKeyboard.visible )
		{
			// While the software keyboard is up the return press is ignored, so leaving the window
			// does not interrupt nickname typing.
			return false;
		}

		base.OnTouchReturn( msg );

		// Returns false whether or not the base handler ran.
		return false;
	}
	/* サウンド決定が押された. */
	private bool OnSoundDecision( sysEventController.Message msg )
	{
		// The sliders already wrote each volume change into appPlayerPrefs as they moved (see
		// UISound), so this only persists those values.
		if( m_UI != null )
		{
			// 音量を保存.
			appPlayerPrefs.SaveOption();
		}

		return OnTouchClose( null );
	}
	/* ニックネーム決定が押された. */
	private bool OnNickNameDecision( sysEventController.Message msg )
	{
		// ソフトウェアキーボード表示中の場合は処理を行わない.
		if( TouchScreenKeyboard.visible )
		{
			return false;
		}

		// NickName is only built in NICK_NAME mode, which is the only mode that binds this
		// handler.
		string nickName	= m_UI.NickName.GetValue();
		// An empty name leaves the window open with input untouched; the decision button is also
		// disabled by UINickName.Update for names that fail CheckValidStringBlank.
		if( string.IsNullOrEmpty( nickName ) )
		{
			// ダイアログ処理があるので戻さない.
			return false;
		}

		appNetElm_UserUpdate up							= new appNetElm_UserUpdate( new appNetElm_UserUpdate.Request() { name = nickName } );
		up.OnCnctEnd	= () =>
		{
			// 入力許可.
			OnInputEnable();
		};
		up.OnSuccess	= ( appNetworkElement elm ) =>
		{
			appNetElm_UserUpdate.Response res
				= elm.GetResponse<appNetElm_UserUpdate.Response>();

			// Only a parsed response updates the stored player and closes the window; otherwise
			// the window stays open.
			if( res != null )
			{
				// 自身のプレイヤー情報を更新.
				appPlayerPrefs.playerData	= res.user;
				appPlayerPrefs.SavePlayer();

				// 右上のニックネーム表示を更新.
				if( appCommonMenuView.instance != null )
				{
					appCommonMenuView.instance.InitializeParam();
				}

				// このターン中に処理を戻すため.
				touchEvent.Send( TouchEvent.CONNECT_END );
			}
		};
		// The request is queued, and input is disabled right after, so the field and buttons
		// cannot be used until OnCnctEnd runs.
		appNetwork.instance.RequestAdd( up );

		// 入力禁止.
		OnInputDisable();

		// ダイアログ処理あるので戻さない.
		return false;
	}
	/* 画面の向き決定が押された. */
	private bool OnDirectionDecision( sysEventController.Message msg )
	{
		UIDirection dir	= m_UI.Direction;
		if( dir != null )
		{
			// プレイヤーの保存情報を変更.
			appPlayerPrefs.isCutDirection	= !dir.GetCheck();
			appPlayerPrefs.SaveOption();
		}

		return OnTouchClose( null );
	}
	/* 自動ロック決定が押された. */
	private bool OnAutoLockDecision( sysEventController.Message msg )
	{
		UIAutoLock al = m_UI.AutoLock;
		if( al != null )
		{
			// Stored as the checkbox shows it, the same mapping UIAutoLock uses when it fills the
			// toggle.
			appPlayerPrefs.isAutoLock = al.GetCheck();

			appPlayerPrefs.SaveOption();
		}

		return OnTouchClose( null );
	}
	/* セーフモード決定が押された. */
	private bool OnSafeModeDesision( sysEventController.Message msg )
	{
		UISafeMode sm = m_UI.SafeMode;
		if( sm != null )
		{
			bool check	= sm.GetCheck();
			// Written through SetSafeMode, and read back in UISafeMode through GetSafeMode.
			appPlayerPrefs.SetSafeMode( check );

			appPlayerPrefs.SaveOption();
		}

		return OnTouchClose( null );
	}
	/* 上下反転決定が押された. */
	private bool OnScreenReverseDesision( sysEventController.Message msg )
	{
		UIScreenReverse scn	= m_UI.ScreenReverse;
		if( scn != null )
		{
			// The pref is written later in StateScreenReverse_Main, step 10, and the window stays
			// open; the state returns to "main".
			m_State.RequestState( "screenReverse" );
		}

		return false;
	}
	/* DLサイズチェックが押された. */
	private bool OnCheckDownloadSize( sysEventController.Message msg )
	{
		// 決定SE.
		appSoundManager.instance.PlaySE( "btnNext" );

		// Without an asset instance or a downloader, the sound plays but no dialog opens.
		if( appAsset.HasInstance() == false )
		{
			return false;
		}
		sysAssetDownloader dl	= appAsset.instance.GetDownloader();
		if( dl == null )
		{
			return false;
		}

		// 追加で必要なダウンロードがない場合.
		bool isNeedDownload	= dl.HasReDownloadFile();
		if( isNeedDownload == false )
		{
			// 分割ではなく一括にしますか.
			appCommonWindowView dlg	= new appCommonWindowView( "changeModeConfirm", appCommonWindowView.WindowType.DOUBLE, false );
			if( dlg != null )
			{
				string t	= "ダウンロードの必要なし";
				string m	= "追加でダウンロードが必要なデータはありません。\n一括ダウンロードを有効にしますか？";
				string y	= "はい";
				string n	= "いいえ";

				// ダウンロードメッセージを取得.
				appMessageParam.MessageSet common	=
					appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Other", "Download" );
				if( common != null )
				{
					t	= common.GetString( "noNeedTitle" );
					m	= common.GetString( "noNeedMessage" );
				}
				// 共通メッセージを取得.
				appMessageParam.MessageSet local	=
					appLocalMessageParam.GetMessageSet( appLocalMessageParam.Category.COMMON, "System", "base" );
				if( local != null )
				{
					// Yes and no labels use the local common set; if it is missing the Japanese
					// fallbacks stay.
					y	= local.GetString( "yes" );
					n	= local.GetString( "no" );
				}

				dlg.SetTitle( t );
				dlg.SetMessage( m );
				dlg.SetButtonLabel( y, 0 );
				dlg.SetButtonLabel( n, 1 );
				// Only the left (yes) button gets a handler, so choosing no just dismisses the
				// dialog and leaves the preference unchanged.
				dlg.SetOnDoubleLeft( OnEnableBundleDownload );

				viewController.Push( dlg.GetId(), dlg ); ;
			}

			return false;
		}

		// ダイアログ出て確認したいのでここで上位への持ちあげを止める.
		appCommonWindowView dl2	= new appCommonWindowView( "downloadConfirm", appCommonWindowView.WindowType.DOUBLE, false );
		if( dl2 != null )
		{
			string t	= "データのダウンロード";
			string m	= "データのダウンロードを行います。\n通信環境が良好な状態であれば\n<time>程度でダウンロードが可能です。\n※通信環境によってダウンロード時間は異なります。\n良好な通信状況でダウンロードを行ってください。";
			string y	= "一括ダウンロード";
			string n	= "戻る";

			// ダウンロードメッセージを取得.
			appMessageParam.MessageSet common	=
				appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Other", "Download" );
			if( common != null )
			{
				t	= common.GetString( "doTitle" );
				m	= common.GetString( "doMessage" );
				y	= common.GetString( "do" );
				n	= common.GetString( "return" );
			}

			// 時間をセッティング.
			string time	= GetDownloadTime( dl );
			m	= m.Replace( "<time>", time );

			dl2.SetTitle( t );
			dl2.SetMessage( m );
			dl2.SetButtonLabel( y, 0 );
			dl2.SetButtonLabel( n, 1 );
			// The left button starts the bundle download; the right one only closes the dialog.
			dl2.SetOnDoubleLeft( OnBundleDownload );

			viewController.Push( dl2.GetId(), dl2 ); ;
		}

		return false;
	}
	/* 環境変更有効化したら. */
	private void OnEnableBundleDownload()
	{
		// 一括表示モードにする.
		appPlayerPrefs.isDownloadSplit				= false;
		appPlayerPrefs.SaveOption();

		// 設定変更ダイアログ.
		appCommonWindowView dlg	= new appCommonWindowView( "changeConfirm", appCommonWindowView.WindowType.SINGLE, false );
		if( dlg != null )
		{
			string t	= "ダウンロード設定変更";
			string m	= "一括ダウンロードを有効にしました。";
			string b	= "OK";

			// ダウンロードメッセージを取得.
			appMessageParam.MessageSet common	=
				appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Other", "Download" );
			if( common != null )
			{
				t	= common.GetString( "changeTitle" );
				m	= common.GetString( "enableBundle" );
			}

			dlg.SetTitle( t );
			dlg.SetMessage( m );
			dlg.SetButtonLabel( b );
			// OK closes this settings window too, so the BundleDownload panel is shown only when
			// the window is opened again.
			dlg.SetOnSingle( OnClose );

			viewController.Push( dlg.GetId(), dlg ); ;
		}
	}
	/* DL決定.  */
	private void OnBundleDownload()
	{
		// StateDownload_Main treats a missing appHomeDownloadView as completion, so the view is
		// pushed before the state is requested.
		viewController.Push( "download", new appHomeDownloadView( "download" ) );

		// 決定SE.
		appSoundManager.instance.PlaySE( "btnNext" );

		m_State.RequestState( "download" );
	}
	/* ロードモードの変更. */
	private bool OnChangeDownloadMode( sysEventController.Message msg )
	{
		// 決定SE.
		appSoundManager.instance.PlaySE( "btnNext" );

		// The opposite of OnEnableBundleDownload: split mode is saved, then a notice whose OK
		// closes this window.
		appPlayerPrefs.isDownloadSplit				= true;
		appPlayerPrefs.SaveOption();

		// 設定変更ダイアログ.
		appCommonWindowView dlg	= new appCommonWindowView( "changeConfirm", appCommonWindowView.WindowType.SINGLE, false );
		if( dlg != null )
		{
			string t	= "ダウンロード設定変更";
			string m	= "分割ダウンロードを有効にしました。";
			string b	= "OK";

			// ダウンロードメッセージを取得.
			appMessageParam.MessageSet common	=
				appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Other", "Download" );
			if( common != null )
			{
				t	= common.GetString( "changeTitle" );
				m	= common.GetString( "enableSplit" );
			}

			dlg.SetTitle( t );
			dlg.SetMessage( m );
			dlg.SetButtonLabel( b );
			dlg.SetOnSingle( OnClose );

			viewController.Push( dlg.GetId(), dlg ); ;
		}

		return false;
	}
	/* ダイアログから抜けてかえってきた. */
	private void OnClose()
	{
		// Adapter so parameterless dialog callbacks can close this window through OnTouchClose.
		OnTouchClose( null );
	}
	/* 環境設定終了. */
	private bool OnConnectEnd( sysEventController.Message msg )
	{
		// Sent only from the nickname success callback, so a successful rename closes the window
		// in the same flow.
		return OnTouchClose( null );
	}

	/* 入力許可.*/
	public override void OnInputEnable()
	{
		base.OnInputEnable();

		// Besides the base behaviour, the nickname input's Collider2D is toggled directly, only in
		// NICK_NAME mode.
		if( m_Mode == ViewMode.NICK_NAME )
		{
			if( m_UI != null && m_UI.NickName != null )
			{
				m_UI.NickName.SetColliderEnable( true );
			}
		}
	}
	/* 入力拒否.*/
	public override void OnInputDisable()
	{
		base.OnInputDisable();

		if( m_Mode == ViewMode.NICK_NAME )
		{
			if( m_UI != null && m_UI.NickName != null )
			{
				m_UI.NickName.SetColliderEnable( false );
			}
		}
	}

	/* ダウンロードにかかる時間を割り出す. */
	private string GetDownloadTime( sysAssetDownloader downloader )
	{
		// Returns "0" with no unit when there is no downloader, unlike the normal path, which
		// appends unit strings.
		if( downloader == null )
		{
			return "0";
		}

		long total	= downloader.GetReDownloadSize();
		// 設定ファイルからDL想定速度を取得.
		float speed	= appCommonParam.GetConstFloat( appCommonParam.Category.SYSTEM, "download_speed" );
		speed	*= 125000.0f;

		// DLの想定時間を割り出す.
		int time	= (int)System.Math.Floor( total / speed );
		int sec		= time % 60;
		// FloorToInt of time / 60 gives whole minutes; below 60 the minute part is 0 and is left
		// out of the text.
		int min		= time >= 60
							? Mathf.FloorToInt( time / 60.0f )
							: 0;

		// ロードメッセージを取得.
		string timeStr	= string.Empty;
		// Example: 125 gives "2" + minute unit + "5" + second unit; 45 gives only "45" + second
		// unit.
		if( min > 0 )
		{
			timeStr	+= min.ToString() + appMessageParam.GetString( appMessageParam.Category.UI, "Common", "Time", "minute" );
		}
		timeStr	+= sec.ToString() + appMessageParam.GetString( appMessageParam.Category.UI, "Common", "Time", "second" );

		return timeStr;
	}

	#region UI.
	/// <summary>
	/// Builds only the helper for the given mode, so every other property stays null and callers
	/// must null-check.
	/// </summary>
	private sealed class UIOtherWindow
	{
		private UISound m_Sound				= null;
		private UINickName m_NickName		= null;
		private UIDirection m_Direction		= null;
		private UIAutoLock m_AutoLock		= null;
		private UISafeMode m_SafeMode		= null;
		private UIScreenReverse m_ScreenReverse = null;

		/// <summary>
		/// Filled with every UIGrid under the root, including inactive ones, and used only by
		/// Reposition.
		/// </summary>
		private UIGrid[] m_Grids	= null;

		/// コンストラクタ.
		public UIOtherWindow( GameObject root, appHomeOtherWindowView.ViewMode viewMode )
		{
			if( root != null )
			{
				switch( viewMode )
				{
					case ViewMode.SOUND:
					{
						m_Sound	= new UISound( NGUIUtil.FindChildAll( root, "SoundWindow", true ) );
					}
					break;

					case ViewMode.NICK_NAME:
					{
						m_NickName	= new UINickName( NGUIUtil.FindChildAll( root, "NickNameWindow", true ) );
					}
					break;

					case ViewMode.DIRECTION:
					{
						m_Direction	= new UIDirection( NGUIUtil.FindChildAll( root, "DirectionWindow", true ) );
					}
					break;

					case ViewMode.AUTO_LOCK:
					{
						m_AutoLock	= new UIAutoLock( NGUIUtil.FindChildAll( root, "AutoLockWindow", true ) );
					}
					break;

					case ViewMode.SAFE_MODE:
					{
						m_SafeMode	= new UISafeMode( NGUIUtil.FindChildAll( root, "SafeModeWindow", true ) );
					}
					break;

					case ViewMode.SCREEN_REVERSE:
					{
						m_ScreenReverse	= new UIScreenReverse( NGUIUtil.FindChildAll( root, "ScreenReverseWindow", true ) );
					}
					break;
				}

				// The second argument includes inactive children, so grids in windows that are not
				// activated are collected too.
				m_Grids	= root.GetComponentsInChildren<UIGrid>( true );
			}
		}

		/// サウンド.
		public UISound Sound{ get{ return m_Sound; } }
		/// ニックネーム.
		public UINickName NickName{ get{ return m_NickName; } }
		/// 画面の向き.
		public UIDirection Direction{ get{ return m_Direction; } }
		/// 自動ロック.
		public UIAutoLock AutoLock{ get{ return m_AutoLock; } }
		/// セーフモード.
		public UISafeMode SafeMode{ get{ return m_SafeMode; } }
		/// プレイ中の向き.
		public UIScreenReverse ScreenReverse{ get{ return m_ScreenReverse; } }

		/// 更新.
		public void Update()
		{
			// Only the nickname helper needs per-frame work, to keep its button and guide in step
			// with the text.
			if( m_NickName != null )
			{
				m_NickName.Update();
			}
		}

		/// 配置を整える.
		public void Reposition()
		{
			// Calls Reposition on each grid collected by the constructor.
			foreach( UIGrid grid in m_Grids )
			{
				grid.Reposition();
			}
		}
	}

	/// <summary>
	/// Binds the BGM and SE sliders to appPlayerPrefs in both directions: loaded from prefs on
	/// construction and written back on every change.
	/// </summary>
	private sealed class UISound
	{
		private UISlider	m_BGM	= null;
		private UISlider	m_SE	= null;

		/// コンストラクタ.
		public UISound( GameObject root )
		{
			if( root != null )
			{
				GameObject obj	= NGUIUtil.FindChildAll( root, "BGM", true );
				if( obj != null )
				{
					m_BGM	= NGUIUtil.FindChildComponentAll<UISlider>( obj, "Slider", true );
					if( m_BGM != null )
					{
						// 音量調整値.
						m_BGM.value	= appPlayerPrefs.GetBgmVolume();

						// Writes the volume on every slider change, before any decision button is
						// pressed; the decision handler only saves.
						m_BGM.onChange.Add( new EventDelegate( () =>
						{
							appPlayerPrefs.SetBgmVolume( m_BGM.value );
						} ) );
					}
				}

				obj	= NGUIUtil.FindChildAll( root, "SE", true );
				if( obj != null )
				{
					m_SE	= NGUIUtil.FindChildComponentAll<UISlider>( obj, "Slider", true );
					if( m_SE != null )
					{
						// 音量調整値.
						m_SE.value	= appPlayerPrefs.GetSeVolume();

						m_SE.onChange.Add( new EventDelegate( () =>
						{
							appPlayerPrefs.SetSeVolume( m_SE.value );
						} ) );
					}
				}
			}
		}

		/// BGM値.
		public float GetBGMVolume()
		{
			// Falls back to 1.0 when the slider was not found.
			return m_BGM != null
						? m_BGM.value
						: 1.0f;
		}
		/// SE値.
		public float GetSEVolume()
		{
			return m_SE != null
						? m_SE.value
						: 1.0f;
		}
	}

	/// ニックネーム.
	private sealed class UINickName
	{
		private UIInputExt		m_Input		= null;
		private UIButton		m_Btn		= null;
		private GameObject		m_Guide		= null;
		private Collider2D		m_Collider	= null;

		/// コンストラクタ.
		public UINickName( GameObject root )
		{
			// Assigning a new list replaces any onChange delegates already on the input, so
			// CheckName is the only one run.
			m_Input	= NGUIUtil.FindChildComponentAll<UIInputExt>( root, "Input", true );
			if( m_Input != null )
			{
				List<EventDelegate> list	= new List<EventDelegate>();
				
				// チェック.
				EventDelegate ev	= new EventDelegate( CheckName );
				list.Add( ev );
				
				m_Input.onChange	= list;
			}
			m_Btn	= NGUIUtil.FindChildComponentAll<UIButton>( root, "Btn_Decision", true );

			m_Guide	= NGUIUtil.FindChildAll( root, "GuideLabel", true );

			// The input's Collider2D is stored so SetColliderEnable can block typing while the
			// view has input disabled.
			m_Collider	= m_Input != null ? m_Input.GetComponent<Collider2D>() : null;
		}

		/// 文字チェック.
		public void CheckName()
		{
			if( m_Input == null )
			{
				return;
			}

			// 文字数チェック.
			bool on	= false;
			// on is true only for a non-empty value at or past characterLimit; empty input passes
			// false.
			if( string.IsNullOrEmpty( m_Input.value ) == false )
			{
				on	= m_Input.value.Length >= m_Input.characterLimit;
			}

			// The input is overwritten with the result of CheckJsonString, given the current value
			// and the length flag.
			string str	= appUIUtil.CheckJsonString( m_Input.value, on );
			m_Input.value	= str;
		}

		/// 更新処理.
		public void Update()
		{
			if( m_Input != null && m_Btn != null )
			{
				// 文字数が0の場合はボタンを押せないように.
				bool b	= appUIUtil.CheckValidStringBlank( m_Input.value );
				// Assigned only when the state differs, so unchanged frames write nothing to the
				// button.
				if( m_Btn.isEnabled != b )
				{
					m_Btn.isEnabled	= b;
				}

				// ガイドも必要に応じて切り替える.
				if( m_Guide != null
					&& m_Guide.activeSelf == b )
				{
					// The guide label is visible exactly when the text fails the check, the
					// inverse of the button's enabled state.
					m_Guide.SetActive( !b );
				}
			}
		}

		/// 名前を設定.
		public void SetValue( string value )
		{
			if( m_Input != null )
			{
				m_Input.value	= value;
				// The label is updated straight after setting the value, so the pre-filled name
				// shows at once.
				m_Input.UpdateLabel();
			}
		}
		/// コライダー有効、無効.
		public void SetColliderEnable( bool isEnable )
		{
			if( m_Collider != null )
			{
				m_Collider.enabled	= isEnable;
			}
		}
		/// 値を取得.
		public string GetValue()
		{
			// Returns an empty string when no input was found, which OnNickNameDecision treats as
			// "no name".
			return m_Input != null ? m_Input.value : string.Empty;
		}
	}

	/// 画面の向き.
	private sealed class UIDirection
	{
		private UIToggle m_Toggle = null;

		/// コンストラクタ.
		public UIDirection( GameObject root )
		{
			if( root != null )
			{
				m_Toggle	= NGUIUtil.FindChildComponentAll<UIToggle>( root, "CheckBox", true );
			}

			if( m_Toggle != null )
			{
				// The toggle shows the inverse of isCutDirection, so checked means isCutDirection
				// is false.
				m_Toggle.value	= !appPlayerPrefs.isCutDirection;
			}
		}
		
		/// チェック状態設定.
		public void SetCheck( bool check )
		{
			if( m_Toggle != null )
			{
				m_Toggle.value	= check;
			}
		}

		/// チェック状態設定のコールバック.
		public void SetOnCheck( EventDelegate ev )
		{
			if( m_Toggle != null )
			{
				m_Toggle.onChange.Add( ev );
			}
		}

		/// チェック状態を取得.
		public bool GetCheck()
		{
			return m_Toggle != null ? m_Toggle.value : false;
		}
	}

	/// 自動ロック.
	private sealed class UIAutoLock
	{
		private UIToggle m_Toggle = null;

		/// コンストラクタ.
		public UIAutoLock( GameObject root )
		{
			if( root != null )
			{
				m_Toggle	= NGUIUtil.FindChildComponentAll<UIToggle>( root, "CheckBox", true );
			}

			if( m_Toggle != null )
			{
				// Unlike UIDirection, the toggle maps straight onto isAutoLock.
				m_Toggle.value	= appPlayerPrefs.isAutoLock;
			}
		}
		
		/// チェック状態設定.
		public void SetCheck( bool check )
		{
			if( m_Toggle != null )
			{
				m_Toggle.value	= check;
			}
		}

		/// チェック状態設定のコールバック.
		public void SetOnCheck( EventDelegate ev )
		{
			if( m_Toggle != null )
			{
				m_Toggle.onChange.Add( ev );
			}
		}

		/// チェック状態を取得.
		public bool GetCheck()
		{
			return m_Toggle != null ? m_Toggle.value : false;
		}
	}

	/// セーフモード.
	private sealed class UISafeMode
	{
		private UIToggle		m_Toggle		= null;
		
		/// コンストラクタ.
		public UISafeMode( GameObject root )
		{
			if( root != null )
			{
				m_Toggle	= NGUIUtil.FindChildComponentAll<UIToggle>( root, "CheckBox", true );
			}

			if( m_Toggle != null )
			{
				// Uses the GetSafeMode accessor, paired with SetSafeMode in OnSafeModeDesision.
				m_Toggle.value	= appPlayerPrefs.GetSafeMode();
			}
		}

		/// チェック状態設定.
		public void SetCheck( bool check )
		{
			if( m_Toggle != null )
			{
				m_Toggle.value	= check;
			}
		}

		/// チェック状態設定のコールバック.
		public void SetOnCheck( EventDelegate ev )
		{
			if( m_Toggle != null )
			{
				m_Toggle.onChange.Add( ev );
			}
		}

		/// チェック状態を取得.
		public bool GetCheck()
		{
			return m_Toggle != null ? m_Toggle.value : false;
		}
	}

	/// プレイ中の上下反転.
	private sealed class UIScreenReverse
	{
		private UIToggle		m_Toggle			= null;
		/// <summary>
		/// Input-blocking object shown while StateScreenReverse runs and hidden again in its End
		/// step.
		/// </summary>
		private GameObject		m_InputShotOut		= null;
		
		/// コンストラクタ.
		public UIScreenReverse( GameObject root )
		{
			if( root != null )
			{
				m_Toggle		= NGUIUtil.FindChildComponentAll<UIToggle>( root, "CheckBox", true );
				m_InputShotOut	= NGUIUtil.FindChildAll( root, "InputShotOut", true );
			}

			if( m_Toggle != null )
			{
				// Initialised from the stored flag, so GetCheck returns the saved value unless the
				// user changes the toggle.
				m_Toggle.value	= appPlayerPrefs.ScreenReverse;
			}
		}

		/// チェック状態設定.
		public void SetCheck( bool check )
		{
			if( m_Toggle != null )
			{
				m_Toggle.value	= check;
			}
		}

		/// チェック状態設定のコールバック.
		public void SetOnCheck( EventDelegate ev )
		{
			if( m_Toggle != null )
			{
				m_Toggle.onChange.Add( ev );
			}
		}

		/// 入力禁止オブジェクト有効、無効.
		public void SetActiveInputShotOut( bool isActive )
		{
			if( m_InputShotOut != null )
			{
				// Does nothing when the prefab has no InputShotOut child.
				m_InputShotOut.SetActive( isActive );
			}
		}

		/// チェック状態を取得.
		public bool GetCheck()
		{
			// Returns false when no toggle was found.
			return m_Toggle != null ? m_Toggle.value : false;
		}
	}

	#endregion
}
