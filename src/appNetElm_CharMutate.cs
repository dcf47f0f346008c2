/*
 * Requests a mutation combine with a POST to /char/mutate. It names the base character, the
 * resulting character id, a pattern id and optional material characters. Decode follows the other
 * character requests and returns the updated user and character list. OnParseResponse queues that
 * Response, or sets UNKNOWN_RESPONSE when parsing gives null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 異形合成
public class appNetElm_CharMutate : appNetworkElement
{
	//--------------------------------------------------------------------------------
	// リクエストデータ
	//--------------------------------------------------------------------------------
	public class Request
	{
		public long user_char_id;				// 異形合成の基準となるユーザーキャラID
		public int next_char_id;				// 合成による異形使役獣ID
		public int pattern_id;					// 合成する異形使役獣ID（0: [氷魔槌のトゥンドラ]専用、1:[植装のモトーラ]専用）
		public long[] material_user_char_ids;	// 【素材キャラ】の「ユーザーキャラID」

		public Request() {}
		
		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField("user_char_id", this.user_char_id);
			// next_char_id goes through the long overload of AddField; pattern_id stays an int.
			json.AddField("next_char_id", (long)this.next_char_id);
			json.AddField("pattern_id", this.pattern_id);
			// Materials are optional: a null or empty list leaves the key out rather than sending
			// [].
			if(this.material_user_char_ids != null && this.material_user_char_ids.Length > 0)
			{
				sysJson param = new sysJson(sysJson.Type.ARRAY);
				foreach( long id in this.material_user_char_ids ) {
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

		public void Reset()
		{
			this.user_chars = null;
		}

		public void Decode(sysJson json)
		{
			if(json == null) {throw new sysJsonException(GetType()+" Decode() >>  json is None");}

			// user is parsed even if the field is missing. The character array is built only when
			// user_chars has entries; otherwise it stays null.
			this.user.Parse(json.GetFieldSafe("user"));
			sysJson user_chars = json.GetFieldSafe("user_chars");
			if(user_chars!= null && user_chars.count > 0)
			{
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
	public appNetElm_CharMutate(Request req) : base(ConnectType.POST)
	{
		// This constructor keeps the base value for the default WWW error status.
		this.SetParamDefault(req.ToJson());
	}

	//--------------------------------------------------------------------------------
	// Property
	//--------------------------------------------------------------------------------
	protected override string ApiName { get {return "/char/mutate";} }
	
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
