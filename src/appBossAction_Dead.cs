/*
 * Plays out a boss's defeat or escape as a phase machine that advances once per update. OnBegin
 * gives the local team's players brief invincibility, disables the boss's hits and wall checks,
 * reads whether it escapes, and pushes camera focus; owners that are not appCharaBoss are
 * destroyed right away. Update moves from a camera step, through an optional backward sequence for
 * escapes, into the dead, escape or dash-out animation, and drops items once slow motion is over.
 * ChangePhaseEnd pops the focus and reports the death to the gambit system. Escaping bosses
 * destroy their element once the END phase is reached.
 */
using UnityEngine;
using System;

public class appBossAction_Dead : appBossAction
{
    //--------------------------------------------------------------------------
    /** フェーズ */
	//--------------------------------------------------------------------------

    protected enum PROC_ID
    {
        START_CAMERA_ACT,   //!< カメラアクト開始
        WAIT_CAMERA_ACT,    //!< カメラアクト終了待機
        FALL_START,         //!< 落下状態開始
        FALL_END,           //!< 落下状態終了
        LAND_START,         //!< 着地アニメ(状態)開始
        LAND_END,           //!< 着地アニメ(状態)終了
        BACKWARD_START,     //!< 吸い込まれアニメ(ドラゴンクレスト)
        BACKWARD_END,       //!< 吸い込まれアニメ終了
        START_ENTRY_ANM,    //!< エントリ(撤退)アニメ開始
        WAIT_ENTRY_ANM,     //!< エントリ(撤退)アニメ終了
        WAIT_MOVE_OUT,      //!< 退場アニメ終了
        END,                //!< 終了
    }

    /// <summary>
    /// Starts at START_CAMERA_ACT, the enum's default value.
    /// </summary>
    protected PROC_ID m_Phase;
    /// <summary>
    /// True when the boss escapes but has no escape animation, so it dashes off the stage instead.
    /// </summary>
    protected bool m_IsMoveOut = false;
	protected bool m_IsEscape = false;
    /// <summary>
    /// Guards DropProc so items drop at most once per OnBegin.
    /// </summary>
    protected bool m_IsDropped = false;
    /// <summary>
    /// Set when the escape entry animation starts, and exposed through isProcEscape.
    /// </summary>
    protected bool m_IsStartEscape = false;

    //--------------------------------------------------------------------------
    /** 処理中 */
    //--------------------------------------------------------------------------
    public bool isProcEnd
    {
        get
        {
            return m_Phase == PROC_ID.END;
        }
    }
    public bool isProcEscape
    {
        get
        {
            return m_IsStartEscape;
        }
    }

    //--------------------------------------------------------------------------
    /**
     * コンストラクタ
     * @param owner オーナー
     */
    //--------------------------------------------------------------------------
    public appBossAction_Dead(appChara owner) : base( "dead", Type.DEAD, owner)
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
        if(!base.Initialize(controller) )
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

    //--------------------------------------------------------------------------
    /**
     * 死亡時に再生するアニメ名を取得する
     */
    //--------------------------------------------------------------------------
    protected string GetDeadAnimName() 
    {
        appChara owner = m_Owner;
        // Group bosses that are not normal bosses use "dead". Other bosses use "killed" when they
        // have it and fall back to "bomb".
        if( owner is appCharaBossActGrp && !boss.isNormalBoss ) {
            return "dead";
        }
        
        if( m_Owner.HasAnim("killed") ) {
            return "killed";
        }
        
        return "bomb";
    }

