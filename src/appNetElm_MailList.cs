/// <summary>
/// Fetches one page of the user's mail from a given offset and decodes user_mails into DataMail
/// entries. One constructor takes a Request. The other builds a Request with offset 0, so the
/// parameterless form starts from the beginning. The parsed Response is appended to m_Responses.
/// </summary>
public class appNetElm_MailList : appNetworkElement
{
	public class Request
	{
		public int offset;

		public sysJson ToJson()
		{
			var json = new sysJson();

			json.AddField("offset", offset);

			return json;
		}
	}

	public appNetElm_MailList(Request req) :
		base(ConnectType.POST)
	{
		// req must be non-null. Its offset is copied into the JSON now.
		SetParamDefault(req.ToJson());
	}

	public appNetElm_MailList() :
		base(ConnectType.POST)
	{
		var req = new appNetElm_MailList.Request();
		req.offset = 0;
		SetParamDefault(req.ToJson());
	}

	protected override string ApiName
	{
		get { return "/mail/list"; }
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
		public DataMail[] user_mails;

		public void Reset()
		{
			user_mails = null;
		}

		public void Decode(sysJson json)
		{
			if (json == null) { throw new sysJsonException(GetType().ToString() + " Decode() >>  json is None"); }

			// メール一覧
			{
				var userMailObject = json.GetFieldSafe("user_mails");
				// A missing or zero-count object leaves user_mails unset, null after Reset.
				// Otherwise mails fill the array in dict iteration order.
				if (userMailObject != null && userMailObject.count > 0)
				{
					user_mails = new DataMail[userMailObject.count];

					int i = 0;
					foreach (var userMail in userMailObject.dict)
					{
						var data = new DataMail();
						data.Parse(userMail.Value);
						user_mails[i] = data;
						++i;
					}
				}
			}
		}
	}
}
