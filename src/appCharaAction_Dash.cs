/*
 * Dash run built on the run action, using the dash attack's animation, or DASH, or RUN. OnBegin
 * sets up the dash attack activation, full acceleration and the dash effect before base.OnBegin
 * runs. Each update, an ally at group position 0 ends the dash by timer, while any other character
 * ends it when the group's top object stops dashing. On ending, it hands over to RUN at full
 * acceleration, or resets acceleration and drops to NUT. Guard, backstep and jump input can
 * interrupt it at any time.
 */
using UnityEngine;

public class appCharaAction_Dash : appCharaAction_Run
{
    protected appObject.AttackParam m_AttackParam;
    /// <summary>
    /// Seconds during which an attack target has been ahead. Reset in OnBegin; the leader ends the
    /// dash once this passes 0.5.
    /// </summary>
    protected float m_AttackTime;

    public appCharaAction_Dash( appChara owner )
    : base( "dash", appCharaAction.Type.DASH, owner )
    {
        m_AnimId = appCharaAnim.DASH;
    }

    public override bool Initialize( sysActionController controller )
    {
        if ( !base.Initialize( controller ) )
        {
            return false;
        }

        return true;
    }

    public override void Release()
    {
        base.Release();
    }

    public override bool UpdateOperation()
    {
        appObject.OperationType operationType = m_Owner.element.GetOperationType();

        if ( operationType == appObject.OperationType.GUARD )
        {
            if ( m_Owner.RequestAction( appCharaAction.Type.GUARD ) )
            {
                return true;
            }
        }
        else if ( appObjectUtil.IsBackStep( operationType ) )
        {
            if ( m_Owner.RequestAction( appCharaAction.Type.BACKSTEP ) )
            {
                return true;
            }
        }
        else if ( operationType == appObject.OperationType.JUMP )
        {
            if ( m_Owner.RequestAction( appCharaAction.Type.JUMP ) )
            {
                return true;
            }
        }

        return false;

    }

    public override void Update()
    {
        base.Update();
    
        bool isEnd = false;
    
        // 攻撃出来ない場合を配慮して時間管理。
        int index = -1;
        // Non-allies keep index -1 and so take the follower branch below.
        if ( m_Owner.isAlly )
        {
            index = m_Owner.GetPlayer().GetGroupPosIndex( m_Owner.element );
        }

        if ( index == 0 )
        {
            // The leader ends after DASH_TIME seconds of action time, or after more than 0.5 s of
            // accumulated attack-target time.
            if ( GetTimer() > appCommonParam.DASH_TIME ||
                 m_AttackTime > 0.5f )
            {
                isEnd = true;
            }

        }
        else
        {
            appObject top = m_Owner.GetPlayer().GetGroupTopObject();
            // When there is no top object, a follower does not end the dash here.
            if ( top != null )
            {
                if ( !top.IsAction( appCharaAction.Type.DASH ) )
                {
                    isEnd = true;
                }
            }
        }

        if ( isEnd )
        {
            appObject.OperationType operationType = m_Owner.element.GetOperationType();
            // Keeps running only while the input is right-move or none and RUN is accepted;
            // otherwise acceleration is reset and NUT is requested.
            if ( ( operationType == appObject.OperationType.MOVE_RIGHT ) ||
                 ( operationType == appObject.OperationType.NONE ) )
            {
                if ( m_Owner.RequestAction( appCharaAction.Type.RUN ) )
                {
                    m_Owner.Accel( appObject.ACCEL_MAX );
                } else
                {
                    m_Owner.ResetAccel();
                    m_Owner.RequestAction( appCharaAction.Type.NUT );
                }
            } else
            {
                m_Owner.ResetAccel();
                m_Owner.RequestAction( appCharaAction.Type.NUT );
            }
        }
    }

    /// <summary>
    /// Manual attack input never starts an attack during the dash.
    /// </summary>
    protected override bool UpdateAttack( appObject.OperationType operationType, int posIndex )
    {
        return false;
    }

    protected override bool UpdateAttackAuto( appObject.OperationType operationType, int posIndex )
    {
        // Only accumulates time while a target is found in the facing direction.
        if( m_Owner.IsAttackTarget( m_Owner.IsDispDircRight() ) ){
            m_AttackTime += sysTimerManager.DeltaTime;
            return true;
        }
        return false;
    }

    public override void UpdateSpeed( float speed )
    {
        // Scales base move speed by the given factor and by the owner's current acceleration, so
        // the ACCEL_MAX set in OnBegin applies from the first frame.
        float setSpeed = m_Owner.GetMoveSpeed() * speed * m_Owner.Accel();
        m_Owner.SetFowardSpeed( setSpeed );
    }


    public override bool IsActionChangeTo( appCharaAction.Type actionType )
    {
        if ( !base.IsActionChangeTo( actionType ) )
        {
            return false;
        }

        return true;
    }

    public override bool IsActionChangeFrom( appCharaAction.Type actionType )
    {
        if ( !base.IsActionChangeFrom( actionType ) )
        {
            return false;
        }

        // Not available in air mode, or when no dash attack parameter exists.
        if ( m_Owner.isAirMode )
        {
            return false;
        }


        if ( !IsAttackParam( "dash" ) )
        {
            return false;
        }

        return true;
    }

    protected override bool IsCancelCheck(){
        // Cancel is reported on a wall hit, on a target ahead, or when IsMoveForward(0.25f) fails.
        if( m_Owner.IsWallHitResult() ){
            return true;
        }
        if( m_Owner.IsAttackTarget( true ) ){
            return true;
        }
        if( !IsMoveForward( 0.25f ) ){
            return true;
        }
        return false;
    }

    public override void OnBegin()
    {
        m_Owner.SetAttackActivate( "dash_attack" );

        m_Owner.Accel( appObject.ACCEL_MAX );

        // The animation is chosen before base.OnBegin runs: the dash attack's animation if a
        // parameter exists, otherwise DASH, otherwise RUN.
        m_AttackParam = SetAttackInfo( appObject.DamageType.DASH, "dash" );
        if ( m_AttackParam != null )
        {
            m_AnimId = m_AttackParam.param.anmName;
        }
        else
        {
            if ( m_Owner.HasAnim( appCharaAnim.DASH ) )
            {
                m_AnimId = appCharaAnim.DASH;
            }
            else
            {
                m_AnimId = appCharaAnim.RUN;
            }
        }

        base.OnBegin();

        m_AttackTime = 0.0f;
        m_Owner.CreateEffect_Dash( "eff_dashA", null, Vector3.left );
        m_Owner.SetDashAttack( false );
    }
    
    public override void OnEnd()
    {
        base.OnEnd();

        // Restores the attack activation that OnBegin replaced with dash_attack.
        m_Owner.SetDefaultAttackActivate();
    }
}
