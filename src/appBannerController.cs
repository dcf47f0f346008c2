/*
 * Rotates a set of promotional banners inside an NGUI widget tree, or shows a single chosen
 * banner, and turns a tap into a screen change. SetParam picks a banner table for a display area,
 * filters it and, for some areas, reorders it by priority. SetRootObject binds the sprites, clip
 * panel and open/close tween, and RequestLoad asks the shared atlas container for each banner
 * atlas. Once IsLoadEnd reports the container idle, Setup draws the current entry, and Update then
 * alternates a timed display phase with a tween phase that advances to the next entry. Release
 * drops references and unloads every atlas recorded by RequestLoad.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Describes behaviour for animating banners.
/// </summary>
[AddComponentMenu("Scripts/Ui/appBannerController")]
public class appBannerController
{
    /// <summary>
    /// Time accumulated in the display phase from sysTimerManager.DeltaTime; it is reset to zero
    /// whenever the open tween starts or a new entry is drawn.
    /// </summary>
    private float m_Elapse = 0.0f;

    /// <summary>
    /// How long one entry stays in the display phase before the open tween starts; compared against
    /// m_Elapse.
    /// </summary>
    private float m_OneTipsTime = 5.0f;

    /// <summary>
    /// Filtered and ordered banner entries for the current display area; null when no valid entry
    /// remains after filtering.
    /// </summary>
    private appNetworkElement.DataBanner[] m_ParamTbl = null;

    /// <summary>
    /// Index of the entry currently drawn; -1 until Initialize or SetParam sets it to 0, and
    /// advanced modulo m_ParamNum during rotation.
    /// </summary>
    private int m_Idx = -1;

    /// <summary>
    /// Rotation state, used only outside single mode: Disp counts time, and Moving waits for the
    /// tween and then advances.
    /// </summary>
    private Phase m_Phase = Phase.Disp;

    /// <summary>
    /// Entry count cached by SetParam and used as the modulus for rotation and for the sub banner
    /// index; 0 when the table is null or empty.
    /// </summary>
    private int m_ParamNum = 0;

    /// <summary>
    /// Root of the banner widgets; Update does nothing while it is null, and UpdateBanner clears it
    /// when the table is empty.
    /// </summary>
    private UnityEngine.GameObject m_RootObj = null;

    private UISprite m_Bannar = null;

    /// <summary>
    /// In rotation mode it shows the entry at the next index, wrapping to the start.
    /// </summary>
    private UISprite m_SubBanner = null;

    /// <summary>
    /// Tween driver built by SetRootObject; Open starts the transition, and IsOpening is polled in
    /// the Moving phase.
    /// </summary>
    private appUiOpenCloseController m_OpenClose = null;

    /// <summary>
    /// Tween group passed to Open and Reset on m_OpenClose.
    /// </summary>
    private int m_OpenTweenGroupId = 0;

    /// <summary>
    /// Set by SetSingleBanner; in single mode only one atlas is loaded, Update skips rotation and
    /// the sub banner is not drawn.
    /// </summary>
    private bool m_IsSingle;

    /// <summary>
    /// When true, UpdateBanner snaps sprites to their own size and resizes the clip region and the
    /// touch collider to match.
    /// </summary>
    private bool m_EnableSpriteSnap;

    /// <summary>
    /// Panel named BannerPanel; when snapping, its clip width follows the main sprite.
    /// </summary>
    private UIPanel m_ClipPanel;

    /// <summary>
    /// Collider on the clip panel, resized to the snapped sprite.
    /// </summary>
    private BoxCollider2D m_TouchCollider;

    /// <summary>
    /// Optional child showing an event period; it is active only for entries whose move destination
    /// is eventQuest.
    /// </summary>
    private GameObject m_AdventRootObj;

    private UILabel m_AdventPeriodLabel;

    /// <summary>
    /// Atlas names passed to AtlasLoad, one per request including repeats, so UnloadAtlas issues
    /// one Unload per load.
    /// </summary>
    private List<string> m_LoadAtlasNames = new List<string>();

    /// <summary>
    /// When set, Update marks the main sprite as changed on every frame.
    /// </summary>
    private bool m_UpdateSprite;

    public int openTweenGroup
    {
        get
        {
            return m_OpenTweenGroupId;
        }

        set
        {
            m_OpenTweenGroupId = value;
        }
    }

    public bool isSingle
    {
        get
        {
            return m_IsSingle;
        }
    }

    public bool enableSpriteSnap
    {
        get
        {
            return m_EnableSpriteSnap;
        }

        set
        {
            m_EnableSpriteSnap = value;
        }
    }

    /// <summary>
    /// Screen a banner leads to when tapped; read from each entry's move_dest and dispatched by
    /// IsPushed.
    /// </summary>
    public enum MoveDest
    {
        None = 0,
        home = 1,
        shop = 2,
        quest = 3,
        eventQuest = 4,
        mission = 5,
        friend = 6,
        gacha = 7,
        buyOrb = 8,
        friendInvent = 9,
        firstFriend = 10,
        latestQuest = 11
    }

    private enum Phase
    {
        Moving = 0,
        Disp = 1
    }

    /// <summary>
    /// Starts in rotation mode; SetSingleBanner switches to single mode.
    /// </summary>
    public appBannerController()
    {
        m_IsSingle = false;
    }

    /// <summary>
    /// Resets the index to the first entry and records the tween group. SetParam also resets the
    /// index, so the order of these two calls does not change it.
    /// </summary>
    public void Initialize(int tweenGroupId)
    {
        m_Idx = 0;

        openTweenGroup = tweenGroupId;
    }

    /// <summary>
    /// Chooses the source table for the display area and drops entries whose isValid is false;
    /// Friend, Shop and Quest are then reordered by priority, while Home and Gacha keep their
    /// source order. An unlisted area leaves the previous table in place. The index returns to 0,
    /// and m_ParamNum is cached from the final table, or set to 0 when that table is null or empty.
    /// </summary>
    public void SetParam(appNetworkElement.DataBanner.DispId dispId)
    {
        switch (dispId)
        {
            case appNetworkElement.DataBanner.DispId.Friend:
                m_ParamTbl = appBannerParam.friendDatas;
                DeleteInvalidParam();
                AlignFriendParam();
                break;

            case appNetworkElement.DataBanner.DispId.Home:
                m_ParamTbl = appBannerParam.homeDatas;
                DeleteInvalidParam();
                break;

            case appNetworkElement.DataBanner.DispId.Shop:
                m_ParamTbl = appBannerParam.shopDatas;
                DeleteInvalidParam();
                AlignShopParam();
                break;

            case appNetworkElement.DataBanner.DispId.Gacha:
                m_ParamTbl = appBannerParam.gachaDatas;
                DeleteInvalidParam();
                break;

            case appNetworkElement.DataBanner.DispId.Quest:
                // Quest banners come from the event data after SortQuestBanner, not from a fixed
                // banner list.
                m_ParamTbl = appBannerParam.SortQuestBanner(appEventParam.eventDatas);
                DeleteInvalidParam();
                AlignQuestParam();
                break;
        }

        m_Idx = 0;
        m_ParamNum = 0;
        if (m_ParamTbl != null && m_ParamTbl.Length > 0)
        {
            m_ParamNum = m_ParamTbl.Length;
        }
    }

    /// <summary>
    /// Ignores a null root. Finds child widgets by name under the root and builds a fresh
    /// open/close controller for it; Update, Setup and SetAdventObject have nothing to act on until
    /// this has run.
    /// </summary>
    public void SetRootObject(UnityEngine.GameObject rootObj)
    {
        if (rootObj == null)
        {
            return;
        }

        m_RootObj = rootObj;

        m_Bannar = NGUIUtil.FindChildComponentAll<UISprite>(rootObj, "Sprite");

        m_SubBanner = NGUIUtil.FindChildComponentAll<UISprite>(rootObj, "SubSprite");

        m_ClipPanel = NGUIUtil.FindChildComponentAll<UIPanel>(rootObj, "BannerPanel");
        if (m_ClipPanel != null)
        {
            m_TouchCollider = m_ClipPanel.GetComponent<BoxCollider2D>();
        }

        m_OpenClose = new appUiOpenCloseController();
        m_OpenClose.Initialize(m_RootObj);
    }

    /// <summary>
    /// Looks up the event period object by name under the root bound by SetRootObject, so it has to
    /// be called after that; an empty name or a missing root leaves the previous advent objects
    /// unchanged.
    /// </summary>
    public void SetAdventObject(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        if (m_RootObj == null)
        {
            return;
        }

        m_AdventRootObj = NGUIUtil.FindChildAll(m_RootObj, name);
        if (m_AdventRootObj != null)
        {
            m_AdventPeriodLabel = NGUIUtil.FindChildComponentAll<UILabel>(m_AdventRootObj, "Period");
        }
    }

    /// <summary>
    /// Clears the recorded names, then requests the atlas of each entry with a non-empty asset:
    /// only the entry at m_Idx in single mode, otherwise every entry. For single mode to load just
    /// one atlas, SetSingleBanner has to run first.
    /// </summary>
    public void RequestLoad()
    {
        if (m_ParamTbl == null || m_ParamTbl.Length == 0)
        {
            appDebugMenu.LogWarning("BannerController >> m_ParamTbl invalid RequestLoad");
            return;
        }

        m_LoadAtlasNames.Clear();

        if (m_IsSingle)
        {
            appNetworkElement.DataBanner param = m_ParamTbl[m_Idx];

            if (!string.IsNullOrEmpty(param.asset))
            {
                m_LoadAtlasNames.Add(param.asset);
                appUIAtlasContainer.instance.AtlasLoad(param.asset, true);
            }
        }
        else
        {
            foreach (appNetworkElement.DataBanner param in m_ParamTbl)
            {
                if (!string.IsNullOrEmpty(param.asset))
                {
                    m_LoadAtlasNames.Add(param.asset);
                    appUIAtlasContainer.instance.AtlasLoad(param.asset, true);
                }
            }
        }
    }

    /// <summary>
    /// Returns true at once when nothing was requested; otherwise the result follows the atlas
    /// container's overall busy flag, not the state of these particular atlases.
    /// </summary>
    public bool IsLoadEnd()
    {
        if (m_LoadAtlasNames.Count > 0)
        {
            return (!appUIAtlasContainer.instance.IsBusy());
        }
        return true;
    }

    /// <summary>
    /// Draws the current entry only once loading has finished, so callers poll it; nothing happens
    /// while the container is busy.
    /// </summary>
    public void Setup()
    {
        if (!IsLoadEnd())
        {
            return;
        }

        UpdateBanner();
    }

    public void SetUpdateSprite(bool sw)
    {
        m_UpdateSprite = sw;
    }

    /// <summary>
    /// Drops the sprite and tween references, then unloads the recorded atlases.
    /// </summary>
    public void Release()
    {
        m_OpenClose = null;
        m_Bannar = null;
        m_SubBanner = null;

        UnloadAtlas();
    }

    /// <summary>
    /// Unloads each recorded atlas name and empties the list, so a second call does nothing.
    /// </summary>
    public void UnloadAtlas()
    {
        if (m_LoadAtlasNames.Count > 0)
        {
            foreach (string assetPath in m_LoadAtlasNames)
            {
                appUIAtlasContainer.instance.Unload(assetPath);
            }

            m_LoadAtlasNames.Clear();
        }
    }

    /// <summary>
    /// Switches to single mode even when the table is empty, then picks the entry to show: a random
    /// index or the first one. Example: Random.Range(0, 10000) returning 7 with 3 entries gives 7 %
    /// 3 = 1.
    /// </summary>
    public void SetSingleBanner(bool isRandomSelect)
    {
        m_IsSingle = true;

        if (m_ParamTbl == null || m_ParamTbl.Length == 0)
        {
            appDebugMenu.LogWarning("BannerController >> m_ParamTbl invalid SetSingleBanner");
            return;
        }

        if (isRandomSelect)
        {
            m_Idx = UnityEngine.Random.Range(0, 10000) % m_ParamTbl.Length;
        }
        else
        {
            m_Idx = 0;
        }
    }

    /// <summary>
    /// Moves a single banner to another entry and redraws it; does nothing in rotation mode or
    /// while atlases are loading. The offset comes from Random.Range(0, max - 1), whose integer
    /// upper bound is exclusive, so it lies in 0..max-2. Example: 4 entries at index 3 with an
    /// offset of 2 give (3 + 2) % 4 = 1.
    /// </summary>
    public void RandomUpdate()
    {
        if (!m_IsSingle)
        {
            return;
        }

        if (!IsLoadEnd())
        {
            return;
        }

        if (m_ParamTbl == null || m_ParamTbl.Length == 0)
        {
            appDebugMenu.LogWarning("BannerController >> m_ParamTbl invalid RandomUpdate");
            return;
        }

        int max = m_ParamTbl.Length;
        m_Idx = (m_Idx + UnityEngine.Random.Range(0, max - 1)) % max;

        Setup();
    }

    /// <summary>
    /// Called once per frame. It may force a sprite refresh, then in rotation mode cycles Disp,
    /// Moving, Disp; single mode stops after the refresh.
    /// </summary>
    public void Update()
    {
        if (m_RootObj == null)
        {
            return;
        }

        if (m_UpdateSprite && m_Bannar != null)
        {
            m_Bannar.MarkAsChanged();
        }

        if (isSingle)
        {
            return;
        }

        switch (m_Phase)
        {
            // Waits until the open tween has finished, then resets the tween, advances the index
            // cyclically and draws the new entry. Example: with 3 entries the index goes 0, 1, 2,
            // 0.
            case Phase.Moving:
                if (m_OpenClose != null)
                {
                    if (m_OpenClose.IsOpening)
                    {
                        return;
                    }
                }

                m_OpenClose.Reset(openTweenGroup);

                // Pre-increment, then wrap: index 2 of 3 becomes 3, and 3 % 3 = 0.
                m_Idx = (++m_Idx) % m_ParamNum;

                UpdateBanner();

                m_Phase = Phase.Disp;
                m_Elapse = 0.0f;

                break;

            // Accumulates frame time; once it reaches m_OneTipsTime, it starts the open tween and
            // hands over to Moving, which does the actual switch.
            case Phase.Disp:
                m_Elapse += sysTimerManager.DeltaTime;
                if (m_Elapse >= m_OneTipsTime)
                {
                    m_Elapse = 0.0f;

                    m_OpenClose.Open(m_OpenTweenGroupId);

                    m_Phase = Phase.Moving;
                }
                break;
        }
    }

    /// <summary>
    /// Applies the entry at m_Idx to the main sprite, the event period label and, in rotation mode,
    /// the sub sprite. An empty table hides and detaches the root, which stops Update until
    /// SetRootObject runs again. An index outside the table leaves everything as it is.
    /// </summary>
    private void UpdateBanner()
    {
        int idx = m_Idx;

        if (m_ParamTbl == null || m_ParamTbl.Length == 0)
        {
            m_ParamNum = 0;

            if (m_RootObj != null)
            {
                m_RootObj.SetActive(false);
            }
            m_RootObj = null;
            
            return;
        }

        if (idx < 0 || m_ParamTbl.Length <= idx)
        {
            return;
        }

        if (m_Bannar != null)
        {
            // Stays false unless the atlas exists and holds the named sprite; the root is shown
            // only when it becomes true.
            bool atlasSetuped = false;

            appNetworkElement.DataBanner param = m_ParamTbl[idx];

            if (!string.IsNullOrEmpty(param.asset))
            {
                appUIAtlasContainer.TexInfo texInfo = appUIAtlasContainer.instance.GetTexInfo(param.asset);

                if (texInfo != null)
                {
                    if (texInfo.atlas != null)
                    {
                        m_Bannar.atlas = texInfo.atlas;

                        // Only a sprite that exists in the atlas is applied; otherwise an error is
                        // logged and the root is hidden below.
                        if (m_Bannar.atlas.GetSprite(param.banner) != null)
                        {
                            // Switching to a different name first makes the final assignment a
                            // real change, so the sprite is resolved against the newly assigned
                            // atlas even when its name is the same.
                            if (m_Bannar.spriteName == param.banner)
                            {
                                m_Bannar.spriteName = "tmp";
                            }

                            m_Bannar.spriteName = param.banner;
                            m_Bannar.MarkAsChanged();
                            m_Bannar.depth = 1;

                            atlasSetuped = true;

                            // Snapping sets the sprite to its own size, and the clip region then
                            // takes the sprite's width. If the sprite is taller than the clip
                            // height, it is limited to that height with its aspect kept from the
                            // height. Example: a clip height of 100 and a snapped sprite of
                            // 300×120 give a height of 100, with the width following the ratio.
                            if (m_EnableSpriteSnap)
                            {
                                m_Bannar.keepAspectRatio = UIWidget.AspectRatioSource.Free;
                                NGUIUtil.Snap(m_Bannar);

                                if (m_ClipPanel != null)
                                {
                                    Vector4 tmp = m_ClipPanel.baseClipRegion;
                                    tmp.z = m_Bannar.width;
                                    if (tmp.w < m_Bannar.height)
                                    {
                                        m_Bannar.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
                                        m_Bannar.height = (int)tmp.w;
                                    }
                                    m_ClipPanel.baseClipRegion = tmp;
                                    // The net change is zero, but both assignments go through the
                                    // clipOffset property, so the panel applies the new base clip
                                    // region.
                                    m_ClipPanel.clipOffset += Vector2.one;
                                    m_ClipPanel.clipOffset -= Vector2.one;
                                }

                                if (m_TouchCollider != null)
                                {
                                    // The collider is sized from the final sprite size, after any
                                    // height clamp.
                                    m_TouchCollider.size = new Vector2(m_Bannar.width, m_Bannar.height);
                                }
                            }
                        }
                        else
                        {
                            appDebugMenu.LogError("アトラスにスプライトがない >> " + param.asset + " > " + param.banner);
                        }
                    }
                }

                // イベント期間表示の有効化・無効化
                if (m_AdventRootObj != null)
                {
                    // Entries that are not event quests hide the period object.
                    bool adventEnable = false;

                    if (param.move_dest == appBannerController.MoveDest.eventQuest)
                    {
                        DateTime start = appNetworkElement.ConvServerTimeToDateTime(param.start_at);
                        DateTime end = appNetworkElement.ConvServerTimeToDateTime(param.end_at);
                        bool isDaily = false;

                        // Compares only the day of the month: if the days differ, the period
                        // heading is used with ConvDateStringMonthTimeSla for both ends; on the
                        // same day, the time heading is used with ConvDateStringTime.
                        if (start.Day != end.Day)
                        {
                            isDaily = true;
                        }

                        if (m_AdventPeriodLabel != null)
                        {
                            string periodText = string.Empty;
                            if (isDaily)
                            {
                                periodText = appMessageParam.GetString(appMessageParam.Category.UI, "Quest", "Advent", "period");
                                periodText += "：";
                                periodText += appUIUtil.ConvDateStringMonthTimeSla(param.start_at);
                                periodText += "～";
                                periodText += appUIUtil.ConvDateStringMonthTimeSla(param.end_at);
                            }
                            else
                            {
                                periodText = appMessageParam.GetString(appMessageParam.Category.UI, "Quest", "Advent", "time");
                                periodText += "：";
                                periodText += appUIUtil.ConvDateStringTime(param.start_at);
                                periodText += "～";
                                periodText += appUIUtil.ConvDateStringTime(param.end_at);
                            }
                            
                            m_AdventPeriodLabel.text = periodText;
                        }

                        adventEnable = true;
                    }

                    m_AdventRootObj.SetActive(adventEnable);
                }
            }

            // The root is visible only when the main sprite was applied.
            if (m_RootObj != null)
            {
                m_RootObj.SetActive(atlasSetuped);
            }
        }

        // The sub sprite shows the next entry, wrapping at the end. Example: index 2 of 3 entries
        // gives (2 + 1) % 3 = 0.
        if ((!this.isSingle) && m_SubBanner != null)
        {
            int sub_idx = (((idx + 1) % m_ParamNum));
            appNetworkElement.DataBanner param = m_ParamTbl[sub_idx];

            if (!string.IsNullOrEmpty(param.asset))
            {
                appUIAtlasContainer.TexInfo texInfo = appUIAtlasContainer.instance.GetTexInfo(param.asset);
                if (texInfo != null)
                {
                    m_SubBanner.atlas = texInfo.atlas;

                    if (m_SubBanner.spriteName == param.banner)
                    {
                        m_SubBanner.spriteName = "tmp";
                    }

                    m_SubBanner.spriteName = param.banner;
                    m_SubBanner.MarkAsChanged();

                    if (m_EnableSpriteSnap)
                    {
                        NGUIUtil.Snap(m_SubBanner);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destination of the entry at m_Idx, or None when there are no entries.
    /// </summary>
    public MoveDest GetCurrentParamMoveDest()
    {
        if (m_ParamTbl != null && m_ParamTbl.Length > 0)
        {
            return m_ParamTbl[m_Idx].move_dest;
        }
        return MoveDest.None;
    }

    /// <summary>
    /// Returns the current entry, or a newly constructed DataBanner when there are no entries, so
    /// callers never receive null.
    /// </summary>
    public appNetworkElement.DataBanner GetCurrentParam()
    {
        if (m_ParamTbl != null && m_ParamTbl.Length > 0)
        {
            return m_ParamTbl[m_Idx];
        }
        return new appNetworkElement.DataBanner();
    }

    /// <summary>
    /// Keeps entries whose isValid is true, in their original order. If none remain, the table
    /// becomes null, which SetParam turns into a count of 0 and UpdateBanner into a hidden root. A
    /// null or zero-length table is left unchanged.
    /// </summary>
    private void DeleteInvalidParam()
    {
        if (m_ParamTbl != null && m_ParamTbl.Length > 0)
        {
            List<appNetworkElement.DataBanner> new_params = new List<appNetworkElement.DataBanner>();

            foreach (appNetworkElement.DataBanner param in m_ParamTbl)
            {
                if (param.isValid)
                {
                    new_params.Add(param);
                }
            }

            if (new_params.Count > 0)
            {
                m_ParamTbl = new_params.ToArray();
            }
            else
            {
                m_ParamTbl = null;
            }
        }
    }

    /// <summary>
    /// Demotes first-friend banners that do not match the player's state to priority 0, sorts all
    /// entries by base_priority from high to low, shuffles the top ties and fills in gacha entries.
    /// Demoted banners move to the end of the rotation but are not removed.
    /// </summary>
    private void AlignFriendParam()
    {
        if (m_ParamTbl == null || m_ParamTbl.Length <= 1)
        {
            return;
        }

        List<appNetworkElement.DataBanner> list = new List<appNetworkElement.DataBanner>();

        bool isMaxFirstFriend = appPlayerPrefs.playerData.isMaxFirstFriend;

        for (int i = 0; i < m_ParamTbl.Length; i++)
        {
            appNetworkElement.DataBanner param = m_ParamTbl[i];

            // Complete banners keep their priority only when isMaxFirstFriend is set; InComplete
            // banners keep it only when the flag is clear.
            if (param.disp_cond == appNetworkElement.DataBanner.DispCondition.FirstFriendBonusComplete)
            {
                if (!isMaxFirstFriend)
                {
                    param.base_priority = 0;
                }
            }
            else if (param.disp_cond == appNetworkElement.DataBanner.DispCondition.FirstFriendBonusInComplete)
            {
                if (isMaxFirstFriend)
                {
                    param.base_priority = 0;
                }
            }

            list.Add(param);
        }

        // プライオリティでソート
        list.Sort(delegate (appNetworkElement.DataBanner a, appNetworkElement.DataBanner b)
        {
            // Subtracting a from b sorts in descending order. Example: with a at 3 and b at 7, 7 -
            // 3 = 4 > 0, so 7 comes first.
            return (b.base_priority - a.base_priority);
        });

        m_ParamTbl = list.ToArray();

        // Tie shuffling runs after the sort because it expects the equal top priorities to sit
        // together at the front.
        AlignSamePriorityRandom();
        CheckInclueGachaParam();
    }

    /// <summary>
    /// Follows the same steps as AlignFriendParam, keyed on whether beginner bonus data exists:
    /// FreeOrbCanGet entries need it, FreeOrbCantGet entries need it absent, and a mismatched entry
    /// gets priority 0.
    /// </summary>
    private void AlignShopParam()
    {
        if (m_ParamTbl == null || m_ParamTbl.Length <= 1)
        {
            return;
        }

        List<appNetworkElement.DataBanner> list = new List<appNetworkElement.DataBanner>();

        bool isExistBeginnerBonus = appPlayerPrefs.IsExistBegginerBonusData();

        for (int i = 0; i < m_ParamTbl.Length; i++)
        {
            appNetworkElement.DataBanner param = m_ParamTbl[i];

            if (param.disp_cond == appNetworkElement.DataBanner.DispCondition.FreeOrbCanGet)
            {
                if (!isExistBeginnerBonus)
                {
                    param.base_priority = 0;
                }
            }
            else if (param.disp_cond == appNetworkElement.DataBanner.DispCondition.FreeOrbCantGet)
            {
                if (isExistBeginnerBonus)
                {
                    param.base_priority = 0;
                }
            }

            list.Add(param);
        }

        // プライオリティでソート
        list.Sort(delegate (appNetworkElement.DataBanner a, appNetworkElement.DataBanner b)
        {
            return (b.base_priority - a.base_priority);
        });

        m_ParamTbl = list.ToArray();

        AlignSamePriorityRandom();
        CheckInclueGachaParam();
    }

    /// <summary>
    /// Orders quest banners by base_priority plus ev_priority, after demoting entries whose
    /// condition does not match isMaxAdhocBonus or the all-normal-quests-cleared state.
    /// </summary>
    private void AlignQuestParam()
    {
        if (m_ParamTbl == null || m_ParamTbl.Length <= 1)
        {
            return;
        }

        // 他のクエストバナーがイベント表示する場合はソートしない
        for (int i = 0; i < m_ParamTbl.Length; i++)
        {
            // When any entry has the EventQuest condition, the incoming order is kept and only the
            // top ties are shuffled; gacha entries are not filled in on this path.
            appNetworkElement.DataBanner param = m_ParamTbl[i];
            if (param.disp_cond == appNetworkElement.DataBanner.DispCondition.EventQuest)
            {
                AlignSamePriorityRandom();
                return;
            }
        }


        List<appNetworkElement.DataBanner> list = new List<appNetworkElement.DataBanner>();

        bool adhoc = appPlayerPrefs.playerData.isMaxAdhocBonus;
        bool complete = appEventParam.IsClearAllNormalQuest();

        for (int i = 0; i < m_ParamTbl.Length; i++)
        {
            appNetworkElement.DataBanner param = m_ParamTbl[i];

            if (param.disp_cond == appNetworkElement.DataBanner.DispCondition.EventQuest)
            {
                param.base_priority = 0;
                param.ev_priority = 0;
            }
            else if (param.disp_cond == appNetworkElement.DataBanner.DispCondition.AdhocEnable)
            {
                if (adhoc)
                {
                    param.base_priority = 0;
                    param.ev_priority = 0;
                }
            }
            else if (param.disp_cond == appNetworkElement.DataBanner.DispCondition.AdhocDisable)
            {
                if (!adhoc)
                {
                    param.base_priority = 0;
                    param.ev_priority = 0;
                }
            }
            else if (param.disp_cond == appNetworkElement.DataBanner.DispCondition.QuestRemain)
            {
                if (complete)
                {
                    param.base_priority = 0;
                    param.ev_priority = 0;
                }
            }
            else if (param.disp_cond == appNetworkElement.DataBanner.DispCondition.QuestAllClear)
            {
                if (!complete)
                {
                    param.base_priority = 0;
                    param.ev_priority = 0;
                }
            }

            list.Add(param);
        }

        // プライオリティでソート
        list.Sort(delegate (appNetworkElement.DataBanner a, appNetworkElement.DataBanner b)
        {
            // Descending by combined priority. Example: a = 5 + 0 and b = 2 + 4 give 6 - 5 = 1, so
            // b comes first.
            return ((b.base_priority + b.ev_priority) - (a.base_priority + a.ev_priority));
        });

        m_ParamTbl = list.ToArray();

        AlignSamePriorityRandom();
        CheckInclueGachaParam();
    }

    /// <summary>
    /// Picks one of the entries that share the first entry's combined priority and swaps it to the
    /// front, so the first banner shown varies between calls. Equal entries are counted over the
    /// whole table but indexed from 0, which matches only when they are contiguous at the front, as
    /// the descending sorts leave them. Example: weights 8, 8, 8, 2 give randMax 3 and an index
    /// from 0 to 2.
    /// </summary>
    private void AlignSamePriorityRandom()
    {
        if (m_ParamTbl == null || m_ParamTbl.Length <= 1)
        {
            return;
        }

        int baseWeight = (m_ParamTbl[0].base_priority + m_ParamTbl[0].ev_priority);
        // A front priority of 0 is logged as an error, and no shuffle is made.
        if (baseWeight == 0)
        {
            appDebugMenu.LogError("整理済バナーパラメータの先頭プライオリティが0 >> " + m_ParamTbl[0].id + " ( " + m_ParamTbl[0].banner + " )");
            return;
        }

        int randMax = 1;

        for (int i = 1; i < m_ParamTbl.Length; i++)
        {
            int weight = (m_ParamTbl[i].base_priority + m_ParamTbl[i].ev_priority);

            if (weight == baseWeight)
            {
                ++randMax;
            }
        }

        if (randMax <= 1)
        {
            return;
        }

        // Random.Range(0, 1000) excludes 1000; taking it modulo randMax gives an index in
        // 0..randMax-1, and 0 leaves the order unchanged.
        int randIdx = UnityEngine.Random.Range(0, 1000) % randMax;
        if (randIdx != 0)
        {
            appNetworkElement.DataBanner tmp = m_ParamTbl[0];
            m_ParamTbl[0] = m_ParamTbl[randIdx];
            m_ParamTbl[randIdx] = tmp;
        }
    }

    /// <summary>
    /// Fills GachaMoney entries from GetActiveMoneyGachaLineup and GachaFriend entries from
    /// GetActiveFriendGachaLineup, taking the first lineup's asset and, if it lists banners, its
    /// first banner. It runs inside SetParam, before RequestLoad, so the atlas loaded is the
    /// lineup's. With no active lineup, the entry keeps its own values.
    /// </summary>
    private void CheckInclueGachaParam()
    {
        if (m_ParamTbl == null || m_ParamTbl.Length == 0)
        {
            return;
        }

        for (int i = 0; i < m_ParamTbl.Length; ++i)
        {
            if (m_ParamTbl[i].disp_cond == appNetworkElement.DataBanner.DispCondition.GachaMoney)
            {
                appNetworkElement.DataGachaLineup[] lineup = appPlayerPrefs.GetActiveMoneyGachaLineup();

                if (lineup != null && lineup.Length > 0)
                {
                    m_ParamTbl[i].asset = lineup[0].asset;

                    if (lineup[0].banners != null && lineup[0].banners.Length > 0)
                    {
                        m_ParamTbl[i].banner = lineup[0].banners[0];
                    }
                }
            }
            else if (m_ParamTbl[i].disp_cond == appNetworkElement.DataBanner.DispCondition.GachaFriend)
            {
                appNetworkElement.DataGachaLineup[] lineup = appPlayerPrefs.GetActiveFriendGachaLineup();

                if (lineup != null && lineup.Length > 0)
                {
                    m_ParamTbl[i].asset = lineup[0].asset;

                    if (lineup[0].banners != null && lineup[0].banners.Length > 0)
                    {
                        m_ParamTbl[i].banner = lineup[0].banners[0];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles a tap on the current entry by switching screens according to its move_dest; some
    /// destinations also queue input for the target screen, as a screen name and numeric arguments.
    /// Nothing happens for None or mission, for an index outside the table, or when the view
    /// instance that is needed is null.
    /// </summary>
    public void IsPushed()
    {
        if (m_Idx < 0 || m_ParamTbl.Length <= m_Idx)
        {
            return;
        }

        switch (m_ParamTbl[m_Idx].move_dest)
        {
            case MoveDest.home:
                if (appCommonMenuView.instance != null)
                {
                    appCommonMenuView.instance.ChangeToHome();
                }
                break;

            case MoveDest.shop:
                if (appCommonMenuView.instance != null)
                {
                    appCommonMenuView.instance.ChangeToShop();
                }
                break;

            case MoveDest.quest:
                if (appHomeParams.mainView != null)
                {
                    appHomeParams.mainView.ChangeToQuest();
                }
                break;

            case MoveDest.mission:
                break;

            case MoveDest.friend:
                if (appCommonMenuView.instance != null)
                {
                    appCommonMenuView.instance.ChangeToFriend();
                }
                break;

            case MoveDest.gacha:
                if (appCommonMenuView.instance != null)
                {
                    appCommonMenuView.instance.ChangetoGacha();
                }
                break;

            case MoveDest.buyOrb:
                if (appCommonMenuView.instance != null)
                {
                    appCommonMenuView.instance.ChangeToShop();

                    appHomeParams.Instance.EnqueueInput("shopTop", 0);
                }
                break;

            case MoveDest.friendInvent:
                if (appCommonMenuView.instance != null)
                {
                    appCommonMenuView.instance.ChangeToFriend();
                    appHomeParams.Instance.EnqueueInput("friendTop", 0);
                }
                break;

            case MoveDest.firstFriend:
                if (appCommonMenuView.instance != null)
                {
                    appCommonMenuView.instance.ChangeToFriend();
                    appHomeParams.Instance.EnqueueInput("friendTop", 5);
                }
                break;

            case MoveDest.latestQuest:
                if (appHomeParams.mainView != null)
                {
                    appHomeParams.mainView.ChangeToQuest();
                    appHomeParams.Instance.EnqueueInput("questTop", 2, string.Empty, appEventParam.GetLatestQuestId());
                }
                break;

            case MoveDest.eventQuest:
                if (appHomeParams.mainView != null)
                {
                    appHomeParams.mainView.ChangeToQuest();
                    // Two inputs are queued in order, for questTop and then questList, each
                    // carrying the entry's val1 and val2.
                    appHomeParams.Instance.EnqueueInput("questTop", 3, m_ParamTbl[m_Idx].val1, m_ParamTbl[m_Idx].val2);
                    appHomeParams.Instance.EnqueueInput("questList", 1, m_ParamTbl[m_Idx].val1, m_ParamTbl[m_Idx].val2);
                }
                break;
        }
    }
}
