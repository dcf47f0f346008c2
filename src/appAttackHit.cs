/*
 * Holds the hit volumes for one attack and the results of checking one of them against the hit
 * controller. Add builds the volume set. Activate chooses the active volume, by name or the first
 * in the set, keeps a typed reference to it and picks a targeting mode from its user data. When
 * the SetEnable flag is on, each Update asks that volume's controller for collisions and stores
 * them in a four-slot result array. Calc moves the volume before the check. The GetResult,
 * GetResultNear, GetResultFar and IsResult queries read only the first m_ResultNum entries. They
 * skip targets that are dead, and some skip targets on the side opposite the given facing.
 */
using System;

using UnityEngine;

/// <summary>
/// 攻撃判定専用管理クラス
/// </summary>
public class appAttackHit
{
	#region Enum

	/// <summary>
	/// ターゲット参照Ai
	/// </summary>
	public enum Ai
	{
		/// <summary>
		/// The mode is set by Activate through GetAi. Only the GetResultAi overloads that take a
		/// position use it.
		/// </summary>
		DEFAULT,			// いずれかの対象
		AIM_FAR,			// 遠い対象
		AIM_FARWEAK			// 遠い対象(指定弱点を優先)
	}
	#endregion

	#region Variable
	// 有効
	private bool	        m_Enabled;

	// Ai
	private Ai				m_Ai;

	// 判定
	private sysHitObject[]	m_Hits;

	// 現在の判定対象
	private sysHitObject	m_Hit;

	// 解析済み当たり判定
	private sysHitObjectAABB			m_HitAABB;
	/// <summary>
	/// These three hold casts of m_Hit, and each is non-null only when m_Hit is of that type.
	/// Update and the range queries test them in the order AABB, OBB, Sphere. An active volume of
	/// none of these types produces no results.
	/// </summary>
	private sysHitObjectOBB				m_HitOBB;
	private sysHitObjectSphere2D		m_HitSphere;

	// 判定結果
	private int				m_ResultNum;
	/// <summary>
	/// The result array has a fixed capacity of 4. Only the first m_ResultNum entries come from the
	/// latest check; later slots can hold entries from earlier checks.
	/// </summary>
	private sysHitController.Result[]	m_Results	= new sysHitController.Result[4];

	// 当たり判定
	public sysHitObject[]	hits		{ get { return m_Hits; } }
	/// <summary>
	/// This is the active volume chosen by Activate, or null after Disactivate.
	/// </summary>
	public sysHitObject		current		{ get { return m_Hit; } }
	#endregion

