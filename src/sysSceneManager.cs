using UnityEngine;

/// <summary>
/// シーン管理.
/// Activates the first scene it finds. PushScene/ResetScene tell the current scene that the
/// change starts (OnSceneChange), wait until every manager's OnSceneChange poll lets go, release
/// the scene, load the next level by name, call the managers' OnSceneLoaded and activate the new
/// scene. sysGameManager drives Update every frame.
/// </summary>
public class sysSceneManager
{
	private enum Phase
	{
		NONE,		// 通常
		WAIT,		// 切り替え待ち
		LOAD,		// 読み込み中
	}

	private static sysSceneManager m_Instance = null;

	private sysScene m_Current = null;
	private sysScene m_PrevScene = null;
	private string m_NextScene = string.Empty;
	private Phase m_Phase = Phase.NONE;

	//-------------------------------------------------------------
	public static sysSceneManager instance { get { return m_Instance; } }
	public static bool HasInstance() { return m_Instance != null; }
	public sysScene current { get { return m_Current; } }

	//-------------------------------------------------------------
	//	初期化
	public void Initialize()
	{
		m_Instance = this;
	}

	//-------------------------------------------------------------
	//	シーン切り替え中か
	public bool IsSceneChange()
	{
		return m_Phase != Phase.NONE;
	}

	//-------------------------------------------------------------
	//	シーン切り替え (sameFlag is kept by the scene; the change is the same either way)
	public void PushScene(string next, bool sameFlag)
	{
		Request(next);
	}
	public void ResetScene(string next, bool sameFlag)
	{
		Request(next);
	}

	private void Request(string next)
	{
		m_NextScene = next;
		if (m_Phase == Phase.NONE)
		{
			m_Phase = Phase.WAIT;
			if (m_Current != null)
			{
				m_Current.OnSceneChange();
			}
		}
	}

	//-------------------------------------------------------------
	//	更新
	public void Update()
	{
		switch (m_Phase)
		{
		case Phase.NONE:
			if (m_Current == null)
			{
				m_Current = Object.FindObjectOfType(typeof(sysScene)) as sysScene;
				if (m_Current != null)
				{
					m_Current.Activate();
				}
			}
			break;

		case Phase.WAIT:
			if (!IsReady())
			{
				break;
			}
			if (m_Current != null)
			{
				m_Current.Release();
			}
			m_PrevScene = m_Current;
			m_Current = null;
			m_Phase = Phase.LOAD;
			Application.LoadLevel(m_NextScene);
			break;

		case Phase.LOAD:
			// The old scene lives until the level load destroys it.
			sysScene scene = Object.FindObjectOfType(typeof(sysScene)) as sysScene;
			if (scene == null || (object)scene == (object)m_PrevScene)
			{
				break;
			}
			m_PrevScene = null;
			m_Current = scene;
			m_Phase = Phase.NONE;
			OnSceneLoaded(Application.loadedLevel);
			scene.Activate();
			break;
		}
	}

	//-------------------------------------------------------------
	//	各マネージャーの切り替え許可 (asked in turn each frame, a manager only once those before it let go, so the
	//	worker jobs are not cancelled while a load still waits on one)
	private bool IsReady()
	{
		sysAsset asset = Find<sysAsset>();
		if (asset != null && !asset.OnSceneChange()) { return false; }
		sysResources resources = Find<sysResources>();
		if (resources != null && !resources.OnSceneChange()) { return false; }
		sysNetwork network = Find<sysNetwork>();
		if (network != null && !network.OnSceneChange()) { return false; }
		sysThreadManager thread = Find<sysThreadManager>();
		if (thread != null && !thread.OnSceneChange()) { return false; }
		sysInterruptManager interrupt = Find<sysInterruptManager>();
		return interrupt == null || interrupt.OnSceneChange();
	}

	//-------------------------------------------------------------
	//	読み込み後の通知
	private void OnSceneLoaded(int level)
	{
		sysAsset asset = Find<sysAsset>();
		if (asset != null) { asset.OnSceneLoaded(level); }
		sysResources resources = Find<sysResources>();
		if (resources != null) { resources.OnSceneLoaded(level); }
		sysNetwork network = Find<sysNetwork>();
		if (network != null) { network.OnSceneLoaded(level); }
		sysSecurityLog securityLog = Find<sysSecurityLog>();
		if (securityLog != null) { securityLog.OnSceneLoaded(level); }
		sysSoundManager sound = Find<sysSoundManager>();
		if (sound != null) { sound.OnSceneLoaded(level); }
	}

	private static T Find<T>() where T : Object
	{
		return Object.FindObjectOfType(typeof(T)) as T;
	}
}
