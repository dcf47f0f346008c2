/*
 * Boss reaction to a status condition: it plays a start animation, loops while the condition
 * lasts, then plays an end animation and requests the NUT action. The condition type arrives as
 * the action's work value, unboxed as an int, and each update checks it against the owner's
 * current conditions. A countdown timer, reset to half a second, drives a repeating dizzy sound
 * that is stopped when the action ends. Subclasses override _Dizzy_Begin and _Dizzy_Update and
 * share m_Phase, the timer helpers and the sound name.
 */
using UnityEngine;
using System;

//==============================================================================
/**
 * appBossAction_ConditionDamage
 *
 * 状態異常ダメージ
 *
 */
//==============================================================================
public class appBossAction_ConditionDamage : appBossAction
{
    public const string DIZZY_SE_NAME = "bossPiyoPiyo_B";
    /// <summary>
    /// Minimum gap between replays of the dizzy sound, in the units of sysTimerManager.DeltaTime.
    /// </summary>
    private const float DIZZY_SE_TIME = 0.5f;

    /// <summary>
    /// Phase values kept in m_Phase. FALL and LAND are not reached by this class's own update.
    /// </summary>
    public enum ProcessPhase
    {
        NULL = -1,
        START = 0,  // start
        FALL,       // 落下状態開始
        LAND,       // 落下状態終了(着地)
        LOOP,
	    END,
        MAX,
    }

    /// <summary>
    /// 壁や空中から落ちる派生用の呼び名. 値は ProcessPhase の START, FALL, LAND, LOOP, END と同じ.
    /// </summary>
    protected enum PROC_ID { START_ATK_ANIM, FALL_START, FALL_END, ATK_START, ATK_END }

	protected appCondition.Type m_ConditionType;
    /// <summary>
    /// Held as an int and compared against ProcessPhase values cast to int.
    /// </summary>
    protected int m_Phase;

    /// <summary>
    /// Counts down by DeltaTime each update; the sound may replay once it reaches zero or below.
    /// </summary>
    private float m_DizzySE_Timer;

	//--------------------------------------------------------------------------
	/**
     * constructor
     */
    //--------------------------------------------------------------------------
    public appBossAction_ConditionDamage(appChara owner)
	: base("condition_damage", Type.CONDITION_DAMAGE, owner)
	{
	}

    //--------------------------------------------------------------------------

    public static readonly string ANIM_FALL = "dizzy_fall";
    public static readonly string ANIM_LAND = "dizzy_land";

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
     * Update
     */
    //--------------------------------------------------------------------------
    public override void Update()
	{
        base.Update();

        _Dizzy_Update();
    }

	//--------------------------------------------------------------------------
	/**
     * 攻撃開始
     */
    //--------------------------------------------------------------------------
    protected virtual void _Dizzy_Begin()
    {
        // The first timed replay waits DIZZY_SE_TIME, unless the START branch plays the sound
        // sooner.
        m_DizzySE_Timer = DIZZY_SE_TIME;

        // Without a dedicated start animation, the damage animation plays and the loop phase
        // begins at once, so ResetDizzy runs here instead of at the end of START.
        if (m_Owner.HasAnim(appCharaAnim.DIZZY_START))
        {
            m_Owner.PlayAnim(appCharaAnim.DIZZY_START, 1.0f);
            m_Phase = (int)ProcessPhase.START;
        }
        else
        {
            m_Owner.PlayAnim(appCharaAnim.DAMAGE, 1.0f);
            m_Phase = (int)ProcessPhase.LOOP;

            if( boss != null )
            {
                boss.ResetDizzy(type);
            }
        }
    }

    //--------------------------------------------------------------------------
    /**
     * Dizzyタイマーの更新処理
     */
    //--------------------------------------------------------------------------
    protected void UpdateDizzyTimer()
    {
        m_DizzySE_Timer -= sysTimerManager.DeltaTime;
    }

