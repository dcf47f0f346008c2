/*
 * Shows one character's status panel on the home screen, for a character from the player's own
 * data, for a bare character parameter entry, or for the leader character of a friend, received
 * friend or buddy. The constructor files the id by view mode. The load state loads the panel
 * prefab, builds the button container and open/close controller, and fills the nested
 * UIUnitStatus, UIParamater and UILock helpers from player prefs or parameter tables. It then
 * waits for the icon before the model-load state spawns the 3D character and background effect out
 * of sight. Open shows the panel and then reveals the model and effect; close hides them, reopens
 * the common menu and may roll back to a stored view.
 */
using System;
using UnityEngine;

// ホーム画面：キャラステータス
public class appHomeUnitStatusView : sysViewBase
{
	// 定数
	private readonly string PREFAB_NAME = "Prefabs/UI/Unit/Panel_UnitCharacterDetails.prefab";

	// フェーズ
	private enum Phase
	{
		/// <summary>
		/// The phase is stored in m_Phase through SetPhase, but loading itself is driven by the
		/// base state machine's proc counter, not by this enum.
		/// </summary>
		LOAD_CHARA = 0,
		LOAD_UI,
	}

	// ビューモード
	public enum ViewMode
	{
		/// <summary>
		/// Chooses how the constructor's id is read and which source UISetup pulls the character
		/// from. DATA is the player's own character data id, PARAM is a character parameter id, and
		/// the other three are friend ids looked up in the friend, received-friend and buddy lists.
		/// </summary>
		DATA = 0,
		PARAM,
		FRIEND,
		FRIEND_RECIEVE,
		BUDDY,
	}

	// タッチイベント
	private enum TouchEvent
	{
		/// <summary>
		/// Indices into touchEvent. MAX is the count passed to touchEvent.Initialize, so any new
		/// event must be placed before it.
		/// </summary>
		RETURN = 0,
		LOCK,
		MAX
	};

	// ボタンコンテナ
	private appUIButtonContainer m_BtnContainer = null;
	// 開閉処理用コントローラ
	private appUiOpenCloseController m_OpenClose = null;
	// フェーズ
	private Phase m_Phase = Phase.LOAD_CHARA;
	// キャラ
	private appHomeChara m_Chara = null;
	// モードレベル
	private int m_Level = 1;
	// モードラック
	private int m_Luck = 1;
	// 戻り先の定義
	private string m_Rollback = string.Empty;
	// 背景エフェクト
	private sysEffect m_BackEffect = null;

	// 各Uiへの参照
	private UIUnitStatus m_UI = null;
	// 個人のデータID
	private long m_DataId = 0;
	// キャラのパラメータID
	private int m_ParamId = 0;
	// 合流相手のデータID
	private long m_FriendId = 0;
	// 表示モード
	private ViewMode m_ViewMode = ViewMode.DATA;
	// ブーストによる運の加算
	private int m_BonusLuck = 0;
	// 超覚醒による運の加算
	private int m_ExtLuck = 0;
	/// <summary>
	/// Extra HP, attack and speed handed to the info panel's SetupExt. They are filled from the
	/// character data in UISetup, or come from SetExtParams when no data is found.
	/// </summary>
	private float m_ExtHP		= 0f;
	private float m_ExtAttack	= 0f;
	private float m_ExtSpeed	= 0f;

	/// <summary>
	/// Read only in UISetup to show or hide the Level and Luck objects, so SetIsLevelActive and
	/// SetIsLuckActive must be called before the load state reaches UISetup.
	/// </summary>
	private bool m_IsLevelActive = true;
	private bool m_IsLuckActive = true;

	// コンストラクタ
	public appHomeUnitStatusView(string viewId, long id, ViewMode mode)
		: base(viewId)
	{
		// Only one of the three id fields is set per mode; the others stay 0. PARAM narrows the
		// long to int, so only ids that fit in int survive. FRIEND, FRIEND_RECIEVE and BUDDY share
		// m_FriendId, and m_ViewMode later decides which list it is looked up in.
		switch( mode )
		{
		case ViewMode.DATA:
			m_DataId = id;
			break;
		case ViewMode.PARAM:
			m_ParamId = (int)id;
			break;
		case ViewMode.FRIEND:
			m_FriendId = id;
			break;
		case ViewMode.FRIEND_RECIEVE:
			m_FriendId = id;
			break;
		case ViewMode.BUDDY:
			m_FriendId = id;
			break;
		}

		m_ViewMode = mode;
	}

	// 初期化
	public override void Initialize( sysViewController controller )
	{
		base.Initialize(controller);

		// The table is sized by MAX before the handlers are registered.
		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess((int)TouchEvent.RETURN, TouchEvent.RETURN, this.OnTouchReturn);
		touchEvent.SetProcess((int)TouchEvent.RETURN, TouchEvent.LOCK, this.OnLock);

		// Registers the extra model-load state with no end handler. StateLoad_Main requests it
		// once the icon is ready, and its main step moves straight on to idle.
		m_State.AddState("modelLoad", this.StateModelLoad_Begin, this.StateModelLoad_Main, null);	
	}

