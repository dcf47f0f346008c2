/*
 * Runs a boss healing action that steps through optional animation phases: start, ready and fire,
 * each with a loop phase, then end. While a loop phase is active it restores life once per whole
 * unit of elapsed phase time. OnBegin picks the entry phase from the work info or from which phase
 * animations exist, resets the cancel and recovery counters, and scales the heal and cancel
 * amounts by team count. Update checks the damage cancel, applies healing, and moves to the next
 * phase through UpdatePhase when the current animation, plus the time limit for loops, has
 * finished. With no phase left, the action chains to SERIAL_NUT or returns to neutral.
 */
using UnityEngine;

/// <summary>
/// ボス固有の行動(HP回復)
/// </summary>
public class appBossAction_Recover : appBossAction
{
    /// <summary>
    /// 区切りタグ。
    /// </summary>
    public enum Phase
    {
        Start = 0,
        StartLoop,
        Ready,
        ReadyLoop,
        Fire,
        FireLoop,
        End,
        OnlyOne,
        MAX,
    };

    public class ToNutInfo
    {
        public bool isSerial;

        public ToNutInfo( bool serial )
        {
            this.isSerial = serial;
        }
    }

    // 制御している区切りタグ。
    private Phase m_Phase;
    /// <summary>
    /// Copied from the work info's isNxtLerp; when true, Fire ends the action instead of going on
    /// to FireLoop or End.
    /// </summary>
    private bool m_NxtLerp;
    /// <summary>
    /// When true, the finished action requests SERIAL_NUT instead of neutral.
    /// </summary>
    private bool m_IsSerial;

    /// <summary>
    /// Indexed by Phase value from Start to OnlyOne, where OnlyOne uses the bare animation name;
    /// both arrays must keep eight entries in enum order.
    /// </summary>
    private readonly string[] ANIM_SURFIX = { "_start", "_start_loop", "_ready", "_ready_loop", "_fire", "_fire_loop", "_end", string.Empty};
    /// <summary>
    /// Normal-boss suffixes, tried only when the main name is missing; an empty entry means that
    /// phase has no alternative.
    /// </summary>
    private readonly string[] NORMALBOSS_ANIM_SURFIX = { string.Empty, "_loop", string.Empty, string.Empty, "_attack_start", "_attack_loop", "_attack_end", string.Empty };

    // 制御しているフェーズの時間。
    protected float             m_PhaseElapse;
    /// <summary>
    /// Time limit of the current loop phase, set by ChangePhase from the three loop times below.
    /// </summary>
    protected float             m_PhaseMaxTime;

    // 固有フェーズのパラメータ。
    protected float             m_StartLoopTime;
    protected float             m_ReadyLoopTime;
    /// <summary>
    /// The loop times are assigned only when the RecoverParam has a loopParam.
    /// </summary>
    protected float             m_FireLoopTime;
    

    // 溜めがキャンセルされたか
    private bool                m_damageCanceled = false;
    // ダメージ蓄積でキャンセルされる量
    private float               m_cancelDamageAmount;
    // キャンセル時のアニメーション名
    private string m_cancelDamageAnimation = string.Empty;

    // 溜め開始時点での体力.
    float chargeStartHitpoint;

    // 回復合計量.
    float currentRecoverSum;

    // 回復をするタイミングのカウント
    private int m_RecoverCount;
    // 回復する量
    private float m_RecoverAmount;

    public appBossAction_Recover(appChara owner) : base("recover", Type.RECOVER, owner)
    {

    }

    /// <summary>
    /// Lets another action name reuse this behavior while keeping Type.RECOVER.
    /// </summary>
    public appBossAction_Recover(string name, appChara owner) : base(name, Type.RECOVER, owner)
    {
    }

    protected Phase phase { get { return m_Phase; } }
    /// <summary>
    /// Exposes m_NxtLerp under another name; UpdatePhase reads it.
    /// </summary>
    protected bool nxtSerial { get { return m_NxtLerp; } }

