/*
 * Runs a character's attack as an action state with a phase machine. OnBegin loads the attack
 * parameter for m_AttackId, which IsActionChangeFrom chose earlier. In DIVIDE mode it also works
 * out how long the middle loop lasts. Each frame, Update plays the _start, _loop and _end clips in
 * turn, then waits m_AttackInterval before asking for NUT. UpdateOperation lets player input leave
 * the attack early, for a guard, backstep, jump, dash or run, depending on where the owner stands
 * in its group. SendAction sends the action and the weapon level to the other receivers.
 */
using UnityEngine;

public class appCharaAction_Attack : appCharaAction
{
	/// <summary>
	/// ONEOF plays one clip and then waits. DIVIDE splits the attack into _start, _loop and _end
	/// clips. Nothing here sets ONEOF, and PlayAttackAnm forces DIVIDE.
	/// </summary>
	protected enum Mode
	{
		ONEOF = 0,
		DIVIDE,
	}
	/// <summary>
	/// DIVIDE runs START, LOOP, END, WAIT in that order; ONEOF goes straight from START to WAIT.
	/// </summary>
	protected enum Phase
	{
		START = 0,
		LOOP,
		END,
		WAIT,
	}

	protected appObject.AttackParam			m_AttackParam;
	protected Phase							m_Phase;

	protected Mode							m_Mode = Mode.DIVIDE;

	/// <summary>
	/// IsActionChangeFrom overwrites this value, and OnBegin passes it to SetAttackInfo.
	/// </summary>
	protected string						m_AttackId = appObject.ATTACKID;

	protected bool							m_EnableJumpAtk;
	protected bool							m_EnableCombo;

	protected float							m_AttackSpeed = 1.0f;

	protected bool							m_AttackSpeedUp;

	/// <summary>
	/// One shared timer for the LOOP and WAIT phases; it is reset to 0 at each hand-over.
	/// </summary>
	protected float							m_AttackTime;
	/// <summary>
	/// Length of the _loop phase in seconds, computed in OnBegin and clamped to at least 0.
	/// </summary>
	protected float							m_AttackLoop;
	protected float							m_AttackInterval;

	/// <summary>
	/// Initialize replaces this with a value from the constant table, so 1.5 holds only before
	/// Initialize.
	/// </summary>
	protected float							m_Range = 1.5f;

	public appCharaAction_Attack( appChara owner ) : base( "attack", appCharaAction.Type.ATTACK, owner )
	{
		// The constructor that takes only the owner turns on m_FlagSame and combos. The named
		// constructor for subclasses leaves both at their defaults.
		m_FlagSame = true;
		m_EnableCombo = true;
	}

	public appCharaAction_Attack( string name, Type actType, appChara owner ) : base( name, actType, owner )
	{}

	public bool isOneOf { get{ return m_Mode == Mode.ONEOF; } }
	public bool isDivide{ get{ return m_Mode == Mode.DIVIDE; } }

	public override bool Initialize( sysActionController controller )
	{
		if ( base.Initialize( controller ) == false ) {
			return false;
		}

		//--------------------------------
		// 攻撃範囲取得
		{
			m_Range = appCommonParam.GetConstFloat( appCommonParam.Category.GAME, appCommonParam.LRANGE_CHECK_DIST );
		}

		return true;
	}

	public override void Release()
	{
		base.Release();
	}

