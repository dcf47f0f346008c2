/*
 * Defines a boss that lies as a corpse until woken, fights, and on defeat returns to its START
 * action to wait for revival. Revival is allowed up to element.reviveNum times, and any negative
 * value allows it without limit. StateSetup_End saves the spawn position and requests START, where
 * appGashaBossAction_Start waits for RequestWakeup. The ACTION_1 gambit event triggers
 * RequestWakeup, and it only succeeds while START is current. OnRevive restores the flags, full
 * life, the multi-life record and the saved position. Once revivals run out, OnDead registers the
 * standard appBossAction_Dead under DEAD.
 */
using CodeStage.AntiCheat.ObscuredTypes;

/*
	ガシャドクロ(武者がしゃ髑髏 ボス)
*/
//=============================================================================
/*!
 *	@brief キャラクターボス・ガシャドクロ.
*/
//-----------------------------------------------------------------------------
[UnityEngine.AddComponentMenu("Scripts/Objects/Chara/Boss/necromancer/appCharaBossGashadokuro")]
public class appCharaBossGashadokuro : appCharaBossActGrp
{
	/// <summary>
	/// Set by RequestWakeup and read through isRequestWakeup by the START action, which clears it
	/// with ResetRequestWakeup when it ends.
	/// </summary>
	private bool m_IsRequestWakeup = false;
	public bool isRequestWakeup
	{
		get { return m_IsRequestWakeup; }
	}

	/// <summary>
	/// Number of deaths so far. OnDead compares it with element.reviveNum before incrementing it.
	/// </summary>
	private int m_ReviveCnt = 0;
	
	//-------------------------------------------------------------------------
	//	初期化
	//-------------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();

