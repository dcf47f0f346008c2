/*
 * Holds the running state of one battle: quest and map data, the clear timer, reward counters,
 * drop tables from the quest-start response, weather, per-player results and backup and resume
 * data. Each reward has a pair of counters: a Reg value for the in-game total and a Disp value
 * that is moved separately for the screen. Clear resets the state for a stage, and
 * SetQuestStartResponse or Resume then fill it. Update advances the timer each frame, and
 * UpdateClearTarget sets GAMECLEAR once every registered target is dead. GetDrops hands out
 * server-supplied drop boxes once each, and MultiLife keeps shared-life records keyed by area
 * index and guid.
 */
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

namespace appGameParam {

/// <summary>
/// Several values use the Anti-Cheat Toolkit's ObscuredInt, ObscuredBool and ObscuredFloat so their
/// memory form is masked. The public getters cast these back to plain int.
/// </summary>
public class BattleInfo {

	public ObscuredBool isTutorial;

	// マルチプレイフラグ
	public bool              isMultiPlay;
	public bool              isHostPlayer;
	public appTeamPlayer     hostPlayer;

	public appStageParam.QuestData questData;					// 挑戦クエスト情報
	public string            mapId;
	public appCommonParam.StageResult result;					// ステージ結果

	public ObscuredInt       rescueNum;							// 助けられる強化個体数を保持(10.0.0

	public ObscuredInt       reviveNum;							// 蘇生数
	public ObscuredFloat     timer;								// クリアタイマー
	public float             timerMax;							// クリアタイマー(最大値)
	/// <summary>
	/// Emptied by Clear and filled through AddMultiLife, which keeps the first record for each key.
	/// </summary>
	public MultiLife         multiLife = new MultiLife();		// マルチプレイ時にライフ共有するオブジェクト用の状態管理
	/// <summary>
	/// UpdateClearTarget prunes dead objects from this list and reports a clear when the list is
	/// empty.
	/// </summary>
	public List<appObjectElement> clearTarget = new List<appObjectElement>();
	private ObscuredInt          m_ResumeNum;					// 再開回数
	private ObscuredInt          m_ContinueNum;					// コンティニューした回数
	private ObscuredInt          m_RegCoin;						// 取得コイン総和(ゲーム内)
	private int                  m_DispCoin;					// 取得コイン総和(画面表示中)
	private ObscuredInt          m_RegCrystalShard;				// 取得したクリスタルの欠片(ゲーム内)
	private int                  m_DispCrystalShard;			// 取得したクリスタルの欠片(画面表示中)
	private int                  m_CrystalShardMax;				// 取得出来るクリスタルの欠片の基礎部分
	private ObscuredInt          m_RegCrystal;					// 取得したクリスタル(ゲーム内)
	private int                  m_DispCrystal;					// 取得したクリスタル(画面表示中)
	private int                  m_CrystalMax;					// 取得出来る基礎クリスタル
	private int                  m_RegMaterial;					// 取得した素材数(ゲーム内)
	private int                  m_DispMaterial;				// 取得した素材数(画面表示中)
	private int                  m_RegCrystalFromShard;			// クリスタルの破片から何回クリスタルを獲得したか
	private int                  m_DispCrystalFromShard;		// クリスタルの破片から何回クリスタルを獲得したか
	private int                  m_RegCrystalDummy;				// 獲得キャラ・武器Sが対象になった場合1加算
	private int                  m_DispCrystalDummy;			// 獲得キャラ・武器Sが対象になった場合1加算
	/// <summary>
	/// Multiplied by the shard count in the currentCrystalShard rate getters.
	/// SetupCrystalShardParam sets it, and AddCrystalShardDisp resets it to 1/need after each
	/// conversion.
	/// </summary>
	private float                m_CrystalShardRate;			// クリスタルを得るのに必要な破片成功率(破片の破片の破片の～
	/// <summary>
	/// Shards needed for the next crystal. AddCrystalShardReg subtracts it on each conversion and
	/// then looks it up again for the next crystal index.
	/// </summary>
	private int                  m_RegNeedCrystalShard;			// クリスタルを得るための必要な破片
	private int                  m_DispNeedCrystalShard;		// クリスタルを得るための必要な破片
	private appCommonParam.WeatherPatternId	m_WeatherPatternId;	// 天候パターン
	private int                  m_Weather = appCommonParam.INVALID_WEATHER_ID;// 天候ID
	/// <summary>
	/// Rebuilt by SetQuestStartResponse and Resume. The getter returns this same list, so callers
	/// see later changes.
	/// </summary>
	private List<long>           m_WeatherActiveList = new List<long>();// アクティブになるspawn_block_idのリスト
	private long                 m_UserQuestId; 				// APIに送信用
	private long                 m_HostQuestId; 				// APIに送信用
	private appNetworkElement.DataDrop[]  m_DropDatas;			// 報酬取得用
	private appNetworkElement.DataItem[]  m_CrystalDropTbl;		// クリスタルを得られる確率の係数テーブル
	private appNetworkElement.DataLuckBonus[] m_LuckBonusItems;	// ランダム宝箱・武器Sの追加報酬
	private List<appNetworkElement.DataSendGetItem> m_GetItems = new List<appNetworkElement.DataSendGetItem>(); // 獲得アイテムリスト
	/// <summary>
	/// Millisecond time of the last timer broadcast from Update. Clear sets it to now, so the first
	/// broadcast waits about two seconds.
	/// </summary>
	private long                 sendSec;

