/*
 * Runs the shop top screen. It loads the shop atlas and panel prefab, builds a button container
 * from the prefab, and binds five buttons to touch events. Those events open orb purchase, stamina
 * recovery, box extension or ticket purchase, or close the view. Loading runs through a numbered
 * step machine that may first resync time with the server and may jump to the title scene once a
 * new day has passed. Stamina recovery and box extension each follow the same chain: a confirm
 * window, local checks, then a money-use request whose callbacks replace and save the player data,
 * remove the loading overlay and turn input back on.
 */
using System;
using System.Text;

using UnityEngine;

public class appShopTopView : sysViewBase
{
	/// <summary>
	/// Event indices shared by SetupTouchEventShop and SetupButtonShop; MAX sizes the touch table,
	/// so any new event has to sit before it.
	/// </summary>
	public enum TouchEvent
	{
		//!ショップ画面:

		//! オーブ買う
		BUY_ORB = 0,
		//! スタミナ回復
		RECOVER_STM,
		//! 箱拡張
		EXTEND_BOX,
		//! ガチャチケット買う
		BUY_TICKET,
		//! バナー
		BANNER,
		//! 閉じる
		CLOSE,
		MAX
	}

	/// <summary>
	/// Id searched for in appPlayerPrefs.shopItemDatas by OnRecoverStamina; the matched item's id
	/// is what the money-use request sends.
	/// </summary>
	const long	STAMINA_RECOVER_SHOP_ITEM_ID = 95000100;
	/// <summary>
	/// Id searched for the same way by the parameterless OnExtendBox.
	/// </summary>
	const long	BOX_EXTEND_SHOP_ITEM_ID = 95000201;
	
