/*
 * Charge attack for a boss that layers a staged charge effect and a damage-based cancel on top of
 * the base attack. OnBegin reads loop timings, cancel settings and effect settings from the work
 * parameters and records the boss's life at the start. Each Update first advances the charge
 * effect, then checks whether enough damage has been taken to cancel, and then runs the base
 * attack update. Heals reported through AddCurrentRecoverSum are subtracted back out so they do
 * not hide damage. OnEnd stops any charge effect still on screen.
 */
using UnityEngine;
using System;

//==============================================================================
/**
 * appBossAction_ChargeAttack
 *
 * チャージ攻撃
 *
 */
//==============================================================================

public class appBossAction_ChargeAttack : appBossAction_Attack
{
    //--------------------------------------------------------------------------
    /** 発射前に流すエフェクト情報 */
    //--------------------------------------------------------------------------
    private Phase           m_EffLoopPhase = Phase.StartLoop;   //!< エフェクト発生条件
    /// <summary>
    /// Time since the last effect stage was spawned. OnBegin sets it to the interval, so the first
    /// stage appears on the first update in the matching phase.
    /// </summary>
    private float           m_EffElapse = 0f;                   //!< 計測用
    /// <summary>
    /// Index into both EFF_SURFIX and SE_SURFIX, and also the count of stages already shown.
    /// </summary>
    private int             m_EffCount = 0;                     //!< エフェクトを流した個数
    private string          m_EffPrefix = string.Empty;         //!< エフェクト名
    private float           m_EffInterval = 1f;                 //!< エフェクト間隔
    /// <summary>
    /// OnBegin sets this to EFF_SURFIX.Length, which keeps m_EffCount a valid index into both
    /// three-entry suffix arrays.
    /// </summary>
    private int             m_EffCountMax = 1;                  //!< エフェクトの個数
    /// <summary>
    /// Transform the effect is attached to. When it is null, the effect is created at the owner's
    /// draw position instead.
    /// </summary>
    private Transform       m_EffAttachDst = null;              //!< エフェクトの付着先
    private bool            m_EffSyncPos = false;               //!< エフェクトに座標を付着するかどうか
    private bool            m_EffSyncRot = false;               //!< エフェクトに角度を付着するかどうか
    private Vector3         m_EffOffset = Vector3.zero;         //!< オフセット

    /// <summary>
    /// Set once the cancel animation starts. From then on the action only waits for that animation
    /// to end.
    /// </summary>
    private bool            m_damageCanceled = false;
    /// <summary>
    /// Damage needed to cancel, already scaled by team size. A value of zero or less turns
    /// cancelling off.
    /// </summary>
    private float           m_cancelDamageAmount = 0f;
    private string          m_cancelDamageAnimation = string.Empty;
    /// <summary>
    /// Boss life when the charge began, the base against which damage taken is measured.
    /// </summary>
    private float           chargeStartHitpoint = 0f;
    /// <summary>
    /// Sum of heals received during this charge; OnBegin resets it to zero.
    /// </summary>
    private float           currentRecoverSum = 0f;

    /// <summary>
    /// Effect stage suffixes. The effect name is m_EffPrefix plus the suffix chosen by m_EffCount.
    /// </summary>
    private readonly string[] EFF_SURFIX = new string[] { "S", "M", "L" };

    private sysEffect       m_ChargeEffect = null;

    private string          m_SEPrefix = string.Empty;
    private readonly string[] SE_SURFIX = new string[] { "1", "2", "3" };

    //--------------------------------------------------------------------------
    /**
     * コンストラクタ
     * @param owner オーナー
     */
    //--------------------------------------------------------------------------
    public appBossAction_ChargeAttack(appChara owner) : base("chargeAtk", owner)
    {
    }

    //--------------------------------------------------------------------------
    /**
     * コンストラクタ
     * @param owner オーナー
     */
    //--------------------------------------------------------------------------
    public appBossAction_ChargeAttack(string name, Type type, appChara owner) : base(name, type, owner)
    {
    }

    //--------------------------------------------------------------------------
    /**
     * 初期化処理
     * @param controller 親コントローラ
     */
    //--------------------------------------------------------------------------
    public override bool Initialize(sysActionController controller)
    {
        if (!base.Initialize(controller))
        {
            return false;
        }
        return true;
    }

    //--------------------------------------------------------------------------
    /**
     * 解放処理
     */
    //--------------------------------------------------------------------------
    public override void Release() {
        base.Release();
    }