    //--------------------------------------------------------------------------
    /**
     * 更新
     */
    //--------------------------------------------------------------------------
    public override void Update()
    {
        base.Update();

        switch( m_Phase )
        {
        case PROC_ID.START_CAMERA_ACT:
            // The camera step only advances the phase on the next update.
            m_Phase = PROC_ID.WAIT_CAMERA_ACT;
            break;
        case PROC_ID.WAIT_CAMERA_ACT:
            // Escapes first play the dizzy start and end animations and try the item drop before
            // the exit animation.
            if (m_IsEscape == true)
            {
                m_Phase = PROC_ID.BACKWARD_START;
                boss.PlayAnim("dizzy_start");
                DropProc();
            }
            else
            {
                m_Phase = PROC_ID.START_ENTRY_ANM;
            }
            break;
        case PROC_ID.BACKWARD_START:
            if( boss.IsAnimEnd() )
            {
                m_Phase = PROC_ID.BACKWARD_END;
                boss.PlayAnim("dizzy_end");
            }
            break;
        case PROC_ID.BACKWARD_END:
            if (boss.IsAnimEnd() == true)
            {
                m_Phase = PROC_ID.START_ENTRY_ANM;
            }
            break;
        case PROC_ID.START_ENTRY_ANM:
            if( m_IsEscape )
            {
                m_IsStartEscape = true;

                // 子エレメントを死亡させる
                appTeamManager.localTeam.stageSetting.GetCurrentArea().CallElement( delegate( appObjectElement o ){
                    // Only living elements are touched. Each is set to zero life and marked so it
                    // drops nothing.
                    if( o.isAlive ){
                        o.SetLife( 0.0f, true );
                        o.SetOption( appObjectElement.OPTION_DROPDISABLE );
                    }
                });
            }
            // Castle bosses are not made visible. The branch below sets the next phase for every
            // owner.
            if( !( m_Owner is appCharaBossCastle ) )
            {
                m_Owner.SetDisp( true );
                m_Phase = PROC_ID.WAIT_ENTRY_ANM;
            }
            if( m_Owner.elementBase.IsOption( appObjectElement.OPTION_ESCAPE ) )
            {
                // Without an escape animation, the boss dashes and WAIT_MOVE_OUT carries it off
                // the stage.
                if( m_IsMoveOut )
                {
                    m_Owner.PlayAnim( "dash", 1.0f, true );
                    m_Phase = PROC_ID.WAIT_MOVE_OUT;
                }
                else
                {
                    m_Owner.PlayAnim( "escape" );
                    m_Phase = PROC_ID.WAIT_ENTRY_ANM;
                }
            }
            else
            {
                m_Owner.PlayAnim(GetDeadAnimName());
                m_Phase = PROC_ID.WAIT_ENTRY_ANM;
            }
	        break;
        case PROC_ID.WAIT_ENTRY_ANM:
            // Bosses that are not escaping retry the drop on every update here until it succeeds.
            if( !m_IsEscape ) DropProc();
            
            bool animEnd = false;
            // Castle bosses do not wait for an animation.
            if( m_Owner is appCharaBossCastle ) animEnd = true;
            else if( m_Owner.IsAnimEnd() ) animEnd = true;

			if( animEnd )
            {
                ChangePhaseEnd();
            }
			break;
        case PROC_ID.WAIT_MOVE_OUT:
            if( !m_IsEscape )
            {
                DropProc();
            }
            
            bool l_IsEnd = false;
            if( m_Owner is appCharaBossCastle )
            {
                l_IsEnd = true;
            }
            else
            {
                // On each update the boss faces and moves right at the BOSS_ESCAPE_SPEED value
                // from the shared value list.
                m_Owner.SetDispDircRight();
                m_Owner.SetMoveDircRight();
                m_Owner.SetFowardSpeed( appCommon.instance.valueList.GetFieldFloat("BOSS_ESCAPE_SPEED") );

                appStageSetting setting = m_Owner.element.GetStageSetting();
                if( setting != null )
                {
                    float l_X = m_Owner.GetBaseObjectLayerPos().x;
                    float l_Radius = m_Owner.GetBodyRadius();

                    float l_Left = setting.GetMostLeftPos();
                    float l_Right = setting.GetRightPos() + 5f; //固定配置物は遠景ギリギリに置かれるので、若干誤差を入れる
                    // Ends once the body's left edge reaches the stage's leftmost position, or its
                    // right edge reaches the right position plus 5. Example: x 20, radius 3, right
                    // 16 gives 23 >= 21, so the move-out ends.
                    if( l_X - l_Radius <= l_Left || l_X + l_Radius >= l_Right )
                    {
                        l_IsEnd = true;
                    }
                }
            }

            if( l_IsEnd )
            {
                ChangePhaseEnd();
            }
            break;
        case PROC_ID.END:
            if( m_Owner.elementBase.IsOption( appObjectElement.OPTION_ESCAPE ) ) {
                // Runs on every update in END. Only escaping bosses remove their element; defeated
                // ones stay in this phase.
                m_Owner.element.Destroy();
            }
            break;
        }
    }

