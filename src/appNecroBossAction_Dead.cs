/*
 * Necromancer defeat action. Unless escaping, it raises the red, green and blue of the
 * "_damage_color" shader color from 0 to 1 over the length of the death animation. When the phase
 * would end, a non-escaping necromancer drops its items and destroys its element. An escaping one
 * moves to END and raises the OBJECT_DEAD gambit. In both cases the boss's camera focus is popped.
 */
using UnityEngine;

public class appNecroBossAction_Dead : appBossAction_Dead
{
	private float deadAnimationTime = 0;
	private float deadTimer = 0;
	private Color color = new Color();

	public appNecroBossAction_Dead( appChara owner ) : 
		base( owner )
	{
	}

	public override void Update ()
	{
		base.Update ();
		if (! m_IsEscape) {
			// The ratio is taken before the timer advances and is clamped at 1. For example, a 2 s
			// animation with 0.5 s frames gives 0, 0.25, 0.5, 0.75, then 1.
			float value = deadTimer / deadAnimationTime;
			deadTimer += sysTimerManager.DeltaTime;
			if (1.0f < value) {
				value = 1.0f;
			}
			color.r = 
			color.g = 
			color.b = value;
			m_Owner.SetShaderColor("_damage_color",color);
		}
	}
	
	protected override void ChangePhaseEnd()
	{
		// Drops happen here for both the escape and the normal ending.
		DropProc (true);
		
		if (m_IsEscape) {
			m_Phase = PROC_ID.END;
			m_Owner.UpdateGambitForce( appGambitCondition.Type.OBJECT_DEAD );
		} else {
			m_Owner.element.Destroy();
		}
		if (boss != null) {
			boss.CameraPopFocus();
		}
	}
	public override void OnBegin()
	{
		base.OnBegin ();
		if (! m_IsEscape) {
			sysAnimation anim = m_Owner.animation;
			anim.SetWrapMode (WrapMode.Default);
			float animTime = anim.GetAnimLength (GetDeadAnimName ());
			// A zero-length or missing animation falls back to one second, which keeps
			// deadAnimationTime positive for the division in Update.
			if (animTime <= 0) {
				animTime = 1.0f;
			}
			deadAnimationTime = animTime;
		}
	}

}
