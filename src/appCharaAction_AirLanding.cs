/*
 * Runs an air attack: the character flies toward an attack point, plays start, loop and end clips,
 * flies back to its stored air position, waits the attack interval and then returns to NUT.
 * OnBegin resolves the attack and target and picks the first phase, OnBeginAttack computes the
 * loop length and interval and activates the hit, and Update advances the Phase machine each frame
 * and sets the move vector. Switching to ground mode or a cancelling input ends it early.
 */
using UnityEngine;

public class appCharaAction_AirLanding : appCharaAction
{
	protected enum Phase
	{
		BEGIN,
		ATTACK,
		ATTACK_LOOP,
		ATTACK_END,
		BACK,
		WAIT,
	}

	/// <summary>
	/// Set by OnBegin and OnBeginAttack, advanced by Update.
	/// </summary>
	protected Phase m_Phase;

	protected appObject.AttackParam m_AttackParam;
	/// <summary>
	/// Shared timer for ATTACK_LOOP and WAIT, reset to 0 at each switch into those phases.
	/// </summary>
	protected float m_AttackTime;
	/// <summary>
	/// Seconds of loop clip, from OnBeginAttack; compared against summed DeltaTime.
	/// </summary>
	protected float m_AttackLoop;
	protected float m_AttackInterval;
	/// <summary>
	/// Air position flown back to in the BACK phase.
	/// </summary>
	protected Vector3 m_Pos = Vector3.zero;
	/// <summary>
	/// Approach point for the BEGIN phase, chosen in OnBegin.
	/// </summary>
	protected Vector3 m_TargetPos = Vector3.zero;
	protected string m_AttackId = appObject.ATTACKID;
	protected float m_AttackSpeed = 1.0f;

	public appCharaAction_AirLanding(appChara owner) : base("airland", appCharaAction.Type.AIR_LANDING, owner)
	{
		return;
	}

	public appCharaAction_AirLanding(string name, appCharaAction.Type actType, appChara owner) : base(name, actType, owner)
	{
		return;
	}

	public override bool Initialize(sysActionController controller)
	{
		if ( !base.Initialize ( controller ) ) { return false; }

		return true;
	}

	public override void Release()
	{
		base.Release();
	}

	public override void Update()
	{
		base.Update();

		// Being put back into ground mode ends the air attack at once.
		if (m_Owner.isGroundMode)
		{
			m_Owner.RequestAction(appCharaAction.Type.NUT);
			return;
		}

		if (IsCancelCheck()) { return; }

		Vector3 velocity = Vector3.zero;

		switch (m_Phase)
		{
			case Phase.BEGIN:
				bool targetEffective = false;
				Vector3 myPos = m_Owner.GetPos();
				Vector3 v = m_TargetPos - myPos;
				Vector3 nextPos = Vector3.zero;
				// Each frame covers 5% of the x gap and 8% of the y gap, so the approach slows
				// down; a gap of (2, 1) moves (0.1, 0.08).
				nextPos.x = myPos.x + v.x * 0.05f;
				nextPos.y = myPos.y + v.y * 0.08f;

				// Arriving within 0.1 starts the attack; if it cannot start, the character goes
				// straight to BACK.
				if (v.magnitude < 0.1f)
				{
					targetEffective = OnBeginAttack("attack");
					if (!targetEffective)
					{
						m_Owner.PlayAnim(appCharaAnim.JUMP_AIR, 1);
						m_Phase = Phase.BACK;
					}
				}

				velocity = (nextPos - myPos);

				// Once the action timer passes 2.0 the attack starts wherever the character is, so
				// an unreachable target cannot hold the action in BEGIN.
				if (GetTimer() > 2.0f)
				{
					targetEffective = OnBeginAttack("attack");
					if (!targetEffective)
					{
						m_Owner.PlayAnim(appCharaAnim.JUMP_AIR, 1);
						m_Phase = Phase.BACK;
					}
				}
				break;

			case Phase.ATTACK:
				if (m_Owner.IsAnimEnd())
				{
					m_AttackTime = 0;
					// Loop and end clips are named by adding _loop and _end to the attack's
					// animation name.
					m_Owner.PlayAnim(m_AttackParam.param.anmName + "_loop", 1);
					m_Phase = Phase.ATTACK_LOOP;
				}
				break;

			case Phase.ATTACK_LOOP:
				m_AttackTime += sysTimerManager.DeltaTime;
				// A loop length of 0 moves to the end clip on the first frame of the loop.
				if (m_AttackTime >= m_AttackLoop)
				{
					m_Owner.PlayAnim(m_AttackParam.param.anmName + "_end", 1);
					m_Phase = Phase.ATTACK_END;
				}
				break;

			case Phase.ATTACK_END:
				if (m_Owner.IsAnimEnd())
				{
					m_AttackTime = 0;
					m_Owner.SetAttackActivate("airattack");
					m_Owner.PlayAnim(appCharaAnim.JUMP_AIR, 1);
					m_Phase = Phase.BACK;
				}
				break;

			case Phase.BACK:
				Vector3 p = m_Owner.GetPos();
				v = m_Pos - p;
				// Flies back at 5% of the remaining distance per frame; WAIT starts once it is
				// within 0.1 of the stored air position.
				Vector3 n = p + v * 0.05f;
				if (v.magnitude < 0.1f)
				{
					m_AttackTime = 0;
					m_Phase = Phase.WAIT;
				}
				velocity = n - p;
				break;

			case Phase.WAIT:
				m_AttackTime += sysTimerManager.DeltaTime;
				if (m_AttackTime >= m_AttackInterval)
				{
					m_Owner.RequestAction(appCharaAction.Type.NUT);
					return;
				}
				break;
		}

		// WAIT leaves the move vector unchanged; every other phase zeroes z so motion stays in the
		// x-y plane.
		if (m_Phase != Phase.WAIT)
		{
			velocity.z = 0;
			m_Owner.SetMoveVct(velocity);
		}
	}

