/*
 * Runs an account-migration step as a view driven by a small phase machine. Entering the main
 * state sets the phase to WaitURLScheme, and each StateMain_Main tick dispatches on the current
 * phase. The first tick deletes the stored migrate key, queues a migration-initiate request with
 * the connecting icon shown, and parks in GetTokenWait. Only the request's success callback moves
 * the flow on: it saves the returned token and sets CallApp. CallApp reports Success through
 * appInterruptMigrateSession, End pops the view, and PostEnd idles. On error the callback reports
 * Migrated instead and leaves the phase unchanged.
 */
using UnityEngine;

///---引き継ぎ画面MigrateSessionView クラス -----------------------------------
///	引き継ぎ画面を管理
///-------------------------------------------------------------
public class appMigrateSessionView : sysViewBase
{
	/// <summary>
	/// タッチイベント
	/// </summary>
	public enum TouchEvent
	{
		CLOSE = 0,
		MAX,
		NONE,
	};

	//-------------------------------------------------------
	// Variables
	//-------------------------------------------------------
	private Phase				m_Phase;
	
	//-------------------------------------------------------
	//    Constructor/Destructor
	//-------------------------------------------------------
	/// <summary>
	/// 引き継ぎ画面のコンストラクタ
	/// </summary>
	/// <param name="id">画面ID</param>
	public appMigrateSessionView( string id ) : base( id )
	{
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );
	}
	
	/// <summary>
	/// 解放
	/// </summary>
	public override void Release()
	{
		base.Release();
	}
	
	/// <summary>
	/// イベント更新
	/// </summary>
	public override void UpdateEvent()
	{
		base.UpdateEvent();
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	public override void Update()
	{
		base.Update();
	}
	
	/// <summary>
	/// バック更新
	/// </summary>
	public override void UpdateBackground()
	{
		base.UpdateBackground();
	}

	/// <summary>
	/// Every phase change goes through here, so each phase starts with the state's time and proc
	/// counters back at zero.
	/// </summary>
	private void SetPhase( Phase phase )
	{
		m_Phase = phase;
		m_State.time = 0;
		m_State.proc = 0;
	}

	// 状態の変更
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		
	}
	protected override void StateLoad_Main(sysStateMachine state)
	{
		base.StateLoad_Main( state );
	}
	protected override void StateLoad_End(sysStateMachine state)
	{
		base.StateLoad_End( state );
	}
	
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		base.StateOpen_Begin( state );
	}
	protected override void StateOpen_Main(sysStateMachine state)
	{
		base.StateOpen_Main( state );
	}
	protected override void StateOpen_End(sysStateMachine state)
	{
		base.StateOpen_End( state );
	}
	
	protected override void StateMain_Begin(sysStateMachine state)
	{
		base.StateMain_Begin(state);

		appDebugMenu.LogWarning( "start migrate session" );
		
		// Entering main always restarts the flow at WaitURLScheme, so the request is issued on the
		// next main tick.
		SetPhase( Phase.WaitURLScheme );
	}
	protected override void StateMain_Main(sysStateMachine state)
	{
		switch ( m_Phase ) {
		case Phase.WaitURLScheme:		MainProc_WaitURLScheme(state);			break;
		// CallApp is set only by the success callback; it reports Success and moves to End, so Pop
		// runs on the following tick.
		case Phase.CallApp:				appInterruptMigrateSession.CallNewBKS(appInterruptMigrateSession.ResultType.Success); SetPhase(Phase.End); break;
		case Phase.End:
			viewController.Pop();
			// PostEnd has no work, so Pop is called once even if the state machine keeps ticking
			// after it.
			SetPhase( Phase.PostEnd );
			break;
		case Phase.PostEnd:
			break;
		}
	}
	protected override void StateMain_End(sysStateMachine state)
	{
		base.StateMain_End(state);
	}
	
	//////////////////////////////

	private enum Phase
	{
		WaitURLScheme,
		/// <summary>
		/// GetTokenWait has no case in StateMain_Main; the view sits idle until a network callback
		/// changes the phase.
		/// </summary>
		GetTokenWait,
		CallApp,
		End,
		PostEnd,
	}

	private void MainProc_WaitURLScheme(sysStateMachine state)
	{
		// キー削除
		appInterruptMigrateSession.DeleteMigrateKey();

		appNetElm_MigrationInitiate api = new appNetElm_MigrationInitiate();
		// 終了フラグ
		api.OnCnctEnd = delegate(){
			appUIUtil.CloseConnectingIcon();
		};
		// エラーイベント
		api.OnError = delegate(appNetworkElement elm)
		{
			// The error path does not change the phase, so the view stays in GetTokenWait after
			// reporting Migrated.
			appInterruptMigrateSession.CallNewBKS(appInterruptMigrateSession.ResultType.Migrated);
		};
		// 成功イベント
		api.OnSuccess = delegate(appNetworkElement elm)
		{
			appNetElm_MigrationInitiate.Response res = api.GetResponse<appNetElm_MigrationInitiate.Response>();
			if (res != null)
			{
				appPlayerPrefs.migrateToken = res.token;
			}
			SetPhase(Phase.CallApp);
		};

		appNetwork.instance.RequestAdd(api);
		appUIUtil.StartConnectingIcon();
		// Leaving WaitURLScheme right after queuing keeps the next tick from sending the request
		// again.
		SetPhase(Phase.GetTokenWait);
	}
}
