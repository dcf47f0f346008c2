/*
 * Records per-area statistics during a quest on a singleton component that survives scene loads,
 * and adds them to the quest finish request. SecurityLogData_Main holds quest-wide values and a
 * list of SecurityLogData_Wave entries whose list position stands for the area index; StartWave
 * creates an entry, and the Add, Set and End methods look up the entry for the stage's current
 * area through appTeamManager and change it. Each recorder returns without effect when the karma
 * level is NONE or the current area has no entry. Initialize must run first, since it creates the
 * log data; StartQuest or StartResume then prepares it, and SetFinishParam writes it out as JSON
 * in the shape setJsonData reads back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/**
 * チート系
 */
[AddComponentMenu("Scripts/System/Common/sysCheatChecker")]
public class sysSecurityLog : sysMonoSingleton<sysSecurityLog>
{

#region --Constructor------------
    public sysSecurityLog()
    {

    }
#endregion //constructor



#region --DEBUG------------
    /// <summary>
    /// Both bodies are empty, so these calls produce no output, though callers still build their
    /// message strings.
    /// </summary>
    public void DebugLog(System.Object message)
    {
    }

    public void DebugWarning(System.Object message)
    {
    }
#endregion //debug



#region --UNITY-CALLBACK-------------

	public override void OnSceneLoaded(int level)
    {

    }

    public override void Initialize()
    {
		// The guard keeps a repeated call from replacing data already collected; DontDestroyOnLoad
		// keeps the component, and so the log, across scene loads.
		if(isInitialized == true)
		{
			return;
		}

		base.Initialize();

        DontDestroyOnLoad(this);

		m_SecurityLogData = new SecurityLogData_Main();
    }

    protected override void Update()
    {
    }
#endregion //unity callbacks


    /// <summary>
    /// NONE switches recording off through checkKarmaOffLevel; within this class the other levels
    /// matter only as the integer StartQuest stores: NORMAL 1, HIGH 2, MAX 3.
    /// </summary>
    public enum KARMA_LEVEL
    {
        NONE,   //無い
        NORMAL, //通常警戒
        HIGH,   //厳重警戒
		MAX,	//最大警戒
    };

    public SecurityLogData_Main m_SecurityLogData = null;

    /// <summary>
    /// Defaults to NORMAL, so recording is on until SetKarma(NONE) is called.
    /// </summary>
    public KARMA_LEVEL m_KarmaLevel = KARMA_LEVEL.NORMAL;
    public void SetKarma( KARMA_LEVEL karma )
    {
        DebugLog("SecKarma = " + karma + "    (int)" + (int)karma);
        m_KarmaLevel = karma;
    }
    public KARMA_LEVEL GetKarma()
    {
        return m_KarmaLevel;
    }

    /// <summary>
    /// True means recording is off; every recorder and SetFinishParam return early on it.
    /// </summary>
    public bool checkKarmaOffLevel()
    {
        if (m_KarmaLevel == KARMA_LEVEL.NONE)
        {
            return true;
        }
        return false;
        
    }

    public SecurityLogData_Wave getWaveData4areaIndex(int areaIndex)
    {
        // Treats list position as the area index; an index not added yet gives null, which every
        // caller takes as nothing to record.
        if (m_SecurityLogData._listWaveData.Count <= areaIndex)
        {
            DebugLog(" no create waveData   -> index = " + areaIndex + "     nowWaveCnt = " + m_SecurityLogData._listWaveData.Count);
            return null;
        }
        return m_SecurityLogData._listWaveData[areaIndex];
    }
    public SecurityLogData_Wave getWaveDataCurrentIndex()
    {
        // The area comes from the stage setting, not from an AreaInfo argument, so StartWave and
        // EndWave act on the current area.
        appStageSetting stageSetting = appTeamManager.localTeam.GetStageSetting();
        return getWaveData4areaIndex( stageSetting.GetCurrentAreaIndex() );
    }




    //-- API --
    public void StartQuest(string mapId, bool resume_is_valid)
    {
        // Without a valid resume the log starts empty; with one, data restored by StartResume is
        // kept and only map_id and karma are overwritten.
        if (resume_is_valid == false)
        {
            m_SecurityLogData.clean();
        }
        m_SecurityLogData.map_id = mapId;
        m_SecurityLogData.karma = (int)m_KarmaLevel;
    }
    public void StartResume(appStageSetting.ResumeInfo resumeInfo)
    {
        // Clears before loading so no wave of the current log mixes with the saved ones;
        // resume_cnt ends one above the saved count, e.g. a saved 2 becomes 3.
        m_SecurityLogData.clean();
        m_SecurityLogData.setJsonData(resumeInfo.security_log);
        m_SecurityLogData.resume_cnt++;
    }
    public void EndQuest(appNetElm_QuestFinish.Request.FinishStatus resultType)
    {
    }

