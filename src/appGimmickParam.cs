/*
 * Loads two JSON assets, a settings pack and a parameter file, and decodes them into Data entries
 * held in a static dictionary keyed by the id as a string. Each Data keeps a gimmick type and two
 * level tables, Generator and Launcher, sorted by level. Lookups for levels that fall between two
 * defined entries build a new interpolated entry. Load is a coroutine that must decode settings
 * before parameters, because the parameter pass reuses the entries the settings pass created.
 * Static helpers turn numeric ids into slash-separated category paths, and turn a path back into
 * its id.
 */
using UnityEngine;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using MiniJSON;
using Ionic.Zip;
using SimpleJSON;

//##############################################################################
// appGimmickParam
//##############################################################################
public static class appGimmickParam
{
	//==========================================================================
	// Data (appGimmickParam)
	//==========================================================================
	public class Data : appObjectData
	{
		//----------------------------------------------------------------------
		// メンバ変数.
		//----------------------------------------------------------------------
		protected appGimmick.GimmickType m_GimmickType;
		/// <summary>
		/// Sorted ascending by level in Decode; stays null when the "gen" object is missing or
		/// empty. GetGenerator's backward search depends on this order.
		/// </summary>
		protected Generator[] m_Generators;
		/// <summary>
		/// Same ordering rule as m_Generators; null when "launch" is missing or empty.
		/// </summary>
		protected Launcher[] m_Launchers;
		
		//----------------------------------------------------------------------
		// public関数.
		//----------------------------------------------------------------------
		// コンストラクタ.
		public Data(int index, string key) : base(index, key) {
		}
		

		//ギミックタイプの取得.
		public appGimmick.GimmickType GetGimmickType(){
			return m_GimmickType;
		}
		
		// メッセージ配列取得.
		public appMessageParam.MessageArray GetMessageArray(){
			return appMessageParam.GetMessageArray(appMessageParam.Category.GIMMICK, GetId());
		}
		// メッセージセット取得..
		public appMessageParam.MessageSet GetMessageSet(string setName){
			return appMessageParam.GetMessageSet(appMessageParam.Category.GIMMICK, GetId(), setName);
		}
		
		//--------------------------------------------.
		public override string GetName()
		{
			appMessageParam.MessageArray msgs = GetMessageArray();
			if (msgs != null) {
				string name = msgs.GetString("base", "name");
				// An empty name from the message table falls back to the id, so callers always get
				// a non-empty label.
				return string.IsNullOrEmpty(name) ? GetId() : name;
			}
			return GetId();
		}
		public override string GetDesc()
		{
			appMessageParam.MessageArray msgs = GetMessageArray();
			if (msgs != null) {
				// Returns whatever the table holds for the key; only a missing message array gives
				// string.Empty.
				return msgs.GetString("base", "desc");
			}
			return string.Empty;
		}
		protected override ParamBase CreateParam(IDictionary json)
		{
			return new Param(this, json);
		}
		protected override ParamBase CreateParam(int lv, IDictionary json)
		{
			return new Param(this, lv, json);
		}
		protected override ParamBase CreateParam(int lv, ParamBase start, ParamBase end)
		{
			return new Param(this, lv, start, end);
		}
		public Param GetParam(int lv)
		{
			// Null when the stored param is not this file's Param type.
			return GetParamBase(lv) as Param;
		}
		
		//--------------------------------------------.
		protected virtual Generator CreateGenerator(int lv, IDictionary json)
		{
			return new Generator(lv, json);
		}
		protected virtual Generator CreateGenerator(int lv, Generator start, Generator end)
		{
			return new Generator(lv, start, end);
		}
		/// <summary>
		/// Example with tables at levels 1, 5 and 10 and lv=7: the loop stops at i=1 (7 &gt;= 5),
		/// the levels differ, so an entry is built between levels 5 and 10 with t=0.4.
		/// </summary>
		public Generator GetGenerator(int lv)
		{
			if (m_Generators == null) return null;

			int lv_max = m_Generators[m_Generators.Length-1].GetLv();
			// Any level at or below 1 returns the first entry, even if that entry's level is
			// higher than 1.
			if (lv <= 1) {
				return m_Generators[0];
			}
			// Clamping to the top level makes the equality check below match the last entry, so
			// i+1 is only used when a higher entry exists.
			if (lv > lv_max) {
				lv = lv_max;
			}

			int i = m_Generators.Length-1;
			for (; i >= 0; i--) {
				if (lv >= m_Generators[i].GetLv()) break;
			}
			// Reached when lv is below every entry's level, for example lv=2 with a first entry at
			// level 3.
			if (i < 0) {
				return m_Generators[0];
			}

			if (m_Generators[i].GetLv() == lv) {
				return m_Generators[i];
			}

			// A fresh Generator is created on each call for an in-between level; nothing is
			// cached.
			return CreateGenerator(lv,m_Generators[i], m_Generators[i+1]);
		}
		
