/*
 * Value-type error record holding a code, a text and a sub text, where isError is true for any
 * code other than NONE. GetErrorText maps codes to display strings, and Print logs all three parts
 * as one warning. The | operators chain results: each returns a copy and writes into it only while
 * it holds no error, so the first error in a chain is kept and later ones are ignored. A Code
 * converts implicitly to sysError, so it can be used wherever a sysError is expected.
 */
using UnityEngine;

/// <summary>
/// エラー情報
/// </summary>
public struct sysError
{
	public enum Code
	{
		// 一般.
		FAILED				= -1,
		NONE				= 0,

		// Resources.
		RESOURCES_INVALIDDOWNLOADLIST		= 1000,
		RESOURCES_INVALIDDOWNLOAD			= 1001,
		RESOURCES_INVALIDLOAD				= 1002,
		RESOURCES_FILENOTFOUND				= 1003,
		RESOURCES_ASSETNOTFOUND				= 1004,
		RESOURCES_OBJECTNOTFOUND			= 1005,
		RESOURCES_TIMEOUT					= 1006,
		RESOURCES_WRITE_EXCEPTION			= 1007,

		// Network.
		NETWORK_FAILED						= 9000,
		NETWORK_TIMEOUT						= 9001,
	}

	/// <summary>
	/// This is the default value, with code NONE (0) and null texts, whereas the constructors store
	/// empty strings.
	/// </summary>
	public static sysError None = new sysError();

	//======================================================================
	// プロパティ.
	//======================================================================
	private Code	m_Code;
	private string	m_Text;
	private string	m_SubText;

	public bool isError { get { return m_Code != Code.NONE; } }

	/// <summary>
	/// エラーコード
	/// </summary>
	public Code code
	{
		get { return m_Code; }
		set { m_Code = value; }
	}

	/// <summary>
	/// エラーコードに対応した表示名
	/// </summary>
	public string codeText
	{
		get { return GetErrorText( m_Code ); }
	}

	/// <summary>
	/// テキスト
	/// </summary>
	public string text
	{
		get { return m_Text; }
		set { m_Text = value; }
	}

	/// <summary>
	/// サブテキスト
	/// </summary>
	public string subText
	{
		get { return m_SubText; }
		set { m_SubText = value; }
	}

	//======================================================================
	// 関数.
	//======================================================================
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="code">エラーコード</param>
	public sysError( Code code )
	{
		m_Code = code;
		m_Text = string.Empty;
		m_SubText = string.Empty;
	}

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="code">エラーコード</param>
	/// <param name="text">テキスト</param>
	public sysError( Code code, string text )
	{
		m_Code = code;
		m_Text = text;
		m_SubText = string.Empty;
	}

	/// <summary>
	/// エラーコード→表示テキスト.
	/// </summary>
	public static string GetErrorText( Code code )
	{
		switch( code )
		{
			// FAILED and NONE fall through to the generic text, so FAILED gives "エラー[FAILED]"; a
			// value outside the enum, such as (Code)5, gives "エラー[5]".
			case Code.FAILED:									break;
			case Code.NONE:										break;
			case Code.RESOURCES_INVALIDDOWNLOADLIST:			return "ダウンロードリストエラー";
			case Code.RESOURCES_INVALIDDOWNLOAD:				return "ダウンロードエラー";
			case Code.RESOURCES_INVALIDLOAD:					return "ロードエラー";
			case Code.RESOURCES_FILENOTFOUND:					return "ファイルが存在しません";
			case Code.RESOURCES_ASSETNOTFOUND:					return "アセットが存在しません";
			case Code.RESOURCES_OBJECTNOTFOUND:					return "オブジェクトが存在しません";
			case Code.RESOURCES_TIMEOUT:						return "タイムアウトしました";
			case Code.RESOURCES_WRITE_EXCEPTION:				return "ファイル書き込みに失敗しました";
			case Code.NETWORK_FAILED:							return "通信エラー";
			case Code.NETWORK_TIMEOUT:							return "タイムアウトしました";
		}
		return "エラー["+ code +"]";
	}

	/// <summary>
	/// クリア.
	/// </summary>
	public void Clear()
	{
		m_Code = Code.NONE;
		m_Text = string.Empty;
		m_SubText = string.Empty;
	}

	/// <summary>
	/// 出力.
	/// </summary>
	public void Print()
	{
		// Text is appended after a colon and the sub text in parentheses, each only when
		// non-empty; NETWORK_FAILED with text "x" logs "通信エラー:x".
		Debug.LogWarning( codeText + ( !string.IsNullOrEmpty( text ) ? ":" + text : string.Empty ) + ( !string.IsNullOrEmpty( subText ) ? "(" + subText + ")" : string.Empty ) );
	}

	/// <summary>
	/// 変換
	/// </summary>
	/// <param name="code"></param>
	public static implicit operator sysError( Code code )
	{
		return new sysError( code );
	}

	/// <summary>
	/// テキストの設定をしてオブジェクトを返します.
	/// </summary>
	/// <param name="text"></param>
	public static sysError operator | ( sysError info, string text )
	{
		// Only a non-error with non-empty text changes: it becomes FAILED with that text and keeps
		// its sub text. sysError.None | "msg" gives FAILED/"msg", while an existing error passes
		// through unchanged.
		if ( !info.isError && !string.IsNullOrEmpty( text ) )
		{
			info.m_Code = Code.FAILED;
			info.m_Text = text;
		}
		return info;
	}

	/// <summary>
	/// エラーコードを設定してオブジェクトを返します.
	/// </summary>
	/// <param name="code"></param>
	public static sysError operator | ( sysError info, Code code )
	{
		// Setting a code clears the text but keeps the sub text, and ORing in NONE leaves the
		// value a non-error.
		if ( !info.isError )
		{
			info.m_Code = code;
			info.m_Text = string.Empty;
		}
		return info;
	}

	/// <summary>
	/// 情報をコピーしてオブジェクトを返します.
	/// </summary>
	/// <param name="o"></param>
	public static sysError operator | ( sysError info, sysError o )
	{
		// All three fields are copied from o, so None | None stays None.
		if ( !info.isError )
		{
			info.m_Code = o.m_Code;
			info.m_Text = o.m_Text;
			info.m_SubText = o.m_SubText;
		}
		return info;
	}
}
