// NGUI stand-in: UIPanel (alpha, depth, clip region and offset, visibility and constraint tests) and UIDrawCall.Clipping.
using UnityEngine;

public class UIPanel : UIRect
{
	float mAlpha = 1f;

	public int depth;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;
	public Vector2 clipSoftness = new Vector2(4f, 4f);

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	// Visible area in the panel's own space: center x, y and size z, w (the screen when not clipping).
	public Vector4 finalClipRegion
	{
		get
		{
			if (clipping == UIDrawCall.Clipping.None) return new Vector4(0f, 0f, Screen.width, Screen.height);
			return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w);
		}
	}

	public float width { get { return finalClipRegion.z; } }
	public float height { get { return finalClipRegion.w; } }

	public Vector2 GetViewSize() { Vector4 cr = finalClipRegion; return new Vector2(cr.z, cr.w); }

	public void Invalidate(bool includeChildren) { }

	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;
		Vector2 half = new Vector2(cr.z * 0.5f, cr.w * 0.5f);
		Vector2 minArea = new Vector2(cr.x - half.x, cr.y - half.y);
		Vector2 maxArea = new Vector2(cr.x + half.x, cr.y + half.y);
		if (clipping == UIDrawCall.Clipping.SoftClip)
		{
			minArea.x += clipSoftness.x; minArea.y += clipSoftness.y;
			maxArea.x -= clipSoftness.x; maxArea.y -= clipSoftness.y;
		}
		return NGUIMath.ConstrainRect(min, max, minArea, maxArea);
	}

	// True when the widget overlaps the clip region (always, without clipping).
	public bool IsVisible(UIWidget w)
	{
		if (clipping == UIDrawCall.Clipping.None) return true;
		Vector4 cr = finalClipRegion;
		Matrix4x4 m = transform.worldToLocalMatrix;
		float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
		foreach (Vector3 c in w.worldCorners)
		{
			Vector3 v = m.MultiplyPoint3x4(c);
			x0 = Mathf.Min(x0, v.x); y0 = Mathf.Min(y0, v.y); x1 = Mathf.Max(x1, v.x); y1 = Mathf.Max(y1, v.y);
		}
		return x1 >= cr.x - cr.z * 0.5f && x0 <= cr.x + cr.z * 0.5f && y1 >= cr.y - cr.w * 0.5f && y0 <= cr.y + cr.w * 0.5f;
	}
}

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None = 0, SoftClip = 3 }
}
