/// <summary>
/// Starts an account migration with a POST carrying only default parameters and decodes the
/// returned token string. The default WWW error status is set before the parameters are built. The
/// parsed Response is appended to m_Responses after the base check passes.
/// </summary>
public class appNetElm_MigrationInitiate : appNetworkElement
{
	public appNetElm_MigrationInitiate() :
		base(ConnectType.POST)
	{
		m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorOk;
		SetParamDefault();
	}

	protected override string ApiName
	{
		get { return "/migration/initiate"; }
	}

	public override bool OnParseResponse()
	{
		if (base.OnParseResponse() == false) return false;

		var res = ResponseParse<Response>(ResultSuccess);
		// A null parse result sets UNKNOWN_RESPONSE and returns false.
		if (res == null) { ResultError = UNKNOWN_RESPONSE; return false; }
		m_Responses.Add(res);

		return true;
	}

	public class Response : IResponse
	{
		public string token;

		public void Reset()
		{
		}

		public void Decode(sysJson json)
		{
			if (json == null) { throw new sysJsonException(GetType().ToString() + " Decode() >>  json is None"); }

			token = json.GetFieldStringSafe("token");
		}
	}
}
