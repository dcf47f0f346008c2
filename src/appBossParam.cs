/*
 * Loads boss definitions from two assets, a parameter list and a packed settings file, into one
 * static table of Data keyed by the decimal string of each boss id. Load waits for both requests,
 * then parses and decodes the settings first and the parameters second, reusing a single
 * ThreadObject. Each stage runs as a sysThreadManager job when a manager exists and inline
 * otherwise. DecodeSetting and DecodeParam both find or create the Data for an id, so the two
 * sources merge into the same entry, and an entry is dropped when either decode fails on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class appBossParam
{
    /// <summary>
    /// A character entry registered under the BOSS category, whose name and description come from
    /// the message tables.
    /// </summary>
    public class Data : appCharaParam.Data
    {
        public Data(appChara.CharaType charaType, int index, string key)
            : base(appCommonParam.CharaCategory.BOSS, charaType, index, key)
        {
        }

        /// <summary>
        /// Looks messages up under the CHARA category with this boss's id.
        /// </summary>
        public appMessageParam.MessageArray GetMessageArray()
        {
            // ボスのメッセージ用プレイヤIDで取得.
            return appMessageParam.GetMessageArray(appMessageParam.Category.CHARA, GetId());
        }

        public appMessageParam.MessageSet GetMessageSet(string setName)
        {
            // ボスのメッセージ用プレイヤIDで取得.
            return appMessageParam.GetMessageSet(appMessageParam.Category.CHARA, GetId(), setName);
        }

        // ローカライズデータからボスの名前を取得する.
        public string GetName()
        {
            // When no message array exists, the id itself is returned as the name.
            appMessageParam.MessageArray arry = GetMessageArray();
            if (arry != null)
                return arry.GetString("base", "name");

            return GetId();
        }

        public string GetDesc()
        {
            appMessageParam.MessageArray arry = GetMessageArray();
            if (arry != null)
                return arry.GetString("base", "desc");

            // Unlike GetName, a missing description yields an empty string rather than the id.
            return string.Empty;
        }
    }

    private static bool m_Loaded = false;
    /// <summary>
    /// Decoding does not clear this table, so entries persist across loads until Clear or
    /// Initialize runs.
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

    /// <summary>
    /// Write-only; other code can mark the table loaded or unloaded without running Load.
    /// </summary>
    public static bool loaded
    {
        set { m_Loaded = value; }
    }

    public static void Clear()
    {
        m_Loaded = false;

        m_Datas.Clear();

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
    /// Both requests start before the wait, so the two assets load concurrently. Any failure logs
    /// and yields forever, leaving isLoaded false.
    /// </summary>
    public static IEnumerator Load()
    {
        sysAssetLoader.RequestInfo param_req = appAsset.loader.Load("params/bosses", null);
        sysAssetLoader.RequestInfo setting_req = appAsset.loader.LoadPack("pack_bosssettings", "boss_settings.txt", null);
        while (param_req.isBusy || setting_req.isBusy)
            yield return null;

        // decode json text.
        MiniJSONUtil.ThreadObject decode = new MiniJSONUtil.ThreadObject();
        // Settings are decoded before parameters, so DecodeSetting normally creates each entry and
        // DecodeParam fills it in.
        decode.text = setting_req.GetText();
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
            appDebugMenu.LogError("ファイルロードに失敗 > " + setting_req.name);

            while (true)
                yield return null;
        }

        // デコード設定.
        if (sysThreadManager.HasInstance())
        {
            sysThreadManager.Job job = sysThreadManager.instance.AddJob("boss_settings_decode", Thread_DecodeSetting, decode);
            if (job != null)
            {
                while (!job.isEnd)
                    yield return null;
                if (!string.IsNullOrEmpty(job.error))
                {
                    appDebugMenu.LogError("boss settings param error > " + job.error);

                    while (true)
                        yield return null;
                }
            }
        }
        else
        {
            string error = DecodeSetting((IList)decode.obj);
            if (!string.IsNullOrEmpty(error))
            {
                appDebugMenu.LogError("boss settings error > " + error);

                while (true)
                    yield return null;
            }
        }
        // Clears the settings text so the same decode object can carry the parameter JSON next.
        decode.text = null;
        if (appPlayerPrefs.GetSafeMode())
            GC.Collect();

        // decode json text.
        decode.text = param_req.GetText();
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
            appDebugMenu.LogError("ファイルロードに失敗 > " + param_req.name);

            while (true)
                yield return null;
        }

        // デコード設定.
        if (sysThreadManager.HasInstance())
        {
            sysThreadManager.Job job = sysThreadManager.instance.AddJob("bosses_decode", Thread_DecodeParam, decode);
            if (job != null)
            {
                while (!job.isEnd)
                    yield return null;
                if (!string.IsNullOrEmpty(job.error))
                {
                    appDebugMenu.LogError("boss params error > " + job.error);

                    while (true)
                        yield return null;
                }
            }
        }
        else
        {
            string error = DecodeParam((IList)decode.obj);
            if (!string.IsNullOrEmpty(error))
            {
                appDebugMenu.LogError("boss params error > " + error);

                while (true)
                    yield return null;
            }
        }
        decode.text = null;
        if (appPlayerPrefs.GetSafeMode())
            GC.Collect();

        // Both assets are released only after both decodes, since each text was read from its
        // request.
        param_req.Unload();
        setting_req.Unload();

        m_Loaded = true;

        appDebugMenu.Log("gimmick param > loaded");
    }

    // 件数取得.
    public static int GetDataNum()
    {
        if (m_Datas != null)
            return m_Datas.Count;

        return 0;
    }

    // ID指定で取得.
    public static Data GetData(long charaId)
    {
        Data data;
        // Uses the same long-to-string conversion as the decoders, so 12 finds "12".
        if (m_Datas.TryGetValue(charaId.ToString(), out data))
            return data;

        return null;
    }

    // キャラ名指定で取得.
    public static Data GetData(string charaId)
    {
        Data data;
        if (m_Datas.TryGetValue(charaId, out data))
            return data;

        return null;
    }

    public static Data[] GetDatas()
    {
        return System.Linq.Enumerable.ToArray(m_Datas.Values);
    }

    /// <summary>
    /// Ids and names both come from enumerating the same dictionary, so while it is unchanged
    /// GetIds and GetNames line up index by index.
    /// </summary>
    public static string[] GetIds()
    {
        return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(m_Datas.Values, (p) => p.GetId()));
    }

    public static string[] GetNames()
    {
        return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(m_Datas.Values, (p) => p.GetName()));
    }

    /// <summary>
    /// Numeric ids are replaced with the path from appCharaParam.GetPathFromId, and ids that do not
    /// parse as long are kept as they are.
    /// </summary>
    public static string[] GetIdsEx()
    {
        string[] ids = GetIds();

        for (int i = 0; i < ids.Length; ++i)
        {
            long id;
            if (long.TryParse(ids[i], out id))
                ids[i] = appCharaParam.GetPathFromId(id, null);
        }

        return ids;
    }

    /// <summary>
    /// Pairs each id with the name at the same index, relying on that shared enumeration order, and
    /// returns the path strings in place of the ids.
    /// </summary>
    public static string[] GetNamesEx()
    {
        string[] ids = GetIds();
        string[] names = GetNames();

        for (int i = 0; i < ids.Length; ++i)
        {
            long id;
            if (long.TryParse(ids[i], out id))
                ids[i] = appCharaParam.GetPathFromId(id, names[i]);
        }

        return ids;
    }

    // デコード.
    private static void Thread_DecodeSetting(sysThreadManager.Job job)
    {
        // Worker entry point for the settings pass; Load reads the error this stores in job.error.
        MiniJSONUtil.ThreadObject i = job.work as MiniJSONUtil.ThreadObject;
        if (i == null)
            return;

        // masterdata decode.
        job.error = DecodeSetting((IList)i.obj);
        if (!string.IsNullOrEmpty(job.error))
            return;
    }

    // デコード.
    private static void Thread_DecodeParam(sysThreadManager.Job job)
    {
        // Worker entry point for the parameter pass, which reports through job.error the same way.
        MiniJSONUtil.ThreadObject i = job.work as MiniJSONUtil.ThreadObject;
        if (i == null)
            return;

        // masterdata decode.
        job.error = DecodeParam((IList)i.obj);
        if (!string.IsNullOrEmpty(job.error))
            return;
    }

    // デコード.
    public static string DecodeSetting(IList json)
    {
        // Only a null or empty list is an error; otherwise this returns null even when individual
        // entries fail.
        if (json == null || json.Count == 0)
            return "decode setting error!";

        for (int i = 0; i < json.Count; ++i)
        {
            IDictionary dict = (IDictionary)json[i];
            if (dict == null || dict.Count == 0)
                continue;

            long boss_id = MiniJSONUtil.GetSafeLong(dict, "id");
            string key = boss_id.ToString();

            // The entry found here may come from an earlier Load, since the table is not cleared
            // first.
            Data param = GetData(key);
            if (param == null)
            {
                // The index is the current count, so it can repeat after a removal: if id 1 is
                // added at index 0 and removed, the next new id also gets index 0.
                param = new Data(appChara.CharaType.BOSS, m_Datas.Count, key);
                m_Datas.Add(key, param);
            }

            // A failed settings decode drops the entry, and a later DecodeParam for the same id
            // then starts a fresh one without settings.
            if (param.DecodeSetting(dict) == false)
                m_Datas.Remove(key);
        }
        return null;
    }

    // デコード.
    public static string DecodeParam(IList json)
    {
        if (json == null || json.Count == 0)
            return "decode param error!";

        for (int i = 0; i < json.Count; ++i)
        {
            IDictionary dict = (IDictionary)json[i];
            if (dict == null || dict.Count == 0)
                continue;

            long boss_id = MiniJSONUtil.GetSafeLong(dict, "id");
            string key = boss_id.ToString();

            // Usually finds the entry made by DecodeSetting, so parameters are merged into it
            // rather than replacing it.
            Data param = GetData(key);
            if (param == null)
            {
                param = new Data(appChara.CharaType.BOSS, m_Datas.Count, key);
                m_Datas.Add(key, param);
            }

            // A failed parameter decode removes the entry even if its settings decoded.
            if (param.Decode(dict) == false)
                m_Datas.Remove(key);
        }
        return null;
    }
}
