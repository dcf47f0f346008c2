using System;
using UnityEngine;

/// <summary>
/// 時間管理.
/// DeltaTime is the frame time, slowed while a SetSlow is running; DeltaTimeSystem never slows.
/// The slow-motion ends by itself after its time (real seconds).
/// </summary>
public class sysTimerManager : sysMonoSingleton<sysTimerManager>
{
	public const float FrameRate = 60.0f;					// 基準フレームレート
	public const float Fps = 1.0f / FrameRate;				// 基準の 1 フレームの秒数

	private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	private static float m_SlowRate = 1.0f;
	private static float m_SlowEnd = 0.0f;

	//-------------------------------------------------------------
	public static bool isActiveSlow { get { return Time.realtimeSinceStartup < m_SlowEnd; } }
	public static float DeltaTime { get { return isActiveSlow ? Time.deltaTime * m_SlowRate : Time.deltaTime; } }
	public static float DeltaTimeSystem { get { return Time.deltaTime; } }
	// Frames of the base rate that DeltaTime covers (1 at 60 fps).
	public static float DeltaFall { get { return DeltaTime * FrameRate; } }
	public static float SinceTime { get { return Time.realtimeSinceStartup; } }

	//-------------------------------------------------------------
	//	スロー (time 秒の間 rate 倍速)
	public void SetSlow(float time, float rate)
	{
		m_SlowRate = rate;
		m_SlowEnd = Time.realtimeSinceStartup + time;
	}

	//-------------------------------------------------------------
	//	時刻
	public static long GetNowTick() { return DateTime.Now.Ticks; }
	public static long GetNowMilliSec() { return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond; }
	public static long GetNowUnixSec() { return GetUnixSec(DateTime.UtcNow); }
	public static long GetNowUnixMilliSec() { return GetUnixMilliSec(DateTime.UtcNow); }

	// A time of unspecified kind counts as local time.
	public static long GetUnixSec(DateTime time) { return GetUnixMilliSec(time) / 1000; }
	public static long GetUnixMilliSec(DateTime time) { return (long)(time.ToUniversalTime() - UNIX_EPOCH).TotalMilliseconds; }

	// Local time, for display.
	public static DateTime GetTimeFromUnixSec(long sec) { return UNIX_EPOCH.AddSeconds(sec).ToLocalTime(); }
}