	/// <summary>
	/// Filled once per battle by Result(). GetLastAttacker reports m_LastAttacker only while this
	/// list is non-empty.
	/// </summary>
	private List<PlayerResult>	m_PlayerResult = new List<PlayerResult>();

	/// <summary>
	/// -1 means no attacker is known.
	/// </summary>
	private int m_LastAttacker = -1;

	public int coinReg
	{
		get { return (int)m_RegCoin; }
	}
	public int coinDisp
	{
		get { return m_DispCoin; }
	}
	public int crystalShardReg
	{
		get { return (int)m_RegCrystalShard; }
	}
	public int crystalShardDisp
	{
		get { return m_DispCrystalShard; }
	}
	public int crystalShardMax
	{
		get { return m_CrystalShardMax; }
	}
	public int crystalReg
	{
		get { return (int)m_RegCrystal; }
	}
	public int crystalDisp
	{
		get { return m_DispCrystal; }
	}
	public int crystalMax
	{
		get { return m_CrystalMax; }
	}
	public int resumeNum
	{
		get { return (int)m_ResumeNum; }
	}
	public int continueNum
	{
		get { return (int)m_ContinueNum; }
	}
	public long userQuestId
	{
		get { return m_UserQuestId; }
	}
	public long hostQuestId
	{
		get { return m_HostQuestId; }
	}
	public appNetworkElement.DataItem[] crystalDropTbl
	{
		get { return m_CrystalDropTbl; }
	}
	public appNetworkElement.DataLuckBonus[] luckBonusItems
	{
		get { return m_LuckBonusItems; }
	}

	public bool weatherActiveForce
	{
		get { return m_WeatherActiveForce; }
	}
	private bool m_WeatherActiveForce;


	public List<long> weatherActiveList
	{
		get { return m_WeatherActiveList; }
	}

	public int materialRegCnt
	{
		get { return m_RegMaterial; }
	}
	public int materialDispCnt
	{
		get { return m_DispMaterial; }
	}

	public int crystalFromShardCntReg
	{
		get { return m_RegCrystalFromShard; }
	}
	public int crystalFromShardCntDisp
	{
		get { return m_DispCrystalFromShard; }
	}

	public int crystalDummyReg
	{
		get { return m_RegCrystalDummy; }
	}
	public int crystalDummyDisp
	{
		get { return m_DispCrystalDummy; }
	}


	public float currentCrystalShardRegRate
	{
		// Progress toward the next crystal. For example, 3 shards with a rate of 0.2 (need 5)
		// gives 0.6.
		get { return crystalShardReg * m_CrystalShardRate; }
	}
	public float currentCrystalShardDispRate
	{
		get { return crystalShardDisp * m_CrystalShardRate; }
	}


	// Dropデータ取得用
	public appNetworkElement.DataDrop[] dropDatas
	{
		get { return m_DropDatas; }
	}

	public appNetworkElement.DataSendGetItem[] getItems
	{
		// ToArray returns a new array, so callers cannot change the stored list.
		get { return m_GetItems.ToArray(); }
	}

	/**
	 * 初期化処理
	 * いずれかのシーンで一回きりの初期化
	 * Arguments :
	 *		なし.
	 * Returns :
	 *		なし.
	 */
	public void Initialize()
	{
		// Only weather state is reset here. Clear leaves weather alone, so it carries across
		// stages until Initialize, SetWeather, SetQuestStartResponse or Resume changes it.
		m_Weather    = appCommonParam.INVALID_WEATHER_ID;
		m_WeatherActiveForce = false;
	}

