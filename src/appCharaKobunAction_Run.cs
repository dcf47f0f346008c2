/*
 * Chases the follower's leader and hands off to another action when close enough. Updates do
 * nothing without an appCharaKobun owner and a leader. A projectile user with a pending attack
 * attacks once within body radius times its number. While the leader backsteps, coming within 1
 * unit starts BACKSTEP, and within a body radius NUT is requested. Otherwise the follower faces
 * its follow position and copies the leader's speed. IsActionChangeFrom uses the same floor,
 * STOP_MOVE and wall checks as the backstep action.
 */
using UnityEngine;

//----------------------------------------
// 子分アクション「走り」.
//----------------------------------------
public class appCharaKobunAction_Run : appCharaKobunAction
{
    public appCharaKobunAction_Run( appChara owner ) : base( "run", Type.RUN, owner )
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

		appCharaKobun kobun = m_Owner as appCharaKobun;
		if( kobun == null )
		{
			return;
		}

		// 追跡対象.
		appChara target = kobun.GetLeader() != null ? kobun.GetLeader().GetOwner() as appChara : null;
		if( target == null )
		{
			return;
		}

		if( kobun.GetAttackRequest() && kobun.IsUseProjectile() ){
			float dist = target.GetPos().x - m_Owner.GetPos().x;

			// 近いので投げる.
			if( Mathf.Abs( dist ) < m_Owner.GetBodyRadius() * kobun.GetNumber() ){
				m_Owner.RequestAction( (int)( Type.ATTACK ) );

				return;
			}
		}

		// バックステップ.
		if( target.IsAction( appCharaAction.Type.BACKSTEP ) ){
			// 近づいたら止まる.
			Vector3 disp = kobun.GetPosToLeader() - m_Owner.GetPos();
			
			// Distance is measured to the leader's follow position, not to the leader itself.
			if( Mathf.Abs( disp.x ) < 1.0f ){
				m_Owner.RequestAction( (int)( Type.BACKSTEP ) );
				return;
			}
		}

		// 目標を追う.
		Vector3 targetPos = kobun.GetPosToLeader();
		Vector3 disp2 = targetPos - m_Owner.GetPos();

		
		float bodyRadius = m_Owner.GetBodyRadius();


		// 近づいたら歩きに戻る.
		if( Mathf.Abs( disp2.x ) < bodyRadius )
		{
			m_Owner.RequestAction( (int)( appCharaAction.Type.NUT ) );
		}else{
			
			// 向きの初期化.
			if( disp2.x < 0.0f )
			{
				m_Owner.SetMoveDircLeft();
				m_Owner.SetDispDircLeft();
			}else
			if( disp2.x > 0.0f )
			{
				m_Owner.SetMoveDircRight();
				m_Owner.SetDispDircRight();
			}
			
			bool isSameAction = target.IsAction( appCharaAction.Type.RUN );
			// The leader's forward speed is copied only while it is in RUN; in any other action
			// its move speed is used.
			float speed = isSameAction ? target.GetForwardSpeed() : target.GetMoveSpeed();
			// 前方移動.
			m_Owner.SetFowardSpeed( speed );
		}
	}

	//-------------------------------.
	public void	RefreshTarget()
	{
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

    
    // アクション切り替え可能かどうか.
    public override bool IsActionChangeFrom( Type actionType )
	{
		if( !base.IsActionChangeFrom( actionType ) )
		{
			return	false;
		}

		// 床がなければ切り替え不可.
		if( !m_Owner.IsFloorHitResult() )
		{
			return	false;
		}
		if( m_Owner.GetFloorHitResult().line.IsAttr( sysHitObject.GeoLine.Attr.STOP_MOVE ) )
		{
			return	false;
		}

		// 進行方向の壁を調べる.
		{
			float bodyRadius = m_Owner.GetBodyRadius();
			appObject.OperationType operation = m_Owner.element.GetOperationType();

			// 少し手前にいた方が壁に当たってる判定にならないようにする.
			if( operation == appObject.OperationType.MOVE_RIGHT )
			{
				// For example, radius 0.4 becomes 0.5 for MOVE_RIGHT and -0.5 for MOVE_LEFT; any
				// other operation probes at 0.4.
				bodyRadius *= 1.25f;
			}else
			if( operation == appObject.OperationType.MOVE_LEFT )
			{
				bodyRadius *= -1.25f;
			}
			
			// 壁に当たったら下がらない.
			sysHitObject result = m_Owner.CheckHitWall( bodyRadius );

			// A wall at the probed distance refuses the change.
			if( result != null ){
				return	false;
			}
		}
		
		return	true;
	}

	//-------------------------------.
	public override void OnBegin()
	{
		base.OnBegin();

		// 走りアニメに戻す.
		m_Owner.PlayAnim( appCharaAnim.RUN, 1.0f, true );
	}

	//-------------------------------.
	public override void OnEnd()
	{
		base.OnEnd();
	}

	//-------------------------------.
	// ターゲット変更時処理.
	//-------------------------------.
	public override void OnChangeTarget()
	{
		base.OnChangeTarget();
	}
};
