/*
===========================================================================
 Tips
===========================================================================
*/
public class appTipsView : sysViewBase
{
	#region Define

	/// <summary>
	/// Indexes both PREFAB_PATH and MESSAGE_KEY, so each mode needs a row in each array; GAMEOVER
	/// is 0.
	/// </summary>
	public enum ViewMode
	{
		GAMEOVER,

		MAX,
	}

	private enum TouchEvent
	{
		RETURN,

		MAX
	}
	#endregion	// Define

	#region Members

	private appUIButtonContainer	m_BtnContainer;		// ボタンコンテナ
	private appUiOpenCloseController m_OpenClose;		// 開閉制御

	private appTipsView.ViewMode m_ViewMode;			// 表示モード

	/// <summary>
	/// Created in ObjectsSetup; Update calls it every frame once it exists.
	/// </summary>
	private appTipsControl			m_Controller;		// Tips制御

	#endregion // Members

	/*
	プレハブのパス
	 */

	private readonly string[] PREFAB_PATH =
	{
		"Prefabs/UI/InGame/Panel_GameOverTips.prefab",		// ゲームオーバー
	};

	// ローカルメッセージのキー
	private readonly string[][] MESSAGE_KEY =
	{
		// ゲームオーバー
		new string[]
		{
			"gameover01",
			"gameover02",
			"gameover03",
		},
	};

	/*
	 * 自動で閉じるか
	 */
	private bool m_IsAutoClose;

	/*
	 * 自動で更新するか
	 */
	private bool m_IsAutoUpdate;

	/*
	===========================================================================
	【 基本処理関連 】
	===========================================================================
	*/
	// コンストラクタ
	public appTipsView( string id, appTipsView.ViewMode mode, bool isAutoClose, bool isAutoUpdate )
	: base( id )
	{
		m_ViewMode		= mode;
		m_IsAutoClose	= isAutoClose;
		m_IsAutoUpdate	= isAutoUpdate;
	}

	/*
	---------------------------------------------------------------------------
	初期化
	---------------------------------------------------------------------------
	*/
	// 初期化
	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );

		// タッチイベント
		touchEvent.Initialize( (int)TouchEvent.MAX );

		touchEvent.SetProcess( (int)TouchEvent.RETURN, TouchEvent.RETURN, this.OnTouchReturn );
	}


	/*
	---------------------------------------------------------------------------

	 セットアップ系

	---------------------------------------------------------------------------
	*/
	/*
	初期セットアップ
	 */
	private void Setup()
	{
		// オブジェクトのセットアップ
		ObjectsSetup();

		// ボタンにイベントを設定
		BindEvent();
	}

	/*
	オブジェクトのセットアップ
	 */
	private void ObjectsSetup()
	{
		// コントローラー
		m_Controller = new appTipsControl();

		// 表示用メッセージ
		string[] messageKeys = this.MESSAGE_KEY[ ( int )m_ViewMode ];
		// Each key becomes one tip parameter with an empty second argument; GAMEOVER gives three
		// tips, gameover01 to gameover03, in that order.
		if( messageKeys != null )
		{
			// メッセージパラメータを生成
			var messageParams = new appTipsControl.appTipsParam[ messageKeys.Length ];

			if( messageParams != null )
			{
				// メッセージパラメータを生成
				for( int i = 0; i < messageParams.Length; ++i )
				{
					var messageParam = new appTipsControl.appTipsParam( messageKeys[ i ] , string.Empty);

					messageParams[ i ] = messageParam;
				}
			}

			// コントローラー初期化
			m_Controller.Initialize( m_BtnContainer.RootObject , messageParams , m_IsAutoUpdate );
		}

		/*
		 * 自動で閉じる場合は、「戻る」ボタンを削除
		 */
		// 戻るボタン
		UnityEngine.GameObject returnButton = NGUIUtil.FindChildAll( m_BtnContainer.RootObject, "Btn_Return" , true );

		// With auto close the Return button is hidden, otherwise it is shown; BindEvent binds it
		// in either case if the container finds it.
		if( returnButton != null )
		{
			// ボタンがある場合は、自動で閉じる際は削除
			returnButton.SetActive( !m_IsAutoClose );
		}
	}

	/*
	ボタンにイベントを登録
	 */
	private void BindEvent()
	{
		// 戻るボタン
		UIButton resumeButton = m_BtnContainer.GetSearchButton( "Btn_Return" );

		if( resumeButton != null )
		{
			// Return is bound with the btnBack sound and is handled by OnTouchReturn, registered
			// in Initialize.
			m_BtnContainer.BindButtonToEvent( resumeButton, ( int )TouchEvent.RETURN, "btnBack", 1.0f );
		}
	}

	/*
	===========================================================================
	 * ■基本処理系
	===========================================================================
	 */

	public override void Release()
	{
		// The container is released and nulled before the base release.
		if( m_BtnContainer != null )
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}

		base.Release();
	}

	// 更新処理
	public override void Update()
	{
		base.Update();

		/*
		 * 自動的にめくる場合は、こちらで更新する
		 */
		if( m_Controller != null )
		{
			// Null until Setup has run in StateLoad_End, so nothing is updated while loading.
			m_Controller.Update();
		}
	}

	/*
	===========================================================================
	 * ■ステート系
	===========================================================================
	 */

	/*
	 * 開始
	 */

	protected override void StateLoad_Begin( sysStateMachine state )
	{
		// The request is keyed by the view id, which StateLoad_End uses to read it back.
		m_Requests.Add( GetId(), appAsset.loader.LoadBuiltin( true, PREFAB_PATH[( int )m_ViewMode] ) );
	}

	protected override void StateLoad_End( sysStateMachine state )
	{
		sysAssetLoader.RequestInfo request = m_Requests.Get( GetId() );

		if( request != null )
		{
			m_BtnContainer = appUIUtil.SetupButtonContainer( request, GetId() );
		}

		// 開閉演出を初期化
		m_OpenClose = new appUiOpenCloseController();
		// Setup needs the container and runs after the open/close controller is built; the root is
		// then hidden until StateOpen_Begin shows it.
		m_OpenClose.Initialize( m_BtnContainer.RootObject );


		// 初期セットアップ
		Setup();


		// プレハブを非アクティブにしておく
		m_BtnContainer.RootObject.SetActive( false );
	}

	/*
	 * 表示
	 */
	protected override void StateOpen_Begin( sysStateMachine state )
	{
		// The root is reactivated before the open animation starts.
		m_BtnContainer.RootObject.SetActive( true );
		m_OpenClose.Open();
	}

	protected override void StateOpen_Main( sysStateMachine state )
	{
		// 開閉の完了待ち
		if( m_OpenClose.IsOpened )
		{
			// Once open, main is requested, and StateOpen_End then sets m_OpenEnd.
			state.RequestState( "main" );
		}
	}

	protected override void StateOpen_End( sysStateMachine state )
	{
		m_OpenEnd = true;
	}

	/*
	 * 閉じる
	 */
	protected override void StateClose_Begin( sysStateMachine state )
	{
		m_OpenClose.Close();
	}

	protected override void StateClose_Main( sysStateMachine state )
	{
		// Waits for the close animation before going idle; StateClose_End hides the root.
		if( m_OpenClose.IsClosed )
		{
			state.RequestState( "idle" );
		}
	}

	protected override void StateClose_End( sysStateMachine state )
	{
		m_CloseEnd = true;

		// 表示しているメッセージを消す
		m_BtnContainer.RootObject.SetActive( false );
	}
}
