// The hard stage's launcher shot (projectile 50001): the table's row flies it at the party, its attack reaches a unit's
// damage box (the gimmick's attack mask, appGimmickElement.GetHitMaskAttack) and its timer ends it; the bomb's blow (50002).
using System.IO;
using UnityEngine;
using Xunit;

public class BattleShotTests
{
	/// <summary>The served projectile table as the download hands it on.</summary>
	internal static void LoadShots()
	{
		sysJson table = new sysJson();
		table.Decode(-1, File.ReadAllText(Path.Combine(GameServerFixture.Data, "packs", "pack_projectile", "projectiles.txt")));
		appProjectileParam.Initialize();
		Assert.Null(appProjectileParam.DecodeParam(table));
	}

	/// <summary>The hard stage, and the served projectile table.</summary>
	static appStageSetting LoadHardStageAndShots()
	{
		appStageSetting stage = BattleJobTests.LoadHardStage();
		LoadShots();
		return stage;
	}

	[Fact]
	public void LauncherShotFliesAtThePartyAndReachesItsDamageBox()
	{
		appStageSetting stage = LoadHardStageAndShots();
		appObjectElement launcher = stage.FindElement(0, "g0003");
		launcher.Instantiate(true);
		Assert.True(TestUtil.Frames(() => launcher.GetOwner() != null && launcher.GetOwner().isValid));
		appObject owner = launcher.GetOwner();
		appObjectLayer layer = owner.GetObjectLayer();

		// The launcher faces the party coming from the left; the shot as appProjectileManager.CreateProjectile makes it.
		Vector3 from = owner.GetPosDrawOffset();
		appProjectile shot = new GameObject("50001").AddComponent<appProjectile>();
		shot.Initialize(layer, owner.elementBase, from, from + Vector3.left, appProjectileParam.GetData(50001));
		Assert.True(TestUtil.Frames(() => shot.GetPos().x < from.x - 3f, 2), "shot at " + shot.GetPos());
		Assert.Equal(from.y, shot.GetPos().y, 2);

		// A unit's damage box where the shot is, as appObject.SetupHit sets it up: the shot's attack reaches it.
		appCharaElement unit = appCharaManager.instance.CreateElement("p1", layer, appObject.Side.ALLY, 1, "10100101", shot.GetPos());
		sysHitObjectAABB box = new sysHitObjectAABB();
		box.Initialize(layer.hitController, "damage", unit);
		box.SetSize(Vector3.one);
		box.SetCategory(unit.GetHitCategoryDamage());
		box.AddMask(unit.GetHitMaskDamage());
		box.SetEnable(true);
		box.Calc(shot.GetPos(), Quaternion.identity, true);
		sysHitObjectSphere2D attack = shot.CreateAttackHit<sysHitObjectSphere2D>();
		attack.SetRadius(0.5f);
		attack.SetEnable(true);
		attack.Calc(shot.GetPos(), Quaternion.identity, true);
		layer.hitController.Preparation();
		sysHitController.Result[] results = new sysHitController.Result[1];
		Assert.Equal(1, layer.hitController.HitChecks(attack, ref results));
		Assert.Same(box, results[0].obj);

		Assert.True(TestUtil.Frames(() => shot.IsDead(), 5));   // its timer process ends it after 4 s
	}

	/// <summary>A stopping shot (action Stop) synced to its attacker's transform (appObject.AttackProjectile's ATTACH shot)
	/// stays on it while the attacker moves.</summary>
	[Fact]
	public void StoppedShotFollowsTheTransformItIsSyncedTo()
	{
		appStageSetting stage = LoadHardStageAndShots();
		sysJson table = new sysJson();
		table.Decode(-1, "[{\"id\": 59001, \"worldHit\": false, \"reflect\": false, \"bound\": false, \"boundRate\": 0.5, \"hitStop\": false, \"startAction\": 0, " +
			"\"mainAttr\": 1, \"mainDmgKind\": \"DEFAULT\", \"collider0\": { \"colType\": 1, \"enable\": true }, \"action\": [ { \"type\": 0, \"data\": { " +
			"\"basicParam\": { \"startVelocity\": 0.0, \"additionalSpeed\": 0.0, \"brakeRate\": 0.0, \"gravityRate\": 0.0 }, \"hit0\": { \"radius\": [1.0, 1.0, 1.0] }, " +
			"\"attack\": { \"damage\": 1.0, \"rangeAttack\": false } } } ], \"process\": [ { \"type\": 0 }, { \"type\": 0, \"timer\": 4.0 } ] }]");
		Assert.Null(appProjectileParam.DecodeParam(table));
		appObjectElement launcher = stage.FindElement(0, "g0003");
		launcher.Instantiate(true);
		Assert.True(TestUtil.Frames(() => launcher.GetOwner() != null && launcher.GetOwner().isValid));
		appObject owner = launcher.GetOwner();

		Transform source = new GameObject("attach").transform;
		Vector3 from = owner.GetPosDrawOffset();
		appProjectile shot = new GameObject("59001").AddComponent<appProjectile>();
		shot.Initialize(owner.GetObjectLayer(), owner.elementBase, from, from + Vector3.left, appProjectileParam.GetData(59001));
		shot.SetTransform(source, from - source.position);
		TestUtil.Frames(() => false, 0.2);
		source.position += Vector3.right * 3f;
		TestUtil.Frames(() => false, 0.2);
		Assert.Equal(from.x + 3f, shot.GetPos().x, 2);
	}

	/// <summary>The bomb, its area entered (appStageSetting.EnterArea unpauses it), counts down and throws its blow (50002), which flies.</summary>
	[Fact]
	public void BombCountsDownAndThrowsItsBlow()
	{
		appStageSetting stage = LoadHardStageAndShots();
		new GameObject("appCameraOperator").AddComponent<appCameraOperator>();
		new GameObject("appProjectileManager").AddComponent<appProjectileManager>().Initialize();
		appObjectElement bomb = stage.FindElement(1, "g0002");
		bomb.Instantiate(true);
		Assert.True(TestUtil.Frames(() => bomb.GetOwner() != null && bomb.GetOwner().isValid));
		Vector3 from = bomb.GetOwner().GetPosDrawOffset();
		bomb.GetOwner().SetActionPause(false);
		appProjectile blow = null;
		Assert.True(TestUtil.Frames(() => (blow = appProjectileManager.instance.GetComponentInChildren<appProjectile>()) != null, 6));
		Assert.Equal(50002L, blow.OwnIdentifier());
		Assert.True(TestUtil.Frames(() => Mathf.Abs(blow.GetPos().x - from.x) > 2f, 2), "blow at " + blow.GetPos());
	}
}
