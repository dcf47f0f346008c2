/*
 * Moves a character back to its group slot at plain move speed, then drops to the wait action.
 * OnBegin records which side the slot lay on at entry. Update stops when the character comes
 * within 0.1 of the slot or has passed it relative to that side. A wall, loss of floor, and (for
 * allies only) guard, backstep or jump input end it early.
 */
using UnityEngine;

public class appCharaAction_RunReset : appCharaAction {
	/// <summary>
	/// Side of the slot at entry; NONE only until OnBegin runs.
	/// </summary>
	private MoveDirc m_MoveDirc = MoveDirc.NONE;

	private enum MoveDirc {
		NONE = 0,
		RIGHT,
		LEFT,
	}

	public appCharaAction_RunReset (appChara owner)
		: base("runreset", appCharaAction.Type.RUNRESET, owner)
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
        appObject.OperationType operationType = m_Owner.element.GetOperationType();
		
		// The results of RequestAction are not checked, so each branch ends this frame whether or
		// not the switch happened.
		if (m_Owner.IsWallHitResult () == true) {
			m_Owner.RequestAction (appCharaAction.Type.NUT);
			return;
		}
		
		
		if (m_Owner.isAlly == true) {
			if (operationType == appObject.OperationType.GUARD) {
				m_Owner.RequestAction (appCharaAction.Type.GUARD);
				return;
			}
			
			if (appObjectUtil.IsBackStep (operationType)) {
				m_Owner.RequestAction (appCharaAction.Type.BACKSTEP);
				return;
			} else if (operationType == appObject.OperationType.JUMP) {
				m_Owner.RequestAction (appCharaAction.Type.JUMP);
				return;
			}
		}

		if (m_Owner.IsFloorHitResult () == false) {
			m_Owner.RequestAction (appCharaAction.Type.NUT);
			return;
		}
		
		float speedParam = 1.0f;
		// No distance-based factor here, unlike the run action; speed stays at the base value.
		float moveSpeed = m_Owner.GetMoveSpeed () * speedParam;
		m_Owner.SetAnimSpeedFromMoveSpeed (moveSpeed);
		m_Owner.SetFowardSpeed (moveSpeed);

		float groupPosX = m_Owner.GetPlayer().GetGroupPosX(m_Owner.element);
		float dist = groupPosX - m_Owner.GetPos ().x;
		// A positive dist means the slot is to the right. Example: starting at x 3 with the slot
		// at 5 records RIGHT. Reaching x 5.3 gives dist -0.3, and because the recorded side was
		// RIGHT it counts as an overshoot and stops.
		if (dist > 0) {
			if (Mathf.Abs (dist) < 0.1f || m_MoveDirc == MoveDirc.LEFT) {
				// On arrival, allies face right and others face left, whatever side they came
				// from.
				if (m_Owner.isAlly == true) {
					m_Owner.SetDispDircRight ();
				} else {
					m_Owner.SetDispDircLeft ();
				}
				m_Owner.RequestAction (appCharaAction.Type.NUT);
				return;
			}

			m_Owner.SetDispDircRight ();
		} else {
			if (Mathf.Abs (dist) < 0.1f || m_MoveDirc == MoveDirc.RIGHT) {
				if (m_Owner.isAlly == true) {
					m_Owner.SetDispDircRight ();
				} else {
					m_Owner.SetDispDircLeft ();
				}
				m_Owner.RequestAction (appCharaAction.Type.NUT);
				return;
			}
		
			m_Owner.SetDispDircLeft ();
		}
		m_Owner.SetMoveDirc(m_Owner.GetDispDirc());
	}
	public override bool IsActionChangeTo (appCharaAction.Type actionType)
	{
		if (base.IsActionChangeTo (actionType) == false) {
			return false;
		}
		
		return true;
	}
	public override bool IsActionChangeFrom (appCharaAction.Type actionType)
	{
		if (base.IsActionChangeFrom (actionType) == false) {
			return false;
		}
		// Unlike the run action, floor contact is required even when not in ground mode.
		if (m_Owner.IsFloorHitResult () == false) {
			return false;
		}
		
		if (m_Owner.GetFloorHitResult().line.IsAttr (sysHitObject.GeoLine.Attr.STOP_MOVE)) {
			return false;
		}

		float side = m_Owner.GetBodyRadius ();
		
		float groupPosX = m_Owner.GetPlayer().GetGroupPosX(m_Owner.element);
		float dist = groupPosX - m_Owner.GetPos ().x;
		
		if (dist > 0) {
			side *= 1.25f;
		} else {
			side *= -1.25f;
		}
		if (m_Owner.CheckHitWall (side) != null) {
			return false;
		}
		
		return true;
	}

	public override void OnBegin ()
	{
		base.OnBegin ();

		float groupPosX = m_Owner.GetPlayer().GetGroupPosX(m_Owner.element);
		// Equal x counts as LEFT.
		if (groupPosX > m_Owner.GetPos ().x) {
			m_MoveDirc = MoveDirc.RIGHT;
		} else {
			m_MoveDirc = MoveDirc.LEFT;
		}

		if (m_Owner.isGroundMode) {
			if (m_Owner.GetAnim () != appCharaAnim.RUN) {
				m_Owner.PlayAnim (appCharaAnim.RUN, 1.0f, true);
			}
		}
		else {
			if(m_Owner.GetAnim () != appCharaAnim.JUMP_AIR){
				m_Owner.PlayAnim (appCharaAnim.JUMP_AIR);
			}
		}
		m_Owner.ResetOperationHoldTime ();
	}
	
	public override void OnEnd ()
	{
        base.OnEnd();
	}
	
}