		//--------------------------------------------.
		protected virtual Launcher CreateLauncher(int lv, IDictionary json)
		{
			return new Launcher(lv, json);
		}
		protected virtual Launcher CreateLauncher(int lv, Launcher start, Launcher end)
		{
			return new Launcher(lv, start, end);
		}
		public Launcher GetLauncher(int lv)
		{
			// With a single launcher, every level shares its settings, so no level handling is
			// needed.
			if (m_Launchers == null) return null;
			if (m_Launchers.Length == 1) {
				//常に同じ設定.
				return m_Launchers[0];
			}
			if (lv <= 1) {
				return m_Launchers[0];
			}
			// The clamp uses GetLvMax() from the base data, and then the last launcher's level, so
			// a level above the highest launcher reuses the top definition.
			if (lv > GetLvMax()) {
				lv = GetLvMax();
			}
			if (lv > m_Launchers[m_Launchers.Length-1].GetLv()) {
				lv = m_Launchers[m_Launchers.Length-1].GetLv();
			}

			int i = m_Launchers.Length-1;
			for (; i >= 0; i--) {
				if (lv >= m_Launchers[i].GetLv()) break;
			}
			if (i < 0) {
				return m_Launchers[0];
			}

			if (m_Launchers[i].GetLv() == lv) {
				return m_Launchers[i];
			}

			return CreateLauncher(lv, m_Launchers[i], m_Launchers[i+1]);
		}
		
		//--------------------------------------------
		// デコード.
		//--------------------------------------------
		public override bool Decode(IDictionary json)
		{
			// If the base decode fails, none of the fields below are touched and the caller
			// removes the entry.
			if (!base.Decode(json)) return false;
			
			IDictionary dic = null;
			dic = MiniJSONUtil.GetSafeDictionary(json, "base");
			// Without a non-empty "base" object, m_GimmickType keeps its earlier value.
			if (dic != null && dic.Count > 0) {
				m_GimmickType = (appGimmick.GimmickType)MiniJSONUtil.GetSafeInt(dic, "gm_type", 0);
			}
			
			dic = MiniJSONUtil.GetSafeDictionary(json, "gen");
			if (dic != null && dic.Count > 0) {
				List<Generator> list = new List<Generator>();
				foreach (DictionaryEntry obj in dic) {
					int gen_lv = 1;
					// Keys are level numbers as strings; a key that does not parse is skipped
					// silently.
					if (int.TryParse((string)obj.Key, out gen_lv)) {
						list.Add(CreateGenerator(gen_lv, (IDictionary)obj.Value));
					}
				}
				// Dictionary enumeration order is not defined, so sorting here is what makes the
				// level search valid.
				list.Sort(Generator.Comparison);
				m_Generators = list.ToArray();
			}
			
			dic = MiniJSONUtil.GetSafeDictionary(json, "launch");
			if (dic != null && dic.Count > 0) {
				List<Launcher> list = new List<Launcher>();
				foreach (DictionaryEntry obj in dic) {
					int atk_lv = 1;
					// Same key rule as the generator table: a non-numeric key is dropped.
					if (int.TryParse((string)obj.Key, out atk_lv)) {
						list.Add(CreateLauncher(atk_lv, (IDictionary)obj.Value));
					}
				}
				list.Sort(Launcher.Comparison);
				m_Launchers = list.ToArray();
			}
			
			return true;
		}
		
		
		
