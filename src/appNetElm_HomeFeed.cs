/// <summary>
/// Requests the home feed with a POST carrying only default parameters and decodes cheer_feed_list
/// into DataCheerFeed entries. The constructor sets no extra flags before SetParamDefault, so the
/// base defaults stay in place. OnParseResponse appends the parsed Response to m_Responses once the
/// base check passes.
/// </summary>
public class appNetElm_HomeFeed : appNetworkElement
{
	public appNetElm_HomeFeed() : base(ConnectType.POST)
	{
		SetParamDefault();
	}

	protected override string ApiName
	{
		get { return "/home/feed"; }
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
		public DataCheerFeed[] cheer_feed_list;

		public void Reset()
		{
			cheer_feed_list = null;
		}

		public void Decode(sysJson json)
		{
			if (json == null) { throw new sysJsonException(GetType().ToString() + " Decode() >>  json is None"); }

			{
				var cheerFeedListObject = json.GetFieldSafe("cheer_feed_list");
				// A missing or empty list leaves cheer_feed_list unset, null after Reset.
				// Otherwise each entry is parsed in dict iteration order.
				if (cheerFeedListObject != null && cheerFeedListObject.count > 0)
				{
					cheer_feed_list = new DataCheerFeed[cheerFeedListObject.count];

					int i = 0;
					foreach (var obj in cheerFeedListObject.dict)
					{
						var data = new DataCheerFeed();
						data.Parse(obj.Value);
						cheer_feed_list[i] = data;
						++i;
					}
				}
			}
		}
	}
}