	/// <summary>
	/// Returns true once it has switched the owner to another action. Returns false to keep
	/// attacking.
	/// </summary>
	public override bool UpdateOperation()
	{
		// Without an element there is no input to read, so the owner falls back to NUT.
		if ( m_Owner.element == null ) {
			return m_Owner.RequestAction( Type.NUT );
		}

		// Enemies get no input-driven cancels here.
		if ( m_Owner.isEnemy == true ) {
			return false;
		}

		appObject.OperationType opType = m_Owner.element.GetOperationType();

		//---------------------------------
		// 特殊キャンセル
		if ( opType == appObject.OperationType.GUARD ) {
			if ( m_Owner.RequestAction( Type.GUARD ) == true ) {
				return true;
			}
		}
		else if ( appObjectUtil.IsBackStep( opType ) == true ) {
			if ( m_Owner.RequestAction( Type.BACKSTEP ) == true ) {
				return true;
			}
		}
		else if ( opType == appObject.OperationType.JUMP ) {
			if ( m_Owner.RequestAction( Type.JUMP ) == true ) {
				return true;
			}
		}

		//---------------------------------
		// プレイヤーの場合
		if ( m_Owner.isAlly == true ) {
			appTeamPlayer player = m_Owner.GetPlayer();
			if ( player != null ) {
				int groupIndex = player.GetGroupPosIndex( m_Owner.element );
				// Index 0 is the group leader.
				if ( groupIndex == 0 ) {
					// ダッシュ攻撃
					if ( m_Owner.IsDashAttack() == true && appObjectUtil.IsAttack( opType ) ) {
						// A dash attack may turn into a dash only during the first second of this
						// action. After that the owner's dash-attack flag is cleared, so it is not
						// tried again.
						if ( GetTimer() < 1.0f ) {
							if ( m_Owner.RequestAction( Type.DASH ) == true ) {
								return true;
							}
						}
						else {
							m_Owner.SetDashAttack( false );
						}
					}
				}
				else {
					// A follower joins the leader's dash.
					appObject topObj = player.GetGroupTopObject();
					if ( topObj != null && topObj.IsAction( Type.DASH ) == true ) {
						if ( m_Owner.RequestAction( Type.DASH ) == true ) {
							return true;
						}
					}
				}

				// Long-range follower: sub is the group slot's X minus the owner's X.
				if ( m_Owner.GetRangeType() == appCommonParam.RangeType.LONG && groupIndex > 0 ) {
					if ( opType == appObject.OperationType.MOVE_LEFT ||
						 opType == appObject.OperationType.MOVE_RIGHT ||
						 opType == appObject.OperationType.DASH_LEFT ||
						 opType == appObject.OperationType.DASH_RIGHT ) {
						// Example: slot at 3.0 and owner at 2.8 give sub 0.2, which is under 0.5,
						// so it runs only with no attack target. With sub 0.5 or more it always
						// runs.
						float detachLen = 0.5f;
						float posX = player.GetGroupPosX( m_Owner.element );
						float sub = posX - m_Owner.GetPos().x;
						if ( sub < detachLen ) {
							if ( m_Owner.IsAttackTarget() == false ) {
								if ( m_Owner.RequestAction( Type.RUN ) == true ) {
									return true;
								}
							}
						}
						else {
							if ( m_Owner.RequestAction( Type.RUN ) == true ) {
								return true;
							}
						}
					}
					else {
						// With no movement input, the follower runs back only when its slot is
						// more than 0.75 ahead, e.g. sub 1.0. This does not happen when m_Type is
						// 17.
						if ( m_Type != 17 ) {
							float detachLen = 0.75f;
							float posX = player.GetGroupPosX( m_Owner.element );
							float sub = posX - m_Owner.GetPos().x;
							if ( sub > detachLen ) {
								if ( m_Owner.RequestAction( Type.RUN ) == true ) {
									return true;
								}
							}
						}
					}
				}
				else {
					if ( opType == appObject.OperationType.MOVE_LEFT ||
						 opType == appObject.OperationType.MOVE_RIGHT ||
						 opType == appObject.OperationType.DASH_LEFT ||
						 opType == appObject.OperationType.DASH_RIGHT ) {
						// Leaders and short-range followers follow the movement input unless a
						// target holds them in place.
						bool follow = true;
						if ( m_Owner.GetRangeType() == appCommonParam.RangeType.LONG && groupIndex == 0 ) {
							sysHitController.Result resultNear = m_Owner.attackHit.GetResultNear( m_Owner.GetPos() );
							if ( resultNear != null ) {
								Vector3 nearVct = appObjectUtil.GetObject( resultNear ).GetPos();
								float nearSub = Vector3.Distance( m_Owner.GetPos(), nearVct );
								// Example: a hit rect 5 wide gives a limit of 1.0. A long-range
								// leader stays put when the nearest hit is within 1.0 of it or at
								// or behind its own X.
								if ( nearSub <= m_Owner.attackHit.GetRect().width * 0.2f ||
									 nearVct.x <= m_Owner.GetPos().x ) {
									follow = false;
								}
							}
						}
						else {
							// Any other case stays put when an attack target lies in the facing
							// direction.
							if ( m_Owner.IsAttackTarget( m_Owner.IsDispDircRight() ) == true ) {
								follow = false;
							}
						}
						if ( follow == true ) {
							if ( m_Owner.RequestAction( Type.RUN ) == true ) {
								return true;
							}
						}
					}
				}
			}
		}

		return false;
	}

