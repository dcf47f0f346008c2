/*
 * Runs a character's jump and its two airborne attacks as action states. appCharaAction_Jump picks
 * a forward jump power from the previous action in OnBegin. Its Update then moves from a READY
 * wind-up to the UP phase, which applies upward speed. In air mode, it hands off to NUT once the
 * character stops rising. appCharaAction_JumpAttack and appCharaAction_JumpComboAttack play one
 * attack animation, then JUMP_DOWN, then hover for a short time before forcing FALL. They force
 * FALL at once on floor contact. Either can chain into JUMP_COMBO_ATTACK after an attack animation
 * event. The combo attack turns gravity off while it runs, and both attacks restore gravity when
 * they end.
 */
using XeSys;
using System;
using UnityEngine;

public class appCharaAction_Jump : appCharaAction
{
	// Enum -----------------------------------------

	private enum Phase
	{
		/// <summary>
		/// READY means the JUMP_READY animation is playing and no upward speed is set yet. UP means
		/// upward speed has been applied.
		/// </summary>
		READY,
		UP,
		END
	}

	// Params ---------------------------------------

	private Phase m_Phase			= Phase.READY;
	/// <summary>
	/// Set in OnBegin from the owner's jump count. It chooses between the first-jump sound and the
	/// air-jump sound when leaving READY.
	/// </summary>
	private bool m_IsSingleJump		= true;

	// Functions ------------------------------------

	/** コンストラクタ */
	public appCharaAction_Jump( appChara owner ) : base( "jump", Type.JUMP, owner )
	{

	}
	
	/** ジャンプ速度＊キャラのジャンプ能力 */
	private float GetJumpSpeed(){ float forSpd = 12.0f; return forSpd * m_Owner.GetJumpHeight(); }

	/** ステートに入った初回 */
	public override bool Initialize( sysActionController controller )
	{
		if( !base.Initialize( controller ) ) return false;

		return true;
	}

	/** 解放 */
	public override void Release()
	{
		base.Release();
	}

	/** 実行 */
	public override void Update()
	{
		base.Update();

		// A positive element jump-attack time makes the jump request JUMP_ATTACK on each Update
		// once the action timer passes it. Zero or a negative value turns this off.
		float sec = m_Owner.element.GetJumpAtkSec();
		if( 0.0f < sec && GetTimer() > sec )
		{
			m_Owner.RequestAction( Type.JUMP_ATTACK );
		}

		switch( m_Phase )
		{
			case Phase.READY:
				// READY ends only when the wind-up animation finishes. Upward speed is set here,
				// not in OnBegin, so the character gets no lift during the wind-up.
				if( m_Owner.IsAnimEnd() )
				{		
					m_Owner.PlayAnim( appCharaAnim.JUMP_UP );
					// Upward speed is 12 times the owner's jump height. For example, a jump height
					// of 1.5 gives 18.
					m_Owner.SetUpperSpeed( GetJumpSpeed() );
					m_Phase = Phase.UP;

					// Jump sounds play only for a character on the default layer.
					if(m_Owner.IsDefaultLayer())
					{
						//ジャンプ音
						if( m_IsSingleJump )
						{
							appSoundManager.instance.PlaySE( "charaJump" );
						}
						else
						{
							appSoundManager.instance.PlaySE( "jumpAir" );
						}
					}
				}
			break;

			case Phase.UP:
				// Each frame, the facing direction and the forward power stored in OnBegin are
				// applied again, so the horizontal speed stays constant while rising.
				if( m_Owner.IsForwardJump() )
				{
					m_Owner.SetMoveDirc( m_Owner.GetDispDirc() );
					m_Owner.SetFowardSpeed( m_Owner.GetForwardJumpPow() );
				}

				// A new jump input while rising forces JUMP again when IsEnableJump allows it.
				// This is how further air jumps start.
				if( m_Owner.element.GetOperationType() == appObject.OperationType.JUMP )
				{
					if( m_Owner.IsEnableJump() )
					{
						m_Owner.RequestActionForce( appCharaAction.Type.JUMP );
					}
				}

				//打ち上げられた
				if( m_Owner.isAirMode )
				{
					// In air mode, the jump ends at the top of the arc: once upward speed is zero
					// or negative, control passes to NUT.
					if( m_Owner.GetUpperSpeed() <= 0.0f )
					{
						m_Owner.RequestAction( appCharaAction.Type.NUT );
					}
				}
			break;

			case Phase.END:
			break;
		}
	}

