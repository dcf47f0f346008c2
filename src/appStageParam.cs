/*
 * Loads the stage parameter table from the "params/stages" asset and keeps it in a static
 * dictionary keyed by the decimal text of each stage id. Load is a coroutine: it waits for the
 * asset, has MiniJSONUtil parse the text, then runs the static Decode, either on a
 * sysThreadManager job or inline. The static Decode creates or reuses a Data per stage entry and
 * calls its Decode. Data.Decode fills stage fields from the entry's "base" object and builds one
 * QuestData per item of its "quests" list, each keeping a reference to its parent stage. Lookups
 * by stage id, quest id or map id all read the shared dictionary, so they return results only
 * after Load has finished or Decode has been called directly.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Ionic.Zip;

//
// keyはint.ToString()を利用(intでkey管理をして、stringはデバッグ用)
//

public static class appStageParam
{
    //
    public class Reward
    {
        public appCommonParam.ItemType itemType;
        /// <summary>
        /// Read as a long from "item_id" and narrowed to uint by an explicit cast.
        /// </summary>
        public uint itemId;
        public int cnt;
    }

    //
    public class Weather
    {
        /// <summary>
        /// GetWeather(WeatherPatternId) matches on this field and returns the first Weather with an
        /// equal pattern.
        /// </summary>
        public appCommonParam.WeatherPatternId patternId;
        public int typeId;
        public appCommonParam.WeatherReportId reportId;
    }

    //
    public class Data : appParamData
    {
        /// <summary>
        /// Set only by the constructor from the "category" value read in the static Decode;
        /// Data.Decode never changes it, so a stage id decoded twice keeps the category of its
        /// first entry.
        /// </summary>
        protected appCommonParam.StageCategory      m_Category;
        protected appCommonParam.StageType          m_Type;
        /// <summary>
        /// Null when "attr" is missing or empty; otherwise it holds one entry per list item, and
        /// GetMainAttr reads element 0.
        /// </summary>
        protected appCommonParam.AttrType[]         m_Attrs;

        protected Reward[]                          m_Rewards;

        /// <summary>
        /// Values from "openCond"; IsHavePreClearStage only inspects element 0, where 0 means no
        /// prerequisite stage.
        /// </summary>
        protected long[]                            m_OpenConditions;

        protected long                              m_BannerId;
        protected int                               m_BannerPri;

        protected Weather[]                         m_Weathers;

        /// <summary>
        /// Stays null when the entry has neither a non-empty "charas" list nor a "chara" key.
        /// </summary>
        protected long[]                            m_CharaIds;

        /// <summary>
        /// Starts as an empty string, so GetBgmKey has a value before Decode reads "bgm".
        /// </summary>
        protected string                            m_BgmKey = string.Empty;

        /// <summary>
        /// Stays 0 on a fresh Data unless the base object contains "ticket_id".
        /// </summary>
        protected long                              m_TicketId;

        /// <summary>
        /// One QuestData per item of the entry's top-level "quests" list, in list order; each
        /// item's position becomes that quest's index.
        /// </summary>
        protected QuestData[]                       m_Quests;

        /// <summary>
        /// The category comes from the static Decode; index and key go to appParamData, where key
        /// is the stage id text.
        /// </summary>
        public      Data(appCommonParam.StageCategory category, int index, string key) : base(index, key)
        {
            m_Category = category;
        }

        public appCommonParam.StageType GetType()
        {
            return m_Type;
        }

        public appCommonParam.AttrType GetMainAttr()
        {
            // Decode only assigns m_Attrs when the list has at least one item, so a non-null array
            // here has an element 0.
            return (m_Attrs != null) ? m_Attrs[0] : appCommonParam.AttrType.NONE;
        }

        public appCommonParam.AttrType[] GetAttrs()
        {
            return m_Attrs;
        }

        public appCommonParam.StageCategory GetCategory()
        {
            return m_Category;
        }

        public string GetBgmKey()
        {
            return m_BgmKey;
        }

        public long[] GetOpenCondtions()
        {
            return m_OpenConditions;
        }

        public long[] GetCharaIds()
        {
            return m_CharaIds;
        }

        public long GetBannerId()
        {
            return m_BannerId;
        }

        public int GetBannerPriority()
        {
            return m_BannerPri;
        }

        public long GetTicketId()
        {
            return m_TicketId;
        }

        //
        public string comment
        {
            // Filled by the static Decode from the entry's "desc" string, only when the Data is
            // first created.
            get; set;
        }

        /// <summary>
        /// メッセージ配列を返す
        /// </summary>
        public appMessageParam.MessageArray GetMessageArray()
        {
            // Messages are looked up under the STAGE category with this stage's id text as the
            // key.
            return appMessageParam.GetMessageArray(appMessageParam.Category.STAGE, GetId());
        }

        /// <summary>
        /// メッセージセットを返す
        /// </summary>
        public appMessageParam.MessageSet GetMessageSet(string setName)
        {
            return appMessageParam.GetMessageSet(appMessageParam.Category.STAGE, GetId(), setName);
        }

        /// <summary>
        /// 名称を返す
        /// </summary>
        public override string GetName()
        {
            // The "base" message set holds the display strings; without it the name falls back to
            // the id text, e.g. "1001".
            appMessageParam.MessageSet messageSet = GetMessageSet("base");
            if (messageSet != null)
            {
                return messageSet.GetString("name");
            }

            return GetId();
        }

        /// <summary>
        /// 解説を返す
        /// </summary>
        public override string GetDesc()
        {
            // Unlike GetName, a missing message set gives an empty description rather than the id.
            appMessageParam.MessageSet messageSet = GetMessageSet("base");
            if (messageSet != null)
            {
                return messageSet.GetString("desc");
            }

            return string.Empty;
        }

        //
        public int GetRewardNum()
        {
            // Returns 0 both when rewards were absent and before Decode ran, since m_Rewards stays
            // null in both cases.
            if (m_Rewards != null) { return m_Rewards.Length; }

            return 0;
        }

        public Reward GetReward(int num)
        {
            // An index at or beyond the length, or a stage without rewards, gives null instead of
            // throwing.
            if (m_Rewards != null && num < m_Rewards.Length) { return m_Rewards[num]; }

            return null;
        }

        /// <summary>
        /// Returns the stored array itself, so changes by the caller affect this stage.
        /// </summary>
        public Reward[] GetRewards()
        {
            return m_Rewards;
        }

        //
        public int GetWeatherNum()
        {
            if (m_Weathers != null) { return m_Weathers.Length; }

            return 0;
        }

        public Weather GetWeather(int num)
        {
            // Same bounds rule as GetReward: no weathers or an index at or beyond the length gives
            // null.
            if (m_Weathers != null && num < m_Weathers.Length) { return m_Weathers[num]; }

            return null;
        }

        /// <summary>
        /// Scans in decoded order and returns the first weather with that pattern, or null if none
        /// matches or there are no weathers.
        /// </summary>
        public Weather GetWeather(appCommonParam.WeatherPatternId patId)
        {
            if (m_Weathers != null)
            {
                foreach (var weather in m_Weathers)
                {
                    if (weather.patternId == patId) { return weather; }
                }
            }

            return null;
        }

        public Weather[] GetWeathers()
        {
            return m_Weathers;
        }

        //
        public int GetQuestNum()
        {
            if (m_Quests != null) { return m_Quests.Length; }

            return 0;
        }

        public QuestData GetQuest(int num)
        {
            // No quests, or an index at or beyond the count, gives null.
            if (m_Quests != null && num < m_Quests.Length) { return m_Quests[num]; }

            return null;
        }

        public QuestData[] GetQuests()
        {
            return m_Quests;
        }

        /// <summary>
        /// Builds a new array on every call with only the non-null quests whose IsDisp is true, in
        /// stored order; for quests [A shown, B hidden, C shown] it returns [A, C]. With no quest
        /// list it returns null, but if every quest is hidden it returns an empty array.
        /// </summary>
        public QuestData[] GetDispQuests()
        {
            if (m_Quests != null)
            {
                List<appStageParam.QuestData> tempArray = new List<appStageParam.QuestData>();
                for (var i = 0; i < m_Quests.Length; ++i)
                {
                    if(m_Quests[i] == null) { continue; }
                    if(m_Quests[i].IsDisp()){tempArray.Add(m_Quests[i]);}
                }

                return tempArray.ToArray();
            }

            return null;
        }

        /// <summary>
        /// 前提クリアステージがあるか
        /// </summary>
        public bool IsHavePreClearStage()
        {
            // Only the first open condition decides: null or empty conditions, or a first value of
            // 0, mean no prerequisite; openCond [1001, 0] gives true, while [0, 1001] gives false.
            if(m_OpenConditions != null)
            {
                if(m_OpenConditions.Length > 0)
                {
                    if(m_OpenConditions[0] == 0L)
                    {
                        return false;
                    }

                    return true;
                }
            }

            return false;
        }

        // デコード
        public override bool Decode(IDictionary json)
        {
            // The base class must accept the entry first; on failure nothing here is read and the
            // static Decode removes the stage from the table.
            if (!base.Decode(json)) { return false; }

            IDictionary baseDict = MiniJSONUtil.GetSafeDictionary(json, "base");
            // All stage fields come from the nested "base" object; if it is missing or empty they
            // keep their earlier values, but quests are still decoded below.
            if(baseDict != null && baseDict.Count > 0)
            {
                // Integer codes are cast straight to the enum, so a number without a named member
                // still produces an enum value.
                m_Type = (appCommonParam.StageType)MiniJSONUtil.GetSafeInt(baseDict, "type");

                IList attrIds = MiniJSONUtil.GetList(baseDict, "attr");
                if(attrIds != null && attrIds.Count > 0)
                {
                    m_Attrs = new appCommonParam.AttrType[attrIds.Count];
                    for (var i = 0; i < attrIds.Count; ++i) { m_Attrs[i] = (appCommonParam.AttrType)MiniJSONUtil.GetInt(attrIds, i); }
                }

                m_BgmKey = MiniJSONUtil.GetSafeString(baseDict, "bgm");

                //
                IList rewards = MiniJSONUtil.GetSafeList(baseDict, "rewards");
                if (rewards != null && rewards.Count > 0)
                {
                    // Each rewards item is cast to IDictionary, so every entry has to be a JSON
                    // object.
                    m_Rewards = new Reward[rewards.Count];
                    for (var i = 0; i < rewards.Count; ++i)
                    {
                        IDictionary itemDic = (IDictionary)rewards[i];

                        Reward reward = new Reward();
                        reward.itemType = (appCommonParam.ItemType)MiniJSONUtil.GetSafeInt(itemDic, "item_type");
                        reward.itemId = (uint)MiniJSONUtil.GetSafeLong(itemDic, "item_id");
                        reward.cnt = MiniJSONUtil.GetSafeInt(itemDic, "cnt");
                        m_Rewards[i] = reward;
                    }
                }

                IList conditions = MiniJSONUtil.GetSafeList(baseDict, "openCond");
                if(conditions != null && conditions.Count > 0)
                {
                    // Values are read through GetInt, not GetLong as the chara ids are, and then
                    // stored as long.
                    m_OpenConditions = new long[conditions.Count];
                    for (var i = 0; i < conditions.Count; ++i)
                    {
                        m_OpenConditions[i] = MiniJSONUtil.GetInt(conditions, i);
                    }
                }

                // バナーに設定されているID
                m_BannerId = MiniJSONUtil.GetSafeLong(baseDict, "banner_id");
                // バナーに設定されている優先順
                m_BannerPri = MiniJSONUtil.GetSafeInt(baseDict, "banner_pri");

                //　天候
                IList weathers = MiniJSONUtil.GetSafeList(baseDict, "weathers");
                if(weathers != null && weathers.Count > 0)
                {
                    m_Weathers = new Weather[weathers.Count];
                    for (var i = 0; i < weathers.Count; ++i)
                    {
                        // As with rewards, each weathers item is cast to IDictionary.
                        IDictionary itemDic = (IDictionary)weathers[i];

                        Weather weather = new Weather();

                        weather.patternId = (appCommonParam.WeatherPatternId)MiniJSONUtil.GetSafeInt(itemDic, "pattern");
                        weather.typeId = MiniJSONUtil.GetSafeInt(itemDic, "type");
                        weather.reportId = (appCommonParam.WeatherReportId)MiniJSONUtil.GetSafeInt(itemDic, "report");
                        m_Weathers[i] = weather;
                    }
                }

                // 利用キャラクター
                IList charas = MiniJSONUtil.GetSafeList(baseDict, "charas");
                // The "charas" list takes priority; the single "chara" key is consulted only when
                // that list is absent or empty, and it yields a one-element array.
                if (charas != null && charas.Count > 0)
                {
                    m_CharaIds = new long[charas.Count];
                    for (var i = 0; i < charas.Count; ++i)
                    {
                        m_CharaIds[i] = MiniJSONUtil.GetLong(charas, i);
                    }
                }
                else if (baseDict.Contains("chara")) {
                    m_CharaIds = new long[1];
                    m_CharaIds[0] = MiniJSONUtil.GetSafeLong(baseDict, "chara");
                }
                // チケットID
                if (baseDict.Contains("ticket_id"))
                {
                    // Because of the Contains guard, an entry without the key leaves m_TicketId
                    // unchanged.
                    m_TicketId = MiniJSONUtil.GetSafeLong(baseDict, "ticket_id");
                }
            }

            /////////////////////////
            /// ステージ難易度
            ////////////////////////
            IList quests = MiniJSONUtil.GetSafeList(json, "quests");
            // Quests are read from the entry itself, not from "base"; an absent or empty list
            // leaves m_Quests as it was.
            if (quests != null && quests.Count > 0)
            {
                m_Quests = new QuestData[quests.Count];
                for (var i = 0; i < quests.Count; ++i)
                {
                    IDictionary questDict = (IDictionary)quests[i];

                    long questId = MiniJSONUtil.GetSafeLong(questDict, "quest_id");
                    string key = questId.ToString();  // keyはintに統一して、stringはデバッグ用

                    // Each QuestData keeps this Data as its parent so GetName, GetStageId and
                    // GetMessageSet can reach stage-level values; the quest's Decode result is not
                    // checked, so a quest that fails to decode stays in the array.
                    m_Quests[i] = new QuestData(this, i, key);
                    if(m_Quests[i] != null)
                    {
                        m_Quests[i].Decode(questDict);
                    }
                }
            }

            // Returns true whenever the base class accepted the entry, whichever optional keys
            // were present.
            return true;
        }

    }

    /// <summary>
    /// マップIDのデータ
    /// </summary>
    public class MapId
    {
        /// <summary>
        /// Relative weight passed to the selector in QuestData.GetMapId when it picks among a
        /// quest's maps.
        /// </summary>
        public int      weight;
        /// <summary>
        /// Read from "map_id" as a long and narrowed to uint; HasMap compares it against a long.
        /// </summary>
        public uint     mapid;
    }

    /// <summary>
    /// 天候抽選用データ
    /// </summary>
    public class WeatherWeight
    {
        public appCommonParam.WeatherPatternId  patternId;
        /// <summary>
        /// Read from "weight" in a weather_weights entry; this class only stores it and exposes it
        /// through the QuestData getters.
        /// </summary>
        public int                              weight;
        /// <summary>
        /// Read with GetSafeFloat from "damage"; the code here only stores it.
        /// </summary>
        public float                            damage;
};

    /// <summary>
    /// 難易度データ
    /// </summary>
    public class QuestData : appParamData
    {
        // ステージデータポインタ
        private Data                                    m_Data;
        // 表示可能
        private bool                                    m_Disp;
        // 選択条件
        private appCommonParam.QuestDispCond            m_DispCond;
        // ボーナス
        private bool                                    m_IsBonus;
        // スタミナ
        private int                                     m_Stamina;
        // マップID
        private appStageParam.MapId[]                   m_MapIds;
        // 天候データ
        private appStageParam.WeatherWeight[]           m_WeatherWeight;
        // ノーコンティニュー報酬
        private bool                                    m_IsNoContinue;
        // 速攻クリア
        private bool                                    m_IsSpeedClear;
        // 輝くかどうか
        private bool                                    m_IsShine;
        // 速攻クリア
        private float                                   m_SpeedClearTime;
        // ノーデスボーナス
        private int                                     m_NoDeathDiff;
        // 時間記録
        private bool                                    m_IsRecordTime;
        // ボス
        private string                                  m_BossBgm;
        // 最後の曲
        private string                                  m_BossLastBgm;
        // 道中Lv補正
        private int                                     m_RoadAddLv;
        // ボスLv補正
        private int                                     m_BossAddLv;

        //
        public QuestData(Data data, int index, string key) : base(index, key)
        {
            // GetMessageSet, and through it GetName, read through this reference; GetStageId falls
            // back to a fixed value when it is null.
            m_Data = data;
        }

        public Data GetData()
        {
            return m_Data;
        }

        public bool IsDisp()
        {
            return m_Disp;
        }

        public appCommonParam.QuestDispCond GetDispCond()
        {
            return m_DispCond;
        }

        public bool IsSingle()
        {
            // NONE counts as allowed in both modes, so a quest with cond NONE is both single and
            // multi, while SINGLE excludes multi and MULTI excludes single.
            return (m_DispCond == appCommonParam.QuestDispCond.NONE || m_DispCond == appCommonParam.QuestDispCond.SINGLE);
        }

        public bool IsMulti()
        {
            return (m_DispCond == appCommonParam.QuestDispCond.NONE || m_DispCond == appCommonParam.QuestDispCond.MULTI);
        }

        public bool IsBonus()
        {
            return m_IsBonus;
        }

        public int GetStamina()
        {
            return m_Stamina;
        }

        public bool IsNoContinue()
        {
            return m_IsNoContinue;
        }

        public bool IsSpeedClear()
        {
            return m_IsSpeedClear;
        }

        public bool IsShine()
        {
            return m_IsShine;
        }

        public float GetSpeedClearTime()
        {
            return m_SpeedClearTime;
        }

        public int GetNoDeathBonus()
        {
            // Adds the per-quest offset to the shared GAME constant "nodeath"; with a constant of
            // 10 and "nodeath" 2 in the quest entry the bonus is 12, and a negative offset lowers
            // it.
            return m_NoDeathDiff + appCommonParam.GetConstInt(appCommonParam.Category.GAME, "nodeath");
        }

        public int GetNoDeathBonusDif()
        {
            // Only the per-quest offset, without the shared constant.
            return m_NoDeathDiff;
        }

        public bool IsRecordTime()
        {
            return m_IsRecordTime;
        }

        public string GetBossBgm()
        {
            return m_BossBgm;
        }

        public string GetBossLastBgm()
        {
            return m_BossLastBgm;
        }

        public int GetRoadAddLv()
        {
            return m_RoadAddLv;
        }

        public int GetBossAddLv()
        {
            return m_BossAddLv;
        }

        //
        public string comment
        {
            // Filled from the quest entry's "desc" string during Decode.
            get; set;
        }

        /// <summary>
        /// メッセージセットを返す
        /// </summary>
        public appMessageParam.MessageSet GetMessageSet()
        {
            // Quest strings live in the parent stage's "quests" message set, not in a set of their
            // own.
            return m_Data.GetMessageSet("quests");
        }

        /// <summary>
        /// 名称を返す
        /// </summary>
        public override string GetName()
        {
            appMessageParam.MessageSet messageSet = GetMessageSet();
            if (messageSet != null)
            {
                // Within that set the quest id text is the string key, so each quest's name is
                // stored under its own id; without the set, the id itself is returned.
                return messageSet.GetString(GetId());
            }

            return GetId();
        }

        /// <summary>
        /// 解説を返す
        /// </summary>
        public override string GetDesc()
        {
            return string.Empty;
        }

        public uint GetStageId()
        {
            if (m_Data != null)
            {
                // The stage id text is read back as a long and cast to uint; without a parent the
                // fixed value below is returned.
                return (uint)m_Data.GetIdToLong();
            }

            return 69000000;
        }

        //
        public int GetWeatherWeightNum()
        {
            if (m_WeatherWeight != null) { return m_WeatherWeight.Length; }

            return 0;
        }

        public appStageParam.WeatherWeight GetWeatherWeight(int num)
        {
            // No weights, or an index at or beyond the length, gives null.
            if (m_WeatherWeight != null && num < m_WeatherWeight.Length) { return m_WeatherWeight[num]; }

            return null;
        }

        public appStageParam.WeatherWeight[] GetWeatherWeights()
        {
            return m_WeatherWeight;
        }

        //
        public appStageParam.MapId[] GetMapIds()
        {
            // Returns the stored array itself, not a copy.
            return m_MapIds;
        }

        //
        public uint GetMapId()
        {
            if (m_MapIds != null)
            {
                // A new selector is built on every call, so each call makes a fresh weighted draw
                // instead of reusing an earlier pick.
                sysProbSelector<uint> selector = new sysProbSelector<uint>(null);
                selector.Initialize();
                // Draws come from the app-wide random source on appCommon.instance, so they follow
                // and advance its state.
                selector.SetRandom(appCommon.instance.Random);
                // Each MapId is added with its weight in decoded order before Select picks one.
                for (var i = 0; i < m_MapIds.Length; ++i) { selector.Add(m_MapIds[i].mapid, m_MapIds[i].weight); }
                return selector.Select();
            }

            // Without maps this fixed value is returned and no draw happens.
            return 79000000;
        }

        public bool HasMap(long mapId)
        {
            if(m_MapIds != null)
            {
                for (var i = 0; i < m_MapIds.Length; ++i)
                {
                    // The uint map id is widened to long for the comparison, so a negative
                    // argument never matches.
                    if(m_MapIds[i].mapid == mapId)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        // エンコード
        public override sysJson Encode()
        {
            // No quest-specific fields are written; the result is whatever appParamData.Encode
            // produces.
            return base.Encode();
        }

        // デコード
        public override bool Decode(IDictionary json)
        {
            // If the base class rejects the entry, none of the quest fields below are read.
            if (!base.Decode(json)) { return false; }

            comment = MiniJSONUtil.GetSafeString(json, "desc");
            m_Disp = MiniJSONUtil.GetSafeBool(json, "disp");
            m_DispCond = (appCommonParam.QuestDispCond)MiniJSONUtil.GetSafeInt(json, "cond");

            m_IsBonus = MiniJSONUtil.GetSafeBool(json, "bonus");
            m_Stamina = MiniJSONUtil.GetSafeInt(json, "stmn");

            // Speed clear is on whenever the key exists, whatever its value; the time is read
            // separately, so an entry with "spdbase" 0 still counts as a speed-clear quest.
            m_IsSpeedClear = json.Contains("spdbase");
            m_SpeedClearTime = MiniJSONUtil.GetSafeFloat(json, "spdbase");

            m_NoDeathDiff = MiniJSONUtil.GetSafeInt(json, "nodeath");
            m_IsRecordTime = MiniJSONUtil.GetSafeBool(json, "record_time");

            m_BossBgm = MiniJSONUtil.GetSafeString(json, "boss_bgm");
            m_BossLastBgm = MiniJSONUtil.GetSafeString(json, "boss_last_bgm");

            m_RoadAddLv = MiniJSONUtil.GetSafeInt(json, "road_lv");
            m_BossAddLv = MiniJSONUtil.GetSafeInt(json, "boss_lv");

            IList weatherWeights = MiniJSONUtil.GetSafeList(json, "weather_weights");
            if (weatherWeights != null && weatherWeights.Count > 0)
            {
                m_WeatherWeight = new WeatherWeight[weatherWeights.Count];
                for (var i = 0; i < weatherWeights.Count; ++i)
                {
                    // Every weather_weights item is cast to IDictionary, so each has to be a JSON
                    // object.
                    IDictionary itemDict = (IDictionary)weatherWeights[i];

                    appStageParam.WeatherWeight weight = new WeatherWeight();
                    weight.patternId = (appCommonParam.WeatherPatternId)MiniJSONUtil.GetSafeInt(itemDict, "pattern");
                    weight.weight = MiniJSONUtil.GetSafeInt(itemDict, "weight");
                    weight.damage = MiniJSONUtil.GetSafeFloat(itemDict, "damage");
                    m_WeatherWeight[i] = weight;
                }
            }

            IList mapids = MiniJSONUtil.GetSafeList(json, "maps");
            if(mapids != null && mapids.Count > 0)
            {
                m_MapIds = new MapId[mapids.Count];
                for (var i = 0; i < mapids.Count; ++i)
                {
                    // Every maps item is cast to IDictionary, so each has to be a JSON object.
                    IDictionary mapIdDic = (IDictionary)mapids[i];
                    m_MapIds[i] = new MapId();
                    m_MapIds[i].weight = MiniJSONUtil.GetSafeInt(mapIdDic, "weight");
                    m_MapIds[i].mapid = (uint)MiniJSONUtil.GetSafeLong(mapIdDic, "map_id");
                }
            }

            // Only the presence of "nc_items" is checked; its contents are not read here.
            m_IsNoContinue = json.Contains("nc_items");
            int hladd = MiniJSONUtil.GetSafeInt(json, "hladd");
            // Shine needs both a positive "hladd" and an "hl_items" key; hladd 0 with hl_items
            // present leaves it false.
            m_IsShine = (hladd > 0 && json.Contains("hl_items"));

            return true;
        }

    }

    /////////////////////////
    // 静的メンバ
    /////////////////////////
    // ロード済みかどうか
    static private bool                                 m_Loaded = false;

    // ステージデータ配列
    static private Dictionary<string, Data>             m_Datas = new Dictionary<string, Data>();

    // ロード完了したか
    static private bool                                 m_Valid = false;

    // ロード完了したかどうかを返す
    public static bool isLoaded
    {
        // Set true together with m_Valid only at the very end of Load; Clear and Initialize reset
        // it.
        get { return (m_Loaded); }
    }

    // 有効かどうかを返す
    public static bool isValid
    {
        get { return (m_Valid); }
    }

    //
    public static Dictionary<string, Data> datas
    {
        // Exposes the live dictionary, so callers see entries as Decode adds or removes them and
        // can also modify it directly.
        get { return (m_Datas); }
    }

    /// <summary>
    /// クリア処理
    /// </summary>
    static public void Clear()
    {
        // Resets both flags and empties the table; Initialize performs the same steps.
        m_Loaded = false;
        m_Valid = false;
        m_Datas.Clear();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    static public void Initialize()
    {
        m_Loaded = false;
        m_Valid = false;
        m_Datas.Clear();
    }

    // 読み込み
    static public IEnumerator Load()
    {
        // パラメータファイルの読み込み
        sysAssetLoader.RequestInfo param_req = appAsset.loader.Load("params/stages", null);
        // Polls once per frame until the asset request is no longer busy.
        while (param_req.isBusy) { yield return null; }

        MiniJSONUtil.ThreadObject decode = new MiniJSONUtil.ThreadObject();
        string json = param_req.GetText();
        // Empty or missing text is treated as a load failure.
        if (!string.IsNullOrEmpty(json))
        {
            decode.text = json;
            // Parsing runs as a thread job that writes into decode.obj; the stage decode below
            // reads that object, so it waits for this job to end first.
            sysThreadManager.Job decodejob = MiniJSONUtil.DecodeThread(decode);
            if (decodejob != null)
            {
                while (!decodejob.isEnd)
                {
                    yield return null;
                }
            }
        }
        else
        {
            appDebugMenu.LogError("ファイルロードに失敗 > " + param_req.name);
            // On failure the coroutine yields forever and never reaches the flag assignments, so
            // isLoaded and isValid stay false.
            while (true) { yield return null; }
        }

        // スレッド起動
        if (sysThreadManager.HasInstance())
        {
            // With a thread manager the table is filled by Thread_Decode on a job; otherwise the
            // static Decode runs inline inside the coroutine.
            sysThreadManager.Job job = sysThreadManager.instance.AddJob("stage_decode", Thread_Decode, decode);
            if (job != null)
            {
                while (!job.isEnd) { yield return null; }

                // Thread_Decode reports failure only through job.error, so a non-empty string here
                // means the static Decode returned false.
                if (!string.IsNullOrEmpty(job.error))
                {
                    appDebugMenu.Log("stage param error > " + job.error);
                    while (true) { yield return null; }
                }
            }
        }
        else
        {
            if (!Decode((IList)decode.obj))
            {
                appDebugMenu.Log("stage param error");
                while (true) { yield return null; }
            }
        }

        // The asset request is released only after decoding, since the text was taken from it.
        param_req.Unload();

        // GC.Collect
        if (appPlayerPrefs.GetSafeMode()) { GC.Collect(); }

        // 完了
        m_Valid = true;
        // The flags are set last, so a caller polling isLoaded sees true only once all stages are
        // in m_Datas.
        m_Loaded = true;
        appDebugMenu.Log("stage param > loaded");
    }

    // 数を返す
    public static int GetDataNum()
    {
        if (m_Datas != null)
        {
            return m_Datas.Count;
        }
        return 0;
    }

    // IDを指定して取得(intで指定しているが内部は文字列)
    public static Data GetData(int stageId)
    {
        Data result = null;
        // Keys are the decimal text of the id, so 1001 becomes "1001"; text with leading zeros or
        // other formats never matches.
        if (m_Datas.TryGetValue(stageId.ToString(), out result))
        {
            return result;
        }

        return null;
    }

    // IDを指定して取得
    public static Data GetData(string stageId)
    {
        Data result = null;
        if (m_Datas.TryGetValue(stageId, out result))
        {
            return result;
        }

        return null;
    }

    /// <summary>
    /// 難易度IDから難易度データを取得
    /// </summary>
    public static QuestData GetQuestData(string questId)
    {
        // Linear scan over every stage and every quest; the first match in dictionary enumeration
        // order is returned, so a quest id shared by two stages resolves to whichever stage is
        // enumerated first.
        foreach(var kv in m_Datas)
        {
            var questArray = kv.Value.GetQuests();
            if (questArray == null) { continue; }
            foreach(var quest in questArray)
            {
                if(quest.GetId() == questId)
                {
                    return quest;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// 難易度IDから難易度データを取得
    /// </summary>
    public static Data GetDataFromQuestId(string questId)
    {
        // Same scan as GetQuestData, but it returns the owning stage instead of the quest.
        foreach (var kv in m_Datas)
        {
            var questArray = kv.Value.GetQuests();
            if (questArray == null) { continue; }
            foreach (var quest in questArray)
            {
                if (quest.GetId() == questId)
                {
                    return kv.Value;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// MapIDから取得
    /// </summary>
    public static QuestData GetQuestDataFromMapId(string mapId)
    {
        long longVal = 0;
        // Non-numeric text returns null before any scan; "501" parses to 501 and is checked
        // against every quest's map list.
        if (!long.TryParse(mapId, out longVal))
        {
            return null;
        }

        foreach (var kv in m_Datas)
        {
            var questArray = kv.Value.GetQuests();
            if (questArray == null) { continue; }
            foreach (var quest in questArray)
            {
                if (quest.HasMap(longVal))
                {
                    return quest;
                }
            }
        }

        return null;
    }

    // 取得
    public static Data[] GetDatas()
    {
        // Returns a new array of the stages in dictionary enumeration order.
        return (m_Datas.Values.ToArray<Data>());
    }

    // 取得
    public static Data[] GetDatas(appCommonParam.StageCategory category)
    {
        // Keeps only stages whose category, fixed when the Data was created, equals the argument.
        return m_Datas.Values.Where(prop => (prop.GetCategory() == category)).ToArray<Data>();
    }

    // IDだけの配列を作成
    public static string[] GetIds()
    {
        return (from p in m_Datas.Values select p.GetId()).ToArray<string>();
    }

    // 名前だけの配列を作成
    public static string[] GetNames()
    {
        // Calls GetName on every stage, so names come from the message tables and fall back to the
        // id text when a stage has no base message set.
        return (from p in m_Datas.Values select p.GetName()).ToArray<string>();
    }

    /// <summary>
    /// 解凍スレッド
    /// </summary>
    private static void Thread_Decode(sysThreadManager.Job job)
    {
        // If the job's work object is not a ThreadObject, it returns without setting an error, and
        // Load then treats the job as successful.
        MiniJSONUtil.ThreadObject decode = job.work as MiniJSONUtil.ThreadObject;
        if(decode == null) { return; }
        if (!Decode((IList)decode.obj))
        {
            job.error = "decode error!";
            return;
        }
    }

    // エンコード
    public static sysJson Encode()
    {
        return null;
    }

    // デコード
    public static bool Decode(IList json)
    {
        // A missing or empty list counts as failure, which makes Load stop with the flags unset.
        if (json == null || json.Count == 0) { return false; }

        for (var i = 0; i < json.Count; ++i)
        {
            IDictionary itemDict = (IDictionary)json[i];
            // Null or empty items are skipped and do not fail the whole table.
            if(itemDict == null || itemDict.Count == 0) { continue; }

            // IDの取得
            long longid = MiniJSONUtil.GetSafeLong(itemDict, "id");
            string key = longid.ToString();  // keyはintに統一して、stringはデバッグ用

            // データ取得
            appCommonParam.StageCategory category = (appCommonParam.StageCategory)MiniJSONUtil.GetSafeInt(itemDict, "category");
            // An id already in the table reuses its Data, so a later entry with the same id
            // decodes over the earlier one while category and comment keep the first entry's
            // values.
            Data data = GetData(key);
            if(data == null)
            {
                // The index is the table size at creation, so new ids are numbered 0, 1, 2 in the
                // order they first appear.
                data = new Data(category, m_Datas.Count, key);
                data.comment = MiniJSONUtil.GetSafeString(itemDict, "desc");
                m_Datas.Add(key, data);
            }

            // ステージ難易度をデコード
            if (!data.Decode(itemDict)) {
                appDebugMenu.LogWarning("ステージデータデコードに失敗 > " + longid);
                // A stage whose Decode fails is removed even if it came from an earlier entry with
                // the same id; the loop continues, and the overall result stays true.
                m_Datas.Remove(key);
            }
        }

        return true;
    }

}
