/*
 * Makes a character the player's leader by user_char_id through /user/set_leader_char and decodes
 * the refreshed user parameters from the reply's "user" object. The constructor changes no base
 * settings before SetParamDefault. OnParseResponse appends a Response only when both the base
 * parse and ResponseParse succeed.
 */
using UnityEngine;

// /user/set_leader_char
public class appNetElm_UserSetLeaderChar : appNetworkElement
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

	public appNetElm_UserSetLeaderChar( Request req ) : base( ConnectType.POST )
	{
		SetParamDefault( req.ToJson() );
	}

	protected override string ApiName
	{
		get
		{
			return "/user/set_leader_char";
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