	/**
	 * クリア
	 * 再開するステージが変わったタイミングで行う
	 * Arguments :
	 *		なし.
	 * Returns :
	 *		なし.
	 */
	public void Clear()
	{
		isTimePause		= true;
		// Update advances the timer only while isPause is false, unless it is called with force.
		isPause			= false;

		isTutorial		= appPlayerPrefs.IsTutorial();
		isMultiPlay		= false;
		isHostPlayer	= true;
		hostPlayer		= appTeamManager.localPlayer;

		questData		= null;
		mapId			= null;
		result			= appCommonParam.StageResult.NONE;

		rescueNum		= 1;
		reviveNum		= appCommonParam.REVIVE_MAX;

		timer			= 0.0f;
		// The timer is capped at 9999 until something sets timerMax lower.
		timerMax		= 9999.0f;
		sendSec			= sysTimerManager.GetNowMilliSec();

		m_RegCoin			= 0;
		m_DispCoin			= 0;

		m_RegCrystalShard	= 0;
		m_DispCrystalShard	= 0;
		m_CrystalShardMax	= 0;

		m_RegCrystal		= 0;
		m_DispCrystal		= 0;
		m_CrystalMax		= 0;

		m_CrystalDropTbl	= null;
		m_LuckBonusItems	= null;

		m_RegMaterial		= 0;
		m_DispMaterial		= 0;

		m_RegCrystalFromShard	= 0;
		m_DispCrystalFromShard	= 0;


		m_RegCrystalDummy	= 0;
		m_DispCrystalDummy	= 0;

		m_ContinueNum		= 0;
		// Reg and Disp start with the same need for the first crystal in single-player mode.
		// m_ResumeNum and m_HostQuestId are not reset here; ClearBackup and Resume handle
		// m_ResumeNum.
		SetupCrystalShardParam( appScoreParam.PlayType.SINGLE, 1 );
		m_UserQuestId		= 0;
		m_DropDatas			= null;

		multiLife.Clear();
		clearTarget.Clear();
		m_GetItems.Clear();
		m_PlayerResult.Clear();
		m_LastAttacker = -1;
	}

	/**
	 * セットアップ
	 * 条件を満たさないと使用出来ないデータのセットアップ
	 * Arguments :
	 *		なし.
	 * Returns :
	 *		なし.
	 */
	public void Setup()
	{
	}

	/// <summary>
	/// crystalCnt is the 1-based index of the crystal being worked toward: Clear passes 1, and
	/// Resume passes the restored conversion count plus one. Both need counters get the same value,
	/// so Reg and Disp start in step.
	/// </summary>
	public void SetupCrystalShardParam( appScoreParam.PlayType playType, int crystalCnt )
	{
		m_CrystalShardRate			= appScoreParam.GetCrystalRate(playType, crystalCnt);
		m_RegNeedCrystalShard	 = 
		m_DispNeedCrystalShard	 = appScoreParam.GetCrystalPieceSub(playType, crystalCnt);
	}

	/**
	 * クリアターゲット更新
	 */
	public void UpdateClearTarget()
	{
		for( int i = 0; i < clearTarget.Count; i++ )
		{
			appObjectElement oe = clearTarget[i];
			if( oe.isDead == true )
			{
				clearTarget.RemoveAt(i);
				// Stepping i back after RemoveAt keeps the element that slid into slot i from
				// being skipped.
				i--;
			}
		}

		// This check runs after pruning, so an already empty list also sets GAMECLEAR. result is
		// never set back here.
		if( clearTarget.Count == 0 )
		{
			result = global::appCommonParam.StageResult.GAMECLEAR;
		}
	}


	/**
	 * 更新
	 * Arguments :
	 *		なし.
	 * Returns :
	 *		なし.
	 */
	public void Update( bool force )
	{
		// force bypasses isPause. The timer, the team's battle time and the anger all advance
		// together or not at all.
		if( force == true ||
			isPause == false )
		{
			timer = timer + UnityEngine.Time.deltaTime;
			// Clamp example: with timerMax 9999, a timer of 9998.99 plus a 0.02 delta becomes
			// 9999.
			if( timer > timerMax )
			{
				timer = timerMax;
			}

			if( appTeamManager.localTeam != null )
			{
				appTeamManager.localTeam.SetBattleTime( (float)timer );
				if( appTeamManager.localPlayer != null )
				{
					long sec = sysTimerManager.GetNowMilliSec();
					// A broadcast happens only when more than 2000 ms have passed. For example,
					// sendSec 10000 and now 12001 sends, then stores 12001.
					if( sendSec + 2000 < sec )
					{
						sendSec = sec;
						appBattleEvent.instance.GameEventSetTime( appTeamManager.localTeam.GetIndex(), (float)timer );
					}
				}
			}

			// 敵の怒りカウントを進める.
			if ( appTeamManager.localTeam != null && appTeamManager.localPlayer != null )
            {
				// Anger advances only when both localTeam and localPlayer are set.
				appTeamManager.localPlayer.CallElement( (o) =>
                {
					// The frame delta is scaled by 1000 before it is added to each element's
					// anger.
					o.AddAnger( sysTimerManager.DeltaTime * 1000f );
				});
			}
		}
	}

	/**
	 * 一時停止用フラグ
	 */
	public  bool isTimePause
	{
		get;
		set;
	}
	public  bool isPause
	{
		get;
		set;
	}


