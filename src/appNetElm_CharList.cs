/*
 * Fetches the player's owned characters with a GET to /char/list and decodes "user_chars" into an
 * array of DataChara. OnParseResponse adds the decoded Response to m_Responses once the base class
 * accepts the reply.
 */
using UnityEngine;
using System.Collections.Generic;

// キャラクター一覧取得
public class appNetElm_CharList : appNetworkElement
{
	//--------------------------------------------------------------------------------
	// レスポンスデータ
	//--------------------------------------------------------------------------------
	public class Response : IResponse
	{
		public DataChara[] user_chars;
		
		public Response() {}

		public void Reset() {
			// A null user_chars, not an empty array, is how Decode reports no characters, because
			// the array is only created when count is above zero.
			this.user_chars = null;
		}

		public void Decode(sysJson json)
		{
			// A null reply throws sysJsonException.
			if(json == null) {throw new sysJsonException(GetType()+" Decode() >>  json is None");}
			
			sysJson user_chars = json.GetFieldSafe("user_chars");
			if(user_chars != null && user_chars.count > 0)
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
	public appNetElm_CharList() : base(ConnectType.GET)
	{
		// The GET carries only the default parameters.
		this.SetParamDefault();
	}

	//--------------------------------------------------------------------------------
	// Property
	//--------------------------------------------------------------------------------
	protected override string ApiName { get {return "/char/list";} }
	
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
