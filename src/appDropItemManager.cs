/*
 * Scene-wide singleton that owns every live drop item and every factory producing them. Awake
 * publishes the instance and fetches the appDropParamBehavior on the same object, which factories
 * read for velocities and coin splits. CreateFactory sets up a factory from that param. Each
 * unpaused Update destroys items flagged for deletion, advances every factory, then drops
 * factories that report IsDead. CreateDropItem builds one item under this transform and, on first
 * use, resolves the screen positions items fly to when gathered.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu( "Scripts/Application/DropItem/appDropItemManager" )]
public class appDropItemManager : sysMonoBehaviour
{
	// 種類.
	public enum ItemType
	{
		// 大コイン.
		COIN_L,

		// 中コイン.
		COIN_M,

		// 小コイン.
		COIN_S,

		// クリスタル.
		CRYSTAL_SHARD,

		// 大クリスタル.
		CRYSTAL,

		// ダミークリスタル.
		CRYSTAL_DUMMY,

		// 素材.
		MATERIAL,

		// なし.
		NONE,
	}

	/// <summary>
	/// コインの種類.
	/// </summary>
	public const int COIN_MAX = 3;

	private Transform m_CacheTrans;
	// 生成物.
	public GameObject[] m_Prefabs;

	[Serializable]
	class Gather
	{
		public GameObject obj;
		public Vector2 pos = Vector2.right * Screen.width;
	}

	// 画面ドロップアイテム数を記録.
	private List<appDropItem> m_DropItemList = new List<appDropItem>();
	// アイテムを生成する工場.
	private List<appDropItemFactory> m_FactoryList = new List<appDropItemFactory>();
	private appDropParamBehavior m_Param;
	private Gather m_Crystal;
	private Gather m_CrystalShard;
	private Gather m_Material;
	private Gather m_Coin;
	private bool m_PosInit;
	/// <summary>
	/// Set by the most recent Awake; factories reach the manager only through this, and get null
	/// before any Awake has run.
	/// </summary>
	static appDropItemManager m_Instance = null;

	public int ItemCount
	{
		get { return m_DropItemList.Count; }
	}

	public int FactoryCount
	{
		get { return m_FactoryList.Count; }
	}

	public bool IsActive
	{
		// True while any item is on screen or any factory is still listed.
		get { return (ItemCount + FactoryCount) > 0; }
	}

	public appDropParamBehavior Param
	{
		get { return m_Param; }
	}

	public static appDropItemManager instance
	{
		get { return m_Instance; }
	}

	private void Awake()
	{
		m_CacheTrans = transform;
		m_Instance = this;
		// Must be present on this object for CheckTouch, CreateDropItem and CreateFactory, which
		// read m_Param without a null check.
		m_Param = GetComponent<appDropParamBehavior>();
	}

	// Use this for initialization
	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
		if( isPaused == true )
		{
			return;
		}

		//dropItemは死んだらGameObjectを削除する.
		List<appDropItem> isDeleteList = m_DropItemList.FindAll( o => o.IsDelete );
		if( isDeleteList.Count > 0 )
		{
			m_DropItemList.RemoveAll( o => o.IsDelete );

			foreach( var var in isDeleteList )
			{
				var.gameObject.SetActive( false );
				GameObject.Destroy( var.gameObject );
			}
			isDeleteList.Clear();
		}

		// 生成工場を更新.
		m_FactoryList.ForEach( o => o.Update() );
		// 死んだ工場を削除.
		m_FactoryList.RemoveAll( o => o.IsDead );
	}

	public override void Release()
	{
		base.Release();

		// 現在ドロップ中.
		if( m_FactoryList != null && m_FactoryList.Count > 0 )
		{
			// 工場も解放する.
			m_FactoryList.ForEach( o => o.Release() );
			// Items already spawned stay in m_DropItemList; only the factories are released.
			m_FactoryList.Clear();
		}
	}

	/// <summary>
	/// アイテムのタッチチェック.
	/// </summary>
	public void CheckTouch( Vector3 pos )
	{
		int touchCount = 0;
		for( int i = 0, max = m_DropItemList.Count; i < max; i++ )
		{
			if( m_DropItemList[i].CheckTouch( pos ) )
			{
				// Items are tested in creation order, and the loop stops once touchMaxCnt items
				// have accepted the touch, so one tap collects at most that many.
				if( ++touchCount >= m_Param.touchMaxCnt )
				{
					return;
				}
			}
		}
	}

	public appDropItem CreateDropItem( ItemType type, float value, long id, int rarity )
	{
		if( m_PosInit == false )
		{
			// 収束位置を全て合わせる.
			GameObject gameObject = NGUIUtil.FindChildAll( UIRoot.list[0], "Panel_GameMain(Clone)" );
			Transform root = ( gameObject != null ) ? gameObject.transform.FindChild( "Anchor_Center" ) : null;
			if( root != null )
			{
				// UI local positions are scaled by the width ratio to a 1280 reference on both
				// axes and shifted to a bottom-left screen origin; on a 1920x1080 screen a marker
				// at (200, 300) maps to (1260, 990).
				float parcentW = ( Screen.width / 1280.0f );
				Transform tagCrystal = root.FindChild( "DummyCrystal" );
				if( tagCrystal != null )
				{
					Vector2 pos = Vector2.zero;
					pos.x = tagCrystal.transform.localPosition.x * parcentW + Screen.width * 0.5f;
					pos.y = tagCrystal.transform.localPosition.y * parcentW + Screen.height * 0.5f;
					m_Crystal = new Gather();
					m_Crystal.obj = tagCrystal.gameObject;
					m_Crystal.pos = pos;
				}
				tagCrystal = root.FindChild( "DummyCrystalShard" );
				if( tagCrystal != null )
				{
					Vector2 pos = Vector2.zero;
					pos.x = tagCrystal.transform.localPosition.x * parcentW + Screen.width * 0.5f;
					pos.y = tagCrystal.transform.localPosition.y * parcentW + Screen.height * 0.5f;
					m_CrystalShard = new Gather();
					m_CrystalShard.obj = tagCrystal.gameObject;
					m_CrystalShard.pos = pos;
				}
				tagCrystal = root.FindChild( "DummyMaterial" );
				if( tagCrystal != null )
				{
					Vector2 pos = Vector2.zero;
					pos.x = tagCrystal.transform.localPosition.x * parcentW + Screen.width * 0.5f;
					pos.y = tagCrystal.transform.localPosition.y * parcentW + Screen.height * 0.5f;
					m_Material = new Gather();
					m_Material.obj = tagCrystal.gameObject;
					m_Material.pos = pos;
				}
				tagCrystal = root.FindChild( "DummyCoin" );
				if( tagCrystal != null )
				{
					Vector2 pos = Vector2.zero;
					pos.x = tagCrystal.transform.localPosition.x * parcentW + Screen.width * 0.5f;
					pos.y = tagCrystal.transform.localPosition.y * parcentW + Screen.height * 0.5f;
					m_Coin = new Gather();
					m_Coin.obj = tagCrystal.gameObject;
					m_Coin.pos = pos;
				}
			}
			// Set even when the anchors were not found, so the lookup runs only once. Markers that
			// were missing leave their Gather null, and GetGatherDestPosition turns that into
			// Vector2.zero.
			m_PosInit = true;
		}

		// 生成.
		GameObject dropItemObj = new GameObject( "dropItem" );
		if( dropItemObj != null )
		{
			dropItemObj.transform.parent = m_CacheTrans;
			dropItemObj.transform.localPosition = Vector3.zero;
			appDropItem dropItemComp = dropItemObj.AddComponent<appDropItem>();
			if( dropItemComp != null )
			{
				m_DropItemList.Add( dropItemComp );
				dropItemComp.SetItemType( type, value, id, rarity );

				// 収束位置を決める.
				dropItemComp.DestPosGather = GetGatherDestPosition( type );
				// モデル設置.
				dropItemComp.SetupModel( GameObject.Instantiate( m_Prefabs[(int)type] ) );

				// Prefabs are indexed by the enum value, so m_Prefabs must follow ItemType order.
				// Large and medium coins get their own sizes and CRYSTAL and CRYSTAL_DUMMY a
				// rarity scale; every other type, shards and materials included, gets the
				// small-coin size.
				switch( type )
				{
					case ItemType.COIN_L:
						dropItemComp.SetScale( m_Param.largeCoinSize, true );
						break;
					case ItemType.COIN_M:
						dropItemComp.SetScale( m_Param.middleCoinSize, true );
						break;
					case ItemType.CRYSTAL:
					case ItemType.CRYSTAL_DUMMY:
						dropItemComp.SetScale( appDropItem.GetRarityScale( rarity ), false );
						break;
					default:
						dropItemComp.SetScale( m_Param.smallCoinSize, true );
						break;
				}
			}

			return dropItemComp;
		}

		return null;
	}

	public appDropItemFactory CreateFactory( int getCoinNum, int getDiaNum )
	{
		appDropItemFactory dropItemFactory = new appDropItemFactory();
		if( dropItemFactory != null )
		{
			// The interval shrinks as the item count grows and is capped at 0.1. The factory is
			// ticked from the next Update, so the caller must call Initialize on it before its
			// first spawn or Create logs an error.
			float interval = m_Param.dropCreateTime / ( getCoinNum + getDiaNum );
			if( interval > 0.1f )
			{
				interval = 0.1f;
			}
			dropItemFactory.SetCreateParam( m_Param.dropCreateTime, interval, m_Param.dropType );
			dropItemFactory.RequestCreate( getCoinNum, getDiaNum );
			m_FactoryList.Add( dropItemFactory );
		}
		return dropItemFactory;
	}

	private Vector2 GetGatherDestPosition( ItemType type )
	{
		// All coin sizes fly to the coin marker and both crystal types to the crystal marker; any
		// other type, or a marker that was not found, yields Vector2.zero.
		switch( type )
		{
			case ItemType.COIN_L:
			case ItemType.COIN_M:
			case ItemType.COIN_S:
				return ( m_Coin != null ) ? m_Coin.pos : Vector2.zero;
			case ItemType.CRYSTAL_SHARD:
				return ( m_CrystalShard != null ) ? m_CrystalShard.pos : Vector2.zero;
			case ItemType.CRYSTAL:
				return ( m_Crystal != null ) ? m_Crystal.pos : Vector2.zero;
			case ItemType.CRYSTAL_DUMMY:
				return ( m_Crystal != null ) ? m_Crystal.pos : Vector2.zero;
			case ItemType.MATERIAL:
				return ( m_Material != null ) ? m_Material.pos : Vector2.zero;
		}
		return Vector2.zero;
	}
}
