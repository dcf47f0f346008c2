/*
 * Holds the logical screen size and converts between device or camera pixels, a logical screen
 * space with its origin at the top left, and the fixed design area centred inside it. Awake
 * stretches the serialized design size on one axis to match the device aspect, keeps the original
 * as the fixed size, and stores the halves. The static conversion methods read these values
 * through the singleton instance, so they give the adjusted sizes only after its Awake has run.
 */
using UnityEngine;


[AddComponentMenu("Scripts/System/Sprite/sysSpriteSetting")]
public class sysSpriteSetting : sysMonoSingleton<sysSpriteSetting>
{
	/* メンバ変数 */
    [SerializeField]
	private sysSpriteController.ScreenSync m_ScreenSync;

    private float m_ScreenWidthHalf;
    private float m_ScreenHeightHalf;

    /// <summary>
    /// Overwritten in Awake with the design size, so a value serialized here is replaced.
    /// </summary>
    [SerializeField]
    private float m_FixScreenWidth;
    private float m_FixScreenWidthHalf;

    [SerializeField]
    private float m_FixScreenHeight;
    private float m_FixScreenHeightHalf;

	[SerializeField]
	private float m_ScreenWidth = 1136.0f;
    [SerializeField]
    private float m_ScreenHeight = 640.0f;


    /* アクセサ */
    // 画面引き伸ばし
    public static sysSpriteController.ScreenSync screenSync
    {
        get { return instance.m_ScreenSync; }
    }

    // 画面サイズ
    public static float screenWidth
    {
        get { return instance.m_ScreenWidth; }
    }
    public static float screenHeight
    {
        get { return instance.m_ScreenHeight; }
    }
    public static float screenWidthHalf
    {
        get { return instance.m_ScreenWidthHalf; }
    }
    public static float screenHeightHalf
    {
        get { return instance.m_ScreenHeightHalf; }
    }

    // スクリーンサイズ(固定サイズ)
    public static float fixScreenWidth
    {
        get { return instance.m_FixScreenWidth; }
    }
    public static float fixScreenHeight
    {
        get { return instance.m_FixScreenHeight; }
    }
    public static float fixScreenWidthHalf
    {
        get { return instance.m_FixScreenWidthHalf; }
    }
    public static float fixScreenHeightHalf
    {
        get { return instance.m_FixScreenHeightHalf; }
    }


    // とても簡単でわかりやすい変換
    // CameraScreenToScreen＝カメラサイズから画面サイズを算出
    // FixScreenToScreen＝固定サイズ画面から実スクリーンサイズを算出
    // ScreenToFixScreen＝実スクリーンから固定サイズに算出
    // FixScreenToMainScreen＝固定画面からメインスクリーンサイズを算出

    // CameraScreenToScreen
    public static Vector3 CameraScreenToScreen(float x, float y)
    {
        Vector3 res = Vector3.zero;

        float tx = x / Screen.width;
        // Y is flipped because Unity screen pixels count up from the bottom. Example: on a
        // 2000x1000 device with a 1280x640 logical screen, pixel (500, 250) gives tx 0.25 and ty
        // 0.75 and returns (320, 480).
        float ty = 1.0f - (y / Screen.height);

        res.x = tx * m_Instance.m_ScreenWidth;
        res.y = ty * m_Instance.m_ScreenHeight;

        return res;
    }
    public static Vector3 CameraScreenToScreen(Vector2 cameraScreen)
    {
        return CameraScreenToScreen(cameraScreen.x, cameraScreen.y);
    }
    public static Vector3 CameraScreenToScreen(Vector3 cameraScreen)
    {
        return CameraScreenToScreen(cameraScreen.x, cameraScreen.y);
    }

    // CameraScreenToFixScreen
    public static Vector3 CameraScreenToFixScreen(float x, float y)
    {
        Vector2 temp = CameraScreenToScreen(x, y);
        return ScreenToFixScreen(temp.x, temp.y);
    }
    public static Vector3 CameraScreenToFixScreen(Vector2 cameraScreen)
    {
        Vector2 temp = CameraScreenToScreen(cameraScreen.x, cameraScreen.y);
        return ScreenToFixScreen(temp.x, temp.y);
    }
    public static Vector3 CameraScreenToFixScreen(Vector3 cameraScreen)
    {
        Vector2 temp = CameraScreenToScreen(cameraScreen.x, cameraScreen.y);
        return ScreenToFixScreen(temp.x, temp.y);
    }


    // ScreenToCameraScreen
    public static float ScreenToCameraScreen(Camera cam, float range)
    {
        // A length, so it is scaled but not flipped: 640 logical units on a 1280-wide screen with
        // a 1000-pixel camera give 500.
        float rate = range / m_Instance.m_ScreenWidth;
        return rate * cam.pixelWidth;
    }


