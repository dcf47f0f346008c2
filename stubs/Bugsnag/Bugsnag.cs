// Bugsnag (error reporting) stand-in: valid while a Bugsnag component exists; what it is given goes to the log.
using System;
using UnityEngine;

public class Bugsnag : MonoBehaviour
{
	private static Bugsnag s_Instance;

	public static bool isValid
	{
		get { return s_Instance != null; }
	}

	void Awake()
	{
		s_Instance = this;
	}

	public static void Notify(Exception exception)
	{
		Debug.Log("Bugsnag Notify: " + exception);
	}
}
