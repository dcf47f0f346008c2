/*
 * Turns a session code left in PlayerPrefs into a token and then calls
 * appBELDARIXSession.CallBELDARIXApp. StateMain_Begin resets to WaitURLScheme, and StateMain_Main
 * then steps m_Phase each frame. The first phase reads and clears the stored session and queues an
 * appNetElm_BeldarixToken request. Its success callback saves the token to
 * appPlayerPrefs.beldarixToken and moves to CallApp, and after the app call the view pops itself
 * from viewController.
 */
using UnityEngine;

public class appBELDARIXSessionView : sysViewBase
{
	/// <summary>
	/// タッチイベントID.
	/// </summary>
	public enum TouchEvent : int
	{
		CLOSE = 0,
        MAX,
		NONE,
	};

	//-------------------------------------------------
	private enum Phase : int
	{
		WaitURLScheme = 0,
        GetTokenWait,
        CallApp,
		End,
        PostEnd,
	}

	/// <summary>
	/// Sub-step of the main state, changed only by SetPhase from StateMain_Main and the network
	/// callbacks; GetTokenWait has no case in the switch, so the view idles there until a callback
	/// moves it on.
	/// </summary>
	private Phase m_Phase;

	/// <summary>
	/// Session code read in MainProc_WaitURLScheme and sent as session_code in the token request.
	/// </summary>
	private string m_Session = string.Empty;

	//-------------------------------------------------
	public appBELDARIXSessionView( string id) : base(id)
	{
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Initialize( sysViewController controller)
	{
		base.Initialize( controller);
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
	private void SetPhase( Phase phase)
	{
		// Resetting time and proc gives each phase a fresh timer and step counter.
		m_Phase = phase;
		m_State.time = 0.0f;
		m_State.proc = 0;
	}

	//-------------------------------------------------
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
	}

	//-------------------------------------------------
	protected override void StateOpen_Begin( sysStateMachine state)
	{
		base.StateOpen_Begin( state);
	}

	protected override void StateOpen_Main( sysStateMachine state)
	{
		base.StateOpen_Main( state);
	}

	protected override void StateOpen_End( sysStateMachine state)
	{
		base.StateOpen_End( state);
	}

	//-------------------------------------------------
	protected override void StateMain_Begin( sysStateMachine state)
	{
		base.StateMain_Begin( state);

        appDebugMenu.LogWarning("start beldarix session");
        SetPhase(Phase.WaitURLScheme);
    }

	protected override void StateMain_Main( sysStateMachine state)
	{
        switch (m_Phase)
        {
            case Phase.WaitURLScheme:
                MainProc_WaitURLScheme(state);
                break;
            case Phase.CallApp:
                appBELDARIXSession.CallBELDARIXApp();
                SetPhase(Phase.End);
                break;
            case Phase.End:
                // Pop runs once, because the phase moves straight to PostEnd, whose case does
                // nothing on later frames.
                viewController.Pop();
                SetPhase(Phase.PostEnd);
                break;
            case Phase.PostEnd:
                break;
        }
    }

    protected override void StateMain_End( sysStateMachine state)
	{
		base.StateMain_End( state);
	}

//-------------------------------------------------
    void MainProc_WaitURLScheme(sysStateMachine state)
    {
        // This phase runs only once per flow, since it ends by switching to GetTokenWait in the
        // same call.
        var session = UnityEngine.PlayerPrefs.GetString("session");
        m_Session = session;

        // URLスキームデータ消しておく
        UnityEngine.PlayerPrefs.DeleteKey("session");
        // Both keys are removed before the request is sent, so the same stored session is not
        // picked up again on a later start.
        UnityEngine.PlayerPrefs.DeleteKey("sessionProc");

        // トークン取得
        var resource = new appNetElm_BeldarixToken.Request();
        resource.session_code = m_Session;
        var api = new appNetElm_BeldarixToken(resource);
        api.OnCnctEnd = () =>
        {
            appUIUtil.CloseConnectingIcon();
        };
        // On error the phase moves to End, so the screen is popped without opening the
        // partner app.
        api.OnError = (elm) =>
        {
            SetPhase(Phase.End);
        };
        api.OnSuccess = (elm) =>
        {
            var t_response = api.GetResponse<appNetElm_BeldarixToken.Response>();
            // A null response still leads to CallApp; only the saved token is left unchanged.
            if (t_response != null)
            {
                appPlayerPrefs.beldarixToken = t_response.token;
            }
            SetPhase(Phase.CallApp);
        };
        appNetwork.instance.RequestAdd(api);

        // The icon started here is closed again by OnCnctEnd.
        appUIUtil.StartConnectingIcon();
        SetPhase(Phase.GetTokenWait);
    }

}
