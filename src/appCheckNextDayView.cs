/*
 * Decides, while the game is paused under the checkDay key, whether to simply close this view or
 * send the player back to the title scene. The main state runs a step machine in state.proc: step
 * 0 compares absolute and client time and may queue an appNetElm_AdjustTime request, showing the
 * connecting icon until it ends. Step 10 then sends OK or TITLE through touchEvent depending on
 * appPlayerPrefs.IsPassNewDay. OK pops this view and TITLE pushes the title scene. Loading and
 * opening do no work beyond moving to main.
 */
using System;

using UnityEngine;

public class appCheckNextDayView : sysViewBase
{
	private enum TouchEvent : int
	{
		OK = 0,
        TITLE,
		MAX,
	}

	//-------------------------------------------------
	public appCheckNextDayView( string id) : base(id)
	{
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Initialize( sysViewController controller)
	{
        base.Initialize( controller);

        // Pushed under the same key that Release pops, so the pause covers the span from
        // Initialize to Release; the two calls must stay paired.
        m_PauseProc = sysPauseProc.Push("checkDay");
		
		SetupTouchEvent();
	}

	/// <summary>
	/// 開放
	/// </summary>
	public override void Release()
	{
		base.Release();
        sysPauseProc.Pop("checkDay");
        // Restores the default pause value after the pop.
        m_PauseProc = sysPauseProc.Default;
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
		touchEvent.Initialize( (int)TouchEvent.MAX);
		touchEvent.SetProcess( (int)sysTouchEvent.Type.DEFAULT,
								TouchEvent.OK, 
		                      		OnTouchOK);
        touchEvent.SetProcess((int)sysTouchEvent.Type.DEFAULT,
                        TouchEvent.TITLE,
                            OnTouchTitle);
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
        viewController.Pop();
		return false;
	}

    private bool OnTouchTitle(sysEventController.Message msg)
    {
        // Goes to the title scene instead of popping this view; chosen in step 10 when the new day
        // has passed.
        sysSceneManager.instance.current.PushScene("title", true);
        return false;
    }

    //-------------------------------------------------
    void SetupButton()
    {
    }

    void SetupUI()
    {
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
		// Steps: 0 decides, 5 waits for the time adjustment, 10 sends the touch event, 100 waits
		// for it to be handled.
		switch (state.proc)
        {
            case 0:
            {
                // まだ日付変わってなかったらいつもと同じ処理.
                if (!appNetworkUtil.CheckOnlyAbsoluteTimeAndClientTime() && !appPlayerPrefs.IsPassNewDay())
                {
                    state.proc = 10;
                }
                // 嘘ついているので強制遷移にする
                else if (!appNetworkUtil.CheckAbsoluteTimeAndClientTime())
                {
                    state.proc = 10;
                }
                else
                {
                    // 時刻だけ補正してオブジェクトのデータを書き換える
                    var request = new appNetElm_AdjustTime();
                    // On this path step 10 is reached only through this callback, which does not
                    // look at the response.
                    request.OnCnctEnd = () =>
                    {
                        appUIUtil.CloseConnectingIcon();
                        state.proc = 10;
                    };

                    // Set before the request is queued, so a completion that sets 10 is never
                    // overwritten by this assignment.
                    state.proc = 5;

                    // 通信添付
                    appUIUtil.StartConnectingIcon();
                    appNetwork.instance.RequestAdd(request);
                }
                break;
            }

            case 5:
                // 通信終了待ち
                break;

            case 10:
            {
                // IsPassNewDay is checked again here, after any time adjustment, to choose between
                // closing the view and going to title.
                if (!appPlayerPrefs.IsPassNewDay())
                {
                    touchEvent.Send(TouchEvent.OK);
                }
                // 時刻を合わせて起動するのでアプリ落とす
                else
                {
                    touchEvent.Send(TouchEvent.TITLE);
                }
                // Moving to 100 keeps the event from being sent again on every frame.
                state.proc = 100;
                break;
            }

            case 100:
                // タッチイベント待ち
                break;
        }
    }

	protected override void StateMain_End( sysStateMachine state)
	{
		base.StateMain_End( state);
	}
}
