/*
 * Spends currency on one shop item through /money/use. The Request carries only shop_item_id, and
 * the Response refreshes the user parameters from the reply's "user" object. Transport errors
 * default to DefaultWWWErrorOk. A successfully decoded Response is appended to m_Responses.
 */
using UnityEngine;

// /money/use
public class appNetElm_MoneyUse : appNetworkElement
{
	#region class
	public class Request
	{
		public long shop_item_id;                       // ストアアイテムID

		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField( "shop_item_id", shop_item_id );
			return json;
		}
	}

	public class Response : IResponse
	{
		public DataUser user;                // ユーザーパラメータ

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
				// Decode fills the existing user field through its Parse method rather than
				// assigning a new object.
				user.Parse( json.GetFieldSafe("user") );
			}
			else
			{
				throw new sysJsonException( GetType().ToString() + " Decode() >>  json is None" );
			}
		}
	}
	#endregion

	public appNetElm_MoneyUse( Request req ) : base( ConnectType.POST )
	{
		m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorOk;
		SetParamDefault( req.ToJson() );
	}

	protected override string ApiName
	{
		get
		{
			return "/money/use";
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