    public void StartWave(appStageSetting.AreaInfo areaInfo)
    {
        if (checkKarmaOffLevel()) return;
        DebugLog("StartWave > [ " + areaInfo.index + " ]");

        // Appends at most one entry per call, so positions match area indices only when areas
        // arrive in order from 0: with Count 0 and index 1 the new entry lands at position 0, and
        // the lookup below for area 1 gives null.
        if (m_SecurityLogData._listWaveData.Count <= areaInfo.index)
        {
            SecurityLogData_Wave newWaveData = new SecurityLogData_Wave();
	        newWaveData.index = areaInfo.index;
            m_SecurityLogData._listWaveData.Add(newWaveData);

            DebugLog(" Wave -Add Data");
        }

        SecurityLogData_Wave waveData = getWaveDataCurrentIndex();
        if (waveData == null)
        {
            return;
        }
        // start_hp and end_hp hold the player's life when the area starts and ends.
        waveData.start_hp = appTeamManager.localPlayer.GetLife();
    }
    public void EndWave(appStageSetting.AreaInfo areaInfo)
    {
        if (checkKarmaOffLevel()) return;

        SecurityLogData_Wave waveData = getWaveDataCurrentIndex();
        if (waveData == null)
        {
            return;
        }
        waveData.end_hp = appTeamManager.localPlayer.GetLife();
    }

    public void SetDamage(appObject.DamageMessageRegister msgReg, float damage)
    {
        if (checkKarmaOffLevel()) return;

        SecurityLogData_Wave waveData = getWaveDataCurrentIndex();
        if (waveData == null)
        {
            return;
        }

        // DamageMessageが取れない確率がある模様
        if (msgReg == null || msgReg.sender == null)
        {
            return;
        }

        // max_damage keeps the largest hit from an allied character and min_damage the smallest
        // from an enemy character; with the start value of 100000000, an enemy hit of 30 sets
        // min_damage to 30 and a later 50 leaves it.
        if (waveData.max_damage < damage && msgReg.sender.GetType() == appObject.Type.CHARA && msgReg.sender.GetSide() == appObject.Side.ALLY)
        {
            waveData.max_damage = damage;
        }
        if (waveData.min_damage > damage && msgReg.sender.GetType() == appObject.Type.CHARA && msgReg.sender.GetSide() == appObject.Side.ENEMY)
        {
            waveData.min_damage = damage;
        }
    }
    public void AddStrikeShotNum( appChara owner )
    {
        if (checkKarmaOffLevel()) return;

        if (owner == null) return;
        if (owner.isHero == false) return;

        DebugLog("StrikeShot Add  [" + owner.GetName() + "]");
        SecurityLogData_Wave waveData = getWaveDataCurrentIndex();
        if (waveData == null)
        {
            return;
        }
        // Counts the shot for the first member whose element index equals the owner's, under that
        // member's own index; an index beyond the list ends the method without counting.
        for (int i = 0; i < appTeamManager.localPlayer.GetMemberCount(); ++i)
        {
            appTeamPlayer.Member m = appTeamManager.localPlayer.GetMember(i);
            if (m == null) continue;

            if (owner.element.GetIndex() == m.GetElement().GetIndex())
            {
                if (waveData.strikeshot_num_list.Count <= m.GetIndex())
                {
                    return; // エラーだからいったん落とす
                }
                DebugLog("Hit!!!! index = " + m.GetIndex() + " memberElemIndex=" + owner.element.GetIndex());
                waveData.strikeshot_num_list[m.GetIndex()]++;
                break;
            }
        }
    }
    public void AddItem( appItemParam.QuestEffectData effData )
    {
        if (checkKarmaOffLevel()) return;

        if (effData == null) return;

        DebugLog("ItemActuate  effType=" + effData.GetEffectType());
        SecurityLogData_Wave waveData = getWaveDataCurrentIndex();
        if (waveData == null)
        {
            return;
        }
        // Each activation appends its effect type, so repeats remain separate entries in order.
        waveData.item_list.Add( (int) effData.GetEffectType() );
    }
    public void AddEnemyKillNum( appCharaEnemy deadEnemy)
    {
        if (checkKarmaOffLevel()) return;

        if (deadEnemy == null) return;

        // Only characters on the enemy side are counted; anything else is logged and ignored.
        if (deadEnemy.GetType() != appObject.Type.CHARA || deadEnemy.GetSide() != appObject.Side.ENEMY)
        {
            DebugLog("DeadEnemy differentType return securityLog -- type=" + deadEnemy.GetType() + "    side=" + deadEnemy.GetSide());
            return;
        }
        DebugLog("DeadEnemy  name=" + deadEnemy.GetName());
        SecurityLogData_Wave waveData = getWaveDataCurrentIndex();
        if (waveData == null)
        {
            return;
        }
        waveData.kill_enemy_num++;
    }
    public void AddEnergyBomb( )
    {
        if (checkKarmaOffLevel()) return;

        SecurityLogData_Wave waveData = getWaveDataCurrentIndex();
        if (waveData == null)
        {
            return;
        }
        DebugLog(" EnergyBomb Add  now =[" + waveData.num_energybomb + "]");
        waveData.num_energybomb ++;
    }
    public void AddCrystalShard( int value )
    {
        if (checkKarmaOffLevel()) return;

        SecurityLogData_Wave waveData = getWaveDataCurrentIndex();
        if (waveData == null)
        {
            return;
        }
        DebugLog(" CrystalShard Add  now =[" + waveData.num_crystalshard + "]  add to [" + value + "]");
        // The value is added as given, so a negative value lowers the total.
        waveData.num_crystalshard += value;
    }
    public void AddCrystal( int value )
    {
        if (checkKarmaOffLevel()) return;

        SecurityLogData_Wave waveData = getWaveDataCurrentIndex();
        if (waveData == null)
        {
            return;
        }
        DebugLog(" Crystal Add  now =[" + waveData.num_crystal + "]  add to [" + value + "]");
        waveData.num_crystal += value;
    }
    public void AddCoin( int value )
    {
        if (checkKarmaOffLevel()) return;

        SecurityLogData_Wave waveData = getWaveDataCurrentIndex();
        if (waveData == null)
        {
            return;
        }
        DebugLog(" Coin Add  now =[" + waveData.num_coin + "]  add to [" + value + "]");
        waveData.num_coin += value;
    }
    public void AddCheat()
    {
        // Counts one occurrence.
        AddCheat( 1 );
    }
    public void AddCheat(int value)
    {
        if (checkKarmaOffLevel()) return;

        SecurityLogData_Wave waveData = getWaveDataCurrentIndex();
        if (waveData == null)
        {
            return;
        }
        DebugLog(" Ceat Add  now =[" + waveData.cheat_cnt + "]  add to [" + value + "]");
        waveData.cheat_cnt += value;
    }