    protected virtual void ChangePhaseEnd()
    {
        // Pops the camera focus pushed in OnBegin. Subclasses can override this method to add
        // their own end steps.
        m_Phase = PROC_ID.END;
        m_Owner.UpdateGambitForce( appGambitCondition.Type.OBJECT_DEAD );

        if( boss != null )
        {
            boss.CameraPopFocus();
        }
    }

    //--------------------------------------------------------------------------
    /**
     * 遅延ドロップアイテム処理
     */
    //--------------------------------------------------------------------------
    protected void DropProc()
    {
        DropProc(false);
    }
    protected void DropProc(bool force)
    {
        // Drops happen only for an owner on the default layer, and only once.
        if( !m_Owner.IsDefaultLayer() ) return;
        if( m_IsDropped ) return;
        
        // isSlow is true when slow motion is not active, so an unforced drop waits until slow
        // motion ends.
        bool isSlow = !sysTimerManager.isActiveSlow;
        
        //強制処理、もしくはスローが解除されていたら
        //スロー状態の場合は無視して、すでに通過していた場合だけドロップさせる
        if( force || isSlow ) {
            m_Owner.CreateDropItem( appCommonParam.DropType.DEAD );
            m_IsDropped = true;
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
    public override void OnBegin()
    {
		base.OnBegin();

        m_IsDropped = false;

        if( appTeamManager.localTeam != null )
        {
            appTeamManager.localTeam.CallPlayerObject( delegate( appObject obj ) {
                // Every local player object receives 10 of invincibility, in the unit that
                // SetInvin uses.
                obj.SetInvin( 10.0f );
            });
        }
        
        appCharaBoss charaBoss = m_Owner as appCharaBoss;
        if( charaBoss != null )
        {
			if (!m_Owner.element.IsOption(appObjectElement.OPTION_NOT_BOSS)) 
            {
				appTeam team = m_Owner.GetTeam ();
				if (team != null && m_Owner.IsDefaultLayer ()) 
                {
                    // Only the local leader pauses the battle and sends the escape checkpoint with
                    // the current timer. For bosses that do not escape, the leader plays the
                    // appear sound instead.
                    if( appTeamManager.localPlayer.IsLeader() )
                    {
                        if( m_Owner.element.IsOption( appObjectElement.OPTION_ESCAPE ) )
                        {
                            appCommon.instance.battleInfo.isPause = true;
                            float time = (float)appCommon.instance.battleInfo.timer;
                            appBattleEvent.instance.CheckPointBossEscape( appBattleEvent.ReceiverGroup.OTHERS, m_Owner.elementBase, time );
                        }
					
                        if( !m_Owner.elementBase.IsOption( appObjectElement.OPTION_ESCAPE ) )
                        {
                            appSoundManager.instance.PlaySE ("bossAppear");
                        }
                    }
				}
			}

            m_Owner.SetDamageHitEnable( false );
            m_Owner.SetHitCheckWall( false );
            // Escape and move-out are decided once here, and they steer the Update phases.
            m_IsEscape = m_Owner.elementBase.IsOption( appObjectElement.OPTION_ESCAPE );
            m_IsMoveOut = ( m_Owner.elementBase.IsOption( appObjectElement.OPTION_ESCAPE ) && !m_Owner.HasAnim("escape") );

            if( m_Owner.element.IsLastArea() )
            {
                // Last-area deaths report this gambit update now, and again in ChangePhaseEnd.
                m_Owner.UpdateGambitForce( appGambitCondition.Type.OBJECT_DEAD ); //最終エリア専用　＝１匹目のボス対象
            }
            
            if( charaBoss != null )
            {
                charaBoss.CameraPushFocus();
            }
        }
        else
        {
            // Owners that are not bosses skip the phase setup and are destroyed immediately.
            m_Owner.UpdateGambitForce( appGambitCondition.Type.OBJECT_DEAD );
            m_Owner.element.Destroy();
        }

    }
    //--------------------------------------------------------------------------
    /**
     * 終了処理
     */
    //--------------------------------------------------------------------------
    public override void OnEnd()
    {
		base.OnEnd();
    }

}
