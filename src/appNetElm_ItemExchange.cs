/// <summary>
/// Exchanges an evolution item by id through the item exchange endpoint and decodes the updated
/// user data. The reply is parsed into a Response only after the base check passes, and it is then
/// appended to m_Responses.
/// </summary>
public class appNetElm_ItemExchange : appNetworkElement
{
	public class Request
	{
		public int evolution_item_id;

		public sysJson ToJson()
		{
			var json = new sysJson();

			// The int id is widened to long, so the long-valued form of AddField is used.
			json.AddField("evolution_item_id", (long)evolution_item_id);

			return json;
		}
	}

	public appNetElm_ItemExchange(Request req) :
		base(ConnectType.POST)
	{
		SetParamDefault(req.ToJson());
	}

	protected override string ApiName
	{
		get { return "/item/exchange"; }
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

		public void Reset()
		{
		}

		public void Decode(sysJson json)
		{
			if (json == null) { throw new sysJsonException(GetType().ToString() + " Decode() >>  json is None"); }

			// user is parsed in place, and Reset does not clear it.
			user.Parse(json.GetFieldSafe("user"));
		}
	}
}
