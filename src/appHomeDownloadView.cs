/*
 * Runs a blocking re-download screen: it loads a back-collider panel, starts the asset re-download
 * when main begins, and polls every frame until the download ends, then raises its own RETURN
 * event. Initialize turns off simple-download mode and keeps the screen awake, and Release
 * destroys the panel and restores both settings, so the two calls must stay paired. Open and close
 * have no animation and move straight on to main and idle.
 */
using UnityEngine;

public class appHomeDownloadView : sysViewBase
{
	public appHomeDownloadView(string id) : base(id)
	{}
	
	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );
		
		// Setup touch event.
		touchEvent.Initialize((int)TouchEvent.MAX);
		// RETURN is handled only in the main phase, and no button raises it; StateMain_Download
		// sends it itself.
		touchEvent.SetProcess((int)EventPhase.StateMain, TouchEvent.RETURN, new sysEventController.EventProcess(this.OnTouchReturn));
		
		// ダウンロード処理から外れてしまうのでDSを落とさないライブラリを解除.
		appAsset.instance.SetSimpleDownload(false);
		
		// Keeps the device awake for as long as the view exists; Release sets it back to the
		// system setting.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	protected override void StateLoad_Begin( sysStateMachine state )
	{
		// The request is keyed by the view id so StateLoad_End can read back the same result.
		m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, RESOURCE_PATH, null));
	}

	protected override void StateLoad_End( sysStateMachine state )
	{
		sysAssetLoader.LoadedInfo info = m_Requests.GetLoadedInfo(GetId());
		if(info != null)
		{
			GameObject source = info.unityObject as GameObject;
			if(source != null)
			{
				GameObject instance = Object.Instantiate(source);
				if(instance != null)
				{
					NGUIUtil.ChangeParentNGUI(instance.transform, appUIRootContainer.Anchor2D);
					// Kept so Release can destroy it; if the load failed this stays null and
					// Release skips the destroy.
					m_BackCollider = instance;

					UIPanel uiPanel = instance.GetComponent<UIPanel>();
					if(uiPanel != null)
					{
						// Puts the panel at draw depth PANEL_DEPTH (80).
						uiPanel.depth = PANEL_DEPTH;
					}
				}
			}
		}
	}

	protected override void StateOpen_Begin( sysStateMachine state )
	{
	}

	protected override void StateOpen_Main( sysStateMachine state )
	{
		// Main is requested on the first pass, because there is no opening animation to wait for.
		state.RequestState( "main" );
	}

	protected override void StateOpen_End( sysStateMachine state )
	{
		base.StateOpen_End( state );
	}

	protected override void StateClose_Begin( sysStateMachine state )
	{
	}

	protected override void StateClose_Main( sysStateMachine state )
	{
		state.RequestState( "idle" );
	}

	protected override void StateClose_End( sysStateMachine state )
	{
		m_CloseEnd = true;
	}

    protected override void StateMain_Begin( sysStateMachine state )
	{
		base.StateMain_Begin( state );
		appAsset.instance.StartReDownload();
		// Starts the one phase this view uses; SetPhase also clears the state timer and step
		// counter.
		SetPhase( Phase.DOWNLOAD );
	}

	/// @brief Main中.
	protected override void StateMain_Main( sysStateMachine state )
	{
		base.StateMain_Main( state );
		// Only DOWNLOAD does any work; NONE, the starting value, does nothing.
		switch ( m_Phase )
		{
			case Phase.DOWNLOAD:
				StateMain_Download();
				break;
		}
	}

	protected virtual void StateMain_Download()
	{
		// リトライ終了後にデータを削除すると落ちるので.
		if( appAsset.instance.IsDownloading() == true )
			return;
		// Reached on the first frame that IsDownloading reports false, and goes to the handler
		// registered for RETURN in Initialize.
		touchEvent.Send( TouchEvent.RETURN );
	}

	/// @brief リリース.
	public override void Release()
	{
		base.Release();
		if( m_BackCollider != null )
		{
			GameObject.DestroyImmediate( m_BackCollider );
			m_BackCollider = null;
		}
		
		// DSを落とさないライブラリを有効にする.
		appAsset.instance.SetSimpleDownload(true);
		
		// Undoes the NeverSleep setting made in Initialize.
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	protected void SetPhase( Phase phase )
	{
		m_Phase = phase;
		// A phase change restarts the shared state machine's per-state timer and step counter.
		m_State.time = 0f;
		m_State.proc = 0;
	}

	protected Phase GetPhase()
	{
		return m_Phase;
	}

	enum TouchEvent
	{
		RETURN,
		MAX,
	}

	protected enum Phase
	{
		NONE,
		DOWNLOAD,
	};
	
	private readonly string RESOURCE_PATH = "Prefabs/UI/Panel_Backcollider.prefab";
	private Phase m_Phase = Phase.NONE;
	GameObject m_BackCollider = null;
	const int PANEL_DEPTH = 80;
}
