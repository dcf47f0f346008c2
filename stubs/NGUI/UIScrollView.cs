// NGUI stand-in: UIScrollView moves its content (and the panel's clip offset) within the panel's bounds; UIDragScrollView passes presses on.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical }
	public enum DragEffect { Momentum = 1, MomentumAndSpring }
	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	public bool disableDragIfFits;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected Vector3 mMomentum = Vector3.zero;
	protected float mScroll;
	Bounds mBounds;
	protected bool mCalculatedBounds;
	protected bool mShouldMove;
	protected int mDragID = -10;

	public UIPanel panel { get { Init(); return mPanel; } }

	void Init()
	{
		if (mTrans == null) mTrans = transform;
		if (mPanel == null) mPanel = GetComponent<UIPanel>();
	}

	void Awake() { Init(); }

	public virtual Bounds bounds
	{
		get
		{
			Init();
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(mTrans);
			}
			return mBounds;
		}
	}

	public bool canMoveHorizontally { get { return movement == Movement.Horizontal; } }
	public bool canMoveVertically { get { return movement == Movement.Vertical; } }

	/// <summary>
	/// Soft clip edges are not added here; NGUI counts them in the content size.
	/// </summary>
	public virtual bool shouldMoveHorizontally { get { return Mathf.RoundToInt(bounds.size.x - panel.width) > 0; } }
	public virtual bool shouldMoveVertically { get { return Mathf.RoundToInt(bounds.size.y - panel.height) > 0; } }

	protected virtual bool shouldMove
	{
		get
		{
			if (!disableDragIfFits) return true;
			return (canMoveHorizontally && shouldMoveHorizontally) || (canMoveVertically && shouldMoveVertically);
		}
	}

	public bool RestrictWithinBounds(bool instant) { return RestrictWithinBounds(instant, true, true); }

	public virtual bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		Init();
		if (mPanel == null) return false;
		Bounds b = bounds;
		Vector3 constraint = mPanel.CalculateConstrainOffset(b.min, b.max);
		if (!horizontal) constraint.x = 0f;
		if (!vertical) constraint.y = 0f;
		if (constraint.sqrMagnitude <= 0.1f) return false;
		if (!instant && dragEffect == DragEffect.MomentumAndSpring)
		{
			Vector3 pos = mTrans.localPosition + constraint;
			pos.x = Mathf.Round(pos.x);
			pos.y = Mathf.Round(pos.y);
			SpringPanel.Begin(mPanel.gameObject, pos, 8f);
		}
		else
		{
			MoveRelative(constraint);
			mMomentum = Vector3.zero;
			mScroll = 0f;
		}
		return true;
	}

	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	public void UpdateScrollbars() { UpdateScrollbars(true); }

	public virtual void UpdateScrollbars(bool recalculateBounds)
	{
		Init();
		if (mPanel == null) return;
		if (recalculateBounds) { mCalculatedBounds = false; mShouldMove = shouldMove; }
		Bounds b = bounds;
		Vector4 clip = mPanel.finalClipRegion;
		if (horizontalScrollBar != null && b.max.x > b.min.x)
		{
			float half = clip.z * 0.5f;
			UpdateScrollbars(horizontalScrollBar, clip.x - half - b.min.x, b.max.x - clip.x - half, b.max.x - b.min.x, clip.z, false);
		}
		if (verticalScrollBar != null && b.max.y > b.min.y)
		{
			float half = clip.w * 0.5f;
			UpdateScrollbars(verticalScrollBar, clip.y - half - b.min.y, b.max.y - clip.y - half, b.max.y - b.min.y, clip.w, true);
		}
	}

	// Sets a scroll bar from how far the content sticks out on each side of the view.
	protected void UpdateScrollbars(UIProgressBar slider, float contentMin, float contentMax, float contentSize, float viewSize, bool inverted)
	{
		if (slider == null) return;
		if (viewSize >= contentSize) { contentMin = -contentMin; contentMax = -contentMax; }
		contentMin = Mathf.Clamp01(contentMin / contentSize);
		contentMax = Mathf.Clamp01(contentMax / contentSize);
		float padding = contentMin + contentMax;
		// Only value is set; NGUI also sizes a UIScrollBar's thumb here.
		slider.value = inverted ? (padding > 0.001f ? 1f - contentMin / padding : 0f) : (padding > 0.001f ? contentMin / padding : 1f);
	}

	// x and y from 0 to 1: how far the view is scrolled across the content.
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Init();
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 clip = mPanel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float left = b.min.x + hx, right = b.max.x - hx, bottom = b.min.y + hy, top = b.max.y - hy;
		if (mPanel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			left -= mPanel.clipSoftness.x; right += mPanel.clipSoftness.x;
			bottom -= mPanel.clipSoftness.y; top += mPanel.clipSoftness.y;
		}
		float ox = Mathf.Lerp(left, right, x), oy = Mathf.Lerp(top, bottom, y);
		if (!updateScrollbars)
		{
			Vector3 pos = mTrans.localPosition;
			if (canMoveHorizontally) pos.x += clip.x - ox;
			if (canMoveVertically) pos.y += clip.y - oy;
			mTrans.localPosition = pos;
		}
		if (canMoveHorizontally) clip.x = ox;
		if (canMoveVertically) clip.y = oy;
		Vector4 cr = mPanel.baseClipRegion;
		mPanel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
		if (updateScrollbars) UpdateScrollbars(mDragID == -10);
	}

	public void ResetPosition()
	{
		if (!gameObject.activeInHierarchy) return;
		mCalculatedBounds = false;
		Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
		SetDragAmount(pv.x, 1f - pv.y, false);
		SetDragAmount(pv.x, 1f - pv.y, true);
	}

	// Moves the content by relative, keeping it where it is on screen relative to the clip region.
	public virtual void MoveRelative(Vector3 relative)
	{
		Init();
		mTrans.localPosition += relative;
		Vector2 co = mPanel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		mPanel.clipOffset = co;
		UpdateScrollbars(false);
	}

	public void Press(bool pressed)
	{
		Init();
		if (pressed) { mMomentum = Vector3.zero; mScroll = 0f; DisableSpring(); }
		else if (mPanel != null && mPanel.clipping != UIDrawCall.Clipping.None) RestrictWithinBounds(false, canMoveHorizontally, canMoveVertically);
	}

	// A wheel turn of delta: the content glides over the next frames, then is held within bounds.
	public void Scroll(float delta)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		DisableSpring();
		if (Mathf.Sign(mScroll) != Mathf.Sign(delta)) mScroll = 0f;
		// Fixed at NGUI's default scrollWheelFactor, which NGUI lets each view change.
		mScroll += delta * 0.25f;
	}

	void LateUpdate()
	{
		if (mScroll == 0f && mMomentum.sqrMagnitude < 0.0001f) { mMomentum = Vector3.zero; return; }
		// Scaled time here; NGUI's scroll view uses unscaled time.
		float dt = Mathf.Min(Time.deltaTime, 1f);
		if (canMoveVertically) mMomentum.y -= mScroll * 50f * dt; else mMomentum.x -= mScroll * 50f * dt;
		mScroll = Mathf.Abs(mScroll) < 0.001f ? 0f : mScroll * (1f - Mathf.Clamp01(20f * dt));
		MoveRelative(mMomentum);
		mMomentum *= 1f - Mathf.Clamp01(9f * dt);
		if (mPanel != null && mPanel.clipping != UIDrawCall.Clipping.None) RestrictWithinBounds(false, canMoveHorizontally, canMoveVertically);
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	/// <summary>
	/// Only presses are passed on; NGUI's UIDragScrollView also forwards drags and wheel scrolls.
	/// </summary>
	void OnPress(bool pressed)
	{
		if (scrollView == null) scrollView = NGUIMath.FindInParents<UIScrollView>(transform);
		if (scrollView != null && enabled && gameObject.activeInHierarchy) scrollView.Press(pressed);
	}
}
