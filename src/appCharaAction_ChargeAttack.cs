/*
 * Adds a charge stage in front of the normal attack. Update first checks for input cancels, then
 * steps through BEGIN (ch_start), LOOP (ch_start_loop) and END. In END, the first frame picks the
 * attack from the charge time and later frames run the inherited attack phases through
 * base.Update. Allies end the charge by pressing attack; enemies end it after m_LoopWait seconds.
 */
using UnityEngine;

public class appCharaAction_ChargeAttack : appCharaAction_Attack
{
	protected enum ChargePhase
	{
		BEGIN = 0,
		LOOP,
		END,
	}

	protected appTeamPlayer				m_Player;
	protected appAttackParam.ChargeInfo	m_Charge;
	protected appSpecialParam.Attack	m_SpecialParam;
	
	protected ChargePhase				m_ChargePhase;
	
	protected bool						m_Attack;
	/// <summary>
	/// The longest charge time seen during this action; ChargeInfo uses it to pick the attack id.
	/// </summary>
	protected float						m_ChargeRate;
	
	/// <summary>
	/// How long an enemy holds the charge loop. OnBegin sets it from the "charge" parameter, or to
	/// 0.
	/// </summary>
	protected float						m_LoopWait = 1.0f;
	protected float						m_LoopElapse;
	
	protected string					m_BaseAttackId = appObject.ATTACKID_CHARGE;

	public appCharaAction_ChargeAttack( appChara owner ) : base( "chargeAttack", appCharaAction.Type.CHARGEATTACK, owner )
	{}

	public appCharaAction_ChargeAttack( string name, Type actType, appChara owner ) : base( name, actType, owner )
	{}

	public override bool Initialize( sysActionController controller )
	{
		if ( base.Initialize( controller ) == false ) {
			return false;
		}

		return true;
	}

	public override void Release()
	{
		base.Release();
	}

	public override void Update()
	{
		//--------------------------------
		// チャージキャンセルチェック
		if ( IsChargeCancelCheck() == true ) {
			return;
		}
		
		appChara player = m_Owner;
		if ( player != null ) {
			float sec = player.GetChargeTime();
			// Keeps the highest value, so a drop in the reported charge time does not lower the
			// rate.
			if ( sec > m_ChargeRate ) {
				m_ChargeRate = sec;
			}
		}
		
		switch ( m_ChargePhase ) {
			case ChargePhase.BEGIN:
			{
				string anim = "ch_start";
				// BEGIN starts ch_start once, then moves to LOOP when the clip ends.
				if ( m_Owner.GetAnim() != anim ) {
					m_Owner.ClearAttackCombo();
					m_Owner.PlayAnim( anim, m_AttackSpeed );
				}
				else {
					if ( m_Owner.IsAnimEnd() == true ) {
						m_ChargePhase = ChargePhase.LOOP;
					}
				}
				break;
			}
			case ChargePhase.LOOP:
			{
				appObject.OperationType opType = m_Owner.element.GetOperationType();
				string anim = "ch_start_loop";
				bool end = false;
				//-------------------------------
				if ( m_Owner.isAlly == true ) {
					if ( opType == appObject.OperationType.ATTACK_1 ) {
						end = true;
					}
				}
				else {
					m_LoopElapse += sysTimerManager.DeltaTime;
					if ( m_LoopElapse >= m_LoopWait ) {
						end = true;
					}
				}

				if ( end == true ) {
					//-------------------------------
					// 攻撃開始
					m_Attack = false;
					m_ChargePhase = ChargePhase.END;
				}
				else {
					//-------------------------------
					// ループチャージ
					if ( m_Owner.GetAnim() != anim ) {
						m_Owner.PlayAnim( anim, m_AttackSpeed );
					}
				}
				break;
			}
			case ChargePhase.END:
			{
				//----------------------------
				// 攻撃実行
				if ( m_Attack == false ) {
					SetAttackParam();
					m_Attack = true;
				}
				else {
					base.Update();
				}
				break;
			}
		}
	}
	
	protected void SetAttackParam()
	{
		// The id comes from the charge info by m_ChargeRate, with appObject.ATTACKID when that
		// lookup returns empty. GetAttackId is used when there is no charge info.
		string attackId = string.Empty;
		if ( m_Charge != null ) {
			attackId = m_Charge.GetAttackId( m_ChargeRate );
			if ( string.IsNullOrEmpty( attackId ) ) {
				attackId = appObject.ATTACKID;
			}
		}
		else {
			attackId = GetAttackId();
		}

		appSpecialParam sp = m_Owner.GetSpecialParam();
		m_SpecialParam = null;
		// A special parameter for the id can replace it with its own attackId.
		if ( sp != null ) {
			m_SpecialParam = sp.GetAttack( attackId );
			if ( m_SpecialParam != null ) {
				attackId = m_SpecialParam.attackId;
			}
		}
		
		m_AttackParam = m_Owner.GetAttackParam( attackId );
		// An unknown id ends the action at NUT with no attack info set.
		if ( m_AttackParam == null ) {
			m_Owner.RequestAction( appCharaAction.Type.NUT );
			return;
		}

		// Whenever the owner has a special-param table, the special overload is used, even if
		// m_SpecialParam came back null.
		if ( sp != null ) {
			m_Owner.ClearAttackInfo();
			m_Owner.SetAttackInfo( appObject.DamageType.NORMAL, m_SpecialParam, m_AttackParam, m_Owner.attackHit );
		}
		else {
			m_Owner.ClearAttackInfo();
			m_Owner.SetAttackInfo( appObject.DamageType.NORMAL, m_AttackParam, m_Owner.attackHit );
		}

		if ( PlayAttackAnm( m_AttackParam, false ) == false ) {
			m_Owner.RequestAction( appCharaAction.Type.NUT );
			return;
		}

		if ( m_Owner.isAlly == true ) {
			m_Owner.SetDispDircRight();
		}

		string anim = m_AttackParam.param.anmName;
		m_Owner.PlayAnim( anim, m_AttackParam.param.speed * m_AttackSpeed );
	}
	
