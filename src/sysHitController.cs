/*
 * Keeps a static registry of hit controllers. Each controller holds lists of hit objects sorted
 * into slots by the integer value of their category, and runs collision queries over those lists.
 * Create must run before AddController, which fills a free slot or grows the registry and calls
 * Initialize to allocate the 32 category slots; Destroy releases every controller and clears both
 * the registry and the default. PreparationAll calls Preparation on every registered object, and
 * queries walk the lists in insertion order. A query either returns the first hit or writes every
 * hit into a caller-supplied array, which it doubles when full.
 */
using UnityEngine;
using System.Collections.Generic; 

public class sysHitController {

//! @name	コンストラクタ/デストラクタ
//@{
	/*! @brief コンストラクタ */
	public sysHitController() { }
//@}

	//! 当たり判定カテゴリー登録情報
	private CategoryInfo[] m_Categorys;

//! @name	インスタンス管理関連
//@{
	private static sysHitController[] m_Controllers = null;
	/// <summary>
	/// Set only through SetDefaultController. RemoveController does not touch it, so it can still
	/// refer to a released controller until Destroy or another SetDefaultController replaces it.
	/// </summary>
	private static sysHitController m_DefaultController;
	
	/*! @brief デフォルトの当たり判定コントローラー情報を取得 */
	public static sysHitController defaultController {
		get { return m_DefaultController; }
	}
	
	/*! @brief インスタンス生成 */
	public static void Create() {
		// Starts with one empty slot: the first AddController fills index 0 and the second grows
		// the array to length 2.
		m_Controllers = new sysHitController[1];
	}
	
	/*! @brief インスタンス破棄 */
	public static void Destroy() {
		// The null check lets Destroy run before Create or a second time with no effect.
		if( m_Controllers != null ) {
			for( int i=0, max=m_Controllers.Length; i<max; i++ ) {
				if( m_Controllers[i] != null ) {
					// Release drops the controller's category table before the slot is cleared, so
					// any reference held elsewhere then answers every query with null or 0.
					m_Controllers[i].Release();
					m_Controllers[i] = null;
				}
			}
		}
		m_Controllers = null;
		m_DefaultController = null;
	}
	
	/*! @brief 配列状で取得 */
	public static sysHitController[] ToArray() {
		// Returns the live registry field, including null slots. AddController swaps in a new
		// array when it grows, so an array obtained earlier no longer reflects later additions.
		return m_Controllers;
	}
	
	/*! @brief すべてのコントローラーの準備 */
	public static void PreparationAll() {
		// Runs Preparation on every controller in slot order and skips empty slots.
		if( m_Controllers != null ) {
			for( int i=0, max=m_Controllers.Length; i<max; i++ ) {
				if( m_Controllers[i] != null ) {
					m_Controllers[i].Preparation();
				}
			}
		}
	}
	
	/*! @brief コントローラー追加 */
	public static sysHitController AddController() {
		// Returns null when Create has not been called.
		if( m_Controllers != null ) {
			int idx = -1;
			int max = m_Controllers.Length;
			// Looks for the first free slot; for example, slots [A, null, B] give idx 1, while a
			// full [A, B] leaves idx at -1 and the array grows to length 3 with idx 2.
			for( int i=0; i<max; i++ ) {
				if( m_Controllers[i] == null ) {
					idx = i;
					break;
				}
			}
			if( idx == -1 ) {
				idx = max;
				System.Array.Resize( ref m_Controllers, idx+1 );
			}
			m_Controllers[idx] = new sysHitController();
			// Initialize is virtual, so a derived controller's version runs here even though the
			// registry only ever creates the base type.
			m_Controllers[idx].Initialize();
			return( m_Controllers[idx] );
		}
		return( null );
	}
	
	/*! @brief コントローラー削除 */
	public static void RemoveController( sysHitController controller ) {
		if( m_Controllers != null ) {
			for( int i=0, max=m_Controllers.Length; i<max; i++ ) {
				// Matches by reference and clears only the first matching slot. A controller not
				// in the registry is ignored.
				if( m_Controllers[i] == controller ) {
					m_Controllers[i].Release();
					m_Controllers[i] = null;
					break;
				}
			}
		}
	}
	
