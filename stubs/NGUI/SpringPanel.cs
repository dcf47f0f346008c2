// NGUI stand-in: SpringPanel glides a scroll view's panel to a target position over the frames; SpringPosition is only named.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	internal Vector3 target = Vector3.zero;
	public float strength = 10f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		UIPanel panel = GetComponent<UIPanel>();
		Vector3 before = transform.localPosition;
		// Steps with scaled Time.deltaTime; NGUI's SpringPanel uses unscaled time.
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, Time.deltaTime);
		if ((after - target).sqrMagnitude < 0.01f) { after = target; enabled = false; }
		transform.localPosition = after;
		if (panel != null)
		{
			Vector2 co = panel.clipOffset;
			co.x -= after.x - before.x;
			co.y -= after.y - before.y;
			panel.clipOffset = co;
		}
		UIScrollView sv = GetComponent<UIScrollView>();
		if (sv != null) sv.UpdateScrollbars(false);
	}
}

public class SpringPosition : MonoBehaviour { }
