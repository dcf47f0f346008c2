/*
 * Shows a one-button system dialog, filled from the error101 message of the System error category,
 * and closes the view once that dialog is dismissed. The dialog is built in StateLoad_End; its
 * closed event sends the OK touch event, whose handler pops this view from viewController. Opening
 * and closing move straight on to main and idle, and the main state does nothing while waiting for
 * that event.
 */
using System;

using UnityEngine;

public class appChangeNextDayView : sysViewBase
{
	private enum TouchEvent : int
	{
		OK = 0,
		MAX,
	}

	//-------------------------------------------------
	public appChangeNextDayView( string id) : base(id)
	{
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Initialize( sysViewController controller)
	{
		base.Initialize( controller);
		
		SetupTouchEvent();
	}

	/// <summary>
	/// 開放
	/// </summary>
	public override void Release()
	{
		base.Release();
	}

	/// <summary>
	/// イベント関数
	/// </summary>
	public override void UpdateEvent()
	{
		base.UpdateEvent();
	}

	/// <summary>
	/// ビュー感知で呼ばれる更新関数
	/// </summary>
	public override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// ビューに影響されない更新関数.
	/// </summary>
	public override void UpdateBackground()
	{
		base.UpdateBackground();
	}
	
	//-------------------------------------------------
	private void SetupTouchEvent()
	{
		// The table is sized by MAX, which here gives one slot, for OK.
		touchEvent.Initialize( (int)TouchEvent.MAX);
		touchEvent.SetProcess((int)sysTouchEvent.Type.DEFAULT,
								TouchEvent.OK, 
		                      		OnTouchOK);
	}
	
	/// <summary>
	/// デフォルトタッチ処理.
	/// </summary>
	/// <returns>
	/// true タッチ消費し記録する.
	/// false タッチ消費だけする.
	/// </returns>
	/// <param name="msg">Message.</param>
	private bool OnTouchOK( sysEventController.Message msg)
	{
        // Reached when the dialog's closed event sends OK, so dismissing the dialog is what closes
        // this view.
        viewController.Pop();
		return false;
	}

    //-------------------------------------------------
    void SetupButton()
    {
    }

    void SetupUI()
    {
        // Called from StateLoad_End, so the dialog appears once loading finishes.
        NGUIWindowBase ui = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
		if (ui != null)
		{
			appMessageParam.MessageSet ms = 
				appLocalMessageParam.GetMessageSet(
											appLocalMessageParam.Category.ERROR, 
											"System", 
											"error101");
			// If the error101 message set cannot be found, the dialog falls back to an empty title
			// and a built-in message.
			if (ms != null)
			{
				ui.valueList.SetField("Title", ms.GetString("title"));
				ui.valueList.SetField("Msg", ms.GetString("desc"));
			}
			else
			{
				ui.valueList.SetField("Title", string.Empty);
				ui.valueList.SetField("Msg", "日付が変わりました");
			}
			
			// Enter only deactivates the window; the view stays open until the window reports it
			// has closed.
			ui.AddEvent(NGUIWindowBase.EVENT_ENTER, (desc) => {
				appSystemWindow.instance.Disactivate();
			});
			
			ui.AddEvent(NGUIWindowBase.EVENT_CLOSED, (desc) => {
				// OK is sent before the window is destroyed, routing the close through OnTouchOK
				// so the view pops itself.
				touchEvent.Send( TouchEvent.OK);
				appSystemWindow.Destroy();	
			});
		}
    }

    //-------------------------------------------------
    protected override void StateChange(sysStateMachine state)
    {
    }

	protected override void StateLoad_Begin( sysStateMachine state)
	{
	}

	protected override void StateLoad_Main( sysStateMachine state)
	{
		base.StateLoad_Main( state);
	}

	protected override void StateLoad_End( sysStateMachine state)
	{
		base.StateLoad_End( state);
        SetupButton();
        SetupUI();
	}

	protected override void StateOpen_Begin( sysStateMachine state)
	{
	}

	protected override void StateOpen_Main( sysStateMachine state)
	{
		// Opening has no wait of its own: the main state is requested right away.
		state.RequestState("main");
	}

	protected override void StateOpen_End( sysStateMachine state)
	{
		base.StateOpen_End( state);
	}

	protected override void StateClose_Begin( sysStateMachine state)
	{
	}

	protected override void StateClose_Main( sysStateMachine state)
	{
		state.RequestState("idle");
	}

	protected override void StateClose_End( sysStateMachine state)
	{
		m_CloseEnd = true;
	}

	protected override void StateMain_Begin( sysStateMachine state)
	{
		base.StateMain_Begin( state);
	}

	protected override void StateMain_Main( sysStateMachine state)
	{
		
	}

	protected override void StateMain_End( sysStateMachine state)
	{
		base.StateMain_End( state);
	}
}
