/*
 * Base behaviour for characters (heroes, kobun, bosses and summons) built on appObject. It loads
 * its prefab through a load and setup state sequence, switching to a placeholder asset when the
 * real one is missing, then registers its action set. Each frame Update resets a hero's jump
 * counter, InterruptAction forces falling or the win pose, and RequestAttackAction chooses between
 * critical, normal and air-landing attacks. Outside input calls OnOperationHold each frame before
 * UpdateOperationTime, and the hold time that builds up feeds the charge checks. Team abilities
 * are read through GetTeam, and the kobuns property scans the manager's whole list on every read.
 */
using UnityEngine;

// 味方キャラ、ボス含む
// 基本はここに書いて。
[AddComponentMenu("Scripts/Objects/Chara/appChara")]
public class appChara : appObject
{
	// 基本情報
	protected appCharaElement m_Element;
	protected appCharaManager m_Manager;

	/// <summary>
	/// IsEnableJump hard-codes the matching rule: counts 0 and 1 allow a jump, which gives one
	/// ground jump plus one air jump.
	/// </summary>
	const int JUMP_COUNT = 2;		///< ジャンプ可能回数

	/// <summary>
	/// Upper bound, in seconds, that UpdateOperationTime clamps m_HoldTime to.
	/// </summary>
	const float HOLDTIME_MAX = 5.0f;	///< ほっときKO発生時間

	protected GameObject	m_Root;

	/// <summary>
	/// Set by OnOperationUpdate, cleared by ResetOperationUpdate and ResetOperationTime, and read
	/// through IsOperationUpdate.
	/// </summary>
	bool m_OperationUpdate = false;					///< 操作更新
	/// <summary>
	/// UpdateOperationTime clears this after using it, so OnOperationHold must set it again before
	/// every update; one missed frame drops the hold time back to zero.
	/// </summary>
	bool m_HoldOn = false;						///< 長押し中
	float m_HoldTime = 0.0f;					///< 長押し時間

	int m_JumpCount = 0;						///< ジャンプ回数
	/// <summary>
	/// Raised by AddJumpComboCount, cleared by ResetJumpComboCount and tested by IsJumpComboLimit.
	/// </summary>
	int m_JumpComboCount = 0;					///< ジャンプコンボ回数
	
	bool m_DashAttack = false;					///< ダッシュ攻撃
	
	// キャラクター種別
	public enum CharaType
	{
		NONE = 0,			///< なし
		HERO,				///< 味方
		KOBUN,				///< 子分
		BOSS,				///< ボス
		SUMMON,				///< 召喚獣
		MAX,				///< 最大
	}

	// ロード用キャラ名
	public override string NODATA_FILE
	{
		// Placeholder file loaded from prefabs/chara/ when the real asset is missing or fails to
		// load; NODATA_OBJECT names the prefab inside it.
		get { return "cha_006_000_Sw_01"; }
	}

	public override string NODATA_OBJECT
	{
		get { return "cha_006_000_Sw_01"; }
	}
	
	public override string ToString()
	{
		return "chara_" + GetId();
	}
	
	public GameObject root
	{
		get { return m_Root; }
	}
	
	public appCharaElement element
	{
		get { return m_Element; }
	}
	
	public virtual bool isHero { get { return m_Element.isHero; } }
	public virtual bool isKobun { get { return m_Element.isKobun; } }
	// このキャラを先頭にしている子分.
	public appCharaKobun[] kobuns { get { return appCharaManager.instance.GetList().FindAll( o => o is appCharaKobun && ((appCharaKobun)o).GetLeader() == m_Element ).ConvertAll( o => (appCharaKobun)o ).ToArray(); } }
	public virtual bool isBoss { get { return m_Element.isBoss; } }
	public virtual bool isSummon { get { return m_Element.isSummon; } }

	protected override void Awake()
	{
		base.Awake();

		m_Manager = appCharaManager.instance;
	}
	
