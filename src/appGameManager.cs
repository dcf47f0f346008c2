using UnityEngine;
using System.Collections;


// ------------------------------------------------
// ゲーム全体を管理する処理。
// ------------------------------------------------
#if true
[AddComponentMenu("Scripts/Game/appGameManager")]
public class appGameManager : sysGameManager
{
    // ------------------------------------------------
    // 変数
    // ------------------------------------------------
    private static appGameManager m_Instance;


    // ------------------------------------------------
    // プロパティ
    // ------------------------------------------------
    public static appGameManager instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = (appGameManager)FindObjectOfType(typeof(appGameManager));

                // 作られていない場合は動的に生成する.
                if (m_Instance == null)
                {
                    GameObject go = sysMonoSingletonUtil.CreateObject(typeof(appGameManager));
                    if (go != null)
                    {
                        m_Instance = go.GetComponent<appGameManager>();
                        if (m_Instance == null)
                        {
                            Debug.LogError("Non component > Singleton/appGameManager");
                            Application.Quit();
                        }
                        m_Instance.Initialize();
                    }
                }
            }

            return m_Instance;
        }
    }

    public static readonly string VERSION = "20160419";

    public static bool HasInstance()
    {
        return m_Instance != null;
    }
    public override void Initialize()
    {
        if (isInitialized) return;

		base.Initialize();

        // 基盤.
        // ネットワーク.
        appNetworkUtil.RegistClientTimeAtBoot();

        // システム.
        sysUtilPlugin.RegistSystemClockAtBoot();

        // ネイティブ.
        appNativeUtil.Initialize(sysUtilPlugin.GetBundleVersion("1.4.2"));

        // スレッドマネージャ.
        if (!sysThreadManager.HasInstance())
        {
            sysThreadManager.instance.Initialize();
        }

        // 割込み.
        if (!sysInterruptManager.HasInstance()) {
            sysMonoSingleton<sysInterruptManager>.instance.Initialize();
        }
			
        if (!appNetwork.HasInstance())
        {
            appNetwork.instance.Initialize();
        }

        // アセット管理.
        if (!appAsset.HasInstance())
        {
            appAsset.instance.Initialize();
        }

        // サウンド.
        if (!appSoundManager.HasInstance())
        {
            appSoundManager.instance.Initialize();
        }

        // ゲーム全体に影響するもの.
        if (!appCommon.HasInstance())
        {
            appCommon.CreateInstance();
        }

		// パラメータ管理.
		appMessageParam.Initialize();
        appCharaParam.Initialize();
        appBossParam.Initialize();
        appGimmickParam.Initialize();

        // スクリーンスリープはシステム設定に従う
        Screen.sleepTimeout = SleepTimeout.SystemSetting;    
    }


    protected override void Update()
    {
        base.Update();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            sysMonoSingleton<sysNetwork>.instance.SetSlept();
        } else
        {
            appHomeScene homeScene = sysSceneManager.instance.current as appHomeScene;

            if (homeScene != null)
            {
                homeScene.SetSlept();
            }
            if(sysSceneManager.instance != null && sysSceneManager.instance.current != null)
            {
                appScene curScene = sysSceneManager.instance.current as appScene;
                if(curScene!=null)
                {
                    curScene.CreateInterrupt();
                }
            }
        }
    }
}
#endif


#region --- appInterruptBELDARIXSession
/// <summary>
/// 移行処理割込み.
/// </summary>
static class appInterruptMigrateSession 
{
    //--------------------------------------------------------------------
    // 定義.
    //--------------------------------------------------------------------
    public enum ResultType
    {
        None = 0,
        Success = 1,
        NoUser = 2,
        Migrated = 3,
    }

    private const string KEY_PROC = "migrateProc";


