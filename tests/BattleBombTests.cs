// The energy bomb: the battle's cheers (Panel_GameMain's CheerRoot, as appGameMainView joins them) take a device shake
// between areas, their segments charge the team's bomb, and the flick's fire then throws it: its blow lands and strikes.
using UnityEngine;
using Xunit;

public class BattleBombTests
{
	[Fact]
	public void ShakenCheersChargeTheBombThatThenGoesOff()
	{
		// The game scene's start and the battle view's stage load, with a party leader: the first quest's map.
		appTeam team = BattleJobTests.LoadStage("610001.json", "69000001", () =>
		{
			new GameObject("appProjectileManager").AddComponent<appProjectileManager>().Initialize();
			BattleShotTests.LoadShots();
			new GameObject("appBattleEvent").AddComponent<appBattleEvent>();
			new GameObject("appEffectController").AddComponent<appEffectController>();
			Camera.main.gameObject.AddComponent<appCameraOperator>();
			appCommon.instance.playerDesc.Add(0, 1, "10100101", 1, true);
		});
		sysHitBehaviourGeoLine floor = new GameObject("stage").AddComponent<sysHitBehaviourGeoLine>();   // the road's floor, as its stage (appStage) sets it up
		floor.Initialize(team.GetObjectLayer().hitController, team.stageSetting.GetAreaInfo(0).hitGeo);
		floor.Calc(Vector3.zero, Vector3.one, true);
		GameObject panel = (GameObject)Object.Instantiate(Resources.Load("FilesBuiltin/Prefabs/UI/InGame/Panel_GameMain"));
		appUICheerController.Remove();   // as a battle view's release does (an earlier test's battle leaves its cheers)
		appUICheerController.Create(NGUIUtil.FindChildAll(panel, "CheerRoot", true));
		sysMonoSingleton<sysSecurityLog>.instance.Initialize();   // the battle's start, as the game scene and the view run it
		sysMonoSingleton<sysSecurityLog>.instance.StartWave(team.stageSetting.GetCurrentArea());
		Camera.main.transform.position = new Vector3(0f, 0f, -100f);   // where appStageSetting.InitCamera puts it (the area's default zoom)
		team.RegistEnergyBombCameraPos();
		TestUtil.Frames(() => false, 0.2);
		team.FireEnergyBomb();   // no charge yet: nothing goes off
		Assert.False(team.IsFireEnergyBombEnable());

		appTeamManager.localPlayer.SetupGroup();   // the party, as the battle view's load places it: the leader throws the blow
		team.InstantiatePlayer();
		Assert.True(TestUtil.Frames(() => appTeamManager.localPlayer.GetLeaderMember().GetObject() != null));
		appUICheerController.instance.StartCheer();   // an area cleared
		int frame = 0;
		Assert.True(TestUtil.Frames(() =>
		{
			EngineHost.SetAcceleration(new Vector3(++frame % 2 == 0 ? 2.5f : -2.5f, 0f, -1f));   // the device shaken
			sysInputManager.Update();   // as the game manager's and the battle view's updates run them
			appUICheerController.instance.Update();
			return team.GetEnergyBombChargeCount() > 0;
		}), "no charge; cheering " + appUICheerController.IsStarted() + ", shake " + appUICheerController.instance.IsEnableShake() + ", dt " + sysTimerManager.DeltaTime);
		Assert.True(team.IsFireEnergyBombEnable());

		sysHitController.PreparationAll();   // as the scene's update does each frame: the stage's floors for the thrown line
		team.FireEnergyBomb();
		Assert.Contains(EngineHost.SceneObjects(), g => g.activeInHierarchy && g.name == "Eff_genki_shoot");
		Assert.False(team.IsFireEnergyBombEnable());
		// The bomb carries its blow (39123460) from where the table's constants set it, down the thrown line to the floor
		// ahead; landing, the blow strikes and ends.
		appProjectile blow = appProjectileManager.instance.GetComponentInChildren<appProjectile>();
		Assert.Equal(39123460L, blow.OwnIdentifier());
		Vector3 from = blow.GetPos();
		Assert.True(TestUtil.Frames(() => { sysHitController.PreparationAll(); return blow.IsDead(); }, 8), "blow from " + from + " at " + blow.GetPos());   // the scene's update prepares the hits
	}
}