    /// <summary>
    /// 初期化。
    /// </summary>
    public override bool Initialize(sysActionController controller)
    {
        if (base.Initialize(controller) == false)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 破棄。
    /// </summary>
    public override void Release()
    {
        base.Release();
    }

    /// <summary>
    /// キャンセルされる場合の処理
    /// </summary>
    private void CheckCancel()
    {
        // Unlike the move attack, a cancel here plays the cancel animation and sets the flag
        // without changing the phase; healing stops, and neutral is requested once that animation
        // ends.
        if(m_damageCanceled)
        {
            if(boss.IsAnimEnd())
            {
                boss.RequestActionNeutral();
            }
        }
        else if (m_cancelDamageAmount > 0)
        {
            // Example: life 800 at the start and 700 now after 100 healed gives 800 - (700 - 100)
            // = 200 damage.
            var damage = chargeStartHitpoint - (boss.element.GetLife() - currentRecoverSum);

            if (m_cancelDamageAmount <= damage)
            {
                boss.PlayAnim(m_cancelDamageAnimation, 1.0f);
                m_damageCanceled = true;
            }
        }
    }

    public void AddCurrentRecoverSum( float recoverValue )
    {
        currentRecoverSum += recoverValue;
    }

    /// <summary>
    /// 更新処理。
    /// </summary>
    public override void Update()
    {
        // The cancel check runs before the base update here, the reverse of the order in the move
        // attack.
        CheckCancel();
        base.Update();

        // Elapsed phase time grows here each frame, and ChangePhase resets it to zero.
        m_PhaseElapse += sysTimerManager.DeltaTime;

        // ループフェイズなら回復させる処理
        if (!m_damageCanceled)
        {
            if (m_Phase.IsLoopPhase())
            {
                // A heal fires each time elapsed time passes the next whole unit: at 1, 2, 3 and
                // so on. If several units pass in one frame, only one heal is applied that frame
                // and the rest follow on later frames.
                if (m_PhaseElapse >= m_RecoverCount + 1)
                {
                    // 回復処理。
                    var oldLife = m_Owner.GetLife();
                    var lifeMax = m_Owner.GetLifeMax();

                    var curRecAmount = m_RecoverAmount;

                    // The heal is capped so life never goes above the maximum. Example: life 950,
                    // max 1000 and amount 100 give a heal of 50.
                    if (oldLife + curRecAmount > lifeMax)
                    {
                        curRecAmount = lifeMax - oldLife;
                    }

                    // 回復したぶんを加算しておく
                    AddCurrentRecoverSum(curRecAmount);

                    // The new life is broadcast to the other receivers only when the stage reports
                    // a current boss element; the local recovery below is sent either way.
                    var element = appTeamManager.localTeam.stageSetting.GetBossElementCurrent();
                    // BossElementではなくPartsElementを指す場合がある様子？
                    if (element != null)
                    {
                        appBattleEvent.instance.ObjectMultiLife(appBattleEvent.ReceiverGroup.OTHERS,
                                                                appTeamManager.localPlayer.GetId(), element, (oldLife + curRecAmount));
                    }

                    m_Owner.SendRecover(appObject.RecoverType.LIFE_FIX, null, curRecAmount);

                    // カウントを進める
                    m_RecoverCount++;

                    // 体力満タンになったら強制終了
                    if (oldLife + curRecAmount >= lifeMax)
                    {
                        // Reaching full life sets elapsed time to the loop limit, so the loop
                        // phase can end as soon as its animation ends.
                        m_PhaseElapse = m_PhaseMaxTime;
                    }
                }
            }
        }

        if (IsAnimEnd())
        {
            if(UpdatePhase())
            {
                if(m_IsSerial)
                {
                    // Passes the next-lerp flag on to the serial follow-up.
                    m_Owner.RequestAction(Type.SERIAL_NUT, new ToNutInfo(m_NxtLerp));
                }
                else
                {
                    // 終了。
                    boss.RequestActionNeutral();
                }

                return;
            }
        }
    }

    /// <summary>
    /// アニメ終了判定。
    /// </summary>
    protected virtual bool IsAnimEnd()
    {
        // ループフェイズ。
        if (m_Phase.IsLoopPhase())
        {
            // A loop phase ends only after its animation has ended and its time limit has passed.
            return m_Owner.IsAnimEnd() && m_PhaseElapse >= m_PhaseMaxTime;
        }

        return m_Owner.IsAnimEnd();
    }

    /// <summary>
    /// フェーズ更新処理。
    /// </summary>
    protected virtual bool UpdatePhase()
    {
        // このフェーズを終了させるか。
        bool isExit = false;

        // 現在のフェーズで分岐。
        Phase dstPhase = Phase.End;

        // Each case picks the first later phase that has an animation and skips the missing ones;
        // if none exist the action exits. End, OnlyOne and unknown phases always exit.
        switch (phase)
        {
            // start  =>  startLoop  =>  ready  =>  readyLoop  =>  fire  =>  fireLoop  =>  End 
            case Phase.Start:
                {
                    if (HaveAnim(Phase.StartLoop) == true)
                    {
                        dstPhase = Phase.StartLoop;
                    }
                    else if (HaveAnim(Phase.Ready) == true)
                    {
                        dstPhase = Phase.Ready;
                    }
                    else if (HaveAnim(Phase.Fire) == true)
                    {
                        dstPhase = Phase.Fire;
                    }
                    else if (HaveAnim(Phase.FireLoop) == true)
                    {
                        dstPhase = Phase.FireLoop;
                    }
                    else if (HaveAnim(Phase.End) == true)
                    {
                        dstPhase = Phase.End;
                    }
                    else
                    {
                        isExit = true;
                        break;
                    }

                    break;
                }
            case Phase.Ready:
                {
                    if (HaveAnim(Phase.ReadyLoop) == true)
                    {
                        dstPhase = Phase.ReadyLoop;
                    }
                    else if (HaveAnim(Phase.Fire) == true)
                    {
                        dstPhase = Phase.Fire;
                    }
                    else if (HaveAnim(Phase.FireLoop) == true)
                    {
                        dstPhase = Phase.FireLoop;
                    }
                    else if (HaveAnim(Phase.End) == true)
                    {
                        dstPhase = Phase.End;
                    }
                    else
                    {
                        isExit = true;
                        break;
                    }

                    break;
                }
            case Phase.Fire:
                {
                    // 次は連結フェーズの場合はここで終了。
                    if (nxtSerial)
                    {
                        // With a serial follow-up, isExit stays true even though a next phase is
                        // still chosen below, so that phase is never entered.
                        isExit = true;
                    }

                    if (HaveAnim(Phase.FireLoop) == true)
                    {
                        dstPhase = Phase.FireLoop;
                    }
                    else if (HaveAnim(Phase.End) == true)
                    {
                        dstPhase = Phase.End;
                    }
                    else
                    {
                        isExit = true;
                        break;
                    }

                    break;
                }
            case Phase.StartLoop:
                {
                    if (HaveAnim(Phase.Ready) == true)
                    {
                        dstPhase = Phase.Ready;
                    }
                    else if (HaveAnim(Phase.Fire) == true)
                    {
                        dstPhase = Phase.Fire;
                    }
                    else if (HaveAnim(Phase.FireLoop) == true)
                    {
                        dstPhase = Phase.FireLoop;
                    }
                    else if (HaveAnim(Phase.End) == true)
                    {
                        dstPhase = Phase.End;
                    }
                    else
                    {
                        isExit = true;
                        break;
                    }

                    break;
                }
            case Phase.ReadyLoop:
                {
                    if (HaveAnim(Phase.Fire) == true)
                    {
                        dstPhase = Phase.Fire;
                    }
                    else if (HaveAnim(Phase.FireLoop) == true)
                    {
                        dstPhase = Phase.FireLoop;
                    }
                    else if (HaveAnim(Phase.End) == true)
                    {
                        dstPhase = Phase.End;
                    }
                    else
                    {
                        isExit = true;
                        break;
                    }

                    break;
                }
            case Phase.FireLoop:
                {
                    if (HaveAnim(Phase.End) == true)
                    {
                        dstPhase = Phase.End;
                    }
                    else
                    {
                        isExit = true;
                        break;
                    }

                    break;
                }
            case Phase.End:                     //!< 終了.
            case Phase.OnlyOne:
            default:
                {
                    isExit = true;
                    break;
                }
        }

        // 終了フェーズなら終了。
        if (isExit)
        {
            // On exit, the phase and the animation are left as they are, and Update then ends the
            // action.
            return isExit;
        }

        // フェーズ遷移。
        ChangePhase(dstPhase);

        // 再生
        PlayAnim(phase);

        // Returns false after changing to the next phase and playing its animation.
        return isExit;
    }

    /// <summary>
    /// アクションチェンジ可能チェック。遷移先に対して。
    /// </summary>
    public override bool IsActionChangeTo(Type actionType)
    {
        if (base.IsActionChangeTo(actionType) == false)
        {
            return false;
        }

        return true;
    }


    /// <summary>
    /// アクションチェンジ可能チェック。遷移もとに対して。
    /// </summary>
    public override bool IsActionChangeFrom(Type actionType)
    {
        if (base.IsActionChangeFrom(actionType) == false)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 指定の区切りタグのアニメがあるかチェック。
    /// 基本的にはzzz_miss,zzz_start,zzz_endとかだけど、たまに
    /// zzz_tameとか.
    /// zzz_miss_g/zzz_startとか。親にアニメが無いケースもあるので取得しておく
    /// </summary>
    protected bool SetAnimNameInThisPhase(out string str, Phase phase_org)
    {
        bool ret = false;
        // Phase.MAX has no suffix entry, so it yields an empty name and false.
        if (phase_org != Phase.MAX)
        {
            int eIndex = (int)phase_org;
            str = m_AnmName + ANIM_SURFIX[eIndex];

            // Fire falls back to the bare name when the "_fire" variant is missing. Example: the
            // name "heal" tries "heal_fire", then "heal", and for a normal boss still without a
            // match, "heal_attack_start".
            if (phase_org == Phase.Fire)
            {
                if(!m_Owner.HasAnim(str))
                {
                    str = m_AnmName;
                }
            }

            ret = m_Owner.HasAnim(str);
            // ★ノーマルボスのアニメ名は別管理。
            if (!ret && boss.isNormalBoss && !string.IsNullOrEmpty(NORMALBOSS_ANIM_SURFIX[eIndex]))
            {
                str = m_AnmName + NORMALBOSS_ANIM_SURFIX[eIndex];
                ret = m_Owner.HasAnim(str);
            }
        }
        else
        {
            str = string.Empty;
        }

        return ret;
    }

    /// <summary>
    /// 指定の区切りタグのアニメがあるかチェック。
    /// 基本的にはzzz_miss,zzz_start,zzz_endとかだけど、たまに
    /// zzz_tameとか.
    /// zzz_miss_g/zzz_startとか。親にアニメが無いケースもあるので取得しておく
    /// </summary>
    protected bool HaveAnim(Phase phase)
    {
        // Only reports whether the animation exists; the resolved name is thrown away.
        string str;
        return SetAnimNameInThisPhase(out str, phase);
    }

    /// <summary>
    /// アニメ再生
    /// </summary>
    /// <param name="phase"></param>
    protected void PlayAnim(Phase phase)
    {
        string animName;
        // Plays nothing when the phase has no animation, so the current animation keeps running.
        if (SetAnimNameInThisPhase(out animName, phase))
        {
            m_Owner.PlayAnim(animName, 1.0f);
        }
    }

    /// <summary>
    /// 区切りタグを変更。
    /// </summary>
    protected void ChangePhase(Phase phase)
    {
        m_Phase = phase;
        // Resetting elapsed time restarts the loop timer for the new phase.
        m_PhaseElapse = 0;

        // ループフェイズ。
        if (phase.IsLoopPhase())
        {
            // Non-loop phases keep the previous m_PhaseMaxTime, which is read only for loop
            // phases.
            switch (phase)
            {
                case Phase.StartLoop: { m_PhaseMaxTime = m_StartLoopTime; break; }
                case Phase.ReadyLoop: { m_PhaseMaxTime = m_ReadyLoopTime; break; }
                case Phase.FireLoop: { m_PhaseMaxTime = m_FireLoopTime; break; }
            }
        }
    }

    /// <summary>
    /// 挙動に入る前の処理。
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();

        // 開始時の初期化。
        bool isOwnLerp = false;
        bool isNxtLerp = false;
        bool isSerialNut = false;

        string lerpAnmName = string.Empty;
        // Without work info the action starts with these defaults: Fire as target phase, no lerp
        // and no serial follow-up.
        Phase dstPhase = Phase.Fire;

        // 挙動パラメータを取得しておく。
        appBossActionWorkInfo info = this.GetWork() as appBossActionWorkInfo;
        if (info != null)
        {
            isOwnLerp = info.isOwnLerp;
            isNxtLerp = info.isNxtLerp;
            isSerialNut = info.isSerial;
            lerpAnmName = info.lerpAnmName;
            dstPhase = (Phase)info.dstPhase;
        }

        m_NxtLerp = isNxtLerp;
        m_IsSerial = isSerialNut;

        // 前の挙動から補完するか(射撃から始まるので見た目に影響がない？)
        if (isOwnLerp)
        {
            // When continuing from a previous action with no animation name, the given phase is
            // entered and played. Otherwise that animation is played directly and the phase is set
            // one step earlier, clamped to Start..FireLoop, so that UpdatePhase later moves on
            // from there. Example: dstPhase Fire (4) with a name sets ReadyLoop (3).
            if (string.IsNullOrEmpty(lerpAnmName))
            {
                // 指定された位置から開始。
                ChangePhase(dstPhase);

                // アニメ再生
                PlayAnim(m_Phase);
            }
            else
            {
                // 弾生成、射撃アニメが分割されているため
                // ちゃんと射撃アニメを再生する
                m_Owner.PlayAnim(lerpAnmName, 1.0f);
                int phase = Mathf.Clamp((int)dstPhase - 1, (int)Phase.Start, (int)Phase.FireLoop);
                ChangePhase((Phase)phase);
            }
        }
        else
        {
            // 区切りタグの再生チェック。
            if (HaveAnim(Phase.Start))
            {
                // The entry phase is the first of Start, Ready and Fire that has an animation.
                // With none, OnlyOne plays the bare name and exits on its first UpdatePhase.
                ChangePhase(Phase.Start);
            }
            else if (HaveAnim(Phase.Ready))
            {
                ChangePhase(Phase.Ready);
            }
            else if (HaveAnim(Phase.Fire))
            {
                ChangePhase(Phase.Fire);
            }
            else
            {
                // 区切りが無いので単発フェーズで開始。
                ChangePhase(Phase.OnlyOne);
            }

            // アニメ再生
            PlayAnim(m_Phase);
        }

        //ボスのcountdownをここで設定する
        boss.OverwriteCountdown(m_Owner.animation.GetState().length, float.MaxValue, Color.red);

        // The cancel flag, the recovery sum and the life baseline are reset for each run.
        m_damageCanceled = false;

        currentRecoverSum = 0;
        chargeStartHitpoint = boss.element.GetLife();

        if (info != null)
        {
            appBossActionWorkInfoParam.RecoverParam type = info.actParam as appBossActionWorkInfoParam.RecoverParam;

            if (type != null)
            {
                // Team count stays 1 unless the team manager reports more than one team; only 2
                // and 3 select scaled rates.
                int teamNum = 1;

                if(appTeamManager.instance != null && appTeamManager.instance.GetTeamNum() > 1)
                {
                    teamNum = appTeamManager.instance.GetTeamNum();
                }

                // ループタイプの挙動ならパラメータをここで設定しておく。(とりあえず構え系のフェーズ。)
                if (type.loopParam != null)
                {
                    // とりあえずここで設定しておく。
                    m_StartLoopTime = type.loopParam.startLoopTime;
                    m_ReadyLoopTime = type.loopParam.readyLoopTime;
                    m_FireLoopTime = type.loopParam.fireLoopTime;
                    var rate = 1.0f;

                    switch(teamNum)
                    {
                        case 2:
                            rate = type.cancelDamageRateTwo;
                            break;
                        case 3:
                            rate = type.cancelDamageRateThree;
                            break;
                    }

                    // Example: cancelDamageAmount 200 with two teams and cancelDamageRateTwo 1.5
                    // gives a threshold of 300.
                    m_cancelDamageAmount = type.cancelDamageAmount * rate;
                    if (m_cancelDamageAmount > 0)
                    {
                        m_cancelDamageAnimation = type.cancelDamageAnimation;
                    }
                }

                // The heal amount is scaled by team count whether or not there is a loopParam.
                // Example: recoverAmount 50 with three teams and recoverRateThree 2 gives 100 per
                // heal.
                var recoverRate = 1.0f;
                switch (teamNum)
                {
                    case 2:
                        recoverRate = type.recoverRateTwo;
                        break;
                    case 3:
                        recoverRate = type.recoverRateThree;
                        break;
                }

                m_RecoverAmount = type.recoverAmount * recoverRate;
                // The count restarts so the first heal comes when elapsed phase time first reaches
                // 1.
                m_RecoverCount = 0;
            }
        }
    }

    /// <summary>
    /// 挙動から抜けた後の処理。
    /// </summary>
    public override void OnEnd()
    {
        base.OnEnd();
    }
}

/// <summary>
/// Animation 短縮化のために作ったユーティリティ
/// </summary>
public static class appBossActionRecoverUtil
{
    /// <summary>
    /// ループフェイズか
    /// </summary>
    static public bool IsLoopPhase(this appBossAction_Recover.Phase phase)
    {
        // StartLoop, ReadyLoop and FireLoop are the timed phases that IsAnimEnd, ChangePhase and
        // the healing step treat as loops.
        return (phase == appBossAction_Recover.Phase.FireLoop) || 
            (phase == appBossAction_Recover.Phase.ReadyLoop) || 
            (phase == appBossAction_Recover.Phase.StartLoop);
    }
}
