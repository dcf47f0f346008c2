// NGUI stand-in: UIRoot, the top of a UI with its fixed height in virtual pixels.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	public int manualHeight = 720;

	public float GetPixelSizeAdjustment(int height) { return (float)manualHeight / Mathf.Max(2, height); }

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}