	/**
	 * Continue数を必要あれば加算
	 */
	public void AddContinue()
	{
		// Increments unconditionally. Resume overwrites the count from saved data.
		m_ContinueNum++;
	}



	/**
	 * ルアックボーナスがあれば取得
	 * Arguments :
	 *		userId : ユーザーID
	 *		luckBonus : 取得したボーナス
	 * Returns :
	 *		取得できたかどうか.
	 */
	public bool TryGetLuckBonus(long userId, out appNetworkElement.DataLuckBonus luckBonus)
	{
		// luckBonus stays at the type's default when the table is null or empty or no entry
		// matches. In those cases the method returns false.
		luckBonus = default(appNetworkElement.DataLuckBonus);
		if (m_LuckBonusItems != null && m_LuckBonusItems.Length > 0)
		{
			for (int i = 0, len = m_LuckBonusItems.Length; i < len; ++i)
			{
				// The first entry with a matching user_id wins.
				if (m_LuckBonusItems[i].user_id == userId)
				{
					luckBonus = m_LuckBonusItems[i];
					return true;
				}
			}
		}

		return false;
	}

	/**
	 * 結果取得
	 * Arguments :
	 *		なし.
	 * Returns :
	 *		なし.
	 */
	public PlayerResult[] playerResults
	{
		get { return m_PlayerResult.ToArray(); }
	}

	public void Result()
	{
		// Results are built once. If any are stored, whether from an earlier call or from the
		// overload that takes results, this returns at once.
		if( m_PlayerResult.Count > 0 )
		{
			return;
		}

		appTeam[] teams = appTeamManager.instance.GetTeams();
		foreach( appTeam team in teams )
		{
			// Remote teams that are not connected are skipped. The local team is always included.
			if( team != appTeamManager.localTeam &&
				team.IsConnected() == false )
			{
				continue;
			}

			appTeamPlayer[] players = team.GetPlayers();
			appStageSetting.AreaInfo[] infos = team.stageSetting.GetAreaInfos();

			for (int i = 0; i < players.Length; ++i)
			{
				appTeamPlayer player = players[i];
				PlayerResult result = new PlayerResult();
				result.id = player.GetId();
				// Each player gets the team's death count and battle time, plus one AreaResult per
				// area. Each AreaResult holds that area's clear time and rank and the player's own
				// score for that area index.
				result.dead = team.GetDeadCount();
				result.timer = team.GetBattleTime();
				result.areas = new PlayerResult.AreaResult[ infos.Length ];
				for( int j = 0; j < infos.Length; j++ )
				{
					result.areas[j] = new PlayerResult.AreaResult();
					result.areas[j].clearTime = infos[j].GetClearTime();
					result.areas[j].rank = infos[j].GetRank();
					result.areas[j].score = player.GetScore(j);
				}
				m_PlayerResult.Add(result);
			}
		}

		appStageSetting.AreaInfo[] lastAreas = appTeamManager.localTeam.stageSetting.GetAreaInfos();
		// The last attacker comes from the last entry of the local team's area infos.
		m_LastAttacker = lastAreas[lastAreas.Length - 1].GetLastAttacker();
	}

	/// <summary>
	/// A null array keeps the current results but still stores the last attacker. GetLastAttacker
	/// shows that value only while some result exists.
	/// </summary>
	public void Result( int lastAttacker, PlayerResult[] results )
	{
		if( results != null )
		{
			m_PlayerResult.Clear();
			m_PlayerResult.AddRange( results );
		}
		m_LastAttacker = lastAttacker;
	}
	
	public PlayerResult GetPlayerResult( int id )
	{
		// Returns null when no stored result has this id.
		return m_PlayerResult.Find( p => p.id == id );
	}

	public int GetLastAttacker()
	{
		// Stays -1 until results exist, even if m_LastAttacker has already been set.
		if( m_PlayerResult.Count > 0 )
		{
			return m_LastAttacker;
		}
		return -1;
	}


	/**
	 * 共有ライフ用データ追加.
	 */
	public void AddMultiLife(int areaIndex, string guid, float life)
	{
		multiLife.AddParam(areaIndex, guid, life);
	}

	/**
	 * 共有ライフ用データ取得.
	 */
	public MultiLife.Param GetMultiLife(int areaIndex, string guid)
	{
		return multiLife.GetParam(areaIndex, guid);
	}
	
	/**
	 * クリアターゲットを追加.
	 */
	public void AddClearTarget( appObjectElement element )
	{
		// The element is added even when it lacks the multi-life option; the error is only logged.
		if( element.IsOption(appObjectElement.OPTION_MULTILIFE) == false )
		{
			appDebugMenu.LogError( "マルチライフ設定されていないオブジェクトがクリアターゲットになっています > area=" + element.GetAreaIndex() + ", name=" + element.GetName() + "(" + element.GetId() + ")" );
		}
		clearTarget.Add(element);
	}

