/// <summary>
/// Refuses one or more friend requests by id and decodes the updated received-request and friend
/// lists from the reply. Request.ToJson packs the ids into a JSON array under friend_ids, and the
/// constructor hands that body to SetParamDefault. OnParseResponse parses the reply into a Response
/// and appends it to m_Responses.
/// </summary>
public class appNetElm_FriendRefuse : appNetworkElement
{
	public class Request
	{
		/// <summary>
		/// This array must be non-null because ToJson iterates it directly. An empty array sends an
		/// empty friend_ids list.
		/// </summary>
		public long[] friend_ids;

		public sysJson ToJson()
		{
			var json = new sysJson();

			var json_friend_ids = new sysJson(sysJson.Type.ARRAY);
			// Ids are added in array order, so {5, 9} goes out as friend_ids [5, 9].
			foreach (var id in friend_ids)
			{
				json_friend_ids.Add(id);
			}
			json.AddField("friend_ids", json_friend_ids);

			return json;
		}
	}

	public appNetElm_FriendRefuse(Request req) :
		base(ConnectType.POST)
	{
		SetParamDefault(req.ToJson());
	}

	protected override string ApiName
	{
		get { return "/friend/refuse"; }
	}

	public override bool OnParseResponse()
	{
		if (base.OnParseResponse() == false) return false;

		var res = ResponseParse<Response>(ResultSuccess);
		// A null parse result becomes UNKNOWN_RESPONSE with a false return.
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
				// A missing or empty object leaves the array unset, null after Reset. Otherwise
				// one DataFriend is parsed per dict entry.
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
				// The friend list follows the same absent-or-empty rule.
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
