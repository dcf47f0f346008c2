// NGUI stand-in: UIProgressBar with UISlider and UIScrollBar (value, onChange, thumb along the background).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public UIWidget backgroundWidget;
	public Transform thumb;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			if (thumb != null && backgroundWidget != null)
			{
				Vector3[] c = backgroundWidget.worldCorners;
				thumb.position = Vector3.Lerp((c[0] + c[1]) * 0.5f, (c[2] + c[3]) * 0.5f, v);
			}
			EventDelegate.Execute(onChange);
		}
	}
}

/// <summary>
/// No drag input here, unlike NGUI's UISlider.
/// </summary>
public class UISlider : UIProgressBar { }

public class UIScrollBar : UISlider { }
