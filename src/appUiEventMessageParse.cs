/*
 * Converts event message text with bracketed tags into NGUI label markup and per-line widgets.
 * Parse walks the string with SearchTag, which splits off the text before each tag. ParseCode
 * identifies the tag, ParseCodeValue stores its values in static scratch fields, and ApplyCode
 * turns the tag into replacement text. Each tag needing later handling sets a bit in the returned
 * mask and copies the scratch fields into a TagData list. ParseExt splits a message into lines,
 * runs Parse per line, and builds a sprite or label for each from the bits and GetTagData.
 */
using UnityEngine;
using System.Collections.Generic;	// List<>用
using System;		// String分割用

public static class appUiEventMessageParse
{
	public enum FORMAT_CODE
	{
		LINE_CENTER,	// 中央に整列
		CHARA_IMAGE,	// キャラ画像
		STAGE_ID,		// ステージ名
		ITEM,			// アイテム名
		COLOR,			// 色付きテキスト
		IMAGE,			// 画像
		SCALE,			// フォント倍率変更
		BANNER_EX,		// 広告バナー（拡張形式）
		BANNER,			// 広告バナー画像
		INVALID_URL,	// invalid urlタグ
		URL,			// urlタグ
		MAX,
		NONE
	}

	public static readonly string FORMAT_START_CHAR = "[";	// タグ開始文字
	public static readonly string FORMAT_END_CHAR = "]";	// タグ終了文字
	/// <summary>
	/// Checked in this order against a tag's first three characters, so longer codes come before
	/// the single letters they contain ("LC" before "C", "xb" before "b", "nu" before "u"); index i
	/// is FORMAT_CODE value i.
	/// </summary>
	private static readonly string[] FORMAT_CODES_CHAR = {			// higherを優先
		"LC",
		"IC",
		"ST",
		"IT",
		"C",
		"I",
		"S",
		"xb",
		"b",
		"nu",
		"u"
	};
	/// <summary>
	/// Indexed by the number in a C tag, which ParseCodeValue clamps to 0..9.
	/// </summary>
	private static readonly Color[] COLOR_TBL = {
		Color.black,	// 黒
		Color.blue,		// 青
		Color.red,		// 赤
		Color.magenta,	// 紫
		Color.green,	// 緑
		Color.cyan,		// 青緑
		Color.yellow,	// 黄
		Color.white,	// 白
		(Color.white + Color.yellow) * 0.5f,	// 肌色
		Color.grey,		// 灰色
	};

	/// <summary>
	/// Scratch values written by ParseCodeValue for the tag just parsed and copied into TagData by
	/// CreateTagData; they are not cleared between tags or calls.
	/// </summary>
	private static int s_IntValue = 0;					// タグ内の数値
	private static long s_LongValue = 0;				// タグ内の数値
	private static string s_StrValue1 = string.Empty;	// タグ内の文字列
	private static string s_StrValue2 = string.Empty;	// タグ内の文字列
	private static string s_AtlasName = string.Empty;	// タグ内の画像名
	
	/* Tagデータ */	
	public class TagData
	{
		public FORMAT_CODE tag;					// タグ
		public int intValue = 0;				// 数値
		public long longValue = 0;				// 数値
		public string strValue1 = string.Empty;	// 文字列
		public string strValue2 = string.Empty;	// 文字列
		public string altasName = string.Empty;	// 画像名
	}
	/* Tagデータ情報 */	
	private static List<TagData> s_TagDatas = new List<TagData>();

	public static string GetTagString( FORMAT_CODE code )
	{
		// MAX and NONE have no tag text; other codes map to their FORMAT_CODES_CHAR entry, e.g.
		// URL gives "u".
		if( code == FORMAT_CODE.MAX || code == FORMAT_CODE.NONE ) return string.Empty;
		return FORMAT_CODES_CHAR[ (int)code ];
	}

	// 画像名を取得
	public static string getAtlasName {  get {  return s_AtlasName; } }

	// パースして固有文字を漢字に変換する
	public static string Parse( string source )
	{
		int dummy = 0;
		return Parse( source, out dummy );
	}
	
