/*
 * Sells characters with a POST to /char/sell carrying an array of user character ids. The reply's
 * updated user and remaining character list are decoded into Response. OnParseResponse queues that
 * Response once the base class accepts the exchange.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// キャラクター売却
public class appNetElm_CharSell : appNetworkElement
{
	//--------------------------------------------------------------------------------
	// リクエストデータ
	//--------------------------------------------------------------------------------
	public class Request
	{
		public long[] user_char_ids;					// ユーザーキャラIDの配列
		
		public Request() {}
		
		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			
			// user_char_ids must be set before ToJson: a foreach over a null array throws
			// NullReferenceException, while an empty array sends [].
			sysJson user_char_ids = new sysJson(sysJson.Type.ARRAY);
			foreach(long id in this.user_char_ids)
			{
				user_char_ids.Add(id);
			}
			json.AddField("user_char_ids", user_char_ids);
			
			return json;
		}
	}

	//--------------------------------------------------------------------------------
	// レスポンスデータ
	//--------------------------------------------------------------------------------
	public class Response : IResponse
	{
		public DataUser user;
		public DataChara[] user_chars;
		
		public Response() {}

		public void Reset() {
			this.user_chars = null;
		}

		public void Decode(sysJson json)
		{
			if(json == null) {throw new sysJsonException(GetType()+" Decode() >>  json is None");}
			
			// user is parsed before the list. A missing or empty user_chars leaves that array
			// null.
			this.user.Parse(json.GetFieldSafe("user"));

			sysJson user_chars = json.GetFieldSafe("user_chars");
			if(user_chars != null && user_chars.count > 0)
			{
				// One DataChara per entry, in an array allocated to count.
				this.user_chars = new DataChara[user_chars.count];
				int ii = 0;
				foreach(KeyValuePair<string, sysJson> item in user_chars.dict)
				{
					DataChara data = new DataChara();
					data.Parse(item.Value);
					this.user_chars[ii] = data;
					ii++;
				}
			}
		}
	}

	//--------------------------------------------------------------------------------
	// 通信権限
	//--------------------------------------------------------------------------------
	public appNetElm_CharSell(Request req) : base(ConnectType.POST)
	{
		this.m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorOk;
		this.SetParamDefault(req.ToJson());
	}

	//--------------------------------------------------------------------------------
	// Property
	//--------------------------------------------------------------------------------
	protected override string ApiName { get {return "/char/sell";} }
	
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
