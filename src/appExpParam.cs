/*
 * Loads a per-rarity experience table from the "params/exp_tbl" asset and answers level and
 * experience lookups from it. Load is a coroutine: it waits for the asset, then decodes the JSON
 * text with MiniJSONUtil.DecodeThread. It then builds the table through Decode, either on a
 * sysThreadManager job when an instance exists or inline on the calling coroutine. Decode fills
 * m_ExpTable, keyed by rarity, with Exp arrays sorted by level, and GetExp, GetLv and GetMaxLevel
 * read from it. Initialize and Clear drop the table and reset the loaded flag.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// 経験値パラメータ
/// </summary>
public static class appExpParam
{
	/// <summary>
	/// Set true only as the last step of Load, so it stays false while loading and after any
	/// failure path, all of which stall forever before reaching that step.
	/// </summary>
	private static bool m_Loaded = false;

	/// <summary>
	/// 経験値テーブル
	/// </summary>
	private static Dictionary<int, Exp[]> m_ExpTable;

	/// <summary>
	/// 経験値構造
	/// </summary>
	public class Exp
	{
		int     m_Level;    // レベル
		long    m_Exp;      // 経験値

		// インデックス / プロパティ宣言
		public Exp(IDictionary json) { Decode(json); }

		public int		GetLevel() { return m_Level; }
		public long		GetExp() { return m_Exp; }

		//-----------------------------------------------------------------------------
		/** json展開
		 * @param   IDictionary
		 */
		//-----------------------------------------------------------------------------
		public void Decode(IDictionary json)
		{
			// A null or empty entry leaves level and exp at their default 0.
			if(json == null || json.Count == 0) return;

			m_Level = MiniJSONUtil.GetSafeInt(json, "level");
			m_Exp   = MiniJSONUtil.GetSafeLong(json, "exp");
		}
	};

	//-----------------------------------------------------------------------------
	/** ロード中か確認
	 * @param  -
	 * @return ロード中か
	 */
	//-----------------------------------------------------------------------------
	public static bool isLoaded { get { return m_Loaded; } }

	//-----------------------------------------------------------------------------
	/** 有効な経験値テーブルが保持されているか確認
	 * @param  -
	 * @return 保持状態
	 */
	//-----------------------------------------------------------------------------
	public static bool isValid
	{
		get { return m_ExpTable != null; }
	}

	//-----------------------------------------------------------------------------
	/** リソースの参照を削除
	 * @param  -
	 * @return -
	 */
	//-----------------------------------------------------------------------------
	public static void Clear()
	{
		m_Loaded = false;
		m_ExpTable = null;

		if(appPlayerPrefs.GetSafeMode())
		{
			System.GC.Collect();
		}
	}

	//-----------------------------------------------------------------------------
	/** データ初期化
	 * @param  -
	 * @return -
	 */
	//-----------------------------------------------------------------------------
	public static void Initialize()
	{
		m_Loaded = false;
		m_ExpTable = null;

		if(appPlayerPrefs.GetSafeMode())
		{
			System.GC.Collect();
		}
	}

	//-----------------------------------------------------------------------------
	/** サーバー接続待ち
	 * @param   -
	 * @return  -
	 */
	//-----------------------------------------------------------------------------
	public static IEnumerator Load()
	{
		sysAssetLoader.RequestInfo req = appAsset.loader.Load("params/exp_tbl", null);

		while(req.isBusy == true)
		{
			yield return null;
		}

		var decode = new MiniJSONUtil.ThreadObject();

		decode.text = req.GetText();

		if(string.IsNullOrEmpty(decode.text) == false)
		{
			// デコード.
			var job = MiniJSONUtil.DecodeThread(decode);

			if(job != null)
			{
				while(job.isEnd == false)
				{
					yield return null;
				}
			}
		}
		else
		{
			appDebugMenu.LogError("ファイルロードに失敗 > " + req.name);
			// On a missing or empty file the coroutine never ends, so anything waiting on Load
			// stalls here and m_Loaded remains false.
			for (;;)
			{
				yield return null;
			}
		}

		// With a thread manager present, Decode runs as a background job, and its error string is
		// read only after isEnd turns true.
		if(sysThreadManager.HasInstance() == true)
		{
			var job = sysThreadManager.instance.AddJob("exp param decode", Thread_Decode, decode);
			if(job != null)
			{
				while(job.isEnd == false)
				{
					yield return null;
				}
				
				if(string.IsNullOrEmpty(job.error) == false)
				{
					appDebugMenu.LogError("exp param param error > " + job.error);

					for (;;)
					{
						yield return null;
					}
				}
			}
		}
		else
		{
			// プレイヤーが持つパラメータ取得.
			var error = Decode((IList)decode.obj);

			if(string.IsNullOrEmpty(error) == false)
			{
				appDebugMenu.LogError("exp param error > " + error);

				for (;;)
				{
					yield return null;
				}
			}
		}

		// Drops the raw text reference before the optional collection so the string can be
		// reclaimed.
		decode.text = null;

		// セーフモードの時はガベージコレクション.
		if (appPlayerPrefs.GetSafeMode())
		{
			System.GC.Collect();
		}

		req.Unload();

		m_Loaded = true;
	}

	//-----------------------------------------------------------------------------
	/** 経験値取得
	 * @param   rare 経験値テーブルのレア度
	 * @param   lv 対象のレベル
	 * @return  レベルに対する経験値。テーブル取得に失敗した場合はnull
	 */
	//-----------------------------------------------------------------------------
	public static Exp GetExp( int rare, int lv )
	{
		Exp[] array;
		// Lookup is by position: level lv reads index lv - 1 of the sorted array, not the stored
		// level value. An unknown rarity, lv below 1, or lv above the array length returns null.
		if ( ( m_ExpTable != null ) && 
			 m_ExpTable.TryGetValue( rare, out array  ) == true && 
			 lv >= 1 && lv <= array.Length )
		{
			return array[ lv - 1 ];
		}
		return null;
	}

	//-----------------------------------------------------------------------------
	/** 経験値取得
	 * @param   rare  経験値テーブルのレア度
	 * @param   value 現在の経験値
	 * @return  レベルに対する経験値。テーブル取得に失敗した場合は0
	 */
	//-----------------------------------------------------------------------------
	public static int GetLv( int rare, long value )
	{
		Exp[] array;
		if ( ( m_ExpTable != null ) && 
			 m_ExpTable.TryGetValue( rare, out array  ) == true )
		{
			// Scans from the highest entry downward and returns the first level whose threshold
			// the value reaches. With thresholds [0, 100, 250] and value 180, i = 3 fails (180 <
			// 250) and i = 2 passes, giving 2. A value below every threshold, or an unknown
			// rarity, falls through to 1.
			for ( int i = array.Length; i > 0 ; --i )
			{
				if ( value >= array[ i - 1 ].GetExp() ) 
				{
					return i;
				}
			}
		}
		
		return 1;
	}

	//-----------------------------------------------------------------------------
	/** 経験値最大レベル取得
	 * @param   rare  経験値テーブルのレア度
	 * @return  最大レベル。テーブル取得に失敗した場合は1
	 */
	//-----------------------------------------------------------------------------
	public static int GetMaxLevel( int rare )
	{
		Exp[] array;
		if ( ( m_ExpTable != null ) && 
			 m_ExpTable.TryGetValue( rare, out array  ) == true )
		{
			return array.Length;
		}
		return 1;
	}

	//-----------------------------------------------------------------------------
	/** テーブル デコード
	 * @param   IList
	 * @return  -
	 */
	//-----------------------------------------------------------------------------
	private static void Thread_Decode(sysThreadManager.Job job)
	{
		var decode = job.work as MiniJSONUtil.ThreadObject;

		if(decode == null) return;

		// Decode returns null on success, so a non-null job.error is what Load treats as failure.
		job.error = Decode((IList)decode.obj);

		if(string.IsNullOrEmpty(job.error) == false) return;
	}
	
	//-----------------------------------------------------------------------------
	/** テーブル デコード
	 * @param   IList
	 * @return  -
	 */
	//-----------------------------------------------------------------------------
	public static string Decode(IList json)
	{
		if(json == null || json.Count == 0) return "decode error!";

		// The new dictionary is assigned before the entries are validated. An error return partway
		// through keeps the rarities added so far, and isValid then reports true.
		m_ExpTable = new Dictionary<int, Exp[]>();

		for(int i = 0; i < json.Count; ++ i)
		{
			IDictionary tbl = (IDictionary)json[i];

			if(tbl == null || tbl.Count == 0) return "decode error!";

			int rare = MiniJSONUtil.GetSafeInt(tbl, "rare");
			IList lvs = MiniJSONUtil.GetSafeList(tbl, "levels");

			if(lvs == null || lvs.Count == 0) return "decode error!";

			List<Exp> tmp = new List<Exp>();

			for(int j = 0; j < lvs.Count; ++ j) {
				// Each element must be a dictionary. A non-dictionary element makes the cast throw
				// rather than return an error string.
				tmp.Add(new Exp((IDictionary)lvs[j]));
			}

			// レベル順にソート
			tmp.Sort( ( Exp p1, Exp p2 ) => p1.GetLevel().CompareTo( p2.GetLevel() ) );

			// A rarity repeated in the JSON makes Dictionary.Add throw instead of merging or
			// overwriting.
			m_ExpTable.Add(rare, tmp.ToArray());
		}

		return null;
	}
}
