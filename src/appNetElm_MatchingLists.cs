/// <summary>
/// Lists matching hosts for a given position and passcode, and decodes them into DataMachingObject
/// entries. The constructor sets the default WWW error status and time adjustment before building
/// parameters from the request. OnParseResponse runs the base check, parses the reply and appends
/// it to m_Responses.
/// </summary>
public class appNetElm_MatchingLists : appNetworkElement
{
	public class Request
	{
		public float latitude;
		public float longitude;
		public string passcode;

		public Request()
		{
		}

		public sysJson ToJson()
		{
			var json = new sysJson();

			// Latitude and longitude are sent as float values, next to the passcode string.
			json.AddField("latitude", latitude);
			json.AddField("longitude", longitude);
			json.AddField("passcode", passcode);

			return json;
		}
	}

	public appNetElm_MatchingLists(Request req) :
		base(ConnectType.POST)
	{
		m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorOk;
		m_IsAdjustTime = true;
		SetParamDefault(req.ToJson());
	}

	protected override string ApiName
	{
		get { return "/matching/list"; }
	}

	public override bool OnParseResponse()
	{
		// If the base check fails, this returns before any parse, so m_Responses is unchanged.
		if (base.OnParseResponse() == false)
		{
			return false;
		}

		var res = ResponseParse<Response>(ResultSuccess);
		if (res == null) { ResultError = UNKNOWN_RESPONSE; return false; }
		m_Responses.Add(res);

		return true;
	}

	public class Response : IResponse
	{
		public DataMachingObject[] matching_hosts;

		public void Reset()
		{
		}

		public void Decode(sysJson json)
		{
			if (json == null) { throw new sysJsonException(GetType().ToString() + " Decode() >>  json is None"); }

			var hostsObject = json.GetField("matching_hosts");
			// A missing or zero-count object leaves matching_hosts as it was, and Reset does not
			// clear this field. Otherwise hosts fill the array in dict iteration order.
			if (hostsObject != null && hostsObject.count > 0)
			{
				matching_hosts = new DataMachingObject[hostsObject.count];

				int i = 0;
				foreach (var host in hostsObject.dict)
				{
					var data = new DataMachingObject();
					data.Parse(host.Value);
					matching_hosts[i] = data;
					++i;
				}
			}
		}
	}
}
