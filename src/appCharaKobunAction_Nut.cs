/*
 * The follower's idle state, from which it moves into other actions by following its leader. Each
 * unpaused update reacts to the leader's action: START keeps it idle, ANGER within range triggers
 * ANGER, GUARD triggers GUARD, and an airborne BLOW triggers BLOW after clearing attack requests.
 * Otherwise it requests RUN when more than one body radius from its follow position, or ATTACK
 * when a request is pending. OnBegin plays NUT only if it is not already playing.
 */
using UnityEngine;

//----------------------------------------
// 子分アクション「なくなな」.
//----------------------------------------
public class appCharaKobunAction_Nut : appCharaKobunAction
{
    public appCharaKobunAction_Nut( appChara owner ) : base( "nut", Type.NUT, owner )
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


		// タイプキャスト.
		appCharaKobun kobun = m_Owner as appCharaKobun;

		appChara leader = null;
		if( kobun != null )
		{
			// リーダー位置を取得.
			 leader = kobun.GetLeader() != null ? kobun.GetLeader().GetOwner() as appChara : null;

			if( leader != null ){

				bool actFlag = false;
				// A leader in START keeps the follower idle and skips the chase and attack checks
				// below.
				if( leader.IsAction( appCharaAction.Type.START ) ){
					actFlag = true;
				}else
				if( leader.IsAction( appCharaAction.Type.ANGER ) ){
					Vector3 disp = leader.GetPos() - kobun.GetPos();
					
					// Followers with a higher number join from farther away. For example, number 2
					// with radius 0.5 gives an x range of 1.5. Out of range, the chase and attack
					// checks below still run.
					float dist = ( kobun.GetNumber() + 1 ) * kobun.GetBodyRadius();
				
					if( Mathf.Abs( disp.x ) <= Mathf.Abs( dist ) ){
						m_Owner.RequestAction( (int)( Type.ANGER ) );
						actFlag = true;
		
					}
				}else
				if( leader.IsAction( appCharaAction.Type.GUARD ) ){
					m_Owner.RequestAction( (int)( appCharaKobunAction.Type.GUARD ) );
					actFlag = true;
				}else
				if( leader.IsAction( appCharaAction.Type.BLOW ) ){
					// A leader's BLOW on the ground does not pull the follower in; the checks
					// below run instead.
					if( !leader.IsFloorHitResult() ){
						kobun.DisableAttackRequest();
						
						m_Owner.RequestAction( (int)( appCharaKobunAction.Type.BLOW ) );
						actFlag = true;
					}
				}

				if( actFlag ){
					return;
				}
			}
		}

		Vector3 disp2 = kobun.GetPosToLeader() - m_Owner.GetPos();

		float bodyRadius = m_Owner.GetBodyRadius();

		// リーダーが遠ければ追いかける.
		if( Mathf.Abs( disp2.x ) > bodyRadius )
		{
			// Chasing takes priority over attacking, so a pending attack waits until the follower
			// is within one body radius.
			m_Owner.RequestAction( (int)( Type.RUN ) );
			return;
		}

		// 攻撃.
		if( kobun != null && leader != null )
		{
			bool request = kobun.GetAttackRequest();
			if( request )
			{
				m_Owner.RequestAction( (int)( Type.ATTACK ) );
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
		// しにがみに戻らない.
		if( actionType == Type.DEAD )
		{
			return	false;
		}
		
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

		// 待機アニメーションの再生.
		if( m_Owner.GetAnim() != appCharaAnim.NUT )
		{
			m_Owner.PlayAnim( appCharaAnim.NUT, 1.0f );
		}
	}

	//-------------------------------.
	public override void OnEnd()
	{
		base.OnEnd();
	}
};
