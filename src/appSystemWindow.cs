/*
 * Shows one system dialog at a time, either a plain OK prompt or a Retry/Back prompt, on a window
 * object that is found by tag or built from a Resources prefab the first time it is needed.
 * Create(TYPE) refuses while a dialog is already showing, then calls _Create, then ActivateWindow,
 * which turns the TYPE into a child window name. The Create* helpers fill the "Title" and "Msg"
 * fields and register button handlers. Each button handler plays an optional sound and calls
 * Disactivate. The closed handler runs the caller's action and then Destroy, which tears down the
 * whole instance. The sound names are static, so they are shared by all dialogs and the most
 * recent Create* call sets them.
 */
using UnityEngine;
using System;

[AddComponentMenu("Scripts/Ui/Window/appSystemWindow")]
public class appSystemWindow : NGUIWindowList
{
	/// <summary>
	/// Each value is used as an index into ACTIVATENAME, so the order must match that array:
	/// TEXT_ONLY selects "Text", HAVE_OK "Ok", HAVE_YESNO "YesNo" and RETRY "Retry".
	/// </summary>
	public enum TYPE {
		TEXT_ONLY = 0,
		HAVE_OK,
		HAVE_YESNO,
		RETRY,
	}

	public const int RESULT_CLOSE = 0;
	public const int RESULT_OK = 1;
	public const int RESULT_YES = 2;
	public const int RESULT_NO = 3;
	public const int RESULT_RETRY = 4;
	public const int RESULT_TOTITLE = 5;
	public const int RESULT_NONE = 7;
	/// <summary>
	/// Mirrors the RESULT_* codes. MAX follows TOTITLE (5), so it is 6. NONE is set to 7 after MAX,
	/// so it lies outside the 0..MAX range.
	/// </summary>
	public enum TouchEvent {
		CLOSE = 0,
		OK = RESULT_OK,
		YES = RESULT_YES,
		NO = RESULT_NO,
		RETRY = RESULT_RETRY,
		TOTITLE = RESULT_TOTITLE,
		MAX,
		NONE = RESULT_NONE,
	}
	
	private static string[] ACTIVATENAME = new string[]{ "Text", "Ok", "YesNo", "Retry" };
	/// <summary>
	/// Reset to RESULT_NONE by every ActivateWindow, so a stale result from an earlier dialog is
	/// not read back.
	/// </summary>
	private static int m_TouchedResult = RESULT_NONE;
	public static int TouchedResult{ get{ return m_TouchedResult; } }

	/// <summary>
	/// UpdateEvent does nothing while this is null.
	/// </summary>
	protected sysEventController m_TouchEvent;
	#region Callback_Methods

	/// <summary>
	/// 決定開始
	/// </summary>
	private static void Callback_OnHaveOkEnter(NGUIWindowBase.EventDesc desc)
	{
		// Reads the shared static sound name, so it plays whatever sound the latest CreateOk or
		// CreateErrorOk call stored. An empty name plays nothing.
		if (string.IsNullOrEmpty(m_SeButtonOk) == false) {
			appSoundManager.instance.PlaySE(m_SeButtonOk);
		}
		instance.Disactivate();
	}
	#endregion
	#region Variable
	/// <summary>
	/// Written by the Create* helpers just before they register their handlers. The handlers read
	/// these fields when the button is pressed, not when the dialog was created.
	/// </summary>
	private static string m_SeButtonOk = string.Empty;
	private static string m_SeButtonRetry = string.Empty;
	private static string m_SeButtonBack = string.Empty;
	#endregion
	#region Static_methods

