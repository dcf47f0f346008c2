/*
 * Runs the nine-tails boss's defeat sequence as a per-frame phase machine. It plays the defeat
 * animation, then a fall and landing if needed, an optional get-up, and finally the dead, escape
 * or dash animation before ChangePhaseEnd. OnBegin sets m_IsNeedFall before the base OnBegin runs,
 * and Update reads it when leaving WAIT_CAMERA_ACT. FlagStatic is held true from OnBegin until the
 * fall starts, is released for the drop, and is set true again at START_ENTRY_ANM. An escaping
 * boss also sets every living element in the current area to zero life with drops disabled.
 */
using UnityEngine;

//===================================================
//	appBossActionForNineTailsDead
/*!
 *	@brief	appBossActionFor9テールDeadクラス
*/
//===================================================
public class appBossAction_DeadForNineTails : appBossAction_Dead
{
	/// <summary>
	/// Set in OnBegin when the boss is airborne or not in the fall state. It sends WAIT_CAMERA_ACT
	/// into FALL_START ahead of the escape and entry paths.
	/// </summary>
	private bool m_IsNeedFall;
	//===================================================
	//	public methods
	//===================================================

	//-------------------------------------------------------------------------
	/*!
		@brief	コンストラクタ
		@param	appチャラオブジェクト
		@return	-
	*/
	//-------------------------------------------------------------------------
	public appBossAction_DeadForNineTails( appChara owner ) : 
		base( owner )
	{
	}