	// パースして固有文字を漢字に変換する
	public static string Parse( string source, out int bitMask )
	{
		return Parse( source, out bitMask, Color.green );
	}
	
	// パースして固有文字を漢字に変換する
	public static string Parse( string source, out int bitMask, Color linkColor )
	{
		// Clears the previous call's tag data, so GetTagData sees only tags from the most recent
		// Parse.
		s_TagDatas.Clear();
		bitMask = 0;
		s_LinkColor = linkColor;
		// These are verbatim strings, so the two-character sequences backslash-r and backslash-t
		// are removed, and the literal text [LF] becomes a newline before tags are searched.
		string returnString = source.Replace( @"\r", string.Empty );
		returnString = returnString.Replace( @"\t", string.Empty );
		returnString = returnString.Replace( @"[LF]", "\n" );

		string retStr = string.Empty;
		FORMAT_CODE code = FORMAT_CODE.NONE;
		string str = string.Empty;
		string preStr = string.Empty;
		// Each pass consumes one tag and the text before it; SearchTag returns an empty remainder
		// once no "[" is left, ending the loop.
		while( !string.IsNullOrEmpty( returnString ) )
		{
			returnString = SearchTag( returnString, out preStr, out code, out str );
			string str1 = string.Empty;
			switch( code )
			{
				case FORMAT_CODE.COLOR:		// 色付きテキスト
					str1 = preStr + ApplyCode( code, str );
					// Only grey (table index 9) sets the COLOR bit and records tag data, which
					// ParseExt uses to make the line blink; other colors only add markup.
					if( 9 == s_IntValue )	// 灰色
					{
						// Masking with 0x1f keeps the shift in 0..31; every FORMAT_CODE is below
						// 32, so the bit number equals the enum value, e.g. URL (10) sets 1024.
						bitMask = bitMask | 1 << ( (int)code & 0x1f );	// 32ビットを超えないように
						s_TagDatas.Add( CreateTagData( code ) );
					}
					break;
				case FORMAT_CODE.URL:		// url
					str1 = preStr + ApplyCode( code, str );
					bitMask = bitMask | 1 << ( (int)code & 0x1f );
					s_TagDatas.Add( CreateTagData( code ) );
					break;
				case FORMAT_CODE.INVALID_URL:		// url
					str1 = preStr + ApplyCode( code, str );
					bitMask = bitMask | 1 << ( (int)code & 0x1f );
					s_TagDatas.Add( CreateTagData( code ) );
					break;
				case FORMAT_CODE.LINE_CENTER:	// 中央揃え
					// For LC, str is whatever follows "LC" inside the brackets, usually empty; the
					// tag only marks the line for centering.
					str1 = preStr + str;
					bitMask = bitMask | 1 << ( (int)code & 0x1f );
					break;
				case FORMAT_CODE.BANNER:		// 画像（バナー）タグ
					str1 = preStr + str;
					bitMask = bitMask | 1 << ( (int)code & 0x1f );
					s_TagDatas.Add( CreateTagData( code ) );
					break;
				case FORMAT_CODE.BANNER_EX:		// 画像（バナー）タグ
					str1 = preStr + str;
					bitMask = bitMask | 1 << ( (int)code & 0x1f );
					s_TagDatas.Add( CreateTagData( code ) );
					break;
				case FORMAT_CODE.CHARA_IMAGE:	// 画像
				case FORMAT_CODE.IMAGE:
					str1 = preStr + str;
					bitMask = bitMask | 1 << ( (int)code & 0x1f );
					s_TagDatas.Add( CreateTagData( code ) );
					break;
				case FORMAT_CODE.SCALE:
					// Text inside an S tag is dropped; only the scale number survives, in the tag
					// data.
					str1 = preStr;
					bitMask = bitMask | 1 << ( (int)code & 0x1f );
					s_TagDatas.Add( CreateTagData( code ) );
					break;
				case FORMAT_CODE.STAGE_ID:		// ステージ名表示
				case FORMAT_CODE.ITEM:			// アイテム名表示
					// Stage and item tags are replaced by the looked-up name but set no bit and
					// record no tag data.
					str1 = preStr + ApplyCode( code, str );
					break;
				default:
					// NONE covers both tag-free tail text and bracket contents no code matched;
					// either way only the preceding text is kept.
					str1 = preStr;
					break;
			}
			retStr += str1;
		}

		return retStr;
	}

