/*
 * Manages a serialized list of keyed windows, each with an optional background of its own, plus a
 * shared default background, and keeps at most one window current. Activate finds an entry through
 * GetWindowObject and opens its window. When asked, it also opens the entry's background, or the
 * default one, and remembers both. Disactivate closes the remembered window and, when asked, the
 * remembered background. Because Activate does nothing while a window is current, calls must
 * alternate Activate and Disactivate. Enable and Disable switch the GameObjects of every listed
 * window and background on or off. IsOpen and IsClose ask every listed window for its state.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// NGUIWindowListクラス
/// ウィンドウウィジェット管理クラス
/// </summary>
[AddComponentMenu("Scripts/System/NGUI/NGUIWindowList")]
public class NGUIWindowList : MonoBehaviour
{
    // [Serialize Field] Script //
    [System.Serializable]
    public class WindowObject
    {
        /// <summary>
        /// Matched by exact string equality in the Find calls below; when keys repeat, only the
        /// first entry in the list is ever found.
        /// </summary>
        public string key;
        public NGUIWindowBase obj;
        /// <summary>
        /// Optional per-window background; when it is null, Activate with back set falls back to
        /// the shared m_Background.
        /// </summary>
        public NGUIWindowBase background;
    }

    // [Serialize Field] Object //
    [SerializeField]
    private NGUIWindowBase m_Background = null;

    // [Serialize Field] Value //
    [SerializeField]
    private List<WindowObject> m_Objects = new List<WindowObject>();

    // Member Variable //
    private NGUIWindowBase m_Current = null;
    /// <summary>
    /// Set by Activate; Disactivate closes it but never clears the reference, so the background
    /// property still returns it afterwards.
    /// </summary>
    private NGUIWindowBase m_CurrentBg = null;

    // Property //
    public WindowObject[] objects { get { return m_Objects.ToArray(); } }
    /// <summary>
    /// Null whenever no window is current, including after an Activate whose key matched no entry.
    /// </summary>
    public NGUIWindowBase current { get { return m_Current; } }
    public NGUIWindowBase background { get { return m_CurrentBg; } }
    public NGUIWindowBase backgroundDefault { get { return m_Background; } }

    //---------------------------------------------------------------------------------------------
    // [Overrider] MonoBehaviour //
    //---------------------------------------------------------------------------------------------
    private void Awake()
    {
        // Subclasses hook their setup by overriding Initialize, which runs here once when the
        // component wakes.
        Initialize();
    }
    //---------------------------------------------------------------------------------------------
    // [Virtual Function] Initializer/Killer //
    //---------------------------------------------------------------------------------------------
    public virtual void Initialize()
    {
    }
    public virtual void Release()
    {
    }

    //---------------------------------------------------------------------------------------------
    // [Public] Window Control //
    //---------------------------------------------------------------------------------------------
    public NGUIWindowBase Activate( string key, bool back  )
    {
        // Only one window can be current: while one is, nothing is opened and the existing window
        // is returned, so callers must Disactivate first.
        if( m_Current == null )
        {
            WindowObject obj = GetWindowObject( key );
            if( obj != null )
            {
                m_Current = obj.obj;
                if( m_Current != null )
                    m_Current.Open();

                // The background opens after the window, and the entry's own background wins over
                // the default; for example, an entry whose background is null opens m_Background.
                if( back )
                {
                    if( obj.background != null )
                         m_CurrentBg = obj.background;
                    else m_CurrentBg = m_Background;

                    if( m_CurrentBg != null )
                        m_CurrentBg.Open();
                }
            }
            else if( back )
            {
                // An unknown key with back set still opens the default background while m_Current
                // stays null, so the call returns null.
                m_CurrentBg = m_Background;
                if( m_CurrentBg != null )
                    m_CurrentBg.Open();
            }
        }
        return m_Current;
    }
    public NGUIWindowBase Activate( string key )
    {
        return Activate( key, true );
    }
    public NGUIWindowBase Disactivate()
    {
        return Disactivate( true );
    }
    public NGUIWindowBase Disactivate( bool back )
    {
        // The window is captured before it is cleared, so callers get back what was closed, or
        // null if nothing was open.
        NGUIWindowBase ret = m_Current;
        if( m_Current != null )
        {
            if( m_Current != null )
                m_Current.Close();

            m_Current = null;

            // The background is closed only when it reports IsOpen or IsOpened; a background in
            // neither state is left untouched.
            if( back && m_CurrentBg != null )
            {
                if( m_CurrentBg.IsOpen() || m_CurrentBg.IsOpened() )
                    m_CurrentBg.Close();
            }
        }
        else if( back && m_CurrentBg != null )
        {
            // Even with no current window, back still closes a lingering background, such as the
            // default one opened by Activate with an unknown key.
            if( m_CurrentBg.IsOpen() || m_CurrentBg.IsOpened() )
                m_CurrentBg.Close();
        }
        return ret;
    }

    //---------------------------------------------------------------------------------------------
    // [Public] Enable/Disable //
    //---------------------------------------------------------------------------------------------
    public void Enable()
    {
        // Switches GameObjects directly without calling Open or Close, so m_Current and
        // m_CurrentBg keep their values.
        foreach( var elem in m_Objects )
        {
            if( elem.obj != null )
                elem.obj.gameObject.SetActive( true );
            if( elem.background != null )
                elem.background.gameObject.SetActive( true );
        }
        if( m_Background != null )
            m_Background.gameObject.SetActive( true );
    }
    public void Disable()
    {
        foreach( var elem in m_Objects )
        {
            if( elem.obj != null )
                elem.obj.gameObject.SetActive( false );
            if( elem.background != null )
                elem.background.gameObject.SetActive( false );
        }
        if( m_Background != null && m_Background.gameObject != null )
            m_Background.gameObject.SetActive( false );
    }

    //---------------------------------------------------------------------------------------------
    // [Public] Getter //
    //---------------------------------------------------------------------------------------------
    public virtual WindowObject GetWindowObject( string key )
    {
        // List.Find returns the first entry whose key equals the argument, or null when none does;
        // GetWindow and GetWindowBackground repeat the same search and return one field of the
        // result.
        WindowObject obj = m_Objects.Find( (WindowObject elem) => { return elem.key == key; } );
        if( obj != null )
        {
            return obj;
        }
        return null;
    }
    public virtual NGUIWindowBase GetWindow( string key )
    {
        WindowObject obj = m_Objects.Find( (WindowObject elem) => { return elem.key == key; } );
        if( obj != null )
        {
            return obj.obj;
        }
        return null;
    }
    public virtual NGUIWindowBase GetWindowBackground( string key )
    {
        WindowObject obj = m_Objects.Find( (WindowObject elem) => { return elem.key == key; } );
        if( obj != null )
        {
            return obj.background;
        }
        return null;
    }

    //---------------------------------------------------------------------------------------------
    // [Public] State //
    //---------------------------------------------------------------------------------------------
    public bool IsOpen()
    {
        for( int i = 0; i < m_Objects.Count; ++i )
        {
            // Every listed window must report open; an empty list yields true here and also in
            // IsClose, so both can be true at once.
            if( m_Objects[i].obj.IsOpen() == false )
                return false;
        }
        return true;
    }
    public bool IsClose()
    {
        for( int i = 0; i < m_Objects.Count; ++i )
        {
            if( m_Objects[i].obj.IsClose() == false )
                return false;
        }
        return true;
    }

    /// <summary>
    /// ボタンイベントを呼ぶ
    /// </summary>
    public virtual void SendEvent( string key )
    {}
}
