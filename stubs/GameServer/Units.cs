// The game server stand-in: units (list, power-up, evolve, mutate, exchange, sell, collection), item exchange and gacha, by the master tables' rules.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

static partial class Server
{
	[Api("/char/list")]
	static JObject CharList(Req r) { return new JObject { ["user_chars"] = CharsJson(r.User) }; }

	[Api("/char_collection/list")]
	static JObject CharCollectionList(Req r)
	{
		return new JObject { ["user_char_collections"] = new JArray(r.User.Seen.Select(id => new JObject { ["user_id"] = r.User.Id, ["char_id"] = id, ["state"] = 1 })) };
	}

	/// <summary>Units of the user that may be given up: owned, distinct, not the leader and not the unit worked on.</summary>
	static List<Unit> Materials(User u, IEnumerable<long> ids, long keep)
	{
		List<Unit> mats = ids.Distinct().Select(id => OwnUnit(u, id)).ToList();
		if (mats.Any(m => m.Id == keep || m.Id == u.LeaderCharId)) throw new ApiError(10006);
		return mats;
	}

	static int TotalLuck(Unit c) { return c.Luck + c.BonusLuck + c.ExtendLuck; }
	static long Base(long charId, string key) { return Num(Chara(charId)["base"]?[key]); }

	/// <summary>
	/// Power-up (the client's appUIUtil rules): costs (level-1)*100 + min(luck,100)*1000 coins, plus min(luck,100)*1000+100 a material
	/// unit and 100 a power-up item; gives each material's comp_exp and each item's exp (x1.5 of the unit's attribute, x1.5 again on a
	/// great success); materials of the unit's group_id add their luck (the rarity's bonus_luck once luck_max is reached, the rest
	/// overflowing into extend_luck) and their extended hp/attack/speed.
	/// </summary>
	[Api("/char/combine")]
	static JObject CharCombine(Req r)
	{
		User u = r.User;
		Unit c = OwnUnit(u, r.L("user_char_id"));
		List<Unit> mats = Materials(u, r.Ids("material_user_char_ids"), c.Id);
		List<JToken> items = r.A("buildup_items").Where(i => Num(i["cnt"]) > 0).ToList();
		if (mats.Count == 0 && items.Count == 0) throw new ApiError(10006);
		foreach (JToken i in items)
			if (Row("buildup_items", Num(i["item_id"])) == null || ItemCount(u, 5, Num(i["item_id"])) < Num(i["cnt"])) throw new ApiError(40003);
		PayCoin(u, (c.Level - 1) * 100 + Math.Min(TotalLuck(c), 100) * 1000L + mats.Sum(m => Math.Min(TotalLuck(m), 100) * 1000L + 100) + items.Sum(i => Num(i["cnt"]) * 100));

		long attr = Base(c.CharId, "attr"), group = Base(c.CharId, "group_id");
		double exp = mats.Sum(m => Base(m.CharId, "comp_exp") * (Base(m.CharId, "attr") == attr ? 1.5 : 1));
		foreach (JToken i in items)
		{
			JObject row = Row("buildup_items", Num(i["item_id"]));
			exp += Num(row["base"]["exp"]) * Num(i["cnt"]) * (Num(row["base"]["attr"]) == attr ? 1.5 : 1);
			Give(u, 5, Num(i["item_id"]), -(int)Num(i["cnt"]));
		}
		bool great = Rng.Next(100) < (int)Rules["great_success_percent"];
		AddUnitExp(c, (long)(great ? exp * 1.5 : exp));

		JObject rarity = Rarity(c.CharId), chara = (JObject)Chara(c.CharId)["base"];
		int luckMax = (int)Num(rarity["luck_max"]);
		foreach (Unit m in mats.Where(m => Base(m.CharId, "group_id") == group))
		{
			int luck = c.Luck + m.Luck + m.ExtendLuck;
			c.Luck = Math.Min(luck, luckMax);
			c.ExtendLuck = (int)Math.Min(c.ExtendLuck + luck - c.Luck, Num(rarity["extend_luck_max"]));
			if (c.Luck >= luckMax && c.BonusLuck == 0) c.BonusLuck = (int)Num(rarity["bonus_luck"]);
			c.ExtHp = (int)Math.Min(c.ExtHp + m.ExtHp / 1000 * 1000, Num(chara["ext_life_max"]));
			c.ExtAtk = (int)Math.Min(c.ExtAtk + m.ExtAtk / 1000 * 1000, Num(chara["ext_atk_max"]));
			c.ExtSpd = (int)Math.Min(c.ExtSpd + m.ExtSpd / 1000 * 1000, Num(chara["ext_spd_max"]));
		}
		u.Units.RemoveAll(mats.Contains);
		JObject reply = UserAndChars(u);
		reply["great_success"] = great ? 1 : 0;
		return reply;
	}

	/// <summary>Checks and takes evolution items ([{item_id, cnt}], item type 6) and coins, then turns the unit into the next character at level 1.</summary>
	static void Transform(User u, Unit c, JToken rule, IEnumerable<JToken> items)
	{
		foreach (JToken i in items) if (ItemCount(u, 6, Num(i["item_id"])) < Num(i["cnt"])) throw new ApiError(40003);
		PayCoin(u, Num(rule["coin"]));
		foreach (JToken i in items) Give(u, 6, Num(i["item_id"]), -(int)Num(i["cnt"]));
		c.CharId = (int)Num(rule["char_id"]);
		c.Level = 1;
		c.Exp = 0;
		u.Seen.Add(c.CharId);
	}

