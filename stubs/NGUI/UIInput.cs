// NGUI stand-in: UIInput keeps the typed text (cut to characterLimit), shows it on its label and runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum KeyboardType { Default = 0, NumberPad = 4 }

	public KeyboardType keyboardType = KeyboardType.Default;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	/// <summary>The most characters the input takes (0: no limit); longer text is cut, as the keyboard does while typing.</summary>
	public int characterLimit = 0;

	string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (mValue == v) return;
			mValue = v;
			UILabel label = GetComponentInChildren<UILabel>();
			if (label != null) label.text = v;
			EventDelegate.Execute(onChange);
		}
	}
}
