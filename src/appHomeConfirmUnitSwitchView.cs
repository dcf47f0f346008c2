/*
 * Shows a confirmation panel with two characters side by side, the one identified by beforeId and
 * the one by afterId, each filled from character data stored on the device. The player can accept,
 * go back, or hold either character to open its status view. Loading runs as a state machine: the
 * prefab is requested, then the button container, the open/close controller and both UIChara
 * panels are built and their buttons bound. The panel stays hidden until both icons finish setting
 * up. Open and close each play an animation before the state advances. On OK, the callback given
 * to SetOnOK receives the after id and the view pops itself.
 */
using System;
using UnityEngine;

// 確認画面
public class appHomeConfirmUnitSwitchView : sysViewBase
{
    /// <summary>
    /// MAX is not a real event. It is the count used to size the touch table in Initialize.
    /// </summary>
    private enum TouchEvent
    {
        OK,
        CANCEL,
        SHOW_STATUS,
        MAX
    }
    /// <summary>
    /// Loaded in StateLoad_Begin and stored in m_Requests under this view's id, which
    /// StateLoad_Main uses to fetch it back.
    /// </summary>
    private readonly string RESOURCE_PATH = "Prefabs/UI/Unit/Panel_UnitComfirmSwitch.prefab";

    appUIButtonContainer m_BtnContainer = null;
    appUiOpenCloseController m_OpenClose = null;

    UIChara m_Before = null;
    UIChara m_After = null;
    long m_BeforeId = 0;
    long m_AfterId = 0;

    /// <summary>
    /// Stays null unless SetOnOK is called. In that case OK only plays the sound and pops the view.
    /// </summary>
    Action<long> m_CallBackOnOK = null;

    public appHomeConfirmUnitSwitchView(string id, long beforeId, long afterId) : base(id)
    {
        m_BeforeId = beforeId;
        m_AfterId = afterId;
    }

    public override void Initialize(sysViewController controller)
    {
        base.Initialize(controller);

        // The table has to be sized before SetProcess registers handlers, since each event's
        // integer value indexes into it.
        touchEvent.Initialize((int)TouchEvent.MAX);
        touchEvent.SetProcess(0, TouchEvent.OK, OnOK);
        touchEvent.SetProcess(0, TouchEvent.CANCEL, OnTouchReturn);
        touchEvent.SetProcess(0, TouchEvent.SHOW_STATUS, this.OnShowStatus);
    }

    /// <summary>
    /// Runs once the button container exists. A panel is created only if its node is found. If no
    /// data is stored for an id, the panel exists but stays unfilled.
    /// </summary>
    void Setup()
    {
        GameObject tmpObj;

        tmpObj = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "UnitBefore");
        if (tmpObj != null) {
            m_Before = new UIChara(tmpObj, true);
            appNetworkElement.DataChara data;
            if (appPlayerPrefs.TryGetCharaData(m_BeforeId, out data)) {
                m_Before.Setup(data);
            }
        }

