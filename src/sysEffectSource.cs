/*
 * Holds a serialized list of key and effect prefab pairs and finds the entry for a key. After
 * CreateSourceTable has run, lookups use a dictionary; before that, SearchEffectSource scans the
 * array. Keys are lowercased before the search, so only entries stored in lowercase can match.
 */
using UnityEngine;
using System.Collections.Generic;


[AddComponentMenu("Scripts/Effect/sysEffectSource")]
public class sysEffectSource : ScriptableObject
{
	[System.Serializable]
	public class SourceInfo{
		public string key = string.Empty;
		public GameObject effect;
	}
	public SourceInfo[] EFFECTS;

	private Dictionary<string, SourceInfo> m_Table = null;

	//
	// インデックスを検索用テーブルを生成する.
	//
	public void CreateSourceTable()
	{
		m_Table = new Dictionary<string, SourceInfo>();
		foreach( SourceInfo si in EFFECTS ){
			// When keys repeat, the first entry wins; later duplicates are skipped.
			if( !m_Table.ContainsKey( si.key ) ){
				m_Table.Add( si.key, si );
			}
		}
	}


	//==============================.
	// 名称からリソース情報を取得する.
	//==============================.
    public SourceInfo SearchEffectSource( string key )
	{
		if( !string.IsNullOrEmpty( key ) )
		{
			// 小文字に変換.
			key = key.ToLower();
			
			// テーブルが作成されてたらテーブルを使って検索.
			if( m_Table != null ){
				SourceInfo si = null;
				// With a table, a missing key returns null at once; the array is not searched as a
				// fallback.
				if( m_Table.TryGetValue(key, out si) ){
					return si;
				}
			}
			else{
				// テーブルが作成されてない場合は全検索.
				foreach( SourceInfo si in EFFECTS ){
					if( si.key == key ){
						return si;
					}
				}
			}
		}
		return null;
	}
}
