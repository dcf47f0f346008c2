/*
 * Decodes a weapon skill's attacks from a MiniJSON dictionary into a name-keyed table, and
 * attaches status-effect data to them. Decode first builds the table from the atk list. It then
 * routes each buf entry through Attack.DecodeBuf to the attack with the same name, so buffers can
 * only land on attacks that are already present. Each Attack carries the projectile attack id,
 * optional generator settings for firing, and a lazily created appConditionProcessor that AddBuf
 * or DecodeBuf fills.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;

/// <summary>
/// 武器スキルパラメータ
/// </summary>
public class appSpecialParam
{
    // 一回だけ撃つ(ジェネレータを作らない)
    public static class FireType { public const appProjectileParam.Data.GeneratorParam.FireType ONCE = appProjectileParam.Data.GeneratorParam.FireType.NONE; }

    public enum ConditionType : int
    {
        NONE = 0,
        BUFFER,             // 状態異常付与
	    MAX
    }

    [Serializable]
    public class Attack
    {
        public string name;
        public string attackId;     // 弾の攻撃ID

        // 弾発射用
        public appProjectileParam.Data.GeneratorParam.FireType genFireType;
        public float genTime;
        public int genNum;
        public float genRange;

        public ConditionType conditionType;
        public appConditionProcessor condition;

        public Attack(string key, IDictionary json)
        {
            this.name = key;
            this.attackId = null;

            this.genFireType = appProjectileParam.Data.GeneratorParam.FireType.NONE;
            this.genTime = 0;
            this.genNum = 0;
            this.genRange = 0;

            this.conditionType = ConditionType.NONE;
            this.condition = null;

            if (json != null)
            {
                this.Decode(json);
            }
        }

        /// <summary>
        /// The first buffer added switches conditionType to BUFFER and creates the processor. Later
        /// calls, including DecodeBuf, append to that same processor.
        /// </summary>
        public void AddBuf(int category, float prob, appConditionProcessor.ParamInfo paramInfo)
        {
            if (this.condition == null)
            {
                this.conditionType = ConditionType.BUFFER;
                this.condition = new appConditionProcessor();
            }
            this.condition.Add(category, prob, paramInfo);
        }

        public void Decode(IDictionary json)
        {
            if (json == null || json.Count == 0)
            {
                return;
            }

            // attackId is replaced on every decode. The generator fields change only when etype is
            // present, and otherwise keep their earlier values.
            this.attackId = MiniJSONUtil.GetSafeString(json, "atk");
            if (json.Contains("etype"))
            {
                this.genFireType = (appProjectileParam.Data.GeneratorParam.FireType)MiniJSONUtil.GetSafeInt(json, "etype");
                this.genTime = MiniJSONUtil.GetSafeFloat(json, "etime");
                this.genNum = MiniJSONUtil.GetSafeInt(json, "enum");
                this.genRange = MiniJSONUtil.GetSafeFloat(json, "erange");
            }
        }

        public void DecodeBuf(IDictionary json)
        {
            if (json == null || json.Count == 0)
            {
                return;
            }

            if (this.condition == null)
            {
                this.conditionType = ConditionType.BUFFER;
                this.condition = new appConditionProcessor();
            }
            this.condition.Add(json);
        }

        public sysJson Encode()
        {
            return null;
        }
    }

    private Dictionary<string, Attack> m_Attacks;

    public appSpecialParam(IDictionary json)
    {
        if (json != null)
        {
            this.Decode(json);
        }
    }

    public bool isValid
    {
        get { return (m_Attacks != null && m_Attacks.Count > 0); }
    }

    public Dictionary<string, Attack> attacks
    {
        get { return m_Attacks; }
    }

    /// <summary>
    /// 攻撃の取得
    /// </summary>
    public Attack GetAttack(string key)
    {
        // Returns null when nothing has been decoded or added, or when the name is unknown. key
        // must not be null, because Dictionary.TryGetValue rejects a null key.
        if (m_Attacks != null)
        {
            Attack atk = null;
            if (m_Attacks.TryGetValue(key, out atk))
            {
                return atk;
            }
            return null;
        }
        return null;
    }

    /// <summary>
    /// 攻撃を追加
    /// </summary>
    public void AddAttack(Attack attack)
    {
        // Unlike Decode, which keeps the first of several duplicate names, this replaces any
        // attack with the same name. attack and its name must be non-null.
        if (this.m_Attacks == null)
        {
            this.m_Attacks = new Dictionary<string, Attack>();
        }

        if (this.m_Attacks != null)
        {
            // Removing first lets a new attack replace an existing one with the same name without
            // Add throwing.
            this.m_Attacks.Remove(attack.name);
            this.m_Attacks.Add(attack.name, attack);
        }
    }

    /// <summary>
    /// Returns false only for null or empty json. A dictionary without an atk list keeps any
    /// existing table, while a non-empty atk list replaces it, along with anything added through
    /// AddAttack.
    /// </summary>
    public bool Decode(IDictionary json)
    {
        if (json == null || json.Count == 0)
        {
            return false;
        }

        IList list = null;

        // 攻撃接続のデコード
        list = MiniJSONUtil.GetSafeList(json, "atk");
        if (list != null && list.Count > 0)
        {
            this.m_Attacks = new Dictionary<string, Attack>();
            for (int i = 0; i < list.Count; i++)
            {
                IDictionary d = (IDictionary)list[i];
                string name = MiniJSONUtil.GetSafeString(d, "name");
                // A repeated name keeps the first entry, and later entries with that name are
                // ignored.
                if (!this.m_Attacks.ContainsKey(name))
                {
                    var atk = new Attack(name, d);
                    this.m_Attacks.Add(name, atk);
                }                
            }
        }

        // バフ・デバフのデコード
        list = MiniJSONUtil.GetSafeList(json, "buf");
        // A buffer entry whose name matches no attack is dropped. With buffers but no "atk" list,
        // all buffer entries are dropped.
        if (list != null && list.Count > 0 && this.m_Attacks != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                IDictionary d = (IDictionary)list[i];
                string name = MiniJSONUtil.GetSafeString(d, "name");
                Attack atk = null;
                if (this.m_Attacks.TryGetValue(name, out atk))
                {
                    atk.DecodeBuf(d);
                }
            }
        }

        return true;
    }
}
