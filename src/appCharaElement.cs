/*
 * Holds a character's parameter data, the level-resolved parameter row, its type, the anger value
 * and the revive count. It turns side and type into hit categories, level bonuses and the runtime
 * class to create. Setup and SetData both fetch the row at GetTotalLevel, so subclasses that
 * override the level change the stats they get. When a player is attached, life is read through
 * it, and heroes also write life through it. Instantiate destroys any earlier owner before the
 * object layer creates a new one.
 */
using System;
using System.Collections;
using UnityEngine;

// キャラクタ要素
public class appCharaElement : appObjectElement
{
    public appCharaParam.Data data  { get { return m_Data; } }                              // パラメータ管理
    public appCharaParam.Data.Param param { get { return m_Param; } }                      // パラメータ

    /// <summary>
    /// The type is taken once from data in the constructor; SetData does not refresh it.
    /// </summary>
    public virtual bool isHero   { get { return m_CharaType == appChara.CharaType.HERO; } }
    public virtual bool isKobun  { get { return m_CharaType == appChara.CharaType.KOBUN; } }
    public virtual bool isBoss   { get { return m_CharaType == appChara.CharaType.BOSS; } }
    public virtual bool isSummon { get { return m_CharaType == appChara.CharaType.SUMMON; } }

    public int reviveNum
    {
        get { return m_ReviveNum; }
        set { m_ReviveNum = value; }
    }
    
    // 型情報
    protected appCharaParam.Data m_Data;

    // パラメータ
    protected appCharaParam.Data.Param m_Param;
    
    // 種別
    protected appChara.CharaType m_CharaType;

    // コンストラクタ.
    public appCharaElement(appCharaParam.Data data)
    {
        // Both the base and the typed reference point at the same data, so base-class code and
        // this class read one source.
        m_DataBase = m_Data = data;
        m_Type = appObject.Type.CHARA;
        m_CharaType = data.GetCharaType();
    }

    // 初期化
    public override void Initialize(string localGuid, appObjectLayer objectLayer, appObject.Side side, int lv, string id)
    {
        base.Initialize(localGuid, objectLayer, side, lv, id);

        // Enemies are turned to face left after the base setup.
        if (isEnemy)
        {
            SetDispDircLeft();
        }
    }

    // セットアップ
    public override void Setup(appStageSetting.AreaInfo areaInfo)
    {
        // With no data, the error is logged and m_Param stays unset, but base.Setup still runs.
        if (m_Data == null)
        {
            appDebugMenu.LogError("パラメータが存在しません > " + GetId());
        }
        else
        {
            // GetTotalLevel is virtual, so a boss fetches its row at level plus the boss bonus.
            m_ParamBase = m_Param = m_Data.GetParam(GetTotalLevel());
        }
        base.Setup(areaInfo);

        if (isBoss)
        {
            SetOption(appObjectElement.OPTION_DAMAGEDISP_ENABLE);
        }
    }

    // 解放
    public override void Release()
    {
    }
    
    // インスタンス設定
    public override appObject Instantiate(bool ctrl)
    {
        // 前のやつを片付け
        if (m_Owner != null)
        {
            // The old owner is destroyed first, so repeated calls leave only one live object for
            // this element.
            m_ObjectLayer.Destroy(m_Owner);
        }
        
        SetCtrl(ctrl);
        SetOwner(m_ObjectLayer.CreateChara(this));

        // Only enemy heroes without a gambit get one, and only when the data names a template
        // other than NONE.
        if ( this.isEnemy && this.isHero && ( m_Gambit == null ))
        {
            appGambit.Template template = m_Data.GetGambitTemplate();
            if ( template != appGambit.Template.NONE ) 
            {
                this.CreateGambit(null);
                this.m_Gambit.SetTemplate( template );
            }
        }

        return m_Owner;
    }

    // ワークをエンコードする
    public override sysJson WorkEncode()
    {
        sysJson json = base.WorkEncode();

        if (isEnemy)
        {
            // Revive counts below -1 are left out, and WorkDecode then falls back to 0 for the
            // missing key.
            if (m_ReviveNum >= -1)
            {
                json.AddField("reviveNum", m_ReviveNum);
            }
        }

        return json;
    }

    // ワークをデコードする
    public override void WorkDecode(IDictionary json)
    {
        if (json == null || json.Count == 0)
        {
            return;
        }

        base.WorkDecode(json);

        if (isEnemy)
        {
            // Only enemies read reviveNum; allies keep whatever value they held.
            m_ReviveNum = MiniJSONUtil.GetSafeInt(json, "reviveNum", 0);
        }
    }

    // 攻撃判定の種類を取得
    public override sysHitObject.Category GetHitCategoryAttack()
    {
        // Allies attack with PLAYER_ATTACK and are damaged by ENEMY_ATTACK, and enemies the
        // reverse; only ally attacks also hit GIMMICK_DAMAGE.
        return isAlly ? sysHitObject.Category.PLAYER_ATTACK : sysHitObject.Category.ENEMY_ATTACK;
    }

    // 攻撃判定のマスク設定を取得
    public override sysHitObject.Category[] GetHitMaskAttack()
    {
        if (isAlly)
        {
            return new sysHitObject.Category[] 
            {
                sysHitObject.Category.ENEMY_DAMAGE,
                sysHitObject.Category.GIMMICK_DAMAGE,
            };
        }
        else
        {
            return new sysHitObject.Category[] 
            {
                sysHitObject.Category.PLAYER_DAMAGE,
            };
        }
    }

    // ダメージ判定の種類を取得
    public override sysHitObject.Category GetHitCategoryDamage()
    {
        return isAlly ? sysHitObject.Category.PLAYER_DAMAGE : sysHitObject.Category.ENEMY_DAMAGE;
    }

