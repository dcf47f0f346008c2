using UnityEngine;
using System.Collections;
using System.Collections.Generic;
#if !UNITY_WEBGL
using System.IO;
#endif

/// <summary>
/// ホームシーンの定義です。
/// </summary>
[AddComponentMenu("Scripts/Scene/appHomeScene")]
public class appHomeScene : appScene
{
	bool m_IsSlept = false;
	
	// Unity標準実装


	/// <summary>
	/// 初期化時のイベントです。
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
	}

	// 継承実装


	protected override bool OnStart()
	{
		if (!base.OnStart())
		{
			return false;
		}

		// メモ：インスタンスの生成チェック
		
		if (appHomeCharaManager.instance == null)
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
		// カメラのFOVをDollyZoomに対応させる
		SettingCamera();

		return true;
	}

	/// <summary>
	/// 読み込みコルーチンです。
	/// </summary>
	protected override IEnumerator Load()
	{
		yield return StartCoroutine(appCommon.instance.LoadCommon());
		if (!appSoundManager.instance.IsSeBundle())
		{
			yield return StartCoroutine(appSoundManager.instance.LoadSe());
		}
		if (!appSoundManager.instance.IsVoiceBundle())
		{
			yield return StartCoroutine(appSoundManager.instance.LoadVoice());
		}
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
		if (!appTipsParam.isValidDownload)
		{
			appTipsParam.InitializeDownload();
			StartCoroutine(appTipsParam.Load());
		}
		if (!appAchievementParam.isValid)
		{
			appAchievementParam.Initialize();
			StartCoroutine(appAchievementParam.Load());
		}
		if (!appCollectionParam.isValid)
		{
			appCollectionParam.Initialize();
			StartCoroutine(appCollectionParam.Load());
		}
		
		bool loaded = false;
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
			if (!appAchievementParam.isLoaded){
				loaded = false;
			}
			if (!appCollectionParam.isLoaded){
				loaded = false;
			}
			yield return null;
		} while(!loaded);
	}

	private void OnApplicationPause(bool isPause)
	{
		if (!isPause)
		{
			// カメラのFOVをDollyZoomに対応させる
			SettingCamera();
			ResetScreenOrientation();
		}
	}

	/// <summary>
	/// 初期化イベントです。
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		// ホームBGMを再生
		if (!appSoundManager.instance.IsPlayBGM("home")){
			appSoundManager.instance.PlayBGM("home");
		}

		// キャラクターの初期化
		appHomeCharaManager.instance.Initialize();
		
		// エフェクトの初期化
		appEffectController.instance.Initialize();
		
		// UIエフェクトの初期化
		appUiEffectController.instance.Initialize();

		// ゲーム用UIAtlasコンテナの初期化
		appUIAtlasContainer.Create();

		Startup();
	}

	/// <summary>
	/// リリースイベントです。
	/// </summary>
	public override void Release()
	{
		// キャラクター管理のリリース
		appHomeCharaManager.instance.Release();
		
		// エフェクト管理のリリース
		if (appUiEffectController.HasInstance()) {
			appUiEffectController.instance.Release();
		}
		
		// エフェクト管理のリリース
		if (sysEffectController.HasInstance()) {
			appEffectController.instance.Release();
		}

		base.Release();

		// ゲーム用UIAtlasコンテナのリリース
		appUIAtlasContainer.Destroy();
	}

	/// <summary>
	/// 更新イベントです。
	/// </summary>
	protected override void Update()
	{
		base.Update();

		if (!isInitialized) {
			return;
		}

		if(m_IsSlept && CheckOpenCheckDayView())
		{
			if (viewController.GetCurrentView<appCheckNextDayView>() == null)
			{
				viewController.Push("checkDay", new appCheckNextDayView("checkday"));
			}
			m_IsSlept = false;
		}
	}

	// ===========================================================
	// ステート


	/// <summary>
	/// メインステート開始のハンドリング
	/// </summary>
	protected override void StateIdle_Begin(sysStateMachine state)
	{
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
		appUIAtlasContainer.instance.AtlasLoad("atlas_home", true);
		if ((int)appPlayerPrefs.GetMoneyLimitAge() != 0)
		{
			appPurchaseController.Instance.Initialize();
		}
	}
	
	/// <summary>
	/// 読み込みポストのハンドリング
	/// </summary>
	protected override void StateLoadPost(sysStateMachine state)
	{
		bool isFinish = true;

		if(appUIAtlasContainer.instance.IsBusy()){
			isFinish = false;
		}

		if (appPurchaseController.Instance.IsInitialized && !appPurchaseController.Instance.IsEnd)
		{
			isFinish = false;
		}

		if(isFinish)
		{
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

		appCommon.instance.battleInfo.ClearBackup();

		sysValueList valueList = appCommon.instance.valueList;
		valueList.SetField("quest", string.Empty);
		valueList.SetField("map", string.Empty);
		valueList.SetField("resume", false);
		valueList.SetField("multi", false);
		valueList.SetField("multi_rec", false);

		if (appPlayerPrefs.IsPassNewDay())
		{
			sysSceneManager.instance.current.PushScene("title", true);
			return;
		}

		// ビューを開く
		if (appPlayerPrefs.IsValidUuid ()) {
			viewController.Push ("homeMain", new sysViewBase[] { new appCommonMenuView ("commonInfo"), new appHomeMainView ("homeMain") });
		} else {
			appDebugMenu.LogError ("UUIDが空です");
			sysSceneManager.instance.current.PushScene ("title", true);
		}
	}

	/// <summary>
	/// セットアップステートのハンドリング
	/// </summary>
	protected override void StateSetup(sysStateMachine state)
	{
		sysViewLayer layer = viewController.GetCurrentLayer();
		if (layer != null && layer.isOpened)
		{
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
	
	/// <summary>
	/// カメラのFOVがDollyZoomに対応できているか判定し、対応するようにする
	/// </summary>
	public void SettingCamera()
	{
		if (Camera.main != null)
		{
			// Dolly Zoomスクリプトを取得する
			CameraPerspectiveEditor perspectiveEditor = Camera.main.GetComponent<CameraPerspectiveEditor>();
			if (perspectiveEditor != null)
			{
				// DollyZoomパラメータを設定する
				float val = (UIScreenSizeAdjust.sclRatio - 1f) * 0.1f;
				if (val < 0f) { val = 0f; }
				perspectiveEditor.dollyZoom = val;
			}
		}
	}
	
	public void SetSlept()
	{
		m_IsSlept = true;
		if(viewController != null)
		{
			var view = viewController.GetCurrentView<appHomeOtherInviteView>();
			if(view != null)
			{
				view.SetResume();
			}
		}
	}

	private bool CheckOpenCheckDayView()
	{
		if (appNetwork.instance.HasRequest)
		{
			return false;
		}
		
		// メモ：課金中は復帰しない
		if (appPurchaseController.Instance.IsInitialized && appPurchaseController.Instance.IsBusy)
		{
			return false;
		}
		
		sysViewLayer layer = viewController.GetCurrentLayer();
		if (layer == null)
		{
			return false;
		}
		
		// メモ：ビューが開いていない場合はチェック不能とする
		if (layer.isOpened)
		{
			appHomeGachaDirectionView gachaDirectionView = layer.GetView<appHomeGachaDirectionView>();
			if (gachaDirectionView != null)
			{
				return false;
			}
			
			appHomeGachaResultView gachaView = layer.GetView<appHomeGachaResultView>();
			if (gachaView != null)
			{
				return false;
			}
			
			appNewUnitView newUnitView = layer.GetView<appNewUnitView>();
			if (newUnitView != null)
			{
				return false;
			}

			return true;
		}

		return false;
	}
}
