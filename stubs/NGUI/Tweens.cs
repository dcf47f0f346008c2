// NGUI stand-in: the tweens the game uses (alpha, color, position, rotation, scale, transform).
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;

	public UIRect cachedRect
	{
		get
		{
			if (mRect == null) mRect = GetComponent<UIRect>();
			if (mRect == null) mRect = GetComponentInChildren<UIRect>();
			return mRect;
		}
	}

	float value
	{
		get { return cachedRect != null ? cachedRect.alpha : 1f; }
		set { if (cachedRect != null) cachedRect.alpha = value; }
	}

	internal override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	internal override void OnUpdate(float factor, bool isFinished)
	{
		// Only a UIWidget is tinted here; NGUI's TweenColor also drives sprite renderers, lights
		// and materials.
		UIWidget w = GetComponent<UIWidget>();
		if (w == null) w = GetComponentInChildren<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, factor);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	internal override void OnUpdate(float factor, bool isFinished) { transform.localPosition = from * (1f - factor) + to * factor; }
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	internal override void OnUpdate(float factor, bool isFinished) { transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor)); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	internal override void OnUpdate(float factor, bool isFinished) { transform.localScale = from * (1f - factor) + to * factor; }
}

// Moves from one transform's place to another's (from its own starting place when from is not set).
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	Vector3 mPos, mScale;
	Quaternion mRot;
	bool mHaveStart;

	internal override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null) return;
		if (!mHaveStart) { mHaveStart = true; mPos = transform.position; mRot = transform.rotation; mScale = transform.localScale; }
		Vector3 p0 = from != null ? from.position : mPos, s0 = from != null ? from.localScale : mScale;
		Quaternion r0 = from != null ? from.rotation : mRot;
		transform.position = p0 * (1f - factor) + to.position * factor;
		transform.localScale = s0 * (1f - factor) + to.localScale * factor;
		transform.rotation = Quaternion.Lerp(r0, to.rotation, factor);
	}
}