	/*! @brief デフォルトの当たり判定コントローラー指定 */
	public static void SetDefaultController( sysHitController controller ) {
		m_DefaultController = controller;
	}
	
	/*! @brief すべてのインスタンスに callback を呼び出す */
	public static void CallAll( System.Action<sysHitController> callback ) {
		if( m_Controllers != null ) {
			for( int i=0, max=m_Controllers.Length; i<max; i++ ) {
				if( m_Controllers[i] != null ) {
					// Skips null slots, so the callback only receives live controllers, in slot
					// order.
					callback( m_Controllers[i] );
				}
			}
		}
	}
//@}
	
	/*! @brief 初期化 */
	public virtual void Initialize() {
		// A fixed table of 32 slots. Each lookup below indexes it directly with the category
		// value, so a value of 32 or more goes out of range.
		m_Categorys = new CategoryInfo[32];
		// Steps the enum upward from NONE while its integer value is below 32 and creates a
		// CategoryInfo for each index it reaches. Any slot below NONE's value stays null until
		// AddHitObject creates it.
		for( sysHitObject.Category cat=sysHitObject.Category.NONE; (int)cat<32; cat++  ) {
			m_Categorys[(int)cat] = new CategoryInfo( cat );
		}
	}
	
	/*! @brief リセット */
	public virtual void Reset() {
	}
	
	/*! @brief 開放 */
	public virtual void Release() {
		// Only the table is dropped; the hit objects in it are not released, and RemoveController
		// and Destroy rely on this to make the controller inert.
		m_Categorys = null;
	}
	
	/*! @brief フレーム更新 */
	public void Preparation() {
		// A released or uninitialised controller skips preparation entirely.
		if( m_Categorys == null ) {
			return;
		}

		int max = m_Categorys.Length;
		CategoryInfo pCategoryInfo;
		for( int i=0; i<max; i++ ) {
			pCategoryInfo = m_Categorys[i];
			if( pCategoryInfo != null ) {
				// The count is read once before the loop, so the list must not change while
				// objects prepare: a removal would push the index past the end, and an addition
				// would be skipped this pass.
				int max2 = pCategoryInfo.list.Count;
				List<sysHitObject> l = pCategoryInfo.list;
				for( int j=0; j<max2; j++ ) {
					l[j].Preparation();
				}
			}
		}
	}

//! @name	当たり判定
//@{
	/*! @brief タッチバース用 */
	public sysHitObject HitCheck( sysHitObject.Category type, Vector2 pos ) {
		if( m_Categorys == null ) {
			return null;
		}
		CategoryInfo pCategoryInfo = m_Categorys[(int)type];
		if( pCategoryInfo == null ) {
			return null;
		}

		List<sysHitObject> l = pCategoryInfo.list;
		int max = pCategoryInfo.list.Count;
		for( int i=0; i<max; i++ ) {
			sysHitObject pHitObject = l[i];
			// These point and ray queries filter on IsHitEnable, while the shape-based queries
			// further down filter on IsSleep instead.
			if( pHitObject.IsHitEnable() ) {
				if( pHitObject.HitCheck( pos ) ) {
					return( pHitObject );
				}
			}
		}
		return( null );
	}
	
	/*! @brief マウス用 */
	public sysHitObject HitCheck( sysHitObject.Category type, Ray ray ) {
		if( m_Categorys == null ) {
			return null;
		}
		CategoryInfo pCategoryInfo = m_Categorys[(int)type];
		if( pCategoryInfo == null ) {
			return null;
		}
		
		List<sysHitObject> l = pCategoryInfo.list;
		int max = pCategoryInfo.list.Count;
		for( int i=0; i<max; i++ ) {
			sysHitObject pHitObject = l[i];
			if( pHitObject.IsHitEnable() ) {
				if( pHitObject.HitCheck( ray ) ) {
					return( pHitObject );
				}
			}
		}
		return( null );
	}

