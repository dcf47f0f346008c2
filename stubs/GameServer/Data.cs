// The game server stand-in: its data folder (master tables, stage maps, packs, bundles and its own rules), the download list and the downloads.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

static partial class Server
{
	sealed class Served { public byte[] Bytes; public long Version; }

	static readonly Dictionary<string, Served> Masters = new Dictionary<string, Served>();
	static readonly Dictionary<string, Served> StageFiles = new Dictionary<string, Served>();
	static readonly Dictionary<string, Served> Resources = new Dictionary<string, Served>();
	static readonly Dictionary<string, JArray> Tables = new Dictionary<string, JArray>();
	static readonly Dictionary<long, JObject> Maps = new Dictionary<long, JObject>();
	static JObject Rules;

	/// <summary>
	/// data/masters/NAME.json   a master table, served as it is (the client wraps it itself); NAME is what the game loads as params/NAME
	/// data/stages/ID.json      the maps of stage ID (the game's map/stage_ID): {"stage_id", "maps": [{"id", "areas": [...]}]} (appStageSetting's map format)
	/// data/packs/NAME/*        the files of pack NAME, served in the game's PACK container (entries in its BINARY container)
	/// data/bundles/NAME/*      the files of asset bundle NAME (engine stand-in form: "UnityFS\0" + zip), served in a BINARY container
	/// data/server.json         this server's own rules: a new user's holdings, helpers, gacha line-ups, shop items, exchanges, notices
	/// </summary>
	static void LoadData(string dir)
	{
		foreach (string f in Directory.GetFiles(Path.Combine(dir, "masters"), "*.json"))
		{
			string name = Path.GetFileNameWithoutExtension(f);
			Masters[name] = Serve(File.ReadAllBytes(f), File.GetLastWriteTimeUtc(f));
			Tables[name] = JArray.Parse(File.ReadAllText(f));
		}
		foreach (string f in Directory.GetFiles(Path.Combine(dir, "stages"), "*.json"))
		{
			StageFiles[Path.GetFileNameWithoutExtension(f)] = Serve(File.ReadAllBytes(f), File.GetLastWriteTimeUtc(f));
			foreach (JObject map in JObject.Parse(File.ReadAllText(f))["maps"]) Maps[(long)map["id"]] = map;
		}
		foreach (string d in Directory.GetDirectories(Path.Combine(dir, "packs")))
			Resources[Path.GetFileName(d)] = Serve(Pack(Files(d).Select(f => Binary(File.ReadAllBytes(f))).ToArray(), Files(d)), Newest(d));
		foreach (string d in Directory.GetDirectories(Path.Combine(dir, "bundles")))
			Resources[Path.GetFileName(d)] = Serve(Binary(Bundle(d)), Newest(d));
		Rules = JObject.Parse(File.ReadAllText(Path.Combine(dir, "server.json")));
	}

	static string[] Files(string d) { string[] f = Directory.GetFiles(d); Array.Sort(f, StringComparer.Ordinal); return f; }
	static DateTime Newest(string d) { return Directory.GetFiles(d, "*", SearchOption.AllDirectories).Select(File.GetLastWriteTimeUtc).DefaultIfEmpty(DateTime.UtcNow).Max(); }
	static Served Serve(byte[] bytes, DateTime at) { return new Served { Bytes = bytes, Version = new DateTimeOffset(at).ToUnixTimeSeconds() }; }

	/// <summary>The game's BINARY container (sysFileUtil): 32-byte header "NIBU", options 0 (plain), offset 32, length, original length.</summary>
	static byte[] Binary(byte[] payload)
	{
		MemoryStream m = new MemoryStream();
		foreach (int v in new[] { 0x5542494E, 0, 32, payload.Length, payload.Length, 0, 0, 0 }) m.Write(BitConverter.GetBytes(v), 0, 4);
		m.Write(payload, 0, payload.Length);
		return m.ToArray();
	}

	/// <summary>
	/// The game's PACK container (sysFileUtil.PackEncode): 16-byte header "PACK", offset 16, data offset, count; a 16-byte record
	/// per entry (hash of the file name without extension as the game's runtime computes it, absolute offset, length); data 16-aligned.
	/// </summary>
	static byte[] Pack(byte[][] entries, string[] names)
	{
		int dataOffset = 16 + entries.Length * 16;
		MemoryStream head = new MemoryStream(), body = new MemoryStream();
		foreach (int v in new[] { 0x5041434B, 16, dataOffset, entries.Length }) head.Write(BitConverter.GetBytes(v), 0, 4);
		for (int i = 0; i < entries.Length; i++)
		{
			head.Write(BitConverter.GetBytes(Path.GetFileNameWithoutExtension(names[i]).GetHashCode()), 0, 4);
			head.Write(BitConverter.GetBytes((long)(dataOffset + body.Length)), 0, 8);
			head.Write(BitConverter.GetBytes(entries[i].Length), 0, 4);
			body.Write(entries[i], 0, entries[i].Length);
			body.Write(new byte[15], 0, (int)((16 - body.Length % 16) % 16));
		}
		body.WriteTo(head);
		return head.ToArray();
	}

	/// <summary>An asset bundle as the engine stand-in reads it: "UnityFS\0" and a zip of the folder's files.</summary>
	static byte[] Bundle(string dir)
	{
		MemoryStream m = new MemoryStream();
		m.Write(Encoding.ASCII.GetBytes("UnityFS\0"), 0, 8);
		using (ZipArchive zip = new ZipArchive(m, ZipArchiveMode.Create, true))
			foreach (string f in Files(dir))
				using (Stream s = zip.CreateEntry(Path.GetFileName(f)).Open()) { byte[] b = File.ReadAllBytes(f); s.Write(b, 0, b.Length); }
		return m.ToArray();
	}

