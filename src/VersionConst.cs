using UnityEngine;

/// <summary>
/// バージョン参照用.
/// </summary>
public static class VersionConst
{
	/// <summary>
	/// バージョン文字列.
	/// </summary>
	public const string		VERSION		= "1.4.2";
	/// <summary>
	/// バージョンのコードネーム.
	/// </summary>
	public const int		VERSION_CODE	= 101040201;
}
