/*
 * Static helpers for game objects, built around a 32-bit packed id. ConvIndex packs category,
 * layer, side, type and a 16-bit index into one int, and the Get and Find methods unpack it to
 * reach the layer, the team element or the object lists. Object factories create a GameObject,
 * attach the component, initialize it and parent it. List helpers scan object lists by predicate,
 * nearness, horizontal range and life. Extension methods let hit-test results and operation types
 * be queried for their owner, liveness, weak points, damage delivery and attack kind.
 */
using System;
using System.Collections.Generic;

public static class appObjectUtil
{
	/// <summary>
	/// A category value intended for the five-argument ConvIndex.
	/// </summary>
	public const int CATEGORY_ENERGY_BOMB = 1;

	/// <summary>
	/// Bit layout of a packed id: category in bits 28–31, layer in 24–27, side in 20–23, type in
	/// 16–19 and the index in 0–15. Each field is masked to its width before shifting.
	/// </summary>
	private const int CATEGORY_BIT	= 0x000F;

	private const int CATEGORY_SHIFT	= 28;

	private const int LAYER_BIT	= 0x000F;

	private const int LAYER_SHIFT	= 24;

	private const int SIDE_BIT	= 0x000F;

	private const int SIDE_SHIFT	= 20;

	private const int TYPE_BIT	= 0x000F;

	private const int TYPE_SHIFT	= 16;

	private const int INDEX_BIT	= 0xFFFF;

	public static int ConvIndex( int layerIdx, appObject.Side side, appObject.Type type, int index )
	{
		// Category defaults to 0, so ids built here have the top four bits clear.
		return ConvIndex( 0, layerIdx, side, type, index );
	}

	public static int ConvIndex( int categoryIdx, int layerIdx, appObject.Side side, appObject.Type type, int index )
	{
		// For example, category 1, layer 2, side 1, type 3 and index 5 pack to 0x12130005.
		// Out-of-range inputs wrap: index 0x10005 keeps only 5. A category of 8 or more sets the
		// sign bit and makes the id negative.
		return ((categoryIdx & CATEGORY_BIT) << CATEGORY_SHIFT) |
			((layerIdx & LAYER_BIT) << LAYER_SHIFT) |
			(((int)side & SIDE_BIT) << SIDE_SHIFT) |
			(((int)type & TYPE_BIT) << TYPE_SHIFT) |
			(index & INDEX_BIT);
	}

	public static void GetIndex( int index, ref appObjectLayer layer, ref appObject.Side side, ref appObject.Type type, ref int num )
	{
		// The category field is not decoded here. The layer is resolved to an object through
		// appObjectLayer.GetLayer, not returned as a number.
		layer = appObjectLayer.GetLayer( (index >> LAYER_SHIFT) & LAYER_BIT  );
		side  = (appObject.Side)((index >> SIDE_SHIFT) & SIDE_BIT);
		type  = (appObject.Type)((index >> TYPE_SHIFT) & TYPE_BIT);
		num   = index & INDEX_BIT;
	}

	public static int GetIndexNum( int index )
	{
		// Returns the low 16 bits, the per-type index.
		return index & INDEX_BIT  ;
	}

	public static appObjectLayer GetObjectLayer( int index )
	{
		return appObjectLayer.GetLayer( (index >> LAYER_SHIFT) & LAYER_BIT );
	}

	public static appObjectElement FindElement( int index )
	{
		// The lookup goes id → layer → team → element, and returns null as soon as the layer or
		// the team is not found.
		appObjectLayer objectLayer = appObjectLayer.GetLayer( (index >> LAYER_SHIFT) & LAYER_BIT  );
		if( objectLayer == null )
		{
			return null;
		}

		appTeam team = appTeamManager.instance.GetTeam( objectLayer );
		if( team == null )
		{
			return null;
		}

		return team.FindElement( index );
	}