        tmpObj = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "UnitAfter");
        if (tmpObj != null) {
            m_After = new UIChara(tmpObj, false);
            appNetworkElement.DataChara data;
            if (appPlayerPrefs.TryGetCharaData(m_AfterId, out data)) {
                m_After.Setup(data);
            }
        }
    }

    void BindEvent()
    {
        m_BtnContainer.BindButtonToEvent("Btn_decide", TouchEvent.OK);
        m_BtnContainer.BindButtonToEvent("Btn_back", TouchEvent.CANCEL);

        // Both character buttons raise the same SHOW_STATUS event. The character id, stored as
        // text under "dataId", is what tells them apart when OnShowStatus parses it back.
        NGUIButtonHoldExtention buttonExt = m_BtnContainer.BindHoldButtonToEvent("CharaButtonBefore", TouchEvent.SHOW_STATUS);
        if (buttonExt != null) {
            buttonExt.SetHoldEvent(this.GetId(), TouchEvent.SHOW_STATUS);
            buttonExt.values.SetField("dataId", m_BeforeId.ToString());
        }

        buttonExt = m_BtnContainer.BindHoldButtonToEvent("CharaButtonAfter", TouchEvent.SHOW_STATUS);
        if (buttonExt != null) {
            buttonExt.SetHoldEvent(this.GetId(), TouchEvent.SHOW_STATUS);
            buttonExt.values.SetField("dataId", m_AfterId.ToString());
        }
    }

    public override void Release()
    {
        // The null guard lets Release run safely even if loading never reached the point where the
        // container was built.
        if (m_BtnContainer != null) {
            m_BtnContainer.Release();
            m_BtnContainer = null;
        }

        base.Release();
    }

    protected override void StateLoad_Begin(sysStateMachine state)
    {
        m_Requests.Add(this.GetId(),
            appAsset.loader.LoadBuiltin(true, RESOURCE_PATH));
    }

    protected override void StateLoad_Main(sysStateMachine state)
    {
        // proc 0 waits for the asset, 10 builds the UI, 20 waits for the icons, and 100 is where
        // it stops after requesting "idle".
        switch (state.proc) {
        case 0:
            if (!m_Requests.IsLoaded()) {
                break;
            }
            state.proc = 10;
            break;
        case 10: {
                sysAssetLoader.RequestInfo request = m_Requests.Get(this.GetId());
                // If the request is missing, proc stays 10, so this case is retried on the next
                // update.
                if (request != null) {
                    m_BtnContainer = appUIUtil.SetupButtonContainer(request, this.GetId());

                    m_OpenClose = new appUiOpenCloseController();
                    m_OpenClose.Initialize(m_BtnContainer.RootObject);

                    Setup();
                    BindEvent();

                    // Kept hidden so nothing shows until StateOpen_Begin activates it.
                    m_BtnContainer.RootObject.SetActive(false);

                    state.proc = 20;
                }
                break;
            }
        case 20:
            // If either panel could not be built, there is nothing to wait for, so loading ends
            // immediately. Otherwise both icons are updated on every pass until each reports that
            // it is set up.
            if (m_Before == null || m_After == null) {
                state.RequestState("idle");
                state.proc = 100;
            } else {
                m_Before.Update();
                m_After.Update();

                if (m_Before.IsIconSetuped() && m_After.IsIconSetuped()) {
                    state.RequestState("idle");
                    state.proc = 100;
                }
            }
            break;
        }
    }

    protected override void StateLoad_End(sysStateMachine state)
    {
    }

    protected override void StateOpen_Begin(sysStateMachine state)
    {
        // The root is activated before Open so the open animation is visible.
        m_BtnContainer.RootObject.SetActive(true);
        m_OpenClose.Open();
    }

    protected override void StateOpen_Main(sysStateMachine state)
    {
        if (m_OpenClose.IsOpened) {
            state.RequestState("main");
        }
    }

    protected override void StateOpen_End(sysStateMachine state)
    {
        m_OpenEnd = true;
    }

    protected override void StateClose_Begin(sysStateMachine state)
    {
        m_OpenClose.Close();
    }

    protected override void StateClose_Main(sysStateMachine state)
    {
        // The state returns to "idle" only after the close animation reports it has finished.
        if (m_OpenClose.IsClosed) {
            state.RequestState("idle");
        }
    }

    protected override void StateClose_End(sysStateMachine state)
    {
        m_CloseEnd = true;
        // Hiding again mirrors the load step, so the panel is invisible while idle.
        m_BtnContainer.RootObject.SetActive(false);
    }

    protected override bool OnTouchReturn(sysEventController.Message msg)
    {
        // Input is ignored once the view is closing, which stops a second Pop during the close
        // animation.
        if (isClose) {
            return false;
        }

        appSoundManager.instance.PlaySE("btnBack");
        viewController.Pop();

        return false;
    }

    private bool OnOK(sysEventController.Message msg)
    {
        if (isClose) {
            return false;
        }

        // Only the after id is passed on. The before id is used just for display and the status
        // view.
        if (m_CallBackOnOK != null) {
            m_CallBackOnOK(m_AfterId);
        }

        appSoundManager.instance.PlaySE("btnNext");
        viewController.Pop();

        return false;
    }

    bool OnShowStatus(sysEventController.Message msg)
    {
        // The value comes from the field that BindEvent set on the hold button. A parse failure or
        // a missing stored record silently does nothing.
        string dataIdText = msg.GetValueString("dataId");

        long charaId = 0;
        if (!long.TryParse(dataIdText, out charaId)) {
            return false;
        }

        appNetworkElement.DataChara data;
        if (!appPlayerPrefs.TryGetCharaData(charaId, out data)) {
            return false;
        }

        // Pushed on top of this view, so the confirmation panel is still there when the status
        // view is popped.
        appHomeUnitStatusView viewStatus = new appHomeUnitStatusView("unitStatus", charaId, appHomeUnitStatusView.ViewMode.DATA);
        viewController.Push(viewStatus.GetId(), viewStatus);

        return false;
    }

    // OK時コールバックを設定
    public void SetOnOK(Action<long> method)
    {
        m_CallBackOnOK = method;
    }

    // -----------------------------
    // def. UIChara
    // -----------------------------
    private class UIChara
    {
        /// <summary>
        /// isBefore picks the child node name. For example, true gives "CharaButtonBefore" and
        /// false gives "CharaButtonAfter".
        /// </summary>
        public UIChara(GameObject root, bool isBefore)
        {
            string nodeName = "CharaButton" + (isBefore ? "Before" : "After");
            GameObject tmpObj = NGUIUtil.FindChildAll(root, nodeName);
            if (tmpObj != null) {
                m_Icon = new appUICharaDataIcon(tmpObj, appUICharaDataIcon.IconType.LIST);
                if (m_Icon != null) {
                    m_Icon = new appUICharaDataIcon(tmpObj.gameObject, appUICharaDataIcon.IconType.LIST);

                    appUICharaIcon charaIcon = m_Icon.charaIcon;
                    if (charaIcon != null) {
                        // These are the child node names the icon should use for each of its
                        // parts. The last one is left empty.
                        charaIcon.SetIconObjects("Chara", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow", string.Empty);
                    }

                    m_Icon.SetLevelLabel("LvLabel");
                    m_Icon.SetLvMaxObject("Max");
                    m_Icon.SetLvMaxWithTas("MaxRainbow");

                }
            }

            // Unlike the icon, these nodes are searched for under the whole root passed in, not
            // under the button node.
            tmpObj = NGUIUtil.FindChildAll(root, "StatusObjs");
            if (tmpObj != null) {
                m_Info = new appUiHomeCharaInfo(tmpObj);
            }

            tmpObj = NGUIUtil.FindChildAll(root, "AbirityObjs");
            if (tmpObj != null) {
                m_Params = new UIParamater(tmpObj);
            }

        }

        public void Update()
        {
            if (m_Icon != null) {
                m_Icon.Update();
            }
        }

        public void Setup(appNetworkElement.DataChara data)
        {
            // A character with an invalid server id leaves every part of the panel unfilled.
            if (!appNetworkUtil.IsValidServerId(data.id)) {
                return;
            }

            // The icon, info and parameter sections are filled only when the parameter root is an
            // appCharaParam.Data. Otherwise all of them stay as built.
            appCharaParam.Data paramData = data.param.root as appCharaParam.Data;
            if (paramData != null) {
                if (m_Icon != null) {
                    m_Icon.SetCharaDataId(data.id);
                }

                if (m_Info != null) {
                    m_Info.Setup(data);
                }

                if (m_Params != null) {
                    m_Params.Setup(paramData);
                }

            }
        }

        /// <summary>
        /// Returns false when there is no icon. StateLoad_Main asks this on every pass while it
        /// waits.
        /// </summary>
        public bool IsIconSetuped()
        {
            if (m_Icon == null) {
                return false;
            }

            return m_Icon.isIconSetuped;
        }

        // メンバ
        private appUICharaDataIcon m_Icon = null;
        private appUiHomeCharaInfo m_Info = null;

        private UIParamater m_Params = null;
    }

    // -----------------------------
    // def. UIParamater
    // -----------------------------
    private class UIParamater
    {
        public UIParamater(GameObject root)
        {
            this.species = NGUIUtil.FindChildComponentAll<UILabel>(root, "FamilyTypeLabel");
            this.maxLv = NGUIUtil.FindChildComponentAll<UILabel>(root, "MaximalLevelNumberLabel");

            this.anger = NGUIUtil.FindChildComponentAll<UILabel>(root, "AngerAttackLabel01");
            this.angDetail = NGUIUtil.FindChildComponentAll<UILabel>(root, "AngerAttackLabel02");

            this.skillDesc = NGUIUtil.FindChildComponentAll<UILabel>(root, "LeaderSkillDesc");

            // Exactly two ability labels are looked up. The "00" format gives "AbilityLabel01" and
            // "AbilityLabel02".
            this.abilities = new UILabel[2];
            for (int i = 0; i < 2; ++i) {
                abilities[i] = NGUIUtil.FindChildComponentAll<UILabel>(root, "AbilityLabel" + (i + 1).ToString("00"));
            }
        }

        public void Setup(appCharaParam.Data data)
        {
            SetSpeciesType(data);

            SetMaxLevel(data);
            SetAbilities(data);

            SetAngerDetail(data);

            SetSkillDesc(data);
        }

        public void SetSpeciesType(appCharaParam.Data data)
        {
            if (data == null) {
                return;
            }

            appCommonParam.SpeciesType type = data.GetSpeciesType();

            if (this.species != null) {
                this.species.text = appMessageParam.GetString(appMessageParam.Category.UI, "Unit", "Species", type.ToString());
            }
        }

        public void SetMaxLevel(appCharaParam.Data data)
        {
            if (data == null) {
                return;
            }

            if (this.maxLv != null) {
                this.maxLv.text = data.GetLvMax().ToString();
            }
        }

        public void SetAbilities(appCharaParam.Data data)
        {
            if (data == null) {
                return;
            }

            // 所持アビリティ
            appAbility.Type[] abilities = data.GetAbilitys();
            // Only open abilities are kept. If every one is filtered out, the length becomes 0 and
            // the single placeholder text is shown instead.
            if (abilities != null && abilities.Length > 0) {
                abilities = Array.FindAll(abilities, o => appAbility.IsOpenAbility(o));
            }

            if (abilities != null && abilities.Length > 0) {
                string[] texts = new string[abilities.Length];
                for (int i = 0; i < abilities.Length; ++i) {
                    texts[i] = appMessageParam.GetString(appMessageParam.Category.ABILITY, abilities[i].ToString(), "base", "name");
                }
                SetAbilities(texts);
            } else {
                SetAbilities(new string[] {
                    "なし"
                });
            }
        }

        /// <summary>
        /// Labels past the end of texts are cleared, and texts beyond the label count are dropped.
        /// For example, with one name the first label gets it and the second becomes empty.
        /// </summary>
        public void SetAbilities(string[] texts)
        {
            if (this.abilities != null && this.abilities.Length > 0) {
                for (int i = 0; i < this.abilities.Length; ++i) {
                    this.abilities[i].text = (i >= texts.Length) ? string.Empty : texts[i];
                }
            }
        }

        public void SetAngerDetail(appCharaParam.Data data)
        {
            if (data == null) {
                return;
            }

            // These start empty so both labels are cleared when no "anger" message set exists for
            // the character.
            string name = string.Empty;
            string desc = string.Empty;
            appMessageParam.MessageSet messageSet = appMessageParam.GetMessageSet(
                                                        appMessageParam.Category.CHARA,
                                                        data.GetId(),
                                                        "anger"
                                                    );
            if (messageSet != null) {
                name = messageSet.GetString("name");
                desc = messageSet.GetString("desc");
            }

            if (this.anger != null) {
                this.anger.text = name;
            }
            if (this.angDetail != null) {
                this.angDetail.text = desc;
            }
        }

        public void SetSkillDesc(appCharaParam.Data data)
        {
            if (data == null) {
                return;
            }

            string skillText = string.Empty;
            string barText = string.Empty;

            appAbility.Type[] abilities = data.GetAbilitys();
            if (abilities != null) {
                // Array.Find returns the type's default value when no leader ability matches, so
                // comparing against default detects the "none found" case.
                appAbility.Type ability = Array.Find(abilities, o => appAbility.IsLeaderAbility(o));
                if (ability != default(appAbility.Type)) {
                    skillText = appMessageParam.GetString(appMessageParam.Category.ABILITY, ability.ToString(), "base", "desc");
                }
            }

            appCharaParam.Data.BombParam bombParam = data.GetBombParam();
            if (bombParam != null) {
                barText = appMessageParam.GetString(appMessageParam.Category.UI, "Braveball", bombParam.GetBufId().ToString(), "message_s");
            }

            // The two parts are joined with "/". For example, skill "A" and bar "B" give "A/B", an
            // empty skill with bar "B" gives "B", and skill "A" with an empty bar gives "A/".
            string multiLineText = skillText;
            if (!string.IsNullOrEmpty(multiLineText)) multiLineText += "/";
            multiLineText += barText;

            if (this.skillDesc != null) {
                this.skillDesc.text = multiLineText;
            }
        }

        private UILabel species = null;
        private UILabel maxLv = null;
        private UILabel anger = null;
        private UILabel angDetail = null;
        private UILabel[] abilities = null;
        private UILabel skillDesc = null;
    }
}