	public override void Update()
	{
		base.Update();

		//------------------------------
		// 攻撃パラメータの取得
		if ( m_Owner.isAirMode == true ) {
			m_Owner.RequestAction( Type.NUT );
			return;
		}
		// A null parameter means OnBegin could not resolve the attack, so no phase runs.
		if ( m_AttackParam == null ) {
			return;
		}

		if ( isOneOf == true ) {

			switch ( m_Phase ) {
				//------------------------
				case Phase.START:
				{
					//------------------------
					// 開始
					if ( Update_PhaseStartOneOf() == true ) {
						return;
					}
				}
				break;
			}
		}
		else if ( isDivide == true ) {

			switch ( m_Phase ) {
				//------------------------
				case Phase.START:
				{
					//------------------------
					// 開始
					if ( Update_PhaseStartLoop() == true ) {
						return;
					}
				}
				break;
				//------------------------
				case Phase.LOOP:
				{
					// LOOP lasts m_AttackLoop seconds, then the _end clip starts.
					m_AttackTime += sysTimerManager.DeltaTime;
					if ( m_AttackTime >= m_AttackLoop ) {
						m_Owner.PlayAnim( m_AttackParam.param.anmName + "_end", 1.0f );
						m_Phase = Phase.END;
					}
				}
				break;
				//------------------------
				case Phase.END:
				{
					//------------------------
					// 終了
					if ( m_Owner.IsAnimEnd() == true ) {
						// Resetting the timer makes the WAIT interval count from the end of the
						// _end clip.
						m_AttackTime = 0;
						m_Owner.PlayAnim( appCharaAnim.NUT, 1.0f );
						m_Phase = Phase.WAIT;
					}
				}
				break;
			}
		}

		// WAIT is handled after the mode switch, so a phase that just turned to WAIT gets its
		// first wait tick in the same frame.
		switch ( m_Phase ) {
			//------------------------
			case Phase.WAIT:
			{
				//------------------------
				// 待機
				if ( Update_PhaseWait() == true ) {
					return;
				}
			}
			break;
		}
	}

	//------------------------------
	// 単発攻撃
	public virtual bool Update_PhaseStartOneOf()
	{
		//------------------------
		// 終了
		if ( m_Owner.IsAnimEnd() == true ) {
			m_AttackTime = 0;
			m_Owner.PlayAnim( appCharaAnim.NUT, 1.0f );
			m_Phase = Phase.WAIT;
		}
		return false;
	}

	//------------------------------
	// ループ系攻撃
	public virtual bool Update_PhaseStartLoop()
	{
		//------------------------
		// 開始
		if ( m_Owner.IsAnimEnd() == true ) {
			m_AttackTime = 0;
			m_Owner.PlayAnim( m_AttackParam.param.anmName + "_loop", 1.0f );
			m_Phase = Phase.LOOP;
		}
		return false;
	}

	//------------------------------
	// 待機
	public virtual bool Update_PhaseWait()
	{
		// An ally under a player operation that is in AI auto mode, or whose operation has
		// updated, leaves the wait at once instead of sitting out the interval.
		if ( m_Owner.isAlly == true ) {
			appTeamPlayer player = m_Owner.GetPlayer();
			if ( player != null && player.operation != null ) {
				appCharaPlayer pl = m_Owner as appCharaPlayer;
				if ( pl != null ) {
					if ( pl.GetAutoBattle() == appCharaPlayer.AutoMode.AI ||
						 pl.IsOperationUpdate() == true ) {
						//------------------------------
						// 待機移行
						m_Owner.RequestAction( Type.NUT );
						return true;
					}
				}
			}
		}

		// Otherwise the wait lasts m_AttackInterval. With 0.5, NUT is requested once about 0.5 s
		// has built up.
		m_AttackTime += sysTimerManager.DeltaTime;
		if ( m_AttackTime >= m_AttackInterval ) {
			//------------------------------
			// 待機移行
			m_Owner.RequestAction( Type.NUT );
			return true;
		}
		return false;
	}

	protected virtual appObject.DamageType GetDamageType()
	{
		return appObject.DamageType.NORMAL;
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

		// Refuses entry while airborne and from FALL, BLOW, DEAD or START.
		if ( m_Owner.isAirMode == true ) {
			return false;
		}

		if ( actionType == appCharaAction.Type.FALL ||
			 actionType == appCharaAction.Type.BLOW ||
			 actionType == appCharaAction.Type.DEAD ||
			 actionType == appCharaAction.Type.START ) {
			return false;
		}

		// On the ground, an attack that is not a jump attack needs floor contact.
		if ( m_Owner.isGroundMode == true ) {
			if ( m_EnableJumpAtk == false ) {
				if ( m_Owner.IsFloorHitResult() == false ) {
					return false;
				}
			}
		}

		//---------------------------------
		// 攻撃パラメータ取得
		m_AttackId = GetAttackId();
		// An empty id passes through as it is. An unknown id falls back to default_lv1, and the
		// change is refused if that is also missing.
		if ( !string.IsNullOrEmpty( m_AttackId ) &&
			 IsAttackParam( m_AttackId ) == false ) {
			m_AttackId = "default_lv1";
			if ( IsAttackParam( m_AttackId ) == false ) {
				return false;
			}
		}
		return true;
	}

