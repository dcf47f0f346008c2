/*
 * Holds a boss's three gauges (anger, berserk and dizzy) and four camera setting sets, on top of
 * the general character element. Setup picks each gauge's starting value at random between its
 * configured first-min and first-max. The Update methods then raise anger and berserk over time
 * while the owning boss has sync action, and let dizzy decay while it is below its max. Damage
 * feeds berserk and dizzy only while the owner's state allows it. The Activate methods force a
 * gauge to full and raise a request flag that stays up until a reset clears it. WorkEncode and
 * WorkDecode carry the configuration, camera sets included, through JSON under matching keys.
 */
using System;
using System.Collections;
using UnityEngine;

// ボスキャラ要素
public class appBossElement : appCharaElement
{
    public string bossAiText     { get { return m_BossAiText; }     set { m_BossAiText = value; } }
    public float angerFirstMin   { get { return m_AngerFirstMin; }  set { m_AngerFirstMin = value; } }
    public float angerFirstMax   { get { return m_AngerFirstMax; }  set { m_AngerFirstMax = value; } }
    public float angerMax        { get { return m_AngerMax; }       set { m_AngerMax = value; } }

    /// <summary>
    /// Read-only from outside: set only by SetAngerValueActivate and cleared only by
    /// ResetAngerFlagOnly.
    /// </summary>
    public bool isAngerRequested { get{ return m_IsAngerRequested; } }

    public float berserkFirstMin       { get { return m_BerserkFirstMin; }       set { m_BerserkFirstMin = value; } }
    public float berserkFirstMax       { get { return m_BerserkFirstMax; }       set { m_BerserkFirstMax = value; } }
    public float addBerserkPerSec      { get { return m_AddBerserkPerSec;}       set { m_AddBerserkPerSec = value; } }
    public float addBerserkValueOnDamage{ get { return m_AddBerserkValueOnDamage; } set { m_AddBerserkValueOnDamage = value; } }
    public float berserkMax            { get { return m_BerserkMax; }            set { m_BerserkMax = value; } }
    /// <summary>
    /// Set only by SetBerserkValueActivate and cleared by ResetBerserkValues or
    /// ResetBerserkFlagOnly.
    /// </summary>
    public bool isBerserkRequested     { get{ return m_IsBerserkRequested; } }
    public Vector3 BerserkEffectOffset { get { return m_BerserkEffectOffset; } set { m_BerserkEffectOffset = value; } }

    public float dizzyFirstMin   { get { return m_DizzyFirstMin; }  set { m_DizzyFirstMin = value; } }
    public float dizzyFirstMax   { get { return m_DizzyFirstMax; }  set { m_DizzyFirstMax = value; } }
    public float dizzyMax        { get { return m_DizzyMax; }       set { m_DizzyMax = value; } }

    /// <summary>
    /// Kept as a float although it is a count; WorkDecode turns a stored 0 into 3.
    /// </summary>
    public float dizzyLoopCount  { get { return m_DizzyLoopCount; }       set { m_DizzyLoopCount = value; } }
    public bool isDizzyRequested { get{ return m_IsDizzyRequested; } }
    /// <summary>
    /// Raised by SetAngerValueIfBigger on every call, whether or not the anger value changed.
    /// </summary>
    public bool isStartRequested { get; set; }                                                              // スタート要求
    
    // ステージカメラ設定
    public StageCameraBossParam CameraParamFocus    { get { return m_CameraParamFocus; }    set { m_CameraParamFocus = value; } }      //　ボスの上に来た時のカメラの情報
    public StageCameraBossParam CameraParamDizzy    { get { return m_CameraParamDizzy; }    set { m_CameraParamDizzy = value; } }      // ダウン状態の時のカメラ情報
    public StageCameraBossParam CameraParamAnger   { get { return m_CameraParamAnger; }    set { m_CameraParamAnger = value; } }     // 怒り状態になったときのカメラ情報
    public StageCameraBossParam CameraParamBerserk { get { return m_CameraParamBerserk; } set { m_CameraParamBerserk = value; } }   // 鬼人化した際のカメラ情報

    // 怒り値の開始値
    protected float m_AngerFirstMin = 0.0f;
    protected float m_AngerFirstMax = 0.0f;

