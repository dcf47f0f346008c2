/*
 * Shows an event quest's details panel: one target character on the left, a row of character slots
 * on the right, and a balloon of material characters that opens while a right-side icon is held.
 * Loading runs through StateLoad_Main in three steps (atlas, prefab, icon readiness) before the
 * view goes idle, and the open and close states then drive the panel animation and its visibility.
 * ObjectSetup needs the button container, and it clones the icon slots first so that SetupUI and
 * BindEvent can find Icon01, Icon02 and so on. The nested UIEventQuestDetails, UITarget, UITaker
 * and UIBalloon classes wrap the three prefab regions and share m_UI, which Update, the load step
 * and the touch handlers all reach. Each method that needs character ids reads them from
 * appUIUtil.GetCharaId itself.
 */
using System.Collections.Generic;
using UnityEngine;

// イベントクエスト概要
public class appHomeEventQuestDetailsView : sysViewBase
{
    // Elements.
    private appUIButtonContainer m_BtnContainer = null;
    /// <summary>
    /// Plays the panel's open and close animation; it is created in the load step on the container
    /// root and polled by the open and close states.
    /// </summary>
    private appUiOpenCloseController m_OpenClose = null;
    /// <summary>
    /// Built in SetupUI and null until then; Update and Release skip it while null, but the load
    /// step at proc 20 and the touch handlers use it directly.
    /// </summary>
    private UIEventQuestDetails m_UI = null;

    // 文字タップ判定
    private enum TouchEvent
    {
        RETURN = 0,     // 戻る
        /// <summary>
        /// Raised when a hold on a right-side icon begins; OnOpenMaterial fills and opens the
        /// balloon.
        /// </summary>
        OPEN_MATERIAL,  // 素材装備[オープン]
        /// <summary>
        /// Raised when that hold ends; OnCloseMaterial closes the balloon.
        /// </summary>
        CLOSE_MATERIAL, // 素材装備[クローズ]
        /// <summary>
        /// Bound as the plain tap of each hold button; its handler does nothing.
        /// </summary>
        DUMMY,          // ダミー
        /// <summary>
        /// Used only to size the touch event table in Initialize.
        /// </summary>
        MAX,
    }

    // リソース
    private readonly string RESOURCE_PATH = "Prefabs/UI/Quest/Panel_EventQuestDetails.prefab";

    // コンストラクタ
    public appHomeEventQuestDetailsView(string id) : base(id)
    {
    }

    // 初期化
    public override void Initialize(sysViewController controller)
    {
        base.Initialize(controller);

        // タッチイベント
        {
            // Sized to MAX so that each enum value below it can be registered.
            touchEvent.Initialize((int)TouchEvent.MAX);

            // RETURN goes to the inherited OnTouchReturn; the other three map to the handlers at
            // the end of this class.
            touchEvent.SetProcess((int)TouchEvent.RETURN, TouchEvent.RETURN, this.OnTouchReturn);
            touchEvent.SetProcess((int)TouchEvent.RETURN, TouchEvent.OPEN_MATERIAL, this.OnOpenMaterial);
            touchEvent.SetProcess((int)TouchEvent.RETURN, TouchEvent.CLOSE_MATERIAL, this.OnCloseMaterial);
            touchEvent.SetProcess((int)TouchEvent.RETURN, TouchEvent.DUMMY, this.OnDummy);
        }
    }

    // 更新
    public override void Update()
    {
        base.Update();

        // m_UI is set only once loading reaches SetupUI, so frames before that skip the icon
        // update.
        if (m_UI != null)
        {
            m_UI.Update();
        }
    }

    #region コンポーネント操作

    // ボタン紐付け
    private void ObjectSetup()
    {
        // 複製
        CloneObjects();

        // 各UI初期設定
        SetupUI();

        // ボタンイベント紐付け
        BindEvent();
    }

