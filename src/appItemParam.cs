/*
 * Loads five JSON tables of item parameters and keeps each in a static dictionary keyed by the
 * decimal text of the entry's "id". The tables are quest item effects, quest items, buildup items,
 * evolution items and tickets. Load is a coroutine that requests all five assets at once, then
 * handles them one after another: a worker job parses the JSON text, and the matching Decode*Param
 * method turns each array element into a data object. Each data class reads a "base" object plus
 * optional sections, through a MiniJSON overload and a sysJson overload that use the same keys.
 * Lookups, id lists and display paths all read the shared dictionaries; Clear or Initialize
 * empties them, and Load refills them and then sets isLoaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Ionic.Zip;
using UnityEngine;

/// <summary>
/// アイテムパラメータデータ.
/// </summary>
public static class appItemParam
{
	//=========================================================================
	// 型の定義
	//=========================================================================
	//-------------------------------------------------------------------------
	/** クエストアイテムの効果タイプ. */
	public enum QuestEffectType : int
	{
		/// <summary>
		/// The effect's "type" integer is cast straight to this enum. Member order therefore fixes
		/// the numbers: NONE is 0 and each later member is one higher. Inserting or reordering
		/// members changes how existing data is read, and an integer outside the list is kept as
		/// is.
		/// </summary>
		NONE,
		RECOVER,		// 回復
		ANGER_REC,		// 怒り回復
		ZENNY,			// ゼニー増加率
		TREASURE,		// キモ増加率
		BUFFER,			// 敵の行動を遅らせる
		WEAPON_LV_SWORD,// 武器レベルアップ（斬）
		WEAPON_LV_AX,	// 武器レベルアップ（撃）
		WEAPON_LV_SPEAR,// 武器レベルアップ（突）
		WEAPON_LV_THROW,// 武器レベルアップ（飛）
		WEAPON_LV_MAGIC,// 武器レベルアップ（魔）
		WEAPON_LV_BOW,	// 武器レベルアップ（射）
		WEAPON_LV_CANNON,// 武器レベルアップ（砲）
		/// <summary>終端.</summary>
		MAX
	}

	/// <summary>アイテム種別(appNetworkElement.DataItem.item_type の値).</summary>
	public static class ItemType { public const int TICKET = (int)appCommonParam.ItemType.QUEST_TICKET; }

	/// <summary>クエストアイテム移動タイプ.</summary>
	public enum QuestMoveType : int
	{
		/// <summary>未設定.</summary>
		None = -1,
		/// <summary>止まったまま.</summary>
		Stay = 0,
		/// <summary>左右に移動.</summary>
		HorizontalMove,
		/// <summary>上下に移動.</summary>
		VerticalMove,
	}
	//-------------------------------------------------------------------------
	/// <summary>クエストアイテムの効果パラメータ.</summary>
	public class QuestEffectData : appParamData
	{
		/// <summary>
		/// Each field keeps its empty or zero default unless Decode finds a non-empty "base"
		/// object. m_Condition stays null unless a non-empty "buf" section exists, so callers of
		/// GetCondition must handle null.
		/// </summary>
		protected string				m_EffectName = string.Empty;
		protected Vector3				m_Offset = Vector3.zero;
		protected QuestEffectType		m_EffectType = QuestEffectType.NONE;
		protected float					m_FloatAmt = 0f;
		protected string				m_GainEffect = string.Empty;
		protected appConditionProcessor	m_Condition = null;
		public string			GetEffectName() { return m_EffectName; }
		public Vector3			GetOffset() { return m_Offset; }
		public QuestEffectType	GetEffectType() { return m_EffectType; }
		public float			GetFloatAmt() { return m_FloatAmt; }
		public string			GetGainEffect() { return m_GainEffect; }
		public appConditionProcessor GetCondition() { return m_Condition; }

		/// <summary>
		/// Repeats the field defaults; index and key go to appParamData, which supplies GetId.
		/// </summary>
		public QuestEffectData(int index, string key) : base(index, key)
		{
			m_EffectName = string.Empty;
			m_Offset = Vector3.zero;
			m_EffectType = QuestEffectType.NONE;
			m_FloatAmt = 0f;
			m_GainEffect = string.Empty;
			m_Condition = null;
		}
		//---------------------------------------------------------------------
		/// <summary>クエストアイテム効果パラメータデコード.</summary>
		public override bool Decode(IDictionary json)
		{
			// The base class decode runs first, and if it fails nothing here is read. A missing or
			// empty "base" leaves every default in place, yet the method still returns true.
			if (!base.Decode(json)) return false;
			IDictionary  data;

			{
				data = MiniJSONUtil.GetDictionary(json,"base");
				if (data != null && data.Count > 0) {
					m_EffectName = MiniJSONUtil.GetSafeString(data,"name",string.Empty);
					m_Offset = MiniJSONUtil.GetSafeVector3(data,"offset",Vector3.zero);
					// The cast has no range check, so a missing "type" gives 0, which is NONE, and
					// an unknown number stays as it is.
					m_EffectType = (QuestEffectType)MiniJSONUtil.GetSafeInt(data,"type",0);
					m_FloatAmt = MiniJSONUtil.GetSafeFloat(data,"amt",0f);
					m_GainEffect = MiniJSONUtil.GetSafeString(data,"gainEff",string.Empty);
				}
			}
			// Each "buf" element is cast to IDictionary and added to the condition processor in
			// list order. An element that is not a dictionary throws InvalidCastException.
			if (json.Contains("buf")) {
				IList buf_list = MiniJSONUtil.GetList(json, "buf");
				if (buf_list != null && buf_list.Count > 0) {
					m_Condition = new appConditionProcessor();
					for (int i = 0; i < buf_list.Count; ++i) {
						m_Condition.Add((IDictionary)buf_list[i]);
					}
				}
			}

			return true;
		}
		/// <summary>クエストアイテム効果パラメータデコード.</summary>
		public override bool Decode(sysJson json)
		{
			// Reads the same "base" keys as the MiniJSON overload through sysJson getters.
			if (!base.Decode(json)) return false;
			sysJson data = null;

			data = json.GetField("base");
			if (data != null && data.count > 0) {
				m_EffectName = data.GetFieldString("name",string.Empty);
				m_Offset = data.GetFieldVector3("offset",Vector3.zero);
				m_EffectType = (QuestEffectType)data.GetFieldInt("type",0);
				m_FloatAmt = data.GetFieldFloat("amt",0f);
				m_GainEffect = data.GetFieldString("gainEff",string.Empty);
			}
			// Unlike the MiniJSON overload, each value in the "buf" field's dict is passed to the
			// condition processor, and the keys are ignored.
			data = json.GetField("buf");
			if (data != null && data.count > 0) {
				m_Condition = new appConditionProcessor();
				foreach (var pair in data.dict) {
					m_Condition.Add(pair.Value);
				}
			}

			return true;
		}
	};
	//-------------------------------------------------------------------------
	/// <summary>クエストアイテムパラメータ.</summary>
	public class QuestData : appParamData
	{
		/// <summary>
		/// m_MoveType defaults to Stay. m_Effects stays null until a non-empty "change" section is
		/// decoded, so GetEffectDatas can return null; the indexer guards against that.
		/// </summary>
		private string      m_GetSe = string.Empty;
		private QuestMoveType m_MoveType = QuestMoveType.Stay;
		private float       m_MoveDist;
		private float       m_MoveTime;
		private EffectInfo[] m_Effects = null;
		/// <summary>クエストアイテム効果情報.</summary>
		public class EffectInfo
		{
		    /// <summary>変化先.</summary>
		    public string		changeDst = string.Empty;
		    /// <summary>秒数.</summary>
		    public float		changeTime;
			public EffectInfo() { }
			/// <summary>
			/// Returns false for a null or empty dictionary without touching the fields. Otherwise
			/// "dst" is read as a long and stored as its decimal text, so dst 1203 gives "1203" and
			/// a missing "dst" gives "0" rather than an empty string.
			/// </summary>
			public bool Decode(IDictionary json)
			{
				if (json == null || json.Count <= 0) return false;

				changeDst = MiniJSONUtil.GetSafeLong(json,"dst",0L).ToString();
				changeTime = MiniJSONUtil.GetSafeFloat(json,"time",0f);

				return true;
			}
			public bool Decode(sysJson json)
			{
				// Only null is rejected here, so an empty object still sets changeDst to "0" and
				// returns true, unlike the dictionary overload.
				if (json == null) return false;

				changeDst = json.GetFieldLong("dst",0L).ToString();
				changeTime = json.GetFieldFloat("time",0f);

				return true;
			}
		};
		public string GetSeId() { return m_GetSe; }
		public QuestMoveType GetMoveType() { return m_MoveType; }
		public float GetMoveDist() { return m_MoveDist; }
		public float GetMoveTime() { return m_MoveTime; }
		public EffectInfo[] GetEffectDatas() { return m_Effects; }
		/// <summary>
		/// Returns null instead of throwing when there are no effects or i is out of range. With
		/// two effects, this[0] and this[1] give entries, while this[2] and this[-1] give null.
		/// </summary>
		public EffectInfo this[int i] { get { return (m_Effects != null && 0 <= i && i < m_Effects.Length) ? m_Effects[i] : null; } }

		public QuestData(int index, string key) : base(index, key)
		{
			m_MoveType = QuestMoveType.Stay;
			m_Effects = null;
		}
		/// <summary>アイテムメッセージ取得.</summary>
		public appMessageParam.MessageArray GetMessageArray()
		{
			// Message text is looked up in the ITEM category by this item's id; GetName and
			// GetDesc both build on this call.
			return appMessageParam.GetMessageArray(appMessageParam.Category.ITEM, GetId());
		}
		/// <summary>アイテム名取得.</summary>
		public override string GetName()
		{
			// Falls back to GetId() when there is no message array or its "base"/"name" string is
			// null or empty.
			appMessageParam.MessageArray message_array = GetMessageArray();
			if (message_array != null) {
				string result = message_array.GetString("base", "name");
				return (!string.IsNullOrEmpty(result)) ? result : GetId();
			}
			return GetId();
		}
		/// <summary>アイテム説明取得.</summary>
		public override string GetDesc()
		{
			// Returns an empty string only when no message array exists; otherwise it passes on
			// whatever GetString returns, which may itself be empty.
			appMessageParam.MessageArray message_array = GetMessageArray();
			if (message_array != null) {
				return message_array.GetString("base", "desc");
			}
			return string.Empty;
		}
		//---------------------------------------------------------------------
		/// <summary>クエストアイテムパラメータデコード.</summary>
		public override bool Decode(IDictionary json)
		{ 
			// If the base decode fails, nothing is read. A missing "base" object keeps Stay from
			// the constructor and zero distance and time.
			if (!base.Decode(json)) return false;
			IDictionary data;

			{
				data = MiniJSONUtil.GetDictionary(json, "base");
				if (data != null && data.Count > 0) {
					m_GetSe = MiniJSONUtil.GetSafeString(data, "getSE", string.Empty);
					m_MoveType = (QuestMoveType)MiniJSONUtil.GetSafeInt(data, "moveType", 0);
					m_MoveDist = MiniJSONUtil.GetSafeFloat(data, "dist", 0f);
					m_MoveTime = MiniJSONUtil.GetSafeFloat(data, "time", 0f);
				}
			}
			// A moving item needs both a distance and a time; if either is exactly 0 it is forced
			// to Stay. For example, moveType 2 with dist 3.5 and time 0 becomes Stay, while
			// moveType 1 with dist 2 and time 1.5 stays HorizontalMove. None (-1) with a zero also
			// becomes Stay.
			if (m_MoveType != QuestMoveType.Stay) {
				if (m_MoveDist == 0f || m_MoveTime == 0f)
					m_MoveType = QuestMoveType.Stay;
			}
			{
				// Each element is cast to IDictionary and stored whatever EffectInfo.Decode
				// returns. The array length therefore always equals the list length, and an empty
				// element leaves changeDst empty and changeTime 0.
				IList change = MiniJSONUtil.GetList(json, "change");
				if (change != null && change.Count > 0) {
					m_Effects = new EffectInfo[change.Count];
					for (int i = 0; i < change.Count; ++i) {
						EffectInfo effect;
						effect = new EffectInfo();
						effect.Decode((IDictionary)change[i]);
						m_Effects[i] = effect;
					}
				}
			}

			return true;
		}
		/// <summary>クエストアイテムパラメータデコード.</summary>
		public override bool Decode(sysJson json)
		{ 
			// Same rules as the MiniJSON overload, including forcing Stay when distance or time is
			// zero.
			if (!base.Decode(json)) return false;
			sysJson data = null;

			data = json.GetField("base");
			if (data != null && data.count > 0) {
				m_GetSe = data.GetFieldString("getSE",string.Empty);
				m_MoveType = (QuestMoveType)data.GetFieldInt("moveType",0);
				m_MoveDist = data.GetFieldFloat("dist",0f);
				m_MoveTime = data.GetFieldFloat("time",0f);
			}
			if (m_MoveType != QuestMoveType.Stay) {
				if (m_MoveDist == 0f || m_MoveTime == 0f)
					m_MoveType = QuestMoveType.Stay;
			}
			// "change" is turned into an array with ToArray, m_Effects is sized by data.count, and
			// each entry goes through the sysJson EffectInfo.Decode.
			data = json.GetField("change");
			if (data != null && data.count > 0) {
				sysJson[] change = data.ToArray();
				m_Effects = new EffectInfo[data.count];
				for (int i = 0,j=m_Effects.Length; i < j; ++i) {
					EffectInfo effect;
					effect = new EffectInfo();
					effect.Decode(change[i]);
					m_Effects[i] = effect;
				}
			}

			return true;
		}
	};
	//-------------------------------------------------------------------------
	/// <summary>鍛錬アイテムパラメータ.</summary>
	public class BuildupData : appParamData
	{
		/// <summary>
		/// The category comes from the caller. DecodeBuildupParam reads it from the entry's
		/// top-level "category", not from "base".
		/// </summary>
		public BuildupData(Category category, int index, string key) : base(index, key)
		{
			m_Category = category;
		}

		/// <summary>
		/// The top-level "category" integer is cast to this enum, so NONE is 0, EXP is 5, TAS is 6,
		/// and any other integer passes through unchanged.
		/// </summary>
		public enum Category : int
		{
			NONE,
			EXP = 5,
			TAS = 6,
		};
		/// <summary>
		/// If "base" is missing, these keep their C# defaults: strings are null rather than empty
		/// and m_Rarity is 0 rather than the decode default of 1.
		/// </summary>
		private Category m_Category;
		private long m_Exp;
		private float m_Life;
		private float m_Pow;
		private float m_Speed;
		private appCommonParam.AttrType m_Attr;
		private int m_Rarity;
		private string m_UiAtlas;
		private string m_UiThumbnail;

		public Category GetCategory()				{ return m_Category;  }
		public long GetExp()						{ return m_Exp;    }
		public float GetLife()						{ return m_Life;   }
		public float GetPow()						{ return m_Pow;    }
		public float GetSpeed()						{ return m_Speed;   }
		public appCommonParam.AttrType GetAttriType() { return m_Attr;    }
		public int GetRarity()						{ return m_Rarity; }
		public string GetUiAtlas()					{ return m_UiAtlas;    }
		public string GetUiThumbnail()				{ return m_UiThumbnail;     }
		/// <summary>アイテムメッセージ取得.</summary>
		public appMessageParam.MessageArray GetMessageArray()
		{
			return appMessageParam.GetMessageArray(appMessageParam.Category.ITEM, GetId());
		}
		/// <summary>アイテム名取得.</summary>
		public override string GetName()
		{
			appMessageParam.MessageArray message_array = GetMessageArray();
			if (message_array != null) {
				string result = message_array.GetString("base", "name");
				return (!string.IsNullOrEmpty(result)) ? result : GetId();
			}
			return GetId();
		}
		/// <summary>アイテム説明取得.</summary>
		public override string GetDesc()
		{
			appMessageParam.MessageArray message_array = GetMessageArray();
			if (message_array != null) {
				return message_array.GetString("base", "desc");
			}
			return string.Empty;
		}
		//---------------------------------------------------------------------
		/// <summary>鍛錬アイテムパラメータデコード.</summary>
		public override bool Decode(IDictionary json)
		{
			if (!base.Decode(json)) return false;
			IDictionary data;

			{
				data = MiniJSONUtil.GetDictionary(json, "base");
				if (data != null && data.Count > 0) {
					// Each key falls back on its own: exp, life, pow, spd and attr to 0, rare to
					// 1, ui_atlas and ui_thum to empty.
					m_Exp      = MiniJSONUtil.GetSafeLong(data, "exp", 0);
					m_Life     = MiniJSONUtil.GetSafeFloat(data, "life", 0f);
					m_Pow      = MiniJSONUtil.GetSafeFloat(data, "pow", 0f);
					m_Speed     = MiniJSONUtil.GetSafeFloat(data, "spd", 0f);
					m_Attr     = (appCommonParam.AttrType)MiniJSONUtil.GetSafeInt(data, "attr", 0);
					m_Rarity   = MiniJSONUtil.GetSafeInt(data, "rare", 1);
					m_UiAtlas   = MiniJSONUtil.GetSafeString(data, "ui_atlas", string.Empty);
					m_UiThumbnail    = MiniJSONUtil.GetSafeString(data, "ui_thum", string.Empty);
				}
			}

			return true;
		}
		/// <summary>鍛錬アイテムパラメータデコード.</summary>
		public override bool Decode(sysJson json)
		{
			// Reads the same "base" keys, with the same defaults, through sysJson getters.
			if (!base.Decode(json)) return false;
			sysJson data = null;

			data = json.GetField("base");
			if (data != null && data.count > 0) {
				m_Exp     = data.GetFieldLong("exp", 0);
				m_Life    = data.GetFieldFloat("life", 0f);
				m_Pow     = data.GetFieldFloat("pow", 0f);
				m_Speed    = data.GetFieldFloat("spd", 0f);
				m_Attr    = (appCommonParam.AttrType)data.GetFieldInt("attr", 0);
				m_Rarity  = data.GetFieldInt("rare", 1);
				m_UiAtlas  = data.GetFieldString("ui_atlas", string.Empty);
				m_UiThumbnail   = data.GetFieldString("ui_thum", string.Empty);
			}

			return true;
		}
	};
	//-------------------------------------------------------------------------
	/// <summary>進化アイテムパラメータ.</summary>
	public class EvolutionData : appParamData
	{
		public EvolutionData(int index, string key) : base(index, key)
		{
		}

		/// <summary>
		/// m_ExchangeId and m_RequireCnt stay 0 unless a non-empty "exchange" object is decoded.
		/// </summary>
		private string m_UiAtlas;
		private string m_UiThumbnail;
		private int m_Rarity;
		private int m_ExchangeId;
		private int m_RequireCnt;

		public string GetUiAtlas()					{ return m_UiAtlas;    }
		public string GetUiThumbnail()				{ return m_UiThumbnail;     }
		public int GetRarity()						{ return m_Rarity; }
		public int GetExchangeId()					{ return m_ExchangeId; }
		public int GetRequireCnt()					{ return m_RequireCnt; }
		/// <summary>アイテムメッセージ取得.</summary>
		public appMessageParam.MessageArray GetMessageArray()
		{
			return appMessageParam.GetMessageArray(appMessageParam.Category.ITEM, GetId());
		}
		/// <summary>アイテム名取得.</summary>
		public override string GetName()
		{
			appMessageParam.MessageArray message_array = GetMessageArray();
			if (message_array != null) {
				string result = message_array.GetString("base", "name");
				return (!string.IsNullOrEmpty(result)) ? result : GetId();
			}
			return GetId();
		}
		/// <summary>アイテム説明取得.</summary>
		public override string GetDesc()
		{
			appMessageParam.MessageArray message_array = GetMessageArray();
			if (message_array != null) {
				return message_array.GetString("base", "desc");
			}
			return string.Empty;
		}
		//---------------------------------------------------------------------
		/// <summary>進化アイテムパラメータデコード.</summary>
		public override bool Decode(IDictionary json)
		{
			if (!base.Decode(json)) return false;
			IDictionary data;

			{
				data = MiniJSONUtil.GetDictionary(json, "base");
				if (data != null && data.Count > 0) {
					// A missing "base" object leaves the atlas and thumbnail null and rarity 0; a
					// present one gives empty strings and rarity 1 for missing keys.
					m_UiAtlas   = MiniJSONUtil.GetSafeString(data, "ui_atlas", string.Empty);
					m_UiThumbnail    = MiniJSONUtil.GetSafeString(data, "ui_thum", string.Empty);
					m_Rarity   = MiniJSONUtil.GetSafeInt(data, "rare", 1);
				}
			}
			if (json.Contains("exchange")) {
				data = MiniJSONUtil.GetDictionary(json, "exchange");
				if (data != null && data.Count > 0) {
					// "exchange_id" and "require_cnt" are read as long and cast to int.
					m_ExchangeId   = (int)MiniJSONUtil.GetSafeLong(data, "exchange_id");
					m_RequireCnt   = (int)MiniJSONUtil.GetSafeLong(data, "require_cnt");
				}
			}
			return true;
		}
		/// <summary>進化アイテムパラメータデコード.</summary>
		public override bool Decode(sysJson json)
		{
			if (!base.Decode(json)) return false;
			sysJson data = null;

			data = json.GetField("base");
			if (data != null && data.count > 0) {
				m_UiAtlas     = data.GetFieldString("ui_atlas", string.Empty);
				m_UiThumbnail = data.GetFieldString("ui_thum", string.Empty);
				m_Rarity      = data.GetFieldInt("rare", 1);
			}
			// Same optional "exchange" handling as the MiniJSON overload, checked by GetField
			// returning a non-empty object.
			data = json.GetField("exchange");
			if (data != null && data.count > 0) {
				m_ExchangeId = (int)data.GetFieldLong("exchange_id");
				m_RequireCnt = (int)data.GetFieldLong("require_cnt");
			}
			return true;
		}
	};
	//-------------------------------------------------------------------------
	/// <summary>チケットアイテムパラメータ.</summary>
	public class TicketData : appParamData
	{
		public TicketData(int index, string key) : base(index, key)
		{
		}

		/// <summary>
		/// m_Enable stays false unless "base" sets "enabled"; m_StageId holds the stage id as a
		/// long, 0 when missing.
		/// </summary>
		private bool m_Enable;
		private long m_StageId;
		private string m_UiAtlas;
		private string m_UiThumbnail;

		public bool GetEnable()						{ return m_Enable; }
		public long GetStageId()					{ return m_StageId; }
		public string GetUiAtlas()					{ return m_UiAtlas;    }
		public string GetUiThumbnail()				{ return m_UiThumbnail;     }
		/// <summary>アイテムメッセージ取得.</summary>
		public appMessageParam.MessageArray GetMessageArray()
		{
			return appMessageParam.GetMessageArray(appMessageParam.Category.ITEM, GetId());
		}
		/// <summary>アイテム名取得.</summary>
		public override string GetName()
		{
			appMessageParam.MessageArray message_array = GetMessageArray();
			if (message_array != null) {
				string result = message_array.GetString("base", "name");
				return (!string.IsNullOrEmpty(result)) ? result : GetId();
			}
			return GetId();
		}
		/// <summary>アイテム説明取得.</summary>
		public override string GetDesc()
		{
			appMessageParam.MessageArray message_array = GetMessageArray();
			if (message_array != null) {
				return message_array.GetString("base", "desc");
			}
			return string.Empty;
		}
		//---------------------------------------------------------------------
		/// <summary>チケットアイテムパラメータデコード.</summary>
		public override bool Decode(IDictionary json)
		{
			if (!base.Decode(json)) return false;
			IDictionary data;

			{
				data = MiniJSONUtil.GetDictionary(json, "base");
				if (data != null && data.Count > 0) {
					// Missing keys give a disabled ticket with stage id 0 and empty UI strings.
					m_Enable  = MiniJSONUtil.GetSafeBool(data, "enabled", false);
					m_StageId = MiniJSONUtil.GetSafeLong(data, "stage_id", 0L);
					m_UiAtlas    = MiniJSONUtil.GetSafeString(data, "ui_atlas", string.Empty);
					m_UiThumbnail     = MiniJSONUtil.GetSafeString(data, "ui_thum", string.Empty);
				}
			}

			return true;
		}
		/// <summary>チケットアイテムパラメータデコード.</summary>
		public override bool Decode(sysJson json)
		{
			if (!base.Decode(json)) return false;
			sysJson data = null;

			data = json.GetField("base");
			if (data != null && data.count > 0) {
				// Same keys and defaults as the MiniJSON overload.
				m_Enable     = data.GetFieldBool("enabled", false);
				m_StageId    = data.GetFieldLong("stage_id", 0L);
				m_UiAtlas     = data.GetFieldString("ui_atlas", string.Empty);
				m_UiThumbnail      = data.GetFieldString("ui_thum", string.Empty);
			}

			return true;
		}
	};
	//=========================================================================
	// Public Member Variables
	//=========================================================================
	public static bool isLoaded { get { return m_Loaded; } }
	/// <summary>
	/// True only when the quest, buildup, evolution and ticket dictionaries are all non-empty. The
	/// quest effect table is not checked, and this does not depend on isLoaded.
	/// </summary>
	public static bool isValid
	{
		get
		{
			return
				m_QuestDatas.Count > 0 &&
				m_BuildupDatas.Count > 0 &&
				m_EvolutionDatas.Count > 0 &&
				m_TicketDatas.Count > 0;
		}
	}
	/// <summary>
	/// These properties hand out the live shared dictionaries, so any change a caller makes alters
	/// the data every lookup sees.
	/// </summary>
	public static Dictionary<string,QuestData> questDatas { get { return m_QuestDatas; } }
	public static Dictionary<string,  BuildupData> buildupDatas { get { return m_BuildupDatas; } }
	public static Dictionary<string,EvolutionData> evolutionDatas { get { return m_EvolutionDatas; } }
	public static Dictionary<string,   TicketData> ticketDatas { get { return m_TicketDatas; } }
	//=========================================================================
	// Private Member Variables
	//=========================================================================
	static bool m_Loaded = false;
	/// <summary>
	/// Keyed by long.ToString() of each entry's "id"; filled by the Decode*Param methods.
	/// </summary>
	static Dictionary<string,  QuestData> m_QuestDatas = new Dictionary<string,   QuestData>();
	static Dictionary<string, QuestEffectData> m_QuestEffectDatas = new Dictionary<string, QuestEffectData>();
	static Dictionary<string,   BuildupData> m_BuildupDatas = new Dictionary<string,   BuildupData>();
	static Dictionary<string,EvolutionData> m_EvolutionDatas = new Dictionary<string, EvolutionData>();
	static Dictionary<string,   TicketData> m_TicketDatas = new Dictionary<string,    TicketData>();
	//=========================================================================
	// Public Functions
	//=========================================================================
	//-------------------------------------------------------------------------
	/// <summary>アイテムパラメータデータの破棄.</summary>
	public static void Clear()
	{
		// Empties every table and marks the data unloaded. In safe mode it then forces a garbage
		// collection.
		m_Loaded = false;
		m_QuestDatas.Clear();
		m_QuestEffectDatas.Clear();
		m_BuildupDatas.Clear();
		m_EvolutionDatas.Clear();
		m_TicketDatas.Clear();
		if (appPlayerPrefs.GetSafeMode())
		{
			GC.Collect();
		}
	}

	/// <summary>アイテムパラメータデータの初期化.</summary>
	public static void Initialize()
	{
		// Does exactly the same work as Clear.
		m_Loaded = false;
		m_QuestDatas.Clear();
		m_QuestEffectDatas.Clear();
		m_BuildupDatas.Clear();
		m_EvolutionDatas.Clear();
		m_TicketDatas.Clear();
		if (appPlayerPrefs.GetSafeMode())
		{
			GC.Collect();
		}
	}

	/// <summary>パラメータファイルを読み込む.</summary>
	public static IEnumerator Load()
	{
		// All five assets are requested before any is waited on, so the loads overlap; the loop
		// then yields one frame at a time until every request is done.
		sysAssetLoader.RequestInfo effect_req = appAsset.loader.Load("params/quest_item_effects", null);
		sysAssetLoader.RequestInfo item_req = appAsset.loader.Load("params/quest_items", null);
		sysAssetLoader.RequestInfo buildup_req = appAsset.loader.Load("params/buildup_items", null);
		sysAssetLoader.RequestInfo evolution_req = appAsset.loader.Load("params/evolution_items", null);
		sysAssetLoader.RequestInfo ticket_req = appAsset.loader.Load("params/ticket_items", null);

		while (item_req.isBusy || effect_req.isBusy || buildup_req.isBusy || evolution_req.isBusy || ticket_req.isBusy)
		{
			yield return null;
		}
		// One ThreadObject is reused for all five files: text goes in, and the parsed object comes
		// back in obj.
		MiniJSONUtil.ThreadObject thd = new MiniJSONUtil.ThreadObject();
		thd.text = effect_req.GetText();
		if (!string.IsNullOrEmpty(thd.text))
		{
			// The parse runs on a worker job while the coroutine yields each frame until it ends.
			// If DecodeThread returns null, there is no wait and thd.obj is read as it stands.
			sysThreadManager.Job thd_job = MiniJSONUtil.DecodeThread(thd);
			if (thd_job != null)
			{
				while (!thd_job.isEnd)
				{
					yield return null;
				}
			}
		}
		else
		{// パラメータファイルが読み込めなかった.
			// With no text, this logs and then yields forever. Load never completes, the later
			// files are never decoded and isLoaded stays false.
			appDebugMenu.LogError("ファイルロードに失敗 > " + effect_req.name);
			while (true)
			{
				yield return null;
			}
		}
		{
			// The parsed top level is cast to IList, so each file must hold a JSON array. A
			// non-empty error string leads to the same endless wait.
			string error = DecodeQuestEffectParam((IList)thd.obj);
			if (!string.IsNullOrEmpty(error))
			{// パラメータデコード失敗.
				appDebugMenu.LogError("item quest effect param error > " + error);
				while (true)
				{
					yield return null;
				}
			}
		}
		// The text is dropped before the next file reuses the object; safe mode also collects
		// garbage here.
		thd.text = null;
		if (appPlayerPrefs.GetSafeMode())
		{
			GC.Collect();
		}
		// The same read, parse, decode and halt-on-failure pattern repeats for quest items, then
		// buildup items, evolution items and tickets, in that fixed order.
		thd.text = item_req.GetText();
		if (!string.IsNullOrEmpty(thd.text))
		{
			sysThreadManager.Job thd_job = MiniJSONUtil.DecodeThread(thd);
			if (thd_job != null)
			{
				while (!thd_job.isEnd)
				{
					yield return null;
				}
			}
		}
		else
		{// パラメータファイルが読み込めなかった.
			appDebugMenu.LogError("ファイルロードに失敗 > " + item_req.name);
			while (true)
			{
				yield return null;
			}
		}
		{
			string error = DecodeQuestParam((IList)thd.obj);
			if (!string.IsNullOrEmpty(error))
			{// パラメータデコード失敗.
				appDebugMenu.LogError("item quest param error > " + error);
				while (true)
				{
					yield return null;
				}
			}
		}
		thd.text = null;
		if (appPlayerPrefs.GetSafeMode())
		{
			GC.Collect();
		}
		thd.text = buildup_req.GetText();
		if (!string.IsNullOrEmpty(thd.text))
		{
			sysThreadManager.Job thd_job = MiniJSONUtil.DecodeThread(thd);
			if (thd_job != null)
			{
				while (!thd_job.isEnd)
				{
					yield return null;
				}
			}
		}
		else
		{// パラメータファイルが読み込めなかった.
			appDebugMenu.LogError("ファイルロードに失敗 > " + buildup_req.name);
			while (true)
			{
				yield return null;
			}
		}
		{
			string error = DecodeBuildupParam((IList)thd.obj);
			if (!string.IsNullOrEmpty(error))
			{// パラメータデコード失敗.
				appDebugMenu.LogError("item buildup param error > " + error);
				while (true)
				{
					yield return null;
				}
			}
		}
		thd.text = null;
		if (appPlayerPrefs.GetSafeMode())
		{
			GC.Collect();
		}
		thd.text = evolution_req.GetText();
		if (!string.IsNullOrEmpty(thd.text))
		{
			sysThreadManager.Job thd_job = MiniJSONUtil.DecodeThread(thd);
			if (thd_job != null)
			{
				while (!thd_job.isEnd)
				{
					yield return null;
				}
			}
		}
		else
		{// パラメータファイルが読み込めなかった.
			appDebugMenu.LogError("ファイルロードに失敗 > " + evolution_req.name);
			while (true)
			{
				yield return null;
			}
		}
		{
			string error = DecodeEvolutionParam((IList)thd.obj);
			if (!string.IsNullOrEmpty(error))
			{// パラメータデコード失敗.
				appDebugMenu.LogError("item evolution param error > " + error);
				while (true)
				{
					yield return null;
				}
			}
		}
		thd.text = null;
		if (appPlayerPrefs.GetSafeMode())
		{
			GC.Collect();
		}
		thd.text = ticket_req.GetText();
		if (!string.IsNullOrEmpty(thd.text))
		{
			sysThreadManager.Job thd_job = MiniJSONUtil.DecodeThread(thd);
			if (thd_job != null)
			{
				while (!thd_job.isEnd)
				{
					yield return null;
				}
			}
		}
		else
		{// パラメータファイルが読み込めなかった.
			appDebugMenu.LogError("ファイルロードに失敗 > " + ticket_req.name);
			while (true)
			{
				yield return null;
			}
		}
		{
			string error = DecodeTicketParam((IList)thd.obj);
			if (!string.IsNullOrEmpty(error))
			{// パラメータデコード失敗.
				appDebugMenu.LogError("item ticket param error > " + error);
				while (true)
				{
					yield return null;
				}
			}
		}
		thd.text = null;
		if (appPlayerPrefs.GetSafeMode())
		{
			GC.Collect();
		}
		// The asset requests are unloaded only after all five tables have been decoded.
		effect_req.Unload();
		item_req.Unload();
		buildup_req.Unload();
		evolution_req.Unload();
		ticket_req.Unload();

		// Reached only when every file loaded and decoded without error.
		m_Loaded = true;

		appDebugMenu.Log("item param > loaded");
	}
	/// <summary>アイテムデータ数の取得.</summary>
	public static int GetQuestDataNum()
	{
		return (m_QuestDatas != null) ? m_QuestDatas.Count : 0;
	}
	/// <summary>アイテムデータの取得.</summary>
	public static QuestData GetQuestData(long id)
	{
		QuestData data = null;
		// The number is turned into the same text form the decoders use as a key, so
		// GetQuestData(1203) finds "1203". A string such as "01203" passed to the string overload
		// would not match.
		return (m_QuestDatas.TryGetValue(id.ToString(), out data)) ? data : null;
	}
	public static QuestData GetQuestData(string charaId)
	{
		QuestData data = null;
		return (m_QuestDatas.TryGetValue(charaId, out data)) ? data : null;
	}
	/// <summary>アイテムデータの取得.</summary>
	public static QuestData[] GetQuestDatas()
	{
		return m_QuestDatas.Values.ToArray();
	}
	/// <summary>アイテムデータ数の取得.</summary>
	public static int GetQuestEffectDataNum()
	{
		return (m_QuestEffectDatas != null) ? m_QuestEffectDatas.Count : 0;
	}
	/// <summary>アイテムデータの取得.</summary>
	public static QuestEffectData GetQuestEffectData(long id)
	{
		QuestEffectData data = null;
		return (m_QuestEffectDatas.TryGetValue(id.ToString(), out data)) ? data : null;
	}
	public static QuestEffectData GetQuestEffectData(string charaId)
	{
		QuestEffectData data = null;
		return (m_QuestEffectDatas.TryGetValue(charaId, out data)) ? data : null;
	}
	/// <summary>アイテムデータの取得.</summary>
	public static QuestEffectData[] GetQuestEffectDatas()
	{
		return m_QuestEffectDatas.Values.ToArray();
	}

	public static string[] GetQuestIds()
	{
		// Returns each stored entry's id, in the dictionary's value order.
		return m_QuestDatas.Values.Select((p) => { return p.GetId(); }).ToArray();
	}

	public static string[] GetQuestIdsEx()
	{
		// Ids that parse as a long are replaced by GetQuestPathFromId with no name. Since keys
		// come from long.ToString(), this gives back the same text; anything that does not parse
		// is left unchanged.
		string[] ids = GetQuestIds();
		for (int i = 0; i < ids.Length; ++i)
		{
			long n = 0L;
			if (long.TryParse(ids[i], out n))
			{
				ids[i] = GetQuestPathFromId(n, null);
			}
		}
		return ids;
	}
    public static string GetQuestPathFromId(long n, string name)
    {
		// path starts empty, so the first branch is always taken. The result is the name when it
		// is non-empty, otherwise the number's text.
		string path = string.Empty;

		if (string.IsNullOrEmpty(path))
		{
			path = string.IsNullOrEmpty(name) ? n.ToString() : name;
		}
		else
		{
			path += '/' + (string.IsNullOrEmpty(name) ? n.ToString() : name);
		}

		return path;
	}
    public static string GetQuestPathFromId(string str)
    {
		long n = 0L;
		// Text that is not a valid long yields an empty string instead of a path.
		if (long.TryParse(str, out n))
		{
			return GetQuestPathFromId(n, null);
		}
		return string.Empty;
	}

	/// <summary>アイテムデータ数の取得.</summary>
	public static int GetBuildupDataNum()
	{
		return (m_BuildupDatas != null) ? m_BuildupDatas.Count : 0;
	}
	/// <summary>アイテムデータの取得.</summary>
	public static BuildupData GetBuildupData(long id)
	{
		BuildupData data = null;
		return (m_BuildupDatas.TryGetValue(id.ToString(), out data)) ? data : null;
	}
	public static BuildupData GetBuildupData(string charaId)
	{
		BuildupData data = null;
		return (m_BuildupDatas.TryGetValue(charaId, out data)) ? data : null;
	}
	/// <summary>アイテムデータの取得.</summary>
	public static BuildupData[] GetBuildupDatas()
	{
		return m_BuildupDatas.Values.ToArray();
	}

	public static string[] GetBuildupIds()
	{
		return m_BuildupDatas.Values.Select((p) => { return p.GetId(); }).ToArray();
	}

	public static string[] GetBuildupIdsEx()
	{
		// Same as GetQuestIdsEx, but numeric ids become category-based paths from
		// GetBuildupPathFromId.
		string[] ids = GetBuildupIds();
		for (int i = 0; i < ids.Length; ++i)
		{
			long n = 0L;
			if (long.TryParse(ids[i], out n))
			{
				ids[i] = GetBuildupPathFromId(n, null);
			}
		}
		return ids;
	}
    public static string GetBuildupPathFromId(long n, string name)
    {
		// n0 is the last digit, n1 is the tens digit times ten, and cat is the value of the digits
		// from hundreds to hundred-thousands. For n=102: n0=2, n1=102-100-2=0, cat=(102-2)/100=1,
		// giving "亀/水/102". For n=10213: n0=3, n1=10, cat=102, which matches neither branch,
		// giving "10213".
		long n0 = n %                					10;
		long n1 = n - (n/100L                   	*100)   - n0;
		long cat = (n - (n / 1000000L            	* 1000000)	- (n0 + n1)) / 100L;
		string path = string.Empty;

		// In the cat 1 branch, any n0 outside 1 to 5 gets the final fallback segment. In the cat 2
		// branch, an n0 outside 1 to 3 adds nothing, so n=207 gives "タス/207".
		if (cat == 1L){
			path += "亀";
			if (n0 == 1) { path += "/火"; }
			else
			if (n0 == 2) { path += "/水"; }
			else
			if (n0 == 3) { path += "/木"; }
			else
			if (n0 == 4) { path += "/光"; }
			else
			if (n0 == 5) { path += "/闇"; }
			else
			{ path += "/無"; }
		}
		else
		if (cat == 2L)
		{
			path += "タス";
			if (n0 == 1) { path += "/体"; }
			else
			if (n0 == 2) { path += "/力"; }
			else
			if (n0 == 3) { path += "/速"; }
		}

		// With no category segment, the path is just the name or the number. Otherwise "/" and the
		// name or number are appended to the segments.
		if (string.IsNullOrEmpty(path))
		{
			path = string.IsNullOrEmpty(name) ? n.ToString() : name;
		}
		else
		{
			path += '/' + (string.IsNullOrEmpty(name) ? n.ToString() : name);
		}

		return path;
	}
    public static string GetBuildupPathFromId(string str)
    {
		long n = 0L;
		if (long.TryParse(str, out n))
		{
			return GetBuildupPathFromId(n, null);
		}
		return string.Empty;
	}

	/// <summary>アイテムデータ数の取得.</summary>
	public static int GetEvolutionDataNum()
	{
		return (m_EvolutionDatas != null) ? m_EvolutionDatas.Count : 0;
	}
	/// <summary>アイテムデータの取得.</summary>
	public static EvolutionData GetEvolutionData(long id)
	{
		EvolutionData data = null;
		return (m_EvolutionDatas.TryGetValue(id.ToString(), out data)) ? data : null;
	}
	public static EvolutionData GetEvolutionData(string charaId)
	{
		EvolutionData data = null;
		return (m_EvolutionDatas.TryGetValue(charaId, out data)) ? data : null;
	}
	/// <summary>アイテムデータの取得.</summary>
	public static EvolutionData[] GetEvolutionDatas()
	{
		return m_EvolutionDatas.Values.ToArray();
	}

	public static string[] GetEvolutionIds()
	{
		return m_EvolutionDatas.Values.Select((p) => { return p.GetId(); }).ToArray();
	}

	public static string[] GetEvolutionIdsEx()
	{
		string[] ids = GetEvolutionIds();
		for (int i = 0; i < ids.Length; ++i)
		{
			long n = 0L;
			if (long.TryParse(ids[i], out n))
			{
				ids[i] = GetEvolutionPathFromId(n, null);
			}
		}
		return ids;
	}
    public static string GetEvolutionPathFromId(long n, string name)
    {
		// Evolution paths have no category part: they are the name when non-empty, otherwise the
		// number's text.
		return string.IsNullOrEmpty(name) ? n.ToString() : name;
	}
    public static string GetEvolutionPathFromId(string str)
    {
		long n = 0L;
		if (long.TryParse(str, out n))
		{
			return GetEvolutionPathFromId(n, null);
		}
		return string.Empty;
	}

	/// <summary>アイテムデータ数の取得.</summary>
	public static int GetTicketDataNum()
	{
		return (m_TicketDatas != null) ? m_TicketDatas.Count : 0;
	}
	/// <summary>アイテムデータの取得.</summary>
	public static TicketData GetTicketData(long id)
	{
		TicketData data = null;
		return (m_TicketDatas.TryGetValue(id.ToString(), out data)) ? data : null;
	}
	public static TicketData GetTicketData(string charaId)
	{
		TicketData data = null;
		return (m_TicketDatas.TryGetValue(charaId, out data)) ? data : null;
	}
	/// <summary>アイテムデータの取得.</summary>
	public static TicketData[] GetTicketDatas()
	{
		return m_TicketDatas.Values.ToArray();
	}

	public static string[] GetTicketIds()
	{
		return m_TicketDatas.Values.Select((p) => { return p.GetId(); }).ToArray();
	}

	public static string[] GetTicketIdsEx()
	{
		string[] ids = GetTicketIds();
		for (int i = 0; i < ids.Length; ++i)
		{
			long n = 0L;
			if (long.TryParse(ids[i], out n))
			{
				ids[i] = GetTicketPathFromId(n, null);
			}
		}
		return ids;
	}
    public static string GetTicketPathFromId(long n, string name)
    {
		// Ticket paths follow the same rule as evolution paths: the name, or else the number's
		// text.
		return string.IsNullOrEmpty(name) ? n.ToString() : name;
	}
    public static string GetTicketPathFromId(string str)
    {
		long n = 0L;
		if (long.TryParse(str, out n))
		{
			return GetTicketPathFromId(n, null);
		}
		return string.Empty;
	}

	/// <summary>アイテムパラメータデータをデコードする.</summary>
	private static void Thread_DecodeQuestEffectParam(sysThreadManager.Job job)
	{
		// Runs a decode inside a worker job. It takes the ThreadObject from job.work, returns
		// without setting an error if job.work is something else, and otherwise stores the
		// decoder's error string in job.error.
		MiniJSONUtil.ThreadObject thd = job.work as MiniJSONUtil.ThreadObject;
		if (thd == null) return;
		job.error = DecodeQuestEffectParam((IList)thd.obj);
		if (!string.IsNullOrEmpty(job.error))
		{// アイテムパラメータデコード失敗.
			return;
		}
	}
	public static string DecodeQuestEffectParam(IList json)
	{
		// A null or empty list returns a fixed error message before the dictionary is cleared, so
		// previously loaded effects survive a failed call. Otherwise the table is rebuilt from
		// scratch.
		if (json == null || json.Count == 0)
		{
			return "item quest effect error!";
		}
		m_QuestEffectDatas.Clear();
		for (int i = 0; i < json.Count; ++i)
		{
			// Null or empty entries are skipped; an element that is not a dictionary throws
			// InvalidCastException.
			IDictionary param = (IDictionary)json[i];
			if (param == null || param.Count == 0) continue;
			long n = MiniJSONUtil.GetSafeLong(param, "id");
			string key = n.ToString();

			// The index is the current count, so stored entries get 0, 1, 2 and so on in order.
			// Skipped, failed or duplicate entries do not advance it: with entries A, a duplicate
			// of A, then B, A gets 0 and B gets 1.
			QuestEffectData data = new QuestEffectData(m_QuestEffectDatas.Count, key);
			if (data.Decode(param))
			{
				// The first entry with a given id wins, and later ones are logged and dropped.
				// Decode failures are only logged, and the method returns null even if every entry
				// failed and the table ends up empty.
				if (m_QuestEffectDatas.ContainsKey(key))
				{
					appDebugMenu.LogWarning("同名のID値を持つアイテムデータが存在します > " + n);
				}
				else
				{
					m_QuestEffectDatas.Add(key, data);
				}
			}
			else
			{
				appDebugMenu.LogWarning("アイテムデータデコードに失敗 > " + n);
			}
		}
		return null;
	}

	/// <summary>アイテムパラメータデータをデコードする.</summary>
	private static void Thread_DecodeQuestParam(sysThreadManager.Job job)
	{
		MiniJSONUtil.ThreadObject thd = job.work as MiniJSONUtil.ThreadObject;
		if (thd == null) return;
		// Same job wrapper as the effect version, calling DecodeQuestParam.
		job.error = DecodeQuestParam((IList)thd.obj);
		if (!string.IsNullOrEmpty(job.error))
		{// アイテムパラメータデコード失敗.
			return;
		}
	}
	public static string DecodeQuestParam(IList json)
	{
		// Same rebuild rules as DecodeQuestEffectParam, applied to quest items; QuestData.Decode
		// also normalizes the move type and reads the "change" list.
		if (json == null || json.Count == 0)
		{
			return "quest item param decode error!";
		}
		m_QuestDatas.Clear();
		for (int i = 0; i < json.Count; ++i)
		{
			IDictionary param = (IDictionary)json[i];
			if (param == null || param.Count == 0) continue;
			long n = MiniJSONUtil.GetSafeLong(param, "id");
			string key = n.ToString();

			QuestData data = new QuestData(m_QuestDatas.Count, key);
			if (data.Decode(param))
			{
				if (m_QuestDatas.ContainsKey(key))
				{
					appDebugMenu.LogWarning("同名のID値を持つアイテムデータが存在します > " + n);
				}
				else
				{
					m_QuestDatas.Add(key, data);
				}
			}
			else
			{
				appDebugMenu.LogWarning("アイテムデータデコードに失敗 > " + n);
			}
		}
		return null;
	}

	/// <summary>アイテムパラメータデータをデコードする.</summary>
	private static void Thread_DecodeBuildupParam(sysThreadManager.Job job)
	{
		MiniJSONUtil.ThreadObject thd = job.work as MiniJSONUtil.ThreadObject;
		if (thd == null) return;
		// Same job wrapper, calling DecodeBuildupParam.
		job.error = DecodeBuildupParam((IList)thd.obj);
		if (!string.IsNullOrEmpty(job.error))
		{// アイテムパラメータデコード失敗.
			return;
		}
	}
	public static string DecodeBuildupParam(IList json)
	{
		if (json == null || json.Count == 0)
		{
			return "item buildup decode error!";
		}
		m_BuildupDatas.Clear();
		for (int i = 0; i < json.Count; ++i)
		{
			IDictionary param = (IDictionary)json[i];
			if (param == null || param.Count == 0) continue;
			long n = MiniJSONUtil.GetSafeLong(param, "id");
			string key = n.ToString();
			// The category is read from the entry's top level before construction and cast without
			// a range check, so unknown values are kept.
			int cat = MiniJSONUtil.GetSafeInt(param, "category");
			BuildupData data = new BuildupData((appItemParam.BuildupData.Category)cat, m_BuildupDatas.Count, key);
			if (data.Decode(param))
			{
				if (m_BuildupDatas.ContainsKey(key))
				{
					appDebugMenu.LogWarning("同名のID値を持つアイテムデータが存在します > " + n);
				}
				else
				{
					m_BuildupDatas.Add(key, data);
				}
			}
			else
			{
				appDebugMenu.LogWarning("アイテムデータデコードに失敗 > " + n);
			}
		}
		return null;
	}

	/// <summary>アイテムパラメータデータをデコードする.</summary>
	private static void Thread_DecodeEvolutionParam(sysThreadManager.Job job)
	{
		MiniJSONUtil.ThreadObject thd = job.work as MiniJSONUtil.ThreadObject;
		if (thd == null) return;
		// Same job wrapper, calling DecodeEvolutionParam.
		job.error = DecodeEvolutionParam((IList)thd.obj);
		if (!string.IsNullOrEmpty(job.error))
		{// アイテムパラメータデコード失敗.
			return;
		}
	}
	public static string DecodeEvolutionParam(IList json)
	{
		// Same rebuild, duplicate and failure rules as the other tables, applied to evolution
		// items.
		if (json == null || json.Count == 0)
		{
			return "item evolution decode error!";
		}
		m_EvolutionDatas.Clear();
		for (int i = 0; i < json.Count; ++i)
		{
			IDictionary param = (IDictionary)json[i];
			if (param == null || param.Count == 0) continue;
			long n = MiniJSONUtil.GetSafeLong(param, "id");
			string key = n.ToString();

			EvolutionData data = new EvolutionData(m_EvolutionDatas.Count, key);
			if (data.Decode(param))
			{
				if (m_EvolutionDatas.ContainsKey(key))
				{
					appDebugMenu.LogWarning("同名のID値を持つアイテムデータが存在します > " + n);
				}
				else
				{
					m_EvolutionDatas.Add(key, data);
				}
			}
			else
			{
				appDebugMenu.LogWarning("アイテムデータデコードに失敗 > " + n);
			}
		}
		return null;
	}

	/// <summary>アイテムパラメータデータをデコードする.</summary>
	private static void Thread_DecodeTicketParam(sysThreadManager.Job job)
	{
		MiniJSONUtil.ThreadObject thd = job.work as MiniJSONUtil.ThreadObject;
		if (thd == null) return;
		// Same job wrapper, calling DecodeTicketParam.
		job.error = DecodeTicketParam((IList)thd.obj);
		if (!string.IsNullOrEmpty(job.error))
		{// アイテムパラメータデコード失敗.
			return;
		}
	}
	public static string DecodeTicketParam(IList json)
	{
		// Same rebuild, duplicate and failure rules as the other tables, applied to tickets.
		if (json == null || json.Count == 0)
		{
			return "item ticket decode error!";
		}
		m_TicketDatas.Clear();
		for (int i = 0; i < json.Count; ++i)
		{
			IDictionary param = (IDictionary)json[i];
			if (param == null || param.Count == 0) continue;
			long n = MiniJSONUtil.GetSafeLong(param, "id");
			string key = n.ToString();

			TicketData data = new TicketData(m_TicketDatas.Count, key);
			if (data.Decode(param))
			{
				if (m_TicketDatas.ContainsKey(key))
				{
					appDebugMenu.LogWarning("同名のID値を持つアイテムデータが存在します > " + n);
				}
				else
				{
					m_TicketDatas.Add(key, data);
				}
			}
			else
			{
				appDebugMenu.LogWarning("アイテムデータデコードに失敗 > " + n);
			}
		}
		return null;
	}

	/// <summary>移動パターンか.</summary>
	public static bool IsMove(this QuestMoveType self)
	{
		// True for any value other than Stay, including None. Quest items whose distance or time
		// is zero have already been turned into Stay during decoding.
		return self != QuestMoveType.Stay;
	}
}
