using UnityEngine;
using Xunit;

// sysHitController as an attack meets a body: the attack shape asks the controller for what it touches, the way
// appAttackHit (AABB, OBB, Sphere2D) and appItem (Sphere2D) call HitChecks.
public class HitTests
{
	static sysHitObject Make(string shape, sysHitController controller, sysHitObject.Category category, sysHitObject.Category mask, Vector3 pos)
	{
		sysHitObject hit;
		if (shape == "AABB") hit = new sysHitObjectAABB();
		else if (shape == "OBB") hit = new sysHitObjectOBB();
		else hit = new sysHitObjectSphere2D();
		hit.Initialize(controller, shape, null);
		if (hit is sysHitObjectAABB) ((sysHitObjectAABB)hit).SetSize(Vector3.one);
		if (hit is sysHitObjectOBB) { ((sysHitObjectOBB)hit).SetSize(Vector3.one); ((sysHitObjectOBB)hit).SetRot(0f, 0f, 45f); }
		if (hit is sysHitObjectSphere2D) ((sysHitObjectSphere2D)hit).SetRadius(0.5f);
		hit.SetCategory(category);
		hit.AddMask(mask);
		hit.SetEnable(true);
		hit.Calc(pos, Quaternion.identity, true);
		return hit;
	}

	// Unit box, unit box turned 45 degrees, circle of radius 0.5. At (0.8, 0) every pair overlaps; at (1.1, 1.1) none
	// does, though the bounds of the turned box and of the circle reach over the other shape's corner.
	[Theory]
	[InlineData("AABB", "AABB")] [InlineData("AABB", "OBB")] [InlineData("AABB", "Sphere2D")]
	[InlineData("OBB", "AABB")] [InlineData("OBB", "OBB")] [InlineData("OBB", "Sphere2D")]
	[InlineData("Sphere2D", "AABB")] [InlineData("Sphere2D", "OBB")] [InlineData("Sphere2D", "Sphere2D")]
	public void AttackHitsBodyItOverlapsAndMissesOneBesideIt(string attackShape, string bodyShape)
	{
		foreach (bool overlap in new[] { true, false })
		{
			sysHitController.Create();
			sysHitController controller = sysHitController.AddController();
			sysHitObject body = Make(bodyShape, controller, sysHitObject.Category.ENEMY_DAMAGE, sysHitObject.Category.PLAYER_ATTACK, Vector3.zero);
			sysHitObject attack = Make(attackShape, controller, sysHitObject.Category.PLAYER_ATTACK, sysHitObject.Category.ENEMY_DAMAGE,
				overlap ? new Vector3(0.8f, 0f, 0f) : new Vector3(1.1f, 1.1f, 0f));
			controller.Preparation();

			sysHitController.Result[] results = new sysHitController.Result[1];
			int count;
			if (attack is sysHitObjectAABB) count = controller.HitChecks((sysHitObjectAABB)attack, ref results);
			else if (attack is sysHitObjectOBB) count = controller.HitChecks((sysHitObjectOBB)attack, ref results);
			else count = controller.HitChecks((sysHitObjectSphere2D)attack, ref results);

			Assert.Equal(overlap ? 1 : 0, count);
			if (overlap)
			{
				Assert.Same(body, results[0].obj);
				Assert.True(results[0].result.isHit);
				// A circle pushed out of a circle or a box (appItem moves an item there) stops just touching it.
				if (attackShape == "Sphere2D" && bodyShape != "OBB") Assert.Equal(1f, results[0].result.pos.x, 3);
			}
			sysHitController.Destroy();
		}
	}

	// A hit fixed to a transform's matrix: the world's Z is turned over, X and Y are kept.
	[Fact]
	public void FixedPositionFromAMatrixTurnsOverZOnly()
	{
		TestUtil.ResetEngine();
		sysHitController.Create();
		sysHitObject hit = Make("AABB", sysHitController.AddController(), sysHitObject.Category.ENEMY_DAMAGE, sysHitObject.Category.PLAYER_ATTACK, Vector3.zero);
		GameObject bone = new GameObject("bone");
		bone.transform.position = new Vector3(1f, 2f, 3f);
		hit.UpdateFixPos(bone.transform.localToWorldMatrix);
		Assert.Equal(new Vector3(1f, 2f, -3f), hit.GetPos());
		sysHitController.Destroy();
	}

	// A point on the screen taken back to the game's 640x960 layout lands where it was put, as a touch on it would.
	[Fact]
	public void MainScreenPointGoesBackToTheGUIPointItCameFrom()
	{
		sysHelper.GUIScreen_Begin(640f, 960f);
		Vector2 main = sysHelper.GUIScreenToMainScreen(100f, 200f);
		Vector2 gui = sysHelper.MainScreenToGUIScreen(main.x, main.y);
		Assert.Equal(100f, gui.x, 3);
		Assert.Equal(200f, gui.y, 3);
	}
}
