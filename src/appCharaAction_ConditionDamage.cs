/*
 * Plays a status-condition reaction on a character, choosing the behaviour from the condition type
 * held in the action's work value. OnBegin reads that type into m_ConditionType and calls the
 * matching Begin helper, Update calls the matching Update helper each frame, and OnEnd calls the
 * matching End helper, so all three hooks use the same type. Shock and freeze request NUT as soon
 * as the owner's condition list no longer holds the type, while dizzy first steps through start,
 * loop and end animation phases. Any other condition type falls through every switch and does
 * nothing.
 */
using UnityEngine;

public class appCharaAction_ConditionDamage : appCharaAction
{
    protected appCondition.Type m_ConditionType;
    /// <summary>
    /// Dizzy animation stage: 0 waits for DIZZY_START to finish, 10 holds until the condition
    /// clears, and 20 waits for DIZZY_END before leaving.
    /// </summary>
    protected int m_Phase;

    public appCharaAction_ConditionDamage( appChara owner )
    : base( "condition_damage", appCharaAction.Type.CONDITION_DAMAGE, owner )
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

    public override void Update()
    {
        base.Update();

        switch ( m_ConditionType )
        {
        case appCondition.Type.SHOCK:
            _Shock_Update();
            break;

        case appCondition.Type.FREEZE:
            _Freeze_Update();
            break;
        
        case appCondition.Type.DIZZY:
            _Dizzy_Update();
            break;
        }
    }

    // 感電
    protected virtual void _Shock_Begin()
    {
        // Calls PlayAnim only when the damage animation is not already the current one.
        if ( m_Owner.GetAnim() != appCharaAnim.DAMAGE )
        {
            m_Owner.PlayAnim( appCharaAnim.DAMAGE, 1.0f );
        }
        // 震えさせる
        m_Owner.shaker.Reset();
        // Clears any earlier shake, locks the shaker and starts a random horizontal shake with a
        // fixed x amplitude; _Shock_End resets the shaker again.
        m_Owner.shaker.SetLock( true );
        m_Owner.shaker.ShakeX( sysShaker.Type.RANDOM, Random.Range( -65535, 65535 ), 0.0f, new Vector3( 0.1f, 0.0f, 0.0f ), 1.0f );

        // The shader switch is set only for allies, and _Shock_End clears it under the same check.
        if ( m_Owner.isAlly )
        {
            // 直接シェーダを変更するよりもシェーダの挙動を変更させたほうが品質の高い演出が作れそうだな。
            m_Owner.SetShaderValue( "_palsy_switch", true );
        }
    }

    protected virtual void _Shock_Update()
    {
        if ( !m_Owner.condition.HasType( m_ConditionType ) )
        {
            m_Owner.RequestAction( appCharaAction.Type.NUT );
        }
    }

    protected virtual void _Shock_End()
    {
        m_Owner.shaker.Reset();

        if ( m_Owner.isAlly )
        {
            // 直接シェーダを変更するよりもシェーダの挙動を変更させたほうが品質の高い演出が作れそうだな。
            m_Owner.SetShaderValue( "_palsy_switch", false );
        }
    }


    // 凍結
    protected virtual void _Freeze_Begin()
    {
        if ( m_Owner.GetAnim() != appCharaAnim.DAMAGE )
        {
            m_Owner.PlayAnim( appCharaAnim.DAMAGE, 1.0f );
        }

        // Tints the body through the _condition_color shader value; _Freeze_End writes a different
        // fixed colour back.
        m_Owner.SetShaderColor( "_condition_color", sysHelper.Color( 54, 205, 255 ) );
    }

    protected virtual void _Freeze_Update()
    {
        // 50%速
        m_Owner.SetHitStop( 2 );

        // Hit stop has already been applied for this frame before the exit check runs.
        if ( !m_Owner.condition.HasType( m_ConditionType ) )
        {
            m_Owner.RequestAction( appCharaAction.Type.NUT );
        }
    }

    protected virtual void _Freeze_End()
    {
        m_Owner.SetShaderColor( "_condition_color", sysHelper.Color( 128, 128, 128 ) );
    }

    // 目が回る
    protected virtual void _Dizzy_Begin()
    {
        // Characters without a DIZZY_START clip go straight to phase 10 with the damage animation,
        // so they never play DIZZY_LOOP.
        if ( m_Owner.HasAnim( appCharaAnim.DIZZY_START ) )
        {
            m_Owner.PlayAnim( appCharaAnim.DIZZY_START, 1.0f );
            m_Phase = 0;
        }
        else
        {
            // ダメージだけとっておく
            m_Owner.PlayAnim( appCharaAnim.DAMAGE, 1.0f );
            m_Phase = 10;
        }
    }

    protected virtual void _Dizzy_Update()
    {
        switch ( m_Phase )
        {
        case 0:
            if ( m_Owner.IsAnimEnd() )
            {
                m_Owner.PlayAnim( appCharaAnim.DIZZY_LOOP, 1.0f );
                m_Phase = 10;
            }
            break;

        // Stays in this phase until the condition clears, then plays DIZZY_END and waits in phase
        // 20 for it to finish before requesting a return to the neutral action.
        case 10:
            if ( !m_Owner.condition.HasType( m_ConditionType ) )
            {
                m_Owner.PlayAnim( appCharaAnim.DIZZY_END, 1.0f );
                m_Phase = 20;
            }
            break;

        case 20:
            if ( m_Owner.IsAnimEnd() )
            {
                m_Owner.RequestAction( appBossAction.Type.NUT );
            }
            break;
        }
    }

    protected virtual void _Dizzy_End()
    {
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

        // Cannot interrupt a BLOW, DEAD or START action, and refuses to begin without a work
        // value, because OnBegin converts that value into the condition type.
        if ( ( actionType == appCharaAction.Type.BLOW ) ||
             ( actionType == appCharaAction.Type.DEAD ) ||
             ( actionType == appCharaAction.Type.START ) )
        {
            return false;
        }

        if ( GetWork() == null )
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

        // The condition type comes from the work value passed with the request; IsActionChangeFrom
        // has already turned down a null one.
        m_ConditionType = (appCondition.Type)(int)GetWork();

        // 状態遷移時
        switch ( m_ConditionType )
        {
        case appCondition.Type.SHOCK:
            _Shock_Begin();
            break;

        case appCondition.Type.FREEZE:
            _Freeze_Begin();
            break;

        case appCondition.Type.DIZZY:
            _Dizzy_Begin();
            break;
        }

        m_Owner.ResetOperationTime();
    }

    public override void OnEnd()
    {
        base.OnEnd();

        // Uses the type stored in OnBegin, so the End helper matches the Begin helper that ran.
        switch ( m_ConditionType )
        {
        case appCondition.Type.SHOCK:
            _Shock_End();
            break;

        case appCondition.Type.FREEZE:
            _Freeze_End();
            break;

        case appCondition.Type.DIZZY:
            _Dizzy_End();
            break;
        }
    }
}
