// NGUI stand-in: UIRect, the base of widgets and panels (alpha that carries down, anchors).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		/// <summary>
		/// No absolute offset here, unlike NGUI's AnchorPoint.
		/// </summary>
		internal readonly float relative;
		internal AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public Transform cachedTransform { get { return transform; } }

	public abstract float alpha { get; set; }

	internal virtual Transform GetParentFor() { return transform.parent; }

	public void ResetAndUpdateAnchors() { OnAnchor(); }

	internal virtual void OnAnchor() { }
}
