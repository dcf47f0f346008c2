/*
 * Keeps two static in-memory tables: purchasable products and bonus rewards attached to them. Load
 * waits for the "params/billing_products" asset, parses its text with MiniJSONUtil, then hands the
 * parsed list to Decode. Decode rebuilds the product table, keeping only entries with a positive
 * id whose platform_id equals appPlayerPrefs.GetPlatformId(). The reward table is filled only
 * through AddDataBonusReward, one entry at a time. Data.BonusReward finds its reward by matching
 * the product id to a reward's billing product id. Names and descriptions of both types are read
 * from the UI message category "Product". isLoaded turns true only after Load has finished
 * building the table.
 */
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Product param.
/// </summary>
public static class appProductParam {
	/// <summary>
	/// Data.
	/// </summary>
	public class Data : appParamData {
		/// <summary>
		/// Decode in the outer class keeps an entry only when its platform_id equals the current
		/// platform, so every entry in the table holds that platform's id.
		/// </summary>
		private int m_PlatFormId;
		private string m_ProductId;
		private string m_Name;
		private string m_Desc;
		private int m_Price;
		private int m_Cnt;
		/// <summary>
		/// Extra coins counted on top of m_Cnt by GetCntMax.
		/// </summary>
		private int m_CntInFree;
		private bool m_Enable;

		/// <summary>
		/// Reward found lazily by BonusReward and then kept; stays null until a matching reward
		/// exists.
		/// </summary>
		private DataBonusReward m_DataBonusReward;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="appProductParam.Data"/> class.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="key">Key.</param>
		public Data(int index, string key) : base(index, key)
		{
		}


		/// <summary>
		/// プラットフォームID
		/// </summary>
		/// <value>The PlatFormId.</value>
		public int PlatFormId {
			get {
				return this.m_PlatFormId;
			}
		}

		/// <summary>
		/// プロダクトID
		/// </summary>
		/// <value>The ProductId.</value>
		public string ProductId {
			get {
				return this.m_ProductId;
			}
		}

		/// <summary>
		/// 名称
		/// </summary>
		/// <value>The Name.</value>
		public string Name {
			get {
				return GetName();
			}
		}

		/// <summary>
		/// 説明文
		/// </summary>
		/// <value>The Desc.</value>
		public string Desc {
			get {
				return GetDesc();
			}
		}

		/// <summary>
		/// 価格[Cent]
		/// </summary>
		/// <value>The Price.</value>
		public int Price {
			get {
				return this.m_Price;
			}
		}

		/// <summary>
		/// がんがんコイン数
		/// </summary>
		/// <value>The Cnt.</value>
		public int Cnt {
			get {
				return this.m_Cnt;
			}
		}

		/// <summary>
		/// おまけがんがんコイン数
		/// </summary>
		/// <value>The CntInFree.</value>
		public int CntInFree {
			get {
				return this.m_CntInFree;
			}
		}

		/// <summary>
		/// 現在も有効か
		/// </summary>
		/// <value>The Enable.</value>
		public bool Enable {
			get {
				return this.m_Enable;
			}
		}

		/// <summary>
		/// おまけ報酬データ
		/// </summary>
		/// <value>The BonusReward.</value>
		public DataBonusReward BonusReward {
			get {
				// While no reward matches, the lookup runs again on each access, so a reward added
				// later through AddDataBonusReward is still picked up. Once a reward is found,
				// this reference is kept even if ClearDataBonusReward later empties the table.
				// SetDisableBonusData still reaches it, because it changes the same object.
				if (this.m_DataBonusReward == null) {
					this.m_DataBonusReward = appProductParam.GetDataBonusReward(this.m_ProductId);
				}
				return this.m_DataBonusReward;
			}
		}


		/// <summary>
		/// がんがんコインの最大数を取得する
		/// </summary>
		/// <returns>がんがんコインの最大数</returns>
		public int GetCntMax()
		{
			// Example: cnt 100 and cnt_in_free 20 give 120.
			return this.m_Cnt + this.m_CntInFree;
		}
		
		
		/// <summary>
		/// メッセージを取得する
		/// </summary>
		/// <returns>メッセージ配列</returns>
		public appMessageParam.MessageArray GetMessageArray()
		{
			// Data and DataBonusReward both read this same message group, so the "Title" and
			// "Desc" keys are shared by both types.
			return appMessageParam.GetMessageArray(appMessageParam.Category.UI, "Product");
		}
		
