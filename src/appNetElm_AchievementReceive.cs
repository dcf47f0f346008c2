/*
 * Claims an achievement reward by posting a user_achievement_id to /achievement/receive. The reply
 * is decoded into the updated achievement records and the user's state. OnParseResponse queues
 * that Response once the base class accepts the exchange. If the parse returns null, it sets
 * UNKNOWN_RESPONSE instead.
 */
using UnityEngine;
using System.Collections.Generic;

// 達成報酬受け取り
/* リクエスト
 "user_achievement_id" : 4
 
 レスポンス
{"status":0,"user_achievements":[{"user_id":1012,"achievement_id":1,"created_at":1417828109,"achieved_at":1417828109,"received_at":1417828115}],"user":{"id":1012,"level":10,"character_id":12,"money":9941,"total_money":141200,"buy_money":130170,"current_exp":298,"stamina":98,"full_stamina_time":1417828241000,"free_stone":0,"buy_stone":0,"achievement_point":0,"total_achievement_point":20,"created_at":1406710520,"updated_at":1417828109}}
 */
public class appNetElm_AchievementReceive : appNetworkElement
{
	//--------------------------------------------------------------------------------
	// リクエストデータ
	//--------------------------------------------------------------------------------
	public class Request
	{
		/// <summary>
		/// This is the per-user achievement record id, distinct from the achievement_id that
		/// appNetElm_AchievementAchieve sends.
		/// </summary>
		public long user_achievement_id;
		
		public Request() {
		}
		
		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField("user_achievement_id", this.user_achievement_id);
			return json;
		}
	}

	//--------------------------------------------------------------------------------
	// レスポンスデータ
	//--------------------------------------------------------------------------------
	public class Response : IResponse
	{
		public DataAchievement[] user_achievements;
		public DataUser user;
		
		public Response() {}
		
		public void Reset() {
			// Reset clears only the array; user is left as it was.
			this.user_achievements = null;
		}
		
		public void Decode(sysJson json)
		{
			// A null reply returns quietly instead of throwing.
			if(json == null) {return;}
			
			sysJson achievements = json.GetFieldSafe("user_achievements");
			if(achievements != null && achievements.count > 0)
			{
				// Each entry under user_achievements becomes one DataAchievement, in enumeration
				// order. With no entries, the array stays null.
				this.user_achievements = new DataAchievement[achievements.count];
				int ii = 0;
				foreach(KeyValuePair<string, sysJson> item in achievements.dict)
				{
					DataAchievement data = new DataAchievement();
					data.Parse(item.Value);
					this.user_achievements[ii] = data;
					ii++;
				}
			}
			
			// user is parsed unconditionally, even when the field is absent; whatever GetFieldSafe
			// returns in that case goes straight to Parse.
			this.user.Parse(json.GetFieldSafe("user"));
		}
	}

	//--------------------------------------------------------------------------------
	// 通信権限
	//--------------------------------------------------------------------------------
	public appNetElm_AchievementReceive(Request req) : base(ConnectType.POST)
	{
		this.m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorOk;
		this.SetParamDefault(req.ToJson());
	}

	//--------------------------------------------------------------------------------
	// Property
	//--------------------------------------------------------------------------------
	protected override string ApiName { get {return "/achievement/receive";} }
	
	//--------------------------------------------------------------------------------
	// 通信成功時
	//--------------------------------------------------------------------------------
	public override bool OnParseResponse()
	{
		if(base.OnParseResponse() == false) {return false;}
		
		// レスポンスデータの解釈
		Response res = ResponseParse<Response>(ResultSuccess);
		if(res == null) {this.ResultError = UNKNOWN_RESPONSE;return false;}
		
		this.m_Responses.Add(res);
		return true;
	}
}
