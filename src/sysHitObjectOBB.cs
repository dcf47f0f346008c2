using System.Collections;
using UnityEngine;

/// <summary>
/// 当たり判定：回転する箱.
/// Like every hit shape, it is tested in the x/y plane: positions carry the draw depth in z, so
/// objects at different depths still meet. The static helpers below serve the other shapes too.
/// </summary>
[System.Serializable]
public class sysHitObjectOBB : sysHitObject
{
	[SerializeField] protected Vector3 m_Size = Vector3.one;	// 大きさ(全幅)
	[SerializeField] protected Vector3 m_Rot = Vector3.zero;	// 回転(オイラー角)
	protected Quaternion m_Quat = Quaternion.identity;			// 更新時に渡された回転

	// クラス名
	public static string	CLASSNAME = "OBB";
	public static int		CLASSNAME_HASH = CLASSNAME.GetHashCode();

	//-------------------------------------------------------------
	//	包含する AABB
	public Vector3 min { get { return m_Pos - GetExtent(); } }
	public Vector3 max { get { return m_Pos + GetExtent(); } }

	//-------------------------------------------------------------
	public override void Initialize(sysHitController controller, string name, sysElement element)
	{
		base.Initialize(controller, name, element);

		m_ClassName		= CLASSNAME;
		m_ClassNameHash	= CLASSNAME_HASH;
	}

	//-------------------------------------------------------------
	public override void Update(Vector3 pos, Quaternion quat)
	{
		m_Quat = quat;
		base.Update(pos, quat);
	}

	//-------------------------------------------------------------
	public void SetSize(Vector3 size) { m_Update = true; m_Size = size; }
	public Vector3 GetSize() { return m_Size; }
	public void SetRot(float x, float y, float z) { m_Update = true; m_Rot = new Vector3(x, y, z); }

	//-------------------------------------------------------------
	//	箱の情報 (中心、軸、半分の大きさ)
	internal void GetBox(out Vector2 center, out Vector2 axisX, out Vector2 axisY, out Vector2 half)
	{
		Quaternion quat = m_Quat * Quaternion.Euler(m_Rot);
		center = m_Pos;
		axisX = quat * Vector3.right;
		axisY = quat * Vector3.up;
		axisX.Normalize();
		axisY.Normalize();
		half = new Vector2(Mathf.Abs(m_Size.x * m_Scl.x), Mathf.Abs(m_Size.y * m_Scl.y)) * 0.5f;
	}

	private Vector3 GetExtent()
	{
		Vector2 center, axisX, axisY, half;
		GetBox(out center, out axisX, out axisY, out half);
		return new Vector3(
			Mathf.Abs(axisX.x) * half.x + Mathf.Abs(axisY.x) * half.y,
			Mathf.Abs(axisX.y) * half.x + Mathf.Abs(axisY.y) * half.y,
			Mathf.Abs(m_Size.z * m_Scl.z) * 0.5f);
	}

	//-------------------------------------------------------------
	//	当たり判定
	public override bool HitCheck(Vector2 pos)
	{
		Vector2 center, axisX, axisY, half;
		GetBox(out center, out axisX, out axisY, out half);
		return HitBoxPoint(this, center, axisX, axisY, half, pos);
	}
	public override bool HitCheck(Ray ray)
	{
		Vector3 point;
		return RayPoint(ray, m_Pos.z, out point) && HitCheck((Vector2)point);
	}
	public override bool HitCheck(Vector3 pos, float radius)
	{
		Vector2 center, axisX, axisY, half;
		GetBox(out center, out axisX, out axisY, out half);
		return HitBoxCircle(this, center, axisX, axisY, half, pos, radius);
	}
	public override bool HitCheck(sysHitObjectSphere2D sphere)
	{
		return HitCheck(sphere.GetPos(), sphere.GetHitRadius());
	}
	public override bool HitCheck(sysHitObjectAABB aabb)
	{
		Vector2 c1, x1, y1, h1, c2, x2, y2, h2;
		GetBox(out c1, out x1, out y1, out h1);
		aabb.GetBox(out c2, out x2, out y2, out h2);
		return HitBoxBox(this, c1, x1, y1, h1, aabb, c2, x2, y2, h2);
	}
	public override bool HitCheck(sysHitObjectOBB obb)
	{
		Vector2 c1, x1, y1, h1, c2, x2, y2, h2;
		GetBox(out c1, out x1, out y1, out h1);
		obb.GetBox(out c2, out x2, out y2, out h2);
		return HitBoxBox(this, c1, x1, y1, h1, obb, c2, x2, y2, h2);
	}

