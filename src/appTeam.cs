/*
 * Manages one team in a match: its object layer for the team index, its stage setting, its players
 * and its per-team controllers. The controllers are check points, weather, energy bomb and, for
 * the local team only, a flexible dropper. Update advances the stage, the check points, the
 * players and then the controllers each frame. Most other members forward to the stage setting or
 * a controller, or run callbacks over the players. The team also keeps leader action flags, a
 * death count and a battle time. It computes area clear rankings against the teams returned by
 * appTeamManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*
	チーム_ユーザー
*/
public partial class appTeam
{
	/// <summary>
	/// Team index given at construction; the object layer is registered under it.
	/// </summary>
	private int				m_Index;
	/// <summary>
	/// When false, LoadAreaMap returns without loading and InstantiatePlayer creates no player
	/// objects.
	/// </summary>
	private bool			m_Disp = true;
	private appObjectLayer	m_ObjectLayer;
	private appCheckPoint	m_CheckPoint;
	/// <summary>
	/// Insertion order decides the order of player updates, searches and callbacks.
	/// </summary>
	List<appTeamPlayer>		m_Players = new List<appTeamPlayer>();
	appStageSetting			m_StageSetting = new appStageSetting();
	/// <summary>
	/// Created only by Initialize on the local team and otherwise null, so each use checks for
	/// null.
	/// </summary>
	private appFlexibleDroper		m_FlexibleDroper;
	private appWeatherController	m_WeatherCtrl;
	private appEnergyBombController	m_EnergyBombCtrl;

	/// <summary>
	/// CalcAreaRankWaiting compares another team's battle time with this team's clear time.
	/// </summary>
	private float			m_BattleTime;

	public enum AssistPhase : int{
		NONE,
		STANDBY,	//!< @brief 待機状態
		DISPATCH,	//!< @brief 出動状態
		RETURN,		//!< @brief 戻り状態
	}

	/// <summary>
	/// Distinct bits (1, 2, 4) combined in m_ActionFlag, so each can be set and tested on its own.
	/// </summary>
	public static int ACTION_FLAG_DASHATTACK	= (1 << 0);
	public static int ACTION_FLAG_JUMPATTACK	= (1 << 1);
	public static int ACTION_FLAG_GUARDBUFF		= (1 << 2);
	/// <summary>
	/// Leader action bits, rebuilt by InstantiatePlayer and changed by SetAbilityAction and
	/// ResetAbilityAction.
	/// </summary>
	private int				m_ActionFlag;

	/// <summary>
	/// Only AddDeadCount changes it, by incrementing; nothing in this class resets it.
	/// </summary>
	private int				m_DeadCount;

	public appStageSetting stageSetting{get{return m_StageSetting;}}	//!< @brief ステージ設定
	public appWeatherController weatherCtrl{get{return m_WeatherCtrl;}}

	public appTeam(int idx,bool disp)
	{
		m_Index = idx;
		m_Disp = disp;
		// isValid reports false if AddLayer gives no layer.
		m_ObjectLayer = appObjectLayer.AddLayer(idx);
		m_CheckPoint = new appCheckPoint(this);
		m_WeatherCtrl = new appWeatherController(this);
		m_EnergyBombCtrl = new appEnergyBombController(this);
	}
	public bool isValid{get{return m_ObjectLayer != null;}}
	public bool isDisp{get{return m_Disp;}}
	/// <summary>
	/// Only the instance appTeamManager reports as the local team is local; every other team counts
	/// as multi.
	/// </summary>
	public bool isLocal{get{return appTeamManager.localTeam == this ? true : false;}}
	public bool isMulti{get{return !isLocal;}}

	public bool isBossApperAlert{	get { return m_CheckPoint.IsBossApeerAlert; }	}
	/*
		初期化
	*/
	public void Initialize()
	{
		if(m_Players != null)
		{
			for(int i = 0; i < m_Players.Count; i++)
			{
				appTeamPlayer player = m_Players[i];
				if(player != null)
				{
					player.Initialize();
				}
			}
		}
		m_StageSetting.Initialize(this);
		// ローカルでしか動かないスポナーだけローカル側で作成する.
		if(isLocal)
		{
			m_FlexibleDroper = new appFlexibleDroper( this );
		}
	}