    // 怒り状態要求フラグ
    protected bool m_IsAngerRequested = false;

    // ボスAI
    protected string m_BossAiText = string.Empty;

    // 怒り値毎秒増加量
    protected float m_AddAngerPerSec = 1.0f;

    // 怒り値最大値
    protected float m_AngerMax = 100.0f;

    protected float m_BerserkValue           = 0.0f;                // 鬼人ゲージ現在値
    protected float m_AddBerserkPerSec       = 1.0f;                // 鬼人ゲージ毎秒増加量
    protected float m_BerserkFirstMin        = 0.0f;                // "姿色が変わる"の開始値
    protected float m_BerserkFirstMax        = 0.0f;                // "姿色が変わる"の開始値
    /// <summary>
    /// Scales the percent of max life taken per hit: 500 damage on 10000 max life at 1.0 adds 5
    /// points.
    /// </summary>
    protected float m_AddBerserkValueOnDamage= 1.0f;                // 被ダメージ時ゲージ増加割合
    protected float m_BerserkMax             = 100.0f;              // 鬼人ゲージ最大値
    protected bool  m_IsBerserkRequested     = false;               // フラグです。これが立つと、姿が変える演出や動作をトリガーします。1回しか立ちません
    protected Vector3 m_BerserkEffectOffset  = Vector3.zero;        // オフセット

    /// <summary>
    /// The dizzy gauge itself; damage raises it, and UpdateDizzyValue pulls it back toward 0 while
    /// it is below m_DizzyMax.
    /// </summary>
    protected float m_DizzyValue = 0.0f;                            // 時間で変動する動作用値の現在値
    protected float m_DizzyAddRate = 1.0f;                              // 被ダメージ量に乗算する割合
    /// <summary>
    /// Per-second decay: a gauge at 50 needs 500 seconds of DeltaTime to reach 0.
    /// </summary>
    protected float m_DizzyDecay = 0.1f;                                // 減少
    protected float m_DizzyFirstMin     = 0.0f;                         // 時間で変動する動作用値の開始値
    /// <summary>
    /// With the defaults, the starting roll (0 to 90) always falls below the max of 120, so no boss
    /// starts dizzy.
    /// </summary>
    protected float m_DizzyFirstMax     = 90.0f;                        // 時間で変動する動作用値の開始値
    protected float m_DizzyMax          = 120.0f;                       // 動作用値のMax値
    protected float m_DizzyLoopCount    = 3.0f;                         // 怒り時間中動作ループ回数
    protected bool  m_IsDizzyRequested  = false;                            // 動作用フラグ

    // カメラ制御用パラメータ
    private StageCameraBossParam m_CameraParamFocus = new StageCameraBossParam();
    private StageCameraBossParam m_CameraParamDizzy = new StageCameraBossParam();
    private StageCameraBossParam m_CameraParamAnger = new StageCameraBossParam();
    private StageCameraBossParam m_CameraParamBerserk = new StageCameraBossParam();

    /// <summary>
    /// A mutable bag of camera settings; Encode and both Decode overloads use the same key names,
    /// so encoded output reads back with the same values.
    /// </summary>
    public class StageCameraBossParam
    {
        public const float DEFINE_OFFSET_X = 0.0f;
        public const float DEFINE_OFFSET_Y = 0.0f;
        public const float DEFINE_OFFSET_Z = 0.0f;
        public const float DEFINE_DISTANCE = 200.0f;
        public const float DEFINE_WAITTIME = 0.0f;
        public const float DEFINE_MOVETIME = 1.0f;
        public const float DEFINE_FOCUSTIME = 0.0f;

        public bool IsDisable = true;
        /// <summary>
        /// A public Vector3 field rather than a property, so Decode can assign x, y and z in place.
        /// </summary>
        public Vector3 TargetOffset = new Vector3( DEFINE_OFFSET_X, DEFINE_OFFSET_Y, DEFINE_OFFSET_Z );
        public bool IsAbsolute;
        public float Distance = DEFINE_DISTANCE;
        public float WaitTime = DEFINE_WAITTIME;
        public float MoveTime = DEFINE_MOVETIME;
        public float FocusTime = DEFINE_FOCUSTIME;