	/** 他のアクションに遷移できるか */
	public override bool IsActionChangeTo( Type actionType )
	{
		//フラグによる制限
		if( !base.IsActionChangeTo( actionType ) ) return false;

		//プレイヤー用
		if( m_Owner as appCharaPlayer )
		{
			//落下開始時にも落下できるよう制限
			if( actionType == Type.FALL || actionType == Type.JUMP_ATTACK )
			{
				// During READY a player has not left the ground yet, so FALL and JUMP_ATTACK are
				// refused until the UP phase starts.
				if( m_Phase == Phase.READY ) return false;
			}
		}

		return true;
	}

	/** 他のアクションから遷移できるか */
	public override bool IsActionChangeFrom( Type actionType )
	{
		//フラグによる制限
		if( !base.IsActionChangeFrom( actionType ) ) return false;

		//ジャンプ回数による制限
		if( m_Owner as appCharaPlayer )
		{
			// Players are limited by their remaining jumps through IsEnableJump. Other characters
			// may start a jump only while touching the floor.
			appCharaPlayer player = m_Owner as appCharaPlayer;
			if( player != null && !player.IsEnableJump() ) return false;
		}
		else
		{
			//空中にいるならNG
			if( !m_Owner.IsFloorHitResult() ) return false;
		}
		// A jump is never entered from DEAD or START.
		if( actionType == Type.DEAD ||
			actionType == Type.START )
		{
			return false;
		}

		return true;
	}

	/** ステートが初めて変わる前の初期化がここに来る  ----------------------   [virtual] */
	public override void OnBegin()
	{
		base.OnBegin();

		//ジャンプ力
		// > ダッシュジャンプ?
		float jumpPow = 0.0f;
		// Forward power depends on the previous action: 0.8 times move speed after RUN, 1.5 times
		// after DASH, and the stored power carried over after JUMP or JUMP_ATTACK. With no
		// previous action, or any other action, it is 0. For example, a DASH at move speed 10
		// gives 15.
		if( m_Controller.prev != null )
		{
			Type prevType = (Type)m_Controller.prev.type;
			if( prevType == Type.RUN )
			{
				jumpPow = m_Owner.GetMoveSpeed() * 0.8f;
			}
			else if( prevType == Type.DASH )
			{
				jumpPow = m_Owner.GetMoveSpeed() * 1.5f;
			}
			else if( prevType == Type.JUMP || prevType == Type.JUMP_ATTACK )
			{
				jumpPow = m_Owner.GetForwardJumpPow();
			}
		}
		m_Owner.SetForwardJumpPow( jumpPow );

		// With a JUMP_READY animation, the jump waits in READY at double animation speed. Without
		// one, it skips straight to UP and sets upward speed now.
		if( m_Owner.HasAnim( appCharaAnim.JUMP_READY ) )
		{
			m_Owner.PlayAnim( appCharaAnim.JUMP_READY, 2.0f );
			m_Phase = Phase.READY;
		}
		else
		{
			if( m_Owner.HasAnim( appCharaAnim.JUMP_UP ) )
			{		
				m_Owner.PlayAnim( appCharaAnim.JUMP_UP );
			}
			m_Owner.SetUpperSpeed( GetJumpSpeed() );
			m_Phase = Phase.UP;
		}

		//ジャンプフラグを立てる
		m_Owner.SetDoubleJumpOn();

		//ジャンプしたのを初回か2回目以上か判定（主にジャンプ音再生用）
		if( m_Owner.GetJumpCount() == 1 )
		{
			// A jump count of exactly 1 counts as the first jump. Any other count uses the
			// air-jump sound.
			m_IsSingleJump = true;
		}
		else
		{
			m_IsSingleJump = false;
		}

		//地面に着地してからジャンプの開始ならジャンプ着地エフェクト再生
		if( m_Owner.IsFloorHitResult() )
		{
			// The take-off dust effect, and the combo start effect, appear only when the jump
			// begins on the floor.
			m_Owner.CreateEffect_Dash( "eff_dashA", null, Vector3.down );

			// Jamp Combo
			if( m_Owner.HasJumpCombo() )
			{
				m_Owner.CreateEffect( "Eff_jump_start", m_Owner.GetPosDrawOffset() );
			}
		}
		// Air flying is cleared for the jump. OnEnd sets it again if the owner is in air mode.
		m_Owner.SetAirFlying( false );

		// Each new jump resets the combo count that appCharaAction_JumpComboAttack increases.
		m_Owner.ResetJumpComboCount();

		//操作をリセット
		//  > 空中攻撃から振り替えったときに、最後に押した攻撃とみなされるのを回避
		m_Owner.SetOperationType( appObject.OperationType.ATTACK_1 );
		m_Owner.ResetOperationTime();
	}

