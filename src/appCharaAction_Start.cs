/// <summary>
/// Plays the roar clip when entered and raises the OBJECT_APPEAR gambit event for the owner's
/// element. Each frame it waits for the clip to end, then starts the looping wait clip and requests
/// the NUT action. It registers under the name "roar" with type START, and its IsUpdatePause
/// override always returns false.
/// </summary>
public class appCharaAction_Start : appCharaAction {

	public appCharaAction_Start (appChara owner)
		: base("roar", appCharaAction.Type.START, owner)
	{
	}

	public override bool Initialize (sysActionController controller)
	{
        if (base.Initialize(controller) == false)
            return false;

		return true;
	}

	public override void Release ()
	{
        base.Release();
	}

	public override void Update ()
	{
        base.Update();

		if (m_Owner.IsAnimEnd()) {
			m_Owner.PlayAnim (appCharaAnim.NUT, 1.0f, true);
			m_Owner.RequestAction (appCharaAction.Type.NUT);
		}
	}

	public	 override bool IsActionChangeTo (appCharaAction.Type actionType)
	{
		return base.IsActionChangeTo(actionType);
	}
	
	public override bool IsActionChangeFrom (appCharaAction.Type actionType)
	{
		return base.IsActionChangeFrom(actionType);
	}
	public override bool IsUpdatePause ()
	{
		return false;
	}

	public override void OnBegin ()
	{
		base.OnBegin ();

		m_Owner.PlayAnim(appCharaAnim.ROAR);
        m_Owner.element.OnGambitEvent(appGambitCondition.Type.OBJECT_APPEAR);
    }
	
	public override void OnEnd ()
	{
        base.OnEnd();
	}

}
