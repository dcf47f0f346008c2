/*
 * Shows a one-button slide window. It loads a window prefab and fills its title, up to three
 * category messages with link text, and one button label from a message set. It then binds that
 * button to a touch event. Loading runs as a proc-numbered state machine: wait for the atlas
 * container, load, set up components and the button, then go idle. SetMessageSet must therefore be
 * called before loading finishes, or the window stays unfilled. Tapping the button closes the
 * window, and the stored action then runs; MessageSetup sets that action to quit the application.
 * The return event instead sets a cancel flag, so closing skips the action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スライドwindow.
/// </summary>
public class appSlideWindowView : appUIWindowViewBase
{
	 /// <summary>
	 /// Pairs a label with the text meant for it, so text can be set before the label is bound or
	 /// the other way round; whichever call comes second copies the stored text onto the label.
	 /// </summary>
	 private class LabelExt
    {
        public UILabel label = null;
        string text = string.Empty;
        
        public LabelExt()
        {
        }
        
        public LabelExt( UILabel in_label )
        {
            SetLabel(in_label);
        }
        
        public void SetLabel( UILabel in_label )
        {
            label = in_label;
            
            // An empty stored text leaves whatever text the label already shows, such as the
            // prefab's own text.
            if( label != null && !string.IsNullOrEmpty(text))
                label.text = text;
        }
        
        public void SetText( string in_text )
        {
            text = in_text;
            
            // The text is stored even when the label is missing or the text is empty, so a later
            // SetLabel can still apply a non-empty one.
            if( label != null && !string.IsNullOrEmpty(text) )
                label.text = in_text;
        }
    }
    
	// widnow状態.
	private readonly string[] WINDOW_KEYS = new string[]{ "Slide" };
	/// <summary>
	/// Window種別
	/// </summary>
    public enum WindowType
    {
        SINGLE,
        MAX
    }
	/// <summary>
	/// Replaced by the constructor; ActivateWindow uses it as an index into WINDOW_KEYS, whose
	/// single entry only SINGLE (0) maps to.
	/// </summary>
	private WindowType m_Type = WindowType.MAX;

	// インデックス.
	private enum TouchEvent
	{
		RETURN,// 戻る.
		SINGLE,	// はい.
		MAX
	};

	/// <summary>
	/// Stays MAX until the button is first tapped; OnSingle acts only while it is MAX, and nothing
	/// shown resets it afterwards.
	/// </summary>
	private TouchEvent m_EventIndex = TouchEvent.MAX;

	/// <summary>
	/// Set by the first return event; it blocks further return events and stops StateClose_End from
	/// running the button action.
	/// </summary>
	private bool m_IsCancel = false;
	// タイトル.
	private LabelExt m_Title = new LabelExt();
	// メッセージカテゴリ.
	private enum MessageCategory
    {
        None,
        Official,
        Refund,
        QAndA,
        /// <summary>
        /// MAX and Start alias real categories so that MessageSetup's loop covers Official (1),
        /// Refund (2) and QAndA (3); each number becomes a key suffix, e.g. Refund gives "msg2" and
        /// "msg2L".
        /// </summary>
        MAX = QAndA,
        Start = Official,
    }
    // メッセージ
    private List<LabelExt> m_Messages = new List<LabelExt>();
    
	/// <summary>
	/// Runs once the window has finished closing, unless the close was cancelled; MessageSetup
	/// replaces it with Application.Quit, overriding any action set earlier through SetOnSingle.
	/// </summary>
	private System.Action m_OnSingle = null;
    
	/// <summary>
	/// Source of every string this window shows; while it is null, MessageSetup returns before
	/// filling the title, messages, button label or action.
	/// </summary>
	private appMessageParam.MessageSet m_MsgSet = null;
    
	// ボタン.
	private LabelExt[] m_Buttons = null;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appSlideWindowView( string id , WindowType type) : base( id )
	{
		
		m_Type = type;
	}
	// リソースパス.
    static readonly string RESOURCE_PATH = "Prefabs/UI/Home/Panel_SlideWindow.prefab";

	/// <summary>
	/// Windowをアクティベイト.
	/// </summary>
	protected override NGUIWindowBase ActivateWindow()
	{
        return Window.Activate(WINDOW_KEYS[(int)m_Type]);
    }

	/// <summary>
	/// Initialize the specified controller.
	/// </summary>
	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );
		
        // Sizes the touch event controller, then routes RETURN to OnTouchClose and SINGLE to
        // OnSingle; SINGLE arrives through the button bound in ButtonSetup.
        touchEvent.Initialize( 2 );

        touchEvent.SetProcess( 0, TouchEvent.RETURN,
		                      new sysEventController.EventProcess(OnTouchClose) );
        touchEvent.SetProcess( 0, TouchEvent.SINGLE,
                              new sysEventController.EventProcess(OnSingle) );

		}
		/// <summary>
		/// Release this instance.
		/// </summary>
    public override void Release()
    {
        m_Messages.Clear();
        
        base.Release();
    }

	/// <summary>
	/// Update this instance.
	/// </summary>
	public override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Window内コンポーネントセットアップ
	/// </summary>
    void CompornentsSetup()
    {
        NGUIWindowBase currentWindow = null;
        
        // Only the SINGLE type gets its components set up; any other type leaves labels and
        // buttons untouched.
        if( m_Type == WindowType.SINGLE )
        {
            // 1ボタンタイプのWindow
            currentWindow = Window.GetWindow( WINDOW_KEYS[0] );
            if( currentWindow != null )
            {
                // メッセージセットのセットアップ
                MessageSetup();
                // ボタンのセットアップ
                string[] singleButtonKeys = new string[]
                    {
                        "SingleButton",
                    };
                // Runs after MessageSetup, which has already stored the button text through
                // SetButtonLabel, so binding the label here copies that text onto it.
                LabelsButtonSetup( currentWindow , singleButtonKeys );
            }
        }
    }
    
    /// <summary>
    /// メッセージセットのセットアップ
    /// </summary>
    void LabelsButtonSetup( NGUIWindowBase window , string[] keys )
    {
        // The array is sized from the keys only if SetButtonLabel has not created it already; keys
        // beyond an existing array's length are skipped.
        if( m_Buttons == null )
        {
            m_Buttons = new LabelExt[keys.Length];
        }
        for( int i=0; i < keys.Length; i++ )
        {
            if( m_Buttons.Length <= i )
            {
                continue;
            }
            
            LabelExt buttonExt = m_Buttons[i];
            UILabel label = window.valueList.GetFieldUILabel( keys[i] );
            // An existing LabelExt is reused, so text stored before its label existed is applied
            // by SetLabel.
            if( buttonExt == null )
            {
                buttonExt = new LabelExt(label);
            }
            else
            {
                buttonExt.SetLabel(label);
            }
            
            m_Buttons[i] = buttonExt;
        }
    }
    
    /// <summary>
	/// ボタンのイベントと振り分けセットアップ
	/// </summary>
	void ButtonSetup()
    {
		// Adds the event message component to the button named SingleButton so that its click
		// raises TouchEvent.SINGLE for this view; m_BtnContainer must already exist from
		// SetupLoadedWindowObject.
		m_BtnContainer.BindButtonToEvent( "SingleButton", TouchEvent.SINGLE );
	}

	/// <summary>
	/// Raises the touch close event.
	/// </summary>
	protected override bool OnTouchClose( sysEventController.Message msg )
	{
		// Only the first return is handled; repeats return false without sound or closing.
		if( m_IsCancel )
		{
			return false;
		}

		appSoundManager.instance.PlaySE( "btnBack" );

		m_IsCancel = true;

		// The base handler calls OnTouchReturn, which starts closing.
		return base.OnTouchClose( msg );
	}

    /// <summary>
    /// 1てボタンタップ
    /// </summary>
    bool OnSingle(sysEventController.Message msg)
    {
		// Every tap after the first is ignored, because m_EventIndex is no longer MAX.
		if( m_EventIndex != TouchEvent.MAX )
		{
			return false;
		}

		appSoundManager.instance.PlaySE("btnNext");

        m_EventIndex = TouchEvent.SINGLE;

        // Starts closing; the stored button action then runs from StateClose_End once the close
        // has ended.
        OnTouchReturn(null);

        return false;
    }

	/// <summary>
	/// ロード前処理
	/// </summary>
	protected override void StateLoad_Begin( sysStateMachine state )
	{
    }

	/// <summary>
	/// ロード終了のハンドリング
	/// </summary>
	protected override void StateLoad_Main( sysStateMachine state )
	{
        // Step 0 requests the prefab once the atlas container is free, step 10 waits for it and
        // sets up the window, and step 20 asks for idle; step 100 matches no case, so later calls
        // do nothing.
        switch( state.proc )
        {
            case 0:
                if( !appUIAtlasContainer.instance.IsBusy() )
                {
                    // リソース読み込み要求
                    m_Requests.Add("commonWindow", appAsset.loader.LoadBuiltin( true,
                                                                               RESOURCE_PATH,
                                                                               null ));
                    state.proc = 10;
                }
                break;

            case 10:
                // ロード完了待ち
                if( m_Requests.IsLoaded() )
                {
                    // Uses the same key as the request in case 0. SetupLoadedWindowObject must run
                    // before the next two calls, because it creates the button container and
                    // window list they read.
                    sysAssetLoader.RequestInfo req = m_Requests.Get("commonWindow");
                    
                    // ロード後の初期化処理
                    if( req != null )
                    {
                        // UIオブジェクトのシーンと同期
                        SetupLoadedWindowObject( req );
                    }
                    
                    // Window内コンポーネントセットアップ
                    CompornentsSetup();
                    // ボタン状態のセットアップ
                    ButtonSetup();
                    
                    state.proc = 20;
                }
                break;

		case 20:
			// アイドルへ
			state.RequestState( "idle" );
			state.proc = 100;
			break;
		}
	}
	
	/// <summary>
	/// ロード終了後処理.
	/// </summary>
	protected override void StateLoad_End( sysStateMachine state )
	{
	}

	/// <summary>
	/// 開始処理のハンドリング
	/// </summary>
	protected override void StateOpen_Begin( sysStateMachine state )
	{
		base.StateOpen_Begin( state );
		// Runs on every open, after the base class has activated the window, so the scroll view
		// starts from its reset position each time.
		SetScroll();
	}

	/// <summary>
	/// 終了後処理.
	/// </summary>
	protected override void StateClose_End( sysStateMachine state )
	{
        // Window終了後の各ボタンのアクション
		base.StateClose_End( state );
	
		// A cancelled close ends here; any other close, including one not started by the button,
		// runs the stored action.
		if( m_IsCancel )
		{
			return;
		}

		// OKである場合のみcallback.
		if( m_OnSingle != null )
		{
			m_OnSingle();
		}
    }
    #region セットアップ
	/// <summary>
	/// 「はい」「いいえ」のメッセージセットをセット.
	/// </summary>
    public void SetMessageSet( appMessageParam.MessageSet msgSet )
    {
        // Only stored here; it is read when loading reaches MessageSetup, so setting it after the
        // window has loaded changes nothing shown.
        m_MsgSet = msgSet;
    }
    
	/// <summary>
	/// タイトルセット
	/// </summary>
    void SetTitle( string title )
    {
        if( m_Title != null )
        {
            m_Title.SetText( title );                
        }
    }
    
	/// <summary>
	/// メッセージセットアップ
	/// </summary>
    void MessageSetup()
    {
        if( m_MsgSet == null )
        {
            return;
        }
        
        NGUIWindowBase window = Window.GetWindow( WINDOW_KEYS[0] );
        if( window == null )
        {
            return;
        }
        
        // The title label is bound before the text is set, so SetText writes straight to it.
        m_Title.SetLabel( window.valueList.GetFieldUILabel( "Title" ) );
        SetTitle( m_MsgSet.GetString("title") );
        
        for( int i=(int)MessageCategory.Start; i<=(int)MessageCategory.MAX ;i++ )
        {
            string categoryMsg = m_MsgSet.GetString( "msg"+i );
            string categoryMsgLink = m_MsgSet.GetString( "msg"+i+"L" );
            
            UILabel label = window.valueList.GetFieldUILabel( "msg"+i );
            UILabel labelLink = window.valueList.GetFieldUILabel( "msg"+i+"L" );
            // A category with no message hides both its message label and its link label; for
            // example, an empty msg3 hides the QAndA row.
            if( string.IsNullOrEmpty(categoryMsg) )
            {
                if( label != null )
                {
                    label.gameObject.SetActive( false );
                }
                if( labelLink != null )
                {
                    labelLink.gameObject.SetActive( false );
                }
            }
            else
            {
                if( label != null )
                {
                    if( i == (int)MessageCategory.Refund )
                    {
                        // Only the Refund message substitutes placeholders: <id> with the friend
                        // code, <n1> with charge_money and <n2> with free_money.
                        categoryMsg = categoryMsg.Replace("<id>", appPlayerPrefs.GetFriendCode().ToString() );
                        categoryMsg = categoryMsg.Replace("<n1>", appPlayerPrefs.playerData.charge_money.ToString() );
                        categoryMsg = categoryMsg.Replace("<n2>", appPlayerPrefs.playerData.free_money.ToString() );
                    }
                    
                    label.text = categoryMsg;
                }
                if( labelLink != null )
                {
                    // Each link's <url> placeholder gets the common base top URL, except QAndA,
                    // which uses the inquiry URL instead.
                    string categoryMsgLinkUrl = appLocalMessageParam.GetString(
                        appLocalMessageParam.Category.COMMON,"URL","base","top" );
                    if( i == (int)MessageCategory.QAndA )
                    {
                        categoryMsgLinkUrl = appUIUtil.GetInquiryURL();
                    }
                    
                    string url = categoryMsgLink.Replace("<url>", categoryMsgLinkUrl );
                    
                    if( i == (int)MessageCategory.Refund )
                    {
                        // Until the refund is accepted, tapping the link pushes a refund view onto
                        // the view controller; afterwards the link shows the refunded text with no
                        // tap action.
                        if( !appPlayerPrefs.isRefundAccept )
                        {
                            UILabelExtUtil.SetTagText(
                                labelLink,
                                url,
                                ()=>{
                                    viewController.Push(
                                        "refund",
                                        new appMoneyRefundView( "refund" ) );                                    }
                                );
                        }
                        else
                        {
                            UILabelExtUtil.SetTagText(labelLink,
                                                      m_MsgSet.GetString("refunded")
                                                      );
                        }
                    }
                    else
                    {
                        UILabelExtUtil.SetTagText( labelLink , url , null );
                    }
                }
            }
        }
        
        GameObject goGrid = window.valueList.GetFieldGameObject( "grid" );
        if( goGrid != null )
        {
            UIGridArrange grid = goGrid.GetComponent<UIGridArrange>();
            if( grid != null )
            {
                // Lays the grid out again after its rows were shown, hidden or filled above.
                grid.Reposition();
            }
        }
        
        // Slot 0 is the single button; if m_Buttons does not exist yet, SetButtonLabel creates it
        // and keeps the text until LabelsButtonSetup binds the label.
        SetButtonLabel( m_MsgSet.GetString("btn_Quit") , 0 );
		
        SetOnSingle( 
            () => {
                Application.Quit();
            }
        );
    }
    #endregion
    
	/// <summary>
	/// スクロール初期化
	/// </summary>
    void SetScroll()
    {
        // Does nothing if the window is missing; the scroll is reset only when a scroll object
        // carrying UIScrollViewExt exists.
        NGUIWindowBase window = Window.GetWindow( WINDOW_KEYS[0] );
        if( window == null )
        {
            return;
        }
        
        GameObject scroll = window.valueList.GetFieldGameObject("scroll");
        if( scroll != null )
        {
            UIScrollViewExt view = scroll.gameObject.GetComponent<UIScrollViewExt>();
            if( view != null )
            {
                view.ResetPositionForce();
            }
        }
    }
    
	/// <summary>
	/// ボタンラベルセット
	/// </summary>
    public void SetButtonLabel( string msg , int index )
    {
        // With no array yet, a one-slot array is created and msg goes to slot 0 whatever index is;
        // otherwise index must lie within the array, and an unset slot drops the text.
        if( m_Buttons == null )
        {
            m_Buttons = new LabelExt[1];
            m_Buttons[0] = new LabelExt();
            m_Buttons[0].SetText(msg);
        }
        else
        {
            LabelExt ce = m_Buttons[index];
            if( ce != null )
            {
                ce.SetText(msg);
            }
        }
    }
    
	/// <summary>
	/// ボタンイベントセット
	/// </summary>
    public void SetOnSingle( System.Action action )
    {
        // Replaces any earlier action; only one is kept.
        m_OnSingle = action;
    }
}
