/*
 * Singleton component that owns the live projectile GameObjects and a prefab cache. Initialize
 * must run before projectiles are created, because _CreateCommon adds each new object to
 * m_ObjectList, which Initialize creates. The two Create methods validate the ID, build a child
 * GameObject with an appProjectile, and initialize it from appProjectileParam.datas. Each Update
 * destroys dead projectile children, returns deactivated pooled objects to their pools, and
 * recomputes a camera-relative height exposed as tmpOffsetPosY. GetCache instantiates Resources
 * prefabs and memoizes the loaded assets; GetCacheAlloc pools the instances per key, and
 * ReleaseCache parks them so that UpdateCache can reuse them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プロジェクタイルオブジェクトのマネージャー.
/// </summary>
[AddComponentMenu("Scripts/Object/Projectile/appProjectileManager")]
public class appProjectileManager : sysMonoBehaviour {

	[SerializeField] sysValueList m_ValueList;

	// Member
	public sysValueList valueList{ get { return m_ValueList; }}
	/// <summary>
	/// This always reports true.
	/// </summary>
	public bool isValid{ get {return true;}}

    // シングルトン.
    static appProjectileManager m_Instance = null;
    public static appProjectileManager instance { get { return m_Instance; } }

    // 取得したオブジェクト保持.
    Transform m_CacheTrans = null;
    // 管理する弾保持用リスト.
    List<GameObject> m_ObjectList = null;

	//------------------------------------------
	// リソース.
	const string PROJECTILE_PATH = "FilesBuiltin/Prefabs/projectile/projectile_";
	Transform m_CachePrefabRoot = null;

    /// <summary>
    /// 初期化.
    /// </summary>
	protected void Awake()
	{
        // The last manager to run Awake becomes the static instance.
        m_Instance = this;
        m_CacheTrans = this.transform;

		// Released cached objects are parked under this child. It also shows up among the
		// manager's children in Update, but it has no appProjectile, so that loop skips it.
		var go = new GameObject("cache");
		if( go != null )
		{
			m_CachePrefabRoot = go.transform;
			m_CachePrefabRoot.parent = m_CacheTrans;
		}

		//----------------
		// 画面調整用.
		m_RelativeScrPos = Vector2.zero;
		// Fixed layout coordinates are scaled by the ratio of the real screen size to the base
		// size, and the y value has cutVerticalHalf subtracted. With a base width of 1280 and a
		// screen width of 1920, x = 640*1920/1280 = 960. A base size of zero leaves that axis at
		// 0.
		var adjust_screen = UIScreenSizeAdjust.baseScreenSize;
		if( adjust_screen.x > 0 )
			m_RelativeScrPos.x = 640.0f * Screen.width / adjust_screen.x;
		if( adjust_screen.y > 0 )
			m_RelativeScrPos.y = 720.0f * Screen.height / adjust_screen.y - UIScreenSizeAdjust.cutVerticalHalf;
	}

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <returns></returns>
	public appProjectileManager()
	{
		// Awake later overwrites m_RelativeScrPos with the screen-based value.
		m_ValueList = new sysValueList();
		m_RelativeScrPos = Vector2.zero;
	}

    /// <summary>
    /// 初期化
    /// </summary>
    /// <returns></returns>
    public bool Initialize()
    {
        // Creating the list here is what makes CreateProjectile usable, and it also resets
        // appProjectile's static state.
        base.Initialize();

        // プレイヤー射撃用リスト作る.
        m_ObjectList = new List<GameObject>();

		// StarPatternProjectileを初期化しておく.
		appProjectile.ResetStatic();

        return true;
    }
    
    /// <summary>
    /// 破棄.
    /// </summary>
    public override void Release() 
    {
        // 射撃オブジェリストを解放.
        if (m_ObjectList != null)
        {
            // Each projectile is released before its object is destroyed. The list is then nulled,
            // so creating projectiles after Release needs Initialize again.
            for (int i = 0; i < m_ObjectList.Count; ++i)
            {
                if (m_ObjectList[i] != null)
                {
                    var ctrl = m_ObjectList[i].GetComponent<appProjectile>();
                    if (ctrl != null)
                    { ctrl.Release(); }
                    GameObject.Destroy(m_ObjectList[i]);
                }
            }

            m_ObjectList.Clear();
            m_ObjectList = null;
        }

		// Clearing the memoized assets makes the next GetCache reload from Resources.
		m_LoadCaches.Clear();

        base.Release();
    }
    
    /// <summary>
    /// 更新.
    /// </summary>
    public void Update()
    {
        if (isInitialized == false)
        { return; }

		// ワールド座標=>スクリーン座標.
		if( IsUpdateWorldPos() == true && IsIgnoreFollow() == false )
		{
			UpdateWorldBasePos();
		}
		
        var trans = this.gameObject.transform;
        var child_num = trans.childCount;
        
        // 弾の更新.
        for (int i = 0; i < child_num; i++)
        {
            var obj = trans.GetChild(i).gameObject;
            var proj = obj.GetComponent<appProjectile>();
            if (proj != null)
            {
                if (proj.IsDead())
                {
                    proj.Release();
                    m_ObjectList.Remove(obj);
                    GameObject.Destroy(obj);
                }
            }
        }
        
		// Running this every frame returns objects deactivated by ReleaseCache to their pool's
		// empty list.
		UpdateCache();
    }
    
	//-----------------------------------------------------
	Vector2 m_RelativeScrPos;
	Camera m_CacheCam = null;
	appGameCameraFollow m_FollowCam = null;
	float m_TmpOffsetPosY = 0;		// 投げ損ね爆弾が、画面スレスレに落ちてくるので、修正できるようなパラメータ設定.

	// 投げ損ね爆弾が、画面スレスレに落ちてくるので、ベースの距離を記憶しておく.
	public float tmpOffsetPosY{ get{return m_TmpOffsetPosY;} }

	/// <summary>
	/// This forces the recomputation regardless of the zoom and interpolation checks in Update.
	/// </summary>
	public void RegistCameraPos()
	{
		UpdateWorldBasePos();
	}

	// 位置更新.
	private void UpdateWorldBasePos()
	{
		// Unlike IsUpdateWorldPos, this dereferences Camera.main and appCameraOperator.instance
		// without null checks, so both must exist before it is called.
		if( m_CacheCam == null )
		{//キャッシュ.
			m_CacheCam = Camera.main;
		}
		if( m_FollowCam == null )
		{
			m_FollowCam = appCameraOperator.instance.GetCamera() as appGameCameraFollow;
		}

		Vector3 fadePos = Vector3.zero;

		//----------------
		// 画面の上にぎりぎり出る位置を算出.
		fadePos = new Vector3( m_RelativeScrPos.x, m_RelativeScrPos.y, -m_CacheCam.transform.position.z );
		fadePos = m_CacheCam.ScreenToWorldPoint(fadePos);

		// 今のカメラZから現在の差を記録.
		Transform cam_trans = m_CacheCam.transform;
		// The result is stored relative to the camera's y, so it stays meaningful while the camera
		// pans at the same zoom.
		m_TmpOffsetPosY = fadePos.y - cam_trans.position.y;
	}

	// 距離が変化しているか.
	private bool IsUpdateWorldPos()
	{
		if( m_CacheCam == null )
		{//キャッシュ.
			m_CacheCam = Camera.main;
		}
		if( m_FollowCam == null && appCameraOperator.instance != null )
		{
			m_FollowCam = appCameraOperator.instance.GetCamera() as appGameCameraFollow;
		}

		if( m_CacheCam != null && m_FollowCam != null )
		{
			if( appCameraOperator.instance != null )
			{
				if( appCameraOperator.instance.isInterp == true )
				{
					return false;
				}
			}

			// This returns false while the operator is interpolating or either camera is missing;
			// otherwise it returns true when the camera z no longer equals the follow camera's
			// zoom.
			return (m_CacheCam.transform.position.z != m_FollowCam.GetZoom());
		}

		return false;
	}

	// カメラ追従してないか.
	public bool IsIgnoreFollow()
	{
		if( m_CacheCam == null )
		{//キャッシュ.
			m_CacheCam = Camera.main;
		}
		if( m_FollowCam == null && appCameraOperator.instance != null )
		{
			m_FollowCam = appCameraOperator.instance.GetCamera() as appGameCameraFollow;
		}

		if( m_CacheCam != null && m_FollowCam != null && appCameraOperator.instance != null )
		{
			var camera = appCameraOperator.instance.GetCamera();
			// This is true only when a follow camera was cached earlier and the operator's current
			// camera is some other type.
			if( camera != null && (camera as appGameCameraFollow) == null )
			{
				return true;
			}
		}

		return false;
	}
	//-----------------------------------------------------

    /// <summary>
    /// 弾の生成.
    /// </summary>
    /// <param name="lv"></param>
    /// <param name="pos_offset"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    public appProjectile CreateProjectile(appObjectLayer objectLayer, appObject owner, Vector3 pos_offset, Vector3 target, long projectileId)
    {
		// A null owner or an invalid ID returns null without creating any object.
		if( owner != null )
		{
			if( appProjectileParam.CheckValidId(projectileId) == false)
            { return null; }

			// The object is created before initialization. Its parameters come from
			// appProjectileParam.datas under the same ID.
			var proj = _CreateCommon(projectileId);
			if( proj != null )
			{
				proj.Initialize( objectLayer, owner.elementBase, pos_offset, target,
					appProjectileParam.datas[projectileId]
				);
			}
			return proj;
		}

		return null;
    }


	/// <summary>
    /// 弾の生成.
	/// 対象が味方オートエイム.
    /// </summary>
	/// <param name="parent"></param>
    /// <param name="lv"></param>
    /// <param name="pos_offset">生成座標.</param>
    /// <param name="target">対象座標.</param>
    /// <returns></returns>
    public appProjectile CreateProjectileTargetAlly(appObjectLayer objectLayer, appObjectElement ownerElement, Vector3 pos_offset, Vector3 target, long projectileId)
    {
		// Unlike CreateProjectile, this takes the owner element directly and does not check it
		// here.
		if( appProjectileParam.CheckValidId(projectileId) == false )
        { return null; }

		var proj = _CreateCommon(projectileId);
		if( proj != null )
		{
			proj.InitializeTargetAlly( objectLayer, ownerElement, pos_offset, target,
				appProjectileParam.datas[projectileId]
			);
		}
		return proj;
    }

	private appProjectile _CreateCommon( long projectileId )
	{
		// オブジェクト作成、かつ、子に入れる.
		GameObject fire_obj = new GameObject (projectileId.ToString());
		// The object is named after its ID, tracked in m_ObjectList and parented under the
		// manager, which is how Update later finds it.
		if (fire_obj == null)
		{ return null; }
		m_ObjectList.Add(fire_obj);
		fire_obj.transform.parent = m_CacheTrans;
		
		return fire_obj.AddComponent<appProjectile>();
	}

	
	/// <summary>
	/// キャッシュを更新.
	/// </summary>
	public void UpdateCache()
	{
		// Entries that were destroyed or deactivated move from used to empty, and Alloc skips
		// destroyed ones later.
		foreach( var pair in m_Caches )
		{
			var info = pair.Value;
			if( info != null )
			{
				for( int i = 0; i < info.used.Count; ++i )
				{
					var model = info.used[i];
					if( model == null || model.activeSelf == false )
					{
						info.used.RemoveAt(i);
						info.empty.Add(model);
					}
				}
			}
		}
	}

	//--------------------------------------------------------
	// キャッシュシステム.
	Dictionary<string, CacheInfo> m_Caches = new Dictionary<string, CacheInfo>();
	/// <summary>
	/// Each key has one pool: empty holds inactive objects ready to hand out, and used holds the
	/// ones currently handed out.
	/// </summary>
	class CacheInfo
	{
		public string name = string.Empty;
		public List<GameObject> empty = new List<GameObject>();
		public List<GameObject> used = new List<GameObject>();

		public CacheInfo( string _name )
		{
			name = _name;
		}

		/// <summary>
		/// This deactivates every object currently in the empty list.
		/// </summary>
		public void Initialize()
		{
			for( int i = 0; i < empty.Count; ++i )
			{
				empty[i].SetActive(false);
			}
		}

		public void AddUsed( GameObject model )
		{
			if( model == null )
			{ return; }
			model.SetActive(true);
			used.Add( model );
		}

		/// <summary>
		/// Alloc takes objects from the front of empty and drops destroyed entries. It returns null
		/// when nothing usable remains; otherwise it activates the object and moves it to used.
		/// </summary>
		public GameObject Alloc()
		{
			GameObject go = null;
			if( empty.Count > 0 )
			{
				go = empty[0];
				empty.RemoveAt(0);
				while( go == null )
				{
					if( empty.Count == 0)
					{ return null; }
					go = empty[0];
					empty.RemoveAt(0);
				}
				go.SetActive(true);
				used.Add(go);
				return go;
			}

			return go;
		}
	}

	//------------------------------------------
	// キャッシュロード.
	private Dictionary<string, Object> m_LoadCaches = new Dictionary<string, Object>();
	/// <summary>
	/// This coroutine preloads two prefabs asynchronously, yielding one frame at a time until each
	/// load finishes, and memoizes each asset under the same key GetCache takes.
	/// </summary>
	public IEnumerator CacheLoad()
	{
		string[] cache_tbl = new string[]{ "arrow", "arrowR"};
		ResourceRequest req = null;
		{
			for( int i = 0, max = cache_tbl.GetLength(0); i < max; ++i )
			{
				var key = cache_tbl[i];
				var path = PROJECTILE_PATH + key;
				req = Resources.LoadAsync(path);
				if(req == null) continue;
				while (req.isDone == false)
				{
					yield return null;
				}
				m_LoadCaches.Add( key, req.asset );
			}
		}
	}

	// シンプルなキャッシュ取得.
	public GameObject GetCache( string key )
	{
		Object obj = null;
		// A memoized asset is used when present; otherwise Resources.Load is tried and memoized
		// only on success. Every call instantiates a fresh copy named "projectile_" plus the key,
		// or returns null when the prefab is missing.
		if( m_LoadCaches.ContainsKey(key) )
		{
			obj = m_LoadCaches[key];
		}else{
			obj = Resources.Load(PROJECTILE_PATH + key);
			if( obj != null )
			{
				m_LoadCaches.Add( key, obj );
			}
		}
		if( obj != null )
		{
			var go = GameObject.Instantiate(obj) as GameObject;
			if( go != null )
			{
				go.name = "projectile_" + key;
			}

			return go;
		}else{
			return null;
		}
	}

	// 事前申請型.
	public GameObject GetCacheAlloc( string key )
	{
		// A pool is created on the first request for a key. A free pooled object is reused;
		// otherwise a new one is instantiated and registered as used.
		CacheInfo info = null;
		if( m_Caches.ContainsKey(key) )
		{
			info = m_Caches[key];
		}else{
			info = new CacheInfo(key);
			m_Caches.Add( key, info );
		}
		if( info != null )
		{
			// すぐ出せる.
			GameObject go = info.Alloc();
			if( go != null )
			{
				return go;
			}
			// 作る.
			go = GetCache(key);
			if( go != null )
			{
				info.AddUsed(go);
				return go;
			}
		}
		return null;
	}
	public void ReleaseCache( GameObject gobj )
	{
		if( gobj != null )
		{
			// This only reparents and deactivates the object. The next UpdateCache sees it
			// inactive and moves it to the empty list.
			gobj.transform.parent = m_CachePrefabRoot;
			gobj.SetActive(false);
		}
	}
	//------------------------------------------

}