	/* タグデータを作成 */
	private static TagData CreateTagData( FORMAT_CODE code )
	{
		TagData tagData = new TagData();
		tagData.tag = code;
		tagData.intValue = s_IntValue;
		tagData.longValue = s_LongValue;
		tagData.strValue1 = s_StrValue1;
		tagData.strValue2 = s_StrValue2;
		tagData.altasName = s_AtlasName;
		return tagData;
	}
	
	/* バナースプライトをセットする */
	private static void SetBannerSprite( TagData data, appUIEventMessageSprite sprite )
	{
		// Resolves the tag's atlas, sets the sprite name with ".png" removed, and sizes the sprite
		// to the atlas sprite; each missing piece is logged and leaves the sprite partly set.
		appUIAtlasContainer.TexInfo texInfo = appUIAtlasContainer.instance.GetTexInfo( data.altasName );
		if ( texInfo != null )
		{
			sprite.atlas = texInfo.atlas;
			if( sprite.atlas != null )
			{
				sprite.spriteName = data.strValue1.Replace( ".png", string.Empty );
				UISpriteData atlasSprite = sprite.GetAtlasSprite();
				if( atlasSprite != null ){
					sprite.width = atlasSprite.width;
					sprite.height = atlasSprite.height;
				}else{
					appDebugMenu.LogError( "atlas( " + data.altasName + " )  dont have sprite >> " + sprite.spriteName );
				}
				
				sprite.depth = 2;
				
				// The text after the sprite name in the tag, when present, goes to the sprite's
				// URL collider.
				if( !string.IsNullOrEmpty( data.strValue2 ) ){
					sprite.SetURLCollider( data.strValue2 );
				}
			}else{
				appDebugMenu.LogError( "texInfo dont have altas >> " + data.altasName );
			}
		}
		else {
			appDebugMenu.LogError( "AtlasContainer dont have >> " + data.altasName);
		}
	}