	public override bool IsActionChangeTo(appCharaAction.Type actionType)
	{
		if (!base.IsActionChangeTo(actionType)) { return false; }

		return true;
	}

	/// <summary>
	/// Entry needs air mode with both flying and air wait set, and is refused from DEAD and START.
	/// </summary>
	public override bool IsActionChangeFrom(appCharaAction.Type actionType)
	{
		if (!base.IsActionChangeFrom(actionType)) { return false; }

		// 空中攻撃の着地モードでない
		if (m_Owner.isGroundMode)
		{
			return false;
		}

		// 空中攻撃の着地モーションは上下移動をしない
		if (!m_Owner.isAirFlying || !m_Owner.isAirWait)
		{
			return false;
		}

		if (actionType == appCharaAction.Type.DEAD)
		{
			return false;
		}

		if (actionType == Type.START) { return false; }

		return true;
	}

	/// <summary>
	/// Enemies never cancel. Held input is tried in this order: guard, back step, jump, then, for
	/// allies only, a move or dash input, which requests RUN when the character is long range or
	/// has no attack target. The first request that succeeds ends the check with true.
	/// </summary>
	protected virtual bool IsCancelCheck()
	{
		appObject.OperationType HoldType = m_Owner.element.GetOperationType();

		if(m_Owner.isEnemy) { return false; }

		if (HoldType == appObject.OperationType.GUARD)
		{
			if (m_Owner.RequestAction(Type.GUARD))
			{
				return true;
			}
		}
		else if (appObjectUtil.IsBackStep(HoldType))
		{
			if (m_Owner.RequestAction(Type.BACKSTEP))
			{
				return true;
			}
		}
		else if (HoldType == appObject.OperationType.JUMP)
		{
			// ジャンプコマンドの入力でジャンプに移行する
			if (m_Owner.RequestAction(Type.JUMP))
			{
				return true;
			}
		}

		if (m_Owner.isAlly)
		{
			if (HoldType == 0 || HoldType == appObject.OperationType.MOVE_RIGHT)
			{
				if (m_Owner.GetRangeType() == appCommonParam.RangeType.LONG)
				{
					if (m_Owner.RequestAction(Type.RUN))
					{
						return true;
					}
				}
				else if (!m_Owner.IsAttackTarget())
				{
					if (m_Owner.RequestAction(Type.RUN))
					{
						return true;
					}
				}
			}
			else if (HoldType == appObject.OperationType.DASH_LEFT || HoldType == appObject.OperationType.DASH_RIGHT)
			{
				if (m_Owner.GetRangeType() == appCommonParam.RangeType.LONG)
				{
					if (m_Owner.RequestAction(Type.RUN))
					{
						return true;
					}
				}
				else if (!m_Owner.IsAttackTarget())
				{
					if (m_Owner.RequestAction(Type.RUN))
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Air attacks always start from the _start clip and ignore combo; a missing clip logs an error
	/// and the attack fails.
	/// </summary>
	protected override bool PlayAttackAnm(appObject.AttackParam attackParam, bool combo)
	{
		string anmName2 = attackParam.param.anmName;
		anmName2 += "_start";
		if (!m_Owner.HasAnim(anmName2))
		{
			appDebugMenu.LogError("攻撃モーションが存在しません > " + m_Owner.GetId() + ": anm=" + anmName2);
			return false;
		}
		m_Owner.ClearAttackCombo();

		m_Owner.PlayAnim(anmName2, attackParam.param.speed);

		return true;
	}

	public override void OnBegin()
	{
		base.OnBegin();

		// Attack info is set without motion change, because OnBeginAttack plays the _start clip
		// when the attack actually begins.
		m_AttackId = GetAttackId();

		m_AttackParam = SetAttackInfo(appObject.DamageType.NORMAL, m_AttackId, false);
		if (m_AttackParam == null)
		{
			m_Owner.RequestAction(appCharaAction.Type.NUT);
			return;
		}

		// Long-range characters with a valid projectile attack at once from where they are,
		// without approaching.
		if (m_Owner.GetRangeType() == appCommonParam.RangeType.LONG && m_AttackParam.param.damageProjectile.isValid)
		{
			m_Phase = Phase.ATTACK;

			if (!OnBeginAttack("airattack"))
			{
				m_Owner.RequestAction(appCharaAction.Type.NUT);
				return;
			}
			m_Pos = m_Owner.GetAirPos();
		}
		else
		{
			m_Phase = Phase.BEGIN;

			Vector3 ownerPos = m_Owner.GetPos();
			m_Pos = m_Owner.GetAirPos();

			appObject aiTarget = null;
			if (m_Owner.attackHit != null)
			{
				// The target comes from the AI hit query in the facing direction and is used only
				// if it is alive.
				sysHitController.Result result = m_Owner.attackHit.GetResultAi(ownerPos, m_Owner.IsDispDircRight());
				if (result != null)
				{
					if (appObjectUtil.IsAlive(result))
					{
						aiTarget = appObjectUtil.GetObject(result);
					}
				}
			}
			if(aiTarget != null)
			{
				Vector3 attackSize = m_Owner.attackHit.GetSize("attack");
				attackSize.y = 0;
				attackSize.z = 0;
				// Stand-off is a random 50% to 65% of the attack hit width plus the target's body
				// radius, on the side the owner comes from, lifted by half the owner's height;
				// width 2, rate 0.6 and radius 0.5 give 1.7 from the target.
				float checkRate = 0.6f + m_Owner.Random.Range(-0.1f, 0.05f);

				Vector3 targetPos = aiTarget.GetPos();

				if (ownerPos.x < targetPos.x)
				{
					m_TargetPos = targetPos - new Vector3(attackSize.x * checkRate + aiTarget.GetBodyRadius(), 0, 0);
				}
				else
				{
					m_TargetPos = targetPos + new Vector3(attackSize.x * checkRate + aiTarget.GetBodyRadius(), 0, 0);
				}
				m_TargetPos.y += m_Owner.GetBodyHeight() * 0.5f;
			}
			else
			{
				// Without a live target the hit range point is used; if attackHit is null,
				// m_TargetPos keeps its earlier value. Either way it goes through
				// CheckHitFloorDown and is then raised by 0.5.
				if (m_Owner.attackHit != null)
				{
					m_TargetPos = m_Owner.attackHit.GetRange(ownerPos, m_Owner.IsDispDircRight());
				}
				m_Owner.CheckHitFloorDown(ref m_TargetPos, m_TargetPos, -1.0f, m_Owner.GetBodyRadius());
				m_TargetPos.y += 0.5f;
			}
		}
	}

	/// <summary>
	/// Phase is set to ATTACK before the clip check, so callers must handle a false result
	/// themselves. Start, loop and end together last the constant attack time divided by attack
	/// speed: constant 3, speed 1.5, start 0.4 and end 0.3 give a loop of 2 - 0.7 = 1.3, and a
	/// negative result is clamped to 0.
	/// </summary>
	private bool OnBeginAttack(string hitName)
	{
		m_Phase = Phase.ATTACK;

		m_AttackSpeed = 1.0f;

		if (!PlayAttackAnm(m_AttackParam, false))
		{
			return false;
		}

		float attackSpeed = m_Owner.GetAtkSpeed();
		float constSpeed = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, appCommonParam.ATTACK_SPEED);
		AnimationState state;
		state = m_Owner.animation.GetStateFromName(m_AttackParam.param.anmName + "_start");
		float animTimeS = (state != null) ? state.clip.length : 0;
		state = m_Owner.animation.GetStateFromName(m_AttackParam.param.anmName + "_end");
		float animTimeE = (state != null) ? state.clip.length : 0;
		if (attackSpeed > 0)
		{
			m_AttackLoop = constSpeed / attackSpeed - animTimeS - animTimeE;
		}
		else
		{
			m_AttackLoop = 0;
		}
		if (m_AttackLoop < 0) { m_AttackLoop = 0; }
		m_AttackInterval = m_AttackParam.param.interval;	// 攻撃後のインターバルはアニメ再生速度関係なく

		if (m_Owner.isAlly)
		{
			// Allies always turn to face right when the attack begins.
			m_Owner.SetDispDircRight();
		}

		m_Owner.SetAttackActivate(hitName);

		m_Owner.element.OnGambitEvent(appGambitCondition.Type.OBJECT_ATTACK);

		m_AttackTime = 0;
		return true;
	}

	public override void OnEnd()
	{
		base.OnEnd();
		// Runs on every exit, cancels included, so the airattack hit is always set when the action
		// leaves.
		m_Owner.SetAttackActivate("airattack");
	}
};
