/*
	ハーピー(ボス)
*/
//=============================================================================
/*!
 *	@brief キャラクターボス・ハーピー.
*/
//-----------------------------------------------------------------------------
[UnityEngine.AddComponentMenu("Scripts/Objects/Chara/Boss/appCharaBossHarpy")]
public class appCharaBossHarpy : appCharaBossActGrp
{
	//=========================================================================
	//	protected methods
	//=========================================================================
	/*
		The action setup.
	*/
	//-------------------------------------------------------------------------
	protected override void SetupAction()
	{
		// Base actions are registered first, then the Harpy's own.
		base.SetupAction();

		if( m_Action != null ) {
			// ATTACK is keyed by appBossAction_Harpy.Type, and the air-spline and condition-damage
			// entries by appBossHarpyAction.Type; the rest use appBossAction.Type.
			m_Action.Add( 	(int)appBossAction_Harpy.Type.ATTACK,			new appBossAction_Attack_Harpy( this ) );
			m_Action.Add( 	appBossAction.Type.CHARGE_ATTACK01,				new appBossAction_ChargeAttack( this ) );
			m_Action.Add( 	appBossAction.Type.MOVE_ATTACK01,				new appBossAction_MoveAttack( this ) );
			m_Action.Add( 	(int)appBossAction.Type.ANGER, 					new appBossAction_Anger( this ) );
			m_Action.Add( 	(int)appBossHarpyAction.Type.MOVE_AIR_SPLINE,	new appBossAction_MoveAirSpline( this ) );
			m_Action.Add( 	(int)appBossAction.Type.STATUS,					new appBossAction_Status( this ) );
			// Defeat and status damage use the Harpy dead action and the air version of condition
			// damage.
			m_Action.Add( 	(int)appBossAction.Type.DEAD,					new appBossAction_Dead_Harpy( this ) );
			m_Action.Add( 	(int)appBossHarpyAction.Type.CONDITION_DAMAGE, 	new appBossAction_ConditionDamageForAir( this ) );
		}

		// After the actions are registered, the ignore-gravity option is cleared and the fall flag
		// is set false.
		element.ResetOption( appObjectElement.OPTION_IGNOREGRV );
		SetFall( false );
	}

	/// <summary>
	/// Overridden with an empty body, so resetting the action group does nothing for the Harpy.
	/// </summary>
	public override void ResetActionGroup()
	{
	}
}

/*
 *	ハーピー 一時降臨型
 */
//-----------------------------------------------------------------------------
[UnityEngine.AddComponentMenu("Scripts/Objects/Chara/Boss/appCharaBossHarpySubsp")]
public class appCharaBossHarpySubsp : appCharaBossActGrp
{
	/// <summary>
	/// Registers the same action table and gravity setup as appCharaBossHarpy. It does not override
	/// ResetActionGroup, so that call reaches the base class.
	/// </summary>
	protected override void SetupAction()
	{
		base.SetupAction();

		if( m_Action != null ) {
			m_Action.Add( 	(int)appBossAction_Harpy.Type.ATTACK,			new appBossAction_Attack_Harpy( this ) );
			m_Action.Add( 	appBossAction.Type.CHARGE_ATTACK01,				new appBossAction_ChargeAttack( this ) );
			m_Action.Add( 	appBossAction.Type.MOVE_ATTACK01,				new appBossAction_MoveAttack( this ) );
			m_Action.Add( 	(int)appBossAction.Type.ANGER, 					new appBossAction_Anger( this ) );
			m_Action.Add( 	(int)appBossHarpyAction.Type.MOVE_AIR_SPLINE,	new appBossAction_MoveAirSpline( this ) );
			m_Action.Add( 	(int)appBossAction.Type.STATUS,					new appBossAction_Status( this ) );
			m_Action.Add( 	(int)appBossAction.Type.DEAD,					new appBossAction_Dead_Harpy( this ) );
			m_Action.Add( 	(int)appBossHarpyAction.Type.CONDITION_DAMAGE, 	new appBossAction_ConditionDamageForAir( this ) );
		}
		// Same gravity setup as appCharaBossHarpy, applied after registration.
		element.ResetOption( appObjectElement.OPTION_IGNOREGRV );
		SetFall( false );
	}
}
