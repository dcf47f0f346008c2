// Co-op from the guest's side: appHomeQuestMultiView (the game's lobby and room views) against the game server and
// Photon server stand-ins, the host being a second appPhotonManager in a room it registered with the server.
using UnityEngine;
using Xunit;

public class CoopJobTests
{
	internal const int QuestId = 61000101;

	/// <summary>The host's room (passcode 123) registered with the game server, and the guest's lobby open with the
	/// passcode given; returns the host's client.</summary>
	internal static appPhotonManager HostAndLobby(ServerProcess game, ServerProcess photon, int guestPasscode, out appHomeQuestMultiView lobby)
	{
		TestUtil.ResetEngine();
		appNetwork.ChangeHostApi(game.Url);
		sysScene scene = TestUtil.LoadScene("empty");
		appUIAtlasContainer.Create();   // as the home scene does, and it takes taps
		scene.viewController.eventPause = false;
		string guestUuid = NetworkTests.Signup("Guest");
		string hostUuid = NetworkTests.Signup("Host");
		appNetworkElement.DataUser host = NetworkTests.Login(hostUuid);
		appPlayerPrefs.DeleteSystem();
		appPlayerPrefs.SetUuid(hostUuid);   // the room's owner
		appPhotonManager client = new GameObject("host").AddComponent<appPhotonManager>();
		client.m_AppId = "test";
		client.Initialize();
		client.Connect("Host", "127.0.0.1", 0, photon.Port);
		Assert.True(TestUtil.Frames(() => client.IsJoinedLobby()), "host not in the lobby");
		appCommon.instance.valueList.SetField("quest", QuestId.ToString());   // as the host's deck view keeps it
		client.CreateRoom(appCommonParam.PLAYER_MAX, 123);
		Assert.True(TestUtil.Frames(() => client.IsJoined()), "no room made");
		appCommon.instance.playerDesc.Clear();
		appCommon.instance.playerDesc.Add(0, 1, "10100101", host.leader_user_char_id, true);
		client.GetLocalPlayer().SetCustomId(hostUuid);   // as the host's room view sets it
		client.GetLocalPlayer().SetUserId(host.id);
		client.GetLocalPlayer().SetTroops(host.id.ToString(), appCommon.instance.playerDesc);
		client.GetLocalPlayer().SetState(appTeamPlayer.State.ENTRY);
		client.Send_AddTeamMember(0, client.GetPlayerId());   // the host's first team, as its room view starts it
		TestUtil.Call<object>(new appNetElm_MatchingRegisters(new appNetElm_MatchingRegisters.Request
		{
			hostname = "127.0.0.1:" + photon.Port, room_id = client.GetRoomName(), passcode = "123", quest_id = QuestId,
			user_char_id = host.leader_user_char_id, team_luck_user_char_id = host.leader_user_char_id,
		}));

		appNetworkElement.DataUser guest = NetworkTests.Login(guestUuid);
		appPlayerPrefs.SetUuid(guestUuid);
		appAsset.instance.StartDownloadAll();   // the lobby's atlases, as the title downloads them
		Assert.True(TestUtil.Frames(() => !appAsset.instance.IsBusy(), 120), "no download");
		appCommon.instance.playerDesc.Clear();
		appCommon.instance.playerDesc.Add(0, 1, "10100101", guest.leader_user_char_id, true);
		appPlayerPrefs.nextDayAtTime = appNetworkElement.GetCurrentTime() + 86400;   // as the login sets it
		appPlayerPrefs.multiRoomPassEnable = true;
		appPlayerPrefs.multiRoomPasscode = guestPasscode;
		lobby = new appHomeQuestMultiView("multiQuest", appHomeQuestMultiView.ViewMode.GUEST);
		scene.viewController.Push("multiQuest", lobby);
		appHomeQuestMultiView view = lobby;
		Assert.True(TestUtil.Frames(() => view.state.GetCurrentStateName() == "mainLobby" && view.isInput, 20), "lobby not open; " + Player.Screen());
		return client;
	}

	static string Label(string path) { return Player.Find(path).GetComponent<UILabel>().text; }

	internal static void Join(appHomeQuestMultiView lobby, appPhotonManager host)
	{
		Assert.True(TestUtil.Frames(() => Player.Find("Room01") != null && lobby.state.GetCurrentStateName() == "mainLobby" && lobby.isInput),
			"room not listed; " + Player.Screen());
		UICamera.Tap(Player.Find("Room01"));
		Assert.True(TestUtil.Frames(() => Player.Find("Panel_QuestMultiRoom(Clone)/Player02/PlayerName") != null && host.GetPlayerList().Count == 2, 20),
			"not in the room; " + Player.Screen());
	}

	/// <summary>The guest's lobby lists the host's room only under its passcode; joined, the room shows both players and
	/// the guest has no start button.</summary>
	[Fact]
	public void GuestFindsTheRoomByItsPasscodeAndJoins()
	{
		using (ServerProcess photon = new ServerProcess("PhotonServer", "{0}"))
		using (ServerProcess game = new ServerProcess("GameServer", "--port {0} --photon-port " + photon.Port))
		{
			appHomeQuestMultiView lobby;
			appPhotonManager host = HostAndLobby(game, photon, 456, out lobby);
			Assert.Null(Player.Find("Room01"));

			appPlayerPrefs.multiRoomPasscode = 123;
			UICamera.Tap(Player.Find("Btn_Retry"));
			Join(lobby, host);
			Assert.Equal("Host", Label("Panel_QuestMultiRoom(Clone)/Player01/PlayerName"));
			Assert.Equal("Guest", Label("Panel_QuestMultiRoom(Clone)/Player02/PlayerName"));
			Assert.Null(Player.Find("Panel_QuestMultiRoom(Clone)/Btn_Start"));
			lobby.viewController.Release();
			host.Release();
			appPhotonManager.DestroyInstance();
		}
	}
}
