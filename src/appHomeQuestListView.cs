/*
 * Runs the home screen's quest list for normal, hard, event and ticket stages, plus an event
 * schedule panel that opens from the list. It loads a list prefab and builds a small pool of stage
 * rows and one scroll pivot per listed stage. A state machine then moves the view through loading,
 * opening, main, category switches and the schedule panel. Setup fills a per-category cache of the
 * stages to list, and ListUpdate attaches pooled rows to the pivots the scroll panel can see.
 * Touch handlers open a stage's quest window, check stamina or tickets, and then push the
 * mode-select or deck-select view. Static fields keep the scroll position of each category and the
 * last category shown across instances.
 */
using System.Collections.Generic;
using UnityEngine;

public class appHomeQuestListView : sysViewBase {

    /// <summary>
    /// Shop item id that OnRecover looks up in appPlayerPrefs.shopItemDatas when the player agrees
    /// to recover stamina; if no entry has this id, OnRecover sends no request.
    /// </summary>
    private const long STAMINA_SHOP_ITEM_ID = 95000100L;
    /// <summary>
    /// Number of stage row copies requested from appUIUtil.DuplicateObject in CreateClones. These
    /// rows are the whole pool that ListUpdate hands to visible pivots, so once every row is bound,
    /// further visible pivots stay empty until DisablePivot returns a row.
    /// </summary>
    private const int STAGE_OBJECT_MAX = 5;
    /// <summary>
    /// Static, so it outlives this view. It holds the category last shown, and the constructor
    /// reads it to decide whether a request for the normal list should reopen the hard list
    /// instead.
    /// </summary>
    private static appCommonParam.StageCategory m_RegistCategory;
    /// <summary>
    /// The four static registers below keep the stage list's scroll position per category.
    /// StateQuestOut_End and OnTouchReturn write them, and StateLoad_End and StateQuestIn_Begin
    /// read them back, so reopening a category restores where the player left it. Each is null
    /// until that category is first saved.
    /// </summary>
    private static CategoryRegist m_NormalRegist;
    private static CategoryRegist m_HardRegist;
    private static CategoryRegist m_EventRegist;
    private static CategoryRegist m_TicketResist;

    /// <summary>
    /// Loaded in StateLoad_Main under the key GetId(), and turned into m_QuestListBtnContainer once
    /// the request finishes.
    /// </summary>
    private static readonly string PREFAB_PATH = "Prefabs/UI/Quest/Panel_QuestList.prefab";
    /// <summary>
    /// Loaded only the first time the schedule is opened, under the key "evSchedule". Later
    /// openings reuse m_EvScheduleBtnContainer and skip the load.
    /// </summary>
    private static readonly string EVENT_SCHEDULE_PREFAB_PATH = "Prefabs/UI/Quest/Panel_EventSchedule.prefab";

    /// <summary>
    /// Button container and open/close controller for the quest list prefab. Both are created in
    /// StateLoad_Main case 20, and Release drops the container.
    /// </summary>
    private appUIButtonContainer m_QuestListBtnContainer = null;
    private appUiOpenCloseController m_QuestListOpenClose = null;
    /// <summary>
    /// Button container and open/close controller for the event schedule panel. Both stay null
    /// until StateLoadEventSchedule_End builds them.
    /// </summary>
    private appUIButtonContainer m_EvScheduleBtnContainer = null;
    private appUiOpenCloseController m_EvScheduleOpenClose = null;
    /// <summary>
    /// Category whose stages are listed now. It changes only through OnChangeToNormal and
    /// OnChangeToHard, which run as questOut end callbacks, so the scroll register of the old
    /// category is saved first.
    /// </summary>
    private appCommonParam.StageCategory m_StageCategory;
    private UIQuestList m_UI = null;
    /// <summary>
    /// Id of the stage whose quest window is open. OnStage sets it and clears it again when the
    /// window is closed, and OnQuest refuses to start anything while it is empty.
    /// </summary>
    private string m_StageId = string.Empty;
    /// <summary>
    /// Each pooled Stage sits in exactly one of these two lists: active while attached to a pivot,
    /// deactive while parked under m_DisableRoot. ListUpdate and DisablePivot move entries between
    /// them.
    /// </summary>
    private List<Stage> m_ActiveStages = new List<Stage>();
    private List<Stage> m_DeactiveStages = new List<Stage>();
    /// <summary>
    /// One pivot per listed stage, in the same order as m_ValidStages, so pivot i always shows
    /// stage i. ListUpdate adds pivots when a category has more stages than there are pivots.
    /// </summary>
    private List<Pivot> m_StagePivots = new List<Pivot>();
    /// <summary>
    /// Stage count that the pivot on/off pass last ran for. Starting at -1 makes sure the first
    /// ListUpdate runs that pass.
    /// </summary>
    private int m_ActivePivotsNum = -1;
    /// <summary>
    /// Schedule tab to show next. The agenda, session and end handlers set it, and
    /// StateEventScheduleOut_End reads it once the out tween is done.
    /// </summary>
    private EventQuestType m_NextType = EventQuestType.OPENING;
    /// <summary>
    /// Last value passed to SetScrollCollidersEnable, so StateMain_Main only switches colliders
    /// when the wanted state changes.
    /// </summary>
    private bool m_IsScrollCollidersEnable = true;

    /// <summary>
    /// Next state and callback for the end of questOut, set together by SetOnQuestOutEnd.
    /// </summary>
    private string m_QuestOutNextState = string.Empty;
    private System.Action m_OnQuestOutEnd;

    /// <summary>
    /// Hidden pivot template. ListUpdate clones it when a category needs more pivots than
    /// CreateClones made.
    /// </summary>
    private GameObject m_PivotOrigin = null;
    private UIPanel m_Panel = null;
    /// <summary>
    /// Parent for stage rows that are not attached to a pivot. It is kept inactive after Setup, so
    /// rows parked under it are not drawn.
    /// </summary>
    private GameObject m_DisableRoot = null;
    private Collider2D m_ScrollCollider = null;

    /// <summary>
    /// Quest waiting to be started. OnQuest stores it, either before a ticket confirmation dialog
    /// or just before calling OnQuestFix, which reads it and clears it.
    /// </summary>
    private appStageParam.QuestData m_QuestCach;
    /// <summary>
    /// Touch state of the previous frame, so StateMain_Main can spot the frame a drag ends.
    /// </summary>
    private bool m_IsTouch = false;
    /// <summary>
    /// Stages of m_StageCategory as taken from m_ValidDataCach. Its length sets how many pivots are
    /// shown and the scroll bounds.
    /// </summary>
    private appStageParam.Data[] m_ValidStages = null;

    /// <summary>
    /// 
    /// </summary>
    public enum TouchEvent {
        /// <summary>
        /// The values index the handlers registered in Initialize, and MAX sets the size of the
        /// handler table.
        /// </summary>
        RETURN,
        STAGE,
        QUEST,
        SHOW_INFO,
        OPEN_EVENT_SCHEDULE,
        CLOSE_EVENT_SCHEDULE,
        EVENT_AGENDA,
        EVENT_SESSION,
        EVENT_END,
        EVENT,
        NORMAL_MODE,
        HARD_MODE,
        MAX,
    }

    /// <summary>
    /// NEW and CLEAR must stay the first two values: UIQuest keeps a two-slot array indexed by them
    /// and loops only up to NONE.
    /// </summary>
    public enum Status {
        NEW,
        CLEAR,
        NONE,
    }

    /// <summary>
    /// 
    /// </summary>
    private enum EventQuestType {
        /// <summary>
        /// GetEventQuestData and SetWeatherReport map OPENING to openEvents, OPENED to endEvents
        /// and WILL to willOpenEvents.
        /// </summary>
        OPENING,
        OPENED,
        WILL,
    }

    /// <summary>
    /// 
    /// </summary>
    public appHomeQuestListView(string id, appCommonParam.StageCategory category) : base(id) {

        // A request for the normal list reopens whichever of normal or hard was shown last. For
        // example, if m_RegistCategory is HARD, a NORMAL request becomes HARD. Other requested
        // categories, and normal requests after an event or ticket list, are kept as given.
        if(appCommonParam.StageCategory.NORMAL == category) {
            if(appCommonParam.StageCategory.NORMAL == m_RegistCategory || appCommonParam.StageCategory.HARD == m_RegistCategory) {
                category = m_RegistCategory;
            }
        }

        m_StageCategory = category;
        // Recording the category here makes the next instance apply the same rule.
        // StateQuestIn_Begin updates it again after each switch.
        m_RegistCategory = category;
    }

    /// <summary>
    /// 
    /// </summary>
    public override void Initialize(sysViewController controller) {
        base.Initialize(controller);

        // The table must be sized to MAX before SetProcess fills the slots for each TouchEvent
        // value.
        touchEvent.Initialize((int)TouchEvent.MAX);
        touchEvent.SetProcess(0, TouchEvent.RETURN, this.OnTouchReturn);
        touchEvent.SetProcess(0, TouchEvent.STAGE, this.OnStage);
        touchEvent.SetProcess(0, TouchEvent.QUEST, this.OnQuest);
        touchEvent.SetProcess(0, TouchEvent.SHOW_INFO, this.OnShowInformation);
        touchEvent.SetProcess(0, TouchEvent.OPEN_EVENT_SCHEDULE, this.OnOpenEventSchedule);
        touchEvent.SetProcess(0, TouchEvent.CLOSE_EVENT_SCHEDULE, this.OnCloseEventSchedule);
        touchEvent.SetProcess(0, TouchEvent.EVENT_AGENDA, this.OnEventAgenda);
        touchEvent.SetProcess(0, TouchEvent.EVENT_SESSION, this.OnEventSession);
        touchEvent.SetProcess(0, TouchEvent.EVENT_END, this.OnEventEnd);
        touchEvent.SetProcess(0, TouchEvent.EVENT, this.OnEvent);
        touchEvent.SetProcess(0, TouchEvent.NORMAL_MODE, this.OnNormalMode);
        touchEvent.SetProcess(0, TouchEvent.HARD_MODE, this.OnHardMode);

        // These named states come on top of the init, load, open, main and close states that the
        // base class runs through the overrides below. Touch handlers and state callbacks request
        // them by these exact names.
        m_State.AddState(0, "questIn", this.StateQuestIn_Begin, this.StateQuestIn_Main, this.StateQuestIn_End);
        m_State.AddState(0, "questOut", this.StateQuestOut_Begin, this.StateQuestOut_Main, this.StateQuestOut_End);
        m_State.AddState(0, "evSchedule_load", this.StateLoadEventSchedule_Begin, this.StateLoadEventSchedule_Main, this.StateLoadEventSchedule_End);
        m_State.AddState(0, "evSchedule_open", this.StateOpenEventSchedule_Begin, this.StateOpenEventSchedule_Main, this.StateOpenEventSchedule_End);
        // The schedule's main state has only a begin step. It turns input back on and waits until
        // a touch handler requests the next state.
        m_State.AddState(0, "evSchedule_main", this.StateMainEventSchedule_Begin, null, null);
        m_State.AddState(0, "evSchedule_close", this.StateCloseEventSchedule_Begin, this.StateCloseEventSchedule_Main, this.StateCloseEventSchedule_End);
        m_State.AddState(0, "evSchedule_in", this.StateEventScheduleIn_Begin, this.StateEventScheduleIn_Main, this.StateEventScheduleIn_End);
        m_State.AddState(0, "evSchedule_out", this.StateEventScheduleOut_Begin, this.StateEventScheduleOut_Main, this.StateEventScheduleOut_End);
        m_State.AddState(0, "timeCheck", this.StateTimeCheck_Begin, null, null);
        m_State.AddState(0, "hardTutorial", this.StateHardModeTutorial_Begin, null, null);
    }

    /// <summary>
    /// Valid stages for each category, so the list can switch between normal and hard without
    /// filtering again. Setup and OnTimeCheckConnectEnd refill it.
    /// </summary>
    private Dictionary<appCommonParam.StageCategory, appStageParam.Data[]> m_ValidDataCach
        = new Dictionary<appCommonParam.StageCategory, appStageParam.Data[]>();