	// 拡張指定のついたテキスト（改行付テキスト）へのパース
	public static void ParseExt( string source, UIGridArrange grid )
	{
		if( string.IsNullOrEmpty( source ) || grid == null ) return;

		// フォントに使う標準のベースラベルを作っておく
		UILabelExt baseLabel = NGUIUtil.FindChildComponentAll<UILabelExt>( grid, "text", true );

		if( baseLabel == null ) return;

		// ルートにぶら下がる昔作ったオブジェクトを削除
		if( grid.transform.childCount > 1 )
		{
			// Every child except the template is destroyed, removing objects built by an earlier
			// call.
			for( int i = 0;i < grid.transform.childCount;i++ )
			{
				Transform t = grid.transform.GetChild( i );
				if( t != null && baseLabel.gameObject != t.gameObject ){
					GameObject.Destroy( t.gameObject );
				}
			}
		}

		// Here "\\r\n" is a backslash, an r and a real newline, and @"\n" is a backslash and n;
		// both become [LF] so the split yields one segment per line.
		source = source.Replace( @"\t", string.Empty );
		source = source.Replace( "\\r\n", "[LF]" );
		source = source.Replace( @"\n", "[LF]" );

		// StringSplitOptions.None keeps empty segments, so "A[LF][LF]B" gives three segments and a
		// blank line still gets an object.
		string[] split = source.Split( new string[]{ "[LF]" }, StringSplitOptions.None );
		int languageNum = split.Length;

		// One object is requested per segment, and idx walks them in step with the segments.
		GameObject[] grids = appUIUtil.CreateNewObjects( baseLabel.gameObject, languageNum );

		int idx = 0;
		for( int i = 0;i < split.Length;i++ )
		{
			if( split[ i ] == null ) continue;
			int bitMask = 0;
			// Parse runs per line, so GetTagData below reads only this line's tags.
			string str = Parse( split[ i ], out bitMask );

			// Banner lines become sprites with no label; BANNER is checked before BANNER_EX, so a
			// line with both uses the plain banner.
			if( isOnBit( bitMask , FORMAT_CODE.BANNER ) )
			{
				appUIEventMessageSprite sprite = grids[ idx ].AddComponent<appUIEventMessageSprite>();
				sprite.name = "sprite";
				sprite.pivot = UIWidget.Pivot.Top;
				TagData data = GetTagData( FORMAT_CODE.BANNER );
				if( data != null ){
					SetBannerSprite( data, sprite );
				}
			}
			else if( isOnBit( bitMask , FORMAT_CODE.BANNER_EX ) )
			{
				appUIEventMessageSprite sprite = grids[ idx ].AddComponent<appUIEventMessageSprite>();
				sprite.name = "sprite";
				sprite.pivot = UIWidget.Pivot.Top;
				TagData data = GetTagData( FORMAT_CODE.BANNER_EX );
				if( data != null ){
					SetBannerSprite( data, sprite );
				}
			}
			else
			{
				// フォント情報を保持しておく
				Color fontColor = baseLabel.color;
				// ベースラベルにフォント情報のみ付いたカラにくっつける
				UILabelExt label = grids[ idx ].AddComponent<UILabelExt>();
				label.trueTypeFont = baseLabel.trueTypeFont;
				label.alignment = baseLabel.alignment;
				label.width = baseLabel.width;
				label.height = baseLabel.height;
				label.depth = baseLabel.depth;
				label.fontSize = baseLabel.fontSize;
				label.overflowMethod = baseLabel.overflowMethod;
				// An empty parse result is replaced by a newline so the label is not empty.
				label.text = string.IsNullOrEmpty( str ) ? "\n" : str;
				// 文字色が変更されていた場合通常の文字色確定した後にする
				if( fontColor != Color.white )
				{
					label.text = "[" + appUIUtil.ColorToHexStringRGB( fontColor ) + "]" + label.text + "[-]";
				}
				label.pivot = UIWidget.Pivot.Top;
				// The alignment copied from the template is overridden: center for an LC line,
				// left otherwise.
				if( isOnBit( bitMask , FORMAT_CODE.LINE_CENTER ) )
				{
					label.alignment = NGUIText.Alignment.Center;
				}
				else
				{
					label.alignment = NGUIText.Alignment.Left;
				}
				if( isOnBit( bitMask , FORMAT_CODE.SCALE ) )
				{
					TagData data = GetTagData( FORMAT_CODE.SCALE );
					if( data != null ){
						float fontScale = 1;
						// Scale 1 keeps the size, 2 gives 1.5x, 3 gives 2x and any other number
						// 1x. Example: fontSize 20 with [S2] becomes 30.
						if( data.intValue == 1 ){
							fontScale = 1;
						}else if( data.intValue == 2 ){
							fontScale = 1.5f;
						}else if( data.intValue == 3 ){
							fontScale = 2.0f;
						}
						label.fontSize = (int)(label.fontSize * fontScale);
					}
				}
				// The COLOR bit is set only for grey, so only grey-tagged lines blink; a line with
				// both a grey tag and a URL gets the blink and no URL collider.
				if( isOnBit( bitMask , FORMAT_CODE.COLOR ) )
				{
					label.SetBlink();
				}
				else if( isOnBit( bitMask, FORMAT_CODE.URL ) )
				{
					// SetURLCollider receives strValue1 then strValue2; for "u:A|B" that is B then
					// A, and without a bar it is the whole text and an empty string.
					TagData data = GetTagData( FORMAT_CODE.URL );
					if( data != null ){
						label.SetURLCollider( data.strValue1, data.strValue2 );
					}
				}
			}
			idx++;
		}

		grid.Reposition();
	}

	//	ビット上がっているかチェック
	private static bool isOnBit( int mask , FORMAT_CODE code )
	{
		return ( 0 != ( mask & ( 1 << (int)code ) ) );
	}
	public static bool isOnBitColor( int mask )
	{
		return isOnBit( mask , FORMAT_CODE.COLOR );
	}
	public static bool isOnBitURL( int mask )
	{
		return isOnBit( mask, FORMAT_CODE.URL );
	}
	
