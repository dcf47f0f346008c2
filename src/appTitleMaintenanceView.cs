/// <summary>
/// メンテナンスビュー.
/// </summary>
public class appTitleMaintenanceView : sysViewBase
{
	/////////////////////////////////////////////////////////////////////
	// public functions

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appTitleMaintenanceView(string id) : base(id)
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Initialize(sysViewController controller)
	{
		// Runs the base setup first and then registers the touch handler, so the view's touch
		// event table exists before any state can send MAINTENANCE_END.
		base.Initialize(controller);
		SetupUITouchEvent();
	}

	/// <summary>
    /// 開放.
    /// </summary>
    public override void Release()
	{
		// The base release runs before the button container is released; setting the field to null
		// afterwards keeps a second Release call from releasing the container again.
		base.Release();
		if (m_BtnContainer != null)
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
	}

	/////////////////////////////////////////////////////////////////////
	// protected functions

	/// <summary>
	/// イベントの作成.
	/// </summary>
	private void SetupUITouchEvent()
	{
		// Sizes the touch event table from TouchEvent.MAX, which gives one slot for the single
		// MAINTENANCE_END entry.
		this.touchEvent.Initialize((int)TouchEvent.MAX);

		this.touchEvent.SetProcess(0, TouchEvent.MAINTENANCE_END, this.OnTouchMaintenanceEnd);
	}

	/// <summary>タイトルへ遷移.</summary>
	private bool OnTouchMaintenanceEnd(sysEventController.Message msg)
	{
		// Clears the stored maintenance flag, then replaces this view on the controller stack with
		// a new title root view.
		appPlayerPrefs.isMaintenance = false;

		viewController.Pop();
        viewController.Push("titleRoot", new appTitleRootView("titleRoot"));

		return false;
	}

	/// <summary>
	/// ボタン関連のセットアップ.
	/// </summary>
	private void SetupButton()
	{
	}

	/// <summary>
	/// UI関連のセットアップ.
	/// </summary>
	private void SetupUI()
	{
		// テキストをセット.
		if (this.m_BtnContainer != null && this.m_BtnContainer.RootObject != null)
		{
			// Finds the "Msg" label under the loaded panel. Its starting text is saved so the
			// animated dots are always added to the original message and never pile up.
			this.m_Label = NGUIUtil.FindChildComponentAll<UILabel>(this.m_BtnContainer.RootObject, "Msg", true);
			this.m_DefaultText = m_Label.text;
		}
	}

