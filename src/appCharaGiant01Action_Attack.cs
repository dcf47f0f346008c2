/*
 * Giant01 attack action run in three phases. OnBegin sets up attack info and plays the pre-motion;
 * WAIT_READY waits for that motion to end and the projectile to stop, then plays the attack
 * motion; after that motion ends, END idles for the attack interval before requesting NUT.
 * Animation events during the attack trigger the projectile and a hit stop whose length comes from
 * the event's var1 field. SendAction broadcasts the action type with the owner's layer position
 * and facing to other receivers.
 */
using UnityEngine;

/**
 * アクション.攻撃.
 */
public class appCharaGiant01Action_Attack : appCharaAction
{
    /**
	 * 攻撃終了経過時間.
	 */
    protected float m_AtkEndElapse = 0;
	/**
	 * フェーズ.
	 */
    protected Phase m_Phase;

	/**
	 * モーション.
	 */
	protected string m_PreMotionId = appCharaAnim.ROAR;
	/**
	 * モーション.
	 */
	protected string m_MotionId = appCharaAnim.ATTACK;

	/**
	 * AttackId.
	 */
    protected string m_AttackId = appObject.ATTACKID;

	/**
	 * フェーズ.
	 */
    protected enum Phase {
        /// <summary>
        /// Phases only advance in this order, and OnBegin resets to WAIT_READY, so every start of
        /// the action runs the full sequence.
        /// </summary>
        WAIT_READY,	//!< 遠距離攻撃チャージ待ち
        ATTACK,		//!< 攻撃中
        END,		//!< 終了処理
    };
    /**
	 * コンストラクタ.
	 */
    public appCharaGiant01Action_Attack(appChara owner)
        : base ("attack", appCharaAction.Type.ATTACK, owner)
    {
    }

    /**
	 * コンストラクタ.
	 */
    public appCharaGiant01Action_Attack(string name, appCharaAction.Type type, appChara owner)
        : base(name, type, owner)
    {
    }

	/**
	 * 初期化.
	 */
    public override bool Initialize(sysActionController controller)
    {
        if (!base.Initialize(controller))
        {
            return false;
        }

        return true;
    }

	/**
	 * 解放.
	 */
    public override void Release()
    {
        base.Release();
    }

	/**
	 * 更新.
	 */
    public override void Update()
    {
        base.Update();

        // The attack parameter is looked up on every update but only read in END.
        appObject.AttackParam atk = m_Owner.GetAttackParam(m_AttackId);

        switch (m_Phase)
        {
            // Needs both the pre-motion finished and a stopped projectile; with no projectile
            // IsAttackReady is false and the action stays in this phase.
            case Phase.WAIT_READY:
                // 射撃チャージ終了待ち
                if (IsAttackReady() && m_Owner.IsAnimEnd())
                {
                    // 攻撃実施
                    m_Owner.PlayAnim(m_MotionId);
                    m_Phase = Phase.ATTACK;
					m_Timer = 0f;
                }
                break;

            case Phase.ATTACK:
                if (m_Owner.IsAnimEnd())
                {
                    // 生成完了.
                    m_AtkEndElapse = 0f;
                    m_Phase = Phase.END;
                    m_Owner.PlayAnim(appCharaAnim.NUT);
                }
                break;

            case Phase.END:
                // 待機
                m_AtkEndElapse += sysTimerManager.DeltaTime;
                // Example: interval 1.5 with steps of 0.5 reaches 1.5 on the third END update and
                // requests NUT; the request repeats each update until the action changes.
                if (atk.param.interval <= m_AtkEndElapse)
                {
                    m_Owner.RequestAction(appCharaAction.Type.NUT);
                }
                break;
        }
        return;
    }

	/**
	 * 状態への遷移可能判定.
	 */
    public override bool IsActionChangeTo(appCharaAction.Type actionType)
    {
        if (!base.IsActionChangeTo(actionType))
        {
            return false;
        }

        return true;
    }

	/**
	 * 状態からの遷移可能判定.
	 */
    public override bool IsActionChangeFrom(appCharaAction.Type actionType)
    {
        if (!base.IsActionChangeFrom(actionType))
        {
            return false;
        }

        return true;
    }

	/**
	 * 射撃攻撃可能か.
	 */
    protected bool IsAttackReady()
    {
        // Ready only when the owner has a projectile and it reports isCurrentStop.
        if (m_Owner.projectile != null)
        {
            return m_Owner.projectile.isCurrentStop;
        }

        return false;
    }

	/**
	 * 開始.
	 */
    public override void OnBegin()
    {
        base.OnBegin();

        // Old attack info is cleared before the parameter for m_AttackId is set, and the
        // OBJECT_ATTACK gambit condition fires on every start.
        m_Owner.ClearAttackInfo();
        m_Owner.SetAttackInfo(appObject.DamageType.NORMAL, m_Owner.GetAttackParam(m_AttackId), null);

        m_Owner.PlayAnim(m_PreMotionId);

        m_Owner.element.OnGambitEvent(appGambitCondition.Type.OBJECT_ATTACK);

        m_Phase = Phase.WAIT_READY;
    }

	/**
	 * 	終了.
	 */
    public override void OnEnd()
    {
        base.OnEnd();
    }

	/**
	 * アニメーションイベント.
	 */
    public override void OnAnimation(sysAnimationEvent.Action action)
    {
        if (m_Owner.projectile != null)
        {
            // 生成イベント.

            m_Owner.projectile.RequestOuter();

            // floatのみ.
            string timeText = action.valueList.GetFieldString("var1");
            // float.Parse throws on text that is not a number; negative times are clamped to 0
            // before being used as the hit stop.
            float time = float.Parse(timeText);
            if (time <= 0f)
            {
                time = 0f;
            }
            // 発射タイミング調整.
            m_Owner.SetHitStop(time);
        }
    }

	/**
	 * エフェクト制御.
	 */
    public override void SendAction()
    {
        // The facing flag is true only when the display direction's x is positive.
        appBattleEvent.instance.ObjectActionPosDirc(appBattleEvent.ReceiverGroup.OTHERS, m_Owner.elementBase, (int)actionType, m_Owner.GetBaseObjectLayerPos(), (m_Owner.GetDispDirc().x > 0f ? true : false));
    }
}
