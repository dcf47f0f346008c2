/*
 * Death sequence for a character, run as a small state machine inside the action. OnBegin stores
 * the offset and scale, pushes the offset back by one on z and plays DEAD. It then enters begin
 * for a visible knock-away, or goes straight to wait when the character is hidden, not displayed
 * or sleeping. The begin state picks a fly-off direction away from the killer and sets launch
 * speeds. The main state moves and enlarges the body until it falls well below its starting ground
 * height, and the end state raises the OBJECT_DEAD gambit condition and destroys enemies before
 * wait holds hit stop.
 */
using UnityEngine;

public class appCharaAction_Dead : appCharaAction
{
    public enum Mode
    {
        NORMAL,
        CRASH,
    }

    /// <summary>
    /// Cycles through idle, clash, begin, main, end and wait; reset to idle in Initialize and to
    /// begin or wait in OnBegin.
    /// </summary>
    private sysStateMachine m_State = new sysStateMachine();
    private appAttackController.Param m_BoundAttack;

    private Vector3 m_Dirc = Vector3.zero;
    private float m_ForwardSpeed;
    private float m_UpperSpeed;
    /// <summary>
    /// Offset and scale at the moment of death, restored in OnEnd and used as the base for the
    /// clash and fly-off scale changes.
    /// </summary>
    private Vector3 m_KeepOffset = Vector3.zero;
    private Vector3 m_LocalScale = Vector3.one;
    /// <summary>
    /// Ground y under the owner at death; main ends once the top of the body falls more than 5
    /// below it.
    /// </summary>
    private float m_Height;
    private float m_Scale = 1.0f;

    public appCharaAction_Dead( appChara owner )
    : base( "dead", appCharaAction.Type.DEAD, owner )
    {
        m_Priority = 2;
    }
    public override bool Initialize( sysActionController controller )
    {
        if ( !base.Initialize( controller ) )
        {
            return false;
        }

        m_State.AddState( "idle",   null, StateIdle, null );
        m_State.AddState( "clash", this.StateClash_Begin, this.StateClash, this.StateClash_End );
        m_State.AddState( "begin",  null, StateBegin, null );
        m_State.AddState( "main",   null, StateMain, null );
        m_State.AddState( "end",    null, StateEnd, null );
        m_State.AddState( "wait",   null, StateWait, null );
        m_State.Reset( "idle" );

        return true;
    }

    public override void Release()
    {
        base.Release();
    }

    public override void Update()
    {
        base.Update();

        m_State.Update();
    }

    public override bool IsActionChangeTo( appCharaAction.Type actionType )
    {
        if ( !base.IsActionChangeTo( actionType ) )
        {
            return false;
        }

        // Once dead, the only accepted next action is REVIVE.
        if ( actionType != appCharaAction.Type.REVIVE )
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

        return true;
    }

    public override void OnBegin()
    {
        base.OnBegin();

        m_Height = m_Owner.GetGroundDownPos().y;

        m_Owner.SetActionPause( false );
        m_Owner.SetGambitPause( false );

        m_KeepOffset = m_Owner.GetOffset();
        m_LocalScale = m_Owner.GetScl();

        // 一応下げてみる
        Vector3 offset = m_KeepOffset;
        offset.z -= 1;
        m_Owner.SetOffset( offset );

        // 倒されたときの演出は無い
        if ( !m_Owner.isEnableDisp || !m_Owner.element.IsDisp() || m_Owner.element.IsOption( appObjectElement.OPTION_SLEEP ) )
        {
            // Hidden, undisplayed or sleeping characters skip the fly-off: the dead gambit
            // condition fires at once, enemies are destroyed, and the machine goes straight to
            // wait.
            m_Owner.UpdateGambitForce( appGambitCondition.Type.OBJECT_DEAD );
            if ( m_Owner.isEnemy )
            {
                m_Owner.element.Destroy();
            }
            m_State.Reset( "wait" );
        }
        else
        {
            m_State.Reset( "begin" );
        }

        // 空中移動しない
        m_Owner.SetAirFlying( false );

        // 死亡モーコンを再生
        m_Owner.PlayAnim( appCharaAnim.DEAD, 1.0f );

        m_Owner.ResetOperationTime();

        m_Owner.SetIgnoreGrv( false );
    }

    public override void OnEnd()
    {
        base.OnEnd();

        // オフセットを戻す
        m_Owner.SetOffset( m_KeepOffset );
        // サイズを戻す
        m_Owner.SetScl( m_LocalScale );
    }

    protected virtual void StateIdle( sysStateMachine state )
    {
    }

    protected virtual void StateClash_Begin( sysStateMachine state )
    {
        // Freezes the animation and starts a random shake and a spring shake for 0.2 s, sized by
        // body radius; StateClash waits for the shaking to stop.
        float time = 0.2f;
        float power = m_Owner.GetBodyRadius() * 1.0f;

        if ( m_Owner.animation != null )
        {
            m_Owner.animation.SetSpeed( 0.0f );
        }

        m_Owner.shaker.Reset();
        m_Owner.shaker.Shake( sysShaker.Type.RANDOM, Random.Range( -65535, 65535 ), time, new Vector3( power, power, 0.0f ), Vector3.zero, new Vector3( 1.0f, 1.0f, 0.0f ), 0.995f );
        m_Owner.shaker.Shake( sysShaker.Type.SPRING, Random.Range( -65535, 65535 ), time, new Vector3( power, power, 0.0f ), Vector3.zero, new Vector3( 1.0f, 1.0f, 0.0f ), 0.990f );
    }

