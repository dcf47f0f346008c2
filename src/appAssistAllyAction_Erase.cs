/*
 * Despawns an assist ally: entering this action hides the owner and destroys its element. It
 * registers under the name "dead" with the DEAD action type.
 */
using UnityEngine;

public class appAssistAllyAction_Erase : appCharaAction {

	public appAssistAllyAction_Erase (appChara owner)
		: base("dead", appCharaAction.Type.DEAD, owner)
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
		
	}
	
	public override void OnBegin ()
	{
		base.OnBegin ();
		// The owner is hidden before its element is destroyed, and nothing else happens per frame.
		m_Owner.SetDisp(false);
		m_Owner.element.Destroy ();
	}
	
	public override void OnEnd ()
	{
        base.OnEnd();
	}
}
