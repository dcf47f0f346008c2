//===================================================
//	appGashaBossActionDead
/*!
 *	@brief	appGashaBossActionのDeadクラス
*/
//===================================================
public class appGashaBossAction_Dead : appBossAction
{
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
	public appGashaBossAction_Dead( appChara owner ) :
		base( "dead", appBossAction.Type.DEAD, owner )
	{
	}

	//-------------------------------------------------------------------------
	/*!
		@brief	更新
		@param	-
		@return	-
	*/
	//-------------------------------------------------------------------------
	public override void		Update()
	{
		// Once the collapse animation ends, START is requested. Its OnBegin plays the corpse
		// animation and waits for the next wake-up.
		base.Update();

		if ( m_Owner.IsAnimEnd() )
		{
			m_Owner.RequestAction( appBossAction.Type.START );
		}
	}
	//===================================================
	//	public methods
	//===================================================
	//-------------------------------------------------------------------------
	/*!
		@brief	アクション中の遷移を止める
		@param	-
		@return	アクション中でも移動切り替えフラグ
	*/
	//-------------------------------------------------------------------------
	public override bool IsUpdatePause()
	{
		// Returning false means this action does not pause transitions.
		return false;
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
		base.OnBegin();

		// The animation Update waits on before returning to START.
		m_Owner.PlayAnim( "collapse" );

		//ギャンブル
		m_Owner.UpdateGambitForce( appGambitCondition.Type.OBJECT_DEAD );

		//自身のギャンブルをリセット
		m_Owner.element.gambit.ConditionReset();
	}

	//-------------------------------------------------------------------------
	/*!
		@brief	アクション抜ける時
		@param	-
		@return	-
	*/
	//-------------------------------------------------------------------------
	public override void OnEnd()
	{
		// Leaving this action clears OPTION_STATE_1 and refills life, so the boss goes back to
		// START at full health.
		base.OnEnd();

		// OPTION_STATE_1 を戻す
		m_Owner.element.ResetOption( appObjectElement.OPTION_STATE_1 );

		// HPの回復
		m_Owner.SetLife( m_Owner.GetLifeMax(), true );
	}
}
