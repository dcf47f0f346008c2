using UnityEngine;

/// <summary>
/// Geometry helpers for the hit shapes and lines, all in the x/y plane.
/// </summary>
public static class sysMath
{
	//-------------------------------------------------------------
	//	線の法線と平面係数
	//	norm is the direction start->end turned 90 degrees counter-clockwise (a floor drawn left to
	//	right faces up); the return value d gives the signed distance Dot(pos, norm) + d.
	public static float CalcNormalLine(out Vector3 norm, ref Vector3 start, ref Vector3 end)
	{
		Vector3 vct = end - start;
		norm = new Vector3(-vct.y, vct.x, 0.0f);
		norm.Normalize();
		return -Vector3.Dot(start, norm);
	}

	//-------------------------------------------------------------
	//	点から線分への垂線の足
	//	t is the position of the foot along start->end (0 at start, 1 at end); true when it lies on
	//	the segment.
	public static bool CalcLineVertical(out Vector3 intersection, out float t, ref Vector3 pos, ref Vector3 start, ref Vector3 end)
	{
		Vector3 vct = end - start;
		float len = vct.sqrMagnitude;
		t = (len > 0.0f) ? Vector3.Dot(pos - start, vct) / len : 0.0f;
		intersection = start + vct * t;
		return (t >= 0.0f && t <= 1.0f);
	}
	public static bool CalcLineVertical(out Vector3 intersection, out float t, ref Vector2 pos, ref Vector3 start, ref Vector3 end)
	{
		Vector3 pos3 = pos;
		return CalcLineVertical(out intersection, out t, ref pos3, ref start, ref end);
	}

	//-------------------------------------------------------------
	//	球と球
	//	intersection is the point on the surface of the first sphere facing the second one.
	public static bool SphereHit(out Vector3 intersection, ref Vector3 pos1, float radius1, ref Vector3 pos2, float radius2)
	{
		Vector3 vct = pos2 - pos1;
		float dist = vct.magnitude;
		intersection = (dist > 0.0f) ? pos1 + vct * (radius1 / dist) : pos1;
		return dist <= radius1 + radius2;
	}

	//-------------------------------------------------------------
	//	向きの角度 (度)
	//	Counter-clockwise from +y: up is 0, left 90, down 180, right -90.
	public static float GetRotEuler(Vector3 dirc)
	{
		return Mathf.Atan2(-dirc.x, dirc.y) * Mathf.Rad2Deg;
	}
	public static float GetRotEuler(Vector2 dirc)
	{
		return Mathf.Atan2(-dirc.x, dirc.y) * Mathf.Rad2Deg;
	}

	//-------------------------------------------------------------
	//	切り上げ (align の倍数)
	public static int RoundUp(int value, int align)
	{
		return ((value + align - 1) / align) * align;
	}
}