	/*
		計算
	*/
	public void Update()
	{
		// Within a frame, players update after the stage and the check points and before the
		// weather, dropper and energy bomb controllers.
		m_StageSetting.Update();
		m_CheckPoint.Update();
		for(int i = 0; i < m_Players.Count; i++)
		{
			m_Players[i].Update();
		}
		if(m_WeatherCtrl != null){ m_WeatherCtrl.Update(); }
		if(m_FlexibleDroper != null){ m_FlexibleDroper.Update(); }
		if(m_EnergyBombCtrl != null){ m_EnergyBombCtrl.Update(); }
	}
	/*
		リソースセット
	*/
	public void SetResource(System.Object res)
	{
		m_StageSetting.SetResource(res);
	}
	/*
		マップ読み込み
	*/
	public void LoadMap(string mapName,bool setup)
	{
		m_StageSetting.LoadMap(mapName,setup);
	}
	/*
		エリア読み込み
	*/
	public void LoadAreaMap(int areaIndex,bool setup)
	{
		if(!m_Disp){ return; }

		m_StageSetting.LoadAreaMap(areaIndex,setup);
	}
	/*
		エリア読み込み
	*/
	public void LoadAreaMapAll(bool setup)
	{
		m_StageSetting.LoadAreaMapAll(setup);
	}
	/*
		エリア読み込み
	*/
	public void LoadAreaObject(int areaIndex)
	{
		m_StageSetting.LoadAreaObject(areaIndex);
	}
	/*
		ステージ読み込み中?
	*/
	public bool IsLoad()
	{
		return m_StageSetting.IsLoad();
	}
	/*
		ステージ読み込み完了?
	*/
	public bool IsLoaded()
	{
		return m_StageSetting.IsLoaded();
	}
	/*
		エリアマップ設定
	*/
	public void SetupAreaMap()
	{
		// Stage elements are numbered from 100 by the global unique counter. The value reached is
		// saved, and the counter restarts at 0 while the player elements and controllers are set
		// up. It is then restored, so later numbering continues from where stage creation stopped.
		appObjectElement.ResetGlobalUniq(100);
		appStageSetting.AreaInfo[] areas = m_StageSetting.GetAreaInfos();
		for(int i = 0; i < areas.Length; i++)
		{
			m_StageSetting.CreateElement(i);
		}
		m_StageSetting.UpdateLeftPos();
		m_StageSetting.UpdateRightPos();

		int elementUniq = appObjectElement.GetGlobalUniq();
		appObjectElement.ResetGlobalUniq(0);

		//プレイヤーの作成
		Vector3 playerBasePos = new Vector3(m_StageSetting.GetBasePos(),0.0f,0.0f);
		{
			// Players start at the stage base x position, shifted by this team's layer offset.
			playerBasePos += m_ObjectLayer.offset;
		}
		for(int i = 0; i < m_Players.Count; i++)
		{
			appTeamPlayer player = m_Players[i];
			if(m_Players != null)
			{
				player.CreateElement(m_ObjectLayer,playerBasePos,m_StageSetting.GetAreaNum());
			}
		}

		if(m_FlexibleDroper!=null)
		{
			// The dropper exists only if Initialize ran on the local team first.
			m_FlexibleDroper.Initialize();
		}

		if( m_WeatherCtrl != null ) m_WeatherCtrl.Initialize();
		if( m_EnergyBombCtrl != null ) m_EnergyBombCtrl.Initialize();

		appObjectElement.ResetGlobalUniq(elementUniq);
		appDebugMenu.Log("オブジェクト総数 > " + elementUniq);
	}

	/*
		プレイヤー実体化
	*/
	public void InstantiatePlayer()
	{
		// Nothing is created for a hidden team or an empty player list.
		if( !isDisp || m_Players == null || m_Players.Count == 0 ) return;

		for(int i = 0; i < m_Players.Count; i++)
		{
			appTeamPlayer player = m_Players[i];
			if( player != null ) player.Instantiate();

			// For a leader character object, sets one flag for each leader-action ability it has.
			System.Action<appObject> InitPlayerAbility = (appObject obj) => {
				appCharaPlayer charaPlayer = obj as appCharaPlayer;
				if( charaPlayer != null )
				{
					if( charaPlayer.IsLeader() )
					{
						// ローカルチームなら本体側に発動スキルをセットしておく.
						if( obj.ability.HasType( appAbility.Type.LEADERACTION_DASHATTACK ) )
						{
							m_ActionFlag |= ACTION_FLAG_DASHATTACK;
						}
						if( obj.ability.HasType( appAbility.Type.LEADERACTION_JUMPATTACK ) )
						{
							m_ActionFlag |= ACTION_FLAG_JUMPATTACK;
						}
						if( obj.ability.HasType( appAbility.Type.LEADERACTION_GUARDBUFF ) )
						{
							m_ActionFlag |= ACTION_FLAG_GUARDBUFF;
						}
					}
				}
			};
			// The flags are cleared once before the first player's objects are scanned, so the
			// leader skills of every player in the list remain.
			if( i == 0 ) m_ActionFlag = 0;

			// CallObject runs the scan over this player's objects. Flags are ORed in, so a skill
			// found on any leader stays set.
			player.CallObject( InitPlayerAbility );

		}
	}

