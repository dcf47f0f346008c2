// The co-op battle's start from the guest's side: its room view follows the host into the game scene, whose
// appGameMultiView waits for the host through the room (the host's player state, quest run and master state); the host
// is the test's second appPhotonManager, as in CoopJobTests.
using UnityEngine;
using Xunit;

public class CoopBattleTests
{
	static appGameMultiView Battle()
	{
		appGameScene scene = sysSceneManager.instance.current as appGameScene;
		sysViewLayer layer = scene != null ? scene.viewController.GetLayer("gameMain") : null;
		return layer != null ? layer.GetView("gameMain") as appGameMultiView : null;
	}

	/// <summary>The guest's room view follows the host's TOGAME with the room's quest, keeping its connection; its battle loads
	/// once the host's game has, shows its players, marks itself GAMING and holds its start until the host sets the room
	/// GAMING; then it plays its start into the main state, its life on its player.</summary>
	[Fact]
	public void GuestsBattleStartsWithTheHost()
	{
		using (ServerProcess photon = new ServerProcess("PhotonServer", "{0}"))
		using (ServerProcess game = new ServerProcess("GameServer", "--port {0} --photon-port " + photon.Port))
		{
			appHomeQuestMultiView lobby;
			appPhotonManager host = CoopJobTests.HostAndLobby(game, photon, 123, out lobby);
			Object.DontDestroyOnLoad(host.gameObject);   // the host's client outlives the guest's scenes
			string guestUuid = appPlayerPrefs.GetUuid();
			NetworkTests.Login(host.GetRoom().GetOwner());   // the host's game prepares its run under its own session
			long hostRun = TestUtil.Call<appNetElm_QuestPrepare.Response>(new appNetElm_QuestPrepare(
				new appNetElm_QuestPrepare.Request { quest_id = CoopJobTests.QuestId })).user_quest_id;
			NetworkTests.Login(guestUuid);
			CoopJobTests.Join(lobby, host);
			var guest = host.GetPlayer(appPhotonManager.instance.GetPlayerId());
			appCommon.instance.valueList.SetField("multi", true);   // as the guest's home sets it for the lobby

			appCommon.instance.valueList.SetField("quest", string.Empty);
			EngineHost.loadLevel = Player.LoadScene;   // the room view's PushScene("game") builds the game scene as the player does
			host.GetRoom().SetState(appTeamManager.MasterState.TOGAME);
			Assert.True(TestUtil.Frames(() => guest.GetState() == appTeamPlayer.State.TOGAME), "guest did not follow");
			Assert.Equal(CoopJobTests.QuestId.ToString(), appCommon.instance.valueList.GetFieldString("quest"));   // the room's quest
			Assert.False(appHomeQuestMultiView.IsCancel);   // the connection stays for the battle
			host.GetRoom().SetQuestId(hostRun);   // the host's game loaded: its run published, its player LOADED
			host.GetLocalPlayer().SetState(appTeamPlayer.State.LOADED);
			Assert.True(TestUtil.Frames(() => guest.GetState() == appTeamPlayer.State.GAMING, 120), "guest not set up; " + Player.Screen());
			Assert.Equal(guest.GetLifeMax(), guest.GetLife());
			Assert.True(guest.GetLifeMax() > 0f, "no life sent");
			TestUtil.Frames(() => false, 2);
			Assert.Equal("start", Battle().state.GetCurrentStateName());   // held until the room is GAMING

			host.GetLocalPlayer().SetState(appTeamPlayer.State.GAMING);   // as the host's START_SETUPED does
			host.GetRoom().SetState(appTeamManager.MasterState.GAMING);
			Assert.True(TestUtil.Frames(() => Battle().state.GetCurrentStateName() == "main", 30), "battle not started; " + Player.Screen());
			Assert.True(appCommon.instance.battleInfo.isMultiPlay);
			Assert.False(appCommon.instance.battleInfo.isHostPlayer);
			Assert.Equal(2, appTeamManager.instance.GetPlayerList().Count);
			host.Release();
			appPhotonManager.DestroyInstance();
			EngineHost.loadLevel = null;
		}
	}
}
