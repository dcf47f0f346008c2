/*
 * Activates one of two windows, keyed "ModeSelect" or "MultiTypeSelect", chosen by the WindowType
 * given at construction, and sends its button taps to handlers that record the solo or multiplayer
 * choice in appCommon.instance.valueList. StateLoad_Begin requests the prefab under this view's
 * id, and StateLoad_End sets up the window and binds its buttons from that request. Every play
 * handler pops this view, opens deckSelect in MISSION mode with ClosePush and plays a sound
 * effect.
 */
using UnityEngine;

/// <summary>
/// クエストモード選択ビュー.
/// </summary>
public class appHomeQuestModeSelectView : appUIWindowViewBase
{
	// ウィンドウタイプ.
	public enum WindowType
	{
		MODE_SELECT = 0,    // モード選択
        MULTI_TYPE_SELECT,  // マルチタイプ選択
		MAX,
		/// <summary>
		/// SINGLE and MULTI are aliases with values 0 and 1, so they index WINDOW_KEYS exactly as
		/// MODE_SELECT and MULTI_TYPE_SELECT do.
		/// </summary>
		SINGLE = MODE_SELECT,		// ソロも選べる
		MULTI = MULTI_TYPE_SELECT,	// マルチのみ
	};

	// タッチイベント定義.
	enum TouchEvent
	{
		RETURN = 0,
		SOLO,
		MULTI,
        AROUND,
        LINE,
		/// <summary>
		/// MAX is 5, the slot count passed to touchEvent.Initialize.
		/// </summary>
		MAX
	};

	private readonly string RESOURCE_PATH = "Prefabs/UI/Quest/Panel_QuestModeSelect.prefab";
    private readonly string[] WINDOW_KEYS = { "ModeSelect", "MultiTypeSelect" };

	// ウィンドウ種別.
	private WindowType m_Type = WindowType.MAX;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="id">識別ID</param>
	/// <param name="type">ウィンドウ種別</param>
	public appHomeQuestModeSelectView(string id,WindowType type) : base(id)
	{
		m_Type = type;
	}
	
	/// <summary>
	/// ウィンドウをアクティブにします.
	/// </summary>
	/// <returns>ウィンドウインスタンス</returns>
	protected override NGUIWindowBase ActivateWindow()
	{
		// A type of MAX (2) would index past the two keys and throw IndexOutOfRangeException.
		return Window.Activate(WINDOW_KEYS[(int)m_Type]);
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="controller">ビューコントローラ</param>
	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);

		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess(0, TouchEvent.RETURN, OnTouchClose);
		touchEvent.SetProcess(0, TouchEvent.SOLO, OnSolo);
        touchEvent.SetProcess(0, TouchEvent.MULTI, OnMulti);
        touchEvent.SetProcess(0, TouchEvent.AROUND, OnMulti_Around);
        touchEvent.SetProcess(0, TouchEvent.LINE, OnMulti_Line);
	}

	/// <summary>
	/// イベント紐付け
	/// </summary>
	private void BindEvent()
	{
		m_BtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.RETURN, true);
		m_BtnContainer.BindButtonToEvent("Btn_Solo", TouchEvent.SOLO, true);
		m_BtnContainer.BindButtonToEvent("Btn_Multi", TouchEvent.MULTI, true);
		m_BtnContainer.BindButtonToEvent("Btn_Around", TouchEvent.AROUND, true);
		// Line is bound with false while the others pass true, so its button stays disabled.
		m_BtnContainer.BindButtonToEvent("Btn_Line", TouchEvent.LINE, false);
	}

	/// <summary>
	/// 読み込みステート:開始.
	/// </summary>
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// Keyed by this view's id, the same key StateLoad_End reads back.
		m_Requests.Add(this.GetId(),appAsset.loader.LoadBuiltin(true, RESOURCE_PATH, null));
	}

	/// <summary>
	/// 読み込みステート:終了、
	/// </summary>
	protected override void StateLoad_End(sysStateMachine state)
	{
		var info = m_Requests.Get(this.GetId());
		// With no request under the id, the window is not set up and no buttons are bound.
		if (info != null)
		{
			this.SetupLoadedWindowObject(info);
			BindEvent();
		}
	}

	/// <summary>
	/// ソロボタン押下.
	/// </summary>
	/// <param name="msg">イベント情報</param>
	/// <returns>EventStatus型のハンドラ戻り値</returns>
	private bool OnSolo(sysEventController.Message msg)
	{
		// Solo only clears "multi"; the multiplayer handlers also set "multi_rec", which solo
		// leaves unchanged.
		appCommon.instance.valueList.SetField("multi", false);
		viewController.Pop();
		// The same deckSelect view is opened for every choice, so the mode reaches it only through
		// valueList.
		viewController.ClosePush("deckSelect", new appHomeDeckSelectView("deckSelect", appHomeDeckSelectView.ViewMode.MISSION));
		appSoundManager.instance.PlaySE("btnNext", 1.0f);

		return false;
	}

	/// <summary>
	/// マルチボタン押下.
	/// </summary>
	/// <param name="msg">イベント情報</param>
	/// <returns>EventStatus型のハンドラ戻り値</returns>
	private bool OnMulti(sysEventController.Message msg)
	{
        // Forwards to OnMulti_Around and drops its return value.
        OnMulti_Around(msg);
		return false;
	}

    private bool OnMulti_Around(sysEventController.Message msg)
    {
        appCommon.instance.valueList.SetField("multi", true);
        appCommon.instance.valueList.SetField("multi_rec", true);
        viewController.Pop();
        viewController.ClosePush("deckSelect", new appHomeDeckSelectView("deckSelect", appHomeDeckSelectView.ViewMode.MISSION));
        appSoundManager.instance.PlaySE("btnNext", 1.0f);

        return false;
    }

    private bool OnMulti_Line(sysEventController.Message msg)
    {
        // Sets the same fields and opens the same view as OnMulti_Around.
        appCommon.instance.valueList.SetField("multi", true);
        appCommon.instance.valueList.SetField("multi_rec", true);
        viewController.Pop();
        viewController.ClosePush("deckSelect", new appHomeDeckSelectView("deckSelect", appHomeDeckSelectView.ViewMode.MISSION));
        appSoundManager.instance.PlaySE("btnNext", 1.0f);

        return false;
    }
}
