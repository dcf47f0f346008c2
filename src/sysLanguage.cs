using UnityEngine;

/// <summary>
/// 言語 ID.
/// NONE means no language folder; the game's data exists in Japanese only.
/// </summary>
public static class sysLanguage
{
	public const int NONE = -1;
	public const int JAPANESE = 0;

	//-------------------------------------------------------------
	public static int GetId(SystemLanguage language)
	{
		return (language == SystemLanguage.Japanese) ? JAPANESE : NONE;
	}

	//-------------------------------------------------------------
	//	フォルダ名などに付ける言語キー
	public static string GetKey(int language)
	{
		return (language == JAPANESE) ? "ja" : string.Empty;
	}
}