	public static appSystemWindow m_Instance = null;
	public static bool HasInstance()
	{
		return (m_Instance != null);
	}
	public static appSystemWindow instance
	{
		get{ 
			return m_Instance;
		}
	}
	private static void _Create()
	{
		// _Create does not assign m_Instance itself. Create(TYPE) only continues if Initialize has
		// set it during instantiation. If a tagged "UISYSTEMWINDOW" object already exists, nothing
		// is loaded.
		if(m_Instance == null)
		{
			GameObject instance = GameObject.FindWithTag("UISYSTEMWINDOW");
			if(instance == null)
			{
				UnityEngine.Object obj = Resources.Load("Singleton/appSystemWindow");
				if(obj != null)
				{
					instance = UnityEngine.Object.Instantiate(obj) as GameObject;
					if(instance != null)
					{
						GameObject instanceDirectory = GameObject.FindGameObjectWithTag("SINGLETON_DIR");
						if(instanceDirectory != null)
						{
							// The new object is placed under the "SINGLETON_DIR" object only when
							// one exists; otherwise it stays at the scene root.
							instance.transform.parent = instanceDirectory.transform;
						}
					}
				}
			}
		}
		else
		{
			Debug.LogWarning("SystemWindowは既に生成されています");
		}
	}
	/// <summary>
	/// m_Instance is cleared so the next Create call goes through _Create again instead of reusing
	/// a destroyed object.
	/// </summary>
	public static void Destroy()
	{
		if(m_Instance != null)
		{
			m_Instance.Release();
			GameObject.Destroy(m_Instance.gameObject);
			m_Instance = null;
		}
	}


