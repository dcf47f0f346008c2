/*
 * Exchanges material characters for a legend character with a POST to /char/exchange. Request
 * carries the exchange id and the materials, and Decode reads back the updated user and character
 * list. OnParseResponse stores the Response once the base class accepts the reply, or sets
 * UNKNOWN_RESPONSE if nothing is parsed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 伝説合成（Exchange）
public class appNetElm_CharExchange : appNetworkElement
{
	//--------------------------------------------------------------------------------
	// リクエストデータ
	//--------------------------------------------------------------------------------
	public class Request
	{
		public int char_exchange_id;				// 伝説交換ID
		public long[] material_user_char_ids;		// 素材としてのキャラID(連続でパラメータを渡していく)
		
		public Request() {}

		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField("char_exchange_id", this.char_exchange_id);
			// When the material list is null or empty, the key is left out entirely instead of
			// being sent as an empty array, so the server sees only char_exchange_id.
			if(this.material_user_char_ids != null && this.material_user_char_ids.Length > 0)
			{
				sysJson param = new sysJson(sysJson.Type.ARRAY);
				foreach(long id in this.material_user_char_ids) {
					param.Add(id);
				}
				json.AddField("material_user_char_ids", param);
			}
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
			
			this.user.Parse(json.GetFieldSafe("user"));
			sysJson user_chars = json.GetFieldSafe("user_chars");
			if(user_chars != null && user_chars.count > 0)
			{
				// Characters are copied in enumeration order into an array of exactly count slots;
				// with no entries, user_chars stays null.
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
	public appNetElm_CharExchange(Request req) : base (ConnectType.POST)
	{
		// This constructor sets no default WWW error status.
		this.SetParamDefault(req.ToJson());
	}

	//--------------------------------------------------------------------------------
	// Property
	//--------------------------------------------------------------------------------
	protected override string ApiName { get {return "/char/exchange";} }
	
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
