/*
 * Knocks a character back. OnBegin picks a direction, launches it upward and plays BLOW_LOOP.
 * While that clip runs, Update pushes it along the direction until it touches the floor with no
 * upward speed left, then plays the landing clip, drops items and hands over to NUT once the clip
 * ends. The owner stays invincible throughout, and SendAction packs the motion into integers for
 * the other receivers.
 */
using UnityEngine;

public class appCharaAction_Blow : appCharaAction
{
	const float					UPPER_POW = 10;

	protected Vector3			m_Dirc = Vector3.zero;

	public appCharaAction_Blow( appChara owner ) : base( "blow", appCharaAction.Type.BLOW, owner )
	{
		m_Priority = 1;
	}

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
		base.Update();

		// In the loop clip, landing needs both zero upward speed and floor contact. The horizontal
		// push of 2.5 goes on every loop frame, including the landing frame.
		if ( m_Owner.GetAnim() == appCharaAnim.BLOW_LOOP ) {
			if ( m_Owner.GetUpperSpeedReq() == 0 ) {
				if ( m_Owner.IsFloorHitResult() == true ) {
					m_Owner.PlayAnim( appCharaAnim.BLOW, 1.0f );
					m_Owner.CreateDropItem( appCommonParam.DropType.BLOW );
					if ( m_Owner.IsDefaultLayer() == true ) {
						appSoundManager.instance.PlaySE( "dmgDown" );
					}
				}
			}
			m_Owner.SetFowardSpeed( 2.5f );
			m_Owner.SetMoveDirc( m_Dirc );
		}
		else {
			if ( m_Owner.IsAnimEnd() == true ) {
				m_Owner.RequestAction( appCharaAction.Type.NUT );
				return;
			}
		}
		// Invincibility is renewed every frame in both clips.
		m_Owner.SetInvin( 1 );
	}

	public override bool IsActionChangeTo( Type actionType )
	{
		if ( base.IsActionChangeTo( actionType ) == false ) {
			return false;
		}
		// A blow can never turn into FALL.
		if ( actionType == Type.FALL ) {
			return false;
		}
		return true;
	}

	public override bool IsActionChangeFrom( Type actionType )
	{
		if ( base.IsActionChangeFrom( actionType ) == false ) {
			return false;
		}
		// Anger, guard, death and start states cannot be blown. Owners without a BLOW_LOOP clip
		// refuse the action too.
		if ( actionType == appCharaAction.Type.ANGER ||
			 actionType == appCharaAction.Type.GUARD ||
			 actionType == appCharaAction.Type.DEAD ||
			 actionType == appCharaAction.Type.START ) {
			return false;
		}
		if ( m_Owner.HasAnim( appCharaAnim.BLOW_LOOP ) == false ) {
			return false;
		}
		return true;
	}

	public override void OnBegin()
	{
		base.OnBegin();
		
		//-----------------------------
		// 着弾座標が設定済みなら使う
		appObject.DamageMessageRegister dmgMsg = m_Owner.GetDamageMessageRegister();
		// A valid damage message supplies the direction. Otherwise the owner is pushed opposite to
		// the way it faces.
		if ( dmgMsg.isValid == true ) {
			m_Dirc = dmgMsg.vct;
		}
		else {
			m_Dirc = this.m_Owner.GetDispDirc() * -1.0f;
		}

		float upper = UPPER_POW;
		m_Owner.SetUpperSpeed( upper );
		m_Owner.PlayAnim( appCharaAnim.BLOW_LOOP, 1.0f );
		m_Owner.SetAirFlying( false );
		m_Owner.SetIgnoreGrv( false );
		m_Owner.SetOperationType( appObject.OperationType.ATTACK_1 );
		m_Owner.ResetOperationTime();
	}

	public override void OnEnd()
	{
		base.OnEnd();
		
		// Owners still in air mode get air flying back, since OnBegin turned it off.
		if ( m_Owner.isAirMode == true ) {
			m_Owner.SetAirFlying( true );
		}
	}

	public override void SendAction()
	{
		float upper = UPPER_POW;
		// Each value is scaled by 100 and truncated. For example, dirc.x of -0.7 sends -70 and
		// UPPER_POW 10 sends 1000.
		int[] sendData = new int[5]{ (int)(m_Owner.GetHitStop() * 100), (int)(m_Dirc.x * 100), (int)(m_Dirc.y * 100), (int)(m_Dirc.z * 100), (int)(upper * 100) };
		appBattleEvent.instance.ObjectActionPosDirc(
			appBattleEvent.ReceiverGroup.OTHERS,
			m_Owner.elementBase,
			(int)actionType,
			m_Owner.GetBaseObjectLayerPos(),
			m_Dirc.x > 0 ? true : false, 
			sendData );
	}
}
