/*
 * Application-side asset manager built on sysAsset. It supplies the keys for encrypted archives
 * and assets, and picks which bundles to fetch. It answers the base class's list-check, download
 * and error callbacks with loading screens, a progress window, tips, and retry or return-to-title
 * dialogs. Progress lives in four shared fields: OnDownload_Request counts files into
 * m_DownloadMax, OnDownload_Main and OnDownload_End advance m_DownloadSub and m_DownloadNum, and
 * OnDownloading turns them into gauges and a percentage at each phase. When a list check finds
 * files to fetch, cached bundles and every parameter table listed there are cleared.
 */
using System.IO;
using UnityEngine;

/*===========================================================================*/
/* 
 * Asset管理
 * ダウンロードの状態によってシーン遷移自体を止めたりするのでシーン側の
 * 知識を持ってます。
 * activityを確認できるのはどのシーンにいるかも大事になります。
 */
/*===========================================================================*/
/// <summary>
/// アプリ側Asset管理
/// </summary>
[AddComponentMenu("Scripts/Application/File/appAsset")]
public class appAsset : sysAsset
{
	/// <summary>
	/// Created on the first GetZipPass call from the native zip key and reused afterwards.
	/// </summary>
	private sysCipher m_ZipCipher;
	/// <summary>
	/// Built on the first GetSharedKey call from the native asset key; later calls return the same
	/// instance.
	/// </summary>
	private sysCipher.SharedKey m_SharedKey;
	/// <summary>
	/// Set false when the download window is created and set true by that window's opened event;
	/// OnDownloading returns it outside BEGIN.
	/// </summary>
	private bool m_DownloadStart;
	/// <summary>
	/// Chooses the "simple" or "default" download window at BEGIN; reset to true on every scene
	/// load, so SetSimpleDownload(false) has to be called again after each load to get the default
	/// board.
	/// </summary>
	private bool m_SimpleDownload;