	public override bool Initialize( appObjectElement element )
	{
		// Assigned before the base call, so the typed element is already set even when
		// base.Initialize fails and false is returned.
		m_Element = element as appCharaElement;
		if( !base.Initialize( element ) ){
			return false;
		}
		m_Root = this.gameObject;

		SetActionPause( true );
		// Sized by appCharaAction.Type.MAX; appCharaKobun overrides InitializeAction and sizes by
		// its own enum instead.
		InitializeAction( (int)appCharaAction.Type.MAX );

		return true;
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

		// Only heroes reset jumps here. On the ground the count clears when the floor hit
		// succeeds, and in the air it clears while isAirWait holds. Neither reset happens during
		// OPEN_GATE, so jumps used before that action stay counted through it.
		if( isHero ){	// ヒーロー
			if( isGroundMode ){	// 地上
				if(GetActionType() != (int)appCharaAction.Type.OPEN_GATE) {
					if( IsFloorHitResult() ){
						m_JumpCount = 0;
					}
				}
			}else{	// 空中
				if(GetActionType() != (int)appCharaAction.Type.OPEN_GATE) {
					if( isAirWait ){
						m_JumpCount = 0;
					}
				}
			}
		}
	}
	
	public override void InitializeParam()
	{
		base.InitializeParam();
	}
	
	public override void SetupParam()
	{
		base.SetupParam();
	}
	
	public override float GetAngerMax()
	{
		return m_Element.GetAngerMax();
	}
	
	// クリティカル率取得
	public virtual float GetCriticalRate()
	{
		// The condition system adjusts the element's base rate, and the result is scaled to a
		// percentage for the 0 to 100 roll in RequestAttackAction; for example, an adjusted 0.05
		// returns 5.
		float criticalRate = m_Condition.CalcValue( appCondition.Type.CRT, m_Element.GetCriticalRate() );
		return criticalRate * 100.0f;
	}
	
	// Hit関係初期化
	protected override void SetupHit()
	{
		base.SetupHit();

		// Characters both take and deal hits and collide with level geometry; appCharaKobun turns
		// damage hits back off after this call.
		SetDamageHitEnable( true );
		SetAttackHitEnable( true );
		SetDefaultAttackActivate();
		SetHitCheckGeo( true );
	}
	
	// Hitチェック
	protected override void CheckHit()
	{
		base.CheckHit();
	}

	// アクション生成
	protected override void SetupAction()
	{
		if( m_Action != null ){
			m_Action.Add( new appCharaAction_Nut( this )  );
			m_Action.Add( new appCharaAction_Run( this ) );
			m_Action.Add( new appCharaAction_Nockback( this) );
			m_Action.Add( new appCharaAction_Blow( this) );
			m_Action.Add( new appCharaAction_ConditionDamage( this) );
			m_Action.Add( new appCharaAction_Dead( this ) );
			m_Action.Add( new appCharaAction_Revive( this ) );
			m_Action.Add( new appCharaAction_Fall( this) );
			m_Action.Add( new appCharaAction_Win( this) );
			m_Action.Add( new appCharaAction_AirSwap( this ) );
			m_Action.Add( new appCharaAction_AirLanding( this ) );
			
			// ATTACK and CRITICAL are registered under an explicit type key, unlike the entries
			// above.
			m_Action.Add( appCharaAction.Type.ATTACK, new appCharaAction_Attack( this ) );
			m_Action.Add( appCharaAction.Type.CRITICAL, new appCharaAction_Critical( this ) );
		}
	}

	public override void SetActionPause( bool sw )
	{
		base.SetActionPause( sw );
	}

	// 攻撃開始リクエスト
	public override bool RequestAttackAction( System.Object work )
	{
		// On the ground a critical is tried first when Random.Range(0, 100) falls below
		// GetCriticalRate, so a rate of 5 wins about one roll in twenty. If the CRITICAL request
		// is refused, a normal ATTACK is requested instead. In the air every attack request
		// becomes AIR_LANDING.
		if( isGroundMode ){
			// クリティカル判定
			if( UnityEngine.Random.Range( 0.0f, 100.0f ) < GetCriticalRate() ){
				if( RequestAction( appCharaAction.Type.CRITICAL, work ) ){
					return true;
				}
			}
			return RequestAction( appCharaAction.Type.ATTACK, work );
		}else{
			return RequestAction( appCharaAction.Type.AIR_LANDING, work );
		}
	}