		//==========================================================================
		// Param (appGimmickParam.Data)
		//==========================================================================
		public new class Param : ParamBase
		{
			/// <summary>
			/// Set with "as", so it is null when the root is not a Data, and the getters below
			/// would then throw.
			/// </summary>
			protected Data m_Data;
			
			public Param(appObjectData root) : base(root) {
				m_Data = root as Data;
			}
			public Param(appObjectData root, IDictionary json) : base(root, json) {
				m_Data = root as Data;
			}
			public Param(appObjectData root, int lv, IDictionary json) : base(root, lv, json) {
				m_Data = root as Data;
			}
			public Param(appObjectData root, int lv, ParamBase start, ParamBase end) : base(root, lv, start, end) {
				m_Data = root as Data;
			}
			protected override void Decode(int lv, ParamBase start, ParamBase end, float t)
			{
				// Adds nothing to the base interpolation; the per-level tables are resolved on
				// demand through m_Data instead.
				base.Decode(lv, start, end, t);
			}
			
			public appGimmick.GimmickType GetGimmickType()
			{
				return m_Data.GetGimmickType();
			}
			public Generator GetGenerator()
			{
				// Resolves against the owner's table at this param's level, so interpolation
				// happens at each call.
				return m_Data.GetGenerator(m_Lv);
			}
			public Launcher GetLauncher()
			{
				return m_Data.GetLauncher(m_Lv);
			}
		}
		
		//==========================================================================
		// Generator (appGimmickParam.Data)
		//==========================================================================
		public class Generator : sysCheatChecker.CheckSum
		{
			/// <summary>
			/// One row of the generator table at level m_Lv; rows built by the interpolating
			/// constructor are derived from two neighbours.
			/// </summary>
			protected appObject.Type m_Type;
			protected int		m_Lv = 1;			//レベル.
			protected string	m_Id = string.Empty;	//生成するオブジェクトのできID.
			protected int		m_GenLv = 1;		//生成するオブジェクトのレベル.
			protected Vector2	m_Offset = Vector2.zero;	//生成する時のキャラからのオフセット.
			protected float		m_Interval = 1.0f;	//生成する間隔.
			protected int		m_SallyMax = 1;		//最大同時発生数.
			protected int		m_TotalMax = 1;		//最大総発生数.
			
			//--------------------------------------------
			public Generator(){
			}
			public Generator(int lv, IDictionary json) {
				Decode(lv, json);
			}
			public Generator(int lv, Generator start, Generator end)
			{
				// Fraction of the way from start to end: lv 7 between 5 and 10 gives
				// (7-5)/(10-5)=0.4. Start and end must have different levels.
				float t = (float)(lv - start.m_Lv) / (float)(end.m_Lv - start.m_Lv);
				Decode(lv, start, end, t);
			}
			
			//--------------------------------------------
			// デコード.
			//--------------------------------------------
			private void Decode(int lv, IDictionary json)
			{
				m_Lv = lv;
				DecodeImpl(0, json);
			}
			private void Decode(int lv, Generator start, Generator end, float t)
			{
				m_Lv = lv;
				DecodeImpl(0, start, end, t);
			}
			//--------------------------------------------
			protected virtual void DecodeImpl(int idx, IDictionary json)
			{
				m_Type = (appObject.Type)MiniJSONUtil.GetSafeInt(json, "type");
				// The id is read as a number and stored as its decimal string.
				m_Id = MiniJSONUtil.GetSafeLong(json, "id").ToString();
				m_GenLv = MiniJSONUtil.GetSafeInt(json, "genlv", 1);
				m_Offset = MiniJSONUtil.GetSafeVector2(json, "offset", Vector2.zero);
				m_Interval = MiniJSONUtil.GetSafeFloat(json, "itvl", 1.0f);
				m_SallyMax = MiniJSONUtil.GetSafeInt(json, "sally", 1);
				m_TotalMax = MiniJSONUtil.GetSafeInt(json, "total", 1);
			}
			protected virtual void DecodeImpl(int idx, Generator start, Generator end, float t)
			{
				// Type and id are discrete, so they are copied from the lower neighbour, not
				// blended.
				m_Type = start.m_Type;
				m_Id = start.m_Id;
				// The cast truncates toward zero: start 2, end 7, t=0.4 gives 2+5*0.4=4.0, so 4;
				// with t=0.5 it gives 4.5, so 4.
				m_GenLv = (int)(start.m_GenLv + ((end.m_GenLv - start.m_GenLv) * t));
				// Offset and interval stay fractional and blend linearly, as Vector2 and float.
				m_Offset = start.m_Offset + ((end.m_Offset - start.m_Offset) * t);
				m_Interval = start.m_Interval + ((end.m_Interval - start.m_Interval) * t);
				m_SallyMax = (int)(start.m_SallyMax + ((end.m_SallyMax - start.m_SallyMax) * t));
				m_TotalMax = (int)(start.m_TotalMax + ((end.m_TotalMax - start.m_TotalMax) * t));
			}
			