	/*! @brief マウス用 */
	public int HitChecks( sysHitObject.Category type, Ray ray, ref sysHitObject[] results ) {
		if( m_Categorys == null ) {
			return 0;
		}
		CategoryInfo pCategoryInfo = m_Categorys[(int)type];
		if( pCategoryInfo == null ) {
			return 0;
		}

		int count = 0;
		List<sysHitObject> l = pCategoryInfo.list;
		int max = pCategoryInfo.list.Count;
		for( int i=0; i<max; i++ ) {
			sysHitObject pHitObject = l[i];
			if( pHitObject.IsHitEnable() ) {
				if( pHitObject.HitCheck( ray ) ) {
					// When the array is full it doubles before storing; with length 4, the fifth
					// hit resizes it to 8 and lands at index 4.
					if( count < results.Length ) {
						results[count++] = pHitObject;
					} else {
						Debug.Log( "sysHitController : HitCheck array resize " + results.Length + ">" + (results.Length*2) );
						System.Array.Resize( ref results, results.Length * 2 );
						results[count++] = pHitObject;
					}
				}
			}
		}
		return( count );
	}
	
	/*! @brief マウス用 */
	public int HitChecks( sysHitObject.Category[] types, Ray ray, ref Result[] results ) {
		if( m_Categorys == null ) {
			return 0;
		}

		int count = 0;
		for( int i=0; i<types.Length; i++ ) {
			CategoryInfo pCategoryInfo = m_Categorys[(int)types[i]];
			if( pCategoryInfo == null ) {
				return( count );
			}
			
			sysHitObject pHitObject;
			
			List<sysHitObject> l = pCategoryInfo.list;
			int max = pCategoryInfo.list.Count;
			for( int j=0; j<max; j++ ) {
				pHitObject = l[j];
				if( pHitObject.IsHitEnable() ) {
					if( pHitObject.HitCheck( ray ) ) {
						if( count < results.Length ) {
							// Existing Result objects in the array are overwritten in place rather
							// than reallocated, so a caller reusing the same array avoids per-call
							// allocations; only slots added by a resize get fresh Result objects.
							if( results[count] == null ) {
								results[count] = new sysHitController.Result();
							}
							results[count].obj = pHitObject;
							// Pairs the object with the value of its result field, read straight
							// after its hit test.
							results[count++].result = pHitObject.result;
						} else {
							Debug.Log( "sysHitController : HitCheck array resize " + results.Length + ">" + (results.Length*2) );
							System.Array.Resize( ref results, results.Length * 2 );
							results[count] = new sysHitController.Result();
							results[count].obj = pHitObject;
							results[count++].result = pHitObject.result;
						}
					}
				}
			}
		}
		return( count );
	}
	
	/*! @brief 円専用 */
	public sysHitObject HitCheck( sysHitObject.Category type, Vector3 pos, float radius ) {
		if( m_Categorys == null ) {
			return null;
		}
		CategoryInfo pCategoryInfo = m_Categorys[(int)type];
		if( pCategoryInfo == null ) {
			return null;
		}
		
		List<sysHitObject> l = pCategoryInfo.list;
		int max = pCategoryInfo.list.Count;
		for( int i=0; i<max; i++ ) {
			sysHitObject pHitObject = l[i];
			if( pHitObject.IsHitEnable() ) {
				if( pHitObject.HitCheck( pos, radius ) ) {
					return( pHitObject );
				}
			}
		}
		return( null );
	}
	
	/*! @brief 円専用 */
	public int HitChecks( sysHitObject.Category type, Vector3 pos, float radius ) {
		if( m_Categorys == null ) {
			return 0;
		}
		CategoryInfo pCategoryInfo = m_Categorys[(int)type];
		if( pCategoryInfo == null ) {
			return 0;
		}
		
		int count = 0;
		List<sysHitObject> l = pCategoryInfo.list;
		int max = pCategoryInfo.list.Count;
		for( int i=0; i<max; i++ ) {
			sysHitObject pHitObject = l[i];
			if( pHitObject.IsHitEnable() ) {
				if( pHitObject.HitCheck( pos, radius ) ) {
					count++;
				}
			}
		}
		return( count );
	}
	
