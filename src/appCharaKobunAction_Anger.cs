/*
 * Drives a follower while its leader is angry. OnBegin loops the SP1 animation and picks a random
 * forward speed between -0.1 and 0.1. Each unpaused update applies that speed, and when an
 * animation loop ends it draws a new magnitude of up to 0.1 with the opposite sign, so the
 * follower sways back and forth. Once the leader is no longer in its ANGER action, the follower
 * requests NUT.
 */
using UnityEngine;

//----------------------------------------
// 子分アクション「怒り」.
//----------------------------------------
public class appCharaKobunAction_Anger : appCharaKobunAction
{
    private float				m_Speed;

    public appCharaKobunAction_Anger( appChara owner ) : base( "anger", Type.ANGER, owner )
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

		m_Owner.SetFowardSpeed( m_Speed );

		if( !m_Owner.IsAnimLoopEnd() )
		{
			return;
		}

		// For example, m_Speed 0.05 has Mathf.Sign 1, so the new speed falls in -0.1..0. A speed
		// of exactly 0 also has Sign 1.
		m_Speed = Random.Range( 0.0f, 0.1f ) * -Mathf.Sign( m_Speed );

		appCharaKobun kobun = m_Owner as appCharaKobun;
		if( kobun != null )
		{
			appChara leader = kobun.GetLeader() != null ? kobun.GetLeader().GetOwner() as appChara : null;
			// With no leader, or a leader that is not an appChara, the follower stays in this
			// action.
			if( leader != null && !leader.IsAction( appCharaAction.Type.ANGER ) )
			{
				m_Owner.RequestAction( (int)( appCharaAction.Type.NUT ) );
			}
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

		return	true;
	}

	//-------------------------------.
	public override void OnBegin()
	{
		base.OnBegin();

		m_Owner.PlayAnim( appCharaAnim.SP1_LOOP, 1.0f );

		m_Speed = Random.Range( -0.1f, 0.1f );
	}

	//-------------------------------.
	public override void OnEnd()
	{
		base.OnEnd();
	}
};
