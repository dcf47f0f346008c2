/*
 * Runs a boss attack as a chain of animation phases. A phase is entered only when an animation
 * exists for it; otherwise the code skips ahead or finishes. OnBegin loads the additional
 * processes from the action's work parameters and resets them. It then picks the first phase: the
 * normal entry, or a destination phase when the action's own interpolation is requested. Each
 * Update first lets every pending additional process check its wait window and condition and fire
 * once, then advances the phase clock. When the phase's animation and any loop time are done,
 * UpdatePhase moves on or ends the action by requesting a follow-up or neutral action, and OnEnd
 * lets processes undo options they set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// ボス行動：攻撃
public class appBossAction_Attack : appBossAction
{
    //*************************************************************
    // 定数
    //*************************************************************

    // どの行動でどのアニメを利用するか
    readonly string[] ANIM_SURFIX = new string[] {
        "_start",       // Phase.Start
        "_start_loop",  // Phase.StartLoop
        "_ready",       // Phase.Ready
        "_ready_loop",  // Phase.ReadyLoop
        "_fire",        // Phase.Fire        (メインフェーズ)
        "_fire_loop",   // Phase.FireLoop
        "_end",         // Phase.End
        string.Empty    // Phase.OnlyOne
    };
    // 通常ボスの場合アニメの利用先を変更する
    // Asset補正ソースの都合上アニメ変更
    // 特定ボスには対応していない。(既に素材準備が終わっているボス)
    // 新規ボスはassetファイル名・アニメ名を正式なフォーマットにすること
    readonly string[] NORMALBOSS_ANIM_SURFIX = new string[] {
        string.Empty,           // Phase.Start
        "_loop",                // Phase.StartLoop
        string.Empty,           // Phase.Ready
        string.Empty,           // Phase.ReadyLoop
        "_attack_start",        // Phase.Fire        (メインフェーズ)
        "_attack_loop",         // Phase.FireLoop
        "_attack_end",          // Phase.End
        string.Empty            // Phase.OnlyOne
    };


    //*************************************************************
    // 内部型
    //*************************************************************

    // 行動フェーズ
    public enum Phase
    {
        /// <summary>
        /// The order of these values is the index into both suffix tables, so both arrays must keep
        /// one entry per phase at the same position; the MISS check also compares Timing with the
        /// current phase by this order.
        /// </summary>
        Start,      // 開始
        StartLoop,  // 開始ループ
        Ready,      // 溜め
        ReadyLoop,  // 溜めループ
        Fire,       // メイン
        FireLoop,   // メインループ
        End,        // 終了
        OnlyOne,    // 単一フェーズ

        /// <summary>
        /// MAX is a sentinel: as an AdditionalProcess Timing it means no particular phase, though
        /// End still blocks all but MISS. SetAnimNameInThisPhase returns false for it, since it has
        /// no suffix entry.
        /// </summary>
        MAX,
    }

    // フェーズ変更時の行動処理
    public delegate void OnChangePhase();


    /// <summary>
    /// 追加行動
    /// </summary>
    public class AdditionalProcess
    {
        // 条件
        public enum ConditionType
        {
            /// <summary>
            /// With NONE the condition passes as soon as the wait window is met.
            /// </summary>
            NONE = -1,      // 未設定
            TIME,           // 時間
            HIT,            // ヒット数
            DAMAGE,         // 通常攻撃が当たってしまった回数
            DAMAGE_WEAK,    // 当たってはいけない攻撃が当たってしまった回数
            /// <summary>
            /// MISS is the only condition that can pass outside its Timing phase: in a later phase,
            /// or in End, it holds while SendDamageSumCurrentAction is 0 or less.
            /// </summary>
            MISS,           // タイミング到達・終了時にダメージを一度も受けていない事

            HIT_GUARD,      // ガード成功された回数(アイギスが注目版ガードした回数)
            HIT_JUSTGUARD,  // ジャストガード成功された回数(アイギスが完璧ガードした回数)

            MAX,
        };

        // 処理
        public enum ProcessType
        {
            /// <summary>
            /// NONE and any unhandled value only log a warning in DoProcess, yet the process is
            /// still marked done.
            /// </summary>
            NONE = -1,                  // 未設定
            CALL_ACTION,                // アクションを呼ぶ
            DIZZY,                      // めまい
            CANCEL,                     // 現在の行動をキャンセル
            CHANGE_MODE,                // 戦闘モードの変更
            CHANGE_MODE_DISABLE_FALL,   // 戦闘モードの変更　下への移動を禁止

            DISABLE_DAMAGEHIT,          // ダメージを受けない

            DIZZY_NO_TIME,// めまい　時間指定無し

            /// <summary>
            /// MAX sizes the per-action done-flag array, giving each process type one slot.
            /// </summary>
            MAX,
        };

        /// <summary>
        /// Set by DoProcess after any process, handled or not, so each instance fires at most once
        /// until Reset.
        /// </summary>
        bool m_IsDone;                  // 現在の行動後の追加行動;
        /// <summary>
        /// Phase seen on the previous Update; a difference from the current phase marks a phase
        /// entry, when the baseline is captured.
        /// </summary>
        Phase m_PrePhase;               // 前回のフェーズ
        /// <summary>
        /// Counter value captured on entering the Timing phase, so count conditions measure the
        /// gain within that phase; it stays 0 after Reset when Timing is MAX.
        /// </summary>
        float m_LocalWorkFloat;         // 条件判定用の基準値

        /// <summary>
        /// Opens the wait window, in seconds of phase time or as a move-distance rate. Example:
        /// WaitWorkFloat 0.5 with WaitLimitWorkFloat 1.5 lets the condition be checked only while
        /// the value is in [0.5, 1.5).
        /// </summary>
        public float WaitWorkFloat;                                     // 待ち時間(または移動割合)
        /// <summary>
        /// Honored only when the running action is an appBossAction_MoveAttack; otherwise
        /// CheckCondition clears it on the first check and falls back to time.
        /// </summary>
        public bool IsWaitMoveRate;                                     // 待ちを移動割合で判定するか
        public Phase Timing;                                            // 実行タイミング
        /// <summary>
        /// Threshold: count conditions need a gain strictly above it, TIME needs the phase time to
        /// be still below it.
        /// </summary>
        public float ConditionValue;                                    // 条件値
        /// <summary>
        /// Action name for CALL_ACTION or the mode passed to ChangeBattleMode.
        /// </summary>
        public string ProcessWorkStr;                                   // 処理用文字列
        public float ProcessWorkValue;                                  // 処理用数値
        /// <summary>
        /// Passed to ChangeBattleMode, and reused by DISABLE_DAMAGEHIT to remember that it set the
        /// option itself.
        /// </summary>
        public bool ProcessWorkBool;                                    // 処理用フラグ
        public float WaitLimitWorkFloat = -1.0f;                        // 待ちの上限(負なら無制限)
        public string FreeName = "追加行動(自由に変更可能です)";          // 名前
        public ConditionType Condition = ConditionType.NONE;            // 条件
        public ProcessType Process = ProcessType.NONE;                  // 処理

        public AdditionalProcess()
        {
            // Defaults: Start timing, no condition or process, no wait and no upper limit.
            SetField(0.0f, -1.0f, false, "追加行動(自由に変更可能です)", Phase.Start, ConditionType.NONE, 0.0f, ProcessType.NONE, null, 0.0f, false);
        }
        public AdditionalProcess(float waitWork, float waitLimitWork, bool isWaitMoveRate, string name, Phase timing, ConditionType condition, float conditionValue, ProcessType process, string procStr, float procValue, bool procBool)
        {
            SetField(waitWork, waitLimitWork, isWaitMoveRate, name, timing, condition, conditionValue, process, procStr, procValue, procBool);
        }
        public AdditionalProcess(AdditionalProcess process)
        {
            // Copies only the configuration; done flag, previous phase and baseline keep their
            // defaults.
            Copy(process);
        }

        public bool IsDone
        {
            get { return m_IsDone; }
        }


        public void Copy( AdditionalProcess process ) {
            SetField(process.WaitWorkFloat, process.WaitLimitWorkFloat, process.IsWaitMoveRate, process.FreeName, process.Timing, process.Condition, process.ConditionValue, process.Process, process.ProcessWorkStr, process.ProcessWorkValue, process.ProcessWorkBool);
        }

        public void SetField(float waitWork, float waitLimitWork, bool isWaitMoveRate, string name, Phase timing, ConditionType condition, float conditionValue, ProcessType process, string procStr, float procValue, bool procBool)
        {
            WaitWorkFloat = waitWork;
            WaitLimitWorkFloat = waitLimitWork;
            IsWaitMoveRate = isWaitMoveRate;

            FreeName = name;
            Timing = timing;
            Condition = condition;
            ConditionValue = conditionValue;
            Process = process;
            ProcessWorkStr = procStr;
            ProcessWorkValue = procValue;
            ProcessWorkBool = procBool;
        }

        // リセット
        public void Reset()
        {
            // Called from OnBegin for every loaded process so it can fire again in a new run of
            // the action.
            m_IsDone = false;
            m_LocalWorkFloat = 0.0f;
        }

        // 更新
        public bool Update(appCharaBoss owner, appBossAction_Attack actionAttack)
        {
            // A null owner or action returns false without recording the phase.
            if (owner == null || actionAttack == null) { return false; }
            // CheckCondition runs before m_PrePhase is updated, so on the first call in a new
            // phase it still sees the old phase and captures the baseline.
            if (!m_IsDone && CheckCondition(owner, actionAttack))
            {
                DoProcess(owner, actionAttack);
            }
            m_PrePhase = actionAttack.m_Phase;

            // True once processed; the outer Update then marks this process type done for the
            // action.
            return m_IsDone;
        }

        // 条件確認
        protected bool CheckCondition(appCharaBoss owner, appBossAction_Attack actionAttack)
        {
            // 前提条件
            if (m_IsDone) { return false; }     // 完了している
            // Outside its timing (phase End, or a set Timing that is not the current phase), a
            // process can only pass as MISS.
            if (actionAttack.m_Phase == Phase.End || (Timing != Phase.MAX && Timing != actionAttack.m_Phase))
            {
                // タイミングを守らない場合終了時の判定だけ特別処理
                if( Condition == ConditionType.MISS )
                {
                    // Example: Timing Ready (2) while in Fire (4): 2 < 4, so MISS passes if no
                    // damage was sent this action; in End it is checked for any Timing.
                    if( ( (int)Timing < (int)actionAttack.m_Phase ) || ( actionAttack.m_Phase == Phase.End ) )
                    {
                        // より後ろのフェーズか終了していて、ダメージ数が0ならOK
                        if (owner.SendDamageSumCurrentAction <= 0.0f) { return true; }
                    }
                }
                return false;   // 時間未達成
            }
            // フェーズが変わった瞬間のみ処理
            if (Timing != Phase.MAX && m_PrePhase != actionAttack.m_Phase)
            {
                // Baseline is taken only on the first call of a new phase and only when a Timing
                // is set; other conditions leave it unchanged.
                switch (Condition)
                {
                    case ConditionType.HIT:         m_LocalWorkFloat = owner.SendDamageSumCurrentAction; break;
                    case ConditionType.HIT_GUARD: m_LocalWorkFloat = owner.SendGuardDamageSumCurrentAction; break;
                    case ConditionType.HIT_JUSTGUARD: m_LocalWorkFloat = owner.SendJustGuardDamageSumCurrentAction; break;
                    case ConditionType.DAMAGE:      m_LocalWorkFloat = owner.ReceiveDamageSumCurrentAction; break;
                    case ConditionType.DAMAGE_WEAK: m_LocalWorkFloat = owner.ReceiveWeakDamageSumCurrentAction; break;
                }
            }

            // 距離文はキャスト
            appBossAction_MoveAttack actionMoveAtk = null;
            // A failed cast clears IsWaitMoveRate for good, so later checks use phase time.
            if( IsWaitMoveRate ) {
                actionMoveAtk = actionAttack as appBossAction_MoveAttack;
                if( actionMoveAtk == null ) {
                    IsWaitMoveRate = false;
                }
            }
            // 指定時間をみる
            if ( !IsWaitMoveRate ) {
                // Window: elapsed time at least WaitWorkFloat and, when the limit is non-negative,
                // below it; the limit is exclusive.
                if (actionAttack.m_PhaseElapse < WaitWorkFloat) { return false; }   // 時間未達成
                if (WaitLimitWorkFloat >= 0.0f && actionAttack.m_PhaseElapse >= WaitLimitWorkFloat) { return false; }   // 時間オーバー
            } else {
                // Same window rule, measured on the move action's distance rate instead of time.
                if (actionMoveAtk.GetMoveDistanceRate() < WaitWorkFloat) { return false; }  // 時間未達成
                if( WaitLimitWorkFloat >= 0.0f && actionMoveAtk.GetMoveDistanceRate() >= WaitLimitWorkFloat ) { return false; }   // 時間オーバー
            }

            // 指定時間は守ってる。
            switch (Condition)
            {
                case ConditionType.NONE:    return true;    // 条件消えてるの常時True
                // Passes while phase time is still below ConditionValue, so with WaitWorkFloat 0.5
                // and ConditionValue 1.0 it can pass only for elapsed time in [0.5, 1.0).
                case ConditionType.TIME:    if (ConditionValue > actionAttack.m_PhaseElapse) { return true; } break;
                // Example: baseline 1, current sum 4, ConditionValue 2: gain 3 > 2 passes; a gain
                // of exactly 2 does not.
                case ConditionType.HIT:         { float work = owner.SendDamageSumCurrentAction - m_LocalWorkFloat;           if (work > ConditionValue) { return true; } } break;
                case ConditionType.HIT_GUARD: { float work = owner.SendGuardDamageSumCurrentAction - m_LocalWorkFloat; if (work > ConditionValue) { return true; } } break;
                case ConditionType.HIT_JUSTGUARD: { float work = owner.SendJustGuardDamageSumCurrentAction - m_LocalWorkFloat; if (work > ConditionValue) { return true; } } break;

                case ConditionType.DAMAGE:      { float work = owner.ReceiveDamageSumCurrentAction - m_LocalWorkFloat;        if (work > ConditionValue) { return true; } } break;
                case ConditionType.DAMAGE_WEAK: { float work = owner.ReceiveWeakDamageSumCurrentAction - m_LocalWorkFloat;   if (work > ConditionValue) { return true; } } break;
                case ConditionType.MISS:
                    if(Timing == Phase.End ) {
                        if (owner.SendDamageSumCurrentAction <= 0.0f) { return true; }
                    }
                break;
                // An unknown condition logs and fails, so the process is checked again on every
                // later update.
                default : appDebugMenu.LogWarning("appBossAction_Attack 追加行動で設定している条件が不正です。(定義されていない条件)"); break;
            }

            return false;   // 未達成
        }

        // 行動
        protected void DoProcess(appCharaBoss owner, appBossAction_Attack actionAttack)
        {
            if (m_IsDone) { return; }   // 行動済み
            switch (Process)
            {
                case ProcessType.CALL_ACTION:
                    {
                        // Only bosses that run action groups with a controller can call a named
                        // action; otherwise nothing happens, but the process still counts as done.
                        appCharaBossActGrp actGrpOwner = owner as appCharaBossActGrp;
                        if (actGrpOwner != null)
                        {
                            sysActionGroupController control = actGrpOwner.actionGroupControl;
                            if (control != null)
                            {
                                actGrpOwner.actionGroupControl.RequestActionByName(ProcessWorkStr);
                            }
                        }
                    }
                    break;
                case ProcessType.DIZZY:
                    {
                        appBossElement bossEle = owner.bossElem;
                        // Fills the dizzy value through the boss element, if present.
                        if (bossEle != null) { bossEle.SetDizzyValueFull(); }
                    }
                    break;
	                case ProcessType.DIZZY_NO_TIME:
                    {
                        // Adds a DIZZY condition through owner.condition, done only when bossElem
                        // is present.
                        appBossElement bossEle = owner.bossElem;
                        if (bossEle != null) {
                            owner.condition.Add(owner.GetIndex(), appCondition.AddMode.ADD, appCondition.Type.DIZZY, 0.0f, 1.0f);
                        }
                    }
                    break;
                case ProcessType.CANCEL:
                    {
                        // Clears the action group first for group bosses, then requests neutral,
                        // which replaces this action.
                        appCharaBossActGrp actGrpOwner = owner as appCharaBossActGrp;
                        if (actGrpOwner != null) {
                            actGrpOwner.ResetActionGroup();
                        }
                        owner.RequestActionNeutral();
                    }
                    break;

                case ProcessType.CHANGE_MODE:
                    {
                        // Both mode changes pass the same work values and differ only in the last
                        // argument, true here and false below.
                        owner.ChangeBattleMode(ProcessWorkStr,ProcessWorkBool,ProcessWorkValue,true);
                    }
                    break;
                case ProcessType.CHANGE_MODE_DISABLE_FALL:
                    {
                        owner.ChangeBattleMode(ProcessWorkStr,ProcessWorkBool,ProcessWorkValue,false);
                    }
                    break;
                case ProcessType.DISABLE_DAMAGEHIT:
                    {
                        // Sets the option only when it is not already set, and records that in
                        // ProcessWorkBool so OnActionEnd clears only what this process set.
                        if( !owner.element.IsOption( appObjectElement.OPTION_DAMAGEHIT_DISABLE ) ) {
                            owner.element.SetOption( appObjectElement.OPTION_DAMAGEHIT_DISABLE );
                            ProcessWorkBool = true;
                        }
                    }
                    break;

                default: appDebugMenu.LogWarning("appBossAction_Attack 行動内容が未設定か不正の為行動できません。(定義されていない行動)"); break;
            }
            // Marked done for every type, so each process runs at most once per action.
            m_IsDone = true;
        }

        // アクション終了時の追加行動
        public void OnActionEnd(appCharaBoss owner, appBossAction_Attack actionAttack )
        {
            // Only DISABLE_DAMAGEHIT is undone here; other effects stay in place after the action.
            switch( Process ) {
                case ProcessType.DISABLE_DAMAGEHIT:
                    {
                        if( ProcessWorkBool ) {
                            owner.element.ResetOption( appObjectElement.OPTION_DAMAGEHIT_DISABLE );
                            ProcessWorkBool = false;
                        }
                    }
                    break;
            }
        }
    }


    //*************************************************************
    // 内部変数
    //*************************************************************

    // 行動
    private Phase m_Phase = Phase.Start;
    /// <summary>
    /// Read through nxtSerial: when true the action ends right after Fire, and the value is passed
    /// to the follow-up action in ToNutInfo.
    /// </summary>
    private bool m_NxtLerp = false;     // 攻撃後(キャンセル)の行動先を補間したアニメで繋ぐか
    /// <summary>
    /// Chooses at action end between requesting SERIAL_NUT and a plain neutral request.
    /// </summary>
    private bool m_IsSerial = false;    // 攻撃後(キャンセル)の行動に飛ばすかニュートラルに飛ばすか

    // フェーズ
    protected float m_PhaseElapse = 0.0f;       // フェーズ経過時間
    /// <summary>
    /// Minimum time for loop phases; IsAnimEnd ignores it in other phases.
    /// </summary>
    protected float m_PhaseMaxTime = 0.0f;      // フェーズの最大時間

    // フェーズ指定有りの場合それぞれ個別のタイマーを動かす
    protected float m_StartLoopTime = 0.0f;
    /// <summary>
    /// Each loop timer is copied into m_PhaseMaxTime by ChangePhase when its loop phase is entered.
    /// </summary>
    protected float m_ReadyLoopTime = 0.0f;
    protected float m_FireLoopTime = 0.0f;

    /// <summary>
    /// Holds the parameter's own AdditionalProcess instances, since AddRange copies references, so
    /// their run state lives on those objects.
    /// </summary>
    List<AdditionalProcess> m_ListAdditionalProcess = new List<AdditionalProcess>();        // 追加行動はアクション管理
    /// <summary>
    /// One flag per ProcessType: once any process of a type finishes, later processes of that type
    /// are skipped for the rest of the action.
    /// </summary>
    bool[] m_DoneAddProcessTypes = new bool[(int)AdditionalProcess.ProcessType.MAX];    // 行動済みの追加行動はアクション管理

    // フェーズによりコールバック処理を行う
    Dictionary<Phase,OnChangePhase> m_ChangePhaseCallbackDictionary = new Dictionary<Phase, OnChangePhase>();


    //*************************************************************
    // 生成、破棄
    //*************************************************************

    public appBossAction_Attack(appChara owner)
        : base("attack", appBossAction.Type.ATTACK01, owner)
    {
    }
    public appBossAction_Attack(string name, appChara owner)
        : base(name, appBossAction.Type.ATTACK01, owner)
    {
    }
    public appBossAction_Attack(string name, appBossAction.Type type, appChara owner)
        : base(name, type, owner)
    {
    }


    //*************************************************************
    // アクセサ
    //*************************************************************

    // フェーズ
    protected Phase phase {
        get { return m_Phase; }
    }

    // 行動後、補間打ち消しを補間したアニメ行うか
    protected bool nxtSerial {
        // Returns m_NxtLerp, not m_IsSerial.
        get { return m_NxtLerp; }
    }


    //*************************************************************
    // コールバック設定
    //*************************************************************

    // フェーズ変更時のアクション
    public void AddCallbackChangePhase(Phase key, OnChangePhase callback )
    {
        // Keeps the first callback for a key and only logs; callbacks are not cleared in OnBegin,
        // so they stay across runs of this action.
        if(m_ChangePhaseCallbackDictionary.ContainsKey(key))
        {
            appDebugMenu.LogError("攻撃アクションでのフェーズ変更コールバックの設定時に、既にあるキーに設定を行おうとしています。\n今回の設定は破棄され、既にあるコールバックが残ります。\nコールバックの変更は SetCallbackChangePhase を呼んでください。");
            return;
        }
        m_ChangePhaseCallbackDictionary.Add(key, callback);
    }
    public void SetCallbackChangePhase(Phase key, OnChangePhase callback )
    {
        // Only replaces an existing key; an absent key is logged and nothing is added.
        if(!m_ChangePhaseCallbackDictionary.ContainsKey(key))
        {
            appDebugMenu.LogError("攻撃アクションでのフェーズ変更コールバックの設定時に、存在しないキーのコールバック変更を行おうとしています。\nSetCallbackChangePhase はコールバック変更のみに使用してください。");
            return;
        }
        m_ChangePhaseCallbackDictionary[key] = callback;
    }
    public void RemoveCallbackChangePhase(Phase key)
    {
        // Removing an absent key is silently ignored.
        if(!m_ChangePhaseCallbackDictionary.ContainsKey(key))
        {
            return;
        }
        m_ChangePhaseCallbackDictionary.Remove(key);
    }


    //*************************************************************
    // 基礎処理
    //*************************************************************

    /// <summary>
    /// 初期化
    /// </summary>
    public override bool Initialize( sysActionController controller )
    {
        if( !base.Initialize( controller ) )
        {
            return false;
        }

        // Done flags are cleared only after base initialization succeeds.
        ResetDoneAddProcessTypes();
        return true;
    }

    protected void ResetDoneAddProcessTypes() {
        for( int i = 0; i < (int)AdditionalProcess.ProcessType.MAX; i++ ) {
            m_DoneAddProcessTypes[i] = false;
        }
    }

    /// <summary>
    /// 開放
    /// </summary>
    public override void Release()
    {
        base.Release();
    }

    /// <summary>
    /// 更新
    /// </summary>
    public override void Update()
    {
        // 追加行動
        int num = m_ListAdditionalProcess.Count;
        // Processes run before base.Update and before the phase clock advances, so they see the
        // elapsed time from the previous update.
        for( int i = 0; i < num; i++ ) {
            AdditionalProcess.ProcessType type = m_ListAdditionalProcess[i].Process;
            // A NONE process has no done slot; it still updates so DoProcess can report it.
            if( (int)type >= 0 && m_DoneAddProcessTypes[(int)type] ) {
                continue;
            }
            // The flag is set in the same pass, so a later process of the same type in the list is
            // already skipped in this update.
            if( m_ListAdditionalProcess[i].Update( boss, this ) && (int)type >= 0 ) {
                m_DoneAddProcessTypes[(int)type]  = true;
            }
        }

        // 基礎処理
        base.Update();

        // Phase clock, reset to 0 by each ChangePhase.
        m_PhaseElapse += sysTimerManager.DeltaTime;

        // 攻撃はそれ用のアニメが終わるまで待つ
        if( IsAnimEnd() && UpdatePhase() )
        {
            // ニュートラル状態に
            if( m_IsSerial )
            {
                // Reached only when UpdatePhase reports the last phase finished.
                m_Owner.RequestAction( Type.SERIAL_NUT, new ToNutInfo( m_NxtLerp ) );
            }
            else
            {
                boss.RequestActionNeutral();
            }

        }
    }

    /// <summary>
    /// 行動アニメ終了判定
    /// </summary>
    protected virtual bool IsAnimEnd()
    {
        // Loop phases also wait for m_PhaseMaxTime: with m_FireLoopTime 2.0, FireLoop ends only
        // when the animation reports its end and at least 2.0 seconds have passed.
        if( appBossActionUtil.IsLoopPhase( m_Phase ) ) {
            return m_Owner.IsAnimEnd() && m_PhaseElapse >= m_PhaseMaxTime ;
        }
        else {
            return m_Owner.IsAnimEnd();
        }
    }

    /// <summary>
    /// 行動フェーズ更新
    /// </summary>
    protected virtual bool UpdatePhase()
    {
        // Each case jumps to the first later phase that has an animation; true means nothing
        // follows and the action is finished.
        switch (m_Phase)
        {
            // 「開始」完了
            case appBossAction_Attack.Phase.Start:
            {
                // Example: with only Start, Fire and End animations, Start goes to Fire, Fire to
                // End, and End returns true.
                if (HaveAnim(Phase.StartLoop))  { ChangePhase(Phase.StartLoop); }
                else if (HaveAnim(Phase.Ready)) { ChangePhase(Phase.Ready);     }
                else if (HaveAnim(Phase.Fire))  { ChangePhase(Phase.Fire);      }
                else if (HaveAnim(Phase.FireLoop)){ ChangePhase(Phase.FireLoop);}
                else if (HaveAnim(Phase.End))   { ChangePhase(Phase.End);       }
                else { return true; }
            }
            break;

            // 「溜め」完了
            case appBossAction_Attack.Phase.Ready:
            {
                if (HaveAnim(Phase.ReadyLoop))  { ChangePhase(Phase.ReadyLoop); }
                else if (HaveAnim(Phase.Fire))  { ChangePhase(Phase.Fire);      }
                else if (HaveAnim(Phase.FireLoop)) { ChangePhase(Phase.FireLoop); }
                else if (HaveAnim(Phase.End))   { ChangePhase(Phase.End);       }
                else { return true; }
            }
            break;

            // 「メイン」完了
            case appBossAction_Attack.Phase.Fire:
            {
                // Ends the action after Fire, skipping FireLoop and End.
                if( nxtSerial ) { return true; }    // 補間ありの場合「終了」フェーズへは行かない
                if (HaveAnim(Phase.FireLoop)) { ChangePhase(Phase.FireLoop); }
                else if(HaveAnim(Phase.End))  { ChangePhase(Phase.End);      }
                else { return true; }
            }
            break;

            // 「開始」ループ完了
            case appBossAction_Attack.Phase.StartLoop:
                {
                    if (HaveAnim(Phase.Ready)) { ChangePhase(Phase.Ready); }
                    else if (HaveAnim(Phase.Fire)) { ChangePhase(Phase.Fire); }
                    else if (HaveAnim(Phase.FireLoop)) { ChangePhase(Phase.FireLoop); }
                    else if (HaveAnim(Phase.End)) { ChangePhase(Phase.End); }
                    else { return true; }
                    break;
                }

            // 「溜め」ループ完了
            case appBossAction_Attack.Phase.ReadyLoop:
                {
                    if (HaveAnim(Phase.Fire)) { ChangePhase(Phase.Fire); }
                    else if (HaveAnim(Phase.FireLoop)) { ChangePhase(Phase.FireLoop); }
                    else if (HaveAnim(Phase.End)) { ChangePhase(Phase.End); }
                    else { return true; }
                    break;
                }
            case appBossAction_Attack.Phase.FireLoop:
                {
                    if (HaveAnim(Phase.End)) { ChangePhase(Phase.End); }
                    else { return true; }
                    break;
                }

            // 終了
            case appBossAction_Attack.Phase.End:
                return true;

            // 単一フェーズ
            default:
                // Covers OnlyOne, which always finishes after its single animation.
                return true;
        }

        // Reached only after a phase change; plays the new phase's animation and keeps the action
        // running.
        PlayAnim(m_Phase);
        return false;
    }


    //*************************************************************
    // 別の行動へ遷移するためのコール関数
    //*************************************************************

    /// <summary>
    /// 行動変更遷移確認
    /// ここでは行動終了しているかの判定を行わない
    /// </summary>
    /// <returns></returns>
    public override bool IsActionChangeTo(appBossAction.Type actionType)
    {
        if (!base.IsActionChangeTo(actionType)) { return false; }

        return true;
    }

    /// <summary>
    /// 行動変更遷移確認
    /// ここでは行動終了しているかの判定を行わない
    /// </summary>
    /// <returns></returns>
    public override bool IsActionChangeFrom(appBossAction.Type actionType)
    {
        if (!base.IsActionChangeFrom(actionType)) { return false; }

        return true;
    }



    //*************************************************************
    // 内部処理
    //*************************************************************

    // アニメ名決定
    protected bool SetAnimNameInThisPhase( out string str, Phase phase_org)
    {
        // Example with m_AnmName "atk" and phase Fire: tries "atk_fire", then "atk", and for a
        // normal boss "atk_attack_start"; str holds the last name tried even when false is
        // returned.
        bool ret = false;
        // MAX has no entry in the suffix tables, so it returns an empty name and false.
        if (phase_org != appBossAction_Attack.Phase.MAX)
        {
            int phase = (int)phase_org;
            str = this.m_AnmName + ANIM_SURFIX[phase];

            // 「メイン」が無ければ行動名のアニメを使用
            if (phase_org == Phase.Fire && !m_Owner.HasAnim(str)) { str = m_AnmName; }

            // アニメの有無確認
            ret = m_Owner.HasAnim(str);

            // なければ通常ボスのアニメ名を使用
            if( !ret && boss.isNormalBoss && !string.IsNullOrEmpty( NORMALBOSS_ANIM_SURFIX[phase] ) ) {
                // Start, Ready, ReadyLoop and OnlyOne have empty fallback suffixes, so they get no
                // normal-boss fallback.
                str = m_AnmName + NORMALBOSS_ANIM_SURFIX[phase];
                ret = m_Owner.HasAnim(str);
            }
        }
        else
        {
            str = string.Empty;
        }
        return ret;
    }
    protected bool HaveAnim(Phase phase)
    {
        string str;
        return SetAnimNameInThisPhase( out str, phase);
    }

    // アニメ再生
    protected void PlayAnim(Phase phase)
    {
        string str;
        // With no animation for the phase nothing is played and the current animation continues.
        if (SetAnimNameInThisPhase( out str, phase))
        {
            m_Owner.PlayAnim( str, 1.0f);
        }
    }

    // 行動フェーズ変更
    protected void ChangePhase(Phase phase)
    {
        // Plays no animation; callers do that, which lets OnBegin keep an interpolation animation
        // running.
        m_Phase = phase;
        m_PhaseElapse = 0.0f;
        // Non-loop phases leave m_PhaseMaxTime unchanged; it is read only in loop phases.
        if(appBossActionUtil.IsLoopPhase(phase) ) {
            switch( phase ) {
                case appBossAction_Attack.Phase.StartLoop: m_PhaseMaxTime = m_StartLoopTime; break;
                case appBossAction_Attack.Phase.ReadyLoop: m_PhaseMaxTime = m_ReadyLoopTime; break;
                case appBossAction_Attack.Phase.FireLoop:  m_PhaseMaxTime = m_FireLoopTime; break;
            }
        }

        // The callback runs after phase, clock and max time are updated, so it sees the new phase.
        if (m_ChangePhaseCallbackDictionary.Count > 0 && m_ChangePhaseCallbackDictionary.ContainsKey(m_Phase))
        {
            OnChangePhase changePhaseCallback = m_ChangePhaseCallbackDictionary[m_Phase];
            if (changePhaseCallback != null) { changePhaseCallback(); }
        }
    }

    /// <summary>
    /// 行動開始
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();

        // 初期化
        bool isOwnLerp = false;
        // Defaults used without work info: normal entry, no interpolation, destination Fire.
        bool isNxtLerp = false;
        bool isSerial = false;
        string lerpAnmName = string.Empty;
        Phase dstPhase = Phase.Fire;

        // Emptied and the done flags cleared on every begin, so nothing carries over from an
        // earlier run.
        m_ListAdditionalProcess.Clear();
        ResetDoneAddProcessTypes();

        appBossActionWorkInfo actWork = GetWork() as appBossActionWorkInfo;

        // 行動の差分情報作成
        if ( actWork != null ) {
            // 補間を打ち消して見た目を変更した場合の再生アニメ等設定
            isOwnLerp = actWork.isOwnLerp;
            isNxtLerp = actWork.isNxtLerp;
            isSerial = actWork.isSerial;
            lerpAnmName = actWork.lerpAnmName;
            dstPhase = actWork.dstPhase;

            {
                // The first parameter type that matches supplies the process list; the others are
                // not tried.
                bool isCast = false;
                {
                    // パラメータ読み込み
                    if (!isCast) {
                        appBossActionWorkInfoParam.AttackParam paramC = actWork.actParam as appBossActionWorkInfoParam.AttackParam;
                        if (paramC != null) {
                            m_ListAdditionalProcess.AddRange( paramC.additionalProcessParam.ListAdditionalProcess );    // 追加行動情報
                            isCast = true;
                        }
                    }
                    if (!isCast) {
                        appBossActionWorkInfoParam.MoveAttackParam paramC = actWork.actParam as appBossActionWorkInfoParam.MoveAttackParam;
                        if (paramC != null) {
                            m_ListAdditionalProcess.AddRange( paramC.additionalProcessParam.ListAdditionalProcess );    // 追加行動情報
                            isCast = true;
                        }
                    }
                    if (!isCast) {
                        appBossActionWorkInfoParam.JumpAttackParam paramC = actWork.actParam as appBossActionWorkInfoParam.JumpAttackParam;
                        if (paramC != null) {
                            m_ListAdditionalProcess.AddRange( paramC.additionalProcessParam.ListAdditionalProcess );    // 追加行動情報
                            isCast = true;
                        }
                    }
                    if (!isCast) {
                        appBossActionWorkInfoParam.ChargeAttackParam paramC = actWork.actParam as appBossActionWorkInfoParam.ChargeAttackParam;
                        if (paramC != null) {
                            m_ListAdditionalProcess.AddRange( paramC.additionalProcessParam.ListAdditionalProcess );    // 追加行動情報
                            isCast = true;
                        }
                    }

                    int num = m_ListAdditionalProcess.Count;
                    if (num > 0) {
                        for (int i = 0; i < num; i++) {
                            // Clears done state and baseline so each process can fire again in
                            // this run.
                            m_ListAdditionalProcess[i].Reset();     // 追加行動リセット
                        }
                    }
                }
            }
        }

        m_NxtLerp = isNxtLerp;
        m_IsSerial = isSerial;
        if( isOwnLerp ) {
            if( string.IsNullOrEmpty( lerpAnmName ) ) {
                // With no interpolation animation, jumps straight into dstPhase and plays its
                // animation.
                ChangePhase( dstPhase );
                PlayAnim( m_Phase );
            } else {
                m_Owner.PlayAnim( lerpAnmName, 1.0f );
                // Example: dstPhase Fire (4) becomes ReadyLoop (3); when the interpolation
                // animation ends, ReadyLoop's case picks Fire if it has an animation. Start (0)
                // stays Start.
                ChangePhase( (Phase)Mathf.Clamp((int)dstPhase - 1,0,(int)Phase.FireLoop) );     // FireLoop以下のフェーズになるように設定
            }
        } else {
            // The normal entry is only Start, Ready, Fire or OnlyOne; loop phases and End are
            // never first.
            if (HaveAnim( Phase.Start ) ) { ChangePhase(Phase.Start); }
            else if (HaveAnim(Phase.Ready)) { ChangePhase(Phase.Ready); }
            else if (HaveAnim(Phase.Fire)) { ChangePhase(Phase.Fire); }
            else { ChangePhase(Phase.OnlyOne); }

            PlayAnim(m_Phase);
        }
        // Countdown length is read from the animation state current after the entry animation was
        // requested.
        boss.OverwriteCountdown(m_Owner.animation.GetState().length, float.MaxValue, new Color(1.0f,0.0f,0.0f));
    }

    /// <summary>
    /// 行動終了
    /// </summary>
    public override void OnEnd()
    {
        // Undoes process options before base.OnEnd.
        int num = m_ListAdditionalProcess.Count;
        for( int i = 0; i < num; i++ ) {
            m_ListAdditionalProcess[i].OnActionEnd(boss,this);  // 追加行動の終了
        }
        base.OnEnd();
    }

    //*************************************************************
    /// ニュートラルに戻すときに次の行動を補間するか
    //*************************************************************

    // 補間するかどうかを送るだけの簡単なクラス
    public class ToNutInfo
    {
        /// <summary>
        /// Receives m_NxtLerp from the attack, not m_IsSerial.
        /// </summary>
        public bool isSerial;
        public ToNutInfo( bool serial) {
            isSerial = serial;
        }
    }
}

public static class appBossActionUtil {
    /// <summary>
    /// Extension used by IsAnimEnd and ChangePhase; only the three loop phases use m_PhaseMaxTime.
    /// </summary>
    public static bool IsLoopPhase(this appBossAction_Attack.Phase phase ) {
        return  phase == appBossAction_Attack.Phase.FireLoop || phase == appBossAction_Attack.Phase.ReadyLoop || phase == appBossAction_Attack.Phase.StartLoop;
    }
}
