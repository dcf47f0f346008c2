// The game server stand-in: answers the game's HTTP API on 127.0.0.1 from its in-memory state and the master data of its data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>Marks a handler: its path, and whether it answers without a session (X-Session from /user/login).</summary>
[AttributeUsage(AttributeTargets.Method)]
sealed class ApiAttribute : Attribute
{
	public readonly string Path;
	public readonly bool Open;
	public ApiAttribute(string path, bool open = false) { Path = path; Open = open; }
}

/// <summary>A result code other than 10000; Reply is the payload sent beside it, if any.</summary>
sealed class ApiError : Exception
{
	public readonly int Code;
	public readonly JObject Reply;
	public ApiError(int code, JObject reply = null) : base("result " + code) { Code = code; Reply = reply; }
}

/// <summary>One API call: the JSON body (POST) or the query (GET) as one object, and the caller.</summary>
sealed class Req
{
	public JObject Body = new JObject();
	public User User;
	public string Host;

	public string S(string key) { JToken t = Body[key]; return t == null || t.Type == JTokenType.Null ? string.Empty : Server.Clean(t.ToString()); }
	public long L(string key) { return Server.Num(Body[key]); }
	public int I(string key) { return (int)L(key); }
	public bool B(string key) { JToken t = Body[key]; return t != null && (t.Type == JTokenType.Boolean ? (bool)t : t.ToString() == "true"); }
	public List<long> Ids(string key) { JArray a = Body[key] as JArray; return a == null ? new List<long>() : a.Select(Server.Num).ToList(); }
	public JArray A(string key) { return Body[key] as JArray ?? new JArray(); }
}

sealed class Item { public int Type; public long Id; public int Cnt; }

sealed class Unit { public long Id, UserId; public int CharId, Level = 1, Exp, Luck = 1, ExtendLuck, BonusLuck, ExtHp, ExtAtk, ExtSpd; }

sealed class Mail { public long Id, SenderId, CreatedAt; public string Title, Message; public int Status; public JObject Reward; }

sealed class QuestGroup { public long StageId, ClearFlags; public Dictionary<long, float> Best = new Dictionary<long, float>(); }

sealed class Run
{
	public long Id, QuestId, StageId, MapId, HostRunId;
	public int QuestIndex, ContinueCnt;
	public bool Started;
	public JObject Quest;
	public List<JObject> Planned = new List<JObject>();   // the items the start's drops hold
	public List<JObject> Crystals = new List<JObject>();  // the items the start's crystals hold, one a crystal
	public List<long> Party = new List<long>();
	public JObject Finished;                              // the finish reply, sent again on a repeat
}

sealed class Room { public string Hostname, RoomId, Passcode; public long QuestId, UnitId, LuckUnitId, At; public double Lat, Lon; }

sealed class User
{
	public long Id, FriendCode, LeaderCharId, StaminaRecoverAt, LoginAt, Exp, Coin;
	public string Uuid, Name, BackupHash, MigrationToken, RestoreTo;
	public int Rank = 1, FreeMoney, ChargeMoney, ExtendStamina, LoginCount, ContLogin, MaxCharSlot, FriendPoint, FirstFriendCount, MultiQuestCount;
	public bool IsBeginner = true, Invited;
	public List<Item> Items = new List<Item>();
	public List<Unit> Units = new List<Unit>();
	public HashSet<int> Seen = new HashSet<int>();
	public List<long> Friends = new List<long>(), Requests = new List<long>();
	public List<Mail> Mails = new List<Mail>();
	public Dictionary<long, int[]> Achievements = new Dictionary<long, int[]>();   // user_achievement id -> {achievement_id, state}
	public Dictionary<long, QuestGroup> Quests = new Dictionary<long, QuestGroup>();
	public Dictionary<long, int> Clears = new Dictionary<long, int>();   // quest id -> times cleared
	public Dictionary<long, Run> Runs = new Dictionary<long, Run>();
	public Room Room;
}

static partial class Server
{
	static readonly object Gate = new object();
	static readonly Dictionary<string, Func<Req, JObject>> Routes = new Dictionary<string, Func<Req, JObject>>();
	static readonly HashSet<string> OpenRoutes = new HashSet<string>();
	static readonly Dictionary<string, User> ByUuid = new Dictionary<string, User>();
	static readonly Dictionary<string, User> BySession = new Dictionary<string, User>();
	static readonly Dictionary<long, User> ById = new Dictionary<long, User>();
	static readonly Random Rng = new Random();
	static long s_LastId;
	static int s_PhotonPort = 5055;

	static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

	/// <summary>A new id for any record; all stay far below 2^24, which the client's number reader keeps exact.</summary>
	static long NewId() { return ++s_LastId; }