    /// <summary>
    /// Damage taken is the start life minus the current life with this charge's heals removed.
    /// Example: start 1000, life now 700, healed 100 gives 1000 - (700 - 100) = 400, which cancels
    /// if the threshold is 400 or less. Cancelling plays the configured animation once, and later
    /// updates request the neutral action when it ends.
    /// </summary>
    private void CheckCancelChargeAttack()
    {
        if(false == m_damageCanceled)
        {
            if (0f < m_cancelDamageAmount)
            {
                float currentDamage = (chargeStartHitpoint - (boss.element.GetLife() - currentRecoverSum));
                if (m_cancelDamageAmount <= currentDamage)
                {
                    boss.PlayAnim(m_cancelDamageAnimation, 1f);
                    m_damageCanceled = true;
                }
            }
        }
        else
        {
            if (boss.IsAnimEnd())
            {
                boss.RequestActionNeutral();
            }
        }
    }

    /// <summary>
    /// Heals are accumulated so that CheckCancelChargeAttack can add them back out of the current
    /// life; otherwise a heal would reduce the measured damage.
    /// </summary>
    public void AddCurrentRecoverSum(float recoverValue)
    {
        currentRecoverSum += recoverValue;
    }

    //--------------------------------------------------------------------------
    /**
     * 更新
     */
    //--------------------------------------------------------------------------
    public override void Update()
    {
        // Order matters here: the effect is updated first, then the cancel check runs, then the
        // base attack update.
        UpdateChargeEffect();
        CheckCancelChargeAttack();
        base.Update();
    }

    //--------------------------------------------------------------------------
    /**
     * チャージエフェクトの停止処理
     */
    //--------------------------------------------------------------------------
    private void StopChargeEffect()
    {
        if( m_ChargeEffect != null )
        {
            m_ChargeEffect.Stop();
            m_ChargeEffect = null;
        }
    }

    //--------------------------------------------------------------------------
    /**
     * チャージエフェクトの更新
     */
    //--------------------------------------------------------------------------
    private void UpdateChargeEffect()
    {
        // Outside the configured effect phase, any shown effect is stopped and no new stage is
        // spawned.
        if( m_EffLoopPhase != phase )
        {
            StopChargeEffect();
            return;
        }

        // After the last stage, the final effect stays on screen until the phase changes or the
        // action ends.
        if( m_EffCount >= m_EffCountMax )
        {
            return;
        }

        // Example with an interval of 1: the elapsed time starts at 1, so the first stage spawns
        // on the first update, and the next two about one and two seconds later.
        m_EffElapse += sysTimerManager.DeltaTime;
        if( m_EffElapse >= m_EffInterval )
        {
            // 表示中のエフェクトの停止
            if( m_ChargeEffect != null )
            {
                m_ChargeEffect.Stop();
                m_ChargeEffect = null;
            }

            // Each new stage replaces the previous one, which was stopped just above.
            string effName = m_EffPrefix + EFF_SURFIX[m_EffCount];

            if( m_EffAttachDst != null )
            {
                m_ChargeEffect = appEffectFactory.Create(effName, m_EffAttachDst, m_EffSyncPos, m_EffSyncRot);
            }
            else
            {
                m_ChargeEffect = appEffectFactory.Create(effName, m_Owner.GetPosDrawOffset());
            }

            if (m_ChargeEffect != null)
            {
                m_ChargeEffect.SetOffset(m_EffOffset);
            }

            m_EffElapse = 0f;

            // デフォルトレイヤの描画時のみ
            if( m_Owner.IsDefaultLayer() )
            {
                // The sound uses the same index as the effect, so stage S pairs with 1, M with 2
                // and L with 3. An empty prefix plays no sound.
                if (string.IsNullOrEmpty(m_SEPrefix) == false)
                {
                    appSoundManager.instance.PlaySE(m_SEPrefix + SE_SURFIX[m_EffCount]);
                }
            }

            // Advanced only when a stage is spawned, which bounds the index by m_EffCountMax.
            m_EffCount++;
        }
    }


    //--------------------------------------------------------------------------
    /**
     * アクション変更可能判定(遷移先)
     * @param actionType action type
     * @return false = 不可
     */
    //--------------------------------------------------------------------------
    public override bool IsActionChangeTo(appBossAction.Type actionType)
    {
        if( !base.IsActionChangeTo(actionType) )
        {
            return false;
        }
        return true;
    }