	//-------------------------------------------------------------------------
	/*!
		@brief	更新
		@param	-
		@return	-
	*/
	//-------------------------------------------------------------------------
	public override void Update()
	{
		switch( m_Phase ) {
		// The camera phase passes through in a single frame without waiting.
		case PROC_ID.START_CAMERA_ACT:
			m_Phase	= PROC_ID.WAIT_CAMERA_ACT;
			break;
		case PROC_ID.WAIT_CAMERA_ACT:
			// 撃破時震え
			boss.PlayAnim("dizzy_start");
			// An escaping boss drops here, before any fall. A non-escaping one drops later, in
			// WAIT_ENTRY_ANM or WAIT_MOVE_OUT.
			if( m_IsEscape )
			{
				DropProc();
			}
			// The fall takes priority over escape. An escaping boss that falls still reaches
			// BACKWARD_START later, through LAND_END.
			if( m_IsNeedFall ){
				m_Phase = PROC_ID.FALL_START;
			}
			else if( m_IsEscape ){
				m_Phase	= PROC_ID.BACKWARD_START;
			}else{
				m_Phase = PROC_ID.START_ENTRY_ANM;
			}
			break;
		case PROC_ID.FALL_START:
			//落下開始
			if( boss.IsAnimEnd() )
			{
				//かくつき防止のためにこのタイミングで回転更新
				if( !boss.BattleModeDispFlipHH && boss.BattleModeAngleOffset == 180 )
				{
					// When the mode shows a 180 degree turn without a horizontal flip, the extra
					// true argument is passed; otherwise the mode is cleared normally.
					boss.ChangeBattleMode( string.Empty , true );
				}
				else
				{
					boss.ChangeBattleMode( string.Empty );
				}

				//座標だけあらかじめ更新
				boss.FlagStatic	= false;
				
				// FALL_END starts in the same frame as the fall animation and waits only for floor
				// contact, not for that animation.
				m_Phase = PROC_ID.FALL_END;
				
				//落下アニメーション
				boss.PlayAnim("dizzy_fall");
			}
			break;
		case PROC_ID.FALL_END:
			//着地待ち
			if( boss.IsFloorHitResult() )
			{
				m_Phase = PROC_ID.LAND_START;
			}
			break;
		// Lasts one frame: it starts the landing animation and moves on.
		case PROC_ID.LAND_START:
			m_Phase = PROC_ID.LAND_END;
			
			boss.PlayAnim("dizzy_land");
			break;
		case PROC_ID.LAND_END:
			// An escaping boss waits out the landing in BACKWARD_START and then plays the get-up
			// animation. Otherwise BACKWARD_END waits for the landing animation, and the get-up is
			// skipped.
			if( m_IsEscape )
			{
				m_Phase = PROC_ID.BACKWARD_START;
			}
			else
			{
				m_Phase = PROC_ID.BACKWARD_END;
			}
			break;

		case PROC_ID.BACKWARD_START:
			if( boss.IsAnimEnd() ){
				m_Phase = PROC_ID.BACKWARD_END;
				// 起き上がる
				boss.PlayAnim("dizzy_end");
			}
			break;
		case PROC_ID.BACKWARD_END:
			if( boss.IsAnimEnd() ){
				m_Phase	= PROC_ID.START_ENTRY_ANM;
			}
			break;
		case PROC_ID.START_ENTRY_ANM:
			// Turns off the floor check enabled in OnBegin and clears the battle mode before the
			// final animation.
			boss.SetHitCheckFloor( false );
			boss.ChangeBattleMode( string.Empty, false, 0f, false );
			//デフォルト座標に戻す
			boss.FlagStatic	= true;
			// 共通バトル終了
			// 逃走時だけタイムスケールを考慮する
			if( m_IsEscape )
			{
				m_IsStartEscape	= true;
				// 他の敵などを倒す
				appTeamManager.localTeam.stageSetting.GetCurrentArea().CallElement( (appObjectElement o )=>
				                                                          {
					// Each element still alive in the area gets zero life and the drop-disable
					// option.
					if( o.isAlive	)
					{
						o.SetLife( 0, true );
						o.SetOption( appObjectElement.OPTION_DROPDISABLE );
					}
				} );
			}
			// The phase set in this block is always overwritten by the option check below. Only
			// the display change depends on the owner not being appCharaBossCastle.
			if( !(m_Owner is appCharaBossCastle) )
			{
				// 大詰めボスで無いなら
				m_Owner.SetDisp( true );
				m_Phase = PROC_ID.WAIT_ENTRY_ANM;
			}
			
			if( m_Owner.elementBase.IsOption( appObjectElement.OPTION_ESCAPE ) )
			{
				// Among escape-option bosses, m_IsMoveOut chooses a dash off the stage over the
				// escape animation played in place.
				if( m_IsMoveOut )
				{
					m_Owner.PlayAnim( "dash" , 1.0f, true );
					m_Phase = PROC_ID.WAIT_MOVE_OUT;
				}
				else
				{
					// 逃げる予定の敵
					m_Owner.PlayAnim( "escape" );
					m_Phase = PROC_ID.WAIT_ENTRY_ANM;
				}
			}
			else
			{
				m_Owner.PlayAnim( GetDeadAnimName() );
				m_Phase = PROC_ID.WAIT_ENTRY_ANM;
			}
			break;
		case PROC_ID.WAIT_ENTRY_ANM:
			// ドロップやっとく
			if( !m_IsEscape )
			{
				DropProc();
			}
			// For appCharaBossCastle this phase ends at once, without waiting for an animation.
			bool endFlag	= false;
			
			if( m_Owner  is appCharaBossCastle )
			{
				endFlag	= true;
			}
			else if( m_Owner.IsAnimEnd() )
			{
				// アニメ終了
				endFlag = true;
			}
			if( endFlag )
			{
				ChangePhaseEnd();
			}
			break;
		case PROC_ID.WAIT_MOVE_OUT:
			if( !m_IsEscape )
			{
				DropProc();
			}
			bool endFlag2	= false;
			
			if( m_Owner  is appCharaBossCastle )
			{
				endFlag2	= true;
			}
			else{
				// 画面から消えるまで横に歩く
				m_Owner.SetDispDircRight();
				m_Owner.SetMoveDircRight();
				m_Owner.SetFowardSpeed( appCommon.instance.valueList.GetFieldFloat("BOSS_ESCAPE_SPEED") );
				appStageSetting setting	= m_Owner.element.GetStageSetting();
				if( setting != null )
				{
					// The dash ends when the body's edge reaches either stage bound. For example,
					// at x 10 with radius 2 it ends once the left bound is 8 or more, or the right
					// bound is 12 or less.
					float curPos	= m_Owner.GetBaseObjectLayerPos().x;
					float rangeLen	= m_Owner.GetBodyRadius();
					float leftPos	= setting.GetMostLeftPos();
					float rightPos	= setting.GetRightPos();
					if( ( curPos-rangeLen<=leftPos ) || ( curPos+rangeLen>=rightPos ) )
					{
						endFlag2	= true;
					}
				}
			}
			// Without a stage setting, endFlag2 stays false and the dash continues.
			if( endFlag2 )
			{
				ChangePhaseEnd();
			}
			break;
		case PROC_ID.END:
			// Only escape-option bosses are destroyed here. Any other boss stays in END and this
			// update does nothing further.
			if( m_Owner.elementBase.IsOption( appObjectElement.OPTION_ESCAPE ) )
			{
				m_Owner.element.Destroy();
			}
			break;
		}
	}
	//-------------------------------------------------------------------------
	/*!
		@brief	アクション呼び出し時
		@param	-
		@return	-
	*/
	//-------------------------------------------------------------------------
	public override void OnBegin()
	{
		//床判定有効化
		boss.SetHitCheckFloor( true );
		// A boss in the fall state but not on the floor needs the fall, and clearing the fall
		// state lets the drop go ahead. A boss not in the fall state always takes the fall path,
		// and passes FALL_END as soon as floor contact is reported.
		if( boss.GetFall() )
		{
			if( !boss.IsFloorHitResult() ){
				m_IsNeedFall	= true;
				// 状態リセットで落下を進行させる
				boss.SetFall(	false );
			}
		}
		else
		{
			m_IsNeedFall	= true;
		}
		
		//動的な座標更新を一時的に抑止
		if( m_IsNeedFall ){
			boss.FlagStatic	= true;
		}
		
		// The base OnBegin runs last, after m_IsNeedFall and FlagStatic are settled.
		base.OnBegin();
	}
}
