using UnityEngine;

[AddComponentMenu("Scripts/Game/appResources")]
public class appResources : sysResources
{
    //==============================================================================
    // 変数（SerializeField）
    //==============================================================================

    //==============================================================================
    // デリゲート
    //==============================================================================

    //==============================================================================
    // 変数
    //==============================================================================
    private sysCipher.SharedKey			m_SharedKey					= null;

    //==============================================================================
    // 定数
    //==============================================================================

    //==============================================================================
    // クラス 定義
    //==============================================================================

    //==============================================================================
    // 関数
    //==============================================================================
    #region シングルトン

    /*
     * シングルトンを使うならシーンに初期配置すること
     */
    private static appResources m_Instance = null;
    /// <summary>
    /// Lazily resolves the singleton: first a scene instance, then one created through
    /// sysMonoSingletonUtil; the app quits if the created object lacks this component.
    /// </summary>
    public static appResources instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(appResources)) as appResources;

                if (m_Instance == null)
                {
                    GameObject obj = sysMonoSingletonUtil.CreateObject(typeof(appResources));

                    if (obj != null)
                    {
                        m_Instance = obj.GetComponent<appResources>();

                        if (m_Instance == null)
                        {
                            Debug.LogError("Non component > Singleton/appResources");
                            Application.Quit();
                        }
                    }
                }
            }

            return m_Instance;
        }
    }
    /// <summary>
    /// Unlike instance, this never creates the object, so it can be polled without side effects.
    /// </summary>
    public static bool HasInstance()
    {
        return (m_Instance != null);
    }

    #endregion

	//==========================================================================
	// 初期処理関数・更新処理関数
	//==========================================================================
	/*
	 * 初期化
	 */
	public override void Initialize()
	{
		//０−２．初期化済みチェック
		if(isInitialized == true){ return; }
        
        // Runs only once; a second call returns early on isInitialized.
        base.Initialize();
	}

	/*
	 * 更新
	 */	
	protected override void Update()
	{
        base.Update();
	}

    /*
     * 共有キーの取得
     */
    public override sysCipher.SharedKey GetSharedKey()
    {
        // The key is created on first request and cached, so every caller shares the same
        // instance.
        if(m_SharedKey == null)
        {
            m_SharedKey = sysCipher.CreateSharedKey("default");
        }

        return m_SharedKey;
    }

    /*
     * リクエスト
     */
    public void LevelRequest(string levelName)
    {
        // Names other than "title" and "game" are ignored without error.
        switch(levelName)
        {
            case "title":		Request_Title();	break;
            case "game":		Request_Game();		break;
        }
    }

    /*
     * タイトル
     */
    private void Request_Title()
    {
    }

    /*
     * ゲーム
     */
    private void Request_Game()
    {
    }

    //==========================================================================
    // 継承関数
    //==========================================================================
    // エラー処理
    protected override void OnError_Begin(RequestInfo req)
    {
        base.OnError_Begin(req);

        // Builds the system window prefab under the ANCHOR_2D object; this throws if no object
        // carries that tag.
        GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Panel_SystemWindow")) as GameObject;

        if (obj != null)
        {
            obj.transform.parent        = GameObject.FindGameObjectWithTag("ANCHOR_2D").transform;
            obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            obj.transform.localScale    = Vector3.one;

            NGUIWindowBase window = appSystemWindow.instance.Activate("Retry");

            if (window != null)
            {
                string msg = req.error.subText;

                if (string.IsNullOrEmpty(msg) == false)
                {
                    msg += "\n\n";
                }

                // "button" defaults to 0 (retry), so closing the window without pressing back
                // retries the request.
                window.valueList.AddField("button", 0);

                window.valueList.SetField("Title",  req.error.codeText);
                window.valueList.SetField("Msg",    msg + "リトライしますか？");

                // The close handler reads the button chosen by the retry or back handlers below: 0
                // retries, anything else pushes the title scene.
                window.AddEvent(NGUIWindowBase.EVENT_CLOSED,
                (desc) =>
                {
                    int param = window.valueList.GetFieldInt("button");
                    if (param == 0) { req.Retry(); } else { sysSceneManager.instance.current.PushScene("title"); }
                    appSystemWindow.Destroy();
                });

                // Retry and back only record the choice and deactivate the window; the action
                // itself runs in the closed handler.
                window.AddEvent(NGUIWindowBase.EVENT_RETRY,
                (desc) =>
                {
                    Debug.Log("retry");
                    window.valueList.SetField("button", 0);
                    appSystemWindow.instance.Disactivate();
                });

                window.AddEvent(NGUIWindowBase.EVENT_BACK,
                (desc) =>
                {
                    Debug.Log("back");
                    window.valueList.SetField("button", 1);
                    appSystemWindow.instance.Disactivate();
                });
            }
        }
    }
    protected override void OnError_Main(RequestInfo req)
    {
    }
    protected override void OnError_End(RequestInfo req)
    {
    }
}
