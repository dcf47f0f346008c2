/*
 * Drives one charged energy bomb from charging through impact. Add raises a charge count,
 * DAMAGE_LV_TBL maps that count to a damage level, and each level change switches which of five
 * size effects is shown. Initialize must run first, because it creates the core object, the
 * effects and the object layer that Update, the floor checks and the depth calculation rely on.
 * Fire or FireMulti then finds a landing point with a floor raycast, caps the speed, spawns a
 * projectile and changes phase. Update runs each frame: it moves the bomb, keeps the projectile on
 * finalPos, scales damage down per hit, and after a floor hit waits for the projectile to die
 * before reaching END.
 */
using System;
using UnityEngine;

/// <summary>
/// appEnergyBombControllerでしか使わないので新型と統合する必要はない.
/// Deleteしてはいけない.
/// </summary>
[AddComponentMenu("Scripts/Application/EnergyBomb/appEnergyBomb")]
public class appEnergyBomb {
	/// <summary>
	/// エフェクトの基本名
	/// </summary>
	private const string EFFECT_PREFIX = "eff_genki_";
	
	/// <summary>
	/// Initialize replaces "&lt;attr&gt;" with the leader attribute in lower case, so FIRE gives
	/// "eff_genki_fireblur", and then appends a three-digit size number such as "001".
	/// </summary>
	private const string EFFECT_BLUR_PREFIX = "eff_genki_<attr>blur";
	
	/// <summary>
	/// Effectの数(大きさの数)
	/// </summary>
	private const int EFFECT_NUM = 5;

	/// <summary>
	/// 溜めと移動を分けたデータ.
	/// </summary>
	public class ConditionList {
        /// <summary>
        /// The public fields match the constructor arguments one to one, and the class has no
        /// behaviour of its own.
        /// </summary>
        public appCondition.Type type;
        public float time;
        public float interval;
        public float value;
        public int actionId;

		public ConditionList(appCondition.Type _type, float _time, float _interval, float _value, int _actionId) {
			type = _type;
			time = _time;
			interval = _interval;
			value = _value;
			actionId = _actionId;
		}
    }

    /// <summary>
    /// 元玉(コアの部分)のオブジェクト.
    /// </summary>
    private GameObject m_CoreObject = null;
    /// <summary>
    /// Trans
    /// </summary>
    private Transform m_CoreTrans = null;
    /// <summary>
    /// エネルギー弾の外見メインを管理するEffect.
    /// </summary>
    private sysEffect[] m_Effects;
    /// <summary>
    /// 挙動を持たないエネルギー弾のブラインドエフェクトを管理するEffect.
    /// </summary>
    private sysEffect m_BlindEffect;
    /// <summary>
    /// 使用されるParticleSystemのキャッシュ
    /// </summary>
    private ParticleSystem[] m_BlurParticles;
	/// <summary>
	/// ObjectLayer.
	/// </summary>
	private appObjectLayer m_ObjectLayer = null;
    /// <summary>
    /// DamageLvによって変わるデータ.
    /// </summary>
    private appBombEffectParam.Data m_BufData = null;
    /// <summary>
    /// 宿主のController.
    /// </summary>
    private appEnergyBombController m_Controller = null;
    /// <summary>
    /// 発射後のEffect停止を遅らせるのに使うタイマー.
    /// </summary>
    private float m_HitStopTime = 0.2f;
    /// <summary>
    /// 発射後のEffect停止を計測するのに使うタイマー.
    /// </summary>
    private float m_HitStopElapse = 0f;
    /// <summary>
    /// ダメージレベルに必要なチャージカウント値配列.
    /// </summary>
    private int[] DAMAGE_LV_TBL = new int[] { 1, 30, 110, 330, 650 };
    /// <summary>
    /// ダメージレベルに必要なダメージ配列.
    /// </summary>
    private float[] DAMAGE_VALUE_TBL = new float[] { 2000, 6000, 18000, 36000, 72000 };

    /// <summary>
    /// 射出後のプロジェクトタイルのID
    /// </summary>
    private long m_ProjectileId;
    /// <summary>
    /// CreateProjectile spawns this at fire time. Update moves it to finalPos every frame, and
    /// PROJECTILE_WAIT ends once it is null or reports dead.
    /// </summary>
    private appProjectile m_Projectile;

    /// <summary>
    /// 稼働フェーズ.
    /// </summary>
    private Phase m_Phase = Phase.CHARGE;
    /// <summary>
    /// 稼働フェーズの経過時間.
    /// </summary>
    private float m_PhaseElapse = 0f;

    /// <summary>
    /// チャージの数.
    /// </summary>
    private int m_ChargeCount;
    /// <summary>
    /// Level 0 means no threshold in DAMAGE_LV_TBL has been reached. Levels 1 to 5 index the
    /// effect, damage, shake, sphere and buffer tables as level - 1, so firing needs at least level
    /// 1.
    /// </summary>
    protected int m_DamageLevel;
    /// <summary>
    /// Speed along m_Dirc. UpdateMove adds m_Accel per second and clamps the result to MAX_SPEED.
    /// </summary>
    protected float m_Speed;
    protected int m_ShakedCount;
    /// <summary>
    /// Distance travelled since firing, measured from m_WorldBasePos. finalPos is their sum, and
    /// IsHitFloor works on these offsets rather than on world positions.
    /// </summary>
    protected Vector3 m_Offset = Vector3.zero;
    protected Vector3 m_BaseScrPos = Vector3.zero;
    /// <summary>
    /// Starting direction, pointing down and to the right. Fire replaces it with the direction to
    /// the landing point; FireMulti uses whatever value it holds.
    /// </summary>
    protected Vector3 m_Dirc = new Vector3(1f, -0.7f, 0f).normalized;
    protected float m_Accel = 10f;
    /// <summary>
    /// Fire and FireMulti overwrite this cap. In Fire it is distance / moveTime, so cruising at the
    /// cap covers the path in moveTime, e.g. 30 units over 1.5 s gives 20.
    /// </summary>
    protected float MAX_SPEED = 75f;