	/*! @brief 円専用 */
	public int HitChecks( sysHitObject.Category type, Vector3 pos, float radius, ref sysHitObject[] results ) {
		if( m_Categorys == null ) {
			return 0;
		}
		CategoryInfo pCategoryInfo = m_Categorys[(int)type];
		if( pCategoryInfo == null ) {
			return 0;
		}
		
		int count = 0;
		List<sysHitObject> l = pCategoryInfo.list;
		int max = pCategoryInfo.list.Count;
		for( int i=0; i<max; i++ ) {
			sysHitObject pHitObject = l[i];
			if( pHitObject.IsHitEnable() ) {
				if( pHitObject.HitCheck( pos, radius ) ) {
					if( count < results.Length ) {
						results[count++] = l[i];
					} else {
						Debug.Log( "sysHitController : HitCheck array resize " + results.Length + ">" + (results.Length*2) );
						System.Array.Resize( ref results, results.Length * 2 );
						results[count++] = pHitObject;
					}
				}
			}
		}
		return( count );
	}

	/*! @brief 円専用 */
	public int HitChecks( sysHitObject.Category[] types, Vector3 pos, float radius, ref Result[] results ) {
		if( m_Categorys == null ) {
			return 0;
		}
		int count = 0;
		for( int i=0; i<types.Length; i++ ) {
			CategoryInfo pCategoryInfo = m_Categorys[(int)types[i]];
			if( pCategoryInfo == null ) {
				return( 0 );
			}
			
			sysHitObject pHitObject;
			
			List<sysHitObject> l = pCategoryInfo.list;
			int max = pCategoryInfo.list.Count;
			for( int j=0; j<max; j++ ) {
				pHitObject = l[j];
				if( pHitObject.IsHitEnable() ) {
					if( pHitObject.HitCheck( pos, radius ) ) {
						if( count < results.Length ) {
							if( results[count] == null ) {
								results[count] = new sysHitController.Result();
							}
							results[count].obj = pHitObject;
							results[count++].result = pHitObject.result;
						} else {
							Debug.Log( "sysHitController : HitCheck array resize " + results.Length + ">" + (results.Length*2) );
							System.Array.Resize( ref results, results.Length * 2 );
							results[count] = new sysHitController.Result();
							results[count].obj = pHitObject;
							results[count++].result = pHitObject.result;
						}
					}
				}
			}
		}
		return( count );
	}
//@}

//! @name	内部高速当たり判定
//@{
	/*! @brief 球 */
	public int HitChecks( sysHitObjectSphere2D sphere, ref Result[] results ) {
		if( m_Categorys == null ) {
			return 0;
		}
		int sphere_bit = sphere.GetCategoryBit();
		List<sysHitObject.Category> pMasks = sphere.GetMask();
		int count = 0;
		for( int i=0; i<pMasks.Count; i++ ) {
			CategoryInfo pCategoryInfo = m_Categorys[(int)pMasks[i]];
			if( pCategoryInfo == null ) {
				continue;
			}
			
			sysHitObject pHitObject;
			
			List<sysHitObject> l = pCategoryInfo.list;
			int max = pCategoryInfo.list.Count;
			for( int j=0; j<max; j++ ) {
				pHitObject = l[j];

				// The sphere may be registered in one of the categories it scans, so it is skipped
				// to avoid reporting a hit with itself.
				if( pHitObject == sphere ) {
					continue;
				}

				if( !pHitObject.IsMask( sphere_bit ) ) {
					continue;
				}

				if( !pHitObject.IsSleep() ) {
					if( pHitObject.HitCheck( sphere ) ) {
						if( count < results.Length ) {
							if( results[count] == null ) {
								results[count] = new sysHitController.Result();
							}
							results[count].obj = l[j];
							results[count++].result = pHitObject.result;
						} else {
							Debug.Log( "sysHitController : HitCheck array resize " + results.Length + ">" + (results.Length*2) );
							System.Array.Resize( ref results, results.Length * 2 );
							results[count] = new sysHitController.Result();
							results[count].obj = pHitObject;
							results[count++].result = pHitObject.result;
						}
					}
				}
			}
		}
		return( count );
	}
	
