/*
 * Makes a follower step backward while its leader backsteps. OnBegin faces the follower like its
 * leader, clears pending attack requests, sets forward speed -5 with an upward speed of 2 on the
 * floor, and loops the run animation. Update repeats that movement each frame and requests NUT as
 * soon as the leader leaves BACKSTEP. IsActionChangeFrom refuses the change with no floor hit, on
 * a STOP_MOVE floor line, or with a wall within the probed distance.
 */
using UnityEngine;

//----------------------------------------
// 子分アクション「バックステップ」.
//----------------------------------------
public class appCharaKobunAction_BackStep : appCharaKobunAction
{
    public appCharaKobunAction_BackStep( appChara owner ) : base( "backstep", Type.BACKSTEP, owner )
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
		if( kobun != null )
		{
			appCharaElement leader = kobun.GetLeader();

			appChara owner = ( leader != null ) ? leader.GetOwner() as appChara : null;

			if( owner != null )
			{
				// 自身の行動の方が優先される.
				if( !owner.IsAction( appCharaAction.Type.BACKSTEP ) )
				{
					m_Owner.RequestAction( (int)( appCharaKobunAction.Type.NUT ) );
					return;
				}
			}
		}

		const float SPEED = 5f;

		// 前方移動.
		m_Owner.SetFowardSpeed( -SPEED );
		
		// 上方移動.
		if( m_Owner.IsFloorHitResult() )
		{
			// Upward speed is only applied on frames where the floor is hit.
			m_Owner.SetUpperSpeed( 2f );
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
		// Safe to read because the floor check above returned early when no floor was hit.
		if( m_Owner.GetFloorHitResult().line.IsAttr( sysHitObject.GeoLine.Attr.STOP_MOVE ) )
		{
			return	false;
		}

		// 進行方向の壁を調べる.
		{
			// The probe distance is the body radius times 1.25 toward the element's move
			// operation, negated for MOVE_LEFT. For example, radius 0.4 gives 0.5 or -0.5, and any
			// other operation leaves 0.4.
			float bodyRadius = m_Owner.GetBodyRadius();
			appObject.OperationType operation = m_Owner.element.GetOperationType();

			// 少し手前にいた方が壁に当たってる判定にならないようにする.
			if( operation == appObject.OperationType.MOVE_RIGHT )
			{
				bodyRadius *= 1.25f;
			}else
			if( operation == appObject.OperationType.MOVE_LEFT )
			{
				bodyRadius *= -1.25f;
			}
			
			// 壁に当たったら下がらない.
			sysHitObject result = m_Owner.CheckHitWall( bodyRadius );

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

		appCharaKobun kobun = m_Owner as appCharaKobun;
		if( kobun != null )
		{
			// 向きを相手の方に.
			appCharaElement leader = kobun.GetLeader();
			if( leader != null )
			{
				if( leader.IsDispDircLeft() )
				{
					// The follower faces and moves the same way as its leader, so the negative
					// forward speed below steps it backward.
					m_Owner.SetDispDircLeft();
					m_Owner.SetMoveDircLeft();
				}else
				{
					m_Owner.SetDispDircRight();
					m_Owner.SetMoveDircRight();
				}
			}

			// 攻撃リクエストは無効にする（何度もリクエストする場合アニメが終了した時点で攻撃入力が入っている場合がある.
			kobun.DisableAttackRequest();
		}

		const float SPEED = 5f;

		// 前方移動.
		m_Owner.SetFowardSpeed( -SPEED );
		
		// 上方移動.
		if( m_Owner.IsFloorHitResult() )
		{
			m_Owner.SetUpperSpeed( 2f );
		}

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
