/*
 * Fetches the player's achievements with a GET to /achievement/list that sends only the default
 * parameters. Decode turns the "user_achievements" collection and the optional "mission_progress"
 * collection into arrays of DataAchievement and DataAchievementProgress. OnParseResponse stores
 * the decoded Response in m_Responses once the base class accepts the reply.
 */
using UnityEngine;
using System.Collections.Generic;

// 実績一覧
public class appNetElm_AchievementList : appNetworkElement
{
	//--------------------------------------------------------------------------------
	// レスポンスデータ
	//--------------------------------------------------------------------------------
	public class Response : IResponse
	{
		public DataAchievement[] user_achievements;
		public DataAchievementProgress[] mission_progress;	// ヴァージョンによっては存在しないかも知れません
		
		public Response() {}
		
		public void Reset() {
			// Only user_achievements is cleared; mission_progress keeps whatever it held.
			this.user_achievements = null;
		}
		
		public void Decode(sysJson json)
		{
			if(json == null) {return;}
			
			sysJson achievements = json.GetFieldSafe("user_achievements");
			if(achievements != null && achievements.count > 0)
			{
				// The array is sized from count and filled in the order the dict enumerates. A
				// missing or empty field leaves it null, so callers must check for null rather
				// than for length zero.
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
			
			// HasField covers replies that omit mission_progress; when the field is absent, the
			// array stays null.
			if(json.HasField("mission_progress"))
			{
				sysJson progress = json.GetFieldSafe("mission_progress");
				if(progress != null && progress.count > 0)
				{
					this.mission_progress = new DataAchievementProgress[progress.count];
					int ii = 0;
					foreach(KeyValuePair<string, sysJson> item in progress.dict)
					{
						DataAchievementProgress data = new DataAchievementProgress();
						data.Parse(item.Value);
						this.mission_progress[ii] = data;
						ii++;
					}
				}
			}
		}
	}

	//--------------------------------------------------------------------------------
	// 通信権限
	//--------------------------------------------------------------------------------
	public appNetElm_AchievementList() : base(ConnectType.GET)
	{
		this.m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorOk;
		this.SetParamDefault();
	}

	//--------------------------------------------------------------------------------
	// Property
	//--------------------------------------------------------------------------------
	protected override string ApiName { get {return "/achievement/list";} }
	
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
