/*
 * Drives one animated sprite on top of sysSpriteController. Awake prepares the position and a
 * sysAnimation built around the GameObject's Animation component, and Start creates the sprite
 * through Make. Update runs UpdateImpl unless paused. LateUpdate advances the animation, copies
 * this controller's transform to any controller attached to it, then recomputes sprite matrices
 * and colours through LateUpdateImpl and CalcPos. Subclasses change this by overriding Make,
 * Clear, UpdateImpl, LateUpdateImpl and CalcPos, while m_ScreenPos, m_ScreenRot, m_ScreenScl,
 * m_Color and m_Depth are the shared state that sprites are placed from.
 */
using UnityEngine;


/// <summary>
/// アニメーション用スプライトコントローラ
/// </summary>
[AddComponentMenu("Scripts/System/Sprite/sysSpriteControllerAnm")]
public class sysSpriteControllerAnm : sysSpriteController
{
    /* const */
    /// <summary>変形モード</summary>
    public enum TransformMode
    {
        DEFAULT = 0,
        /// <summary>
        /// LOCAL reads m_ScreenPos as a fixed-screen coordinate and shifts it into screen space
        /// once, in Awake; later writes are not shifted.
        /// </summary>
        LOCAL,
        /// <summary>
        /// CAMERA overwrites m_ScreenPos from m_CameraScreenPos on every CalcPos, so writes to
        /// screenPos are lost in this mode.
        /// </summary>
        CAMERA
    }

    /* メンバ変数 */
    protected sysSpriteControllerAnm m_ToAttachController;      // アタッチ先
    /// <summary>
    /// Set by another controller's Attach; this controller's LateUpdate then pushes its position,
    /// scale, rotation, colour and opacity onto that controller every frame.
    /// </summary>
    protected sysSpriteControllerAnm m_FromAttachController;    // アタッチ元

    [SerializeField]
    protected bool m_OpacityAnim;
    [SerializeField]
    protected TransformMode m_TransformMode;
    [SerializeField]
    protected Vector2 m_CameraScreenPos = Vector2.zero;         // 座標(CAMERA移動用)
    [SerializeField]
    protected Vector2 m_ScreenPos = Vector2.zero;               // 座標
    [SerializeField]
    protected float m_ScreenRot;                                // 回転
    [SerializeField]
    protected Vector2 m_ScreenScl = Vector2.one;                // 拡縮
    [SerializeField]
    protected Color m_Color = Color.white;                      // 色
    [SerializeField]
    protected float m_Depth;                                    // 深度

    protected Sprite[] m_Objects = null;
    protected sysAnimation m_Animation = null;


    /* アクセサ */
    public bool opacityAnim
    {
        get { return m_OpacityAnim; }
        set { m_OpacityAnim = value; }
    }
    public Sprite[] Objects
    {
        get { return m_Objects; }
    }
    public sysAnimation animation
    {
        get { return m_Animation; }
    }
    public Vector2 cameraScreenPos
    {
        get { return m_CameraScreenPos; }
        set
        {
            m_CameraScreenPos = value;
        }
    }
    public Vector2 screenPos
    {
        get { return m_ScreenPos; }
        set { m_ScreenPos = value; }
    }
    public float screenRot
    {
        get { return m_ScreenRot; }
        set { m_ScreenRot = value; }
    }
    public Vector2 screenScl
    {
        get { return m_ScreenScl; }
        set { m_ScreenScl = value; }
    }
    public Color color
    {
        get { return m_Color; }
        set { m_Color = value; }
    }
    public float depth
    {
        get { return m_Depth; }
        set { m_Depth = value; }
    }



    /* メンバ関数 */
    protected override void Awake()
    {
        base.Awake();
        // Example for LOCAL: with a 1280x640 screen holding a 1136x640 fixed area, (0, 0) becomes
        // (72, 0).
        if (m_TransformMode == TransformMode.LOCAL) {
            // 座標をスクリーン座標に変換する
            m_ScreenPos = sysSpriteSetting.FixScreenToScreen(m_ScreenPos);
        }

        m_Animation = new sysAnimation();

        Animation anm = gameObject.GetComponent<Animation>();
        m_Animation.Initialize(anm);
    }

    protected override void Start()
    {
        base.Start();
        Make();
    }

    public virtual void Make()
    {
        m_Objects = new Sprite[1];
        if (m_Objects[0] == null)
        {
            // The single sprite is sized from m_TexWidth and m_TexHeight and placed at once by
            // CalcPos, so it is positioned before the first LateUpdate.
            m_Objects[0] = AddSpriteFix(null, m_TexWidth, m_TexHeight, false);
            CalcPos();
        }
    }

    public virtual void Clear()
    {
        // A second call, or a call before Make, returns here.
        if (m_Objects == null) { return; }

        for (int i = 0; i < m_Objects.Length; i++)
        {
            if (m_Objects[i] != null)
            {
                // Each sprite goes back through RemoveSprite and its slot is nulled before the
                // array is dropped, so Hide, Show and CalcPos afterwards do nothing.
                RemoveSprite(m_Objects[i]);
                m_Objects[i] = null;
            }
        }

        m_Objects = null;
    }