	//-------------------------------------------------------------
	//	共通処理: 箱 (c, x, y, h) の owner に結果を書き込む
	internal static bool HitBoxPoint(sysHitObject owner, Vector2 c, Vector2 x, Vector2 y, Vector2 h, Vector2 pos)
	{
		Vector2 d = pos - c;
		if (Mathf.Abs(Vector2.Dot(d, x)) > h.x || Mathf.Abs(Vector2.Dot(d, y)) > h.y)
		{
			return false;
		}
		SetResult(owner, pos, pos, owner.GetPos().z);
		return true;
	}

	// The circle's stop position is its centre pushed out of the box along the nearest side.
	internal static bool HitBoxCircle(sysHitObject owner, Vector2 c, Vector2 x, Vector2 y, Vector2 h, Vector3 pos, float radius)
	{
		Vector2 closest = ClosestPoint(c, x, y, h, pos);
		Vector2 away = (Vector2)pos - closest;
		if (away.sqrMagnitude > radius * radius)
		{
			return false;
		}
		SetResult(owner, closest, (away.sqrMagnitude > 0.0f) ? closest + away.normalized * radius : (Vector2)pos, pos.z);
		return true;
	}

	// Separating axis test over the four box axes; the contact point is midway between the points
	// of each box nearest the other's centre.
	internal static bool HitBoxBox(sysHitObject owner, Vector2 c1, Vector2 x1, Vector2 y1, Vector2 h1, sysHitObject other, Vector2 c2, Vector2 x2, Vector2 y2, Vector2 h2)
	{
		Vector2[] axes = { x1, y1, x2, y2 };
		for (int i = 0; i < axes.Length; i++)
		{
			Vector2 a = axes[i];
			float r1 = h1.x * Mathf.Abs(Vector2.Dot(x1, a)) + h1.y * Mathf.Abs(Vector2.Dot(y1, a));
			float r2 = h2.x * Mathf.Abs(Vector2.Dot(x2, a)) + h2.y * Mathf.Abs(Vector2.Dot(y2, a));
			if (Mathf.Abs(Vector2.Dot(c2 - c1, a)) > r1 + r2)
			{
				return false;
			}
		}
		Vector2 p1 = ClosestPoint(c1, x1, y1, h1, c2);
		Vector2 p2 = ClosestPoint(c2, x2, y2, h2, c1);
		SetResult(owner, (p1 + p2) * 0.5f, c2, other.GetPos().z);
		return true;
	}

	// Where the ray meets the plane at depth z.
	internal static bool RayPoint(Ray ray, float z, out Vector3 point)
	{
		point = Vector3.zero;
		if (Mathf.Abs(ray.direction.z) < 1e-6f)
		{
			return false;
		}
		float t = (z - ray.origin.z) / ray.direction.z;
		if (t < 0.0f)
		{
			return false;
		}
		point = ray.origin + ray.direction * t;
		return true;
	}

	private static Vector2 ClosestPoint(Vector2 c, Vector2 x, Vector2 y, Vector2 h, Vector2 pos)
	{
		Vector2 d = pos - c;
		return c + x * Mathf.Clamp(Vector2.Dot(d, x), -h.x, h.x) + y * Mathf.Clamp(Vector2.Dot(d, y), -h.y, h.y);
	}

	// intersection is the contact point at the owner's depth; pos is where the other shape stops
	// overlapping (its own position when it is not pushed), at the other's depth.
	private static void SetResult(sysHitObject owner, Vector2 intersection, Vector2 pos, float posZ)
	{
		owner.result.isHit = true;
		owner.result.intersection = new Vector3(intersection.x, intersection.y, owner.GetPos().z);
		owner.result.pos = new Vector3(pos.x, pos.y, posZ);
	}

	//-------------------------------------------------------------
	//	シリアライズ
	public override sysJson Export()
	{
		sysJson json = base.Export();
		json.AddField("size", m_Size);
		json.AddField("rot", m_Rot);
		return json;
	}
	public override bool Import(IDictionary json)
	{
		if (!base.Import(json))
		{
			return false;
		}
		m_Size = MiniJSONUtil.GetSafeVector3(json, "size");
		m_Rot = MiniJSONUtil.GetSafeVector3(json, "rot");
		return true;
	}
}
