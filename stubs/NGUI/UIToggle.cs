// NGUI stand-in: UIToggle, a check box or, with a group, one of a set of radio buttons.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	static List<UIToggle> sList = new List<UIToggle>();

	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive;

	public bool value
	{
		get { return mIsActive; }
		set { if (group == 0 || value) Set(value); }
	}

	void OnEnable() { sList.Add(this); }
	void OnDisable() { sList.Remove(this); }

	void OnClick() { if (enabled) value = !value; }

	void Set(bool state)
	{
		if (mIsActive == state) return;
		if (group != 0 && state)
			foreach (UIToggle t in sList.ToArray()) if (t != this && t.group == group) t.Set(false);
		mIsActive = state;
		EventDelegate.Execute(onChange);
	}
}
