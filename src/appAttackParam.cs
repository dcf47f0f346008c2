/*
 * Holds attack definitions decoded from MiniJSON dictionaries and maps sound and hit-effect enums
 * to asset name strings. Attack is the entry point. Its Decode reads one flat dictionary and,
 * depending on whether a "proj" key is present, fills either its Damage or its DamageProjectile
 * struct from that same dictionary. ChargeInfo separately turns a hold time into one of two
 * charged attack ids. The static lookups parse enum names from strings and index the string tables
 * m_SeTbl and m_EffectTbl by enum value, so those tables must stay in the same order as SeType and
 * EffectType. The appAttackParamUtil extensions shift the magic members by an attribute offset.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;

public class appAttackParam
{
    /// <summary>
    /// Value type describing one hit's attribute, sound, effect, reaction and hit count. Copies are
    /// independent, so a caller that changes a field on a copy must write the struct back.
    /// </summary>
    public struct Damage
    {
        public appCommonParam.AttrType attr;
        public DamageKind kind;
        public DamageType dmgType;
        public SeType dmgSe;
        public EffectType hitEffect;
        public string reaction;
        public float interval;
        public float rate;
        public int num;
        public int hitStop;
		public int hitStopEn;

        /// <summary>
        /// These defaults survive only when json is null or empty, because Decode assigns every
        /// field unconditionally, including those whose key is absent.
        /// </summary>
        public Damage(IDictionary json)
        {
            this.attr = appCommonParam.AttrType.NONE;
            this.kind = DamageKind.DEFAULT;
            this.dmgType = DamageType.ONEOF;
            this.dmgSe = SeType.DEFAULT;
            this.hitEffect = EffectType.NORMAL;
            this.reaction = "damage";
            this.interval = 0.1f;
            this.rate = 1.0f;
            this.num = 1;
            this.hitStop = 4;
			this.hitStopEn = -1;

            if (json != null)
            {
                this.Decode(json);
            }
        }

        /// <summary>
        /// A decoded hnum of 0 or less marks the damage unusable. The constructor default of 1
        /// counts as valid, while a zeroed default(Damage) does not.
        /// </summary>
        public bool isValid
        {
            get { return (this.num > 0); }
        }

        public void Decode(IDictionary json)
        {
            if (json == null || json.Count == 0)
            {
                return;
            }

            // Integers from the data are cast straight to the enums, so the numbers in the data
            // must follow each enum's declaration order.
            this.attr = (appCommonParam.AttrType)MiniJSONUtil.GetSafeInt(json, "attr");
            this.kind = (DamageKind)MiniJSONUtil.GetSafeInt(json, "kind");
            this.dmgType = (DamageType)MiniJSONUtil.GetSafeInt(json, "type");
            this.dmgSe = (SeType)MiniJSONUtil.GetSafeInt(json, "se");
            this.hitEffect = (EffectType)MiniJSONUtil.GetSafeInt(json, "eff");
            this.reaction = MiniJSONUtil.GetSafeString(json, "reac");
            this.rate = MiniJSONUtil.GetSafeFloat(json, "rate");
            this.interval = MiniJSONUtil.GetSafeFloat(json, "hitvl");
            this.num = MiniJSONUtil.GetSafeInt(json, "hnum");
            this.hitStop = MiniJSONUtil.GetSafeInt(json, "hstop");
			this.hitStopEn = MiniJSONUtil.GetSafeInt(json, "hstop2");
        }

        public sysJson Encode()
        {
            return null;
        }
    }

    public struct DamageProjectile
    {
        public enum PosType : int
        {
            ARROW = 0,
            MINE,               // 自分位置
            ATTACH,             // アタッチポイントからの相対位置
        }

        public enum TargetType : int
        {
            /// <summary>
            /// DIRC_CHARA is an alias of DIRC, so both are 0. DIRC_WORLD then takes 1, DIRC_DISP 2
            /// and ENEMY 3.
            /// </summary>
            DIRC = 0,
            DIRC_CHARA = DIRC,  // キャラ方向
            DIRC_WORLD,         // ワールド方向
            DIRC_DISP,          // 表示方
            ENEMY,              // 敵

        }

        public string attach;
        public long id;
        public PosType posType;
        public Vector2 posOffset;
        public TargetType targetType;
        public Vector2 targetOffset;
        public float rate;
        public bool followFloor;

        public DamageProjectile(IDictionary json)
        {
            this.attach = null;
            this.id = 0;
            this.posType = PosType.ARROW;
            this.posOffset = Vector2.zero;
            this.targetType = TargetType.DIRC;
            this.targetOffset = Vector2.zero;
            this.rate = 1.0f;
            this.followFloor = false;

            if (json != null)
            {
                this.Decode(json);
            }
        }

        /// <summary>
        /// A projectile counts as set only when proj decoded to a nonzero id. The constructor and
        /// default(DamageProjectile) both leave it 0.
        /// </summary>
        public bool isValid
        {
            get { return (this.id != 0); }
        }

        public void Decode(IDictionary json)
        {
            if (json == null || json.Count == 0)
            {
                return;
            }
            // As in Damage.Decode, every field is overwritten here even when its key is missing.
            this.id = MiniJSONUtil.GetSafeLong(json, "proj");
            this.attach = MiniJSONUtil.GetSafeString(json, "cnct");
            this.posType = (PosType)MiniJSONUtil.GetSafeInt(json, "ptype");
            this.posOffset = MiniJSONUtil.GetSafeVector2(json, "poff");
            this.targetType = (TargetType)MiniJSONUtil.GetSafeInt(json, "ttype");
            this.targetOffset = MiniJSONUtil.GetSafeVector2(json, "toff");
            this.rate = MiniJSONUtil.GetSafeFloat(json, "rate");
            this.followFloor = MiniJSONUtil.GetSafeBool(json, "followFloor");
        }

        public sysJson Encode()
        {
            return null;
        }
    }

    /// <summary>
    /// Maps how long a charge has been held to one of two charged attack ids, using thresholds
    /// expressed as fractions of maxTime.
    /// </summary>
    public class ChargeInfo
    {
        public struct Param
        {
            public float rate;
            public string id;
        }

        private float m_Time;
        private float m_StartTime;
        private Param[] m_Params;

        /// <summary>
        /// Leaves m_Params null, so isValid is false, IsChargeOn is false and GetAttackId returns
        /// null until Decode runs with a non-empty dictionary.
        /// </summary>
        public ChargeInfo()
        {
            // 初期化なし
        }

        public ChargeInfo(IDictionary json)
        {
            this.Decode(json);
        }

        public float maxTime
        {
            get { return this.m_Time; }
        }

        public Param[] param
        {
            get { return this.m_Params; }
        }

        /// <summary>
        /// Only the first stage's id is checked. Once decoded, m_Params always holds exactly two
        /// entries, so index 0 exists whenever the array is non-null.
        /// </summary>
        public bool isValid
        {
            get { return (this.m_Params != null && !string.IsNullOrEmpty(this.m_Params[0].id)); }
        }

        /// <summary>
        /// Reports a charge as soon as any positive time has passed after decoding, without
        /// comparing against the thresholds. For the same time, GetAttackId can still return null.
        /// </summary>
        public bool IsChargeOn(float time)
        {
            if (this.m_Params == null || time < float.Epsilon)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Picks the highest stage whose threshold has been reached. Example: chtime 2, ch1 0.5 and
        /// ch2 1 give m_StartTime 1. A time of 0.8 returns null. A time of 1.5 gives a rate of
        /// 0.75, so only stage 0 qualifies and chatk1 is returned. A time of 3 gives 1.5, clamped
        /// to 1, which returns chatk2.
        /// </summary>
        public string GetAttackId(float time)
        {
            if (this.m_Params == null || time < this.m_StartTime)
            {
                return null;
            }

            // With m_Time 0 this division yields infinity, or NaN when time is also 0. NaN fails
            // every comparison below, so the method then returns null.
            float rate = time / this.m_Time;
            // Because of this clamp, a threshold above 1, such as 99, can never be reached.
            if (rate > 1.0f)
            {
                rate = 1.0f;
            }

            // Scanning from the last entry down returns the later stage first when several
            // thresholds are met, so thresholds are expected in ascending order.
            for (int i = this.m_Params.Length; i > 0; i--)
            {
                if (this.m_Params[i-1].rate <= rate)
                {
                    return this.m_Params[i-1].id;
                }
            }

            return null;
        }

        public void Decode(IDictionary json)
        {
            if (json == null || json.Count == 0)
            {
                return;
            }

            this.m_Time = MiniJSONUtil.GetSafeFloat(json, "chtime");

            // There are always two stages, so the array is rebuilt on every Decode rather than
            // sized from the data.
            this.m_Params = new Param[2];
            this.m_Params[0].rate = MiniJSONUtil.GetSafeFloat(json, "ch1", 99.0f);
            this.m_Params[0].id = MiniJSONUtil.GetSafeString(json, "chatk1", null);
            this.m_Params[1].rate = MiniJSONUtil.GetSafeFloat(json, "ch2", 99.0f);
            this.m_Params[1].id = MiniJSONUtil.GetSafeString(json, "chatk2", null);

            // Stage 0's threshold converted to seconds. GetAttackId rejects any time below it
            // before computing the rate.
            this.m_StartTime = this.m_Params[0].rate * this.m_Time;
        }

        public sysJson Encode()
        {
            return null;
        }
    }

    /// <summary>
    /// One named attack. The string constructor builds a disabled placeholder. The dictionary
    /// constructor leaves damage and damageProjectile at their zeroed struct defaults and relies on
    /// Decode, so afterwards at most one of them reports isValid.
    /// </summary>
    public class Attack
    {
        public string name;
        public bool enabled;
        public int anmType;         // mtn:0 / seq:1
        public string anmName;
        public float speed;
        public float interval;
        public float chargeTime;
        public Damage damage;
        public DamageProjectile damageProjectile;

        public Attack(string _name)
        {
            name = _name;
            enabled = false;
            anmType = 0;
            anmName = "default";
            speed = 1.0f;
            interval = 0.0f;
            damage = new Damage(null);
            damageProjectile = new DamageProjectile(null);
        }

        public Attack(IDictionary json)
        {
            Decode(json);
        }

        public void Decode(IDictionary json)
        {
            if (json == null || json.Count == 0)
            {
                return;
            }

            this.name = MiniJSONUtil.GetSafeString(json, "name");
            this.enabled = MiniJSONUtil.GetSafeBool(json, "valid");
            this.anmType = MiniJSONUtil.GetSafeInt(json, "anmtype");
            this.anmName = MiniJSONUtil.GetSafeString(json, "anm");
            this.speed = MiniJSONUtil.GetSafeFloat(json, "spd");
            this.interval = MiniJSONUtil.GetSafeFloat(json, "itvl");
            this.chargeTime = MiniJSONUtil.GetSafeFloat(json, "charge");
            // A zero speed forces animation type 1 and speed 1, overriding the anmtype just read.
            if (this.speed == 0.0f)
            {
                this.anmType = 1;
                this.speed = 1.0f;
            }

            // Both structs read from this same flat dictionary, and the presence of proj decides
            // which one is decoded while the other keeps its earlier values. Because damage and
            // damageProjectile are fields, Decode mutates them in place rather than a copy.
            if (json.Contains("proj"))
            {
                this.damageProjectile.Decode(json);
            }
            else
            {
                this.damage.Decode(json);
            }
        }

        public sysJson Encode()
        {
            return null;
        }
    }

    /// <summary>
    /// 攻撃エフェクト(応用)の種類
    /// </summary>
    public enum DamageKind : int
    {
        /// <summary>
        /// NONE is -1, so DEFAULT is 0 and the named kinds start at 1.
        /// </summary>
        NONE = -1,          // 指定なし
        DEFAULT = 0,
        POISON,             // 毒ダメージエフェクト
        EXPLOSION,          // 爆発ダメージエフェクト
        NEEDLE,             // 針ダメージエフェクト
        SHOCK,              // 電撃ダメージエフェクト
        FREEZE,             // 氷結ダメージエフェクト
        ARROW,              // 矢ダメージエフェクト
        SLASH,              // 斬ダメージエフェクト
        STRIKE,             // 打ダメージエフェクト
        STAB,               // 突ダメージエフェクト
        MAGIC_FIRE,         // 魔法.炎
        MAGIC_WATER,        // 魔法.氷
        MAGIC_FOREST,       // 魔法.森
        MAGIC_LIGHT,        // 魔法.光
	    MAGIC_DARK,         // 魔法.闇
	    MAX
    }

    public enum DamageType : int
    {
        ONEOF = 0,
        RANGE,
        MAX,
    }

    public enum EffectType : int
    {
        NONE = 0,
        DEFAULT,
        ARROW,
        NORMAL,             // 通常
        CRITICAL,
        ICE,
        THUNDER,
        GUARD,
        JUSTGUARD,
        /// <summary>
        /// MAGIC_DEF through MAGIC_DARK must stay consecutive and in this order, because
        /// GetHitEffectAttr adds an attribute value to MAGIC_DEF.
        /// </summary>
        MAGIC_DEF,          // 魔法.固定
        MAGIC_FIRE,         // 魔法.炎
        MAGIC_ICE,          // 魔法.水
        MAGIC_WOOD,         // 魔法.緑
        MAGIC_SHINE,        // 魔法.光
        MAGIC_DARK,         // 魔法.闇

        TEXT_GA,            // ガード宣言

        ST_IMPACT,          // 突属性衝撃波

        FIGHTER_L,          // 大回復で入手したときの判定（仮）
        FIGHTER_S,          // ダメージで入手したときの判定（仮）

        MAX,
    }

    public enum SeType : int
    {
        NONE = 0,           // SE なし
        DEFAULT,
        HIT_GUARD,          // ガード
        HIT_JUSTGUARD,      // ジャストガード
        HIT_CANNON,         // カノンガード
        HIT_CRITICAL,       // クリティカル
        HIT_ENEMY,          // ザコ
        HIT_GIMMICK,        // ギミック
        ATK_ARROW,
        ATK_GUN,
        ATK_CANNON,
        ATK_COUNTER,        // カウンター
        REFLECT,            // 反射
        HIT_DMGSMALL,
        HIT_DMGMIDDLE,
        HIT_DMGLARGE,

        HIT_SWORD_S,
        HIT_SWORD_M,
        HIT_SWORD_L,

        HIT_AX_S,
        HIT_AX_M,
        HIT_AX_L,

        HIT_LANCE_S,
        HIT_LANCE_M,
        HIT_LANCE_L,

        HIT_ARROW_S,
        HIT_ARROW_M,
        HIT_ARROW_L,

        HIT_THROW_S,
        HIT_THROW_M,
        HIT_THROW_L,

        HIT_WEAK_POINT,     // 弱点
        HIT_NEEDLE,         // 毒針
        HIT_GUARD2,         // ガード(硬い)
        HIT_STDWN,          // ステータスダウン

        HIT_BOMB_S,         // ボム(爆弾).小

        HIT_THUNDER_L,      // 電撃.大

        HIT_DMGF,           // ダメージ床

        HIT_ELANCE,         // 電撃槍

        /// <summary>
        /// HIT_MGS_DEF through HIT_MGS_DARK must stay consecutive, because GetDmgSetAttr adds an
        /// attribute value to HIT_MGS_DEF.
        /// </summary>
        HIT_MGS_DEF,        // 魔法.固定
        HIT_MGS_FIRE,       // 魔法.炎
        HIT_MGS_ICE,        // 魔法.水
        HIT_MGS_WOOD,       // 魔法.緑
        HIT_MGS_LIGHT,      // 魔法.光
        HIT_MGS_DARK,       // 魔法.闇
        HIT_FIGHTER,        // ファイター
        HIT_FIGHTER_CRT,    // ファイター.クリティカル
        HIT_FANNEL,         // ファンネル
	    MAX
    }

    /// <summary>
    /// Asset names indexed by SeType integer value, with entry 0 for NONE. Inserting a member into
    /// SeType without a matching entry here shifts every later lookup.
    /// </summary>
    private static string[] m_SeTbl = {
        string.Empty,
        "atkEnemy", "hitGuard", "hitJustGuard", "hitCannon", "atkCritical",
        "atkEnemy", "atkObject", "atkArrow", "atkGun", "atkCannon", "atkCounter", "reflect",
        "dmgS", "dmgM", "dmgL",
        "swordAtkS", "swordAtkM", "swordAtkL",
        "axAtkS", "axAtkM", "axAtkL",
        "lanceAtkS", "lanceAtkM", "lanceAtkL",
        "arrowAtkS", "arrowAtkM", "arrowAtkL",
        "throwAtkS", "throwAtkM", "throwAtkL",
        "hitWeak", "hitNeedleWood", "guard2", "statusDown3",
        "bombAtkS",
        "hitShock",
        "damegeFieldhit",
        "electricLanceHit",
        "fireMgcShot", "fireMgcShot", "iceMgcShot", "woodMgcShot", "lightMgcShot", "darkMgcShot",
        "cFighterHit", "cFighterCritical",
        "cFunnelHit"
    };
    /// <summary>
    /// Asset names indexed by EffectType integer value, with entry 0 for NONE. The order must track
    /// EffectType exactly.
    /// </summary>
    private static string[] m_EffectTbl = {
        string.Empty,
        "eff_hit_normal",
        "eff_hit_normal",
        "eff_hit_sword01_n",
        "eff_hit_critical",
        "eff_hit_normal",
        "eff_thundershock",     // 攻撃ではなく、コンバート素材用の電撃
        "eff_hit_guard",
        "eff_hit_justguard",
        "eff_hit_mg_fire",
        "eff_hit_mg_fire",
        "eff_hit_mg_ice",
        "eff_hit_mg_wood",
        "eff_hit_mg_shine",
        "eff_hit_mg_dark",
        "Eff_genki_soundeffect",    // 「ガードっ」
        "eff_arrow_ST_impact",  // 突属性衝撃波
        "eff_hit_Ft_L",
        "eff_hit_Ft_S"
    };

    /// <summary>
    /// Parses the member name with Enum.Parse, which is case-sensitive in this overload and also
    /// accepts numeric strings. Null, empty or unparseable input returns DEFAULT, the last case
    /// after logging the exception.
    /// </summary>
    public static DamageKind GetDamageKind(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            try
            {
                return (DamageKind)Enum.Parse(typeof(DamageKind), id);
            }
            catch (Exception e)
            {
                Debug.Log(e);
                return DamageKind.DEFAULT;
            }
        }
        return DamageKind.DEFAULT;
    }

    /// <summary>
    /// Compares the hash code of id with the hash code of each member name, from NONE up to the
    /// member before MAX, and returns the first match. Null, empty or unmatched input returns NONE.
    /// Example: "HIT_GUARD" returns SeType.HIT_GUARD.
    /// </summary>
    public static SeType GetSeType(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            int hash = id.GetHashCode();

            for (int i = 0; i < (int)SeType.MAX; ++i)
            {
                SeType type = (SeType)i;
                if (hash == type.ToString().GetHashCode())
                {
                    return type;
                }
            }
        }
        return SeType.NONE;
    }

    /// <summary>
    /// Values at or beyond the table length return string.Empty instead of throwing.
    /// </summary>
    public static string GetSeName(SeType type)
    {
        int idx = (int)type;
        if (idx < m_SeTbl.Length)
        {
            return m_SeTbl[idx];
        }
        return string.Empty;
    }

    /// <summary>
    /// Uses the same hash comparison as GetSeType over the EffectType members, falling back to
    /// NONE.
    /// </summary>
    public static EffectType GetEffectType(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            int hash = id.GetHashCode();
            for (int i = 0; i < (int)EffectType.MAX; ++i)
            {
                EffectType type = (EffectType)i;
                if (hash == type.ToString().GetHashCode())
                {
                    return type;
                }
            }
        }
        return EffectType.NONE;
    }

    public static string GetEffectName(EffectType type)
    {
        int idx = (int)type;
        if (idx < m_EffectTbl.Length)
        {
            return m_EffectTbl[idx];
        }
        return string.Empty;
    }
}

/// <summary>
/// Extension helpers that derive attribute-specific magic effect and sound members from the neutral
/// MAGIC_DEF and HIT_MGS_DEF members.
/// </summary>
public static class appAttackParamUtil
{
    /// <summary>
    /// エフェクトの属性を含まないタイプか
    /// </summary>
    public static bool IsHitEffectDefType(this appAttackParam.EffectType self)
    {
        return self == appAttackParam.EffectType.MAGIC_DEF;
    }

    /// <summary>
    /// 属性付きのエフェクトタイプを取得
    /// </summary>
    public static appAttackParam.EffectType GetHitEffectAttr(this appAttackParam.EffectType self, appCommonParam.AttrType attr)
    {
        // This is plain enum arithmetic. An attr with integer value 1 turns MAGIC_DEF into
        // MAGIC_FIRE, and 5 turns it into MAGIC_DARK. A value of 6 lands on TEXT_GA, since the
        // result is not clamped.
        return self + (int)attr;
    }

    /// <summary>
    /// SE の属性を含まないタイプか
    /// </summary>
    public static bool IsDmgSeDefType(this appAttackParam.SeType self)
    {
        return self == appAttackParam.SeType.HIT_MGS_DEF;
    }

    /// <summary>
    /// 属性付きのSEを取得
    /// </summary>
    public static appAttackParam.SeType GetDmgSetAttr(this appAttackParam.SeType self, appCommonParam.AttrType attr)
    {
        // Follows the same offset rule: HIT_MGS_DEF plus 1 is HIT_MGS_FIRE, and plus 5 is
        // HIT_MGS_DARK.
        return self + (int)attr;
    }
}
