/*
 * Calls /quest/rollback with an empty parameter set and decodes the refreshed user parameters from
 * the reply's "user" object. m_IsAdjustTime is cleared before SetParamDefault. A decoded Response
 * is appended to m_Responses only when the base parse succeeds.
 */
using UnityEngine;

// /quest/rollback
public class appNetElm_QuestRollback : appNetworkElement
{
	#region class
	public class Response : IResponse
	{
		public DataUser user;            // ユーザーパラメータ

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

	public appNetElm_QuestRollback() : base( ConnectType.POST )
	{
		// アプリ再起動直後に行うかもしれないので、時間の検証から抜けます。
		m_IsAdjustTime = false;
		SetParamDefault();
	}

	protected override string ApiName
	{
		get
		{
			return "/quest/rollback";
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
