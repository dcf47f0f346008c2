using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using MiniJSON;

/// <summary>
/// プロジェクト設定値
/// </summary>
public static class appCommonParam
{
	/// <summary>
	/// 定数カテゴリ
	/// </summary>
	public enum Category
	{
		SYSTEM,
		GAME,

		MAX,
	}

	/// <summary>
	/// 定数ベース
	/// </summary>
	public class ConstBase
	{
		private string m_Id;

		/// <summary>
		/// The base constructor calls the virtual Decode, so a subclass override runs before that
		/// subclass's own constructor body; subclasses must not rely on state set in their
		/// constructors.
		/// </summary>
		public ConstBase(string key, object val)
		{
			m_Id = key;
			Decode(key, val);
		}

		/// <summary>
		/// ID取得.
		/// </summary>
		/// <returns> The identifier.</returns>
		public string GetId()
		{
			return m_Id;
		}

		/// <summary>
		/// 文字列取得.
		/// </summary>
		/// <returns>The string.</returns>
		public virtual string GetString()
		{
			return null;
		}

		/// <summary>
		/// Boolean取得.
		/// </summary>
		/// <returns>The bool.</returns>
		public virtual bool GetBool()
		{
			return false;
		}

		/// <summary>
		/// Int取得.
		/// </summary>
		/// <returns>The int.</returns>
		public virtual int GetInt()
		{
			return 0;
		}

		/// <summary>
		/// Long取得.
		/// </summary>
		/// <returns>The long.</returns>
		public virtual long GetLong()
		{
			return 0;
		}

		/// <summary>
		/// Float取得.
		/// </summary>
		/// <returns>The float.</returns>
		public virtual float GetFloat()
		{
			return 0f;
		}

		/// <summary>
		/// デコード.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="val">Variable.</param>
		public virtual void Decode(string key, object val)
		{
		}
	}

	/// <summary>
	/// 定数ベース(BOOL)
	/// </summary>
	public class ConstBool : ConstBase
	{
		bool m_Value;

		public ConstBool(string key, object var) : base(key, var)
		{
		}

		public override string GetString()
		{
			return m_Value.ToString();
		}

		public override bool GetBool()
		{
			return m_Value;
		}

		public override long GetLong()
		{
			return (m_Value == true ? (long)1 : (long)0);
		}

		public override int GetInt()
		{
			return (m_Value == true ? 1 : 0);
		}

		public override float GetFloat()
		{
			return (m_Value == true ? (float)1 : (float)0);
		}

		public override void Decode(string key, object var)
		{
			// A non-bool value throws an InvalidCastException here.
			m_Value = (bool)var;
		}
	}

	/// <summary>
	/// 定数ベース(LONG)
	/// </summary>
	public class ConstLong : ConstBase
	{
		long m_Value;

		public ConstLong(string key, object var) : base(key, var)
		{
		}

		public override string GetString()
		{
			return m_Value.ToString();
		}

		public override bool GetBool()
		{
			// Only exactly 1 reads as true; 2 or -1 read as false.
			return (m_Value == 1);
		}

		public override long GetLong()
		{
			return m_Value;
		}

		public override int GetInt()
		{
			// Values outside the int range wrap when cast rather than being clamped.
			return (int)m_Value;
		}

		public override float GetFloat()
		{
			return m_Value;
		}

		public override void Decode(string key, object var)
		{
			// Only long and int are accepted; any other boxed type leaves the value at 0.
			if (var.GetType() == typeof(long)) {
				m_Value = (long)var;
			} else if (var.GetType() == typeof(int)) {
				m_Value = (int)var;
			}
		}
	}

	/// <summary>
	/// 定数ベース(FLOAT)
	/// </summary>
	public class ConstFloat : ConstBase
	{
		float m_Value;

		public ConstFloat(string key, object var) : base(key, var)
		{
		}

		public override string GetString()
		{
			return m_Value.ToString();
		}

		public override bool GetBool()
		{
			// Exact float comparison, so 1.0 reads as true but 0.999 reads as false.
			return (m_Value == 1);
		}

		public override long GetLong()
		{
			return (long)m_Value;
		}

		public override int GetInt()
		{
			return (int)m_Value;
		}

		public override float GetFloat()
		{
			return m_Value;
		}

