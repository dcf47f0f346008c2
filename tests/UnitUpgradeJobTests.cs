// The unit upgrade jobs through their views as the player drives them: power-up, evolve and exchange, against the game server
// stand-in, with the title's download list and the tables the home scene loads.
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static appNetworkElement;

public class UnitUpgradeJobTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public UnitUpgradeJobTests(GameServerFixture server) { m_Server = server; }

	static object Table(params string[] path)
	{
		return MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(GameServerFixture.Data, Path.Combine(path))));
	}

	/// <summary>A new player of the server on a scene, with the tables the home scene loads for these screens, its units and
	/// items as the title keeps them.</summary>
	sysScene NewPlayer()
	{
		TestUtil.ResetEngine();
		appNetwork.ChangeHostApi(m_Server.Url);
		sysScene scene = TestUtil.LoadScene("empty");
		appHomeParams.Create(null);
		appUIAtlasContainer.Create();
		scene.viewController.eventPause = false;   // as the home scene takes taps once it is up
		System.Reflection.FieldInfo list = typeof(appHomeUnitListView).GetField("m_RegistDatas", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		list.SetValue(null, System.Activator.CreateInstance(list.FieldType, true));   // the unit list as first opened: the game keeps its sort from the last one
		NetworkTests.Login(NetworkTests.Signup("Player"));
		appAsset.instance.StartDownloadAll();   // the download list, which names the units' models the game knows
		TestUtil.Frames(() => false, 0.5);
		Assert.True(TestUtil.Frames(() => !appAsset.instance.IsBusy(), 30), "no download list");
		appCharaParam.Initialize();
		Assert.Null(appCharaParam.DecodeSetting((IList)Table("packs", "pack_settings", "chara_settings.txt")));
		Assert.Null(appCharaParam.DecodeParam((IList)Table("masters", "charas.json")));
		Assert.Null(appExpParam.Decode((IList)Table("masters", "exp_tbl.json")));
		Assert.Null(appRarityParam.Decode((IList)Table("masters", "rarity_tbl.json")));
		Assert.Null(appItemParam.DecodeBuildupParam((IList)Table("masters", "buildup_items.json")));
		Assert.Null(appItemParam.DecodeEvolutionParam((IList)Table("masters", "evolution_items.json")));
		Assert.Null(appMessageParam.Decode((IDictionary)Table("packs", "pack_messages", "message.txt")));
		appPlayerPrefs.SetCharaData(TestUtil.Call<appNetElm_CharList.Response>(new appNetElm_CharList()).user_chars);
		return scene;
	}

	/// <summary>Taps each object by its path (or name) and runs frames until the next one is there.</summary>
	static void Taps(params string[] paths)
	{
		foreach (string path in paths)
		{
			GameObject go = null;
			Assert.True(TestUtil.Frames(() => (go = Player.Find(path)) != null && go.GetComponent<UIButton>().isEnabled, 10), "nothing to tap: " + path + "\n" + Player.Screen());
			TestUtil.Frames(() => false, 0.5);   // the screen takes taps once it has opened
			UICamera.Tap(go);
		}
	}

	static string Text(string path) { return Player.Find(path).GetComponent<UILabel>().text; }

	static T Open<T>(sysScene scene, string id, T view) where T : sysViewBase
	{
		scene.viewController.Push(id, view);
		Assert.True(TestUtil.Frames(() => view.isOpened, 20), id + " not opened; " + Player.Screen());
		return view;
	}

	// Power-up with two of the new player's power-up items picked on the item list: the server's level and exp show on the
	// screen; then the unit at its last level costs more coins than are left, and the combine button stays off.
	[Fact]
	public void PowerUpTakesItemsAndCoinsForTheServersExp()
	{
		sysScene scene = NewPlayer();
		appPlayerPrefs.isCutDirection = true;   // the option that skips the direction: the screens here are the job's own
		DataChara unit = appPlayerPrefs.charaDatas.First(c => c.char_id == 10100101 && c.level == 1);
		long coin = appPlayerPrefs.playerData.coin;
		appHomeParams.Instance.SetSelected(unit.id);
		Open(scene, "unitComposite", new appHomeUnitCompositeView("unitComposite", unit.id));
		Taps("Material/ItemMaterial/ItemButton01", "Grid/ItemButton01", "Btn_OnesPlaceUp", "Btn_OnesPlaceUp", "Btn_CounterOK", "Btn_SelectOk");
		Assert.True(TestUtil.Frames(() => Player.Find("SumExpValue") != null), Player.Screen());
		Assert.Equal("2", Text("Material/ItemMaterial/ItemButton01/Num").Replace("x ", ""));
		Assert.Equal("1200", Text("CostLabel/CostNumberLabel"));
		Taps("Btn_Edit", "IconButtonLeft");
		Assert.True(TestUtil.Frames(() => Player.Find("Result/Btn_OK") != null), Player.Screen());
		DataChara after = appPlayerPrefs.charaDatas.Single(c => c.id == unit.id);
		Assert.Equal(coin - 1200, appPlayerPrefs.playerData.coin);
		Assert.True(after.experience == 300 || after.experience == 450, "exp " + after.experience);   // 2 x 100 x1.5 (same attribute), x1.5 on a great success
		Assert.True(TestUtil.Frames(() => Text("CharaButton/LvLabel") == "Lv." + after.level), Player.Screen());
		Taps("Result/Btn_OK", "Btn_Return");
		Assert.True(TestUtil.Frames(() => Player.Find("Panel_UnitStrengthenCompose(Clone)") == null), Player.Screen());

		DataChara top = appPlayerPrefs.charaDatas.First(c => c.char_id == 10100101 && c.level == 15);
		appHomeParams.Instance.SetSelected(top.id);
		Open(scene, "unitComposite", new appHomeUnitCompositeView("unitComposite", top.id));
		Taps("Material/ItemMaterial/ItemButton01", "Grid/ItemButton01", "Btn_OnesPlaceUp", "Btn_CounterOK", "Btn_SelectOk");
		Assert.True(TestUtil.Frames(() => Player.Find("CannotLabel") != null), "no refusal; " + Player.Screen());
		Assert.Equal("Not enough coins.", Text("CannotLabel"));
		Assert.Equal("2500", Text("CostLabel/CostNumberLabel"));
		Assert.False(Player.Find("Btn_Edit").GetComponent<UIButton>().isEnabled);
	}

	static int Items(long id) { return (appPlayerPrefs.playerData.items ?? new DataItem[0]).Where(i => i.item_id == id).Sum(i => i.cnt); }

	// Evolve, the first tab: the unit at its last level gives its item and coins for the next character.
	[Fact]
	public void EvolveTakesItsItemAndCoinsForTheNextUnit()
	{
		sysScene scene = NewPlayer();
		appPlayerPrefs.isCutDirection = true;
		DataChara top = appPlayerPrefs.charaDatas.First(c => c.char_id == 10100101 && c.level == 15);
		long coin = appPlayerPrefs.playerData.coin;
		Open(scene, "unitEvolve", new appHomeUnitEvolveView("unitEvolve", top.id));
		Taps("Btn_Evolve", "IconButtonLeft");
		Assert.True(TestUtil.Frames(() => appPlayerPrefs.charaDatas.Single(c => c.id == top.id).char_id == 10100102), "not evolved; " + Player.Screen());
		Assert.Equal(2, Items(60000001));
		Assert.Equal(coin - 1000, appPlayerPrefs.playerData.coin);
	}

	// The evolution item screen trades the three items for the next one; the unit at its last level then lacks the item its
	// evolution takes and the evolve button stays off, while its mutation (a unit as material) turns it into the next unit.
	[Fact]
	public void EvolveNeedsItsItemsAndMutateGivesTheNextUnit()
	{
		sysScene scene = NewPlayer();
		appPlayerPrefs.isCutDirection = true;
		Open(scene, "evolutionItem", new appHomeEvolutionItemView("evolutionItem"));
		Assert.Equal("3", Text("btn_evolution_item_01/NumberLabel"));
		Taps("btn_evolution_item_01", "IconButtonLeft");
		Assert.True(TestUtil.Frames(() => Items(60000002) == 1), "not traded");
		Assert.Equal(0, Items(60000001));
		Assert.True(TestUtil.Frames(() => Text("btn_evolution_item_02/NumberLabel") == "1"), Player.Screen());
		Taps("IconButtonLeft", "Btn_Return");
		Assert.True(TestUtil.Frames(() => Player.Find("Panel_UnitEvolutionItem(Clone)") == null), Player.Screen());

		DataChara top = appPlayerPrefs.charaDatas.First(c => c.char_id == 10100101 && c.level == 15);
		Open(scene, "unitEvolve", new appHomeUnitEvolveView("unitEvolve", top.id));
		Assert.False(Player.Find("Btn_Evolve").GetComponent<UIButton>().isEnabled);   // its item is gone
		Taps("Btn_Tab_02", "Btn_Evolve", "IconButtonLeft");
		Assert.True(TestUtil.Frames(() => appPlayerPrefs.charaDatas.Single(c => c.id == top.id).char_id == 10100201), "not mutated; " + Player.Screen());
		Assert.DoesNotContain(appPlayerPrefs.charaDatas, c => c.char_id == 11102101);
		Assert.True(TestUtil.Frames(() => scene.viewController.GetView("unitStatus") != null), "no status; " + Player.Screen());
		Assert.True(TestUtil.Frames(() => Player.Find("HPPlusMaxLabel") != null && Text("HPPlusMaxLabel") == "(80 left)"), Player.Screen());   // its ext_life_max 80000 at 1/1000
	}

	// Holding the mutation's material, a character of the table rather than one of the player's units, shows its status.
	[Fact]
	public void HoldingTheMutationsMaterialShowsItsStatus()
	{
		sysScene scene = NewPlayer();
		DataChara top = appPlayerPrefs.charaDatas.First(c => c.char_id == 10100101 && c.level == 15);
		Open(scene, "unitEvolve", new appHomeUnitEvolveView("unitEvolve", top.id));
		Taps("Btn_Tab_02");
		GameObject material = null;
		Assert.True(TestUtil.Frames(() => (material = Player.Find("Page_02/Materials/MaterialCharaButton_01")) != null), Player.Screen());
		material.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);   // the finger stays down
		Assert.True(TestUtil.Frames(() => scene.viewController.GetView("unitStatus") != null), "no status; " + Player.Screen());
		Assert.True(TestUtil.Frames(() => Player.Find("CharaName") != null && Text("CharaName") == appCharaParam.GetData(11102101).GetName()), Player.Screen());
	}

	// The exchange screens: the first reward wants units of rarity 1 or more, of 30 luck together; a new player's unit (luck
	// 1), picked on the unit list, falls short and the exchange button stays off, as the server's luck rule would refuse it.
	[Fact]
	public void ExchangeIsRefusedBelowTheLuckItNeeds()
	{
		sysScene scene = NewPlayer();
		Open(scene, "unitExchange", new appHomeUnitExchangeSelectView("unitExchange"));
		Taps("Group01/Grid/Exchange01");
		Assert.True(TestUtil.Frames(() => Player.Find("Take/Max") != null), Player.Screen());
		Assert.Equal("30", Text("Take/Max"));
		Assert.Equal("5", Text("Take/Num"));
		Taps("Btn_SelectMaterial");
		// a unit of no team and not locked (an earlier list's sort or locks may put another first)
		GameObject free = null;
		Assert.True(TestUtil.Frames(() => (free = EngineHost.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name.StartsWith("Btn_Chara")
			&& new[] { "Using", "Lock" }.All(m => { GameObject c = NGUIUtil.FindChildAll(g, m, true); return c == null || !c.activeInHierarchy; }))) != null), Player.Screen());
		Taps(free.name, "Btn_UnitComposeSelectOk");
		Assert.True(TestUtil.Frames(() => Player.Find("Take/Now") != null && Text("Take/Now") == "1"), Player.Screen());
		Assert.Equal(1, appHomeParams.Instance.Materials.Count);
		Assert.False(Player.Find("Btn_Exchange").GetComponent<UIButton>().isEnabled);
	}
}
