/// <summary>
/// Asks the invitation endpoint to generate an invitation for a chosen send channel, then decodes
/// the returned URL and message text. The channel enum is sent as its integer value, and the reply
/// is parsed into a Response that is appended to m_Responses.
/// </summary>
public class appNetElm_InvitationGenerate : appNetworkElement
{
	public class Request
	{
		public enum SenderType
		{
			LINE = 1, // LINE
			eMail = 2, // メールアドレス
		}

		public SenderType send_type;

		public sysJson ToJson()
		{
			var json = new sysJson();

			// The cast sends the number rather than the name, so eMail goes out as 2.
			json.AddField("send_type", (int)send_type);

			return json;
		}
	}

	public appNetElm_InvitationGenerate(Request req) :
		base(ConnectType.POST)
	{
		SetParamDefault(req.ToJson());
	}

	protected override string ApiName
	{
		get { return "/invitation/generate"; }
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
		public string invitation_url;
		public string invitation_message;

		public void Reset()
		{
		}

		public void Decode(sysJson json)
		{
			if (json == null) { throw new sysJsonException(GetType().ToString() + " Decode() >>  json is None"); }

			invitation_url = json.GetFieldStringSafe("invitation_url");
			invitation_message = json.GetFieldStringSafe("invitation_message");
			// Each literal backslash-n pair in the message becomes a single space, so a\nb with a
			// real backslash is stored as a b. A null or empty message skips the replacement.
			if(!string.IsNullOrEmpty(invitation_message))
			{
				invitation_message = invitation_message.Replace("\\n", " ");
			}
		}
	}
}
