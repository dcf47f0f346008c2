// NGUI stand-in: UIWidget (color, alpha, depth, size, pivot, aspect, anchoring) and UIWidgetContainer.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, Center }
	public enum AspectRatioSource { Free, BasedOnHeight }

	Color mColor = Color.white;
	int mWidth = 100, mHeight = 100;
	AspectRatioSource mKeep = AspectRatioSource.Free;
	float mAspectRatio = 1f;
	UIPanel mPanel;

	public Pivot pivot = Pivot.Center;
	public int depth;

	public Color color { get { return mColor; } set { mColor = value; } }

	public override float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; mColor = c; } }

	internal override Transform GetParentFor() { return transform; }

	public int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(value, minWidth); }
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			mHeight = Mathf.Max(value, minHeight);
			if (mKeep == AspectRatioSource.BasedOnHeight) mWidth = Mathf.RoundToInt(mHeight * mAspectRatio);
		}
	}

	public virtual int minWidth { get { return 2; } }
	public virtual int minHeight { get { return 2; } }

	public AspectRatioSource keepAspectRatio
	{
		get { return mKeep; }
		set { mKeep = value; if (mHeight > 0) mAspectRatio = (float)mWidth / mHeight; }
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	public void SetDimensions(int w, int h) { mWidth = Mathf.Max(w, minWidth); mHeight = Mathf.Max(h, minHeight); }

	public UIPanel panel { get { if (mPanel == null) CreatePanel(); return mPanel; } }

	public void CreatePanel() { mPanel = NGUIMath.FindInParents<UIPanel>(transform); }

	/// <summary>
	/// Empty here; NGUI flags the widget for its panel to redraw.
	/// </summary>
	public void MarkAsChanged() { }

	// Corners bottom-left, top-left, top-right, bottom-right in the widget's own space.
	internal Vector3[] localCorners
	{
		get
		{
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y0 + mHeight), new Vector3(x0 + mWidth, y0 + mHeight), new Vector3(x0 + mWidth, y0) };
		}
	}

	internal Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			Matrix4x4 m = transform.localToWorldMatrix;
			for (int i = 0; i < 4; ++i) c[i] = m.MultiplyPoint3x4(c[i]);
			return c;
		}
	}

	// Moves and sizes the widget so that each edge with a target follows that target's edges.
	internal override void OnAnchor()
	{
		Vector3 pos = transform.localPosition;
		Vector2 po = NGUIMath.GetPivotOffset(pivot);
		float l = pos.x - po.x * mWidth, b = pos.y - po.y * mHeight;
		float r = l + mWidth, t = b + mHeight;
		l = AnchorEdge(leftAnchor, true, l);
		r = AnchorEdge(rightAnchor, true, r);
		b = AnchorEdge(bottomAnchor, false, b);
		t = AnchorEdge(topAnchor, false, t);
		SetDimensions(Mathf.RoundToInt(r - l), Mathf.RoundToInt(t - b));
		pos.x = l + po.x * mWidth;
		pos.y = b + po.y * mHeight;
		transform.localPosition = pos;
	}

	float AnchorEdge(AnchorPoint a, bool horizontal, float current)
	{
		if (a.target == null) return current;
		UIWidget w = a.target.GetComponent<UIWidget>();
		Vector3[] c = w != null ? w.worldCorners : new Vector3[] { a.target.position, a.target.position, a.target.position, a.target.position };
		Transform parent = transform.parent;
		if (parent != null)
		{
			Matrix4x4 m = parent.worldToLocalMatrix;
			for (int i = 0; i < 4; ++i) c[i] = m.MultiplyPoint3x4(c[i]);
		}
		float lo = horizontal ? c[0].x : c[0].y, hi = horizontal ? c[2].x : c[2].y;
		return Mathf.Lerp(lo, hi, a.relative);
	}
}

public abstract class UIWidgetContainer : MonoBehaviour { }