		/// <summary>
		/// 名前を取得する
		/// </summary>
		/// <returns>名前</returns>
		public override string GetName()
		{
			appMessageParam.MessageArray messageArray = GetMessageArray();
			if (messageArray != null) {
				// The result comes from the message array's GetString, given the "Title" key and
				// the decoded name.
				return messageArray.GetString("Title", this.m_Name);
			}
			// Without a message array the result is empty, even when a name was decoded.
			return string.Empty;
		}
		
		/// <summary>
		/// 説明文を取得する
		/// </summary>
		/// <returns>説明文</returns>
		public override string GetDesc()
		{
			appMessageParam.MessageArray messageArray = GetMessageArray();
			if (messageArray != null) {
				return messageArray.GetString("Desc", this.m_Desc);
			}
			return string.Empty;
		}


		/// <summary>
		/// データをデコードする(json形式データから).
		/// </summary>
		/// <returns><c>true</c>, if decode was secesed, <c>false</c> otherwise.</returns>
		/// <param name="json">Json.</param>
		public override bool Decode(sysJson json)
		{
			// The base check rejects null or empty input; on false, every field keeps its earlier
			// value.
			if (!base.Decode(json)) {
				return false;
			}

			this.m_PlatFormId = json.GetFieldInt("platform_id");
			this.m_ProductId = json.GetFieldString("product_id");
			this.m_Name = json.GetFieldString("name");
			this.m_Desc = json.GetFieldString("description");
			this.m_Price = json.GetFieldInt("price");
			this.m_Cnt = json.GetFieldInt("cnt");
			this.m_CntInFree = json.GetFieldInt("cnt_in_free");
			this.m_Enable = json.GetFieldBool("enabled");

			return true;
		}


		/// <summary>
		/// データをデコードする(辞書配列データから).
		/// </summary>
		/// <returns><c>true</c>, if decode was secesed, <c>false</c> otherwise.</returns>
		/// <param name="json">Json.</param>
		public override bool Decode(IDictionary json)
		{
			// This is the overload the outer Decode calls. The id is not read here; it comes from
			// the constructor's index and key.
			if (!base.Decode(json)) {
				return false;
			}
			
			this.m_PlatFormId = 	MiniJSONUtil.GetSafeInt(json, "platform_id");
			this.m_ProductId = 		MiniJSONUtil.GetSafeString(json, "product_id");
			this.m_Name = 			MiniJSONUtil.GetSafeString(json, "name");
			this.m_Desc = 			MiniJSONUtil.GetSafeString(json, "description");
			this.m_Price = 			MiniJSONUtil.GetSafeInt(json, "price");
			this.m_Cnt = 			MiniJSONUtil.GetSafeInt(json, "cnt");
			this.m_CntInFree = 		MiniJSONUtil.GetSafeInt(json, "cnt_in_free");
			this.m_Enable = 		MiniJSONUtil.GetSafeBool(json, "enabled");
			
			return true;
		}
	}

	/// <summary>
	/// DataBonus初期化.
	/// </summary>
	public class InitDataBonusReward {
		/// <summary>
		/// A plain carrier of reward values. The DataBonusReward constructor copies it field by
		/// field and does not keep it.
		/// </summary>
		public string	BillingProductId;
		public string	CampaignName;
		public string	CampaignDesc;
		public int		ItemType;
		public string	ItemId;
		public int		ItemCnt;
		public bool		Enable;
	}

	/// <summary>
	/// DataBonus
	/// </summary>
	public class DataBonusReward : appParamData {
		private string	m_BillingProductId;
		private string	m_CampaignName;
		private string	m_CampaignDesc;
		private int		m_ItemType;
		private string	m_ItemId;
		private int		m_ItemCnt;
		private bool	m_Enable;


