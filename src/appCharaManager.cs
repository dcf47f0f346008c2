/*
 * Scene-wide registry for characters, reached through the static instance that Awake sets. It
 * builds character elements from parameter data, instantiates character objects under its own root
 * and tracks them in a list. Destroy moves an object to a pending list that the next Update
 * destroys once the manager is initialized, while DestroyImmediate destroys it at once. Release
 * destroys everything in both lists.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Objects/Chara/appCharaManager")]
public class appCharaManager : sysMonoBehaviour
{
	GameObject m_Root;

	/// <summary>
	/// Live characters; GetList returns this same list, and appChara.kobuns filters it.
	/// </summary>
	List<appObject>	m_Charas = new List<appObject>();	// キャラ類
	List<appObject>	m_Removes = new List<appObject>();	// 削除予定キャラ類

	// インスタンス
	private static appCharaManager m_Instance = null;
	
	void OnApplicationQuit()
	{
		// Cleared on quit so the static does not keep pointing at this object.
		m_Instance = null;
	}
	
	// ルートオブジェクト
	public GameObject root
	{
		get{ return m_Root; }
	}
	
	// 有効か
	public bool isValid
	{
		get{
			// True for an empty list; false as soon as any character reports that it is invalid.
			for( int i = 0; i < m_Charas.Count; i++ ){
				if( !m_Charas[i].isValid ){
					return false;
				}
			}
			return true;
		}
	}
	
	// インスタンス取得
	public static appCharaManager instance
	{
		get
		{
			return m_Instance;
		}
	}
	
	void Awake()
	{
		m_Instance = this;
	}
	
	// 初期化
	public bool Initialize()
	{
		base.Initialize();
		
		m_Root = this.gameObject;
		
		return true;
	}
	
	// リリース
	public override void Release()
	{
		for( int i = 0; i < m_Charas.Count; i++ ){
			appObjectUtil.DestroyImmediate( m_Charas[i] );
		}
		for( int i = 0; i < m_Removes.Count; i++ ){
			appObjectUtil.DestroyImmediate( m_Removes[i] );
		}
		
		m_Charas.Clear();
		m_Removes.Clear();
		
		base.Release();
	}

	// 更新
	public void Update()
	{
		if( !isInitialized ){
			return;
		}
		
		// 削除キャラリスト
		if( m_Removes.Count > 0 ){
			// Pending removals are destroyed only once the manager is initialized.
			for( int i = 0; i < m_Removes.Count; i++ ){
				appObjectUtil.DestroyImmediate( m_Removes[i] );
			}
			m_Removes.Clear();
		}
	}

	// 実体生成
	public appCharaElement CreateElementImpl( string guid, appCharaParam.Data data, appObjectLayer objectLayer, appObject.Side side, 
	                                   int lv, string id, Vector3 pos )
	{
		appCharaElement element = new appCharaElement( data );
		if( element != null ){
			element.Initialize( guid, objectLayer, side, lv, id );
			element.SetBasePos( pos );
			element.SetPos( pos );
		}
		return element;
	}

	// 作成
	public appCharaElement CreateElement( string guid, appObjectLayer objectLayer, appObject.Side side, int lv, string id, Vector3 pos )
	{
		appCharaParam.Data data = appCharaParam.GetData( id );

		if( data != null ){
			return CreateElementImpl( guid, data, objectLayer, side, lv, id, pos );
		}
		return null;
	}
	
	// 生成
	public appCharaElement CreateBossElement( string guid, appObjectLayer objectLayer, appObject.Side side, int lv, string id, Vector3 pos )
	{
		// Boss elements use boss params and the appBossElement type; the result is null when the
		// id has no boss data.
		appCharaParam.Data data = appBossParam.GetData( id );
		if( data != null ){
			appBossElement element = new appBossElement( data );
			if( element != null ){
				element.Initialize( guid, objectLayer, side, lv, id );
				element.SetBasePos( pos );
				element.SetPos( pos );
				return element;
			}
		}
		return null;
	}

	// 生成
	public appCharaElement CreateSummonElement( string guid, appObjectLayer objectLayer, appObject.Side side, int lv, string id, Vector3 pos)
	{
		// Summons look up boss params first and fall back to character params, building a plain
		// appCharaElement either way; the result is null if neither has the id.
		appCharaParam.Data data = appBossParam.GetData( id );
		if( data != null ){
			return CreateElementImpl( guid, data, objectLayer, side, lv, id, pos );
		}
		
		data = appCharaParam.GetData( id );
		if( data != null ){
			return CreateElementImpl( guid, data, objectLayer, side, lv, id, pos  );
		}
		return null;
	}
	
	// 作成
	public appChara Create( appCharaElement element )
	{
		// Only objects that come back as appChara are registered; a null result is returned
		// without being tracked.
		appChara chara = appObjectUtil.Create( root.transform, element ) as appChara;
		if( chara != null ){
			m_Charas.Add( chara );
		}
		return chara;
	}

	// 削除
	public void Destroy( appObject obj )
	{
		// Leaves the live list at once, so GetList no longer shows it, but is destroyed in a later
		// Update.
		m_Charas.Remove( obj );
		m_Removes.Add( obj );
	}
	
	// 即削除
	public void DestroyImmediate( appObject obj )
	{
		m_Charas.Remove( obj );
		appObjectUtil.DestroyImmediate( obj );
	}
	
	// キャラリスト取得
	public List<appObject> GetList()
	{
		return m_Charas;
	}
}
