/*
 * Shows a paged tutorial popup in which each page is a TutorialUISet holding an atlas, a sprite
 * name, a title and a text. Pages come from the constructor arrays, or, for the gimmick-id
 * constructor, from the gimmick's loaded prefab and message array inside StateLoad_End.
 * StateLoad_End then pushes a "tutorial" pause, binds the buttons, finds the sprite and labels,
 * and fills in the first page. It keeps the root hidden until StateOpen_Begin plays the open
 * tween. Next and Prev taps only act in "main" and run changestart, change and changeend, where
 * the page index is swapped between two tween groups. Initialize stops game time, and Release
 * resumes it, pops the pause and, for gimmick views, saves the tutorial flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class appGameTutorialView : sysViewBase
{
	/// <summary>タッチイベント.</summary>
	private enum TouchEvent
	{
		CLOSE = 0,	// 戻る.
		NEXT, // 次ページ.
		PREV, // 前ページ.
		MAX,
	};

	/// <summary>
	/// One tutorial page. The constructor resolves its text from a message id, and the title stays
	/// null until SetTitle is called.
	/// </summary>
	public class TutorialUISet
	{
		protected UIAtlas m_Atlas;
		protected string m_SpriteName;

		protected string m_MessageTitle;
		protected string m_MessageText;

		/// <summary>
		/// The order matters: SetTextId replaces the text, so a later SetText call, as in
		/// StateLoad_End, overrides the looked-up value.
		/// </summary>
		public TutorialUISet( UIAtlas atlas , string spriteName , string textId ) {
			SetAtlas( atlas );
			SetSpriteName( spriteName );
			SetTextId( textId );
		}




		public UIAtlas Atlas {
			get { return m_Atlas; }
		}

		public string SpriteName {
			get { return m_SpriteName; }
		}

		public string Title {
			get { return m_MessageTitle; }
		}

		public string Text {
			get { return m_MessageText; }
		}


		public void SetAtlas( UIAtlas atlas ) {
			m_Atlas = atlas;
		}

		public void SetSpriteName( string spriteName ) {
			m_SpriteName = spriteName;
		}

		public void SetTitle( string title ) {
			m_MessageTitle = title;
		}

		public void SetText( string text ) {
			m_MessageText = text;
		}

		/// <summary>
		/// Looks the id up under the UI category, "Panel_Game", "Tutorial", and overwrites whatever
		/// text was set before.
		/// </summary>
		public void SetTextId( string textId ) {
			string text = appMessageParam.GetString( appMessageParam.Category.UI, "Panel_Game", "Tutorial", textId );
			m_MessageText = text;
		}
	}



	// ロードしてくるアセット.
	sysAssetLoader.RequestInfo m_LoadRequest = null;

	// ボタンコンテナ.
	private appUIButtonContainer m_BtnContainer = null;

	// 開閉制御.
	private appUiOpenCloseController	m_OpenClose = null;

	// UIのオブジェクト.
	GameObject m_UiObject;

	// ギミックのデータ.
	appGimmickParam.Data m_GimmickData;

	// 現在のインデックス.
	int m_CurrentIndex = 0;

	// 次のページのインデックス.
	int m_NextIndex = 0;

	// メッセージのタイトル.
	string m_MessageTitle;

	// NGUIパーツ.
	UISprite m_SpriteTutorial;
	UILabel m_LabelTitle;
	UILabel m_LabelText;
	UIButton m_ButtonClose;
	UIButton m_ButtonNext;
	UIButton m_ButtonPrev;

	// 最終ページに到達したか.
	bool m_IsCheckLast = false;

	// TweenGroupのタイムラインID.
	private const int TWEEN_GROUP_PAGE_CHANGE_START	= 10;	// ページ送り開始.
	private const int TWEEN_GROUP_PAGE_CHANGE_END	= 11;	// ページ送り終了.

	/// <summary>
	/// Filled by SetFields for the array constructors, or appended in StateLoad_End for the
	/// gimmick-id constructor.
	/// </summary>
	protected List< TutorialUISet > m_TutorialUISetList = new List< TutorialUISet >();


	/// <summary>
	/// No pages are added here; they are built in StateLoad_End from the gimmick's data, and the
	/// title starts null.
	/// </summary>
	public appGameTutorialView( string id , GameObject obj , long gimmigkId )
		: base( id )
	{
		SetFields( obj , gimmigkId );
	}

	/// <summary>
	/// Wraps the single page in a one-element array so every array constructor shares one SetFields
	/// path, with no title.
	/// </summary>
	public appGameTutorialView( string id , GameObject obj , TutorialUISet uiSet )
		: base( id )
	{
		TutorialUISet[] setArray = new TutorialUISet[]{ uiSet };
		SetFields( obj , setArray , null );
	}

	public appGameTutorialView( string id , GameObject obj , TutorialUISet uiSet , string title )
		: base( id )
	{
		TutorialUISet[] setArray = new TutorialUISet[]{ uiSet };
		SetFields( obj , setArray , title );
	}

	public appGameTutorialView( string id , GameObject obj , TutorialUISet[] uiSetArray )
		: base( id )
	{
		SetFields( obj , uiSetArray , null );
	}

	public appGameTutorialView( string id , GameObject obj , TutorialUISet[] uiSetArray , string title )
		: base( id )
	{
		SetFields( obj , uiSetArray , title );
	}

	/// <summary>
	/// A null or empty title is turned into an empty string and hides the label's parent; a
	/// non-empty title shows it. Before SetupUI finds the label, the title is only stored.
	/// </summary>
	public void SetTitle( string title ) {
		m_MessageTitle = title;

		if( m_LabelTitle != null ) {
			bool flg = true;

			if( string.IsNullOrEmpty( m_MessageTitle ) == true ) {
				flg = false;
				m_MessageTitle = string.Empty;
			}

			m_LabelTitle.text = m_MessageTitle;
			if( m_LabelTitle.transform.parent != null ) {
				if( m_LabelTitle.transform.parent.gameObject.activeSelf != flg ) {
					m_LabelTitle.transform.parent.gameObject.SetActive( flg );
				}
			}
		}
	}

	private void SetFields( UnityEngine.GameObject obj, long gimmickId ) {
		m_UiObject = obj;

		m_GimmickData = appGimmickParam.GetData( gimmickId );
	}

	/// <summary>
	/// A null array makes AddRange throw, and a null or empty title is stored as an empty string.
	/// </summary>
	private void SetFields( UnityEngine.GameObject obj , TutorialUISet[] uiSetArray , string title ) {
		m_UiObject = obj;

		m_TutorialUISetList.AddRange( uiSetArray );

		m_MessageTitle = title;

		if( string.IsNullOrEmpty( m_MessageTitle ) ) {
			m_MessageTitle = string.Empty;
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

		// All three handlers go in slot 0, keyed by the TouchEvent ids bound to buttons in
		// SetupButton.
		this.touchEvent.SetProcess( 0	, TouchEvent.CLOSE	, this.OnTouchReturn	);
		this.touchEvent.SetProcess( 0	, TouchEvent.NEXT	, this.OnTouchNext		);
		this.touchEvent.SetProcess( 0	, TouchEvent.PREV	, this.OnTouchPrev		);

		//---------------------------------.
		//	状態初期化.
		//---------------------------------.
		m_State.AddState( "changestart"	, this.StateChangeStart_Begin	, this.StateChangeStart_Main	, this.StateChangeStart_End	); 
		// Page changes chain changestart, then change, then changeend, then back to "main";
		// changestart is requested only by OnTouchNext and OnTouchPrev.
		m_State.AddState( "change"		, this.StateChange_Begin		, this.StateChange_Main			, this.StateChange_End		); 
		m_State.AddState( "changeend"	, this.StateChangeEnd_Begin		, this.StateChangeEnd_Main		, this.StateChangeEnd_End	); 

		// ゲームの時間を止める
		appCommon.instance.battleInfo.isTimePause = true;
	}

	// 解放.
	public override void Release()
	{
		// For gimmick views the tutorial flag for the gimmick id is set and saved. The data is
		// then cleared so a second Release does not write it again.
		appCommon.instance.battleInfo.isTimePause = false;

		if( m_GimmickData != null ) {
			appPlayerPrefs.SetTutorialFlag( m_GimmickData.GetId() , true );
			appPlayerPrefs.SaveTutorial();

			m_GimmickData = null;
		}

        if (m_LoadRequest != null) {
            m_LoadRequest.Unload();
            m_LoadRequest = null;
        }
		
		//---------------------------------.
		//	ベース解放.
		//---------------------------------.
		base.Release();

		// The container is only dropped as a reference here, after base.Release has run.
		if( m_BtnContainer != null ) {
			m_BtnContainer.ReleaseOnlyRef();
			m_BtnContainer = null;
		}

		if( m_OpenClose != null ) {
			m_OpenClose = null;
		}


		//前ポーズに戻す.
		sysPauseProc.Pop( "tutorial" );
		// Undoes StateLoad_End: it pops the "tutorial" pause by name, resets m_PauseProc and
		// unpauses everything.
		m_PauseProc = sysPauseProc.Default;
		sysPauseProc.PauseAll( false );
	}

	/// <summary>
	/// ボタンシステムの初期化.
	/// </summary>
	private void SetupButton() {


		//---------------------------------.
		//	プレハブから検索してきたOjbectへのコンテナ作成.
		//---------------------------------.
		if( m_BtnContainer == null ) {
			return;
		}

		// Each name is bound to its touch event, and its UIButton is then looked up under the
		// container root so RefreshButtons can show or hide it. Nothing happens before
		// StateLoad_End creates the container.
		string strDbgName;

		strDbgName = "ButtonClose";
		m_BtnContainer.BindButtonToEvent( strDbgName, TouchEvent.CLOSE );

		m_ButtonClose = NGUIUtil.FindChildComponentAll< UIButton >( m_BtnContainer.RootObject , strDbgName , true );

		strDbgName = "ButtonNext";
		m_BtnContainer.BindButtonToEvent( strDbgName, TouchEvent.NEXT );

		m_ButtonNext = NGUIUtil.FindChildComponentAll< UIButton >( m_BtnContainer.RootObject , strDbgName , true );

		strDbgName = "ButtonPrev";
		m_BtnContainer.BindButtonToEvent( strDbgName, TouchEvent.PREV );

		m_ButtonPrev = NGUIUtil.FindChildComponentAll< UIButton >( m_BtnContainer.RootObject , strDbgName , true );
	}

	//----------------------------------------------------------------
	//	アクションタッチイベント.
	//----------------------------------------------------------------
	// 戻る.
	protected override bool OnTouchReturn( sysEventController.Message msg )
	{
		// Pops this view from the controller, which leads to closing and Release.
		appSoundManager.instance.PlaySE( "btnBack" );

		// 戻る.
		viewController.Pop();

		return false;
	}

	// 次ページボタン.
	protected bool OnTouchNext( sysEventController.Message msg )
	{
		// Ignored outside "main", so taps during the open tween or a page change do not queue up.
		// For example, with 3 pages at index 2 the next index is 3, which is not below 3, so no
		// change is requested.
		string currentStateName = m_State.GetCurrentStateName();
		if( currentStateName != "main" ) {
			return false;
		}

		m_NextIndex = m_CurrentIndex + 1;
		if( m_NextIndex < m_TutorialUISetList.Count ) {
			appSoundManager.instance.PlaySE( "btnNext" );

			// ページ送り状態に切り替え.
			m_State.RequestState( "changestart" );
		}

		return false;
	}

	// 前ページボタン.
	protected bool OnTouchPrev( sysEventController.Message msg )
	{
		string currentStateName = m_State.GetCurrentStateName();
		if( currentStateName != "main" ) {
			return false;
		}

		// At index 0 the next index would be -1, so nothing happens. m_NextIndex is only read
		// after changestart has been requested.
		m_NextIndex = m_CurrentIndex - 1;
		if( m_NextIndex >= 0 ) {
			appSoundManager.instance.PlaySE( "btnNext" );

			// ページ送り状態に切り替え.
			m_State.RequestState( "changestart" );
		}

		return false;
	}

	private void SetupUI() {
		if( m_UiObject == null ) {
			return;
		}

		string name = null;



		// Each part is looked up by name. A missing part leaves its field null, and every later
		// use checks for that.
		name = "SpriteTutorial";
		m_SpriteTutorial = NGUIUtil.FindChildComponentAll< UISprite >( m_UiObject, name , true );

		name = "LabelTitle";
		m_LabelTitle = NGUIUtil.FindChildComponentAll< UILabel >( m_UiObject, name , true );

		name = "LabelText";
		m_LabelText	= NGUIUtil.FindChildComponentAll< UILabel >( m_UiObject, name , true );

		UpdateInternalUI();
	}

	/// <summary>
	/// An out-of-range index is reset to 0. With an empty list the sprite is cleared and the text
	/// set to empty.
	/// </summary>
	private void UpdateInternalUI() {
		if( m_CurrentIndex < 0 ||
			m_CurrentIndex >= m_TutorialUISetList.Count ) {
				m_CurrentIndex = 0;
		}

		if( m_SpriteTutorial != null ) {
			if( m_TutorialUISetList.Count > 0 ) {
				m_SpriteTutorial.atlas		= m_TutorialUISetList[ m_CurrentIndex ].Atlas;
				m_SpriteTutorial.spriteName	= m_TutorialUISetList[ m_CurrentIndex ].SpriteName;
			} else {
				m_SpriteTutorial.atlas		= null;
				m_SpriteTutorial.spriteName	= null;
			}
		}

		if( m_LabelTitle != null ) {
			if( m_TutorialUISetList.Count > 0 ) {
				// A page without a title keeps the previous title: if page 1 has "A" and page 2
				// has none, page 2 still shows "A", and the constructor title is the starting
				// value.
				if( string.IsNullOrEmpty( m_TutorialUISetList[ m_CurrentIndex ].Title ) == false ) {
					m_MessageTitle = m_TutorialUISetList[ m_CurrentIndex ].Title;
				}
			}

			SetTitle( m_MessageTitle );
		}

		if( m_LabelText != null ) {
			if( m_TutorialUISetList.Count > 0 ) {
				m_LabelText.text = m_TutorialUISetList[ m_CurrentIndex ].Text;
			} else {
				m_LabelText.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// With 3 pages, index 0 shows Next; index 1 shows Next and Prev; index 2 shows Close and Prev.
	/// With an empty list Count-1 is -1, so no button is shown.
	/// </summary>
	private void RefreshButtons() {
		// 最終ページチェック.
		if( m_CurrentIndex == m_TutorialUISetList.Count-1 ) {
			m_IsCheckLast = true;
		}
		
		bool flg;

		// 閉じるボタン.
		flg = m_IsCheckLast;
		if( m_ButtonClose != null ) {
			if( m_ButtonClose.gameObject.activeSelf != flg ) {
				m_ButtonClose.gameObject.SetActive( flg );
			}
		}
		
		// 次ページボタン.
		flg = m_CurrentIndex < (m_TutorialUISetList.Count-1);
		if( m_ButtonNext != null ) {
			if( m_ButtonNext.gameObject.activeSelf != flg ) {
				m_ButtonNext.gameObject.SetActive( flg );
			}
		}
		
		// 前ページボタン.
		flg = m_CurrentIndex > 0;
		if( m_ButtonPrev != null ) {
			if( m_ButtonPrev.gameObject.activeSelf != flg ) {
				m_ButtonPrev.gameObject.SetActive( flg );
			}
		}

	}
	
   
	//----------------------------------------------------------------
	//	ステートコールバック.
	//----------------------------------------------------------------
	// 状態更新開始.
	protected override void StateChange( sysStateMachine state )
	{
	}

	// 読み込み開始.
	protected override void StateLoad_Begin( sysStateMachine state )
	{
		// Only gimmick views load anything, reading "prefabs/gimmick/" plus the asset's file name;
		// other views skip loading.
		if( m_GimmickData != null ) {
			appObjectData.AssetBase asset = m_GimmickData.GetAsset();
			if( asset != null ) {
				m_LoadRequest = appAsset.loader.LoadBuiltinFile( true , "prefabs/gimmick/"+asset.GetFileName() , null );
			}
		}
	}

	// 読み込み中.
	protected override void StateLoad_Main( sysStateMachine state )
	{
		// Holds the load state until the request is no longer busy; without a request the base
		// advances at once.
		if( m_LoadRequest != null ) {
			if( m_LoadRequest.isBusy == false ) {
				base.StateLoad_Main( state );
			}
		} else {
			base.StateLoad_Main( state );
		}
	}

	// 読み込み終了.
	protected override void StateLoad_End( sysStateMachine state )
	{
		// The atlas prefab name is derived from the object name, for example "gm_x" becomes
		// "atlas_x.prefab". Without an atlas no gimmick pages are made.
		base.StateLoad_End( state );

		// Panel_Gameのimageを準備.
		if( m_LoadRequest != null ) {
			UIAtlas atlas = null;

			appObjectData.AssetBase asset = m_GimmickData.GetAsset();
			if( asset != null ) {
				string atlasName = asset.GetObjectName();
				atlasName = atlasName.Replace( "gm_" , "atlas_" );

				GameObject obj = m_LoadRequest.LoadObject<GameObject>( atlasName+".prefab" );
				if( obj != null ) {
					atlas = obj.GetComponent<UIAtlas>();
				}
			}

			if( atlas != null ) {
				appObjectData.Work work = m_GimmickData.GetWork();
				if( work != null ) {
					appMessageParam.MessageArray msgArray = m_GimmickData.GetMessageArray();

					// The work's value count gives the page count. For cnt 2, pages use sprites
					// "value1" and "value2", with titles and texts from "title1"/"text1" and
					// "title2"/"text2" in group "base".
					int cnt = work.GetValueCount();
					if( cnt > 0 ) {
						TutorialUISet[] uiSetArray = new TutorialUISet[ cnt ];
						for( int i = 0 ; i < cnt ; i ++ ) {
							uiSetArray[ i ] = new TutorialUISet( atlas , work.GetValue( "value"+(i+1) ) , string.Empty );

							if( msgArray != null ) {
								uiSetArray[ i ].SetTitle( msgArray.GetString( "base" , "title"+(i+1) ) );
								uiSetArray[ i ].SetText( msgArray.GetString( "base" , "text"+(i+1) ) );
							}
						}

						m_TutorialUISetList.AddRange( uiSetArray );
					}
				}
			}
		}

		// ポーズを有効化.
		sysPauseProc.PauseAll( true );
		// Pushed under the name "tutorial", which Release pops by the same name.
		m_PauseProc = sysPauseProc.Push( "tutorial" );

		m_UiObject.SetActive( true );

		// ボタンコンテナ作成.
		m_BtnContainer = new appUIButtonContainer();
		// The order matters: the container must exist before SetupButton, and RefreshButtons needs
		// both the buttons and the index that SetupUI checks. The root is then hidden until the
		// open tween starts.
		m_BtnContainer.Initialize( GetId(), m_UiObject );

		// アニメ制御クラス.
		m_OpenClose = new appUiOpenCloseController();
		m_OpenClose.Initialize( m_BtnContainer.RootObject );

		// ボタンのセットアップ.
		SetupButton();

		// UIのセットアップ.
		SetupUI();

		// ボタンのリフレッシュ.
		RefreshButtons();

		m_BtnContainer.RootObject.SetActive( false );
	}

	// 開く開始.
	protected override void StateOpen_Begin( sysStateMachine state )
	{
		// Shows the root and starts the open tween; StateOpen_Main moves to "main" once it reports
		// opened.
		m_BtnContainer.RootObject.SetActive( true );

		m_OpenClose.Open();
	}

	// 開く中.
	protected override void StateOpen_Main( sysStateMachine state )
	{
		// 開くのが終了したら.
		if( m_OpenClose.IsOpened ) {
			state.RequestState( "main" );
		}
	}

	// 開く終了.
	protected override void StateOpen_End( sysStateMachine state )
	{
		base.StateOpen_End( state );
	}

	// 閉じる開始.
	protected override void StateClose_Begin( sysStateMachine state )
	{
		m_OpenClose.Close();
	}

	// 閉じる中.
	protected override void StateClose_Main( sysStateMachine state )
	{
		// 閉じるのが終了したら.
		if( m_OpenClose.IsClosed ) {
			// Waits for the close tween; StateClose_End then marks the close as finished and hides
			// the UI object.
			state.RequestState( "idle" );
		}
	}

	// 閉じる終了.
	protected override void StateClose_End( sysStateMachine state )
	{
		// 閉じるアニメ終了している.
		m_CloseEnd = true;

		// 自身のObjectを非表示にする.
		m_UiObject.SetActive( false );
	}

	// メイン開始.
	protected override void StateMain_Begin( sysStateMachine state )
	{
		base.StateMain_Begin( state );
	}

	// メイン中.
	protected override void StateMain_Main( sysStateMachine state )
	{
	}

	// メイン終了.
	protected override void StateMain_End( sysStateMachine state )
	{
		base.StateMain_End( state );
	}


	//----------------------------------------------------------------
	//	ページ送り開始.
	//----------------------------------------------------------------
	protected void StateChangeStart_Begin( sysStateMachine state )
	{
		// Plays tween group 10; the change state runs only after it reports opened.
		m_OpenClose.Open( TWEEN_GROUP_PAGE_CHANGE_START );
	}

	protected void StateChangeStart_Main( sysStateMachine state )
	{
		// 開くのが終了したら.
		if( m_OpenClose.IsOpened ) {
			state.RequestState( "change" );
		}
	}

	protected void StateChangeStart_End( sysStateMachine state )
	{
	}


	/// <summary>
	/// The index is swapped and the page and buttons refreshed between the two page-change tweens.
	/// </summary>
	protected void StateChange_Begin( sysStateMachine state )
	{
		// テキストを更新.
		m_CurrentIndex = m_NextIndex;

		UpdateInternalUI();
		RefreshButtons();
	}
	
	protected void StateChange_Main( sysStateMachine state )
	{
		// Lasts one update and goes straight on to the ending tween.
		state.RequestState( "changeend" );
	}
	
	protected void StateChange_End( sysStateMachine state )
	{
	}
	
	//----------------------------------------------------------------
	//	ページ送り終了.
	//----------------------------------------------------------------
	protected void StateChangeEnd_Begin( sysStateMachine state )
	{
		// Plays tween group 11, then returns to "main", where Next and Prev accept taps again.
		m_OpenClose.Open( TWEEN_GROUP_PAGE_CHANGE_END );
	}

	protected void StateChangeEnd_Main( sysStateMachine state )
	{
		// 開くのが終了したら.
		if( m_OpenClose.IsOpened ) {
			state.RequestState( "main" );
		}
	}

	protected void StateChangeEnd_End( sysStateMachine state )
	{
	}
}
