// The texts: the game downloads the served message pack as it does at the title and loads it; a window it opens from a
// served reply then shows the pack's text with the caller's placeholder filled.
using UnityEngine;
using Xunit;

public class TextJobTests
{
	[Fact]
	public void ServedReplyWindowShowsThePacksText()
	{
		using (ServerProcess server = new ServerProcess("GameServer", "--port {0}"))
		{
			appNetworkElement.DataUser me, buddy;
			sysScene scene = TestUtil.FriendRequest(server, out me, out buddy);

			appAsset.instance.Initialize();   // as appGameManager does at start
			appAsset.instance.StartDownload();   // the title's download of the files it uses first, the message pack among them
			Assert.True(TestUtil.Frames(() => !appAsset.instance.IsDownloading(), 30), "download not done");
			appMessageParam.Initialize();
			scene.StartCoroutine(appMessageParam.Load());
			Assert.True(TestUtil.Frames(() => appMessageParam.isLoaded), "pack not loaded");

			appUIAtlasContainer.Create();   // as the home scene does
			appHomeParams.Create(null);   // as the home's main view does
			appHomeParams.Instance.SetFoundFriend(TestUtil.Call<appNetElm_FriendFind.Response>(
				new appNetElm_FriendFind(new appNetElm_FriendFind.Request { friend_code = buddy.friend_code })).friend_user);
			appHomeFriendSearchResultView view = new appHomeFriendSearchResultView("searchResult");
			scene.viewController.eventPause = false;   // as the home scene does once it is idle
			scene.viewController.Push("searchResult", view);
			Assert.True(TestUtil.Frames(() => view.isInput), "result not opened; " + Player.Screen());
			UICamera.Tap(Player.Find("Btn_Prefer"));
			// The reply's status first opens the error window from the built-in table, then the view's own window.
			GameObject ok = null;
			Assert.True(TestUtil.Frames(() => (ok = Player.Find("appSystemWindow(Clone)/Ok/OkButton")) != null), "no error window; " + Player.Screen());
			Assert.Equal("This player has already sent you a request.", Player.Find("appSystemWindow(Clone)/Ok/Msg").GetComponent<UILabel>().text);
			UICamera.Tap(ok);
			GameObject window = null;
			Assert.True(TestUtil.Frames(() => (window = Player.Find("SingleWindow")) != null), "no window; " + Player.Screen());
			Assert.Equal("Friend request", NGUIUtil.FindChildComponentAll<UILabel>(window, "Title", true).text);
			Assert.Equal("Buddy has already sent you a friend request. Accept it?", NGUIUtil.FindChildComponentAll<UILabel>(window, "Msg", true).text);
		}
	}
}
