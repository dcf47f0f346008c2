/*
 * Collects a numeric user ID typed into a number-pad field on the handoff panel, then runs the
 * added states in order: signin, restore, applywait, apply. Each of these states starts a call on
 * appGooglePlayGamesUtility.Instance and polls IsBusy until it finishes. The applywait state shows
 * a yes/no confirmation that names the entered ID and the old user's name and rank. Results end in
 * success, error or cancel dialogs; success rolls the view stack back to "login", while error and
 * cancel pop this view. m_InputID and m_NextWindow carry state between the touch handlers, the
 * state callbacks and the window callbacks.
 */
using UnityEngine;

/// <summary>
/// <see cref="appTitleView" />用の引き継ぎViewクラス.
/// </summary>
public class appTitleHandoffView : sysViewBase
{
    //----------------------------------------.
    // enum.

    /// <summary>
    /// システムウィンドウの種類.
    /// </summary>
    private enum SystemWindowType
    {
        /// <summary>
        /// NULL means no follow-up window is pending. Of the real values, only CANCEL is ever
        /// stored by this class and acted on in OnClosePostprocessHandoff; NUM only counts the
        /// entries.
        /// </summary>
        NULL = -1,
        BACKUP_CHECK,
        SUCCESS,
        CANCEL,
        ERROR,

        //----.
        NUM,
    }

    /// <summary>
    /// タッチイベント.
    /// </summary>
    private enum TouchEvent
    {
        /// <summary>
        /// 閉じる.
        /// </summary>
        CLOSE,

        /// <summary>
        /// 決定.
        /// </summary>
        DECISION,

        //---.
        MAX,
    }

    //----------------------------------------.
    // メンバ変数.

    /// <summary>
    /// ボタンコンテナ.
    /// </summary>
    private appUIButtonContainer m_BtnContainer = null;

    /// <summary>
    /// 開閉コンポーネント.
    /// </summary>
    private appUiOpenCloseController m_OpenClose = null;

    /// <summary>
    /// 次へボタン.
    /// </summary>
    private UIButton m_NextButton = null;

    /// <summary>
    /// UIInput.
    /// </summary>
    private UIInput m_UiInput = null;

    /// <summary>
    /// UI名.
    /// </summary>
    private readonly string PREFAB_NAME = "Prefabs/UI/Title/Panel_Handoff.prefab";

    /// <summary>
    /// 入力したユーザーのＩＤ.
    /// </summary>
    private int m_InputID = -1;

    /// <summary>
    /// 次に開くシステムウィンドウ.
    /// </summary>
    private SystemWindowType m_NextWindow = SystemWindowType.NULL;

