/// <summary>
/// Joins through an invitation by sending a friend code and a device check result, then decodes the
/// inviting user's summary. The body is built once, in the constructor. The parsed Response is
/// appended to m_Responses.
/// </summary>
public class appNetElm_InvitationJoin : appNetworkElement
{
	public class Request
	{
		public long friend_code;
		public bool jb;

		public Request()
		{
		}

		public sysJson ToJson()
		{
			var json = new sysJson();

			json.AddField("friend_code", friend_code);
			// The jb value is taken from sysUtilPlugin.IsJailBreak at the moment ToJson runs.
			json.AddField("jb", sysUtilPlugin.IsJailBreak());
		
			return json;
		}
	}

	public appNetElm_InvitationJoin(Request req) :
		base(ConnectType.POST)
	{
		SetParamDefault(req.ToJson());
	}

	protected override string ApiName
	{
		get { return "/invitation/join"; }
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
		public DataUserSummary invite_user;

		public void Reset()
		{
		}

		public void Decode(sysJson json)
		{
			if (json == null) { throw new sysJsonException(GetType().ToString() + " Decode() >>  json is None"); }

			// Parse is called on invite_user in place with the Safe lookup's result, and Reset
			// leaves invite_user untouched.
			invite_user.Parse(json.GetFieldSafe("invite_user"));
		}
	}
}
