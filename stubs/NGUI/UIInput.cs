// NGUI stand-in: UIInput keeps the typed text, shows it on its label and runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum KeyboardType { Default = 0, NumberPad = 4 }

	public KeyboardType keyboardType = KeyboardType.Default;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (mValue == v) return;
			mValue = v;
			UILabel label = GetComponentInChildren<UILabel>();
			if (label != null) label.text = v;
			EventDelegate.Execute(onChange);
		}
	}
}