    //----------------------------------------.
    // メソッド.

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    /// <param name='id'>
    /// ID.
    /// </param>
    public appTitleHandoffView(string id)
            : base(id)
    {
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    /// <param name='controller'>
    ///コントローラ.
    /// </param>
    public override void Initialize(sysViewController controller)
    {
        // The base call must run first, because the states registered below are added to the
        // m_State machine that it prepares next to the base states such as "main" and "idle".
        base.Initialize(controller);

        // 各ステートをセット.
        m_State.AddState("signin",      this.StateSignin_Begin,     this.StateSignin_Main,      this.StateSignin_End);
        // "restore" is entered only after a successful sign-in, and "applywait" only after a
        // restore that ends without error, so each step relies on the one before it.
        m_State.AddState("restore",     this.StateRestore_Begin,    this.StateRestore_Main,     this.StateRestore_End);
        // "applywait" does nothing each frame; it only waits for the confirmation window it opens
        // in its Begin step to request the next state.
        m_State.AddState("applywait",   this.StateApplyWait_Begin,  this.StateApplyWait_Main,   this.StateApplyWait_End);
        // "apply" is entered only from the Yes handler of the confirmation window, and it sends
        // m_InputID to RestoreApply.
        m_State.AddState("apply",       this.StateApply_Begin,      this.StateApply_Main,       this.StateApply_End);

        // タッチイベント設定.
        this.touchEvent.Initialize((int)TouchEvent.MAX);
        // These handlers fire when the buttons bound in StateLoad_End are pressed: "Btn_Return"
        // for CLOSE and "btn_Decide" for DECISION.
        this.touchEvent.SetProcess((int)TouchEvent.CLOSE,    TouchEvent.CLOSE,    this.OnClose);			// 閉じる.
        this.touchEvent.SetProcess(0,                        TouchEvent.DECISION, this.OnDecision);			// 決定.
    }

    /// <summary>
    /// Release this instance.
    /// </summary>
    public override void Release()
    {
        // The container is only created in StateLoad_End, so it is null if this view is released
        // before loading has finished.
        if(m_BtnContainer != null)m_BtnContainer.Release();

        base.Release();
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    public override void Update()
    {
        base.Update();

        // 確定ボタン.
        if(m_UiInput != null)
        {
            // The button is enabled only while the input holds text. For example, "" gives false
            // and "12" gives true. The text is not validated here; OnDecision does that.
            bool trigger = false;
            string input = m_UiInput.value;

            if(!string.IsNullOrEmpty(input))trigger = true;

            if(m_NextButton != null)
            {
                // The value is written only when it changes, so the button is not reassigned on
                // every frame.
                if(m_NextButton.isEnabled != trigger)
                {
                    m_NextButton.isEnabled = trigger;
                }
            }
        }
    }

    /// <summary>
    /// ロードのステート: 開始.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected override void StateLoad_Begin(sysStateMachine state)
    {
        // UIリソースAssetBundleの取得.
        m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(this.PREFAB_NAME));
    }

    /// <summary>
    /// ロードのステート: 終了.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected override void StateLoad_End(sysStateMachine state)
    {
        // リソース取得結果チェック.
        sysAssetLoader.RequestInfo obj = m_Requests.Get(GetId());
        // When the request is missing, none of the UI fields are set. StateOpen_Begin and the
        // later steps then use them without a null check.
        if(obj != null)
        {
            // The container wraps the loaded panel. Its RootObject is the parent for every lookup
            // below.
            m_BtnContainer = appUIUtil.SetupButtonContainer(obj, GetId());

            // The open/close controller must be initialized on the panel root before
            // StateOpen_Begin calls Open.
            m_OpenClose = new appUiOpenCloseController();
            m_OpenClose.Initialize(m_BtnContainer.RootObject);

            // Only the first UIInput under the panel is used. The number pad limits on-screen
            // entry to digits, but OnDecision still checks the text with int.TryParse.
            m_UiInput = m_BtnContainer.RootObject.GetComponentInChildren<UIInput>();
            m_UiInput.keyboardType = UIInput.KeyboardType.NumberPad;

            // ボタンイベント.
            m_BtnContainer.BindButtonToEvent("Btn_Return",     appTitleHandoffView.TouchEvent.CLOSE   );	// 閉じるボタン.
            // The button name must match the child looked up on the next line, so that Update
            // toggles the same button that fires DECISION.
            m_BtnContainer.BindButtonToEvent("btn_Decide",     appTitleHandoffView.TouchEvent.DECISION);	// 決定ボタン.

            // The decide button is found a second time as a UIButton, so that Update can change
            // isEnabled.
            m_NextButton = NGUIUtil.FindChildComponentAll<UIButton>(m_BtnContainer.RootObject, "btn_Decide");

            // The panel stays hidden after loading until StateOpen_Begin shows it.
            m_BtnContainer.RootObject.SetActive(false);
        }
    }

    /// <summary>
    /// 開くのステート: 開始.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected override void StateOpen_Begin(sysStateMachine state)
    {
        // The panel is made visible first, so the open transition runs on an active object.
        m_BtnContainer.RootObject.SetActive(true);

        // StateOpen_Main waits for this transition to finish.
        m_OpenClose.Open();
    }

    /// <summary>
    /// 開くのステート：メイン.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected override void StateOpen_Main(sysStateMachine state)
    {
        // The view moves to "main" only once the open transition reports IsOpened; until then this
        // check repeats every frame.
        if(m_OpenClose.IsOpened)
        {
            state.RequestState("main");
        }
    }

    /// <summary>
    /// 開くのステート：終了.
    /// </summary>
    /// <param name='state'>ステート.</param>
    protected override void StateOpen_End(sysStateMachine state)
    {
        // Marks that opening has finished, for the base view logic.
        m_OpenEnd = true;
    }

    /// <summary>
    /// 閉じるのステート：開始.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected override void StateClose_Begin(sysStateMachine state)
    {
        // StateClose_Main waits for this transition, and then moves the view to "idle".
        m_OpenClose.Close();
    }

    /// <summary>
    /// 閉じるのステート：メイン.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected override void StateClose_Main(sysStateMachine state)
    {
        // The view becomes "idle" only after the close transition reports IsClosed.
        if(m_OpenClose.IsClosed)
        {
            state.RequestState("idle");
        }
    }

    /// <summary>
    /// 閉じるのステート：終了.
    /// </summary>
    /// <param name='state'>ステート.</param>
    protected override void StateClose_End(sysStateMachine state)
    {
        // Marks that closing has finished, for the base view logic.
        m_CloseEnd = true;
    }

    /// <summary>
    /// サインインのステート：開始.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected void StateSignin_Begin(sysStateMachine state)
    {
        // サインインを開始.
        appGooglePlayGamesUtility.Instance.Signin();
    }

    /// <summary>
    /// サインインのステート：実行中.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected void StateSignin_Main(sysStateMachine state)
    {
        // Results are not read during the first 0.1 of state time after Signin was started in the
        // Begin step. The same guard appears in the restore and apply states.
        if(m_State.time <= 0.1f)return;

        // サインイン結果取得.
        if(!appGooglePlayGamesUtility.Instance.IsBusy)
        {
            // A sign-in that completes without success does not show an error. The view goes back
            // to "main" and is popped with OnEnd.
            if(appGooglePlayGamesUtility.Instance.IsSignin)
            {
                // A successful sign-in moves on to "restore", which fetches the data for the
                // handoff.
                m_State.RequestState("restore");
            }
            else
            {
                m_State.RequestState("main");

                // 終了.
                this.OnEnd();
            }
        }
    }

    /// <summary>
    /// サインインのステート：終了.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected void StateSignin_End(sysStateMachine state)
    {
    }

    /// <summary>
    /// データ取得のステート：開始.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected void StateRestore_Begin(sysStateMachine state)
    {
        // データ取得を開始.
        appGooglePlayGamesUtility.Instance.Restore();
    }

    /// <summary>
    /// データ取得のステート：実行中.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected void StateRestore_Main(sysStateMachine state)
    {
        // This is the same start-up delay as in the sign-in state, applied before the Restore
        // result is checked.
        if(m_State.time <= 0.1f)return;

        // データ取得結果取得.
        if(!appGooglePlayGamesUtility.Instance.IsBusy)
        {
            // A finished restore with an error shows the error dialog, whose OK button pops the
            // view. Otherwise the flow moves to the confirmation.
            if(appGooglePlayGamesUtility.Instance.IsError)
            {
                this.OnHandoffError();
            }
            else
            {
                m_State.RequestState("applywait");
            }
        }
    }

    /// <summary>
    /// データ取得のステート：終了.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected void StateRestore_End(sysStateMachine state)
    {
    }

    /// <summary>
    /// 適用確認待ちのステート：開始.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected void StateApplyWait_Begin(sysStateMachine state)
    {
        // If the window cannot be created, nothing is shown, and the view stays in "applywait",
        // whose Main step does nothing.
        NGUIWindowBase window = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_YESNO);
        if(window != null)
        {
            // Both labels stay empty strings when the local message table is not valid.
            string yes = string.Empty;	// 「はい」.
            string no  = string.Empty;	// 「いいえ」.
            if(appLocalMessageParam.isValid)
            {
                yes = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "System", "base", "yes");
                no = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "System", "base", "no");
            }

