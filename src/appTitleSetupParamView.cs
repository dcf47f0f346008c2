/*
 * Loads the downloaded master parameter tables while this view is open and pops itself once all of
 * them report loaded. Entering the main state clears m_Loaded and starts Load as a coroutine on
 * the current scene. Load starts loading for each table not yet valid, then checks every table
 * once per frame until all are loaded. StateMain_Main stays idle until m_Loaded is set, then sends
 * END, whose handler pops the view.
 */
using UnityEngine;
using System.Collections;

public class appTitleSetupParamView : sysViewBase
{
	///////////////////////////////////////////////////
	// constants

	// touch event
	private enum TouchEvent
	{
		/// <summary>
		/// END is bound to OnTouchLoadEnd, and MAX sizes the event table.
		/// </summary>
		END,

		MAX,
	}


	///////////////////////////////////////////////////
	// properties

	// local
	bool m_Loaded = false;
	
	///////////////////////////////////////////////////
	// callbacks

	// constructor
	public appTitleSetupParamView( string id )
		: base( id )
	{
		
	}

	// initialize
	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );

		// タッチイベント
		SetupUITouchEvent();
	}

	// release
	public override void Release()
	{
		base.Release();
	}

	// UIのタッチイベントのセットアップ
	private void SetupUITouchEvent()
	{
		touchEvent.Initialize( (int)TouchEvent.MAX );
		touchEvent.SetProcess( (int)TouchEvent.END,            TouchEvent.END,            new sysEventController.EventProcess(OnTouchLoadEnd) );
	}

	// ロード終了
	private bool OnTouchLoadEnd( sysEventController.Message msg )
	{
		viewController.Pop();
		return false;
	}


	// load-begin の定義
	protected override void StateLoad_Begin( sysStateMachine state )
	{
	}

	// load-end の定義
	protected override void StateLoad_End( sysStateMachine state )
	{
	}


	// open-beign の定義
	protected override void StateOpen_Begin( sysStateMachine state )
	{
	}

	// open-main の定義
	protected override void StateOpen_Main( sysStateMachine state )
	{
		// Open moves straight to main, so loading starts as soon as the view opens.
		state.RequestState( "main" );
	}

	// open-end の定義
	protected override void StateOpen_End( sysStateMachine state )
	{
		base.StateOpen_End( state );
	}


	// close-begin の定義
	protected override void StateClose_Begin(sysStateMachine state)
	{
	}

	// close-main の定義
	protected override void StateClose_Main(sysStateMachine state)
	{
		// Close moves directly to idle.
		state.RequestState("idle");
	}

	// close-end の定義
	protected override void StateClose_End(sysStateMachine state)
	{
		m_CloseEnd = true;
	}


	// パラメータロード
	protected IEnumerator Load()
	{
		// Every load coroutine is started on the current scene.
		sysScene scene = sysSceneManager.instance.current;

		// メッセージ
		if( !appMessageParam.isValid )
		{
			// Each table is initialized and loaded only when it is not already valid, so a later
			// pass through this view does not reload valid tables.
			appMessageParam.Initialize();
			scene.StartCoroutine( appMessageParam.Load() );
		}
		
		// プレイヤー
		if( !appPlayerParam.isValid )
		{
			appPlayerParam.Initialize();
			scene.StartCoroutine( appPlayerParam.Load() );
		}

		// レアリティ
		if( !appRarityParam.isValid )
		{
			appRarityParam.Initialize();
			scene.StartCoroutine( appRarityParam.Load() );
		}

		// 商品
		if( !appProductParam.isValid )
		{
			appProductParam.Initialize();
			scene.StartCoroutine( appProductParam.Load() );
		}

		// 章とステージ
		if( !appStageParam.isValid )
		{
			appStageParam.Initialize();
			scene.StartCoroutine( appStageParam.Load() );
		}

		// キャラ
		if( !appCharaParam.isValid )
		{
			appCharaParam.Initialize();
			scene.StartCoroutine( appCharaParam.Load() );
		}

		// アイテム
		if( !appItemParam.isValid )
		{
			appItemParam.Initialize();
			scene.StartCoroutine( appItemParam.Load() );
		}

		// Tips
		if( !appTipsParam.isValidDownload )
		{
			// Tips use their own download-specific validity flag, initializer and loaded flag.
			appTipsParam.InitializeDownload();
			scene.StartCoroutine( appTipsParam.Load() );
		}


		// ロードが全て終わるまで
		bool loaded = false;
		// Every table, including ones skipped above because they were valid, must report loaded
		// before the loop ends.
		do
		{
			loaded = true;

			// メッセージ
			if( !appMessageParam.isLoaded ) loaded = false;

			// プレイヤー
			if( !appPlayerParam.isLoaded ) loaded = false;

			// レアリティ
			if( !appRarityParam.isLoaded ) loaded = false;

			// 商品
			if( !appProductParam.isLoaded ) loaded = false;

			// 章とステージ
			if( !appStageParam.isLoaded ) loaded = false;

			// キャラ
			if( !appCharaParam.isLoaded ) loaded = false;

			// アイテム
			if( !appItemParam.isLoaded ) loaded = false;

			// Tips
			if( !appTipsParam.isDownloadLoaded ) loaded = false;

			// The yield happens even on the passing check, so m_Loaded is set one frame after the
			// last table reports loaded.
			yield return null;
		}while( !loaded );

		// パラメータロード終了
		m_Loaded = true;
	}

	// main-start の定義
	protected override void StateMain_Begin(sysStateMachine state)
	{
		base.StateMain_Begin(state);

		// Cleared on each entry to main, so END waits for this run of Load.
		m_Loaded = false;
		
		sysScene scene = sysSceneManager.instance.current;
		scene.StartCoroutine( Load() );
	}

	// main の定義
	protected override void StateMain_Main(sysStateMachine state)
	{
		base.StateMain_Main(state);

		if( !m_Loaded )
		{
			return;
		}

		// Once loading is done, END is sent and its handler pops this view off the controller.
		touchEvent.Send( TouchEvent.END );
	}

	// main-end の定義
	protected override void StateMain_End(sysStateMachine state)
	{
		base.StateMain_End(state);
	}


	// チェック
	protected void StateMain_ParamLoad()
	{
		touchEvent.Send( TouchEvent.END );
	}
}
