/*
 * Runs in-app purchases as a persistent singleton component that steps a named-state machine once
 * per frame from Update, after Initialize has registered the states and started at init. A
 * purchase runs from StartPurchase through a store product request, the store purchase, a server
 * receipt check, repeated server status polls and the store finish call, and ends with a result
 * popup whose OK button returns the machine to wait. Each step writes the purchase record's status
 * through appPlayerPrefs and saves it, keyed by m_LastPurchaseInfoGuid, so an interrupted purchase
 * can later be found again by its receipt. Product checking fills a price table and hands over to
 * recovery when the plugin reports RECEIPT_RETRY, and to restore handling after the last product.
 * The m_Last fields and the recovery flag are shared between states and carry the purchase in
 * progress from one state to the next.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

////////////////////////////////////////////////////////////
// 購入コントローラー
////////////////////////////////////////////////////////////
public class appPurchaseController : MonoBehaviour
{
	////////////////////////////////////////////////////////////
	// 定数
	////////////////////////////////////////////////////////////
	public static bool TEST_SEQUENCE = false;
		
	////////////////////////////////////////////////////////////
	// 列挙子
	////////////////////////////////////////////////////////////
	// 商品チェックフェーズ
	private enum PRODUCT_CHECK_PHASE
	{
		/// <summary>
		/// Begin never sets NULL; Main forces it when the check list is empty or its first id is
		/// blank, and the switch sends it to the default branch.
		/// </summary>
		NULL = -1,
		
		REQUEST,
		WAIT,
		NEXT,
		
		NUM,
	}

	// 商品の種類
	public enum PRODUCT_TYPE
	{
		/// <summary>
		/// Values count up from 0, so NUM is 7, the number of orb products listed.
		/// </summary>
		ORB_1 = 0,
		ORB_6,
		ORB_12,
		ORB_30,
		ORB_60,
		ORB_80,
		ORB_175,
	
		NUM,
	}
	
	////////////////////////////////////////////////////////////
	// 変数
	////////////////////////////////////////////////////////////
	protected static appPurchaseController	m_Instance	= null;

	// 状態
	private sysStateMachine		m_State				= new sysStateMachine();
	// 初期化済みフラグ
	private bool				m_Initialized		= false;
	// 商品情報チェック中ProductIdリスト
	private List<string>		m_CheckProductIdList = new List<string>();
	// チェックしたProductId商品の値段
	private Dictionary<string, int> m_ProductPriceList = new Dictionary<string, int>();
	/* 
	 * -最後の購入値段
	 */
	private int m_LastProductPrice = 0;
	// 最後の購入商品
	private string m_LastProductId = string.Empty;
	// 最後の購入情報GUID
	private Guid m_LastPurchaseInfoGuid = Guid.Empty;
	// リカバリー記録
	private string m_RecoveryReceipt = string.Empty;
	/// <summary>
	/// Receipt and signature last passed to GetPurchaseInfo; each call overwrites both, even with
	/// null or empty values.
	/// </summary>
	private string m_RecoverySignature = string.Empty;

	// リカバリー判定
	private bool				m_IsPurchaseRecovery = false;

	// リストアチェック中？
	private bool				m_IsRestoreChecking = false;

	// レシートチェック中の確認ID
	private long				m_ConfirmationId	= 0;
	// レシートチェック時間間隔
	private int					m_CheckInterval		= 0;

	/// <summary>
	/// Plugin status seen on the previous frame; Update compares against it only to log changes,
	/// and it starts at the enum's default value.
	/// </summary>
	private appPurchasePlugin.Status	m_PrePluginStatus;

	// 購入コントローラのインスタンスを取得
	public static appPurchaseController Instance
	{
		// Lazily finds or creates a GameObject named "appPurchaseController", adds the component
		// if it is missing, and caches it in m_Instance.
		get
		{
			if( m_Instance == null )
			{
				GameObject go = GameObject.Find( "appPurchaseController" );
				
				if( go == null )
				{
					go = new GameObject( "appPurchaseController" );
				}
			
				m_Instance = go.GetComponent<appPurchaseController>();
				
				if( m_Instance == null )
				{
					m_Instance = go.AddComponent<appPurchaseController>();
				}

				// Keeps the object alive across scene loads, so its state machine and price table
				// persist; OnLevelWasLoaded then only resets the state.
				DontDestroyOnLoad( go );
			}
			
			return m_Instance;
		}
	}

	// 初期化済み？
	public bool IsInitialized {
		get{
			return m_Initialized;
		}
	}

	// 処理が終わっているか
	public bool IsEnd {
		get{
			// IsEnd and IsBusy are exact opposites; every state except wait, including init,
			// counts as busy.
			return (m_State.GetCurrentStateName()=="wait");
		}
	}

	// 処理中か
	public bool IsBusy {
		get{
			return (m_State.GetCurrentStateName()!="wait");
		}
	}

	// リカバリー中か
	public bool IsRecovery {
		get {
			return m_IsPurchaseRecovery;
		}
	}

	// シーンが変わった時
	private void OnLevelWasLoaded(int level)
	{
		// ステート初期化
		if( m_State.GetCurrentStateName() != "wait" )
		{
			// A scene load drops whatever step was running and returns to wait; the saved purchase
			// record keeps whatever status it last had.
			m_State.Reset("wait");
		}
	}

	////////////////////////////////////////////////////////////
	// 公開用関数
	////////////////////////////////////////////////////////////
	// 初期して初期化依頼する
	public void Initialize()
	{
		// The first call registers all thirteen states once and starts at init; later calls don't
		// register again and only restart init when the plugin reports it is not initialized.
		if( !m_Initialized )
		{
			m_State.SetChangeCallback(StateChange);
			m_State.AddState			( "init"			, StateInit_Begin			,StateInit_Main			,StateInit_End				);
			m_State.AddState			( "wait"			, StateWait_Begin			,StateWait_Main			,StateWait_End				);
			m_State.AddState			( "productcheck"	, StateProductCheck_Begin	,StateProductCheck_Main	,StateProductCheck_End		);
			m_State.AddState			( "restorecheck"	, StateRestoreCheck_Begin	,StateRestoreCheck_Main	,StateRestoreCheck_End		);
			m_State.AddState			( "recoverycheck"	, StateRecoveryCheck_Begin	,StateRecoveryCheck_Main,StateRecoveryCheck_End		);
			m_State.AddState			( "buystart"		,StateBuyStart_Begin		,StateBuyStart_Main		,StateBuyStart_End			);
			m_State.AddState			( "buyin"			, StateBuyIn_Begin			,StateBuyIn_Main		, StateBuyIn_End			);
			m_State.AddState			( "receiptcheck"	, StateReceiptCheck_Begin	,StateReceiptCheck_Main	,StateReceiptCheck_End		);
			m_State.AddState			( "checkwait"		, StateCheckWait_Begin		,StateCheckWait_Main	,StateCheckWait_End			);
			m_State.AddState			( "buyfinish"		, StateBuyFinish_Begin		,StateBuyFinish_Main	,StateBuyFinish_End			);
			m_State.AddState			( "buyfinished"		, StateBuyFinished_Begin	,StateBuyFinished_Main	,StateBuyFinished_End		);
			m_State.AddState			( "receiptrefresh"	, StateReceiptRefresh_Begin	,StateReceiptRefresh_Main,StateReceiptRefresh_End	);
			m_State.AddState			( "rebootpopup"		, StateRebootPopup_Begin	,StateRebootPopup_Main	,StateRebootPopup_End		);
			
			m_Initialized = true;
			
			m_State.Reset("init");
		}
		else if( !appPurchasePlugin.Instance.Initialized )
		{
			m_State.Reset("init");
		}
	}
	
	// 商品情報を取得するリクエスト
	public void RequestProductData()
	{
		// Rebuilds the check list from appProductParam, skipping null entries; productcheck then
		// consumes it from the front, one id at a time.
		m_CheckProductIdList.Clear();

		// 有効なプロダクトIDをかき集める
		for( int i = 0; i < appProductParam.GetDataNum(); i++ )
		{
			var paramData = appProductParam.GetDataFromIndex(i);
			if( paramData != null )
			{
				m_CheckProductIdList.Add( paramData.ProductId );
			}
		}
		
		m_State.RequestState("productcheck");
	}

	// リカバリーチェック
	protected bool CheckRecovery()
	{
		// The flag is cleared first, so calling this also cancels an earlier recovery unless the
		// plugin still reports RECEIPT_RETRY.
		m_IsPurchaseRecovery = false;

		if( appPurchasePlugin.Instance.GetStatus() == appPurchasePlugin.Status.RECEIPT_RETRY )
		{
			m_IsPurchaseRecovery = true;
		}
		
		return m_IsPurchaseRecovery;
	}

	////////////////////////////////////////////////////////////
	// 内部関数
	////////////////////////////////////////////////////////////
	// 更新処理.
	void Update()
	{
		// Before Initialize the machine has no states, so nothing is ticked or logged.
		if( !m_Initialized )
		{
			return;
		}
		
		m_State.Update();
		
		// プラグインの状態変化を見る
		if( appPurchasePlugin.Instance.Initialized )
		{
			var status = appPurchasePlugin.Instance.GetStatus();
			// Logs only on a change, while the stored previous status is refreshed every frame.
			if( status != m_PrePluginStatus )
			{
				Purchase_Log( "現在のプラグインステート : " + status.ToString() );
			}
			m_PrePluginStatus = status;
		}
	}
	
	// 購入開始
	public void StartPurchase( string productId )
	{
		// Clearing recovery makes buyin treat the receipt as belonging to the record buystart
		// creates; a product whose price was never stored goes ahead with price 0.
		m_IsPurchaseRecovery = false;
		m_LastProductId = productId;
		m_LastProductPrice = Instance.GetPrice(m_LastProductId);
		
		m_State.RequestState( "buystart" );
	}
	
	// リカバリー開始
	public void StartRecovery()
	{
		// Without a flagged recovery this returns at once; the flag stays false, which
		// recoverycheck's Main reads as finished and goes back to productcheck.
		if( !m_IsPurchaseRecovery )
		{
			m_IsPurchaseRecovery = false;
			return;
		}
		
		// 購入情報を取得して、履歴に登録する
		var purchaseInfo = GetPurchaseInfo(appPurchasePlugin.Instance.GetReceipt(),appPurchasePlugin.Instance.GetSignature());
		// Null only when the plugin receipt is empty, in which case GetPurchaseInfo has also
		// cleared the recovery flag.
		if( purchaseInfo == null )
		{
			return;
		}
		
		// Records still waiting on the server are checked again from receiptcheck; records that
		// already got to the store finish step resume at buyfinish; every other status also starts
		// at receiptcheck.
		switch( purchaseInfo.GetStatus() )
		{
		case appPlayerPrefs.PurchaseInfo.Status.REQUEST_CHECK_GAME:
		case appPlayerPrefs.PurchaseInfo.Status.RESPONSE_CHECK_WAIT:
			
			// まだサーバー問い合わせ中だった
			m_State.RequestState( "receiptcheck" );
			break;
			
		case appPlayerPrefs.PurchaseInfo.Status.REQUEST_FINISH_STORE:
		case appPlayerPrefs.PurchaseInfo.Status.RESPONSE_FINISH_WAIT:
			
			// ストアへの完了確認まで行ってなかった時
			m_State.RequestState( "buyfinish" );
			break;
		default:
			m_State.RequestState( "receiptcheck" );
			break;
		}
	}

	// 購入情報を取得する、なかったら作成する
	private appPlayerPrefs.PurchaseInfo GetPurchaseInfo( string receipt, string signature )
	{
		// Finds the saved record that matches the receipt and signature. If it is found, its
		// product, price and guid become the m_Last values that later states act on. If not, a new
		// record is created with this receipt at REQUEST_CHECK_GAME, saved, then reread by guid;
		// m_LastProductId and m_LastProductPrice keep their earlier values on that path.
		Purchase_Log("購入情報取得 : receipt = " + ((receipt == null) ? string.Empty : receipt));
		
		m_RecoveryReceipt = receipt;
		m_RecoverySignature = signature;
		
		// With no receipt nothing can be matched, so recovery is called off and no record is made.
		if( string.IsNullOrEmpty( m_RecoveryReceipt ) )
		{
			m_IsPurchaseRecovery = false;
			return null;
		}
		
		// レシートから情報を取得
		var purchaseInfo = appPlayerPrefs.GetPurchaseInfo( m_RecoveryReceipt, m_RecoverySignature );
		if( purchaseInfo == null )
		{
			// 特定できない場合
			m_LastPurchaseInfoGuid = appPlayerPrefs.CreatePurchaseInfo();
			Purchase_Log( "購入情報取得 : 見つからないので新規作成[" + m_LastPurchaseInfoGuid.ToString() + "]" );
			// The receipt and status are written and saved before the reread, so the returned
			// record already holds them.
			appPlayerPrefs.SetPurchaseInfoReceipt( m_LastPurchaseInfoGuid, m_RecoveryReceipt, m_RecoverySignature );
			appPlayerPrefs.SetPurchaseInfoStatus( m_LastPurchaseInfoGuid, appPlayerPrefs.PurchaseInfo.Status.REQUEST_CHECK_GAME );
			appPlayerPrefs.SavePlayer();
			
			purchaseInfo = appPlayerPrefs.GetPurchaseInfo( m_LastPurchaseInfoGuid );
		}
		else
		{
			// 特定できた場合
			m_LastProductId				= purchaseInfo.productId;
			m_LastProductPrice			= purchaseInfo.price;
			m_LastPurchaseInfoGuid = purchaseInfo.guid;
			Purchase_Log( "購入情報取得 : 既存データ取得[" + m_LastPurchaseInfoGuid.ToString() + "]" );
		}

		return purchaseInfo;
	}

	// 値段取得
	public int GetPrice( string productId )
	{
		// Returns 0 for any id with no stored price, for example one skipped by the product-check
		// timeout or one whose plugin price was 0 or less.
		if( m_ProductPriceList.ContainsKey(productId) )
		{
			return m_ProductPriceList[productId];
		}
		
		return 0;
	}
	
	// APIの状態確認
	private bool CheckAPIState( appNetElm_MoneyPurchase.Response.MoneyCheckState checkState )
	{
		// Maps the server's check state onto the saved record status and the next state. It
		// returns true when the state was handled and false for any other state, which callers
		// treat as still pending. FATAL_ERROR, DUPLICATE_RECEIPT and COMPLETE go to buyfinish so
		// the store transaction is finished; INTERNAL_ERROR marks ERROR_NEED_RECOVERY and goes
		// straight to buyfinished without calling RequestBuyFinish.
		switch( checkState )
		{
		case appNetElm_MoneyPurchase.Response.MoneyCheckState.FATAL_ERROR:
			
			// なんかエラー
			appPlayerPrefs.SetPurchaseInfoStatus( m_LastPurchaseInfoGuid, appPlayerPrefs.PurchaseInfo.Status.ERROR_GAME_FATAL );
			appPlayerPrefs.SavePlayer();
			// Requests the state only when the machine is not already in it.
			if( m_State.GetCurrentStateName() != "buyfinish" )	m_State.RequestState( "buyfinish");
			return true;
			
		case appNetElm_MoneyPurchase.Response.MoneyCheckState.DUPLICATE_RECEIPT:
			
			// レシートが二重
			appPlayerPrefs.SetPurchaseInfoStatus( m_LastPurchaseInfoGuid, appPlayerPrefs.PurchaseInfo.Status.ERROR_GAME_DUPLICATE_RECEIPT );
			appPlayerPrefs.SavePlayer();
			if( m_State.GetCurrentStateName() != "buyfinish" )	m_State.RequestState( "buyfinish");
			return true;
		
		case appNetElm_MoneyPurchase.Response.MoneyCheckState.INTERNAL_ERROR:
			
			// 不安定要因のエラー
			appPlayerPrefs.SetPurchaseInfoStatus( m_LastPurchaseInfoGuid, appPlayerPrefs.PurchaseInfo.Status.ERROR_NEED_RECOVERY );
			appPlayerPrefs.SavePlayer();
			if( m_State.GetCurrentStateName() != "buyfinished" )	m_State.RequestState( "buyfinished");
			return true;
			
		case appNetElm_MoneyPurchase.Response.MoneyCheckState.COMPLETE:
			
			// 完了
			appPlayerPrefs.SetPurchaseInfoStatus( m_LastPurchaseInfoGuid, appPlayerPrefs.PurchaseInfo.Status.REQUEST_FINISH_STORE );
			appPlayerPrefs.SavePlayer();
			if( m_State.GetCurrentStateName() != "buyfinish" )	m_State.RequestState( "buyfinish");
			return true;
			
		default:
			break;
		}

		return false;
	}

	////////////////////////////////////////////////////////////
	// コールバック系関数(システム)
	////////////////////////////////////////////////////////////
	// ステートが変わった時
	protected void StateChange( sysStateMachine state )
	{
	}

	//--------------------------------------
	// ステート init
	// 初期化(一度だけはじめに呼ばれる)
	//--------------------------------------
	protected void StateInit_Begin(sysStateMachine state)
	{
		Purchase_Log( "初期化ステート 開始(StateInit_Begin)" );
		
		// プラグインの初期化依頼

		if( !appPurchasePlugin.Instance.Initialized )
		{
			// The plugin receives the platform id, the player's friend code and the test flag, and
			// only when it isn't initialized yet.
			appPurchasePlugin.Instance.Initialize( 
				(int)appPlayerPrefs.GetPlatformId(),
				appPlayerPrefs.playerData.friend_code,
                TEST_SEQUENCE
			);
		}
	}
	/// <summary>
	/// Moves on after a fixed 0.2 seconds in this state and does not check whether plugin
	/// initialization succeeded.
	/// </summary>
	protected void StateInit_Main(sysStateMachine state)
	{
		// プラグインの初期化待ち(0.2秒待つ)
	
		if( state.time <= 0.2f )
		{
			return;
		}
		
		state.RequestState( "wait" );
	}
	protected void StateInit_End(sysStateMachine state)
	{
	}

	//--------------------------------------
	// ステート Wait
	// 待機中(何か依頼があるまではこのステート)
	//--------------------------------------
	protected void StateWait_Begin(sysStateMachine state)
	{
		// Every return to idle ends any recovery in progress.
		Purchase_Log( "待機ステート 開始(StateWait_Begin)" );
		
		// リカバリー終了
		m_IsPurchaseRecovery = false;
	}
	protected void StateWait_Main(sysStateMachine state)
	{
	}
	protected void StateWait_End(sysStateMachine state)
	{
	}
	
	//--------------------------------------
	// ステート ProductCheck
	// 商品情報チェック
	//--------------------------------------
	protected void StateProductCheck_Begin(sysStateMachine state)
	{
		Purchase_Log( "商品チェックステート 開始(StateProductCheck_Begin)" );

		// 設定されてなかったら、予め作っておいたものをチェックリストに入れる
		if( m_CheckProductIdList.Count <= 0 )
		{
			m_CheckProductIdList.Clear();
			
			// 有効なプロダクトIDをかき集める
			for( int i = 0; i < appProductParam.GetDataNum(); i++ )
			{
				var paramData = appProductParam.GetDataFromIndex(i);
				if( paramData != null )
				{
					m_CheckProductIdList.Add( paramData.ProductId );
				}
			}
		}

		// Each entry to this state starts again with a request for the first id left in the list.
		state.proc = (int)PRODUCT_CHECK_PHASE.REQUEST;
	}
	protected void StateProductCheck_Main(sysStateMachine state)
	{
		var proc = (PRODUCT_CHECK_PHASE)state.proc;
		
		// チェックするプロダクトIDがなかったら次へ
		if( m_CheckProductIdList == null || m_CheckProductIdList.Count <= 0 || string.IsNullOrEmpty(m_CheckProductIdList[0]) )
		{
			proc = PRODUCT_CHECK_PHASE.NULL;
		}
		
		switch( proc )
		{
		//----------------------------------
		// リクエスト
		//----------------------------------
		case PRODUCT_CHECK_PHASE.REQUEST:

			// Products are queried one at a time, always the front of the list.
			string[] productIdList = new string[]{ m_CheckProductIdList[0] };
			
			// プラグインにAPIを投げるのだが、もたらす可能性があるので、Exception処理が必要かつ、Exceptionが起こったらWAITにスルーしない
			try
			{
				appPurchasePlugin.Instance.RequestProductData( productIdList );
			}
			catch( Exception e )
			{
				// A throwing request drops that id and goes on without waiting: to the next id, or
				// to NEXT if it was the last one.
				string errorMsg = e.Message+"\n"+e.StackTrace;
				Purchase_Log( "商品チェックステート Exception : " + errorMsg );

                        // 失敗しているので飛ばして次へ
                        m_CheckProductIdList.RemoveAt(0);
                        if (m_CheckProductIdList.Count <= 0)
                        {
                            // もうない
                            state.proc = (int)PRODUCT_CHECK_PHASE.NEXT;
                            state.time = 0;
                        }
                        else
                        {
                            // まだある
                            state.proc = (int)PRODUCT_CHECK_PHASE.REQUEST;
                            state.time = 0;
                        }
                        return;
			}

			// 次へ
			state.proc = (int)PRODUCT_CHECK_PHASE.WAIT;
			state.time = 0;
			break;

		//----------------------------------
		// 待ち
		//----------------------------------
		case PRODUCT_CHECK_PHASE.WAIT:
			
			// リカバリー必要だったら、リカバリーステートにいく
			if( CheckRecovery() )
			{
				m_State.RequestState( "recoverycheck" );
				
				state.proc 	= -1;
				state.time 	= 0;
			}
			// 商品情報が取得成功できたら次へ
			else if( appPurchasePlugin.Instance.GetStatus() == appPurchasePlugin.Status.SUCCESS
				|| TEST_SEQUENCE )
			{
				// ここで商品を格納する
				string productId = m_CheckProductIdList[0];
				int price = appPurchasePlugin.Instance.GetPrice( productId );
				// Prices of 0 or less are not stored, so GetPrice returns 0 for that product.
				if( price > 0 )
				{
					// ローカルpriceにセット
					if( m_ProductPriceList.ContainsKey( productId ) )
					{
						m_ProductPriceList[productId] = price;
					}
					else
					{
						m_ProductPriceList.Add( productId, price );
					}
				}
				
				// リスト場などを更新
				m_CheckProductIdList.RemoveAt(0);
				if( m_CheckProductIdList.Count <= 0 )
				{
					// もうない
					state.proc = (int)PRODUCT_CHECK_PHASE.NEXT;
					state.time = 0;
				}
				else
				{
					
					// まだある
					state.proc = (int)PRODUCT_CHECK_PHASE.REQUEST;
					state.time = 0;
				}
			}
			// 時間切れの時,商品チェックを強制終了
			else if( state.time >= 8.0f )
			{
				state.proc 	= (int)PRODUCT_CHECK_PHASE.NEXT;
				state.time 	= 0;
			}
			break;
			
		//----------------------------------
		// 解放
		//----------------------------------
		case PRODUCT_CHECK_PHASE.NEXT:
			// After products, restore handling is checked before going idle.
			m_State.RequestState( "restorecheck" );
			break;
			
		//----------------------------------
		// エラーを避ける
		//----------------------------------
		default:
			
			// 時間をヘたらして、無限ループ回避
			if( state.time >= 0.3f )
			{
				m_State.RequestState( "restorecheck" );
				state.time = 0;
			}
			break;
		}
	}
	protected void StateProductCheck_End(sysStateMachine state)
	{
	}

	//--------------------------------------
	// ステート RestoreCheck
	// リストアチェック
	//--------------------------------------
	protected void StateRestoreCheck_Begin(sysStateMachine state)
	{
		Purchase_Log( "リストアチェックステート 開始(StateRestoreCheck_Begin)" );

		// リストア対象がchecklistに入っていたら、リストアチェックを始める
		if( appPurchasePlugin.Instance.CheckRestore() )
		{
			m_IsRestoreChecking = true;
			m_IsPurchaseRecovery = true;
			m_State.RequestState( "buyin");
		}
		else
		{
			m_IsRestoreChecking = false;
			m_State.RequestState( "wait" );
		}
	}
	protected void StateRestoreCheck_Main(sysStateMachine state)
	{
	}
	protected void StateRestoreCheck_End(sysStateMachine state)
	{
	}
	
	//--------------------------------------
	// ステート RecoveryCheck
	// リカバリーチェック
	//--------------------------------------
	protected void StateRecoveryCheck_Begin(sysStateMachine state)
	{
		Purchase_Log( "リカバリーチェックステート 開始(StateRecoveryCheck_Begin)" );

		// リカバリーを実行
		StartRecovery();
	}
	/// <summary>
	/// Runs only while the machine stays here; once StartRecovery has cleared the flag without
	/// moving on, product checking resumes.
	/// </summary>
	protected void StateRecoveryCheck_Main(sysStateMachine state)
	{
		// リカバリー終了したら商品チェックに戻す
		if( !m_IsPurchaseRecovery )
		{
			m_State.RequestState( "productcheck" );
		}
	}
	protected void StateRecoveryCheck_End(sysStateMachine state)
	{
	}
	
	//--------------------------------------
	// ステート BuyStart
	// 購入開始
	//--------------------------------------
	protected void StateBuyStart_Begin(sysStateMachine state)
	{
		Purchase_Log( "購入開始ステート 開始(StateBuyStart_Begin)" );
		
		// プラグインにデータ要求する。(ステートは、プラグインの変更で動く)
		string[] productIdList = new string[]{ m_LastProductId };
		appPurchasePlugin.Instance.RequestProductData( productIdList );
	}
	protected void StateBuyStart_Main(sysStateMachine state)
	{
		// プラグインのデータ要求が成功していたらスルー
		if( appPurchasePlugin.Instance.GetStatus() == appPurchasePlugin.Status.SUCCESS
			|| TEST_SEQUENCE )
		{
			// 最初に、購入情報を作って保存する
			m_LastPurchaseInfoGuid = appPlayerPrefs.CreatePurchaseInfo();
			appPlayerPrefs.SetPurchaseInfoProduct( m_LastPurchaseInfoGuid, m_LastProductId, m_LastProductPrice );
			appPlayerPrefs.SetPurchaseInfoStatus( m_LastPurchaseInfoGuid, appPlayerPrefs.PurchaseInfo.Status.RESPONSE_BUY_WAIT );
			appPlayerPrefs.SavePlayer();

			// プラグインに商品IDと値段を渡す
			appPurchasePlugin.Instance.RequestBuyProduct( m_LastProductId, m_LastProductPrice );

			// 次へ
			m_State.RequestState( "buyin" );
		}
	}
	protected void StateBuyStart_End(sysStateMachine state)
	{
	}

	//--------------------------------------
	// ステート BuyIn
	// 購入中
	//--------------------------------------
	protected void StateBuyIn_Begin(sysStateMachine state)
	{
		Purchase_Log( "購入ステート 開始(StateBuyIn_Begin)" );
	}
	protected void StateBuyIn_Main(sysStateMachine state)
	{
		// エラーだったら失敗
		if( appPurchasePlugin.Instance.IsError )
		{
			// The plugin status is stored as the record status through a numeric cast, so the two
			// enums must share values.
			appPlayerPrefs.SetPurchaseInfoStatus( m_LastPurchaseInfoGuid, (appPlayerPrefs.PurchaseInfo.Status)appPurchasePlugin.Instance.GetStatus() );
			appPlayerPrefs.SavePlayer();
			m_State.RequestState( "buyfinished" );
		}
		else
		{
			// プラグインのデータ要求が成功していたらスルー
			if( appPurchasePlugin.Instance.IsWaiting
				|| TEST_SEQUENCE )
			{
				// 購入アクションが成功したら取得したいもの取得する
				var receipt = appPurchasePlugin.Instance.GetReceipt();
				var signature = appPurchasePlugin.Instance.GetSignature();
				if( !string.IsNullOrEmpty(receipt) || TEST_SEQUENCE)
				{
					// Defaults to the record created in buystart; in recovery mode the record
					// found by receipt replaces it.
					var tmpPurchaseInfoGuid = m_LastPurchaseInfoGuid;
					
					if( m_IsPurchaseRecovery )
					{
						Purchase_Log( "購入ステート リカバリーのチェック" );
						
						// レシートからだれの購入かを特定する
						var purchaseInfo	= GetPurchaseInfo(receipt,signature);
						if( purchaseInfo != null )
						{
							tmpPurchaseInfoGuid = purchaseInfo.guid;
							
							Purchase_Log( "購入ステート 同レシートを確認したので、ステータスをチェック" );
							Purchase_Log( "購入ステート 購入情報ステータス : " + purchaseInfo.GetStatus().ToString() );
							// A recovered receipt whose record already reached an end status only
							// needs the store transaction finished, so the server check is
							// skipped.
							switch( purchaseInfo.GetStatus() )
							{
							case appPlayerPrefs.PurchaseInfo.Status.ERROR_BUY_CANCEL:
							case appPlayerPrefs.PurchaseInfo.Status.ERROR_GAME_COMPLETE:
							case appPlayerPrefs.PurchaseInfo.Status.ERROR_NEED_RECOVERY:
							case appPlayerPrefs.PurchaseInfo.Status.ERROR_GAME_DUPLICATE_RECEIPT:
							case appPlayerPrefs.PurchaseInfo.Status.ERROR_GAME_FATAL:
							case appPlayerPrefs.PurchaseInfo.Status.PURCHASE_COMPLETE:
							{
								Purchase_Log( "購入ステート finishTransactionを呼ぶ" );

								// 次へ
								m_State.RequestState( "buyfinish" );
								return;
							}
							default:break;
							}
						}
					}
					
					// 次へ
					appPlayerPrefs.SetPurchaseInfoReceipt( tmpPurchaseInfoGuid, receipt, signature );
					appPlayerPrefs.SavePlayer();
					Purchase_Log( "購入ステート レシートのチェックへ" );
					m_State.RequestState( "receiptcheck" );
				}
			}
		}
	}
	protected void StateBuyIn_End(sysStateMachine state)
	{
	}

	//--------------------------------------
	// ステート ReceiptCheck
	// レシートチェック開始
	//--------------------------------------
	protected void StateReceiptCheck_Begin(sysStateMachine state)
	{
		Purchase_Log( "レシートチェックステート 開始(StateReceiptCheck_Begin)" );

		// 購入情報ステートを開始状態に
		appPlayerPrefs.SetPurchaseInfoStatus( m_LastPurchaseInfoGuid, appPlayerPrefs.PurchaseInfo.Status.REQUEST_CHECK_GAME );
		appPlayerPrefs.SavePlayer();
		
		// APIを呼ぶ
		if( !TEST_SEQUENCE )
		{
			// In test mode no server call is made and the machine goes on to checkwait.
			CallAPIMoneyPurchase();
		}
		else
		{
			m_State.RequestState( "checkwait" );
		}
	}
	/// <summary>
	/// Nothing here advances the state; only the MoneyPurchase success callback or a handled server
	/// state moves on from receiptcheck.
	/// </summary>
	protected void StateReceiptCheck_Main(sysStateMachine state)
	{
	}
	protected void StateReceiptCheck_End(sysStateMachine state)
	{
	}
	// 購入APIを呼ぶ
	protected void CallAPIMoneyPurchase()
	{
		// The request carries the platform id, the age limit and the receipt and signature saved
		// in the record; if the record is missing, receipt and signature are left unset.
		var	req = new appNetElm_MoneyPurchase.Request();
				
		req.platform_id	= appPlayerPrefs.GetPlatformId();
		req.age			= appPlayerPrefs.GetMoneyLimitAge();
		
		// レシートと署名は購入情報から取得する
		var purchaseInfo = appPlayerPrefs.GetPurchaseInfo( m_LastPurchaseInfoGuid );
		if( purchaseInfo != null )
		{
			req.receipt		= purchaseInfo.receipt;
            req.signature	= purchaseInfo.signature;
		}

		var apiMoneyPurchase = new appNetElm_MoneyPurchase(req);
		
		// A network error changes no state and no saved data.
		apiMoneyPurchase.OnError =
			( appNetworkElement elm ) =>
		{
			// 二度目以降のネットワーク接続性向上待ちに移行
			return;
		};
		
		// A handled server state ends the flow through CheckAPIState; any other state keeps the
		// polling interval and confirmation id for checkwait. A null response changes nothing.
		apiMoneyPurchase.OnSuccess =
			( appNetworkElement elm ) =>
		{
			// 値入れ替え
			var res = elm.GetResponse<appNetElm_MoneyPurchase.Response>();
			if( res != null )
			{
				// チェック状態をスイッチ
				if( CheckAPIState( res.state ) )
				{
					return;
				}
				
				// チェック間隔を保存
				m_CheckInterval = res.interval;
				
				// 確認IDを保存
				m_ConfirmationId = res.confirmation_id;
				
				// チェック待ちに行く
				m_State.RequestState( "checkwait" );
			}
		};

		appNetwork.instance.RequestAdd( apiMoneyPurchase );
	}

	//--------------------------------------
	// ステート CheckWait
	// レシートチェック終了待ち
	//--------------------------------------
	protected void StateCheckWait_Begin(sysStateMachine state)
	{
		Purchase_Log( "レシートチェック終了待ちステート 開始(StateCheckWait_Begin)" );
		
		// In test mode the server check is skipped and the machine goes straight to store
		// finishing.
		if( TEST_SEQUENCE )
		{
			m_State.RequestState( "buyfinish" );
		}
	}
	protected void StateCheckWait_Main(sysStateMachine state)
	{
		if( TEST_SEQUENCE )
		{
			return;
		}
		
		// 設定した時間まで待つ
		// 尚、ここで呼ばれる時間はステート変更毎にリセットされるので、レシートチェック中に何度も呼ばれると、その分時間が延びる
		// ここで時間を延ばして無限ループなどに陥ることのないようにする
		if( state.time > m_CheckInterval )
		{
			state.ResetTime();
			CallAPIMoneyCheck();
		}
	}
	protected void StateCheckWait_End(sysStateMachine state)
	{
		// Matを呼ぶ
		if( appPlayerPrefs.GetPurchaseInfoStatus(m_LastPurchaseInfoGuid) == appPlayerPrefs.PurchaseInfo.Status.REQUEST_FINISH_STORE
			&& appMAT.HasInstance )
		{
			appMAT.Instance.CallEventForPurchase ( m_LastProductId, m_ConfirmationId, m_LastProductPrice );
		}
	}
	// 確認APIを呼ぶ
	protected void CallAPIMoneyCheck()
	{
		// The status poll identifies the purchase only by the confirmation id returned from
		// MoneyPurchase.
		var apiMoneyCheck = new appNetElm_MoneyCheck( new appNetElm_MoneyCheck.Request(){
			confirmation_id 	= m_ConfirmationId,
		});
		
		apiMoneyCheck.OnError =
			( appNetworkElement elm ) =>
		{
			return;
		};
		
		apiMoneyCheck.OnSuccess =
			( appNetworkElement elm ) =>
		{
			// 値入れ替え
			var res = elm.GetResponse<appNetElm_MoneyCheck.Response>();
			if( res != null )
			{
				// チェック状態をスイッチ
				if( CheckAPIState( res.state ) )
				{	
					// 完結報告の時にユーザー情報を更新
					if( res.state == appNetElm_MoneyPurchase.Response.MoneyCheckState.COMPLETE )
					{
						appPlayerPrefs.playerData	= res.user;
					}
					return;
				}

				// 待機
				appPlayerPrefs.SetPurchaseInfoStatus( m_LastPurchaseInfoGuid, appPlayerPrefs.PurchaseInfo.Status.RESPONSE_CHECK_WAIT );
				appPlayerPrefs.SavePlayer();

				// チェック間隔を保存
				m_CheckInterval = res.interval;
			}
		};

		appNetwork.instance.RequestAdd( apiMoneyCheck );
	}

	//--------------------------------------
	// ステート BuyFinish
	// 購入終了確認
	//--------------------------------------
	protected void StateBuyFinish_Begin(sysStateMachine state)
	{
		Purchase_Log( "購入完了ステート 開始(StateBuyFinish_Begin)" );
		// Asks the store to finish the transaction, then the record is marked as waiting for that
		// finish.
		appPurchasePlugin.Instance.RequestBuyFinish();
		
		// ステートを完了待ちに
		var purchaseInfo = appPlayerPrefs.GetPurchaseInfoStatus( m_LastPurchaseInfoGuid );
		// Records whose status value is at or below -990 are not touched here or in Main, so they
		// never become PURCHASE_COMPLETE.
		if( (int)purchaseInfo > -990 )
		{
			appPlayerPrefs.SetPurchaseInfoStatus( m_LastPurchaseInfoGuid, appPlayerPrefs.PurchaseInfo.Status.RESPONSE_FINISH_WAIT );
			appPlayerPrefs.SavePlayer();
		}
	}
	protected void StateBuyFinish_Main(sysStateMachine state)
	{
		// エラーだったら完結だけして失敗
		if( appPurchasePlugin.Instance.IsError )
		{
			// Same numeric status cast as in buyin.
			appPlayerPrefs.SetPurchaseInfoStatus( m_LastPurchaseInfoGuid, (appPlayerPrefs.PurchaseInfo.Status)appPurchasePlugin.Instance.GetStatus() );
			appPlayerPrefs.SavePlayer();
			m_State.RequestState( "buyfinished" );
		}
		else
		{
			// 購入アクション終了したら次へ
			if( appPurchasePlugin.Instance.IsWaiting
				|| TEST_SEQUENCE )
			{
				// 完了ステートに変更
				var purchaseInfo = appPlayerPrefs.GetPurchaseInfoStatus( m_LastPurchaseInfoGuid );
				if( (int)purchaseInfo > -990 )
				{
					appPlayerPrefs.SetPurchaseInfoStatus( m_LastPurchaseInfoGuid, appPlayerPrefs.PurchaseInfo.Status.PURCHASE_COMPLETE );
					// The beginner bonus is updated only on this completion path, together with
					// the PURCHASE_COMPLETE save.
					appPlayerPrefs.UpdateBegginerBonusData( m_LastProductId );
					appPlayerPrefs.SavePlayer();
				}
				// Goes on to the result state whether or not the record was updated.
				m_State.RequestState( "buyfinished" );
			}
		}
	}
	protected void StateBuyFinish_End(sysStateMachine state)
	{
	}

	//--------------------------------------
	// ステート BuyFinished
	// 購入終了ポップアップ表示
	//--------------------------------------
	protected void StateBuyFinished_Begin(sysStateMachine state)
	{
		Purchase_Log( "購入終了ポップアップ表示ステート 開始(StateBuyFinished_Begin)" );
		
		// リカバリー中だったら
		if( m_IsPurchaseRecovery )
		{
			// ここで次のリカバリー処理をリクエストする
			m_State.RequestState( "productcheck" );
		}
		else
		{
			// すでにオーブもらったポップアップが出ている状態だったら何もしない
			var nowView = sysSceneManager.instance.current.viewController.GetCurrentView<appCommonWindowView>();
			// If a giveOrb popup is already showing, none is added and the machine stays here
			// until that popup's OK sends it to wait.
			if( nowView == null || (nowView.GetId() != "giveOrb") )
			{
				appCommonWindowView view = new appCommonWindowView( "giveOrb", appCommonWindowView.WindowType.SINGLE, false );
				if( view != null )
				{
					appPlayerPrefs.PurchaseInfo.Status purchaseInfoStatus = appPlayerPrefs.GetPurchaseInfoStatus(m_LastPurchaseInfoGuid);
				
					appMessageParam.MessageSet messageSet = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Shop", "Purchase" );
					if( messageSet != null )
					{
						// Title and message follow the saved record status; any other status shows
						// the error text with its number added, so status 5 gives the errorTitle
						// text followed by "(status:5)".
						switch( purchaseInfoStatus )
						{
						case appPlayerPrefs.PurchaseInfo.Status.PURCHASE_COMPLETE:
							view.SetTitle( messageSet.GetString("completeTitle") );
							view.SetMessage( messageSet.GetString("completeMsg") );
							break;
						case appPlayerPrefs.PurchaseInfo.Status.ERROR_BUY_CANCEL:
							view.SetTitle( messageSet.GetString("cancelTitle") );
							view.SetMessage( messageSet.GetString("cancelMsg") );
							break;
						default:
							view.SetTitle( messageSet.GetString("errorTitle") + "(status:"+((int)purchaseInfoStatus).ToString() + ")" );
							view.SetMessage( messageSet.GetString("errorMsg") );
							break;
						}
					}
					view.SetButtonLabel( "OK", 0 );
					// OK goes back to the shopTop layer when it exists, otherwise pops one view;
					// this callback is the way out of buyfinished to wait.
					view.SetOnSingle(()=>{
							if( sysSceneManager.instance.current.viewController.HasLayer("shopTop") )
							{
								sysSceneManager.instance.current.viewController.Rollback("shopTop");
							}
							else
							{
								sysSceneManager.instance.current.viewController.Pop();
							}
							m_State.RequestState( "wait" );
						} );
					
					sysSceneManager.instance.current.viewController.Push( view.GetId(), view );
					
					// Removes the loading overlay so the popup can be used.
					if( NGUILoading.HasInstance() )
					{
						NGUILoading.Destroy();
					}
				}
			}
		}
	}
	protected void StateBuyFinished_Main(sysStateMachine state)
	{
	}
	protected void StateBuyFinished_End(sysStateMachine state)
	{
	}

	//--------------------------------------
	// ステート ReceiptRefresh
	// 無限ループ回避のための商品情報更新へ
	//--------------------------------------
	protected void StateReceiptRefresh_Begin(sysStateMachine state)
	{
		// Begin asks for wait straight away.
		Purchase_Log( "レシートリフレッシュステート 開始(StateReceiptRefresh_Begin)" );
		
		m_State.RequestState( "wait" );
	}
	protected void StateReceiptRefresh_Main(sysStateMachine state)
	{
		// エラーか成功か、もしくは時間か
		bool isContinue = false;
		// Main moves on if the plugin reports an error or RECEIPT_REFRESHED, or once more than 3
		// seconds have passed in this state.
		if( appPurchasePlugin.Instance.IsError )
		{
			isContinue = true;
		}
		if( appPurchasePlugin.Instance.GetStatus() == appPurchasePlugin.Status.RECEIPT_REFRESHED )
		{
			isContinue = true;
		}
		if( state.time > 3.0f )
		{
			isContinue = true;
		}

		// 次に行く
		if( isContinue )
		{
			// A restore in progress goes back to restore handling; otherwise product checking
			// starts again.
			if( this.m_IsRestoreChecking )
			{
				m_State.RequestState( "restorecheck" );
			}
			else
			{
				m_State.RequestState( "productcheck" );
			}
		}
	}
	protected void StateReceiptRefresh_End(sysStateMachine state)
	{
	}

	//--------------------------------------
	// ステート RebootPopup
	// 再起動案内ポップアップ
	//--------------------------------------
	protected void StateRebootPopup_Begin(sysStateMachine state)
	{
		Purchase_Log( "再起動案内ステート 開始(StateRebootPopup_Begin)" );

		// Shows the reboot popup only when it isn't already the current view.
		var nowView = sysSceneManager.instance.current.viewController.GetCurrentView<appCommonWindowView>();
		if( nowView == null || (nowView.GetId() != "rebootPopup") )
		{
			appCommonWindowView view = new appCommonWindowView( "rebootPopup", appCommonWindowView.WindowType.SINGLE, false );
			if( view != null )
			{
				// デフォメッセージ
				string title	= "前回の購入はまだ完了しておりません";
				string message	= "アプリの再起動により、前回の購入が完了しオーブが付与されます。\n\n一度アプリを終了し通信状況を確認の上、アプリを起動し直して下さい。\n";
				string subLabel	= "今はしない";
				
				// The built-in texts are used only when no Shop/Reboot message set exists.
				appMessageParam.MessageSet messageSet = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Shop", "Reboot" );
				if( messageSet != null )
				{
					title		= messageSet.GetString("title");
					message		= messageSet.GetString("message");
					subLabel	= messageSet.GetString("button");
				}
				
				view.SetTitle( title );
				view.SetMessage( message );
				view.SetButtonLabel( subLabel, 0 );
				// Closes the same way as the purchase result popup and returns the machine to
				// wait.
				view.SetOnSingle(()=>{
						if( sysSceneManager.instance.current.viewController.HasLayer("shopTop") )
						{
							sysSceneManager.instance.current.viewController.Rollback("shopTop");
						}
						else
						{
							sysSceneManager.instance.current.viewController.Pop();
						}

						m_State.RequestState( "wait" );
					} );
				
				sysSceneManager.instance.current.viewController.Push( view.GetId(), view );

				if( NGUILoading.HasInstance() )
				{
					NGUILoading.Destroy();
				}
			}
		}
	}
	protected void StateRebootPopup_Main(sysStateMachine state)
	{
	}
	protected void StateRebootPopup_End(sysStateMachine state)
	{
	}
	
	// 購入ログ
	public static void Purchase_Log( string str )
	{
		
	}
}
