/*
 * Wraps a serialized sysHitGeoReceiver as a component and forwards category, mask, floor and wall
 * calls to it. While enabled, it moves its transform each LateUpdate onto a floor found on a short
 * downward probe. Initialize turns the component off, so this snapping stops once a controller is
 * supplied unless the component is enabled again.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/System/Hit/sysHitGeoReceiverBehaviour")]
public class sysHitGeoReceiverBehaviour : MonoBehaviour {
	// Public Variables
	
	// Private Static Variables
	
	// Protected Variables
	
	// Private Member Variables
	[SerializeField] private sysHitGeoReceiver m_Receiver = new sysHitGeoReceiver();

	// Constructor / Destructor
	
	// Public Functions
	public List< sysHitObject.Category > hitMask {
		get{ return m_Receiver.hitMask; }
		set{ m_Receiver.hitMask = value; }
	}
	public sysHitObject[] hitObjects {
		get{ return m_Receiver.hitObjects; }
	}
	
	public virtual void Initialize( sysHitController hitController ) {
		// Disabling the component stops the per-frame floor snapping in LateUpdate.
		enabled = false;
		m_Receiver.Initialize( hitController );
	}
	
	public virtual void Release() {
		m_Receiver.Release();
	}

	/// <summary>
	/// Probes from the current position to 0.98 below it. CheckFloor presets intersection to that
	/// lower point, so a frame with no floor or no controller moves the object down 0.98; for
	/// example, y 5 becomes 4.02.
	/// </summary>
	void LateUpdate() {
		Vector3 orgPos = transform.position;
		float y = -0.98f;
		Vector3 intersection = Vector3.zero;
		m_Receiver.CheckFloor( ref intersection, orgPos, orgPos + new Vector3( 0.0f, y, 0.0f ) );
		transform.position = intersection;
	}
	
	public void SetCategory( sysHitObject.Category category ) {
		m_Receiver.SetCategory( category );
	}
	public sysHitObject.Category GetCategory() {
		return m_Receiver.GetCategory();
	}
	
	public List< sysHitObject.Category > GetMask() {
		return m_Receiver.GetMask();
	}
	public void ClearMask() {
		m_Receiver.ClearMask();
	}
	public void AddMask( sysHitObject.Category mask ) {
		m_Receiver.AddMask( mask );
	}
	public void AddMask( sysHitObject.Category[] mask ) {
		m_Receiver.AddMask( mask );
	}
	public sysHitObject CheckFloor( ref Vector3 intersection, Vector3 orgPos, Vector3 orgPosNext ) {
		return m_Receiver.CheckFloor( ref intersection, orgPos, orgPosNext );
	}
	public sysHitObject CheckFloorDown( ref Vector3 intersection, Vector3 orgPos, Vector3 orgPosNext ) {
		return m_Receiver.CheckFloorDown( ref intersection, orgPos, orgPosNext );
	}
	public sysHitObject CheckWall( ref Vector3 intersection, Vector3 orgPos, Vector3 orgPosNext, float radius ) {
		return m_Receiver.CheckWall( ref intersection, orgPos, orgPosNext, radius );
	}
	public sysHitObject CheckWall( ref Vector3 intersection, Vector3 orgPos, float radius ) {
		return m_Receiver.CheckWall( ref intersection, orgPos, radius );
	}
}
