/*
 * Runs the home screen as a state machine: it loads the deck characters and the home UI prefab,
 * opens the screen, and then each frame updates the banner, turns flicks into rotation between
 * deck members and turns a still long press into deck organization. Loading goes through "load" in
 * two phases, characters then UI assets. StateLoad_End then builds the button container, the
 * open/close controllers, the button bindings and the labels, in that order. A deck change sets
 * m_IsCharaLoadRequested, which makes the next open detour through "charaload" to rebuild the
 * characters before "open" runs again. From "main" the view may divert to the "invite" or
 * "download" windows, and each returns to "main" once its pushed view is gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// ホーム画面.
/// </summary>
public class appHomeMainView : sysViewBase
{
	//==========================================================================
	// 定数.
	//==========================================================================
	public enum TouchEvent
	{
		/// <summary>
		/// These values are registered with touchEvent in SetupUITouchEvent and bound to named
		/// buttons in SetupButton. UNIT_CHANGE_LEFT, UNIT_CHANGE_RIGHT and DECK_SELECT are also
		/// sent from StateMain_Main.
		/// </summary>
		QUEST = 0,
		INFO,
		MAIL,
		MISSION,
		MULTI_JOIN,
		UNIT_CHANGE_LEFT,
		UNIT_CHANGE_RIGHT,
		UNIT_STATUS,
		DECK_SELECT,
		BANNER,
		MAX,
		NONE,
	}

	//	Tween.
	const int			TWEEN_BACK_IN = 10;
	/// <summary>
	/// These are group ids for the m_BackOpenClose tweens. The values 10 and 20 are also reused as
	/// step numbers in state.proc during loading.
	/// </summary>
	const int			TWEEN_BACK_OUT = 11;
	/// <summary>
	/// These groups are played on m_OpenClose's tween list when the character status panel is shown
	/// or hidden.
	/// </summary>
	const int			TWEEN_STATUS_IN = 20;
	const int			TWEEN_STATUS_OUT = 21;

	//	被る挙動の回避.
	const float			HOLD_SRESHOLD = 0.5f;

	//==========================================================================
	// 変数.
	//==========================================================================
	/// <summary>ホーム画面の表示フェーズ.</summary>
	protected enum Phase
	{
		NONE = 0,	/// <summary>なし.</summary>
		/// <summary>
		/// In LOAD_CHARA, StateLoad_Chara runs every frame. LOAD_UI follows once that method
		/// returns false.
		/// </summary>
		LOAD_CHARA,	/// <summary>キャラの読み込み.</summary>
		LOAD_UI,	/// <summary>UIの読み込み.</summary>
	}

	/// <summary>ホーム画面の表示フェーズ.</summary>
	protected Phase						m_Phase = Phase.NONE;
	
	/// <summary>
	/// Created in SetupUI from the "Unit_Status" child. Setup fills it with the member id found at
	/// the current rotation index.
	/// </summary>
	appUiHomeCharaInfo					m_CharaInfo = null;
	/// <summary>
	/// The flick component is added at runtime to the "flickCollider" object. StateMain_Main reads
	/// its flags and then clears them.
	/// </summary>
	appUIFlickPanelHome					m_Flick = null;
	appUIButtonContainer				m_BtnContainer = null;
	/// <summary>
	/// m_OpenClose drives the whole UI root and m_BackOpenClose drives the "BG" child. Both stay
	/// null until StateLoad_End.
	/// </summary>
	appUiOpenCloseController			m_OpenClose;
	appUiOpenCloseController			m_BackOpenClose;

	appUIBadge							m_MailBadge = null;
	appUIBadge							m_MissionBadge = null;

	/// <summary>
	/// Holds the deck currently shown; null means no members are shown. The refresh methods replace
	/// it, and the handlers index it by rotateId.
	/// </summary>
	appPlayerPrefs.UserDeckParam		m_CurrentDesc = null;

	/// <summary>
	/// Created in Initialize, so it exists before SetupUI assigns its root object and before
	/// StateLoad_End calls Setup.
	/// </summary>
	appBannerController					m_BannerCtrl = null;

	/// <summary>
	/// Filled by SetupBonusQuest. These stay null if no "information" child is found, so every
	/// write to them is guarded.
	/// </summary>
	UILabel								m_NewsTitle = null;
	UILabel								m_NewsMessage = null;
	UILabel								m_NewsTime = null;

	//	TUTORIAL.
	GameObject							m_TutorialObject = null; 

	//	被りの判定.
	int									m_HoldFingerId = -1;
	/// <summary>
	/// Pairs with m_HoldFingerId, where -1 means no finger is tracked. The time grows while that
	/// finger stays still over only the flick collider, and both values reset when the hold breaks
	/// or fires.
	/// </summary>
	float								m_HoldElapsedTime = 0.0f;
	
	bool								m_DebugGyro = false;

	/// <summary>
	/// Set by the deck refresh methods and cleared in StateCharaLoad_End. While it is set,
	/// StateOpen_Begin diverts to "charaload".
	/// </summary>
	bool								m_IsCharaLoadRequested = false;
	/// <summary>
	/// Starts true, so the first move onto an empty slot plays the out tween. Checking it keeps the
	/// IN and OUT tweens from replaying when visibility does not change.
	/// </summary>
	bool								m_IsStatusOpen = true;

	//==========================================================================
	// Function.
	//==========================================================================
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="id"></param>
	public appHomeMainView( string id ) : base( id )
	{
		// The params instance lives as long as this view; Release frees it before anything else.
		appHomeParams.Create( this );
	}

	/// <summary>
	/// 背景装飾表示中かどうか.
	/// </summary>
	public bool isBackOpened{
		get{
			// Before StateLoad_End creates the controller, both isBackOpened and isBackClosed
			// report true.
			return m_BackOpenClose != null ? m_BackOpenClose.IsOpened : true;
		}
	}
	/// <summary>
	/// 背景装飾非表示中かどうか.
	/// </summary>
	public bool isBackClosed{
		get{
			return m_BackOpenClose != null ? m_BackOpenClose.IsClosed : true;
		}
	}
		
	//	編成変更されているかチェック.
	public void RefreshCurrentDeckCharaLoad()
	{
		// Uses the player's current deck.
		RefreshCurrentDeckCharaLoad( appPlayerPrefs.CurrentDeck );
	}
	public void RefreshCurrentDeckCharaLoad( appPlayerPrefs.UserDeckParam playerDesc )
	{
		// A missing or empty deck clears the shown deck but still requests a reload. Charaload
		// then runs with no deck and hides the status panel.
		if( playerDesc == null || playerDesc.GetValidMemberCount() == 0 ){
			m_CurrentDesc = null;
			
			m_IsCharaLoadRequested = true;
			
			return;
		}

		// If a deck with valid members is already shown and the member count differs, the method
		// returns and leaves both the deck and the request flag unchanged. With no shown deck, or
		// the same count, the new deck is adopted below.
		if( m_CurrentDesc != null && m_CurrentDesc.GetValidMemberCount() > 0 ){
			if( m_CurrentDesc.count != playerDesc.count ){
				for( int i=0; i<m_CurrentDesc.count; i++ ){
					if( m_CurrentDesc[i].id != playerDesc[i].id ){
						break;
					}
				}
				return;
			}
		}

		m_CurrentDesc = playerDesc;

		//	移動したままだともとに戻らないので
		appHomeCharaManager.instance.PositionReset();

		// 左のキャラを表示する
		if(m_CurrentDesc != null && m_CurrentDesc.count > 0){
			// The status panel shows member 0 right away, before the characters are rebuilt.
			m_CharaInfo.Setup(m_CurrentDesc[0].id);
		}
		
		// The rebuild itself happens the next time the view opens, through StateOpen_Begin.
		m_IsCharaLoadRequested = true;
	}

	//	編成変更されているかチェック.
	public void RefreshCurrentDeckCharaLoadForce( appPlayerPrefs.UserDeckParam playerDesc )
	{
		// Handles an empty deck the same way as RefreshCurrentDeckCharaLoad. A non-empty deck is
		// adopted without the count comparison, the position reset or the status panel setup.
		if( playerDesc == null || playerDesc.GetValidMemberCount() == 0 ){
			m_CurrentDesc = null;

			m_IsCharaLoadRequested = true;
			
			return;
		}

		m_CurrentDesc = playerDesc;

		m_IsCharaLoadRequested = true;
	}

	/// <summary>
	/// ホーム画面ビューの取得.
	/// </summary>
	/// <returns></returns>
	public static appHomeMainView GetHomeMainView()
	{
		// Looks up the "homeMain" layer in the current scene. Returns null when there is no scene,
		// no such layer or no view of this type on it.
		sysScene scene = sysSceneManager.instance.current;
		if( scene != null ){
			sysViewLayer layer = scene.viewController.GetLayer( "homeMain" );
			if( layer != null ){
				return layer.GetView<appHomeMainView>();
			}
		}
		return null;
	}

	/// <summary>
	/// Viewの初期化処理.
	/// </summary>
	/// <param name="controller"></param>
	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );

		// Created here so that SetupUI and StateLoad_End can use it later.
		m_BannerCtrl = new appBannerController();
		m_BannerCtrl.Initialize( TWEEN_STATUS_IN );

		//	状態追加.
		m_State.AddState( "charaload",
						StateCharaLoad_Begin,
						StateCharaLoad_Main,
						StateCharaLoad_End );

		// "invite" has no end handler. The end handler of "download" records that the window was
		// shown.
		m_State.AddState( "invite", StateInvite_Begin, StateInvite_Main, null );

		m_State.AddState( "download", StateDownload_Begin, StateDownload_Main, StateDownload_End );

		// Handlers are registered here at initialization; buttons are bound to them later in
		// SetupButton, once the prefab is loaded.
		SetupUITouchEvent();
	}

	/// <summary>
	/// 開放処理.
	/// </summary>
	public override void Release()
	{
		//	これは先に.
		appHomeParams.Release();

		// The banner is released before base.Release. The atlases loaded in StateLoad_Begin are
		// unloaded after it.
		if( m_BannerCtrl != null ){
			m_BannerCtrl.Release();
			m_BannerCtrl = null;
		}
		
		base.Release();
		
		//	キャラアイコンのアトラス解放.
		appUIAtlasContainer.instance.Unload( "atlas_charactericondivision" );

		//	2018/12/28 アップデート関連のアトラスがメモリに残ったままになっている。アトラスを分割しているのでUnloadされそうにないので強制解放.
		appUIAtlasContainer.instance.Unload( "atlas_item" );
	}

	/// <summary>
	/// Updateの前に呼ばれるイベントハンドラ.
	/// </summary>
	public override void UpdateEvent()
	{
		base.UpdateEvent();
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	public override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// 後更新処理.
	/// </summary>
	public override void UpdateBackground()
	{
		base.UpdateBackground();
	}

	/// <summary>
	/// フェーズの変更.
	/// </summary>
	/// <param name="phase"></param>
	protected void SetPhase( Phase phase )
	{
		// Resetting proc makes each phase start at step 0. StateLoad_Chara leaves proc at 10, so
		// without this LOAD_UI would begin partway through its sequence.
		m_Phase = phase;

		m_State.time = 0.0f;
		m_State.proc = 0;
	}

	/// <summary>
	/// フェーズの取得.
	/// </summary>
	/// <returns></returns>
	protected Phase GetPhase()
	{
		return m_Phase;
	}

	/// <summary>
	/// 背景装飾表示切替
	/// </summary>
	/// <param name="active"></param>
	public void SetBackgroundActive(bool active)
	{
		// Does nothing until StateLoad_End has created the controller.
		if( m_BackOpenClose == null ){
			return;
		}
		if( active ){
			// Starts a tween only when the matching IsOpen or IsClose flag is false, so repeated
			// calls do not restart the animation.
			if( !m_BackOpenClose.IsOpen ){
				m_BackOpenClose.Open( TWEEN_BACK_IN );
			}
		} else {
			if( !m_BackOpenClose.IsClose ){
				m_BackOpenClose.Close( TWEEN_BACK_OUT );
			}
		}
	}

	//	ボーナスクエストの表示.
	void SetupBonusQuest()
	{
		// Gathers open event data for KAME_FORECAST and RARE_KAME_FORECAST stages that have not
		// ended and start within 36 hours. It shows the earliest-starting entry's stage name and
		// period, or a "none" message when nothing matches.
		long nowTime = appNetworkElement.GetCurrentTime();

		//	クエストに表示するものがあるか調べて上げる.
		List<appEventParam.Data> lsBonusDatas = new List<appEventParam.Data>();
		var eventDatas = appEventParam.eventDatas;
		if( eventDatas != null ){
			foreach( var e in eventDatas ){
				appEventParam.EventInfo eventInfo = e.Value;

				if( eventInfo == null ){
					continue;
				}

				//	ボーナスクエストか関所予報会ではない.
				appStageParam.Data preStageData = appStageParam.GetData( (int)e.Key );
				// The event key is used as a stage id. Events with no stage data are skipped.
				if( preStageData == null ){
					continue;
				}
				// The continue in the default branch applies to the foreach loop, so only the two
				// forecast types go on to the filter.
				switch( preStageData.GetType() ){
				case appCommonParam.StageType.KAME_FORECAST :
				case appCommonParam.StageType.RARE_KAME_FORECAST :
					break;
				default :
					continue;
				}

				Predicate<appEventParam.Data> pred = ( appEventParam.Data o ) => 
				{
					if( !o.isTypeOpen ){
						return false;
					}
					//	過去のものは除外.
					if( nowTime >= o.GetEndAt() ){
						return false;
					}
               
					//	36時間以内の値を取得する.
					long remain      = o.GetStartAt() - nowTime;
					// This is 129600, or 36 hours in seconds, compared against start minus now. An
					// event starting in 40 hours has remain 144000 and is excluded. One that has
					// already started has a negative remain and passes as long as it has not
					// ended.
					long limitRemain = 36 * 60 * 60;
               
					if( remain > limitRemain ){
						return false;
					}
               
					return true;
				};

				// Every matching entry of the event is added, so one event can contribute several
				// entries.
				List<appEventParam.Data> lsFind = eventInfo.datas.FindAll( pred );
				if( lsFind == null || lsFind.Count <= 0 ){
					continue;
				}

				lsBonusDatas.AddRange( lsFind.ToArray() );
			}
		}
	
		//	対象がない時のテキスト.
		if( lsBonusDatas == null || lsBonusDatas.Count <= 0 ){
			if( m_NewsTitle != null ){
				m_NewsTitle.text = appMessageParam.GetString
				(
					appMessageParam.Category.UI,
					"HomeTop",
					"BonusQuestForecast",
					"title"
				);
			}
			if( m_NewsMessage != null ){
				m_NewsMessage.text = appMessageParam.GetString
				(
					appMessageParam.Category.UI,
					"HomeTop",
					"BonusQuestForecast",
					"forecastNone"
				);
			}
			if( m_NewsTime != null ){
				m_NewsTime.text = string.Empty;
			}
			return;
		}

		//	ソートして最近のものにしたい.
		lsBonusDatas.Sort
		( 
			( appEventParam.Data a, appEventParam.Data b ) =>
			{
				// Null entries sort last because they are given Int64.MaxValue, so index 0 is the
				// entry with the earliest start.
				long na = a != null ? a.GetStartAt() : Int64.MaxValue;
				long nb = b != null ? b.GetStartAt() : Int64.MaxValue;
				return na.CompareTo(nb);
			}
		);

		//	対象表示.
		appEventParam.Data findData = lsBonusDatas[0];

		// If the stage lookup fails, the message and time stay empty while the title is still set.
		appStageParam.Data stageData = findData != null ? appStageParam.GetData( (int)findData.GetStageId() ) : null;

		string title = string.Empty;
		string msg   = string.Empty;
		if( stageData != null ){
			title += stageData.GetName();
		
			if( findData != null ){

				string start = appUIUtil.ConvDateStringTime( findData.GetStartAt() );
				string end   = appUIUtil.ConvDateStringTime( findData.GetEndAt() );

				// The period is shown as the start time, a wave dash, then the end time.
				msg = start + "～" + end;
			}
		}

		if( m_NewsTitle != null ){
			m_NewsTitle.text = appMessageParam.GetString
			(
				appMessageParam.Category.UI,
				"HomeTop",
				"BonusQuestForecast",
				"title"
			);
		}
		if( m_NewsMessage != null ){
			m_NewsMessage.text = title;
		}
		if( m_NewsTime != null ){
			m_NewsTime.text = msg;
		}
	}

	/// <summary>
	/// タッチイベントの初期化.
	/// </summary>
	private void SetupUITouchEvent()
	{
		touchEvent.Initialize( TWEEN_BACK_IN ); //	アトラスアニメと被るのでずらす.
		touchEvent.SetProcess( 0, TouchEvent.QUEST, OnTouchQuest );
		touchEvent.SetProcess( 0, TouchEvent.INFO, OnTouchInfo );
		touchEvent.SetProcess( 0, TouchEvent.MAIL, OnTouchMail );
		touchEvent.SetProcess( 0, TouchEvent.MISSION, OnTouchMission );
		touchEvent.SetProcess( 0, TouchEvent.MULTI_JOIN, OnMultiJoin );
		touchEvent.SetProcess( 0, TouchEvent.BANNER, OnTouchBanner );

		touchEvent.SetProcess( 0, TouchEvent.UNIT_CHANGE_LEFT, OnTouchUnitChangeLeft );
		touchEvent.SetProcess( 0, TouchEvent.UNIT_CHANGE_RIGHT, OnTouchUnitChangeRight );
		touchEvent.SetProcess( 0, TouchEvent.UNIT_STATUS, OnUnitStatus );
		touchEvent.SetProcess( 0, TouchEvent.DECK_SELECT, OnDeckSelect );
	}

	/// <summary>
	/// クエストへ(タッチイベント).
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnTouchQuest(sysEventController.Message msg)
	{
		ChangeToQuest();

		//	SE.
		appSoundManager.instance.PlaySE( "btnNext", 1.0f );

		return false;
	}

	public void ChangeToQuest()
	{
		// Sets the quest flag on the home params before this view is closed and the quest top view
		// is pushed. The method is public so it can also be called without a touch.
		appHomeParams.Instance.IsQuest = true;
		viewController.ClosePush( "questTop", new appHomeQuestTop( "questTop" ) );
	}

	/// <summary>
	/// インフォメーションへ(タッチイベント).
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnTouchInfo(sysEventController.Message msg)
	{
		// The info and mail handlers close the common menu toggle first; the quest and mission
		// handlers do not.
		CloseToggle();

		// The info view is given the id of the current layer.
		viewController.ClosePush( "info", new appInfomationView( "info", viewController.GetCurrentLayer().GetId() ) );

		//	SE.
		appSoundManager.instance.PlaySE( "btnNext", 1.0f );

		return false;
	}

	/// <summary>
	/// メールへ(タッチイベント).
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnTouchMail(sysEventController.Message msg)
	{
		CloseToggle();

		viewController.ClosePush( "mail", new appHomeMailView( "mail" ) );

		//	SE.
		appSoundManager.instance.PlaySE( "btnNext", 1.0f );

		return false;
	}

	/// <summary>
	/// ミッションへ(タッチイベント).
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnTouchMission(sysEventController.Message msg)
	{
		viewController.ClosePush( "mission", new appHomeMissionView( "mission" ) );

		//	SE.
		appSoundManager.instance.PlaySE( "btnNext", 1.0f );

		return false;
	}

	/// <summary>
	/// マルチへ(タッチイベント).
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnMultiJoin(sysEventController.Message msg)
	{
		// Multi join opens deck select in MISSION mode. Before that it sets "multi" to true and
		// "multi_rec" to false in the common value list, and clears IsDeckInHistory.
		appHomeParams.Instance.IsQuest = true;
		appHomeParams.Instance.IsDeckInHistory = false;
		appCommon.instance.valueList.SetField( "multi", true );
		appCommon.instance.valueList.SetField( "multi_rec", false );
	
		viewController.ClosePush( "deckSelect", new appHomeDeckSelectView( "deckSelect", appHomeDeckSelectView.ViewMode.MISSION ) );

		//	SE.
		appSoundManager.instance.PlaySE( "btnNext", 1.0f );

		return false;
	}

	/// <summary>
	/// キャラクターを回転(タッチイベント).
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnTouchUnitChangeRight(sysEventController.Message msg)
	{
		// With no deck shown, rotation is ignored entirely.
		if( m_CurrentDesc == null ){
			return false;
		}

		// The manager rotates and reports the new rotateId. That index can fall outside the deck
		// or land on an empty slot, and in either case the status panel is hidden.
		appHomeCharaManager.instance.RotateRight();
		int id = appHomeCharaManager.instance.rotateId;

		if( m_CurrentDesc != null && id >= 0 && id < m_CurrentDesc.count && m_CurrentDesc[id] != null )
		{
			// Example: with the panel hidden, rotating onto a filled slot plays STATUS_IN once.
			// Rotating again onto another filled slot only refreshes the panel's contents.
			if( !m_IsStatusOpen ){
				NGUITweenList.Group group = m_OpenClose.TweenList.GetGroup( TWEEN_STATUS_IN );
				if( group != null ){
					group.Play( forward: true );
				}
			}
			m_CharaInfo.Setup( m_CurrentDesc[id].id );
			m_IsStatusOpen = true;
		} else {
			if( m_IsStatusOpen ){
				NGUITweenList.Group group = m_OpenClose.TweenList.GetGroup( TWEEN_STATUS_OUT );
				if( group != null ){
					group.Play( forward: true );
				}
			}
			m_IsStatusOpen = false;
		}		

		return false;
	}

	/// <summary>
	/// キャラクターを回転(タッチイベント).
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnTouchUnitChangeLeft(sysEventController.Message msg)
	{
		if( m_CurrentDesc == null ){
			return false;
		}

		// Same as the right handler, but calls RotateLeft.
		appHomeCharaManager.instance.RotateLeft();
		int id = appHomeCharaManager.instance.rotateId;

		if( m_CurrentDesc != null && id >= 0 && id < m_CurrentDesc.count && m_CurrentDesc[id] != null )
		{
			if( !m_IsStatusOpen ){
				NGUITweenList.Group group = m_OpenClose.TweenList.GetGroup( TWEEN_STATUS_IN );
				if( group != null ){
					group.Play( forward: true );
				}
			}
			m_CharaInfo.Setup(m_CurrentDesc[id].id);
			m_IsStatusOpen = true;
		} else {
			if( m_IsStatusOpen ){
				NGUITweenList.Group group = m_OpenClose.TweenList.GetGroup( TWEEN_STATUS_OUT );
				if( group != null ){
					group.Play( forward: true );
				}
			}
			m_IsStatusOpen = false;
		}
		return false;
	}

	/// <summary>
	/// バナー(タッチイベント).
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnTouchBanner(sysEventController.Message msg)
	{
		if( m_BannerCtrl != null ){
			// The touch is passed to the banner controller through IsPushed, and the result is
			// ignored.
			m_BannerCtrl.IsPushed();
		}
		return false;
	}

	/// <summary>
	/// ステータスを見る(タッチイベント).
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnUnitStatus(sysEventController.Message msg)
	{
		// Uses the same index check as the rotation handlers. A valid member pushes the unit
		// status view in DATA mode with Push, not ClosePush; anything else plays the back sound.
		int id = appHomeCharaManager.instance.rotateId;
		if( m_CurrentDesc != null && id >= 0 && id < m_CurrentDesc.count && m_CurrentDesc[id] != null )
		{
			appHomeUnitStatusView view = new appHomeUnitStatusView( "unitStatus",
																	m_CurrentDesc[id].id,
																	appHomeUnitStatusView.ViewMode.DATA );
			viewController.Push( view.GetId(), view );
		}
		else {
			appSoundManager.instance.PlaySE( "btnBack" );
		}

		// Clears any pending flick, so StateMain_Main does not rotate from the same gesture.
		if( m_Flick != null ){
			m_Flick.Clear();
		}

		return false;
	}

	/// <summary>
	/// 編成へ(タッチイベント).
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnDeckSelect(sysEventController.Message msg)
	{
		// Besides any touch, StateMain_Main sends this event after a long still press.
		viewController.ClosePush( "deckSelect", new appHomeDeckSelectView( "deckSelect", appHomeDeckSelectView.ViewMode.ORGANIZE ) );

		return false;
	}

	private void SetupButton()
	{
		// The container is created in StateLoad_End; before that the method returns without
		// binding anything.
		if( m_BtnContainer == null ){
			return;
		}
		
		//	詳しいボタン構造を知っている段階.

		//	クエスト.
		m_BtnContainer.BindButtonToEvent( "btn_quest", TouchEvent.QUEST );

		//	インフォメーション.
		m_BtnContainer.BindButtonToEvent( "btn_info", TouchEvent.INFO );

		//	メール.
		m_BtnContainer.BindButtonToEvent( "btn_mail", TouchEvent.MAIL );

		//	ミッション
		m_BtnContainer.BindButtonToEvent( "btn_mission", TouchEvent.MISSION );

		//	マルチ.
		m_BtnContainer.BindButtonToEvent( "btn_multi", TouchEvent.MULTI_JOIN );

		//	バナー.
		m_BtnContainer.BindCollider2DToEvent( "BannerPanel", TouchEvent.BANNER, "btnNext", 1.0f );
		
		// The "Unit_Status" area is bound as a hold button. The returned extension also gets this
		// view's id and UNIT_STATUS, so the hold event is sent back to this view.
		NGUIButtonHoldExtention holdCollider = m_BtnContainer.BindHoldButtonToEvent( "Unit_Status", TouchEvent.UNIT_STATUS );
		if( holdCollider != null ){
			holdCollider.SetHoldEvent( GetId(), TouchEvent.UNIT_STATUS );
		}
	}

	/// <summary>
	/// Called from StateLoad_End after SetupButton and relies on m_BtnContainer being set. It finds
	/// child objects by name under the container root, and any that are missing leave their field
	/// null.
	/// </summary>
	private void SetupUI()
	{
		//	ステータス.
		GameObject statusObj = NGUIUtil.FindChildAll( m_BtnContainer.RootObject, "Unit_Status" );
		if( statusObj != null ){
			m_CharaInfo = new appUiHomeCharaInfo( statusObj );
		}

		//	フリック認識.
		GameObject flickObj = NGUIUtil.FindChildAll( m_BtnContainer.RootObject, "flickCollider" );
		if( flickObj != null ){
			// The component is added at runtime and initialized before StateMain_Main first reads
			// it.
			m_Flick = flickObj.AddComponent<appUIFlickPanelHome>();
			m_Flick.Initialize();
		}

		//	背景装飾.
		SetBackgroundActive( false );

		//	バッジ.
		m_MailBadge = new appUIBadge( NGUIUtil.FindChildAll( m_BtnContainer.RootObject, "BadgeMail", true ) );

		m_MissionBadge = new appUIBadge( NGUIUtil.FindChildAll( m_BtnContainer.RootObject, "BadgeMission", true ) );

		// Badges are computed here and again each time OnActiveEnable runs.
		RefreshBadges();
		
		//	バナー.
		GameObject bannerObj = NGUIUtil.FindChildAll( m_BtnContainer.RootObject, "Banner" );
		if( bannerObj != null ){
			// The root is assigned here, before StateLoad_End calls m_BannerCtrl.Setup.
			m_BannerCtrl.SetRootObject( bannerObj );
			m_BannerCtrl.SetSingleBanner( true );
		}

		//	情報.
		GameObject infomationObject = NGUIUtil.FindChildAll( m_BtnContainer.RootObject, "information", true );
		if( infomationObject != null ){
			m_NewsTitle = NGUIUtil.FindChildComponentAll<UILabel>( infomationObject, "infoTitleLabel" );
			m_NewsMessage = NGUIUtil.FindChildComponentAll<UILabel>( infomationObject, "infoDetailLabel" );
			m_NewsTime = NGUIUtil.FindChildComponentAll<UILabel>( infomationObject, "infoDetailLabel_Time" );
		}

		SetupBonusQuest();

		//	チュートリアル.
		sysAssetLoader.RequestInfo uiTut = m_Requests.Get("tutorial");
		if( uiTut != null ){
			// The tutorial prefab is instantiated under Anchor2D and kept inactive. StartTutorial
			// passes this instance to the tutorial view.
			m_TutorialObject = UnityEngine.Object.Instantiate( uiTut.unityObject ) as GameObject;
			if( m_TutorialObject != null ){
				NGUIUtil.ChangeParentNGUI( m_TutorialObject.transform, appUIRootContainer.Anchor2D );
				m_TutorialObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// メニューの閉じる.
	/// </summary>
	private void CloseToggle()
	{
		// Closes the toggle of the common menu view on the current layer, if there is one.
		sysViewLayer layer = viewController.GetCurrentLayer();
		appCommonMenuView menu = layer.GetView<appCommonMenuView>();
		if( menu != null )
		{
			menu.CloseToggle();
		}
	}

	/// <summary>
	/// バッジの制御
	/// </summary>
	private void RefreshBadges()
	{
		//	未開封のメールの数.
		if( m_MailBadge != null ){
			// Only mails whose status is SENT are counted for the badge.
			appNetworkElement.DataMail[] mailData = appPlayerPrefs.mailDatas;
			
			if( mailData == null || mailData.Length <= 0 ){
				m_MailBadge.Deactivate();
			} else {
				appNetworkElement.DataMail[] im = Array.FindAll
				(
					mailData,
					( appNetworkElement.DataMail m ) =>
					{
						return m.status == appNetworkElement.DataMail.Status.SENT;
					}
				
				);
				if( im != null && im.Length > 0 ){
					// The list is non-empty here, so the count is at least 1. 150 such mails would
					// show 99.
					int num = Mathf.Clamp( im.Length, 0, 99 );
					
					m_MailBadge.Activate();
					m_MailBadge.SetNum( num );
				} else {
					m_MailBadge.Deactivate();
				}
			}
		}

		if( m_MissionBadge != null ){
			// Only mission-type entries are counted, following the rules below.
			int num = 0;

			List<appNetworkElement.DataAchievement> lsAchieve = new List<appNetworkElement.DataAchievement>();

			if( appPlayerPrefs.achievement != null ){
				lsAchieve.AddRange( appPlayerPrefs.achievement );
			}
			
			Dictionary<int, appAchievementParam.Data> achieveParams = appAchievementParam.GetDatas();

			if( achieveParams != null ){
				foreach( var achieveParam in achieveParams ){
					
					long achieveParamUniq = achieveParam.Key;
					appAchievementParam.Data achievementData = achieveParam.Value;

					//	ミッション型以外は対象外.
					if( !achievementData.isMission ){
						continue;
					}
					
					//	親がある場合は親が達成していないと自身を達成とは出来ない.
					if( appNetworkUtil.IsValidServerId( achievementData.parentId ) ){
		
						// For a mission with a valid parent id, the parent's record in the
						// player's list must have a valid achievement_id, or the mission is not
						// counted.
						appNetworkElement.DataAchievement parentAchive = lsAchieve.Find( (appNetworkElement.DataAchievement o) => { return o.achievement_id == achievementData.parentId; } );
						if( !appNetworkUtil.IsValidServerId( parentAchive.achievement_id ) ){
							continue;
						}
						
					}

					//	達成状態にあるかどうか.
					appNetworkElement.DataAchievement achieveValue = lsAchieve.Find( (appNetworkElement.DataAchievement o) => { return o.achievement_id == achievementData.id; } );
					// When the mission has its own record, it counts only if the state is
					// NOT_ACHIEVED, and the loop moves on either way.
					if( appNetworkUtil.IsValidServerId( achieveValue.achievement_id ) ){
						if( achieveValue.state == appNetworkElement.DataAchievement.Status.NOT_ACHIEVED ){
							num++;
						}
						continue;
					} 
					
					//	未だ選択したことがない.
					if( !appPlayerPrefs.IsMissionReadInNotAchieved( achieveParamUniq ) ){
						//	開示日が来ていないものは+1しない.
						if( !appHomeMissionView.IsDispByDisclosure( achievementData, achieveValue ) ){
							// When there is no record, the mission counts only if it is not marked
							// as read and IsDispByDisclosure allows it.
							continue;
						}
						num ++;
					}
				}
			}

			// For example, 3 shows the badge with 3, and 0 hides it.
			if( num <= 0 ){
				m_MissionBadge.Deactivate();
			} else {
				num = Mathf.Clamp( num, 0, 99 );
				
				m_MissionBadge.Activate();
				m_MissionBadge.SetNum( num );
			}
		} 
	}

	/// <summary>
	/// UIの開く.
	/// </summary>
	public void OpenUI()
	{
		// OpenUI and CloseUI also open or close the "commonInfo" menu on the "homeMain" layer.
		if( this.m_OpenClose != null ){
			this.m_OpenClose.Open();
		}

		sysViewLayer layer = viewController.GetLayer( "homeMain" );
		if( layer != null ){
			appCommonMenuView menu = layer.GetView( "commonInfo" ) as appCommonMenuView;
			if( menu != null ){
				menu.OpenUI();
			}
		}
	}

	/// <summary>
	/// UIの閉じる.
	/// </summary>
	public void CloseUI()
	{
		if( this.m_OpenClose != null ){
			this.m_OpenClose.Close();
		}

		sysViewLayer layer = viewController.GetLayer( "homeMain" );
		if( layer != null ){
			appCommonMenuView menu = layer.GetView( "commonInfo" ) as appCommonMenuView;
			if( menu != null ){
				menu.CloseUI();
			}
		}
	}

	//	チュートリアルの開始.
	public void StartTutorial( long gimmickId )
	{
		// Pushes only when the current layer has no tutorial view, so repeated calls do not stack
		// tutorials.
		appGameTutorialView view = viewController.GetCurrentLayer().GetView<appGameTutorialView>();
		if( view == null ){
			viewController.Push( "tutorial", new appGameTutorialView( "tutorial", m_TutorialObject, gimmickId ) );
		}
	}	

	//	複数ギミックのチュートリアルを起動.
	public void StartTutorial( appGameTutorialView.TutorialUISet[] uiSetArray )
	{
		appGameTutorialView view = viewController.GetCurrentLayer().GetView<appGameTutorialView>();
		if( view == null ){
			viewController.Push( "tutorial", new appGameTutorialView( "tutorial", m_TutorialObject, uiSetArray ) );
		}
	}	

	//	チュートリアルの終了.
	public void EndTutorial()
	{
		// Pops the view controller only when a tutorial view exists on the current layer.
		appGameTutorialView view = viewController.GetCurrentLayer().GetView<appGameTutorialView>();
		if( view != null ){
			viewController.Pop();
		}
	}	

	//	チュートリアルが終了しているかどうか.
	public bool IsEndTutorial()
	{
		// Returns true whenever the current layer has no tutorial view, including when no tutorial
		// was ever started.
		appGameTutorialView view = viewController.GetCurrentLayer().GetView<appGameTutorialView>();
		if( view == null ){
			return true;
		}
		return false;
	}
	
	//====================================================
	//	State.
	//====================================================
	/// <summary>
	/// StateMachine: 状態変更時のコールバック. "change"
	/// </summary>
	/// <param name="state"></param>
	protected override void StateChange( sysStateMachine state )
	{
	}

	/// <summary>
	/// StateMachine: Load, 読み込みを開始する. "load::begin"
	/// </summary>
	/// <param name="state"></param>
	protected override void StateLoad_Begin( sysStateMachine state )
	{
		//	フェーズをキャラ読み込みへ.
		SetPhase( Phase.LOAD_CHARA );

		//	キャラアイコンのアトラス.
		appUIAtlasContainer.instance.AtlasLoad( "atlas_charactericondivision", true );

		// Both atlases are unloaded in Release.
		appUIAtlasContainer.instance.AtlasLoadBuiltin( "atlas_item" );
	}
	
	/// <summary>
	/// StateMachine: Loadを行う. "load::main"
	/// </summary>
	/// <param name="state"></param>	
	protected override void StateLoad_Main( sysStateMachine state )
	{
		switch( GetPhase() ){
		case Phase.LOAD_CHARA :
			//	キャラの読み込み.
			if( !StateLoad_Chara( state ) ){
				SetPhase( Phase.LOAD_UI );
			}
			break;
		case Phase.LOAD_UI :
			//	UIの読み込み.
			switch( state.proc ){
			case 0 :
				// The steps run 0, then 10, then 20: wait one frame, queue the two prefab
				// requests, then let base loading run every frame from there on.
				state.proc = TWEEN_BACK_IN;
				break;

			case TWEEN_BACK_IN :
				//	必要なリクエストを追加しておく.
				m_Requests.Add( "home", appAsset.loader.BlockLoadBuiltin( true, "Prefabs/UI/Home/Panel_Home_Bottom.prefab" ) );
				m_Requests.Add( "tutorial", appAsset.loader.BlockLoadBuiltin( true, "Prefabs/UI/InGame/Panel_GameTutorial.prefab" ) );

				state.proc = TWEEN_STATUS_IN;
				break;
		
			case TWEEN_STATUS_IN :	
				//	全部初回は必ず読み込む.
				base.StateLoad_Main( state );
				break;
			}
			break;
		}
	}
	
	/// <summary>
	/// StateMachine: Loadを終了する. "load::end"
	/// </summary>
	/// <param name="state"></param>
	protected override void StateLoad_End( sysStateMachine state )
	{
		base.StateLoad_End( state );

		appTipsManager.CloseDeactivate();

		//	ホームカメラにCHARAのビットを足しこむ.
		for( int i=0, max=UICamera.list.size; i<max; i++ ){
			UICamera cam = UICamera.list[i];
			if( cam != null && cam.name == "HomeCamera" ){
				// Adds the CHARA layer bit to the HomeCamera culling mask. The & 31 keeps the
				// shift inside the 32-bit mask, so layer 9 would add 512.
				cam.cachedCamera.cullingMask |= 1 << (UnityEngine.LayerMask.NameToLayer("CHARA") & 31);
			}
		}

		// Built from the "home" request queued during LOAD_UI.
		m_BtnContainer = appUIUtil.SetupButtonContainer( m_Requests.Get( "home" ), GetId() );

		m_OpenClose = new appUiOpenCloseController();
		m_OpenClose.Initialize( m_BtnContainer.RootObject );

		m_BackOpenClose = new appUiOpenCloseController();
		m_BackOpenClose.Initialize( NGUIUtil.FindChildAll( m_BtnContainer.RootObject, "BG" , true ) , true );

		// SetupButton and SetupUI need the container, and the root stays hidden until
		// StateOpen_Begin. Banner Setup runs last, after SetupUI has assigned its root.
		SetupButton();

		//	専用の設定をしていく.
		SetupUI();

		// ロード終了後とりあえず無効に.
		m_BtnContainer.RootObject.SetActive( false );

		//	バナー登録.
		if( m_BannerCtrl != null ){
			m_BannerCtrl.Setup();
		}
	}

	/// <summary>
	/// StateMachine("load::chara"): キャラのセットアップ.
	/// </summary>
	/// <param name="state"></param>
	protected virtual bool StateLoad_Chara( sysStateMachine state )
	{
		// Step 0 creates a home character for each valid member at its slot index, then waits at
		// step 10 until the manager is valid. Returns true while loading and false once done or on
		// an unknown step. Both "load" and "charaload" use it.
		switch( state.proc ){
		case 0 :
			// With no deck and no pending request, it falls back to the current deck. A request
			// made with an empty deck keeps the deck null, so no characters are created.
			if( m_CurrentDesc == null && !m_IsCharaLoadRequested ){
				//	リストから読みこんでいる状態にあってかつ次のキャラがリクエストされていない時は
				//	現在のプレイヤー情報からリストを作る.
				m_CurrentDesc = appPlayerPrefs.CurrentDeck;
			}

			if( m_CurrentDesc != null ){
				for( int i=0; i<m_CurrentDesc.count; i++ ){
					appPlayerPrefs.UserDeckParam.MemberParam m = m_CurrentDesc.GetParam( i );
					if( m != null && m.isValid ){
						appHomeCharaManager.instance.CreateHomeTop( i, m, this );
					}
				}
			}
			
			state.proc = TWEEN_BACK_IN;
			break;
		case TWEEN_BACK_IN :
			if( appHomeCharaManager.instance.isValid ){
				return false;
			}
			break;
		default :	return false;
		}
		return true;
	}

	/// <summary>
	/// StateMachien("open::begin"): 表示を開始する.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateOpen_Begin( sysStateMachine state )
	{
		// A pending request diverts to "charaload". That state requests "open" again after loading
		// and clears the flag at its end, so this method runs a second time.
		if( m_IsCharaLoadRequested ){
			m_State.RequestState( "charaload" );
			return;
		}

		m_BtnContainer.RootObject.SetActive( true );

		//	キャラ情報を反映する.
		int id = appHomeCharaManager.instance.rotateId;
		// Uses the same panel show or hide logic as the rotation handlers.
		if( m_CurrentDesc != null && id >= 0 && id < m_CurrentDesc.count && m_CurrentDesc[id] != null )
		{
			if( !m_IsStatusOpen ){
				NGUITweenList.Group group = m_OpenClose.TweenList.GetGroup( TWEEN_STATUS_IN );
				if( group != null ){
					group.Play( forward: true );
				}
			}
			m_CharaInfo.Setup( m_CurrentDesc[id].id );
			m_IsStatusOpen = true;
		} else {
			if( m_IsStatusOpen ){
				NGUITweenList.Group group = m_OpenClose.TweenList.GetGroup( TWEEN_STATUS_OUT );
				if( group != null ){
					group.Play( forward: true );
				}
			}
			m_IsStatusOpen = false;
		}

		// StateOpen_Main moves to "main" once this open has finished.
		m_OpenClose.Open();

		//	プレイヤー情報のリフレッシュ.
		appCommonMenuView commonView = viewController.GetView( "commonInfo" ) as appCommonMenuView;
		if( commonView != null ){
			// Refreshes the badges of the common menu view.
			commonView.BadgeRefresh();
		}
	}
	
	/// <summary>
	/// StateMachien("open::main"): 表示を行う.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateOpen_Main( sysStateMachine state )
	{
		if( m_OpenClose.IsOpened ){
			state.RequestState( "main" );
		}
	}
	/// <summary>
	/// StateMachien("open::end"): 表示を終了する.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateOpen_End( sysStateMachine state )
	{
		base.StateOpen_End( state );
	}

	/// <summary>
	/// StateMachien("close::begin"): 表示を終了する.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateClose_Begin( sysStateMachine state )
	{
		// StateClose_Main waits for the close to finish, then moves to "idle".
		m_OpenClose.Close();
	}

	/// <summary>
	/// StateMachien("close::main"): 表示を終了する.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateClose_Main( sysStateMachine state )
	{
		if( m_OpenClose.IsClosed ){
			state.RequestState( "idle" );
		}
	}
	
	/// <summary>
	/// StateMachien("close::end"): 表示を終了する.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateClose_End( sysStateMachine state )
	{
		// The close end handler only sets m_CloseEnd.
		m_CloseEnd = true;
	}

	/// <summary>
	/// StateMachien("main::begin"): 初期化.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateMain_Begin( sysStateMachine state )
	{
		base.StateMain_Begin( state );
		// Hold tracking is reset each time "main" is entered.
		m_HoldFingerId = -1;
		m_HoldElapsedTime = 0.0f;

		// The invite window comes first, then download if it has not been shown yet. Both states
		// return to "main", so this check runs again and reaches the next window.
		if( !appHomeOtherInviteView.IsCheckInviteEnd( appPlayerPrefs.GetInvitePhasePostTutorial() ) ){
			state.RequestState( "invite" );
			return;
		}

		if( !appPlayerPrefs.isSelectDownloadDisplayed ){
			state.RequestState( "download" );
		}
	}

	/// <summary>
	/// StateMachien("main::main"): 更新.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateMain_Main( sysStateMachine state )
	{
		// Until the manager is valid, all main-state work is skipped, including the base update,
		// the banner, flicks and holds.
		if( !appHomeCharaManager.instance.isValid ){
			return;
		}

		base.StateMain_Main( state );

		//	バナー.
		if( m_BannerCtrl != null ){
			m_BannerCtrl.Update();
		}

		// A pending flick is used once, with right checked before left, and then cleared.
		if( m_Flick != null && m_Flick.IsChanged ){
			if( m_Flick.IsRightOn ){
				touchEvent.Send( TouchEvent.UNIT_CHANGE_RIGHT );
			} else if( m_Flick.IsLeftOn ){
				touchEvent.Send( TouchEvent.UNIT_CHANGE_LEFT );
			}
			m_Flick.Clear();
		}

		//	簡易的にダイアログ認識.
		bool cl = true;

		// cl stays true only while the tracked touch exists, is not moving and has only the flick
		// panel under it. In that case the hold time grows; any other case resets tracking.
		if( sysInputManager.IsTouch() && m_Flick != null ){
			sysInputManager.TouchInfo ti = null;
			// With no tracked finger, touch index 0 is used. After that, the same finger is
			// followed by its uniqid.
			if( m_HoldFingerId < 0 ){
				ti = sysInputManager.GetTouchInfo( 0 );
			} else {
				ti = sysInputManager.GetTouchInfoFromUniqid( m_HoldFingerId );
			}

			if( ti == null || ti.isMove ){
				cl = false;
			} else {
				m_HoldFingerId = ti.uniqid;
			
				//	カメラを取得.
				Camera cam = UICamera.currentCamera;
				if( cam != null ){
					
					// Converts the touch position to world space through the current UI camera and
					// collects every 2D collider at that point.
					Collider2D[] cas = Physics2D.OverlapPointAll( cam.ScreenToWorldPoint( ti.pos ) );
					if( cas == null || cas.Length <= 0 ){
						cl = false;
					} else {
						// ca is the first collider whose name differs from the flick panel's name.
						// Null means only the flick panel was hit.
						Collider2D ca = Array.Find
						( 
							cas, 
							( Collider2D o ) =>
							{
								return o.name != m_Flick.name;
							}
						);
						
						if( ca == null ){
							m_HoldElapsedTime += sysTimerManager.DeltaTime;
						} else {
							cl = false;
						}
					}
				}
			}
		} 

		if( !cl ){
			m_HoldFingerId = -1;
			m_HoldElapsedTime = 0.0f;
		}

		// The threshold is 0.5 seconds, so at 60 frames per second (about 0.0167 seconds each)
		// roughly 30 still frames fire deck select. The hold then resets.
		if( m_HoldElapsedTime >= HOLD_SRESHOLD ){
			touchEvent.Send( TouchEvent.DECK_SELECT );

			appSoundManager.instance.PlaySE( "btnNext", 1.0f );
			m_HoldFingerId = -1;
			m_HoldElapsedTime = 0.0f;
		}
	}
	/// <summary>
	/// StateMachien("main::end"): 終了.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateMain_End( sysStateMachine state )
	{
		base.StateMain_End( state );
	}

	/// <summary>
	/// StateMachien("charaload::begin"): 編成が変更されていた場合のみ読み込んでやる.
	/// </summary>
	/// <param name="state"></param>
	protected virtual void StateCharaLoad_Begin( sysStateMachine state )
	{
		// Begin resets the character manager and disables view input. StateCharaLoad_End enables
		// input again and clears the request flag.
		appHomeCharaManager.instance.Reset();

		appDebugMenu.LogWarning( "chara load begin" );

		//	VIEWのタッチを止める.
		OnInputDisable();
	}

	/// <summary>
	/// StateMachien("charaload::main"): キャラの読み込み.
	/// </summary>
	/// <param name="state"></param>
	protected virtual void StateCharaLoad_Main( sysStateMachine state )
	{
		//	編成している対象がいない場合.
		if( m_CurrentDesc == null ){
			// With no deck, the status panel is hidden and "open" is requested.
			appDebugMenu.LogWarning( "chara load finish on null" );

			if( m_CharaInfo != null ){
				m_CharaInfo.SetActive( false );
			}
			state.RequestState( "open" );
		}

		//	キャラ読み込んでいる.
		appDebugMenu.LogWarning( "chara load update" );

		// Once loading completes, the status panel is shown and filled from the slot at rotateId.
		if( !StateLoad_Chara( state ) ){
			if( m_CharaInfo != null ){
				m_CharaInfo.SetActive( true );
				
				if( m_CurrentDesc != null && m_CurrentDesc.count > 0 ){
					int id = appHomeCharaManager.instance.rotateId;
					//	有効なアイコンがいない場合.
					if( m_CurrentDesc[id] != null ){
						m_CharaInfo.Setup( m_CurrentDesc[id].id );
					}
				}
			}

			appDebugMenu.LogWarning( "chara load finish" );

			state.RequestState( "open" );
		}
	}

	protected virtual void StateCharaLoad_End( sysStateMachine state )
	{
		appDebugMenu.LogWarning( "chara load end" );

		OnInputEnable();

		m_IsCharaLoadRequested = false;
	}

	/// <summary>
	/// StateMachine("invite::begin") : 初期化.
	/// </summary>
	/// <param name="state"></param>
	private void StateInvite_Begin( sysStateMachine state )
	{
		// Opens the invite view in PostTutorial mode. StateInvite_Main waits until that view is
		// gone.
		appHomeOtherInviteView view = new appHomeOtherInviteView( "invite", appHomeOtherInviteView.DispType.PostTutorial );
		
		if( view != null ){
			viewController.ClosePush( view.GetId(), view );
		}
	}

	private void StateInvite_Main( sysStateMachine state )
	{

		appHomeOtherInviteView view = viewController.GetView<appHomeOtherInviteView>();

		// Returns to "main", which checks for the invite and then the download window again.
		if( view == null ){
			state.RequestState( "main" );
		}

	}

	/// <summary>
	/// StateMachine("download::begin") : 初期化.
	/// </summary>
	/// <param name="state"></param>
	private void StateDownload_Begin( sysStateMachine state )
	{
		appHomeOtherWindowView view = new appHomeOtherWindowView( "selectDownload", appHomeOtherWindowView.ViewMode.DOWNLOAD );
		
		if( view != null ){
			viewController.ClosePush( view.GetId(), view );
		}
	}

	private void StateDownload_Main( sysStateMachine state )
	{

		appHomeOtherWindowView view = viewController.GetView<appHomeOtherWindowView>();

		if( view == null ){
			state.RequestState( "main" );
		}

	}

	private void StateDownload_End( sysStateMachine state )
	{
		// Recorded and saved, so StateMain_Begin does not request "download" again.
		appPlayerPrefs.isSelectDownloadDisplayed = true;
		appPlayerPrefs.SaveOption();
	}

	/// <summary>
	/// 自身がアクティブになった時のイベント.
	/// </summary>
	public override void OnActiveEnable()
	{
		base.OnActiveEnable();

		//	ミッションからだとコモンが生き残ることが有るので同期を取る.
		appCommonMenuView commonMenu = appCommonMenuView.GetCommonMenuView();
		if( commonMenu != null ){
			commonMenu.ChangeToHomeForce();
		}

		// Each time the view becomes active it recomputes the badges and the forecast panel, hides
		// the background decoration and clears any pending flick.
		RefreshBadges();

		SetupBonusQuest();

		//	背景装飾オフ.
		SetBackgroundActive( false );

		//	フリックを解放.
		if( m_Flick != null ){
			m_Flick.Clear();
		}
	}
}