			public static int Comparison(Generator a, Generator b)
			{
				// Orders rows by level, ascending; used by Decode before the table is stored.
				return a.m_Lv.CompareTo(b.m_Lv);
			}

			public override string ToString(){
				return m_Lv.ToString();
			}
			
			//--------------------------------------------.
			public virtual int		GetLv(){ return m_Lv; }
			public virtual appObject.Type GetObjectType(){ return m_Type; }
			public virtual string	GetId(){ return m_Id; }
			public virtual int		GetGenLv(){ return m_GenLv; }
			public virtual Vector2	GetOffset(){ return m_Offset; }
			public virtual float	GetInterval(){ return m_Interval; }
			public virtual int		GetSallyMax(){ return m_SallyMax; }
			public virtual int		GetTotalMax(){ return m_TotalMax; }
			//--------------------------------------------.

		};//Generator ends here.

		//==========================================================================
		// Launcher (appGimmickParam.Data)
		//==========================================================================
		public class Launcher : sysCheatChecker.CheckSum
		{
			/// <summary>
			/// One row of the launcher table; every field is discrete, so in-between levels reuse
			/// the lower row's values.
			/// </summary>
			protected bool		m_DirIgnore;	//向き無視フラグ.
			protected int		m_Lv = 1;			//攻撃レベル.
			protected string	m_AtkId = string.Empty;		//攻撃ID.
			protected string	m_EffectBegin = string.Empty;	//発射時のエフェクト.
			
			//--------------------------------------------
			public Launcher(){
			}
			public Launcher(int lv, IDictionary json) {
				Decode(lv, json);
			}
			public Launcher(int lv, Launcher start, Launcher end)
			{
				// Computed for symmetry with Generator; the launcher's DecodeImpl ignores t.
				float t = (float)(lv - start.m_Lv) / (float)(end.m_Lv - start.m_Lv);
				Decode(lv, start, end, t);
			}
			
			//--------------------------------------------
			// デコード.
			//--------------------------------------------
			private void Decode(int lv, IDictionary json)
			{
				m_Lv = lv;
				DecodeImpl(0, json);
			}
			private void Decode(int lv, Launcher start, Launcher end, float t)
			{
				m_Lv = lv;
				DecodeImpl(0, start, end, t);
			}
			//--------------------------------------------
			protected virtual void DecodeImpl(int idx, IDictionary json)
			{
				m_AtkId = MiniJSONUtil.GetSafeString(json, "atk");
				m_DirIgnore = MiniJSONUtil.GetSafeBool(json, "dirIgnore");
				m_EffectBegin = MiniJSONUtil.GetSafeString(json, "effatk");
			}
			protected virtual void DecodeImpl(int idx, Launcher start, Launcher end, float t)
			{
				// Attack id, direction flag and effect are copied unchanged from the lower
				// neighbour.
				m_AtkId = start.m_AtkId;
				m_DirIgnore = start.m_DirIgnore;
				m_EffectBegin = start.m_EffectBegin;
			}
			
			public static int Comparison(Launcher a, Launcher b)
			{
				// Ascending by level, matching the search in GetLauncher.
				return a.m_Lv.CompareTo(b.m_Lv);
			}
			
			public override string ToString(){
				return m_Lv.ToString();
			}
			
			//--------------------------------------------.
			public virtual int			GetLv(){ return m_Lv; }
			public virtual string		GetAtkId(){ return m_AtkId; }
			public virtual bool			GetDirIgnore(){ return m_DirIgnore; }
			public virtual string		GetEffectBegin(){ return m_EffectBegin; }
			//--------------------------------------------.

		};//Launcher ends here.
	}
	
