// A stage: appStageSetting reads a stage map (a tiny one here, and the game server's) into areas and elements for the
// local team, and the battle is not cleared (BattleInfo's clear check, which the battle view's monitor reads) until its
// clear targets are beaten.
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

public class StageTests
{
	// Two areas; the clear target is marked by its STAGECLEAR gambit (here), or else it is the last area's boss (the game
	// server's stage).
	const string MarkedMap = "{'maps':[{'id':'7','areas':[{'id':1,'offset':[0,0,0],'end':[20,0,0],'elements':["
		+ "{'guid':'e0001','kind':'chara','id':'11102101','pos':[6,0]}]},{'id':2,'offset':[20,0,0],'end':[20,0,0],'elements':["
		+ "{'guid':'t1','kind':'chara','id':'11102101','pos':[8,0],'work':{'opt':64},'gambit':{'list':[{'cond':{'type':'NONE'},'cmd':['STAGECLEAR']}]}}]}]}]}";

	internal static IList Table(params string[] path)
	{
		return (IList)MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(TestUtil.Root, "stubs", "GameServer", "data", Path.Combine(path))));
	}

	/// <summary>A fresh engine with the characters and bosses of the game server's tables, as the game scene loads them.</summary>
	internal static void LoadBattleTables()
	{
		TestUtil.ResetEngine();
		TestUtil.LoadScene("empty");   // a scene loads the common tables (appScene.Preparation)
		appCommon.CreateInstance();
		appCharaParam.Initialize();
		Assert.Null(appCharaParam.DecodeSetting(Table("packs", "pack_settings", "chara_settings.txt")));
		Assert.Null(appCharaParam.DecodeParam(Table("masters", "charas.json")));
		appBossParam.Initialize();
		Assert.Null(appBossParam.DecodeSetting(Table("packs", "pack_bosssettings", "boss_settings.txt")));
		Assert.Null(appBossParam.DecodeParam(Table("masters", "bosses.json")));
	}

	/// <summary>The game scene's start (appGameScene.Initialize) and the battle view's stage load (appGameMainView,
	/// LOAD_STAGEDATA) of the local team's map of that id from that map text.</summary>
	static appTeam LoadMap(string text, string mapId)
	{
		appObjectLayer.Create();
		new GameObject("appCharaManager").AddComponent<appCharaManager>().Initialize();
		new GameObject("appTeamManager").AddComponent<appTeamManager>().Initialize();
		appCommon.instance.battleInfo.Initialize();
		appTeam team = appTeamManager.localTeam;
		team.SetResource(MiniJSON.Json.Deserialize(text));
		team.LoadMap(mapId, false);
		team.LoadAreaMapAll(false);
		team.SetupAreaMap();
		return team;
	}

	/// <summary>Two enemies of one area that share their damage with each other (OPTION_DAMAGESHARE, 'dmgsh') each lose a
	/// hit once.</summary>
	[Fact]
	public void SharedDamageLandsOnEachSharerOnce()
	{
		LoadBattleTables();
		appTeam team = LoadMap(("{'maps':[{'id':'8','areas':[{'id':1,'offset':[0,0,0],'end':[20,0,0],'elements':["
			+ "{'guid':'a','kind':'chara','id':'11102101','pos':[6,0],'work':{'life':100,'opt':32,'dmgsh':['b']}},"
			+ "{'guid':'b','kind':'chara','id':'11102101','pos':[8,0],'work':{'life':100,'opt':32,'dmgsh':['a']}}]}]}]}").Replace('\'', '"'), "8");

		sysMonoSingleton<sysSecurityLog>.instance.Initialize();   // as the game scene does
		appObjectElement a = team.stageSetting.FindElement(0, "a"), b = team.stageSetting.FindElement(0, "b");
		Assert.Equal(100f, b.GetLife());
		a.SendDamage(null, 10f);
		Assert.Equal(90f, a.GetLife());
		Assert.Equal(90f, b.GetLife());
	}

	[Theory]
	[InlineData(MarkedMap, "7", "t1")]
	[InlineData("stages/610001.json", "69000001", "b0001")]
	public void BattleIsClearedOnlyWhenItsTargetsAreBeaten(string map, string mapId, string targetGuid)
	{
		LoadBattleTables();

		string text = map.EndsWith(".json") ? File.ReadAllText(Path.Combine(TestUtil.Root, "stubs", "GameServer", "data", map)) : map.Replace('\'', '"');
		appTeam team = LoadMap(text, mapId);
		appGameParam.BattleInfo info = appCommon.instance.battleInfo;

		appStageSetting stage = team.stageSetting;
		Assert.Equal(2, stage.GetAreaNum());
		Assert.Equal(2L, stage.GetAreaInfo(1).idNum);
		appObjectElement enemy = stage.FindElement(0, "e0001"), target = stage.FindElement(1, targetGuid);
		Assert.NotNull(enemy);
		Assert.Equal(new[] { target }, info.clearTarget.ToArray());
		Assert.Equal(stage.GetObjectLayer().offset.x + stage.GetAreaInfo(1).offset.x + 8f, target.GetPos().x);

		enemy.SetLife(0f, true);
		info.UpdateClearTarget();
		Assert.False(appCommon.instance.IsBattleClear());
		target.SetLife(0f, true);
		info.UpdateClearTarget();
		Assert.True(appCommon.instance.IsBattleClear());
	}

	/// <summary>An undead lying as a corpse (its START action) rises on its gambit's ACTION_1; its model is the goblin's, named
	/// in the game server's download list.</summary>
	[Fact]
	public void UndeadCorpseRisesOnItsGambitAction()
	{
		using (GameServerFixture server = new GameServerFixture())
		{
			LoadBattleTables();
			appNetwork.ChangeHostApi(server.Url);
			NetworkTests.Login(NetworkTests.Signup("Player"));
			appAsset.instance.StartDownloadAll();   // the download list, which names the characters' models
			TestUtil.Frames(() => false, 0.5);
			Assert.True(TestUtil.Frames(() => !appAsset.instance.IsBusy(), 30), "no download list");
			// The goblin as an undead: its setting with that class under a new id, and its record.
			IDictionary setting = FindId(Table("packs", "pack_settings", "chara_settings.txt"), 11102101);
			setting["id"] = 11900002L;
			((IDictionary)setting["base"])["class"] = "Undead";   // appCharaEnemy + class
			IDictionary record = FindId(Table("masters", "charas.json"), 11102101);
			record["id"] = 11900002L;
			Assert.Null(appCharaParam.DecodeSetting(new ArrayList { setting }));
			Assert.Null(appCharaParam.DecodeParam(new ArrayList { record }));
			appTeam team = LoadMap(("{'maps':[{'id':'9','areas':[{'id':1,'offset':[0,0,0],'end':[20,0,0],"
				+ "'geo':[{'name':'ground','enable':true,'static':true,'category':26,'mask':[6,7,12,17,22],'scl':[1,1,1],'floor':[{'attr':0,'st':[-10,0,0],'ed':[40,0,0]}]}],'elements':["
				+ "{'guid':'u','kind':'chara','id':'11900002','pos':[6,0],'gambit':{'list':[{'enabled':true,'cond':{'type':'NONE'},'cmd':['ACTION_1']}]}}]}]}]}").Replace('\'', '"'), "9");

			sysHitBehaviourGeoLine floor = new GameObject("stage").AddComponent<sysHitBehaviourGeoLine>();   // the ground, as its stage (appStage) sets it up
			floor.Initialize(team.GetObjectLayer().hitController, team.stageSetting.GetAreaInfo(0).hitGeo);
			floor.Calc(Vector3.zero, Vector3.one, true);

			appObjectElement undead = team.stageSetting.FindElement(0, "u");
			undead.Instantiate(true);
			Assert.True(TestUtil.Frames(() => undead.GetOwner() is appCharaEnemyUndead && undead.GetOwner().IsAction(appCharaAction.Type.START)), "no corpse");
			Assert.False(undead.IsOption(appObjectElement.OPTION_STATE_1));
			team.stageSetting.CallObject(o => { o.SetActionPause(false); o.SetGambitPause(false); });   // the battle's start (appGameMainView.StateMain_Begin)
			// Risen (appChara.SetRevive): its revival played and the element marked.
			Assert.True(TestUtil.Frames(() => undead.IsOption(appObjectElement.OPTION_STATE_1), 3), "still a corpse, action " + undead.GetOwner().GetActionType());
		}
	}

	static IDictionary FindId(IList list, long id)
	{
		foreach (IDictionary d in list) if (System.Convert.ToInt64(d["id"]) == id) return d;
		return null;
	}
}
