// The game server stand-in: the quest run (prepare, start, continue, finish, resume) worked out from the stages table and the stage maps.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

static partial class Server
{
	static Run OwnRun(User u, long id)
	{
		Run run;
		if (!u.Runs.TryGetValue(id, out run)) throw new ApiError(10006);
		return run;
	}

	/// <summary>A run of the quest; the stage's openCond stages must be cleared and the quest's stamina ("stmn") at hand.</summary>
	[Api("/quest/prepare")]
	static JObject QuestPrepare(Req r)
	{
		JObject stage;
		int index;
		JObject quest = Quest(r.L("quest_id"), out stage, out index);
		foreach (JToken need in stage["base"]?["openCond"] ?? new JArray())
		{
			QuestGroup g;
			if (Num(need) != 0 && (!r.User.Quests.TryGetValue(Num(need), out g) || g.ClearFlags == 0)) throw new ApiError(50000);
		}
		if (Stamina(r.User) < (int)Num(quest["stmn"])) throw new ApiError(40001);
		Run run = new Run { Id = NewId(), QuestId = r.L("quest_id"), StageId = Num(stage["id"]), QuestIndex = index, Quest = quest };
		r.User.Runs[run.Id] = run;
		return new JObject { ["user_quest_id"] = run.Id };
	}

	/// <summary>
	/// Takes the stamina, picks the map among the quest's "maps" by weight (a co-op guest gets its host's; a solo run names itself as host), and rolls the drops of
	/// the map: each box of an element's "drop" list appears with its "prob" percent and holds one of its items drawn by weight;
	/// the crystals (type 9) and crystal shards (8) among them are also counted out as the run's crystals, each crystal holding an item (crystal_items).
	/// </summary>
	[Api("/quest/start")]
	static JObject QuestStart(Req r)
	{
		User u = r.User;
		Run run = OwnRun(u, r.L("user_quest_id"));
		if (run.Finished != null || run.QuestId != r.L("quest_id")) throw new ApiError(10006);
		if (!run.Started) TakeStamina(u, (int)Num(run.Quest["stmn"]));
		run.Started = true;
		run.HostRunId = r.L("host_user_quest_id");
		Run host = run.HostRunId == 0 || run.HostRunId == run.Id ? null : ById.Values.SelectMany(x => x.Runs.Values).FirstOrDefault(x => x.Id == run.HostRunId);
		run.MapId = host != null ? host.MapId : Num(Draw(run.Quest["maps"].ToList(), m => Num(m["weight"]))["map_id"]);
		run.Party = r.A("parties").Where(p => Num(p["user_id"]) == u.Id).SelectMany(p => p["user_chars"] ?? new JArray()).Select(c => Num(c["id"])).ToList();
		if (run.Party.Count == 0) run.Party.Add(u.LeaderCharId);

		JObject map, stage;
		int index;
		Quest(run.QuestId, out stage, out index);
		JArray areas = Maps.TryGetValue(run.MapId, out map) ? (JArray)map["areas"] : new JArray();
		JArray drops = new JArray();
		run.Planned.Clear();
		foreach (JToken area in areas)
			foreach (JToken e in area["elements"] ?? new JArray())
			{
				JArray boxes = new JArray();
				foreach (JToken box in e["drop"] ?? new JArray())
				{
					if (Rng.Next(100) >= (int)Num(box["prob"])) continue;
					JToken pick = Draw(box["items"].ToList(), i => Num(i["weight"]));
					JObject item = ItemJson((int)Num(pick["item_type"]), Num(pick["item_id"]), (int)Num(pick["cnt"]));
					run.Planned.Add(item);
					boxes.Add(new JObject { ["type"] = box["type"], ["area"] = box["area"], ["rank"] = box["rank"], ["item"] = item });
				}
				if (boxes.Count > 0) drops.Add(new JObject { ["block_id"] = area["id"], ["guid"] = e["guid"], ["boxes"] = boxes });
			}
		run.Crystals = Crystals(run, stage);
		return new JObject
		{
			["user"] = UserJson(u), ["user_quest_id"] = run.Id, ["map_id"] = run.MapId,
			["weather"] = new JObject { ["type"] = r.I("weather_type"), ["block_ids"] = r.I("weather_type") > 0 ? new JArray(areas.Select(a => a["id"])) : new JArray() },
			["drops"] = drops, ["crystal_cnt"] = run.Crystals.Count, ["s_val"] = 0,
			["crystal_piece_cnt"] = run.Planned.Where(p => Num(p["item_type"]) == 8).Sum(p => Num(p["cnt"])),
			["crystal_items"] = new JArray(run.Crystals),
		};
	}

	/// <summary>What each crystal (item type 9) of the start's drops holds: one of the stage's units (its base "charas"), drawn evenly.</summary>
	static List<JObject> Crystals(Run run, JObject stage)
	{
		List<JToken> units = (stage["base"]?["charas"] ?? new JArray()).ToList();
		return run.Planned.Where(p => Num(p["item_type"]) == 9).SelectMany(p => Enumerable.Range(0, (int)Num(p["cnt"])))
			.Select(i => ItemJson(4, Num(Draw(units, c => 1)), 1)).ToList();
	}