	/** ステートが終わって変わった直後に呼ばれる  ------------------------   [virtual] */
	public override void OnEnd()
	{
		base.OnEnd();

		//ジャンプ属性に変わったら、ジャンプ攻撃に自動遷移
		float sec = m_Owner.element.GetJumpAtkSec();
		// On exit, a positive element jump-attack time requests JUMP_ATTACK regardless of the
		// action timer.
		if( 0.0f < sec )
		{
			m_Owner.RequestAction( Type.JUMP_ATTACK );
		}

		//空中モードなら
		//-- 浮遊タイマーをリセット
		if( m_Owner.isAirMode )
		{
			m_Owner.SetAirFlying( true );
		}
	}

	/** アクションの通知 */
	public override void SendAction()
	{
		// Tells other receivers the action type, the layer position, and whether the character
		// faces right (positive x).
		appBattleEvent.instance.ObjectActionPosDirc( appBattleEvent.ReceiverGroup.OTHERS, m_Owner.elementBase, (int)actionType, m_Owner.GetBaseObjectLayerPos(), m_Owner.GetDispDirc().x > 0 ? true : false );
	}
}

/** 空中攻撃 */
public class appCharaAction_JumpAttack : appCharaAction_Attack
{
	// Params ---------------------------------------

	private bool m_OnAttack		= false;

	// Functions ------------------------------------

	/** コンストラクタ */
	public appCharaAction_JumpAttack( appChara owner ) : base( "jmpAttack", Type.JUMP_ATTACK, owner )
	{
		m_EnableJumpAtk = true;
	}
	public appCharaAction_JumpAttack( string name, Type actType, appChara owner ) : base( name, actType, owner )
	{
		m_EnableJumpAtk = true;
	}

	/** 操作開始 */
	public override bool UpdateOperation()
	{
		// Only a JUMP input is handled here. Chaining into the next attack is checked in Update
		// instead.
		if( !m_Owner.IsOperationUpdate() ) return false;

		appObject.OperationType op = m_Owner.element.GetOperationType();

		if( op == appObject.OperationType.JUMP )
		{
			if( m_Owner.RequestAction( appCharaAction.Type.JUMP ) ) return true;
		}

		return false;
	}

	/** 実行 */
	public override void Update()
	{
		//地面に着いたのなら、通常の落下属性に自動遷移
		if( m_Owner.IsFloorHitResult() )
		{
			// Touching the floor forces FALL before base.Update. If the request is accepted, the
			// rest of this frame's update is skipped.
			if( m_Owner.RequestActionForce( appCharaAction.Type.FALL ) ) return;
		}

		base.Update();

		//ジャンプ空中攻撃コンボ
		if( m_Owner.isAlly && m_Owner.HasJumpCombo() && m_OnAttack )
		{
			// A combo attack is requested only when all of these hold: the owner is an ally, has a
			// jump combo, and the attack animation event has fired; IsJumpComboLimit returns true;
			// the owner is no longer rising; operation updates are allowed; and an attack input is
			// present.
			if( m_Owner.IsJumpComboLimit() )
			{
				if( m_Owner.GetUpperSpeed() <= 0.0f )
				{
					if( m_Owner.IsOperationUpdate() )
					{
						appObject.OperationType op = m_Owner.element.GetOperationType();
						if( appObjectUtil.IsAttack( op ) )
						{
							if( m_Owner.RequestAction( appCharaAction.Type.JUMP_COMBO_ATTACK ) ) return;
						}
					}
				}
			}
		}

		//ジャンプ前方移動
		if( m_Owner.IsForwardJump() )
		{
			// Forward jump motion continues through the attack, using the power stored by the
			// jump.
			m_Owner.SetMoveDirc( m_Owner.GetDispDirc() );
			m_Owner.SetFowardSpeed( m_Owner.GetForwardJumpPow() );
		}
	}

