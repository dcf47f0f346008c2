// WebView plug-in stand-in: WebViewObject shows no page; what it is given goes to the log.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public void Init(Action<string> callback)
	{
		Debug.Log("WebViewObject Init");
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		Debug.Log("WebViewObject SetMargins: " + left + "," + top + "," + right + "," + bottom);
	}

	public void SetVisibility(bool visibility)
	{
		Debug.Log("WebViewObject SetVisibility: " + visibility);
	}

	public void LoadURL(string url)
	{
		Debug.Log("WebViewObject LoadURL: " + url);
	}
}
