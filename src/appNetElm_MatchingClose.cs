/// <summary>
/// Closes a matching session with a POST carrying only default parameters. m_IsIgnoreError is set
/// false before the defaults are built. The reply only needs to pass the base check, and nothing is
/// parsed or stored.
/// </summary>
public class appNetElm_MatchingClose : appNetworkElement
{
	public appNetElm_MatchingClose() :
		base(ConnectType.POST)
	{
		m_IsIgnoreError = false;
		SetParamDefault();
	}

	protected override string ApiName
	{
		get { return "/matching/close"; }
	}

	public override bool OnParseResponse()
	{
		if (base.OnParseResponse() == false) return false;

		return true;
	}
}
