/*
 * Drives a launcher gimmick's ACTION state as a WAIT/ATTACK cycle. OnBegin picks the attack id:
 * the element's own id first, then the launcher's, then the id the owner's special param maps it
 * to. It loads that attack param and registers attack info. If no param is found, it requests NUT
 * instead. Update adds delta time. In WAIT, once the time reaches the interval divided by attack
 * speed, it starts the attack animation and switches to ATTACK. In ATTACK, once there is no
 * animation or the animation has ended, it returns to WAIT, requests NUT and counts a fire.
 * IsActionChangeFrom repeats the id lookup and refuses when no attack param exists.
 */
using UnityEngine;

/// <summary>
/// 発射台共通のアクションクラス.
/// </summary>
public class appGimmickAction_Projectile : appGimmickAction
{
	// 攻撃フェーズ.
	protected enum AttackPhase
	{
		WAIT,
		ATTACK,
	}

	protected appGimmickParam.Data.Launcher m_Launcher;
	protected appSpecialParam.Attack m_SpecialParam;
	protected appObject.AttackParam m_AttackParam;

	protected float m_AttackTime;
	protected float m_AttackInterval;
	/// <summary>
	/// This divides the WAIT threshold and multiplies the attack animation speed. OnBegin resets it
	/// to 1.
	/// </summary>
	protected float m_AttackSpeed = 1.0f;

	protected AttackPhase m_AtkPhase;

