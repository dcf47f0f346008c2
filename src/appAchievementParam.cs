/*
 * Loads the achievement table from the params/achievements asset into a static dictionary keyed by
 * achievement id. Load follows the same coroutine flow as the ability table: wait for the asset,
 * let MiniJSONUtil parse the text, then run Decode on a sysThreadManager job or inline, and set
 * the loaded flag last. Decode turns each JSON object into a Data, whose constructor reads every
 * field, then sorts the entries by display priority and keys them by id. Each Data exposes its
 * condition, disclosure target, rewards and optional start and end times. The times are stored as
 * Unix seconds, or as -1 when absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class appAchievementParam
{
	//========================================================================================================================

	/// <summary>
	/// 達成条件
	/// </summary>
	public enum Condition
	{
		None = 0,               // なし

		QuestClear = 1,               // 任意EX.クエストクリア
		MultiQuestClear = 2,               // 任意EX.複数クエストクリア
		FirstFriend = 3,               // 初ともだちできる
		TotalLoginCount = 4,               // 累計ログイン回数
		AttainUnitLevelMax = 5,               // ユニットレベルがMAX
		EvolveUnit = 6,               // 進化できる
		OpenCollection = 7,               // ぜんぶの仲間あつめたよ
		OpenURL = 8,               // URLを開く
	}
	/// <summary>
	/// 開示対象
	/// </summary>
	public enum Disclosure
	{
		None = 0,               // なし

		AchievementClear = 1,               // 任意EX.実績ID
		UserRank = 2,               // ユーザーランク
		FirstFriend = 3,               // 初ともだちできる
	}

	public class Data
	{
		/// <summary>
		/// Marks a start_at or end_at that is absent or could not be parsed; isStartAtEnable and
		/// isEndAtEnable compare against it.
		/// </summary>
		private const long INVALID_TIME = -1L;

		// id
		private int m_Id;

		// message_id
		private int m_MessageId;

		// cond_type
		private Condition m_ConditionType;

		// cond_values
		private int[] m_ConditionValues = new int[0];

		// cond_str
		private string m_ConditionString = string.Empty;

		// disc_type
		private Disclosure m_DisclosureType;

		// disc_values
		private int[] m_DisclosureValues = new int[0];

		// rewards
		private appNetworkElement.DataItem[] m_Rewards = new appNetworkElement.DataItem[0];

		// is_mission
		private bool m_IsMission;

		// parent_id
		private int m_ParentId;

		// message_key
		private string m_MessageKey = string.Empty;

		// disp_priority
		private int m_DispPriority;

		// enabled
		private bool m_Enabled;

		// start_at
		private long m_StartAt;

		// end_at
		private long m_EndAt;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Data(IDictionary json)
		{
			// Decode fills every field here; a null or empty object leaves the fields at their
			// initializers.
			Decode(json);
		}

		public int id { get { return m_Id; } }
		public int messageId { get { return m_MessageId; } }
		public Condition conditionType { get { return m_ConditionType; } }
		public int[] conditionValues { get { return m_ConditionValues; } }
		public string conditionString { get { return m_ConditionString; } }
		public Disclosure disclosureType { get { return m_DisclosureType; } }
		public int[] disclosureValues { get { return m_DisclosureValues; } }
		public appNetworkElement.DataItem[] rewards { get { return m_Rewards; } }
		public bool isMission { get { return m_IsMission; } }
		public int parentId { get { return m_ParentId; } }
		public string messageKey { get { return m_MessageKey; } }
		public int dispPriority { get { return m_DispPriority; } }
		public bool enabled { get { return m_Enabled; } }
		public long startAt { get { return m_StartAt; } }
		public long endAt { get { return m_EndAt; } }

		/// <summary>
		/// True only when start_at was present and parsed; otherwise m_StartAt holds INVALID_TIME.
		/// </summary>
		public bool isStartAtEnable { get { return m_StartAt != INVALID_TIME; } }
		public bool isEndAtEnable { get { return m_EndAt != INVALID_TIME; } }

		public void Decode( IDictionary json )
		{
			// A null or empty object returns before anything is read, so the arrays stay empty and
			// the strings stay empty.
			if( json == null || json.Count <= 0 ) return;

			m_Id           = MiniJSONUtil.GetSafeInt( json, "id" );
			m_MessageId    = MiniJSONUtil.GetSafeInt( json, "message_id" );
			// The condition and disclosure numbers are cast without a range check, so a number
			// outside the enums is kept as it is.
			m_ConditionType = (Condition)MiniJSONUtil.GetSafeInt( json, "cond_type" );
			m_DisclosureType = (Disclosure)MiniJSONUtil.GetSafeInt( json, "disc_type" );

			m_IsMission    = MiniJSONUtil.GetSafeBool( json, "is_mission" );
			m_ParentId     = MiniJSONUtil.GetSafeInt( json, "parent_id" );
			m_MessageKey   = MiniJSONUtil.GetSafeString( json, "message_key" );
			m_DispPriority = MiniJSONUtil.GetSafeInt( json, "disp_priority" );

			// When the list comes back null, the previous array, empty by default, is kept;
			// disc_values and rewards below follow the same rule.
			IList cond_val = MiniJSONUtil.GetSafeList( json, "cond_values" );
			if( cond_val != null )
			{
				int[] wk = new int[ cond_val.Count ];
				for( int i = 0; i < cond_val.Count; ++i )
				{
					wk[i] = MiniJSONUtil.GetSafeInt( cond_val, i );
				}
				m_ConditionValues = wk;
			}
			m_ConditionString = MiniJSONUtil.GetSafeString( json, "cond_str" );

			IList disc_val = MiniJSONUtil.GetSafeList( json, "disc_values" );
			if( disc_val != null )
			{
				int[] wk = new int[ disc_val.Count ];
				for( int i=0; i<disc_val.Count; ++i )
				{
					wk[ i ] = MiniJSONUtil.GetSafeInt( disc_val, i );
				}
				m_DisclosureValues = wk;
			}

			IList rewards = MiniJSONUtil.GetSafeList( json, "rewards" );
			if( rewards != null )
			{
				appNetworkElement.DataItem[] wk = new appNetworkElement.DataItem[ rewards.Count ];
				for( int i=0; i<rewards.Count; ++i )
				{
					appNetworkElement.DataItem item = new appNetworkElement.DataItem();
					// Each reward element is cast to IDictionary and decoded by its own DataItem.
					item.Decode( (IDictionary)rewards[ i ] );
					wk[ i ] = item;
				}
				m_Rewards = wk;
			}

			m_Enabled  = MiniJSONUtil.GetSafeBool( json,   "enabled" );

			DateTime dateTime;
			string startAt = MiniJSONUtil.GetSafeString( json, "start_at" );
			// The time is reset to INVALID_TIME before parsing, so a missing, empty or unparsable
			// start_at leaves it disabled rather than keeping an earlier value. A parsed time goes
			// through DateTime.TryParse and then sysTimerManager.GetUnixSec.
			m_StartAt = INVALID_TIME;
			if( !string.IsNullOrEmpty( startAt ) && DateTime.TryParse( startAt, out dateTime ) )
			{
				m_StartAt = sysTimerManager.GetUnixSec( dateTime );
			}

			string endAt = MiniJSONUtil.GetSafeString( json, "end_at" );
			m_EndAt = INVALID_TIME;
			if (!string.IsNullOrEmpty(endAt) && DateTime.TryParse(endAt, out dateTime) )
			{
				m_EndAt = sysTimerManager.GetUnixSec( dateTime );
			}
		}

		/// <summary>
		/// conditionValuesを範囲チェックし、安全に取得する
		/// </summary>
		public int GetConditionValueSafe(int idx)
		{
			// Returns 0 for a null array or an index outside it; for example, with values [3, 5],
			// index 1 gives 5 and index 2 or -1 gives 0.
			return m_ConditionValues == null || idx < 0 || idx >= m_ConditionValues.Length ? 0 : m_ConditionValues[idx];
		}
	}

	static Dictionary<int, Data> m_Datas = null;
	
	static bool m_Loaded = false;
	public static bool isLoaded{ get{ return m_Loaded; } }
	
	public static bool isValid{ get{ return m_Datas != null; } }

	//========================================================================================================================

	public static void Clear()
	{
		m_Loaded = false;
		m_Datas  = null;

		if( appPlayerPrefs.GetSafeMode() ){
			GC.Collect();
		}
	}

	public static void Initialize()
	{
		m_Loaded = false;
		m_Datas  = null;

		if( appPlayerPrefs.GetSafeMode() ){
			GC.Collect();
		}
	}

	public static IEnumerator Load()
	{
		sysAssetLoader.RequestInfo req = appAsset.loader.Load( "params/achievements" );

		// 読み込み待ち
		while( req.isBusy ) yield return null;

		// 非同期デコードスレッドを生成
		MiniJSONUtil.ThreadObject decodeObj = new MiniJSONUtil.ThreadObject();

		// データを文字列でコピー
		decodeObj.text  = req.GetText();

		// ＪＳＯＮデータから変数へパース
		if( !string.IsNullOrEmpty( decodeObj.text ) )
		{
			// デコードスレッドが投入できなかったら同期で実行
			sysThreadManager.Job decodeThreadJob = MiniJSONUtil.DecodeThread( decodeObj );

			if( decodeThreadJob != null )
			{
				// デコードスレッドの終了待ち
				while( !decodeThreadJob.isEnd ) yield return null;
			}
		}
		else
		{
			// A null or empty asset text is logged, and the coroutine then yields forever, so
			// m_Loaded stays false; the decode errors below end the same way.
			appDebugMenu.LogError( "ファイルロードに失敗 > " + req.name );
			while( true ) yield return null;
		}

		// スレッドマネージャーが有効なら使用する
		if( sysThreadManager.HasInstance() )
		{
			// 非同期デコード＆インストール
			sysThreadManager.Job decodeJob = sysThreadManager.instance.AddJob( "achievements param decode", Thread_Decode, decodeObj );

			// 完全に生成できていなければ終了を待つ
			if( decodeJob != null )
			{
				while( !decodeJob.isEnd ) yield return null;

				if( !string.IsNullOrEmpty( decodeJob.error ) )
				{
					appDebugMenu.LogError( "achievements param param error > " + decodeJob.error );
					while( true ) yield return null;
				}
			}
		}
		else
		{
			// Without a thread manager, the parsed list is decoded inline on the coroutine.
			string error = Decode( (IList)decodeObj.obj );
			if( !string.IsNullOrEmpty( error ) )
			{
				appDebugMenu.LogError( "achievements param error > " + error );
				while( true ) yield return null;
			}
		}

		// 文字列はクリアしておく
		decodeObj.text = null;

		if( appPlayerPrefs.GetSafeMode() ){
			GC.Collect();
		}

		// データを解放
		req.Unload();

		// Reached only when none of the error paths above has stopped the coroutine.
		m_Loaded = true;

		appDebugMenu.Log( "achievement param > loaded" );
	}

	public static Dictionary<int, Data> GetDatas()
	{
		return m_Datas;
	}

	public static Data GetData( int id )
	{
		// Returns null before loading and for any id not in the table.
		return m_Datas != null && m_Datas.ContainsKey( id ) ? m_Datas[ id ] : null;
	}

	//	デコードスレッド処理
	private static void Thread_Decode( sysThreadManager.Job job )
	{
		MiniJSONUtil.ThreadObject decodeObj = job.work as MiniJSONUtil.ThreadObject;

		if( decodeObj == null ) return;

		// obj holds the list parsed from text by the earlier MiniJSONUtil step. Any error string
		// is stored in job.error, which Load checks after the job ends.
		job.error = Decode( (IList)decodeObj.obj );

		if( !string.IsNullOrEmpty( job.error ) ) return;
	}

	public static string Decode( IList json )
	{
		if( json == null || json.Count == 0 ) return "decode error!";
		// The old table is replaced with an empty dictionary first, so a failure below leaves an
		// empty but valid table rather than the previous one.
		m_Datas = new Dictionary<int, Data>();
		List<Data> datas = new List<Data>();
		for( int i = 0; i < json.Count; ++i )
		{
			IDictionary parms = (IDictionary)json[ i ];
			// A null or empty element aborts the whole decode with an error, and the Data objects
			// already built in the local list are dropped with it.
			if( parms == null || parms.Count == 0 ) return "decode error!";

			datas.Add( new Data( parms ) );
		}

		if( datas.Count > 0 )
		{
			// 表示優先度順に並び変える
			datas.Sort( delegate( Data a, Data b )
			{
				// A higher dispPriority sorts first. With a at priority 10 and b at 3, this gives
				// 3 - 10 = -7, so a is placed before b.
				return b.dispPriority - a.dispPriority;
			} );

			// ToDictionary throws on a duplicate id, so each id in the file must be unique.
			m_Datas = datas.ToDictionary( o => o.id );
		}

		return null;
	}
}