        /// <summary>
        /// Reset writes the same values the field initialisers already set; IsAbsolute ends up
        /// false.
        /// </summary>
        public StageCameraBossParam()
        {
            Reset();
        }

        public StageCameraBossParam( bool isDisable, Vector3 targetOffset, bool isAbsolute, float distance, float waitTime, float moveTime, float focusTime )
        {
            IsDisable = isDisable;
            TargetOffset = targetOffset;
            IsAbsolute = isAbsolute;
            Distance = distance;
            WaitTime = waitTime;
            MoveTime = moveTime;
            FocusTime = focusTime;
        }

        public void Reset(  )
        {
            IsDisable = true;
            TargetOffset = new Vector3( DEFINE_OFFSET_X, DEFINE_OFFSET_Y, DEFINE_OFFSET_Z );
            IsAbsolute = false;
            Distance = DEFINE_DISTANCE;
            WaitTime = DEFINE_WAITTIME;
            MoveTime = DEFINE_MOVETIME;
            FocusTime = DEFINE_FOCUSTIME;

        }

        /// <summary>
        /// Vector3 is a struct, so TargetOffset is copied by value and the two objects share no
        /// state; param must be non-null.
        /// </summary>
        public void Copy( StageCameraBossParam param )
        {
            IsDisable = param.IsDisable;
            TargetOffset = param.TargetOffset;
            IsAbsolute = param.IsAbsolute;
            Distance = param.Distance;
            WaitTime = param.WaitTime;
            MoveTime = param.MoveTime;
            FocusTime = param.FocusTime;
        }

        /// <summary>
        /// 書き出し
        /// </summary>
        public sysJson Encode()
        {
            sysJson json = new sysJson( sysJson.Type.OBJECT );
            json.AddField( "isDisable" , IsDisable );
            json.AddField( "offsetX" , TargetOffset.x );
            json.AddField( "offsetY" , TargetOffset.y );
            json.AddField( "offsetZ" , TargetOffset.z );
            json.AddField( "isAbsolute" , IsAbsolute );
            json.AddField( "distance" , Distance );
            json.AddField( "waitTime" , WaitTime );
            json.AddField( "moveTime" , MoveTime );
            json.AddField( "focusTime" , FocusTime );
            return json;
        }

        /// <summary>
        /// 読み込み
        /// </summary>
        public void Decode( sysJson json )
        {
            // A null json leaves every field as it was; otherwise each key is read with its
            // DEFINE_ constant (or true or false) passed as the fallback.
            if ( json != null )
            {
                IsDisable = json.GetFieldBool( "isDisable", true );

                TargetOffset.x = json.GetFieldFloat( "offsetX", DEFINE_OFFSET_X );
                TargetOffset.y = json.GetFieldFloat( "offsetY", DEFINE_OFFSET_Y );
                TargetOffset.z = json.GetFieldFloat( "offsetZ", DEFINE_OFFSET_Z );

                IsAbsolute = json.GetFieldBool( "isAbsolute",false );
                Distance = json.GetFieldFloat( "distance",DEFINE_DISTANCE );
                WaitTime = json.GetFieldFloat( "waitTime",DEFINE_WAITTIME );
                MoveTime = json.GetFieldFloat( "moveTime",DEFINE_MOVETIME );
                FocusTime = json.GetFieldFloat( "focusTime",DEFINE_FOCUSTIME );
            }
        }

        /// <summary>
        /// Same keys and fallbacks as the sysJson overload, for dictionaries that come from
        /// MiniJSON; WorkDecode uses this one.
        /// </summary>
        public void Decode( IDictionary json )
        {
            if ( json != null )
            {
                IsDisable = MiniJSONUtil.GetSafeBool( json, "isDisable", true );

                TargetOffset.x = MiniJSONUtil.GetSafeFloat( json, "offsetX", DEFINE_OFFSET_X );
                TargetOffset.y = MiniJSONUtil.GetSafeFloat( json, "offsetY", DEFINE_OFFSET_Y );
                TargetOffset.z = MiniJSONUtil.GetSafeFloat( json, "offsetZ", DEFINE_OFFSET_Z );

                IsAbsolute = MiniJSONUtil.GetSafeBool( json, "isAbsolute", false );
                Distance = MiniJSONUtil.GetSafeFloat( json, "distance", DEFINE_DISTANCE );
                WaitTime = MiniJSONUtil.GetSafeFloat( json, "waitTime", DEFINE_WAITTIME );
                MoveTime = MiniJSONUtil.GetSafeFloat( json, "moveTime", DEFINE_MOVETIME );
                FocusTime = MiniJSONUtil.GetSafeFloat( json, "focusTime", DEFINE_FOCUSTIME );
            }
        }
    }