    //--------------------------------------------------------------------------
    /**
     * アクション変更可能判定(遷移元)
     * @param actionType action type
     * @return false = 不可
     */
    //--------------------------------------------------------------------------
    public override bool IsActionChangeFrom(appBossAction.Type actionType)
    {
        if( !base.IsActionChangeFrom(actionType) )
        {
            return false;
        }
        return true;
    }

    //--------------------------------------------------------------------------
    /**
     * 開始時
     */
    //--------------------------------------------------------------------------
    public override void OnBegin() {
        base.OnBegin();

        // The cancel state and the life baseline are reset each time the charge begins.
        m_damageCanceled = false;
        currentRecoverSum = 0f;
        chargeStartHitpoint = boss.element.GetLife();

        appBossActionWorkInfo workInfo = GetWork() as appBossActionWorkInfo;
        if (workInfo != null)
        {
            appBossActionWorkInfoParam.ChargeAttackParam actParam = workInfo.actParam as appBossActionWorkInfoParam.ChargeAttackParam;

            if (actParam != null)
            {
                // Team size defaults to one unless the team manager exists and reports a number
                // above one.
                int currentTeamUserCount = 1;
                if (appTeamManager.instance != null && 1 < appTeamManager.instance.GetTeamNum())
                {
                    currentTeamUserCount = appTeamManager.instance.GetTeamNum();
                }

                // チャージのループ時間パラメータを、サーバー・ローカルで同期させるためのもの
                if (actParam.loopParam != null && phase == Phase.StartLoop)
                {
                    // Loop timings and cancel settings are loaded only when the action begins in
                    // the StartLoop phase. Outside it, the cancel amount keeps its previous value.
                    m_StartLoopTime = actParam.loopParam.startLoopTime;
                    m_ReadyLoopTime = actParam.loopParam.readyLoopTime;
                    m_FireLoopTime = actParam.loopParam.fireLoopTime;

                    float cancelRate = 1f;
                    // Only team sizes 2 and 3 have their own rate; any other size keeps a rate of
                    // 1. Example: an amount of 500 with cancelDamageRateTwo 0.8 and two members
                    // gives a threshold of 400.
                    switch (currentTeamUserCount)
                    {
                        case 2: cancelRate = actParam.cancelDamageRateTwo; break;
                        case 3: cancelRate = actParam.cancelDamageRateThree; break;
                    }
                    m_cancelDamageAmount = actParam.cancelDamageAmount * cancelRate;
                    // The cancel animation name is updated only when cancelling is enabled.
                    if (0f < m_cancelDamageAmount)
                    {
                        m_cancelDamageAnimation = actParam.cancelDamageAnimation;
                    }

                    // The countdown covers the current animation's length plus the start and ready
                    // loop times, and is passed with float.MaxValue and a red colour.
                    float chargeLoopTime = m_Owner.animation.GetState().length + m_StartLoopTime + m_ReadyLoopTime;
                    boss.OverwriteCountdown(chargeLoopTime, float.MaxValue, new Color(1.0f, 0.0f, 0.0f));
                }

                if (actParam.chargeParam != null)
                {
                    m_EffLoopPhase = actParam.chargeParam.effPhase;
                    m_EffPrefix = actParam.chargeParam.effPrefix;
                    m_EffInterval = actParam.chargeParam.interval;

                    m_EffElapse = m_EffInterval;

                    // Falls back to the owner's own transform when the named child is not found,
                    // so once parameters are set the effect is always attached to something.
                    GameObject attachDst = NGUIUtil.FindChildAll(m_Owner, actParam.chargeParam.attachDst);
                    m_EffAttachDst = (attachDst != null) ? attachDst.transform : m_Owner.transform;

                    m_EffSyncPos = actParam.chargeParam.syncPos;
                    m_EffSyncRot = actParam.chargeParam.syncRot;
                    m_EffOffset = actParam.chargeParam.offset;

                    m_EffCountMax = EFF_SURFIX.Length;
                    m_EffCount = 0;

                    m_SEPrefix = actParam.chargeParam.sePrefix;
                }
            }
        }
    }

    //--------------------------------------------------------------------------
    /**
     * 終了時
     */
    //--------------------------------------------------------------------------
    public override void OnEnd() {
        base.OnEnd();

        // Stops the last stage's effect, which UpdateChargeEffect would otherwise keep until the
        // phase changes.
        StopChargeEffect();
    }
}
