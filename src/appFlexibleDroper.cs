/*
 * Drives adaptive item drops from two meters kept in static fields: a hate meter fed by damage
 * events and low life, and an excite meter fed by attacks. Other code reports events through the
 * static setters, and Update reads them each frame. When a meter reaches the current area's
 * maximum, Update makes a weighted pick between a heart and a level 1–3 power-up, creates the
 * item, and resets that meter. Initialize must run first, because the Hate and Excite properties
 * index the area array it loads.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Application/FlexibleDroper/appFlexibleDroper")]
public class appFlexibleDroper
{
	appTeam m_Team = null;
	static int m_AreaIndex = 0;

	/// <summary>
	/// Indexed by m_AreaIndex through Hate and Excite, so any use of those properties before
	/// Initialize has no array to read.
	/// </summary>
	static appStageSetting.AreaInfo[] m_AreaInfo = null;
    bool m_LifeLow = false;
    /// <summary>
    /// One-shot guard so that low life raises hate only once per area; Setup re-arms it.
    /// </summary>
    bool m_LifeLowFirst = true;
	static int m_DropHate = 0;
	static int m_ExcitePoint = 0;
    int m_PrevAreaIndex = 0;
    static bool m_OnDamage = false;
	static bool m_HighDamage = false;
	/// <summary>
	/// Spawn position for hate drops, but CreateHeart and CreatePowerUp replace x and y with random
	/// values, so only its z survives.
	/// </summary>
	static Vector3 m_OnAttackPos;

	/// <summary>
	/// Equal ints count as the same candidate in the selectors built below.
	/// </summary>
	static sysProbSelector<int>.Compare m_HateDropCompare = (p1, p2) => { return p1 == p2; };
	static sysProbSelector<int>.Compare m_ExciteDropCompare = (p1, p2) => { return p1 == p2; };
	static sysProbSelector<int>.Compare m_WeaponCompare = (p1, p2) => { return p1 == p2; };

    /// <summary>
    /// Resets the static meters, so constructing a second instance also clears the state seen by
    /// the first.
    /// </summary>
    public appFlexibleDroper(appTeam team) {
		m_Team = team;

        m_AreaIndex = 0;
        m_AreaInfo = null;
		m_ExcitePoint = 0;
		m_DropHate = 0;
    }

    public static appStageSetting.ParamIngameDropHate Hate { get { return m_AreaInfo[m_AreaIndex].ingameDropHate; } }
    public static appStageSetting.ParamIngameDropExcite Excite { get { return m_AreaInfo[m_AreaIndex].ingameDropExcite; } }
    public bool IsHateDrop { get { return m_DropHate >= Hate.HateMax; } }
    public bool IsExcite { get { return m_ExcitePoint >= Excite.ExciteMax; } }

	public static bool OnDamage { get { return m_OnDamage; } set { m_OnDamage = value; } }
	public static float Damage {
		set {
			// HighDamage is in units of 1/10000 of max life: with HighDamage 2500 and max life
			// 1000, any damage above 250 sets the flag, which CheckHate consumes.
			if (value > appTeamManager.localPlayer.GetLifeMax() * (Hate.HighDamage / 10000.0f)) {
				m_HighDamage = true;
			}
		}
	}
	public static bool OnAttack {
		set {
			// The assigned value is ignored; each assignment adds a random amount to the excite
			// meter.
			m_ExcitePoint += UnityEngine.Random.Range(Excite.ExciteUpOnDamageMin, Excite.ExciteUpOnDamageMax);
		}
	}
	public static Vector3 OnAttackPos { set { m_OnAttackPos = value; } }

    public void Initialize()
    {
        m_AreaIndex = 0;
        m_AreaInfo = m_Team.stageSetting.GetAreaInfos();
    }

    public void Release()
    {
    }

    public void Update()
    {
		if (m_AreaInfo == null) return;
		if (m_Team == null) return;
		appStageSetting setting = m_Team.stageSetting;
		if (setting == null) return;
		if (appStageSetting.IsLocalAreaLoad()) return;

		appCharaElement bossElement = setting.GetBossElementCurrent();
		if (bossElement != null) {
			// While the current boss is dead, neither meter is advanced or checked.
			if (bossElement.isDead) return;
		}

		m_AreaIndex = setting.GetCurrentAreaIndex();

        // 更新
        if (m_PrevAreaIndex != m_AreaIndex)
        {
            // Re-arms the low-life bonus when the area changes; m_PrevAreaIndex starts at 0, so
            // entering area 0 calls nothing, and m_LifeLowFirst already starts true.
            Setup();
            m_PrevAreaIndex = m_AreaIndex;
        }

        // 状況判断
        CheckSituation();

        // 即死の危機(HateDrop)
        CheckHate();
        // CheckSituation runs before CheckHate, so low life detected this frame already counts
        // toward this check.
        if (IsHateDrop)
        {
			sysProbSelector<int> droper = new sysProbSelector<int>(m_HateDropCompare);
			droper.Initialize();
			droper.Add(0, Hate.HeartDropWeight);
			droper.Add(1, Hate.Pow1DropWeight);
			droper.Add(2, Hate.Pow2DropWeight);
			droper.Add(3, Hate.Pow3DropWeight);
			// 0 drops a heart; 1–3 drop a power-up of that level at the last attack position.
			switch (droper.Select()) {
			case 0: CreateHeart(m_OnAttackPos); break;
			case 1: CreatePowerUp(1, m_OnAttackPos); break;
			case 2: CreatePowerUp(2, m_OnAttackPos); break;
			case 3: CreatePowerUp(3, m_OnAttackPos); break;
			}

			m_DropHate = 0;
		}
        
        // 爽快タイム終了(ExciteDrop)
        if (IsExcite)
        {
			sysProbSelector<int> droper = new sysProbSelector<int>(m_ExciteDropCompare);
			droper.Initialize();
			droper.Add(0, Excite.HeartDropWeight);
			droper.Add(1, Excite.Pow1DropWeight);
			droper.Add(2, Excite.Pow2DropWeight);
			droper.Add(3, Excite.Pow3DropWeight);
			// Excite drops use the position of the local player's rightmost object instead of the
			// attack position.
			Vector3 pos = appTeamManager.localPlayer.GetObjectMostRight().GetPos();
			switch (droper.Select()) {
			case 0: CreateHeart(pos); break;
			case 1: CreatePowerUp(1, pos); break;
			case 2: CreatePowerUp(2, pos); break;
			case 3: CreatePowerUp(3, pos); break;
			}

			m_ExcitePoint = 0;
        }
    }

	public void Setup()
	{
        m_LifeLowFirst = true;
        m_LifeLow = false;
	}

	public void CheckSituation()
	{
		float life = appTeamManager.localPlayer.GetLife();
		// LifeLowRate is a percentage: a rate of 30 with max life 500 gives 150.
		float criteriaLife = (Hate.LifeLowRate / 100.0f) * appTeamManager.localPlayer.GetLifeMax();
		if (life < criteriaLife) {
			m_LifeLow = true;
		}
	}

	public void CheckHate()
	{
        // 一気に体力を減らされる
        if (m_HighDamage)
        {
            m_DropHate += UnityEngine.Random.Range(Hate.HateUpDamageHighMin, Hate.HateUpDamageHighMax);
            m_HighDamage = false;
        }

        // ダメージを受けている
        if (m_OnDamage)
        {
            m_DropHate += UnityEngine.Random.Range(Hate.HateUpOnDamageMin, Hate.HateUpOnDamageMax);
            m_OnDamage = false;
        }

        // 体力が危険値となる
        if (m_LifeLow && m_LifeLowFirst)
        {
            // The first-time flag stays false until Setup, so later low-life frames in this area
            // add nothing.
            m_DropHate += UnityEngine.Random.Range(Hate.HateUpLifeLowMin, Hate.HateUpLifeLowMax);
            m_LifeLow = false;
            m_LifeLowFirst = false;
        }
    }

	public void CreatePowerUp(int level, Vector3 pos) {
		if (m_Team == null) return;
		if (appItemController.instance == null) return;

		// 武器選択器作成
		sysProbSelector<int> selector = new sysProbSelector<int>(m_WeaponCompare);
		selector.Initialize();
		// The added values are row indices into itemIdTable below, paired with weapon weights from
		// the hate settings.
		selector.Add(1, Hate.PowerupSword);
		selector.Add(3, Hate.PowerupLance);
		selector.Add(5, Hate.PowerupMagic);
		selector.Add(6, Hate.PowerupBow);
		selector.Add(7, Hate.PowerupShot);

		// パワーアップアイテムのテーブル
		string[,] itemIdTable = {
			{ string.Empty, string.Empty, string.Empty },
			{ "43110101", "43110102",  "43110103" },
			{ string.Empty, string.Empty, string.Empty },
			{ "43110301", "43110302",  "43110303" },
			{ string.Empty, string.Empty, string.Empty },
			{ "43110501", "43110502",  "43110503" },
			{ "43110601", "43110602",  "43110603" },
			{ "43110701", "43110702",  "43110703" },
		};

		// ドロップアップ
		int table_w = selector.Select();
		// Level 1–3 maps to column 0–2.
		int table_h = level-1;
		// Empty entries drop nothing.
		if (itemIdTable[table_w,table_h] != string.Empty) {
			// アイテムをドロップする座標用
			Vector3 ipos = pos;
			Rect rect = appItemController.instance.GetCreateRangeRect();
			ipos.x = Random.Range(rect.xMin, rect.xMax);
			ipos.y = Random.Range(rect.yMin, rect.yMax);

			appItemController.instance.CreateItem(itemIdTable[table_w,table_h], ipos, Vector3.zero);
		}
	}

	public void CreateHeart(Vector3 pos) {
		if (m_Team == null) return;
		if (appItemController.instance == null) return;

		// アイテムをドロップする座標用
		Rect rect = appItemController.instance.GetCreateRangeRect();
		Vector3 ipos = pos;
		ipos.x = Random.Range(rect.xMin, rect.xMax);
		ipos.y = Random.Range(rect.yMin, rect.yMax);

		// ドロップアップ
		appItemController.instance.CreateItem("43100102", ipos, Vector3.zero);
	}
}
