// The battle's result job through the result view as the player drives it, on a quest the game server stand-in ran: the
// crystal's unit and the drops listed, the new unit window for a unit first got, the boss's material, and the rank-up page.
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static appNetworkElement;

public class BattleResultTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public BattleResultTests(GameServerFixture server) { m_Server = server; }

	static IList Table(params string[] path) { return StageTests.Table(path); }

	static void Touch()
	{
		EngineHost.SetTouch(0, TouchPhase.Began, Vector2.zero);
		EngineHost.Frame(1f / 30f);
		EngineHost.SetTouch(0, TouchPhase.Ended, Vector2.zero);
		EngineHost.Frame(1f / 30f);
	}

	const string Page = "Panel_ResultWindow(Clone)/ResultRewardDetail/RewardDetailWindow/";

	// A new player clears the second quest picking up its crystal and the drops the start rolled; the result lists the crystal's
	// unit first, opens the new unit window for it, hides the ribbon of a plain drop, shows the boss's material with its count,
	// and the rank-up page shows the rank before and the server's rank after.
	[Fact]
	public void ResultListsTheRewardsOpensTheNewUnitAndShowsTheRankUp()
	{
		TestUtil.ResetEngine();
		appNetwork.ChangeHostApi(m_Server.Url);
		sysScene scene = TestUtil.LoadScene("empty");
		appCommon.CreateInstance();
		appUIAtlasContainer.Create();
		scene.viewController.eventPause = false;
		NetworkTests.Login(NetworkTests.Signup("Player"));
		appAsset.instance.StartDownloadAll();   // the download list, which names the units' models the new unit window loads
		TestUtil.Frames(() => false, 0.5);
		Assert.True(TestUtil.Frames(() => !appAsset.instance.IsBusy(), 30), "no download list");
		appCharaParam.Initialize();
		Assert.Null(appCharaParam.DecodeSetting(Table("packs", "pack_settings", "chara_settings.txt")));
		Assert.Null(appCharaParam.DecodeParam(Table("masters", "charas.json")));
		Assert.Null(appRarityParam.Decode(Table("masters", "rarity_tbl.json")));
		Assert.Null(appItemParam.DecodeBuildupParam(Table("masters", "buildup_items.json")));
		Assert.Null(appItemParam.DecodeEvolutionParam(Table("masters", "evolution_items.json")));
		Assert.Null(appMessageParam.Decode((IDictionary)MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(GameServerFixture.Data, "packs", "pack_messages", "message.txt")))));

		// The quest run as the battle sends it: every box the start rolled picked up, its crystal among them.
		const uint quest = 61000102;
		long run = TestUtil.Call<appNetElm_QuestPrepare.Response>(new appNetElm_QuestPrepare(new appNetElm_QuestPrepare.Request { quest_id = quest })).user_quest_id;
		appNetElm_QuestStart.Response start = TestUtil.Call<appNetElm_QuestStart.Response>(new appNetElm_QuestStart(new appNetElm_QuestStart.Request { quest_id = quest, user_quest_id = run }));
		appPlayerPrefs.prePlayerRank = appPlayerPrefs.playerData.rank;
		sysMonoSingleton<sysSecurityLog>.instance.Initialize();   // as the game scene does
		foreach (DataDropBox box in start.drops.SelectMany(d => d.boxes)) appCommon.instance.battleInfo.AddDropItemData(box);
		appNetElm_QuestFinish.Response finish = TestUtil.Call<appNetElm_QuestFinish.Response>(new appNetElm_QuestFinish(new appNetElm_QuestFinish.Request
		{
			user_quest_id = run, status = appNetElm_QuestFinish.Request.FinishStatus.CLEAR, crystal_cnt = start.crystal_cnt,
			drop_items = appCommon.instance.battleInfo.getItems,
		}));
		// As the battle view takes the finish's answer.
		appPlayerPrefs.playerData = finish.user;
		appPlayerPrefs.questExp = finish.experience;
		appPlayerPrefs.gotBonus = finish.got_bonuses;
		appPlayerPrefs.SetCharaData(finish.user_chars);
		int unit = Assert.Single(finish.got_bonuses.crystal).item_id;
		Assert.Contains(finish.user_chars, c => c.char_id == unit);   // the crystal picked up holds one of the stage's units, paid as a unit

		appGameResultWindowView result = new appGameResultWindowView("result");
		scene.viewController.Push("result", result);
		Assert.True(TestUtil.Frames(() => result.isOpened, 20), Player.Screen());
		TestUtil.Frames(() => false, 2);
		UICamera.Tap(Player.Find("Btn_ScoreBg"));
		Assert.True(TestUtil.Frames(() => scene.viewController.GetLayer("newUnit") != null, 20), "no new unit window; " + Player.Screen());
		Assert.True(TestUtil.Frames(() => { Touch(); return scene.viewController.GetLayer("newUnit") == null; }, 20), Player.Screen());
		Assert.True(TestUtil.Frames(() => { Touch(); return scene.viewController.GetLayer("stageComplete") == null && Player.Find(Page + "Btn_RewardDetailNext").GetComponent<UIButton>().isEnabled; }, 20), Player.Screen());

		Assert.False(appPlayerPrefs.IsFirstGet(unit));   // the new unit window closed for the crystal's unit
		Assert.Equal("Lv.1", Player.Find(Page + "GridReards/Items01/Chara/LvLabel").GetComponent<UILabel>().text);
		Assert.NotNull(Player.Find(Page + "GridReards/Items02/Item"));
		Assert.Null(Player.Find(Page + "GridReards/Items02/Ribbon"));
		Assert.Equal("Evolution Seed", Player.Find(Page + "RewardTitle/Item01/ItemName").GetComponent<UILabel>().text);
		Assert.Equal("1", Player.Find(Page + "RewardTitle/Item01/Label").GetComponent<UILabel>().text);

		UICamera.Tap(Player.Find(Page + "Btn_RewardDetailNext"));
		Assert.True(TestUtil.Frames(() => Player.Find("RankUpNumberAfterLabel") != null, 20), Player.Screen());
		Assert.Equal(appPlayerPrefs.prePlayerRank.ToString(), Player.Find("RankUpNumberBeforeLabel").GetComponent<UILabel>().text);
		Assert.Equal(finish.user.rank.ToString(), Player.Find("RankUpNumberAfterLabel").GetComponent<UILabel>().text);
		Assert.True(finish.user.rank > appPlayerPrefs.prePlayerRank);
	}
}
