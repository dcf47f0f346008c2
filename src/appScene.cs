/*
 * Base for every scene in this app. It adds loading of shared data, cheat detection and the
 * loading and tips screens to sysScene. Preparation loads the built-in parameters one after
 * another, and Load then starts the downloadable parameter loads side by side and polls them each
 * frame until all have finished. In the scene changer state, the change waits until the loading
 * window and any tips window are fully opened; when setup ends and the next state is idle, both
 * are closed again. Initialize starts two cheat detectors, and both call the virtual OnCheat.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// シーンの定義です。
/// </summary>
[AddComponentMenu("Scripts/Game/appScene")]
public class appScene : sysScene
{
	public GameObject lightRoot;

	/// <summary>
	/// Always returns false.
	/// </summary>
	public static bool isMapEditView
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// シーンが切り替わったタイミングのイベント
	/// </summary>
	public override void OnSceneChange ()
	{
		base.OnSceneChange ();
	}

	// Unity標準実装


	/// <summary>
	/// 初期化時のイベントです。
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// 初期化前のコルーチンです。
	/// </summary>
	protected override IEnumerator Preparation()
	{
		// When no game manager exists yet, it is set up here before anything else. The one-frame
		// yield follows that setup.
		if (!appGameManager.HasInstance())
		{
			appGameManager.instance.Initialize();
		}
		yield return null;
		// Each built-in parameter set loads only while it is not yet valid, and each load is
		// awaited before the next starts.
		appPlayerPrefs.Initialize ();
		if (!appLocalMessageParam.isValid)
		{
			appLocalMessageParam.Initialize();
			yield return StartCoroutine(appLocalMessageParam.Load());
		}
		if (!appTipsParam.isValidBuiltin)
		{
			appTipsParam.InitializeBuiltin();
			yield return StartCoroutine(appTipsParam.LoadBuiltin());
		}
		if (!appCommonParam.isValid)
		{
			appCommonParam.Initialize();
			yield return StartCoroutine(appCommonParam.Load());
		}
		GC.Collect();
		// The scene manager is cached after a forced garbage collection that clears what the loads
		// above left behind.
		m_SceneManager = sysMonoSingleton<sysGameManager>.instance.sceneManager;
	}

	/// <summary>
	/// 読み込みコルーチンです。
	/// </summary>
	protected override IEnumerator Load()
	{
		// Common data, sound effects and voices load one after another. The parameter loads below
		// are started without waiting for them.
		yield return StartCoroutine(appCommon.instance.LoadCommon());
		if (!appSoundManager.instance.IsSeBundle())
		{
			yield return StartCoroutine(appSoundManager.instance.LoadSe());
		}
		if (!appSoundManager.instance.IsVoiceBundle())
		{
			yield return StartCoroutine(appSoundManager.instance.LoadVoice());
		}

		// Each parameter coroutine is started without being awaited. Completion is detected only
		// by the isLoaded poll further down, so any parameter added here also needs a check in
		// that loop.
		if (!appMessageParam.isValid)
		{
			appMessageParam.Initialize();
			StartCoroutine(appMessageParam.Load());
		}
		if (!appPlayerParam.isValid)
		{
			appPlayerParam.Initialize();
			StartCoroutine(appPlayerParam.Load());
		}
		if (!appExpParam.isValid)
		{
			appExpParam.Initialize();
			StartCoroutine(appExpParam.Load());
		}
		if (!appRarityParam.isValid)
		{
			appRarityParam.Initialize();
			StartCoroutine(appRarityParam.Load());
		}
		if (!appAbilityParam.isValid)
		{
			appAbilityParam.Initialize();
			StartCoroutine(appAbilityParam.Load());
		}
		if (!appProductParam.isValid)
		{
			appProductParam.Initialize();
			StartCoroutine(appProductParam.Load());
		}
		if (!appBombEffectParam.isValid)
		{
			appBombEffectParam.Initialize();
			StartCoroutine(appBombEffectParam.Load());
		}
		if (!appWeatherParam.isValid)
		{
			appWeatherParam.Initialize();
			StartCoroutine(appWeatherParam.Load());
		}
		if (!appStageParam.isValid)
		{
			appStageParam.Initialize();
			StartCoroutine(appStageParam.Load());
		}
		if (!appCharaParam.isValid)
		{
			appCharaParam.Initialize();
			StartCoroutine(appCharaParam.Load());
		}
		if (!appBossParam.isValid)
		{
			appBossParam.Initialize();
			StartCoroutine(appBossParam.Load());
		}
		if (!appGimmickParam.isValid)
		{
			appGimmickParam.Initialize();
			StartCoroutine(appGimmickParam.Load());
		}
		if (!appItemParam.isValid)
		{
			appItemParam.Initialize();
			StartCoroutine(appItemParam.Load());
		}
		// Tips have separate builtin and download states. This pairs InitializeDownload with
		// isDownloadLoaded, not with isValidBuiltin.
		if (!appTipsParam.isValidDownload)
		{
			appTipsParam.InitializeDownload();
			StartCoroutine(appTipsParam.Load());
		}
		if (!appScoreParam.isValid)
		{
			appScoreParam.Initialize();
			StartCoroutine(appScoreParam.Load());
		}
		bool loaded = false;
		// The loop yields at least one frame even when everything is already loaded. It ends on
		// the first pass in which every flag is set.
		do {
			loaded = true;
			if (!appMessageParam.isLoaded){
				loaded = false;
			}
			if (!appPlayerParam.isLoaded){
				loaded = false;
			}
			if (!appExpParam.isLoaded){
				loaded = false;
			}
			if (!appRarityParam.isLoaded){
				loaded = false;
			}
			if (!appAbilityParam.isLoaded){
				loaded = false;
			}
			if (!appProductParam.isLoaded){
				loaded = false;
			}
			if (!appBombEffectParam.isLoaded) {
				loaded = false;
			}
			if (!appWeatherParam.isLoaded) {
				loaded = false;
			}
			if(!appStageParam.isLoaded){
				loaded = false;
			}
			if(!appCharaParam.isLoaded){
				loaded = false;
			}
			if(!appBossParam.isLoaded){
				loaded = false;
			}
			if(!appGimmickParam.isLoaded){
				loaded = false;
			}
			if(!appItemParam.isLoaded){
				loaded = false;
			}
			if (!appTipsParam.isDownloadLoaded)
			{
				loaded = false;
			}
			if(!appScoreParam.isLoaded){
				loaded = false;
			}
			yield return null;
		} while(!loaded);
	}

	/// <summary>
	/// 初期化イベントです。
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		// Both detectors report to the virtual OnCheat, so subclasses can change the response in
		// one place.
		sysMonoSingleton<sysCheatChecker>.instance.StartDetection(OnCheat);
		CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector.StartDetection(OnCheat);
	}

	/// <summary>
	/// 更新イベントです。
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// ゲーム用テクスチャコンテナの更新
		if (appUIAtlasContainer.HasInstance())
		{
			appUIAtlasContainer.instance.Update();
		}
	}

	public void FadeIn()
	{
		if (NGUILoading.HasInstance())
		{
			// The loading window is destroyed only after it reports closed, not at the moment it
			// is deactivated.
			NGUIWindowBase windowBase = NGUILoading.instance.Disactivate();
			if (windowBase != null)
			{
				// メモ：ローディングのクローズ時には破棄する
				windowBase.AddEvent(NGUIWindowBase.EVENT_CLOSED, (e)=>{
					NGUILoading.Destroy();
				});
			}
		}
		
		if (appTipsManager.HasInstance())
		{
			appTipsManager.CloseDeactivate();
		}
	}

	protected virtual void OnCheat()
	{
		// Everything is paused while the dialog is up. The close handler returns to the title,
		// destroys the window and unpauses, so the game stays paused until the dialog closes.
		sysPauseProc.PauseAll(true);
		NGUIWindowBase window = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
		if (window != null)
		{
			// The close button is hidden, which leaves only the OK button; pressing it deactivates
			// the window.
			window.valueList.AddField("button", 0);
			window.valueList.SetField("Title", "エラー");
			window.valueList.SetField("Msg", "不正なメモリ改竄を検出しました");
			window.AddEvent(NGUIWindowBase.EVENT_CLOSED, (desc)=>{
				sysSceneManager.instance.current.PushScene("title");
				appSystemWindow.Destroy();
				sysPauseProc.PauseAll(false);
			});
			window.SetChildActive("Close", false);
			window.AddEvent(NGUIWindowBase.EVENT_ENTER, (desc)=>{
				appSystemWindow.instance.Disactivate();
			});
		}
	}

	// 継承実装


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
		// The base scene skips post-load work and moves straight to setup; setup then moves
		// straight to idle.
		RequestState("setup");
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
	}
	
	/// <summary>
	/// セットアップステートのハンドリング
	/// </summary>
	protected override void StateSetup(sysStateMachine state)
	{
		RequestState("idle");
	}
	
	/// <summary>
	/// セットアップステート終了のハンドリング
	/// </summary>
	protected override void StateSetup_End(sysStateMachine state)
	{
		base.StateSetup_End(state);

		// メモ：ケースが残ってしまっていたら残留を終了させる
		if (NGUILoading.HasInstance() && m_State.GetRequestStateName() == "idle")
		{
			NGUIWindowBase windowBase = NGUILoading.instance.Disactivate();
			if (windowBase != null)
			{
				// メモ：ローディングのクローズ時には破棄する
				windowBase.AddEvent(NGUIWindowBase.EVENT_CLOSED, (e)=>{
					NGUILoading.Destroy();
				});
			}
		}

		// メモ：ケースが残ってしまっていたら残留を終了させる
		if (appTipsManager.HasInstance() && m_State.GetRequestStateName() == "idle")
		{
			appTipsManager.CloseDeactivate();
		}
	}

	protected override void StateSceneChanger_Begin()
	{
		base.StateSceneChanger_Begin();
		
		// メモ：ローディングの起動
		if (!NGUILoading.HasInstance())
		{
			// A loading window is created only if none exists. Tips are shown only when a tips
			// type is set, with -1 meaning none.
			NGUILoading.Create("loading", true);
		}
		
		if (m_TipsType != -1)
		{
			appTipsManager.ActivateRequestParam activateRequestParam = new appTipsManager.ActivateRequestParam();
			activateRequestParam.ActiveButtonNext = true;
			activateRequestParam.ActiveButtonPrev = true;
			activateRequestParam.IsRandom = true;
			appTipsManager.CreateAndActive((appTipsParam.DispType)m_TipsType, appTipsManager.TipsWindowType.BIG_WINDOW, activateRequestParam);
		}
	}

	protected override void StateSceneChanger()
	{
		if (NGUILoading.HasInstance())
		{
			NGUIWindowBase windowBase = NGUILoading.instance.current;
			if (windowBase != null) {
				// ローディングが開ききっていない場合は、終了しない
				if (!windowBase.IsOpened ()) {
					// Returning without calling the base holds the scene change until the loading
					// window, and any tips window, are fully opened.
					return;
				}
			}
		}

		if (m_TipsType != -1 && appTipsManager.HasInstance()){
			if(!appTipsManager.Instance.IsOpened){
				return;
			}
		}

		base.StateSceneChanger();
	}

	protected override void StateSceneChanger_End()
	{
		base.StateSceneChanger_End();
	}

	/// <summary>
	/// データ引き継ぎエラーのインターラプトを表示する
	/// </summary>
	public virtual void CreateInterrupt(){
		// The migration error interrupt is queued only when an interrupt manager already exists;
		// otherwise nothing happens.
		if (sysInterruptManager.HasInstance()) {
			sysMonoSingleton<sysInterruptManager>.instance.AddJob(
				"migrateSession",
				appInterruptMigrateSession.Coroutine_Interrupt,
				null
			);
		}
	}

	/// <summary>
	/// 画面の向きを再設定する
	/// </summary>
	public void ResetScreenOrientation()
	{
		// Assigning the property to itself makes its setter run again with the current value.
		appPlayerPrefs.ScreenReverse = appPlayerPrefs.ScreenReverse;
	}
}