	/** フェーズ：開始１回目の更新 */
	public override bool Update_PhaseStartOneOf()
	{
		// When the attack animation ends, the attack time is reset, JUMP_DOWN plays and the phase
		// moves to WAIT. The method itself always returns false.
		if( m_Owner.IsAnimEnd() )
		{
			m_AttackTime = 0.0f;
			m_Owner.PlayAnim( appCharaAnim.JUMP_DOWN, 1.0f );
			
			m_Phase = Phase.WAIT;
		}

		return false;
	}

	/** フェーズ：開始ループ */
	public override bool Update_PhaseStartLoop()
	{
		return true;
	}

	/** フェーズ：待機 */
	public override bool Update_PhaseWait()
	{
		//空中静止
		if( GetTimer() < 0.5f ) return false;

		//静止から落下へ
		if( m_Owner.RequestActionForce( appCharaAction.Type.FALL ) )
		{
			return true;
		}

		// Stays in WAIT while the action timer is under 0.5 seconds. After that it forces FALL and
		// returns true only if that request is accepted.
		return false;
	}
	protected override appObject.DamageType GetDamageType(){ return appObject.DamageType.JUMP; }

	/** 他のアクションに遷移できるか */
	public override bool IsActionChangeTo( Type actionType )
	{
		//フラグによる制限
		if( !base.IsActionChangeTo( actionType ) ) return false;

		//落下しない
		if( actionType == Type.FALL ) return false;

		return true;
	}

	/** 他のアクションから遷移できるか */
	public override bool IsActionChangeFrom( Type actionType )
	{
		//フラグによる制限
		if( !base.IsActionChangeFrom( actionType ) ) return false;

		return true;
	}

	/** 攻撃IDを取得 */
	protected override string GetBaseAttackId()
	{
		return appObject.ATTACKID_JUMP;
	}

	/** 攻撃モーションを再生 */
	protected override bool PlayAttackAnm( appObject.AttackParam attackParam, bool combo )
	{
		// If the owner lacks the animation, an error is logged and false is returned without
		// changing the mode.
		string animName = attackParam.param.anmName;
		if( !m_Owner.HasAnim( animName) )
		{
			appDebugMenu.LogError( "攻撃モーションが存在しません > " + m_Owner.GetId() + ": anm=" + animName );
			return false;
		}
		
		//1回のみ実行
		m_Mode = Mode.ONEOF;
		
		//クリア
		m_Owner.ClearAttackCombo();
		// The attack plays at the speed given in the attack parameters. The combo variant uses a
		// 0.5 speed rate instead.
		m_Owner.PlayAnim( animName, attackParam.param.speed );
		return true;
	}

	/** アニメーションイベント */
	public override void OnAnimation_Attack( sysAnimationEvent.Action action )
	{
		// Any attack animation event enables the combo check in Update for the rest of this
		// action.
		m_OnAttack = true;
	}

	/** ステートが初めて変わる前の初期化がここに来る  ----------------------　[override] */
	public override void OnBegin()
	{
		base.OnBegin();

		// The chance effect shows only when a jump combo is available.
		if( m_Owner.HasJumpCombo() )
		{
			m_Owner.CreateEffect_Chance( "Eff_action_chance", null, m_Owner.GetDispDirc() );
		}

		// Cleared on each entry so that a new attack must reach its own animation event before a
		// combo can start.
		m_OnAttack = false;

		m_Owner.ResetOperationTime();
	}

	/** ステートが終わって変わった直後に呼ばれる  ------------------------　[override] */
	public override void OnEnd()
	{
		base.OnEnd();

		// Gravity is re-enabled and reset on exit.
		m_Owner.SetIgnoreGrv( false );	
		m_Owner.ResetGravity();
	}
}

/** 空中コンボ攻撃 */
public class appCharaAction_JumpComboAttack : appCharaAction_Attack
{
	// Params ---------------------------------------

	private bool m_OnAttack		= false;

	// Functions ------------------------------------

	/** コンストラクタ */
	public appCharaAction_JumpComboAttack( appChara owner ) : base( "jmpComboAttack", Type.JUMP_COMBO_ATTACK, owner )
	{
		m_FlagSame = true;
		m_EnableJumpAtk = true;
	}
	public appCharaAction_JumpComboAttack( string name, Type actType, appChara owner ) : base( name, actType, owner )
	{
		m_FlagSame = true;
		m_EnableJumpAtk = true;
	}

