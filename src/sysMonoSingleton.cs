using UnityEngine;

/// <summary>
/// シングルトン.
/// instance finds the live component of type T, or else creates one through
/// sysMonoSingletonUtil.CreateObject. It does not call Initialize.
/// </summary>
public class sysMonoSingleton<T> : sysMonoBehaviour where T : sysMonoBehaviour
{
	protected static T m_Instance = null;

	protected sysTask m_Task = new sysTask();

	//-------------------------------------------------------------
	public static T instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType(typeof(T)) as T;
				if (m_Instance == null)
				{
					GameObject obj = sysMonoSingletonUtil.CreateObject(typeof(T));
					m_Instance = obj.GetComponent<T>();
				}
			}
			return m_Instance;
		}
	}

	//-------------------------------------------------------------
	//	更新
	protected virtual void Update()
	{
	}

	//-------------------------------------------------------------
	//	シーン読み込み後 (sysSceneManager が呼ぶ)
	public virtual void OnSceneLoaded(int level)
	{
	}

	//-------------------------------------------------------------
	//	破棄
	public virtual void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}
}
