/*
 * An attack action for an enemy that holds a projectile, run as a three-phase machine. WAIT_READY
 * waits for the current animation to end. It then plays the attack animation if the owner's
 * projectile has stopped, or moves to END if there is no projectile. ATTACK waits for the attack
 * animation to end. END counts time until the attack parameter's interval has passed and then
 * requests NUT. The animation event callback pushes the projectile out and applies hit stop, and
 * SendAction passes the attack on to other receivers.
 */
using System;
using UnityEngine;

public class appCharaEnemyProjectileAction_Attack : appCharaAction
{
	// 攻撃持続時間カウンタ.
	protected float m_AtkEndElapse;

	// フェーズ管理
	protected Phase m_Phase;
	protected enum Phase
	{
		WAIT_READY = 0,
		ATTACK,
		END
	}

	// 攻撃ID
	protected string m_AttackId = appObject.ATTACKID;

	// コンストラクタ.
	public appCharaEnemyProjectileAction_Attack(appChara owner) : base("attack", appCharaAction.Type.ATTACK, owner) { }
	/// <summary>
	/// This constructor lets a subclass reuse the phase logic under another action name and type.
	/// </summary>
	public appCharaEnemyProjectileAction_Attack(string name, appCharaAction.Type type, appChara owner) : base(name, type, owner) { }

	// 初期化処理.
	public override bool Initialize(sysActionController controller)
	{
		if (!base.Initialize(controller)) return false;

		return true;
	}

	// 開放処理.
	public override void Release()
	{
		base.Release();
	}

	// 更新処理.
	public override void Update()
	{
		base.Update();

		// 攻撃情報を取得.
		appObject.AttackParam atkParam = m_Owner.GetAttackParam(m_AttackId);

		switch (m_Phase)
		{
		//--------------------------------------
		case Phase.WAIT_READY:
			// Nothing happens in this phase until the roar animation started by OnBegin has
			// finished.
			if (m_Owner.IsAnimEnd())
			{
				if (this.IsAttackReady())
				{
					string animName = appCharaAnim.ATTACK;
					if (m_Owner.element.data != null)
					{
						string[] attackAnimName = null;
						if (attackAnimName != null && attackAnimName.Length > 0)
						{
							animName = attackAnimName[1];
						}
					}
					m_Owner.PlayAnim(animName);
					m_Phase = Phase.ATTACK;
					// The inherited timer is cleared so that it counts from the start of the
					// attack animation.
					m_Timer = 0.0f;
				}
				else
				{
					// 着弾済みならﾌｪｰｽﾞを終了.
					if (m_Owner.projectile == null)
					{
						// Clearing the counter before entering END makes the interval count from
						// this frame.
						m_AtkEndElapse = 0.0f;
						m_Phase = Phase.END;

						// アニメーション再生.
						m_Owner.PlayAnim(appCharaAnim.NUT);
					}
				}
			}
			break;
		//--------------------------------------
		case Phase.ATTACK:
			// アニメーションが終わればﾌｪｰｽﾞを終了.
			if (m_Owner.IsAnimEnd())
			{
				m_AtkEndElapse = 0.0f;
				m_Phase = Phase.END;

				// アニメーション再生.
				m_Owner.PlayAnim(appCharaAnim.NUT);
			}
			break;
		//--------------------------------------
		case Phase.END:
			// 消えるまでｶｳﾝﾄ.
			m_AtkEndElapse += sysTimerManager.DeltaTime;

			// インターバル時間以上になれば終了.
			if (atkParam.param.interval <= m_AtkEndElapse)
			{
				m_Owner.RequestAction(appCharaAction.Type.NUT);
			}
			break;
		//--------------------------------------
		}
	}

	// 指定したアクションタイプに移行可能かチェック.
	public override bool IsActionChangeTo(Type actionType)
	{
		if (!base.IsActionChangeTo(actionType)) return false;

		return true;
	}

	// 指定したアクションタイプから移行可能かチェック.
	public override bool IsActionChangeFrom(Type actionType)
	{
		if (!base.IsActionChangeFrom(actionType)) return false;

		return true;
	}

	// 攻撃可能化チェック
	protected bool IsAttackReady()
	{
		// A null projectile gives false, so WAIT_READY takes its else branch and ends the attack.
		if (m_Owner.projectile != null)
		{// 着弾済みかチェック.
			return m_Owner.projectile.isCurrentStop;
		}
		return false;
	}

	/*
	 * 
	   * アクションの開始処理.
	 */
	public override void OnBegin()
	{
		base.OnBegin();

		// 攻撃情報を設定.
		m_Owner.ClearAttackInfo();
		// The previous attack info is cleared first so that only this attack's damage type and
		// parameter apply.
		m_Owner.SetAttackInfo(appObject.DamageType.NORMAL, m_Owner.GetAttackParam(m_AttackId), m_Owner.attackHit);

		// アニメーションのセット.
		string animName = appCharaAnim.ROAR;
		if (m_Owner.element.data != null)
		{
			string[] attackAnimName = null;
			if (attackAnimName != null && attackAnimName.Length > 0)
			{
				animName = attackAnimName[0];
			}
		}
		m_Owner.PlayAnim(animName);

		// 起動条件イベント発生.
		m_Owner.element.OnGambitEvent(appGambitCondition.Type.OBJECT_ATTACK);

		// 初期のフェーズをセット.
		m_Phase = Phase.WAIT_READY;
	}

	/*
	 * 
	 * アクションの終了処理.
	 */
	public override void OnEnd()
	{
		base.OnEnd();
	}

	public override void OnAnimation(sysAnimationEvent.Action action)
	{
		if (m_Owner.projectile != null)
		{
			// 飛翔体を外に出す(1フレームで処理その場で外に出される).
			m_Owner.projectile.RequestOuter();

			// ヒットストップ時間指定.
			string str = action.valueList.GetFieldString("var1");
			// float.Parse throws if the event's "var1" value is not numeric. A negative value such
			// as -0.5 is clamped to 0, which gives no hit stop.
			float hitStopJikan = float.Parse(str);
			if (hitStopJikan <= 0.0f)
			{
				hitStopJikan = 0.0f;
			}
			m_Owner.SetHitStop(hitStopJikan);
		}
	}

	// アクションを送信.
	public override void SendAction()
	{
		// Other receivers get the action type, the base layer position, and a facing flag that is
		// true when the display direction's x is positive.
		appBattleEvent.instance.ObjectActionPosDirc(
			appBattleEvent.ReceiverGroup.OTHERS,
			m_Owner.elementBase,
			(int)this.actionType,
			m_Owner.GetBaseObjectLayerPos(),
			((m_Owner.GetDispDirc().x > 0.0f) ? true : false)
		);
	}
}