	//==========================================================================
	/*
	 * メンバ変数.
	 */
	appUIButtonContainer	m_BtnContainerShop		= null;
	/// <summary>
	/// Drives the open and close animation of the button container's root. It is created in
	/// StateLoad_End and polled by the open and close states.
	/// </summary>
	appUiOpenCloseController			m_OpenClose				= null;
	//==========================================================================
	/*
	 * メソッド.
	 */
	//--------------------------------------------------------------------------
	/**
	 *  コンストラクタ.
	 */
	//--------------------------------------------------------------------------
	public appShopTopView(string	id) : base(id)
	{

	}
	//--------------------------------------------------------------------------
	public override void Initialize(sysViewController	controller)
	{
		base.Initialize(controller);
		SetupTouchEventShop();
	}
	//--------------------------------------------------------------------------
	/**
	 *  解放.
	 */
	//--------------------------------------------------------------------------
	public override void Release()
	{
		// Teardown order is base release, drop the open/close controller, release the button
		// container, then unload the shop atlas that StateLoad_Begin loaded.
		base.Release();

		if( m_OpenClose != null){
			m_OpenClose= null;
		}
		ReleaseShop();
		appUIAtlasContainer.instance.Unload("atlas_shop");
	}
	//--------------------------------------------------------------------------
	/**
	 *  解放.
	 */
	//--------------------------------------------------------------------------
	public void ReleaseShop()
	{
		
		// The null check and reset make a second call do nothing, so Release can call this even
		// after an earlier explicit release.
		if( m_BtnContainerShop != null){
			m_BtnContainerShop.Release();
			m_BtnContainerShop= null;
		}
	}
	//--------------------------------------------------------------------------
	/*
	 * タッチイベント登録.
	 */
	void SetupTouchEventShop()
	{
		// The table gets one slot per enum value below MAX, and each SetProcess below fills the
		// slot for its event.
		touchEvent.Initialize((int)TouchEvent.MAX);
		
		// Handlers are keyed by the same enum values that SetupButtonShop binds to button names,
		// so a tapped button reaches its handler through this table.
		touchEvent.SetProcess((int)sysEventController.Phase.MAIN, TouchEvent.BUY_ORB, OnBuyOrb);
		touchEvent.SetProcess((int)sysEventController.Phase.MAIN, TouchEvent.RECOVER_STM, OnRecoverStm);
		touchEvent.SetProcess((int)sysEventController.Phase.MAIN, TouchEvent.EXTEND_BOX, OnExtendBox);
		touchEvent.SetProcess((int)sysEventController.Phase.MAIN, TouchEvent.BUY_TICKET, OnBuyTicket);

		touchEvent.SetProcess((int)sysEventController.Phase.MAIN, TouchEvent.CLOSE, OnClose);
	}
	//--------------------------------------------------------------------------
	/*
	 * タッチイベント.オーブ購入.
	 */
	bool OnBuyOrb(sysEventController.Message msg)
	{
		// Close to maintenance, the purchase flow is not entered; a single-button error window is
		// shown instead.
		if (appPlayerPrefs.IsNearMaintenanceTime()){
			appCommonWindowView window = new appCommonWindowView(
				"nearMainte",
				appCommonWindowView.WindowType.SINGLE,
				false
			);
			if (window != null)
			{
				// If this message set is missing, the window is still pushed, only without title,
				// text or button label.
				appMessageParam.MessageSet set = appLocalMessageParam.GetMessageSet(
					appLocalMessageParam.Category.ERROR, "System", "cant_go_shop");
				if (set != null){
					window.SetTitle(set.GetString("title"));
					window.SetMessage(set.GetString("desc"));
					window.SetButtonLabel(
						appLocalMessageParam.GetString(
							appLocalMessageParam.Category.COMMON, "System", "base", "ok"),
							(int)appCommonWindowView.ButtonIndex.SINGLE_OK);
				}
				viewController.Push(window.GetId(), window);
			}
		}
		else {
			// Otherwise this view is replaced by the age verification view, which is given this
			// view's id.
			viewController.ClosePush("ageVeification", new appShopAgeVeificationView("ageVeification", false, this.GetId()));
		}

		// The sound plays on both branches, whether the error window or the age check was shown.
		appSoundManager.instance.PlaySE("btnNext");
		return false;
	}
	//--------------------------------------------------------------------------
	/*
	 * タッチイベント.スタミナ回復.
	 */
	bool OnRecoverStm(sysEventController.Message msg)
	{
		appCommonWindowView window = new appCommonWindowView(
			"recoverConfirm",
			appCommonWindowView.WindowType.DOUBLE
		);
		if (window != null)
		{
			// This lookup gates the whole confirm step: with no RecoverStamina set the window is
			// never pushed, and only the sound plays.
			appMessageParam.MessageSet set = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Shop", "RecoverStamina");
			if (set != null)
			{
				window.SetTitle(set.GetString("title"));
				window.SetMessage(set.GetString("message"));

				appMessageParam.MessageSet common = appLocalMessageParam.GetMessageSet(
					appLocalMessageParam.Category.COMMON, "System", "base");
				if (common != null){
					window.SetButtonLabel(
						common.GetString("yes"),
						(int)appCommonWindowView.ButtonIndex.DOUBLE_YES);
					window.SetButtonLabel(
						common.GetString("no"),
						(int)appCommonWindowView.ButtonIndex.DOUBLE_NO);
				}
				// The left button of the two-button window runs OnRecoverStamina, which checks
				// orbs and stamina again before sending any request.
				window.SetOnDoubleLeft(OnRecoverStamina);
				viewController.Push(window.GetId(),window);
			}
		}

		appSoundManager.instance.PlaySE("btnNext");
		return false;
	}
	//--------------------------------------------------------------------------
	/*
	 * タッチイベント.箱拡張.
	 */
	bool OnExtendBox(sysEventController.Message msg)
	{
		appCommonWindowView window = null;
		// The current slot count is compared with the system cap. For example, 200 against a
		// max_box of 200 takes the cannot-extend branch, because the test is >=.
		int	currentBox	= appPlayerPrefs.playerData.max_char_slot;
		int maxBox		= appCommonParam.GetConstInt(appCommonParam.Category.SYSTEM, "max_box");
		if( currentBox >= maxBox ){
			window = new appCommonWindowView(
				"cannotExtend",
				appCommonWindowView.WindowType.SINGLE,
				false
			);
			if (window != null)
			{
				appMessageParam.MessageSet set = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Shop", "ExtendBox");
				if (set != null)
				{
					window.SetTitle(set.GetString("cannotTitle"));
					string msg1			= set.GetString("cannotMsg");
					// The <n> placeholder is replaced with the current slot count; the OK label
					// below is set even when the message set is missing.
					msg1					= msg1.Replace("<n>", currentBox.ToString());
					window.SetMessage(msg1);
				}
				string ok	= appLocalMessageParam.GetString(
					appLocalMessageParam.Category.COMMON, "System", "base", "ok");
				
				//ラベル:ok
				window.SetButtonLabel(ok, (int)appCommonWindowView.ButtonIndex.SINGLE_OK);
				
				viewController.Push(window.GetId(),window);
				appSoundManager.instance.PlaySE("btnNext");
			}			
			// Returning here means the confirm window below is never built once the cap has been
			// reached.
			return false;
		}
		
		window = new appCommonWindowView(
			"extendConfirm",
			appCommonWindowView.WindowType.DOUBLE
		);
		if (window != null)
		{
			appMessageParam.MessageSet set = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Shop", "ExtendBox");
			if (set != null)
			{
				window.SetTitle(set.GetString("title"));
				// Worked example: before 100 and add_box 5 give after 105. The <add>, <max>,
				// <before> and <after> placeholders become 5, the cap, 100 and 105.
				int add				= appCommonParam.GetConstInt(appCommonParam.Category.SYSTEM, "add_box");
				int before			= appPlayerPrefs.playerData.max_char_slot;
				int after			= before + add;
				string msg1			= set.GetString("message");
				msg1				= msg1.Replace("<add>", add.ToString());
				msg1				= msg1.Replace("<max>", maxBox.ToString());
				msg1				= msg1.Replace("<before>", before.ToString());
				msg1				= msg1.Replace("<after>", after.ToString());
				window.SetMessage(msg1);
				appMessageParam.MessageSet common = appLocalMessageParam.GetMessageSet(
					appLocalMessageParam.Category.COMMON, "System", "base");
				if (common != null){
					window.SetButtonLabel(
						common.GetString("yes"),
						(int)appCommonWindowView.ButtonIndex.DOUBLE_YES);
					window.SetButtonLabel(
						common.GetString("no"),
						(int)appCommonWindowView.ButtonIndex.DOUBLE_NO);
				}
				// The delegate type takes no arguments, so this binds the parameterless
				// OnExtendBox overload, not the touch handler it is called from.
				window.SetOnDoubleLeft(OnExtendBox);
				viewController.Push(window.GetId(),window);
				appSoundManager.instance.PlaySE("btnNext");
			}
		}
		return false;
	}
	//--------------------------------------------------------------------------
	/*
	 * タッチイベント.ガチャチケット購入.
	 */
	bool OnBuyTicket(sysEventController.Message msg)
	{
		// The shop view is replaced by the ticket selection view.
		viewController.ClosePush(
			"buyTicket",
			new appHomeShopTicketSelectView("buyTicket")
		);

		appSoundManager.instance.PlaySE("btnNext");
		return false;
	}
	//--------------------------------------------------------------------------
	/*
	 * タッチイベント.閉じる.
	 */
	bool OnClose(sysEventController.Message msg)
	{
		// Pop removes this view; the back sound differs from the next sound used by the other
		// handlers.
		viewController.Pop();
		appSoundManager.instance.PlaySE("btnBack");
		return false;
	}
	//--------------------------------------------------------------------------
	/*
	 * スタミナ回復.
	 */
	void OnRecoverStamina()
	{
		// The common message set is fetched once and reused for the OK label in both early-exit
		// windows.
		appMessageParam.MessageSet commonMsg= appLocalMessageParam.GetMessageSet(
			appLocalMessageParam.Category.COMMON, "System", "base");

		// A total of zero or less stops the flow with a no-orb window before the stamina check or
		// any request.
		if( appPlayerPrefs.playerData.totalMoney <= 0 ){
			appCommonWindowView window = new appCommonWindowView(
				"noneOrb",
				appCommonWindowView.WindowType.SINGLE,
				false
			);
			if( window != null){
				appMessageParam.MessageSet set = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Common", "Message");
				if (set != null ){
					window.SetTitle(set.GetString("noneOrbTitle"));
					window.SetMessage(set.GetString("noneOrb"));
				}
				
				if (commonMsg != null){
					window.SetButtonLabel(
						commonMsg.GetString("ok"),
						(int)appCommonWindowView.ButtonIndex.SINGLE_OK);
				}
				viewController.Push(window.GetId(),window);
				return;
			}
		}

		// Stamina at or above its maximum stops the flow with an already-full window, so no orbs
		// are spent.
		if( appPlayerPrefs.GetStamina() >= appPlayerPrefs.GetStaminaMax() ){
			appCommonWindowView window = new appCommonWindowView(
				"staminaMax",
				appCommonWindowView.WindowType.SINGLE,
				false
			);
			if (window != null)
			{
				appMessageParam.MessageSet set = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Shop", "RecoverStamina");
				if (set != null){
					window.SetTitle(set.GetString("alreadyMaxTitle"));
					window.SetMessage(set.GetString("alreadyMax"));
				}
				
				if (commonMsg != null){
					window.SetButtonLabel(
						commonMsg.GetString("ok"),
						(int)appCommonWindowView.ButtonIndex.SINGLE_OK);
				}
				viewController.Push(window.GetId(),window);
				return;
			}
		}

		// The shop item list held in player prefs is searched; with no list, nothing happens and
		// input stays enabled.
		appNetworkElement.DataShopItem[]	itemDatas = appPlayerPrefs.shopItemDatas;
		if (itemDatas == null){return;}
		// Array.Find returns the first element whose id equals the stamina item id, or the type's
		// default when none matches.
		appNetworkElement.DataShopItem shopItemData = Array.Find(itemDatas,
			             delegate(appNetworkElement.DataShopItem i) {
			return (i.id == STAMINA_RECOVER_SHOP_ITEM_ID);
		});
		// An id of 0 is taken as no match, and the method leaves without a request.
		if (shopItemData.id == 0){return;}
		
		appNetElm_MoneyUse money = new appNetElm_MoneyUse(
			new appNetElm_MoneyUse.Request{
				shop_item_id = shopItemData.id
			}
		);
		
		if (money != null) {
			// All three callbacks must be set before the request is queued, because they are what
			// remove the overlay and turn input back on.
			money.OnSuccess  = OnRecoverSuccess;
			money.OnErrBegin = OnRecoverErrorBegin;
			money.OnError    = OnRecoverError;
		}
		// The request is queued on the network singleton; its outcome arrives only through the
		// callbacks above.
		appNetwork.instance.RequestAdd(money, true);
		
		// An overlay is created only when none exists, so it is never stacked on top of another.
		if (NGUILoading.HasInstance() == false){
			NGUILoading.Create("connecting", true);
		}

		// Input stays off until OnRecoverSuccess or OnRecoverError turns it back on.
		OnInputDisable();
	}
	//-------------------------------------------------------------------
	/*
	 * 回復成功.
	 */
	void OnRecoverSuccess(appNetworkElement elm)
	{
		// The typed response is read from the finished network element.
		appNetElm_MoneyUse.Response res = elm.GetResponse<appNetElm_MoneyUse.Response>();

		if( res != null ){
			// The whole player data object is replaced by the server's copy and saved, so updated
			// stamina and orb totals come from the server.
			appPlayerPrefs.playerData	= res.user;	// プレイヤーパラメータ.
			appPlayerPrefs.SavePlayer();
		}

		appCommonWindowView window = new appCommonWindowView(
			"recoverSuccess",
			appCommonWindowView.WindowType.SINGLE,
			false
		);
		if (window != null)
		{
			appMessageParam.MessageSet set = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Shop", "RecoverStamina");
			if (set != null)
			{
				window.SetTitle(set.GetString("successTitle"));
				window.SetMessage(set.GetString("success"));
			}

			appMessageParam.MessageSet commonMsg= appLocalMessageParam.GetMessageSet(
				appLocalMessageParam.Category.COMMON, "System", "base");
			if (commonMsg != null){
				window.SetButtonLabel(
					commonMsg.GetString("ok"),
					(int)appCommonWindowView.ButtonIndex.SINGLE_OK);
			}
			viewController.Push(window.GetId(),window);
		}
		// The overlay is removed only after the success window has been pushed.
		if (NGUILoading.HasInstance() == true){
			NGUILoading.Destroy();
		}
		OnInputEnable();
	}
	//-------------------------------------------------------------------
	/*
	 * 回復失敗.
	 */
	void OnRecoverErrorBegin()
	{
		// On failure, the overlay is removed here and input is restored in OnRecoverError, so both
		// callbacks are needed to return the screen to normal.
		if (NGUILoading.HasInstance() == true){
			NGUILoading.Destroy();
		}
	}
	//-------------------------------------------------------------------
	/*
	 * 回復失敗.
	 */
	void OnRecoverError(appNetworkElement elm)
	{
		// Input is turned back on without any window from this view.
		OnInputEnable();
	}
	//-------------------------------------------------------------------
	/*
	 * 箱拡張.
	 */
	void OnExtendBox()
	{
		// The orb check mirrors OnRecoverStamina; the box cap was already checked before the
		// confirm window was offered.
		if( appPlayerPrefs.playerData.totalMoney <= 0 ){
			appCommonWindowView window = new appCommonWindowView(
				"noneOrb",
				appCommonWindowView.WindowType.SINGLE,
				false
			);
			if( window != null){
				appMessageParam.MessageSet set = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Common", "Message");
				if (set != null ){
					window.SetTitle(set.GetString("noneOrbTitle"));
					window.SetMessage(set.GetString("noneOrb"));
				}
				appMessageParam.MessageSet commonMsg= appLocalMessageParam.GetMessageSet(
					appLocalMessageParam.Category.COMMON, "System", "base");
				if (commonMsg != null){
					window.SetButtonLabel(
						commonMsg.GetString("ok"),
						(int)appCommonWindowView.ButtonIndex.SINGLE_OK);
				}
				viewController.Push(window.GetId(),window);
				return;
			}
		}

		// The same lookup and request flow as stamina recovery, using the box extension item id.
		appNetworkElement.DataShopItem[]	itemDatas = appPlayerPrefs.shopItemDatas;
		if (itemDatas == null){return;}
		appNetworkElement.DataShopItem shopItemData = Array.Find(itemDatas,
		delegate(appNetworkElement.DataShopItem i) {
			return (i.id == BOX_EXTEND_SHOP_ITEM_ID);
		});
		// An id of 0 means no matching item, and the method leaves without a request.
		if (shopItemData.id == 0){return;}
		
		appNetElm_MoneyUse money = new appNetElm_MoneyUse(
			new appNetElm_MoneyUse.Request{
				shop_item_id = shopItemData.id
			}
		);
		
		if (money != null) {
			// The success and error callbacks restore the overlay and input state exactly as in
			// the recovery flow.
			money.OnSuccess  = OnExtendSuccess;
			money.OnErrBegin = OnExtendErrorBegin;
			money.OnError    = OnExtendError;
		}
		appNetwork.instance.RequestAdd(money, true);
		
		if (NGUILoading.HasInstance() == false){
			NGUILoading.Create("connecting", true);
		}

		// Input stays off until OnExtendSuccess or OnExtendError runs.
		OnInputDisable();
	}
	//-------------------------------------------------------------------
	/*
	 * 拡張成功.
	 */
	void OnExtendSuccess(appNetworkElement elm)
	{ 
		appNetElm_MoneyUse.Response res = elm.GetResponse<appNetElm_MoneyUse.Response>();
		
		if( res != null ){
			// The server's player data replaces the local copy before the message below reads it.
			appPlayerPrefs.playerData	= res.user;	// プレイヤーパラメータ.
			appPlayerPrefs.SavePlayer();
		}
		
		appCommonWindowView window = new appCommonWindowView(
			                             "extendSuccess",
			                             appCommonWindowView.WindowType.SINGLE,
			                             false
		);
		if (window != null)
		{
			appMessageParam.MessageSet set = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Shop", "ExtendBox");
			if (set != null)
			{
				window.SetTitle(set.GetString("successTitle"));
				// This reads the freshly saved player data, so <n> shows the slot count after
				// extension.
				int n			= appPlayerPrefs.playerData.max_char_slot;
				string msg1		= set.GetString("success");
				msg1			= msg1.Replace("<n>", n.ToString());
				window.SetMessage(msg1);
			}
			
			appMessageParam.MessageSet commonMsg= appLocalMessageParam.GetMessageSet(
				appLocalMessageParam.Category.COMMON, "System", "base");
			if (commonMsg != null){
				window.SetButtonLabel(
					commonMsg.GetString("ok"),
					(int)appCommonWindowView.ButtonIndex.SINGLE_OK);
			}
			viewController.Push(window.GetId(),window);
		}
		if (NGUILoading.HasInstance() == true){
			// The overlay is removed after the window has been pushed, then input is turned back
			// on.
			NGUILoading.Destroy();
		}
		OnInputEnable();
	}
	//-------------------------------------------------------------------
	/*
	 * 拡張失敗.
	 */
	void OnExtendErrorBegin()
	{
		// The failure path only removes the overlay; OnExtendError turns input back on.
		if (NGUILoading.HasInstance() == true){
			NGUILoading.Destroy();
		}
	}
	//-------------------------------------------------------------------
	/*
	 * 拡張失敗.
	 */
	void OnExtendError(appNetworkElement elm)
	{
		// Input is turned back on; the error itself gets no window from this view.
		OnInputEnable();
	}
	/*=========================================================================*/
	/*
	 * セットアップ
	 */
	//-----------------------------------------------------------------
	/**
	 *	ボタンセットアップ.
	 */
	void SetupButtonShop()
	{
		// The names must match button objects inside the shop prefab; each one is tied to the
		// touch event with the matching handler.
		m_BtnContainerShop.BindButtonToEvent("Close", TouchEvent.CLOSE);
		m_BtnContainerShop.BindButtonToEvent("btn_buyOrb", TouchEvent.BUY_ORB);
		m_BtnContainerShop.BindButtonToEvent("btn_recoverStm", TouchEvent.RECOVER_STM);
		m_BtnContainerShop.BindButtonToEvent("btn_extendBox", TouchEvent.EXTEND_BOX);
		m_BtnContainerShop.BindButtonToEvent("btn_buyTicket", TouchEvent.BUY_TICKET);
	}
	//-----------------------------------------------------------------
	/**
	 * UIセットアップ.
	 */
	void SetupUIShop()
	{
	}

