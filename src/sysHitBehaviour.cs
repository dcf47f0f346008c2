/*
 * Groups a set of hit objects on one component and forwards each command to all of them. There are
 * two arrays. The static array is filled by a subclass just before it calls Initialize. The
 * dynamic array is built at runtime through AddDynaHit and RemoveDynaHit. Nearly every method
 * loops over the static array and then the dynamic one, skipping whichever is null. The
 * name-filtered overloads hash the given name with string.GetHashCode and act on every element
 * whose Equal accepts that hash. Setup runs Start, then the optional AutoInitialize coroutine,
 * then Initialize, which binds the controller and places the hits once; Release undoes this so
 * Initialize can run again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ヒット判定ビヘイビア
/// </summary>
[AddComponentMenu("Scripts/System/Hit/sysHitBehaviour")]
public class sysHitBehaviour : sysJsonBehaviour
{
	// 完了フラグ
	[SerializeField]
	private bool	m_AutoInitialize = false;
	/// <summary>
	/// Guards Initialize against running twice; only Release sets it back to false.
	/// </summary>
	protected bool	m_Initialize = false;

	// ヒット制御
	protected sysHitController	m_HitController = null;
	/// <summary>
	/// Subclasses assign this just before calling base Initialize. Only these objects receive the
	/// controller in Initialize, and the hit property reads index 0, so that property needs a
	/// non-null, non-empty array.
	/// </summary>
	protected sysHitObject[]	m_HitObjects = null;
	/// <summary>
	/// Grows and shrinks by exactly one element per AddDynaHit or RemoveDynaHit call. Initialize
	/// never initializes these objects, but Release does release them.
	/// </summary>
	protected sysHitObject[]	m_HitDynaObjects = null;

	//============================================================
	/// <summary>
	/// 自動初期化
	/// </summary>
	public bool	isAutoInitialize
	{ get { return m_AutoInitialize; } set { m_AutoInitialize = value; } }

	/// <summary>
	/// ヒットオブジェクトリスト
	/// </summary>
	public virtual sysHitObject[]	hits { get { return m_HitObjects; } }

	/// <summary>
	/// ヒットオブジェクト(先頭)
	/// </summary>
	public sysHitObject				hit { get { return m_HitObjects[0]; } }

	//============================================================
	/// <summary>
	/// 開始
	/// </summary>
	private void Start()
	{
		// Without the auto flag, nothing here starts setup, and some other code has to call
		// Initialize with a controller.
		if (isAutoInitialize == true)
		{
			StartCoroutine( AutoInitialize() );
		}
	}

	/// <summary>
	/// 自動初期化
	/// </summary>
	private IEnumerator AutoInitialize()
	{
		// デフォルトコントローラが無い場合
		if (sysHitController.defaultController == null)
		{
			// This waits one frame only, not in a loop. Whatever defaultController holds
			// afterwards, null included, is passed on to Initialize.
			yield return null;
		}
		
		// 初期化
		Initialize(sysHitController.defaultController);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public virtual void Initialize(sysHitController controller)
	{
		// Later calls are ignored until Release clears the flag, so a different controller cannot
		// replace the first one this way.
		if(m_Initialize == true) return;
		
		// Turns this component off (enabled = false) before the hit objects are set up.
		enabled = false;

		m_HitController = controller;

		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				// Only the static objects are initialized here, always with a null second
				// argument; dynamic objects added earlier are skipped.
				m_HitObjects[i].Initialize(controller, null);
			}
		}

		// Performs one forced Calc from this GameObject's transform so that every enabled hit,
		// static or dynamic, starts at the object's current placement. The flag is set only after
		// this step.
		Calc(gameObject.transform, true);
		m_Initialize = true;
	}
	
	/// <summary>
	/// 解放
	/// </summary>
	public virtual void Release()
	{
		// Releases the static objects and then the dynamic ones, and nulls both arrays. Subclass
		// lists are left untouched here; their Clear overrides empty those lists.
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				m_HitObjects[i].Release();
			}
		}
		m_HitObjects = null;
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				m_HitDynaObjects[i].Release();
			}
		}
		m_HitDynaObjects = null;

		// Resetting the flag lets a later Initialize rebuild everything, including taking a new
		// controller.
		m_Initialize = false;
	}
	
	/// <summary>
	/// クリア
	/// </summary>
	public override void Clear()
	{
		// Subclasses extend Clear so that it also empties their serialized list after this
		// release.
		Release();
	}

	/// <summary>
	/// 計算(座標)
	/// </summary>
	public virtual void Calc(Vector3 pos, bool force)
	{
		// Only hits whose IsHitEnable returns true get the new position; disabled hits keep their
		// last computed state. The other Calc overloads follow the same rule.
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				var hit = m_HitObjects[i];
				if(hit.IsHitEnable() == true)
				{
					hit.Calc(pos, force);
				}
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				var hit = m_HitDynaObjects[i];
				if(hit.IsHitEnable() == true)
				{
					hit.Calc(pos, force);
				}
			}
		}
	}
	/// <summary>
	/// 計算(座標/回転)
	/// </summary>
	public virtual void Calc(Vector3 pos, Quaternion quat, bool force)
	{
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				var hit = m_HitObjects[i];
				if(hit.IsHitEnable() == true)
				{
					hit.Calc(pos, quat, force);
				}
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				var hit = m_HitDynaObjects[i];
				if(hit.IsHitEnable() == true)
				{
					hit.Calc(pos, quat, force);
				}
			}
		}
	}
	/// <summary>
	/// 計算(座標/スケール)
	/// </summary>
	public virtual void Calc(Vector3 pos, Vector3 scl, bool force)
	{
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				var hit = m_HitObjects[i];
				// This overload alone also skips null entries in the static array; its dynamic
				// loop has no such check.
				if(hit != null && hit.IsHitEnable() == true)
				{
					hit.Calc(pos, scl, force);
				}
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				var hit = m_HitDynaObjects[i];
				if(hit.IsHitEnable() == true)
				{
					hit.Calc(pos, scl, force);
				}
			}
		}
	}
	/// <summary>
	/// 計算(トランスフォーム)
	/// </summary>
	public virtual void Calc(Transform transform, bool force)
	{
		// Initialize uses this overload, passing the owning GameObject's transform with force set
		// to true.
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				var hit = m_HitObjects[i];
				if(hit.IsHitEnable() == true)
				{
					hit.Calc(transform, force);
				}
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				var hit = m_HitDynaObjects[i];
				if(hit.IsHitEnable() == true)
				{
					hit.Calc(transform, force);
				}
			}
		}
	}

	/// <summary>
	/// 動的判定オブジェクト追加
	/// </summary>
	public void AddDynaHit(sysHitObject hit)
	{
		// The first add creates a one-element array. After that, each add copies into an array one
		// slot longer; for example, length 2 becomes 3 and the new hit lands at index 2.
		// Duplicates are not checked, so adding the same object twice stores it twice.
		if(m_HitDynaObjects == null)
		{
			m_HitDynaObjects = new sysHitObject[] { hit };
		}
		else
		{
			var len = m_HitDynaObjects.Length;
			Array.Resize(ref m_HitDynaObjects, len+1);
			m_HitDynaObjects[len++] = hit;
		}
	}
	/// <summary>
	/// 動的判定オブジェクト削除
	/// </summary>
	public void RemoveDynaHit(sysHitObject hit)
	{
		// Removes only the first entry that is the same reference. It calls SetEnable(false) on
		// that entry, shifts later entries down one slot, and shrinks the array by one. For
		// example, [A,B,C] minus B becomes [A,C,C] and then [A,C]. Release is not called, and
		// removing the last entry leaves an empty array rather than null. If no entry matches,
		// nothing changes.
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				if(m_HitDynaObjects[i] == hit)
				{
					m_HitDynaObjects[i].SetEnable(false);
					
					// 配列を詰める
					for(int n = i; n < m_HitDynaObjects.Length-1; n++)
					{
						m_HitDynaObjects[n] = m_HitDynaObjects[n+1];
					}
					// サイズ変更
					Array.Resize(ref m_HitDynaObjects, m_HitDynaObjects.Length-1);
					break;
				}
			}
		}
	}

	/// <summary>
	/// 要素設定
	/// </summary>
	public virtual void SetElement(sysElement element)
	{
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				m_HitObjects[i].SetElement(element);
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				m_HitDynaObjects[i].SetElement(element);
			}
		}
	}

	/// <summary>
	/// 有効化 [名前指定]
	/// </summary>
	public virtual void	EnableHit(string name)
	{
		// name must be non-null, because GetHashCode is called on it before either array is
		// checked. Every match is enabled, not just the first.
		int nameHash = name.GetHashCode();

		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				if(m_HitObjects[i].Equal(nameHash) == true)
				{
					m_HitObjects[i].EnableHit();
				}
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				if(m_HitDynaObjects[i].Equal(nameHash) == true)
				{
					m_HitDynaObjects[i].EnableHit();
				}
			}
		}
	}
	/// <summary>
	/// 有効化
	/// </summary>
	public virtual void	EnableHit()
	{
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				m_HitObjects[i].EnableHit();
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				m_HitDynaObjects[i].EnableHit();
			}
		}
	}

	/// <summary>
	/// 無効化 [名前指定]
	/// </summary>
	public virtual void	DisableHit(string name)
	{
		// Acts on every element in both arrays that matches the name hash.
		int nameHash = name.GetHashCode();

		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				if(m_HitObjects[i].Equal(nameHash) == true)
				{
					m_HitObjects[i].DisableHit();
				}
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				if(m_HitDynaObjects[i].Equal(nameHash) == true)
				{
					m_HitDynaObjects[i].DisableHit();
				}
			}
		}
	}
	/// <summary>
	/// 無効化
	/// </summary>
	public virtual void	DisableHit()
	{
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				m_HitObjects[i].DisableHit();
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				m_HitDynaObjects[i].DisableHit();
			}
		}
	}
	/// <summary>
	/// 移動判定設定
	/// </summary>
	public virtual void SetMoveHit(bool sw)
	{
		// Forwards the same switch to every hit object in both arrays, with no name filter.
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				m_HitObjects[i].SetMoveHit(sw);
			}
		}

		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				m_HitDynaObjects[i].SetMoveHit(sw);
			}
		}
	}
	/// <summary>
	/// 移動クリア
	/// </summary>
	public virtual void ClearMove()
	{
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				m_HitObjects[i].ClearMove();
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				m_HitDynaObjects[i].ClearMove();
			}
		}
	}

	/// <summary>
	/// 自分のカテゴリー設定 [名前指定]
	/// </summary>
	public void SetCategory(string name, sysHitObject.Category category)
	{
		// Only this overload filters by name; the overload below sets the category on every hit
		// object in both arrays.
		int nameHash = name.GetHashCode();

		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				if(m_HitObjects[i].Equal(nameHash) == true)
				{
					m_HitObjects[i].SetCategory(category);
				}
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				if(m_HitDynaObjects[i].Equal(nameHash) == true)
				{
					m_HitDynaObjects[i].SetCategory(category);
				}
			}
		}
	}
	/// <summary>
	/// 自分のカテゴリー設定
	/// </summary>
	public void SetCategory(sysHitObject.Category category)
	{
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				m_HitObjects[i].SetCategory(category);
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				m_HitDynaObjects[i].SetCategory(category);
			}
		}
	}

	/// <summary>
	/// カテゴリー散布クリア [名前指定]
	/// </summary>
	public void ClearMask(string name)
	{
		// Clears the mask on each matching hit in both arrays.
		int nameHash = name.GetHashCode();

		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				if(m_HitObjects[i].Equal(nameHash) == true)
				{
					m_HitObjects[i].ClearMask();
				}
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				if(m_HitDynaObjects[i].Equal(nameHash) == true)
				{
					m_HitDynaObjects[i].ClearMask();
				}
			}
		}
	}
	/// <summary>
	/// カテゴリー散布クリア
	/// </summary>
	public void ClearMask()
	{
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				m_HitObjects[i].ClearMask();
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				m_HitDynaObjects[i].ClearMask();
			}
		}
	}

	/// <summary>
	/// カテゴリー散布追加 [名前指定]
	/// </summary>
	public void AddMask(string name, sysHitObject.Category category)
	{
		// The category is added to each matching hit; the array overloads further down pass the
		// whole array to each hit's AddMask.
		int nameHash = name.GetHashCode();
		
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				if(m_HitObjects[i].Equal(nameHash) == true)
				{
					m_HitObjects[i].AddMask(category);
				}
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				if(m_HitDynaObjects[i].Equal(nameHash) == true)
				{
					m_HitDynaObjects[i].AddMask(category);
				}
			}
		}
	}

	/// <summary>
	/// カテゴリー散布追加
	/// </summary>
	public void AddMask(sysHitObject.Category category)
	{
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				m_HitObjects[i].AddMask(category);
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				m_HitDynaObjects[i].AddMask(category);
			}
		}
	}

	/// <summary>
	/// カテゴリー散布追加 [名前指定]
	/// </summary>
	public void AddMask(string name, sysHitObject.Category[] categorys)
	{
		int nameHash = name.GetHashCode();
		
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				if(m_HitObjects[i].Equal(nameHash) == true)
				{
					m_HitObjects[i].AddMask(categorys);
				}
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				if(m_HitDynaObjects[i].Equal(nameHash) == true)
				{
					m_HitDynaObjects[i].AddMask(categorys);
				}
			}
		}
	}

	/// <summary>
	/// カテゴリー散布追加
	/// </summary>
	public void AddMask(sysHitObject.Category[] categorys)
	{
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				m_HitObjects[i].AddMask(categorys);
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				m_HitDynaObjects[i].AddMask(categorys);
			}
		}
	}
	

	/// <summary>
	/// 休止設定 [名前指定]
	/// </summary>
	public virtual void	SetSleep(string name, bool sleep)
	{
		// Sleep state is set on each matching hit in both arrays.
		int nameHash = name.GetHashCode();

		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				if(m_HitObjects[i].Equal(nameHash) == true)
				{
					m_HitObjects[i].SetSleep(sleep);
				}
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				if(m_HitDynaObjects[i].Equal(nameHash) == true)
				{
					m_HitDynaObjects[i].SetSleep(sleep);
				}
			}
		}
	}
	/// <summary>
	/// 休止設定
	/// </summary>
	public virtual void	SetSleep(bool sleep)
	{
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				m_HitObjects[i].SetSleep(sleep);
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				m_HitDynaObjects[i].SetSleep(sleep);
			}
		}
	}
	/// <summary>
	/// 移動設定
	/// </summary>
	public virtual void MoveRequest(Vector3 move)
	{
		// The same move vector goes to every hit object, with no name filter and no IsHitEnable
		// check.
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				m_HitObjects[i].MoveRequest(move);
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				m_HitDynaObjects[i].MoveRequest(move);
			}
		}
	}
	/// <summary>
	/// スケール設定
	/// </summary>
	public virtual void SetScl(Vector3 scl)
	{
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				m_HitObjects[i].SetScl(scl);
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				m_HitDynaObjects[i].SetScl(scl);
			}
		}
	}
	/// <summary>
	/// 反転設定
	/// </summary>
	public virtual void	SetReverse(string key, bool sw)
	{
		// Matching here compares GetNameHash() to the hash directly, rather than going through
		// Equal as the other named overloads do.
		int nameHash = key.GetHashCode();

		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				if(m_HitObjects[i].GetNameHash() == nameHash)
				{ // 名前指定
					m_HitObjects[i].SetReverse(sw);
				}
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				if(m_HitDynaObjects[i].GetNameHash() == nameHash)
				{ // 名前指定
					m_HitDynaObjects[i].SetReverse(sw);
				}
			}
		}
	}
	/// <summary>
	/// 反転設定
	/// </summary>
	public virtual void	SetReverse(bool sw)
	{
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				m_HitObjects[i].SetReverse(sw);
			}
		}
		
		if(m_HitDynaObjects != null)
		{
			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				m_HitDynaObjects[i].SetReverse(sw);
			}
		}
	}

	/// <summary>
	/// 判定オブジェクト取得
	/// </summary>
	public virtual sysHitObject GetHitObject(string name)
	{
		// Searches only the static array and returns the first match; GetDynaHitObject covers the
		// dynamic array. The name is hashed only when that array exists, so a null array returns
		// null before the name is touched.
		if(m_HitObjects != null)
		{
			int nameHash = name.GetHashCode();

			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				if(m_HitObjects[i].Equal(nameHash))
				{
					return m_HitObjects[i];
				}
			}
		}
		return null;
	}
	/// <summary>
	/// 判定オブジェクト取得 [型指定]
	/// </summary>
	public virtual T GetHitObject<T>(string name) where T : sysHitObject
	{
		if(m_HitObjects != null)
		{
			int nameHash = name.GetHashCode();

			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				// The as-cast yields null for elements of other types, so those are skipped. The
				// first element that is a T and matches the name wins.
				T hit = m_HitObjects[i] as T;
				if(hit != null && hit.Equal(nameHash))
				{
					return hit;
				}
			}
		}
		return null;
	}
	/// <summary>
	/// 判定オブジェクト取得 [型指定]
	/// </summary>
	public virtual T[] GetHitObjects<T>(string name) where T : sysHitObject
	{
		List<T>	resMater = new List<T>();
		
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				T hit = m_HitObjects[i] as T;
				// Matches by substring through GetName().IndexOf, which uses the current culture,
				// rather than by hash. For example, "arm" matches both "arm_L" and "farm". The
				// result is never null: with no static array or no match, it is an empty array.
				if(hit != null && hit.GetName().IndexOf(name) != -1)
				{
					resMater.Add(hit);
				}
			}
		}

		return resMater.ToArray();
	}
	/// <summary>
	/// 判定オブジェクト取得 [型指定]
	/// </summary>
	public virtual T[] GetHitObjects<T>(Func<sysHitObject, bool> compare) where T : sysHitObject
	{
		List<T>	resMater = new List<T>();
		
		if(m_HitObjects != null)
		{
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				T hit = m_HitObjects[i] as T;
				// compare receives only elements that already passed the T cast, and the result
				// keeps their array order.
				if(hit != null && compare(hit))
				{
					resMater.Add(hit);
				}
			}
		}
		
		return resMater.ToArray();
	}
	/// <summary>
	/// 判定オブジェクト取得(動的オブジェクト)
	/// </summary>
	public virtual sysHitObject GetDynaHitObject(string name)
	{
		// Searches the dynamic array only and returns its first hash match, or null.
		if(m_HitDynaObjects != null)
		{
			int nameHash = name.GetHashCode();

			for(int i = 0; i < m_HitDynaObjects.Length; i++)
			{
				if(m_HitDynaObjects[i].Equal(nameHash))
				{
					return m_HitDynaObjects[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// 判定触れ
	/// </summary>
	public virtual bool	IsTouch(string name, Ray ray)
	{
		// Returns the HitCheck result of the first static hit that matches the name. Later matches
		// are not consulted, and the result is false when nothing matches or the array is null.
		if(m_HitObjects != null)
		{
			int nameHash = name.GetHashCode();
			
			for(int i = 0; i < m_HitObjects.Length; i++)
			{
				if(m_HitObjects[i].Equal(nameHash))
				{
					return m_HitObjects[i].HitCheck(ray);
				}
			}
		}
		return false;
	}

	/// <summary>
	/// クラスキー
	/// </summary>
	public override string GetClassKey()
	{
		// Subclasses override this to return their own key, such as "Hit+AABB".
		return "Hit";
	}

	/// <summary>
	/// 出力
	/// </summary>
	/// <returns>The export.</returns>
	public override sysJson Export()
	{
		// Adds nothing of its own; subclasses call this and then append their "obj" field to the
		// returned json.
		return base.Export();
	}

	/// <summary>
	/// 読込
	/// </summary>
	public override bool Import(IDictionary json)
	{
		// Returns false as soon as the base import fails. Subclasses check this result before
		// reading their "obj" entries.
		if(base.Import(json) == false)
		{
			return false;
		}

		return true;
	}

}
