/*
 * Wraps PlayerPrefs so each stored value is paired with an MD5 over its type tag, a private string
 * and the value, saved under key + "_encryption_check". Getters return the stored value only when
 * the recomputed digest matches; otherwise they return the default. Encrypted strings go through
 * sysCipher with a shared key and are then stored and checked like plain strings.
 */
using UnityEngine;

public class sysSecurityPlayerPrefs
{
    /********************************************************************************/
    // PlayerPrefs wrapper
    /********************************************************************************/
    private static string   m_PrivateKey = "PRIVATE_KEY_PLACEHOLDER";
    private static sysCipher.SharedKey m_SharedKey = sysCipher.CreateSharedKey("SHARED_KEY_PLACEHOLDER");

    public static string Md5(string strToEncrypt, System.Text.Encoding enc)
    {
        return sysHelper.CalcMd5(strToEncrypt, enc);
    }

    public static string Md5(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        return sysHelper.CalcMd5(strToEncrypt, ue);
    }

	public static void SaveHashCode(string key, string type, string value)
    {
		// The type tag is part of the digest, so a key written by SetInt fails the check when it
		// is read with GetString.
		string hashcode = Md5(type +"_"+ m_PrivateKey +"_"+ value);
        PlayerPrefs.SetString(key +"_encryption_check", hashcode);
    }

    public static bool CheckHashCode(string key, string type, string value)
    {
        string actualHashcode = Md5(type +"_"+ m_PrivateKey +"_"+ value);
        if (!PlayerPrefs.HasKey(key +"_encryption_check")) return false;

        string savedHashcode = PlayerPrefs.GetString(key +"_encryption_check");
        return (savedHashcode == actualHashcode) ? true : false;
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        SaveHashCode(key, "int", value.ToString());
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
        // Floats are checked to three decimals: 1.2345 is hashed as 1234, so changes below 0.001
        // are not detected.
        SaveHashCode(key, "float", Mathf.Floor(value * 1000).ToString());
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        SaveHashCode(key, "string", value);
    }
    
    public static void SetEncrypt(string key, string value)
    {
		// The ciphertext is what SetString stores and hashes, so the check covers the encrypted
		// form.
		sysCipher cipher = new sysCipher();
		cipher.Key = m_SharedKey;

		// 暗号化
		SetString(key, cipher.EncryptRijndael(value));
    }

    public static int GetInt(string key, int defaultValue)
    {
        // A missing key reads as 0 but has no check entry, so CheckHashCode fails and defaultValue
        // is returned.
        int value = PlayerPrefs.GetInt(key);
        return (CheckHashCode(key, "int", value.ToString()) == true) ? value : defaultValue;
    }
    
    public static int GetInt(string key)
    {
		return GetInt(key, 0);
    }

    public static float GetFloat(string key, float defaultValue)
    {
        float value = PlayerPrefs.GetFloat(key);
        return (CheckHashCode(key, "float", Mathf.Floor(value * 1000).ToString()) == true) ? value : defaultValue;
    }
    
    public static float GetFloat(string key)
    {
		return GetFloat(key, 0);
    }

    public static string GetString(string key, string defaultValue)
    {
        string value = PlayerPrefs.GetString(key);
        return (CheckHashCode(key, "string", value) == true) ? value : defaultValue;
    }
    
    public static string GetString(string key)
    {
		return GetString(key, string.Empty);
    }
    
    // 暗号化されたデータから取り出し
    public static string GetEncrypt(string key, string defaultValue)
    {
        string value = PlayerPrefs.GetString(key);
        // Decryption happens only after the stored ciphertext passes the check.
        return (CheckHashCode(key, "string", value) == true) ? new sysCipher() { Key = m_SharedKey }.DecryptRijndael(value) : defaultValue;
    }
    
    public static string GetEncrypt(string key)
    {
		return GetEncrypt(key, string.Empty);
    }
    
    // キーの検索
    public static bool HasKey(string key)
    {
        // Only the value key is looked at, so a value without a valid check entry still counts as
        // present.
        return PlayerPrefs.HasKey(key);
    }
    
    // キーの削除
    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
		// The check entry is removed as well, so no stale digest is left behind.
		PlayerPrefs.DeleteKey(key + "_encryption_check");
    }
    
    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