    /// <summary>
    /// 挫折により飛んでくるオブジェクトにかかるダメージが減少するレート.
    /// </summary>
    protected float m_CrashDmgDelayRate = 0.9f;
    /// <summary>
    /// HitStopのレート.
    /// </summary>
    protected float m_HitStopDelayRate = 0.9f;
	/// <summary>
	/// ダメージ倍率.
	/// </summary>
	protected float m_DamagePow = 1f;
	/// <summary>
	/// 挫折モード用のダメージ倍率.
	/// </summary>
	protected float m_MoveDamagePow = 1f;
    /// <summary>
    /// 発射方向のベースZ値.
    /// </summary>
    protected Vector3 m_WorldBasePos = Vector3.zero;

    /// <summary>
    /// 最終的なダメージの倍率.
    /// </summary>
    protected float m_DamageRate = 1f;

    /// <summary>
    /// 表示フラグ.
    /// </summary>
    private bool m_DispFlag = true;

    /// <summary>
    /// 主人公の属性.
    /// </summary>
    private appCommonParam.AttrType m_LeaderAttr = appCommonParam.AttrType.FIRE;

    /// <summary>
    /// 発火時のシェイクタイマー.
    /// </summary>
    private sysShaker m_Shaker;
    /// <summary>
    /// Shake strength per damage level, indexed by m_DamageLevel - 1, so levels 1-3 shake at 0.05,
    /// level 4 at 0.1 and level 5 at 0.2.
    /// </summary>
    private readonly float[] SHAKE_POW_TBL = new float[]{0.05f, 0.05f, 0.05f, 0.1f, 0.2f};

    /// <summary>
    /// 描画位置.
    /// </summary>
    private Vector2 m_RelativeScrPos = Vector2.zero;

    /// <summary>
    /// 挫折モードで使用するオブジェクトへの交差位置.
    /// </summary>
    private Vector3 m_DistIntersectionAtFire = Vector3.zero;

    /// <summary>
    /// 標的がセットされているか.
    /// </summary>
    private bool m_IsExistTarget = false;

    /// <summary>
    /// 標的用のEffect
    /// </summary>
    private sysEffect m_TargetEffect;
    /// <summary>
    /// 標的のLoop用のEffect
    /// </summary>
    private sysEffect m_TargetLoopEffect;
    
	/// <summary>
	/// 複数発射モードか.
	/// </summary>
	private bool m_IsFireMulti = false;
	/// <summary>
	/// Accumulated Z rotation that UpdateMove applies to the middle-size effects. m_RotSpd is the
	/// amount added per second.
	/// </summary>
	private float m_NowRot = 0f;
	private float m_RotSpd = 40f;
	/// <summary>
	/// Filled from Camera.main on the first call to UpdateWorldBasePos and reused after that.
	/// </summary>
	private Camera m_CacheCam = null;

	/// <summary>
	/// カメラのYの初期座標.
	/// </summary>
	private float m_TmpOffsetY;

    /// <summary>
    /// フェーズ.
    /// </summary>
    private enum Phase {
        /// <summary>
        /// CHARGE is the starting phase. Fire moves to FIRE and FireMulti to FIRE_MULTI; a floor
        /// hit in either moves to PROJECTILE_WAIT, and END follows once the projectile is gone.
        /// </summary>
        NONE,
        CHARGE,
        FIRE,
        PROJECTILE_WAIT,
        END,
        FIRE_MULTI,
    }
	
	/// <summary>
	/// Set when the level would jump by more than one step. While it is true, UpdateDamageLevel
	/// returns at once, and Update raises the level by one more step after m_AddIntervalTime (0.3
	/// s).
	/// </summary>
	private bool m_IsAddInterval = false;
	private float m_AddIntervalTime = 0.3f;
	private float m_AddIntervalElapse = 0f;

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public appEnergyBomb(appEnergyBombController controller, appEnergyBombController.ConstParam constParam, Vector2 relativeScrPos) {
        // The controller is kept so UpdateWorldBasePos can read its moveMode.
        m_Controller = controller;
        ChangePhase(Phase.CHARGE);

        // Start position, direction, speed, acceleration and both level tables come from
        // constParam when it is given.
        if(constParam != null) {
            m_BaseScrPos = constParam.baseScrPos;
            m_Dirc = constParam.dirc;
            m_Speed = constParam.speed;
            m_Accel = constParam.accel;
            DAMAGE_LV_TBL = constParam.damageLvTbl;
            DAMAGE_VALUE_TBL = constParam.damageBaseTbl;
        } else {
            // Fallback path: each value is read from the GAME constants, and both tables are built
            // with exactly five entries to match EFFECT_NUM.
            appDebugMenu.LogError("BB ConstParam Null");

            //初期座標
            m_BaseScrPos.x = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_posX");
            m_BaseScrPos.y = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_posY");

            //方向
            float dircX = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_dircX");
            float dircY = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_dircY");
            m_Dirc = new Vector3(dircX, dircY, 0f);
            // The direction read from constants is normalized here, because UpdateMove multiplies
            // it directly by speed.
            m_Dirc.Normalize();

            //速度、加速度
            m_Speed = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_initspd");
            m_Accel = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_accel");

            //ダメージ値
            DAMAGE_LV_TBL = new int[] {
                appCommonParam.GetConstInt(appCommonParam.Category.GAME, "bb_lv1"),
                appCommonParam.GetConstInt(appCommonParam.Category.GAME, "bb_lv2"),
                appCommonParam.GetConstInt(appCommonParam.Category.GAME, "bb_lv3"),
                appCommonParam.GetConstInt(appCommonParam.Category.GAME, "bb_lv4"),
                appCommonParam.GetConstInt(appCommonParam.Category.GAME, "bb_lv5")
            };

            //ダメージ値
            DAMAGE_VALUE_TBL = new float[] {
                appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_dmg1"),
                appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_dmg2"),
                appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_dmg3"),
                appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_dmg4"),
                appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_dmg5")
            };
        }

        // Screen position that UpdateWorldBasePos turns into the world base position each time it
        // runs.
        m_RelativeScrPos = relativeScrPos;
        // The shaker's offset is added to the drawn position in UpdateTransform, but it never
        // changes finalPos.
        m_Shaker = new sysShaker();
    }

    /// <summary>
    /// 発射状態か.
    /// </summary>
    public bool isFire {
        get {
            return m_Phase == Phase.FIRE;
        }
    }

    /// <summary>
    /// 稼働がおわっているか.
    /// </summary>
    public bool isEnd {
        get {
            return m_Phase == Phase.END;
        }
    }

    /// <summary>
    /// 発射方向のベースZ値の取得.
    /// </summary>
    public Vector3 basePos {
        get { return m_WorldBasePos; }
    }

