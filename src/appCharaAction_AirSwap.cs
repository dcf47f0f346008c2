/*
 * Swaps the owner between ground and air movement in OnBegin and hands off at once, to NUT after
 * entering air (with JUMP_AIR playing) or to FALL after returning to ground, resetting the
 * operation hold time either way.
 */
using UnityEngine;

public class appCharaAction_AirSwap : appCharaAction
{
	public appCharaAction_AirSwap(appChara owner) : base("airswap", appCharaAction.Type.AIR_SWAP, owner)
	{
		return;
	}

	public appCharaAction_AirSwap(string name, appCharaAction.Type actType, appChara owner) : base(name, actType, owner)
	{
		return;
	}

	public override bool Initialize(sysActionController controller)
	{
		if( !base.Initialize ( controller ) ) { return false; }

		return true;
	}

	public override void Release()
	{
		base.Release();
	}

	public override void Update()
	{
		base.Update();
	}

	public override bool IsActionChangeTo(appCharaAction.Type actionType)
	{
		if (!base.IsActionChangeTo(actionType)) { return false; }

		return true;
	}

	public override bool IsActionChangeFrom(appCharaAction.Type actionType)
	{
		if (!base.IsActionChangeFrom(actionType)) { return false; }

		if (actionType == appCharaAction.Type.DEAD)
		{
			return false;
		}

		if (actionType == Type.START) { return false; }

		// Required because the switch into air mode in OnBegin plays JUMP_AIR.
		if (!m_Owner.HasAnim(appCharaAnim.JUMP_AIR))
		{
			return false;
		}

		return true;
	}

	public override void OnBegin()
	{
		base.OnBegin();

		if(m_Owner.isGroundMode)
		{
			m_Owner.SetMoveModeAir();
			m_Owner.PlayAnim(appCharaAnim.JUMP_AIR, 1, true);
			
			m_Owner.RequestAction(appCharaAction.Type.NUT);
		}
		else
		{
			m_Owner.SetMoveModeGround();

			m_Owner.RequestAction(appCharaAction.Type.FALL);
		}

		m_Owner.ResetOperationHoldTime();
	}

	public override void OnEnd()
	{
		base.OnEnd();
	}
};
