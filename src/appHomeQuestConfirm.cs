// ホーム > クエスト出発受付
public class appHomeQuestConfirm : sysViewBase
{
    // 文字タップ判定
    private enum TouchEvent
    {
        OK = 0,     // クエスト出発決定
        CANCEL,     // Cancel
        MAX,
    }

    // Elements.
    private appUIButtonContainer m_BtnContainer = null;
    /// <summary>
    /// Drives the open and close animation; created in StateLoad_End.
    /// </summary>
    private appUiOpenCloseController m_OpenClose = null;

    // リソース
    private readonly string RESOURCE_PATH = "Prefabs/UI/Quest/Panel_QuestConfirm.prefab";

    // クエスト出発ボタン押した後のフラグ
    private bool m_ClickedStart = false;

    // コンストラクタ
    public appHomeQuestConfirm(string id) : base(id)
    {
    }

    // 初期化
    public override void Initialize(sysViewController controller)
    {
        base.Initialize(controller);

        // Sized to MAX so that both events can be registered.
        touchEvent.Initialize((int)TouchEvent.MAX);

        // OK starts the quest; CANCEL reuses the OnTouchReturn override below.
        touchEvent.SetProcess((int)TouchEvent.OK, TouchEvent.OK, this.OnOK);
        touchEvent.SetProcess((int)TouchEvent.OK, TouchEvent.CANCEL, this.OnTouchReturn);
    }

    // ボタン紐付け
    private void BindEvent()
    {
        // Bound without a sound argument; OnOK and OnTouchReturn play their own sound effects.
        m_BtnContainer.BindButtonToEvent("Btn_OK", TouchEvent.OK);
        m_BtnContainer.BindButtonToEvent("Btn_Cancel", TouchEvent.CANCEL);
    }

    // 解放
    public override void Release()
    {
        // ボタンコンテナ
        if (m_BtnContainer != null)
        {
            m_BtnContainer.Release();
            m_BtnContainer = null;
        }

        // 基底クラス
        base.Release();
    }

    // ロード開始
    protected override void StateLoad_Begin(sysStateMachine state)
    {
        // ローダーを取得
        m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, RESOURCE_PATH));
    }

    // ロード終了
    protected override void StateLoad_End(sysStateMachine state)
    {
        // Looks up the prefab request that StateLoad_Begin stored under this view's id.
        sysAssetLoader.RequestInfo req = m_Requests.Get(GetId());
        if (req != null)
        {
            // ボタンコンテナのセットアップ
            m_BtnContainer = appUIUtil.SetupButtonContainer(req, GetId());
            m_OpenClose = new appUiOpenCloseController();
            m_OpenClose.Initialize(m_BtnContainer.RootObject);

            this.BindEvent();

            // Hidden until StateOpen_Begin reactivates it.
            m_BtnContainer.RootObject.SetActive(false);
        }
    }

    // 開く開始
    protected override void StateOpen_Begin(sysStateMachine state)
    {
        m_BtnContainer.RootObject.SetActive(true);

        m_OpenClose.Open();
    }

    // 開く中
    protected override void StateOpen_Main(sysStateMachine state)
    {
        // アニメーションの完了待ち
        if (m_OpenClose.IsOpened == true)
        {
            // 表示完了
            state.RequestState("main");
        }
    }

    // 開く終了
    protected override void StateOpen_End(sysStateMachine state)
    {
        m_OpenEnd = true;
    }


    // 閉じる開始
    protected override void StateClose_Begin(sysStateMachine state)
    {
        m_OpenClose.Close();
    }

    // 閉じる中
    protected override void StateClose_Main(sysStateMachine state)
    {
        // アニメーションの完了待ち
        if (m_OpenClose.IsClosed == true)
        {
            // Goes back to idle after the close animation; StateClose_End then hides the root.
            state.RequestState("idle");
        }
    }

    // 閉じる終了
    protected override void StateClose_End(sysStateMachine state)
    {
        m_CloseEnd = true;

        m_BtnContainer.RootObject.SetActive(false);
    }
    // 戻る
    protected override bool OnTouchReturn(sysEventController.Message msg)
    {
        // Does nothing unless the controller's current view is an appHomeQuestConfirm.
        appHomeQuestConfirm view = viewController.GetCurrentView<appHomeQuestConfirm>();

        if (view == null)
        {
            return false;
        }

        appSoundManager.instance.PlaySE("btnBack");

        viewController.Pop();

        return false;
    }
    /// <summary>
    /// クエスト開始ボタン
    /// </summary>
    /// <param name="msg"></param>
    private bool OnOK(sysEventController.Message msg)
    {
        // m_ClickedStart blocks repeat taps, so only the first OK reaches the scene change;
        // nothing in this class clears it.
        if (m_ClickedStart == true)
        {
            return false;
        }
        appSoundManager.instance.PlaySE("btnNext");           // SEを鳴らす

        m_ClickedStart = true;

        // Both names fall back to empty when no stage or quest data matches the current QuestId.
        string stageName = string.Empty;
        string mapName = string.Empty;

        appStageParam.Data stageData = appStageParam.GetDataFromQuestId(appHomeParams.Instance.QuestId);

        if (stageData != null)
        {
            stageName = stageData.GetName();
        }

        appStageParam.QuestData questData = appStageParam.GetQuestData(appHomeParams.Instance.QuestId);

        if (questData != null)
        {
            mapName = questData.GetName();
        }

        // ローディングウィンドウ生成
        NGUIWindowBase window = NGUILoading.Create("quest_start", true);
        // The loading window's labels are filled only if the window and each named field exist.
        if (window != null)
        {
            UILabel name = window.valueList.GetFieldUILabel("questName");

            if (name != null)
            {
                name.text = stageName;
            }

            name = window.valueList.GetFieldUILabel("mapName");

            if (name != null)
            {
                name.text = mapName;
            }
        }

        // クエストフレンド表示人数の更新
        appHomeQuestFriendSelectView.UpdateBuddyDispCount();

        // Pushes the game scene after the loading window is created and its labels are set.
        sysSceneManager.instance.current.PushScene("game");

        return false;
    }
}
