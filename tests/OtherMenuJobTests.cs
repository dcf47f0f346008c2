// The other menu, missions, the friends' invite, the download window and the event schedule: each view pushed on a
// scene as the home pushes it, driven by taps on its buttons, against the game server stand-in.
using System;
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
		scene.viewController.eventPause = false;   // taps reach the views, as in the home scene
		return scene;
	}

	static T Open<T>(sysScene scene, string id, T view) where T : sysViewBase
	{
		scene.viewController.Push(id, view);
		Assert.True(TestUtil.Frames(() => view.isOpened && view.isInput), id + " not opened; " + Player.Screen());
		return view;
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
}