	/**
	 * ユーザークエストID設定
	 */
	public void SetUserQuestId( long user_quest_id )
	{
		m_UserQuestId = user_quest_id;
	}
	/**
	 * ホストクエストID設定
	 */
	public void SetHostQuestId( long host_quest_id )
	{
		m_HostQuestId = host_quest_id;
	}

	/**
	 * Response情報設定
	 */
	public void SetQuestStartResponse( appNetElm_QuestStart.Response response )
	{
		// A null response leaves the state as Clear set it.
		if( response == null )
		{
			return;
		}
		mapId					= response.map_id.ToString();
		m_DropDatas				= response.drops;
		m_CrystalMax			= response.crystal_cnt;
		m_CrystalShardMax		= response.crystal_piece_cnt;
		m_CrystalDropTbl		= response.crystal_items;
		m_LuckBonusItems		= response.luck_crystal_items;
		m_Weather				= response.weather.type;

		// The block ids replace the active weather list instead of adding to it.
		m_WeatherActiveList.Clear();
		if( response.weather.block_ids != null &&
			response.weather.block_ids.Length > 0 )
		{
			foreach( long blockId in response.weather.block_ids )
			{
				m_WeatherActiveList.Add(blockId);
			}
		}

		// s_val is cast to a karma level and passed to the security log.
		sysMonoSingleton<sysSecurityLog>.instance.SetKarma( (sysSecurityLog.KARMA_LEVEL)response.s_val);
	}

	/// <summary>
	/// Searches for the first drop entry with a non-empty box list whose block id and guid hash
	/// match the element's area and guid. From that entry it collects boxes that have not appeared
	/// yet. For DEAD, box types 1 and 2 qualify and all of them drop. For DAMAGE, types 3 and 4
	/// qualify and only one is picked. Other drop types take every unappeared box. Returns null
	/// when there is nothing to drop.
	/// </summary>
	public appObjectData.DropBase.Box[]	GetDrops(appObjectElement element, appCommonParam.DropType dropType)
	{
		if( m_DropDatas == null ||
			m_DropDatas.Length == 0 )
		{
			return null;
		}

		appStageSetting.AreaInfo	areaInfo = element.GetAreaInfo();
		long						idNum = areaInfo.idNum;

		int guidHash = element.GetGuidHash();

		// マッチした対象の中から対象になるボックスだけ抜き出す
		List<int> targetIndexs = new List<int>();
		for( int i = 0, max = m_DropDatas.Length; i < max; i++ )
		{
			if( m_DropDatas[i].boxes == null ||
				m_DropDatas[i].boxes.Length == 0 )
			{
				continue;
			}

			if( idNum == m_DropDatas[i].block_id &&
				guidHash == m_DropDatas[i].guidHash )
			{
				for( int j = 0, jmax = m_DropDatas[i].boxes.Length; j < jmax; j++ )
				{
					if( m_DropDatas[i].boxes[j].appeared == true )
					{
						continue;
					}
					
					if( dropType == appCommonParam.DropType.DEAD )
					{
						if( m_DropDatas[i].boxes[j].type != 1 &&
							m_DropDatas[i].boxes[j].type != 2 )
						{
							continue;
						}
					}
					else if( dropType == appCommonParam.DropType.DAMAGE )
					{
						if( m_DropDatas[i].boxes[j].type != 3 &&
							m_DropDatas[i].boxes[j].type != 4 )
						{
							continue;
						}
					}
					
					targetIndexs.Add(j);
				}

				if( targetIndexs.Count == 0 )
				{
					// When the matching entry has no eligible box, this returns null without
					// searching later entries.
					return null;
				}
				
				// 複数対象の場合は一種しか出さないように
				if( dropType == appCommonParam.DropType.DEAD )
				{
				}
				else if( dropType == appCommonParam.DropType.DAMAGE )
				{
					// The pick uses the element's own random source, so every player gets the same
					// box. For example, with qualifying indexes {0,2,5}, Range(0,3) returning 1
					// selects box index 2.
					int rand = element.Random.Range(0, targetIndexs.Count); // プレイヤー関係なく乱数対象を固定		
					rand = targetIndexs[rand];
					targetIndexs.Clear();
					targetIndexs.Add(rand);
				}
				
				appObjectData.DropBase.Box[] drops = new appObjectData.DropBase.Box[targetIndexs.Count];
				for( int j = 0; j < targetIndexs.Count; j++ )
				{
					// Marking the box appeared stops it from being returned by a later call.
					m_DropDatas[i].boxes[ targetIndexs[j] ].appeared = true;
					drops[j] = m_DropDatas[i].boxes[ targetIndexs[j] ].ConvertClientData();
				}
				return drops;
			}
		}

		return null;
	}


