/*
 * Holds game-wide state in one component instance: battle info, player description, a value list,
 * a task runner, a random source, the auto-mode flag and pause state. CreateInstance builds the
 * GameObject through sysMonoSingletonUtil, fetches the component and runs Initialize, which sets
 * up the value list and task runner once. From then on, Update ticks the task runner every frame
 * unless paused, and a level load resets it. LoadCommon and ClearCommonBundle load and unload the
 * shared "shader" asset bundle.
 */
using UnityEngine;
using System.Collections;
using System;


// ------------------------------------------------
// ゲーム全体で共通な処理
// ------------------------------------------------
[AddComponentMenu("Scripts/Game/appCommon")]
public class appCommon : MonoBehaviour {
    // ------------------------------------------------
    // メンバ変数
    // ------------------------------------------------
    // インスタンス.
    protected static appCommon m_Instance = null;

    // 初期化が済んだかどうか.
    protected bool m_Initialize = false;
    /// <summary>
    /// This property and IsInitialized() report the same flag, which only Initialize sets to true.
    /// </summary>
    public bool isInitialized
	{
		get
		{
			return m_Initialize;
		}
	}
	public bool IsInitialized()
	{
		return m_Initialize;
	}


    // ポーズ中かどうか.
    protected sysPauseProc m_PauseProc = sysPauseProc.Default;

	/// <summary>
	/// Read from m_PauseProc, which starts as sysPauseProc.Default; while it reports paused, Update
	/// skips the task runner.
	/// </summary>
	public bool isPaused
	{
		get
		{
			return m_PauseProc.isPaused;
		}
	}
	public bool IsPaused()
	{
		return m_PauseProc.isPaused;
	}

    // タスク.
    protected sysTask m_Task = new sysTask();

	// +-------------------------
	// マルチで使用する共通パラム
	// +-------------------------
	[SerializeField]
	private appGameParam.BattleInfo m_BattleInfo = new appGameParam.BattleInfo();

	public appGameParam.BattleInfo battleInfo
	{
		get
		{
			return m_BattleInfo;
		}
	}

	[SerializeField]
	private appTeamPlayer.Desc m_PlayerDesc = new appTeamPlayer.Desc();

	public appTeamPlayer.Desc playerDesc
	{
		get
		{
			return m_PlayerDesc;
		}
	}

	// +-------------------------

    // 値のリストを保持
    [SerializeField]
    private sysValueList m_ValueList = new sysValueList();

	public sysValueList valueList
	{
		get
		{
			return m_ValueList;
		}
	}


    /// <summary>
    /// Set by OnAutoMode and OffAutoMode, but IsAutoMode reports it only outside multiplayer.
    /// </summary>
    [SerializeField]
    private bool m_AutoMode = false;

    public sysTask task {
        get {
            return m_Task;
        }
    }

    private sysRandom m_Random = new sysRandom();
    public sysRandom Random
    {
        get
        {
            return m_Random;
        }
    }


	/// <summary>
	/// Stays null until CreateInstance succeeds; reading it never creates the component.
	/// </summary>
	public static appCommon instance
	{
		get
		{
			return m_Instance;
		}
		
	}

    public static bool HasInstance() {
        return m_Instance != null;
    }

    // ------------------------------------------------
    // メソッド
    // ------------------------------------------------
    // 生成.
    public static void CreateInstance() {
       // Unity's bool conversion treats a destroyed component as false, so a destroyed instance is
       // recreated here too.
       if(!m_Instance) {
            GameObject go = sysMonoSingletonUtil.CreateObject(typeof(appCommon));
            if (go != null) {
                m_Instance = go.GetComponent<appCommon>();
                if (m_Instance == null) {
                    Debug.LogError("Non component > Singleton/appCommon");
                    Application.Quit();
                }
                m_Instance.Initialize();
            }
       }
    }

    // 最初にGameObjectが有効になったときに
    private void Awake()
    {
        
    }

    public void Initialize()
	{
		// Repeat calls return early, so the value list and task runner are initialized once per
		// instance.
		if ( isInitialized ) return;

		// 各種
        m_ValueList.Initialize();
        m_Task.Initialize();
		m_Initialize = true;
    }


    // 更新.
    private void Update()
    {
        if (!isPaused)
        {
            m_Task.Update();
        }
    }

    /// <summary>
    /// Coroutine: if the shader bundle is not already loaded, it requests it, yields one frame per
    /// poll while the request is busy, then flags the loaded info dontDestroy. If the bundle is
    /// already loaded, it finishes without yielding.
    /// </summary>
    public IEnumerator LoadCommon() {
        // common common assetbundle.
        if (appAsset.loader.GetLoadedInfo("shader") == null) {
            sysAssetLoader.RequestInfo req = appAsset.loader.LoadAssetBundle("shader");
            while (req.isBusy) {
                yield return null; 
            }
            req.info.dontDestroy = true;
        }
    }

    /// <summary>
    /// Unloads the shader bundle through the loader when it is loaded, and does nothing otherwise.
    /// </summary>
    public void ClearCommonBundle() {
        sysAssetLoader.LoadedInfo info = appAsset.loader.GetLoadedInfo("shader");
        if (info != null) {
            appAsset.loader.Unload(info);
        }
    }

    // 経過時間取得
    public float GetBattleTime()
    {
		return (float)m_BattleInfo.timer;
    }

    // チュートリアルかどうか
    public bool IsTutorial()
    {
		return (bool)m_BattleInfo.isTutorial;
    }


	// バトルクリアしているかどうか.
	public bool IsBattleClear()
	{
		return m_BattleInfo.result == appCommonParam.StageResult.GAMECLEAR;
	}

	//オートモードのON/OFF
	public void OnAutoMode()
	{
		m_AutoMode = true;
	}
	
	public void OffAutoMode()
	{
		m_AutoMode = false;
	}


	public bool IsAutoMode()
	{
        // Multiplayer battles always report auto mode off, whatever m_AutoMode holds.
        if(battleInfo.isMultiPlay)
        {
            return false;
        }
		return m_AutoMode;
	}


    //レベルロードが終了してから呼ばれる.
    private void OnLevelWasLoaded(int level)
    {
        // Unity calls this after a level load, and the task runner is reset for the new level.
        m_Task.Reset();
    }

    // プレイヤー人数に応じたボスのライフの倍率を取得する
    public static float GetBossLifeRate(int teamNum)
    {
        // Starts at 1 and, for 2 or 3 teams, takes the configured multiplier only if it is larger,
        // so the rate never drops below 1: multi2_life 1.5 gives 1.5, while 0.8 gives 1. Any other
        // team count returns 1.
        float rate = 1f;

        if (teamNum == 2)
        {
            float rate2 = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "multi2_life");
            rate = rate < rate2 ? rate2 : rate;
        }
        else if (teamNum == 3)
        {
            float rate3 = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "multi3_life");
            rate = rate < rate3 ? rate3 : rate;
        }

        return rate;
    }
}
