/*
 * Fetches the data needed to resume a quest from /quest/resume, given a user quest id. The
 * constructor changes no base settings before SetParamDefault. A decoded Response reaches
 * m_Responses only when the base parse succeeds.
 */
using UnityEngine;

// /quest/resume クエスト復帰の情報取得
public class appNetElm_QuestResume : appNetworkElement
{
	#region class
	public class Request
	{
		public long user_quest_id;	// ユーザークエストID

		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField( "user_quest_id", user_quest_id );
			return json;
		}
	}

	public class Response : IResponse
	{
		public DataResume resume;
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
				// Unlike the other decoders here, the whole reply object goes to DataResume.Parse
				// rather than one named field.
				resume.Parse( json );
			}
			else
			{
				throw new sysJsonException( GetType().ToString() + " Decode() >>  json is None" );
			}
		}
	}
	#endregion

	public appNetElm_QuestResume( Request req ) : base( ConnectType.POST )
	{
		SetParamDefault( req.ToJson() );
	}

	protected override string ApiName
	{
		get
		{
			return "/quest/resume";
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
