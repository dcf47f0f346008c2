/*
 * Runs a backstep whose movement is keyed to animation frame events. UpdateEvent turns frame 8
 * into MOVE_BEGIN, which gives one backward and upward launch, then MOVE_MAIN, which re-applies
 * backward speed every frame. Frame 20 gives MOVE_END, where movement input can cancel into RUN.
 * The owner is invincible early on or with the right ability, and the action hands back to NUT
 * when the clip ends.
 */
using UnityEngine;

public class appCharaAction_BackStep : appCharaAction
{
	private enum Phase
	{
		NONE = 0,
		MOVE_BEGIN,
		MOVE_MAIN,
		MOVE_END,
	}

	/// <summary>
	/// Frame events at 1/60 s per frame: frame 8 is about 0.133 s and frame 20 about 0.333 s.
	/// </summary>
	const float EVENT_FPS		= 0.016666668f;
	const int EVENT_START		= 8;
	const int EVENT_END			= 20;

	private Phase				m_Phase;

	protected appObject.AttackParam					m_AttackParam;

	//-------------------------------
	public appCharaAction_BackStep( appChara owner ) : base( "backstep", appCharaAction.Type.BACKSTEP, owner )
	{}

	//-------------------------------
	public  override bool Initialize( sysActionController controller )
	{
		if ( base.Initialize( controller ) == false ) {
			return false;
		}

		return true;
	}

	//-------------------------------
	public override void Release()
	{
		base.Release();
	}

	//-------------------------------
	public override void Update()
	{
		base.Update();

		UpdateEvent();

		// The end check comes before the phase switch, so the last frame sets no speed.
		if ( m_Owner.IsAnimEnd() == true ) {

			m_Owner.RequestAction( appCharaAction.Type.NUT );
			return;
		}

		bool isAlly = false;
		bool invin = false;
		if ( m_Owner.isAlly == true ) {
			isAlly = true;
			invin = m_Owner.ability.HasType( appAbility.Type.ACTION_BACKSTEP_INVIN );
		}

		// Invincible for the first 0.1 s, or the whole time for an ally with the
		// backstep-invincibility ability.
		if ( GetTimer() < 0.1f || invin == true ) {
			m_Owner.SetInvin( 1 );
		}

		switch ( m_Phase ) {
			case Phase.MOVE_BEGIN:
			{
				// Runs once: it clears motion, launches from the value list, plays the sound only
				// on the default layer, and moves to MOVE_MAIN.
				m_Owner.ResetMove();

				float fBackSpeed = appCommon.instance.valueList.GetFieldFloat( "BACKSTEP_SPEED" );
				float fBackUpper = appCommon.instance.valueList.GetFieldFloat( "BACKSTEP_UPPER" );
				float fBackBreak = appCommon.instance.valueList.GetFieldFloat( "BACKSTEP_BREAK" );

				// Allies back off to the left at double speed; enemies back off to the right at
				// the base speed.
				if ( m_Owner.isAlly == true ) {
					if ( isAlly == true ) {
						fBackSpeed *= 2;
					}
					m_Owner.SetMoveDircLeft();
				}
				else {
					m_Owner.SetMoveDircRight();
				}
				m_Owner.SetFowardSpeed( fBackSpeed, fBackBreak );
				m_Owner.SetUpperSpeed( fBackUpper );

				if ( m_Owner.IsDefaultLayer() == true ) {
					appSoundManager.instance.PlaySE( "charaBStep" );
				}

				m_Phase = Phase.MOVE_MAIN;
				break;
			}
			case Phase.MOVE_MAIN:
			{
				// The forward speed is reapplied each frame and put through the rain condition,
				// unless the ANTI_WEATHER_RAIN ability swaps it for NONE.
				float fBackSpeed = appCommon.instance.valueList.GetFieldFloat( "BACKSTEP_SPEED" );
				float fBackBreak = appCommon.instance.valueList.GetFieldFloat( "BACKSTEP_BREAK" );
				appCondition.Type backAdd = appCondition.Type.WEATHER_RAIN;
				if ( m_Owner.ability.HasType( appAbility.Type.ANTI_WEATHER_RAIN ) == true ) {
					backAdd = appCondition.Type.NONE;
				}
				fBackSpeed = m_Owner.condition.CalcValue( backAdd, fBackSpeed );

				if ( m_Owner.isAlly == true ) {
					if ( isAlly == true ) {
						fBackSpeed *= 2;
					}
					m_Owner.SetMoveDircLeft();
				}
				else {
					m_Owner.SetMoveDircRight();
				}
				m_Owner.SetFowardSpeed( fBackSpeed, fBackBreak );
				break;
			}
			case Phase.MOVE_END:
			{
				// Move or dash input after frame 20 cuts the rest of the backstep short with RUN.
				appObject.OperationType opType = m_Owner.element.GetOperationType();
				if ( opType == appObject.OperationType.MOVE_LEFT ||
					 opType == appObject.OperationType.MOVE_RIGHT ) {
					if ( m_Owner.RequestAction( appCharaAction.Type.RUN ) == true ) {
						return;
					}
				}
				else if ( opType == appObject.OperationType.DASH_LEFT ||
						  opType == appObject.OperationType.DASH_RIGHT ) {
					if ( m_Owner.RequestAction( appCharaAction.Type.RUN ) == true ) {
						return;
					}
				}
				break;
			}
		}
	}

	private void UpdateEvent()
	{
		if ( CheckEvent( EVENT_FPS, EVENT_START ) == true ) {
			m_Phase = Phase.MOVE_BEGIN;
		}
		// Both events are checked in order, so if both fire in one frame MOVE_END wins.
		if ( CheckEvent( EVENT_FPS, EVENT_END ) == true ) {
			m_Phase = Phase.MOVE_END;
		}
	}

	//-------------------
	public override bool IsActionChangeTo( Type actionType )
	{
		if ( base.IsActionChangeTo( actionType ) == false ) {
			return false;
		}

		return true;
	}

	//-------------------
	public override bool IsActionChangeFrom( Type actionType )
	{
		if ( base.IsActionChangeFrom( actionType ) == false ) {
			return false;
		}

		// On the ground, a backstep needs floor contact on a line without the STOP_MOVE attribute.
		if ( m_Owner.isGroundMode == true ) {
			if ( m_Owner.IsFloorHitResult() == false ) {
				return false;
			}
			else {
				if ( m_Owner.GetFloorHitResult().line.IsAttr( sysHitObject.GeoLine.Attr.STOP_MOVE ) ) {
					return false;
				}
			}
		}
		return true;
	}

	//-------------------
	public override void OnAnimation( sysAnimationEvent.Action action )
	{
	}

	//-------------------
	public override void OnBegin()
	{
		base.OnBegin();

		if ( m_Owner.isAlly == true ) {
			m_Owner.SetDispDircRight();
		}
		else {
			m_Owner.SetDispDircLeft();
		}

		//---------------------------------
		// 攻撃パラメータ取得
		m_Owner.ClearAttackInfo();
		m_AttackParam = null;

		if ( m_AttackParam == null ) {
			m_Owner.PlayAnim( appCharaAnim.BACK, 1.0f );
		}

		m_Owner.CreateEffect_Dash( "eff_dashA", null, Vector3.right );
		
		m_Owner.ResetOperationTime();
		
		// Stays at NONE until frame 8, so no movement is applied before then.
		m_Phase = Phase.NONE;
	}

	//-------------------
	public override void OnEnd()
	{
		base.OnEnd();

		m_Phase = Phase.NONE;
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