	/*
		プレイヤー追加
	*/
	public appTeamPlayer AddPlayer(string name,int playerId,long userId,appTeamPlayer.Desc playerDesc)
	{
		appTeamPlayer res = new appTeamPlayer(this,name,playerId,userId,playerDesc);
		if(res != null)
		{
			m_Players.Add(res);
		}
		return res;
	}
	/*
		プレイヤー除外
	*/
	public void RemovePlayer(appTeamPlayer player)
	{
		// Release runs while the player is still in the list.
		player.Release();
		m_Players.Remove(player);
	}
	/*
		要素検索
	*/
	public appObjectElement FindElement(string guid)
	{
		// Players are searched first, in list order; the stage setting is asked only when no
		// player has the element.
		for(int i = 0; i < m_Players.Count; i++)
		{
			appTeamPlayer player = m_Players[i];
			if(player != null)
			{
				appObjectElement element = player.FindElement(guid);
				if(element != null)
				{
					return element;
				}
			}
		}
		return m_StageSetting.FindElement(guid);
	}
	/*
		要素検索
	*/
	public appObjectElement FindElement(int index)
	{
		for(int i = 0; i < m_Players.Count; i++)
		{
			appTeamPlayer player = m_Players[i];
			if(player != null)
			{
				appObjectElement element = player.FindElement(index);
				if(element != null)
				{
					return element;
				}
			}
		}
		return m_StageSetting.FindElement(index);
	}
	/*
		オブジェクトレイヤーオフセット取得
	*/
	public appObjectLayer GetObjectLayer()
	{
		return m_ObjectLayer;
	}
	public Vector3 GetObjectLayerOffset()
	{
		if(m_ObjectLayer != null)
		{
			return m_ObjectLayer.offset;
		}
		// Returns Vector3.zero when the team has no layer.
		return Vector3.zero;
	}
	/*
		インデックス取得
	*/
	public int GetIndex()
	{
		return m_Index;
	}

	/*
		ステージ設定取得
	*/
	public appStageSetting GetStageSetting()
	{
		return m_StageSetting;
	}
	/*
		エリア情報ステージ設定
	*/
	public appStageSetting.AreaInfo[] GetAreaInfos()
	{
		return m_StageSetting.GetAreaInfos();
	}
	/*
		エリア情報ステージ設定
	*/
	public appStageSetting.AreaInfo GetAreaInfo(int areaIndex)
	{
		return m_StageSetting.GetAreaInfo(areaIndex);
	}

	/*
		プレイヤー数取得
	*/
	public int GetPlayerNum()
	{
		return m_Players.Count;
	}
	/*
		プレイヤーリスト取得
	*/
	public List<appTeamPlayer> GetPlayerList()
	{
		// Returns the live list, so callers' changes affect this team; GetPlayers returns an array
		// copy instead.
		return m_Players;
	}
	/*
		プレイヤーリスト取得
	*/
	public appTeamPlayer[] GetPlayers()
	{
		return m_Players.ToArray();
	}
	/*
		プレイヤー取得
	*/
	public appTeamPlayer GetPlayer(int id)
	{
		// Returns the first player with this id, or null.
		if( m_Players == null || m_Players.Count == 0 ) return null;

		for(int i = 0; i < m_Players.Count; i++)
		{
			appTeamPlayer player = m_Players[i];
			if( player != null && player.GetId() == id )
			{
				return player;
			}
		}
		return null;
	}
	/*
		リーダー取得
	*/
	public appTeamPlayer GetPlayerLeader()
	{
		if( m_Players == null || m_Players.Count == 0 ) return null;

		for(int i = 0; i < m_Players.Count; i++)
		{
			appTeamPlayer player = m_Players[i];
			if( player != null && player.IsLeader() )
			{
				return player;
			}
		}
		return null;
	}
	/*
		死亡カウント増加
	*/
	public void AddDeadCount()
	{
		m_DeadCount++;
	}
	/*
		死亡カウント
	*/
	public int GetDeadCount()
	{
		return m_DeadCount;
	}