	/** 操作開始 */
	public override bool UpdateOperation()
	{
		//ジャンプ
		appObject.OperationType op = m_Owner.element.GetOperationType();
		// Unlike appCharaAction_JumpAttack, this does not check IsOperationUpdate before reading
		// the input.
		if( op == appObject.OperationType.JUMP )
		{
			if( m_Owner.RequestAction( appCharaAction.Type.JUMP ) ) return true;
		}

		return false;
	}

	/** 実行 */
	public override void Update()
	{
		//地面に着いたのなら、通常の落下属性に自動遷移
		if( m_Owner.IsFloorHitResult() )
		{
			if( m_Owner.RequestActionForce( appCharaAction.Type.FALL ) ) return;
		}

		base.Update();

		//ジャンプ空中攻撃コンボ
		if( m_Owner.isAlly && m_Owner.HasJumpCombo() && m_OnAttack )
		{
			if( m_Owner.IsJumpComboLimit() )
			{
				if( m_Owner.GetUpperSpeed() <= 0.0f )
				{
					// The combo chain here skips the IsOperationUpdate check that
					// appCharaAction_JumpAttack applies.
					appObject.OperationType op = m_Owner.element.GetOperationType();
					if( appObjectUtil.IsAttack( op ) )
					{
						if( m_Owner.RequestAction( appCharaAction.Type.JUMP_COMBO_ATTACK ) ) return;
					}
				}
			}
		}
	}

	/** フェーズ：開始１回目の更新 */
	public override bool Update_PhaseStartOneOf()
	{
		if( m_Owner.IsAnimEnd() )
		{
			m_AttackTime = 0.0f;
			m_Owner.PlayAnim( appCharaAnim.JUMP_DOWN, 1.0f );
			
			m_Phase = Phase.WAIT;
		}

		return false;
	}

	/** フェーズ：開始ループ */
	public override bool Update_PhaseStartLoop()
	{
		return true;
	}

	/** フェーズ：待機 */
	public override bool Update_PhaseWait()
	{
		//空中静止
		if( GetTimer() < 0.5f ) return false;

		//静止から落下へ
		if( m_Owner.RequestActionForce( appCharaAction.Type.FALL ) )
		{
			return true;
		}

		return false;
	}
	protected override appObject.DamageType GetDamageType(){ return appObject.DamageType.JUMPCOMBO; }

	/** 他のアクションに遷移できるか */
	public override bool IsActionChangeTo( Type actionType )
	{
		//フラグによる制限
		if( !base.IsActionChangeTo( actionType ) ) return false;

		//落下しない
		if( actionType == Type.FALL ) return false;

		return true;
	}

	/** 他のアクションから遷移できるか */
	public override bool IsActionChangeFrom( Type actionType )
	{
		//フラグによる制限
		if( !base.IsActionChangeFrom( actionType ) ) return false;

		return true;
	}

	/** 攻撃IDを取得 */
	protected override string GetBaseAttackId()
	{
		return appObject.ATTACKID_JUMP;
	}

	/** 攻撃モーションを再生 */
	protected override bool PlayAttackAnm( appObject.AttackParam attackParam, bool combo )
	{
		string animName = attackParam.param.anmName;
		if( !m_Owner.HasAnim( animName) )
		{
			appDebugMenu.LogError( "攻撃モーションが存在しません > " + m_Owner.GetId() + ": anm=" + animName );
			return false;
		}
		
		//1回のみ実行
		m_Mode = Mode.ONEOF;
		
		//クリア
		m_Owner.ClearAttackCombo();
		m_Owner.PlayAnim( animName );
		// The attack animation runs at half speed.
		m_Owner.SetAnimSpeedRate( 0.5f );
		return true;
	}

	/** アニメーションイベント */
	public override void OnAnimation_Attack( sysAnimationEvent.Action action )
	{
		m_OnAttack = true;
	}

	/** ステートが初めて変わる前の初期化がここに来る  ----------------------　[override] */
	public override void OnBegin()
	{
		base.OnBegin();

		m_OnAttack = false;

		m_Owner.ResetOperationTime();

		// Each combo hit raises the count, and appCharaAction_Jump.OnBegin resets it.
		m_Owner.AddJumpComboCount();

		// Gravity is ignored for the whole combo attack. OnEnd turns it back on.
		m_Owner.SetIgnoreGrv( true );	
	}

	/** ステートが終わって変わった直後に呼ばれる  ------------------------　[override] */
	public override void OnEnd()
	{
		base.OnEnd();

		m_Owner.SetIgnoreGrv( false );	
		m_Owner.ResetGravity();
	}
}