	#region Setup
	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		// Only the enable flag is cleared here; the volume set and the active volume are kept.
		m_Enabled		= false;
	}

	/// <summary>
	/// 解放
	/// </summary>
	public void Release()
	{
		if (m_Hits != null)
		{
		    for (int i = 0; i < m_Hits.Length; ++i)
			{
		        if (m_Hits[i] != null)
				{
		            m_Hits[i].SetEnable(false);
		        }
		    }
		}

	    // Each volume is disabled and the set is dropped. m_Hit and the typed references are
	    // cleared only by Disactivate.
	    m_Hits = null;
	}
	#endregion

	#region Update
	/// <summary>
	/// 更新処理
	/// </summary>
	public void Update()
	{
		// 判定を更新する
		m_ResultNum = 0;

		// 有効
		if (m_Hit != null && m_Enabled)
		{
			// 当たり判定を更新する
		    if (m_HitAABB != null)
			{
		        // m_ResultNum is reset to 0 first. A disabled instance, or one with no active
		        // volume, reports no results, and older entries are ignored.
		        m_ResultNum = m_HitAABB.hitController.HitChecks(m_HitAABB, ref m_Results);
		    }
			else if (m_HitOBB != null)
			{
		        m_ResultNum = m_HitOBB.hitController.HitChecks(m_HitOBB, ref m_Results);
		    }
			else if (m_HitSphere != null)
			{
				m_ResultNum = m_HitSphere.hitController.HitChecks(m_HitSphere, ref m_Results);
			}
		}
	}

	/// <summary>
	/// 当たり判定情報の再計算を行う
	/// </summary>
	public void Calc(Vector3 pos)
	{
		// Volumes marked static are not moved by this overload.
		if (m_Hit != null && !m_Hit.isStatic)
		{
			m_Hit.Update(pos);
		}
	}
	
	/// <summary>
	/// 当たり判定情報の再計算を行う
	/// </summary>
	public void Calc(Vector3 pos, Vector3 scl, bool force)
	{
		if (m_Hit != null)
		{
			sysHitObject hit = m_Hit;
			if (force)
			{
				// force temporarily clears isStatic so that Refresh and Update apply even to a
				// static volume, then restores the flag.
				bool isStatic	= hit.isStatic;
			
				hit.isStatic	= false;
				
				hit.Refresh();
				hit.Update(pos, scl);

				hit.isStatic	= isStatic;
			}
			else if (!hit.isStatic)
			{
				hit.Update(pos, scl);
			}
		}
	}
	
	/// <summary>
	/// 当たり判定情報の再計算を行う
	/// </summary>
	public virtual void Calc(Transform transform, bool force)
	{
		if (m_Hit != null)
		{
			sysHitObject hit = m_Hit;
			if (force)
			{
				bool isStatic	= hit.isStatic;
			
				hit.isStatic	= false;

				// This overload passes position and rotation instead of scale, and it skips
				// Refresh even when forced.
				hit.Update(transform.position, transform.rotation);

				hit.isStatic	= isStatic;
			}
			else if (!hit.isStatic)
			{
				hit.Update(transform.position, transform.rotation);
			}
		}
	}
	
	/// <summary>
	/// 判定結果リストを取りAIに適切な強さのモノ1つを選んで返す
	/// </summary>
	public sysHitController.Result GetResultAi()
	{
		// This overload ignores m_Ai and returns the first live result.
		return GetResult();
	}
	
	/// <summary>
	/// 判定結果リストを取りAIに適切な強さのモノ1つを選んで返す
	/// </summary>
	public sysHitController.Result GetResultAi(Vector3 pos)
	{
		// AIM_FAR picks the farthest live result. AIM_FARWEAK does the same but returns a
		// weak-point result first. DEFAULT takes the first live result.
		if (m_Ai == Ai.AIM_FAR)
		{
			return GetResultFar(false, pos);
		}
		else if (m_Ai == Ai.AIM_FARWEAK)
		{
			return GetResultFar(true, pos);
		}

		return GetResult();
	}
	
	/// <summary>
	/// 判定結果リストを取りAIに適切な強さのモノ1つを選んで返す
	/// </summary>
	public sysHitController.Result GetResultAi(Vector3 pos, bool dispDirRight)
	{
		if (m_Ai == Ai.AIM_FAR)
		{
			return GetResultFar(false, pos, dispDirRight);
		}
		else if (m_Ai == Ai.AIM_FARWEAK)
		{
			return GetResultFar(true, pos, dispDirRight);
		}
		
		return GetResult(pos, dispDirRight);
	}

	/// <summary>
	/// AI指定を返す
	/// </summary>
	private Ai GetAi(sysHitObject hitObject)
	{
		// Example: LONG range with BOW or CANNON gives AIM_FARWEAK, and LONG with any other weapon
		// gives AIM_FAR. Other ranges, or no work data, give DEFAULT.
		appObject.AttackHitWork work = hitObject.GetUserObject<appObject.AttackHitWork>();
		if (work == null)
		{
			return Ai.DEFAULT;
		}
		
		if (work.rangeType == appCommonParam.RangeType.LONG)
		{
			if (work.weaponType == appCommonParam.WeaponType.BOW || 
			    work.weaponType == appCommonParam.WeaponType.CANNON)
			{
				return Ai.AIM_FARWEAK;
			}
			
			return Ai.AIM_FAR;
		}
		
		return Ai.DEFAULT;
	}
	#endregion

	#region Main
	/// <summary>
	/// アニメーション名から当たり判定を取り出す
	/// </summary>
	public sysHitObject GetHitObject(string name)
	{
		if (m_Hits != null)
		{
			// Volumes are matched on the hash of the name only, and the first match in array order
			// wins.
			int hashCode = name.GetHashCode();
			for (int i = 0; i < m_Hits.Length; i++)
			{
				if (m_Hits[i].GetNameHash() == hashCode)
				{
					return m_Hits[i];
				}
			}
		}
	    return null;
	}
	
	/// <summary>
	/// 当たり判定を起動する
	/// </summary>
	public void Activate(string name)
	{
		// 名前キーの違いがあったら書き換える
		if (m_Hit == null || m_Hit.GetName() != name)
		{
			// 既存判定を消しておく
			Disactivate();

			// 当たり判定が存在していなかったら終わる
			if (m_Hits == null)
			{
				// This point is reached only when the name differs from the active one. Calling
				// with the current name leaves that volume enabled and m_Ai unchanged.
				return;
			}

			// 対象判定を再設定して有効化する
			sysHitObject hit = GetHitObject(name);
			// An unknown name leaves no active volume, because Disactivate has already cleared it.
			if (hit != null)
			{
				m_Hit			= hit;
				
				m_HitAABB		= hit as sysHitObjectAABB;
				m_HitOBB		= hit as sysHitObjectOBB;
				m_HitSphere		= hit as sysHitObjectSphere2D;
			}

			// 必要なら判定を有効化する
			if (m_Hit != null)
			{
				m_Hit.SetEnable(true);

				// AI設定を更新する
				m_Ai			= GetAi(m_Hit);
			}
		}
	}
	
	/// <summary>
	/// 当たり判定を起動する
	/// </summary>
	public void Activate()
	{
		// 既存判定を消しておく
		Disactivate();
		
		// 当たり判定が存在していなかったら終わる
		if (m_Hits == null)
		{
			return;
		}

		// 対象判定を再設定して有効化する
		m_Hit			= m_Hits[0];
		
		// Unlike Activate(name), this always takes the first volume added, even when it is already
		// active.
		m_HitAABB		= m_Hit as sysHitObjectAABB;
		m_HitOBB		= m_Hit as sysHitObjectOBB;
		m_HitSphere		= m_Hit as sysHitObjectSphere2D;

		// 必要なら判定を有効化する
		if (m_Hit != null)
		{
			// This enables the volume itself. It is separate from m_Enabled, and both must be on
			// for Update to report results.
			m_Hit.SetEnable(true);

			// AI設定を更新する
			m_Ai			= GetAi(m_Hit);
		}
	}

	/// <summary>
	/// 当たり判定を無効化する
	/// </summary>
	public void Disactivate()
	{
		// 判定を消しておく
        if (m_Hit != null)
		{
            // Resetting the count means every result query returns nothing until the next Update.
            m_Hit.SetEnable(false);
        }
	    m_Hit       = null;

        m_HitAABB   = null;
        m_HitOBB    = null;
        m_HitSphere = null;

		// 判定結果を削除
	    m_ResultNum = 0;
	}
	
	/// <summary>
	/// 当たり判定を追加する
	/// </summary>
	public void Add(sysHitObject[] hits)
	{
		// 判定をそのまま使う
		if (m_Hits == null)
		{
			// The first call keeps the caller's array itself. Later calls go through Array.Resize,
			// which copies into a new array. For example, 2 existing volumes plus 3 added give
			// length 5, with the new ones at indices 2 to 4.
			m_Hits = hits;
		}
		else
		{
			// 判定の数を取得して伸ばす
			int hitNumMax = m_Hits.Length;

			// 判定数を伸ばしておく
			Array.Resize(ref m_Hits, hitNumMax + hits.Length);

			// 追加する
			for (int i = 0; i < hits.Length; i++)
			{
				m_Hits[hitNumMax++] = hits[i];
			}
		}
	}

	/// <summary>
	/// 当たり判定を追加する
	/// </summary>
	public void Add(sysHitObject hit)
	{
		// 判定をそのまま使う
		if (m_Hits == null)
		{
			// Each single add grows the array by exactly one slot.
			m_Hits = new sysHitObject[]{ hit };
		}
		else
		{
			// 判定の数を取得して伸ばす
			int hitNumMax = m_Hits.Length;

			// 判定数を伸ばしておく
			Array.Resize(ref m_Hits, hitNumMax + 1);
			
			// 追加する
			m_Hits[hitNumMax++] = hit;
		}
	}
	
	/// <summary>
	/// 起動最中かフラグを作る
	/// </summary>
	public void SetEnable(bool sw)
	{
		// This flag only gates Update; no volume is enabled or disabled here.
		m_Enabled		= sw;
	}
	
	/// <summary>
	/// 全判定を有効化する
	/// </summary>
	public void SetHitEnableAll(bool sw)
	{
	    if (m_Hits != null)
		{
	        for (int i = 0; i < m_Hits.Length; i++)
			{
	            // Every volume in the set is switched, including inactive ones. SetHitEnable below
	            // switches only the active volume.
	            m_Hits[i].SetEnable(sw);
	        }
	    }
	}

	/// <summary>
	/// 判定を有効化する
	/// </summary>
	public void SetHitEnable(bool sw)
	{
		if (m_Hit != null)
		{
		    m_Hit.SetEnable(sw);
		}
	}
	
	/// <summary>
	/// 当たり判定の回転を設定する
	/// </summary>
	public void SetRot(float x, float y, float z)
	{
		// Only OBB volumes are rotated; other types are skipped. This loop requires a volume set
		// to have been added.
		for (int i = 0; i < m_Hits.Length; i++)
		{
            sysHitObjectOBB hit = m_Hits[i] as sysHitObjectOBB;
            if (hit != null)
			{
				hit.SetRot(x, y, z);
			}
		}
	}

	/// <summary>
	/// 当たり判定の回転を設定する
	/// </summary>
	public void SetRot(Vector3 rot)
	{
		SetRot(rot.x, rot.y, rot.z);
	}
	
	/// <summary>
	/// 当たり判定のサイズを設定する
	/// </summary>
	public void SetRadius(float radius)
	{
		for (int i = 0; i < m_Hits.Length; i++)
		{
            sysHitObjectSphere2D hit = m_Hits[i] as sysHitObjectSphere2D;
            if (hit != null)
			{
				// Only spheres take a radius; box volumes are sized through SetSize.
				hit.SetRadius(radius);
			}
        }
	}

	/// <summary>
	/// 当たり判定のサイズを設定する
	/// </summary>
	public void SetSize(Vector3 size)
	{
		for (int i = 0; i < m_Hits.Length; i++)
		{
            sysHitObjectAABB hitAABB = m_Hits[i] as sysHitObjectAABB;
            if (hitAABB != null)
			{
				// AABB and OBB volumes take the size, and spheres are left unchanged.
				hitAABB.SetSize(size);
                continue;
            }

			sysHitObjectOBB hitOBB = m_Hits[i] as sysHitObjectOBB;
			if (hitOBB != null)
			{
				hitOBB.SetSize(size);
				continue;
			}
		}
	}

	/// <summary>
	/// 当たり判定の座標を設定する
	/// </summary>
	public void SetOffset(Vector3 offset)
	{
		if (m_Hits != null)
		{
		    for (int i = 0; i < m_Hits.Length; i++)
			{
		        // The same offset goes to every volume, not only the active one.
		        m_Hits[i].SetOffset(offset);
		    }
		}
	}
	
	/// <summary>
	/// 当たり判定のカテゴリビットを設定する
	/// </summary>
	public void SetCategory(sysHitObject.Category category)
	{
		if (m_Hits != null)
		{
		    for (int i = 0; i < m_Hits.Length; i++)
			{
		        m_Hits[i].SetCategory(category);
		    }
		}
	}
	
	/// <summary>
	/// 当たり判定のカテゴリマスクビットをクリアする
	/// </summary>
	public void ClearMask()
	{
		if (m_Hits != null)
		{
		    for (int i = 0; i < m_Hits.Length; i++)
			{
		        // ClearMask followed by AddMask rebuilds the mask on every volume; AddMask on its
		        // own adds to the existing mask.
		        m_Hits[i].ClearMask();
		    }
		}
	}
	
	/// <summary>
	/// 当たり判定のカテゴリマスクビットを設定する
	/// </summary>
	public void AddMask(sysHitObject.Category category)
	{
		if (m_Hits != null)
		{
		    for (int i = 0; i < m_Hits.Length; i++)
			{
		        m_Hits[i].AddMask(category);
		    }
		}
	}

	public void AddMask(sysHitObject.Category[] categorys)
	{
		if (m_Hits != null)
		{
		    for (int i = 0; i < m_Hits.Length; i++)
			{
		        m_Hits[i].AddMask(categorys);
		    }
		}
	}
	
	/// <summary>
	/// 判定範囲を取得
	/// </summary>
	public Vector3 GetRange(string name, Vector3 pos, bool isRight)
	{
		// The types are compared exactly, so a subclass of these volume types matches none of the
		// branches. Example: facing right on an AABB sets pos.x to max.x, while a sphere adds its
		// radius to pos.x. y and z pass through unchanged.
		sysHitObject hit = GetHitObject(name);
		if (hit != null)
		{
			// AABB
			if(hit.GetType() == typeof(sysHitObjectAABB))
			{
				sysHitObjectAABB _aabb = hit as sysHitObjectAABB;
				if(isRight)
				{
				    pos.x = _aabb.max.x;
				}
				else
				{
				    pos.x = _aabb.min.x;
				}
			}
			
			// OBB
			if(hit.GetType() == typeof(sysHitObjectOBB))
			{
				sysHitObjectOBB _obb = hit as sysHitObjectOBB;
				if(isRight)
				{
				    pos.x = _obb.max.x;
				}
				else
				{
				    pos.x = _obb.min.x;
				}
			}
			
			// Sphere
			if(hit.GetType() == typeof(sysHitObjectSphere2D))
			{
				sysHitObjectSphere2D _sphere = hit as sysHitObjectSphere2D;
				if(isRight)
				{
				    pos.x += _sphere.GetRadius();
				}
				else
				{
				    pos.x -= _sphere.GetRadius();
				}
			}
		}
		
		return pos;
	}
	
	/// <summary>
	/// 判定範囲を取得
	/// </summary>
	public Vector3 GetSize(string name)
	{
		sysHitObject hit = GetHitObject(name);
		if (hit != null)
		{
			// AABB
			if(hit.GetType() == typeof(sysHitObjectAABB))
			{
				sysHitObjectAABB _aabb = hit as sysHitObjectAABB;
				// Half extents are returned. An AABB from (0,0,0) to (2,4,6) gives (1,2,3). A
				// sphere gives its radius on every axis, and no match gives zero.
				return new Vector3(_aabb.max.x - _aabb.min.x, _aabb.max.y - _aabb.min.y, _aabb.max.z - _aabb.min.z) * 0.5f;
			}
			
			// OBB
			if(hit.GetType() == typeof(sysHitObjectOBB))
			{
				sysHitObjectOBB _obb = hit as sysHitObjectOBB;
				return new Vector3(_obb.max.x - _obb.min.x, _obb.max.y - _obb.min.y, _obb.max.z - _obb.min.z) * 0.5f;
			}
			
			// Sphere
			if(hit.GetType() == typeof(sysHitObjectSphere2D))
			{
				sysHitObjectSphere2D _sphere = hit as sysHitObjectSphere2D;
				return new Vector3(_sphere.GetRadius(), _sphere.GetRadius(), _sphere.GetRadius());
			}
		}
		
		return Vector3.zero;
	}
	
	/// <summary>
	/// 判定範囲を取得
	/// </summary>
	public Rect GetRect()
	{
		Rect rect = new Rect();
		if(m_Hit != null)
		{
			// AABB
			if(m_HitAABB != null)
			{
				// For the sphere branch, width and height are the radius, not the diameter.
				rect.position = m_HitAABB.GetPos();
				rect.size = m_HitAABB.GetSize();
			}
			
			// OBB
			else if(m_HitOBB != null)
			{
				rect.position = m_HitOBB.GetPos();
				rect.size = m_HitOBB.GetSize();
			}
			
			// Sphere
			else if(m_HitSphere != null)
			{
				rect.position = m_HitSphere.GetPos();
				float radius = m_HitSphere.GetRadius();
				rect.height = radius;
				rect.width = radius;
			}
		}
		
		return rect;
	}
	
	/// <summary>
	/// 判定範囲を取得
	/// </summary>
	public Vector3 GetRange(Vector3 pos, bool isRight)
	{
		if (m_Hit != null)
		{
			// AABB
			if(m_HitAABB != null)
			{
				if(isRight)
				{
				    // This works like the name-based GetRange but reads the active volume through
				    // its cached typed reference.
				    pos.x = m_HitAABB.max.x;
				}
				else
				{
				    pos.x = m_HitAABB.min.x;
				}
			}
			
			// OBB
			else if(m_HitOBB != null)
			{
				if(isRight)
				{
				    pos.x = m_HitOBB.max.x;
				}
				else
				{
				    pos.x = m_HitOBB.min.x;
				}
			}

			// Sphere
			else if(m_HitSphere != null)
			{
				if(isRight)
				{
				    pos.x += m_HitSphere.GetRadius();
				}
				else
				{
				    pos.x -= m_HitSphere.GetRadius();
				}
			}
		}
		
		return pos;
	}

	/// <summary>
	/// 判定範囲を取得
	/// </summary>
	public Vector3 GetRange(bool isRight)
	{
		Vector3 pos = Vector3.zero;
		if (m_Hit != null)
		{
			// AABB
			if(m_HitAABB != null)
			{
				// The result starts from the volume's position, and only x is replaced by the edge
				// on the facing side.
				pos = m_HitAABB.GetPos();
				
				if(isRight)
				{
				    pos.x = m_HitAABB.max.x;
				}
				else
				{
				    pos.x = m_HitAABB.min.x;
				}
			}
			
			// OBB
			else if(m_HitOBB != null)
			{
				pos = m_HitOBB.GetPos();
				
				if(isRight)
				{
				    pos.x = m_HitOBB.max.x;
				}
				else
				{
				    pos.x = m_HitOBB.min.x;
				}
			}

			// Sphere
			else if(m_HitSphere != null)
			{
				pos = m_HitSphere.GetPos();
				
				if(isRight)
				{
				    pos.x += m_HitSphere.GetRadius();
				}
				else
				{
				    pos.x -= m_HitSphere.GetRadius();
				}
			}
		}
		
		return pos;
	}
	
	/// <summary>
	/// 判定結果数を返す
	/// </summary>
	public int GetResultNum()
	{
		return m_ResultNum;
	}

	/// <summary>
	/// 判定結果を返す
	/// </summary>
	public sysHitController.Result GetResult(int index)
	{
		// Callers must keep index below GetResultNum; entries past it are left over from earlier
		// checks.
		return m_Results[index];
	}

	/// <summary>
	/// 判定結果を返す
	/// </summary>
	public sysHitController.Result[] GetResults()
	{
		// This returns the internal array itself, and only its first GetResultNum entries are
		// current.
		return m_Results;
	}

	/// <summary>
	/// 判定結果リストを取りtargetが含まれていたら返す
	/// </summary>
	public sysHitController.Result GetResult(sysHitObject target)
	{
        // This matches on the hit volume reference, not on its owner, and the target must also be
        // alive.
        for (int i = 0; i < m_ResultNum; i++)
		{
            // 当たり判定が無かったら次
            sysHitObject hit = m_Results[i].obj;
            if (hit == null)
			{
				continue;
			}

            // 該当のものがあったら返す
            if (hit == target && appObjectUtil.IsAlive(hit))
			{
                return m_Results[i];
            }
        }
		
        return null;
	}
	
	/// <summary>
	/// 判定結果リストを取り一番最初のモノ(死亡していたらはじく)を返す
	/// </summary>
	public sysHitController.Result GetResult()
	{
        for (int i = 0; i < m_ResultNum; i++)
		{
            // 当たり判定が無かったら次
            sysHitObject hit = m_Results[i].obj;
            if (hit != null)
			{
				// エレメントが無かったら次
				appObjectElement elem = hit.GetElement() as appObjectElement;
				// Liveness comes from the volume's appObjectElement, and the first live entry in
				// the order HitChecks filled is returned.
				if (elem != null && elem.isAlive)
				{
					// 一番最初のモノを返す
					return m_Results[i];
				}
			}
        }

        return null;
	}
	
	/// <summary>
	/// 判定結果リストを取り一番最初のモノ(死亡していたらはじく)を返す
	/// </summary>
	public sysHitController.Result GetResult(Vector3 pos, bool dispDirRight)
	{
        for (int i = 0; i < m_ResultNum; i++)
		{
            // 当たり判定が無かったら次
            sysHitObject hit = m_Results[i].obj;
            if (hit != null)
			{
				// エレメントが無かったら次
				appObjectElement elem = hit.GetElement() as appObjectElement;
				if (elem != null && elem.isAlive)
				{
					// 向きと距離を見る
					if(dispDirRight)
					{
						// 右を向いているときは自分より右
						if(pos.x <= elem.GetPos().x)
						{
							// 一番最初のモノを返す
							return m_Results[i];
						}
					}
					else
					{
						// 左を向いているときは自分より左
						if(pos.x >= elem.GetPos().x)
						{
							// 一番最初のモノを返す
							return m_Results[i];
						}
					}
				}
			}
        }

        return null;
	}
	
	/// <summary>
	/// 最も近い判定先を見つける
	/// </summary>
	public sysHitController.Result GetResultNear(Vector3 pos)
	{
		sysHitController.Result resultLast	= null;
		float sqrDistLast					= float.MaxValue;
        for (int i = 0; i < m_ResultNum; i++)
		{
            // 当たり判定が無かったら次
            sysHitObject hit = m_Results[i].obj;
            if (hit != null)
			{
				// エレメントが無かったら次
				appObjectElement elem = hit.GetElement() as appObjectElement;
				if (elem != null && elem.isAlive)
				{
					// 距離
					Vector3 distwk			= pos - elem.GetPos();
					// Scaling by 0.01 keeps the ordering. Because the comparison is strict, a tie
					// keeps the earlier entry.
					float sqrDist			= distwk.sqrMagnitude * 0.01f;

					// より近ければ
					if (sqrDist < sqrDistLast)
					{
						// 更新する
						sqrDistLast			= sqrDist;
						resultLast			= m_Results[i];
					}
				}
			}
        }

        return resultLast;
	}
	
	/// <summary>
	/// 最も近い判定先を見つける
	/// </summary>
	public sysHitController.Result GetResultNear(Vector3 pos, bool dispDirRight)
	{
		sysHitController.Result resultLast	= null;
		float sqrDistLast					= float.MaxValue;
        for (int i = 0; i < m_ResultNum; i++)
		{
            // 当たり判定が無かったら次
            sysHitObject hit = m_Results[i].obj;
            if (hit != null)
			{
				// エレメントが無かったら次
				appObjectElement elem = hit.GetElement() as appObjectElement;
				if (elem != null && elem.isAlive)
				{
					// 向きと距離を見る
					if(dispDirRight)
					{
						// 右を向いているときは自分より右
						if(pos.x <= elem.GetPos().x)
						{
							// 距離
							Vector3 distwk			= pos - elem.GetPos();
							float sqrDist			= distwk.sqrMagnitude * 0.01f;
				
							// より近ければ
							if (sqrDist < sqrDistLast)
							{
								// 更新する
								sqrDistLast			= sqrDist;
								resultLast			= m_Results[i];
							}
						}
					}
					else
					{
						// 左を向いているときは自分より左
						if(pos.x >= elem.GetPos().x)
						{
							// 距離
							Vector3 distwk			= pos - elem.GetPos();
							float sqrDist			= distwk.sqrMagnitude * 0.01f;
				
							// より近ければ
							if (sqrDist < sqrDistLast)
							{
								// 更新する
								sqrDistLast			= sqrDist;
								resultLast			= m_Results[i];
							}
						}
					}
				}
			}
        }

        return resultLast;
	}
	
	/// <summary>
	/// 最も遠い判定先を見つける
	/// </summary>
	public sysHitController.Result GetResultFar(bool priWeak, Vector3 pos)
	{
		sysHitController.Result resultLast	= null;
		// Starting at float.MinValue makes the first live candidate always taken.
		float sqrDistLast					= float.MinValue;
        for (int i = 0; i < m_ResultNum; i++)
		{
            // 当たり判定が無かったら次
            sysHitObject hit = m_Results[i].obj;
            if (hit != null)
			{
				// エレメントが無かったら次
				appObjectElement elem = hit.GetElement() as appObjectElement;
				if (elem != null && elem.isAlive)
				{
					// 指定の弱点があったらそいつを返す
					if (priWeak && hit.GetUserData().IndexOf("weak") != -1)
					{
						return m_Results[i];
					}

					// 距離
					Vector3 distwk			= pos - elem.GetPos();
					float sqrDist			= distwk.sqrMagnitude * 0.01f;

					// より遠ければ
					if (sqrDist > sqrDistLast)
					{
						// 更新する
						sqrDistLast			= sqrDist;
						resultLast			= m_Results[i];
					}
				}
			}
        }

        return resultLast;
	}
	
	/// <summary>
	/// 最も遠い判定先を見つける
	/// </summary>
	public sysHitController.Result GetResultFar(bool priWeak, Vector3 pos, bool dispDirRight)
	{
		sysHitController.Result resultLast	= null;
		float sqrDistLast					= float.MinValue;
        for (int i = 0; i < m_ResultNum; i++)
		{
            // 当たり判定が無かったら次
            sysHitObject hit = m_Results[i].obj;
            if (hit != null)
			{
				// エレメントが無かったら次
				appObjectElement elem = hit.GetElement() as appObjectElement;
				if (elem != null && elem.isAlive)
				{
					// 指定の弱点があったらそいつを返す
					if (priWeak && appObjectUtil.IsWeak(m_Results[i]))
					{
						return m_Results[i];
					}
					
					if(dispDirRight)
					{
						// 右を向いているときは自分より右
						if(pos.x <= elem.GetPos().x)
						{
							// 距離
							Vector3 distwk			= pos - elem.GetPos();
							float sqrDist			= distwk.sqrMagnitude * 0.01f;
				
							// より遠ければ
							if (sqrDist > sqrDistLast)
							{
								// 更新する
								sqrDistLast			= sqrDist;
								resultLast			= m_Results[i];
							}
						}
					}
					else
					{
						// 左を向いているときは自分より左
						if(pos.x >= elem.GetPos().x)
						{
							// 距離
							Vector3 distwk			= pos - elem.GetPos();
							float sqrDist			= distwk.sqrMagnitude * 0.01f;
				
							// より遠ければ
							if (sqrDist > sqrDistLast)
							{
								// 更新する
								sqrDistLast			= sqrDist;
								resultLast			= m_Results[i];
							}
						}
					}
				}
			}
        }

        return resultLast;
	}
	
	/// <summary>
	/// 判定結果リストを取り指定の当たり判定が含まれていたらtrue
	/// </summary>
	public bool IsResult(sysHitObject target)
	{
        for (int i = 0; i < m_ResultNum; i++)
		{
            // 当たり判定が無かったら次
            sysHitObject hit = m_Results[i].obj;
            if (hit == null)
			{
				continue;
			}

            // 該当のものがあったら返す
            if (hit == target && appObjectUtil.IsAlive(hit))
			{
                return true;
            }
        }
		
        return false;
	}
	
	/// <summary>
	/// 判定結果リストを取りどんな種類かに関わらずそれたらtrue
	/// </summary>
	public bool IsResult()
	{
        // Param.Update uses this as its gate before sending damage. Liveness here goes through
        // appObjectUtil.IsAlive, not through the element.
        for (int i = 0; i < m_ResultNum; i++)
		{
            // 当たり判定が無かったら次
            sysHitObject hit = m_Results[i].obj;
            if (hit == null)
			{
				continue;
			}

            // 該当のものがあったら返す
            if (appObjectUtil.IsAlive(hit))
			{
                return true;
            }
		}

		return false;
	}

	/// <summary>
	/// 判定結果リストを取りどんな種類かに関わらずそれたらtrue
	/// </summary>
	public bool IsResult(Vector3 pos, bool dispDirRight)
	{
        for (int i = 0; i < m_ResultNum; i++)
		{
            // 当たり判定が無かったら次
            sysHitObject hit = m_Results[i].obj;
            if (hit == null)
			{
				continue;
			}

            // 該当のものがあったら返す
            appObjectElement elem = hit.GetElement<appObjectElement>();
			// The side test is the same as in GetResult(pos, dispDirRight): an equal x counts as
			// in front for either facing.
			if (elem != null && elem.isAlive)
			{
				// 向きと距離を見る
				if(dispDirRight)
				{
					// 右を向いているときは自分より右
					if(pos.x <= elem.GetPos().x)
					{
						return true;
					}
				}
				else
				{
					// 左を向いているときは自分より左
					if(pos.x >= elem.GetPos().x)
					{
						return true;
					}
				}
			}
		}

		return false;
	}
	#endregion
}