	// UIセットアップ
	private void UISetup()
	{
		// The lock state is read for m_DataId, which is 0 in every mode other than DATA.
		m_UI = new UIUnitStatus(m_BtnContainer.RootObject, m_OpenClose.TweenList, appPlayerPrefs.IsLockUnit(m_DataId), m_ViewMode);

		// Stays at its default in PARAM mode and whenever a lookup below fails; its level is still
		// passed to AddExtendParam at the end.
		appNetworkElement.DataChara dataChara = default(appNetworkElement.DataChara);
		appCharaParam.Data param = null;
		switch( m_ViewMode )
		{
		// Own character: clears its new flag and saves, then copies level, luck and extension
		// values from the stored data, overwriting whatever SetLevel, SetLuck or SetExtParams set
		// earlier.
		case ViewMode.DATA:
			// アタラシのフラグを落とす
			appPlayerPrefs.ChangeCharaFlagNewOff(m_DataId);
			appPlayerPrefs.SavePlayer();
			if ( appPlayerPrefs.TryGetCharaData(m_DataId, out dataChara) )
			{
				param = appCharaParam.GetData(dataChara.char_id);
				m_Level			= (int)dataChara.level;

				m_Luck			= dataChara.luck;
				m_BonusLuck		= dataChara.bonus_luck;
				m_ExtLuck		= dataChara.extend_luck;

				m_ExtHP			= dataChara.realExtHp;
				m_ExtAttack		= dataChara.realExtAtk;
				m_ExtSpeed		= dataChara.realExtSpd;
			}
			break;
		// PARAM mode reads no per-player data, so level, luck and extension values keep their
		// defaults (level 1, luck 1, the rest 0) unless the setters supplied them before loading.
		case ViewMode.PARAM:
			param = appCharaParam.GetData(m_ParamId);
			break;
		// The three friend modes differ only in which list is searched. Each copies the leader
		// character's values the way DATA mode does, and fills the friend block only when the
		// friend user id passes IsValidServerId.
		case ViewMode.FRIEND:
			appNetworkElement.DataFriend friend;
			if ( appPlayerPrefs.TryGetFriendData(m_FriendId, out friend) )
			{
				dataChara		= friend.friend_user.leader_user_char;
				param			= appCharaParam.GetData(dataChara.char_id);

				m_Level			= (int)dataChara.level;

				m_Luck			= dataChara.luck;
				m_BonusLuck		= dataChara.bonus_luck;
				m_ExtLuck		= dataChara.extend_luck;

				m_ExtHP			= dataChara.realExtHp;
				m_ExtAttack		= dataChara.realExtAtk;
				m_ExtSpeed		= dataChara.realExtSpd;
			}
			if ( appNetworkUtil.IsValidServerId(friend.friend_user.id) )
			{
				m_UI.SetupFriendData(friend);
			}
			break;
		case ViewMode.FRIEND_RECIEVE:
			appNetworkElement.DataFriend reciever;
			if ( appPlayerPrefs.TryGetReceivedFriendData(m_FriendId, out reciever) )
			{
				dataChara		= reciever.friend_user.leader_user_char;
				param			= appCharaParam.GetData(dataChara.char_id);

				m_Level			= (int)dataChara.level;

				m_Luck			= dataChara.luck;
				m_BonusLuck		= dataChara.bonus_luck;
				m_ExtLuck		= dataChara.extend_luck;

				m_ExtHP			= dataChara.realExtHp;
				m_ExtAttack		= dataChara.realExtAtk;
				m_ExtSpeed		= dataChara.realExtSpd;
			}
			if ( appNetworkUtil.IsValidServerId(reciever.friend_user.id) )
			{
				m_UI.SetupFriendData(reciever);
			}
			break;
		case ViewMode.BUDDY:
			appNetworkElement.DataFriend buddy;
			if ( appPlayerPrefs.TryGetBuddyData(m_FriendId, out buddy) )
			{
				dataChara		= buddy.friend_user.leader_user_char;
				param			= appCharaParam.GetData(dataChara.char_id);

				m_Level			= (int)dataChara.level;

				m_Luck			= dataChara.luck;
				m_BonusLuck		= dataChara.bonus_luck;
				m_ExtLuck		= dataChara.extend_luck;

				m_ExtHP			= dataChara.realExtHp;
				m_ExtAttack		= dataChara.realExtAtk;
				m_ExtSpeed		= dataChara.realExtSpd;
			}
			if ( appNetworkUtil.IsValidServerId(buddy.friend_user.id) )
			{
				m_UI.SetupFriendData(buddy);
			}
			break;
		}
		// Without parameter data, no icon, info or parameter text is filled in. m_ParamId is
		// replaced here with the resolved parameter id, which StateModelLoad_Begin later uses to
		// spawn the model; in DATA mode a failed lookup leaves it at 0 and no model is created.
		if ( m_UI != null && param != null )
		{
			m_ParamId = param.GetIdToInt();
			// Extension values go in before Setup, and the level is taken from dataChara rather
			// than from m_Level.
			m_UI.AddExtendParam(param, (int)dataChara.level, m_ExtHP, m_ExtAttack, m_ExtSpeed);

			m_UI.Setup(dataChara, param, m_DataId, m_ParamId, m_FriendId, m_Level, m_Luck, m_BonusLuck, m_ExtLuck);

			appHomeUnitStatusView.UIParamater paramater = m_UI.Params;
			if ( paramater != null )
			{
				paramater.Setup(param);
			}
		}

		// この時点でUI非表示
		GameObject objPopupRoot = NGUIUtil.FindChildAll( m_BtnContainer.RootObject, "StatusBG", true );

		// The Level and Luck children of StatusBG are toggled from the two active flags; objects
		// that are not found are skipped.
		if( objPopupRoot != null )
		{
			// Lv
			GameObject objLevel	= NGUIUtil.FindChildAll(objPopupRoot, "Level", true);
			
			if(objLevel != null )
			{
				objLevel.SetActive( m_IsLevelActive );
			}

			// Luck
			GameObject objLuck	= NGUIUtil.FindChildAll(objPopupRoot, "Luck", true);

			if(objLuck != null )
			{
				objLuck.SetActive( m_IsLuckActive );
			}
		}
	}

