/*
 * Keeps the server's banner list split by display screen in static storage, and builds a
 * priority-ordered quest banner list merged with open events. Create must run first: it resets
 * every bucket and distributes each banner by disp_id, dropping those with any other id.
 * SortQuestBanner reads the quest bucket together with appStageParam and appEventParam, which must
 * already be loaded, and builds a new array on each call. The accessors hand out the stored arrays
 * directly, except GetQuestDatas, which copies the list.
 */
using System.Collections.Generic;
using System;

public static class appBannerParam
{
    public static void Create(appNetworkElement.DataBanner[] datas)
    {
        // Everything is reset before rebuilding, so no banner from an earlier call lingers.
        // Afterwards the four arrays are non-null, and they are empty when datas is null or empty.
        m_HomeDatas = null;
        m_GachaDatas = null;
        m_FriendDatas = null;
        m_ShopDatas = null;
        m_QuestDatas.Clear();

        List<appNetworkElement.DataBanner> home = new List<appNetworkElement.DataBanner>();
        List<appNetworkElement.DataBanner> gacha = new List<appNetworkElement.DataBanner>();
        List<appNetworkElement.DataBanner> friend = new List<appNetworkElement.DataBanner>();
        List<appNetworkElement.DataBanner> shop = new List<appNetworkElement.DataBanner>();

        if (datas != null && datas.Length > 0)
        {
            foreach (var item in datas)
            {
                switch (item.disp_id)
                {
                    case appNetworkElement.DataBanner.DispId.Home:      // ホーム
                        {
                            home.Add(item);
                        }
                        break;

                    case appNetworkElement.DataBanner.DispId.Friend:    // フレンド
                        {
                            friend.Add(item);
                        }
                        break;

                    case appNetworkElement.DataBanner.DispId.Gacha:     // ガチャ
                        {
                            gacha.Add(item);
                        }
                        break;

                    case appNetworkElement.DataBanner.DispId.Shop:      // ショップ
                        {
                            shop.Add(item);
                        }
                        break;

                    case appNetworkElement.DataBanner.DispId.Quest:     // クエスト
                        {
                            m_QuestDatas.Add(item);
                        }
                        break;
                }
            }
        }

        // Quest banners stay in a List so SortQuestBanner can search them with Find. The other
        // screens are stored as fixed arrays.
        m_HomeDatas = home.ToArray();
        m_GachaDatas = gacha.ToArray();
        m_FriendDatas = friend.ToArray();
        m_ShopDatas = shop.ToArray();
    }

    /// <summary>
    /// Returns null when there are no events, no quest banners, or when either parameter table is
    /// not ready. Otherwise, banners not bound to an event quest are kept as they are. For each
    /// event with an open entry, the banner linked through the stage of its first open event is
    /// added, with that stage's priority and the event's start and end times.
    /// </summary>
    public static appNetworkElement.DataBanner[] SortQuestBanner(Dictionary<long, appEventParam.EventInfo> eventDatas)
    {
        if (eventDatas == null || eventDatas.Count == 0)
        {
            return null;
        }

        if (m_QuestDatas == null || m_QuestDatas.Count == 0)
        {
            return null;
        }

        if (!appStageParam.isValid)
        {
            appDebugMenu.LogWarning("StageParam が準備前");
            return null;
        }

        if (!appEventParam.isValid)
        {
            appDebugMenu.LogWarning("EventParam が準備前");
            return null;
        }

        // 他のバナーと共用できるEvent の情報からバナー情報をいったん除く
        List<appNetworkElement.DataBanner> banners = new List<appNetworkElement.DataBanner>();
        for (int i = 0; i < m_QuestDatas.Count; i++)
        {
            appNetworkElement.DataBanner banner = m_QuestDatas[i];
            if (banner.disp_cond == appNetworkElement.DataBanner.DispCondition.EventQuest)
            {
                banner.ev_priority = -1;
            }
            else
            {
                banners.Add(banner);
            }
        }

        if (eventDatas != null && eventDatas.Count > 0)
        {
            // 落穂拾い的に Event で存在するバナー情報を入れ物に入れる
            foreach (var item in eventDatas)
            {
                if (item.Value.isHaveOpen)
                {
                    // Only the first open event of each entry is used.
                    appEventParam.Data[] data = item.Value.openEvents;
                    if (data.Length > 0)
                    {
                        appEventParam.Data d = data[0];
                        appStageParam.Data stageData = appStageParam.GetData(d.GetStageId().ToString());
                        // A missing stage skips the lookup and reaches the warning further down.
                        appNetworkElement.DataBanner banner = stageData != null ? m_QuestDatas.Find(o => o.id == stageData.GetBannerId()) : default(appNetworkElement.DataBanner);
                        if (stageData == null || appNetworkUtil.IsValidServerId(banner.id))
                        {
                            if (stageData != null)
                            {
                                banner.ev_priority = stageData.GetBannerPriority();
                                banner.start_at = d.GetStartAt();
                                banner.end_at = d.GetEndAt();
                                // Nothing removes duplicates, so a banner linked from several
                                // events is added once per event.
                                banners.Add(banner);
                            }
                            else
                            {
                                appDebugMenu.LogWarning("stageData がない >> " + data[0].GetStageId());
                            }
                        }
                    }
                }
            }
            // Sorts in descending order of base_priority + ev_priority. With totals of 5 for a and
            // 8 for b, the delegate returns 3, so b comes first. List.Sort is not stable, so
            // banners with equal totals may come out in any order.
            banners.Sort(delegate(appNetworkElement.DataBanner a, appNetworkElement.DataBanner b) { return b.base_priority + b.ev_priority - (a.base_priority + a.ev_priority); });
            return banners.ToArray();
        }
        return null;
    }

