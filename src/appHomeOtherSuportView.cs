/*
 * Shows the support panel as a view run by the sysViewBase state machine, with a return button and
 * two buttons that open web pages. The load, open and close states follow one order: the prefab is
 * requested under the view id, wrapped in a button container, bound and hidden, then shown and
 * animated by appUiOpenCloseController until "main" or "idle" is requested. The help and inquiry
 * handlers each read a base URL from appLocalMessageParam and open it with player and device
 * details added as query parameters.
 */
using UnityEngine;

/// <summary>
/// サポート画面
/// </summary>
public class appHomeOtherSuportView : sysViewBase
{
	// リソースパス.
	private static readonly string RESOURCE_PATH = "Prefabs/UI/Other/Panel_OtherSuport.prefab";
	
	// クラス変数.
	private appUIButtonContainer		m_BtnContainer;				// ボタンコンテナ.
	/// <summary>
	/// Built in StateLoad_End and polled by the open and close states.
	/// </summary>
	private appUiOpenCloseController	m_OpenClose;				// ウィンドウの開閉コントローラ.
	/// <summary>
	/// タッチイベントラベル.
	/// </summary>
	private enum TouchEvent
	{
		RETURN,
		HELP,
		INQUIRY,

		/// <summary>
		/// MAX is 3 here and sizes the touch table, so new labels go before it.
		/// </summary>
		MAX
	};

	// 処理.
	// 初期化処理.
	//------------------------------------------------------------------------------------------------------------------------------------------
	public appHomeOtherSuportView(string id) : base(id)
	{
		
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="controller"></param>
	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);
		
		// Sized for indices 0 to 2 before the three handlers below are registered.
		touchEvent.Initialize((int)TouchEvent.MAX);		// タッチイベント.
		touchEvent.SetProcess((int)sysEventController.TouchPhase.Began, TouchEvent.RETURN, OnTouchReturn);
		touchEvent.SetProcess((int)sysEventController.TouchPhase.Began, TouchEvent.HELP, OnHelp);
		touchEvent.SetProcess((int)sysEventController.TouchPhase.Began, TouchEvent.INQUIRY, OnInquiry);
	}
	
	/// <summary>
	/// セットアップ.
	/// </summary>
	private void Setup()
	{
		// Needs m_BtnContainer, so it runs only from StateLoad_End after the container exists.
		BindEvent();
	}
	
	/// <summary>
	/// イベントの紐付け.
	/// </summary>
	private void BindEvent()
	{
		// The return button carries its own sound name and value 1f; the help and inquiry handlers
		// play "btnNext" themselves.
		m_BtnContainer.BindButtonToEvent("Btn_Return",		TouchEvent.RETURN,		"btnBack", 1f);
		m_BtnContainer.BindButtonToEvent("Btn_Help",		TouchEvent.HELP);
		m_BtnContainer.BindButtonToEvent("Btn_Inquiry",		TouchEvent.INQUIRY);
	}
	
	/// <summary>
	/// 解放.
	/// </summary>
	public override void Release()
	{
		// オブジェクトの解放.
		if (m_BtnContainer != null) {
			// Cleared after release so a repeated Release skips this block.
			m_BtnContainer.Release ();
			m_BtnContainer = null;
		}
		
		// 親の呼び出し.
		base.Release();
	}
	
	//=========================================================================
	// ステートイベント.
	
	/// <summary>
	/// ロード開始.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// リソースのロード.
		m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, RESOURCE_PATH));
	}
	
	/// <summary>
	/// ロード終了.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateLoad_End(sysStateMachine state)
	{
		// ロードしたゲームオブジェクトを取り出すためのリクエストインフォを取得.
		sysAssetLoader.RequestInfo requestInfo = m_Requests.Get(GetId());
		// No container or controller is built when no request is stored under this view's id.
		if (requestInfo != null) {
			// ボタンコンテナの作成.
			m_BtnContainer = appUIUtil.SetupButtonContainer(requestInfo, GetId());
			// 開閉処理の作成.
			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize(m_BtnContainer.RootObject);
			
			// セットアップ.
			Setup ();
			
			// Kept hidden until StateOpen_Begin activates it.
			m_BtnContainer.RootObject.SetActive(false);	// とりあえず非表示.
		}
	}
	
	/// <summary>
	/// オープン開始.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		// 表示開始.
		m_BtnContainer.RootObject.SetActive(true);
		m_OpenClose.Open ();
	}
	
	/// <summary>
	/// オープン中.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateOpen_Main(sysStateMachine state)
	{
		if (m_OpenClose.IsOpened) {
			// The view moves to "main" only after the open transition reports done.
			state.RequestState ("main");
		}
	}
	
	/// <summary>
	/// オープン終了.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateOpen_End(sysStateMachine state)
	{
		m_OpenEnd = true;
	}
	
	/// <summary>
	/// 終了開始.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateClose_Begin(sysStateMachine state)
	{
		m_OpenClose.Close();
	}
	
	/// <summary>
	/// 終了中.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateClose_Main(sysStateMachine state)
	{
		if (m_OpenClose.IsClosed) {
			// The view moves to "idle" only after the close transition reports done.
			state.RequestState ("idle");
		}
	}
	
	/// <summary>
	/// 終了終了.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateClose_End(sysStateMachine state)
	{
		m_CloseEnd = true;
		// Hides the root again once the close has finished.
		m_BtnContainer.RootObject.SetActive(false);
	}
	// イベント.
	//------------------------------------------------------------------------------------------------------------------------------------------
	
	/// <summary>
	/// ヘルプ.
	/// </summary>
	private bool OnHelp(sysEventController.Message msg)
	{
		// The base URL comes from the COMMON message table; when it is null or empty nothing opens
		// and no sound plays.
		string url = appLocalMessageParam.GetString( appLocalMessageParam.Category.COMMON, "URL", "base", "help" );
		if (string.IsNullOrEmpty( url ) == false) {
			// The first parameter starts the query with "?", and each later one is joined with
			// "&".
			url += "?friend_code=" + appPlayerPrefs.playerData.friend_code;
			url += "&app_version=" + sysUtilPlugin.GetBundleVersion("1.4.2");
			url += "&device=" + sysUtilPlugin.GetDeviceModel();
			// The os_name value is a fixed string rather than a value read from the device.
			url += "&os_name=AOS";
			url += "&os_version=" + sysUtilPlugin.GetOsVersion();
			// The full URL is handed to Unity's Application.OpenURL, and the sound plays only
			// after it.
			Application.OpenURL( url );
			appSoundManager.instance.PlaySE( "btnNext", 1.0f );
		}
		return false;
	}
	
	/// <summary>
	/// お問い合わせ.
	/// </summary>
	private bool OnInquiry(sysEventController.Message msg)
	{
		// Builds the same query string as OnHelp, using the "inquiry" URL entry in place of
		// "help".
		string url = appLocalMessageParam.GetString( appLocalMessageParam.Category.COMMON, "URL", "base", "inquiry" );
		if (string.IsNullOrEmpty( url ) == false) {
			url += "?friend_code=" + appPlayerPrefs.playerData.friend_code;
			url += "&app_version=" + sysUtilPlugin.GetBundleVersion("1.4.2");
			url += "&device=" + sysUtilPlugin.GetDeviceModel();
			url += "&os_name=AOS";
			url += "&os_version=" + sysUtilPlugin.GetOsVersion();
			Application.OpenURL( url );
			appSoundManager.instance.PlaySE( "btnNext", 1.0f );
		}
		return false;
	}
}
