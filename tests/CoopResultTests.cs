// Co-op's result: the result view of a cleared co-op battle of two players as the player drives it,
// its multi-score page naming the player whose blow felled the boss's shared life, its score, reward, rank-up and
// friend pages; the partner the friend page shows gets the friend request, and the last page leaves for home.
using System.IO;
using UnityEngine;
using Xunit;
using static appGameParam.BattleInfo;

public class CoopResultTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public CoopResultTests(GameServerFixture server) { m_Server = server; }

	/// <summary>Touches and taps the page's button, as a player does until the page has played, until the next shows.</summary>
	static void Next(string button, string next, appGameResultWindowView view)
	{
		int frame = 0;
		Assert.True(TestUtil.Frames(() =>
		{
			if (Player.Find(next) != null) return true;
			if (++frame % 10 != 0) return false;
			Touch();
			GameObject b = Player.Find(button);
			if (b != null && b.GetComponent<UIButton>().isEnabled && view.isInput) UICamera.Tap(b);
			return false;
		}, 30), next + " not shown; " + Player.Screen());
	}

	static void Touch()
	{
		EngineHost.SetTouch(0, TouchPhase.Began, Vector2.zero);
		EngineHost.Frame(1f / 30f);
		EngineHost.SetTouch(0, TouchPhase.Ended, Vector2.zero);
		EngineHost.Frame(1f / 30f);
	}

	[Fact]
	public void PagesLeadThroughTheFriendRequestToHome()
	{
		StageTests.LoadBattleTables();   // a fresh engine and scene with the units' tables
		appNetwork.ChangeHostApi(m_Server.Url);
		sysScene scene = sysSceneManager.instance.current;
		appUIAtlasContainer.Create();
		scene.viewController.eventPause = false;
		appNetworkElement.DataUser guest = NetworkTests.Login(NetworkTests.Signup("Guest"));
		appNetworkElement.DataUser host = NetworkTests.Login(NetworkTests.Signup("Host"));
		appAsset.instance.StartDownloadAll();
		Assert.True(TestUtil.Frames(() => !appAsset.instance.IsBusy(), 120), "no download");

		// The co-op battle's end: the local team and the partner's, both with a result, and the rank the quest raised.
		appObjectLayer.Create();
		new GameObject("appCharaManager").AddComponent<appCharaManager>().Initialize();
		appCommon.instance.playerDesc.Clear();
		appCommon.instance.playerDesc.Add(0, 1, "10100101", host.leader_user_char_id, true);
		new GameObject("appTeamManager").AddComponent<appTeamManager>().Initialize();
		appTeamManager.instance.AddTeam(1, true, "Guest", 1, guest.id, appCommon.instance.playerDesc);
		// The host's lane: its boss, once up, falls to the guest's (player 1's) blow through the shared life.
		appGameParam.BattleInfo info = appCommon.instance.battleInfo;
		info.isMultiPlay = info.isHostPlayer = true;   // as the host's appGameMultiView sets them
		Assert.Null(appBossParam.DecodeSetting(StageTests.Table("packs", "pack_bosssettings", "boss_settings.txt")));   // the download cleared them
		Assert.Null(appBossParam.DecodeParam(StageTests.Table("masters", "bosses.json")));
		appTeam team = appTeamManager.localTeam;
		team.SetResource(MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(GameServerFixture.Data, "stages", "610001.json"))));
		team.LoadMap("69000001", false);
		team.LoadAreaMapAll(false);
		team.SetupAreaMap();
		new GameObject("appBattleEvent").AddComponent<appBattleEvent>();   // as the game scene has it
		appObjectElement boss = team.stageSetting.FindElement(1, "b0001");
		boss.Instantiate(true);
		Assert.True(TestUtil.Frames(() => boss.IsOption(appObjectElement.OPTION_MULTILIFE)), "boss not up");
		boss.SetLife(1, 0f, false);
		info.Result(team.stageSetting.GetAreaInfo(1).GetLastAttacker(), new[] { new PlayerResult { id = 0 }, new PlayerResult { id = 1 } });
		appCommon.instance.valueList.SetField("multi", true);
		appPlayerPrefs.prePlayerRank = host.rank;
		host.rank++;
		appPlayerPrefs.playerData = host;

		appGameResultWindowView result = new appGameResultWindowView("result");
		scene.viewController.Push("result", result);
		Assert.True(TestUtil.Frames(() => Player.Find("ResultLogNoDeath/Player02NoDeath") != null && Player.Find("ResultLogNoDeath/Player03NoDeath") == null, 30), "no details; " + Player.Screen());   // a row for each player
		GameObject finisher = Player.Find("ResultLogBossFinished/Name2");   // the boss-finish row names the guest, not a draw
		Assert.True(finisher != null && Player.Find("ResultLogBossFinished/Draw") == null, Player.Screen());
		Assert.Equal("Player 2", finisher.GetComponent<UILabel>().text);
		Next("Btn_ResultMultiScoreNext", "Btn_ScoreBg", result);
		Next("Btn_ScoreBg", "Btn_RewardDetailNext", result);
		Next("Btn_RewardDetailNext", "RankUpNumberAfterLabel", result);
		Assert.Equal((host.rank - 1) + ">" + host.rank, Player.Find("RankUpNumberBeforeLabel").GetComponent<UILabel>().text + ">" + Player.Find("RankUpNumberAfterLabel").GetComponent<UILabel>().text);
		Next("Btn_RankUpBg", "Btn_FriendRequestNext", result);
		Assert.Equal("Guest", Player.Find("FriendRequestCharaIcon01/CharaIcon/UserNameLabel").GetComponent<UILabel>().text);
		Next("FriendRequestCharaIcon01/Btn_FriendRequest", "SingleButton", result);   // the request sent
		Assert.True(TestUtil.Frames(() => { GameObject ok = Player.Find("SingleButton"); if (ok != null) UICamera.Tap(ok); return ok == null; }));
		Next("Btn_FriendRequestNext", "NGUILoading(Clone)", result);
		Assert.Equal("end", result.state.GetCurrentStateName());   // its notice check, then the home scene
	}
}
