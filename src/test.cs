/*
 * Exercises hit detection on this object. Start waits until sysHitController has a default
 * controller, then sets up any AABB, OBB and 2D sphere hit behaviours found on this object or its
 * children. Each frame their shapes follow the transform. With check on, each shape is tested
 * against the controller; with move also on, a sphere hit pulls the object toward the first
 * result's position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class test : MonoBehaviour 
{
    public bool check;
    public bool move;

    private sysHitBehaviourAABB m_HitAABB;
    private sysHitBehaviourOBB m_HitOBB;
    private sysHitBehaviourSphere2D m_HitSphere;

	// Use this for initialization
	IEnumerator Start () 
    {
        // Each loop pass yields one frame, so setup waits until the default controller exists.
        while (sysHitController.defaultController == null)
        {
            yield return null;
        }

        m_HitAABB = gameObject.GetComponentInChildren<sysHitBehaviourAABB>();
        if (m_HitAABB != null)
        {
            m_HitAABB.Initialize(sysHitController.defaultController);
            m_HitAABB.SetElement(null);
        }

        m_HitOBB = gameObject.GetComponentInChildren<sysHitBehaviourOBB>();
        if (m_HitOBB != null)
        {
            m_HitOBB.Initialize(sysHitController.defaultController);
            m_HitOBB.SetElement(null);
        }

        m_HitSphere = gameObject.GetComponentInChildren<sysHitBehaviourSphere2D>();
        if (m_HitSphere != null)
        {
            m_HitSphere.Initialize(sysHitController.defaultController);
            m_HitSphere.SetElement(null);
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (m_HitAABB != null)
        {
            m_HitAABB.Calc(transform.position, transform.rotation, false);
        }
        if (m_HitOBB != null)
        {
            m_HitOBB.Calc(transform.position, transform.rotation, false);
        }
        if (m_HitSphere != null)
        {
            m_HitSphere.Calc(transform.position, transform.rotation, false);
        }

	    if (check)
	    {
            // Each check gets a fresh one-slot result array. The AABB and OBB results are
            // discarded, and only the sphere's count and result are used.
            sysHitController.Result[] result = new sysHitController.Result[1];
            if (m_HitAABB != null)
            {
                sysHitController.defaultController.HitChecks(m_HitAABB.hit as sysHitObjectAABB, ref result);
            }
            result = new sysHitController.Result[1];
            if (m_HitOBB != null)
            {
                sysHitController.defaultController.HitChecks(m_HitOBB.hit as sysHitObjectOBB, ref result);
            }
            result = new sysHitController.Result[1];
            if (m_HitSphere != null)
            {
                int count = sysHitController.defaultController.HitChecks(m_HitSphere.hit as sysHitObjectSphere2D, ref result);
                if (move)
                {
                    if (count > 0)
                    {
                        var currentPos = transform.position;
                        var pos = result[0].result.pos;
                        var diff = pos - currentPos;
                        // The object moves a quarter of the remaining gap each frame and snaps to
                        // the target once the squared distance is under 0.025, about 0.16 units.
                        // For example, a gap of 4 becomes 3 after one frame.
                        if (diff.sqrMagnitude < 0.025f)
                        {
                            currentPos = pos;
                        }
                        else
                        {
                            currentPos += diff * 0.25f;
                        }
                        transform.position = currentPos;
                    }
                }
            }
	    }
    }
}
