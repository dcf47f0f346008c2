/*
 * Tracks which abilities one game object has and turns them into damage modifiers. Initialize
 * fills a dictionary from the owner's data, and Add and Remove keep a reference count per type
 * plus counters for the killer, guard, condition-guard and anti-damage ranges. The static Calc
 * methods read those counters first, so they can exit early, and then read each ability's first
 * value from its data as a percentage. A separate pair of priority tables, built on first use,
 * gives each type a sort rank where a lower number comes first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class appAbility
{
	/// <summary>
	/// Values are grouped into numeric ranges, and the range constants below depend on them, so
	/// moving a value can move a type into or out of a category. Enum names also act as keys:
	/// GetType parses them from strings, and GetName looks up message text by them.
	/// </summary>
	public enum Type : int
	{
		NONE = 0,
		INVALID = -1,						//!< 無効

		ACTION_EMPTY_000	= 20,
		ACTION_EMPTY_001	= 21,
		ACTION_EMPTY_002	= 22,

		ACTION_BACKSTEP_INVIN	= 23,		//!< バックステップ中無敵

		ACTION_EMPTY_003	= 24,
		ACTION_EMPTY_004	= 25,
		ACTION_EMPTY_005	= 26,

		ACTION_GUARD		= 27,				//!< ガード
		ACTION_GUARD_NOKCBACK	= 28,				//!< ガードしてもノックバックしない

		ACTION_SUPERARMOR	= 29,				//!< スーパーアーマー

		ACTION_EMPTY_006	= 30,
		ACTION_EMPTY_007	= 31,

		// ここからキラー

		KILLER_FAIRY		= 50,				//!< 妖精キラー

		KILLER_FAIRY_M		= 51,				//!< 妖精キラー・改
		KILLER_FAIRY_L		= 52,				//!< 妖精キラー・真
		KILLER_FAIRY_EL		= 53,				//!< 妖精キラー・零
		
		KILLER_BEAST		= 54,				//!< 獣キラー

		KILLER_BEAST_M		= 55,				//!< 獣キラー・改
		KILLER_BEAST_L		= 56,				//!< 獣キラー・真
		KILLER_BEAST_EL		= 57,				//!< 獣キラー・零

		KILLER_STONE		= 58,				//!< 石キラー

		KILLER_STONE_M		= 59,				//!< 石キラー・改
		KILLER_STONE_L		= 60,				//!< 石キラー・真
		KILLER_STONE_EL		= 61,				//!< 石キラー・零

		KILLER_EIDOLON		= 62,				//!< 幻体キラー

		KILLER_EIDOLON_M	= 63,				//!< 幻体キラー・改
		KILLER_EIDOLON_L	= 64,				//!< 幻体キラー・真
		KILLER_EIDOLON_EL	= 65,				//!< 幻体キラー・零

		KILLER_DEVIL		= 66,				//!< 悪魔キラー
		
		KILLER_DEVIL_M		= 67,				//!< 悪魔キラー・改
		KILLER_DEVIL_L		= 68,				//!< 悪魔キラー・真
		KILLER_DEVIL_EL		= 69,				//!< 悪魔キラー・零

		KILLER_SUBHUM		= 70,				//!< 亜人キラー
		
		KILLER_SUBHUM_M		= 71,				//!< 亜人キラー・改
		KILLER_SUBHUM_L		= 72,				//!< 亜人キラー・真
		KILLER_SUBHUM_EL	= 73,				//!< 亜人キラー・零

		KILLER_ROBO			= 74,				//!< 機械キラー
		
		KILLER_ROBO_M		= 75,				//!< 機械キラー・改
		KILLER_ROBO_L		= 76,				//!< 機械キラー・真
		KILLER_ROBO_EL		= 77,				//!< 機械キラー・零

		KILLER_DRAGON		= 78,				//!< 竜キラー
		
		KILLER_DRAGON_M		= 79,				//!< 竜キラー・改
		KILLER_DRAGON_L		= 80,				//!< 竜キラー・真
		KILLER_DRAGON_EL	= 81,				//!< 竜キラー・零

		KILLER_GOD			= 82,				//!< 神キラー

		KILLER_GOD_M		= 83,				//!< 神キラー・改
		KILLER_GOD_L		= 84,				//!< 神キラー・真
		KILLER_GOD_EL		= 85,				//!< 神キラー・零

		KILLER_HUMAN		= 86,				//!< 人キラー
		
		KILLER_HUMAN_M		= 87,				//!< 人キラー・改
		KILLER_HUMAN_L		= 88,				//!< 人キラー・真
		KILLER_HUMAN_EL		= 89,				//!< 人キラー・零


		KILLER_UNDEAD		= 90,				//!< アンデッドキラー
		
		KILLER_UNDEAD_M		= 91,				//!< アンデッドキラー・改
		KILLER_UNDEAD_L		= 92,				//!< アンデッドキラー・真
		KILLER_UNDEAD_EL	= 93,				//!< アンデッドキラー・零

		/// <summary>
		/// Gimmick killers start at 120 rather than right after undead at 93, but the killer range
		/// runs from 50 to 128 without gaps, so these still count toward m_HasKiller.
		/// </summary>
		KILLER_GIMMICK		= 120,				//!< ギミックキラー
		
		KILLER_GIMMICK_M	= 121,				//!< ギミックキラー・改
		KILLER_GIMMICK_L	= 122,				//!< ギミックキラー・真
		KILLER_GIMMICK_EL	= 123,				//!< ギミックキラー・零

		/// <summary>
		/// Attribute killers have a single tier. CalcKiller adds them on top of any species killer
		/// instead of choosing between the two.
		/// </summary>
		KILLER_FIRE			= 124,				//!< 炎キラー
		KILLER_WATER		= 125,				//!< 水キラー
		KILLER_FOREST		= 126,				//!< 樹キラー
		KILLER_LIGHT		= 127,				//!< 光キラー
		KILLER_DARK			= 128,				//!< 闇キラー

		// ここまでキラー

		// ここからガード

		GUARD_FIRE			= 150,				//!< 炎ガード
		GUARD_WATER			= 151,				//!< 水ガード
		GUARD_FOREST		= 152,				//!< 樹ガード
		GUARD_LIGHT			= 153,				//!< 光ガード
		GUARD_DARK			= 154,				//!< 闇ガード

		// ここまでガード

		// ここから条件無効

		GUARD_SHOCK			= 200,				//!< 感電無効
		/// <summary>
		/// When the damage kind matches, the _F variant makes CalcGuard return 0 at once, before
		/// any attribute guard or percentage is considered.
		/// </summary>
		GUARD_SHOCK_F		= 201,				//!< 感電無効の上位版(どんな記述より優先)

		GUARD_FREEZE		= 202,				//!< 凍結無効
		GUARD_FREEZE_F		= 203,				//!< 凍結無効の上位版(どんな記述より優先)

		GUARD_POISON		= 204,				//!< 毒無効
		GUARD_POISON_F		= 205,				//!< 毒無効の上位版(どんな記述より優先)

		// ここまで条件無効

		// ここからダメージ無効

		ANTI_DAMAGE_FLOOR	= 230,				//!< 床ダメージ無効
		ANTI_DAMAGE_POISON	= 231,				//!< 毒ダメージ無効
		ANTI_DAMAGE_EXPLOSION=232,				//!< 爆発ダメージ無効
		ANTI_DAMAGE_NEEDLE	= 233,				//!< 針ダメージ無効
		ANTI_DAMAGE_SHOCK	= 234,				//!< 感電ダメージ無効
		ANTI_DAMAGE_FREEZE	= 235,				//!< 凍結ダメージ無効

		ANTI_DAMAGE_ARROW	= 236,				//!< 矢ダメージ無効
		ANTI_DAMAGE_SLASH	= 237,				//!< 斬撃ダメージ無効
		ANTI_DAMAGE_STRIKE	= 238,				//!< 打撃ダメージ無効
		ANTI_DAMAGE_STAB	= 239,				//!< 刺突ダメージ無効

		ANTI_DAMAGE_MAGIC_FIRE		= 240,		//!< 炎魔法ダメージ無効
		ANTI_DAMAGE_MAGIC_WATER		= 241,		//!< 水魔法ダメージ無効
		ANTI_DAMAGE_MAGIC_FOREST	= 242,		//!< 樹魔法ダメージ無効
		ANTI_DAMAGE_MAGIC_LIGHT		= 243,		//!< 光魔法ダメージ無効
		ANTI_DAMAGE_MAGIC_DARK		= 244,		//!< 闇魔法ダメージ無効

		// ここまでダメージ無効
		
		// ここから天候ダメージ無効
		
		ANTI_WEATHER_RAIN	= 260,				//!< 雨ダメージ無効
		ANTI_WEATHER_THUNDER= 261,				//!< 雷ダメージ無効
		ANTI_WEATHER_MIST	= 262,				//!< 霧ダメージ無効
		ANTI_WEATHER_STORM	= 263,				//!< 嵐ダメージ無効

		// ここまで天候ダメージ無効

		// ここからリーダー専用

		LEADERACTION_DASHATTACK = 290,		//!< ダッシュ攻撃
		LEADERACTION_JUMPATTACK = 291,		//!< ジャンプ攻撃
		LEADERACTION_GUARDBUFF = 292,		//!< ガード状態を常時持続

		// ここまでリーダー専用
		CATEGORY_CHANGE_TOP = 170,			//!< カテゴリ変更の最初
		CATEGORY_CHANGE_END = 179,			//!< カテゴリ変更の最後
		/// <summary>
		/// MAX is higher than every other value in the enum.
		/// </summary>
		MAX = 300
	};
	/// <summary>
	/// All bounds are inclusive and are compared against the enum's integer value in Add, Remove
	/// and IsLeaderAbility. They must change whenever the enum ranges change.
	/// </summary>
	public const int TYPE_KILLER_TOP					= 50;			//!< killerの最初
	public const int TYPE_KILLER_LAST					= 128;			//!< killerの最後
	public const int TYPE_GUARD_TOP					= 150;			//!< guardの最初
	public const int TYPE_GUARD_LAST					= 154;			//!< guardの最後
	public const int TYPE_GUARD_CONDITION_TOP			= 200;			//!< guard_conditionの最初
	public const int TYPE_GUARD_CONDITION_LAST		= 205;			//!< guard_conditionの最後
	public const int TYPE_ANTI_DAMAGE_TOP				= 230;			//!< anti_damageの最初
	public const int TYPE_ANTI_DAMAGE_LAST			= 244;			//!< anti_damageの最後
	public const int TYPE_LEADERACTION_TOP				= 290;			//!< leaderactionの最初
	public const int TYPE_LEADERACTION_LAST				= 292;			//!< leaderactionの最後

	//-------------------------------

	private appObject m_Owner;
	/// <summary>
	/// Holds one entry per distinct type. Repeated adds of the same type raise that entry's
	/// refCount instead of adding a second entry.
	/// </summary>
	private Dictionary<Type, ParamList> m_Dict = new Dictionary<Type, ParamList>();

	/// <summary>
	/// Each counter holds the number of Add calls minus the number of effective Remove calls for
	/// types in its range. A type added twice therefore counts twice, and the Has* checks only test
	/// for a value above zero.
	/// </summary>
	private int m_HasKiller;
	private int m_HasGuard;
	private int m_HasGuardCondition;
	private int m_HasAntiDamage;

	/// <summary>
	/// Pairs an ability's parameter data with the number of times it has been added. The entry
	/// stays in m_Dict only while the count is positive.
	/// </summary>
	public class ParamList
	{
		public appAbilityParam.Data data;
		public int refCount;

		/// <summary>
		/// Calling Inc makes a new entry start at refCount 1, so it is valid as soon as it is
		/// stored.
		/// </summary>
		public ParamList(Type type, appAbilityParam.Data _data)
		{
			data = _data;
			Inc();
		}

		/// <summary>
		/// Remove deletes the entry from m_Dict as soon as this becomes false, so every entry in
		/// the dictionary has a positive count.
		/// </summary>
		public bool isValid
		{
			get{ return refCount > 0; }
		}

		public void Inc()
		{
			refCount++;
		}

		public void Dec()
		{
			refCount--;
		}
	}

	//------------------------------------------------
	/*!
	* @brief	アビリティ表示順優先度テーブル(上から優先度高)
	*/
	//------------------------------------------------
	public static Type[] SORT_PRIORITY_TABLE =
	{
		// Guard
		Type.GUARD_SHOCK_F,
		// Anti Damage
		Type.ANTI_WEATHER_THUNDER,
		Type.ANTI_WEATHER_RAIN,
		Type.ANTI_WEATHER_MIST,
		Type.ANTI_WEATHER_STORM,
		Type.ANTI_DAMAGE_FLOOR,
		
		Type.ANTI_DAMAGE_POISON,
		
		Type.ANTI_DAMAGE_EXPLOSION,
		Type.ANTI_DAMAGE_NEEDLE,
		Type.ANTI_DAMAGE_SHOCK,
		Type.ANTI_DAMAGE_FREEZE,
		
		Type.ANTI_DAMAGE_ARROW,
		Type.ANTI_DAMAGE_SLASH,
		Type.ANTI_DAMAGE_STRIKE,
		Type.ANTI_DAMAGE_STAB,
		
		Type.ANTI_DAMAGE_MAGIC_FIRE,
		Type.ANTI_DAMAGE_MAGIC_WATER,
		Type.ANTI_DAMAGE_MAGIC_FOREST,
		Type.ANTI_DAMAGE_MAGIC_LIGHT,
		Type.ANTI_DAMAGE_MAGIC_DARK,

		// Action
		Type.ACTION_BACKSTEP_INVIN,
		Type.ACTION_GUARD,
		Type.ACTION_GUARD_NOKCBACK,
		Type.ACTION_SUPERARMOR,

		// Killer
		Type.KILLER_FAIRY,
		Type.KILLER_FAIRY_M,
		Type.KILLER_FAIRY_L,
		Type.KILLER_FAIRY_EL,
		
		Type.KILLER_BEAST,
		Type.KILLER_BEAST_M,
		Type.KILLER_BEAST_L,
		Type.KILLER_BEAST_EL,
		
		Type.KILLER_STONE,
		Type.KILLER_STONE_M,
		Type.KILLER_STONE_L,
		Type.KILLER_STONE_EL,
		
		Type.KILLER_EIDOLON,
		Type.KILLER_EIDOLON_M,
		Type.KILLER_EIDOLON_L,
		Type.KILLER_EIDOLON_EL,
		
		Type.KILLER_DEVIL,
		Type.KILLER_DEVIL_M,
		Type.KILLER_DEVIL_L,
		Type.KILLER_DEVIL_EL,
		
		Type.KILLER_SUBHUM,
		Type.KILLER_SUBHUM_M,
		Type.KILLER_SUBHUM_L,
		Type.KILLER_SUBHUM_EL,
		
		Type.KILLER_ROBO,
		Type.KILLER_ROBO_M,
		Type.KILLER_ROBO_L,
		Type.KILLER_ROBO_EL,
		
		Type.KILLER_DRAGON,
		Type.KILLER_DRAGON_M,
		Type.KILLER_DRAGON_L,
		Type.KILLER_DRAGON_EL,
		
		Type.KILLER_GOD,
		Type.KILLER_GOD_M,
		Type.KILLER_GOD_L,
		Type.KILLER_GOD_EL,
		
		Type.KILLER_HUMAN,
		Type.KILLER_HUMAN_M,
		Type.KILLER_HUMAN_L,
		Type.KILLER_HUMAN_EL,
		
		Type.KILLER_UNDEAD,
		Type.KILLER_UNDEAD_M,
		Type.KILLER_UNDEAD_L,
		Type.KILLER_UNDEAD_EL,
		
		Type.KILLER_GIMMICK,
		Type.KILLER_GIMMICK_M,
		Type.KILLER_GIMMICK_L,
		Type.KILLER_GIMMICK_EL,

		Type.KILLER_FIRE,
		Type.KILLER_WATER,
		Type.KILLER_FOREST,
		Type.KILLER_LIGHT,
		Type.KILLER_DARK,
		
		// Guard
		Type.GUARD_FIRE,
		Type.GUARD_WATER,
		Type.GUARD_FOREST,
		Type.GUARD_LIGHT,
		Type.GUARD_DARK,
	};

	// リーダースキルのアニメーション優先度表
	public static Type[] SORT_PRIORITY_TABLE_LEADER_SKILL =
	{
		Type.LEADERACTION_DASHATTACK,
		Type.LEADERACTION_JUMPATTACK,
		Type.LEADERACTION_GUARDBUFF,
	};

	/// <summary>
	/// Both stay null until the first priority lookup, which builds them from the tables above.
	/// </summary>
	private static Dictionary<Type, int> abilityPriorityDict = null;
	private static Dictionary<Type, int> leaderSkillPriorityDict = null;

	//------------------------------------------------
	/*!
	* @brief	初期化
	* @param	owner	親オブジェクト
	*/
	//------------------------------------------------
	public void Initialize(appObject owner)
	{
		// The owner is set before the abilities are loaded, and the dictionary is cleared, so each
		// call starts from the owner's base abilities alone.
		SetOwner(owner);
		m_Dict.Clear();
		// If the owner's data returns a null array, nothing is added, because Add(Type[]) skips
		// null.
		Add(owner.elementBase.dataBase.GetAbilitys());
	}

	//------------------------------------------------
	/*!
	* @brief	開放
	*/
	//------------------------------------------------
	public void Release()
	{
		// Only the dictionary is emptied here. The category counters are left untouched.
		m_Dict.Clear();
	}

	//------------------------------------------------
	/*!
	* @brief	クリア
	*/
	//------------------------------------------------
	public void Clear()
	{
		m_Dict.Clear();
	}

	//------------------------------------------------
	/*!
	* @brief	アビリティタイプ参照
	* @param	id	アビリティＩＤ
	* @return	アビリティタイプ
	*/
	//------------------------------------------------
	public static Type GetType(string id)
	{
		try
		{
			// Enum.Parse is case-sensitive and also accepts numeric strings. A null or unknown
			// name throws, the empty catch swallows that, and the method falls through to NONE.
			return (Type)Enum.Parse(typeof(appAbility.Type), id);
		}
		catch
		{
		}

		return Type.NONE;
	}

	//------------------------------------------------
	/*!
	* @brief	オブジェクト参照
	* @return オブジェクト
	*/
	//------------------------------------------------
	public appObject GetOwner()
	{
		return m_Owner;
	}

	//------------------------------------------------
	/*!
	* @brief	オブジェクト設定
	* @param	owner	オブジェクト
	*/
	//------------------------------------------------
	public void SetOwner(appObject owner)
	{
		m_Owner = owner;
	}

	//------------------------------------------------
	/*!
	* @brief	アビリティ追加
	* @param	type	追加アビリティタイプ
	*/
	//------------------------------------------------
	public void Add(appAbility.Type[] types)
	{
		// Each element goes through the single-type Add, so a type that appears twice in the array
		// ends up with refCount 2.
		if (types != null)
		{
			for (int i = 0; i < types.Length; i++)
			{
				Add(types[i]);
			}
		}
	}

	//------------------------------------------------
	/*!
	* @brief	アビリティ追加
	* @param	type	追加アビリティタイプ
	*/
	//------------------------------------------------
	public void Add(appAbility.Type type)
	{
		ParamList paramList = null;
		// The first add of a type creates the entry from appAbilityParam data. Later adds only
		// bump refCount on the existing entry.
		if (!m_Dict.TryGetValue(type, out paramList))
		{
			// 新規登録
			appAbilityParam.Data data = appAbilityParam.GetData(type);
			// With no parameter data the type never enters m_Dict, so HasType stays false for it.
			// The category counters below are still changed either way.
			if (data != null)
			{
				paramList = new ParamList(type, data);
				m_Dict.Add(type, paramList);
				// CheckSum 累積加算
				sysCheatChecker.Add(data);
			}
		}
		else
		{
			// 歴史的経緯でインクリメントに意味がある。
			paramList.Inc();
		}

		// For example, adding KILLER_FIRE (124) twice gives m_HasKiller 2 and a refCount of 2.
		// Adding GUARD_FIRE (150) instead raises only m_HasGuard.
		if ((int)type >= TYPE_KILLER_TOP && (int)type <= TYPE_KILLER_LAST)
		{
			m_HasKiller++;
		}
		if ((int)type >= TYPE_GUARD_TOP && (int)type <= TYPE_GUARD_LAST)
		{
			m_HasGuard++;
		}
		if ((int)type >= TYPE_GUARD_CONDITION_TOP && (int)type <= TYPE_GUARD_CONDITION_LAST)
		{
			m_HasGuardCondition++;
		}
		if ((int)type >= TYPE_ANTI_DAMAGE_TOP && (int)type <= TYPE_ANTI_DAMAGE_LAST)
		{
			m_HasAntiDamage++;
		}
	}

	//------------------------------------------------
	/*!
	* @brief	アビリティタイプ削除
	* @param	type	アビリティタイプ
	*/
	//------------------------------------------------
	public void Remove(appAbility.Type type)
	{
		ParamList paramList = null;
		// Removing a type that has no entry changes nothing, including the counters, so extra
		// Remove calls cannot push a counter below what Add built up.
		if (m_Dict.TryGetValue(type, out paramList))
		{
			paramList.Dec();
			// If a type was added twice and removed once, refCount is 1 and the entry stays. A
			// second Remove brings refCount to 0 and deletes the entry.
			if (!paramList.isValid)
			{
				m_Dict.Remove(type);
			}
		
			if ((int)type >= TYPE_KILLER_TOP && (int)type <= TYPE_KILLER_LAST)
			{
				m_HasKiller--;
			}
			if ((int)type >= TYPE_GUARD_TOP && (int)type <= TYPE_GUARD_LAST)
			{
				m_HasGuard--;
			}
			if ((int)type >= TYPE_GUARD_CONDITION_TOP && (int)type <= TYPE_GUARD_CONDITION_LAST)
			{
				m_HasGuardCondition--;
			}
			if ((int)type >= TYPE_ANTI_DAMAGE_TOP && (int)type <= TYPE_ANTI_DAMAGE_LAST)
			{
				m_HasAntiDamage--;
			}
		}
	}

	//
	// HasAbilityの個別版。計算の切る回数を減らしたいので。
	//
	public bool HasKiller()
	{
		// This reads the counter kept by Add and Remove, so it costs no dictionary lookup.
		// CalcKiller, CalcGuard and AntiDamage use these checks to return early.
		return m_HasKiller > 0;
	}

	public bool HasGuard()
	{
		return m_HasGuard > 0;
	}

	public bool HasGuardCondition()
	{
		return m_HasGuardCondition > 0;
	}

	public bool HasAntiDamage()
	{
		return m_HasAntiDamage > 0;
	}

	//------------------------------------------------
	/*!
	* @brief	アビリティタイプを持っているか
	* @param	type	アビリティタイプ
	* @return	持っているならtrue
	*/
	//------------------------------------------------
	public bool HasType(appAbility.Type type)
	{
		// This is true exactly while the type has an entry, which implies its refCount is above
		// zero.
		if (m_Dict.ContainsKey(type))
		{
			return true;
		}

		return false;
	}

	//------------------------------------------------
	/*!
	* @brief	アビリティの値のポインタを取得
	* @param	type	アビリティタイプ
	* @return	アビリティの値のポインタ
	*/
	//------------------------------------------------
	public float[] GetValue(appAbility.Type type)
	{
		ParamList paramList = null;
		if (m_Dict.TryGetValue(type, out paramList))
		{
			// This returns whatever array the data object gives for all of the type's values. It
			// returns null when the type is absent.
			return paramList.data.GetValues();
		}

		return null;
	}

	//------------------------------------------------
	/*!
	* @brief	アビリティの値１のポインタを取得
	* @param	type	アビリティタイプ
	* @return	アビリティの値１のポインタ
	*/
	//------------------------------------------------
	public float GetValue1(appAbility.Type type)
	{
		// Every successful read also feeds the data to sysCheatChecker, just as the first Add
		// does. It returns 0 when the type is absent, so callers cannot tell an absent type from a
		// stored zero.
		ParamList paramList = null;
		if (m_Dict.TryGetValue(type, out paramList))
		{
			// CheckSum 累積加算
			sysCheatChecker.Add(paramList.data);
			return paramList.data.GetValue1();
		}

		return 0;
	}

	//------------------------------------------------
	/*!
	* @brief	アビリティの値２のポインタを取得
	* @param	type	アビリティタイプ
	* @return	アビリティの値２のポインタ
	*/
	//------------------------------------------------
	public float GetValue2(appAbility.Type type)
	{
		// This mirrors GetValue1, but for the second value.
		ParamList paramList = null;
		if (m_Dict.TryGetValue(type, out paramList))
		{
			// CheckSum 累積加算
			sysCheatChecker.Add(paramList.data);
			return paramList.data.GetValue2();
		}
		
		return 0;
	}

	//------------------------------------------------
	/*!
	* @brief	アビリティの名前を取得
	* @param	ability	アビリティ
	* @return	アビリティの名前
	*/
	//------------------------------------------------
	public static string GetName(Type ability)
	{
		// The enum name, for example "KILLER_FIRE", is the message key under the ABILITY category,
		// with "base" and "name" as the sub-keys.
		return appMessageParam.GetString(appMessageParam.Category.ABILITY, ability.ToString(), "base", "name");
	}

	//------------------------------------------------
	/*!
	* @brief	アビリティの名前を取得
	* @param	ability	アビリティ
	* @return	アビリティの配列
	*/
	//------------------------------------------------
	public static string[] GetNames(appAbility.Type[] abilites)
	{
		// Names come back in the same order as the input. A null array is not accepted, because
		// reading its Length throws.
		List<string> nameList = new List<string>();
		for (int i = 0; i < abilites.Length; i++)
		{
			nameList.Add(GetName(abilites[i]));
		}

		return nameList.ToArray();
	}

	//------------------------------------------------
	/*!
	* @brief	アクションガード計算
	* @param	ability	アビリティ
	* @param	msg		ダメージパラメータ
	*/
	//------------------------------------------------
	public static float CalcActionGuard(appAbility ability, appObject.DamageMessage.Param msg)
	{
		// 100%
		float guard = 100.0f;

		// ACTION_GUARD is checked first, so when both are present ACTION_GUARD_NOKCBACK's value is
		// ignored. With neither present, the default of 100 gives a multiplier of 1.0. A value of
		// 40 gives 0.4.
		if (ability.HasType(Type.ACTION_GUARD))
		{
			guard = ability.GetValue1(Type.ACTION_GUARD);
		}
		else if (ability.HasType(Type.ACTION_GUARD_NOKCBACK))
		{
			guard = ability.GetValue1(Type.ACTION_GUARD_NOKCBACK);
		}

		// パーセンテージから変換
		return guard * 0.01f;
	}
	
	//------------------------------------------------
	/*!
	* @brief	キラー計算
	* @param	element	要素
	* @param	ability	アビリティ
	*/
	//------------------------------------------------
	public static float CalcKiller(appObjectElement element, appAbility ability)
	{
		// Without any type in the killer range, there is no bonus and the multiplier is exactly
		// 1.0.
		if (!ability.HasKiller())
		{
			// キラー効果なし
			return 1.0f;
		}

		appCommonParam.SpeciesType speciesType = element.GetSpeciesType();
		appCommonParam.AttrType attrType = element.GetAttrType();

		// 初期0
		ParamList val = null;
		// This accumulates percentage points: at most one species tier, plus at most one attribute
		// killer.
		float killer = 0.0f;
		
		// For each species only the highest tier present is used, checked in the order EL, L, M,
		// base. For example, a beast target with both KILLER_BEAST and KILLER_BEAST_L takes only
		// the L value. Species with no case here add nothing.
		switch (speciesType)
		{
		case appCommonParam.SpeciesType.GIMMICK:
			// ギミックキラー
			if (ability.m_Dict.TryGetValue(Type.KILLER_GIMMICK_EL, out val)) {
				// 零
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_GIMMICK_L, out val)) {
				// 真
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_GIMMICK_M, out val)) {
				// 改
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_GIMMICK, out val)) {
				// 通常
				killer += val.data.GetValue1();
			} 
			break;
		case appCommonParam.SpeciesType.FAIRY:
			// 妖精キラー
			if (ability.m_Dict.TryGetValue(Type.KILLER_FAIRY_EL, out val)) {
				// 零
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_FAIRY_L, out val)) {
				// 真
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_FAIRY_M, out val)) {
				// 改
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_FAIRY, out val)) {
				// 通常
				killer += val.data.GetValue1();
			}
			break;
		case appCommonParam.SpeciesType.BEAST:
			// 獣キラー
			if (ability.m_Dict.TryGetValue(Type.KILLER_BEAST_EL, out val)) {
				// 零
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_BEAST_L, out val)) {
				// 真
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_BEAST_M, out val)) {
				// 改
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_BEAST, out val)) {
				// 通常
				killer += val.data.GetValue1();
			}
			break;
		case appCommonParam.SpeciesType.STONE:
			// 石キラー
			if (ability.m_Dict.TryGetValue(Type.KILLER_STONE_EL, out val)) {
				// 零
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_STONE_L, out val)) {
				// 真
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_STONE_M, out val)) {
				// 改
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_STONE, out val)) {
				// 通常
				killer += val.data.GetValue1();
			} 
			break;
		case appCommonParam.SpeciesType.EIDOLON:
			// 幻体キラー
			if (ability.m_Dict.TryGetValue(Type.KILLER_EIDOLON_EL, out val)) {
				// 零
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_EIDOLON_L, out val)) {
				// 真
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_EIDOLON_M, out val)) {
				// 改
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_EIDOLON, out val)) {
				// 通常
				killer += val.data.GetValue1();
			}
			break;
		case appCommonParam.SpeciesType.DEVIL:
			// 悪魔キラー
			if (ability.m_Dict.TryGetValue(Type.KILLER_DEVIL_EL, out val)) {
				// 零
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_DEVIL_L, out val)) {
				// 真
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_DEVIL_M, out val)) {
				// 改
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_DEVIL, out val)) {
				// 通常
				killer += val.data.GetValue1();
			}
			break;
		case appCommonParam.SpeciesType.SUBHUM:
			// 亜人キラー
			if (ability.m_Dict.TryGetValue(Type.KILLER_SUBHUM_EL, out val)) {
				// 零
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_SUBHUM_L, out val)) {
				// 真
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_SUBHUM_M, out val)) {
				// 改
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_SUBHUM, out val)) {
				// 通常
				killer += val.data.GetValue1();
			}
			break;
		case appCommonParam.SpeciesType.ROBO:
			// 機械キラー
			if (ability.m_Dict.TryGetValue(Type.KILLER_ROBO_EL, out val)) {
				// 零
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_ROBO_L, out val)) {
				// 真
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_ROBO_M, out val)) {
				// 改
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_ROBO, out val)) {
				// 通常
				killer += val.data.GetValue1();
			}
			break;
		case appCommonParam.SpeciesType.DRAGON:
			// 竜キラー
			if (ability.m_Dict.TryGetValue(Type.KILLER_DRAGON_EL, out val)) {
				// 零
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_DRAGON_L, out val)) {
				// 真
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_DRAGON_M, out val)) {
				// 改
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_DRAGON, out val)) {
				// 通常
				killer += val.data.GetValue1();
			}
			break;
		case appCommonParam.SpeciesType.GOD:
			// 神キラー
			if (ability.m_Dict.TryGetValue(Type.KILLER_GOD_EL, out val)) {
				// 零
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_GOD_L, out val)) {
				// 真
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_GOD_M, out val)) {
				// 改
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_GOD, out val)) {
				// 通常
				killer += val.data.GetValue1();
			}
			break;
		case appCommonParam.SpeciesType.HUMAN:
			// 人キラー
			if (ability.m_Dict.TryGetValue(Type.KILLER_HUMAN_EL, out val)) {
				// 零
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_HUMAN_L, out val)) {
				// 真
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_HUMAN_M, out val)) {
				// 改
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_HUMAN, out val)) {
				// 通常
				killer += val.data.GetValue1();
			}
			break;
		case appCommonParam.SpeciesType.UNDEAD:
			// アンデッドキラー
			if (ability.m_Dict.TryGetValue(Type.KILLER_UNDEAD_EL, out val)) {
				// 零
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_UNDEAD_L, out val)) {
				// 真
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_UNDEAD_M, out val)) {
				// 改
				killer += val.data.GetValue1();
			} else if (ability.m_Dict.TryGetValue(Type.KILLER_UNDEAD, out val)) {
				// 通常
				killer += val.data.GetValue1();
			}
			break;
		}

		// The attribute killer is added independently of the species result, so one target can
		// receive both bonuses.
		switch (attrType)
		{
		case appCommonParam.AttrType.FIRE:
			// 炎キラー
			if (ability.m_Dict.TryGetValue(Type.KILLER_FIRE, out val))
			{
				killer += val.data.GetValue1();
			}
			break;
		case appCommonParam.AttrType.WATER:
			// 水キラー
			if (ability.m_Dict.TryGetValue(Type.KILLER_WATER, out val))
			{
				killer += val.data.GetValue1();
			}
			break;
		case appCommonParam.AttrType.FOREST:
			// 樹キラー
			if (ability.m_Dict.TryGetValue(Type.KILLER_FOREST, out val))
			{
				killer += val.data.GetValue1();
			}
			break;
		case appCommonParam.AttrType.LIGHT:
			// 光キラー
			if (ability.m_Dict.TryGetValue(Type.KILLER_LIGHT, out val))
			{
				killer += val.data.GetValue1();
			}
			break;
		case appCommonParam.AttrType.DARK:
			// 闇キラー
			if (ability.m_Dict.TryGetValue(Type.KILLER_DARK, out val))
			{
				killer += val.data.GetValue1();
			}
			break;
		}

		// For example, a KILLER_BEAST_L value of 30 and a KILLER_FIRE value of 20 against a fire
		// beast give 1 + 50 × 0.01 = 1.5.
		return 1.0f + killer * 0.01f;
	}

	//------------------------------------------------
	/*!
	* @brief	ガード計算
	* @param	ability	アビリティ
	* @param	msg		ダメージパラメータ
	*/
	//------------------------------------------------
	public static float CalcGuard(appAbility ability, appObject.DamageMessage.Param msg)
	{
		// ダメージ無効
		if (AntiDamage(ability, msg))
		{
			// Full immunity from AntiDamage overrides both the attribute guard and the condition
			// guard.
			return 0.0f;
		}

		// デフォルト100.0f
		float guard = 100.0f;
		// ガード
		if (ability.HasGuard())
		{
			ParamList val = null;
			// The damage attribute picks one GUARD_* type. That type's first value replaces the
			// default of 100 as a percentage of damage taken.
			switch (msg.dmg.attr)
			{
			case appCommonParam.AttrType.FIRE:
				// 炎ガード
				if (ability.m_Dict.TryGetValue(Type.GUARD_FIRE, out val))
				{
					guard = val.data.GetValue1();
				}
				break;
			case appCommonParam.AttrType.WATER:
				// 水ガード
				if (ability.m_Dict.TryGetValue(Type.GUARD_WATER, out val))
				{
					guard = val.data.GetValue1();
				}
				break;
			case appCommonParam.AttrType.FOREST:
				// 樹ガード
				if (ability.m_Dict.TryGetValue(Type.GUARD_FOREST, out val))
				{
					guard = val.data.GetValue1();
				}
				break;
			case appCommonParam.AttrType.LIGHT:
				// 光ガード
				if (ability.m_Dict.TryGetValue(Type.GUARD_LIGHT, out val))
				{
					guard = val.data.GetValue1();
				}
				break;
			case appCommonParam.AttrType.DARK:
				// 闇ガード
				if (ability.m_Dict.TryGetValue(Type.GUARD_DARK, out val))
				{
					guard = val.data.GetValue1();
				}
				break;
			}
		}

		// デフォルト100.0f
		float conditionGuard = 100.0f;

		// Only poison, shock and freeze damage kinds are considered here. Other kinds leave
		// conditionGuard at 100.
		if (ability.HasGuardCondition())
		{
			// 条件無効
			if (msg.dmg.kind == appAttackParam.DamageKind.POISON)
			{
				// 毒
				if (ability.HasType(Type.GUARD_POISON_F))
				{
					// The _F variant ends the calculation with zero damage no matter what other
					// guards apply.
					return 0.0f;
				}
				else if (ability.HasType(Type.GUARD_POISON))
				{
					conditionGuard = ability.GetValue1(Type.GUARD_POISON);
				}
			}
			else 	if (msg.dmg.kind == appAttackParam.DamageKind.SHOCK)
			{
				// 感電
				if (ability.HasType(Type.GUARD_SHOCK_F))
				{
					return 0.0f;
				}
				else if (ability.HasType(Type.GUARD_SHOCK))
				{
					conditionGuard = ability.GetValue1(Type.GUARD_SHOCK);
				}
			
			}
			else 	if (msg.dmg.kind == appAttackParam.DamageKind.FREEZE)
			{
				// 凍結
				if (ability.HasType(Type.GUARD_FREEZE_F))
				{
					return 0.0f;
				}
				else if (ability.HasType(Type.GUARD_FREEZE))
				{
					conditionGuard = ability.GetValue1(Type.GUARD_FREEZE);
				}
			}
		}

		// The smaller of the attribute and condition percentages wins. For example, GUARD_FIRE at
		// 70 against fire poison damage with GUARD_POISON at 50 gives 50, which returns 0.5.
		if (conditionGuard < guard)
		{
			guard = conditionGuard;
		}

		// パーセンテージから変換
		return guard * 0.01f;
	}

	//------------------------------------------------
	/*!
	* @brief	ダメージ無効
	* @param	ability	アビリティ
	* @param	msg		ダメージパラメータ
	* @return	ダメージ無効ならtrue
	*/
	//------------------------------------------------
	public static bool AntiDamage(appAbility ability, appObject.DamageMessage.Param msg)
	{
		ParamList val = null;
		
		// The floor exception list is only consulted when some type in the 230 to 244 range has
		// been added.
		if (ability.HasAntiDamage())
		{
			if (ability.m_Dict.TryGetValue(Type.ANTI_DAMAGE_FLOOR, out val))
			{
				// The exception list holds damage-kind values as integers, and any match makes the
				// damage void. This lets ANTI_DAMAGE_FLOOR cover several kinds at once.
				int[] excs = val.data.GetExcs();
				
				if (excs != null)
				{
					for (int i = 0; i < excs.Length; ++i)
					{
						// The damage kind is compared through its integer value, so the list
						// entries must use the DamageKind numbering.
						if (excs[i] == (int)msg.dmg.kind)
						{
							return true;
						}
					}
				}
			}

			// Each listed damage kind maps to exactly one ANTI_DAMAGE type. Kinds not listed fall
			// through to the false below.
			switch (msg.dmg.kind)
			{
			case appAttackParam.DamageKind.POISON:
				// 毒ダメージ
				return ability.HasType(Type.ANTI_DAMAGE_POISON);
			case appAttackParam.DamageKind.EXPLOSION:
				// 爆発ダメージ
				return ability.HasType(Type.ANTI_DAMAGE_EXPLOSION);
			case appAttackParam.DamageKind.NEEDLE:
				// 針ダメージ
				return ability.HasType(Type.ANTI_DAMAGE_NEEDLE);
			case appAttackParam.DamageKind.SHOCK:
				// 感電ダメージ
				return ability.HasType(Type.ANTI_DAMAGE_SHOCK);
			case appAttackParam.DamageKind.FREEZE:
				// 凍結ダメージ
				return ability.HasType(Type.ANTI_DAMAGE_FREEZE);
			case appAttackParam.DamageKind.ARROW:
				// 矢ダメージ
				return ability.HasType(Type.ANTI_DAMAGE_ARROW);
			case appAttackParam.DamageKind.SLASH:
				// 斬撃ダメージ
				return ability.HasType(Type.ANTI_DAMAGE_SLASH);
			case appAttackParam.DamageKind.STRIKE:
				// 打撃ダメージ
				return ability.HasType(Type.ANTI_DAMAGE_STRIKE);
			case appAttackParam.DamageKind.STAB:
				// 刺突ダメージ
				return ability.HasType(Type.ANTI_DAMAGE_STAB);
			case appAttackParam.DamageKind.MAGIC_FIRE:
				// 炎魔法ダメージ無効
				return ability.HasType(Type.ANTI_DAMAGE_MAGIC_FIRE);
			case appAttackParam.DamageKind.MAGIC_WATER:
				// 水魔法ダメージ無効
				return ability.HasType(Type.ANTI_DAMAGE_MAGIC_WATER);
			case appAttackParam.DamageKind.MAGIC_FOREST:
				// 樹魔法ダメージ無効
				return ability.HasType(Type.ANTI_DAMAGE_MAGIC_FOREST);
			case appAttackParam.DamageKind.MAGIC_LIGHT:
				// 光魔法ダメージ無効
				return ability.HasType(Type.ANTI_DAMAGE_MAGIC_LIGHT);
			case appAttackParam.DamageKind.MAGIC_DARK:
				// 闇魔法ダメージ無効
				return ability.HasType(Type.ANTI_DAMAGE_MAGIC_DARK);
			}
		}
		// This is reached when no anti-damage type is counted, or when the damage kind has no case
		// above.
		return false;
	}

	//----------------------------------------------------------------
	/*!
	 * @brief	アビリティがオープンかどうかを調べる
	 * @param	type	アビリティタイプ
	 * @return	オープン可能ならtrue
	 */
	//----------------------------------------------------------------
	public static bool IsOpenAbility(Type type)
	{
		// Only the leader-only range is reported as not open; every other value, including NONE,
		// returns true.
		if (IsLeaderAbility(type))
		{
			// リーダー専用は常時オフ
			return false;
		}
		return true;
	}

	//----------------------------------------------------------------
	/*!
		@brief リーダー専用アビリティかを返す
		@param type
		@return 
	*/
	//----------------------------------------------------------------
	public static bool IsLeaderAbility(Type type)
	{
		// The inclusive bounds 290 and 292 match the LEADERACTION enum values.
		if ((int)type >= TYPE_LEADERACTION_TOP && (int)type <= TYPE_LEADERACTION_LAST)
		{
			return true;
		}
		return false;
	}

	//----------------------------------------------------------------
	/*!
		@brief アビリティのアニメーション優先度を初期化
		@return 
	*/
	//----------------------------------------------------------------
	public static void InitializeAbilityPriority()
	{
		// A new dictionary is created on every call, so calling this again rebuilds the priorities
		// from the current contents of SORT_PRIORITY_TABLE.
		abilityPriorityDict = new Dictionary<Type, int>();
		abilityPriorityDict.Clear();
		for (int i = 0; null != SORT_PRIORITY_TABLE && i < SORT_PRIORITY_TABLE.Length; i++)
		{
			Type ability = SORT_PRIORITY_TABLE[i];
			// If a type appears twice in the table, the first and lower index is kept, so its
			// higher priority wins.
			if (!abilityPriorityDict.ContainsKey(ability))
			{
				// リストは上がプライオリティが高い。よって軽い値の方が優先となる
				abilityPriorityDict.Add(ability, i);
			}
		}
	}

	//----------------------------------------------------------------
	/*!
		@brief リーダースキルのアニメーション優先度を初期化
		@return 
	*/
	//----------------------------------------------------------------
	public static void InitializeLeaderSkillPriority()
	{
		leaderSkillPriorityDict = new Dictionary<Type, int>();
		leaderSkillPriorityDict.Clear();
		for (int i = 0; null != SORT_PRIORITY_TABLE_LEADER_SKILL && i < SORT_PRIORITY_TABLE_LEADER_SKILL.Length; i++)
		{
			Type ability = SORT_PRIORITY_TABLE_LEADER_SKILL[i];
			if (!leaderSkillPriorityDict.ContainsKey(ability))
			{
				// リストは上がプライオリティが高い。よって軽い値の方が優先となる
				leaderSkillPriorityDict.Add(ability, i);
			}
		}
	}

	//----------------------------------------------------------------
	/*!
		@brief アビリティからプライオリティを取得
		@return 
	*/
	//----------------------------------------------------------------
	public static int GetSortPriorityFromAbilityType(Type type)
	{
		// The table is built lazily on the first lookup, so callers need not call
		// InitializeAbilityPriority beforehand.
		if (null == abilityPriorityDict)
		{
			// 未初期化なら初期化する
			InitializeAbilityPriority();
		}

		if(null == abilityPriorityDict)
		{
			// 未初期化。一番低い値を返す
			return int.MaxValue;
		}

		// Types missing from the table sort last. For example, GUARD_SHOCK_F gets 0 and
		// ANTI_WEATHER_THUNDER gets 1, while GUARD_POISON is not listed and gets int.MaxValue.
		if (!abilityPriorityDict.ContainsKey(type))
		{
			// 表にないタイプ
			return int.MaxValue;
		}

		return abilityPriorityDict[type];
	}

	//----------------------------------------------------------------
	/*!
		@brief リーダースキルからプライオリティを取得
		@return 
	*/
	//----------------------------------------------------------------
	public static int GetSortPriorityFromLeaderSkillType(Type type)
	{
		// This builds the leader table on first use, in the same way as the ability table.
		if (null == leaderSkillPriorityDict)
		{
			// 未初期化なら初期化する
			InitializeLeaderSkillPriority();
		}

		if(null == leaderSkillPriorityDict)
		{
			// 未初期化。一番低い値を返す
			return int.MaxValue;
		}

		// Non-leader types are absent from this table and get int.MaxValue. Otherwise
		// LEADERACTION_DASHATTACK gets 0, JUMPATTACK 1 and GUARDBUFF 2.
		if (!leaderSkillPriorityDict.ContainsKey(type))
		{
			// 表にないタイプ
			return int.MaxValue;
		}

		return leaderSkillPriorityDict[type];
	}
}
