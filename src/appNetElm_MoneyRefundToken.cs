/*
 * Requests a refund token from /money/refund_token with an empty parameter set and keeps the
 * returned string in a Response. The constructor sets DefaultWWWErrorOk as the transport-error
 * status before SetParamDefault. OnParseResponse appends the decoded Response to m_Responses only
 * when the base parse succeeds.
 */
using UnityEngine;

// /money/refund_token
public class appNetElm_MoneyRefundToken : appNetworkElement
{
	#region class
	public class Response : IResponse
	{
		public string refund_token;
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
				// トークンを設定
				refund_token = json.GetFieldStringSafe( "refund_token" );
			}
			else
			{
				throw new sysJsonException( GetType().ToString() + " Decode() >>  json is None" );
			}
		}
	}
	#endregion

	public appNetElm_MoneyRefundToken() : base( ConnectType.POST )
	{
		m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorOk;
		SetParamDefault();
	}

	protected override string ApiName
	{
		get
		{
			return "/money/refund_token";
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