    /// <summary>
    /// 最終的な位置を取得.
    /// </summary>
    public Vector3 finalPos {
        get { return m_WorldBasePos + m_Offset; }
    }

    /// <summary>
    /// チャージの数を取得.
    /// </summary>
    public int chargeCount {
        get { return m_ChargeCount; }
    }

    /// <summary>
    /// ダメージレベルを取得.
    /// </summary>
    public int damageLevel {
        get { return m_DamageLevel; }
    }

    /// <summary>
    /// ボムを撃つことができるか.
    /// </summary>
    public bool enableFire {
        get {
            if(m_Phase == Phase.CHARGE) {
                // Firing is offered only while charging and only after at least one charge has
                // been added.
                return (chargeCount > 0);
            }
            return false;
        }
    }

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize(appTeam team) {
        // Returning early leaves the object layer, effects and core object unset. Update, the
        // floor checks and OnHitFloor all need them.
        if(team == null) {
            appDebugMenu.LogError("appEnergyBomb::Initialize() >>  team is null");
            return;
        }

        m_CoreObject = new GameObject("energyBomb");
        m_CoreTrans = m_CoreObject.transform;

		m_ObjectLayer = team.GetObjectLayer();
        
		string effectStr = string.Empty;
		// Defaults to the local player's leader. If the team has players, the first player's
		// leader is used instead.
		appCharaElement charaElement = appTeamManager.localPlayer.GetLeaderMember().GetElement();
		if (team.GetPlayerNum() > 0) {
			appTeamPlayer player = team.GetPlayers()[0];
			if (player != null) {
				charaElement = player.GetLeaderMember().GetElement();
			}
		}
		if (charaElement != null) {
			// The bomb parameters supply the buffer data, projectile id, effect base name and
			// damage rate. The else branch uses fixed defaults for the same four values.
			appCharaParam.Data.BombParam bombParam = charaElement.data.GetBombParam();
			if (bombParam != null) {
				m_BufData = appBombEffectParam.GetData(bombParam.GetBufId());
				m_ProjectileId = bombParam.GetProjId();

				//エフェクト名
				effectStr = bombParam.GetDispEffect();

				//ダメージ倍率
				m_DamageRate = bombParam.GetDamageRate();
			} else {
				//移行対応用
				m_BufData = appBombEffectParam.GetData(37000100);
				m_ProjectileId = 39123460;

				//エフェクト名
				effectStr = "eff_genki_dark";

				//ダメージ倍率
				m_DamageRate = 1f;
			}

			// The leader attribute selects the blur particle names below and becomes the
			// projectile's attack attribute.
			m_LeaderAttr = charaElement.GetAttrType();
		}

		//生成
        m_Effects = new sysEffect[EFFECT_NUM];
        // Slot i holds the effect for damage level i + 1. Slots whose effect fails to create stay
        // null and are skipped everywhere else.
        m_BlurParticles = new ParticleSystem[EFFECT_NUM];
		string blurStr = EFFECT_BLUR_PREFIX.Replace("<attr>", m_LeaderAttr.ToString().ToLower());
		for (int i = 0; i < EFFECT_NUM; i++) {
			int num = i+1;
			// Names are the base name plus 001 to 005, one per size.
			m_Effects[i] = appEffectFactory.Create(effectStr + num.ToString("000"), Vector3.zero);
            if(m_Effects[i] != null) {
                m_BlurParticles[i] = NGUIUtil.FindChildComponentAll<ParticleSystem>(m_Effects[i].gameObject, blurStr + num.ToString("000"));
                if(m_BlurParticles[i] != null) {
                    // Local simulation makes the blur particles move with the bomb while it
                    // charges. Fire and FireMulti switch them to World so emitted particles stay
                    // behind as a trail.
                    m_BlurParticles[i].simulationSpace = ParticleSystemSimulationSpace.Local;
                }
            }
		}

		//描画設定.
		UpdateTransform();
		// At this point m_DamageLevel is 0, so UpdateBombDisp computes index -1 and hides all five
		// effects.
		UpdateBombDisp();

    }

	/// <summary>
	/// 解放.
	/// </summary>
	public void Release()
    {
        // プロジェクトタイル開放
        if(m_Projectile != null) {
            // The projectile is killed first so it cannot keep dealing damage after the bomb is
            // gone.
            m_Projectile.ForceDead();
            m_Projectile = null;
        }
        // エネルギーコア
        if (m_CoreObject != null)
        {
            GameObject.Destroy(m_CoreObject);
            m_CoreObject = null;
        }
        if (m_Effects != null)
        {
            foreach (sysEffect effect in m_Effects)
            {
                if (effect == null)
                {
                    continue;
                }

                // UpdateBombDisp deactivates the effects that are not shown. Reactivating each one
                // first means every effect goes through the same disable, refresh and stop
                // sequence.
                effect.gameObject.SetActive(true);
                effect.DrawDisable();
                effect.UpdateDisp();
                effect.Stop();
            }
            m_Effects = null;
        }
        
        // バーストエフェクト
        if (m_BlindEffect != null)
        {
            m_BlindEffect.DrawDisable();
            m_BlindEffect.UpdateDisp();
            m_BlindEffect.Stop();
            m_BlindEffect = null;
        }

        if (m_TargetEffect != null)
        {
            m_TargetEffect.DrawDisable();
            m_TargetEffect.UpdateDisp();
            m_TargetEffect.Stop();
            m_TargetEffect = null;
        }

        if (m_TargetLoopEffect != null)
        {
            m_TargetLoopEffect.DrawDisable();
            m_TargetLoopEffect.UpdateDisp();
            m_TargetLoopEffect.Stop();
            m_TargetLoopEffect = null;
        }

		// 振動
		if (m_Shaker != null)
		{
			// Resetting the shaker before dropping it clears any offset still in progress.
			m_Shaker.Reset();
			m_Shaker = null;
		}
    }