    //--------------------------------------------------------------------
    // 汎用.
    //--------------------------------------------------------------------
    public static IEnumerator Coroutine_Interrupt(sysInterruptManager.Job job)
    {
        appDebugMenu.LogWarning("migrate interrupt start");
        if (job == null)
        {   
            yield break;
        }

        // 移行用セッションが有効かどうか.
        if (!HaveMigrateSession())
        {   
            job.isEnd = true;    
            appDebugMenu.LogWarning("migrate sessionがない");
            yield break;
        }

        // apiセッションが有効かどうか.
        if (appNetwork.instance == null || appNetwork.instance.haveSID == false)
        {
            job.isEnd = true;
            appDebugMenu.LogWarning("api sessionがない");
            yield break;
        }

        // 移管済みチェック
        if (appPlayerPrefs.isHadMigrated)
        {
            // 移行済み.
            job.isEnd = true;
            CallNewBKS(ResultType.Migrated);
            appDebugMenu.LogWarning("移行済み");
            yield break;
        }

        // シーン遷移が完了しているかどうか.
        if (sysSceneManager.instance != null)
        {
            sysScene scene = sysSceneManager.instance.current;
            if (scene != null)
            {
                while (scene.IsIdle() == false || scene.IsSceneChange()) {
                    yield return null;
                }
            }
        }


        // このタイミングでは、他の通信があるとハマる. 
        {
            bool isConnectIconOn = false;		// アイコンを出しているかどうか.
            bool isProcEnd = false;
            // 通信中なら待つ.
            if(sysNetwork.instance.IsConnecting)
            {
                yield return null;
            }
            // ロード中以外なら、アイコン出す.
            if(NGUILoading.HasInstance() == false)
            {
                isConnectIconOn = true;
                appUIUtil.StartConnectingIcon();
            }


            // 古い鍵を削除し、トークンをもらう.
            DeleteMigrateKey();
            appNetElm_MigrationInitiate api = new appNetElm_MigrationInitiate();

            // 通信完了時.
            api.OnCnctEnd = () =>
            {
                if (isConnectIconOn)
                {
                    appUIUtil.CloseConnectingIcon();
                }
            };

            // 通信エラー時.
            api.OnError = (appNetworkElement elm) =>
            {
                isProcEnd = true;
                appDebugMenu.LogWarning("appNetElm_MigrationInitiate api エラー");
            };

            // 通信成功時.
            api.OnSuccess = (appNetworkElement elm) =>
            {
                isProcEnd = true;

                appNetElm_MigrationInitiate.Response res = api.GetResponse<appNetElm_MigrationInitiate.Response>();

                if (res != null)
                {
                    appPlayerPrefs.migrateToken = res.token;
                    CallNewBKS(ResultType.Success);
                }
                
            };


            appNetwork.instance.RequestAdd(api);

            // 通信終了を待つ.
            while (api.IsWait || api.IsConnecting)
            {
                yield return null;
            }
            while(isProcEnd == false)
            {
                yield return null;
            }
        }
        job.isEnd = true;
        appDebugMenu.LogWarning("migrate session終了");
    }

    public static void DeleteMigrateKey()
    {
        // セッションを削除.
        UnityEngine.PlayerPrefs.DeleteKey(appInterruptMigrateSession.KEY_PROC);
    }

    //--------------------------------------------------------------------
    // ダッシュからの呼び出しで立ったフラグ.
    //--------------------------------------------------------------------
    public static bool HaveMigrateSession()
    {
        return UnityEngine.PlayerPrefs.GetInt(KEY_PROC, -1) == 1;
    }



    public static void CallNewBKS(ResultType resultType)
    {
        DeleteMigrateKey();

        // 次のBKSにパラメータ持たせて呼ぶ.
        // 「token」、「result」、「fid」、「username」
        string communicateURL = "bksdash-app://migrate/?" + "token=" + appPlayerPrefs.migrateToken +"&result=" +((int)resultType) + "&fid=" + appPlayerPrefs.GetFriendCode().ToString() + "&username=" + WWW.EscapeURL(appPlayerPrefs.GetUserName());
        appDebugMenu.LogWarning("call app >> bksdash-app://migrate/ result=" + ((int)resultType));
        sysUtilPlugin.OpenURL(communicateURL);
    }


}