	//==========================================================================
	// メンバ変数.
	//==========================================================================
	static private System.Func<Data,string> m_funcName_id		= (p)=>{ return p.GetId(); };
	/// <summary>
	/// Cached delegates for the LINQ projections in GetIds and GetNames.
	/// </summary>
	static private System.Func<Data,string> m_funcName_name	= (p)=>{ return p.GetName(); };

	//==========================================================================
	// メンバ変数.
	//==========================================================================
	static private bool m_Loaded = false;
	static public bool isLoaded { get { return m_Loaded; } }
	/// <summary>
	/// True once at least one entry survived decoding, whether or not Load has finished.
	/// </summary>
	static public bool isValid { get { return m_Datas.Count > 0; } }
	
	static public Dictionary<string,Data> datas { get { return m_Datas; } }
	static private Dictionary<string,Data> m_Datas = new Dictionary<string,Data>();
	
	/// <summary>
	/// Write-only setter that lets outside code mark the table as loaded without running Load.
	/// </summary>
	static public bool loaded { set { m_Loaded = value; } }
	
	//==========================================================================
	// 関数.
	//==========================================================================
	//--------------------------------------------------------------
	// Unloadの代わりに呼ぶ.
	public static void Clear()
	{
		// Clear and Initialize do the same work; collection runs only when safe mode is on.
		m_Loaded = false;
		m_Datas.Clear();
		
		if (appPlayerPrefs.GetSafeMode()) {
			System.GC.Collect();
		}
	}
	
	//--------------------------------------------------------------
	// Appごとの初期化処理.
	public static void Initialize()
	{
		m_Loaded = false;
		m_Datas.Clear();
		
		if (appPlayerPrefs.GetSafeMode()) {
			System.GC.Collect();
		}
	}
	//--------------------------------------------------------------
	// ロード+デコード.
	public static IEnumerator Load()
	{
		// Both requests start at once, and the loop below waits for both of them.
		sysAssetLoader.RequestInfo param_req = appAsset.loader.Load("params/gimmicks", null);
		sysAssetLoader.RequestInfo setting_req = appAsset.loader.LoadPack("pack_settings", "gimmick_settings.txt", null);
		
		while (param_req.isBusy || setting_req.isBusy) {
			yield return null;
		}
		MiniJSONUtil.ThreadObject threadObject = new MiniJSONUtil.ThreadObject();
		
		//ギミックの基本設定.
		threadObject.text = setting_req.GetText();
		if (!string.IsNullOrEmpty(threadObject.text)) {
			
			// Parses the text into threadObject.obj; when no job is returned, the code goes on
			// without waiting.
			sysThreadManager.Job job = MiniJSONUtil.DecodeThread(threadObject);
			if (job != null) {
				while (!job.isEnd) {
					yield return null;
				}
			}
		} else {
			appDebugMenu.LogError("ファイルロードに失敗 > " + setting_req.name);
			// On a failed load the coroutine yields forever, so m_Loaded never becomes true and a
			// caller waiting on it never continues.
			for (; ; ) yield return null;
		}
		
		// Decodes on a worker job when the thread manager exists, and otherwise on the calling
		// thread.
		if (sysThreadManager.HasInstance()) {
			sysThreadManager.Job job = sysThreadManager.instance.AddJob("gimmick_settings_decode", Thread_DecodeSetting, threadObject);
			if (job != null) {
				while (!job.isEnd) {
					yield return null;
				}
				if (!string.IsNullOrEmpty(job.error)) {
					appDebugMenu.LogError("gimmick settings param error > " + job.error);
					for (; ; ) yield return null;
				}
			}
		} else {
			string error = DecodeSetting((IList)threadObject.obj);
			if (!string.IsNullOrEmpty(error)) {
				appDebugMenu.LogError("gimmick settings error > " + error);
				for (; ; ) yield return null;
			}
		}
		// Drops the raw text so it can be collected before the larger parameter file is parsed.
		threadObject.text = null;
		if (appPlayerPrefs.GetSafeMode()) {
			System.GC.Collect();
		}
		
		//json作成.
		threadObject.text = param_req.GetText();
		if (!string.IsNullOrEmpty(threadObject.text)) {
			
			// The same threadObject is reused; its obj is replaced by the parameter list.
			sysThreadManager.Job job = MiniJSONUtil.DecodeThread(threadObject);
			if (job != null) {
				while (!job.isEnd) {
					yield return null;
				}
			}
		} else {
			appDebugMenu.LogError("ファイルロードに失敗 > " + param_req.name);
			for (; ; ) yield return null;
		}
		
		if (sysThreadManager.HasInstance()) {
			sysThreadManager.Job job = sysThreadManager.instance.AddJob("gimmicks_decode", Thread_DecodeParam, threadObject);
			if (job != null) {
				while (!job.isEnd) {
					yield return null;
				}
				if (!string.IsNullOrEmpty(job.error)) {
					appDebugMenu.LogError("gimmick params error > " + job.error);
					for (; ; ) yield return null;
				}
			}
		} else {
			// DecodeParam updates entries created by DecodeSetting and creates any that are still
			// missing.
			string error = DecodeParam((IList)threadObject.obj);
			if (!string.IsNullOrEmpty(error)) {
				appDebugMenu.LogError("gimmick params error > " + error);
				for (; ; ) yield return null;
			}
		}
		threadObject.text = null;
		if (appPlayerPrefs.GetSafeMode()) {
			System.GC.Collect();
		}
		
		// Asset requests are released only after both decodes have succeeded.
		param_req.Unload();
		setting_req.Unload();
		
		m_Loaded = true;
		appDebugMenu.Log("gimmick param > loaded");
	}
	//--------------------------------------------------------------
	public static int GetDataNum()
	{
		if (m_Datas != null) {
			return m_Datas.Count;
		}
		return 0;
	}
	//--------------------------------------------------------------
	public static Data GetData(long gimmickId)
	{
		Data data = null;
		// The numeric id is turned into a string, the same key format the decode passes use.
		if(m_Datas.TryGetValue(gimmickId.ToString(), out data)) {
			return data;
		}
		return null;
	}
	public static Data GetData(string gimmickId)
	{
		Data data = null;
		if(m_Datas.TryGetValue(gimmickId, out data)) {
			return data;
		}
		return null;
	}
	public static Data[] GetDatas()
	{
		return m_Datas.Values.ToArray();
	}
	public static string[] GetIds()
	{
		return m_Datas.Values.Select(m_funcName_id).ToArray();
	}
	public static string[] GetNames()
	{
		return m_Datas.Values.Select(m_funcName_name).ToArray();
	}
	