		public override void Decode(string key, object var)
		{
			// JSON decimals arrive as double and are narrowed to float here; other types leave the
			// value at 0.
			if (var.GetType() == typeof(double)) {
				m_Value = (float)(double)var;
			} else if (var.GetType() == typeof(float)) {
				m_Value = (float)var;
			}
		}
	}

	/// <summary>
	/// 定数ベース(STRING)
	/// </summary>
	public class ConstString : ConstBase
	{
		string m_Value;

		public ConstString(string key, object var) : base(key, var)
		{
		}

		public override string GetString()
		{
			return m_Value;
		}

		public override void Decode(string key, object var)
		{
			// A non-string value throws an InvalidCastException here.
			m_Value = (string)var;
		}
	}

	/// <summary>
	/// 定数テーブルベース
	/// </summary>
	public class CategoryTable
	{
		string m_Id = string.Empty;
		Dictionary<string, ConstBase> m_Consts;

		public CategoryTable(string key, IDictionary json)
		{
			Decode(key, json);
		}

		/// <summary>
		/// ID取得.
		/// </summary>
		/// <returns> The identifier.</returns>
		public string GetId()
		{
			return m_Id;
		}

		/// <summary>
		/// 定数取得.
		/// </summary>
		/// <returns>The const.</returns>
		/// <param name="key">Key.</param>
		public ConstBase GetConst(string key)
		{
			if (m_Consts != null) {
				ConstBase constBase = null;
				if (m_Consts.TryGetValue(key, out constBase)) {
					return constBase;
				}
			}

			return null;
		}

		/// <summary>
		/// 定数取得(STRING)
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="key">Key.</param>
		public string GetString(string key)
		{
			// Always returns null whatever the key; use GetConst(key).GetString() to read a
			// string.
			return null;
		}

		/// <summary>
		/// デコード.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="json">Json.</param>
		public void Decode(string key, IDictionary json)
		{
			// On a null or empty section the table keeps an empty id and a null dictionary, so
			// every lookup returns null.
			if (json == null || json.Count == 0) {
				return;
			}

			m_Id = key;
			m_Consts = new Dictionary<string, ConstBase>();

			IDictionaryEnumerator iEnumerator = json.GetEnumerator();

			while (iEnumerator.MoveNext()) {

				string cKey = (string)iEnumerator.Key;

				// The first occurrence of a key wins and later duplicates are skipped, which keeps
				// Add from throwing.
				if (m_Consts.ContainsKey(cKey) == true) {
					continue;
				}

				// A null JSON value throws here; arrays and objects match no branch and are
				// dropped silently.
				System.Type valType = iEnumerator.Value.GetType();
				// 数値
				if (valType == typeof(int) || valType == typeof(long)) {
					m_Consts.Add(cKey, new ConstLong(cKey, iEnumerator.Value));
				}
				// 小数点
				else if (valType == typeof(float) || valType == typeof(double)) {
					m_Consts.Add(cKey, new ConstFloat(cKey, iEnumerator.Value));
				}
				// ブーリアン
				else if (valType == typeof(bool)) {
					m_Consts.Add(cKey, new ConstBool(cKey, iEnumerator.Value));
				}
				// 文字列
				else if (valType == typeof(string)) {
					m_Consts.Add(cKey, new ConstString(cKey, iEnumerator.Value));
				}
			}
		}
	}

	// 最大プレイヤー数
	public static int PLAYER_MAX = 3;

	// 復活の祈りMax.
	public static int REVIVE_MAX = PLAYER_MAX;

	//救助するMax.
	public static int RESCUE_MAX = PLAYER_MAX;

	/// <summary>
	/// The array position is the sort priority, so reordering entries changes sort order; species
	/// missing from it sort last.
	/// </summary>
	public static readonly SpeciesType[] SPECIES_SORT_PRIORITY_TABLE = new SpeciesType[] {
		SpeciesType.FAIRY,
		SpeciesType.HUMAN,
		SpeciesType.BEAST,
		SpeciesType.STONE,
		SpeciesType.EIDOLON,
		SpeciesType.DEVIL,
		SpeciesType.SUBHUM,
		SpeciesType.ROBO,
		SpeciesType.GOD,
		SpeciesType.DRAGON,
		SpeciesType.GIMMICK,
		SpeciesType.UNDEAD,
	};

	public const int UNIT_LIFT_RARITY = 5;

	public const int FRAME_RAINBOW_RARITY = 6;

	public enum SpeciesType
	{
		NONE = 0,
		//GIMMICK
		GIMMICK	   = 10,	//ギミック
				   
