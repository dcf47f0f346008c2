/*
 * Plays a follower's attack and decides what follows it. OnBegin faces the follower the way its
 * leader faces and chooses a forward speed. It plays the attack animation and registers NORMAL
 * attack info built from the "default" parameter. Update hands off to BACKSTEP while the leader
 * backsteps. When the animation ends, it records the time and requests ATTACK_RETURN or NUT.
 * IsActionChangeFrom uses that time to refuse switching until the attack parameter's interval has
 * passed.
 */
using UnityEngine;

//----------------------------------------
// 子分アクション「攻撃」.
//----------------------------------------
public class appCharaKobunAction_Attack : appCharaKobunAction
{
	// 攻撃サイン.
	private float				m_AttackTime;
	
	/// <summary>
	/// Forward speed chosen in OnBegin and applied every update. It keeps its previous value when
	/// the owner is not an appCharaKobun.
	/// </summary>
	private float				m_Speed;

	
    public appCharaKobunAction_Attack( appChara owner ) : base( "attack", Type.ATTACK, owner )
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
		if( kobun != null ){
			appCharaElement leader = kobun.GetLeader();

			if( leader != null ){
				appChara owner = leader.GetOwner() as appChara;
				if( owner != null ){
					// The leader's backstep takes priority over the rest of the attack, including
					// the end-of-animation request.
					if( owner.IsAction( appCharaAction.Type.BACKSTEP )){
						m_Owner.RequestAction( (int)( appCharaKobunAction.Type.BACKSTEP ) );

						return;
					}
				}
			}
		}

		m_Owner.SetFowardSpeed( m_Speed );

		if( m_Owner.IsAnimEnd() )
		{
			m_AttackTime = Time.realtimeSinceStartup;


			int request = (int)( Type.NUT );

			if( kobun != null )
			{
				// 攻撃リクエストは無効にする（何度もリクエストする場合アニメが終了した時点で攻撃入力が入っている場合がある.
				kobun.DisableAttackRequest();

				appCharaElement leader = kobun.GetLeader();

				// 追跡対象.
				appChara target = leader != null ? leader.GetOwner() as appChara : null;

				// Returning is the default. It is skipped for projectile users and when the leader
				// is running, and a follower with no leader always returns. For example, a melee
				// follower with an idle leader requests ATTACK_RETURN.
				bool returnFlag = true;

				if( target != null )
				{
					if( !kobun.IsUseProjectile() ){
						// 走る状態なら戻る挙動はしない.
						if( target.IsAction( appCharaAction.Type.RUN ) )
						{
							returnFlag = false;
						}
					}else{
						returnFlag = false;
					}
				}
				
				// 再び戻る.
				if( returnFlag ){
					request = (int)( Type.ATTACK_RETURN );
				}
			}
			
			m_Owner.RequestAction( request );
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


		appObject.AttackParam attackParam = m_Owner.GetAttackParam( appObject.ATTACKID );

		if( attackParam != null )
		{
			// 攻撃硬直.
			if( m_AttackTime + attackParam.param.interval > Time.realtimeSinceStartup )
			{
				return false;	// チェンジ不可.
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

		// Leader stays null if the owner is not an appCharaKobun. SetAttackInfo below then uses
		// the owner's own hit controller.
		appChara leader = null;

		// 攻撃対象の取得
		if( kobun != null ){
			appCharaElement leaderCharaElement = kobun.GetLeader();

			leader = leaderCharaElement != null ? leaderCharaElement.GetOwner() as appChara : null;

			if( leader != null ){
				// 移動方向.
				Vector3 dirc = leader.GetDispDirc();
				kobun.SetMoveDirc( dirc );
				kobun.SetDispDirc( dirc );
			}

			if( kobun.IsUseProjectile() ){
				m_Speed = 0.0f;
			}else{
				m_Speed = Random.Range( 0.0f, 2.0f );
			}
		}


		// 攻撃アニメーション.
		m_Owner.PlayAnim( appCharaAnim.ATTACK, 1.0f );

		{
			// The hit result comes from the follower's own hit controller at its position. With no
			// result, Vector3.zero is passed as the intersection.
			sysHitController.Result result = m_Owner.attackHit.GetResult( m_Owner.GetPos(), m_Owner.IsDispDircRight() );

			// 攻撃情報を設定.
			m_Owner.ClearAttackInfo();
			// The attack uses the leader's hit controller when there is a leader, else the follower's own.
			m_Owner.SetAttackInfo( appObject.DamageType.NORMAL
								, m_Owner.GetAttackParam( "default" )
								, leader != null ? leader.attackHit : m_Owner.attackHit
								, result != null ? result.result.intersection : Vector3.zero
								);
		}
	}

	//-------------------------------.
	public override void OnEnd()
	{
		base.OnEnd();
	}
};
