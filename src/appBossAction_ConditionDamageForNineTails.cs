/*
 * Runs the nine-tails boss's dizzy status-damage sequence as a per-frame phase machine. The
 * sequence is a start animation, a fall to the floor, a landing, a looping dizzy state while the
 * condition lasts, and a recovery that hands control to the NUT action. _Dizzy_Begin picks where
 * to start, jumping straight to FALL_END when the boss already touches the floor. _Dizzy_Update
 * then advances m_Phase as animations end or floor contact is reported. The battle mode is cleared
 * before the fall, and the dizzy gauge is reset when it is full.
 */
using UnityEngine;
//===================================================
//
// おみくじボス 狐（状態異常）
//
//===================================================
public class appBossAction_ConditionDamageForNineTails : appBossAction_ConditionDamage
{
	/// <summary>
	/// Battle mode name compared with boss.CurrentBattleMode to detect the wall mode.
	/// </summary>
	private const string		MODE_NAME_WALL = "wall_";
	/// <summary>
	/// Played instead of the inherited start animation when dizziness begins in wall mode, and only
	/// if the boss has this animation.
	/// </summary>
	private const string		START_ANIM_ON_WALL = "airdamage_fall_start";
	//-------------------------------------------------------------------------
	/*!
		@brief	コンストラクタ
	*/
	//-------------------------------------------------------------------------
	public appBossAction_ConditionDamageForNineTails( appChara owner )
		:base( owner ){}
	//-------------------------------------------------------------------------
	/*!
		@brief	Dizzy開始
	*/
	//-------------------------------------------------------------------------
	protected override void _Dizzy_Begin()
	{
		// The wall check below reads m_Phase after this base call, so it only replaces the start
		// animation if the phase is START_ATK_ANIM at that point.
		base._Dizzy_Begin();

		// かべ
		if(m_Phase == (int)PROC_ID.START_ATK_ANIM && boss.CurrentBattleMode == MODE_NAME_WALL && boss.HasAnim( START_ANIM_ON_WALL ) )
		{
			m_Owner.PlayAnim( START_ANIM_ON_WALL, 1.0f );
		}
		
		// 床判定に到達してるか
		if( boss.IsFloorHitResult() )
		{
			// The boss is already on the floor, so the gauge reset and battle-mode clearing that
			// _Dizzy_Update would do after the start animation happen here instead.
			if (boss != null && boss.bossElem.IsDizzyMax())
			{
				boss.ResetDizzy(type);
			}
			boss.ChangeBattleMode( string.Empty );
			
			// 床に到達したので次に移行
			m_Phase = (int)PROC_ID.FALL_END;
		}
		else
		{
			// While the boss is in the air, the fall state is set so that the fall can go
			// ahead under gravity.
			if (!boss.GetFall())
			{
				boss.SetFall( true );
			}
		}
	}
	
	//-------------------------------------------------------------------------
	/*!
		@brief	Dizzy更新
	*/
	//-------------------------------------------------------------------------
	protected override void _Dizzy_Update()
	{
		switch( m_Phase ){
		case (int)PROC_ID.START_ATK_ANIM:
			if( m_Owner.IsAnimEnd() )
			{
				m_Owner.PlayAnim( ANIM_FALL , 1.0f );
				m_Phase = (int)PROC_ID.FALL_START;
				
				// When the mode shows the boss turned 180 degrees without a horizontal display
				// flip, the extra true argument is passed while clearing the mode; otherwise the
				// mode is cleared normally.
				if( !boss.BattleModeDispFlipHH && boss.BattleModeAngleOffset == 180 )
				{
					boss.ChangeBattleMode( string.Empty , true );
				}
				else
				{
					boss.ChangeBattleMode( string.Empty );
				}
				
				//ダメージ制御リセット
				if( boss!=null && boss.bossElem.IsDizzyMax() )
				{
					boss.ResetDizzy( type );
				}
			}
			break;
			
		case (int)PROC_ID.FALL_START:
			// 床判定に到達してるか
			if( boss.GetFloorHitResult().isHit ){
				m_Owner.PlayAnim( ANIM_LAND , 1.0f );
				m_Phase = (int)PROC_ID.FALL_END;
			}
			break;
		case (int)PROC_ID.FALL_END:
			// Waits for the landing animation, or for whatever animation is playing if
			// _Dizzy_Begin jumped straight to this phase.
			if( m_Owner.IsAnimEnd() )
			{
				//ここで初めて初回被弾SE再生
				appSoundManager.instance.PlaySE(DIZZY_SE_NAME);
				
				//DIZZY状態に移行
				m_Owner.PlayAnim( appCharaAnim.DIZZY_LOOP , 1.0f );
				m_Phase = (int)PROC_ID.ATK_START;
			}
			break;
			//-------------------------------------
			// 攻撃を食らっている間（気絶も含む）
			//-------------------------------------
		case (int)PROC_ID.ATK_START:
			//状態異常なくなったかのチェック
			if (!m_Owner.condition.HasType( m_ConditionType))
			{
				m_Owner.PlayAnim(appCharaAnim.DIZZY_END, 1.0f );
				m_Phase = (int)PROC_ID.ATK_END;
			}
			else
			{
				//連続被弾系統はループ制御
				UpdateDizzySE();
			}
			break;
		case (int)PROC_ID.ATK_END:
			if( m_Owner.IsAnimEnd() )
			{
				// m_Phase stays ATK_END, so NUT is requested on every update where the animation
				// reports ended, until the action changes.
				m_Owner.RequestAction( appBossAction.Type.NUT );
			}
			break;
		}
		//Dizzyタイマー更新
		UpdateDizzyTimer();
	}
}