	public static string[] GetIdsEx()
	{
		// Ids that parse as numbers are replaced by their category path; any others are left as
		// they are.
		string[] ids = GetIds();
		
		for (int i = 0; i < ids.Length; i++) {
			long n = 0;
			if (long.TryParse(ids[i], out n)) {
				ids[i] = GetPathFromId(n, null);
			}
		}
		return ids;
	}
	public static string[] GetNamesEx()
	{
		string[] ids = GetIds();
		// Both arrays enumerate the same unchanged dictionary, so index i refers to the same entry
		// in each.
		string[] names = GetNames();
		
		for (int i = 0; i < ids.Length; i++) {
			long n = 0;
			if (long.TryParse(ids[i], out n)) {
				ids[i] = GetPathFromId(n, names[i]);
			}
		}
		return ids;
	}
	
	public static string GetPathFromId(long n, string name)
	{
		// Digit fields of the id. Example n=12345678: character_type=(2345678)/1000000=2,
		// elem_type=8, enemy_type=(78-8)/10=7, enemy_lv=(345678-70-8)/100=3456.
		long character_type = (n % 10000000 / 1000000);
		long elem_type  = n % 10;
		long enemy_type = (n % 100 - elem_type) / 10;
		long enemy_lv = (n % 1000000 - (enemy_type * 10) - elem_type) / 100;
		
		string path = string.Empty;
		// Thresholds are checked from the highest down, so 9000 and above takes the first label,
		// 8000 to 8999 the second, and the rest the third.
		if (enemy_lv >= 9000) {
			path += "デバッグ用";
		}
		else if (enemy_lv >= 8000) {
			path += "その他";
		}
		else {
			path += "正規ギミック";
		}
		
		if (character_type == 1) {
			path += "/壁系";
		}
		else if (character_type == 2) {
			path += "/壁以外";
		}
		else {
			path += "/未分類";
		}
		
		// Digits 1 to 5 map to their own labels; 0 and 6 to 9 share the last label.
		if (elem_type == 1) {
			path += "/火";
		}
		else if (elem_type == 2) {
			path += "/水";
		}
		else if (elem_type == 3) {
			path += "/木";
		}
		else if (elem_type == 4) {
			path += "/光";
		}
		else if (elem_type == 5) {
			path += "/闇";
		}
		else {
			path += "/無";
		}
		// The last segment is the given name, or the number when the name is null or empty.
		path += "/" + (string.IsNullOrEmpty(name) ? n.ToString() : name);
		return path;
	}
	public static string GetPathFromId(string str)
	{
		long n = 0;
		if(long.TryParse(str, out n)) {
			return GetPathFromId(n, null);
		}
		// A non-numeric string gives an empty path rather than a category.
		return string.Empty;
	}
	public static long GetIdFromPath(string path)
	{
		// Only the last segment counts: "a/b/12345678" gives 12345678, and a path ending in a name
		// gives 0.
		string str = Path.GetFileNameWithoutExtension(path);
		long n = 0;
		if(long.TryParse(str, out n)) {
			return n;
		}
		return 0;
	}
	