            // タイトルとメッセージの設定.
            appMessageParam.MessageSet set = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.UI, "Title", "Handoff");
            // A missing "Title/Handoff" message set clears both the title and the message text.
            if(set != null)
            {
                appSystemWindow.SetTitleText(set.GetString("confirmTitle"));

                string msg = set.GetString("confirmMsg");
                // A null or empty "confirmMsg" is turned into an empty string, so SetMessageText
                // never receives null and no placeholders are replaced.
                if(string.IsNullOrEmpty(msg))
                {
                    msg = string.Empty;
                }
                else
                {
                    // Placeholders are replaced in order. For example, "<id>: <name> (<rank>)"
                    // with ID 123, name "A" and rank 5 becomes "123: A (5)".
                    msg = msg.Replace("<id>",   m_InputID.ToString());
                    msg = msg.Replace("<name>", appGooglePlayGamesUtility.Instance.OldUserName);
                    msg = msg.Replace("<rank>", appGooglePlayGamesUtility.Instance.OldUserRank.ToString());
                }

                appSystemWindow.SetMessageText(msg);
            }
            else
            {
                appSystemWindow.SetTitleText(string.Empty);
                appSystemWindow.SetMessageText(string.Empty);
            }

            // The localized labels are handed to the window under the fields "yes" and "no".
            window.valueList.SetField("yes", yes);
            window.valueList.SetField("no",  no );

            // ウィンドウを閉じたときの処理.
            window.AddEvent(NGUIWindowBase.EVENT_CLOSED, delegate(NGUIWindowBase.EventDesc desc)
            {
                // When the window closes, it is destroyed first, and then any pending follow-up
                // window recorded in m_NextWindow is opened.
                appSystemWindow.Destroy();

                this.OnClosePostprocessHandoff();
            });
            
            // Closeボタンは無効.
			window.SetChildActive("Close",	false);			// Closeは使わない.

			// ウィンドウ操作.
			window.AddEvent(NGUIWindowBase.EVENT_YES, delegate(NGUIWindowBase.EventDesc desc)
			{
                // Yes hides the system window and starts the "apply" state, which sends the
                // entered ID to RestoreApply.
                appSystemWindow.instance.Disactivate();

                m_State.RequestState("apply");
			});
			// No returns to "main" and records CANCEL. The closed handler then shows the cancel
			// dialog through OnClosePostprocessHandoff.
			window.AddEvent(NGUIWindowBase.EVENT_NO, delegate(NGUIWindowBase.EventDesc desc)
			{
                appSystemWindow.instance.Disactivate();

                m_State.RequestState("main");

                // おわり.
                this.SetNextOpenSystemWindow(SystemWindowType.CANCEL);
			});
        }
    }

    /// <summary>
    /// 適用確認待ちのステート：実行中.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected void StateApplyWait_Main(sysStateMachine state)
    {
    }

    /// <summary>
    /// 適用確認待ちのステート：終了.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected void StateApplyWait_End(sysStateMachine state)
    {
    }

    /// <summary>
    /// 適用のステート：開始.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected void StateApply_Begin(sysStateMachine state)
    {
        // 引き継ぎを開始.
        appGooglePlayGamesUtility.Instance.RestoreApply(m_InputID);
    }

    /// <summary>
    /// 適用のステート：実行中.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected void StateApply_Main(sysStateMachine state)
    {
        // This is the same start-up delay as in the other polling states, applied before the
        // RestoreApply result is checked.
        if(m_State.time <= 0.1f)return;

        // 結果取得.
        if(!appGooglePlayGamesUtility.Instance.IsBusy)
        {
            // A finished apply shows either the error dialog or the success dialog. OK on the
            // success dialog rolls the view stack back to "login".
            if(appGooglePlayGamesUtility.Instance.IsError)
            {
                this.OnHandoffError();
            }
            else
            {
                this.OnHandoffSuccess();
            }
        }
    }

    /// <summary>
    /// 適用のステート：終了.
    /// </summary>
    /// <param name='state'>ステート管理.</param>
    protected void StateApply_End(sysStateMachine state)
    {
    }

    /// <summary>
    /// 終了ボタン.
    /// </summary>
    /// <param name="msg"> なにか </param>
    private bool OnClose(sysEventController.Message msg)
    {
        // Pops this view straight away, without the sign-in or handoff flow, and plays the back
        // sound.
        viewController.Pop();
        appSoundManager.instance.PlaySE("btnBack");

        return false;
    }

    /// <summary>
    /// 次へ.
    /// </summary>
    private bool OnDecision(sysEventController.Message msg)
    {
        // The sound plays before validation, so it also plays when the input is rejected.
        appSoundManager.instance.PlaySE("btnNext");

        // The ID is reset to -1 first, so a value from an earlier press cannot pass the check
        // below.
        m_InputID = -1;

        //------------------------.
        // 入力したIDが正しいかチェック.
        if(m_UiInput != null)
        {
            // Examples of how the text is handled: "123" becomes 123 and goes to "signin"; "abc"
            // or "99999999999" fail TryParse and show the error dialog; "-5" parses, but fails the
            // check below.
            string inputStr = m_UiInput.value;

            // データが入っている時.
            if(!string.IsNullOrEmpty(inputStr))
            {
                // 数値に変換で正しく入力されているかチェック.
                if(int.TryParse(inputStr, out m_InputID))
                {
                    // Writes the parsed ID to the Unity console.
                    Debug.Log("ID -> " + m_InputID);
                }
                else
                {
                    this.OnHandoffError();
                    return false;
                }
            }
        }

        // 入力されていない時はエラー.
        if(m_InputID < 0)
        {
            // An empty input leaves the ID at -1, and a negative number stays below 0. Both show
            // the error dialog and do not start sign-in.
            this.OnHandoffError();
            return false;
        }
        //------------------------.

        m_State.RequestState("signin");

        return false;
    }

    /// <summary>
    /// 次に開くシステムウィンドウを設定.
    /// </summary>
    /// <param name="nextWindow"> 次に開くシステムウィンドウの種類 </param>
    private void SetNextOpenSystemWindow(SystemWindowType nextWindow)
    {
        // NUM is only a count, so it is stored as NULL. This keeps m_NextWindow limited to NULL or
        // a real window type.
        if(nextWindow == SystemWindowType.NUM)nextWindow = SystemWindowType.NULL;

        m_NextWindow = nextWindow;
    }

    /// <summary>
    /// システムウィンドウを閉じた後の処理.
    /// </summary>
    private void OnClosePostprocessHandoff()
    {
        // Runs from the confirmation window's closed event, and opens the follow-up dialog
        // recorded by the Yes/No handlers.
        switch(m_NextWindow)
        {
            case SystemWindowType.SUCCESS:
            {
                OnHandoffSuccess();
            }
            break;

            case SystemWindowType.CANCEL:
            {
                OnHandoffCancel();
            }
            break;

            case SystemWindowType.ERROR:
            {
                OnHandoffError();
            }
            break;

            // NULL, and BACKUP_CHECK, which is never set here, open nothing.
            default:break;
        }

        // The pending window is cleared, so a later close cannot open the same dialog a second
        // time.
        this.SetNextOpenSystemWindow(SystemWindowType.NULL);
    }

    /// <summary>
    /// 引き継ぎ結果の処理を開始.
    /// </summary>
    private void OnHandoffSuccess()
    {
        // This is the success dialog. The only way forward is its OK button, because the Close
        // button is hidden below.
        NGUIWindowBase window = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
        if(window != null)
        {
            string ok = string.Empty;	// 「はい」.
            if(appLocalMessageParam.isValid)
            {
                ok = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "System", "base", "ok");
            }

            // タイトルとメッセージの設定.
            appMessageParam.MessageSet set = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.UI, "Title", "Handoff");
            if(set != null)
            {
                appSystemWindow.SetTitleText(set.GetString("successTitle"));

                string msg = set.GetString("successMsg");
                // "<code>" in "successMsg" is replaced with the stored friend code. For example,
                // "Code <code>" with code 42 becomes "Code 42".
                appSystemWindow.SetMessageText(msg.Replace("<code>", appPlayerPrefs.GetFriendCode().ToString()));
            }
            else
            {
                appSystemWindow.SetTitleText(string.Empty);
                appSystemWindow.SetMessageText(string.Empty);
            }

            // The OK label is empty when the local message table is not valid.
            window.valueList.SetField("ok",  ok );

            // ウィンドウを閉じたときの処理.
            window.AddEvent(NGUIWindowBase.EVENT_CLOSED, delegate(NGUIWindowBase.EventDesc desc)
            {
                // The system window is destroyed once it has closed.
                appSystemWindow.Destroy();
            });
            
            // Closeボタンは無効.
			window.SetChildActive("Close",	false);			// Closeは使わない.

			// ウィンドウ操作.
			window.AddEvent(NGUIWindowBase.EVENT_ENTER, delegate(NGUIWindowBase.EventDesc desc)
			{
                appSystemWindow.instance.Disactivate();

                // OK leads to OnNext, which rolls the view stack back to "login" instead of only
                // popping this view.
                OnNext();
			});
        }
    }

    /// <summary>
    /// 引き継ぎ結果の処理を開始.
    /// </summary>
    private void OnHandoffError()
    {
        // Shared error dialog, used for invalid input, a failed restore and a failed apply.
        NGUIWindowBase window = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
        if(window != null)
        {
            string ok = string.Empty;	// 「はい」.
            if(appLocalMessageParam.isValid)
            {
                ok = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "System", "base", "ok");
            }

            // タイトルとメッセージの設定.
            appMessageParam.MessageSet set = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.UI, "Title", "Handoff");
            if(set != null)
            {
                // The title and message come from the "errorTitle" and "errorMsg" keys of the
                // "Title/Handoff" set.
                appSystemWindow.SetTitleText(set.GetString("errorTitle"));

                string msg = set.GetString("errorMsg");
                appSystemWindow.SetMessageText(msg);
            }
            else
            {
                appSystemWindow.SetTitleText(string.Empty);
                appSystemWindow.SetMessageText(string.Empty);
            }

            window.valueList.SetField("ok",  ok );

            // ウィンドウを閉じたときの処理.
            window.AddEvent(NGUIWindowBase.EVENT_CLOSED, delegate(NGUIWindowBase.EventDesc desc)
            {
                appSystemWindow.Destroy();
            });
            
            // Closeボタンは無効.
			window.SetChildActive("Close",	false);			// Closeは使わない.

			// ウィンドウ操作.
			window.AddEvent(NGUIWindowBase.EVENT_ENTER, delegate(NGUIWindowBase.EventDesc desc)
			{
                appSystemWindow.instance.Disactivate();

                // OK pops this view with OnEnd.
                OnEnd();
			});
        }
    }

    /// <summary>
    /// 引き継ぎ中断結果の処理を開始.
    /// </summary>
    private void OnHandoffCancel()
    {
        // Shown only through OnClosePostprocessHandoff, after No was chosen in the confirmation.
        NGUIWindowBase window = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
        if(window != null)
        {
            string ok = string.Empty;	// 「はい」.
            if(appLocalMessageParam.isValid)
            {
                ok = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "System", "base", "ok");
            }

            // タイトルとメッセージの設定.
            appMessageParam.MessageSet set = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.UI, "Title", "Handoff");
            if(set != null)
            {
                // The title and message come from the "cancelTitle" and "cancelMsg" keys of the
                // "Title/Handoff" set.
                appSystemWindow.SetTitleText(set.GetString("cancelTitle"));

                string msg = set.GetString("cancelMsg");
                appSystemWindow.SetMessageText(msg);
            }
            else
            {
                appSystemWindow.SetTitleText(string.Empty);
                appSystemWindow.SetMessageText(string.Empty);
            }

            window.valueList.SetField("ok",  ok );

            // ウィンドウを閉じたときの処理.
            window.AddEvent(NGUIWindowBase.EVENT_CLOSED, delegate(NGUIWindowBase.EventDesc desc)
            {
                appSystemWindow.Destroy();
            });
            
            // Closeボタンは無効.
			window.SetChildActive("Close",	false);			// Closeは使わない.

			// ウィンドウ操作.
			window.AddEvent(NGUIWindowBase.EVENT_ENTER, delegate(NGUIWindowBase.EventDesc desc)
			{
                appSystemWindow.instance.Disactivate();

                // OK pops this view with OnEnd, the same as on the error dialog.
                OnEnd();
			});
        }
    }

    /// <summary>
    /// 終了.
    /// </summary>
    private void OnEnd()
    {
        // Removes this view from the controller's stack.
        viewController.Pop();
    }

    /// <summary>
    /// 次へ.
    /// </summary>
    private void OnNext()
    {
        // Returns the view stack to the view with id "login".
        viewController.Rollback("login");
    }
}