		/// <summary>
		/// Initializes a new instance of the <see cref="appProductParam.DataBonusReward"/> class.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="key">Key.</param>
		public DataBonusReward(int index, string key) : base(index, key)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="appProductParam.DataBonusReward"/> class.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="key">Key.</param>
		/// <param name="initData">InitData.</param>
		public DataBonusReward(int index, string key, InitDataBonusReward initData) : base(index, key)
		{
			// initData must not be null. AddDataBonusReward returns early on null before it
			// reaches this constructor.
			this.m_BillingProductId	= initData.BillingProductId;
			this.m_CampaignName		= initData.CampaignName;
			this.m_CampaignDesc		= initData.CampaignDesc;
			this.m_ItemType			= initData.ItemType;
			this.m_ItemId			= initData.ItemId;
			this.m_ItemCnt			= initData.ItemCnt;
			this.m_Enable			= initData.Enable;
		}


		/// <summary>
		/// プロダクトID
		/// </summary>
		/// <value>The BillingProductId.</value>
		public string BillingProductId {
			get {
				return this.m_BillingProductId;
			}
		}

		/// <summary>
		/// 名称
		/// </summary>
		/// <value>The Name.</value>
		public string Name {
			get {
				return GetName();
			}
		}
		
		/// <summary>
		/// 説明文
		/// </summary>
		/// <value>The Desc.</value>
		public string Desc {
			get {
				return GetDesc();
			}
		}

		/// <summary>
		/// アイテムタイプ
		/// </summary>
		/// <value>The ItemType.</value>
		public int ItemType {
			get {
				return this.m_ItemType;
			}
		}

		/// <summary>
		/// アイテムID
		/// </summary>
		/// <value>The ItemId.</value>
		public string ItemId {
			get {
				return this.m_ItemId;
			}
		}

		/// <summary>
		/// アイテム数
		/// </summary>
		/// <value>The ItemCnt.</value>
		public int ItemCnt {
			get {
				return this.m_ItemCnt;
			}
		}

		/// <summary>
		/// 現在も有効か
		/// </summary>
		/// <value>The Enable.</value>
		public bool Enable {
			get {
				return this.m_Enable;
			}
		}

		
		/// <summary>
		/// メッセージを取得する
		/// </summary>
		/// <returns>メッセージ配列</returns>
		public appMessageParam.MessageArray GetMessageArray()
		{
			return appMessageParam.GetMessageArray(appMessageParam.Category.UI, "Product");
		}
		
		/// <summary>
		/// 名前を取得する
		/// </summary>
		/// <returns>名前</returns>
		public override string GetName()
		{
			appMessageParam.MessageArray messageArray = GetMessageArray();
			if (messageArray != null) {
				// Same message lookup as Data.GetName, but given the campaign name.
				return messageArray.GetString("Title", this.m_CampaignName);
			}
			return string.Empty;
		}
		
		/// <summary>
		/// 説明文を取得する
		/// </summary>
		/// <returns>説明文</returns>
		public override string GetDesc()
		{
			appMessageParam.MessageArray messageArray = GetMessageArray();
			if (messageArray != null) {
				return messageArray.GetString("Desc", this.m_CampaignDesc);
			}
			return string.Empty;
		}


		/// <summary>
		/// このデータを無効にする
		/// </summary>
		public void SetDisable()
		{
			// Only the flag changes. The entry stays in the table, and GetDataBonusReward and
			// cached references still return it.
			this.m_Enable = false;
		}
		
