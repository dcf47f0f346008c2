//
// 有料コンテンツ払い戻し
//
public class appMoneyRefundView : sysViewBase
{
	#region Define

	private enum TouchEvent
	{
		RETURN,
		API_START,

		MAX,
	}

	/// <summary>
	/// Steps run by StateMain_Main on each update: StartApi sends API_START, WaitApi idles until
	/// the request succeeds, WaitEnd pauses for WAIT_END_TIME seconds, End pops this view, and
	/// EndPost idles.
	/// </summary>
	private enum Phase
	{
		StartApi,
		WaitApi,
		WaitEnd,
		End,
		EndPost,
	}

	private const float WAIT_END_TIME = 0.5f;

	#endregion


	#region Members

	// シーケンス
	private Phase m_Phase;

	#endregion


	#region Functions

	/*
	===========================================================================
	【 基本処理関連 】
	===========================================================================
	*/
	// コンストラクタ
	public appMoneyRefundView( string id )
	: base( id )
	{
	}

	/*
	---------------------------------------------------------------------------
	初期化
	---------------------------------------------------------------------------
	*/
	// 初期化
	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );

		// タッチイベント
		touchEvent.Initialize( (int)TouchEvent.MAX );

		touchEvent.SetProcess( (int)TouchEvent.RETURN, TouchEvent.RETURN, this.OnTouchReturn );
		touchEvent.SetProcess( (int)TouchEvent.RETURN, TouchEvent.API_START, this.OnApiStart );
	}

	// 破棄
	public override void Release()
	{
		base.Release();
	}

	/*
	---------------------------------------------------------------------------
	シーケンス管理
	---------------------------------------------------------------------------
	*/
	// シーケンスの設定
	private void SetPhase( Phase phase )
	{
		// Resets the shared state timer and step so that WaitEnd measures its 0.5 s from the
		// moment the phase is set.
		this.state.time	= 0.0f;
		this.state.proc	= 0;

		m_Phase = phase;
	}

	/*
	---------------------------------------------------------------------------
	State処理
	---------------------------------------------------------------------------
	*/
	// 開始開始
	protected override void StateMain_Begin( sysStateMachine state )
	{
		OnInputEnable();
	}

	// 開始更新
	protected override void StateMain_Main( sysStateMachine state )
	{
		switch( m_Phase )
		{
		// m_Phase starts at StartApi, the enum's zero value, so the request is sent on the first
		// main update.
		case Phase.StartApi:
			// キックする
			touchEvent.Send( TouchEvent.API_START );
			SetPhase( Phase.WaitApi );
			break;

		// Only OnSuccess moves on from here, to WaitEnd; after an error the view stays in this
		// phase with input enabled again.
		case Phase.WaitApi:
			// window側からのフィードバック
			break;

		case Phase.WaitEnd:
			// 遷移元側にオーナー権を戻すタイミングを調整
			if( state.time >= WAIT_END_TIME )
			{
				SetPhase( Phase.End );
			}
			break;

		case Phase.End:
			viewController.Pop();
			SetPhase( Phase.EndPost );
			break;

		case Phase.EndPost:
			break;
		}
	}

	// 終了開始
	protected override void StateMain_End( sysStateMachine state )
	{
		OnInputDisable();
	}

	/*
	---------------------------------------------------------------------------
	タッチイベント
	---------------------------------------------------------------------------
	*/
	// API開始
	private bool OnApiStart( sysEventController.Message msg )
	{
		// 通信開始
		appNetElm_MoneyRefundToken req = new appNetElm_MoneyRefundToken();
		if( req != null )
		{
			// 成功
			req.OnSuccess = delegate( appNetworkElement elm )
			{
				// 結果
				appNetElm_MoneyRefundToken.Response res = elm.GetResponse<appNetElm_MoneyRefundToken.Response>();
				// Without a response body the URL is not opened and the phase stays WaitApi,
				// though the icon is still closed and input re-enabled.
				if( res != null )
				{
					// 課金画面を開く
					OnOpenURL( res.refund_token );

					// 少し待ってから閉じる
					SetPhase( Phase.WaitEnd );
				}

				// システムウィンドウを解除
				appUIUtil.CloseConnectingIcon();
				OnInputEnable();
			};

			// エラー開始
			req.OnErrBegin = delegate()
			{
				appUIUtil.CloseConnectingIcon();
			};

			// 失敗
			req.OnError = delegate( appNetworkElement elm )
			{
				OnInputEnable();
			};
		}

		// API開始
		appNetwork.instance.RequestAdd( req );
		appUIUtil.StartConnectingIcon();

		// Input stays off until OnSuccess or OnError turns it back on.
		OnInputDisable();
		appSoundManager.instance.PlaySE( "btnNext" );
		return false;
	}

	// 課金画面を開く
	private bool OnOpenURL( string token )
	{
		// The refund page URL is built from the token returned in the response.
		sysUtilPlugin.OpenURL( appUIUtil.GetRefundURL( token ) );
		return false;
	}
	#endregion	// Functions
}
