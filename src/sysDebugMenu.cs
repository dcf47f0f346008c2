/*
 * Static logging entry points in which every level except errors does nothing. LogError reports
 * the message to Bugsnag as an InvalidOperationException.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/System/Debug/sysDebugMenu")]
public class sysDebugMenu : sysMonoSingleton<sysDebugMenu>
{
	/////////////////////////////////////////////////////////////////////
	//	公開
	/////////////////////////////////////////////////////////////////////

	// ログ出力.
	public static void Log(string log)
	{
	}

	// 色付きでログ.
	public static void LogGreen(string log)
	{
	}

	// ログ 区切り線付き
	public static void LogBreak(string log)
	{
	}
	
	public static void LogWarning(string log)
	{
	}
	
	public static void LogStart(string log)
	{
	}
	
	public static void LogEnd(string log)
	{
	}

	public static void LogError(string log)
	{
		// The one-argument form always asks for a Bugsnag report.
		LogError(log, true);
	}

	public static void LogError(string log, bool bugsnag)
	{
		// Nothing happens when reporting is off or Bugsnag is not valid, so the message is then
		// dropped.
		if (bugsnag && Bugsnag.isValid)
		{
			Bugsnag.Notify(new System.InvalidOperationException(log));
		}
	}
}
