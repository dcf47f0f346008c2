/*
 * Keeps a cached visible rectangle for an NGUI scroll view's panel and answers visibility and
 * sizing questions about content inside it. Initialize reads the panel's base clip region and view
 * size, and stores the starting scroll position and clip offset. Update turns these into left-top
 * and right-bottom corners shifted by this object's local position. IsVisible tests rectangles
 * against those corners. ResizeBackWidget and IsEqualSize set and compare the background widget's
 * size, and ScrollReset restores the stored start state.
 */
using UnityEngine;

/// <summary>
/// スクロールビュー上下無限スクロール処理用.
/// </summary>
public class appUIScrollLoopView : MonoBehaviour
{
    //-----------------------------------
    // プロテクト.
    //-----------------------------------
    private UIPanel m_ScrollPanel = null;
    /// <summary>
    /// This object's own transform. Awake sets it after Initialize, so the first Update run from
    /// Initialize sees no offset.
    /// </summary>
    private Transform m_Transform = null;
    private bool m_IsInitialize = false;

    //-----------------------------------
    // メンバ.
    //-----------------------------------
    [SerializeField]
    private UIScrollView m_ScrollView = null;     //スクロールビュー.
    [SerializeField]
    private UIWidget m_BackWidget = null;         //バックサイズ用の背景Widget.

    public UIScrollView ScrollView
    {
        get { return m_ScrollView; }
    }

    public UIWidget BackWidget
    {
        get { return m_BackWidget; }
    }

    private Vector3 m_ViewPos = Vector3.zero;       //Panel位置.
    /// <summary>
    /// Corners in the panel's local space minus this object's local position, refreshed by Update.
    /// </summary>
    private Vector3 m_ViewLeftTop = Vector3.zero;   //Panel左上位置.
    private Vector3 m_ViewRightBottom = Vector3.zero;       //Panel右下位置.

    private Vector3 m_ClipRegion = Vector3.zero;    //クリップ領域.
    private Vector3 m_Center = Vector3.zero;        //クリップ領域中心.
    private Vector3 m_ViewSize = Vector3.zero;      //Clipサイズ？.

    /// <summary>
    /// Captured once in Initialize and restored by ScrollReset.
    /// </summary>
    private Vector3 m_ViewDefaultPos = Vector3.zero;        //View初期値.
    private Vector2 m_PanelDefaultOffset = Vector2.zero;    //Panel初期値.

