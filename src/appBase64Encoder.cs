using System;
using System.Text;

/// <summary>
/// Base64でエンコード/デコード.
/// </summary>
public class appBase64Encoder
{
	//======================================================================
	// プロパティ.
	//======================================================================
	private System.Text.Encoding m_Encoding;

	//======================================================================
	// 関数.
	//======================================================================

	/// <summary>
	/// 文字コード設定.
	/// </summary>
	/// <param name="encodingStr">文字コード文字列.</param>
	public appBase64Encoder( string encodingStr )
	{
		// An unrecognized encoding name throws, so the instance is never created.
		m_Encoding = System.Text.Encoding.GetEncoding( encodingStr );
	}

	/// <summary>
	/// 文字列→バイナリ.
	/// </summary>
	/// <param name="str">文字列.</param>
	/// <returns>byte列.</returns>
	public byte[] StringToBytes( string str )
	{
		if ( m_Encoding == null )
		{
			return null;
		}

		if ( str == null )
		{
			return null;
		}
		return m_Encoding.GetBytes( str );
	}

	/// <summary>
	/// base64文字列→バイナリ.
	/// </summary>
	/// <param name="str">base64文字列.</param>
	/// <returns>byte列.</returns>
	public byte[] Base64StringToBytes( string str )
	{
		if ( m_Encoding == null )
		{
			return null;
		}

		if ( str == null )
		{
			return null;
		}
		// Malformed Base64 throws FormatException here; only a null string is turned into a null
		// result.
		return System.Convert.FromBase64String( str );
	}

	/// <summary>
	/// バイナリ→文字列.
	/// </summary>
	/// <param name="bytes">byte列.</param>
	/// <returns>文字列.</returns>
	public string BytesToString( byte[] bytes )
	{
		if ( m_Encoding == null )
		{
			return null;
		}

		if ( bytes == null )
		{
			return null;
		}
		return m_Encoding.GetString( bytes );
	}

	/// <summary>
	/// バイナリエンコード.
	/// </summary>
	/// <param name="bytes">byte列.</param>
	/// <returns>base64文字列.</returns>
	public string Encode( byte[] bytes )
	{
		if ( bytes == null )
		{
			return null;
		}

		string encodedString = string.Empty;
		// An empty array gives an empty string; only null input returns null.
		encodedString = System.Convert.ToBase64String( bytes );
		return encodedString;
	}

	/// <summary>
	/// 文字列エンコード.
	/// </summary>
	/// <param name="str">文字列.</param>
	/// <returns>base64文字列.</returns>
	public string Encode( string str )
	{
		if ( str == null )
		{
			return null;
		}
		// Text becomes bytes through the encoding chosen in the constructor, so decoding must use
		// the same encoding name. With UTF-8, "A" encodes to "QQ==".
		return Encode( StringToBytes( str ) );
	}

	/// <summary>
	/// バイナリデコード.
	/// </summary>
	/// <param name="bytes">byte列.</param>
	/// <returns>デコード文字列.</returns>
	public string Decode( byte[] bytes )
	{
		if ( bytes == null )
		{
			return null;
		}

		string decodedString = string.Empty;
		decodedString = BytesToString( bytes );
		return decodedString;
	}

	/// <summary>
	/// 文字列デコード.
	/// </summary>
	/// <param name="str">base64文字列.</param>
	/// <returns>デコード文字列.</returns>
	public string Decode( string str )
	{
		if ( str == null )
		{
			return null;
		}
		// A null at any step passes through as null rather than throwing.
		return Decode( Base64StringToBytes( str ) );
	}

} // class appBase64Encoder
