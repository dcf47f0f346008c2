/*
 * Static queries about the device: network reachability, GPS availability taken from sysLocation,
 * local time and battery level.
 */
using UnityEngine;
using System;
using System.IO;

/// <summary>
/// デバイス情報.
/// </summary>
public class sysDeviceInfo
{
	// コンストラクタ.
	public sysDeviceInfo()
	{
	}

	/// <summary>
	/// ネットワーク接続状態.
	/// </summary>
	public static NetworkReachability	GetNetworkReachability()
	{
		return Application.internetReachability;
	}

	/// <summary>
	/// GPS利用可能か.
	/// </summary>
	public static bool					GetIsGPSEnable()
	{
		return sysLocation.isGPSEnable;
	}

	/// <summary>
	/// 現在の日時を取得.
	/// </summary>
	public static DateTime				GetCurrentDateTime()
	{
		return DateTime.Now;
	}

	/// <summary>
	/// バッテリー残量取得.
	/// </summary>
	/// <returns>バッテリー残量(0～100)</returns>
	public static int GetBattery()
	{
		int battery = 0;

		try
		{
			// The level is read as text from a Linux sysfs file. If the read throws or the text
			// does not parse, a warning is logged and 0 is returned, since TryParse also leaves
			// battery at 0 on failure.
			string capacityString = File.ReadAllText( "/sys/class/power_supply/battery/capacity" );
			if( !int.TryParse( capacityString, out battery ) )
			{
				sysDebugMenu.LogWarning( "バッテリー情報パース失敗(capacityString=" + capacityString + ")" );
			}
		}
		catch( Exception e )
		{
			sysDebugMenu.LogWarning( "バッテリー情報取得失敗\n" + e.Message + "\n" + e.StackTrace );
		}

		return battery;
	}
}