	public void AddCoinReg( int value )
	{
		// The security log receives only Reg additions. The Disp side is changed separately
		// through AddCoinDisp or SetCoinDisp.
		m_RegCoin += value;

		sysMonoSingleton<sysSecurityLog>.instance.AddCoin( value );
	}
	public void AddCoinDisp( int value )
	{
		m_DispCoin += value;
	}
	
	public void SetCoinReg( int value )
	{
		m_RegCoin = value ;
	}
	public void SetCoinDisp( int value )
	{
		m_DispCoin = value;
	}



	/// <summary>
	/// Adds shards, then turns them into crystals while the count reaches the need, and returns how
	/// many crystals resulted. After each conversion the need is looked up for crystal index
	/// crystalFromShardCntReg + cnt + 1, using the MULTI or SINGLE table according to isMultiPlay.
	/// For example, with prior count n, need 5 and 3 held, adding 8 gives 11. The first pass leaves
	/// 6 and fetches the need for index n+2; if that is 5, the second pass leaves 1 and returns 2.
	/// The conversion count itself changes only through AddCrystalFromShardReg.
	/// </summary>
	public int AddCrystalShardReg( int value )
	{
		m_RegCrystalShard += value;
		sysMonoSingleton<sysSecurityLog>.instance.AddCrystalShard( value );
		int cnt = 0;
		while( m_RegNeedCrystalShard <= (int)m_RegCrystalShard )
		{
			// ロジック不透明用
			cnt++;
			m_RegCrystalShard = (int)m_RegCrystalShard - m_RegNeedCrystalShard;

			appScoreParam.PlayType playType = ( isMultiPlay == true) 
				? appScoreParam.PlayType.MULTI 
				: appScoreParam.PlayType.SINGLE; 

			m_RegNeedCrystalShard = appScoreParam.GetCrystalPieceSub( playType, crystalFromShardCntReg + cnt + 1 );
		}
		return cnt;
	}
	/// <summary>
	/// Performs the same conversion on the display counters, without a security-log report. After
	/// each conversion it sets the rate to 1/need, so currentCrystalShardDispRate becomes a
	/// fraction of the new need. For example, a need of 4 gives 0.25 per shard.
	/// </summary>
	public int AddCrystalShardDisp( int value )
	{
		m_DispCrystalShard += value;
		int cnt = 0;
		while( m_DispNeedCrystalShard <= m_DispCrystalShard )
		{
			cnt++;
			m_DispCrystalShard = m_DispCrystalShard - m_DispNeedCrystalShard;

			appScoreParam.PlayType playType = ( isMultiPlay == true) 
				? appScoreParam.PlayType.MULTI 
				: appScoreParam.PlayType.SINGLE; 

			m_DispNeedCrystalShard = appScoreParam.GetCrystalPieceSub( playType, crystalFromShardCntDisp + cnt + 1 );
			m_CrystalShardRate = 1.0f / m_DispNeedCrystalShard;
		}
		return cnt;
	}

	public void SetCrystalShardReg( int value )
	{
		m_RegCrystalShard = value;
	}
	public void SetCrystalShardDisp( int value )
	{
		m_DispCrystalShard = value;
	}
	


	public void AddCrystalReg( int value )
	{
		// The security log sees Reg crystal additions only.
		m_RegCrystal += value;

		sysMonoSingleton<sysSecurityLog>.instance.AddCrystal( value );
	}
	public void AddCrystalDisp( int value )
	{
		m_DispCrystal += value;
	}

	public void SetCrystalReg( int value )
	{
		m_RegCrystal = value;
	}
	public void SetCrystalDisp( int value )
	{
		m_DispCrystal = value;
	}



	public void AddMaterialReg( int value )
	{
		m_RegMaterial += value;
	}
	public void AddMaterialDisp( int value )
	{
		m_DispMaterial += value;
	}



	public void AddCrystalFromShardReg( int value )
	{
		m_RegCrystalFromShard += value;
	}
	public void AddCrystalFromShardDisp( int value )
	{
		m_DispCrystalFromShard += value;
	}

	public void AddCrystalDummyReg( int value )
	{
		m_RegCrystalDummy += value;
	}
	public void AddCrystalDummyDisp( int value )
	{
		m_DispCrystalDummy += value;
	}

	/// <summary>
	/// A null item is ignored. In-game, crystal-shard and crystal items are not recorded; every
	/// other type is appended to the list that getItems returns.
	/// </summary>
	public void AddDropItemData( appObjectData.DropBase.Item item )
	{
		if( item == null )
		{
			return;
		}

		switch( item.type )
		{
			case appCommonParam.ItemType.INGAME :
			case appCommonParam.ItemType.CRYSTAL_SHARD :
			case appCommonParam.ItemType.CRYSTAL :
				// 現段階では無い
				// 将来確率で色々な物が出てくるようになった場合はここに追記
				break;

			default :
				m_GetItems.Add( new appNetworkElement.DataSendGetItem(item) );
				break;
		}
	}

