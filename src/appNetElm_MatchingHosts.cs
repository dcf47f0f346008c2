/// <summary>
/// Fetches a matching host with a POST carrying only default parameters, after setting the default
/// WWW error status. OnParseResponse parses the reply into a Response holding one DataHost and
/// appends it to m_Responses.
/// </summary>
public class appNetElm_MatchingHosts : appNetworkElement
{
	public appNetElm_MatchingHosts() :
		base(ConnectType.POST)
	{
		m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorOk;

		SetParamDefault();
	}

	protected override string ApiName
	{
		get { return "/matching/hosts"; }
	}

	public override bool OnParseResponse()
	{
		if (base.OnParseResponse() == false) return false;

		var res = ResponseParse<Response>(ResultSuccess);
		if (res == null) { ResultError = UNKNOWN_RESPONSE; return false; }
		m_Responses.Add(res);

		return true;
	}

	public class Response : IResponse
	{
		public DataHost host;

		public void Reset()
		{
		}

		public void Decode(sysJson json)
		{
			if (json == null) { throw new sysJsonException(GetType().ToString() + " Decode() >>  json is None"); }

			// GetField is used rather than GetFieldSafe, and its result goes straight to
			// host.Parse without a null check.
			var hostObject = json.GetField("host");
			host.Parse(hostObject);
		}
	}
}