		/// <summary>
		/// データをデコードする(json形式データから).
		/// </summary>
		/// <returns><c>true</c>, if decode was secesed, <c>false</c> otherwise.</returns>
		/// <param name="json">Json.</param>
		public override bool Decode(sysJson json)
		{
			if (!base.Decode(json)) {
				return false;
			}
			
			this.m_BillingProductId =		json.GetFieldString("billing_product_id");
			this.m_CampaignName =			json.GetFieldString("campaign_name");
			this.m_CampaignDesc =			json.GetFieldString("campaign_description");
			this.m_ItemType =				json.GetFieldInt("item_type");
			this.m_ItemId =					json.GetFieldString("item_id");
			this.m_ItemCnt =				json.GetFieldInt("item_cnt");
			this.m_Enable =					json.GetFieldBool("enabled");
			
			return true;
		}
		
		
		/// <summary>
		/// データをデコードする(辞書配列データから).
		/// </summary>
		/// <returns><c>true</c>, if decode was secesed, <c>false</c> otherwise.</returns>
		/// <param name="json">Json.</param>
		public override bool Decode(IDictionary json)
		{
			if (!base.Decode(json)) {
				return false;
			}
			
			this.m_BillingProductId =		MiniJSONUtil.GetSafeString(json, "billing_product_id");
			this.m_CampaignName =			MiniJSONUtil.GetSafeString(json, "campaign_name");
			this.m_CampaignDesc =			MiniJSONUtil.GetSafeString(json, "campaign_description");
			this.m_ItemType =				MiniJSONUtil.GetSafeInt(json, "item_type");
			this.m_ItemId =					MiniJSONUtil.GetSafeString(json, "item_id");
			this.m_ItemCnt =				MiniJSONUtil.GetSafeInt(json, "item_cnt");
			this.m_Enable =					MiniJSONUtil.GetSafeBool(json, "enabled");

			return true;
		}
	}



	// =====================================================================================================================
	// 内部データ
	// =====================================================================================================================
	/// <summary>
	/// ProductパラメータLoad済み
	/// </summary>
	private static bool m_Loaded = false;

	/// <summary>
	/// Product情報リスト
	/// </summary>
	private static Dictionary<string, Data> m_Datas;

	/// <summary>
	/// Productおまけ情報リスト
	/// </summary>
	private static Dictionary<string, DataBonusReward> m_DataBonusRewards;
	
	
	
	// =====================================================================================================================
	// プロパティ
	// =====================================================================================================================
	/// <summary>
	/// Product情報のロードが完了しているかどうか
	/// </summary>
	/// <value>ロードが完了しているかどうか</value>
	public static bool isLoaded {
		get {
			return m_Loaded;
		}
	}
	
	/// <summary>
	/// Product情報が利用可能かどうか
	/// </summary>
	/// <value>Product情報が利用可能かどうか</value>
	public static bool isValid {
		get {
			// Becomes true as soon as Decode creates the table. That holds even if the table is
			// empty or Decode stopped part way with an error, and it does not depend on isLoaded.
			if (m_Datas == null) {
				return false;
			}

			return true;
		}
	}
	
	/// <summary>
	/// Product情報の配列取得.
	/// </summary>
	/// <value>Product情報の配列</value>
	public static Data[] datas {
		get {
			// Each call returns a new array copied in the dictionary's enumeration order. It
			// returns null rather than an empty array when there are no entries.
			if(m_Datas != null && m_Datas.Values.Count > 0) {
				Data[] buff = new Data[m_Datas.Values.Count];
				m_Datas.Values.CopyTo(buff, 0);
				return buff;
			}
			return null;
		}
	}
	
