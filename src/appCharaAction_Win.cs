/*
 * Victory pose: on entry it clears the owner's conditions and attack info and loops the roar clip.
 * Only a team leader on the default layer plays the win voice. IsUpdatePause is overridden to
 * return false.
 */
using UnityEngine;

public class appCharaAction_Win : appCharaAction {

	public appCharaAction_Win (appChara owner)
		: base("win", appCharaAction.Type.WIN, owner)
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

	public	 override bool IsActionChangeTo (appCharaAction.Type actionType)
	{
		if( base.IsActionChangeTo (actionType) == false ){
			return false;
		}

		return true;
	}
	
	public override bool IsActionChangeFrom (appCharaAction.Type actionType)
	{
		if( base.IsActionChangeFrom (actionType) == false ){
			return false;
		}
		
		return true;
	}
	public override bool IsUpdatePause ()
	{
		return false;
	}

	public override void OnBegin ()
	{
		base.OnBegin ();

		// Conditions are cleared before the pose starts.
		m_Owner.condition.Clear ();

		m_Owner.animation.SetAnim(appCharaAnim.ROAR);
		// The roar clip is set to loop, so the pose lasts until another action takes over.
		m_Owner.animation.SetWrapMode (WrapMode.Loop);

		if (m_Owner.IsDefaultLayer () == true) {
			appTeamPlayer.Member member = m_Owner.GetMember();
			if (member != null) {
				// A missing member record skips the voice.
				if (member.IsLeader()) {
					m_Owner.PlayVOICE(appObject.Sound.VOICE_WIN);
				}
			}
		}
		
		m_Owner.ClearAttackInfo();
	}
	
	public override void OnEnd ()
	{
        base.OnEnd();
	}

}
