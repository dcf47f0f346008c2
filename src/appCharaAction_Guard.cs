/*
 * Guard stance built on the attack action. With no attack parameter it plays DEFENCE and shows the
 * guard effect; with one, it plays that parameter's animation. Each update reads the operation
 * input and leaves for attack, backstep, jump, run or a guard-cancel attack, falling back to NUT
 * when a request is refused. Only GUARD input, or an ATTACK request that was refused, reaches the
 * knockback step. Nockback starts a knockback from outside, and CheckJustGuard reports whether a
 * check came within JUSTGUARD_TIME of the start.
 */
using UnityEngine;

public class appCharaAction_Guard : appCharaAction_Attack
{
    /// <summary>
    /// Set true by the first CheckJustGuard call inside JUSTGUARD_TIME and cleared only in OnBegin.
    /// </summary>
    private bool m_JustGuard;

    /// <summary>
    /// Knockback running during the guard; dropped when its Update returns false, and in OnEnd.
    /// </summary>
    private appCharaAction_Nockback.Execute m_Nockback;

    public appCharaAction_Guard( appChara owner )
    : base( "guard", appCharaAction.Type.GUARD, owner )
    {
        m_AttackId = "guard";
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

    public override void Update()
    {
        base.Update();

        appObject.OperationType operationType = m_Owner.element.GetOperationType();

        if ( appObjectUtil.IsAttack( operationType ) ||
             appObjectUtil.IsChargeAttack( operationType ) )
        {
            // If ATTACK is refused, the update skips the other input branches and goes on to the
            // knockback step.
            if ( m_Owner.RequestAction( appCharaAction.Type.ATTACK ) )
            {
                return;
            }
        }
        else if ( appObjectUtil.IsBackStep( operationType ) )
        {
            if ( !m_Owner.RequestAction( appCharaAction.Type.BACKSTEP ) )
            {
                m_Owner.RequestAction( appCharaAction.Type.NUT );
            }
            return;
        }
        else if ( operationType == appObject.OperationType.JUMP )
        {
            if ( !m_Owner.RequestAction( appCharaAction.Type.JUMP ) )
            {
                m_Owner.RequestAction( appCharaAction.Type.NUT );
            }
            return;
        }
        else if ( operationType == appObject.OperationType.NONE                 ||
                  operationType == appObject.OperationType.MOVE_RIGHT
                )
        {
            if ( !m_Owner.RequestAction( appCharaAction.Type.RUN ) )
            {
                m_Owner.RequestAction( appCharaAction.Type.NUT );
            }
            return;
        }else if( operationType == appObject.OperationType.STOP )
        {
            // ガード中のキャンセルでガードキャンセル表記不要
            m_Owner.SetOperationType( appObject.OperationType.ATTACK_1 );
            // STOP input is turned into ATTACK_1 before an attack is requested; NUT follows if no
            // attack is accepted.
            if ( !m_Owner.RequestAttackAction() )
            {
                m_Owner.RequestAction( appCharaAction.Type.NUT );
            }
            return;
            
        }else if( operationType == appObject.OperationType.GUARD ){

        }else
        {
            
            // Any other input ends the guard.
            m_Owner.RequestAction( appCharaAction.Type.NUT );
            return;
        }

        if ( m_Nockback != null )
        {
            if ( !m_Nockback.Update() )
            {
                m_Nockback = null;
            }
        }
    }

    public void Nockback( appCharaAction_Nockback.Execute.Mode mode )
    {
        // Allies with the ACTION_GUARD_NOKCBACK ability return before any new knockback is
        // created, so any knockback already running keeps going.
        if ( m_Owner.isAlly )
        {
            if ( m_Owner.ability.HasType( appAbility.Type.ACTION_GUARD_NOKCBACK ) )
            {
                return;
            }
        }


        // A new call replaces any knockback already running.
        m_Nockback = new appCharaAction_Nockback.Execute();
        m_Nockback.SetOwner( m_Owner );
        m_Nockback.SetMode( mode );
        m_Nockback.Begin();
    }

    public bool CheckJustGuard()
    {
        // If JUSTGUARD_TIME were 0.2, a check at 0.1 s would set the flag and a later check at 0.5
        // s would still return true.
        if ( GetTimer() < appCommonParam.JUSTGUARD_TIME )
        {
            m_JustGuard = true;
        }
        return m_JustGuard;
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

        // A guard cannot interrupt damage, knockback, blow, death or start.
        if ( ( actionType == appCharaAction.Type.DAMAGE ) ||
             ( actionType == appCharaAction.Type.NOCKBACK ) ||
             ( actionType == appCharaAction.Type.BLOW ) ||
             ( actionType == appCharaAction.Type.DEAD ) ||
             ( actionType == appCharaAction.Type.START ) )
        {
            return false;
        }

        // 地面に居ないと不可能
        if ( !m_Owner.IsFloorHitResult() )
        {
            return false;
        }

        return true;
    }

    protected override string GetBaseAttackId()
    {
        return null;
    }

    protected override bool PlayAttackAnm( appObject.AttackParam attackParam, bool combo )
    {
        // A missing animation is logged and reported as failure; otherwise the attack combo is
        // cleared before the animation plays.
        string anm = attackParam.param.anmName;
        if ( !m_Owner.HasAnim( anm ) )
        {
            appDebugMenu.LogError( "攻撃モーションが存在しません > " + m_Owner.GetId() + ": anm=" + anm );
            return false;
        }

        m_Owner.ClearAttackCombo();

        m_Owner.PlayAnim( anm, attackParam.param.speed );

        return true;
    }

    public override void OnNullAttackParam()
    {
        m_Owner.PlayAnim( appCharaAnim.DEFENCE, 1.0f );
        // The guard effect is created only if none exists, so repeated calls do not add more.
        if ( !m_Owner.HasEffect( appObject.Effect.GUARD ) )
        {
            m_Owner.CreateEffect_Guard( "eff_guard", null, m_Owner.GetDispDirc() );    }

        if ( m_Owner.HasGuardBuff() )
        {
            m_Owner.CreateEffect_Chance( "Eff_action_chance", null, m_Owner.GetDispDirc() );
        }

        m_Owner.ResetOperationTime();
    }


    public override void OnBegin()
    {
        base.OnBegin();

        m_JustGuard = false;
    }

    public override void OnEnd()
    {
        base.OnEnd();

        m_Nockback = null;
        // The guard and just-guard effects are both removed on exit, along with the knockback.
        m_Owner.RemovetEffect( appObject.Effect.GUARD );
        m_Owner.RemovetEffect( appObject.Effect.JUSTGUARD );
    }
}
