/*
 * Shows a one-button system error window for a failed or dropped Photon multiplayer session, while
 * all processing is paused. Initialize can disconnect, then pauses everything and pushes an
 * "error" pause entry. StateOpen_Begin picks title and message texts from the error code. Closing
 * the window pops this view. Release lifts the pause, runs the close callback and destroys the
 * system window. The load and close states request the next state on their first step, so only the
 * open step does real work.
 */
using System;

public class appPhotonErrorView : sysViewBase
{
	private enum TouchEvent
	{
		RETURN,
		TOGAME,
		MAX
	}
	public enum ErrorCode
	{
		NONE,
		DISCONNECT_HOST,
		FAILED_ROOM_JOIN,
		FAILED_ROOM_NONE,
		FAILED_ROOM_CLOSE,
		FAILED_VERSION,
		FAILED
	}
	private bool m_Disconnect;
	/// <summary>
	/// Read only when the window opens, so a SetErrorCode call takes effect if it comes before
	/// StateOpen_Begin.
	/// </summary>
	private appPhotonErrorView.ErrorCode m_ErrorCode = appPhotonErrorView.ErrorCode.FAILED;
	private NGUIWindowBase m_Window;
	private Action m_CloseCallback;
	public appPhotonErrorView(string id, bool disconnect, appPhotonErrorView.ErrorCode code, Action closeFunc) : base(id)
	{
		this.m_Disconnect = disconnect;
		this.m_ErrorCode = code;
		this.m_CloseCallback = closeFunc;
	}
	/// <summary>
	/// This form always asks for a disconnect.
	/// </summary>
	public appPhotonErrorView(string id, appPhotonErrorView.ErrorCode code, Action closeFunc) : base(id)
	{
		this.m_Disconnect = true;
		this.m_ErrorCode = code;
		this.m_CloseCallback = closeFunc;
	}
	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);
		// The disconnect is skipped when no connection is open, so the flag has no effect then.
		if (this.m_Disconnect && appPhotonManager.IsConnected())
		{
			appPhotonManager.instance.Disconnect();
		}
		sysPauseProc.PauseAll(true);
		// The handle is kept so Release can pop this exact entry.
		this.m_PauseProc = sysPauseProc.Push("error");
		this.touchEvent.Initialize(2);
		this.touchEvent.SetProcess(0, appPhotonErrorView.TouchEvent.RETURN, new sysEventController.EventProcess(this.OnTouchReturn));
		this.touchEvent.SetProcess(0, appPhotonErrorView.TouchEvent.TOGAME, new sysEventController.EventProcess(this.OnTouchToGame));
	}
	public override void Release()
	{
		base.Release();
		// Undoes Initialize: pops the entry, resets the handle to the default, lifts the global
		// pause, then notifies the caller before the window is destroyed.
		sysPauseProc.Pop(this.m_PauseProc);
		this.m_PauseProc = sysPauseProc.Default;
		sysPauseProc.PauseAll(false);
		if (this.m_CloseCallback != null)
		{
			this.m_CloseCallback();
		}
		appSystemWindow.Destroy();
	}
	public override void Update()
	{
		base.Update();
	}
	public override void UpdateBackground()
	{
		base.UpdateBackground();
	}
	public void SetErrorCode(appPhotonErrorView.ErrorCode code)
	{
		this.m_ErrorCode = code;
	}
	/// <summary>
	/// Both touch handlers do nothing and return false; the window's close event is what removes
	/// this view.
	/// </summary>
	protected override bool OnTouchReturn(sysEventController.Message msg)
	{
		return false;
	}
	protected bool OnTouchToGame(sysEventController.Message msg)
	{
		return false;
	}
	protected override void StateChange(sysStateMachine state)
	{
	}
	protected override void StateLoad_Begin(sysStateMachine state)
	{
	}
	protected override void StateLoad_Main(sysStateMachine state)
	{
		state.RequestState("idle");
	}
	protected override void StateLoad_End(sysStateMachine state)
	{
	}
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		this.m_Window = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
		if (this.m_Window != null)
		{
			appMessageParam.MessageSet messageSet = appMessageParam.GetMessageSet(appMessageParam.Category.UI, new string[]
			{
				"Quest",
				"Multi"
			});
			// NONE and any unlisted value fall through to the default texts, the same ones FAILED
			// uses.
			switch (this.m_ErrorCode)
			{
			case appPhotonErrorView.ErrorCode.DISCONNECT_HOST:
				this.m_Window.valueList.SetField("Title", messageSet.GetString("errorTitleHost"));
				this.m_Window.valueList.SetField("Msg", messageSet.GetString("errorMsgHost"));
				break;
			case appPhotonErrorView.ErrorCode.FAILED_ROOM_JOIN:
				this.m_Window.valueList.SetField("Title", messageSet.GetString("errorTitleRoomJoin"));
				this.m_Window.valueList.SetField("Msg", messageSet.GetString("errorMsgRoomJoin"));
				break;
			case appPhotonErrorView.ErrorCode.FAILED_ROOM_NONE:
				this.m_Window.valueList.SetField("Title", messageSet.GetString("errorTitleRoomNone"));
				this.m_Window.valueList.SetField("Msg", messageSet.GetString("errorMsgRoomNone"));
				break;
			case appPhotonErrorView.ErrorCode.FAILED_ROOM_CLOSE:
				this.m_Window.valueList.SetField("Title", messageSet.GetString("errorTitleRoomClose"));
				this.m_Window.valueList.SetField("Msg", messageSet.GetString("errorMsgRoomClose"));
				break;
			case appPhotonErrorView.ErrorCode.FAILED_VERSION:
				this.m_Window.valueList.SetField("Title", messageSet.GetString("errorTitleVersion"));
				this.m_Window.valueList.SetField("Msg", messageSet.GetString("errorMsgVersion"));
				break;
			case appPhotonErrorView.ErrorCode.FAILED:
				this.m_Window.valueList.SetField("Title", messageSet.GetString("errorTitleDefault"));
				this.m_Window.valueList.SetField("Msg", messageSet.GetString("errorMsgDefault"));
				break;
			default:
				this.m_Window.valueList.SetField("Title", messageSet.GetString("errorTitleDefault"));
				this.m_Window.valueList.SetField("Msg", messageSet.GetString("errorMsgDefault"));
				break;
			}
			// Closing the window removes this view from the controller and tears the window down.
			this.m_Window.AddEvent(NGUIWindowBase.EVENT_CLOSED, delegate(NGUIWindowBase.EventDesc desc)
			{
				this.viewController.Pop();
				appSystemWindow.Destroy();
			});
			this.m_Window.SetChildActive("Close", false);
			// This view is passed as the event object. The window is deactivated when that object
			// is not an appPhotonErrorView, or when the view is active.
			this.m_Window.AddEvent(NGUIWindowBase.EVENT_ENTER, delegate(NGUIWindowBase.EventDesc desc)
			{
				appPhotonErrorView appPhotonErrorView = desc.obj as appPhotonErrorView;
				if (appPhotonErrorView == null || appPhotonErrorView.isActive)
				{
					appSystemWindow.instance.Disactivate();
				}
			}, this);
		}
	}
	protected override void StateOpen_Main(sysStateMachine state)
	{
		// The open step finishes at once, because the window is created in StateOpen_Begin and
		// there is no animation to wait for.
		state.RequestState("main");
	}
	protected override void StateOpen_End(sysStateMachine state)
	{
		this.m_OpenEnd = true;
	}
	protected override void StateClose_Begin(sysStateMachine state)
	{
	}
	protected override void StateClose_Main(sysStateMachine state)
	{
		state.RequestState("idle");
	}
	protected override void StateClose_End(sysStateMachine state)
	{
		this.m_CloseEnd = true;
	}
}
