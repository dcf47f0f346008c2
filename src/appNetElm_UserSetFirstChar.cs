/*
 * Sets the player's first character by user_char_id through /user/set_first_char and decodes the
 * refreshed user parameters from the reply's "user" object. The constructor only builds the
 * payload, leaving every base setting at its default. A Response reaches m_Responses only after
 * the base parse succeeds.
 */
using UnityEngine;

// /user/set_first_char
public class appNetElm_UserSetFirstChar : appNetworkElement
{
	#region class
	public class Request
	{
		public long user_char_id;              // ユーザーキャラID

		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField( "user_char_id", user_char_id );
			return json;
		}
	}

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

	public appNetElm_UserSetFirstChar( Request req ) : base( ConnectType.POST )
	{
		SetParamDefault( req.ToJson() );
	}

	protected override string ApiName
	{
		get
		{
			return "/user/set_first_char";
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
