/*
 * Follower character that trails a leader and an owner element. It copies the leader's move speed,
 * always reports full life, has damage, body and wall hits turned off, and is kept inside the
 * stage's horizontal bounds. On each AI update it either stays behind its leader and, when the
 * leader attacks, requests an attack aimed near the leader, or it heads for a slot just behind the
 * owner. Its prefab loads from the built-in prefabs/kobun/ path, and its empty InterruptAction and
 * load-end step leave out the base fall, win and placeholder handling.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Objects/Chara/appCharaKobun")]
// 子分
public class appCharaKobun : appChara
{
	// ターゲット優先度
	private enum AttackPriority {
		NEAR_OBJECT = 0,
		LIFE_MIN_OBJECT,
		LIFE_MAX_OBJECT,
		NEAR_ENEMY,
		LIFE_MIN_ENEMY,
		LIFE_MAX_ENEMY,
		NEAR_GIMMICK,
		LIFE_MIN_GIMMICK,
		LIFE_MAX_GIMMICK,
		
		MAX
	};

	/// <summary>
	/// Leader and owner are separate: AI movement aims at the owner slot, while attack position,
	/// speed and range type come from the leader.
	/// </summary>
	appCharaElement m_Leader;						///< 先頭
	appCharaElement m_Owner;						///< 親
	int m_KobunNum;									///< 番号
	bool m_IsAttackRequest;							///< 攻撃リクエスト
	Vector3 m_LeaderOffset = Vector3.zero;			///< リーダーからのずれ


	//================================================================
	/*
		継承したクラスでOveride
	*/
	//================================================================
	public override string ToString()
	{
		return "Kobun_" + GetId();
	}
	
	protected override void Awake()
	{
		base.Awake();
	}

	public override void Release()
	{
		base.Release();
	}

	protected override void Update()
	{
		if( !isInitialized ){
			return;
		}
		if( isPaused ){
			return;
		}
		
		base.Update();
	}

	public override void InitializeParam()
	{
		base.InitializeParam();
	}

	public override void SetupParam()
	{
		base.SetupParam();
	}

	/// <summary>
	/// Moves at the leader's speed while a leader is set, so followers keep pace.
	/// </summary>
	public override float GetMoveSpeed()
	{
		if( m_Leader != null ){
			return m_Leader.GetMoveSpeed();
		}
		return base.GetMoveSpeed();
	}

	// 体力取得
	public override float GetLife()
	{
		// Life is a constant, and it matches the empty OnDamageLifeDown override.
		return 1.0f;
	}
	
	// Hit関係初期化
	protected override void SetupHit()
	{
		base.SetupHit();
		
		// Fixed small body that the position offsets below rely on.
		m_BodyRadius = 0.5f;
		m_BodyHeight = 1.0f;
		m_BodyOffset = new Vector3( 0.0f, 0.25f, 0.0f );
		
		SetDamageHitEnable( false );
		
		SetBodyHitEnable( false );
		SetHitCheckWall( false );
	}
	
	// Hitチェック
	protected override void CheckHit()
	{
		base.CheckHit();

		if( m_ElementBase != null ){
			Vector3 pos = m_ElementBase.GetPos();
			float radius = GetBodyRadius();
			
			// ステージ端から出ないように
			appStageSetting stageSetting = m_ElementBase.GetStageSetting();
			if( stageSetting != null ){
				// Clamps x so the whole body stays between the stage's left and right positions,
				// both shifted by the layer offset; with a left edge of 0 and radius 0.5, an x of
				// 0.2 becomes 0.5.
				Vector3 layerOffset = GetObjectLayer().offset;
				
				float mostLeftPos = stageSetting.GetMostLeftPos() + layerOffset.x;
				float rightPos = stageSetting.GetRightPos() + layerOffset.x;
				if( pos.x - radius < mostLeftPos ){
					pos.x = mostLeftPos + radius;
				}
				if( pos.x + radius > rightPos ){
					pos.x = rightPos - radius;
				}
			}
			
			m_ElementBase.SetPos( pos );
		}
	}

	// アクション生成
	protected override bool InitializeAction( int actionNum )
	{
		// Ignores actionNum and sizes the controller by the kobun action enum.
		m_Action = new sysActionController();
		m_Action.Initialize( (int)appCharaKobunAction.Type.MAX );
		
		return true;
	}
	
	// アクション生成
	protected override void SetupAction()
	{
		if( m_Action != null ){
			m_Action.Add( new appCharaKobunAction_Nut( this ) );
			m_Action.Add( new appCharaKobunAction_Run( this ) );
			m_Action.Add( new appCharaKobunAction_Attack( this ) );
			m_Action.Add( new appCharaKobunAction_AttackReturn( this ) );
			m_Action.Add( new appCharaKobunAction_Anger( this ) );
			m_Action.Add( new appCharaKobunAction_Guard( this ) );
			m_Action.Add( new appCharaKobunAction_BackStep( this ) );
			m_Action.Add( new appCharaKobunAction_AssistBefore( this ) );
			m_Action.Add( new appCharaKobunAction_Assist( this ) );
			m_Action.Add( new appCharaKobunAction_AssistAfter( this ) );
			m_Action.Add( new appCharaKobunAction_Erase( this ) );
			
			// Death, revival and blow reuse the base character's action classes in the kobun
			// action slots.
			m_Action.Add( appCharaKobunAction.Type.DEAD, new appCharaAction_Dead( this ) );
			m_Action.Add( appCharaKobunAction.Type.REVIVE, new appCharaAction_Revive( this ) );
			m_Action.Add( appCharaKobunAction.Type.BLOW, new appCharaAction_Blow( this ) );
		}
	}

	// 割り込みアクション
	protected override void InterruptAction()
	{
	}
	
	// 主人のいる場所取得
	public Vector3 GetPosToOwner()
	{
		// Stands one body radius behind the owner, on the side opposite its facing: an owner at x
		// 10 facing right with radius 0.5 gives 9.5. With no owner it returns its own position.
		if( m_Owner != null ){
			Vector3 pos = m_Owner.GetPos();
			Vector3 direc = m_Owner.GetDispDirc();
			float offset = GetBodyRadius();
			if( direc.x > 0.0f ){
				pos.x -= offset;
			}else{
				pos.x += offset;
			}
			
			return pos;
		}

		return m_Element.GetPos();
	}

	// 先頭のいる場所取得
	public Vector3 GetPosToLeader()
	{
		if( m_Leader != null ){
			Vector3 pos = m_Leader.GetPos();
			Vector3 direc = m_Leader.GetDispDirc();
			// Spacing grows with the follower number as 0.5 + num × radius, so number 2 with
			// radius 0.5 stands 1.5 behind the leader.
			float offset = 0.5f + m_KobunNum * GetBodyRadius();
			if( direc.x > 0.0f ){
				pos.x -= offset;
			}else{
				pos.x += offset;
			}
			
			return pos;	
		}

		return m_Element.GetPos();
	}

	// 先頭セット
	public void SetLeader( appCharaElement leader, int num )
	{
		// The number set here also drives the spacing in GetPosToLeader.
		m_Leader = leader;
		m_KobunNum = num;
	}
	
	// 先頭取得
	public appCharaElement GetLeader()
	{
		return m_Leader;
	}

	// 親セット
	public void SetOwner( appCharaElement owner )
	{
		m_Owner = owner;
	}
	
	// 親取得
	public appCharaElement GetOwner()
	{
		return m_Owner;
	}
	
	// 番号セット
	public void SetNumber( int num )
	{
		m_KobunNum = num;
	}
	
	// 番号取得
	public int GetNumber()
	{
		return m_KobunNum;
	}
	
	// リーダーからのずれセット
	public void SetLeaderOffset( float x )
	{
		m_LeaderOffset.x = x;
	}
	
	// リーダーからのずれ取得
	public Vector3 GetLeaderOffset()
	{
		return m_LeaderOffset;
	}

	// 攻撃リクエスト
	public void AttackRequest()
	{
		m_IsAttackRequest = true;
	}
	
	// 攻撃リクエスト無効
	public void DisableAttackRequest()
	{
		m_IsAttackRequest = false;
	}
	
	// 攻撃リクエスト取得
	public bool GetAttackRequest()
	{
		return m_IsAttackRequest;
	}
	
	// 射撃を使うか
	public bool IsUseProjectile()
	{
		// A leader with the LONG range type makes the follower fire projectiles.
		if( m_Leader.GetRangeType() == appCommonParam.RangeType.LONG ){
			return true;
		}
		
		return false;
	}
	
	// アシスト開始リクエスト
	public void RequestAssist()
	{
		RequestAction( appCharaKobunAction.Type.ASSIST_BEFORE );
	}
	
	// アシスト終了リクエスト
	public void RequestAssistEnd( int index )
	{
		// カメラの画面左上に移動させる
		Vector3 pos = GetPos();
		// Moves the follower off the left of the main camera's view. Its x is 3 units left of the
		// world point for screen (0,0), then index radii further left so followers line up, and
		// ASSIST_AFTER starts after that.
		Camera camera = Camera.main;
		float depth = -( camera.transform.position.z + pos.z );
		Vector3 screenPointLeftTop = camera.ScreenToWorldPoint( new Vector3( 0f,0f,depth ) );
		pos.x = screenPointLeftTop.x - 3f;
		pos.x -= index * GetBodyRadius();
		SetPos( pos );
		
		RequestAction( appCharaKobunAction.Type.ASSIST_AFTER );
	}
	
	// AI
	protected override void UpdateAi()
	{
		// No AI runs without an owner, without a leader whose owner is an appChara, or while the
		// leader is in START, BLOW or DEAD; BLOW also drops any pending attack request.
		if( m_Owner == null ){
			return;
		}

		appChara leader = m_Leader.GetOwner() as appChara;
		if( leader == null ){
			return;
		}
		
		// 先頭がアクション中だったら取得しない
		if( leader.IsAction( appCharaAction.Type.START ) ){
			return;
		}

		// 先頭が吹き飛ばされていたら取得しない
		if( leader.IsAction( appCharaAction.Type.BLOW ) ){
			m_IsAttackRequest = false;
			return;
		}

		// 先頭が死亡してたら取得しない
		if( leader.IsAction( appCharaAction.Type.DEAD ) ){
			return;
		}

		// Nothing new is decided while an attack request is pending. Within one radius of its
		// leader slot, the follower attacks if the leader is in ATTACK or CRITICAL and moves
		// otherwise.
		if( !m_IsAttackRequest ){
			Vector3 kobunPos = GetPosToLeader() - GetPos();
			bool willMove = Mathf.Abs( kobunPos.x ) > GetBodyRadius();

			if( !willMove ){
				bool isAttack = false;
				// 攻撃開始判定
				isAttack |= leader.IsAction( appCharaAction.Type.ATTACK );
				isAttack |= leader.IsAction( appCharaAction.Type.CRITICAL );

				if( isAttack ){
					Vector3 posToLeader = Vector3.zero;
					// Ranged followers aim at their own leader slot. Melee followers aim at the
					// leader's position shifted by the integer Random.Range, which yields -1 or 0.
					if( IsUseProjectile() ){
						posToLeader = GetPosToLeader();
					}else{
						posToLeader = m_Leader.GetPos();
						posToLeader.x += Random.Range( -1, 1 );
					}
					m_Target.SetTarget( posToLeader );
					AttackRequest();
				}else{
					willMove = true;
				}
			}
			
			if( willMove ){
				// Sets a new target at the owner slot only when the gap, less one radius, is more
				// than 0.2, so small gaps do not reset the target.
				Vector3 posToOwner = GetPosToOwner();
				float dist = posToOwner.x - m_Element.GetPos().x - GetBodyRadius();
				if( Mathf.Abs( dist ) > 0.2f ){
					m_Target.SetTarget( posToOwner );
				}
			}
		}
	}

	// ダメージを受けたときのAI
	protected override void UpdateAi_OnDamage( DamageMessageRegister msgReg )
	{
	}
	
	// 蘇生
	public override void OnRevive() {
		// After the base revive, the same damage, body and wall hits that SetupHit turns off are
		// turned off again.
		base.OnRevive();
		
		SetDamageHitEnable( false );
		SetBodyHitEnable( false );
		SetHitCheckWall( false );
	}


	// ダメージを受けたときのライフ減る
	public override void OnDamageLifeDown( DamageMessageRegister msgReg, float damage )
	{
	}
	
	// ダメージを受けたときのライフ減る
	protected override void OnDamageReactionPost( DamageMessageRegister msgReg )
	{
		base.OnDamageReactionPost( msgReg );
	}

	// 射撃
	protected override void AttackProjectile( DamageType damageType, appSpecialParam.Attack special, AttackParam atkParam, GameObject attach, Vector3 pos, Vector3 target, sysHitController.Result hitResult )
	{
		// 敵攻撃なら位置をばらつかせる
		if( atkParam.param.damageProjectile.targetType == appAttackParam.DamageProjectile.TargetType.ENEMY ){
			// Shots at enemies land up to 2 units off horizontally and up to 1 unit off
			// vertically.
			target.x += Random.Range( -2f, 2f );
			target.y += Random.Range( -1f, 1f );
		}

		base.AttackProjectile( damageType, special, atkParam, attach, pos, target, hitResult );
	}

	//================================================================
	/*
		基本State
	*/
	//================================================================
	// アセット取得
	protected override void StateLoad_Begin( sysStateMachine state )
	{
		// Loads from the built-in prefabs/kobun/ path; with no asset data, no request is made.
		appObjectData.AssetBase asset = m_Element.data.GetAsset();
		if( asset != null ){
			m_LoadRequest = appAsset.loader.LoadBuiltinFile( true,
                                                       "prefabs/kobun/" + asset.GetFileName(),
                                                       null );
		}
	}
	
	// アセットロード待ち
	protected override void StateLoad( sysStateMachine state )
	{
		// Enters setup as soon as the request is not busy; no prefab object is pulled out here.
		if( m_LoadRequest != null ){
			if( !m_LoadRequest.isBusy ){
				RequestState( "setup" );
			}
		}
	}
	
	// アセットロード終了
	protected override void StateLoad_End( sysStateMachine state )
	{
	}
	
	// セットアップ
	protected override void StateSetup_End( sysStateMachine state )
	{
		base.StateSetup_End( state );
		SetDisp( false );
		
		// Starts hidden at the owner slot, moved right if needed so it is not left of the leader's
		// stage left edge plus one radius.
		Vector3 pos = GetPosToOwner();
		float mostLeftPos = float.MinValue;
		appStageSetting stageSetting = m_Leader.GetStageSetting();
		if( stageSetting != null ){
			mostLeftPos = stageSetting.GetMostLeftPos() + GetBodyRadius();
			if( pos.x < mostLeftPos ){
				pos.x = mostLeftPos;
			}
		}
		
		SetPos( pos );
		
		RequestAction( appCharaKobunAction.Type.NUT );
	}
}
