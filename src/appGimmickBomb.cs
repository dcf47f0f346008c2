/// <summary>
/// Timed bomb launcher that pulses in scale and blinks red while it counts down, then fires one
/// projectile and removes itself. If its life reaches zero during the countdown, it revives and
/// fires toward the boss. If the timer runs out first, it fires toward the local player's leader
/// instead. Update drives the STEP sequence, and TO_PLAYER_END waits for isProjectileEnd, which
/// this class only ever sets to false, so the player path ends only when another object sets it.
/// </summary>
public class appGimmickBomb : appGimmickLauncher
{
	private static readonly string INIT_ANIM = "wait";
	private const float SCALE_TIME = 5.0f;
	private const float SCALE_SPEED = 3.0f;
	private const float SCALE_RATE = 0.25f;
	private const float BLINK_TIME = 0.08f;
	private enum STEP
	{
		COUNTDOWN,     // カウントダウン
		TO_BOSS_ACTION,    // ボスに向かうフェーズ（アクション開始）
		TO_BOSS_END,       // ボスに向かうフェーズ（終了待ち）
		TO_PLAYER_ACTION,  // プレイヤーに向かうフェーズ（アクション開始）
		TO_PLAYER_END,     // プレイヤーに向かうフェーズ（終了待ち）
		END,           // 終了
	}

	private bool timerDead = false;
	private STEP step = STEP.COUNTDOWN;
	/// <summary>
	/// Defaults to 3 seconds and is replaced by the wait animation's length when an attack-count
	/// display is set up.
	/// </summary>
	private float timer = 3.0f;


	private float blinkTimer = 0;
	private bool colorChanged = false;
	public bool isProjectileEnd
	{
		get;
		set;
	}

	public bool isTimerDead
	{
		get { return timerDead; }
	}

	protected override void SetupAction()
	{
		base.SetupAction();
		PlayAnim(INIT_ANIM, 1.0f);
		SetScl(UnityEngine.Vector3.one);
		this.colorChanged = false;
		this.SetShaderColor("_damage_color", UnityEngine.Color.black);
		blinkTimer = 0.0f;
		step = STEP.COUNTDOWN;

		m_ElementBase.SetOption(appObjectElement.OPTION_DAMAGEDISP_ENABLE);
	}

	public override void SetupAttackParam()
	{
		base.SetupAttackParam();

		appAttackCountParam.Info info = SetupAttackCount(INIT_ANIM);
		if(info != null) {
			timer = animation.GetAnimLength(INIT_ANIM);
			OverwriteCountdown(timer, info.posOffset.x * 0.01f, new UnityEngine.Color(0,1,0));
		}
		
	}

	private void HideUI()
	{
		this.ReleaseUiAttackCount();
		this.ReleaseUiLifeGauge();
		this.m_CountdownElapse = 100;
	}

