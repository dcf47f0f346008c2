/*
 * Runs one scrolling unit list window that serves several modes chosen by WindowType: deck
 * organizing, picking a composite base, picking an evolve target, choosing composite materials,
 * selling, friend rental, a plain list and the collection book. SetupButton wraps the prefab's sub
 * windows, restores sort and filter settings kept in the static RegistData, clones a fixed pool of
 * character buttons and binds touch events. Refresh runs fetch, category grouping, filtering and
 * sorting into m_CategoryDataCach. ListUpdate then places entries by hand on a virtual grid,
 * lending pooled icons and category tabs only to entries near the viewport and taking them back
 * when they scroll away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Driven by the base view's state machine. StateLoad_Main calls SetupButton once the prefab has
/// loaded, StateOpen_Main restores the scroll position and lays out icons, StateMain_Main keeps
/// re-laying them while a flick is running, and StateClose_End saves the settings for the next
/// opening. The touch handlers registered in Initialize react to the buttons bound in BindEvents,
/// and picks made in those handlers live in m_Selects until they are confirmed, reset or sold.
/// </summary>
public class appHomeUnitListView : appUIWindowViewBase
{
    //-----------------------------------------------
    // params.
    //-----------------------------------------------
    // 属性.
    // チェック対象とするレアリティ.
    private const int CHECK_RARITY = 3;
    // アイコンの最大数.
    private const int ICON_MAX = 70;
    // カテゴリータブの最大数.
    private const int CATEGORY_TAG_MAX = 5;
    // カテゴリータブのオフセット値.
    private const int CATEGORY_TAG_OFFSET = 50;
    // カテゴリータグのサイズ.
    private readonly Vector2 CATEGORY_TAG_SIZE = new Vector2(200f, 120f);
    // カテゴリー間のサイズ.
    private const int CATEGORY_INTERVAL = 50;
    // アニメーショングループ.
    private const int NONE_ANIM_OPEN = 11;
    /// <summary>
    /// Tween groups looked up on the empty-list label in CompornentSetup. The same NONE_ANIM_CLOSE
    /// value of 10 is also used as the second step number of the load and open state procs, and as
    /// the cap on how many units m_Selects may hold in material and sale selection.
    /// </summary>
    private const int NONE_ANIM_CLOSE = 10;
    // 制約.
    // 無効なID.
    private const long INVALID_ID = -1000L;
    //=========================================================
    // 管理.
    private appHomeUnitListView.WindowType m_Type = WindowType.MAX;
    /// <summary>
    /// Server id of the unit in the deck slot being edited, taken from appHomeParams. In ORGANIZE
    /// mode the icon whose dataId equals it gets the select marker instead of the using marker, and
    /// tapping that same unit removes it from the deck.
    /// </summary>
    private long m_SelectIdInDeck = -1L;                       // デッキで選択中のキャラのユーザー固有のID.
    /// <summary>
    /// Slot index in m_Deck that ChangeUnit writes the new unit into; it only writes when the index
    /// lies in 0 to 3.
    /// </summary>
    private int m_SelectIdxInDeck = -1;
    /// <summary>
    /// Working copy of the deck taken with Copy() in the constructor. Edits happen here and only
    /// reach appPlayerPrefs when OnDecision_Organize writes the copy back and saves.
    /// </summary>
    private appPlayerPrefs.UserDeckParam m_Deck = null;
    /// <summary>
    /// Ids of picked units in the order they were picked. Position plus one is the number drawn on
    /// each icon, every sort puts picked units first in this order, and Filter lets them through
    /// regardless of the active filter.
    /// </summary>
    private List<long> m_Selects = new List<long>();
    /// <summary>
    /// Taken from appHomeParams in the constructor and written back unchanged in
    /// OnDecision_Organize.
    /// </summary>
    private appPlayerPrefs.BuddyInfo m_BuddyData;               // バディデータ.

    /// <summary>
    /// Wrapper around the prefab's sub windows and labels, created at the start of SetupButton;
    /// most handlers dereference it without a null check, so they assume setup has run.
    /// </summary>
    private appHomeUnitListView.UIUnitList m_UI = null;         // ビューが持つすべてのUIを管理.
    /// <summary>
    /// Inactive parent under which pooled category tabs are parked; CreateClone deactivates it so
    /// anything placed under it is hidden.
    /// </summary>
    private GameObject m_DisableRoot = null;                    // 非表示中のアイテムの保管用.
    /// <summary>
    /// Panel of the Scroll View object; its height bounds the scroll position restored in
    /// StateOpen_Main.
    /// </summary>
    private UIPanel m_Panel = null;
    /// <summary>
    /// Cloned character buttons in clone order. BindEvents sends each button's index here as the
    /// iconId of its press, and CompornentSetup numbers the pooled Icon objects in the same
    /// Btn_Chara001 upward order.
    /// </summary>
    private List<UIButton> m_CharButtons = new List<UIButton>();// ビューが持つすべてのボタンを管理.
    /// <summary>
    /// Filtered and sorted categories from the last data pass; every ListUpdate call lays out from
    /// this array, and both SetupButton and Refresh replace it.
    /// </summary>
    private appHomeUnitListView.DataCategory[] m_CategoryDataCach = new appHomeUnitListView.DataCategory[0];
    // 再リストアップのタイミングを知らせます.(Postは通らない.)
    private bool m_IsRefresh = false;
    //=========================================================
    // フィルター.
    private int m_Filter = (int)appHomeUnitListView.FILTER.NONE;
    /// <summary>
    /// Minimum rarity used while the RARITY bit is set in m_Filter; it is only changed through
    /// SetFilter or AddFilter with FILTER.RARITY.
    /// </summary>
    private int m_RarityFilter = 1;
    /// <summary>
    /// Attribute, weapon and job values a unit must match when the corresponding FILTER bit is set.
    /// They are rebuilt from the checkboxes in OnFilterDecision and restored from RegistData in
    /// SetupButton.
    /// </summary>
    private List<appCommonParam.AttrType> m_AttributeFilter = new List<appCommonParam.AttrType>();
    private List<appCommonParam.WeaponType> m_WeaponFilter = new List<appCommonParam.WeaponType>();
    private List<appCommonParam.JobType> m_JobFilter = new List<appCommonParam.JobType>();
    /// <summary>
    /// Jobs that currently have a shown job checkbox, as returned by UIJobFilter.Initialize on each
    /// Refresh. IsJobFilterEnable compares the job filter's size against this count.
    /// </summary>
    private List<appCommonParam.JobType> m_EnableJobs = new List<appCommonParam.JobType>();
    /// <summary>
    /// Each distinct job found among the fetched units in SetupButton, before any filtering. It is
    /// the default job filter and the set the collection falls back to when its job choice covers
    /// every enabled job.
    /// </summary>
    private List<appCommonParam.JobType> m_ValidJobs = new List<appCommonParam.JobType>();
    //=========================================================
    // ソート.
    private appHomeUnitListView.SORT m_SortType = appHomeUnitListView.SORT.ATTRIBUTE;
    // アイコンタイプ.
    private appUICharaDataIcon.DispType m_IconType = appUICharaDataIcon.DispType.LEVEL;
    //=========================================================
    // 表示管理.
    private List<IconVisible> m_VisibleUnitList = new List<IconVisible>();
    /// <summary>
    /// Child named None, shown by DispNone while the filtered list has no categories.
    /// </summary>
    private GameObject m_Empty = null;
    private UITweener m_TweenNoneOpen = null;
    private UITweener m_TweenNoneClose = null;
    /// <summary>
    /// Empty state for which a tween was last started, so DispNone only starts the open or close
    /// tween when the state changes.
    /// </summary>
    private bool m_PrevNoneFlag = false;
    //=========================================================
    // アイコン.
    private List<IconCategory> m_ActiveIcons = new List<IconCategory>();
    /// <summary>
    /// Icons not bound to any on-screen entry. Icons move between this pool and m_ActiveIcons as
    /// entries enter or leave the viewport, on refreshes and on sales.
    /// </summary>
    private List<Icon> m_DisableIcons = new List<Icon>();
    //=========================================================
    // カテゴリータブ.
    private List<UICategoryTab> m_ActiveTabs = new List<UICategoryTab>();
    /// <summary>
    /// Category tabs moved between lent and pooled by SetupCategoryTab, Refresh and
    /// DisableAllIcons; lent tabs hang under the grid and pooled ones under m_DisableRoot.
    /// </summary>
    private List<UICategoryTab> m_DisableTabs = new List<UICategoryTab>();
    //=========================================================
    // Scroll Loop.
    private appUIScrollLoopView m_ScrollLoop = null;
    /// <summary>
    /// UnitListGrid, disabled in CompornentSetup. Only its cell size, arrangement, maxPerLine and
    /// local position are read, because icon positions come from GetPosInGrid and SetPos rather
    /// than from the grid's own layout.
    /// </summary>
    private UIGrid m_Grid = null;
    // SpringPanel.root=UnitListGridだとタブが親子関係がなくなってしまうため.
    private SpringPanel m_SpringPanel = null;

    /// <summary>
    /// 所属するアイコンになる情報.
    /// </summary>
    private class Icon
    {
        /// <summary>
        /// The wrapped cloned button; when it is null every method below does nothing or returns a
        /// neutral value.
        /// </summary>
        public appUICharaDataIcon dataIcon = null;  //!< 所属するアイコン.
        /// <summary>
        /// Category value of the DataCategory whose entry the icon shows; it selects the
        /// IconCategory the icon is filed under and the visibility entry it is marked in.
        /// </summary>
        public int category;                        //!< アイコンが所属するカテゴリー.
        /// <summary>
        /// Set once in CompornentSetup as a sequential index; press handlers find the pressed icon
        /// by matching it to the iconId carried in the button message.
        /// </summary>
        public int iconId = -1;                     //!< アイコンが子持つシーケンシャルなID.

        /// <summary>
        /// Server unit id of the bound data, or 0 without a data icon. Collection dummies hold
        /// INVALID_ID here, so lookups and sorts use paramId as their key instead.
        /// </summary>
        public long dataId { get { return (dataIcon != null) ? dataIcon.dataId : 0L; } }

        public int paramId { get { return (dataIcon != null) ? dataIcon.paramId : 0; } }

        /// <summary>
        /// Without a data icon the entry counts as set up, so the load step never waits on it.
        /// </summary>
        public bool isIconSetuped
        {
            get
            {
                return (dataIcon != null) ? dataIcon.isIconSetuped : true;
            }
        }
        /// <summary>
        /// データのセットアップ.
        /// </summary>
        /// <param name="chara">キャラクターデータ.</param>
        /// <param name="categoryValue">カテゴリー番号.</param>
        public void Setup(appNetworkElement.DataChara chara, int categoryValue, appUICharaDataIcon.DispType type)
        {
            // Rebinds only when the bound unit differs, so an icon that stays on the same entry
            // keeps what it already shows. Real units are compared by server id; dummies built by
            // CreateDataChara carry INVALID_ID and are compared by param id against char_id, then
            // drawn through SetCharaDataDummy.
            if (dataIcon == null)
            {
                return;
            }
            if (chara.id != INVALID_ID)
            {
                if (dataIcon.dataId != chara.id)
                {
                    dataIcon.SetCharaDataId(chara.id);
                }
            }
            else
            {
                if (dataIcon.paramId != chara.char_id)
                {
                    dataIcon.SetCharaDataId(INVALID_ID);
                    dataIcon.SetCharaDataDummy(chara, true);
                }
            }

            // Display type and category are applied on every call, even when no rebind happened.
            dataIcon.ChangeDispType(type);

            this.category = categoryValue;
        }

        /// <summary>
        /// 取得状態のセット.
        /// </summary>
        /// <param name="status">状態.</param>
        public void SetStatus(appNetworkElement.DataCharaCollection.Status status)
        {
            // Collection status picks the look: NONE empties the icon, HELPER tints it grey and
            // OWNER restores white; any other status leaves the icon as it was.
            appUICharaIcon charaIcon = (dataIcon != null) ? dataIcon.charaIcon : null;

            if (charaIcon == null)
            {
                return;
            }

            switch (status)
            {
                // 何も持っていない状態.
                case appNetworkElement.DataCharaCollection.Status.NONE:
                    charaIcon.SetEmpty();
                    break;
                // 図鑑に登録するためのもう１つの固有ID.
                case appNetworkElement.DataCharaCollection.Status.HELPER:
                    charaIcon.SetColor(Color.gray);
                    break;
                // 本来の固有ID.
                case appNetworkElement.DataCharaCollection.Status.OWNER:
                    charaIcon.SetColor(Color.white);
                    break;
            }
        }

        /// <summary>
        /// ローカルポジションのセット.
        /// </summary>
        /// <param name="pos">Position.</param>
        public void SetPos(Vector3 pos)
        {
            // The position is local to the icon's current parent, which is the grid the clones
            // were placed in.
            GameObject prefab = (dataIcon != null) ? dataIcon.rootObject : null;
            if (prefab != null)
            {
                prefab.transform.localPosition = pos;
            }
        }

        /// <summary>
        /// アクティブ状態のセット.
        /// </summary>
        /// <returns>The active.</returns>
        /// <param name="isActive">If set to <c>true</c> is active.</param>
        public bool SetActive(bool isActive)
        {
            // Returns false only when there is no data icon to switch.
            if (dataIcon == null)
            {
                return false;
            }
            dataIcon.SetActive(isActive);
            return true;
        }
        
        /// <summary>
        /// 親の設定.
        /// </summary>
        /// <returns>The parent.</returns>
        /// <param name="parent">Parent.</param>
        public bool Connect(GameObject parent)
        {
            // Reparents the button root and resets its local position, scale and rotation so a
            // later SetPos starts from a clean transform; returns false when either side is
            // missing.
            if (parent == null || dataIcon == null)
            {
                return false;
            }

            Transform parentTrs = parent.transform;
            Transform childTrs = (dataIcon.rootObject != null) ? dataIcon.rootObject.transform : null;

            if (parentTrs == null || childTrs == null)
            {
                return false;
            }
            
            childTrs.parent = parentTrs;
            childTrs.localPosition = Vector3.zero;
            childTrs.localScale    = Vector3.one;
            childTrs.localRotation = Quaternion.identity;

            return true;
        }

        /// <summary>
        /// プールに戻すための状態にリセットします.
        /// </summary>
        public void Reset()
        {
            // Clears the using, lock and select markers, the pick number and any tint, then
            // empties the icon, so a pooled icon carries nothing over from its last unit; the
            // category falls back to 0.
            if (dataIcon != null)
            {
                dataIcon.SetUsingDisp(false);
                dataIcon.SetLockDisp(false);
                dataIcon.SetSelectDisp(false);

                appUICharaIcon charaIcon = dataIcon.charaIcon;
                if (charaIcon != null)
                {
                    charaIcon.Index.Disactivate();
                    charaIcon.FreeColor(Color.white);
                }

                dataIcon.SetEmpty();
            }
            category = 0;
        }
    }

    /// <summary>
    /// One group of units shown under one heading. categoryId says which grouping produced it,
    /// categoryValue is the group key (attribute, rarity, species or ability value, or 0 when
    /// ungrouped), and categoryTab is the tab lent to it while its heading is on screen.
    /// </summary>
    private class DataCategory
    {
        public appHomeUnitListView.Category categoryId = appHomeUnitListView.Category.NONE;
        public appHomeUnitListView.UICategoryTab categoryTab = null;
        public int categoryValue = -1;
        public List<appNetworkElement.DataChara> charaDatas = new List<appNetworkElement.DataChara>();
    }

    /// <summary>
    /// Lent icons sharing one category value. Its list stays ascending by the key
    /// GetIconBinarySearch compares, dataId or paramId for dummies, and the binary lookups depend
    /// on that order.
    /// </summary>
    private class IconCategory
    {
        public int category = -1;
        public List<appHomeUnitListView.Icon> icons = new List<appHomeUnitListView.Icon>();

        /// <summary>
        /// Forwards the per-frame update to every data icon in the category.
        /// </summary>
        public void Update()
        {
            if (icons != null)
            {
                for (int i = 0; i < icons.Count; i++)
                {
                    appUICharaDataIcon data = icons[i].dataIcon;
                    if (data != null)
                    {
                        data.Update();
                    }
                }
            }
        }

        /// <summary>
        /// 終わり値をセットします.
        /// </summary>
        /// <returns>正常に値をセットできたか.</returns>
        /// <param name="icon">追加するアイコン.</param>
        /// <param name="comp">比較関数.</param>
        public bool Add(appHomeUnitListView.Icon icon, Comparison<appHomeUnitListView.Icon> comp)
        {
            // Rejects an icon already in the list, appends it and re-sorts with comp. With a null
            // comp the new icon stays at the end, which would leave the list out of the order the
            // binary lookups need.
            if (icons == null)
            {
                return false;
            }
            
            if (icons.Contains(icon))
            {
                return false;
            }
            
            icons.Add(icon);

            if (comp != null)
            {
                icons.Sort(comp);
            }

            return true;
        }

        /// <summary>
        /// 終わり値を削除します.
        /// </summary>
        /// <returns>正常に値を削除できたか.</returns>
        /// <param name="icon">削除するアイコン.</param>
        public bool Remove(appHomeUnitListView.Icon icon)
        {
            // Returns false when the icon is not in this category, so callers can remove without
            // checking first.
            if (icons == null)
            {
                return false;
            }
            
            if (!icons.Contains(icon))
            {
                return false;
            }
            
            icons.Remove(icon);
            
            return true;
        }

        public void Sort(Comparison<appHomeUnitListView.Icon> comparison)
        {
            if (icons != null)
            {
                icons.Sort(comparison);
            }
        }

        /// <summary>
        /// Releases each data icon and empties the list; the IconCategory object itself stays
        /// wherever it is held.
        /// </summary>
        public void Release()
        {
            for (int i = 0; i < icons.Count; i++)
            {
                appUICharaDataIcon data = (icons[i] != null) ? icons[i].dataIcon : null;
                if (data != null)
                {
                    data.Release();
                }
            }
            icons.Clear();
        }

        /// <summary>
        /// Returns true as soon as one icon with a data icon reports isIconSetuped as false; icons
        /// without a data icon never count.
        /// </summary>
        public bool IsIconsSetuped()
        {
            Predicate<appHomeUnitListView.Icon> isIconsSetuped = (appHomeUnitListView.Icon o) =>
            {
                if (o.dataIcon == null)
                {
                    return false;
                }
                return !o.dataIcon.isIconSetuped;
            };

            return (icons.Find(isIconsSetuped) != null);
        }
    }

    /// <summary>
    /// Ids that currently have a lent icon within one category. Under ability and leader skill
    /// sorts one unit can appear in several categories, so marks are kept per category.
    /// </summary>
    private class IconVisible
    {
        public int category;
        public List<long> idList = new List<long>();
    }

    /// <summary>
    /// Settings carried from one opening of the list to the next through the static m_RegistDatas.
    /// StateClose_End fills it and SetupButton reads it; a null filter array means the checkbox
    /// states in the prefab decide that filter.
    /// </summary>
    private class RegistData
    {
        public appHomeUnitListView.SORT sortType;
        public appUICharaDataIcon.DispType iconType;
        public appCommonParam.AttrType[] attributeFilter;
        public appCommonParam.WeaponType[] weaponFilter;
        public appCommonParam.JobType[] jobFilter;

        /// <summary>
        /// Stays true until the first non-collection opening passes StateOpen_Main, so the very
        /// first opening never restores a saved scroll position.
        /// </summary>
        public bool isFirstAwake = true;
        public Vector3 scrollPos = Vector3.zero;
        public Vector2 panelOffset = Vector2.zero;
        /// <summary>
        /// Default mask is ATTRIBUTE | WEAPON | JOB, that is 4 | 8 | 16 = 28.
        /// </summary>
        public int filter = (int)appHomeUnitListView.FILTER.ATTRIBUTE | (int)appHomeUnitListView.FILTER.WEAPON
                          | (int)appHomeUnitListView.FILTER.JOB;
        /// <summary>
        /// Set in StateClose_End when the saved job list covered every enabled job; while true
        /// SetupButton ignores the saved list and starts the job filter from every valid job.
        /// </summary>
        public bool isRegistJobFilterAll = true;
    }

    private class UICategoryTab
    {
        public GameObject                   root    = null;
        public UILabel                      label   = null;

        /// <summary>
        /// 親の設定.
        /// </summary>
        /// <param name="parent">親.</param>
        public void Connect(GameObject parent)
        {
            // Reparents the tab root and resets its transform; a missing parent or root leaves the
            // tab where it was.
            Transform parentTrs = (parent != null) ? parent.transform : null;
            Transform childTrs  = (root != null) ? root.transform : null;
            
            if (parentTrs != null && childTrs != null)
            {
                childTrs.parent         = parentTrs;
                childTrs.localPosition  = Vector3.zero;
                childTrs.localScale     = Vector3.one;
                childTrs.localRotation  = Quaternion.identity;
            }
        }

        /// <summary>
        /// ローカルポジションをセットします.
        /// </summary>
        /// <param name="pos">ポジション.</param>
        public void SetPos(Vector3 pos)
        {
            if (root != null)
            {
                root.transform.localPosition = pos;
            }
        }
    }

    /// <summary>
    /// Finds the prefab's title, owned count, sub windows, scroll view and sort label by child
    /// name. A missing child leaves its field null, and most methods here then return without doing
    /// anything.
    /// </summary>
    private class UIUnitList
    {
        //=========================================================
        // params.
        //=========================================================
        // list view が広がるように.
        private const int DUMMY_WIDGET_HEIGHT_MIN = 450;
        private const int ICON_DUMMY_WIDGET_HEIGHT = 256;
        //---------------------------------------------------------
        // LTアイコンが広がるように.
        //=========================================================
        private UILabel m_Title = null;
        private appUICommonClass.Possess m_Possess = null;
        private appHomeUnitListView.UICompositeSelectWindow m_CompositeSelect = null;
        private appHomeUnitListView.UISaleWindow m_Sale = null;
        private appHomeUnitListView.UIFriendUnitWindow m_FriendRental = null;
        private appHomeUnitListView.UISortWindow m_Sort = null;
        private appHomeUnitListView.UIFilterWindow m_Filter = null;
        private UIScrollView m_Scroll = null;
        private UILabel m_SortType = null;

        /// <summary>
        /// The sort window receives the window type so it can hide the sort buttons the collection
        /// does not offer.
        /// </summary>
        public UIUnitList(GameObject root, appHomeUnitListView.WindowType type)
        {
            m_Title = NGUIUtil.FindChildComponentAll<UILabel>(root, "TitleLabel", true);
            m_Possess = new appUICommonClass.Possess(root);
            m_CompositeSelect = new appHomeUnitListView.UICompositeSelectWindow(NGUIUtil.FindChildAll(root, "UnitComposeSelect", true));
            m_Sale = new appHomeUnitListView.UISaleWindow(NGUIUtil.FindChildAll(root, "UnitSaleSelect", true));
            m_FriendRental = new appHomeUnitListView.UIFriendUnitWindow(NGUIUtil.FindChildAll(root, "UnitFriendRental", true));
            m_Sort = new appHomeUnitListView.UISortWindow(NGUIUtil.FindChildAll(root, "SortWindow", true), type);
            m_Filter = new appHomeUnitListView.UIFilterWindow(NGUIUtil.FindChildAll(root, "FilterWindow", true));
            m_Scroll = NGUIUtil.FindChildComponentAll<UIScrollView>(root, "Scroll View", true);
            
            GameObject sortTypeRoot = NGUIUtil.FindChildAll(root, "SortType", true);
            if (sortTypeRoot != null)
            {
                m_SortType = NGUIUtil.FindChildComponentAll<UILabel>(sortTypeRoot, "Label", true);
            }
        }

        public appUICommonClass.Possess Possess
        {
            get
            {
                return m_Possess;
            }
        }
        
        public appHomeUnitListView.UICompositeSelectWindow CompositeSelect
        {
            get
            {
                return m_CompositeSelect;
            }
        }

        public appHomeUnitListView.UISaleWindow Sale
        {
            get
            {
                return m_Sale;
            }
        }

        public appHomeUnitListView.UIFriendUnitWindow FriendRental
        {
            get
            {
                return m_FriendRental;
            }
        }

        public appHomeUnitListView.UISortWindow Sort
        {
            get
            {
                return m_Sort;
            }
        }

        public appHomeUnitListView.UIFilterWindow Filter
        {
            get
            {
                return m_Filter;
            }
        }

        public UIScrollView ScrollView
        {
            get
            {
                return m_Scroll;
            }
        }

        /// <summary>
        /// Only the friend rental preview needs per-frame updates among these sub windows.
        /// </summary>
        public void Update()
        {
            if (m_FriendRental != null)
            {
                m_FriendRental.Update();
            }
        }

        /// <summary>
        /// Releases the friend rental preview once and drops the reference, so a second call does
        /// nothing.
        /// </summary>
        public void Release()
        {
            if (m_FriendRental != null)
            {
                m_FriendRental.Release();
                m_FriendRental = null;
            }
        }

        /// <summary>
        /// タイトルラベルのセット.
        /// </summary>
        /// <param name="window">ウィンドウのタイプ.</param>
        /// <param name="sort">ソートタイプ.</param>
        public void SetTitleLabel(appHomeUnitListView.WindowType window, appHomeUnitListView.SORT sort)
        {
            if (m_Title == null)
            {
                return;
            }

            // Looks up each mode's title in the Unit/List message set. The collection title also
            // appends the current sort name in brackets, which is why Refresh sets the title again
            // after every sort change. A mode with no case leaves the title empty.
            appMessageParam.MessageSet mes = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Unit", "List");
            if (mes != null)
            {
                string text = string.Empty;
                switch (window)
                {
                    case appHomeUnitListView.WindowType.ORGANIZE:
                        text = mes.GetString("title_organize");
                        break;
                    case appHomeUnitListView.WindowType.COMPOSITE:
                        text = mes.GetString("title_composite");
                        break;
                    case appHomeUnitListView.WindowType.SELECT_EVOLVE:
                        text = mes.GetString("title_evolve");
                        break;
                    case appHomeUnitListView.WindowType.SELECT_MATERIAL:
                        text = mes.GetString("title_materialSelect");
                        break;
                    case appHomeUnitListView.WindowType.SALE:
                        text = mes.GetString("title_sale");
                        break;
                    case appHomeUnitListView.WindowType.FRIEND_RENTAL:
                        text = mes.GetString("title_friendRental");
                        break;
                    case appHomeUnitListView.WindowType.LIST:
                        text = mes.GetString("title_list");
                        break;
                    case appHomeUnitListView.WindowType.COLLECTION:
                        text = mes.GetString("title_collection");
                        string filter = appMessageParam.GetString(
                            appMessageParam.Category.UI, "Unit", "Sort", sort.ToString());
                        text += "(" + filter + ")";
                        break;
                }

                m_Title.text = text;
            }
        }

        /// <summary>
        /// スクロールビューの位置をリセットします.
        /// </summary>
        public void ScrollPositionReset()
        {
            if (m_Scroll != null)
            {
                m_Scroll.ResetPosition();
            }
        }

        /// <summary>
        /// スクロールの位置を更新します.
        /// </summary>
        public void UpdateScrollBar()
        {
            if (m_Scroll != null)
            {
                // Sends a press to the scroll view; DispNone calls this when the list turns empty.
                m_Scroll.Press(true);
            }
        }

        /// <summary>
        /// スクロールビューの位置のセット
        /// </summary>
        /// <returns>正常にセットできたか.</returns>
        /// <param name="pos">ローカルポジション.</param>
        /// <param name="offset">クリッピングオフセット.</param>
        public bool SetScrollPos(Vector3 pos, Vector2 offset)
        {
            // Position and clip offset are set together; StateOpen_Main passes an offset whose y
            // is minus the position's y so the clipped area lines up with the moved view.
            if (m_Scroll == null)
            {
                return false;
            }
            m_Scroll.transform.localPosition = pos;
            m_Scroll.panel.clipOffset        = offset;
            
            return true;
        }

        /// <summary>
        /// スクロールビューの位置の取得.
        /// </summary>
        /// <returns>正常かに取得できたか.</returns>
        /// <param name="pos">ローカルポジション.</param>
        /// <param name="offset">クリッピングオフセット.</param>
        public bool GetScrollPos(out Vector3 pos, out Vector2 offset)
        {
            // Zeroes both outputs and returns false without a scroll view, so StateClose_End keeps
            // the previously saved values.
            if (m_Scroll == null)
            {
                pos = Vector3.zero;
                offset = Vector2.zero;
                return false;
            }
            pos = m_Scroll.transform.localPosition;
            offset = m_Scroll.panel.clipOffset;
            
            return true;
        }

        /// <summary>
        /// ソートタイプのセット.
        /// </summary>
        /// <param name="type">ソートタイプ.</param>
        public void SetSortType(appHomeUnitListView.SORT type)
        {
            // The label shows the localised name of the sort, looked up by the SORT enum name.
            if (m_SortType != null)
            {
                m_SortType.text = appMessageParam.GetString(appMessageParam.Category.UI, "Unit", "Sort", type.ToString());
            }
        }
    }

    /// <summary>
    /// Pairs a root object with a list of data icons; SetIconList replaces the list reference
    /// rather than copying it.
    /// </summary>
    private class UIIconList
    { 
        private GameObject m_Root = null;
        private List<appUICharaDataIcon> m_List = new List<appUICharaDataIcon>();

        public UIIconList(GameObject root)
        {
            m_Root = root;
        }

        public GameObject Root
        {
            get
            {
                return m_Root;
            }
        }

        public List<appUICharaDataIcon> Icons
        {
            get
            {
                return m_List;
            }
        }

        public void Update()
        {
            if (m_List != null && m_List.Count > 0)
            {
                m_List.ForEach((appUICharaDataIcon o) => { o.Update(); });
            }
        }

        /// <summary>
        /// アイコンのセットアップが完了しているか.
        /// </summary>
        /// <returns>完了しているか.</returns>
        public bool IsIconSetuped()
        {
            // Null entries are skipped, and an empty or null list counts as set up.
            if (m_List != null && m_List.Count > 0)
            {
                for (int i = 0; i < m_List.Count; i++)
                {
                    if (m_List[i] != null && !m_List[i].isIconSetuped)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Releases every icon, then empties the list; an empty list is left untouched.
        /// </summary>
        public void Release()
        {
            if (m_List != null && m_List.Count > 0)
            {
                m_List.ForEach((appUICharaDataIcon o) => { o.Release(); });
                m_List.Clear();
            }
        }

        public void SetActive(bool isActive)
        {
            if (m_Root != null)
            {
                m_Root.SetActive(isActive);
            }
        }

        public void SetIconList(List<appUICharaDataIcon> list)
        {
            m_List = list;
        }
    }

    /// <summary>
    /// Material selection summary: total experience, resulting level with its max markers, cost and
    /// luck. Every part is optional, found by child name under the given root.
    /// </summary>
    private class UICompositeSelectWindow
    {
        // 自身の Tween group.
        private const int TWEEN_LEVEL_MAX = 3;
        private appUICommonClass.CommonLabel m_Empirical = null;
        private appUICommonClass.CommonLabel m_Level = null;
        private GameObject m_LvMax = null;
        private GameObject m_LvMaxWithTas = null;
        private appUICommonClass.CommonLabel m_Cost = null;
        private appUILuckIcon m_LuckIcon = null;
        private UIButton m_BtnReset = null;

        /// <summary>
        /// A null root leaves every part null, and each setter below then does nothing.
        /// </summary>
        public UICompositeSelectWindow(GameObject root)
        {
            if (root != null)
            {
                GameObject obj = null;

                obj = NGUIUtil.FindChildAll(root, "EXPTotalNumberLabel", true);
                if (obj != null)
                {
                    m_Empirical = new appUICommonClass.CommonLabel();
                    m_Empirical.Initialize(obj);
                }

                obj = NGUIUtil.FindChildAll(root, "LevelNumberLabel", true);
                if (obj != null)
                {
                    m_Level = new appUICommonClass.CommonLabel();
                    m_Level.Initialize(obj);
                }

                m_LvMax = NGUIUtil.FindChildAll(root, "Max", true);
                m_LvMaxWithTas = NGUIUtil.FindChildAll(root, "MaxRainbow", true);

                obj = NGUIUtil.FindChildAll(root, "CostTotalNumberLabel", true);
                if (obj != null)
                {
                    m_Cost = new appUICommonClass.CommonLabel();
                    m_Cost.Initialize(obj);
                }

                // The luck icon is told the names of its background, max background, luck label,
                // max label, bonus and extra labels inside the Luck child.
                obj = NGUIUtil.FindChildAll(root, "Luck", true);
                if (obj != null)
                {
                    m_LuckIcon = new appUILuckIcon(obj, true);
                    if (m_LuckIcon != null)
                    {
                        m_LuckIcon.SetBack("LuckSpr");
                        m_LuckIcon.SetBackMax("LuckMaxSpr");
                        m_LuckIcon.SetLuckLabel("LuckLabel");
                        m_LuckIcon.SetLuckMax("LuckMax");
                        m_LuckIcon.SetBonusLuckLabel("BonusLuck");
                        m_LuckIcon.SetExtLuckLabel("ExtLuck");
                    }
                }

                m_BtnReset = NGUIUtil.FindChildComponentAll<UIButton>(
                    root,
                    "Btn_UnitComposeSelectReset",
                    true);

                // Plays the tweens of group TWEEN_LEVEL_MAX (3) forward once, at construction.
                UITweener[] tweens = root.GetComponentsInChildren<UITweener>(true);
                for (int i = 0; tweens != null && i < tweens.Length; i++)
                {
                    UITweener tween = tweens[i];
                    if (tween != null && tween.tweenGroup == TWEEN_LEVEL_MAX)
                    {
                        tween.PlayForward();
                    }
                }
            }
        }

        public appUICommonClass.CommonLabel empirical
        {
            get
            {
                return m_Empirical;
            }
        }

        public appUICommonClass.CommonLabel level
        {
            get
            {
                return m_Level;
            }
        }

        public appUICommonClass.CommonLabel cost
        {
            get
            {
                return m_Cost;
            }
        }

        public void SetEmpirical(int value)
        {
            if (m_Empirical != null)
            {
                m_Empirical.SetValue(value);
            }
        }

        /// <summary>
        /// Without param data only the level number shows. Otherwise the number shows below max
        /// level; at max level the Max marker shows, or MaxRainbow when all three extra stats have
        /// also reached their caps. Example: caps from 12345, 8000 and 5999 times 0.001, floored,
        /// are 12, 8 and 5, so extras of 12, 8 and 5 at max level show MaxRainbow.
        /// </summary>
        public void SetLevel(int value, appCharaParam.Data data, int extHp, int extAtk, int extSpd)
        {
            // パラメータサヴ.
            const bool isValid = true;

            if (data == null)
            {
                if (m_Level != null)
                {
                    m_Level.SetValue(value);
                    m_Level.Root.SetActive(true);
                }

                if (m_LvMax != null)
                {
                    m_LvMax.SetActive(false);
                }

                if (m_LvMaxWithTas != null)
                {
                    m_LvMaxWithTas.SetActive(false);
                }
                return;
            }

            bool isValueMax = (value >= data.GetLvMax());
            bool isHpMax = true;

            // A cap of 0 makes that stat count as not reached, since each test also requires the
            // cap to be above 0.
            int hpMax = Mathf.FloorToInt(data.GetExtLifeMax() * 0.001f);
            int atkMax = Mathf.FloorToInt(data.GetExtAtkMax() * 0.001f);
            int spdMax = Mathf.FloorToInt(data.GetExtSpdMax() * 0.001f);

            isHpMax &= extHp >= hpMax && hpMax > 0;
            isHpMax &= extAtk >= atkMax && atkMax > 0;
            isHpMax &= extSpd >= spdMax && spdMax > 0;

            if (m_Level != null)
            {
                m_Level.SetValue(value);
                m_Level.Root.SetActive(!isValueMax);
            }

            if (m_LvMax != null)
            {
                m_LvMax.SetActive(isValueMax && !isHpMax);
            }

            if (m_LvMaxWithTas != null)
            {
                m_LvMaxWithTas.SetActive(isValueMax && (isHpMax == isValid));
            }
        }

        public void SetCost(int value)
        {
            if (m_Cost != null)
            {
                m_Cost.SetValue(value);
            }
        }

        public void SetLuck(int luck, int bonus, int ext)
        {
            if (m_LuckIcon != null)
            {
                m_LuckIcon.SetLuckValue(luck, bonus, ext);
            }
        }

        /// <summary>
        /// Splits a total luck into base, bonus and extra using the rarity's cap. Example with cap
        /// 50 and bonus 5: a total of 65 gives 50, 5 and 10, and a total of 30 gives 30, 0 and 0,
        /// because the bonus is only granted once the cap is reached.
        /// </summary>
        public void SetLuck(appCharaParam.Data data, int totalLuck)
        {
            if (data == null)
            {
                return;
            }

            appRarityParam.Rarity rarity = appRarityParam.GetRarityParam(data.GetRarity());
            if (rarity != null)
            {
                int maxLuck = rarity.GetLuckMax();
                int luck = (totalLuck >= maxLuck) ? maxLuck : totalLuck;
                int bonusLuck = (luck >= maxLuck) ? rarity.GetBonusLuck() : 0;
                int extLuck = totalLuck - luck - bonusLuck;
                SetLuck(luck, bonusLuck, extLuck);
            }
        }

        /// <summary>
        /// The reset button is enabled only while something is picked; callers pass whether
        /// m_Selects is non-empty.
        /// </summary>
        public void SetButtonResetEnable(bool isEnable)
        {
            if (m_BtnReset != null)
            {
                m_BtnReset.isEnabled = isEnable;
            }
        }
    }

    /// <summary>
    /// Running sale summary: total price and the number of picked units.
    /// </summary>
    private class UISaleWindow
    {
        /// <summary>
        /// Shown as the denominator of the pick count, matching the cap of 10 that OnSelectSale
        /// applies.
        /// </summary>
        private const int POSSESS_MAX = 10;
        private UILabel m_Value = null;
        private UILabel m_Possess = null;
        private long m_CurrentValue = 0L;
        private int m_PossessCount = 0;
        private UIButton m_BtnReset = null;

        public UISaleWindow(GameObject root)
        {
            m_Value = NGUIUtil.FindChildComponentAll<UILabel>(root, "PriceTotalNumberLabel", true);
            m_Possess = NGUIUtil.FindChildComponentAll<UILabel>(root, "SelectNumberLabel", true);

            m_BtnReset = NGUIUtil.FindChildComponentAll<UIButton>(root, "Btn_UnitSaleSelectReset", true);

            SetValue(0L, 0);
        }

        /// <summary>
        /// Add and Sub change the price and the count together by one unit per call, so callers
        /// pair them with each pick and unpick.
        /// </summary>
        public void Add(long value)
        {
            SetValue(m_CurrentValue + value, m_PossessCount + 1);
        }

        public void Sub(long value)
        {
            SetValue(m_CurrentValue - value, m_PossessCount - 1);
        }

        /// <summary>
        /// Stores the values shown so later Add and Sub calls continue from them.
        /// </summary>
        public void SetValue(long value, int possess)
        {
            if (m_Value != null)
            {
                m_Value.text = value.ToString();
            }

            if (m_Possess != null)
            {
                m_Possess.text = possess.ToString() + "/" + POSSESS_MAX.ToString();
            }

            m_CurrentValue = value;
            m_PossessCount = possess;
        }

        public void Clear()
        {
            SetValue(0L, 0);
        }

        public void SetButtonResetEnable(bool isEnable)
        {
            if (m_BtnReset != null)
            {
                m_BtnReset.isEnabled = isEnable;
            }
        }
    }

    /// <summary>
    /// Large preview of the unit chosen for friend rental; CompornentSetup binds it to the current
    /// leader and OnFriendRental rebinds it on each tap.
    /// </summary>
    private class UIFriendUnitWindow
    {
        private appUICharaDataIcon m_Icon = null;

        public UIFriendUnitWindow(GameObject root)
        {
            m_Icon = new appUICharaDataIcon(
                root:       NGUIUtil.FindChildAll(root, "CurrnetCharaButton", true),
                iconType:   appUICharaDataIcon.IconType.LIST);
            if (m_Icon != null)
            {
                appUICharaIcon charaIcon = m_Icon.charaIcon;
                if (charaIcon != null)
                {
                    charaIcon.SetIconObjects("Chara", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow", string.Empty);
                }

                m_Icon.SetLuckObjects("Luck", "LuckSprite", "LuckMaxSprite", "LuckLabel", "LuckMax", "ExtLuck");
                m_Icon.SetLevelLabel("LvLabel");
                m_Icon.SetLvMaxObject("Max");
                m_Icon.SetLvMaxWithTas("MaxRainbow");
                m_Icon.SetHPLabel("HPLabel");
                m_Icon.SetAttackLabel("AttackLabel");
                m_Icon.SetSpeedLabel("SpeedLabel");
                m_Icon.SetRarityLabel("RarityLabel");
            }
        }

        /// <summary>
        /// Handlers dereference this directly, so the preview must exist whenever the rental mode
        /// runs.
        /// </summary>
        public appUICharaDataIcon Icon
        {
            get
            {
                return m_Icon;
            }
        }

        public void Update()
        {
            if (m_Icon != null)
            {
                m_Icon.Update();
            }
        }

        /// <summary>
        /// Without an icon it counts as set up.
        /// </summary>
        public bool IsIconSetuped()
        {
            if (m_Icon != null)
            {
                return m_Icon.isIconSetuped;
            }
            return true;
        }

        public void Release()
        {
            if (m_Icon != null)
            {
                m_Icon.Release();
            }
        }
    }

    /// <summary>
    /// Sort popup; its buttons are found by Btn_ plus each SORT name, and each carries its SORT
    /// index so OnSortSelect knows the choice.
    /// </summary>
    private class UISortWindow
    {
        /// <summary>
        /// Tween groups: 20 opens the popup, 21 closes it, 40 highlights the current sort button.
        /// </summary>
        private const int TWEEN_SORT_OPEN = 20;
        private const int TWEEN_SORT_CLOSE = 21;
        private const int TWEEN_SELECT = 40;
        private GameObject m_Root = null;
        private appUiOpenCloseController m_OpenClose = null;
        private UISortWindow.SortButton[] m_Buttons = null;

        /// <summary>
        /// The root is switched on while the buttons and their tweens are gathered, then off again;
        /// it stays hidden until Activate opens it.
        /// </summary>
        public UISortWindow(GameObject root, appHomeUnitListView.WindowType type)
        {
            m_Root = root;
            if (root != null)
            {
                root.SetActive(true);

                m_OpenClose = new appUiOpenCloseController();
                m_OpenClose.Initialize(root);

                // One slot per SORT value; a missing button leaves an empty SortButton in its
                // slot, which Activate then skips.
                m_Buttons = new UISortWindow.SortButton[(int)appHomeUnitListView.SORT.MAX];
                for (int idx = 0; idx < (int)appHomeUnitListView.SORT.MAX; idx++)
                {
                    SortButton button = new SortButton();
                    if (button != null)
                    {
                        GameObject buttonObj = NGUIUtil.FindChildAll(
                            root,
                            "Btn_" + ((appHomeUnitListView.SORT)idx).ToString(),
                            true);
                        if (buttonObj != null)
                        {
                            button.obj = buttonObj;
                            button.tweens = buttonObj.GetComponentsInChildren<UITweener>(true);

                            switch ((appHomeUnitListView.SORT)idx)
                            {
                                case appHomeUnitListView.SORT.LUCK:
                                case appHomeUnitListView.SORT.TAKE:
                                case appHomeUnitListView.SORT.LEVEL:
                                    // LUCK, TAKE and LEVEL buttons are hidden in the collection,
                                    // whose dummy units share fixed values for these.
                                    buttonObj.SetActive(type != appHomeUnitListView.WindowType.COLLECTION);
                                    break;
                            }
                        }
                    }
                    m_Buttons[idx] = button;
                }

                root.SetActive(false);
            }
        }

        /// <summary>
        /// Both state checks report true without a controller, so nothing waiting on them blocks.
        /// </summary>
        public bool IsOpened
        {
            get
            {
                if (m_OpenClose == null)
                {
                    return true;
                }
                return m_OpenClose.IsOpened;
            }
        }

        public bool IsClosed
        {
            get
            {
                if (m_OpenClose == null)
                {
                    return true;
                }
                return m_OpenClose.IsClosed;
            }
        }

        /// <summary>
        /// Opens with tween group 20, then replays the highlight tweens of the button at the
        /// current sort index from the start while other buttons' highlight tweens are sampled at 0
        /// and disabled, so only the active sort looks selected.
        /// </summary>
        public void Activate(appHomeUnitListView.SORT type)
        {
            if (m_Root != null)
            {
                m_Root.SetActive(true);
                m_OpenClose.Open(TWEEN_SORT_OPEN);
            }

            for (int i = 0; m_Buttons != null && i < m_Buttons.Length; i++)
            {
                UISortWindow.SortButton button = m_Buttons[i];
                if (button == null)
                {
                    continue;
                }

                if (button.tweens == null)
                {
                    continue;
                }

                UITweener[] tweens = System.Array.FindAll<UITweener>(
                    button.tweens,
                    (UITweener o) =>
                    {
                        return o.tweenGroup == TWEEN_SELECT;
                    });

                if (tweens != null)
                {
                    foreach(UITweener tween in tweens)
                    {
                        if ((int)type == i)
                        {
                            tween.ResetToBeginning();
                            tween.PlayForward();
                        }
                        else
                        {
                            tween.ResetToBeginning();
                            tween.Sample(0, false);
                            tween.enabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes with group 21 only while the controller reports open, so a second close press
        /// does nothing.
        /// </summary>
        public void Deactivate()
        {
            if (m_Root != null
             && m_OpenClose != null && m_OpenClose.IsOpen)
            {
                m_OpenClose.Close(TWEEN_SORT_CLOSE);
            }
        }

        /// <summary>
        /// A sort button's object and every tween under it, gathered once at construction.
        /// </summary>
        private class SortButton
        {
            public GameObject obj;
            public UITweener[] tweens;
        }
    }

    /// <summary>
    /// Filter popup with three panes, attribute, weapon and job; each Open method shows one pane,
    /// hides the other two and then opens the popup.
    /// </summary>
    private class UIFilterWindow
    {
        /// <summary>
        /// Tween groups 30 and 31 open and close the popup.
        /// </summary>
        private const int TWEEN_FILTER_OPEN = 30;
        private const int TWEEN_FILTER_CLOSE = 31;
        private GameObject m_Root = null;
        private appUiOpenCloseController m_OpenClose = null;
        private appHomeUnitListView.UIAttributeFilter m_Attribute = null;
        private appHomeUnitListView.UIWeaponFilter m_Weapon = null;
        private appHomeUnitListView.UIJobFilter m_Job = null;

        /// <summary>
        /// The root is switched on while the panes are built, then off again until a pane is
        /// opened.
        /// </summary>
        public UIFilterWindow(GameObject root)
        {
            m_Root = root;
            if (root != null)
            {
                root.SetActive(true);

                m_OpenClose = new appUiOpenCloseController();
                m_OpenClose.Initialize(root);

                m_Attribute = new appHomeUnitListView.UIAttributeFilter(NGUIUtil.FindChildAll(root, "Attribute", true));
                m_Weapon    = new appHomeUnitListView.UIWeaponFilter(NGUIUtil.FindChildAll(root, "Weapon", true));
                m_Job       = new appHomeUnitListView.UIJobFilter(NGUIUtil.FindChildAll(root, "Job", true));

                root.SetActive(false);
            }
        }

        public bool IsOpened
        {
            get
            {
                if (m_OpenClose == null)
                {
                    return true;
                }
                return m_OpenClose.IsOpened;
            }
        }

        public bool IsClosed
        {
            get
            {
                if (m_OpenClose == null)
                {
                    return true;
                }
                return m_OpenClose.IsClosed;
            }
        }

        public appHomeUnitListView.UIAttributeFilter Attribute
        {
            get
            {
                return m_Attribute;
            }
        }

        public appHomeUnitListView.UIWeaponFilter Weapon
        {
            get
            {
                return m_Weapon;
            }
        }

        public appHomeUnitListView.UIJobFilter Job
        {
            get
            {
                return m_Job;
            }
        }

        public FilterItem[] Attributes
        {
            get
            {
                return (m_Attribute != null) ? m_Attribute.Items : null;
            }
        }

        public FilterItem[] Weapons
        {
            get
            {
                return (m_Weapon != null) ? m_Weapon.Items : null;
            }
        }

        public FilterItem[] Jobs
        {
            get
            {
                return (m_Job != null) ? m_Job.Items : null;
            }
        }

        public FilterItem AttributeAll
        {
            get
            {
                return (m_Attribute != null) ? m_Attribute.All : null;
            }
        }

        public FilterItem WeaponAll
        {
            get
            {
                return (m_Weapon != null) ? m_Weapon.All : null;
            }
        }

        /// <summary>
        /// Activates the root only if it is inactive, so activation alone does not restart an
        /// animation, then passes group 30 or 31 to the controller's Open; closing also goes
        /// through Open with the close group.
        /// </summary>
        public void SetActive(bool isActive)
        {
            if (m_Root != null)
            {
                // アクティブ状態にするだけでアニメーションが起動しないようにする.
                if (!m_Root.activeSelf)
                {
                    m_Root.SetActive(isActive);
                }

                int tweenGroup = isActive ? TWEEN_FILTER_OPEN : TWEEN_FILTER_CLOSE;
                m_OpenClose.Open(tweenGroup);
            }
        }

        public void Open()
        {
            if (m_OpenClose != null)
            {
                m_OpenClose.Open(TWEEN_FILTER_OPEN);
            }
        }

        /// <summary>
        /// Shows the attribute pane only, then opens the popup with group 30.
        /// </summary>
        public void OpenAttribute()
        {
            if (m_Attribute != null)
            {
                m_Attribute.SetActive(true);
            }

            if (m_Weapon != null)
            {
                m_Weapon.SetActive(false);
            }

            if (m_Job != null)
            {
                m_Job.SetActive(false);
            }

            SetActive(true);
        }

        public void OpenWeapon()
        {
            if (m_Attribute != null)
            {
                m_Attribute.SetActive(false);
            }

            if (m_Weapon != null)
            {
                m_Weapon.SetActive(true);
            }

            if (m_Job != null)
            {
                m_Job.SetActive(false);
            }

            SetActive(true);
        }

        public void OpenJob()
        {
            if (m_Attribute != null)
            {
                m_Attribute.SetActive(false);
            }

            if (m_Weapon != null)
            {
                m_Weapon.SetActive(false);
            }

            if (m_Job != null)
            {
                m_Job.SetActive(true);
            }

            SetActive(true);
        }

        public void Close()
        {
            if (m_OpenClose != null)
            {
                m_OpenClose.Close(TWEEN_FILTER_CLOSE);
            }
        }
    }

    /// <summary>
    /// One checkbox. Its checked state is whether the Check child is active, and Type is the enum
    /// value it stands for, as an int.
    /// </summary>
    private class FilterItem
    {
        GameObject m_Root = null;
        GameObject m_Check = null;
        int m_Type = -1;

        public FilterItem(GameObject root, int type)
        {
            m_Root      = root;
            m_Check     = NGUIUtil.FindChildAll(root, "Check", true);
            m_Type      = type;
        }

        public GameObject Root
        {
            get
            {
                return m_Root;
            }
        }

        /// <summary>
        /// False without a root object.
        /// </summary>
        public bool IsActive
        {
            get
            {
                if (m_Root == null)
                {
                    return false;
                }
                return m_Root.activeSelf;
            }
        }

        /// <summary>
        /// False without a Check child, so an item lacking one reads as unchecked.
        /// </summary>
        public bool IsCheck
        {
            get
            {
                if (m_Check == null)
                {
                    return false;
                }
                return m_Check.activeSelf;
            }
        }

        public int Type
        {
            get
            {
                return m_Type;
            }
        }

        public void Check()
        {
            if (m_Check != null)
            {
                m_Check.SetActive(true);
            }
        }

        public void UnCheck()
        {
            if (m_Check != null)
            {
                m_Check.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Base of the three filter panes: an optional All item and one item per value; All is kept
    /// apart from the items array.
    /// </summary>
    private class UIFilterItems
    {
        protected GameObject m_Root = null;
        protected appHomeUnitListView.FilterItem m_All = null;
        protected appHomeUnitListView.FilterItem[] m_Items = new appHomeUnitListView.FilterItem[0];

        public UIFilterItems(GameObject root)
        {
            m_Root = root;
        }

        public appHomeUnitListView.FilterItem All
        {
            get
            {
                return m_All;
            }
        }

        public appHomeUnitListView.FilterItem[] Items
        {
            get
            {
                return m_Items;
            }
        }

        public void SetActive(bool isActive)
        {
            if (m_Root != null)
            {
                m_Root.SetActive(isActive);
            }
        }

        /// <summary>
        /// Toggles the item with that type and returns its new state. When no item has the type it
        /// returns false, which callers treat like an uncheck.
        /// </summary>
        public bool Check(int type)
        {
            if (m_Items == null)
            {
                return false;
            }

            appHomeUnitListView.FilterItem item = Array.Find<appHomeUnitListView.FilterItem>(
                m_Items,
                (appHomeUnitListView.FilterItem o) => { return (o.Type == type); });

            if (item != null)
            {
                return SetCheckFilterItem(item, !item.IsCheck);
            }

            return false;
        }

        /// <summary>
        /// Sets the state instead of toggling; SetupButton uses it to push the active filter back
        /// into the checkboxes.
        /// </summary>
        public bool Check(int type, bool isCheck)
        {
            if (m_Items == null)
            {
                return false;
            }

            appHomeUnitListView.FilterItem item = System.Array.Find<appHomeUnitListView.FilterItem>(
                m_Items,
                (appHomeUnitListView.FilterItem o) => { return (o.Type == type); });

            if (item != null)
            {
                return SetCheckFilterItem(item, isCheck);
            }

            return false;
        }

        /// <summary>
        /// Returns the state that was set, so a successful check reads true and an uncheck false.
        /// </summary>
        private bool SetCheckFilterItem(appHomeUnitListView.FilterItem item, bool isCheck)
        {
            if (item == null)
            {
                return false;
            }

            if (isCheck)
            {
                item.Check();
            }
            else
            {
                item.UnCheck();
            }

            return isCheck;
        }

        /// <summary>
        /// 全てにチェックが入っているか.
        /// </summary>
        /// <returns>全てにチェックが入っているか.</returns>
        public bool IsCheckAll()
        {
            // True for an empty array, since nothing is unchecked; the All item is not part of the
            // test.
            if (m_Items == null)
            {
                return false;
            }

            bool isCheckAll = true;
            foreach (appHomeUnitListView.FilterItem item in m_Items)
            {
                isCheckAll &= item.IsCheck;
            }
            return isCheckAll;
        }
    }

    /// <summary>
    /// Builds items for attribute values 0 up to AttrType.ALL minus one from CheckBox_Attribute_
    /// children, skipping values whose child is missing. The All item takes AttrType.ALL as its
    /// type.
    /// </summary>
    private class UIAttributeFilter : UIFilterItems
    {
        public UIAttributeFilter(GameObject root) : base(root)
        {
            List<appHomeUnitListView.FilterItem> items = new List<appHomeUnitListView.FilterItem>();
            if (root != null)
            {
                string header = "CheckBox_Attribute_";
                m_All = new appHomeUnitListView.FilterItem(NGUIUtil.FindChildAll(root, header + "ALL", true), (int)appCommonParam.AttrType.ALL);
                for (int i = 0; i < (int)appCommonParam.AttrType.ALL; i++)
                {
                    GameObject obj = NGUIUtil.FindChildAll(root, header + ((appCommonParam.AttrType)i).ToString(), true);
                    if (obj != null)
                    {
                        appHomeUnitListView.FilterItem item = new appHomeUnitListView.FilterItem(obj, i);
                        if (item != null)
                        {
                            items.Add(item);
                        }
                    }
                }

                m_Items = items.ToArray();
            }
        }
    }

    /// <summary>
    /// Builds items for weapon values 0 up to WeaponType.MAX minus one from CheckBox_Weapon_
    /// children; the All item takes WeaponType.MAX as its type.
    /// </summary>
    private class UIWeaponFilter : UIFilterItems
    {
        public UIWeaponFilter(GameObject root) : base(root)
        {
            List<appHomeUnitListView.FilterItem> items = new List<appHomeUnitListView.FilterItem>();
            if (root != null)
            {
                string header = "CheckBox_Weapon_";
                m_All = new appHomeUnitListView.FilterItem(NGUIUtil.FindChildAll(root, header + "ALL", true), (int)appCommonParam.WeaponType.MAX);
                for (int i = 0; i < (int)appCommonParam.WeaponType.MAX; i++)
                {
                    GameObject obj = NGUIUtil.FindChildAll(root, header + ((appCommonParam.WeaponType)i).ToString(), true);
                    if (obj != null)
                    {
                        appHomeUnitListView.FilterItem item = new appHomeUnitListView.FilterItem(obj, i);
                        if (item != null)
                        {
                            items.Add(item);
                        }
                    }
                }

                m_Items = items.ToArray();
            }
        }
    }

    /// <summary>
    /// Job items are built later in Initialize, because which jobs are shown depends on the units
    /// passed in.
    /// </summary>
    private class UIJobFilter : UIFilterItems
    {
        public UIJobFilter(GameObject root) : base(root)
        {
        }

        /// <summary>
        /// Collects the jobs of the given units, shows checkboxes only for those jobs, checks the
        /// ones in enableList, orders the items by job value in both the array and the sibling
        /// order, and repositions the grids under the pane. Returns the collected jobs, or null
        /// without a root; Refresh stores the result in m_EnableJobs.
        /// </summary>
        public List<appCommonParam.JobType> Initialize(
                appNetworkElement.DataChara[] charas,
                List<appCommonParam.JobType> enableList,
                bool isCollection)
        {
            if (m_Root == null)
            {
                return null;
            }

            List<appCommonParam.JobType> validList = new List<appCommonParam.JobType>();
            // リスト、図鑑限定で、HASキャラと未取得キャラがいない場合、
            // ジョブフィルターを表示しない.
            for (int i = 0; charas != null && i < charas.Length; i++)
            {
                appNetworkElement.DataChara chara = charas[i];
                if (chara.param == null)
                {
                    continue;
                }
                // Units without param data contribute no job.
                appCharaParam.Data data = chara.param.root as appCharaParam.Data;
                if (data == null)
                {
                    continue;
                }

                // 図鑑.
                if (isCollection)
                {
                    // In the collection a unit's job only counts when the player's collection
                    // record holds it with a state other than NONE.
                    long id = data.GetIdToLong();
                    Dictionary<long, appNetworkElement.DataCharaCollection> dict = appPlayerPrefs.collectionDataDict;
                    if (dict == null)
                    {
                        continue;
                    }
                    if (!dict.ContainsKey(id))
                    {
                        continue;
                    }
                    if (dict[id].state == appNetworkElement.DataCharaCollection.Status.NONE)
                    {
                        // 未取得キャラ.
                        continue;
                    }
                }

                appCommonParam.JobType newValue = data.GetJobType();
                if (!validList.Contains(newValue))
                {
                    validList.Add(newValue);
                }
            }

            List<appHomeUnitListView.FilterItem> items = new List<appHomeUnitListView.FilterItem>();
            if (m_Root != null)
            {
                string header = "CheckBox_Job_";
                for (int i = 0; i < (int)appCommonParam.JobType.MAX; i++)
                {
                    GameObject obj = NGUIUtil.FindChildAll(m_Root, header + ((appCommonParam.JobType)i).ToString(), true);
                    if (obj != null)
                    {
                        // 無効なジョブはフィルターを無効化する.
                        if (validList.Contains((appCommonParam.JobType)i))
                        {
                            // A job checkbox is shown only when some counted unit has that job,
                            // and hidden otherwise, so it cannot be ticked.
                            obj.SetActive(true);

                            appHomeUnitListView.FilterItem item = new appHomeUnitListView.FilterItem(obj, i);

                            if (item != null)
                            {
                                if (enableList != null && enableList.Contains((appCommonParam.JobType)i))
                                {
                                    item.Check();
                                }
                                else
                                {
                                    item.UnCheck();
                                }

                                items.Add(item);
                            }
                        }
                        else
                        {
                            obj.SetActive(false);
                        }
                    }
                }

                // ソートしない場合、アイコン内での描画順序がランダムになるので、ソートをかける.
                items.Sort(
                    (appHomeUnitListView.FilterItem a, appHomeUnitListView.FilterItem b) =>
                    {
                        return a.Type.CompareTo(b.Type);
                    });

                // Sibling order follows the sorted job values so the grid lays the checkboxes out
                // by job value.
                for (int i = 0; i < items.Count; i++)
                {
                    Transform trans = (items[i].Root != null) ? items[i].Root.transform : null;
                    if (trans == null)
                    {
                        continue;
                    }
                    trans.SetSiblingIndex(i);
                }

                m_Items = items.ToArray();
            }

            UIGrid[] grids = m_Root.GetComponentsInChildren<UIGrid>();
            for (int i = 0; grids != null && i < grids.Length; i++)
            {
                grids[i].Reposition();
            }

            return validList;
        }
    }

    /// <summary>
    /// Kinds of category a DataCategory can come from; NONE is the single ungrouped category.
    /// </summary>
    public enum Category
    {
        NONE,
        ATTRIBUTE,
        RARITY,
        SPECIES,
        ABILITY,
        LEADER_SKILL,
        MAX,
    }

    /// <summary>
    /// Bit flags combined into m_Filter. NONE is 1 &gt;&gt; 1 = 0, ABLE_EVOLVE 1, RARITY 2,
    /// ATTRIBUTE 4, WEAPON 8 and JOB 16; MAX fills the low 16 bits.
    /// </summary>
    public enum FILTER
    {
        NONE            = 0x00000001 >> 1,
        ABLE_EVOLVE     = 0x00000001 >> 0,
        RARITY          = 0x00000001 << 1,
        ATTRIBUTE       = 0x00000001 << 2,
        WEAPON          = 0x00000001 << 3,
        JOB             = 0x00000001 << 4,
        MAX             = 0x0000FFFF,
    }

    /// <summary>
    /// Order fixes each sort's int, which is the type value sent by its button; Btn_ plus the name
    /// is that button's object name in SortWindow.
    /// </summary>
    public enum SORT
    {
        ATTRIBUTE,
        HP,
        ATTACK,
        SPEED,
        LUCK,
        TAKE,
        LEVEL,
        NUMBER,
        RARITY,
        SPECIES,
        ABILITY,
        LEADER_SKILL,
        MAX
    }

    /// <summary>
    /// Event ids registered in Initialize; MAX sizes the event table.
    /// </summary>
    private enum TouchEvent
    {
        RETURN,
        SELECT_ORGANIZE,
        SELECT_COMPOSITE,
        SELECT_EVOLVE,
        SELECT_MATERIAL,
        RESET_MATERIAL,
        DECISION_MATERIAL,
        SELECT_SALE,
        RESET_SALE,
        DECISION_SALE,
        SELECT_RENTAL,
        DECISION_RENTAL,
        SHOW_STATUS,
        SORT_OPEN,
        SORT_SELECT,
        SORT_CLOSE,
        FILTER_OPEN,
        FILTER_ATTRIBUTE_ALL,
        FILTER_ATTRIBUTE,
        FILTER_WEAPON_ALL,
        FILTER_WEAPON,
        FILTER_JOB_ALL,
        FILTER_JOB_ALL_CLAER,
        FILTER_JOB,
        FILTER_DECISION,
        FILTER_CLOSE,
        MAX
    }

    /// <summary>
    /// Also indexes WINDOW_KEYS, so the enum and that array must keep the same order and length.
    /// </summary>
    public enum WindowType
    {
        ORGANIZE,
        COMPOSITE,
        SELECT_EVOLVE,
        SELECT_MATERIAL,
        SALE,
        FRIEND_RENTAL,
        LIST,
        COLLECTION,
        MAX
    }

    private static readonly string PREFAB_NAME = "Prefabs/UI/Unit/Panel_UnitList.prefab";
    /// <summary>
    /// Background window key for each WindowType, in enum order. Only SELECT_MATERIAL, SALE and
    /// FRIEND_RENTAL name one; ActivateWindow and ObjectsInitialize look it up by m_Type.
    /// </summary>
    private static readonly string[] WINDOW_KEYS =
    {
        string.Empty,
        string.Empty,
        string.Empty,
        "UnitComposeSelect",
        "UnitSaleSelect",
        "UnitFriendRental",
        string.Empty,
        string.Empty
    };
    /// <summary>
    /// Static, so it outlives each view instance and carries settings from one opening to the next
    /// for as long as the process runs.
    /// </summary>
    private static RegistData m_RegistDatas = new RegistData();
    /// <summary>
    /// Member ids of every own deck, gathered in CompornentSetup; lock-check windows grey these
    /// units and refuse them as materials or sale picks.
    /// </summary>
    private List<long> m_InDeckIds = new List<long>();

    /// <summary>
    /// The deck comes from the quest deck in deckData when the deck is in history or DeckIndex is
    /// negative, otherwise from ownDecks. OnDecision_Organize writes back by the same test, so both
    /// must agree.
    /// </summary>
    public appHomeUnitListView(string id, appHomeUnitListView.WindowType type) : base(id)
    {
        this.m_Type = type;
        m_Deck = (appHomeParams.Instance.IsDeckInHistory
               || (appHomeParams.Instance.DeckIndex < 0))
               ? appPlayerPrefs.deckData.GetDeck(appHomeParams.Instance.QuestId).Copy()
               : appPlayerPrefs.ownDecks[appHomeParams.Instance.DeckIndex].Copy();
        m_SelectIdInDeck = appHomeParams.Instance.SelectIdInDeck;
        m_SelectIdxInDeck = appHomeParams.Instance.SelectIdxInDeck;
        m_Selects.AddRange(appHomeParams.Instance.Materials);
        m_BuddyData = appHomeParams.Instance.BuddyData;
    }

    /// <summary>
    /// Modes in which locked, in-deck, base and rental units are marked and cannot be picked:
    /// composite base, materials and sale.
    /// </summary>
    private bool IsLockCheckWindow
    {
        get
        {
            return (m_Type == appHomeUnitListView.WindowType.COMPOSITE)
                || (m_Type == appHomeUnitListView.WindowType.SELECT_MATERIAL)
                || (m_Type == appHomeUnitListView.WindowType.SALE);
        }
    }

    protected override NGUIWindowBase ActivateWindow()
    {
        // Modes whose key is empty pass an empty key to Window.Activate.
        return Window.Activate(WINDOW_KEYS[(int)m_Type]);
    }

    public override void Initialize(sysViewController controller)
    {
        base.Initialize(controller);

        // Every handler is registered in group 0. RESET_MATERIAL and RESET_SALE share OnReset,
        // which branches on m_Type.
        touchEvent.Initialize((int)TouchEvent.MAX);

        touchEvent.SetProcess(0, TouchEvent.RETURN,                 OnTouchClose);
        touchEvent.SetProcess(0, TouchEvent.SELECT_ORGANIZE,        OnSelectOrganize);
        touchEvent.SetProcess(0, TouchEvent.SELECT_COMPOSITE,       OnSelectComposite);
        touchEvent.SetProcess(0, TouchEvent.SELECT_EVOLVE,          OnSelectEvolve);
        touchEvent.SetProcess(0, TouchEvent.SELECT_MATERIAL,        OnSelectMaterial);
        touchEvent.SetProcess(0, TouchEvent.RESET_MATERIAL,         OnReset);
        touchEvent.SetProcess(0, TouchEvent.DECISION_MATERIAL,      OnDecision_Material);
        touchEvent.SetProcess(0, TouchEvent.SELECT_SALE,            OnSelectSale);
        touchEvent.SetProcess(0, TouchEvent.RESET_SALE,             OnReset);
        touchEvent.SetProcess(0, TouchEvent.DECISION_SALE,          OnDecision_Sale);
        touchEvent.SetProcess(0, TouchEvent.SELECT_RENTAL,          OnFriendRental);
        touchEvent.SetProcess(0, TouchEvent.DECISION_RENTAL,        OnDecision_FriendRental);
        touchEvent.SetProcess(0, TouchEvent.SHOW_STATUS,            OnUnitStatus);
        touchEvent.SetProcess(0, TouchEvent.SORT_OPEN,              OnSortOpen);
        touchEvent.SetProcess(0, TouchEvent.SORT_SELECT,            OnSortSelect);
        touchEvent.SetProcess(0, TouchEvent.SORT_CLOSE,             OnSortClose);
        touchEvent.SetProcess(0, TouchEvent.FILTER_OPEN,            OnFilterOpen);
        touchEvent.SetProcess(0, TouchEvent.FILTER_ATTRIBUTE_ALL,   OnFilterAttributeAll);
        touchEvent.SetProcess(0, TouchEvent.FILTER_ATTRIBUTE,       OnFilterAttribute);
        touchEvent.SetProcess(0, TouchEvent.FILTER_WEAPON_ALL,      OnFilterWeaponAll);
        touchEvent.SetProcess(0, TouchEvent.FILTER_WEAPON,          OnFilterWeapon);
        touchEvent.SetProcess(0, TouchEvent.FILTER_JOB_ALL,         OnFilterJobAll);
        touchEvent.SetProcess(0, TouchEvent.FILTER_JOB_ALL_CLAER,   OnFilterJobAllClear);
        touchEvent.SetProcess(0, TouchEvent.FILTER_JOB,             OnFilterJob);
        touchEvent.SetProcess(0, TouchEvent.FILTER_DECISION,        OnFilterDecision);
        touchEvent.SetProcess(0, TouchEvent.FILTER_CLOSE,           OnFilterClose);
    }

    /// <summary>
    /// Builds everything after the prefab has loaded. The order matters: the UI wrapper must exist
    /// before checkbox states are read, CreateClone must run before CompornentSetup wraps the
    /// clones, BindEvents needs the cloned buttons, and the job list needs the fetched units.
    /// </summary>
    private void SetupButton()
    {
        m_UI = new UIUnitList(m_BtnContainer.RootObject, m_Type);

        // Restores the last saved mask, sort and icon type.
        m_Filter = m_RegistDatas.filter;
        m_SortType = m_RegistDatas.sortType;
        m_IconType = m_RegistDatas.iconType;

        switch (m_Type)
        {
            case WindowType.SELECT_EVOLVE:
                AddFilter(FILTER.ABLE_EVOLVE);
                break;

            // The collection always starts sorted by number with number display, and drops any
            // saved filter arrays, so its filters come from the checkbox states.
            case WindowType.COLLECTION:
                m_SortType = SORT.NUMBER;
                m_IconType = appUICharaDataIcon.DispType.NUMBER;
                m_RegistDatas.attributeFilter = null;
                m_RegistDatas.weaponFilter = null;
                m_RegistDatas.jobFilter = null;
                break;
        }

        // Whatever mask was restored, the list starts with exactly the attribute, weapon and job
        // bits, 4 | 8 | 16 = 28; Refresh adds ABLE_EVOLVE again for the evolve selector.
        ClearFilter();
        AddFilter(FILTER.ATTRIBUTE);
        AddFilter(FILTER.WEAPON);
        AddFilter(FILTER.JOB);

        // 各フィルター属性配列のセットアップ.
        m_AttributeFilter.Clear();
        // With no saved array, the attribute filter is whatever the prefab's checkboxes have
        // ticked.
        if (m_RegistDatas.attributeFilter == null)
        {
            FilterItem[] attributes = m_UI.Filter.Attributes;
            foreach (FilterItem item in attributes)
            {
                if (item.IsCheck)
                {
                    m_AttributeFilter.Add((appCommonParam.AttrType)item.Type);
                }
            }
        }
        else
        {
            m_AttributeFilter.AddRange(m_RegistDatas.attributeFilter);
        }

        m_WeaponFilter.Clear();
        if (m_RegistDatas.weaponFilter == null)
        {
            FilterItem[] weapons = m_UI.Filter.Weapons;
            foreach (FilterItem item in weapons)
            {
                if (item.IsCheck)
                {
                    m_WeaponFilter.Add((appCommonParam.WeaponType)item.Type);
                }
            }
        }
        else
        {
            m_WeaponFilter.AddRange(m_RegistDatas.weaponFilter);
        }

        bool isRegistedAllJob = false;
        m_JobFilter.Clear();
        // A saved job list is used only when it did not cover every enabled job; otherwise the job
        // filter is rebuilt further down from every valid job.
        if (m_RegistDatas.jobFilter != null && !m_RegistDatas.isRegistJobFilterAll)
        {
            m_JobFilter.AddRange(m_RegistDatas.jobFilter);
            isRegistedAllJob = true;
        }

        // First data pass: fetch, group by sort, filter and sort, giving the categories
        // CompornentSetup caches.
        appNetworkElement.DataChara[] charas = GetCharaDatas(m_Type, IsCollectionFromParam());
        DataCategory[] categories = GetCategoryDatas(charas, m_SortType);
        categories = Filter(categories, m_Filter, m_Type == WindowType.COLLECTION);
        Sort(ref categories, m_SortType);

        // Runs before any icon is wrapped, so at this point it only reaches the friend rental
        // preview; CompornentSetup applies the type again once the pool exists.
        SetIconsType(m_IconType);

        CreateClone();
        CompornentSetup(charas, categories);

        // NGUIボタンにイベントをバインド.
        ObjectsInitialize(m_BtnContainer.RootObject, GetCharas(categories));
        // Binding happens after ObjectsInitialize so that material mode has already filled its
        // summary.
        BindEvents();

        // Gathers each distinct job among all fetched units, before any filter, into m_ValidJobs.
        if (charas != null)
        {
            m_ValidJobs.Clear();
            for (int i = 0; i < charas.Length; i++)
            {
                appNetworkElement.DataChara chara = charas[i];

                if (chara.param == null)
                {
                    continue;
                }

                appCharaParam.Data data = chara.param.root as appCharaParam.Data;
                if (data == null)
                {
                    continue;
                }

                appCommonParam.JobType newValue = data.GetJobType();
                if (!m_ValidJobs.Contains(newValue))
                {
                    m_ValidJobs.Add(newValue);
                }
            }
        }

        // ジョブフィルターがすでに登録されているならスルー、登録されていないならすべてフィルターをセットする.
        if (m_JobFilter.Count <= 0 && !isRegistedAllJob)
        {
            // Default job filter: every valid job.
            m_JobFilter.AddRange(m_ValidJobs.ToArray());
        }

        // フィルターのセットアップ.
        bool isAllChecked = true;
        // Pushes the active filter lists back into the checkboxes so the popup opens matching the
        // filter in force. An unchecked NONE attribute does not count against the all-checked
        // state.
        appHomeUnitListView.UIAttributeFilter attribute = m_UI.Filter.Attribute;
        if (attribute != null)
        {
            for (int i = 0; i < (int)appCommonParam.AttrType.ALL; i++)
            {
                bool isChecked = false;
                foreach (appCommonParam.AttrType filter in m_AttributeFilter)
                {
                    if (i == (int)filter)
                    {
                        isChecked = true;
                        break;
                    }
                }
                attribute.Check(i, isChecked);

                // 属性なしは無視する.
                if (!isChecked && i != (int)appCommonParam.AttrType.NONE)
                {
                    isAllChecked = false;
                }
            }

            // 全てチェック.
            if (!isAllChecked)
            {
                FilterItem item = attribute.All;
                if (item != null)
                {
                    if (isAllChecked)
                    {
                        item.Check();
                    }
                    else
                    {
                        item.UnCheck();
                    }
                }
            }
        }

        isAllChecked = true;
        appHomeUnitListView.UIWeaponFilter weapon = m_UI.Filter.Weapon;
        for (int i = 0; i < (int)appCommonParam.WeaponType.MAX; i++)
        {
            bool isChecked = false;
            foreach (appCommonParam.WeaponType filter in m_WeaponFilter)
            {
                if (i == (int)filter)
                {
                    isChecked = true;
                    break;
                }
            }
            // Each weapon checkbox is set from the weapon filter list.
            weapon.Check(i, isChecked);

            // 弱武器は無視する.
            bool ignoreCheckCheckFlag = true;
            // Unchecked SLASHING, BREAKER, SHOOT and the last weapon value do not count against
            // the all-checked state.
            ignoreCheckCheckFlag &= !isChecked;
            ignoreCheckCheckFlag &= (i != (int)appCommonParam.WeaponType.SLASHING);
            ignoreCheckCheckFlag &= (i != (int)appCommonParam.WeaponType.BREAKER);
            ignoreCheckCheckFlag &= (i != (int)appCommonParam.WeaponType.SHOOT);
            ignoreCheckCheckFlag &= (i != (int)appCommonParam.WeaponType.MAX - 1);
            if (ignoreCheckCheckFlag)
            { 
                isAllChecked = false;
            }
        }

        if (!isAllChecked)
        {
            FilterItem item = weapon.All;
            if (isAllChecked)
            {
                item.Check();
            }
            else
            {
                item.UnCheck();
            }
        }

        appHomeUnitListView.UIJobFilter job = m_UI.Filter.Job;
        for (int i = 0; i < (int)appCommonParam.JobType.MAX; i++)
        {
            bool isChecked = false;
            foreach (appCommonParam.JobType filter in m_JobFilter)
            {
                if (i == (int)filter)
                {
                    isChecked = true;
                    break;
                }
            }
            // Job checkboxes are set from the job filter; Refresh rebuilds them again from the
            // units right after.
            job.Check(i, isChecked);
        }

        // Second data pass that also rebuilds the job checkboxes and returns lost icons to the
        // pool, but does not lay out; layout waits for StateOpen_Begin.
        Refresh(isUpdate: false, isDisableAll: false);
    }

    /// <summary>
    /// Clones the character button template up to ICON_MAX (70) and picks the scroll bar for the
    /// mode.
    /// </summary>
    private void CreateClone()
    {
        // 非表示用の空オブジェクトを探しておく.
        m_DisableRoot = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "DisableRoot", true);

        GameObject baseIcons = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "CharaButton", true);
        if (baseIcons != null)
        {
            // 複製の起点になるアイコンを非表示化しておく.
            if (m_DisableRoot != null)
            {
                // The template is moved into UnitListGrid and hidden, and DisableRoot is
                // deactivated so anything parked under it stays hidden.
                m_DisableRoot.SetActive(false);

                GameObject unitListGrid = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "UnitListGrid", true);
                if (unitListGrid != null)
                {
                    baseIcons.transform.parent = unitListGrid.transform;
                }

                baseIcons.SetActive(false);
            }

            //----------------------------------------------------
            // 指定オブジェクトを上限まで複製します.
            //----------------------------------------------------
            GameObject[] clones = appUIUtil.DuplicateObject(baseIcons, ICON_MAX);
            // Clones are named Btn_Chara001 upward and placed beside the template in its parent;
            // CompornentSetup finds them again by these names.
            if (clones != null)
            {
                for (int i = 0; i < clones.Length; i++)
                {
                    // objectname.
                    clones[i].name = "Btn_Chara" + (i + 1).ToString("000");
                    clones[i].transform.parent = baseIcons.transform.parent;
                    clones[i].transform.localPosition = Vector3.zero;
                    clones[i].transform.localScale = Vector3.one;
                    clones[i].transform.localRotation = Quaternion.identity;

                    UIButton button = clones[i].GetComponent<UIButton>();
                    if (button != null)
                    {
                        // Every clone joins m_CharButtons, but the first one is not passed to
                        // AddButton.
                        if (i != 0)
                        {
                            m_BtnContainer.AddButton(button);
                        }
                        m_CharButtons.Add(button);
                    }
                }
            }
        }

        //===================================================
        // スクロールバーの設定.
        //===================================================
        m_Panel = NGUIUtil.FindChildComponentAll<UIPanel>(
            m_BtnContainer.RootObject,
            "Scroll View",
            true);

        // Material, rental and sale modes use the short scroll bar and hide the long one; every
        // other mode does the reverse.
        GameObject scrollViewObj = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Scroll View", true);
        if (scrollViewObj != null)
        {
            UIScrollView scroll = scrollViewObj.GetComponent<UIScrollView>();
            if (scroll != null)
            {
                UIScrollBar scrollShort = null;
                scrollViewObj = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "ScrollBarShort", true);
                if (scrollViewObj != null)
                {
                    scrollShort = scrollViewObj.GetComponent<UIScrollBar>();
                }

                UIScrollBar scrollLong = null;
                scrollViewObj = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "ScrollBarLong", true);
                if (scrollViewObj != null)
                {
                    scrollLong = scrollViewObj.GetComponent<UIScrollBar>();
                }

                bool isShort = false;
                isShort |= (m_Type == WindowType.SELECT_MATERIAL);
                isShort |= (m_Type == WindowType.FRIEND_RENTAL);
                isShort |= (m_Type == WindowType.SALE);

                if (isShort)
                {
                    scroll.verticalScrollBar = scrollShort;
                    if (scrollLong != null)
                    {
                        scrollLong.gameObject.SetActive(false);
                    }
                }
                else
                {
                    scroll.verticalScrollBar = scrollLong;

                    if (scrollShort != null)
                    {
                        scrollShort.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Wraps the clones as list icons, fills the icon and tab pools, finds the empty-label tweens,
    /// binds the rental preview, gathers deck member ids and hooks the drag callback. It caches the
    /// categories from the first data pass.
    /// </summary>
    private void CompornentSetup(appNetworkElement.DataChara[] charas, DataCategory[] categories)
    {
        // リスト表示するデータをキャッシュしておく.
        m_CategoryDataCach = categories;

        //---------------------------------------------------
        // 「データが無い」時のテキストをアニメーションできるようにタイプを設定.
        //---------------------------------------------------
        UILabel emptyTextLabel = NGUIUtil.FindChildComponentAll<UILabel>(
            m_BtnContainer.RootObject,
            "LabelNone",
            true);

        // The empty-label tweens are told apart only by their tween group, 11 for open and 10 for
        // close.
        if (emptyTextLabel != null)
        {
            UITweener[] emptyTweens = emptyTextLabel.GetComponents<UITweener>();
            if (emptyTweens != null && emptyTweens.Length > 0)
            {
                for (int i = 0; i < emptyTweens.Length; i++)
                {
                    if (emptyTweens[i].tweenGroup == NONE_ANIM_OPEN)
                    {
                        m_TweenNoneOpen = emptyTweens[i];
                    }
                    else
                    if (emptyTweens[i].tweenGroup == NONE_ANIM_CLOSE)
                    {
                        m_TweenNoneClose = emptyTweens[i];
                    }
                }
            }
        }

        // Starts in the not-empty state by playing the close tween, matching m_PrevNoneFlag being
        // false.
        if (m_TweenNoneClose != null)
        {
            m_PrevNoneFlag = false;
            m_TweenNoneClose.PlayForward();
        }

        //---------------------------------------------------
        // 最初に巨大な空リストを作成しておく.
        //---------------------------------------------------
        if (charas != null)
        {
            // Walks Btn_Chara001, Btn_Chara002 and so on until a name is not found, wrapping each
            // button as a list icon and naming the child objects it drives.
            List<appUICharaDataIcon> dataIcons = new List<appUICharaDataIcon>();
            int i = 1;
            UIButton button = m_BtnContainer.GetSearchButton("Btn_Chara" + i.ToString("000"));
            while (button != null)
            {
                appUICharaDataIcon dataIcon = new appUICharaDataIcon(
                    root:       button.gameObject,
                    iconType:   appUICharaDataIcon.IconType.LIST);
                if (dataIcon == null)
                {
                    button = m_BtnContainer.GetSearchButton("Btn_Chara" + (++i).ToString("000"));
                    continue;
                }

                appUICharaIcon charaIcon = dataIcon.charaIcon;
                if (charaIcon != null)
                {
                    charaIcon.SetIconObjects("Chara", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow", "Empty");
                    dataIcon.SetLuckObjects("Luck", "LuckSprite", "LuckMaxSprite", "LuckLabel", "LuckMax", "ExtLuck");
                    dataIcon.SetLevelLabel("LvLabel");
                    dataIcon.SetLvMaxObject("Max");
                    dataIcon.SetLvMaxWithTas("MaxRainbow");
                    dataIcon.SetNew("New");
                    dataIcon.SetUsing("Using");
                    dataIcon.SetLock("Lock");
                    dataIcon.SetSelect("Select");
                    dataIcon.SetHPLabel("HPLabel");
                    dataIcon.SetAttackLabel("AttackLabel");
                    dataIcon.SetSpeedLabel("SpeedLabel");
                    dataIcon.SetRarityLabel("RarityLabel");
                    dataIcon.SetNumberLabel("NumberLabel");

                    // The first charas.Length buttons get initial data from the unfiltered fetch,
                    // in fetch order, and are hidden when that data comes out empty; buttons past
                    // that are emptied.
                    if ((i - 1) < charas.Length)
                    {
                        appNetworkElement.DataChara chara = charas[i - 1];
                        if (chara.id != INVALID_ID)
                        {
                            dataIcon.SetCharaDataId(chara.id);
                        }
                        else
                        {
                            dataIcon.SetCharaDataId(INVALID_ID);
                            dataIcon.SetCharaDataDummy(chara, true);
                        }
                        dataIcon.SetLevel((int)chara.level);
                        dataIcon.SetLuck(chara.luck, chara.bonus_luck, chara.extend_luck);

                        if (charaIcon.IsDataEmpty)
                        {
                            // データの無いアイコンは非表示にしておく.
                            button.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        // ここまでで設定されていないデータはない扱いにしておく.
                        charaIcon.SetEmpty();
                    }
                }

                dataIcons.Add(dataIcon);

                button = m_BtnContainer.GetSearchButton("Btn_Chara" + (++i).ToString("000"));
            }

            //---------------------------------------------------
            // 表示用のアイコンごと空アイコンリストに入れておく.
            //---------------------------------------------------
            int iconId = 0;
            // Every wrapped icon goes into the pool with a sequential iconId; none is lent to an
            // entry until ListUpdate runs.
            for (int j = 0; j < dataIcons.Count; j++)
            {
                appUICharaDataIcon dataIcon = dataIcons[j];

                Icon icon = new Icon();
                icon.dataIcon = dataIcon;
                icon.iconId = iconId++;

                m_DisableIcons.Add(icon);
            }
        }

        //---------------------------------------------------
        // カテゴリータブをセットアップ.
        //---------------------------------------------------
        GameObject baseTab = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "CategoryTab", true);
        // Requests CATEGORY_TAG_MAX (5) copies of the CategoryTab template and parks them under
        // DisableRoot, which bounds how many headings can be lent at once.
        if (baseTab != null)
        {
            GameObject[] tabs = appUIUtil.DuplicateObject(baseTab, CATEGORY_TAG_MAX);
            for (int i = 0; tabs != null && i < tabs.Length; i++)
            {
                GameObject tabObj = tabs[i];
                if (tabObj != null)
                {
                    tabObj.name = "CategoryTab" + (i + 1).ToString("00");
                    tabObj.transform.localPosition = Vector3.zero;
                    tabObj.transform.localScale = Vector3.one;
                    tabObj.transform.localRotation = Quaternion.identity;

                    UICategoryTab tab = new UICategoryTab();
                    if (tab != null)
                    {
                        tab.root  = tabObj;
                        tab.label = NGUIUtil.FindChildComponentAll<UILabel>(
                                        tabObj, 
                                        "Label", 
                                        true);

                        tab.Connect(m_DisableRoot);

                        m_DisableTabs.Add(tab);
                    }
                }
            }
        }

        //===================================================
        // 他のUIコンポーネント.
        //===================================================

        m_UI.CompositeSelect.SetButtonResetEnable(m_Selects.Count > 0);
        // Both reset buttons start enabled only when picks were carried in from
        // appHomeParams.Materials through the constructor.
        m_UI.Sale.SetButtonResetEnable(m_Selects.Count > 0);

        if (m_Type == WindowType.FRIEND_RENTAL)
        {
            appUICharaDataIcon icon = m_UI.FriendRental.Icon;
            if (icon != null)
            {
                // When the saved leader unit no longer exists, the first unit in charaDatas
                // becomes leader and the player data is saved at once.
                long charaId = appPlayerPrefs.playerData.leader_user_char_id;
                appNetworkElement.DataChara existChara;
                if (!appPlayerPrefs.TryGetCharaData(charaId, out existChara))
                {
                    charaId = appPlayerPrefs.charaDatas[0].id;
                    appPlayerPrefs.playerData.leader_user_char_id = charaId;
                    appPlayerPrefs.SavePlayer();
                }

                icon.SetCharaDataId(charaId);
            }
        }

        //===================================================

        SetIconsType(m_IconType);

        // Lays out the grids once so that every other grid in the prefab, such as the filter
        // panes, starts arranged.
        UIGrid[] grids = m_BtnContainer.RootObject.GetComponentsInChildren<UIGrid>();
        for (int i = 0; i < grids.Length; i++)
        {
            grids[i].Reposition();
        }

        // onセットアップでやるには他オブジェクトとの兼ね合いで変になるためここで.
        appPlayerPrefs.UserDeckParam[] decks = appPlayerPrefs.ownDecks;
        // Every own deck counts, not just the one being edited; members up to GetValidMemberCount
        // are added, so an id in two decks appears twice.
        if (decks != null && decks.Length > 0)
        {
            for (int deckIdx = 0; deckIdx < decks.Length; deckIdx++)
            {
                appPlayerPrefs.UserDeckParam deck = decks[deckIdx];
                for (int memIdx = 0, max = deck.GetValidMemberCount(); memIdx < max; memIdx++)
                {
                    appPlayerPrefs.UserDeckParam.MemberParam memData = deck.GetParam(memIdx);
                    if (memData != null)
                    {
                        m_InDeckIds.Add(memData.id);
                    }
                }
            }
        }

        // スクロールビューのセットアップ.
        m_ScrollLoop = NGUIUtil.FindChildComponentAll<appUIScrollLoopView>(
            m_BtnContainer.RootObject,
            "Scroll View",
            true);
        // The scroll loop supplies visibility tests and the back widget size; without it
        // ListUpdate lays nothing out.
        if (m_ScrollLoop != null)
        {
            m_Grid = NGUIUtil.FindChildComponentAll<UIGrid>(
                m_ScrollLoop.gameObject,
                "UnitListGrid",
                true);
            if (m_Grid != null)
            {
                m_Grid.enabled = false;
            }

            // 図鑑をスクロールビューで、ソートによって高さが変わり、かつドラッグすると安定しないのは、
            // UIGridの高さの変更とUIDragScrollViewの動作がかみ合っていないのだと思われます.
            // なので、ゴリ押しで動作しているドラッグイベントを無理やりねじ伏せて動いている風にしています.
            UIScrollViewExt sv = m_ScrollLoop.ScrollView as UIScrollViewExt;
            // Dragging the scroll view calls OnDrag, which reruns ListUpdate so icons are recycled
            // as the view moves.
            if (sv != null)
            {
                sv.onDrag = OnDrag;
            }
        }
    }

    /// <summary>
    /// ボタンの動作を紐づけ.
    /// </summary>
    private void BindEvents()
    {
        // 必要なイベントのみ登録しておく.
        UIButton button = null;

        // キャラボタン.
        for (int i = 0; i < m_CharButtons.Count; i++)
        {
            // Each character button sends its list index as iconId. The hold event shows the unit
            // status in every mode, while the tap event depends on the mode.
            button = m_CharButtons[i];

            // ホールド中に押される状態遷移を挟むので注意.
            NGUIButtonHoldExtention value = BindEventToButtonInList(button, m_Type);
            if (value != null)
            {
                // 状態を知らせる.
                value.SetHoldEvent(
                    this.m_Id,
                    TouchEvent.SHOW_STATUS);
                value.values.AddField("iconId", i);
            }
        }

        // ソートボタン.
        m_BtnContainer.BindButtonToEvent("Btn_Sort", TouchEvent.SORT_OPEN);
        m_BtnContainer.BindButtonToEvent("Btn_SortClose", TouchEvent.SORT_CLOSE);

        // Each sort button carries its SORT index as type, and plays the btnNext sound through the
        // binding.
        GameObject root = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "SortWindow", true);
        if (root != null)
        {
            for (int i = 0; i < (int)SORT.MAX; i++)
            {
                button = NGUIUtil.FindChildComponentAll<UIButton>(root, "Btn_" + ((SORT)i).ToString(), true);
                if (button != null)
                {
                    UIButtonViewMessage value = m_BtnContainer.BindButtonToEvent(
                        button,
                        TouchEvent.SORT_SELECT,
                        "btnNext");
                    if (value != null)
                    {
                        value.values.AddField("type", i);
                    }
                }
            }
        }

        // フィルター.
        UIButtonViewMessage message = null;
        // The three filter buttons share FILTER_OPEN and tell the panes apart by the FILTER value
        // in type.
        message = m_BtnContainer.BindButtonToEvent("Btn_AttributeFilter", TouchEvent.FILTER_OPEN);
        if (message != null)
        {
            message.values.SetField("type", (int)FILTER.ATTRIBUTE);
        }
        
        message = m_BtnContainer.BindButtonToEvent("Btn_WeaponFilter", TouchEvent.FILTER_OPEN);
        if (message != null)
        {
            message.values.SetField("type", (int)FILTER.WEAPON);
        }

        message = m_BtnContainer.BindButtonToEvent("Btn_JobFilter", TouchEvent.FILTER_OPEN);
        if (message != null)
        {
            message.values.SetField("type", (int)FILTER.JOB);
        }

        m_BtnContainer.BindButtonToEvent("Btn_FilterClose", TouchEvent.FILTER_CLOSE);

        // Binds the All checkbox, one checkbox per value and the OK button of each pane; every OK
        // button raises FILTER_DECISION.
        root = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "FilterWindow", true);
        if (root != null)
        {
            // 属性.
            GameObject attributeRoot = NGUIUtil.FindChildAll(root, "Attribute", true);
            if (attributeRoot != null)
            {
                // 全てにチェック.
                GameObject allRoot = NGUIUtil.FindChildAll(attributeRoot, "CheckBox_Attribute_ALL", true);
                if (allRoot != null)
                {
                    button = NGUIUtil.FindChildComponentAll<UIButton>(allRoot, "CheckBox", true);
                    if (button != null)
                    {
                        m_BtnContainer.BindButtonToEvent(button, TouchEvent.FILTER_ATTRIBUTE_ALL);
                    }
                }

                // Each attribute checkbox carries its attribute value as type, which
                // OnFilterAttribute toggles.
                for (int i = 0; i < (int)appCommonParam.AttrType.ALL; i++)
                {
                    // 該当の属性にチェック.
                    string urlPart = ((appCommonParam.AttrType)i).ToString();
                    GameObject filterRoot = NGUIUtil.FindChildAll(attributeRoot, "CheckBox_Attribute_" + urlPart, true);
                    if (filterRoot != null)
                    {
                        button = NGUIUtil.FindChildComponentAll<UIButton>(filterRoot, "CheckBox", true);
                        if (button != null)
                        {
                            message = m_BtnContainer.BindButtonToEvent(button, TouchEvent.FILTER_ATTRIBUTE);
                            if (message != null)
                            {
                                message.values.AddField("type", i);
                            }
                        }
                    }
                }

                button = NGUIUtil.FindChildComponentAll<UIButton>(attributeRoot, "Btn_OK", true);
                if (button != null)
                {
                    m_BtnContainer.BindButtonToEvent(button, TouchEvent.FILTER_DECISION, "btnNext");
                }
            }

            // 武器.
            GameObject weaponRoot = NGUIUtil.FindChildAll(root, "Weapon", true);
            if (weaponRoot != null)
            {
                // 全てにチェック.
                GameObject allRoot = NGUIUtil.FindChildAll(weaponRoot, "CheckBox_Weapon_ALL", true);
                if (allRoot != null)
                {
                    button = NGUIUtil.FindChildComponentAll<UIButton>(allRoot, "CheckBox", true);
                    if (button != null)
                    {
                        m_BtnContainer.BindButtonToEvent(button, TouchEvent.FILTER_WEAPON_ALL);
                    }
                }

                for (int i = 0; i < (int)appCommonParam.WeaponType.MAX; i++)
                {
                    // 該当の武器にチェック.
                    string urlPart = ((appCommonParam.WeaponType)i).ToString();
                    GameObject filterRoot = NGUIUtil.FindChildAll(weaponRoot, "CheckBox_Weapon_" + urlPart, true);
                    if (filterRoot != null)
                    {
                        button = NGUIUtil.FindChildComponentAll<UIButton>(filterRoot, "CheckBox", true);
                        if (button != null)
                        {
                            message = m_BtnContainer.BindButtonToEvent(button, TouchEvent.FILTER_WEAPON);
                            if (message != null)
                            {
                                message.values.AddField("type", i);
                            }
                        }
                    }
                }

                button = NGUIUtil.FindChildComponentAll<UIButton>(weaponRoot, "Btn_OK", true);
                if (button != null)
                {
                    m_BtnContainer.BindButtonToEvent(button, TouchEvent.FILTER_DECISION, "btnNext");
                }
            }

            // ジョブ.
            GameObject jobRoot = NGUIUtil.FindChildAll(root, "Job", true);
            if (jobRoot != null)
            {
                // The job pane has select-all and clear-all buttons instead of an All checkbox.
                button = NGUIUtil.FindChildComponentAll<UIButton>(jobRoot, "Btn_SelectAll", true);
                if (button != null)
                {
                    m_BtnContainer.BindButtonToEvent(button, TouchEvent.FILTER_JOB_ALL);
                }

                button = NGUIUtil.FindChildComponentAll<UIButton>(jobRoot, "Btn_CancelAll", true);
                if (button != null)
                {
                    m_BtnContainer.BindButtonToEvent(button, TouchEvent.FILTER_JOB_ALL_CLAER);
                }

                GameObject filterRoot = null;
                for (int i = 0; i < (int)appCommonParam.JobType.MAX; i++)
                {
                    string urlPart = ((appCommonParam.JobType)i).ToString();
                    filterRoot = NGUIUtil.FindChildAll(jobRoot, "CheckBox_Job_" + urlPart, true);
                    if (filterRoot != null)
                    {
                        button = NGUIUtil.FindChildComponentAll<UIButton>(filterRoot, "CheckBox", true);

                        if (button != null)
                        {
                            message = m_BtnContainer.BindButtonToEvent(button, TouchEvent.FILTER_JOB);
                            if (message != null)
                            {
                                message.values.SetField("type", i);
                            }
                        }
                    }
                }

                button = NGUIUtil.FindChildComponentAll<UIButton>(jobRoot, "Btn_OK", true);
                if (button != null)
                {
                    m_BtnContainer.BindButtonToEvent(button, TouchEvent.FILTER_DECISION, "btnNext");
                }
            }
        }

        // メイン.
        m_BtnContainer.BindButtonToEvent("Btn_Return", TouchEvent.RETURN);
        // Footer buttons of the modes, bound by name.
        m_BtnContainer.BindButtonToEvent("Btn_UnitComposeSelectOk", TouchEvent.DECISION_MATERIAL);
        m_BtnContainer.BindButtonToEvent("Btn_UnitComposeSelectReset", TouchEvent.RESET_MATERIAL);
        m_BtnContainer.BindButtonToEvent("Btn_UnitSaleSelectOk", TouchEvent.DECISION_SALE);
        m_BtnContainer.BindButtonToEvent("Btn_UnitSaleSelectReset", TouchEvent.RESET_SALE);
        m_BtnContainer.BindButtonToEvent("Btn_UnitFriendRentalOk", TouchEvent.DECISION_RENTAL);
    }

    /// <summary>
    /// PrefabのSetupと、Widget類の初期化を行います.
    /// </summary>
    private void ObjectsInitialize(GameObject root, appNetworkElement.DataChara[] charas)
    {
        // Material mode fills the composite summary from carried-in picks before the first layout.
        GameObject parentScroll = null;

        // 素材選択画面の場合、選択情報を登録する.
        if (m_Type == WindowType.SELECT_MATERIAL)
        {
            SetCompositeParams();
        }

        // For these four modes, the background window's ScrollOffset value, when present, becomes
        // the scroll view's pivot offset.
        bool isScrollOffset = false;
        isScrollOffset |= (m_Type == WindowType.ORGANIZE);
        isScrollOffset |= (m_Type == WindowType.SELECT_MATERIAL);
        isScrollOffset |= (m_Type == WindowType.SALE);
        isScrollOffset |= (m_Type == WindowType.FRIEND_RENTAL);
        if (isScrollOffset)
        {
            NGUIWindowList.WindowObject data = Window.GetWindowObject(WINDOW_KEYS[(int)m_Type]);
            if (data != null)
            {
                NGUIWindowBase parent = data.background;
                if (parent != null)
                {
                    sysValue value;
                    parent.valueList.TryGetField("ScrollOffset", out value);
                    if (value != null)
                    {
                        parentScroll = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Scroll View", true);
                        if (parentScroll != null)
                        {
                            UIScrollViewExt sv = parentScroll.GetComponent<UIScrollViewExt>();
                            if (sv != null)
                            {
                                sv.pivotOffset = value.v_Vector4;
                            }
                        }
                    }
                }
            }
        }

        // The None object later shown while the list is empty.
        m_Empty = NGUIUtil.FindChildAll(root, "None", true);

        // タイトル.
        m_UI.SetTitleLabel(m_Type, m_SortType);
    }

    /// <summary>
    /// Updates the UI, every lent icon and every pooled icon each frame.
    /// </summary>
    public override void Update()
    {
        base.Update();

        if (m_UI != null)
        {
            m_UI.Update();
        }

        // 表示中のアイコンを更新.
        for (int i = 0; m_ActiveIcons != null && i < m_ActiveIcons.Count; i++)
        {
            if (m_ActiveIcons != null)
            {
                m_ActiveIcons[i].Update();
            }
        }

        // 非表示のアイコンを更新.
        for (int i = 0; m_DisableIcons != null && i < m_DisableIcons.Count; i++)
        {
            if (m_DisableIcons != null && m_DisableIcons[i].dataIcon != null)
            {
                m_DisableIcons[i].dataIcon.Update();
            }
        }
    }

    public override void UpdateBackground()
    {
        base.UpdateBackground();
    }

    // 自由にValueが書き換えられます!!
    private void ListUpdate(ref DataCategory[] datas)
    {
        // Empty data hands every lent icon back to the pool, shrinks the back widget to zero and
        // shows the None label, then stops.
        bool isNone = (datas == null || !(datas.Length > 0));
        DispNone(isNone);
        if (isNone)
        {
            // 表示中のアイコンをすべて非表示用のリストに戻す.
            for (int i = 0; m_ActiveIcons != null && i < m_ActiveIcons.Count; i++)
            {
                IconCategory category = m_ActiveIcons[i];
                if (category == null)
                {
                    continue;
                }
                List<Icon> icons = category.icons;

                // Walks backwards because RemoveActiveIcon removes from the very list being
                // walked.
                for (int j = (icons != null) ? icons.Count - 1 : -1; j >= 0; j--)
                {
                    Icon tmpIcon = icons[j];
                    if (tmpIcon == null)
                    {
                        continue;
                    }

                    appUICharaDataIcon data = (tmpIcon != null) ? tmpIcon.dataIcon : null;
                    appUICharaIcon icon = (data != null) ? data.charaIcon : null;

                    if (icon != null)
                    {
                        icon.Index.Disactivate();
                        icon.FreeColor(Color.white);
                    }

                    tmpIcon.SetActive(false);
                    RemoveActiveIcon(tmpIcon);

                    m_DisableIcons.Add(tmpIcon);
                }
            }

            // 空になったのでリストを拡張しない.
            // Widget自体が見えないことで対応を偽装する.
            Vector2 size = Vector2.zero;
            if (m_ScrollLoop != null && !m_ScrollLoop.IsEqualSize(size))
            {
                m_ScrollLoop.ResizeBackWidget(size);
            }

            return;
        }

        if (datas == null || datas.Length <= 0)
        {
            return;
        }

        // 規定外のウィジェット.
        if (m_ScrollLoop == null || m_Grid == null)
        {
            // Without the scroll loop or the grid there is nothing to lay out against.
            return;
        }

        // Two passes over the same layout: the first returns icons that left the view to the pool,
        // the second lends pooled icons to entries that came into view, so an icon freed in one
        // category can serve another in the same call. Both passes grow the height the same way: a
        // tab interval per category when tabs show, then the category's grid height, plus
        // CATEGORY_INTERVAL between categories.
        int listHeight = 0;
        bool isDispCategoryTab = IsDispCategoryTab(m_SortType);

        for (int i = 0; i < datas.Length; i++)
        {
            ListUpdateInvisible(ref datas[i], ref listHeight, isDispCategoryTab);
            if(i < datas.Length - 1)
            {
                listHeight += CATEGORY_INTERVAL;
            }
        }

        // ソート種別が変わったときは、未アクティブ化→アクティブ化の順で動作させないと不具合を起こすことがあるため.
        listHeight = 0;
        for (int i = 0; i < datas.Length; i++)
        {
            ListUpdateVisible(ref datas[i], ref listHeight, isDispCategoryTab);
            if(i < datas.Length - 1)
            {
                listHeight += CATEGORY_INTERVAL;
            }
        }

        // Example with tabs, five cells per row, 128-pixel cells and categories of 12 and 3 units:
        // 50 + 384 = 434, plus the 50 gap = 484, plus 50 + 128 = 662, so the back widget becomes
        // 662 high.
        Vector2 backSize = GetBackWidgetSize(m_Grid, listHeight);
        if (!m_ScrollLoop.IsEqualSize(backSize))
        {
            m_ScrollLoop.ResizeBackWidget(backSize);
        }
    }

    /// <summary>
    /// Second pass for one category. An entry counts as on screen when its cell, tested with three
    /// times the cell size, passes m_ScrollLoop.IsVisible. Entries visible before and now get their
    /// position and data refreshed; entries newly visible take the first pooled icon and are
    /// marked; entries no longer visible were handled by ListUpdateInvisible.
    /// </summary>
    private void ListUpdateVisible(ref DataCategory data, ref int height, bool isDispTab)
    {
        if (data == null)
        {
            return;
        }

        Vector3 cellSize = new Vector3(m_Grid.cellWidth, m_Grid.cellHeight, 0f);
        Vector3 gridOffset = m_Grid.transform.localPosition;
        
        int iconNum = 0;

        // アイコン挿入によるタブ生成.
        Vector3 tabPos = Vector3.zero;
        UICategoryTab tab = null;
        if (isDispTab)
        {
            // The tab is placed from the height before its own interval is added. For the first
            // category the height is 0, so the tab goes to y = +50 and that category's icons start
            // at y = -50.
            tabPos = Vector3.down * (height - CATEGORY_INTERVAL);
            tab = SetupCategoryTab(ref data, tabPos, gridOffset);

            height += CATEGORY_INTERVAL;
        }

        List<appNetworkElement.DataChara> charas = data.charaDatas;
        for (int i = 0; i < charas.Count; i++)
        {
            // Skips entries whose id is neither a valid server id nor INVALID_ID; INVALID_ID marks
            // collection dummies, which are keyed by char_id instead.
            if (!appNetworkUtil.IsValidServerId(charas[i].id) && (charas[i].id != INVALID_ID))
            {
                continue;
            }

            long id = (charas[i].id == INVALID_ID) ? charas[i].char_id : charas[i].id;

            Vector3 posInGrid = GetPosInGrid(i, m_Grid, height);

            // 描画対象になっているアイコン.
            bool isVisibledIcon = m_ScrollLoop.IsVisible(posInGrid + gridOffset, cellSize * 3f);
            // 過去に描画対象になっているか？.
            bool isOldVisibledIcon = IsVisibledIcon(id, data.categoryValue);

            // 表示状態が変わらないアイコン.
            if (isVisibledIcon == isOldVisibledIcon)
            {
                if (isVisibledIcon)
                {
                    Icon nextIcon = GetIconInActive(charas[i], data.categoryValue);
                    if (nextIcon != null)
                    {
                        nextIcon.SetPos(posInGrid);
                        UpdateCharaDataIcon(charas[i], nextIcon.dataIcon);
                        iconNum ++;
                    }
                }
                continue;
            }

            // 新規にスクロールビューに入ってくるアイコン.
            if (isVisibledIcon)
            {
                // With an empty pool the entry gets no icon and is not marked, so a later pass
                // tries again.
                if (m_DisableIcons.Count > 0)
                {
                    Icon nextIcon = m_DisableIcons[0];
                    if (nextIcon == null)
                    {
                        continue;
                    }

                    nextIcon.SetActive(true);
                    nextIcon.SetPos(posInGrid);
                    nextIcon.Setup(charas[i], data.categoryValue, m_IconType);
                    if (m_Type == appHomeUnitListView.WindowType.COLLECTION)
                    {
                        var status = appPlayerPrefs.GetCollectionStatus(charas[i].char_id);
                        nextIcon.SetStatus(status);
                    }
                    UpdateCharaDataIcon(charas[i], nextIcon.dataIcon);
                    AddActiveIconWithSort(nextIcon);

                    m_DisableIcons.Remove(nextIcon);
                    AddVisibled(id, data.categoryValue);
                    iconNum ++;
                }
            }
        }

        // The height grows by the full grid height of the category, counting every unit, including
        // ones skipped above.
        Vector2 charaListSize = GetBackWidgetSize(charas.Count, m_Grid);
        height += Mathf.CeilToInt(charaListSize.y);

        // タブの表示非表示.
        GameObject tabRoot = (tab != null) ? tab.root : null;
        if (tabRoot != null)
        {
            bool isActive = (tabRoot != null) ? tabRoot.activeSelf : false;
            if (isActive != (iconNum > 0))
            {
                if (isActive && (m_Grid != null))
                {
                    tab.Connect(m_Grid.gameObject);
                    tab.SetPos(tabPos);
                }
                else
                {
                    tab.Connect(m_DisableRoot);
                }
            }
        }
    }

    /// <summary>
    /// First pass for one category. Each entry outside the view that is marked visible gives its
    /// icon back to the pool hidden and reset, and loses its mark; a mark without an icon is just
    /// cleared. The height grows by the same rule as the visible pass so both compute the same
    /// positions.
    /// </summary>
    private void ListUpdateInvisible(ref DataCategory data, ref int height, bool isDispTab)
    {
        List<appNetworkElement.DataChara> charas = data.charaDatas;

        Vector3 cellSize = new Vector3(m_Grid.cellWidth, m_Grid.cellHeight, 0f);
        Vector3 gridOffset = m_Grid.transform.localPosition;

        for (int i = 0; i < charas.Count; i++)
        {
            if (!appNetworkUtil.IsValidServerId(charas[i].id) && (charas[i].id != INVALID_ID))
            {
                continue;
            }

            long id = (charas[i].id == INVALID_ID) ? charas[i].char_id : charas[i].id;

            Vector3 posInGrid = GetPosInGrid(i, m_Grid, height);

            // 描画対象になっていないアイコン.
            if (m_ScrollLoop.IsVisible(posInGrid + gridOffset, cellSize * 3f))
            {
                continue;
            }

            bool isVisibledIcon = IsVisibledIcon(id, data.categoryValue);
            if (!isVisibledIcon)
            {
                continue;
            }

            // スクロールで見えなくなった表示中のアイコンを非表示用リストに戻す.
            Icon icon = GetIconInActive(charas[i], data.categoryValue);
            if (icon == null)
            {
                RemoveVisibled(id, data.categoryValue);
            }
            else
            {
                RemoveActiveIcon(icon);
                m_DisableIcons.Add(icon);
            
                RemoveVisibled(id, data.categoryValue);

                icon.SetActive(false);
                icon.Reset();
            }
        }

        if (isDispTab)
        {
            height += CATEGORY_INTERVAL;
        }

        Vector2 charaListSize = GetBackWidgetSize(charas.Count, m_Grid);
        height += Mathf.CeilToInt(charaListSize.y);
    }

    /// <summary>
    /// Brings a lent icon in line with its unit and the mode. Level and luck are only re-set when
    /// they changed or the unit was rebound, and the display type is reapplied only when it shows
    /// that value.
    /// </summary>
    private void UpdateCharaDataIcon(appNetworkElement.DataChara chara, appUICharaDataIcon dataIcon)
    {
        bool isValid = true;

        if (dataIcon == null)
        {
            return;
        }

        // キャラ更新.
        bool isUpdate = false;
        // Non-server ids, the collection dummies, are drawn as dummies.
        if (dataIcon.dataId != chara.id || dataIcon.paramId != chara.char_id)
        {
            if (appNetworkUtil.IsValidServerId(chara.id))
            {
                dataIcon.SetCharaDataId(chara.id);
            }
            else
            {
                dataIcon.SetCharaDataId(INVALID_ID);
                dataIcon.SetCharaDataDummy(chara, true);
            }
            isUpdate = true;
        }

        // レベルの更新.
        if (((int)chara.level != dataIcon.level) || isUpdate)
        {
            dataIcon.SetLevel((int)chara.level);
            if (m_IconType == appUICharaDataIcon.DispType.LEVEL)
            {
                dataIcon.ChangeDispType(m_IconType);
            }
        }

        // 運の更新.
        if (chara.totalLuck != dataIcon.luck || isUpdate)
        {
            dataIcon.SetLuck(chara.luck, chara.bonus_luck, chara.extend_luck);
            if (m_IconType == appUICharaDataIcon.DispType.LUCK)
            {
                dataIcon.ChangeDispType(m_IconType);
            }
        }   

        appUICharaIcon charaIcon = dataIcon.charaIcon;
        if (charaIcon != null)
        {
            // インデックスの更新.
            int resultIdx = m_Selects.FindIndex(
                (long o) =>
                {
                    return o == chara.id;
                });
            // Position in m_Selects plus one is the number shown, so the first picked unit shows
            // 1.
            if (resultIdx != -1)
            {
				charaIcon.Index.Activate();
                charaIcon.Select(resultIdx + 1);
            }
            else
            {
                charaIcon.Index.Disactivate();
            }
        }

        // 編成キャラ更新.
        if (m_Type == appHomeUnitListView.WindowType.ORGANIZE)
        {
            // In ORGANIZE the unit in the slot being edited gets the select marker while it is
            // still in the deck; other deck members get the using marker.
            long dataId = dataIcon.dataId;
            if (dataId == m_SelectIdInDeck)
            {
                dataIcon.SetSelectDisp(m_Deck.IsInDeck(dataId));
                dataIcon.SetUsingDisp(false);
            }
            else
            {
                dataIcon.SetUsingDisp(m_Deck.IsInDeck(dataId));
                dataIcon.SetSelectDisp(false);
            }
        }

        // ロック.
        dataIcon.SetLockDisp(dataIcon.isLock);

        // In composite, material and sale modes, locked units, the composite base, deck members
        // and the friend rental unit are marked, and all modes but COMPOSITE tint them grey. When
        // none applies, every marker is cleared.
        if (IsLockCheckWindow && charaIcon != null)
        {
            bool lockAll = false;
            if (dataIcon.isLock)
            {
                lockAll = true;
            }

            // 合成者.
            if (appHomeParams.Instance.Selected == dataIcon.dataId)
            {
                dataIcon.SetSelectDisp(true);
                lockAll = true;
            }
            else
            // 編成中.
            if (m_InDeckIds.Contains(dataIcon.dataId))
            {
                dataIcon.SetUsingDisp(true);
                lockAll = true;
            }
            else
            // フレ借中.
            if (appPlayerPrefs.IsFriendRentalUnit(dataIcon.dataId))
            {
                dataIcon.SetUsingDisp(true);
                lockAll = true;
            }

            bool disableHalf = false;
            if (m_Type != WindowType.COMPOSITE)
            {
                disableHalf = (lockAll == isValid);
            }

            // 自分のカラーは変えたくないので、コンポジットのみ抜かす.
            if (disableHalf)
            {
                charaIcon.SelectColor(Color.gray);
            }
            else
            {
                charaIcon.FreeColor(Color.white);
            }

            // どれとも該当しない場合は、すべて false にする.
            if(!lockAll)
            {
                dataIcon.SetUsingDisp(false);
                dataIcon.SetLockDisp(false);
                dataIcon.SetSelectDisp(false);
            }
        }
    }

    /// <summary>
    /// Lends a pooled tab when the heading area, tested at CATEGORY_TAG_SIZE of 200 by 120, is
    /// visible and the category holds none; returns the tab to the pool when not visible; otherwise
    /// moves and relabels the held tab. Returns null when there is no tab to show, including when
    /// all five tabs are lent.
    /// </summary>
    private UICategoryTab SetupCategoryTab(ref DataCategory data, Vector3 pos, Vector3 offset)
    {
        if (data == null)
        {
            return null;
        }
        
        UICategoryTab tab = data.categoryTab;
        bool isVisibled = false;
        if (m_ScrollLoop != null)
        {
            isVisibled = m_ScrollLoop.IsVisible(pos + offset, CATEGORY_TAG_SIZE);
        }

        if (isVisibled && tab == null)
        {
            if (m_DisableTabs.Count <= 0)
            {
                return null;
            }

            tab = m_DisableTabs[0];
            data.categoryTab = tab;
            tab.Connect(m_Grid.gameObject);

            m_DisableTabs.RemoveAt(0);
            m_ActiveTabs.Add(data.categoryTab);
        }

        if (!isVisibled && tab != null)
        {
            tab.Connect(m_DisableRoot);

            data.categoryTab = null;
            if (m_ActiveTabs.Contains(tab))
            {
                m_ActiveTabs.Remove(tab);
            }

            m_DisableTabs.Add(tab);
            return null;
        }

        if (tab == null)
        {
            return null;
        }

        tab.SetPos(pos);

        // Heading text comes from the message tables by category kind; a kind without a case
        // leaves the text empty.
        string text = string.Empty;
        switch (data.categoryId)
        {
            case appHomeUnitListView.Category.ATTRIBUTE:
                appCommonParam.AttrType type = (appCommonParam.AttrType)data.categoryValue;
                text = appMessageParam.GetString(
                    appMessageParam.Category.UI,
                    "Attribute",
                    type.ToString(),
                    "title");
                break;

            case appHomeUnitListView.Category.RARITY:
                // Rarity headings read a star followed by the rarity number, for example ★5.
                text = "★" + data.categoryValue;
                break;

            case appHomeUnitListView.Category.ABILITY:
            case appHomeUnitListView.Category.LEADER_SKILL:
                string typeStr = ((appAbility.Type)data.categoryValue).ToString();
                text = appMessageParam.GetString(
                    appMessageParam.Category.ABILITY,
                    typeStr,
                    "base",
                    "name");
                break;

            case appHomeUnitListView.Category.SPECIES:
                appCommonParam.SpeciesType species = (appCommonParam.SpeciesType)data.categoryValue;
                text = appMessageParam.GetString(appMessageParam.Category.UI, "Unit", "Species", species.ToString());
                break;
        }

        // The tab root is active only when its text is not empty.
        bool isDisable = !string.IsNullOrEmpty(text);

        GameObject rootObj  = tab.root;
        UILabel label       = tab.label;

        if (rootObj != null && rootObj.activeSelf != isDisable)
        {
            rootObj.SetActive(isDisable);
        }

        if (label != null)
        {
            label.text = text;
        }

        return tab;
    }

    /// <summary>
    /// Release. Prefabが持つ各種リソース開放作業.
    /// </summary>
    public override void Release()
    {
        // Releases the sub UI, every lent and pooled icon, then unloads the character icon atlas
        // loaded in StateLoad_Begin.
        base.Release();

        if (m_UI != null)
        {
            m_UI.Release();
        }

        for (int i = 0; m_ActiveIcons != null && i < m_ActiveIcons.Count; i++)
        {
            m_ActiveIcons[i].Release();
        }
        m_ActiveIcons.Clear();

        m_DisableIcons.ForEach(
            (Icon o) =>
            {
                if (o.dataIcon != null)
                {
                    o.dataIcon.Release();
                }
            });
        m_DisableIcons.Clear();

        appUIAtlasContainer.instance.Unload("atlas_charactericondivision");
    }

    /// <summary>
    /// 状態「読込: 開始」.
    /// </summary>
    protected override void StateLoad_Begin(sysStateMachine state)
    {
        // Requests the prefab under this view's id, loads the atlas that Release unloads, and
        // shows a loading overlay unless one exists; StateOpen_Main removes it.
        m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(
                                    cache:    true,
                                    name:     PREFAB_NAME,
                                    callback: null));

        appUIAtlasContainer.instance.AtlasLoad("atlas_charactericondivision", true);

        if (!NGUILoading.HasInstance())
        {
            NGUILoading.Create("loading", false);
        }
    }

    /// <summary>
    /// 状態「読込: メイン」.
    /// </summary>
    protected override void StateLoad_Main(sysStateMachine state)
    {
        // Step 0 waits for the prefab request. The next step, numbered NONE_ANIM_CLOSE (10),
        // attaches the prefab and runs SetupButton. Step 20 hands over to the base once neither
        // the lent categories nor the pool reports an icon still being set up.
        switch (state.proc)
        {
            case 0:
            {
                if (m_Requests.IsBusy())
                {
                    return;
                }

                state.proc = NONE_ANIM_CLOSE;
            } break;

            case NONE_ANIM_CLOSE:
            {
                // Prefabをぶら下げる.
                sysAssetLoader.RequestInfo info = m_Requests.Get(GetId());
                if (info != null)
                {
                    SetupLoadedWindowObject(info);
                    SetupButton();
                }

                state.proc = 20;
            } break;

            case 20:
            {
                bool isSetupedAllIcons = true;
                isSetupedAllIcons &= (m_ActiveIcons.Find((IconCategory o) => { return !o.IsIconsSetuped(); }) == null);
                isSetupedAllIcons &= (m_DisableIcons.Find((Icon o) => { return !o.isIconSetuped; }) == null);

                if (isSetupedAllIcons)
                {
                    base.StateLoad_Main(state);
                }
            } break;
        }
    }

    /// <summary>
    /// 状態「読込: 終了」.
    /// </summary>
    protected override void StateLoad_End(sysStateMachine state)
    {
    }

    /// <summary>
    /// 状態「開く: 開始」.
    /// </summary>
    protected override void StateOpen_Begin(sysStateMachine state)
    {
        // Lays out icons for the current scroll position before opening; the base StateOpen_Begin
        // is instead called from StateOpen_Main step 30.
        ListUpdate(ref m_CategoryDataCach);
    }

    /// <summary>
    /// 状態「開く: メイン」.
    /// </summary>
    protected override void StateOpen_Main(sysStateMachine state)
    {
        // Steps: 0 shows the background, 10 restores scroll and lays out, 20 waits on the icons,
        // 30 waits briefly and opens.
        base.StateOpen_Main(state);

        switch (state.proc)
        {
            case 0:
            {
                NGUIWindowBase window = Window.backgroundDefault;
                GameObject obj = (window != null) ? window.gameObject : null;

                // Turns the default background on without animating it: its group 0 tweens are
                // disabled and sampled at their start.
                if (obj != null && !obj.activeSelf)
                {
                    obj.SetActive(true);

                    NGUITweenList.Group group = window.tweenList.GetGroup(0);
                    if (group != null && group.tweens != null)
                    {
                        for (int i = 0; i < group.tweens.Length; i++)
                        {
                            group.tweens[i].enabled = false;
                            group.tweens[i].ResetToBeginning();
                            group.tweens[i].Sample(0, false);
                        }
                    }
                }

                state.proc = NONE_ANIM_CLOSE;
            } break;

            case NONE_ANIM_CLOSE:
            {
                // 図鑑以外は前回のスクロール位置を復元する.
                if (m_Type != WindowType.COLLECTION)
                {
                    // Restores the saved scroll only after the first opening. Example: a back
                    // widget 2000 high in an 800-high panel leaves 1200 of travel, so a saved y of
                    // 1500 is clamped to 1200 and the clip offset y becomes -1200; with no travel
                    // it goes to 0.
                    if (!m_RegistDatas.isFirstAwake)
                    {
                        Vector3 scrollPos = m_RegistDatas.scrollPos;
                        Vector2 panelOffset = m_RegistDatas.panelOffset;
                        int moveableWidth = m_ScrollLoop.BackWidget.height - Mathf.CeilToInt(m_Panel.height);
                        scrollPos.y = (moveableWidth > 0) ? Mathf.Clamp(scrollPos.y, 0, moveableWidth) : 0;
                        panelOffset.y = -scrollPos.y;
                        m_UI.SetScrollPos(scrollPos, panelOffset);

                        // The scroll loop is updated so its visible area matches the new position
                        // before ListUpdate tests visibility.
                        m_ScrollLoop.Update();
                    }

                    m_RegistDatas.isFirstAwake = false;
                }

                // リスト更新で再オープン.
                ListUpdate(ref m_CategoryDataCach);

                state.proc = 20;
            } break;

            case 20:
            {
                // Updates the lent icons, then moves to step 30 when no category is lent or any
                // lent category's IsIconsSetuped returns true.
                m_ActiveIcons.ForEach((IconCategory o) => { o.Update(); });

                bool isIncomponentMomently  = (m_ActiveIcons.Count <= 0);
                bool isSetupedIconsMomently = (m_ActiveIcons.Find(
                    (IconCategory o) => { return !o.IsIconsSetuped(); }) != null);

                if (isIncomponentMomently || isSetupedIconsMomently)
                {
                    state.time = 0.0f;
                    state.proc = 30;
                }
            } break;

            case 30:
            {
                // Waits over 0.1 seconds after entering step 30, then starts the base open,
                // removes the loading overlay and parks the proc at 100, which no case handles.
                if (state.time > 0.1f)
                {
                    base.StateOpen_Begin(state);

                    if (NGUILoading.HasInstance())
                    {
                        NGUILoading.Destroy();
                    }

                    state.proc = 100;
                }
            } break;
        }
    }

    /// <summary>
    /// 状態「開く: 終了」.
    /// </summary>
    protected override void StateOpen_End(sysStateMachine state)
    {
        base.StateOpen_End(state);

        // Scroll bars are refreshed once the open animation has finished.
        m_UI.ScrollView.UpdateScrollbars();
    }

    /// <summary>
    /// 状態「閉じる: 終了」.
    /// </summary>
    protected override void StateClose_End(sysStateMachine state)
    {
        // Removes the evolve bit before saving; SubFilter toggles the bit, so this relies on
        // Refresh having set it for this mode.
        base.StateClose_End(state);

        Window.Disable();

        switch (m_Type)
        {
            case WindowType.SELECT_EVOLVE:
                SubFilter(FILTER.ABLE_EVOLVE);
                break;
        }

        // The collection saves nothing, so the next non-collection opening restores what the last
        // non-collection one left.
        if (m_Type != WindowType.COLLECTION)
        {
            Vector3 scrollPos;
            Vector2 panelOffset;
            bool result = m_UI.GetScrollPos(out scrollPos, out panelOffset);
            if (result)
            {
                m_RegistDatas.scrollPos = scrollPos;
                m_RegistDatas.panelOffset = panelOffset;
            }

            m_RegistDatas.filter        = m_Filter;
            m_RegistDatas.sortType      = m_SortType;
            m_RegistDatas.iconType      = m_IconType;
            m_RegistDatas.attributeFilter   = m_AttributeFilter.ToArray();
            m_RegistDatas.weaponFilter      = m_WeaponFilter.ToArray();
            m_RegistDatas.jobFilter         = m_JobFilter.ToArray();
            // Marks whether the job choice covered every enabled job, which decides in SetupButton
            // whether the saved job list is used.
            m_RegistDatas.isRegistJobFilterAll = m_JobFilter.Count >= m_EnableJobs.Count;
        }
    }

    /// <summary>
    /// 状態「メイン: メイン」.
    /// </summary>
    protected override void StateMain_Main(sysStateMachine state)
    {
        // 自身のコンポーネントを拾っておく.
        if (m_SpringPanel == null && m_ScrollLoop != null)
        {
            // The SpringPanel is looked up lazily and kept once found. While it is enabled, the
            // list is re-laid every frame so icons follow a flick after the finger lifts.
            m_SpringPanel = m_ScrollLoop.gameObject.GetComponent<SpringPanel>();
        }

        // フリック時に再描画を行う.
        if (m_SpringPanel != null && m_SpringPanel.enabled)
        {
            OnDrag();
        }
    }

    public override void OnActiveEnable()
    {
        // When the view becomes active again, picked units that are now locked are dropped from
        // m_Selects, their icons untinted, and the material summary or sale totals updated.
        // Afterwards the list is refreshed, except on the very first activation and right after
        // OnDecision_Sale cleared m_IsRefresh.
        base.OnActiveEnable();

        // アクティブになった時に、ロックされていたら解除する.
        for (int i = 0; m_Selects != null && i < m_Selects.Count; i++)
        {
            bool isLock = appPlayerPrefs.IsLockUnit(m_Selects[i]);
            if (isLock)
            {
                long id = m_Selects[i];
                Icon[] lockIcons = GetIconsInActive(id);
                for (int j = 0; lockIcons != null && j < lockIcons.Length; j++)
                {
                    Icon icon = lockIcons[j];
                    appUICharaDataIcon dataIcon = (icon != null) ? icon.dataIcon : null;
                    appUICharaIcon charaIcon = (dataIcon != null) ? dataIcon.charaIcon : null;
                    if (charaIcon != null)
                    {
                        charaIcon.FreeColor(Color.white);
                    }
                        
                    m_Selects.Remove(id);
                    if (m_UI != null)
                    {
                        if (m_Type == WindowType.SELECT_MATERIAL)
                        {
                            // 素材一覧.
                            SetCompositeParams();
                            UICompositeSelectWindow composite = m_UI.CompositeSelect;
                            if (composite != null)
                            {
                                composite.SetButtonResetEnable(m_Selects.Count > 0);
                            }
                        }
                        else if (m_Type == WindowType.SALE)
                        {
                            // 売却.
                            appCharaParam.Data data = dataIcon.paramData;
                            if (data != null)
                            {
                                m_UI.Sale.Sub(data.GetPrice());
                            }

                            UISaleWindow sale = m_UI.Sale;
                            if (sale != null)
                            {
                                if (m_Selects.Count > 0)
                                {
                                    sale.SetButtonResetEnable(true);
                                }
                                else
                                {
                                    sale.SetButtonResetEnable(false);
                                    sale.SetValue(0L, 0);
                                }
                            }
                        }
                    }
                }

                // 削除した分インデックスを戻す.
                m_Selects.Remove(id);
                i--;
            }
        }

        if (m_IsRefresh)
        {
            Refresh(true, false);
        }
        m_IsRefresh = true;
    }

    public void OnDrag()
    {
        // Reruns layout for the current scroll position; also called every frame from
        // StateMain_Main during a spring motion.
        ListUpdate(ref m_CategoryDataCach);
    }

    protected override bool OnTouchClose(sysEventController.Message msg)
    {
        // Leaving composite mode clears the selected base in appHomeParams.
        base.OnTouchClose(msg);

        if (m_Type == WindowType.COMPOSITE)
        {
            appHomeParams.Instance.SetSelected(0L);
        }

        return false;
    }

    /// <summary>
    /// 「編成」イベント.
    /// ボタン押下時の 変更元、変更先を記録.
    /// </summary>
    private bool OnSelectOrganize(sysEventController.Message msg)
    {
        // iconId identifies the pressed lent icon; taps on empty icons, on pooled icons or with no
        // deck do nothing.
        int iconId = msg.GetValueInt("iconId");
        var fromIcon = GetIconFromIconId(iconId);
        var toIcon = (fromIcon != null) ? fromIcon.dataIcon : null;

        if (toIcon == null)
        {
            return false;
        }

        if (toIcon.isEmpty)
        {
            return false;
        }

        long toId = toIcon.dataId;
		if (m_Deck == null) {
			return false;
		}
		
        // Tapping the unit already in the edited slot removes it from the deck and saves at once.
        if (toId == m_SelectIdInDeck)
        {
            m_Deck.Remove(m_SelectIdxInDeck);
            OnDecision_Organize();

            appSoundManager.instance.PlaySE("btnNext");
            return false;
        }

        // When the slot holds a real unit, a confirm view asks first and its OK runs ChangeUnit;
        // an empty slot is filled straight away.
        if (appNetworkUtil.IsValidServerId(m_SelectIdInDeck))
        {
            appHomeConfirmUnitSwitchView view = new appHomeConfirmUnitSwitchView("confirmSwirch", m_SelectIdInDeck, toId);
            if (view != null)
            {
                view.SetOnOK(ChangeUnit);
                viewController.Push(view.GetId(), view);
            }
        }
        else
        {
            ChangeUnit(toId);
        }

        appSoundManager.instance.PlaySE("btnNext");
        return false;
    }

    /// <summary>
    /// 編成ユニットの交換処理.
    /// </summary>
    /// <param name="addId">交換先.</param>
    private void ChangeUnit(long addId)
    {
        // Scans four slots for the unit in the edited slot, the source, and the tapped unit, the
        // target. With both in the deck their member data is swapped; otherwise the tapped id goes
        // into the edited slot. Example: deck A, B, C, D, editing slot 1 (B) and tapping D puts D
        // in slot 1 and B in slot 3; tapping E, not in the deck, only puts E in slot 1.
        const int MAX_UNIT = 4;
        int targetIdx = -1;
        appPlayerPrefs.UserDeckParam.MemberParam source = null;
        appPlayerPrefs.UserDeckParam.MemberParam target = null;
        for (int i = 0; i < MAX_UNIT; i++)
        {
            appPlayerPrefs.UserDeckParam.MemberParam memData = m_Deck.GetParam(i);
            if (memData == null)
            {
                continue;
            }
            
            // 交換元の探索.
            if(m_SelectIdInDeck == memData.id)
            {
                source = memData;
            }

            // 交換先の探索.
            if (addId == memData.id)
            {
                targetIdx = i;
                target = memData;
            }
        }

        // 交換元にデッキへ所属していないキャラがいるか.
        if (m_SelectIdxInDeck >= 0 && m_SelectIdxInDeck < MAX_UNIT)
        {
            if (source != null && target != null)
            {
                m_Deck.Add(m_SelectIdxInDeck, target);
            }
            else
            {
                m_Deck.Add(m_SelectIdxInDeck, addId);
            }
        }

        // 交換先にデッキに所属しているキャラがいるか.
        if (targetIdx >= 0 && targetIdx < MAX_UNIT)
        {
            if (source != null && target != null)
            {
                m_Deck.Add(targetIdx, source);
            }
            else
            {
                m_Deck.Add(targetIdx, m_SelectIdInDeck);
            }
        }

        OnDecision_Organize();
    }

    /// <summary>
    /// 編成情報の編集と、PlayerPrefsへの反映.
    /// </summary>
    private void OnDecision_Organize()
    {
		// A deck with members but no leader gets slot 0 as leader before it is saved.
		if (m_Deck.GetLeaderParam() == null && m_Deck.GetValidMemberCount() > 0) {
			// 編成選択対象にリーダーが設定されていない場合は、
			// 先頭スロットにリーダーを設定する.
			m_Deck.SetLeader(0);
		}

        bool isDeckInHistory = appHomeParams.Instance.IsDeckInHistory;
        int deckIndex = appHomeParams.Instance.DeckIndex;
        // Writes back by the same rule the constructor used to pick the deck; own decks receive
        // another copy so later edits to m_Deck stay separate.
        if (isDeckInHistory
         || (deckIndex < 0))
        {
            appPlayerPrefs.deckData.ChangeDeck(appHomeParams.Instance.QuestId, m_Deck);
        }
        else
        {
            appPlayerPrefs.ownDecks[deckIndex] = m_Deck.Copy();
        }

        appPlayerPrefs.SavePlayer();

        appHomeParams.Instance.BuddyData = m_BuddyData;

        // Closes the list once the deck has been saved.
        OnTouchClose(null);
    }

    /// <summary>
    /// 合成のアイコンタッチ.
    /// 合成先、合成元を記録する.
    /// </summary>
    /// <returns>ビュー切り替えフラグ.</returns>
    /// <param name="msg">Message.</param>
    private bool OnSelectComposite(sysEventController.Message msg)
    {
        // A unit already at max level asks for confirmation before the composite view opens; Yes
        // does the same as a normal tap and No does nothing. Units not found in player data only
        // play the sound.
        int iconId = msg.GetValueInt("iconId");
        var toIcon = GetIconFromIconId(iconId);
        if (toIcon != null)
        {
            appUICharaDataIcon padIcon = toIcon.dataIcon;
            if (padIcon == null || padIcon.isEmpty)
            {
                return false;
            }

            appNetworkElement.DataChara charaData;
            if (appPlayerPrefs.TryGetCharaData(padIcon.dataId, out charaData))
            {
                appCharaParam.Data param = (charaData.param != null) ? charaData.param.root as appCharaParam.Data : null;
                if (param == null)
                {
                    return false;
                }

                if ((int)charaData.level >= param.GetLvMax())
                {
                    appCommonWindowView view = new appCommonWindowView("levelMax", appCommonWindowView.WindowType.DOUBLE, false);
                    if (view != null)
                    {
                        appMessageParam.MessageSet mes = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Unit", "List");
                        if (mes != null)
                        {
                            view.SetTitle(mes.GetString("levelMaxTitle"));
                            view.SetMessage(mes.GetString("levelMaxMessage"));
                        }
                        
                        mes = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Common", "Button");
                        if (mes != null)
                        {
                            view.SetButtonLabel(mes.GetString("yes"), 0);
                            view.SetButtonLabel(mes.GetString("no"), 1);

                            view.SetOnDoubleLeft(
                                () =>
                                {
                                    appHomeParams.Instance.SetSelected(toIcon.dataIcon.dataId);
                                    viewController.ClosePush(
                                        "unitComposite",
                                        new appHomeUnitCompositeView("unitComposite", toIcon.dataId));
                                });

                            view.SetOnDoubleRight(
                                () =>
                                {
                                    // 何もしない.
                                });
                        }

                        viewController.Push(view.GetId(), view);
                    }
                }
                else
                {
                    appHomeParams.Instance.SetSelected(toIcon.dataIcon.dataId);
                    viewController.ClosePush(
                        "unitComposite",
                        new appHomeUnitCompositeView("unitComposite", toIcon.dataId));
                }
            }
        }

        appSoundManager.instance.PlaySE("btnNext");
        return false;
    }

    private bool OnSelectMaterial(sysEventController.Message msg)
    {
        // The composite base, locked units, deck members and the friend rental unit cannot become
        // materials.
        int iconId = msg.GetValueInt("iconId");
        var iconIndex = GetIconFromIconId(iconId);

        if (iconIndex != null)
        {
            appUICharaDataIcon dataIcon = iconIndex.dataIcon;
            if (dataIcon == null || dataIcon.isEmpty)
            {
                return false;
            }

            appUICharaIcon icon = dataIcon.charaIcon;
            // 素材に選択できないものはスルー.
            if (appHomeParams.Instance.Selected == dataIcon.dataId)
            {
                return false;
            }

            if(dataIcon.isLock)
            {
                return false;
            }

            // 編成中.
            if (m_InDeckIds.Contains(dataIcon.dataId))
            {
                return false;
            }

            // フレ借中.
            if (appPlayerPrefs.IsFriendRentalUnit(dataIcon.dataId))
            {
                return false;
            }
            
            if (icon != null)
            {
                // 未選択なら選択カーソル化、選択中なら解除.
                if (!m_Selects.Contains(dataIcon.dataId))
                {
                    // At most NONE_ANIM_CLOSE (10) materials can be picked; a new pick shows its
                    // 1-based pick number.
                    if (m_Selects.Count >= NONE_ANIM_CLOSE)
                    {
                        return false;
                    }
                    
                    m_Selects.Add(dataIcon.dataId);

                    icon.Index.Activate();
                    icon.Select(m_Selects.Count);

                    appSoundManager.instance.PlaySE("btnNext");
                }
                else
                {
                    icon.Index.Disactivate();
                    icon.FreeColor(Color.white);

                    // After an unpick the remaining picks are renumbered: with picks A, B and C,
                    // removing A leaves B showing 1 and C showing 2.
                    m_Selects.Remove(dataIcon.dataId);
                    SelectedIconsIncrement();

                    appSoundManager.instance.PlaySE("btnBack");
                }
            }
        }

        // UIの更新処理.
        if (m_Type == WindowType.SELECT_MATERIAL)
        {
            // The summary is recomputed after every tap, including rejected ones that reach this
            // point.
            SetCompositeParams();
        }

        m_UI.CompositeSelect.SetButtonResetEnable(m_Selects.Count > 0);

        return false;
    }

    private bool OnReset(sysEventController.Message msg)
    {
        // Shared by both reset buttons. Clears the number and tint of every picked unit that has a
        // lent icon, empties m_Selects, then zeroes the mode's summary; material mode shows the
        // base unit's own level and luck again.
        for (int i = 0; i < m_Selects.Count; i++)
        {
            long id = m_Selects[i];
            Icon[] resetIcons = GetIconsInActive(id);
            for (int j = 0; resetIcons != null && j < resetIcons.Length; j++)
            {
                appUICharaDataIcon dataIcon = resetIcons[j].dataIcon;
                appUICharaIcon icon = (dataIcon != null) ? dataIcon.charaIcon : null;
                if (icon != null)
                {
                    icon.Index.Disactivate();
                    icon.FreeColor(Color.white);
                }
            }
        }
        m_Selects.Clear();

        // ラベルをゼロへ.
        if (m_Type == WindowType.SELECT_MATERIAL)
        {
            long id = appHomeParams.Instance.Selected;
            appNetworkElement.DataChara data;
            appPlayerPrefs.TryGetCharaData(id, out data);
            appCharaParam.Data param = (data.param != null) ? data.param.root as appCharaParam.Data : null;
            m_UI.CompositeSelect.SetEmpirical(0);
            m_UI.CompositeSelect.SetLevel((int)data.level, param, (int)data.extend_hp, (int)data.extend_attack, (int)data.extend_speed);
            m_UI.CompositeSelect.SetCost(0);
            m_UI.CompositeSelect.SetLuck(data.luck, data.bonus_luck, data.extend_luck);
        }
        else
        if (m_Type == WindowType.SALE)
        {
            m_UI.Sale.SetValue(0L, 0);
        }

        m_UI.CompositeSelect.SetButtonResetEnable(false);
        m_UI.Sale.SetButtonResetEnable(false);

        appSoundManager.instance.PlaySE("btnBack");
        return false;
    }

    private bool OnDecision_Material(sysEventController.Message msg)
    {
        // 素材リストの決定.
        appHomeParams.Instance.Materials.Clear();
        // Copies the picks in order into appHomeParams.Materials, where the next opening's
        // constructor reads them back.
        for (int i = 0; i < m_Selects.Count; i++)
        {
            appHomeParams.Instance.Materials.Add(m_Selects[i]);
        }

        // リストを閉じる.
        OnTouchClose(msg);

        return false;
    }

    private bool OnUnitStatus(sysEventController.Message msg)
    {
        // Picks the status view's mode and id from the icon's param type. In the collection it
        // shows the unit at max level with its extra caps and hides the level and luck controls.
        // The New marker is cleared after the view is pushed.
        appUICharaDataIcon dataIcon = null;
        int iconId = msg.GetValueInt("iconId");
        var icon = GetIconFromIconId(iconId);
        if (icon != null)
        {
            dataIcon = icon.dataIcon;
        }

        if (dataIcon == null || dataIcon.isEmpty)
        {
            return false;
        }

        appHomeUnitStatusView.ViewMode mode = appHomeUnitStatusView.ViewMode.DATA;
        long id = 0L;
	    switch (dataIcon.paramType)
        {
            case appUICharaDataIcon.ParamType.UNIT:
                mode = appHomeUnitStatusView.ViewMode.DATA;
                id = dataIcon.dataId;
                break;
            case appUICharaDataIcon.ParamType.FRIEND:
                mode = appHomeUnitStatusView.ViewMode.FRIEND;
                id = dataIcon.friendId;
                break;
            case appUICharaDataIcon.ParamType.PARAM:
                mode = appHomeUnitStatusView.ViewMode.PARAM;
                id = dataIcon.paramId;
                break;
        }
        
        appHomeUnitStatusView view = new appHomeUnitStatusView("unitStatus", id, mode);
        if (view != null)
        {
            if (m_Type == WindowType.COLLECTION)
            {
                appCharaParam.Data data = dataIcon.paramData;
                if (data != null)
                {
                    view.SetLevel(data.GetLvMax());

                    // Multiplies by 0.001 and floors, the same scaling
                    // UICompositeSelectWindow.SetLevel uses, so 12345 becomes 12.
                    float hp  = Mathf.Floor(data.GetExtLifeMax() * 0.001f);
                    float atk = Mathf.Floor(data.GetExtAtkMax() * 0.001f);
                    float spd = Mathf.Floor(data.GetExtSpdMax() * 0.001f);
                    view.SetExtParams(hp, atk, spd);
                }
                view.SetIsLevelActive(false);
                view.SetIsLuckActive(false);
            }
            viewController.Push(view.GetId(), view);
        }

        dataIcon.SetNewDisp(false);
        return false;
    }

    private bool OnSelectEvolve(sysEventController.Message msg)
    {
        // Opens the evolve view for the tapped unit, closing this list.
        int iconId = msg.GetValueInt("iconId");
        var icon = GetIconFromIconId(iconId);
        appUICharaDataIcon dataIcon = (icon != null) ? icon.dataIcon : null;

        if (dataIcon == null || dataIcon.isEmpty)
        {
            return false;
        }

        viewController.ClosePush(
            layerId: "unitEvolve",
            view: new appHomeUnitEvolveView("unitEvolve", icon.dataId));
        appSoundManager.instance.PlaySE("btnNext");
        return false;
    }

    private bool OnSelectSale(sysEventController.Message msg)
    {
        // Same eligibility rules and cap of 10 as materials, but each pick also adds the unit's
        // price to the sale total and each unpick subtracts it.
        int iconId = msg.GetValueInt("iconId");
        var icon = GetIconFromIconId(iconId);

        if (icon == null)
        {
            return false;
        }

        appUICharaDataIcon dataIcon = icon.dataIcon;
        if (dataIcon == null || dataIcon.isEmpty)
        {
            return false;
        }

        appUICharaIcon uiIcon = dataIcon.charaIcon;
        if(dataIcon.isLock)
        {
            return false;
        }

        // 編成中.
        if (m_InDeckIds.Contains(dataIcon.dataId))
        {
            return false;
        }

        // フレ借中.
        if (appPlayerPrefs.IsFriendRentalUnit(dataIcon.dataId))
        {
            return false;
        }

        if (uiIcon != null)
        {
            // 売却は素材と違い、最大数はセットしておく.
            if (!m_Selects.Contains(dataIcon.dataId))
            {
                if (m_Selects.Count >= NONE_ANIM_CLOSE)
                {
                    return false;
                }

                m_Selects.Add(dataIcon.dataId);

                uiIcon.Index.Activate();
                uiIcon.Select(m_Selects.Count);
                
                if (dataIcon.paramData != null)
                {
                    m_UI.Sale.Add(dataIcon.paramData.GetPrice());
                }

                appSoundManager.instance.PlaySE("btnNext");
            }
            else
            {
                uiIcon.Index.Disactivate();
                uiIcon.FreeColor(Color.white);

                m_Selects.Remove(dataIcon.dataId);
                if (dataIcon.paramData != null)
                {
                    m_UI.Sale.Sub(dataIcon.paramData.GetPrice());
                }
                SelectedIconsIncrement();

                appSoundManager.instance.PlaySE("btnBack");
            }
        }

        m_UI.Sale.SetButtonResetEnable(m_Selects.Count > 0);

        return false;
    }

    private bool OnDecision_Sale(sysEventController.Message msg)
    {
        // １体も選択していない可能性が高い.
        if (m_Selects == null || m_Selects.Count <= 0)
        {
            return false;
        }

        // Clearing m_IsRefresh makes the OnActiveEnable that follows the confirm popup skip its
        // Refresh; OnSaleSuccess sets it back.
        m_IsRefresh = false;

        // 本当に売却しますか？.
        appCommonWindowView view = new appCommonWindowView("saleConfirm", appCommonWindowView.WindowType.ICON);
        if (view != null)
        {
            // One icon entry per pick; an id not found in player data leaves a null entry.
            appCommonWindowView.CharaParams[] charaParams = new appCommonWindowView.CharaParams[m_Selects.Count];
            for (int i = 0; i < charaParams.Length; i++)
            {
                appNetworkElement.DataChara chara;
                if (appPlayerPrefs.TryGetCharaData(m_Selects[i], out chara))
                {
                    charaParams[i] = new appCommonWindowView.CharaParams(
                                            chara.id,
                                            (int)chara.level,
                                            chara.luck,
                                            chara.bonus_luck,
                                            chara.extend_luck);
                }
            }

            appMessageParam.MessageSet mes = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Unit", "SaleConfirm");
            if (mes != null)
            {
                view.SetTitle(mes.GetString("title"));
                view.SetMessage(mes.GetString("message"));
            }

            mes = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.COMMON, "System", "base");
            if (mes != null)
            {
                view.SetButtonLabel(mes.GetString("yes"), 0);
                view.SetButtonLabel(mes.GetString("no"), 1);
            }

            // Yes leads to OnSaleCheckRarity.
            view.SetOnIconLeft(OnSaleCheckRarity);
            view.SetCharaParams(charaParams);
            view.SetCharaIconType(appUICharaDataIcon.DispType.LEVEL);

            viewController.Push(view.GetId(), view);
            appSoundManager.instance.PlaySE("btnNext");
        }

        return false;
    }

    private void OnSaleCheckRarity()
    {
        // Units returned by CheckRarityOver for CHECK_RARITY (3) get a second confirmation listing
        // them, with <n> in its message replaced by 3; with none the sale goes ahead at once.
        long[] ids = m_Selects.ToArray();
        appNetworkElement.DataChara[] checkHitRarityCharas = appUIUtil.CheckRarityOver(ids, CHECK_RARITY);

        // チェックに引っ掛かってない場合、売却確認を挟まない.
        if (checkHitRarityCharas == null || checkHitRarityCharas.Length <= 0)
        {
            OnSaled();
            return;
        }

        // 貴重なデータが売られるかもしれないので、一応安全確認を挟む.
        appCommonWindowView view = new appCommonWindowView("saleConfirm", appCommonWindowView.WindowType.ICON);
        if (view != null)
        {
            appMessageParam.MessageSet mes = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Unit", "RarityConfirm");
            if (mes != null)
            {
                view.SetTitle(mes.GetString("title"));
                
                string str = mes.GetString("message");
                str = str.Replace("<n>", CHECK_RARITY.ToString());

                view.SetMessage(str);
            }

            mes = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.COMMON, "System", "base");
            if (mes != null)
            {
                view.SetButtonLabel(mes.GetString("yes"), 0);
                view.SetButtonLabel(mes.GetString("no"), 1);
            }

            appCommonWindowView.CharaParams[] charaParams = new appCommonWindowView.CharaParams[checkHitRarityCharas.Length];
            for (int i = 0; i < charaParams.Length; i++)
            {
                charaParams[i] = new appCommonWindowView.CharaParams(
                    checkHitRarityCharas[i].id,
                    (int)checkHitRarityCharas[i].level,
                    checkHitRarityCharas[i].luck,
                    checkHitRarityCharas[i].bonus_luck,
                    checkHitRarityCharas[i].extend_luck);
            }
            view.SetCharaParams(charaParams);
            view.SetCharaIconType(appUICharaDataIcon.DispType.LEVEL);
            view.SetOnIconLeft(OnSaled);

            viewController.Push(view.GetId(), view);
        }
    }

    /// <summary>
    /// キャラクターを売却.
    /// </summary>
    private void OnSaled()
    {
        // Refuses when fewer than four units would remain, for example 10 owned and 7 picked.
        // Otherwise sends every picked id in one sell request, shows a connecting overlay and
        // blocks input until success or error.
        if (IsSaleFailed(appPlayerPrefs.charaDatas.Length, m_Selects.Count))
        {
            // 売却不可.
            appCommonWindowView view = new appCommonWindowView("cannotSale", appCommonWindowView.WindowType.SINGLE, false);
            if (view != null)
            {
                appMessageParam.MessageSet mes = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Unit", "Sale");
                if (mes != null)
                {
                    view.SetTitle(mes.GetString("cannotTitle"));
                    view.SetMessage(mes.GetString("cannotMessage"));
                }

                string str = appLocalMessageParam.GetString(
                    appLocalMessageParam.Category.COMMON,
                    "System",
                    "base",
                    "ok");
                view.SetButtonLabel(str, 0);

                viewController.Push(view.GetId(), view);
            }

            return;
        }

        long[] ids = m_Selects.ToArray();
        appNetElm_CharSell element = new appNetElm_CharSell(new appNetElm_CharSell.Request(){ user_char_ids = ids });
        if (element != null)
        {
            element.OnSuccess       = OnSaleSuccess;
            element.OnErrBegin      = OnSaleErrorBegin;
            element.OnError         = OnSaleError;
        }
        appNetwork.instance.RequestAdd(element);

        if (!NGUILoading.HasInstance())
        {
            NGUILoading.Create("connecting");
        }

        OnInputDisable();
    }

    /// <summary>
    /// SaleCharaの成功イベント.
    /// 売却したキャラの選択状態を解除する.
    /// </summary>
    /// <param name="elm">Elm.</param>
    private void OnSaleSuccess(appNetworkElement elm)
    {
        // 売却成功レスポンス取得.
        appNetElm_CharSell.Response response = elm.GetResponse<appNetElm_CharSell.Response>();
        // Stores the returned user and unit data first, so the Refresh below fetches the box after
        // the sale and DisableLostIcon returns icons of sold units to the pool.
        if (response != null)
        {
            appPlayerPrefs.playerData = response.user;
            appPlayerPrefs.SetCharaData(response.user_chars);
            appPlayerPrefs.SavePlayer();
        }

        // １つ１つ、ID を探して、アクティブにしたオブジェクトの選択状態を解除する.
        for (int i = 0; i < m_Selects.Count; i++)
        {
            long id = m_Selects[i];
            Icon[] releaseIcons = GetIconsInActive(id);

            for (int j = 0; releaseIcons != null && j < releaseIcons.Length; j++)
            {
                appUICharaDataIcon dataIcon = releaseIcons[j].dataIcon;
                appUICharaIcon icon = (dataIcon != null) ? dataIcon.charaIcon : null;
                if (icon != null)
                {
                    icon.FreeColor(Color.white);
                    icon.Index.Disactivate();
                }
            }
        }
        m_Selects.Clear();

        m_UI.Sale.Clear();
        m_UI.Sale.SetButtonResetEnable(false);

        m_IsRefresh = true;
        Refresh(isUpdate: true, isDisableAll: false);

        if (NGUILoading.HasInstance())
        {
            NGUILoading.Destroy();
        }

        OnInputEnable();
    }

    private void OnSaleErrorBegin()
    {
        // Removes the overlay as soon as an error starts being handled.
        if (NGUILoading.HasInstance())
        {
            NGUILoading.Destroy();
        }
    }

    private void OnSaleError(appNetworkElement elm)
    {
        // Input comes back on error; the picks stay as they were.
        OnInputEnable();
    }

    private bool OnFriendRental(sysEventController.Message msg)
    {
        // A tap only rebinds the preview; nothing is sent until the decision is confirmed.
        int iconId = msg.GetValueInt("iconId");
        var icon = GetIconFromIconId(iconId);
        appUICharaDataIcon dataIcon = (icon != null) ? icon.dataIcon : null;

        if (dataIcon == null || dataIcon.isEmpty)
        {
            return false;
        }

        m_UI.FriendRental.Icon.SetCharaDataId(icon.dataId);

        appSoundManager.instance.PlaySE("btnNext");
        return false;
    }

    private bool OnDecision_FriendRental(sysEventController.Message msg)
    {
        // 本当にフレレンしますか？.
        appCommonWindowView view = new appCommonWindowView("confirmFriendRental", appCommonWindowView.WindowType.ICON, false);
        if (view != null)
        {
            appMessageParam.MessageSet mes = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Unit", "FriendRental");
            if (mes != null)
            {
                view.SetTitle(mes.GetString("title"));
                view.SetMessage(mes.GetString("message"));
            }

            mes = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.COMMON, "System", "base");
            if (mes != null)
            {
                view.SetButtonLabel(mes.GetString("yes"), 0);
                view.SetButtonLabel(mes.GetString("no"), 1);
            }

            appUICharaDataIcon icon = m_UI.FriendRental.Icon;
            appNetworkElement.DataChara chara;
            appPlayerPrefs.TryGetCharaData(icon.dataId, out chara);
            appCommonWindowView.CharaParams[] charaParams = new appCommonWindowView.CharaParams[]
                {
                    new appCommonWindowView.CharaParams(
                            chara.id,
                            (int)chara.level,
                            chara.luck,
                            chara.bonus_luck,
                            chara.extend_luck)
                };
            view.SetCharaParams(charaParams);
            view.SetCharaIconType(icon.Disp);

            view.SetOnIconLeft(OnFixedFriendRental);

            viewController.Push(view.GetId(), view);
            appSoundManager.instance.PlaySE("btnBack");
        }

        return false;
    }

    private void OnFixedFriendRental()
    {
        // Sends the preview's unit id as the new leader.
        appNetElm_UserSetLeaderChar unit = new appNetElm_UserSetLeaderChar(new appNetElm_UserSetLeaderChar.Request() { user_char_id = m_UI.FriendRental.Icon.dataId });
        unit.OnSuccess      = OnFixedFriendRentalSuccess;
        unit.OnErrBegin     = OnFixedFriendRentalErrorBegin;
        unit.OnError        = OnFixedFriendRentalError;
        appNetwork.instance.RequestAdd(unit);

        if (!NGUILoading.HasInstance())
        {
            NGUILoading.Create("connecting");
        }

        OnInputDisable();
    }

    private void OnFixedFriendRentalSuccess(appNetworkElement elm)
    {
        // The rental id is stored before the response is read; the view only pops when a response
        // is present.
        appPlayerPrefs.SetFriendRentalId(m_UI.FriendRental.Icon.dataId);
        appNetElm_UserSetLeaderChar.Response response = elm.GetResponse<appNetElm_UserSetLeaderChar.Response>();
        if (response != null)
        {
            appPlayerPrefs.playerData = response.user;
            appPlayerPrefs.SavePlayer();

            viewController.Pop();
        }

        if (NGUILoading.HasInstance())
        {
            NGUILoading.Destroy();
        }

        OnInputEnable();
    }

    private void OnFixedFriendRentalErrorBegin()
    {
        if (NGUILoading.HasInstance())
        {
            NGUILoading.Destroy();
        }
    }

    private void OnFixedFriendRentalError(appNetworkElement elm)
    {
        OnInputEnable();
    }

    private bool OnSortOpen(sysEventController.Message msg)
    {
        // Opens the sort popup with the current sort highlighted.
        if (m_UI.Sort != null)
        {
            m_UI.Sort.Activate(m_SortType);
        }

        appSoundManager.instance.PlaySE("btnNext");
        return false;
    }

    private bool OnSortSelect(sysEventController.Message msg)
    {
        // Applies the sort sent by the button and rebuilds with every icon returned to the pool,
        // because grouping and positions can change completely.
        sysValue value;
        if (msg.valueList.TryGetField("type", out value))
        {
            appHomeUnitListView.SORT type = (appHomeUnitListView.SORT)value.v_int;
            SetSortType(type);
            Refresh(isUpdate: true, isDisableAll: true);
        }

        if (m_UI.Sort != null)
        {
            m_UI.Sort.Deactivate();
        }

        return false;
    }

    private bool OnSortClose(sysEventController.Message msg)
    {
        if (m_UI.Sort != null)
        {
            m_UI.Sort.Deactivate();
        }

        appSoundManager.instance.PlaySE("btnNext");
        return false;
    }

    private bool OnFilterOpen(sysEventController.Message msg)
    {
        if (m_UI.Filter != null)
        {
            // The button's type is a FILTER value; only ATTRIBUTE, WEAPON and JOB open a pane.
            int type = msg.valueList.GetFieldInt("type");
            switch ((FILTER)type)
            {
                case FILTER.ATTRIBUTE:
                    m_UI.Filter.OpenAttribute();
                    break;

                case FILTER.WEAPON:
                    m_UI.Filter.OpenWeapon();
                    break;

                case FILTER.JOB:
                    m_UI.Filter.OpenJob();
                    break;
            }
        }

        appSoundManager.instance.PlaySE("btnNext");
        return false;
    }

    private bool OnFilterAttributeAll(sysEventController.Message msg)
    {
        // Flips All and sets every attribute item to All's new state; the filter itself only
        // changes on OK.
        FilterItem item = m_UI.Filter.AttributeAll;
        bool isCheck = item.IsCheck;

        // all結果を反映.
        if (isCheck)
        {
            item.UnCheck();
        }
        else
        {
            item.Check();
        }
        
        // 各属性反映.
        FilterItem[] filterItems = m_UI.Filter.Attributes;
        foreach (FilterItem filter in filterItems)
        {
            if (isCheck)
            {
                filter.UnCheck();
            }
            else
            {
                filter.Check();
            }
        }

        return false;
    }

    private bool OnFilterAttribute(sysEventController.Message msg)
    {
        if (m_UI == null || m_UI.Filter == null)
        {
            return false;
        }

        appHomeUnitListView.UIAttributeFilter filter = m_UI.Filter.Attribute;
        if (filter == null)
        {
            return false;
        }

        sysValue value;
        if (msg.valueList.TryGetField("type", out value))
        {
            // Check toggles and returns the new state: unchecking any item clears All, and
            // checking the last unchecked item sets All.
            bool isChecked = filter.Check(value.v_int);
            appSoundManager.instance.PlaySE(isChecked ? "btnNext" : "btnBack");

            // チェックが入っていない状態では、必ずall を解除する.
            if (!isChecked)
            {
                FilterItem item = filter.All;
                if (item.IsCheck)
                {
                    item.UnCheck();
                }
            }
            else
            // 全てチェック済みになっているなら、all にチェックを入れる.
            if (filter.IsCheckAll())
            {
                FilterItem item = filter.All;
                if (!item.IsCheck)
                {
                    item.Check();
                }
            }
        }

        return false;
    }

    private bool OnFilterWeaponAll(sysEventController.Message msg)
    {
        if (m_UI == null || m_UI.Filter == null)
        {
            return false;
        }

        appHomeUnitListView.UIWeaponFilter filter = m_UI.Filter.Weapon;
        if (filter == null)
        {
            return false;
        }

        // Flips the weapon All item and sets every weapon item to match.
        FilterItem all = filter.All;
        bool isCheck = all.IsCheck;

        // all結果を反映.
        if (isCheck)
        {
            all.UnCheck();
        }
        else
        {
            all.Check();
        }
        
        // 各武器反映.
        FilterItem[] weapons = filter.Items;
        foreach (FilterItem item in weapons)
        {
            if (isCheck)
            {
                item.UnCheck();
            }
            else
            {
                item.Check();
            }
        }

        return false;
    }

    private bool OnFilterWeapon(sysEventController.Message msg)
    {
        if (m_UI == null || m_UI.Filter == null)
        {
            return false;
        }

        appHomeUnitListView.UIWeaponFilter filter = m_UI.Filter.Weapon;
        if (filter == null)
        {
            return false;
        }

        sysValue value;
        if (msg.valueList.TryGetField("type", out value))
        {
            bool isChecked = filter.Check(value.v_int);
            appSoundManager.instance.PlaySE(isChecked ? "btnNext" : "btnBack");

            // チェックが入っていない状態では、必ずall を解除する.
            if (!isChecked)
            {
                FilterItem item = m_UI.Filter.WeaponAll;
                if (item.IsCheck)
                {
                    item.UnCheck();
                }
            }
            else
            // 全てチェック済みになっているなら、all にチェックを入れる.
            if (filter.IsCheckAll())
            {
                FilterItem item = m_UI.Filter.WeaponAll;
                if (!item.IsCheck)
                {
                    item.Check();
                }
            }
        }

        return false;
    }

    private bool OnFilterJobAll(sysEventController.Message msg)
    {
        if (m_UI == null || m_UI.Filter == null)
        {
            return false;
        }

        // Ticks every shown job checkbox; hidden jobs have no item, so they stay out.
        FilterItem[] items = m_UI.Filter.Jobs;
        if (items != null)
        {
            for (int i = 0; i < items.Length; i++)
            {
                FilterItem item = items[i];
                if (item == null)
                {
                    continue;
                }

                item.Check();
            }
        }

        appSoundManager.instance.PlaySE("btnNext");
        return false;
    }

    private bool OnFilterJobAllClear(sysEventController.Message msg)
    {
        if (m_UI == null || m_UI.Filter == null)
        {
            return false;
        }

        // Unticks every shown job checkbox.
        FilterItem[] items = m_UI.Filter.Jobs;
        if (items != null)
        {
            for (int i = 0; i < items.Length; i++)
            {
                FilterItem item = items[i];
                if (item == null)
                {
                    continue;
                }

                item.UnCheck();
            }
        }

        appSoundManager.instance.PlaySE("btnBack");
        return false;
    }

    private bool OnFilterJob(sysEventController.Message msg)
    {
        if (m_UI == null || m_UI.Filter == null)
        {
            return false;
        }

        appHomeUnitListView.UIJobFilter filter = m_UI.Filter.Job;
        if (filter == null)
        {
            return false;
        }

        sysValue value;
        if (msg.valueList.TryGetField("type", out value))
        {
            // Toggles one job and plays the matching sound; jobs have no All item to keep in step.
            bool isChecked = filter.Check(value.v_int);
            appSoundManager.instance.PlaySE(isChecked ? "btnNext" : "btnBack");
        }

        return false;
    }

    private bool OnFilterDecision(sysEventController.Message msg)
    {
        if (m_UI == null || m_UI.Filter == null)
        {
            return false;
        }

        // Rebuilds all three filter lists from the checkbox states and sets only the three bits
        // again, dropping any other bit such as RARITY; Refresh adds ABLE_EVOLVE back for the
        // evolve selector.
        ClearFilter();

        m_AttributeFilter.Clear();
        m_WeaponFilter.Clear();
        m_JobFilter.Clear();

        FilterItem[] items = m_UI.Filter.Attributes;
        for(int i = 0; items != null && i < items.Length; i ++)
        {
            FilterItem item = items[i];
            if(item == null)
            {
                continue;
            }
            if (item.IsCheck)
            {
                m_AttributeFilter.Add((appCommonParam.AttrType)item.Type);
            }
        }

        items = m_UI.Filter.Weapons;
        for(int i = 0; items != null && i < items.Length; i ++)
        {
            FilterItem item = items[i];
            if(item == null)
            {
                continue;
            }
            if (item.IsCheck)
            {
                m_WeaponFilter.Add((appCommonParam.WeaponType)item.Type);
            }
        }

        items = m_UI.Filter.Jobs;
        for(int i = 0; items != null && i < items.Length; i ++)
        {
            FilterItem item = items[i];
            if(item == null)
            {
                continue;
            }
            if (item.IsCheck)
            {
                m_JobFilter.Add((appCommonParam.JobType)item.Type);
            }
        }

        // 図鑑限定で、ジョブフィルターが外れている状態の場合、仕切り直し.
        if (m_Type == WindowType.COLLECTION && !IsJobFilterEnable())
        {
            // In the collection, when the chosen jobs cover every enabled job or no job is
            // enabled, the job filter is widened to every valid job.
            m_JobFilter.Clear();
            m_JobFilter.AddRange(m_ValidJobs.ToArray());
        }

        AddFilter(FILTER.ATTRIBUTE);
        AddFilter(FILTER.WEAPON);
        AddFilter(FILTER.JOB);

        if (m_UI.Filter != null)
        {
            m_UI.Filter.SetActive(false);
        }

        // Rebuilds with every icon returned to the pool, since the set of shown units changes.
        Refresh(isUpdate: true, isDisableAll: true);
        return false;
    }

    private bool OnFilterClose(sysEventController.Message msg)
    {
        // Closes without reading the checkboxes, so the filter in force stays as it was.
        if (m_UI.Filter != null)
        {
            m_UI.Filter.SetActive(false);
        }

        appSoundManager.instance.PlaySE("btnNext");
        return false;
    }

    /// <summary>
    /// Returns the input as it is when empty or when the mask is 0. Otherwise filters each
    /// category's units, replaces its list with the result and drops categories left empty, so the
    /// returned array can be shorter.
    /// </summary>
    private DataCategory[] Filter(
            DataCategory[] categoryDatas,
            int filter,
            bool isCollection)
    {
        if (categoryDatas == null || categoryDatas.Length <= 0)
        {
            return categoryDatas;
        }

        if (filter == (int)FILTER.NONE)
        {
            return categoryDatas;
        }

        List<DataCategory> dataCategorys = new List<DataCategory>();
        foreach (DataCategory categoryData in categoryDatas)
        {
            if (categoryData == null)
            {
                continue;
            }

            if (categoryData.charaDatas == null || categoryData.charaDatas.Count <= 0)
            {
                continue;
            }

            List<appNetworkElement.DataChara> nCharaDatas = Filter(categoryData.charaDatas, filter, isCollection);
            if (nCharaDatas != null && nCharaDatas.Count > 0)
            {
                categoryData.charaDatas = nCharaDatas;
                dataCategorys.Add(categoryData);
            }
        }
        return dataCategorys.ToArray();
    }

    /// <summary>
    /// キャラ情報からフィルターを行います.
    /// </summary>
    /// <returns>フィルターを通した新しいキャラ情報.</returns>
    /// <param name="in_list">フィルター前のリスト.</param>
    /// <param name="filter">フィルター名.</param>
    private List<appNetworkElement.DataChara> Filter(
            List<appNetworkElement.DataChara> in_list, 
            int filter,
            bool isCollection)
    {
        // Picked units always pass, so a pick never vanishes from view. Other units need param
        // data and must pass every test whose bit is set: evolve ability, minimum rarity, and
        // membership in the attribute, weapon and job lists. An empty list with its bit set
        // rejects every unpicked unit.
        List<appNetworkElement.DataChara> ln_list = new List<appNetworkElement.DataChara>();

        for (int i = 0; i < in_list.Count; i++)
        {
            appNetworkElement.DataChara dataChara = in_list[i];
            if (m_Selects.Contains(dataChara.id))
            {
                ln_list.Add(dataChara);
                continue;
            }

            appCharaParam.Data charParam = (dataChara.param != null) ? dataChara.param.root as appCharaParam.Data : null;
            if (charParam == null)
            {
                continue;
            }

            bool result = true;

            // 進化チェック.
            if ((filter & (int)FILTER.ABLE_EVOLVE) == (int)FILTER.ABLE_EVOLVE)
            {
                result &= IsAbleEvolve(dataChara, charParam);
            }
            // レアリティチェック.
            if ((filter & (int)FILTER.RARITY) == (int)FILTER.RARITY)
            {
                result &= IsRarityOver(dataChara, charParam, m_RarityFilter);
            }
            // 属性チェック.
            if ((filter & (int)FILTER.ATTRIBUTE) == (int)FILTER.ATTRIBUTE)
            {
                result &= (m_AttributeFilter.Contains(charParam.GetAttrType()));
            }
            // 武器チェック.
            if ((filter & (int)FILTER.WEAPON) == (int)FILTER.WEAPON)
            {
                result &= (m_WeaponFilter.Contains(charParam.GetWeaponType()));
            }
            // 職業チェック.
            if ((filter & (int)FILTER.JOB) == (int)FILTER.JOB)
            {
                result &= (m_JobFilter.Contains(charParam.GetJobType()));
            }
            
            if (result)
            {
                ln_list.Add(dataChara);
            }
        }

        return ln_list;
    }

    /// <summary>
    /// True when the param data lists any evolution or any mutation.
    /// </summary>
    private bool IsAbleEvolve(appNetworkElement.DataChara data, appCharaParam.Data charParam)
    {
        appCharaParam.Data.EvolveParam[] evolves = charParam.GetEvolves();
        appCharaParam.Data.MutateParam[] mutates = charParam.GetMutates();

        bool isAbleEvolve = (evolves != null && evolves.Length > 0);
        bool isAbleMutate = (mutates != null && mutates.Length > 0);
        return (isAbleEvolve || isAbleMutate);
    }

    /// <summary>
    /// Compares the master rarity with the threshold, inclusive.
    /// </summary>
    private bool IsRarityOver(appNetworkElement.DataChara data, appCharaParam.Data charParam, int threshold)
    {
        return (charParam.GetRarity() >= threshold);
    }

    /// <summary>
    /// フィルタの設定.
    /// </summary>
    /// <param name="mask">フィルタの番号.</param>
    public void SetFilter(appHomeUnitListView.FILTER mask)
    {
        // Replaces the whole mask.
        m_Filter = (int)mask;
    }

    /// <summary>
    /// フィルタの設定.
    /// </summary>
    /// <param name="mask">フィルタの番号.</param>
    public void SetFilter(appHomeUnitListView.FILTER mask, int value)
    {
        // The value is stored only for RARITY, as the minimum rarity.
        m_Filter = (int)mask;

        if (mask == FILTER.RARITY)
        {
            m_RarityFilter = value;
        }
    }

    /// <summary>
    /// フィルタを追加する
    /// </summary>
    /// <param name="mask">フィルタ項目の識別子.</param>
    public void AddFilter(appHomeUnitListView.FILTER mask)
    {
        // Bitwise OR, so adding a bit that is already set changes nothing.
        m_Filter |= (int)mask;
    }

    /// <summary>
    /// フィルタを追加する
    /// </summary>
    /// <param name="mask">フィルタ項目の識別子.</param>
    public void AddFilter(appHomeUnitListView.FILTER mask, int value)
    {
        // Same as the single argument form, plus the rarity threshold for RARITY.
        m_Filter |= (int)mask;

        if (mask == FILTER.RARITY)
        {
            m_RarityFilter = value;
        }
    }

    /// <summary>
    /// フィルタを削除する
    /// </summary>
    /// <param name="mask">フィルタ項目の識別子.</param>
    public void SubFilter(appHomeUnitListView.FILTER mask)
    {
        // Bitwise XOR: it clears a set bit but would set a clear one, so callers use it only when
        // the bit is known to be set.
        m_Filter ^= (int)mask;
    }

    /// <summary>
    /// フィルタをクリアする.
    /// </summary>
    public void ClearFilter()
    {
        // Sets the mask to 0, which Filter treats as no filtering at all.
        m_Filter = (int)FILTER.NONE;
    }

    /// <summary>
    /// Orders the categories, then each category's units in place; returns false for null or empty
    /// input.
    /// </summary>
    private bool Sort(
            ref appHomeUnitListView.DataCategory[] categoryDatas,
            appHomeUnitListView.SORT type)
    {
        if (categoryDatas == null || categoryDatas.Length <= 0)
        {
            return false;
        }

        List<appHomeUnitListView.DataCategory> listCategoryDatas = new List<appHomeUnitListView.DataCategory>();
        listCategoryDatas.AddRange(categoryDatas);

        Sort(ref listCategoryDatas, type);

        if (listCategoryDatas == null || listCategoryDatas.Count <= 0)
        {
            return false;
        }

        // カテゴリーの方ソート.
        categoryDatas = listCategoryDatas.ToArray();

        // カテゴリー内のソート.
        foreach (appHomeUnitListView.DataCategory categoryData in listCategoryDatas)
        {
            if (categoryData == null)
            {
                continue;
            }

            List<appNetworkElement.DataChara> charaDatas = categoryData.charaDatas;
            Sort(ref charaDatas, type);
        }

        return true;
    }

    private bool Sort(
            ref List<appHomeUnitListView.DataCategory> list,
            appHomeUnitListView.SORT type)
    {
        // A single category needs no ordering and returns false without sorting.
        if (list == null || list.Count <= 1)
        {
            return false;
        }

        Comparison<appHomeUnitListView.DataCategory> comp = null;

        switch (type)
        {
            case appHomeUnitListView.SORT.RARITY:
                // Higher rarity first, so ★5 comes before ★3.
                comp = (appHomeUnitListView.DataCategory a, appHomeUnitListView.DataCategory b) =>
                    {
                        int valueA = a.categoryValue;
                        int valueB = b.categoryValue;
                        // 大きいほうが前になってほしいので.
                        return valueB.CompareTo(valueA);
                    };
                break;

            case appHomeUnitListView.SORT.SPECIES:
                comp = (appHomeUnitListView.DataCategory a, appHomeUnitListView.DataCategory b) =>
                    {
                        int valueA = appCommonParam.GetSortPriorityFromSpecies((appCommonParam.SpeciesType)a.categoryValue);
                        int valueB = appCommonParam.GetSortPriorityFromSpecies((appCommonParam.SpeciesType)b.categoryValue);
                        return valueA.CompareTo(valueB);
                    };
                break;

            case appHomeUnitListView.SORT.ABILITY:
                comp = (appHomeUnitListView.DataCategory a, appHomeUnitListView.DataCategory b) =>
                    {
                        int valueA = appAbility.GetSortPriorityFromAbilityType((appAbility.Type)a.categoryValue);
                        int valueB = appAbility.GetSortPriorityFromAbilityType((appAbility.Type)b.categoryValue);
                        return valueA.CompareTo(valueB);
                    };
                break;

            case appHomeUnitListView.SORT.LEADER_SKILL:
                comp = (appHomeUnitListView.DataCategory a, appHomeUnitListView.DataCategory b) =>
                    {
                        int valueA = appAbility.GetSortPriorityFromLeaderSkillType((appAbility.Type)a.categoryValue);
                        int valueB = appAbility.GetSortPriorityFromLeaderSkillType((appAbility.Type)b.categoryValue);
                        return valueA.CompareTo(valueB);
                    };
                break;

            default:
                // Plain ascending category value, used for attribute grouping and the single
                // ungrouped category.
                comp = (appHomeUnitListView.DataCategory a, appHomeUnitListView.DataCategory b) =>
                    {
                        int valueA = a.categoryValue;
                        int valueB = b.categoryValue;
                        return valueA.CompareTo(valueB);
                    };
                break;
        }

        if (comp != null)
        {
            list.Sort(comp);
        }

        return true;
    }

    private bool Sort(
            ref List<appNetworkElement.DataChara> list, 
            appHomeUnitListView.SORT type)
    {
        if (list == null || list.Count <= 0)
        {
            return false;
        }

        // Every comparer below first calls IsInSelect, so picked units lead in pick order. Most
        // then sort descending by subtracting the stat from a large constant: level 50 gives a
        // smaller value than level 30, so it comes first. Ties go to DefaultSort.
        Comparison<appNetworkElement.DataChara> comp = null;
        long valueMax = 9223372036854L;
        switch (type)
        {
            // No stat of its own: after picks it is DefaultSort, attribute then number.
            case appHomeUnitListView.SORT.ATTRIBUTE:
                comp = (appNetworkElement.DataChara a, appNetworkElement.DataChara b) =>
                    {
                        long valueA;
                        long valueB;
                        if(IsInSelect(a.id, b.id, out valueA, out valueB))
                        {
                            return valueA.CompareTo(valueB);
                        }
                        return DefaultSort(a, b);
                    };
                break;

            // Higher server id first, then ascending chara_num.
            case appHomeUnitListView.SORT.TAKE:
                comp = (appNetworkElement.DataChara a, appNetworkElement.DataChara b) =>
                    {
                        long selectedValueA;
                        long selectedValueB;
                        if(IsInSelect(a.id, b.id, out selectedValueA, out selectedValueB))
                        {
                            return selectedValueA.CompareTo(selectedValueB);
                        }

                        long valueA = valueMax - a.id;
                        long valueB = valueMax - b.id;
                        int result = valueA.CompareTo(valueB);
                        if (result == 0)
                        {
                            valueA = a.chara_num;
                            valueB = b.chara_num;
                            result = valueA.CompareTo(valueB);
                        }

                        return result;
                    };
                break;

            case appHomeUnitListView.SORT.HP:
                comp = (appNetworkElement.DataChara a, appNetworkElement.DataChara b) =>
                    {
                        long selectedValueA;
                        long selectedValueB;
                        if(IsInSelect(a.id, b.id, out selectedValueA, out selectedValueB))
                        {
                            return selectedValueA.CompareTo(selectedValueB);
                        }

                        // HP is the param life plus the unit's real extra HP, truncated to int
                        // before the subtraction.
                        long valueA = valueMax - (int)(a.param.GetLife() + a.realExtHp);
                        long valueB = valueMax - (int)(b.param.GetLife() + b.realExtHp);
                        int result = valueA.CompareTo(valueB);
                        if (result == 0)
                        {
                            return DefaultSort(a, b);
                        }

                        return result;
                    };
                break;

            case appHomeUnitListView.SORT.ATTACK:
                comp = (appNetworkElement.DataChara a, appNetworkElement.DataChara b) =>
                    {
                        long selectedValueA;
                        long selectedValueB;
                        if(IsInSelect(a.id, b.id, out selectedValueA, out selectedValueB))
                        {
                            return selectedValueA.CompareTo(selectedValueB);
                        }

                        // Attack is the param attack plus the real extra attack.
                        long valueA = valueMax - (int)(a.param.GetAtk() + a.realExtAtk);
                        long valueB = valueMax - (int)(b.param.GetAtk() + b.realExtAtk);
                        int result = valueA.CompareTo(valueB);
                        if (result == 0)
                        {
                            return DefaultSort(a, b);
                        }

                        return result;
                    };
                break;

            case appHomeUnitListView.SORT.SPEED:
                comp = (appNetworkElement.DataChara a, appNetworkElement.DataChara b) =>
                    {
                        long selectedValueA;
                        long selectedValueB;
                        if(IsInSelect(a.id, b.id, out selectedValueA, out selectedValueB))
                        {
                            return selectedValueA.CompareTo(selectedValueB);
                        }

                        // Speed is the param move speed plus the real extra speed.
                        long valueA = valueMax - (int)(a.param.GetMoveSpeed() + a.realExtSpd);
                        long valueB = valueMax - (int)(b.param.GetMoveSpeed() + b.realExtSpd);
                        int result = valueA.CompareTo(valueB);
                        if (result == 0)
                        {
                            return DefaultSort(a, b);
                        }

                        return result;
                    };
                break;

            case appHomeUnitListView.SORT.LEVEL:
                comp = (appNetworkElement.DataChara a, appNetworkElement.DataChara b) =>
                    {
                        long selectedValueA;
                        long selectedValueB;
                        if(IsInSelect(a.id, b.id, out selectedValueA, out selectedValueB))
                        {
                            return selectedValueA.CompareTo(selectedValueB);
                        }
                    
                        long valueA = valueMax - (int)a.level;
                        long valueB = valueMax - (int)b.level;
                        int result = valueA.CompareTo(valueB);
                        if (result == 0)
                        {
                            return DefaultSort(a, b);
                        }

                        return result;
                    };
                break;

            case appHomeUnitListView.SORT.LUCK:
                comp = (appNetworkElement.DataChara a, appNetworkElement.DataChara b) =>
                    {
                        long selectedValueA;
                        long selectedValueB;
                        if(IsInSelect(a.id, b.id, out selectedValueA, out selectedValueB))
                        {
                            return selectedValueA.CompareTo(selectedValueB);
                        }

                        // Luck adds base, bonus and extra luck.
                        long valueA = valueMax - (a.luck + a.bonus_luck + a.extend_luck);
                        long valueB = valueMax - (b.luck + b.bonus_luck + b.extend_luck);
                        int result = valueA.CompareTo(valueB);
                        if (result == 0)
                        {
                            return DefaultSort(a, b);
                        }

                        return result;
                    };
                break;

            case appHomeUnitListView.SORT.NUMBER:
                // Ascending collection number; units without a collection entry sort last through
                // int.MaxValue, and equal numbers fall back to char_id.
                comp = (appNetworkElement.DataChara a, appNetworkElement.DataChara b) =>
                    {
                        long selectedValueA;
                        long selectedValueB;
                        if(IsInSelect(a.id, b.id, out selectedValueA, out selectedValueB))
                        {
                            return selectedValueA.CompareTo(selectedValueB);
                        }

                        appCollectionParam.Data dataA = appCollectionParam.GetData(a.char_id);
                        appCollectionParam.Data dataB = appCollectionParam.GetData(b.char_id);
                        int valueA = (dataA != null) ? dataA.GetNo() : int.MaxValue;
                        int valueB = (dataB != null) ? dataB.GetNo() : int.MaxValue;
                        int result = valueA.CompareTo(valueB);
                        if (result == 0)
                        {
                            // 図鑑番号が同値の場合はキャラIDの順で固定する.
                            long idA = a.char_id;
                            long idB = b.char_id;
                            return idA.CompareTo(idB);
                        }

                        return result;
                    };
                break;

            default:
                comp = DefaultSort;
                break;
        }

        if (comp != null)
        {
            list.Sort(comp);
        }

        return true;
    }

    /// <summary>
    /// ソートのタイプを設定.
    /// </summary>
    /// <param name="type">ソートタイプ.</param>
    public void SetSortType(appHomeUnitListView.SORT type)
    {
        // Only stores the sort; OnSortSelect follows it with Refresh.
        m_SortType = type;
    }

    /// <summary>
    /// Gives each id its pick index, or the large constant when not picked, and returns true when
    /// either is picked so the caller compares those indexes. Example with picks X and Y: X against
    /// an unpicked unit yields 0 against the constant, so X comes first; X against Y yields 0
    /// against 1.
    /// </summary>
    private bool IsInSelect(long idA, long idB, out long idxA, out long idxB)
    {
        long valueMax = 9223372036854L;

        // 素材が選択されているウィンドウならば、素材のインデックスを渡しておく.
        idxA = m_Selects.FindIndex(
            (long o) =>
            {
                return (o == idA);
            });
        idxB = m_Selects.FindIndex(
            (long o) =>
            {
                return (o == idB);
            });

        // エラーなら先送りする.
        if (idxA == -1)
        {
            idxA = valueMax;
        }
        if (idxB == -1)
        {
            idxB = valueMax;
        }

        // どちらかが選択されているなら選択順で比較する.
        if (idxA != valueMax || idxB != valueMax)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Attribute ascending, then chara_num ascending, then higher server id first.
    /// </summary>
    private int DefaultSort(appNetworkElement.DataChara dataA, appNetworkElement.DataChara dataB)
    {
        long valueA = (int)dataA.param.GetAttrType();
        long valueB = (int)dataB.param.GetAttrType();
        int result = valueA.CompareTo(valueB);
        if (result != 0)
        {
            return result;
        }

        valueA = dataA.chara_num;
        valueB = dataB.chara_num;
        result = valueA.CompareTo(valueB);
        if (result == 0)
        {
            return dataB.id.CompareTo(dataA.id);
        }

        return result;
    }

    /// <summary>
    /// Chooses the tap event per mode; LIST and COLLECTION map taps to the status view as well.
    /// Returns null for any other value.
    /// </summary>
    private NGUIButtonHoldExtention BindEventToButtonInList(UIButton btn, appHomeUnitListView.WindowType type)
    {
        switch (type)
        {
            case appHomeUnitListView.WindowType.ORGANIZE:
                return m_BtnContainer.BindHoldButtonToEvent(
                    button:     btn,
                    eventId:    TouchEvent.SELECT_ORGANIZE);

            case appHomeUnitListView.WindowType.COMPOSITE:
                return m_BtnContainer.BindHoldButtonToEvent(
                    button: btn, 
                    eventId:        TouchEvent.SELECT_COMPOSITE);

            case appHomeUnitListView.WindowType.SELECT_EVOLVE:
                return m_BtnContainer.BindHoldButtonToEvent(
                    button: btn,
                    eventId:        TouchEvent.SELECT_EVOLVE);

            case appHomeUnitListView.WindowType.SELECT_MATERIAL:
                return m_BtnContainer.BindHoldButtonToEvent(
                    button:         btn,
                    eventId:        TouchEvent.SELECT_MATERIAL);

            case appHomeUnitListView.WindowType.SALE:
                return m_BtnContainer.BindHoldButtonToEvent(
                    button:         btn,
                    eventId:        TouchEvent.SELECT_SALE);

            case appHomeUnitListView.WindowType.FRIEND_RENTAL:
                return m_BtnContainer.BindHoldButtonToEvent(
                    button:         btn, 
                    eventId:        TouchEvent.SELECT_RENTAL);

            // 選択のみの場合はこれ.
            case appHomeUnitListView.WindowType.LIST:
                return m_BtnContainer.BindHoldButtonToEvent(
                    button:         btn,
                    eventId:        TouchEvent.SHOW_STATUS);
                
            case appHomeUnitListView.WindowType.COLLECTION:
                return m_BtnContainer.BindHoldButtonToEvent(
                    button:         btn, 
                    eventId:        TouchEvent.SHOW_STATUS);
        }

        return null;
    }

    /// <summary>
    /// アイコンのタイプ設定.
    /// </summary>
    /// <param name="type">アイコンのタイプ.</param>
    private void SetIconsType(appUICharaDataIcon.DispType type)
    {
        // Applies the display type to lent icons, pooled icons and the friend rental preview.
        SetIconsType(GetAllActiveIcons(), type);
        SetIconsType(m_DisableIcons.ToArray(), type);
        SetIconType(m_UI.FriendRental.Icon, type);
    }

    /// <summary>
    /// アイコンのタイプ設定.
    /// </summary>
    /// <param name="icons">アイコンリスト.</param>
    /// <param name="type">アイコンのタイプ.</param>
    private void SetIconsType(Icon[] icons, appUICharaDataIcon.DispType type)
    {
        // Empty or null arrays are ignored.
        if (icons == null || icons.Length <= 0)
        {
            return;
        }

        for(int i = 0; i < icons.Length; i ++)
        {
            appUICharaDataIcon dataIcon = icons[i].dataIcon;
            if (dataIcon != null)
            {
                SetIconType(dataIcon, type);
            }
        }
    }

    /// <summary>
    /// アイコンのタイプ設定.
    /// </summary>
    /// <param name="icons">アイコンリスト.</param>
    /// <param name="type">アイコンのタイプ.</param>
    private void SetIconsType(appUICharaDataIcon[] icons, appUICharaDataIcon.DispType type)
    {
        if (icons == null || icons.Length <= 0)
        {
            return;
        }

        for (int i = 0; i < icons.Length; i++)
        {
            icons[i].ChangeDispType(type);
        }
    }

    /// <summary>
    /// アイコンのタイプを設定する.
    /// </summary>
    /// <param name="icon">アイコン.</param>
    /// <param name="type">タイプ.</param>
    private void SetIconType(appUICharaDataIcon icon, appUICharaDataIcon.DispType type)
    {
        // Icons that report not valid are left as they are.
        if (!icon.isValid)
        {
            return;
        }

        icon.ChangeDispType(type);
    }

    /// <summary>
    /// アイコンのタイプをセットします.
    /// </summary>
    /// <param name="type">Type.</param>
    public void SetIconType(appUICharaDataIcon.DispType type)
    {
        // Only stores the type; nothing is redrawn here.
        m_IconType = type;
    }

    /// <summary> 
    /// リストを更新します.
    /// </summary>
    /// <param name="isUpdate">bool 即時反映するかどうか.</param>
    /// <param name="isDisableAll">bool 全ての要素を退避させるか.</param>
    private void Refresh(bool isUpdate, bool isDisableAll)
    {
        // Rebuilds m_CategoryDataCach from fresh player data, rebuilds the job checkboxes, parks
        // every tab, derives the icon type from the sort and updates title, owned count and sort
        // label. It then returns icons to the pool, every one with isDisableAll, otherwise only
        // those whose unit vanished or changed. With isUpdate it lays out immediately.
        if (m_UI != null)
        {
            // 取得 -> 絞込 -> ソート -> アイコン情報更新 -> ポジション更新.
            appNetworkElement.DataChara[] charas = GetCharaDatas(m_Type, IsCollectionFromParam());
            DataCategory[] categoryDatas = GetCategoryDatas(charas, m_SortType);

            switch(m_Type)
            {
                // 進化選択の場合は進化可能なキャラのみに絞る.
                case WindowType.SELECT_EVOLVE:
                    AddFilter(FILTER.ABLE_EVOLVE); 
                    break;
            }

            categoryDatas = Filter(categoryDatas, m_Filter, m_Type == WindowType.COLLECTION);

            Sort(ref categoryDatas, m_SortType);
            m_CategoryDataCach = categoryDatas;

            // Job checkboxes depend on the fetched units, so they are rebuilt on every refresh and
            // the enabled job list replaced.
            m_EnableJobs = m_UI.Filter.Job.Initialize(charas, m_JobFilter, m_Type == WindowType.COLLECTION);

            // 前回反映していたタブをすべて退避させる.
            if (m_ActiveTabs != null)
            {
                while (m_ActiveTabs.Count > 0)
                {
                    UICategoryTab tab = m_ActiveTabs[0];
                    tab.Connect(m_DisableRoot);
                    m_ActiveTabs.RemoveAt(0);
                    m_DisableTabs.Add(tab);
                }
            }

            // アイコンのタイプを更新.
            switch(m_SortType)
            {
                // Stat sorts show that stat on each icon; other sorts show the number in the
                // collection and the level elsewhere.
                case SORT.LEVEL:
                    m_IconType = appUICharaDataIcon.DispType.LEVEL;
                    break;

                case SORT.LUCK:
                    m_IconType = appUICharaDataIcon.DispType.LUCK;
                    break;

                case SORT.HP:
                    m_IconType = appUICharaDataIcon.DispType.HP;
                    break;

                case SORT.ATTACK:
                    m_IconType = appUICharaDataIcon.DispType.ATTACK;
                    break;

                case SORT.SPEED:
                    m_IconType = appUICharaDataIcon.DispType.SPEED;
                    break;

                case SORT.RARITY:
                    m_IconType = appUICharaDataIcon.DispType.RARITY;
                    break;

                case SORT.NUMBER:
                    m_IconType = appUICharaDataIcon.DispType.NUMBER;
                    break;

                default:
                    m_IconType = (m_Type == WindowType.COLLECTION) ? appUICharaDataIcon.DispType.NUMBER : appUICharaDataIcon.DispType.LEVEL;
                    break;
            }
            SetIconsType(m_IconType);

            m_UI.SetTitleLabel(m_Type, m_SortType);
            // The owned count uses the filtered units.
            SetPossess(m_Type, GetCharas(m_CategoryDataCach));
            m_UI.SetSortType(m_SortType);

            // 一旦違う分類へ移っても使いまわせるよう全てのアイコンを破棄する.
            if (isDisableAll)
            {
                DisableAllIcons();
            }
            else
            {
                // 最初に表示用のリストに戻すことでアイコン使いまわし用リストの絶対数を減らしておく.
                DisableLostIcon();
            }
            
            if (isUpdate)
            {
                // ListUpdate を行わないと、表示されているアイコンを更新するのみに留まる.
                ListUpdate(ref m_CategoryDataCach);
                // When restricting the scroll view to its bounds moved it, the scroll loop is
                // updated and layout rerun, since the first pass used the old position.
                bool isRestrict = m_UI.ScrollView.RestrictWithinBounds(true);
                if (isRestrict)
                {
                    // スクロールビューの Update を行わないとポジションが更新されていないため、キャラアイコンがリサイクルされない.
                    m_ScrollLoop.Update();
                    ListUpdate(ref m_CategoryDataCach);
                }
            }
        }
    }

    /// <summary>
    /// Returns every lent icon to the pool reset, empties the lent categories, parks every lent tab
    /// and forgets every visibility mark, so the next ListUpdate lends from scratch.
    /// </summary>
    private void DisableAllIcons()
    {
        Icon[] icons = GetAllActiveIcons();
        for (int i = 0; icons != null && i < icons.Length; i++)
        {
            Icon icon = icons[i];
            if (icon == null)
            {
                continue;
            }

            icon.SetActive(false);
            icon.Reset();

            // フィルター、ソートの結果がないため.
            m_DisableIcons.Add(icon);
        }
        m_ActiveIcons.Clear();

        if (m_ActiveTabs != null)
        {
            while (m_ActiveTabs.Count > 0)
            {
                UICategoryTab tab = m_ActiveTabs[0];
                if (tab == null)
                {
                    continue;
                }

                tab.Connect(m_DisableRoot);
                m_DisableTabs.Add(tab);
                m_ActiveTabs.RemoveAt(0);
            }
        }

        m_VisibleUnitList.Clear();
    }

    /// <summary>
    /// Skipped for the collection, whose dummy icons have no server units. Checks each lent icon
    /// against a copy of charaDatas sorted by id; an icon whose unit is gone or whose param id no
    /// longer matches is pooled, unmarked and reset.
    /// </summary>
    private void DisableLostIcon()
    {
        // 図鑑は対象外.
        if (m_Type == WindowType.COLLECTION)
        {
            return;
        }

        Icon[] icons = GetAllActiveIcons();
        if (icons == null || icons.Length <= 0)
        {
            return;
        }

        List<appNetworkElement.DataChara> charas = new List<appNetworkElement.DataChara>();
        charas.AddRange(appPlayerPrefs.charaDatas);
        charas.Sort((appNetworkElement.DataChara a, appNetworkElement.DataChara b) =>
            {
                return a.id.CompareTo(b.id);
            });

        for (int i = 0; i < icons.Length; i++)
        {
            Icon icon = icons[i];
            bool flag = false;

            appNetworkElement.DataChara chara = GetCharaDataBinarySearch(charas, icon.dataId, 0, charas.Count);
            if (!appNetworkUtil.IsValidServerId(chara.id))
            {
                flag = true;
            }
            else
            {
                int charParamID = icon.paramId;
                flag = (charParamID.ToString() != chara.param.GetId());
            }

            if (flag)
            {
                RemoveActiveIcon(icon);
                m_DisableIcons.Add(icon);

                RemoveVisibled(icon.dataId, icon.category);

                icons[i].SetActive(false);
                icons[i].Reset();
            }
        }
    }

    /// <summary>
    /// 所持数の表記をセットする.
    /// </summary>
    /// <param name="type">リストのタイプ.</param>
    /// <param name="charas">現在のリストが持つキャラ情報.</param>
    private void SetPossess(appHomeUnitListView.WindowType type, appNetworkElement.DataChara[] charas)
    {
        // The collection shows owned entries against listed entries; other modes show listed units
        // against max_char_slot.
        int now = 0;
        int max = 0;
        switch (type)
        {
            case WindowType.COLLECTION:
                GetEnableStatusCountForCollection(charas, out now, out max);
                break;

            default:
                now = (charas != null) ? charas.Length : 0;
                max = appPlayerPrefs.playerData.max_char_slot;
                break;
        }

        m_UI.Possess.SetValue(now, max);
    }

    /// <summary>
    /// 合成タグ情報を更新する処理をユーザーアクション毎に箱詰め.
    /// </summary>
    private void SetCompositeParams()
    {
        // 合成先.
        long ownerId = appHomeParams.Instance.Selected;
        // Recomputes the material summary from the base unit in appHomeParams.Selected and the
        // current picks: total experience using the base's attribute, the level it reaches, extra
        // stats after merging rounded up, cost and clamped luck. Does nothing when the base unit
        // is not found.
        appNetworkElement.DataChara leader;
        if (!appPlayerPrefs.TryGetCharaData(ownerId, out leader))
        {
            return;
        }

        appCommonParam.AttrType attr = appCommonParam.AttrType.NONE;
        appCharaParam.Data data = leader.param.root as appCharaParam.Data;
        if (data != null)
        {
            attr = data.GetAttrType();
        }

        // UI更新用に必要なパラメータの取得.
        appNetworkElement.DataChara[] characters = GetSelectCharaDatas();

        long totalExp = appUIUtil.GetCompExp(attr, GetCharaParams(characters));

        float extHpAdd = 0f;
        float extAtkAdd = 0f;
        float extSpdAdd = 0f;
        appUIUtil.GetCompExtParams(leader, characters, out extHpAdd, out extAtkAdd, out extSpdAdd);

        // Rounded up, so 10.2 current extra HP plus 1.5 from materials becomes 12.
        int nextHp = Mathf.CeilToInt(leader.realExtHp + extHpAdd);
        int nextAtk = Mathf.CeilToInt(leader.realExtAtk + extAtkAdd);
        int nextSpd = Mathf.CeilToInt(leader.realExtSpd + extSpdAdd);

        m_UI.CompositeSelect.SetEmpirical((int)totalExp);
        m_UI.CompositeSelect.SetLevel(appUIUtil.GetCompLevel(leader, totalExp), data, nextHp, nextAtk, nextSpd);
        m_UI.CompositeSelect.SetCost(appUIUtil.GetCompCost(leader, characters));
        m_UI.CompositeSelect.SetLuck(data, appUIUtil.GetCompLuckClamp(leader, characters));
    }

    /// <summary>
    /// 選択中のキャラクターパラメータのリストを取得.
    /// </summary>
    /// <returns>Chara parameter array.</returns>
    /// <param name="charas">Chara.</param>
    private appCharaParam.Data[] GetCharaParams(appNetworkElement.DataChara[] charas)
    {
        // Looks up master param data by char_id; units without it are dropped, and no input gives
        // null.
        if (charas == null || charas.Length <= 0)
        {
            return null;
        }

        List<appCharaParam.Data> list = new List<appCharaParam.Data>();
        for (int i = 0; i < charas.Length; i++)
        {
            appCharaParam.Data param = appCharaParam.GetData(charas[i].char_id);
            if (param != null)
            {
                list.Add(param);
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// 選択中のキャラクター情報を⇒取得.
    /// </summary>
    /// <returns>The select chara datas.</returns>
    private appNetworkElement.DataChara[] GetSelectCharaDatas()
    {
        // Returns null with no picks; ids missing from player data are skipped.
        if (m_Selects == null || m_Selects.Count <= 0)
        {
            return null;
        }

        List<appNetworkElement.DataChara> ln_list = new List<appNetworkElement.DataChara>();

        for (int i = 0; i < m_Selects.Count; i++)
        {
            appNetworkElement.DataChara chara;
            if (appPlayerPrefs.TryGetCharaData(m_Selects[i], out chara))
            {
                ln_list.Add(chara);
            }
        }

        return ln_list.ToArray();
    }

    /// <summary>
    /// 売却可能かどうかを得る.
    /// 最小のチーム数を下回っていないかを得る.
    /// </summary>
    /// <returns><c>true</c> if this instance is sale fail the specified haveNum sellNum; otherwise, <c>false</c>.</returns>
    /// <param name="haveNum">Have number.</param>
    /// <param name="sellNum">Sell number.</param>
    private bool IsSaleFailed(int haveNum, int sellNum)
    {
        // The sale fails when fewer than four units would remain.
        return ((haveNum - sellNum) < 4);
    }

    /// <summary>
    /// アイコンリスト用の大きさを取得する.
    /// </summary>
    /// <returns>グリッドの大きさ.</returns>
    /// <param name="totalNum">キャラクターの総計数.</param>
    /// <param name="grid">UIGrid.</param>
    private Vector2 GetBackWidgetSize(int totalNum, UIGrid grid)
    {
        // Horizontal grids: row count is maxPerLine and column count is the rounded-up quotient.
        // Example: 12 units, 5 per line, 128-pixel cells give 3 lines, so 640 by 384. Vertical
        // grids swap the roles.
        if (grid == null)
        {
            return Vector2.zero;
        }

        int cellWidth   = Mathf.CeilToInt(grid.cellWidth);
        int cellHeight  = Mathf.CeilToInt(grid.cellHeight);
        int row         = 0;
        int column      = 0;

        switch (grid.arrangement)
        {
            case UIGrid.Arrangement.Horizontal:
                row     = grid.maxPerLine;
                column  = Mathf.CeilToInt((float)totalNum / (float)row);
                break;

            case UIGrid.Arrangement.Vertical:
                column  = grid.maxPerLine;
                row     = Mathf.CeilToInt((float)totalNum / (float)column);
                break;
        }

        int gridWidth   = row    * cellWidth;
        int gridHeight  = column * cellHeight;

        return new Vector2(gridWidth, gridHeight);
    }

    private Vector2 GetBackWidgetSize(UIGrid grid, float length)
    {
        if (grid == null)
        {
            return Vector2.zero;
        }

        // Width is cell width times maxPerLine and height the given length for horizontal grids;
        // vertical swaps them. Any other arrangement returns (1, 1).
        Vector2 cellSize = new Vector2(grid.cellWidth, grid.cellHeight);
        int column = grid.maxPerLine;
        Vector2 result = Vector2.one;
        switch (grid.arrangement)
        {
            // 最初から横並び.
            case UIGrid.Arrangement.Horizontal:
                result.x = cellSize.x * column;
                result.y = length;
                break;

            case UIGrid.Arrangement.Vertical:
                result.x = length;
                result.y = cellSize.y * column;
                break;
        }
        return result;
    }

    /// <summary>
    /// グリッド内に配置したアイコンの座標を取得する.
    /// </summary>
    /// <returns>ローカルポジション.</returns>
    /// <param name="index">Index.</param>
    /// <param name="grid">Grid.</param>
    private Vector3 GetPosInGrid(int index, UIGrid grid, int offset)
    {
        if (grid == null)
        {
            return Vector3.zero;
        }

        int cellWidth = Mathf.CeilToInt(grid.cellWidth);
        int cellHeight = Mathf.CeilToInt(grid.cellHeight);
        int row = 0;
        int column = 0;
        Vector3 offsetVector = Vector3.zero;
        switch (grid.arrangement)
        {
            // 最初から横並び.
            case UIGrid.Arrangement.Horizontal:
                int maxPerHorizontalLine = grid.maxPerLine;
                row    = index % maxPerHorizontalLine;
                column = Mathf.FloorToInt((float)index / (float)maxPerHorizontalLine);
                offsetVector.y = -offset;
                break;

            case UIGrid.Arrangement.Vertical:
                int maxPerVerticalLine = grid.maxPerLine;
                // Y軸から進む形で左列から配置.
                column = index % maxPerVerticalLine;
                row = Mathf.FloorToInt((float)index / (float)maxPerVerticalLine);
                offsetVector.x = offset;
                break;
        }

        Vector3 outVector = Vector3.zero;

        outVector.x = row    * cellWidth;
        outVector.y = column * -cellHeight;

        return outVector + offsetVector;
    }

    /// <summary>
    /// 選択中のアイコン番号を振り直す.
    /// </summary>
    private void SelectedIconsIncrement()
    {
        // Gives each lent icon of a pick its 1-based position in m_Selects.
        if(m_Selects == null || m_ActiveIcons == null)
        {
            return;
        }

        // リストにある番号をオブジェクトに返す.
        for(int selectedIdx = 0; selectedIdx < m_Selects.Count; selectedIdx ++)
        {
            long id = m_Selects[selectedIdx];
            Icon[] inListIcons = GetIconsInActive(id);
            for(int setupIdx = 0; inListIcons != null && setupIdx < inListIcons.Length; setupIdx ++)
            {
                Icon icon = inListIcons[setupIdx];
                appUICharaIcon uiIcon = (icon != null && icon.dataIcon != null) ? icon.dataIcon.charaIcon : null;
                appUICharaIcon.SelectIndex index = (uiIcon != null) ? uiIcon.Index : null;
                if (index != null)
                {
                    index.SetIndex(selectedIdx + 1);
                }
            }
        }
    }

    /// <summary>
    /// 該当リストが空の時の表示を切り替える.
    /// </summary>
    private void DispNone(bool isNone)
    {
        // Plays the open tween only when switching to empty, and refreshes the scroll bar then;
        // switching back resets the open tween and plays the close tween. The None object follows
        // the state on every call.
        if (isNone)
        {
            if (m_PrevNoneFlag != isNone)
            {
                if (m_TweenNoneOpen != null)
                {
                    m_TweenNoneOpen.PlayForward();
                    m_PrevNoneFlag = isNone;
                }

                if(m_UI != null)
                {
                    m_UI.UpdateScrollBar();
                }
            }

            if (m_Empty != null && !m_Empty.activeSelf)
            {
                m_Empty.SetActive(true);
            }
        }
        else
        {
            if (m_PrevNoneFlag != isNone && m_TweenNoneClose != null)
            {
                m_TweenNoneOpen.ResetToBeginning();
                m_TweenNoneOpen.enabled = false;

                m_TweenNoneClose.PlayForward();
                m_PrevNoneFlag = isNone;
            }

            if (m_Empty != null && m_Empty.activeSelf)
            {
                m_Empty.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Groups units by each open ability they have, so a unit with two such abilities sits in two
    /// groups; units with none go under Type.NONE. Skips ids that are neither valid server ids nor
    /// INVALID_ID and units without param data.
    /// </summary>
    private Dictionary<int, List<appNetworkElement.DataChara>> GetAbilityDict(appNetworkElement.DataChara[] charas)
    {
        if (charas == null || charas.Length <= 0)
        {
            return null;
        }

        Dictionary<int, List<appNetworkElement.DataChara>> dict = new Dictionary<int, List<appNetworkElement.DataChara>>();
        for (int i = 0; i < charas.Length; i++)
        {
            appNetworkElement.DataChara chara = charas[i];
            if (!appNetworkUtil.IsValidServerId(chara.id) && chara.id != INVALID_ID)
            {
                continue;
            }

            appCharaParam.Data charaParam = (chara.param != null) ? chara.param.root as appCharaParam.Data : null;
            if (charaParam == null)
            {
                continue;
            }

            appAbility.Type[] values = charaParam.GetAbilitys();

            bool isFirstAbility = true;
            if (values != null && values.Length > 0)
            {
                // 対象のアビリティを持っているかを求める.
                bool existAbilityBoost = (Array.FindIndex(
                    values, 
                    (appAbility.Type o) =>
                    {
                        return appAbility.IsOpenAbility(o);
                    }) 
                    >= 0);

                isFirstAbility = !existAbilityBoost;
            }

            if (isFirstAbility)
            {
                // 対象のアビリティがない場合、まとめて登録しておく.
                AddDictonary(ref dict, (int)appAbility.Type.NONE, chara);
            }
            else
            {
                // 対象のアビリティがあるなら一つ一つ見て登録しておく.
                for (int j = 0; j < values.Length; j++)
                {
                    appAbility.Type type = values[j];
                    if (appAbility.IsOpenAbility(type))
                    {
                        AddDictonary(ref dict, (int)type, chara);
                    }
                }
            }
        }

        return dict;
    }

    /// <summary>
    /// Same grouping as GetAbilityDict, testing leader abilities instead.
    /// </summary>
    private Dictionary<int, List<appNetworkElement.DataChara>> GetLeaderSkillDict(appNetworkElement.DataChara[] charas)
    {
        if (charas == null || charas.Length <= 0)
        {
            return null;
        }

        Dictionary<int, List<appNetworkElement.DataChara>> dict = new Dictionary<int, List<appNetworkElement.DataChara>>();
        for (int i = 0; i < charas.Length; i++)
        {
            appNetworkElement.DataChara chara = charas[i];
            if (!appNetworkUtil.IsValidServerId(chara.id) && chara.id != INVALID_ID)
            {
                continue;
            }

            appCharaParam.Data charaParam = (chara.param != null) ? chara.param.root as appCharaParam.Data : null;
            if (charaParam == null)
            {
                continue;
            }

            appAbility.Type[] values = charaParam.GetAbilitys();

            bool isFirstAbility = true;
            if (values != null && values.Length > 0)
            {
                // 対象のアビリティを持っているかを求める.
                bool existAbilityBoost = (Array.FindIndex(
                    values,
                    (appAbility.Type o) =>
                    {
                        return appAbility.IsLeaderAbility(o);
                    })
                    >= 0);

                isFirstAbility = !existAbilityBoost;
            }

            if (isFirstAbility)
            {
                // 対象のアビリティがない場合、まとめて登録しておく.
                AddDictonary(ref dict, (int)appAbility.Type.NONE, chara);
            }
            else
            {
                // 対象のアビリティがあるなら一つ一つ見て登録しておく.
                for (int j = 0; j < values.Length; j++)
                {
                    appAbility.Type type = values[j];
                    if (appAbility.IsLeaderAbility(type))
                    {
                        AddDictonary(ref dict, (int)type, chara);
                    }
                }
            }
        }

        return dict;
    }

    /// <summary>
    /// One group per attribute value; each unit lands in exactly one group.
    /// </summary>
    private Dictionary<int, List<appNetworkElement.DataChara>> GetAttributeDict(appNetworkElement.DataChara[] charas)
    {
        if (charas == null || charas.Length <= 0)
        {
            return null;
        }

        Dictionary<int, List<appNetworkElement.DataChara>> dict = new Dictionary<int, List<appNetworkElement.DataChara>>();
        for (int i = 0; i < charas.Length; i++)
        {
            appNetworkElement.DataChara chara = charas[i];
            if (!appNetworkUtil.IsValidServerId(chara.id) && chara.id != INVALID_ID)
            {
                continue;
            }

            appCharaParam.Data charaParam = (chara.param != null) ? chara.param.root as appCharaParam.Data : null;
            if (charaParam == null)
            {
                continue;
            }

            appCommonParam.AttrType value = charaParam.GetAttrType();
            AddDictonary(ref dict, (int)value, chara);
        }

        return dict;
    }

    /// <summary>
    /// One group per raw rarity number.
    /// </summary>
    private Dictionary<int, List<appNetworkElement.DataChara>> GetRarityDict(appNetworkElement.DataChara[] charas)
    {
        if (charas == null || charas.Length <= 0)
        {
            return null;
        }

        Dictionary<int, List<appNetworkElement.DataChara>> dict = new Dictionary<int, List<appNetworkElement.DataChara>>();
        for (int i = 0; i < charas.Length; i++)
        {
            appNetworkElement.DataChara chara = charas[i];
            if (!appNetworkUtil.IsValidServerId(chara.id) && chara.id != INVALID_ID)
            {
                continue;
            }

            appCharaParam.Data charaParam = (chara.param != null) ? chara.param.root as appCharaParam.Data : null;
            if (charaParam == null)
            {
                continue;
            }

            AddDictonary(ref dict, charaParam.GetRarity(), chara);
        }

        return dict;       
    }

    /// <summary>
    /// One group per species value.
    /// </summary>
    private Dictionary<int, List<appNetworkElement.DataChara>> GetSpeciesDict(appNetworkElement.DataChara[] charas)
    {
        if (charas == null || charas.Length <= 0)
        {
            return null;
        }

        Dictionary<int, List<appNetworkElement.DataChara>> dict = new Dictionary<int, List<appNetworkElement.DataChara>>();
        for (int i = 0; i < charas.Length; i++)
        {
            appNetworkElement.DataChara chara = charas[i];
            if (!appNetworkUtil.IsValidServerId(chara.id) && chara.id != INVALID_ID)
            {
                continue;
            }

            appCharaParam.Data charaParam = (chara.param != null) ? chara.param.root as appCharaParam.Data : null;
            if (charaParam == null)
            {
                continue;
            }

            appCommonParam.SpeciesType species = charaParam.GetSpeciesType();
            AddDictonary(ref dict, (int)species, chara);
        }

        return dict;
    }

    /// <summary>
    /// 指定した Dictionary へキャラデータを追加する.
    /// </summary>
    /// <param name="dict">追加対象Dictionary.</param>
    /// <param name="key">ソート対象ID.</param>
    /// <param name="chara">キャラデータ.</param>
    private void AddDictonary(
        ref Dictionary<int, List<appNetworkElement.DataChara>> dict,
        int key,
        appNetworkElement.DataChara chara
        )
    {
        // Appends to the key's list, creating the list on first use; a null dictionary is ignored.
        if (dict == null)
        {
            return;
        }

        List<appNetworkElement.DataChara> charas = null;
        if (dict.ContainsKey(key))
        {
            charas = dict[key];
            charas.Add(chara);
        }
        else
        {
            charas = new List<appNetworkElement.DataChara>();
            charas.Add(chara);
            dict.Add(key, charas);
        }
    }

    /// <summary>
    /// Finds or creates the IconCategory for the icon's category, keeping categories ascending,
    /// then inserts the icon keeping the list ascending by dataId, or paramId for INVALID_ID
    /// dummies. That is the key GetIconBinarySearch expects.
    /// </summary>
    private void AddActiveIconWithSort(Icon icon)
    {
        if (icon == null)
        {
            return;
        }

        if (m_ActiveIcons == null)
        {
            return;
        }

        IconCategory category = m_ActiveIcons.Find(
            (IconCategory o) =>
            {
                return (o.category == icon.category);
            });
        if (category == null)
        {
            category = new IconCategory();
            if (category != null)
            {
                category.category = icon.category;
                m_ActiveIcons.Add(category);

                m_ActiveIcons.Sort(
                    (IconCategory a, IconCategory b) =>
                    {
                        return a.category.CompareTo(b.category);
                    });
            }
        }

        if (category == null)
        {
            return;
        }

        Comparison<Icon> comp = (Icon a, Icon b) =>
            {
                long valueA = (a.dataId == INVALID_ID) ? a.paramId : a.dataId;
                long valueB = (b.dataId == INVALID_ID) ? b.paramId : b.dataId;

                return valueA.CompareTo(valueB);
            };

        category.Add(icon, comp);
    }

    /// <summary>
    /// The icon's category field must still match, since it picks the IconCategory; an emptied
    /// IconCategory stays in the list.
    /// </summary>
    private void RemoveActiveIcon(Icon icon)
    {
        if (icon == null)
        {
            return;
        }

        if (m_ActiveIcons == null)
        {
            return;
        }

        IconCategory category = m_ActiveIcons.Find(
            (IconCategory o) =>
            {
                return (o.category == icon.category);
            });
        if (category == null)
        {
            return;
        }

        category.Remove(icon);
    }

    /// <summary>
    /// Flattens the lent icons in category order into a new array on each call.
    /// </summary>
    private Icon[] GetAllActiveIcons()
    {
        if (m_ActiveIcons == null)
        {
            return null;
        }

        List<Icon> list = new List<Icon>();
        for (int i = 0; i < m_ActiveIcons.Count; i++)
        {
            IconCategory category = m_ActiveIcons[i];
            if (category == null)
            {
                continue;
            }

            list.AddRange(category.icons);
        }

        return list.ToArray();
    }

    /// <summary>
    /// One binary search per lent category, since under ability sorts the same unit can have an
    /// icon in several categories.
    /// </summary>
    private Icon[] GetIconsInActive(long id)
    {
        if (m_ActiveIcons == null || m_ActiveIcons.Count <= 0)
        {
            return null;
        }

        List<Icon> list = new List<Icon>();

        for (int i = 0; i < m_ActiveIcons.Count; i++)
        {
            List<Icon> icons = m_ActiveIcons[i].icons;
            if (icons == null)
            {
                continue;
            }

            Icon tmp = GetIconBinarySearch(icons, id, 0, icons.Count);
            if (tmp != null)
            {
                list.Add(tmp);
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// Searches only the category the entry belongs to, with the same key rule as the sort.
    /// </summary>
    private Icon GetIconInActive(appNetworkElement.DataChara chara, int category)
    {
        if (m_ActiveIcons == null || m_ActiveIcons.Count <= 0)
        {
            return null;
        }

        IconCategory c = m_ActiveIcons.Find(
            (IconCategory o) =>
            {
                return (o.category == category);
            });
        if (c == null)
        {
            return null;
        }

        long id = (chara.id == INVALID_ID) ? chara.char_id : chara.id;

        return GetIconBinarySearch(c.icons, id, 0, c.icons.Count);
    }

    /// <summary>
    /// Searches only lent icons, so a press on a pooled icon finds nothing and the handlers return
    /// early.
    /// </summary>
    private Icon GetIconFromIconId(int iconId)
    {
        Icon[] icons = GetAllActiveIcons();
        if (icons == null || icons.Length <= 0)
        {
            return null;
        }

        return Array.Find<Icon>(icons, (Icon o) => { return o.iconId == iconId; });
    }

    /// <summary>
    /// Recursive search over minIdx to maxIdx; callers pass Count as maxIdx, and a middle equal to
    /// Count is rejected by the bounds check. Example: keys 3, 7 and 9 searching 9 from (0, 3):
    /// middle 1 holds 7, so (2, 3), middle 2 holds 9, found.
    /// </summary>
    private Icon GetIconBinarySearch(List<Icon> list, long key, int minIdx, int maxIdx)
    {
        if (minIdx > maxIdx)
        {
            return null;
        }

        int middle = minIdx + ((maxIdx - minIdx) / 2);
        if (middle < 0 || middle >= list.Count)
        {
            return null;
        }

        Icon value = list[middle];
        if (value == null)
        {
            return null;
        }

        long testValue = (value.dataId == INVALID_ID) ? value.paramId : value.dataId;

        if (testValue > key)
        {
            return GetIconBinarySearch(list, key, minIdx, middle - 1);
        }
        else
        if (testValue < key)
        {
            return GetIconBinarySearch(list, key, middle + 1, maxIdx);
        }

        return value;
    }

    /// <summary>
    /// Same scheme over a list sorted by id; returns the default value when not found or when it
    /// lands on an entry without a valid server id.
    /// </summary>
    private appNetworkElement.DataChara GetCharaDataBinarySearch(List<appNetworkElement.DataChara> list, long key, int minIdx, int maxIdx)
    {
        if (minIdx > maxIdx)
        {
            return default(appNetworkElement.DataChara);
        }

        int middle = minIdx + ((maxIdx - minIdx) / 2);
        if (middle < 0 || middle >= list.Count)
        {
            return default(appNetworkElement.DataChara);
        }

        appNetworkElement.DataChara value = list[middle];
        if (!appNetworkUtil.IsValidServerId(value.id))
        {
            return default(appNetworkElement.DataChara);
        }

        long testValue = value.id;

        if (testValue > key)
        {
            return GetCharaDataBinarySearch(list, key, minIdx, middle - 1);
        }
        else
        if (testValue < key)
        {
            return GetCharaDataBinarySearch(list, key, middle + 1, maxIdx);
        }

        return value;
    }

    /// <summary>
    /// Charaアイコンに充てるキャラ情報を得る.
    /// </summary>
    /// <returns>キャラ情報.</returns>
    /// <param name="type">アイコンのジャンル.</param>
    private appNetworkElement.DataChara[] GetCharaDatas(WindowType type, bool isCollectionFromParam)
    {
        // The collection builds dummy units: from every master collection entry when
        // IsCollectionFromParam is true, otherwise from each valid entry of the player's
        // collection record. Other modes use charaDatas, keeping nodata slots only for ORGANIZE
        // and LIST.
        appNetworkElement.DataChara[] charas = null;
        switch (m_Type)
        {
            case appHomeUnitListView.WindowType.COLLECTION:
            {
                List<appNetworkElement.DataChara> dataCharas = new List<appNetworkElement.DataChara>();
                if (isCollectionFromParam)
                {
                    appCollectionParam.Data[] datas = appCollectionParam.GetDatas();
                    if (datas == null || datas.Length <= 0)
                    {
                        return null;
                    }

                    for (int i = 0; i < datas.Length; i++)
                    {
                        appCollectionParam.Data data = datas[i];
                        if (data == null)
                        {
                            continue;
                        }

                        appCharaParam.Data chara = data.GetCharaData();
                        if (chara == null)
                        {
                            continue;
                        }

                        dataCharas.Add(CreateDataChara(chara));
                    }
                }
                else
                {
                    Dictionary<long, appNetworkElement.DataCharaCollection> dict = appPlayerPrefs.collectionDataDict;
                    if (dict == null)
                    {
                        //statusはNONE扱い.
                        return null;
                    }

                    foreach (KeyValuePair<long, appNetworkElement.DataCharaCollection> pair in dict)
                    {
                        appNetworkElement.DataCharaCollection value = pair.Value;
                        if (!appNetworkUtil.IsValidServerId(value.char_id))
                        {
                            continue;
                        }

                        appCharaParam.Data chara = appCharaParam.GetData(value.char_id);
                        if (chara == null)
                        {
                            // statusはNONE扱い.
                            continue;
                        }

                        dataCharas.Add(CreateDataChara(chara));
                    }
                }

                return dataCharas.ToArray();
            }
        }

        charas = appPlayerPrefs.charaDatas;

        switch (m_Type)
        {
            case appHomeUnitListView.WindowType.ORGANIZE:
            case appHomeUnitListView.WindowType.LIST:
                return charas;

            default:
                // 非表示スロットを取りさる.
                return charas = Array.FindAll<appNetworkElement.DataChara>(charas, (appNetworkElement.DataChara o) => { return !o.nodata; });
        }
    }

    /// <summary>
    /// Builds a unit at max level with maxed extras and id INVALID_ID, keyed by char_id. chara_num
    /// places the collection number above the low five digits of char_id: number 12 with char_id
    /// 1000345 gives 1200345, so DefaultSort orders dummies by collection number.
    /// </summary>
    private appNetworkElement.DataChara CreateDataChara(appCharaParam.Data paramData)
    {
        // dataChara作成.
        appNetworkElement.DataChara chara = new appNetworkElement.DataChara();
        if(paramData == null)
        {
            return chara;
        }
        chara.id                        = INVALID_ID;
        chara.char_id                   = paramData.GetIdToInt();
        chara.level                     = paramData.GetLvMax();
        chara.param                     = paramData.GetParam((int)chara.level);
        chara.extend_hp                 = Mathf.FloorToInt(paramData.GetExtLifeMax());
        chara.extend_attack             = Mathf.FloorToInt(paramData.GetExtAtkMax());
        chara.extend_speed              = Mathf.FloorToInt(paramData.GetExtSpdMax());

        long chara_num_pre = 0L;
        appCollectionParam.Data preCharaTmp = appCollectionParam.GetData(chara.char_id);
        if(preCharaTmp != null)
        {
            chara_num_pre = preCharaTmp.GetNo() * 100000;
        }
        chara.chara_num     = chara_num_pre + chara.char_id % 100000;
        return chara;
    }

    /// <summary>
    /// ソート方法に従って、カテゴリーごとに分別する.
    /// </summary>
    /// <returns>カテゴリー情報のリスト.</returns>
    /// <param name="charas">キャラ情報</param>
    /// <param name="sortType">ソートのタイプ設定.</param>
    private appHomeUnitListView.DataCategory[] GetCategoryDatas(appNetworkElement.DataChara[] charas, appHomeUnitListView.SORT sortType)
    {
        // Grouped sorts build one category per key; every other sort uses a single ungrouped
        // category.
        switch (sortType)
        {
            case appHomeUnitListView.SORT.RARITY:
                return ConvertCategoryFromDictionary(GetRarityDict(charas), appHomeUnitListView.Category.RARITY);

            case appHomeUnitListView.SORT.SPECIES:
                return ConvertCategoryFromDictionary(GetSpeciesDict(charas), appHomeUnitListView.Category.SPECIES);

            case appHomeUnitListView.SORT.ABILITY:
                return ConvertCategoryFromDictionary(GetAbilityDict(charas), appHomeUnitListView.Category.ABILITY);

            case appHomeUnitListView.SORT.LEADER_SKILL:
                return ConvertCategoryFromDictionary(GetLeaderSkillDict(charas), appHomeUnitListView.Category.LEADER_SKILL);

            default:
                return ConvertCategoryFromArray(charas);
        }
    }

    /// <summary>
    /// Category情報のcharaDatas0番目に全てを登録する.
    /// </summary>
    /// <returns>カテゴリー情報のリスト.</returns>
    /// <param name="charas">対象のキャラ情報.</param>
    private appHomeUnitListView.DataCategory[] ConvertCategoryFromArray(appNetworkElement.DataChara[] charas)
    {
        // All units go into one category with categoryId NONE and value 0, which never gets a tab;
        // no units gives null.
        if (charas == null || charas.Length <= 0)
        {
            return null;
        }

        DataCategory category = new DataCategory();
        if (category == null)
        {
            return null;
        }

        List<appNetworkElement.DataChara> charaDatas = new List<appNetworkElement.DataChara>();
        if (charaDatas != null)
        {
            charaDatas.Clear();
            charaDatas.AddRange(charas);
            category.charaDatas = charaDatas;
        }

        category.categoryId = appHomeUnitListView.Category.NONE;
        category.categoryValue = 0;

        return new appHomeUnitListView.DataCategory[] { category };
    }

    /// <summary>
    /// Dict情報をDataCategory形式で取得する
    /// </summary>
    /// <param name="dict">変換対象.</param>
    /// <param name="category">Category.</param>
    private appHomeUnitListView.DataCategory[] ConvertCategoryFromDictionary(
        Dictionary<int, List<appNetworkElement.DataChara>> dict,
        appHomeUnitListView.Category category)
    {
        // The dictionary's lists become the categories' lists without copying; their order follows
        // dictionary enumeration until Sort reorders them.
        if (dict == null || dict.Count <= 0)
        {
            return null;
        }

        List<appHomeUnitListView.DataCategory> list = new List<appHomeUnitListView.DataCategory>();

        foreach (KeyValuePair<int, List<appNetworkElement.DataChara>> pair in dict)
        {
            DataCategory value = new DataCategory();
            if (value == null)
            {
                continue;
            }

            value.categoryId = category;
            value.categoryValue = pair.Key;
            value.charaDatas = pair.Value;

            list.Add(value);
        }

        return list.ToArray();
    }

    /// <summary>
    /// カテゴリーのキャラ情報を一つの配列に格納したキャラ情報を取得する.
    /// </summary>
    /// <returns>キャラ情報.</returns>
    /// <param name="categories">Categories.</param>
    private appNetworkElement.DataChara[] GetCharas(appHomeUnitListView.DataCategory[] categories)
    {
        // Flattens the categories, skipping units already added, since ability groupings can hold
        // the same unit twice.
        if (categories == null || categories.Length <= 0)
        {
            return null;
        }

        List<appNetworkElement.DataChara> charas = new List<appNetworkElement.DataChara>();

        charas.Clear();

        for (int i = 0; i < categories.Length; i++)
        {
            List<appNetworkElement.DataChara> cds = categories[i].charaDatas;
            if (cds == null || cds.Count <= 0)
            {
                continue;
            }

            for (int j = 0; j < cds.Count; j++)
            {
                appNetworkElement.DataChara cd = cds[j];
                if (!charas.Contains(cd))
                {
                    charas.Add(cd);
                }
            }
        }

        return charas.ToArray();
    }

    /// <summary>
    /// 図鑑の場合、図鑑から取ってくるか、el_chr_paramから取ってくるかの判定を行います.
    /// </summary>
    /// <returns><c>true</c> if this instance is collection from parameter data; otherwise, <c>false</c>.</returns>
    private bool IsCollectionFromParam()
    {
        // The whole master collection is listed only for the collection, sorted by number, with no
        // narrowing filter; otherwise the player's collection record is used.
        if (m_Type != WindowType.COLLECTION)
        {
            return false;
        }

        if (m_SortType != SORT.NUMBER)
        {
            return false;
        }
        
        if (IsAttributeFilterEnable()
         || IsWeaponFilterEnable()
         || IsJobFilterEnable())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True when fewer attributes are chosen than AttrType.ALL minus one.
    /// </summary>
    private bool IsAttributeFilterEnable()
    {
        if (m_AttributeFilter == null)
        {
            return false;
        }

        return m_AttributeFilter.Count < (int)appCommonParam.AttrType.ALL - 1;
    }

    /// <summary>
    /// True when fewer than four weapon types are chosen, the four listed below.
    /// </summary>
    private bool IsWeaponFilterEnable()
    {
        if (m_WeaponFilter == null)
        {
            return false;
        }

        appCommonParam.WeaponType[] values = new appCommonParam.WeaponType[]
        {
            appCommonParam.WeaponType.SWORD,
            appCommonParam.WeaponType.SPEAR,
            appCommonParam.WeaponType.MAGIC,
            appCommonParam.WeaponType.BOW
        };

        return m_WeaponFilter.Count < values.Length;
    }

    /// <summary>
    /// True when fewer jobs are chosen than are enabled; with no enabled jobs it is false.
    /// </summary>
    private bool IsJobFilterEnable()
    {
        if (m_JobFilter == null)
        {
            return false;
        }

        if (m_EnableJobs == null || m_EnableJobs.Count <= 0)
        {
            return false;
        }

        return m_JobFilter.Count < m_EnableJobs.Count;
    }

    /// <summary>
    /// 図鑑のステータスを取ります.
    /// </summary>
    /// <returns><c>true</c> if this instance get enable status count for collection the specified charas now max; otherwise, <c>false</c>.</returns>
    /// <param name="charas">Charas.</param>
    /// <param name="now">Now.</param>
    /// <param name="max">Max.</param>
    private bool GetEnableStatusCountForCollection(appNetworkElement.DataChara[] charas, out int now, out int max)
    {
        // max is the number of listed entries and now the number whose collection state is OWNER;
        // both stay 0 without entries or record.
        now = 0;
        max = 0;

        if (charas == null || charas.Length <= 0)
        {
            return false;
        }

        max = charas.Length;

        Dictionary<long, appNetworkElement.DataCharaCollection> dict = appPlayerPrefs.collectionDataDict;
        if (dict == null)
        {
            return false;
        }

        for (int i = 0; i < charas.Length; i++)
        {
            long charaId = charas[i].char_id;
            if (!dict.ContainsKey(charaId))
            {
                continue;
            }

            if (dict[charaId].state == appNetworkElement.DataCharaCollection.Status.OWNER)
            {
                now = now + 1;
            }
        }

        return true;
    }

    /// <summary>
    /// カテゴリータブの表示判定を行います.
    /// </summary>
    /// <returns><c>true</c> if this instance is disp category tab the specified type; otherwise, <c>false</c>.</returns>
    /// <param name="type">Type.</param>
    private bool IsDispCategoryTab(appHomeUnitListView.SORT type)
    {
        // Only grouped sorts draw headings; the others lay out one untitled category.
        switch (type)
        {
            case appHomeUnitListView.SORT.RARITY:
            case appHomeUnitListView.SORT.SPECIES:
            case appHomeUnitListView.SORT.ABILITY:
            case appHomeUnitListView.SORT.LEADER_SKILL:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// 描画対象になっているオブジェクトをリストに追加する.
    /// </summary>
    /// <param name="id">対象ID.</param>
    /// <param name="category">判定するカテゴリー.</param>
    private bool AddVisibled(long id, int category)
    {
        // Creates the category's entry on first use; ids are appended without a duplicate check.
        IconVisible visible = m_VisibleUnitList.Find(
            (IconVisible o) =>
            {
                return (o.category == category);
            });

        if (visible == null)
        {
            visible = new IconVisible();
            if (visible == null)
            {
                return false;
            }
            visible.category = category;
            visible.idList.Add(id);

            m_VisibleUnitList.Add(visible);
            return true;
        }

        visible.idList.Add(id);
        return true;
    }

    /// <summary>
    /// 描画対象になっていないオブジェクトをリストから抜く.
    /// </summary>
    /// <param name="id">対象ID.</param>
    /// <param name="category">判定するカテゴリー.</param> 
    private bool RemoveVisibled(long id, int category)
    {
        // Removes one occurrence of the id; an unknown category returns false.
        IconVisible visible = m_VisibleUnitList.Find(
            (IconVisible o) =>
            {
                return (o.category == category);
            });

        if (visible == null)
        {
            return false;
        }

        visible.idList.Remove(id);
        return true;
    }

    /// <summary>
    /// 該当IDを描画対象になっているかどうか確かめる.
    /// </summary>
    /// <returns><c>true</c> if this instance is visibled icon the specified id category; otherwise, <c>false</c>.</returns>
    /// <param name="id">キャラID.</param>
    /// <param name="category">描画判定するカテゴリーのID.</param>
    private bool IsVisibledIcon(long id, int category)
    {
        // Only the first entry for the category is searched, which is the only one AddVisibled
        // creates.
        for (int i = 0; i < m_VisibleUnitList.Count; i++)
        {
            if (m_VisibleUnitList[i].category == category)
            {
                return (m_VisibleUnitList[i].idList.FindIndex(
                    (long o) =>
                    {
                        return o == id;
                    }) >= 0);
            }
        }

        return false;
    }
}
