/// <summary>
/// タグ付き文字列をラベルへ設定するユーティリティ.
/// </summary>
public static class UILabelExtUtil
{
	/// <summary>
	/// タグを解析した文字列を設定します.
	/// </summary>
	public static void SetTagText( UILabel label, string text )
	{
		SetTagText( label, text, null );
	}

	/// <summary>
	/// タグを解析した文字列を設定します. URLタグがあればリンクにし, onClick があれば押した時に呼びます.
	/// </summary>
	public static void SetTagText( UILabel label, string text, System.Action onClick )
	{
		if( label == null ) return;

		int mask = 0;
		// Null or empty text clears the label without parsing. The mask then stays 0, so no blink
		// or link is set up.
		label.text = string.IsNullOrEmpty( text ) ? string.Empty : appUiEventMessageParse.Parse( text, out mask );

		UILabelExt ext = label as UILabelExt;
		// A plain UILabel gets only the parsed text. Blinking and links need UILabelExt.
		if( ext == null ) return;

		if( appUiEventMessageParse.isOnBitColor( mask ) )
		{
			ext.SetBlink();
		}
		if( appUiEventMessageParse.isOnBitURL( mask ) )
		{
			appUiEventMessageParse.TagData data = appUiEventMessageParse.GetTagData( appUiEventMessageParse.FORMAT_CODE.URL );
			if( data != null )
			{
				ext.SetURLCollider( data.strValue1, data.strValue2 );
			}
		}
		// Assigned on every call, so a null onClick removes a callback set for earlier text.
		ext.onClickURL = onClick;
	}
}
