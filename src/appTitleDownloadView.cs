/*
 * Runs the title-screen asset download. When the main state begins, it clears the loader caches
 * and starts either a split or a full download. It then polls until downloading stops and sends
 * the RETURN event. m_Phase tracks progress, and SetPhase changes it while also resetting the
 * state timer and step counter. Initialize and Release work as a pair: split download and screen
 * sleep are switched off while the view exists and restored when it is released.
 */
using UnityEngine;

public partial class appTitleDownloadView : sysViewBase {
	protected enum Phase {
		NONE = 0,

		FILE_CHECK,
		DOWNLOAD,
	}

	/// <summary>
	/// Starts as NONE, which StateMain_Main ignores, until StateMain_Begin moves it to FILE_CHECK.
	/// </summary>
	private Phase	m_Phase;

	private enum TouchEvent {
		RETURN,

		MAX,
	}

	public appTitleDownloadView( string id ) : base( id ) {

	}

	public override void Initialize( sysViewController controller ) {
		base.Initialize( controller );

        touchEvent.Initialize((int)TouchEvent.MAX );
        touchEvent.SetProcess(0, TouchEvent.RETURN, OnTouchReturn);
        //スプリットダウンロードをスキップ
        appAsset.instance.SetSimpleDownload(false);
		//スリープタイムを無効にする.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	public override void Release() {
		base.Release();

		//スキップをリセット
		appAsset.instance.SetSimpleDownload(true);

		//スリープタイムを元に戻す.
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	protected void SetPhase( Phase phase ) {
		m_Phase = phase;
		m_State.time = 0.0f;
		m_State.proc = 0;
	}
	protected Phase GetPhase() {
		return	m_Phase;
	}

	//#################################################################
	//状態
	//#################################################################
	//読み込み.
	protected override void		StateLoad_Begin(sysStateMachine state) {
	}

	protected override void		StateLoad_End(sysStateMachine state) {
	}

	//開く.
	protected override void		StateOpen_Begin(sysStateMachine state) {
	}

	protected override void		StateOpen_Main(sysStateMachine state) {
		state.RequestState("main");
	}

	protected override void		StateOpen_End(sysStateMachine state) {
		base.StateOpen_End(state);
	}

	//閉じる.
	protected override void		StateClose_Begin(sysStateMachine state) {
	}

	protected override void		StateClose_Main(sysStateMachine state) {
		state.RequestState("idle");
		//状態を閉じるに.
	}

	protected override void		StateClose_End(sysStateMachine state) {
		m_CloseEnd = true;
	}

	//メイン状態.
	protected override void		StateMain_Begin(sysStateMachine state) {
		base.StateMain_Begin(state);

		// ローディングの消去.
		NGUILoading.DisactivateDestroy();

		//先ずはチェック.
		SetPhase(Phase.FILE_CHECK);
	}

	protected override void		StateMain_Main(sysStateMachine state) {
		base.StateMain_Main(state);

		switch( m_Phase ) {
		case	Phase.FILE_CHECK:
			StateMain_FileCheck();
			break;

		case	Phase.DOWNLOAD:
			StateMain_Download();
			break;
		default:
			break;
		}
	}

	protected virtual void		StateMain_FileCheck() {
		appAsset.loader.ClearObjectCache();
		appAsset.loader.ClearLoadedCacheAll();

		// スプリットしているか.
		if (appPlayerPrefs.isDownloadSplit)
        {
			appAsset.instance.StartDownload();			
		}
		else
        {
			appAsset.instance.StartDownloadAll();
		}

		SetPhase(Phase.DOWNLOAD);
	}

	protected virtual void		StateMain_Download() {
		//ダウンロードが終了したら終了
		if( appAsset.instance.IsDownloading() == true ){
			return;
		}
		// Reached only on a tick where IsDownloading reports false, which hands control to the
		// RETURN handler.
		touchEvent.Send( TouchEvent.RETURN);        
    }
}