	/// <summary>
	/// インスタンスの取得
	/// </summary>
	private static appAsset m_Instance = null;
	/// <summary>
	/// Uses an appAsset already in the scene, else creates one through sysMonoSingletonUtil; if the
	/// created object has no appAsset component it logs and quits, and if creation returns null
	/// this still returns null.
	/// </summary>
	public static appAsset instance
	{
		get
		{
			if(m_Instance == null){
				m_Instance = (appAsset)FindObjectOfType(typeof(appAsset));
				if(m_Instance == null){
					GameObject obj = sysMonoSingletonUtil.CreateObject(typeof(appAsset));
					if(obj != null){
						m_Instance = obj.GetComponent<appAsset>();
						if(m_Instance == null){
							Debug.LogError("Non component > Singleton/" + typeof(appAsset).Name);
							Application.Quit();
						}
					}
				}
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// ダウンローダー
	/// </summary>
	public static sysAssetDownloader downloader
	{
		// Reads m_Instance directly rather than through instance, so the singleton has to exist
		// already.
		get { return m_Instance.GetDownloader(); }
	}
	/// <summary>
	/// ローダー
	/// </summary>
	public static sysAssetLoader loader
	{
		get { return m_Instance.GetLoader(); }
	}

	/// <summary>
	/// インスタンスの取得
	/// </summary>
	public static bool HasInstance()
	{
		// Checks the cached field only; unlike instance it never searches for or creates an
		// object.
		return m_Instance != null;
	}

	/// <summary>
	/// シーンが読まれた時に呼び出す
	/// </summary>
	public override void OnSceneLoaded(int level)
	{
		base.OnSceneLoaded(level);

		// 起動したらデフォルトは簡易ダウンロードボードにしておく
		m_SimpleDownload = true;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Initialize()
	{
		// Skips all work when already initialized.
		if(isInitialized){
			return;
		}

		// Base setup runs first, then the loader's safe-disable flag is set to the inverse of the
		// stored safe-mode preference.
		base.Initialize();

		// 初期化時に処理するもの
		loader.SetSafeDisable(!appPlayerPrefs.GetSafeMode());
	}

	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// 暗号パスワードを取得してくるやつ
	/// </summary>
	public override string GetZipPass()
	{
		// The cipher is built once, but every call decrypts the native zip password again with
		// Rijndael.
		if(m_ZipCipher == null){
			m_ZipCipher = new sysCipher(sysCipher.CreateSharedKey(appNativeUtil.GetZipKey()));
		}
		return m_ZipCipher.DecryptRijndael(appNativeUtil.GetZipPass());
	}

	/// <summary>
	/// 共通暗号キー取得処理
	/// </summary>
	public override sysCipher.SharedKey GetSharedKey()
	{
		if(m_SharedKey == null){
			m_SharedKey = sysCipher.CreateSharedKey(appNativeUtil.GetAssetKey());
		}
		return m_SharedKey;
	}

	/// <summary>
	/// 簡易ダウンロードボードで表示するかどうかの設定
	/// </summary>
	public void SetSimpleDownload(bool value)
	{
		m_SimpleDownload = value;
	}

	/// <summary>
	/// すべてのファイルをダウンロードする
	/// </summary>
	public void StartDownloadAll()
	{
		// Does nothing while m_Downloader is null, as do the other start methods.
		if(m_Downloader != null){
			m_Downloader.DownloadList();
		}
	}

	/// <summary>
	/// よく使うファイルをダウンロード
	/// </summary>
	public void StartDownload()
	{
		if(m_Downloader != null){
			// Fixed bundle names handed to DownloadList; changing this array changes what this
			// download covers.
			string[] listNames = new string[]{
				"pack_messages",
				"pack_tips",
				"pack_settings",
				"pack_bosssettings",
				"pack_projectile",
				"se_all",
				"voice_all",
				// Shaderはよく使うから先に読んでおく
				"shader",
				"atlas_information",
				"atlas_infoimage",
			};
			m_Downloader.DownloadList(listNames);
		}
	}

	/// <summary>
	/// Re-queues each file from GetReDownloadFiles one at a time; a null array means nothing is
	/// queued.
	/// </summary>
	public void StartReDownload()
	{
		if(m_Downloader != null){
			sysAssetDownloader.DownloadFile[] downloadedFiles = m_Downloader.GetReDownloadFiles();
			if(downloadedFiles != null){
				for(int i=0;i<downloadedFiles.Length;i++){
					m_Downloader.DownLoad(downloadedFiles[i]);
				}
			}
		}
	}

	/// <summary>
	/// Replaces any existing loading screen with a "filechk" one and fills its message field when
	/// it has a background.
	/// </summary>
	public override void OnDownloadList_Begin(sysAsset.IRequestInfo req)
	{
		sysDebugMenu.Log("OnDownloadList_Begin > " + req.name);

		NGUILoading.DisactivateDestroy();
		NGUILoading.Create("filechk", true);
		if(NGUILoading.instance.background != null){
			NGUILoading.instance.background.valueList.SetField("msg", "ファイルチェック中");
		}
	}
	public override void OnDownloadList_Main(sysAsset.IRequestInfo req)
	{
	}
	/// <summary>
	/// Closes the file-check screen; only when the check queued downloads (count above zero) are
	/// the common, SE and voice bundles and the parameter tables cleared.
	/// </summary>
	public override void OnDownloadList_End(sysAsset.IRequestInfo req)
	{
		sysDebugMenu.Log("OnDownloadList_End > " + req.name);

		if(NGUILoading.HasInstance()){
			NGUILoading.DisactivateDestroy();
		}

		if(m_Downloader.GetDownloadCount() > 0){
			appCommon.instance.ClearCommonBundle();
			appSoundManager.instance.ClearSeBundle();
			appSoundManager.instance.ClearVoiceBundle();

			// 共通のパラメータを更新させておいた方が楽かなっ.
			appMessageParam.Clear();

			appPlayerParam.Clear();
			appExpParam.Clear();
			appRarityParam.Clear();
			appAbilityParam.Clear();

			appProductParam.Clear();
			appBombEffectParam.Clear();

			appWeatherParam.Clear();
			appStageParam.Clear();
			appCharaParam.Clear();
			appBossParam.Clear();
			appGimmickParam.Clear();
			appItemParam.Clear();

			appScoreParam.Clear();
			appAchievementParam.Clear();

			appProjectileParam.Clear();

			appCollectionParam.Clear();
		}
	}
	
	/// <summary>
	/// ダウンロード中の毎フレーム処理
	/// </summary>
	private void UpdateDownloadValue(bool leap)
	{
		// Main gauge is (finished files + current file progress) / total files; e.g. 2 done,
		// current at 0.5, 5 total gives 0.5, shown as 50%.
		NGUIWindowBase currentWindow = NGUIDownloading.GetCurrentWindow();
		if(currentWindow != null){
			// m_DownloadMax is an int, but the float numerator keeps this a float division.
			float rate = (m_DownloadNum + m_DownloadSub) / m_DownloadMax;

			GameObject gaugeObj = currentWindow.valueList.GetFieldGameObject("gauge");
			if(gaugeObj != null){
				UISprite sprite = gaugeObj.GetComponent<UISprite>();
				if(sprite != null){
					sprite.fillAmount = rate;
				}
			}

			gaugeObj = currentWindow.valueList.GetFieldGameObject("gauge_sub");
			if(gaugeObj != null){
				UISprite sprite = gaugeObj.GetComponent<UISprite>();
				if(sprite != null){
					// Sub gauge shows only the current file's progress, 0 to 1.
					sprite.fillAmount = m_DownloadSub;
				}
			}

			rate *= 100.0f;
			float margin = rate - m_DownloadRate;
			// With leap the shown value moves 2.5% of the gap per call and snaps once the gap is
			// under 0.1; e.g. shown 40 with target 50 steps to 40.25. Without leap it jumps
			// straight to the target.
			if(!leap || Mathf.Abs(margin) < 0.1f){
				m_DownloadRate = rate;
			}else{
				m_DownloadRate += margin * 0.025f;
			}
			currentWindow.valueList.SetField("rate", m_DownloadRate.ToString("0.00") + "%");
		}
	}
	/// <summary>
	/// Progress of the file in flight, 0 to 1; never lowered during a file and reset at its begin
	/// or successful end.
	/// </summary>
	private float m_DownloadSub;
	/// <summary>
	/// Successfully finished files, kept as float for the rate math.
	/// </summary>
	private float m_DownloadNum;
	/// <summary>
	/// Total files requested; each OnDownload_Request adds one and only EXIT zeroes it.
	/// </summary>
	private int m_DownloadMax;
	/// <summary>
	/// Percentage shown in the window, eased toward the real rate.
	/// </summary>
	private float m_DownloadRate;
	/// <summary>
	/// ダウンロードしていいかどうかを判定する処理
	/// </summary>
	/// <param name="phase">Phase.</param>
	public override bool OnDownloading(sysAsset.Phase phase)
	{
		switch(phase)
		{
		// BEGIN creates the window, opens tips and zeroes the counters except m_DownloadMax, which
		// already holds the requested total, then returns true directly.
		case sysAsset.Phase.BEGIN:
			sysDebugMenu.LogWarning("OnDownloading start > " + m_DownloadMax);

			// 簡易ダウンロードがあったら表示するか
			if(m_SimpleDownload){
				NGUIDownloading.Create("simple", true);
			}else{
				NGUIDownloading.Create("default", true);
			}
			NGUIWindowBase currentWindow = NGUIDownloading.GetCurrentWindow();
			if(currentWindow != null){
				m_DownloadStart = false;
				currentWindow.AddEvent(NGUIWindowBase.EVENT_OPENED, (desc) => {
					m_DownloadStart = true;
				});
			}

			// ★表示前にTips画面を開いておく
			OpenTipsForDownloading();

			m_DownloadNum = 0.0f;
			m_DownloadSub = 0.0f;
			m_DownloadRate = 0.0f;
			UpdateDownloadValue(true);
			return true;
		// MAIN eases the display every call and returns m_DownloadStart.
		case sysAsset.Phase.MAIN:
			UpdateDownloadValue(true);
			break;
		// END sets the finished count to the total and updates without easing, so the shown rate
		// jumps to the computed value.
		case sysAsset.Phase.END:
			m_DownloadNum = m_DownloadMax;
			m_DownloadRate = 100.0f;
			UpdateDownloadValue(false);
			sysDebugMenu.LogWarning("OnDownloading end");
			break;
		// EXIT closes the window and tips and zeroes every counter, including the total, for the
		// next batch.
		case sysAsset.Phase.EXIT:
			NGUIDownloading.DisactivateDestroy();
			appTipsManager.CloseDeactivate();
			m_DownloadNum = 0.0f;
			m_DownloadSub = 0.0f;
			m_DownloadMax = 0;
			m_DownloadRate = 0.0f;
			sysDebugMenu.LogWarning("OnDownloading exit");
			break;
		}
		return m_DownloadStart;
	}

	public override void OnDownload_Request(sysAsset.IRequestInfo req)
	{
		sysDebugMenu.LogWarning("OnDownload_Request > " + req.name);
		// Each request adds one to the total that the gauges divide by.
		m_DownloadMax += 1;
	}
	public override void OnDownload_Begin(sysAsset.IRequestInfo req)
	{
		sysDebugMenu.Log("OnDownload_Begin > " + req.name);
		m_DownloadSub = 0.0f;
	}
	public override void OnDownload_Main(sysAsset.IRequestInfo req)
	{
		// Keeps progress monotonic within a file, so the sub gauge never steps back.
		if(m_DownloadSub < req.progress){
			m_DownloadSub = req.progress;
		}
	}
	public override void OnDownload_End(sysAsset.IRequestInfo req)
	{
		sysDebugMenu.Log("OnDownload_End > " + req.name);
		// A failed file neither counts as done nor resets the sub progress.
		if(req.isError == false){
			m_DownloadNum += 1.0f;
			m_DownloadSub = 0.0f;
		}
	}

	/// <summary>
	/// While downloading, the display is frozen at finished/total (3 of 4 gives 75%) and a retry
	/// dialog is shown: retry calls req.Retry and reopens tips, cancel pushes the title scene.
	/// Otherwise only an OK dialog leading to title is shown.
	/// </summary>
	public override void OnError_Begin(sysAsset.IRequestInfo req)
	{
		base.OnError_Begin(req);
		appTipsManager.CloseDeactivate();

		if(downloader.IsBusy()){
			m_DownloadSub = 0.0f;
			m_DownloadRate = m_DownloadNum / m_DownloadMax * 100.0f;
			UpdateDownloadValue(false);

			NGUIWindowBase window = appSystemWindow.CreateErrorRetry("download_retry", req.error.subText, () => {
				req.Retry();
				// ★表示前にTips画面を開いておく
				OpenTipsForDownloading();
			}, () => {
				sysSceneManager.instance.current.PushScene("title", true);
			});
			if(window != null){
				// Dialog title is the error code text; the body came from subText.
				window.valueList.SetField("Title", req.error.codeText);
			}
		}else{
			NGUIWindowBase window = appSystemWindow.CreateErrorOk("load_ok", req.error.subText, () => {
				sysSceneManager.instance.current.PushScene("title", true);
			});
			if(window != null){
				window.valueList.SetField("Title", req.error.codeText);
			}
		}
	}
	public override void OnError_Main(sysAsset.IRequestInfo req)
	{
		// IsDone中に続けているならメッセージもそのままでいい.

	}
	public override void OnError_End(sysAsset.IRequestInfo req)
	{
	}

	/// <summary>
	/// DL開始前にTipsを開いておく処理
	/// </summary>
	protected void OpenTipsForDownloading()
	{
		// ラベルフィールドを持っていないならOver
		NGUIWindowBase currentWindow = NGUIDownloading.GetCurrentWindow();
		// No tips when there is no download window or it has a "simple" field.
		if(currentWindow == null || currentWindow.valueList.HasField("simple")){
			return;
		}

		appTipsManager.ActivateRequestParam param = new appTipsManager.ActivateRequestParam();
		param.ActiveButtonNext = true;
		param.ActiveButtonPrev = true;
		
		// First and additional downloads differ only in tips display type; both use the medium
		// window with prev and next buttons.
		if(appPlayerPrefs.IsFirstDownload()){
			appTipsManager.CreateAndActive(appTipsParam.DispType.FIRST_DOWNLOAD, appTipsManager.TipsWindowType.MEDIUM_WINDOW, param, true);
		}else{
			appTipsManager.CreateAndActive(appTipsParam.DispType.ADD_DOWNLOAD, appTipsManager.TipsWindowType.MEDIUM_WINDOW, param, true);
		}
	}
}
