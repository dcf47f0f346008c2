// The hand-played hard stage's gimmicks: each launcher kind (the bomb too) reaches its attack on its fire clip's event,
// the only way its projectile action (appGimmickAction_Projectile) launches once the model has a fire clip.
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleHandTests
{
	[Fact]
	public void EachLauncherKindAttacksOnItsFireClipsEvent()
	{
		appStageSetting stage = BattleJobTests.LoadHardStage();
		foreach (var (area, guid) in new[] { (1, "g0002"), (0, "g0003"), (0, "g0004"), (0, "g0005") })
		{
			appObjectElement element = stage.FindElement(area, guid);
			element.Instantiate(true);
			Assert.True(TestUtil.Frames(() => element.GetOwner() != null && element.GetOwner().isValid), guid);
			appObject launcher = element.GetOwner();
			Assert.True(launcher.HasAnim("fire"), guid);
			sysAnimationEvent.Param fire = launcher.GetComponentInChildren<sysAnimationEventBehaviour>().animationEvent.GetParam("fire");
			Assert.Contains(fire.actions_begin, a => a.type == sysAnimationEvent.ActionType.ATTACK);
		}
	}
}
