using UnityEngine;

/// <summary>
/// ゲーム用 MonoBehaviour の基底.
/// Holds the initialised flag, the pause handle that isPaused reads, and a resource loader
/// released with the object.
/// </summary>
public class sysMonoBehaviour : MonoBehaviour
{
	protected bool m_Initialize = false;							// 初期化済み
	private sysPauseProc m_PauseProc = sysPauseProc.Default;		// ポーズ
	private sysLoader m_Loader = new sysLoader();					// リソースローダー

	//-------------------------------------------------------------
	public bool isInitialized { get { return m_Initialize; } }
	public bool isPaused { get { return m_PauseProc.isPaused; } }
	public sysLoader loader { get { return m_Loader; } }

	//-------------------------------------------------------------
	//	初期化
	public virtual void Initialize()
	{
		m_Initialize = true;
	}

	//-------------------------------------------------------------
	//	解放
	public virtual void Release()
	{
		m_Loader.Release();
		m_Initialize = false;
	}

	//-------------------------------------------------------------
	//	リセット
	public virtual void Reset()
	{
	}

	//-------------------------------------------------------------
	//	シーン切り替え開始時 (sysSceneManager が現在のシーンに呼ぶ)
	public virtual void OnSceneChange()
	{
	}

	//-------------------------------------------------------------
	//	ポーズ設定
	public void SetPauseProc(sysPauseProc pause)
	{
		m_PauseProc = pause;
	}
}
