/// <summary>
/// Launcher attack action that steps the owner through an optional chain of animations (wait,
/// start, ready, fire, firewait, close) and skips any the owner lacks. Update alternates between
/// WAIT, where it counts up until the interval scaled by attack speed has passed, and ATTACK, where
/// each finished animation moves the chain on through UpdatePhase. When the chain runs out, the
/// action returns the owner to NUT, resets the attack count and records one fire on the element.
/// </summary>
public class appGimmickAction_SerialProjectile : appGimmickAction_Projectile
{
	protected enum Phase
	{
		Wait,
		Start,
		Ready,
		Fire,
		FireWait,
		Close,
		MAX,
	}
	
	/// <summary>
	/// Indexed by Phase; the final empty entry lines up with MAX, which HaveAnim and PlayAnim
	/// reject before indexing.
	/// </summary>
	private static readonly string[] ANIMTBL = { "wait", "start", "ready", "fire", "firewait", "close", string.Empty };
	private Phase m_Phase = Phase.Wait;

	public appGimmickAction_SerialProjectile(appGimmick owner)
		: base(owner)
	{

	}

	public override bool Initialize(sysActionController controller)
	{
		if(!base.Initialize(controller)) return false;
		return true;
	}

	public override void Release()
	{
		base.Release();
	}
	
	public override void Update()
	{
		m_AttackTime += sysTimerManager.DeltaTime;
		m_Owner.UpdateAttackCount();

		switch(m_AtkPhase)
		{
			case AttackPhase.ATTACK:
			{
				if(m_Owner.IsAnimEnd() && UpdatePhase())
				{
					m_AtkPhase = AttackPhase.WAIT;
					m_Owner.ResetAttackCountElapse();
					m_Owner.RequestAction(appCharaAction.Type.NUT);
					m_Owner.element.AddFireNum();
				}
			}
			break;
			
			case AttackPhase.WAIT:
			{
				// Example: an interval of 2 and a speed of 2 give 2 * 0.5 = 1 second of waiting
				// before the next attack starts.
				if (m_AttackTime >= m_AttackInterval * (1.0f / m_AttackSpeed))
				{
					SetStartAnimation();
					m_AtkPhase = AttackPhase.ATTACK;
				}
			}
			break;
		}
	}

	protected bool UpdatePhase()
	{
		int start = (int)m_Phase;
		// Finds the next phase after the current one that has an animation; leaving firewait also
		// waits until the owner's projectile is dead. Returns true only when no later phase
		// exists, which means the attack is finished.
		for(int i=start+1; i<(int)Phase.MAX; i++)
		{
			if(HaveAnim((Phase)i))
			{
				if(start == (int)Phase.FireWait) // projectileの寿命が尽きるまで待つ
				{
					if( m_Owner.projectile != null && !m_Owner.projectile.IsDead() )
					{
						return false;
					}
				}

				m_Phase = (Phase)i;
				if(m_Phase == Phase.Fire && m_Owner.attackHit != null)
				{
					// 【memo】Fireになったとき発射してるが、アニメを次のフレームで再生しているので
					//             ヒットチェックをする前に位置だけ更新しておく
					m_Owner.attackHit.Update();
				}
				PlayAnim(m_Phase);
				return false;
			}
		}

		return true;
	}

	protected override void SetStartAnimation()
	{
		if(HaveAnim(Phase.Wait))
		{
			m_Phase = Phase.Wait;
		}
		else if(HaveAnim(Phase.Start))
		{
			m_Phase = Phase.Start;
		}
		else if(HaveAnim(Phase.Ready))
		{
			m_Phase = Phase.Ready;
		}
		else if(HaveAnim(Phase.Fire))
		{
			m_Phase = Phase.Fire;
		}

		PlayAnim(m_Phase);
	}

	public override float CalcAttackInterval()
	{
		float time = m_AttackInterval;
		
		// Adds the lengths of the first three table entries (wait, start and ready), then the time
		// into the fire animation at which its attack event falls, using one frame's length in
		// seconds.
		for (int i=0; i<3; ++i)
		{
			if (m_Owner.HasAnim(ANIMTBL[i]))
			{
				UnityEngine.AnimationState state = m_Owner.animation.GetStateFromName(ANIMTBL[i]);
				if (state != null) 
				{
					time += state.length;
				}
			}
		}

		string anim = ANIMTBL[(int)Phase.Fire];
		UnityEngine.AnimationState fireState = m_Owner.animation.GetStateFromName(anim);
		if (fireState != null)
		{
			time += GetAttackEventFrame(1.0f / fireState.clip.frameRate, anim);
		}
		
		return time;
	}

	protected bool HaveAnim(Phase phase)
	{
		if(phase == Phase.MAX) return false;
		return m_Owner.HasAnim(ANIMTBL[(int)phase]);
	}
	
	protected void PlayAnim(Phase phase)
	{
		if(phase == Phase.MAX) return;
		m_Owner.PlayAnim(ANIMTBL[(int)phase], 1.0f);
	}

	public override void OnBegin()
	{
		base.OnBegin();
	}

	public override void OnEnd()
	{
		base.OnEnd();
	}
}
