/*
 * Holds the hit objects of one damage source and switches, moves and filters them as a group. An
 * enabled flag and an ignore flag combine, so hits are active only when enabled and not ignored,
 * and SetIgnore reapplies the stored enabled state. Calc moves the hits to a pose, and Remove
 * disables and drops all of them.
 */
using UnityEngine;
using System;

public class appDamageHit
{
	/// <summary>
	/// While true, SetEnable turns every hit off but still records the requested state in
	/// m_Enabled.
	/// </summary>
	private bool m_Ignore;
	private bool m_Enabled;
	private sysHitObject[] m_Hits;

	public appDamageHit()
	{
		
	}
	
	public sysHitObject[] hits
	{
		get { return m_Hits; }
	}

	public void Initialize()
	{
		m_Enabled = false;
	}

	public void Release()
	{
		Remove();
	}

	public void Update()
	{
	}

	/// <summary>
	/// With force set, static hits are moved too: isStatic is cleared for the Update call and then
	/// restored, so the static flag survives the move.
	/// </summary>
	public void Calc( Vector3 pos, Quaternion quat, bool force )
	{
		if( m_Hits != null )
		{
			for( int i = 0; i < m_Hits.Length; i++ )
			{
				sysHitObject hit = m_Hits[i];

				if( force )
				{
					bool bk = hit.isStatic;
					hit.isStatic = false;
					hit.Update( pos, quat );
					hit.isStatic = bk;
				}
				else
				{
					if( !hit.isStatic )
					{
						hit.Update( pos, quat );
					}
				}
			}
		}
	}

	public virtual void Calc( Transform transform, bool force )
	{
		if( m_Hits != null )
		{
			for( int i = 0; i < m_Hits.Length; i++ )
			{
				sysHitObject hit = m_Hits[i];

				if( force )
				{
					bool bk = hit.isStatic;
					hit.isStatic = false;
					hit.Update( transform.position, transform.rotation );
					hit.isStatic = bk;
				}
				else
				{
					if( !hit.isStatic )
					{
						hit.Update( transform.position, transform.rotation );
					}
				}
			}
		}
	}

	/// <summary>
	/// The first call keeps the caller's array itself. Later calls resize into a new array and copy
	/// the new hits after the old ones, so 2 hits then 3 hits give 5.
	/// </summary>
	public void Add( sysHitObject[] hits )
	{
		if( m_Hits == null )
		{
			m_Hits = hits;
		}
		else
		{
			// 追加
			int current = m_Hits.Length;
			Array.Resize< sysHitObject >( ref this.m_Hits, current+hits.Length );

			for( int i = 0; i < hits.Length; i++ )
			{
				m_Hits[current++] = hits[i];
			}
		}
	}

	public void Add( sysHitObject hit )
	{
		if( m_Hits == null )
		{
			m_Hits = new sysHitObject[1]{ hit };
		}
		else
		{
			// 追加
			int current = m_Hits.Length;
			Array.Resize( ref m_Hits, current+1 );
			m_Hits[current++] = hit;
		}
	}

	/// <summary>
	/// Disables each hit before dropping the array, so hits still held elsewhere are no longer
	/// active.
	/// </summary>
	public void Remove()
	{
		if( m_Hits != null )
		{
			for( int i = 0; i < m_Hits.Length; i++ )
			{
				m_Hits[i].SetEnable( false );
			}
			m_Hits = null;
		}
	}

	public sysHitObject GetEnableHit()
	{
		if( m_Hits != null )
		{
			for( int i = 0; i < m_Hits.Length; i++ )
			{
				if( m_Hits[i].IsHitEnable() )
				{
					return m_Hits[i];
				}
			}
		}

		return null;
	}

	public sysHitObject[] GetHits()
	{
		return m_Hits;
	}

	/// <summary>
	/// Linear search that returns the first hit whose name hash matches, or null.
	/// </summary>
	public sysHitObject GetHit( int nameHash )
	{
		if( m_Hits != null )
		{
			for( int i = 0; i < m_Hits.Length; i++ )
			{
				if( m_Hits[i].GetNameHash() == nameHash )
				{
					return m_Hits[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Hashes with string.GetHashCode, so a hit is found only when GetNameHash holds that same
	/// value.
	/// </summary>
	public sysHitObject GetHit( string name )
	{
		return GetHit( name.GetHashCode() );
	}

	/// <summary>
	/// Reapplying m_Enabled means turning ignore off restores the last requested state.
	/// </summary>
	public void SetIgnore( bool sw )
	{
		m_Ignore = sw;
		SetEnable( m_Enabled );
	}

	public void SetEnable( bool sw )
	{
		m_Enabled = sw;

		if( m_Ignore ) sw = false;

		if( m_Hits != null )
		{
			for( int i = 0; i < m_Hits.Length; i++ )
			{
				m_Hits[i].SetEnable( sw );
			}
		}
	}

	/// <summary>
	/// Does nothing while the group is disabled or ignored. DisableHit below has no such guard and
	/// works in any state.
	/// </summary>
	public void EnableHit( string name )
	{
		if( !m_Enabled || m_Ignore ) return;

		if( m_Hits != null )
		{
			int hash = name.GetHashCode();
			for( int i = 0; i < m_Hits.Length; i++ )
			{
				if( m_Hits[i].Equal( hash ) )
				{
					m_Hits[i].EnableHit();
				}
			}
		}
	}

	public void DisableHit( string name )
	{
		if( m_Hits != null )
		{
			int hash = name.GetHashCode();
			for( int i = 0; i < m_Hits.Length; i++ )
			{
				if( m_Hits[i].Equal( hash ) )
				{
					m_Hits[i].DisableHit();
				}
			}
		}
	}

	public void SetCategory( sysHitObject.Category category )
	{
		if( m_Hits != null )
		{
			for( int i = 0; i < m_Hits.Length; i++ )
			{
				m_Hits[i].SetCategory( category );
			}
		}
	}

	public void ClearMask()
	{
		if( m_Hits != null )
		{
			for( int i = 0; i < m_Hits.Length; i++ )
			{
				m_Hits[i].ClearMask();
			}
		}
	}

	public void AddMask( sysHitObject.Category category )
	{
		if( m_Hits != null )
		{
			for( int i = 0; i < m_Hits.Length; i++ )
			{
				m_Hits[i].AddMask( category );
			}
		}
	}

	public void AddMask( sysHitObject.Category[] categorys )
	{
		if( m_Hits != null )
		{
			for( int i = 0; i < m_Hits.Length; i++ )
			{
				m_Hits[i].AddMask( categorys );
			}
		}
	}

	/// <summary>
	/// True only when the flags allow it and at least one hit reports itself enabled. False when
	/// there are no hits.
	/// </summary>
	public bool IsEnable()
	{
		if( m_Hits != null && m_Enabled && !m_Ignore )
		{
			for( int i = 0; i < m_Hits.Length; i++ )
			{
				if( m_Hits[i].IsHitEnable() )
				{
					return true;
				}
			}
		}
		
		return false;
	}
}
