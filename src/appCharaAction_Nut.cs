/*
 * Neutral standing or hovering action that turns input into the next action. UpdateOperation
 * checks guard, backstep or jump first. It then handles auto attack or RUN for no input or right
 * movement, and finally an attack, which is allowed only on the ground or while waiting in the
 * air. Update returns a stopped ally to its group slot with RUNRESET when it has drifted too far
 * in x. OnBegin clears hit stop and the attack combo, and starts the ground or air idle animation
 * unless that animation is already playing.
 */
using XeSys;
using System;
using UnityEngine;

/** NUT */
public class appCharaAction_Nut : appCharaAction
{
	// Params ---------------------------------------

	// Functions ------------------------------------

	/** コンストラクタ */
	public appCharaAction_Nut( appChara owner ) : base( "nut", Type.NUT, owner )
	{

	}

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

	/** 操作開始 */
	public override bool UpdateOperation()
	{
		// Guard, backstep and jump exclude each other. If a request fails, the later checks still
		// run for the same input.
		appObject.OperationType op = m_Owner.element.GetOperationType();

		//防御
		if( op == appObject.OperationType.GUARD )
		{
			if( m_Owner.RequestAction( appCharaAction.Type.GUARD ) ) return true;
		}
		//バックステップ
		else if( op == appObject.OperationType.BACKSTEP )
		{
			if( m_Owner.RequestAction( appCharaAction.Type.BACKSTEP ) ) return true;
		}
		//ジャンプ
		else if( op == appObject.OperationType.JUMP )
		{
			if( m_Owner.RequestAction( appCharaAction.Type.JUMP ) ) return true;
		}

		//ダッシュ
		if( op == appObject.OperationType.NONE || op == appObject.OperationType.MOVE_RIGHT )
		{
			//自動攻撃
			if( m_Owner.IsAutoAttack() )
			{
				// With no input or right movement, auto attack is tried before RUN.
				if( m_Owner.RequestAttackAction() ) return true;
			}

			if( m_Owner.RequestAction( appCharaAction.Type.RUN ) ) return true;
		}

		//空中攻撃
		if( m_Owner.isGroundMode || ( m_Owner.isAirMode && m_Owner.isAirWait ) )
		{
			// An attack input is accepted only on the ground, or in air mode while air wait holds.
			if( appObjectUtil.IsAttack( op ) )
			{
				if( m_Owner.RequestAttackAction() ) return true;
			}
		}

		return false;
	}

	/** 実行 */
	public override void Update()
	{
		base.Update();

		//STOP時の位置補正
		appObject.OperationType op = m_Owner.element.GetOperationType();
		if( op == appObject.OperationType.STOP && m_Owner.isAlly )
		{
			// The allowed drift is 3.0 for an attack target and 0.2 otherwise. For example, an x
			// offset of 0.5 triggers RUNRESET only when the owner is not an attack target.
			float limit = 3.0f;
			if( !m_Owner.IsAttackTarget() )
			{
				limit = 0.2f;
			}

			// Although the variable is named for y, it holds the x position of the owner's group
			// slot.
			float tgtY = m_Owner.GetPlayer().GetGroupPosX( m_Owner.element );
			float diff = tgtY - m_Owner.GetPos().x;
			if( Mathf.Abs( diff ) > limit )
			{
				if( m_Owner.RequestAction( appCharaAction.Type.RUNRESET ) ) return;
			}
		}
	}

	/** 他のアクションに遷移できるか */
	public override bool IsActionChangeTo( Type actionType )
	{
		return base.IsActionChangeTo( actionType );
	}

	/** 他のアクションから遷移できるか */
	public override bool IsActionChangeFrom( Type actionType )
	{
		if( !base.IsActionChangeFrom( actionType ) ) return false;

		// NUT cannot be entered from DEAD.
		if( actionType == Type.DEAD )
		{
			return false;
		}

		return true;
	}

	/** ステートが初めて変わる前の初期化がここに来る  ----------------------　[override] */
	public override void OnBegin()
	{
		base.OnBegin();

		//ヒットストップのクリア
		m_Owner.ClearHitStop();

		//攻撃連打数をクリア
		m_Owner.ClearAttackCombo();

		if( m_Owner.isGroundMode )
		{
			// The animation is not restarted if it is already playing, so coming back to NUT does
			// not reset it.
			if( m_Owner.GetAnim() !=  appCharaAnim.NUT )
			{
				m_Owner.PlayAnim( appCharaAnim.NUT, 1.0f );
			}
		}
		else
		{
			if( m_Owner.GetAnim() !=  appCharaAnim.JUMP_AIR )
			{
				m_Owner.PlayAnim( appCharaAnim.JUMP_AIR, 1.0f );
			}
		}

		// Ignoring gravity and the dash-attack state are both cleared on entry.
		m_Owner.SetIgnoreGrv( false );
		m_Owner.SetDashAttack( false );
	}

	/** ステートが終わって変わった直後に呼ばれる  ------------------------　[override] */
	public override void OnEnd()
	{
		base.OnEnd();
	}
}
