using UnityEngine;

/// <summary>
/// シングルトン生成.
/// </summary>
public static class sysMonoSingletonUtil
{
	//-------------------------------------------------------------
	//	Resources/Singleton/<型名> の prefab、無ければ空の GameObject に型のコンポーネントを付けて作る。
	//	シーンを跨いで残す。
	public static GameObject CreateObject(System.Type type)
	{
		GameObject obj = null;
		Object prefab = Resources.Load("Singleton/" + type.Name);
		if (prefab != null)
		{
			obj = Object.Instantiate(prefab) as GameObject;
		}
		if (obj == null)
		{
			obj = new GameObject(type.Name);
		}
		if (obj.GetComponent(type) == null)
		{
			obj.AddComponent(type);
		}
		Object.DontDestroyOnLoad(obj);
		return obj;
	}
}
