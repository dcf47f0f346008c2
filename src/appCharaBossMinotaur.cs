/// <summary>
/// Minotaur boss that adds movement, three melee attacks, a jump attack, a tackle, a recovery, a
/// special charge attack, anger and status to the base action table. Its Type values are action
/// keys. The swing and thrust attacks share the appBossAction_Attack class and are told apart only
/// by key. The animation event overrides forward straight to the base, and ResetActionGroup does
/// nothing.
/// </summary>
[UnityEngine.AddComponentMenu("Scripts/Objects/Chara/Boss/appCharaBossMinotaur")]
public class appCharaBossMinotaur : appCharaBossActGrp
{
	/// <summary>
	/// These values are keys in the same table as the appBossAction.Type entries. SWINGUP 3 and
	/// JUMP_ATK 39 match NORMAL_ATTACK and JUMP_ATK in appCharaBossNormalBase.
	/// </summary>
	public enum Type
	{
		SWINGUP				= 3,
		SWINGDOWN			= 4,
		THRUST				= 5,
		JUMP_ATK			= 39,
		SPECIAL				= 44,
		TACKLE				= 23,
		RECOVER				= 57,
	}

	//=========================================================================
	//	protected methods
	//=========================================================================
	/*
		The action setup.
	*/
	//-------------------------------------------------------------------------
	protected override void SetupAction()
	{
		base.SetupAction();

		if( m_Action != null ) {
			m_Action.Add( 	appBossAction.Type.RUN,				new appBossAction_Run( this ) );
			m_Action.Add( 	appBossAction.Type.BACKSTEP,		new appBossAction_BackStep( this ) );
			m_Action.Add( 	appBossAction.Type.JUMP,			new appBossAction_Jump( this ) );
			// The three melee keys each get their own appBossAction_Attack instance.
			m_Action.Add( 	appCharaBossMinotaur.Type.SWINGUP,		new appBossAction_Attack( this ) );
			m_Action.Add( 	appCharaBossMinotaur.Type.SWINGDOWN,	new appBossAction_Attack( this ) );
			m_Action.Add( 	appCharaBossMinotaur.Type.THRUST,		new appBossAction_Attack( this ) );
			m_Action.Add( 	appCharaBossMinotaur.Type.JUMP_ATK,		new appBossAction_JumpAttack( this ) );
			m_Action.Add( 	appCharaBossMinotaur.Type.TACKLE,		new appBossAction_MoveAttack( this ) );
			m_Action.Add( 	appCharaBossMinotaur.Type.RECOVER,		new appBossAction_Recover( this ) );
			// SPECIAL is served by a charge attack, and TACKLE by a move attack.
			m_Action.Add( 	appCharaBossMinotaur.Type.SPECIAL,		new appBossAction_ChargeAttack( this ) );
			m_Action.Add( 	(int)appBossAction.Type.ANGER, 		new appBossAction_Anger( this ) );
			m_Action.Add( 	(int)appBossAction.Type.STATUS,		new appBossAction_Status( this ) );
		}
	}

	/// <summary>
	/// Each of these three overrides only calls the base handler.
	/// </summary>
	public override void OnAnimationEvent_Attack( sysAnimationEvent.Action action )
	{
		base.OnAnimationEvent_Attack( action );
	}

	public override void OnAnimationEvent_Effect( sysAnimationEvent.Action action )
	{
		base.OnAnimationEvent_Effect( action );
	}

	public override void OnAnimationEvent_Se( sysAnimationEvent.Action action )
	{
		base.OnAnimationEvent_Se( action );
	}

	public override void ResetActionGroup()
	{
	}
}
