/*
 * Sends a quest id to /quest/prepare and decodes the user quest id returned for it. The
 * constructor turns off m_IsAdjustTime, ignores the maintenance count and chooses
 * DefaultWWWErrorRetryHome, the same settings appNetElm_QuestStart uses. A decoded Response is
 * appended to m_Responses only after the base parse succeeds.
 */
using UnityEngine;

// /quest/prepare
public class appNetElm_QuestPrepare : appNetworkElement
{
	#region class
	public class Request
	{
		public uint quest_id;    // クエストID

		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField( "quest_id", quest_id );
			return json;
		}
	}

	public class Response : IResponse
	{
		public long user_quest_id;       // ユーザークエストID
		public Response()
		{
		}

		public void Reset()
		{
			// After Reset the id is 0L until Decode reads it from the reply.
			user_quest_id   = 0L;
		}

		public void Decode( sysJson json )
		{
			if( json != null )
			{
				user_quest_id   = json.GetFieldLongSafe("user_quest_id");
			}
			else
			{
				throw new sysJsonException( GetType().ToString() + " Decode() >>  json is None" );
			}
		}
	}
	#endregion

	public appNetElm_QuestPrepare( Request req ) : base( ConnectType.POST )
	{
		m_IsAdjustTime = false;
		SetMaintenanceCountProc( MaintenanceCountProc.Ignore ); // 本来、メンテナンスは来にくいはずだが、念のため。
		m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorRetryHome;
		SetParamDefault( req.ToJson() );
	}

	protected override string ApiName
	{
		get
		{
			return "/quest/prepare";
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