	public override bool IsActionChangeTo( Type actionType )
	{
		if ( base.IsActionChangeTo( actionType ) == false ) {
			return false;
		}
		
		return true;
	}
	
	public override bool IsActionChangeFrom( Type actionType )
	{
		if ( base.IsActionChangeFrom( actionType ) == false ) {
			return false;
		}
		if ( actionType == appCharaAction.Type.ANGER ||
			 actionType == appCharaAction.Type.FALL ||
			 actionType == appCharaAction.Type.BLOW ||
			 actionType == appCharaAction.Type.DEAD ||
			 actionType == appCharaAction.Type.START ) {
			return false;
		}
		
		// Unlike the base, a charge attack needs floor contact in every mode, and it also refuses
		// ANGER.
		if ( m_Owner.IsFloorHitResult() == false ) {
			return false;
		}
		
		// Allies need charge info on their element base.
		if ( m_Owner.isAlly == true ) {
			appAttackParam.ChargeInfo charge = m_Owner.elementBase.GetChargeInfo();
			if ( charge == null ) {
				return false;
			}
		}
		return true;
	}
	
	protected virtual bool IsChargeCancelCheck()
	{
		appObject.OperationType opType = m_Owner.element.GetOperationType();
		if ( m_Owner.isEnemy == true ) {
			return false;
		}
		if ( opType == appObject.OperationType.GUARD ) {
			if ( m_Owner.RequestAction( appCharaAction.Type.GUARD ) == true ) {
				return true;
			}
		}
		else if ( appObjectUtil.IsBackStep( opType ) == true ) {
			if ( m_Owner.RequestAction( appCharaAction.Type.BACKSTEP ) == true ) {
				return true;
			}
		}
		else if ( opType == appObject.OperationType.JUMP ) {
			if ( m_Owner.RequestAction( appCharaAction.Type.JUMP ) == true ) {
				return true;
			}
		}
		
		//---------------------------------
		// プレイヤーの場合
		if ( m_Owner.isAlly == true ) {
			// Unlike the base attack, move and dash input sends an ally straight to RUN, whatever
			// its group position or target.
			if ( opType == appObject.OperationType.MOVE_LEFT ||
				 opType == appObject.OperationType.MOVE_RIGHT ) {
				if ( m_Owner.RequestAction( appCharaAction.Type.RUN ) == true ) {
					return true;
				}
			}
			else if ( opType == appObject.OperationType.DASH_LEFT ||
					  opType == appObject.OperationType.DASH_RIGHT ) {
				if ( m_Owner.RequestAction( appCharaAction.Type.RUN ) == true ) {
					return true;
				}
			}
		}
		return false;
	}
	
	protected override string GetBaseAttackId()
	{
		// Falls back to "defcharge" when the owner has no parameter for the charge base id.
		if ( m_Owner.GetAttackParam( m_BaseAttackId ) == null ) {
			return "defcharge";
		}
		return m_BaseAttackId;
	}

	protected override bool PlayAttackAnm( appObject.AttackParam attackParam, bool combo )
	{
		// Ignores the combo flag and always plays the _start clip at the parameter's speed.
		string anm = attackParam.param.anmName;
		anm += "_start";
		// OneOf disabled
		m_Mode = Mode.DIVIDE;
		
		if ( m_Owner.HasAnim( anm ) == false ) {
			appDebugMenu.LogError("攻撃モーションが存在しません > " + m_Owner.GetId() + ": anm=" + anm );
			return false;
		}
		
		m_Owner.ClearAttackCombo();
		m_Owner.PlayAnim( anm, attackParam.param.speed );
		return true;
	}
	
	public override void OnBegin()
	{
		// base.OnBegin runs first, so the inherited attack setup happens before the charge fields
		// are reset.
		base.OnBegin();
		
		//---------------------------------
		// チャージデータ取得
		m_Charge = m_Owner.elementBase.GetChargeInfo();
		
		//----------------------------
		// 攻撃パラメータの取得
		m_AttackSpeed = 1.0f;
		
		m_ChargePhase = ChargePhase.BEGIN;
		m_ChargeRate = 0;
		
		// Without a "charge" parameter, m_LoopWait stays 0, so an enemy leaves LOOP on its first
		// LOOP frame.
		m_LoopWait = 0;
		m_LoopElapse = 0;
		appObject.AttackParam atk = m_Owner.GetAttackParam( "charge" );
		if ( atk != null ) {
			m_LoopWait = atk.param.chargeTime;
		}
	}
	
	public override void OnEnd()
	{
		base.OnEnd();
		// Ending the action also resets the owner's operation time.
		m_Owner.ResetOperationTime();
	}
	
	//-------------------
	public override void SendAction()
	{
		appBattleEvent.instance.ObjectActionPosDirc(
			appBattleEvent.ReceiverGroup.OTHERS,
			m_Owner.elementBase,
			(int)actionType,
			m_Owner.GetBaseObjectLayerPos(),
			m_Owner.GetDispDirc().x > 0 ? true : false );
	}
}
