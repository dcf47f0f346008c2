/*
 * NGUI sprite that, once given a URL, gets a BoxCollider2D matching its current size so it can
 * receive clicks. On click it opens the URL with Application.OpenURL.
 */
using UnityEngine;

/// <summary>
/// イベントメッセージ用スプライト.
/// </summary>
[AddComponentMenu("Scripts/Ui/appUIEventMessageSprite")]
public class appUIEventMessageSprite : UISprite
{
    private BoxCollider2D m_BoxCol = null;              //当たり判定用Box.
    private string m_StrValue1 = string.Empty;          //1つ目の汎用文字列.

    //---------------------------------
    // 関数.
    //---------------------------------
    /// <summary>
    /// URL登録.
    /// </summary>
    public void SetURLCollider( string url )
    {
        m_StrValue1 = url;
        //当たり判定適応.
        m_BoxCol = this.gameObject.AddComponent<BoxCollider2D>();
        // Each call adds another collider, and the size is read only once, so later resizes of the
        // sprite do not update it.
        m_BoxCol.size = localSize;
        m_BoxCol.offset = new Vector2( 0, 0 );
    }
    /// <summary>
    /// URLオープン.
    /// </summary>
    private void OnClick()
    {
        if ( !string.IsNullOrEmpty( m_StrValue1 ) )
        {
            Application.OpenURL( m_StrValue1 );
        }
    }


}
