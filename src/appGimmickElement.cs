/*
 * Represents a stage gimmick (plain object, treasure box, launcher with a shot budget, or enemy
 * generator) and the per-level parameters that drive it. Setup resolves the parameter row for the
 * total level, then fills launcher or generator info and builds the generator's pool of enemy
 * character elements. Instantiate asks the object layer for the scene object, while InstantiateGen
 * later releases pooled characters one per call within alive and total limits. WorkEncode and
 * WorkDecode round-trip the gambit reference, generator settings, shot count and weak-change
 * interval as JSON. Hit categories switch when the owning scene object is a bomb whose timer is
 * still running.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class appGimmickElement : appObjectElement
{
    /// <summary>
    /// Typed copy of the same data the constructor and SetData also store in m_DataBase.
    /// </summary>
    protected appGimmickParam.Data m_Data;
    /// <summary>
    /// Parameter row for the current total level; set only by Setup or SetData.
    /// </summary>
    protected appGimmickParam.Data.Param m_Param;

    protected appGimmickParam.Data.Launcher m_Launcher;
    protected GeneratorInfo m_Generator;
    /// <summary>
    /// Guid of another area element whose gambit link and settings spawned characters copy; empty
    /// means no link.
    /// </summary>
    protected string m_GambitRef = string.Empty;
    /// <summary>
    /// Allowed shots; -1 means unlimited, which isEnableFire and GetLeftBullet both check.
    /// WorkDecode sets -1 when "leftBlt" is absent.
    /// </summary>
    protected int m_LeftBullet = 10;
    protected float m_WeakChangeInterval = 3f;
    protected appGimmick.GimmickType m_GimmickType;
    protected sysJson m_GenRes;
    /// <summary>
    /// Index of the next pool entry InstantiateGen inspects; it also advances past dead entries and
    /// is compared against totalMax.
    /// </summary>
    protected int m_GenNum;
    /// <summary>
    /// Characters built ahead by CreateGeneratorElement; null until a generator pool exists, as
    /// hasGenElement reports.
    /// </summary>
    protected List<appCharaElement> m_GenElement;
    /// <summary>
    /// Pool entries already handed out by InstantiateGen, destroyed when the pool is rebuilt.
    /// </summary>
    protected List<appCharaElement> m_GenElemented;
    protected int m_FiredNum;

    /// <summary>
    /// Spawn settings: sallyMax caps how many spawned characters may be alive at once, totalMax
    /// caps how many are built and spawned overall, and offset shifts the spawn point from the
    /// gimmick.
    /// </summary>
    public class GeneratorInfo
    {
        public float interval;
        public string id = string.Empty;
        public int genLv = 1;
        public int sallyMax = 1;
        public int totalMax = 1;
        public Vector2 offset = Vector2.zero;
    }

    /// <summary>
    /// The gimmick type is read once here, so the isDefault, isGenerator, isLauncher and
    /// isTreasureBox flags stay fixed for this element.
    /// </summary>
    public appGimmickElement(appGimmickParam.Data data)
    {
        this.m_DataBase = this.m_Data = data;
        this.m_Type = appObject.Type.GIMMICK;
        this.m_GimmickType = data.GetGimmickType();
    }

    public appGimmickParam.Data data
    {
        get
        {
            return this.m_Data;
        }
    }

    public appGimmickParam.Data.Param param
    {
        get
        {
            return this.m_Param;
        }
    }

    public appGimmickParam.Data.Launcher launcher
    {
        get
        {
            return this.m_Launcher;
        }
    }

    public appGimmickElement.GeneratorInfo generator
    {
        get
        {
            return this.m_Generator;
        }
    }

    public virtual bool isDefault
    {
        get
        {
            return this.m_GimmickType == appGimmick.GimmickType.DEFAULT;
        }
    }

    public virtual bool isGenerator
    {
        get
        {
            return this.m_GimmickType == appGimmick.GimmickType.GENERATOR;
        }
    }

    public virtual bool isLauncher
    {
        get
        {
            return this.m_GimmickType == appGimmick.GimmickType.LAUNCHER;
        }
    }

    public virtual bool isTreasureBox
    {
        get
        {
            return this.m_GimmickType == appGimmick.GimmickType.TREASUREBOX;
        }
    }

    public bool hasGenElement
    {
        get
        {
            return this.m_GenElement != null;
        }
    }

    public List<appCharaElement> genElement
    {
        get
        {
            return this.m_GenElement;
        }
    }

    public int leftBullet
    {
        get
        {
            return this.m_LeftBullet;
        }

        set
        {
            this.m_LeftBullet = value;
        }
    }

    /// <summary>
    /// Example: with leftBullet 3 this is true while m_FiredNum is 0, 1 or 2 and false after the
    /// third AddFireNum.
    /// </summary>
    public bool isEnableFire
    {
        get
        {
            if (this.m_LeftBullet == -1)
            {
                return true;
            }

            return this.m_FiredNum < this.m_LeftBullet;
        }
    }

    public float WeakChangeInterval
    {
        get
        {
            return this.m_WeakChangeInterval;
        }

        set
        {
            this.m_WeakChangeInterval = value;
        }
    }

    /// <summary>
    /// Uses Unity's object truthiness, so a missing or destroyed owner counts as false, as does any
    /// owner that is not an appGimmickBomb.
    /// </summary>
    private bool isGimmickBombToBoss
    {
        get
        {
            var bomb = this.GetOwner() as appGimmickBomb;
            return bomb && !bomb.isTimerDead;
        }
    }

    public override void Initialize(string localGuid, appObjectLayer objectLayer, appObject.Side side, int lv, string id)
    {
        base.Initialize(localGuid, objectLayer, side, lv, id);
    }

    /// <summary>
    /// The parameter row is resolved before base.Setup and before the launcher is read from it.
    /// Generator info is created only when WorkDecode has not already supplied one, so decoded
    /// settings survive. The pool is built last, after base.Setup.
    /// </summary>
    public override void Setup(appStageSetting.AreaInfo areaInfo)
    {
        if (this.m_Data == null)
        {
            appDebugMenu.LogError("パラメータが存在しません > " + this.GetId());
        }
        else
        {
            this.m_ParamBase = this.m_Param = this.m_Data.GetParam(this.GetTotalLevel());
        }
        base.Setup(areaInfo);
        if (this.isGenerator && this.m_Generator == null)
        {
            this.m_Generator = new GeneratorInfo();
        }
        if (this.isLauncher)
        {
            this.m_Launcher = this.m_Param.GetLauncher();
        }

        this.CreateGeneratorElement();
    }

    public override void Release()
    {
    }

    public override appObject Instantiate(bool ctrl)
    {
        // ゴミを削除しておく
        if (this.m_Owner != null)
        {
            m_ObjectLayer.Destroy(this.m_Owner);
        }

        // For the local team the first DEAD drop box decides the item; if a box exists but yields
        // no item, no object is created and null is returned. Other teams create the box without a
        // drop item.
        if (this.isTreasureBox)
        {
            appObjectData.DropBase.Item dropParam = null;
            if (this.IsLocalTeam())
            {
                appObjectData.DropBase.Box[] dropBoxes = appGimmickUtil.GetDropBoxes(this, appCommonParam.DropType.DEAD);
                if (dropBoxes != null && dropBoxes.Length > 0)
                {
                    dropParam = appGimmickUtil.GetDropItem(this, dropBoxes[0]);
                    if (dropParam == null)
                    {
                        return null;
                    }
                }
            }

            this.SetCtrl(ctrl);
            this.SetOwner(this.m_ObjectLayer.CreateGimmick(this));

            if (dropParam != null)
            {
                appGimmickTreasureBox obj = this.m_Owner as appGimmickTreasureBox;
                if (obj != null)
                {
                    obj.SetDropParam(dropParam);
                }
            }
        }
        else
        {
            this.SetCtrl(ctrl);
            this.SetOwner(this.m_ObjectLayer.CreateGimmick(this));
        }

        // Enemy gimmicks without a gambit get one built from the data's template unless it is
        // NONE; an existing gambit is kept.
        if (this.isEnemy)
        {
            if (this.m_Gambit == null)
            {
                appGambit.Template gambitTemplate = this.m_Data.GetGambitTemplate();
                if (gambitTemplate != appGambit.Template.NONE)
                {
                    this.CreateGambit(null);
                    this.m_Gambit.SetTemplate(gambitTemplate);
                }
            }
        }

        return this.m_Owner;
    }

    /// <summary>
    /// Returns null once m_GenNum reaches totalMax or the alive count reaches sallyMax. Otherwise
    /// it walks the pool from m_GenNum, skipping null or dead entries, and places the first alive
    /// one at the gimmick position plus offset, with up to one unit of random horizontal jitter
    /// either way. Example: totalMax 5, sallyMax 2 and two spawned characters alive gives null
    /// until one dies.
    /// </summary>
    public appObject InstantiateGen()
    {
        // 上限に達している場合は無視
        if (this.m_GenNum >= this.m_Generator.totalMax)
        {
            return null;
        }

        // 総出撃数オーバーしていれば無視
        int sallyCount = 0;
        // Checks the alive flag of the first m_GenElemented.Count pool entries.
        for (int i = 0; i < this.m_GenElemented.Count; i++)
        {
            if (this.m_GenElement[i].isAlive)
            {
                ++sallyCount;
            }
        }

        if (sallyCount >= this.m_Generator.sallyMax)
        {
            return null;
        }

        appObject retObject = null;

        while (this.m_GenNum < this.m_GenElement.Count)
        {
            appCharaElement element = this.m_GenElement[this.m_GenNum++];
            if (element != null && element.isAlive)
            {
                Vector3 pos = this.GetPos();
                Vector2 ofs = this.m_Generator.offset;
                pos.x += ofs.x + UnityEngine.Random.Range(-1f, 1f);
                pos.y += ofs.y;
                element.SetPos(pos);
                retObject = element.Instantiate();

                // With a gambit reference set, the linked area element's gambit link and its life
                // override, depth, move type, attack, air height, air range and the listed option
                // bits are copied onto the spawned character.
                if (retObject != null)
                {
                    if (!string.IsNullOrEmpty(this.m_GambitRef))
                    {
                        appObjectElement linkPoint = FindAreaElement(this.m_GambitRef);
                        if (linkPoint != null)
                        {
                            if (element.gambit == null)
                            {
                                element.CreateGambit(null);
                            }
                            element.gambit.SetLinkGuid(linkPoint);
                            element.gambit.SetLinkCopy(true);

                            element.SetOverwriteLife(linkPoint.GetOverwriteLife());
                            element.SetDepthOffset(linkPoint.GetDepthOffset());
                            element.SetMoveType(linkPoint.GetMoveType());
                            element.SetAttackId(linkPoint.GetAttackId());
                            element.SetAirHeight(linkPoint.GetAirHeight());
                            element.SetAirRange(linkPoint.GetAirRange());

                            int option = linkPoint.GetOption(OPTION_DAMAGEDISP_ENABLE | OPTION_NOT_BOSS | OPTION_DEFAULTAIRMODE | OPTION_BACK_DEPTH | OPTION_LIFEGUAGE_DISPOFF | OPTION_BB_HIGH_PRIORITY | OPTION_WALLHIT_DISABLE);

                            element.SetOption(option);
                        }
                    }

                    if (this.IsOption(OPTION_BACK_DEPTH))
                    {
                        element.SetOption(OPTION_BACK_DEPTH);
                    }

                    // Control is enabled and both pauses cleared so the spawned character acts
                    // immediately.
                    element.SetCtrl(true);
                    element.SetGambitPause(false);
                    retObject.SetActionPause(false);
                }
                // The entry is recorded as handed out even when Instantiate returned null, and the
                // break limits each call to one spawn.
                this.m_GenElemented.Add(element);
                break;
            }
        }

        return retObject;
    }

    /// <summary>
    /// The generator block is written only for generators and "leftBlt" only for launchers; the
    /// weak-change interval is always written. Keys must match those WorkDecode reads.
    /// </summary>
    public override sysJson WorkEncode()
    {
        sysJson json = base.WorkEncode();

        if (!string.IsNullOrEmpty(this.m_GambitRef))
        {
            json.AddField("gambit", this.m_GambitRef);
        }

        if (this.isGenerator)
        {
            sysJson genData = new sysJson(sysJson.Type.OBJECT);

            genData.AddField("id", this.m_Generator.id);
            genData.AddField("lv", this.m_Generator.genLv);
            genData.AddField("itvl", this.m_Generator.interval);
            genData.AddField("sally", this.m_Generator.sallyMax);
            genData.AddField("total", this.m_Generator.totalMax);
            genData.AddField("ofs", this.m_Generator.offset);

            json.AddField("gen", genData);
        }
        else if (this.isLauncher)
        {
            json.AddField("leftBlt", this.leftBullet);
        }

        json.AddField("weakChangeItvl", this.m_WeakChangeInterval);

        return json;
    }

    /// <summary>
    /// A null or empty dictionary leaves every field, including base state, untouched.
    /// </summary>
    public override void WorkDecode(System.Collections.IDictionary json)
    {
        if (json == null || json.Count == 0)
        {
            return;
        }

        base.WorkDecode(json);

        this.m_GambitRef = MiniJSONUtil.GetSafeString(json, "gambit");

        if (this.isGenerator)
        {
            // Generator settings are replaced only when "gen" exists; missing inner keys fall back
            // to 0 (id to null), unlike GeneratorInfo's field defaults of 1.
            System.Collections.IDictionary genData = MiniJSONUtil.GetSafeDictionary(json, "gen");
            if (genData != null)
            {
                this.m_Generator = new GeneratorInfo();
                this.m_Generator.id = MiniJSONUtil.GetSafeString(genData, "id", null);
                this.m_Generator.genLv = MiniJSONUtil.GetSafeInt(genData, "lv", 0);
                this.m_Generator.interval = MiniJSONUtil.GetSafeFloat(genData, "itvl", 0f);
                this.m_Generator.sallyMax = MiniJSONUtil.GetSafeInt(genData, "sally", 0);
                this.m_Generator.totalMax = MiniJSONUtil.GetSafeInt(genData, "total", 0);
                this.m_Generator.offset = MiniJSONUtil.GetSafeVector2(genData, "ofs", Vector2.zero);
            }
        }
        else if (this.isLauncher)
        {
            this.leftBullet = MiniJSONUtil.GetSafeInt(json, "leftBlt", -1);
        }

        // Falls back to 3 seconds, matching the field initializer.
        this.m_WeakChangeInterval = MiniJSONUtil.GetSafeFloat(json, "weakChangeItvl", +3f);
    }

    public string GetGambitRef()
    {
        return this.m_GambitRef;
    }

    public void SetGambitRef(string guid)
    {
        this.m_GambitRef = guid;
    }

    /// <summary>
    /// An armed bomb owner's attack lands in GIMMICK2 and targets GIMMICK2_BODY; otherwise attacks
    /// register as ENEMY_ATTACK against PLAYER_DAMAGE.
    /// </summary>
    public override sysHitObject.Category GetHitCategoryAttack()
    {
        return this.isGimmickBombToBoss ? sysHitObject.Category.GIMMICK2 : sysHitObject.Category.ENEMY_ATTACK;
    }

    public override sysHitObject.Category[] GetHitMaskAttack()
    {
        return new sysHitObject.Category[] { this.isGimmickBombToBoss ? sysHitObject.Category.GIMMICK2_BODY : sysHitObject.Category.PLAYER_DAMAGE };
    }

    public override sysHitObject.Category GetHitCategoryDamage()
    {
        return sysHitObject.Category.GIMMICK_DAMAGE;
    }

    public override sysHitObject.Category[] GetHitMaskDamage()
    {
        return new sysHitObject.Category[] { sysHitObject.Category.PLAYER_ATTACK };
    }

    public override sysHitObject.Category GetHitCategoryBody()
    {
        return sysHitObject.Category.GIMMICK_BODY;
    }

    /// <summary>
    /// Enemy gimmicks add the quest's road bonus when quest data exists, e.g. level 5 with a bonus
    /// of 2 gives 7; this total selects the parameter row.
    /// </summary>
    public override int GetTotalLevel()
    {
        if (this.isEnemy && appCommon.instance.battleInfo.questData != null)
        {
            return this.m_Level + appCommon.instance.battleInfo.questData.GetRoadAddLv();
        }

        return this.m_Level;
    }

    /// <summary>
    /// Data of another type is logged and rejected, leaving level and parameters unchanged. The
    /// level is stored before GetTotalLevel so the new row uses it.
    /// </summary>
    public override void SetData(appObjectData data_base, int lv)
    {
        appGimmickParam.Data data = data_base as appGimmickParam.Data;
        if (data == null)
        {
            appDebugMenu.LogError("パラメータが存在しません > " + (data_base != null ? data_base.GetId() : "unknown"));
            return;
        }
        this.m_Level = lv;
        this.m_DataBase = this.m_Data = data;
        this.m_ParamBase = this.m_Param = this.m_Data.GetParam(this.GetTotalLevel());
    }

    public override Type GetClassType()
    {
        return this.m_Data.GetClassType(typeof(appGimmick));
    }

    public override float GetDepth()
    {
        float retValue = base.GetDepth();

        if (this.isTreasureBox)
        {
            Debug.Log("depth=" + retValue);
        }

        return retValue;
    }

    /// <summary>
    /// Destroys characters already spawned, then builds totalMax fresh enemy elements with the
    /// generator's id and level at the current position and resets m_GenNum. Elements CreateElement
    /// returns null for are left out, so the pool can hold fewer than totalMax. Does nothing
    /// without generator info.
    /// </summary>
    public void CreateGeneratorElement()
    {
        if (this.m_Generator != null)
        {
            if (this.m_GenElemented != null)
            {
                for (int i = 0; i < this.m_GenElemented.Count; i++)
                {
                    this.m_GenElemented[i].Destroy();
                }
                this.m_GenElemented.Clear();
                this.m_GenElement.Clear();
            }

            int genLv = this.m_Generator.genLv;
            string id = this.m_Generator.id;
            Vector3 pos = this.GetPos();
            this.m_GenElement = new List<appCharaElement>();
            this.m_GenElemented = new List<appCharaElement>();
            this.m_GenNum = 0;
            for (int i = 0; i < this.m_Generator.totalMax; ++i)
            {
                appCharaElement element = appCharaManager.instance.CreateElement(null, this.m_ObjectLayer, appObject.Side.ENEMY, genLv, id, pos);

                if (element != null)
                {
                    element.Setup(this.m_AreaInfo);
                    element.SetGenObject(true);
                    element.SetMoveType(appObject.MoveType.DEFAULT);
                    this.m_GenElement.Add(element);
                }
            }
        }
    }

    public int GetGenNum()
    {
        return this.m_GenNum;
    }

    public void AddFireNum()
    {
        this.m_FiredNum++;
    }

    /// <summary>
    /// Remaining shots are allowed minus fired, clamped at zero; e.g. 10 allowed and 12 fired gives
    /// 0, while -1 (unlimited) is returned unchanged.
    /// </summary>
    public int GetLeftBullet()
    {
        if (this.m_LeftBullet == -1)
        {
            return -1;
        }

        int retValue = this.m_LeftBullet - this.m_FiredNum;
        if (retValue < 0)
        {
            retValue = 0;
        }
        return retValue;
    }
}