    public void SetFinishParam(sysJson FinishParam)
    {
        if (checkKarmaOffLevel()) return;

        // Nothing is added when recording is off; otherwise the whole log, all waves included,
        // goes under the key security_log.
        FinishParam.AddField("security_log", m_SecurityLogData.getJsonData());
    }


#region Wave-Data----------------------------------
    /// <summary>
    /// One area's tallies; the constructor calls clean so a new entry starts from zero counts.
    /// </summary>
    public class SecurityLogData_Wave
    {
        public int index;

        public float start_hp;
        public float end_hp;
        public int tota_recover_hp;

        public float max_damage;
        public float min_damage;

        public int kill_enemy_num;


        public int num_energybomb;

        public int num_crystalshard;
        public int num_crystal;
        public int num_coin;
		public int cheat_cnt;

        /// <summary>
        /// One slot per party member index; clean makes four, and AddStrikeShotNum skips indices
        /// past the end.
        /// </summary>
        public List<int> strikeshot_num_list;
        public List<int> item_list;
        public SecurityLogData_Wave()
        {
            clean();
        }
        public void clean()
        {
            index = 0;

            start_hp = 0;
            end_hp = 0;
            tota_recover_hp = 0;

            max_damage = 0;
            // Starts large so the first smaller enemy hit replaces it; an area with no enemy hits
            // serializes this start value unchanged.
            min_damage = 100000000f;

            kill_enemy_num = 0;

            num_energybomb = 0;

            num_crystalshard = 0;
            num_crystal = 0;
            num_coin = 0;
			cheat_cnt = 0;
            if (strikeshot_num_list != null)
            {
                strikeshot_num_list.Clear();
            }
            // Fresh lists replace the cleared ones, so a list reference taken from this entry
            // earlier receives no further changes.
            strikeshot_num_list = new List<int>();
            strikeshot_num_list.Add(0);//owner0
            strikeshot_num_list.Add(0);//owner1
            strikeshot_num_list.Add(0);//owner2
            strikeshot_num_list.Add(0);//owner3

            if (item_list != null )
            {
                item_list.Clear();
            }
            item_list = new List<int>();


        }