/// <summary>
/// 外部連携の割込み.
/// </summary>
static class appBELDARIXSession
{
    //--------------------------------------------------------------------
    // 汎用.
    //--------------------------------------------------------------------
    public static IEnumerator Coroutine_Interrupt(sysInterruptManager.Job job)
    {
        if (job == null)
        {   
            yield break;
        }

        // xflagからのセッションが有効かどうか.
        if (!HaveBELDARIXAppSession())
        {   
            job.isEnd = true;    
            appDebugMenu.LogWarning("beldarix sessionがない");
            yield break;
        }

        // apiセッションが有効かどうか.
        if (appNetwork.instance == null || appNetwork.instance.haveSID == false)
        {
            job.isEnd = true;
            appDebugMenu.LogWarning("api sessionがない");
            yield break;
        }


        // シーン遷移が完了しているかどうか.
        if (sysSceneManager.instance != null)
        {
            sysScene scene = sysSceneManager.instance.current;
            if (scene != null)
            {
                while (scene.IsIdle() == false || scene.IsSceneChange()) {
                    yield return null;
                }
            }
        }


        // 通信を行う.
        // このタイミングでは、他の通信があるとハマる. 
        {
            bool isConnectIconOn  = false;		// アイコンを出しているかどうか.
            bool isProcEnd = false;
            // 通信中なら待つ.
            if(sysNetwork.instance.IsConnecting)
            {
                yield return null;
            }
            // ロード中以外なら、アイコン出す.
            if(NGUILoading.HasInstance() == false)
            {
                isConnectIconOn = true;
                appUIUtil.StartConnectingIcon();
            }


            // 古い鍵を削除し、トークンをもらう.
            string session = UnityEngine.PlayerPrefs.GetString("session");
            UnityEngine.PlayerPrefs.DeleteKey("session");
            UnityEngine.PlayerPrefs.DeleteKey("sessionProc");

            appNetElm_BeldarixToken api = new appNetElm_BeldarixToken(new appNetElm_BeldarixToken.Request(){session_code = session});
            // 通信完了時.
            api.OnCnctEnd = () =>
            {
                if (isConnectIconOn)
                {
                    appUIUtil.CloseConnectingIcon();
                }
            };
            // 通信エラー時.
            api.OnError = (appNetworkElement elm) =>
            {
                isProcEnd = true;
                appDebugMenu.LogWarning("beldarix session api エラー");
            };

            // 通信成功時.
            api.OnSuccess = (appNetworkElement elm) =>
            {
                isProcEnd = true;

                appNetElm_BeldarixToken.Response res = api.GetResponse<appNetElm_BeldarixToken.Response>();

                if (res != null)
                {
                    appPlayerPrefs.beldarixToken = res.token;
                    CallBELDARIXApp();
                }
                
            };


            appNetwork.instance.RequestAdd(api);

            // 通信終了を待つ.
            while (api.IsWait || api.IsConnecting)
            {
                yield return null;
            }
            while(isProcEnd == false)
            {
                yield return null;
            }
        }
        job.isEnd = true;
        appDebugMenu.LogWarning("beldarix session終了");
    }
    
    //--------------------------------------------------------------------
    // ダッシュからの呼び出しで立ったフラグ.
    //--------------------------------------------------------------------
    public static bool HaveBELDARIXAppSession()
    {
        return UnityEngine.PlayerPrefs.GetInt("sessionProc", -1) == 1;
    }


    public static void CallBELDARIXApp()
    {
        string communicateURL = "beldarix-app://connect/?id_token=" + appPlayerPrefs.beldarixToken;
        appDebugMenu.LogWarning("call app >> beldarix-app://connect/");
        sysUtilPlugin.OpenURL(communicateURL);
    }

}


// appInterruptBELDARIXSession
#endregion
