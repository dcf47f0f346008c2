// The friend list: a friend made through the game's own requests (apply, accept) against the game server stand-in,
// then appHomeFriendListView fetches /friend/list and shows a row for the friend.
using UnityEngine;
using Xunit;

public class FriendListTests
{
	[Fact]
	public void FriendListShowsTheFriend()
	{
		using (ServerProcess server = new ServerProcess("GameServer", "--port {0}"))
		{
			appNetworkElement.DataUser me, buddy;
			sysScene scene = TestUtil.FriendRequest(server, out me, out buddy);
			TestUtil.Call<object>(new appNetElm_FriendAccept(new appNetElm_FriendAccept.Request { friend_id = buddy.id }));
			// The friend cache stays unset until the list view fetches /friend/list, so the row
			// checked below can only come from that fetch.
			Assert.Null(appPlayerPrefs.GetFriends());

			appHomeFriendListView view = new appHomeFriendListView("friendList", appHomeFriendListView.ViewMode.LIST);
			scene.viewController.Push("friendList", view);
			Assert.True(TestUtil.Frames(() => view.isOpened), "list not opened; " + Player.Screen());
			// Exactly one friend, the buddy.
			Assert.Equal(new[] { buddy.id }, System.Array.ConvertAll(appPlayerPrefs.GetFriends(), f => f.friend_user.id));
			GameObject row = Player.Find("Item01");
			Assert.NotNull(row);
			Assert.Equal("Buddy", NGUIUtil.FindChildComponentAll<UILabel>(row, "PlayerName", true).text);
			// A second row would mean a duplicate or an extra friend.
			Assert.Null(Player.Find("Item02"));
		}
	}

	/// <summary>The invite view's Yes opens the redirect page; the app comes back (the home scene's resume) with the code of
	/// the link the browser opened.</summary>
	static appHomeOtherInviteView InviteYes(sysScene scene)
	{
		appHomeOtherInviteView view = new appHomeOtherInviteView("invite", appHomeOtherInviteView.DispType.OnMenu);
		scene.viewController.Push("invite", view);
		Assert.True(TestUtil.Frames(() => Player.Find("btn_MakeYes") != null), "no invite window; " + Player.Screen());
		UICamera.Tap(Player.Find("btn_MakeYes"));
		// The condition never holds, so this just runs frames for the whole limit and lets the
		// tap's redirect go out before the resume.
		TestUtil.Frames(() => false, 0.2);
		view.SetResume();
		return view;
	}

	[Fact]
	public void InviteeJoinsByTheOpenedLinkOnceAndBothAreFriends()
	{
		using (ServerProcess server = new ServerProcess("GameServer", "--port {0}"))
		{
			TestUtil.ResetEngine();
			appNetwork.ChangeHostApi(server.Url);
			sysScene scene = TestUtil.LoadScene("empty");
			scene.viewController.eventPause = false;
			appUIAtlasContainer.Create();
			string inviterUuid = NetworkTests.Signup("Inviter"), inviteeUuid = NetworkTests.Signup("Invitee");
			appNetworkElement.DataUser inviter = NetworkTests.Login(inviterUuid);
			Application.openedLink = TestUtil.Call<appNetElm_InvitationGenerate.Response>(   // the invitee's browser opens the link
				new appNetElm_InvitationGenerate(new appNetElm_InvitationGenerate.Request())).invitation_url;
			appNetworkElement.DataUser invitee = NetworkTests.Login(inviteeUuid);
			appAsset.instance.StartDownloadAll();   // the title's download: the invite window's atlases
			Assert.True(TestUtil.Frames(() => !appAsset.downloader.IsBusy(), 30), "download; " + Player.Screen());
			// openedLink is static; clear it even on failure so later tests, which run one at a
			// time, don't resume with this link.
			try
			{
				InviteYes(scene);
				Assert.True(TestUtil.Frames(() => Player.Find("btn_BeYes") != null), "no be-friend window; " + Player.Screen());
				UICamera.Tap(Player.Find("btn_BeYes"));
				Assert.True(TestUtil.Frames(() => appPlayerPrefs.GetFriends() != null), "not friends; " + Player.Screen());
				Assert.Equal(new[] { inviter.id }, System.Array.ConvertAll(appPlayerPrefs.GetFriends(), f => f.friend_user.id));
				Assert.True(TestUtil.Frames(() => Player.Find("appSystemWindow(Clone)/Ok/OkButton") != null), "no success window; " + Player.Screen());
				UICamera.Tap(Player.Find("appSystemWindow(Clone)/Ok/OkButton"));
				Assert.True(TestUtil.Frames(() => scene.viewController.GetCurrentView<appHomeOtherInviteView>() == null), "view not closed; " + Player.Screen());

				InviteYes(scene);   // a second join by the same invitee
				Assert.True(TestUtil.Frames(() => Player.Find("appSystemWindow(Clone)/Ok/OkButton") != null), "no refusal; " + Player.Screen());
				Assert.Contains("30007", Player.Find("appSystemWindow(Clone)/Ok/Title").GetComponent<UILabel>().text);   // already joined
				Assert.Null(Player.Find("btn_BeYes"));
				UICamera.Tap(Player.Find("appSystemWindow(Clone)/Ok/OkButton"));
				// Let the window close before the user is switched.
				TestUtil.Frames(() => false, 0.3);
				// From the inviter's side: the friendship is mutual, and the refused second join
				// added no duplicate.
				NetworkTests.Login(inviterUuid);
				Assert.Equal(new[] { invitee.id }, System.Array.ConvertAll(TestUtil.Call<appNetElm_FriendList.Response>(new appNetElm_FriendList()).friend_list, f => f.friend_user.id));
			}
			finally { Application.openedLink = null; }
		}
	}
}