	/// <summary>
	/// 更新.
	/// </summary>
	public void Update()
    {
        // While m_DispFlag is false, no timer advances, no phase logic runs and the transform is
        // not refreshed.
        if (!m_DispFlag)
        {
            return;
        }

        // タイマー更新
        float deltaTime = sysTimerManager.DeltaTime;
        // m_PhaseElapse counts time in the current phase. ChangePhase sets it back to 0.
        m_PhaseElapse += deltaTime;

		// This is the delayed second step of a multi-level jump. Clearing the flag before calling
		// UpdateDamageLevel is required, because that method does nothing while the flag is set.
		// Example: old level 3 with charge 700 shows level 4 first and level 5 about 0.3 s later.
		if (m_IsAddInterval) {
			m_AddIntervalElapse += deltaTime;
			if (m_AddIntervalElapse >= m_AddIntervalTime) {
				m_IsAddInterval = false;
				if (UpdateDamageLevel()) {
					UpdateBombDisp();
				}
			}
		}

        switch (m_Phase)
        {
            // チャージモード
            case Phase.CHARGE:
                {
                    //ブレを抑える為にチャージ時だけ座標を更新する。
                    UpdateWorldBasePos();
                    // Pushing the elapsed time past the stop time keeps IsHitStop false, so the
                    // bomb moves straight away when firing starts.
                    ResetHitStop();
                    break;
                }

            // 発射モード
            case Phase.FIRE:
                {
                    // Once a target is locked, the base position is frozen so the path stays aimed
                    // at it. Without a target, the base keeps following the camera.
                    if (m_IsExistTarget == false)
                    {
                        UpdateWorldBasePos();
                    }

                    // The offset from before this frame's move forms the segment tested against
                    // the floor.
                    Vector3 prevPos = m_Offset;

                    // During a hit stop the bomb does not move, but the projectile still follows
                    // finalPos and can register more hits.
                    bool isHitStop = IsHitStop();
                    if (!isHitStop)
                    {
                        UpdateMove();

                        //床にHIT
                        if (IsHitFloor(prevPos, m_Offset))
                        {
                            // OnHitFloor switches the projectile to full damage and hides the
                            // bomb. Leaving with break skips this frame's projectile update.
                            OnHitFloor();
                            ChangePhase(Phase.PROJECTILE_WAIT);
                            break;
                        }
                    }
                    else
                    {
                        // Only the stop timer advances here. The speed is not changed during the
                        // pause.
                        UpdateHitStop();
                    }

                    if (m_Projectile != null)
                    {
                        // The projectile follows finalPos without the shaker offset, so shaking is
                        // visual only.
                        m_Projectile.SetPos(this.finalPos);
                        if (m_Projectile.isHitAttack)
                        {
                            // Each hit scales the in-flight damage by m_CrashDmgDelayRate (0.9).
                            // At level 3 with the default table, 9000 becomes 8100, then 7290.
                            m_MoveDamagePow *= m_CrashDmgDelayRate;
                            m_Projectile.SetDamageMarginPow(m_MoveDamagePow, m_MoveDamagePow);

                            // Each hit restarts the stop timer and then shortens later stops by
                            // m_HitStopDelayRate: 0.2 s, 0.18 s, 0.162 s and so on.
                            StartHitStop();
                            m_HitStopTime *= m_HitStopDelayRate;

                            // 振動
                            if (m_Shaker != null)
                            {
                                // Two shakes, one RANDOM and one SPRING, are started together.
                                // Both last 0.4 s and use the level's SHAKE_POW_TBL value on X and
                                // Y.
                                float totalTime = 0.4f;
                                // m_DamageLevel must be at least 1 here, because level 0 would
                                // index -1.
                                float pow = SHAKE_POW_TBL[m_DamageLevel - 1];
                                m_Shaker.Shake(
                                    sysShaker.Type.RANDOM,
                                    UnityEngine.Random.Range(-65535, 65535),
                                    totalTime,
                                    new Vector3(pow, pow, 0.0f),
                                    Vector3.zero,
                                    m_Dirc,
                                    0.995f
                                );

                                // 振動
                                m_Shaker.Shake(
                                    sysShaker.Type.SPRING,
                                    UnityEngine.Random.Range(-65535, 65535),
                                    totalTime,
                                    new Vector3(pow, pow, 0.0f),
                                    Vector3.zero,
                                    m_Dirc,
                                    0.99f
                                );
                            }
                        }
                    }
                    break;
                }

            // プロジェクトタイルの終了待ち
            case Phase.PROJECTILE_WAIT:
                {
                    // A missing projectile counts the same as a finished one, so the bomb still
                    // reaches END.
                    if (m_Projectile == null || m_Projectile.IsDead())
                    {
                        ChangePhase(Phase.END);
                    }
                    break;
                }

            // 稼働終了
            case Phase.END:
                {
                    break;
                }

            // 複数発射モード
            case Phase.FIRE_MULTI:
                {

                    Vector3 prevPos = m_Offset;
                    // Multi-fire moves every frame with no hit stop and no shake, but still lowers
                    // the damage on each hit.
                    UpdateMove();

                    //床にHIT
                    if (IsHitFloor(prevPos, m_Offset))
                    {
                        OnHitFloor();
                        ChangePhase(Phase.PROJECTILE_WAIT);
                        break;
                    }

                    if (m_Projectile != null)
                    {
                        m_Projectile.SetPos(this.finalPos);
                        if (m_Projectile.isHitAttack)
                        {
                            m_MoveDamagePow *= m_CrashDmgDelayRate;
                            m_Projectile.SetDamageMarginPow(m_MoveDamagePow, m_MoveDamagePow);
                        }
                    }

                    break;
                }
        }

        // Runs in every phase, so the core, the effects and the landing markers follow the latest
        // position and shake.
        UpdateTransform();
	}

    /// <summary>
    /// 移動を更新.
    /// </summary>
    public void UpdateMove()
    {
        // Explicit Euler step: speed first, then position. With accel 10 and a 0.1 s frame, speed
        // rises by 1 before the move.
        float deltaTime = sysTimerManager.DeltaTime;

        // 移動
        m_Speed += m_Accel * deltaTime;
        if (m_Speed > MAX_SPEED)
        {
            m_Speed = MAX_SPEED;
        }
        // m_Dirc is expected to be normalized, so one second at speed 20 moves 20 units.
        Vector3 movePow = m_Dirc * m_Speed * deltaTime;

        // 移動量できめる.
        m_Offset += movePow;

		// Only levels 2 and 3 spin. The loop rotates effect slots 1 to 3, and inactive slots keep
		// their rotation value.
		if (1 < m_DamageLevel && m_DamageLevel < 4)
		{
			m_NowRot += m_RotSpd * deltaTime;
			for (int i = 1; i < 4; ++i)
			{
				sysEffect effect = m_Effects[i];
				if (null != effect)
				{
					effect.SetRotZ(m_NowRot);
				}
			}
		}
    }

