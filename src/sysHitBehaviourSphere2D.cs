/*
 * Supplies sysHitBehaviour with its static hit objects from a serialized list of 2D sphere hits,
 * which AddHit can extend. Initialize copies that list into the base array before base setup runs.
 * Export writes each hit into a JSON array under "obj", and Import rebuilds the list from that
 * array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ヒット判定ビヘイビア
/// </summary>
[AddComponentMenu("Scripts/System/Hit/sysHitBehaviourSphere2D")]
public class sysHitBehaviourSphere2D : sysHitBehaviour
{
	[SerializeField]
	private List<sysHitObjectSphere2D>	m_SphereHits = new List<sysHitObjectSphere2D>();

	//============================================================
	/// <summary>
	/// ヒットリスト
	/// </summary>
	public List<sysHitObjectSphere2D>	boxHits { get { return m_SphereHits; } }

	//============================================================
	/// <summary>
	/// 初期化
	/// </summary>
	public override void Initialize(sysHitController hitController)
	{
		// This is a snapshot copy, so the base class sees later additions only after Initialize
		// runs again.
		m_HitObjects = m_SphereHits.ToArray();
		base.Initialize(hitController);
	}
	
	/// <summary>
	/// 解放
	/// </summary>
	public override void Clear()
	{
		base.Clear();
		// Emptied after the base release so that a later Initialize starts with no hits.
		m_SphereHits.Clear();
	}

	/// <summary>
	/// 追加
	/// </summary>
	public void AddHit(sysHitObjectSphere2D hit)
	{
		// Adds to the list only. The hit is neither initialized nor placed by Calc until the next
		// Initialize copies the list, and a second Initialize needs a Release first.
		m_SphereHits.Add(hit);
	}
	
	//============================================================
	/// <summary>
	/// クラスキー
	/// </summary>
	public override string GetClassKey()
	{
		return "Hit+Sphere2D";
	}

	/// <summary>
	/// 出力
	/// </summary>
	/// <returns>The export.</returns>
	public override sysJson Export()
	{
		var json = base.Export();
		
		var field = new sysJson(sysJson.Type.ARRAY);
		for(int i = 0; i < m_SphereHits.Count; i++)
		{
			field.Add( m_SphereHits[i].Export() );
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
			m_SphereHits.Clear();

			for(int i = 0; i < array.Count; i++)
			{
				var item = new sysHitObjectSphere2D();
				if(item != null)
				{
					item.Import(array[i] as IDictionary);
					m_SphereHits.Add(item);
				}
			}
		}
		
		return true;
	}
}
