/*
 * Requests the legend collection list with a POST to /char_collection/list that carries only the
 * default parameters. Decode turns each entry of "user_char_collections" into a
 * DataCharaCollection. OnParseResponse stores the Response once the base class accepts the reply.
 */
using UnityEngine;
using System.Collections.Generic;

// 伝説コレクション一覧
public class appNetElm_CharCollectionList : appNetworkElement
{
	//--------------------------------------------------------------------------------
	// レスポンスデータ
	//--------------------------------------------------------------------------------
	public class Response : IResponse
	{
		public DataCharaCollection[]	user_char_collections;

		public Response () {}

		public void Reset () {
			this.user_char_collections = null;
		}

		public void Decode (sysJson json) {
			// A null reply throws sysJsonException. base.GetType() still reports the runtime type,
			// the nested Response class, in the message.
			if (json == null) { throw new sysJsonException (base.GetType ().ToString () + " Decode() >>  json is None"); }
			sysJson user_char_collections = json.GetFieldSafe ("user_char_collections");
			if (user_char_collections != null && user_char_collections.count > 0) {
				// The array length equals count; an empty or missing field leaves
				// user_char_collections null.
				this.user_char_collections = new DataCharaCollection[ user_char_collections.count ];
				int ii = 0;
				foreach (KeyValuePair<string, sysJson> item in user_char_collections.dict) {
					DataCharaCollection data = new DataCharaCollection ();
					data.Parse (item.Value);
					this.user_char_collections[ii] = data;
					ii++;
				}
			}
		}
	}

	//--------------------------------------------------------------------------------
	// 通信権限
	//--------------------------------------------------------------------------------
	public appNetElm_CharCollectionList() : base(ConnectType.POST)
	{
		// Unlike most requests here, this one sets no default WWW error status.
		this.SetParamDefault();
	}

	//--------------------------------------------------------------------------------
	// Property
	//--------------------------------------------------------------------------------
	protected override string ApiName { get {return "/char_collection/list";} }
	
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
