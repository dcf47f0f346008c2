// The battle's jobs: the served hard stage's map builds each gimmick the code builds from a map and the treasure boxes a
// beaten enemy drops, whose coins reach the counters; the pause window keeps the battle paused after a tutorial.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleJobTests
{
	/// <summary>The game scene's tables and managers as the battle view's load sets them up, with a served stage file's map;
	/// managers sets up the scene's other managers the test needs before the team.</summary>
	internal static appTeam LoadStage(string stage, string map, Action managers)
	{
		StageTests.LoadBattleTables();
		appObjectLayer.Create();
		new GameObject("appCharaManager").AddComponent<appCharaManager>().Initialize();
		managers();
		new GameObject("appTeamManager").AddComponent<appTeamManager>().Initialize();
		appCommon.instance.battleInfo.Initialize();
		appTeam team = appTeamManager.localTeam;
		team.SetResource(MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(GameServerFixture.Data, "stages", stage))));
		team.LoadMap(map, false);
		team.LoadAreaMapAll(false);
		team.SetupAreaMap();
		return team;
	}

	/// <summary>The hard stage's map, with its gimmicks' tables and manager.</summary>
	internal static appStageSetting LoadHardStage()
	{
		return LoadStage("620001.json", "69000002", () =>
		{
			appGimmickParam.Initialize();
			Assert.Null(appGimmickParam.DecodeSetting(StageTests.Table("packs", "pack_settings", "gimmick_settings.txt")));
			Assert.Null(appGimmickParam.DecodeParam(StageTests.Table("masters", "gimmicks.json")));
			new GameObject("appGimmickManager").AddComponent<appGimmickManager>().Initialize();
		}).stageSetting;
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

	/// <summary>A gimmick whose data has no model (no "asset") still sets up, so the gimmicks the battle's load waits for
	/// become valid.</summary>
	[Fact]
	public void GimmickWithoutModelSetsUp()
	{
		appStageSetting stage = LoadHardStage();
		Assert.Null(appGimmickParam.DecodeSetting((System.Collections.IList)MiniJSON.Json.Deserialize("[{\"id\": 23700002, \"base\": {\"class\": \"\", \"gambit\": \"\"}}]")));
		Assert.Null(appGimmickParam.DecodeParam((System.Collections.IList)MiniJSON.Json.Deserialize("[{\"id\": 23700002, \"base\": {\"gm_type\": 1, \"attr\": 0, \"rare\": 1}, "
			+ "\"levels\": [{\"lv\": 1, \"life\": 40, \"atk\": 0, \"def\": 0, \"heal\": 0, \"spd\": 1.0, \"mov\": 0.0}]}]")));
		appGimmickElement gimmick = stage.GetAreaInfo(0).CreateElementGimmick("plain", 1, "23700002", Vector3.zero, null);
		gimmick.Instantiate(true);
		Assert.True(TestUtil.Frames(() => gimmick.GetOwner() != null && gimmick.GetOwner().isValid), "gimmick not set up");
		Assert.True(appGimmickManager.instance.isValid);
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

	/// <summary>An assist ally with no followers erases itself as its first action begins.</summary>
	[Fact]
	public void AssistAllyWithoutFollowersErasesItself()
	{
		appStageSetting stage = LoadHardStage();
		// An ally of no model (its load is skipped), as the game's assist allies are.
		Assert.Null(appCharaParam.DecodeSetting((System.Collections.IList)MiniJSON.Json.Deserialize("[{\"id\": 11900001, \"category\": 1, \"base\": {\"class\": \"\", \"gambit\": \"\"}}]")));
		Assert.Null(appCharaParam.DecodeParam((System.Collections.IList)MiniJSON.Json.Deserialize("[{\"id\": 11900001, \"category\": 1, \"base\": {\"attr\": 1, \"rare\": 1}, "
			+ "\"levels\": [{\"lv\": 1, \"life\": 60, \"atk\": 10, \"def\": 2, \"heal\": 0, \"spd\": 1.0, \"mov\": 0.8}]}]")));
		new GameObject("appBattleEvent").AddComponent<appBattleEvent>();   // as the game scene has it
		appAssistAllyElement ally = new appAssistAllyElement(appCharaParam.GetData("11900001"));
		ally.Initialize("ally", stage.GetObjectLayer(), appObject.Side.ALLY, 1, "11900001");
		ally.Setup(stage.GetAreaInfo(0));
		appObject owner = ally.Instantiate(true);
		Assert.True(TestUtil.Frames(() => owner.isValid || ally.GetOwner() == null), "ally not set up");
		Assert.True(TestUtil.Frames(() => ally.GetOwner() == null, 0.5), "ally not erased, action " + owner.GetActionType());   // before it falls out of the stage (about 3 s)
	}
}