    /// <summary>
    /// Always true, whether or not Create has run.
    /// </summary>
    public static bool isValid
    {
        get { return true; }
    }

    public static appNetworkElement.DataBanner[] homeDatas { get { return m_HomeDatas; } }
    public static appNetworkElement.DataBanner[] friendDatas { get { return m_FriendDatas; } }
    public static appNetworkElement.DataBanner[] gachaDatas { get { return m_GachaDatas; } }
    public static appNetworkElement.DataBanner[] shopDatas { get { return m_ShopDatas; } }

    /// <summary>
    /// 初期化.
    /// </summary>
    public static void Initialize()
    {
        // Clears only the home bucket. The other screens keep their last contents until Create
        // runs again.
        m_HomeDatas = null;
    }

    public static int GetHomeDataNum()
    {
        if (m_HomeDatas != null)
        {
            return m_HomeDatas.Length;
        }
        return 0;
    }

    public static appNetworkElement.DataBanner[] GetHomeDatas()
    {
        return m_HomeDatas;
    }

    public static int GetFriendDataNum()
    {
        if (m_FriendDatas != null)
        {
            return m_FriendDatas.Length;
        }
        return 0;
    }

    public static appNetworkElement.DataBanner[] GetFriendDatas()
    {
        return m_FriendDatas;
    }

    public static int GetGachaDataNum()
    {
        if (m_GachaDatas != null)
        {
            return m_GachaDatas.Length;
        }
        return 0;
    }

    public static appNetworkElement.DataBanner[] GetGachaDatas()
    {
        return m_GachaDatas;
    }

    public static int GetShopDataNum()
    {
        if (m_ShopDatas != null)
        {
            return m_ShopDatas.Length;
        }
        return 0;
    }

    public static appNetworkElement.DataBanner[] GetShopDatas()
    {
        return m_ShopDatas;
    }

    public static int GetQuestDataNum()
    {
        if (m_QuestDatas != null)
        {
            return m_QuestDatas.Count;
        }
        return 0;
    }

    /// <summary>
    /// The returned array is new on each call, so resizing or reassigning its slots does not touch
    /// the stored list.
    /// </summary>
    public static appNetworkElement.DataBanner[] GetQuestDatas()
    {
        return m_QuestDatas.ToArray();
    }

    /// <summary>
    /// Null until Create runs, so the array accessors return null rather than empty arrays before
    /// then.
    /// </summary>
    private static appNetworkElement.DataBanner[] m_HomeDatas = null;
    private static appNetworkElement.DataBanner[] m_GachaDatas = null;
    private static appNetworkElement.DataBanner[] m_FriendDatas = null;
    private static appNetworkElement.DataBanner[] m_ShopDatas = null;
    /// <summary>
    /// Created once and cleared in place by Create, so it is never null.
    /// </summary>
    private static List<appNetworkElement.DataBanner> m_QuestDatas = new List<appNetworkElement.DataBanner>();
}