	/*
		召喚
	*/
	public void Summon(appObject.Side side,int lv,string id)
	{
		// Spawns beside the first leader's group top member, one unit to the right (x + 1). The
		// loop stops at that first leader even when it has no member or character, so nothing is
		// summoned then.
		appStageSetting.AreaInfo area = m_StageSetting.GetCurrentArea();
		if(area == null){ return; }
		foreach(appTeamPlayer wk_player in m_Players)
		{
			if(wk_player.IsLeader())
			{
				appTeamPlayer.Member member = wk_player.GetGroupTopMember();
				if(member != null)
				{
					appChara chara = member.GetObject() as appChara;
					if(chara != null)
					{
						Vector3 pos = chara.GetPos();
						pos.x++;
						appCharaElement element = area.CreateElementSummon(
								"xxxx"
								,side
								,lv
								,id
								,pos
								,null
						);
						if(element != null)
						{
							appObject obj = element.Instantiate(true);
							if(obj != null)
							{
								obj.SetActionPause(false);
							}
						}
					}
				}
				break;
			}
		}
	}

	public appCharaElement Summon( appObject.Side side, int lv, string id, Vector3 pos )
	{
		// Summons at the given position. It returns the element, or null when there is no current
		// area or creation fails, and unpauses the instantiated object.
		appStageSetting.AreaInfo area = m_StageSetting.GetCurrentArea();
		if( area == null ) return null;

		appCharaElement element = null;
		{
			element = area.CreateElementSummon(
							"xxxx"
							,side
							,lv
							,id
							,pos
							,null
					  );
			if( element != null )
			{
				appObject obj = element.Instantiate(true);
				if( obj != null )
				{
					obj.SetActionPause(false);
				}
			}
		}

		return element;
	}


	/*
		バフ設定
	*/
	public void Buffer(appObjectElement sender,appCondition.ParamInfo condition)
	{
		// Adds the condition to each alive object of every player, with this sender element as the
		// source.
		foreach(appTeamPlayer wk_player in m_Players)
		{
			wk_player.CallObject(
				(appObject obj) => {
					obj.condition.Add(sender,condition);
				}
				,(appObject obj) => {
					return obj.IsAlive();
				}
			);
		}
	}
	public void Buffer(appObjectElement sender,appCondition.ParamInfo[] conditions)
	{
		foreach(appTeamPlayer wk_player in m_Players)
		{
			wk_player.CallObject(
				(appObject obj) => {
					for(int buf_i=0;buf_i<conditions.Length;buf_i++){
						obj.condition.Add(sender,conditions[buf_i]);
					}
				}
				,(appObject obj) => {
					return obj.IsAlive();
				}
			);
		}
	}

	/// <summary>
	/// These overloads record a sender index as the source, which RemoveBuffer can later match.
	/// </summary>
	public void Buffer(int senderIdx,appCondition.ParamInfo condition)
	{
		foreach(appTeamPlayer wk_player in m_Players)
		{
			wk_player.CallObject(
				(appObject obj) => {
					obj.condition.Add(senderIdx,condition);
				}
				,(appObject obj) => {
					return obj.IsAlive();
				}
			);
		}
	}
	public void Buffer(int senderIdx,appCondition.ParamInfo[] conditions)
	{
		foreach(appTeamPlayer wk_player in m_Players)
		{
			wk_player.CallObject(
				(appObject obj) => {
					for(int buf_i=0;buf_i<conditions.Length;buf_i++){
						obj.condition.Add(senderIdx,conditions[buf_i]);
					}
				}
				,(appObject obj) => {
					return obj.IsAlive();
				}
			);
		}
	}
	/// <summary>
	/// Only alive objects are cleared, so dead objects keep conditions from this sender.
	/// </summary>
	public void RemoveBuffer(int senderIdx)
	{
		foreach(appTeamPlayer wk_player in m_Players)
		{
			wk_player.CallObject(
				(appObject obj) => {
					obj.condition.RemoveAll(senderIdx);
				}
				,(appObject obj) => {
					return obj.IsAlive();
				}
			);
		}
	}
	/*
		状態取得
	*/
	public bool IsClone()
	{
		// True if any player is a clone; false for an empty list.
		if(m_Players == null || m_Players.Count == 0){ return false; }
		for(int i = 0; i < m_Players.Count; i++)
		{
			appTeamPlayer player = m_Players[i];
			if(player != null && player.isClone)
			{
				return true;
			}
		}
		return false;
	}
	public bool IsConnected()
	{
		// The team counts as connected when any one player is; the ranking methods skip teams that
		// are not.
		if(m_Players == null || m_Players.Count == 0){ return false; }
		for(int i = 0; i < m_Players.Count; i++)
		{
			appTeamPlayer player = m_Players[i];
			if(player != null)
			{
				if(player.IsConnected())
				{
					return true;
				}
			}
		}
		return false;
	}
	public bool IsPlayerState(appTeamPlayer.State state)
	{
		// An empty list counts as being in every state. A null entry, or any player not in the
		// state, gives false.
		if(m_Players == null || m_Players.Count == 0){ return true; }
		for(int i = 0; i < m_Players.Count; i++)
		{
			appTeamPlayer player = m_Players[i];
			if(player != null)
			{
				if(!player.IsState(state)){ return false; }
			}
			else
			{
				return false;
			}
		}
		return true;
	}