		//CHARACTER
		FAIRY  = 100,	//妖精族		ウール
		BEAST  = 101,	//獣人族		リヒト
		STONE  = 102,	//魔石族		ウォル
		EIDOLON = 103,	//幻創族		アズァロ
		DEVIL  = 104,    //悪魔族		シャデリン
		SUBHUM = 105,    //亜人族
		ROBO   = 106,    //メカニック
		DRAGON = 107,    //ドラゴン
		GOD    = 108,    //神族
		HUMAN  = 109,    //人間族
		UNDEAD = 110,    //アンデッド
		MAX,
	};

	public enum SexType
	{
		NONE = 0,
		MAN,
		WOMAN
	};

	// 天候データ
	public static int INVALID_WEATHER_ID = 0;	//無効なデータ
	public static int WEATHER_THUNDER    = 1;    //雷
	public static int WEATHER_MIST		= 2;	//霧
	public static int WEATHER_RAIN		= 3;	//雨
	public static int WEATHER_STORM		= 4;	//嵐
	
	/// <summary>
	/// テーブル
	/// </summary>
	static CategoryTable[] m_CategoryTable = null;

	/// <summary>
	/// 有効テーブルの所持状態
	/// </summary>
	public static bool isValid {
		get {
			return (m_CategoryTable != null);
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public static void Initialize()
	{
		// Must run before Load or Decode, which index into this array and would otherwise throw.
		m_CategoryTable = new CategoryTable[(int)Category.MAX];

		// セーフモードの時はガベージコレクション.
		if(appPlayerPrefs.GetSafeMode() == true)
		{
			System.GC.Collect();
		}
	}

	/// <summary>
	/// 読み込み処理.
	/// </summary>
	public static IEnumerator Load()
	{
		sysAssetLoader.RequestInfo req = appAsset.loader.LoadBuiltin("params/common.txt", null);

		while(req.isBusy == true)
		{
			yield return null;
		}

		string text = req.GetText();

		if(string.IsNullOrEmpty(text) == false)
		{
			// Wrapping the text in brackets makes a single top-level object parse as a one-element
			// list; only the first element is used by Decode.
			if(text[0] != '[')
			{	
				//頭に[をつけて複数のjsonを読み込めるようにする
				var builder = new System.Text.StringBuilder(text);
				builder.Insert(0, '[');
				builder.Insert(builder.Length, ']');
				text = builder.ToString ();
			}

			// デコード.
			if(Decode((IList)MiniJSON.Json.Deserialize(text)) == false)
			{
				appDebugMenu.LogError("デコードに失敗 > " + req.name);
			}
		}
		else
		{
			appDebugMenu.LogError("ファイルロードに失敗 > " + req.name);
			// On a missing file the coroutine never finishes, so loading halts here instead of
			// continuing with default values.
			for (;;)
			{
				yield return null;
			}
		}
		// A missing "movspd" yields 0 and makes this positive infinity; with movspd 2, the base is
		// 0.5.
		MOV_SPEED_BASE = 1f / GetConstFloat(Category.GAME, "movspd");	//見たまんますぎるが一応記録立てとく.
		
		//ダッシュタイミングの最大距離
		RUN2DASH_TIME = GetConstFloat(Category.GAME, "run2dash_time");
		//ダッシュ移動時間
		DASH_TIME = GetConstFloat(Category.GAME, "dash_time");
		//ダメージ時の振動インターバル(前回の振動移動量に対する現在の移動量)
		DAMAGE_SHAKE_INTERVAL = GetConstFloat(Category.GAME, "damage_shake_interval");
		
		//ガードのバフ効果時間
		GUARD_LV1_TIME = GetConstFloat(Category.GAME, "guard1_buf_time");
		//ガードのバフ攻撃力倍率
		GUARD_LV1_POW = GetConstFloat(Category.GAME, "guard1_buf_pow");
		//ガードのダメージに対する倍率
		GUARD_LV1_DMGCUT = GetConstFloat(Category.GAME, "guard1_dmgcut");
		//ガードのバフ効果時間
		GUARD_LV2_TIME = GetConstFloat(Category.GAME, "guard2_buf_time");
		//ガードのバフ攻撃力倍率
		GUARD_LV2_POW = GetConstFloat(Category.GAME, "guard2_buf_pow");
		//ガードのダメージに対する倍率
		GUARD_LV2_DMGCUT = GetConstFloat(Category.GAME, "guard2_dmgcut");
		//ガードのバフ効果時間
		GUARD_LV3_TIME = GetConstFloat(Category.GAME, "guard3_buf_time");
		//ガードのバフ攻撃力倍率
		GUARD_LV3_POW = GetConstFloat(Category.GAME, "guard3_buf_pow");
		//ガードのダメージに対する倍率
		GUARD_LV3_DMGCUT = GetConstFloat(Category.GAME, "guard3_dmgcut");
		//ジャストガードの受付時間
		JUSTGUARD_TIME = GetConstFloat(Category.GAME, "justguard_time");
		
		text = null;

		// セーフモードの時はガベージコレクション.
		if(appPlayerPrefs.GetSafeMode() == true)
		{
			System.GC.Collect();
		}

		req.Unload();
	}

	/// <summary>
	/// デコード.
	/// </summary>
	/// <param name="json">Json.</param>
	public static bool Decode(IList json)
	{
		if(json == null || json.Count == 0)
		{
			return false;
		}

		// The cast throws if the first element is not an object; a missing "system" or "game" key
		// gives a table with no constants.
		IDictionary top = (IDictionary)json[0];

		// System
		m_CategoryTable[(int)Category.SYSTEM] = new CategoryTable("system", (IDictionary)top["system"]);
		// Game
		m_CategoryTable[(int)Category.GAME  ] = new CategoryTable("game"  , (IDictionary)top["game"]);

		return true;
	}

	/// <summary>
	/// カテゴリテーブル取得.
	/// </summary>
	/// <returns>The category table.</returns>
	/// <param name="category">Category.</param>
	public static CategoryTable GetCategoryTable(Category category)
	{
		// Throws if Initialize has not run.
		return m_CategoryTable[(int)category];
	}

	/// <summary>
	/// 定数取得.
	/// </summary>
	/// <returns>The const.</returns>
	/// <param name="category">Category.</param>
	/// <param name="key">Key.</param>
	public static ConstBase GetConst(Category category, string key)
	{
		CategoryTable table = m_CategoryTable[(int)category];
		// A category not loaded yet returns null instead of throwing.
		return table != null ? table.GetConst(key) : null;
	}

	/// <summary>
	/// 定数(Bool)取得.
	/// </summary>
	/// <returns>The const bool.</returns>
	/// <param name="category">Category.</param>
	/// <param name="key">Key.</param>
	public static bool GetConstBool(Category category, string key)
	{
		ConstBase constBase = GetConst(category, key);
		return (constBase != null ? constBase.GetBool() : false);
	}

	/// <summary>
	/// 定数(Int)取得.
	/// </summary>
	/// <returns>The const int.</returns>
	/// <param name="category">Category.</param>
	/// <param name="key">Key.</param>
	public static int GetConstInt(Category category, string key)
	{
		ConstBase constBase = GetConst(category, key);
		return (constBase != null ? constBase.GetInt() : 0);
	}

	/// <summary>
	/// 定数(Long)取得.
	/// </summary>
	/// <returns>The const int.</returns>
	/// <param name="category">Category.</param>
	/// <param name="key">Key.</param>
	public static long GetConstLong(Category category, string key)
	{
		ConstBase constBase = GetConst(category, key);
		return constBase != null ? constBase.GetLong() : 0;
	}

	/// <summary>
	/// 定数(Float)取得.
	/// </summary>
	/// <returns>The const int.</returns>
	/// <param name="category">Category.</param>
	/// <param name="key">Key.</param>
	public static float GetConstFloat(Category category, string key)
	{
		ConstBase constBase = GetConst(category, key);
		return (float)(constBase != null ? constBase.GetFloat() : 0f);
	}

	/// <summary>
	/// 定数(String)取得.
	/// </summary>
	/// <returns>The const string.</returns>
	/// <param name="category">Category.</param>
	/// <param name="key">Key.</param>
	public static string GetConstString(Category category, string key)
	{
		ConstBase constBase = GetConst(category, key);
		// A missing key gives an empty string, while a present non-string constant that does not
		// override GetString gives null.
		return constBase != null ? constBase.GetString() : string.Empty;
	}

	/// <summary>
	/// 表示深度取得.
	/// </summary>
	/// <returns>The depth.</returns>
	/// <param name="renderDepth">Render depth.</param>
	public static float GetDepth(RenderDepth renderDepth)
	{
		// Each enum unit is one tenth of a depth unit, so STAGE_FAR (-100) gives -10 and
		// OBJECT_LAYER_2 (500) gives 50.
		float depth = (int)renderDepth;
		return depth * 0.1f;
	}

	/// <summary>
	/// 属性種別取得.
	/// </summary>
	/// <returns>The attr type.</returns>
	/// <param name="id">Identifier.</param>
	public static AttrType GetAttrType(string id)
	{
		if(string.IsNullOrEmpty(id) == false)
		{
			// The match is on string hash codes, so it is case-sensitive and a hash collision
			// could return the wrong type; NONE itself is also a valid match.
			int hash = id.GetHashCode();
			for(int i = 0; i < (int)AttrType.MAX; ++i)
			{
				AttrType type = (AttrType)i;
				if(hash == type.ToString().GetHashCode())
				{
					return type;
				}
			}
		}
		return AttrType.NONE;
	}

	/// <summary>
	/// 属性補正値計算.
	/// </summary>
	/// <returns>The attr rate.</returns>
	/// <param name="dmgType">被ダメージ側の属性.</param>
	/// <param name="atkType">攻撃側の属性.</param>
	public static float CalcAttrType(AttrType dmgType, AttrType atkType)
	{
		// Rows are indexed by attacker and columns by defender, the reverse of the parameter
		// order; values of MAX or beyond are out of range.
		return ATTR_RATE[(int)atkType, (int)dmgType];
	}

	/// <summary>
	/// 職業種別取得.
	/// </summary>
	/// <returns>The job type.</returns>
	/// <param name="id">Identifier.</param>
	public static JobType GetJobType(string id)
	{
		if(string.IsNullOrEmpty(id) == false)
		{
			int hash = id.GetHashCode();
			for(int i = 0; i < (int)JobType.MAX; ++i)
			{
				JobType type = (JobType)i;
				if(hash == type.ToString().GetHashCode())
				{
					return type;
				}
			}
		}
		return JobType.NONE;
	}

	/// <summary>
	/// 武器種別から射程種別取得.
	/// </summary>
	/// <returns>The range type.</returns>
	/// <param name="weaponType">Weapon type.</param>
	public static RangeType GetRangeType(WeaponType weaponType)
	{
		if(weaponType == WeaponType.SWORD || weaponType == WeaponType.AX || weaponType == WeaponType.SPEAR || weaponType == WeaponType.THROW)
		{
			return RangeType.SHORT;
		}
		if(weaponType == WeaponType.MAGIC || weaponType == WeaponType.BOW || weaponType == WeaponType.CANNON)
		{
			return RangeType.LONG;
		}
		// NONE, MAX and any unlisted weapon fall back to short range.
		return RangeType.SHORT;
	}

	/// <summary>
	/// 種族からソート優先度取得.
	/// </summary>
	/// <returns>The sort priority.</returns>
	/// <param name="type">Species type.</param>
	public static int GetSortPriorityFromSpecies(SpeciesType type)
	{
		int index = System.Array.FindIndex(SPECIES_SORT_PRIORITY_TABLE, o => o == type);
		// int.MaxValue puts unlisted species such as NONE after every listed one.
		return index >= 0 ? index : int.MaxValue;
	}

	/// <summary>
	/// 表示レイヤー値定義
	/// </summary>
	public enum RenderDepth
	{
		NONE = 0,
		STAGE_FAR	   = -100,													// ■■■■背景 遠■■■■
		STAGE_NEAR	   = STAGE_FAR  + 50,										// ■■■■背景 近■■■■
		STAGE_GROUND   = STAGE_NEAR + 50,						 				// ■■■■背景 地面■■■■
		ENERGY_BOMB	= STAGE_GROUND +  5,									// ■■■■体力ボム■■■■
		PLAYER_4	   = ENERGY_BOMB  +  5,										// ■■■■プレイヤー４■■■■(最後尾)
		PLAYER_3	   = PLAYER_4	  + 10,										// ■■■■プレイヤー３■■■■
		PLAYER_2	   = PLAYER_3	  + 10,										// ■■■■プレイヤー２■■■■
		PLAYER_1	   = PLAYER_2	  + 10,										// ■■■■プレイヤー１■■■■
		TREASUREBOX	   = PLAYER_1     +  5,									// ■■■■宝箱■■■■
		/// <summary>
		/// Several members are spaced relative to STAGE_GROUND (-50) and overlap the player band;
		/// GIMMICK_NEAR is 0, the same value as NONE and OBJECT_LAYER_1.
		/// </summary>
		GIMMICK_NEAR   = STAGE_GROUND + 50,										// ■■■■ギミック 近■■■■
		CHARA_S		   = STAGE_GROUND + 56,
		CHARA_M		   = STAGE_GROUND + 57,										// ■■■■キャラクター M■■■■
		CHARA_L		   = STAGE_GROUND + 60,										// ■■■■キャラクター L■■■■
		CHARA_LL	   = STAGE_GROUND + 63,										// ■■■■キャラクター LL■■■■
		GIMMICK_ATTACK = STAGE_GROUND + 80,										// ■■■■ギミック 攻撃■■■■
		GIMMICK		   = STAGE_GROUND + 90,										// ■■■■ギミック■■■■
		CHARA_BOSS	   = PLAYER_4 + 105,										// ■■■■キャラクター ボス■■■■
		BACK_OFFSET	   = CHARA_L  + 10,											// ■■■■バック演出オフセット■■■■

		DEBUG_PLANE    = 180,													// ■■■■デバッグ用平面■■■■

		/// <summary>
		/// Shares the value 0 with NONE, so ToString on either may print either name.
		/// </summary>
		OBJECT_LAYER_1 = 0,														// ■■■■Object 描画レイヤー 1
		OBJECT_LAYER_2 = 500,													// ■■■■Object 描画レイヤー 2
		OBJECT_LAYER_3 = 1000,													// ■■■■Object 描画レイヤー 3
	}

	/// <summary> 描画レベル </summary>
	public enum RenderLevel
	{
		LOW,
		HIGH
	}

	/// <summary> 攻撃種別 </summary>
	public enum AttackType
	{
		NONE = 0,
		//
		BARRAGE,	//弾
		CHARGE,		//範囲
		//
		MAX
	};

	/// <summary> 属性種別 </summary>
	public enum AttrType
	{
		NONE = 0, 
		//
		FIRE,	// 炎
		WATER,	// 水
		FOREST,	// 森
		LIGHT,	// 光
		DARK,	// 闇
		//
		MAX,
		ALL = MAX,	// 全属性
	};

	public enum WeaponType
	{
		NONE = 0,
		SWORD,
		AX,
		SPEAR,
		THROW,
		MAGIC,
		BOW,
		CANNON,
		MAX,
		// 別名
		SLASHING = AX,
		BREAKER = THROW,
		SHOOT = CANNON,
	};

	public enum JobType
	{
		NONE = 0,
		FIGHTER,
		WARRIOR,
		LANCER,
		ARCHER,
		BLACK_MAGE,
		BERSERKER,
		FENCER,
		ASSASSIN,
		SAMURAI,
		GRAPPLER,
		REAPER,
		HOLY_KNIGHT,
		SOLDIER,
		GUARDIAN,
		EXECUTIONER,
		SNIPER,
		GUNNER,
		DESTROYER,
		CANNONEER,
		SHOOTER,
		WHITE_MAGE,
		SUMMONER,
		NECROMANCER,
		NINJA,
		ESPER,
		MAX
	}

	/// <summary> 属性種別補正値 </summary>
	static float[,] ATTR_RATE = new float[,] { { 1, 1   , 1  , 1  , 1  , 1  },
												 { 1, 1   , 0.7f,1.3f, 1  , 1  },
												 { 1, 1.3f, 1  , 0.7f, 1  , 1  },
												 { 1, 0.7f, 1.3f, 1  , 1  , 1  },
												 { 1, 1   , 1  , 1  , 1  , 1.3f},
												 { 1, 1   , 1  , 1  , 1.3f, 1  },};

	public enum RangeType
	{
		NONE = 0,
		SHORT,
		MIDDLE,
		LONG
	}

	/// <summary> 移動速度ベース </summary>
	public static ObscuredFloat MOV_SPEED_BASE = 1.0f;

	/// <summary> ドロップタイプ </summary>
	public enum DropType
	{
		NONE = 0,
		DEAD,
		DAMAGE,
		BLOW,
	};

	/// <summary> 宝箱種別 </summary>
	public enum TreasureBoxType
	{
		NONE = 0,
		BOX01,
		BOX02,
		DAMAGE_BOX_NORMAL,
		DAMAGE_BOX_RARE,
	};

	/// <summary> アイテム種別 </summary>
	public enum ItemType
	{
		NONE = 0,
		MONEY,			// 所持金
		COIN,			// ジェム
		INGAME,			// ゲーム内アイテム
		CHARA,			// キャラクター
		BUILDUP,		// 強化素材
		EVOLUTION,		// 進化合成
		QUEST_TICKET,	// クエストチケット
		CRYSTAL_SHARD,	// エレメントの欠片
		CRYSTAL,		// エレメント
		FRIEND_POINT,	// フレンドポイント
		TICKET = QUEST_TICKET,	// チケット
	};

	/// <summary> 勧誘結果 </summary>
	public enum RecruitResult
	{
		NONE,			// なし
		COUNTMAX,		// 3名以上
		RECRUIT_NG,		// 勧誘NG
		REJECT,			// 断られた
		ACCEPT,			// OK
	};

	/// <summary> キャラ種別 </summary>
	public enum CharaCategory
	{
		USER = 1,	// 自キャラ
		ENEMY,		// 敵キャラ
		BOSS,		// BOSS
	};

	/// <summary>
	/// 報酬種別
	/// </summary>
	public enum QuestReward
	{
		NONE,
		PAY_STONE,		// 魔法石
	};

	/// <summary>
	/// クエスト発見条件
	/// </summary>
	public enum QuestDispCond
	{
		SINGLE_MULTI,
		SINGLE,			// 一人用クエスト
		MULTI,			// マルチプレイクエスト
		NONE = SINGLE_MULTI,	// 指定なし
	};

	/// <summary>
	/// 天候
	/// </summary>
	public enum WeatherType
	{
		NONE = 0,
		THUNDER,		// 雷
		MIST,			// 霧
		RAIN,			// 雨
		STORM,			// 嵐
		// 別名
		Lightning = THUNDER,
		Fog = MIST,
		Rain = RAIN,
		Storm = STORM,
	};

	/// <summary>
	/// 天候予報
	/// </summary>
	public enum WeatherReportId
	{
		NONE = 0,

		THUNDER,
		MIST,
		RAIN,
		STORM,

		SOMETIME_THUNDER,
		SOMETIME_MIST,
		SOMETIME_RAIN,
		SOMETIME_STORM,

		THUNDER_MIST,
		THUNDER_RAIN,
		THUNDER_STORM,

		MIST_RAIN,
		MIST_STORM,

		RAIN_STORM,

		THUNDER_MIST_RAIN,
		THUNDER_MIST_STORM,
		THUNDER_RAIN_STORM,

		MIST_RAIN_STORM,
	};

	/// <summary>
	/// 天気パターン
	/// </summary>
	public enum WeatherPatternId
	{
		NONE = -1,
		PAT_A,
		PAT_B,
		PAT_C,
		PAT_D,
		PAT_E,
		PAT_F,
		PAT_G,
		PAT_H,
	};

	/// <summary>
	/// 天候シフトタイプ
	/// </summary>
	public enum WeatherLaunchType
	{
		NONE = 0,
		LEFT_INJECT,	// 左から遷移
		RIGHT_INJECT,	// 右から遷移
	}

	/// <summary>
	/// イベント種別(サーバから送られてくるデータと一致させる)
	/// </summary>
	public enum EventTypeId
	{
		NONE = 0,
		OPEN,			// OPEN
		WEATHER,		// 天候
		TEXT,			// テキスト
		EXP_DOUBLE,		// 獲得経験値 2倍
		GOLD_DOUBLE,	// 獲得ゴールド 2倍
		DROP_TRIPLE,	// ドロップ率 3倍
		STAMINA_HALF,	// 消費スタミナ 1/2
		DROP_DOUBLE,	// ドロップ率 2倍

	};

	/// <summary>
	/// マップ種
	/// </summary>
	public enum StageCategory
	{
		NORMAL,
		EVENT,
		TICKET,
		HARD,
		DEBUG = 99
	};

	/// <summary>
	/// マップタイプ
	/// </summary>
	public enum StageType
	{
		NORMAL = 0,				// 通常
		KAME_FORECAST = 10,		// カメクエ予報
		KAME = 11,				// カメクエ
		RARE_KAME_FORECAST = 12,// レアカメクエ予報
		RARE_KAME = 13,			// レアカメクエ
		DAY = 20,				// 期間限定
		ADVENT_4 = 30,			// 四元降臨
		ADVENT_5 = 31,			// 五元降臨
		DEBUG = -1,				// デバッグ用
	};

	/// <summary>
	/// マップ結果
	/// </summary>
	public enum StageResult
	{
		NONE = 0,
		GAMECLEAR,
		GAMEOVER,
		TIMEOVER
	}

	//-------------------------------------------------
	//アニメーション関連
	//-------------------------------------------------
	///<summary>ダッシュタイミングの最大距離</summary>
	static public ObscuredFloat RUN2DASH_TIME		= 0.8f;
	///<summary>ダッシュ移動時間</summary>
	static public ObscuredFloat DASH_TIME			= 0.5f;
	///<summary>ダメージ時の振動インターバル(前回の振動移動量に対する現在の移動量)</summary>
	static public ObscuredFloat DAMAGE_SHAKE_INTERVAL = 0.2f;
	///<summary>ガード(貫通維持)の効果時間</summary>
	static public ObscuredFloat GUARD_LV1_TIME		= 10f;
	///<summary>ガード(貫通強化)の効果時間</summary>
	static public ObscuredFloat GUARD_LV2_TIME		= 15f;
	///<summary>ガード(万能)の効果時間</summary>
	static public ObscuredFloat GUARD_LV3_TIME		= 20f;
	///<summary>ガード(貫通維持)の攻撃力バフ効果倍率</summary>
	static public ObscuredFloat GUARD_LV1_POW		= 1.1f;
	///<summary>ガード(貫通強化)の攻撃力バフ効果倍率</summary>
	static public ObscuredFloat GUARD_LV2_POW		= 1.2f;
	///<summary>ガード(万能)の攻撃力バフ効果倍率</summary>
	static public ObscuredFloat GUARD_LV3_POW		= 1.3f;
	///<summary>ガード(貫通維持)のダメージカット倍率</summary>
	static public ObscuredFloat GUARD_LV1_DMGCUT		= 0f;
	///<summary>ガード(貫通強化)のダメージカット倍率</summary>
	static public ObscuredFloat GUARD_LV2_DMGCUT		= 0f;
	///<summary>ガード(万能)のダメージカット倍率</summary>
	static public ObscuredFloat GUARD_LV3_DMGCUT		= 0f;
	///<summary>ジャストガードの受付時間</summary>
	static public ObscuredFloat JUSTGUARD_TIME		= 0.1f;
	//-------------------------------------------------

	public static string STAMINA		= "stmn";					// 1回復分の時間
	public static string FIRST_BOX		= "first_box";				// 初期所持数
	public static string MAX_BOX		= "max_box";				// 最大所持数
	public static string ADD_BOX		= "add_box";				// 1回の追加分
	public static string CONTRACT_VER	= "contract_ver";			// 最新バージョン
	public static string FORBID_BUY		= "forbid_buy";				// 購入禁止
	public static string ATTACK_SPEED	= "atkspd";					// ベース攻撃速度
	public static string ANGER_ATTACK_VALUE = "angatk_val";         // 怒り累積攻撃速度率：ベース利用値(攻撃計算後)
	public static string ANGER_DAMAGE_VALUE = "angdmg_val";         // 怒り被ダメ軽減率：ベース利用値(被攻撃計算後)
	public static string GUARD_TIME		= "guard_time";				// ガードモーション時間
	public static string GUARD_WAIT		= "guard_wait";				// ガード待機時間
	public static string GUARD_DAMAGE_RATE = "guard_rate";			// ガード失敗時ダメージ率
	public static string JUMP_SPEED		= "jumpspd";				// ジャンプ高さ
	public static string JUMP_SPEED_L	= "jumpspd_l";				// ダッシュ時のジャンプ高さ
	public static string BLOW_UPPER_SPEED = "blowspd_up";			// ふっとび時の上昇スピード
	public static string LRANGE_CHECK_DIST = "lrange_checkdist";	// 遠距離攻撃記録距離
	public static string LRANGE_MOVE_TIME = "lrange_movetime";		// 遠距離攻撃記録移動にかかる時間
	public static string DAMAGE_TREASURE_RATE = "damage_treasure";	// ダメージタイプの宝箱が出現する割合	
	public static string BOSS_BGM_CHANGE_RATE = "change_bgm_boss";	// ボスを倒すと曲が変わる確率
}
