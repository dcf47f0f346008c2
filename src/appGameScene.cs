/*
 * Runs the battle scene on top of the shared scene base. OnStart refuses to start until every
 * battle manager singleton exists, Initialize then sets them up in dependency order and calls
 * Startup, and Release tears them down before the base and the atlas container. While a battle
 * runs, the scene keeps a multiplayer battle timer moving across app suspends, picks the stage's
 * music, warms caches that IsCacheLoaded polls by task name, and gives static helpers that reach
 * the main view through the current scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// ゲームシーンの定義です。
/// </summary>
[AddComponentMenu("Scripts/Scene/appGameScene")]
public class appGameScene : appScene
{
	/// <summary>
	/// Real time at the moment the app was suspended. It is read back on resume to measure how long
	/// the app slept.
	/// </summary>
	ObscuredFloat m_SleepTime;

	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus) {
			m_SleepTime = Time.realtimeSinceStartup;
		} else {
			// For example, suspended at 100.0 s and resumed at 112.5 s gives 12.5 s. In a
			// multiplayer battle that is not paused, that time is added to the battle timer so the
			// timer does not lag behind while the app slept.
			float elaps = Time.realtimeSinceStartup - (float)m_SleepTime;
			if (appCommon.HasInstance() && appCommon.instance.battleInfo.isMultiPlay && !appCommon.instance.battleInfo.isPause){
				appCommon.instance.battleInfo.timer += elaps;
			}
			appDebugMenu.Log("sleep elaps > " + elaps);
			ResetScreenOrientation();
		}
	}

	// Unity標準実装


	/// <summary>
	/// 初期化時のイベントです。
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
	}

	// 継承実装


	/// <summary>
	/// 読み込みポストコルーチンです。
	/// </summary>
	protected override IEnumerator LoadPost()
	{
		// Projectile parameters load only once: if they are already valid from an earlier battle,
		// this step is skipped. When they are loaded, the coroutine waits for the load to finish.
		if (!appProjectileParam.isValid) {
			appProjectileParam.Initialize();
			yield return StartCoroutine(appProjectileParam.Load());
		}
	}

	/// <summary>
	/// Returns false while the base start fails or while any battle singleton is still missing.
	/// Initialize calls each of these instances without null checks, so every manager added there
	/// needs a check here too.
	/// </summary>
	protected override bool OnStart()
	{
		if (!base.OnStart())
		{
			return false;
		}
		
		// メモ：インスタンスの生成チェック

		if (appCameraOperator.instance == null)
		{
			return false;
		}
		
		if (appStageManager.instance == null)
		{
			return false;
		}

		if (appCharaManager.instance == null)
		{
			return false;
		}

		
		if (appGimmickManager.instance == null)
		{
			return false;
		}

		if (appProjectileManager.instance == null)
		{
			return false;
		}

		if (appEffectController.instance == null)
		{
			return false;
		}
		
		if (appUiEffectController.instance == null)
		{
			return false;
		}

		if (appItemController.instance == null)
		{
			return false;
		}

		if (appTeamManager.instance == null)
		{
			return false;
		}

		if (appBattleEvent.instance == null)
		{
			return false;
		}

		if (appAttackController.instance == null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// 初期化イベントです。
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		// The object layer is created before any manager is initialized. The battle event is
		// initialized after the team manager because it takes that manager's player list.
		appObjectLayer.Create();

		// カメラの初期化
		appCameraOperator.instance.Initialize();
		
		// ステージの初期化
		appStageManager.instance.Initialize();

		// キャラクターの初期化
		appCharaManager.instance.Initialize();

		// ギミックの初期化
		appGimmickManager.instance.Initialize();

		// 弾丸の初期化
		appProjectileManager.instance.Initialize();
		
		// エフェクトの初期化
		appEffectController.instance.Initialize();
		
		// UIエフェクトの初期化
		appUiEffectController.instance.Initialize();
		
		// アイテムの初期化
		appItemController.instance.Initialize();
		
		// チームの初期化
		appTeamManager.instance.Initialize();
		
		// 応援の初期化
		appBattleEvent.instance.Initialize(appTeamManager.instance.GetPlayers());
		
		// チェイスゲージの初期化
		appAttackController.instance.Initialize();

		// エフェクトフラッシュの初期化
		sysFlash.Initialize();

		// ゲーム用UIAtlasコンテナの初期化
		appUIAtlasContainer.Create();

		// バトル情報を初期化する
		appCommon.instance.battleInfo.Initialize();

		// セキュリティログを初期化する
		sysMonoSingleton<sysSecurityLog>.instance.Initialize();

		// Startup runs last, once every manager, the battle info and the security log are ready.
		Startup();
	}
	
	/// <summary>
	/// リリースイベントです。
	/// </summary>
	public override void Release()
	{
		// カメラのリリース
		appCameraOperator.instance.Release();
		
		// オブジェクトレイヤーの削除
		appObjectLayer.Destroy();
		
		// チーム管理のリリース
		appTeamManager.instance.Release();
		
		// 応援のリリース
		appBattleEvent.instance.Release();
		
		// チェイスゲージのリリース
		appAttackController.instance.Release();
		
		// ステージ管理のリリース
		appStageManager.instance.Release();

		// ギミック管理のリリース
		appGimmickManager.instance.Release();
		
		// キャラクター管理のリリース
		appCharaManager.instance.Release();
		
		// 弾丸管理のリリース
		appProjectileManager.instance.Release();

		// アイテム管理のリリース
		if (appItemController.HasInstance()) {
			// These three releases are guarded, so a scene torn down before these controllers
			// existed does not create them just to release them.
			appItemController.instance.Release();
		}
		
		// エフェクト管理のリリース
		if (appUiEffectController.HasInstance()) {
			appUiEffectController.instance.Release();
		}
		
		// エフェクト管理のリリース
		if (sysEffectController.HasInstance()) {
			appEffectController.instance.Release();
		}

		// The atlas container is destroyed after the base release, in the reverse order of its
		// creation in Initialize.
		base.Release();

		// ゲーム用UIAtlasコンテナのリリース
		appUIAtlasContainer.Destroy();
	}

	/// <summary>
	/// 更新イベントです。
	/// </summary>
	protected override void Update()
	{
		// The base update runs even before initialization. The flash update waits until the scene
		// is initialized, because sysFlash is only set up in Initialize.
		base.Update();

		if (!isInitialized) {
			return;
		}

		sysFlash.Update();
	}

	public void PlayBGM()
	{
		// Picks the battle music. The default is "battle01". When resuming, the quest is found
		// through the saved map id; otherwise, or when that lookup fails, it comes from the
		// "quest" value. A non-empty BGM key on the stage data replaces the default.
		string bgm = "battle01";
		string questId = appCommon.instance.valueList.GetFieldString("quest");
		appStageParam.QuestData questData = null;
		if (appCommon.instance.valueList.GetFieldBool("resume")){
			uint mapId = appPlayerPrefs.resumeData.map_id;
			questData = appStageParam.GetQuestDataFromMapId(mapId.ToString());
		}
		if(questData == null){
			questData = appStageParam.GetQuestData(questId);
		}
		if (questData != null)
		{
			appStageParam.Data stageData = questData.GetData();
			if (stageData != null)
			{
				string tmpKey = stageData.GetBgmKey();
				if (!string.IsNullOrEmpty(tmpKey))
				{
					bgm = tmpKey;
				}
			}
		}
		appSoundManager.instance.PlayBGM(bgm);
	}

	/// <summary>
	/// Unlike the base handler, this override only records the detection in the security log. It
	/// shows no dialog and does not pause the game.
	/// </summary>
	protected override void OnCheat()
	{
		sysMonoSingleton<sysSecurityLog>.instance.AddCheat();
	}



	// メモ：キャッシュを開始する
	public void CacheLoad()
	{
		// In safe mode the projectile cache is skipped, so IsCacheLoaded does not wait on
		// "proj_cache". The task names must match the names IsCacheLoaded checks.
		if(!appPlayerPrefs.GetSafeMode()){
			appCommon.instance.task.Add("proj_cache", appProjectileManager.instance.CacheLoad());
		}
		appCommon.instance.task.Add("ui_cache", appUIRootContainer.instance.CacheLoad());
		appUIAtlasContainer.instance.AtlasLoad("atlas_ingame", true);
		appUIAtlasContainer.instance.AtlasLoadBuiltin("atlas_item");
		string wordFileExtensionString = "_ja";
		// This builds the atlas name "atlas_word_ja".
		appUIAtlasContainer.instance.AtlasLoad("atlas_word" + wordFileExtensionString, true);
		appUIAtlasContainer.instance.AtlasLoad("atlas_charactericondivision", true);
	}

	// メモ：キャッシュを終了する
	public bool IsCacheLoaded()
	{
		// Returns true only when neither cache task is still running and the atlas container is
		// not busy.
		bool isLoaded = true;
		if (appCommon.instance.task.IsRoutine("proj_cache")){
			isLoaded = false;
		}
		if (appCommon.instance.task.IsRoutine("ui_cache")){
			isLoaded = false;
		}
		if (appUIAtlasContainer.instance.IsBusy())
		{
			isLoaded = false;
		}
		return isLoaded;
	}

	// ===========================================================
	// ステート


	/// <summary>
	/// メインステート開始のハンドリング
	/// </summary>
	protected override void StateIdle_Begin(sysStateMachine state)
	{
		// Input events to views are enabled only during the idle state and paused again when idle
		// ends.
		viewController.eventPause = false;
	}

	/// <summary>
	/// メインステートのハンドリング
	/// </summary>
	protected override void StateIdle(sysStateMachine state)
	{
	}
	
	/// <summary>
	/// メインステート終了のハンドリング
	/// </summary>
	protected override void StateIdle_End(sysStateMachine state)
	{
		viewController.eventPause = true;
	}


	// ステート


	/// <summary>
	/// 読み込みポスト開始のハンドリング
	/// </summary>
	protected override void StateLoadPost_Begin(sysStateMachine state)
	{

	}
	
	/// <summary>
	/// 読み込みポストのハンドリング
	/// </summary>
	protected override void StateLoadPost(sysStateMachine state)
	{
		bool isFinish = true;

		if(isFinish)
		{
			// Setup is requested on the first tick of this state.
			RequestState("setup");
		}
	}
	
	/// <summary>
	/// 読み込みポスト終了のハンドリング
	/// </summary>
	protected override void StateLoadPost_End(sysStateMachine state)
	{

	}

	/// <summary>
	/// セットアップステート開始のハンドリング
	/// </summary>
	protected override void StateSetup_Begin(sysStateMachine state)
	{
		base.StateSetup_Begin(state);

		// ビューを開く
		if (!appPhotonManager.HasInstance()){
			// Which main view is used depends on whether a Photon manager exists: the multiplayer
			// view when it does, the single-player view otherwise. Both are pushed under the name
			// "gameMain", which the static helpers below look up.
			viewController.Push("gameMain", new appGameMainView("gameMain"));
		}else{
			viewController.Push("gameMain", new appGameMultiView("gameMain"));
		}
	}

	/// <summary>
	/// セットアップステートのハンドリング
	/// </summary>
	protected override void StateSetup(sysStateMachine state)
	{
		sysViewLayer layer = viewController.GetLayerTop();
		if (layer != null && layer.isOpened)
		{
			// Setup stays in this state until the top view layer reports it is opened.
			RequestState("idle");
		}
	}
	
	/// <summary>
	/// セットアップステート終了のハンドリング
	/// </summary>
	protected override void StateSetup_End(sysStateMachine state)
	{
		base.StateSetup_End(state);
	}

	public static bool IsStateContinue()
	{
		// Returns false when the current scene is not a game scene, when the "gameMain" layer or
		// view is missing, or when that view is not an appGameMainView.
		var currentScene = sysSceneManager.instance.current as appGameScene;
		if (currentScene != null)
		{
			var viewLayer = currentScene.viewController.GetLayer("gameMain");
			if (viewLayer != null)
			{
				var mainView = viewLayer.GetView("gameMain") as appGameMainView;
				if (mainView != null)
				{
					return mainView.IsGameContinue();
				}
			}
		}
		return false;
	}

	public static void OnBossAppear()
	{
		var currentScene = sysSceneManager.instance.current as appGameScene;
		if (currentScene != null)
		{
			var viewLayer = currentScene.viewController.GetLayer("gameMain");
			if (viewLayer != null)
			{
				// Does nothing under the same conditions in which IsStateContinue returns false.
				var mainView = viewLayer.GetView("gameMain") as appGameMainView;
				if (mainView != null)
				{
					mainView.OnBossAppear(null);
				}
			}
		}
	}

	/// <summary>
	/// シーンのゲームオブジェクトのアクティブをまとめて設定する
	/// </summary>
	public void SetActiveOnChildren(bool isActive)
	{
		// Only direct children are affected. Children already in the requested state are left
		// alone.
		var childCount = transform.childCount;
		for (int i = 0; i < childCount; i ++)
		{
			var child = transform.GetChild(i);
			if (child != null && child.gameObject.activeSelf != isActive)
			{
				child.gameObject.SetActive(isActive);
			}
		}
	}
}
