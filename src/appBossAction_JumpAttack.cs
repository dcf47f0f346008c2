/*
 * Runs a boss jump attack as a phase machine that Update advances once per frame. OnBegin sets the
 * jump speeds, and the loop timings when present, from the action's work parameters. It then plays
 * "_start" or JUMP_READY, or launches at once. Control then passes through START, an optional
 * START_LOOP and READY, then UP until upward speed runs out, FALL until the floor is hit, and
 * ATTACK02 and END, each waiting on its animation. Every suffixed animation is probed with HasAnim
 * and skipped when absent, so a boss with only the base animation still completes the sequence.
 */
using UnityEngine;

public class appBossAction_JumpAttack : appBossAction {
	private enum Phase {
		START,
		START_LOOP,
		READY,
		UP,
		ATTACK01,		// 落下中
		FALL,			// 落下
		ATTACK02,		// 着地
		END,			// 終了
	}

	/// <summary>
	/// Every branch of OnBegin overwrites this, either directly or through StartJump.
	/// </summary>
	private Phase m_Phase = Phase.READY;
	private float m_FowardSpeed;
	/// <summary>
	/// Not reset in OnBegin, so without jump parameters the previous value is reused.
	/// </summary>
	private float m_UpperSpeed;

	protected float m_StartLoopTime;
	protected float m_ReadyLoopTime;
	protected float m_FireLoopTime;
	private float m_PhaseElapse;
	/// <summary>
	/// Only the START_LOOP phase reads these two values; ChangePhase zeroes the elapsed time.
	/// </summary>
	private float m_PhaseMaxTime;

	public appBossAction_JumpAttack(appChara owner) : base("jumpAtk", Type.JUMP_ATTACK01, owner) { }

	public override bool Initialize(sysActionController controller) {
		if (!base.Initialize(controller)) {
			return false;
		}
		return true;
	}

	public override void Release() {
		base.Release();
	}

	public override void Update() {
		base.Update();

		switch(m_Phase)
		{
			case Phase.START:
			if (m_Owner.IsAnimEnd())
			{
				string animLoop = m_AnmName + "_start_loop";

				// Without a "_start_loop" animation, the base animation plays and the launch
				// happens immediately, skipping READY.
				if(m_Owner.HasAnim(m_AnmName + "_start_loop"))
				{
					m_Owner.PlayAnim(animLoop);
					ChangePhase(Phase.START_LOOP);
				}else
				{
					m_Owner.PlayAnim(m_AnmName);
					m_Owner.SetUpperSpeed(m_UpperSpeed);
					ChangePhase(Phase.UP);
				}
			}
			break;

			case Phase.START_LOOP:
			{
				m_PhaseElapse += sysTimerManager.DeltaTime;

				// For example, with m_StartLoopTime 1.5 the loop holds for about 90 frames at 60
				// fps.
				if(m_PhaseElapse>=m_PhaseMaxTime)
				{
					string anim = m_AnmName + "_jump";

					if(m_Owner.HasAnim(anim))
					{
						m_Owner.PlayAnim(anim);
						// This assigns the phase directly, so the READY phase launches only after
						// "_jump" finishes.
						m_Phase = Phase.READY;
					}
					else
					{
						StartJump();
					}
				}
				break;
			}

			case Phase.READY:
			if (m_Owner.IsAnimEnd())
			{
				StartJump();
			}
			break;

			case Phase.UP:
			SetFowardSpeed();

			// The apex is reached once upward speed is no longer positive. JUMP_DOWN is skipped if
			// the base attack animation is already playing.
			if(m_Owner.GetUpperSpeed()<=0f)
			{
				if(m_Owner.animation.GetAnim()!=m_AnmName)
				{
					m_Owner.PlayAnim(appCharaAnim.JUMP_DOWN);
				}

				m_Phase = Phase.FALL;
			}
			break;

			case Phase.ATTACK01:
				m_Phase = Phase.FALL;
			break;

			case Phase.FALL:
			SetFowardSpeed();

			if(m_Owner.IsFloorHitResult())
			{
				m_Phase = Phase.ATTACK02;

				string animFire = m_AnmName + "_fire";
				
				// "_fire" is preferred. Otherwise the base animation is started only if it isn't
				// already current, so it isn't restarted.
				if(m_Owner.HasAnim(animFire))
				{
					m_Owner.PlayAnim(animFire);
				}else
				if(m_Owner.animation.GetAnim()!=m_AnmName)
				{
					m_Owner.PlayAnim(m_AnmName);
				}
			}
			break;

			case Phase.ATTACK02:
			if (m_Owner.IsAnimEnd())
			{
				m_Phase = Phase.END;

				string anim = m_AnmName + "_end";

				// If no "_end" animation exists, END checks IsAnimEnd on whatever animation is
				// still current.
				if(m_Owner.HasAnim(anim))
				{
					m_Owner.PlayAnim(anim);
				}
			}
			break;

			case Phase.END:
			if (m_Owner.IsAnimEnd())
			{
				boss.RequestActionNeutral();
			}
			break;
		
		}
	}

