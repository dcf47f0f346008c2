/*
 * Hit reaction that can start only when the owner has a DAMAGE animation and its current action is
 * not one of the protected ones listed below. Each update requests a return to the NUT action
 * straight away.
 */
using UnityEngine;

public class appCharaAction_Damage : appCharaAction
{
    public appCharaAction_Damage( appChara owner )
    : base( "damage", appCharaAction.Type.DAMAGE, owner )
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

        // NUT is requested on every update; this action waits for no timer and no animation end.
        m_Owner.RequestAction( appCharaAction.Type.NUT );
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

        // Anger, guard, blow, death and start actions cannot be interrupted by a plain damage
        // reaction.
        if ( ( actionType == appCharaAction.Type.ANGER             ) ||
             ( actionType == appCharaAction.Type.GUARD             ) ||
             ( actionType == appCharaAction.Type.BLOW             ) ||
             ( actionType == appCharaAction.Type.DEAD             ) ||
             ( actionType == appCharaAction.Type.START            ) )
        {
            return false;
        }

        // Characters without a DAMAGE clip never enter this action.
        if ( !m_Owner.HasAnim( appCharaAnim.DAMAGE ) )
        {
            return false;
        }

        return true;
    }

    public override void OnBegin()
    {
        base.OnBegin();
    }

    public override void OnEnd()
    {
        base.OnEnd();
    }
}