	/*
		バトル時間を設定する.
	*/
	public void SetBattleTime( float time )
	{
		m_BattleTime = time;
	}

	public float GetBattleTime()
	{
		return m_BattleTime;
	}

	/*
		クリア時間設定.
	*/
	public void SetAreaTime( int areaIndex, float time )
	{
		m_StageSetting.SetAreaTime( areaIndex, time );
	}

	//エリアクリア時の準備が終わって. エリア進行OKの旗を立てる.
	public void SetAreaReady( int areaIndex )
	{
		m_StageSetting.SetAreaReady( areaIndex );
	}

	/*
		エリア順位計算
	*/
	private struct CalcRank
	{
		public appTeam	team;
		public float	time;
		public CalcRank(appTeam _team,float _time)
		{
			team	= _team;
			time	= _time;
		}
	}
	/*
		エリア順位計算（サーバから受信した後の待機中表示用）
	*/
	public int CalcAreaRankWaiting(int areaIndex)
	{
		// Ranks this team's clear time for the area against other connected teams. If a team has
		// sent no time (0), the rank stays undecided (-1) while this team's time exceeds that
		// team's battle time. Otherwise that team is ranked last with float.MaxValue. Example: own
		// 30, B 25, C 0 with battle time 40; 30 > 40 is false, so C is last and the rank is 2. If
		// C's battle time were 20, the result would be -1.
		appStageSetting.AreaInfo area = GetAreaInfo(areaIndex);
		float times = area.GetClearTime();
		//自分を含めた各結果を作成
		appTeam[] teams = appTeamManager.instance.GetTeams();
		List<CalcRank> calcRank = new List<CalcRank>();
		calcRank.Add(new CalcRank(this,times));
		for(int i= 0; i < teams.Length; i ++)
		{
			//自分は除外
			if(teams[i] == this){ continue; }
			if(!teams[i].IsConnected())
			{
				continue;
			}

			appStageSetting.AreaInfo area_wk = teams[i].GetAreaInfo(areaIndex);
			float times_wk = area_wk.GetClearTime();
			if(times_wk == 0.0f)
			{
				//送信してきてない
				if(times > teams[i].GetBattleTime())
				{
					//まだ余裕あるので順位確定できない
					return -1;
				}
				else
				{
					//余裕ないので末尾にする
					times_wk = float.MaxValue;
				}
			}
			calcRank.Add(new CalcRank(teams[i],times_wk));
		}

		//数が2以上なら計算
		if(calcRank.Count > 1)
		{
			//クリア時間順（昇順）にソートする
			calcRank.Sort(
				(CalcRank p1,CalcRank p2) => {return (p1.time.CompareTo(p2.time));}
			);

			//自分のいる位置を割り出す
			for(int i = 0; i < calcRank.Count; i++)
			{
				if(calcRank[i].team == this)
				{
					// Ranks are 1-based. List.Sort is unstable, so teams with equal times have no
					// fixed order.
					return i + 1;
				}
			}
		}
		//自分のみ
		return 1;
	}
	/*
		エリア順位計算
	*/
	public int GetAreaRank(int areaIndex)
	{
		// Includes this team in the loop and counts every connected team without a clear time in
		// nullRank, giving each float.MaxValue. If this team has not cleared and another team also
		// has not (nullRank > 1), the rank is -1. Example: A 20, self 0, C 0 gives nullRank 2 and
		// -1. With C at 25 instead, nullRank is 1 and self ranks 3.
		appTeam[] teams = appTeamManager.instance.GetTeams();
		List<CalcRank> calcRank = new List<CalcRank>();
		int nullRank = 0;
		for(int i= 0; i < teams.Length; i ++)
		{
			if(teams[i] == null || !teams[i].IsConnected())
			{
				continue;
			}

			appStageSetting.AreaInfo area = teams[i].GetAreaInfo(areaIndex);
			float times = area.GetClearTime();
			if(times == 0.0f)
			{
				nullRank++;
				times = float.MaxValue;
			}
			calcRank.Add(new CalcRank(teams[i],times));
		}

		if(calcRank.Count > 1)
		{
			//クリア時間順（昇順）にソートする
			calcRank.Sort(
				(CalcRank p1,CalcRank p2) => {return (p1.time.CompareTo(p2.time));}
			);

			//自分のいる位置を割り出す
			appStageSetting.AreaInfo area = GetAreaInfo(areaIndex);
			if(area != null)
			{
				int rank = -1;
				for(int i = 0; i < calcRank.Count; i++)
				{
					if(calcRank[i].team == this)
					{
						rank = i + 1;
						break;
					}
				}

				//クリアしてないのに余裕があるなら
				if(area.GetClearTime() == 0 && nullRank > 1)
				{
					//順位決定してない.
					return -1;
				}

				//クリアしてようがクリアしてまいが決定した順位を返す.
				return rank;
			}
		}
		//自分のみ
		return 1;
	}