    // ScreenToCameraScreen
    public static Vector2 ScreenToCameraScreen(Camera cam, float x, float y)
    {
        Vector2 res = Vector2.zero;

        float tx = x / m_Instance.m_ScreenWidth;
        // Inverse of CameraScreenToScreen, but sized by the camera's pixel rect rather than the
        // whole Screen.
        float ty = 1.0f - (y / m_Instance.m_ScreenHeight);

        res.x = tx * cam.pixelWidth;
        res.y = ty * cam.pixelHeight;

        return res;
    }
    public static Vector2 ScreenToCameraScreen(Camera cam, Vector2 camScreePos)
    {
        return ScreenToCameraScreen(cam, camScreePos.x, camScreePos.y);
    }
    public static Vector2 ScreenToCameraScreen(Camera cam, Vector3 camScreePos)
    {
        return ScreenToCameraScreen(cam, camScreePos.x, camScreePos.y);
    }

    // ScreenToFixScreen
    public static Vector3 ScreenToFixScreen(float x, float y)
    {
        sysSpriteSetting set = m_Instance;

        // 切り出しの必要サイズ／２
        float hosei_x = (set.m_ScreenWidth - set.m_FixScreenWidth) * 0.5f;
        float hosei_y = (set.m_ScreenHeight - set.m_FixScreenHeight) * 0.5f;

        // Subtracts half the surplus so the fixed area sits centred: with a 1280x640 logical
        // screen and a 1136x640 fixed area, hosei_x is 72, so x 72 maps to 0.
        return new Vector3(x - hosei_x, y - hosei_y);
    }
    public static Vector3 ScreenToFixScreen(Vector2 screen)
    {
        return ScreenToFixScreen(screen.x, screen.y);
    }
    public static Vector3 ScreenToFixScreen(Vector3 screen)
    {
        return ScreenToFixScreen(screen.x, screen.y);
    }

    // ScreenSizeToFixScreenSize
    public static Vector3 ScreenSizeToFixScreenSize(float x, float y)
    {
        sysSpriteSetting set = m_Instance;

        // Uses a ratio rather than an offset, for sizes: a 1280 logical width with 1136 fixed
        // gives 0.8875, so a width of 200 becomes 177.5.
        float hosei_x = set.m_FixScreenWidth / set.m_ScreenWidth;
        float hosei_y = set.m_FixScreenHeight / set.m_ScreenHeight;

        return new Vector3(x * hosei_x, y * hosei_y);
    }
    public static Vector3 ScreenSizeToFixScreenSize(Vector2 screen)
    {
        return ScreenSizeToFixScreenSize(screen.x, screen.y);
    }
    public static Vector3 ScreenSizeToFixScreenSize(Vector3 screen)
    {
        return ScreenSizeToFixScreenSize(screen.x, screen.y);
    }


    // FixScreenToScreen
    public static Vector3 FixScreenToScreen(float x, float y)
    {
        sysSpriteSetting set = m_Instance;

        // 切り出しの必要サイズ／２
        float hosei_x = (set.m_ScreenWidth - set.m_FixScreenWidth) * 0.5f;
        float hosei_y = (set.m_ScreenHeight - set.m_FixScreenHeight) * 0.5f;

        // Adds the same half surplus: with a 1280x640 logical screen and a 1136x640 fixed area,
        // fixed (0, 0) becomes (72, 0).
        return new Vector3(hosei_x + x, hosei_y + y);
    }
    public static Vector3 FixScreenToScreen(Vector2 fixScreen)
    {
        return FixScreenToScreen(fixScreen.x, fixScreen.y);
    }
    public static Vector3 FixScreenToScreen(Vector3 fixScreen)
    {
        return FixScreenToScreen(fixScreen.x, fixScreen.y);
    }


    // FixScreenToWorldPoint
    public static Vector3 FixScreenToWorldPoint(Camera cam, float x, float y)
    {
        // With no camera the result is Vector3.zero. camPos has z 0, which ScreenToWorldPoint
        // takes as the distance from the camera.
        if (cam != null)
        {
            // スクリーン座標に変換
            Vector3 scrPos = FixScreenToScreen(x, y);

            // カメラスクリーン座標に変換
            Vector3 camPos = ScreenToCameraScreen(cam, scrPos.x, scrPos.y);

            // World座標に変換
            return cam.ScreenToWorldPoint(camPos);
        }

        return Vector3.zero;
    }
    public static Vector3 FixScreenToWorldPoint(Camera cam, Vector2 stagePos)
    {
        return FixScreenToWorldPoint(cam, stagePos.x, stagePos.y);
    }
    public static Vector3 FixScreenToWorldPoint(Camera cam, Vector3 stagePos)
    {
        return FixScreenToWorldPoint(cam, stagePos.x, stagePos.y);
    }
    public static float FixScreenToWorldPoint(Camera cam, float stageRange)
    {
        if (cam != null)
        {
            // Measures from the screen centre: stageRange 100 on a 1280-wide logical screen gives
            // x 740, which goes to camera pixels and then to world space; the result is that
            // point's world x, not a length.
            float rangeX = screenWidthHalf + stageRange;
            float camX = ScreenToCameraScreen(cam, rangeX);
            return cam.ScreenToWorldPoint(new Vector3(camX, 0.0f, 0.0f)).x;
        }
        return 0.0f;
    }


