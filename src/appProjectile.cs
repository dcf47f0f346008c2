/*
 * Drives one projectile from an appProjectileParam.Data record that holds indexed lists of
 * actions, processes, colliders, resources and generators. Initialize (or its Enemy and Ally
 * wrappers) stores the setup, and _Initialize builds models and effects, starts the first action,
 * creates colliders and copies the generator settings; Update assumes all of that has run. On each
 * unpaused frame, Update derives the time and slow scales and advances timers and sound. Unless
 * hit stop holds, it then runs the movement handler that OnStartAction chose, updates generators,
 * runs Events and writes the transform. Events tests collisions, sends damage or recovery through
 * SendDamage and calls the handlers registered for the current action; those handlers call
 * EventProcess, which can kill the projectile, switch action or start generators. The world
 * position is the start point, or a synced source transform plus an offset, plus PosOffset and
 * PosOffset2, and GetPos caches it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 飛び道具の基底クラス.
/// </summary>
[AddComponentMenu("Scripts/Projectile/appProjectile")]
[System.SerializableAttribute]
public class appProjectile : sysMonoBehaviour
{
	//==================================================================================
	// Field.
	//==================================================================================

	// 定数.
	protected const float		GRAVITY					= 9.8f;
	/// <summary>
	/// Stronger pull used by the Parabola setups: three times GRAVITY, which is 29.4 units per
	/// second squared. It is stored into m_Gravity and subtracted from m_Move.y per unit of action
	/// time.
	/// </summary>
	private const float			PARABOLA_GRAVITY		= 9.8f * 3f;				// 放物線重力.
	/// <summary>
	/// Length of m_categoryRandomParam; SetupProjActionCondition rolls one value from 0 to 100 for
	/// each of these categories on every action start.
	/// </summary>
	protected const int			RANDOM_CATEGORY_NUM		= 8;						// 確率計算のカテゴリ数.

	/// <summary>
	/// Dirty flag for the cached position. The PosOffset and PosOffset2 setters and SetPosOffset
	/// raise it, and GetPos lowers it after rebuilding m_BackupPos.
	/// </summary>
	protected bool				m_PosUpdate;
	/// <summary>
	/// Last position built by GetPos. It is returned unchanged while nothing has raised m_PosUpdate
	/// and no source transform is synced.
	/// </summary>
	protected Vector3			m_BackupPos;
	/// <summary>
	/// Accumulated displacement from the start point, or from the synced source transform plus
	/// m_SyncOffset. Most movement handlers add m_Move times the action step here each frame.
	/// </summary>
	protected Vector3			m_PosOffset;
	/// <summary>
	/// Second additive offset. Warp and the curve handlers overwrite it every frame instead of
	/// adding to it, so their jitter or wave does not build up in the travelled path.
	/// </summary>
	protected Vector3			m_PosOffset2;
	/// <summary>
	/// Sum of both offsets, captured in Update just before Action moves the projectile. GetPosPrev
	/// turns it into last frame's position for the floor sweep, and EventOther_MoveEnd compares
	/// against it.
	/// </summary>
	protected Vector3			m_PosOffsetPrev;
	protected Vector3			m_StartPos;			// 生成位置.
	/// <summary>
	/// Aimed position. Initialize gives it the start point's z. Every OnStartAction adds a fresh
	/// random offset on top of the current value, so the offsets of successive actions add up.
	/// </summary>
	protected Vector3			m_Target;			// 狙っている位置.
	/// <summary>
	/// Unit heading, normally from m_StartPos toward m_Target. It also sets the facing (isLeftDirc)
	/// used for colliders, effects and model rotation.
	/// </summary>
	protected Vector3			m_Direction;		// 進行方向.
	protected Vector3			m_Move;				// 移動量.
	/// <summary>
	/// Scalar speed. OnStartAction reloads it from the action's startVelocity only when asked to,
	/// so an action can inherit the speed the previous one reached.
	/// </summary>
	protected float				m_Velocity;			// 速度.
	/// <summary>
	/// Unscaled frame time, read from sysTimerManager at the top of each Update. The countdowns for
	/// the time scale, slow scale, hit stop and hit intervals run on it.
	/// </summary>
	protected float				m_DeltaTime;		// game去からの経過時間（キャラ依存）.
	protected float				m_TimeScaleFromParam;// タイムスケール値（パラメタから注入）.
	protected float				m_TimeScaleElapse;	// タイムスケール経過時間（外部からの注入）.
	/// <summary>
	/// Countdown length for the external time scale, in unscaled seconds. A negative value means no
	/// countdown runs, so m_TimeScale keeps whatever value was set.
	/// </summary>
	protected float				m_TimeScaleDist;	// タイムスケール経過時間（外部からの注入）.
	protected float				m_TimeScale;		// タイムスケール値（外部からの注入）.
	protected float				m_SlowScaleFromParam;// スローモーション（パラメタから注入）.
	protected float				m_SlowScaleElapse;	// スローモーション経過時間（外部からの注入）.
	/// <summary>
	/// Countdown length for m_SlowScale. While it is negative, UpdateSlowScale leaves the slow
	/// scale alone; Initialize starts it at -1.
	/// </summary>
	protected float				m_SlowScaleDist;	// スローモーション時間（外部からの注入）.
	protected float				m_SlowScale;		// スローモーション（外部からの注入）.
	/// <summary>
	/// Element that fired the projectile. It may be null, because InitializeTargetEnemy passes
	/// none. AutoSearch, IsOwnerAction and the weapon-level generator offset read it without a
	/// check, so those paths need an owner.
	/// </summary>
	protected appObjectElement	m_OwnerElem;				// 親の所有しているオブジェクト.
	/// <summary>
	/// Set only by ForceDead. Once it is set, Update and Action skip all work, but colliders and
	/// resources stay in place.
	/// </summary>
	protected bool				m_Dead;				// 死.

	/// <summary>
	/// Source data for the whole projectile; actions, processes, colliders and resources are all
	/// looked up in it by index.
	/// </summary>
	protected appProjectileParam.Data		m_OrgParam;				// 設定値.
	protected Transform						m_CacheTrans;
	protected appObjectLayer				m_ObjectLayer;
	/// <summary>
	/// Defence kind used when an action's attack data leaves damageKindId at NONE. SetDamageKind
	/// may replace it.
	/// </summary>
	protected appAttackParam.DamageKind		m_MainDmgKind;
	/// <summary>
	/// Attribute used for damage when the attack data says NONE. It also picks the
	/// attribute-specific models, effects and sound ids.
	/// </summary>
	protected appCommonParam.AttrType		m_MainAttrType;

	/// <summary>
	/// Damage type handed to every DamageMessage; NORMAL unless SetDamageType changes it.
	/// </summary>
	protected appObject.DamageType			m_DamageType;
	/// <summary>
	/// Optional prepared attack. When it is set, SendDamage takes its damage values instead of
	/// building them from the action data.
	/// </summary>
	protected appAttackParam.Attack			m_attackParam;
	/// <summary>
	/// Power for targets that are not gimmicks. Above float.Epsilon, SendDamage uses the
	/// power-taking DamageMessage constructor, and recovery hits switch to a fixed heal of this
	/// value times the damage.
	/// </summary>
	protected float							m_DamageMarginPowUnit;			// 与えるダメージの補正値.
	/// <summary>
	/// Power used instead of m_DamageMarginPowUnit when the target is a gimmick.
	/// </summary>
	protected float							m_DamageMarginPowGmk;			// 与えるダメージの補正値.
	/// <summary>
	/// Multiplier on the damage rate; 1 by default. CopyForGenerate multiplies it further for child
	/// projectiles.
	/// </summary>
	protected float							m_DamageMarginRate;				// 与えるダメージの補正値.

	/// <summary>
	/// Transform the projectile is synced to. While it is set, GetPos measures everything from its
	/// current position plus m_SyncOffset instead of from m_StartPos.
	/// </summary>
	protected Transform						m_SrcTrans;
	protected Vector3						m_SyncOffset = Vector3.zero;

	/// <summary>
	/// Condition processor applied on damage. SetupProjActionCondition and SetCondition replace it,
	/// and SendDamage evaluates it on each hit.
	/// </summary>
	protected appConditionProcessor			m_ConditionProcessor;

	/// <summary>
	/// Total hit limit for the projectile; zero or less means unlimited. When a total limit is set,
	/// CheckHitCount ignores the per-object limit.
	/// </summary>
	protected int							m_HitCntTotalNum;
	/// <summary>
	/// Hits allowed per target object; zero or less means unlimited. It is consulted only while no
	/// total limit is set.
	/// </summary>
	protected int							m_HitCntPerObjectNum;
	/// <summary>
	/// Minimum unscaled seconds between hits, shared by the total and per-object counters; zero or
	/// less disables the wait.
	/// </summary>
	protected float							m_HitInterval;

	/// <summary>
	/// Raised by RequestOuter and cleared by EventOther_RequestOuter when that handler fires, so
	/// each request triggers at most one process.
	/// </summary>
	protected bool							m_RequestOuter;

	protected bool							m_EnableHitStop;				// ヒットストップ有効.
	/// <summary>
	/// True while hit stop freezes movement; during that time Update only counts m_HitStopTime
	/// down.
	/// </summary>
	protected bool							m_HitStopActive;				// ヒットストップ実行中.
	protected float							m_HitStopTime;					// ヒットストップ時間.

	protected bool							m_EnableBound;					// 弾む有効.
	/// <summary>
	/// Factor applied to vertical speed on a bounce: a rate of 0.5 turns a fall at 10 into a rise
	/// at 5.
	/// </summary>
	protected float							m_BoundRate = 1.0f;				// 弾むレート.

	/// <summary>
	/// Element that the homing branch of the movement handlers steers toward. It is cleared when it
	/// or the owner dies, or when it leaves the view cone.
	/// </summary>
	protected appObjectElement						m_HomingTarget;					// ホーミングターゲット.
	/// <summary>
	/// Per-axis multipliers on the action's homingHorizonal and homingVertical blend factors.
	/// </summary>
	protected float							m_HomingRateX = 1.0f;			// ホーミングレート.
	protected float							m_HomingRateY = 1.0f;			// ホーミングレート.

    /// <summary>
    /// Which side the colliders hit. Default asks the owner element for categories, while Enemy and
    /// Ally use fixed categories. CreateAttackHit and CreateRecoverHit turn Default into Enemy or
    /// Ally when there is no owner.
    /// </summary>
    public enum HitTargetSide
    {
        Default,
        Ally,
        Enemy,
    }

	protected HitTargetSide							m_HitTargetSide;				// 誰をヒットさせるか.

	/// <summary>
	/// Optional on-screen marker, created by OnStartAction for actions that have a uiType. Update
	/// moves it to the projectile position plus the action's uiOffset.
	/// </summary>
	private appUIProjectile					m_ProjectileUI;

	protected bool							m_IsRangeAttackMaster;

	/// <summary>
	/// Per-instance generator settings, indexed like the param's generator list. Entries for
	/// disabled generators stay null. StartGenerate reads them, and SetGeneratorParam overwrites
	/// slot 0.
	/// </summary>
	protected appProjectileParam.Data.GeneratorParam[]	m_TempGeneratorParams = null;

	// オンファイアSE.
	private bool							m_IsOnStartSE = true;
	/// <summary>
	/// Number of times the on-start sound has played, compared with its repeatCount.
	/// </summary>
	private int								m_OnStartSEPlayCount;
	/// <summary>
	/// Time-scaled seconds since the last on-start play; CheckSEPlay decides from this and the play
	/// count.
	/// </summary>
	private float							m_OnStartSEElapse;
	/// <summary>
	/// Channel of the on-start sound, kept so that a looping sound can be paused, resumed and
	/// stopped.
	/// </summary>
	private int								m_OnStartSEChannel = sysSoundManager.INVALID_CHANNEL;
	private string							m_OnStartSESoundId = string.Empty;

	/// <summary>
	/// Damage record shared with child projectiles. CopyForGenerate adds each child to the record's
	/// projectile list and hands it the same record.
	/// </summary>
	protected appObject.DamageRecord		m_CacheDamageRecord;

	/// <summary>
	/// Per-target hit counters keyed by instance id, created on the first hit against each target.
	/// </summary>
	protected List<HitCountInfo>			m_HitCntTbl;
	/// <summary>
	/// Counter for all hits together; Initialize and SetupHitCount clear it to zero.
	/// </summary>
	protected HitCountInfo					m_HitCntTotal;

	/// <summary>
	/// Per-frame products computed at the top of Update. m_FinalTimeScale also times the event
	/// timer and the on-start sound. m_ActionTimeScale, the full product times delta, is the step
	/// every movement handler uses.
	/// </summary>
	private float							m_FinalTimeScale;				// 作用する時間スケール.
	private float							m_FinalSlowScale;				// 作用するスローモーション.
	private float							m_FinalScale;					// タイムスケールとスローの統合量.
	private float							m_ActionTimeScale;				// 有効なアクション変化量.
	/// <summary>
	/// Pause state seen on the previous frame, so OnPauseStart and OnPauseEnd run once per change
	/// instead of every frame.
	/// </summary>
	private bool							m_PrePause;

	//============================================================
	// 型.
	//============================================================
	public enum UITypes
	{
		NONE = 0,
		TAP,
		REPEAT,
		CHARGE,
		SWIPE_L,
		SWIPE_U,
		SWIPE_R,
		SWIPE_D,
	}

	/// <summary>
	/// Timestep returning type of actiaon.
	/// </summary>
	public delegate void PlayActionFunc(appProjectileParam.Data.ActionParam action);

	//==================================================================================
	// 公開処理.
	//==================================================================================
	protected Vector3 PosOffset {
		get { return m_PosOffset; }
		// Every write raises m_PosUpdate, including compound forms such as PosOffset += v, so the
		// next GetPos rebuilds the cached position.
		set {
			m_PosOffset = value;
			m_PosUpdate = true;
		}
	}

	protected Vector3 PosOffset2 {
		get { return m_PosOffset2; }
		set {
			m_PosOffset2 = value;
			m_PosUpdate = true;
		}
	}

    /// <summary>
    /// Set by the AutoSearch setup. When it is true, StartGenerate shifts each generator's
    /// projectile id by the owner's weapon level minus one.
    /// </summary>
    public bool IsGenerateIdFromWeaponLevel
    {
        get;
        set;
    }

	public Vector3 StartPos { get { return m_StartPos; } }
	public Vector3 Target { get { return m_Target; } }
	public float TimeScale { get { return m_TimeScale; } }
	public float SlowScale { get { return m_SlowScale; } }
	/// <summary>
	/// Transformオブジェクトのキャッシュ.
	/// </summary>
	protected Transform ownTrans{ get{ return (m_CacheTrans); } }
	/// <summary>
	/// Perオブジェクトと１つの攻撃判定毎にヒット制限があるかを調べる.
	/// </summary>
	protected bool isHitPerObjectInfinity { get { return(m_HitCntPerObjectNum <= 0); } }
	/// <summary>
	/// 攻撃判定毎にヒット制限があるかを調べる.
	/// </summary>
	protected bool isHitTotalInfinity { get { return(m_HitCntTotalNum <= 0); } }

	/// <summary>
	/// A heading with x exactly zero counts as right, so exactly one of these two properties is
	/// true at any time.
	/// </summary>
	public bool isLeftDirc { get { return(m_Direction.x < 0.0f); } }
	public bool isRightDirc { get { return(0.0f <= m_Direction.x); } }

	public Vector3 targetPos { get { return(m_Target); } }
	public appObjectElement ownerElem {
		get { return(m_OwnerElem); }
	}

	public Vector3 direction { get { return(m_Direction); } }

    public appProjectile.HitTargetSide hitTargetSide {
		get { return(m_HitTargetSide); }
	}

	public appObjectLayer objectLayer {
		get { return(m_ObjectLayer); }
	}

	public long OwnIdentifier()
	{
		return m_OrgParam.ownIdentifier ;
	}

	/// <summary>
	/// Reads the current action's type, telling a parked projectile from a moving one.
	/// </summary>
	public bool	isCurrentStop
	{
		get { return(m_OrgParam.action[ m_NowAction ].type == appProjectileParam.Data.ActionType.Stop) ; }
	}

	/// <summary>
	/// True when the base data has homing or any enabled generator copy does. Null slots for
	/// disabled generators are skipped.
	/// </summary>
	public bool haveHorming {
		get {
			if (m_OrgParam.haveHoming) return true;
			if (null != m_TempGeneratorParams && m_TempGeneratorParams.Length > 0) {
				for (int i=0,imax=m_TempGeneratorParams.Length; i<imax; ++i) {
					var gene = m_TempGeneratorParams[i];
					if (null!=gene && gene.IsEnable() && gene.haveHoming) return true;
				}
			}
			return false;
		}
	}

	public bool isHitAttack {
		get { return(m_IsHitAttack); }
	}

	/// <summary>
	/// Sets the side before Initialize, because CreateAttackHit reads it while colliders are built.
	/// No owner element is passed.
	/// </summary>
	public virtual void InitializeTargetEnemy( appObjectLayer objectLayer, Vector3 pos_offset, Vector3 target, appProjectileParam.Data param )
    {
        m_HitTargetSide = HitTargetSide.Enemy;

        Initialize(objectLayer, null, pos_offset, target, param);
    }

    /// <summary>
    /// Same as the Enemy variant, but it aims at the player side and keeps the given owner element.
    /// </summary>
    public virtual void InitializeTargetAlly(appObjectLayer objectLayer, appObjectElement element, Vector3 pos_offset, Vector3 target, appProjectileParam.Data param)
    {
        m_HitTargetSide = HitTargetSide.Ally;

        Initialize(objectLayer, element, pos_offset, target, param);
    }

    /// <summary>
    /// Stores the launch setup, resets the per-instance values and finally runs _Initialize. Update
    /// reads m_OrgParam without a check, so one of the three initializers has to run before the
    /// first frame.
    /// </summary>
    public virtual void Initialize( appObjectLayer objectLayer, appObjectElement element, Vector3 pos_offset, Vector3 target, appProjectileParam.Data param )
	{
		// A null layer falls back to the default layer. The layer also decides, through
		// IsDefaultLayer, whether sounds, camera shakes and spawned objects happen at all.
		m_ObjectLayer = (null == objectLayer)?(appObjectLayer.defaultLayer):(objectLayer);
		m_OwnerElem = element;
		m_OrgParam = param;
		m_StartPos = pos_offset;
		PosOffset = Vector3.zero;
		PosOffset2 = Vector3.zero;
		// Target depth is forced to the start depth so the heading stays in the XY plane: start
		// (0,0,5) and target (3,4,0) give target (3,4,5) and direction (0.6,0.8,0).
		m_Target = new Vector3(target.x, target.y, pos_offset.z);
		m_Direction = (m_Target - pos_offset).normalized;
		m_DamageType = appObject.DamageType.NORMAL;
		m_DamageMarginPowUnit = 0.0f;
		m_DamageMarginPowGmk = 0.0f;
		m_DamageMarginRate = 1.0f;
		m_attackParam = null;

		// Minus one means no hit limit until SetHitCountPerObject, SetHitCountTotal or the
		// action's attack data supplies one.
		m_HitCntTotalNum = -1;
		m_HitCntPerObjectNum = -1;
		m_HitInterval = 0.0f;
		m_HitCntTbl = new List<HitCountInfo>();
		// The constructor leaves hitCount at 1, which per-object entries created on a first hit
		// need, so the total counter is cleared back to 0 here.
		m_HitCntTotal = new HitCountInfo();
		m_HitCntTotal.Clear();

		// ヒットストップ.
		m_EnableHitStop = m_OrgParam.hitStop;

		// 弾む.
		m_EnableBound = m_OrgParam.bound;
		m_BoundRate = m_OrgParam.boundRate;

		// ダメージ属性.
		m_MainAttrType = m_OrgParam.mainAttr;

		// 防御種類.
		m_MainDmgKind = m_OrgParam.mainDmgKindId;

		// ホーミング.
		m_HomingTarget = null;
		m_HomingRateX = 1.0f;
		m_HomingRateY = 1.0f;

		// オンファイアSE.
		m_IsOnStartSE = true;
		m_OnStartSEElapse = 0.0f;
		m_OnStartSEPlayCount = 0;

		// 時間経過.
		m_TimeScaleFromParam = m_TimeScale = 1.0f;
		m_TimeScaleDist = -1.0f;
		m_TimeScaleElapse = 0.0f;
		// スローモーション.
		m_SlowScaleFromParam = m_SlowScale = 1.0f;
		m_SlowScaleDist = -1.0f;
		m_SlowScaleElapse = 0.0f;

		// Runs last, because the OnStartAction call inside it reads the scales, targets and
		// offsets set above.
		_Initialize();
	}

	//--------------------------------------------------------------------------
	/**
	 * 初期化.
	 */
	//--------------------------------------------------------------------------
	private void	_Initialize()
	{
		// Cached first, because SetupResource parents models to this transform and every later
		// step moves it.
		m_CacheTrans = transform;
		// m_NowAction has to be set before CheckGenericParam, SetupResource and OnStartAction,
		// which all index the action list with it.
		m_NowAction = m_OrgParam.startAction;

		// 汎用パラメータ.
		CheckGenericParam() ;

		// Order matters. Models exist before OnStartAction plays animations on them. OnStartAction
		// runs before InitializeEvents, so a floor snap is part of the recorded start point.
		// Colliders are built after the action, so their size follows its hit data and heading.
		SetupResource();
		OnStartAction( true );
		InitializeEvents();
		SetupCollision();
		SetupGenerator(m_OrgParam.generators);

		// The generic flag narrows floor checks to stage geometry; by default IsHitFloor also
		// lands on gimmicks.
		if (m_GenericParam_IgnoreGimmick) {
			m_FloorCheckMasks =  new List<sysHitObject.Category>(){
				sysHitObject.Category.STAGE
			};
		}

		// Forced, so a Stop action still gets its initial rotation, which later unforced calls
		// leave alone.
		UpdateTransform(true);
		// Effects were created inactive in SetupResource and are switched on only now that the
		// transform has its real position.
		ActivateResourceEffect();

		// カメラシェイク.
		if (IsDefaultLayer() && m_OrgParam.shake != null && m_OrgParam.shake.IsEnable()) {
			// Camera shake follows the same default-layer rule as sounds.
			m_OrgParam.shake.CameraShake();
		}

	}

	//--------------------------------------------------------------------------
	/**
	 * 破棄.
	 */
	//--------------------------------------------------------------------------
	public override void	Release()
	{
		// Colliders are released first, then models and effects. The looping on-start sound and
		// any action sound channel are stopped last.
		ReleaseCollision();
		ReleaseResource();

		// ループSEは停止.
		CheckAndStopLoopSE(m_OrgParam.soundOnStart, ref m_OnStartSEChannel);
		ResetSE();
	}

	/// <summary>
	/// Pauses both tracked sound channels when the game pauses. A channel already reported as
	/// paused is dropped instead, so OnPauseEnd will not resume it and later stop calls skip it.
	/// </summary>
	protected virtual void OnPauseStart()
	{
		if( m_OnStartSEChannel != sysSoundManager.INVALID_CHANNEL )
		{
			if( !appSoundManager.instance.IsPauseSE( m_OnStartSEChannel, m_OnStartSESoundId ) )
			{
				appSoundManager.instance.PauseSE( m_OnStartSEChannel, m_OnStartSESoundId ) ;
			}
			else
			{
				m_OnStartSEChannel = sysSoundManager.INVALID_CHANNEL ;
			}
		}

		if( m_seChannel != sysSoundManager.INVALID_CHANNEL )
		{
			if( !appSoundManager.instance.IsPauseSE( m_seChannel, m_seSoundId ) )
			{
				appSoundManager.instance.PauseSE( m_seChannel, m_seSoundId ) ;
			}
			else
			{
				m_seChannel = sysSoundManager.INVALID_CHANNEL ;
			}
		}
	}
	
	/// <summary>
	/// Resumes only the channels the sound manager still reports as paused; dropped channels stay
	/// silent.
	/// </summary>
	protected virtual void OnPauseEnd()
	{
		if( m_OnStartSEChannel != sysSoundManager.INVALID_CHANNEL )
		{
			if( appSoundManager.instance.IsPauseSE( m_OnStartSEChannel, m_OnStartSESoundId ) )
			{
				appSoundManager.instance.ResumeSE( m_OnStartSEChannel, m_OnStartSESoundId ) ;
			}
		}

		if( m_seChannel != sysSoundManager.INVALID_CHANNEL )
		{
			if( appSoundManager.instance.IsPauseSE( m_seChannel, m_seSoundId ) )
			{
				appSoundManager.instance.ResumeSE( m_seChannel, m_seSoundId ) ;
			}
		}
	}

	//--------------------------------------------------------------------------
	/**
	 * 更新.
	 */
	//--------------------------------------------------------------------------
	protected void Update()
	{
		// Unscaled delta; every other timing value in the frame derives from it.
		m_DeltaTime = sysTimerManager.DeltaTime;

		// 作用する時間スケール.
		m_FinalTimeScale = m_TimeScaleFromParam * m_TimeScale ;
		// 作用するスローモーション.
		m_FinalSlowScale = m_SlowScaleFromParam * m_SlowScale ;
		// タイムスケールとスローの統合量.
		m_FinalScale = m_FinalTimeScale * m_FinalSlowScale ;
		// 有効なアクション変化量.
		m_ActionTimeScale = m_FinalScale * m_DeltaTime ;

		// The scales above are recomputed even while paused. With param time scale 1, external
		// 0.5, slow param 1 and slow 0.5, the final scale is 0.25, so at a 0.016 s frame each
		// handler moves by 0.004 s worth. isPauseChanged catches the frame on which the pause
		// state flips, so the sound hooks run once per transition.
		bool isPauseChanged = (m_PrePause != isPaused);
		if( isPaused )
		{
			if (isPauseChanged)
			{
				OnPauseStart() ;
				m_PrePause = isPaused;
			}
			// While paused nothing below runs: timers, sounds, movement, collisions and events all
			// freeze, and m_PrePause keeps the edge ready for the resume.
			return ;
		}
		else
		{
			if (isPauseChanged)
			{
				OnPauseEnd();
				m_PrePause = isPaused;
			}
		}

		// 死亡.
		if (IsDead())
		{
			// A dead projectile stops updating here; nothing in Update removes it.
			return;
		}

		// 時間スケール・スローの経過.
		UpdateTimeScale();
		UpdateSlowScale();

		// オンファイアSE.
		if (m_IsOnStartSE) {
			UpdateOnStartSE();
		}

		// oldHitStop holds the state after this frame's countdown, so movement already runs on the
		// frame the hit stop ends. SetHitStop(0.05f) at 0.02 s frames counts 0.03, 0.01 and -0.01
		// over three frozen frames, and the projectile moves again on the fourth.
		bool oldHitStop = false;
		if (IsHitStop()) {
			UpdateHitStop();
			oldHitStop = IsHitStop();
		}

		if (oldHitStop == false) {
			// Snapshot of the position before moving, used by the floor sweep in IsHitFloor and
			// the stop test in EventOther_MoveEnd.
			m_PosOffsetPrev = this.PosOffset + this.PosOffset2;
			
			// 行動.
			Action();
			
			// ジェネレーター更新.
			if (IsGeneratorUpdate)
			{
				// Generators update only after the first StartGenerate raises the flag. Events
				// then tests collisions at the moved position before UpdateTransform writes it to
				// the transform.
				UpdateGenerate();
			}

			// イベント更新.
			Events();
			
			// アクション後更新.
			UpdateTransform();
			
			// Reads the action index after Events, which may have switched action this frame, so
			// the new action's uiOffset applies at once.
			if ( m_ProjectileUI != null )
			{
				m_ProjectileUI.SetPos( GetPos() + m_OrgParam.action[m_NowAction].data.basicParam.uiOffset );
			}
		}
	}

	//--------------------------------------------------------------------------
	/**
	 * オンファイアSE更新.
	 */
	//--------------------------------------------------------------------------
	protected void UpdateOnStartSE()
	{
		// Plays the launch sound up to repeatCount times, then turns itself off through
		// m_IsOnStartSE. A missing or disabled sound turns it off at once.
		if (m_OrgParam.soundOnStart == null || !m_OrgParam.soundOnStart.IsEnable()) {
			m_IsOnStartSE = false;
			return;
		}
		appProjectileParam.Data.SoundParam onStartSE = m_OrgParam.soundOnStart;
		if (m_OnStartSEPlayCount >= onStartSE.repeatCount) {
			m_IsOnStartSE = false;
			return;
		}
		// The sound id depends on the attribute and the generated index, so siblings from one
		// generator can use different sounds.
		string soundId = onStartSE.GetSoundId(m_MainAttrType, GetGeneratedIndex());
		// Checked only before the first play. An empty id, or a projectile outside the default
		// layer, disables the launch sound for the projectile's whole life.
		if (m_OnStartSEPlayCount == 0) {
			if (string.IsNullOrEmpty(soundId)) {
				m_IsOnStartSE = false;
				return;
			}
			if (!IsDefaultLayer()) {
				m_IsOnStartSE = false;
				return;
			}
		}
		// Advanced by the time scale but not by the slow scale, unlike the action sound in
		// UpdateSE.
		m_OnStartSEElapse += m_DeltaTime * m_FinalTimeScale;
		if (onStartSE.CheckSEPlay(m_OnStartSEElapse, m_OnStartSEPlayCount)) {
			// A looping sound keeps its channel for pause and stop and is then no longer
			// scheduled. A one-shot is pitched by 1 + pitch × generated index: pitch 0.05 and
			// index 3 give 1.15, and an ungenerated projectile at index -1 gets 0.95.
			if (onStartSE.loop) {
				m_OnStartSEChannel = appSoundManager.instance.PlaySE(soundId, onStartSE.volume, true);
			}
			else {
				m_OnStartSEChannel = appSoundManager.instance.PlaySE(soundId, onStartSE.volume, 1.0f + onStartSE.pitch*GetGeneratedIndex());
			}
			++m_OnStartSEPlayCount;
			m_OnStartSEElapse = 0.0f;
			m_OnStartSESoundId = soundId;
			if (onStartSE.loop) {
				m_IsOnStartSE = false;
			}
		}
	}

	//--------------------------------------------------------------------------
	/**
	 * 更新.
	 */
	//--------------------------------------------------------------------------
	protected void UpdateTransform()
	{
		// Per-frame variant; rotation is left alone for Stop actions.
		UpdateTransform(false);
	}
	/// <summary>
	/// Writes GetPos into the transform and turns the root to m_Move's angle in the XY plane; for
	/// example, m_Move (1,1) gives 45 degrees. When models that rotate, animate or scale exist, the
	/// delegate chosen in SetupResource or AddModel does this step instead.
	/// </summary>
	protected void UpdateTransform(bool isForce)
	{
		// 位置.
		ownTrans.localPosition = GetPos();

		// 回転(Updateから分離するとここだけ実行されないから納得いかないけれど).
		if (m_UpdateResourceTransform == null) {
			appProjectileParam.Data.ActionType actType = m_OrgParam.action[m_NowAction].type;
			// A Stop action turns only on a forced update, so it keeps the angle it got at setup.
			if( actType == appProjectileParam.Data.ActionType.Stop ) {
				if (isForce) {
					ownTrans.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(m_Move.y, m_Move.x) * Mathf.Rad2Deg);
				}
			} else {
				ownTrans.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(m_Move.y, m_Move.x) * Mathf.Rad2Deg);
			}
		}
		else {
			m_UpdateResourceTransform(isForce);
		}
	}

	/// <summary>
	/// Chosen when models need updates but none scales in. The models are driven and the root keeps
	/// its current rotation.
	/// </summary>
	protected void UpdateResourceTransformRotation(bool isForce)
	{
		UpdateModel();
	}

	/// <summary>
	/// Chosen when a model scales in. The models are driven and the root is also turned to face
	/// m_Move.
	/// </summary>
	protected void UpdateResourceTransform(bool isForce)
	{
		UpdateModel();
		{
			ownTrans.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(m_Move.y, m_Move.x) * Mathf.Rad2Deg);
		}
	}

	/**
	 * 時間スケールを設定.
	 */
	public void SetTimeScale( float rate ) {
		// A zero duration is restored at the next UpdateTimeScale, so the rate covers about one
		// Update.
		SetTimeScale(0.0f,rate);
	}

	/// <summary>
	/// Sets an external time scale for time unscaled seconds. A negative time keeps it until the
	/// next call, since UpdateTimeScale ignores negative durations. SetTimeScale(2, 0.5f) at 0.02 s
	/// frames lasts about 100 frames.
	/// </summary>
	public void SetTimeScale( float time, float rate ) {
		m_TimeScaleElapse = 0.0f;
		m_TimeScaleDist = time ;
		m_TimeScale = rate ;
	}

	protected virtual void	UpdateTimeScale()
	{
		// A negative duration means no countdown is pending, and the current m_TimeScale stays as
		// it is.
		if(m_TimeScaleDist < 0.0f) {
			return;
		}

		// 経過時間を加算( m_DeltaTimeは考慮したくないので m_FinalDelta は使わない ).
		m_TimeScaleElapse += m_DeltaTime ;

		// On expiry the neutral scale is restored and the countdown disarmed.
		if( m_TimeScaleElapse >= m_TimeScaleDist ) {
			m_TimeScale = 1.0f ;
			m_TimeScaleDist = -1.0f ;
		}
	}

	/**
	 * スローモーションを設定.
	 */
	public void SetSlow( float rate ) {
		// Same one-update behaviour as SetTimeScale(rate).
		SetSlow(0.0f,rate);
	}

	/// <summary>
	/// Slow-motion counterpart of SetTimeScale(time, rate); both scales multiply into m_FinalScale.
	/// </summary>
	public void SetSlow( float time, float rate ) {
		m_SlowScaleElapse = 0.0f;
		m_SlowScaleDist = time ;
		m_SlowScale = rate ;
	}

	protected virtual void	UpdateSlowScale()
	{
		// As in UpdateTimeScale, a negative duration leaves the current slow scale in place.
		if(m_SlowScaleDist < 0.0f) {
			return;
		}

		// 経過時間を加算( m_DeltaTimeは考慮したくないので m_FinalDelta は使わない ).
		m_SlowScaleElapse += m_DeltaTime ;

		if( m_SlowScaleElapse >= m_SlowScaleDist ) {
			m_SlowScale = 1.0f ;
			m_SlowScaleDist = -1.0f ;
		}
	}

	/// <summary>
	/// Set once during _Initialize from the start action and never cleared, so later actions cannot
	/// turn these flags off.
	/// </summary>
	private bool	m_GenericParam_IgnoreGimmick = false ;
	/// <summary>
	/// When set, SendDamage applies only damage-timing conditions and sends no damage or recovery.
	/// </summary>
	private bool	m_GenericParam_BufOnly = false ;

	/**
	 * 汎用パラメータ確認.
	 */
	private void	CheckGenericParam()
	{
		// Reads exactly four generic entries of the start action, so that array needs at least
		// four. Names other than the two recognised ones are ignored.
		appProjectileParam.Data.ActionParamData.GenericParam[] genericParam = m_OrgParam.action[ m_NowAction ].data.genericParam ;

		for( int i = 0 ; i < 4 ; i++ )
		{
			switch( genericParam[ i ].name )
			{
				case "HIT_IGNORE_GIMMICK" : m_GenericParam_IgnoreGimmick = true ; break ;
				case "BUF_ONLY" : m_GenericParam_BufOnly = true ; break ;
			}
		}
	}

	//---------------------------------------------------------
	/**
	 * 親子関係にあるObjectLayerか調べる.
	 */
	//---------------------------------------------------------
	public bool		IsDefaultLayer()
	{
		// Reference comparison with the shared default layer. Only that layer plays sounds, shakes
		// the camera and spawns charas or gimmicks.
		return( m_ObjectLayer == appObjectLayer.defaultLayer ) ? ( true ) : ( false ) ;
	}

	/**
	 * 死んでいるか調べる.
	 */
	public bool IsDead() { return(m_Dead); }
	/**
	 * 強制消滅.
	 */
	public void ForceDead()
	{
		// Marks the projectile dead and silences it. Colliders and resources are not released
		// here; Update simply stops touching them.
		m_Dead = true;
		// UIも強制消滅.
		if (m_ProjectileUI)
		{
			m_ProjectileUI.ImmediateRelease();
			m_ProjectileUI = null;
		}

		// ダイイングSE.
		if (m_OrgParam.soundOnDead != null && m_OrgParam.soundOnDead.IsEnable()
			&& IsDefaultLayer()) {
			// The dying sound uses the same attribute and index rules as the launch sound,
			// including the 1 + pitch × index pitch.
			appSoundManager.instance.PlaySE(m_OrgParam.soundOnDead.GetSoundId(m_MainAttrType, GetGeneratedIndex()), m_OrgParam.soundOnDead.volume, 1.0f + m_OrgParam.soundOnDead.pitch*GetGeneratedIndex());
		}

		// Only a looping launch sound has a channel to stop; one-shots finish on their own.
		CheckAndStopLoopSE(m_OrgParam.soundOnStart, ref m_OnStartSEChannel);
	}

	/// <summary>
	/// Stops a looping sound on the given channel and clears the caller's field through ref. The id
	/// is rebuilt from the current attribute and index, and nothing happens when it comes out
	/// empty.
	/// </summary>
	private void CheckAndStopLoopSE(appProjectileParam.Data.SoundParam soundParam, ref int channel) {
		if (soundParam != null && soundParam.IsEnable() && soundParam.loop && channel != sysSoundManager.INVALID_CHANNEL) {
			string soundId = soundParam.GetSoundId(m_MainAttrType, GetGeneratedIndex());
			if (!string.IsNullOrEmpty(soundId)) {
				appSoundManager.instance.StopChannelSE(channel, soundId);
				channel = sysSoundManager.INVALID_CHANNEL;
			}
		}
	}

	/**
	 * 同期トランスフォーム.
	 */
	public void SetTransform( Transform trans, Vector3 offset )
	{
		// Syncs the projectile to a moving transform. From now on, every call to GetPos follows
		// trans plus offset plus both offsets; effects are reattached to trans and colliders
		// recomputed.
		m_SrcTrans = trans ;
		m_SyncOffset = offset ;

		if( m_SrcTrans != null ) {
			var effectParam = m_OrgParam.effectParam;
			// SetupResource sized m_ResourceEffect from effectParam, so both share indexes. Slots
			// cleared by EventProcess are skipped.
			for (int i=0,imax=effectParam.Length; i<imax; ++i) {
				if (m_ResourceEffect[i] != null) {
					m_ResourceEffect[i].Attach(m_SrcTrans,true,false);
					m_ResourceEffect[i].SetOffset(m_SyncOffset);
				}
			}

			// Collider offsets depend on position and heading, so they are rebuilt for the new
			// reference.
			UpdateCollisionSize();
		}
	}
	
	public void SetTransform( Transform trans )
	{
		SetTransform(trans, Vector3.zero);
	}

	public void	SetDamageRecord( appObject.DamageRecord dmgRec )
	{
		m_CacheDamageRecord = dmgRec ;
	}

	public void SetAttackParam(appAttackParam.Attack attackParam)
	{
		m_attackParam = attackParam;
	}

	/// <summary>
	/// Stores the power pair. Either value above float.Epsilon makes SendDamage use the
	/// power-taking damage constructors.
	/// </summary>
	public void SetDamageMarginPow(float powUnit, float powGmk)
	{
		m_DamageMarginPowUnit = powUnit;
		m_DamageMarginPowGmk = powGmk;
	}
	public void SetDamageMarginRate( float rate )
	{
		m_DamageMarginRate = rate;
	}
	public void SetDamageType( appObject.DamageType damageType )
	{
		m_DamageType = damageType ;
	}
	/// <summary>
	/// Null is ignored, so a processor set earlier stays.
	/// </summary>
	public void SetCondition( appConditionProcessor condition )
	{
		if( condition != null ) {
			m_ConditionProcessor = condition ;
		}
	}
	public void RequestOuter()
	{
		m_RequestOuter = true ;
	}

	public void SetEnableHitStop(bool enable)
	{
		m_EnableHitStop = enable;
	}

	/// <summary>
	/// Keeps the current rate.
	/// </summary>
	public void SetEnableBound( bool enable )
	{
		SetEnableBound(enable, m_BoundRate);
	}
	/// <summary>
	/// The rate is stored only when enabling; disabling leaves the previous rate for a later
	/// enable.
	/// </summary>
	public void SetEnableBound( bool enable, float rate )
	{
		m_EnableBound = enable;
		if (m_EnableBound) {
			m_BoundRate = rate;
		}
	}

	public void SetRangeAttack( bool enable )
	{
		m_IsRangeAttackMaster = enable ;
	}
	/// <summary>
	/// A null object is ignored and the current homing target kept. Passing null to the element
	/// overload clears the target.
	/// </summary>
	public void SetHomingTarget( appObject target )
	{
		if( target != null ) {
			SetHomingTarget(target.elementBase);
		}
	}

	public void SetHomingTarget( appObjectElement target )
	{
		m_HomingTarget = target ;
	}

	/// <summary>
	/// ホーミングレートを設定する.
	/// </summary>
	/// <param name="rateX"></param>
	/// <param name="rateY"></param>
	public void SetHormingRate( float rateX, float rateY )
	{
		m_HomingRateX = rateX;
		m_HomingRateY = rateY;
	}

	/// <summary>
	/// The rates are applied even when the target is null.
	/// </summary>
	public void SetHomingTarget( appObject target, float rateX, float rateY )
	{
		if( target != null ) {
			SetHomingTarget(target.elementBase);
		}
		SetHormingRate(rateX, rateY);
	}

	/// <summary>
	/// Both setters share m_HitInterval, so the last call decides the wait. SetupHitCount in
	/// OnStartAction may overwrite these values with action data.
	/// </summary>
	public void SetHitCountPerObject( int count, float interval )
	{
		m_HitCntPerObjectNum = count ;
		m_HitInterval = interval ;
	}
	public void SetHitCountTotal( int count, float interval )
	{
		m_HitCntTotalNum = count ;
		m_HitInterval = interval ;
	}

	/// <summary>
	/// 属性を設定する.
	/// </summary>
	/// <param name="attr"></param>
	public void SetAttackAttribute( appCommonParam.AttrType attr )
	{
		// 属性無し.
		if( attr == appCommonParam.AttrType.MAX )
		{
			// MAX stands for no attribute and changes nothing.
			return ;
		}

		// data.attackから属性取ってくる予定だがここでは処理がややこしいので近道しておく.
		if( m_MainAttrType == appCommonParam.AttrType.NONE
		||  m_MainAttrType == appCommonParam.AttrType.MAX )
		{
			// Applied only when the data itself set no attribute (NONE or MAX) and the new
			// attribute differs. Models and effects are picked per attribute, so they are torn
			// down, rebuilt and reactivated, and the current animation is restarted on the fresh
			// models.
			if( m_MainAttrType != attr )
			{
				m_MainAttrType = attr ;
				
				ReleaseResource();
				SetupResource();
				ActivateResourceEffect();
				
				// 現在のアクション再生.
				PlayAnimation( m_OrgParam.action[ m_NowAction ] ) ;
			}
		}
	}

	/// <summary>
	/// 防御種類を設定する.
	/// </summary>
	/// <param name="dmgKind"></param>
	public void SetDamageKind( appAttackParam.DamageKind dmgKind )
	{
		// MAX means no kind and is ignored. Any other value becomes the fallback used when the
		// attack data has NONE.
		if( dmgKind == appAttackParam.DamageKind.MAX ) {
			return ;
		}

		if (m_MainDmgKind != dmgKind) {
			m_MainDmgKind = dmgKind ;
		}
	}

	// 移動量設定.
	private void	SetPosOffset( Vector3 pos )
	{
		// Turns a world position into m_PosOffset relative to the current reference. z is zeroed,
		// so the projectile stays at the reference depth: start (2,0,5) and pos (4,1,0) give
		// offset (2,1,0) and, with PosOffset2 at zero, position (4,1,5).
		if( m_SrcTrans != null ) {
			m_PosOffset = pos - m_SrcTrans.position - m_SyncOffset ;
		}else{
			m_PosOffset = pos - m_StartPos ;
		}

		m_PosOffset.z = 0.0f ;
		m_PosUpdate = true;
	}

	// 移動量設定.
	public void SetPos( Vector3 pos )
	{
		// Unlike SetPosOffset, this keeps the z difference, so the projectile can leave the start
		// depth.
		if( m_SrcTrans != null ) {
			PosOffset = pos - m_SrcTrans.position - m_SyncOffset ;
		}else{
			PosOffset = pos - m_StartPos ;
		}
	}

	public Vector3 GetPos()
	{
		// The position is cached. It is recomputed only after an offset setter has raised
		// m_PosUpdate, or on every call while synced to a source transform. Writes that bypass
		// PosOffset or SetPosOffset would leave the cached value stale.
		if (!m_PosUpdate && m_SrcTrans == null) return m_BackupPos;
		m_PosUpdate = false;

		if( m_SrcTrans != null ) {
			// While synced to a source transform, the position follows that transform, also when
			// only the source moved.
			m_BackupPos = m_SrcTrans.position + m_SyncOffset + PosOffset + PosOffset2 ;
			return m_BackupPos;
		}else{
			m_BackupPos = m_StartPos + PosOffset + PosOffset2;
			return m_BackupPos;
		}
	}

	/// <summary>
	/// Previous position, rebuilt from m_PosOffsetPrev. With a synced source it uses the source's
	/// current position, so the source's motion during the frame is not counted as projectile
	/// motion.
	/// </summary>
	private Vector3 GetPosPrev()
	{
		Vector3 result = Vector3.zero;

		if( m_SrcTrans != null ) {
			result = m_SrcTrans.position + m_SyncOffset;
		}else{
			result = m_StartPos;
		}

		return result + m_PosOffsetPrev;
	}

	private void	CreateChara(long charaId, int lv)
	{
		// Spawning only happens on the default layer.
		if( IsDefaultLayer() == false )
		{
			return ;
		}

		appObject.Side	side = appObject.Side.ALLY ;

		// Side and level come from the owner when there is one, and a level of -1 means the
		// owner's level. Without an owner the side is ALLY and the level is passed through
		// unchanged.
		if( m_OwnerElem != null )
		{
			side = m_OwnerElem.GetSide() ;

			if( lv == -1 )
			{
				lv = m_OwnerElem.GetLevel() ;
			}
		}

        // Spawned at the projectile's current position. In order, the element is set up and put
        // under control, a chara is built from it on the default layer, linked back as owner and
        // unpaused.
        appCharaElement element = appCharaManager.instance.CreateElement("box", appObjectLayer.defaultLayer, side, lv, charaId.ToString(), GetPos());

		if( element != null )
		{
			element.Setup( null ) ;
			element.SetCtrl( true ) ;

			appChara	chara = appObjectLayer.defaultLayer.CreateChara( element ) ;

			element.SetOwner( chara ) ;
			chara.SetActionPause(false);
		}
	}

	private void	CreateGimmick(long gimmckId, int lv)
	{
		if( IsDefaultLayer() == false )
		{
			return ;
		}

		// Same level rule as CreateChara; gimmicks have no side.
		if( m_OwnerElem != null )
		{
			if( lv == -1 )
			{
				lv = m_OwnerElem.GetLevel() ;
			}
		}

        appGimmickElement element = appGimmickManager.instance.CreateElement("box", appObjectLayer.defaultLayer, lv, gimmckId.ToString(), GetPos());

		if( element != null )
		{
			element.Setup( null ) ;
			element.SetCtrl( true ) ;

			appGimmick	gimmck = appObjectLayer.defaultLayer.CreateGimmick( element ) ;

			element.SetOwner( gimmck ) ;
			gimmck.SetActionPause(false);
		}
	}
	/// <summary>
	/// Clears the static play-time throttle that all auto-search projectiles share.
	/// </summary>
	public static void			ResetStatic()
	{
		appProjectile.AutoSearchParam.ResetStatic();
	}
	//==================================================================================
	// アクション処理.
	//==================================================================================
	public int			NowAction { get { return(m_NowAction); } }

	public float ActionTime { get { return m_ActionTime; } }

    /// <summary>
    /// Index into m_OrgParam.action; only _Initialize and EventProcess change it.
    /// </summary>
    [UnityEngine.SerializeField]
    protected int m_NowAction = 0; // 現在のアクション.
    /// <summary>
    /// Meaning depends on the action. Straight-type handlers treat m_Gravity as an accumulated
    /// vertical speed added to m_Move, the parabola handlers as a downward acceleration, and
    /// bounces overwrite it with the rebound speed.
    /// </summary>
    [UnityEngine.SerializeField]
    protected float m_Gravity = 0.0f; // 重力値（物体の持つ初速度.
    
	/// <summary>
	/// Per-frame movement handler, picked by OnStartAction from the action type. An unmatched type
	/// keeps the previous handler.
	/// </summary>
	protected PlayActionFunc m_PlayAction = null;

	/// <summary>
	/// Action sound state: scaled seconds since the last play, plays so far, and the channel and id
	/// of a looping sound, so OnEndAction, ResetSE and pause handling can stop it.
	/// </summary>
	protected float m_seElapse = 0.0f;
	protected int m_sePlayCount = 0;
	protected int m_seChannel = sysSoundManager.INVALID_CHANNEL;
	protected string m_seSoundId = string.Empty;
	protected string m_seSoundIdBase = string.Empty;
	protected float m_ActionTime = 0.0f;

	/// <summary>
	/// Helper state for the AutoSearch, Hermite, Bezier and TouchTracking actions. Each is created
	/// by its setup or first frame and replaced when the action starts again.
	/// </summary>
	private AutoSearchParam		m_AutoSearchParam = null;
	private HermiteParam		m_HermiteParam = null;
	private BezierParam			m_BezierParam = null;
	private TouchData			m_TouchData = null;

	/// <summary>
	/// -1 when the projectile was not spawned by a generator. Used for sound pitch, wave phase
	/// shifts and the auto-search formation slot.
	/// </summary>
	protected int				m_GeneratedIndex = -1;			// If generated from generator.
	protected float[]			m_categoryRandomParam = new float[ RANDOM_CATEGORY_NUM ];
	/// <summary>
	/// Also forwards the index to an existing auto-search helper. SetupProjActionAutoSearch copies
	/// it as well, so either call order works.
	/// </summary>
	public void SetGeneratedIndex( int index )
	{
		m_GeneratedIndex = index;
		if( m_AutoSearchParam != null )
		{
			m_AutoSearchParam.SetIndex( index ) ;
		}
	}
	public int GetGeneratedIndex()
	{
		return m_GeneratedIndex;
	}

	/**
	 * @brief   アクション：停止開始セット.
	 */
	protected virtual void SetupProjActionStop(appProjectileParam.Data.ActionParam action)
	{
		// A unit heading rather than a velocity: nothing moves, but UpdateTransform can still
		// point the projectile at its target.
		m_Move = m_Direction;
		
		// 処理セット.
		m_PlayAction = PlayActionStop;
	}

	/**
	 * @brief   アクション：直線開始セット.
	 */
	protected virtual void SetupProjActionStraight(appProjectileParam.Data.ActionParam action)
	{
		// Starting velocity; PlayActionStraight rebuilds m_Move each frame from heading, speed and
		// gravity.
		m_Move = m_Direction * m_Velocity;
		
		// 処理セット.
		m_PlayAction = PlayActionStraight;
	}

	/**
	 * @brief   アクション：上下開始セット.
	 */
	protected virtual void SetupProjActionUpDown(appProjectileParam.Data.ActionParam action)
	{
		// PlayActionUpDown has an empty body, so the movement handler leaves the position alone
		// during this action.
		m_Move = m_Direction * m_Velocity;
		
		// 処理セット.
		m_PlayAction = PlayActionUpDown;
	}

	/**
	 * @brief   アクション：床沿い開始セット.
	 */
	protected virtual void SetupProjActionFloorMove(appProjectileParam.Data.ActionParam action)
	{
		// Snaps to the floor under the current position before moving. CheckFloor probes 100 units
		// above and below; when it finds no floor, the position comes back unchanged.
		Vector3 intersection = GetPos();
		
		// 現在位置には床が無いとしてあげて、床を調べる.
		CheckFloor(ref intersection, intersection, intersection);
		
		// 床情報を利用するので反映する.
		SetPosOffset(intersection);
		
		// 処理セット.
		m_PlayAction = PlayActionFloorMove;
	}
	
	/**
	 * @brief   アクション：放物線セット.
	 */
	protected virtual void SetupProjActionParabola(appProjectileParam.Data.ActionParam action)
	{
		// Solves a launch with fixed horizontal speed m_Velocity that reaches the target's x after
		// sec seconds. From y = vy·t − g·t²/2 it gets vy = (dy + g·sec²/2)/sec, and z speed covers
		// dz in the same time.
		Vector3 direction = m_Target - GetPos();
		// A horizontal gap under 0.1 is widened to 0.1 so sec stays above zero. Example: dx 10, dy
		// 0 and speed 10 give sec 1 and vy 14.7. After the 0.972 factor below, vy is 14.2884, so
		// at the target's x the projectile is about 0.41 below the target height.
		if (Mathf.Abs(direction.x) < 0.1f) {
			direction.x = (direction.x < 0) ? -0.1f : 0.1f;
		}
		// Sec=距離/速度.
		float sec = Mathf.Abs(direction.x) / m_Velocity;
		
		// 向きに沿った初速度.
		m_Move.x = direction.x < 0 ? -m_Velocity : m_Velocity;
		// 上向きの速度.
		m_Move.y = (direction.y + (0.5f * (PARABOLA_GRAVITY) * sec * sec)) / sec;
		// 横方向の速度.
		m_Move.z = direction.z / sec ;

		// 水中重力の効果.
		m_Move.y *= 0.97200f ;
		
		// 重力値（物体の持つ初速度.
		m_Gravity = PARABOLA_GRAVITY ;
		
		// 処理セット.
		m_PlayAction = PlayActionParabola;
	}

	/**
	 * @brief   アクション：pos_offset指定の放物線セット.
	 */
	protected virtual void SetupProjActionParabola2(appProjectileParam.Data.ActionParam action)
	{
		// Launch defined by apex height instead of speed. action.val01 is the rise h above the
		// current position: vy = sqrt(2·h·g), t1 = vy/g to the apex, and t2 = sqrt(2·drop/g) from
		// the apex down to the target height. The horizontal speed covers dx in t1 + t2.
		Vector3 direction = m_Target - GetPos();
		if (Mathf.Abs(direction.x) < 0.1f) {
			direction.x = (direction.x < 0) ? -0.1f : 0.1f;
		}
		
		// 1以上の値が欲しいから最低値は0.3に.
		float gravity = action.val01;
		// When h is less than 0.2 above the target's height difference, the apex is set 0.5 above
		// dy so the drop to the target stays positive.
		if (gravity-direction.y < 0.2f) {
			gravity = direction.y + 0.5f;
		}
		
		// 速度を上下左右で分解.
		float velratio = 1.0f;
		
		// 汎用値.
		float s = 1.0f / velratio;		// v/sinθが必要なので.
		float a = PARABOLA_GRAVITY * s;		// 重力加速度.
		
		// 上向きの速度.
		m_Move.y = Mathf.Sqrt( 2.0f * gravity * PARABOLA_GRAVITY ) * velratio;
		
		// Example: h 3, equal heights and dx 10 give vy = sqrt(176.4) ≈ 13.28, t1 ≈ 0.452, t2 ≈
		// 0.452, sec ≈ 0.904 and a horizontal speed of about 11.07.
		float t1 = Mathf.Abs((m_Move.y) / a);		// 行きの時間.
		
		float offset_y = gravity + GetPos().y - m_Target.y;
		if (offset_y < 0) {
			offset_y = Mathf.Abs(GetPos().y) + gravity - m_Target.y;
		}
		
		float t2 = Mathf.Sqrt(2.0f * offset_y / a);	// 帰りの時間.
		
		float sec = t1 + t2;			// 総滞在時間.
		
		// v*t=距離.
		m_Move.x = direction.x / sec;
		
		// 重力加速度.
		m_Gravity = a;
		// 処理セット.
		m_PlayAction = PlayActionParabola2;
	}

	/**
	 * @brief   アクション：重力に縛られない放物線（投射地点自由）.
	 */
	protected virtual void SetupProjActionParabola3(appProjectileParam.Data.ActionParam action)
	{
		// Fixed launch: vy is 14.7, so the apex comes after 0.5 s and 3.675 units up. The descent
		// time runs from the apex down to world y 0, not to the target, and the x and z speeds
		// cover the target gap in the total time. From y 0 with dx 10: t2 is 0.5, sec 1 and x
		// speed 10. The Parabola2 handler integrates the flight.
		Vector3	direction = m_Target - GetPos();
		
		// 0付近の値で割った時に値が大きくなりすぎる対策.
		if( Mathf.Abs( direction.x ) < 0.1f )
		{
			direction.x = ( direction.x < 0 )?( -0.1f ):( 0.1f ) ;
		}

		// m_Move.y初速度.
		m_Move.y = 9.8f * 1.5f ;

		// 投射軌道の起点と終点の差を求める.
		float t1 = m_Move.y / PARABOLA_GRAVITY ;	// 起点と中点.
		
		// 中点の高度.
		float gravity = ( m_Move.y * m_Move.y * 0.5f ) / PARABOLA_GRAVITY ;
		
		float offset_y = GetPos().y + gravity ;
		
		if( offset_y < 0 )
		{
			offset_y = Mathf.Abs( GetPos().y ) + gravity ;
		}
		
		// 中点と終点.
		float t2 = Mathf.Sqrt( 2.0f * offset_y / PARABOLA_GRAVITY ) ;
		
		float sec = t1 + t2 ;
		
		// v*t=距離.
		m_Move.z = direction.z / sec ;
		
		// x方向移動量計算.
		m_Move.x = Mathf.Abs( direction.x / sec ) ;
		
		if( direction.x < 0.0f )
		{
			m_Move.x *= -1.0f ;
		}

		// 重力加速度.
		m_Gravity = PARABOLA_GRAVITY ;
		
		// 処理セット.
		m_PlayAction = PlayActionParabola2;
	}
	
	/// <summary>
	/// Pins the projectile's y to the main camera's y plus the manager's offset and keeps x and z.
	/// Without a main camera the position is kept.
	/// </summary>
	protected virtual void SetupProjActionTopScreenMove(appProjectileParam.Data.ActionParam action)
	{
		// 現在のY座標取得.
		Vector3 	move = GetPos() ;
		
		// カメラのY座標取得.
		Camera camera = Camera.main ;
		
		if( camera != null )
		{
			move.y = camera.transform.position.y + appProjectileManager.instance.tmpOffsetPosY ;
		}
		
		// 移動量反映.
		SetPosOffset( move ) ;
		
		// 処理セット.
		m_PlayAction = PlayActionTopScreenMove ;
	}

    /// <summary>
    /// アクション：敵自動追尾.
    /// </summary>
    /// <param name="action"></param>
    protected virtual void SetupProjActionAutoSearch(appProjectileParam.Data.ActionParam action)
    {
        // Hands movement to AutoSearchParam, which searches for targets in the current stage area,
        // with action.val01 as the search count. The owner element is read here without a null
        // check, so this action needs one. It also switches on the weapon-level id offset for
        // generators.
        m_Move = m_Direction * m_Velocity;

        m_AutoSearchParam = new AutoSearchParam();
        m_AutoSearchParam.Initialize(appTeamManager.localTeam.stageSetting.GetCurrentArea(), GetPos(), m_Velocity, (int)action.val01);
        m_AutoSearchParam.SetIndex(m_GeneratedIndex);
        m_AutoSearchParam.OwnerPos = m_OwnerElem.GetPos();
        IsGenerateIdFromWeaponLevel = true;

        m_PlayAction = PlayActionAutoSearch;
    }

	protected virtual void SetupProjActionHermite(appProjectileParam.Data.ActionParam action)
	{
		// Precomputed Hermite path from here to m_Target. action.val01 and val02 bound the tangent
		// length, and val03 to val06 bound the x and y of the tangent direction.
		m_Move = m_Direction * m_Velocity;

		m_HermiteParam = new HermiteParam() ;

		m_HermiteParam.Initialize
		(
			  GetPos()			// Current pos.
			, m_Velocity		// Velocity.
			, m_Target			// target pos
			, action.val01		// hermite scale.
			, action.val02
			, action.val03
			, action.val04
			, action.val05
			, action.val06
		) ;
		
		m_PlayAction = PlayActionHermite ;
	
	}

	// ベジェ.
	protected virtual void SetupProjActionBezier(appProjectileParam.Data.ActionParam action)
	{
		// Precomputed cubic Bezier from here to m_Target. val01 to val04 bound where the two
		// control points sit along the start-to-target vector, and val05 to val08 bound their
		// random vertical offsets.
		m_Move = m_Direction * m_Velocity;
		
		m_BezierParam = new BezierParam() ;

		m_BezierParam.Initialize
		(
			  GetPos()			// Current pos.
			, m_Velocity		// Velocity.
			, m_Target			// target pos
			, action.val01		// point rate1.
			, action.val02
			, action.val03
			, action.val04
			, action.val05
			, action.val06
			, action.val07
			, action.val08
		) ;
		
		m_PlayAction = PlayActionBezier ;
	}

	/**
	 * @brief   アクション：PosOffset位置から放射状態的に広がっていく.
	 */
	protected virtual void SetupProjActionGeometric(appProjectileParam.Data.ActionParam action)
	{
		// The remaining setups, Geometric through TouchTracking, all start from heading times
		// speed and differ only in the handler they install.
		m_Move = m_Direction * m_Velocity;
		
		// 処理セット.
		m_PlayAction = PlayActionGeometric;
	}
	
	/**
	 * @brief   バウンドしながら移動するだけ.
	 */
	protected virtual void SetupProjActionScreenBound( appProjectileParam.Data.ActionParam action )
	{
		m_Move = m_Direction * m_Velocity;
		
		// 処理セット.
		m_PlayAction = PlayActionScreenBound;
	}

	/**
	 * @brief   アクション：ランダム的な位置にいきなり移動する.
	 */
	protected virtual void SetupProjActionWarp(appProjectileParam.Data.ActionParam action)
	{
		m_Move = m_Direction * m_Velocity;
		
		// 処理セット.
		m_PlayAction = PlayActionWarp;
	}

	/**
	 * @brief   アクション：１フレームっておきに傍に移動する.
	 */
	protected virtual void SetupProjActionWarp2(appProjectileParam.Data.ActionParam action)
	{
		m_Move = m_Direction * m_Velocity;
		
		// 処理セット.
		m_PlayAction = PlayActionWarp2;
	}

	/**
	 * @brief   アクション：Sin曲線移動.
	 */
	protected virtual void SetupProjActionSinCurve(appProjectileParam.Data.ActionParam action)
	{
		m_Move = m_Direction * m_Velocity;
		
		// 処理セット.
		m_PlayAction = PlayActionSinCurve;
	}

	/**
	 * @brief   アクション：Cos曲線移動.
	 */
	protected virtual void SetupProjActionCosCurve(appProjectileParam.Data.ActionParam action)
	{
		m_Move = m_Direction * m_Velocity;
		
		// 処理セット.
		m_PlayAction = PlayActionCosCurve;
	}

	/**
	 * @brief   アクション：Sin-Cos曲線移動.
	 */
	protected virtual void SetupProjActionSinCosCurve(appProjectileParam.Data.ActionParam action)
	{
		m_Move = m_Direction * m_Velocity;
		
		// 処理セット.
		m_PlayAction = PlayActionSinCosCurve;
	}

	/**
	 * @brief   アクション：ターゲットがランダム的に変わる.
	 */
	protected virtual void SetupProjActionRandomTarget(appProjectileParam.Data.ActionParam action)
	{
		m_Move = m_Direction * m_Velocity;
		
		// 処理セット.
		m_PlayAction = PlayActionRandomTarget;
	}

	/**
	 * @brief   アクション：タッチ位置を追従する.
	 */
	protected virtual void SetupProjActionTouchTracking(appProjectileParam.Data.ActionParam action)
	{
		m_Move = m_Direction * m_Velocity;
		
		// 処理セット.
		m_PlayAction = PlayActionTouchTracking;
	}

    /// <summary>
    /// Turns the action's condition slots into condition processors; nothing happens unless the
    /// first slot is set. Each set slot gets its own processor, whose immediate effect is applied
    /// to the owner at once. Each processor is also passed to SetCondition, so the one kept for
    /// damage hits comes from the last set slot.
    /// </summary>
    protected virtual void SetupProjActionCondition(appProjectileParam.Data.ActionParam action)
    {
        // 状態異常をつける.
        if (action.data.attack.condition[0].condition != appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.NONE)
        {
            for (int i = 0; i < RANDOM_CATEGORY_NUM; ++i)
            {
                // A fresh roll from 0 to 100 per random category on every action start.
                m_categoryRandomParam[i] = Random.Range(0.0f, 100.0f);
            }

            appProjectileParam.Data.ActionParamData.ConditionParam[] conditions = action.data.attack.condition;
            // Walks eight slots, so the condition array needs at least eight entries. Empty slots
            // are skipped rather than ending the loop.
            for (int i = 0; i < 8; i++)
            {
                // 空なら飛ばす.
                if (conditions[i].condition == appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.NONE)
                {
                    continue;
                }

                appConditionProcessor.ParamInfo condParam = new appConditionProcessor.ParamInfo();

                // These switches map the data enums one to one onto the runtime enums. A value
                // without a case keeps the ParamInfo default.
                switch (conditions[i].addMode)
                {
                    case appProjectileParam.Data.ActionParamData.ConditionParam.ADD_MODE.MULTIPLE: condParam.mode = appCondition.AddMode.MULTIPLE; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.ADD_MODE.MULTIPLEx2: condParam.mode = appCondition.AddMode.MULTIPLEx2; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.ADD_MODE.ADD: condParam.mode = appCondition.AddMode.ADD; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.ADD_MODE.RATE: condParam.mode = appCondition.AddMode.RATE; break;
                }

                switch (conditions[i].condition)
                {
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.LIFE: condParam.type = appCondition.Type.LIFE; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.ATK: condParam.type = appCondition.Type.ATK; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.ATKSPEED: condParam.type = appCondition.Type.ATKSPEED; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.DEF: condParam.type = appCondition.Type.DEF; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.HEAL: condParam.type = appCondition.Type.HEAL; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.MOVE: condParam.type = appCondition.Type.MOVE; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.CRT: condParam.type = appCondition.Type.CRT; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.JUMP: condParam.type = appCondition.Type.JUMP; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.WEAPON_LV_MAX: condParam.type = appCondition.Type.WEAPON_LV_MAX; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.DAMAGE_CUT: condParam.type = appCondition.Type.DAMAGE_CUT; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.IGNORE_DEF: condParam.type = appCondition.Type.IGNORE_DEF; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.RECOVER_LIFE: condParam.type = appCondition.Type.RECOVER_LIFE; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.RECOVER_COND: condParam.type = appCondition.Type.RECOVER_COND; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.POISON: condParam.type = appCondition.Type.POISON; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.SHOCK: condParam.type = appCondition.Type.SHOCK; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.FREEZE: condParam.type = appCondition.Type.FREEZE; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.DIZZY: condParam.type = appCondition.Type.DIZZY; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.CONDITION_ID.WEATHER_RAIN: condParam.type = appCondition.Type.WEATHER_RAIN; break;
                }

                condParam.time = conditions[i].time;
                condParam.interval = conditions[i].interval;
                condParam.value = conditions[i].rate;

                switch (conditions[i].timing)
                {
                    case appProjectileParam.Data.ActionParamData.ConditionParam.TIMING.IMMIDIATE: condParam.timing = appConditionProcessor.Timing.IMMIDIATE; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.TIMING.DAMAGE: condParam.timing = appConditionProcessor.Timing.DAMAGE; break;
                }

                switch (conditions[i].target)
                {
                    case appProjectileParam.Data.ActionParamData.ConditionParam.TARGET.SELF: condParam.target = appConditionProcessor.Target.SELF; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.TARGET.ENEMY: condParam.target = appConditionProcessor.Target.ENEMY; break;
                    case appProjectileParam.Data.ActionParamData.ConditionParam.TARGET.TEAM: condParam.target = appConditionProcessor.Target.TEAM; break;
                }

                // 全てダメージと同じように確率で決まる.
                appConditionProcessor condProc = new appConditionProcessor();
                // The random category and rate go to the processor, which rolls for the condition
                // the same way damage is rolled.
                condProc.Add((int)conditions[i].randomCategory, conditions[i].randomRate, condParam);

                appConditionProcessor.Result condResult = null;

                // 即時処理.
                if (condProc != null)
                {
                    // Immediate-timing conditions resolve now against the owner element. The
                    // result is applied after the processor is stored.
                    condResult = condProc.UpdateImmidiate(m_OwnerElem);
                }

                SetCondition(condProc);

                if (condResult != null)
                {
                    condResult.UpdateImmidiate();
                }
            }
        }
    }

	/// <summary>
	/// Starts action m_NowAction. It resets action time, optionally reloads speed and re-aims, then
	/// installs the per-frame handler and adds conditions. It restarts sound, hit counting,
	/// animation and event handlers, and shows or removes the UI marker. isOverrideVel is true on
	/// the first action and follows the next action's isOverrideStartVel on switches.
	/// </summary>
	protected virtual void OnStartAction( bool isOverrideVel )
	{
		// パラメータ取得.
		appProjectileParam.Data.ActionParam action = m_OrgParam.action[ m_NowAction ] ;
		// A missing action entry leaves all previous state in place, including the handler.
		if( action == null ) {
			return;
		}

		m_ActionTime = 0f;

		if( isOverrideVel == true )
		{
			m_Velocity = action.data.basicParam.startVelocity ;
		}

		m_Target += new Vector3(
			Random.Range( action.data.basicParam.targetOffsetMin.x, action.data.basicParam.targetOffsetMax.x),
			Random.Range( action.data.basicParam.targetOffsetMin.y, action.data.basicParam.targetOffsetMax.y),
			Random.Range( action.data.basicParam.targetOffsetMin.z, action.data.basicParam.targetOffsetMax.z)
		) ;

		// Heading is measured from the spawn point, not the current position: start (0,0), current
		// (5,0) and target (5,5) give (0.707,0.707) rather than straight up.
		m_Direction = ( m_Target - m_StartPos ).normalized ;
		m_TimeScaleFromParam = action.data.basicParam.timeScale ;
		m_SlowScaleFromParam = action.data.basicParam.slowScale;
		// Refreshed now because Update computed these before the switch, and the setups and
		// handlers later this frame should see the new action's scales.
		m_FinalTimeScale = m_TimeScaleFromParam * m_TimeScale ;
		m_FinalSlowScale = m_SlowScaleFromParam * m_SlowScale ;

		// 方向をMoveに強制同期する.
		if( action.data.basicParam.isOverrideDirection )
		{
			// Keeps the previous motion's heading instead. On the first action m_Move is still
			// zero, and normalizing a zero vector gives zero.
			m_Direction = m_Move.normalized ;
			
		}
		
		// Types without a case keep the previous m_PlayAction and m_Move.
		switch( action.type )
		{
			case appProjectileParam.Data.ActionType.Stop:		SetupProjActionStop( action ) ;		break ;
			case appProjectileParam.Data.ActionType.Straight:	SetupProjActionStraight( action ) ;	break ;
			case appProjectileParam.Data.ActionType.UpDown:	SetupProjActionUpDown( action ) ;		break ;
			case appProjectileParam.Data.ActionType.FloorMove:	SetupProjActionFloorMove( action ) ;	break ;
			case appProjectileParam.Data.ActionType.Parabola:	SetupProjActionParabola( action ) ;	break ;
			case appProjectileParam.Data.ActionType.Parabola2:SetupProjActionParabola2( action ) ;	break ;
			case appProjectileParam.Data.ActionType.Parabola3:SetupProjActionParabola3( action ) ; break ;
			case appProjectileParam.Data.ActionType.TopScreenMove:	SetupProjActionTopScreenMove( action ) ;	break ;
            case appProjectileParam.Data.ActionType.AutoSearch:	SetupProjActionAutoSearch( action ) ;	break ;
            case appProjectileParam.Data.ActionType.Hermite:	SetupProjActionHermite( action ) ;	break ;
			case appProjectileParam.Data.ActionType.Bezier :	SetupProjActionBezier(action) ;	break ;
            case appProjectileParam.Data.ActionType.Geometric: SetupProjActionGeometric( action ) ; break ;
			case appProjectileParam.Data.ActionType.ScreenBound: SetupProjActionScreenBound( action ) ; break ;
			case appProjectileParam.Data.ActionType.Warp:		SetupProjActionWarp( action ) ;  break ;
			case appProjectileParam.Data.ActionType.Warp2:		SetupProjActionWarp2( action ) ; break ;
            case appProjectileParam.Data.ActionType.SinCurve:	SetupProjActionSinCurve( action ) ; break ;
            case appProjectileParam.Data.ActionType.CosCurve:	SetupProjActionCosCurve( action ) ; break ;
            case appProjectileParam.Data.ActionType.SinCosCurve:SetupProjActionSinCosCurve( action ) ; break ;
			case appProjectileParam.Data.ActionType.RandomTarget:	SetupProjActionRandomTarget( action ) ; break ;
			case appProjectileParam.Data.ActionType.TouchTracking:	SetupProjActionTouchTracking( action ) ; break ;
		}

        // Runs on every action start, so conditions are applied again each time an action with
        // conditions begins.
        SetupProjActionCondition(action);

		//=====
		// SE再生.
		//=====
		ResetSE() ;

		//=====
		// ヒットカウント.
		//=====
		SetupHitCount() ;

		//=====
		// アニメーション再生.
		//=====
		PlayAnimation( action ) ;

		//=====
		// イベント初期化.
		//=====
		SetupEvents() ;

		// UIセット.
		if ( action.data.basicParam.uiType != appProjectileParam.Data.ActionParamData.BasicParam.UIType.NONE )
		{
			// A UI marker is made for every action that asks for one; otherwise an existing marker
			// is released.
			m_ProjectileUI = appUIProjectile.Create();
			m_ProjectileUI.SetPos( GetPos() + m_OrgParam.action[m_NowAction].data.basicParam.uiOffset );
		}
		// UIかえる.
		else if ( m_ProjectileUI )
		{
			m_ProjectileUI.ImmediateRelease();
			m_ProjectileUI = null;
		}
	}
	
	/// <summary>
	/// Stops the looping sound of the action being left. EventProcess calls this before changing
	/// m_NowAction, since it reads the current action's sound setting.
	/// </summary>
	protected virtual void OnEndAction()
	{
		// パラメータ取得.
		appProjectileParam.Data.ActionParam action = m_OrgParam.action[ m_NowAction ] ;
		if( action == null ) {
			return;
		}

		//=====
		// ループするSEの停止.
		//=====
		if( action.data.sound.loop && m_seChannel != sysSoundManager.INVALID_CHANNEL && !string.IsNullOrEmpty( m_seSoundId ) )
		{
			appSoundManager.instance.StopChannelSE( m_seChannel, m_seSoundId ) ;
			m_seChannel = sysSoundManager.INVALID_CHANNEL ;
			m_seSoundId = string.Empty ;
		}
	}

	/// <summary>
	/// Per-frame action step: advances m_ActionTime by scaled time, runs the handler with the
	/// current action's data, then schedules its sound.
	/// </summary>
	protected virtual void	Action()
	{
		// ナルチェック.
		if( m_OrgParam == null ) {
			return;
		}
		
		//死んでたら制御受け付けない
		if( IsDead() ) {
			return;
		}

		m_ActionTime += m_ActionTimeScale;

		if( m_PlayAction != null )
		{
			m_PlayAction( m_OrgParam.action[ m_NowAction ] ) ;
		}

		//=====
		// SE再生.
		//=====
		UpdateSE() ;
	}

	/**
	 * @brief   アクション：停止更新.
	 */
	protected virtual void PlayActionStop( appProjectileParam.Data.ActionParam action )
	{
		// Stop keeps the position; only events and collisions act during it.
		return;
	}

	/**
	 * @brief   アクション：直線更新.
	 */
	protected virtual void PlayActionStraight( appProjectileParam.Data.ActionParam action )
	{
		// Straight flight with optional homing. Each frame the speed grows by additionalSpeed,
		// m_Gravity collects a downward speed from gravityRate, and m_Move becomes heading × speed
		// plus that vertical part. A gravityRate of 1 subtracts 9.8 per second of action time,
		// starting from whatever m_Gravity holds.
		appProjectileParam.Data.ActionParamData.BasicParam own_param = action.data.basicParam ;
		appProjectileParam.Data.ActionParamData.HomingParam homing_param = action.data.homingParam ;
		
		// 加速度を受け取る.
		m_Velocity += own_param.additionalSpeed * m_ActionTimeScale ;
		// Braking applies only above 0.01. The factor is 1 − brakeRate × step, so brakeRate 2 at a
		// 0.016 step multiplies the speed by 0.968.
		if (action.data.basicParam.brakeRate > 0.01f) {
			// 減速度を受け取る.
			m_Velocity *= ( 1.0f - own_param.brakeRate * m_ActionTimeScale ) ;
		}

		// 重力加速度を受け取る.
		m_Gravity -= GRAVITY * own_param.gravityRate * m_ActionTimeScale;
		
		// ホーミング.
		if (homing_param != null
			&& homing_param.IsEnable()
			&& m_HomingTarget != null)
		{
			// Homing is dropped, until a target is set again, when the target or the owner dies or
			// the owner is missing. Movement then falls back to the plain heading.
			if (m_HomingTarget == null || m_HomingTarget.isDead || m_OwnerElem == null || m_OwnerElem.isDead) {
				m_HomingTarget = null;
				m_Move = m_Direction * m_Velocity;
				m_Move.y += m_Gravity;
			}
			else {
				// Each axis is pulled from the current velocity toward the target displacement by
				// the action's homing factor times the per-axis rate. A factor of 1 takes the full
				// target direction on that axis.
				Vector3 move = m_Move ;
				// Desired displacement toward the target point plus its configured offset.
				Vector3 destMove = ( m_HomingTarget.GetPos() + homing_param.homingOffset ) - GetPos() ;
				
				// Outside the view cone the target is dropped as well.
				if( CheckHomingView( m_Move, destMove ) == true )
				{
					// ホーミング率も考慮する.
					move.x = m_Move.x + ( destMove.x - m_Move.x ) * ( homing_param.homingHorizonal * m_HomingRateX ) ;
					move.y = m_Move.y + ( destMove.y - m_Move.y ) * ( homing_param.homingVertical * m_HomingRateY ) ;

					// 補間はスピードによって角度が大きく変わるので調整する.
					float lerp = m_ActionTimeScale * 2.0f ;

					// Blends toward the desired direction at full speed, which keeps |m_Move|
					// close to m_Velocity. The factor is twice the action step, 0.032 at 0.016,
					// and Lerp clamps it at 1, so steps of 0.5 or more turn at once. No gravity is
					// added while homing.
					m_Move = Vector3.Lerp( m_Move, move.normalized * m_Velocity, lerp ) ;
				}else{
					m_HomingTarget = null;
					m_Move = m_Direction * m_Velocity;
					m_Move.y += m_Gravity;
				}
			}
		}
		else
		{
			// Without homing: heading × speed plus the accumulated vertical speed.
			m_Move = m_Direction * m_Velocity;
			m_Move.y += m_Gravity;
		}
		
		// Velocity is per unit of action time, so the displacement is scaled by the step.
		PosOffset += m_Move * m_ActionTimeScale;
	}

	/**
	 * @brief   アクション：上下更新.
	 */
	protected virtual void PlayActionUpDown( appProjectileParam.Data.ActionParam action )
	{
	}

	/**
	 * @brief   アクション：床沿い更新.
	 */
	protected virtual void PlayActionFloorMove( appProjectileParam.Data.ActionParam action )
	{
		// 加速度を受け取る.
		m_Velocity += action.data.basicParam.additionalSpeed * m_ActionTimeScale ;
		// 減速度を受け取る.
		if( action.data.basicParam.brakeRate > 0.01f ) {
			m_Velocity *= ( 1.0f - action.data.basicParam.brakeRate ) * m_ActionTimeScale ;
		}
		
		// Moves along the heading, then drops the position onto the floor beneath. When CheckFloor
		// returns null, the models and effects are hidden and released, but the projectile keeps
		// going.
		m_Move = m_Direction * m_Velocity;
		
		PosOffset += m_Move * m_ActionTimeScale;

		// 床に付いたら動きは置いておいて、posの方だけ床に合わせる.
		Vector3 posFloor = GetPos() ;
		 
		// 床チェック.
		if( CheckFloor( ref posFloor, posFloor, posFloor ) == null )
		{
			// After this call the resource arrays are null; the other resource loops check for
			// that.
			ReleaseResourceDrawDisable() ;
		}
		
		// The position snaps to the floor hit, or stays where it is when none was found; z is
		// flattened to the reference depth.
		SetPosOffset( posFloor ) ;
	}
	
	/**
	 * @brief   アクション：放物線更新.
	 */
	protected virtual void PlayActionParabola( appProjectileParam.Data.ActionParam action )
	{
		// 移動.
		PosOffset += m_Move * m_ActionTimeScale;
		
		//重力加算
		m_Move.y -= m_Gravity * m_ActionTimeScale;
	}
	

	/**
	 * @brief   アクション：放物線2更新.
	 */
	protected virtual void PlayActionParabola2( appProjectileParam.Data.ActionParam action )
	{
		// 移動.
		PosOffset += m_Move * m_ActionTimeScale;
		//重力加算
		m_Move.y -= m_Gravity * m_ActionTimeScale;
	}

	/**
	 * @brief   アクション：カメラトップ位置固定移動更新.
	 */
	protected virtual void PlayActionTopScreenMove( appProjectileParam.Data.ActionParam action )
	{
		// 加速度を受け取る.
		m_Velocity += action.data.basicParam.additionalSpeed * m_ActionTimeScale ;
		// 減速度を受け取る.
		if( action.data.basicParam.brakeRate > 0.01f ) {
			m_Velocity *= ( 1.0f - action.data.basicParam.brakeRate ) * m_ActionTimeScale ;
		}
		
		// Moves along the heading, then pins y to the camera as the setup did, unless the manager
		// reports following is ignored.
		m_Move = m_Direction * m_Velocity ;
		
		// 移動.
		PosOffset += m_Move * m_ActionTimeScale ;

		// 画面上にまず認識出来る高さを調べて、track推移を続ける限りはそれに合わせる.
		if( appProjectileManager.instance.IsIgnoreFollow() == false )
		{
			// 現在のY座標取得.
			Vector3 	move = GetPos() ;
			
			// カメラのY座標取得.
			Camera camera = Camera.main ;
			
			if( camera != null )
			{
				move.y = camera.transform.position.y + appProjectileManager.instance.tmpOffsetPosY ;
			}
			
			// 移動量反映.
			SetPosOffset( move ) ;
		}
	}

    /// <summary>
    /// アクション：敵自動追尾更新
    /// </summary>
    /// <param name="action"></param>
    protected virtual void PlayActionAutoSearch(appProjectileParam.Data.ActionParam action)
    {
        // The owner position is refreshed each frame because the idle hover state circles around
        // it. This also needs a live owner element.
        m_AutoSearchParam.OwnerPos = m_OwnerElem.GetPos();
        m_AutoSearchParam.Update(m_ActionTimeScale);

        m_Target = m_AutoSearchParam.GetTarget();

        // The helper already returns a per-step displacement, so it is added to PosOffset without
        // being multiplied by the step.
        Vector3 move = m_AutoSearchParam.GetMove();

        if (Vector3.Magnitude(move) > 0.0f)
        {
            m_Move = move;
            m_Direction = m_Move;
            m_Direction.Normalize();
        }
        else
        {
            // While the helper holds still, m_Move points at the target so the rotation faces it;
            // the position itself does not change.
            m_Move = m_Target - GetPos();
        }

        // 移動.
        PosOffset += move;

        // Fixed process slots: each fire pulse runs process 0, and the end of the search runs
        // process 1.
        if (m_AutoSearchParam.IsOnFire())
        {
            EventProcess(0);
        }

        if (m_AutoSearchParam.IsEnd())
        {
            EventProcess(1);
        }
    }

	/**
	 * @brief   アクション：エルミート更新.
	 */
	protected virtual void PlayActionHermite( appProjectileParam.Data.ActionParam action )
	{
		// m_Move is the per-step displacement along the path. After the path ends, the last step
		// stays in m_Move and is still added every frame.
		if( m_HermiteParam.IsEnd() == false ) {
			m_HermiteParam.Update(m_ActionTimeScale) ;
			m_Move = m_HermiteParam.GetMove() ;
			m_Direction = m_Move ;
			m_Direction.Normalize() ;
		}

		PosOffset += m_Move;
	}

	protected virtual void PlayActionBezier( appProjectileParam.Data.ActionParam action )
	{
		// Same pattern as PlayActionHermite, on the Bezier path.
		if( m_BezierParam.IsEnd() == false ) {
			m_BezierParam.Update(m_ActionTimeScale) ;
			m_Move = m_BezierParam.GetMove() ;
			m_Direction = m_Move ;
			m_Direction.Normalize() ;
		}

		PosOffset += m_Move;
	}

	/**
	 * @brief   アクション：拡散状に広がる直線更新.
	 */
	protected virtual void PlayActionGeometric(appProjectileParam.Data.ActionParam action)
	{
		// Same speed, gravity and homing steps as PlayActionStraight; the result is added to
		// PosOffset scaled by the step.
		appProjectileParam.Data.ActionParamData.BasicParam own_param = action.data.basicParam ;
		appProjectileParam.Data.ActionParamData.HomingParam homing_param = action.data.homingParam;
		
		// 加速度を受け取る.
		m_Velocity += own_param.additionalSpeed * m_ActionTimeScale ;
		if (action.data.basicParam.brakeRate > 0.01f) {
			// 減速度を受け取る.
			m_Velocity *= ( 1.0f - own_param.brakeRate ) * m_ActionTimeScale ;
		}
		//重力加算.
		m_Gravity -= GRAVITY * own_param.gravityRate * m_ActionTimeScale;
		
		// ホーミング.
		if (homing_param != null
			&& homing_param.IsEnable()
			&& m_HomingTarget != null)
		{
			if (m_HomingTarget == null || m_HomingTarget.isDead || m_OwnerElem == null || m_OwnerElem.isDead) {
				m_HomingTarget = null;
				m_Move = m_Direction * m_Velocity;
				m_Move.y += m_Gravity;
			}
			else {
				Vector3 move = m_Move ;
				Vector3			destMove = ( m_HomingTarget.GetPos() + homing_param.homingOffset ) - GetPos() ;
				
				if( CheckHomingView( m_Move, destMove ) == true )
				{
					// ホーミング率も考慮する.
					move.x = m_Move.x + ( destMove.x - m_Move.x ) * ( homing_param.homingHorizonal * m_HomingRateX ) ;
					move.y = m_Move.y + ( destMove.y - m_Move.y ) * ( homing_param.homingVertical * m_HomingRateY ) ;

					// 補間はスピードによって角度が大きく変わるので調整する.
					float lerp = m_ActionTimeScale * 2.0f ;

					m_Move = Vector3.Lerp( m_Move, move.normalized * m_Velocity, lerp ) ;
				}else{
					m_HomingTarget = null;
					m_Move = m_Direction * m_Velocity;
					m_Move.y += m_Gravity;
				}
			}
		}
		else
		{
			m_Move = m_Direction * m_Velocity;
			m_Move.y += m_Gravity;
		}
		
		PosOffset += m_Move * m_ActionTimeScale;
	}

	protected virtual void PlayActionScreenBound( appProjectileParam.Data.ActionParam action )
	{
		// Same speed, gravity and homing steps as PlayActionStraight. Bounces come from
		// UpdateCollision when bouncing is enabled.
		appProjectileParam.Data.ActionParamData.BasicParam own_param = action.data.basicParam ;
		appProjectileParam.Data.ActionParamData.HomingParam homing_param = action.data.homingParam;
		
		// 加速度を受け取る.
		m_Velocity += own_param.additionalSpeed * m_ActionTimeScale ;
		if (action.data.basicParam.brakeRate > 0.01f) {
			// 減速度を受け取る.
			m_Velocity *= ( 1.0f - own_param.brakeRate ) * m_ActionTimeScale ;
		}
		//重力加算.
		m_Gravity -= GRAVITY * own_param.gravityRate * m_ActionTimeScale;
		
		// ホーミング.
		if (homing_param != null
			&& homing_param.IsEnable()
			&& m_HomingTarget != null)
		{
			if (m_HomingTarget == null || m_HomingTarget.isDead || m_OwnerElem == null || m_OwnerElem.isDead) {
				m_HomingTarget = null;
				m_Move = m_Direction * m_Velocity;
				m_Move.y += m_Gravity;
			}
			else {
				Vector3 move = m_Move ;
				Vector3			destMove = ( m_HomingTarget.GetPos() + homing_param.homingOffset ) - GetPos() ;
				
				if( CheckHomingView( m_Move, destMove ) == true )
				{
					// ホーミング率も考慮する.
					move.x = m_Move.x + ( destMove.x - m_Move.x ) * ( homing_param.homingHorizonal * m_HomingRateX ) ;
					move.y = m_Move.y + ( destMove.y - m_Move.y ) * ( homing_param.homingVertical * m_HomingRateY ) ;

					// 補間はスピードによって角度が大きく変わるので調整する.
					float lerp = m_ActionTimeScale * 2.0f ;

					m_Move = Vector3.Lerp( m_Move, move.normalized * m_Velocity, lerp ) ;
				}else{
					m_HomingTarget = null;
					m_Move = m_Direction * m_Velocity;
					m_Move.y += m_Gravity;
				}
			}
		}
		else
		{
			m_Move = m_Direction * m_Velocity;
			m_Move.y += m_Gravity;
		}
		
		PosOffset += m_Move * m_ActionTimeScale;

	}

	/**
	 * @brief   アクション：ランダム的な位置にいきなり移動する.
	 */
	protected virtual void PlayActionWarp( appProjectileParam.Data.ActionParam action )
	{
		// Straight-type motion plus a random offset redrawn into PosOffset2 every frame, so the
		// projectile jitters around its path without drifting from it.
		appProjectileParam.Data.ActionParamData.BasicParam own_param = action.data.basicParam ;
		appProjectileParam.Data.ActionParamData.HomingParam homing_param = action.data.homingParam;
		
		// 加速度を受け取る.
		m_Velocity += own_param.additionalSpeed * m_ActionTimeScale ;
		if (action.data.basicParam.brakeRate > 0.01f) {
			// 減速度を受け取る.
			m_Velocity *= ( 1.0f - own_param.brakeRate ) * m_ActionTimeScale ;
		}
		
		//重力加算.
		m_Gravity -= GRAVITY * own_param.gravityRate * m_ActionTimeScale;
		
		// ホーミング.
		if (homing_param != null
			&& homing_param.IsEnable()
			&& m_HomingTarget != null)
		{
			if (m_HomingTarget == null || m_HomingTarget.isDead || m_OwnerElem == null || m_OwnerElem.isDead) {
				m_HomingTarget = null;
				m_Move = m_Direction * m_Velocity;
				m_Move.y += m_Gravity;
			}
			else {
				Vector3 move = m_Move ;
				Vector3			destMove = ( m_HomingTarget.GetPos() + homing_param.homingOffset ) - GetPos() ;
				
				if( CheckHomingView( m_Move, destMove ) == true )
				{
					// ホーミング率も考慮する.
					move.x = m_Move.x + ( destMove.x - m_Move.x ) * ( homing_param.homingHorizonal * m_HomingRateX ) ;
					move.y = m_Move.y + ( destMove.y - m_Move.y ) * ( homing_param.homingVertical * m_HomingRateY ) ;

					// 補間はスピードによって角度が大きく変わるので調整する.
					float lerp = m_ActionTimeScale * 2.0f ;

					m_Move = Vector3.Lerp( m_Move, move.normalized * m_Velocity, lerp ) ;
				}else{
					m_HomingTarget = null;
					m_Move = m_Direction * m_Velocity;
					m_Move.y += m_Gravity;
				}
			}
		}
		else
		{
			m_Move = m_Direction * m_Velocity;
			m_Move.y += m_Gravity;
		}

		// 位置補正.
		PosOffset2 = new Vector3( 
			 Random.Range( action.val01, action.val02 )
			,Random.Range( action.val03, action.val04 )
			,Random.Range( action.val05, action.val06 )
		) ;

		// ランダムで補正量を倍率変更するかどうか.
		if( Random.Range( 0, 100 ) < (int)action.val07 ) {
			// val07 is a percentage. Random.Range(0, 100) returns 0 to 99, so a val07 of 25 scales
			// the jitter by val08 on about a quarter of the frames.
			PosOffset2 *= action.val08;
		}
		
		PosOffset += m_Move * m_ActionTimeScale;
	}

	/**
	 * @brief   アクション：１フレーム置きにランダムで移動.
	 */
	protected virtual void PlayActionWarp2( appProjectileParam.Data.ActionParam action )
	{
		// Like Warp, but the random vector is added to the velocity, so the jump scales with the
		// step and, while homing, carries into the next frame's blend.
		appProjectileParam.Data.ActionParamData.BasicParam own_param = action.data.basicParam ;
		appProjectileParam.Data.ActionParamData.HomingParam homing_param = action.data.homingParam;
		
		// 加速度を受け取る.
		m_Velocity += own_param.additionalSpeed * m_ActionTimeScale ;
		if (action.data.basicParam.brakeRate > 0.01f) {
			// 減速度を受け取る.
			m_Velocity *= ( 1.0f - own_param.brakeRate ) * m_ActionTimeScale ;
		}
		
		//重力加算.
		m_Gravity -= GRAVITY * own_param.gravityRate * m_ActionTimeScale;
		
		// ホーミング.
		if (homing_param != null
			&& homing_param.IsEnable()
			&& m_HomingTarget != null)
		{
			if (m_HomingTarget == null || m_HomingTarget.isDead || m_OwnerElem == null || m_OwnerElem.isDead) {
				m_HomingTarget = null;
				m_Move = m_Direction * m_Velocity;
				m_Move.y += m_Gravity;
			}
			else {
				Vector3 move = m_Move ;
				Vector3			destMove = ( m_HomingTarget.GetPos() + homing_param.homingOffset ) - GetPos() ;
				
				if( CheckHomingView( m_Move, destMove ) == true )
				{
					// ホーミング率も考慮する.
					move.x = m_Move.x + ( destMove.x - m_Move.x ) * ( homing_param.homingHorizonal * m_HomingRateX ) ;
					move.y = m_Move.y + ( destMove.y - m_Move.y ) * ( homing_param.homingVertical * m_HomingRateY ) ;

					// 補間はスピードによって角度が大きく変わるので調整する.
					float lerp = m_ActionTimeScale * 2.0f ;

					m_Move = Vector3.Lerp( m_Move, move.normalized * m_Velocity, lerp ) ;
				}else{
					m_HomingTarget = null;
					m_Move = m_Direction * m_Velocity;
					m_Move.y += m_Gravity;
				}
			}
		}
		else
		{
			m_Move = m_Direction * m_Velocity;
			m_Move.y += m_Gravity;
		}

		Vector3 pos_rand = new Vector3( 
			 Random.Range( action.val01, action.val02 )
			,Random.Range( action.val03, action.val04 )
			,Random.Range( action.val05, action.val06 )
		) ;
		
		// ランダムで補正量を倍率変更するかどうか.
		if( Random.Range( 0, 100 ) < (int)action.val07 )
		{
			pos_rand *= action.val08 ;
		}
		// Added to m_Move rather than to PosOffset2, so it becomes part of the heading that the
		// rotation follows.
		m_Move += pos_rand ;
		
		// 移動.
		PosOffset += m_Move * m_ActionTimeScale ;
	}
	
	/**
	 * @brief   アクション：Sin曲線移動.
	 */
	protected virtual void PlayActionSinCurve( appProjectileParam.Data.ActionParam action )
	{
		// Straight-type motion with a sine wave written into PosOffset2.
		appProjectileParam.Data.ActionParamData.BasicParam own_param = action.data.basicParam ;
		appProjectileParam.Data.ActionParamData.HomingParam homing_param = action.data.homingParam;
		
		// 加速度を受け取る.
		m_Velocity += own_param.additionalSpeed * m_ActionTimeScale ;
		if (action.data.basicParam.brakeRate > 0.01f) {
			// 減速度を受け取る.
			m_Velocity *= ( 1.0f - own_param.brakeRate ) * m_ActionTimeScale ;
		}
		
		//重力加算
		m_Gravity -= GRAVITY * own_param.gravityRate * m_ActionTimeScale;
		
		// ホーミング.
		if (homing_param != null
			&& homing_param.IsEnable()
			&& m_HomingTarget != null)
		{
			if (m_HomingTarget == null || m_HomingTarget.isDead || m_OwnerElem == null || m_OwnerElem.isDead) {
				m_HomingTarget = null;
				m_Move = m_Direction * m_Velocity;
				m_Move.y += m_Gravity;
			}
			else {
				Vector3 move = m_Move ;
				Vector3			destMove = ( m_HomingTarget.GetPos() + homing_param.homingOffset ) - GetPos() ;
				
				if( CheckHomingView( m_Move, destMove ) == true )
				{
					// ホーミング率も考慮する.
					move.x = m_Move.x + ( destMove.x - m_Move.x ) * ( homing_param.homingHorizonal * m_HomingRateX ) ;
					move.y = m_Move.y + ( destMove.y - m_Move.y ) * ( homing_param.homingVertical * m_HomingRateY ) ;

					// 補間はスピードによって角度が大きく変わるので調整する.
					float lerp = m_ActionTimeScale * 2.0f ;

					m_Move = Vector3.Lerp( m_Move, move.normalized * m_Velocity, lerp ) ;
				}else{
					m_HomingTarget = null;
					m_Move = m_Direction * m_Velocity;
					m_Move.y += m_Gravity;
				}
			}
		}
		else
		{
			m_Move = m_Direction * m_Velocity;
			m_Move.y += m_Gravity;
		}

		// val01 is the wave period in action-time seconds: with val01 2 and m_ActionTime 0.5 the
		// phase is π/2 and sin is 1, giving offset (val02, val03, val04). val05 times the
		// generated index shifts the phase so siblings from one generator fan out; an ungenerated
		// projectile uses index -1.
		float wavelen = (m_ActionTime / action.val01) * Mathf.PI * 2.0f ;
		
		// 汎用で値付加
		float sin = Mathf.Sin( wavelen + action.val05 * m_GeneratedIndex);

		PosOffset2 = new Vector3( 
			 sin * action.val02
			,sin * action.val03
			,sin * action.val04
		) ;

		PosOffset += m_Move * m_ActionTimeScale;
	}

	/**
	 * @brief   アクション：COS曲線移動.
	 */
	protected virtual void PlayActionCosCurve( appProjectileParam.Data.ActionParam action )
	{
		// Cosine version of PlayActionSinCurve, with the same parameter meanings.
		appProjectileParam.Data.ActionParamData.BasicParam own_param = action.data.basicParam ;
		appProjectileParam.Data.ActionParamData.HomingParam homing_param = action.data.homingParam;
		
		// 加速度を受け取る.
		m_Velocity += own_param.additionalSpeed * m_ActionTimeScale ;
		if (action.data.basicParam.brakeRate > 0.01f) {
			// 減速度を受け取る.
			m_Velocity *= ( 1.0f - own_param.brakeRate ) * m_ActionTimeScale ;
		}
		
		//重力加算.
		m_Gravity -= GRAVITY * own_param.gravityRate * m_ActionTimeScale;
		
		
		// ホーミング.
		if (homing_param != null
			&& homing_param.IsEnable()
			&& m_HomingTarget != null)
		{
			if (m_HomingTarget == null || m_HomingTarget.isDead || m_OwnerElem == null || m_OwnerElem.isDead) {
				m_HomingTarget = null;
				m_Move = m_Direction * m_Velocity;
				m_Move.y += m_Gravity;
			}
			else {
				Vector3 move = m_Move ;
				Vector3			destMove = ( m_HomingTarget.GetPos() + homing_param.homingOffset ) - GetPos() ;
				
				if( CheckHomingView( m_Move, destMove ) == true )
				{
					// ホーミング率も考慮する.
					move.x = m_Move.x + ( destMove.x - m_Move.x ) * ( homing_param.homingHorizonal * m_HomingRateX ) ;
					move.y = m_Move.y + ( destMove.y - m_Move.y ) * ( homing_param.homingVertical * m_HomingRateY ) ;

					// 補間はスピードによって角度が大きく変わるので調整する.
					float lerp = m_ActionTimeScale * 2.0f ;

					m_Move = Vector3.Lerp( m_Move, move.normalized * m_Velocity, lerp ) ;
				}else{
					m_HomingTarget = null;
					m_Move = m_Direction * m_Velocity;
					m_Move.y += m_Gravity;
				}
			}
		}
		else
		{
			m_Move = m_Direction * m_Velocity;
			m_Move.y += m_Gravity;
		}
		
		float wavelen = ( m_ActionTime / action.val01 ) * Mathf.PI * 2.0f ;
		
		// 汎用で値付加.
		float cos = Mathf.Cos( wavelen + action.val05 * m_GeneratedIndex) ;
		
		PosOffset2 = new Vector3( 
			 cos * action.val02
			,cos * action.val03
			,cos * action.val04
		) ;
		
		PosOffset += m_Move * m_ActionTimeScale;
	}

	/**
	 * @brief   アクション：SinCos曲線移動.
	 */
	protected virtual void PlayActionSinCosCurve( appProjectileParam.Data.ActionParam action )
	{
		// Straight-type motion with a mixed wave in PosOffset2. x follows cosine with phase step
		// val06, y follows sine with val05 and z follows tangent with val07, scaled by val02,
		// val03 and val04.
		appProjectileParam.Data.ActionParamData.BasicParam own_param = action.data.basicParam ;
		appProjectileParam.Data.ActionParamData.HomingParam homing_param = action.data.homingParam;
		
		// 加速度を受け取る.
		m_Velocity += own_param.additionalSpeed * m_ActionTimeScale ;
		if (action.data.basicParam.brakeRate > 0.01f) {
			// 減速度を受け取る.
			m_Velocity *= ( 1.0f - own_param.brakeRate ) * m_ActionTimeScale ;
		}
		
		//重力加算.
		m_Gravity -= GRAVITY * own_param.gravityRate * m_ActionTimeScale;
		
		// ホーミング.
		if (homing_param != null
			&& homing_param.IsEnable()
			&& m_HomingTarget != null)
		{
			if (m_HomingTarget == null || m_HomingTarget.isDead || m_OwnerElem == null || m_OwnerElem.isDead) {
				m_HomingTarget = null;
				m_Move = m_Direction * m_Velocity;
				m_Move.y += m_Gravity;
			}
			else {
				Vector3 move = m_Move ;
				Vector3			destMove = ( m_HomingTarget.GetPos() + homing_param.homingOffset ) - GetPos() ;
				
				if( CheckHomingView( m_Move, destMove ) == true )
				{
					// ホーミング率も考慮する.
					move.x = m_Move.x + ( destMove.x - m_Move.x ) * ( homing_param.homingHorizonal * m_HomingRateX ) ;
					move.y = m_Move.y + ( destMove.y - m_Move.y ) * ( homing_param.homingVertical * m_HomingRateY ) ;

					// 補間はスピードによって角度が大きく変わるので調整する.
					float lerp = m_ActionTimeScale * 2.0f ;

					m_Move = Vector3.Lerp( m_Move, move.normalized * m_Velocity, lerp ) ;
				}else{
					m_HomingTarget = null;
					m_Move = m_Direction * m_Velocity;
					m_Move.y += m_Gravity;
				}
			}
		}
		else
		{
			m_Move = m_Direction * m_Velocity;
			m_Move.y += m_Gravity;
		}

		float wavelen = (m_ActionTime / action.val01) * Mathf.PI * 2.0f ;
		
		// 汎用で値付加.
		float sin = Mathf.Sin( wavelen + action.val05 * m_GeneratedIndex) ;
		// 汎用で値付加.
		float cos = Mathf.Cos( wavelen + action.val06 * m_GeneratedIndex) ;
		// 汎用で値付加.
		float tan = Mathf.Tan( wavelen + action.val07 * m_GeneratedIndex) ;
		
		PosOffset2 = new Vector3( 
			 cos * action.val02
			,sin * action.val03
			,tan * action.val04
		) ;
		
		PosOffset += m_Move * m_ActionTimeScale;
	}

	/**
	 * @brief   アクション：ターゲットがランダム的の位置にターゲットが変わる.
	 */
	protected virtual void PlayActionRandomTarget( appProjectileParam.Data.ActionParam action )
	{
		// Straight-type motion that re-aims at random times.
		appProjectileParam.Data.ActionParamData.BasicParam own_param = action.data.basicParam ;
		appProjectileParam.Data.ActionParamData.HomingParam homing_param = action.data.homingParam;
		
		// 加速度を受け取る.
		m_Velocity += own_param.additionalSpeed * m_ActionTimeScale ;
		if (action.data.basicParam.brakeRate > 0.01f) {
			// 減速度を受け取る.
			m_Velocity *= ( 1.0f - own_param.brakeRate ) * m_ActionTimeScale ;
		}
		
		// 重力加算.
		m_Gravity -= GRAVITY * own_param.gravityRate * m_ActionTimeScale;
		
		// ホーミング.
		if (homing_param != null
			&& homing_param.IsEnable()
			&& m_HomingTarget != null)
		{
			if (m_HomingTarget == null || m_HomingTarget.isDead || m_OwnerElem == null || m_OwnerElem.isDead) {
				m_HomingTarget = null;
				m_Move = m_Direction * m_Velocity;
				m_Move.y += m_Gravity;
			}
			else {
				Vector3 move = m_Move ;
				Vector3			destMove = ( m_HomingTarget.GetPos() + homing_param.homingOffset ) - GetPos() ;
				
				if( CheckHomingView( m_Move, destMove ) == true )
				{
					// ホーミング率も考慮する.
					move.x = m_Move.x + ( destMove.x - m_Move.x ) * ( homing_param.homingHorizonal * m_HomingRateX ) ;
					move.y = m_Move.y + ( destMove.y - m_Move.y ) * ( homing_param.homingVertical * m_HomingRateY ) ;

					// 補間はスピードによって角度が大きく変わるので調整する.
					float lerp = m_ActionTimeScale * 2.0f ;

					m_Move = Vector3.Lerp( m_Move, move.normalized * m_Velocity, lerp ) ;
				}else{
					m_HomingTarget = null;
					m_Move = m_Direction * m_Velocity;
					m_Move.y += m_Gravity;
				}
			}
		}
		else
		{
			m_Move = m_Direction * m_Velocity;
			m_Move.y += m_Gravity;
		}

		// 時間適応.
		float time = Random.Range(action.val01, action.val02);
		
		// The threshold is drawn anew from [val01, val02] every frame. Once action time passes it,
		// the time is reduced by it and a new target is set one action-time second ahead along the
		// current velocity, plus random offsets from val03 to val08. The heading is then taken
		// from the current position, not the spawn point.
		if( m_ActionTime > time ) {
			m_ActionTime -= time;
			
			// 新しいターゲットの位置を設定.
			m_Target = GetPos() + m_Move;
			// 汎用でオフセットを加えていく.
			m_Target += new Vector3(
				Random.Range( action.val03, action.val04 ),
				Random.Range( action.val05, action.val06 ),
				Random.Range( action.val07, action.val08 )
			) ;
			
			// 方向更新.
			m_Direction = ( m_Target - GetPos() ).normalized;

			// 速度を維持したままの方角だけ更新する.
			m_Move = m_Direction * m_Velocity;
		}

		PosOffset += m_Move * m_ActionTimeScale;
	}

	/**
	 * @brief   アクション：タッチ位置をトラッキングする.
	 */
	protected virtual void PlayActionTouchTracking( appProjectileParam.Data.ActionParam action )
	{
		// Waits for a touch, then grabs the first touch within val01 screen units of the
		// projectile. A failed grab is retried on the next frame.
		if( m_TouchData == null ) {
			// タッチ情報が取れていないので飛び出る.
			if( sysInputManager.touchCount == 0 ) {
				return ;
			}

			m_TouchData = new TouchData() ;

			// 少なからず情報がなければ破棄する.
			if( m_TouchData.Initialize( GetPos(), action.val01 ) == false ) {
				m_TouchData = null ;
			}

		}else{
			if( m_TouchData.Update() == true ) {
				// PosOffset is replaced, not added to, by the touch's world displacement from
				// where the projectile was when grabbed. Lifting the finger drops the grab and
				// leaves the projectile where it is.
				PosOffset = m_TouchData.Move ;
			}else{
				m_TouchData = null ;
			}
		}
	}
	//==================================================================================
	// SE処理.
	//==================================================================================
	/**
	 * @brief   SE更新.
	 */
	protected virtual void	UpdateSE()
	{
		// パラメータ参照.
		appProjectileParam.Data.SoundParam sound_param = m_OrgParam.action[ m_NowAction ].data.sound ;

		// Plays the current action's sound: a loop only once, a one-shot up to repeatCount times
		// as CheckSEPlay allows. Timing uses the full action step, so slow motion delays it.
		if (sound_param != null)
		{
			// ループSEの場合、一度再生していたら早期離脱.
			if (sound_param.loop && m_sePlayCount > 0) {
				return ;
			}

			// 指定以上は再生しない.
			if( m_sePlayCount >= sound_param.repeatCount )
			{
				return ;
			}

			string				sound_id = sound_param.GetSoundId( m_MainAttrType, GetGeneratedIndex() ) ;
			if (string.IsNullOrEmpty(sound_id)) {
				return ;
			}

			m_seElapse += m_ActionTimeScale ;

			if (sound_param.CheckSEPlay( m_seElapse, m_sePlayCount))
			{
				// Only the default layer makes sound, but the play count and timer advance on
				// every layer, so repeats stay in step.
				if( IsDefaultLayer() == true )
				{
					// ループSEの場合、停止のために取得する.
					if( sound_param.loop ) {
						// A loop keeps its channel and id so the action end, ResetSE or a pause
						// can stop it. One-shots use the 1 + pitch × index pitch.
						m_seChannel = appSoundManager.instance.PlaySE(sound_id, sound_param.volume, sound_param.loop);
						m_seSoundId = sound_id;
					} else {
						appSoundManager.instance.PlaySE(sound_id, sound_param.volume, 1.0f + sound_param.pitch*GetGeneratedIndex());
					}
				}

				++m_sePlayCount;
				m_seElapse = 0.0f;
			}
		}
	}

	/// <summary>
	/// Clears the sound counters for a new action and stops any looping channel left from the
	/// previous one.
	/// </summary>
	protected virtual void	ResetSE()
	{
		m_seElapse = 0.0f;
		m_sePlayCount = 0;
		if (m_seChannel != sysSoundManager.INVALID_CHANNEL) {
			appSoundManager.instance.StopChannelSE(m_seChannel);
			m_seChannel = sysSoundManager.INVALID_CHANNEL;
			m_seSoundId = string.Empty;
		}
	}

	/**
	 * @brief   ヒットカウントセットアップ.
	 */
	private void SetupHitCount() {
		// A value of -1 in the action's attack data keeps the current setting, which may come from
		// the setters or an earlier action. A new value also clears its counter. The interval is
		// compared exactly against -1.0f.
		appProjectileParam.Data.ActionParamData.AttackParam attackParam = m_OrgParam.action[m_NowAction].data.attack;

		if( attackParam.hitCntPerObj != -1 ) {
			m_HitCntPerObjectNum = attackParam.hitCntPerObj;
			m_HitCntTbl.Clear();
		}
		if( attackParam.hitCntTotal != -1 ) {
			m_HitCntTotalNum = attackParam.hitCntTotal;
			m_HitCntTotal.Clear();
		}
		if( attackParam.hitInterval != -1.0f ) {
			m_HitInterval = attackParam.hitInterval;
		}
	}
	/**
	 * @brief   ヒット経過時間更新.
	 */
	private void UpdateHitCountElapse() {
		// Hit intervals run on unscaled time and only on frames that reach Events.
		float deltaTime = m_DeltaTime;
		
		m_HitCntTotal.UpdateElapse( deltaTime );

		for( int i = 0, imax = m_HitCntTbl.Count ; i < imax ; i++ ) {
			m_HitCntTbl[i].UpdateElapse( deltaTime );
		}
	}
	/**
	 * @brief   ヒットカウント増加.
	 */
	private void AddHitCount( appObject target )
	{
		// Called back by the damage and recover messages when their effect lands. It flags success
		// for EventChara_Success, counts the total, then bumps or creates the per-target entry.
		// Each increment restarts that entry's interval.
		m_IsHitSuccess = true ;

		m_HitCntTotal.AddHitCount() ;

		if( target != null ) {
			int key = target.GetInstanceID() ;

			for( int i = 0, imax = m_HitCntTbl.Count ; i < imax ; i++ ) {
				if( m_HitCntTbl[i].key == key ) {
					m_HitCntTbl[i].AddHitCount();
					return ;
				}
			}

			// New entries start at hitCount 1 from the constructor, which counts this first hit.
			HitCountInfo	hitCountInfo = new HitCountInfo() ;
			
			if( hitCountInfo != null ) {
				hitCountInfo.key = key ;
				m_HitCntTbl.Add( hitCountInfo ) ;
			}
		}
	}
	
	/**
	 * @brief   ヒットカウントチェック.
	 */
	private bool CheckHitCount(appObject target) {
		// トータル数チェック.
		if( isHitTotalInfinity == false ) {
			// With a total limit, only the total counter decides. It starts with zero elapsed
			// time, so a positive interval also delays the first hit by that long after the
			// counter was cleared.
			return( m_HitCntTotal.Check( m_HitCntTotalNum, m_HitInterval ) ) ;
		}else{
			// 1オブジェクトあたりのカウント数・時間チェック.
			if( target != null && isHitPerObjectInfinity == false ) {
				// With only a per-object limit, a target without an entry has never been hit and
				// passes. With limit 2 and interval 0.5, the first hit creates count 1, a second
				// is allowed after 0.5 s and a third is refused.
				int key = (target != null) ? (target.GetInstanceID()) : -1 ;

				for( int i = 0, imax = m_HitCntTbl.Count ; i < imax ; i++ ) {
					if( m_HitCntTbl[i].key == key ) {
						return( m_HitCntTbl[i].Check( m_HitCntPerObjectNum, m_HitInterval ) ) ;
					}
				}
			}
		}

		return true ;
	}

	/**
	 * @brief   ホーミング.
	 */
	private bool CheckHomingView( Vector3 ownMove, Vector3 destVec )
	{
		// ビュー角（値が異常あれば、制限しないとみなす.
		float viewAngle = m_OrgParam.action[ m_NowAction ].data.homingParam.homingViewRange ;

		// The action's view angle is the full cone width in degrees; 0 or 360 means no limit.
		if( viewAngle < Mathf.Epsilon
		||	viewAngle >= 360.0f - Mathf.Epsilon )
		{
			return true ;
		}

		// The target is inside the cone when the angle between velocity and target direction is at
		// most half the width: a 90° cone needs a dot of at least cos 45° ≈ 0.707. A zero velocity
		// gives a dot of 0, which passes only for cones of 180° or more.
		float result = Vector3.Dot( ownMove.normalized, destVec.normalized ) ;

		return( result >= Mathf.Cos( viewAngle * 0.5f * Mathf.Deg2Rad ) ) ;
	}

	//==================================================================================
	// アニメーション処理.
	//==================================================================================
	ModelInfo[]			m_ResourceModel ;
	/// <summary>
	/// Models and effects created from the data, indexed like resourceParam and effectParam.
	/// AddModel and AddEffect keep extra ones in the lists below.
	/// </summary>
	sysEffect[]			m_ResourceEffect ;
	List<ModelInfo>		m_AddModels = new List<ModelInfo>();
	List<sysEffect>		m_AddEffects = new List<sysEffect>();

	/**
	 * @brief   アニメーション再生.
	 */
	private void PlayAnimation( appProjectileParam.Data.ActionParam action )
	{
		// Animation slot i plays on model slot i. Slots without a model or without an Animation
		// component are skipped.
		for( int i = 0, max = m_OrgParam.action[ m_NowAction ].data.animation.Length ; i < max ; i++ )
		{
			if( action.data.animation[ i ].IsEnable() == true )
			{
				ModelInfo modelInfo = m_ResourceModel[ i ] ;
				
				if( modelInfo != null && modelInfo.m_Anm != null )
				{
					modelInfo.m_Anm.SetAnim( action.data.animation[ i ].resource ) ;
				}
			}
		}
	}

	//==================================================================================
	// 補間計算.
	//==================================================================================
	/**
	 * @brief   エルミート補間(XY平面).
	 */
	public static Vector3 calcHermite( Vector3 posS, Vector2 normalS, Vector3 posE, Vector2 normalE, float t )
	{
		// Cubic Hermite curve from posS to posE with tangents normalS and normalE, in XY only (z
		// is 0). At t 0.5 the weights are 0.5 and 0.5 on the points and 0.125 and -0.125 on the
		// tangents.
		float t2 = t * t ;
		float t3 = t2 * t ;

		float h00 = 2.0f * t3 - 3.0f * t2 + 1.0f ;
		float h10 = t3 - 2.0f * t2 + t ;
		float h11 = t3 - t2 ;
		float h01 = -2.0f * t3 + 3.0f * t2 ;

		float x = h00 * posS.x + h10 * normalS.x + h11 * normalE.x + h01 * posE.x ;
		float y = h00 * posS.y + h10 * normalS.y + h11 * normalE.y + h01 * posE.y ;

		return new Vector3( x, y, 0.0f ) ;
	}

	/**
	 * @brief   3次ベジェ補間(XY平面).
	 */
	public static Vector3 calcBezier( Vector3 posS, Vector2 p1, Vector3 p2, Vector2 posE, float t )
	{
		// Cubic Bezier in XY with control points p1 and p2; z is 0. At t 0.5 the weights are
		// 0.125, 0.375, 0.375 and 0.125.
		float u = 1.0f - t ;

		float b0 = u * u * u ;
		float b1 = 3.0f * t * u * u ;
		float b2 = 3.0f * t * t * u ;
		float b3 = t * t * t ;

		float x = posS.x * b0 + p1.x * b1 + p2.x * b2 + posE.x * b3 ;
		float y = posS.y * b0 + p1.y * b1 + p2.y * b2 + posE.y * b3 ;

		return new Vector3( x, y, 0.0f ) ;
	}

	/// <summary>
	/// Damage message that reports back to the projectile. When the damage lands, AddHitCount is
	/// called for the damaged object, which feeds the hit limits and the success event.
	/// </summary>
	public class DamageMessage : appObject.DamageMessage
	{
		private appProjectile		projSender;
		/// <summary>
		/// Receiving object; also the first argument to the base message.
		/// </summary>
		private appObject			owner;

		public DamageMessage( appProjectile self, appObject owner, appObject _sender, appAttackParam.Damage _dmg, Vector3 _pos, Vector3 _vct, appObject.DamageType _damageType ) : base( owner, _sender, _dmg, _pos, _vct, _damageType )
		{
			this.owner = owner;
			projSender = self ;
		}
		public DamageMessage( appProjectile self, appObject owner, appObject _sender, float _pow, appAttackParam.Damage _dmg, Vector3 _pos, Vector3 _vct, appObject.DamageType _damageType ) : base( owner, _sender, _pow, _dmg, _pos, _vct, _damageType )
		{	
			this.owner = owner;
			projSender = self ;
		}
		public DamageMessage( appProjectile self, appObject owner, float _pow, appAttackParam.Damage _dmg, Vector3 _pos, Vector3 _vct, appObject.DamageType _damageType ) : base( owner, _pow, _dmg, _pos, _vct, _damageType )
		{	
			this.owner = owner;
			projSender = self ;
		}

		public override void DamageEvent( appObject target )
		{
			base.DamageEvent( target ) ;

			// ヒットカウント取得.
			projSender.AddHitCount( owner ) ;
		}

		public override void RemoveEvent()
		{
			base.RemoveEvent() ;

		}
	}

	/// <summary>
	/// Recovery counterpart; it counts a hit when the recovery is applied.
	/// </summary>
	public class RecoverMessage : appObject.RecoverMessage
	{
		private appProjectile		projSender;
		private appObject			owner;

		public RecoverMessage( appProjectile self, appObject.RecoverType _type, appObject owner, appObject _sender, float _rate, float _interval, float _time ) : base( _type, owner, _sender, _rate, _interval, _time )
		{
			this.owner = owner;
			projSender = self;
		}
		public RecoverMessage( appProjectile self, appObject.RecoverType _type, appObject owner, appObject _sender, float _rate ) : base( _type, owner, _sender, _rate )
		{
			this.owner = owner;
			projSender = self ;
		}

		public override void RecoverEvent()
		{
			base.RecoverEvent();

			// ヒットカウント取得.
			projSender.AddHitCount( owner ) ;
		}
		
		public override void RemoveEvent()
		{
			base.RemoveEvent();
		}
	}
		

	//----------------------------
	//
	// リソース用管理情報
	//
	//----------------------------
	public class ModelInfo
	{
		/// <summary>
		/// Wrapper for one displayed model: the GameObject, an optional animation, an optional
		/// rotating child and a scale-in effect.
		/// </summary>
		public GameObject	m_Gobj;		// 管理GameObject.
		public sysAnimation m_Anm;		// アニメーション参照.

		public Transform	m_RotTarget;
		public float		m_RotSpd;

		public Vector3		m_Scale ;
		public Vector3		m_ScaleEnd ;
		public Vector3		m_ScaleRate ;
		public float		m_ScaleTime ;

		public float		m_Time ;

		private float		m_NowAngle ;
		private float		m_BaseSpd ;

		private Transform	m_Transform ;
		
		/// <summary>
		/// For externally supplied objects (AddModel). The id stays -1, which makes Release destroy
		/// the object.
		/// </summary>
		public ModelInfo( GameObject gobj, Transform parent, bool isSetupAnm )
		{
			_SetupImpl( gobj, parent, isSetupAnm );
		}
		
		public int m_Id = -1;
		private string m_CacheKey = string.Empty;
		/// <summary>
		/// Builds a model from resource data through the manager's cache. An attribute from 1 to
		/// MAX-1 picks attrModel[attr-1] when that entry is not empty, so attribute 2 uses entry 1.
		/// </summary>
		public ModelInfo(int id, appProjectileParam.Data.ResourceParam param , Transform parent, appCommonParam.AttrType attr )
		{
			m_Id = id;

			string modelpath = param.resName;

			if( param.attrModel != null
				&& param.attrModel.Length > 0
				&& 0 < (int)attr && (int)attr < (int)appCommonParam.AttrType.MAX )
			{
				string attrResName = param.attrModel[ (int)attr -1 ];
				
				if( string.IsNullOrEmpty( attrResName ) == false )
				{
					modelpath = attrResName;
				}
			}

			m_CacheKey = modelpath;
			_SetupImpl(appProjectileManager.instance.GetCacheAlloc(m_CacheKey), parent, param.isHaveAnm);

			SetModelRotate( param.rotateTarget, param.rotateSpeed, param.baseSpeed ) ;

			m_ScaleEnd = param.scale ;
			m_Time = 0.0f;
			m_ScaleTime = param.scaleTime;

			// With a scale time the model starts at zero size and Update grows it; otherwise it
			// appears at full size.
			if( m_ScaleTime > 0.0f )
			{
				m_Scale = new Vector3( 0.0f, 0.0f, 0.0f );
			}
			else
			{
				m_Scale = m_ScaleEnd ;
			}
			
			m_Transform.localScale = new Vector3( m_Scale.x, m_Scale.y, m_Scale.z ) ;
		}

		private bool isModelSetInGame
		{
			get
			{
				// True for models from the external constructor, which are destroyed instead of
				// returned to the cache.
				return( m_Id == -1 );
			}
		}


		public bool IsContainAct()
		{
			// True when Update has per-frame work to do; it decides whether the projectile
			// installs a resource transform delegate.
			return( m_Anm != null || m_RotTarget != null );
		}

		public bool IsScale()
		{
			return( m_ScaleTime > 0.0f );
		}

		private void _SetupImpl( GameObject obj, Transform parent, bool isSetupAnm )
		{
			// Reparents the model under the projectile and resets its local pose. The first
			// Animation found in the children is wrapped and stopped until PlayAnimation sets a
			// clip.
			m_Gobj = obj;
			m_Transform = m_Gobj.transform;

			m_Transform.parent = parent ;
			m_Transform.localPosition = Vector3.zero ;
			m_Transform.localRotation = Quaternion.identity ;

			if(isSetupAnm)
			{
				Animation anim = m_Gobj.GetComponentInChildren<Animation>() ;
				
				if( anim != null )
				{
					m_Anm = new sysAnimation( anim ) ;
					m_Anm.Stop() ;
				}
			}
		}

		public void Release()
		{
			m_RotTarget = null ;
			m_Anm = null;

			// External objects are destroyed; cached ones go back to the manager's pool.
			if(m_Gobj != null) {
				if(isModelSetInGame) {
					Destroy(m_Gobj);
					m_Gobj = null;
					m_Transform = null;
					return;
				}
				appProjectileManager.instance.ReleaseCache(m_Gobj);
				m_Gobj = null;
				m_Transform = null;
			}
		}
		public void SetModelRotate( string rotateTarget, float rotateSpeed, float baseSpeed )
		{
			// Looks up the rotating child by name anywhere below the model. An unknown name leaves
			// the model without rotation.
			if( string.IsNullOrEmpty( rotateTarget ) == false )
			{
				GameObject tmp = NGUIUtil.FindChildAll( m_Gobj, rotateTarget ) ;
				
				if( tmp != null )
				{
					m_RotTarget = tmp.transform ;
					m_RotSpd = rotateSpeed ;
					m_BaseSpd = baseSpeed ;
				}
			}
		}
		
		public void SetRotateSpeed( float rotSpd, float baseSpd ) {
			// Ignored when the model has no rotating child.
			if( m_RotTarget != null ) {
				m_RotSpd = rotSpd ;
				m_BaseSpd = baseSpd ;
			}
		}
		
		public void Update( bool isLeft, float velocity, float elapseRate, float deltaTime )
		{
			if( m_RotTarget != null )
			{
				// Spins the child about z by rotSpd × speed factor × scaled time, positive when
				// facing left. The factor is |velocity / baseSpd|, or 1 when baseSpd is zero or
				// less: rotSpd 360, baseSpd 10, velocity 20 and a 0.02 s step at scale 1 add
				// 14.4°.
				float	isLeftSt = ( isLeft )?( 1.0f ):( -1.0f ) ;
				float	fixSpd = ( m_BaseSpd <= 0.0f )? ( 1.0f ) : ( Mathf.Abs( velocity / m_BaseSpd ) ) ;
				
				// ターゲットの角度.
				m_NowAngle += isLeftSt * m_RotSpd * fixSpd * ( deltaTime * elapseRate ) ;

				Vector3		cacheRot = m_RotTarget.rotation.eulerAngles ;

				// Keeps the child's y angle, sets x to 0 and sets z to the running angle.
				m_RotTarget.rotation = Quaternion.Euler( 0.0f, cacheRot.y, m_NowAngle ) ;
			}
			
			// 拡大処理があるなら.
			if( m_ScaleTime > 0.0f )
			{
				// 時間を進める.
				m_Time += deltaTime * elapseRate ;

				// サイズ計算.
				float isScale = m_Time / m_ScaleTime;
				// Linear growth over m_ScaleTime: with scale time 0.5, end scale 2 and 0.25 s
				// elapsed, the scale is 1. On reaching full size the scale time is set to 0, which
				// stops growth and makes IsScale false.
				if (isScale >= 1.0f) {
					isScale = 1.0f;
					m_ScaleTime = 0;
				}
				
				m_Scale = new Vector3( m_ScaleEnd.x * isScale, m_ScaleEnd.y * isScale, m_ScaleEnd.z * isScale );

				// The rotating child is scaled when there is one, otherwise the root.
				if( m_RotTarget )
				{
					m_RotTarget.localScale = m_Scale ;
				}
				else
				{
					m_Transform.localScale = m_Scale;
				}
			}
		
			if( m_Anm != null )
			{
				m_Anm.Update() ;
			}
		}
	}

	/// <summary>
	/// Hit counter with an interval clock: key is the target's instance id, hitCount the hits so
	/// far and hitElapse the unscaled time since the last hit.
	/// </summary>
	protected class HitCountInfo {
		public int key ;
		public int hitCount ;
		public float hitElapse ;

		public HitCountInfo() {
			Clear() ;
			// Starts at 1 because per-object entries are created on a first hit; the total counter
			// clears itself back to 0 after construction.
			hitCount = 1;
		}
		
		public void AddHitCount() {
			hitElapse = 0.0f ;
			++hitCount ;
		}
		
		public void UpdateElapse( float elapse ) {
			hitElapse += elapse ;
		}
		
		public void Clear() {
			hitCount = 0 ;
			hitElapse = 0.0f ;
		}
		
		public bool Check( int maxHitCount, float interval ) {
			// Refuses at or past the limit, and with a positive interval also refuses until that
			// much time has passed since the last hit.
			if( hitCount >= maxHitCount ) {
				return false ;
			}
			
			if( interval > 0.0f ) {
				return ( hitElapse >= interval );
			}
			
			return true ;
		}
	}

	/// <summary>
	/// Hook for the resource-driven transform step; null means UpdateTransform rotates the root
	/// itself.
	/// </summary>
	private delegate void UpdateResourceTransformDelegate(bool isForce);
	private UpdateResourceTransformDelegate		m_UpdateResourceTransform;

	//==================================================================================
	// 当たり判定.
	//==================================================================================
	protected sysHitObject[]	m_hitObject = new sysHitObject[ 2 ] ;
	
	/// <summary>
	/// Up to three collider groups, parallel to colliderParam. m_IsRecoverHit marks groups that
	/// heal instead of damage, and m_IsOBBHit marks groups that use oriented boxes.
	/// </summary>
	[UnityEngine.SerializeField]
	protected appAttackHit[]		m_AttackHit = new appAttackHit[ 3 ] ;
	[UnityEngine.SerializeField]
	protected bool[]				m_IsRecoverHit = new bool[ 3 ] ;
	protected bool[]				m_IsOBBHit = new bool[ 3 ] ;

	/// <summary>
	/// Result of the last IsHitAttack; EventChara_Hit fires on it.
	/// </summary>
	private bool				m_IsHitAttack = false ;
	/// <summary>
	/// Set by AddHitCount when a message lands, and cleared when EventChara_Success consumes it.
	/// </summary>
	private bool				m_IsHitSuccess = false ;
	
	// 攻撃判定チェックの有効無効.
	private bool				m_AttackHitCheck = true ;

	/**
	 * @brief   当たり判定の生成.
	 */
	private void SetupCollision()
	{
		// Builds one hit group per enabled collider: attack or recover by type, sphere or box,
		// with an oriented box when isOBB is set. Every group starts with hits disabled; only
		// those flagged isEnableStart are enabled and activated under the attack name, and
		// processes enable the rest later.
		for( int i = 0 ; i < m_OrgParam.colliderParam.Length ; i++ )
		{
			appProjectileParam.Data.ColliderParam	param = m_OrgParam.colliderParam[ i ] ;

			if( param == null || param.IsEnable() == false )
			{
				continue ;
			}

			m_AttackHit[ i ] = CreateAttackHit() ;
			m_IsOBBHit[ i ] = false ;

			switch( param.colType )
			{
				case appProjectileParam.Data.ColliderType.Sphere:
					m_AttackHit[ i ].Add( CreateAttackHit<sysHitObjectSphere2D>() ) ;
					m_IsRecoverHit[ i ] = false ;
					break ;

				case appProjectileParam.Data.ColliderType.Cube:
					if( param.isOBB ) {
						m_AttackHit[ i ].Add( CreateAttackHit<sysHitObjectOBB>() ) ;
						m_IsOBBHit[ i ] = true ;
					} else {
						m_AttackHit[ i ].Add( CreateAttackHit<sysHitObjectAABB>() ) ;
					}
					m_IsRecoverHit[ i ] = false ;
					break ;

				case appProjectileParam.Data.ColliderType.SphereRec:
					m_AttackHit[ i ].Add( CreateRecoverHit<sysHitObjectSphere2D>() ) ;
					m_IsRecoverHit[ i ] = true ;
					break ;

				case appProjectileParam.Data.ColliderType.CubeRec:
					if( param.isOBB ) {
						m_AttackHit[ i ].Add( CreateRecoverHit<sysHitObjectOBB>() ) ;
						m_IsOBBHit[ i ] = true ;
					} else {
						m_AttackHit[ i ].Add( CreateRecoverHit<sysHitObjectAABB>() ) ;
					}
					m_IsRecoverHit[ i ] = true ;
					break ;
			}

			m_AttackHit[ i ].SetHitEnableAll( false ) ;

			// 開始時から有効.
			if( param.isEnableStart )
			{
				m_AttackHit[ i ].SetEnable( true ) ;
				m_AttackHit[ i ].Activate( "attack" ) ;
			}
		}

		// Sizes are applied after all groups exist, and the collision master switch is turned back
		// on.
		UpdateCollisionSize() ;
		m_AttackHitCheck = true ;
	}

	/**
	 * @brief   当たり判定のサイズ更新.
	 */
	private void UpdateCollisionSize()
	{
		// Applies the current action's hit sizes and offsets to every group, skipping groups whose
		// param is missing or disabled.
		if( m_AttackHit == null )
		{
			return ;
		}

		for( int i = 0 ; i < m_AttackHit.Length ; i++ )
		{
			appProjectileParam.Data.ColliderParam	param = m_OrgParam.colliderParam[ i ] ;

			if( param == null || param.IsEnable() == false )
			{
				continue ;
			}

			Vector3		size = m_OrgParam.action[ m_NowAction ].data.hit[ i ].radius ;
			Vector3		offset = m_OrgParam.action[ m_NowAction ].data.hit[ i ].offset ;

			// 回転固定でない矩形が縦向きなら、縦横を入れ替える.
			if( param.isRotFix == false )
			{
				if( param.colType == appProjectileParam.Data.ColliderType.Cube
				||  param.colType == appProjectileParam.Data.ColliderType.CubeRec )
				{
					// Unrotated axis-aligned boxes swap width and height when the heading is
					// straight up or down. Going up maps offset (x, y) to (y, x), and going down
					// maps it to (y, -x), so offset (1, 0) becomes (0, -1).
					if( m_IsOBBHit[ i ] == false && Mathf.Abs( Vector2.Dot( (Vector2)m_Direction, Vector2.right ) ) < Mathf.Epsilon )
					{
						if( m_Direction.y > 0.0f )
						{
							float tmp = size.x ;
							size.x = size.y ;
							size.y = tmp ;

							tmp = offset.x ;
							offset.x = offset.y ;
							offset.y = tmp ;
						}
						else if( m_Direction.y < 0.0f )
						{
							float tmp = size.x ;
							size.x = size.y ;
							size.y = tmp ;

							tmp = -offset.x ;
							offset.x = offset.y ;
							offset.y = tmp ;
						}
					}
				}
			}

			// 左向きならオフセットを反転.
			if( isLeftDirc )
			{
				// Offsets are authored for a right-facing projectile and mirrored when it faces
				// left.
				offset.x = -offset.x ;
			}

			switch( param.colType )
			{
				case appProjectileParam.Data.ColliderType.Sphere:
				case appProjectileParam.Data.ColliderType.SphereRec:
					// Sphere size x is a diameter: size 2 gives radius 1.
					m_AttackHit[ i ].SetRadius( Mathf.Abs( size.x * 0.5f ) ) ;
					break ;

				case appProjectileParam.Data.ColliderType.Cube:
				case appProjectileParam.Data.ColliderType.CubeRec:
					// Boxes are one unit deep. Oriented boxes use absolute sizes, since their
					// facing comes from rotation.
					size.z = 1.0f ;
					if( m_IsOBBHit[ i ] )
					{
						sysHitObjectOBB obb = m_AttackHit[ i ].hits[ 0 ] as sysHitObjectOBB ;
						if( obb != null )
						{
							size.x = Mathf.Abs( size.x ) ;
							size.y = Mathf.Abs( size.y ) ;
						}
					}
					m_AttackHit[ i ].SetSize( size ) ;
					break ;
			}

			m_AttackHit[ i ].SetOffset( offset ) ;
			// Places the group at the current position right away; UpdateOBB then applies
			// rotation.
			m_AttackHit[ i ].Calc( GetPos(), Vector3.one, true ) ;
		}

		UpdateOBB() ;
	}

	public appAttackHit CreateAttackHit()
	{
		// Empty hit group; the typed helpers below add the hit shapes.
		appAttackHit attackHit = new appAttackHit() ;
		attackHit.Initialize() ;
		return attackHit ;
	}

	/**
	 * @brief   攻撃用のヒットオブジェクト生成.
	 */
	public T CreateAttackHit<T>() where T : sysHitObject, new()
	{
		// Creates an attack shape whose category and masks follow the target side. Default without
		// an owner becomes Enemy for the rest of the projectile's life. Enemy hits enemy and
		// gimmick damage areas, Ally hits player damage areas, and Default uses the owner's own
		// attack categories.
		T hit = new T() ;

		// オーナーがいなければ敵を狙う.
		if( m_HitTargetSide == HitTargetSide.Default && m_OwnerElem == null )
		{
			m_HitTargetSide = HitTargetSide.Enemy ;
		}

		sysHitObject.Category	category = sysHitObject.Category.PLAYER_ATTACK ;
		sysHitObject.Category[]	masks = new sysHitObject.Category[]{ sysHitObject.Category.ENEMY_DAMAGE, sysHitObject.Category.GIMMICK_DAMAGE } ;

		switch( m_HitTargetSide )
		{
			case HitTargetSide.Default:
				category = m_OwnerElem.GetHitCategoryAttack() ;
				masks = m_OwnerElem.GetHitMaskAttack() ;
				break ;

			case HitTargetSide.Enemy:
				category = sysHitObject.Category.PLAYER_ATTACK ;
				masks = new sysHitObject.Category[]{ sysHitObject.Category.ENEMY_DAMAGE, sysHitObject.Category.GIMMICK_DAMAGE } ;
				break ;

			case HitTargetSide.Ally:
				category = sysHitObject.Category.ENEMY_ATTACK ;
				masks = new sysHitObject.Category[]{ sysHitObject.Category.PLAYER_DAMAGE } ;
				break ;
		}

		hit.Initialize( m_ObjectLayer.hitController, "attack", m_OwnerElem ) ;
		hit.SetCategory( category ) ;
		hit.AddMask( masks ) ;

		return hit ;
	}

	/**
	 * @brief   回復用のヒットオブジェクト生成.
	 */
	public T CreateRecoverHit<T>() where T : sysHitObject, new()
	{
		// Creates a recovery shape in the projectile category; Default without an owner becomes
		// Ally. The mask is one damage category: Enemy heals enemies, Ally heals players, and
		// Default uses the owner's damage category.
		T hit = new T() ;

		// オーナーがいなければ味方を狙う.
		if( m_HitTargetSide == HitTargetSide.Default && m_OwnerElem == null )
		{
			m_HitTargetSide = HitTargetSide.Ally ;
		}

		sysHitObject.Category	mask = sysHitObject.Category.PLAYER_DAMAGE ;

		switch( m_HitTargetSide )
		{
			case HitTargetSide.Default:
				mask = m_OwnerElem.GetHitCategoryDamage() ;
				break ;

			case HitTargetSide.Enemy:
				mask = sysHitObject.Category.ENEMY_DAMAGE ;
				break ;

			case HitTargetSide.Ally:
				mask = sysHitObject.Category.PLAYER_DAMAGE ;
				break ;
		}

		hit.Initialize( m_ObjectLayer.hitController, "recover", m_OwnerElem ) ;
		hit.SetCategory( sysHitObject.Category.PROJECTILE ) ;
		hit.AddMask( mask ) ;

		return hit ;
	}

	/**
	 * @brief   当たり判定の破棄.
	 */
	protected virtual void ReleaseCollision()
	{
		// Releases every shape and then its group. m_AttackHit becomes null, which IsHitAttack,
		// UpdateOBB and UpdateCollisionSize check for.
		if( m_AttackHit != null )
		{
			for( int i = 0 ; i < m_OrgParam.colliderParam.Length ; i++ )
			{
				if( m_AttackHit[ i ] != null )
				{
					sysHitObject[] hits = m_AttackHit[ i ].hits ;

					if( hits != null && hits.Length > 0 )
					{
						for( int j = 0, jmax = hits.Length ; j < jmax ; j++ )
						{
							if( hits[ j ] != null )
							{
								hits[ j ].Release() ;
							}
						}
					}

					m_AttackHit[ i ].Release() ;
				}
			}

			m_AttackHit = null ;
		}
	}

	/**
	 * @brief   OBBの回転更新.
	 */
	protected void UpdateOBB()
	{
		// Rotates oriented boxes to the velocity. Facing right, the angle is atan2 of m_Move;
		// facing left, it comes from sysMath.GetRotEuler plus 270. The mirrored offset turns by
		// the same angle: facing right with m_Move (0, 1) gives 90° and turns offset (1, 0) into
		// (0, 1).
		if( m_AttackHit == null )
		{
			return ;
		}

		for( int i = 0 ; i < m_AttackHit.Length ; i++ )
		{
			if( m_IsOBBHit[ i ] )
			{
				float rot = 0.0f ;

				if( isRightDirc )
				{
					rot = Mathf.Atan2( m_Move.y, m_Move.x ) * Mathf.Rad2Deg ;
				}
				else
				{
					rot = sysMath.GetRotEuler( (Vector2)m_Move ) + 270.0f ;
				}

				m_AttackHit[ i ].SetRot( 0.0f, 0.0f, rot ) ;

				Vector3 offset = m_OrgParam.action[ m_NowAction ].data.hit[ i ].offset ;

				if( isLeftDirc )
				{
					offset.x = -offset.x ;
				}

				offset = Quaternion.Euler( 0.0f, 0.0f, rot ) * offset ;
				m_AttackHit[ i ].SetOffset( offset ) ;
			}
		}
	}

	/**
	 * @brief   当たり判定更新.
	 */
	protected void UpdateCollision()
	{
		// Rotation comes first, so the hit test uses this frame's orientation.
		UpdateOBB() ;

		m_IsHitAttack = IsHitAttack() ;

		// 弾む.
		if( m_EnableBound && IsHitFloor() )
		{
			// Bounces when falling onto a floor: vertical speed flips and scales, and m_Gravity
			// takes the rebound so straight-type handlers keep rising. m_Move.y of -10 with rate
			// 0.5 gives 5, and a rebound below 0.1 ends bouncing by zeroing m_Gravity. IsHitFloor
			// has already snapped the position onto the floor.
			m_Move.y *= -m_BoundRate ;
			m_Gravity = m_Move.y ;

			if( Mathf.Abs( m_Gravity ) < 0.1f )
			{
				m_Gravity = 0.0f ;
			}
		}
	}

	public void		SetAttackHitCheck( bool sw ) {
		// Master switch for attack tests; it also enables or disables every shape in every group.
		m_AttackHitCheck = sw ;
		
		if( m_AttackHit != null ) {
			for( int i = 0 ; i < m_OrgParam.colliderParam.Length ; i++ ) {
				appAttackHit attackHit = m_AttackHit[ i ] ;
				
				if( attackHit != null ) {
					attackHit.SetHitEnableAll( m_AttackHitCheck ) ;
				}
			}
		}
	}

	/// <summary>
	/// Preferred target; when the hit results include it, the single-target path damages it first.
	/// </summary>
	protected sysHitObject						m_HitTarget;

	/// <summary>
	/// Floor categories for IsHitFloor; IgnoreGimmick narrows the list to stage only.
	/// </summary>
	private List<sysHitObject.Category>			m_FloorCheckMasks = new List<sysHitObject.Category>(){
		sysHitObject.Category.STAGE,
		sysHitObject.Category.GIMMICK
	};

	public void SetHitTarget(sysHitObject target)
	{
		m_HitTarget = target;
	}

	public void SetFloorCheckMask(List<sysHitObject.Category> masks) {
		// Stores the list reference, not a copy, and marks it changed so CopyForGenerate passes it
		// on to children.
		m_FloorCheckMasks = masks;
		m_IsChangedFloorMask = true;
	}
	private bool								m_IsChangedFloorMask;

	// Override body.
	public virtual bool IsHitStop()
	{
		return (m_HitStopActive);
	}

	/**
	 * @brief   攻撃判定.
	 */
	protected bool	IsHitAttack()
	{
		// Runs the hit test for each group, and the first group with any result decides the frame.
		// Without the range flag, that group tries one hit on m_HitTarget when present, else on
		// the first result whose object is not the owner's. With the range flag, every non-owner
		// result in that group is hit. Without an owner element neither loop picks a result, so
		// only the m_HitTarget path can send.
		if( m_AttackHitCheck == false ) {
			return false ;
		}

		if( m_AttackHit == null ) {
			return false ;
		}

		appProjectileParam.Data.ActionParamData.AttackParam attackParam = m_OrgParam.action[ m_NowAction ].data.attack;
		
		for( int i = 0 ; i < m_AttackHit.Length ; i++ ) {
			appAttackHit attackHit = m_AttackHit[ i ] ;

			if( attackHit == null ) {
				continue ;
			}
			
			attackHit.Calc( GetPos() ) ;
			attackHit.Update() ;
			
			// 攻撃判定とのヒット数が0ならcontinue
			if( attackHit.GetResultNum () <= 0 ) {
				continue ;
			}

			int	hitResultNum = attackHit.GetResultNum();

			// 範囲攻撃フラグが立っていない.
			if( attackParam.rangeAttack == false ) 
			{
				sysHitController.Result hitResult = attackHit.GetResult(m_HitTarget);
				
				// 攻撃判定の数だけ回す.
				if (hitResult == null)
				{
					var results = attackHit.GetResults();
					for( int j = 0 ; j < hitResultNum ; j++ )
					{
						var target = results[j];
						if (target == null) continue;
						
						if (m_OwnerElem != null && appObjectUtil.GetObject(target) != null && m_OwnerElem.GetOwner() != appObjectUtil.GetObject(target)) { // 自線には反応しないように
							hitResult = results[j];
							break;
						}
					}
				}
				return SendDamage( i, hitResult ) ;
			}else{
				// 攻撃判定の数だけ回す.
				bool isHit = false ;
				var results = attackHit.GetResults();

				for( int j = 0 ; j < hitResultNum ; j++ )
				{
					var target = results[j];
					if (target == null) continue;
					if (m_OwnerElem != null && appObjectUtil.GetObject(target) != null && m_OwnerElem.GetOwner() != appObjectUtil.GetObject(target) ) { // 自線には反応しないように
						isHit |= SendDamage( i, results[ j ] ) ;
					}
				}
				return isHit ;
			}
		}

		return false ;
	}
	/**
	 * @brief   壁判定.
	 */
	protected bool	IsHitWall()
	{
		// Point test at the current position with radius 0.5 against walls, using the projectile
		// and gimmick categories.
		if( m_ObjectLayer.hitController != null )
		{
			Vector3		pos = GetPos() ;

			// 半径を配置して、壁判定を取る.
			float		checkScale = 1.0f ;

			if( checkScale < 0.0f ) {
				return false ;
			}

			// 地形に当たった.
			if(m_ObjectLayer.hitController.GeoHitCheckWall(sysHitObject.Category.PROJECTILE, sysHitObject.Category.GIMMICK ,pos, 0.5f) != null)
			{
				return true ;
			}
		}

		return false ;
	}

	/**
	 * @brief   床判定.
	 */
	protected bool	IsHitFloor()
	{
		// Sweeps from last frame's position to this frame's to find a floor crossed while falling;
		// rising or level motion is ignored.
		if( m_ObjectLayer.hitController != null )
		{
			Vector3		orgPos = GetPosPrev() ;
			Vector3		posNext = GetPos() ;

			// 上にあがっている時は対象にしない.
			if( orgPos.y <= posNext.y ) {
				return false ;
			}

			// めり込んでいるので上にあげる.
			orgPos.y += 0.01f ;

			Vector3		intersection = posNext ;
	
			// The start was nudged 0.01 up so that a projectile lying exactly on a floor still
			// crosses it. With no better choice, the intersection stays at the current position.
			int categoryNum = m_ObjectLayer.hitController.GeoHitCheckFloors(sysHitObject.Category.PROJECTILE, m_FloorCheckMasks, orgPos, posNext, ref m_hitObject);

			if (categoryNum > 0) {
				float influenceDiff = float.MinValue;
				int influencePriority = -1;
				float intersectionYMin = float.MaxValue;
				int intersectionYMinIdx = 0;

				// Prefers the highest floor at most 0.2 above the sweep start. If none qualifies,
				// it takes the lowest hit, but only when that lies above the end point. With start
				// y 1.01 and hits at 0.5 and 1.5, 1.5 is 0.49 too high, so the projectile snaps to
				// 0.5.
				for (int i = 0; i < categoryNum; i++) {
					var result = m_hitObject[i].result;
					float influenceDiffTmp = result.intersection.y;
					float influenceDiffTmp2 = influenceDiffTmp - orgPos.y;
					if (influenceDiffTmp2 < 0.2f && influenceDiff < influenceDiffTmp2) {
						influenceDiff = influenceDiffTmp2;
						influencePriority = i;
					}
					if (intersectionYMin > result.intersection.y) {
						intersectionYMin = result.intersection.y;
						intersectionYMinIdx = i;
					}
				}

				if (influencePriority != -1) {
					intersection = m_hitObject[influencePriority].result.intersection;
				} else {
					if (intersectionYMin > intersection.y) {
						intersection = m_hitObject[intersectionYMinIdx].result.intersection;
					}
				}

				// ローカル移動量に置き換える.
				SetPosOffset(intersection);
				// Any reported hit counts as landing, even when the chosen point leaves the
				// position unchanged.
				return true;
			}
		}

		return false ;
	}

	/// <summary>
	/// 指定した位置の地面を判定する
	/// </summary>
	/// <returns></returns>
	public sysHitObject CheckFloor(ref Vector3 intersection, Vector3 orgPos, Vector3 orgPosNext) {
		// Vertical probe for a stage floor: the segment is stretched 100 up and 100 down, and the
		// same choice as IsHitFloor is made against orgPos. Returns the chosen hit and its point,
		// or null with intersection left at orgPosNext.
		Vector3 posPrev = orgPos;
		Vector3 posNext = orgPosNext;

		intersection = orgPosNext;

		if (m_ObjectLayer != null && m_ObjectLayer.hitController != null) {

			posPrev.y += 100.0f;
			posNext.y -= 100.0f;

			int categoryNum = m_ObjectLayer.hitController.GeoHitCheckFloors(sysHitObject.Category.PROJECTILE, sysHitObject.Category.STAGE, posPrev, posNext, ref m_hitObject);

			if (categoryNum > 0) {
				float influenceDiff = float.MinValue;
				int influencePriority = -1;

				float intersectionYMin = float.MaxValue;
				int intersectionYMinIdx = 0;

				for (int i = 0; i < categoryNum; i++) {
					var result = m_hitObject[i].result;
					//除外条件一覧.
					var influenceDiffTmp = result.intersection.y;
					var influenceDiffTmp2 = influenceDiffTmp - orgPos.y;
					if (influenceDiffTmp2 < 0.2f && influenceDiff < influenceDiffTmp2) {
						influenceDiff = influenceDiffTmp2;
						influencePriority = i;
					}
					if (intersectionYMin > result.intersection.y) {
						intersectionYMin = result.intersection.y;
						intersectionYMinIdx = i;
					}
				}

				if (influencePriority != -1) {
					intersection = m_hitObject[influencePriority].result.intersection;
					return m_hitObject[influencePriority];
				} else {
					if (intersectionYMin > intersection.y) {
						intersection = m_hitObject[intersectionYMinIdx].result.intersection;
						return m_hitObject[intersectionYMinIdx];
					}
				}
			}
		}
		return null;
	}

	public void CheckTopScreen( ref Vector3 intersection, Vector3 orgPos )
	{
		Vector3		posPrev = orgPos ;

		// Only y is replaced, by the world y of the top screen edge less cutVerticalHalf, taken at
		// a distance of minus the camera's z.
		intersection = posPrev ;
		
		// カメラのY座標取得.
		Camera camera = Camera.main ;
		
		if( camera == null )
		{
			return ;
		}
		
		Vector3		pos = new Vector3( 0.0f, Screen.height - UIScreenSizeAdjust.cutVerticalHalf, -camera.transform.position.z ) ;
		
		Vector3 topScrn = camera.ScreenToWorldPoint( pos ) ;
		
		intersection.y = topScrn.y ;
	}

	/// <summary>
	/// 相手にダメージを送る.
	/// </summary>
	/// <param name="atkHitIndex"></param>
	/// <param name="result"></param>
	protected bool SendDamage(int atkHitIndex, sysHitController.Result result)
	{
		// Applies one hit to the object behind result. A missing or invincible object, or a
		// refused hit count, ends early with false. In buff-only mode only damage-timing
		// conditions reach the target and false is returned, so hit events and hit counts stay
		// unchanged.
		if (result == null) return false;
		var obj = appObjectUtil.GetOwner(result.obj);
		if (obj == null || obj.IsInvin()) return false;
		if (!CheckHitCount(appObjectUtil.GetObject(result))) return false;

		if (m_GenericParam_BufOnly) {
			if (m_ConditionProcessor != null) {
				appConditionProcessor.Result condResult = m_ConditionProcessor.UpdateDamage( m_OwnerElem ) ;
				
				if( condResult != null )
				{
					condResult.UpdateDamage( obj ) ;
				}
			}
			return false;
		}

		// ダメージ情報.
		appProjectileParam.Data.ActionParamData.AttackParam attackParam = m_OrgParam.action[m_NowAction].data.attack;
		appProjectileParam.Data.ActionParamData.HitParam hitParam = m_OrgParam.action[m_NowAction].data.hit[atkHitIndex];

		appAttackParam.Damage dmg;

		// A prepared attack overrides the action's damage values; only its rate is scaled by
		// m_DamageMarginRate.
		if (m_attackParam != null) {
			dmg = m_attackParam.damage;
			dmg.rate *= m_DamageMarginRate;
		}
		else {
			dmg = new appAttackParam.Damage();
			// A NONE attribute or kind falls back to the projectile's main one, so attribute
			// changes made through SetAttackAttribute reach the damage.
			dmg.attr = (attackParam.attackAttribute == (int)appCommonParam.AttrType.NONE) ? m_MainAttrType : attackParam.attackAttribute;
			dmg.dmgSe = attackParam.hitSe;
			dmg.hitEffect = attackParam.damageEffect;
			dmg.reaction = attackParam.damageReaction;
			dmg.interval = hitParam.multiHitWait;
			dmg.rate = attackParam.damage * m_DamageMarginRate;
			dmg.num = hitParam.multiHitCount;
			dmg.hitStop = attackParam.hitStopAlly;
			dmg.hitStopEn = attackParam.hitStopEnemy;
			dmg.kind = ((int)attackParam.damageKindId == (int)appAttackParam.DamageKind.NONE) ? m_MainDmgKind : attackParam.damageKindId;
		}

		// ダメージヒットエフェクトが共通のデータが用意されているなら、属性に合わせ.
		if (appAttackParamUtil.IsHitEffectDefType(dmg.hitEffect))
		{
			// Generic hit effects and damage sounds are swapped for the attribute's variants.
			dmg.hitEffect = appAttackParamUtil.GetHitEffectAttr(dmg.hitEffect, dmg.attr);
		}

		if (appAttackParamUtil.IsDmgSeDefType(dmg.dmgSe)) {
			dmg.dmgSe = appAttackParamUtil.GetDmgSetAttr(dmg.dmgSe, dmg.attr);
		}

		// 与えたダメージをカウントするための送り主.
		var sender = (m_OwnerElem != null) ? m_OwnerElem.GetOwner() : null;

		// リカバー判定.
		if (m_IsRecoverHit[atkHitIndex])
		{
			RecoverMessage recoverMessage = null ;

			if (m_DamageMarginPowUnit > float.Epsilon) {
				// With a unit power set, recovery is a fixed amount of power × damage; otherwise
				// the damage value goes to LIFE recovery as its rate.
				recoverMessage = new RecoverMessage( this, appObject.RecoverType.LIFE_FIX, obj, sender, m_DamageMarginPowUnit * attackParam.damage ) ;
			}
			else {
				recoverMessage = new RecoverMessage( this, appObject.RecoverType.LIFE, obj, sender, attackParam.damage ) ;
			}

			obj.SendRecover(recoverMessage);
		}
		// ダメージ.
		else
		{
			DamageMessage damageMessage = null ;

			// The push direction has only x: from the contact point to the target's position.
			Vector3		vector = new Vector3(result.obj.GetPos().x - result.result.intersection.x,0,0);

			// 単純な押し出しを無効化する( 機雷とか大きいから無理矢理押し込まれるため ).
			if(m_DamageMarginPowUnit > float.Epsilon || m_DamageMarginPowGmk > float.Epsilon)
			{
				// Gimmicks get the gimmick power and everything else the unit power; with neither
				// power set, the plain constructor is used.
				if (obj.isGimmick)
				{
					damageMessage = new DamageMessage( this, obj, sender, m_DamageMarginPowGmk, dmg, result.result.intersection, vector, m_DamageType ) ;
				}
				else
				{
					damageMessage = new DamageMessage( this, obj, sender, m_DamageMarginPowUnit, dmg, result.result.intersection, vector, m_DamageType ) ;
				}
			}
			else
			{
				damageMessage = new DamageMessage( this, obj, sender, dmg, result.result.intersection, vector, m_DamageType ) ;
			}

			if( damageMessage != null ) {
				// The shared record lets damage from this projectile and its children be tallied
				// together.
				damageMessage.damageRecord = m_CacheDamageRecord ;
				damageMessage.Setup( result ) ;
			}

			if (m_ConditionProcessor != null) {
				damageMessage.condition = m_ConditionProcessor.UpdateDamage( m_OwnerElem ) ;
			}
			
			obj.SendDamage(damageMessage);
				
			// Hit stop takes the ally value from the attack data, and only when enabled.
			if (m_EnableHitStop) {
				SetHitStop(attackParam.hitStopAlly);
			}

		}

		// True once a message has been sent, whatever the target then does with it.
		return true;
	}

	//------------------------------
	//
	// ヒットストップ.
	//
	//------------------------------
	public virtual bool UpdateHitStop()
	{
		// Counts down on unscaled time and returns true while time remains. The call that finds
		// the time at zero or below ends the hit stop and returns false.
		if( IsHitStop() )
		{
			if( m_HitStopTime > 0.0f )
			{
				m_HitStopTime-=m_DeltaTime ;
				return true ;
			}
			else 
			{
				m_HitStopActive = false ;
				m_HitStopTime = 0.0f ;
			}
		}

		return false ;
	}
	public virtual void ClearHitStop()
	{
		m_HitStopActive = false ;
		m_HitStopTime = 0.0f ;
	}

	// 秒設定.
	public virtual void SetHitStop( float time )
	{
		// Non-positive durations leave the current state alone.
		if( time > 0.0f ) {
			m_HitStopActive = true ;
			m_HitStopTime = time ;
		}
	}
	// フレーム設定.
	public virtual void SetHitStop( int frame )
	{
		if( frame > 0 ) {
			m_HitStopActive = true ;
			// Frames are converted with the current delta: 3 frames at 0.016 s make 0.048 s.
			m_HitStopTime = frame * m_DeltaTime ;
		}
	}

	public virtual void SetSphereHitSize( float size)
	{
		// size is a diameter applied to sphere groups. Every group is then recalculated at the
		// current position, and oriented boxes are rotated again.
		int		num = m_AttackHit.Length ;

		for( int i = 0 ; i < num ; i++ )
		{
			appProjectileParam.Data.ColliderParam		param = m_OrgParam.colliderParam[i];

			if( param==null || param.IsEnable() == false )
			{
				continue;
			}

			switch( param.colType )
			{
				case appProjectileParam.Data.ColliderType.Sphere:
				case appProjectileParam.Data.ColliderType.SphereRec:
				{
					m_AttackHit[i].SetRadius( Mathf.Abs( size * 0.5f ) ) ;
				}
				break ;
			}
			m_AttackHit[i].Calc( GetPos(), Vector3.one, true ) ;

		}
		UpdateOBB();
	}


	//==================================================================================
	// Event.
	//==================================================================================
	private delegate void EventDelegate(appProjectileParam.Data.ActionParamData.EventParam eventParam);

	/// <summary>
	/// When true, EventChara_OwnerDead never fires; CopyForGenerate passes the setting to children.
	/// </summary>
	public bool ThroughOwnerCheck
	{
		get { return m_throughOwnerCheck; }
		set { m_throughOwnerCheck = value; }
	}
	
	protected bool			m_throughOwnerCheck = false;
	/// <summary>
	/// Reference point for the distance events. It is set only in InitializeEvents, so distances
	/// count from the position just after spawn, even across action changes.
	/// </summary>
	protected Vector3		m_StartPosOnAction;
	/// <summary>
	/// Event time in time-scaled seconds. It is reset after every EventProcess, so timer events
	/// measure from the last process that ran.
	/// </summary>
	protected float			m_EventElapse;
	/// <summary>
	/// Offset at which moveEnd last fired, so a projectile resting in place does not fire it again
	/// every frame.
	/// </summary>
	protected Vector3		m_MoveStopPosOffset;
	/// <summary>
	/// Multicast of the handlers for the events the current action configures; SetupEvents rebuilds
	/// it on each action start.
	/// </summary>
	private EventDelegate		m_EventDelegate;

	protected virtual void InitializeEvents() {
		// Captures the spawn point used by the distance events and zeroes the event timer.
		m_StartPosOnAction = GetPos();
		ResetTimer();
	}

	protected virtual void SetupEvents() {
		// Each event field holds a process index, with -1 meaning off, and only configured events
		// get a handler. Handlers run in subscription order: chara, world, timers, other. A
		// handler can switch action mid-call, but a delegate's invocation list is fixed when it is
		// called, so the rest of this frame's handlers still run with the old action's event data.
		m_EventDelegate = null;
		appProjectileParam.Data.ActionParamData.EventParam eventParam = m_OrgParam.action[m_NowAction].data.eventParam;

		// キャラのイベント.
		appProjectileParam.Data.ActionParamData.EventParamChara	c = eventParam.eventChara;
		if (c.onHit != -1) m_EventDelegate += EventChara_Hit;							// 敵にヒットした.
		if (c.success != -1) m_EventDelegate += EventChara_Success;						// ダメージ通知を受け取った.
		if (c.ownerDamage != -1) m_EventDelegate += EventChara_OwnerDamage;				// オーナーがダメージを受けた.
		if (c.failure != -1) m_EventDelegate += EventChara_Failure;						// ヒットしなかったける.
		if (c.justGuard != -1) m_EventDelegate += EventChara_JustGuard;					// ヒットしたけどガードされた.
		if (c.attacked != -1) m_EventDelegate += EventChara_Attacked;					// 攻撃されました.
		if (c.ownerDead != -1) m_EventDelegate += EventChara_OwnerDead;					// オーナーが死亡した.
		if (c.attackEnd != -1) m_EventDelegate += EventChara_AttackEnd;					// 攻撃発しているときのステートから移行した.
		if (c.actNutral != -1) m_EventDelegate += EventChara_ActNutral;					// ニュートラルモーションになった.
		if (c.actRun != -1) m_EventDelegate += EventChara_ActRun;						// 走行状態になった.
		if (c.actDash != -1) m_EventDelegate += EventChara_ActDash;						// ダッシュ走行状態になった.
		if (c.actRunReset != -1) m_EventDelegate += EventChara_ActRunReset;				// ダッシュ走行リセットになった.
		if (c.actBackStep != -1) m_EventDelegate += EventChara_ActBackStep;				// バックステップを行った.
		if (c.actAttack != -1) m_EventDelegate += EventChara_ActAttack;					// アタック.
		if (c.actChargeAttack != -1) m_EventDelegate += EventChara_ActChargeAttack;		// チャージアタック.
		if (c.actCritical != -1) m_EventDelegate += EventChara_ActCritical;				// クリティカル.
		if (c.actCounter != -1) m_EventDelegate += EventChara_ActCounter;				// カウンター.
		if (c.actDamage != -1) m_EventDelegate += EventChara_ActDamage;					// ダメージ.
		if (c.actNockBack != -1) m_EventDelegate += EventChara_ActNockBack;				// ノックバック.
		if (c.actBlow != -1) m_EventDelegate += EventChara_ActBlow;						// ブロー.
		if (c.actConditionDamage != -1) m_EventDelegate += EventChara_ActConditionDamage;// 状態異常ダメージ.
		if (c.actDead != -1) m_EventDelegate += EventChara_ActDead;						// 死亡.
		if (c.actAnger != -1) m_EventDelegate += EventChara_ActAnger;					// 怒り.
		if (c.actDramaStart != -1) m_EventDelegate += EventChara_ActDramaStart;			// ドラマスタート.
		if (c.actGuard != -1) m_EventDelegate += EventChara_ActGuard;					// ガード.
		if (c.actJump != -1) m_EventDelegate += EventChara_ActJump;						// ジャンプ.
		if (c.actFall != -1) m_EventDelegate += EventChara_ActFall;						// 落下.
		if (c.actUniqueAttack != -1) m_EventDelegate += EventChara_ActUniqueAttack;		// ユニークアタック.
		if (c.actJumpAttack != -1) m_EventDelegate += EventChara_ActJumpAttack;			// ジャンプアタック.
		if (c.actRevive != -1) m_EventDelegate += EventChara_ActRevive;					// リバイブ.
		if (c.actWin != -1) m_EventDelegate += EventChara_ActWin;						// 勝利.
		if (c.actAirSwap != -1) m_EventDelegate += EventChara_ActAirSwap;				// 空中スワップ.
		if (c.actAirLanding != -1) m_EventDelegate += EventChara_ActAirLanding;			// 着地.
		if (c.actJumpComboAttack != -1) m_EventDelegate += EventChara_ActJumpComboAttack;// ジャンプコンボアタック.
																						
		// ワールドのイベント.
		appProjectileParam.Data.ActionParamData.EventParamWorld w = eventParam.eventWorld;
		if (w.hitWall != -1) m_EventDelegate += EventWorld_HitWall;						// 壁.
		if (w.hitPlayerWall != -1) m_EventDelegate += EventWorld_HitPlayerWall;			// プレイヤー壁.
		if (w.hitFloor != -1) m_EventDelegate += EventWorld_HitFloor;					// 床.
		if (w.hitRoof != -1) m_EventDelegate += EventWorld_HitRoof;						// 天井.
																						
		// タイマー.
		appProjectileParam.Data.ActionParamData.EventParamTimer t = eventParam.eventTimer;
		if (t.timer[0] != -1) m_EventDelegate += EventTimer_00;							// task.
		if (t.timer[1] != -1) m_EventDelegate += EventTimer_01;							// task.
		if (t.timer[2] != -1) m_EventDelegate += EventTimer_02;							// task.
		if (t.timer[3] != -1) m_EventDelegate += EventTimer_03;							// task.
		if (t.timer[4] != -1) m_EventDelegate += EventTimer_04;							// task.
		if (t.timer[5] != -1) m_EventDelegate += EventTimer_05;							// task.
		if (t.timer[6] != -1) m_EventDelegate += EventTimer_06;							// task.
		if (t.timer[7] != -1) m_EventDelegate += EventTimer_07;							// task.
																						
		// その他.
		appProjectileParam.Data.ActionParamData.EventParamOther o = eventParam.eventOther;
		if (o.hp0 != -1) m_EventDelegate += EventOther_HP0;								// 生存ポイントが０.
		if (o.dist3D != -1) m_EventDelegate += EventOther_Dist3D;						// 指定した距離になった.
		if (o.dist2D != -1) m_EventDelegate += EventOther_Dist2D;						// 指定した距離になった.
		if (o.distHorizonal != -1) m_EventDelegate += EventOther_DistHorizonal;			// 指定した距離になった.
		if (o.distVertical != -1) m_EventDelegate += EventOther_DistVertical;			// 指定した距離になった.
		if (o.ownerRangeOut != -1) m_EventDelegate += EventOther_OwnerRangeOut;			// オーナーが画面外に出た.
		if (o.animationEnd != -1) m_EventDelegate += EventOther_AnimationEnd;			// アニメーションが終了した.
		if (o.moveEnd != -1) m_EventDelegate += EventOther_MoveEnd;						// 移動が終了した.
		if (o.requestOuter != -1) m_EventDelegate += EventOther_RequestOuter;			// 外部要求を受け付けた.
		if (o.touch != -1) m_EventDelegate += EventOther_Touch;							// タッチした.

	}
	protected virtual void Events() {
		// 当たり判定.
		UpdateCollision();

		// Collision runs first so that m_IsHitAttack, bounces and floor snaps are current for the
		// handlers; then hit intervals and the event timer advance.
		UpdateHitCountElapse();

		// Event time follows the time scale but not slow motion.
		m_EventElapse += m_DeltaTime * m_FinalTimeScale;

		appProjectileParam.Data.ActionParamData.EventParam eventParam = m_OrgParam.action[m_NowAction].data.eventParam;
		if (m_EventDelegate != null) {
			m_EventDelegate(eventParam);
		}
		// Generator end events are checked after the handlers, using event data read before they
		// ran.
		if (eventParam != null && eventParam.eventGenerator.IsEnable()) {
			EventGenerator(eventParam.eventGenerator);
		}
	}
	
	protected virtual void EventProcess(int process) {
		// Runs process number process: first its type, then the shared follow-up of timer reset,
		// optional effect clearing, extra effects, camera shake and object spawning. A null entry
		// does nothing.
		appProjectileParam.Data.ProcessParam proc = m_OrgParam.process[process] ;
		
		if( proc == null ) {
			return ;
		}

		switch( proc.type ) {
			case appProjectileParam.Data.ProcessParam.ProcessType.Dead:		// 消える.
				// The action end runs first so a looping action sound stops with the projectile.
				OnEndAction();
				ForceDead();
				break ;
				
			case appProjectileParam.Data.ProcessParam.ProcessType.GeneratorAction:		// ジェネレーター開始.
			{
				// 設定値で既存ジェネレータを全て削除する場合.
				bool isDeleteOthers = false ;

				// EraseOther drops every running generator before the new one starts.
				if( proc.genCreateType == appProjectileParam.Data.ProcessParam.GeneretorCreateType.EraseOther ) {
					isDeleteOthers = true;
				}
				StartGenerate( proc.targetGenIdx, isDeleteOthers, true );
				_UpdateHitActivate(proc);

				// ジェネレトーのみ更新ならここで脱出する.
				if(proc.typeParam == -1) {
					// A typeParam of -1 keeps the current action; otherwise the action changes as
					// with ChangeAction.
					return;
				}

				OnEndAction();
				// OnEndAction still sees the old action, and the new index is set before
				// OnStartAction. A false isOverrideStartVel keeps the speed reached so far, and
				// colliders are resized for the new action's hit data.
				m_NowAction = proc.typeParam ;
				OnStartAction( m_OrgParam.action[ m_NowAction ].data.basicParam.isOverrideStartVel ) ;
				UpdateCollisionSize() ;
				break ;
			}
			case appProjectileParam.Data.ProcessParam.ProcessType.ChangeAction:			// アクション変更.
				_UpdateHitActivate(proc);
				OnEndAction();
				m_NowAction = proc.typeParam ;
				OnStartAction( m_OrgParam.action[ m_NowAction ].data.basicParam.isOverrideStartVel ) ;
				UpdateCollisionSize() ;
				break ;
				
				// エンドレス攻撃.
			case appProjectileParam.Data.ProcessParam.ProcessType.AttackLoopDisabled:
				break ;
			
			// 単一イベント.
			case appProjectileParam.Data.ProcessParam.ProcessType.EventOnly:
				break ;
		}
		
		// Every type resets the event timer, so a timer event repeats after its interval while the
		// action stays.
		ResetTimer();
		
		// リソースのエフェクトを全消し.
		if( proc.isClearResourceEffect && m_ResourceEffect != null ) {
			// Stopped effects are nulled, so later SetTransform and activation calls skip them.
			for (int i=0,imax=m_ResourceEffect.Length; i<imax; ++i) {
				if (m_ResourceEffect[i] != null) {
					m_ResourceEffect[i].Stop(true);
					m_ResourceEffect[i] = null;
				}
			}
		}
		
		// エフェクト追加.
		if (proc.effect != null) {
			for (int i=0,imax = proc.effect.Length; i<imax; ++i) {
				if (proc.effect[i] != null && proc.effect[i].IsEnable()) {
					AddEffect(proc.effect[i]);
				}
			}
		}

		// カメラシェイク.
		if (IsDefaultLayer() && proc.shake != null && proc.shake.IsEnable()) {
			proc.shake.CameraShake();
		}

		// 処理解析.
		if( proc.procEvent != null )
		{
			if( proc.procEvent.isValid )
			{
				appProjectileParam.Data.EventParam	procEvent = proc.procEvent ;
				
				if( procEvent.type == appProjectileParam.Data.EventParam.EventType.CreateObject )
				{
					if( procEvent.createObjType != appProjectileParam.Data.EventParam.CreateObjectType.NONE )
					{
						if( procEvent.createObjType == appProjectileParam.Data.EventParam.CreateObjectType.Chara )
						{
							CreateChara( procEvent.createObjId, procEvent.createObjLv ) ;
						}else
						if( procEvent.createObjType == appProjectileParam.Data.EventParam.CreateObjectType.Gimmick )
						{
							CreateGimmick( procEvent.createObjId, procEvent.createObjLv ) ;
						}
					}
				}
			}
		}
	}

	private void _UpdateHitActivate(appProjectileParam.Data.ProcessParam proc)
	{
		// Enable flags are applied before disable flags, so a group marked for both ends up
		// disabled.
		if (m_AttackHit != null) {
			for( int i=0,imax=m_AttackHit.Length; i<imax ; ++i) {
				if (m_AttackHit[i] != null) {
					if (proc.hitActivate.atkEnable[i]) {
						m_AttackHit[i].SetEnable(true);
						m_AttackHit[i].Activate("attack");
					}

					if (proc.hitActivate.atkDisable[i]) {
						m_AttackHit[i].SetEnable(false);
						m_AttackHit[i].Disactivate();
					}

				}
			}
		}
	}

	protected virtual bool IsTouch(float distance) {
		// Compares the screen-space distance from the projectile to each touch; only touches
		// younger than 2.0 in the input manager's time count.
		Vector3 pos = GetPos();
		sysCameraBase camera = appCameraOperator.instance.GetCamera();
		if (camera == null) return false;
		Vector3 assetPos = camera.WorldPointToScreenPoint(pos);
		var touches = sysInputManager.touchInfo;
		for (int i = 0, imax=sysInputManager.touchCount; i < imax; ++i) {
			if (Vector2.Distance(touches[i].pos, assetPos) < distance && touches[i].time < 2.0f) {
				return true;
			}
		}
		return false;
	}

	protected virtual void EventGenerator(appProjectileParam.Data.ActionParamData.EventParamGenerator eventGenerator) {
		//全機雷が消えたなら.
		if (eventGenerator.generate00End != -1) {
			// Each of the five generator slots fires its process when the controller created from
			// that slot reports it has ended; Find returns the first controller with that slot.
			// The check repeats every frame while the condition holds.
			if (m_GeneCtrls.Count > 0) {
				var gene = m_GeneCtrls.Find(o=>o.dataIdx == 0);
				if (gene != null && gene.isEnd) {
					EventProcess(eventGenerator.generate00End);
				}
			}
		}

		if (eventGenerator.generate01End != -1) {
			if (m_GeneCtrls.Count > 0) {
				var gene = m_GeneCtrls.Find(o=>o.dataIdx == 1);
				if (gene != null && gene.isEnd) {
					EventProcess(eventGenerator.generate01End);
				}
			}
		}

		if (eventGenerator.generate02End != -1) {
			if (m_GeneCtrls.Count > 0) {
				var gene = m_GeneCtrls.Find(o=>o.dataIdx == 2);
				if (gene != null && gene.isEnd) {
					EventProcess(eventGenerator.generate02End);
				}
			}
		}

		if (eventGenerator.generate03End != -1) {
			if (m_GeneCtrls.Count > 0) {
				var gene = m_GeneCtrls.Find(o=>o.dataIdx == 3);
				if (gene != null && gene.isEnd) {
					EventProcess(eventGenerator.generate03End);
				}
			}
		}

		if (eventGenerator.generate04End != -1) {
			if (m_GeneCtrls.Count > 0) {
				var gene = m_GeneCtrls.Find(o=>o.dataIdx == 4);
				if (gene != null && gene.isEnd) {
					EventProcess(eventGenerator.generate04End);
				}
			}
		}

		//全部消えた.
		if (eventGenerator.generateAllEnd != -1) {
			// Also true before any generator has started, since the list starts empty.
			if (m_GeneCtrls.Count == 0) {
				EventProcess(eventGenerator.generateAllEnd);
			}
		}
	}

	protected bool IsRangeOut() {
		// Viewport test of the projectile's own position against the main camera; anything outside
		// [0, 1] on x or y counts as out.
		Vector3 viewingPos = Camera.main.WorldToViewportPoint (GetPos());
		if (viewingPos.x < 0.0f || 1.0f < viewingPos.x) {
			return true;
		}
		if (viewingPos.y < 0.0f || 1.0f < viewingPos.y) {
			return true;
		}
		return false;
	}

	protected virtual bool IsOwnerAction(appCharaAction.Type action) {
		// Reads the owner element without a null check, so owner-action events need one.
		var own = m_OwnerElem.GetOwner();
		if (own && own.GetActionType() == (int)action) return true;
		return false;
	}

	protected void ResetTimer() { m_EventElapse = 0.0f; }

	protected virtual void EventChara_Hit(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		// Fires on every frame with a landed attack test, not only the first.
		if (m_IsHitAttack) {
			EventProcess(eventParam.eventChara.onHit); 
		}
	}
	protected virtual void EventChara_Success(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		// One-shot: the flag set by AddHitCount is consumed here.
		if (m_IsHitSuccess) {
			m_IsHitSuccess = false;
			EventProcess(eventParam.eventChara.success);
		}
	}
	protected virtual void EventChara_OwnerDamage(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		var o = m_OwnerElem.GetOwner();
		// Uses the owner element unchecked, like IsOwnerAction.
		if (o != null && o.GetActionType() == (int)appCharaAction.Type.DAMAGE) {
			EventProcess(eventParam.eventChara.ownerDamage);
		}
	}
	protected virtual void EventChara_Failure(appProjectileParam.Data.ActionParamData.EventParam eventParam) { }
	protected virtual void EventChara_JustGuard(appProjectileParam.Data.ActionParamData.EventParam eventParam) { }
	protected virtual void EventChara_Attacked(appProjectileParam.Data.ActionParamData.EventParam eventParam) { }
	protected virtual void EventChara_OwnerDead(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		// Fires when the owner is missing or dead, on every frame that holds, unless
		// ThroughOwnerCheck is set.
		if (ThroughOwnerCheck) return;
		if (m_OwnerElem != null && !m_OwnerElem.isDead) return;
		EventProcess(eventParam.eventChara.ownerDead);
	}
	protected virtual void EventChara_AttackEnd(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		// Fires on every frame the owner is not attacking, the inverse of EventChara_ActAttack.
		if (!IsOwnerAction(appCharaAction.Type.ATTACK)) {
			EventProcess(eventParam.eventChara.attackEnd); 
		}
	}
	protected virtual void EventChara_ActNutral(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		// Each owner-action event from here on fires on every frame the owner's current action
		// type matches.
		if (IsOwnerAction(appCharaAction.Type.NUT)) {
			EventProcess(eventParam.eventChara.actNutral);
		}
	}
	protected virtual void EventChara_ActRun(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		if (IsOwnerAction(appCharaAction.Type.RUN)) {
			EventProcess(eventParam.eventChara.actRun);
		}
	}
	protected virtual void EventChara_ActDash(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		if (IsOwnerAction(appCharaAction.Type.DASH)) {
			EventProcess(eventParam.eventChara.actDash);
		}
	}
	protected virtual void EventChara_ActRunReset(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		if (IsOwnerAction(appCharaAction.Type.RUNRESET)) {
			EventProcess(eventParam.eventChara.actRunReset);
		}
	}
	protected virtual void EventChara_ActBackStep(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.BACKSTEP)) {
			EventProcess(eventParam.eventChara.actBackStep); 
		}
	}
	protected virtual void EventChara_ActAttack(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.ATTACK)) {
			EventProcess(eventParam.eventChara.actAttack); 
		}
	}
	protected virtual void EventChara_ActChargeAttack(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.CHARGEATTACK)) {
			EventProcess(eventParam.eventChara.actChargeAttack); 
		}
	}
	protected virtual void EventChara_ActCritical(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.CRITICAL)) {
			EventProcess(eventParam.eventChara.actCritical); 
		}
	}
	protected virtual void EventChara_ActCounter(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.COUNTER)) {
			EventProcess(eventParam.eventChara.actCounter); 
		}
	}
	protected virtual void EventChara_ActDamage(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.DAMAGE)) {
			EventProcess(eventParam.eventChara.actDamage); 
		}
	}
	protected virtual void EventChara_ActNockBack(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.NOCKBACK)) {
			EventProcess(eventParam.eventChara.actNockBack); 
		}
	}
	protected virtual void EventChara_ActBlow(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.BLOW)) {
			EventProcess(eventParam.eventChara.actBlow); 
		}
	}
	protected virtual void EventChara_ActConditionDamage(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.CONDITION_DAMAGE)) {
			EventProcess(eventParam.eventChara.actConditionDamage); 
		}
	}
	protected virtual void EventChara_ActDead(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.DEAD)) {
			EventProcess(eventParam.eventChara.actDead); 
		}
	}
	protected virtual void EventChara_ActAnger(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		if (IsOwnerAction(appCharaAction.Type.ANGER)) {
			EventProcess(eventParam.eventChara.actAnger);
		}
	}
	protected virtual void EventChara_ActDramaStart(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.START)) {
			EventProcess(eventParam.eventChara.actDramaStart); 
		}
	}
	protected virtual void EventChara_ActGuard(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.GUARD)) {
			EventProcess(eventParam.eventChara.actGuard); 
		}
	}
	protected virtual void EventChara_ActJump(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.JUMP)) {
			EventProcess(eventParam.eventChara.actJump); 
		}
	}
	protected virtual void EventChara_ActFall(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.FALL)) {
			EventProcess(eventParam.eventChara.actFall); 
		}
	}
	protected virtual void EventChara_ActUniqueAttack(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.UNIQUE_ATTACK)) {
			EventProcess(eventParam.eventChara.actUniqueAttack); 
		}
	}
	protected virtual void EventChara_ActJumpAttack(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.JUMP_ATTACK)) {
			EventProcess(eventParam.eventChara.actJumpAttack); 
		}
	}
	protected virtual void EventChara_ActRevive(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.REVIVE)) {
			EventProcess(eventParam.eventChara.actRevive); 
		}
	}
	protected virtual void EventChara_ActWin(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.WIN)) {
			EventProcess(eventParam.eventChara.actWin); 
		}
	}
	protected virtual void EventChara_ActAirSwap(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.AIR_SWAP)) {
			EventProcess(eventParam.eventChara.actAirSwap); 
		}
	}
	protected virtual void EventChara_ActAirLanding(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.AIR_LANDING)) {
			EventProcess(eventParam.eventChara.actAirLanding); 
		}
	}
	protected virtual void EventChara_ActJumpComboAttack(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsOwnerAction(appCharaAction.Type.JUMP_COMBO_ATTACK)) {
			EventProcess(eventParam.eventChara.actJumpComboAttack); 
		}
	}
	protected virtual void EventWorld_HitWall(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		// Point wall test at the current position.
		if (IsHitWall()) {
			EventProcess(eventParam.eventWorld.hitWall); 
		}
	}
	protected virtual void EventWorld_HitPlayerWall(appProjectileParam.Data.ActionParamData.EventParam eventParam) { }
	protected virtual void EventWorld_HitFloor(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		// Calls IsHitFloor again, which can snap the position onto the floor a second time this
		// frame.
		if (IsHitFloor()) {
			EventProcess(eventParam.eventWorld.hitFloor); 
		}
	}
	protected virtual void EventWorld_HitRoof(appProjectileParam.Data.ActionParamData.EventParam eventParam) { }

	protected void EventTimer_00(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		int idx = eventParam.eventTimer.timer[0];
		// Fires the referenced process once event time reaches that process's timer. EventProcess
		// resets the timer, so a timer of 1.5 repeats every 1.5 s of event time while the action
		// stays.
		if (m_EventElapse >= m_OrgParam.process[idx].timer) {
			EventProcess(idx);
		}
	}
	protected void EventTimer_01(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		int idx = eventParam.eventTimer.timer[1];
		if (m_EventElapse >= m_OrgParam.process[idx].timer) {
			EventProcess(idx);
		}
	}
	protected void EventTimer_02(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		int idx = eventParam.eventTimer.timer[2];
		if (m_EventElapse >= m_OrgParam.process[idx].timer) {
			EventProcess(idx);
		}
	}
	protected void EventTimer_03(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		int idx = eventParam.eventTimer.timer[3];
		if (m_EventElapse >= m_OrgParam.process[idx].timer) {
			EventProcess(idx);
		}
	}
	protected void EventTimer_04(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		int idx = eventParam.eventTimer.timer[4];
		if (m_EventElapse >= m_OrgParam.process[idx].timer) {
			EventProcess(idx);
		}
	}
	protected void EventTimer_05(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		int idx = eventParam.eventTimer.timer[5];
		if (m_EventElapse >= m_OrgParam.process[idx].timer) {
			EventProcess(idx);
		}
	}
	protected void EventTimer_06(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		int idx = eventParam.eventTimer.timer[6];
		if (m_EventElapse >= m_OrgParam.process[idx].timer) {
			EventProcess(idx);
		}
	}
	protected void EventTimer_07(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		int idx = eventParam.eventTimer.timer[7];
		if (m_EventElapse >= m_OrgParam.process[idx].timer) {
			EventProcess(idx);
		}
	}
	protected void EventOther_HP0(appProjectileParam.Data.ActionParamData.EventParam eventParam) { }
	protected void EventOther_Dist3D(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		// Distance from the spawn-time point, compared with the process's dist.
		if (Vector3.Distance(m_StartPosOnAction, GetPos()) >= m_OrgParam.process[eventParam.eventOther.dist3D].dist) {
			EventProcess(eventParam.eventOther.dist3D);
		}
	}
	protected void EventOther_Dist2D(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		// The Vector2 conversion drops z, so only XY distance counts.
		if (Vector2.Distance(m_StartPosOnAction, GetPos()) >= m_OrgParam.process[eventParam.eventOther.dist2D].dist) {
			EventProcess(eventParam.eventOther.dist2D);
		}
	}
	protected void EventOther_DistHorizonal(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		// Only the x distance counts.
		if (Mathf.Abs(m_StartPosOnAction.x - GetPos().x) >= m_OrgParam.process[eventParam.eventOther.distHorizonal].dist) {
			EventProcess(eventParam.eventOther.distHorizonal);
		}
	}
	protected void EventOther_DistVertical(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		// Only the y distance counts.
		if (Mathf.Abs(m_StartPosOnAction.y - GetPos().y) >= m_OrgParam.process[eventParam.eventOther.distVertical].dist) {
			EventProcess(eventParam.eventOther.distVertical);
		}
	}
	protected void EventOther_OwnerRangeOut(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		if (IsRangeOut()) {
			EventProcess(eventParam.eventOther.ownerRangeOut);
		}
	}
	protected void EventOther_AnimationEnd(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		// Fires once per enabled animation slot whose clip has ended, so two ended models fire the
		// process twice in one frame.
		for( int i = 0, max = m_OrgParam.action[ m_NowAction ].data.animation.Length ; i < max ; i++ )
		{
			if( m_OrgParam.action[ m_NowAction ].data.animation[ i ].IsEnable() == true )
			{
				ModelInfo modelInfo = m_ResourceModel[ i ] ;
				
				if( modelInfo != null && modelInfo.m_Anm != null )
				{
					if (modelInfo.m_Anm.IsEnd()) {
						EventProcess(eventParam.eventOther.animationEnd);
					}
				}
			}
		}
	}

	/// <summary>
	/// All thresholds are squared. The projectile must be more than 0.1 from the reference, must
	/// have moved less than sqrt(0.01·dt) this frame (about 0.0126 at 0.016 s), and must be at
	/// least that far from the last stop.
	/// </summary>
	protected void EventOther_MoveEnd(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		// フレーム当たり0.1ぐらい剥離してたら動いている.
		if (PosOffset.sqrMagnitude > 0.01f) {
			// 移動でなくなったら移動終了.
			if( (PosOffset-m_PosOffsetPrev).sqrMagnitude <= 0.1f*0.1f*m_DeltaTime) {
				// たまに処理に失敗するので移動差分も確認する
				if( (PosOffset-m_MoveStopPosOffset).sqrMagnitude >= 0.1f*0.1f*m_DeltaTime) {
					// Remembering the stop offset keeps a resting projectile from firing again.
					m_MoveStopPosOffset = PosOffset;
					EventProcess(eventParam.eventOther.moveEnd);
				}
			}
		}
	}

	protected void EventOther_RequestOuter(appProjectileParam.Data.ActionParamData.EventParam eventParam) { 
		// One-shot per RequestOuter call; the flag is cleared after the process ran.
		if (m_RequestOuter) {
			EventProcess(eventParam.eventOther.requestOuter);
			m_RequestOuter = false;
		}
	}
	protected void EventOther_Touch(appProjectileParam.Data.ActionParamData.EventParam eventParam) {
		// The touch radius comes from the process's dist.
		if (IsTouch(m_OrgParam.process[eventParam.eventOther.touch].dist)) {
			EventProcess(eventParam.eventOther.touch);
		}
	}

	//==================================================================================
	// ジェネレータ.
	//==================================================================================
	private List<GeneratorController> m_GeneCtrls = new List<GeneratorController>();

	/// <summary>
	/// Raised by the first StartGenerate and never lowered, so generators keep updating after all
	/// have finished.
	/// </summary>
	public bool IsGeneratorUpdate { get { return m_GeneratorUpdate; } }
	private bool m_GeneratorUpdate = false;
	
	public void SetupGenerator(appProjectileParam.Data.GeneratorParam[] geneParams)
	{
		// Copies each enabled generator so per-instance edits leave the shared data alone;
		// disabled slots stay null at the same index. Null or empty input keeps the current
		// copies.
		if (geneParams == null ||geneParams.Length == 0) return;
		// パラメータコピー.
		m_TempGeneratorParams = new appProjectileParam.Data.GeneratorParam[ geneParams.Length ];
		for( int i=0, imax=geneParams.Length; i<imax; i++ ) {
			
			appProjectileParam.Data.GeneratorParam param = geneParams[i];
			if( param != null && param.IsEnable() ) {
				m_TempGeneratorParams[ i ] = new appProjectileParam.Data.GeneratorParam( param ) ;
			}
		}
	}
	public void SetGeneratorParam( long projId, int num, appProjectileParam.Data.GeneratorParam.FireType fireType, float delay, float range, appObject.Type objType)
	{
		// Turns one range into a spread. Aimed at enemies, gimmicks get [-range/2, range/2] and
		// charas [-range, 0], while other fire types use [0, range]. Range 4 gives -2..2 for a
		// gimmick and -4..0 for a chara.
		float rangeMin = 0.0f;
		float rangeMax = range;

		if (fireType == appProjectileParam.Data.GeneratorParam.FireType.TARGET_ENEMY) {
			if (objType == appObject.Type.GIMMICK) {
				rangeMin = range * -0.5f;
				rangeMax = range * 0.5f;
			}
			else if (objType == appObject.Type.CHARA) {
				rangeMin = range * -1.0f;
				rangeMax = range * 0.0f;
			}
		}
		SetGeneratorParam(projId, num, fireType, delay, rangeMin, rangeMax);
	}
	public void SetGeneratorParam( long projId, int num, appProjectileParam.Data.GeneratorParam.FireType fireType, float delay, float range )
	{
		// Aimed at enemies, the spread is centred: range 4 gives -2..2. Other types use 0..range.
		float rangeMin = 0.0f;
		float rangeMax = range;
		
		if (fireType == appProjectileParam.Data.GeneratorParam.FireType.TARGET_ENEMY) {
			rangeMin = range * -0.5f;
			rangeMax = range * 0.5f;
		}
		SetGeneratorParam(projId, num, fireType, delay, rangeMin, rangeMax);
	}
	public void SetGeneratorParam( long projId, int num, appProjectileParam.Data.GeneratorParam.FireType fireType, float delay, float rangeMin, float rangeMax )
	{
		// Invalid ids and non-positive counts are ignored. The result is written to slot 0 only,
		// replacing whatever SetupGenerator put there, and a one-slot array is made when none
		// exists.
		if (!appProjectileParam.CheckValidId(projId)) {
			return ;
		}
		if (num <= 0) {
			return ;
		}
		
		if (m_TempGeneratorParams == null) {
			m_TempGeneratorParams = new appProjectileParam.Data.GeneratorParam[1];
		}

		var param = new appProjectileParam.Data.GeneratorParam();
		param.projectileId = projId;
		param.fireNum = num;
		param.fireDelay = delay;
		param.fireType = fireType;
		param.var1 = rangeMin;
		param.var2 = rangeMax;

		m_TempGeneratorParams [0] = param;
	}

	protected virtual void StartGenerate( int generateIdx, bool isDeleteOthers, bool isImmediate )
	{
		// isDeleteOthers clears all running controllers before the new one is added.
		if( isDeleteOthers && m_GeneCtrls.Count > 0 ) {
			m_GeneCtrls.Clear() ;
		}
		
		// Out-of-range indexes and disabled or missing slots start nothing.
		if( m_TempGeneratorParams != null && 0 <= generateIdx && generateIdx < m_TempGeneratorParams.Length ) {
			appProjectileParam.Data.GeneratorParam param = m_TempGeneratorParams[generateIdx];
			if( param != null && param.IsEnable() ) {
				GeneratorController ctrl = new GeneratorController( generateIdx, m_TempGeneratorParams[ generateIdx ], this ) ;
				
				if( ctrl != null ) {
					ctrl.Start( isImmediate ) ;

                    // With the weapon-level flag, the controller's projectile id shifts by level
                    // minus one, so level 3 gives offset 2. This reads the owner element and its
                    // object without null checks. Level 1 is used when there is no player
                    // operation.
                    if (IsGenerateIdFromWeaponLevel)
                    {
                        int weaponLv = 1;

                        appObject owner = m_OwnerElem.GetOwner();

                        appTeamPlayer.Operation operation = owner.GetPlayerOperation();

                        if (operation != null)
                        {
                            weaponLv = operation.GetWeaponLv(owner.GetWeaponType());
                        }

                        ctrl.ProjectileIDOffset = weaponLv - 1;
                    }

					m_GeneCtrls.Add( ctrl ) ;
					m_GeneratorUpdate = true;
				}
			}
		}
	}
	
	protected virtual void UpdateGenerate()
	{
		// Controllers advance on unscaled time. A finished controller is removed and the index
		// stepped back so the next controller is not skipped.
		int			count = m_GeneCtrls.Count ;
		
		if( count <= 0 ) {
			return ;
		}
		
		for( int i = 0 ; i < count ; i++ ) {
			m_GeneCtrls[ i ].Update( m_DeltaTime ) ;
			
			if( m_GeneCtrls[ i ].isDelete ) {
				m_GeneCtrls.Remove( m_GeneCtrls[ i ] ) ;
				i-- ;
				count-- ;
			}
		}
	}

	public void CopyForGenerate(appProjectile src, float damageRate) {
		// Copies launch settings from the parent onto this child, multiplying in the damage rate:
		// parent 1.2 and damageRate 0.5 give 0.6. SetAttackAttribute may rebuild this child's
		// resources, so the child has to be initialised already.
		if (src == null) return;
		SetDamageType( src.m_DamageType );
		SetAttackAttribute( src.m_MainAttrType );
		SetDamageMarginRate( src.m_DamageMarginRate * damageRate );
		SetDamageMarginPow( src.m_DamageMarginPowUnit , src.m_DamageMarginPowGmk );
		SetCondition( src.m_ConditionProcessor );
		ThroughOwnerCheck = src.ThroughOwnerCheck;
		
		// Children join the parent's damage record so the damage they deal is tallied with it.
		if( src.m_CacheDamageRecord != null ) {
			src.m_CacheDamageRecord.projectiles.Add( this ) ;
			SetDamageRecord( src.m_CacheDamageRecord ) ;
		}
		
		// haveHorming is evaluated on this child, so the parent's homing target is copied only
		// when the child itself homes.
		if (haveHorming) {
            SetHomingTarget(src.m_HomingTarget);
		}

		// Floor masks pass on only when they were explicitly set on the parent; the list object is
		// shared, not copied.
		if (src.m_IsChangedFloorMask) {
			SetFloorCheckMask(src.m_FloorCheckMasks);
		}
	}

	//==================================================================================
	// 登場リソース.
	//==================================================================================
	protected void SetupResource()
	{
		// Creates models for enabled Model entries (Texture entries make nothing) and effects that
		// stay hidden until ActivateResourceEffect. When any model animates, rotates or scales,
		// UpdateTransform hands its work to UpdateResourceTransform if some model scales in,
		// otherwise to UpdateResourceTransformRotation.
		int		num = m_OrgParam.resourceParam.Length ;
		
		m_ResourceModel = new ModelInfo[ num ] ;
		m_ResourceEffect = new sysEffect[ m_OrgParam.effectParam.Length ] ;
		
		//----------
		// モデルを生成してからアニメーション付加.
		//----------
		for( int i = 0 ; i < m_OrgParam.resourceParam.Length ; i++ )
		{
			appProjectileParam.Data.ResourceParam param = m_OrgParam.resourceParam[ i ] ;
			
			// 無効なリソースなら飛ばす.
			if( param.IsEnable() == false )
			{
				continue ;
			}
			
			switch( param.resType )
			{
				case appProjectileParam.Data.ResourceType.Model:
					m_ResourceModel[ i ] = new ModelInfo( i, param, ownTrans, m_MainAttrType ) ;
					break ;
					
				case appProjectileParam.Data.ResourceType.Texture:
					break ;
					
				default:
					break ;
			}
		}

		// ロード完了.
		if( IsContainResourceAct() )
		{
			if( IsScale() )
			{
				m_UpdateResourceTransform = UpdateResourceTransform;
			}
			else
			{
				m_UpdateResourceTransform = UpdateResourceTransformRotation;
			}
		}
		
		//----------
		// エフェクト.
		//----------
		for( int i = 0 ; i < m_OrgParam.effectParam.Length ; i++ )
		{
			appProjectileParam.Data.Effect			param = m_OrgParam.effectParam[ i ] ;
			
			if( param.IsEnable() == false )
			{
				continue ;
			}
			
			m_ResourceEffect[i] = CreateEffect( param ) ;
			
			if( m_ResourceEffect[i] != null )
			{
				// Hidden until the projectile has been positioned.
				m_ResourceEffect[i].gameObject.SetActive(false) ;
			}
		}
	}

	public ModelInfo AddModel( GameObject obj, bool isSetupAnm )
	{
		// External models join the per-frame updates, so the transform delegate is chosen again.
		ModelInfo modelInfo = new ModelInfo( obj, ownTrans, isSetupAnm ) ;
		m_AddModels.Add( modelInfo ) ;
		
		// 追加なら即時実行.
		if( IsContainResourceAct() )
		{
			if(this.IsScale())
			{
				m_UpdateResourceTransform = UpdateResourceTransform;
			}
			else
			{
				m_UpdateResourceTransform = UpdateResourceTransformRotation;
			}
		}
		
		return modelInfo ;
	}

	private void ActivateResourceEffect()
	{
		if( m_ResourceEffect != null	&& m_ResourceEffect.Length > 0 )
		{
			// One update and one draw before activation, so the first visible frame already has
			// the right pose.
			for (int i=0,imax=m_ResourceEffect.Length; i<imax; ++i) {
				if (m_ResourceEffect[i] != null) {
					m_ResourceEffect[i].UpdateImpl();
					m_ResourceEffect[i].UpdateDraw(); // 表示検知ができたら更新必要ないかも.
					m_ResourceEffect[i].gameObject.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// エフェクト作成
	/// </summary>
	/// <param name="effect"></param>
	/// <returns></returns>
	private sysEffect CreateEffect(appProjectileParam.Data.Effect effect) {
		// Picks attrEffect[attr-1] for an attribute from 1 to MAX-1 when that entry is not empty,
		// otherwise the base effect name.
		if (effect != null) {
			string effName = effect.effect;
			if (effect.attrEffect != null 
				&& effect.attrEffect.Length > 0 
				&& 0 < (int)m_MainAttrType 
				&& (int)m_MainAttrType < (int)appCommonParam.AttrType.MAX) {
				string attrEffName = effect.attrEffect[(int)m_MainAttrType-1];
				if (!string.IsNullOrEmpty(attrEffName)) {
					effName = attrEffName;
				}
			}
			return CreateEffect(effName, 0, effect.attachType, effect.offset, effect.scale);
		}
		return null;
	}

	private sysEffect CreateEffect(string effName, float renderDepth, appProjectileParam.Data.EffectAttachType attachType, Vector3 offset, Vector3 scale )
	{
		// Attach types set the follow-position and follow-rotation flags. REVERSEDIR parents the
		// effect to the projectile and mirrors it on x when facing left. ATTACH_POS_REVERSEDIR
		// creates it in place, attaches it to the synced source or the projectile and mirrors it
		// the same way. ATTACH_POS_DIR creates it facing the heading, and any other type is
		// parented with the flags.
		if (string.IsNullOrEmpty(effName)) return null;
		
		bool		isToPos = false ;
		bool		isToRot = false ;
		sysEffect	tmpEff = null;
		
		switch( attachType )
		{
			case appProjectileParam.Data.EffectAttachType.ATTACH_POS:		isToPos = true ;					break ;
			case appProjectileParam.Data.EffectAttachType.ATTACH_ROT:		isToRot = true ;					break ;
			case appProjectileParam.Data.EffectAttachType.ATTACH_POS_ROT:	isToPos = true ; isToRot = true ;	break ;
			case appProjectileParam.Data.EffectAttachType.ATTACH_POS_DIR:	isToPos = true ;					break ;
			case appProjectileParam.Data.EffectAttachType.ATTACH_POS_REVERSEDIR: isToPos = true ;					break ;
		}
		
		if( attachType == appProjectileParam.Data.EffectAttachType.REVERSEDIR ) {
			tmpEff = appEffectFactory.Create( effName, ownTrans, isToPos, isToRot ) ;
			
			if( tmpEff != null && m_Direction.x < 0.0f ) {
				tmpEff.MulSclX( -1.0f ) ;
				
				// スケールの変化で見た目が変わるのを調整(キャラは自前でやってるので要らない処理は外す).
				tmpEff.SetShaderScl( true ) ;
			}
		}else
		if( attachType == appProjectileParam.Data.EffectAttachType.ATTACH_POS_REVERSEDIR ) {
			Vector3		dir = m_Direction;

			// 向いている方向の向きにするので、左右が反転するのを避ける.
			dir.x = m_Direction.x < 0 ? -1.0f : 1.0f ;
			
			tmpEff = appEffectFactory.Create( effName, GetPos() ) ;

			if( tmpEff != null ) {
				Transform trans = (m_SrcTrans != null)?(m_SrcTrans):(ownTrans);
				tmpEff.Attach( trans, isToPos, isToRot );

				if( dir.x < 0.0f ) {
					tmpEff.MulSclX( -1.0f ) ;
					// スケールの変化で見た目が変わるのを調整(キャラは自前でやってるので要らない処理は外す).
					tmpEff.SetShaderScl( true ) ;
				}
			}
		}else
		if( attachType == appProjectileParam.Data.EffectAttachType.ATTACH_POS_DIR ) {
			tmpEff = appEffectFactory.Create( effName, GetPos(), m_Direction ) ;
			
			if( tmpEff != null ) {
				Transform trans = (m_SrcTrans != null)?(m_SrcTrans):(ownTrans);
				tmpEff.Attach(trans, isToPos, isToRot);
			}
		}else{
			tmpEff = appEffectFactory.Create( effName, ownTrans, isToPos, isToRot ) ;
		}

		// Every new effect is placed at the current position, gets the offset mirrored for left
		// facing and the requested scale, and drops to the local layer when the owner is not on
		// the default layer.
		if( tmpEff != null ) {
			// 作成しただけでは座標が反映されないので、座標を反映させる.
			tmpEff.SetPos( GetPos() ) ;
			// 左向きの場合、オフセットを逆転する.
			if( isLeftDirc ) {
				offset.x = -offset.x;
			}
			
			tmpEff.SetScl( scale ) ;
			
			// スケールの変化で見た目が変わるのを調整(キャラは自前でやってるので要らない処理は外す).
			tmpEff.SetShaderScl( true ) ;
			
			tmpEff.SetOffset(offset);
			
			if( m_OwnerElem != null ) {
				// 自分自身がレイヤーに属しているか.
				if( m_OwnerElem.IsDefaultLayer() == false ) {
					tmpEff.SetLocalLayer( false ) ;
				}
			}
		}
		
		return tmpEff;
	}
	public void AddEffect( string effName, float renderDepth, appProjectileParam.Data.EffectAttachType attachType, Vector3 offset )
	{
		if( !string.IsNullOrEmpty( effName ) ) {
			// Extra effects always use scale 1 and are collected in m_AddEffects for release.
			sysEffect			tmpEff = CreateEffect(effName, renderDepth, attachType, offset, new Vector3( 1.0f, 1.0f, 1.0f )) ;
			m_AddEffects.Add( tmpEff ) ;
		}
	}
	private void AddEffect( appProjectileParam.Data.Effect effect ) {
		if (effect != null) {
			// Same attribute-variant choice as the effect overload of CreateEffect.
			string effName = effect.effect;
			if (effect.attrEffect != null 
				&& effect.attrEffect.Length > 0 
				&& 0 < (int)m_MainAttrType 
				&& (int)m_MainAttrType < (int)appCommonParam.AttrType.MAX) {
				string attrEffName = effect.attrEffect[(int)m_MainAttrType-1];
				if (!string.IsNullOrEmpty(attrEffName)) {
					effName = attrEffName;
				}
			}
			AddEffect(effName, 0, effect.attachType, effect.offset);
		}
	}


	protected void	ReleaseResource()
	{
		// ##### ↓ ##### 破棄 ##### ↓ #####
		if( m_ResourceEffect != null && m_ResourceEffect.Length > 0 )
		{
			// Stops and drops all resource effects. Added effects are stopped only when they loop,
			// so one-shots play out. Models return to the cache or are destroyed.
			for (int i=0,imax=m_ResourceEffect.Length; i<imax; ++i) {
				if (m_ResourceEffect[i] != null) {
					m_ResourceEffect[i].Stop();
					m_ResourceEffect[i] = null;
				}
			}
			m_ResourceEffect = null ;
		}
		
		if( m_AddEffects != null && m_AddEffects.Count > 0 )
		{
			for( int i = 0 ; i < m_AddEffects.Count; i++ )
			{
				if( m_AddEffects[i] != null && m_AddEffects[i].IsLoop() )
				{
					m_AddEffects[i].Stop() ;
				}
			}
			m_AddEffects.Clear() ;
		}
		
		if( m_ResourceModel != null	&& m_ResourceModel.Length > 0 )
		{
			for( int i = 0 ; i < m_ResourceModel.Length ; i++ )
			{
				if( m_ResourceModel[i] != null )
				{
					m_ResourceModel[i].Release();
					m_ResourceModel[i] = null;
				}
			}
			
			m_ResourceModel = null;
		}
		
		if( m_AddModels != null && m_AddModels.Count > 0 )
		{
			for( int i = 0 ; i < m_AddModels.Count; i++ )
			{
				if( m_AddModels[ i ] != null )
				{
					m_AddModels[ i ].Release() ;
				}
			}
			m_AddModels.Clear() ;
		}
		
		// ##### ↑ ##### 破棄 ##### ↑ #####
	}
	
	protected void	ReleaseResourceDrawDisable()
	{
		// ##### ↓ ##### 破棄 ##### ↓ #####
		if( m_ResourceEffect != null && m_ResourceEffect.Length > 0 )
		{
			// Same teardown as ReleaseResource, but drawing is switched off first, so effects
			// disappear at once.
			for (int i=0,imax=m_ResourceEffect.Length; i<imax; ++i) {
				if (m_ResourceEffect[i] != null) {
					m_ResourceEffect[i].DrawDisable();
					m_ResourceEffect[i].Stop();
					m_ResourceEffect[i] = null;
				}
			}
			m_ResourceEffect = null ;
		}
		
		if( m_AddEffects != null && m_AddEffects.Count > 0 )
		{
			for( int i = 0 ; i < m_AddEffects.Count; i++ )
			{
				if( m_AddEffects[i] != null && m_AddEffects[i].IsLoop() )
				{
					m_AddEffects[i].DrawDisable() ;
					m_AddEffects[i].Stop() ;
				}
			}
			m_AddEffects.Clear() ;
		}
		
		if( m_ResourceModel != null	&& m_ResourceModel.Length > 0 )
		{
			for( int i = 0 ; i < m_ResourceModel.Length ; i++ )
			{
				if( m_ResourceModel[i] != null )
				{
					m_ResourceModel[i].Release();
					m_ResourceModel[i] = null;
				}
			}
			
			m_ResourceModel = null;
		}
		
		if( m_AddModels != null && m_AddModels.Count > 0 )
		{
			for( int i = 0 ; i < m_AddModels.Count; i++ )
			{
				if( m_AddModels[ i ] != null )
				{
					m_AddModels[ i ].Release() ;
				}
			}
			m_AddModels.Clear() ;
		}
		
		// ##### ↑ ##### 破棄 ##### ↑ #####
	}

	protected void UpdateModel()
	{
		// Drives every model with the facing, speed, combined time and slow scale, and unscaled
		// delta.
		bool isLeft = isLeftDirc;
		
		if( m_ResourceModel != null	&& m_ResourceModel.Length > 0 )
		{
			for( int i = 0 ; i < m_ResourceModel.Length ; i++ )
			{
				if( m_ResourceModel[i] != null )
				{
					m_ResourceModel[i].Update( isLeft, m_Velocity, m_FinalScale, m_DeltaTime ) ;
				}
			}
		}
		
		for( int i = 0, len = m_AddModels.Count ; i < len ; i++ )
		{
			m_AddModels[ i ].Update( isLeft, m_Velocity, m_FinalScale, m_DeltaTime ) ;
		}
	}

	private bool IsContainResourceAct()
	{
		// True when any model, built from data or added, needs per-frame updates.
		if( m_ResourceModel != null	&& m_ResourceModel.Length > 0 )
		{
			for( int i = 0 ; i < m_ResourceModel.Length ; i++ )
			{
				if( m_ResourceModel[i] != null )
				{
					if( m_ResourceModel[i].IsContainAct() )
					{
						return true ;
					}
				}
			}
		}
		
		for( int i = 0, len = m_AddModels.Count ; i < len ; i++ )
		{
			if( m_AddModels[ i ].IsContainAct() )
			{
				return true ;
			}
		}
		
		return false ;
	}

	private bool IsScale()
	{
		// True when any model is still scaling in.
		if( m_ResourceModel != null	&& m_ResourceModel.Length > 0 )
		{
			for( int i = 0 ; i < m_ResourceModel.Length ; i++ )
			{
				if( m_ResourceModel[i] != null )
				{
					if( m_ResourceModel[i].IsScale() )
					{
						return true ;
					}
				}
			}
		}
		
		for( int i = 0, len = m_AddModels.Count ; i < len ; i++ )
		{
			if( m_AddModels[ i ].IsScale() )
			{
				return true ;
			}
		}
		
		return false ;
	}
	
	public void SetRorateSpeed( int idx, float rotSpd, float baseSpd ) {
		// エディタでは分からないので、動的に作られる.
		if( m_ResourceModel != null && m_ResourceModel.Length > 0 && 0 <= idx && idx < m_ResourceModel.Length ) {
			m_ResourceModel[idx].SetRotateSpeed( rotSpd, baseSpd );
		}
	}

	/// <summary>
	/// 敵自動追尾アクションのためのタスク
	/// </summary>
	private class AutoSearchParam
	{
        /// <summary>
        /// Generated index. Zero or more makes the first search place this projectile in a
        /// formation slot instead of making a random pick.
        /// </summary>
        private int m_Index = -1; // 順番に飛んで行くように、最初は順番に飛んで行く

		/// <summary>
		/// Length of the random Hermite tangents for search moves; State_Search also uses it as the
		/// weight of the two-target choice.
		/// </summary>
		private const float	HermiteScale = 15;
		/// <summary>
		/// Time spent in the current state; SetState resets it.
		/// </summary>
		private float m_StateCount = 0;
        private STATE m_State = STATE.SEARCH;
        /// <summary>
        /// Stage area queried for candidate targets.
        /// </summary>
        private appStageSetting.AreaInfo m_AreaInfo;

        private Vector3 m_Pos;
        private Vector3 m_Move;
        private Vector3 m_PosStart;
        private Vector3 m_PosTarget;

		private Vector2 m_NormalS;
		private Vector2 m_NormalE;

        private float m_Speed;
        private float m_LearpTime;
        private float m_Learp;

        /// <summary>
        /// Searches left. State_Fire returns to SEARCH while the count is above zero; otherwise the
        /// helper ends.
        /// </summary>
        private int m_SearchCount;//検索回数 

        private bool m_End;

        private Vector3 m_Target;
        /// <summary>
        /// One-frame pulse raised on entering FIRE and cleared by IsOnFire.
        /// </summary>
        private bool m_OnFire;

        /// <summary>
        /// SEARCH picks a destination, MOVE follows a Hermite path there, FIRE holds and pulses,
        /// and ALL_GREEN hovers near the owner when no targets are near.
        /// </summary>
        private enum STATE
        {
            SEARCH,
            MOVE,
            FIRE,
            ALL_GREEN,
        }

		#region 静的変数

		/// <summary>
		/// Shared by all instances, so the move sound plays at most once every 0.5 s of
		/// sysTimerManager.SinceTime.
		/// </summary>
		private static float m_LastPlayTime = 0f;
		public static void ResetStatic()
		{
			m_LastPlayTime = 0f;
		}

		#endregion 静的変数

        public bool IsOnFire()
        {
            // Read-and-clear, so each fire pulse is seen once.
            if (m_OnFire)
            {
                m_OnFire = false;
                return true;
            }
            return false;
        }

        public Vector3 GetTarget()
        {
            return m_Target;
        }

        public void SetIndex(int index)
        {
            m_Index = index;
        }

        public bool IsEnd()
        {
            return m_End;
        }

        public Vector3 GetPos()
        {
            return m_Pos;
        }

        public Vector3 GetMove()
        {
            return m_Move;
        }

        public void Initialize(appStageSetting.AreaInfo areaInfo, Vector3 pos, float speed, int searchCount)
        {
            // Start, current and target positions all begin at pos.
            m_StateCount = 0;
            m_Pos = pos;
            m_PosStart = pos;
            m_PosTarget = pos;

            m_AreaInfo = areaInfo;
            m_Speed = speed;
            m_SearchCount = searchCount;
			m_SearchCount = 999999;
        } 
        
        public void Update(float dt)
        {
            // States run on the scaled step the projectile supplies.
            m_StateCount += dt;
            
            switch( m_State )
            {
                case STATE.SEARCH:
				// Indexed projectiles use the formation search, others the probabilistic one.
				if (m_Index >= 0) 	State_Search2( dt );
				else				State_Search( dt );
				break;
                case STATE.MOVE:    State_Move(dt);		break;
                case STATE.FIRE:    State_Fire(dt);		break;
                case STATE.ALL_GREEN:State_AllGreen(dt);	break;
            }
        }
        
        private appObjectElement SearchElement_Nearest()
        {

			// Candidates are live, damage-enabled elements not flagged as damage-hit disabled.
			System.Func<appObjectElement, bool> judge = 
				delegate (appObjectElement elm) 
			{
				appObject owner = elm.GetOwner();
				if (owner != null && owner.IsAlive() && owner.IsDamageHitEnable () && !elm.IsOption(appObjectElement.OPTION_DAMAGEHIT_DISABLE)) {
					return true;
				}
				return false;
			};

            List<appObjectElement> elems = m_AreaInfo.FindElements(judge);
			
            // Picks the candidate nearest m_PosStart in 3D; the result is null when there is none.
            float dist = 1e+10f;
            appObjectElement elem = null;
			
            //ベストな標的を検索
            foreach (appObjectElement e in elems)
            {
                if (elem == null)
                {
                    dist = Vector3.Distance(m_PosStart, e.GetPos());
                    elem = e;
                }else{
                    float tmp = Vector3.Distance(m_PosStart, e.GetPos());
                    if (tmp < dist)
                    {
                        dist = tmp;
                        elem = e;
                    }
                }
            }
            
            return elem;
        }
        
        private void SetState(STATE state)
        {
            // Every state change resets the state clock.
            m_State = state;
            m_StateCount = 0;
            
            switch( state )
            {
                case STATE.SEARCH:
				break;
                
                case STATE.MOVE:
				// A move starts from the current position; the move sound is throttled through the
				// shared timestamp.
				m_PosStart = m_Pos;
				if (m_LastPlayTime + 0.5f <= sysTimerManager.SinceTime) {
					appSoundManager.instance.PlaySE("cFunnelMove", 1.0f, false);
					m_LastPlayTime = sysTimerManager.SinceTime;
				}

				break;
                case STATE.FIRE:
                    m_OnFire = true;
				break;
                case STATE.ALL_GREEN:
                    // Hover point near the owner: within 1 on x and 1 to 2 toward +y.
                    OwnerOffset = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(1.0f, 2.0f),0.0f);
				break;
			}
		}

		//-----------------------------------
		// エルミート制御点の値を作り直す.
		//-----------------------------------
		private void SetHermite(float scale = HermiteScale)
		{
			// Random unit tangents are scaled to scale. Travel time is distance over speed with a
			// one-second minimum: 20 units at speed 10 take 2 s, and 5 units take 1 s instead of
			// 0.5.
			m_Learp = 0;

			m_NormalS = new Vector2( Random.Range(-1f, 1.0f), Random.Range(-1f, 1.0f));
			m_NormalS.Normalize();
			m_NormalS *= scale;
			
			m_NormalE = new Vector2( Random.Range(-1f, 1.0f), Random.Range(-1f, 1.0f));
			m_NormalE.Normalize();
			m_NormalE *= scale;

			m_LearpTime = Vector3.Distance( m_PosStart, m_PosTarget ) / m_Speed;
			if( m_LearpTime < 1.0f ) { m_LearpTime = 1.0f ; }
		}

		private void State_Search2( float dt )
		{
			// Formation search. It aims at the nearest target, or 8 units along +x from the start
			// when there is none, and parks on a radius-5 arc around it at angle π × index /
			// (m_SearchCount − 1). The count then drops to zero, so the helper ends after this
			// move and fire.
			appObjectElement owner = SearchElement_Nearest();
			
			Vector3 target;
			if (owner == null)
			{
				//自分が生成上各を作る 
				target = m_PosStart + new Vector3(8f, 0f, 0f);
			}
			else
			{
			  target = owner.GetPos();
			}
			
			m_PosTarget = new Vector3(
				  target.x + Mathf.Cos( Mathf.PI / (m_SearchCount-1) * m_Index) * 5.0f,
				  target.y + Mathf.Sin( Mathf.PI / (m_SearchCount-1) * m_Index)* 5.0f
			);
			
			m_Target = target;
			SetHermite(HermiteScale);
			SetState(STATE.MOVE);
			m_SearchCount = 0;
		}
		
		private void State_Search(float dt)
		{
			// 高さを考えない距離で近場にくっついてるオブジェクトを探す.
			System.Func<appObjectElement, Vector3, float, bool> judge = 
				delegate (appObjectElement elm, Vector3 pos, float dist) 
			{
				appObject owner = elm.GetOwner();
				if (owner != null && owner.IsAlive() && owner.IsDamageHitEnable () && !elm.IsOption(appObjectElement.OPTION_DAMAGEHIT_DISABLE))
				{
					if (Mathf.Abs (owner.GetPos ().x - pos.x) < dist)
					{
						return true;
					}
				}
				return false;
			};
			
			// Candidates are live, damage-enabled elements whose x is within 10 of the owner. With
			// none, the helper switches straight to ALL_GREEN without SetState; the hover ramp is
			// reset and a new hover point picked only on entry.
			List<appObjectElement> elems = m_AreaInfo.FindElements( judge, OwnerPos, 10.0f ) ;
			if (elems.Count <= 0) {
				if (m_State != STATE.ALL_GREEN) {
					m_State = STATE.ALL_GREEN;
					TraceTime = 0.0f;
					m_StateCount = 0;
					OwnerOffset = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(0.5f, 2.0f),0.0f);
				}
				return;
			}
			
			//確率分布を作る 
			
			//敵を正確には探さず、隣接位置の周辺を探す方法
			//変化球:近距離の２個目を狙う
			//直接:近距離の１個目を狙う
			//大雑把:ターゲットの位置から適当に探す
			//間隔は常に異なる
			//常に変化する
			
			sysProbSelector<int> selector = new sysProbSelector<int> (
				delegate (int p1, int p2) {
					return p1 == p2;
				}
			);
			// Choice weights: 0, a two-target approach, weight 15 and only with at least two
			// candidates; 1, a close hover, weight 50; 2, a loose hover, weight 35.
			selector.Initialize ();
			if (elems.Count > 1) {
				selector.Add (0, HermiteScale);
			}
			selector.Add (1, 50);
			selector.Add (2, 35);
			int choice = selector.Select();
			
			switch (choice) {
			case 0:
				// Picks two candidates and aims 3 units beyond the one with the smaller x, along
				// the line from the other, with a little random spread; the smaller-x element
				// becomes the target.
				if( elems.Count >= 2 ) {
					appObjectElement elem0 = elems[ Random.Range( 0, elems.Count - 1 ) ];
					elems.Remove( elem0 );
					appObjectElement elem1 = elems[ Random.Range( 0, elems.Count - 1 ) ];
					elems.Remove( elem1 );
					
					Vector3 elemPos0 = elem0.GetPos();
					Vector3 elemPos1 = elem1.GetPos();
					
					if (elemPos0.x < elemPos1.x) { //向こうに行くように試算値だよ
						float diffX = elemPos0.x - elemPos1.x;
						float diffY = elemPos0.y - elemPos1.y;
						
						Vector3 direction = new Vector3 (diffX, diffY);
						direction.Normalize ();
						
						m_PosTarget = elemPos0 + direction * 3.0f
							+ new Vector3 (Random.Range (-1.0f, 0.0f), Random.Range (0.0f, 2.0f));
						
						m_Target = elemPos0;
					} else {
						float diffX = elemPos1.x - elemPos0.x;
						float diffY = elemPos1.y - elemPos0.y;
						
						Vector3 direction = new Vector3 (diffX, diffY);
						direction.Normalize ();
						
						m_PosTarget = elemPos1 + direction * 3.0f
							+ new Vector3 (Random.Range (-1.0f, 0.0f), Random.Range (0.0f, 2.0f));
						
						m_Target = elemPos1;
					}
				}
				else
				{
					// With a single candidate, the approach becomes a hover offset from that
					// candidate.
					appObjectElement elem = elems[Random.Range(0, elems.Count - 1)];
					elems.Remove(elem);
					Vector3 elemPos = elem.GetPos();
					// ターゲットの右後(画面左上)を狙う.
					m_PosTarget = elemPos + new Vector3(Random.Range(-4.0f, 0.0f), Random.Range(1.0f, 4.0f));
					m_Target = elemPos;
				}
				break;
				
			case 1:
            {
                // ターゲットの右後(画面左上)を狙う.
                appObjectElement nearEnemie = elems[Random.Range(0, elems.Count - 1)];
                elems.Remove(nearEnemie);
                Vector3 elemPos = nearEnemie.GetPos();
                // Hover point 0 to 4 toward -x and 1 to 4 toward +y from the chosen element.
                m_PosTarget = elemPos + new Vector3(Random.Range(-4.0f, 0.0f), Random.Range(1.0f, 4.0f));
                m_Target = elemPos;
            }
				break;
				
			case 2:
            {
                Vector3 elemPos;
                // ランダム適当なので残りの数との数字を割った位置で.
                appObjectElement elem = elems[Random.Range(0, elems.Count - 1)];
                elems.Remove(elem);
                elemPos = elem.GetPos();
                
                // Looser hover: 0 to 4 toward -x and 0 to 6 toward +y.
                m_PosTarget = elemPos + new Vector3(Random.Range(-4.0f, 0.0f), Random.Range(0.0f, 6.0f));
                m_Target = elemPos;
            }

				break;
			}
			
			// Every search ends in a move and uses up one search.
			SetHermite( HermiteScale );
			SetState( STATE.MOVE );

			// 弾の数は減らす.
			m_SearchCount--;
		}
		
		private void State_Move(float dt)
		{
			// エルミートで移動する.
			m_Learp += dt;
			// Advances along the Hermite path with progress m_Learp / m_LearpTime and switches to
			// FIRE on arrival. m_Move is the step taken this frame.
			if( m_Learp >= m_LearpTime )
			{
				m_Learp = m_LearpTime ;
				
				// 射撃状態に移行.
				SetState( STATE.FIRE ) ;
			}
			
			Vector3 p = calcHermite( m_PosStart, m_NormalS, m_PosTarget, m_NormalE, m_Learp / m_LearpTime );
			m_Move = p - m_Pos;
			m_Pos = p;
		}
		
		private void State_Fire( float dt )
		{
			// 射撃状態の時はMove値を使用しない.
			m_Move = Vector3.zero;
			
			// しっかり見せるために最後のレーザーを撃つまで持たせる.
			if( m_StateCount > 0.2f )
			{
				// After 0.2 s in FIRE, the helper either searches again from where it stands or
				// ends.
				if( m_SearchCount > 0 ) {
					SetState( STATE.SEARCH ) ;
					
					// 現在地を基準に次の検索を行う.
					m_PosStart = m_Pos ;
				}else{
					m_End = true ;
				}
			}
		}
		
		/// <summary>
		/// Supplied by the projectile each frame; the hover states centre on it.
		/// </summary>
		public Vector3 OwnerPos { get; set; }
		/// <summary>
		/// Random hover point relative to the owner; OwnerOffset2 is the small circle traced around
		/// it.
		/// </summary>
		public Vector3 OwnerOffset { get; set; }
		public Vector3 OwnerOffset2 { get; set; }
		/// <summary>
		/// Ramp from 0 to 1 along the hover path, advanced by the step.
		/// </summary>
		public float TraceTime { get; set; }

		private void State_AllGreen(float dt)
		{
			// Path progress reaches 1 after one second of step time. Once it is there and two
			// seconds into the state, a new hover point and short tangents (length 2) start the
			// next leg from the current position.
			TraceTime += dt;
			if( TraceTime > 1.0f) {
				TraceTime = 1.0f;
			
				if( m_StateCount > 2.0f ) {
					m_PosStart = m_Pos;
					TraceTime = 0.0f;
					m_StateCount = 0;
					OwnerOffset = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(0.5f, 2.0f),0.0f);
					SetHermite(2f);
				}
			}
			// Circle of radius 0.5 around the hover point; vel = time × 0.5 makes one turn every 4
			// s of state time.
			float vel = m_StateCount * 0.5f;
			OwnerOffset2 = new Vector3(Mathf.Cos(vel*Mathf.PI)*0.5f, Mathf.Sin(Mathf.PI*vel)*0.5f,0.0f);
			Vector3 p = OwnerPos + OwnerOffset;
			Vector3 p2 = calcHermite( m_PosStart, m_NormalS, p, m_NormalE, TraceTime ) + OwnerOffset2;
			m_Move = p2 - m_Pos;
			m_Pos = p2;
			
			// Searches every frame while hovering, so a target coming within range ends the hover
			// at once.
			State_Search( dt );
		}
	}

	/// <summary>
	/// One-shot Hermite path from start to target with random tangents, advanced by the
	/// projectile's step. It reports the per-step displacement and an end flag.
	/// </summary>
	private class HermiteParam
	{
        private Vector3 m_Pos;
        private Vector3 m_Move;
        private Vector3 m_PosStart;
        private Vector3 m_PosTarget;

		private Vector2 m_NormalS;
		private Vector2 m_NormalE;

        private float m_Speed;
        private float m_LearpTime;
        private float m_Learp;

        private bool m_End;

        public bool IsEnd()
        {
            return m_End;
        }

        public Vector3 GetPos()
        {
            return m_Pos;
        }

        public Vector3 GetMove()
        {
            return m_Move;
        }


		public void Initialize(
			  Vector3 pos
			, float speed
			, Vector3 target
			, float hermiteScaleMin
			, float hermiteScaleMax
			, float nxsmin
			, float nxsmax
			, float nysmin
			, float nysmax
		) {
			m_End = false;
			m_Pos = pos;
			m_PosStart = pos;
			m_PosTarget = target;

			m_Speed = speed;
			m_Learp = 0.0f;

			// 移動経路は向かう敵の方向ではなく 上記で設定したパラメータのランダム幅内.
			m_NormalS = new Vector2( Random.Range( nxsmin, nxsmax ), Random.Range( nysmin, nysmax ) ) ;
			// The tangent direction comes from the x and y ranges and is normalized, so only their
			// ratio matters; its length is drawn from the scale range. The end tangent is drawn
			// independently.
			m_NormalS.Normalize();
			m_NormalS *= Random.Range( hermiteScaleMin, hermiteScaleMax ) ;

			m_NormalE = new Vector2( Random.Range( nxsmin, nxsmax ), Random.Range( nysmin, nysmax ) ) ;
			m_NormalE.Normalize();
			m_NormalE *= Random.Range( hermiteScaleMin, hermiteScaleMax ) ;
			
			// 学習時間.
			m_LearpTime = Vector3.Distance( m_PosStart, m_PosTarget ) / m_Speed;
			
			// ゼロではまずいので最低保障.
			if( m_LearpTime < 1.0f ) { m_LearpTime = 1.0f ; }
		}
		
		/// <summary>
		/// Finishes at 95 % of the travel time by jumping to the end point: on a 2 s path, progress
		/// past 1.9 s snaps to the target and sets the end flag.
		/// </summary>
		public void Update(float dt)
		{
			if ( m_End ){ return; }

			m_Learp += dt;
			
			if( m_Learp >= m_LearpTime * 0.95f ) {
				m_Learp = m_LearpTime;
				m_End = true;
			}
			
			// エルミートで移動する.
			Vector3 p = calcHermite( m_PosStart, m_NormalS, m_PosTarget, m_NormalE, m_Learp / m_LearpTime );
			m_Move = p - m_Pos;
			m_Pos = p;
		}
	}

	/// <summary>
	/// One-shot cubic Bezier path with the same interface as HermiteParam.
	/// </summary>
	private class BezierParam
	{
        private Vector3 m_Pos;
        private Vector3 m_Move;
        private Vector3 m_PosStart;
        private Vector3 m_PosTarget;
		private Vector2 m_Point1;
		private Vector2 m_Point2;

        private float m_Speed;
        private float m_LearpTime;
        private float m_Learp;

        private bool m_End;

        public bool IsEnd()
        {
            return m_End;
        }

        public Vector3 GetPos()
        {
            return m_Pos;
        }

        public Vector3 GetMove()
        {
            return m_Move;
        }

		public void Initialize(
		    Vector3 pos
		    , float speed
		    , Vector3 target
		    , float pointRate1Min
		    , float pointRate1Max
		    , float pointRate2Min
		    , float pointRate2Max
			, float randomRate1Min
			, float randomRate1Max
			, float randomRate2Min
			, float randomRate2Max
			) {
			m_End = false;
			m_Pos = pos;
			m_PosStart = pos;
			m_PosTarget = target;
			
			m_Speed = speed;
			m_Learp = 0.0f;
			
			
			// Control points sit a random fraction of the start-to-target vector away from the
			// start, lifted by a random y: start (0,0), target (10,0), fraction 0.3 and lift 2
			// give (3,2). They are stored as Vector2, so their z is dropped.
			Vector3 disV = m_PosTarget - m_PosStart;
			
			// 制御点を作る.
			// 方向ベンター分進んだ時.
			Vector3 useV1 = disV * Random.Range(pointRate1Min, pointRate1Max);
			useV1 = useV1 + new Vector3 (0f, Random.Range (randomRate1Min, randomRate1Max));
			Vector3 pw1 = m_PosStart + useV1;
			
			// 一番終点に近い均等割り位置.
			Vector3 useV2 = disV * Random.Range(pointRate2Min, pointRate2Max);
			useV2 = useV2 + new Vector3 (0f, Random.Range (randomRate2Min, randomRate2Max));
			Vector3 pw2 = m_PosStart + useV2;
			
			// 点をベクトルにする.
			m_Point1 = pw1;
			m_Point2 = pw2;
			
			// 学習時間.
			m_LearpTime = Vector3.Distance( m_PosStart, m_PosTarget ) / m_Speed;
			
			// ゼロではまずいので最低保障.
			if( m_LearpTime < 1.0f ) { m_LearpTime = 1.0f ; }
		}
		
		/// <summary>
		/// Same 95 % snap to the end point as HermiteParam.Update.
		/// </summary>
		public void Update(float dt)
		{
			if ( m_End ){ return; }

			m_Learp += dt;
			
			if( m_Learp >= m_LearpTime * 0.95f ) {
				m_Learp = m_LearpTime;
				m_End = true;
			}
			
			// ベジェで移動する.
			Vector3 p = calcBezier( m_PosStart, m_Point1, m_Point2, m_PosTarget, m_Learp / m_LearpTime );
			m_Move = p - m_Pos;
			m_Pos = p;
		}
	}

	/// <summary>
	/// Grab of one touch. It remembers the projectile's world position and the touch id, then
	/// reports each frame how far the touch has moved from that position in world space.
	/// </summary>
	private class TouchData
	{
		private Vector3 m_ProjectilePos;				// 対象プロジェクタイルの位置.
		private Vector3 m_Pos;
		private Vector3 m_Move;
		/// <summary>
		/// Stays -1 until Initialize finds a touch.
		/// </summary>
		private int m_TouchId = -1;			// タッチしているID.

		public TouchData()
		{}

		public Vector3 Pos { get { return m_Pos; } }
		public Vector3 Move { get { return m_Move; } }

		
		public bool IsInitialize() { return( m_TouchId != -1 ) ; }

		// プロジェクタイルの座標と効果範囲を設定.
		public bool Initialize( Vector3 pos, float distance ) {
			// Takes the first touch whose screen position is within distance of the projectile's
			// screen position. Returns false without a camera or a close enough touch.
			m_ProjectilePos = pos;
			
			sysCameraBase camera = appCameraOperator.instance.GetCamera();
			
			if( camera == null ) return false ;
			
			// スクリーン座標に変換.
			Vector3 assetPos = camera.WorldPointToScreenPoint( pos ) ;
			sysInputManager.TouchInfo[] touchInfos = sysInputManager.touchInfo;

			for (int i = 0; i < sysInputManager.touchCount; i++) {
				//  開始位置で判定.
				if( Vector2.Distance(touchInfos[i].pos, assetPos) < distance ) {
					// 取得して終わり.
					m_TouchId = touchInfos[i].uniqid;
					return true ;
				}
			}
			
			return false ;
		}
		
		// True.Continue Flase.End.
		public bool Update() {
			// Returns false once the touch is gone or there is no camera. The touch is turned back
			// into world space at a depth of minus the camera's z.
			sysInputManager.TouchInfo touch = sysInputManager.GetTouchInfoFromUniqid( m_TouchId ) ;
			
			// 指を離したので離脱.
			if( touch == null ) {
				return false ;
			}
			
			sysCameraBase camera = appCameraOperator.instance.GetCamera();
			
			if( camera == null ) return false ;
			
			// ワールド変換.
			m_Pos = camera.ScreenToWorldPoint( touch.pos.x, touch.pos.y, -camera.GetPos().z ) ;
			
			// プロジェクタイルの位置から見たタッチ位置.
			m_Move = m_Pos - m_ProjectilePos ;
			
			return true ;
		}
	}
}