	/// <summary>
	/// While true, the ATTACK phase ends on its first update and OnAttack is called directly.
	/// SetStartAnimation sets it for each attack.
	/// </summary>
	protected bool m_DontHaveAnm = true;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appGimmickAction_Projectile(appGimmick owner) :
		base("action", Type.ACTION, owner)
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override bool Initialize(sysActionController controller)
	{
		if (!base.Initialize(controller)) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public override void Release()
	{
		base.Release();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override void Update()
	{
		base.Update();

		// Time accumulates in both phases and is reset only in OnBegin.
		m_AttackTime += sysTimerManager.DeltaTime;

		m_Owner.UpdateAttackCount();

		switch (m_AtkPhase) {
		case AttackPhase.ATTACK:
			{
				// When no attack animation is playing, the attack completes immediately, without
				// waiting for IsAnimEnd.
				bool isAttack = m_DontHaveAnm || m_Owner.IsAnimEnd();

				if (isAttack) {
					m_AtkPhase = AttackPhase.WAIT;
					m_Owner.ResetAttackCountElapse();

					// 待機に移行.
					m_Owner.RequestAction(appCharaAction.Type.NUT);

					// 弾を発射するようになったので.
					m_Owner.element.AddFireNum();

					// OnAttack is called here only when no attack animation was played.
					if (m_DontHaveAnm) {
						m_Owner.OnAttack();
					}
				}
			}
			break;
		case AttackPhase.WAIT:
			// Example: an interval of 3 with attack speed 1.5 waits until the time is at least 2.
			// A speed of 0 makes the threshold infinite, so the phase stays in WAIT.
			if (m_AttackTime >= m_AttackInterval * (1.0f / m_AttackSpeed)) {
				SetStartAnimation();
				m_AtkPhase = AttackPhase.ATTACK;
			}
			break;
		}
	}

	/// <summary>
	/// 攻撃アニメを流す.
	/// </summary>
	protected virtual void SetStartAnimation() {
		// The flag is cleared first and set back to true only when the owner lacks the named
		// animation, so each attack decides afresh.
		m_DontHaveAnm = false;
		if (m_Owner.HasAnim(m_AttackParam.param.anmName)) {
			m_Owner.PlayAnim(m_AttackParam.param.anmName, m_AttackParam.param.speed * m_AttackSpeed);
		} else {
			m_DontHaveAnm = true;
		}
	}

	/// <summary>
	/// アニメーションイベントを取得.
	/// </summary>
	protected float GetAttackEventFrame(float fps, string anmName)
	{
		// Returns 0 when there is no event behaviour, no event data, no param for anmName, or no
		// ATTACK action.
		float result = 0;
		sysAnimationEventBehaviour beha = m_Owner.GetComponentInChildren<sysAnimationEventBehaviour>();
		if (beha != null && beha.animationEvent != null) {
			sysAnimationEvent.Param animParam = beha.animationEvent.GetParam(anmName);
			if (animParam != null) {
				// Within one list the last ATTACK action wins. actions_begin and then actions_end
				// are searched only while the result is still 0, so a match whose time is 0 also
				// falls through to the next list.
				foreach (sysAnimationEvent.Action action in animParam.actions) {
					if (action.type == sysAnimationEvent.ActionType.ATTACK) {
						result = action.GetTime(fps);
					}
				}
				if (result == 0) {
					foreach (sysAnimationEvent.Action action in animParam.actions_begin) {
						if (action.type == sysAnimationEvent.ActionType.ATTACK) {
							result = action.GetTime(fps);
						}
					}
				}
				if (result == 0) {
					foreach (sysAnimationEvent.Action action in animParam.actions_end) {
						if (action.type == sysAnimationEvent.ActionType.ATTACK) {
							result = action.GetTime(fps);
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// 指定したアクションに遷移可能かどうかのチェック.
	/// </summary>
	/// <returns>指定のが遷移可能であれば true</returns>
	public override bool IsActionChangeTo(Type actionType)
	{
		return base.IsActionChangeTo(actionType);
	}
	public override bool IsActionChangeFrom(Type actionType)
	{
		// The checks after the base one use the same id lookup as OnBegin, so an action that
		// cannot load its attack param is never entered.
		if (base.IsActionChangeFrom(actionType) == false) {
			return false;
		}

		appGimmickParam.Data.Launcher param = m_Owner.element.launcher;		// BulletID取るだけの為だけに呼ぶのが気になる.
		if (param == null) {
			appDebugMenu.LogWarning("発射台パラメータが存在しません > " + m_Owner.GetId());
			return false;
		}

		string atkId = m_Owner.element.GetAttackId();
		if (string.IsNullOrEmpty(atkId)) {
			atkId = param.GetAtkId();
		}

		appSpecialParam specialParam = m_Owner.GetSpecialParam();
		if (specialParam != null) {
			appSpecialParam.Attack attack = specialParam.GetAttack(atkId);
			if (attack != null) {
				atkId = attack.attackId;
			}
		}

		// 攻撃情報が取得できないと生成しないようにする.
		if (m_Owner.GetAttackParam(atkId) == null) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// 攻撃間隔の計算.
	/// </summary>
	public virtual float CalcAttackInterval()
	{
		float result = m_AttackInterval;

		// アニメーションの情報も加算.
		if (m_Owner.animation != null) {
			string anmName = "fire";
			AnimationState state = m_Owner.animation.GetStateFromName(anmName);
			if (state != null) {
				// The reciprocal of the "fire" clip's frame rate is passed as the fps argument;
				// for a 30 fps clip that is 1/30.
				result += GetAttackEventFrame(1.0f / state.clip.frameRate, anmName);
			}
		}

		return result;
	}

	/// <summary>
	/// 動作開始.
	/// </summary>
	public override void OnBegin()
	{
		base.OnBegin();
		

		appSpecialParam specialParam = m_Owner.GetSpecialParam();

		// Speed and special param are cleared on every begin, so nothing from a previous attack
		// carries over.
		m_AttackSpeed = 1.0f;

		m_SpecialParam = null;

		m_Launcher = m_Owner.element.launcher;
		string atkId = m_Owner.element.GetAttackId();
		if (string.IsNullOrEmpty(atkId)) {
			atkId = m_Launcher.GetAtkId();
		}

		if (specialParam != null) {
			m_SpecialParam = specialParam.GetAttack(atkId);
			if (m_SpecialParam != null) {
				atkId = m_SpecialParam.attackId;
			}
		}

		// With no attack param, the action requests NUT and returns before the phase, timer or
		// effects are set.
		m_AttackParam = m_Owner.GetAttackParam(atkId);
		if (m_AttackParam == null) {
			m_Owner.RequestAction(appCharaAction.Type.NUT);
			return;
		}

		appAttackHit atkHit = null;
		if (m_Owner.attackHit != null) {
			atkHit = m_Owner.attackHit;
		}

		// Both branches use the same interval. The special-param branch also passes
		// m_SpecialParam, which stays null when the special param had no entry for the id.
		if (specialParam != null) {
			m_AttackInterval = m_AttackParam.param.interval;
			m_Owner.ClearAttackInfo();
			m_Owner.SetAttackInfo(appObject.DamageType.NORMAL, m_SpecialParam, m_AttackParam, atkHit);
		} else {
			m_AttackInterval = m_AttackParam.param.interval;
			m_Owner.ClearAttackInfo();
			m_Owner.SetAttackInfo(appObject.DamageType.NORMAL, m_AttackParam, atkHit);
		}

		// OBJECT_ATTACK is raised here on begin and again in OnEnd.
		m_Owner.element.OnGambitEvent(appGambitCondition.Type.OBJECT_ATTACK);

		// The cycle starts in WAIT at time 0, so the first shot waits one full interval.
		m_AtkPhase = AttackPhase.WAIT;
		m_AttackTime = 0;

		// 発射エフェクト
		if(!string.IsNullOrEmpty(m_Launcher.GetEffectBegin())) {
			appEffectFactory.Create(m_Launcher.GetEffectBegin(), m_Owner.GetPosDrawOffset());
		}

		// The attack count is set up with the element's own attack id, not the resolved one.
		m_Owner.SetupAttackCount(m_Owner.element.GetAttackId());
	}

	/// <summary>
	/// 動作終了.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();

		m_Owner.element.OnGambitEvent(appGambitCondition.Type.OBJECT_ATTACK);
	
		//大砲でダメージを受けた直後に攻撃をするとダメージ制に500Err発生
		appGimmickBomb genn = m_Owner as appGimmickBomb;
		if (genn){
			genn.isProjectileEnd = true;
		}

	}
}
