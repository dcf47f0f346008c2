using UnityEngine;
using System;

/// <summary>
/// UIを持ったViewのベースクラス.
/// </summary>
public class appUIWindowViewBase : sysViewBase
{
	// window.
	NGUIWindowList m_Window = null;

	// ボタンコンテナ.
	protected appUIButtonContainer m_BtnContainer = null;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appUIWindowViewBase( string id ) : base( id )
	{
	}

	/// <summary>
	/// Null until SetupLoadedWindowObject has found a window list on the loaded root.
	/// </summary>
	protected NGUIWindowList Window
	{
		get {return m_Window; }
	}

	/// <summary>
	/// Activates the window.
	/// </summary>
	protected virtual NGUIWindowBase ActivateWindow()
	{
		return null;
    }

	/// <summary>
	/// Gets the active window.
	/// </summary>
	protected virtual NGUIWindowBase GetActiveWindow()
	{
		if( m_Window != null )
		{
			return m_Window.current;
		}
		
		return null;
	}
	
	/// <summary>
	/// Gets the active background.
	/// </summary>
	protected virtual NGUIWindowBase GetActiveBg()
	{
		if( m_Window != null )
		{
			return m_Window.background;
		}

		return null;
	}

	/// <summary>
	/// Releases the activeWindow window.
	/// </summary>
	protected void  ReleaseWindow()
    {
		if( m_Window != null )
		{
			m_Window.Release();
			UnityEngine.Object.Destroy( m_Window.gameObject );
			m_Window = null;
		}
	}

	/// <summary>
	/// Disables the window.
	/// </summary>
	protected void DisableWindow()
	{
		if( m_Window != null )
		{
			m_Window.Disable();
		}
	}
	
	/// <summary>
	/// Disactivates the window.
	/// </summary>
	protected NGUIWindowBase DisactivateWindow()
	{
		// Returns null when no window has been loaded.
		if( m_Window != null )
		{
			return m_Window.Disactivate();
		}

		return null;
	}

	/// <summary>
	/// Release this instance.
	/// </summary>
	public override void Release()
	{
		// The window is destroyed before the base view is released, and the button container is
		// released last.
		ReleaseWindow();

		base.Release();

		if( m_BtnContainer != null )
		{
			// Destroys the container's root object too, which may already have been destroyed by
			// ReleaseWindow.
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
	}

	/// <summary>
	/// Raises the touch close event.
	/// </summary>
	protected virtual bool OnTouchClose( sysEventController.Message msg )
	{
		OnTouchReturn( null );
		
        appSoundManager.instance.PlaySE("btnBack", 1.0f);

		return false;
	}

	/// <summary>
	/// ロード終了後処理
	/// </summary>
	protected override void StateLoad_End( sysStateMachine state )
	{
		base.StateLoad_End( state );
    }
	
    /// <summary>
    /// Load後の処理
    /// </summary>
    /// <param name="req"></param>
    protected void SetupLoadedWindowObject( sysAssetLoader.RequestInfo req )
    {
        if( req == null )
        {
            return;
        }
        
        // コンテナ派生クラス生成
        m_BtnContainer = appUIUtil.SetupButtonContainer(req,GetId());
        
        if(m_BtnContainer != null)
        {
            // ウィンドウのアサインと同期
            m_Window = m_BtnContainer.RootObject.GetComponent<NGUIWindowList>();
            // Keeps the window disabled until the open state activates it.
            DisableWindow();
        }
    }
    

	/// <summary>
	/// 開始処理のハンドリング
	/// </summary>
	protected override void StateOpen_Begin( sysStateMachine state )
	{
        // Window OPENイベントを捕捉できれば捕捉して有効化
        NGUIWindowBase window = ActivateWindow();
        if( window != null )
        {
            window.AddEvent( NGUIWindowBase.EVENT_OPENED,
                            (NGUIWindowBase.EventDesc desc) =>
                            {
                                // Moves to main only once the open animation reports it has
                                // finished.
                                state.RequestState("main");
                            }
                            );
            // Returns so the background fallback is not also hooked.
            return;
        }
        
        // メインのウィンドォが無ければ背景Windowを探す
        window = GetActiveBg();
        if( window != null )
        {
            window.AddEvent( NGUIWindowBase.EVENT_OPENED,
                            (NGUIWindowBase.EventDesc desc) =>
                            {
                                state.RequestState("main");
                            }
                            );
        }
        else
        {
            // どっちも見つからない
            state.RequestState("main");
        }
	}
	
	/// <summary>
	/// メインループのハンドリング
	/// </summary>
	protected override void StateOpen_Main( sysStateMachine state )
	{
	}
	
	/// <summary>
	/// 終了後処理
	/// </summary>
	protected override void StateOpen_End( sysStateMachine state )
	{
		// The flag tells the base view the opening has finished.
		m_OpenEnd = true;
	}
	
	/// <summary>
	/// 終了処理のハンドリング
	/// </summary>
	protected override void StateClose_Begin( sysStateMachine state )
	{
        // Window Close イベントを捕捉できれば捕捉して有効化
        NGUIWindowBase window = DisactivateWindow();
        if( window != null )
        {
            window.AddEvent( NGUIWindowBase.EVENT_CLOSED,
                            (NGUIWindowBase.EventDesc desc) =>
                            {
                                // Moves to idle only once the close animation has finished.
                                state.RequestState("idle");
                            }
                            );
            return;
        }
        
        // メインのウィンドォが無ければ背景Windowを探す
        window = GetActiveBg();
        if( window != null )
        {
            window.AddEvent( NGUIWindowBase.EVENT_CLOSED,
                            (NGUIWindowBase.EventDesc desc) =>
                            {
                                state.RequestState("idle");
                            }
                            );
        }
        else
        {
            // どっちも見つからない
            state.RequestState("idle");
        }
	}

	/// <summary>
	/// メインループのハンドリング
	/// </summary>
	protected override void StateClose_Main( sysStateMachine state )
	{
    }

	/// <summary>
	/// 終了後処理
	/// </summary>
	protected override void StateClose_End( sysStateMachine state )
	{
		// The flag tells the base view the closing has finished.
		m_CloseEnd = true;
	}
}
