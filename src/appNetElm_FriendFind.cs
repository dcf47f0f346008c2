/// <summary>
/// Looks up a user by friend code through the find endpoint and decodes the result into one user
/// summary. The code is the only request field. A successful parse appends the Response to
/// m_Responses.
/// </summary>
public class appNetElm_FriendFind : appNetworkElement
{
	public class Request
	{
		public long friend_code;

		public sysJson ToJson()
		{
			var json = new sysJson();

			json.AddField("friend_code", friend_code);

			return json;
		}
	}

	public appNetElm_FriendFind(Request req) :
		base(ConnectType.POST)
	{
		SetParamDefault(req.ToJson());
	}

	protected override string ApiName
	{
		get { return "/friend/find"; }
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
		public DataUserSummary friend_user;

		public void Reset()
		{
		}

		public void Decode(sysJson json)
		{
			if (json == null) { throw new sysJsonException(GetType().ToString() + " Decode() >>  json is None"); }

			// GetField is used here rather than a Safe getter, and Parse is called on friend_user
			// in place. Reset leaves friend_user untouched.
			friend_user.Parse(json.GetField("friend_user"));
		}
	}
}