	/*
		エリア順位計算
	*/
	public int GetAreaRankInResult(int areaIndex)
	{
		// Only teams that cleared take part. The result is -1 if this team has no clear time, and
		// uncleared or disconnected teams are left out. Example: self 30, B 25, C uncleared gives
		// rank 2.
		appStageSetting.AreaInfo area = GetAreaInfo(areaIndex);
		float times = area.GetClearTime();
		appTeam[] teams = appTeamManager.instance.GetTeams();
		List<CalcRank> calcRank = new List<CalcRank>();

		//未クリアユーザは除外
		if(times == 0.0f){ return -1; }
		calcRank.Add(new CalcRank(this,times));

		for(int i= 0; i < teams.Length; i ++)
		{
			//自分は除外
			if(teams[i] == this){ continue; }

			if(!teams[i].IsConnected())
			{
				continue;
			}

			appStageSetting.AreaInfo area_wk = teams[i].GetAreaInfo(areaIndex);
			float times_wk = area_wk.GetClearTime();
			//未クリアユーザは除外
			if(times_wk == 0.0f){ continue; }
			calcRank.Add(new CalcRank(teams[i],times_wk));
		}

		//数が2以上なら計算
		if(calcRank.Count > 1)
		{
			//クリア時間順（昇順）にソートする
			calcRank.Sort(
				(CalcRank p1,CalcRank p2) => {return (p1.time.CompareTo(p2.time));}
			);

			//自分のいる位置を割り出す
			for(int i = 0; i < calcRank.Count; i++)
			{
				if(calcRank[i].team == this)
				{
					return i + 1;
				}
			}
		}
		//自分のみ
		return 1;
	}

	/// <summary>
	/// attr may combine several flag bits. Set ORs them in, Reset clears exactly those bits, and
	/// HasAbilityAction is true if any of them is set.
	/// </summary>
	public void SetAbilityAction( int attr )
	{
		m_ActionFlag |= attr;
	}

	public void ResetAbilityAction( int attr )
	{
		m_ActionFlag &= ~attr;
	}

	public bool HasAbilityAction( int attr )
	{
		return ( (m_ActionFlag & attr) == 0 ) ? false : true;
	}

	/// <summary>
	/// Single-flag tests, set from leader abilities by InstantiatePlayer or by SetAbilityAction.
	/// </summary>
	public bool HasDashAttack()
	{
		return ( (m_ActionFlag & ACTION_FLAG_DASHATTACK) == 0 ) ? false : true;
	}

	public bool HasJumpCombo()
	{
		return ( (m_ActionFlag & ACTION_FLAG_JUMPATTACK) == 0 ) ? false : true;
	}

	public bool HasGuardBuff()
	{
		return ( (m_ActionFlag & ACTION_FLAG_GUARDBUFF) == 0 ) ? false : true;
	}

	/*
	/	チェックポイント系
	*/

	public appCheckPoint GetCheckPoint()
	{
		return m_CheckPoint;
	}

	public void AddCheckPointFlag( int index, float timer )
	{
	}

	public void AddCheckPointBossAppear( int index, float timer )
	{
		appGameScene.OnBossAppear();//UIにボス出現を知らせる    ※ここではローカルチームのみ.マルチのローカルならマルチの時におまけ.
		m_CheckPoint.AddBossAppear( index, timer );
	}

