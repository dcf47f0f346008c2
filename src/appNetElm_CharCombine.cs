/*
 * Performs a character combine: a POST to /char/combine naming the base character, the material
 * characters and any buildup items. The reply carries the updated user, the resulting characters
 * and a great-success flag. Decode reads these into Response, and OnParseResponse queues it once
 * the base class accepts the exchange.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 合成
public class appNetElm_CharCombine : appNetworkElement
{
	//--------------------------------------------------------------------------------
	// リクエストデータ
	//--------------------------------------------------------------------------------
	public class Request
	{
		public long user_char_id;					// [生命の39]アレウスの「ユーザーキャラID」
		public long[] material_user_char_ids;		// 【素材キャラ】の「ユーザーキャラID」
		public DataSendBuildupItem[] buildup_items;	// アイテム合成

		public Request() {}
		
		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField("user_char_id", this.user_char_id);
			
			// Both arrays are always sent, even when empty. With no materials the request still
			// carries "material_user_char_ids": [] and "buildup_items": [], unlike CharExchange
			// and CharMutate, which leave the key out.
			sysJson chars = new sysJson(sysJson.Type.ARRAY);
			if(this.material_user_char_ids != null && this.material_user_char_ids.Length > 0)
			{
				foreach(long id in this.material_user_char_ids) {
					chars.Add(id);
				}
			}
			json.AddField("material_user_char_ids", chars);
			
			sysJson build = new sysJson(sysJson.Type.ARRAY);
			if(this.buildup_items != null && this.buildup_items.Length > 0)
			{
				foreach(DataSendBuildupItem item in this.buildup_items)
				{
					// Each item serialises itself through Encode, so its JSON shape is defined by
					// DataSendBuildupItem.
					build.Add(item.Encode());
				}
			}
			json.AddField("buildup_items", build);
			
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
		public int great_success;	// 大成功 */

		/// <summary>
		/// True only when the server sends exactly 1; any other value, such as 0 or 2, reads as
		/// false.
		/// </summary>
		public bool isGreatSuccess{ get{ return this.great_success == 1; }}

		public Response () {}

		public void Reset () {
			this.user_chars = null;
		}

		public void Decode (sysJson json) {
			if (json == null) { throw new sysJsonException (base.GetType ().ToString () + " Decode() >>  json is None"); }
			// user is parsed before the character list. The list stays null when user_chars is
			// missing or empty.
			this.user.Parse (json.GetFieldSafe ("user"));
			sysJson user_chars = json.GetFieldSafe ("user_chars");
			if (user_chars != null && user_chars.count > 0) {
				this.user_chars = new DataChara[ user_chars.count ];
				int ii = 0;
				foreach (KeyValuePair<string, sysJson> item in user_chars.dict) {
					DataChara data = new DataChara ();
					data.Parse (item.Value);
					this.user_chars[ii] = data;
					ii++;
				}
			}
			this.great_success = json.GetFieldIntSafe ("great_success");
		}
	}

	//--------------------------------------------------------------------------------
	// 通信権限
	//--------------------------------------------------------------------------------
	public appNetElm_CharCombine(Request req) : base(ConnectType.POST)
	{
		this.m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorOk;
		this.SetParamDefault(req.ToJson());
	}

	//--------------------------------------------------------------------------------
	// Property
	//--------------------------------------------------------------------------------
	protected override string ApiName { get {return "/char/combine";} }
	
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
