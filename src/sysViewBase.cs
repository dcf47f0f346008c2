// 画面の状態管理基底クラス
public class sysViewBase
{
    /********************************************************************************/
    // constant
    /********************************************************************************/
    protected static float    IN_ANM_TIME = 0.1f;									// 開く動作の時間
    protected static float    OUT_ANM_TIME = 0.1f;									// 閉じる動作の時間

    // タッチイベントのプライオリティ
    public enum State { MAIN }
    protected enum EventPhase { StateMain }
    protected enum ProcType { MAIN }
    protected enum GroupType { DEFAULT }
    protected enum eEvent { STANDBY }

    /********************************************************************************/
    // property
    /********************************************************************************/
    public sysViewController   viewController { get { return m_ViewController; } }	// 画面コントローラ

    public sysEventController   touchEvent { get { return m_TouchEvent; } }			// タッチイベントコントローラ

    public sysStateMachine   state { get { return m_State; } }						// ステートコントローラ

    public bool      isPaused { get { return m_PauseProc.isPaused; } }				// 操作中断中
    public bool      isActive { get { return m_Active; } }							// 画面有効フラグ
    /// <summary>
    /// Subclasses may override this. The base version needs both the active flag from
    /// OnActiveEnable and the input flag that StateMain_Begin sets.
    /// </summary>
    public virtual bool      isInput { get { return m_Active && m_Input; } }	// 入力受付状態

    public bool      isOpen { get { return m_Open; } }								// 開く要請が発生しているか
    public bool      isOpened { get { return m_OpenEnd; } }							// 開く処理が完了しているか
    public bool      isClose { get { return m_Close; } }							// 閉じる要請が発生しているか
    public bool      isClosed { get { return m_CloseEnd; } }						// 閉じる処理が完了しているか

    /// <summary>
    /// True while in open, close or main; init, load and idle are not drawn.
    /// </summary>
    public bool      isDisp { get { return isOpenState || isCloseState || isMainState; } }	// 描画するか

    public bool      isInitState { get { return m_State.GetCurrentState() == m_InitState; } }	// 初期化状態か
    public bool      isIdleState { get { return m_State.GetCurrentState() == m_IdleState; } }	// 待機状態か
    public bool      isLoadState { get { return m_State.GetCurrentState() == m_LoadState; } }	// ロード状態か
    public bool      isOpenState { get { return m_State.GetCurrentState() == m_OpenState; } }	// 開く状態か
    public bool      isCloseState { get { return m_State.GetCurrentState() == m_CloseState; } }	// 閉じる状態か
    public bool      isMainState { get { return m_State.GetCurrentState() == m_MainState; } }	// メイン状態か

	public sysValueList valueList { get { return m_ViewController.valueList; } }	//! 値一覧
    /********************************************************************************/
    // field
    /********************************************************************************/

    protected sysViewController m_ViewController;							// 画面コントローラ

    protected sysEventController m_TouchEvent;								// タッチイベントコントローラ

    /// <summary>
    /// Read through isPaused. Update stops advancing the state machine while paused, except in or
    /// around init and load.
    /// </summary>
    protected sysPauseProc  m_PauseProc = sysPauseProc.Default;		// 操作ﾌﾗｸﾞ


    // 状態ﾌﾗｸﾞ
    protected bool    m_Active;												// 画面が有効な状態か
    protected bool    m_Input;												// 入力受付状態か
    /// <summary>
    /// m_Open and m_Close are requests set by Open, Close, Start and End. m_OpenEnd and m_CloseEnd
    /// report completion and are set by StateOpen_End, StateClose_End or Update.
    /// </summary>
    protected bool    m_Open;												// 開く要請が発生しているか
    protected bool    m_OpenEnd;											// 開く処理が完了しているか
    protected bool    m_Close;												// 閉じる要請が発生しているか
    protected bool    m_CloseEnd;											// 閉じる処理が完了しているか


    protected string   m_Id = string.Empty;									// ID


    // 状態遷移
    protected sysStateMachine   m_State = new sysStateMachine();			// ステートコントローラ
    /// <summary>
    /// The state ids are returned by AddState in Initialize. They are -1 until then, so the
    /// is…State properties compare against -1 before Initialize.
    /// </summary>
    private int    m_InitState = -1;											// 初期化状態
    private int    m_IdleState = -1;											// 待機状態
    private int    m_LoadState = -1;											// ロード状態
    private int    m_OpenState = -1;											// 開く状態
    private int    m_CloseState = -1;											// 閉じる状態
    private int    m_MainState = -1;											// メイン状態

