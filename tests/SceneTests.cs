// The start: the player's first scene (splash) hands over to the title scene through sysSceneManager.
using Xunit;

public class SceneTests
{
	static sysScene Current { get { return sysSceneManager.instance != null ? sysSceneManager.instance.current : null; } }

	[Fact]
	public void SplashHandsOverToTitle()
	{
		using (ServerProcess server = new ServerProcess("GameServer", "--port {0}"))
		{
			TestUtil.ResetEngine();
			appNetwork.ChangeHostApi(server.Url);   // as the player's --api does
			Player.Start();
			Assert.True(TestUtil.Frames(() => Current is appSplashScene, 5), "no splash scene");
			Assert.True(TestUtil.Frames(() => Current is appTitleScene, 20), "scene: " + (Current == null ? "-" : Current.GetType().Name));
		}
	}
}
