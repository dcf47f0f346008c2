// NGUI stand-in: NGUIMath (widget bounds, pivot offsets) and the small helpers the other NGUI classes share.
using UnityEngine;

public static class NGUIMath
{
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		return new Vector2(pv == UIWidget.Pivot.TopLeft ? 0f : 0.5f, pv == UIWidget.Pivot.Center ? 0.5f : 1f);
	}

	// Bounds of the active widgets under trans, in trans's own space.
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		Matrix4x4 toLocal = trans.worldToLocalMatrix;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		bool isSet = false;
		foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>(false))
		{
			if (!w.enabled || !w.gameObject.activeInHierarchy) continue;
			foreach (Vector3 c in w.worldCorners)
			{
				Vector3 v = toLocal.MultiplyPoint3x4(c);
				if (!isSet) { min = max = v; isSet = true; continue; }
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
		}
		Bounds b = new Bounds();
		b.min = min;
		b.max = max;
		return b;
	}

	// Offset that moves the rect min..max inside the area minArea..maxArea.
	internal static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		Vector2 offset = Vector2.zero;
		float dx = (maxRect.x - minRect.x) - (maxArea.x - minArea.x);
		float dy = (maxRect.y - minRect.y) - (maxArea.y - minArea.y);
		if (dx > 0f) { minArea.x -= dx; maxArea.x += dx; }
		if (dy > 0f) { minArea.y -= dy; maxArea.y += dy; }
		if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
		if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
		if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
		if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;
		return offset;
	}

	// Frame-rate independent approach of from to to.
	internal static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		float keep = (float)System.Math.Pow(1f - Mathf.Clamp01(0.001f * strength), Mathf.RoundToInt(deltaTime * 1000f));
		return Vector3.Lerp(from, to, 1f - keep);
	}

	internal static T FindInParents<T>(Transform t) where T : Component
	{
		for (; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}
}

public static class NGUIText
{
	public enum Alignment { Left, Center }
}
