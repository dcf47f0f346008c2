/*
 * Holds a follower in its defence animation while its leader guards. Each unpaused update requests
 * NUT once the leader's operation type is no longer GUARD. It does nothing if the owner is not an
 * appCharaKobun or has no leader. IsActionChangeFrom refuses changes from DAMAGE, BLOW, DEAD and
 * START on top of the base checks.
 */
using UnityEngine;

//----------------------------------------
// 子分アクション「ガード」.
//----------------------------------------
public class appCharaKobunAction_Guard : appCharaKobunAction
{
    public appCharaKobunAction_Guard( appChara owner ) : base( "guard", Type.GUARD, owner )
	{
	}

    // 初期化.
    public override bool Initialize( sysActionController controller )
	{
        if( !base.Initialize( controller ) )
		{
			return	false;
		}

		return	true;
	}

	// 解放.
	public override void Release()
	{
		base.Release();
	}

	// 更新.
	public override void Update()
	{
		base.Update();


		if( m_Owner.IsActionPause() )
		{
			return;
		}

		appCharaKobun kobun = m_Owner as appCharaKobun;
		if( kobun == null )
		{
			return;
		}

		appCharaElement leader = kobun.GetLeader();
		if( leader == null )
		{
			return;
		}

		// The leader element's operation type is checked here, not the leader's current action.
		if( leader.GetOperationType() != appObject.OperationType.GUARD )
		{
			m_Owner.RequestAction( (int)( appCharaKobunAction.Type.NUT ) );
		}
	}

    // アクション切り替え可能かどうか.
    public override bool IsActionChangeTo( Type actionType )
	{
		if( !base.IsActionChangeTo( actionType ) )
		{
			return	false;
		}

		return	true;
	}

    public override bool IsActionChangeFrom( Type actionType )
	{
		if( !base.IsActionChangeFrom( actionType ) )
		{
			return	false;
		}

		if( actionType == Type.DAMAGE )
		{
			return	false;
		}

		if( actionType == Type.BLOW )
		{
			return	false;
		}

		if( actionType == Type.DEAD )
		{
			return	false;
		}

		// スタートの体制取り中だったら引っ張られない.
		if( actionType == Type.START )
		{
			return	false;
		}

		return	true;
	}

	//-------------------------------.
	public override void OnBegin()
	{
		base.OnBegin();

		m_Owner.PlayAnim( appCharaAnim.DEFENCE, 1.0f );
	}

	//-------------------------------.
	public override void OnEnd()
	{
		base.OnEnd();
	}
};