        /// <summary>
        /// Writes the same fields and arrays as getJsonData, but through MiniJSONUtil.Serializer
        /// instead of sysJson.
        /// </summary>
        public MiniJSONUtil.Serializer getJsonDataMiniJson()
        {
            MiniJSONUtil.Serializer rootNode = new MiniJSONUtil.Serializer(MiniJSONUtil.Serializer.Type.OBJECT);

            rootNode.AddField("index", index);

            rootNode.AddField("start_hp", start_hp);
            rootNode.AddField("end_hp", end_hp);
            rootNode.AddField("tota_recover_hp", tota_recover_hp);

            rootNode.AddField("max_damage", max_damage);
            rootNode.AddField("min_damage", min_damage);

            rootNode.AddField("kill_enemy_num", kill_enemy_num);

            rootNode.AddField("num_energybomb", num_energybomb);

            rootNode.AddField("num_crystalshard", num_crystalshard);
            rootNode.AddField("num_crystal", num_crystal);
            rootNode.AddField("num_coin", num_coin);
			rootNode.AddField("cheat_cnt", cheat_cnt);

            MiniJSONUtil.Serializer narray = new MiniJSONUtil.Serializer(MiniJSONUtil.Serializer.Type.ARRAY);
            if (strikeshot_num_list != null && strikeshot_num_list.Count > 0)
            {
                foreach (int n in strikeshot_num_list)
                {
                    narray.Add(n);
                }
            }
            rootNode.AddField("strikeshot_num_list", narray);

            MiniJSONUtil.Serializer narrayItem = new MiniJSONUtil.Serializer(MiniJSONUtil.Serializer.Type.ARRAY);
            if (item_list != null && item_list.Count > 0)
            {
                foreach (int n in item_list)
                {
                    narrayItem.Add(n);
                }
            }
            rootNode.AddField("item_list", narrayItem);

            return rootNode;

        }
        public sysJson getJsonData()
        {
            // Writes each field by name and the two lists as arrays; a null or empty list gives an
            // empty array.
            sysJson rootNode = new sysJson();

            rootNode.AddField("index", index);

            rootNode.AddField("start_hp", start_hp);
            rootNode.AddField("end_hp", end_hp);
            rootNode.AddField("tota_recover_hp", tota_recover_hp);

            rootNode.AddField("max_damage", max_damage);
            rootNode.AddField("min_damage", min_damage);

            rootNode.AddField("kill_enemy_num", kill_enemy_num);

            rootNode.AddField("num_energybomb", num_energybomb);

            rootNode.AddField("num_crystalshard", num_crystalshard);
            rootNode.AddField("num_crystal", num_crystal);
            rootNode.AddField("num_coin", num_coin);
			rootNode.AddField("cheat_cnt", cheat_cnt);

            sysJson narray = new sysJson(sysJson.Type.ARRAY);
			if( strikeshot_num_list != null && strikeshot_num_list.Count > 0 )
            {
                foreach (int n in strikeshot_num_list)
                {
                    narray.Add(n);
                }
            }
            rootNode.AddField("strikeshot_num_list", narray);

            sysJson narrayItem = new sysJson(sysJson.Type.ARRAY);
            if (item_list != null && item_list.Count > 0)
            {
                foreach (int n in item_list)
                {
                    narrayItem.Add(n);
                }
            }
            rootNode.AddField("item_list", narrayItem);

            return rootNode;

        }