		m_IsRequestWakeup = false;
		m_ReviveCnt = 0;
	}

	protected override void SetupAction()
	{
		base.SetupAction();

		if( m_Action != null ) {
			// START and DEAD use the Gashadokuro actions, so a death leads back to the corpse
			// state instead of ending the fight.
			m_Action.Add( appBossAction.Type.START,			new appGashaBossAction_Start( this ) );
			m_Action.Add( appBossAction.Type.DEAD,			new appGashaBossAction_Dead( this ) );
			// Each of the three charge-attack keys gets its own appBossAction_ChargeAttack
			// instance.
			m_Action.Add( appBossAction.Type.CHARGE_ATTACK01,	new appBossAction_ChargeAttack( this ) );
			m_Action.Add( appBossAction.Type.CHARGE_ATTACK02,	new appBossAction_ChargeAttack( this ) );
			m_Action.Add( appBossAction.Type.CHARGE_ATTACK03,	new appBossAction_ChargeAttack( this ) );
		}
	}

	//-------------------------------------------------------------------------
	//	リセット
	//-------------------------------------------------------------------------
	public override void ResetActionGroup()
	{
	}

	//-------------------------------------------------------------------------
	//	ギャンブルイベント
	//-------------------------------------------------------------------------
	public override void OnGambitEvent(appGambitCommand.Type gambitType)
	{
		switch (gambitType)
		{
			//出撃
			case appGambitCommand.Type.ACTION_1:
				// The result is ignored, so this event does nothing unless START is the current
				// action.
				RequestWakeup();
				break;

			default:
				base.OnGambitEvent( gambitType );
				break;
		}
	}
	
	//-------------------------------------------------------------------------
	//	死亡時
	//-------------------------------------------------------------------------
	protected override void OnDead()
	{
		// For example, reviveNum 2 lets deaths with m_ReviveCnt 0 and 1 revive. On the third death
		// m_ReviveCnt is 2, isEnable is false, and the standard dead action is registered.
		int reviveNum = element.reviveNum;
		
		bool isEnable = false;
		if( reviveNum < 0)
		{
			isEnable = true;
		}
		else
		{
			isEnable = (m_ReviveCnt < reviveNum);
		}
		
		//復活可能回数がなければ通常死亡アクションだ
		if ( !isEnable )
		{
			// Registered before base.OnDead runs, once no revival is left.
			m_Action.Add(appCharaAction.Type.DEAD,new appBossAction_Dead(this));
		}

		// Incremented on every death, including the final one.
		m_ReviveCnt++;

		ReleaseUiLifeGauge();
		base.OnDead();
	}
	
	//-------------------------------------------------------------------------
	//	ダメージ受けた(体力減算時）
	//-------------------------------------------------------------------------
	public override void OnDamageLifeDown(appObject.DamageMessageRegister msgReg, float damage)
	{
		base.OnDamageLifeDown (msgReg, damage);
	}

	//-------------------------------------------------------------------------
	//	復活
	//-------------------------------------------------------------------------
	public override void OnRevive()
	{
		// Turns the geometry and floor checks back on and clears every death and win flag, so the
		// boss counts as alive again.
		SetHitCheckGeo( true );
		SetHitCheckFloor( true );

		m_FlagDeadReserve		= false;
		m_FlagDead				= false;
		m_FlagForceDead			= false;
		m_FlagWin				= false;
		
		//撃破リストから削除
		appGameParam.MultiLife.Param param = appCommon.instance.battleInfo.GetMultiLife( m_ElementBase.GetAreaIndex(), m_ElementBase.GetGuid() );
		// The multi-life entry for this area and guid, if any, is marked not dead, which removes
		// the boss from the defeated list.
		if ( param != null )
		{
			param.dead = false;
		}

		SetLife( GetLifeMax(), true );
		ResetMove();
		// Movement is reset first, then the boss returns to m_DeadPos, the position saved in
		// StateSetup_End.
		SetPos( m_DeadPos );
	}

	//-------------------------------------------------------------------------
	//	復活リクエスト
	//-------------------------------------------------------------------------
	public bool RequestWakeup()
	{
		//戦闘開始アクション中のみ有効
		if ( m_Action.current != null && m_Action.current.type == (int)appCharaAction.Type.START )
		{
			// Only START accepts the request. Any other current action, or none, returns false and
			// leaves the flag unchanged.
			m_IsRequestWakeup = true;
			return true;
		}

		return false;
	}

	//-------------------------------------------------------------------------
	//	復活リクエストリセット
	//-------------------------------------------------------------------------
	public void ResetRequestWakeup()
	{
		m_IsRequestWakeup = false;
	}
	
	//===================================================
	//	protected methods
	//===================================================
	//-------------------------------------------------------------------------
	/*!
		@brief 動作機械初期化（初期化終了）
		@param
		@return
	*/
	//-------------------------------------------------------------------------
	protected override void StateSetup_End( sysStateMachine state )
	{
		base.StateSetup_End( state );

		// Saves the spawn position for OnRevive.
		m_DeadPos = GetPos();

		// Every Gashadokuro begins in START, lying as a corpse.
		RequestAction( appCharaAction.Type.START );
	}

	//===================================================
	//	public methods
	//===================================================
	//-------------------------------------------------------------------------
	/*!
	@brief サスペンド(中断)
	@param json 各オブジェクトデータ格納用JSON
	@return
	*/
	//-------------------------------------------------------------------------
	public override void OnSuspend(sysJson json)
	{
		// UIボスHPゲージは初期化しない
	}

	//-------------------------------------------------------------------------
	/*!
	@brief レジューム(再開)
	@param json 各オブジェクト復元用JSON
	@return
	*/
	//-------------------------------------------------------------------------
	public override void OnResume(sysJson json)
	{
		// Without an element base there is no multi-life record to look up, so resume does
		// nothing.
		if ( m_ElementBase == null ){ 
			return;
		}


		//撃破リストから削除
		appGameParam.MultiLife.Param param = appCommon.instance.battleInfo.GetMultiLife( m_ElementBase.GetAreaIndex(), m_ElementBase.GetGuid() );
		if ( param != null )
		{
			param.dead = false;
		}
		
		// Resume always restores full life; the json argument is not read.
		SetLife( GetLifeMax(), true );
	}

//call back

	public override void CameraPushFocus(){}
	/// <summary>
	/// These camera focus, dizzy and anger hooks are empty for this boss.
	/// </summary>
	public override void CameraPopFocus(){}
	public override void CameraPushDizzy(){}
	public override void CameraPopDizzy(){}
	public override void CameraPushAnger(){}
	public override void CameraPopAnger(){}
}
