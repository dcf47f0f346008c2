/*
 * Pools UI prefab instances by string key under one root object. CacheLoad loads each registered
 * prefab asynchronously into m_LoadCaches. GetCacheAlloc hands out an idle instance for a key or,
 * when none is usable, instantiates a new one from the loaded prefab. Each frame, UpdateCache
 * moves instances that are released or destroyed from the used list back to the empty list and
 * deactivates them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// UIを１つに纏めたクラス.
/// </summary>
[AddComponentMenu("Scripts/Ui/appUIRootContainer")]
public class appUIRootContainer : MonoBehaviour
{
	private class CacheInfo
	{
		public string name = string.Empty;

		public List<appUI3D> empty = new List<appUI3D>();
		public List<appUI3D> used = new List<appUI3D>();
		
		public CacheInfo(string _name)
		{
			name = _name;
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Initialize()
		{
			int num = empty.Count;
			for( int i = 0; i < num; i++ ) {
				empty[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// 使う
		/// </summary>
		public void AddUsed( appUI3D ui )
		{
			if( ui == null ) { return; }
			ui.gameObject.SetActive(true);
			ui.Initialize();
			used.Add(ui);
		}

		/// <summary>
		/// 使用可能なインスタンスを返す.なければ作る
		/// </summary>
		public appUI3D Alloc()
		{
			appUI3D ret = null;
			int empty_num = empty.Count;

			if( empty_num > 0 ) {
				ret = empty[0];
				empty.RemoveAt(0);

				// Skips entries that became null or lost their GameObject while idle; if the list
				// runs out, null is returned and the caller creates a fresh instance instead.
				while( ret == null || ret.gameObject == null ) {
					if( empty.Count == 0 ) {
						return null;
					}
					ret = empty[0];
					empty.RemoveAt(0);
				}

				ret.gameObject.SetActive(true);
				// appUI3D.Initialize clears the release flag, so the reused instance stays in used
				// until it is released again.
				ret.Initialize();
				used.Add(ret);

				return ret;
			}

			return ret;
		}
	}

	//------------------------------------------
	Transform	m_Anchor3D;			//3Dベースの中心点
	Transform	m_Anchor2D;			//2Dベースの中心点

	Dictionary<string, CacheInfo>		m_Caches = new Dictionary<string, CacheInfo>();//キャッシュ

	Dictionary<string, Object>			m_LoadCaches = new Dictionary<string, Object>();//キャッシュ

	static appUIRootContainer _instance = null;
	public static appUIRootContainer instance
	{
		get{ return _instance; }
	}

	public static Transform Anchor3D {
		get { return _instance.m_Anchor3D; }
	}

	public static Transform	Anchor2D {
		get { return _instance.m_Anchor2D; }
	}

	void Awake()
	{
		_instance = this;

		//今からアタッチは現状しない.Prefabから作る
		Transform tr = transform;
		GameObject obj = NGUIUtil.FindChildAll(tr, "Anchor3D");
		if( obj != null ) {
			m_Anchor3D = obj.transform;
		} else {
			Debug.LogWarning("Anchor3D がない");
		}

		obj = NGUIUtil.FindChildAll(tr, "Anchor2D");
		if( obj != null ) {
			m_Anchor2D = obj.transform;
		} else {
			Debug.LogWarning("Anchor2D がない");
		}
	}

	void Update()
	{
		UpdateCache();
	}

	/// <summary>
	/// キャッシュの更新.
	/// </summary>
	void UpdateCache()
	{
		foreach( KeyValuePair<string, CacheInfo> kvp in m_Caches ) {
			CacheInfo info = kvp.Value;
			if( info != null ) {
				for( int i = 0; i < info.used.Count; i++ ) {
					appUI3D i3d = info.used[i];
					// Destroyed entries are moved to empty as well, and Alloc drops them when it
					// reaches them.
					if( i3d == null || i3d.isRelease ) {
						if( i3d != null ) {
							i3d.gameObject.SetActive(false);
						}
						info.used.RemoveAt(i);
						info.empty.Add(i3d);
						// Steps back so the element that RemoveAt shifted into slot i is still
						// checked.
						i--;
					}
				}
			}
		}
	}

	/// <summary>
	/// 使用するキャッシュを非同期で読み込み.
	/// </summary>
	public IEnumerator CacheLoad()
	{
		string[,] cache_tbl =
		{
			{ appUITouchPos.key,		appUITouchPos.loadPath		},
			{ appUIDamageCount.key,		appUIDamageCount.loadPath	},
			{ appUIFadeText.key,		appUIFadeText.loadPath		},
			{ appUICountText.key,		appUICountText.loadPath		},
			{ appUIGauge.key,			appUIGauge.loadPath			},
			{ appUICharaStatus.key,		appUICharaStatus.loadPath	},
			{ appUISpecialDamageCount.key,	appUISpecialDamageCount.loadPath	},
			{ appUIProjectile.key,		appUIProjectile.loadPath	},
			{ appUIBBPart.key,		appUIBBPart.loadPath	},
		};

		ResourceRequest req = null;
		int i = 0;
		int max = cache_tbl.GetLength(0);
		while( i < max ) {
			string key = cache_tbl[i, 0];
			string path = cache_tbl[i, 1];

			req = Resources.LoadAsync( path );
			if( req == null ) {
				appDebugMenu.LogError("ui cache error > " + cache_tbl[i, 1]);
				i++;
				continue;
			}

			// Loads one prefab at a time, yielding a frame until it finishes before starting the
			// next.
			while( req.isDone == false ) { yield return null; }

			// Dictionary.Add throws if the key is already present, so running this coroutine a
			// second time on the same container stops at its first key with an exception.
			m_LoadCaches.Add(key, req.asset);

			i++;

		}
	}

	/// <summary>
	/// キャッシュを取得.
	/// </summary>
	public GameObject GetCache(string key)
	{
		if( m_LoadCaches.ContainsKey(key) ) {
			return m_LoadCaches[key] as GameObject;
		}
		return null;
	}

	/// <summary>
	/// キャッシュが一杯ならnullを返す.
	/// </summary>
	public GameObject GetCacheAlloc(string key)
	{
		CacheInfo info = null;
		if( m_Caches.ContainsKey(key) ) {
			info = m_Caches[key];
		} else {
			info = new CacheInfo(key);
			m_Caches.Add(key, info);
		}

		if( info != null ) {
			// A null result covers both an empty pool and a pool whose idle entries were all
			// destroyed; either way a new instance is made.
			appUI3D i3d = info.Alloc();
			if( i3d != null ) {
				return i3d.gameObject;
			} else {
				//なかければ作る
				return CreateNew(key);
			}
		}
		
		return null;
	}

	/// <summary>
	/// 新規に作る.
	/// </summary>
	public GameObject CreateNew(string key)
	{
		CacheInfo info = null;
		if( m_Caches.ContainsKey(key) ) {
			info = m_Caches[key];
		} else {
			info = new CacheInfo(key);
			m_Caches.Add(key, info);
		}

		GameObject cache = GetCache(key);
		if( cache != null ) {
			GameObject gobj = Instantiate(cache);
			if( gobj != null ) {
				appUI3D i3d = gobj.GetComponent<appUI3D>();
				// Objects without an appUI3D are still returned but are not tracked, so they never
				// come back to the pool.
				if( i3d != null ) {
					info.AddUsed(i3d);
				}
				return gobj;
			}
		}

		return null;
	}

	/// <summary>
	/// 再利用する.
	/// </summary>
	public bool Reuse( string key, appUI3D instance )
	{
		if( ! m_Caches.ContainsKey(key) ) {
			return false;
		}

		CacheInfo info = m_Caches[key];
		// Remove does nothing when the instance is not in empty; AddUsed reactivates and
		// reinitializes it either way.
		info.empty.Remove(instance);
		info.AddUsed(instance);

		return true;
	}

	/// <summary>
	/// キャッシュの使用中のインスタンスを取得する.
	/// </summary>
	public List<appUI3D> GetUsedListFromCach(string key)
	{
		if( ! m_Caches.ContainsKey(key) ) {
			return null;
		}
		
		CacheInfo info = m_Caches[key];

		// Returns the pool's own list, so changes made by the caller alter the pool, and
		// UpdateCache also edits it each frame.
		return info.used;
	}
}
