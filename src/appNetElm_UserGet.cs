/*
 * Fetches the current user parameters from /user/get, the only element here built with
 * ConnectType.GET. It sends an empty parameter set, turns m_ApplyNotify off, and decodes the
 * "user" object into a Response. That Response is appended to m_Responses after a successful base
 * parse.
 */
using UnityEngine;

// /user/get
public class appNetElm_UserGet : appNetworkElement
{
	#region class
	public class Response : IResponse
	{
		/** ユーザパラメータ */
		public DataUser user;

		public Response()
		{
		}

		public void Reset()
		{
		}

		public void Decode( sysJson json )
		{
			if( json != null )
			{
				user.Parse( json.GetFieldSafe("user") );
			}
			else
			{
				throw new sysJsonException( GetType().ToString() + " Decode() >>  json is None" );
			}
		}
	}
	#endregion

	public appNetElm_UserGet() : base( ConnectType.GET )
	{
		m_ApplyNotify = false;  // 通知からのコールでは発行されないAPIなので、通知適用はスキップする
		SetParamDefault();
	}

	protected override string ApiName
	{
		get
		{
			return "/user/get";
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
