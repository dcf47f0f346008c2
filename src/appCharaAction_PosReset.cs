/*
 * Teleports a character to its slot in the team group, then returns it to NUT. OnBegin stores the
 * target position, with its height snapped to the floor below when one is found. Update keeps the
 * character invincible each frame. The OFF phase spawns an effect at the old position. On the next
 * update, the ON phase moves the character, plays the arrival animation, sound and effect, and
 * requests NUT. Entry is refused when there is no team player or the slot index is 0.
 */
using XeSys;

using System;
using System.IO;

using UnityEngine;

/** 予備の位置にキャラを瞬間移動し */
public class appCharaAction_PosReset : appCharaAction
{
	// Params ---------------------------------------

	protected Phase m_Phase		= Phase.NONE;
	/// <summary>
	/// Worked out once in OnBegin. It is used both for the move and for the position sent in
	/// SendAction.
	/// </summary>
	protected Vector3 m_Pos		= Vector3.zero;

	// Functions ------------------------------------

	/** Enum */
	protected enum Phase
	{
		/// <summary>
		/// NONE is the phase before OnBegin and after the teleport is done. In NONE, Update does
		/// nothing except keep the owner invincible.
		/// </summary>
		NONE,
		OFF,
		ON
	}

	/** コンストラクタ */
	public appCharaAction_PosReset( appChara owner ) : base( "posreset", Type.POSRESET, owner )
	{

	}
	public appCharaAction_PosReset( string name, Type actType, appChara owner ) : base( name, actType, owner )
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

	/** 実行 */
	public override void Update()
	{
		base.Update();

		// Invincibility is set on every Update while this action runs, including after the
		// teleport.
		m_Owner.SetInvin( 1 );

		switch( m_Phase )
		{
			case Phase.OFF:	UpdatePhase_Off();	break;
			case Phase.ON:	UpdatePhase_On();	break;
		}
	}

	/** 更新フェーズ Off */
	protected virtual void UpdatePhase_Off()
	{
		appEffectFactory.Create( "Eff_jump_land", m_Owner.GetPosDrawOffset() );
		// The move waits for the next Update, so the departure effect spawns at the old position
		// one frame before the teleport.
		m_Phase = Phase.ON;
	}

	/** 更新フェーズ On */
	protected virtual void UpdatePhase_On()
	{
		//瞬間移動
		m_Owner.SetPos( m_Pos );

		//演出
		m_Owner.PlayAnim( appCharaAnim.NUT );
		appSoundManager.instance.PlaySE( "recoverLife" );
		appEffectFactory.Create( "eff_towerclear", m_Owner.GetPosDrawOffset() );

		//NUTへ
		m_Owner.RequestAction( appCharaAction.Type.NUT );

		//おわり
		m_Phase = Phase.NONE;
	}
	protected virtual Vector3 GetResetPos()
	{
		appTeamPlayer player = m_Owner.GetPlayer();
		
		if( player != null )
		{
			Vector3 pos = player.GetGroupPos( m_Owner.element );
			Vector3 hitPos = pos;
			// Looks for a floor up to 100 units below the slot position, using the body radius. If
			// no floor is hit, the slot's own height is kept.
			sysHitObject hitObject = m_Owner.CheckHitFloor( ref hitPos, pos, -100.0f, m_Owner.GetBodyRadius() );
			if( hitObject != null )
			{
				pos.y = hitPos.y;
			}

			return pos;
		}

		// With no team player, the character stays where it is.
		return m_Owner.GetPos();
	}

	/** 他のアクションに遷移できるか */
	public override bool IsActionChangeTo( Type actionType )
	{
		//フラグによる制限
		if( !base.IsActionChangeTo( actionType ) ) return false;

		return true;
	}

	/** 他のアクションから遷移できるか */
	public override bool IsActionChangeFrom( Type actionType )
	{
		//フラグによる制限
		if( !base.IsActionChangeFrom( actionType ) ) return false;

		if( actionType == Type.ANGER ||
			actionType == Type.DEAD ||
			actionType == Type.REVIVE ||
			actionType == Type.START ||
			actionType == Type.WIN )
		{
			return false;
		}

		//リセットする必要がないならキャンセル
		appTeamPlayer player = m_Owner.GetPlayer();
		if( player == null ) return false;
		int posIdx = player.GetGroupPosIndex( m_Owner.element );
		// Slot index 0 counts as already in place, so no reset is done.
		if( posIdx == 0 ) return false;

		return true;
	}

	/** ステートが初めて変わる前の初期化がここに来る  ----------------------　[override] */
	public override void OnBegin()
	{
		base.OnBegin();

		m_Phase = Phase.OFF;
		m_Pos = GetResetPos();

		//攻撃中のリセット
		m_Owner.ClearAttackInfo();

		//操作をリセット
		m_Owner.ResetOperationTime();
	}

	/** ステートが終わって変わった直後に呼ばれる  ------------------------　[override] */
	public override void OnEnd()
	{
		base.OnEnd();
	}

	/** アクションの通知 */
	public override void SendAction()
	{
		// Sends the target position, not the current one, so other receivers see where the
		// character will appear.
		appBattleEvent.instance.ObjectActionPosDirc( appBattleEvent.ReceiverGroup.OTHERS, m_Owner.elementBase, (int)actionType, m_Owner.GetBaseObjectLayerPos( m_Pos ), m_Owner.GetDispDirc().x > 0 ? true : false, null );
	}
}
