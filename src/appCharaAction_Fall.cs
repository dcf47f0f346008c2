/*
 * Falling and landing for a character. OnBegin starts in FALLING with JUMP_DOWN when airborne, or
 * directly in LANDING with JUMP_READY when already on the floor. Update moves from FALLING to
 * LANDING on the first floor hit, then to END with a NUT request once JUMP_READY finishes or
 * another animation has replaced it. Player characters that still allow a jump can switch to JUMP
 * from input, but IsActionChangeTo refuses JUMP during LANDING.
 */
using UnityEngine;


public class appCharaAction_Fall : appCharaAction
{
    private enum Phase
    {
        FALLING,
        LANDING,
        END,
    }

    /// <summary>
    /// Current stage; set in OnBegin and advanced only by Update.
    /// </summary>
    private Phase m_Phase;

    public appCharaAction_Fall( appChara owner )
    : base( "fall", appCharaAction.Type.FALL, owner )
    {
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
        if ( !m_Owner.IsOperationUpdate() ) return false;

        // Only player characters can turn jump input into a jump while falling; other owners
        // return false.
        appCharaPlayer player = m_Owner as appCharaPlayer;
        if( player != null )
        {
        
            bool isJumpEnabled = ( player != null ) ? player.IsEnableJump() : false;

            if ( isJumpEnabled && ( m_Owner.element.GetOperationType() == appObject.OperationType.JUMP ) )
            {
                // 遅入力状態の場合はジャンプ処理に移行
                if ( player != null && m_Owner.RequestAction( appCharaAction.Type.JUMP ) )
                {
                    return true;
                }
            }
        }
        return false;

    }

    public override void Update()
    {
        base.Update();

        switch ( m_Phase )
        {
        case Phase.FALLING:
            // A forward jump keeps its facing direction and jump forward speed, re-applied on
            // every falling frame.
            if ( m_Owner.IsForwardJump() )
            {
                // ジャンプ時の初速度に戻す
                m_Owner.SetMoveDirc( m_Owner.GetDispDirc() );
                m_Owner.SetFowardSpeed( m_Owner.GetForwardJumpPow() );
            }

            if ( m_Owner.IsFloorHitResult() )
            {
                // とりあえず適当不時着モーション
                if ( !m_Owner.IsActionPause() && m_Owner.IsDefaultLayer() )
                {
                    appSoundManager.instance.PlaySE( "charaLanding" );
                }

                // The landing effect is created only when HasJumpCombo is true.
                if ( m_Owner.HasJumpCombo() )
                {
                    m_Owner.CreateEffect( "Eff_jump_land", m_Owner.GetPosDrawOffset() );
                }

                m_Owner.PlayAnim( appCharaAnim.JUMP_READY );
                m_Phase = Phase.LANDING;
            }
            break;

        case Phase.LANDING:
            // Also moves on if something else has switched the animation away from JUMP_READY.
            if ( ( m_Owner.GetAnim() != appCharaAnim.JUMP_READY ) || m_Owner.IsAnimEnd() )
            {
                m_Phase = Phase.END;
                m_Owner.PlayAnim( appCharaAnim.NUT, 1.0f, true );
                m_Owner.RequestAction( appCharaAction.Type.NUT );
            }
            break;

        case Phase.END:
            // END does nothing and waits for the requested NUT action to take over.
            break;
        }
    }

    public override bool IsActionChangeTo( appCharaAction.Type actionType )
    {
        if ( !base.IsActionChangeTo( actionType ) )
        {
            return false;
        }

        // JUMP is refused during LANDING, so jump input must arrive before touchdown.
        if ( actionType == appCharaAction.Type.JUMP )
        {
            if ( m_Phase == Phase.LANDING )
            {
                return false;
            }
        }

        return true;
    }

    public override bool IsActionChangeFrom( appCharaAction.Type actionType )
    {
        if ( !base.IsActionChangeFrom( actionType ) )
        {
            return false;
        }

        // A fall cannot interrupt these actions, including a condition reaction.
        if ( ( actionType == appCharaAction.Type.ANGER             ) ||
             ( actionType == appCharaAction.Type.BACKSTEP          ) ||
             ( actionType == appCharaAction.Type.BLOW              ) ||
             ( actionType == appCharaAction.Type.NOCKBACK          ) ||
             ( actionType == appCharaAction.Type.DEAD              ) ||
             ( actionType == appCharaAction.Type.START             ) ||
             ( actionType == appCharaAction.Type.CONDITION_DAMAGE  ) )
        {
            return false;
        }

        return true;
    }

    public override bool IsUpdatePause()
    {
        return false;
    }


    public override void OnBegin()
    {
        base.OnBegin();

        if ( !m_Owner.IsFloorHitResult() )
        {
            m_Owner.PlayAnim( appCharaAnim.JUMP_DOWN, 1.0f );
            m_Phase = Phase.FALLING;
        }
        else
        {
            m_Owner.PlayAnim( appCharaAnim.JUMP_READY, 1.0f );
            m_Phase = Phase.LANDING;
        }

        m_Owner.SetIgnoreGrv( false );
        m_Owner.SetOperationType( appObject.OperationType.ATTACK_1 );

        m_Owner.ResetOperationTime();
    }

    public override void OnEnd()
    {
        base.OnEnd();
    }

    public override void SendAction()
    {
        // Sends the action type, the base layer position and whether the character faces right
        // (positive x) to the other receivers.
        appBattleEvent.instance.ObjectActionPosDirc( appBattleEvent.ReceiverGroup.OTHERS, m_Owner.elementBase, (int)this.actionType, m_Owner.GetBaseObjectLayerPos(), m_Owner.GetDispDirc().x > 0 ? true : false );
    }
}