		/// <summary>
		/// Reads back the keys getJsonData writes; cheat_cnt passes its current value as fallback,
		/// so a missing key keeps it.
		/// </summary>
		public void setJsonData(sysJson json)
		{
            index = json.GetFieldInt("index");

            start_hp = json.GetFieldFloat("start_hp");
			end_hp = json.GetFieldFloat("end_hp");
			tota_recover_hp = json.GetFieldInt("tota_recover_hp");

            max_damage = json.GetFieldFloat("max_damage");
            min_damage = json.GetFieldFloat("min_damage");

            kill_enemy_num = json.GetFieldInt("kill_enemy_num");

            num_energybomb = json.GetFieldInt("num_energybomb");

            num_crystalshard = json.GetFieldInt("num_crystalshard");
            num_crystal = json.GetFieldInt("num_crystal");
            num_coin = json.GetFieldInt("num_coin");
            cheat_cnt = json.GetFieldInt("cheat_cnt", cheat_cnt);

			sysJson tmp = null;

			tmp = json.GetField("strikeshot_num_list");
			// Clearing first means a missing or empty array leaves the list empty, and
			// AddStrikeShotNum then counts nothing for this wave; each element is read as its int
			// value through tmp.dict in enumeration order.
			strikeshot_num_list.Clear();
			if( tmp != null && tmp.count > 0 )
			{
				foreach (KeyValuePair<string, sysJson> kv in tmp.dict)
				{
				    strikeshot_num_list.Add(kv.Value.i);
				}
			}

			tmp = json.GetField("item_list");
			item_list.Clear();
			if (tmp != null && tmp.count > 0)
			{
				foreach (KeyValuePair<string, sysJson> kv in tmp.dict)
				{
				    item_list.Add(kv.Value.i);
				}
			}
		}
    }
#endregion Wave-Data

#region Main-Data----------------------------------
    /// <summary>
    /// Quest-wide values plus the wave list; SetFinishParam serializes this object.
    /// </summary>
    public class SecurityLogData_Main
    {
	    /// <summary>
	    /// Kept as text but written to JSON as a number.
	    /// </summary>
	    public string map_id;
	    public int karma;
	    public int resume_cnt; 

        public List<SecurityLogData_Wave> _listWaveData;

        public SecurityLogData_Main()
        {
            clean();
        }
        public void clean()
        {
		    map_id = string.Empty;
		    karma = 0;
		    resume_cnt = 0;

            if (_listWaveData != null)
            {
                _listWaveData.Clear();
            }
            _listWaveData = new List<SecurityLogData_Wave>();
        }

        public MiniJSONUtil.Serializer getJsonDataMiniJson()
        {
            MiniJSONUtil.Serializer rootNode = new MiniJSONUtil.Serializer(MiniJSONUtil.Serializer.Type.OBJECT);
            // long.Parse throws unless map_id holds a number, so the empty string that clean
            // leaves throws here.
            rootNode.AddField("map_id", long.Parse(map_id));
            rootNode.AddField("karma", karma);
            rootNode.AddField("resume_cnt", resume_cnt);


            MiniJSONUtil.Serializer narray = new MiniJSONUtil.Serializer(MiniJSONUtil.Serializer.Type.ARRAY);
            if (narray != null && _listWaveData.Count > 0)
            {
                foreach (SecurityLogData_Wave waveData in _listWaveData)
                {
                    narray.Add(waveData.getJsonDataMiniJson());
                }
            }
            rootNode.AddField("wave_datas", narray);
           
            return rootNode;

        }
        
        public sysJson getJsonData()
        {
            sysJson rootNode = new sysJson();

	        long map_id_long = 0;
	        // TryParse leaves 0 for an empty, null or non-numeric map_id and does not throw.
	        long.TryParse( map_id, out map_id_long );
	        rootNode.AddField("map_id", map_id_long);

            rootNode.AddField("karma", karma);
            rootNode.AddField("resume_cnt", resume_cnt);

            sysJson narray = new sysJson(sysJson.Type.ARRAY);
            if( narray != null && _listWaveData.Count > 0 )
            {
                foreach (SecurityLogData_Wave waveData in _listWaveData)
                {
                    narray.Add(waveData.getJsonData());
                }
            }
            rootNode.AddField("wave_datas", narray);

            

            return rootNode;

        }

		public void setJsonData(sysJson json)
		{
			// The id comes back as a number turned into text; a missing key gives "0".
			map_id = json.GetFieldLong("map_id", 0).ToString();
			karma = json.GetFieldInt("karma", karma);
			resume_cnt = json.GetFieldInt("resume_cnt", resume_cnt);

			// Existing waves are dropped; each array element becomes a new wave filled by its own
			// setJsonData, in enumeration order.
			_listWaveData.Clear();

			sysJson tmp = null;
			tmp = json.GetField("wave_datas");
			if( tmp != null && tmp.count > 0 )
			{
				foreach (KeyValuePair<string, sysJson> kv in tmp.dict)
				{
					SecurityLogData_Wave waveData = new SecurityLogData_Wave();
					waveData.setJsonData(kv.Value);

					_listWaveData.Add(waveData);
				}
			}
		}
    }
#endregion Main-Data
}