    /// <summary>
    /// 
    /// </summary>
    private void Setup() {

        // Dictionary.Add throws on a key that is already there, so the cache is cleared before it
        // is filled again.
        m_ValidDataCach.Clear();
        m_ValidDataCach.Add(appCommonParam.StageCategory.NORMAL,
            this.GetValidStageData(appCommonParam.StageCategory.NORMAL));
        m_ValidDataCach.Add(appCommonParam.StageCategory.EVENT
            , this.GetValidStageData(appCommonParam.StageCategory.EVENT));
        m_ValidDataCach.Add(appCommonParam.StageCategory.TICKET
            , this.GetValidStageData(appCommonParam.StageCategory.TICKET));
        m_ValidDataCach.Add(appCommonParam.StageCategory.HARD
            , this.GetValidStageData(appCommonParam.StageCategory.HARD));

        // The current category's array is taken from the cache that was just filled, so it matches
        // what the mode buttons check.
        this.m_ValidStages = GetValidStageDataFromCash(m_StageCategory);

        // The order matters: CreateClones needs m_ValidStages to size the pivots and creates m_UI,
        // ObjectsSetup returns early without m_UI, and ListUpdate returns early without the
        // m_Panel that ObjectsSetup finds.
        CreateClones();
        ObjectsSetup();
        ListUpdate();

        // CreateClones turned m_DisableRoot on while rows were built under it. Hiding it here
        // keeps parked rows out of view.
        if(m_DisableRoot != null) {
            m_DisableRoot.SetActive(false);
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private void CreateClones() {

        // With no stages to list, the view pops itself and m_UI stays null. The later steps of
        // Setup then return early, and StateLoad_Main reaches its null-m_UI branch.
        if(m_ValidStages == null || m_ValidStages.Length == 0) {
            viewController.Pop();
            return;
        }

        GameObject stageUi = m_QuestListBtnContainer.RootObject;
        GameObject stage = null;

        if(stageUi != null) {

            // Rows that are not attached to a pivot are parked under this object, so it is
            // switched on while they are created.
            m_DisableRoot = NGUIUtil.FindChildAll(stageUi, "DisableRoot", true);
            if(m_DisableRoot != null) {
                m_DisableRoot.SetActive(true);
            }

            // The "Btn_Stage" template is copied into the pool. Each copy gets a STAGE binding and
            // a UIStage wrapper keyed by its position in the pool.
            stage = NGUIUtil.FindChildAll(stageUi, "Btn_Stage", true);
            if(stage != null) {
                GameObject[] objs = appUIUtil.DuplicateObject(stage, STAGE_OBJECT_MAX);
                for(int i = 0; objs != null && i < objs.Length; i++) {
                    GameObject obj = objs[i];
                    if(obj == null)
                        continue;

                    // Copies are named Btn_Stage01, Btn_Stage02 and so on. Vector3.down * i only
                    // keeps them from overlapping, because Pivot.Connect later sets their local
                    // position to zero under a pivot.
                    obj.name = "Btn_Stage" + (i + 1).ToString("00");
                    obj.transform.parent = stage.transform.parent;
                    obj.transform.localPosition = Vector3.down * i;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localRotation = Quaternion.identity;

                    UIButton btn = obj.GetComponent<UIButton>();
                    if(btn != null) {

                        // The stageUiId stored on the button is the same i passed to UIStage
                        // below, which is how OnStage finds the active row that was tapped.
                        UIButtonViewMessage container
                            = m_QuestListBtnContainer.BindButtonToEvent(btn, TouchEvent.STAGE);

                        if(container != null) {
                            container.values.SetField("stageUiId", i);
                        }
                    }

                    var uiStage = new UIStage(obj, m_StageCategory, i);
                    var stageInfo = new Stage();

                    if(uiStage != null && stageInfo != null) {

                        // New rows start parked under m_DisableRoot and in m_DeactiveStages until
                        // ListUpdate attaches them to a pivot.
                        if(m_DisableRoot != null) {
                            var trans = uiStage.Root.transform;
                            trans.parent = m_DisableRoot.transform;
                            trans.localPosition = Vector3.down * i;
                            trans.localScale = Vector3.one;
                            trans.localRotation = Quaternion.identity;
                        }

                        stageInfo.uiObj = uiStage;
                        m_DeactiveStages.Add(stageInfo);
                    }
                }
            }

            // The "StagePivot" template stays in place as m_PivotOrigin, and a working copy of it
            // is duplicated once per valid stage. For example, 12 valid stages give pivots
            // StagePivot01 to StagePivot12 at pivot ids 0 to 11.
            stage = NGUIUtil.FindChildAll(stageUi, "StagePivot", true);
            if(stage != null) {

                m_PivotOrigin = stage;
                var pivots = new List<Pivot>();

                GameObject origin = GameObject.Instantiate(stage);
                if(origin != null) {
                    origin.transform.parent = stage.transform.parent;
                    origin.transform.localPosition = stage.transform.localPosition;
                    origin.transform.localScale = stage.transform.localScale;
                    origin.transform.localRotation = stage.transform.localRotation;

                    GameObject[] objs = appUIUtil.DuplicateObject(origin, m_ValidStages.Length);
                    for(int i = 0; objs != null && i < objs.Length; i++) {
                        GameObject obj = objs[i];
                        if(obj == null)
                            continue;

                        obj.name = "StagePivot" + (i + 1).ToString("00");
                        obj.transform.parent = stage.transform.parent;
                        obj.transform.localPosition = Vector3.down * i;
                        obj.transform.localScale = Vector3.one;
                        obj.transform.localRotation = Quaternion.identity;

                        var pivot = new Pivot();

                        if(pivot != null) {
                            pivot.obj = obj;
                            pivot.widget = obj.GetComponent<UIWidget>();
                            pivot.spring = obj.GetComponent<SpringPosition>();
                            // pivotId matches the index into m_ValidStages that ListUpdate uses
                            // for this pivot.
                            pivot.pivotId = i;
                            pivot.stage = null;

                            pivots.Add(pivot);
                        }
                    }

                    m_StagePivots = pivots;
                }

                // The template is hidden, so only its copies show. ListUpdate switches each new
                // clone on by hand.
                stage.SetActive(false);
            }
        }

        // UIQuestList is created only after the rows and pivots exist, and its constructor
        // repositions every UIGrid under the root. The four fixed buttons are then bound to their
        // touch events by child name.
        m_UI = new UIQuestList(stageUi, m_StageCategory);
        m_UI.SetButtonsFromCatecory(this, m_StageCategory);
        m_QuestListBtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.RETURN);
        m_QuestListBtnContainer.BindButtonToEvent("Btn_EventSchedule", TouchEvent.OPEN_EVENT_SCHEDULE);
        m_QuestListBtnContainer.BindButtonToEvent("Btn_NormalMode", TouchEvent.NORMAL_MODE);
        m_QuestListBtnContainer.BindButtonToEvent("Btn_HardMode", TouchEvent.HARD_MODE);
    }

    /// <summary>
    /// 
    /// </summary>
    private void ObjectsSetup() {

        // m_UI is null when CreateClones popped the view for lack of stages, so there is nothing
        // to look up.
        if(m_UI == null) {
            return;
        }

        GameObject questListSurface = m_QuestListBtnContainer.RootObject;

        if(questListSurface != null) {
            // ListUpdate asks m_Panel whether each pivot is on screen, and
            // SetScrollCollidersEnable switches the "BG" collider on and off.
            m_Panel = NGUIUtil.FindChildComponentAll<UIPanel>(questListSurface, "StageScrollView", true);
            m_ScrollCollider = NGUIUtil.FindChildComponentAll<Collider2D>(questListSurface, "BG", true);
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private void BindEventForEventSchedule() {

        if(m_EvScheduleBtnContainer == null) {
            return;
        }

        // Both Btn_Return and Btn_EventQuest close the schedule. Closing always leads into
        // questIn, which shows the quest list again.
        m_EvScheduleBtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.CLOSE_EVENT_SCHEDULE);
        m_EvScheduleBtnContainer.BindButtonToEvent("Btn_EventQuest", TouchEvent.CLOSE_EVENT_SCHEDULE);
        m_EvScheduleBtnContainer.BindButtonToEvent("Btn_Agenda", TouchEvent.EVENT_AGENDA);
        m_EvScheduleBtnContainer.BindButtonToEvent("Btn_Session", TouchEvent.EVENT_SESSION);
        m_EvScheduleBtnContainer.BindButtonToEvent("Btn_End", TouchEvent.EVENT_END);
    }

    /// <summary>
    /// 
    /// </summary>
    public override void Release() {

        // The containers and the list UI are released and cleared, so a second Release skips them.
        if(m_QuestListBtnContainer != null) {
            m_QuestListBtnContainer.Release();
            m_QuestListBtnContainer = null;
        }

        if(m_EvScheduleBtnContainer != null) {
            m_EvScheduleBtnContainer.Release();
            m_EvScheduleBtnContainer = null;
        }

        if(m_UI != null) {
            m_UI.Release();
            m_UI = null;
        }

        // Clears the quest id that OnQuestFix stored for the views pushed after this one.
        appHomeParams.Instance.SetQuestId(string.Empty);

        base.Release();
        // Unloads the atlas that StateLoad_Begin loaded.
        appUIAtlasContainer.instance.Unload("atlas_charactericondivision");
    }

    /// <summary>
    /// 
    /// </summary>
    public override void Update() {
        // m_UI.Update moves the quest window along, repositions the stage grid while that window
        // animates, and updates the schedule item icons.
        base.Update();
        if(m_UI != null) {
            m_UI.Update();
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private void ListUpdate() {

        // Attaches pooled rows to on-screen pivots and parks the rows of pivots that scrolled
        // away, so a few rows can serve a long list. StateMain_Main calls it every frame once the
        // state is 0.2 s old, and it also runs after scroll restore, on questIn and before leaving
        // the view. A pivot left empty because the pool ran out is retried on the next call.
        const bool bVisible = true;

        if(m_Panel == null) {
            return;
        }

        // Without pivots, no stage can be shown, so the view pops itself.
        if(m_StagePivots == null || m_StagePivots.Count <= 0) {
            viewController.Pop();
            return;
        }

        for(int i = 0; m_ValidStages != null && i < m_ValidStages.Length; i++) {

            var pivot = (i < m_StagePivots.Count) ? m_StagePivots[i] : null;

            // More stages than pivots happens after a category switch, because CreateClones sized
            // the pivots for the category shown at Setup. For example, a normal list of 8 makes 8
            // pivots, and switching to a hard list of 10 adds the missing pivots here, one for
            // each index from 8 upward.
            if(i >= m_StagePivots.Count) {
                if(m_StagePivots.Count <= 0) {
                    continue;
                }

                // The clone comes from the hidden template, which is why it has to be switched on
                // below.
                var clone = m_PivotOrigin != null ? UnityEngine.Object.Instantiate(m_PivotOrigin) : null;
                if(clone == null) {
                    continue;
                }

                // The name continues the numbering, so with 8 pivots the new one is StagePivot09.
                clone.name = "StagePivot" + (m_StagePivots.Count + 1).ToString("00");
                clone.transform.parent = m_PivotOrigin.transform.parent;
                clone.transform.localPosition = Vector3.down;
                clone.transform.localScale = Vector3.one;
                clone.transform.localRotation = Quaternion.identity;
                clone.SetActive(true);

                pivot = new Pivot();

                if(pivot != null) {
                    pivot.obj = clone;
                    pivot.widget = clone.GetComponent<UIWidget>();
                    pivot.spring = clone.GetComponent<SpringPosition>();
                    pivot.pivotId = i;
                    pivot.stage = null;

                    m_StagePivots.Add(pivot);
                }

                // A forced grid reposition moves the new pivot into its slot at once, before the
                // panel visibility test below uses its position.
                m_UI.Reposition(true);
            }

            if(pivot == null) {
                continue;
            }

            UIWidget wdgt = pivot.widget;
            if(wdgt == null) {
                continue;
            }

            bool bPivotVisible = false;
            bPivotVisible |= (m_ValidStages == null || !(i < m_ValidStages.Length));
            // Only the panel's view of this pivot's widget decides whether a row should be
            // attached.
            bPivotVisible |= (m_Panel.IsVisible(wdgt) == bVisible);

            if(bPivotVisible) {

                // A row that is already attached gets its per-frame update here, which drives its
                // icon rotation.
                var stageInfo = pivot.stage;
                var ui_stage = stageInfo != null ? stageInfo.uiObj : null;
                if(ui_stage != null) {
                    ui_stage.Update();
                }

                if(pivot.isVisible) {
                    continue;
                }

                // If the pool is empty, this pivot stays empty now and is tried again on a later
                // call, after some other pivot has scrolled away.
                if(m_DeactiveStages.Count <= 0) {
                    continue;
                }

                // The first free row is filled with stage i, moved under the pivot, linked both
                // ways, and moved from the deactive list to the active list.
                var stage = m_DeactiveStages[0];
                if(stage != null) {

                    var ui = stage.uiObj;
                    if(ui != null) {
                        ui.Setup(m_StageCategory, m_ValidStages[i]);
                    }

                    pivot.Connect(stage.uiObj);
                    stage.pivot = pivot;
                    pivot.stage = stage;
                    m_ActiveStages.Add(stage);
                    m_DeactiveStages.RemoveAt(0);
                }

                pivot.isVisible = true;
            } else {

                // A pivot that left the view gives its row back to the pool. Pivots that were
                // never marked visible are skipped.
                if(pivot.isVisible == false)
                    continue;

                DisablePivot(pivot);
            }
        }

        // Runs when the stage count changed since the last pass, including the very first call.
        // Pivots with an index below the count are shown and the rest are hidden. For example,
        // with 10 pivots and a hard list of 6, pivots 6 to 9 are hidden.
        if(m_ActivePivotsNum != m_ValidStages.Length) {

            for(int i = 0; i < m_StagePivots.Count; i++) {

                UIWidget wdgt = (m_StagePivots[i] != null) ? m_StagePivots[i].widget : null;
                if(wdgt != null) {
                    wdgt.gameObject.SetActive((i < m_ValidStages.Length));
                }
            }

            m_ActivePivotsNum = m_ValidStages.Length;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private bool DisablePivot(Pivot pivot) {
        // Gives a pivot's row back to the pool. The row moves only if it is in the active list,
        // not already in the deactive list, and m_DisableRoot exists; it is then parked at the
        // origin under m_DisableRoot. The pivot is always marked not visible, and the method
        // returns true for any non-null pivot.
        if(pivot == null) {
            return false;
        }

        var stageInfo = pivot.stage;

        if(stageInfo != null && stageInfo.uiObj != null) {
            if(m_ActiveStages.Contains(stageInfo) && !m_DeactiveStages.Contains(stageInfo)) {
                var obj = stageInfo.uiObj.Root;
                if(obj != null && m_DisableRoot != null) {
                    obj.transform.parent = m_DisableRoot.transform;
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localRotation = Quaternion.identity;

                    m_ActiveStages.Remove(stageInfo);
                    m_DeactiveStages.Add(stageInfo);
                }
            }
        }

        pivot.isVisible = false;

        return true;
    }

    /// <summary>
    /// 
    /// </summary>
    protected override void StateInit_Main(sysStateMachine state) {

        // When appNetworkUtil.CheckAbsoluteTimeAndClientTime returns true, a server time
        // adjustment runs first. Its callback, OnTimeCheckConnectEnd, then requests load or open.
        string nextState = (appNetworkUtil.CheckAbsoluteTimeAndClientTime())
            ? "timeCheck" : "load";

        state.RequestState(nextState);
    }

    /// <summary>
    /// 
    /// </summary>
    protected override void StateLoad_Begin(sysStateMachine state) {

        // Returning here skips the atlas load and the loading overlay, because the scene is being
        // replaced.
        if(appPlayerPrefs.IsPassNewDay()) {
            // 日付跨ぎしてたらタイトルに戻す
            sysSceneManager.instance.current.PushScene("title", true);
            return;
        }

        // Loads the character icon atlas that Release unloads. StateLoad_Main waits until the
        // atlas container is no longer busy.
        appUIAtlasContainer.instance.AtlasLoad("atlas_charactericondivision", true);

        // The loading overlay is removed in StateOpen_End, or in StateLoad_Main when the list has
        // nothing to show.
        if(!NGUILoading.HasInstance()) {
            NGUILoading.Create("loading", false);
        }
    }

    /// <summary>
    /// 
    /// </summary>
    protected override void StateLoad_Main(sysStateMachine state) {

        // state.proc moves through the steps: 0 starts the prefab load once the atlas is ready, 10
        // waits for it, 20 builds the list, and 30 waits for icons before handing over to the base
        // class.
        switch(state.proc) {
            case 0:
                if(!appUIAtlasContainer.instance.IsBusy()) {
                    m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, PREFAB_PATH));
                    state.proc = 10;
                }

                break;
            case 10:

                if(m_Requests.IsBusy()) {
                    return;
                }

                state.proc = 20;

                break;
            case 20:

                var info = m_Requests.Get(GetId());
                if(info != null) {
                    m_QuestListBtnContainer = appUIUtil.SetupButtonContainer(info, GetId());

                    m_QuestListOpenClose = new appUiOpenCloseController();
                    m_QuestListOpenClose.Initialize(m_QuestListBtnContainer.RootObject);

                    Setup();

                    // Rewinding the open tweens to time 0 keeps the list at its starting pose
                    // until StateOpen_Main calls Open, so it does not flash in its final layout.
                    var group = m_QuestListOpenClose.TweenList.GetGroup(appUiOpenCloseController.OPEN_TWEEN_GROUP_ID);
                    if(group != null) {
                        foreach(var tween in group.tweens) {
                            tween.ResetToBeginning();
                            tween.Sample(0f, false);
                        }
                    }
                }

                // proc moves on even when the request returned no info. In that case m_UI stays
                // null, and case 30 pops the view.
                state.proc = 30;

                break;
            case 30:

                // If m_UI is null, Setup found no stages or the prefab never arrived, so the
                // overlay is removed and the view pops.
                if(m_UI == null) {
                    if(NGUILoading.HasInstance()) {
                        NGUILoading.Destroy();
                    }

                    viewController.Pop();
                    return;
                } else {
                    m_UI.Update();
                    // The base load step runs only once the schedule icons report they are set up.
                    // Until then, this case returns every frame.
                    if(!m_UI.IsIconSetuped()) {
                        return;
                    }
                }

                base.StateLoad_Main(state);

                break;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    protected override void StateLoad_End(sysStateMachine state) {

        if(m_UI == null) {
            return;
        }

        // When the top input queue entry is meant for this view, the list starts at the top so
        // StateOpen_End can find the target stage. Otherwise the saved scroll for the category is
        // restored. ListUpdate then attaches rows at that position; with nothing saved, no restore
        // and no ListUpdate happen here.
        var input = appHomeParams.Instance.GetTopQueue();
        if(input != null && input.viewName == GetId()) {

            m_UI.ResetScrollPosition();
            ListUpdate();

        } else {

            var regist = GetCategoryRegist(m_StageCategory);
            if(regist != null) {
                m_UI.SetStageScrollPos(regist.scrollPos, regist.panelOffset);
                ListUpdate();
            }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    protected override void StateOpen_Begin(sysStateMachine state) {

        if(appPlayerPrefs.IsPassNewDay()) {
            // 日付跨ぎしてたらタイトルに戻す
            sysSceneManager.instance.current.PushScene("title", true);
            return;
        }

        // Forces a grid reposition before the open animation, so rows start in their final slots.
        m_UI.Reposition(true);

        var questTop = viewController.GetView("questTop") as appHomeQuestTop;

		if(questTop != null) {
            questTop.SetBackgroundActive(true);
        }
    }

    /// <summary>
    /// 
    /// </summary>
    protected override void StateOpen_Main(sysStateMachine state) {

        m_ActiveStages.ForEach(o => o.uiObj.Update());

        // The open sequence: wait until questTop reports its background open (or questTop is
        // missing), hide the home background, wait until every active row's icons are ready, wait
        // 0.1 s, play the open tween, then go to main or to the hard tutorial.
        switch(state.proc) {
            case 0:

                var back = viewController.GetView("questTop") as appHomeQuestTop;
                if(back == null || back.isBackOpened) {
                    state.proc = 10;
                }

                break;
            case 10:

                var home = viewController.GetView("homeMain") as appHomeMainView;
                if(home != null) {
                    home.SetBackgroundActive(false);
                }

                state.proc = 20;

                break;
            case 20:
                {
                    int not_setup_index = m_ActiveStages.FindIndex(o => { return !o.uiObj.IsIconSetuped(); });
                    if(not_setup_index < 0) {
                        state.proc = 30;
                        // Resetting state.time makes the 0.1 s wait in case 30 count from the
                        // moment the icons were ready.
                        state.time = 0f;
                    }
                }

                break;
            case 30:

                if(state.time > 0.1f) {
                    m_QuestListOpenClose.Open();
                    state.proc = 100;
                }

                break;
            case 100:

                if(m_QuestListOpenClose.IsOpened) {

                    string nextState = "main";

                    // ノーマルを選択していて、未チュートリアルならハードのチュートを表示する。
                    if(appCommonParam.StageCategory.NORMAL == m_StageCategory
                    && !appPlayerPrefs.isHardTutorialDisplayed) {

                        // The hard tutorial is offered only when the hard category really has
                        // stages to list.
                        var hards = GetValidStageDataFromCash(appCommonParam.StageCategory.HARD);
                        if(hards != null && hards.Length > 0) {
                            nextState = "hardTutorial";
                        }
                    }

                    state.RequestState(nextState);
                }

                break;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    protected override void StateOpen_End(sysStateMachine state) {

        m_OpenEnd = true;

        if(NGUILoading.HasInstance()) {
            NGUILoading.Destroy();
        }

        // A queued input for this view carries a stage id in lValue. The input's touch event is
        // sent again for the active row showing that stage. Only rows attached at this moment can
        // match, and the entry is dequeued whether or not a row was found.
        var input = appHomeParams.Instance.GetTopQueue();
        if(input != null && input.viewName == GetId()) {

            int stageId = (int)input.lValue;
            var stage = m_ActiveStages.Find(o => {
                var ui_stage = o.uiObj;
                if(ui_stage == null) {
                    return false;
                }

                return (ui_stage.stageId == stageId);
            });

            if(stage != null) {

                int id = stage.uiObj.uiId;

                touchEvent.Send(input.touchEvent, o => {
                    o.valueList.SetField("stageUiId", id);
                });
            }

            appHomeParams.Instance.DequeueInput();
        }
    }

    /// <summary>
    /// 
    /// </summary>
    protected override void StateClose_Begin(sysStateMachine state) {
        // Plays the list's close tween, and StateClose_Main moves to idle once it has finished.
        m_QuestListOpenClose.Close();
    }

    /// <summary>
    /// 
    /// </summary>
    protected override void StateClose_Main(sysStateMachine state) {
        if(m_QuestListOpenClose.IsClosed) {
            state.RequestState("idle");
        }
    }

    /// <summary>
    /// 
    /// </summary>
    protected override void StateClose_End(sysStateMachine state) {
        m_CloseEnd = true;
    }

    /// <summary>
    /// 
    /// </summary>
    protected override void StateMain_Begin(sysStateMachine state) {
        base.StateMain_Begin(state);
    }

    /// <summary>
    /// 
    /// </summary>
    protected override void StateMain_Main(sysStateMachine state) {
        // Once the state is 0.2 s old, ListUpdate runs every frame to follow scrolling.
        base.StateMain_Main(state);

        if(state.time > 0.2f) {
            ListUpdate();
        }

        // Stage and scroll colliders turn off while the quest window animates, and the switch
        // happens only when the wanted state differs from the last one set.
        bool bScrollColliderEnable = IsStageCollidersEnabled();
        if(bScrollColliderEnable != m_IsScrollCollidersEnable) {
            SetScrollCollidersEnable(bScrollColliderEnable);
        }

        bool bTouching = sysInputManager.IsTouch(); // ドラッグ終了直後のみを検知する。
        // Once a drag is released with no quest window open, the stage list springs back inside
        // the bounds that the stage count allows.
        if(m_IsTouch && !bTouching && !m_UI.QuestWindow.IsOpen()) {
            m_UI.RestrictWithinBounds(m_ValidStages.Length);
        }

        m_IsTouch = bTouching;
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateQuestIn_Begin(sysStateMachine state) {
        // Gets the list ready for m_StageCategory after a switch: weather panel back to info,
        // caption and mode buttons for the new category, and the saved scroll or the top. The
        // category is then recorded for later instances.
        m_UI.Weather.SetType(UIWeather.Type.INFOMATION);
        m_UI.SetCaption(appMessageParam.GetString(appMessageParam.Category.UI, "Quest", "Category", m_StageCategory.ToString()));
        m_UI.SetButtonsFromCatecory(this, m_StageCategory);
        var regist = GetCategoryRegist(m_StageCategory);
        if(regist != null) {
            m_UI.SetStageScrollPos(regist.scrollPos, regist.panelOffset);
        } else {
            m_UI.ResetScrollPosition();
        }
        m_RegistCategory = m_StageCategory;
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateQuestIn_Main(sysStateMachine state) {

        // After a 0.1 s wait, ListUpdate attaches rows for the new category, then the quest-in
        // tween plays, and main is requested once every tween in its group has stopped.
        switch(state.proc) {
            case 0:
                if(state.time > 0.1f) {
                    ListUpdate();
                    state.proc = 10;
                }
                break;
            case 10:
                m_UI.BeginQuestIn();
                state.proc = 20;
                break;
            case 20:
                if(m_UI.IsQuestInEnd()) {
                    state.RequestState("main");
                }
                break;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateQuestIn_End(sysStateMachine state) {
        // Input and colliders were turned off by StateQuestOut_Begin, so they are turned back on
        // only now that the new list has played in.
        this.OnInputEnable();
        SetScrollCollidersEnable(true);
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateQuestOut_Begin(sysStateMachine state) {
        // Input and colliders stay off until questIn ends. Any open stage is closed, so its quest
        // window also animates out.
        this.OnInputDisable();
        m_UI.BeginQuestOut();
        m_UI.Weather.SetType(UIWeather.Type.INFOMATION);
        m_UI.CloseStage(m_ActiveStages.ToArray());
        SetScrollCollidersEnable(false);
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateQuestOut_Main(sysStateMachine state) {
        // The quest window's own close animation must also be over, not just the list's out tween,
        // before the state chosen through SetOnQuestOutEnd is requested.
        if(m_UI.IsQuestOutEnd() && !m_UI.QuestWindow.IsAnim()) {
            state.RequestState(m_QuestOutNextState);
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateQuestOut_End(sysStateMachine state) {

        // Every row goes back to the pool before the category can change. The scroll position is
        // then saved under the category being left, and only after that does the callback switch
        // m_StageCategory.
        if(m_StagePivots != null) {
            foreach(var pivot in m_StagePivots) {
                DisablePivot(pivot);
            }
        }

        Vector3 pos = Vector3.zero;
        Vector2 offset = Vector2.zero;

        bool bRet = m_UI.GetStageScrollPos(ref pos, ref offset);
        if(bRet) {
            SetCategoryRegist(new CategoryRegist(pos, offset), m_StageCategory);
        }

        if(m_OnQuestOutEnd != null) {
            m_OnQuestOutEnd();
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateLoadEventSchedule_Begin(sysStateMachine state) {

        // Input stays off until evSchedule_main turns it on. If the schedule is already built, the
        // load is skipped.
        OnInputDisable();

        if(m_EvScheduleBtnContainer != null) {
            state.RequestState("evSchedule_open");
            return;
        }

        m_Requests.Add("evSchedule", appAsset.loader.LoadBuiltin(true, EVENT_SCHEDULE_PREFAB_PATH));
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateLoadEventSchedule_Main(sysStateMachine state) {

        // Moves on once every pending request in m_Requests has loaded.
        if(m_Requests.IsLoaded()) {
            state.RequestState("evSchedule_open");
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateLoadEventSchedule_End(sysStateMachine state) {

        // Builds the schedule only on the first load, and later loads skip it. The first fill
        // shows the current events, and the item buttons get indices starting from the existing
        // item count, which is 0 here.
        if(m_EvScheduleBtnContainer == null) {

            var info = m_Requests.Get("evSchedule");
            if(info != null) {
                m_EvScheduleBtnContainer = appUIUtil.SetupButtonContainer(info, GetId());

                BindEventForEventSchedule();

                m_EvScheduleOpenClose = new appUiOpenCloseController();
                m_EvScheduleOpenClose.Initialize(m_EvScheduleBtnContainer.RootObject);

                m_UI.CreateEventSchedule(m_EvScheduleBtnContainer.RootObject);

                var er = m_UI.EventSchedule;
                if(er != null) {
                    int startIndex = er.ItemNum;
                    SetupItemInEventSchedule(er.Refresh(GetEventQuestData(EventQuestType.OPENING)), startIndex);
                }
            }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateOpenEventSchedule_Begin(sysStateMachine state) {
        // The schedule root is switched on for the open tween, and StateCloseEventSchedule_End
        // switches it off again.
        m_EvScheduleBtnContainer.RootObject.SetActive(true);
        m_EvScheduleOpenClose.Open();
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateOpenEventSchedule_Main(sysStateMachine state) {
        if(m_EvScheduleOpenClose.IsOpened) {
            state.RequestState("evSchedule_main");
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateOpenEventSchedule_End(sysStateMachine state) {
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateMainEventSchedule_Begin(sysStateMachine state) {
        OnInputEnable();
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateCloseEventSchedule_Begin(sysStateMachine state) {
        // Input stays off from here until questIn ends, because closing the schedule always leads
        // there.
        OnInputDisable();
        m_EvScheduleOpenClose.Close();
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateCloseEventSchedule_Main(sysStateMachine state) {
        if(m_EvScheduleOpenClose.IsClosed) {
            // questIn restores the scroll for m_StageCategory and plays the list back in.
            state.RequestState("questIn");
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateCloseEventSchedule_End(sysStateMachine state) {
        m_EvScheduleBtnContainer.RootObject.SetActive(false);
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateEventScheduleIn_Begin(sysStateMachine state) {
        // The in tween plays after StateEventScheduleOut_End has filled in the new tab's items.
        m_UI.BeginScheduleIn();
        m_UI.Weather.SetType(UIWeather.Type.INFOMATION);
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateEventScheduleIn_Main(sysStateMachine state) {
        if(m_UI.IsScheduleInEnd()) {
            state.RequestState("evSchedule_main");
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateEventScheduleIn_End(sysStateMachine state) {
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateEventScheduleOut_Begin(sysStateMachine state) {
        // Switching tabs plays the out tween, refills the list when it ends, and then plays the in
        // tween, which leads back to evSchedule_main.
        OnInputDisable();
        m_UI.BeginScheduleOut();
        m_UI.Weather.SetType(UIWeather.Type.INFOMATION);
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateEventScheduleOut_Main(sysStateMachine state) {
        if(m_UI.IsScheduleOutEnd()) {
            state.RequestState("evSchedule_in");
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateEventScheduleOut_End(sysStateMachine state) {

        // The items that exist before Refresh keep their bindings. Refresh returns only new
        // clones, and those are appended after the existing items, so counting from ItemNum gives
        // each clone its true index. For example, with 3 items and 5 events, the 2 clones get
        // indices 3 and 4.
        var ui = m_UI.EventSchedule;
        if(ui == null) {
            return;
        }

        int index = ui.ItemNum;
        var objs = ui.Refresh(GetEventQuestData(m_NextType));
        SetupItemInEventSchedule(objs, index);
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateTimeCheck_Begin(sysStateMachine state){
        // Sends a time adjustment request to the server, and OnTimeCheckConnectEnd continues when
        // the connection ends. The overlay and disabled input cover the wait.
        appNetElm_AdjustTime elm = new appNetElm_AdjustTime();
        elm.OnCnctEnd = OnTimeCheckConnectEnd;
        appNetwork.instance.RequestAdd(elm);

        if (!NGUILoading.HasInstance()) {
            NGUILoading.Create("connecting", false);
        }

        OnInputDisable();

        m_Close = false;
        m_CloseEnd = false;
    }

    /// <summary>
    /// 
    /// </summary>
    private void OnTimeCheckConnectEnd()
    {
        // If the list prefab is already built, the view was already loaded, so the stage cache is
        // rebuilt and the view goes straight to open. Otherwise it runs the full load.
        if (NGUILoading.HasInstance()) {
            NGUILoading.Destroy();
        }

        OnInputEnable();

        string nextState = string.Empty;

        if(m_QuestListBtnContainer != null) {

            // Dictionary.Add throws on an existing key, so the cache is cleared before it is
            // refilled. The pivots made earlier are kept, and ListUpdate adds more if the new list
            // is longer.
            m_ValidDataCach.Clear();
            m_ValidDataCach.Add(appCommonParam.StageCategory.NORMAL, this.GetValidStageData(appCommonParam.StageCategory.NORMAL));
            m_ValidDataCach.Add(appCommonParam.StageCategory.EVENT, this.GetValidStageData(appCommonParam.StageCategory.EVENT));
            m_ValidDataCach.Add(appCommonParam.StageCategory.TICKET, this.GetValidStageData(appCommonParam.StageCategory.TICKET));
            m_ValidDataCach.Add(appCommonParam.StageCategory.HARD, this.GetValidStageData(appCommonParam.StageCategory.HARD));
            this.m_ValidStages = GetValidStageDataFromCash(m_StageCategory);
            nextState = "open";
        } else {
            nextState = "load";
        }

        m_State.RequestState(nextState);

        // If any row has its quest window open, all rows are closed and the scroll reset, so the
        // reopened list starts with no window showing.
        bool isAvailablePush = m_ActiveStages.Find(o => {
            const bool bCheck = true;
            if(o.uiObj == null) {
                return false;
            }

            return (o.uiObj.IsOpen == bCheck);
        }) != null;

        if(m_UI != null && isAvailablePush) {
            m_UI.CloseStage(m_ActiveStages.ToArray());
            m_UI.ResetScrollPosition();
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private void StateHardModeTutorial_Begin(sysStateMachine state) {

        // The literal strings are only defaults and are replaced when the UI message set
        // "Quest"/"HardTutorial" exists. The left button switches to hard and the right button
        // stays on normal.
        var win = new appCommonWindowView("hardTutorial", appCommonWindowView.WindowType.DOUBLE, false);
        if(win != null) {

            string title = "ハードモード解禁";
            string msg = "ハードモードが解禁されました。\nハードモードは大幅に難易度が上昇していますが、\nよりよい報酬を入手可能です。\n十分に準備をして挑戦しましょう！";
            string labelHard = "ハードモードに挑戦する";
            string labelNormal = "ノーマルモードを続ける";

            var msgSet = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Quest", "HardTutorial");
            if(msgSet != null) {

                title = msgSet.GetString("title");
                msg = msgSet.GetString("message");
                labelHard = msgSet.GetString("toHard");
                labelNormal = msgSet.GetString("toNormal");
            }

            win.SetTitle(title);
            win.SetMessage(msg);
            win.SetButtonLabel(labelHard, 0);
            win.SetButtonLabel(labelNormal, 1);
            win.SetOnDoubleLeft(OnToHardMode);
            win.SetOnDoubleRight(OnToNormalMode);
            viewController.Push(win.GetId(), win);

            // Saving the flag right away means StateOpen_Main will not offer this tutorial again.
            appPlayerPrefs.isHardTutorialDisplayed = true;
            appPlayerPrefs.SaveOption();
        }
    }

    private void OnToHardMode() {

        // m_QuestOutNextState and m_OnQuestOutEnd are read only in StateQuestOut_Main and
        // StateQuestOut_End, after the out tween, so they can be set after the state request. The
        // saved flag also hides the hard-mode arrow from now on.
        m_State.RequestState("questOut");
        SetOnQuestOutEnd("questIn", OnChangeToHard);

        appPlayerPrefs.isHardModeDisplayed = true;
        appPlayerPrefs.SaveOption();
    }

    private void OnToNormalMode() {
        // Choosing to stay on normal only returns to main. The tutorial flag was already saved
        // when the window was pushed.
        m_State.RequestState("main");
    }

    /// <summary>
    /// 
    /// </summary>
    protected override bool OnTouchReturn(sysEventController.Message msg) {

        // Only the view currently on top answers the return button.
        var view = viewController.GetCurrentView<appHomeQuestListView>();
        if(view == null) {
            return false;
        }

        appSoundManager.instance.PlaySE("btnBack");

        // With a stage open, return only closes it. A second press saves the scroll for the
        // category, runs ListUpdate and pops the view.
        bool bIsStageOpen = m_ActiveStages.Find(o => {
            if(o.uiObj == null) {
                return false;
            }

            return (o.uiObj.IsOpen);
        }) != null;

        if(bIsStageOpen) {
            m_UI.CloseStage(m_ActiveStages.ToArray());
        } else {

            Vector3 pos = Vector3.zero;
            Vector2 offset = Vector2.zero;

            bool bRet = m_UI.GetStageScrollPos(ref pos, ref offset);
            if(bRet) {
                SetCategoryRegist(new CategoryRegist(pos, offset), m_StageCategory);
            }

            ListUpdate();

            viewController.Pop();
        }

        return false;
    }

    /// <summary>
    /// 
    /// </summary>
    private bool OnStage(sysEventController.Message msg) {

        // Taps are ignored while the quest window opens or closes.
        if(m_UI.QuestWindow.IsAnim()) {
            return false;
        }

        appSoundManager.instance.PlaySE("btnNext");

        sysValue sv;
        // stageUiId comes from the binding in CreateClones, or from StateOpen_End when it resends
        // a queued input. Only rows now in the active list can match.
        if(msg.valueList.TryGetField("stageUiId", out sv)) {
            int stageUiId = sv.v_int;

            if(m_StagePivots == null || m_StagePivots.Count <= 0) {
                return false;
            }

            var stageInfo = m_ActiveStages.Find(o => { return o.uiObj.uiId == stageUiId; });
            if(stageInfo == null) {
                return false;
            }

            var ui_stage = stageInfo.uiObj;
            if(ui_stage == null) {
                return false;
            }

            // Tapping a closed row while another row is open only closes the open one, so a second
            // tap is needed. Tapping the open row closes it and clears m_StageId.
            if(ui_stage.IsOpen == false) {

                bool bIsStageOpen = m_ActiveStages.Find(o => {
                    const bool bCheck = true;
                    if(o.uiObj == null) {
                        return false;
                    }

                    return (o.uiObj.IsOpen == bCheck);
                }) != null;

                if(bIsStageOpen) {
                    m_UI.CloseStage(m_ActiveStages.ToArray());
                    return false;
                }

                var data = ui_stage.stageData;
                if(data != null) {
                    // OpenStage returns only the quest buttons that were newly cloned. Each
                    // button's index is its name number minus one. For example, Btn_Quest03 gets
                    // index 2, matching position 2 of GetValidQuestData, which OnQuest uses.
                    var btns = m_UI.OpenStage(stageInfo.uiObj, m_ActiveStages, m_StageCategory);
                    foreach(var btn in btns) {

                        var clsBtn = btn.GetComponent<UIButton>();
                        if(clsBtn == null) {
                            continue;
                        }

                        // A button that already has a message component keeps its existing
                        // binding.
                        var message = btn.GetComponent<UIButtonViewMessage>();
                        if(message != null) {
                            continue;
                        }

                        int questIndex;
                        if(!int.TryParse(btn.name.Replace("Btn_Quest", string.Empty), out questIndex)) {
                            continue;
                        }

                        message = m_QuestListBtnContainer.BindButtonToEvent(clsBtn, TouchEvent.QUEST);
                        if(message != null) {
                            message.values.SetField("index", questIndex - 1);
                        }
                    }

                    // The weather panel shows the stage's current (OPENING) weather event.
                    this.SetWeatherReport(data,m_StageCategory,
                        appHomeQuestListView.EventQuestType.OPENING);
                }

                m_StageId = data.GetId();
            } else {
                m_UI.CloseStage(m_ActiveStages.ToArray());
                m_StageId = string.Empty;
            }
        }

        return false;
    }

    /// <summary>
    /// 
    /// </summary>
    private bool OnQuest(sysEventController.Message msg) {

        var view = viewController.GetCurrentView<appHomeQuestListView>();
        if(view != null) {
            appSoundManager.instance.PlaySE("btnNext");
        }

        sysValue sv;
        // The index points into GetValidQuestData for the open stage, the same list that
        // UIQuestWindow.Setup laid out, so the tapped button and the quest match.
        if(msg.valueList.TryGetField("index", out sv)) {
            int questIndex = sv.v_int;

            // 前提としてstageIdの変数は常にセットされているはずなので......
            if(string.IsNullOrEmpty(m_StageId)) {
                return false;
            }

            var stage = appStageParam.GetData(m_StageId);
            var validQuestDatas = GetValidQuestData(stage, m_StageCategory);
            var quest = (validQuestDatas != null && questIndex >= 0 && questIndex < validQuestDatas.Length) ? validQuestDatas[questIndex] : null;
            if(quest == null) {
                return false;
            }

            // extend_stamina is added to both the current stamina and the maximum before comparing
            // them with the quest's cost.
            int myStamina = appPlayerPrefs.GetStamina() + appPlayerPrefs.playerData.extend_stamina;
            int myStaminaMax = appPlayerPrefs.GetStaminaMax() + appPlayerPrefs.playerData.extend_stamina;
            int requiredStamina = quest.GetStamina();
            int requiredTiming = stage.GetIdToInt();

            appEventParam.Data[] eventDatas = null;

            // Looks up the stage's event data for the current category, which is used only to look
            // for a running stamina-half event.
            switch(m_StageCategory) {
                case appCommonParam.StageCategory.NORMAL:
                    eventDatas = appEventParam.GetNormalDatas(requiredTiming);
                    break;
                case appCommonParam.StageCategory.EVENT:
                    eventDatas = appEventParam.GetEventDatas(requiredTiming);
                    break;
                case appCommonParam.StageCategory.TICKET:
                    eventDatas = appEventParam.GetTicketDatas(requiredTiming);
                    break;
                case appCommonParam.StageCategory.HARD:
                    eventDatas = appEventParam.GetHardDatas(requiredTiming);
                    break;
            }

            if(eventDatas != null && eventDatas.Length > 0) {
                long currentTime = appNetworkElement.GetCurrentTime();

                // Only an event running now, with start at or before the current time and end at
                // or after it, and flagged as stamina-half, counts. The cost is divided by its
                // type value and rounded up. For example, a cost of 15 with value 2 becomes 8. A
                // value of 0 or less leaves the cost as it is.
                System.Predicate<appEventParam.Data> predicate = (o) => {
                    if(o.GetStartAt() > currentTime) { return false; }
                    if(o.GetEndAt() < currentTime) { return false; }
                    return o.isTypeStaminaHalf;
                };

                var fieldData = System.Array.Find(eventDatas, predicate);
                if(fieldData != null) {

                    int tempNum = fieldData.GetTypeValue();

                    if(tempNum > 0) {
                        requiredStamina = Mathf.CeilToInt((float)requiredStamina / (float)tempNum);
                    }
                }
            }

            // A cost above even the raised maximum can never be paid, so only a notice is shown. A
            // cost above current stamina offers recovery through OnRecover. Otherwise the quest
            // starts, after a ticket confirmation for the ticket category.
            if(myStaminaMax < requiredStamina) {
                // スタミナが足りずクエストを開始できない。

                var partsPush = new appCommonWindowView("insuffcientStamina", appCommonWindowView.WindowType.SINGLE, false);
                if(partsPush != null) {

                    var msgSet = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Quest", "Stamina");
                    if(msgSet != null) {
                        partsPush.SetTitle(msgSet.GetString("insufficientTitle"));
                        partsPush.SetMessage(msgSet.GetString("insufficientMsg"));
                    }

                    string yes = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "System", "base", "ok");
                    partsPush.SetButtonLabel(yes, 0);
                    viewController.Push(partsPush.GetId(), partsPush);
                }

                return false;
            } else if(myStamina < requiredStamina) {
                // スタミナが足りない時。 回復かスタミナをCPと引き換えダイアログ。

                var partsPush = new appCommonWindowView("failInStamina", appCommonWindowView.WindowType.DOUBLE);
                if(partsPush != null) {

                    var msgSet = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Quest", "Stamina");
                    if(msgSet != null) {
                        partsPush.SetTitle(msgSet.GetString("title"));
                        partsPush.SetMessage(msgSet.GetString("message"));
                    }

                    var sysMsgSet = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.COMMON, "System", "base");
                    if(sysMsgSet != null) {
                        partsPush.SetButtonLabel(sysMsgSet.GetString("yes"), 0);
                        partsPush.SetButtonLabel(sysMsgSet.GetString("no"), 1);
                    }

                    partsPush.SetOnDoubleLeft(this.OnRecover);
                    viewController.Push(partsPush.GetId(), partsPush);
                }

                return false;
            } else {
                // クエストを開始できる。

                // チケット使用シーンの場合はダイアログを挟む。
                if(appCommonParam.StageCategory.TICKET == m_StageCategory) {

                    var partsPush = new appCommonWindowView("useTicketConfirm", appCommonWindowView.WindowType.DOUBLE, false);
                    if(partsPush != null) {

                        string title = "チケット使用";
                        // Default texts used when the message sets are missing. The <name> and <n>
                        // placeholders are filled in below.
                        string msgText = "対象のチケットが１枚必要です。\n「<name>」をプレイしますか？\n所持数：<n>枚";
                        string yes = "はい";
                        string no = "いいえ";

                        var msgSet = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Quest", "UseTicket");
                        if(msgSet != null) {

                            title = msgSet.GetString("title");
                            msgText = msgSet.GetString("message");
                        }

                        var sysMsgSet = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.COMMON, "System", "base");
                        if(sysMsgSet != null) {

                            yes = sysMsgSet.GetString("yes");
                            no = sysMsgSet.GetString("no");
                        }

                        System.Predicate<appHomeQuestListView.Stage> predicate = (o) => {

                            var ui_stage = o.uiObj;
                            if(ui_stage == null) { return false; }

                            return ui_stage.stageId == requiredTiming;
                        };

                        // The ticket count comes from the active row showing this stage. If that
                        // row is not attached at the moment, 0 is shown.
                        int ticketLeft = 0;
                        var activeStage = m_ActiveStages.Find(predicate);
                        UIStage ui1 = activeStage != null ? activeStage.uiObj : null;
                        UIStageTicket ui2 = (ui1 != null) ? ui1.Ticket : null;
                        if(ui2 != null) {

                            ticketLeft = ui2.TicketNumValue;
                        }

                        var data_stage = appStageParam.GetData((int)quest.GetStageId());
                        string questName = (data_stage != null) ? data_stage.GetName() : string.Empty;

                        msgText = msgText.Replace("<name>", questName);
                        msgText = msgText.Replace("<n>", ticketLeft.ToString());

                        partsPush.SetTitle(title);
                        partsPush.SetMessage(msgText);
                        partsPush.SetButtonLabel(yes, 0);
                        partsPush.SetButtonLabel(no, 1);

                        // The quest is stored before the dialog is pushed, so OnQuestFix can find
                        // it when the left button confirms.
                        m_QuestCach = quest;

                        partsPush.SetOnDoubleLeft(this.OnQuestFix);
                        viewController.Push(partsPush.GetId(), partsPush);
                    }

                    return false;
                }

                m_QuestCach = quest;
                this.OnQuestFix();
            }
        }

        return false;
    }

    /// <summary>
    /// 
    /// </summary>
    private void OnQuestFix() {

        var quest = m_QuestCach;
        if(m_QuestCach == null) {
            return;
        }

        // The quest id stays set for the views pushed next, and Release clears it.
        appHomeParams.Instance.SetQuestId(quest.GetId());

        bool bIsMulti = quest.IsMulti();
        bool bIsSingle = quest.IsSingle();

        // If multiplayer is allowed, the mode-select view is pushed with SINGLE when solo play is
        // also allowed, otherwise MULTI. If only solo is allowed, deck select is pushed. If
        // neither is allowed, nothing is pushed, and the cached quest is cleared either way.
        if(bIsMulti) {
            // マルチが解放されている場合、プレイモードを選択する画面を挟む。
            var winMode = (bIsSingle) ? appHomeQuestModeSelectView.WindowType.SINGLE
                : appHomeQuestModeSelectView.WindowType.MULTI;

            viewController.Push("questMode", new appHomeQuestModeSelectView("questMode", winMode));
        } else if(bIsSingle) {
            // マルチは解放されていないが、ソロなら束成開始。
            viewController.ClosePush("deckSelect", new appHomeDeckSelectView("deckSelect", appHomeDeckSelectView.ViewMode.MISSION));
        }

        m_QuestCach = null;
    }

    /// <summary>
    /// 
    /// </summary>
    private bool OnShowInformation(sysEventController.Message msg) {

        sysValue sv;
        string id = string.Empty;

        if(msg.valueList.TryGetField("id", out sv)) {
            id = sv.v_string;
        }

        return false;
    }

    /// <summary>
    /// 
    /// </summary>
    private bool OnOpenEventSchedule(sysEventController.Message msg) {

        // Ignored while a questOut is already running, so a second tap cannot restart the out
        // tween or overwrite its next state.
        if(m_State.GetCurrentStateName() == "questOut")
            return false;

        appSoundManager.instance.PlaySE("btnNext");

        m_State.RequestState("questOut");
        SetOnQuestOutEnd("evSchedule_load", null);

        // If the schedule has been built, it goes back to the current-events tab and refills now.
        // The first time, StateLoadEventSchedule_End builds and fills it.
        var er = m_UI.EventSchedule;
        if(er != null) {
            er.SelectSession();
            int index = er.ItemNum;
            var objs = er.Refresh(GetEventQuestData(EventQuestType.OPENING));
            SetupItemInEventSchedule(objs, index);
        }

        return false;
    }

    /// <summary>
    /// 
    /// </summary>
    private bool OnCloseEventSchedule(sysEventController.Message msg) {

        // A second close tap during the close animation is ignored.
        if(m_State.GetCurrentStateName() == "evSchedule_close")
            return false;

        appSoundManager.instance.PlaySE("btnNext");
        m_State.RequestState("evSchedule_close");

        return false;
    }

    /// <summary>
    /// 開催予定
    /// </summary>
    private bool OnEventAgenda(sysEventController.Message msg) {

        // These three tab handlers do nothing during evSchedule_out or when their tab is already
        // shown. Otherwise they mark the tab, store the type for StateEventScheduleOut_End to
        // load, and start the out tween.
        if(m_State.GetCurrentStateName() == "evSchedule_out")
            return false;

        var er = m_UI.EventSchedule;
        if(er != null && er.CurrentType != EventQuestType.WILL) {
            er.SelectAgenda();
            m_NextType = EventQuestType.WILL;
            m_State.RequestState("evSchedule_out");

            appSoundManager.instance.PlaySE("btnNext");
        }

        return false;
    }

    /// <summary>
    /// 開催中
    /// </summary>
    private bool OnEventSession(sysEventController.Message msg) {

        // The current-events tab maps to EventQuestType.OPENING.
        if(m_State.GetCurrentStateName() == "evSchedule_out")
            return false;

        var er = m_UI.EventSchedule;
        if(er != null && er.CurrentType != EventQuestType.OPENING) {
            er.SelectSession();
            m_NextType = EventQuestType.OPENING;
            m_State.RequestState("evSchedule_out");

            appSoundManager.instance.PlaySE("btnNext");
        }

        return false;
    }

    /// <summary>
    /// 終了済み
    /// </summary>
    private bool OnEventEnd(sysEventController.Message msg) {
        // The ended-events tab maps to EventQuestType.OPENED.
        if(m_State.GetCurrentStateName() == "evSchedule_out")
            return false;

        var er = m_UI.EventSchedule;
        if(er != null && er.CurrentType != EventQuestType.OPENED) {
            er.SelectEnd();
            m_NextType = EventQuestType.OPENED;
            m_State.RequestState("evSchedule_out");

            appSoundManager.instance.PlaySE("btnNext");
        }

        return false;
    }

    /// <summary>
    /// 
    /// </summary>
    private bool OnEvent(sysEventController.Message msg) {

        // The index comes from SetupItemInEventSchedule. The weather panel then shows the tapped
        // item's stage for the tab currently selected.
        var er = m_UI.EventSchedule;
        if(er == null) {
            return false;
        }

        sysValue sv;
        if(msg.valueList.TryGetField("index", out sv)) {
            int index = sv.v_int;
            var item = er.GetItem(index);
            if(item == null) {
                return false;
            }
            var stage = appStageParam.GetData((int)item.StageId);
            if(stage == null) {
                return false;
            }

            appSoundManager.instance.PlaySE("btnNext");

            // ID使って天気予報
            this.SetWeatherReport(stage, m_StageCategory, er.CurrentType);
        }

        return false;
    }

    /// <summary>
    /// ハード解放中なら、ノーマルモードを開く。
    /// </summary>
    private bool OnNormalMode(sysEventController.Message msg) {

        // Available only from the hard list, and ignored while a questOut is running. After the
        // out tween, OnChangeToNormal switches the category and questIn shows the normal list.
        if(appCommonParam.StageCategory.HARD != m_StageCategory) {
            return false;
        }

        if(m_State.GetCurrentStateName() == "questOut")
            return false;

        appSoundManager.instance.PlaySE("btnNext");

        m_State.RequestState("questOut");
        SetOnQuestOutEnd("questIn", this.OnChangeToNormal);

        return false;
    }

    /// <summary>
    /// ハードモードヘ移行する。
    /// </summary>
    private bool OnHardMode(sysEventController.Message msg) {

        // The mirror of OnNormalMode, available only from the normal list.
        if(appCommonParam.StageCategory.NORMAL != m_StageCategory) {
            return false;
        }

        if(m_State.GetCurrentStateName() == "questOut")
            return false;

        appSoundManager.instance.PlaySE("btnNext");

        m_State.RequestState("questOut");
        SetOnQuestOutEnd("questIn", this.OnChangeToHard);

        //　ハードモードの押下は一回で良いという判定にしたので

        appPlayerPrefs.isHardModeDisplayed = true;
        appPlayerPrefs.SaveOption();

        return false;
    }

    /// <summary>
    /// 
    /// </summary>
    private void OnRecover() {

        // With no paid currency left, a window offers a path to the shop through
        // EnqueueShopInputQueue instead of recovering.
        if(appPlayerPrefs.playerData.totalMoney <= 0) {
            var win = new appCommonWindowView("noneOrb", appCommonWindowView.WindowType.SINGLE,true);
            if (win != null)
            {
                var msgSet = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Common", "Message");
                if(msgSet != null)
                {
                    win.SetTitle(msgSet.GetString("noneOrbTitle"));
                    win.SetMessage(msgSet.GetString("noneOrb"));
                }

                var message = "購入";
                message = appMessageParam.GetString(appMessageParam.Category.UI, "Gacha", "Top", "buy");
                win.SetButtonLabel(message, 0);
                win.SetOnSingle(this.EnqueueShopInputQueue);

                viewController.Push(win.GetId(), win);
            }
            return;
        }

        appNetworkElement.DataShopItem[] shopItems = appPlayerPrefs.shopItemDatas;
        if(shopItems == null) {
            return;
        }

        // Array.Find returns the default element when nothing matches, and an id of 0 is taken as
        // not found.
        var shopItem = System.Array.Find(shopItems, i => i.id == STAMINA_SHOP_ITEM_ID);
        if(shopItem.id == 0) {
            return;
        }

        // Spends currency on the stamina shop item. The overlay and disabled input last until the
        // success or error callbacks run.
        var elm = new appNetElm_MoneyUse(new appNetElm_MoneyUse.Request() {
            shop_item_id = shopItem.id,
        });

        elm.OnSuccess = this.OnRecoverSuccess;
        elm.OnErrBegin = this.OnRecoverErrorBegin;
        elm.OnError = this.OnRecoverError;

        appNetwork.instance.RequestAdd(elm);

        if (!NGUILoading.HasInstance()) {
            NGUILoading.Create("connecting", true);
        }

        OnInputDisable();
    }

    /// <summary>
    /// 
    /// </summary>
    private void OnRecoverSuccess(appNetworkElement elm) {

        // Player data is replaced by the user record in the response and saved. The quest is not
        // started here, so the player taps it again.
        var res = elm.GetResponse<appNetElm_MoneyUse.Response>();
        if(res != null) {
            appPlayerPrefs.playerData = res.user;
            appPlayerPrefs.SavePlayer();
        }

        if(NGUILoading.HasInstance()) {
            NGUILoading.Destroy();
        }

        OnInputEnable();
    }

    /// <summary>
    /// Only the overlay is removed here. OnRecoverError turns input back on.
    /// </summary>
    private void OnRecoverErrorBegin() {
        if (NGUILoading.HasInstance()) {
            NGUILoading.Destroy();
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private void OnRecoverError(appNetworkElement elm) {
        OnInputEnable();
    }

    /// <summary>
    /// 
    /// </summary>
    private void EnqueueShopInputQueue() {

        // Shows the home background and hides questTop's before closing this view in favour of the
        // age verification view, which is given this view's id.
        var homeMain = viewController.GetView<appHomeMainView>();
        if(homeMain != null) {
            homeMain.SetBackgroundActive(true);
        }

        var questTop = viewController.GetView<appHomeQuestTop>();
        if(questTop != null) {
            questTop.SetBackgroundActive(false);
        }

        viewController.ClosePush("ageVeification"
            , new appShopAgeVeificationView("ageVeification", false, GetId()));
    }

    /// <summary>
    /// 
    /// </summary>
    public override void OnActiveEnable() {
        base.OnActiveEnable();

        // An event list that becomes active again, when the time check condition is true, restarts
        // at timeCheck. OnTimeCheckConnectEnd then rebuilds the stage cache before reopening.
        if(m_UI != null
        && m_StageCategory == appCommonParam.StageCategory.EVENT
        && appNetworkUtil.CheckAbsoluteTimeAndClientTime()){
            m_State.Reset("timeCheck");
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private void OnChangeToNormal() {
        // Runs as the questOut end callback, after the old category's scroll was saved, and picks
        // the new category's cached stages before questIn.
        m_StageCategory = appCommonParam.StageCategory.NORMAL;
        this.m_ValidStages = GetValidStageDataFromCash(m_StageCategory);
    }

    /// <summary>
    /// 
    /// </summary>
    private void OnChangeToHard() {
        m_StageCategory = appCommonParam.StageCategory.HARD;
        this.m_ValidStages = GetValidStageDataFromCash(m_StageCategory);
    }

    /// <summary>
    /// Home画面で表示可能なクエストデータ群を抽出する。
    /// </summary>
    public appStageParam.Data[] GetValidStageData(appCommonParam.StageCategory category) {

        // Returns the stages of a category that the home list may show, in display order, or null
        // when the category has no data. Normal and hard stages need an open flag, ticket stages
        // need a ticket the player holds, and normal, event and hard stages need an open-type
        // event. Every stage also needs at least one valid quest.
        appStageParam.Data[] datas = appStageParam.GetDatas(category);
        if(datas != null) {

            var validStages = new List<appStageParam.Data>();
            for(int i = 0; i < datas.Length; i++) {
                var stage = datas[i];
                if(stage == null)
                    continue;

                appStageParam.QuestData[] quests = null;

                // ノーマル、ハードの場合、立てられたフラグで判定する。
                if((appCommonParam.StageCategory.NORMAL == category || appCommonParam.StageCategory.HARD == category)
                && !appEventParam.IsStageOpen(stage.GetIdToLong())) {
                    continue;
                }

                // チケットの場合、対象のチケットがあるかで判定する。
                if(appCommonParam.StageCategory.TICKET == category) {

                    var items = appPlayerPrefs.playerData.items;
                    if(items == null) {
                        continue;
                    }

                    System.Predicate<appNetworkElement.DataItem> preficate = (o) => {
                        if(o.item_type != (int)appCommonParam.ItemType.TICKET) { return false; }
                        if(o.cnt <= 0) { return false; }

                        var ticketParam = appItemParam.GetTicketData(o.item_id);
                        if(ticketParam == null) {
                            return false;
                        }

                        return stage.GetIdToInt() == ticketParam.GetStageId();
                    };

                    // Array.Find yields the default item when nothing matches, and IsValidServerId
                    // on its item id decides whether a ticket was found.
                    var item = System.Array.Find(items, preficate);
                    if(!appNetworkUtil.IsValidServerId((long)item.item_id)) {
                        continue;
                    }
                }

                // イベント、ノーマル、ハードの場合、開催期間で判定する。
                bool bCheckIfEvent = false;
                bCheckIfEvent |= appCommonParam.StageCategory.NORMAL == category;
                bCheckIfEvent |= appCommonParam.StageCategory.EVENT == category;
                bCheckIfEvent |= appCommonParam.StageCategory.HARD == category;
                if(bCheckIfEvent) {
                    appEventParam.EventInfo eventParam = null;
                    switch(category) {
                        case appCommonParam.StageCategory.NORMAL:
                            eventParam = appEventParam.GetNormalValue(stage.GetIdToInt());
                            break;
                        case appCommonParam.StageCategory.EVENT:
                            eventParam = appEventParam.GetEventValue(stage.GetIdToInt());
                            break;
                        case appCommonParam.StageCategory.TICKET:
                            eventParam = appEventParam.GetTicketValue(stage.GetIdToInt());
                            break;
                        case appCommonParam.StageCategory.HARD:
                            eventParam = appEventParam.GetHardValue(stage.GetIdToInt());
                            break;
                    }

                    if(eventParam == null) {
                        continue;
                    }

                    var openEvents = eventParam.openEvents;
                    if(openEvents == null) {
                        continue;
                    }

                    // The stage needs an open-type event in its current events. Without event
                    // info, current events, or such an event, it is left out.
                    var eventData = System.Array.Find(openEvents, o => o.isTypeOpen);
                    if(eventData == null) {
                        continue;
                    }
                }

                // 一つでもクエストが登録されていなければ、表示対象としない
                quests = appHomeQuestListView.GetValidQuestData(stage, category);
                if(quests != null && quests.Length > 0) {
                    validStages.Add(stage);
                }
            }

            // Event stages are sorted by banner priority from high to low, and the others by stage
            // id from high to low. For example, ids 3, 1, 2 become 3, 2, 1.
            if(category == appCommonParam.StageCategory.EVENT) {
                // イベントは優先度で「降順」
                validStages.Sort((a, b) => b.GetBannerPriority() - a.GetBannerPriority());
            } else {
                validStages.Sort((a, b) => b.GetIdToInt() - a.GetIdToInt());
            }

            return validStages.ToArray();
        }

        return null;
    }

    public appStageParam.Data[] GetValidStageDataFromCash(appCommonParam.StageCategory category) {

        // Returns null for a category that is not cached, and callers treat that like an empty
        // list.
        if(m_ValidDataCach != null && m_ValidDataCach.ContainsKey(category)) {
            return m_ValidDataCach[category];
        }

        return null;
    }

    /// <summary>   
    /// ステージの持つクエスト情報を抽出。
    /// 呼び出し前提としてステージは検証済み。
    /// </summary>
    public static appStageParam.QuestData[] GetValidQuestData(appStageParam.Data stage, appCommonParam.StageCategory category) {

        // Shared by the list filter, UIQuestWindow.Setup and OnQuest, so the quest indices bound
        // to buttons refer to the same list.
        var validQuests = new List<appStageParam.QuestData>();

        if(stage != null) {

            appNetworkElement.DataQuest data;
            data = new appNetworkElement.DataQuest();

            // Normal and hard stages without clear data return null, and callers treat that as
            // having no quests.
            if((appCommonParam.StageCategory.NORMAL == category || appCommonParam.StageCategory.HARD == category)
            && !appEventParam.GetClearDatas(stage.GetIdToLong(), out data)) {
                return null;
            }

            var quests = stage.GetQuests();
            if(quests != null) {
                quests = System.Array.FindAll(quests, o => {
                    return o.IsDisp();
                });
            }

            for(int i = 0; quests != null && i < quests.Length; i++) {
                var quest = quests[i];
                if(quest == null) {
                    continue;
                }

                // ノーマルの場合、未クリアを「先頭のみ」表示する。
                if(appCommonParam.StageCategory.NORMAL == category) {

                    if(!data.IsClear(i)) {
                        validQuests.Add(quest);
                        break;
                    }

                    if(!quest.IsBonus()) {
                        validQuests.Add(quest);
                    }
                } else if(appCommonParam.StageCategory.HARD == category) {

                    // ハードの場合、未クリア全表示。
                    if(quest.IsBonus()) {
                        if(!data.IsClear(i)) {
                            validQuests.Add(quest);
                        }
                    } else {
                        validQuests.Add(quest);
                    }
                } else {
                    validQuests.Add(quest);
                }
            }
        }

        // The final order is by quest id from high to low, not the order in which the loop added
        // them.
        validQuests.Sort((a, b) => b.GetIdToInt() - a.GetIdToInt());

        return validQuests.ToArray();
    }

    /// <summary>
    /// 
    /// </summary>
    private appEventParam.Data[] GetEventQuestData(EventQuestType type) {

        // Joins the chosen list (open, ended or upcoming) from every entry in
        // appEventParam.eventDatas. It returns an empty array rather than null when there are
        // none.
        var datas = new List<appEventParam.Data>();

        var temp = appEventParam.eventDatas;
        if(temp == null) {
            return new appEventParam.Data[0];
        }

        foreach(var kvp in temp) {

            var targets = new appEventParam.Data[0];

            switch(type) {
                case EventQuestType.OPENING:
                    targets = kvp.Value.openEvents;
                    break;
                case EventQuestType.OPENED:
                    targets = kvp.Value.endEvents;
                    break;
                case EventQuestType.WILL:
                    targets = kvp.Value.willOpenEvents;
                    break;
            }

            if(targets != null) {
                datas.AddRange(targets);
            }
        }

        return datas.ToArray();
    }

    /// <summary>
    /// 
    /// </summary>
    private void SetWeatherReport(appStageParam.Data data, appCommonParam.StageCategory category, EventQuestType type) {

        // The battle weather pattern is reset first, so a stage without a weather event leaves it
        // at NONE.
        appCommon.instance.battleInfo.SetWeatherPatternId(appCommonParam.WeatherPatternId.NONE);

        if(data == null) {
            return;
        }

        var ui = m_UI.Weather;
        if(ui == null) {
            return;
        }

        appEventParam.EventInfo eventParam = null;

        // カテゴリを再度参照して記録されている天気情報を取得する。
        switch(m_StageCategory) {
            case appCommonParam.StageCategory.NORMAL:
                eventParam = appEventParam.GetNormalValue(data.GetIdToInt());
                break;
            case appCommonParam.StageCategory.EVENT:
                eventParam = appEventParam.GetEventValue(data.GetIdToInt());
                break;
            case appCommonParam.StageCategory.TICKET:
                eventParam = appEventParam.GetTicketValue(data.GetIdToInt());
                break;
            case appCommonParam.StageCategory.HARD:
                eventParam = appEventParam.GetHardValue(data.GetIdToInt());
                break;
        }

        // Picks the stage's events for the requested type. When no weather-type event is among
        // them, the icon and texts are left unchanged.
        var temp = new appEventParam.Data[0];

        if(eventParam != null) {
            switch(type) {
                case EventQuestType.OPENED:
                    temp = eventParam.endEvents;
                    break;
                case EventQuestType.OPENING:
                    temp = eventParam.openEvents;
                    break;
                case EventQuestType.WILL:
                    temp = eventParam.willOpenEvents;
                    break;
            }
        }

        if(temp != null && temp.Length > 0) {

            // The first weather-type event gives the weather type, and the stage maps that to a
            // report id, or NONE if the stage has no such weather. The battle pattern is set only
            // when an event was found.
            var eventData = System.Array.Find(temp, o => { const bool bCheck = true; return(o.isTypeWeather == bCheck); });
            var weatherData = eventData != null ? data.GetWeather(eventData.GetWeatherType()) : null;

            // 記録済みの天気情報からIdを取得して、天気予報UIにセットする　
            appCommonParam.WeatherReportId type_temp = (weatherData != null) ? weatherData.reportId
                : appCommonParam.WeatherReportId.NONE;

            ui.SetWeather(type_temp);

            if(eventData != null) {
                appCommon.instance.battleInfo.SetWeatherPatternId(eventData.GetWeatherType());
            }
        }

        // The panel switches to its detail view, which CloseStage and the quest state changes set
        // back to info.
        ui.SetStageName(data.GetName());
        ui.SetType(UIWeather.Type.DETAIL);
    }

    /// <summary>
    /// 
    /// </summary>
    private void SetupItemInEventSchedule(GameObject[] objs, int indexStart) {

        // Each returned clone is bound to the EVENT touch event, with "index" set to indexStart
        // plus its position, so OnEvent can get the item back by index.
        if(m_EvScheduleBtnContainer == null) {
            return;
        }

        for(int i = 0; objs != null && i < objs.Length; i++) {
            var btn = objs[i].GetComponent<UIButton>();
            if(btn != null) {

                var container = m_EvScheduleBtnContainer.BindButtonToEvent(btn, TouchEvent.EVENT);
                if(container != null) {
                    container.values.SetField("index", indexStart + i);
                }
            }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private static Status GetQuestState(appStageParam.QuestData quest) {

        if(quest == null) {
            return Status.NONE;
        }

        return GetQuestState(quest.GetStageId(), quest.GetIdToLong(), quest.GetIndex());
    }

    /// <summary>
    /// 
    /// </summary>
    private static Status GetQuestState(long stageId, long questId, int questIdx) {

        // A quest never visited is NEW even if it has clear data. A visited quest is CLEAR when
        // its index is cleared, and NONE otherwise.
        if(!appPlayerPrefs.IsGoneQuest(questId)) {
            return Status.NEW;
        }

        appNetworkElement.DataQuest dataCleared;
        if(appEventParam.GetClearDatas(stageId, out dataCleared)) {
            if(dataCleared.IsClear(questIdx)) {
                return Status.CLEAR;
            }
        }

        return Status.NONE;
    }

    /// <summary>
    /// 
    /// </summary>
    private static Status GetStageState(appStageParam.Data stage) {

        if(stage == null) {
            return Status.NONE;
        }

        // A stage counts as CLEAR when all its quests are cleared. Otherwise it is NEW if it has
        // an unvisited quest the player can reach. For normal and hard stages, quest i above 0
        // counts only when quest i-1 is cleared. For example, with quest 0 cleared and quest 1
        // unvisited, the stage is NEW.
        appNetworkElement.DataQuest dataCleared;
        if(appEventParam.GetClearDatas(stage.GetIdToLong(), out dataCleared)) {
            if(dataCleared.IsClearAll(stage.GetQuestNum())) {
                return Status.CLEAR;
            }
        }

        var quests = stage.GetQuests();
        var category = stage.GetCategory();

        for(int i = 0; quests != null && i < quests.Length; i++) {

            if(!appPlayerPrefs.IsGoneQuest(quests[i].GetIdToLong())) {

                bool bIsFirstOrIsNotNormalOrHard = i > 0
                    && (appCommonParam.StageCategory.NORMAL == category
                     || appCommonParam.StageCategory.HARD == category)
                    && !dataCleared.IsClear(i - 1);

                if(bIsFirstOrIsNotNormalOrHard) {
                    continue;
                }

                return Status.NEW;
            }
        }

        return Status.NONE;
    }

    /// <summary>
    /// 
    /// </summary>
    private bool IsStageCollidersEnabled() {
        // Colliders go off while the quest window animates and come back once it stops.
        return !m_UI.QuestWindow.IsAnim();
    }

    /// <summary>
    /// 
    /// </summary>
    private void SetScrollCollidersEnable(bool isEnable) {

        // An open row always keeps its collider, so it can still be tapped to close. Other rows,
        // parked rows and the scroll background follow isEnable.
        if(m_ActiveStages != null) {
            foreach(var stage in m_ActiveStages) {
                var ui_stage = stage.uiObj;
                if(ui_stage == null) {
                    continue;
                }

                if(ui_stage.IsOpen) {
                    ui_stage.SetColliderEnable(true);
                } else {
                    ui_stage.SetColliderEnable(isEnable);
                }
            }
        }

        if(m_DeactiveStages != null) {
            foreach(var stage in m_DeactiveStages) {
                var ui_stage = stage.uiObj;
                if(ui_stage == null) {
                    continue;
                }

                ui_stage.SetColliderEnable(isEnable);
            }
        }

        if(m_ScrollCollider != null) {
            m_ScrollCollider.enabled = isEnable;
        }

        m_IsScrollCollidersEnable = isEnable;
    }

    /// <summary>
    /// 
    /// </summary>
    private void SetOnQuestOutEnd(string nextState, System.Action onEnd) {
        // Both values are read only when questOut ends: the state in StateQuestOut_Main and the
        // callback in StateQuestOut_End.
        m_QuestOutNextState = nextState;
        m_OnQuestOutEnd = onEnd;
    }

    /// <summary>
    /// 
    /// </summary>
    private CategoryRegist GetCategoryRegist(appCommonParam.StageCategory category) {

        // Returns the static register for the category, which is null until that category's scroll
        // was first saved.
        switch(category) {
            case appCommonParam.StageCategory.NORMAL:
                return m_NormalRegist;
            case appCommonParam.StageCategory.HARD:
                return m_HardRegist;
            case appCommonParam.StageCategory.EVENT:
                return m_EventRegist;
            case appCommonParam.StageCategory.TICKET:
                return m_TicketResist;
            default:
                return null;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private bool SetCategoryRegist(CategoryRegist regist, appCommonParam.StageCategory category) {

        // Returns false, storing nothing, for any category without a register.
        switch(category) {
            case appCommonParam.StageCategory.NORMAL:
                m_NormalRegist = regist;
                return true;
            case appCommonParam.StageCategory.HARD:
                m_HardRegist = regist;
                return true;
            case appCommonParam.StageCategory.EVENT:
                m_EventRegist = regist;
                return true;
            case appCommonParam.StageCategory.TICKET:
                m_TicketResist = regist;
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private class Stage {

        /// <summary>
        /// Each link is set when ListUpdate attaches the row to a pivot.
        /// </summary>
        public Pivot pivot;
        public UIStage uiObj;
    }

    /// <summary>
    /// 
    /// </summary>
    private class Pivot {

        /// <summary>
        /// isVisible is true from the frame ListUpdate treats the pivot as on screen until
        /// DisablePivot clears it.
        /// </summary>
        public GameObject obj;
        public UIWidget widget;
        public SpringPosition spring;
        public int pivotId;
        public Stage stage;
        public bool isVisible;

        /// <summary>
        /// 
        /// </summary>
        public void Connect(UIStage target) {
            // Moves the row under the pivot object and resets its local transform, so the row
            // follows the pivot's place in the grid.
            if(target != null && obj != null) {

                var root = target.Root;
                if(root != null) {
                    root.transform.parent = obj.transform;
                    root.transform.localPosition = Vector3.zero;
                    root.transform.localScale = Vector3.one;
                    root.transform.localRotation = Quaternion.identity;
                }
            }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private class CategoryRegist {

        /// <summary>
        /// Both parts are needed to restore a scroll: the scroll view's local position and its
        /// panel's clip offset.
        /// </summary>
        public Vector3 scrollPos = Vector3.zero;
        public Vector2 panelOffset = Vector2.zero;

        public CategoryRegist(Vector3 in_scrollPos, Vector2 in_panelOffset) {
            this.scrollPos = in_scrollPos;
            this.panelOffset = in_panelOffset;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private class UIQuestList {

        /// <summary>
        /// Group ids in the NGUITweenList for the list's in and out tweens and the schedule's in
        /// and out tweens.
        /// </summary>
        private const int TWEEN_QUEST_IN = 12;
        private const int TWEEN_QUEST_OUT = 13;
        private const int TWEEN_SCHEDULE_IN = 14;
        private const int TWEEN_SCHEDULE_OUT = 15;
        /// <summary>
        /// RestrictWithinBounds uses these: the first DISABLE_SCROLL_BAR + 1 stages fit without
        /// scrolling, and each further stage adds STAGE_INTERVAL of scroll range.
        /// </summary>
        private const int DISABLE_SCROLL_BAR = 2;
        private const float STAGE_INTERVAL = 160f;

        private UIQuestWindow m_Quest = null;
        private UIWeather m_Weather = null;
        private UIEventSchedule m_EventSchedule = null;
        private UILabel m_Caption = null;
        private UIGrid[] m_Grids = null;
        private GameObject m_BtnNormal = null;
        private GameObject m_BtnHard = null;
        private GameObject m_HardArrow = null;
        private UIDragScrollView m_DragScroll = null;
        private UIScrollView m_StageView = null;
        private UIScrollView m_QuestView = null;
        private UIGrid m_StageGrid = null;
        private NGUITweenList m_QuestListTweens = null;
        private NGUITweenList m_ScheduleTweens = null;
        /// <summary>
        /// Time since the quest window stopped animating, which allows the grid a short settling
        /// period.
        /// </summary>
        private float m_RepositionLossTime = 0f;
        /// <summary>
        /// The stage scroll view's starting position, recorded before any scrolling, which serves
        /// as the top limit in RestrictWithinBounds.
        /// </summary>
        private Vector3 m_StageScrollStartPos = Vector2.zero;

        /// <summary>
        /// 
        /// </summary>
        public UIQuestList(GameObject root, appCommonParam.StageCategory category) {
            m_Quest = new UIQuestWindow(NGUIUtil.FindChildAll(root, "Quest", true));
            m_Weather = new UIWeather(NGUIUtil.FindChildAll(root, "WeatherForecast", true));

            var obj = NGUIUtil.FindChildAll(root, "Btn_EventSchedule", true);
            if(obj != null) {
                obj.SetActive(false);
            }

            obj = NGUIUtil.FindChildAll(root, "Caption", true);
            if(obj != null) {
                m_Caption = NGUIUtil.FindChildComponentAll<UILabel>(obj, "Label", true);
            }

            // Every grid under the root, including inactive ones, so Reposition reaches them all.
            m_Grids = root.GetComponentsInChildren<UIGrid>(true);
            this.Reposition(true);

            m_BtnNormal = NGUIUtil.FindChildAll(root, "Btn_NormalMode", true);
            m_BtnHard = NGUIUtil.FindChildAll(root, "Btn_HardMode", true);
            m_HardArrow = NGUIUtil.FindChildAll(root, "FastHardMode", true);

            // キャプション
            string msg = appMessageParam.GetString(appMessageParam.Category.UI, "Quest", "Category", category.ToString());
            SetCaption(msg);

            m_DragScroll = NGUIUtil.FindChildComponentAll<UIDragScrollView>(root, "BG", true);
            m_StageView = NGUIUtil.FindChildComponentAll<UIScrollView>(root, "StageScrollView", true);
            m_QuestView = NGUIUtil.FindChildComponentAll<UIScrollView>(root, "QuestScrollView", true);
            m_StageGrid = NGUIUtil.FindChildComponentAll<UIGrid>(root, "ListGrid", true);
            // The start position is recorded before ResetPosition, so the top limit is where the
            // layout put the view.
            m_StageScrollStartPos = (m_StageView != null) ? m_StageView.transform.localPosition : Vector3.zero;

            if(m_StageView != null) {
                m_StageView.ResetPosition();
            }

            if(m_QuestView != null) {
                m_QuestView.ResetPosition();
            }

            // The list's UICenterOnChild is disabled here, and UIStage.Recenter calls CenterOn on
            // it directly.
            var pivot = NGUIUtil.FindChildComponentAll<UICenterOnChild>(root, "ListGrid", true);
            if(pivot != null) {
                pivot.enabled = false;
            }

            m_QuestListTweens = new NGUITweenList();
            m_QuestListTweens.Initialize(root);
        }

        /// <summary>
        /// 
        /// </summary>
        public UIQuestWindow QuestWindow { get { return m_Quest; } }

        /// <summary>
        /// 
        /// </summary>
        public UIQuest[] Quests { get { return m_Quest != null ? m_Quest.Quests : null; } }

        /// <summary>
        /// 
        /// </summary>
        public UIWeather Weather { get { return m_Weather; } }

        /// <summary>
        /// 
        /// </summary>
        public UIEventSchedule EventSchedule { get { return m_EventSchedule; } }

        /// <summary>
        /// 
        /// </summary>
        public void Update() {
            // While the quest window animates, the stage grid is repositioned every frame. After
            // it stops, repositioning goes on for another 0.5 s and then ends. Each new animation
            // resets the timer.
            if(m_Quest != null) {
                m_Quest.Update();

                if(m_StageGrid != null) {
                    if(m_Quest.IsAnim()) {
                        m_StageGrid.Reposition();
                        m_RepositionLossTime = 0f;
                    } else {
                        m_RepositionLossTime += sysTimerManager.DeltaTime;
                        if(m_RepositionLossTime < 0.5f) {
                            m_StageGrid.Reposition();
                        }
                    }
                }
            }

            if(m_EventSchedule != null) {
                m_EventSchedule.Update();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsIconSetuped() {
            // Only the schedule items are checked here, and the list is ready while no schedule
            // exists.
            if(m_EventSchedule != null && !m_EventSchedule.IsIconSetuped()) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        public void Release() {
            if(m_EventSchedule != null) {
                m_EventSchedule.Release();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetCaption(string value) {

            if(m_Caption != null) {
                m_Caption.text = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public GameObject[] OpenStage(UIStage stage, List<Stage> stages, appCommonParam.StageCategory category) {

            // Rows are matched by stageId. The chosen row opens, takes drags for the quest view
            // and is recentered, while the rest close and drag the stage list. The background drag
            // also moves to the quest view. Returns only the quest buttons newly cloned by
            // UIQuestWindow.Setup.
            var ret = new GameObject[0];

            for(int i = 0; i < stages.Count; i++) {

                var ui_stage = stages[i].uiObj;
                if(ui_stage == null) {
                    continue;
                }

                if(ui_stage.stageId == stage.stageId) {
                    ui_stage.IsOpen = true;
                    ui_stage.SetDragTargetView(m_QuestView);
                    ui_stage.Recenter();
                    ui_stage.Event.SetCharButtonEnable(true);

                    ret = m_Quest.Setup(stage.stageData, category, ui_stage.Root);
                } else {
                    ui_stage.IsOpen = false;
                    ui_stage.SetDragTargetView(m_StageView);
                }
            }

            if(m_DragScroll != null) {
                if(m_QuestView != null) {
                    m_QuestView.ResetPosition();
                }

                m_DragScroll.scrollView = m_QuestView;
            }

            this.Reposition(false);

            return ret;
        }

        /// <summary>
        /// 
        /// </summary>
        public void CloseStage(Stage[] stages) {

            // Does nothing when the quest window is already closed. Otherwise every row gets its
            // stage-list drag target back and its character button turned off.
            if(m_Quest.IsClosed()) {
                return;
            }

            m_Quest.Close();

            foreach(var stage in stages) {
                var ui_stage = stage.uiObj;
                if(ui_stage == null) {
                    continue;
                }

                ui_stage.IsOpen = false;
                ui_stage.SetDragTargetView(m_StageView);
                ui_stage.Event.SetCharButtonEnable(false);
            }

            m_Weather.SetType(UIWeather.Type.INFOMATION);

            if(m_DragScroll != null) {
                m_DragScroll.scrollView = m_StageView;
            }

            this.Reposition(false);
        }

        /// <summary>
        /// 
        /// </summary>
        public void CreateEventSchedule(GameObject obj) {
            m_EventSchedule = new UIEventSchedule(obj);

            m_ScheduleTweens = new NGUITweenList();
            m_ScheduleTweens.Initialize(obj, true);
        }

        /// <summary>
        /// 
        /// </summary>
        public void Reposition(bool isForce) {

            // A forced pass moves the grids at once. A normal pass lets them animate smoothly into
            // place.
            if(m_Grids == null) {
                return;
            }

            foreach(var grid in m_Grids) {
                grid.repositionNow = isForce;
                grid.animateSmoothly = !isForce;
                grid.Reposition();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void ResetScrollPosition() {

            // Moves the stage list back to its start. Press(true) is then called on the scroll
            // view.
            if(m_StageView != null) {
                m_StageView.ResetPosition();

                if(m_StageView != null) {
                    m_StageView.Press(true);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void BeginQuestIn() {
            // Plays the list's in group forward, and IsQuestInEnd watches the same group.
            var tweenGroup = m_QuestListTweens.GetGroup(TWEEN_QUEST_IN);
            if(tweenGroup != null) {
                tweenGroup.Play(true);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsQuestInEnd() {

            // An animation counts as finished when no tween in its group is still enabled. A
            // missing group counts as finished, so the state machine does not wait on it. The
            // three checks below work the same way.
            var tweenGroup = m_QuestListTweens.GetGroup(TWEEN_QUEST_IN);
            if(tweenGroup == null) {
                return true;
            }

            foreach(var tween in tweenGroup.tweens) {
                if(tween.enabled == true) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        public void BeginQuestOut() {
            var tweenGroup = m_QuestListTweens.GetGroup(TWEEN_QUEST_OUT);
            if(tweenGroup != null) {
                tweenGroup.Play(true);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsQuestOutEnd() {

            var tweenGroup = m_QuestListTweens.GetGroup(TWEEN_QUEST_OUT);
            if(tweenGroup == null) {
                return true;
            }

            foreach(var tween in tweenGroup.tweens) {
                if(tween.enabled == true) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        public void BeginScheduleIn() {
            var tweenGroup = m_ScheduleTweens.GetGroup(TWEEN_SCHEDULE_IN);
            if(tweenGroup != null) {
                tweenGroup.Play(true);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsScheduleInEnd() {

            var tweenGroup = m_ScheduleTweens.GetGroup(TWEEN_SCHEDULE_IN);
            if(tweenGroup == null) {
                return true;
            }

            foreach(var tween in tweenGroup.tweens) {
                if(tween.enabled == true) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        public void BeginScheduleOut() {
            var tweenGroup = m_ScheduleTweens.GetGroup(TWEEN_SCHEDULE_OUT);
            if(tweenGroup != null) {
                tweenGroup.Play(true);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsScheduleOutEnd() {

            var tweenGroup = m_ScheduleTweens.GetGroup(TWEEN_SCHEDULE_OUT);
            if(tweenGroup == null) {
                return true;
            }

            foreach(var tween in tweenGroup.tweens) {
                if(tween.enabled == true) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetButtonsFromCatecory(appHomeQuestListView parent, appCommonParam.StageCategory category) {

            // The normal button shows only on the hard list when normal stages exist, and the hard
            // button only on the normal list when hard stages exist. The arrow shows with the hard
            // button until isHardModeDisplayed is set.
            if(parent == null) {
                return;
            }

            if(m_BtnNormal != null) {
                bool bResult = appCommonParam.StageCategory.HARD == category;
                if(bResult) {
                    var normals = parent.GetValidStageDataFromCash(appCommonParam.StageCategory.NORMAL);
                    bResult = (normals != null && normals.Length > 0);
                }

                m_BtnNormal.SetActive(bResult);
            }

            bool bToggleHardArrow = false;

            if(m_BtnHard != null) {
                bool bResult = appCommonParam.StageCategory.NORMAL == category;
                if(bResult) {
                    var hard = parent.GetValidStageDataFromCash(appCommonParam.StageCategory.HARD);
                    bResult = (hard != null && hard.Length > 0);
                }

                m_BtnHard.SetActive(bResult);

                if(bResult) {

                    bToggleHardArrow = bResult;
                    bToggleHardArrow &= !appPlayerPrefs.isHardModeDisplayed;
                }
            }

            SetActiveHardArrow(bToggleHardArrow);
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetActiveHardArrow(bool isActive) {

            if(m_HardArrow != null) {
                m_HardArrow.SetActive(isActive);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool SetStageScrollPos(Vector3 pos, Vector2 offset) {

            // Applies both parts of a CategoryRegist, and returns false without a stage scroll
            // view.
            if(m_StageView == null) {
                return false;
            }

            m_StageView.transform.localPosition = pos;
            m_StageView.panel.clipOffset = offset;

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        public bool GetStageScrollPos(ref Vector3 pos, ref Vector2 offset) {
            if(m_StageView == null) {
                return false;
            }

            // The view is restricted to its bounds first, so a saved position never points past
            // the end of the list.
            m_StageView.RestrictWithinBounds(true);
            pos = m_StageView.transform.localPosition;
            offset = m_StageView.panel.clipOffset;

            return true;
        }

        /// <summary>
        ///
        /// </summary>
        public void RestrictWithinBounds(int stageNum) {

            if(m_StageView != null) {
                Vector3 vCurrentPos = m_StageView.transform.localPosition;
                Vector3 vTopPos = m_StageScrollStartPos;
                // The bottom limit rises STAGE_INTERVAL per stage beyond the first three. For
                // example, 5 stages give 160 * 2 = 320, and 3 or fewer give 0. If the current y is
                // outside the range from the top to the bottom limit, the view springs to the
                // clamped y.
                Vector3 vBottomPos = Vector3.up * (STAGE_INTERVAL * (stageNum > DISABLE_SCROLL_BAR + 1 ? stageNum - (DISABLE_SCROLL_BAR + 1) : 0));
                bool bOverStep = (vTopPos.y <= vCurrentPos.y && vCurrentPos.y <= vBottomPos.y) == false;

                if(bOverStep) {

                    Vector3 vRestraint = vCurrentPos;
                    vRestraint.y = Mathf.Clamp(vRestraint.y, vTopPos.y, vBottomPos.y);

                    var sp = SpringPanel.Begin(m_StageView.gameObject, vRestraint,
                        13.0f);
                    // The strength passed to SpringPanel.Begin is then replaced by 8.
                    sp.strength = 8.0f;
                }
            }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private class UIStage {

        /// <summary>
        /// Wraps one pooled stage row and its category-specific parts. Setup rewrites the row's
        /// contents whenever ListUpdate hands it a new stage.
        /// </summary>
        private GameObject m_Root = null;
        private UIButton m_Button = null;
        private UIStageCommon m_Common = null;
        private UIStageNormal m_Normal = null;
        private UIStageEvent m_Event = null;
        private UIStageTicket m_Ticket = null;
        private bool m_IsOpen = false;
        private GameObject m_CenterPivot = null;
        private UICenterOnChild m_CenterOn = null;
        private UIDragScrollView m_Drag = null;
        private BoxCollider2D m_Collider = null;
        private int m_StageId = 0;
        private appStageParam.Data m_StageData = null;
        /// <summary>
        /// Pool position from CreateClones, fixed for the row's lifetime and matched against the
        /// stageUiId on its button.
        /// </summary>
        private int m_UiId = -1;

        /// <summary>
        /// 
        /// </summary>
        public UIStage(GameObject root, appCommonParam.StageCategory category, int uiId) {
            if(root != null) {
                m_Root = root;
                m_Button = root.GetComponent<UIButton>();
                m_Common = new UIStageCommon(NGUIUtil.FindChildAll(root, "Common", true));
                m_Normal = new UIStageNormal(NGUIUtil.FindChildAll(root, "Normal", true));
                m_Event = new UIStageEvent(NGUIUtil.FindChildAll(root, "Event", true));
                m_Ticket = new UIStageTicket(NGUIUtil.FindChildAll(root, "Ticket", true));
                m_Drag = root.GetComponent<UIDragScrollView>();
                m_CenterPivot = NGUIUtil.FindChildAll(root, "CenterPivot", true);
                m_Collider = root.GetComponent<BoxCollider2D>();
                m_UiId = uiId;

                // The UICenterOnChild is looked up from the scroll view above the row at
                // construction, while the row still sits next to the template and before
                // CreateClones moves it under m_DisableRoot.
                var parent = root.GetComponentInParent<UIScrollView>();
                if(parent != null) {
                    m_CenterOn = NGUIUtil.FindChildComponentAll<UICenterOnChild>(parent.gameObject, "ListGrid", true);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public GameObject Root {
            get { return m_Root; }
        }

        public UIStageCommon Common {
            get { return m_Common; }
        }

        public UIStageNormal Normal {
            get { return m_Normal; }
        }

        public UIStageEvent Event {
            get { return m_Event; }
        }

        public UIStageTicket Ticket {
            get { return m_Ticket; }
        }

        public bool IsOpen {
            get { return m_IsOpen; }
            set { m_IsOpen = value; }
        }

        public int stageId { get { return m_StageId; } }

        public appStageParam.Data stageData { get { return m_StageData; } }

        public int uiId { get { return m_UiId; } }

        /// <summary>
        /// 
        /// </summary>
        public void Update() {
            if(m_Event != null) {
                m_Event.Update();
            }

            if(m_Ticket != null) {
                m_Ticket.Update();
            }

            if(m_Common != null) {
                m_Common.Update();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsIconSetuped() {
            if(m_Event != null && !m_Event.IsIconSetuped()) {
                return false;
            }

            if(m_Ticket != null && !m_Ticket.IsIconSetuped()) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        public void Release() {
            if(m_Event != null) {
                m_Event.Release();
                m_Event = null;
            }
        }

        /// <summary>
        /// @memo : カテゴリに各種クエストの状態を表示する。（NEWなど　）
        /// </summary>
        public void Setup(appCommonParam.StageCategory category, appStageParam.Data data) {

            // Stores the stage, sets category visuals and the NEW/CLEAR status, then fills time
            // and info from the stage's current events for the category.
            m_StageData = data;
            m_StageId = data.GetIdToInt();
            SetCategory(category);
            SetStatus(GetStageState(data));

            appEventParam.EventInfo eventParam = null;
            switch(category) {
                case appCommonParam.StageCategory.NORMAL:
                    eventParam = appEventParam.GetNormalValue(data.GetIdToInt());
                    break;
                case appCommonParam.StageCategory.EVENT:
                    eventParam = appEventParam.GetEventValue(data.GetIdToInt());
                    break;
                case appCommonParam.StageCategory.TICKET:
                    eventParam = appEventParam.GetTicketValue(data.GetIdToInt());
                    break;
                case appCommonParam.StageCategory.HARD:
                    eventParam = appEventParam.GetHardValue(data.GetIdToInt());
                    break;
            }

            if(eventParam != null) {

                var eventDatas = eventParam.openEvents;
                if(eventDatas != null) {

                    // Time and info are cleared first, so a row reused from another stage keeps no
                    // old text when the new stage has no matching event.
                    SetTime(string.Empty, false);
                    SetInfomation(string.Empty);

                    // If any text event exists, the bonus-type branch below never runs, so text
                    // wins even when a bonus event comes first in the array. Without text, the
                    // first bonus-type event sets a localized info line. The time label shows the
                    // remaining time of the open event, and the normal part shows it only for the
                    // EVENT category.
                    var tipsData = System.Array.Find(eventDatas, o => { const bool bCheck = true; return (o.isTypeText == bCheck); });
                    bool bCheckData = (tipsData != null);
                    bool bCheckInfomation = false;

                    foreach(var eventData in eventDatas) {

                        if(eventData.isTypeOpen) {
                            bool bCheckEvent = appCommonParam.StageCategory.EVENT == category;
                            SetTime(appUIUtil.ConvTimeRemainingToString(appNetworkUtil.GetElapsedTime(eventData.GetEndAt()), false), bCheckEvent);
                        }

                        if(!bCheckInfomation) {

                            if(eventData.isTypeText) {
                                SetInfomation(eventData.GetText());
                                bCheckInfomation = true;
                            }

                            if(!bCheckData) {
                                bCheckData |= eventData.isTypeExpDouble;
                                bCheckData |= eventData.isTypeGoldDouble;
                                bCheckData |= eventData.isTypeDropTriple;
                                bCheckData |= eventData.isTypeStaminaHalf;
                                bCheckData |= eventData.isTypeDropDouble;

                                if(bCheckData) {
                                    SetInfomation(appMessageParam.GetString(appMessageParam.Category.UI, "Quest", "Event", eventData.GetEventType().ToString()));
                                    bCheckInfomation = true;
                                }
                            }
                        }
                    }
                }
            }

            // The button message also gets the stage id, next to the stageUiId that CreateClones
            // stored.
            var container = m_Root.GetComponent<UIButtonViewMessage>();
            if(container != null) {
                container.values.SetField("stageId", data.GetIdToInt());
            }

            if(m_Common != null) {
                m_Common.Setup(data);
            }

            if(m_Event != null) {
                m_Event.SetCharIds(data.GetCharaIds());
            }

            if(m_Ticket != null) {
                m_Ticket.SetCharIds(data.GetCharaIds());
                // The ticket count shown here is also what OnQuest quotes in its confirmation
                // dialog.
                m_Ticket.SetTicketNum(appPlayerPrefs.GetTicketNum(data.GetIdToInt()));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetCategory(appCommonParam.StageCategory category) {

            // The background sprite is chosen for the category, then copied into every button
            // state so the row keeps that sprite on hover, press or disable.
            if(m_Common != null) {
                m_Common.SetupBackground(category);

                if(m_Button != null) {
                    string sprite = m_Common.BgSpriteName;
                    m_Button.normalSprite = sprite;
                    m_Button.hoverSprite = sprite;
                    m_Button.pressedSprite = sprite;
                    m_Button.disabledSprite = sprite;
                }
            }

            if(m_Normal != null) {
                // The normal part serves both normal and hard stages, and the event and ticket
                // parts only their own category.
                m_Normal.SetActive((appCommonParam.StageCategory.NORMAL == category || appCommonParam.StageCategory.HARD == category));
            }

            if(m_Event != null) {
                m_Event.SetActive((appCommonParam.StageCategory.EVENT == category));
            }

            if(m_Ticket != null) {
                m_Ticket.SetActive((appCommonParam.StageCategory.TICKET == category));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetStatus(Status status) {

            if(m_Normal != null) {
                m_Normal.SetStatus(status);
            }

            if(m_Event != null) {
                m_Event.SetStatus(status);
            }

            if(m_Ticket != null) {
                m_Ticket.SetStatus(status);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetInfomation(string text) {

            if(m_Normal != null) {
                m_Normal.SetInfomation(text);
            }

            if(m_Event != null) {
                m_Event.SetInfomation(text);
            }

            if(m_Ticket != null) {
                m_Ticket.SetInformation(text);
            }
        }

        /// <summary>
        /// The ticket part has no time label. The event part ignores the active flag.
        /// </summary>
        public void SetTime(string text, bool isActive) {

            if(m_Normal != null) {
                m_Normal.SetTime(text, isActive);
            }

            if(m_Event != null) {
                m_Event.SetTime(text);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void Recenter() {

            // Centers the list on this row's CenterPivot child, and does nothing if either is
            // missing.
            if(m_CenterOn != null && m_CenterPivot != null) {
                m_CenterOn.CenterOn(m_CenterPivot.transform);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetDragTargetView(UIScrollView view) {

            if(m_Drag != null) {
                m_Drag.scrollView = view;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetColliderEnable(bool isEnable) {

            if(m_Collider != null) {
                m_Collider.enabled = isEnable;
            }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private class UIStageCommon {

        /// <summary>
        /// CHANGE_INTERVAL is how long each attribute icon shows before the next one. The tween ids
        /// select the open and close groups of the root's open/close controller.
        /// </summary>
        private const float CHANGE_INTERVAL = 1.5f;
        private const int TWEEN_ICON_OPEN = 20;
        private const int TWEEN_ICON_CLOSE = 21;
        private UILabel m_Name = null;
        private UISprite m_Attribute = null;
        private UISprite m_Background = null;
        private appCommonParam.AttrType[] m_Attrs = null;
        private int m_AttrIdx = 0;
        private float m_ElapsedTime = 0f;
        private sysStateMachine m_State = null;
        private appUiOpenCloseController m_OpenClose = null;

        /// <summary>
        /// 
        /// </summary>
        public UIStageCommon(GameObject root) {

            m_Name = NGUIUtil.FindChildComponentAll<UILabel>(root, "Name", true);
            m_Attribute = NGUIUtil.FindChildComponentAll<UISprite>(root, "Attribute", true);
            m_Background = NGUIUtil.FindChildComponentAll<UISprite>(root, "Bg", true);

            // A small state machine cycles the attribute icon: main counts time, close plays the
            // close tween, and open switches to the next attribute and plays the open tween.
            m_State = new sysStateMachine();
            m_State.AddState(0, "main", null, this.StateMain_Main, null);
            m_State.AddState(0, "open", this.StateCharIconOpen_Begin, this.StateCharIconOpen_Main, null);
            m_State.AddState(0, "close", this.StateCharIconClose_Begin, this.StateCharIconClose_Main, null);
            m_State.Reset("main");

            m_OpenClose = new appUiOpenCloseController();
            m_OpenClose.Initialize(root);
        }

        /// <summary>
        /// 
        /// </summary>
        public string BgSpriteName { get { return (m_Background != null) ? m_Background.spriteName : string.Empty; } }

        /// <summary>
        /// 
        /// </summary>
        public void Update() {
            if(m_State != null) {
                m_State.Update();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void StateMain_Main(sysStateMachine state) {

            // Time is counted only with two or more attributes, so a single attribute never
            // cycles. After 1.5 s the close tween starts.
            if(m_Attrs != null && m_Attrs.Length >= 2) {
                m_ElapsedTime += sysTimerManager.DeltaTime;
                if(m_ElapsedTime >= CHANGE_INTERVAL) {
                    state.RequestState("close");
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void StateCharIconOpen_Begin(sysStateMachine state) {

            m_ElapsedTime = 0f;

            // Moves to the next attribute and wraps to 0 after the last. For example, with three
            // attributes the index goes 0, 1, 2, 0.
            m_AttrIdx = (m_AttrIdx >= (m_Attrs.Length - 1)) ? 0 : ++m_AttrIdx;

            if(m_Attribute != null) {
                m_Attribute.spriteName = appUIUtil.GetAttributeIconName(m_Attrs[m_AttrIdx]);
            }

            m_OpenClose.Open(TWEEN_ICON_OPEN);
        }

        /// <summary>
        /// 
        /// </summary>
        public void StateCharIconOpen_Main(sysStateMachine state) {
            if(m_OpenClose.IsOpened) {
                state.RequestState("main");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void StateCharIconClose_Begin(sysStateMachine state) {
            m_OpenClose.Close(TWEEN_ICON_CLOSE);
        }

        /// <summary>
        /// 
        /// </summary>
        public void StateCharIconClose_Main(sysStateMachine state) {
            if(m_OpenClose.IsClosed) {
                state.RequestState("open");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void Setup(appStageParam.Data data) {
            SetName(data.GetName());

            m_Attrs = data.GetAttrs();
            // The first attribute is shown at once. A stage with no attributes hides the attribute
            // sprite.
            if(m_Attrs != null && m_Attrs.Length > 0) {
                SetAttribute(m_Attrs[0]);
            } else {
                m_Attribute.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetName(string name) {

            if(m_Name != null) {
                m_Name.text = name;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public void SetAttribute(appCommonParam.AttrType attr) {

            if(m_Attribute != null) {
                m_Attribute.spriteName = appUIUtil.GetAttributeIconName(attr);
            }
        }

        /// <summary>
        ///
        /// </summary>
        public void SetupBackground(appCommonParam.StageCategory category) {

            if(m_Background != null) {
                // Hard stages use their own background sprite, and every other category shares
                // one.
                string spriteName = (category == appCommonParam.StageCategory.HARD) ? "bg_deco03_r" : "bg_deco03";
                m_Background.spriteName = spriteName;
            }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private class UIStageNormal {

        private GameObject m_Root = null;
        private UILabel m_Info = null;
        private GameObject m_InfoBg = null;
        private UILabel m_Time = null;
        private UIStatus m_Status = null;

        /// <summary>
        /// 
        /// </summary>
        public UIStageNormal(GameObject root) {

            if(root != null) {
                m_Root = root;
                m_Info = NGUIUtil.FindChildComponentAll<UILabel>(root, "Information", true);
                m_InfoBg = NGUIUtil.FindChildAll(root, "LabelBG", true);
                m_Time = NGUIUtil.FindChildComponentAll<UILabel>(root, "Time", true);
                m_Status = new UIStatus(NGUIUtil.FindChildAll(root, "Status", true));

                // The part starts with empty info, which also hides its background, and with the
                // time label hidden.
                SetInfomation(string.Empty);
                SetTime(string.Empty, false);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetActive(bool active) {

            if(m_Root != null) {
                m_Root.SetActive(active);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetInfomation(string msg) {

            if(m_Info != null) {
                m_Info.text = msg;
            }

            if(m_InfoBg != null) {
                // The info background shows only when there is text.
                m_InfoBg.SetActive(!string.IsNullOrEmpty(msg));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetTime(string msg, bool isActive) {

            if(m_Time != null) {
                m_Time.text = msg;
                // The active flag, not the text, decides whether the time label shows.
                m_Time.gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetStatus(Status status) {
            if(m_Status != null) {
                m_Status.Setup(status);
            }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private class UIStageEvent {

        /// <summary>
        /// Cycles through the stage's characters the same way UIStageCommon cycles attributes,
        /// showing each for CHANGE_INTERVAL seconds.
        /// </summary>
        private const float CHANGE_INTERVAL = 1.5f;
        private const int TWEEN_ICON_OPEN = 20;
        private const int TWEEN_ICON_CLOSE = 21;

        private GameObject m_Root = null;
        private appUICharaListIcon m_Icon = null;
        private UILabel m_Name = null;
        private UILabel m_Rarity = null;
        private UILabel m_Infomation = null;
        private UILabel m_Time = null;
        private UIButton m_BtnChara = null;
        private UIStatus m_Status = null;

        private sysStateMachine m_State = null;
        private int m_CurrentIndex = 0;
        private float m_ElapsedTime = 0f;
        private long[] m_CharIds = new long[0];
        private appUiOpenCloseController m_OpenClose = null;

        /// <summary>
        /// 
        /// </summary>
        public UIStageEvent(GameObject root) {

            if(root != null) {
                m_Root = root;

                var icon = new appUICharaListIcon(NGUIUtil.FindChildAll(root, "CharaButton", true));
                if(icon != null) {
                    // Binds the icon's child parts by name before first use.
                    icon.SetIconObjects("Chara", "BG", "Attribute", "Weapon", "Flash", "Frame", "FrameRainbow");
                }

                m_Icon = icon;
                m_Name = NGUIUtil.FindChildComponentAll<UILabel>(root, "CharaName", true);
                m_Rarity = NGUIUtil.FindChildComponentAll<UILabel>(root, "Rarity", true);
                m_Infomation = NGUIUtil.FindChildComponentAll<UILabel>(root, "Information", true);
                m_Time = NGUIUtil.FindChildComponentAll<UILabel>(root, "Time", true);
                m_BtnChara = NGUIUtil.FindChildComponentAll<UIButton>(root, "CharaButton", true);
                m_Status = new UIStatus(NGUIUtil.FindChildAll(root, "Status", true));

                m_OpenClose = new appUiOpenCloseController();
                if(m_OpenClose != null) {
                    m_OpenClose.Initialize(root, true);
                }

                SetInfomation(string.Empty);

                m_State = new sysStateMachine();
                m_State.AddState(0, "main", null, this.StateMain_Main, null);
                m_State.AddState(0, "open", this.StateCharIconOpen_Begin, this.StateCharIconOpen_Main, null);
                m_State.AddState(0, "close", this.StateCharIconClose_Begin, this.StateCharIconClose_Main, null);
                m_State.Reset("main");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void Update() {
            if(m_State != null) {
                m_State.Update();
            }

            if(m_Icon != null) {
                m_Icon.Update();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void Release() {
            if(m_Icon != null) {
                m_Icon.Release();
                m_Icon = null;
            }
        }

        public void StateMain_Main(sysStateMachine state) {

            // Cycling starts only with two or more characters. After 1.5 s the close tween starts,
            // and the open step then shows the next character.
            if(m_CharIds != null && m_CharIds.Length >= 2) {
                m_ElapsedTime += sysTimerManager.DeltaTime;
                if(m_ElapsedTime >= CHANGE_INTERVAL) {
                    state.RequestState("close");
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void StateCharIconOpen_Begin(sysStateMachine state) {

            // Without characters there is nothing to show, and the open tween is not started.
            if(m_CharIds == null || m_CharIds.Length <= 0) {
                return;
            }

            m_ElapsedTime = 0f;
            // Moves to the next character and wraps to 0 after the last.
            m_CurrentIndex = (m_CurrentIndex >= (m_CharIds.Length - 1)) ? 0 : ++m_CurrentIndex;

            var data_chara = appCharaParam.GetData(m_CharIds[m_CurrentIndex]);
            if(data_chara != null) {

                if(m_Icon != null) {
                    m_Icon.SetCharaParamId(data_chara, true);
                }

                SetName(data_chara.GetName());
                SetRarity(data_chara.GetRarity());
            }

            m_OpenClose.Open(TWEEN_ICON_OPEN);
        }

        /// <summary>
        /// 
        /// </summary>
        public void StateCharIconOpen_Main(sysStateMachine state) {

            if(m_OpenClose.IsOpened) {
                state.RequestState("main");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void StateCharIconClose_Begin(sysStateMachine state) {
            m_OpenClose.Close(TWEEN_ICON_CLOSE);
        }

        /// <summary>
        /// 
        /// </summary>
        public void StateCharIconClose_Main(sysStateMachine state) {
            if(m_OpenClose.IsClosed) {
                state.RequestState("open");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetActive(bool active) {

            if(m_Root != null) {
                m_Root.SetActive(active);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetCharId(long id) {

            if(m_Icon != null) {
                var data_chara = appCharaParam.GetData(id);
                if(data_chara != null) {
                    m_Icon.Activate();
                    m_Icon.SetCharaParamId(data_chara, true);
                    SetName(data_chara.GetName());
                    SetRarity(data_chara.GetRarity());                    

                    // The close group's tweens are rewound to time 0 and disabled, so a close left
                    // half-played does not keep running over the newly set character.
                    var group = m_OpenClose.TweenList.GetGroup(TWEEN_ICON_CLOSE);
                    if(group != null && group.tweens != null) {

                        int cnt = group.tweens.Length;
                        for(int i = 0; i < cnt; i++) {

                            group.tweens[i].ResetToBeginning();
                            group.tweens[i].Sample(0f, false);
                            group.tweens[i].enabled = false;
                        }
                    }
                } else {
                    // When no character data is found, the icon is deactivated and name and rarity
                    // are cleared.
                    m_Icon.Disactivate();
                    SetName(string.Empty);
                    SetRarity(0);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetCharIds(long[] ids) {
            m_CharIds = ids;

            // Shows the first character, or asks for id 0 when the list is empty.
            long id = ids != null && ids.Length > 0 ? ids[0] : 0L;
            SetCharId(id);
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetName(string name) {

            if(m_Name != null) {
                m_Name.text = name;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetRarity(int rarity) {

            if(m_Rarity != null) {
                // Shows a star followed by the number, or nothing for a rarity of 0 or less.
                if(rarity > 0) {
                    m_Rarity.text = "★" + rarity.ToString();
                } else {
                    m_Rarity.text = string.Empty;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetInfomation(string text) {

            if(m_Infomation != null) {
                m_Infomation.text = text;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetTime(string msg) {

            if(m_Time != null) {
                m_Time.text = msg;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetStatus(Status status) {
            if(m_Status != null) {
                m_Status.Setup(status);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetCharButtonEnable(bool enable) {

            if(m_BtnChara != null) {
                m_BtnChara.isEnabled = enable;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsIconSetuped() {
            // Counts as ready when there is no icon, when its data is empty, or when its setup has
            // finished. StateOpen_Main waits on this through UIStage.
            if(m_Icon == null) {
                return true;
            }

            if(m_Icon.IsDataEmpty) {
                return true;
            }

            return m_Icon.isSetuped;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private class UIStageTicket {

        /// <summary>
        /// Works like UIStageEvent's character cycle, and also keeps the held ticket count.
        /// </summary>
        private const float CHANGE_INTERVAL = 1.5f;
        private const int TWEEN_ICON_OPEN = 20;
        private const int TWEEN_ICON_CLOSE = 21;

        private GameObject m_Root = null;
        private appUICharaListIcon m_Icon = null;
        private UILabel m_Information = null;
        private UIStatus m_Status = null;
        private UILabel m_TicketNum = null;
        private UIButton m_BtnChara = null;
        private int m_TicketNumValue = 0;

        private sysStateMachine m_State = null;
        private int m_CurrentIndex = 0;
        private float m_ElapsedTime = 0f;
        private long[] m_CharIds = new long[0];
        private appUiOpenCloseController m_OpenClose = null;

        /// <summary>
        /// 
        /// </summary>
        public UIStageTicket(GameObject root) {

            if(root != null) {
                m_Root = root;

                var icon = new appUICharaListIcon(NGUIUtil.FindChildAll(root, "CharaButton", true));
                if(icon != null) {
                    icon.SetIconObjects("Chara", "BG", "Attribute", "Weapon", "Flash", "Frame", "FrameRainbow");
                }

                m_Icon = icon;
                m_Information = NGUIUtil.FindChildComponentAll<UILabel>(root, "Information", true);
                m_TicketNum = NGUIUtil.FindChildComponentAll<UILabel>(root, "PossessValue", true);
                m_Status = new UIStatus(NGUIUtil.FindChildAll(root, "Status", true));

                m_OpenClose = new appUiOpenCloseController();
                if(m_OpenClose != null) {
                    m_OpenClose.Initialize(root, true);
                }

                m_State = new sysStateMachine();
                m_State.AddState(0, "main", null, this.StateMain_Main, null);
                m_State.AddState(0, "open", this.StateCharIconOpen_Begin, this.StateCharIconOpen_Main, null);
                m_State.AddState(0, "close", this.StateCharIconClose_Begin, this.StateCharIconClose_Main, null);
                m_State.Reset("main");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public int TicketNumValue {
            get { return m_TicketNumValue; }
        }

        /// <summary>
        /// 
        /// </summary>
        public void Update() {
            if(m_State != null) {
                m_State.Update();
            }

            if(m_Icon != null) {
                m_Icon.Update();
            }
        }

        public void StateMain_Main(sysStateMachine state) {
            // Only this state requests close, and only with two or more ids, so the open step
            // below always has a next character to move to.
            if(m_CharIds != null && m_CharIds.Length >= 2) {
                m_ElapsedTime += sysTimerManager.DeltaTime;
                if(m_ElapsedTime >= CHANGE_INTERVAL) {
                    state.RequestState("close");
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void StateCharIconOpen_Begin(sysStateMachine state) {

            m_ElapsedTime = 0f;
            // Moves to the next character and wraps to 0 after the last.
            m_CurrentIndex = (m_CurrentIndex >= (m_CharIds.Length - 1)) ? 0 : ++m_CurrentIndex;

            var data_chara = appCharaParam.GetData(m_CharIds[m_CurrentIndex]);

            if(data_chara != null && m_Icon != null) {
                m_Icon.SetCharaParamId(data_chara, true);
            }

            m_OpenClose.Open(TWEEN_ICON_OPEN);
        }

        /// <summary>
        /// 
        /// </summary>
        public void StateCharIconOpen_Main(sysStateMachine state) {

            if(m_OpenClose.IsOpened) {
                state.RequestState("main");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void StateCharIconClose_Begin(sysStateMachine state) {
            m_OpenClose.Close(TWEEN_ICON_CLOSE);
        }

        /// <summary>
        /// 
        /// </summary>
        public void StateCharIconClose_Main(sysStateMachine state) {
            if(m_OpenClose.IsClosed) {
                state.RequestState("open");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetActive(bool active) {

            if(m_Root != null) {
                m_Root.SetActive(active);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetCharId(long id) {

            if(m_Icon != null) {
                var data_chara = appCharaParam.GetData(id);
                if(data_chara != null) {
                    m_Icon.SetCharaParamId(data_chara, true);
                } else {
                    m_Icon.Disactivate();
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetCharIds(long[] ids) {
            m_CharIds = ids;

            long id = ids != null && ids.Length > 0 ? ids[0] : 0L;
            SetCharId(id);
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetInformation(string text) {

            if(m_Information != null) {
                m_Information.text = text;
            }
        }

        /// <summary>
        ///
        /// </summary>
        public void SetTicketNum(int num) {
            if(m_TicketNum != null) {
                m_TicketNum.text = num.ToString();
            }

            // The number is kept as well as shown, so OnQuest can read it back through
            // TicketNumValue.
            this.m_TicketNumValue = num;
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetCharaButtonEnable(bool isEnable) {

            if(m_BtnChara != null) {
                m_BtnChara.isEnabled = isEnable;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetStatus(Status status) {
            if(m_Status != null) {
                m_Status.Setup(status);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsIconSetuped() {
            if(m_Icon == null) {
                return true;
            }

            if(m_Icon.IsDataEmpty) {
                return true;
            }

            return m_Icon.isSetuped;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private class UIQuestWindow {

        /// <summary>
        /// Tween group ids for opening and closing the quest window.
        /// </summary>
        private const int TWEEN_OPEN = 10;
        private const int TWEEN_CLOSE = 11;

        private Transform m_RootTrans = null;
        private UIPanel m_Panel = null;
        private GameObject m_Origin = null;
        private List<UIQuest> m_Quests = new List<UIQuest>();
        private Transform m_DefaultParent = null;
        private Transform m_PrevParent = null;
        private bool m_IsCloseEnd = false;
        private appUiOpenCloseController m_OpenClose = null;

        /// <summary>
        /// 
        /// </summary>
        public UIQuestWindow(GameObject root) {
            // The panel starts fully transparent and only becomes visible in Setup. The
            // "Btn_Quest" template is hidden and serves only as a clone source.
            m_RootTrans = root.transform;
            m_Panel = root.GetComponent<UIPanel>();
            m_Origin = NGUIUtil.FindChildAll(root, "Btn_Quest", true);
            m_DefaultParent = root.transform.parent;
            m_OpenClose = new appUiOpenCloseController();

            if(m_Panel != null) {
                m_Panel.alpha = 0f;
            }

            if(m_OpenClose != null) {
                m_OpenClose.Initialize(root, true);
            }

            if(m_Origin != null) {
                m_Origin.SetActive(false);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public UIQuest[] Quests { get { return m_Quests.ToArray(); } }

        /// <summary>
        /// 
        /// </summary>
        public void Update() {
            // While closing, the window takes m_PrevParent's local position. Once closed, it is
            // moved back under its default parent. m_IsCloseEnd makes that happen once per Close.
            if(!m_IsCloseEnd) {

                if(m_OpenClose.IsClosing && m_RootTrans != null && m_PrevParent != null) {
                    m_RootTrans.localPosition = m_PrevParent.localPosition;
                }

                if(m_OpenClose.IsClosed) {
                    ConnectParent(m_DefaultParent, false);
                    m_IsCloseEnd = true;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public GameObject[] Setup(appStageParam.Data data, appCommonParam.StageCategory category, GameObject parent) {
            // Refreshes existing quest entries, clones more when the stage has more quests, and
            // hides any extra. Only new clones are returned. For example, with 3 entries and 5
            // quests, Btn_Quest04 and Btn_Quest05 are returned; a later stage with 2 quests
            // refreshes two entries and hides the other three.
            var list = new List<GameObject>();

            var validQuestDatas = appHomeQuestListView.GetValidQuestData(data, category);

            if(m_Panel != null) {
                m_Panel.alpha = 1f;
            }

            int i = 0;

            for(; validQuestDatas != null && i < validQuestDatas.Length; i++) {

                if(i < m_Quests.Count) {
                    m_Quests[i].Refresh(category, validQuestDatas[i]);

                } else {
                    GameObject obj = CreateClone(m_Origin);
                    if(obj != null) {
                        obj.name = "Btn_Quest" + (m_Quests.Count + 1).ToString("00");
                        obj.transform.parent = m_Origin.transform.parent;
                        obj.transform.localPosition = Vector3.down * (m_Quests.Count + 1);
                        obj.transform.localScale = Vector3.one;
                        obj.transform.localRotation = Quaternion.identity;

                        m_Quests.Add(new UIQuest(obj, category, validQuestDatas[i]));
                        list.Add(obj);
                    }
                }
            }

            for(; i < m_Quests.Count; i++) {
                m_Quests[i].Deactivate();
            }

            // The window is moved under the stage row with its local transform reset, then the
            // open tween plays.
            ConnectParent(parent.transform, true);

            if(m_OpenClose != null) {
                m_OpenClose.Open(TWEEN_OPEN);
            }

            return list.ToArray();
        }

        /// <summary>
        /// 
        /// </summary>
        private GameObject CreateClone(GameObject origin) {

            if(origin == null) {
                return null;
            }

            return UnityEngine.Object.Instantiate(origin);
        }

        /// <summary>
        /// 
        /// </summary>
        public void Close() {

            if(m_OpenClose != null) {
                m_OpenClose.Close(TWEEN_CLOSE);
            }

            // Clearing the flag lets Update move the window back to its default parent once the
            // close tween has finished.
            m_IsCloseEnd = false;
        }

        /// <summary>
        /// 
        /// </summary>
        public void ConnectParent(Transform parent, bool isReset) {

            const bool bInit = true;

            if(m_Panel != null) {

                var target = m_Panel.transform;
                // The previous parent is recorded before the move, and Update uses it while the
                // window closes.
                m_PrevParent = target.parent;

                target.parent = parent;
                if(isReset == bInit) {
                    target.localPosition = Vector3.zero;
                    target.localScale = Vector3.one;
                    target.localRotation = Quaternion.identity;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsAnim() {
            const bool bInit = true;
            // True while the window is opening or closing. Several touch checks read this.
            return (IsOpening() || IsClosing() == bInit);
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsOpen() {
            return (m_OpenClose != null) ? m_OpenClose.IsOpen : false;
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsOpening() {
            return (m_OpenClose != null) ? m_OpenClose.IsOpening : false;
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsOpened() {
            return (m_OpenClose != null) ? m_OpenClose.IsOpened : false;
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsClose() {
            return (m_OpenClose != null) ? m_OpenClose.IsClose : false;
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsClosing() {
            return (m_OpenClose != null) ? m_OpenClose.IsClosing : false;
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsClosed() {
            return (m_OpenClose != null) ? m_OpenClose.IsClosed : false;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private class UIQuest {

        /// <summary>
        /// Clear times at or above this value are not shown.
        /// </summary>
        private const float CLEAR_TIME_DEFAULT = 999.99f;

        private GameObject m_Root = null;
        private UILabel m_Name = null;
        private UILabel m_Stamina = null;
        private GameObject m_TimeRoot = null;
        private UILabel m_TimeValue = null;
        /// <summary>
        /// Two slots indexed by Status.NEW and Status.CLEAR, filled from the "New" and "Clear"
        /// children.
        /// </summary>
        private GameObject[] m_Status = new GameObject[2];
        private Status m_StatusType = Status.NONE;

        /// <summary>
        /// 
        /// </summary>
        public UIQuest(GameObject root, appCommonParam.StageCategory category, appStageParam.QuestData data) {
            m_Root = root;
            m_Name = NGUIUtil.FindChildComponentAll<UILabel>(root, "Name", true);
            m_Status[(int)Status.NEW] = NGUIUtil.FindChildAll(root, "New", true);
            m_Status[(int)Status.CLEAR] = NGUIUtil.FindChildAll(root, "Clear", true);

            var obj = NGUIUtil.FindChildAll(root, "Stamina", true);
            if(obj != null) {
                m_Stamina = NGUIUtil.FindChildComponentAll<UILabel>(root, "Value", true);
            }

            obj = NGUIUtil.FindChildAll(root, "RecordTime", true);
            if(obj != null) {
                m_TimeRoot = obj;
                m_TimeValue = NGUIUtil.FindChildComponentAll<UILabel>(obj, "SecondLabel", true);
            }

            // Fills the entry from its quest and switches it on.
            Refresh(category, data);

            this.Activate();
        }

        /// <summary>
        /// 
        /// </summary>
        public Status Status { get { return m_StatusType; } }

        /// <summary>
        /// 
        /// </summary>
        public void Activate() {

            if(m_Root != null) {
                m_Root.SetActive(true);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void Deactivate() {

            if(m_Root != null) {
                m_Root.SetActive(false);
            }
        }

        public void Refresh(appCommonParam.StageCategory category, appStageParam.QuestData data) {

            // Name, NEW/CLEAR status, stamina cost and record time are all filled from the quest.
            // The stamina uses the same stamina-half rule as OnQuest, so the shown cost matches
            // the cost checked.
            SetName(data.GetName());
            SetStatus(GetQuestState(data));

            int stageId = (int)data.GetStageId();
            int stamina = data.GetStamina();
            appEventParam.Data[] eventDatas = null;

            switch(category) {
                case appCommonParam.StageCategory.NORMAL:
                    eventDatas = appEventParam.GetNormalDatas(stageId);
                    break;
                case appCommonParam.StageCategory.EVENT:
                    eventDatas = appEventParam.GetEventDatas(stageId);
                    break;
                case appCommonParam.StageCategory.TICKET:
                    eventDatas = appEventParam.GetTicketDatas(stageId);
                    break;
                case appCommonParam.StageCategory.HARD:
                    eventDatas = appEventParam.GetHardDatas(stageId);
                    break;
            }

            if(eventDatas != null && eventDatas.Length > 0) {
                long currentTime = appNetworkElement.GetCurrentTime();

                System.Predicate<appEventParam.Data> predicate = (o) => {
                    if(o.GetStartAt() > currentTime) { return false; }
                    if(o.GetEndAt() < currentTime) { return false; }
                    return o.isTypeStaminaHalf;
                };

                var fieldData = System.Array.Find(eventDatas, predicate);
                if(fieldData != null) {

                    int tempNum = fieldData.GetTypeValue();

                    if(tempNum > 0) {
                        // Example: a cost of 15 with a running event value of 3 shows 5. A value
                        // of 0 or less leaves the cost as it is.
                        stamina = Mathf.CeilToInt((float)stamina / (float)tempNum);
                    }
                }
            }

            SetStamina(stamina);

            var isRecordTimeFlag = data.IsRecordTime();
            float clearTime = 0f;
            // A record time is shown only for quests that track one and have a single-play clear
            // time that is not marked as not cleared.
            if(isRecordTimeFlag) {
                var clearTimes = appEventParam.GetClearTimes(data.GetStageId());
                if(clearTimes != null) {
                    clearTime = clearTimes.GetClearTimeSingle(data.GetIdToLong());
                }

                if(appEventParam.ClearInfo.RecordTimes.IsNotClear(clearTime)) {
                    isRecordTimeFlag = false;
                }
            }

            SetClearTime(isRecordTimeFlag, clearTime);

            Activate();
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetName(string value) {

            if(m_Name != null) {
                m_Name.text = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetStatus(Status status) {

            // Loops over NEW and CLEAR only and shows the matching marker, so NONE hides both.
            for(int i = 0; i < (int)Status.NONE; i++) {
                m_Status[i].SetActive(i == (int)status);
            }

            m_StatusType = status;
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetStamina(int value) {

            if(m_Stamina != null) {
                m_Stamina.text = value.ToString();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetClearTime(bool isRecord, float time) {

            bool bActive = isRecord;
            // The time row shows only for a recorded time below CLEAR_TIME_DEFAULT.
            bActive &= time < CLEAR_TIME_DEFAULT;

            if(m_TimeRoot != null) {
                m_TimeRoot.SetActive(bActive);
            }

            if(m_TimeValue != null) {
                // 小数点二位まで表示
                string text = ((Mathf.FloorToInt(time * 100) * 0.01f).ToString("000.00"));
                m_TimeValue.text = text.Replace(".", ":");
            }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private class UICharaInfo {

        private GameObject m_Root = null;

        /// <summary>
        /// 
        /// </summary>
        public UICharaInfo(GameObject root) {
            if(root == null) {
                return;
            }

            m_Root = root;
        }

        public void Activate() {

            if(m_Root != null) {
                m_Root.SetActive(true);
            }
        }

        public void Deactivate() {

            if(m_Root != null) {
                m_Root.SetActive(false);
            }
        }
    }

    private class UIStatus {

        private GameObject m_New = null;
        private GameObject m_Clear = null;

        /// <summary>
        /// 
        /// </summary>
        public UIStatus(GameObject root) {

            if(root != null) {
                m_New = NGUIUtil.FindChildAll(root, "New", true);
                m_Clear = NGUIUtil.FindChildAll(root, "Clear", true);
            }

            // Starts with both markers hidden.
            Setup(Status.NONE);
        }

        /// <summary>
        /// 
        /// </summary>
        public void Setup(Status status) {

            if(m_New != null) {
                m_New.SetActive(status == Status.NEW);
            }

            if(m_Clear != null) {
                m_Clear.SetActive(status == Status.CLEAR);
            }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private class UIWeather {

        /// <summary>
        /// INFOMATION and DETAIL index m_Roots, and MAX sizes it.
        /// </summary>
        public enum Type {
            INFOMATION,
            DETAIL,
            MAX,
        }

        private UISprite m_WeatherIcon = null;
        private UILabel m_WeatherName = null;
        private UILabel m_Message = null;
        private UILabel m_StageName = null;
        private UILabel m_Parcentage = null;

        private GameObject[] m_Roots = new GameObject[(int)Type.MAX];

        private string m_StageId = string.Empty;
        private int m_QuestIndex = 0;

        /// <summary>
        /// 
        /// </summary>
        public UIWeather(GameObject root) {

            m_Roots[(int)Type.INFOMATION] = NGUIUtil.FindChildAll(root, "Information", true);
            m_Roots[(int)Type.DETAIL] = NGUIUtil.FindChildAll(root, "Detail", true);

            m_WeatherIcon = NGUIUtil.FindChildComponentAll<UISprite>(root, "WeatherIcon", true);
            m_WeatherName = NGUIUtil.FindChildComponentAll<UILabel>(root, "Name", true);
            m_Message = NGUIUtil.FindChildComponentAll<UILabel>(root, "Message", true);
            m_StageName = NGUIUtil.FindChildComponentAll<UILabel>(root, "StageName", true);

            var obj = NGUIUtil.FindChildAll(root, "Parcentage", true);
            if(obj != null) {
                m_Parcentage = NGUIUtil.FindChildComponentAll<UILabel>(obj, "Value", true);
            }

            // The panel starts in its info view.
            SetType(Type.INFOMATION);
        }

        /// <summary>
        /// 
        /// </summary>
        public string StageId { get { return m_StageId; } }

        /// <summary>
        /// 
        /// </summary>
        public int QuestIndex { get { return m_QuestIndex; } }

        /// <summary>
        /// 
        /// </summary>
        public void SetType(Type type) {

            // Switches on only the root for the chosen type and switches the others off.
            for(int i = 0; m_Roots != null && i < m_Roots.Length; i++) {
                if(m_Roots[i] != null) {
                    m_Roots[i].SetActive(i == (int)type);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetWeather(appCommonParam.WeatherReportId type) {

            // The weather name and message are looked up by the report id's enum name in the
            // "Quest" UI messages, so each id needs matching keys.
            SetWeatherIcon(type);

            var messages = appMessageParam.GetMessageArray(appMessageParam.Category.UI, "Quest");
            if(messages != null) {

                var iw_title = messages.GetMessageSet("WeatherTitle");
                if(iw_title != null) {
                    SetWeatherName(iw_title.GetString(type.ToString()));
                }

                var iw_message = messages.GetMessageSet("WeatherMessage");
                if(iw_message != null) {
                    SetMessage(iw_message.GetString(type.ToString()));
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private void SetWeatherIcon(appCommonParam.WeatherReportId type) {
            if(m_WeatherIcon != null) {
                // The sprite name is "weather_" plus the id as two digits. For example, an id of 3
                // gives "weather_03".
                m_WeatherIcon.spriteName = "weather_" + ((int)type).ToString("00");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetWeatherName(string name) {

            if(m_WeatherName != null) {
                m_WeatherName.text = name;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetMessage(string msg) {

            if(m_Message != null) {
                m_Message.text = msg;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetParcentage(float value) {

            if(m_Parcentage != null) {
                m_Parcentage.text = value.ToString("0");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetStageName(string name) {

            if(m_StageName != null) {
                m_StageName.text = name;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetStageInfo(string stageId, int index) {
            m_StageId = stageId;
            m_QuestIndex = index;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    private class UIEventSchedule {

        /// <summary>
        /// Lists events for one schedule tab, reusing item objects cloned from the hidden "Event"
        /// template. Items are kept in order, so an item's index is also the index bound to its
        /// button.
        /// </summary>
        private GameObject m_Origin = null;
        private EventQuestType m_CurrentType = EventQuestType.OPENING;
        private UIScrollView m_Scroll = null;
        private UIGrid m_Grid = null;
        private UISwitchButton m_Agenda = null;
        private UISwitchButton m_Session = null;
        private UISwitchButton m_End = null;
        private List<UIItem> m_EventItems = new List<UIItem>();

        /// <summary>
        /// 
        /// </summary>
        public UIEventSchedule(GameObject root) {
            m_Origin = NGUIUtil.FindChildAll(root, "Event", true);

            var scroll = NGUIUtil.FindChildAll(root, "ScrollView", true);
            if(scroll != null) {
                m_Scroll = scroll.GetComponent<UIScrollView>();
                m_Grid = NGUIUtil.FindChildComponentAll<UIGrid>(scroll, "Grid", true);
            }

            m_Agenda = new UISwitchButton(NGUIUtil.FindChildAll(root, "Btn_Agenda", true));
            m_Session = new UISwitchButton(NGUIUtil.FindChildAll(root, "Btn_Session", true));
            m_End = new UISwitchButton(NGUIUtil.FindChildAll(root, "Btn_End", true));

            if(m_Origin != null) {
                m_Origin.SetActive(false);
            }

            // The schedule starts on the current-events tab, type OPENING.
            SelectSession();
        }

        /// <summary>
        /// 
        /// </summary>
        public EventQuestType CurrentType { get { return m_CurrentType; } }

        public int ItemNum { get { return (m_EventItems != null) ? m_EventItems.Count : 0; } }

        /// <summary>
        /// 
        /// </summary>
        public void Update() {
            foreach(var item in m_EventItems) {
                item.Update();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsIconSetuped() {
            foreach(var item in m_EventItems) {
                if(!item.IsIconSetuped()) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        public void Release() {
            foreach(var item in m_EventItems) {
                item.Release();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SelectAgenda() {

            if(m_Agenda != null) {
                m_Agenda.On();
            }

            if(m_Session != null) {
                m_Session.Off();
            }

            if(m_End != null) {
                m_End.Off();
            }

            m_CurrentType = EventQuestType.WILL;
        }

        /// <summary>
        /// 
        /// </summary>
        public void SelectSession() {

            if(m_Agenda != null) {
                m_Agenda.Off();
            }

            if(m_Session != null) {
                m_Session.On();
            }

            if(m_End != null) {
                m_End.Off();
            }

            m_CurrentType = EventQuestType.OPENING;
        }

        /// <summary>
        /// 
        /// </summary>
        public void SelectEnd() {

            if(m_Agenda != null) {
                m_Agenda.Off();
            }

            if(m_Session != null) {
                m_Session.Off();
            }

            if(m_End != null) {
                m_End.On();
            }

            m_CurrentType = EventQuestType.OPENED;
        }

        /// <summary>
        /// @memo : イベントスケジュールのスクロールビューの情報を更新する。
        /// </summary>
        public GameObject[] Refresh(appEventParam.Data[] datas) {

            // Returns null without a template. With null data, every item is hidden and an empty
            // array is returned.
            if(m_Origin == null) {
                return null;
            }

            if(datas == null) {
                foreach(var item in m_EventItems) {
                    item.SetActivate(false);
                }

                return new GameObject[0];
            }

            var temp = new List<GameObject>();

            // Runs up to the larger of the data count and the item count. Extra items are hidden,
            // existing items are reused, and missing ones are cloned. For example, 2 items and 4
            // events clone Event03 and Event04, which are the only objects returned. With 1 event
            // later, items 2 to 4 are hidden.
            for(int i = 0; i < datas.Length || i < m_EventItems.Count; i++) {

                // 少なくなった場合。非表示に切り替える。
                if(i >= datas.Length) {
                    m_EventItems[i].SetActivate(false);
                    continue;
                }

                // 格納済みのデータが使い回せる場合。
                if(i < m_EventItems.Count) {
                    m_EventItems[i].SetActivate(true);
                    m_EventItems[i].Setup(datas[i]);
                    continue;
                }

                // データの数が足りない場合、クローンを作成する。
                var clone = UnityEngine.Object.Instantiate(m_Origin);
                if(clone != null) {
                    temp.Add(clone);
                    clone.SetActive(true);
                    clone.name = "Event" + (m_EventItems.Count + 1).ToString("00");
                    clone.transform.parent = m_Origin.transform.parent;
                    clone.transform.localPosition = Vector3.down * m_EventItems.Count;
                    clone.transform.localScale = Vector3.one;
                    clone.transform.localRotation = Quaternion.identity;

                    var instance = new UIItem(clone);
                    if(instance != null) {
                        instance.Setup(datas[i]);
                        m_EventItems.Add(instance);
                    }
                }
            }

            //再計算

            if(m_Scroll != null) {
                // Once the items change, the scroll goes back to the top and the grid lays them
                // out again.
                m_Scroll.ResetPosition();
            }

            if(m_Grid != null) {
                m_Grid.Reposition();
            }

            return temp.ToArray();
        }

        /// <summary>
        /// 
        /// </summary>
        public UIItem GetItem(int index) {
            if(m_EventItems == null) {
                return null;
            }

            // Returns null for an index outside the item list.
            if(index >= 0 && index < m_EventItems.Count) {
                return m_EventItems[index];
            }

            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        public class UIItem {

            private GameObject m_Root = null;
            private UILabel m_Time = null;
            private UILabel m_Info = null;
            private UILabel m_StageName = null;
            private UILabel m_Rarity = null;
            private UILabel m_CharaName = null;
            private appUICharaDataIcon m_Icon = null;
            private long m_StageId = 0L;

            /// <summary>
            /// 
            /// </summary>
            public UIItem(GameObject root) {
                m_Root = root;
                m_Time = NGUIUtil.FindChildComponentAll<UILabel>(root, "Time", true);
                m_Info = NGUIUtil.FindChildComponentAll<UILabel>(root, "Information", true);
                m_StageName = NGUIUtil.FindChildComponentAll<UILabel>(root, "StageName", true);
                m_Rarity = NGUIUtil.FindChildComponentAll<UILabel>(root, "Rarity", true);
                m_CharaName = NGUIUtil.FindChildComponentAll<UILabel>(root, "CharaName", true);

                m_Icon = new appUICharaDataIcon(NGUIUtil.FindChildAll(root, "CharaButton", true), appUICharaDataIcon.IconType.LIST);
                if(m_Icon != null) {
                    var icon = m_Icon.charaIcon;
                    if(icon != null) {
                        icon.SetIconObjects("Chara", "BG", "Attribute", "Weapon", string.Empty, "Frame", "FrameRainbow");
                    }
                }
            }

            /// <summary>
            /// 
            /// </summary>
            public bool IsActive { get { return (m_Root != null) ? m_Root.activeSelf : false; } }

            public long StageId { get { return m_StageId; } }

            /// <summary>
            /// 
            /// </summary>
            public void Update() {
                if(m_Icon != null) {
                    m_Icon.Update();
                }
            }

            /// <summary>
            /// 
            /// </summary>
            public bool IsIconSetuped() {
                if(m_Icon != null) {
                    return m_Icon.isIconSetuped;
                }

                return true;
            }

            /// <summary>
            /// 
            /// </summary>
            public void Release() {
                if(m_Icon != null) {
                    m_Icon.Release();
                }
            }

            /// <summary>
            /// 
            /// </summary>
            public void SetActivate(bool isActive) {
                if(m_Root != null) {
                    m_Root.SetActive(isActive);
                }
            }

            /// <summary>
            /// 
            /// </summary>
            public void Setup(appEventParam.Data data) {

                // An event whose stage data is missing hides its item, and the item keeps its
                // previous stage id.
                var stageId = data.GetStageId();
                var stageData = appStageParam.GetData((int)stageId);
                if(stageData == null) {
                    SetActivate(false);
                    return;
                }

                m_StageId = stageId;

                SetTime(data.GetStartAt(), data.GetEndAt());
                SetStageName(stageData.GetName());

                // Text events show their own text. Other events show a localized line for their
                // event type.
                if(data.isTypeText) {
                    SetInfo(data.GetText());
                } else {
                    SetInfo(appMessageParam.GetString(appMessageParam.Category.UI, "Quest", "Event", data.GetEventType().ToString()));
                }

                if(m_Icon != null) {
                    // 一体目のキャラのデータを表示。
                    var charIds = stageData.GetCharaIds();
                    if(charIds != null && charIds.Length > 0) {
                        // The icon shows the stage's first character, and the name and rarity are
                        // read back from the icon's loaded data.
                        m_Icon.SetCharaParamId((int)charIds[0], true);
                    }

                    var icon = m_Icon.charaIcon;
                    if(icon != null) {
                        var charaParam = icon.paramData;
                        if(charaParam != null) {
                            SetCharaName(charaParam.GetName());
                            SetRarity(charaParam.GetRarity());
                        }
                    }
                }
            }

            /// <summary>
            /// 
            /// </summary>
            private void SetStageName(string name) {

                if(m_StageName != null) {
                    m_StageName.text = name;
                }
            }

            /// <summary>
            /// 
            /// </summary>
            private void SetCharaName(string name) {

                if(m_CharaName != null) {
                    m_CharaName.text = name;
                }
            }

            /// <summary>
            /// 
            /// </summary>
            private void SetRarity(int value) {

                if(m_Rarity != null) {
                    m_Rarity.text = "★" + value.ToString();
                }
            }

            /// <summary>
            /// 
            /// </summary>
            private void SetTime(long start, long end) {

                if(m_Time != null) {
                    string startTime = appUIUtil.ConvDateStringMonthTime(start);
                    string endTime = appUIUtil.ConvDateStringMonthTime(end);
                    // Shows start and end as month and time, joined by a wave dash.
                    m_Time.text = startTime + " ～ " + endTime;
                }
            }

            /// <summary>
            /// 
            /// </summary>
            private void SetInfo(string msg) {

                if(m_Info != null) {
                    m_Info.text = msg;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private class UISwitchButton {

            private GameObject m_On = null;
            private GameObject m_Off = null;

            /// <summary>
            /// 
            /// </summary>
            public UISwitchButton(GameObject root) {
                // Each switch button has an "On" and an "Off" child, and On/Off show one and hide
                // the other.
                m_On = NGUIUtil.FindChildAll(root, "On", true);
                m_Off = NGUIUtil.FindChildAll(root, "Off", true);
            }

            /// <summary>
            /// 
            /// </summary>
            public void On() {
                if(m_On != null) {
                    m_On.SetActive(true);
                }

                if(m_Off != null) {
                    m_Off.SetActive(false);
                }
            }

            /// <summary>
            /// 
            /// </summary>
            public void Off() {
                if(m_On != null) {
                    m_On.SetActive(false);
                }

                if(m_Off != null) {
                    m_Off.SetActive(true);
                }
            }
        }
    }
}
