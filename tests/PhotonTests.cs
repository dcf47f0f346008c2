// Co-op: two game-side clients (appPhotonManager, each with its appPhoton) meet in one room of the Photon server stand-in,
// see each other's properties, and the master gets a guest's event with the custom type appPhotonCustomTypes registers.
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

public class PhotonTests
{
	static appPhotonManager Client(string name, int port)
	{
		appPhotonManager client = new GameObject(name).AddComponent<appPhotonManager>();
		client.m_AppId = "test";
		client.Initialize();
		client.Connect(name, "127.0.0.1", 0, port);
		return client;
	}

	[Fact]
	public void TwoClientsMeetInARoom()
	{
		using (ServerProcess server = new ServerProcess("PhotonServer", "{0}"))
		{
			TestUtil.ResetEngine();
			appCommon.CreateInstance();
			appNetworkElement.DataUser user = appPlayerPrefs.playerData;
			user.name = "Host";
			appPlayerPrefs.playerData = user;
			appPhotonManager host = Client("host", server.Port), guest = Client("guest", server.Port);
			Assert.True(TestUtil.Frames(() => host.IsJoinedLobby() && guest.IsJoinedLobby()), "not in the lobby");

			host.CreateRoom(3);
			Assert.True(TestUtil.Frames(() => host.IsJoined()), "no room made");
			Assert.True(host.IsMasterClient());
			host.GetLocalPlayer().SetUserId(11);
			string room = host.GetRoomName();
			Assert.True(TestUtil.Frames(() => guest.GetRoomInfo(room) != null), "room not listed");
			Assert.Equal(appPhotonManager.VERSION, guest.GetRoomInfo(room).GetVersion());
			Assert.Equal("Host", guest.GetRoomInfo(room).GetOwnerName());

			guest.JoinRoom(room);
			Assert.True(TestUtil.Frames(() => guest.IsJoined() && host.GetPlayerList().Count == 2), "guest did not join");
			// The host's id comes with the join or, where the server took the guest in first, as the next property event.
			Assert.True(TestUtil.Frames(() => guest.GetPlayer(host.GetPlayerId()).GetUserId() == 11L), "host's user id not seen");
			guest.GetLocalPlayer().SetState(appTeamPlayer.State.LOADED);
			Assert.True(TestUtil.Frames(() => host.GetPlayer(guest.GetPlayerId()).GetState() == appTeamPlayer.State.LOADED), "guest state not seen");

			EventData got = null;
			host.m_Network.EventAction += e => got = e;
			guest.SendEvent(appPhotonManager.ReceiverGroup.MASTER, new appBattleEventData_PlayerDead { id = guest.GetPlayerId() }, true);
			Assert.True(TestUtil.Frames(() => got != null), "no event");
			appBattleEventData_PlayerDead dead = got.Parameters[ExitGames.Client.Photon.LoadBalancing.ParameterCode.CustomEventContent] as appBattleEventData_PlayerDead;
			Assert.NotNull(dead);
			Assert.Equal(guest.GetPlayerId(), dead.id);

			host.Release();
			guest.Release();
		}
	}
}
