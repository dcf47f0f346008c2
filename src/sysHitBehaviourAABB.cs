/*
 * Supplies sysHitBehaviour with its static hit objects from a serialized list of AABB hits.
 * Initialize copies that list into the base array before base setup runs. Export writes each hit's
 * own export into a JSON array under "obj", and Import rebuilds the list from that array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ヒット判定ビヘイビア
/// </summary>
[AddComponentMenu("Scripts/System/Hit/sysHitBehaviourAABB")]
public class sysHitBehaviourAABB : sysHitBehaviour
{
	[SerializeField]
	private List<sysHitObjectAABB>	m_BoxHits = new List<sysHitObjectAABB>();

	//============================================================
	/// <summary>
	/// ヒットリスト
	/// </summary>
	public List<sysHitObjectAABB>	boxHits { get { return m_BoxHits; } }

	//============================================================
	/// <summary>
	/// 初期化
	/// </summary>
	public override void Initialize(sysHitController hitController)
	{
		// This is a snapshot copy, so hits added to boxHits afterwards are not seen by the base
		// class until Initialize runs again.
		m_HitObjects = m_BoxHits.ToArray();
		base.Initialize(hitController);
	}
	
	/// <summary>
	/// 解放
	/// </summary>
	public override void Clear()
	{
		base.Clear();
		// Emptied after the base release so that a later Initialize starts with no hits.
		m_BoxHits.Clear();
	}

	//============================================================
	/// <summary>
	/// クラスキー
	/// </summary>
	public override string GetClassKey()
	{
		return "Hit+AABB";
	}

	/// <summary>
	/// 出力
	/// </summary>
	/// <returns>The export.</returns>
	public override sysJson Export()
	{
		var json = base.Export();
		
		var field = new sysJson(sysJson.Type.ARRAY);
		for(int i = 0; i < m_BoxHits.Count; i++)
		{
			field.Add( m_BoxHits[i].Export() );
		}
		json.AddField("obj", field);
		
		return json;
	}

	/// <summary>
	/// 読込
	/// </summary>
	public override bool Import(IDictionary json)
	{
		if(base.Import(json) == false)
		{
			return false;
		}
		
		var array = MiniJSONUtil.GetSafeList(json, "obj");
		// A missing or empty "obj" leaves the current list as it is; otherwise the list is
		// replaced entirely. Entries that are not dictionaries reach Import as null.
		if(array != null && array.Count > 0)
		{
			m_BoxHits.Clear();

			for(int i = 0; i < array.Count; i++)
			{
				var item = new sysHitObjectAABB();
				if(item != null)
				{
					item.Import(array[i] as IDictionary);
					m_BoxHits.Add(item);
				}
			}
		}
		
		return true;
	}
}
