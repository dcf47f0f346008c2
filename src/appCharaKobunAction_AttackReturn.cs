/*
 * Moves a follower backward after an attack until its target is in front of it again. While a
 * target exists, each update sets forward speed -5, plus an upward speed of 2 when on a floor. It
 * requests NUT once the target lies on the facing side, or at once when there is no target.
 * OnBegin faces the follower the same way as its leader, so the negative speed moves it backward.
 * IsActionChangeFrom refuses without a floor, on a STOP_MOVE line, or with a wall in the probed
 * distance.
 */
using UnityEngine;

//----------------------------------------
// 子分アクション「攻撃後戻る」.
//----------------------------------------
public class appCharaKobunAction_AttackReturn : appCharaKobunAction
{
    public appCharaKobunAction_AttackReturn( appChara owner ) : base( "attackreturn", Type.ATTACK_RETURN, owner )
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

		if( m_Owner.target != null )
		{
			const float SPEED = 5f;

			// 戻る対象の位置.
			Vector3 retSrcPos = m_Owner.target.GetTargetPos();

			// このオブジェクトの位置.
			Vector3 thisPos = m_Owner.GetPos();

			// 目線方向.
			Vector3 disp = retSrcPos - thisPos;


			// 戻る先とこのオブジェクトの位置を比べる.
			// 反転してたら戻るのやめる.
			bool flag = false;
			// Facing left with the target at lower x, or facing right with it at higher x, means
			// the target is in front, so the return stops. For example, facing right with disp.x
			// 0.3 requests NUT.
			flag |= m_Owner.IsDispDircLeft() && ( 0.0f > disp.x );
			flag |= m_Owner.IsDispDircRight() && ( 0.0f < disp.x );
			if( flag )
			{
				m_Owner.RequestAction( (int)( appCharaKobunAction.Type.NUT ) );
				return;
			}

			// 前方移動.
			m_Owner.SetFowardSpeed( -SPEED );

			// 上方移動.
			if( m_Owner.IsFloorHitResult() )
			{
				// Upward speed is only given on frames where the floor is hit.
				m_Owner.SetUpperSpeed( 2f );
			}
		}else{
			m_Owner.RequestAction( (int)( appCharaKobunAction.Type.NUT ) );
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
		// GetFloorHitResult is read only after the check above confirmed a floor hit.
		if( m_Owner.GetFloorHitResult().line.IsAttr( sysHitObject.GeoLine.Attr.STOP_MOVE ) )
		{
			return	false;
		}

		// 進行方向の壁を調べる.
		{
			// The wall probe distance is the body radius, scaled by 1.25 and negated for
			// MOVE_LEFT. For example, radius 0.4 gives 0.5 for MOVE_RIGHT and -0.5 for MOVE_LEFT,
			// and stays 0.4 for any other operation.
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

			// Any wall hit at that distance keeps the follower in its current action.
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

		// タイプキャスト.
		appCharaKobun kobun = m_Owner as appCharaKobun;
		if( kobun != null )
		{
			// 向きを相手の方に.
			appCharaElement leader = kobun.GetLeader();
			if( leader != null )
			{
				if( leader.IsDispDircLeft() )
				{
					m_Owner.SetDispDircLeft();
					m_Owner.SetMoveDircLeft();
				}else
				{
					m_Owner.SetDispDircRight();
					m_Owner.SetMoveDircRight();
				}
			}
		}

		// 前方移動.
		m_Owner.SetFowardSpeed( -5f );
		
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
