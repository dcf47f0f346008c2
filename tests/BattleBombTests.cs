// The energy bomb as a player throws it: the road's area cleared, the battle's cheers (Panel_GameMain's CheerRoot, as
// appGameMainView joins them) take a device shake, their segments charge the team's bomb, and the flick's fire throws it
// from where it waits on the battle camera's screen, the camera following the party: its blow lands ahead and strikes,
// and a new bomb charges and goes off the same way in that cheer window.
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
			Camera.main.fieldOfView = Player.BattleFieldOfView;   // the game scene's camera, as the player builds it
			appCommon.instance.playerDesc.Add(0, 1, "10100101", 1, true);
		});
		appStageSetting stage = team.stageSetting;
		sysHitBehaviourGeoLine floor = new GameObject("stage").AddComponent<sysHitBehaviourGeoLine>();   // the road's floor, as its stage (appStage) sets it up
		floor.Initialize(team.GetObjectLayer().hitController, stage.GetAreaInfo(0).hitGeo);
		floor.Calc(Vector3.zero, Vector3.one, true);
		GameObject panel = (GameObject)Object.Instantiate(Resources.Load("FilesBuiltin/Prefabs/UI/InGame/Panel_GameMain"));
		appUICheerController.Remove();   // as a battle view's release does (an earlier test's battle leaves its cheers)
		appUICheerController.Create(NGUIUtil.FindChildAll(panel, "CheerRoot", true));
		sysMonoSingleton<sysSecurityLog>.instance.Initialize();   // the battle's start, as the game scene and the view run it
		sysMonoSingleton<sysSecurityLog>.instance.StartWave(stage.GetCurrentArea());
		appTeamManager.localPlayer.SetupGroup();   // the party, as the battle view's load places it: the leader throws the blow
		team.InstantiatePlayer();
		Assert.True(TestUtil.Frames(() => appTeamManager.localPlayer.GetLeaderMember().GetObject() != null));
		// The battle view's camera: the follow camera at the area's distance, then after the party's leader.
		appGameCameraFollow follow = new appGameCameraFollow("follow");
		appCameraOperator.instance.PushCamera(false, follow);
		stage.UpdateCameraRange(0);
		stage.UpdateCameraZoom(0, true);
		stage.InitCamera(true, 0);
		follow.ChangeFollowTarget((appChara)appTeamManager.localPlayer.GetLeaderMember().GetObject(), true, 0.2f);
		TestUtil.Frames(() => false, 0.2);
		team.RegistEnergyBombCameraPos();
		team.FireEnergyBomb();   // no charge yet: nothing goes off
		Assert.False(team.IsFireEnergyBombEnable());

		stage.GetAreaInfo(1).loaded = true;   // (the boss area's boss is not built here)
		stage.LoadNextArea(0);   // the road cleared: the cheers start, the camera may go on to the boss area
		for (int bomb = 0; bomb < 2; bomb++)
		{
			int frame = 0, shakes = 0;
			Assert.True(TestUtil.Frames(() =>
			{
				EngineHost.SetAcceleration(new Vector3(shakes < 3 ? (++frame % 2 == 0 ? 2.5f : -2.5f) : 0f, 0f, -1f));   // the device shaken three times
				sysInputManager.Update();   // as the game manager's and the battle view's updates run them
				appUICheerController.instance.Update();
				if (appUICheerController.instance.IsEnableShake() && sysInputManager.IsShake()) shakes++;
				return team.IsFireEnergyBombEnable();   // a new bomb, charged
			}), "no charge; cheering " + appUICheerController.IsStarted() + ", shake " + appUICheerController.instance.IsEnableShake());
			sysHitController.PreparationAll();   // as the scene's update does each frame: the stage's floors for the thrown line
			team.FireEnergyBomb();
			Assert.Contains(EngineHost.SceneObjects(), g => g.activeInHierarchy && g.name == "Eff_genki_shoot");
			Assert.False(team.IsFireEnergyBombEnable());
			// The bomb carries its blow (39123460) down the thrown line to the floor ahead; landing, the blow strikes and ends.
			appProjectile blow = appProjectileManager.instance.GetComponentInChildren<appProjectile>();
			Assert.Equal(39123460L, blow.OwnIdentifier());
			Vector3 from = blow.GetPos();
			Assert.True(TestUtil.Frames(() => { sysHitController.PreparationAll(); return blow.IsDead(); }, 8), "blow from " + from + " at " + blow.GetPos() + ", camera " + Camera.main.transform.position);
		}
	}
}