	public void EnableCheckPointBossEscapeSolo()
	{
		m_CheckPoint.AddEnableBossEscapeSolo();
	}

	public void EnableCheckPointBossEscapeMultiLocal( int areaIndex, float bossLifeMax )
	{
		m_CheckPoint.AddEnableBossEscape_MultiLocal( areaIndex, bossLifeMax );
	}

	public void AddCheckPointBossEscapeMulti_NotLocal( int index, float timer )
	{
		m_CheckPoint.AddBossEscape_MultiNotLocal( index, timer );//見えてる本体が逃げるボスの役割を持ったら逃げてるふりをする.
	}

	public void AddCheckPointBossDizzy( int index )
	{
		m_CheckPoint.AddBossDizzy( index );
	}
	
	public void AddCheckPointTresure( int index, float timer )
	{
		m_CheckPoint.AddTresure( index, timer );
	}

	public void AddCheckPointClearTime( int index, float time )
	{
		m_CheckPoint.AddEnableClearTime( index, time );
	}

	public void AddCheckPointBossAppearAlert()
	{
		appGameScene.OnBossAppear();//UIにボス出現を知らせる    ※ここではローカルチームのみ.マルチのローカルならマルチの時におまけ.
		m_CheckPoint.AddEnableAlert();
	}

	public void AddCheckPointRanking( int areaIndex )
	{
		m_CheckPoint.AddEnableRanking( areaIndex );
	}

	public void AddCheckPointWaveStart( int nowAreaIdx, int maxAreaIdx )
	{
		m_CheckPoint.AddWaveStart( nowAreaIdx, maxAreaIdx );
	}

	public void AddCheckPointWaveClear( int nowAreaIdx )
	{
		m_CheckPoint.AddWaveClear( nowAreaIdx );
	}

	public void AddCheckPointWaveMoving( int nowAreaIdx )
	{
		m_CheckPoint.AddWaveMoving( nowAreaIdx );
	}

	public void AddCheckPointWaitContinue()
	{
		m_CheckPoint.AddWaitContinue();
	}


	/*
	/	エネルギーボム系
	*/
	public void AddEnergyBombSegment( appUICheerController.ParamInfo param, Vector3 wldPos )
	{
		// The constructor always creates this controller, so these null checks only guard; without
		// it the calls do nothing or return 0 or false.
		if(m_EnergyBombCtrl!=null) m_EnergyBombCtrl.Add( param, wldPos );
	}

	public void SetEnergyBombChargeCount( int chgCnt )
	{
		if( m_EnergyBombCtrl!=null ) m_EnergyBombCtrl.SetChargeCount( chgCnt );
	}

	public int GetEnergyBombChargeCount()
	{
		if( m_EnergyBombCtrl!=null ) return m_EnergyBombCtrl.GetChargeCount();

		return 0;
	}

	public void FireEnergyBomb()
	{
		// Fires only when the controller reports enableFire; FireEnergyBombMulti has no such
		// check.
		if( m_EnergyBombCtrl != null && m_EnergyBombCtrl.enableFire ) m_EnergyBombCtrl.Fire();
	}

	public void FireEnergyBombMulti( Vector2 basePos, Vector2 distPos, int level )
	{
		if( m_EnergyBombCtrl != null ) m_EnergyBombCtrl.FireMulti( basePos, distPos, level );
	}

	public bool IsFireEnergyBombEnable()
	{
		// Also false while the stage is not yet loaded.
		if( stageSetting.IsLoaded() && m_EnergyBombCtrl != null ) return m_EnergyBombCtrl.enableFire;

		return false;
	}

	public void SetEnergyBombLevelMax()
	{
		if( m_EnergyBombCtrl != null ) m_EnergyBombCtrl.SetLevelMax();
	}

	public void DisableFollowEnergyBomb()
	{
		if( m_EnergyBombCtrl != null ) m_EnergyBombCtrl.DisableFollow();
	}

	public void EnableFollowEnergyBomb()
	{
		if( m_EnergyBombCtrl != null ) m_EnergyBombCtrl.EnableFollow();
	}

	public void StartEnergyBombDirectionMode()
	{
		if( m_EnergyBombCtrl != null ) m_EnergyBombCtrl.StartDirectionMode();
	}
	
	public void RegistEnergyBombCameraPos()
	{
		if( m_EnergyBombCtrl != null ) m_EnergyBombCtrl.RegistCameraPos();
	}

