/*
 * Loads the "params/rarity_tbl" asset and builds a table of Rarity entries keyed by their "rare"
 * value. It uses the same pipeline as the product table: wait for the asset, parse the text with
 * MiniJSONUtil, then run Decode on a worker job or inline. Lookup methods take a rarity value and
 * return null or 0 when that rarity is absent. isLoaded turns true only at the end of Load.
 */
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// レアリティパラメータ.
/// </summary>
public static class appRarityParam {
	/// <summary>
	/// Rarity
	/// </summary>
	public class Rarity {
		
		/// <summary>
		/// ID
		/// </summary>
		private int m_Id;
		
		/// <summary>
		/// レア度
		/// </summary>
		private int m_Rarity;
		
		/// <summary>
		/// 武器が生成される最大降格確率
		/// </summary>
		private int m_LuckMax;

		/// <summary>
		/// アイテム獲得時の追加で成功を上乗せする確率％
		/// </summary>
		private int m_BonusLuck;

		/// <summary>
		/// 追加敵数を発生させる成功確率の上限
		/// </summary>
		private int m_ExtendLuckMax;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="appRarityParam.Rarity"/> class.
		/// </summary>
		/// <param name="json">Json.</param>
		public Rarity(IDictionary json)
		{
			// Decodes right away. With null or empty input, every field stays 0.
			Decode(json);
		}
		
		/// <summary>
		/// IDを取得する
		/// </summary>
		/// <returns>ID</returns>
		public int GetId()
		{
			return m_Id;
		}
		
		/// <summary>
		/// レア度を取得する
		/// </summary>
		/// <returns>レア度</returns>
		public int GetRarity()
		{
			return this.m_Rarity;
		}
		
		/// <summary>
		/// 武器が生成される最大降格確率を取得する
		/// </summary>
		/// <returns>武器が生成される最大降格確率</returns>
		public int GetLuckMax()
		{
			return this.m_LuckMax;
		}

		/// <summary>
		/// ボーナス加算確率を取得する
		/// </summary>
		/// <returns>ボーナス加算確率</returns>
		public int GetBonusLuck()
		{
			return this.m_BonusLuck;
		}

		/// <summary>
		/// 敵増加確率を取得する
		/// </summary>
		/// <returns>増加確率</returns>
		public int GetExtendLuckMax()
		{
			return this.m_ExtendLuckMax;
		}

		/// <summary>
		/// データをデコードする
		/// </summary>
		/// <param name="json">Json.</param>
		public void Decode(IDictionary json)
		{
			// An early return leaves the earlier values in place.
			if (json == null || json.Count == 0) {
				return;
			}
			
			// "id" is stored, but the table is keyed by "rare", not by this id.
			m_Id				=	MiniJSONUtil.GetSafeInt(json, "id");
			m_Rarity			=	MiniJSONUtil.GetSafeInt(json, "rare");
			m_LuckMax			=	MiniJSONUtil.GetSafeInt(json, "luck_max");
			m_BonusLuck			=	MiniJSONUtil.GetSafeInt(json, "bonus_luck");
			m_ExtendLuckMax		=	MiniJSONUtil.GetSafeInt(json, "extend_luck_max");
		}
	}


	
	// =====================================================================================================================
	// 内部データ
	// =====================================================================================================================
	/// <summary>
	/// レアリティパラメータLoad済み
	/// </summary>
	private static bool m_Loaded = false;

	/// <summary>
	/// レアリティ情報リスト
	/// </summary>
	private static Dictionary<int, Rarity> m_RarityTable;
	
	
	
	// =====================================================================================================================
	// プロパティ
	// =====================================================================================================================
	/// <summary>
	/// レアリティ情報のロードが完了しているかどうか
	/// </summary>
	/// <value>ロードが完了しているかどうか</value>
	public static bool isLoaded {
		get {
			return m_Loaded;
		}
	}
	
	/// <summary>
	/// レアリティ情報が利用可能かどうか
	/// </summary>
	/// <value>レアリティ情報が利用可能かどうか</value>
	public static bool isValid {
		get {
			// Becomes true once Decode creates the table, even if Decode later stopped with an
			// error.
			if (m_RarityTable == null) {
				return false;
			}
			
			return true;
		}
	}
	
	
	
	// =====================================================================================================================
	// Public関数
	// =====================================================================================================================
	/// <summary>
	/// クリア
	/// </summary>
	public static void Clear()
	{
		m_Loaded = false;
		
		m_RarityTable = null;
		
		if (appPlayerPrefs.GetSafeMode()) {
			GC.Collect();
		}
	}
	
	/// <summary>
	/// 初期化する
	/// </summary>
	public static void Initialize()
	{
		m_Loaded = false;
		
		// Same reset as Clear.
		m_RarityTable = null;
		
		if (appPlayerPrefs.GetSafeMode()) {
			GC.Collect();
		}
	}
	
