// The game server stand-in: orbs (purchase check, spending, age limits, refund token) and the directory of open co-op rooms.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

static partial class Server
{
	/// <summary>No store can vouch for a receipt here (the store stand-in pays nothing), so every purchase is refused (state 3, fatal) and nothing is credited.</summary>
	[Api("/money/purchase")]
	static JObject MoneyPurchase(Req r) { return new JObject { ["state"] = 3, ["interval"] = 0, ["confirmation_id"] = 0 }; }

	/// <summary>No purchase is ever being confirmed, so any confirmation id is unknown (state 3).</summary>
	[Api("/money/check")]
	static JObject MoneyCheck(Req r) { return new JObject { ["state"] = 3, ["interval"] = 0, ["user"] = UserJson(r.User), ["product_id"] = 0 }; }

	/// <summary>The monthly limit of server.json's money_age_limits for the age group, less what was bought this month (nothing can be).</summary>
	[Api("/money/remaining_amount")]
	static JObject MoneyRemainingAmount(Req r)
	{
		JToken limit = Rules["money_age_limits"][r.I("age").ToString()];
		return new JObject { ["limited"] = limit != null, ["remaining"] = limit == null ? 0 : (int)limit };
	}

	/// <summary>A shop item of server.json bought with orbs: "stamina" fills the stamina, "box" adds "value" unit slots (up to max_box).</summary>
	[Api("/money/use")]
	static JObject MoneyUse(Req r)
	{
		User u = r.User;
		JToken item = Rules["shop_items"].FirstOrDefault(s => Num(s["id"]) == r.L("shop_item_id"));
		if (item == null) throw new ApiError(10006);
		if ((string)item["effect"] == "stamina")
		{
			if (Stamina(u) >= StaminaMax(u)) throw new ApiError(40002);
			PayMoney(u, (int)item["cost"]);
			u.StaminaRecoverAt = Now;
		}
		else
		{
			if (u.MaxCharSlot + (int)item["value"] > (int)Rules["max_box"]) throw new ApiError(10006);
			PayMoney(u, (int)item["cost"]);
			u.MaxCharSlot += (int)item["value"];
		}
		return new JObject { ["user"] = UserJson(u) };
	}

	[Api("/money/refund_token")]
	static JObject MoneyRefundToken(Req r) { return new JObject { ["refund_token"] = Guid.NewGuid().ToString("N") }; }

	// ---- co-op rooms: the Photon server stand-in holds the rooms, this directory only lists them ----

	/// <summary>The Photon server stand-in on this machine, at the port given with --photon-port.</summary>
	[Api("/matching/hosts")]
	static JObject MatchingHosts(Req r)
	{
		return new JObject { ["host"] = new JObject { ["hostname"] = "127.0.0.1", ["tcp_port"] = s_PhotonPort, ["udp_port"] = s_PhotonPort } };
	}

	[Api("/matching/register")]
	static JObject MatchingRegister(Req r)
	{
		OwnUnit(r.User, r.L("user_char_id"));
		double lat, lon;
		double.TryParse(r.S("latitude"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lat);
		double.TryParse(r.S("longitude"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lon);
		r.User.Room = new Room
		{
			Hostname = r.S("hostname"), RoomId = r.S("room_id"), Passcode = r.S("passcode"), QuestId = r.L("quest_id"),
			UnitId = r.L("user_char_id"), LuckUnitId = r.L("team_luck_user_char_id"), Lat = lat, Lon = lon, At = Now,
		};
		return new JObject();
	}

	[Api("/matching/sustain")]
	static JObject MatchingSustain(Req r)
	{
		if (r.User.Room == null) throw new ApiError(10006);
		r.User.Room.At = Now;
		return new JObject();
	}

	[Api("/matching/close")]
	static JObject MatchingClose(Req r)
	{
		r.User.Room = null;
		return new JObject();
	}

	/// <summary>Other users' rooms kept alive within room_ttl_sec whose passcode is the one asked, the nearest first.</summary>
	[Api("/matching/list")]
	static JObject MatchingList(Req r)
	{
		double lat, lon;
		double.TryParse(r.S("latitude"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lat);
		double.TryParse(r.S("longitude"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lon);
		string pass = r.S("passcode");
		var open = ById.Values.Where(x => x != r.User && x.Room != null && Now - x.Room.At <= (long)Rules["room_ttl_sec"] && x.Room.Passcode == pass)
			.OrderBy(x => (x.Room.Lat - lat) * (x.Room.Lat - lat) + (x.Room.Lon - lon) * (x.Room.Lon - lon));
		return new JObject
		{
			["matching_hosts"] = new JArray(open.Select(x =>
			{
				Unit unit = x.Units.FirstOrDefault(c => c.Id == x.Room.UnitId), luck = x.Units.FirstOrDefault(c => c.Id == x.Room.LuckUnitId) ?? unit;
				return new JObject
				{
					["host_user"] = Summary(x), ["user_char"] = CharJson(unit),
					["team_luck"] = new JObject { ["luck"] = luck == null ? 0 : luck.Luck, ["bonus_luck"] = luck == null ? 0 : luck.BonusLuck, ["extend_luck"] = luck == null ? 0 : luck.ExtendLuck },
					["quest_id"] = x.Room.QuestId, ["hostname"] = x.Room.Hostname, ["room_id"] = x.Room.RoomId,
				};
			})),
		};
	}
}