	/// <summary>
	/// ステート:ロード開始.
	/// </summary>
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// The request is stored under the key "maintenance", and StateLoad_End reads it back with
		// the same key.
		this.m_Requests.Add("maintenance", appAsset.loader.LoadBuiltin(true, "Prefabs/UI/Title/Panel_Maintenance.prefab", null));
	}

	protected override void StateLoad_End(sysStateMachine state)
	{
		// Builds the button container from the loaded panel. The open/close controller, the button
		// setup and the label lookup all depend on its root object, so it has to be created first.
		this.m_BtnContainer = appUIUtil.SetupButtonContainer(this.m_Requests.Get("maintenance"), this.GetId());

		this.m_OpenClose = new appUiOpenCloseController();

		this.m_OpenClose.Initialize(this.m_BtnContainer.RootObject);

		this.SetupButton();
		this.SetupUI();

		// The panel stays hidden after loading until StateOpen_Begin shows it and plays the open.
		this.m_BtnContainer.RootObject.SetActive(false);
	}

	/// <summary>
	/// ステート:開始.
	/// </summary>
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		this.m_BtnContainer.RootObject.SetActive(true);
		this.m_OpenClose.Open();
	}

	protected override void StateOpen_Main(sysStateMachine state)
	{
		// Waits for the open animation to finish before moving to the "main" state.
		if (this.m_OpenClose.IsOpened)
		{
			state.RequestState("main");
		}
	}

	protected override void StateOpen_End(sysStateMachine state)
	{
		base.StateOpen_End(state);
	}

	/// <summary>
	/// ステート:終了開始.
	/// </summary>
	protected override void StateClose_Begin(sysStateMachine state)
	{
		// The close is started only if the panel is still open, because a successful maintenance
		// check may already have closed it.
		if (this.m_OpenClose.IsClosed == false)
		{
			this.m_OpenClose.Close();
		}
	}

	protected override void StateClose_Main(sysStateMachine state)
	{
		// Moves to "idle" once the panel has finished closing.
		if (m_OpenClose.IsClosed == true)
		{
			state.RequestState("idle");
		}
	}

	protected override void StateClose_End(sysStateMachine state)
	{
		this.m_CloseEnd = true;		// フレーム遅延処理のため、ここでViewControllerのcleanupが呼ばれるのを防止.
		this.m_BtnContainer.RootObject.SetActive(false);
	}

	/// <summary>
	/// ステート:起動.
	/// </summary>
	protected override void StateMain_Begin(sysStateMachine state)
	{
		OnInputEnable();
		// Setting the last connect time one interval in the past makes the first pass of proc 0
		// send a check straight away, as long as the clock reading is not negative.
		this.m_ConnectSystemTime = -1 * CONNECT_INTERVAL;
		m_DotElapse = 0.0f;
	}

	/// <summary>
	/// ステート:起動.
	/// </summary>
	protected override void StateMain_Main(sysStateMachine state)
	{
		base.StateMain_Main(state);
		switch (state.proc)
		{
		case 0:
			long elapse = sysUtilPlugin.GetSystemClockElapse() - this.m_ConnectSystemTime;
			// Another check is sent only after CONNECT_INTERVAL has passed since the last request
			// was sent, whether or not a reply has arrived.
			if (elapse >= CONNECT_INTERVAL)
			{
				StartConnect();
			}

			// 文字送り処理
			if(this.m_Label != null)
			{
				this.m_DotElapse += sysTimerManager.DeltaTime;

				if(this.m_DotElapse >= 1.0f)
				{
					// The dot count goes 0, 1, 2, 3 and then wraps, since (3+1)%4 is 0. At 0 the
					// label shows only the default text.
					this.m_DotNum = (this.m_DotNum+1)%4;

					string tex = this.m_DefaultText;
					for(int i = 0;i < this.m_DotNum;i++)
					{
						tex += ".";
					}

					this.m_Label.text = tex;

					this.m_DotElapse = 0.0f;
				}
			}
			break;
		// Proc 10 is set by the success callback in StartConnect, and the dialog is shown only
		// after the panel has finished closing.
		case 10:
			if (m_OpenClose.IsClosed == true)
			{
				state.proc = 20;
			}
			break;
        case 20:
            {
                var window = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
                if (window != null)
                {
                    string ok = string.Empty;
                    if (appLocalMessageParam.isValid)
                    {
                        ok = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "System", "base", "ok");
                        window.valueList.SetField("ok", ok);
                    }

                    var messageSet = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.UI, "Maintenance", "MsgEnd");
                    if (messageSet != null)
                    {
                        appSystemWindow.SetTitleText(string.Empty);
                        appSystemWindow.SetMessageText(messageSet.GetString("message"));
                    }
                    window.AddEvent(NGUIWindowBase.EVENT_CLOSED, (desc) =>
                    {
                        appSystemWindow.Destroy();
                        // Either closing the dialog or pressing enter moves the state to proc 40,
                        // which sends the event that returns to the title.
                        state.proc = 40;
                    });

                    window.SetChildActive("Close", false);

                    window.AddEvent(NGUIWindowBase.EVENT_ENTER, (desc) =>
                    {
                        appSystemWindow.instance.Disactivate();
                        state.proc = 40;
                    });
                }
            }
            // Proc 30 waits while the dialog is open. The dialog callbacks later replace this
            // value with 40.
            state.proc = 30;
            break;
        case 30:
            break;
        case 40:
            touchEvent.Send(TouchEvent.MAINTENANCE_END);
            break;
		}
	}

	/// <summary>メンテナンス確認の接続開始.</summary>
	private void StartConnect()
	{
		this.m_Api = new appNetElm_CheckMaintenance();

		m_Api.OnSuccess = (appNetworkElement elm) =>
		{
			// A successful check stops both the polling and the dot animation in proc 0, and
			// starts closing the panel.
			m_State.proc = 10;
			if (m_OpenClose != null)
			{
				m_OpenClose.Close();
			}
		};

		appNetwork.instance.RequestAdd(m_Api);
		// The timestamp is taken when the request is queued, not when a reply arrives.
		this.m_ConnectSystemTime = sysUtilPlugin.GetSystemClockElapse();
	}

	/////////////////////////////////////////////////////////////////////
	// private

	private const int CONNECT_INTERVAL = 1800;	// 再接続待機間隔（秒）

	private appUIButtonContainer m_BtnContainer;
	private appUiOpenCloseController m_OpenClose = null;		// 開閉

	private float m_DotElapse;
	private int m_DotNum;

	private long m_ConnectSystemTime;
	private appNetworkElement m_Api;

	/// <summary>タッチイベント.</summary>
	private enum TouchEvent
	{
		/// <summary>メンテナンス完了.</summary>
		MAINTENANCE_END,

		MAX
	}

	private string m_DefaultText = string.Empty;
	private UILabel m_Label;
}
