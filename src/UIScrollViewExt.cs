using UnityEngine;

/// <summary>
/// Put this script on a panel to turn it into a dragable Scroll View.
/// You will also need a Box Collider, also with this game object.
/// The BoxCollider will define the area that's draggable by the panel.
/// </summary>
[RequireComponent(typeof(UIPanel))]
[AddComponentMenu("NGUI/Interaction/Scroll View")]
[ExecuteInEditMode]
public class UIScrollViewExt : UIScrollView
{
    /// <summary>
	/// Callback that will be triggered when the drag happens.
	/// This is useful if you want the scroll view to snap to something when you no longer drag it.
	/// </summary>
	public OnDragNotification onDrag;

    /// <summary>
    /// Per-edge insets: x left, y top, z right, w bottom; they shrink the effective clip area used
    /// for dragging and scrollbars.
    /// </summary>
    public Vector4 pivotOffset = Vector2.zero;

    /// <summary>
    /// Example: a width of 400 with x=20, z=40 gives 340, and the centre shifts by -10+20 = +10 so
    /// the inset region stays aligned to both edges.
    /// </summary>
    Vector4 finalClipRegion
    {
        get
        {
            Vector4 cr = mPanel.finalClipRegion;
            cr.z -= (pivotOffset.x + pivotOffset.z);
            cr.w -= (pivotOffset.y + pivotOffset.w);

            float pivLeft = -pivotOffset.x * 0.5f + pivotOffset.z * 0.5f;
            float pivTop = -pivotOffset.y * 0.5f + pivotOffset.w * 0.5f;
            cr.x += pivLeft;
            cr.y += pivTop;

            return cr;
        }
    }
    Vector4 baseClipRegion
    {
        get
        {
            Vector4 cr = mPanel.baseClipRegion;
            cr.z -= (pivotOffset.x + pivotOffset.z);
            cr.w -= (pivotOffset.y + pivotOffset.w);

            float pivLeft = -pivotOffset.x * 0.5f + pivotOffset.z * 0.5f;
            float pivTop = -pivotOffset.y * 0.5f + pivotOffset.w * 0.5f;
            cr.x += pivLeft;
            cr.y += pivTop;

            return cr;
        }
    }
    public override bool shouldMoveHorizontally
    {
        get
        {
            float size = bounds.size.x;
            if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) size += mPanel.clipSoftness.x * 2f;
            float panelWid = mPanel.width - (pivotOffset.x + pivotOffset.z);
            // Rounded so sub-pixel overflow does not enable dragging.
            return Mathf.RoundToInt(size - panelWid) > 0;
        }
    }
    public override bool shouldMoveVertically
    {
        get
        {
            float size = bounds.size.y;
            if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) size += mPanel.clipSoftness.y * 2f;
            float panelHei = mPanel.height - (pivotOffset.y + pivotOffset.w);
            return Mathf.RoundToInt(size - panelHei) > 0;
        }
    }
    protected override bool shouldMove
    {
        get
        {
            if (!disableDragIfFits) return true;

            if (mPanel == null) mPanel = GetComponent<UIPanel>();
            Vector4 clip = finalClipRegion;
            Bounds b = bounds;

            // A zero clip size means no clipping, so the whole screen size is used as the half
            // extent.
            float hx = (clip.z == 0f) ? Screen.width : clip.z * 0.5f;
            float hy = (clip.w == 0f) ? Screen.height : clip.w * 0.5f;

            if (canMoveHorizontally)
            {
                if (b.min.x < clip.x - hx) return true;
                if (b.max.x > clip.x + hx) return true;
            }

            if (canMoveVertically)
            {
                if (b.min.y < clip.y - hy) return true;
                if (b.max.y > clip.y + hy) return true;
            }
            return false;
        }
    }
    /// <summary>
	/// Calculate the bounds used by the widgets.
	/// </summary>
	public override void UpdateScrollbars (bool recalculateBounds)
	{
		if (mPanel == null) return;

		// Is there a scroll bar?
		if (horizontalScrollBar != null || verticalScrollBar != null)
		{
			if (recalculateBounds)
			{
				mCalculatedBounds = false;
				mShouldMove = shouldMove;
			}

			Bounds b = bounds;
			Vector2 bmin = b.min;
			Vector2 bmax = b.max;

			// Make sure the bounds aren't zero-sized
			if (horizontalScrollBar != null && bmax.x > bmin.x)
			{
				Vector4 clip = finalClipRegion;
				int intViewSize = Mathf.RoundToInt(clip.z);
				// Even integer size keeps the half size whole, avoiding half-pixel scrollbar
				// positions.
				if ((intViewSize & 1) != 0) intViewSize -= 1;
				float halfViewSize = intViewSize * 0.5f;
				halfViewSize = Mathf.Round(halfViewSize);
                
				if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) halfViewSize -= mPanel.clipSoftness.x;

				float contentSize = bmax.x - bmin.x;
				float viewSize = halfViewSize * 2f;

				float min = bmin.x;
				float max = bmax.x;

                // min and max become how far content sticks out past each edge of the inset view.
                float pivLeft = clip.x - halfViewSize;
                float pivRight = clip.x + halfViewSize;

                min = pivLeft - min;
                max -= pivRight;
                
                UpdateScrollbars(horizontalScrollBar, min, max, contentSize, viewSize, false);                
            }

			if (verticalScrollBar != null && bmax.y > bmin.y)
			{
				Vector4 clip = finalClipRegion;
				int intViewSize = Mathf.RoundToInt(clip.w);
				if ((intViewSize & 1) != 0) intViewSize -= 1;
				float halfViewSize = intViewSize * 0.5f;
				halfViewSize = Mathf.Round(halfViewSize);
				if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) halfViewSize -= mPanel.clipSoftness.y;

				float contentSize = bmax.y - bmin.y;
				float viewSize = halfViewSize * 2f;

				float min = bmin.y;
				float max = bmax.y;

                float pivUpper = clip.y - halfViewSize;
                float pivLower = clip.y + halfViewSize;

                min = pivUpper - min;
                max -= pivLower;

                UpdateScrollbars(verticalScrollBar, min, max, contentSize, viewSize, true);
            }
		}
		else if (recalculateBounds)
		{
			mCalculatedBounds = false;
		}
	}
    /// <summary>
	/// Set the scroll view to the specified vertical and horizontal amounts.
	/// </summary>
	public override void SetDragAmount (float x, float y, bool updateScrollbars)
	{
		if (mPanel == null) mPanel = GetComponent<UIPanel>();
		DisableSpring();

		Bounds b = bounds;
		// Zero-sized bounds would make the lerp range degenerate, so nothing moves.
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;

		Vector4 clip = finalClipRegion;

		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		float left = b.min.x + hx;
		float right = b.max.x - hx;
		float bottom = b.min.y + hy;
		float top = b.max.y - hy;

		if (mPanel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			left -= mPanel.clipSoftness.x;
			right += mPanel.clipSoftness.x;
			bottom -= mPanel.clipSoftness.y;
			top += mPanel.clipSoftness.y;
		}

		// Calculate the offset based on the scroll value
		float ox = Mathf.Lerp(left, right, x);
		// Top and bottom are swapped so y=0 means the top of the content.
		float oy = Mathf.Lerp(top, bottom, y);

		// Update the position
		if (!updateScrollbars)
		{
			Vector3 pos = mTrans.localPosition;
			if (canMoveHorizontally) pos.x += clip.x - ox;
			if (canMoveVertically) pos.y += clip.y - oy;
			mTrans.localPosition = pos;
		}

		if (canMoveHorizontally) clip.x = ox;
		if (canMoveVertically) clip.y = oy;

		// Update the clipping offset
		Vector4 cr = baseClipRegion;
		mPanel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);

		// Update the scrollbars, reflecting this change
		if (updateScrollbars) UpdateScrollbars(mDragID == -10);
    }
    /// <summary>
	/// Restrict the scroll view's contents to be within the scroll view's bounds.
	/// Returns 'true' if the bounds were within limits and no action was taken, 'false' otherwise.
	/// </summary>
	public override bool RestrictWithinBounds (bool instant, bool horizontal, bool vertical)
	{
		Bounds b = bounds;

        // Bounds are grown by the insets so content is constrained to the inset area; note y and w
        // are paired with min and max in this order.
        b.min = b.min - new Vector3(pivotOffset.x, pivotOffset.w, 0);
        b.max = b.max + new Vector3(pivotOffset.z, pivotOffset.y, 0);
        
		Vector3 constraint = mPanel.CalculateConstrainOffset(b.min, b.max);
        

		if (!horizontal) constraint.x = 0f;
		if (!vertical) constraint.y = 0f;

		// Offsets under about 0.3 units in length are ignored to stop jitter.
		if (constraint.sqrMagnitude > 0.1f)
		{
            

            if (!instant && dragEffect == DragEffect.MomentumAndSpring)
			{
				Vector3 pos = mTrans.localPosition + constraint;
				pos.x = Mathf.Round(pos.x);
				pos.y = Mathf.Round(pos.y);
				// Target is rounded to whole pixels so the spring ends on a pixel boundary.
				SpringPanel.Begin(mPanel.gameObject, pos, 13f).strength = 8f;
			}
			else
			{
				MoveRelative(constraint);
				if (Mathf.Abs(constraint.x) > 0.01f) mMomentum.x = 0f;
				if (Mathf.Abs(constraint.y) > 0.01f) mMomentum.y = 0f;
				if (Mathf.Abs(constraint.z) > 0.01f) mMomentum.z = 0;
				mScroll = 0f;
			}			
            
			// Returns true when a correction was applied, the opposite of what the summary says.
			return true;
		}
		return false;
    }
    /// <summary>
	/// Transfer the dragged motion to the attached panel.
	/// </summary>
	public override void MoveRelative (Vector3 relative)
	{
		base.MoveRelative(relative);
		// Fires only for non-zero moves.
		if (onDrag != null && relative.sqrMagnitude > 0f) onDrag();
	}


    /// <summary>
	/// Reset the panel's position to the top-left corner.
	/// Only works when using a scroll bar -- intended to be used with UITable.
	/// </summary>
	public void ResetPositionForce ()
	{
		// If the panel has a scrollbar, reposition it to the top-left corner
		mCalculatedBounds = false;
		Vector2 co = NGUIMath.GetPivotOffset(contentPivot);
		// Called twice: first to move the transform, then to update the clip offset and
		// scrollbars.
		SetDragAmount(co.x, 1f - co.y, false);
		SetDragAmount(co.x, 1f - co.y, true);
	}
}
