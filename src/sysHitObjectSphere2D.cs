using System.Collections;
using UnityEngine;

/// <summary>
/// 当たり判定：円 (x/y 平面).
/// Against another circle, result.pos is where the other circle's centre stops touching this one.
/// </summary>
[System.Serializable]
public class sysHitObjectSphere2D : sysHitObject
{
	[SerializeField] protected float m_Radius = 0.5f;		// 半径

	// クラス名
	public static string	CLASSNAME = "SPHERE2D";
	public static int		CLASSNAME_HASH = CLASSNAME.GetHashCode();

	//-------------------------------------------------------------
	public override void Initialize(sysHitController controller, string name, sysElement element)
	{
		base.Initialize(controller, name, element);

		m_ClassName		= CLASSNAME;
		m_ClassNameHash	= CLASSNAME_HASH;
	}

	//-------------------------------------------------------------
	public void SetRadius(float radius) { m_Update = true; m_Radius = radius; }
	public float GetRadius() { return m_Radius; }

	//-------------------------------------------------------------
	//	判定に使う半径 (スケール込み)
	internal float GetHitRadius() { return Mathf.Abs(m_Radius * m_Scl.x); }

	//-------------------------------------------------------------
	//	当たり判定
	public override bool HitCheck(Vector2 pos)
	{
		return HitCheck((Vector3)pos, 0.0f);
	}
	public override bool HitCheck(Ray ray)
	{
		Vector3 point;
		return sysHitObjectOBB.RayPoint(ray, m_Pos.z, out point) && HitCheck((Vector2)point);
	}
	public override bool HitCheck(Vector3 pos, float radius)
	{
		Vector2 vct = (Vector2)pos - (Vector2)m_Pos;
		float length = GetHitRadius() + radius;
		if (vct.sqrMagnitude > length * length)
		{
			return false;
		}
		float dist = vct.magnitude;
		Vector2 dirc = (dist > 0.0f) ? vct / dist : Vector2.right;
		Vector2 intersection = (Vector2)m_Pos + dirc * GetHitRadius();
		Vector2 stop = (Vector2)m_Pos + dirc * length;
		result.isHit = true;
		result.intersection = new Vector3(intersection.x, intersection.y, m_Pos.z);
		result.pos = new Vector3(stop.x, stop.y, pos.z);
		return true;
	}
	public override bool HitCheck(sysHitObjectSphere2D sphere)
	{
		return HitCheck(sphere.GetPos(), sphere.GetHitRadius());
	}
	public override bool HitCheck(sysHitObjectAABB aabb)
	{
		return HitCheckBox(aabb);
	}
	public override bool HitCheck(sysHitObjectOBB obb)
	{
		return HitCheckBox(obb);
	}

	// The box's point nearest this centre is the contact; result.pos is where this circle would
	// stop touching the box.
	private bool HitCheckBox(sysHitObject box)
	{
		Vector2 c, x, y, h;
		sysHitObjectAABB aabb = box as sysHitObjectAABB;
		if (aabb != null)
		{
			aabb.GetBox(out c, out x, out y, out h);
		}
		else
		{
			((sysHitObjectOBB)box).GetBox(out c, out x, out y, out h);
		}
		return sysHitObjectOBB.HitBoxCircle(this, c, x, y, h, m_Pos, GetHitRadius());
	}

	//-------------------------------------------------------------
	//	シリアライズ
	public override sysJson Export()
	{
		sysJson json = base.Export();
		json.AddField("radius", m_Radius);
		return json;
	}
	public override bool Import(IDictionary json)
	{
		if (!base.Import(json))
		{
			return false;
		}
		m_Radius = MiniJSONUtil.GetSafeFloat(json, "radius");
		return true;
	}
}