	/// <summary>
	/// レアリティパラメータをロードする
	/// </summary>
	/// <returns>The load.</returns>
	public static IEnumerator Load()
	{
		// The coroutine steps once per frame until the asset request is no longer busy.
		sysAssetLoader.RequestInfo req = appAsset.loader.Load("params/rarity_tbl", null);
		while (req.isBusy) {
			yield return null;
		}
		
		MiniJSONUtil.ThreadObject decode = new MiniJSONUtil.ThreadObject();
		decode.text = req.GetText();
		if (!String.IsNullOrEmpty(decode.text)) {
			sysThreadManager.Job job = MiniJSONUtil.DecodeThread(decode);
			if (job != null) {
				while (! job.isEnd) {
					yield return null;
				}
			}
		}
		else {
			// On empty text the coroutine logs and yields forever, so isLoaded stays false.
			appDebugMenu.LogError("ファイルロードに失敗 > " + req.name);
			while(true){
				yield return null;
			}
		}
		
		if (sysThreadManager.HasInstance()) {
			sysThreadManager.Job job = sysThreadManager.instance.AddJob("rarity param decode", Thread_Decode, decode);
			if (job != null) {
				while (! job.isEnd) {
					yield return null;
				}
				if (! String.IsNullOrEmpty(job.error)) {
					appDebugMenu.LogError("rarity param param error > " + job.error);
					while (true) {
						yield return null;
					}
				}
			}
		}
		else {
			// The parsed top-level value must be a list of row dictionaries.
			string error = Decode((IList)decode.obj);
			if (!String.IsNullOrEmpty(error)) {
				appDebugMenu.LogError("rarity param error > " + error);
				while (true) {
					yield return null;
				}
			}
		}
		
		// The source text is released once the table is built.
		decode.text = null;
		
		if (appPlayerPrefs.GetSafeMode()) {
			GC.Collect();
		}
		
		req.Unload();
		
		// This is set last, so isLoaded is true only after the table exists.
		m_Loaded = true;
		appDebugMenu.Log("rarity param > loaded");
	}
	
	/// <summary>
	/// 指定レアリティのパラメータを取得する
	/// </summary>
	/// <returns>The data.</returns>
	public static Rarity GetRarityParam(int rare)
	{
		// Needs the table to be decoded first; while m_RarityTable is null, ContainsKey throws.
		if (m_RarityTable.ContainsKey(rare)) {
			return m_RarityTable[rare];
		}
		return null;
	}
	
	/// <summary>
	/// 指定レアリティでの武器降格率を取得する
	/// </summary>
	/// <returns>The data.</returns>
	public static int GetLuckMax(int rare)
	{
		// Returns 0 for a rarity not in the table; the next two lookups work the same way.
		if (m_RarityTable.ContainsKey(rare)) {
			return m_RarityTable[rare].GetLuckMax();
		}
		return 0;
	}

	/// <summary>
	/// 指定レアリティでの追加成功率を取得する
	/// </summary>
	/// <returns>The data.</returns>
	public static int GetBonusLuckMax(int rare)
	{
		if (m_RarityTable.ContainsKey(rare)) {
			return m_RarityTable[rare].GetBonusLuck();
		}
		return 0;
	}

	/// <summary>
	/// 指定レアリティでの追加敵数発生確率を取得する
	/// </summary>
	/// <returns>The data.</returns>
	public static int GetExtendLuckMax(int rare)
	{
		if (m_RarityTable.ContainsKey(rare)) {
			return m_RarityTable[rare].GetExtendLuckMax();
		}
		return 0;
	}
	
	/// <summary>
	/// 指定レアリティでの確率の合計を取得する
	/// </summary>
	/// <returns>The data.</returns>
	public static int GetTotalLuckMax(int rare)
	{
		if (m_RarityTable.ContainsKey(rare)) {
			Rarity	data	= m_RarityTable[rare];
			// Example: luck_max 30, bonus_luck 5 and extend_luck_max 10 give 45.
			return data.GetLuckMax() + data.GetBonusLuck() + data.GetExtendLuckMax();
		}
		return 0;
	}
	
	// =====================================================================================================================
	// Private関数
	// =====================================================================================================================
	/// <summary>
	/// デコード処理(別スレッド)
	/// </summary>
	/// <param name="job">Job.</param>
	private static void Thread_Decode(sysThreadManager.Job job)
	{
		MiniJSONUtil.ThreadObject decode = job.work as MiniJSONUtil.ThreadObject;
		if (decode == null) {
			return;
		}
		
		// Load reads this error text after the job ends.
		job.error = Decode((IList)decode.obj);
		if (! String.IsNullOrEmpty(job.error)) {
			return;
		}
	}
	
	/// <summary>
	/// デコード処理
	/// </summary>
	/// <param name="json">Json.</param>
	public static string Decode(IList json)
	{
		if (json == null || json.Count == 0) {
			return "decode error!";
		}
		
		// The old table is replaced before rows are checked. A failing row leaves the rows decoded
		// before it.
		m_RarityTable = new Dictionary<int, Rarity>();
		
		for (int i = 0; i < json.Count; i ++) {
			IDictionary data_Json = (IDictionary) json[i];
			
			if (data_Json == null || data_Json.Count == 0) {
				return "decode error!";
			}

			// "rare" is read here for the key and again inside Rarity.Decode. Two rows with the
			// same rare value make Add throw.
			int nRarity = MiniJSONUtil.GetSafeInt(data_Json, "rare");
			m_RarityTable.Add(nRarity, new Rarity(data_Json));
		}
		
		return null;
	}
}
