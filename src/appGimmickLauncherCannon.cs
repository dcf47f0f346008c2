/// <summary>
/// Launcher whose projectile action is the cannon variant; everything else comes from the base
/// launcher.
/// </summary>
[UnityEngine.AddComponentMenu("Scripts/Objects/Gimmick/appGimmickLauncherCannon")]
public class appGimmickLauncherCannon : appGimmickLauncher
{
	protected override appGimmickAction_Projectile CreateLauncherAction()
	{
		return new appGimmickAction_ProjectileCannon(this);
	}
}
