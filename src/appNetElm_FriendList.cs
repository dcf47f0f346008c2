/// <summary>
/// Fetches the received friend requests and the friend list with a POST carrying only default
/// parameters. It sets the same time-adjust flag and default WWW error status as the buddy-list
/// call. OnParseResponse appends the decoded Response to m_Responses. If parsing yields null, it
/// sets UNKNOWN_RESPONSE and returns false instead.
/// </summary>
public class appNetElm_FriendList : appNetworkElement
{
	public appNetElm_FriendList() : base(ConnectType.POST)
	{
		m_IsAdjustTime = true;
		m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorOk;

		SetParamDefault();
	}

	protected override string ApiName
	{
		get { return "/friend/list"; }
	}

	public override bool OnParseResponse()
	{
		// The base check runs first. If it fails, no parse is attempted and m_Responses is
		// unchanged.
		if (base.OnParseResponse() == false) return false;

		var res = ResponseParse<Response>(ResultSuccess);
		if (res == null) { ResultError = UNKNOWN_RESPONSE; return false; }
		m_Responses.Add(res);

		return true;
	}

	public class Response : IResponse
	{
		public DataFriend[] receiverd_friend_request_list;
		public DataFriend[] friend_list;

		public void Reset()
		{
			receiverd_friend_request_list = null;
			friend_list = null;
		}

		public void Decode(sysJson json)
		{
			if (json == null) { throw new sysJsonException(GetType().ToString() + " Decode() >>  json is None"); }

			// 申請してきた相手一覧
			{
				var receivedFriendRequestListObject = json.GetFieldSafe("received_friend_request_list");
				// A missing or zero-count object leaves the array at its previous value, null
				// after Reset, rather than a zero-length array.
				if (receivedFriendRequestListObject != null && receivedFriendRequestListObject.count > 0)
				{
					receiverd_friend_request_list = new DataFriend[receivedFriendRequestListObject.count];

					int i = 0;
					foreach (var obj in receivedFriendRequestListObject.dict)
					{
						var data = new DataFriend();
						data.Parse(obj.Value);
						receiverd_friend_request_list[i] = data;
						++i;
					}
				}
			}

			// 友達一覧
			{
				var friendListObject = json.GetFieldSafe("friend_list");
				// Entries are parsed in dict iteration order into indexes 0 through count minus 1.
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
		}
	}
}