	/*
		プレイヤー毎の処理委譲
	*/
	public void CallPlayer(Action<appTeamPlayer> callback, Func<appTeamPlayer,bool> Comparison)
	{
		if( m_Players == null || m_Players.Count == 0 ) return;

		for(int i = 0; i < m_Players.Count; i++)
		{
			appTeamPlayer player = m_Players[i];
			if( player != null )
			{
				// A null Comparison passes every non-null player to the callback; otherwise only
				// the players it accepts.
				if( Comparison == null || Comparison( player ) ) callback( player );
			}
		}
	}
	public void CallPlayer(Action<appTeamPlayer> callback)
	{
		CallPlayer(callback,null);
	}

	/*
		cpu毎の処理委譲
	*/
	public void CallComPlayer(Action<appTeamPlayer> callback, Func<appTeamPlayer,bool> Comparison)
	{
		if( m_Players == null || m_Players.Count == 0 ) return;

		for(int i = 0; i < m_Players.Count; i++)
		{
			appTeamPlayer player = m_Players[i];
			// Only players whose isCom is true are considered.
			if( player != null && player.isCom )
			{
				if( Comparison == null || Comparison( player ) ) callback( player );
			}
		}
	}
	public void CallComPlayer(Action<appTeamPlayer> callback)
	{
		CallComPlayer(callback,null);
	}

	/*
	 * 対象外（マルチの時の自分以外）だけ呼び出し.
	 */
	public void CallOtherPlayer(Action<appTeamPlayer> callback, Func<appTeamPlayer,bool> Comparison)
	{
		if( m_Players == null || m_Players.Count == 0 ) return;

		for(int i = 0; i < m_Players.Count; i++)
		{
			appTeamPlayer player = m_Players[i];
			// Only players whose isMulti is true are considered.
			if( player != null && player.isMulti )
			{
				if( Comparison == null || Comparison( player ) ) callback( player );
			}
		}
	}
	public void CallOtherPlayer(Action<appTeamPlayer> callback)
	{
		CallOtherPlayer(callback,null);
	}

	//-----

	public void CallPlayerElement(Action<appCharaElement> callback,Func<appCharaElement,bool> comparison)
	{
		if(m_Players == null || m_Players.Count == 0){ return; }
		for(int i = 0; i < m_Players.Count; i++)
		{
			appTeamPlayer player = m_Players[i];
			if(player != null)
			{
				// The callback and the comparison, null included, are passed to each player's
				// CallElement unchanged.
				player.CallElement(callback,comparison);
			}
		}
	}
	public void CallPlayerElement(Action<appCharaElement> callback)
	{
		CallPlayerElement(callback,null);
	}
	public void CallPlayerObject(Action<appObject> callback,Func<appObject,bool> comparison)
	{
		if(m_Players == null || m_Players.Count == 0){ return; }
		for(int i = 0; i < m_Players.Count; i++)
		{
			appTeamPlayer player = m_Players[i];
			if(player != null)
			{
				player.CallObject(callback,comparison);
			}
		}
	}
	public void CallPlayerObject(Action<appObject> callback)
	{
		CallPlayerObject(callback,null);
	}
	public void CallPlayerObject<T>(Action<T> callback, Func<T,bool> comparison) where T : appObject
	{
		if(m_Players == null || m_Players.Count == 0){ return; }
		for(int i = 0; i < m_Players.Count; i++)
		{
			appTeamPlayer player = m_Players[i];
			if(player != null)
			{
				// Hands the typed callback and comparison to each player's generic CallObject.
				player.CallObject(callback,comparison);
			}
		}
	}
	public void CallPlayerObject<T>(Action<T> callback) where T : appObject
	{
		CallPlayerObject(callback,null);
	}
	/*
		リスタート情報設定
	*/
	public void Resume(appStageSetting.ResumeInfo resumeInfo)
	{
		// Restores the energy bomb charge. Then, for each area in the resume data, it looks up
		// elements by hash key and passes each one its saved json, skipping keys with no element.
		// Resume area i is matched to stage area i, so both must use the same area order.
		SetEnergyBombChargeCount( resumeInfo.player_energyBomb );
		for(int i = 0; i < resumeInfo.map_area_infos.Length; i++)
		{
			appStageSetting.AreaInfo areaInfo = m_StageSetting.GetAreaInfo(i);
			Dictionary<int,sysJson> areas = resumeInfo.map_area_infos[i];
			foreach (KeyValuePair<int,sysJson> pair in areas)
			{
				appObjectElement element = areaInfo.FindElementFromHash(pair.Key);
				if(element != null)
				{
					element.OnResume(pair.Value);
				}
			}
		}
	}
}
