/*
 * Loads the player rank table from a JSON asset and answers per-level lookups of the values each
 * rank carries. Load fetches and parses the text, then Decode runs on a worker job when a thread
 * manager exists and inline otherwise. Decode builds one Rank per entry, sorts them by rank and
 * stores the array, which GetRank then reads by one-based level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class appPlayerParam {
    /// <summary>
    /// One row: the rank number, exp as a long, and the stmn and friend values; a null or empty
    /// entry leaves all four at zero.
    /// </summary>
    public class Rank
    {
        private int m_Rank = 0;
        private long m_Exp = 0;
        private int m_Stmn = 0;
        private int m_Friend = 0;

        public Rank(IDictionary json)
        {
            Decode(json);
        }

        public int GetRank() { return(m_Rank); }
        public long GetExp() { return (m_Exp); }
        public int GetStmn() { return (m_Stmn); }
        public int GetFriend() { return (m_Friend); }

        public void Decode(IDictionary json)
        {
            if (json == null || json.Count == 0)
            {
                return;
            }

            m_Rank = MiniJSONUtil.GetSafeInt(json, "rank");
            m_Exp = MiniJSONUtil.GetSafeLong(json, "exp");
            m_Stmn = MiniJSONUtil.GetSafeInt(json, "stmn");
            m_Friend = MiniJSONUtil.GetSafeInt(json, "friend");
        }

    }

    /// <summary>
    /// Sorted ascending by rank once Decode finishes; null before that and after Clear or
    /// Initialize.
    /// </summary>
    private static Rank[] m_RankTable = null;

    private static bool m_Loaded = false;
    public static bool isLoaded { get { return m_Loaded; } }

    public static bool isValid { get { return (m_RankTable != null); } }

	public static void Clear(){
		m_Loaded = false;
		m_RankTable = null;
		if(appPlayerPrefs.GetSafeMode() == true) {
			GC.Collect();
		}
	}

	public static void Initialize(){
		m_Loaded = false;
		m_RankTable = null;
		if(appPlayerPrefs.GetSafeMode() == true) {
			GC.Collect();
		}
	}

	/// <summary>
	/// As with the message loaders, an empty text or a Decode error logs and then yields forever,
	/// so m_Loaded stays false.
	/// </summary>
	public static IEnumerator Load() {
		sysAssetLoader.RequestInfo req = appAsset.loader.Load("params/player_rank", null);
		while(req.isBusy == true) { yield return null; }

		MiniJSONUtil.ThreadObject decode = new MiniJSONUtil.ThreadObject();
		decode.text = req.GetText();
		if(string.IsNullOrEmpty(decode.text) == false) {
			sysThreadManager.Job job = MiniJSONUtil.DecodeThread(decode);
			if(job != null) {
				while(job.isEnd == false) { yield return null; }
			}
		} else {
			appDebugMenu.LogError("ファイルロードに失敗 > "+req.name);
			while(true) { yield return null; }
		}
		if(sysThreadManager.HasInstance() == true) {
			sysThreadManager.Job job = sysMonoSingleton<sysThreadManager>.instance.AddJob("player param decode", Thread_Decode, decode);
			if(job != null) {
				while(job.isEnd == false) { yield return null; }
				if(string.IsNullOrEmpty(job.error) == false) {
					appDebugMenu.LogError("player param param error > "+job.error);
					while(true) { yield return null; }
				}
			}		
		} else {
			// The parsed root must be a list here, not a dictionary.
			string error = Decode((IList)decode.obj);
			if(string.IsNullOrEmpty(error) == false) {
				appDebugMenu.LogError("player param error > "+error);
				while(true) { yield return null; }
			}
		}
		decode.text = null;

		if(appPlayerPrefs.GetSafeMode() == true) {
			GC.Collect();
		}

		req.Unload();

		m_Loaded = true;

		appDebugMenu.Log("player param > loaded");
	}

    /// <summary>
    /// Lookup is by position after sorting, not by the rank field: lv 1 reads index 0. With ranks
    /// 1, 2 and 5 in the data, GetRank(3) returns the rank-5 row. Levels below 1 or past the array
    /// length give null.
    /// </summary>
    public static Rank GetRank(int lv)
    {
        if (m_RankTable != null && lv > 0 && lv <= m_RankTable.Length)
        {
            return m_RankTable[lv - 1];
        }
        return null;
    }

	private static void Thread_Decode(sysThreadManager.Job job) {
		MiniJSONUtil.ThreadObject decode = job.work as MiniJSONUtil.ThreadObject;
		if(decode == null) {
			return;
		}
		job.error = Decode((IList)decode.obj);
		if(string.IsNullOrEmpty(job.error) == false) {
			return;
		}
	}

	/// <summary>
	/// Expects a list whose first element is a dictionary holding a non-empty "ranks" list; a
	/// missing or empty list, first element or "ranks" entry returns "decode error!".
	/// </summary>
	public static string Decode(IList json) {
		if(json == null || json.Count == 0) {
			return "decode error!";
		}

        IDictionary data = (IDictionary)json[0];
        if(data == null || data.Count == 0) {
			return "decode error!";
		}

        IList param = MiniJSONUtil.GetSafeList(data, "ranks");
        if(param == null || param.Count == 0) {
			return "decode error!";
		}

        List<Rank> paramList = new List<Rank>();
		for(int i=0; i<param.Count; i++) {
			paramList.Add(new Rank((IDictionary)param[i]));
		}

        // Sorting makes array position follow rank order whatever the JSON order is; rows with
        // equal ranks have no guaranteed order, since List.Sort is unstable.
        paramList.Sort((Rank p1, Rank p2) => { return p1.GetRank().CompareTo(p2.GetRank()); });
        m_RankTable = paramList.ToArray();

		return null;
	}
}