    /// <summary>
    /// ワールド基本座標の更新
    /// </summary>
    public void UpdateWorldBasePos()
    {
		// Camera.main is looked up once and cached. Later calls reuse it even if the main camera
		// changes.
		if (null == m_CacheCam)
		{
			m_CacheCam = UnityEngine.Camera.main;
		}

		// The previous base is kept because MoveMode.None restores its X below.
		Vector3 basePos = m_WorldBasePos;
		Vector3 orgCamPos = m_CacheCam.transform.position;
		// ScreenToWorldPoint treats z as a distance from the camera. Using -camera z places the
		// point on the z = 0 plane for a camera facing +Z.
		Vector3 scrPos = new Vector3(m_RelativeScrPos.x, m_RelativeScrPos.y, -orgCamPos.z);
		m_WorldBasePos = m_CacheCam.ScreenToWorldPoint(scrPos);
		if (m_Controller != null)
		{
			switch (m_Controller.moveMode)
			{
				case appEnergyBombController.MoveMode.UseOffset:
				case appEnergyBombController.MoveMode.AlwaysUpdate:
					// In these modes Y is the registered offset plus the camera's Y, so the bomb
					// keeps a fixed height relative to the camera whatever its screen Y is.
					m_WorldBasePos.y = m_TmpOffsetY + orgCamPos.y;
					break;

				case appEnergyBombController.MoveMode.None:
					// In None mode the previous X is kept, so only Y and Z follow the screen
					// conversion.
					m_WorldBasePos.x = basePos.x;
					break;
			}
			// オフセット無しの場合はスクリーン座標からのY値が正しい位置になります。
		}

        // Z is always replaced with the bomb render depth plus the layer depth. This needs
        // m_ObjectLayer from Initialize.
        m_WorldBasePos.z = appCommonParam.GetDepth(appCommonParam.RenderDepth.ENERGY_BOMB) + m_ObjectLayer.GetDepth().z;
    }

    /// <summary>
    /// 座標の更新.
    /// </summary>
    public void UpdateTransform()
    {
        // The drawn position adds the shake offset, while finalPos, the projectile and the hit
        // checks stay unshaken.
        Vector3 pos = finalPos;
        if (m_Shaker != null)
        {
            pos += m_Shaker.offset;
        }

        if (m_CoreTrans != null)
        {
            m_CoreTrans.position = pos;
        }
        if (m_Effects != null)
        {
            foreach (sysEffect effect in m_Effects)
            {
                if (effect == null)
                {
                    continue;
                }
                // Effects hidden by UpdateBombDisp are inactive and are skipped, so only the
                // current size is moved and updated.
                if(effect.gameObject.activeSelf) {
                    effect.SetPos(pos);
                    effect.Update();
                }
            }
        }

        // Without a locked target, the landing point is recast every frame along the current
        // direction. With a target, the markers stay where Fire placed them.
        if(!m_IsExistTarget) {
			// Multi-fire casts from the base position itself. Single fire starts 5 units along the
			// direction. Both segments end 10 units past the current offset.
			if (m_IsFireMulti) {
				Vector3 prevPos = m_WorldBasePos;
				Vector3 pos2 = m_Offset + m_Dirc * 10f + m_WorldBasePos;
				m_DistIntersectionAtFire = GetHitFloorPos(prevPos, pos2);
			} else {
				Vector3 prevPos = m_Dirc * 5f + m_WorldBasePos;
				Vector3 pos2 = m_Offset + m_Dirc * 10f + m_WorldBasePos;
				m_DistIntersectionAtFire = GetHitFloorPos(prevPos, pos2);
			}
			// The landing point takes the bomb's depth so the markers draw at the same depth as
			// the bomb.
			m_DistIntersectionAtFire.z = finalPos.z;
            if (m_TargetEffect != null)
            {
                m_TargetEffect.SetPos(m_DistIntersectionAtFire);
                m_TargetEffect.Update();
            }

            if (m_TargetLoopEffect != null)
            {
                m_TargetLoopEffect.SetPos(m_DistIntersectionAtFire);
                m_TargetLoopEffect.Update();
            }
        }

        // The explosion effect follows the shaken position only while its object is active.
        if (m_BlindEffect != null && m_BlindEffect.gameObject.activeSelf)
        {
            m_BlindEffect.SetPos(pos);
            m_BlindEffect.Update();
        }
    }

    /// <summary>
    /// ボムの描画関連を更新.
    /// </summary>
    public void UpdateBombDisp()
    {
        // This can happen before Initialize or after Release, when there are no effects to switch.
        if (m_Effects == null || m_Effects.Length == 0)
        {
            return;
        }

        // The level is turned into an effect slot and clamped to the last slot. Level 3 shows slot
        // 2, and level 0 gives -1, which hides every slot.
        int index = m_DamageLevel - 1;
        if (index >= m_Effects.Length)
        {
            index = m_Effects.Length - 1;
        }

        for (int i = 0; i < EFFECT_NUM; i++)
        {
            if (m_Effects[i] == null)
            {
                continue;
            }
            // The shown effect is activated before its display refresh and enable. Hidden effects
            // are disabled and refreshed before deactivation, so the refresh still runs on an
            // active object.
            if (index == i)
            {
                m_Effects[i].gameObject.SetActive(true);
                m_Effects[i].UpdateDisp();
                m_Effects[i].DrawEnable();
            }
            else
            {
                m_Effects[i].DrawDisable();
                m_Effects[i].UpdateDisp();
                m_Effects[i].gameObject.SetActive(false);
            }
        }

        // Level 1 gets no explosion. Level 3 creates "Eff_genki_explosion02" at the bomb and plays
        // the set sound. Each call replaces the reference stored in m_BlindEffect.
        if (index > 0)
        {
            m_BlindEffect = appEffectFactory.Create("Eff_genki_explosion" + index.ToString("00"), this.finalPos);

            appSoundManager.instance.PlaySE("genkiSet");
        }
    }
    
