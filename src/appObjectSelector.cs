/*
 * Keeps a weighted pick list of object id strings in a sysProbSelector that matches entries by
 * string value, and converts the list to and from a JSON array of guid/prob pairs. Initialize must
 * run first to prepare the selector and give it a fresh random seed. Add and Decode then fill the
 * same list that Select draws from, and ToObjectElements resolves its ids against an area.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//--------------------------------------------
// オブジェクトデータセレクター
//--------------------------------------------
public class appObjectSelector
{
	// 外部クラス
	sysProbSelector<string>	m_ProbSelector = new sysProbSelector<string>((string v0, string v1) => { return v0 == v1; });

	// プロパティ
	public int count { get { return m_ProbSelector.count; } }

	// ロジック
	// 初期化
	public		void		Initialize(appObjectElement owner)
	{
		m_ProbSelector.Initialize();
		m_ProbSelector.SetRandom(sysRandom.newSeed);
	}
	public		void		Release()
	{
	}
	public		void		Clear()
	{
		m_ProbSelector.Reset();
	}
	public		string		Select()
	{
		return m_ProbSelector.Select();
	}
	public		sysProbSelector<string>.Prob[]	ToArray()
	{
		return m_ProbSelector.ToArray();
	}
	public		appObjectElement[]				ToObjectElements(appStageSetting.AreaInfo areaInfo)
	{
		sysProbSelector<string>.Prob[]	prob_array = ToArray();
		List<appObjectElement>	elem_list = new List<appObjectElement>();
		for(int i = 0;i < prob_array.Length;i++) {
			// Empty ids and ids the area cannot find are dropped, so the result can be shorter
			// than the list but keeps its order.
			if(!string.IsNullOrEmpty(prob_array[i].id)) {
				appObjectElement	elem = areaInfo.FindElement(prob_array[i].id);
				if(elem != null) {
					elem_list.Add(elem);
				}
			}
		}
		return elem_list.ToArray();
	}
	public		sysProbSelector<string>.Prob	GetParam(string id)
	{
		return m_ProbSelector.GetParam(id);
	}
	public		void		Add(string guid)
	{
		// New ids enter with weight 0.0, so their weight has to come from elsewhere, for example
		// from Decode.
		m_ProbSelector.Add(guid, 0.0f);
	}

	// エンコード
	public sysJson	Encode()
	{
		sysJson json = new sysJson(sysJson.Type.ARRAY);
		sysProbSelector<string>.Prob[]	probs = m_ProbSelector.ToArray();
		// A null array from the selector makes the whole result null rather than an empty JSON
		// array.
		if(probs == null) {
			return null;
		}
		for(int i = 0;i < probs.Length;i++) {
			sysJson field = new sysJson(sysJson.Type.OBJECT);
			field.AddField("guid", probs[i].id);
			field.AddField("prob", probs[i].prob);
			json.Add(field);
		}
		return json;
	}

	// デコード
	public		void		Decode(sysJson json) 
	{
		// Null or empty input returns before Reset, so the current entries stay as they were.
		if(json == null || json.count == 0) {
			return;
		}
		// Reset runs first, so decoded entries replace the old list instead of being added to it.
		m_ProbSelector.Reset();
		foreach(KeyValuePair<string, sysJson> pair in json.dict) {
			string	guid = pair.Value.GetFieldString("guid");
			float	prob = pair.Value.GetFieldFloat("prob");
			m_ProbSelector.Add(guid, prob);
		}
	}
}
