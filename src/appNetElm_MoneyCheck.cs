/// <summary>
/// Checks a purchase by confirmation id and age bracket, then decodes the check state, a retry
/// interval, the updated user and a product id. The request body is built once, in the constructor.
/// OnParseResponse appends the parsed Response to m_Responses.
/// </summary>
public class appNetElm_MoneyCheck : appNetworkElement
{
	public class Request
	{
		public long confirmation_id;
		public appPlayerPrefs.MoneyLimitAge age;

		public Request()
		{
		}

		public sysJson ToJson()
		{
			var json = new sysJson();

			json.AddField("confirmation_id", confirmation_id);
			// age is sent as its integer enum value.
			json.AddField("age", (int)age);

			return json;
		}
	}

	public appNetElm_MoneyCheck(Request req) :
		base(ConnectType.POST)
	{
		SetParamDefault(req.ToJson());
	}

	protected override string ApiName
	{
		get { return "/money/check"; }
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
		public appNetElm_MoneyPurchase.Response.MoneyCheckState state;
		public int interval;
		public DataUser user;
		public long product_id;

		public void Reset()
		{
		}

		public void Decode(sysJson json)
		{
			if (json == null) { throw new sysJsonException(GetType().ToString() + " Decode() >>  json is None"); }

			// The state integer is cast into the MoneyCheckState enum declared on
			// appNetElm_MoneyPurchase.Response, so both calls share one set of state values.
			state = (appNetElm_MoneyPurchase.Response.MoneyCheckState)json.GetFieldIntSafe("state");
			interval = json.GetFieldIntSafe("interval");
			// user is parsed in place, and Reset leaves all four fields untouched.
			user.Parse(json.GetFieldSafe("user"));
			product_id = json.GetFieldLongSafe("product_id");
		}
	}
}
