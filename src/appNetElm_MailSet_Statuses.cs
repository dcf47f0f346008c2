/// <summary>
/// Applies one status to a batch of mails by id and decodes the updated user and mail list.
/// Request.ToJson packs the ids into an array and adds the status as an integer. The constructor
/// sets the default WWW error status before building parameters. A successful parse appends the
/// Response to m_Responses.
/// </summary>
public class appNetElm_MailSet_Statuses : appNetworkElement
{
	public class Request
	{
		/// <summary>
		/// This array must be non-null because ToJson iterates it. Every listed id receives the
		/// same status.
		/// </summary>
		public long[] user_mail_ids;
		public DataMail.Status status;

		public sysJson ToJson()
		{
			var json = new sysJson();

			var json_ids = new sysJson(sysJson.Type.ARRAY);
			foreach(var user_mail_id in user_mail_ids)
			{
				json_ids.Add(user_mail_id);
			}
			json.AddField("user_mail_ids", json_ids);
			// The enum goes out as its integer value.
			json.AddField("status", (int)status);

			return json;
		}
	}

	public appNetElm_MailSet_Statuses(Request req) :
		base(ConnectType.POST)
	{
		m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorOk;
		SetParamDefault(req.ToJson());
	}

	protected override string ApiName
	{
		get { return "/mail/set_statuses"; }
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
		public DataUser user;
		public DataMail[] user_mails;

		public void Reset()
		{
		}

		public void Decode(sysJson json)
		{
			if (json == null) { throw new sysJsonException(GetType().ToString() + " Decode() >>  json is None"); }

			// user is parsed in place. Reset clears neither user nor user_mails.
			user.Parse(json.GetFieldSafe("user"));

			// メール一覧
			{
				var DataMailObject = json.GetFieldSafe("user_mails");
				// A missing or empty list leaves user_mails as it was. Otherwise one DataMail is
				// parsed per dict entry.
				if (DataMailObject != null && DataMailObject.count > 0)
				{
					user_mails = new DataMail[DataMailObject.count];

					int i = 0;
					foreach (var user_mail in DataMailObject.dict)
					{
						var data = new DataMail();
						data.Parse(user_mail.Value);
						user_mails[i] = data;
						++i;
					}
				}
			}
		}
	}
}
