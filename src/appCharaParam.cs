/*
 * Loads character master data from two JSON text assets into one static dictionary of Data objects
 * keyed by the character id as a decimal string, and serves lookups over it. Load fetches both
 * assets, decodes the settings list and then the param list (on a worker job when a thread manager
 * exists, inline otherwise), and sets the loaded flag only when both passes succeed. Both passes
 * go through the same get-or-create step, so a character's settings and params end up on one Data.
 * Param objects per level forward their shared fields back to their owning Data, and the nested
 * classes are read-only views over sub-objects of each JSON entry.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

//////////////////////////////////////////////////////////////////////////////
//////////////////////////////////////////////////////////////////////////////

public static class appCharaParam
{
	/// <summary>データが無い時の代替キャラID.</summary>
	public static class Id
	{
		public const long NONE = 11102101;
		public const long ENEMY_NONE = 11102101;
	}

	/// <summary>
	/// Holds one character's decoded fields; DecodeSetting and Decode fill different parts of it
	/// from separate JSON entries with the same id.
	/// </summary>
	public class Data : appObjectData
	{
		protected appChara.CharaType		m_CharaType;

		protected appCommonParam.JobType	m_JobType;
		protected appCommonParam.SexType	m_SexType;

		/// <summary>
		/// Starts as USER, but the constructor always overwrites it with the category of the JSON
		/// entry that first created this object.
		/// </summary>
		protected appCommonParam.CharaCategory	m_Category = appCommonParam.CharaCategory.USER;
		protected float						m_Critical = 0;

		protected float						m_JumpAtkSec = 0;
		protected long						m_KobunId;

		/// <summary>
		/// The same 50 is the fallback in Decode, so a "base" block without "angMax" leaves the
		/// value unchanged.
		/// </summary>
		protected float						m_AngerMax = 50F;
		
		/// <summary>
		/// Stays null (not empty) when the settings entry has no "ui" list, which is why
		/// GetUiParams(string) checks for null.
		/// </summary>
		protected UiParam[]					m_Ui = null;

		/// <summary>
		/// Stays null when the entry has no non-empty "bomb" object; callers of GetBombParam must
		/// expect null.
		/// </summary>
		protected BombParam					m_Bomb;
		/// <summary>
		/// Starts as empty arrays so GetEvolves and GetMutates return no entries, not null, when
		/// the JSON has no such list.
		/// </summary>
		private EvolveParam[]				m_Evolves = new EvolveParam[0];
		private MutateParam[]				m_Mutates = new MutateParam[0];

		//////////////////////////////////////////////////////////////////////

		public Data(appCommonParam.CharaCategory category, appChara.CharaType charaType, int index, string key) : base(index, key)
		{
			m_Category = category;
			m_CharaType = charaType;
		}

		public appCommonParam.CharaCategory GetCategory()
		{
			return m_Category;
		}

		public appChara.CharaType GetCharaType()
		{
			return m_CharaType;
		}

		public appCommonParam.JobType GetJobType()
		{
			return m_JobType;
		}

		public appCommonParam.SexType GetSexType()
		{
			return m_SexType;
		}

		public float GetCritical()
		{
			return m_Critical;
		}

		public float GetJumpAtkSec()
		{
			return m_JumpAtkSec;
		}

		public float GetAngerMax()
		{
			return m_AngerMax;
		}

		public string GetKobunId()
		{
			return m_KobunId.ToString();
		}

		//////////////////////////////////////////////////////////////////////

		/// <summary>
		/// メッセージパラメータの取得.
		/// </summary>
		public appMessageParam.MessageArray GetMessageArray()
		{
			return appMessageParam.GetMessageArray(appMessageParam.Category.CHARA, this.GetId());
		}

		/// <summary>
		/// メッセージセットの取得.
		/// </summary>
		public appMessageParam.MessageSet GetMessageSet(string setName)
		{
			return appMessageParam.GetMessageSet(appMessageParam.Category.CHARA, this.GetId(), setName);
		}

		/// <summary>
		/// キャラ名を取得.
		/// </summary>
		public override string GetName()
		{
			// The name falls back to the id string both when there is no message array and when
			// its "base"/"name" entry is null or empty, so the result always has text once an id
			// exists.
			appMessageParam.MessageArray ma = this.GetMessageArray();
			if (ma != null) {
				string display = ma.GetString("base", "name");
				return string.IsNullOrEmpty(display) ? this.GetId() : display;
			}

			return this.GetId();
		}

		/// <summary>
		/// キャラ説明を取得.
		/// </summary>
		public override string GetDesc()
		{
			appMessageParam.MessageArray ma = this.GetMessageArray();
			if (ma != null) {
				// Unlike GetName, there is no id fallback here: a missing description comes back
				// as whatever GetString gives, and a missing message array gives an empty string.
				return ma.GetString("base", "desc");
			}

			return string.Empty;
		}

		//////////////////////////////////////////////////////////////////////

		protected override appObjectData.ParamBase CreateParam(IDictionary json)
		{
			// These factory overrides make the base class build this file's Param type, so
			// GetParam's "as Param" cast succeeds for params built through them.
			return new Param(this, json);
		}
		protected override appObjectData.ParamBase CreateParam(int lv, IDictionary json)
		{
			return new Param(this, lv, json);
		}
		protected override appObjectData.ParamBase CreateParam(int lv, appObjectData.ParamBase start, appObjectData.ParamBase end)
		{
			return new Param(this, lv, start, end);
		}

		public override long GetExp(int level)
		{
			// The exp table is keyed by rarity and level. Where no entry exists, long.MaxValue is
			// returned, so any exp total compared against it counts as not yet reaching that
			// level.
			appExpParam.Exp exp = appExpParam.GetExp(m_Rarity, level);
			if (exp != null) {
				return exp.GetExp();
			}
			
			return long.MaxValue;
		}
		
		public override int GetLv(long exp)
		{
			return appExpParam.GetLv(m_Rarity, exp);
		}

		public int GetRarityLvMax()
		{
			return appExpParam.GetMaxLevel(this.m_Rarity);
		}

		public new Param GetParam(int lv)
		{
			// Returns null when the base class has no param for this level or holds one of another
			// type.
			return GetParamBase(lv) as Param;
		}

		public UiParam[] GetUiParams()
		{
			return m_Ui;
		}

		public UiParam GetUiParams(string name)
		{
			if(m_Ui == null){
				return null;
			}
			if(string.IsNullOrEmpty(name)){
				return null;
			}
			// Matches by the hash that UiParam.Decode stored from its name, not by comparing the
			// strings themselves. The first element with an equal hash wins, and null or empty
			// names return null without scanning.
			int hash = name.GetHashCode();
			foreach(UiParam u in m_Ui){
				if(u.GetNameHash() == hash){
					return u;
				}
			}
			return null;
		}

		public BombParam GetBombParam()
		{
			return m_Bomb;
		}

		public EvolveParam[] GetEvolves()
		{
			return m_Evolves;
		}

		public MutateParam[] GetMutates()
		{
			return m_Mutates;
		}

		//////////////////////////////////////////////////////////////////////

		/// <summary>
		/// デコード.
		/// </summary>
		public override bool Decode(IDictionary json)
		{
			// Only runs after the base class accepts the entry; on false the static DecodeParam
			// drops the whole character from the dictionary.
			if (!base.Decode(json)) {
				return false;
			}

			IDictionary obj = null;
			IList ary = null;

			obj = MiniJSONUtil.GetSafeDictionary(json, "base");
			// Each section is applied only when present and non-empty. Absent sections keep the
			// field initializers, or the values from an earlier Decode of the same object.
			if (obj != null && obj.Count > 0) {
				m_JobType = (appCommonParam.JobType)MiniJSONUtil.GetSafeInt(obj, "job", 0);
				m_SexType = (appCommonParam.SexType)MiniJSONUtil.GetSafeInt(obj, "sex", 0);
				m_Critical = MiniJSONUtil.GetSafeFloat(obj, "crt", 0F);
				m_JumpAtkSec = MiniJSONUtil.GetSafeFloat(obj, "jmp", 0F);
				m_AngerMax = MiniJSONUtil.GetSafeFloat(obj, "angMax", 50F);
			}

			obj = MiniJSONUtil.GetSafeDictionary(json, "bomb");
			if (obj != null && obj.Count > 0) {
				m_Bomb = new BombParam(obj);
			}

			ary = MiniJSONUtil.GetSafeList(json, "evolutions");
			if (ary != null && ary.Count > 0) {
				List<EvolveParam> list = new List<EvolveParam>();
				for (int i = 0; i < ary.Count; i++) {
					// Every list element is cast to IDictionary, so a non-object element throws
					// instead of being skipped.
					list.Add(new EvolveParam((IDictionary)ary[i]));
				}
				m_Evolves = list.ToArray();
			}

			ary = MiniJSONUtil.GetSafeList(json, "mutations");
			if (ary != null && ary.Count > 0) {
				List<MutateParam> list = new List<MutateParam>();
				for (int i = 0; i < ary.Count; i++) {
					list.Add(new MutateParam((IDictionary)ary[i]));
				}
				m_Mutates = list.ToArray();
			}

			return true;
		}

		/// <summary>
		/// デコード.
		/// </summary>
		public override bool DecodeSetting(IDictionary json)
		{
			if (!base.DecodeSetting(json)) {
				return false;
			}

			// Settings only add UI entries here. A later call with a "ui" list replaces the whole
			// array, and one without it keeps the old array.
			IList ary = MiniJSONUtil.GetSafeList(json, "ui");
			if (ary != null && ary.Count > 0) {
				List<UiParam> list = new List<UiParam>();
				for (int i = 0; i < ary.Count; i++) {
					list.Add(new UiParam((IDictionary)ary[i]));
				}
				m_Ui = list.ToArray();
			}

			return true;
		}

		//////////////////////////////////////////////////////////////////////
		
		public class Param : appObjectData.ParamBase
		{
			/// <summary>
			/// Null when the root passed to a constructor is not a Data; every getter below then
			/// throws NullReferenceException.
			/// </summary>
			protected Data m_Data;

			public Param(appObjectData root) : base(root)
			{
				m_Data = root as Data;
			}

			public Param(appObjectData root, IDictionary json) : base(root, json)
			{
				m_Data = root as Data;
			}

			public Param(appObjectData root, int lv, IDictionary json) : base(root, lv, json)
			{
				m_Data = root as Data;
			}

			public Param(appObjectData root, int lv, appObjectData.ParamBase start, appObjectData.ParamBase end) : base(root, lv, start, end)
			{
				m_Data = root as Data;
			}

			/// <summary>
			/// These getters read live from the owning Data, so every level's Param reports the
			/// same job, sex, critical, jump and anger values.
			/// </summary>
			public appCommonParam.JobType GetJobType()
			{
				return m_Data.GetJobType();
			}

			public appCommonParam.SexType GetSexType()
			{
				return m_Data.GetSexType();
			}

			public float GetCritical()
			{
				return m_Data.GetCritical();
			}
			
			public float GetJumpAtkSec()
			{
				return m_Data.GetJumpAtkSec();
			}

			public float GetAngerMax()
			{
				return m_Data.GetAngerMax();
			}
		}

		public class UiParam
		{
			private string m_Name = string.Empty;
			/// <summary>
			/// Holds -1 until Decode runs, which the constructor always does, so lookups see the
			/// hash of the decoded name.
			/// </summary>
			private int m_Hash = -1;
			private string m_AtlasName = string.Empty;

			public UiParam(IDictionary json)
			{
				this.Decode(json);
			}

			public void Decode(IDictionary json)
			{
				m_Name = MiniJSONUtil.GetSafeString(json, "name");
				// Calls GetHashCode on the decoded name, so GetSafeString must return a non-null
				// string here or construction throws.
				m_Hash = m_Name.GetHashCode();
				
				m_AtlasName = MiniJSONUtil.GetSafeString(json, "atlas");
			}

			public override string ToString()
			{
				return m_Name + "[ " + m_AtlasName + " ]";
			}

			public string GetName()
			{
				return m_Name;
			}
			
			public int GetNameHash()
			{
				return m_Hash;
			}

			public string GetAtlasName()
			{
				return m_AtlasName;
			}
		}

		public class BombParam
		{
			/// <summary>
			/// These initial values are replaced as soon as the constructor calls Decode. For keys
			/// missing from the JSON, the stored values are whatever the GetSafe helpers return
			/// without a default argument.
			/// </summary>
			private int m_BufId = -1;
			private long m_ProjId = -1;
			private string m_DispEffect = string.Empty;
			private float m_DamageRate = 1.0F;
			
			public BombParam(IDictionary json)
			{
				this.Decode(json);
			}
			
			public void Decode(IDictionary json)
			{
				m_BufId = MiniJSONUtil.GetSafeInt(json, "buf");
				m_ProjId = MiniJSONUtil.GetSafeLong(json, "proj");
				m_DispEffect = MiniJSONUtil.GetSafeString(json, "disp");
				// Unlike the "base" block in Data.Decode, no explicit fallback is passed, so a
				// missing "rate" does not keep the 1.0 initializer.
				m_DamageRate = MiniJSONUtil.GetSafeFloat(json, "rate");
			}
			
			public override string ToString()
			{
				return "Buf : " + m_BufId + 
					" Proj : " + m_ProjId +
						" Disp : " + m_DispEffect +
						" Damage : " + m_DamageRate;
			}
		
			public int GetBufId()
			{
				return m_BufId;
			}
			
			public long GetProjId()
			{
				return m_ProjId;
			}

			public string GetDispEffect()
			{
				return m_DispEffect;
			}

			public float GetDamageRate()
			{
				return m_DamageRate;
			}
		}

		public class EvolveParam
		{
			private int m_CharaId;
			private int m_PatternId;
			private int m_Coin;
			private Material[] m_Materials = new Material[0];

			public EvolveParam(IDictionary json)
			{
				this.Decode(json);
			}

			public void Decode(IDictionary json)
			{
				m_CharaId = MiniJSONUtil.GetSafeInt(json, "char_id");
				m_PatternId = MiniJSONUtil.GetSafeInt(json, "pattern_id");
				m_Coin = MiniJSONUtil.GetSafeInt(json, "coin");

				// Each material pairs an item id with a count; without a non-empty "materials"
				// list the array stays empty, never null.
				IList list = MiniJSONUtil.GetSafeList(json, "materials");
				if (list != null && list.Count > 0) {
					List<EvolveParam.Material> materials = new List<EvolveParam.Material>();
					for (int i = 0; i < list.Count; i++) {
						IDictionary item = (IDictionary)list[i];
						int ItemId = MiniJSONUtil.GetSafeInt(item, "item_id");
						int Cnt = MiniJSONUtil.GetSafeInt(item, "cnt");
						materials.Add(new EvolveParam.Material(ItemId, Cnt));
					}
					m_Materials = materials.ToArray();
				}
			}

			public int CharaId {
				get { return m_CharaId; }
			}

			public int PatternId {
				get { return m_PatternId; }
			}

			public int Coin {
				get { return m_Coin; }
			}

			public EvolveParam.Material[] Materials {
				get { return m_Materials; }
			}

			public class Material
			{
				private int m_ItemId;
				private int m_Count;

				public Material(int itemId, int cnt)
				{
					m_ItemId = itemId;
					m_Count = cnt;
				}

				public int ItemId {
					get { return m_ItemId; }
				}

				public int Count {
					get { return m_Count; }
				}
			}
		}

		public class MutateParam
		{
			private int m_CharaId;
			private int m_PatternId;
			private int m_Coin;
			private CharMaterial[] m_CharMaterials = new CharMaterial[0];
			private ItemMaterial[] m_ItemMaterials = new ItemMaterial[0];

			public MutateParam(IDictionary json)
			{
				this.Decode(json);
			}

			private void Decode(IDictionary json)
			{
				m_CharaId = MiniJSONUtil.GetSafeInt(json, "char_id");
				m_PatternId = MiniJSONUtil.GetSafeInt(json, "pattern_id");
				m_Coin = MiniJSONUtil.GetSafeInt(json, "coin");

				IList list = null;
				// Character materials come from "materials" and item materials from
				// "material_items". For character materials the "cnt" value is stored as Luck.
				list = MiniJSONUtil.GetSafeList(json, "materials");
				if (list != null && list.Count > 0) {
					List<CharMaterial> materials = new List<CharMaterial>();
					for (int i = 0; i < list.Count; i++) {
						IDictionary item = (IDictionary)list[i];
						int charaId = MiniJSONUtil.GetSafeInt(item, "char_id");
						int luck = MiniJSONUtil.GetSafeInt(item, "cnt");
						materials.Add(new CharMaterial(charaId, luck));
					}
					m_CharMaterials = materials.ToArray();
				}

				list = MiniJSONUtil.GetSafeList(json, "material_items");
				if (list != null && list.Count > 0) {
					List<ItemMaterial> materials = new List<ItemMaterial>();
					for (int i = 0; i < list.Count; i++) {
						IDictionary item = (IDictionary)list[i];
						int id = MiniJSONUtil.GetSafeInt(item, "item_id");
						int cnt = MiniJSONUtil.GetSafeInt(item, "cnt");
						materials.Add(new ItemMaterial(id, cnt));
					}
					m_ItemMaterials = materials.ToArray();
				}
			}

			public int CharaId {
				get { return m_CharaId; }
			}

			public int PatternId {
				get { return m_PatternId; }
			}

			public int Coin {
				get { return m_Coin; }
			}

			public CharMaterial[] CharMaterials {
				get { return m_CharMaterials; }
			}

			public ItemMaterial[] ItemMaterials {
				get { return m_ItemMaterials; }
			}

			public class CharMaterial
			{
				private int m_CharaId;
				private int m_Luck;

				public CharMaterial(int charaId, int luck)
				{
					this.m_CharaId = charaId;
					this.m_Luck = luck;
				}

				public int CharaId {
					get { return m_CharaId; }
				}

				public int Luck {
					get { return m_Luck; }
				}
			}

			public class ItemMaterial
			{
				private int m_ItemId;
				private int m_Count;

				public ItemMaterial(int itemId, int count)
				{
					m_ItemId = itemId;
					m_Count = count;
				}

				public int ItemId {
					get { return m_ItemId; }
				}

				public int Count {
					get { return m_Count; }
				}
			}
		}
	}
	
	//////////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////////////
	
	public static bool isLoaded
	{
		get{
			return m_Loaded;
		}
	}
	
	public static bool isValid
	{
		get{
			// True once at least one character has been decoded, whether or not Load has finished.
			return m_Datas.Count > 0;
		}
	}

	public static Dictionary<string, Data> datas
	{
		get{
			return m_Datas;
		}
	}
	
	public static bool loaded
	{
		// Write-only; lets other code set the flag that isLoaded reports without running Load.
		set{
			m_Loaded = value;
		}
	}

	//////////////////////////////////////////////////////////////////////

	// リソース解放.
	public static void Clear()
	{
		m_Loaded = false;
		m_Datas.Clear();

		if(appPlayerPrefs.GetSafeMode()){
			System.GC.Collect();
		}
	}
	
	//////////////////////////////////////////////////////////////////////

	//初期化.
	public static void Initialize()
	{
		m_Loaded = false;
		m_Datas.Clear();
		
		if(appPlayerPrefs.GetSafeMode()){
			System.GC.Collect();
		}
	}

	//////////////////////////////////////////////////////////////////////

	public static IEnumerator Load()
	{
		// Both requests start before either is awaited, so the two assets load at the same time;
		// the loop waits until neither is busy.
		sysAssetLoader.RequestInfo param_req = appAsset.loader.Load("params/charas", null);
		sysAssetLoader.RequestInfo setting_req = appAsset.loader.LoadPack("pack_settings", "chara_settings.txt", null);

		while (param_req.isBusy || setting_req.isBusy) {
			yield return null;
		}

		MiniJSONUtil.ThreadObject td = new MiniJSONUtil.ThreadObject();
		// One ThreadObject is reused for both passes. After DecodeThread finishes, td.obj is read
		// as the parsed top-level list.
		td.text = setting_req.GetText();
		if (!string.IsNullOrEmpty(td.text)) {
			sysThreadManager.Job job = MiniJSONUtil.DecodeThread(td);
			if (job != null) {
				while (!job.isEnd) {
					yield return null;
				}
			}
		} else {
			// On a missing asset or any decode error the coroutine logs and then yields forever,
			// so it never reaches the end and isLoaded stays false.
			appDebugMenu.LogError("ファイルロードに失敗 > " + setting_req.name);
			while (true) {
				yield return null;
			}
		}

		if (sysThreadManager.HasInstance()) {
			// Settings are decoded before params. Whichever pass first meets an id creates its
			// Data, fixing that entry's category and index.
			sysThreadManager.Job job = sysMonoSingleton<sysThreadManager>.instance.AddJob("chara_settings_decode", Thread_DecodeSetting, td);
			if (job != null) {
				while (!job.isEnd) {
					yield return null;
				}
				if (!string.IsNullOrEmpty(job.error)) {
					appDebugMenu.LogError("chara settings param error > " + job.error);
					while (true) {
						yield return null;
					}
				}
			}
		} else {
			// Without a thread manager the same decode runs inline on the coroutine, blocking that
			// frame until it returns.
			string error = appCharaParam.DecodeSetting((IList)td.obj);
			if (!string.IsNullOrEmpty(error)) {
				appDebugMenu.LogError("chara settings error > " + error);
				while (true) {
					yield return null;
				}
			}
		}
		// Clearing the text after each pass releases the large JSON string before the next one is
		// read.
		td.text = null;
		
		if (appPlayerPrefs.GetSafeMode()) {
			System.GC.Collect();
		}

		td.text = param_req.GetText();
		if (!string.IsNullOrEmpty(td.text)) {
			sysThreadManager.Job job = MiniJSONUtil.DecodeThread(td);
			if (job != null) {
				while (!job.isEnd) {
					yield return null;
				}
			}
		} else {
			appDebugMenu.LogError("ファイルロードに失敗 > " + param_req.name);
			while (true) {
				yield return null;
			}
		}

		if (sysThreadManager.HasInstance()) {
			sysThreadManager.Job job = sysMonoSingleton<sysThreadManager>.instance.AddJob("charas_decode", Thread_DecodeParam, td);
			if (job != null) {
				while (!job.isEnd) {
					yield return null;
				}
				if (!string.IsNullOrEmpty(job.error)) {
					appDebugMenu.LogError("chara params error > " + job.error);
					while (true) {
						yield return null;
					}
				}
			}
		} else {
			string error = appCharaParam.DecodeParam((IList)td.obj);
			if (!string.IsNullOrEmpty(error)) {
				appDebugMenu.LogError("chara params error > " + error);
				while (true) {
					yield return null;
				}
			}
		}
		td.text = null;

		if (appPlayerPrefs.GetSafeMode()) {
			System.GC.Collect();
		}

		// Assets are unloaded and the flag set only after both passes succeed.
		param_req.Unload();
		setting_req.Unload();
		m_Loaded = true;
		appDebugMenu.Log("chara param > loaded");
	}

	public static int GetDataNum()
	{
		if (m_Datas != null) {
			return m_Datas.Count;
		}
		
		return 0;
	}
	
	public static Data GetData(int charaId)
	{
		Data data = null;
		
		// The int and long overloads format the id with ToString, matching the keys built in
		// DecodeSetting/DecodeParam from a long id.
		if(m_Datas.TryGetValue(charaId.ToString(), out data)){
			return data;
		}
		
		return null;
	}
	
	public static Data GetData(long charaId)
	{
		Data data = null;
		
		if(m_Datas.TryGetValue(charaId.ToString(), out data)){
			return data;
		}
		
		return null;
	}
	
	public static Data GetData(string charaId)
	{
		Data data = null;
		
		// A null id makes Dictionary.TryGetValue throw ArgumentNullException instead of returning
		// null.
		if(m_Datas.TryGetValue(charaId, out data)){
			return data;
		}
		
		return null;
	}
	
	public static Data[] GetDatas()
	{
		return m_Datas.Values.ToArray();
	}
	
	public static Data[] GetDatas(appCommonParam.CharaCategory category)
	{
		// The category overloads filter on the category stored at creation, so a character's
		// category comes from whichever pass created it.
		return m_Datas.Values.Where(prop => prop.GetCategory() == category).ToArray();
	}

	public static string[] GetIds()
	{
		return m_Datas.Values.Select(p => p.GetId()).ToArray();
	}
	public static string[] GetIds(appCommonParam.CharaCategory category)
	{
		return m_Datas.Values.Where(prop => prop.GetCategory() == category).Select(p => p.GetId()).ToArray();
	}

	public static long[] GetIdNums()
	{
		return m_Datas.Values.Select(p => p.GetIdToLong()).ToArray();
	}
	public static long[] GetIdNums(appCommonParam.CharaCategory category)
	{
		return m_Datas.Values.Where(prop => prop.GetCategory() == category).Select(p => p.GetIdToLong()).ToArray();
	}
	
	public static string[] GetNames()
	{
		return m_Datas.Values.Select(p => p.GetName()).ToArray();
	}

	public static string[] GetIdsEx()
	{
		// Numeric ids become category paths with the id as the leaf; an id that does not parse as
		// a long is left unchanged.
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
		// Pairs ids and names by index. This works because GetIds and GetNames both enumerate the
		// same unchanged dictionary, so they yield values in the same order.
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
		string path = string.Empty;
		
		// The id is split into decimal digits. For n = 21234567: id_separate = 1234567 / 1000000 =
		// 1, id_element = 7, id_job = (67 - 7) / 10 = 6, and id_type = (234567 - 60 - 7) / 100 =
		// 2345.
		long id_separate = n % 10000000 / 1000000;
		long id_element = n % 10;
		long id_job = (n % 100 - id_element) / 10;
		long id_type = (n % 1000000 - id_job * 10 - id_element) / 100;

		// id_type is checked from the highest threshold down, so 9000 and above takes the first
		// label, 8000–8999 the second, and everything lower (2345 in the example) the third.
		if (id_type >= 9000) {
			path += "デバッグ用";
		} else if (id_type >= 8000) {
			path += "その他";
		} else {
			path += "正規キャラ";
		}
		
		if (id_separate == 1) {
			path += "/味方";
		} else if (id_separate == 2) {
			path += "/敵";
		} else if (id_separate == 3) {
			path += "/ボス";
		} else if (id_separate == 4) {
			path += "/子分";
		} else {
			path += "/未分類";
		}

		if (id_element == 1) {
			path += "/火";
		} else if (id_element == 2) {
			path += "/水";
		} else if (id_element == 3) {
			path += "/木";
		} else if (id_element == 4) {
			path += "/光";
		} else if (id_element == 5) {
			path += "/闇";
		} else {
			path += "/無";
		}

		// The leaf is the given name, or the numeric id when the name is null or empty.
		path = path + "/" + (string.IsNullOrEmpty(name) ? n.ToString() : name);

		return path;
	}

	public static string GetPathFromId(string str)
	{
		long n = 0;
		if (long.TryParse(str, out n)) {
			return appCharaParam.GetPathFromId(n, null);
		}
		// Non-numeric input gives an empty string instead of a path.
		return string.Empty;
	}
	
	public static long GetIdFromPath(string path)
	{
		// Only the last path segment without its extension is parsed: "a/b/21234567.txt" gives
		// 21234567. A path built from GetNamesEx with a real name as leaf gives 0.
		string filename = Path.GetFileNameWithoutExtension(path);
		long n = 0;
		if (long.TryParse(filename, out n)) {
			return n;
		}
		return 0;
	}

	//////////////////////////////////////////////////////////////////////

	static void Thread_DecodeSetting(sysThreadManager.Job job)
	{
		// Runs on a worker. A work object of the wrong type returns with no error set, so the
		// waiting coroutine treats the job as successful.
		MiniJSONUtil.ThreadObject td = job.work as MiniJSONUtil.ThreadObject;
		if (td == null) {
			return;
		}

		job.error = appCharaParam.DecodeSetting((IList)td.obj);
		if (!string.IsNullOrEmpty(job.error)) {
			return;
		}
	}

	static void Thread_DecodeParam(sysThreadManager.Job job)
	{
		MiniJSONUtil.ThreadObject td = job.work as MiniJSONUtil.ThreadObject;
		if (td == null) {
			return;
		}

		job.error = appCharaParam.DecodeParam((IList)td.obj);
		if (!string.IsNullOrEmpty(job.error)) {
			return;
		}
	}

	public static string DecodeSetting(IList json)
	{
		// A null or empty list is the only case reported as an error. Bad individual entries are
		// skipped or removed, never reported.
		if (json == null || json.Count == 0) {
			return "decode setting error!";
		}

		for(int i = 0; i < json.Count; i++){
			IDictionary dic = (IDictionary)json[i];
			if(dic == null || dic.Count == 0){
				continue;
			}
			
			long id = MiniJSONUtil.GetSafeLong(dic, "id");
			string key = id.ToString();
			int type = MiniJSONUtil.GetSafeInt(dic, "category");
			
			Data data = GetData(key);
			if(data == null){
				// New entries always get CharaType.HERO and take the current dictionary size as
				// their index.
				data = new Data((appCommonParam.CharaCategory)type, appChara.CharaType.HERO, m_Datas.Count, key);
				m_Datas.Add(key, data);
			}
			
			// A failed settings decode removes the character, even if it existed before this pass.
			if(!data.DecodeSetting(dic)){
				m_Datas.Remove(key);
				continue;
			}
		}

		return null;
	}

	public static string DecodeParam(IList json)
	{
		if (json == null || json.Count == 0) {
			return "decode param error!";
		}

		for(int i = 0; i < json.Count; i++){
			IDictionary dic = (IDictionary)json[i];
			if(dic == null || dic.Count == 0){
				continue;
			}
			
			long id = MiniJSONUtil.GetSafeLong(dic, "id");
			string key = id.ToString();
			int type = MiniJSONUtil.GetSafeInt(dic, "category");
			
			Data data = GetData(key);
			if(data == null){
				// Creates the Data when no settings entry had this id, so characters can exist
				// with params only and a null UI list.
				data = new Data((appCommonParam.CharaCategory)type, appChara.CharaType.HERO, m_Datas.Count, key);
				m_Datas.Add(key, data);
			}
			
			// A failed param decode removes the whole character, including the UI settings added
			// by the earlier pass.
			if(!data.Decode(dic)){
				m_Datas.Remove(key);
				continue;
			}
		}

		return null;
	}

	//////////////////////////////////////////////////////////////////////
	
	static bool m_Loaded = false;
	/// <summary>
	/// Shared by every static member and by both decode passes, which may run on a worker thread
	/// while Load waits.
	/// </summary>
	static Dictionary<string, Data> m_Datas = new Dictionary<string, Data>();
}
