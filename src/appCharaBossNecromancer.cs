/*
	ネクロマンサー(ボス)
*/
//=============================================================================
/*!
 *	@brief キャラクターボス・ネクロマンサー.
*/
//-----------------------------------------------------------------------------
[UnityEngine.AddComponentMenu("Scripts/Objects/Chara/Boss/appCharaBossNecromancer")]
public class appCharaBossNecromancer : appCharaBossActGrp
{
	/// <summary>
	/// Action keys for the summoning actions, added to the same table as the appBossAction.Type
	/// entries.
	/// </summary>
	public enum Type
	{
		CALL_UNDEAD			= 49,
		SUMMON				= 50,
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
			m_Action.Add( 	(int)appBossAction.Type.ATTACK,			new appBossAction_Attack( this ) );
			m_Action.Add( 	appBossAction.Type.CHARGE_ATTACK01,		new appBossAction_ChargeAttack( this ) );
			m_Action.Add( 	appCharaBossNecromancer.Type.CALL_UNDEAD,new appBossAction_CallUndead( this ) );
			m_Action.Add( 	appCharaBossNecromancer.Type.SUMMON,	new appBossAction_Summon( this ) );
			m_Action.Add( 	(int)appBossAction.Type.ANGER, 			new appBossAction_Anger( this ) );
			m_Action.Add( 	(int)appBossAction.Type.MOVE_AIR,		new appBossAction_MoveAir( this ) );
			m_Action.Add( 	(int)appBossAction.Type.STATUS,			new appBossAction_Status( this ) );
			// Defeat uses appNecroBossAction_Dead, which changes the damage shader color over the
			// death animation.
			m_Action.Add( 	(int)appBossAction.Type.DEAD,			new appNecroBossAction_Dead( this ) );
		}
		
		// Sets m_FlagStatic after the actions are registered.
		m_FlagStatic = true;
	}

	public override void ResetActionGroup() {
	}

	/// <summary>
	/// Setting IsAfterRevive to either value restarts this one-second timer, and Update clears the
	/// flag when the timer runs out. For example, with 0.4 s frames the timer goes 1.0, 0.6, 0.2,
	/// -0.2, and the flag clears on the third update.
	/// </summary>
	private const float AFTER_REVIVE_TIME = 1.0f;
	private bool isAfterRevive = false;
	private float reviveTimer = 0.0f;

	public bool IsAfterRevive{
		get{ return this.isAfterRevive; }
		set{
			this.isAfterRevive = value;
			this.reviveTimer = AFTER_REVIVE_TIME;
		}
	}

	protected override void Update(){
		base.Update ();
		// Counts down only while positive, so the flag is left alone once the timer has expired or
		// was never started.
		if ( 0.0f < this.reviveTimer )
		{
			this.reviveTimer -= sysTimerManager.DeltaTime;
			if (this.reviveTimer <= 0.0f) {
				this.isAfterRevive = false;
			}
		}
	}
}