	/// <summary>A continue costs server.json's continue_cost in orbs; continue_cnt must be the next one.</summary>
	[Api("/quest/continue")]
	static JObject QuestContinue(Req r)
	{
		Run run = OwnRun(r.User, r.L("user_quest_id"));
		if (!run.Started || run.Finished != null) throw new ApiError(10006);
		if (r.I("continue_cnt") != run.ContinueCnt + 1) throw new ApiError(50002);
		PayMoney(r.User, (int)Rules["continue_cost"]);
		run.ContinueCnt++;
		return new JObject { ["user"] = UserJson(r.User), ["continue_cnt"] = run.ContinueCnt };
	}

	/// <summary>
	/// On a clear (status 10): the quest's "exp" to the user and to each unit of the party, its "coin" to the user, the dropped items
	/// the start had rolled, the items held by as many of its crystals as "crystal_cnt" says, the quest's bit in the stage's clear_flags, the best time, and the stage's "rewards" on its first clear.
	/// Game over (11) and retire (12) give nothing. A second finish of the run gets 10008 and the first reply.
	/// </summary>
	[Api("/quest/finish")]
	static JObject QuestFinish(Req r)
	{
		User u = r.User;
		Run run = OwnRun(u, r.L("user_quest_id"));
		if (run.Finished != null) throw new ApiError(10008, run.Finished);
		if (!run.Started) throw new ApiError(10006);
		JObject stage;
		int index;
		Quest(run.QuestId, out stage, out index);
		QuestGroup group;
		if (!u.Quests.TryGetValue(run.StageId, out group)) group = new QuestGroup { StageId = run.StageId };
		JArray got = new JArray(), complete = new JArray(), crystals = new JArray();
		long exp = 0;
		float clearTime = (float)(r.Body["clear_time"] ?? 0f);
		if (r.I("status") == 10)
		{
			exp = Num(run.Quest["exp"]);
			AddUserExp(u, exp);
			foreach (long id in run.Party) { Unit c = u.Units.FirstOrDefault(x => x.Id == id); if (c != null) AddUnitExp(c, exp); }
			u.Coin += Num(run.Quest["coin"]);
			List<JObject> left = run.Planned.Select(p => (JObject)p.DeepClone()).ToList();
			foreach (JToken d in r.A("drop_items"))
			{
				JObject p = left.FirstOrDefault(x => Num(x["item_type"]) == Num(d["item_type"]) && Num(x["item_id"]) == Num(d["item_id"]) && Num(x["cnt"]) > 0);
				if (p == null) continue;
				int cnt = (int)Math.Min(Num(d["cnt"]), Num(p["cnt"]));
				p["cnt"] = Num(p["cnt"]) - cnt;
				Give(u, (int)Num(p["item_type"]), Num(p["item_id"]), cnt);
				got.Add(ItemJson((int)Num(p["item_type"]), Num(p["item_id"]), cnt));
			}
			foreach (JObject c in run.Crystals.Take(r.I("crystal_cnt"))) { Give(u, c); crystals.Add(c.DeepClone()); }
			if (group.ClearFlags == 0)
				foreach (JToken reward in stage["base"]?["rewards"] ?? new JArray()) { Give(u, reward); complete.Add(reward.DeepClone()); }
			group.ClearFlags |= 1L << index;
			u.Quests[run.StageId] = group;
			float best;
			if (clearTime > 0 && (!group.Best.TryGetValue(run.QuestId, out best) || clearTime < best)) group.Best[run.QuestId] = clearTime;
			if (run.HostRunId != 0 || r.A("finish_users").Count > 1) u.MultiQuestCount++;
			int clears;
			u.Clears[run.QuestId] = (u.Clears.TryGetValue(run.QuestId, out clears) ? clears : 0) + 1;
		}
		float bestTime;
		run.Finished = new JObject
		{
			["user"] = UserJson(u), ["user_chars"] = CharsJson(u), ["experience"] = exp, ["user_quest_group"] = QuestGroupJson(group),
			["kizuna_points"] = new JArray(), ["adhoc_bonus_result"] = new JObject(),
			["got_bonuses"] = new JObject
			{
				["normal"] = new JObject(), ["no_continue"] = new JObject(), ["speed_clear"] = new JObject(), ["host"] = new JObject(),
				["kizuna"] = new JArray(), ["crystal"] = crystals, ["crystal_extra"] = new JArray(), ["luck_crystal"] = new JArray(),
				["contribute"] = new JArray(), ["stage_complete"] = complete, ["drop"] = got,
			},
			["best_clear_time"] = group.Best.TryGetValue(run.QuestId, out bestTime) ? bestTime : 0f,
		};
		if (Achieve(u)) run.Finished["notifies"] = new JArray(5);   // the client fetches /achievement/list again
		return run.Finished;
	}

	/// <summary>The quest and map of a run that was started and not finished.</summary>
	[Api("/quest/resume")]
	static JObject QuestResume(Req r)
	{
		Run run = OwnRun(r.User, r.L("user_quest_id"));
		if (!run.Started || run.Finished != null) throw new ApiError(10006);
		return new JObject { ["quest_id"] = run.QuestId, ["map_id"] = run.MapId };
	}
}
