/*
 * Draws a value bar from a front sprite, optional damage and recover middle sprites and an
 * optional numeric label. On a drop, SetValue moves the front value down at once and the middle
 * value follows it through a lerp. On a rise, the middle value jumps up and the front value
 * follows it. Each Update runs the state machine, whose states drive _UpdateLerp, then redraws the
 * sprites and label and counts toward auto close. Registered callbacks fire when a lerp passes
 * their threshold. RequestStandby starts a lerp toward the maximum, and new values are ignored
 * until that lerp's rate reaches 1.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Ui/appUIDoubleGauge")]
public class appUIDoubleGauge : appUI3D
{
    /// <summary>
    /// TIME finishes a lerp m_LerpTime seconds after the wait, while RATE advances the lerp
    /// fraction by a fixed step on each update.
    /// </summary>
    public enum LERP_TYPE
    {
        TIME,
        RATE,
    }

    /// <summary>
    /// Names the value that is catching up: DAMAGE lowers the middle value toward the front value,
    /// RECOVER raises the front value toward the middle value.
    /// </summary>
    public enum LERP_DIR
    {
        DAMAGE,
        RECOVER,
        NONE,
    }

    /// <summary>
    /// NOW_MAX shows "now / max", NOW_ONLY shows the now value and NOW_ONLY_INVERSE shows max minus
    /// now; each is multiplied by m_OffsetRate and truncated to int.
    /// </summary>
    public enum LABEL_TYPE
    {
        NOW_MAX,
        NOW_ONLY,
        NOW_ONLY_INVERSE,
    }

    public delegate void OverReachEvent(object arg);

    /// <summary>
    /// The sprite's size at construction is recorded as the full size, and later size changes of
    /// the sprite do not update m_MaxSize.
    /// </summary>
    public class GaugeSpriteInfo
    {
        public UISprite m_Sprite = null;
        public bool m_IsFill = false;
        public bool m_IsSlice = false;
        public Vector2 m_MaxSize;
        public Vector2 m_MinSize;

        public GaugeSpriteInfo(UISprite sprite)
        {
            m_Sprite = sprite;
            m_IsFill = (sprite.type == UIBasicSprite.Type.Filled);
            m_IsSlice = (sprite.type == UIBasicSprite.Type.Sliced);
            m_MaxSize = sprite.localSize;
            m_MinSize.x = sprite.minWidth;
            m_MinSize.y = sprite.minHeight;
        }

        public UISprite sprite { get { return m_Sprite; } }

        public void SetRate( float rate )
        {
            if( m_Sprite == null ){ return; }

            // Filled sprites use fillAmount; sprites that are neither filled nor sliced stay
            // unchanged.
            if( m_IsFill ){
                m_Sprite.fillAmount = rate;

            } else if( m_IsSlice ){
                // Vector2.Lerp clamps rate to 0..1, and only the width scales. Example: min width
                // 10, max 110 and rate 0.5 give a width of 60.
                Vector2 size = Vector2.Lerp( m_MinSize, m_MaxSize, rate );
                size.y = m_Sprite.localSize.y;
                m_Sprite.SetDimensions((int)size.x, (int)size.y);
            }
        }

        public void SetColor( Color color )
        {
            if( m_Sprite != null ){
                m_Sprite.color = color;
            }
        }
    }

    /// <summary>
    /// Holds one threshold callback, which is called with Arg when a lerp in direction Dir passes
    /// Value.
    /// </summary>
    private struct EventInfo
    {
        OverReachEvent m_Event;
        float          m_Value;
        LERP_DIR       m_Dir;
        object         m_Arg;

        public EventInfo(OverReachEvent ev, float value, LERP_DIR dir, object arg)
        {
            m_Event = ev;
            m_Value = value;
            m_Dir   = dir;
            m_Arg   = arg;
        }

        public OverReachEvent Method { get { return m_Event; } }
        public float Value { get { return m_Value; } }
        public LERP_DIR Dir { get { return m_Dir; } }
        public object Arg { get { return m_Arg; } }
    }

    /// <summary>
    /// Rate is stored as a fraction and CompRate is used as an integer sort key. Example: rate 50
    /// gives Rate 0.5 and CompRate 5000.
    /// </summary>
    private struct ColorInfo
    {
        Color m_Color;
        float m_Rate;
        int   m_CompRate;

        public ColorInfo(Color color, float rate)
        {
            m_Color    = color;
            m_Rate     = rate * 0.01f;
            m_CompRate = (int)(rate * 100.0f);
        }

        public Color Color { get { return m_Color; } }
        public float Rate { get { return m_Rate; } }
        public int CompRate { get { return m_CompRate; } }
    }

    private static readonly float DEFAULT_LERP_TIME = 0.3f;
    /// <summary>
    /// Also the base step that StartLerp scales by range over distance in RATE mode.
    /// </summary>
    private static readonly float DEFAULT_LERP_RATE = 0.01f;

    private GaugeSpriteInfo m_Front       = null;
    private GaugeSpriteInfo m_MiddleDamage = null;
    private GaugeSpriteInfo m_MiddleRecover = null;
    private float           m_MaxValue     = 1.0f;
    private float           m_MinValue     = 0.0f;

    /// <summary>
    /// Value drawn by the front sprite.
    /// </summary>
    private float           m_NowValue     = 0.0f;
    /// <summary>
    /// Last target passed to SetValue; it detects repeated values and is the base for AddValue.
    /// </summary>
    private float           m_InputedValue = 0.0f;
    private LERP_TYPE       m_Type         = LERP_TYPE.TIME;
    /// <summary>
    /// Value drawn by both middle sprites.
    /// </summary>
    private float           m_MiddleValue  = 0.0f;

    private float           m_LerpTime     = DEFAULT_LERP_TIME;
    /// <summary>
    /// Delay before a lerp starts moving, measured with m_LerpElapse.
    /// </summary>
    private float           m_WaitLerpTime = 0.0f;
    private float           m_LerpElapse   = 0.0f;

    private bool            m_IsLerping    = false;
    /// <summary>
    /// Fraction of the way from m_LerpStart to m_LerpEnd reached so far; in TIME mode it can exceed
    /// 1.
    /// </summary>
    private float           m_CurrentRate  = 0.0f;
    private float           m_LerpRate     = DEFAULT_LERP_RATE;
    private float           m_LerpStart    = 0.0f;
    private float           m_LerpEnd      = 0.0f;
    private LERP_DIR        m_LerpDir      = LERP_DIR.NONE;

    /// <summary>
    /// Seconds the gauge stays fully open before _UpdateAutoClose closes it.
    /// </summary>
    private float           m_DispTime     = 1.0f;
    private float           m_DispElapse   = 0.0f;
    private bool            m_IsAutoClose  = false;
    /// <summary>
    /// Label multiplier. Example: a value of 0.75 with OffsetRate 100 shows 75.
    /// </summary>
    private int             m_OffsetRate   = 1;

    private LABEL_TYPE      m_LabelType    = LABEL_TYPE.NOW_MAX;
    private UILabel         m_TextLabel    = null;

    private List<EventInfo> m_Events       = new List<EventInfo>();

    private List<ColorInfo> m_ColorInfo    = new List<ColorInfo>();

    private sysStateMachine m_State        = new sysStateMachine();


    /// <summary>
    /// プロパティ
    /// </summary>
    public bool AutoClose{ set{ m_IsAutoClose = value; } }

    public bool IsLerping{ get{ return m_IsLerping;  } }

    public float NowValue
    {
        get{ return m_NowValue; }
        // Only this setter clamps; SetValue and SetValueForce store their values as given.
        set{ m_NowValue = Mathf.Clamp( value, m_MinValue, m_MaxValue ); }
    }

    private float MiddleValue
    {
        set{ m_MiddleValue = Mathf.Clamp( value, m_MinValue, m_MaxValue ); }
    }

    public float MinValue { get { return m_MinValue; } }
    public float MaxValue { get { return m_MaxValue; } }

    public float LerpEnd{ get{ return m_LerpEnd; } }
    public float LerpTime{ get{ return m_LerpTime; } set{ m_LerpTime = value; } }
    public float LerpRate { get { return m_LerpRate; } set { m_LerpRate = value; } }

    public float WaitLerpTime{ set{ m_WaitLerpTime = value; } }
    public int OffsetRate{ set{ m_OffsetRate = value; } }
    /// <summary>
    /// Example: with max 100 and now 30 this returns 70.
    /// </summary>
    public float ValueUpToFull{ get{ return m_MaxValue - m_NowValue; } }


    //---------------------------------------------------------------.
    // モノビヘイビア
    //---------------------------------------------------------------.
    protected override void Awake()
    {
        base.Awake();

        // ステート作成
        m_State.AddState("standby", StateStandby_Begin, StateStandby_Main, null);
        m_State.AddState("run", null, StateRun_Main, null);

        // ステートセットアップ
        m_State.Reset("run");
    }

    void Update()
    {
        // ポーズ中は更新しない
        if( isPaused )
        {
            return;
        }

        // ステートを更新
        m_State.Update();

        // バー
        _UpdateProgressBar();

        // 自動非表示
        _UpdateAutoClose();

    }

    //---------------------------------------------------------------.
    // 表示切り替え
    //---------------------------------------------------------------.
    public override void Open()
    {
        // Opening happens only from the fully closed state, so a gauge that is open or opening
        // keeps its timers.
        if( OpenCloseCtrl == null ||
            OpenCloseCtrl.IsClosed == false )
        {
            return;
        }

        base.Open();

        // ロジック値
        m_LerpElapse = 0.0f;
        // Resetting here makes auto close count from this opening.
        m_DispElapse = 0.0f;

        // 表示開始
        m_State.RequestState("run");
    }

    public override void Close()
    {
        // Closing happens only from the fully open state, so repeated calls while closing have no
        // effect.
        if( OpenCloseCtrl.IsOpened == false )
        {
            return;
        }

        base.Close();

    }

    //---------------------------------------------------------------.
    // 数値の初期化
    //---------------------------------------------------------------.
    public virtual void InitValue(float now, float min, float max)
    {
        // 初期化
        base.Initialize();

        // 最小最大値
        SetMaxMinValue(min, max);

        // 現在値
        m_NowValue = now;

        // 中間値
        m_MiddleValue = now;

        // 値のセット
        SetValue(now);

        // 変数のリセットなど
        ResetLerp();
    }

    //---------------------------------------------------------------.
    // 数値の変更
    //---------------------------------------------------------------.
    public void SetMaxMinValue(float min, float max)
    {
        // Existing values are neither clamped to the new range nor redrawn here.
        m_MinValue = min;
        m_MaxValue = max;
    }

    public void SetValue(float now, bool isLerpStart)
    {
        // The previous target is captured so a lerp restarts only when the target really changed.
        float inputedPrev = m_InputedValue;
        SetValue(now);

        if( isLerpStart )
        {
            // An unchanged value leaves the running or finished lerp as it is.
            if( m_InputedValue != inputedPrev )
            {
                StartLerp();
            }
        }
        else
        {
            // Without a lerp, ResetLerp snaps the lagging value onto the other and redraws, so the
            // bar jumps straight to the target.
            ResetLerp();
        }
    }

    public void SetValue(float now)
    {
        // 既にStandbyの場合
        if( m_State.GetCurrentStateName() == "standby" )
        {
            // 値の更新しない
            return;
        }

        // A closed gauge reopens on every accepted value, while an already open one keeps its
        // auto-close timer running.
        Open();

        // 同じ値なら
        if( m_InputedValue == now )
        {
            // A repeated target changes nothing and any running lerp continues.
            return;
        }

        // タイマー初期化
        ResetLerpElapseTime();

        // 単一バーの場合
        if( m_Front != null && m_MiddleDamage == null && m_MiddleRecover == null )
        {
            //　数値を瞬時に更新し回復ゲージを表示.
            m_MiddleValue = now;
            m_LerpDir = LERP_DIR.RECOVER;
            m_LerpStart = m_NowValue;
            m_LerpEnd = m_MiddleValue;
        }
        // 2重バーの場合
        else
        {
            // 2重補間の場合
            if( (m_LerpDir == LERP_DIR.DAMAGE && m_InputedValue < now)
            ||  (m_LerpDir == LERP_DIR.RECOVER && m_InputedValue > now) )
            {
                ResetLerp();
            }

            // 回復
            if( m_InputedValue < now )
            {
                // The middle jumps to the target and is drawn by the recover sprite; the front
                // follows from m_NowValue once StartLerp runs.
                m_MiddleValue = now;
                m_LerpDir   = LERP_DIR.RECOVER;
                m_LerpStart = m_NowValue;
                m_LerpEnd   = m_MiddleValue;
                if( m_MiddleDamage != null && m_MiddleDamage.sprite != null ){ m_MiddleDamage.sprite.enabled = false; }
                if( m_MiddleRecover != null && m_MiddleRecover.sprite != null ){ m_MiddleRecover.sprite.enabled = true;  }
            }
            // ダメージ
            else if( m_InputedValue > now )
            {
                // The front drops to the target at once and the damage sprite keeps the old middle
                // value until the lerp lowers it. Example: with now 100 and target 70, the front
                // shows 70 and the middle lerps from 100 to 70.
                m_NowValue  = now;
                m_LerpDir   = LERP_DIR.DAMAGE;
                m_LerpStart = m_MiddleValue;
                m_LerpEnd   = m_NowValue;
                if( m_MiddleDamage != null && m_MiddleDamage.sprite != null ){ m_MiddleDamage.sprite.enabled = true;  }
                if( m_MiddleRecover != null && m_MiddleRecover.sprite != null ){ m_MiddleRecover.sprite.enabled = false; }
            }
            // 同じ値
            else
            {
                m_NowValue    = now;
                m_MiddleValue = now;
                m_LerpStart = m_LerpEnd = m_NowValue;
                m_LerpDir = LERP_DIR.NONE;
            }
        }

        // Stored after the branches, because they compare against the previous target.
        m_InputedValue = now;

        // ゲージ更新
        _UpdateProgressBar();
    }

    /// <summary>
    /// Ends any lerp at once. Events of the current direction that lie between the lagging value
    /// and the new value fire first; with no lerp the direction is NONE and no event fires. Unlike
    /// SetValue, this ignores standby and does not open the gauge.
    /// </summary>
    public void SetValueForce(float now)
    {
        // タイマー初期化
        ResetLerpElapseTime();

        // イベントチェック
        CallEvents(m_LerpDir == LERP_DIR.DAMAGE ? m_MiddleValue : m_NowValue, now, m_LerpDir);

        // 値のセット
        {
            m_NowValue = now;
            m_MiddleValue = now;
            m_InputedValue = now;
            m_LerpStart = now;
            m_LerpEnd = now;
            m_LerpDir = LERP_DIR.NONE;
        }

        // ゲージ更新
        _UpdateProgressBar();
        
    }

    /// <summary>
    /// Adds to the last target, not to the drawn value. Example: with target 70 while the front
    /// still shows 90, AddValue(10) sets 80.
    /// </summary>
    public void AddValue(float add, bool isLerpStart)
    {
        SetValue(m_InputedValue + add, isLerpStart);
    }

    public void AddValue(float add)
    {
        SetValue(m_InputedValue + add);
    }

    public void SetLerpType(LERP_TYPE type)
    {
        m_Type = type;
    }

    public void StartLerp()
    {
        // An empty or inverted range never lerps.
        if( m_MaxValue <= m_MinValue )
        {
            m_IsLerping = false;
            return;
        }

        m_IsLerping   = true;
        // Start and end were set by SetValue; the fraction restarts from 0.
        m_CurrentRate = 0.0f;

        // レートの場合はレート値を変更
        if( m_Type == LERP_TYPE.RATE )
        {
            // This makes each update move 1% of the full range whatever the distance. Example:
            // range 100 and a lerp from 100 to 70 give -0.0333. _UpdateLerp multiplies this by the
            // sign -1, so each step adds 0.0333 and the lerp takes 30 updates.
            m_LerpRate = (m_MaxValue - m_MinValue) / (m_LerpEnd - m_LerpStart) * DEFAULT_LERP_RATE;
        }
    }

    private void ResetLerp()
    {
        // The lagging value snaps onto the leading one. m_InputedValue is left unchanged.
        switch( m_LerpDir )
        {
        case LERP_DIR.DAMAGE:
            m_MiddleValue = m_NowValue;
            break;
        case LERP_DIR.RECOVER:
            m_NowValue = m_MiddleValue;
            break;
        }

        m_LerpElapse  = 0.0f;
        m_IsLerping   = false;
        m_LerpDir     = LERP_DIR.NONE;
        m_LerpStart = m_LerpEnd = m_NowValue;
        m_CurrentRate = 0.0f;

        _UpdateProgressBar();
    }

    /// <summary>
    /// Called for each new target, so both the wait and the TIME duration restart.
    /// </summary>
    private void ResetLerpElapseTime()
	{
		m_LerpElapse = 0.0f;
	}

    private void _UpdateProgressBar()
    {
        float nowRate = 1.0f;
        float midRate = 0.0f;

        // An empty range draws the front full and the middle empty. Example: min 0, max 200, now
        // 50 and middle 80 give 0.25 and 0.4.
        float range = m_MaxValue - m_MinValue;
        if( range > 0.0f ){
            nowRate = (m_NowValue    - m_MinValue) / range;
            midRate = (m_MiddleValue - m_MinValue) / range;
        }

        if( m_Front != null ) { m_Front.SetRate(nowRate); }
        if( m_MiddleDamage != null ) { m_MiddleDamage.SetRate(midRate); }
        if( m_MiddleRecover != null ) { m_MiddleRecover.SetRate(midRate); }

        _UpdateLabel();
    }

    private void _UpdateLerp()
    {
        if( m_IsLerping )
        {
            // This is the value reached on the previous update, so events see the step from there
            // to the new value.
            float valuePrev = Mathf.Lerp(m_LerpStart, m_LerpEnd, m_CurrentRate);

            m_LerpElapse += sysTimerManager.DeltaTime;
            // During the wait the elapsed time still accumulates but the value does not move.
            if( m_LerpElapse < m_WaitLerpTime )
            {
                return;
            }

            float rate = 0.0f;
            float value = 0.0f;

            switch( m_Type )
            {
                case LERP_TYPE.TIME:                
                    float lerpElapse = m_LerpElapse - m_WaitLerpTime;

                    // Example: LerpTime 0.3 with no wait gives rate 0.5 after 0.15 s. Mathf.Lerp
                    // clamps the value, but the rate itself can go past 1.
                    rate  = lerpElapse / m_LerpTime;
                    value = Mathf.Lerp(m_LerpStart, m_LerpEnd, rate);

                    CallEvents(valuePrev, value, m_LerpDir);

                    if( lerpElapse >= m_LerpTime )
                    {
                        m_IsLerping = false;
                    }
                    break;

                case LERP_TYPE.RATE:
                    float sign = Mathf.Sign(m_LerpEnd - m_LerpStart);

                    rate  = m_CurrentRate + (m_LerpRate * sign);
                    value = Mathf.Lerp(m_LerpStart, m_LerpEnd, rate);

                    CallEvents(valuePrev, value, m_LerpDir);

                    // The lerp stops once the value reaches the end in the direction of travel, or
                    // immediately when start equals end.
                    if( (sign < 0.0f && value <= m_LerpEnd) ||
                        (sign > 0.0f && value >= m_LerpEnd) ||
                        m_LerpStart == m_LerpEnd )
                    {
                        m_IsLerping = false;
                    }
                    break;
            }

            // レートを更新
            m_CurrentRate = rate;

            // ゲージを変更
            switch( m_LerpDir )
            {
                case LERP_DIR.DAMAGE:
                    m_MiddleValue = value;
                    break;
                case LERP_DIR.RECOVER:
                    m_NowValue = value;
                    break;
            }
        }
    }

    private void _UpdateLabel()
    {
        if( m_TextLabel == null ){ return; }

        string text = string.Empty;

        if( m_LabelType == LABEL_TYPE.NOW_MAX )
        {
            // Example: now 45.7, max 100 and OffsetRate 1 show "45 / 100".
            text = ((int)(m_NowValue*m_OffsetRate)).ToString() + " / " + ((int)(m_MaxValue*m_OffsetRate)).ToString();
        }
        else if( m_LabelType == LABEL_TYPE.NOW_ONLY )
        {
            text = ((int)(m_NowValue*m_OffsetRate)).ToString();
        }
        else if( m_LabelType == LABEL_TYPE.NOW_ONLY_INVERSE )
        {
            // Example: max 100 and now 30 show "70".
            text = ((int)((m_MaxValue-m_NowValue)*m_OffsetRate)).ToString();
        }

        m_TextLabel.text = text;
    }

    private void _UpdateAutoClose()
    {
        // Time counts only while the gauge is fully open; Open resets it.
        if( OpenCloseCtrl.IsOpened && m_IsAutoClose )
        {
            m_DispElapse += sysTimerManager.DeltaTime;

            if( m_DispElapse >= m_DispTime )
            {
                Close();
            }
        }
    }

    private void CallEvents(float valuePrev, float valueCurrent, LERP_DIR dir)
    {
        for( int i = 0; i < m_Events.Count; ++i )
        {
            // Only events registered for the current direction are tested.
            if( m_Events[i].Dir != dir ){ continue; }

            bool isReach = false;
            // The threshold must lie strictly between the two values, so landing exactly on it
            // never fires. Example: a DAMAGE event at 50 fires on a step from 52 to 48, but not on
            // a step from 52 to 50 or on the next step from 50. Events stay in the list, so they
            // fire again on each later crossing.
            isReach |= m_Events[i].Dir == LERP_DIR.DAMAGE  && m_Events[i].Value < valuePrev && m_Events[i].Value > valueCurrent;
            isReach |= m_Events[i].Dir == LERP_DIR.RECOVER && m_Events[i].Value > valuePrev && m_Events[i].Value < valueCurrent;

            if( isReach )
            {
                m_Events[i].Method(m_Events[i].Arg);
            }
        }
    }

    //---------------------------------------------------------------.
    // スプライトのセット
    //---------------------------------------------------------------.
    public void SetFrontSprite(UISprite sprite)
    {
        if( sprite != null )
        {
            // A new GaugeSpriteInfo records the sprite's current size as full size. Setting a
            // sliced sprite after SetRate has shrunk it records the reduced width as full.
            m_Front = new GaugeSpriteInfo(sprite);
        }
    }

    public void SetFrontSprite(string front)
    {
        if( !string.IsNullOrEmpty(front) )
        {
            // An empty name or a missing child leaves the current front sprite in place.
            GameObject frontObj = NGUIUtil.FindChildAll (gameObject, front, true);
            if( frontObj != null )
            {
                SetFrontSprite(frontObj.GetComponent<UISprite>() );
            }
        }
    }

    public void SetFrontSpriteColor(Color color)
    {
        if( m_Front != null && m_Front.sprite != null )
        {
            m_Front.sprite.color = color;
        }
    }

    public void SetMiddleDamageSprite(UISprite sprite)
    {
        if( sprite != null )
        {
            m_MiddleDamage = new GaugeSpriteInfo(sprite);
        }
    }

    public void SetMiddleDamageSprite(string middle)
    {
        if( !string.IsNullOrEmpty(middle) )
        {
            GameObject middleObj = NGUIUtil.FindChildAll(gameObject, middle, true);
            if( middleObj != null )
            {
                SetMiddleDamageSprite(middleObj.GetComponent<UISprite>());
            }
        }
    }

    public void SetMiddleRecoverSprite(UISprite sprite)
    {
        if( sprite != null )
        {
            m_MiddleRecover = new GaugeSpriteInfo(sprite);
        }
    }

    public void SetMiddleRecoverSprite(string middle)
    {
        if( !string.IsNullOrEmpty(middle) )
        {
            GameObject middleObj = NGUIUtil.FindChildAll(gameObject, middle, true);
            if( middleObj != null )
            {
                SetMiddleRecoverSprite(middleObj.GetComponent<UISprite>());
            }
        }
    }

    public void AddFrontAndMiddleDamageSprite(string front, string mdlDamage)
    {
        SetFrontSprite(front);
        SetMiddleDamageSprite(mdlDamage);
    }

    /// <summary>
    /// Needs at least two entries: front first, then the damage middle.
    /// </summary>
    public void AddFrontAndMiddleDamageSprite(string[] sprites) { AddFrontAndMiddleDamageSprite(sprites[0], sprites[1]); }

    /// <summary>
    /// Needs at least three entries, in the order front, damage middle, recover middle.
    /// </summary>
    public void AddAllSprite(string[] sprites) { AddAllSprite(sprites[0], sprites[1], sprites[2]); }

    public void AddAllSprite(string front, string mdlDamage, string mdlRecover)
    {
        SetFrontSprite(front);
        SetMiddleDamageSprite(mdlDamage);
        SetMiddleRecoverSprite(mdlRecover);
    }

    //---------------------------------------------------------------.
    // テキストのセット
    //---------------------------------------------------------------.
    public void SetLabel(UILabel label)
    {
        SetLabel(label, LABEL_TYPE.NOW_MAX);
    }

    public void SetLabel(UILabel label, LABEL_TYPE labelType)
    {
        // The label type changes even when the label is null.
        m_LabelType = labelType;

        if( label != null )
        {
            m_TextLabel = label;
            _UpdateLabel();
        }
    }

    public void AddLabel(string labelName)
    {
        AddLabel(labelName, LABEL_TYPE.NOW_MAX);
    }

    public void AddLabel(string labelName, LABEL_TYPE labelType)
    {
        // The type is stored even when the lookup finds no label.
        m_LabelType = labelType;

        if( !string.IsNullOrEmpty(labelName) )
        {
            GameObject labelObj = NGUIUtil.FindChildAll(gameObject, labelName, true);
            if( labelObj != null )
            {
                SetLabel(labelObj.GetComponent<UILabel>(), labelType);
            }
        }
    }

    //---------------------------------------------------------------.
    // カラー
    //---------------------------------------------------------------.
    public void AddColorInfo(Color color, float rate)
    {
        // Sorting after each add keeps the list ascending by CompRate. Example: adding rates 80
        // then 20 gives the order 20, 80.
        m_ColorInfo.Add(new ColorInfo(color, rate));

        m_ColorInfo.Sort((a, b) => a.CompRate - b.CompRate );
    }

    //---------------------------------------------------------------.
    // 値の更新
    //---------------------------------------------------------------.
    public void RequestStandby()
    {
        // SetValue runs before the request because it ignores values whenever the current state is
        // standby.
        Open();
        SetValue(m_MaxValue, true);
        m_State.RequestState("standby");
    }

    public void End()
    {
        // Jumps to the end of the current lerp and fires any crossed events through SetValueForce.
        SetValueForce(m_LerpEnd);
    }

    //---------------------------------------------------------------.
    // イベント
    //---------------------------------------------------------------.
    public void AddEventFromValue(LERP_DIR dir, float value, OverReachEvent method)
    {
        m_Events.Add(new EventInfo(method, value, dir, null));
    }

    public void AddEventFromValue(LERP_DIR dir, float value, OverReachEvent method, object arg)
    {
        m_Events.Add(new EventInfo(method, value, dir, arg));
    }

    public void AddEventFromRate(LERP_DIR dir, float rate, OverReachEvent method)
    {
        // Converts the rate with the range as it is now. Example: min 0, max 200 and rate 0.25
        // give 50. Changing the range later does not move the threshold.
        float value = m_MinValue + (m_MaxValue - m_MinValue) * rate;
        AddEventFromValue(dir, value, method);
    }

    public void AddEventFromRate(LERP_DIR dir, float rate, OverReachEvent method, object arg)
    {
        float value = m_MinValue + (m_MaxValue - m_MinValue) * rate;
        AddEventFromValue(dir, value, method, arg);
    }

    //---------------------------------------------------------------.
    // ステート
    //---------------------------------------------------------------.
    void StateStandby_Begin(sysStateMachine state)
    {
        // Both middle sprites are hidden for the whole standby fill.
        if( m_MiddleDamage != null && m_MiddleDamage.sprite != null ){ m_MiddleDamage.sprite.enabled = false; }
        if( m_MiddleRecover != null && m_MiddleRecover.sprite != null ){ m_MiddleRecover.sprite.enabled = false; }
    }

    void StateStandby_Main(sysStateMachine state)
    {
        _UpdateLerp();

        // Standby returns to run when the rate reaches 1; the last step can overshoot in both lerp
        // types.
        if( m_CurrentRate >= 1.0f )
        {
            m_State.RequestState("run");
        }
    }

    void StateRun_Main(sysStateMachine state)
    {
        _UpdateLerp();
    }


    //---------------------------------------------------------------.
    // 生成
    //---------------------------------------------------------------.
    public static appUIDoubleGauge Create()
    {
        string resStr = "Prefabs/UI/GamePlay/UIDoubleGauge";
        // Loads and instantiates a new copy on each call instead of taking one from the root
        // container's cache.
        Object obj = Resources.Load(resStr);
        if( obj == null )
        {
            Debug.LogError( "リソースロードエラー > " + resStr );
            return null;
        }

        GameObject go = Object.Instantiate(obj) as GameObject;
        if( go == null )
        {
            Debug.LogError( "ゲームオブジェクトインスタンス化エラー > " + obj.name );
            return null;
        }

        // Returns null when the prefab has no appUIDoubleGauge component.
        return go.GetComponent<appUIDoubleGauge>();
    }

}