	//--------------------------------------------------------------
	// ギミック基本設定を別スレッドでデコードする.
	private static void Thread_DecodeSetting(sysThreadManager.Job job)
	{
		MiniJSONUtil.ThreadObject threadObject = job.work as MiniJSONUtil.ThreadObject;
		if (threadObject == null) return;
		
		// The error string is handed back through the job, and Load reads it after the job ends.
		job.error = DecodeSetting((IList)threadObject.obj);
		if (!string.IsNullOrEmpty(job.error)) return;
	}
	
	//--------------------------------------------------------------
	//ギミックのステータスを別スレッドでデコードする.
	private static void Thread_DecodeParam(sysThreadManager.Job job)
	{
		MiniJSONUtil.ThreadObject threadObject = job.work as MiniJSONUtil.ThreadObject;
		if (threadObject == null) return;
		
		job.error = DecodeParam((IList)threadObject.obj);
		if (!string.IsNullOrEmpty(job.error)) return;
	}

	//ギミック基本設定のデコード
	public static string DecodeSetting(IList json)
	{
		// A null or empty list counts as failure; a null return means success.
		if (json == null || json.Count == 0) {
			return "decode setting error!";
		}
		
		for (int i = 0; i < json.Count; i++) {
			// A hard cast, so an element that is not a dictionary throws.
			IDictionary dic = (IDictionary)json[i];
			if (dic == null || dic.Count == 0) {
				continue;
			}

			long gm_Id = MiniJSONUtil.GetSafeLong(dic, "id");
			string key = (gm_Id).ToString();
			// A duplicate id reuses and redecodes the existing entry instead of adding another.
			Data data = GetData(key);
			if (data == null) {
				// The new entry's index is the dictionary size at the moment it is created.
				data = new Data(m_Datas.Count, key);
				m_Datas.Add(key, data);
			}

			// A failed decode removes the entry, including one created by an earlier row with the
			// same id.
			if (!data.DecodeSetting(dic)){
				m_Datas.Remove(key);
			}
		}
		
		return null;
	}

	//ギミックステータスのデコード.
	public static string DecodeParam(IList json)
	{
		if (json == null || json.Count == 0) {
			return "decode param error!";
		}
		
		for (int i = 0; i < json.Count; i++) {
			IDictionary dic = (IDictionary)json[i];
			if (dic == null || dic.Count == 0) {
				continue;
			}
			long gm_Id = MiniJSONUtil.GetSafeLong(dic, "id");
			string key = (gm_Id).ToString();
			// Entries created by DecodeSetting are found here and filled in with their level
			// tables.
			Data data = GetData(key);
			if (data == null) {
				data = new Data(m_Datas.Count, key);
				m_Datas.Add(key, data);
			}
			// When this fails, the entry is removed even though its settings had decoded, so it
			// disappears from every lookup.
			if (!data.Decode(dic)){
				m_Datas.Remove(key);
			}
		}
		
		return null;
	}
}
