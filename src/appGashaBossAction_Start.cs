//===================================================
//	appGashaBossActionStart
/*!
 *	@brief	appGashaBossActionのStartクラス
*/
//===================================================
public class appGashaBossAction_Start : appBossAction
{
	/// <summary>
	/// RequestWait holds the corpse pose until a wake-up, Animation waits for the current animation
	/// to end, and End idles.
	/// </summary>
	enum Phase
	{
		RequestWait=0,
		Animation,
		End,
	};

	/// <summary>
	/// Set to RequestWait in every OnBegin.
	/// </summary>
	private appGashaBossAction_Start.Phase	m_Phase;

	/// <summary>
	/// The owner cast to appCharaBossGashadokuro, or null for any other owner. A null value means
	/// no wake-up is awaited.
	/// </summary>
	private appCharaBossGashadokuro			m_OwnerUndead;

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
	public appGashaBossAction_Start( appChara owner ) :
		base( "roar", appBossAction.Type.START, owner )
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
		base.Update();

		switch (m_Phase)
		{
			case Phase.RequestWait:
				// A non-Gashadokuro owner revives on the first update. A Gashadokuro waits until
				// RequestWakeup has set its flag.
				if ( m_OwnerUndead == null || m_OwnerUndead.isRequestWakeup )
				{
					m_Owner.SetRevive();
					m_Phase = Phase.Animation;

					//当たり判定有効
					m_Owner.SetDamageHitEnable( true );
					// Damage hits were disabled in OnBegin and are turned back on here, together
					// with attack hits.
					m_Owner.SetAttackHitEnable( true );
				}
				break;
			case Phase.Animation:
				if ( m_Owner.IsAnimEnd() )
				{
					// Moving to End stops NUT from being requested again on later updates.
					m_Owner.RequestAction( appCharaAction.Type.NUT );
					m_Phase = Phase.End;
				}
				break;
			case Phase.End:
				break;
		}
	}

	//-------------------------------------------------------------------------
	/*!
		@brief	動作更新
		@param	-
		@return	-
	*/
	//-------------------------------------------------------------------------
	public override void OnUpdate()
	{
		// Keeps the previous timer value, adds this frame's delta, and then runs Update.
		m_TimerPrev	= m_Timer;
		m_Timer += sysTimerManager.DeltaTime;
		Update();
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

		//ギャンブル
		m_Owner.element.OnGambitEvent( appGambitCondition.Type.OBJECT_APPEAR );

		m_OwnerUndead = m_Owner as appCharaBossGashadokuro;

		m_Phase = Phase.RequestWait;

		// アニメ再生待ち構え
		m_Owner.PlayAnim( "corpse" );
		//当たり判定無効
		m_Owner.SetDamageHitEnable( false );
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
		base.OnEnd();

		//復活リクエストをリセット
		if ( m_OwnerUndead != null )
		{
			// Clearing the request on exit makes the next START, after another death, wait for a
			// fresh wake-up.
			m_OwnerUndead.ResetRequestWakeup();
		}
	}
}
