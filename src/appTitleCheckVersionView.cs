/*
===========================================================================
 Title（アップデートチェック）
===========================================================================
*/
public class appTitleCheckVersionView : sysViewBase
{
	/// <summary>
	/// Events sent from the version response in StateMain_Main; all three handlers are registered
	/// in SetupUITouchEvent.
	/// </summary>
	private enum TouchEvent
	{
		NORMAL,

		FORCE_UPDATE,

		APPLICATION_MODE,

		MAX
	}

	#region Functions
	/*
	===========================================================================
	【 基本処理関連 】
	===========================================================================
	*/
	// コンストラクタ
	public appTitleCheckVersionView(string id) : base( id ){}

	/*
	---------------------------------------------------------------------------
	初期化
	---------------------------------------------------------------------------
	*/
	// 初期化
	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );

		//ボタンにタッチイベント設定
		SetupUITouchEvent();
	}	

	// 破棄
	public override void Release()
	{
		base.Release();
	}

	/*
	---------------------------------------------------------------------------
	タッチイベント
	---------------------------------------------------------------------------
	*/

	// ボタンにタッチイベント設定
	private void SetupUITouchEvent()
	{
		// タッチイベント
		touchEvent.Initialize( (int)TouchEvent.MAX );

		// ノーマルモードで続ける
		touchEvent.SetProcess( (int)TouchEvent.NORMAL, TouchEvent.NORMAL, this.OnTouchNormal );

		// 強制アップデート
		touchEvent.SetProcess( (int)TouchEvent.NORMAL, TouchEvent.FORCE_UPDATE, this.OnTouchForceUpdate );

		// アップデート後、アプリケーションモードを変更
		touchEvent.SetProcess( (int)TouchEvent.NORMAL, TouchEvent.APPLICATION_MODE, this.OnTouchApplicationMode );
	}

	// ノーマルモード
	private bool OnTouchNormal( sysEventController.Message msg )
	{
		// 戻る
		viewController.Pop();

		return false;
	}

	/*
	 * 強制アップデート
	 */
	private bool OnTouchForceUpdate( sysEventController.Message msg )
	{
		// ウィンドウを作成
		NGUIWindowBase window = appSystemWindow.Create( appSystemWindow.TYPE.HAVE_OK );

		// If Create returns null, nothing is shown and the view keeps idling in proc 10.
		if( window != null )
		{
			// テキストの設定
			{
				// ボタン名
				string okLabel = "OK";

				// テキストを取得
				if( appLocalMessageParam.isValid )
				{
					// The OK label falls back to the literal "OK" when the local messages are not
					// valid.
					okLabel = appLocalMessageParam.GetString( appLocalMessageParam.Category.COMMON, "System", "base", "ok" );
				}

				// タイトル
				string title = string.Empty;

				// メッセージ
				string message = "アップデートが必要です";

				// API側にローカルパラメータのキー名が送ったメッセージを表示する用の処理なので、
				// offlineで表示する文字列が特に取得できてないので、そのままを割り当てておく

				appMessageParam.MessageSet messageSet = appLocalMessageParam.GetMessageSet( appLocalMessageParam.Category.ERROR, "System", "error100" );

				// Title and description come from the error100 entry when it is found; otherwise
				// the title stays empty and the fallback text is shown.
				if( messageSet != null )
				{
					title = messageSet.GetString( "title" );
					message = messageSet.GetString( "desc" );
				}

				appSystemWindow.SetTitleText( title );
				appSystemWindow.SetMessageText( message );

				// ボタン名をシステムメッセージに編集 
				window.valueList.SetField( "ok" , okLabel );
			}

			// Closing the window opens the store URL taken from the local message table, destroys
			// the system window and pushes the title scene.
			window.AddEvent
			(
				NGUIWindowBase.EVENT_CLOSED,
				delegate( NGUIWindowBase.EventDesc desc )
				{
					// アップデートURLを開く

					string url = appLocalMessageParam.GetString( appLocalMessageParam.Category.COMMON, "URL", "base", "gStore" );
					UnityEngine.Application.OpenURL( url );

					// ウィンドウを破棄
					appSystemWindow.Destroy();

					// タイトルシーンを開く
					sysSceneManager.instance.current.PushScene( "title" , true );
				}
			);

			// バツボタンは消しておく
			window.SetChildActive( "Close" , false );

			// ウィンドウの外側にタッチした場合は、ボタン押したのと同じ挙動にしておく
			window.AddEvent
			(
				NGUIWindowBase.EVENT_ENTER,
				delegate( NGUIWindowBase.EventDesc desc )
				{
					// 無効化しておく
					appSystemWindow.instance.Disactivate();

					// タイトルシーンを開く
					sysSceneManager.instance.current.PushScene( "title" , true );
				}
			);
		}
            
		return false;
	}

	/*
	 * アップデート後、アプリケーションモードを変更
	 */
	private bool OnTouchApplicationMode( sysEventController.Message msg )
	{
		// 戻る
		viewController.Pop();
		
		return false;
	}

	// ボタン類のセットアップ
	private void SetupButton()
	{
	}


	/*
	---------------------------------------------------------------------------

	 UIセットアップ系

	---------------------------------------------------------------------------
	*/
	// 画面のセットアップ
	private void SetupUI()
	{
	}

	/*
	===========================================================================
	State処理
	===========================================================================
	*/
	// 読み込み開始
	protected override void StateLoad_Begin( sysStateMachine state )
	{
	}

	// 読み込み終了
	protected override void StateLoad_End( sysStateMachine state )
	{
	}

	// 開始開始
	protected override void StateOpen_Begin( sysStateMachine state )
	{
	}

	// 開始更新
	protected override void StateOpen_Main( sysStateMachine state )
	{
		// No loading or open animation: open goes straight to main, and close goes straight to
		// idle.
		state.RequestState( "main" );
	}

	// 開始終了
	protected override void StateOpen_End( sysStateMachine state )
	{
		base.StateOpen_End( state );
	}

	// 閉開始
	protected override void StateClose_Begin( sysStateMachine state )
	{
	}

	// 閉開始更新
	protected override void StateClose_Main( sysStateMachine state )
	{
		state.RequestState( "idle" );
	}

	// 閉開始終了
	protected override void StateClose_End( sysStateMachine state )
	{
		m_CloseEnd = true;
	}

	// メイン開始更新
	protected override void StateMain_Main( sysStateMachine state )
	{
		base.StateMain_Main( state );

		// proc 0 sends the version request once; proc 10 idles while the callbacks decide what
		// happens next.
		switch( state.proc )
		{
			case 0:

				// システムウィンドウ
				appUIUtil.StartConnectingIcon();
				
				// 通信開始
				appNetElm_Version request = new appNetElm_Version(
					new appNetElm_Version.Request()
					{
						api_version		= sysUtilPlugin.GetBundleVersion( "1.4.2" ),

						friend_code		= appPlayerPrefs.GetFriendCode(),
				});
			

				// メンテ延長エラーの読み込み設定
				request.SetMaintenanceCountProc( appNetworkElement.MaintenanceCountProc.Update );


				// エラー中
				request.OnErrBegin = delegate()
				{
					// ウィンドウのアクティブ化を許可する
					appUIUtil.CloseConnectingIcon();
				};

				// リトライ時
				request.AtRetry = delegate()
				{
					// ウィンドウのアクティブ化を許可する
					appUIUtil.CloseConnectingIcon();
				};

				// エラー
				request.OnError = delegate( appNetworkElement elm )
				{
				};

				// 成功
				request.OnSuccess = delegate( appNetworkElement elm )
				{
					// システムウィンドウ
					appUIUtil.CloseConnectingIcon();

					// 結果
					appNetElm_Version.Response response = elm.GetResponse<appNetElm_Version.Response>();
					// With a response, close_status is stored whatever the status is, even one the
					// switch does not list; a null response does nothing, and the view idles in
					// proc 10.
					if( response != null )
					{
						// アップデート判定
						// ※ リクエスト時、formatの値が無効な場合はバージョンチェックは行われない
						switch( response.status )
						{
							// 標準
							case appNetElm_Version.Response.StatusCode.Normal:
								//標準処理
								touchEvent.Send( (int)TouchEvent.NORMAL );
								break;
							// アップデート
							case appNetElm_Version.Response.StatusCode.Update:
								//強制アップデート処理
								// ローディング表示を破棄
								NGUILoading.DisactivateDestroy();
								// The loading display is removed before the update window is
								// shown.
								touchEvent.Send( (int)TouchEvent.FORCE_UPDATE );
								break;
							// アプリケーションモード
							case appNetElm_Version.Response.StatusCode.Submit:
								//アプリケーションモード
								touchEvent.Send( (int)TouchEvent.APPLICATION_MODE );
								break;
						}

						// ステータスがアプリケーションモードの場合、ホストURLを変更する
						if( response.status == appNetElm_Version.Response.StatusCode.Submit &&
							!string.IsNullOrEmpty( response.redirect_host ) )
						{
							appNetwork.ChangeHostApi( "https://" + response.redirect_host );
						}

						// 利用停止状態を保存
						appPlayerPrefs.constraintState = response.close_status;
					}
			};
							
			// 通信開始
			appNetwork.instance.RequestAdd( request );
			// Moving to proc 10 keeps the request from being added again on later updates.
			state.proc = 10;
			break;

		case 10:
			// 通信待ち
			break;
		}
	}
	#endregion
};
