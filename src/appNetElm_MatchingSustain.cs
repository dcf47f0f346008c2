/// <summary>
/// Keeps a matching session alive with a POST carrying only default parameters. It sets
/// m_IsIgnoreError false and leaves reply handling to the base class.
/// </summary>
public class appNetElm_MatchingSustain : appNetworkElement
{
	public appNetElm_MatchingSustain() :
		base(ConnectType.POST)
	{
		m_IsIgnoreError = false;
		SetParamDefault();
	}

	protected override string ApiName
	{
		get { return "/matching/sustain"; }
	}
}