	/// <summary>
	/// ダメージレベルを更新する.
	/// </summary>
	/// <returns>変更があったか</returns>
	public bool UpdateDamageLevel() {
		// During a pending interval step the level is frozen, even though Add keeps raising
		// m_ChargeCount.
		if(m_IsAddInterval) { 
			return false;
		}
		
        // The old level is compared with the new one to decide the return value and whether to
        // clamp.
        int old = m_DamageLevel;

        m_DamageLevel = 0;
        int end = DAMAGE_LV_TBL.Length;
        // Scans from the highest threshold down, and the first one reached gives the level. With
        // thresholds {1, 30, 110, 330, 650}, a charge of 120 gives level 3 and a charge of 0
        // leaves level 0.
        for (int i = end - 1; i >= 0; i--)
        {
            if (m_ChargeCount >= DAMAGE_LV_TBL[i])
            {
                m_DamageLevel = i + 1;
                break;
            }
        }

		// The flag is cleared so a call with no jump cannot leave a stale interval pending.
		m_IsAddInterval = false;

        // Any change returns true, including a drop from a lower charge set by SetChargeCount,
        // which is applied directly.
        if(old != m_DamageLevel) {
			//いきなり3から5になったら単体攻撃の挙動が怪しいので4に止める。
			if(m_DamageLevel - old > 1) {
				// A rise of more than one level advances by one now and schedules the next step.
				// From 0 to a charge of 120, levels 1, 2 and 3 appear 0.3 s apart.
				m_IsAddInterval = true;
				m_AddIntervalElapse = 0f;
				m_DamageLevel = old + 1;
			}
			
			return true;
        }
        return false;
    }

    /// <summary>
    /// bufの更新(他のアクターをバフもしくはデバフする)
    /// </summary>
    public void UpdateBuffer()
    {
        // Without buffer data from Initialize, firing applies no buffs.
        if (m_BufData == null)
        {
            return;
        }

		//id指定のBuffer処理.
		int id = appObjectUtil.ConvIndex(1, 0, appObject.Side.NONE, appObject.Type.NONE, 0);
		// The fixed id lets earlier buffs from this bomb be removed, so a new fire replaces them
		// instead of stacking.
		appTeamManager.localTeam.RemoveBuffer(id); //重複しないように一旦抹消.

		// Conditions are looked up by level - 1, so this needs level 1 or higher. Every returned
		// condition is applied under the same id.
		appConditionProcessor.ParamInfo[] conds = m_BufData.GetCondition(m_DamageLevel - 1);
		for (int i = 0, cnt = conds.Length; i < cnt; ++i)
		{
			appConditionProcessor.ParamInfo info = conds[i];
			appTeamManager.localTeam.Buffer(id, info);
		}
    }

	/// <summary>
	/// 発射後のHitStopタイマーのリセット.
	/// </summary>
	private void StartHitStop()
	{
		// Setting the elapsed time to 0 starts a stop that lasts the current m_HitStopTime.
		m_HitStopElapse = 0f;
	}

    private void ResetHitStop()
    {
        // Adding 1 puts the elapsed time beyond the stop length, so IsHitStop reports false.
        m_HitStopElapse = m_HitStopTime + 1;
    }

	/// <summary>
	/// 発射後のHitStop中か.
	/// </summary>
	private bool IsHitStop()
	{
		// The stop is active while the elapsed time is strictly below the current stop length.
		return m_HitStopElapse < m_HitStopTime;
	}

	/// <summary>
	/// 発射後のHitStopタイマー更新.
	/// </summary>
	private void UpdateHitStop()
	{
		// Advanced only from the FIRE branch while a stop is active.
		m_HitStopElapse += sysTimerManager.DeltaTime;
	}

    /// <summary>
    /// チャージ数を加算
    /// </summary>
    public void Add(int val)
    {
        // Charge only counts during CHARGE. After firing, Add is ignored.
        if(m_Phase != Phase.CHARGE) {
			return;
		}

		// The display is refreshed only when the level actually changes.
		m_ChargeCount += val;
		if(UpdateDamageLevel()) {
			UpdateBombDisp();
		}
    }

    /// <summary>
    /// 発射.
    /// </summary>
    public void Fire(float moveTime)
    {
        // A second Fire during FIRE is ignored. Any other phase, including END, goes through the
        // full firing sequence again.
        if (m_Phase == Phase.FIRE)
        {
            return;
        }
        appDebugMenu.LogWarning( "energy fire" );
        sysMonoSingleton<sysSecurityLog>.instance.AddEnergyBomb();

        // The target is searched for again on every fire.
        m_IsExistTarget = false;

        Vector3 distPos = Vector3.zero;
        // An area element marked high priority takes precedence over the boss.
        appStageSetting.AreaInfo area = appTeamManager.localTeam.stageSetting.GetCurrentArea();
        if (area != null)
        {
			appObjectElement element = area.FindElement(delegate(appObjectElement candidate) { return candidate.IsOption(appObjectElement.OPTION_BB_HIGH_PRIORITY); } );
            if (element != null)
            {
                distPos = element.GetPos();
                m_Dirc = distPos - this.finalPos;
                m_Dirc.Normalize();
                m_IsExistTarget = true;
            }
        }

        if (m_IsExistTarget == false)
        {
            // A boss is targeted only if damage hits on it are not disabled.
            appCharaElement bossElement = appTeamManager.localTeam.stageSetting.GetBossElementCurrent();
            // BBのキャラをターゲットにしない.
            if (bossElement != null && !bossElement.IsOption(appObjectElement.OPTION_DAMAGEHIT_DISABLE))
            {
                distPos = bossElement.GetPos();
                m_Dirc = distPos - this.finalPos;
                m_Dirc.Normalize();
                m_IsExistTarget = true;
            }
        }

        // With no target, a ray from 5 to 100 units along the current direction finds the floor
        // ahead.
        Vector3 prevPos = m_Offset + m_Dirc * 5f + m_WorldBasePos;
        Vector3 pos = m_Offset + m_Dirc * 100f + m_WorldBasePos;

        if (m_IsExistTarget)
        {
            // With a target, the ray drops straight down from 10 units above it, so the landing
            // point is the floor beneath the target.
            prevPos = distPos + Vector3.up * 10f;
            pos = prevPos + Vector3.down * 100f;
        }

        // If the ray hits nothing, GetHitFloorPos returns the ray's start point.
        m_DistIntersectionAtFire = GetHitFloorPos(prevPos, pos);

        //個別設定.
        Vector2 vecRes = m_DistIntersectionAtFire - this.finalPos;
        // Assigning to a Vector2 drops Z, so the distance and the new direction lie in the XY
        // plane and m_Dirc.z becomes 0.
        float distance = vecRes.magnitude;
        m_Dirc = vecRes.normalized;

        // moveTime must be positive for a finite cap. Since speed starts at m_Speed and
        // accelerates up to the cap, the flight takes at least moveTime.
        MAX_SPEED = distance / moveTime;

        ChangePhase(Phase.FIRE);

        // The projectile is created after the phase change, using the current finalPos and damage
        // level.
        CreateProjectile();

        for (int i = 0; i < EFFECT_NUM; i++)
        {
            // Entries can be null when the effect or its blur child was not found.
            if (m_BlurParticles[i] != null)
            {
                m_BlurParticles[i].simulationSpace = ParticleSystemSimulationSpace.World;
            }
        }

        appEffectFactory.Create("Eff_genki_shoot", this.finalPos);

        if (m_TargetEffect != null)
        {

            m_TargetEffect.DrawDisable();
            m_TargetEffect.UpdateDisp();
            m_TargetEffect.Stop();
            m_TargetEffect = null;
        }
        // Any previous markers are stopped and dropped before new ones are created, so repeated
        // fires leave only one pair.
        m_TargetEffect = appEffectFactory.Create("Eff_genki_target", m_DistIntersectionAtFire);

        if (m_TargetLoopEffect != null)
        {
            m_TargetLoopEffect.DrawDisable();
            m_TargetLoopEffect.UpdateDisp();
            m_TargetLoopEffect.Stop();
            m_TargetLoopEffect = null;
        }
        m_TargetLoopEffect = appEffectFactory.Create("Eff_genki_target_loop", m_DistIntersectionAtFire);

        sysFlash.RequestParams param = new sysFlash.RequestParams();
        param.id = "test";
        param.color = Color.white;
        param.alpha = 1;
        param.alphaMax = 1;
        param.time = 0.5f;
        sysFlash.RequestFlash(param);

        // The buffs for the level at firing time are applied once per fire.
        UpdateBuffer();
        appSoundManager.instance.PlaySE("genkiFall");
        appSoundManager.instance.PlaySE("lightMgcAtkL");
        // Other receivers are told the team index, start base position, landing point and level so
        // they can reproduce the shot.
        appBattleEvent.instance.EnergyBombFire(appBattleEvent.ReceiverGroup.OTHERS, appTeamManager.localTeam.GetIndex(), m_WorldBasePos, m_DistIntersectionAtFire, m_DamageLevel);
    }

