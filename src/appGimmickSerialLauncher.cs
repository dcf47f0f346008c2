/// <summary>
/// Launcher that fires through the serial projectile action. It enables its attack hit with the
/// "attack" activation so that the fire phase can refresh that hit before checking it.
/// </summary>
[UnityEngine.AddComponentMenu("Scripts/Objects/Gimmick/appGimmickSerialLauncher")]
public class appGimmickSerialLauncher : appGimmickLauncher
{
	protected override void Awake()
	{
		base.Awake();
	}

	public override bool Initialize(appObjectElement element)
	{
		if(!base.Initialize(element)) return false;

		appGimmickParam.Data.Launcher launcher = m_Element.launcher;
		if(launcher != null)
		{
		}
		return true;
	}

	public override void InitializeMulti()
	{
	}

	public override void Release()
	{
		base.Release();
	}
	protected override void SetupHit()
	{
		base.SetupHit ();
		
		this.SetAttackHitEnable(true);
		this.SetAttackActivate("attack");
		
	}

	protected override appGimmickAction_Projectile CreateLauncherAction()
	{
		return new appGimmickAction_SerialProjectile(this);
	}
}