    //--------------------------------------------------------------------------
    /**
     * DizzySE更新処理
     */
    //--------------------------------------------------------------------------
    protected void UpdateDizzySE()
    {
        // Replays only when the timer has run out and the sound is no longer playing, then
        // restarts the half-second wait. While the sound still plays, the timer stays at or below
        // zero and the check repeats on the next update.
        if( 0f >= m_DizzySE_Timer )
        {
            if( false == appSoundManager.instance.IsPlaySE(DIZZY_SE_NAME) )
            {
                appSoundManager.instance.PlaySE(DIZZY_SE_NAME);
                m_DizzySE_Timer = DIZZY_SE_TIME;
            }
        }
    }

    //--------------------------------------------------------------------------
    /**
     * 攻撃中
     */
    //--------------------------------------------------------------------------
    protected virtual void _Dizzy_Update()
    {
        switch( m_Phase )
        {
        // START ends with the start animation. Entering the loop resets the boss's dizzy state for
        // this action type.
        case (int)ProcessPhase.START:
            if (m_Owner.IsAnimEnd())
            {
                // リソース問題で、位置の都合上、ここで鳴らすしかないでそ…
                appSoundManager.instance.PlaySE(DIZZY_SE_NAME);

                // 状態異常待機開始
                m_Owner.PlayAnim(appCharaAnim.DIZZY_LOOP, 1.0f);
                m_Phase = (int)ProcessPhase.LOOP;

                if( boss != null )
                {
                    boss.ResetDizzy(type);
                }
            }
            break;
        case (int)ProcessPhase.LOOP:
            // ループ状態
            if( false == m_Owner.condition.HasType( m_ConditionType ) )
            {
                // 解除された
                m_Owner.PlayAnim(appCharaAnim.DIZZY_END, 1.0f);
                m_Phase = (int)ProcessPhase.END;

            }
            break;
        case (int)ProcessPhase.END:
            // 終了時の回転アニメ
            if( m_Owner.IsAnimEnd() ) {
                // Requested on each update once the end animation has finished.
                m_Owner.RequestAction(appBossAction.Type.NUT);
            }
            break;
        }

        // In this class the timer and the sound check run in every phase, including START and END.
        UpdateDizzyTimer();
        UpdateDizzySE();
    }

    //--------------------------------------------------------------------------
    /**
     * 攻撃終了
     */
    //--------------------------------------------------------------------------
    protected virtual void _Dizzy_End()
    {
        // Zeroing the timer and stopping the sound keeps the dizzy sound from carrying on past the
        // action.
        m_DizzySE_Timer = 0f;
        appSoundManager.instance.StopSE( DIZZY_SE_NAME );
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

        // The condition reaction cannot replace the DEAD or START actions. It also needs a work
        // value to read the condition type from.
        if( actionType == appBossAction.Type.DEAD ||
            actionType == appBossAction.Type.START )
        {
            return false;
        }

        if(GetWork() == null)
        {
            return false;
        }
        return true;
    }

    //--------------------------------------------------------------------------
    /**
     * ポーズ中にもアップデートするかどうか
     * @return true = する / false = しない
     */
    //--------------------------------------------------------------------------
    public override bool IsUpdatePause()
    {
        // This action does not update while the game is paused.
        return false;
    }

    //--------------------------------------------------------------------------
    /**
     * 開始時
     */
    //--------------------------------------------------------------------------
    public override void OnBegin()
	{
        base.OnBegin();

		// The work value is unboxed as an int and read as the condition type; IsActionChangeFrom
		// already rejects a null work value.
		m_ConditionType = (appCondition.Type)((int)GetWork());

        m_Phase = (int)ProcessPhase.START;

        m_Owner.ReleaseUiAttackCount();

        boss.IsConditionDamaged = true;

        _Dizzy_Begin();
	}

    //--------------------------------------------------------------------------
    /**
     * 終了時
     */
    //--------------------------------------------------------------------------
    public override void OnEnd()
    {
        base.OnEnd();

        _Dizzy_End();
    }

    //--------------------------------------------------------------------------
    /**
     * アクションの送信.
     */
    //--------------------------------------------------------------------------
    public override void SendAction()
    {
        // Sends the action type through the boss's dizzy sync rather than the generic action send.
        appCharaBoss.ConnectSyncDizzy(boss, (int)this.actionType);
    }
}
