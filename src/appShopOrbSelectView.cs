/*
 * Shop screen that lists orb products and starts purchases for them. Loading shows an indicator,
 * waits at least 0.3 seconds, lets any purchase recovery finish, then requests product data and
 * waits for the purchase controller to end before going to idle. Load end keeps one template row
 * under ShopObj/Grid, duplicates it once for each enabled product that has a store price (or under
 * TEST_SEQUENCE), and binds each row's button to BUY_ORB with its product table index. OnBuyOrb
 * checks busy, time, maintenance and spending limit in that order; the extra "adjust" state
 * resynchronises time and resends BUY_ORB. While the purchase controller is busy, the main state
 * shows a loading overlay and blocks input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// オーブ購入選択画面
/// </summary>
public class appShopOrbSelectView : sysViewBase
{
	//--------------------------------------------------------------------------
	// 定数
	//--------------------------------------------------------------------------
	/** リソースパス */
	private readonly string RESOURCE_PATH = "Prefabs/UI/Shop/Panel_ShopOrbSelect.prefab";


	//--------------------------------------------------------------------------
	// メンバ変数
	//--------------------------------------------------------------------------
	private appUIButtonContainer	m_BtnContainer;
	private appUiOpenCloseController m_OpenClose;
	/// <summary>
	/// Decides whether the "HomeBG" child is shown in Setup.
	/// </summary>
	private bool					m_IsDispBack = false;
	/// <summary>
	/// Set while the purchase controller reports a recovery during load; once it ends and this is
	/// cleared, product data is requested.
	/// </summary>
	private bool m_IsRecovery = false;
	/// <summary>
	/// Makes RequestProductData run once per load; reset in StateLoad_Begin.
	/// </summary>
	private bool m_CalledCheckItems = false;


	//--------------------------------------------------------------------------
	// タッチイベント
	//--------------------------------------------------------------------------
	private enum TouchEvent
	{
		RETURN,
		BUY_ORB,
		ORDINANCE,
		MAX
	}


	//--------------------------------------------------------------------------
	// メンバ関数
	//--------------------------------------------------------------------------
	/** コンストラクタ */
	public appShopOrbSelectView(string id, bool isDispBack) : base(id)
	{
		m_IsDispBack = isDispBack;
	}

	/** 初期化 */
	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);

		//----------------------------------------
		// タッチイベントの初期化.
		//----------------------------------------
		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess(0,		TouchEvent.RETURN,		OnTouchReturn);
		touchEvent.SetProcess(0,		(object)TouchEvent.BUY_ORB,		OnBuyOrb);
		touchEvent.SetProcess(0,	TouchEvent.ORDINANCE,	OnOrdinance);
		
		//----------------------------------------
		// ステート登録
		//----------------------------------------
		m_State.AddState("adjust", StateAdjust_Begin, StateAdjust_Main, StateAdjust_End);

		// Called on every Initialize, before loading starts requesting product data.
		appPurchaseController.Instance.Initialize();
	}

	/** セットアップ*/
	private void Setup()
	{
		// 背景のアトラスを使用するかどうか
		GameObject homeObj = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "HomeBG", true);
		if( homeObj != null )
		{
			// HomeBG is shown only when the view was built with isDispBack true.
			homeObj.SetActive(m_IsDispBack);
		}

		// オブジェクトのセットアップ
		ObjectsSetup();

		// イベントの割り当て
		BindEvent();
	}

	//--------------------------------------------------------------------------
	/**
	 * オブジェクトのセットアップ
	 * ※アプールコインを購入する項目が増えると複製数も変わるため
	 * シーンで作成している項目を破棄してプレハブから項目の数だけ複製する.
	 */
	private void ObjectsSetup()
	{
		Transform gridTf = null;

		//-----------------------------------------
		// 初心者セットの項目は表示しておく.
		//-----------------------------------------
		gridTf = m_BtnContainer.RootObject.transform.FindChild("ShopObj/BeginnersPack");
		// The beginners pack object is always activated, whatever its state in the prefab.
		if( gridTf != null )
		{
			if( gridTf.gameObject.activeSelf == false )
			{
				gridTf.gameObject.SetActive(true);
			}
		}

		//-----------------------------------------
		// 1個だけ残して残りを破棄する.
		//-----------------------------------------
		GameObject orbItem = null;
		gridTf = m_BtnContainer.RootObject.transform.FindChild("ShopObj/Grid");
		if( gridTf != null )
		{
			// Child 0 is kept as the template and the others are destroyed; Unity defers Destroy
			// to the end of the frame, so childCount stays the same during the loop.
			for( int i = 0; i < gridTf.childCount; i++ )
			{
				Transform childTf = gridTf.GetChild(i);
				if( childTf != null )
				{
					if( i == 0 )
					{
						orbItem = childTf.gameObject;
					}
					else
					{
						UnityEngine.Object.Destroy(childTf.gameObject);
					}
				}
			}
		}

		//-----------------------------------------
		// オブジェクトの複製・設定
		//-----------------------------------------
		if( orbItem != null )
		{
			// 表示する項目のIDを作る.
			List<string> viewIds = new List<string>();
			// Example: 5 table entries with one disabled and one with store price 0 give 3 ids,
			// unless TEST_SEQUENCE lets the priced-0 one through.
			int num = appProductParam.GetDataNum();
			for( int i = 0; i < num; ++i )
			{
				appProductParam.Data data = appProductParam.GetDataFromIndex(i);
				if( data != null && data.Enable == true )
				{
					// 値段が取得できない場合は表示しない.
					int price = appPurchaseController.Instance.GetPrice(data.ProductId);
					if( price > 0 || appPurchaseController.TEST_SEQUENCE == true )
					{
						viewIds.Add(data.GetId());
					}
				}
			}

			// リストの複製
			//
			GameObject[] result = appUIUtil.DuplicateObject(orbItem, viewIds.Count);
			for( int i = 0; i < viewIds.Count; ++i )
			{
				appProductParam.Data data = appProductParam.GetDataFromId(viewIds[i]);
				if( data != null )
				{
					// The row name becomes the ProductId so BindEvent can find it with FindChild.
					result[i].name = data.ProductId;

					// オーブの数や割引表示を設定する.
					string childName = string.Empty;
					Transform childTf = null;
					childName = "OrbNum";
					childTf = result[i].transform.FindChild(childName);
					if( childTf != null )
					{
						UILabel label = childTf.GetComponent<UILabel>();
						if( label != null )
						{
							label.text = data.GetName();
						}
					}
					childName = "Price";
					childTf = result[i].transform.FindChild(childName);
					if( childTf != null )
					{
						UILabel label = childTf.GetComponent<UILabel>();
						if( label != null )
						{
							// Falls back to the table price when the store gives none, which the
							// filter above only lets through under TEST_SEQUENCE.
							int price = appPurchaseController.Instance.GetPrice(data.ProductId);
							if( price <= 0)
							{
								price = data.Price;
							}

							string priceStr = string.Empty;
							appMessageParam.MessageSet message = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Shop", "Purchase");
							if( message != null )
							{
								priceStr = message.GetString("price");
								// If the message set is missing, priceStr stays empty and the
								// label is blanked.
								priceStr = priceStr.Replace("<n>", price.ToString());
							}
							label.text = priceStr;
						}
					}

					// 初心者セットの設定.
					childName = "BignnerPack";
					childTf = result[i].transform.FindChild(childName);
					if( childTf != null )
					{
						bool isActive = true;
						// The bonus badge shows only when BonusReward exists and is enabled.
						if( data.BonusReward == null )
						{
							isActive = false;
						}
						else
						{
							// 初心者セットが無効になっていた場合は表示しない.
							if( data.BonusReward.Enable == false )
							{
								isActive = false;
							}

							if( isActive == true )
							{
								childName = "AddNumLabel";
								Transform bonusChildTf = childTf.FindChild(childName);
								if( bonusChildTf != null )
								{
									var label = bonusChildTf.gameObject.GetComponent<UILabel>();
									if( label != null )
									{
										int bonusCount = data.BonusReward.ItemCnt;
										// おまけの数をメッセージから作る.
										string bonusText = string.Empty;
										appMessageParam.MessageSet message = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Shop", "Purchase");
										if( message != null )
										{
											bonusText = message.GetString("bonusCount");
										}
										// An empty bonusText (no message set) stays empty after
										// Replace.
										bonusText = bonusText.Replace("<n>", bonusCount.ToString());
										label.text = bonusText;
									}
								}
							}
						}
						
						// SetActive is called only when the state actually changes.
						if( childTf.gameObject.activeSelf != isActive )
						{
							childTf.gameObject.SetActive(isActive);
						}
					}
				}
			}
		}
	}

	//--------------------------------------------------------------------------
	/** ボタンを親に割り当てる */
	private void BindEvent()
	{
		// 戻る.
		m_BtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.RETURN, "btnBack");

		// 小切手ボタン
		m_BtnContainer.BindButtonToEvent("Btn_Ordinance", TouchEvent.ORDINANCE);

		// 購入ボタン.
		Transform gridTf = m_BtnContainer.RootObject.transform.FindChild("ShopObj/Grid");
		if( gridTf != null )
		{
			// i is the product table index, not the row position; filtered-out products have no
			// named row and are skipped by the continue checks.
			for( int i = 0; i < appProductParam.GetDataNum(); ++i )
			{
				appProductParam.Data data = appProductParam.GetDataFromIndex(i);
				if( data != null && data.Enable == true )
				{
					Transform childTf = gridTf.FindChild(data.ProductId);
					if( childTf == null ) continue;
					UIButton btn = childTf.GetComponent<UIButton>();
					if( btn == null ) continue;
					var btnVM = m_BtnContainer.BindButtonToEvent(btn, TouchEvent.BUY_ORB, "btnNext");
					if( btnVM != null )
					{
						// Stores the table index, the kind of index OnBuyOrb passes to
						// GetDataFromIndex.
						btnVM.values.SetField("num", i);
					}
				}
			}
		}
	}

	//--------------------------------------------------------------------------
	/** オブジェクトを解放した時に呼ばれる */
	public override void Release()
	{
		// 解放
		if( m_BtnContainer != null )
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}

		//上層にコインTOPが存在しないため破棄する
		sysViewLayer layerShopTop = viewController.GetLayer("shopTop");
		// The shop atlas is unloaded only when no "shopTop" layer is present.
		if( layerShopTop == null )
		{
			appUIAtlasContainer.instance.Unload("atlas_shop");
		}

		// Base release runs after the container and atlas are handled.
		base.Release();
	}



	//--------------------------------------------------------------------------
	// 読み込みステート
	//--------------------------------------------------------------------------
	/** 読み込み開始 */
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// Destroyed in StateLoad_End if still present.
		NGUILoading.Create("loading");

		m_IsRecovery = false;
		m_CalledCheckItems = false;

		// アセットの読み込み.
		m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, RESOURCE_PATH));
	}

	/** 読み込み待ち */
	protected override void StateLoad_Main(sysStateMachine state)
	{
		// リカバリー中かどうか.
		if( appPurchaseController.Instance.IsRecovery ==  true)
		{
			// Latched true here; only the IsEnd check below clears it.
			m_IsRecovery = true;
		}

		// Returns for the first 0.3 seconds of the load state.
		if( state.time <= 0.3f )
		{
			// 高速で決済画面を抜けた場合は動かないように少し待つ.
			return;
		}

		// 商品リスト取得
		if( m_CalledCheckItems == false )
		{
			// Product data is requested once, and only after any recovery has ended.
			if( m_IsRecovery == false)
			{
				appPurchaseController.Instance.RequestProductData();
				m_CalledCheckItems = true;
			}
			else
			{
				if( appPurchaseController.Instance.IsEnd == true )
				{
					m_IsRecovery = false;
				}
			}
		}
		else
		{
			// With the request sent, the view waits for IsEnd and then goes to idle.
			if( appPurchaseController.Instance.IsEnd == true )
			{
				// 項目リストの取得を終えたら遷移.
				state.RequestState("idle");
			}
		}
	}

	/** 読み込み終了 */
	protected override void StateLoad_End(sysStateMachine state)
	{
		// The request key is the view id used in StateLoad_Begin.
		sysAssetLoader.RequestInfo req = m_Requests.Get(GetId());
		if( req != null )
		{
			// ボタンコンテナのセットアップ
			m_BtnContainer = appUIUtil.SetupButtonContainer(req, GetId());

			// ボタンを割り当てる
			Setup();

			// 開閉
			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize(m_BtnContainer.RootObject);

			// 一度見えないように被せておく
			m_BtnContainer.RootObject.SetActive(false);
		}

		if( NGUILoading.HasInstance())
		{
			NGUILoading.Destroy();
		}
	}



	//--------------------------------------------------------------------------
	// 開くステート
	//--------------------------------------------------------------------------
	/** 開くステート開始 */
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		// 表示開始
		m_BtnContainer.RootObject.SetActive(true);

		// 開き開始.
		m_OpenClose.Open();
	}

	/** 開くステート終了待ち */
	protected override void StateOpen_Main(sysStateMachine state)
	{
		// 開き終わったら状態遷移.
		if( m_OpenClose.IsOpened == true)
		{
			state.RequestState("main");
		}
	}

	/** 開くステート終了 */
	protected override void StateOpen_End(sysStateMachine state)
	{
		// Flags the open as finished.
		m_OpenEnd = true;
	}



	//--------------------------------------------------------------------------
	// 閉じるステート
	//--------------------------------------------------------------------------
	/** 閉じるステート開始 */
	protected override void StateClose_Begin(sysStateMachine state)
	{
		// 閉じ開始.
		m_OpenClose.Close();
	}

	/** 閉じるステート終了待ち */
	protected override void StateClose_Main(sysStateMachine state)
	{
		// 閉じ終わったら状態遷移.
		if( m_OpenClose.IsClosed == true )
		{
			state.RequestState("idle");
		}
	}

	/** 閉じるステート終了 */
	protected override void StateClose_End(sysStateMachine state)
	{
		m_CloseEnd = true;

		// 非表示開始.
		m_BtnContainer.RootObject.SetActive(false);
	}


	//--------------------------------------------------------------------------
	// 時刻合わせステート
	//--------------------------------------------------------------------------
	protected void StateAdjust_Begin(sysStateMachine state)
	{
	}
	
	protected void StateAdjust_Main(sysStateMachine state)
	{
		// Step 0 starts a time-adjust request when needed and parks at 5 until its callback sets
		// 10; step 10 either returns to the title on a new day (parking at 100) or goes to main
		// and retries the purchase.
		switch (state.proc)
		{
		case 0:
			if(appNetworkUtil.CheckAbsoluteTimeAndClientTime())
			{
				// 時刻差を取る
				var network = new appNetElm_AdjustTime();
				network.OnCnctEnd = delegate() {
					state.proc = 10;
					// The connecting icon started below is closed when the request ends.
					appUIUtil.CloseConnectingIcon();
				};
				appNetwork.instance.RequestAdd(network);
				appUIUtil.StartConnectingIcon();
				state.proc = 5;
			}
			else
			{
				state.proc = 10;
			}
			break;	
		case 5:
			//待機
			break;
		case 10:
			if(appPlayerPrefs.IsPassNewDay())
			{
				sysSceneManager.instance.current.PushScene("title", true);
				state.proc = 100;
			}
			else
			{
				state.RequestState("main");
				// 購入処理をもう一度送る
				touchEvent.Send((object)TouchEvent.BUY_ORB);
			}
			break;
		}
	}
	
	protected void StateAdjust_End(sysStateMachine state)
	{
	}


	
	//--------------------------------------------------------------------------
	// メインステート
	//--------------------------------------------------------------------------
	/** メインステート開始 */
	protected override void StateMain_Begin(sysStateMachine state)
	{
		OnInputEnable();
	}

	/** メインステート */
	protected override void StateMain_Main(sysStateMachine state)
	{
		// 購入中の表示.
		if( appPurchaseController.Instance.IsBusy == true )
		{
			// Recreates the indicator when it is missing or closing, and blocks input.
			if( NGUILoading.HasInstance() == false||
				NGUILoading.instance.IsClose() == true )
			{
				NGUILoading.Create("loading");
				OnInputDisable();
			}
		}
		else
		{
			if( NGUILoading.HasInstance())
			{
				NGUILoading.Destroy();
			}
			// m_Input is checked so input is enabled only when it is off.
			if( m_Input == false )
			{
				OnInputEnable();
			}
		}
	}

	/** メインステート終了 */
	protected override void StateMain_End(sysStateMachine state)
	{
		// Leaving main always disables input and removes any loading indicator.
		OnInputDisable();

		if( NGUILoading.HasInstance())
		{
			NGUILoading.Destroy();
		}
	}


	//-------------------------------------------
	// ボタンのタッチイベント
	//
	/** オーブの購入選択 */
	private bool OnBuyOrb(sysEventController.Message msg)
	{
		//多重購入防止
		if( appPurchaseController.Instance.IsBusy == true )
		{
			return false;
		}
		
		//時刻合わせ
		if(appNetworkUtil.CheckAbsoluteTimeAndClientTime() || appPlayerPrefs.IsPassNewDay())
		{
			state.RequestState("adjust");
			return false;
		}

		// Near maintenance, a single-button window is pushed; its OK rolls the view stack back to
		// "shopTop".
		if(appPlayerPrefs.IsNearMaintenanceTime())
		{
			//リセットしてView
			appCommonWindowView view = new appCommonWindowView("nearMainte",
			                                                   appCommonWindowView.WindowType.SINGLE,
			                                                   false);
			if(view != null)
			{
				appMessageParam.MessageSet message = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.ERROR, "System","cant_go_shop");
				if(message != null)
				{
					view.SetTitle(message.GetString("title"));
					view.SetMessage(message.GetString("desc"));
					view.SetButtonLabel(appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON,"System","base", "ok"),0);
					view.SetOnSingle(delegate() {
						//シーンリセット
						viewController.Rollback("shopTop");
					});
				}
				viewController.Push(view.GetId(), view);
			}

			return false;
		}
		
		// 購入するアイテムのIDを取る.
		string buyItemId = string.Empty;
		// msg.ivalue is read as a product table index; a missing entry leaves buyItemId empty.
		appProductParam.Data data = appProductParam.GetDataFromIndex(msg.ivalue);
		if( data != null ) { buyItemId = data.ProductId; }

		// 購入額がオーバーするか確認.
		bool isOver = false;

		// Store price first; if it is 0 or less, the table price for the same id is used.
		int price = appPurchaseController.Instance.GetPrice(buyItemId);
		if( price <= 0)
		{
			appProductParam.Data pData = appProductParam.GetData(buyItemId);
			if(pData != null)
			{
				price = pData.Price;
			}
		}

		// 残額を取得
		int remainAmount = appPlayerPrefs.GetMoneyRemainAmount();

		appPlayerPrefs.MoneyLimitAge limitAge = appPlayerPrefs.GetMoneyLimitAge();
		// The limit applies only below OVER_20; example: price 1200 and remaining 1000 set isOver,
		// while a price equal to the remaining amount does not.
		if( limitAge != appPlayerPrefs.MoneyLimitAge.OVER_20 &&
			price > remainAmount )
		{
			isOver = true;
		}

		if( isOver == false )
		{
			// メッセージボックスを出す前に購入処理に移行する.
			appPurchaseController.Instance.StartPurchase(buyItemId);
		}
		else
		{
			// Shows the remaining amount instead of buying.
			OverLimitBuyOrbWindow(remainAmount);
		}

		return false;
	}

	/**
	 * 購入限界で購入できない場合のウィンドウ.
	 */
	private void OverLimitBuyOrbWindow(int remainAmount)
	{
		// メッセージ取得
		appCommonWindowView viewMessage = new appCommonWindowView("cannotbuiorb",
		                                                  appCommonWindowView.WindowType.SINGLE, false);
		if( viewMessage != null )
		{
			// メッセージの取得
			appMessageParam.MessageSet message = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Shop", "Purchase");
			if( message != null )
			{
				// エラーの文言をメッセージから取ってくる.
				string title = message.GetString("limitErrorTitle");
				string body = message.GetString("limitErrorMsg");

				viewMessage.SetTitle(title);
				// "<n>" in the message becomes the remaining amount.
				viewMessage.SetMessage(body.Replace("<n>", remainAmount.ToString()));
			}

			// 警告メッセージ用のボタンセットにする
			viewMessage.SetButtonLabel(  appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON,"System","base", "ok") ,0);
			// OK pops this warning window.
			viewMessage.SetOnSingle(delegate() {
				// ウィンドウを閉じる
				viewController.Pop();
			});

			// 表示開始
			viewController.Push(viewMessage.GetId(), viewMessage);
		}
	}

	/** 小切手を使って直接オーブを受け取る */
	private bool OnOrdinance(sysEventController.Message msg)
	{
		//多重購入防止
		if( appPurchaseController.Instance.IsBusy == true )
		{
			return false;
		}

		appWebDisplayView view = new appWebDisplayView("ordinance");
		if( view != null )
		{
			// URLの取得
			string transacitonUrl = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "URL", "base", "transaction_android");
			// With an empty URL, no view is pushed and no sound plays.
			if( string.IsNullOrEmpty(transacitonUrl) == false )
			{
				view.ChangeLoadUrl(transacitonUrl);

				// 表示し始める
				viewController.Push(view.GetId(), view);
				appSoundManager.instance.PlaySE("btnNext");
			}
		}

		return false;
	}
}
