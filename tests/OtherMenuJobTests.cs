// The other menu, missions, the friends' invite, the download window and the event schedule: each view pushed on a
// scene as the home pushes it, driven by taps on its buttons, against the game server stand-in.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class OtherMenuJobTests : IClassFixture<OtherMenuJobTests.Fixture>
{
	public sealed class Fixture : IDisposable
	{
		internal readonly ServerProcess Server = new ServerProcess("GameServer", "--port {0}");
		public void Dispose() { Server.Dispose(); }
	}

	readonly Fixture m_Server;
	public OtherMenuJobTests(Fixture server) { m_Server = server; }

	/// <summary>A fresh engine, a new player logged in, and the empty scene to push views on.</summary>
	sysScene NewPlayer()
	{
		TestUtil.ResetEngine();
		appNetwork.ChangeHostApi(m_Server.Server.Url);
		sysScene scene = TestUtil.LoadScene("empty");
		NetworkTests.Login(NetworkTests.Signup("Player"));
		scene.viewController.eventPause = false;   // taps reach the views, and the views find the atlases, as in the home scene
		appUIAtlasContainer.Create();
		return scene;
	}

	static T Open<T>(sysScene scene, string id, T view) where T : sysViewBase
	{
		scene.viewController.Push(id, view);
		Assert.True(TestUtil.Frames(() => view.isOpened && view.isInput), id + " not opened; " + Player.Screen());
		return view;
	}

	static string Text(string path) { return Player.Find(path).GetComponent<UILabel>().text; }

	/// <summary>Each listed mission's row by its progress, "now/max".</summary>
	static ILookup<string, GameObject> Missions()
	{
		return EngineHost.SceneObjects().Where(g => g.name == "ProgressStatus" && g.activeInHierarchy).ToLookup(
			g => NGUIUtil.FindChildComponentAll<UILabel>(g, "Now", true).text + "/" + NGUIUtil.FindChildComponentAll<UILabel>(g, "Max", true).text,
			g => g.transform.parent.parent.gameObject);
	}

	static void Tap(string name) { GameObject go = Player.Find(name); Assert.True(go != null, "no " + name + "; " + Player.Screen()); UICamera.Tap(go); }

	/// <summary>An empty field and a code nobody has are each answered (the second with the not-found error window), and
	/// the search still takes taps after each.</summary>
	[Fact]
	public void FriendSearchAnswersAWrongCodeAndAnEmptyFieldAndStaysUsable()
	{
		appHomeFriendSearchView view = Open(NewPlayer(), "search", new appHomeFriendSearchView("search"));
		Tap("Btn_Search");
		Assert.True(TestUtil.Frames(() => view.isInput, 2), "input locked after an empty search");
		Player.Find("Input").GetComponent<UIInput>().value = "123";
		Tap("Btn_Search");
		Assert.True(TestUtil.Frames(() => Player.Find("OkButton") != null), "no error window; " + Player.Screen());
		Tap("OkButton");
		Assert.True(TestUtil.Frames(() => view.isInput && Player.Find("appSystemWindow(Clone)") == null), "input locked after the error");
		Tap("Btn_Search");
		Assert.True(TestUtil.Frames(() => Player.Find("OkButton") != null), "the search no longer answers");
	}

	/// <summary>The list shows each mission with its progress; the achieved one's reward is claimed from the pane into the
	/// player's orbs, after which it is only in the completed list, with no button to claim it again.</summary>
	[Fact]
	public void MissionRewardIsClaimedOnce()
	{
		sysScene scene = NewPlayer();
		appAchievementParam.Decode((IList)MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(TestUtil.Root, "stubs", "GameServer", "data", "masters", "achievements.json"))));
		TestUtil.Call<object>(new appNetElm_AchievementAchieve(new appNetElm_AchievementAchieve.Request { achievement_id = 1 }));
		appNetElm_AchievementList.Response list = TestUtil.Call<appNetElm_AchievementList.Response>(new appNetElm_AchievementList());
		appPlayerPrefs.SetAchievementDatas(list.user_achievements);
		appPlayerPrefs.SetAchievementProgressData(list.mission_progress);
		int orbs = appPlayerPrefs.playerData.totalMoney;
		appHomeMissionView view = Open(scene, "mission", new appHomeMissionView("mission"));
		Assert.Equal(new[] { "0/1", "1/3" }, Missions().Select(m => m.Key).OrderBy(k => k));   // the quest not cleared yet, one login of three
		UICamera.Tap(Missions()["0/1"].Single());
		Assert.True(TestUtil.Frames(() => Text("MissonDetail/ScrollView/MissonBase/Grid/ItemIcon01/Num") == "x 1" && view.isInput), "not selected; " + Player.Screen());
		Tap("Btn_Receive");
		Assert.True(TestUtil.Frames(() => Player.Find("SingleButton") != null && scene.viewController.GetCurrentView().isInput), "no reward window; " + Player.Screen());
		Assert.Equal(orbs + 1, appPlayerPrefs.playerData.totalMoney);
		Tap("SingleButton");
		Assert.True(TestUtil.Frames(() => Missions().Select(m => m.Key).SequenceEqual(new[] { "1/3" }) && view.isInput), "claimed mission still listed; " + Player.Screen());
		Tap("Btn_ToCompletion");
		Assert.True(TestUtil.Frames(() => Player.Find("Completion") != null && view.isInput), "not in the completed list; " + Player.Screen());
		Assert.Null(Player.Find("Btn_Receive"));
	}

	/// <summary>Claiming the last open mission leaves the list empty and shows the empty label, and the view takes taps.</summary>
	[Fact]
	public void ClaimingTheLastMissionShowsTheEmptyLabel()
	{
		sysScene scene = NewPlayer();
		appAchievementParam.Decode((IList)MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(TestUtil.Root, "stubs", "GameServer", "data", "masters", "achievements.json"))));
		foreach (int id in new[] { 1, 2 }) TestUtil.Call<object>(new appNetElm_AchievementAchieve(new appNetElm_AchievementAchieve.Request { achievement_id = id }));
		appNetElm_AchievementList.Response list = TestUtil.Call<appNetElm_AchievementList.Response>(new appNetElm_AchievementList());
		appPlayerPrefs.SetAchievementDatas(list.user_achievements);
		appPlayerPrefs.SetAchievementProgressData(list.mission_progress);
		appHomeMissionView view = Open(scene, "mission", new appHomeMissionView("mission"));
		Assert.Null(Player.Find("LabelNone"));
		for (int left = 1; left >= 0; left--)
		{
			Assert.True(TestUtil.Frames(() => Player.Find("Btn_Receive") != null && view.isInput), "no claim button; " + Player.Screen());
			Tap("Btn_Receive");
			Assert.True(TestUtil.Frames(() => Player.Find("SingleButton") != null && scene.viewController.GetCurrentView().isInput), "no reward window; " + Player.Screen());
			Tap("SingleButton");
			Assert.True(TestUtil.Frames(() => Missions().Count == left && view.isInput), "claimed mission still listed; " + Player.Screen());
		}
		Assert.True(TestUtil.Frames(() => Player.Find("LabelNone") != null), "no empty label; " + Player.Screen());
	}

	/// <summary>Options: a new nickname is sent to the server, and a switched toggle is still on when its window opens again.</summary>
	[Fact]
	public void OptionsSendTheNicknameAndKeepTheToggle()
	{
		sysScene scene = NewPlayer();
		Open(scene, "option", new appHomeOtherOptionView("option"));
		Tap("Btn_NickName");
		Assert.True(TestUtil.Frames(() => Player.Find("Btn_Decision") != null && scene.viewController.GetCurrentView().isInput), "no nickname window");
		Assert.Equal("Player", Text("Input/Label"));
		Player.Find("Input").GetComponent<UIInput>().value = "Knight";
		TestUtil.Frames(() => false, 0.2);
		Tap("Btn_Decision");
		Assert.True(TestUtil.Frames(() => Player.Find("Btn_AutoLock") != null && scene.viewController.GetCurrentView().isInput), "nickname window not closed");
		Assert.Equal("Knight", TestUtil.Call<appNetElm_UserGet.Response>(new appNetElm_UserGet()).user.name);
		for (int open = 0; open < 2; open++)
		{
			Tap("Btn_AutoLock");
			Assert.True(TestUtil.Frames(() => Player.Find("CheckBox") != null && scene.viewController.GetCurrentView().isInput), "no auto-lock window");
			Assert.Equal(open == 1, Player.Find("CheckBox").GetComponent<UIToggle>().value);
			Tap("CheckBox");
			Tap(open == 0 ? "Btn_Decision" : "Btn_Return");
			Assert.True(TestUtil.Frames(() => Player.Find("Btn_AutoLock") != null && scene.viewController.GetCurrentView().isInput), "auto-lock window not closed");
		}
	}

	/// <summary>The screen-reverse window saves what its box shows: a decision with the box untouched keeps the setting,
	/// one with the box ticked turns it on.</summary>
	[Fact]
	public void ScreenReverseSavesWhatTheBoxShows()
	{
		sysScene scene = NewPlayer();
		appPlayerPrefs.ScreenReverse = false;
		appHomeOtherWindowView view = Open(scene, "screenReverse", new appHomeOtherWindowView("screenReverse", appHomeOtherWindowView.ViewMode.SCREEN_REVERSE));
		foreach (bool tick in new[] { false, true })
		{
			if (tick) Tap("CheckBox");
			Tap("Btn_Decision");
			Assert.True(TestUtil.Frames(() => !view.isInput) && TestUtil.Frames(() => view.isInput), "no decision; " + Player.Screen());
			Assert.Equal(tick, appPlayerPrefs.ScreenReverse);
		}
	}

	/// <summary>The download window switches from bundle to split download, which its next opening shows.</summary>
	[Fact]
	public void DownloadWindowSwitchesToSplitDownload()
	{
		sysScene scene = NewPlayer();
		appPlayerPrefs.isDownloadSplit = false;
		Open(scene, "download", new appHomeOtherWindowView("download", appHomeOtherWindowView.ViewMode.DOWNLOAD));
		Assert.Null(Player.Find("SplitDownload"));
		Tap("Btn_Change");
		Assert.True(TestUtil.Frames(() => Player.Find("SingleButton") != null && scene.viewController.GetCurrentView().isInput), "no change window");
		Tap("SingleButton");
		Assert.True(TestUtil.Frames(() => Player.Find("Panel_OtherWindow(Clone)") == null), "download window not closed");
		Assert.True(appPlayerPrefs.isDownloadSplit);
		Open(scene, "download", new appHomeOtherWindowView("download", appHomeOtherWindowView.ViewMode.DOWNLOAD));
		Assert.NotNull(Player.Find("SplitDownload/Btn_isCheck"));
		Assert.Null(Player.Find("BundleDownload"));
	}
}