    // リクエスト
    protected sysAsset.RequestBuffer   m_Requests = new sysAsset.RequestBuffer();	// 各種アセットバッファ

    /********************************************************************************/
    // public function
    /********************************************************************************/

    public sysViewBase(string id)
    {
        m_Id = id;
    }

    public sysViewBase()
    {
        m_Id = "view";
    }

    // 文字列化
    public override string   ToString()
    {
        return m_Id;
    }
    
    // 操作中断条件をリセット
    public virtual void ResetPauseProc()
    {
        m_PauseProc = sysPauseProc.Default;
    }
    
    // 操作中断リスト
    public virtual void SetPauseProc(sysPauseProc pause)
    {
        m_PauseProc = pause;
    }

    // 初期化
    public virtual void Initialize(sysViewController controller)
    {
        m_ViewController = controller;

        // Created through the virtual CreateTouchEvent, so a subclass override takes effect here.
        m_TouchEvent = CreateTouchEvent();

        // フラグ
        m_Active = false;
        m_Input = false;
        m_Open = false;
        m_OpenEnd = false;
        // A fresh view counts as closed and finished closing until Open or Start is called.
        m_Close = true;
        m_CloseEnd = true;

        // 状態遷移マシン
        m_State.SetChangeCallback(StateChange);

        // The flow is init, then load once the view controller reports closed, then idle once
        // requests finish, then open, main and close, and back to idle. Each step is requested by
        // a state's main callback or by Update.
        m_InitState = m_State.AddState("init", null, StateInit_Main, null);
        m_IdleState = m_State.AddState("idle", StateIdle_Begin, StateIdle_Main, StateIdle_End);
        m_LoadState = m_State.AddState("load", StateLoad_Begin, StateLoad_Main, StateLoad_End);
        m_OpenState = m_State.AddState("open", StateOpen_Begin, StateOpen_Main, StateOpen_End);
        m_CloseState = m_State.AddState("close", StateClose_Begin, StateClose_Main, StateClose_End);
        m_MainState = m_State.AddState("main", StateMain_Begin, StateMain_Main, StateMain_End);

        m_State.Reset("init");
    }

    // 開放
    public virtual void Release()
    {
        if (m_TouchEvent != null) {
            m_TouchEvent.Release();
            m_TouchEvent = null;
        }

        m_Requests.Unload();
    }
    
    // タッチイベント更新
    public virtual void UpdateEvent()
    {
    	// While input is off, queued touch events are cleared instead of processed, so nothing
    	// queued is handled once input returns.
    	if (m_TouchEvent != null) {
            if (isInput == false) {
                m_TouchEvent.Clear();
                return;
            }
    
    		m_TouchEvent.Update();
    	}
    }

    // 更新
    public virtual void Update()
    {
        int state = m_State.GetCurrentState();
        int reqState = m_State.GetRequestState();

		bool b = true;	// 動作を確認
		
        // A pause is ignored while the machine is in, or heading to, init or load, so loading
        // continues during a pause.
        if (state != m_InitState && reqState != m_InitState
        && state != m_LoadState && reqState != m_LoadState)
        {
        	if (isPaused == true) {
        		return;
        	}
        }
        
        // In idle, an open request starts opening. Otherwise a pending close is marked finished at
        // once.
        if (isIdleState) {
            if (m_Open) {
                m_State.RequestState("open");
            }
            else if (m_Close) {
                m_CloseEnd = true;
            }
        }
        else if (isInitState || isLoadState) {
            if (m_Close) {
                m_CloseEnd = true;
            }
        }
        else if (isOpenState) {
            // Once open has requested the next state, the machine advances only while the view is
            // active, so entering main waits for OnActiveEnable unless a close arrives.
            if (m_State.IsRequestState() == true) {
                b = m_Active;
            }
            if (m_Close) {
                b = true;
                m_State.RequestState("close");
            }
        }
        else if (isCloseState) {
            // なにもしない
        }
        else {
            // Main, and any other state added through m_State, runs only while active. A close
            // request forces an update, so the move to close happens even when inactive.
            b = m_Active;
            if (m_Close) {
                b = true;
                m_State.RequestState("close");
            }
        }
        
        // When b is false, m_State.Update is skipped, so no state callbacks or pending requests
        // are processed this frame.
        if (b) {
            m_State.Update();
        }
        
        // 背景処理
        if (m_Active == false) {
            // Runs on every frame the view is inactive. Paused frames outside init and load never
            // get here because they returned earlier.
            UpdateBackground();
        }
    }
    