	// 割り込みアクション
	protected override void InterruptAction()
	{
		// Only ground mode interrupts, and a character already falling is left alone. Off the
		// floor with no upward speed it starts FALL, so a rising jump is not cut short.
		if( isGroundMode ){
			if( !IsAction( appCharaAction.Type.FALL ) ){
				if( !IsFloorHitResult() ){
					if( GetUpperSpeed() <= 0.0f ){
						RequestAction( appCharaAction.Type.FALL );
					}
				} else if( GetWinFlag() ) {
					// On the floor with the win flag set, the win pose is forced once. It waits
					// while the current boss's owner is an appCharaBoss that has not reached
					// isDeadEnd, and it wins at once when there is no boss element or the owner is
					// not an appCharaBoss.
					if( action.current.type != (int)appCharaAction.Type.WIN ) {
						// ボスが倒れきっていたら勝利
						appCharaElement bossElement = appTeamManager.localTeam.stageSetting.GetBossElementCurrent();
						if( bossElement != null ){
							appCharaBoss boss = bossElement.GetOwner() as appCharaBoss;
							if( boss == null || boss.isDeadEnd ){
								RequestActionForce( appCharaAction.Type.WIN );
							}
						}else{
							RequestActionForce( appCharaAction.Type.WIN );
						}
					}
				}
			}
		}else{
		}
	}

	// ダッシュ攻撃を持っているか
	public bool HasDashAttack()
	{
		// Dash attack, jump combo and guard buff belong to the team; a character with no team has
		// none of them.
		appTeam team = GetTeam();
		if( team != null ){
			return team.HasDashAttack();
		}
		return false;
	}
	
	// ジャンプコンボを持っているか
	public bool HasJumpCombo()
	{
		appTeam team = GetTeam();
		if( team != null ){
			return team.HasJumpCombo();
		}
		return false;
	}
	
	// ガードバフをもっているか
	public bool HasGuardBuff()
	{
		appTeam team = GetTeam();
		if( team != null ){
			return team.HasGuardBuff();
		}
		return false;
	}
	
	// 空中ジャンプ開始(ダッシュ)
	public void SetForwardJumpPow( float pow )
	{
		// 何もしない
	}
	
	// 空中ジャンプ開始(ダッシュ)取得
	public float GetForwardJumpPow()
	{
		return 0.0f;
	}
	
	// 空中ジャンプ発動
	public void SetDoubleJumpOn(  )
	{
		m_JumpCount++;
	}

	// ジャンプ回数取得
	public int GetJumpCount()
	{
		return m_JumpCount;
	}

	// ジャンプ可能か
	public bool IsEnableJump()
	{
		// Allows the ground jump at count 0 and one air jump at count 1; SetDoubleJumpOn raises
		// the count and Update clears it on landing.
		if( m_JumpCount == 0 ){
			return true;
		}else if( m_JumpCount == 1 ){	// ダブルジャンプ
			return true;
		}
		return false;
	}
	
	// ダッシュジャンプ中か
	public bool IsForwardJump()
	{
		// ダッシュできなくなったので、ダッシュしない
		return false;
	}
	
	// ジャンプコンボ回数クリア
	public void ResetJumpComboCount()
	{
		m_JumpComboCount = 0;
	}
	
	// ジャンプコンボ回数足し
	public void AddJumpComboCount()
	{
		m_JumpComboCount++;
	}
	
	// ジャンプコンボ回数上限確認
	public bool IsJumpComboLimit()
	{
		// True only while no combo has been counted since the last reset; a single
		// AddJumpComboCount makes it false.
		return (m_JumpComboCount < 1);
	}
	
	// ダッシュ攻撃許可セット
	public void SetDashAttack( bool sw )
	{
		m_DashAttack = sw;
	}
	
	// ダッシュ攻撃開始
	public bool IsDashAttack()
	{
		return m_DashAttack;
	}

	public override void SetCtrl( bool sw )
	{
		base.SetCtrl( sw );
	}

	public override void SetDisp( bool sw )
	{
		base.SetDisp( sw );
	}

	public override void SetPos( Vector3 pos )
	{
		base.SetPos( pos );
	}

	public override void SetOffset( Vector3 offset )
	{
		base.SetOffset( offset );
	}

