// Native plug-in stand-in: appNativeUtil, the device library that keeps the session id and maintenance count, builds the request headers and holds the zip and asset keys.
using System;

public static class appNativeUtil
{
	// Keys of this stand-in only: the game's own writer (sysAssetDownloader) and reader
	// (sysAssetLoader) both take them from here, so they only have to agree with themselves.
	private const string ZIP_KEY = "appNativeUtil.ZipKey";
	private const string ZIP_PASSWORD = "appNativeUtil.ZipPassword";
	private const string ASSET_KEY = "appNativeUtil.AssetKey";

	private static string s_SessionId;
	private static int s_NetworkCount;
	private static bool s_HasNetworkCount;

	public static void Initialize(string appVersion)
	{
		UnityEngine.Debug.Log("appNativeUtil.Initialize: " + appVersion);
	}

	// The device side would sign the request with these; the stand-in sends no signature.
	public static void SetNetworkConnectType(int type)
	{
	}

	public static void SetNetworkQueryParam(string param)
	{
	}

	public static void SetNetworkPostData(string data)
	{
	}

	public static void FreeNetworkData()
	{
	}

	public static void SetNetworkSSID(string sid)
	{
		s_SessionId = sid;
	}

	/// <summary>"Name:Value,Name:Value"; the session goes back as X-Session once login has set it.</summary>
	public static string GetNetworkHeader(int type, string apiName)
	{
		return string.IsNullOrEmpty(s_SessionId) ? string.Empty : "X-Session:" + s_SessionId;
	}

	/// <summary>True when the server's maintenance count differs from the one last kept by UpdateNetworkCount.</summary>
	public static bool CheckNetworkCount(int count)
	{
		return s_HasNetworkCount && count != s_NetworkCount;
	}

	public static void UpdateNetworkCount(int count)
	{
		s_NetworkCount = count;
		s_HasNetworkCount = true;
	}

	public static string GetZipKey()
	{
		return ZIP_KEY;
	}

	/// <summary>The zip password encrypted with the ZIP_KEY cipher, as appAsset.GetZipPass decrypts it.</summary>
	public static string GetZipPass()
	{
		return new sysCipher(sysCipher.CreateSharedKey(ZIP_KEY)).EncryptRijndael(ZIP_PASSWORD);
	}

	public static string GetAssetKey()
	{
		return ASSET_KEY;
	}
}
