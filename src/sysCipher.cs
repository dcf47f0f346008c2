using System;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// 暗号化 (Rijndael, 128bit ブロック, CBC).
/// Data is padded with zeros to the block size: binary callers keep the original length
/// themselves (sysFileUtil's orgLength) and the string forms drop the trailing zeros. Strings
/// travel as UTF-8; the string forms of EncryptRijndael/DecryptRijndael use Base64 text.
/// </summary>
public class sysCipher
{
	//-------------------------------------------------------------
	//	共有鍵 (パスワードから作る鍵と初期化ベクトル)
	public class SharedKey
	{
		internal byte[] key;
		internal byte[] iv;
	}

	private static readonly byte[] SALT = Encoding.UTF8.GetBytes("sysCipher.SharedKey");

	private SharedKey m_Key;

	public SharedKey Key { get { return m_Key; } set { m_Key = value; } }

	//-------------------------------------------------------------
	public sysCipher()
	{
	}
	public sysCipher(SharedKey key)
	{
		m_Key = key;
	}

	//-------------------------------------------------------------
	//	共有鍵の作成
	public static SharedKey CreateSharedKey(string pass)
	{
		SharedKey sharedKey = new SharedKey();
		// A null password derives the same key as an empty one.
		using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(pass ?? string.Empty, SALT, 1000))
		{
			// Key and IV are consecutive bytes of one derivation stream. This order, the fixed
			// salt and the 1000 iterations all fix the output, so changing any of them makes
			// earlier ciphertext undecryptable.
			sharedKey.key = derive.GetBytes(16);
			sharedKey.iv = derive.GetBytes(16);
		}
		return sharedKey;
	}

	//-------------------------------------------------------------
	//	暗号化
	public byte[] EncryptRijndael(byte[] data)
	{
		if (data == null)
		{
			return null;
		}
		return Transform(data, 0, data.Length, true);
	}
	public byte[] EncryptRijndaelToByte(string text)
	{
		return EncryptRijndael(Encoding.UTF8.GetBytes(text ?? string.Empty));
	}
	public string EncryptRijndael(string text)
	{
		byte[] data = EncryptRijndaelToByte(text);
		return (data != null) ? Convert.ToBase64String(data) : string.Empty;
	}

	//-------------------------------------------------------------
	//	復号 (失敗時は null / 空文字)
	public byte[] DecryptRijndael(byte[] data, int offset, int length)
	{
		if (data == null)
		{
			return null;
		}
		return Transform(data, offset, length, false);
	}
	public string DecryptRijndaelToString(byte[] data)
	{
		byte[] plain = (data != null) ? DecryptRijndael(data, 0, data.Length) : null;
		// Strips the zero padding, and with it any NULs that ended the original text.
		return (plain != null) ? Encoding.UTF8.GetString(plain).TrimEnd('\0') : string.Empty;
	}
	public string DecryptRijndael(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		byte[] data;
		try
		{
			data = Convert.FromBase64String(text);
		}
		catch (FormatException)
		{
			// Invalid Base64 is treated like a failed decryption.
			return string.Empty;
		}
		return DecryptRijndaelToString(data);
	}

	//-------------------------------------------------------------
	private byte[] Transform(byte[] data, int offset, int length, bool encrypt)
	{
		if (m_Key == null)
		{
			// Without a key, the byte forms return null and the string forms return an empty
			// string.
			UnityEngine.Debug.LogError("sysCipher : no key");
			return null;
		}
		try
		{
			using (RijndaelManaged rijndael = new RijndaelManaged())
			{
				rijndael.BlockSize = 128;
				rijndael.Mode = CipherMode.CBC;
				// Output length rounds up to a multiple of 16 (20 bytes become 32), and decryption
				// returns the padded length as well.
				rijndael.Padding = PaddingMode.Zeros;
				using (ICryptoTransform transform = encrypt ? rijndael.CreateEncryptor(m_Key.key, m_Key.iv) : rijndael.CreateDecryptor(m_Key.key, m_Key.iv))
				{
					return transform.TransformFinalBlock(data, offset, length);
				}
			}
		}
		catch (CryptographicException e)
		{
			UnityEngine.Debug.LogWarning("sysCipher : " + e.Message);
			return null;
		}
	}
}