	/*! @brief AABB */
	public int HitChecks( sysHitObjectAABB aabb, ref sysHitObject[] results ) {
		if( m_Categorys == null ) {
			return 0;
		}
		int aabb_bit = aabb.GetCategoryBit();
		List<sysHitObject.Category> pMasks = aabb.GetMask();
		int count = 0;
		for( int i=0; i<pMasks.Count; i++ ) {
			CategoryInfo pCategoryInfo = m_Categorys[(int)pMasks[i]];
			if( pCategoryInfo == null ) {
				continue;
			}
			
			sysHitObject pHitObject;
			
			int max = pCategoryInfo.list.Count;
			for( int j=0; j<max; j++ ) {
				pHitObject = pCategoryInfo.list[j];
				
				if( !pHitObject.IsMask( aabb_bit ) ) {
					continue;
				}

				if( !pHitObject.IsSleep() ) {
					if( pHitObject.HitCheck( aabb ) ) {
						if( count < results.Length ) {
							results[count++] = pHitObject;
						} else {
							Debug.Log( "sysHitController : HitCheck array resize " + results.Length + ">" + (results.Length*2) );
							System.Array.Resize( ref results, results.Length * 2 );
							results[count++] = pHitObject;
						}
					}
				}
			}
		}
		return( count );
	}

	/*! @brief AABB */
	public int HitChecks( sysHitObjectAABB aabb, ref Result[] results ) {
		if( m_Categorys == null ) {
			return 0;
		}

		int aabb_bit = aabb.GetCategoryBit();
		List<sysHitObject.Category> pMasks = aabb.GetMask();
		int count = 0;
		for( int i=0, max1=pMasks.Count; i<max1; i++ ) {
			CategoryInfo pCategoryInfo = m_Categorys[(int)pMasks[i]];
			if( pCategoryInfo == null ) {
				continue;
			}
			
			sysHitObject pHitObject;

			List<sysHitObject> l = pCategoryInfo.list;
			for( int j=0, max2=pCategoryInfo.list.Count; j<max2; j++ ) {
				pHitObject = l[j];
				
				if( !pHitObject.IsMask( aabb_bit ) ) {
					continue;
				}

				if( !pHitObject.IsSleep() ) {
					if( pHitObject.HitCheck( aabb ) ) {
						if( count < results.Length ) {
							if( results[count] == null ) {
								results[count] = new sysHitController.Result();
							}
							results[count].obj = pHitObject;
							results[count++].result = pHitObject.result;
						} else {
							Debug.Log( "sysHitController : HitCheck array resize " + results.Length + ">" + (results.Length*2) );
							System.Array.Resize( ref results, results.Length * 2 );
							results[count] = new sysHitController.Result();
							results[count].obj = pHitObject;
							results[count++].result = pHitObject.result;
						}
					}
				}
			}
		}
		return( count );
	}

	/*! @brief OBB */
	public int HitChecks( sysHitObjectOBB obb, ref sysHitObject[] results ) {
		if( m_Categorys == null ) {
			return 0;
		}
		int obb_bit = obb.GetCategoryBit();
		List<sysHitObject.Category> pMasks = obb.GetMask();
		int count = 0;
		for( int i=0; i<pMasks.Count; i++ ) {
			CategoryInfo pCategoryInfo = m_Categorys[(int)pMasks[i]];
			if( pCategoryInfo == null ) {
				continue;
			}
			
			sysHitObject pHitObject;
			
			int max = pCategoryInfo.list.Count;
			for( int j=0; j<max; j++ ) {
				pHitObject = pCategoryInfo.list[j];
				
				if( !pHitObject.IsMask( obb_bit ) ) {
					continue;
				}

				if( !pHitObject.IsSleep() ) {
					if( pHitObject.HitCheck( obb ) ) {
						if( count < results.Length ) {
							results[count++] = pHitObject;
						} else {
							Debug.Log( "sysHitController : HitCheck array resize " + results.Length + ">" + (results.Length*2) );
							System.Array.Resize( ref results, results.Length * 2 );
							results[count++] = pHitObject;
						}
					}
				}
			}
		}
		return( count );
	}

