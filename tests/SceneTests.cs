// The start: the player's first scene (splash) hands over to the title scene through sysSceneManager.
using Xunit;

public class SceneTests
{
	static sysScene Current { get { return sysSceneManager.instance != null ? sysSceneManager.instance.current : null; } }

	[Fact]
	public void SplashHandsOverToTitle()
	{
		TestUtil.ResetEngine();
		Player.Start();
		Assert.True(TestUtil.Frames(() => Current is appSplashScene, 5), "no splash scene");
		Assert.True(TestUtil.Frames(() => Current is appTitleScene, 20), "scene: " + (Current == null ? "-" : Current.GetType().Name));
	}
}