	public static NGUIWindowBase CreateOk(string title, string msg, Action action)
	{
		return CreateOk(title, msg, action, string.Empty);
	}
	public static NGUIWindowBase CreateOk(string title, string msg, Action action, string okSe)
	{
		NGUIWindowBase window = Create(TYPE.HAVE_OK);
		if(window != null)
		{
			window.valueList.SetField("Title", title);
			window.valueList.SetField("Msg", msg);
			// Every OK dialog destroys the whole singleton when it closes, so each dialog starts
			// from a freshly created window.
			window.AddEvent(NGUIWindowBase.EVENT_CLOSED, (NGUIWindowBase.EventDesc desc)=>{
				if(action != null)
				{// 破壊前に呼び出すこと
					action();
				}
				Destroy();
			});
			// With the Close child hidden, the OK button is the only visible way to dismiss the
			// dialog.
			window.SetChildActive("Close", false);

			m_SeButtonOk = okSe;
			window.AddEvent(NGUIWindowBase.EVENT_ENTER, Callback_OnHaveOkEnter);
			return window;
		}
		return null;
	}
	public static NGUIWindowBase CreateErrorOk(string key, string sub, Action action)
	{
		return CreateErrorOk(key, sub, action, string.Empty);
	}
	public static NGUIWindowBase CreateErrorOk(string key, string sub, Action action, string okSe)
	{
		NGUIWindowBase window = Create(TYPE.HAVE_OK);
		if(window != null)
		{	// エラーメッセージセットからの用意
			// Looks the key up in the ERROR category under "System". If no message set is found,
			// the title becomes "ERROR" and the key itself is shown as the message.
			appMessageParam.MessageSet messageSet = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.ERROR, "System", key);
			if(messageSet != null)
			{
				window.valueList.SetField("Title", messageSet.GetString("title"));
				string msg = messageSet.GetString("desc");
				window.valueList.SetField("Msg", msg);
			}
			else
			{
				window.valueList.SetField("Title", "ERROR");
				string msg = key;
				window.valueList.SetField("Msg", msg);
			}
			window.AddEvent(NGUIWindowBase.EVENT_CLOSED, (NGUIWindowBase.EventDesc desc)=>{
				if(action != null)
				{// 破壊前に呼び出すこと
					action();
				}
				Destroy();
			});
			window.SetChildActive("Close", false);
			m_SeButtonOk = okSe;
			window.AddEvent(NGUIWindowBase.EVENT_ENTER, Callback_OnHaveOkEnter);
			return window;
		}
		return null;
	}
	public static NGUIWindowBase CreateRetry(string title, string msg, Action action_retry, Action action_back)
	{
		return CreateRetry(title, msg, action_retry, action_back, string.Empty, string.Empty);
	}
	public static NGUIWindowBase CreateRetry(string title, string msg, Action action_retry, Action action_back, string retrySe, string backSe)
	{
		NGUIWindowBase window = Create(TYPE.RETRY);
		if(window != null)
		{
			// Holds the user's choice: 0 means Retry and any other value means Back. Because it
			// starts at 0, a close that never passes through either button handler runs
			// action_retry.
			window.valueList.AddField("button", 0);	// 0:Retry 1:Back
			window.valueList.SetField("Title", title);
			window.valueList.SetField("Msg", msg);
			window.AddEvent(NGUIWindowBase.EVENT_CLOSED, (NGUIWindowBase.EventDesc desc)=>{
				// The lambda captures the local window, so it reads the field written by the Retry
				// or Back handler below.
				int btn = window.valueList.GetFieldInt("button");
				if(btn == 0)
				{	// Retry
					if(action_retry != null)
					{
						action_retry();
					}
				}
				else
				{	// Back
					if(action_back != null)
					{
						action_back();
					}
				}
				Destroy();
			});

			window.SetChildActive("Close", false);

			m_SeButtonRetry = retrySe;
			window.AddEvent(NGUIWindowBase.EVENT_RETRY, (NGUIWindowBase.EventDesc desc)=>{
				if (string.IsNullOrEmpty(m_SeButtonRetry) == false) {
					appSoundManager.instance.PlaySE(m_SeButtonRetry);
				}
				// The choice must be written before Disactivate so the closed handler can see it.
				window.valueList.SetField("button", 0);
				instance.Disactivate();
			});
			m_SeButtonBack = backSe;
			window.AddEvent(NGUIWindowBase.EVENT_BACK, (NGUIWindowBase.EventDesc desc)=>{
				if (string.IsNullOrEmpty(m_SeButtonBack) == false) {
					appSoundManager.instance.PlaySE(m_SeButtonBack);
				}
				// For example, pressing Back stores 1, so the closed handler calls action_back and
				// not action_retry.
				window.valueList.SetField("button", 1);
				instance.Disactivate();
			});
			return window;
		}
		return null;
	}
	public static NGUIWindowBase CreateErrorRetry(string key, string sub, Action action_retry, Action action_back)
	{
		return CreateErrorRetry(key, sub, action_retry, action_back, string.Empty, string.Empty);
	}
	public static NGUIWindowBase CreateErrorRetry(string key, string sub, Action action_retry, Action action_back, string retrySe, string backSe)
	{
		NGUIWindowBase window = Create(TYPE.RETRY);
		if(window != null)
		{	// エラーメッセージセットからの用意
			// Same flow as CreateRetry; only the title and message come from the error message
			// set, with the same "ERROR"/key fallback.
			appMessageParam.MessageSet messageSet = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.ERROR, "System", key);
			if(messageSet != null)
			{
				window.valueList.AddField("button", 0);	// 0:Retry 1:Back
				window.valueList.SetField("Title", messageSet.GetString("title"));
				string msg = messageSet.GetString("desc");
				window.valueList.SetField("Msg", msg);
			}
			else
			{
				window.valueList.AddField("button", 0);	// 0:Retry 1:Back
				window.valueList.SetField("Title", "ERROR");
				string msg = key;
				window.valueList.SetField("Msg", msg);
			}
			window.AddEvent(NGUIWindowBase.EVENT_CLOSED, (NGUIWindowBase.EventDesc desc)=>{
				int btn = window.valueList.GetFieldInt("button");
				if(btn == 0)
				{	// Retry
					if(action_retry != null)
					{
						action_retry();
					}
				}
				else
				{	// Back
					if(action_back != null)
					{
						action_back();
					}
				}
				Destroy();
			});

			window.SetChildActive("Close", false);

			m_SeButtonRetry = retrySe;
			window.AddEvent(NGUIWindowBase.EVENT_RETRY, (NGUIWindowBase.EventDesc desc)=>{
				if (string.IsNullOrEmpty(m_SeButtonRetry) == false) {
					appSoundManager.instance.PlaySE(m_SeButtonRetry);
				}
				window.valueList.SetField("button", 0);
				instance.Disactivate();
			});
			m_SeButtonBack = backSe;
			window.AddEvent(NGUIWindowBase.EVENT_BACK, (NGUIWindowBase.EventDesc desc)=>{
				if (string.IsNullOrEmpty(m_SeButtonBack) == false) {
					appSoundManager.instance.PlaySE(m_SeButtonBack);
				}
				window.valueList.SetField("button", 1);
				instance.Disactivate();
			});
			return window;
		}
		return null;
	}
	#endregion
	#region NGUIWindowBase_Overrideds
	public override void Initialize()
	{	// Instance化
		// This is where the singleton reference is set. DontDestroyOnLoad keeps the window alive
		// across scene loads until Destroy is called.
		m_Instance = this;
		DontDestroyOnLoad(this);
	}
	public override void Release()
	{
		// Removes the "sysWin" event group so its handlers do not outlive the window.
		sysEventController.RemoveGroup("sysWin");
	}
	#endregion
	#region SystemWindow
	void Update()
	{
		UpdateEvent();
	}
	public void UpdateEvent()
	{
		if(m_TouchEvent != null)
		{
			NGUIWindowBase window = this.current;
			// Touch input is processed only when no child window is active or the current one has
			// finished opening. While it is still opening, pending input is cleared and discarded.
			if(window == null || window.IsOpened())
			{
				m_TouchEvent.Update();
			}
			else
			{	// オープン待ち
				m_TouchEvent.Clear();
			}
		}
	}

	public NGUIWindowBase ActivateWindow(TYPE windowType)
	{
		// Only one child window may be active, so a second activation is rejected and returns
		// null.
		if(current != null)
		{
			Debug.LogWarning("SystemWindowは既に生成されています");
			return null;
		}

		m_TouchedResult = RESULT_NONE;
		return Activate(ACTIVATENAME[(int)windowType]);
	}
	// 文字とボタンの変更
	public void SetLabelText(string key, string text)
	{
		if(current != null)
		{
			current.valueList.SetField(key, text);
			UILabel label = current.valueList.GetFieldUILabel(key);
			if(label != null)
			{
				// ResizeFreely lets the label grow to fit the new text instead of clipping or
				// shrinking it.
				label.overflowMethod = UILabel.Overflow.ResizeFreely;
			}
		}
	}
	public void SetLabelExtText(string key, string text)
	{
		if(current != null)
		{
			// If the label is not a UILabelExt, the cast gives null and the tagged text is not
			// applied.
			UILabelExt label = current.valueList.GetFieldUILabel(key) as UILabelExt;
			if(label != null)
			{
				UILabelExtUtil.SetTagText(label, text);
				label.overflowMethod = UILabel.Overflow.ResizeFreely;
			}
		}
	}
	public static void SetTitleText(string text)
	{
		// These static setters do nothing when no instance exists.
		if(appSystemWindow.HasInstance())
		{
			appSystemWindow.instance.SetLabelText("Title", text);
		}
	}
	public static void SetMessageText(string text)
	{
		SetMessageText(text, false);
	}
	public static void SetMessageText(string text, bool isTag)
	{
		if(appSystemWindow.HasInstance())
		{
			if(isTag)
			{
				appSystemWindow.instance.SetLabelExtText("Msg", text);
			}
			else
			{
				appSystemWindow.instance.SetLabelText("Msg", text);
			}
		}
	}
	#endregion
	public static void Create()
	{
		_Create();
	}
	public static NGUIWindowBase Create(TYPE windowType)
	{
		// Rejects the request while a dialog is showing, before _Create runs, so the existing
		// dialog is left untouched.
		if(m_Instance != null && m_Instance.current != null)
		{
			Debug.LogWarning("SystemWindowは既に生成されています");
			return null;
		}

		_Create();
		if(m_Instance != null)
		{
			return m_Instance.ActivateWindow(windowType);
		}
		return null;
	}
}
