using UnityEngine;

public class appWebDisplayView : sysViewBase
{
	/// <summary>
	/// タッチイベント
	/// </summary>
	public enum TouchEvent
	{
		/// <summary>
		/// The order must match the touch process table; MAX sizes it and NONE lies outside it.
		/// </summary>
		CLOSE		= 0,
        ANCHOR      = 1,
		MAX             ,
		NONE            ,
	};
	
	private WebViewObject m_WebView = null;
	/// <summary>
	/// Owns the WebViewObject component; destroying this object tears down the native view.
	/// </summary>
	private GameObject m_WebViewObj = null;                    // 画面をコールバックに使う
    private appUIButtonContainer m_BtnContainer = null;
	private appUiOpenCloseController m_OpenClose = null;			// 画面開閉
	private string m_OpenUrl = string.Empty;
	
	/// <summary>
	/// 【コンストラクタ】
	/// </summary>
	/// <param name="id">表示ＩＤ</param>
	public appWebDisplayView( string id ) : base( id )
	{
	}

	/// <summary>
	/// 【オーバーライド・初期化】
	/// </summary>
	/// <param name="controller">コントローラ</param>
	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );
		SetupUITouchEvent();
	}

	/// <summary>
	/// 【オーバーライド・リリース】
	/// </summary>
	public override void Release()
	{
		base.Release();

		//----------------------------------
		// ボタン
		if ( m_BtnContainer != null ) {
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
	}

	/// <summary>
	/// 【オーバーライド・イベント更新】
	/// </summary>
	public override void UpdateEvent()
	{
		base.UpdateEvent();
	}
	
	/// <summary>
	/// 【オーバーライド・更新】
	/// </summary>
	public override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// 【オーバーライド・バック発行】
	/// </summary>
	public override void UpdateBackground()
	{
		base.UpdateBackground();
	}
	
	/// <summary>
	/// WEBVIEW画面からのコールバック
	/// </summary>
	/// <param name="msg"></param>
	protected virtual void OnTouchAnchorCallback( string msg )
	{
		// Empty callback messages are dropped instead of being forwarded as ANCHOR events.
		if ( ! string.IsNullOrEmpty( msg ) )
		{
            touchEvent.Send(TouchEvent.ANCHOR, msg);
		}
	}
	
	//////////////////////////////////////////////////
	// ボタン状態更新
	//
	/// <summary>
	/// ボタンのセットアップ
	/// </summary>
	void SetupButton()
	{
		if ( null == m_BtnContainer )	return;
		
		//	共通ボタンをCloseのタッチイベントに登録
		m_BtnContainer.BindButtonToEvent("Close", TouchEvent.CLOSE);
	}
	
	
	//////////////////////////////////////////////////
	// タッチイベント
	//
	/// <summary>
	/// UIのタッチイベント
	/// </summary>
	void SetupUITouchEvent()
	{
        touchEvent.Initialize( (int)TouchEvent.MAX );
        touchEvent.SetProcess((int)TouchEvent.CLOSE, TouchEvent.CLOSE, OnTouchClose);
        touchEvent.SetProcess((int)TouchEvent.CLOSE, TouchEvent.ANCHOR, OnTouchAnchor);
    }

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	bool OnTouchClose( sysEventController.Message msg )
	{
		viewController.Pop();
        appSoundManager.instance.PlaySE("btnNext", 1.0f);

        return false;
	}

	/// <summary>
	/// 外部リンクボタン
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	protected virtual bool OnTouchAnchor( sysEventController.Message msg )
	{
		// Anchor messages are only logged; a subclass overrides this to act on them.
		Debug.LogWarning( " msg >> "+ msg.v_string );

        return false;
	}
	
	/// <summary>
	/// 読み込みURLの変更
	/// </summary>
	/// <param name="url"></param>
	public void ChangeLoadUrl( string url )
	{
		// An empty URL is ignored, so the previous one (empty by default) stays; it must be set
		// before open ends.
		if ( string.IsNullOrEmpty( url ) )	return;
		m_OpenUrl = url;
	}
	
	/// 画面情報更新
	void SetupUI(){}
	
	//////////////////////////////////////////////////
	// ステート系
	//
	/// <summary>
	/// 状態の変更
	/// </summary>
	/// <param name="state"></param>
	protected override void StateChange(sysStateMachine state)
	{
	}
	/// <summary>
	/// ロード状態の開始
	/// </summary>
	/// <param name="state"></param>
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// WebView画面の取得
		m_Requests.Add( "webView", appAsset.loader.LoadBuiltin( true, "Prefabs/UI/Home/Panel_WebView.prefab" ) );
		
	}
	/// <summary>
	/// ロード状態のメイン
	/// </summary>
	/// <param name="state"></param>
	protected override void StateLoad_Main(sysStateMachine state)
	{
		base.StateLoad_Main( state );
	}
	/// <summary>
	/// ロード状態の終了
	/// </summary>
	/// <param name="state"></param>
	protected override void StateLoad_End(sysStateMachine state)
	{
		base.StateLoad_End( state );

		// ボタン
		m_BtnContainer = appUIUtil.SetupButtonContainer( m_Requests.Get( "webView" ), GetId() );
		
		// 開閉アニメーション
		m_OpenClose = new appUiOpenCloseController();
		m_OpenClose.Initialize( m_BtnContainer.RootObject );
		
		// ボタンのセットアップ
		SetupButton();
		
		// UI設定
		SetupUI();

		//----------------------------------
		// ボタン表示
		m_BtnContainer.RootObject.SetActive( true );

        // Loading requests "open" itself, and the web view appears only after the open animation
        // finishes.
        m_State.RequestState("open");
	}
	
	/// <summary>
	/// 開始状態の開始
	/// </summary>
	/// <param name="state"></param>
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		base.StateOpen_Begin( state );
		
		//----------------------------------
		// アニメーション
		m_OpenClose.Open();
	}
	
	/// <summary>
	/// 開始状態のメイン
	/// </summary>
	/// <param name="state"></param>
	protected override void StateOpen_Main(sysStateMachine state)
	{
		if ( m_OpenClose.IsOpened ) {
			//----------------------------------
			// アニメ状態
			state.RequestState( "main" );
		}
	}
	
	/// <summary>
	/// 開始状態の終了
	/// </summary>
	/// <param name="state"></param>
	protected override void StateOpen_End(sysStateMachine state)
	{
		base.StateOpen_End( state );
		
		// The web view is created only once opening ends, so it does not overlap the opening
		// animation.
		m_WebViewObj = new GameObject("webView");
		m_WebView = m_WebViewObj.AddComponent<WebViewObject>();
		
		if ( m_WebView != null ) {
			m_WebView.Init( OnTouchAnchorCallback );
			// A 120-pixel top margin keeps the native view below the Close bar, which it would
			// otherwise cover.
			m_WebView.SetMargins( 0, 120, 0, 0 );
		}
		
		// If AddComponent returned null these calls would throw, since only Init and SetMargins
		// are guarded.
		m_WebView.SetVisibility( true );
		m_WebView.LoadURL( m_OpenUrl );
		
	}
	
	/// <summary>
	/// 終了状態の開始
	/// </summary>
	/// <param name="state"></param>
	protected override void StateClose_Begin( sysStateMachine state )
	{
		base.StateClose_Begin( state );
		
		// WEBVIEW削除
		if ( m_WebView != null ) {
			m_WebView = null;
			GameObject.Destroy( m_WebViewObj );
			m_WebViewObj = null;
		}
		
		// アニメーション
		m_OpenClose.Close();
		
	}
	
	/// <summary>
	/// 終了状態のメイン
	/// </summary>
	/// <param name="state"></param>
	protected override void StateClose_Main( sysStateMachine state )
	{
		if ( m_OpenClose.IsClosed ) {
			// アニメーション完了
			state.RequestState( "idle" );
		}
	}
	
	/// <summary>
	/// 終了状態の終了
	/// </summary>
	/// <param name="state"></param>
	protected override void StateClose_End(sysStateMachine state)
	{
		base.StateClose_End( state );
	}
	
	/// <summary>
	/// 常駐状態の開始
	/// </summary>
	/// <param name="state"></param>
	protected override void StateMain_Begin(sysStateMachine state)
	{
		base.StateMain_Begin( state );
	}
	/// <summary>
	/// 常駐状態のメイン
	/// </summary>
	/// <param name="state"></param>
	protected override void StateMain_Main(sysStateMachine state)
	{
	}
	/// <summary>
	/// 常駐状態の終了
	/// </summary>
	/// <param name="state"></param>
	protected override void StateMain_End(sysStateMachine state)
	{
		base.StateMain_End( state );
	}
}
