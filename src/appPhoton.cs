using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// Photon通信クライアント. 失敗した操作と通信エラーを記録します.
/// </summary>
public class appPhoton : LoadBalancingClient
{
	/// <summary>
	/// Only this class sets the flag, and it never clears it, so one failure stays visible.
	/// </summary>
	private bool m_IsError = false;
	private int m_ReturnCode = 0;

	/// <summary>
	/// イベント受信時に呼ばれます.
	/// </summary>
	public System.Action<EventData> EventAction = null;

	/// <summary>
	/// 操作の失敗, 接続エラーが起きたか.
	/// </summary>
	public bool isError { get { return m_IsError; } }

	/// <summary>
	/// 最後に受けた操作の結果コード.
	/// </summary>
	public int ReturnCode { get { return m_ReturnCode; } }

	public appPhoton( ConnectionProtocol protocol ) : base( protocol )
	{
	}

	/// <summary>
	/// 操作の結果. 0以外は失敗.
	/// </summary>
	public override void OnOperationResponse( OperationResponse operationResponse )
	{
		// The base client handles the response first, and only then is the error recorded.
		base.OnOperationResponse( operationResponse );

		// Every response stores its code, so a later success replaces a failed code while isError
		// stays true.
		m_ReturnCode = operationResponse.ReturnCode;
		if( m_ReturnCode != 0 )
		{
			appDebugMenu.LogWarning( "photon operation error > " + operationResponse.OperationCode + " : " + m_ReturnCode );
			m_IsError = true;
		}
	}

	/// <summary>
	/// イベント受信.
	/// </summary>
	public override void OnEvent( EventData photonEvent )
	{
		base.OnEvent( photonEvent );

		if( EventAction != null )
		{
			// Called after base handling, so listeners see the client already updated by the
			// event.
			EventAction( photonEvent );
		}
	}

	/// <summary>
	/// 接続状態の変化. 例外, タイムアウト, サーバーからの切断はエラー.
	/// </summary>
	public override void OnStatusChanged( StatusCode statusCode )
	{
		base.OnStatusChanged( statusCode );

		switch( statusCode )
		{
		// Other status codes, including a normal disconnect, leave the error flag unchanged.
		case StatusCode.ExceptionOnConnect:
		case StatusCode.Exception:
		case StatusCode.DisconnectByServer:
			appDebugMenu.LogWarning( "photon status error > " + statusCode );
			m_IsError = true;
			break;
		}
	}
}
