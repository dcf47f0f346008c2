/*
 * Sends an ad hoc bonus to friends with a POST to /friend/adhoc_bonus that lists their user ids.
 * The reply reports how much money was added, which users responded and how many were sent to.
 * Decode copies those values into Response, and OnParseResponse queues it after the base check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// フレンドに送ったアドホック送信
public class appNetElm_FriendAdhocBonus : appNetworkElement
{
	//--------------------------------------------------------------------------------
	// リクエストデータ
	//--------------------------------------------------------------------------------
	public class Request
	{
		public long[] user_ids;			// フレンドのユーザーID
		
		public Request() {}

		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			sysJson user_ids = new sysJson(sysJson.Type.ARRAY);
			// user_ids must not be null, because a foreach over a null array throws; an empty
			// array sends [].
			foreach(long id in this.user_ids) {
				user_ids.Add(id);
			}
			json.AddField("user_ids", user_ids);
			return json;
		}
	}

	//--------------------------------------------------------------------------------
	// レスポンスデータ
	//--------------------------------------------------------------------------------
	public class Response : IResponse
	{
		public int add_money_count;		// 増えたお金の数
		public int[] accept_user_ids;	// アドホックに応えてくれたユーザーID
		public int total_adhoc_count;	// アドホックを送った人の数

		public Response() {}
		
		public void Reset() {
			// Reset zeroes both counts and sets the id list to null.
			this.add_money_count = 0;
			this.accept_user_ids = null;
			this.total_adhoc_count = 0;
		}

		public void Decode(sysJson json)
		{
			if(json == null) {throw new sysJsonException(GetType()+" Decode() >>  json is None");}

			this.add_money_count = json.GetFieldIntSafe("add_money_count");
			sysJson user_ids = json.GetFieldSafe("accept_user_ids");
			if(user_ids != null && user_ids.count > 0)
			{
				this.accept_user_ids = new int[user_ids.count];
				int ii = 0;
				foreach(KeyValuePair<string, sysJson> item in user_ids.dict)
				{	// このまま入る
					// Each entry's integer value goes straight into the array, with no per-item
					// object. An empty list leaves accept_user_ids null.
					this.accept_user_ids[ii] = item.Value.i;
					ii++;
				}
			}
			
			this.total_adhoc_count = json.GetFieldIntSafe("total_adhoc_count");
		}
	}

	//--------------------------------------------------------------------------------
	// 通信権限
	//--------------------------------------------------------------------------------
	public appNetElm_FriendAdhocBonus(Request req) : base(ConnectType.POST)
	{
		this.SetParamDefault(req.ToJson());
	}

	//--------------------------------------------------------------------------------
	// Property
	//--------------------------------------------------------------------------------
	protected override string ApiName { get {return "/friend/adhoc_bonus";} }
	
	//--------------------------------------------------------------------------------
	// 通信成功時
	//--------------------------------------------------------------------------------
	public override bool OnParseResponse()
	{
		if(base.OnParseResponse() == false) {return false;}
		
		// レスポンスデータの解釈
		Response res = ResponseParse<Response>(ResultSuccess);
		if(res == null) {this.ResultError = UNKNOWN_RESPONSE; return false;}
		
		this.m_Responses.Add(res);
		return true;
	}
}
