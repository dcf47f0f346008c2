/*
 * Makes a boss jump in a ballistic arc. OnBegin derives the forward and upward launch speeds from
 * the work parameters and gravity, then either plays a ready animation or launches at once. Update
 * moves READY to UP when the ready animation ends, UP to FALL when upward speed stops being
 * positive, and FALL to END on floor contact, after which the neutral action is requested. Forward
 * speed is reapplied on every airborne update, to the right for allies and to the left otherwise.
 * SendAction shares the boss's position and facing with other players.
 */
using UnityEngine;
using System;

//==============================================================================
/**
 * appBossAction_Jump
 *
 * ジャンプ
 *
 */
//==============================================================================
public class appBossAction_Jump : appBossAction
{
    //--------------------------------------------------------------------------
    /** フェーズ */
    //--------------------------------------------------------------------------
    private enum Phase
    { 
        READY,      // 構え中
        UP,         // 上昇中
        FALL,       // 下降中
        END,        // 終了
    }
    
    /// <summary>
    /// OnBegin sets this only when a ready animation exists; otherwise StartJump sets it to UP.
    /// </summary>
    private Phase m_Phase;
    
    private float m_FowardSpeed = 0f;
    /// <summary>
    /// Not reset in OnBegin, so without jump parameters the value from an earlier jump, initially
    /// 0, is used.
    /// </summary>
    private float m_UpperSpeed = 0f;
    
    //--------------------------------------------------------------------------
    /**
     * コンストラクタ
     * @param owner オーナー
     */
    //--------------------------------------------------------------------------
    public appBossAction_Jump(appChara owner) : base("jump", Type.JUMP, owner)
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
        case Phase.READY:
            if( m_Owner.IsAnimEnd() )
            {
                StartJump();
            }
            break;
        case Phase.UP:
            SetFowardSpeed();
            
            // The peak is reached once upward speed is zero or negative, and the fall animation
            // starts there.
            if(m_Owner.GetUpperSpeed() <= 0f){
                m_Owner.PlayAnim( appCharaAnim.JUMP_DOWN );
                m_Phase = Phase.FALL;
            }
            break;
        case Phase.FALL:
            SetFowardSpeed();
            
            if( m_Owner.IsFloorHitResult() ) {
                m_Phase = Phase.END;
            }
            break;
        case Phase.END:
            // Requested on each update while in END.
            boss.RequestActionNeutral();
            break;
        }
    }
    
    private void StartJump()
    {
        // Plays the "_loop" variant of the action's animation only when the owner has it. The
        // upward speed is set either way.
        if( m_Owner.HasAnim( m_AnmName+"_loop" ) ) 
        {
            m_Owner.PlayAnim( m_AnmName+"_loop" );
        }
        m_Owner.SetUpperSpeed( m_UpperSpeed );
        m_Phase = Phase.UP;
    }

    private void SetFowardSpeed()
    {
        // Allies move right and others move left, whatever the current facing.
        if( m_Owner.isAlly )
        {
            m_Owner.SetMoveDircRight();
        }
        else
        {
            m_Owner.SetMoveDircLeft();
        }

        // Reapplied on each airborne update so the forward speed holds through the whole arc.
        m_Owner.SetFowardSpeed( m_FowardSpeed );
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

        // Default forward speed used when no jump parameters are supplied.
        m_FowardSpeed = 3f;

        appBossActionWorkInfo workInfo = GetWork() as appBossActionWorkInfo;
        if( workInfo != null )
        {
            appBossActionWorkInfoParam.JumpParam actParam = workInfo.actParam as appBossActionWorkInfoParam.JumpParam;
            if( actParam != null && actParam.jumpParam != null )
            {
                // Launch velocity is computed from the positive gravity magnitude. Its x becomes
                // the forward speed and its y the upward speed.
                Vector2 initVelocity = actParam.jumpParam.GetJumpInitVel(Mathf.Abs(appObject.GRAVITY));

                m_FowardSpeed = initVelocity.x;
                m_UpperSpeed = initVelocity.y;
            }
        }

        if( m_Owner.HasAnim( m_AnmName ) ) 
        {
            m_Owner.PlayAnim( m_AnmName );
            m_Phase = Phase.READY;
        }
        else{
            StartJump();
        }
        
        // The dash effect is created once on begin, whether or not a ready animation plays.
        m_Owner.CreateEffect_Dash( "eff_dashA", null, Vector3.down );
    }

    //--------------------------------------------------------------------------
    /**
     * 終了時
     */
    //--------------------------------------------------------------------------
    public override void OnEnd()
    {
        base.OnEnd();
    }

    //--------------------------------------------------------------------------
    /**
     * アクション設定
     */
    //--------------------------------------------------------------------------
    public override void SendAction()
    {
        // Facing is sent as true when the display direction's x is positive.
        appBattleEvent.instance.ObjectActionPosDirc(
                                    appBattleEvent.ReceiverGroup.OTHERS,
                                    m_Owner.elementBase, (int)actionType,
                                    m_Owner.GetBaseObjectLayerPos(),
                                    m_Owner.GetDispDirc().x > 0f ? true : false);
    }
}