    public virtual void UpdateBackground()
    {

    }

    // ID取得
    public virtual string   GetId()
    {
        return m_Id;
    }

    public virtual string   GetStateName()
    {
        return m_State.GetCurrentStateName() + "<-" + m_State.GetPrevStateName();
    }

    // 状態要請
    public virtual void   Open()
    {
        // Open and Start set the same flags. Update acts on m_Open only in idle, so a view still
        // loading opens once it reaches idle.
        m_Open = true;
        m_OpenEnd = false;

        m_Close = false;
        m_CloseEnd = false;
    }
    public virtual void   Close()
    {
        // Close and End set the same flags. The close is acted on in open or main, and is reported
        // finished at once from init, load or idle.
        m_Open = false;
        m_OpenEnd = false;

        m_Close = true;
        m_CloseEnd = false;
    }
    public virtual void   Start()
    {
        m_Open = true;
        m_OpenEnd = false;

        m_Close = false;
        m_CloseEnd = false;
    }
    public virtual void   End()
    {
        m_Open = false;
        m_OpenEnd = false;

        m_Close = true;
        m_CloseEnd = false;
    }

    // 動作許可反応
    public virtual void   OnActiveEnable()
    {
        m_Active = true;
    }
    public virtual void   OnActiveDisable()
    {
        m_Active = false;
    }
    public virtual void   OnInputEnable()
    {
        m_Input = true;
    }
    public virtual void   OnInputDisable()
    {
        m_Input = false;
    }

    /********************************************************************************/
    // protected function
    /********************************************************************************/

    // TouchEventソース生成
    protected virtual sysEventController   CreateTouchEvent()
    {
        return new sysEventController("view", GetId());
    }

    // リターンキータッチ
    protected virtual bool   OnTouchReturn(sysEventController.Message msg)
    {
        viewController.Pop();
        return false;
    }

    // state template
    //---------------------------------------------------------------------

    protected virtual void   StateChange(sysStateMachine state)
    {
    }

    protected virtual void   StateInit_Main(sysStateMachine state)
    {
        // Leaving init waits until the view controller reports closed, then moves to load.
        if (viewController.isClosed == true) {
            state.RequestState("load");
        }
    }

    protected virtual void   StateIdle_Begin(sysStateMachine state)
    {
    }
    protected virtual void   StateIdle_Main(sysStateMachine state)
    {
    }
    protected virtual void   StateIdle_End(sysStateMachine state)
    {
    }

    protected virtual void   StateLoad_Begin(sysStateMachine state)
    {
    }
    protected virtual void   StateLoad_Main(sysStateMachine state)
    {
        // The view stays in load until m_Requests reports no busy request.
        if (m_Requests.IsBusy() == true) {
            return;
        }

        state.RequestState("idle");
    }
    protected virtual void   StateLoad_End(sysStateMachine state)
    {
    }

    protected virtual void   StateOpen_Begin(sysStateMachine state)
    {
    }
    /// <summary>
    /// The base opens at once, and m_OpenEnd turns true only as the open state is left.
    /// </summary>
    protected virtual void   StateOpen_Main(sysStateMachine state)
    {
        state.RequestState("main");
    }
    protected virtual void   StateOpen_End(sysStateMachine state)
    {
        m_OpenEnd = true;
    }

    protected virtual void   StateClose_Begin(sysStateMachine state)
    {
    }
    /// <summary>
    /// Likewise, close returns to idle at once, and m_CloseEnd is set as the close state is left.
    /// </summary>
    protected virtual void   StateClose_Main(sysStateMachine state)
    {
        state.RequestState("idle");
    }
    protected virtual void   StateClose_End(sysStateMachine state)
    {
        m_CloseEnd = true;
    }

    protected virtual void   StateMain_Begin(sysStateMachine state)
    {
        // In the base flow, input is switched on when entering main and off when leaving it.
        OnInputEnable();
    }
    protected virtual void   StateMain_Main(sysStateMachine state)
    {
    }
    protected virtual void   StateMain_End(sysStateMachine state)
    {
        OnInputDisable();
    }
}
