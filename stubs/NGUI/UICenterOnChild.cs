// NGUI stand-in: UICenterOnChild springs its scroll view so that a child sits at the view's center; UIWrapContent gives its item size.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;

	public void CenterOn(Transform target)
	{
		UIScrollView sv = NGUIMath.FindInParents<UIScrollView>(transform);
		UIPanel panel = sv != null ? sv.panel : null;
		GameObject centered = null;
		if (panel != null && target != null)
		{
			centered = target.gameObject;
			Transform pt = panel.transform;
			Vector3 offset = pt.worldToLocalMatrix.MultiplyPoint3x4(target.position);
			Vector4 cr = panel.finalClipRegion;
			offset.x -= cr.x;
			offset.y -= cr.y;
			if (!sv.canMoveHorizontally) offset.x = 0f;
			if (!sv.canMoveVertically) offset.y = 0f;
			offset.z = 0f;
			SpringPanel.Begin(panel.gameObject, pt.localPosition - offset, 8f);
		}
		if (onCenter != null) onCenter(centered);
	}
}

public class UIWrapContent : MonoBehaviour
{
	public int itemSize = 100;
}