	protected override void Update()
	{
		if(!isInitialized || isPaused) return;

		base.Update();
		switch(step)
		{
			case STEP.COUNTDOWN:
				// If the bomb is defeated during the countdown, it revives, stops taking damage
				// and starts the action bound for the boss.
				if (this.GetLife() <= 0.0f )
				{
					this.OnRevive();
					RequestAction(appGimmickAction.Type.ACTION);
					step = STEP.TO_BOSS_ACTION;
					HideUI();

					this.SetDamageHitEnable(false);
					break;
				}

				float deltaTime = sysTimerManager.DeltaTime;
				timer -= deltaTime;
				// Pulsing begins once 5 seconds or less remain. Example: a timer of 2 gives
				// tmpSclTime 3 and sin(9) of about 0.41, so the scale is 1 + 0.41 * 0.25, about
				// 1.10 on X and Y.
				float tmpSclTime = SCALE_TIME - timer;
				if(tmpSclTime >= 0.0f) {

					float addScl = 1f + UnityEngine.Mathf.Abs(UnityEngine.Mathf.Sin(tmpSclTime * SCALE_SPEED)) * SCALE_RATE;
					SetScl(new UnityEngine.Vector3(addScl, addScl, 1));

					this.blinkTimer -= deltaTime;
					// Every 0.08 seconds the damage colour toggles between red and black.
					if(this.blinkTimer <= 0.0f) {
						this.blinkTimer = BLINK_TIME;
						if(!this.colorChanged) {
							this.colorChanged = true;
							this.SetShaderColor("_damage_color", UnityEngine.Color.red);
						}
						else {
							this.colorChanged = false;
							this.SetShaderColor("_damage_color", UnityEngine.Color.black);
						}
					}
				}


				if(m_IsDispCountdown)
				{	
					// When the boss is gone or cheering has started, the remaining time is capped
					// at 1 second and the bomb stops showing its countdown and stops taking
					// damage.
					if (appCharaBoss.isOutOfGame() || appCharaBoss.isEscapeOrDead() || appUICheerController.IsStarted())
					{
						if (timer > 1.0f)
						{
							timer = 1.0f;
						}
						this.HideUI();
						m_IsDispCountdown = false;
						this.SetDamageHitEnable(false);

					}
				}

				// Running out of time marks the bomb as timer-dead, which makes CreateProjectile
				// aim at the player's leader.
				if(timer <= 0 ) {
					this.SetForceDead(true);
					timerDead = true;
					isProjectileEnd = false;
					step = STEP.TO_PLAYER_ACTION;
				}

				else if( m_IsDispCountdown )
				{
					UpdateAttackCount();
				}

				break;

			case STEP.TO_PLAYER_ACTION:
				RequestAction(appGimmickAction.Type.ACTION);
				step = STEP.TO_PLAYER_END;
				break;

			case STEP.TO_PLAYER_END:
				if(isProjectileEnd) {
					// 【NOTE】当たり判定のタイミングが困るので終了したら消す
					base.OnDead();
					HideUI();
					m_Element.Destroy();
					step = STEP.END;
				}
				break;

			case STEP.TO_BOSS_ACTION:
				HideUI();
				// Waits until a projectile exists, then hides the bomb and freezes its animation.
				if(m_Projectile) {
					if(m_Animation != null) m_Animation.pause = true;
					SetDisp(false);
					step = STEP.TO_BOSS_END;
				}
				break;

			case STEP.TO_BOSS_END:
				HideUI();
				// Once the projectile is gone, the bomb runs the base death handling and destroys
				// its element.
				if(m_Projectile == null) {
					base.OnDead();
					m_Element.Destroy();
					step = STEP.END;
				}
				break;
		}
	}

	protected override appProjectile CreateProjectile(appSpecialParam.Attack special, appObject.AttackParam atkParam, UnityEngine.GameObject attach, UnityEngine.Vector3 pos, UnityEngine.Vector3 target, sysHitController.Result hitResult)
	{
		appProjectile projectile = null;
		// With a dead sender, the projectile is credited to that sender and uses the attack's
		// projectile id; otherwise the bomb owns it and uses the next id, id + 1.
		if( m_DeadSender != null )
		{
			projectile = appProjectileManager.instance.CreateProjectile(
				GetObjectLayer(),
				m_DeadSender,
				pos,
				target,
				atkParam.param.damageProjectile.id
			);

			if( projectile != null )
			{
				projectile.SetDamageMarginPow(m_ElementBase.GetAtk(), m_ElementBase.GetAtkGimmick());
			}

		}else{
			long attackId = atkParam.param.damageProjectile.id+1; 


			//プレイヤーの場合はつねに先頭のプレイヤーへ向き直る
			if(isTimerDead)
			{
				appTeamPlayer p = appTeamManager.localPlayer;
				if(p != null)
				{
					appTeamPlayer.Member m = p.GetLeaderMember();
					if(m != null)
					{
						target = m.GetPos();
					}
				}
			}

			projectile = appProjectileManager.instance.CreateProjectile(
				GetObjectLayer(),
				this,
				pos,
				target,
				attackId
			);
		}
		return projectile;
	}

}
