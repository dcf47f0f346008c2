/*
 * Shows a password prompt for multiplayer rooms and saves the number entered. StateLoad_End builds
 * the button container, the open/close controller and the input field, then hides the root until
 * StateOpen_Begin shows it. The open state polls m_OpenClose until IsOpened and moves to "main".
 * The close state polls until IsClosed and moves to "idle". Both buttons do nothing while the
 * on-screen keyboard is visible; otherwise they pop the view and turn off the input field's
 * collider.
 */
using UnityEngine;

/// <summary>
/// マルチパスワード入力.
/// </summary>
public class appHomeQuestMultiPassword : sysViewBase
{
	// タッチイベント定義.
	private enum TouchEvent
	{
		RETURN = 0,
		OK = 1,
		MAX
	};

	private appUIButtonContainer	m_BtnContainer = null;			// ボタン
	private appUiOpenCloseController m_OpenClose = null;            // 開閉コントローラー
    private UIInput m_InputPass = null;                         // パスワードの入力.
    /// <summary>
    /// Taken from the input field's object and switched with the view's input state; it stays null
    /// if no input field was found.
    /// </summary>
    private Collider2D m_Collider = null;                       // コライダ.

	// リソースパス.
	private readonly string RESOURCE_PATH = "Prefabs/UI/Quest/Panel_QuestMultiPassword.prefab";
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="id">識別ID</param>
	public appHomeQuestMultiPassword(string id) : base(id)
	{
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="controller">ビューコントローラ</param>
	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);
		
		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess(0, TouchEvent.RETURN, OnTouchReturn);
		touchEvent.SetProcess(0, TouchEvent.OK, OnOK);
	}

    /// <summary>
    /// root以下の初期化.
    /// </summary>
    /// <param name="root">ルートオブジェクト.</param>
    private void ObjectsInitialize(GameObject root)
    {
        // If no UIInput is found under "Input", no change handler is added and m_Collider stays
        // null.
        m_InputPass = NGUIUtil.FindChildComponentAll<UIInput>(root, "Input", true);
        if (m_InputPass != null)
        {
            var onchage = new EventDelegate(OnChange);
            m_InputPass.onChange.Add(onchage);
            m_Collider = m_InputPass.GetComponent<Collider2D>();
        }
    }
	
	/// <summary>
	/// イベント紐付け
	/// </summary>
	/// <param name="root">ルートオブジェクト</param>
	private void BindEvent(GameObject root)
	{
		m_BtnContainer.BindButtonToEvent("Btn_Cancel", TouchEvent.RETURN);
		m_BtnContainer.BindButtonToEvent("Btn_OK", TouchEvent.OK);
	}

	/// <summary>
	/// 解放処理
	/// </summary>
	public override void Release()
	{
		// Guarded because loading may never have created the container; nulling it makes a second
		// Release do nothing here.
		if (m_BtnContainer != null)
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}

		base.Release();
	}

	/// <summary>
	/// 読み込みステート:開始.
	/// </summary>
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		m_Requests.Add("multiPassword",appAsset.loader.LoadBuiltin(true, RESOURCE_PATH, null));
	}

	/// <summary>
	/// 読み込みステート:終了.
	/// </summary>
	protected override void StateLoad_End(sysStateMachine state)
	{
		var info = m_Requests.Get("multiPassword");
		if (info != null)
		{
			// Everything after this works on the container's root object, so the container must be
			// created first.
			m_BtnContainer = appUIUtil.SetupButtonContainer(info, "multiPassword");
			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize(m_BtnContainer.RootObject);
			ObjectsInitialize(m_BtnContainer.RootObject);
			BindEvent(m_BtnContainer.RootObject);
			m_BtnContainer.RootObject.SetActive(false);
		}
	}

	
	/// <summary>
	/// 開始ステート:開始.
	/// </summary>
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		// ビューをアクティブに.
		m_BtnContainer.RootObject.SetActive(true);
		// 開始演出.
		m_OpenClose.Open();
	}

	/// <summary>
	/// 開始ステート:メイン.
	/// </summary>
	protected override void StateOpen_Main(sysStateMachine state)
	{
		// Checked on each pass of the open state; the view enters "main" only once the opening
		// effect reports done.
		if (m_OpenClose.IsOpened)
		{
			state.RequestState("main");
		}
	}

	/// <summary>
	/// 開始ステート:終了.
	/// </summary>
	protected override void StateOpen_End(sysStateMachine state)
	{
		// 開始終了.
		m_OpenEnd = true;
	}

	/// <summary>
	/// 終了ステート:開始.
	/// </summary>
	protected override void StateClose_Begin(sysStateMachine state)
	{
		// 終了演出.
		m_OpenClose.Close();
	}

	/// <summary>
	/// 終了ステート:メイン.
	/// </summary>
	protected override void StateClose_Main(sysStateMachine state)
	{
		// Waits for IsClosed before going to "idle", after which StateClose_End hides the root.
		if (m_OpenClose.IsClosed)
		{
			state.RequestState("idle");
		}
	}

	/// <summary>
	/// 終了ステート:終了.
	/// </summary>
	protected override void StateClose_End(sysStateMachine state)
	{
		// 終了終了.
		m_CloseEnd = true;
		// ビュー非アクティブに.
		m_BtnContainer.RootObject.SetActive(false);
	}

    /// <summary>
    /// 戻るタッチイベント.
    /// </summary>
    /// <param name="msg">イベント情報</param>
    /// <returns>EventStatus型のハンドラ戻り値</returns>
    protected override bool OnTouchReturn(sysEventController.Message msg)
	{
        // While the on-screen keyboard is shown, the tap is ignored and the view stays open.
        if (TouchScreenKeyboard.visible)
        {
            return false;
        }

		appSoundManager.instance.PlaySE("btnBack");
		viewController.Pop();
        OnInputDisable();
		return false;
	}

	/// <summary>
	/// OKタッチイベント.
	/// </summary>
	/// <param name="msg">イベント情報</param>
	/// <returns>EventStatus型のハンドラ戻り値</returns>
	private bool OnOK(sysEventController.Message msg)
	{
        if (TouchScreenKeyboard.visible)
        {
            return false;
        }

		var pass = 0;

        // Only an int from 0 to 999 is accepted. "007" is saved as 7, while "1000", "abc" or an
        // empty field save nothing and leave the earlier passcode and flag as they were.
        if (m_InputPass != null && int.TryParse(m_InputPass.value, out pass) && pass >= 0 && pass <= 999)
		{
            appPlayerPrefs.multiRoomPasscode = pass;
			appPlayerPrefs.multiRoomPassEnable = true;
			appPlayerPrefs.SavePlayer();
		}
		appSoundManager.instance.PlaySE("btnNext");
		// The view closes whether or not a passcode was saved.
		viewController.Pop();
        OnInputDisable();
		return false;
	}

    /// <summary>
    /// 文字入力時の処理.
    /// </summary>
    private void OnChange()
    {
        if (m_InputPass == null) return;

        // Strips every minus sign as it is typed, so "-12" becomes "12".
        m_InputPass.value = m_InputPass.value.Replace("-", string.Empty);
    }

    /// <summary>
    /// 入力の有効化.
    /// </summary>
    public override void OnInputEnable()
    {
        base.OnInputEnable();
        if (m_Collider != null)
        {
            // Restores the collider that OnInputDisable turned off.
            m_Collider.enabled = true;
        }
    }

    /// <summary>
    /// 入力の無効化.
    /// </summary>
    public override void OnInputDisable()
    {
        base.OnInputDisable();
        if (m_Collider != null)
        {
            m_Collider.enabled = false;
        }
    }
}
