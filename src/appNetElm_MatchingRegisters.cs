/// <summary>
/// Registers the player as a matching host with position, host name, room, passcode, quest and
/// character ids. The time-adjust flag is set before the request body is built. No response parsing
/// is overridden, so the reply is handled by the base class.
/// </summary>
public class appNetElm_MatchingRegisters : appNetworkElement
{
	public class Request
	{
		public float latitude;
		public float longitude;
		public string hostname;
		public string room_id;
		public string passcode;
		public int quest_id;
		public long user_char_id;
		public long team_luck_user_char_id;

		public Request()
		{
		}

		public sysJson ToJson()
		{
			var json = new sysJson();

			json.AddField("latitude", latitude);
			json.AddField("longitude", longitude);
			json.AddField("hostname", hostname);
			json.AddField("room_id", room_id);
			json.AddField("passcode", passcode);
			// quest_id is widened to long, while the other ids are already long.
			json.AddField("quest_id", (long)quest_id);
			json.AddField("user_char_id", user_char_id);
			json.AddField("team_luck_user_char_id", team_luck_user_char_id);

			return json;
		}
	}

	public appNetElm_MatchingRegisters(Request req) :
		base(ConnectType.POST)
	{
		m_IsAdjustTime = true;
		SetParamDefault(req.ToJson());
	}

	protected override string ApiName
	{
		get { return "/matching/register"; }
	}
}
