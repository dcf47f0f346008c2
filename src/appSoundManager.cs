using UnityEngine;

/// <summary>
/// サウンド再生用のマネージャー.
/// </summary>
[AddComponentMenu("Scripts/Game/Sound/appSoundManager")]
public class appSoundManager : sysSoundManager
{
	//----------------------------------------------------------------
	//変数宣言.
	//----------------------------------------------------------------

	/// <summary>
	/// 唯一のインスタンス.
	/// </summary>
	protected static appSoundManager m_Instance = null;

	//----------------------------------------------------------------
	//プロパティ
	//----------------------------------------------------------------
	/// <summary>
	/// インスタンスを返す.
	/// </summary>
	public static appSoundManager instance {
		get
		{
			if (m_Instance == null)
			{
#if !UNITY_UNLIMITED
				m_Instance = FindObjectOfType(typeof(appSoundManager)) as appSoundManager;
#endif
				if (m_Instance == null)
				{
					GameObject gobj = sysMonoSingletonUtil.CreateObject(typeof(appSoundManager));
					//１回にすべての呼び出しを修正するのは膨大な数になるのでとりあえずエラーログ対応
					if( gobj != null )
					{
						m_Instance = gobj.GetComponent<appSoundManager>();
						
						if (m_Instance == null)
						{
							Debug.LogError("Non component > Singleton/appSoundManager");
							Application.Quit();//ゲーム終了
						}
						
						m_Instance.Initialize();
					}
				}
			}
			return m_Instance;
		}
	}

	public static bool HasInstance()
	{
		return (m_Instance != null);
	}

	public override void Initialize()
	{
		if (isInitialized)
		{
			return;
		}

		base.Initialize();

		if( m_SourceUsed != null )
		{
			m_SourceUsed.CreateTableBGM();
			m_SourceUsed.CreateTableSE();
			m_SourceUsed.CreateTableVOICE();
		}

		//音量調整
		SetMasterVolumeBGM(0.4f);
		SetMasterVolumeSE(1.0f);
		SetMasterVolumeVOICE(1.0f);
	}
}