	public static appObject FindMulti( int index )
	{
		// The side and type fields choose which list to search. Types other than GIMMICK and CHARA
		// return null, as does a missing list. The match uses the element's own IsEqual against
		// the full id.
		appObjectLayer objectLayer = appObjectLayer.GetLayer( (index >> LAYER_SHIFT) & LAYER_BIT  );

		appObject.Side side = (appObject.Side)((index >> SIDE_SHIFT) & SIDE_BIT);
		appObject.Type type = (appObject.Type)((index >> TYPE_SHIFT) & TYPE_BIT);
		if( type == appObject.Type.GIMMICK )
		{
			List<appObject> objectList = objectLayer.GetGimmickList( side );
			if( objectList != null )
			{
				return Find( objectList, p => p.elementBase.IsEqual( index ) );
			}
		}
		else if( type == appObject.Type.CHARA )
		{
			List<appObject> objectList = objectLayer.GetCharaList( side );
			if( objectList != null )
			{
				return Find( objectList, p => p.elementBase.IsEqual( index ) );
			}
		}

		return null;
	}
	public static appObject FindMultiAlive( int index )
	{
		// Same lookup as FindMulti, but objects that are not alive are skipped.
		appObjectLayer objectLayer = appObjectLayer.GetLayer( (index >> LAYER_SHIFT) & LAYER_BIT  );

		appObject.Side side = (appObject.Side)((index >> SIDE_SHIFT) & SIDE_BIT);
		appObject.Type type = (appObject.Type)((index >> TYPE_SHIFT) & TYPE_BIT);
		if( type == appObject.Type.GIMMICK )
		{
			List<appObject> objectList = objectLayer.GetGimmickList( side );
			if( objectList != null )
			{
				return FindAlive( objectList, p => p.elementBase.IsEqual( index ) );
			}
		}
		else if( type == appObject.Type.CHARA )
		{
			List<appObject> objectList = objectLayer.GetCharaList( side );
			if( objectList != null )
			{
				return FindAlive( objectList, p => p.elementBase.IsEqual( index ) );
			}
		}

		return null;
	}

	public static appObject.Type GetType( string typeName )
	{
		// Only the enum values 0 to 5 are compared by name. The comparison is case-sensitive, and
		// an unmatched name gives NONE.
		for( int i = 0; i < 6; ++i )
		{
			appObject.Type type = (appObject.Type)i;
			if( type.ToString() == typeName )
			{
				return type;
			}
		}

		return appObject.Type.NONE;
	}

	// オブジェクト作成関連
	public static appObject Create( UnityEngine.Transform parent, appObjectElement element )
	{
		// The component is initialized before it is parented and named, and the name comes from
		// the initialized object's ToString.
		UnityEngine.GameObject gameObject = new UnityEngine.GameObject();
		if( gameObject != null )
		{
			// The component class is taken from the element, so the element decides which
			// appObject subclass is built. If the added component is not an appObject, the error
			// is logged and null is returned.
			appObject obj = gameObject.AddComponent( element.GetClassType() ) as appObject;
			if( obj == null )
			{
				sysDebugMenu.LogError( "appObject.Create Error > " + element.GetClassType() + "(" + element.dataBase.GetClassName() + ")" );
				return null;
			}

			obj.Initialize( element );
			
			if( parent != null )
			{
				gameObject.transform.parent = parent;
			}
			gameObject.name = obj.ToString();
			
			return obj;
		}
		
		return null;
	}

	public static appObject Create( System.Type objectType, UnityEngine.Transform parent, string id, UnityEngine.Vector3 pos )
	{
		UnityEngine.GameObject gameObject = new UnityEngine.GameObject();
		if( gameObject != null )
		{
			// This overload initializes from an id string and then places the object at pos before
			// it is parented.
			appObject obj = gameObject.AddComponent( objectType ) as appObject;
			if( obj != null )
			{
				obj.Initialize( id );
				obj.SetPos( pos );
			}
			
			if( parent != null )
			{
				gameObject.transform.parent = parent;
			}
			gameObject.name = obj.ToString();
			
			return obj;
		}
		
		return null;
	}

