/*
 * Supplies sysHitBehaviour with its static hit objects from a serialized list of geo-line hits,
 * which can be replaced through the two-argument Initialize. SetRange and ResetRange apply only to
 * that list, not to dynamic hits. Export groups the hits by runtime type name, and Import accepts
 * only the "sysHitObjectGeoLine" group, creating each item by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ヒット判定ビヘイビア
/// </summary>
[AddComponentMenu("Scripts/System/Hit/sysHitBehaviourGeoLine")]
public class sysHitBehaviourGeoLine : sysHitBehaviour
{
	[SerializeField]
	private List<sysHitObjectGeoLine>	m_GeoHits = new List<sysHitObjectGeoLine>();

	//============================================================
	/// <summary>
	/// ヒットリスト
	/// </summary>
	public List<sysHitObjectGeoLine>	geoHits { get { return m_GeoHits; } }

	//============================================================
	/// <summary>
	/// 初期化(ライン指定)
	/// </summary>
	public void	Initialize(sysHitController hitController, sysHitObjectGeoLine[] geos)
	{
		// A null geos keeps the current list; a non-null one replaces it, even when the array is
		// empty.
		if(geos != null)
		{
			m_GeoHits.Clear();
			m_GeoHits.AddRange(geos);
		}

		Initialize(hitController);
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public override void Initialize(sysHitController hitController)
	{
		// The base array is a snapshot of the list at this moment.
		m_HitObjects = m_GeoHits.ToArray();
		base.Initialize(hitController);
	}
	
	/// <summary>
	/// 解放
	/// </summary>
	public override void Clear()
	{
		base.Clear();
		m_GeoHits.Clear();
	}

	/// <summary>
	/// 範囲設定
	/// </summary>
	public void SetRange(Vector3 min, Vector3 max)
	{
		// Applies only to the serialized list, so dynamic hits added through AddDynaHit are not
		// affected.
		for(var i = 0; i < m_GeoHits.Count; i++)
		{
			m_GeoHits[i].SetRange(min, max);
		}
	}
	/// <summary>
	/// 範囲クリア
	/// </summary>
	public void ResetRange()
	{
		for(var i = 0; i < m_GeoHits.Count; i++)
		{
			m_GeoHits[i].ResetRange();
		}
	}

	//============================================================
	/// <summary>
	/// クラスキー
	/// </summary>
	public override string GetClassKey()
	{
		return "Hit+GeoLine";
	}

	/// <summary>
	/// 出力
	/// </summary>
	/// <returns>The export.</returns>
	public override sysJson Export()
	{
		var json = base.Export();
		
		// "obj" is an object keyed by type name, with each value an array. For example, three
		// sysHitObjectGeoLine hits export as {"sysHitObjectGeoLine":[a,b,c]}.
		var field = new sysJson(sysJson.Type.OBJECT);
		for(int i = 0; i < m_GeoHits.Count; i++)
		{
			var item = field.GetField(m_GeoHits[i].GetType().Name);
			if(item == null)
			{
				item = new sysJson(sysJson.Type.ARRAY);
				field.AddField(m_GeoHits[i].GetType().Name, item);
			}
			
			item.Add( m_GeoHits[i].Export() );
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
		
		var fields = MiniJSONUtil.GetSafeDictionary(json, "obj");
		if(fields != null && fields.Count > 0)
		{
			// The list is cleared as soon as "obj" is non-empty, even if every key is later
			// skipped, which leaves the list empty.
			m_GeoHits.Clear();

			var fieldsEnu = fields.GetEnumerator();
			while(fieldsEnu.MoveNext() == true)
			{
				var key = (string)fieldsEnu.Key;
				
				// 未知のヒットタイプは飛ばす
				if(key != "sysHitObjectGeoLine")
				{	// type error
					// Any other key is logged and skipped rather than failing the whole import.
					appDebugMenu.LogError("ヒットタイプが違うので読み込めません > "+key);
					continue;
				}
				
				// Resolves the type name within the assembly that holds this component's runtime
				// type.
				var type = base.GetType().Assembly.GetType(key);
				if(type == null)
				{	// type error
					appDebugMenu.LogError("ヒットタイプが不正 > "+key);
					continue;
				}

				var array = fieldsEnu.Value as IList;
				if(array != null && array.Count > 0)
				{
					for(int i = 0; i < array.Count; i++)
					{
						// Each entry gets a fresh instance of the resolved type, created through
						// its parameterless constructor.
						var item = Activator.CreateInstance(type) as sysHitObject;
						if(item != null)
						{
							item.Import(array[i] as IDictionary);
							m_GeoHits.Add(item as sysHitObjectGeoLine);
						}
					}
				}
			}
		}
		
		return true;
	}
}
