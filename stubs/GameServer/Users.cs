// The game server stand-in: version check, users (sign-up, login, profile), notices and line-ups, backup, restore and migration.
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

static partial class Server
{
	/// <summary>status 0 (normal) for a client at the version server.json names or newer, 1 (update) for an older one;
	/// close_status 2 (Close) when server.json's "closed" says the service has ended.</summary>
	[Api("/version", true)]
	static JObject Version(Req r)
	{
		System.Version have, need = new System.Version((string)Rules["api_version"]);
		bool ok = System.Version.TryParse(r.S("api_version"), out have) && have >= need;
		return new JObject { ["status"] = ok ? 0 : 1, ["redirect_host"] = string.Empty, ["close_status"] = Rules.Value<bool>("closed") ? 2 : 0 };
	}

	/// <summary>Makes the user of a new uuid with what server.json's new_user gives; an uuid already known gets its user back.</summary>
	[Api("/user/signup", true)]
	static JObject Signup(Req r)
	{
		string uuid = r.S("uuid");
		if (uuid.Length == 0) throw new ApiError(10006);
		User u;
		if (!ByUuid.TryGetValue(uuid, out u))
		{
			JObject init = (JObject)Rules["new_user"];
			u = new User { Id = NewId(), Uuid = uuid, Name = r.S("name"), MaxCharSlot = (int)init["max_char_slot"] };
			u.FriendCode = 100000000 + u.Id;
			ByUuid[uuid] = ById[u.Id] = u;
			foreach (JToken c in init["chars"]) AddUnit(u, (int)c["char_id"], (int)c["level"]);
			u.LeaderCharId = u.Units.Count > 0 ? u.Units[0].Id : 0;
			foreach (JToken item in init["items"]) Give(u, item);
			foreach (JToken m in init["mails"])
				u.Mails.Add(new Mail { Id = NewId(), Title = (string)m["title"], Message = (string)m["message"], Reward = m["reward"] as JObject, CreatedAt = Now });
		}
		return new JObject { ["user"] = UserJson(u) };
	}

	/// <summary>A new session for the uuid's user; counts the login days (continuous when the last login was yesterday).</summary>
	[Api("/user/login", true)]
	static JObject Login(Req r)
	{
		User u;
		if (!ByUuid.TryGetValue(r.S("uuid"), out u)) throw new ApiError(10005);
		DateTime today = DateTime.Today, last = DateTimeOffset.FromUnixTimeSeconds(u.LoginAt).LocalDateTime.Date;
		if (u.LoginAt == 0 || last != today)
		{
			u.LoginCount++;
			u.ContLogin = u.LoginAt != 0 && last == today.AddDays(-1) ? u.ContLogin + 1 : 1;
		}
		u.LoginAt = Now;
		foreach (string old in BySession.Where(p => p.Value == u).Select(p => p.Key).ToList()) BySession.Remove(old);
		string sid = Guid.NewGuid().ToString("N");
		BySession[sid] = u;
		return new JObject
		{
			["user"] = UserJson(u), ["session_id"] = sid, ["next_day_at"] = new DateTimeOffset(today.AddDays(1)).ToUnixTimeSeconds(),
			["migration_completed"] = false, ["refund_accepted"] = false,
		};
	}

	[Api("/user/get")]
	static JObject UserGet(Req r) { return new JObject { ["user"] = UserJson(r.User) }; }

	[Api("/user/update")]
	static JObject UserUpdate(Req r)
	{
		string name = r.S("name");
		if (name.Length == 0) throw new ApiError(10006);
		r.User.Name = name;
		return new JObject { ["user"] = UserJson(r.User) };
	}

	[Api("/user/set_leader_char")]
	static JObject SetLeader(Req r)
	{
		r.User.LeaderCharId = OwnUnit(r.User, r.L("user_char_id")).Id;
		return new JObject { ["user"] = UserJson(r.User) };
	}

	[Api("/user/quest_statuses")]
	static JObject QuestStatuses(Req r) { return new JObject { ["user_quest_groups"] = new JArray(r.User.Quests.Values.Select(QuestGroupJson)) }; }

