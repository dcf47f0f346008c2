// The game server stand-in: friends and friend requests, invitations, mail and achievements, kept per user.
using System.Linq;
using Newtonsoft.Json.Linq;

static partial class Server
{
	static JObject FriendJson(User other)
	{
		return new JObject
		{
			["user_id"] = other.Id, ["buddy_point"] = 0, ["buddy_point_locked"] = false,
			["next_bonus"] = ItemJson(0, 0, 0), ["friend_user"] = Summary(other),
		};
	}

	static JObject FriendLists(User u)
	{
		return new JObject
		{
			["received_friend_request_list"] = new JArray(u.Requests.Select(FindUser).Where(x => x != null).Select(FriendJson)),
			["friend_list"] = new JArray(u.Friends.Select(FindUser).Where(x => x != null).Select(FriendJson)),
		};
	}

	static User Other(User u, long id)
	{
		User t = FindUser(id);
		if (t == null || t == u) throw new ApiError(30000);
		return t;
	}

	static void Befriend(User a, User b)
	{
		if (a.Friends.Contains(b.Id)) throw new ApiError(30003);
		if (a.Friends.Count >= (int)Rules["max_friends"] || b.Friends.Count >= (int)Rules["max_friends"]) throw new ApiError(30002);
		a.Friends.Add(b.Id);
		b.Friends.Add(a.Id);
		a.Requests.Remove(b.Id);
		b.Requests.Remove(a.Id);
		a.IsBeginner = b.IsBeginner = false;   // a first friend ends the beginner's time, as the game's invite view takes it
	}

	/// <summary>server.json's helpers: users of no device, each with its leader unit, offered by /friend/buddy_list like any other user.</summary>
	static void MakeHelpers()
	{
		foreach (JToken h in Rules["helpers"] ?? new JArray())
		{
			User u = new User { Id = NewId(), Name = (string)h["name"], LoginAt = Now };
			u.FriendCode = 100000000 + u.Id;
			AddUserExp(u, Num(h["exp"]));
			u.LeaderCharId = AddUnit(u, (int)h["char_id"], (int)h["level"]).Id;
			ById[u.Id] = u;
		}
	}

	[Api("/friend/list")]
	static JObject FriendList(Req r) { return FriendLists(r.User); }

	/// <summary>The friends, and as helpers server.json's buddy_count other users, the latest logged in first.</summary>
	[Api("/friend/buddy_list")]
	static JObject FriendBuddyList(Req r)
	{
		User u = r.User;
		return new JObject
		{
			["friend_list"] = FriendLists(u)["friend_list"],
			["buddy_list"] = new JArray(ById.Values.Where(x => x != u && !u.Friends.Contains(x.Id)).OrderByDescending(x => x.LoginAt).Take((int)Rules["buddy_count"]).Select(FriendJson)),
		};
	}

	[Api("/friend/find")]
	static JObject FriendFind(Req r)
	{
		User t = ById.Values.FirstOrDefault(x => x.FriendCode == r.L("friend_code") && x != r.User);
		if (t == null) throw new ApiError(30000);
		return new JObject { ["friend_user"] = Summary(t) };
	}

	/// <summary>A friend request to the user; counted in first_friend_count up to its maximum.</summary>
	[Api("/friend/apply")]
	static JObject FriendApply(Req r)
	{
		User u = r.User, t = Other(u, r.L("target_user_id"));
		if (u.Friends.Contains(t.Id)) throw new ApiError(30003);
		if (t.Requests.Contains(u.Id)) throw new ApiError(30004);
		if (u.Requests.Contains(t.Id)) throw new ApiError(30006);
		if (u.Friends.Count >= (int)Rules["max_friends"]) throw new ApiError(30002);
		t.Requests.Add(u.Id);
		if (u.FirstFriendCount < (int)Rules["max_first_friend_count"]) u.FirstFriendCount++;
		return new JObject();
	}

	/// <summary>Accepts the request the user (friend_id) sent.</summary>
	[Api("/friend/accept")]
	static JObject FriendAccept(Req r)
	{
		User u = r.User, t = Other(u, r.L("friend_id"));
		if (!u.Requests.Contains(t.Id) && !u.Friends.Contains(t.Id)) throw new ApiError(30005);
		Befriend(u, t);
		return FriendLists(u);
	}

	/// <summary>Drops the requests the users (friend_ids) sent.</summary>
	[Api("/friend/refuse")]
	static JObject FriendRefuse(Req r)
	{
		foreach (long id in r.Ids("friend_ids")) if (!r.User.Requests.Remove(id)) throw new ApiError(30005);
		return FriendLists(r.User);
	}

	/// <summary>Ends the friendship with the user (friend_id) on both sides.</summary>
	[Api("/friend/unfriend")]
	static JObject FriendUnfriend(Req r)
	{
		User u = r.User, t = Other(u, r.L("friend_id"));
		if (!u.Friends.Remove(t.Id)) throw new ApiError(30000);
		t.Friends.Remove(u.Id);
		return FriendLists(u);
	}

	/// <summary>Makes the user (friend_id) a friend without a request, as after an invitation or a co-op quest.</summary>
	[Api("/friend/establish")]
	static JObject FriendEstablish(Req r)
	{
		User u = r.User;
		Befriend(u, Other(u, r.L("friend_id")));
		return FriendLists(u);
	}

