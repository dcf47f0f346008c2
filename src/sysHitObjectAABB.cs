using System.Collections;
using UnityEngine;

/// <summary>
/// 当たり判定：軸に沿った箱.
/// size is the full width, height and depth around the position; the tests run in the x/y plane
/// (see sysHitObjectOBB).
/// </summary>
[System.Serializable]
public class sysHitObjectAABB : sysHitObject
{
	[SerializeField] protected Vector3 m_Size = Vector3.one;	// 大きさ(全幅)

	// クラス名
	public static string	CLASSNAME = "AABB";
	public static int		CLASSNAME_HASH = CLASSNAME.GetHashCode();

	private static readonly Vector2 AXIS_X = new Vector2(1.0f, 0.0f);
	private static readonly Vector2 AXIS_Y = new Vector2(0.0f, 1.0f);

	//-------------------------------------------------------------
	public Vector3 size { get { return m_Size; } }
	public Vector3 min { get { return m_Pos - GetHalf(); } }
	public Vector3 max { get { return m_Pos + GetHalf(); } }

	//-------------------------------------------------------------
	public override void Initialize(sysHitController controller, string name, sysElement element)
	{
		base.Initialize(controller, name, element);

		m_ClassName		= CLASSNAME;
		m_ClassNameHash	= CLASSNAME_HASH;
	}

	//-------------------------------------------------------------
	public void SetSize(Vector3 size) { m_Update = true; m_Size = size; }
	public Vector3 GetSize() { return m_Size; }

	//-------------------------------------------------------------
	//	箱の情報 (中心、軸、半分の大きさ)
	internal void GetBox(out Vector2 center, out Vector2 axisX, out Vector2 axisY, out Vector2 half)
	{
		center = m_Pos;
		axisX = AXIS_X;
		axisY = AXIS_Y;
		half = GetHalf();
	}

	private Vector3 GetHalf()
	{
		return new Vector3(Mathf.Abs(m_Size.x * m_Scl.x), Mathf.Abs(m_Size.y * m_Scl.y), Mathf.Abs(m_Size.z * m_Scl.z)) * 0.5f;
	}

	//-------------------------------------------------------------
	//	当たり判定
	public override bool HitCheck(Vector2 pos)
	{
		return sysHitObjectOBB.HitBoxPoint(this, m_Pos, AXIS_X, AXIS_Y, GetHalf(), pos);
	}
	public override bool HitCheck(Ray ray)
	{
		Vector3 point;
		return sysHitObjectOBB.RayPoint(ray, m_Pos.z, out point) && HitCheck((Vector2)point);
	}
	public override bool HitCheck(Vector3 pos, float radius)
	{
		return sysHitObjectOBB.HitBoxCircle(this, m_Pos, AXIS_X, AXIS_Y, GetHalf(), pos, radius);
	}
	public override bool HitCheck(sysHitObjectSphere2D sphere)
	{
		return HitCheck(sphere.GetPos(), sphere.GetHitRadius());
	}
	public override bool HitCheck(sysHitObjectAABB aabb)
	{
		Vector2 c2, x2, y2, h2;
		aabb.GetBox(out c2, out x2, out y2, out h2);
		return sysHitObjectOBB.HitBoxBox(this, m_Pos, AXIS_X, AXIS_Y, GetHalf(), aabb, c2, x2, y2, h2);
	}
	public override bool HitCheck(sysHitObjectOBB obb)
	{
		Vector2 c2, x2, y2, h2;
		obb.GetBox(out c2, out x2, out y2, out h2);
		return sysHitObjectOBB.HitBoxBox(this, m_Pos, AXIS_X, AXIS_Y, GetHalf(), obb, c2, x2, y2, h2);
	}

	//-------------------------------------------------------------
	//	シリアライズ
	public override sysJson Export()
	{
		sysJson json = base.Export();
		json.AddField("size", m_Size);
		return json;
	}
	public override bool Import(IDictionary json)
	{
		if (!base.Import(json))
		{
			return false;
		}
		m_Size = MiniJSONUtil.GetSafeVector3(json, "size");
		return true;
	}
}
