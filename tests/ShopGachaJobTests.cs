// The shop and the gacha screens as the player drives them from the home menu's buttons, against the game server
// stand-in and the store stand-in.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopGachaJobTests : IClassFixture<GameServerFixture>
{
	/// <summary>The message sets these windows are pushed under (the texts themselves are the texts' job).</summary>
	const string Messages = "{\"Ui\": {\"Shop\": {\"RecoverStamina\": {\"title\": [\"\"]}, \"ExtendBox\": {\"title\": [\"\"], \"success\": [\"<n>\"]},"
		+ " \"Purchase\": {\"price\": [\"<n> yen\"], \"cancelTitle\": [\"\"]}}}, \"Stage\": {}, \"Chara\": {}, \"Item\": {}, \"Ability\": {}, \"Gimmick\": {}}";

	readonly GameServerFixture m_Server;
	sysViewController m_Views;

	public ShopGachaJobTests(GameServerFixture server) { m_Server = server; }

	/// <summary>A new player at home as the title leaves one: logged in, the information list and the download list read.</summary>
	appNetworkElement.DataUser Home()
	{
		TestUtil.ResetEngine();
		sysEventController.ClearGroup();   // the last test's views are gone with its engine
		appCharaParam.Clear();
		appNetwork.ChangeHostApi(m_Server.Url);
		m_Views = TestUtil.LoadScene("empty").viewController;
		appUIAtlasContainer.Destroy();   // as the home scene and its main view do, which also let its views take taps
		appUIAtlasContainer.Create();
		appHomeParams.Release();
		appHomeParams.Create(null);
		m_Views.eventPause = false;
		appNetworkElement.DataUser user = NetworkTests.Login(NetworkTests.Signup("Player"));
		appNetElm_InformationList.Response info = TestUtil.Call<appNetElm_InformationList.Response>(new appNetElm_InformationList(new appNetElm_InformationList.Request()));
		appPlayerPrefs.gachaLineupDatas = info.gacha_lineups;
		appPlayerPrefs.shopItemDatas = info.shop_items;
		sysAssetDownloader.RequestInfo list = appAsset.downloader.DownloadList();
		Until(() => !list.isBusy, "download list");
		appMessageParam.Decode((IDictionary)MiniJSON.Json.Deserialize(Messages));
		appLocalMessageParam.Decode((IDictionary)MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(TestUtil.Root, "src", "Resources", "FilesBuiltin", "common", "ja", "message_local.txt"))));
		appCommonMenuView menu = new appCommonMenuView("commonInfo");
		m_Views.Push("homeMain", menu);
		Until(() => menu.isOpened && menu.isInput, "home menu not opened");
		return user;
	}

	void Until(Func<bool> done, string what) { Assert.True(TestUtil.Frames(done, 20), what + "\n" + Player.Screen()); }
	string Layer() { sysViewLayer l = m_Views.GetCurrentLayer(); return l == null ? null : l.GetId(); }
	void Open(sysViewBase view) { m_Views.Push(view.GetId(), view); Until(() => view.isOpened && view.isInput, view.GetId() + " not opened"); }

	/// <summary>Taps the object once the view on top takes taps, and runs frames until the layer of that id is on top and,
	/// unless told not to, takes taps in turn.</summary>
	void Tap(string name, string layer, bool settle = true)
	{
		Until(() => m_Views.GetCurrentView() != null && m_Views.GetCurrentView().isInput, "no input for " + name);
		GameObject go = Player.Find(name);
		Assert.True(go != null, "no " + name + "\n" + Player.Screen());
		UICamera.Tap(go);
		Until(() => Layer() == layer && (!settle || m_Views.GetCurrentView().isInput), name + " did not lead to " + layer);
	}

	static IList Table(params string[] path) { return (IList)MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(GameServerFixture.Data, Path.Combine(path)))); }
	static string Text(string path) { return Player.Find(path).GetComponent<UILabel>().text; }

	[Fact]
	public void GachaDrawsAUnitShowsTheLineupAndRefusesADrawWithTooFewOrbs()
	{
		appNetworkElement.DataUser user = Home();
		appCharaParam.Initialize();   // the units' tables, as the home scene reads them
		appCharaParam.DecodeSetting(Table("packs", "pack_settings", "chara_settings.txt"));
		appCharaParam.DecodeParam(Table("masters", "charas.json"));
		appRarityParam.Initialize();
		appRarityParam.Decode(Table("masters", "rarity_tbl.json"));
		appNetworkElement.DataGachaLineup lineup = appPlayerPrefs.gachaLineupDatas[0];
		int cost = lineup.gacha_products[0].consume_item.cnt, had = TestUtil.Call<appNetElm_CharList.Response>(new appNetElm_CharList()).user_chars.Length;
		Tap("btn_gacha", "gachaTop");
		Tap("LimitedGacha01/Btn_Detail", "gachaDetail");
		Assert.Equal(lineup.name, Text("Panel_GachaDetail(Clone)/Title/Label"));
		Tap("Btn_OK", "gachaTop");

		for (int draw = 1; user.totalMoney - draw * cost >= 0; draw++)
		{
			Tap("LimitedGacha01/Btn01", "gachaConfirm");
			Tap("SingleButton", "gachaDirection", false);
			Assert.Equal(user.totalMoney - draw * cost, appPlayerPrefs.playerData.totalMoney);
			long got = Assert.Single(appPlayerPrefs.gachaGets.getDatas).charDataId;
			Assert.Contains(appPlayerPrefs.charaDatas.Single(c => c.id == got).char_id, m_Server.Rules["gacha_lineups"][0]["chars"].Select(c => (int)c["char_id"]));
			Assert.Equal(had + draw, appPlayerPrefs.charaDatas.Length);
			m_Views.Rollback("homeMain");
			Tap("btn_gacha", "gachaTop");
		}
		Tap("LimitedGacha01/Btn01", "gachaConfirm");
		Tap("SingleButton", "cannotPlay");
		Tap("SingleButton", "dontBuy");   // the age view it opens shows the game's own notice that nothing can be bought
	}

	[Fact]
	public void StaminaRecoveryTakesAnOrbAndIsRefusedWhenFull()
	{
		appNetworkElement.DataUser user = Home();
		HomeJobTests.SpendStamina();
		Tap("btn_shop", "shopTop");
		Tap("btn_recoverStm", "recoverConfirm");
		Tap("DoubleButtonLeft", "recoverSuccess");
		Assert.Equal(appPlayerPrefs.GetStaminaMax(), appPlayerPrefs.GetStamina());
		int paid = user.totalMoney - appPlayerPrefs.playerData.totalMoney;
		Assert.Equal((int)m_Server.Rules["shop_items"].First(s => (string)s["effect"] == "stamina")["cost"], paid);

		Tap("SingleButton", "shopTop");
		Tap("btn_recoverStm", "recoverConfirm");
		Tap("DoubleButtonLeft", "staminaMax");
		Assert.Equal(user.totalMoney - paid, TestUtil.Call<appNetElm_UserGet.Response>(new appNetElm_UserGet()).user.totalMoney);
	}

	[Fact]
	public void BoxExtensionRaisesTheBoxLimit()
	{
		appNetworkElement.DataUser user = Home();
		Tap("btn_shop", "shopTop");
		Tap("btn_extendBox", "extendConfirm");
		Tap("DoubleButtonLeft", "extendSuccess");
		Newtonsoft.Json.Linq.JToken box = m_Server.Rules["shop_items"].First(s => (string)s["effect"] == "box");
		Assert.Equal((user.max_char_slot + (int)box["value"]).ToString(), Text("SingleWindow/Msg"));
		Assert.Equal(user.totalMoney - (int)box["cost"], appPlayerPrefs.playerData.totalMoney);
	}

	/// <summary>The shop's orb button meets the game's own notice that nothing can be bought; the orb list the age answer
	/// leads to prices the store's products, and a buy there is answered unpaid and credits nothing.</summary>
	[Fact]
	public void OrbsCannotBeBoughtAndAnUnpaidBuyCreditsNothing()
	{
		appNetworkElement.DataUser user = Home();
		appProductParam.Decode(Table("masters", "billing_products.json"));
		Tap("btn_shop", "shopTop");
		Tap("btn_buyOrb", "dontBuy");

		m_Views.Rollback("shopTop");
		Until(() => Layer() == "shopTop" && m_Views.GetCurrentView().isInput, "shop not back");
		appPlayerPrefs.SetMoneyLimitAge(appPlayerPrefs.MoneyLimitAge.OVER_20);   // as the age view keeps the answer
		Open(new appShopOrbSelectView("orbSelect", false));
		appProductParam.Data[] products = appProductParam.datas;
		Assert.True(products.Length > 1);
		foreach (appProductParam.Data p in products) Assert.Equal(p.Price + " yen", Text("ShopObj/Grid/" + p.ProductId + "/Price"));
		Tap("ShopObj/Grid/" + products[0].ProductId, "giveOrb");
		Assert.Equal(appPlayerPrefs.PurchaseInfo.Status.ERROR_BUY_CANCEL, appPlayerPrefs.GetPurchaseInfoList().Single().GetStatus());
		Assert.Equal(user.totalMoney, TestUtil.Call<appNetElm_UserGet.Response>(new appNetElm_UserGet()).user.totalMoney);
	}

	[Fact]
	public void TicketListShowsEachTicket()
	{
		Home();
		Tap("btn_shop", "shopTop");
		Tap("btn_buyTicket", "buyTicket");
		Assert.Equal("0", Text("Btn_Ticket01/ValueLabel"));
		Assert.Equal("0", Text("Btn_Ticket02/ValueLabel"));
	}
}
