/// <summary>
/// Shows the list of notice messages. Loading pulls in two fixed atlases, plus any atlases named by
/// banner tags inside valid messages, and then a prefab whose item template is cloned once per
/// valid message and bound to a select event. Opening waits 0.2 seconds, lays the grid out again,
/// moves the panel back from its off-screen position and plays the open animation before entering
/// main. Selecting an item fades the scroll bar out and pushes a message-detail view; when this
/// view is active again, the double-tap guard is reset and the bar fades back in. Release unloads
/// every atlas that loading added.
/// </summary>
public class appInfomationView : sysViewBase
{
	#region Define

	/// <summary>
	/// Indices of the touch event table; MAX gives the table size passed to touchEvent.Initialize
	/// in SetupTouchEvent.
	/// </summary>
	private enum TouchEvent
	{
		OK,
		SELECT_MSG,

		MAX,
	}

	private enum TweenGroup
	{
		MESSAGE_OPEN = 3,
		MESSAGE_CLOSE,
	}

	#endregion	// Define

	#region Members

	private appUIButtonContainer	m_BtnContainer;							// ボタンコンテナ
	private appUiOpenCloseController m_OpenClose;						// 開閉制御

	private string					m_RollBackView = string.Empty;			// ロールバックするView

	private UnityEngine.GameObject	m_ScrollBarRoot;						// スクロールバーのルートオブジェクト

	/// <summary>
	/// Atlas names found by SearchAdditiveLoad, each held at most once; every non-empty name here
	/// is loaded in StateLoad_Begin and unloaded in Release.
	/// </summary>
	private System.Collections.Generic.List<string> m_AdditiveLoad = new System.Collections.Generic.List<string>();	// 追加ロード

	/// <summary>
	/// Double-tap guard: the first item selection sets it, and only OnActiveEnable resets it.
	/// </summary>
	private bool					m_IsInputed;							// 入力済みか
	/// <summary>
	/// Panel position read from the prefab in StateLoad_End before the panel is moved off-screen;
	/// StateOpen_Main puts it back.
	/// </summary>
	private UnityEngine.Vector3		m_PrePos = UnityEngine.Vector3.zero;	// 遷移前の座標

	/// <summary>
	/// Kept from SetupUI so that StateOpen_Main can lay the list out again once the panel is in
	/// place.
	/// </summary>
	private UIGrid					m_GridRoot;
	private UIScrollView			m_ScrollView;

	#endregion	// Members

	/*
	===========================================================================
	【 基本処理関連 】
	===========================================================================
	*/
	public appInfomationView( string id, string rollback ) : base( id )
	{
		// Name handed to viewController.Rollback on OK; with an empty name, OK only plays the
		// sound.
		m_RollBackView = rollback;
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

		SetupTouchEvent();
	}

	// 破棄
	public override void Release()
	{
		base.Release();

		// The container is released after the base release and then nulled, so a second Release
		// skips it.
		if( m_BtnContainer != null )
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}

		// 追加ロードしたアトラスを解放
		if( m_AdditiveLoad.Count > 0 )
		{
			// Unloads exactly the atlases that StateLoad_Begin added and skips empty names as
			// loading did; clearing the list afterwards keeps a repeat Release from unloading them
			// again.
			for( int i = 0;i < m_AdditiveLoad.Count;i++ )
			{
				string atlasFileName = m_AdditiveLoad[i];
				if( !string.IsNullOrEmpty( atlasFileName ) )
				{
					appUIAtlasContainer.instance.Unload( atlasFileName );
				}
			}
			m_AdditiveLoad.Clear();
		}
		
