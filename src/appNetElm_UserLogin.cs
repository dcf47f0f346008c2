/*
 * Logs in through /user/login with a uuid and device token. It decodes the user parameters, a
 * session id, the next-day boundary and two flags. As in appNetElm_UserGet, m_ApplyNotify is
 * turned off before SetParamDefault. A decoded Response is appended to m_Responses only after the
 * base parse succeeds.
 */
using UnityEngine;

// /user/login
public class appNetElm_UserLogin : appNetworkElement
{
	#region class
	public class Request
	{
		public string uuid;                      // UUID
		public string device_token;              // デバイストークン

		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField( "uuid",          uuid            );
			json.AddField( "device_token",  device_token    );
			return json;
		}
	}

	public class Response : IResponse
	{
		public DataUser user;            // ユーザーパラメータ
		public string session_id;        // session id
		public long next_day_at;         // 次の0時
		public bool migration_completed; // OS移行完了フラグ
		public bool refund_accepted; // 返金対応済み

		public Response()
		{
		}

		public void Reset()
		{
			migration_completed = false;
			refund_accepted = false;
		}

		public void Decode( sysJson json )
		{
			if( json != null )
			{
				user.Parse( json.GetFieldSafe("user") );
				session_id              = json.GetFieldStringSafe("session_id");
				// The server's long is stored as is; no unit conversion happens here.
				next_day_at             = json.GetFieldLongSafe("next_day_at");
				migration_completed     = json.GetFieldBoolSafe("migration_completed");
				refund_accepted         = json.GetFieldBoolSafe( "refund_accepted" );
			}
			else
			{
				throw new sysJsonException( GetType().ToString() + " Decode() >>  json is None" );
			}
		}
	}
	#endregion

	public appNetElm_UserLogin( Request req ) : base( ConnectType.POST )
	{
		m_ApplyNotify = false;  // 通知からのコールでは発行されないAPIなので、通知適用はスキップする
		SetParamDefault( req.ToJson() );
	}

	protected override string ApiName
	{
		get
		{
			return "/user/login";
		}
	}

	public override bool OnParseResponse()
	{
		if( !base.OnParseResponse() )
		{
			return false;
		}

		Response res = ResponseParse<Response>( ResultSuccess );
		if( res == null )
		{
			ResultError = UNKNOWN_RESPONSE;
			return false;
		}
		m_Responses.Add( res );

		return true;
	}
}