	[Api("/master/version", true)]
	static JObject MasterVersion(Req r)
	{
		return new JObject
		{
			["master_versions"] = new JArray(Masters.Select(p => new JObject { ["name"] = p.Key, ["version"] = p.Value.Version, ["url"] = string.Empty, ["size"] = p.Value.Bytes.Length })),
			["stage_versions"] = new JArray(StageFiles.Select(p => new JObject { ["stage_id"] = long.Parse(p.Key), ["version"] = p.Value.Version, ["url"] = string.Empty, ["size"] = p.Value.Bytes.Length })),
			["resource_versions"] = new JArray(Resources.Select(p => new JObject { ["name"] = p.Key, ["os"] = 0, ["version"] = p.Value.Version, ["url"] = string.Empty, ["size"] = p.Value.Bytes.Length })),
		};
	}

	/// <summary>/download/masters/NAME, /download/stages/ID, /download/resources/OS/NAME.</summary>
	static byte[] Download(string path)
	{
		string[] part = path.Split('/');
		Served s = null;
		if (part.Length == 4 && part[2] == "masters") Masters.TryGetValue(part[3], out s);
		else if (part.Length == 4 && part[2] == "stages") StageFiles.TryGetValue(part[3], out s);
		else if (part.Length == 5 && part[2] == "resources") Resources.TryGetValue(part[4], out s);
		return s == null ? null : s.Bytes;
	}

	// ---- lookups in the master tables ----

	static JArray Table(string name) { JArray t; return Tables.TryGetValue(name, out t) ? t : new JArray(); }

	static JObject Row(string table, long id) { return Table(table).OfType<JObject>().FirstOrDefault(o => Num(o["id"]) == id); }

	static JObject Chara(long charId)
	{
		JObject c = Row("charas", charId);
		if (c == null) throw new ApiError(10006);
		return c;
	}

	static int Rare(long charId) { JToken r = Chara(charId)["base"]?["rare"]; return r == null ? 1 : (int)Num(r); }

	/// <summary>exp_tbl: the experience each level starts at, for the character's rarity.</summary>
	static long[] ExpSteps(long charId)
	{
		int rare = Rare(charId);
		JObject t = Table("exp_tbl").OfType<JObject>().FirstOrDefault(o => Num(o["rare"]) == rare);
		return t == null ? new long[] { 0 } : t["levels"].OrderBy(l => Num(l["level"])).Select(l => Num(l["exp"])).ToArray();
	}

	static long LevelExp(long charId, int level) { long[] s = ExpSteps(charId); return s[Math.Max(0, Math.Min(level, s.Length) - 1)]; }

	/// <summary>Adds experience to a unit, capped at its last level, and sets the level the table gives.</summary>
	static void AddUnitExp(Unit c, long exp)
	{
		long[] s = ExpSteps(c.CharId);
		c.Exp = (int)Math.Min(c.Exp + exp, s[s.Length - 1]);
		c.Level = Enumerable.Range(1, s.Length).Last(lv => c.Exp >= s[lv - 1]);
	}

	static JObject Rarity(long charId) { int rare = Rare(charId); return Table("rarity_tbl").OfType<JObject>().FirstOrDefault(o => Num(o["rare"]) == rare) ?? new JObject(); }

	/// <summary>player_rank: [{"ranks": [{rank, exp (where the rank starts), stmn (stamina maximum), friend}]}].</summary>
	static IEnumerable<JToken> Ranks() { return Table("player_rank").First()["ranks"].OrderBy(x => Num(x["rank"])); }

	static int StaminaMax(User u) { JToken r = Ranks().LastOrDefault(x => Num(x["rank"]) <= u.Rank); return r == null ? 0 : (int)Num(r["stmn"]); }

	/// <summary>Stamina as the client reckons it: full at stamina_recover_at, one point less for each started recovery period before it.</summary>
	static int Stamina(User u)
	{
		long left = u.StaminaRecoverAt - Now;
		return left <= 0 ? StaminaMax(u) : StaminaMax(u) - (int)Math.Ceiling(left / (double)(int)Rules["stamina_recover_sec"]);
	}

	static void TakeStamina(User u, int n)
	{
		if (Stamina(u) < n) throw new ApiError(40001);
		u.StaminaRecoverAt = Math.Max(Now, u.StaminaRecoverAt) + n * (long)Rules["stamina_recover_sec"];
	}

	static void AddUserExp(User u, long exp)
	{
		u.Exp += exp;
		u.Rank = (int)Ranks().Where(x => u.Exp >= Num(x["exp"])).Select(x => Num(x["rank"])).DefaultIfEmpty(1).Max();
	}

	/// <summary>stages: the quest with the id, its stage and its place in the stage's list (the bit of clear_flags).</summary>
	static JObject Quest(long questId, out JObject stage, out int index)
	{
		foreach (JObject s in Table("stages").OfType<JObject>())
		{
			JArray quests = s["quests"] as JArray ?? new JArray();
			for (index = 0; index < quests.Count; index++)
				if (Num(quests[index]["quest_id"]) == questId) { stage = s; return (JObject)quests[index]; }
		}
		throw new ApiError(10006);
	}

	/// <summary>One of the entries, drawn by their "weight".</summary>
	static T Draw<T>(IList<T> list, Func<T, long> weight)
	{
		long total = list.Sum(weight), pick = (long)(Rng.NextDouble() * total);
		foreach (T x in list) { pick -= weight(x); if (pick < 0) return x; }
		return list.Last();
	}
}