    // 複製
    private void CloneObjects()
    {
        // キャラクターID参照
        long[] charaIds = appUIUtil.GetCharaId();

        // 取得アイコン
        GameObject objTaker = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Taker", true);

        // アイコン参照
        GameObject icon = objTaker != null ? NGUIUtil.FindChildAll(objTaker, "Icon", true) : null;
        // With no Taker or Icon template, cloning is skipped and only the grids below are
        // repositioned.
        if (icon != null)
        {
            // ダミーを複製
            GameObject[] dobjs = appUIUtil.DuplicateObject(icon, Mathf.Min(charaIds.Length, 8));

            // アイコンリネーム,座標調整
            for (int i = 0; i < dobjs.Length; i++)
            {
                // Names are two-digit and 1-based, e.g. copies 0, 1 and 2 become Icon01, Icon02
                // and Icon03, the names that BindEvent and UITaker later search for in sequence.
                dobjs[i].name = "Icon" + (i + 1).ToString("00");
                // A provisional x offset of i per copy; the UIGrid pass below then arranges the
                // icons.
                dobjs[i].transform.localPosition = Vector3.right * i;
            }
        }

        // アイコン座標調整
        UIGrid[] uiGrids = m_BtnContainer.RootObject.GetComponentsInChildren<UIGrid>(true);
        // Inactive children are included, so grids under hidden objects are also repositioned
        // after the clones are added.
        foreach (UIGrid grid in uiGrids)
        {
            if (grid != null)
            {
                grid.Reposition();
            }
        }
    }

    // 各UI初期設定
    private void SetupUI()
    {
        // キャラクター参照
        long[] charaIds = appUIUtil.GetCharaId();

        // Shared cursor: index 0 goes to the target, then each Taker slot takes the next id. With
        // 5 ids the loop runs min(4, 8) = 4 times and fills slots 0 to 3 with ids 1 to 4. charaIds
        // must hold at least one entry because index 0 is read unconditionally.
        int cnt = 0;

        // UI参照
        m_UI = new UIEventQuestDetails(m_BtnContainer.RootObject);

        // ターゲットID設定
        m_UI.Target.SetParamId((int)charaIds[cnt++]);

        // 取得系ID設定
        for (int i = 0; i < Mathf.Min(charaIds.Length - 1, 8); i++)
        {
            // The cursor starts at 1, so i stops at min(length - 1, 8) and the last pass reads
            // charaIds[length - 1] at most.
            m_UI.Taker.SetParamId(i, (int)charaIds[cnt++]);
        }
        // The balloon starts hidden; only OnOpenMaterial shows it, through Balloon.Open.
        m_UI.Balloon.SetActivateForce(false);

        // 準備
        m_UI.Setup();
    }

    // ボタンイベント紐付け
    private void BindEvent()
    {
        // 戻る
        m_BtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.RETURN, "btnBack", 1f);

