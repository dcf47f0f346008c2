/*
 * Runs the quest top screen through the view's load, open, main and close stage hooks. Loading may
 * first resync server time, may send the player back to the title on a new day, and otherwise
 * loads the panel prefab. It then wires the buttons, the ticket badge, the banner and a separate
 * background controller. Opening waits for banner downloads, shows the panel, plays its open
 * tween, and replays any queued home input aimed at this view. The normal, event and ticket
 * buttons share one path: check that this view is current, stop on a full box, record the stage
 * category and close-push the quest list. m_IsCloseBack carries that choice into the close stage
 * so the background stays open for the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クエスト画面TOP.
/// </summary>
public class appHomeQuestTop : sysViewBase
{
	/// <summary>
	/// Used both as a proc step number in the load and open state machines and as the argument to
	/// the background controller's Open; 11 is the value passed to its Close.
	/// </summary>
	private const int TWEEN_BACK_IN = 10;
	private const int TWEEN_BACK_OUT = 11;

	/// <summary>
	/// Indices into touchEvent, and MAX sizes that table in Initialize, so a new value must go
	/// before MAX and needs its own SetProcess entry.
	/// </summary>
	public enum TouchEvent
	{
		RETURN = 0,
		ADVENT,
		NORMAL,
		EVENT,
		TICKET,
		BANNER,

		MAX
	}

	/// <summary>
	/// ボタンコンテナ.
	/// </summary>
	appUIButtonContainer m_BtnContainer = null;
	/// <summary>
	/// 画面開閉コントローラー.
	/// </summary>
	appUiOpenCloseController m_OpenClose = null;
	/// <summary>
	/// 背景開閉コントローラー.
	/// </summary>
	appUiOpenCloseController m_BackOpenClose = null;
	/// <summary>
	/// バナーコントローラ.
	/// </summary>
	private appBannerController m_BannerCtrl = null;
	/// <summary>
	/// チケットバッジ 
	/// </summary>
	private appUIBadge m_TicketBadge = null;
	/// <summary>
	/// チケットなし
	/// </summary>
	private GameObject m_TicketNone = null;

	/// <summary>
	/// Requested in StateLoad_Main under this view's id.
	/// </summary>
	private readonly string PREFAB_NAME = "Prefabs/UI/Quest/Panel_QuestTop.prefab";

	/// <summary>
	/// 次のシーンが「戻る」かどうか
	/// </summary>
	private bool m_IsCloseBack = true;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public appHomeQuestTop(string id) :
		base(id)
	{
	}

	/// <summary>
	/// Whether the back is open or not.
	/// </summary>
	/// <value><c>true</c> if this instance is back opened; otherwise, <c>false</c>.</value>
	public bool isBackOpened
	{
		// Before ObjectSetup creates the background controller, both properties report true, so a
		// caller waiting on either one does not block.
		get { return(m_BackOpenClose != null ? m_BackOpenClose.IsOpened : true); }
	}

	/// <summary>
	/// Whether the back is closed or not.
	/// </summary>
	/// <value><c>true</c> if this instance is back closed; otherwise, <c>false</c>.</value>
	public bool isBackClosed
	{
		get { return(m_BackOpenClose != null ? m_BackOpenClose.IsClosed : true); }
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="controller">Controller.</param>
	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);

		// タッチイベント設定.
		touchEvent.Initialize((int)TouchEvent.MAX);
		// Every handler is registered in group 0; ButtonSetup later maps the prefab's buttons and
		// banner collider onto these enum values.
		touchEvent.SetProcess(0, TouchEvent.RETURN, OnTouchReturn);
		touchEvent.SetProcess(0, TouchEvent.ADVENT, OnAdvent);
		touchEvent.SetProcess(0, TouchEvent.NORMAL, OnNormal);
		touchEvent.SetProcess(0, TouchEvent.EVENT, OnEvent);
		touchEvent.SetProcess(0, TouchEvent.TICKET, OnTicket);
		touchEvent.SetProcess(0, TouchEvent.BANNER, OnTouchBanner);

		// バナーコントローラ初期化.
		m_BannerCtrl = new appBannerController();
		// The banner controller exists from Initialize onward, before any prefab is loaded; its
		// root object is attached only later, in ObjectSetup.
		m_BannerCtrl.enableSpriteSnap = true;
		m_BannerCtrl.Initialize(20);
	}

	/// <summary>
	/// オブジェクトのセットアップ.
	/// </summary>
	private void ObjectSetup()
	{
		// Must run after StateLoad_End has created m_BtnContainer, because every lookup below
		// searches its root object.
		ButtonSetup();

		// 背景開閉コントローラーセットアップ.
		m_BackOpenClose = new appUiOpenCloseController();
		// A second open/close controller for the Background child only, so the background can stay
		// open while the panel itself closes.
		m_BackOpenClose.Initialize(NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Background"));

		// チケットバッジ初期化.
		m_TicketBadge = new appUIBadge(NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "BadgeTicket"));
		m_TicketNone = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "LabelNoneTicket");
		// RefreshBadge both updates the badge and returns whether any usable ticket exists; that
		// result enables or disables the ticket button, so with no open ticket event the button
		// cannot be pressed.
		bool is_active = RefreshBadge();

		// チケットボタンの利用状態.
		UIButton btnTicket = NGUIUtil.FindChildComponentAll<UIButton>(m_BtnContainer.RootObject, "Btn_Ticket");
		if (btnTicket != null)
		{
			btnTicket.isEnabled = is_active;
		}

		// バナーセットアップ.
		GameObject bannerPanel = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Banner");
		// Without a Banner child the controller gets no root here, yet the open and main stages
		// still load, set up and update it.
		if (bannerPanel != null)
		{
			m_BannerCtrl.SetRootObject(bannerPanel);
			m_BannerCtrl.SetAdventObject("Advent");
			m_BannerCtrl.SetSingleBanner(false);
		}

		// 背景開閉（開く）
		SetBackgroundActive(true);
	}

	/// <summary>
	/// ボタンのセットアップ.
	/// </summary>
	private void ButtonSetup()
	{
		// 戻る.
		m_BtnContainer.BindButtonToEvent(
			"Btn_Return",
			TouchEvent.RETURN,
			true );

		// アドベント.
		m_BtnContainer.BindButtonToEvent(
			"Btn_Advent",
			TouchEvent.ADVENT,
			false );

		// 通常.
		m_BtnContainer.BindButtonToEvent(
			"Btn_Normal",
			TouchEvent.NORMAL,
			true );

		// イベント.
		m_BtnContainer.BindButtonToEvent(
			"Btn_Event",
			TouchEvent.EVENT,
			true );

		// チケット.
		m_BtnContainer.BindButtonToEvent(
			"Btn_Ticket",
			TouchEvent.TICKET,
			true );

		// バナー.
		m_BtnContainer.BindCollider2DToEvent(
			"BannerPanel",
			TouchEvent.BANNER,
			string.Empty,
			1.0f,
			UIButtonViewMessage.Trigger.OnClick);
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public override void Release()
	{
		// Besides freeing the container and banner, Release resets the shared stage category to
		// NORMAL and unloads the atlas that StateLoad_Begin loaded.
		base.Release();

		if(m_BtnContainer != null)
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
		if(m_BannerCtrl != null)
		{
			m_BannerCtrl.Release();
			m_BannerCtrl = null;
		}

		appHomeParams.Instance.SetStageCategory(appCommonParam.StageCategory.NORMAL);

		appUIAtlasContainer.instance.Unload("atlas_charactericondivision");
	}

	/// <summary>
	/// ロード時のBegin.
	/// </summary>
	/// <param name="state">State.</param>
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// アトラスロード.
		appUIAtlasContainer.instance.AtlasLoad(
			"atlas_charactericondivision",
			true);
	}

	/// <summary>
	/// ロード時のMain.
	/// </summary>
	/// <param name="state">State.</param>
	protected override void StateLoad_Main(sysStateMachine state)
	{
		// Steps: 0 optionally adjusts time, 5 waits for that reply, 10 checks for a new day and
		// requests the prefab, and 20 defers to the base loader. 100 matches no case, so loading
		// stays parked there.
		switch(state.proc)
		{
		case 0:
			// When client time needs adjusting, an adjust-time request is queued and proc parks at
			// 5; the request's completion callback moves proc to 10, so loading resumes only after
			// the reply.
			if (appNetworkUtil.CheckAbsoluteTimeAndClientTime()) {
				appNetElm_AdjustTime req = new appNetElm_AdjustTime()
				{
					OnCnctEnd = () => {
						state.proc = TWEEN_BACK_IN;
					}
				};
				appNetwork.instance.RequestAdd(req);
				state.proc = 5;
			} else {
				state.proc = TWEEN_BACK_IN;
			}
			break;
		case 5:
			// 他のHome系へ遷移済みなので何もしない.
			break;
		case TWEEN_BACK_IN:
			// On a new day the title scene is pushed and proc is set to 100; no case handles 100,
			// so this view loads nothing further.
			if (appPlayerPrefs.IsPassNewDay()) {
				sysSceneManager.instance.current.PushScene("title", true);
				state.proc = 100;
			} else {
				// Step 20 then calls base.StateLoad_Main every frame.
				m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, PREFAB_NAME));
				state.proc = 20;
			}
			break;
		case 20:
			base.StateLoad_Main(state);
			break;
		}
	}

	/// <summary>
	/// ロード時のEnd.
	/// </summary>
	/// <param name="state">State.</param>
	protected override void StateLoad_End(sysStateMachine state)
	{
		// リクエスト取得.
		sysAssetLoader.RequestInfo req = m_Requests.Get("questTop");
		// Everything the open and close stages use directly (container, m_OpenClose, background)
		// is built only inside this branch.
		if (req != null)
		{
			// ボタンコンテナ生成.
			m_BtnContainer = appUIUtil.SetupButtonContainer(req, "questTop");

			// 画面開閉コントローラーセットアップ.
			m_OpenClose = new appUiOpenCloseController();
			// This controller wraps the whole panel root. The container is hidden right after
			// setup and stays hidden until StateOpen_Main step 10 shows it.
			m_OpenClose.Initialize(m_BtnContainer.RootObject);

			// オブジェクトのセットアップ.
			ObjectSetup();

			// ボタンコンテナを無効化しておく.
			m_BtnContainer.RootObject.SetActive(false);
		}
	}

	/// <summary>
	/// Keeps base processing and also ticks the banner every frame, so it keeps moving while the
	/// screen sits in main.
	/// </summary>
	protected override void StateMain_Main(sysStateMachine state)
	{
		base.StateMain_Main(state);

		if (m_BannerCtrl != null) {
			m_BannerCtrl.Update();
		}
	}

	/// <summary>
	/// 開くときのBegin.
	/// </summary>
	/// <param name="state">State.</param>
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		// バナーコントローラによる取得しているアトラスのアンロード.
		if(m_BannerCtrl != null){
			// Atlases from an earlier banner load are unloaded before the quest banners are
			// requested. The loading icon started below is closed in StateOpen_Main once IsLoadEnd
			// reports true.
			m_BannerCtrl.UnloadAtlas();

			// バナーのセット.
			m_BannerCtrl.SetParam(appNetworkElement.DataBanner.DispId.Quest);
			m_BannerCtrl.SetSingleBanner(false);

			m_BannerCtrl.RequestLoad();

			// くるくる表示開始.
			appUIUtil.StartLoadingIcon();
		}
	}

	/// <summary>
	/// 開くときのMain.
	/// </summary>
	/// <param name="state">State.</param>
	protected override void StateOpen_Main(sysStateMachine state)
	{
		// Steps: 0 waits for banner loading; 10 shows the panel, starts the open tween and sets up
		// banners; 20 ticks the banner until the tween ends, then requests main and parks at 100.
		switch(state.proc)
		{
		case 0:
			// バナーコントローラが指定していなかったか、リクエストが終わっているか.
			if (m_BannerCtrl != null) {
				// Breaking here leaves proc at 0, so the check repeats next frame until the
				// banners finish loading.
				if (!m_BannerCtrl.IsLoadEnd()) {
					break;
				}

				// くるくる非表示にする.
				appUIUtil.CloseLoadingIcon();
			}

			// 次へ.
			state.proc = TWEEN_BACK_IN;
			break;
		case TWEEN_BACK_IN:
			// ボタンコンテナの表示.
			if(m_BtnContainer != null)
			{
				m_BtnContainer.RootObject.SetActive(true);
			}
			// 画面オープン開始.
			if(m_OpenClose != null)
			{
				m_OpenClose.Open();
			}
			// Sprite updating is on only while the open tween plays; step 20 turns it off once the
			// screen is open.
			if (m_BannerCtrl != null) {
				// バナー表示.
				m_BannerCtrl.Setup();

				// バナーテクスチャ適用.
				m_BannerCtrl.SetUpdateSprite(true);
			}
			state.proc = 20;
			break;
		case 20:
			if (m_BannerCtrl != null) {
				// バナーの動き更新.
				m_BannerCtrl.Update();
			}

			// 画面が開き終わったら完了へ.
			if (m_OpenClose.IsOpened) {
				// proc 100 matches no case, so nothing runs again before the state switches to
				// main.
				state.RequestState("main");
				m_BannerCtrl.SetUpdateSprite(false);
				state.proc = 100;
			}
			break;
		}
	}

	/// <summary>
	/// 開くときのEnd.
	/// </summary>
	/// <param name="state">State.</param>
	protected override void StateOpen_End(sysStateMachine state)
	{
		// 開く完了フラグをON.
		m_OpenEnd = true;

		// Replays one queued home input: if the head of the queue names this view, its touch event
		// is sent as if tapped and then removed. OnTouchBanner fills this same queue for
		// questList.
		appHomeParams.HomeInputQueue inputParam = appHomeParams.Instance.GetTopQueue();
		if (inputParam != null && inputParam.viewName == GetId()) {
			touchEvent.Send(inputParam.touchEvent);
			appHomeParams.Instance.DequeueInput();
		}
	}

	/// <summary>
	/// 閉じるときのBegin.
	/// </summary>
	/// <param name="state">State.</param>
	protected override void StateClose_Begin(sysStateMachine state)
	{
		// 画面クローズ開始.
		m_OpenClose.Close();
		// After a move to the quest list, m_IsCloseBack is false, so only the panel closes and the
		// background stays open.
		if (m_IsCloseBack) {
			// 背景を閉じる.
			m_BackOpenClose.Close(TWEEN_BACK_OUT);
		}
	}

	/// <summary>
	/// 閉じるときのMain.
	/// </summary>
	/// <param name="state">State.</param>
	protected override void StateClose_Main(sysStateMachine state)
	{
		// 画面クローズを待つ.
		if(m_OpenClose.IsClosed)
		{
			// 背景の開閉が終わっているか.
			if (!m_IsCloseBack || m_BackOpenClose.IsClosed) {
				// idle is requested once the panel has closed and, if the background was closing
				// too, once that has closed as well. StateClose_End then resets m_IsCloseBack to
				// true for the next close.
				state.RequestState("idle");
			}
		}
	}

	/// <summary>
	/// 閉じるときのEnd.
	/// </summary>
	/// <param name="state">State.</param>
	protected override void StateClose_End(sysStateMachine state)
	{
		// 閉じる完了フラグをON.
		m_CloseEnd = true;
		// デフォルトで背景を閉じるようにセット.
		m_IsCloseBack = true;
	}

	/// <summary>
	/// 戻るボタン.
	/// </summary>
	/// <returns><c>true</c>, if return was touched, <c>false</c> otherwise.</returns>
	/// <param name="msg">Message.</param>
	protected override bool OnTouchReturn(sysEventController.Message msg)
	{
		// 自分以外の場所から呼ばれたので処理しない.
		appHomeQuestTop scene = viewController.GetCurrentView<appHomeQuestTop>();
		if(scene == null)
		{
			return false;
		}

		// SE再生.
		appSoundManager.instance.PlaySE("btnBack");

		// 前の画面に戻る.
		viewController.Pop();

		// 遷移するので何も後続の処理をしない.
		return false;
	}

	/// <summary>
	/// アドベントクエスト.
	/// </summary>
	/// <returns><c>true</c>, if advent was touched, <c>false</c> otherwise.</returns>
	/// <param name="msg">Message.</param>
	private bool OnAdvent(sysEventController.Message msg)
	{
		// SE再生.
		appSoundManager.instance.PlaySE("btnBack");
		return false;
	}

	/// <summary>
	/// 通常クエスト.
	/// </summary>
	/// <returns><c>true</c>, if normal was touched, <c>false</c> otherwise.</returns>
	/// <param name="msg">Message.</param>
	private bool OnNormal(sysEventController.Message msg)
	{
		// 自分以外の場所から呼ばれたので処理しない.
		appHomeQuestTop scene = viewController.GetCurrentView<appHomeQuestTop>();
		if(scene == null)
		{
			return false;
		}

		// 箱の容量オーバーチェック 
		bool boxover = CheckBoxOver() ;
		// CheckBoxOver has already pushed its dialog by this point, so returning here cancels the
		// sound, the category change and the transition.
		if ( boxover == true )
		{
			// オーバはここまで
			return false ;
		}


		// SE再生.
		appSoundManager.instance.PlaySE("btnNext");

		// 共通パラメータにカテゴリをセット
		appHomeParams.Instance.SetStageCategory(appCommonParam.StageCategory.NORMAL);

		// 次の画面に遷移（クエスト一覧）.
		viewController.ClosePush("questList", new appHomeQuestListView("questList", appCommonParam.StageCategory.NORMAL));

		// Set after ClosePush so that the close stage this transition starts leaves the background
		// open; OnEvent and OnTicket do the same.
		m_IsCloseBack = false;

		// 遷移するので何も後続の処理をしない.
		return false;
	}

	/// <summary>
	/// イベントクエスト.
	/// </summary>
	/// <returns><c>true</c>, if event was touched, <c>false</c> otherwise.</returns>
	/// <param name="msg">Message.</param>
	private bool OnEvent(sysEventController.Message msg)
	{
		// 自分以外の場所から呼ばれたので処理しない.
		appHomeQuestTop scene = viewController.GetCurrentView<appHomeQuestTop>();
		if(scene == null)
		{
			return false;
		}

		// 箱の容量オーバーチェック 
		bool boxover = CheckBoxOver() ;
		if ( boxover == true )
		{
			// オーバはここまで
			return false ;
		}

		// SE再生.
		appSoundManager.instance.PlaySE("btnNext");

		// 共通パラメータにカテゴリをセット
		appHomeParams.Instance.SetStageCategory(appCommonParam.StageCategory.EVENT);

		// 次の画面に遷移（クエスト一覧）.
		viewController.ClosePush("questList", new appHomeQuestListView("questList", appCommonParam.StageCategory.EVENT));

		m_IsCloseBack = false;

		// 遷移するので何も後続の処理をしない.
		return false;
	}

	/// <summary>
	/// チケットクエスト.
	/// </summary>
	/// <returns><c>true</c>, if ticket was touched, <c>false</c> otherwise.</returns>
	/// <param name="msg">Message.</param>
	private bool OnTicket(sysEventController.Message msg)
	{
		// 自分以外の場所から呼ばれたので処理しない.
		appHomeQuestTop scene = viewController.GetCurrentView<appHomeQuestTop>();
		if(scene == null)
		{
			return false;
		}

		// 箱の容量オーバーチェック 
		bool boxover = CheckBoxOver() ;
		if ( boxover == true )
		{
			// オーバはここまで
			return false ;
		}

		// SE再生.
		appSoundManager.instance.PlaySE("btnNext");

		// 共通パラメータにカテゴリをセット
		appHomeParams.Instance.SetStageCategory(appCommonParam.StageCategory.TICKET);

		// 次の画面に遷移（クエスト一覧）.
		viewController.ClosePush("questList", new appHomeQuestListView("questList", appCommonParam.StageCategory.TICKET));

		m_IsCloseBack = false;

		// 遷移するので何も後続の処理をしない.
		return false;
	}

	/// <summary>
	/// Dispatches on the current banner's destination. The quest destinations run the normal or
	/// event handler, then enqueue an input for questList that carries the banner's val1 and a
	/// quest id. Any other destination is handed to the banner controller's IsPushed.
	/// </summary>
	private bool OnTouchBanner(sysEventController.Message msg)
	{
		if (m_BannerCtrl != null) {
			switch(m_BannerCtrl.GetCurrentParamMoveDest()) {
			case appBannerController.MoveDest.latestQuest:
				OnNormal(msg);
				{
					appNetworkElement.DataBanner bannerData = m_BannerCtrl.GetCurrentParam();
					appHomeParams.Instance.EnqueueInput(
						"questList",
						1,
						bannerData.val1,
						appEventParam.GetLatestQuestId());
				}
				break;
			case appBannerController.MoveDest.firstFriend:
				OnNormal(msg);
				{
					appNetworkElement.DataBanner bannerData = m_BannerCtrl.GetCurrentParam();
					appHomeParams.Instance.EnqueueInput(
						"questList",
						1,
						bannerData.val1,
						appEventParam.GetLatestQuestId());
				}
				break;
			// Event banners pass the banner's val2 as the last queued value, while the other two
			// cases pass appEventParam.GetLatestQuestId().
			case appBannerController.MoveDest.eventQuest:
				OnEvent(msg);
				{
					appNetworkElement.DataBanner bannerData = m_BannerCtrl.GetCurrentParam();
					appHomeParams.Instance.EnqueueInput(
						"questList",
						1,
						bannerData.val1,
						bannerData.val2);
				}
				break;
			default:
				m_BannerCtrl.IsPushed();
				break;
			}
		}
		return false;
	}

	/// <summary>
	/// バックグラウンドの切り替え.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	public void SetBackgroundActive(bool active)
	{
		// Does nothing until ObjectSetup creates the background controller. The IsOpen and IsClose
		// checks skip the call when the controller already reports the requested side.
		if (m_BackOpenClose == null) {
			return;
		}

		if (active) {
			if (!m_BackOpenClose.IsOpen) {
				// 開く.
				m_BackOpenClose.Open(TWEEN_BACK_IN);
			}
		} else {
			if (!m_BackOpenClose.IsClose) {
				// 閉じる.
				m_BackOpenClose.Close(TWEEN_BACK_OUT);
			}
		}
	}

	/// <summary>
	/// Refreshs the badge.
	/// </summary>
	/// <returns><c>true</c>, 開催中のチケットクエストのチケットがある<c>false</c> その他.</returns>
	private bool RefreshBadge() {
		// With no badge object, the ticket button is left enabled.
		if (m_TicketBadge == null) {
			return true ;
		}
		long nowTime = appNetworkElement.GetCurrentTime();
		appNetworkElement.DataItem[] items = appPlayerPrefs.playerData.items;
		if (items != null) {
			// A ticket item counts only if it passes all of these: a valid server id, item type 7,
			// a positive count, known ticket data, an event for the ticket's stage, at least one
			// period containing now, and an open-type period among those.
			System.Predicate<appNetworkElement.DataItem> pred = delegate(appNetworkElement.DataItem o) {
				if (!appNetworkUtil.IsValidServerId(o.item_id)) {
					return false;
				}
				if (o.item_type != 7) {
					return false;
				}
				if (o.cnt <= 0) {
					return false;
				}
				appItemParam.TicketData ticketData = appItemParam.GetTicketData(o.item_id);
				if (ticketData == null) {
					return false;
				}

				// チケットイベントを調べる.
				appEventParam.EventInfo eventData = appEventParam.GetTicketValue((int)ticketData.GetStageId());
				if (eventData == null) {
					return false;
				}
				List<appEventParam.Data> data = eventData.datas.FindAll(delegate(appEventParam.Data ev) {
					return (ev.GetStartAt() <= nowTime && nowTime <= ev.GetEndAt());
				});
				if (data == null || data.Count <= 0) {
					return false;
				}
				appEventParam.Data period = data.Find(delegate(appEventParam.Data ev) {
					return ev.isTypeOpen;
				});
				if (period == null) {
					return false;
				}

				return true;
			};
			// items is replaced by the filtered array, so its length counts qualifying item
			// entries, not the sum of their cnt values.
			items = System.Array.FindAll(items, pred);
		}

		// A null item list counts as having no tickets.
		bool has_item = (items != null && items.Length > 0);
		if (!has_item) {
			m_TicketBadge.Deactivate();
			if (m_TicketNone != null) {
				m_TicketNone.SetActive(true);
			}
		} else {
			// The badge shows at most 99: for example, 120 qualifying entries display as 99. With
			// none, the badge is hidden and the no-ticket label is shown instead.
			int num = Mathf.Clamp(items.Length, 0, 99);
			m_TicketBadge.Activate();
			m_TicketBadge.SetNum(num);
			if (m_TicketNone != null) {
				m_TicketNone.SetActive(false);
			}
		}
		return has_item ;
	}

	/// <summary>
	/// 箱オーバーチェック
	/// </summary>
	/// <returns>オーバーしているなら true ダイアログ立ち上げ&page遷移押し込み.</returns>
	private bool CheckBoxOver() {
		// Returns false with no side effects while the box has room; otherwise it pushes a
		// three-button dialog and returns true, so the caller stops its transition.
		if (false == appUIUtil.IsBoxOver()) {
			// 箱余ってる ひとまずそのままって事で.
			return false ;
		}
		appCommonWindowView winView = new appCommonWindowView("boxOver", appCommonWindowView.WindowType.TRIPLE, true);
		if (winView != null) {
			// BOXオーバ時のダイアログ共通
			appMessageParam.MessageSet ms = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Common", "BoxLimit") ;
			// If the message set is missing, the dialog is still pushed, but without titles,
			// labels or button callbacks.
			if(ms != null) {
				// Title
				winView.SetTitle(ms.GetString("title"));
				// Message
				winView.SetMessage(ms.GetString("message"));
				// Btn1 増やす
				winView.SetButtonLabel(ms.GetString("extend"), 0);
				// Btn2 合成
				winView.SetButtonLabel(ms.GetString("composite"), 1);
				// Btn3 売却
				winView.SetButtonLabel(ms.GetString("sell"), 2);
				// 増やすボタンのトリガー登録
				winView.SetOnTripleLeft(this.OnExtend);
				// 合成ボタンのトリガー登録
				winView.SetOnTripleCenter(this.OnComposite);
				// 売却ボタンのトリガー登録
				winView.SetOnTripleRight(this.OnSell);
			}
			viewController.Push(winView.GetId(), winView);
		}

		return true ;
	}

	/// <summary>
	/// 箱追加・増加へのBTN
	/// </summary>
	private void OnExtend() {
		// Each dialog callback rolls the stack back to homeMain and then pushes its target: shop
		// top for extend, or unit top plus a unit list in composite or sale mode.
		viewController.Rollback("homeMain");
		viewController.Push("shopTop", new appShopTopView("shopTop"));
	}

	/// <summary>
	/// 合成へのBTN
	/// </summary>
	private void OnComposite() {
		viewController.Rollback("homeMain");
		viewController.Push("unitTop", new appUnitTopView("unitTop"));
		appHomeUnitListView view = new appHomeUnitListView("selectComposite", appHomeUnitListView.WindowType.COMPOSITE);
		if (view != null) {
			viewController.ClosePush(view.GetId(), view);
		}

		// homeMainView がスタッフフィルタなどのタブを表示している場合のために.
		sysViewLayer layer = viewController.GetLayer("homeMain");
		if (layer != null) {
			appHomeMainView homeMain = layer.GetView<appHomeMainView>();
			if (homeMain != null) {
				homeMain.SetBackgroundActive(true);
			}
		}
	}

	/// <summary>
	/// キャラ売却へのBTN
	/// </summary>
	private void OnSell() {
		viewController.Rollback("homeMain");
		viewController.Push("unitTop", new appUnitTopView("unitTop"));
		appHomeUnitListView view = new appHomeUnitListView("unitSale", appHomeUnitListView.WindowType.SALE);
		if (view != null) {
			viewController.ClosePush(view.GetId(), view);
		}

		// homeMainView がスタッフフィルタなどのタブを表示している場合のために.
		sysViewLayer layer = viewController.GetLayer("homeMain");
		if (layer != null) {
			appHomeMainView homeMain = layer.GetView<appHomeMainView>();
			if (homeMain != null) {
				homeMain.SetBackgroundActive(true);
			}
		}
	}
}