    /// <summary>
    /// 複数回発射.
    /// </summary>
	public void FireMulti(float moveTime, Vector2 basePos, Vector2 distPos)
    {
        // Only a repeat call during FIRE_MULTI is ignored.
        if (m_Phase == Phase.FIRE_MULTI)
        {
            return;
        }
        appDebugMenu.LogWarning( "energy fire multi" );

        // distPos is 2D, so its Z is set to the bomb's depth.
        Vector3 pos = distPos;
        pos.z = finalPos.z;

        // The base position is refreshed here only to get the correct Z depth. X and Y are
        // replaced by basePos just below.
        UpdateWorldBasePos();

        float setTime = 5f; // 5秒で撃ち切るモードの固定化.
        Vector3 tmpCamPos = m_WorldBasePos;

        m_WorldBasePos = basePos;
        m_WorldBasePos.z = tmpCamPos.z;
        // The offset is reset so the flight starts exactly at basePos.
        m_Offset = Vector2.zero;

        // 軌道計算.
        Vector3 prevPos = m_WorldBasePos;
        // The ray ends 10 units (setTime * 2) past distPos along the current m_Dirc, which this
        // method does not recompute.
        Vector3 tmpPos = pos + m_Dirc * (setTime * 2f);
        tmpPos.z = m_WorldBasePos.z;
        // The landing point for the markers comes from a ray starting at the new base.
        m_DistIntersectionAtFire = GetHitFloorPos(prevPos, tmpPos);

        // The cap comes from the fixed 5 and not from the distance, e.g. a moveTime of 0.5 gives a
        // speed of 10.
        MAX_SPEED = setTime / moveTime;

        ChangePhase(Phase.FIRE_MULTI);

        // This flag makes UpdateTransform start its marker ray at the base instead of 5 units
        // ahead.
        m_IsFireMulti = true;

        // プロジェクトタイル生成.
        CreateProjectile();

        // Switched to World simulation so the blur leaves a trail, the same as in Fire.
        for (int i = 0; i < EFFECT_NUM; i++)
        {
            if (m_BlurParticles[i] != null)
            {
                m_BlurParticles[i].simulationSpace = ParticleSystemSimulationSpace.World;
            }
        }

        Vector3 prePos = this.finalPos;
        sysEffect fireEff = appEffectFactory.Create("Eff_genki_shoot", prePos);
        if (fireEff != null)
        {
            // Unlike Fire, the shoot, target and loop effects are switched out of render-depth
            // mode.
            fireEff.SetRenderDepthMode(false);
        }

        if (m_TargetEffect != null)
        {

            m_TargetEffect.DrawDisable();
            m_TargetEffect.UpdateDisp();
            m_TargetEffect.Stop();
            m_TargetEffect = null;
        }

        // The markers sit at the landing point, drawn at the bomb's depth.
        prePos = m_DistIntersectionAtFire;
        prePos.z = finalPos.z;
        m_TargetEffect = appEffectFactory.Create("Eff_genki_target", prePos);
        if (m_TargetEffect != null)
        {
            m_TargetEffect.SetRenderDepthMode(false);
        }

        if (m_TargetLoopEffect != null)
        {
            m_TargetLoopEffect.DrawDisable();
            m_TargetLoopEffect.SetRenderDepthMode(false);
            m_TargetLoopEffect.UpdateDisp();
            m_TargetLoopEffect.Stop();
            m_TargetLoopEffect = null;
        }
        m_TargetLoopEffect = appEffectFactory.Create("Eff_genki_target_loop", prePos);
        if (m_TargetLoopEffect != null)
        {
            m_TargetLoopEffect.SetRenderDepthMode(false);
        }

        appSoundManager.instance.PlaySE("genkiFall");
        appSoundManager.instance.PlaySE("lightMgcAtkL");
    }

