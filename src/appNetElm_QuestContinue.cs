/*
 * Reports a continue during a quest to /quest/continue. It sends the user quest id with the
 * continue count and decodes the refreshed user parameters along with a continue count from the
 * server. Before SetParamDefault builds the payload, the constructor turns off m_IsAdjustTime,
 * sets maintenance-count handling to Ignore and chooses DefaultWWWErrorRetryTitle for transport
 * errors.
 */
using UnityEngine;

// /quest/continue
public class appNetElm_QuestContinue : appNetworkElement
{
	#region class
	public class Request
	{
		public long user_quest_id; // ユーザークエストID
		public int continue_cnt;   // コンテニュー回数

		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField( "user_quest_id",     user_quest_id );
			json.AddField( "continue_cnt",      continue_cnt  );
			return json;
		}
	}

	public class Response : IResponse
	{
		public DataUser user;            // ユーザーパラメータ
		public int continue_cnt;         // コンテニュー回数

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
				// This count is taken from the reply, not copied from the Request, so it reflects
				// what the server returned.
				continue_cnt = json.GetFieldIntSafe("continue_cnt");
			}
			else
			{
				throw new sysJsonException( GetType().ToString() + " Decode() >>  json is None" );
			}
		}
	}
	#endregion

	public appNetElm_QuestContinue( Request req ) : base( ConnectType.POST )
	{
		m_IsAdjustTime = false;
		SetMaintenanceCountProc( MaintenanceCountProc.Ignore ); // 本来、開始直後ならばメンテナンスは来にくいはずだが、念のため。
		m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorRetryTitle;
		SetParamDefault( req.ToJson() );
	}

	protected override string ApiName
	{
		get
		{
			return "/quest/continue";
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
