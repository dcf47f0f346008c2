/// <summary>
/// Plays a single motion and returns the boss to neutral when it ends. OnBegin takes the animation
/// name from the work info when available, notifies the owner, and plays it at speed 1.0 without
/// calling base.OnBegin. Update then requests neutral once IsAnimEnd reports completion.
/// </summary>
public class appBossAction_Motion : appBossAction {
	public appBossAction_Motion(appChara owner) : base("motion", Type.MOTION, owner) { }

	public override bool Initialize(sysActionController controller) {
		if (!base.Initialize(controller)) {
			return false;
		}
		return true;
	}

	public override void Release() {
		base.Release();
	}

	public override void Update() {
		base.Update();
		if (m_Owner.IsAnimEnd()) {
		      boss.RequestActionNeutral();
		}
	}

	public override bool IsActionChangeTo(Type actionType)
	{
		return base.IsActionChangeTo(actionType);
	}

	public override bool IsActionChangeFrom(Type actionType)
	{
		return base.IsActionChangeFrom(actionType);
	}

	public override void OnBegin() {
		appBossActionWorkInfo work = GetWork() as appBossActionWorkInfo;

		if(work != null)
		{
			m_AnmName = work.anmName;
		}

		if(m_Owner != null) {
			m_Owner.OnActionBegin(type);
		}

		// モーション再生		
		m_Owner.PlayAnim(m_AnmName, 1.0f);
	}

	public override void OnEnd() {
		base.OnEnd();
	}
}
