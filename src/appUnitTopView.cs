/*
 * Runs the unit menu screen. It loads the unit panel prefab, builds a button container and binds
 * ten buttons to touch events. Nine of them hand over through ClosePush to a unit-related view,
 * such as deck organizing, a unit list mode, exchange or evolution items, and the last one pops
 * this view. SetupUIUnit shows a Campaign object only while a valid great-success-up game event is
 * running. Loading waits for the atlas container before handing off to the base. StateLoad_End
 * then builds the container, the open/close controller and the bindings, in that order.
 */
using System;

using UnityEngine;

public class appUnitTopView : sysViewBase
{
	/// <summary>
	/// Event indices that key both the touch table and the button bindings; MAX sizes the table, so
	/// new events go before it.
	/// </summary>
	public enum TouchEvent
	{
		ORGANIZE = 0,
		COMPOSITE,
		EVOLVE,
		SALE,
		EXCHANGE,
		BOX,
		COLLECTION,
		FRIEND,
		EVOLUTION_ITEM,
		CLOSE,
		MAX
	}
	
	//==========================================================================
	/*
	 * メンバ変数.
	 */
	appUIButtonContainer	m_BtnContainerUnit		= null;
	/// <summary>
	/// Open/close animation controller built on the container root in StateLoad_End and polled by
	/// the open and close states.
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
	public appUnitTopView(string	id) : base(id)
	{

	}
	//--------------------------------------------------------------------------
	public override void Initialize(sysViewController	controller)
	{
		base.Initialize(controller);
		SetupTouchEventUnit();
	}
	//--------------------------------------------------------------------------
	/**
	 *  解放.
	 */
	//--------------------------------------------------------------------------
	public override void Release()
	{
		// Base release comes first, then the controller is dropped and the button container
		// released; unlike the shop view, no atlas is unloaded.
		base.Release();

		if( m_OpenClose != null){
			m_OpenClose= null;
		}
		ReleaseUnit();
	}
	//--------------------------------------------------------------------------
	/**
	 *  解放.
	 */
	//--------------------------------------------------------------------------
	public void ReleaseUnit()
	{
		if( m_BtnContainerUnit != null){
			m_BtnContainerUnit.Release();
			m_BtnContainerUnit= null;
		}
	}
	//--------------------------------------------------------------------------
	/*
	 * タッチイベント登録.
	 */
	void SetupTouchEventUnit()
	{
		// One handler slot per enum value below MAX.
		touchEvent.Initialize((int)TouchEvent.MAX);

		// Each handler is bound for the MAIN phase under the same enum value that SetupButtonUnit
		// binds to a button name.
		touchEvent.SetProcess((int)sysEventController.Phase.MAIN, TouchEvent.ORGANIZE, OnOrganize);
		touchEvent.SetProcess((int)sysEventController.Phase.MAIN, TouchEvent.COMPOSITE, OnComposite);
		touchEvent.SetProcess((int)sysEventController.Phase.MAIN, TouchEvent.EVOLVE, OnEvolve);
		touchEvent.SetProcess((int)sysEventController.Phase.MAIN, TouchEvent.SALE, OnSale);
		touchEvent.SetProcess((int)sysEventController.Phase.MAIN, TouchEvent.EXCHANGE, OnExchange);
		touchEvent.SetProcess((int)sysEventController.Phase.MAIN, TouchEvent.BOX, OnUnitBox);
		touchEvent.SetProcess((int)sysEventController.Phase.MAIN, TouchEvent.COLLECTION, OnCollection);
		touchEvent.SetProcess((int)sysEventController.Phase.MAIN, TouchEvent.FRIEND, OnFriend);
		touchEvent.SetProcess((int)sysEventController.Phase.MAIN, TouchEvent.EVOLUTION_ITEM, OnEvolutionItem);
		
		touchEvent.SetProcess((int)sysEventController.Phase.MAIN, TouchEvent.CLOSE, OnClose);
	}
	//--------------------------------------------------------------------------
	/*
	 * タッチイベント.チーミング.
	 */
	bool OnOrganize(sysEventController.Message msg)
	{
		viewController.ClosePush(
			"deckSelect",
			new appHomeDeckSelectView("deckSelect",
		                          appHomeDeckSelectView.ViewMode.ORGANIZE)
		);

		appSoundManager.instance.PlaySE("btnNext");
		return false;
	}
	//--------------------------------------------------------------------------
	/*
	 * タッチイベント.強化合成.
	 */
	bool OnComposite(sysEventController.Message msg)
	{
		// Five handlers open appHomeUnitListView and differ only in view id and WindowType; here
		// it is the composite mode.
		appHomeUnitListView view = new appHomeUnitListView("selectComposite",
		                                                   appHomeUnitListView.WindowType.COMPOSITE
		);
		if(view != null){
			viewController.ClosePush(view.GetId(), view);
			appSoundManager.instance.PlaySE("btnNext");
		}

		return false;
	}
	//--------------------------------------------------------------------------
	/*
	 * タッチイベント.進化.
	 */
	bool OnEvolve(sysEventController.Message msg)
	{
		appHomeUnitListView view = new appHomeUnitListView(
			"selectEvolve",
			appHomeUnitListView.WindowType.SELECT_EVOLVE
		);
		if(view != null){
			viewController.ClosePush(view.GetId(), view);

			appSoundManager.instance.PlaySE("btnNext");
		}
		return false;
	}
	//--------------------------------------------------------------------------
	/*
	 * タッチイベント.売却.
	 */
	bool OnSale(sysEventController.Message msg)
	{
		appHomeUnitListView view = new appHomeUnitListView(
			"unitSale",
			appHomeUnitListView.WindowType.SALE
		);
		if(view != null){
			viewController.ClosePush(view.GetId(), view);

			appSoundManager.instance.PlaySE("btnNext");
		}
		return false;
	}	
	//--------------------------------------------------------------------------
	/*
	 * タッチイベント.交換.
	 */
	bool OnExchange(sysEventController.Message msg)
	{

		// Exchange has its own selection view instead of a unit list mode.
		viewController.ClosePush("unitExchange",
		                         new appHomeUnitExchangeSelectView("unitExchange")
		);

		appSoundManager.instance.PlaySE("btnNext");
		return false;
	}
	//--------------------------------------------------------------------------
	/**
	 * タッチイベント.笹箱.
	 */
	bool OnUnitBox(sysEventController.Message msg)
	{
		appHomeUnitListView view = new appHomeUnitListView(
			"unitList",
			appHomeUnitListView.WindowType.LIST
		);
		if(view != null){
			viewController.ClosePush(view.GetId(), view);

			appSoundManager.instance.PlaySE("btnNext");
		}
		return false;
	}
	//--------------------------------------------------------------------------
	/**
	 * タッチイベント.コレクション.
	 */
	bool OnCollection(sysEventController.Message msg)
	{
		appHomeUnitListView view = new appHomeUnitListView(
			"unitCollection",
			appHomeUnitListView.WindowType.COLLECTION
		);
		if(view != null){
			viewController.ClosePush(view.GetId(), view);

			appSoundManager.instance.PlaySE("btnNext");
		}

		return false;
	}
	//--------------------------------------------------------------------------
	/**
	 * タッチイベント.フレンド.
	 */
	bool OnFriend(sysEventController.Message msg)
	{
		appHomeUnitListView view = new appHomeUnitListView(
			"friendRental",
			appHomeUnitListView.WindowType.FRIEND_RENTAL
		);
		if(view != null){
			viewController.ClosePush(view.GetId(), view);

			appSoundManager.instance.PlaySE("btnNext");
		}

		return false;
	}
	//--------------------------------------------------------------------------
	/**
	 * タッチイベント.進化アイテム.
	 */
	bool OnEvolutionItem(sysEventController.Message msg)
	{
		viewController.ClosePush(
			"evolutionItem",
			new appHomeEvolutionItemView("evolutionItem")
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
		// Pops this view and plays the back sound.
		viewController.Pop();
		appSoundManager.instance.PlaySE("btnBack");
		return false;
	}
	/*=========================================================================*/
	/*
	 * セットアップ
	 */
	//-----------------------------------------------------------------
	/**
	 *	ボタンセットアップ.
	 */
	void SetupButtonUnit()
	{
		// The names must exist in the unit prefab; each one is tied to the event whose handler was
		// registered in SetupTouchEventUnit.
		m_BtnContainerUnit.BindButtonToEvent("btn_Teaming", TouchEvent.ORGANIZE);
		m_BtnContainerUnit.BindButtonToEvent("btn_Strengthen", TouchEvent.COMPOSITE);
		m_BtnContainerUnit.BindButtonToEvent("btn_Evolution", TouchEvent.EVOLVE);
		m_BtnContainerUnit.BindButtonToEvent("btn_Sale", TouchEvent.SALE);
		m_BtnContainerUnit.BindButtonToEvent("btn_Exchange", TouchEvent.EXCHANGE);
		m_BtnContainerUnit.BindButtonToEvent("btn_Box", TouchEvent.BOX);
		m_BtnContainerUnit.BindButtonToEvent("btn_Collection", TouchEvent.COLLECTION);
		m_BtnContainerUnit.BindButtonToEvent("btn_Friend", TouchEvent.FRIEND);
		m_BtnContainerUnit.BindButtonToEvent("btn_ItemEvolution", TouchEvent.EVOLUTION_ITEM);
		m_BtnContainerUnit.BindButtonToEvent("Close", TouchEvent.CLOSE);
	}
	//-----------------------------------------------------------------
	/**
	 * UIセットアップ.
	 */
	void SetupUIUnit()
	{
		// The campaign marker stays hidden unless an event passes every test below.
		bool is_great_success_up = false;
		appNetworkElement.DataGameEvent[] events = appPlayerPrefs.gameEventDatas;
		if (events != null) {
			// The first event that is of the great-success-up type, has a positive value and is
			// running at the current time is picked.
			appNetworkElement.DataGameEvent ev = Array.Find(events, delegate(appNetworkElement.DataGameEvent o) {
				if (o.type_id != appNetworkElement.DataGameEvent.EventType.GreatSuccessUp) {
					// 大成功率アップキャンペーンでない.
					return false;
				}
				// A value of zero or less makes the event fail the test.
				if (o.value <= 0) {
					// 違反設定.
					return false;
				}
				// 開催開始.
				long current_time = appNetworkElement.GetCurrentTime();

				// The window is inclusive at both ends. For example, with start 1000 and end 2000,
				// a current time of 1000 or 2000 matches, while 999 or 2001 does not.
				if (current_time < o.start_at) {
					// 未開始.
					return false;
				}
				if (current_time > o.end_at) {
					// 終了.
					return false;
				}

				return true;
			});
			// The flag comes from passing the picked event's type id, as an int, to
			// IsValidServerId.
			is_great_success_up = appNetworkUtil.IsValidServerId((int)ev.type_id);
		}
		// Searches all children of the container root for Campaign, and shows or hides it only if
		// it exists.
		GameObject campaignNew = NGUIUtil.FindChildAll(m_BtnContainerUnit.RootObject, "Campaign");
		if (campaignNew != null) {
			campaignNew.SetActive(is_great_success_up);
		}
	}
	//-----------------------------------------------------------------
	/**
	 * リソースロード.
	 */
	void LoadResourceUnit()
	{
		//!< 読み込み開始.
		m_Requests.Add("cmnUnit",
		               appAsset.loader.LoadBuiltin(true,
		                                           "Prefabs/UI/Home/CommonMenu/Panel_CommonUnit.prefab",
		                                           null)
		              );
	}
	/*=========================================================================*/
	/**
	 * ボタンコンテナ作成.
	 */
	void CreateButtonContainerUnit(GameObject rootObj)
	{
		// ロードテーブルから生成.

		m_BtnContainerUnit= appUIUtil.SetupButtonContainer(
			m_Requests.Get("cmnUnit"),
			GetId());
	}
	/*=========================================================================*/
	/*
	 *  更新関数.
	 */
	public override void OnActiveEnable()
	{
		base.OnActiveEnable();
	}
	/*-------------------------------------------------------------------------*/
	protected override void StateChange(sysStateMachine state)
	{
	}
	//-------------------------------------------------------------------------
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// The prefab request is queued as soon as loading begins; no atlas is loaded by this view.
		LoadResourceUnit();
	}
	//-------------------------------------------------------------------------
	protected override void StateLoad_Main(sysStateMachine state)
	{
		// Each run returns early while the atlas container is busy, so the base load step runs
		// only once it is free.
		if( appUIAtlasContainer.instance.IsBusy() ){
			return;
		}
		base.StateLoad_Main(state);
	}
	//-------------------------------------------------------------------------
	/**
	 * UI初期化.
	 */
	protected override void StateLoad_End(sysStateMachine state)
	{
		// The base load end runs first; the container is then built from the cmnUnit request
		// queued in StateLoad_Begin.
		base.StateLoad_End(state);
		// ボタンコンテナ作成.
		CreateButtonContainerUnit(null);		
		// The controller needs the container root, so it is created after the container.
		m_OpenClose= new appUiOpenCloseController();
		m_OpenClose.Initialize(m_BtnContainerUnit.RootObject);
		// ボタンセットアップ.
		SetupButtonUnit();
		// The campaign lookup searches the container root, so it has to run after the container
		// exists.
		SetupUIUnit();
		
		sysViewLayer layer= this.viewController.GetLayer("homeMain");
		if(layer != null){
			appHomeMainView view= layer.GetView<appHomeMainView>();
			if(view != null){
				view.SetBackgroundActive(true);
			}
		}
		
		// The panel stays hidden until StateOpen_Begin makes it visible and starts the open
		// animation.
		m_BtnContainerUnit.RootObject.SetActive(false);
	}
	
	//-------------------------------------------------------------------------
	/**
	 *  OPEN中.
	 */
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		//!< UIを可視にして「開く」演出を行う.
		m_BtnContainerUnit.RootObject.SetActive(true);
		//	画面開く.
		m_OpenClose.Open();
	}
	//-------------------------------------------------------------------------
	/**
	 *  OPEN中.
	 */
	protected override void StateOpen_Main(sysStateMachine state)
	{
		// Polled until the open animation reports done, and then the main state is requested.
		if(m_OpenClose.IsOpened){
			state.RequestState("main");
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
		home = appHomeParams.Instance.GetTopQueue();
		if (home != null && home.viewName==this.GetId())
		{
			// The queued value is cast to this view's TouchEvent before it is sent, and the entry
			// is dequeued only when it addresses this view id.
			this.touchEvent.Send((TouchEvent)home.touchEvent);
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
		// Waits for the close animation started in StateClose_Begin, then requests idle.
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