	// 操作時間更新
	public void UpdateOperationTime( float deltaTime )
	{
		// While actions are paused or a direction plays, the element is marked STOP and the hold
		// state is left as it is, so hold time carries on from its old value afterwards.
		if( IsActionPause() ||
			IsDirection() ){	// 演出中や待機中は操作しないので時間を伸ばす
			m_Element.SetOperationType( OperationType.STOP );
			return;
		}

		// Falling in ground mode wipes all operation state, and so does a hero's guard or jump, so
		// no charge carries over from those.
		if( isGroundMode ){	// 地上モード
			if( !IsFloorHitResult() ){	// 落下中
				ResetOperationTime();
				return;
			}
		}
		
		if( isHero ){	// 自分が主人公
			appCharaAction.Type actionType = (appCharaAction.Type)GetActionType();
			switch( actionType ){
			case appCharaAction.Type.GUARD:
			case appCharaAction.Type.JUMP:
			case appCharaAction.Type.JUMP_ATTACK:
				ResetOperationTime();
				return;
			}
		}
		
		// 操作中时間更新
		if( m_HoldOn ){
			// Hold time grows only on updates that follow an OnOperationHold call and returns to
			// zero on the first update without one. At 60 updates a second with the hold kept, 300
			// updates reach the 5 second cap, and the value then stays at 5.
			m_HoldOn = false;
			m_HoldTime += deltaTime;
			if( m_HoldTime >= HOLDTIME_MAX ){
				m_HoldTime = HOLDTIME_MAX;
			}
		}else{
			m_HoldTime = 0.0f;
		}
	}
	
	// 操作タイプセット
	public void SetOperationType( OperationType operationType )
	{
		// Clears hold and update state before the new type is set on the element.
		ResetOperationTime();
		m_ElementBase.SetOperationType( operationType );
	}
	
	// 操作更新リセット
	public void ResetOperationUpdate()
	{
		m_OperationUpdate = false;
	}

	// 操作時間リセット
	public void ResetOperationTime()
	{
		m_OperationUpdate = false;
		m_HoldOn = false;
		m_HoldTime = 0.0f;
	}

	// ほっとき時間リセット
	public void ResetOperationHoldTime()
	{
		m_HoldOn = false;
		m_HoldTime = 0.0f;
	}
	
	// チャージ時間取得
	public float GetChargeTime()
	{
		return m_HoldTime;
	}
	
	// 操作中
	public void OnOperationHold()
	{
		m_HoldOn = true;
	}

	// 操作更新
	public void OnOperationUpdate()
	{
		m_OperationUpdate = true;
	}

	// チャージONか
	public bool IsChargeOn()
	{
		// False when the element has no charge info or the info is marked invalid; otherwise the
		// charge info decides from the current hold time.
		appAttackParam.ChargeInfo chargeInfo = m_ElementBase.GetChargeInfo();
		if( chargeInfo == null ){
			return false;
		}
		if( !chargeInfo.isValid ){
			return false;
		}
		float holdTime = GetChargeTime();
		return chargeInfo.IsChargeOn( holdTime );
	}

	// 蘇生
	public void SetRevive()
	{
		// The revival_eff animation is used only when the current area's boss owner is an
		// appCharaBossNecromancer past its revive and this character has that animation; otherwise
		// revival plays. OnRevive then forces REVIVE, and two state options are set on the
		// element.
		string animName = "revival";
		appStageSetting.AreaInfo area = appTeamManager.localTeam.stageSetting.GetCurrentArea();
		if( area != null ){
			appCharaElement boss = area.GetBossElement();
			if( boss != null ){
				appCharaBossNecromancer necromancer = boss.GetOwner() as appCharaBossNecromancer;
				if( necromancer && necromancer.IsAfterRevive && HasAnim( "revival_eff" ) ){
					animName = "revival_eff";
				}
			}
		}
		PlayAnim( animName );

		OnRevive();
		element.SetOption(appObjectElement.OPTION_STATE_1);

		element.SetOption (appObjectElement.OPTION_STATE_2);
	}

	virtual public bool IsOperationUpdate()
	{
		return m_OperationUpdate;
	}

	public override string ChangeShader( string shaderName )
	{
		return base.ChangeShader( shaderName );
	}
	
	// 死亡予約
	protected override void OnDeadReserve()
	{
		base.OnDeadReserve();
	}

	// 死亡
	protected override void OnDead()
	{
		base.OnDead();

		// Death uses the forced request, as REVIVE and WIN do in this class.
		RequestActionForce( appCharaAction.Type.DEAD );
	}
	
	// 蘇生
	public override void OnRevive()
	{
		base.OnRevive();

		RequestActionForce( appCharaAction.Type.REVIVE );
	}

	//================================================================
	/*
		基本State
	*/
	//================================================================
	// Idle
	protected override void StateIdle_Begin( sysStateMachine state )
	{
	}
	
	// Idle
	protected override void StateIdle( sysStateMachine state )
	{
	}
	
	// Idle
	protected override void StateIdle_End( sysStateMachine state )
	{
	}
	