	/* タグデータを取得する */
	public static TagData GetTagData( FORMAT_CODE code )
	{
		// Returns the first tag with this code recorded by the most recent Parse, or null.
		if( s_TagDatas != null && s_TagDatas.Count > 0 ){
			return s_TagDatas.Find ( delegate(TagData o) {
				return ( o.tag == code );
			} );
		}
		return null;
	}

	// フォーマットを検索し、タグコードとテキストを返す
	private static string SearchTag( string target, out string preText, out FORMAT_CODE code, out string codeText )
	{
		code = FORMAT_CODE.NONE;
		preText = string.Empty;
		codeText = string.Empty;

		int startIdx;
		// Only the first "[" is used; the text before it becomes preText.
		startIdx = target.IndexOf( FORMAT_START_CHAR );

		if( startIdx != -1 )
		{
			preText = target.Substring( 0, startIdx );	// フォーマット直前に付いたテキストを取得
			target = target.Substring( startIdx + 1 );	// フォーマット検索途中のテキスト

			// 終了文字がついてるか調べる
			int endIdx = target.IndexOf( FORMAT_END_CHAR );
			// Without a closing "]" the code stays NONE, codeText stays empty and the text after
			// the "[" is returned for the next pass, so the "[" itself is dropped.
			if( endIdx != -1 )
			{
				// 終了文字がついてれば文字列記録
				codeText = target.Substring( 0, endIdx );
				target = target.Substring( endIdx + 1 );

				// FORMAT記号解析を実行
				codeText = ParseCode( codeText, out code );
			}
		}
		else
		{
			// フォーマットでなければまるごとテキストコードへ
			preText = target;
			codeText = string.Empty;

			return string.Empty;
		}
		return target;
	}

	// タグを解析してコードと最終テキストを取得する
	public static string ParseCode( string target, out FORMAT_CODE code )
	{
		code = FORMAT_CODE.NONE;
		// 頭3文字が解析対象(3文字以下になる場合そのまま使用)
		string headStr3 = ( target.Length > 3 ? target.Substring( 0, 3 ) : target );
		int tagMax = (int)FORMAT_CODE.MAX;
		for( int i = 0;i < tagMax;i++ )
		{
			if( headStr3.IndexOf( FORMAT_CODES_CHAR[ i ] ) != -1 )
			{
				code = (FORMAT_CODE)i;
				target = target.Substring( FORMAT_CODES_CHAR[ i ].Length );
				target = ParseCodeValue( target, code );
				
				break;
			}
		}

		return target;
	}
	