	// ボタン
	private void ButtonSetup()
	{
		// Two separate buttons both raise RETURN, so either one leads to OnTouchReturn.
		m_BtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.RETURN, "btnBack");
		m_BtnContainer.BindButtonToEvent("Btn_ReturnBG", TouchEvent.RETURN, "btnBack");
		m_BtnContainer.BindButtonToEvent("Btn_Key", TouchEvent.LOCK);
	}

	// 更新
	public override void Update()
	{
		base.Update();

		// m_UI is null until the load state builds it, so updates before then run only the base
		// update.
		if ( m_UI != null )
		{
			m_UI.Update();
		}
	}

	// 解放
	public override void Release()
	{
		// Tear-down releases the model and destroys its GameObject immediately, stops and hides
		// the effect, then releases the button container and the icon held inside m_UI.
		base.Release();
		if( m_Chara != null )
		{
			m_Chara.Release();
			GameObject.DestroyImmediate(m_Chara.gameObject);
			m_Chara = null;
		}
		if ( m_BackEffect != null )
		{
			m_BackEffect.Stop();
			m_BackEffect.DrawDisable();
		}
		if(m_BtnContainer != null)
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}

		if ( m_UI != null )
		{
			m_UI.Release();
			m_UI = null;
		}
	}

	// ロード処理
	protected override void StateLoad_Begin( sysStateMachine state )
	{
		// 共通メニューが開いているなら閉じる
		appCommonMenuView view = appCommonMenuView.GetCommonMenuView();
		// The common menu is closed while this view loads and is reopened in StateClose_Begin.
		if ( view != null )
		{
			view.CloseUI();
		}

		// The request is stored under "unitStatus", the key StateLoad_Main uses to read it back.
		m_Requests.Add("unitStatus", appAsset.loader.LoadBuiltin(true, PREFAB_NAME, null));
	}

	protected override void StateLoad_Main(sysStateMachine state)
	{
		switch( state.proc )
		{
		// proc 0 waits for the prefab and proc 10 waits for the character icon. proc 100 is set
		// after requesting modelLoad and has no case, so from then on this method does nothing.
		case 0:
			if( m_Requests.IsLoaded() )
			{
				sysAssetLoader.RequestInfo info = m_Requests.Get("unitStatus");

				if( info != null )
				{
					// Order matters here: UISetup needs the container root and the open/close
					// controller's tween list, and ButtonSetup needs the container.
					m_BtnContainer = appUIUtil.SetupButtonContainer(info, "unitStatus");
					// 開閉UI
					m_OpenClose = new appUiOpenCloseController();
					m_OpenClose.Initialize( m_BtnContainer.RootObject );
					// UI操作系初期化
					UISetup();

					// The panel is built hidden and only made visible in StateOpen_Begin.
					m_BtnContainer.RootObject.SetActive(false);

					ButtonSetup();
				}

				// アイコンはバトルパック生成前にやっておきたい
				state.proc = 10;
			}
			break;
		case 10:
			// Polls the icon every frame; the model load starts only after the icon reports it is
			// set up.
			if ( m_UI.IsIconSetuped() )
			{
				state.RequestState("modelLoad");
				state.proc = 100;
			}
			break;
		}
	}

	protected override void StateLoad_End(sysStateMachine state)
	{
	}

	// モデルのロード
	private void StateModelLoad_Begin( sysStateMachine state )
	{
		// The model is parented under dummyForStatus, or gets no parent when that object is
		// missing. It is reset to its origin and then pushed 1000 units down, so it stays out of
		// view until StateOpen_End moves it back to zero.
		GameObject dummyRoot = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "dummyForStatus", true);
		// m_ParamId is 0 when no parameter data was resolved, and in that case neither the model
		// nor the background effect is created.
		if( m_ParamId != 0 )
		{
			// キャラ作成
			appHomeChara work = appHomeCharaManager.instance.Create( 1, m_ParamId.ToString(), this, appHomeCharaManager.CutInType.MAX );
			if( work != null )
			{
				work.transform.parent	= dummyRoot != null ? dummyRoot.transform : null;
				work.transform.localPosition = Vector3.zero;

				// 下にもぐらせておく。後で開始時に表示
				work.transform.localPosition = Vector3.down * 1000.0f;
				m_Chara = work;
			}

			appCharaParam.Data paramData = appCharaParam.GetData(m_ParamId);
			if ( paramData != null )
			{
				// この時点で背景エフェクトを生成しておきたい
				GameObject effectDummy = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "BackEffectDummy", true);

				if( effectDummy != null )
				{
					// The background effect is chosen by the character's attribute and placed 100
					// units up and 100 units forward from the dummy root's local position. It is
					// created with drawing off and is enabled in StateOpen_End.
					string attrBackEffect	= appUIUtil.GetAttributeBackEffect2D(paramData.GetAttrType());
					m_BackEffect	 		= appUiEffectFactory.Create(attrBackEffect, dummyRoot.transform.localPosition + Vector3.up * 100.0f + Vector3.forward * 100.0f);
					m_BackEffect.DrawDisable();
				}
			}
		}
	}

	private void StateModelLoad_Main( sysStateMachine state )
	{
		state.RequestState("idle");
	}

	//////////////////////////////////////////////////////////////////////
	// オープンステートの処理
	protected override void StateOpen_Begin( sysStateMachine state )
	{
		// The root that was hidden during load is activated here, then the open animation starts.
		m_BtnContainer.RootObject.SetActive(true);

		m_OpenClose.Open();
		appSoundManager.instance.PlaySE("btnNext", 1f);
	}

	// オープンの表示中
	protected override void StateOpen_Main( sysStateMachine state )
	{
		// Stays in the open state until the controller reports that the open animation has
		// finished.
		if( m_OpenClose.IsOpened )
		{
			state.RequestState( "main" );
		}
	}

	// コンテンツオープン終了
	protected override void StateOpen_End( sysStateMachine state )
	{
		// The model and effect are revealed only after opening ends, so they do not appear ahead
		// of the panel.
		m_OpenEnd = true;

		// 表示
		if( m_Chara != null )
		{
			m_Chara.transform.localPosition = Vector3.zero;
		}
		if ( m_BackEffect != null )
		{
			m_BackEffect.DrawEnable();
		}
	}

	//////////////////////////////////////////////////////////////////////
	// クローズステートの処理
	protected override void StateClose_Begin( sysStateMachine state )
	{
		// Before the close animation, the model is hidden and sunk back 1000 units and the
		// background effect is stopped.
		if( m_Chara != null )
		{
			m_Chara.SetDisp(false);
			// キャラを下にもぐらせておく
			m_Chara.transform.localPosition = Vector3.down * 1000.0f;
		}
		if ( m_BackEffect != null )
		{
			m_BackEffect.DrawDisable();
			m_BackEffect.Stop();
		}

		// 共通メニューが開いているなら開く
		appCommonMenuView view = appCommonMenuView.GetCommonMenuView();
		if ( view != null )
		{
			view.OpenUI();
		}

		m_OpenClose.Close();
	}

	// 終了の演出表示中
	protected override void StateClose_Main( sysStateMachine state )
	{
		// Once closed, rolls back to the view id from SetRollback if one was set, then goes idle;
		// StateClose_End hides the root.
		if ( m_OpenClose.IsClosed )
		{
			// 終了遷移（ロールバック先ビューIDが設定されていればロールバック）
			if(string.IsNullOrEmpty(m_Rollback) == false)
			{
				viewController.Rollback(m_Rollback);
			}
			state.RequestState( "idle" );
		}
	}

	// 終了
	protected override void StateClose_End(sysStateMachine state)
	{
		m_CloseEnd = true;

		m_BtnContainer.RootObject.SetActive(false);
	}
	//////////////////////////////////////////////////////////////////////
	// 以下ユーティリティ系

	// セットフェーズ
	private void SetPhase( Phase phase )
	{
		// Resets the shared state machine's timer and proc counter along with the phase.
		m_Phase = phase;
		m_State.time = 0.0f;
		m_State.proc = 0;
	}

	// ロールバック設定
	public void SetRollback( string id )
	{
		// A null or empty id means no rollback happens on close.
		m_Rollback = id;
	}

	// レベルセット
	public void SetLevel( int value )
	{
		// Like SetLuck and SetExtParams, this only takes effect when called before UISetup. In
		// DATA and friend modes the value is overwritten when the data lookup succeeds.
		m_Level = value;
	}

	// 運セット
	public void SetLuck( int luck, int bonus, int extLuck )
	{
		m_Luck = luck;
		m_BonusLuck = bonus;
		m_ExtLuck = extLuck;
	}

	public void SetExtParams( float extHp, float extAtk, float extSpd )
	{
		m_ExtHP		= extHp;
		m_ExtAttack	= extAtk;
		m_ExtSpeed	= extSpd;
	}

	// 個別オブジェクトのアクティブ調整用
	public void SetIsLevelActive( bool isActive )
	{
		m_IsLevelActive = isActive;
	}
	public void SetIsLuckActive( bool isActive )
	{
		m_IsLuckActive = isActive;
	}

	// フェーズ入手
	private Phase GetPhase()
	{
		return m_Phase;
	}

	// ロックイベント
	private bool OnLock( sysEventController.Message msg )
	{
		// Toggles the lock on the id the icon holds, updates the key sprites with animation, and
		// plays a different sound for each direction. The prefs are saved after either branch.
		long dataID = m_UI.Icon.dataId;

		if ( !appPlayerPrefs.IsLockUnit(dataID) )
		{
			appPlayerPrefs.AddLockUnit(dataID);
			m_UI.Lock.Set(true, true);
			appSoundManager.instance.PlaySE("btnNext");
		}
		else
		{
			appPlayerPrefs.EraseLockUnit(dataID);
			m_UI.Lock.Set(false, true);
			appSoundManager.instance.PlaySE("btnBack");
		}

		// ゲーム設定終了
		appPlayerPrefs.SavePlayer();

		return false;
	}

	//////////////////////////////////////////////////////////////////////
	// 以下小分けクラスたち

	// 左半分
	private class UIUnitStatus
	{
		/// <summary>
		/// Built by the constructor from named children of the panel root.
		/// </summary>
		private appUICharaDataIcon		dataIcon;
		private appUiHomeCharaInfo		info;
		private UIParamater				param;
		private UILock					locked;
		private UISprite				weapon;
		private GameObject				friendRoot;

		/// <summary>
		/// Gives the icon the names of its sub-objects and creates the info, parameter and lock
		/// helpers. It shows HaveUnit only in DATA mode, Friend only in the three friend modes, and
		/// NotFriend in the other modes.
		/// </summary>
		public UIUnitStatus(GameObject root, NGUITweenList twList, bool isLock, ViewMode mode)
		{
			// キャラアイコン処理
			GameObject iconDummy = null;
			iconDummy = NGUIUtil.FindChildAll(root, "CharaIcon", true);
			if( iconDummy != null )
			{
				dataIcon = new appUICharaDataIcon(iconDummy.gameObject, appUICharaDataIcon.IconType.LIST);
				if ( dataIcon.charaIcon != null )
				{
					dataIcon.charaIcon.SetIconObjects("Chara", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow", string.Empty );
				}
				dataIcon.SetLevelLabel("LvLabel");
				dataIcon.SetLvMaxObject("Max");
				dataIcon.SetLvMaxWithTas("MaxRainbow");
			}
			info		= new appUiHomeCharaInfo(root);
			if ( info != null )
			{
				info.SetTweenList(twList);
			}
			param		= new UIParamater(root);
			locked		= new UILock(root, NGUIUtil.FindChildAll(root, "Lock"), NGUIUtil.FindChildAll(root, "unLock"), twList, isLock);
			weapon = NGUIUtil.FindChildComponentAll<UISprite>(root, "CharacterJobSpr", true);

			// フレンド以下、合流の場合
			bool isFriendCharacter = false;
			// The three |= steps make the flag true for FRIEND, FRIEND_RECIEVE and BUDDY and false
			// otherwise.
			isFriendCharacter |= ( mode == ViewMode.FRIEND		   );
			isFriendCharacter |= ( mode == ViewMode.FRIEND_RECIEVE );
			isFriendCharacter |= ( mode == ViewMode.BUDDY 		   );

			// 個人所持キャラ
			iconDummy = NGUIUtil.FindChildAll(root, "HaveUnit", true);
			if( iconDummy != null )
			{
				iconDummy.SetActive( mode == ViewMode.DATA );
			}
			
			// フレンド以下
			iconDummy = NGUIUtil.FindChildAll(root, "Friend", true);
			if( iconDummy != null )
			{
				iconDummy.SetActive( isFriendCharacter );
			}
			// Kept even when null; in that case SetupFriendData returns without doing anything.
			friendRoot = iconDummy;

			// 指定検索以外
			iconDummy = NGUIUtil.FindChildAll(root, "NotFriend", true);
			if( iconDummy != null )
			{
				// データキャラと同じ表示
				iconDummy.SetActive( !isFriendCharacter );
			}
		}

		// 合流相手情報のセットアップ
		public void SetupFriendData( appNetworkElement.DataFriend friend )
		{
			if( friendRoot == null )
			{
				return;
			}

			// プレイヤー名
			UILabel label = NGUIUtil.FindChildComponentAll<UILabel>(friendRoot, "FriendName", true);
			if( label != null )
			{
				label.text = friend.friend_user.name;
			}

			// フレンドID
			label = NGUIUtil.FindChildComponentAll<UILabel>(friendRoot, "FriendIDValue", true);
			if( label != null )
			{
				// The custom format pads to nine digits with group separators, so 12345678 becomes
				// 012,345,678 when the separator is a comma.
				label.text = friend.friend_user.friend_code.ToString("000,000,000");
			}

			// ランク
			label = NGUIUtil.FindChildComponentAll<UILabel>(friendRoot, "FriendRank", true);
			if( label != null )
			{
				label.text = friend.friend_user.rank.ToString();
			}

			// 絆ゲージ
			UISprite sprite = NGUIUtil.FindChildComponentAll<UISprite>(friendRoot, "KizunaGage", true);
			if( sprite != null )
			{
				// A locked buddy point shows a full gauge and the achievement sprite. Otherwise
				// the fill is buddy_point divided by the kizuna_max constant, so 30 of 120 gives
				// 0.25.
				if ( friend.buddy_point_locked )
				{
					sprite.fillAmount = 1.0f;
				}
				else
				{
					// Stored as a float so the division below is not integer division.
					float kizunaBarMax			= appCommonParam.GetConstInt(appCommonParam.Category.SYSTEM, "kizuna_max");
					sprite.fillAmount			= friend.buddy_point / kizunaBarMax;
				}
			}

			// スプライトアチーブメント
			GameObject obj = NGUIUtil.FindChildAll(friendRoot, "SpriteAchievement", true);
			if( obj != null )
			{
				obj.SetActive(friend.buddy_point_locked);
			}

			// 次の報酬
			label = NGUIUtil.FindChildComponentAll<UILabel>(friendRoot, "NextReward", true);
			if( label != null )
			{
				string itemName = string.Empty;

				appNetworkElement.DataItem item = friend.next_bonus;
				// Item types other than these four, and items whose entry is not found, leave the
				// label empty.
				switch( (appCommonParam.ItemType)item.item_type )
				{
				case appCommonParam.ItemType.MONEY:
					itemName = appMessageParam.GetString(appMessageParam.Category.UI, "Common", "Item", appCommonParam.ItemType.MONEY.ToString());
					break;
				case appCommonParam.ItemType.BUILDUP:
					appItemParam.BuildupData buildup = appItemParam.GetBuildupData(item.item_id);
					if ( buildup != null )
					{
						itemName = buildup.GetName();
					}
					break;
				case appCommonParam.ItemType.EVOLUTION:
					appItemParam.EvolutionData evo = appItemParam.GetEvolutionData(item.item_id);
					if ( evo != null )
					{
						itemName = evo.GetName();
					}
					break;
				case appCommonParam.ItemType.QUEST_TICKET:
					appItemParam.TicketData ticket = appItemParam.GetTicketData(item.item_id);
					if ( ticket != null )
					{
						itemName = ticket.GetName();
					}
					break;
				}

				label.text = itemName;
			}
		}

		// 更新
		public void Update()
		{
			if ( dataIcon != null )
			{
				dataIcon.Update();
			}
		}

		public void Release()
		{
			if ( dataIcon != null )
			{
				dataIcon.Release();
				dataIcon = null;
			}
		}

		// アイコン取得
		public appUICharaDataIcon Icon { get { return dataIcon; } }
		// ステータス情報
		public appUiHomeCharaInfo Info { get { return info; } }
		// パラメータ
		public UIParamater Params { get { return param; } }
		// 施錠状態
		public UILock Lock { get { return locked; } }

		// データ指定
		public void Setup( appNetworkElement.DataChara chara )
		{
			if ( dataIcon != null )
			{
				dataIcon.SetCharaDataId(chara.id);
				dataIcon.ChangeDispType(appUICharaDataIcon.DispType.LEVEL);

				appCharaParam.Data paramData = chara.param.root as appCharaParam.Data;
				if ( info != null)
				{
					info.Setup(paramData, (int)chara.level, chara.luck, chara.bonus_luck, chara.extend_luck);
				}

				// 武器アイコの名前を取得スプライトに突っ込む
				if ( weapon != null )
				{
					appCharaParam.Data data = dataIcon.paramData;
					if ( data != null )
					{
						string weaponName = appUIUtil.GetWeaponIconName(data.GetWeaponType());
						weaponName = weaponName.Replace("chara_icon_", string.Empty);
						weapon.spriteName = weaponName;
					}
				}
			}
		}

		// データ指定
		public void Setup( appNetworkElement.DataChara chara, appCharaParam.Data param, long charaDataId, int charaParamId, long friendId, int lv, int luck, int bonus, int ext )
		{
			// Uses the character data id when it is non-zero, otherwise the parameter id, so PARAM
			// and friend views pick the icon by parameter id.
			if ( dataIcon != null )
			{
				if( charaDataId != 0 )
				{
					dataIcon.SetCharaDataId(charaDataId);
				}
				else
				{
					dataIcon.SetCharaParamId(charaParamId, true);
				}
				dataIcon.ChangeDispType(appUICharaDataIcon.DispType.LEVEL);

				if ( info != null )
				{
					// リモートデータを持っている状態か？（そもそもcharaのIDからの検索上の条件）
					if ( appNetworkUtil.IsValidServerId(chara.char_id)	)
					{
						info.Setup(chara);
					}
					else
					{
						info.Setup(param, lv, luck, bonus, ext);
					}
				}

				if ( weapon != null && dataIcon != null )
				{
					appCharaParam.Data data = dataIcon.paramData;
					if ( data != null )
					{
						// 武器アイコの名前を取得スプライトに突っ込む
						string weaponName = appUIUtil.GetWeaponIconName(data.GetWeaponType());
						weaponName = weaponName.Replace("chara_icon_", string.Empty);
						weapon.spriteName = weaponName;
					}
				}
			}
		}

		// 追加パラメータセット
		public void AddExtendParam( appCharaParam.Data data, int lv, float hp, float atk, float spd )
		{
			info.SetupExt( data, lv, hp, atk, spd );
		}

		// アイコンセットアップ済みか
		public bool IsIconSetuped(){ return dataIcon.isIconSetuped; }
	}

	/// <summary>
	/// Holds the labels and sprite for a character's fixed parameters, each found by name under the
	/// panel root, and fills them from appCharaParam.Data.
	/// </summary>
	private class UIParamater
	{
		UISprite	attribute;
		UILabel		number;
		UILabel		species;
		UILabel		maxLv;
		UILabel		anger;
		UILabel		angDetail;
		UILabel[]	abilities;
		UILabel		skillDesc;

		public UIParamater(GameObject root)
		{
			attribute		= NGUIUtil.FindChildComponentAll<UISprite>(root, "TipIconSprite", true);
			number			= NGUIUtil.FindChildComponentAll<UILabel> (root, "CharNoValLabel", true);
			species			= NGUIUtil.FindChildComponentAll<UILabel> (root, "FamilyTypeLabel", true);
			maxLv			= NGUIUtil.FindChildComponentAll<UILabel> (root, "MaximalLevelNumberLabel", true);
			anger			= NGUIUtil.FindChildComponentAll<UILabel> (root, "AngerAttackLabel01", true);
			angDetail		= NGUIUtil.FindChildComponentAll<UILabel> (root, "AngerAttackLabel02", true);
			skillDesc		= NGUIUtil.FindChildComponentAll<UILabel> (root, "LeaderSkillDesc", true);

			// Two ability slots, found as AbilityLabel01 and AbilityLabel02; the array length
			// decides how many abilities can be shown.
			abilities = new UILabel[] { null, null };
			for ( int i = 0; i < abilities.Length; ++ i )
			{
				abilities[i] = NGUIUtil.FindChildComponentAll<UILabel> (root, "AbilityLabel"+(i + 1).ToString("00"), true);
			}
		}

		// パラメータセットアップ
		public bool Setup(appCharaParam.Data data)
		{
			// &= on bool does not short-circuit, so every setter runs even after one fails, and
			// the result is true only if all of them succeed.
			bool result = true;
			result &= SetAttribute(data);
			result &= SetCollectionNumber(data);
			result &= SetSpeciesType(data);
			result &= SetMaxLevel(data);
			result &= SetAngerAttack(data);
			result &= SetLeaderSkillDesc(data);
			result &= SetAbilities(data);
			return result;
		}

		// 属性のセット
		public bool SetAttribute(appCharaParam.Data data)
		{
			if ( data == null )
			{
				return false;
			}

			if ( attribute != null )
			{
				attribute.spriteName = appUIUtil.GetAttributeIconName(data.GetAttrType());
				return true;
			}
			return false;
		}

		// 図鑑Noのセット
		public bool SetCollectionNumber(appCharaParam.Data data)
		{
			if ( data == null )
			{
				return false;
			}

			if ( number != null )
			{
				appCollectionParam.Data collection = appCollectionParam.GetData(data.GetIdToLong());
				if(collection != null)
				{
					int no = collection.GetNo ();
					number.text = no.ToString();
					return true;
				}
			}
			return false;
		}

		// 種族のセット
		public bool SetSpeciesType(appCharaParam.Data data)
		{
			if ( data == null )
			{
				return false;
			}

			if ( species != null)
			{
				appCommonParam.SpeciesType type = data.GetSpeciesType();
				species.text = appMessageParam.GetString(appMessageParam.Category.UI, "Unit", "Species", type.ToString());
				return true;
			}
			return false;
		}

		// レベルマックス数
		public bool SetMaxLevel(appCharaParam.Data data)
		{
			if ( data == null )
			{
				return false;
			}

			if ( maxLv != null )
			{
				maxLv.text = data.GetLvMax().ToString();
				return true;
			}
			return false;
		}

		// アンガーアタック
		public bool SetAngerAttack(appCharaParam.Data data)
		{
			if ( data == null )
			{
				return false;
			}

			string words	= string.Empty;
			string detail	= string.Empty;
			if ( anger != null )
			{
				// Both labels are cleared when the anger label is missing or no message set
				// exists.
				appMessageParam.MessageSet set = appMessageParam.GetMessageSet(appMessageParam.Category.CHARA, data.GetId(), "anger");
				if ( set != null )
				{
					words	= set.GetString("name");
					detail	= set.GetString("desc");
				}
			}

			if ( anger != null )
			{
				anger.text		= words;
			}
			if ( angDetail != null )
			{
				angDetail.text	= detail;
			}

			return true;
		}

		public bool SetAbilities(appCharaParam.Data data)
		{
			if ( data == null )
			{
				return false;
			}

			appAbility.Type[] tmpAbilities = data.GetAbilitys();
			if ( abilities == null || abilities.Length <= 0)
			{
				return false;
			}

			// 0なら「なし」を入れる
			if ( tmpAbilities != null )
			{
				// Only abilities that pass IsOpenAbility are listed.
				tmpAbilities = Array.FindAll(tmpAbilities, (appAbility.Type o)=>{ return appAbility.IsOpenAbility(o);} );
			}

			if ( tmpAbilities == null || tmpAbilities.Length <= 0 )
			{
				// With no open abilities, the first slot shows "なし" and the other slots are
				// cleared.
				int count = 0;
				foreach ( UILabel label in abilities ) {
					label.text = ( count++ == 0 )? "なし" : string.Empty;
				}
			}
			else
			{
                // Slots beyond the open abilities are cleared, and abilities beyond the slots are
                // dropped. For example, one ability with two slots fills slot 0 and clears slot 1.
                for (int i = 0; i < abilities.Length; ++i)
                {
                    if (i >= tmpAbilities.Length)
                    {
                        abilities[i].text = string.Empty;
                    }
                    else if (abilities[i] != null)
                    {
                        string words = appMessageParam.GetString(appMessageParam.Category.ABILITY, tmpAbilities[i].ToString(), "base", "name");
                        abilities[i].text   = words;
                    }
                }
			}

			return true;
		}

		// リーダースキル説明
		public bool SetLeaderSkillDesc(appCharaParam.Data data)
		{
			if ( data == null )
			{
				return false;
			}

			if ( skillDesc != null )
			{
				string abilityDesc	= string.Empty;
				string bomDesc		= string.Empty;
				appAbility.Type[] tmpAbilities = data.GetAbilitys();
				if ( tmpAbilities != null )
				{
					// Only the first leader ability found is described.
					appAbility.Type tgtAbi = Array.Find(tmpAbilities, (appAbility.Type o)=>{ return appAbility.IsLeaderAbility(o);} );
					if ( tgtAbi != appAbility.Type.NONE )
					{
						abilityDesc = appMessageParam.GetString(appMessageParam.Category.ABILITY, tgtAbi.ToString(), "base", "desc");
					}
				}
				appCharaParam.Data.BombParam bomParam = data.GetBombParam();
				if ( bomParam != null )
				{
					// The bomb text is looked up with the bomb parameter's buff id as its key.
					bomDesc	= appMessageParam.GetString(appMessageParam.Category.UI, "Braveball", bomParam.GetBufId().ToString(), "message_s");
				}

				// The slash is added whenever the ability text is non-empty. Ability text A and
				// bomb text B give "A/B", while an empty ability text gives just "B".
				string desc = abilityDesc;
				if ( !string.IsNullOrEmpty( desc ) )
				{
					desc += "/";
				}
				desc += bomDesc;

				if ( skillDesc != null )
				{
					skillDesc.text = desc;
				}

				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Keeps the key button sprites and the lock/unlock effect objects in step with a lock flag.
	/// </summary>
	private class UILock
	{
		/// <summary>
		/// Group indices passed to the tween list's GetGroup for the unlock and lock effects.
		/// </summary>
		private readonly int TWEEN_UNLOCK = 4;
		private readonly int TWEEN_LOCK = 5;

		private UISprite on;
		private UISprite off;
		private GameObject locked;
		private GameObject unlocked;
		private bool isLocked;
		private NGUITweenList tweens;

		public UILock( GameObject root, GameObject in_locked, GameObject in_unlocked, NGUITweenList twList, bool isLock )
		{
			on			= NGUIUtil.FindChildComponentAll<UISprite>(root, "Btn_KeySprOn");
			off			= NGUIUtil.FindChildComponentAll<UISprite>(root, "Btn_KeySprOff");
			locked		= in_locked;
			unlocked	= in_unlocked;
			tweens		= twList;

			// The first call runs without animation, so neither effect object is shown at start.
			Set( isLock, false );
		}

		// アクティブを切る
		public bool Set( bool isLock, bool isAnim )
		{
			if ( on != null )
			{
				on.gameObject.SetActive( isLock == true );
			}
			if ( off != null )
			{
				off.gameObject.SetActive( !isLock );
			}

			// An effect object is shown only when animating, and only the one that matches the new
			// state; its tween group is then played.
			if ( locked != null )
			{
				locked.SetActive( isLock && isAnim == true );
				if ( isAnim && locked.activeSelf )
				{
					Play(TWEEN_LOCK);
				}
			}
			if ( unlocked != null )
			{
				unlocked.SetActive( !isLock && isAnim == true);
				if ( isAnim && unlocked.activeSelf )
				{
					Play(TWEEN_UNLOCK);
				}
			}

			isLocked = isLock;

			return isLocked;
		}

		// 演出再生
		private void Play(int tweenGroup)
		{
			// Without a tween list, nothing is played.
			if ( tweens == null )
			{
				return;
			}

			NGUITweenList.Group group = tweens.GetGroup(tweenGroup);
			if ( group != null )
			{
				group.Play(true);
			}
		}
	}
}