	public void AddDropItemData( appNetworkElement.DataDropBox dropBox )
	{
		// Forwards the box's item, so a box with a null item adds nothing.
		AddDropItemData( dropBox.item );
	}

	public void AddDropItemData( appNetworkElement.DataItem dataItem )
	{
		// Applies the same filter as the item overload, with the raw item_type cast to ItemType.
		switch( (appCommonParam.ItemType)dataItem.item_type )
		{
			case appCommonParam.ItemType.INGAME :
			case appCommonParam.ItemType.CRYSTAL_SHARD :
			case appCommonParam.ItemType.CRYSTAL :
				// 現段階では無い
				// 将来確率で色々な物が出てくるようになった場合はここに追記
				break;

			default :
				m_GetItems.Add( new appNetworkElement.DataSendGetItem(dataItem.item_id, dataItem.item_type, dataItem.cnt) );
				break;
		}
	}
	
	/**
	 * 天気設定
	 * Arguments :
	 *		int : 天候ID
	 *		force : 継続ONのアイテム所持
    */
	public void SetWeather( int weatherType, bool force )
	{
		m_Weather = weatherType;
		// The stored flag is exposed through weatherActiveForce.
		m_WeatherActiveForce = force;
	}
	
	/**
	 * 天気取得
	 * Arguments :
	 *		なし.
	 * Returns :
	 *		int : 天候ID.
	 */
	public int GetWeather()
	{
		return m_Weather;
	}

	/**
	 * 天気パターン登録
	 * Arguments :
	 *		appCommonParam.WeatherPatternId : 天気パターンID
	 * Returns :
	 *		なし
	 */
	public void SetWeatherPatternId(appCommonParam.WeatherPatternId patId)
	{
		m_WeatherPatternId = patId;
	}

	/**
	 * 天気パターン取得
	 * Arguments :
	 *		なし.
	 * Returns :
	 *		内部で保持している天気パターンID.
	 */
	public appCommonParam.WeatherPatternId GetWeatherPatternId()
	{
		return m_WeatherPatternId;
	}

	/**
	 * 自動保存クリア
	 * 体力回復時に呼ぶ
	 * Arguments :
	 *		なし.
	 * Returns :
	 *		なし.
	 */
	public void ClearBackup()
	{
		// Resets the resume count, clears the saved quest, then persists the suspend data.
		m_ResumeNum = 0;
		appPlayerPrefs.ClearQuest();
		appPlayerPrefs.SaveSuspend();
	}
	
	/**
	 * 中断処理
	 * Arguments :
	 *		なし.
	 * Returns :
	 *		なし.
	 */
	public void TakeBackup()
	{
		bool isHost = false;
		if( appTeamManager.instance != null &&
			appTeamManager.instance.IsMasterClient() == true )
		{
			isHost = true;
		}

		// Only the master client saves a suspended stage snapshot. Other clients clear any saved
		// quest, and both paths then save the suspend data.
		if( isHost )
		{
			appPlayerPrefs.SetQuest( appStageSetting.Suspend(appTeamManager.localTeam.stageSetting) );
		}
		else
		{
			appPlayerPrefs.ClearQuest();
		}

		appPlayerPrefs.SaveSuspend();
	}

