/*
 * Answers floor and wall queries for one object by passing probe segments, its own category and a
 * mask of categories to a sysHitController, then choosing one of the results. Initialize must
 * supply the controller first. Until then every query returns null, and intersection is left at
 * the target position, or at the start for the radius-only wall check. Every query passes the
 * m_HitObjects buffer to the controller and returns a reference taken from it. The two-position
 * wall check falls back to the radius-only check at the target when it finds nothing usable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class sysHitGeoReceiver {
	// Public Variables

	// Private Static Variables

	// Protected Variables
	[SerializeField]protected sysHitObject.Category m_HitCategory;
	protected sysHitController m_HitController = null;
	[SerializeField]protected List< sysHitObject.Category > m_HitMask = new List<sysHitObject.Category>();
	/// <summary>
	/// Starts with two slots but is passed by ref to the controller, which may refill or replace
	/// it. The count each check returns is how many leading entries are read.
	/// </summary>
	protected sysHitObject [] m_HitObjects = new sysHitObject[2];

	// Private Member Variables

	// Constructor / Destructor

	// Public Functions
	public List< sysHitObject.Category > hitMask {
		get{ return m_HitMask; }
		// Replaces the list as given, so any duplicates in it are kept, unlike with AddMask.
		set{ m_HitMask = value; }
	}
	public sysHitObject[] hitObjects {
		get{ return m_HitObjects; }
	}

	public virtual void Initialize( sysHitController hitController ) {
		m_HitController = hitController;
	}

	public virtual void Release() {
	}

	public void SetCategory( sysHitObject.Category category ) {
		m_HitCategory = category;
	}
	public sysHitObject.Category GetCategory() {
		return m_HitCategory;
	}

	public List< sysHitObject.Category > GetMask() {
		return m_HitMask;
	}
	public void ClearMask() {
		m_HitMask.Clear();
	}
	/// <summary>
	/// Adds a category only when it is not already in the mask, so repeated calls leave a single
	/// entry.
	/// </summary>
	public void AddMask( sysHitObject.Category mask ) {
		int index = m_HitMask.FindIndex( (t) => t == mask );
		if ( index == -1 ) {
			m_HitMask.Add( mask );
		}
	}
	public void AddMask( sysHitObject.Category[] mask ) {
		for ( int i = 0; i < mask.Length; i++ ) {
			AddMask( mask[i] );
		}
	}
	public sysHitObject CheckFloor( ref Vector3 intersection, Vector3 orgPos, Vector3 orgPosNext ) {
		Vector3 org = orgPos;
		Vector3 orgNext = orgPosNext;
		intersection = orgPosNext;
		if ( m_HitController != null ) {
			// Stretches the query segment 100000 units above the start and below the target, so
			// floors well above and below the move are queried.
			org.y += 100000.0f;
			orgNext.y -= 100000.0f;
			int num = m_HitController.GeoHitCheckFloors( m_HitCategory, m_HitMask, org, orgNext, ref m_HitObjects );
			if ( num > 0 ) {
				float floor = float.MinValue;
				int index = -1;
				float floorUp = float.MaxValue;
				int index2 = 0;
				for ( int i = 0; i < num; i++ ) {
					sysHitObject.Result context = m_HitObjects[ i ].result;
					if ( context.line != null ) {
						// The crossing test reuses a segment from the raised start to 0.1 below
						// the target, so a floor just under the target still counts.
						orgNext.y = orgPosNext.y - 0.1f;
						if ( context.line.IsCross( ref org, ref orgNext ) ) {
							float intersectionY = context.intersection.y;
							float currentY = intersectionY - orgPos.y;
							// Keeps only floors less than 0.2 above the start and takes the
							// highest of them. For example, a start y of 1 with crossed hits at
							// 0.5, 1.15 and 1.3 gives offsets -0.5, 0.15 and 0.3, so 1.15 wins.
							if ( currentY < 0.2f ) {
								if ( floor < currentY ) {
									floor = currentY;
									index = i;
								}
							}
						}
						// Tracks the lowest intersection over all results with a line, crossed or
						// not, for use as a fallback.
						if ( floorUp > context.intersection.y ) {
							floorUp = context.intersection.y;
							index2 = i;
						}
					}
				}
				if ( index != -1 ) {
					intersection = m_HitObjects[ index ].result.intersection;
					return m_HitObjects[ index ];
				} else if ( floorUp > intersection.y ) {
					intersection = m_HitObjects[ index2 ].result.intersection;
					return m_HitObjects[ index2 ];
				}
			}
		}
		return null;
	}
	public sysHitObject CheckFloorDown( ref Vector3 intersection, Vector3 orgPos, Vector3 orgPosNext ) {
		Vector3 org = orgPos;
		Vector3 orgNext = orgPosNext;
		intersection = orgPosNext;
		if ( m_HitController != null ) {
			org.y += 100000.0f;
			orgNext.y -= 100000.0f;
			int num = m_HitController.GeoHitCheckFloors( m_HitCategory, m_HitMask, org, orgNext, ref m_HitObjects );
			if ( num > 0 ) {
				// Picks the lowest intersection among results with a line. If no result has a
				// line, index stays 0 and the first result is returned.
				float floor = float.MaxValue;
				int index = 0;
				for ( int i = 0; i < num; i++ ) {
					sysHitObject.Result context = m_HitObjects[ i ].result;
					if ( context.line != null ) {
						if ( floor > context.intersection.y ) {
							floor = context.intersection.y;
							index = i;
						}
					}
				}
				intersection = m_HitObjects[ index ].result.intersection;
				return m_HitObjects[ index ];
			}
		}
		return null;
	}
	public sysHitObject CheckWall( ref Vector3 intersection, Vector3 orgPos, Vector3 orgPosNext, float radius ) {
		Vector3 org = orgPos;
		Vector3 orgNext = orgPosNext;
		intersection = orgPosNext;
		if ( m_HitController != null ) {
			int num = m_HitController.GeoHitCheckWalls( m_HitCategory, m_HitMask, org, orgNext, ref m_HitObjects );
			if ( num > 0 ) {
				float wall = float.MaxValue;
				sysHitObject hitObject = null;
				for ( int i = 0; i < num; i++ ) {
					sysHitObject.Result context = m_HitObjects[ i ].result;
					if ( context.line != null ) {
						// Among the lines the move crosses, keeps the one whose intersection is
						// nearest the start along x alone.
						if ( context.line.IsCross( ref org, ref orgPosNext ) ) {
							float intersectionX = context.intersection.x;
							float currentX = Mathf.Abs( intersectionX - orgPos.x );
							if ( wall > currentX ) {
								wall = currentX;
								hitObject = m_HitObjects[ i ];
							}
						}
					}
				}
				if ( hitObject != null ) {
					float currentT = 0.0f;
					// When sysMath.CalcLineVertical succeeds for orgPos against that line, the
					// point it writes is pushed out along the line's norm by radius. Otherwise
					// control falls through to the radius check at the target.
					if ( sysMath.CalcLineVertical( out intersection, out currentT, ref orgPos, ref hitObject.result.line.start, ref hitObject.result.line.end ) ) {
						intersection = intersection + hitObject.result.line.norm * radius;
						return hitObject;
					}
				}
			}
		}
		// Reached when there is no controller, no hit or no usable line. The called check resets
		// intersection itself.
		return CheckWall( ref intersection, orgPosNext, radius );
	}
	public sysHitObject CheckWall( ref Vector3 intersection, Vector3 orgPos, float radius ) {
		Vector3 org = orgPos;
		intersection = org;
		if ( m_HitController != null ) {
			int num = m_HitController.GeoHitCheckWalls( m_HitCategory, m_HitMask, org, radius, ref m_HitObjects );
			if ( num > 0 ) {
				// Only the first result is used, and any later entries in the buffer are ignored.
				intersection = m_HitObjects[ 0 ].result.intersection;
				return m_HitObjects[ 0 ];
			}
		}
		return null;
	}
}
