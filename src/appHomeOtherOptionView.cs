/*
 * Shows the options panel of the other-settings area as a view run by the sysViewBase state
 * machine, and sends each button to a settings window. Initialize sizes the touch table from
 * TouchEvent and registers one handler per label below MAX. StateLoad_Begin requests the panel
 * prefab under the view id, and StateLoad_End wraps the loaded object in a button container, binds
 * the buttons to the same labels and hides it. The open and close states show the root, start
 * appUiOpenCloseController and poll it until the transition ends, then request "main" or "idle".
 */
using UnityEngine;

/// <summary>
/// その他オプション画面.
/// </summary>
public class appHomeOtherOptionView : sysViewBase
{
	// リソースパス.
	private static readonly string RESOURCE_PATH = "Prefabs/UI/Other/Panel_OtherOption.prefab";
		
	// クラス変数.
	private appUIButtonContainer		m_BtnContainer;				// ボタンコンテナ.
	/// <summary>
	/// Created in StateLoad_End on the container's root object, and used by the open and close
	/// states to run and poll the transition.
	/// </summary>
	private appUiOpenCloseController	m_OpenClose;				// ウィンドウの開閉コントローラ.
	/// <summary>
	/// タッチイベントラベル.
	/// </summary>
	private enum TouchEvent
	{
		/// <summary>
		/// Each label is both an index into the touch table and the event a button is bound to in
		/// BindEvent, so a label must appear in both places.
		/// </summary>
		RETURN,
		SOUND,
		NICK_NAME,
		DIRECTION,
		AUTO_LOCK,
		SAFE_MODE,
		SCREEN_REVERSE,
		MOVIE,
		DOWNLOAD,

		/// <summary>
		/// MAX is 9 here, one past DOWNLOAD, and gives the table size in Initialize, so new labels
		/// must go before it.
		/// </summary>
		MAX
	};

	// 処理.
	// 初期化処理.
	//------------------------------------------------------------------------------------------------------------------------------------------
	public appHomeOtherOptionView(string id) : base(id)
	{

	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="controller"></param>
	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);