	static JObject QuestGroupJson(QuestGroup g)
	{
		return new JObject
		{
			["stage_id"] = g.StageId, ["clear_flags"] = g.ClearFlags,
			["best_clear_times"] = new JArray(g.Best.Select(b => new JObject { ["quest_id"] = b.Key, ["type"] = 0, ["clear_time"] = b.Value })),
		};
	}

	/// <summary>Notices, gacha line-ups and shop items of server.json, each open from a day ago for its "days".</summary>
	[Api("/information/list")]
	static JObject InformationList(Req r)
	{
		Func<JToken, JObject> open = t =>
		{
			JObject o = (JObject)t.DeepClone();
			o["start_at"] = Now - 86400;
			o["end_at"] = Now + 86400 * (long)(o["days"] ?? 30);
			o.Remove("days");
			return o;
		};
		return new JObject
		{
			["event_messages"] = new JArray(Rules["event_messages"].Select(open)),
			["gacha_lineups"] = new JArray(Rules["gacha_lineups"].Select(open).Select(g => { g.Remove("chars"); return g; })),
			["shop_items"] = new JArray(Rules["shop_items"].Select(open).Select(s => new JObject(s.Properties().Where(p => p.Name != "effect" && p.Name != "value")))),
			["banners"] = new JArray(Rules["banners"].Select(open)),
			["stage_events"] = new JArray(Rules["stage_events"].Select(open)),
			["game_events"] = new JArray(Rules["game_events"].Select(open)),
			["billing_product_beginner_bonuses"] = Rules["billing_product_beginner_bonuses"].DeepClone(),
		};
	}

	// ---- backup, restore, migration ----

	/// <summary>Keeps the hash of the account the backup went to; a restore must bring the same.</summary>
	[Api("/user/backup")]
	static JObject Backup(Req r)
	{
		r.User.BackupHash = r.S("account_hash");
		return new JObject();
	}

	/// <summary>Checks the backed-up user (old uuid, account hash, friend code) and books the move to the new uuid; 20001 if the new uuid is taken.</summary>
	[Api("/user/pre_restore", true)]
	static JObject PreRestore(Req r)
	{
		User u;
		if (!ByUuid.TryGetValue(r.S("old_uuid"), out u)) throw new ApiError(10005);
		if (u.BackupHash == null || u.BackupHash != r.S("account_hash") || u.FriendCode != r.L("friend_code")) throw new ApiError(10006);
		if (ByUuid.ContainsKey(r.S("new_uuid"))) throw new ApiError(20001);
		u.RestoreTo = r.S("new_uuid");
		return new JObject();
	}

	/// <summary>Moves the user booked by /user/pre_restore to its new uuid; its old sessions end.</summary>
	[Api("/user/restore", true)]
	static JObject Restore(Req r)
	{
		User u;
		if (!ByUuid.TryGetValue(r.S("old_uuid"), out u) || u.RestoreTo == null || u.RestoreTo != r.S("new_uuid")) throw new ApiError(10006);
		ByUuid.Remove(u.Uuid);
		u.Uuid = u.RestoreTo;
		u.RestoreTo = null;
		ByUuid[u.Uuid] = u;
		foreach (string old in BySession.Where(p => p.Value == u).Select(p => p.Key).ToList()) BySession.Remove(old);
		return new JObject();
	}

	/// <summary>The token that hands the user over to the successor app (kept with the user).</summary>
	[Api("/migration/initiate")]
	static JObject MigrationInitiate(Req r)
	{
		r.User.MigrationToken = Guid.NewGuid().ToString("N");
		return new JObject { ["token"] = r.User.MigrationToken };
	}

	/// <summary>An unsigned JWT naming the user for the audience and session code asked.</summary>
	[Api("/beldarix/token")]
	static JObject BeldarixToken(Req r)
	{
		Func<JObject, string> part = o => Convert.ToBase64String(Encoding.UTF8.GetBytes(o.ToString(Newtonsoft.Json.Formatting.None))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		JObject claims = new JObject { ["iss"] = r.Host, ["aud"] = r.S("aud"), ["sub"] = r.User.Id.ToString(), ["nonce"] = r.S("session_code"), ["iat"] = Now, ["exp"] = Now + 600 };
		return new JObject { ["token"] = part(new JObject { ["alg"] = "none", ["typ"] = "JWT" }) + "." + part(claims) + "." };
	}
}