	/// <summary>
	/// Productおまけ情報の配列取得.
	/// </summary>
	/// <value>Productおまけ情報の配列</value>
	public static DataBonusReward[] dataBonusRewardss {
		get {
			if(m_DataBonusRewards != null && m_DataBonusRewards.Values.Count > 0) {
				DataBonusReward[] buff = new DataBonusReward[m_DataBonusRewards.Values.Count];
				m_DataBonusRewards.Values.CopyTo(buff, 0);
				return buff;
			}
			return null;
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
		// Both tables are dropped. Data objects held elsewhere keep the reward reference they
		// already cached.
		m_Loaded = false;
		
		m_Datas = null;
		m_DataBonusRewards = null;
		
		// A full collection is forced only when safe mode is on.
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
		// Clear resets the same state. In safe mode this gives two collections, one inside Clear
		// and one below.
		Clear();
		
		if (appPlayerPrefs.GetSafeMode()) {
			GC.Collect();
		}
	}
	
	/// <summary>
	/// Productパラメータをロードする
	/// </summary>
	/// <returns>The load.</returns>
	public static IEnumerator Load()
	{
		// The coroutine steps once per frame until the asset request is no longer busy.
		sysAssetLoader.RequestInfo param_req = appAsset.loader.Load("params/billing_products", null);
		while (param_req.isBusy) {
			yield return null;
		}
		
		MiniJSONUtil.ThreadObject decode = new MiniJSONUtil.ThreadObject();
		decode.text = param_req.GetText();
		
		if (!String.IsNullOrEmpty(decode.text)) {
			// The parsed object tree ends up in decode.obj, which is read as a list further down.
			sysThreadManager.Job job = MiniJSONUtil.DecodeThread(decode);
			if (job != null) {
				while (! job.isEnd) {
					yield return null;
				}
			}
		}
		else {
			// On empty text the coroutine logs and then yields forever. It never completes, so
			// isLoaded stays false and anything waiting on this coroutine waits as well.
			appDebugMenu.LogError("ファイルロードに失敗 > " + param_req.name);
			while (true) {
				yield return null;
			}
		}
		
		if (sysThreadManager.HasInstance()) {
			// With a thread manager, the tables are built on a worker job through Thread_Decode.
			// The error text comes back on job.error once the job ends.
			sysThreadManager.Job job = sysThreadManager.instance.AddJob("product param decode", Thread_Decode, decode);
			if (job != null) {
				while (! job.isEnd) {
					yield return null;
				}
				if (! String.IsNullOrEmpty(job.error)) {
					appDebugMenu.LogError("product param param error > " + job.error);
					// A decode error also stops the coroutine here for good, so m_Loaded is never
					// set.
					while (true) {
						yield return null;
					}
				}
			}
		}
		else {
			// Without a thread manager, Decode runs inside this coroutine step. The parsed
			// top-level value must be a list: a null value makes Decode report an error, and any
			// other non-list type makes this cast throw.
			string error = Decode((IList)decode.obj);
			if (! String.IsNullOrEmpty(error)) {
				appDebugMenu.LogError("product param error > " + error);
				while (true) {
					yield return null;
				}
			}
		}
		
		// The source text is no longer needed once the tables are built.
		decode.text = null;
		
		if (appPlayerPrefs.GetSafeMode()) {
			GC.Collect();
		}
		
		// The asset request is released only after decoding.
		param_req.Unload();
		
		// This is set last, so isLoaded is true only after the table exists.
		m_Loaded = true;
		appDebugMenu.Log("product param > loaded");
	}
	
	/// <summary>
	/// IDから情報を取得する
	/// </summary>
	/// <returns>The data.</returns>
	public static Data GetDataFromId(string id)
	{
		// The key is the numeric id as a string, for example "5", not the store product id. For a
		// lookup by product id, use GetData.
		if (m_Datas != null && m_Datas.Count > 0 && m_Datas.ContainsKey(id)) {
			return m_Datas[id];
		}
		return null;
	}
	
	/// <summary>
	/// 情報を取得する
	/// </summary>
	/// <returns>The data.</returns>
	public static Data GetData(string productId)
	{
		if (m_Datas != null && m_Datas.Count > 0) {
			// Linear scan over all entries; the first match in enumeration order wins.
			foreach (string strKey in m_Datas.Keys) {
				if (m_Datas[strKey].ProductId == productId) {
					return m_Datas[strKey];
				}
			}
		}
		return null;
	}
	

	/// <summary>
	/// パラメータの数を取得
	/// </summary>
	/// <returns></returns>
	public static int GetDataNum()
	{
		if (m_Datas != null) {
			return m_Datas.Values.Count;
		}
		return 0;
	}
	
	/// <summary>
	/// 添え字より情報を取得する
	/// </summary>
	/// <returns>The data.</returns>
	public static Data GetDataFromIndex(int index)
	{
		// Every call copies the whole table. The index follows dictionary enumeration order, not
		// the id. A negative index passes this check and then throws on buff[index].
		if (m_Datas != null && m_Datas.Values.Count > 0 && index < m_Datas.Values.Count) {
			Data[] buff = new Data[m_Datas.Values.Count];
			m_Datas.Values.CopyTo(buff, 0);
			return buff[index];
		}
		return null;
	}


	/// <summary>
	/// プロダクト報/おまけ報酬情報を取得する
	/// </summary>
	/// <returns>The data.</returns>
	public static DataBonusReward GetDataBonusReward(string billingProductId)
	{
		if (m_DataBonusRewards != null && m_DataBonusRewards.Count > 0) {
			
			// Matches the reward's billing product id. If several rewards share it, the first one
			// in enumeration order is returned.
			foreach (string strKey in m_DataBonusRewards.Keys) {
				if (m_DataBonusRewards[strKey].BillingProductId == billingProductId) {
					return m_DataBonusRewards[strKey];
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// プロダクト報/おまけ報酬パラメータの数を取得
	/// </summary>
	/// <returns></returns>
	public static int GetDataBonusRewardNum()
	{
		if (m_DataBonusRewards != null) {
			return m_DataBonusRewards.Values.Count;
		}
		return 0;
	}
	
	/// <summary>
	/// プロダクト報/おまけ報酬を新規作成する
	/// </summary>
	public static void AddDataBonusReward(InitDataBonusReward initData)
	{
		if (initData == null) {
			return;
		}
		// Rewards can be added before Load or without it, because the table is created on the
		// first add.
		if (m_DataBonusRewards == null) {
			m_DataBonusRewards = new Dictionary<string, DataBonusReward>();
		}
		if (m_DataBonusRewards != null) {
			// The current count serves as both index and key: the first reward gets "0", the next
			// "1", and so on. After ClearDataBonusReward the count starts again at "0".
			int nDataNum = m_DataBonusRewards.Count;	// 裏でindexへ変換されて0から始まるため
			DataBonusReward data = new DataBonusReward(nDataNum, nDataNum.ToString(), initData);
			m_DataBonusRewards.Add(nDataNum.ToString(), data);
		}
	}

	/// <summary>
	/// おまけ報酬情報を無効化する
	/// </summary>
	public static void SetDisableBonusData(string productId)
	{
		// An empty table is created if missing. If no reward matches the id, nothing happens.
		if (m_DataBonusRewards == null) {
			m_DataBonusRewards = new Dictionary<string, DataBonusReward>();
		}
		DataBonusReward bodyoData = GetDataBonusReward(productId);
		if (bodyoData != null) {
			bodyoData.SetDisable();
		}
	}

	/// <summary>
	/// プロダクト報/おまけ報酬を全削除する
	/// </summary>
	public static void ClearDataBonusReward()
	{
		if (m_DataBonusRewards != null) {
			// The table is emptied but stays non-null. Data objects that already cached a reward
			// keep it.
			m_DataBonusRewards.Clear();
		}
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
		// job.work is the ThreadObject that Load passed to AddJob.
		MiniJSONUtil.ThreadObject decode = job.work as MiniJSONUtil.ThreadObject;
		if (decode == null) {
			return;
		}
		
		// Load reads this error text after the job ends; null or empty means success.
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
		// Returns an error message, or null on success.
		if (json == null || json.Count == 0) {
			return "decode error!";
		}

		// The old table is replaced before any entry is checked. If an entry fails later, the
		// table keeps only the entries decoded before it.
		m_Datas = new Dictionary<string, Data>();
		
		for (int i = 0; i < json.Count; i ++) {
			// Each element must be a dictionary; any other type makes this cast throw.
			IDictionary data_Json = (IDictionary) json[i];
			
			if (data_Json == null || data_Json.Count == 0) {
				return "decode error!";
			}
			
			int nId = MiniJSONUtil.GetSafeInt(data_Json, "id");
			// Entries with an id of zero or less, or with another platform, are skipped without
			// error. Example: on platform 2, {"id":5,"platform_id":1} is skipped.
			if (nId > 0) {
				int nPlatForm = MiniJSONUtil.GetSafeInt(data_Json, "platform_id");
				if (nPlatForm == (int)appPlayerPrefs.GetPlatformId()) {
					// The numeric id serves as the index, and its string form serves as the key.
					Data data = new Data(nId, nId.ToString());
					if (! data.Decode(data_Json)) {
						return "param decode error!";
					}
					
					// Two entries with the same id on the current platform make Add throw.
					m_Datas.Add(nId.ToString(), data);
				}
			}
		}
		
		return null;
	}
}