	/*! @brief OBB */
	public int HitChecks( sysHitObjectOBB obb, ref Result[] results ) {
		if( m_Categorys == null ) {
			return 0;
		}

		int obb_bit = obb.GetCategoryBit();
		List<sysHitObject.Category> pMasks = obb.GetMask();
		int count = 0;
		for( int i=0; i<pMasks.Count; i++ ) {
			CategoryInfo pCategoryInfo = m_Categorys[(int)pMasks[i]];
			if( pCategoryInfo == null ) {
				continue;
			}
			
			sysHitObject pHitObject;

			int max = pCategoryInfo.list.Count;
			for( int j=0; j<max; j++ ) {
				pHitObject = pCategoryInfo.list[j];
				
				if( !pHitObject.IsMask( obb_bit ) ) {
					continue;
				}

				if( !pHitObject.IsSleep() ) {
					if( pHitObject.HitCheck( obb ) ) {
						if( count < results.Length ) {
							if( results[count] == null ) {
								results[count] = new sysHitController.Result();
							}
							results[count].obj = pHitObject;
							results[count++].result = pHitObject.result;
						} else {
							Debug.Log( "sysHitController : HitCheck array resize " + results.Length + ">" + (results.Length*2) );
							System.Array.Resize( ref results, results.Length * 2 );
							results[count] = new sysHitController.Result();
							results[count].obj = pHitObject;
							results[count++].result = pHitObject.result;
						}
					}
				}
			}
		}
		return( count );
	}

	// 地形：床との当たり判定
	/*! @brief 地形判定：床判定 */
	public bool GeoHitCheckFloor( sysHitObject obj, Vector2 pos, Vector2 posNext, ref sysHitObject results ) {
		if( obj.GeoHitCheckFloor( pos, posNext ) ) {
			results = obj;
			return true;
		}
		return false;
	}

	/*! @brief 地形判定：床判定 */
	public int GeoHitCheckFloors( sysHitObject.Category category, sysHitObject.Category mask, Vector2 pos, Vector2 posNext, ref sysHitObject[] results ) {
		if( m_Categorys == null ) {
			return 0;
		}

		// Builds the bit that candidates are checked against with IsMask: a given category such as
		// 3 gives 1<<3 = 8, while NONE gives 0xffff, setting the low 16 bits together.
		int category_bit = category==sysHitObject.Category.NONE?0xffff:(1<<(int)category);
		int count = 0;

		// Only the one category named by mask is scanned; the category argument is used solely to
		// build the bit for IsMask.
		CategoryInfo pCategoryInfo = m_Categorys[(int)mask];
		if( pCategoryInfo == null ) {
			return count;
		}

		for( int i=0, max=pCategoryInfo.list.Count; i<max; i++ ) {
			sysHitObject pHitObject = pCategoryInfo.list[i];
			if( !pHitObject.IsMask( category_bit ) ) {
				continue;
			}

			if( !pHitObject.IsSleep() ) {
				if( pHitObject.GeoHitCheckFloor( pos, posNext ) ) {
					if( count < results.Length ) {
						results[count++] = pHitObject;
					} else {
						Debug.Log( "sysHitController : HitCheck array resize " + results.Length + ">" + (results.Length*2) );
						System.Array.Resize( ref results, results.Length * 2 );
						results[count++] = pHitObject;
					}
				}
			}
		}
		return count;
	}

	/*! @brief 地形判定：床判定 */
	public int GeoHitCheckFloors( sysHitObject.Category mask, Vector2 pos, Vector2 posNext, ref sysHitObject[] results ) {
		// Passing NONE makes the bit 0xffff, the widest value the category filter uses.
		return( GeoHitCheckFloors( sysHitObject.Category.NONE, mask, pos, posNext, ref results ) );
	}
	
