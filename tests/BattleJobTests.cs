// The battle's jobs: the served hard stage's map builds each gimmick the code builds from a map and the treasure boxes a
// beaten enemy drops, whose coins reach the counters; the quest run pays the crystals it rolled and refuses a continue without orbs; the pause window keeps
// the battle paused after a tutorial.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static appNetworkElement;

public class BattleJobTests : IClassFixture<HomeJobServer>
{
	readonly HomeJobServer m_Server;

	public BattleJobTests(HomeJobServer server) { m_Server = server; }

	/// <summary>The game scene's tables and managers as the battle view's load sets them up, with the hard stage's map.</summary>
	internal static appStageSetting LoadHardStage()
	{
		StageTests.LoadBattleTables();
		appGimmickParam.Initialize();
		Assert.Null(appGimmickParam.DecodeSetting(StageTests.Table("packs", "pack_settings", "gimmick_settings.txt")));
		Assert.Null(appGimmickParam.DecodeParam(StageTests.Table("masters", "gimmicks.json")));

		appObjectLayer.Create();
		new GameObject("appCharaManager").AddComponent<appCharaManager>().Initialize();
		new GameObject("appGimmickManager").AddComponent<appGimmickManager>().Initialize();
		new GameObject("appTeamManager").AddComponent<appTeamManager>().Initialize();
		appCommon.instance.battleInfo.Initialize();
		appTeam team = appTeamManager.localTeam;
		team.SetResource(MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(HomeJobServer.Data, "stages", "620001.json"))));
		team.LoadMap("69000002", false);
		team.LoadAreaMapAll(false);
		team.SetupAreaMap();
		return team.stageSetting;
	}

	[Fact]
	public void HardStageMapBuildsEachGimmickAndTheDroppedBoxes()
	{
		appStageSetting stage = LoadHardStage();
		var kinds = new[] { typeof(appGimmickTreasureBox), typeof(appGimmickBomb), typeof(appGimmickLauncher), typeof(appGimmickLauncherCannon),
			typeof(appGimmickSerialLauncher), typeof(appGimmickGenerator), typeof(appGimmick) };
		for (int i = 0; i < kinds.Length; i++) Assert.Equal(kinds[i], stage.FindElement(i == 1 ? 1 : 0, "g000" + (i + 1)).GetClassType());   // the bomb waits in the boss area
		Assert.True(stage.FindElement(0, "g0007").IsOption(appObjectElement.OPTION_CHECKPOINT));
		// The boxes appObject.CreateDropItem makes for a beaten enemy.
		foreach (string box in new[] { "23100004", "23100104" })
			Assert.True(stage.GetAreaInfo(0).CreateElementGimmick("box", 1, box, Vector3.zero, null).isTreasureBox);
	}

	/// <summary>A beaten enemy's box opens on its dead clip's action event and its coins reach the battle's counters.</summary>
	[Fact]
	public void DroppedBoxOpensAndItsCoinsReachTheCounters()
	{
		appStageSetting stage = LoadHardStage();
		sysMonoSingleton<sysSecurityLog>.instance.Initialize();   // as the game scene does
		GameObject drops = new GameObject("appDropItemManager");
		drops.AddComponent<appDropParamBehavior>();
		drops.AddComponent<appDropItemManager>().m_Prefabs = new[] { "L", "M", "S" }.Select(k => { GameObject m = new GameObject(k); m.AddComponent<UISprite>(); return m; }).ToArray();
		appGimmickElement box = stage.GetAreaInfo(0).CreateElementGimmick("box", 1, "23100004", Vector3.zero, null);
		box.Instantiate(true);
		Assert.True(TestUtil.Frames(() => box.GetOwner() is appGimmickTreasureBox));
		((appGimmickTreasureBox)box.GetOwner()).SetDropParam(new appObjectData.DropBase.Item { type = appCommonParam.ItemType.COIN, cnt = 50 });
		((appGimmickTreasureBox)box.GetOwner()).SetAutoOpen(true);
		Assert.True(TestUtil.Frames(() => appCommon.instance.battleInfo.coinDisp == 50), "coins " + appCommon.instance.battleInfo.coinReg + "/" + appCommon.instance.battleInfo.coinDisp);
	}

	/// <summary>The pause window holds the battle (its objects' pause and the clock) until Resume, and Resume releases it.</summary>
	[Fact]
	public void PauseHoldsTheBattleUntilResumed()
	{
		LoadHardStage();
		sysScene scene = sysSceneManager.instance.current;
		scene.viewController.eventPause = false;   // as the game scene's idle state has it
		appGameWindowView pause = new appGameWindowView("pause", appGameWindowView.WINDOW_TYPE.PAUSE);
		scene.viewController.Push("pause", pause);
		Assert.True(TestUtil.Frames(() => pause.isOpened), "pause not opened; " + Player.Screen());
		TestUtil.Frames(() => false, 2.5);
		Assert.Same(pause, scene.viewController.GetCurrentView<appGameWindowView>());
		Assert.True(sysPauseProc.Default.isPaused, "objects not paused");
		Assert.True(appCommon.instance.battleInfo.isPause, "clock not paused");

		UICamera.Tap(Player.Find("PResume"));
		Assert.True(TestUtil.Frames(() => !appCommon.instance.battleInfo.isPause), "not resumed; " + Player.Screen());
		Assert.False(sysPauseProc.Default.isPaused);
	}

	void Fresh() { TestUtil.ResetEngine(); appNetwork.ChangeHostApi(m_Server.Url); }

	/// <summary>A continue pays an orb each; with none left the server answers the shortage the battle turns to the shop.</summary>
	[Fact]
	public void ContinuePaysOrbsUntilNoneAreLeft()
	{
		Fresh();
		DataUser user = NetworkTests.Login(NetworkTests.Signup("Player"));
		appNetElm_QuestStart.Response start;
		long runId = StartQuest(61000101, out start);
		int orbs = user.totalMoney;
		for (int i = 1; i <= orbs; i++)
			Assert.Equal(orbs - i, TestUtil.Call<appNetElm_QuestContinue.Response>(new appNetElm_QuestContinue(
				new appNetElm_QuestContinue.Request { user_quest_id = runId, continue_cnt = i })).user.totalMoney);
		var api = new appNetElm_QuestContinue(new appNetElm_QuestContinue.Request { user_quest_id = runId, continue_cnt = orbs + 1 });
		appNetwork.instance.RequestAdd(api);
		Assert.True(TestUtil.Frames(() => api.IsSuccess || api.IsError));
		Assert.Equal(appNetwork.ResultStatus.MONEY_INSUFFICIENT, api.GetResponse<ResponseCommon>().resultStatus);
	}

	/// <summary>After the normal stage's clear the hard quest runs on its gimmick map; its run rolls crystals and the finish pays those picked up.</summary>
	[Fact]
	public void HardQuestOpensAfterTheNormalClearAndPaysItsCrystals()
	{
		Fresh();
		NetworkTests.Login(NetworkTests.Signup("Player"));
		appNetElm_QuestStart.Response start;
		int units = Finish(StartQuest(61000101, out start), 0).user_chars.Length;

		long runId = StartQuest(62000101, out start);
		Assert.Equal(69000002, start.map_id);
		Assert.Equal(3, start.crystal_cnt);
		Assert.Equal(3, start.crystal_items.Length);
		appNetElm_QuestFinish.Response finish = Finish(runId, 2);
		Assert.Equal(2, finish.got_bonuses.crystal.Length);
		Assert.Equal(units + 2, finish.user_chars.Length);   // each crystal holds one of the stage's units
	}

	static appNetElm_QuestFinish.Response Finish(long runId, int crystals)
	{
		sysMonoSingleton<sysSecurityLog>.instance.Initialize();   // as the game scene does
		return TestUtil.Call<appNetElm_QuestFinish.Response>(new appNetElm_QuestFinish(new appNetElm_QuestFinish.Request
		{
			user_quest_id = runId, status = appNetElm_QuestFinish.Request.FinishStatus.CLEAR, crystal_cnt = crystals,
		}));
	}

	static long StartQuest(uint questId, out appNetElm_QuestStart.Response start)
	{
		var prepare = new appNetElm_QuestPrepare.Request { quest_id = questId };
		long runId = TestUtil.Call<appNetElm_QuestPrepare.Response>(new appNetElm_QuestPrepare(prepare)).user_quest_id;
		start = TestUtil.Call<appNetElm_QuestStart.Response>(new appNetElm_QuestStart(new appNetElm_QuestStart.Request { quest_id = questId, user_quest_id = runId }));
		return runId;
	}
}