    // コンストラクタ.
    public appBossElement(appCharaParam.Data data) : base(data)
    {
    }

    // 初期化
    public override void Initialize(string localGuid, appObjectLayer objectLayer, appObject.Side side, int lv, string id)
    {
        base.Initialize(localGuid, objectLayer, side, lv, id);
    }

    // セットアップ
    public override void Setup(appStageSetting.AreaInfo areaInfo)
    {
        base.Setup(areaInfo);
        
        // Runs after base.Setup has resolved the parameters; each gauge is rolled independently,
        // so min 10 and max 20 gives anger a value from 10 to 20.
        m_AngerValue = UnityEngine.Random.Range(m_AngerFirstMin, m_AngerFirstMax);
        m_BerserkValue = UnityEngine.Random.Range(m_BerserkFirstMin, m_BerserkFirstMax);
        m_DizzyValue = UnityEngine.Random.Range(m_DizzyFirstMin, m_DizzyFirstMax);
    }

    // 解放
    public override void Release()
    {
    }

    // インスタンス設定
    public override appObject Instantiate(bool ctrl)
    {
        return base.Instantiate(ctrl);
    }

    // ワークをエンコードする
    public override sysJson WorkEncode()
    {
        // Only configuration is written: the current gauge values, the request flags and
        // m_AddAngerPerSec are not saved.
        sysJson json = base.WorkEncode();
        
        json.AddField( "bossai", m_BossAiText );
        json.AddField( "angFirstMin", m_AngerFirstMin );
        json.AddField( "angFirstMax", m_AngerFirstMax );
        json.AddField( "angMax", m_AngerMax );
        json.AddField( "berserkFirstMin", m_BerserkFirstMin );
        json.AddField( "berserkFirstMax", m_BerserkFirstMax );
        json.AddField( "addBerserkPerSec", m_AddBerserkPerSec );
        json.AddField( "addBerserkValueOnDamage", m_AddBerserkValueOnDamage );
        json.AddField( "berserkMax", m_BerserkMax );
        json.AddField( "berserkEffectOffset", m_BerserkEffectOffset );
        json.AddField( "dizFirstMin", m_DizzyFirstMin );
        json.AddField( "dizFirstMax", m_DizzyFirstMax );
        json.AddField( "dizMax", m_DizzyMax );
        json.AddField( "dizLoopCount", m_DizzyLoopCount );
        json.AddField( "cameraParamFocus", m_CameraParamFocus.Encode() );
        json.AddField( "cameraParamDizzy", m_CameraParamDizzy.Encode() );
        json.AddField( "cameraParamAnger", m_CameraParamAnger.Encode() );
        json.AddField( "cameraParamBerserk", m_CameraParamBerserk.Encode() );

        return json;
    }