	/// <summary>
	/// Called from START_LOOP, READY and OnBegin; sets the upward speed that UP counts down from.
	/// </summary>
	private void StartJump()
	{
		string animLoop = m_AnmName + "_jump_loop";
		
		if(m_Owner.HasAnim(animLoop))
		{
			m_Owner.PlayAnim(animLoop);
		}

		m_Owner.SetUpperSpeed(m_UpperSpeed);

		m_Phase = Phase.UP;
	}

	private void SetFowardSpeed()
	{
		// Allies travel right and others left, and the forward speed is re-applied on every UP and
		// FALL frame.
		if(m_Owner.isAlly)
		{		
			m_Owner.SetMoveDircRight();
		}
		else
		{
			m_Owner.SetMoveDircLeft();
		}

		m_Owner.SetFowardSpeed(m_FowardSpeed);
	}

	public override bool IsActionChangeTo(Type actionType)
	{
		if(!base.IsActionChangeTo(actionType)){
			return false;
		}

		return true;
	}

	public override bool IsActionChangeFrom(Type actionType)
	{
		if (!base.IsActionChangeFrom(actionType)) {
			return false;
		}

		return true;
	}

	private void ChangePhase(Phase phase)
	{
		m_Phase = phase;
		m_PhaseElapse = 0f;
		
		// Only START_LOOP sets a limit; other phases keep the last m_PhaseMaxTime.
		switch(phase)
		{
			case Phase.START_LOOP:
				m_PhaseMaxTime = m_StartLoopTime;
				break;
		}
	}

	public override void OnBegin() {
		base.OnBegin();

		// This is the fallback horizontal speed when no jump parameters are given.
		m_FowardSpeed = 3f;

		appBossActionWorkInfo work = GetWork() as appBossActionWorkInfo;

		if (work != null) {
			appBossActionWorkInfoParam.JumpAttackParam jumpAtkParam = work.actParam as appBossActionWorkInfoParam.JumpAttackParam;

			if (jumpAtkParam != null) {
				if(jumpAtkParam.loopParam!=null)
				{
					m_StartLoopTime = jumpAtkParam.loopParam.startLoopTime;
					m_ReadyLoopTime = jumpAtkParam.loopParam.readyLoopTime;
					m_FireLoopTime  = jumpAtkParam.loopParam.fireLoopTime;

					// The countdown is the current animation length plus both loop times. For
					// example, 1.0 + 0.5 + 0.8 = 2.3. The length is read before "_start" is played
					// below.
					boss.OverwriteCountdown(m_Owner.animation.GetState().length + m_StartLoopTime + m_ReadyLoopTime,float.MaxValue,new Color(1f,0f,0f));
				}


				if(jumpAtkParam.jumpParam!=null)
				{
					// Gravity is passed as a magnitude. x becomes forward speed and y becomes
					// launch speed.
					Vector2 jumpParam = jumpAtkParam.jumpParam.GetJumpInitVel(Mathf.Abs(appObject.GRAVITY));

					m_FowardSpeed = jumpParam.x;
					m_UpperSpeed = jumpParam.y;
				}
			}
		}


		string animStart = m_AnmName + "_start";

		if(m_Owner.HasAnim(animStart))
		{
			m_Owner.PlayAnim(animStart);

			m_Phase = Phase.START;
		}else
		if(m_Owner.HasAnim(appCharaAnim.JUMP_READY))
		{
			m_Owner.PlayAnim(appCharaAnim.JUMP_READY);

			m_Phase = Phase.START;
		}
		else
		{
			StartJump();
		}
	}

	public override void OnEnd() {
		base.OnEnd();
	}

	public override void SendAction() {
		// Broadcasts the action type, layer position and whether the boss faces right (display x >
		// 0) to other receivers.
		appBattleEvent.instance.ObjectActionPosDirc(appBattleEvent.ReceiverGroup.OTHERS, m_Owner.elementBase, (int)actionType, m_Owner.GetBaseObjectLayerPos(), m_Owner.GetDispDirc().x > 0.0f ? true : false);
	}
}