	//-----------------------------------------------------------------
	/**
	 * リソースロード.
	 */
	void LoadResourceShop()
	{
		//!< 読み込み開始.
		m_Requests.Add("cmnShop",
		               appAsset.loader.LoadBuiltin(true,
		                                           "Prefabs/UI/Home/CommonMenu/Panel_CommonShop.prefab",
		                                           null)
		               );
	}
	/*=========================================================================*/
	/**
	 * ボタンコンテナ作成.
	 */
	void CreateButtonContainerShop(GameObject rootObj)
	{
		// ロードテーブルから生成.
		
		m_BtnContainerShop= appUIUtil.SetupButtonContainer(
			                 m_Requests.Get("cmnShop"),
			                 GetId());
	}
	/*=========================================================================*/
	/*
	 *  更新関数.
	 */
	/*-------------------------------------------------------------------------*/
	protected override void StateChange(sysStateMachine state)
	{
	}
	//-------------------------------------------------------------------------
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// The shop atlas is loaded at the start of loading; Release unloads it.
		appUIAtlasContainer.instance.AtlasLoad("atlas_shop");
		// NGUILoading作成.
		if (NGUILoading.HasInstance() == false){
			// This overlay lasts through every load step and is destroyed at the end of
			// StateLoad_End.
			NGUILoading.Create("loading", false);
		}
	}
	//-------------------------------------------------------------------------
	protected override void StateLoad_Main(sysStateMachine state)
	{
		// Steps: 0 decides on a time resync, 5 waits for it, 10 checks for a new day, 20 waits for
		// atlases and starts the prefab load, and 50 hands off to the base.
		switch(state.proc){
		// 経過時間と秒数に温度差があった場合.
		case 0:
			// A server time adjustment is requested when client time and absolute time disagree,
			// or when a new day has passed.
			if(appNetworkUtil.CheckAbsoluteTimeAndClientTime() || appPlayerPrefs.IsPassNewDay()) {
				appNetElm_AdjustTime time = new appNetElm_AdjustTime();
				// When the adjustment connection ends, the machine moves on from its wait step to
				// the new-day check.
				time.OnCnctEnd = delegate {
					state.proc= 10;
				};
				appNetwork.instance.RequestAdd(time);

				// Step 5 does nothing, so loading stays paused until the callback above sets step
				// 10.
				state.proc= 5;
			}
			else {
				state.proc= 10;
			}
			break;
		case 5:
			break;
		// 日付が切り替わっていたら.
		case 10:
			// A new day sends the app to the title scene, and step 100 matches no case, so loading
			// stops here.
			if(appPlayerPrefs.IsPassNewDay()){
				//タイトル画面へ飛ぶ.
				sysSceneManager.instance.current.PushScene("title", true);
				state.proc = 100;
				return;
			}
			state.proc = 20;
			break;
			// 読み込み開始.
		case 20:
			// The prefab load waits until the atlas container is no longer busy, including the
			// shop atlas requested in StateLoad_Begin.
			if( appUIAtlasContainer.instance.IsBusy() ){
				break;
			}
			// The prefab request is queued exactly once, because the step moves to 50 right after.
			LoadResourceShop();
			state.proc= 50;
			break;
			// 読み込み終了へ遷移.
		case 50:
			// From here the base handles the rest of the loading, each time it runs.
			base.StateLoad_Main(state);
			
			break;
		}
	}
	//-------------------------------------------------------------------------
	/**
	 * UI初期化.
	 */
	protected override void StateLoad_End(sysStateMachine state)
	{
		// The base load end runs first; the container is then built from the loaded cmnShop
		// request.
		base.StateLoad_End(state);

		// ボタンコンテナ作成.
		CreateButtonContainerShop(null);
		
		// The open/close controller needs the container's root, so the container has to be created
		// first.
		m_OpenClose= new appUiOpenCloseController();
		m_OpenClose.Initialize(m_BtnContainerShop.RootObject);
		
		// ボタンセットアップ.
		SetupButtonShop();
		SetupUIShop();
		
		// The home main view's background is turned on if that layer and view exist.
		sysViewLayer layer= this.viewController.GetLayer("homeMain");
		if(layer != null){
			appHomeMainView view= layer.GetView<appHomeMainView>();
			if(view != null){
				view.SetBackgroundActive(true);
			}
		}
		
		// The panel stays hidden until the open state makes it visible and plays the open
		// animation.
		m_BtnContainerShop.RootObject.SetActive(false);

		// NGUILoading破棄.
		if (NGUILoading.HasInstance() == true){
			// Removes the overlay created in StateLoad_Begin.
			NGUILoading.Destroy();
		}
	}
	
	//-------------------------------------------------------------------------
	/**
	 *  OPEN中.
	 */
	protected override void StateOpen_Begin(sysStateMachine state)
	{
	}
	//-------------------------------------------------------------------------
	/**
	 *  OPEN中.
	 */
	protected override void StateOpen_Main(sysStateMachine state)
	{
		// Step 0 moves straight to 10, step 10 shows the panel and starts opening, and step 20
		// waits for IsOpened.
		switch(state.proc){
		case 0:
			state.proc = 10;
			break;
			
		case 10:
			//!< UIを可視にして「開く」演出を行う.
			if(m_BtnContainerShop != null){
				m_BtnContainerShop.RootObject.SetActive(true);
			}
			
			//	画面開く.
			if(m_OpenClose!=null){
				m_OpenClose.Open();
			}
			state.proc= 20;
			break;
			
		case 20:
			// Once open, the main state is requested; step 100 matches no case, so the request is
			// made only once.
			if(m_OpenClose.IsOpened){
				state.RequestState("main");
				state.proc = 100;
			}
			break;
		}
	}
	//-------------------------------------------------------------------------
	/**
	 *  OPEN終了.
	 */
	protected override void StateOpen_End(sysStateMachine state)
	{
		base.StateOpen_End(state);
		
		// キュー.
		appHomeParams.HomeInputQueue	home;
		
		// A queued home input addressed to this view id is replayed as a touch event and then
		// removed from the queue.
		home = appHomeParams.Instance.GetTopQueue();
		if (home != null && home.viewName==this.GetId())
		{
			this.touchEvent.Send(home.touchEvent);
			appHomeParams.Instance.DequeueInput();
		}
	}
	
	//-------------------------------------------------------------------------
	/**
	 *  CLOSE中.
	 */
	protected override void StateClose_Begin(sysStateMachine state)
	{
		//	画面閉じる.
		m_OpenClose.Close();
	}
	
	//-------------------------------------------------------------------------
	/**
	 *  CLOSE中.
	 */
	protected override void StateClose_Main(sysStateMachine state)
	{
		// The idle state is requested once the close animation started in StateClose_Begin has
		// finished.
		if(m_OpenClose.IsClosed){
			state.RequestState("idle");
		}
	}
	
	//-------------------------------------------------------------------------
	/**
	 *  CLOSE終了.
	 */
	protected override void StateClose_End(sysStateMachine state)
	{
		// Marks the close as finished.
		m_CloseEnd		= true;
	}
	
	//-------------------------------------------------------------------------
	/**
	 *  メイン中.
	 */
	protected override void StateMain_Begin(sysStateMachine state)
	{
		base.StateMain_Begin(state);
	}
	//-------------------------------------------------------------------------
	/**
	 *  メイン中.
	 */
	protected override void StateMain_Main(sysStateMachine state)
	{
		base.StateMain_Main(state);
	}
	//-------------------------------------------------------------------------
	/**
	 *  メイン終了.
	 */
	protected override void StateMain_End(sysStateMachine state)
	{
		base.StateMain_End(state);
	}
}