    // ワークをデコードする
    public override void WorkDecode(IDictionary json)
    {
        // Empty or missing data returns before base.WorkDecode too, leaving every field, inherited
        // ones included, untouched.
        if (json == null || json.Count == 0)
        {
            return;
        }

        base.WorkDecode(json);
        m_BossAiText = MiniJSONUtil.GetSafeString( json, "bossai" );
        // The anger and dizzy keys are read without an explicit fallback, while the berserk keys
        // pass fallbacks equal to their field defaults.
        m_AngerFirstMin = MiniJSONUtil.GetSafeFloat( json, "angFirstMin" );
        m_AngerFirstMax = MiniJSONUtil.GetSafeFloat( json, "angFirstMax" );
        m_AngerMax = MiniJSONUtil.GetSafeFloat( json, "angMax" );
        m_BerserkFirstMin = MiniJSONUtil.GetSafeFloat( json, "berserkFirstMin", 0.0f );
        m_BerserkFirstMax = MiniJSONUtil.GetSafeFloat( json, "berserkFirstMax", 0.0f );
        m_AddBerserkPerSec = MiniJSONUtil.GetSafeFloat( json, "addBerserkPerSec", 1.0f );
        m_AddBerserkValueOnDamage = MiniJSONUtil.GetSafeFloat( json, "addBerserkValueOnDamage", 1.0f );
        m_BerserkMax = MiniJSONUtil.GetSafeFloat( json, "berserkMax", 100.0f );
        m_BerserkEffectOffset = MiniJSONUtil.GetSafeVector3( json, "berserkEffectOffset", Vector3.zero );
        m_DizzyFirstMin = MiniJSONUtil.GetSafeFloat( json, "dizFirstMin" );
        m_DizzyFirstMax = MiniJSONUtil.GetSafeFloat( json, "dizFirstMax" );
        m_DizzyMax = MiniJSONUtil.GetSafeFloat( json, "dizMax" );
        m_DizzyLoopCount = MiniJSONUtil.GetSafeFloat( json, "dizLoopCount" );
        // Zero is treated as unset and replaced with the field default of 3; any other value,
        // negative included, is kept.
        if ( m_DizzyLoopCount == 0.0f ) 
        {
            m_DizzyLoopCount = 3.0f;
        }
        // Each camera set is decoded in place into the existing instance; if the lookup gives
        // null, Decode leaves that set as it was.
        m_CameraParamFocus.Decode( MiniJSONUtil.GetDictionary( json, "cameraParamFocus" ) );
        m_CameraParamDizzy.Decode( MiniJSONUtil.GetDictionary( json, "cameraParamDizzy" ) );
        m_CameraParamAnger.Decode( MiniJSONUtil.GetDictionary( json, "cameraParamAnger" ) );
        m_CameraParamBerserk.Decode( MiniJSONUtil.GetDictionary( json, "cameraParamBerserk" ) );
    }

    // 攻撃判定の種類を取得
    public override sysHitObject.Category GetHitCategoryAttack()
    {
        // Fixed to enemy categories whatever the side; the base class chooses by isAlly.
        return sysHitObject.Category.ENEMY_ATTACK;
    }

    // 攻撃判定のマスク設定を取得
    public override sysHitObject.Category[] GetHitMaskAttack()
    {
        return new sysHitObject.Category[] 
        {
            sysHitObject.Category.PLAYER_DAMAGE,
        };
    }

    // ダメージ判定の種類を取得
    public override sysHitObject.Category GetHitCategoryDamage()
    {
        // The damage box is always ENEMY_DAMAGE and, by the mask below, is hit only by
        // PLAYER_ATTACK.
        return sysHitObject.Category.ENEMY_DAMAGE;
    }

    // ダメージ判定のマスク設定を取得
    public override sysHitObject.Category[] GetHitMaskDamage()
    {
        return new sysHitObject.Category[] 
        {
            sysHitObject.Category.PLAYER_ATTACK,
        };
    }

    // 押し合い判定の種類を取得
    public override sysHitObject.Category GetHitCategoryBody()
    {
        return sysHitObject.Category.ENEMY_BODY;
    }

    // レベルを取得
    public override int GetTotalLevel()
    {
        // Adds the quest's boss bonus instead of the base class's road bonus: level 10 with a
        // bonus of 5 gives 15. Setup uses this to choose the parameter row.
        if (appCommon.instance.battleInfo.questData != null)
        {
            return (int)m_Level + appCommon.instance.battleInfo.questData.GetBossAddLv();
        }

        return (int)m_Level;
    }

    // 属するタイプを取得
    public override Type GetClassType()
    {
        // Always resolves to the boss class, even when the character type says otherwise.
        return m_Data.GetClassType(typeof(appCharaBoss));
    }

    public override bool IsAngerMax()
    {
        // Compares against the m_AngerMax field (from WorkDecode or SetAngerValueParam), not the
        // level parameter that the base class uses.
        return m_AngerValue >= m_AngerMax;
    }

    /////////////

