// Losing a battle: the continue window the battle pushes once its team has fallen with no revives left
// (appGameMainView.StateContinue_Main, END_RESULT), its No and the retire confirm, the game-over window the battle then
// pushes (StateGameOver_Main, END_DIRECTION), which closes itself into GAMEOVER, and the game-over tips (END_WAIT).
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

public class BattleLoseTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public BattleLoseTests(GameServerFixture server) { m_Server = server; }

	static string Label(string path) { GameObject go = Player.Find(path); return go == null ? null : go.GetComponent<UILabel>().text; }

	static void Tap(string name, System.Func<bool> then)
	{
		Assert.True(TestUtil.Frames(() => Player.Find(name) != null), "no " + name + "\n" + Player.Screen());
		UICamera.Tap(Player.Find(name));
		Assert.True(TestUtil.Frames(then), name + "\n" + Player.Screen());
	}

	[Fact]
	public void ContinueWindowShowsTheOrbsAndItsNoEndsInGameOverTips()
	{
		BattleJobTests.LoadHardStage();   // the battle's stage, whose boss is not beaten (a cleared battle closes the window at once)
		appNetwork.ChangeHostApi(m_Server.Url);
		int orbs = NetworkTests.Login(NetworkTests.Signup("Player")).totalMoney;
		// The tables the title downloads: quests, messages, tips.
		Assert.True(appStageParam.Decode(StageTests.Table("masters", "stages.json")));
		appMessageParam.Decode((IDictionary)MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(GameServerFixture.Data, "packs", "pack_messages", "message.txt"))));
		Assert.Null(appTipsParam.Decode(StageTests.Table("packs", "pack_tips", "tips.txt")));
		Assert.False(appCommon.instance.IsBattleClear());
		appStageParam.QuestData quest = appCommon.instance.battleInfo.questData = appStageParam.GetQuestData("62000101");
		sysViewController views = sysSceneManager.instance.current.viewController;
		views.eventPause = false;
		appUIAtlasContainer.Create();   // as the game scene does, which also lets its windows take taps

		views.Push("continue", new appGameWindowView("continue", appGameWindowView.WINDOW_TYPE.CONTINUE_HOST));
		Assert.True(TestUtil.Frames(() => Label("ContinueHost/haveOrbNum") != null && views.GetCurrentView().isInput), Player.Screen());
		Assert.Equal(quest.GetName(), Label("Panel_GameWindow(Clone)/QuestName"));
		Assert.NotEmpty(quest.GetName());
		Assert.Contains(orbs.ToString(), Label("ContinueHost/haveOrbNum"));

		Tap("CHNo", () => views.GetLayer("checkRetire") != null && views.GetCurrentView() != null && views.GetCurrentView().isInput);
		Tap("DoubleButtonLeft", () => appTeamManager.localPlayer.IsState(appTeamPlayer.State.RETIRE));

		views.Push("gameover", new appGameWindowView("gameover", appGameWindowView.WINDOW_TYPE.GAMEOVER));
		Assert.True(TestUtil.Frames(() => views.GetLayer("gameover") == null && appTeamManager.localPlayer.IsState(appTeamPlayer.State.GAMEOVER)), Player.Screen());
		appTipsManager.CreateAndActive(appTipsParam.DispType.GAMEOVER, appTipsManager.TipsWindowType.BIG_WINDOW,
			new appTipsManager.ActivateRequestParam { ActiveButtonClose = true, ActiveCollider = true, IsRandom = true, IsAutoChange = false });
		Assert.True(TestUtil.Frames(() => appTipsManager.Instance.IsOpened), Player.Screen());
		Assert.Equal(appTipsParam.gameover[0].GetTitle(), Label("TipsBig/NotUseBanner/LabelTitle"));
		Assert.NotEmpty(appTipsParam.gameover[0].GetTitle());
		Assert.Equal(appTipsParam.gameover[0].GetMessage(), Label("TipsBig/NotUseBanner/LabelText"));
		string screen = Player.Screen();   // only the window opened is shown
		Assert.Contains("TipsBig/NotUseBanner/LabelTitle", screen);
		Assert.DoesNotContain("TipsMedium", screen);
	}
}
