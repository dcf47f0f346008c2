/*
 * Loads bomb effect parameters from a JSON asset into a static table of Data entries, keyed by the
 * decimal string of each entry's id. Load is a coroutine that waits for the asset request and
 * parses the text with MiniJSONUtil. It then runs Decode as a sysThreadManager job through
 * Thread_Decode, or inline when no manager exists. Decode rebuilds m_Datas from the parsed list,
 * and each Data fills its own condition groups from its "buf" object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class appBombEffectParam
{
    /// <summary>
    /// One bomb effect entry. Besides what the base class decodes, it holds a list of condition
    /// groups, each group an array of appConditionProcessor.ParamInfo.
    /// </summary>
    public class Data : appParamData
    {
        /// <summary>
        /// Stays null until a non-empty "buf" is decoded; an element is null when its group was
        /// empty.
        /// </summary>
        protected List<appConditionProcessor.ParamInfo[]> m_Conditions;

        public Data(int index, string key)
            : base(index, key)
        {
            m_Conditions = null;
        }

        // 条件数取得.
        public int GetConditionCount()
        {
            // A missing or empty "buf" leaves the list null, which counts as zero groups.
            if (m_Conditions != null)
                return m_Conditions.Count;

            return 0;
        }

        // 条件取得.
        public appConditionProcessor.ParamInfo[] GetCondition(int i)
        {
            // Returns null for an out-of-range index, when there is no list, and for an in-range
            // group that was empty, so callers must null-check in every case.
            if (m_Conditions != null && 0 <= i && i < m_Conditions.Count)
                return m_Conditions[i];

            return null;
        }

        public override bool Decode(sysJson json)
        {
            if (!base.Decode(json))
                return false;

            sysJson bufs = json.GetField("buf");
            // A missing or empty "buf" keeps m_Conditions as it was and still returns true.
            if (bufs != null && bufs.count > 0)
            {
                m_Conditions = new List<appConditionProcessor.ParamInfo[]>();
                // Groups and their items follow the dictionary's enumeration order and item keys
                // are dropped. An empty group is added as null so that group positions stay
                // aligned.
                foreach (KeyValuePair<string, sysJson> buf in bufs.dict)
                {
                    appConditionProcessor.ParamInfo[] infos = null;
                    if (buf.Value.count > 0)
                    {
                        infos = new appConditionProcessor.ParamInfo[buf.Value.count];
                        int index = 0;
                        foreach (KeyValuePair<string, sysJson> info in buf.Value.dict)
                        {
                            infos[index] = new appConditionProcessor.ParamInfo(info.Value);
                            index++;
                        }
                    }
                    m_Conditions.Add(infos);
                }
            }
            return true;
        }

        /// <summary>
        /// MiniJSON counterpart of the sysJson overload: "buf" is a dictionary whose values are
        /// cast to lists of dictionaries, so a value of another type throws instead of returning
        /// false.
        /// </summary>
        public override bool Decode(IDictionary json)
        {
            if (!base.Decode(json))
                return false;

            IDictionary bufs = MiniJSONUtil.GetDictionary(json, "buf");
            if (bufs != null && bufs.Count > 0)
            {
                m_Conditions = new List<appConditionProcessor.ParamInfo[]>();
                foreach (DictionaryEntry buf in bufs)
                {
                    appConditionProcessor.ParamInfo[] infos = null;
                    IList list = (IList)buf.Value;
                    if (list != null && list.Count > 0)
                    {
                        infos = new appConditionProcessor.ParamInfo[list.Count];
                        for (int i = 0; i < list.Count; ++i)
                            infos[i] = new appConditionProcessor.ParamInfo((IDictionary)list[i]);
                    }
                    m_Conditions.Add(infos);
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Set only at the end of a successful Load and reset by Clear and Initialize.
    /// </summary>
    private static bool m_Loaded = false;
    /// <summary>
    /// Rebuilt by Decode and read by every lookup; for example, id 12 is stored under "12".
    /// </summary>
    private static Dictionary<string, Data> m_Datas = new Dictionary<string, Data>();

    public static bool isLoaded
    {
        get { return m_Loaded; }
    }

    // データが１件でもあるか.
    public static bool isValid
    {
        get { return m_Datas.Count > 0; }
    }

    public static Dictionary<string, Data> datas
    {
        get { return m_Datas; }
    }

    public static void Clear()
    {
        m_Loaded = false;

        m_Datas.Clear();

        // Clear and Initialize perform the same reset, and a forced collection runs only in safe
        // mode.
        if (appPlayerPrefs.GetSafeMode())
            GC.Collect();
    }

    public static void Initialize()
    {
        m_Loaded = false;

        m_Datas.Clear();

        if (appPlayerPrefs.GetSafeMode())
            GC.Collect();
    }

    /// <summary>
    /// On any failure the coroutine logs and then yields forever, so it never ends and isLoaded
    /// stays false.
    /// </summary>
    public static IEnumerator Load()
    {
        sysAssetLoader.RequestInfo bomb_req = appAsset.loader.Load("params/bomb_effects", null);
        while (bomb_req.isBusy)
            yield return null;

        // decode json text.
        MiniJSONUtil.ThreadObject decode = new MiniJSONUtil.ThreadObject();
        // The decode object carries the text in, and its obj later feeds Decode as the parsed
        // list.
        decode.text = bomb_req.GetText();
        if (!string.IsNullOrEmpty(decode.text))
        {
            sysThreadManager.Job job = MiniJSONUtil.DecodeThread(decode);
            if (job != null)
            {
                while (!job.isEnd)
                    yield return null;
            }
        }
        else
        {
            appDebugMenu.LogError("ファイルロードに失敗 > " + bomb_req.name);

            while (true)
                yield return null;
        }

        // デコード設定.
        if (sysThreadManager.HasInstance())
        {
            // With a thread manager the table is built on a worker. The coroutine polls isEnd each
            // frame and then checks the message the worker left in job.error.
            sysThreadManager.Job job = sysThreadManager.instance.AddJob("bombEff param decode", Thread_Decode, decode);
            if (job != null)
            {
                while (!job.isEnd)
                    yield return null;
                if (!string.IsNullOrEmpty(job.error))
                {
                    appDebugMenu.LogError("bombEff param param error > " + job.error);

                    while (true)
                        yield return null;
                }
            }
        }
        else
        {
            string error = Decode((IList)decode.obj);
            if (!string.IsNullOrEmpty(error))
            {
                appDebugMenu.LogError("bombEff param error > " + error);

                while (true)
                    yield return null;
            }
        }
        // Drops the raw JSON text once the table is built.
        decode.text = null;
        if (appPlayerPrefs.GetSafeMode())
            GC.Collect();

        // Unloaded only after decoding, because the text was read from this request.
        bomb_req.Unload();

        m_Loaded = true;

        appDebugMenu.Log("bomb param > loaded");
    }

    // 件数取得.
    public static int GetDataNum()
    {
        if (m_Datas != null)
            return m_Datas.Count;

        return 0;
    }

    // ID指定で取得.
    public static Data GetData(long id)
    {
        Data data;
        // Converts the id the same way Decode builds its keys, so 12 looks up "12".
        if (m_Datas.TryGetValue(id.ToString(), out data))
            return data;

        return null;
    }

    public static Data GetData(string charaId)
    {
        Data data;
        if (m_Datas.TryGetValue(charaId, out data))
            return data;

        return null;
    }

    public static Data[] GetDatas()
    {
        // Returns a snapshot array, so later changes to m_Datas do not affect it.
        return System.Linq.Enumerable.ToArray(m_Datas.Values);
    }

    // デコード.
    private static void Thread_Decode(sysThreadManager.Job job)
    {
        // Runs on the worker thread; Load checks the error string this sets.
        MiniJSONUtil.ThreadObject obj = job.work as MiniJSONUtil.ThreadObject;
        if (obj == null)
            return;

        // masterdata decode.
        job.error = Decode((IList)obj.obj);
        if (!string.IsNullOrEmpty(job.error))
            return;
    }

    // デコード.
    public static string Decode(IList json)
    {
        // A null or empty list is reported as an error before clearing, so the existing table is
        // kept.
        if (json == null || json.Count == 0)
            return "bomb effect decode error!";

        // From here on the table is rebuilt, and an error midway leaves only the entries decoded
        // before it.
        m_Datas.Clear();

        for (int i = 0; i < json.Count; ++i)
        {
            IDictionary dict = (IDictionary)json[i];
            if (dict == null || dict.Count == 0)
                continue;

            long bomb_id = MiniJSONUtil.GetSafeLong(dict, "id");
            string key = bomb_id.ToString();

            // The index is the count before adding. For ids 5, 7, 5: "5" gets index 0 and "7" gets
            // index 1, while the second 5 is built with index 2, warned about and discarded.
            Data param = new Data(m_Datas.Count, key);
            if (param.Decode(dict))
            {
                // The first entry with a given id is kept, and later duplicates only log a
                // warning.
                if (m_Datas.ContainsKey(key))
                    appDebugMenu.LogWarning("同名のID値を持つ元気玉データが存在します > " + bomb_id);
                else
                    m_Datas.Add(key, param);
            }
            else
            {
                // A single entry failing its own decode aborts the whole pass with this message.
                return "bomb effect decode error!";
            }
        }
        // null signals success to both Load and Thread_Decode.
        return null;
    }
}