    // 鬼人化
    // 姿が変わり、動作、キャラ情報が変わる
    // 現在値を動的に操る

    public bool IsBerserkMax()
    {
        // True from the value equal to the max upward, so SetBerserkValueActivate, which sets
        // exactly m_BerserkMax, satisfies it.
        return m_BerserkValue >= m_BerserkMax;
    }

    // 現在値判定が可能か
    public bool IsDizzyMax()
    {
        return m_DizzyValue >= m_DizzyMax;
    }

    /////////////////////////////////////////////////////

    // 怒り関連設定

    // 怒り値を直接設定
    public void SetAngerValueParam(float init, float addPerSec, float max)
    {
        m_AngerValue = init;
        m_AddAngerPerSec = addPerSec;
        m_AngerMax = max;
    }

    // 怒り値のリセット(数値のみ)
    public void ResetAngerValueOnly()
    {
        m_AngerValue = 0;
    }

    // 怒り値リセット
    public void ResetAngerFlagOnly()
    {
        m_IsAngerRequested = false;
    }

    // 現在値判定
    public void SetAngerValueIfBigger(float val)
    {
        // Only raises the value: at 40, a call with 30 keeps 40, and a call with 55 sets 55.
        if (m_AngerValue < val)
        {
            m_AngerValue = val;
        }
        isStartRequested = true;
    }

    // 怒り値更新
    public void UpdateAngerValue()
    {
        // Anger grows only when the owner is an appCharaBoss with hasSyncAction; at a DeltaTime of
        // 0.5 and a rate of 1 it gains 0.5. Nothing here caps it at m_AngerMax.
        appCharaBoss owner = m_Owner as appCharaBoss;
        if (owner != null && owner.hasSyncAction)
        {
            m_AngerValue += sysTimerManager.DeltaTime * m_AddAngerPerSec;
        }
    }

    // 怒り実行判定
    public void SetAngerValueActivate()
    {
        // One-shot: once requested, later calls change nothing until ResetAngerFlagOnly runs.
        if (!m_IsAngerRequested)
        {
            m_AngerValue = m_AngerMax;
            m_IsAngerRequested = true;
        }
    }

    /////////////////////////////////////////////////////////

    // 形状変更値情報リセット
    public void ResetBerserkValues()
    {
        // Rerolls the starting value from the same range Setup uses and clears the request, so
        // berserk can trigger again.
        m_BerserkValue = UnityEngine.Random.Range(m_BerserkFirstMin, m_BerserkFirstMax);
        m_IsBerserkRequested = false;
    }

    /// <summary>
    /// Berserk現在値のリセット(数値のみ)
    /// </summary>
    public void ResetBerserkValueOnly()
    {
        m_BerserkValue = UnityEngine.Random.Range(m_BerserkFirstMin, m_BerserkFirstMax);
    }

    // Berserkリセット
    public void ResetBerserkFlagOnly()
    {
        m_IsBerserkRequested = false;
    }

    // 現在値判定
    public void SetBerserkValueIfBigger(float val)
    {
        if (m_BerserkValue < val)
        {
            m_BerserkValue = val;
        }
    }

    // Berserk更新
    public void UpdateBerserkValue()
    {
        // Same owner gate as UpdateAngerValue, and it is also not capped at m_BerserkMax.
        appCharaBoss owner = m_Owner as appCharaBoss;
        if (owner != null && owner.hasSyncAction)
        {
            m_BerserkValue += sysTimerManager.DeltaTime * m_AddBerserkPerSec;
        }
    }

    // 被ダメージによるゲージ加算
    public void AddBerserkValueOnDamage(float damage, bool isWeak)
    {
        // 怒り状態ならば行わない
        appCharaBoss boss = m_Owner as appCharaBoss;
        // Damage counts only while the owner is a boss that is not angry, not dizzy and not
        // already berserk, and the element lacks OPTION_NOT_BOSS.
        if ( ( boss != null ) &&
             ( !boss.isAnger ) &&
             ( !IsOption( appObjectElement.OPTION_NOT_BOSS )) &&
             ( !boss.condition.HasType( appCondition.Type.DIZZY ) ) &&
             ( !boss.condition.HasType( appCondition.Type.BERSERK ) ) )
        {
            // Gain is the percent of max life dealt times the rate: 2000 damage on 40000 life at
            // 1.0 adds 5.
            m_BerserkValue += ( damage / GetLifeMax() ) * 100.0f * m_AddBerserkValueOnDamage;
        }
    }
    