	/// <summary>The invitation link (this server's /invitation/CODE) and server.json's text with &lt;code&gt; and &lt;url&gt; filled in.</summary>
	[Api("/invitation/generate")]
	static JObject InvitationGenerate(Req r)
	{
		string url = r.Host + "/invitation/" + r.User.FriendCode;
		return new JObject
		{
			["invitation_url"] = url,
			["invitation_message"] = ((string)Rules["invitation_message"]).Replace("<code>", r.User.FriendCode.ToString()).Replace("<url>", url),
		};
	}

	/// <summary>Joins by the inviter's friend code, once per user; the client then makes them friends (/friend/establish).</summary>
	[Api("/invitation/join")]
	static JObject InvitationJoin(Req r)
	{
		User u = r.User, t = ById.Values.FirstOrDefault(x => x.FriendCode == r.L("friend_code") && x != u);
		if (t == null) throw new ApiError(30000);
		if (u.Invited) throw new ApiError(30007);
		u.Invited = true;
		return new JObject { ["invite_user"] = Summary(t) };
	}

	static JArray MailsJson(User u, int offset)
	{
		return new JArray(u.Mails.Where(m => m.Status != 2).OrderByDescending(m => m.Id).Skip(offset).Take((int)Rules["mail_page"]).Select(m => new JObject
		{
			["id"] = m.Id, ["user_id"] = u.Id, ["sender_id"] = m.SenderId, ["title"] = m.Title, ["message"] = m.Message,
			["status"] = m.Status, ["has_reward"] = m.Reward != null, ["created_at"] = m.CreatedAt,
		}));
	}

	[Api("/mail/list")]
	static JObject MailList(Req r) { return new JObject { ["user_mails"] = MailsJson(r.User, r.I("offset")) }; }

	/// <summary>Sets the mails' status (0 sent, 1 received, 2 deleted); a mail first received hands over its reward.</summary>
	[Api("/mail/set_statuses")]
	static JObject MailSetStatuses(Req r)
	{
		int status = r.I("status");
		if (status < 0 || status > 2) throw new ApiError(10006);
		foreach (long id in r.Ids("user_mail_ids"))
		{
			Mail m = r.User.Mails.FirstOrDefault(x => x.Id == id);
			if (m == null) throw new ApiError(10006);
			if (status >= 1 && m.Status == 0 && m.Reward != null) Give(r.User, m.Reward);
			if (m.Status < status) m.Status = status;
		}
		return new JObject { ["user"] = UserJson(r.User), ["user_mails"] = MailsJson(r.User, 0) };
	}

	static JArray AchievementsJson(User u)
	{
		return new JArray(u.Achievements.Select(a => new JObject { ["id"] = a.Key, ["achievement_id"] = a.Value[0], ["state"] = a.Value[1] }));
	}

	/// <summary>The counts the mission conditions read: quest clears (type 1, per quest) and logins (type 4).</summary>
	static JArray ProgressJson(User u)
	{
		JArray a = new JArray(u.Clears.Select(c => new JObject { ["type"] = 1, ["progress"] = new JObject { ["quest_id"] = c.Key, ["count"] = c.Value } }));
		a.Add(new JObject { ["type"] = 4, ["progress"] = new JObject { ["count"] = u.LoginCount } });
		return a;
	}

	/// <summary>Records each enabled achievement whose quest clears (cond_values: quest id, count) or logins (count) are
	/// reached as achieved (state 0); true when one is new.</summary>
	static bool Achieve(User u)
	{
		bool added = false;
		foreach (JToken row in Table("achievements"))
		{
			long id = Num(row["id"]), type = Num(row["cond_type"]);
			JArray v = row["cond_values"] as JArray ?? new JArray();
			int clears = 0;
			bool reached = type == 1 && v.Count > 1 && u.Clears.TryGetValue(Num(v[0]), out clears) && clears >= Num(v[1])
				|| type == 4 && v.Count > 0 && u.LoginCount >= Num(v[0]);
			if (!reached || row["enabled"]?.ToObject<bool>() == false || u.Achievements.Values.Any(a => a[0] == id)) continue;
			u.Achievements[NewId()] = new[] { (int)id, 0 };
			added = true;
		}
		return added;
	}

	[Api("/achievement/list")]
	static JObject AchievementList(Req r)
	{
		Achieve(r.User);
		return new JObject { ["user_achievements"] = AchievementsJson(r.User), ["mission_progress"] = ProgressJson(r.User) };
	}

	/// <summary>Records an achievement of the achievements table as achieved (state 0), once.</summary>
	[Api("/achievement/achieve")]
	static JObject AchievementAchieve(Req r)
	{
		long id = r.L("achievement_id");
		if (Row("achievements", id) == null) throw new ApiError(60001);
		long key = r.User.Achievements.Where(a => a.Value[0] == id).Select(a => a.Key).FirstOrDefault();
		if (key == 0) r.User.Achievements[key = NewId()] = new[] { (int)id, 0 };
		return new JObject { ["user_achievement"] = new JObject { ["id"] = key, ["achievement_id"] = id, ["state"] = r.User.Achievements[key][1] } };
	}

	/// <summary>Hands over the achievement's "rewards" and marks it received (state 1).</summary>
	[Api("/achievement/receive")]
	static JObject AchievementReceive(Req r)
	{
		int[] a;
		if (!r.User.Achievements.TryGetValue(r.L("user_achievement_id"), out a)) throw new ApiError(60001);
		if (a[1] == 1) throw new ApiError(60000);
		foreach (JToken reward in Row("achievements", a[0])["rewards"] ?? new JArray()) Give(r.User, reward);
		a[1] = 1;
		return new JObject { ["user_achievements"] = AchievementsJson(r.User), ["user"] = UserJson(r.User) };
	}
}