		// The table is sized first so that the SetProcess calls below have slots for indices 0 to
		// 8.
		touchEvent.Initialize((int)TouchEvent.MAX);		// タッチイベント.
		// Every handler is registered for the Began phase only, so a button reacts when the touch
		// starts.
		touchEvent.SetProcess((int)sysEventController.TouchPhase.Began, TouchEvent.RETURN, OnTouchReturn);
		touchEvent.SetProcess((int)sysEventController.TouchPhase.Began, TouchEvent.SOUND, OnSound);
		touchEvent.SetProcess((int)sysEventController.TouchPhase.Began, TouchEvent.NICK_NAME, OnNickName);
		touchEvent.SetProcess((int)sysEventController.TouchPhase.Began, TouchEvent.DIRECTION, OnDirection);
		touchEvent.SetProcess((int)sysEventController.TouchPhase.Began, TouchEvent.AUTO_LOCK, OnAutoLock);
		touchEvent.SetProcess((int)sysEventController.TouchPhase.Began, TouchEvent.SAFE_MODE, OnSafeMode);
		touchEvent.SetProcess((int)sysEventController.TouchPhase.Began, TouchEvent.SCREEN_REVERSE, OnScreenReverse);
		touchEvent.SetProcess((int)sysEventController.TouchPhase.Began, TouchEvent.MOVIE, OnMovie);
		touchEvent.SetProcess((int)sysEventController.TouchPhase.Began, TouchEvent.DOWNLOAD, OnDownload);
	}

	/// <summary>
	/// セットアップ.
	/// </summary>
	private void Setup()
	{
		// BindEvent uses m_BtnContainer, so Setup may only run after StateLoad_End has created the
		// container.
		ObjectsSetup();
		BindEvent();
	}

	private void ObjectsSetup()
	{
	}

	/// <summary>
	/// イベントの紐付け.
	/// </summary>
	private void BindEvent()
	{
		// Only the return button passes a sound name and the value 1f here; the other handlers
		// play "btnNext" themselves.
		m_BtnContainer.BindButtonToEvent("Btn_Return",			TouchEvent.RETURN,			"btnBack", 1f);
		m_BtnContainer.BindButtonToEvent("Btn_Sound",			TouchEvent.SOUND);
		m_BtnContainer.BindButtonToEvent("Btn_NickName",		TouchEvent.NICK_NAME);
		m_BtnContainer.BindButtonToEvent("Btn_Direction",		TouchEvent.DIRECTION);
		m_BtnContainer.BindButtonToEvent("Btn_AutoLock",		TouchEvent.AUTO_LOCK);
		m_BtnContainer.BindButtonToEvent("Btn_SafeMode",		TouchEvent.SAFE_MODE);
		m_BtnContainer.BindButtonToEvent("Btn_ScreenReverse",	TouchEvent.SCREEN_REVERSE);
		m_BtnContainer.BindButtonToEvent("Btn_Movie",			TouchEvent.MOVIE);
		m_BtnContainer.BindButtonToEvent("Btn_DownloadConfig",	TouchEvent.DOWNLOAD);
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public override void Release()
	{
		// オブジェクトの解放.
		if (m_BtnContainer != null) {
			// The field is cleared after release, so a second Release call skips this block.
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
		// The request is looked up by GetId(), the same key StateLoad_Begin used, and nothing is
		// built when no request is found.
		if (requestInfo != null) {
			// ボタンコンテナの作成.
			m_BtnContainer = appUIUtil.SetupButtonContainer(requestInfo, GetId());
			// 開閉処理の作成.
			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize(m_BtnContainer.RootObject);

			// セットアップ.
			Setup ();

			// Hidden after setup so the panel stays invisible until StateOpen_Begin shows it.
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
		// The root is activated before Open so the transition runs on a visible object.
		m_OpenClose.Open ();
	}

	/// <summary>
	/// オープン中.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateOpen_Main(sysStateMachine state)
	{
		// Checked on each call of this state; the switch to "main" waits until the open transition
		// has finished.
		if (m_OpenClose.IsOpened) {
			state.RequestState ("main");
		}
	}

	/// <summary>
	/// オープン終了.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateOpen_End(sysStateMachine state)
	{
		// Raises the open-finished flag held by the base view.
		m_OpenEnd = true;
	}

	/// <summary>
	/// 終了開始.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateClose_Begin(sysStateMachine state)
	{
		// Starts the close transition; StateClose_Main waits for it to finish.
		m_OpenClose.Close();
	}

	/// <summary>
	/// 終了中.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateClose_Main(sysStateMachine state)
	{
		// Only when the close transition reports done does the view go to "idle".
		if (m_OpenClose.IsClosed) {
			state.RequestState ("idle");
		}
	}

	/// <summary>
	/// 終了終了.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateClose_End(sysStateMachine state)
	{
		// The root is hidden after the close finishes, matching the state StateLoad_End left it
		// in.
		m_CloseEnd = true;
		m_BtnContainer.RootObject.SetActive(false);
	}
	// イベント.
	//------------------------------------------------------------------------------------------------------------------------------------------

	/// <summary>
	/// サウンド設定.
	/// </summary>
	private bool OnSound(sysEventController.Message msg)
	{
		// The window key and the id passed to appHomeOtherWindowView are the same string, and the
		// ViewMode picks which settings the window shows.
		viewController.ClosePush( "sound", new appHomeOtherWindowView( "sound", appHomeOtherWindowView.ViewMode.SOUND ) );
		appSoundManager.instance.PlaySE( "btnNext", 1.0f );
		return false;
	}

	/// <summary>
	/// ユーザーネーム設定.
	/// </summary>
	private bool OnNickName(sysEventController.Message msg)
	{
		viewController.ClosePush( "nickName", new appHomeOtherWindowView( "nickName", appHomeOtherWindowView.ViewMode.NICK_NAME ) );
		appSoundManager.instance.PlaySE( "btnNext", 1.0f );
		return false;
	}

	/// <summary>
	/// 画面方向.
	/// </summary>
	private bool OnDirection(sysEventController.Message msg)
	{
		viewController.ClosePush( "direction", new appHomeOtherWindowView( "direction", appHomeOtherWindowView.ViewMode.DIRECTION ) );
		appSoundManager.instance.PlaySE( "btnNext", 1.0f );
		return false;
	}

	/// <summary>
	/// 誤タッチ防止.
	/// </summary>
	private bool OnAutoLock(sysEventController.Message msg)
	{
		viewController.ClosePush( "autoLock", new appHomeOtherWindowView( "autoLock", appHomeOtherWindowView.ViewMode.AUTO_LOCK ) );
		appSoundManager.instance.PlaySE( "btnNext", 1.0f );
		return false;
	}

	/// <summary>
	/// 画面セーフモード.
	/// </summary>
	private bool OnSafeMode(sysEventController.Message msg)
	{		
		viewController.ClosePush( "safeMode", new appHomeOtherWindowView( "safeMode", appHomeOtherWindowView.ViewMode.SAFE_MODE ) );
		appSoundManager.instance.PlaySE( "btnNext", 1.0f );
		return false;
	}

	/// <summary>
	/// 画面上下反転.
	/// </summary>
	private bool OnScreenReverse(sysEventController.Message msg)
	{
		viewController.ClosePush( "screenReverse", new appHomeOtherWindowView( "screenReverse", appHomeOtherWindowView.ViewMode.SCREEN_REVERSE ) );
		appSoundManager.instance.PlaySE( "btnNext", 1.0f );
		return false;
	}

	/// <summary>
	/// ムービー視聴.
	/// </summary>
	private bool OnMovie(sysEventController.Message msg)
	{
		// Returns without opening a window or playing a sound.
		return false;
	}

	/// <summary>
	/// 追加データ取得設定.
	/// </summary>
	private bool OnDownload(sysEventController.Message msg)
	{
		// Same pattern as the other handlers, with the DOWNLOAD mode under the "downloadOption"
		// key.
		viewController.ClosePush( "downloadOption", new appHomeOtherWindowView( "downloadOption", appHomeOtherWindowView.ViewMode.DOWNLOAD ) );
		appSoundManager.instance.PlaySE( "btnNext", 1.0f );
		return false;
	}

}