    // Berserk実行判定
    public void SetBerserkValueActivate()
    {
        if (!m_IsBerserkRequested)
        {
            // Jumps straight to the max so IsBerserkMax reports true at once; a second call while
            // the flag is up changes nothing.
            m_BerserkValue = m_BerserkMax;
            m_IsBerserkRequested = true;
        }
    }

    /////////////////////////////////////////////////////////

    // Dizzy値を直接設定
    public void SetDizzyValueParam(float init, float max)
    {
        m_DizzyValue = init;
        m_DizzyMax = max;
    }

    // Dizzy値のリセット
    public void ResetDizzyValue()
    {
        // Clears both the gauge and the request flag; SetDizzyValue0 clears only the value.
        m_DizzyValue = 0;
        m_IsDizzyRequested = false;
    }

    // Dizzy値更新
    public void UpdateDizzyValue()
    {
        // Decay runs only below the max, so a gauge at or above m_DizzyMax stays there until
        // something resets it. At 50, one second takes it to 49.9; the floor is 0.
        if (m_DizzyValue < m_DizzyMax)
        {
            m_DizzyValue -= sysTimerManager.DeltaTime * m_DizzyDecay;
            if (m_DizzyValue < 0)
            {
                m_DizzyValue = 0;
            }
        }
    }
    
    // Dizzy実行判定
    public void SetDizzyValueActivate()
    {
        // Setting max + 10 keeps IsDizzyMax true and stops the decay; unlike SetDizzyValueFull,
        // this raises the request flag and checks only OPTION_NOT_BOSS.
        if (!IsOption(appObjectElement.OPTION_NOT_BOSS))
        {
            m_DizzyValue = m_DizzyMax + 10.0f;
            m_IsDizzyRequested = true;
        }
    }

    /// <summary>
    /// The same gate as berserk damage, minus the BERSERK check, so a berserk boss can still build
    /// dizzy.
    /// </summary>
    private bool isDizziableBoss()
    {
        appCharaBoss boss = m_Owner as appCharaBoss;

        return ( ( boss != null ) &&
          ( !boss.isAnger ) &&
          ( !IsOption( appObjectElement.OPTION_NOT_BOSS ) ) &&
          ( !boss.condition.HasType( appCondition.Type.DIZZY ) ) );
    }

        /// 被ダメージによるゲージ加算
    public void AddDizzyValue(float damage, bool isWeak)
    {
        // The base rate depends on the team count; non-weak hits halve it.
        float lifeRate = appCommon.GetBossLifeRate(appTeamManager.instance.GetTeamNum());

        // 通常弱点でなければゲージ増加は50%。
        if (!isWeak)
        {
            lifeRate *= 0.5f;
        }

        if ( isDizziableBoss() )
        {
            // Example: lifeRate 1, a non-weak hit of 1000 on 20000 max life: 1000 / 20000 × 0.5 ×
            // 100 = 2.5 points.
            m_DizzyValue += ( damage / GetLifeMax() ) * lifeRate * 100.0f;
        }
    }
    // Dizzy更新：最大値の0.5倍を加算する。
    public void AddDizzyValueHalf()
    {
        if ( isDizziableBoss() )
        {
                // Adds half the max in one step: with a max of 120, a gauge at 30 goes to 90.
                m_DizzyValue += ( m_DizzyMax * 0.5f );
        }
    }
    // Dizzy更新：現在値を0に設定
    public void SetDizzyValue0()
    {
        // Leaves m_IsDizzyRequested as it is.
        m_DizzyValue = 0;
    }

    // Dizzy実行判定
    public void SetDizzyValueFull()
    {
        if ( isDizziableBoss() )
        {
            // Fills the gauge past the max the same way SetDizzyValueActivate does, but under the
            // full gate and without raising the request flag.
            m_DizzyValue = m_DizzyMax + 10.0f;
        }
    }
}