	static int Main(string[] args)
	{
		int port = 0;
		string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--port") port = int.Parse(args[i + 1]);
			else if (args[i] == "--photon-port") s_PhotonPort = int.Parse(args[i + 1]);
			else if (args[i] == "--data") data = args[i + 1];
		}
		if (port <= 0)
		{
			Console.Error.WriteLine("usage: GameServer --port N [--photon-port N] [--data dir]");
			return 2;
		}
		LoadData(data);
		MakeHelpers();
		foreach (MethodInfo m in typeof(Server).GetMethods(BindingFlags.Static | BindingFlags.NonPublic))
		{
			ApiAttribute api = m.GetCustomAttribute<ApiAttribute>();
			if (api == null) continue;
			Routes[api.Path] = (Func<Req, JObject>)Delegate.CreateDelegate(typeof(Func<Req, JObject>), m);
			if (api.Open) OpenRoutes.Add(api.Path);
		}
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/");
		while (true)
		{
			HttpListenerContext ctx = listener.GetContext();
			ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
		}
	}

	static void Handle(HttpListenerContext ctx)
	{
		string path = ctx.Request.Url.AbsolutePath;
		try
		{
			if (path.StartsWith("/download/"))
			{
				byte[] file = Download(path);
				Send(ctx, file == null ? 404 : 200, "application/octet-stream", file ?? new byte[0]);
				return;
			}
			Func<Req, JObject> handler;
			if (!Routes.TryGetValue(path, out handler))
			{
				Send(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("no such endpoint"));
				return;
			}
			int result = 10000;
			JObject reply;
			try
			{
				// A server in maintenance (server.json's "maintenance") answers every call with 10007.
				if (Rules.Value<bool>("maintenance")) throw new ApiError(10007);
				Req req = Parse(ctx.Request);
				lock (Gate)
				{
					if (!OpenRoutes.Contains(path))
					{
						string sid = ctx.Request.Headers["X-Session"] ?? string.Empty;
						if (!BySession.TryGetValue(sid, out req.User)) throw new ApiError(10003);
					}
					reply = handler(req);
				}
			}
			catch (ApiError e) { result = e.Code; reply = e.Reply ?? new JObject(); }
			catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidCastException || e is OverflowException) { result = 10006; reply = new JObject(); }
			catch (Exception e) { Console.Error.WriteLine(path + ": " + e); result = 10001; reply = new JObject(); }
			JObject body = new JObject
			{
				["result"] = result, ["time"] = Now, ["maintenance_count"] = 0, ["next_maintenance_time"] = 0,
				["notifies"] = new JArray(), ["message"] = string.Empty,
			};
			foreach (JProperty p in reply.Properties()) body[p.Name] = p.Value;
			Console.WriteLine(ctx.Request.HttpMethod + " " + path + " -> " + result);
			Send(ctx, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(body.ToString(Formatting.None)));
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(path + ": " + e);
			try { Send(ctx, 500, "text/plain", Encoding.UTF8.GetBytes("server error")); } catch (Exception) { }
		}
	}

	static void Send(HttpListenerContext ctx, int status, string type, byte[] data)
	{
		ctx.Response.StatusCode = status;
		ctx.Response.ContentType = type;
		ctx.Response.ContentLength64 = data.Length;
		ctx.Response.OutputStream.Write(data, 0, data.Length);
		ctx.Response.Close();
	}

	/// <summary>The body as JSON whatever the Content-Type says ("null" when the request has no fields), plus the query's keys.</summary>
	static Req Parse(HttpListenerRequest http)
	{
		Req req = new Req { Host = "http://" + http.Url.Authority };
		if (http.HasEntityBody)
		{
			string text;
			using (StreamReader reader = new StreamReader(http.InputStream, Encoding.UTF8)) text = reader.ReadToEnd().Trim();
			JToken json = text.Length == 0 ? null : JToken.Parse(text);
			if (json is JObject) req.Body = (JObject)json;
			else if (json != null && json.Type != JTokenType.Null) throw new ApiError(10006);
		}
		foreach (string key in http.QueryString.AllKeys)
			if (key != null && key != "ts") req.Body[key] = http.QueryString[key];
		return req;
	}

	internal static long Num(JToken t)
	{
		if (t == null || t.Type == JTokenType.Null) return 0;
		if (t.Type == JTokenType.Integer) return (long)t;
		return (long)Math.Round(double.Parse(t.ToString(), System.Globalization.CultureInfo.InvariantCulture));
	}

	/// <summary>Text from a client kept fit for the client's JSON reader, which knows no escapes.</summary>
	internal static string Clean(string s) { return new string((s ?? string.Empty).Where(c => c != '"' && c != '\\' && !char.IsControl(c)).ToArray()); }

	static User FindUser(long id) { User u; return ById.TryGetValue(id, out u) ? u : null; }

	// ---- the shapes the client reads (appNetworkElement Data*) ----

	static JObject ItemJson(int type, long id, int cnt) { return new JObject { ["item_id"] = id, ["item_type"] = type, ["cnt"] = cnt }; }

	static JObject UserJson(User u)
	{
		return new JObject
		{
			["id"] = u.Id, ["name"] = u.Name, ["rank"] = u.Rank, ["experience"] = u.Exp, ["coin"] = u.Coin,
			["free_money"] = u.FreeMoney, ["charge_money"] = u.ChargeMoney, ["leader_user_char_id"] = u.LeaderCharId,
			["friend_code"] = u.FriendCode, ["stamina_recover_at"] = u.StaminaRecoverAt, ["extend_stamina"] = u.ExtendStamina,
			["login_at"] = u.LoginAt, ["count_of_login"] = u.LoginCount, ["count_of_continuous_login"] = u.ContLogin,
			["items"] = new JArray(u.Items.Where(i => i.Cnt > 0).Select(i => ItemJson(i.Type, i.Id, i.Cnt))),
			["max_char_slot"] = u.MaxCharSlot, ["friend_point"] = u.FriendPoint, ["is_beginner"] = u.IsBeginner,
			["first_friend_count"] = u.FirstFriendCount, ["max_first_friend_count"] = (int)Rules["max_first_friend_count"],
			["multi_quest_count"] = u.MultiQuestCount, ["adhoc_bonus_count"] = 0, ["rest_adhoc_bonus_count"] = (int)Rules["adhoc_bonus_count"],
		};
	}

	static JObject CharJson(Unit c)
	{
		if (c == null) return new JObject();
		return new JObject
		{
			["id"] = c.Id, ["user_id"] = c.UserId, ["char_id"] = c.CharId, ["level"] = c.Level, ["experience"] = c.Exp,
			["luck"] = c.Luck, ["extend_luck"] = c.ExtendLuck, ["bonus_luck"] = c.BonusLuck,
			["extend_hp"] = c.ExtHp, ["extend_attack"] = c.ExtAtk, ["extend_speed"] = c.ExtSpd,
		};
	}

	static JArray CharsJson(User u) { return new JArray(u.Units.Select(CharJson)); }

	static JObject Summary(User u)
	{
		return new JObject
		{
			["id"] = u.Id, ["friend_code"] = u.FriendCode, ["name"] = u.Name, ["rank"] = u.Rank, ["experience"] = u.Exp,
			["leader_user_char"] = CharJson(u.Units.FirstOrDefault(c => c.Id == u.LeaderCharId)), ["login_at"] = u.LoginAt,
		};
	}

	static JObject UserAndChars(User u) { return new JObject { ["user"] = UserJson(u), ["user_chars"] = CharsJson(u) }; }

	// ---- what users hold ----

	static Unit AddUnit(User u, int charId, int level = 1)
	{
		Unit c = new Unit { Id = NewId(), UserId = u.Id, CharId = charId, Level = level, Exp = (int)LevelExp(charId, level) };
		u.Units.Add(c);
		u.Seen.Add(charId);
		return c;
	}

	static Unit OwnUnit(User u, long id)
	{
		Unit c = u.Units.FirstOrDefault(x => x.Id == id);
		if (c == null) throw new ApiError(10006);
		return c;
	}

	static int ItemCount(User u, int type, long id)
	{
		Item i = u.Items.FirstOrDefault(x => x.Type == type && x.Id == id);
		return i == null ? 0 : i.Cnt;
	}

	/// <summary>Gives (cnt > 0) or takes (cnt < 0) something of an item type (appCommonParam.ItemType); returns the units made for CHARA.</summary>
	static List<Unit> Give(User u, int type, long id, int cnt)
	{
		List<Unit> made = new List<Unit>();
		switch (type)
		{
			case 1: u.FreeMoney += cnt; break;
			case 2: u.Coin += cnt; break;
			case 4: for (int i = 0; i < cnt; i++) made.Add(AddUnit(u, (int)id)); break;
			case 10: u.FriendPoint += cnt; break;
			default:
				if (ItemCount(u, type, id) + cnt < 0) throw new ApiError(40003);
				Item it = u.Items.FirstOrDefault(x => x.Type == type && x.Id == id);
				if (it == null) u.Items.Add(it = new Item { Type = type, Id = id });
				it.Cnt += cnt;
				break;
		}
		return made;
	}

	static List<Unit> Give(User u, JToken item) { return Give(u, (int)Num(item["item_type"]), Num(item["item_id"]), (int)Num(item["cnt"])); }

	/// <summary>Spends orbs, the free ones first.</summary>
	static void PayMoney(User u, int cost)
	{
		if (u.FreeMoney + u.ChargeMoney < cost) throw new ApiError(40000);
		int free = Math.Min(u.FreeMoney, cost);
		u.FreeMoney -= free;
		u.ChargeMoney -= cost - free;
	}

	static void PayCoin(User u, long cost)
	{
		if (u.Coin < cost) throw new ApiError(40004);
		u.Coin -= cost;
	}
}
