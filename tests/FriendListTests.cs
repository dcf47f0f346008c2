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
			TestUtil.ResetEngine();
			appNetwork.ChangeHostApi(server.Url);
			sysScene scene = TestUtil.LoadScene("empty");

			string myUuid = NetworkTests.Signup("Me"), buddyUuid = NetworkTests.Signup("Buddy");
			appNetworkElement.DataUser buddy = NetworkTests.Login(buddyUuid);
			appNetworkElement.DataUser me = NetworkTests.Login(myUuid);
			TestUtil.Call<object>(new appNetElm_FriendApply(new appNetElm_FriendApply.Request { target_user_id = buddy.id }));
			NetworkTests.Login(buddyUuid);
			TestUtil.Call<object>(new appNetElm_FriendAccept(new appNetElm_FriendAccept.Request { friend_id = me.id }));
			NetworkTests.Login(myUuid);
			Assert.Null(appPlayerPrefs.GetFriends());

			appHomeFriendListView view = new appHomeFriendListView("friendList", appHomeFriendListView.ViewMode.LIST);
			scene.viewController.Push("friendList", view);
			Assert.True(TestUtil.Frames(() => view.isOpened), "list not opened; " + Player.Screen());
			Assert.Equal(new[] { buddy.id }, System.Array.ConvertAll(appPlayerPrefs.GetFriends(), f => f.friend_user.id));
			GameObject row = Player.Find("Item01");
			Assert.NotNull(row);
			Assert.Equal("Buddy", NGUIUtil.FindChildComponentAll<UILabel>(row, "PlayerName", true).text);
			Assert.Null(Player.Find("Item02"));
		}
	}
}