	// アセット取得
	protected override void StateLoad_Begin( sysStateMachine state )
	{
		// When the asset data is missing, or the downloader does not know the file under its
		// lowercase name, m_NoData is set and NODATA_FILE loads instead.
		appObjectData.AssetBase asset = m_Element.data.GetAsset();
		if( asset != null ){
			if( appAsset.downloader.GetDownloadFile( asset.GetFileName().ToLower() ) == null ){
				appDebugMenu.LogError( "Not file > " + asset.GetFileName() );
				m_NoData = true;
				m_LoadRequest = appAsset.loader.Load( true,
				                                     "prefabs/chara/" + NODATA_FILE,
				                                     null );
				
			}else{
				m_LoadRequest = appAsset.loader.Load( true,
				                                     "prefabs/chara/" + asset.GetFileName(),
				                                     null );
			}
		}else{
			appDebugMenu.LogError( "Not asset param > " + this.ToString() );
			m_NoData = true;
			m_LoadRequest = appAsset.loader.Load( true,
			                                     "prefabs/chara/" + NODATA_FILE,
			                                     null );
		}
	}

	// アセットロード待ち
	protected override void StateLoad( sysStateMachine state )
	{
		// Waits until a request exists and is no longer busy, then moves to setup. If the prefab
		// is not found in the loaded file, it unloads that file, starts the placeholder load and
		// stays in this state, so a later frame reads NODATA_OBJECT.
		if( m_LoadRequest == null ){
			return;
		}
		if( m_LoadRequest.isBusy ){
			return;
		}
		
		if( !m_NoData ){
			appObjectData.AssetBase asset = m_ElementBase.dataBase.GetAsset();
			if( asset != null ){
				m_LoadObject = m_LoadRequest.LoadObject<GameObject>( asset.GetObjectName() + ".prefab" );
			}
		}else{
			m_LoadObject = m_LoadRequest.LoadObject<GameObject>( NODATA_OBJECT + ".prefab" );
		}
		
		if( m_LoadObject != null ){
			RequestState( "setup" );
		}else{
			appDebugMenu.LogError( "faild object load > " + this.ToString() );
			m_LoadRequest.Unload( true );
			m_NoData = true;
			m_LoadRequest = appAsset.loader.Load( true,
			                               "prefabs/chara/" + NODATA_FILE,
			                               null ); 
		}
	}

	// アセットロード終了
	protected override void StateLoad_End( sysStateMachine state )
	{
		// When the placeholder art is used, the params are swapped too: allies get NONE data at
		// level 1 and others get ENEMY_NONE data at GetLevelMax.
		if( m_NoData ){	// データがなかったので
			if( isAlly ){
				m_Element.SetData( appCharaParam.GetData( appCharaParam.Id.NONE ), 1 );
			}else{
				m_Element.SetData( appCharaParam.GetData( appCharaParam.Id.ENEMY_NONE ), GetLevelMax() );
			}
		}
	}
	
	// セットアップ
	protected override void StateSetup_Begin( sysStateMachine state )
	{
		// The prefab is instantiated as a child of root at local zero and hidden, and
		// StateSetup_End decides whether it becomes visible.
		base.StateSetup_Begin( state );
		
		Object loadObject = m_LoadObject;
		if( loadObject != null ){
			m_Model = Object.Instantiate( loadObject ) as GameObject;
			m_Model.transform.parent = root.transform;
			m_Model.transform.localPosition = Vector3.zero;
			SetupModel();
			SetDisp( false );
		}
	}

	// セットアップ
	protected override void StateSetup_End( sysStateMachine state )
	{
		// Shown only when display is enabled and neither the default-off option nor the
		// summon-reference option is set; the NUT action starts afterwards in both cases.
		base.StateSetup_End( state );

		if( !isEnableDisp ||
			m_ElementBase.IsOption( appObjectElement.OPTION_DEFAULTDISPOFF ) ||
			m_ElementBase.IsOption( appObjectElement.OPTION_REF_SUMMON_CHARA ) ){
			
			SetDisp( false );
		}else{
			SetDisp( true );
		}
		
		RequestAction( appCharaAction.Type.NUT );

		// マルチプレイの味方かつヒーローかつ 自キャラだったら プレイヤー印をつける
		if( appCommon.instance.battleInfo.isMultiPlay &&
			isChara && 
			isAlly && 
			isHero && 
			isLocalObject  ) {
			// In multiplayer, the local player's own allied hero gets a player mark effect.
			CreateEffect_PlayerMark( "eff_player_mark", this.transform, GetDispDirc() );
		}

	}
}
