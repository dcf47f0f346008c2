/*
	通常の武器ボスベース
*/
//=============================================================================
/*!
 *	@brief キャラクターボス・通常の武器ボスベース
*/
//-----------------------------------------------------------------------------
[UnityEngine.AddComponentMenu("Scripts/Objects/Chara/Boss/NormalBoss/appCharaBossNormalBase")]
public class appCharaBossNormalBase : appCharaBossActGrp
{

	//-------------------------------------------------------------------------
	//	アクションタイプ
	//-------------------------------------------------------------------------
	public enum Type
	{
		/// <summary>
		/// Action keys in the same table as the appBossAction.Type entries.
		/// </summary>
		NORMAL_ATTACK = 3,
		JUMP_ATK=39,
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
		// Shared action table for the bow, fist, lance, magic and sword bosses, which derive from
		// this class and add nothing.
		base.SetupAction();

		if( m_Action != null ) {
			m_Action.Add( 	appBossAction.Type.RUN,				new appBossAction_Run( this ) );
			m_Action.Add( 	appBossAction.Type.BACKSTEP,		new appBossAction_BackStep( this ) );
			m_Action.Add( 	appBossAction.Type.JUMP,			new appBossAction_Jump( this ) );
			m_Action.Add( 	appCharaBossNormalBase.Type.NORMAL_ATTACK,	new appBossAction_Attack( this ) );
			m_Action.Add( 	appCharaBossNormalBase.Type.JUMP_ATK,	new appBossAction_JumpAttack( this ) );
			m_Action.Add( 	appBossAction.Type.CHARGE_ATTACK01,	new appBossAction_ChargeAttack( this ) );
			m_Action.Add( 	appBossAction.Type.ANGER, 			new appBossAction_Anger( this ) );
			m_Action.Add( 	(int)appBossAction.Type.STATUS,			new appBossAction_Status( this ) );
		}
	}

	/// <summary>
	/// Empty, so resetting the action group does nothing for these bosses.
	/// </summary>
	public override void ResetActionGroup() {
	}
}
