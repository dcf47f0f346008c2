/*
 * Queries /version with a GET that carries the bundle version, and decodes a status code and a
 * redirect host. The constructor turns off the send notification and sets the maintenance count
 * handling to Pass before setting its parameters. OnParseResponse queues the Response after the
 * base check.
 */
using UnityEngine;

// テスト用
public class appNetElm_Test : appNetworkElement
{
	//--------------------------------------------------------------------------------
	// リクエストデータ
	//--------------------------------------------------------------------------------
	public class Request
	{
		public string api_version;
		
		public Request() {}
		
		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			// The version sent comes from sysUtilPlugin.GetBundleVersion, called with a literal
			// argument.
			json.AddField("api_version", sysUtilPlugin.GetBundleVersion("1.4.2"));
			return json;
		}
	}

	//--------------------------------------------------------------------------------
	// レスポンスデータ
	//--------------------------------------------------------------------------------
	public class Response : IResponse
	{
		public enum StatusCode{
			/// <summary>
			/// The numeric values follow declaration order: 0 Normal, 1 Update, 2 Submit.
			/// </summary>
			Normal = 0,
			Update,
			Submit,
		}
		
		public StatusCode		status;
		public string			redirect_host;
		
		public Response() {}
		
		public void Reset()
		{
			this.status = StatusCode.Normal;
			// Reset leaves an empty host rather than null.
			this.redirect_host = string.Empty;
		}
		
		public void Decode(sysJson json)
		{
			if(json == null) {throw new sysJsonException(GetType()+" Decode() >>  json is None");}
			
			// The integer is cast without a range check, so a status such as 5 is kept as an
			// unnamed StatusCode value.
			this.status = (StatusCode)json.GetFieldIntSafe("status");
			this.redirect_host = json.GetFieldStringSafe("redirect_host");
		}
	}

	//--------------------------------------------------------------------------------
	// 通信権限
	//--------------------------------------------------------------------------------
	public appNetElm_Test() : base(ConnectType.GET)
	{
		// 送信時のNotify表示無し
		this.m_ApplyNotify = false;
		
		// メンテナンス情報自体が取れないのでリトライしない
		this.SetMaintenanceCountProc(MaintenanceCountProc.Pass);
		
		// SetParamDefault runs after the notify and maintenance settings.
		Request req = new Request();
		this.SetParamDefault(req.ToJson());
	}

	//--------------------------------------------------------------------------------
	// Property
	//--------------------------------------------------------------------------------
	protected override string ApiName { get {return "/version";} }
	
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
