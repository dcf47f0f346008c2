using System.IO;
using UnityEngine;
using Xunit;

// sysSecurityPlayerPrefs as appPlayerPrefs keeps the settings: encrypted with sysCipher, checked by a hash entry,
// saved to the PlayerPrefs file and read at the next start.
public class SecurityPrefsTests
{
	static string FreshDataPath()
	{
		string dir = Path.Combine(Path.GetTempPath(), "tests-core-prefs-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		EngineHost.Reset();
		EngineHost.dataPath = dir;
		return dir;
	}

	[Fact]
	public void EncryptedValueSurvivesARestart()
	{
		string dir = FreshDataPath();
		const string option = "{\"_save_key_\":\"option\",\"bgm\":0.5}";
		sysSecurityPlayerPrefs.SetEncrypt("OPTION", option);
		sysSecurityPlayerPrefs.SetInt("count", 42);
		sysSecurityPlayerPrefs.Save();
		Assert.DoesNotContain("_save_key_", File.ReadAllText(Path.Combine(dir, "PlayerPrefs.txt")));

		EngineHost.dataPath = dir;	// drops the cached prefs: the file is read again, as at a new start
		Assert.Equal(option, sysSecurityPlayerPrefs.GetEncrypt("OPTION", "default"));
		Assert.Equal(42, sysSecurityPlayerPrefs.GetInt("count", -1));
		EngineHost.dataPath = null;
		Directory.Delete(dir, true);
	}

	[Fact]
	public void TamperedValueReadsAsDefault()
	{
		string dir = FreshDataPath();
		sysSecurityPlayerPrefs.SetEncrypt("OPTION", "{\"bgm\":0.5}");
		string stored = PlayerPrefs.GetString("OPTION");
		PlayerPrefs.SetString("OPTION", (stored[0] == 'A' ? "B" : "A") + stored.Substring(1));
		Assert.Equal("default", sysSecurityPlayerPrefs.GetEncrypt("OPTION", "default"));

		sysSecurityPlayerPrefs.SetInt("count", 42);
		PlayerPrefs.SetInt("count", 9999);
		Assert.Equal(-1, sysSecurityPlayerPrefs.GetInt("count", -1));

		// A value written past the wrapper has no hash entry and is not taken either.
		PlayerPrefs.SetString("raw", "value");
		Assert.Equal("default", sysSecurityPlayerPrefs.GetString("raw", "default"));
		EngineHost.dataPath = null;
		Directory.Delete(dir, true);
	}

	// Encryption asked of sysFileUtil with no shared key fails in sysCipher: the caller gets null, not its data unencrypted.
	[Fact]
	public void BinaryEncodeWithoutAKeyDoesNotWritePlainData()
	{
		byte[] data = System.Text.Encoding.UTF8.GetBytes("{\"bgm\":0.5}");
		Assert.Null(sysFileUtil.BinaryEncode(null, null, data, sysFileUtil.Options.ENCRYPT));
	}
}
