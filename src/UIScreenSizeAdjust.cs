/*
 * Fits an NGUI UIRoot to the device screen when the screen's aspect ratio is narrower than the
 * base width:height. Awake caches the root and publishes the base size. Start computes the shared
 * static scale and vertical cut-off once, on the first instance that has a UIRoot. Every instance
 * then multiplies its own root's manualHeight by that shared scale.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Ui/NGUIExt/UIScreenSizeAdjust")]
public class UIScreenSizeAdjust : MonoBehaviour
{
    private UIRoot m_Root;                      //UIRoot.
    public int m_BaseWidth = 960;               //UIRootWidth.
    public int m_BaseHeight = 640;              //UIRootHeight.
    private float m_ImplWidth = 960f;           //実際のWidth.
    private float m_ImplHeight = 640f;          //実際のHeight.

    /// <summary>
    /// Shared by every instance. It stays 1 unless Initialize finds the screen narrower than the
    /// base ratio, and otherwise keeps its last value.
    /// </summary>
    private static float m_SclRatio = 1f;       //スケール比.
    public static float sclRatio
    {
        get { return m_SclRatio; }
    }
    private static Vector2 m_BaseScrSize = Vector2.zero;       //スクリーンサイズ.
    public static Vector2 baseScreenSize
    {
        get { return m_BaseScrSize; }
    }
    /// <summary>
    /// Screen pixels beyond the base ratio on the shorter side. For example, 1024x768 with a
    /// 960x640 base gives 768 - 1024/1.5, about 85.3.
    /// </summary>
    private static float m_CutVertical = 0f;    //スクリーン垂直方向カットオフサイズ.
    public static float cutVertical
    {
        get { return m_CutVertical; }
    }
    public static float cutVerticalHalf
    {
        get { return m_CutVertical * 0.5f; }
    }
    private static bool m_IsInitialize = false;     //初期化済み？.

    //================-==================
    // 関数.
    //================-==================
    /// <summary>
    /// 初期化.
    /// </summary>
    void Awake()
    {
        m_Root = gameObject.GetComponent<UIRoot>();
        m_BaseScrSize.x = m_BaseWidth;
        m_BaseScrSize.y = m_BaseHeight;
    }

    /// <summary>
    /// 開始.
    /// </summary>
    void Start()
    {
        // Because the flag is static, only the first successful Initialize computes the ratio, and
        // later instances reuse it.
        if ( !m_IsInitialize )
        {
            Initialize();
        }
        SetupScreenSize();
    }

    /// <summary>
    /// 更新.
    /// </summary>
    void Update()
    {

    }

    /// <summary>
    /// 初期化.
    /// </summary>
    private void Initialize()
    {
        // Returning here leaves the flag unset, so the next instance's Start tries again.
        if ( m_Root == null )
        {
            return;
        }
        //実際のサイズ算出.
        //スクリーンベースサイズを基準に、実際のサイズを調整
        m_ImplWidth = m_BaseWidth;
        m_ImplHeight = m_BaseHeight;

        //現在の画面基準サイズ比率.
        float baseScrSclRatio = m_ImplWidth / m_ImplHeight;
        //現在のスクリーン解像度比率.
        int scrw = Screen.width >= Screen.height ? Screen.width : Screen.height;
        int scrh = Screen.width >= Screen.height ? Screen.height : Screen.width;
        float rsclRatio = (float)scrw / (float)scrh;

        m_CutVertical = 0f;
        // The sides are sorted, so portrait and landscape give the same ratio. Only a screen
        // narrower than the base is adjusted: 4:3 gives 1.333 < 1.5, so the scale is 1.5 / 1.333 =
        // 1.125.
        if ( baseScrSclRatio > rsclRatio )
        {
            //カットオフ.
            //方法
            //RootのHeightを調整して再解像度比を合わせる.

            //Widthを基準にRootのHeightを変更したことによる再解像度比.
            m_SclRatio = baseScrSclRatio / rsclRatio;

            //スクリーンベースサイズを基準に、実際のサイズを調整
            m_CutVertical = (scrh - ( scrw / baseScrSclRatio ));
        }
        m_IsInitialize = true;
    }


    /// <summary>
    /// スクリーンサイズ調整
    /// </summary>
    private void SetupScreenSize()
    {
        if ( m_Root == null )
        {
            return;
        }
        // For example, manualHeight 640 with scale 1.125 becomes 720, making the root taller so
        // the base width still fits.
        m_Root.manualHeight = (int)( m_Root.manualHeight * sclRatio );
    }
}