    // FixScreenToMainScreen
    public static Vector3 FixScreenToMainScreen(float x, float y)
    {
        sysSpriteSetting set = m_Instance;
        Vector2 offset = FixScreenToScreen(x, y);

        // 座標をスクリーンのサイズで計算
        Vector3 winPos = Vector3.zero;
        // Goes from fixed to logical to whole-Screen pixels, keeping Y in the logical top-down
        // direction rather than flipping it as ScreenToCameraScreen does.
        winPos.x = (offset.x / set.m_ScreenWidth) * Screen.width;
        winPos.y = (offset.y / set.m_ScreenHeight) * Screen.height;
        winPos.z = 0.0f;

        return winPos;
    }




    /* メンバ関数 */
    private void Awake()
    {
        // 実スクリーンサイズに倣って、画面引き伸ばし
        Vector2 fixSize = new Vector2(m_ScreenWidth, m_ScreenHeight);

        // Example: HORIZONTAL on a 1024x768 device with a 1136x640 design gives width 640 × 1.333
        // ≈ 853, narrower than 1136. The mode switches to VERTICAL, and height becomes 1136 × 0.75
        // = 852, giving a 1136x852 screen around the 1136x640 fixed area.
        if (m_ScreenSync == sysSpriteController.ScreenSync.HORIZONTAL)
        {
            Vector2 retSize = ScreenSyncHorizontal(fixSize);
            float surplus = (retSize.x - m_ScreenWidth) * 0.5f;
            // A negative surplus means the logical screen would be smaller than the design size on
            // this axis, so the other axis is stretched instead.
            if (surplus < 0.0f)
            {
                m_ScreenSync = sysSpriteController.ScreenSync.VERTICAL;
                retSize = ScreenSyncVertical(fixSize);
            }
            fixSize = retSize;
        }
        else if (m_ScreenSync == sysSpriteController.ScreenSync.VERTICAL)
        {
            Vector2 retSize = ScreenSyncVertical(fixSize);
            float surplus = (retSize.y - m_ScreenHeight) * 0.5f;
            if (surplus < 0.0f)
            {
                m_ScreenSync = sysSpriteController.ScreenSync.HORIZONTAL;
                retSize = ScreenSyncHorizontal(fixSize);
            }
            fixSize = retSize;
        }

        // The fixed size takes the design values before they are replaced below. With any other
        // sync mode, fixSize stays the design size and both sizes come out equal.
        m_FixScreenWidth = m_ScreenWidth;
        m_FixScreenHeight = m_ScreenHeight;
        m_FixScreenWidthHalf = m_FixScreenWidth * 0.5f;
        m_FixScreenHeightHalf = m_FixScreenHeight * 0.5f;

        m_ScreenWidth = fixSize.x;
        m_ScreenHeight = fixSize.y;
        m_ScreenWidthHalf = m_ScreenWidth * 0.5f;
        m_ScreenHeightHalf = m_ScreenHeight * 0.5f;
    }

    // Start
    protected virtual void Start()
    {
		// Initialize comes from the base singleton and runs here in Start, after Awake has set the
		// sizes.
		Object.DontDestroyOnLoad(this);
        Initialize();
    }


    // 水平方向への引き伸ばし
    private Vector2 ScreenSyncHorizontal(Vector2 screenSize)
    {
        Vector2 ret = screenSize;

        float rate = (float)Screen.width / ((float)Screen.height);
        // Keeps the height and sets width to height × device aspect, e.g. 640 × 2000/1000 = 1280.
        ret.x = screenSize.y * rate;

        return ret;
    }
    // 垂直方向への引き伸ばし
    private Vector2 ScreenSyncVertical(Vector2 screenSize)
    {
        Vector2 ret = screenSize;

        float rate = (float)Screen.height / ((float)Screen.width);
        // Keeps the width and sets height to width × device height/width.
        ret.y = screenSize.x * rate;

        return ret;
    }
}
