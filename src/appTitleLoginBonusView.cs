using UnityEngine;

/// <summary>
/// ログインボーナス用のView.
/// </summary>
public class appTitleLoginBonusView : sysViewBase
{
	//----------------------------------------------------------------.
	// 定数.
	//----------------------------------------------------------------.
	private enum TouchEvent
	{
		/// <summary>
		/// This view's only event. It is fired automatically from the main state instead of by a
		/// button.
		/// </summary>
		GETPARAM,

		MAX
	}
	
	//----------------------------------------------------------------.
	// 変数.
	//----------------------------------------------------------------.
	
	/// <summary>
	/// フェーズ
	/// </summary>
	private enum Phase
	{
		/// <summary>
		/// Only GetParam is handled in StateMain_Main. The default value 0 makes it the starting
		/// phase, so the view closes on its first main frame.
		/// </summary>
		GetParam,
		End,
		ConnectWait,
	}
	private Phase				m_Phase;
	
	//----------------------------------------------------------------.
	//----------------------------------------------------------------.
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name='id'>
	/// 識別ＩＤ.
	/// </param>
	public appTitleLoginBonusView( string id )
		: base( id )
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name='controller'>コントローラ.</param>
	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );
		
		SetupUITouchEvent();
	}

	/// <summary>
	/// Release this instance.
	/// </summary>
	public override void Release()
	{
		base.Release();
	}

	/// <summary>
	/// UIボタンに対するタッチイベント設定.
	/// </summary>
	private void SetupUITouchEvent()
	{
		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess((int)TouchEvent.GETPARAM,		TouchEvent.GETPARAM,	OnTouchGetParam);
	}
	
	/// <summary>
	/// パラメータ取得のイベント
	/// </summary>
	private bool OnTouchGetParam(sysEventController.Message msg)
	{
		// 終了に移行する.
		SetPhase (Phase.End);
		// 終了する.
		viewController.Pop ();
		
		// The phase is set to End before popping, so StateMain_Main stops firing GETPARAM on later
		// frames.
		return false;
	}
	
	/// <summary>
	/// フェーズの設定
	/// </summary>
	private void SetPhase(Phase phase)
	{
		// The state timer and step counter are reset so the new phase starts from zero.
		m_State.time = 0.0f;
		m_State.proc = 0;
		m_Phase = phase;
	}
	
	/// <summary>
	/// ロードのステート：開始.
	/// </summary>
	/// <param name='state'>ステート管理.</param>
	protected override void StateLoad_Begin( sysStateMachine state )
	{
	}

	/// <summary>
	/// ロードのステート：終了.
	/// </summary>
	/// <param name='state'>ステート管理.</param>
	protected override void StateLoad_End( sysStateMachine state )
	{
	}

	/// <summary>
	/// 開くのステート：開始.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateOpen_Begin( sysStateMachine state )
	{
	}

	/// <summary>
	/// 開くのステート：メイン.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateOpen_Main( sysStateMachine state )
	{
		// Nothing is loaded or animated, so opening goes straight to "main".
		state.RequestState( "main" );
	}

	/// <summary>
	/// 開くのステート：終了.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateOpen_End( sysStateMachine state )
	{
		base.StateOpen_End(state);
	}

	/// <summary>
	/// 閉じるのステート：開始.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateClose_Begin( sysStateMachine state )
	{
	}

	/// <summary>
	/// 閉じるのステート：メイン.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateClose_Main( sysStateMachine state )
	{
		// Closing has no animation and goes straight to "idle".
		state.RequestState( "idle" );
	}

	/// <summary>
	/// 閉じるのステート：終了.
	/// </summary>
	/// <param name='state'>ステート.</param>
	protected override void StateClose_End( sysStateMachine state )
	{
		m_CloseEnd = true;
	}
	
	/// <summary>
	/// メインステート・メイン.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateMain_Main( sysStateMachine state )
	{
		base.StateMain_Main(state);

		switch(m_Phase)
		{
		// パラメータの取得.
		case Phase.GetParam		: StateMain_GetParam();		break;
		}
	}
	
	/// <summary>
	/// メインステートの　パラメータ取得.
	/// </summary>
	protected void StateMain_GetParam()
	{
		touchEvent.Send(TouchEvent.GETPARAM);
	}
}