    // Update
    public override void Update()
    {
        base.Update();
        // Pausing skips only UpdateImpl; base.Update still runs first.
        if (isPaused) { return; }
        UpdateImpl();
    }

    // UpdateImpl
    public virtual void UpdateImpl() { }

    // LateUpdate
    public override void LateUpdate()
    {
        // Only the animation stops while paused; attachment, LateUpdateImpl and the base
        // LateUpdate still run.
        if (!isPaused && m_Animation != null)
        {
            m_Animation.Update();
        }

        if (m_FromAttachController != null)
        {
            // The copy happens before this controller's own CalcPos, so in CAMERA mode the
            // follower gets the position computed in the previous call.
            m_FromAttachController.m_ScreenPos = m_ScreenPos;
            m_FromAttachController.m_ScreenScl = m_ScreenScl;
            m_FromAttachController.m_ScreenRot = m_ScreenRot;
            m_FromAttachController.m_Color = m_Color;
            m_FromAttachController.m_Opacity = m_Opacity;
        }

        LateUpdateImpl();

        // UpdateOpacity comes from the base class and runs only when opacityAnim is set.
        if (m_OpacityAnim) { UpdateOpacity(); }

        base.LateUpdate();
    }

    // LateUpdateImpl
    public virtual void LateUpdateImpl()
    {
        if (m_Objects == null) { return; }

        CalcPos();
    }

    // CalcPos
    public virtual void CalcPos()
    {
        if (m_Objects == null) { return; }

        // スクリーン座標を求める
        if (m_TransformMode == TransformMode.CAMERA)
        {
            m_ScreenPos = GetScreenPosFromCameraScreen(m_CameraScreenPos.x, m_CameraScreenPos.y);
        }

        // 更新
        for (int i = 0; i < m_Objects.Length; i++)
        {
            // Hidden sprites keep their last matrix and colour until they are shown again.
            if (m_Objects[i] == null || m_Objects[i].hidden) { continue; }
            // Rotation is about the Z axis, in degrees as Quaternion.Euler takes it.
            m_Objects[i].SetMatrix(GetScreenPosFix(m_ScreenPos.x, m_ScreenPos.y, m_Depth),
                                       Quaternion.Euler(new Vector3(0.0f, 0.0f, m_ScreenRot)),
                                       m_ScreenScl);
            m_Objects[i].SetColor(m_Color);
            m_Objects[i].Update();
        }
    }

    // アタッチ
    public virtual void Attach(sysSpriteControllerAnm controller)
    {
        // Makes this controller follow the given one: the target keeps this in
        // m_FromAttachController and overwrites this controller's transform in its LateUpdate. The
        // target has one slot, so a second controller attaching to it replaces the first link.
        m_ToAttachController = controller;
        controller.m_FromAttachController = this;
    }
    // アタッチ解除
    public virtual void Dettach()
    {
        // Clears both links; without a prior Attach this does nothing.
        if (m_ToAttachController != null) {
            m_ToAttachController.m_FromAttachController = null;
            m_ToAttachController = null;
        }
    }

    // スプライトを取得する
    public Sprite GetSprite(int index)
    {
        // There is no range check: before Make or after Clear, m_Objects is null and this throws,
        // and GetSprites returns that null.
        return m_Objects[index];
    }
    public Sprite[] GetSprites()
    {
        return m_Objects;
    }

    // 非表示
    public virtual void Hide()
    {
        if (m_Objects == null) { return; }

        for (int i = 0; i < m_Objects.Length; i++)
        {
            if (m_Objects[i] == null) { continue; }
            HideSprite(m_Objects[i]);
        }
    }
    // 表示
    public virtual void Show()
    {
        if (m_Objects == null) { return; }

        for (int i = 0; i < m_Objects.Length; i++)
        {
            if (m_Objects[i] == null) { continue; }
            ShowSprite(m_Objects[i]);
        }
    }

    // カメラスクリーン座標を3Dスクリーン座標でセットする
    public virtual void SetCameraScreenPos(float x, float y)
    {
        // Only stored; it moves the sprite at the next CalcPos, and only in CAMERA mode.
        m_CameraScreenPos.x = x;
        m_CameraScreenPos.y = y;
    }
    // 3Dスクリーン座標をセットする
    public virtual void SetScreenPos(int x, int y)
    {
        // Takes integers, so float positions must be converted by the caller; in CAMERA mode the
        // value is overwritten at the next CalcPos.
        m_ScreenPos.x = x;
        m_ScreenPos.y = y;
    }
    // カメラスクリーン座標を2Dスクリーン座標でセットする
    public virtual void SetScreenPosFromCameraScreen(int x, int y)
    {
        // Converts once, so unlike CAMERA mode it does not keep tracking the camera screen
        // position.
        m_ScreenPos = GetScreenPosFromCameraScreen(x, y);
    }
}
