/*
 * Attack action that looks up its data under the critical attack id and marks its hits with the
 * CRITICAL damage type. Change checks, timing and everything else come from the base attack
 * action.
 */
using UnityEngine;

public class appCharaAction_Critical : appCharaAction_Attack
{
    public appCharaAction_Critical( appChara owner ) : base( "critical", appCharaAction.Type.CRITICAL, owner )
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
    }

    /// <summary>
    /// Replaces the damage type the base attack would assign to hits, so every hit of this action
    /// counts as critical.
    /// </summary>
    protected override appObject.DamageType GetDamageType()
    {
        return appObject.DamageType.CRITICAL;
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
        return true;
    }

    /// <summary>
    /// Attack data is looked up under the critical attack id.
    /// </summary>
    protected override string GetBaseAttackId()
    {
        return appObject.ATTACKID_CRITICAL;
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
