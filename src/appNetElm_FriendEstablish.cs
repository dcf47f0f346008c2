/// <summary>
/// Sends one friend id to the establish endpoint and decodes the reply into the received-request
/// list and the friend list. Request.ToJson builds a one-field body, and the constructor passes it
/// to SetParamDefault. OnParseResponse runs the base check, parses the reply into a Response and
/// appends it to m_Responses.
/// </summary>
public class appNetElm_FriendEstablish : appNetworkElement
{
	public class Request
	{
		public long friend_id;

		public sysJson ToJson()
		{
			var json = new sysJson();

			json.AddField("friend_id", friend_id);

			return json;
		}
	}

	public appNetElm_FriendEstablish(Request req) :
		base(ConnectType.POST)
	{
		// req must be non-null. ToJson runs here and copies friend_id into the JSON, so later
		// changes to req do not alter this request.
		SetParamDefault(req.ToJson());
	}

	protected override string ApiName
	{
		get { return "/friend/establish"; }
	}

	public override bool OnParseResponse()
	{
		if (base.OnParseResponse() == false) return false;

		var res = ResponseParse<Response>(ResultSuccess);
		// A null parse result sets UNKNOWN_RESPONSE and returns false without appending anything.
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
				// The array length is fixed from count before the loop, and each dict entry fills
				// the next index. A missing or empty object leaves the field null after Reset.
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
				// The friend list follows the same rule: it stays unset when absent or empty.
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