		// The two fixed atlases loaded first in StateLoad_Begin are unloaded every time, whether
		// or not any additive atlas was loaded.
		appUIAtlasContainer.instance.Unload( "atlas_infoimage" );
		appUIAtlasContainer.instance.Unload( "atlas_information" );
	}

	/*
	---------------------------------------------------------------------------
	タッチイベント
	---------------------------------------------------------------------------
	*/
	// touchevent更新
	public override void UpdateEvent()
	{
		// touchevent
		if( m_TouchEvent != null )
		{
			// While the current layer has input off, the touch controller is cleared instead of
			// updated, so touches made in that time are not handled.
			if( !viewController.GetCurrentLayer().isInput )
			{
				m_TouchEvent.Clear();
			}
			else
			{
				m_TouchEvent.Update();
			}
		}
	}

	/*
	---------------------------------------------------------------------------
	touchイベントの設定
	---------------------------------------------------------------------------
	*/
	// touchイベントの設定
	private void SetupTouchEvent()
	{
		// Both handlers take OK as the first argument and differ by the event value, OK or
		// SELECT_MSG; SetupButton and SetupUI bind these values to buttons.
		touchEvent.Initialize( (int)TouchEvent.MAX );

		touchEvent.SetProcess( (int)TouchEvent.OK, TouchEvent.OK, this.OnTouchOk );
		touchEvent.SetProcess( (int)TouchEvent.OK, TouchEvent.SELECT_MSG, this.OnTouchSelect );
	}

	/*
	---------------------------------------------------------------------------
	タッチイベント
	---------------------------------------------------------------------------
	*/
	// OK
	protected bool OnTouchOk( sysEventController.Message msg )
	{
		if( !string.IsNullOrEmpty( m_RollBackView ) )
		{
			viewController.Rollback( m_RollBackView );			// ロールバック
		}

		appSoundManager.instance.PlaySE( "btnNext" );
		return false;
	}

	// 項目選択
	protected bool OnTouchSelect( sysEventController.Message msg )
	{
		// The flag blocks a second push while the first detail view is coming up; it stays set
		// until OnActiveEnable runs.
		if( m_IsInputed )
		{
			appDebugMenu.LogWarning( "double touch" );
			return false;
		}
		m_IsInputed = true;

		// "info" is the argument that SetupUI attached to each item button: the item's own
		// GameObject, which carries the appEventMessageController holding that message's
		// parameters.
		UnityEngine.GameObject eventMsgInfo = msg.GetFieldGameObject( "info" );
		appEventMessageController eventMsgCtrl = eventMsgInfo.GetComponent<appEventMessageController>();
		if( eventMsgCtrl != null )
		{
			// スクロールバー消す
			if( m_ScrollBarRoot != null )
			{
				// Fades the scroll bar from fully visible to hidden over 0.2 s; setting from and
				// to after Begin fixes the range at 1 to 0. OnActiveEnable runs the reverse.
				TweenAlpha tweenAlpha = TweenAlpha.Begin( m_ScrollBarRoot, 0.2f, 0.0f );
				if( tweenAlpha != null )
				{
					tweenAlpha.from = 1.0f;
					tweenAlpha.to = 0.0f;
				}
			}

			// The detail view is built from the selected item's message parameters.
			viewController.Push( "info", new appInfomationMsgView( "infoMsg", eventMsgCtrl.msgParam ) );
			appSoundManager.instance.PlaySE( "btnNext" );
		}
		return false;
	}

	/*
	---------------------------------------------------------------------------

	 セットアップ系

	---------------------------------------------------------------------------
	*/
	// 一覧のセットアップ
	private void SetupUI()
	{
		// プレハブは邪魔なので非表示
		UnityEngine.GameObject objItemPhatern = NGUIUtil.FindChildAll( m_BtnContainer.RootObject, "InfoItem01", true );
		// Without the item template nothing is built: no list and no "no message" label, and
		// m_ScrollBarRoot and m_GridRoot stay null.
		if( objItemPhatern != null )
		{
			// お知らせメッセージがなかった
			if( appPlayerPrefs.eventMsgDatas == null || appPlayerPrefs.eventMsgDatas.Length == 0 )
			{
				// 「お知らせ」はありません
				UnityEngine.GameObject objNoMsg = NGUIUtil.FindChildAll( m_BtnContainer.RootObject, "NoMsg" );
				// The template is hidden only when the NoMsg object is found.
				if( objNoMsg != null )
				{
					objItemPhatern.SetActive( false );
					objNoMsg.SetActive( true );
				}
				return;
			}

			// 有効なお知らせ数
			int eventMsgCount = 0;
			System.Collections.Generic.List<appNetworkElement.DataEventMessage> validMsgList = new System.Collections.Generic.List<appNetworkElement.DataEventMessage>();
			// Only messages flagged isValid are listed, in stored order; for example, 5 stored
			// messages with 2 invalid give 3 items.
			for( int i = 0;i < appPlayerPrefs.eventMsgDatas.Length;i++ )
			{
				appNetworkElement.DataEventMessage eventMsgData = appPlayerPrefs.eventMsgDatas[i];
				if( eventMsgData.isValid )
				{
					eventMsgCount++;
					validMsgList.Add( eventMsgData );
				}
			}

			// 「お知らせ」はありません
			UnityEngine.GameObject objNoMsg2 = NGUIUtil.FindChildAll( m_BtnContainer.RootObject, "NoMsg" );
			if( objNoMsg2 != null )
			{
				// The label is shown when every stored message is invalid and hidden otherwise.
				objNoMsg2.SetActive( eventMsgCount <= 0 );
			}

			// お知らせの数だけ表示
			if( eventMsgCount == 0 )
			{
				objItemPhatern.SetActive( false );
				return;
			}


			// スクロールバー
			m_ScrollBarRoot = NGUIUtil.FindChildAll( m_BtnContainer.RootObject, "ScrollBar" );


			// 必要数複製
			UnityEngine.GameObject[] resultObj = appUIUtil.DuplicateObject( objItemPhatern, eventMsgCount );
			// resultObj is read in step with validMsgList, so index i pairs message i with clone
			// i.
			for( int i = 0;i < eventMsgCount;i++ )
			{
				appNetworkElement.DataEventMessage eventMsgData = validMsgList[i];
				UnityEngine.GameObject dupObj = resultObj[i];

				// イベントメッセージコントローラ
				appEventMessageController eventMsgCtrl = dupObj.AddComponent<appEventMessageController>();
				if( eventMsgCtrl != null )
				{
					// ラベルの指定
					eventMsgCtrl.categoryLabelName = "ctgLabel";
					eventMsgCtrl.dayLabelName = "dayLabel";
					eventMsgCtrl.summaryLabelName = "labelText";

					eventMsgCtrl.SetParam( eventMsgData, true );		// パラメータを設定

					// ボタンを検索
					UIButton button = dupObj.GetComponentInChildren<UIButton>();

					// 該当ボタンにイベント設定
					UIButtonViewMessage messageSuffix = m_BtnContainer.BindButtonToEvent( button, TouchEvent.SELECT_MSG );
					// The button's message carries the item's GameObject as "info", which
					// OnTouchSelect reads back.
					if( messageSuffix != null )
					{
						// 渡す値
						messageSuffix.SetArg( "info", eventMsgCtrl.gameObject );
					}

					// 背景の高さを調整
					UISprite sprBg = NGUIUtil.FindChildComponentAll<UISprite>( dupObj, "sprBg" );
					if( sprBg != null )
					{
						UnityEngine.Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds( dupObj.transform );
						// The background is the content height plus 20 pixels of padding; for
						// example, content bounds 84 high give a sprite 104 high.
						sprBg.height = (int)bounds.size.y + 20;

						// コライダー調整
						UnityEngine.BoxCollider2D boxCollider = button.GetComponent<UnityEngine.BoxCollider2D>();
						if( boxCollider != null )
						{
							// センターの調整
							boxCollider.offset = bounds.center;
							// The collider keeps its width, is centred on the content bounds and
							// takes their height without the 20 padding; bounds 84 high give a
							// collider 84 high.
							boxCollider.size = new UnityEngine.Vector2(
								boxCollider.size.x,
								bounds.size.y );
						}
					}
				}
			}

			// The grid is found among the template's parents; Reposition lays out the clones, and
			// the scroll view is then reset to its start.
			m_GridRoot = objItemPhatern.GetComponentInParent<UIGrid>();
			if( m_GridRoot != null )
			{
				// UIGridをリポジション
				m_GridRoot.Reposition();

				m_ScrollView = m_GridRoot.GetComponentInParent<UIScrollViewExt>();
				if( m_ScrollView != null )
				{
					m_ScrollView.ResetPosition();
				}
			}
		}
	}

	// ボタン類のセットアップ
	private void SetupButton()
	{
		if( m_BtnContainer == null ) return;

		// OKボタン
		m_BtnContainer.BindButtonToEvent( "btn_ok1", TouchEvent.OK );
	}

	/*
	---------------------------------------------------------------------------
	アクティブ化された時に呼ばれる
	---------------------------------------------------------------------------
	*/
	// アクティブ化された
	public override void OnActiveEnable()
	{
		base.OnActiveEnable();

		// 入力済みフラグリセット
		m_IsInputed = false;

		// スクロールバーを表示する
		if( m_ScrollBarRoot != null )
		{
			// This is the same 0.2 s tween as in OnTouchSelect with the range reversed, 0 to 1;
			// when no valid messages exist, m_ScrollBarRoot is null and nothing fades.
			TweenAlpha tweenAlpha = TweenAlpha.Begin( m_ScrollBarRoot, 0.2f, 0.0f );
			if( tweenAlpha != null )
			{
				tweenAlpha.from = 0.0f;
				tweenAlpha.to = 1.0f;
			}
		}
	}

	/*
	---------------------------------------------------------------------------
	State処理
	---------------------------------------------------------------------------
	*/
	// 読み込み開始
	protected override void StateLoad_Begin( sysStateMachine state )
	{
		// アトラスをロード
		appUIAtlasContainer.instance.AtlasLoad( "atlas_information" );
		// The fixed atlases start loading before the additive scan; StateLoad_Main waits on IsBusy
		// for all of them.
		appUIAtlasContainer.instance.AtlasLoad( "atlas_infoimage" );

		// 追加ロードするアトラスを精査
		SearchAdditiveLoad();

		// 追加ロード
		if( m_AdditiveLoad.Count > 0 )
		{
			for( int i = 0;i < m_AdditiveLoad.Count;i++ )
			{
				string atlasFileName = m_AdditiveLoad[i];
				if( !string.IsNullOrEmpty( atlasFileName ) )
				{
					appUIAtlasContainer.instance.AtlasLoad( m_AdditiveLoad[i] );
				}
			}
		}

		// 上部アイテムバーを閉じる
		appCommonMenuView commonMenuView = appCommonMenuView.GetCommonMenuView();
		if( commonMenuView != null )
		{
			// The top item bar closes during loading and reopens in StateClose_Begin.
			commonMenuView.CloseUI();
		}
	}

	// 追加ロードするアトラスを精査
	private void SearchAdditiveLoad()
	{
		// クリアしておく
		m_AdditiveLoad.Clear();

		// 表示するメッセージがない
		if( appPlayerPrefs.eventMsgDatas == null || appPlayerPrefs.eventMsgDatas.Length == 0 ) return;

		// タグは共通
		string bannerTagString = appUiEventMessageParse.GetTagString( appUiEventMessageParse.FORMAT_CODE.BANNER_EX );
		// formatCode only fills the out slot of ParseCode; the value used is the atlas name read
		// from getAtlasName after each ParseCode call.
		appUiEventMessageParse.FORMAT_CODE formatCode = appUiEventMessageParse.FORMAT_CODE.NONE;

		for( int i = 0,max = appPlayerPrefs.eventMsgDatas.Length;i < max;i++ )
		{
			if( !appPlayerPrefs.eventMsgDatas[i].isValid ) continue;

			string parseString = string.Empty;


			//
			// 概要文
			//
			string msgSummary = appPlayerPrefs.eventMsgDatas[i].summary;
			// Each pass cuts the text from one banner tag up to its FORMAT_END_CHAR and continues
			// after that char. The loop ends when no tag remains, or when a tag lacks its end
			// char, which drops the rest of this text with a warning.
			while( !string.IsNullOrEmpty( msgSummary ) )
			{
				// タグチェック
				int tagIndex = msgSummary.IndexOf( bannerTagString );
				if( tagIndex == -1 )
				{
					msgSummary = string.Empty;
					continue;
				}

				// 整合性確認
				msgSummary = msgSummary.Substring( tagIndex );
				int endIndex = msgSummary.IndexOf( appUiEventMessageParse.FORMAT_END_CHAR );
				if( endIndex == -1 )
				{
					appDebugMenu.LogWarning( "終端タグがない" );
					msgSummary = string.Empty;
					continue;
				}

				// 切り出し
				parseString = msgSummary.Substring( 0, endIndex );
				// parseString excludes the end char; skipping one past it lets the next IndexOf
				// find the following tag.
				msgSummary = msgSummary.Substring( endIndex + 1 );

				// フォーマットコード取得
				appUiEventMessageParse.ParseCode( parseString, out formatCode );


				// アトラスファイル名を取得
				string atlasFileName = appUiEventMessageParse.getAtlasName;
				// Contains keeps each atlas once, so two banners naming the same atlas cause one
				// load and one unload.
				if( !string.IsNullOrEmpty( atlasFileName ) && !m_AdditiveLoad.Contains( atlasFileName ) )
				{
					m_AdditiveLoad.Add( atlasFileName );
				}
			}


			//
			// 本文
			//
			string msgBody = appPlayerPrefs.eventMsgDatas[i].message;
			// The body text is scanned the same way as the summary, and its atlases are added to
			// the same list.
			while( !string.IsNullOrEmpty( msgBody ) )
			{
				// タグチェック
				int tagIndex = msgBody.IndexOf( bannerTagString );
				if( tagIndex == -1 )
				{
					msgBody = string.Empty;
					continue;
				}

				// 整合性確認
				msgBody = msgBody.Substring( tagIndex );
				int endIndex = msgBody.IndexOf( appUiEventMessageParse.FORMAT_END_CHAR );
				if( endIndex == -1 )
				{
					appDebugMenu.LogWarning( "終端タグがない" );
					msgBody = string.Empty;
					continue;
				}

				// 切り出し
				parseString = msgBody.Substring( 0, endIndex );
				msgBody = msgBody.Substring( endIndex + 1 );

				// フォーマットコード取得
				appUiEventMessageParse.ParseCode( parseString, out formatCode );


				// アトラスファイル名を取得
				string atlasFileName = appUiEventMessageParse.getAtlasName;
				if( !string.IsNullOrEmpty( atlasFileName ) && !m_AdditiveLoad.Contains( atlasFileName ) )
				{
					m_AdditiveLoad.Add( atlasFileName );
				}
			}
		}
	}

	// 読み込み更新
	protected override void StateLoad_Main( sysStateMachine state )
	{
		switch( state.proc )
		{
		case 0:
			// BaseStateのメイン処理を先に呼ぶことによって、こっちに処理がまわると言うことはロードが終わったことを保証するようにしておく
			if( appUIAtlasContainer.instance.IsBusy() == false )
			{
				// The key "info" must match m_Requests.Get in StateLoad_End; the prefab is
				// requested only once atlas loading is no longer busy.
				m_Requests.Add( "info", appAsset.loader.LoadBuiltin( true, "Prefabs/UI/Title/Panel_Information.prefab" ) );
				// proc 10 hands the remaining load steps to the base class on later updates.
				state.proc = 10;
			}
			break;
		case 10:
			base.StateLoad_Main( state );
			break;
		}
	}

	// 読み込み終了
	protected override void StateLoad_End( sysStateMachine state )
	{		
		// ロードしたプレハブを参照しUIの初期化を行う
		m_BtnContainer = appUIUtil.SetupButtonContainer( m_Requests.Get( "info" ), GetId() );
	
		// 開閉演出を初期化
		m_OpenClose = new appUiOpenCloseController();
		// The open/close controller acts on the loaded root; StateOpen_Main opens it and
		// StateClose_Begin closes it.
		m_OpenClose.Initialize( m_BtnContainer.RootObject );

		//
		// プレハブの各種設定
		//
		SetupButton();
		// SetupUI runs after the container exists because every lookup starts from its RootObject.
		SetupUI();


		// 開閉演出の対応をしたので、最初から表示しておく

		// 演出する移動座標を保持しておく
		m_PrePos = m_BtnContainer.RootObject.transform.localPosition;

		// 初期座標をずらして、表示を隠す
		UnityEngine.Vector3 initPos = m_PrePos;
		// The panel is pushed 3000 units right of its layout position so it stays off-screen while
		// the grid settles; for example, x 0 becomes 3000.
		initPos.x += 3000.0f;
		m_BtnContainer.RootObject.transform.localPosition = initPos;
	}

	// 開始開始
	protected override void StateOpen_Begin( sysStateMachine state )
	{
	}

	// 開始更新
	protected override void StateOpen_Main( sysStateMachine state )
	{
		switch( state.proc )
		{
		// After 0.2 s in the open state, the grid and scroll view are laid out again and proc
		// moves to 10.
		case 0:
			// NGUIのワーニング対策
			if( state.time > 0.2f )
			{
				// 再度リポジション
				if( m_GridRoot != null )
				{
					m_GridRoot.Reposition();
				}

				if( m_ScrollView != null )
				{
					m_ScrollView.ResetPosition();
				}

				state.proc = 10;
			}
			break;
		// Restores the saved position and deactivates the root for one step; proc 20 reactivates
		// it and starts the open animation.
		case 10:
			// 初期座標に戻す
			m_BtnContainer.RootObject.transform.localPosition = m_PrePos;

			// 一旦非表示にしておく
			m_BtnContainer.RootObject.SetActive( false );

			state.proc = 20;
			break;
		case 20:
			// 表示
			m_BtnContainer.RootObject.SetActive( true );

			// 開閉開始
			m_OpenClose.Open();

			state.proc = 30;
			break;
		case 30:
			// 開閉の完了待ち
			if( m_OpenClose.IsOpened )
			{
				// 開閉終了後の処理はメイン
				state.RequestState( "main" );
				// Moving proc past 30 stops RequestState from being called again on later updates.
				state.proc = 40;
			}
			break;
		}
	}

	// 開始終了
	protected override void StateOpen_End( sysStateMachine state )
	{
		base.StateOpen_End( state );
	}

	// 閉開始
	protected override void StateClose_Begin( sysStateMachine state )
	{
		// 開閉を閉じる
		m_OpenClose.Close();

		// 上部アイテムバーを表示する
		appCommonMenuView commonMenuView = appCommonMenuView.GetCommonMenuView();
		if( commonMenuView != null )
		{
			commonMenuView.OpenUI();
		}
	}

	// 閉開始更新
	protected override void StateClose_Main( sysStateMachine state )
	{
		// Waits for the close animation before going idle; StateClose_End then marks the close as
		// done and hides the root.
		if( m_OpenClose.IsClosed )
		{
			state.RequestState( "idle" );
		}
	}

	// 閉開始終了
	protected override void StateClose_End( sysStateMachine state )
	{
		m_CloseEnd = true;

		// 表示しているメッセージを消す
		m_BtnContainer.RootObject.SetActive( false );
	}

	// メイン開始更新
	protected override void StateMain_Main( sysStateMachine state )
	{
		base.StateMain_Main( state );
	}
}
