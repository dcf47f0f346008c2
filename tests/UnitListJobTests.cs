// The unit screens as the player drives them: the unit list (sort, filter, a unit's details and its lock, the
// collection), selling two units, and the team screen's slots and friend-rental leader, against the game server stand-in.
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static appNetworkElement;

public class UnitListJobTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;
	sysScene m_Scene;

	public UnitListJobTests(GameServerFixture server) { m_Server = server; }

	static IList Table(params string[] path) { return (IList)MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(GameServerFixture.Data, Path.Combine(path)))); }

	/// <summary>A new player on the empty scene with the character table loaded and its units read back as the home does.</summary>
	DataUser NewPlayer()
	{
		TestUtil.ResetEngine();
		appNetwork.ChangeHostApi(m_Server.Url);
		m_Scene = TestUtil.LoadScene("empty");
		m_Scene.viewController.eventPause = false;   // as the home scene does once it is up
		DataUser user = NetworkTests.Login(NetworkTests.Signup("Player"));
		appAsset.instance.StartDownloadAll();   // the title's download: the icons' atlases
		Assert.True(TestUtil.Frames(() => !appAsset.downloader.IsBusy(), 30), "download; " + Player.Screen());
		// The tables the home scene loads from the download, here from the game server's masters.
		appCharaParam.Initialize();
		Assert.Null(appCharaParam.DecodeSetting(Table("packs", "pack_settings", "chara_settings.txt")));
		Assert.Null(appCharaParam.DecodeParam(Table("masters", "charas.json")));
		appRarityParam.Initialize();
		Assert.Null(appRarityParam.Decode(Table("masters", "rarity_tbl.json")));
		appExpParam.Initialize();
		Assert.Null(appExpParam.Decode(Table("masters", "exp_tbl.json")));
		appAbilityParam.Initialize();
		Assert.Null(appAbilityParam.Decode(Table("masters", "abilities.json")));
		appCollectionParam.Initialize();
		Assert.Null(appCollectionParam.Decode(Table("masters", "collections.json")));
		appHomeParams.Release();
		appHomeParams.Create(null);   // the home scene's parts the unit screens use
		appUIAtlasContainer.Destroy();
		appUIAtlasContainer.Create();
		foreach (System.Type t in new[] { typeof(appHomeCharaManager), typeof(appEffectController), typeof(appUiEffectController) }) new GameObject(t.Name).AddComponent(t);
		appPlayerPrefs.isInit = false;
		appPlayerPrefs.ownDecks = null;
		appPlayerPrefs.Initialize();
		DataMail mail = TestUtil.Call<appNetElm_MailList.Response>(new appNetElm_MailList()).user_mails[0];   // the welcome mail's unit
		TestUtil.Call<object>(new appNetElm_MailSet_Statuses(new appNetElm_MailSet_Statuses.Request { user_mail_ids = new[] { mail.id }, status = DataMail.Status.RECEIVED }));
		DataChara[] units = TestUtil.Call<appNetElm_CharList.Response>(new appNetElm_CharList()).user_chars;
		appPlayerPrefs.SetCharaData(units);
		appPlayerPrefs.SetCollectionData(TestUtil.Call<appNetElm_CharCollectionList.Response>(new appNetElm_CharCollectionList()).user_char_collections);
		for (int i = 0; i < 3; i++) appPlayerPrefs.ownDecks[0].Add(i, units[i].id, i == 0);   // the tutorial's team
		return user;
	}

	T Open<T>(T view) where T : sysViewBase
	{
		m_Scene.viewController.Push(view.GetId(), view);
		Assert.True(TestUtil.Frames(() => view.isOpened && view.isInput), view.GetId() + " not opened; " + Player.Screen());
		return view;
	}

	/// <summary>Runs frames until a view of that type is open on top.</summary>
	void Shown<T>() where T : sysViewBase
	{
		T view = null;
		Assert.True(TestUtil.Frames(() => (view = m_Scene.viewController.GetCurrentView<T>()) != null && view.isOpened && view.isInput), typeof(T).Name + " not open; " + Player.Screen());
	}

	static void Tap(string name)
	{
		GameObject go = Player.Find(name);
		Assert.True(go != null, "no " + name + "; " + Player.Screen());
		UICamera.Tap(go);
		TestUtil.Frames(() => false, 0.3);
	}

	/// <summary>The unit icons the list shows, in the order a player reads them (rows from the top, left to right).</summary>
	static GameObject[] Icons()
	{
		GameObject grid = Player.Find("UnitListGrid");
		return grid.GetComponentsInChildren<UIButton>().Select(b => b.gameObject)
			.OrderBy(g => -g.transform.localPosition.y).ThenBy(g => g.transform.localPosition.x).ToArray();
	}

	static bool Shows(GameObject go, string child) { return NGUIUtil.FindChildAll(go, child) != null; }

	[Fact]
	public void UnitListSortsFiltersAndShowsALockableUnit()
	{
		NewPlayer();
		Open(new appHomeUnitListView("unitList", appHomeUnitListView.WindowType.LIST));
		Assert.Equal(6, Icons().Length);

		Tap("Btn_Sort");
		Tap("Btn_LEVEL");   // highest level first: the level-15 unit, at its last level, shows Max
		Assert.True(Shows(Icons()[0], "Max") && !Shows(Icons()[1], "Max"), Player.Screen());

		Tap("Btn_AttributeFilter");
		Tap("CheckBox_Attribute_WATER/CheckBox");
		Tap("Attribute/Btn_OK");
		Assert.Equal(5, Icons().Length);
		Assert.DoesNotContain(Icons(), g => NGUIUtil.FindChildComponentAll<UISprite>(g, "Attribute", true).spriteName.Contains("water"));

		Tap(Icons()[1].name);
		Shown<appHomeUnitStatusView>();
		Assert.Equal(appCharaParam.GetData(10100101).GetName(), Player.Find("CharaName").GetComponent<UILabel>().text);
		Tap("Btn_Key");
		Assert.NotNull(Player.Find("Btn_KeySprOn"));
		DataChara shown = appPlayerPrefs.charaDatas.Single(c => appPlayerPrefs.IsLockUnit(c.id));
		appCharaParam.Data.Param lv = appCharaParam.GetData(shown.char_id).GetParam((int)shown.level);   // its level's figures
		Assert.True(TestUtil.Frames(() => Text("HPLabel") == lv.GetLife().ToString() && Text("AttackLabel") == lv.GetAtk().ToString()
			&& Text("SpeedLabel") == lv.GetMoveSpeed().ToString()), "figures; " + Player.Screen());
		Tap("Panel_UnitCharacterDetails(Clone)/Btn_Return");
		Assert.True(TestUtil.Frames(() => m_Scene.viewController.GetCurrentView<appHomeUnitListView>() != null && Shows(Icons()[1], "Lock")), "no lock mark; " + Player.Screen());

		Tap("Panel_UnitList(Clone)/Background/Btn_Return");
		Open(new appHomeUnitListView("unitCollection", appHomeUnitListView.WindowType.COLLECTION));   // every character of the collection
		Assert.Equal(Table("masters", "collections.json").Count, Icons().Length);
		Assert.Equal(appPlayerPrefs.collectionDataDict.Values.Count(c => c.state != DataCharaCollection.Status.NONE), Icons().Count(g => !Shows(g, "Empty")));
	}

	static string Text(string name) { return Player.Find(name).GetComponent<UILabel>().text; }

	[Fact]
	public void SellingTwoUnitsPaysTheirPriceAndRefusesATeamMember()
	{
		DataUser user = NewPlayer();
		Open(new appHomeUnitListView("unitSale", appHomeUnitListView.WindowType.SALE));
		GameObject[] icons = Icons();
		Tap(icons.First(g => Shows(g, "Using")).name);   // a member of the team can't be picked
		Assert.Equal("0/10", Text("SelectNumberLabel"));

		GameObject[] free = icons.Where(g => !Shows(g, "Using")).Take(2).ToArray();
		foreach (GameObject g in free) Tap(g.name);
		Assert.Equal("2/10", Text("SelectNumberLabel"));
		long price = long.Parse(Text("PriceTotalNumberLabel"));
		Assert.True(price > 0);

		Tap("Btn_UnitSaleSelectOk");
		Shown<appCommonWindowView>();
		Tap("IconButtonLeft");
		Assert.True(TestUtil.Frames(() => appPlayerPrefs.charaDatas.Length == 4 && Icons().Length == 4), "not sold; " + Player.Screen());
		Assert.Equal(user.coin + price, appPlayerPrefs.playerData.coin);
		Assert.Equal("0/10", Text("SelectNumberLabel"));
	}

	static bool IsWater(GameObject icon) { return NGUIUtil.FindChildComponentAll<UISprite>(icon, "Attribute", true).spriteName.Contains("water"); }

	[Fact]
	public void TeamMembersSwapPagesTurnAndTheRentalLeaderIsSet()
	{
		NewPlayer();
		appPlayerPrefs.UserDeckParam team = appPlayerPrefs.ownDecks[0];
		long first = team.GetParam(0).id, second = team.GetParam(1).id;   // the tutorial's fire and water units
		Open(new appHomeDeckSelectView("deckSelect", appHomeDeckSelectView.ViewMode.ORGANIZE));
		Tap("Team01/btn_deck1");
		Shown<appHomeUnitListView>();
		Tap(Icons().Single(g => Shows(g, "Using") && IsWater(g)).name);   // the second member takes the first slot
		Shown<appHomeConfirmUnitSwitchView>();
		Tap("Btn_decide");
		Shown<appHomeDeckSelectView>();
		Assert.Equal(new[] { second, first }, new[] { appPlayerPrefs.ownDecks[0].GetParam(0).id, appPlayerPrefs.ownDecks[0].GetParam(1).id });

		Tap("Btn_ArrowRight");
		Assert.Equal("2 / " + appPlayerPrefs.ownDeckNum, Text("CurrentDeck/Label"));

		Open(new appHomeUnitListView("friendRental", appHomeUnitListView.WindowType.FRIEND_RENTAL));
		Assert.NotEqual(second, appPlayerPrefs.playerData.leader_user_char_id);
		Tap(Icons().Single(IsWater).name);
		Tap("Btn_UnitFriendRentalOk");
		Shown<appCommonWindowView>();
		Tap("IconButtonLeft");
		Assert.True(TestUtil.Frames(() => appPlayerPrefs.playerData.leader_user_char_id == second), "leader not set; " + Player.Screen());
		Assert.Equal(second, TestUtil.Call<appNetElm_UserGet.Response>(new appNetElm_UserGet()).user.leader_user_char_id);   // as the server keeps it
	}
}