    /// <summary>
    /// 床に当たったときの処理.
    /// </summary>
    protected void OnHitFloor()
    {
        // On a floor hit the projectile is asked to enter its outer state and deals full damage.
        // With the default table at level 3 that is 18000, instead of the in-flight 9000 or less.
        if (m_Projectile != null)
        {
            m_Projectile.RequestOuter();
			m_Projectile.SetDamageMarginPow(m_DamagePow, m_DamagePow);
        }
        // The visible bomb is hidden while the projectile finishes. This needs the core object
        // from Initialize.
        m_CoreObject.SetActive(false);
        foreach (sysEffect effect in m_Effects)
        {
            if (effect != null)
            {
                effect.DrawDisable();
            }
        }
        appSoundManager.instance.PlaySE("genkiHitExplo");
    }

    /// <summary>
    /// プロジェクトタイルの生成.
    /// </summary>
    private void CreateProjectile()
    {
        Vector3 pos = this.finalPos;
        // The projectile is created with Z 0. Update moves it to finalPos afterwards.
        pos.z = 0;
        m_Projectile = appProjectileManager.instance.CreateProjectile(
            m_ObjectLayer,
            appTeamManager.localPlayer.GetLeaderMember().GetObject(),
            pos,
			pos,
            m_ProjectileId);

		// When creation fails, the damage values stay as they were and the bomb still flies.
		if (m_Projectile != null) {
			//設定
			m_DamagePow = DAMAGE_VALUE_TBL[m_DamageLevel - 1];
			// In flight the projectile deals half of the level's damage. OnHitFloor restores the
			// full value.
			m_MoveDamagePow = m_DamagePow * 0.5f;
			m_Projectile.SetDamageMarginPow(m_MoveDamagePow, m_MoveDamagePow);
			m_Projectile.SetDamageMarginRate(m_DamageRate);
			// Each object can be hit up to level times, so a level 3 bomb can hit one target three
			// times.
			m_Projectile.SetHitCountPerObject(m_DamageLevel, 0.5f);
			m_Projectile.SetAttackAttribute(m_LeaderAttr);

			// 当たり判定の補正
			float[] SPHERE_PER_TBL = new float[] { 0.17f, 0.35f, 1f, 0.85f, 1.85f };
			// Same clamp as UpdateBombDisp, so levels above the table length reuse the last size.
			int idx = m_DamageLevel - 1;
			if (idx >= SPHERE_PER_TBL.Length) {
				idx = SPHERE_PER_TBL.Length - 1;
			}
			// Level 3 gives a sphere size of 2 and level 5 gives 3.7.
			m_Projectile.SetSphereHitSize(SPHERE_PER_TBL[idx] * 2f);
		}
    }

    /// <summary>
    /// フェーズ移行.
    /// </summary>
    private void ChangePhase(Phase phase)
    {
        // Requesting the current phase keeps the elapsed time running instead of resetting it.
        if (m_Phase != phase)
        {
            m_Phase = phase;
            m_PhaseElapse = 0f;
        }
    }

    /// <summary>
    /// シェイク数の設定.
    /// </summary>
    public void SetShakedCount(int count)
    {
        // Stores the count in m_ShakedCount.
        m_ShakedCount = count;
    }

    /// <summary>
    /// ヒットチェック.
    /// </summary>
    protected bool IsHitFloor(Vector3 prevPos, Vector3 pos)
    {
        // The positions passed in are offsets and are turned into world positions below. Without a
        // hit controller this always reports no hit.
        if (m_ObjectLayer.hitController != null)
        {
            // ワールド座標にオフセット.
            Vector3 worldOffset = m_WorldBasePos;

            // ヒットチェック.
            Vector3 prePosWorld = prevPos + worldOffset;
            Vector3 posWorld = pos + worldOffset;
            Vector3 dirc = (posWorld - prePosWorld).normalized;
            // Moving the start back 2 units against the direction catches a floor the previous
            // step ended exactly on. If the two positions are equal, the direction is zero and
            // nothing moves.
            prePosWorld += (dirc * -2);
            sysHitObject[] garbages = new sysHitObject[2];
            // Only the hit count is used here. At most two results fit in the buffer.
            int hitNum = m_ObjectLayer.hitController.GeoHitCheckFloors(sysHitObject.Category.PROJECTILE, sysHitObject.Category.STAGE,  prePosWorld,  posWorld, ref garbages); // ある程度戻して判定する.
            if (hitNum > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// ヒットした交差位置.
    /// </summary>
    protected Vector3 GetHitFloorPos(Vector3 prevPos, Vector3 pos)
    {
        // Unlike IsHitFloor, both points are already world positions.
        if (m_ObjectLayer != null && m_ObjectLayer.hitController != null)
        {
            // ヒットチェック.
            Vector3 prePosWorld = prevPos;
            Vector3 posWorld = pos;
            sysHitObject[] garbages = new sysHitObject[2];
            int hitNum = m_ObjectLayer.hitController.GeoHitCheckFloors(sysHitObject.Category.PROJECTILE, sysHitObject.Category.STAGE, prePosWorld, posWorld, ref garbages);
            if (hitNum > 0)
            {
                // The first stored result gives the landing point.
                return garbages[0].result.intersection;
            }
        }
        // With no floor on the segment, the segment's start point is returned as the landing
        // point.
        return prevPos;
    }

    /// <summary>
    /// チャージ内容を開発用に任意で設定.
    /// </summary>
    public void SetChargeCount(int count) {
        // Unlike Add, this works in any phase, and the display follows the same stepping rules.
        m_ChargeCount = count;
        if(UpdateDamageLevel()) {
            UpdateBombDisp();
        }
    }

    /// <summary>
    /// 任意のレベルに設定.
    /// </summary>
    public void SetLevel(int level) {
        // Levels are 1-based, from 1 to the table length. A jump of more than one level still
        // appears in 0.3 s steps.
        SetChargeCount(DAMAGE_LV_TBL[level-1]);
    }

    /// <summary>
    /// レベルMAXに設定.
    /// </summary>
    public void SetLevelMax() {
        // Sets the charge to the last threshold, which reaches the top level after the interval
        // steps.
        SetChargeCount(DAMAGE_LV_TBL[DAMAGE_LV_TBL.Length-1]);
    }

    /// <summary>
    /// モード設定.
    /// </summary>
    public void StartDirectionMode() {
    }

    /// <summary>
    /// カメラのYの初期座標.
    /// </summary>
    public void RegistCameraPos(float tmpOffsetY) {
        // Used by UpdateWorldBasePos in UseOffset and AlwaysUpdate modes as the Y offset added to
        // the camera's Y.
        m_TmpOffsetY = tmpOffsetY;
    }

}