    protected virtual void StateClash( sysStateMachine state )
    {
        float speed = 0.2f;
        // Cosine over the 0.2 s window: the scale offset runs from +0.25 at t=0 to 0 at 0.1 s and
        // to -0.25 at 0.2 s.
        float slow = state.time / speed;
        float param = Mathf.Cos( slow * 180.0f * Mathf.Deg2Rad ) * 0.25f;

        m_Owner.SetScl( m_LocalScale + new Vector3( param, param, param ) );
        m_Owner.SetMoveVct( Vector3.zero );

        if ( !m_Owner.shaker.isShaking )
        {
            state.RequestState( "begin" );
        }
    }

    protected virtual void StateClash_End( sysStateMachine state )
    {
        if ( m_Owner.animation != null )
        {
            m_Owner.animation.SetSpeed( 1.0f );
        }

        // Animation speed and scale are restored on leaving clash, whichever state follows.
        m_Owner.SetScl( m_LocalScale );
    }

    protected virtual void StateBegin( sysStateMachine state )
    {
        appObject sender = m_Owner.GetDeadSender();

        // 倒された際は吹っ飛ぶような挙動を行う
        if ( sender != null )
        {
            // 攻撃者の方向に対して逆へ吹っ飛ばす
            m_Dirc = ( sender.GetPos().x < m_Owner.GetPos().x ) ? Vector3.right : Vector3.left;

            bool is_bound_on = false;

            if ( is_bound_on && m_BoundAttack == null )
            {
                appAttackParam.Attack attackParam = new appAttackParam.Attack( "bound" );
                attackParam.damage.dmgSe = appAttackParam.SeType.REFLECT;
                attackParam.damage.hitStop = 00;
                attackParam.damage.hitStopEn = 10;
    
                appAttackHit hit = new appAttackHit();
    
                sysHitObjectSphere2D sphere = new sysHitObjectSphere2D();
                sphere.Initialize( m_Owner.GetObjectLayer().hitController, "body", sender.elementBase );
                sphere.SetOffset( m_Owner.GetBodyOffset() );
                sphere.SetRadius( m_Owner.GetBodyRadius() );
                // キャスト
                hit.Add( sphere );

                hit.SetCategory( sender.elementBase.GetHitCategoryAttack() );
                hit.ClearMask();
                hit.AddMask( sender.elementBase.GetHitMaskAttack() );

                hit.SetHitEnableAll( false );
    
                m_BoundAttack = appAttackController.instance.Add( m_Owner, sender, hit, attackParam, 0.02f );
                m_BoundAttack.callback = ( appAttackController.Param param, sysHitController.Result result ) =>
                {
                    param.owner.RequestActionForce( appCharaAction.Type.DEAD, appCharaAction_Dead.Mode.CRASH );
                    return true;
                };
            }
        }
        else
        {
            // Without a sender, the body flies opposite its current facing.
            m_Dirc = m_Owner.GetDispDirc() * -1.0f;
        }

        // Faces against the fly direction, which is toward the sender when there is one.
        m_Owner.SetDispDirc( m_Dirc * -1.0f );

        // Both speeds are 15 scaled by a random factor in 0.8–1.0, giving 12 to 15.
        m_ForwardSpeed = 15.0f * m_Owner.Random.Range( 0.8f, 1.0f );
        m_UpperSpeed = 15.0f * m_Owner.Random.Range( 0.8f, 1.0f );

        m_Owner.SetUpperSpeed( m_UpperSpeed );
        // Wall and floor checks are switched off so the body is not stopped while it falls below
        // m_Height.
        m_Owner.SetHitCheckWall( false );
        m_Owner.SetHitCheckFloor( false );

        if ( m_Owner.IsDefaultLayer() )
        {
            m_Owner.PlayVOICE( appObject.Sound.VOICE_DMG );
            
        }

        state.RequestState( "main" );
    }

    protected virtual void StateMain( sysStateMachine state )
    {

        // Example: with ground at 0, main ends once position y plus body height drops below -5.
        if ( m_Owner.GetPos().y + m_Owner.GetBodyHeight() < m_Height - 5.0f )
        {
            state.RequestState( "end" );
        }

        m_Owner.SetFowardSpeed( m_ForwardSpeed );
        m_Owner.SetMoveDirc( m_Dirc );
        // m_Scale starts at 1, so Min clamps it to 0.5 on the first frame and the body stays 0.5
        // larger than the stored scale.
        m_Scale = Mathf.Min( 0.5f, m_Scale + 2.0f * sysTimerManager.DeltaTime );
        m_Owner.SetScl( m_LocalScale + new Vector3( m_Scale, m_Scale, m_Scale ) );
    }

    protected virtual void StateEnd( sysStateMachine state )
    {
        if ( m_BoundAttack != null )
        {
            m_BoundAttack.Exit();
            m_BoundAttack = null;
        }

        // 倒されたことをギミックへ
        m_Owner.UpdateGambitForce( appGambitCondition.Type.OBJECT_DEAD );

        // オブジェクト側の処理などはこちらで行う
        if ( m_Owner.isEnemy )
        {
            // Only enemies are destroyed; other characters stay in wait, where REVIVE is the only
            // action that can take over.
            m_Owner.element.Destroy();
        }

        state.Reset( "wait" );
    }

    protected virtual void StateWait( sysStateMachine state )
    {
        // Hit stop is applied again on every frame of waiting.
        m_Owner.SetHitStop( 1 );
    }
}
