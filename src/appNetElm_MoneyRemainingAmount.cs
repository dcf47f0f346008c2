/*
 * Asks /money/remaining_amount whether spending is limited for the player's age bracket and how
 * much remains. The Request carries only the age as an integer. The Response decodes limited first
 * and lets it decide whether remaining is read at all. Transport errors default to
 * DefaultWWWErrorOk.
 */
using UnityEngine;

// /money/remaining_amount
public class appNetElm_MoneyRemainingAmount : appNetworkElement
{
	#region class
	public class Request
	{
		public appPlayerPrefs.MoneyLimitAge age;        // 年代データ

		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField( "age", (int)age );
			return json;
		}
	}

	public class Response : IResponse
	{
		public bool limited;
		public int  remaining;

		public Response()
		{
		}

		public void Reset()
		{
			limited   = true;   // 制限かかっているのをデフォルトとする
			// Reset sets -1 here, and only a reply with limited set to true replaces it.
			remaining = -1;
		}

		public void Decode( sysJson json )
		{
			if( json != null )
			{
				limited = json.GetFieldBoolSafe( "limited" );
				// For an unlimited reply, remaining is not read and keeps its earlier value, which
				// is -1 after Reset, so callers should check limited before using it.
				if( limited )
				{
					remaining = json.GetFieldIntSafe( "remaining" );
				}
			}
			else
			{
				throw new sysJsonException( GetType().ToString() + " Decode() >>  json is None" );
			}
		}
	}
	#endregion

	public appNetElm_MoneyRemainingAmount( Request req ) : base( ConnectType.POST )
	{
		m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorOk;
		SetParamDefault( req.ToJson() );
	}

	protected override string ApiName
	{
		get
		{
			return "/money/remaining_amount";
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