    // ダメージ判定のマスク設定を取得
    public override sysHitObject.Category[] GetHitMaskDamage()
    {
        if (isAlly)
        {
            return new sysHitObject.Category[] 
            {
                sysHitObject.Category.ENEMY_ATTACK,
            };
        }
        else
        {
            return new sysHitObject.Category[] 
            {
                sysHitObject.Category.PLAYER_ATTACK,
            };
        }
    }

    // 押し合い判定の種類を取得
    public override sysHitObject.Category GetHitCategoryBody()
    {
        return isAlly ? sysHitObject.Category.PLAYER_BODY : sysHitObject.Category.ENEMY_BODY;
    }
    
    // レベルを取得
    public override int GetTotalLevel()
    {
        // Only enemies get the quest's road bonus: enemy level 8 with a bonus of 2 resolves
        // parameters at 10; allies stay at 8.
        if (isEnemy && appCommon.instance.battleInfo.questData != null)
        {
            return (int)m_Level + appCommon.instance.battleInfo.questData.GetRoadAddLv();
        }

        return (int)m_Level;
    }

    // データを設定
    public override void SetData(appObjectData data_base, int lv)
    {
        // Data of the wrong type logs the error and returns before the level is changed.
        appCharaParam.Data data = data_base as appCharaParam.Data;

        if (data == null)
        {
            appDebugMenu.LogError("パラメータが存在しません > " + (data_base != null ? data_base.GetId() : "unknown"));
            return;
        }

        m_Level = lv;
        m_DataBase = m_Data = data;
        // m_Level is set first because GetTotalLevel reads it.
        m_ParamBase = m_Param = m_Data.GetParam(GetTotalLevel());
    }

    // 属するタイプを取得
    public override Type GetClassType()
    {
        if (isHero)
        {
            if (isAlly)
            {
                // A local player gets the appCharaPlayer class and a remote one
                // appCharaMultiPlayer.
                return m_Player.isLocal ? m_Data.GetClassType(typeof(appCharaPlayer)) : m_Data.GetClassType(typeof(appCharaMultiPlayer));
            }
            else
            {
                return m_Data.GetClassType(typeof(appCharaEnemy));
            }
        }
        else if (isKobun)
        {
            return m_Data.GetClassType(typeof(appCharaKobun));
        }
        else if (isBoss)
        {
            return m_Data.GetClassType(typeof(appCharaBoss));
        }
        else if (isSummon)
        {
            return m_Data.GetClassType(typeof(appCharaSummon));
        }

        // Null when the type matches none of the four.
        return null;
    }

    // 体力設定
    public override void SetLife(int playerId, float life, bool force)
    {
        // プレイヤーあればそれ経由で値をいじる
        if (m_Player != null)
        {
            // Only heroes write life through the player; other types with a player still use the
            // base storage, although GetLife and GetLifeMax read from the player whenever one
            // exists.
            if (isHero)
            {
                m_Player.SetLife(life);
            }
            else
            {
                base.SetLife(playerId, life, force);
            }
        }
        else
        {
            base.SetLife(playerId, life, force);
        }
    }

    // 怒り
    public virtual void AddAnger(float val)
    {
        float prev = m_AngerValue;
        float max = m_Param.GetAngerMax();

        // Clamped to 0 through the level's max: 90 plus 30 with a max of 100 gives 100, and 20
        // minus 50 gives 0.
        m_AngerValue = Mathf.Clamp(m_AngerValue + val, 0.0f, max);

        if ((m_Owner != null) && m_Owner.GetDisp())
        {
            // The effect plays only on the step that reaches the max from below, while the owner
            // is displayed and has a b_head child.
            if (prev < m_AngerValue && m_AngerValue == max)
            {
                // エフェクト
                GameObject obj = NGUIUtil.FindChildAll(m_Owner.transform, "b_head");
                if (obj != null)
                {
                    appEffectFactory.Create("eff_special_start", obj.transform, true, false);
                }
            }
        }
    }

    // 体力取得
    public override float GetLife()
    {
        if (m_Player != null)
        {
            return m_Player.GetLife();
        }

        return base.GetLife();
    }
    
    // 体力最大値取得
    public override float GetLifeMax()
    {
        if (m_Player != null)
        {
            return m_Player.GetLifeMax();
        }

        return base.GetLifeMax();
    }

    // クリティカル発生率を取得
    public virtual float GetCriticalRate()
    {
        return m_Param.GetCritical();
    }

    // ダッシュ攻撃間隔を取得
    public virtual float GetJumpAtkSec()
    {
        return m_Param.GetJumpAtkSec();
    }

    // 怒り最大値を取得
    public override float GetAngerMax()
    {
        return m_Param.GetAngerMax();
    }

    // 怒り値を設定
    public override void SetAnger(float value)
    {
        // Only the upper bound is enforced here; a negative value is stored as it is.
        if (value >= GetAngerMax())
        {
            value = GetAngerMax();
        }

        m_AngerValue = value;
    }
    
    // 怒り値を取得
    public override float GetAnger()
    {
        return m_AngerValue;
    }

    // 怒り値の割合を取得
    public virtual float GetAngerRate()
    {
        return m_AngerValue / m_Param.GetAngerMax();
    }

    // 怒りが最大かどうか
    public virtual bool IsAngerMax()
    {
        return m_AngerValue >= m_Param.GetAngerMax();
    }

    // 怒り値を使用
    public void ActuateAnger()
    {
        // Subtracting the whole max always clamps the gauge to 0, whatever its value.
        AddAnger(-m_Param.GetAngerMax());
    }

    // 怒り値
    protected float m_AngerValue = 0;

    // 自然復活
    protected int m_ReviveNum;
}