	/**
	 * 中断だったものを再開に設定
	 * Arguments :
	 *		なし.
	 * Returns :
	 *		なし.
	 */
	public void Resume( appStageSetting.ResumeInfo resumeInfo )
	{
		// Restores counters from a saved snapshot, setting each Reg and Disp pair equal so the
		// screen starts in step with the game.
		m_ResumeNum				= resumeInfo.quest_resumeNum;
		timer					= resumeInfo.battle_timer;
		m_ContinueNum			= resumeInfo.battle_continue;

		m_RegCoin				= m_DispCoin					= resumeInfo.battle_coin;
		m_RegCrystalShard		= m_DispCrystalShard			= resumeInfo.battle_crystalShard;
		m_CrystalShardMax		= resumeInfo.battle_crystalShardMax;
		m_RegCrystalDummy		= m_DispCrystalDummy			= resumeInfo.battle_crystal_dummy;
		m_RegCrystal			= m_DispCrystal					= resumeInfo.battle_crystal;
		m_RegCrystalFromShard	= m_DispCrystalFromShard		= resumeInfo.battle_crystalFromShard;
		m_CrystalDropTbl		= resumeInfo.battle_crystal_drop;
		m_LuckBonusItems		= resumeInfo.battle_luck_bonus;

		// The need for the next crystal is looked up in single-player mode. For example, 2
		// restored conversions gives crystal index 3.
		SetupCrystalShardParam( appScoreParam.PlayType.SINGLE, m_RegCrystalFromShard + 1 );

		m_UserQuestId			= resumeInfo.quest_id;

		m_DropDatas				= resumeInfo.battle_drop_datas;

		// Saved items are appended to the list. When any exist, the dummy crystal count is
		// recounted from them and replaces the restored value.
		if( resumeInfo.battle_get_items != null &&
			resumeInfo.battle_get_items.Length > 0 )
		{
			// For example, items CHARA, BUILDUP and one other type give a dummy count of 2.
			int dummyCharaCount = 0;
			
			foreach( var getItem in resumeInfo.battle_get_items )
			{
				// リストへ追加
				m_GetItems.Add( getItem );

				// キャラクリスタル数をカウント
				switch( (global::appCommonParam.ItemType)getItem.item_type )
				{
					case appCommonParam.ItemType.CHARA:
					case appCommonParam.ItemType.BUILDUP:
						++dummyCharaCount;
						break;

					default: break;
				}
			}

			// キャラクリスタル数を保管
			m_RegCrystalDummy = m_DispCrystalDummy = dummyCharaCount;
		}
		

		m_Weather				= resumeInfo.battle_weather;
		m_WeatherActiveList.Clear();
		if( resumeInfo.battle_weather_tbl != null &&
			resumeInfo.battle_weather_tbl.Length > 0 )
		{
			foreach( long blockId in resumeInfo.battle_weather_tbl )
			{
				m_WeatherActiveList.Add(blockId);
			}
		}

		// Requires localTeam and localPlayer to be set; the bomb charge and weapon level are
		// applied to them.
		appTeamManager.localTeam.SetEnergyBombChargeCount(resumeInfo.player_energyBomb);
		appTeamManager.localPlayer.operation.ResetWeaponLv((appCommonParam.WeaponType)resumeInfo.player_weaponType, resumeInfo.player_weaponLv);

		// Incremented after restoring, so the count includes the resume just made.
		m_ResumeNum++;
	}



	/**
	 * 結果データ
	 */
	public class PlayerResult {
		public int id;
		public int dead;
		public float timer;
		public AreaResult[] areas;

		public class AreaResult {
			public float clearTime;
			public int rank;
			public float score;
		}
	}
}


/**
 * マルチプレイ時にライフを共有するオブジェクトのライフを管理するクラス.
 */

public class MultiLife
{
	public class Param {
		public int areaIndex;
		public string guid;
		public ObscuredBool dead;
		private ObscuredFloat _life;
		public ObscuredFloat lifeMax;
		public ObscuredInt lastAttacker;

		/// <summary>
		/// A new Param starts at full life (lifeMax equals the initial life), not dead, with
		/// lastAttacker -1 for none.
		/// </summary>
		public Param(int _areaIndex, string _guid, float _life)
		{
			areaIndex = _areaIndex;
			guid = _guid;
			dead = false;
			life = lifeMax = _life;
			lastAttacker = -1;
		}

		public float life
        {
            get
            {
				return _life;
            }

			set
            {
				_life = value;
			}
        }

		/// <summary>
		/// Marks the object dead, sets life to zero and records the attacker. Only the host in
		/// multiplayer broadcasts the death to the other players, sending life 0.
		/// </summary>
		public void Dead( int playerId, appObjectElement elementMy )
		{
			dead = true;
			life = 0.0f;

			lastAttacker = playerId;

			// 死亡を知らせる
			if( appCommon.instance.battleInfo.isMultiPlay == true &&
				appCommon.instance.battleInfo.isHostPlayer == true )
			{
				appBattleEvent.instance.ObjectMultiLife( appBattleEvent.ReceiverGroup.OTHERS, lastAttacker, elementMy, life );
			}
		}
	}

	// 保存用。areaIndex+"@"+guidがキー
	private Dictionary<string, Param> m_Lifes = new Dictionary<string, Param>();

	/// <summary>
	/// Returns the stored dictionary itself, not a copy.
	/// </summary>
	public Dictionary<string, Param> dict
	{
		get { return m_Lifes; }
	}

	public int count
	{
		get { return m_Lifes.Count; }
	}

	/**
	 * クリア.
	 */
	public void Clear()
	{
		m_Lifes.Clear();
	}

	/**
	 * Param取得.
	 * 指定didのParam情報が無かったらnullを返す.
	 */
	public Param GetParam(int areaIndex, string guid)
	{
		Param result = null;

		// For example, area 2 and guid "x" give the key "2@x".
		string key = areaIndex + "@" + guid;
		if (m_Lifes.TryGetValue(key, out result))
		{
			return result;
		}

		return null;
	}

	/**
	 * 入手情報を設定.
	 */
	public void AddParam(int areaIndex, string guid, float life)
	{
		string key = areaIndex + "@" + guid;
		// An existing key is left unchanged, so the first life registered for an object stays and
		// later calls cannot reset it.
		if (!m_Lifes.ContainsKey(key)) {
			m_Lifes.Add(key, new Param(areaIndex, guid, life));
		}
	}
}
}
