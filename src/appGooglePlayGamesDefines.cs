/*
 * Holds compile-time string constants for Google Play Games achievement identifiers, the Android
 * package name and the iOS bundle identifier. C# inlines const values into callers at compile
 * time, so code that uses them must be recompiled after a value here changes.
 */
using UnityEngine;

/// <summary>
/// Google play games 用の各データ.
/// </summary>
public static class appGooglePlayGamesDefines
{
	// アチーブメントデータを登録
	public const string achievement_achievements1 = "YOUR_ACHIEVEMENT_ID_1";
	public const string achievement_achievements2 = "YOUR_ACHIEVEMENT_ID_2";
	public const string achievement_achievements3 = "YOUR_ACHIEVEMENT_ID_3";
	public const string achievement_achievements4 = "YOUR_ACHIEVEMENT_ID_4";
	public const string achievement_achievements5 = "YOUR_ACHIEVEMENT_ID_5";

	// パッケージ名.
	public const string package_name = "com.beldarix.blackknightstrikers";

	// iOS のバンドルID を取得.
	public const string BUNDLE_ID = "com.beldarix.blackknightstrikers";

}
