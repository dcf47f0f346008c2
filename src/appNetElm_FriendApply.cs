/*
 * Sends a friend application for target_user_id with a POST to /friend/apply; no response body is
 * decoded.
 */
using UnityEngine;

// フレンド申請
public class appNetElm_FriendApply : appNetworkElement
{
	//--------------------------------------------------------------------------------
	// リクエストデータ
	//--------------------------------------------------------------------------------
	public class Request
	{
		public long target_user_id;
		
		public Request() {}
		
		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField("target_user_id", this.target_user_id);
			
			return json;
		}
	}

	//--------------------------------------------------------------------------------
	// 通信権限
	//--------------------------------------------------------------------------------
	public appNetElm_FriendApply(Request req) : base (ConnectType.POST)
	{
		this.SetParamDefault(req.ToJson());
	}

	//--------------------------------------------------------------------------------
	// Property
	//--------------------------------------------------------------------------------
	protected override string ApiName { get {return "/friend/apply";} }
	
	//--------------------------------------------------------------------------------
	// 通信成功時
	//--------------------------------------------------------------------------------
	public override bool OnParseResponse()
	{
		// Success depends only on the base check. Nothing is added to m_Responses, so callers
		// cannot read a Response from this request.
		if(base.OnParseResponse() == false) {return false;}
		
		return true;
	}
}
