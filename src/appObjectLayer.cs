/*
 * Splits the scene into numbered layers. Each layer owns one stage, its gimmicks and its
 * characters, plus a hit controller and a position offset. Static members hold the layer array and
 * the default layer: AddLayer creates layers on demand, SetDefaultLayer reassigns offsets so the
 * default takes the first table entry, and Destroy releases them all. Each layer creates objects
 * through the stage, gimmick and character managers and records them in side lists. It pushes its
 * depth to them, so moving a layer moves its contents. Release destroys everything immediately and
 * removes the hit controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Objects/Util/appObjectLayer")]
public class appObjectLayer
{
	/// <summary>
	/// Offsets handed out by slot, whose z becomes the layer depth. For example, slot 1 gives
	/// offset (0, 2, 50) and depth (0, 0, 50).
	/// </summary>
	private static Vector3[] LAYER_OFFSET = new Vector3[]
	{
		new Vector3( 0.0f,  0.0f, 0.0f  ),	// 0
		new Vector3( 0.0f,  2.0f, 50.0f  ),	// 1
		new Vector3( 0.0f,  4.0f, 100.0f  ),	// 2
		new Vector3( 0.0f,  0.0f, 30.0f  ),	// 3
		new Vector3( 0.0f,  0.0f, 40.0f  ),	// 4
		new Vector3( 0.0f,  0.0f, 50.0f  ),	// 5
	};

	//============================================================
	private static appObjectLayer[] m_Layers = null;

	/// <summary>
	/// The layer chosen by SetDefaultLayer; Destroy clears it.
	/// </summary>
	private static appObjectLayer m_DefaultLayer = null;
	//============================================================

	private int m_Index;
	private appStage m_Stage;
	private appCharaBoss m_Boss;
	private sysHitController m_HitController;
	/// <summary>
	/// Full offset given to the stage. m_Depth keeps only its z and is what gimmicks and characters
	/// receive.
	/// </summary>
	private Vector3 m_Offset = Vector3.zero;
	private Vector3 m_Depth  = Vector3.zero;
	
	// オブジェクト配列
	private List<appObject> m_Gimmicks = new List<appObject>();
	private List<appObject> m_Summons = new List<appObject>();
	private List<appObject> m_Players = new List<appObject>();
	private List<appObject> m_Kobuns = new List<appObject>();	// Summonと被っているけど
	private List<appObject> m_Enemys = new List<appObject>();

	/// <summary>
	/// False as soon as the stage or any gimmick, summon, player, kobun or enemy reports invalid. A
	/// layer with no stage and empty lists counts as valid.
	/// </summary>
	public bool isValid
	{
		get
		{
			if( m_Stage != null )
			{
				if( !m_Stage.isValid ) return false;
			}

			for( int i = 0; i < m_Gimmicks.Count; i++ )
			{
				if( !m_Gimmicks[i].isValid ) return false;
			}

			for( int i = 0; i < m_Summons.Count; i++ )
			{
				if( !m_Summons[i].isValid ) return false;
			}

			for( int i = 0; i < m_Players.Count; i++ )
			{
				if( !m_Players[i].isValid ) return false;
			}

			for( int i = 0; i < m_Kobuns.Count; i++ )
			{
				if( !m_Kobuns[i].isValid ) return false;
			}

			for( int i = 0; i < m_Enemys.Count; i++ )
			{
				if( !m_Enemys[i].isValid ) return false;
			}

			return true;
		}
	}

	public int index
	{
		get { return m_Index; }
	}

	public Vector3 offset
	{
		get { return m_Offset; }
	}

	public Vector3 depth
	{
		get { return m_Depth; }
	}

	public sysHitController hitController
	{
		get { return m_HitController; }
	}

	public static appObjectLayer defaultLayer
	{
		get { return m_DefaultLayer; }
	}

	//============================================================

	public static void Create()
	{
		// Drops the array reference without calling Release on the layers; Destroy is the path
		// that releases each one.
		m_Layers = null;
	}

	/// <summary>
	/// Releases each non-null layer, which destroys its objects immediately and removes its hit
	/// controller, then clears both static references.
	/// </summary>
	public static void Destroy()
	{
		if( m_Layers != null )
		{
			for( int i = 0; i < m_Layers.Length; i++ )
			{
				if( m_Layers[i] != null )
				{
					m_Layers[i].Release();
					m_Layers[i] = null;
				}
			}

			m_Layers = null;
		}

		m_DefaultLayer = null;
	}

	public static appObjectLayer[] ToArray()
	{
		return m_Layers;
	}

	public static int GetLayerNum()
	{
		if( m_Layers != null )
		{
			return m_Layers.Length;
		}

		return 0;
	}

	public static appObjectLayer GetLayer( int index )
	{
		// Returns null for negative or out-of-range indexes and for empty slots.
		if( m_Layers != null && index >= 0 && index < m_Layers.Length )
		{
			return m_Layers[index];
		}

		return null;
	}

	/// <summary>
	/// Grows the array to index+1 and builds a layer only when the slot is empty, so repeated calls
	/// return the same layer. For example, AddLayer(3) with no array makes one slot, resizes to 4
	/// slots and builds layer 3 with offset (0, 0, 30). Index 6 or more gets Vector3.zero.
	/// </summary>
	public static appObjectLayer AddLayer( int index )
	{
		if( m_Layers == null )
		{
			m_Layers = new appObjectLayer[1];
		}

		if( m_Layers.Length <= index ){
			Array.Resize( ref m_Layers, index+1 );
		}
		
		if( m_Layers[index] == null )
		{
			m_Layers[index] = new appObjectLayer();
			m_Layers[index].Initialize( index, (LAYER_OFFSET.Length>index) ? LAYER_OFFSET[index] : Vector3.zero );
		}
		
		return m_Layers[index];
	}

	public static void RemoveLayer( int index )
	{
		// Releases and empties the slot but keeps the array length, so other layers keep their
		// indexes.
		if( m_Layers != null && m_Layers.Length > index && m_Layers[index] != null )
		{
			m_Layers[index].Release();
			m_Layers[index] = null;
		}
	}
	
	/// <summary>
	/// Needs a non-null layer and an existing array. The default takes table entry 0, and the other
	/// non-null layers take entries 1, 2 and so on in index order. For example, with layers 0 and 2
	/// and layer 2 as default, layer 2 gets (0, 0, 0) and layer 0 gets (0, 2, 50).
	/// </summary>
	public static void SetDefaultLayer( appObjectLayer layer )
	{
		m_DefaultLayer = layer;

		// Also makes this layer's hit controller the default for sysHitController.
		sysHitController.SetDefaultController( layer.hitController );

		int id = 0;
		m_DefaultLayer.SetOffset( LAYER_OFFSET[id++] );
		for( int i = 0; i < m_Layers.Length; i++ )
		{
			if( m_Layers[i] == null ) continue;

			// デフォルトをスキップ
			if( m_Layers[i] != layer )
			{
				m_Layers[i].SetOffset( LAYER_OFFSET[id++] );
			}
		}
	}

	public static void CallAll( Action<appObjectLayer> callback )
	{
		if( m_Layers != null )
		{
			for( int i = 0; i < m_Layers.Length; i++ )
			{
				if( m_Layers[i] != null )
				{
					callback( m_Layers[i] );
				}
			}
		}
	}

	//============================================================

	// 初期化
	public bool Initialize( int index, Vector3 offset )
	{
		// Depth keeps only the z of the offset. Each layer gets its own hit controller, which
		// Release removes again.
		m_Index = index;
		m_Offset = offset;
		m_Depth  = new Vector3( 0.0f, 0.0f, offset.z );

		m_HitController = sysHitController.AddController();
	
		return true;
	}

	// 解放
	public void Release()
	{
		// Objects are destroyed immediately rather than deferred, and only afterwards is the hit
		// controller removed.
		DestroyGimmickAllImmidiate();
		DestroyCharaAllImmidiate();
		DestroyStageAllImmidiate();

		sysHitController.RemoveController( m_HitController );
		m_HitController = null;
	}

	// 更新
	public void Update()
	{
	}

	// 破棄
	public void Destroy( appObject obj )
	{
		// Stage checks come first, then gimmick, then character. An object that matches none of
		// them is not destroyed here.
		if( obj.isStage || obj.isStageFar )
		{
			DestroyStage( obj );
		}
		else if( obj.isGimmick )
		{
			DestroyGimmick( obj );
		}
		else if( obj.isChara )
		{
			DestroyChara( obj );
		}
	}

	// 破棄(即時)
	public void DestroyImmidiate( appObject obj )
	{
		if( obj.isStage || obj.isStageFar )
		{
			DestroyStageImmidiate( obj );
		}
		else if( obj.isGimmick )
		{
			DestroyGimmickImmidiate( obj );
		}
		else if( obj.isChara ) 
		{
			DestroyCharaImmidiate( obj );
		}
	}

	// 陣営ごとのオブジェクトを取得
	public List<appObject> GetObjectList( appObject.Side side )
	{
		// Builds a new list on each call. ALLY gives only players, without summons or kobuns.
		// ENEMY gives enemies followed by gimmicks. Any other side gives an empty list.
		List<appObject> list = new List<appObject>();

		if( side == appObject.Side.ALLY )
		{
			list.AddRange( m_Players );
		}
		else if( side == appObject.Side.ENEMY )
		{
			list.AddRange( m_Enemys );
			list.AddRange( m_Gimmicks );
		}

		return list;
	}

	/// <summary>
	/// The stage receives the full offset and has its hits recalculated, while gimmicks and
	/// characters receive only the depth vector. GetCharaList returns a combined list, so every
	/// character category is reached.
	/// </summary>
	private void SetOffset( Vector3 offset )
	{
		m_Offset = offset;
		m_Depth  = new Vector3( 0.0f, 0.0f, offset.z );

		if( m_Stage != null )
		{
			m_Stage.SetOffset( offset );
			m_Stage.HitUpdateForce();	// 全員の当たり判定を更新
		}

		// Gimmick
		{
			List<appObject> gimmicks = GetGimmickList();
			if( gimmicks != null )
			{
				for( int i = 0; i < gimmicks.Count; i++ )
				{
					gimmicks[i].SetOffset( m_Depth );
				}
			}
		}

		// Charas
		{
			List<appObject> charas = GetCharaList();
			if( charas != null )
			{
				for( int i = 0; i < charas.Count; i++ )
				{
					charas[i].SetOffset( m_Depth );
				}
			}
		}
	}

	public Vector3 GetOffset()
	{
		return m_Offset;
	}

	public Vector3 GetDepth()
	{
		return m_Depth;
	}

	// すべて止める
	public void SetActionPause( bool sw, Func<appObject,bool> comparison )
	{
		// Stageはじゃま
		SetGimmickActionPause( sw, comparison );
		SetCharaActionPause( sw, comparison );
	}

	public void SetActionPause( appObject.Side side, bool sw, Func<appObject,bool> comparison )
	{
		// Stageはじゃま
		SetGimmickActionPause( side, sw, comparison );
		SetCharaActionPause( side, sw, comparison );
	}

	//===========================
	// Stage
	//===========================
	public appStage CreateStage( int playerId, string id )
	{
		// The new stage is built at the origin, then moved by the layer offset and linked back to
		// this layer.
		m_Stage = appStageManager.instance.Create( playerId, id, Vector3.zero );
		if( m_Stage != null )
		{
			m_Stage.SetOffset( offset );
			m_Stage.SetObjectLayer( this );
		}

		return m_Stage;
	}

	public void DestroyStageAll()
	{
		if( m_Stage != null )
		{
			appStageManager.instance.Destroy( m_Stage );
		}
		m_Stage = null;
	}

	public void DestroyStage( appObject obj )
	{
		// The field is cleared only when obj is this layer's stage, but the manager destroys obj
		// in either case.
		if( m_Stage == obj ) m_Stage = null;
		appStageManager.instance.Destroy( obj );
	}

	public void DestroyStageAllImmidiate()
	{
		if( m_Stage != null )
		{
			appStageManager.instance.DestroyImmediate( m_Stage );
		}
		m_Stage = null;
	}

	public void DestroyStageImmidiate( appObject obj )
	{
		if( m_Stage == obj ) m_Stage = null;
		appStageManager.instance.DestroyImmediate( obj );
	}

	public appStage GetStage()
	{
		return m_Stage;
	}

	/// <summary>
	/// Coroutine that applies the offset in one step and ends at once. move is used as the new
	/// absolute offset, not added to the current one.
	/// </summary>
	public IEnumerator StageMove( Vector3 move )
	{
		SetOffset( move );
		yield break;
	}

	//===========================
	// Gimmick
	//===========================
	public appGimmick CreateGimmick( appGimmickElement element )
	{
		// New gimmicks take the layer depth before being recorded, so later SetOffset calls reach
		// them too.
		appGimmick gimmick = appGimmickManager.instance.Create( element );
		if( gimmick != null )
		{
			gimmick.SetOffset( m_Depth );

			m_Gimmicks.Add( gimmick );
		}

		return gimmick;
	}

	public void DestroyGimmickAll()
	{
		for( int i = 0; i < m_Gimmicks.Count; i++ )
		{
			appGimmickManager.instance.Destroy( m_Gimmicks[i] );
		}
		m_Gimmicks.Clear();
	}

	public void DestroyGimmick( appObject obj )
	{
		m_Gimmicks.Remove( obj );
		appGimmickManager.instance.Destroy( obj );
	}

	public void DestroyGimmickAllImmidiate()
	{
		for( int i = 0; i < m_Gimmicks.Count; i++ )
		{
			appGimmickManager.instance.DestroyImmediate( m_Gimmicks[i] );
		}
		m_Gimmicks.Clear();
	}

	public void DestroyGimmickImmidiate( appObject obj )
	{
		m_Gimmicks.Remove( obj );
		appGimmickManager.instance.DestroyImmediate( obj );
	}

	public List<appObject> GetGimmickList( appObject.Side side )
	{
		// Gimmicks count only as enemies: ENEMY returns the live list, while ALLY and any other
		// side return null.
		if( side == appObject.Side.ALLY )
		{
			return null;
		}
		else if( side == appObject.Side.ENEMY )
		{
			return m_Gimmicks;
		}

		return null;
	}

	public List<appObject> GetGimmickList()
	{
		return m_Gimmicks;
	}

	public void SetGimmickActionPause( bool sw, Func<appObject,bool> comparison )
	{
		appObjectUtil.Call( m_Gimmicks,
			( appObject p ) =>
			{
				p.SetActionPause( sw );
			},
			comparison
		);
	}

	public void SetGimmickActionPause( appObject.Side side, bool sw, Func<appObject,bool> comparison )
	{
		appObjectUtil.Call( GetGimmickList( side ),
			( appObject p ) =>
			{
				p.SetActionPause( sw );
			},
			comparison
		);
	}

	public void ReserveDead( int index )
	{
	}

	//===========================
	// Chara
	//===========================
	public appChara CreateChara( appCharaElement element )
	{
		// Sorting order: an ally kobun goes to kobuns even if it is also a summon, other ally
		// summons go to summons, and remaining allies go to players. A non-ally goes to summons or
		// enemies. Only a non-summon enemy marked boss sets m_Boss, which is null when the
		// character is not an appCharaBoss.
		appChara chara = appCharaManager.instance.Create( element );
		if( chara != null )
		{
			chara.SetOffset( m_Depth );

			// 順番に格納
			if( element.isAlly )
			{
				if( element.isKobun )
				{
					m_Kobuns.Add( chara );
				}
				else if( element.isSummon )
				{
					m_Summons.Add( chara );
				}
				else
				{
					m_Players.Add( chara );
				}	
			}
			else
			{
				if( element.isSummon )
				{
					m_Summons.Add( chara );
				}
				else
				{
					m_Enemys.Add( chara );

					if( element.isBoss )
					{
						m_Boss = chara as appCharaBoss;
					}
				}
			}
		}

		return chara;
	}

	//===========================
	// Chara
	//===========================
	public void DestroyCharaAll()
	{
		// Requests destruction for every character list, then empties the lists and clears the
		// boss.
		for( int i = 0; i < m_Summons.Count; i++ )
		{
			appCharaManager.instance.Destroy( m_Summons[i] );
		}

		for( int i = 0; i < m_Players.Count; i++ )
		{
			appCharaManager.instance.Destroy( m_Players[i] );
		}

		for( int i = 0; i < m_Kobuns.Count; i++ )
		{
			appCharaManager.instance.Destroy( m_Kobuns[i] );
		}

		for( int i = 0; i < m_Enemys.Count; i++ )
		{
			appCharaManager.instance.Destroy( m_Enemys[i] );
		}

		m_Boss = null;
		m_Summons.Clear();
		m_Players.Clear();
		m_Kobuns.Clear();
		m_Enemys.Clear();
	}

	public void DestroyChara( appObject obj )
	{
		// Removes obj from every list of its side. List.Remove leaves a list without obj
		// unchanged, so the exact category need not be known.
		if( obj.isAlly )
		{
			m_Summons.Remove( obj );
			m_Players.Remove( obj );
			m_Kobuns.Remove( obj );
		}
		else
		{
			m_Summons.Remove( obj );
			m_Enemys.Remove( obj );
			if( m_Boss == obj ) m_Boss = null;
		}
		appCharaManager.instance.Destroy( obj );
	}

	/// <summary>
	/// Same steps as DestroyCharaAll but through DestroyImmediate, which is the form Release uses.
	/// </summary>
	public void DestroyCharaAllImmidiate()
	{
		for( int i = 0; i < m_Summons.Count; i++ )
		{
			appCharaManager.instance.DestroyImmediate( m_Summons[i] );
		}

		for( int i = 0; i < m_Players.Count; i++ )
		{
			appCharaManager.instance.DestroyImmediate( m_Players[i] );
		}

		for( int i = 0; i < m_Kobuns.Count; i++ )
		{
			appCharaManager.instance.DestroyImmediate( m_Kobuns[i] );
		}

		for( int i = 0; i < m_Enemys.Count; i++ )
		{
			appCharaManager.instance.DestroyImmediate( m_Enemys[i] );
		}

		m_Boss = null;
		m_Summons.Clear();
		m_Players.Clear();
		m_Kobuns.Clear();
		m_Enemys.Clear();
	}

	public void DestroyCharaImmidiate( appObject obj )
	{
		if( obj.isAlly )
		{
			m_Summons.Remove( obj );
			m_Players.Remove( obj );
			m_Kobuns.Remove( obj );
		}
		else
		{
			m_Summons.Remove( obj );
			m_Enemys.Remove( obj );
			if( m_Boss == obj ) m_Boss = null;
		}
		appCharaManager.instance.DestroyImmediate( obj );
	}

	public List<appObject> GetCharaList( appObject.Side side )
	{
		// Returns the live list, not a copy. ALLY gives players only, and sides other than ALLY
		// and ENEMY give null.
		if( side == appObject.Side.ALLY )
		{
			return m_Players;
		}
		else if( side == appObject.Side.ENEMY )
		{
			return m_Enemys;
		}

		return null;
	}

	public List<appObject> GetCharaList()
	{
		// New list in the order summons, players, kobuns, enemies; changing it leaves the layer's
		// lists untouched.
		List<appObject> list = new List<appObject>();
		list.AddRange( m_Summons );
		list.AddRange( m_Players );
		list.AddRange( m_Kobuns );
		list.AddRange( m_Enemys );
		return list;
	}

	public void SetCharaActionPause( bool sw, Func<appObject,bool> comparison )
	{
		// Summons
		appObjectUtil.Call( m_Summons,
			( appObject p ) =>
			{
				p.SetActionPause( sw );
			},
			comparison
		);

		// Friends
		appObjectUtil.Call( m_Players,
			( appObject p ) =>
			{
				p.SetActionPause( sw );
			},
			comparison
		);

		// Kobuns
		appObjectUtil.Call( m_Kobuns,
			( appObject p ) =>
			{
				p.SetActionPause( sw );
			},
			comparison
		);

		// Enemies
		appObjectUtil.Call( m_Enemys,
			( appObject p ) =>
			{
				p.SetActionPause( sw );
			},
			comparison
		);
	}

	/// <summary>
	/// Pauses only the list GetCharaList picks for the side, so ALLY affects players but not
	/// summons or kobuns.
	/// </summary>
	public void SetCharaActionPause( appObject.Side side, bool sw, Func<appObject,bool> comparison )
	{
		// 配列
		appObjectUtil.Call( GetCharaList( side ),
			( appObject p ) =>
			{
				p.SetActionPause( sw );
			},
			comparison
		);
	}

	/// <summary>
	/// These getters return the layer's own lists, so adding or removing through them changes the
	/// layer directly.
	/// </summary>
	public List<appObject> GetSummons()
	{
		return m_Summons;
	}

	public List<appObject> GetPlayers()
	{
		return m_Players;
	}

	public List<appObject> GetKobuns()
	{
		return m_Kobuns;
	}

	public List<appObject> GetEnemys()
	{
		return m_Enemys;
	}

	public appCharaBoss GetBoss()
	{
		return m_Boss;
	}
}