	// タグを解析して最終テキストを取得する
	private static string ParseCodeValue( string target, FORMAT_CODE code )
	{
		switch( code )
		{
			case FORMAT_CODE.COLOR:
			{
				// Form "C<index>:<text>": the index is clamped into the color table and the text
				// after the colon is returned; without a colon or a valid number the text is
				// returned unchanged.
				int separateIdx = target.IndexOf( ':' );
				if( separateIdx != -1 )
				{
					string intStr = target.Substring( 0, separateIdx );
					if( int.TryParse( intStr, out s_IntValue ) )
					{
						if( s_IntValue < 0 || s_IntValue >= COLOR_TBL.Length )
						{
							appDebugMenu.LogError( "Cタグ: 数値範囲外 >> " + s_IntValue );

							s_IntValue = Mathf.Clamp( s_IntValue, 0, COLOR_TBL.Length - 1 );
						}
						
						// タグ後のテキストを求める
						target = target.Substring( separateIdx + 1 );
					}
					else
					{
						appDebugMenu.LogError( "Cタグ: 数値が適切でない >> " + intStr );
					}
				}
				else
				{
					appDebugMenu.LogError( "Cタグ: コロンがありません" );
				}

				break;
			}
			case FORMAT_CODE.INVALID_URL:
			{
				// Form "nu:<text>": only the part after the colon is kept as the shown text.
				int separateIdx = target.IndexOf( ':' );
				if( separateIdx != -1 )
				{
					// タグ後のテキストを求める
					target = target.Substring( separateIdx + 1 );
				}
				else
				{
					appDebugMenu.LogError( "nuタグ: コロンがありません" );
				}
				
				break;
			}
			case FORMAT_CODE.URL:
			{
				// Form "u:<A>|<B>" or "u:<A>": with a bar, A goes to s_StrValue2, B to s_StrValue1
				// and the returned text is empty; without one, A goes to s_StrValue1 and
				// s_StrValue2 is cleared.
				int separateIdx = target.IndexOf( ':' );
				if( separateIdx != -1 )
				{
					// タグ後のテキストを求める
					target = target.Substring( separateIdx + 1 );
					// 文字列が指定されているかチェック
					separateIdx = target.IndexOf( '|' );
					if( separateIdx != -1 )
					{
						// 指定されていればそこまでを文字列として取得する
						s_StrValue2 = target.Substring( 0, separateIdx );
						// タグ後のテキストを求める
						target = target.Substring( separateIdx + 1 );
						s_StrValue1 = target;
						target = string.Empty;
					}else{
						// 文字列が指定されていなければ URL指定
						s_StrValue1 = target;
						s_StrValue2 = string.Empty;
					}
				}
				else
				{
					appDebugMenu.LogError( "uタグ: コロンがありません" );
				}
				
				break;
			}
			case FORMAT_CODE.BANNER:
			{
				// Form "b:<sprite>|<rest>": the sprite name goes to s_StrValue1 and the rest to
				// s_StrValue2, and the atlas is always atlas_infoimage.
				int separateIdx = target.IndexOf( ':' );
				if( separateIdx != -1 )
				{
					// タグ後のテキストを求める
					target = target.Substring( separateIdx + 1 );
					int separateIdx2 = target.IndexOf( '|' );
					// スプライト名が指定されているかチェック
					if( separateIdx2 != -1 )
					{
						// 指定されていればそこまでをスプライト名として取得する
						s_StrValue1 = target.Substring( 0, separateIdx2 );
						// タグ後のテキストを求める
						target = target.Substring( separateIdx2 + 1 );
						s_StrValue2 = target;
						target = string.Empty;
					}else{
						// 文字列が指定されていなければ スプライト名指定
						s_StrValue1 = target;
						s_StrValue2 = string.Empty;
					}
					s_AtlasName = "atlas_infoimage";
				}
				else
				{
					appDebugMenu.LogError( "bタグ: コロンがありません" );
				}
				break;
			}
			case FORMAT_CODE.BANNER_EX:
			{
				// Form "xb:<atlas>|<sprite>|<rest>". Example: "xb:summer|top.png" sets
				// atlas_banner_summer and sprite top.png, and an empty atlas part gives
				// atlas_banner; without the first bar only an error is logged.
				int separateIdx = target.IndexOf( ':' );
				if( separateIdx != -1 )
				{
					// タグ後のテキストを求める
					target = target.Substring( separateIdx + 1 );
					int separateIdx2 = target.IndexOf( '|' );
					// アトラス名が指定されているかチェック
					if( separateIdx2 != -1 )
					{
						// 指定されていればそこまでをアトラス名として取得する
						string atlasName = target.Substring( 0, separateIdx2 );
						// タグ後のテキストを求める
						target = target.Substring( separateIdx2 + 1 );

						if( !string.IsNullOrEmpty( atlasName ) )
						{
							s_AtlasName = "atlas_banner_" + atlasName;
						}
						else
						{
							s_AtlasName = "atlas_banner";
						}
						
						int separateIdx3 = target.IndexOf( '|' );
						// スプライト名が指定されているかチェック
						if( separateIdx3 != -1 )
						{
							// 指定されていればそこまでをスプライト名として取得する
							s_StrValue1 = target.Substring( 0, separateIdx3 );
							// タグ後のテキストを求める
							target = target.Substring( separateIdx3 + 1 );
							s_StrValue2 = target;
							target = string.Empty;
						}else{
							// 文字列が指定されていなければ スプライト名指定
							s_StrValue1 = target;
							s_StrValue2 = string.Empty;
						}
					}
					else
					{
						appDebugMenu.LogError( "xbタグ: 縦棒がありません" );
					}
				}
				else
				{
					appDebugMenu.LogError( "xbタグ: 縦棒がありません" );
				}
				break;
			}
			case FORMAT_CODE.STAGE_ID:
			case FORMAT_CODE.ITEM:
			{
				// ST and IT tags carry a numeric ID read into s_LongValue for ApplyCode; TryParse
				// leaves 0 on failure.
				if( long.TryParse( target , out s_LongValue ) )
				{
				}
				else
				{
					appDebugMenu.LogError( FORMAT_CODES_CHAR[ (int)code ] + "タグ: IDが不正" );
				}
				
				break;
			}
			case FORMAT_CODE.SCALE:
			{
				// S tags carry the number ParseExt maps to a font multiplier; a failed parse
				// leaves 0, which ParseExt treats as 1x.
				if( int.TryParse( target , out s_IntValue ) )
				{
	
				}
				else
				{
					appDebugMenu.LogError( "SCALEタグ: IDが不正" );
				}
				
				break;
			}
		}
		
		return target;
	}
	
