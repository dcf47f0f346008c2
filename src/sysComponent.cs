/*
 * Keeps a list of text-asset names and an optional file name, and turns each name into a
 * JSON-built component on a GameObject. Setup finds the loaded-asset info for the file, loads
 * "<id>@<name>.txt" for each name, decodes it with MiniJSONUtil and hands the result to
 * sysJsonBehaviour.AddComponent. Export and the two Import overloads round-trip the same settings
 * as the "file" and "load" fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class sysComponent
{
	public List<string> m_Loads;
	public string m_File = string.Empty;

	/// <summary>
	/// 読み込み設定したコンポーネントを追加します.
	/// </summary>
	public void Setup(GameObject gameObject, sysAssetLoader.RequestInfo req, string id)
	{
		// With no names there is nothing to load, so the loader is never touched.
		if(m_Loads == null || m_Loads.Count == 0) {
			return;
		}

		// Without a request the loader comes from the sysAsset singleton and info starts null, so
		// nothing loads unless m_File is set.
		sysAssetLoader loader = (req == null) ? sysMonoSingleton<sysAsset>.instance.GetLoader() : req.loader;
		sysAssetLoader.LoadedInfo info = (req == null) ? null : req.info;
		// A non-empty m_File overrides the request's info; if the lookup yields null, no asset is
		// loaded.
		if(!string.IsNullOrEmpty(m_File)) {
			info = loader.GetLoadedInfo(m_File);
		}
		if(info != null) {
			foreach(string load in m_Loads) {
				string path = id + "@" + load + ".txt";
				TextAsset text = loader.LoadObject<TextAsset>(info, path);
				// A missing text asset is skipped without an error, and the loop goes on to the
				// next name.
				if(text != null) {
					Debug.Log("loaded > " + load);
					AddComponent(gameObject, (IDictionary)MiniJSONUtil.Decode(text.text));
				}
			}
		}
	}

	public void SetFile(string file)
	{
		m_File = file;
	}

	public void AddLoadFile(string file)
	{
		// The list is created on first use; duplicate names are kept and loaded twice.
		if(m_Loads == null) {
			m_Loads = new List<string>();
		}
		m_Loads.Add(file);
	}

	public sysJsonBehaviour AddComponent(GameObject gameObject, IDictionary json)
	{
		return sysJsonBehaviour.AddComponent(gameObject, json);
	}

	public sysJson Export()
	{
		sysJson json = new sysJson(sysJson.Type.OBJECT);
		if(!string.IsNullOrEmpty(m_File)) {
			json.AddField("file", m_File);
		}
		if(m_Loads != null) {
			sysJson loads = new sysJson(sysJson.Type.ARRAY);
			for(int i = 0; i < m_Loads.Count; ++i) {
				// Null or empty names are dropped, and "load" is left out entirely when none
				// remain.
				if(!string.IsNullOrEmpty(m_Loads[i])) {
					loads.Add(m_Loads[i]);
				}
			}
			if(loads.count > 0) {
				json.AddField("load", loads);
			}
		}
		return json;
	}

	public bool Import(IDictionary json)
	{
		// An empty or null dictionary returns false and leaves the current settings unchanged.
		if(json == null || json.Count == 0) {
			return false;
		}

		m_File = MiniJSONUtil.GetSafeString(json, "file");
		IList loads = MiniJSONUtil.GetSafeList(json, "load");
		// When "load" is absent or empty, the previous m_Loads is kept; otherwise it is replaced,
		// not appended to.
		if(loads != null && loads.Count > 0) {
			m_Loads = new List<string>();
			for(int i = 0; i < loads.Count; ++i) {
				m_Loads.Add(MiniJSONUtil.GetString(loads, i));
			}
		}
		return true;
	}

	public bool Import(sysJson json)
	{
		// Mirrors the dictionary overload: an empty object returns false, and a missing "load"
		// keeps the old list.
		if(json == null || json.count == 0) {
			return false;
		}

		m_File = json.GetFieldString("file");
		sysJson loads = json.GetField("load");
		if(loads != null && loads.count > 0) {
			m_Loads = new List<string>();
			sysJson[] items = loads.ToArray();
			for(int i = 0; i < items.Length; ++i) {
				m_Loads.Add(items[i].str);
			}
		}
		return true;
	}
}
