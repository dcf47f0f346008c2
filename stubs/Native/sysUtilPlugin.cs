// Native plug-in stand-in: sysUtilPlugin, the device utilities (bundle version, UUIDs, a monotonic clock, jailbreak check, URL/mail/LINE hand-off).
using System;
using System.Diagnostics;

public static class sysUtilPlugin
{
	private static readonly Stopwatch s_SystemClock = Stopwatch.StartNew();
	private static long s_ClockDifference;

	public static string GetBundleVersion(string defaultVersion)
	{
		return VersionConst.VERSION;
	}

	public static string GetDeviceModel()
	{
		return "Desktop";
	}

	public static string GetOsVersion()
	{
		return Environment.OSVersion.VersionString;
	}

	/// <summary>A new UUID on every call; the game keeps the one it uses in PlayerPrefs (appPlayerPrefs.SetUuid).</summary>
	public static string CreateUUID()
	{
		return Guid.NewGuid().ToString();
	}

	public static void RegistSystemClockAtBoot()
	{
		s_SystemClock.Restart();
		s_ClockDifference = 0;
	}

	/// <summary>Seconds since RegistSystemClockAtBoot on a clock that the device time does not move.</summary>
	public static long GetSystemClockElapse()
	{
		return (long)s_SystemClock.Elapsed.TotalSeconds + s_ClockDifference;
	}

	/// <summary>Takes the client's elapsed seconds as the clock's from now on, once a drift has been seen.</summary>
	public static void SetDifferenceClient(long clientElapse)
	{
		s_ClockDifference = clientElapse - (long)s_SystemClock.Elapsed.TotalSeconds;
	}

	public static bool IsJailBreak()
	{
		return false;
	}

	/// <summary>The typed text as the device's check leaves it: at the input's limit (isMax) a character the cut split
	/// in two (a high surrogate left at the end) is dropped.</summary>
	public static string CheckInputText(string text, bool isMax)
	{
		if (isMax && !string.IsNullOrEmpty(text) && char.IsHighSurrogate(text[text.Length - 1])) return text.Substring(0, text.Length - 1);
		return text;
	}

	public static void OpenURL(string url)
	{
		UnityEngine.Application.OpenURL(url);
	}

	public static void SendMail(string subject, string body)
	{
		UnityEngine.Debug.Log("sysUtilPlugin.SendMail: " + subject + " / " + body);
	}

	public static void SendLINE(string message)
	{
		UnityEngine.Debug.Log("sysUtilPlugin.SendLINE: " + message);
	}
}