	// タグのIDから置き換え文字列に変換
	private static string ApplyCode( FORMAT_CODE code, string str )
	{
		switch( code )
		{
			case FORMAT_CODE.LINE_CENTER: {}
				break;
			case FORMAT_CODE.SCALE: {}
				break;
			case FORMAT_CODE.STAGE_ID:
			{
				// Tries stage data by the ID cast to int, then quest data by the ID's text; if
				// both miss, str stays as the ID text.
				appStageParam.Data stageData = appStageParam.GetData( (int)s_LongValue );
				if( stageData != null ){
					str = stageData.GetName();
					break;
				}else{
					appStageParam.QuestData stageQuestData = appStageParam.GetQuestData( s_LongValue.ToString() );
					if( stageQuestData != null ){
						str = stageQuestData.GetName();
					}
				}
				break;
			}
			case FORMAT_CODE.ITEM:
			{
				// Tries the five item tables in order and uses the first name found; if none
				// match, str is unchanged.
				appItemParam.BuildupData data = appItemParam.GetBuildupData( s_LongValue );
				if( data != null ){
					str = data.GetName();
					break;
				}else{
					appItemParam.EvolutionData data2 = appItemParam.GetEvolutionData( s_LongValue );
					if( data2 != null ){
						str = data2.GetName();
						break;
					}else{
						appItemParam.QuestData data3 = appItemParam.GetQuestData( s_LongValue );
						if( data3 != null ){
							str = data3.GetName();
							break;
						}else{
							appItemParam.QuestEffectData data4 = appItemParam.GetQuestEffectData( s_LongValue );
							if( data4 != null ){
								str = data4.GetName();
								break;
							}else{
								appItemParam.TicketData data5 = appItemParam.GetTicketData( s_LongValue );
								if( data5 != null ){
									str = data5.GetName();
									break;
								}
							}
						}
					}
				}
				break;
			}
				
			case FORMAT_CODE.COLOR:
			{
				// Wraps the text in NGUI color markup for the table entry, closed with [-].
				Color color = COLOR_TBL[ s_IntValue ];
				str = "[" + appUIUtil.ColorToHexStringRGB(color) + "]" + str + "[-]";	// 色付け		
				break;
			}
			case FORMAT_CODE.INVALID_URL:
			{
				// Invalid links are underlined in the fixed grey s_InvalidLinkColor.
				str = "[u][" + appUIUtil.ColorToHexStringRGB(s_InvalidLinkColor) + "]"
					  + str + "[-][/u]";	// 色付け		
				break;
			}
			case FORMAT_CODE.URL:
			{
				// The link shows strValue2 (the label) when set, otherwise strValue1.
				if( !string.IsNullOrEmpty( s_StrValue2 ) ){
					str = "[u][" + appUIUtil.ColorToHexStringRGB(s_LinkColor) + "]"
						  + s_StrValue2 + "[-][/u]";	// 色付け		
				}else{
					str = "[u][" + appUIUtil.ColorToHexStringRGB(s_LinkColor) + "]"
						  + s_StrValue1 + "[-][/u]";	// 色付け		
				}
				break;
			}
		}
		
		return str;
	}

	/// <summary>
	/// Set on each Parse call; the overloads without a color pass green.
	/// </summary>
	private static Color s_LinkColor = Color.green;			// リンクカラー
	private static Color s_InvalidLinkColor = new Color( 0.3f, 0.3f, 0.3f, 1f );	// 無効リンクカラー
}
