/*
 * Drives a deck-selection screen that shows the player's own decks as horizontally scrolled team
 * pages, with a quest-history deck placed in front when a mission with a quest id opens it.
 * Loading instantiates the prefab and clones one team page and one page marker per deck. It then
 * wraps the cloned objects in the nested UI helper classes and binds every button to a touch
 * event. Opening scrolls to the stored selection and requests a sort state, which reorders members
 * by weapon range behind a swap animation. Member, leader, rental and start taps push other views.
 * The selected deck index, the rented buddy, cached unit ids and a comeback flag survive those
 * trips and decide what is selected and sorted when the view becomes active again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 探索部隊選択ビュー.
/// </summary>
public class appHomeDeckSelectView : sysViewBase
{
	/// <summary>
	/// Tween group ids looked up in the open/close controllers. The loop group plays once the
	/// buttons are built, the done-sort group plays only after a sort that really reordered
	/// members, and the tutorial pair is handed to the tutorial panel's own controller.
	/// </summary>
	private const int TWEEN_LOOP       = 3;
	private const int TWEEN_ARROW_MOVE = 11;
	private const int TWEEN_DONE_SORT  = 20;
	private const int TWEEN_TUTORIAL_OPEN = 30;
	private const int TWEEN_TUTORIAL_CLOSE = 31;

	/// <summary>
	/// UIのイベント.
	/// </summary>
	private enum TouchEvent
	{
		/// <summary>
		/// Each value is registered to a handler in Initialize and bound to buttons in BindEvents;
		/// MAX is only the size passed to touchEvent.Initialize.
		/// </summary>
		RETURN = 0,
		ORGANIZE,
		START,
		PASSWORD,
		LOCK,
		LEFT_ARROW,
		RIGHT_ARROW,
		SET_LEADER,
		FRIEND_RENTAL,
		OWN_UNIT,
		SHOW_STATUS,
		TUTORIAL_CLOSE,
		MAX,
	}

	/// <summary>
	/// 表示モード.
	/// </summary>
	public enum ViewMode
	{
		MISSION = 0,// ミッションで使用. 選択したデッキをシーン移行前に更新する
		ORGANIZE,   // 編成で使用. 選択したデッキの更新をしない

		/// <summary>
		/// MAX is the value m_Mode holds before the constructor stores the real mode.
		/// </summary>
		MAX,
	}

	/// <summary>
	/// リソースパス.
	/// </summary>
	private static readonly string PREFAB_NAME = "Prefabs/UI/Unit/Panel_UnitDeckSelect.prefab";

	private appUIButtonContainer m_BtnContainer = null;
	private appUiOpenCloseController m_OpenClose = null;
	private UIDeckSelectView m_UI = null;

	private UICenterOnChild m_CenterOnChild = null;
	private UIScrollView m_ScrollView = null;
	private UIWrapContent m_ScrollWrap = null;
	/// <summary>
	/// Set in CreateClone when a mission view has a quest id. While true, UI slot 0 is the history
	/// deck and own deck n sits at UI slot n + 1, so every conversion between the two index spaces
	/// adds or subtracts one.
	/// </summary>
	private bool m_IsDeckInHistory = false;
	/// <summary>
	/// Kept in own-deck space: -1 means the history deck, and 0 to ownDeckNum - 1 means an own
	/// deck. Release and OnStart write it to prefs only when it is not negative.
	/// </summary>
	private int m_SelectDeckIndex = 0;
	private string m_QuestId = string.Empty;
	private ViewMode m_Mode = ViewMode.MAX;
	/// <summary>
	/// Set when a tap pushes another view and consumed by StateOpen_Begin, so coming back keeps the
	/// deck the player was on instead of jumping to the history deck.
	/// </summary>
	private bool m_IsComeback = false;
	/// <summary>
	/// Refreshed from appHomeParams every time the view becomes active; while non-null, slot 3 of
	/// every team shows the rented unit instead of the deck's own member.
	/// </summary>
	private appPlayerPrefs.BuddyInfo m_BuddyData = null;
	/// <summary>
	/// Carries the reordered deck from StateSort_Begin to StateSort_End, which applies it to the
	/// current team page and clears it.
	/// </summary>
	private appPlayerPrefs.UserDeckParam m_DeckAfterSort = null;
	/// <summary>
	/// One animation per slot, indexed by the member's position before the sort and reused across
	/// sorts; the length of 4 matches the four member buttons per team.
	/// </summary>
	private UIAnimation[] m_Anims = new UIAnimation[4];
	private BoxCollider2D m_SortingCollider = null;
	/// <summary>
	/// A non-empty list is the only thing that lets StateSort_Begin go past its first check, and it
	/// is filled only in OnOrganize.
	/// </summary>
	private List<long> m_DeckUnitCach = new List<long>(); // 編成画面に遷移する前に利用していたユニットのユニークidを保持
	/// <summary>
	/// True only after StateSort_Begin has actually reordered a deck, so StateSort_End plays the
	/// done tween and saves only in that case; it is reset at the end of every sort.
	/// </summary>
	private bool m_IsDoneSort = false;

	private GameObject m_TutorialRoot = null;
	private appUiOpenCloseController m_TutorialOpenClose = null;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appHomeDeckSelectView(string id, ViewMode mode)
		: base(id)
	{
		// The mode decides whether the history deck, the start button and the rental buttons
		// appear, and whether the stored index is clamped.
		m_Mode = mode;

		// 選択しておいたデッキを抜く
		m_SelectDeckIndex = appPlayerPrefs.selectedDeckIndex;

		// 所持デッキ数を上限にする
		if(mode == ViewMode.ORGANIZE)
		{
			// Organizing has no history slot, so the stored index is clamped to the own decks; for
			// example a stored 5 with 3 decks becomes 2. Mission mode keeps the raw value.
			m_SelectDeckIndex = Mathf.Clamp(m_SelectDeckIndex, 0, appPlayerPrefs.ownDeckNum - 1);
		}
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="controller"></param>
	public override void Initialize(sysViewController controller)
	{
		// Handlers and extra states must be registered before any state runs, because BindEvents
		// and the open/close flow only refer to them by id and name.
		base.Initialize(controller);

		// タッチイベント登録
		touchEvent.Initialize((int)TouchEvent.MAX);
		// All handlers go into group 0 and are keyed by TouchEvent, so the enum value bound to a
		// button is what picks the method below.
		touchEvent.SetProcess(0, TouchEvent.RETURN, OnTouchReturn);
		touchEvent.SetProcess(0, TouchEvent.ORGANIZE, OnOrganize);
		touchEvent.SetProcess(0, TouchEvent.START, OnStart);
		touchEvent.SetProcess(0, TouchEvent.PASSWORD, OnPassward);
		touchEvent.SetProcess(0, TouchEvent.LOCK, OnLock);
		touchEvent.SetProcess(0, TouchEvent.LEFT_ARROW, OnLeftArrow);
		touchEvent.SetProcess(0, TouchEvent.RIGHT_ARROW, OnRightArrow);
		touchEvent.SetProcess(0, TouchEvent.SET_LEADER, OnSetLeader);
		touchEvent.SetProcess(0, TouchEvent.FRIEND_RENTAL, OnFriendRental);
		touchEvent.SetProcess(0, TouchEvent.OWN_UNIT, OnOwnUnit);
		touchEvent.SetProcess(0, TouchEvent.SHOW_STATUS, OnShowStatus);
		touchEvent.SetProcess(0, TouchEvent.TUTORIAL_CLOSE, OnTutorialClose);

		// ステート登録
		m_State.AddState(0, "sort", StateSort_Begin, StateSort_Main, StateSort_End);
		// These names are the strings passed to RequestState; sort and the tutorial states return
		// to the base class's "main" state when they finish.
		m_State.AddState(0, "tutorialOpen", StateTutorialOpen_Begin, StateTutorialOpen_Main, null);
		m_State.AddState(0, "tutorialMain", StateTutorialMain_Begin, StateTutorialMain_Main, StateTutorialMain_End);
		m_State.AddState(0, "tutorialClose", StateTutorialClose_Begin, StateTutorialClose_Main, StateTutorialClose_End);
	}

	/// <summary>
	/// ボタンのセットアップ.
	/// </summary>
	private void SetupButton()
	{
		// The order matters: CreateClone must make the TeamNN objects before CompornentSetup
		// builds UIDeckSelectView from them, SetupCharaInDeck needs m_UI, and BindEvents walks the
		// same cloned names.
		CreateClone();
		CompornentSetup();
		SetupCharaInDeck();
		BindEvents();
		SetObjectsEnable();

		// 編成ボタンが出現する際のアニメを再生
		NGUITweenList.Group group = m_OpenClose.TweenList.GetGroup(TWEEN_LOOP);
		if (group != null)
		{
			// Plays the looping group once the clones' tweens have been added to the list by
			// CreateClone.
			group.Play(true);
		}
	}

	/// <summary>
	/// 複製作製.
	/// </summary>
	private void CreateClone()
	{
		// The quest id is read again here, and a non-empty id in mission mode is what adds the
		// extra history page.
		m_QuestId = appHomeParams.Instance.QuestId;

		// One page per own deck, plus one for history; for example 3 own decks and a quest id give
		// 4 clones named Team01 to Team04.
		int create = appPlayerPrefs.ownDeckNum;
		if(m_Mode == ViewMode.MISSION && string.IsNullOrEmpty(m_QuestId) == false)
		{
			create++;
			m_IsDeckInHistory = true;
		}

		// デッキ情報を複製する
		GameObject original = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Team", true);
		if(original != null)
		{
			GameObject[] clones = appUIUtil.DuplicateObject(original, create);
			for(int i = 0; i < clones.Length; i++)
			{
				// Names use two-digit numbering starting at 01, which is the pattern
				// UIDeckSelectView and BindEvents search for until a name is missing.
				clones[i].name = "Team" + (i + 1).ToString("00");
				clones[i].transform.localPosition = Vector3.right * i;

				// アニメ情報を追加する
				UITweener[] tweens = clones[i].GetComponentsInChildren<UITweener>(true);
				if(tweens != null)
				{
					foreach(UITweener tween in tweens)
					{
						// Adding each clone's tweeners to the open/close list makes the cloned
						// pages animate together with the rest of the view on open and close.
						m_OpenClose.TweenList.AddTweener(tween);
					}
				}
			}
		}

		// デッキの数だけポイントを複製する
		original = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Point", true);
		if (original != null)
		{
			// Markers are cloned with the same count so UIDeckSelectView can pair page i with
			// PointNN where NN is i + 1.
			GameObject[] clones = appUIUtil.DuplicateObject(original, create);
			for (int i = 0; i < clones.Length; i++)
			{
				clones[i].name = "Point" + (i + 1).ToString("00");
				clones[i].transform.localPosition = Vector3.right * i;
			}
		}
	}

	/// <summary>
	/// コンポーネントのセットアップ.
	/// </summary>
	private void CompornentSetup()
	{
		//--------------------------------------------------------------------

		// UI管理クラスの作製
		m_UI = new UIDeckSelectView(m_BtnContainer.RootObject, m_IsDeckInHistory);

		// パスワードのセットアップ
		bool isEnablePassword = appCommon.instance.valueList.GetFieldBool("multi") && appHomeParams.Instance.IsQuest;
		// The password block is shown only for a multi-play quest; which of its two lock objects
		// is shown depends on multiRoomPassEnable, and the stored passcode is written into it in
		// both branches.
		if (isEnablePassword)
		{
			m_UI.Password.Activate();
			if (appPlayerPrefs.multiRoomPassEnable == true)
			{ 
				m_UI.Password.Disable(); 
			}
			else 
			{ 
				m_UI.Password.Enable(); 
			}
			m_UI.Password.SetValue(appPlayerPrefs.multiRoomPasscode);
		}else{ 
			m_UI.Password.Disactivate(); 
		}


		// ミッション名の表示.
		if (appHomeParams.Instance.IsQuest)
		{
			string questName = string.Empty;

			appStageParam.QuestData questData = appStageParam.GetQuestData(m_QuestId);
			if(questData != null)
			{
				questName = questData.GetName();
			}

			// A quest without data or without a name hides the mission label instead of showing an
			// empty one.
			if(string.IsNullOrEmpty(questName))
			{
				m_UI.Mission.Disactivate();
			}
			else
			{
				m_UI.Mission.Activate();
				m_UI.Mission.SetName(questName);
			}
		}
		else
		{
			m_UI.Mission.Disactivate();
		}


		// タイトル表示
		UILabel titleLabel = NGUIUtil.FindChildComponentAll<UILabel>(m_BtnContainer.RootObject, "TitleLabel", true);
		if(titleLabel != null)
		{
			// The message id becomes "title_quest" in mission mode and "title_unit" otherwise.
			string messageID = "title_" + (m_Mode == ViewMode.MISSION ? "quest" : "unit");
			appMessageParam.Message message = appMessageParam.GetMessage(appMessageParam.Category.UI, "Unit", "DeckSelect", messageID);
			if(message != null)
			{
				titleLabel.text = message.GetString();
			}
		}

		//--------------------------------------------------------------------

		// 中心検出
		GameObject scrollView = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "ScrollView", true);
		// The grid under ScrollView carries both the centering and the wrap component, and both
		// are needed for the scroll-to-selection step in StateOpen_Begin.
		Transform center = scrollView != null ? scrollView.transform.FindChild("Grid") : null;
		UICenterOnChild centerOnChild = center != null ? center.GetComponent<UICenterOnChild>() : null;

		if (centerOnChild != null)
		{
			// OnCenter becomes the single place where page changes from swipes and from the arrow
			// buttons update the selection.
			centerOnChild.onCenter = OnCenter;
			m_CenterOnChild = centerOnChild;
		}
		m_ScrollView = scrollView.GetComponent<UIScrollView>();
		m_ScrollWrap = center.GetComponent<UIWrapContent>();

		//--------------------------------------------------------------------
		// ソート情報取得

		m_SortingCollider = NGUIUtil.FindChildComponentAll<BoxCollider2D>(m_BtnContainer.RootObject, "SortingCollider", true);
		// The collider stays off except while a sort animation runs, when it is switched on to
		// block taps.
		if (m_SortingCollider != null)
		{
			m_SortingCollider.enabled = false;
		}

		//----------------------------------------------------------------------------------
		// チュートリアル周り

		GameObject tutorialRoot = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "TeamLuckTutorial", true);
		if (tutorialRoot != null)
		{
			// The tutorial panel starts hidden and is only shown by the tutorialOpen state.
			tutorialRoot.SetActive(false);
			m_TutorialRoot = tutorialRoot;

			// A separate controller lets the tutorial panel open and close with its own tween
			// groups, independent of m_OpenClose.
			appUiOpenCloseController openClose = new appUiOpenCloseController();
			if (openClose != null)
			{
				openClose.Initialize(tutorialRoot, true);
			}
			m_TutorialOpenClose = openClose;
		}
	}

	/// <summary>
	/// デッキ情報のセットアップ.
	/// </summary>
	private void SetupCharaInDeck()
	{
		int teamIndex = 0;//一番最初にクエストとの連動を考慮したデッキ情報を可能性があるので

		// ルームクエスト
		UITeam[] teams = m_UI.Teams;

		if (string.IsNullOrEmpty(m_QuestId) == false)
		{
			// The history deck is looked up by the quest id, repaired, and stored back under that
			// id before it is shown, so prefs and the page hold the same data.
			appPlayerPrefs.UserDeckParam history = appPlayerPrefs.deckData.GetDeck(appHomeParams.Instance.QuestId);

			if (history != null)
			{
				// 必須な情報がそろってるかチェック.
				history.CheckAndRepairData();

				//この時点で保存しておく
				appPlayerPrefs.deckData.ChangeDeck(appHomeParams.Instance.QuestId, history);

				// 履歴のデッキを設定する
				SetupTeamInfo(history, teams[teamIndex++]);
			}
		}

		// 所持デッキ
		appPlayerPrefs.UserDeckParam[] decks = appPlayerPrefs.ownDecks;
		// Own decks fill the team pages after the history page, in prefs order, and teamIndex
		// keeps advancing across both loops.
		for (int i = 0; i < decks.Length; ++i)
		{
			if (decks != null)
			{
				// 必須な情報がそろってるかチェック.
				decks[i].CheckAndRepairData();

				SetupTeamInfo(decks[i], teams[teamIndex++]);
			}
		}

		// レンタルするかどうか
		for(int i = 0; teams != null && i < teams.Length; i++)
		{
			// In mission mode a team shows the rental button when no buddy is set and the own-unit
			// button while one is; organize mode hides both buttons.
			if(m_Mode == ViewMode.MISSION)
			{
				teams[i].SwitchRentalButtons(m_BuddyData == null);
			}
			else if(m_Mode == ViewMode.ORGANIZE)
			{
				teams[i].DeactivateRentalButtons();
			}
		}
	}

	/// <summary>
	/// ビューワーに関するイベントの作製.
	/// </summary>
	private void BindEvents()
	{
		// チームリスト以外のボタンは1つだけなので固定でイベント割り振り
		m_BtnContainer.BindButtonToEvent("Btn_Return",      TouchEvent.RETURN);
		m_BtnContainer.BindButtonToEvent("Btn_Start",       TouchEvent.START);
		m_BtnContainer.BindButtonToEvent("Btn_Password",    TouchEvent.PASSWORD);
		m_BtnContainer.BindButtonToEvent("Btn_Lock",        TouchEvent.LOCK);
		m_BtnContainer.BindButtonToEvent("Btn_ArrowLeft",   TouchEvent.LEFT_ARROW);
		m_BtnContainer.BindButtonToEvent("Btn_ArrowRight",  TouchEvent.RIGHT_ARROW);
		m_BtnContainer.BindButtonToEvent("LuckTutorial_Btn", TouchEvent.TUTORIAL_CLOSE);

		UIButton button = null;

		// [Prefabパスの仕様](== (プリフィックス + 番号2桁) の名前にする)
		int teamIndex = 1;
		// NOTE: 0番目はクエストボタンにする可能性があるフラグ
		int deckIndex = m_IsDeckInHistory ? -1 : 0;
		// The loop walks Team01, Team02, and so on until a name is missing, so it covers exactly
		// the pages CreateClone made.
		GameObject deck = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Team" + teamIndex.ToString("00"), true);
		while (deck != null)
		{
			// チームの4回はボタンの設定を行う
			for (int i = 0; i < 4; ++i)
			{
				GameObject obj = NGUIUtil.FindChildAll(deck, "btn_deck" + (i + 1).ToString(), true);

				if (obj != null)
				{
					// キャラパラメータ変更
					button = obj.GetComponent<UIButton>();
					if(button != null)
					{
						// A tap on a member raises ORGANIZE and a hold raises SHOW_STATUS. Both
						// messages carry deckIndex and charaIndex; for example, with history
						// present, slot 2 on Team01 carries deckIndex -1 and charaIndex 2.
						NGUIButtonHoldExtention extend = m_BtnContainer.BindHoldButtonToEvent(button, TouchEvent.ORGANIZE);
						if(extend != null)
						{
							// 長押しでステータス表示イベントのオブジェクト生成
							extend.SetHoldEvent("deckSelect", TouchEvent.SHOW_STATUS);
							// それぞれのイベント用のインデックス情報を管理するインスタンスに登録する
							extend.values.SetField("deckIndex", deckIndex);
							extend.values.SetField("charaIndex", i);
						}
					}

					// リーダー変更
					button = NGUIUtil.FindChildComponentAll<UIButton>(obj, "btn_LeaderChange", true);
					if(button != null)
					{
						// Only the member slot is stored for the leader button, because
						// OnSetLeader always acts on the current team.
						UIButtonViewMessage message = m_BtnContainer.BindButtonToEvent(button, TouchEvent.SET_LEADER);
						if(message != null)
						{
							// キャラのインデックスを保持させておく
							message.values.SetField("charaIndex", i);
						}
					}
				}
			}

			//---------------------------------------------------------------

			// 助っ人ボタン
			button = NGUIUtil.FindChildComponentAll<UIButton>(deck, "btn_FriendRental", true);
			if (button != null)
			{
				// Rental and own-unit buttons carry no index; their handlers act on the view state
				// rather than on one page.
				m_BtnContainer.BindButtonToEvent(button, TouchEvent.FRIEND_RENTAL);
			}

			// 助っ人解除ボタン
			button = NGUIUtil.FindChildComponentAll<UIButton>(deck, "btn_OwnUnit", true);
			if (button != null)
			{
				m_BtnContainer.BindButtonToEvent(button, TouchEvent.OWN_UNIT);
			}

			//---------------------------------------------------------------

			deck = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Team" + (++teamIndex).ToString("00"), true);

			// 履歴がある場合は-1からスタート.
			deckIndex++;
		}
	}

	/// <summary>
	/// Shows the password button only for a mission in multi play, and the start button only in
	/// mission mode.
	/// </summary>
	private void SetObjectsEnable()
	{
		UIButton button = null;

		// ルームクエストかどうか
		button = m_BtnContainer.GetSearchButton("Btn_Password");
		if (button != null)
		{
			bool isRoom = false;
			if(m_Mode == ViewMode.MISSION && appCommon.instance.valueList.GetFieldBool("multi"))
			{
				isRoom = true;
			}
			button.gameObject.SetActive(isRoom);
		}

		RefreshLockSprite();

		// ミッションから開いたデッキか
		button = m_BtnContainer.GetSearchButton("Btn_Start");
		if(button != null)
		{
			button.gameObject.SetActive(m_Mode == ViewMode.MISSION);
		}
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	public override void Update()
	{
		// m_UI is null until the load state builds it, so the update skips it before then.
		base.Update();

		if(m_UI != null)
		{
			m_UI.Update();
		}
	}

	/// <summary>
	/// 解放処理.
	/// </summary>
	public override void Release()
	{
		// UI管理クラスの破棄
		if (m_BtnContainer != null)
		{
			// The release order is fixed: the UI objects are released, the buddy is dropped from
			// the shared params, and the selection is saved. Choosing the history deck (-1) is not
			// saved, so the next open falls back to the last own deck.
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}

		// UI管理クラスの解放
		if(m_UI != null)
		{
			m_UI.Release();
			m_UI = null;
		}

		// 助っ人情報をリセット
		appHomeParams.Instance.BuddyData = null;

		// 選択してあるデッキの情報を保存しておく
		if(m_SelectDeckIndex >= 0)
		{
			appPlayerPrefs.selectedDeckIndex = m_SelectDeckIndex;
			appPlayerPrefs.SavePlayer();
		}

		base.Release();

		// キャラアイコンアトラス開放
		appUIAtlasContainer.instance.Unload("atlas_charactericondivision");
	}

	//============================================================
	// ステートメソッド.
	//============================================================

	/// <summary>
	/// ロードステートの開始.
	/// </summary>
	/// <param name="state">ステート制御情報.</param>
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// キャラアイコンアトラスロード
		appUIAtlasContainer.instance.AtlasLoad("atlas_charactericondivision", true);
		// Starts the icon atlas load and shows a loading indicator only if none exists;
		// StateLoad_End removes it.
		if(NGUILoading.HasInstance() == false)
		{
			NGUILoading.Create("loading", false);
		}
	}

	/// <summary>
	/// ロードステートの更新.
	/// </summary>
	/// <param name="state">ステート制御情報.</param>
	protected override void StateLoad_Main(sysStateMachine state)
	{
		// The steps are: proc 0 waits for the atlas and requests the prefab, 10 waits for the
		// request, 20 builds and sets up the view, and 30 waits until every icon is ready before
		// the base load state continues.
		switch (state.proc)
		{
		case 0:
			if (appUIAtlasContainer.instance.IsBusy() == false)
			{
				// UIプレハブのロード.
				m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, PREFAB_NAME));
				// Steps move in tens; a step that does not advance proc simply repeats on the next
				// update.
				state.proc = 10;
			}
			break;
		case 10:
			if (m_Requests.IsBusy() == true)
			{
				break;
			}
			state.proc = 20;
			break;

		case 20:
			// 読みこんだプレハブをもとに生成して、データ割り振る
			sysAssetLoader.RequestInfo request = m_Requests.Get(GetId());
			if (request != null)
			{
				// UIボタン管理の作製.
				m_BtnContainer = appUIUtil.SetupButtonContainer(request, GetId());

				// オープンクローズ制御処理作製
				m_OpenClose = new appUiOpenCloseController();
				// The controller collects the tweens under the root, and CreateClone later adds
				// the cloned pages' tweens to the same list.
				m_OpenClose.Initialize(m_BtnContainer.RootObject);

				// オープン前の初期化
				NGUITweenList.Group group = m_OpenClose.TweenList.GetGroup(appUiOpenCloseController.OPEN_TWEEN_GROUP_ID);
				if (group != null)
				{
					// Rewinding the open tweens and sampling them at time 0 puts every panel in
					// its pre-open pose, so nothing shows in its final position before Open runs.
					foreach (UITweener tween in group.tweens)
					{
						tween.ResetToBeginning();
						tween.Sample(0.0f, false);
					}
				}
			}

			SetupButton();

			state.proc = 30;
			break;

		case 30:
			m_UI.Update();
			// Icons load asynchronously, so m_UI.Update is pumped here until each team reports its
			// icons are set up.
			if(m_UI.IsIconSetuped())
			{
				base.StateLoad_Main(state);
			}
			break;
		}
	}

	/// <summary>
	/// ロードステートの終了.
	/// </summary>
	/// <param name="state">ステート制御情報.</param>
	protected override void StateLoad_End(sysStateMachine state)
	{
		if(NGUILoading.HasInstance() == true)
		{
			NGUILoading.Destroy();
		}
	}

	/// <summary>
	/// オープンステートの開始.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		//------------------------------------------------------------

		// いままで選択してあったデッキが何かによって挙動が変わる
		bool isHistorySelected = true;
		// isScroll ends up true unless a history deck with at least one valid member exists; in
		// that case the page is left at slot 0, which is the history page.
		bool isScroll = false;

		// 履歴が存在しているか、先の所持デッキを考慮する.
		if(m_IsDeckInHistory)
		{
			appPlayerPrefs.UserDeckParam history = appPlayerPrefs.deckData.GetDeck(m_QuestId);
			// 存在していなければ、いままで選択してそのインデックスを考慮する必要あり
			if(history == null || history.GetValidMemberCount() <= 0)	// 以前1人以上選択してたかをチェック
			{	
				isScroll = true;
			}
		}
		else
		{
			// 履歴がなければ考慮する必要あり
			isScroll = true;
		}


		// The distance is measured in own-deck steps from the current UI slot and then corrected
		// by one for the history page. For example, a selected deck of 2, a current slot of 0 and
		// a history page give a move of 3 item widths to the left.
		int scrollIndex = m_SelectDeckIndex - m_UI.CurrentIndex;
		if(isScroll && m_ScrollView != null && m_ScrollWrap != null)
		{
			// 履歴が存在しているときだけ+1する(1は履歴の分)
			if(m_IsDeckInHistory == true)
			{
				scrollIndex++;
			}
			// スクロールさせるよ
			m_ScrollView.MoveRelative(m_ScrollWrap.itemSize * Vector3.left * scrollIndex);
		}


		//---------------

		//値の更新
		int selectIndex = m_SelectDeckIndex;

		//　有効な履歴があり、別画面から初めて遷移してきたときは履歴のデッキを選択する
		bool selectHistory = true;
		// All four conditions must hold to select history: a history page exists, the history has
		// members, no unit cache from a deck edit exists, and the view was not reopened after a
		// tap-driven transition.
		selectHistory = selectHistory && (m_IsDeckInHistory == isHistorySelected);					// 先頭ページを履歴データ表示しているか
		selectHistory = selectHistory && (isScroll == false);										// 履歴データが存在し、スクロールさせる必要がない場合
		selectHistory = selectHistory && (m_DeckUnitCach == null || m_DeckUnitCach.Count <= 0);	// キャッシュがないか
		selectHistory = selectHistory && (m_IsComeback == false);									// 別画面から遷移したか
		// The flag is consumed here so only the first open after a transition is affected.
		m_IsComeback = false;

		if(selectHistory)
		{
			// -1 is the own-deck index that stands for the history deck.
			selectIndex = -1;
		}

		// The label is set from the own-deck index, where -1 shows the history text, while
		// SetCurrent below needs the UI slot, hence the +1 shift in between.
		m_UI.SetCurrentDeck(selectIndex, 0);
		m_SelectDeckIndex = selectIndex;
		// UIの表示上は履歴の分がずれる
		if(m_IsDeckInHistory)
		{
			selectIndex++;
		}

		// SetCurrent also refreshes the page markers and the life, speed and luck totals for the
		// chosen team.
		m_UI.SetCurrent(selectIndex, m_BuddyData);
		UIButton button = m_BtnContainer.GetSearchButton("Btn_Start");
		if(button != null)
		{
			// Start is enabled with one or more active members, although OnStart still refuses
			// fewer than four and shows an alert instead.
			button.isEnabled = m_UI.Current.GetCharaNum() > 0;
		}

		// オープン完了アニメ
		NGUITweenList.Group group = m_OpenClose.TweenList.GetGroup(appUiOpenCloseController.OPENED_TWEEN_GROUP_ID);
		if(group != null)
		{
			// The opened group plays alongside the open sequence that StateOpen_Main starts.
			group.Play(true);
		}

		// 後ろの背景を表示する
		sysViewLayer layer = viewController.GetLayer("homeMain");
		// The home background is switched on behind this view while it opens; the quest top
		// background is hidden a step later.
		if(layer != null)
		{
			appHomeMainView view = layer.GetView<appHomeMainView>();
			if(view != null)
			{
				view.SetBackgroundActive(true);
			}
		}
	}

	/// <summary>
	/// オープンステートの更新.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateOpen_Main(sysStateMachine state)
	{
		// The steps are: proc 0 waits for the home background, 10 hides the quest top background
		// and resets the timer, 20 waits just over 0.1 s before opening, and 30 waits for the open
		// to finish.
		switch(state.proc)
		{
		// 背景のオープン待ち
		case 0:
			appHomeMainView mainView = viewController.GetView("homeMain") as appHomeMainView;
			// A missing home view is treated as already opened, so the sequence cannot stall here.
			if(mainView == null || mainView.isBackOpened) { state.proc = 10; }
			break;

		case 10:
			appHomeQuestTop top = viewController.GetView("questTop") as appHomeQuestTop;
			if(top != null) { top.SetBackgroundActive(false); }
			state.proc = 20;
			// The timer is reset here so the 0.1 s delay in step 20 counts from this moment.
			state.time = 0;
			break;

		// オープン
		case 20:
			// ウィンドウ展開のタイミングを少しずらします
			if(state.time > 0.1f)
			{
				m_OpenClose.Open();
				state.proc = 30;
			}
			break;

		case 30:
			if(m_OpenClose.IsOpened)
			{
				// ホームにいるキャラを現在のデッキと同じ物にする
				appHomeMainView view = appHomeMainView.GetHomeMainView();
				if(view != null)
				{
					int index = m_SelectDeckIndex;
					// The history index -1 and indexes past the own decks are skipped, so the home
					// characters only follow own decks.
					if(index >= 0 && index < appPlayerPrefs.ownDeckNum)
					{
						view.RefreshCurrentDeckCharaLoad(appPlayerPrefs.ownDecks[index]);
					}
				}

				// 開き終わったタイミングでソート
				m_State.RequestState("sort");
				// No case handles proc 100, so once the sort is requested nothing more runs in
				// this state.
				state.proc = 100;
			}
			break;
		}
	}

	/// <summary>
	/// オープンステートの終了.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateOpen_End(sysStateMachine state)
	{
		// The base class reads these flags to know that the open or close sequence has finished.
		m_OpenEnd = true;
	}

	/// <summary>
	/// クローズステートの開始.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateClose_Begin(sysStateMachine state)
	{
		// Closing plays the controller's close tweens; StateClose_Main then waits for them.
		m_OpenClose.Close();
	}

	/// <summary>
	/// クローズステートの更新.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateClose_Main(sysStateMachine state)
	{
		if(m_OpenClose.IsClosed)
		{
			m_State.RequestState("idle");
		}
	}

	/// <summary>
	/// クローズステートの終了.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateClose_End(sysStateMachine state)
	{
		m_CloseEnd = true;
	}

	/// <summary>
	/// メインステートの開始.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateMain_Begin(sysStateMachine state)
	{
		// The tutorial check runs each time the main state starts, so it keeps reappearing until
		// StateTutorialClose_End stores the flag.
		base.StateMain_Begin(state);

		// 遷移してメインに移行する度にチェック
		bool isDisplayed = appPlayerPrefs.isTeamLuckTutorialDisplayed;
		if (isDisplayed == false)
		{
			// まだチュートリアルを見ていないのでオープン
			state.RequestState("tutorialOpen");
		}
	}

	/// <summary>
	/// ソートステートの開始.
	/// </summary>
	private void StateSort_Begin(sysStateMachine state)
	{
		// With no cached units from a deck edit there is nothing to reorder, so the sort is
		// skipped and the view goes straight to main.
		if (m_DeckUnitCach == null || m_DeckUnitCach.Count <= 0)
		{
			m_IsDoneSort = false;

			// ソート情報がなければ、なにもせずにデッキソートをやめる
			state.RequestState("main");
			return;
		}

		//-----------------------------------------------------
		// ソート順比較用ソート

		// ソート前ユニットデータ配列
		appNetworkElement.DataChara[] catchDatas = new appNetworkElement.DataChara[0];


		// 所属ユニットデータ取得
		List<appNetworkElement.DataChara> unitDatas = new List<appNetworkElement.DataChara>();

		// The sort always works on the currently shown team and changes its deck object in place.
		UITeam currentUITeam = m_UI.Current;
		appPlayerPrefs.UserDeckParam decks = (currentUITeam != null) ? currentUITeam.Deck : null;

		// With a buddy, the slot at index 3 holds the rental and stays last; its parameter is set
		// aside and put back after the reorder.
		bool isBuddy = !(m_BuddyData == null);
		appPlayerPrefs.UserDeckParam.MemberParam buddyParam = null;

		// Every slot is read, and empty slots are skipped, so they are never handed to the sort.
		for (int i = 0; decks != null && i < decks.count; ++i)
		{
			// バディは最後尾固定
			if(isBuddy && (i >= 3))		//スロットは　+1している.
			{
				// バディはあとから足す際に追加
				buddyParam = decks.GetParam(i);
				// The buddy slot parameter is kept and skipped so it takes no part in the order
				// check or the sort.
				continue;
			}

			appPlayerPrefs.UserDeckParam.MemberParam memberParam = decks.GetParam(i);
			if (memberParam != null && memberParam.isValid)
			{
				appNetworkElement.DataChara unitData;
				// Only members whose character data is found take part; a member without data is
				// dropped from the rebuilt deck below.
				if (appPlayerPrefs.TryGetCharaData(memberParam.id, out unitData))
				{
					// 別クラスインスタンスになっているので、アイコン参照が崩れないように注意
					unitDatas.Add(unitData);
				}
			}
		}


		// 武器種が種類豊富じゃなければ、ソートしない
		bool isDoneSort = false;

		// ソート対象があるか確認(上が遠距離で、下が近距離なら並び替えの効果はない)
		appCommonParam.RangeType currentMaxType = appCommonParam.RangeType.NONE;

		// The loop walks the members in slot order and tracks the largest range value seen. A drop
		// below that value means the members are out of range order, so a sort is worth doing; if
		// the values never fall, the deck is left as is.
		for (int i = 0; i < unitDatas.Count; ++i)
		{
			// IDが存在しないものは弾く
			if(appNetworkUtil.IsValidServerId(unitDatas[i].id) == false) { continue; }

			// パラメータがないものは存在しないので弾く
			appCharaParam.Data charaData = appCharaParam.GetData(unitDatas[i].char_id);
			if(charaData == null) { continue; }

			// 種別を拾ってくる
			appCommonParam.RangeType rengeType = appCommonParam.GetRangeType(charaData.GetWeaponType());

			// 一度でもソート順が前後逆になっていれば、ソートを試みる
			if((int)rengeType < (int)currentMaxType)
			{
				// One inversion is enough to decide, so the scan stops at the first one.
				isDoneSort = true;
				break;
			}

			currentMaxType = rengeType;
		}
		
		if(isDoneSort == false)
		{
			m_IsDoneSort = false;

			// ソートを行わない判定の場合はスルーする
			state.RequestState("main");
			return;
		}

		//--------------------------------------------------------------------------------
		// ソート順取得

		// ソートの比較関数
		System.Comparison<appNetworkElement.DataChara> comparison = delegate(appNetworkElement.DataChara a, appNetworkElement.DataChara b)
		{
			// Members whose parameter root is not character data compare as equal.
			appCharaParam.Data aParam = a.param.root as appCharaParam.Data;
			appCharaParam.Data bParam = b.param.root as appCharaParam.Data;

			if(aParam == null) { return 0; }
			if(bParam == null) { return 0; }
			
			// The key is range value × 1000 plus the position before the sort, so members keep
			// their old relative order within one range. For example, range value 2 at old slot 1
			// gives key 2001, which sorts after range value 1 at old slot 2 (key 1002).
			int ao = (int)appCommonParam.GetRangeType(aParam.GetWeaponType()) * 1000;
			int bo = (int)appCommonParam.GetRangeType(bParam.GetWeaponType()) * 1000;

			ao += System.Array.FindIndex(catchDatas, (o) => { return (o.id == a.id); } );
			bo += System.Array.FindIndex(catchDatas, (o) => { return (o.id == b.id); } );

			// catchDatas is captured by the delegate and reassigned just before Sort runs, so
			// FindIndex sees the pre-sort order.
			return ao.CompareTo(bo);
		};
		
		// ソートのため、元を保持しておく
		catchDatas = unitDatas.ToArray();
		// The copy must be taken before the sort, because the sort reorders unitDatas in place.
		unitDatas.Sort(comparison);

		// ソート順の反映
		if (decks != null)
		{
			// リーダー情報を積む
			appPlayerPrefs.UserDeckParam.MemberParam leaderData = decks.GetLeaderParam();

			// The deck is rebuilt in the new order, and the leader follows its unit id, so
			// leadership moves with the unit rather than staying on a slot.
			decks.Clear();
			for (int i = 0; i < unitDatas.Count; ++i)
			{
				decks.Add(i, unitDatas[i].id);

				if (leaderData != null && leaderData.id == unitDatas[i].id)
				{
					decks.SetLeader(i);
				}
			}

			// When the deck had no leader, slot 0 becomes leader after the rebuild.
			if (leaderData == null)
			{
				decks.SetLeader(0);
			}

			// The set-aside buddy parameter is put back into slot 3, so the rental stays in the
			// last slot.
			if(isBuddy && buddyParam != null)
			{
				// バディはスロット3に足す
				decks.Add(3, buddyParam);
			}
		}

		//--------------------------------------------------------------

		m_DeckAfterSort = decks;

		//--------------------------------------------------------------

		GameObject root = currentUITeam.Root;
		// For each pre-sort slot i, the member's new position decides the target: btn_deck(i + 1)
		// is animated toward RootNN for its new slot. For example, a unit moving from slot 0 to
		// slot 2 travels from btn_deck1 to Root03.
		for(int i = 0; catchDatas != null && i < catchDatas.Length; i++)
		{
			int index = unitDatas.FindIndex((o) => { return o.id == catchDatas[i].id; });

			// 入れ替わる開始ポイントと終了ポイントを保持し、アニメができるようにしておく
			GameObject start = NGUIUtil.FindChildAll(root, "btn_deck" + (i + 1).ToString());
			GameObject end   = NGUIUtil.FindChildAll(root, "Root" + (index + 1).ToString("00"));
			if(start == null || end == null) { continue; }

			// Animations are created on first use and reset on later sorts, so each slot's object
			// is reused.
			if(m_Anims[i] == null)
			{
				m_Anims[i] = new UIAnimation();
				m_Anims[i].Initialize(start.transform, end.transform);
			}
			else
			{
				m_Anims[i].Reset(start.transform, end.transform);
			}
		}

		// 入れ替え対象がいる場合はいったん全ての助っ人ボタンを非表示にする
		if(currentUITeam != null)
		{
			// The rental buttons are hidden during the animation; StateSort_End shows them again
			// according to the mode.
			currentUITeam.DeactivateRentalButtons();
		}

		// この区間にボタンの連打をとめておく
		if (m_SortingCollider != null)
		{
			// The collider is switched on for the whole animation so taps cannot start another
			// transition midway.
			m_SortingCollider.enabled = true;
		}

		// Setting the flag here tells StateSort_End to play the done tween and save.
		m_IsDoneSort = true;

		// SEの再生
		appSoundManager.instance.PlaySE("screenFlick");
	}

	/// <summary>
	/// ソートステートの更新.
	/// </summary>
	private void StateSort_Main(sysStateMachine state)
	{
		// The sort finishes once no animation is still in its move state; empty slots and
		// animations left idle by an earlier sort count as finished.
		bool isDone = true;
		for (int i = 0; m_Anims != null && i < m_Anims.Length; ++i)
		{
			if (m_Anims[i] == null) { continue; }

			m_Anims[i].Update();
			if (m_Anims[i].IsMove)
			{
				isDone = false;
				continue;
			}
		}

		// 全てのソート完了判定を取ったらすぐ終了
		if (isDone)
		{
			state.RequestState("main");
		}
	}

	/// <summary>
	/// ソートステートの終了.
	/// </summary>
	private void StateSort_End(sysStateMachine state)
	{
		// アニメで動かした位置を元に戻す
		for (int i = 0; m_Anims != null && i < m_Anims.Length; ++i)
		{
			// The buttons are moved back because SetupTeamInfo then writes the sorted data into
			// the slots in place, which finishes the visual swap.
			if (m_Anims[i] != null)
			{
				m_Anims[i].PositionReset();
			}
		}

		// The sorted deck is applied to the current team page, and the reference is then dropped
		// so a later sort starts clean.
		if(m_DeckAfterSort != null)
		{
			SetupTeamInfo(m_DeckAfterSort, m_UI.Current);
		}
		m_DeckAfterSort = null;

		// 全Gridをリロード
		UIGrid[] grids = m_BtnContainer.RootObject.GetComponentsInChildren<UIGrid>(true);
		// Every grid is repositioned because the leader and ability rows may have changed size
		// with the new members.
		for(int i = 0; grids != null && i < grids.Length; i++)
		{
			grids[i].Reposition();
		}

		// 助っ人ボタンの表示状態を戻す
		UITeam team = m_UI.Current;
		if(team != null)
		{
			// The rental button state follows the same mode rule as in SetupCharaInDeck, since the
			// sort hid both buttons.
			if(m_Mode == ViewMode.MISSION)
			{
				team.SwitchRentalButtons(m_BuddyData == null);
			}
			else if(m_Mode == ViewMode.ORGANIZE)
			{
				team.DeactivateRentalButtons();
			}
		}

		// ボタン再操作不可区間終了
		if (m_SortingCollider != null)
		{
			// Taps are allowed again once the swap is finished.
			m_SortingCollider.enabled = false;
		}

		// セーブ処理
		if(m_IsDoneSort)
		{
			// The tween and the save happen only when a reorder really took place.
			NGUITweenList.Group group = m_OpenClose.TweenList.GetGroup(TWEEN_DONE_SORT);
			if(group != null)
			{
				group.Play(true);
			}

			appPlayerPrefs.SavePlayer();
		}
		m_IsDoneSort = false;
	}

	//----------------------------------------------------------------------------------

	/// <summary>
	/// チュートリアル開始.
	/// </summary>
	private void StateTutorialOpen_Begin(sysStateMachine state)
	{
		// 表示から入る
		if (m_TutorialRoot != null)
		{
			// The panel object is activated first so its open tweens have something to play on.
			m_TutorialRoot.SetActive(true);
		}

		// 開く
		if (m_TutorialOpenClose != null)
		{
			// The panel opens with its own tween group, separate from the view's open sequence.
			m_TutorialOpenClose.Open(TWEEN_TUTORIAL_OPEN);
		}

		// SEの再生
		appSoundManager.instance.PlaySE("btnNext", 1.0f);
	}

	/// <summary>
	/// チュートリアル更新.
	/// </summary>
	private void StateTutorialOpen_Main(sysStateMachine state)
	{
		// The tutorial waits until the panel is fully open before input is enabled in
		// tutorialMain.
		if (m_TutorialOpenClose != null && m_TutorialOpenClose.IsOpened)
		{
			state.RequestState("tutorialMain");
		}
	}


	/// <summary>
	/// チュートリアル待機開始.
	/// </summary>
	private void StateTutorialMain_Begin(sysStateMachine state)
	{
		//入力を有効に
		OnInputEnable();
	}

	/// <summary>
	/// チュートリアル待機更新.
	/// </summary>
	private void StateTutorialMain_Main(sysStateMachine state)
	{
	}

	/// <summary>
	/// チュートリアル待機終了.
	/// </summary>
	private void StateTutorialMain_End(sysStateMachine state)
	{
		//入力を無効に
		OnInputDisable();
	}

	/// <summary>
	/// チュートリアル終了開始.
	/// </summary>
	private void StateTutorialClose_Begin(sysStateMachine state)
	{
		// 閉じる
		if (m_TutorialOpenClose != null)
		{
			// Input is disabled by StateTutorialMain_End before the close tweens start.
			m_TutorialOpenClose.Close(TWEEN_TUTORIAL_CLOSE);
		}
	}

	/// <summary>
	/// チュートリアル終了更新.
	/// </summary>
	private void StateTutorialClose_Main(sysStateMachine state)
	{
		if (m_TutorialOpenClose != null && m_TutorialOpenClose.IsClosed)
		{
			// The view returns to main; StateMain_Begin runs again but finds the tutorial flag
			// set.
			state.RequestState("main");
		}
	}

	/// <summary>
	/// チュートリアル終了終了.
	/// </summary>
	private void StateTutorialClose_End(sysStateMachine state)
	{
		// 非表示にする
		if (m_TutorialRoot != null)
		{
			// The panel is hidden again after closing, matching its state from CompornentSetup.
			m_TutorialRoot.SetActive(false);
		}

		// チュートリアル済みフラグセット
		appPlayerPrefs.isTeamLuckTutorialDisplayed = true;
		// The displayed flag is saved with the options, so the tutorial opens only until it has
		// been closed once.
		appPlayerPrefs.SaveOption();
	}

	//============================================================
	// コールバック状態.
	//============================================================

	/// <summary>
	/// 中心にオブジェクトが来た時のコールバック.
	/// </summary>
	/// <param name="center"></param>
	private void OnCenter(GameObject center)
	{
		// The center callback can fire before m_UI exists, while the scroll view initializes, so
		// it returns early then.
		if (m_UI == null) { return; }

		// いままで選んでたデッキインデックスと比較
		int centerIndex = m_UI.GetIndex(center);
		// GetIndex returns -1 for an object that is not a team root, and GetTeam then returns
		// null, so the start button is left unchanged.
		UITeam centerTeam = m_UI.GetTeam(centerIndex);
		if(centerTeam != null)
		{
			// The centered page becomes current, which also refreshes the page markers and the
			// team totals.
			m_UI.SetCurrent(centerIndex, m_BuddyData);

			int charaNum = centerTeam.GetCharaNum();
			UIButton button = m_BtnContainer.GetSearchButton("Btn_Start");
			if(button != null)
			{
				button.isEnabled = charaNum > 0;
			}
		}


		// The previous index is kept so the home refresh and the sound play only when the deck
		// really changed.
		int beforeDeckIndex = m_SelectDeckIndex;

		//変数に反映
		m_SelectDeckIndex = centerIndex;
		// UI slot to own-deck index: with history, slot 0 becomes -1 and slot 3 becomes 2; without
		// history the two are equal.
		if(m_IsDeckInHistory)
		{
			// UIの選択スロットは履歴分を0としているので、インデックスをずらす
			m_SelectDeckIndex--;
		}

		// UI情報の更新
		m_UI.SetCurrentDeck(m_SelectDeckIndex, 0);

		// 一つ前との状態と違っている場合はSE
		if(beforeDeckIndex != m_SelectDeckIndex)
		{
			// ホーム画面でいるキャラクタを変更する(ただしデッキ編成のときは現在のインデックスを超過してる場合がある)
			if(m_SelectDeckIndex >= 0 && m_SelectDeckIndex < appPlayerPrefs.ownDeckNum)
			{
				// Only own decks are shown on the home screen; the history deck (-1) and
				// out-of-range values skip the refresh.
				appHomeMainView view = appHomeMainView.GetHomeMainView();
				if(view != null)
				{
					view.RefreshCurrentDeckCharaLoad(appPlayerPrefs.ownDecks[m_SelectDeckIndex]);
				}
			}

			// SEの再生
			appSoundManager.instance.PlaySE("btnNext", 1.0f);
		}
	}

	/// <summary>
	/// 戻る処理.
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	protected override bool OnTouchReturn(sysEventController.Message msg)
	{
		// Every transition handler first checks that the current view is of this type, so taps
		// that reach this view while another one is on top do nothing.
		appHomeDeckSelectView view = viewController.GetCurrentView<appHomeDeckSelectView>();
		if(view == null) { return false; }

		// SEの再生
		appSoundManager.instance.PlaySE("btnBack");

		// 助っ人情報をリセットさせておく
		appHomeParams.Instance.BuddyData = null;

		// The shared buddy is cleared before the base return, so leaving the screen drops the
		// rental.
		return base.OnTouchReturn(msg);
	}

	/// <summary>
	/// デッキ編成に移行.
	/// </summary>
	/// <returns></returns>
	private bool OnOrganize(sysEventController.Message msg)
	{
		// このビューにいるか、このビューが握っているかチェック
		appHomeDeckSelectView view = viewController.GetCurrentView<appHomeDeckSelectView>();
		if(view == null) { return false; }

		sysValue param = null;
		if(msg.valueList.TryGetField("deckIndex", out param))
		{
			int deckIndex = param.v_int;
			// The member buttons sit above the buddy slot, so a tap on slot 3 while a buddy is set
			// removes the rental and goes straight to the rental screen instead of the editor.
			int charaIndex = msg.valueList.GetFieldInt("charaIndex");

			// バディの上部にオーガナイズボタンを入れている仕様なので、インデックスが固定となる
			if(m_BuddyData != null && charaIndex == 3)
			{
				// レンタル状態の解除
				m_BuddyData = null;
				appHomeParams.Instance.BuddyData = null;	// 助っ人情報を解除する

				// The same message is passed on, and OnFriendRental repeats the current-view check
				// before pushing the rental view.
				OnFriendRental(msg);
			}
			else
			{
				// SEの再生
				appSoundManager.instance.PlaySE("btnNext");

				// 助っ人情報も渡す
				appHomeParams.Instance.BuddyData = m_BuddyData;

				// タップされた対象のデータを保持しておく
				long charaId = 0;
				UITeam targetTeam = m_UI.Current;
				UIChara targetChara = (targetTeam != null) ? targetTeam.GetChara(charaIndex) : null;
				if(targetChara != null)
				{
					// An inactive slot sends id 0, so the editor receives the slot index without a
					// selected unit.
					charaId = (targetChara.IsActive) ? targetChara.CharaDataIcon.dataId : 0;
				}

				// キャッシュ情報更新
				m_SelectDeckIndex = deckIndex;

				// 遷移先に飛ばす値を保持
				appHomeParams.Instance.SelectIdInDeck = charaId;
				appHomeParams.Instance.SelectIdxInDeck = charaIndex;
				appHomeParams.Instance.DeckIndex = deckIndex;
				// A negative deck index means the history deck, and the flag passed to the editor
				// is derived from that.
				appHomeParams.Instance.IsDeckInHistory = (deckIndex < 0);



				//いままでのユニット情報を保存しておく
				m_DeckUnitCach.Clear();
				// The unit ids are cached in slot order for active slots; a non-empty cache later
				// lets StateSort_Begin run when this view opens again.
				for(int i = 0; targetTeam != null && i < targetTeam.GetCharaNum(); i++)
				{
					targetChara = targetTeam.GetChara(i);
					if(targetChara == null) { continue; }

					m_DeckUnitCach.Add(targetChara.CharaDataIcon.dataId);
				}

				// デッキ編成へ
				appHomeUnitListView next = new appHomeUnitListView("deckOrganize", appHomeUnitListView.WindowType.ORGANIZE);
				if(next != null)
				{
					// ClosePush closes this view while the editor is shown, and the comeback flag
					// keeps the current deck selected on return.
					viewController.ClosePush(next.GetId(), next);

					// ビューに戻ってくるか、遷移するかのフラグ
					m_IsComeback = true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// ミッション開始.
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnStart(sysEventController.Message msg)
	{
		// このビューにいるか、このビューが握っているかチェック
		appHomeDeckSelectView view = viewController.GetCurrentView<appHomeDeckSelectView>();
		if(view == null) { return false; }

		// The selection is saved before the four-member check, so it is stored even when the start
		// is refused.
		UITeam team = m_UI.Current;
		if(m_SelectDeckIndex >= 0)
		{
			appPlayerPrefs.selectedDeckIndex = m_SelectDeckIndex;
			appPlayerPrefs.SavePlayer();
		}

		// クエスト画面に行けないかどうかチェック(4人そろっていないといけない)
		if(team.GetCharaNum() < 4)
		{
			//-------------------------------------------------
			// インフォメーションウィンドウ作製
			
			appCommonWindowView window = new appCommonWindowView("wrongTeam", appCommonWindowView.WindowType.SINGLE, false);
			// With fewer than four active members the start is refused: an alert window is pushed
			// and the method returns without touching playerDesc.
			if(window != null)
			{
				// タイトルと本文
				appMessageParam.MessageSet missionWindow = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Quest", "Alert");
				if(missionWindow != null)
				{
					window.SetTitle(missionWindow.GetString("title"));
					window.SetMessage(missionWindow.GetString("message"));
				}
				
				// ボタンラベル
				appMessageParam.MessageSet ng = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.COMMON, "System", "base");
				if (ng != null)
				{
					window.SetButtonLabel(ng.GetString("ok"), 0);
				}
				
				viewController.Push(window.GetId(), window);
			}
			
			// SEの再生
			appSoundManager.instance.PlaySE("btnNext");
			return false;
		}


		// クエストパラメータの作製
		appCommon.instance.playerDesc.Clear();

		// デッキの数だけまわす
		int memberNum = team.GetCharaNum();
		int descIndex = 0;

		// Members are written into playerDesc in slot order, and descIndex counts only members
		// that were added.
		for(int i = 0; i < memberNum; i++)
		{
			UIChara chara = team.GetChara(i);
			if(chara == null) { continue; }

			// データを拾ってくる
			int paramId = chara.CharaDataIcon.paramId;
			bool isLeader = chara.IsLeader;
			long friendId = chara.FriendId;
			// A valid friend id means the slot holds a rented unit, so the friend's character id
			// is used instead of the player's own data id.
			long id = appNetworkUtil.IsValidServerId(friendId) ? chara.CharaDataIcon.friendCharaId : chara.CharaDataIcon.dataId;
			int lv = chara.CharaDataIcon.level;

			// ミッションパラメータのスロット位置を考慮
			appCommon.instance.playerDesc.Add(descIndex++, lv, paramId.ToString(), id, isLeader, friendId);
		}

		//------------------------------------------------

		// リーダー指定がない場合は、先頭のキャラをリーダーにする
		appTeamPlayer.Desc.Param sleader = appCommon.instance.playerDesc.GetLeader();
		// When no member is flagged as leader, slot 0 becomes leader so playerDesc always has one.
		if(sleader == null)
		{
			appCommon.instance.playerDesc.SetLeader(0);
		}

		//------------------------------------------------
		// 次の画面へ

		if(appCommon.instance.valueList.GetFieldBool("multi"))
		{
			// The multi_rec flag decides whether the multi view opens in comeback or lobby-back
			// mode; single play pushes the confirm view on top of this one instead.
			bool comeback = appCommon.instance.valueList.GetFieldBool("multi_rec");

			// マルチ表示
			appHomeQuestMultiView.ViewMode mode = (comeback == true) ? appHomeQuestMultiView.ViewMode.COMEBACK : appHomeQuestMultiView.ViewMode.LOBBYBACK;
			viewController.ClosePush("multiQuest", new appHomeQuestMultiView("multiQuest", mode));
		}
		else
		{
			// シングル表示
			viewController.Push("questConfirm", new appHomeQuestConfirm("questConfirm"));
		}

		//-------------------------------------------------------------

		// SEの再生
		appSoundManager.instance.PlaySE("btnNext");

		// クエストIDの保存しておく.
		// homeMainWindowから持ってきた値とローカルで持っている値が違う可能性があるため、.
		appCommon.instance.valueList.SetField("quest", appHomeParams.Instance.QuestId);
		// The quest id from appHomeParams is written into the common values and the map entry is
		// emptied, so the next screen reads this quest.
		appCommon.instance.valueList.SetField("map", string.Empty);

		// ビューに戻ってくるか、遷移するかのフラグ
		m_IsComeback = true;

		return false;
	}

	///------------------------------------------------------------
	/// <summary>
	/// パスワード画面を開く.
	/// </summary>
	///------------------------------------------------------------
	private bool OnPassward(sysEventController.Message msg)
	{
		// このビューにいるか、このビューが握っているかチェック
		appHomeDeckSelectView view = viewController.GetCurrentView<appHomeDeckSelectView>();
		// Only the password view is pushed, and this view stays underneath it.
		if(view == null) { return false; }

		// SEの再生
		appSoundManager.instance.PlaySE("btnNext");

		// パスワード画面
		viewController.Push("multiPassword", new appHomeQuestMultiPassword("multiPassword"));

		return false;
	}

	/// <summary>
	/// パスワード.
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnLock(sysEventController.Message msg)
	{
		// 自分のパスワードを入手していないため、スルー
		if(appPlayerPrefs.multiRoomPasscode == -1) { return false; }

		// SEの再生
		appSoundManager.instance.PlaySE("btnNext");

		// パスワード指定をするか切り替える
		appPlayerPrefs.multiRoomPassEnable = (appPlayerPrefs.multiRoomPassEnable == true) ? false : true;
		// The lock setting is inverted and saved at once, and RefreshLockSprite then swaps the two
		// lock sprites to match it.
		appPlayerPrefs.SavePlayer();

		// 画像切り替え
		RefreshLockSprite();

		return false;
	}


	/// <summary>
	/// 左の矢印を押した時
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnLeftArrow(sysEventController.Message msg)
	{
		if(m_CenterOnChild == null) { return false; }

		int currentInedx = m_UI.CurrentIndex;
		UITeam[] teams = m_UI.Teams;

		// The left arrow wraps around: with 4 pages, page 0 goes to page 3. Centering triggers
		// OnCenter, which does the actual selection change.
		if(currentInedx >= 0 && currentInedx < teams.Length)
		{
			GameObject move = (currentInedx - 1 >= 0) ? teams[currentInedx - 1].Root : teams[teams.Length - 1].Root;
			if(move != null)
			{
				m_CenterOnChild.CenterOn(move.transform);
			}
		}

		return false;
	}
	/// <summary>
	/// 右の矢印を押した時
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnRightArrow(sysEventController.Message msg)
	{
		if(m_CenterOnChild == null) { return false; }

		int currentInedx = m_UI.CurrentIndex;
		UITeam[] teams = m_UI.Teams;

		if(currentInedx >= 0 && currentInedx < teams.Length)
		{
			// The right arrow wraps the other way: with 4 pages, page 3 goes to page 0.
			GameObject move = (currentInedx + 1 < teams.Length) ? teams[currentInedx + 1].Root : teams[0].Root;
			if(move != null)
			{
				m_CenterOnChild.CenterOn(move.transform);
			}
		}

		return false;
	}

	/// <summary>
	/// リーダー変更.
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnSetLeader(sysEventController.Message msg)
	{
		// SEの再生
		appSoundManager.instance.PlaySE("btnNext");

		// 対象のキャラをリーダーに変更
		int charaIndex = msg.valueList.GetFieldInt("charaIndex");
		// The leader button always acts on the team that is currently centered.
		UITeam current = m_UI.Current;

		// ActivateLeader refuses inactive slots, and in that case the saved deck is not changed.
		bool valid = current.ActivateLeader(charaIndex);

		// 保存情報を更新する
		appPlayerPrefs.UserDeckParam deck = current.Deck;
		if (valid)
		{
			// The leader slot is written to the deck and saved only after the UI accepted it.
			deck.SetLeader(charaIndex);
			appPlayerPrefs.SavePlayer();
		}

		// 矢印アニメ
		current.PlayArrowTween(charaIndex);

		// リーダースキルの取得
		appPlayerPrefs.UserDeckParam.MemberParam leaderParam = deck.GetLeaderParam();
		if(leaderParam != null)
		{
			// The skill text is rebuilt from the deck's leader, and 0 is passed when that leader
			// has no usable data.
			int charId = 0;
			appNetworkElement.DataChara charaData;
			if(leaderParam.isValid && appPlayerPrefs.TryGetCharaData(leaderParam.id, out charaData))
			{
				charId = charaData.char_id;
			}

			// リーダースキル
			current.SetSkillDesc(charId);
		}

		return false;
	}

	/// <summary>
	/// レンタル処理.
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnFriendRental(sysEventController.Message msg)
	{
		// このビューにいるか、このビューが握っているかチェック
		appHomeDeckSelectView view = viewController.GetCurrentView<appHomeDeckSelectView>();
		if(view == null) { return false; }

		// SEの再生
		appSoundManager.instance.PlaySE("btnNext");

		// レンタルへの画面遷移
		appHomeQuestFriendSelectView next = new appHomeQuestFriendSelectView("friendRental");
		if (next != null)
		{
			// The comeback flag keeps the current deck selected when the rental view closes and
			// this one opens again.
			viewController.ClosePush(next.GetId(), next);

			// ビューに戻ってくるか、遷移するかのフラグ
			m_IsComeback = true;
		}

		return false;
	}

	/// <summary>
	/// 助っ人から編成のユニットに戻る.
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnOwnUnit(sysEventController.Message msg)
	{
		// Own-unit only does something while a buddy is set.
		if (m_BuddyData == null)
		{
			return false;
		}

		// SEの再生
		appSoundManager.instance.PlaySE("btnNext");

		// 助っ人を解除する
		appHomeParams.Instance.BuddyData = null;
		m_BuddyData = null;

		// 各チームの表示と助っ人ボタンを更新
		UITeam[] teams = m_UI.Teams;
		for (int i = 0; teams != null && i < teams.Length; ++i)
		{
			appPlayerPrefs.UserDeckParam deck = teams[i].Deck;
			// Every team is redrawn without the buddy, so slot 3 shows each deck's own last member
			// again.
			SetupTeamInfo(deck, teams[i]);
			teams[i].SwitchRentalButtons(true);	// レンタルボタン判定を行う
		}

		//--------------------------------------------------------

		// 見た目の更新.
		UITeam current = m_UI.Current;
		// The totals are recomputed with a null buddy, because the page was already current and
		// SetCurrent is not called here.
		m_UI.SetLife(current.GetSumLife(m_BuddyData));
		m_UI.SetSpeed(current.GetAvgSpeed(m_BuddyData));

		int luck, bonus, ext;
		current.GetTeamLuck(out luck, out bonus, out ext);
		m_UI.SetTeamLuck(luck, bonus, ext);

		//---------------

		// 助っ人を外したので、ソートもかけてみる
		m_State.RequestState("sort");

		return false; // 続けて有効なハンドリングを行う
	}

	/// <summary>
	/// 長押しした際のステータス表示.
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnShowStatus(sysEventController.Message msg)
	{
		// このビューにいるか、このビューが握っているかチェック
		appHomeDeckSelectView view = viewController.GetCurrentView<appHomeDeckSelectView>();
		if(view == null) { return false; }

		// 対象の情報
		int charaIndex = msg.valueList.GetFieldInt("charaIndex");
		// A hold on an empty slot does nothing.
		UIChara charaData = m_UI.Current.GetChara(charaIndex);
		if(charaData != null && charaData.IsActive)
		{
			appUICharaDataIcon icon = charaData.CharaDataIcon;
			if(icon != null)
			{
				appHomeUnitStatusView.ViewMode mode = appHomeUnitStatusView.ViewMode.DATA;
				// A rented unit opens in buddy mode with its friend id; an own unit opens in data
				// mode with its data id.
				if(icon.isFriend)
				{
					mode = appHomeUnitStatusView.ViewMode.BUDDY;
				}

				// サーバから受け取ったIDを使うので、ローカル扱いのものはこないようにしておく
				long id = mode == appHomeUnitStatusView.ViewMode.DATA ? icon.dataId : icon.friendId;
				// Ids that are not valid server ids get only the back sound.
				if(appNetworkUtil.IsValidServerId(id))
				{
					// ステータスビュー
					viewController.Push("unitStatus", new appHomeUnitStatusView("unitStatus", id, mode));
				}
				else
				{
					// SEの再生
					appSoundManager.instance.PlaySE("btnBack");
				}
			}
		}

		return false; // 処理はそのまま続いて欲しいので
	}

	/// <summary>
	/// チュートリアル終了.
	/// </summary>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool OnTutorialClose(sysEventController.Message msg)
	{

		// 有効なメインじゃなければ、何もしない.
		string stateName = m_State.GetCurrentStateName();
		// The close tap is ignored unless the tutorial is fully open and waiting.
		if (stateName != "tutorialMain") { return false; }

		// SEの再生
		appSoundManager.instance.PlaySE("btnNext", 1.0f);

		// チュートリアル.
		m_State.RequestState("tutorialClose");

		return false;
	}

	/// <summary>
	/// オブジェクトが有効になった時の処理.
	/// </summary>
	public override void OnActiveEnable()
	{
		base.OnActiveEnable();

		// 有効になるたびに取得する.
		m_BuddyData = appHomeParams.Instance.BuddyData;

		// OnActiveEnable can run before loading has built m_UI; only the buddy is picked up then.
		if(m_UI == null) { return; }

		// 表示情報の更新
		SetupCharaInDeck();

		// セーブ処理
		appPlayerPrefs.SavePlayer();

		// 見た目の更新.
		UITeam current = m_UI.Current;
		// Every page was redrawn just before, so the totals for the current page are refreshed
		// here as well.
		if(current != null)
		{
			m_UI.SetLife(current.GetSumLife(m_BuddyData));
			m_UI.SetSpeed(current.GetAvgSpeed(m_BuddyData));

			int luck, bonus, ext;
			current.GetTeamLuck(out luck, out bonus, out ext);
			m_UI.SetTeamLuck(luck, bonus, ext);
		}

		// パスワードの更新
		m_UI.Password.SetValue(appPlayerPrefs.multiRoomPasscode);

		// クエスト開始ボタンの有効化
		UIButton button = m_BtnContainer.GetSearchButton("Btn_Start");
		if(button != null)
		{
			// Start is enabled with one or more active members, the same rule used in
			// StateOpen_Begin and OnCenter.
			button.isEnabled = (m_UI.Current.GetCharaNum() > 0);
		}

		// 鍵画像をセットしなおす
		RefreshLockSprite();
	}

	//============================================================
	// その他
	//============================================================
	/// <summary>
	/// チーム情報のセットアップ.
	/// </summary>
	/// <param name="deck">デッキパラメータ</param>
	/// <param name="team">対象のチーム</param>
	private void SetupTeamInfo(appPlayerPrefs.UserDeckParam deck, UITeam team)
	{
		// The deck is stored on the team first, so later reads of team.Deck return the data shown
		// on the page.
		team.SetDeck(deck);

		//======================================================================
		// 現在のリーダーのスキルを保持する
		//======================================================================
		
		UIChara chara = null;

		// リーダー含めて.
		for(int i = 0; i < deck.count - 1; i++)
		{
			// Every slot except the last is filled from the deck or disabled; the last slot is
			// handled separately because a buddy may replace it.
			chara = team.GetChara(i);
			if(chara == null) { continue; }

			appPlayerPrefs.UserDeckParam.MemberParam param = deck.GetParam(i);

			// 空の場合はスロットを無効扱いにしておく
			if(param == null || param.CheckValid() == false)
			{
				chara.Disactivate();
			}
			else
			{
				// 入力を受け取る機会を有効化
				chara.Activate();

				// 各IDの割り振り.
				chara.SetDeckParam(param);
			}
		}

		// スロット4だけ特殊対応
		{
			// The last slot shows the buddy when one is set; otherwise it shows the deck's own
			// last member or is disabled.
			chara = team.GetChara(deck.count - 1);
			if(chara != null)
			{
				if(m_BuddyData != null)
				{
					chara.Activate();
					chara.SetDeckParamBuddy(m_BuddyData);
				}
				else
				{
					appPlayerPrefs.UserDeckParam.MemberParam param = deck.GetParam(deck.count - 1);
					if(param != null && param.isValid)
					{
						chara.Activate();
						chara.SetDeckParam(param);
					}
					else
					{
						chara.Disactivate();
					}
				}
			}
		}

		// リーダーの情報を保持.
		int beforeLeaderIndex = deck.GetLeaderIndex();
		// A rented buddy cannot lead, so when the saved leader is slot 3 and a buddy is set,
		// leadership moves to slot 0.
		if (beforeLeaderIndex == 3 && m_BuddyData != null)
		{
			deck.SetLeader(0);
			UIChara charaSlot0 = team.GetChara(0);
			if(charaSlot0 != null)
			{
				charaSlot0.SetLeaderActive(true, false);
			}
		}


		// 変更された場合は表示を変更する
		appPlayerPrefs.UserDeckParam.MemberParam leaderParam = deck.GetLeaderParam();
		// The skill text and the arrow follow the leader read back after that change; with no
		// leader the arrow is hidden and the skill text is cleared through id 0.
		if(leaderParam != null)
		{
			int charaId = 0;
			appNetworkElement.DataChara charaData;
			if(leaderParam.isValid && appPlayerPrefs.TryGetCharaData(leaderParam.id, out charaData))
			{
				charaId = charaData.char_id;
			}

			// リーダースキル
			team.SetSkillDesc(charaId);

			// リーダー矢印アニメ
			team.SetArrowActive(true);
			// The arrow jumps to the leader slot without animating; animation happens only in
			// OnSetLeader.
			team.SetArrowPosition(deck.GetLeaderIndex());
		}
		else
		{
			team.SetArrowActive(false);
			team.SetSkillDesc(0);
		}
	}


	/// <summary>
	/// 鍵の状態を更新する.
	/// </summary>
	private void RefreshLockSprite()
	{
		// The two sprites are toggled as a pair, so exactly one of them shows the current lock
		// setting.
		UISprite lockOn = NGUIUtil.FindChildComponentAll<UISprite>(m_BtnContainer.RootObject, "LockOn", true);

		if(lockOn != null)
		{
			lockOn.gameObject.SetActive(appPlayerPrefs.multiRoomPassEnable);
		}

		UISprite lockOff = NGUIUtil.FindChildComponentAll<UISprite>(m_BtnContainer.RootObject, "LockOff", true);

		if(lockOff != null)
		{
			lockOff.gameObject.SetActive(!appPlayerPrefs.multiRoomPassEnable);
		}
	}

	//============================================================
	// デッキ選択ビュー用 UI管理クラス.
	//============================================================
	/// <summary>
	/// デッキ選択ビュー用 UI管理クラス.
	/// </summary>
	private class UIDeckSelectView
	{
		/// <summary>
		/// Holds the per-page helpers and the shared summary labels (life, speed, team luck, deck
		/// counter) that all pages write into.
		/// </summary>
		private UITeam[] teams = null;
		private UIPage[] pages = null;
		private UILabel life = null;
		private UILabel speed = null;
		private UIPassword pass = null;
		private UIMission mission = null;
		private appUILuckIcon teamLuck = null;
		private UIGrid teamLuckGrid = null;
		private UILabel currentDeck = null;

		/// <summary>
		/// The index into teams in UI slot space, where history, when present, is slot 0.
		/// </summary>
		private int current = 0;


		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public UIDeckSelectView(GameObject root, bool isHistory)
		{
			GameObject obj = null;


			// デッキ
			int teamId = 1;
			List<UITeam> teams = new List<UITeam>();
			obj = NGUIUtil.FindChildAll(root, "Team" + teamId.ToString("00"), true);
			while(obj != null)
			{
				// Only Team01 can be the history team, and only when the view has a history page.
				teams.Add(new UITeam(obj, teamId == 1 && isHistory));
				obj = NGUIUtil.FindChildAll(root, "Team" + (++teamId).ToString("00"), true);
			}
			this.teams = teams.ToArray();


			// ページ
			pages = new UIPage[this.teams.Length];
			for(int i = 0; i < pages.Length; i++)
			{
				// Page i is paired with marker PointNN where NN is i + 1, matching the counts
				// cloned in CreateClone.
				pages[i] = new UIPage(NGUIUtil.FindChildAll(root, "Point" + (i + 1).ToString("00"), true));
			}



			obj = NGUIUtil.FindChildAll(root, "Total", true);
			if (obj != null)
			{
				life = NGUIUtil.FindChildComponentAll<UILabel>(obj, "NumberLabel", true);
			}

			obj = NGUIUtil.FindChildAll(root, "Speed", true);
			if (obj != null)
			{
				speed = NGUIUtil.FindChildComponentAll<UILabel>(obj, "NumberLabel", true);
			}

			pass = new UIPassword(NGUIUtil.FindChildAll(root, "Password", true));

			mission = new UIMission(NGUIUtil.FindChildAll(root, "MissionLabel", true));

			// チームラック
			teamLuck = new appUILuckIcon(NGUIUtil.FindChildAll(root, "TeamLuck", true), false);
			if(teamLuck != null)
			{
				teamLuck.Activete();
				teamLuck.SetLuckLabel("LuckLabel");
				teamLuck.SetExtLuckLabel("NumberLabel");
				teamLuck.SetLuckMax("LuckMax");
				teamLuck.SetBack("LuckSprite");
				teamLuck.SetBackMax("LuckMaxSprite");
				// The luck display starts at zero until SetCurrent supplies the values for a team.
				teamLuck.SetLuckValue(0, 0, 0);
			}
			teamLuckGrid = NGUIUtil.FindChildComponentAll<UIGrid>(root, "ValueRoot", true);

			// 現在選択している編成部隊
			obj = NGUIUtil.FindChildAll(root, "CurrentDeck", true);
			if(obj != null)
			{
				currentDeck = NGUIUtil.FindChildComponentAll<UILabel>(obj, "Label", true);
			}
		}

		public UITeam Current
		{
			get
			{
				// There is no bounds check here; current only changes through SetCurrent, which
				// rejects out-of-range indexes.
				return teams[current];
			}
		}

		public UITeam[] Teams
		{
			get { return teams; }
		}

		public UIPassword Password
		{
			get { return pass; }
		}

		public UIMission Mission
		{
			get { return mission; }
		}

		public int CurrentIndex
		{
			get { return current; }
		}

		public void Update()
		{
			if(teams != null && teams.Length > 0)
			{
				foreach(UITeam chara in teams)
				{
					chara.Update();
				}
			}
		}

		public bool IsIconSetuped()
		{
			// Readiness means every team reports that its icons are set up, and an empty team list
			// counts as ready.
			if(teams != null && teams.Length > 0)
			{
				foreach(UITeam chara in teams)
				{
					if(chara == null) { continue; }

					if(chara.IsIconSetuped() == false)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// 解放処理.
		/// </summary>
		public void Release()
		{	
			// Teams are released and the array is dropped, so the view must not be used after
			// Release.
			if(teams != null && teams.Length > 0)
			{
				foreach(var team in teams)
				{
					team.Release();
				}
				teams = null;
			}
		}



		/// <summary>
		/// 現在のチームをセットする.
		/// </summary>
		/// <param name="index"></param>
		public void SetCurrent(int index, appPlayerPrefs.BuddyInfo buddy)
		{
			// An out-of-range index is ignored and the previous page stays current.
			if(index < 0 || index >= teams.Length) { return; }

			current = index;
			for(int i = 0; i < pages.Length; i++)
			{
				if(i == index)
				{
					pages[i].Activate();
				}
				else
				{
					pages[i].Deactivate();
				}
			}

			// The summary labels always show the current team's totals, so they are refreshed
			// whenever the page changes.
			SetLife(teams[current].GetSumLife(buddy));
			SetSpeed(teams[current].GetAvgSpeed(buddy));
			int luck, bonus, ext;
			teams[current].GetTeamLuck(out luck, out bonus, out ext);
			SetTeamLuck(luck, bonus, ext);
		}

		/// <summary>
		/// 体力の表示.
		/// </summary>
		/// <param name="value"></param>
		public void SetLife(int value)
		{
			if (life != null)
			{
				life.text = value.ToString();
			}
		}

		/// <summary>
		/// スピードの表示.
		/// </summary>
		/// <param name="value"></param>
		public void SetSpeed(int value)
		{
			if (speed != null)
			{
				speed.text = value.ToString();
			}
		}


		/// <summary>
		/// チームラックを設定する.
		/// </summary>
		/// <param name="luck"></param>
		/// <param name="bonus"></param>
		/// <param name="ext"></param>
		public void SetTeamLuck(int luck, int bonus, int ext)
		{
			// The grid is repositioned because the luck labels can change width.
			if(teamLuck != null)
			{
				teamLuck.SetLuckValue(luck, bonus, ext);
			}

			if(teamLuckGrid != null)
			{
				teamLuckGrid.Reposition();
			}
		}


		///------------------------------------------------------------
		/// <summary>
		/// 選んでいるデッキの番号を表示する.
		/// </summary>
		///------------------------------------------------------------
		public void SetCurrentDeck(int index, int offset)
		{
			// 所持しているデッキ数と(何番目か) or 履歴を表示する
			if (currentDeck != null)
			{
				string historyText = appMessageParam.GetString(appMessageParam.Category.UI, "Unit", "DeckSelect", "history");
				// A negative index shows the history text; otherwise the label shows "index +
				// offset + 1 / own deck count", for example index 1, offset 0 and 3 decks give "2
				// / 3".
				string currentText = (index < 0) ? historyText : ((index + offset + 1).ToString() + " / " + appPlayerPrefs.ownDeckNum.ToString());
				
				currentDeck.text = currentText;
			}
		}

		/// <summary>
		/// 指定したインデックスのチームを返す.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public UITeam GetTeam(int index)
		{
			// Out-of-range indexes, including -1 from GetIndex, return null.
			if (index >= 0 && index < teams.Length) { return teams[index]; }
			return null;
		}

		/// <summary>
		/// オブジェクトに対応するチームのインデックスを返す.
		/// </summary>
		/// <param name="obj">オブジェクト</param>
		/// <returns></returns>
		public int GetIndex(GameObject obj)
		{
			// Matching is by root object, so only a team's root returns its index and any other
			// object gives -1.
			for(int i = 0; i < teams.Length; i++)
			{
				if(obj == teams[i].Root) { return i; }
			}
			return -1;
		}

		/// <summary>
		/// 全てのキャラアイコンがセットアップされているか
		/// </summary>
		/// <returns></returns>
		public bool IsIconsSetuped()
		{
			// Works like IsIconSetuped but reads each icon's flag directly and checks only slots
			// whose UI is active.
			foreach(var team in teams)
			{
				for(int i = 0, end = team.GetCharaNum(); i < end; ++i)
				{
					var chara = team.GetChara(i);

					if(chara != null)
					{
						// 一人でも情報が不十分なら抜ける
						if(chara.CharaDataIcon.isIconSetuped == false){ return false; }
					}
				}
			}

			return true;
		}
	}

	//============================================================
	// キャラクタ管理クラス.
	//============================================================	
	/// <summary>
	/// キャラクタ データアイコン管理クラス.
	/// </summary>
	private class UIChara
	{
		private GameObject root                     = null;
		private appUICharaDataIcon dataIcon         = null;  // アイコン.
		private UILeader leader                     = null;  // リーダーマーク.
		private UILabel attack                      = null;  // 攻撃力.
		private appUILuckIcon luckIcon              = null;  // ラックアイコン.
		private UILabel[] abilities                 = null;  // スキル.
		private GameObject leaderSkillRoot          = null;  // リーダースキル親
		private UILabel leaderSkill                 = null;  // リーダースキル.
		private UIGrid leaderGrid                   = null;  // リーダーパネルのグリッド
		private GameObject active                   = null;  // 有効.
		private GameObject disactive                = null;  // 無効.
		private UILabel helpherLabel                = null;
		/// <summary>
		/// Set only by Activate and Disactivate; GetCharaNum counts a member only when this flag is
		/// true.
		/// </summary>
		private bool isActive                       = false; // 有効フラグ.
		/// <summary>
		/// -1 marks an own unit; SetFriendId stores the rental's friend id, and IsFriend tests
		/// whether that id is a valid server id.
		/// </summary>
		private long friendId                       = -1;    // ヘルパーID

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public UIChara()
		{
		}

		/// <summary>
		/// ボタンルート.
		/// </summary>
		public GameObject Root
		{
			get { return root; }
		}

		/// <summary>
		/// キャラデータの取得.
		/// </summary>
		public appUICharaDataIcon CharaDataIcon
		{
			get { return dataIcon; }
		}

		/// <summary>
		/// UIのアクティブ状態.
		/// </summary>
		public bool IsActive
		{
			get { return isActive; }
		}

		/// <summary>
		/// リーダーかどうか.
		/// </summary>
		public bool IsLeader
		{
			// Leadership is read from whether the leader marker object is active, so it reflects
			// the display rather than the deck.
			get { return leader != null ? leader.IsLeader : false; }
		}

		/// <summary>
		/// フレンドかどうか.
		/// </summary>
		public bool IsFriend
		{
			get { return appNetworkUtil.IsValidServerId(friendId); }
		}

		/// <summary>
		/// フレンドのID.
		/// </summary>
		public long FriendId
		{
			get { return friendId; }
		}

		/// <summary>
		/// 初期化処理.
		/// </summary>
		/// <param name="in_root">ルート</param>
		public void Initialize(GameObject in_root)
		{
			// Each part is looked up by name under the slot root, and parts that are not found
			// stay null; most setters check for that.
			GameObject obj = null;

			root = in_root;

			// アイコン.
			obj = NGUIUtil.FindChildAll(root, "CharaButton", true);
			if (obj != null)
			{
				dataIcon = new appUICharaDataIcon(obj,appUICharaDataIcon.IconType.LIST);

				if (dataIcon != null)
				{
					appUICharaIcon icon = dataIcon.charaIcon;
					if(icon != null)
					{
					    // The last name passed is empty.
					    icon.SetIconObjects("Chara", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow", string.Empty);
					}
					dataIcon.SetLevelLabel("LvLabel");
					dataIcon.SetLvMaxObject("Max");
					dataIcon.SetLvMaxWithTas("MaxRainbow");
					dataIcon.SetFriend("Friend");
				}
			}

			// リーダーマーク.
			leader = new UILeader(NGUIUtil.FindChildAll(root, "Leader", true));

			// 攻撃力.
			attack = NGUIUtil.FindChildComponentAll<UILabel>(root, "AttackNumberLabel", true);

			// ラック.
			luckIcon = new appUILuckIcon(NGUIUtil.FindChildAll(root, "Luck", true),false);
			if(luckIcon != null)
			{
				luckIcon.SetBack("LuckSprite");
				luckIcon.SetBackMax("LuckMaxSprite");
				luckIcon.SetLuckLabel("LuckLabel");
				luckIcon.SetLuckMax("LuckMax");
				luckIcon.SetExtLuckLabel("ExtLuck");
			}

			// アビリティ.
			abilities = new UILabel[2];
			// Two ability labels are filled from Ability01 and Ability02.
			for (int i = 0; i < abilities.Length; ++i)
			{
				obj = NGUIUtil.FindChildAll(root, "Ability" + (i+1).ToString("00"), true);
				if (obj != null)
				{
					abilities[i] = NGUIUtil.FindChildComponentAll<UILabel>(obj, "Label", true);
				}
			}

			// リーダーアビリティ親
			leaderSkillRoot = NGUIUtil.FindChildAll(root, "ThisLeaderAction", true);
			//リーダーアビリティ.
			leaderSkill = NGUIUtil.FindChildComponentAll<UILabel>(root, "LeaderActionLabel", true);
			//リーダーパネル
			leaderGrid = NGUIUtil.FindChildComponentAll<UIGrid>(root, "Leader", true);

			// アクティブフラグ
			active = NGUIUtil.FindChildAll(root, "DeckElement", true);
			// These two objects are switched in opposite directions by Activate and Disactivate.
			disactive = NGUIUtil.FindChildAll(root, "btn_teamingSprOff", true);

			helpherLabel = NGUIUtil.FindChildComponentAll<UILabel>(root, "FriendLabel", true);
		}

		/// <summary>
		/// 更新処理.
		/// </summary>
		public void Update()
		{
			if (dataIcon != null)
			{
				dataIcon.Update();
			}
		}

		/// <summary>
		/// A slot without an icon counts as ready, so it never blocks the load state.
		/// </summary>
		public bool IsIconSetuped()
		{
			if (dataIcon != null)
			{
				return dataIcon.isIconSetuped;
			}

			return true;
		}

		/// <summary>
		/// 解放処理.
		/// </summary>
		public void Release()
		{	
			// キャラクターアイコン解放
			if (dataIcon != null)
			{
				// Only the icon holds resources to free here.
				dataIcon.Release();
				dataIcon = null;
			}
		}

		/// <summary>
		/// 所持デッキ情報をセット.
		/// </summary>
		public void SetDeckParam(appPlayerPrefs.UserDeckParam.MemberParam param)
		{
			//---------------------------------------

			// パラメータ初期化
			SetLuck(0, 0, 0);

			//---------------------------------------

			if (param == null
			 || param.isValid == false)
			{
				// Luck is reset before this check, so an invalid parameter leaves a zero luck
				// display and the rest as it was.
				return;
			}

			// The leader mark is cleared first and restored at the end from param.isLeader.
			SetLeaderActive(false, false);


			// キャラクタ情報を取得.
			if(CharaDataIcon != null)
			{
				CharaDataIcon.SetCharaDataId(param.id);
				CharaDataIcon.SetFriendDisp(false);
				// Marks the slot as an own unit again, so a slot that held a buddy loses its
				// friend state.
				friendId = -1;

				CharaDataIcon.ChangeDispType(appUICharaDataIcon.DispType.LEVEL);

				// パラメータの取得処理
				appNetworkElement.DataChara dataChara;
				if(appPlayerPrefs.TryGetCharaData(param.id, out dataChara))
				{
					// サーバから送られてくる余剰項目を考慮して、見た目に反映させる
					int atk = (int)(dataChara.param.GetAtk() + dataChara.realExtAtk);
					SetAttack(atk);
					
					appCharaParam.Data charaData = dataChara.param.root as appCharaParam.Data;
					if(charaData != null)
					{						
						appAbility.Type[] abilitys = charaData.GetAbilitys();

						appAbility.Type leaderAbility = appAbility.Type.NONE;
						// The first leader ability found is shown separately, and the ability list
						// is reduced to abilities that are open.
						if(abilitys != null && abilitys.Length > 0)
						{
							// リーダーアビリティを探す
							leaderAbility = System.Array.Find(abilitys, (o) => { return appAbility.IsLeaderAbility(o); });

							// 解放されているアビリティのみに絞る
							abilitys = System.Array.FindAll(abilitys, (o) => { return appAbility.IsOpenAbility(o); });
						}
						SetAbility(abilitys);
						SetLeaderSkill(leaderAbility);
					}

					// ラック値設定
					SetLuck(dataChara.luck, dataChara.bonus_luck, dataChara.extend_luck);
				}
				SetLeaderActive(param.isLeader, false);
			}
		}

		/// <summary>
		/// 今回探索するバディ情報をセット.
		/// </summary>
		/// <param name="buddy"></param>
		public void SetDeckParamBuddy(appPlayerPrefs.BuddyInfo buddy)
		{

			//---------------------------------------

			// パラメータ初期化
			SetLuck(0, 0, 0);

			//---------------------------------------

			if (buddy == null)
			{
				return;
			}

			// The buddy's stats come from the friend's leader character.
			appNetworkElement.DataChara dataChara = buddy.data.friend_user.leader_user_char;

			SetLeaderActive(false, false);

			// キャラクタ情報を取得.
			if (CharaDataIcon != null)
			{
				// The leader mark is cleared before the icon is filled, and SetLeaderActive(false,
				// true) later hides both leader objects for the rental.
				CharaDataIcon.SetBuddyParam(buddy);

				// ラック値設定
				SetLuck(dataChara.luck, dataChara.bonus_luck, dataChara.extend_luck);

				CharaDataIcon.ChangeDispType(appUICharaDataIcon.DispType.LEVEL);

				// サーバから送られてくる余剰項目を考慮して、見た目に反映させる
				int atk = (int)(dataChara.param.GetAtk() + dataChara.realExtAtk);
				SetAttack(atk);

				appCharaParam.Data charaData = dataChara.param.root as appCharaParam.Data;
				if(charaData != null)
				{						
					appAbility.Type[] abilitys = charaData.GetAbilitys();

					appAbility.Type leaderAbility = appAbility.Type.NONE;
					if(abilitys != null && abilitys.Length > 0)
					{
						// リーダーアビリティを探す
						leaderAbility = System.Array.Find(abilitys, (o) => { return appAbility.IsLeaderAbility(o); });

						// 解放されているアビリティのみに絞る
						abilitys = System.Array.FindAll(abilitys, (o) => { return appAbility.IsOpenAbility(o); });
					}
					SetAbility(abilitys);
					SetLeaderSkill(leaderAbility);

					// フレンド情報.
					SetFriendId(buddy.data.friend_user.id);
					// The friend id is stored only when the character data resolves, so IsFriend
					// depends on that branch.
					SetLeaderActive(false, true);
				}

			}
		}
		

		//------------------------------------------------------------

		/// <summary>
		/// リーダー状態のアクティブ.
		/// </summary>
		public void SetLeaderActive(bool isActive, bool isFriend)
		{
			// The grid is repositioned because showing or hiding the marker changes the leader row
			// layout.
			if(leader != null)
			{
				leader.SetActive(isActive, isFriend);
			}

			if(leaderGrid != null)
			{
				leaderGrid.Reposition();
			}
		}

		/// <summary>
		/// 攻撃力表示.
		/// </summary>
		public void SetAttack(int value)
		{
			if (attack != null)
			{
				attack.text = value.ToString();
			}
		}

		/// <summary>
		/// ラック表示.
		/// </summary>
		/// <param name="luck"></param>
		/// <param name="bonus"></param>
		/// <param name="ext"></param>
		public void SetLuck(int luck, int bonus, int ext)
		{
			if(luckIcon != null)
			{
				luckIcon.SetLuckValue(luck, bonus, ext);
			}
		}

		/// <summary>
		/// アビリティ.
		/// </summary>
		/// <param name="types"></param>
		public void SetAbility(appAbility.Type[] types)
		{
			// Labels are filled from the start of the list and the rest get "-"; for example one
			// open ability shows its name and then "-".
			for (int i = 0; i < abilities.Length; ++i)
			{
				string name = string.Empty;
				if (types != null && i < types.Length)
				{
					name = appMessageParam.GetString(appMessageParam.Category.ABILITY, types[i].ToString(), "base", "name");
				}
				else
				{
					name = "-";
				}
				abilities[i].text = name;
			}
		}

		/// <summary>
		/// リーダースキルをセットする.
		/// </summary>
		/// <param name="skill"></param>
		public void SetLeaderSkill(appAbility.Type skill)
		{
			// NONE hides the whole leader-skill row, but the label text is still looked up and
			// set.
			if(leaderSkillRoot != null)
			{
				// NONEの場合は非表示
				leaderSkillRoot.SetActive(skill != appAbility.Type.NONE);
			}

			if (leaderSkill != null)
			{
				string name = appMessageParam.GetString(appMessageParam.Category.ABILITY, skill.ToString(), "base", "name");
				leaderSkill.text = name;
			}
		}

		/// <summary>
		/// ヘルパーのフレンドかどうかを調べて表示する.
		/// </summary>
		public void SetFriendId(long id)
		{
			// The label reads "friend" when the id is found in the player's friend data and
			// "notFriend" otherwise.
			friendId = id;
			if(helpherLabel != null)
			{
				appNetworkElement.DataFriend dataFriend;
				bool isFriend = appPlayerPrefs.TryGetFriendData(id, out dataFriend);

				string token = (isFriend == true) ? "friend" : "notFriend";
				string label = appMessageParam.GetString(appMessageParam.Category.UI, "Quest", "Helper", token);
				helpherLabel.text = label;
			}
		}

		/// <summary>
		/// アクティブにする(表示含め).
		/// </summary>
		public void Activate()
		{
			// The slot's active and inactive objects and isActive are switched together, so the
			// display and the member count stay in step.
			if(active != null)
			{
				active.SetActive(true);
			}
			if(disactive != null)
			{
				disactive.SetActive(false);
			}
			isActive = true;
		}

		/// <summary>
		/// 非アクティブにする(非表示含め).
		/// </summary>
		public void Disactivate()
		{
			if(active != null)
			{
				active.SetActive(false);
			}
			if(disactive != null)
			{
				disactive.SetActive(true);
			}
			isActive = false;
		}
	}

	//============================================================
	// リーダーUI管理クラス.
	//============================================================
	/// <summary>
	/// リーダーUI管理クラス.
	/// </summary>
	private class UILeader
	{
		/// <summary>
		/// active is the current-leader mark and deactive is the button for making this unit
		/// leader.
		/// </summary>
		private GameObject active = null;
		private GameObject deactive = null;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public UILeader(GameObject root)
		{
			active = NGUIUtil.FindChildAll(root, "Current", true);
			deactive = NGUIUtil.FindChildAll(root, "btn_LeaderChange", true);
		}

		public bool IsLeader
		{
			get
			{
				// Leadership comes from the mark's own active state, not from the deck.
				return active != null ? active.activeSelf : false;
			}
		}

		/// <summary>
		/// 表示設定.
		/// </summary>
		/// <param name="isActive"></param>
		/// <param name="isFriend"></param>
		public void SetActive(bool isActive, bool isFriend)
		{
			// Leader shows only the mark, non-leader shows only the change button, and a rental
			// unit shows neither.
			if(active != null)
			{
				active.SetActive(isActive && !isFriend);
			}
			if(deactive != null)
			{
				deactive.SetActive(!isActive && !isFriend);
			}
		}
	}

	//============================================================
	// チーム管理クラス.
	//============================================================
	/// <summary>
	/// チームUI管理クラス.
	/// </summary>
	private class UITeam
	{
		/// <summary>
		/// Slot index 3 is the slot a rented buddy takes; GetSumLife and GetAvgSpeed hard-code that
		/// index.
		/// </summary>
		private const int MEMBER_MAX = 4;	// フレンドスロットを含む

		private GameObject root                         = null;				// 親.
		/// <summary>
		/// True only for Team01 when the view has a history page.
		/// </summary>
		private bool isHistory                          = false;			// 先頭かどうか(履歴キャラが存在するかに使用する)

		private UIChara[] charas                        = new UIChara[MEMBER_MAX]; // キャラクタ.
		private appPlayerPrefs.UserDeckParam deck       = null;			// パラメータ.
		private GameObject arrow                        = null;				// リーダーを指してる矢印
		/// <summary>
		/// The arrow pivots are Dummy01 to Dummy04, one per slot, used both to place the arrow and
		/// as tween targets.
		/// </summary>
		private GameObject[] arrowPivots				= new GameObject[0];// 矢印のポイント
		private TweenTransform arrowTween				= null;				// 矢印トゥイーン
		private UILabel skillDesc                       = null;				// リーダー/ブレイブボール表示
		private GameObject btnFriendRental              = null;
		private GameObject btnOwnUnit                   = null;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public UITeam(GameObject in_root, bool in_isHistory)
		{
			GameObject obj = null;

			root = in_root;
			// Each slot gets a UIChara even when its button is missing; such a slot stays
			// uninitialized and inactive.
			for (int i = 0; i < charas.Length; ++i)
			{
				charas[i] = new UIChara();
				obj = NGUIUtil.FindChildAll(root, "btn_deck" + (i + 1).ToString(), true);
				if (obj != null)
				{
					charas[i].Initialize(obj);
				}
			}

			// 矢印.
			arrowPivots = new GameObject[4];
			// A missing pivot stays null, and the arrow methods skip it.
			for (int i = 0; i < arrowPivots.Length; ++i)
			{
				arrowPivots[i] = NGUIUtil.FindChildAll(root, "Dummy" + (i+1).ToString("00"), true);
			}

			arrow = NGUIUtil.FindChildAll(root, "Arrow", true);
			arrowTween = (arrow != null) ? arrow.GetComponent<TweenTransform>() : null;

			// スキル.
			skillDesc = NGUIUtil.FindChildComponentAll<UILabel>(root, "Skill_Description", true);
			btnFriendRental = NGUIUtil.FindChildAll(root, "btn_FriendRental", true);
			btnOwnUnit = NGUIUtil.FindChildAll(root, "btn_OwnUnit", true);

			// 履歴のチームか
			isHistory = in_isHistory;
		}

		/// <summary>
		/// ルート.
		/// </summary>
		public GameObject Root
		{ 
			get { return root; } 
		}

		/// <summary>
		/// 履歴のチームか.
		/// </summary>
		public bool IsHistory
		{
			get { return isHistory; }
		}

		public appPlayerPrefs.UserDeckParam Deck
		{
			get { return deck; }
		}

		//============================================================

		/// <summary>
		/// 更新処理.
		/// </summary>
		public void Update()
		{
			// Pumps each slot's icon so asynchronous icon loading can complete.
			if(charas != null && charas.Length > 0)
			{
				foreach(UIChara chara in charas)
				{
					chara.Update();
				}
			}
		}

		/// <summary>
		/// A team is ready only when every slot's icon reports ready.
		/// </summary>
		public bool IsIconSetuped()
		{
			if(charas != null && charas.Length > 0)
			{
				foreach(UIChara chara in charas)
				{
					if(chara == null) { continue; }

					if(chara.IsIconSetuped() == false)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// 解放処理.
		/// </summary>
		public void Release()
		{	
			// The slot array is dropped after release.
			if(charas != null && charas.Length > 0)
			{
				foreach(UIChara chara in charas)
				{
					chara.Release();
				}
				charas = null;
			}
		}

		/// <summary>
		/// 指定したインデックスのキャラクラスを返す.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public UIChara GetChara(int index)
		{
			// Out-of-range indexes return null, which callers use to skip a slot.
			if (index >= 0 && index < charas.Length) { return charas[index]; }
			return null;
		}

		/// <summary>
		/// 部隊に所属しているキャラの数を返す.
		/// </summary>
		/// <returns></returns>
		public int GetCharaNum()
		{
			// Counts active slots, buddy included; OnStart needs this to reach 4.
			int result = 0;
			for (int i = 0; i < charas.Length; ++i)
			{
				if (charas[i].IsActive) { result++; }
			}
			return result;
		}

		/// <summary>
		/// ライフ最大値の合計を取得.
		/// </summary>
		/// <returns></returns>
		public int GetSumLife(appPlayerPrefs.BuddyInfo buddy)
		{
			// Life totals are summed as float and truncated once at the end.
			float result = 0;

			// Slot 3 is the buddy slot; with a buddy set it adds the buddy's life instead of the
			// slot's own unit, but only when the slot is active.
			int buddyMemberIndex = 3;	//スロットは　+1している.
			for(int i = 0; i < MEMBER_MAX; i++)
			{
				// パラメータがない事考慮
				if(charas[i] == null) { continue; }
				
				// 無効なキャラは除外
				if(charas[i].IsActive == false) { continue; }
				
				// アイコンがない事考慮
				if(charas[i].CharaDataIcon == null) { continue; }

				// バディの状態だったら、バディ状態のものを入れる
				if(i == buddyMemberIndex && buddy != null)
				{
					// Each member adds its parameter life plus the server-sent extra HP.
					appNetworkElement.DataChara chara = buddy.data.friend_user.leader_user_char;
					result += chara.param.GetLife();
					result += chara.realExtHp;
				}
				//デッキ
				else if(charas[i].CharaDataIcon.isValid)
				{
					long id = charas[i].CharaDataIcon.dataId;
					appNetworkElement.DataChara chara;
					if(appPlayerPrefs.TryGetCharaData(id, out chara))
					{
						result += chara.param.GetLife();
						result += chara.realExtHp;
					}
				}
			}
			// For example members with 1000, 1200.5 and 900 life and no extra HP give 3100.
			return (int)result;
		}

		/// <summary>
		/// スピードの平均値を取得.
		/// </summary>
		/// <returns></returns>
		public int GetAvgSpeed(appPlayerPrefs.BuddyInfo buddy)
		{
			int count = 0;
			float result = 0.0f;

			// The first three slots are averaged from deck data; slot 3 is added afterwards from
			// either the buddy or the deck.
			int buddyMemberIndex = 3;

			for(int i = 0; i < MEMBER_MAX - 1; i++)	// 最後尾は別途計算するのでメンバー-1で計算
			{
				// パラメータがない事考慮
				if(charas[i] == null) { continue; }
				
				// 無効なキャラは除外
				if(charas[i].IsActive == false) { continue; }
				
				// アイコンがない事考慮
				if(charas[i].CharaDataIcon == null) { continue; }
				
				//デッキ
				if(charas[i].CharaDataIcon.isValid)
				{
					long id = charas[i].CharaDataIcon.dataId;
					appNetworkElement.DataChara chara;
					if(appPlayerPrefs.TryGetCharaData(id, out chara))
					{
						result += chara.param.GetMoveSpeed();
						result += chara.realExtSpd;
						count++;
					}
				}
			}

			//バディの状態だったら、バディ状態のものを足す
			if(buddy != null)
			{
				// The buddy always counts when present, whatever the state of slot 3's UI.
				appNetworkElement.DataChara chara = buddy.data.friend_user.leader_user_char;
				result += chara.param.GetMoveSpeed();
				result += chara.realExtSpd;
				count++;
			}
			else
			{
				// バディがいない場合は、デッキの最後尾を足す
				if(charas[buddyMemberIndex] != null 
					&& charas[buddyMemberIndex].CharaDataIcon.isValid
					&& charas[buddyMemberIndex].IsActive)
				{
					// Without a buddy, slot 3 counts only when it is active and holds valid data.
					long id = charas[buddyMemberIndex].CharaDataIcon.dataId;
					appNetworkElement.DataChara chara;
					if(appPlayerPrefs.TryGetCharaData(id, out chara))
					{
						result += chara.param.GetMoveSpeed();
						result += chara.realExtSpd;
						count++;
					}
				}
			}

			// The sum is divided by the number of members found and truncated; for example speeds
			// 100, 110, 120 and 130 give 460 / 4 = 115. A total of zero or no members gives 0.
			if(result <= 0.0f || count <= 0) { return 0; }
			return (int)(result / count);
		}

		/// <summary>
		/// チームラックを返す.
		/// </summary>
		/// <returns>チームラックが有効かどうか.</returns>
		public bool GetTeamLuck(out int luck, out int bonus, out int ext)
		{
			// The team luck is the luck of the single member with the highest total, not a sum;
			// all three outputs are zero when no member has data.
			luck = 0;
			bonus = 0;
			ext = 0;

			// The comparison is strict, so on equal totals the earlier slot wins.
			int max = 0;

			for(int i = 0; charas != null && i < charas.Length; i++)
			{
				if(charas[i] == null) { continue; }


				// 無効なキャラは対象外
				if(charas[i].IsActive == false) { continue; }
				

				appUICharaDataIcon icon = charas[i].CharaDataIcon;
				if(icon == null) { continue; }

				// データが有効じゃなければ弾く
				if(icon.isValid == false) { continue; }

				long id = icon.dataId;
				appNetworkElement.DataChara chara;
				if(appPlayerPrefs.TryGetCharaData(id, out chara))
				{
					//トータルラックが今の最大値より大きければ、置き換える
					if(max < chara.totalLuck)
					{
						// The running maximum is rebuilt from the three parts of the chosen
						// member.
						luck = chara.luck;
						bonus = chara.bonus_luck;
						ext = chara.extend_luck;
						max = luck + bonus + ext;
					}
				}
			}

			// The result is true on every path.
			return true;
		}


		/// <summary>
		/// 所属しているデッキ情報を指定する.
		/// </summary>
		/// <param name="in_deck"></param>
		public void SetDeck(appPlayerPrefs.UserDeckParam in_deck)
		{
			// The deck is held by reference, so the sort and leader changes made through Deck
			// alter the same object.
			deck = in_deck;
		}

		/// <summary>
		/// 対象のキャラをリーダーに設定する.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public bool ActivateLeader(int index)
		{
			// An inactive slot cannot become leader, and the caller then leaves the saved deck
			// unchanged.
			if(charas[index].IsActive == false)
			{
				return false;
			}

			for(int i = 0; i < charas.Length; i++)
			{
				// 有効なキャラを更新する
				if(charas[i].IsActive)
				{
					bool isFriend = charas[i].IsFriend;
					// Every active slot is updated, so the old leader's mark is cleared in the
					// same pass, and a rental slot keeps both marks hidden.
					charas[i].SetLeaderActive(i == index, isFriend);
				}
			}

			return true;
		}

		/// <summary>
		/// アクティブの初期化.
		/// </summary>
		public void Clear()
		{
			// Disables every slot's display and makes GetCharaNum return 0.
			for (int i = 0; i < charas.Length; ++i)
			{
				charas[i].Disactivate();
			}
		}

		/// <summary>
		/// リーダー矢印をポイントにセットする.
		/// </summary>
		/// <param name="index">ポイントのインデックス.</param>
		public void SetArrowPosition(int index)
		{
			// Out-of-range indexes and missing pivots leave the arrow where it is.
			if(arrow == null) { return; }

			if(index >= 0 && index < arrowPivots.Length)
			{
				if(arrowPivots[index] != null)
				{
					// The arrow is placed at the pivot's world position, and the pivot is stored
					// as the tween end so the next animation starts from there.
					arrow.transform.position = arrowPivots[index].transform.position;

					if(arrowTween != null)
					{
						arrowTween.to = arrowPivots[index].transform;
					}
				}
			}
		}

		/// <summary>
		/// リーダー矢印の表示状態.
		/// </summary>
		/// <param name="isActive">アクティブにするかどうか</param>
		public void SetArrowActive(bool isActive)
		{
			// SetActive is called only when the state actually changes.
			if(arrow == null) { return; }

			if(arrow.activeSelf != isActive)
			{
				arrow.SetActive(isActive);
			}
		}

		/// <summary>
		/// リーダー矢印アニメ再生.
		/// </summary>
		/// <param name="index">ポイントのインデックス.</param>
		public void PlayArrowTween(int index)
		{
			// The tween runs from the last target to the new pivot, so repeated leader changes
			// chain from wherever the arrow last was.
			if(arrowTween != null)
			{
				if(index >= 0 && index < arrowPivots.Length)
				{
					if(arrowPivots[index] != null)
					{
						arrowTween.from = arrowTween.to;
						arrowTween.to = arrowPivots[index].transform;

						arrowTween.ResetToBeginning();
						arrowTween.PlayForward();
					}
				}
			}
		}


		/// <summary>
		/// スキル概要表示.
		/// </summary>
		/// <param name="charId"></param>
		public void SetSkillDesc(int charId)
		{
			// リーダー情報と、ブレイブボール情報をパラメータから取得
			bool isHaveSkill = false;
			// The description joins the first leader ability's text and the brave ball text of the
			// same character.
			string leaderSkillDesc = string.Empty;
			string braveballSkillDesc = string.Empty;

			// リーダー
			appCharaParam.Data data = appCharaParam.GetData(charId);
			// Character id 0, or an id without data, gives neither part and leaves the label
			// empty.
			appAbility.Type[] abilitys = (data != null) ? data.GetAbilitys() : null;
			if(abilitys != null)
			{
				// リーダースキルのみに絞る
				abilitys	= System.Array.FindAll(abilitys, (o) => { return appAbility.IsLeaderAbility(o); });

				if(abilitys != null && abilitys.Length > 0)
				{
					// Only the first leader ability in the list is described.
					appAbility.Type leaderAbility = abilitys[0];
					leaderSkillDesc = appMessageParam.GetString(appMessageParam.Category.ABILITY, leaderAbility.ToString(), "base", "desc");
					isHaveSkill = true;
				}
			}

			// ブレイブボール
			appCharaParam.Data.BombParam bomb = (data != null) ? data.GetBombParam() : null;
			if(bomb != null)
			{
				// The brave ball text is looked up by the bomb's buff id.
				int bufId = bomb.GetBufId();
				braveballSkillDesc = appMessageParam.GetString(appMessageParam.Category.UI, "Braveball", bufId.ToString(), "message_m");
				isHaveSkill = true;
			}

			// 表示先がある場合に反映
			if (skillDesc != null)
			{
				if(isHaveSkill == false)
				{
					skillDesc.text = string.Empty;
				}
				else
				{
					string text = string.Empty;
					// Both texts present gives "leader/ball"; with one present that text is shown
					// alone without a separator.
					if(!string.IsNullOrEmpty(leaderSkillDesc) && !string.IsNullOrEmpty(braveballSkillDesc))
					{
						text = leaderSkillDesc + "/" + braveballSkillDesc;
					}
					else
					{
						text = leaderSkillDesc + braveballSkillDesc;
					}
					skillDesc.text = text;
				}
			}
		}

		/// <summary>
		/// レンタルボタン(ボタン表示含めた)の状態.
		/// </summary>
		/// <param name="isRental"></param>
		public void SwitchRentalButtons(bool isRental)
		{
			// With the comparison value fixed to true, isRental true shows the rental button and
			// false shows the own-unit button, so exactly one of the two is visible.
			bool isFriend = true;

			// フレンドレンタル中かどうか(2択)
			if(btnFriendRental != null)
			{
				btnFriendRental.SetActive(isRental == isFriend);
			}

			// フレンドを解除して自分のユニットに戻る(2択)
			if(btnOwnUnit != null)
			{
				btnOwnUnit.SetActive(isRental != isFriend);
			}
		}

		/// <summary>
		/// 解除系ボタンを非活性
		/// </summary>
		public void DeactivateRentalButtons()
		{
			// 解除系ボタンを非表示
			if(btnFriendRental != null)
			{
				// Used in organize mode and during a sort animation, where neither button should
				// respond.
				btnFriendRental.SetActive(false);
			}
			if(btnOwnUnit != null)
			{
				btnOwnUnit.SetActive(false);
			}
		}
	}

	//============================================================
	// パスワードクラス.
	//============================================================
	/// <summary>
	/// パスワードクラス.
	/// </summary>
	private class UIPassword
	{
		private GameObject root = null;
		private GameObject on = null;
		private GameObject off = null;
		private UILabel pass = null;
		/// <summary>
		/// The last value written by SetValue; only the label text is read elsewhere.
		/// </summary>
		private int number = 0;

		public UIPassword(GameObject obj)
		{
			root = obj;
			on = NGUIUtil.FindChildAll(obj, "LockOn", true);
			off = NGUIUtil.FindChildAll(obj, "LockOff", true);

			GameObject passwordLabel = NGUIUtil.FindChildAll(obj, "PasswordFrameLabel", true);
			if (passwordLabel != null)
			{
				pass = passwordLabel.GetComponent<UILabel>();
			}
		}

		/// <summary>
		/// オブジェクトの有効化
		/// </summary>
		public void Activate()
		{
			root.SetActive(true);
		}

		/// <summary>
		/// オブジェクトの無効化
		/// </summary>
		public void Disactivate()
		{
			root.SetActive(false);
		}
		
		/// <summary>
		/// オンオブジェクトの有効化
		/// </summary>
		public void Enable()
		{
			// Enable and Disable show one lock object and hide the other; Disable also empties the
			// passcode label.
			on.SetActive(true);
			off.SetActive(false);
		}

		/// <summary>
		/// オフオブジェクトの有効化
		/// </summary>
		public void Disable()
		{
			on.SetActive(false);
			off.SetActive(true);
			pass.text = string.Empty;
		}

		/// <summary>
		/// 値の設定
		/// </summary>
		/// <param name="value"></param>
		public void SetValue(int value)
		{
			// Non-negative codes show three digits, for example 7 shows "007"; a negative code
			// clears the label.
			if (value >= 0)
			{
				number = value;
				pass.text = number.ToString("000");
			}else{ pass.text = string.Empty; }
		}
	}

	//============================================================
	// ミッション文字クラス.
	//============================================================
	/// <summary>
	/// ミッション文字クラス.
	/// </summary>
	private class UIMission
	{
		private GameObject root = null;
		private UILabel name = null;

		public UIMission(GameObject obj)
		{
			root = obj;
			// The label sits on the same object that is shown and hidden.
			name = obj.GetComponent<UILabel>();
		}
		
		/// <summary>
		/// オブジェクトの有効化
		/// </summary>
		public void Activate()
		{
			root.SetActive(true);
		}
		
		/// <summary>
		/// オブジェクトの無効化
		/// </summary>
		public void Disactivate()
		{
			root.SetActive(false);
		}

		/// <summary>
		/// テキストの設定
		/// </summary>
		public void SetName(string text)
		{
			name.text = text;
		}
	}

	//============================================================
	// ページングコントロール用クラス.
	//============================================================
	/// <summary>
	/// ページングコントロール用クラス.
	/// </summary>
	private class UIPage
	{
		private GameObject on = null;
		private GameObject off = null;

		public UIPage(GameObject in_root)
		{
			// Each page marker has an On and an Off object, switched in opposite directions.
			on  = NGUIUtil.FindChildAll(in_root, "On", true);
			off = NGUIUtil.FindChildAll(in_root, "Off", true);
		}

		public void Activate()
		{
			if(on != null) { on.SetActive(true); }
			if(off != null) { off.SetActive(false); }
		}

		public void Deactivate()
		{
			if(on != null) { on.SetActive(false); }
			if(off != null) { off.SetActive(true); }
		}
	}

	//============================================================
	// ソート用アニメクラス.
	//============================================================
	/// <summary>
	/// ソート用アニメクラス.
	/// </summary>
	private class UIAnimation
	{
		private Transform m_RootTrans   = null;	// 動かすオブジェクトの座標情報
		private Transform m_TargetTrans = null;	// 対象のオブジェクト座標情報
		/// <summary>
		/// Each animation runs its own small state machine from init to move to idle.
		/// </summary>
		private sysStateMachine m_State = new sysStateMachine();

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public UIAnimation()
		{
		}

		/// <summary>
		/// 待機中かどうか.
		/// </summary>
		public bool IsIdle
		{
			// IsMove is what StateSort_Main polls to decide that a sort animation has finished.
			get { return m_State.GetCurrentStateName() == "idle"; }
		}

		/// <summary>
		/// 移動中かどうか.
		/// </summary>
		public bool IsMove
		{
			get { return m_State.GetCurrentStateName() == "move"; }
		}

		/// <summary>
		/// 初期化処理.
		/// </summary>
		/// <param name="root">動かすオブジェクトの座標情報.</param>
		/// <param name="target">対象のオブジェクト座標情報.</param>
		public void Initialize(Transform root, Transform target)
		{
			// The root is the slot button being moved and the target is the slot root where its
			// unit lands.
			m_RootTrans   = root;
			m_TargetTrans = target;

			// ステートをセットアップ
			m_State.AddState("init", StateInit_Begin, null, null);
			m_State.AddState("idle", null, null, null);
			m_State.AddState("move", StateMove_Begin, StateMove_Main, StateMove_End);
			// Starting in init makes the first Update switch straight to move.
			m_State.Reset("init");
		}

		/// <summary>
		/// リセットの初期化処理.
		/// </summary>
		/// <param name="root">動かすオブジェクトの座標情報.</param>
		/// <param name="target">対象のオブジェクト座標情報.</param>
		public void Reset(Transform root, Transform target)
		{
			// Reset swaps in new transforms and restarts the same states without adding them
			// again.
			m_RootTrans   = root;
			m_TargetTrans = target;
			m_State.Reset("init");
		}

		/// <summary>
		/// アニメ終了時の位置リセット.
		/// </summary>
		public void PositionReset()
		{
			// The moved button returns to its local origin under its slot once the sorted data is
			// written in.
			m_RootTrans.transform.localPosition = Vector3.zero;
		}

		/// <summary>
		/// 更新処理.
		/// </summary>
		public void Update()
		{
			// The move advances only when StateSort_Main calls this, once per update.
			if(m_State != null) { m_State.Update(); }
		}
		
		/// <summary>
		/// 初期化ステートの開始処理.
		/// </summary>
		/// <param name="state">ステート制御情報.</param>
		private void StateInit_Begin(sysStateMachine state)
		{
			// init exists only to enter move through the state machine, so move's begin, main and
			// end run in order.
			state.RequestState("move");
		}
		
		/// <summary>
		/// 移動ステートの開始処理.
		/// </summary>
		/// <param name="state">ステート制御情報.</param>
		private void StateMove_Begin(sysStateMachine state)
		{
		}
		
		/// <summary>
		/// 移動ステートの更新処理.
		/// </summary>
		/// <param name="state">ステート制御情報.</param>
		private void StateMove_Main(sysStateMachine state)
		{
			// Each update covers a quarter of the remaining world-space distance, so the gap
			// shrinks to 75% per update.
			Vector3 rootPos   = m_RootTrans.position;
			Vector3 targetPos = m_TargetTrans.position;

			// 徐々に入れ替えたような演出を魅せる
			rootPos = Vector3.Lerp(rootPos, targetPos, 0.25f);
			m_RootTrans.position = rootPos;

			// 終了したタイミングを監視して、idleステートに遷移する
			if((targetPos - rootPos).sqrMagnitude <= 0.001f)
			{
				// The move ends once the squared gap is at most 0.001. For a start distance of 1,
				// that takes 13 updates (0.75^13 ≈ 0.024), and the end step then snaps the button
				// exactly onto the target.
				state.RequestState("idle");
			}
		}
		
		/// <summary>
		/// 移動ステートの終了処理.
		/// </summary>
		/// <param name="state">ステート制御情報.</param>
		private void StateMove_End(sysStateMachine state)
		{
			// ポジションを確実に合わせておく
			m_RootTrans.position = m_TargetTrans.position;
		}
	}
}