	public static T Create<T>( UnityEngine.Transform parent, string id, UnityEngine.Vector3 pos ) where T : appObject
	{
		UnityEngine.GameObject gameObject = new UnityEngine.GameObject();
		if( gameObject != null )
		{
			T obj = gameObject.AddComponent<T>();
			if( obj != null )
			{
				obj.Initialize( id );
				obj.SetPos( pos );
			}
			
			// Unlike the other overloads, the parent is assigned even when it is null, which
			// leaves the object at the scene root.
			gameObject.transform.parent = parent;
			gameObject.name = obj.ToString();
			
			return obj;
		}
		
		return null;
	}

	public static void DestroyImmediate( appObject obj )
	{
		if( obj != null )
		{
			// Release runs before the whole GameObject is destroyed, so it still has access to the
			// live object.
			obj.Release();
			UnityEngine.Object.DestroyImmediate( obj.gameObject );
		}
	}

	// List関連
	public static appObject Find( List<appObject> list, Func<appObject, bool> action )
	{
		// Returns the first non-null match in list order, or null for an empty list or no match.
		for( int i = 0, count = list.Count; i < count; ++i )
		{
			appObject obj = list[i];
			if( obj != null && action( obj ) )
			{
				return obj;
			}
		}

		return null;
	}

	public static appObject FindAlive( List<appObject> list, Func<appObject, bool> action )
	{
		// Like Find, but an object must also be alive to match.
		for( int i = 0, count = list.Count; i < count; ++i )
		{
			appObject obj = list[i];
			if( obj != null &&
				obj.IsAlive() &&
				action( obj ) )
			{
				return obj;
			}
		}

		return null;
	}
	
	public static void Call( List<appObject> list, Action<appObject> action, Func<appObject, bool> comparison )
	{
		for( int i = 0, count = list.Count; i < count; ++i )
		{
			appObject obj = list[i];
			if( obj != null )
			{
				// A null comparison applies the action to every non-null object.
				if( comparison == null || comparison( obj ) )
				{
					action( obj );
				}
			}
		}
	}

	public static appObject GetObjectNear( List<appObject> list, UnityEngine.Vector3 pos, Func<appObject, bool> comparison )
	{
		appObject	foundObj = null;
		float		foundDist = float.MaxValue;
		for( int i = 0, count = list.Count; i < count; ++i )
		{
			appObject obj = list[i];
			if( obj != null )
			{
				if( comparison == null || comparison( obj ) )
				{
					UnityEngine.Vector3	vec = pos - obj.GetPos();
					// The scaling by 0.01 does not change the order of distances. Because the test
					// is a strict less-than, a tie keeps the earlier object, and an empty list
					// returns null.
					float	dist = vec.sqrMagnitude * 0.01f;
					if( dist < foundDist )
					{
						foundObj = obj;
						foundDist = dist;
					}
				}
			}
		}
		
		return foundObj;
	}
	
	public static appObject[] GetObjectRangeX( List<appObject> list, UnityEngine.Vector3 pos, float range, Func<appObject, bool> comparison )
	{
		List<appObject>	foundObjectList = new List<appObject>();
		for( int i = 0, count = list.Count; i < count; ++i )
		{
			appObject obj = list[i];
			if( obj != null )
			{
				if( comparison == null || comparison( obj ) )
				{
					float x = UnityEngine.Mathf.Abs( pos.x-obj.GetPos().x );
					// The test is on x only and excludes the edge: with a range of 2, an object
					// exactly 2 away is left out. No match gives an empty array, not null.
					if( x < range )
					{
						foundObjectList.Add( obj );
					}
				}
			}
		}
		
		return foundObjectList.ToArray();
	}
	