	static JToken Rule(Unit c, string list, Req r)
	{
		JToken rule = (Chara(c.CharId)[list] ?? new JArray()).FirstOrDefault(e => Num(e["char_id"]) == r.L("next_char_id") && Num(e["pattern_id"]) == r.L("pattern_id"));
		if (rule == null) throw new ApiError(10006);
		return rule;
	}

	/// <summary>Evolution by the character's "evolutions" entry; the unit must be at its last level.</summary>
	[Api("/char/evolve")]
	static JObject CharEvolve(Req r)
	{
		Unit c = OwnUnit(r.User, r.L("user_char_id"));
		JToken rule = Rule(c, "evolutions", r);
		if (c.Level < ExpSteps(c.CharId).Length) throw new ApiError(10006);
		Transform(r.User, c, rule, rule["materials"] ?? new JArray());
		return UserAndChars(r.User);
	}

	/// <summary>Mutation by the character's "mutations" entry: its material units ([{char_id, cnt}]) come from the units sent, its items from the user's.</summary>
	[Api("/char/mutate")]
	static JObject CharMutate(Req r)
	{
		User u = r.User;
		Unit c = OwnUnit(u, r.L("user_char_id"));
		JToken rule = Rule(c, "mutations", r);
		List<Unit> sent = Materials(u, r.Ids("material_user_char_ids"), c.Id), used = new List<Unit>();
		foreach (JToken need in rule["materials"] ?? new JArray())
		{
			List<Unit> fit = sent.Where(m => m.CharId == Num(need["char_id"]) && !used.Contains(m)).Take((int)Num(need["cnt"])).ToList();
			if (fit.Count < Num(need["cnt"])) throw new ApiError(10006);
			used.AddRange(fit);
		}
		Transform(u, c, rule, rule["material_items"] ?? new JArray());
		u.Units.RemoveAll(used.Contains);
		return UserAndChars(u);
	}

	/// <summary>server.json's char_exchanges (the client's exchange patterns): materials of the rarity or more (as the list offers them), each of luck_one or more, together luck_sum or more, at most max_materials, for cnt units of char_id.</summary>
	[Api("/char/exchange")]
	static JObject CharExchange(Req r)
	{
		User u = r.User;
		JToken ex = Rules["char_exchanges"].FirstOrDefault(e => Num(e["id"]) == r.L("char_exchange_id"));
		if (ex == null) throw new ApiError(10006);
		List<Unit> mats = Materials(u, r.Ids("material_user_char_ids"), 0);
		if (mats.Count == 0 || mats.Count > Num(ex["max_materials"]) || mats.Any(m => Rare(m.CharId) < Num(ex["rarity"]) || TotalLuck(m) < Num(ex["luck_one"]))
			|| mats.Sum(TotalLuck) < Num(ex["luck_sum"])) throw new ApiError(10006);
		u.Units.RemoveAll(mats.Contains);
		Give(u, 4, Num(ex["char_id"]), (int)Num(ex["cnt"]));
		return UserAndChars(u);
	}

	/// <summary>Each unit sold brings its character's price in coins.</summary>
	[Api("/char/sell")]
	static JObject CharSell(Req r)
	{
		List<Unit> sold = Materials(r.User, r.Ids("user_char_ids"), 0);
		if (sold.Count == 0) throw new ApiError(10006);
		r.User.Coin += sold.Sum(c => Base(c.CharId, "price"));
		r.User.Units.RemoveAll(sold.Contains);
		return UserAndChars(r.User);
	}

	/// <summary>evolution_items: require_cnt of the item for one of its exchange_id.</summary>
	[Api("/item/exchange")]
	static JObject ItemExchange(Req r)
	{
		JObject row = Row("evolution_items", r.L("evolution_item_id"));
		JToken ex = row == null ? null : row["exchange"];
		if (ex == null) throw new ApiError(10006);
		if (ItemCount(r.User, 6, Num(row["id"])) < Num(ex["require_cnt"])) throw new ApiError(40003);
		Give(r.User, 6, Num(row["id"]), -(int)Num(ex["require_cnt"]));
		Give(r.User, 6, Num(ex["exchange_id"]), 1);
		return new JObject { ["user"] = UserJson(r.User) };
	}

	/// <summary>
	/// A product of server.json's gacha_lineups: pays consume_item_cnt x count of its consume item (type 1 orbs, 2 coins, else the
	/// user's items such as tickets), then draws quantity x count characters from the line-up's "chars" by weight.
	/// </summary>
	[Api("/gacha/play")]
	static JObject GachaPlay(Req r)
	{
		User u = r.User;
		JToken lineup = Rules["gacha_lineups"].FirstOrDefault(l => l["gacha_products"].Any(p => Num(p["id"]) == r.L("gacha_product_id")));
		if (lineup == null) throw new ApiError(10006);
		JToken product = lineup["gacha_products"].First(p => Num(p["id"]) == r.L("gacha_product_id"));
		int count = Math.Max(1, r.I("count")), cost = (int)Num(product["consume_item_cnt"]) * count, type = (int)Num(product["consume_item_type"]);
		if (type == 1) PayMoney(u, cost);
		else if (type == 2) PayCoin(u, cost);
		else Give(u, type, Num(product["consume_item_id"]), -cost);
		List<Unit> got = new List<Unit>();
		for (int i = 0; i < (int)Num(product["quantity"]) * count; i++) got.Add(AddUnit(u, (int)Num(Draw(lineup["chars"].ToList(), c => Num(c["weight"]))["char_id"])));
		JObject reply = UserAndChars(u);
		reply["get_user_char_ids"] = new JArray(got.Select(c => c.Id));
		reply["get_user_items"] = new JArray();   // non-character draws only; the result view lists these beside get_user_char_ids
		reply["bonus_rewards"] = new JArray();
		return reply;
	}
}
