/*
 * Loads a built-in JSON message file into three category tables and serves nested lookups over
 * them: category, then array key, then set key, then field key, with each field holding one or
 * more text lines. Initialize must run first because it allocates the array that Decode fills by
 * index. Load fetches the text and parses it to objects, then runs Decode on a worker job when a
 * thread manager exists, or on the calling coroutine otherwise. Lookups reuse the appMessageParam
 * classes and return null or an empty string when any level is missing.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class appLocalMessageParam {
	/// <summary>
	/// Member order must match the slots Decode writes: COMMON is slot 0, ERROR slot 1 and UI slot
	/// 2. MAX only sizes the array and is not a category.
	/// </summary>
	public enum Category : int {
        COMMON,    
		ERROR,
        UI,

		MAX,
	}
	
	/// <summary>
	/// Stays null until Initialize runs; Decode writes into this array but does not allocate it.
	/// </summary>
	private static appMessageParam.CategoryTable[] m_CategoryTable = null;

	public static bool isValid { 
		get {	return(m_CategoryTable != null);		}
	}

	/// <summary>
	/// Creates a fresh array of three null slots, so calling it again drops any tables loaded
	/// before. The collection runs only in safe mode.
	/// </summary>
	public static void Initialize() {
		m_CategoryTable = new appMessageParam.CategoryTable[(int)Category.MAX];
		if(appPlayerPrefs.GetSafeMode() == true) {
			GC.Collect();
		}
	}

	public static IEnumerator Load() {
        sysAssetLoader.RequestInfo req = appAsset.loader.LoadBuiltin("common/ja/message_local.txt",null);
        while (req.isBusy == true) { yield return null; }
		MiniJSONUtil.ThreadObject decode = new MiniJSONUtil.ThreadObject();
		decode.text = req.GetText();
		// An empty or missing text logs an error and then parks the coroutine forever, so a caller
		// waiting on Load never resumes.
		if(string.IsNullOrEmpty(decode.text) == false) {
			// JSON-to-object parsing runs as a job; when a job comes back, its end is awaited
			// before decode.obj is used below.
			sysThreadManager.Job job = MiniJSONUtil.DecodeThread(decode);
			if(job != null) {
				while(job.isEnd == false) { yield return null; }
			}
		} else {
			appDebugMenu.LogError("ファイルロードに失敗 > "+req.name);
			while(true) { yield return null; }
		}
		// With a thread manager, Decode runs as a worker job and its error string comes back
		// through job.error. Without one, the same Decode runs here on the coroutine, and any
		// error parks the coroutine the same way.
		if(sysThreadManager.HasInstance() == true) {
			sysThreadManager.Job job = sysMonoSingleton<sysThreadManager>.instance.AddJob("local message_decode", Thread_Decode, decode);
			if(job != null) {
				while(job.isEnd == false) { yield return null; }
				if(string.IsNullOrEmpty(job.error) == false) {
					appDebugMenu.LogError("local message param error > "+job.error);
					while(true) { yield return null; }
				}
			}		
		} else {
			string error = Decode((IDictionary)decode.obj);
			if(string.IsNullOrEmpty(error) == false) {
				appDebugMenu.LogError("local message param error > "+error);
				while(true) { yield return null; }
			}
		}
		// Drops the raw text once the tables are built; the request is unloaded last.
		decode.text = null;
		if(appPlayerPrefs.GetSafeMode() == true) {
			GC.Collect();
		}

        req.Unload();
	}

    public static appMessageParam.CategoryTable GetCategoryTable(Category category)
    {
        return m_CategoryTable[(int)category];
    }

    /// <summary>
    /// Each lookup level returns null on a miss and the next level passes that null through, so the
    /// GetString overloads end with string.Empty rather than null.
    /// </summary>
    public static appMessageParam.MessageArray GetMessageArray(Category category, string arrayKey)
    {
        appMessageParam.CategoryTable table = m_CategoryTable[(int)category];
        if (table != null)
        {
            return table.GetMessageArray(arrayKey);
        }

        return null;
    }

    public static appMessageParam.MessageSet GetMessageSet(Category category, string arrayKey, string setKey)
    {
        appMessageParam.MessageArray array = GetMessageArray(category, arrayKey);
        if (array != null)
        {
            return array.GetMessageSet(setKey);
        }
        return null;
    }

    /// <summary>
    /// keys holds the array key, then the set key, and must have at least two entries.
    /// </summary>
    public static appMessageParam.MessageSet GetMessageSet(Category category, string[] keys) { return GetMessageSet(category, keys[0], keys[1]); }

    public static appMessageParam.Message GetMessage(Category category, string arrayKey, string setKey, string fieldKey)
    {
        appMessageParam.MessageSet set = GetMessageSet(category, arrayKey, setKey);
        if (set != null)
        {
            return set.GetMessage(fieldKey);
        }

        return null;
    }

    /// <summary>
    /// line is a zero-based index into the field's lines; an index past the end gives an empty
    /// string.
    /// </summary>
    public static string GetString(Category category, string arrayKey, string setKey, string fieldKey, int line)
    {
        appMessageParam.Message msg = GetMessage(category, arrayKey, setKey, fieldKey);
        if (msg != null)
        {
            return msg.GetString(line);
        }
        return string.Empty;
    }

    /// <summary>
    /// Joins all lines of the field with newline separators between them.
    /// </summary>
    public static string GetString(Category category, string arrayKey, string setKey, string fieldKey)
    {
        appMessageParam.Message msg = GetMessage(category, arrayKey, setKey, fieldKey);
        if (msg != null)
        {
            return msg.GetString();
        }

        return string.Empty;
    }

    /// <summary>
    /// keys holds the array, set and field keys in that order, so at least three entries are
    /// needed.
    /// </summary>
    public static string GetString(Category category, string[] keys) { return GetString(category, keys[0], keys[1], keys[2]); }

    /// <summary>
    /// Error text lives in the ERROR table under the fixed array key "System", with one set per
    /// error key; for example, GetErrorTitle("X", "body") reads ERROR &gt; System &gt; X &gt; body.
    /// </summary>
    public static string GetErrorTitle(string ErrorKey, string fieldKey)
    {
        appMessageParam.Message msg = GetMessage(Category.ERROR, "System", ErrorKey, fieldKey);
        if (msg != null)
        {
            return msg.GetString();
        }

        return string.Empty;
    }


    public static string GetErrorTitle(string ErrorKey)
    {
        appMessageParam.Message msg = GetMessage(Category.ERROR, "System", ErrorKey, "title");
        if (msg != null)
        {
            return msg.GetString();
        }

        return string.Empty;
    }

    /// <summary>
    /// Same path as GetErrorTitle, but reads the "desc" field.
    /// </summary>
    public static string GetErrorDesc(string ErrorKey)
    {
        appMessageParam.Message msg = GetMessage(Category.ERROR, "System", ErrorKey, "desc");
        if (msg != null)
        {
            return msg.GetString();
        }

        return string.Empty;
    }

    /// <summary>
    /// Runs on the job's worker thread; a work object that is not a ThreadObject leaves job.error
    /// untouched.
    /// </summary>
    private static void Thread_Decode(sysThreadManager.Job job) {
		MiniJSONUtil.ThreadObject decode = job.work as MiniJSONUtil.ThreadObject;
		if(decode == null) {
			return;
		}
		job.error = Decode((IDictionary)decode.obj);
		if(string.IsNullOrEmpty(job.error) == false) {
			return;
		}
	}

	/// <summary>
	/// Returns null on success and an error text on failure; Load treats any non-empty result as
	/// fatal.
	/// </summary>
	public static string Decode(IDictionary json) {
		if(json == null || json.Count == 0) {
			return "decode error!";
		}

        //messageParamの設定はJSONデータに指定された通りにするようにしてください
		m_CategoryTable[0] = new appMessageParam.CategoryTable("Common",	(IDictionary)json["Common"]);
        // Slot index, stored id and JSON key must agree with the Category enum. A section that
        // casts to null still gets a CategoryTable, but an empty one, because CategoryTable.Decode
        // returns early and all its lookups then miss.
        m_CategoryTable[1] = new appMessageParam.CategoryTable("Error", (IDictionary)json["Error"]);
        m_CategoryTable[2] = new appMessageParam.CategoryTable("UI", (IDictionary)json["UI"]);

		return null;
	}
}