	/*! @brief 地形判定：床判定 */
	public int GeoHitCheckFloors( sysHitObject.Category category, List<sysHitObject.Category> masks, Vector2 pos, Vector2 posNext, ref sysHitObject[] results ) {
		if( m_Categorys == null ) {
			return 0;
		}

		int category_bit = category==sysHitObject.Category.NONE?0xffff:(1<<(int)category);
		int count = 0;
		// Scans each category in masks in turn and appends its floor hits to one result array.
		for( int i=0; i<masks.Count; i++ ) {
			CategoryInfo pCategoryInfo = m_Categorys[(int)masks[i]];
			if( pCategoryInfo == null ) {
				continue;
			}
			
			sysHitObject pHitObject;
			
			List<sysHitObject> l = pCategoryInfo.list;
			int max = pCategoryInfo.list.Count;
			for( int j=0; j<max; j++ ) {
				pHitObject = l[j];
				
				if( !pHitObject.IsMask( category_bit ) ) {
					continue;
				}

				if( !pHitObject.IsSleep() ) {
					if( pHitObject.GeoHitCheckFloor( pos, posNext ) ) {
						if( count < results.Length ) {
							results[count++] = l[j];
						} else {
							// Doubles the array like the other queries but without writing a log
							// line.
							System.Array.Resize( ref results, results.Length * 2 );
							results[count++] = pHitObject;
						}
					}
				}
			}
		}
		return( count );
	}
	
	/*! @brief 地形判定：壁判定 */
	public sysHitObject GeoHitCheckWall( sysHitObject.Category category, sysHitObject.Category mask, Vector2 pos, float radius ) {
		if( m_Categorys == null ) {
			return null;
		}
		
		int category_bit = category==sysHitObject.Category.NONE?0xffff:(1<<(int)category);
		
		CategoryInfo pCategoryInfo = m_Categorys[(int)mask];
		if( pCategoryInfo == null ) {
			return null;
		}
		
		int max = pCategoryInfo.list.Count;
		for( int i=0; i<max; i++ ) {
			sysHitObject pHitObject = pCategoryInfo.list[i];
			if( !pHitObject.IsMask( category_bit ) ) {
				continue;
			}

			if( !pHitObject.IsSleep() ) {
				if( pHitObject.GeoHitCheckWall( pos, radius ) ) {
					return( pHitObject );
				}
			}
		}
		return null;
	}
	
	/*! @brief 地形判定：壁判定 */
	public int GeoHitCheckWalls( sysHitObject.Category category, List<sysHitObject.Category> masks, Vector2 pos, float radius, ref sysHitObject[] results ) {
		if( m_Categorys == null ) {
			return 0;
		}

		int category_bit = category==sysHitObject.Category.NONE?0xffff:(1<<(int)category);
		int count = 0;
		for( int i=0; i<masks.Count; i++ ) {
			CategoryInfo pCategoryInfo = m_Categorys[(int)masks[i]];
			if( pCategoryInfo == null ) {
				continue;
			}
			
			sysHitObject pHitObject;
			
			List<sysHitObject> l = pCategoryInfo.list;
			int max = pCategoryInfo.list.Count;
			for( int j=0; j<max; j++ ) {
				pHitObject = l[j];
				
				if( !pHitObject.IsMask( category_bit ) ) {
					continue;
				}

				if( !pHitObject.IsSleep() ) {
					if( pHitObject.GeoHitCheckWall( pos, radius ) ) {
						if( count < results.Length ) {
							results[count++] = pHitObject;
						} else {
							Debug.Log( "sysHitController : HitCheck array resize " + results.Length + ">" + (results.Length*2) );
							System.Array.Resize( ref results, results.Length * 2 );
							results[count++] = pHitObject;
						}
					}
				}
			}
		}
		return( count );
	}