	public static bool IsObjectRangeX( List<appObject> list, UnityEngine.Vector3 pos, float range, Func<appObject, bool> comparison )
	{
		for( int i = 0, count = list.Count; i < count; ++i )
		{
			appObject obj = list[i];
			if( obj != null )
			{
				if( comparison == null || comparison( obj ) )
				{
					float x = UnityEngine.Mathf.Abs( pos.x-obj.GetPos().x );
					// Returns at the first object that passes the same x-range test as
					// GetObjectRangeX.
					if( x < range )
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	public static appObject[] GetObjectRangeDircX( List<appObject> list, UnityEngine.Vector3 pos, float range, bool isRight, Func<appObject, bool> comparison )
	{
		List<appObject>	foundObjectList = new List<appObject>();
		for( int i = 0, count = list.Count; i < count; ++i )
		{
			appObject obj = list[i];
			if( obj != null )
			{
				UnityEngine.Vector3 vObj = obj.GetPos();
				if( comparison == null || comparison( obj ) )
				{
					// For example, with pos.x 0 and range 2, an object at 1.5 is found when
					// isRight is true and one at -1.5 when it is false. An object at exactly pos.x
					// is found for either direction.
					float x = UnityEngine.Mathf.Abs( pos.x-vObj.x );
					if( x < range )
					{
						if( isRight )
						{
							if( pos.x <= vObj.x )
							{
								foundObjectList.Add( obj );
							}
						}
						else
						{
							if( pos.x >= vObj.x )
							{
								foundObjectList.Add( obj );
							}
						}
					}
				}
			}
		}
		
		return foundObjectList.ToArray();
	}
	
	public static bool IsObjectRangeDircX( List<appObject> list, UnityEngine.Vector3 pos, float range, bool isRight, Func<appObject, bool> comparison )
	{
		// Early-exit form of GetObjectRangeDircX that uses the same range and direction tests.
		for( int i = 0, count = list.Count; i < count; ++i )
		{
			appObject obj = list[i];
			if( obj != null )
			{
				UnityEngine.Vector3 vObj = obj.GetPos();
				if( comparison == null || comparison( obj ) )
				{
					float x = UnityEngine.Mathf.Abs( pos.x-vObj.x );
					if( x < range )
					{
						if( isRight )
						{
							if( pos.x <= vObj.x )
							{
								return true;
							}
						}
						else
						{
							if( pos.x >= vObj.x )
							{
								return true;
							}
						}

					}
				}
			}
		}
		
		return false;
	}
	
	public static appObject GetObjectLifeMax( List<appObject> list )
	{
		appObject targetObj = null;
		
		// Null and dead objects are skipped. Only a strictly greater life replaces the current
		// pick, so a tie keeps the earlier object, and a list with no living object gives null.
		for( int i=0; i < list.Count; ++i )
		{
			appObject work = list[i];
			if( work == null ) continue;
			if( work.IsDead() ) continue;
			if( targetObj == null )
			{
				targetObj = work;
			}
			else
			{
				if( work.GetLife() > targetObj.GetLife() )
				{
					targetObj = work;
				}
			}
		}
		
		return targetObj;
	}
	
	public static appObject GetObjectLifeMin( List<appObject> list )
	{
		appObject targetObj = null;
		
		// Mirror of GetObjectLifeMax: a strictly smaller life replaces the pick, and ties keep the
		// earlier object.
		for( int i=0, count=list.Count; i < count; ++i )
		{
			appObject work = list[i];
			if( work == null ) continue;
			if( work.IsDead() ) continue;
			if( targetObj == null )
			{
				targetObj = work;
			}
			else
			{
				if( work.GetLife() < targetObj.GetLife() )
				{
					targetObj = work;
				}
			}
		}
		
		return targetObj;
	}

	// sysHitObject 拡張
	public static appObjectElement GetObject( this sysHitObject hitObject )
	{
		return hitObject.GetElement<appObjectElement>();
	}
	
	public static appObject GetOwner( this sysHitObject hitObject )
	{
		// Returns null when the hit object carries no appObjectElement.
		appObjectElement elem = hitObject.GetObject();
		if( elem != null )
		{
			return elem.GetOwner();
		}
		
		return null;
	}
	
	public static bool IsAlive( this sysHitObject hitObject )
	{
		// A hit object with no element counts as alive.
		appObjectElement elem = hitObject.GetObject();
		if( elem != null )
		{
			return elem.isAlive;
		}
		
		return true;
	}
	
	public static bool IsDead( this sysHitObject hitObject )
	{
		// A hit object with no element also counts as dead.
		appObjectElement elem = hitObject.GetObject();
		if( elem != null )
		{
			return elem.isDead;
		}
		
		return true;
	}
	
	// sysHitController.Result 拡張
	public static appObject GetObject( this sysHitController.Result hitResult )
	{
		if( hitResult.obj != null )
		{
			return hitResult.obj.GetOwner();
		}
		
		return null;
	}
	
	public static bool IsAlive( this sysHitController.Result hitResult )
	{
		// Here a missing hit object or owner counts as not alive.
		if( hitResult.obj != null )
		{
			appObject owner = hitResult.obj.GetOwner();
			if( owner != null )
			{
				return owner.IsAlive();
			}
		}
		
		return false;
	}
	
	public static bool IsDead( this sysHitController.Result hitResult )
	{
		// A missing hit object or owner counts as dead.
		if( hitResult.obj != null )
		{
			appObject owner = hitResult.obj.GetOwner();
			if( owner != null )
			{
				return owner.IsDead();
			}
		}
		
		return true;
	}

	// ウィークポイント
	public static appUIWeakLabel GetWeak( this sysHitController.Result hitResult )
	{
		if( hitResult.obj != null )
		{
			// The weak label comes from the HitWork user object attached to the hit object, and is
			// null when none is attached.
			appObject.HitWork work = hitResult.obj.GetUserObject<appObject.HitWork>();
			if( work != null )
			{
				return work.weakLabel;
			}
		}

		return null;
	}

	public static bool IsWeak( this sysHitController.Result hitResult )
	{
		// With no hit object or no owner, the hit counts as weak.
		if( hitResult.obj != null )
		{
			appObject owner = hitResult.obj.GetOwner();
			if( owner != null )
			{
				return owner.IsWeak( hitResult.obj );
			}
		}
		
		return true;
	}

	public static void SendDamage( this sysHitController.Result hitResult, appObject sender, appAttackParam.Damage dmg, appConditionProcessor.Result condition, appObject.DamageType damageType )
	{
		// This overload needs a sender and always passes a power of 0.
		if( sender != null &&
			hitResult.obj != null )
		{
			appObject	owner = hitResult.obj.GetOwner();
			if( owner != null )
			{
				// The direction holds only the x offset from the hit point to the hit object, so
				// its sign tells which side was struck. The y and z parts are zero.
				UnityEngine.Vector3	vec = new UnityEngine.Vector3( hitResult.obj.GetPos().x-hitResult.result.intersection.x, 0.0f, 0.0f );

				appObject.DamageMessage hitMessage = owner.SendDamage( sender, 0.0f, dmg, hitResult.result.intersection, vec, condition, damageType );
				if( hitMessage != null )
				{
					// The damage message gets the full hit result when the owner returns one.
					hitMessage.Setup( hitResult );
				}
			}
		}
	}

	public static void SendDamage( this sysHitController.Result hitResult, appObject sender, float pow, appAttackParam.Damage dmg, appConditionProcessor.Result condition, appObject.DamageType damageType )
	{
		// Unlike the other overload, this one passes the given power and does not check the sender
		// for null.
		if( hitResult.obj != null )
		{
			appObject	owner = hitResult.obj.GetOwner();
			if( owner != null )
			{
				UnityEngine.Vector3	vec = new UnityEngine.Vector3( hitResult.obj.GetPos().x-hitResult.result.intersection.x, 0.0f, 0.0f );

				appObject.DamageMessage hitMessage = owner.SendDamage( sender, pow, dmg, hitResult.result.intersection, vec, condition, damageType );
				if( hitMessage != null )
				{
					hitMessage.Setup( hitResult );
				}
			}
		}
	}

	public static bool IsAttack( this appObject.OperationType self )
	{
		// Only the three numbered attack operations count; CHARGE and BACKSTEP have their own
		// checks.
		return self == appObject.OperationType.ATTACK_1 ||
			self == appObject.OperationType.ATTACK_2 ||
			self == appObject.OperationType.ATTACK_3;
	}

	public static bool IsChargeAttack( this appObject.OperationType self )
	{
		return self == appObject.OperationType.CHARGE;
	}

	public static bool IsBackStep( this appObject.OperationType self )
	{
		return self == appObject.OperationType.BACKSTEP;
	}
}
