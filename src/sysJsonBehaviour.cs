using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// JSON で保存・復元できるコンポーネントの基底.
/// Export writes the class key under "bhkey"; AddComponent adds the subclass whose GetClassKey
/// matches that key and imports the rest into it.
/// </summary>
public class sysJsonBehaviour : MonoBehaviour
{
	private static Dictionary<string, System.Type> m_ClassTypes = null;

	//-------------------------------------------------------------
	//	JSON からコンポーネントを追加
	public static sysJsonBehaviour AddComponent(GameObject gameObject, IDictionary json)
	{
		string key = MiniJSONUtil.GetSafeString(json, "bhkey");
		System.Type type = GetClassType(key);
		if (type == null)
		{
			Debug.LogError("sysJsonBehaviour : unknown bhkey > " + key);
			return null;
		}
		sysJsonBehaviour behaviour = gameObject.AddComponent(type) as sysJsonBehaviour;
		if (behaviour != null)
		{
			behaviour.Import(json);
		}
		return behaviour;
	}

	// The keys come from each subclass's own GetClassKey.
	private static System.Type GetClassType(string key)
	{
		if (m_ClassTypes == null)
		{
			m_ClassTypes = new Dictionary<string, System.Type>();
			foreach (System.Type type in typeof(sysJsonBehaviour).Assembly.GetTypes())
			{
				if (type.IsSubclassOf(typeof(sysJsonBehaviour)) && !type.IsAbstract)
				{
					sysJsonBehaviour sample = (sysJsonBehaviour)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
					m_ClassTypes[sample.GetClassKey()] = type;
				}
			}
		}
		System.Type result;
		return (key != null && m_ClassTypes.TryGetValue(key, out result)) ? result : null;
	}

	//-------------------------------------------------------------
	public virtual string GetClassKey()
	{
		return string.Empty;
	}

	public virtual void Clear()
	{
	}

	//-------------------------------------------------------------
	//	出力
	public virtual sysJson Export()
	{
		sysJson json = new sysJson(sysJson.Type.OBJECT);
		json.AddField("bhkey", GetClassKey());
		return json;
	}

	//-------------------------------------------------------------
	//	読込
	public virtual bool Import(IDictionary json)
	{
		if (json == null || json.Count == 0)
		{
			Debug.LogError("sysJsonBehaviour : invalid json");
			return false;
		}
		return true;
	}
}
