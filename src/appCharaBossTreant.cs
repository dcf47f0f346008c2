/*
	トレント(ボス)
*/
//=============================================================================
/*!
 *	@brief キャラクターボス・トレント.
*/
//-----------------------------------------------------------------------------
[UnityEngine.AddComponentMenu("Scripts/Objects/Chara/Boss/appCharaBossTreant")]
public class appCharaBossTreant : appCharaBossActGrp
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
		// Adds only a basic attack, a charge attack, anger and status to the base actions, with no
		// movement actions of its own.
		base.SetupAction();

		if( m_Action != null ) {
			m_Action.Add( 	(int)appBossAction.Type.ATTACK,			new appBossAction_Attack( this ) );
			m_Action.Add( 	appBossAction.Type.CHARGE_ATTACK01,		new appBossAction_ChargeAttack( this ) );
			m_Action.Add( 	(int)appBossAction.Type.ANGER, 			new appBossAction_Anger( this ) );
			m_Action.Add( 	(int)appBossAction.Type.STATUS,			new appBossAction_Status( this ) );
		}
	}

	/// <summary>
	/// Empty, so resetting the action group does nothing for the Treant.
	/// </summary>
	public override void ResetActionGroup() {
	}
}