    //============================
    // 関数.
    //============================
    /// <summary>
    /// 初期化.
    /// </summary>
    void Awake()
    {
        if ( !m_IsInitialize )
        {
            Initialize();
        }
        m_Transform = this.gameObject.transform;
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    void Initialize()
    {
        if ( m_ScrollView != null )
        {
            m_ScrollPanel = m_ScrollView.panel;
            // The base clip region excludes the clip offset that scrolling changes, so the cached
            // center stays at the panel's resting position.
            m_ClipRegion = m_ScrollView.panel.baseClipRegion;
            m_Center = new Vector2( m_ClipRegion.x, m_ClipRegion.y );
            m_ViewSize = m_ScrollView.panel.GetViewSize();

            //サイズを保存.
            m_ViewDefaultPos = m_ScrollView.transform.localPosition;
            m_PanelDefaultOffset = m_ScrollPanel.clipOffset;



            Update();
        }
        m_IsInitialize = true;
    }

    /// <summary>
    /// 更新.
    /// </summary>
    public void Update()
    {
        m_ViewPos = m_Transform != null ? m_Transform.localPosition : Vector3.zero;
        // For example, center (0,0), view size (400,600) and position (0,100) give left-top
        // (-200,200) and right-bottom (200,-400).
        m_ViewLeftTop = new Vector2( m_Center.x - m_ViewSize.x * 0.5f, m_Center.y + m_ViewSize.y * 0.5f ) - (Vector2)m_ViewPos;
        m_ViewRightBottom = new Vector2( m_Center.x + m_ViewSize.x * 0.5f, m_Center.y - m_ViewSize.y * 0.5f ) - (Vector2)m_ViewPos;
    }

    /// <summary>
    /// スクロールビュー設定.
    /// </summary>
    /// <param name="view"></param>
    public bool SetScrollView( UIScrollView view )
    {
        m_ScrollView = view;
        // Only the first assignment triggers Initialize. A later view is stored, but the cached
        // panel, region and defaults remain from the first.
        if ( !m_IsInitialize )
        {
            Initialize();
        }
        return ( m_ScrollView != null );
    }

    public bool SetScrollView( string name )
    {
        return SetScrollView( NGUIUtil.FindChildComponentAll<UIScrollView>( this.gameObject, name, true ) );
    }
    /// <summary>
    /// バックWidget設定.
    /// </summary>
    /// <param name="widget"></param>
    public bool SetBackWidget( UIWidget widget )
    {
        m_BackWidget = widget;
        return ( m_BackWidget != null );
    }

    public bool SetBackWidget( string name )
    {
        return SetBackWidget( NGUIUtil.FindChildComponentAll<UIWidget>( this.gameObject, name, true ) );
    }

    /// <summary>
    /// Widgetのサイズをリサイズ.
    /// </summary>
    /// <returns></returns>
    public bool ResizeBackWidget( Vector2 begin, Vector2 end )
    {
        //サイズ計算.
        Vector2 wsize = end - begin;
        // For example, begin (10,0) and end (0,300.5) give (-10,300.5), which the next overload
        // turns into 10 x 301.
        return ResizeBackWidget( wsize );
    }

    /// <summary>
    /// Widgetのサイズをリサイズ.
    /// </summary>
    /// <param name="size"></param>
    /// <returns></returns>
    public bool ResizeBackWidget( Vector2 size )
    {
        if ( m_ScrollView == null || m_BackWidget == null )
        {
            return false;
        }

        //Widget移動.リサイズはシステム側で行うので不要.
        //サイズ計算.
        m_BackWidget.width = Mathf.Abs( Mathf.CeilToInt( size.x ) );
        m_BackWidget.height = Mathf.Abs( Mathf.CeilToInt( size.y ) );



        //ドラッグ中断.
        m_ScrollView.Press( true );


        return true;
    }

    /// <summary>
    /// スクロールリセット
    /// </summary>
    public void ScrollReset()
    {
        if (m_ScrollView != null)
        {
            m_ScrollView.transform.localPosition = m_ViewDefaultPos;
        }
        if (m_ScrollPanel != null)
        {
            // Position and clip offset are restored together, since scrolling moves the transform
            // and shifts the clip offset by the opposite amount.
            m_ScrollPanel.clipOffset = m_PanelDefaultOffset;
        }
        Update();
    }

    /// <summary>
    /// 表示中かどうかチェック.
    /// </summary>
    /// <param name="widget"></param>
    /// <returns></returns>
    public bool IsVisible( UIWidget widget )
    {
        if ( m_ScrollPanel != null )
        {
            // Delegates to the panel's own test, and returns false when no panel has been cached.
            return m_ScrollPanel.IsVisible( widget );
        }

        return false;
    }

    /// <summary>
    /// 表示中かどうかチェック2.
    /// </summary>
    /// <param name="point"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    public bool IsVisible( Vector3 point, Vector3 size )
    {
        //チェックできない.
        if ( m_ScrollView == null || m_ScrollPanel == null )
        {
            return false;
        }
        //簡易チェック.
        if ( !m_IsInitialize )
        {
            Initialize();
        }

        // point is the rectangle's center and size its full extent. For example, point (0,0) and
        // size (100,50) give left-top (-50,25) and right-bottom (50,-25).
        Vector2 vHsize = new Vector2( size.x, size.y ) * 0.5f;
        Vector2 lct = new Vector2( point.x - vHsize.x, point.y + vHsize.y );
        Vector2 rbt = new Vector2( point.x + vHsize.x, point.y - vHsize.y );

        //右 < !左.
        if ( lct.x > m_ViewRightBottom.x )
        {
            // Any one separating edge means hidden. Touching edges still count as visible because
            // every comparison is strict.
            return false;
        }

        //下 > !上.
        if ( lct.y < m_ViewRightBottom.y )
        {
            return false;
        }

        //左 > !右.
        if ( rbt.x < m_ViewLeftTop.x )
        {
            return false;
        }

        //上 < !下.
        if ( rbt.y > m_ViewLeftTop.y )
        {
            return false;
        }

        //見える.
        return true;
    }

    /// <summary>
    /// 同じサイズチェック.
    /// </summary>
    /// <param name="size"></param>
    /// <returns></returns>
    public bool IsEqualSize(Vector2 size )
    {
        if ( m_BackWidget == null )
        {
            return false;
        }
        // Rounds up like ResizeBackWidget but without Abs, so only a non-negative size can match a
        // widget sized there.
        int wid = Mathf.CeilToInt( size.x );
        int hei = Mathf.CeilToInt( size.y );
        if ( m_BackWidget.width != wid )
        {
            return false;
        }
        if ( m_BackWidget.height != hei )
        {
            return false;
        }
        return true;
    }
}
