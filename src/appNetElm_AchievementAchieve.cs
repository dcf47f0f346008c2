/*
 * Posts one achievement id to /achievement/achieve and decodes the reply. The constructor
 * serialises Request into the default parameters. After the exchange, OnParseResponse lets the
 * base class check the result and parses the success JSON into a Response. It queues that Response
 * in m_Responses, or sets UNKNOWN_RESPONSE when parsing yields nothing.
 */
using UnityEngine;

// 達成報酬確定
/*  リクエスト
"achievement_id" : 1
 
  レスポンス
{"status":0,"user_achievements":[{"user_id":1012,"achievement_id":2,"created_at":1417775438,"achieved_at":1417775439,"received_at":0},{"user_id":1012,"achievement_id":3,"created_at":1417786562,"achieved_at":1417786563,"received_at":0}]}
*/
public class appNetElm_AchievementAchieve : appNetworkElement
{
	//--------------------------------------------------------------------------------
	// リクエストデータ
	//--------------------------------------------------------------------------------
	public class Request
	{
		public long achievement_id;
		
		public Request()
		{
		}

		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField("achievement_id", this.achievement_id);
			return json;
		}
	}

	//--------------------------------------------------------------------------------
	// レスポンスデータ
	//--------------------------------------------------------------------------------
	public class Response : IResponse
	{
		public DataAchievement user_achievement;
		
		public Response() {}
		
		public void Reset() {
		}
		
		public void Decode(sysJson json)
		{
			// A null reply is ignored here, whereas the character and friend requests throw
			// sysJsonException.
			if(json == null) {return;}
			
			sysJson user_achievement = json.GetField("user_achievement");
			// The "user_achievement" field is parsed only when it exists and has at least one
			// entry; otherwise the field is left as it was.
			if(user_achievement != null && user_achievement.count > 0)
			{
				this.user_achievement.Parse(user_achievement);
			}
		}
	}

	//--------------------------------------------------------------------------------
	// 通信権限
	//--------------------------------------------------------------------------------
	public appNetElm_AchievementAchieve(Request req) : base(ConnectType.POST)
	{
		// Sets the default WWW error status to DefaultWWWErrorOk, as several sibling requests do;
		// the others keep the base value.
		this.m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorOk;
		this.SetParamDefault(req.ToJson());
	}

	//--------------------------------------------------------------------------------
	// Property
	//--------------------------------------------------------------------------------
	protected override string ApiName { get {return "/achievement/achieve";} }
	
	//--------------------------------------------------------------------------------
	// 通信成功時
	//--------------------------------------------------------------------------------
	public override bool OnParseResponse()
	{
		// The base check runs first; on failure no response is parsed or stored.
		if(base.OnParseResponse() == false) {return false;}
		
		// レスポンスデータの解釈
		Response res = ResponseParse<Response>(ResultSuccess);
		if(res == null) {this.ResultError = UNKNOWN_RESPONSE;return false;}
		
		this.m_Responses.Add(res);
		return true;
	}
}
