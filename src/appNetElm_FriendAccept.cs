/*
 * Accepts a pending friend request with a POST to /friend/accept. The reply holds both the
 * remaining received requests and the current friend list, and Decode turns each into a DataFriend
 * array. OnParseResponse stores the Response once the base class accepts the exchange.
 */
using UnityEngine;
using System.Collections.Generic;

// フレンド承認
public class appNetElm_FriendAccept : appNetworkElement
{
	//--------------------------------------------------------------------------------
	// リクエストデータ
	//--------------------------------------------------------------------------------
	public class Request
	{
		/// <summary>
		/// The server expects the friend relationship id here, not the other user's id.
		/// </summary>
		public long friend_id;	// フレンドIDであってユーザーIDではない
		
		public Request() {}

		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField("friend_id", this.friend_id);
			return json;
		}
	}

	//--------------------------------------------------------------------------------
	// レスポンスデータ
	//--------------------------------------------------------------------------------
	public class Response : IResponse
	{
		public DataFriend[] receiverd_friend_request_list;	// 申請を受け取っているフレンドリスト
		public DataFriend[] friend_list;					// フレンドリスト
		
		public Response() {}

		public void Reset() {
			// Both lists are cleared, so a field missing from a reply reads as null.
			this.receiverd_friend_request_list = null;
			this.friend_list = null;
		}

		public void Decode(sysJson json)
		{
			if(json == null) {throw new sysJsonException(GetType()+" Decode() >>  json is None");}
			
			// The JSON key is received_friend_request_list, while the field keeps the name
			// receiverd_friend_request_list.
			sysJson request = json.GetFieldSafe("received_friend_request_list");
			if(request != null && request.count > 0)
			{
				// Each list is allocated to its count and filled in enumeration order. Either list
				// stays null when its field is missing or empty.
				this.receiverd_friend_request_list = new DataFriend[request.count];
				int ii = 0;
				foreach(KeyValuePair<string, sysJson> item in request.dict)
				{
					DataFriend data = new DataFriend();
					data.Parse(item.Value);
					this.receiverd_friend_request_list[ii] = data;
					ii++;
				}
			}
			
			sysJson friends = json.GetFieldSafe("friend_list");
			if(friends != null && friends.count > 0)
			{
				this.friend_list = new DataFriend[friends.count];
				int ii = 0;
				foreach(KeyValuePair<string, sysJson> item in friends.dict)
				{
					DataFriend data = new DataFriend();
					data.Parse(item.Value);
					this.friend_list[ii] = data;
					ii++;
				}
			}
		}
	}

	//--------------------------------------------------------------------------------
	// 通信権限
	//--------------------------------------------------------------------------------
	public appNetElm_FriendAccept(Request req) : base(ConnectType.POST)
	{
		// This constructor sets no default WWW error status.
		this.SetParamDefault(req.ToJson());
	}

	//--------------------------------------------------------------------------------
	// Property
	//--------------------------------------------------------------------------------
	protected override string ApiName { get {return "/friend/accept";} }
	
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
