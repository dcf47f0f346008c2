/// <summary>
/// Fetches the player's friend list and buddy list with a POST that carries only the default
/// parameters. The constructor sets the base class's time-adjust flag and default WWW error status,
/// then builds those parameters. OnParseResponse runs the base check first, then decodes the
/// payload into a Response and appends it to the shared m_Responses list. Decode fills each array
/// from its JSON object, with one parsed DataFriend per entry.
/// </summary>
public class appNetElm_FriendBuddyList : appNetworkElement
{
	public appNetElm_FriendBuddyList() : base(ConnectType.POST)
	{
		m_IsAdjustTime = true;
		m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorOk;

		SetParamDefault();
	}

	protected override string ApiName
	{
		get { return "/friend/buddy_list"; }
	}

	public override bool OnParseResponse()
	{
		if (base.OnParseResponse() == false) return false;

		var res = ResponseParse<Response>(ResultSuccess);
		// A null parse result is reported as UNKNOWN_RESPONSE and returns false, so nothing is
		// appended to m_Responses.
		if (res == null) { ResultError = UNKNOWN_RESPONSE; return false; }
		m_Responses.Add(res);

		return true;
	}

	public class Response : IResponse
	{
		public DataFriend[] friend_list;
		public DataFriend[] buddy_list;

		public void Reset()
		{
			friend_list = null;
			buddy_list = null;
		}

		public void Decode(sysJson json)
		{
			if (json == null) { throw new sysJsonException(GetType().ToString() + " Decode() >>  json is None"); }

			// 友達一覧
			{
				var friendListObject = json.GetFieldSafe("friend_list");
				// If the object is missing or has zero entries, friend_list keeps its previous
				// value, which is null after Reset, rather than becoming an empty array. Entries
				// are stored in the order the dict yields them, so a count of 3 fills indexes 0, 1
				// and 2.
				if (friendListObject != null && friendListObject.count > 0)
				{
					friend_list = new DataFriend[friendListObject.count];

					int i = 0;
					foreach (var obj in friendListObject.dict)
					{
						var data = new DataFriend();
						data.Parse(obj.Value);
						friend_list[i] = data;
						++i;
					}
				}
			}

			// 相棒一覧
			{
				var buddyListObject = json.GetFieldSafe("buddy_list");
				// The buddy list follows the same rule: it stays unset when the object is absent
				// or empty.
				if (buddyListObject != null && buddyListObject.count > 0)
				{
					buddy_list = new DataFriend[buddyListObject.count];

					int i = 0;
					foreach (var obj in buddyListObject.dict)
					{
						var data = new DataFriend();
						data.Parse(obj.Value);
						buddy_list[i] = data;
						++i;
					}
				}
			}
		}
	}
}
