/*
 * Counter attack that can start only while the character is guarding, and looks up its attack data
 * under the guard-counter attack id. It reads no operation input; everything else comes from the
 * base attack action.
 */
using UnityEngine;

public class appCharaAction_Counter : appCharaAction_Attack
{
    public appCharaAction_Counter( appChara owner )
    : base( "counter", appCharaAction.Type.COUNTER, owner )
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
        // Returns false without reading any input, so no operation-driven action request is made
        // here.
        return false;
    }

    public override void Update()
    {
        base.Update();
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

        // Only a change out of GUARD is accepted; any other current action blocks the counter.
        if ( actionType != appCharaAction.Type.GUARD )
        {
            return false;
        }

        return true;
    }

    protected override string GetBaseAttackId()
    {
        return appObject.ATTACKID_GUARD_COUNTER;
    }

    /// <summary>
    /// Passes GetBaseAttackId's value through unchanged; a null id stays null.
    /// </summary>
    protected override string GetAttackId()
    {
        string id = GetBaseAttackId();
        if ( id == null )
        {
            return null;
        }

        return id;
    }

    public override void OnBegin()
    {
        base.OnBegin();
        m_Owner.ResetOperationTime();
    }

    public override void OnEnd()
    {
        base.OnEnd();
    }
}
