/*
 * Evolves a character with a POST to /char/evolve, giving the user character, the target character
 * master id and a pattern id. The reply's user and character list are decoded into Response.
 * OnParseResponse queues that Response after the base check, and sets UNKNOWN_RESPONSE if the
 * decode result is null.
 */
using UnityEngine;
using System.Collections.Generic;

// 成長合成
public class appNetElm_CharEvolve : appNetworkElement
{
	//--------------------------------------------------------------------------------
	// リクエストデータ
	//--------------------------------------------------------------------------------
	public class Request
	{
		public long user_char_id;	// [四凶槌のゴーマ]の「ユーザーキャラID」	# キャラ姿変化後のユーザー所持キャラID
		public int next_char_id;	// [四凶槌のゴーマ]の「キャラマスタID」
		public int pattern_id;		// 0固定

		public Request() {}
		
		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField("user_char_id", this.user_char_id);
			// next_char_id is widened to long before AddField, while pattern_id is passed as an
			// int.
			json.AddField("next_char_id", (long)this.next_char_id);
			json.AddField("pattern_id", this.pattern_id);
			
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
		
		public Response () {}

		public void Reset () {
			// Only the character array is reset; user is untouched.
			this.user_chars = null;
		}

		public void Decode (sysJson json) {
			// A null reply throws rather than leaving an empty Response.
			if (json == null) { throw new sysJsonException (base.GetType ().ToString () + " Decode() >>  json is None"); }
			this.user.Parse (json.GetFieldSafe ("user"));
			sysJson user_chars = json.GetFieldSafe ("user_chars");
			if (user_chars != null && user_chars.count > 0) {
				// The array is allocated to the field's count and filled by position. With no
				// characters, it stays null.
				this.user_chars = new DataChara[ user_chars.count ];
				int ii = 0;
				foreach (KeyValuePair<string, sysJson> item in user_chars.dict) {
					DataChara data = new DataChara ();
					data.Parse (item.Value);
					this.user_chars[ii] = data;
					ii++;
				}
			}
		}
	}

	//--------------------------------------------------------------------------------
	// 通信権限
	//--------------------------------------------------------------------------------
	public appNetElm_CharEvolve(Request req) : base(ConnectType.POST)
	{
		this.m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorOk;
		this.SetParamDefault(req.ToJson());
	}

	//--------------------------------------------------------------------------------
	// Property
	//--------------------------------------------------------------------------------
	protected override string ApiName { get {return "/char/evolve";} }
	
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