        // 素材装備(合成にいたっておらず)
        int icon = 1;
        // Walks Icon01, Icon02 and so on under the whole root until a name is missing, so a gap in
        // the numbering ends the binding.
        UIButton btn = NGUIUtil.FindChildComponentAll<UIButton>(m_BtnContainer.RootObject, "Icon" + icon.ToString("00"), true);
        while (btn != null)
        {
            if (m_BtnContainer != null)
            {
                // Each icon becomes a hold button: a plain tap raises DUMMY, hold start raises
                // OPEN_MATERIAL and hold end raises CLOSE_MATERIAL, so the balloon is shown while
                // the icon is held.
                NGUIButtonHoldExtention button = m_BtnContainer.BindHoldButtonToEvent(btn, TouchEvent.DUMMY);
                if (button != null)
                {
                    button.m_HoldCheckTime = 0f;
                    button.SetHoldEvent(GetId(), TouchEvent.OPEN_MATERIAL);
                    button.SetHoldEndEvent(GetId(), TouchEvent.CLOSE_MATERIAL);
                    button.SetSESettingDefault("btnNext", 1f);
                    button.SetSESettingEnd("btnNext", 1f);
                    // Stores the 0-based slot, e.g. Icon03 carries index 2, which OnOpenMaterial
                    // reads to place the balloon at Taker slot 2.
                    button.values.SetField("index", icon - 1);
                }
            }
            // Pre-increments before formatting, so the lookup after Icon01 is Icon02.
            btn = NGUIUtil.FindChildComponentAll<UIButton>(m_BtnContainer.RootObject, "Icon" + (++icon).ToString("00"), true);
        }
    }

    #endregion

    // 解放
    public override void Release()
    {
        // 基底クラス
        base.Release();

        // The nested UI is released before the button container whose objects it wraps.
        if (m_UI != null)
        {
            m_UI.Release();
            m_UI = null;
        }

        // ボタンコンテナ
        if (m_BtnContainer != null)
        {
            m_BtnContainer.Release();
            m_BtnContainer = null;
        }

        // Releases the character icon atlas that StateLoad_Begin loaded.
        appUIAtlasContainer.instance.Unload("atlas_charactericondivision");
    }

    // ロード開始
    protected override void StateLoad_Begin(sysStateMachine state)
    {
        // Starts loading the character icon atlas; StateLoad_Main waits at proc 0 until the atlas
        // container is no longer busy before it requests the prefab.
        appUIAtlasContainer.instance.AtlasLoad("atlas_charactericondivision", true);
    }

    // ロード中
    protected override void StateLoad_Main(sysStateMachine state)
    {
        // Steps 0, 10 and 20 run in order, one poll per call. After step 20 the step is set to
        // 100, which matches no case, so later calls do nothing.
        switch (state.proc)
        {
            case 0:
                {
                    // ローダーを取得
                    if (!appUIAtlasContainer.instance.IsBusy())
                    {
                        // The request is stored under this view's id so that step 10 can fetch it
                        // back with GetId.
                        m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, RESOURCE_PATH));
                        state.proc = 10;
                    }
                }
                break;

            case 10:
                {
                    // 読み込み待ち
                    if (m_Requests.IsLoaded() == true)
                    {
                        sysAssetLoader.RequestInfo req = m_Requests.Get(GetId());
                        if (req != null)
                        {
                            // ボタンコンテナのセットアップ
                            m_BtnContainer = appUIUtil.SetupButtonContainer(req, GetId());
                            m_OpenClose = new appUiOpenCloseController();
                            m_OpenClose.Initialize(m_BtnContainer.RootObject);

                            // Clones the slots, fills the UI and binds the buttons; it needs
                            // m_BtnContainer, so it can only run after the container above exists.
                            this.ObjectSetup();

                            // The panel stays hidden until StateOpen_Begin activates it.
                            m_BtnContainer.RootObject.SetActive(false);
                            state.proc = 20;
                        }
                    }
                }
                break;

            case 20:
                {
                    // Ticks the icons on each poll while waiting for all of them to report that
                    // they are set up; a missing target or taker counts as ready.
                    m_UI.Update();

                    if (m_UI.IsIconsSetuped())
                    {
                        // ロード完了
                        state.RequestState("idle");
                        state.proc = 100;
                    }
                }
                break;
        }
    }

    // ロード終了
    protected override void StateLoad_End(sysStateMachine state)
    {
    }


    // 開く開始
    protected override void StateOpen_Begin(sysStateMachine state)
    {
        // The root must be active before Open starts, because it was hidden at the end of loading
        // and after each close.
        m_BtnContainer.RootObject.SetActive(true);

        // アニメーションを開始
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
        // Inherited flag, set once the finished open animation has led to the main state.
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
            // Returns to idle after the close animation; StateClose_End then hides the panel.
            state.RequestState("idle");
        }
    }

    // 閉じる終了
    protected override void StateClose_End(sysStateMachine state)
    {
        m_CloseEnd = true;

        // Hides the root, so the next StateOpen_Begin has to reactivate it.
        m_BtnContainer.RootObject.SetActive(false);
    }

    private bool OnOpenMaterial(sysEventController.Message msg)
    {
        sysValue value;
        // Without an index field the balloon keeps its last position, but it is still filled and
        // opened.
        if (msg.valueList.TryGetField("index", out value) == true)
        {
            int index = value.v_int;
            // Moves the balloon to the held Taker icon's local position; an out-of-range index
            // yields Vector3.zero.
            m_UI.Balloon.SetPosition(m_UI.Taker.GetPosition(index));
        }
        long[] charaIds = appUIUtil.GetCharaId();
        // Fills four material slots from the first ids and sets each slot's luck to its index plus
        // one. For example, with 2 ids, slots 0 and 1 get ids 0 and 1 with luck 1 and 2, and slots
        // 2 and 3 are hidden. Balloon methods ignore slot indices the prefab lacks.
        for (int i = 0; i < 4; i++)
        {
            if (i < charaIds.Length)
            {
                m_UI.Balloon.SetCharaParamId(i, (int)charaIds[i]);
                m_UI.Balloon.SetLuck(i, i + 1);
            }
            else
            {
                m_UI.Balloon.Deactivate(i);
            }
        }
        // Open plays only if the open tween group reports IsDisable, so a group that is already
        // playing is not restarted.
        m_UI.Balloon.Open();

        return false;
    }

    private bool OnCloseMaterial(sysEventController.Message msg)
    {
        // The close tween's finish callback hides the balloon unless an open tween is running by
        // then.
        m_UI.Balloon.Close();

        return false;
    }
    private bool OnDummy(sysEventController.Message msg)
    {
        return false;
    }

    /// <summary>
    /// Groups the three prefab regions, found by name under the panel root: the target under
    /// LeftSide, the taker slots under RightSide and the balloon under Information.
    /// </summary>
    private class UIEventQuestDetails
    {
        UITarget m_Target;
        UITaker m_Taker;
        UIBalloon m_Balloon;

        public UIEventQuestDetails(GameObject root)
        {
            m_Target = new UITarget(NGUIUtil.FindChildAll(root, "LeftSide", true));
            m_Taker = new UITaker(NGUIUtil.FindChildAll(root, "RightSide", true));
            m_Balloon = new UIBalloon(NGUIUtil.FindChildAll(root, "Information", true));
        }
        public UITarget Target { get { return m_Target; } }
        public UITaker Taker { get { return m_Taker; } }
        public UIBalloon Balloon { get { return m_Balloon; } }

        /// <summary>
        /// Forwards the frame update to each part still present; Release nulls the parts, so later
        /// calls skip them.
        /// </summary>
        public void Update()
        {
            if (m_Target != null)
            {
                m_Target.Update();
            }
            if (m_Taker != null)
            {
                m_Taker.Update();
            }
            if (m_Balloon != null)
            {
                m_Balloon.Update();
            }
        }

        public void Release()
        {
            if (m_Target != null)
            {
                m_Target.Release();
                m_Target = null;
            }
            if (m_Taker != null)
            {
                m_Taker.Release();
                m_Taker = null;
            }
            if (m_Balloon != null)
            {
                m_Balloon.Release();
                m_Balloon = null;
            }
        }

        public void Setup()
        {
            // Must run after SetupUI has assigned every id, because the name is read from the
            // target's label and IsValid is set only by Taker.SetParamId. An empty name is ignored
            // by SetName.
            m_Taker.SetName(m_Target.GetName());

            // 進化後アイコンが1つも設定されていない場合は「非進化型」アイコン配置に切り替える
            if (!m_Taker.IsValid)
                NonEvolve();
        }

        /// <summary>
        /// Hides the taker region, then re-lays the nearest parent UIGrid with the taker hidden and
        /// moves that grid to its local origin.
        /// </summary>
        private void NonEvolve()
        {
            m_Taker.Disactivate();

            var grid = m_Taker.RootObject.GetComponentInParent<UIGrid>();
            if (grid != null)
            {
                grid.Reposition();
                grid.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Ready when each present part reports ready; a null part is skipped and so counts as
        /// ready. The balloon's icons are not checked.
        /// </summary>
        public bool IsIconsSetuped()
        {
            if (m_Target != null && !m_Target.IsIconSetuped())
                return false;

            if (m_Taker != null && !m_Taker.IsIconsSetuped())
                return false;

            return true;
        }
    }

    /// <summary>
    /// Left-side single character: a battle-style icon and a name label found under the given root.
    /// With a null root both stay null, so each method does nothing or returns a default.
    /// </summary>
    private class UITarget
    {
        appUICharaIcon m_Icon = null;
        UILabel m_Name = null;

        public UITarget(GameObject root)
        {
            if (root != null)
            {
                m_Icon = new appUICharaBattleIcon(NGUIUtil.FindChildAll(root, "Icon", true));
                if (m_Icon != null)
                {
                    m_Icon.SetMainSprite("Chara");
                    m_Icon.SetAttrSprite("Attribute");
                    m_Icon.SetWeaponSprite("Weapon");
                    m_Icon.SetBackSprite("BG");
                }
                m_Name = NGUIUtil.FindChildComponentAll<UILabel>(root, "Name", true);
            }
        }
        public void Update()
        {
            if (m_Icon != null)
            {
                m_Icon.Update();
            }
        }

        public void Release()
        {
            if (m_Icon != null)
            {
                m_Icon.Release();
                m_Icon = null;
            }
        }

        public void SetParamId(int id)
        {
            if (m_Icon != null)
            {
                appCharaParam.Data data = appCharaParam.GetData(id);
                // An unknown id leaves both the icon and the name untouched.
                if (data == null)
                    return;
                m_Icon.SetCharaParamId(data, true);
                if (m_Name != null)
                {
                    m_Name.text = data.GetName();
                }
            }
        }

        public string GetName()
        {
            if (m_Name != null)
            {
                return m_Name.text;
            }
            return string.Empty;
        }

        public bool IsIconSetuped()
        {
            if (m_Icon != null)
            {
                return m_Icon.isSetuped;
            }
            // For example, if LeftSide is missing, m_Icon is null here and IsIconsSetuped in the
            // parent class falls through to the taker check.
            return true;      // 存在しなければ親側(=自分に続く)処理の判定をかけたくないので、揃った扱いにする
        }
    }

    /// <summary>
    /// Right-side slots: icons collected in order from Icon01 upward until a number is missing,
    /// plus a name label.
    /// </summary>
    private class UITaker
    {
        GameObject m_Root = null;
        appUICharaIcon[] m_Icons = null;
        UILabel m_Name = null;
        /// <summary>
        /// Latched: SetParamId only ever sets it to true.
        /// </summary>
        bool m_IsValid = false;       // 有効情報が設定されているか

        public UITaker(GameObject root)
        {
            if (root != null)
            {
                m_Root = root;
                List<appUICharaIcon> icons = new List<appUICharaIcon>();
                int icon = 1;
                GameObject obj = NGUIUtil.FindChildAll(root, "Icon" + icon.ToString("00"), true);
                while (obj != null)
                {
                    appUICharaIcon uiChara = new appUICharaListIcon(obj);
                    if (uiChara != null)
                    {
                        uiChara.SetMainSprite("Chara");
                        uiChara.SetBackSprite("BG");
                        uiChara.SetAttrSprite("Attribute");
                        uiChara.SetWeaponSprite("Weapon");
                        icons.Add(uiChara);
                    }
                    obj = NGUIUtil.FindChildAll(root, "Icon" + (++icon).ToString("00"), true);
                }
                // Slot order follows the Icon## numbering, so slot i is Icon(i+1), the same index
                // that BindEvent stores in each button.
                m_Icons = icons.ToArray();
                m_Name = NGUIUtil.FindChildComponentAll<UILabel>(root, "Name", true);
            }
        }

        public GameObject RootObject { get { return m_Root; } }

        public bool IsValid { get { return m_IsValid; } }
        
        public void Update()
        {
            if (m_Icons != null && m_Icons.Length > 0)
            {
                foreach (appUICharaIcon uiChara in m_Icons)
                {
                    uiChara.Update();
                }
            }
        }

        public void Release()
        {
            if (m_Icons != null && m_Icons.Length > 0)
            {
                foreach (appUICharaIcon uiChara in m_Icons)
                {
                    uiChara.Release();
                }
                m_Icons = null;
            }
        }

        public void Disactivate()
        {
            if (m_Root != null)
            {
                m_Root.SetActive(false);
            }
        }
        public void SetParamId(int index, int id)
        {
            // Ids for slots beyond the collected icons are dropped; e.g. with 3 icons, an id for
            // index 3 is ignored.
            if (index >= 0 && index < m_Icons.Length)
            {
                appCharaParam.Data data = appCharaParam.GetData(id);
                m_Icons[index].SetCharaParamId(data, true);
                // Only a slot whose icon ends up with data makes the taker valid; Setup hides the
                // whole region when none does.
                if (m_Icons[index].IsDataEmpty == false)
                {
                    m_IsValid = true;
                }
            }
        }

        public void SetName(string name)
        {
            if (m_Name != null && !string.IsNullOrEmpty(name))
            {
                m_Name.text = name;
            }
        }

        public Vector3 GetPosition(int index)
        {
            if (index >= 0 && index < m_Icons.Length)
            {
                GameObject icon = m_Icons[index].RootObject;
                return icon != null ? icon.transform.localPosition : Vector3.zero;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Ready only once each slot's icon reports isSetuped; with zero slots it is ready at once.
        /// </summary>
        public bool IsIconsSetuped()
        {
            for (int i = 0; i < m_Icons.Length; i++)
            {
                if (!m_Icons[i].isSetuped)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Material popup: icons collected from Material01 upward until a number is missing, with open
    /// and close tween groups played from the root's tween list.
    /// </summary>
    private class UIBalloon
    {
        private const int TWEEN_OPEN = 10;
        private const int TWEEN_CLOSE = 11;

        GameObject m_Root = null;
        appUICharaDataIcon[] m_Icons = null;
        NGUITweenList m_Tweens = null;

        public UIBalloon(GameObject root)
        {
            m_Root = root;
            List<appUICharaDataIcon> icons = new List<appUICharaDataIcon>();
            int icon = 1;
            GameObject obj = NGUIUtil.FindChildAll(root, "Material" + icon.ToString("00"), true);
            while (obj != null)
            {
                appUICharaDataIcon uiChara = new appUICharaDataIcon(obj, appUICharaDataIcon.IconType.LIST);
                if (uiChara != null)
                {
                    var chara = uiChara.charaIcon;
                    if (chara != null)
                    {
                        chara.SetIconObjects("Chara","BG","Attribute","Weapon","","","","");
                    }
                    icons.Add(uiChara);
                }
                obj = NGUIUtil.FindChildAll(root, "Material" + (++icon).ToString("00"), true);
            }
            m_Icons = icons.ToArray();

            // アニメーション関連
            m_Tweens = new NGUITweenList();
            m_Tweens.Initialize(root);
            // Hooks the first close tween's finish so that the root is hidden once the close
            // animation ends.
            this.SetOnClosed(this.OnCloseDisactivate);
        }

        public void Update()
        {
            if (m_Icons != null && m_Icons.Length > 0)
            {
                foreach (appUICharaDataIcon uiChara in m_Icons)
                {
                    uiChara.Update();
                }
            }
        }

        public void Release()
        {
            if (m_Icons != null && m_Icons.Length > 0)
            {
                foreach (appUICharaDataIcon uiChara in m_Icons)
                {
                    uiChara.Release();
                }
                m_Icons = null;
            }
        }

        public void SetCharaParamId(int index, int id)
        {
            if (index >= 0 && index < m_Icons.Length)
            {
                m_Icons[index].SetCharaParamId(id, true);
            }
        }

        /// <summary>
        /// Activates the slot before setting its luck, which re-shows a slot that Deactivate hid
        /// during an earlier open.
        /// </summary>
        public void SetLuck(int index, int luck)
        {
            if (index >= 0 && index < m_Icons.Length)
            {
                m_Icons[index].Activate();
                m_Icons[index].SetLuck(luck, 0, 0);
            }
        }

        public void Deactivate(int index)
        {
            if (index >= 0 && index < m_Icons.Length)
            {
                m_Icons[index].Deactivate();
            }
        }

        public void Open()
        {
            if (m_Root != null && m_Tweens != null)
            {
                // The root is activated first because SetActivateForce or OnCloseDisactivate may
                // have hidden it.
                m_Root.SetActive(true);
                NGUITweenList.Group tweenOpen = m_Tweens.GetGroup(TWEEN_OPEN);
                if (tweenOpen != null && tweenOpen.IsDisable())
                {
                    tweenOpen.Play(true);
                }
            }
        }

        public void Close()
        {
            if (m_Tweens != null)
            {
                NGUITweenList.Group tweenClose = m_Tweens.GetGroup(TWEEN_CLOSE);
                if (tweenClose != null && tweenClose.IsDisable())
                {
                    tweenClose.Play(true);
                }
            }
        }

        private void SetOnOpened(EventDelegate.Callback method)
        {
            if (m_Tweens != null)
            {
                NGUITweenList.Group tweenOpen = m_Tweens.GetGroup(TWEEN_OPEN);
                if (tweenOpen != null && tweenOpen.tweens.Length > 0)
                {
                    tweenOpen.tweens[0].AddOnFinished(method);
                }
            }

        }
        private void SetOnClosed(EventDelegate.Callback method)
        {
            if (m_Tweens != null)
            {
                NGUITweenList.Group tweenClose = m_Tweens.GetGroup(TWEEN_CLOSE);
                if (tweenClose != null && tweenClose.tweens.Length > 0)
                {
                    tweenClose.tweens[0].AddOnFinished(method);
                }
            }
        }
        private void OnCloseDisactivate()
        {
            if (m_Root == null)
                return;

            // Openアニメーションが再生中の場合はアクティベートを変更しない
            if (m_Tweens != null)
            {
                NGUITweenList.Group tweenOpen = m_Tweens.GetGroup(TWEEN_OPEN);
                // When the tween list exists but has no open group, the root is left active.
                if (tweenOpen != null)
                {
                    if (tweenOpen.IsEnable())
                        return;

                    m_Root.SetActive(false);
                }
            }
            else
            {
                // こうはならんだろうが一応
                m_Root.SetActive(false);
            }
        }

        public void SetActivateForce(bool active)
        {
            // Uses Unity's object truth test, so a destroyed root is skipped as well as a null
            // one.
            if (m_Root)
                m_Root.SetActive(active);
        }

        public void SetPosition(Vector3 pos)
        {
            if (m_Root)
                m_Root.transform.localPosition = pos;
        }
    }
}
