using System.Collections;
using UnityEngine;

/// <summary>
/// タグ表示(点滅, URLリンク)に対応したラベル.
/// </summary>
[AddComponentMenu("Scripts/Ui/UILabelExt")]
public class UILabelExt : UILabel
{
	/// <summary>
	/// Alpha switches every 0.5 s, giving a full bright and dim cycle each second.
	/// </summary>
	private static float BLINK_INTERVAL = 0.5f;		// 点滅の間隔

	public NGUIText.Alignment alignment;			// 文字揃え
	public Object trueTypeFont;						// フォント

	private string m_URL = string.Empty;			// リンク先
	private System.Action m_OnClickURL = null;		// リンクを押した時の処理

	/// <summary>
	/// リンクを押した時の処理. 設定するとURLを開く代わりに呼ばれます.
	/// </summary>
	public System.Action onClickURL { set { m_OnClickURL = value; } }

	/// <summary>
	/// 点滅を開始します.
	/// </summary>
	public void SetBlink()
	{
		// Each call starts a further Blink coroutine next to any already running.
		StartCoroutine( Blink() );
	}

	/// <summary>
	/// URLを登録し, ラベルの大きさで当たり判定を付けます.
	/// </summary>
	public void SetURLCollider( string url, string text )
	{
		m_URL = url;
		BoxCollider2D box = GetComponent<BoxCollider2D>();
		if( box == null )
		{
			box = gameObject.AddComponent<BoxCollider2D>();
		}
		// Sized from localSize at call time, so it has to run after the label text is set.
		box.size = localSize;
		box.offset = new Vector2( 0, 0 );
	}

	private IEnumerator Blink()
	{
		while( true )
		{
			// Alternates between 1.0 and 0.2. Any alpha above 0.5 counts as the bright phase.
			alpha = ( alpha > 0.5f ) ? 0.2f : 1.0f;
			yield return new WaitForSeconds( BLINK_INTERVAL );
		}
	}

	/// <summary>
	/// URLオープン.
	/// </summary>
	private void OnClick()
	{
		// A set callback takes priority, and the URL is then not opened.
		if( m_OnClickURL != null )
		{
			m_OnClickURL();
		}
		else if( !string.IsNullOrEmpty( m_URL ) )
		{
			Application.OpenURL( m_URL );
		}
	}
}
