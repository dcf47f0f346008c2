/// <summary>
/// Runs the purchase plugin start-up as a view with no UI of its own: load and open go straight on
/// to main, and close goes straight to idle. In main, a phase machine initialises the plugin, waits
/// at least 0.3 seconds until it is not busy, requests product data, waits for IsEnd and then pops
/// itself. SetPhase resets the shared state timer and step, and Wait moves to whichever phase was
/// stored as next.
/// </summary>
public class appTitleCheckPurchaseView : sysViewBase
{
	private enum Phase
	{
		/// <summary>
		/// Null is the phase after End; it falls through to default, so the view does nothing more.
		/// </summary>
		Null = -1,
		PluginInit,         //プラグイン初期化
		ProductCheck,       //プロダクトチェック
		CheckWait,          //チェック待ち
		End,
		Wait,

		Num,
	};

	private enum TouchEvent
	{
		MAX,
	};

	#region Members
	/// <summary>
	/// Starts at PluginInit, the enum's zero value, so the first main update initialises the
	/// plugin.
	/// </summary>
	private Phase m_Phase;
	private Phase m_PhaseNext;
	#endregion

	#region Functions
	/*
	===========================================================================
	【 基本処理関連 】
	===========================================================================
	*/
	// コンストラクタ
	public appTitleCheckPurchaseView( string id ) : base( id ){}

	//初期化
	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );

		//ボタンにタッチイベント設定
		SetupUITouchEvent();
	}	

	// 破棄
	public override void Release()
	{
		base.Release();
	}

	// ボタンにタッチイベント設定
	private void SetupUITouchEvent()
	{
		// タッチイベント
		touchEvent.Initialize( (int)TouchEvent.MAX );
	}

	//シーケンス設定
	private void SetPhase( Phase phase )
	{
		SetPhase( phase, Phase.Null );
	}
	private void SetPhase( Phase phase, Phase next )
	{
		// Resetting time makes the Wait phase count its 0.3 s from this call.
		m_State.time = 0.0f;
		m_State.proc = 0;

		m_Phase = phase;
		m_PhaseNext = next;
	}


	/*
	===========================================================================
	State処理
	===========================================================================
	*/
	// 読み込み開始
	protected override void StateLoad_Begin( sysStateMachine state ){}

	// 読み込み更新
	protected override void StateLoad_Main( sysStateMachine state )
	{
		state.RequestState( "idle" );
	}

	// 読み込み終了
	protected override void StateLoad_End( sysStateMachine state )
	{
	}

	// 開始開始
	protected override void StateOpen_Begin( sysStateMachine state ){}

	// 開始更新
	protected override void StateOpen_Main( sysStateMachine state )
	{
		state.RequestState( "main" );
	}

	// 開始終了
	protected override void StateOpen_End( sysStateMachine state )
	{
		m_OpenEnd = true;
	}

	// 閉開始
	protected override void StateClose_Begin( sysStateMachine state ){}

	// 閉開始更新
	protected override void StateClose_Main( sysStateMachine state )
	{
		state.RequestState( "idle" );
	}

	// 閉開始終了
	protected override void StateClose_End( sysStateMachine state )
	{
		m_CloseEnd = true;
	}

	// メイン開始更新
	protected override void StateMain_Main( sysStateMachine state )
	{
		base.StateMain_Main( state );

		switch( m_Phase )
		{
			//プラグイン初期化
			case Phase.PluginInit:
				appPurchaseController.Instance.Initialize();
				// Wait runs before ProductCheck: if the plugin is still busy at 0.5 s, for
				// example, ProductCheck starts on the first update after IsBusy turns false.
				SetPhase( Phase.Wait, Phase.ProductCheck );
				break;

			//プロダクトチェック
			case Phase.ProductCheck:
				appPurchaseController.Instance.RequestProductData();
				SetPhase( Phase.CheckWait );
				break;

			//プロダクトチェック待ち
			case Phase.CheckWait:
				if( appPurchaseController.Instance.IsEnd == true )
				{
					SetPhase( Phase.End );
				}
				break;

			//終了
			case Phase.End:
				viewController.Pop();
				// Leaving End right away means Pop is called only once.
				SetPhase( Phase.Null );
				break;

            //待ち
			case Phase.Wait:
				if( state.time >= 0.3f &&
					appPurchaseController.Instance.IsBusy == false )
				{
					SetPhase( m_PhaseNext );
				}
				break;

			default:
				break;
		}
	}
	#endregion
};
