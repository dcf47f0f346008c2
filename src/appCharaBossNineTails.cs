/*
	おみくじボス 9テール(ボス)
*/
//=============================================================================
/*!
 *	@brief おみくじキャラクターボス・9テール.
*/
//-----------------------------------------------------------------------------
[UnityEngine.AddComponentMenu("Scripts/Objects/Chara/Boss/appCharaBossNineTails")]
public class appCharaBossNineTails : appCharaBossActGrp
{
	/// <summary>
	/// Each value equals the matching appBossAction.Type, so these names address the same slots in
	/// m_Action.
	/// </summary>
	public enum Type
	{
		/// <summary>
		/// m_Action のキーは appBossAction.Type と共通.
		/// </summary>
		MOVE_AIR_SPLINE		= (int)appBossAction.Type.MOVE_AIR_SPLINE,
		MOVE_AIR_TO_TARGET	= (int)appBossAction.Type.MOVE_AIR_TO_TARGET,
		CHANGE_MODE			= (int)appBossAction.Type.CHANGE_MODE,
		STATUS				= (int)appBossAction.Type.STATUS,
		DEAD				= (int)appBossAction.Type.DEAD,
		CONDITION_DAMAGE	= (int)appBossAction.Type.CONDITION_DAMAGE,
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
			// Reuses the Harpy attack key and action together with the shared ground and air
			// movement actions.
			m_Action.Add( 	(int)appBossAction_Harpy.Type.ATTACK,			new appBossAction_Attack_Harpy( this ) );
			m_Action.Add( 	appBossAction.Type.CHARGE_ATTACK01,				new appBossAction_ChargeAttack( this ) );
			m_Action.Add( 	appBossAction.Type.MOVE_ATTACK01,				new appBossAction_MoveAttack( this ) );
			m_Action.Add( 	appBossAction.Type.JUMP,						new appBossAction_Jump( this ) );
			m_Action.Add( 	appBossAction.Type.JUMP_ATTACK01,				new appBossAction_JumpAttack( this ) );
			m_Action.Add( 	(int)appBossAction.Type.ANGER, 					new appBossAction_Anger( this ) );
			m_Action.Add( 	(int)appBossAction.Type.RUN,					new appBossAction_Run( this ) );
			m_Action.Add( 	(int)appCharaBossNineTails.Type.MOVE_AIR_SPLINE, 	new appBossAction_MoveAirSpline( this ) );
			m_Action.Add( 	(int)appCharaBossNineTails.Type.MOVE_AIR_TO_TARGET, 	new appBossAction_MoveAirToTarget( this ) );
			m_Action.Add( 	(int)appCharaBossNineTails.Type.CHANGE_MODE, 		new appBossAction_ChangeMode( this ) );
			m_Action.Add( 	(int)appCharaBossNineTails.Type.STATUS,				new appBossAction_Status( this ) );
			// Defeat and condition damage use the nine-tails actions, which drop the boss to the
			// floor before the rest of the sequence.
			m_Action.Add( 	(int)appCharaBossNineTails.Type.DEAD, 				new appBossAction_DeadForNineTails( this ) );
			m_Action.Add( 	(int)appCharaBossNineTails.Type.CONDITION_DAMAGE, 	new appBossAction_ConditionDamageForNineTails( this ) );			
		}
	}
}