	protected override bool PlayAttackAnm( appObject.AttackParam attackParam, bool combo )
	{
		bool played = false;
		// In a combo, the clip named by the work string plays if the owner has it. This path
		// leaves m_Mode and the combo state alone.
		if ( combo == true ) {
			//---------------------------
			// コンボ攻撃中
			string anm = GetWorkString();
			if ( !string.IsNullOrEmpty( anm ) && m_Owner.HasAnim( anm ) == true ) {
				played = true;
				if ( played == true ) {
					m_Owner.PlayAnim( anm, 1.0f );
				}
			}
		}

		// Fallback path: plays anmName plus _start and clears the combo. It fails with a log entry
		// if the clip is missing.
		if ( played == false ) {
			string anm = attackParam.param.anmName;
			anm += "_start";
			// OneOf disabled
			m_Mode = Mode.DIVIDE;

			if ( m_Owner.HasAnim( anm ) == false ) {
				appDebugMenu.LogError("攻撃モーションが存在しません > " + m_Owner.GetId() + ": anm=" + anm );
				return false;
			}

			m_Owner.ClearAttackCombo();
			m_Owner.PlayAnim( anm, 1.0f );
		}
		return true;
	}

	public override void OnAnimation( sysAnimationEvent.Action action )
	{}

	public virtual void OnNullAttackParam()
	{
		m_Owner.RequestAction( Type.NUT );
	}

	public override void OnBegin()
	{
		base.OnBegin();
		// Phase, wait time and speed are reset before the parameter is loaded, so every begin
		// starts from START.
		m_Phase = Phase.START;

		//----------------------------
		// 攻撃待機時間リセット
		m_Owner.ResetAttackWaitTime();

		m_AttackSpeed = 1.0f;

		//----------------------------
		// 攻撃パラメータの取得
		m_AttackParam = SetAttackInfo( GetDamageType(), m_AttackId );
		if ( m_AttackParam == null ) {
			// On a null parameter, OnNullAttackParam (NUT by default) runs, and the loop timing,
			// facing, gambit event and timer reset are all skipped.
			OnNullAttackParam();
			return;
		}
		if ( isDivide == true ) {
			// Example: a constant of 3 and si of 1.5 give 2 s in total. A 0.5 s start and a 0.3 s
			// end leave 1.2 s of loop. If si is 0 or less, the loop is 0.
			float si = m_Owner.GetAtkSpeed() * m_AttackParam.param.speed;
			float p = appCommonParam.GetConstFloat( appCommonParam.Category.GAME, appCommonParam.ATTACK_SPEED );

			AnimationState state;
			float start = 0;
			state = m_Owner.animation[ m_AttackParam.param.anmName + "_start" ];
			start = state != null ? state.clip.length : 0;
			float end = 0;
			state = m_Owner.animation[ m_AttackParam.param.anmName + "_end" ];
			end = state != null ? state.clip.length : 0;
			if ( si > 0 ) {
				m_AttackLoop = ( p / si ) - start - end;
			} else {
				m_AttackLoop = 0;
			}
			if ( m_AttackLoop < 0 ) {
				m_AttackLoop = 0;
			}
		}
		m_AttackInterval = m_AttackParam.param.interval;

		// Allies always face right when an attack starts.
		if ( m_Owner.isAlly == true ) {
			m_Owner.SetDispDircRight();
		}

		//----------------------------
		// ギャンビット
		{
			m_Owner.element.OnGambitEvent( appGambitCondition.Type.OBJECT_ATTACK );
		}

		//-----------------------------
		// 時間リセット
		m_AttackTime = 0;

		m_Owner.ResetOperationUpdate();
	}

	public override void OnEnd()
	{
		base.OnEnd();
	}

	public override void SendAction()
	{
		// The level defaults to 1 when the owner has no player operation. The direction flag is
		// true when the display direction's X is positive.
		int lv = 1;
		appTeamPlayer.Operation op = m_Owner.GetPlayerOperation();
		if ( op != null ) {
			lv = op.GetWeaponLv( m_Owner.GetWeaponType() );
		}
		int[] sendData = new int[] { lv };
		appBattleEvent.instance.ObjectActionPosDirc(
			appBattleEvent.ReceiverGroup.OTHERS,
			m_Owner.elementBase,
			(int)actionType,
			m_Owner.GetBaseObjectLayerPos(),
			 m_Owner.GetDispDirc().x > 0 ? true : false, sendData );
	}
}