	/*! @brief 地形判定：壁判定 */
	public int GeoHitCheckWalls( sysHitObject.Category category, List<sysHitObject.Category> masks, Vector2 pos, Vector2 posNext, ref sysHitObject[] results ) {
		if( m_Categorys == null ) {
			return 0;
		}

		int category_bit = category==sysHitObject.Category.NONE?0xffff:(1<<(int)category);
		int count = 0;
		for( int i=0; i<masks.Count; i++ ) {
			CategoryInfo pCategoryInfo = m_Categorys[(int)masks[i]];
			if( pCategoryInfo == null ) {
				continue;
			}
			
			sysHitObject pHitObject;
			
			List<sysHitObject> l = pCategoryInfo.list;
			int max = pCategoryInfo.list.Count;
			for( int j=0; j<max; j++ ) {
				pHitObject = l[j];
				
				if( !pHitObject.IsMask( category_bit ) ) {
					continue;
				}

				if( !pHitObject.IsSleep() ) {
					if( pHitObject.GeoHitCheckWall( pos, posNext ) ) {
						if( count < results.Length ) {
							results[count++] = pHitObject;
						} else {
							Debug.Log( "sysHitController : HitCheck array resize " + results.Length + ">" + (results.Length*2) );
							System.Array.Resize( ref results, results.Length * 2 );
							results[count++] = pHitObject;
						}
					}
				}
			}
		}
		return( count );
	}
//@}

	/*! @brief 当たり判定情報を開放 */
	public void ReleaseHit( sysHitObject hit ) {
		// Accepts null. Releasing an object does not take it out of this controller's lists, so
		// RemoveHitObject is a separate step.
		if( hit != null ) {
			hit.Release();
		}
	}
	
//! @name	オブジェクト追加/削除
//@{
	/*! @brief オブジェクトの数を取得 */
	public int GetObjectCount() {
		// Sums list sizes from the slot for PANE_LAYER1 up to slot 31; slots below that index are
		// not counted.
		if( m_Categorys == null ) {
			return 0;
		}
		int count = 0;
		for( sysHitObject.Category cat=sysHitObject.Category.PANE_LAYER1; (int)cat<32; cat++ ) {
			count += m_Categorys[(int)cat].list.Count;
		}
		return( count );
	}
	
	/*! @brief カテゴリー情報を取得 */
	public CategoryInfo GetCategoryInfo( sysHitObject.Category type ) {
		if( m_Categorys == null ) {
			return null;
		}
		// Returns the live CategoryInfo, so changes to its list alter what later queries see. The
		// slot can be null if nothing has created it yet.
		return( m_Categorys[(int)type] );
	}

	/*! @brief オブジェクトの追加 */
	public void AddHitObject( sysHitObject obj ) {
		if( m_Categorys == null ) {
			return;
		}
		// The object is filed under the category it reports at this moment. RemoveHitObject looks
		// it up the same way, so the category must not change while the object is registered or
		// removal will search the wrong list.
		sysHitObject.Category cat = obj.GetCategory();
		CategoryInfo pCategoryInfo = m_Categorys[(int)cat];
		if( pCategoryInfo == null ) {
			pCategoryInfo = new CategoryInfo( cat );
			m_Categorys[(int)cat] = pCategoryInfo;
		}
		// There is no duplicate check: adding an object twice makes queries see it twice, and each
		// RemoveHitObject takes out only one entry.
		pCategoryInfo.list.Add( obj );
	}
	
	/*! @brief オブジェクトの削除 */
	public void RemoveHitObject( sysHitObject obj ) {
		if( m_Categorys == null ) {
			return;
		}
		sysHitObject.Category cat = obj.GetCategory();
		CategoryInfo pCategoryInfo = m_Categorys[(int)cat];
		if( pCategoryInfo == null ) {
			return;
		}
		// List.Remove takes out the first equal entry and does nothing if the object is absent.
		pCategoryInfo.list.Remove( obj );
	}
//@}

	/** @brief 結果用のクラス */
	public class Result {
		public sysHitObject obj;
		public sysHitObject.Result result;
	}
	
	/** @brief 当たり判定カテゴリー情報 */
	public class CategoryInfo {
		public CategoryInfo( sysHitObject.Category _type ) { type = _type; }
		public sysHitObject.Category type;
		public Color color = Color.blue;
		/// <summary>
		/// Order of this list decides which object the first-hit queries return and the order of
		/// entries in the multi-hit queries.
		/// </summary>
		public List<sysHitObject> list = new List<sysHitObject>();
	};
}
