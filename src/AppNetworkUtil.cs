/*
 * Reports login state, checks server ids and compares times: server times are measured against
 * appNetworkElement.GetCurrentTime, while client elapse is measured from the boot timestamp stored
 * by RegistClientTimeAtBoot. That call must come first, or the baseline stays 0 and the elapse
 * equals the whole Unix time.
 */
using UnityEngine;

using FullInspector;

public static class appNetworkUtil
{
	public const long INVALID_SERVER_ID_64 = 0;
	public const int INVALID_SERVER_ID_32 = 0;

	static long s_ClientTimeAtBoot = 0;

	public static bool IsLogined()
	{
		return appNetwork.instance.haveSID;
	}

	public static bool IsValidServerId(long id)
	{
		return (id > 0);
	}
	public static bool IsValidServerId(int id)
	{
		return (id > 0);
	}

	public static long GetElapsedTime(long timeFromServer)
	{
		long nowTime = appNetworkElement.GetCurrentTime();
		// Clamped at zero: server 130 with now 100 gives 30, but server 100 with now 130 gives 0;
		// GetDifTime below keeps the negative result.
		if (timeFromServer <= nowTime) { return 0; }

		return timeFromServer - nowTime;
	}

	public static long GetDifTime(long timeFromServer)
	{
		long nowTime = appNetworkElement.GetCurrentTime();
		return timeFromServer - nowTime;
	}

	public static void RegistClientTimeAtBoot()
	{
		s_ClientTimeAtBoot = sysTimerManager.GetNowUnixSec();
	}

	public static long GetClientTimeElapse()
	{
		return sysTimerManager.GetNowUnixSec() - s_ClientTimeAtBoot;
	}

	public static bool CheckAbsoluteTimeAndClientTime()
	{
		// まずsystem clockとelapse timeに差異がないかを確認する
		long clientElapse = GetClientTimeElapse();
		long systemClockElapse = sysUtilPlugin.GetSystemClockElapse();
		// A gap above 5 counts as drift, e.g. client elapse 100 against system clock elapse 107.
		if (Mathf.Abs(systemClockElapse - clientElapse) > 5)
		{
			// ずれているのでとりあえずelapseに記憶
			sysUtilPlugin.SetDifferenceClient(clientElapse);
			return true;
		}
		return false;
	}

	public static bool CheckOnlyAbsoluteTimeAndClientTime()
	{
		// まずsystem clockとelapse timeに差異がないかを確認する
		long clientElapse = GetClientTimeElapse();
		long systemClockElapse = sysUtilPlugin.GetSystemClockElapse();
		if (Mathf.Abs(systemClockElapse - clientElapse) > 5)
		{
			return true;
		}
		return false;
	}
}
