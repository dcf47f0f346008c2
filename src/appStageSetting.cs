using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One team's stage: the areas (waves) of the decoded stage map, their elements, and the progress
/// from area to area. An area is left when one of its elements runs the NEXTAREA gambit command
/// (LoadNextArea); the battle is cleared when every clear target registered here is dead.
///
/// Stage map (map/stage_&lt;stageId&gt;, MiniJSON): { "maps": [ MAP, ... ] } or a single MAP.
///   MAP     : { "id": map id, "name": "normal/stage0001/...", "stage": stage prefab id,
///               "far": far prefab id, "farPos": [x, y], "areas": [ AREA, ... ] }
///   AREA    : { "id": block id (drops, weather), "stage": stage prefab id (default: the map's),
///               "offset": [x, y, z], "start": [x, y], "end": [x, y], "base": player start x,
///               "zoom": camera z, "geo": [ sysHitObjectGeoLine.Import objects ],
///               "fog00_" / "ambient00_" / "light00_" / "light01_" prefixed keys (ParamFog, ...),
///               "dropHate": { HateMax, ... }, "dropExcite": { ExciteMax, ... },
///               "elements": [ ELEMENT, ... ] }
///   ELEMENT : { "guid", "kind": "chara" | "boss" | "gimmick", "id", "lv", "side" (appObject.Side,
///               default ENEMY), "pos": [x, y] (from the area offset), "work": WorkDecode keys,
///               "gambit": gambit, "drop": drop list }
/// Positions here are relative to the team's object layer.
/// </summary>
public class appStageSetting
{
	//=========================================================================
	// 定義
	//=========================================================================
	private static float ZOOM_DEFAULT = -100.0f;		// カメラの標準距離
	/// <summary>
	/// The floor search runs from 20 above to 20 below the point, so a point within 20 of the floor
	/// snaps onto it.
	/// </summary>
	private static float FLOOR_CHECK = 20.0f;			// 床探しの上下幅

	/// <summary>
	/// 霧.
	/// </summary>
	public class ParamFog : appStageSetting_AreaInfo_Param
	{
		public float Near;
		public float Far;
		public float BlinkNear;
		public float BlinkFar;

		public override void Load( IDictionary json, string prefix )
		{
			LoadBase( this, json, prefix );
			Near		= MiniJSONUtil.GetSafeFloat( json, prefix + "near" );
			Far			= MiniJSONUtil.GetSafeFloat( json, prefix + "far" );
			BlinkNear	= MiniJSONUtil.GetSafeFloat( json, prefix + "blinkNear" );
			BlinkFar	= MiniJSONUtil.GetSafeFloat( json, prefix + "blinkFar" );
		}
	}

	/// <summary>
	/// 環境光.
	/// </summary>
	public class ParamAmbient : appStageSetting_AreaInfo_Param
	{
		public override void Load( IDictionary json, string prefix )
		{
			LoadBase( this, json, prefix );
		}
	}

	/// <summary>
	/// ライト.
	/// </summary>
	public class ParamLight : appStageSetting_AreaInfo_Param
	{
		public float Intensity;
		public Vector3 Rotate;
		public float BlinkIntensity;
		public Vector3 BlinkRotate;

		public override void Load( IDictionary json, string prefix )
		{
			LoadBase( this, json, prefix );
			// Intensity defaults to 1 when the key is missing. The other light values default to
			// zero.
			Intensity		= MiniJSONUtil.GetSafeFloat( json, prefix + "intensity", 1.0f );
			Rotate			= MiniJSONUtil.GetSafeVector3( json, prefix + "rotate" );
			BlinkIntensity	= MiniJSONUtil.GetSafeFloat( json, prefix + "blinkIntensity" );
			BlinkRotate		= MiniJSONUtil.GetSafeVector3( json, prefix + "blinkRotate" );
		}
	}

	/// <summary>
	/// ピンチ時のドロップ(数値が無ければ落とさない).
	/// </summary>
	public class ParamIngameDropHate
	{
		/// <summary>
		/// Stays int.MaxValue when the key or the whole block is missing, matching the no-drop rule
		/// above.
		/// </summary>
		public int HateMax = int.MaxValue;
		/// <summary>
		/// HighDamage is in 1/100 %, so 1500 means 15 %.
		/// </summary>
		public float HighDamage;		// 1/100 %
		public float LifeLowRate;		// %
		public int HateUpDamageHighMin, HateUpDamageHighMax;
		public int HateUpOnDamageMin, HateUpOnDamageMax;
		public int HateUpLifeLowMin, HateUpLifeLowMax;
		public float HeartDropWeight, Pow1DropWeight, Pow2DropWeight, Pow3DropWeight;
		public float PowerupSword, PowerupLance, PowerupMagic, PowerupBow, PowerupShot;

		public ParamIngameDropHate( IDictionary json )
		{
			// A null json keeps every default. AreaInfo uses this for areas without a dropHate
			// block.
			if( json == null ) return;
			HateMax				= MiniJSONUtil.GetSafeInt( json, "HateMax", int.MaxValue );
			HighDamage			= MiniJSONUtil.GetSafeFloat( json, "HighDamage" );
			LifeLowRate			= MiniJSONUtil.GetSafeFloat( json, "LifeLowRate" );
			HateUpDamageHighMin	= MiniJSONUtil.GetSafeInt( json, "HateUpDamageHighMin" );
			HateUpDamageHighMax	= MiniJSONUtil.GetSafeInt( json, "HateUpDamageHighMax" );
			HateUpOnDamageMin	= MiniJSONUtil.GetSafeInt( json, "HateUpOnDamageMin" );
			HateUpOnDamageMax	= MiniJSONUtil.GetSafeInt( json, "HateUpOnDamageMax" );
			HateUpLifeLowMin	= MiniJSONUtil.GetSafeInt( json, "HateUpLifeLowMin" );
			HateUpLifeLowMax	= MiniJSONUtil.GetSafeInt( json, "HateUpLifeLowMax" );
			HeartDropWeight		= MiniJSONUtil.GetSafeFloat( json, "HeartDropWeight" );
			Pow1DropWeight		= MiniJSONUtil.GetSafeFloat( json, "Pow1DropWeight" );
			Pow2DropWeight		= MiniJSONUtil.GetSafeFloat( json, "Pow2DropWeight" );
			Pow3DropWeight		= MiniJSONUtil.GetSafeFloat( json, "Pow3DropWeight" );
			PowerupSword		= MiniJSONUtil.GetSafeFloat( json, "PowerupSword" );
			PowerupLance		= MiniJSONUtil.GetSafeFloat( json, "PowerupLance" );
			PowerupMagic		= MiniJSONUtil.GetSafeFloat( json, "PowerupMagic" );
			PowerupBow			= MiniJSONUtil.GetSafeFloat( json, "PowerupBow" );
			PowerupShot			= MiniJSONUtil.GetSafeFloat( json, "PowerupShot" );
		}
	}

	/// <summary>
	/// 爽快時のドロップ(数値が無ければ落とさない).
	/// </summary>
	public class ParamIngameDropExcite
	{
		public int ExciteMax = int.MaxValue;
		public int ExciteUpOnDamageMin, ExciteUpOnDamageMax;
		public float HeartDropWeight, Pow1DropWeight, Pow2DropWeight, Pow3DropWeight;

		public ParamIngameDropExcite( IDictionary json )
		{
			if( json == null ) return;
			// Stays int.MaxValue when the key or the block is missing, as for HateMax.
			ExciteMax			= MiniJSONUtil.GetSafeInt( json, "ExciteMax", int.MaxValue );
			ExciteUpOnDamageMin	= MiniJSONUtil.GetSafeInt( json, "ExciteUpOnDamageMin" );
			ExciteUpOnDamageMax	= MiniJSONUtil.GetSafeInt( json, "ExciteUpOnDamageMax" );
			HeartDropWeight		= MiniJSONUtil.GetSafeFloat( json, "HeartDropWeight" );
			Pow1DropWeight		= MiniJSONUtil.GetSafeFloat( json, "Pow1DropWeight" );
			Pow2DropWeight		= MiniJSONUtil.GetSafeFloat( json, "Pow2DropWeight" );
			Pow3DropWeight		= MiniJSONUtil.GetSafeFloat( json, "Pow3DropWeight" );
		}
	}

	/// <summary>
	/// エリア(ウェーブ)情報.
	/// </summary>
	public class AreaInfo
	{
		public int index;
		public long idNum;											// ブロックID
		public string mapId;
		public appStageSetting setting;
		public appGambitController gambit;
		public sysHitObjectGeoLine[] hitGeo;
		public List<appObjectElement> elements = new List<appObjectElement>();
		public List<appObjectElement> bossElements = new List<appObjectElement>();
		public Vector3 offset;										// エリア原点
		public Vector3 start;										// 左端(原点から)
		public Vector3 end;											// 右端(原点から)
		public float basePos;										// プレイヤー開始位置(原点から)
		public float zoom = ZOOM_DEFAULT;
		public string stageId;
		public ParamFog fog00 = new ParamFog();
		public ParamAmbient ambient00 = new ParamAmbient();
		public ParamLight light00 = new ParamLight();
		public ParamLight light01 = new ParamLight();
		/// <summary>
		/// Built from null so these are never null, even before LoadAreaMap runs.
		/// </summary>
		public ParamIngameDropHate ingameDropHate = new ParamIngameDropHate( null );
		public ParamIngameDropExcite ingameDropExcite = new ParamIngameDropExcite( null );
		public IDictionary resource;								// エリアの元データ
		/// <summary>
		/// Set once by LoadAreaObject, so the objects of an area are created only once.
		/// </summary>
		public bool loaded;											// 実体を生成したか
		/// <summary>
		/// Stays 0 until the area is cleared, and GetClearTime reads 0 as not cleared.
		/// </summary>
		private float m_ClearTime;

		public AreaInfo( appStageSetting owner, int areaIndex )
		{
			setting = owner;
			index = areaIndex;
			gambit = new appGambitController( this );
		}

		/// <summary>
		/// start and end are relative to offset. Offset x 100 and start x -20 give a left edge of
		/// 80, still in object-layer space.
		/// </summary>
		public Vector3 GetStartPoint()	{ return offset + start; }
		public Vector3 GetEndPoint()	{ return offset + end; }
		public float GetLeftPos()		{ return GetStartPoint().x; }
		public float GetRightPos()		{ return GetEndPoint().x; }
		/// <summary>
		/// basePos defaults to start.x, so by default the player starts at the left edge.
		/// </summary>
		public float GetBasePos()		{ return offset.x + basePos; }

		/// <summary>
		/// クリア時間(未クリアは0).
		/// </summary>
		public float GetClearTime()				{ return m_ClearTime; }
		public void SetClearTime( float time )	{ m_ClearTime = time; }

		public int GetRank()
		{
			return setting.GetTeam().GetAreaRank( index );
		}

		/// <summary>
		/// ボスを倒したプレイヤー(いなければ-1).
		/// </summary>
		public int GetLastAttacker()
		{
			appCharaElement boss = GetBossElement();
			// Shared life is looked up by area index and boss guid, the keys CreateElement
			// registers.
			appGameParam.MultiLife.Param param = ( boss != null ) ? appCommon.instance.battleInfo.GetMultiLife( index, boss.GetGuid() ) : null;
			return ( param != null ) ? (int)param.lastAttacker : -1;
		}

		public appCharaElement GetBossElement()
		{
			// Only the first boss counts here.
			return ( bossElements.Count > 0 ) ? bossElements[0] as appCharaElement : null;
		}

		public void CallElement( Action<appObjectElement> callback )
		{
			for( int i = 0; i < elements.Count; i++ )
			{
				callback( elements[i] );
			}
		}

		public appObjectElement FindElement( string guid )
		{
			return elements.Find( o => o.GetGuid() == guid );
		}

		public appObjectElement FindElement( int elementIndex )
		{
			return elements.Find( o => o.IsEqual( elementIndex ) );
		}

		public appObjectElement FindElement( Func<appObjectElement, bool> match )
		{
			return elements.Find( o => match( o ) );
		}

		public appObjectElement FindElementFromHash( int guidHash )
		{
			return elements.Find( o => o.GetGuidHash() == guidHash );
		}

		public List<appObjectElement> FindElements( Func<appObjectElement, bool> match )
		{
			return elements.FindAll( o => match( o ) );
		}

		public List<appObjectElement> FindElements( Func<appObjectElement, Vector3, float, bool> match, Vector3 pos, float range )
		{
			return elements.FindAll( o => match( o, pos, range ) );
		}

		/// <summary>
		/// 召喚キャラをこのエリアに追加します. pos はワールド座標.
		/// </summary>
		public appCharaElement CreateElementSummon( string guid, appObject.Side side, int lv, string id, Vector3 pos, IDictionary work )
		{
			// pos is passed as given. CreateElement instead adds the layer and area offsets to map
			// positions.
			appCharaElement element = appCharaManager.instance.CreateSummonElement( guid, setting.GetObjectLayer(), side, lv, id, pos );
			AddElement( element, work );
			return element;
		}

		/// <summary>
		/// ギミック(宝箱など)をこのエリアに追加します. pos はワールド座標.
		/// </summary>
		public appGimmickElement CreateElementGimmick( string guid, int lv, string id, Vector3 pos, IDictionary work )
		{
			appGimmickElement element = appGimmickManager.instance.CreateElement( guid, setting.GetObjectLayer(), lv, id, pos );
			AddElement( element, work );
			return element;
		}

		public void AddElement( appObjectElement element, IDictionary work )
		{
			if( element == null ) return;
			element.WorkDecode( work );
			element.Setup( this );
			elements.Add( element );
			// Bosses are in both lists, so CallElement reaches them as well.
			if( element is appBossElement )
			{
				bossElements.Add( element );
			}
		}

		/// <summary>
		/// pos の真下(上下 FLOOR_CHECK 以内)の床に outPos を合わせます.
		/// </summary>
		public void CheckHitFloor( ref Vector3 outPos, Vector3 pos )
		{
			for( int i = 0; hitGeo != null && i < hitGeo.Length; i++ )
			{
				// Casts a segment from 20 above to 20 below pos. The first geo line hit is used,
				// in array order.
				if( hitGeo[i].GeoHitCheckFloor( pos + Vector3.up * FLOOR_CHECK, pos + Vector3.down * FLOOR_CHECK ) )
				{
					outPos.y = hitGeo[i].result.intersection.y;
					// Only y changes. With no hit, outPos is left as it was.
					return;
				}
			}
		}
	}

	/// <summary>
	/// 中断データ(Suspend で保存したもの).
	/// </summary>
	public struct ResumeInfo
	{
		public bool isValid;
		public string map_id;
		public int map_area_num;
		/// <summary>
		/// One dictionary per area, keyed by the element guid hash that Suspend wrote.
		/// </summary>
		public Dictionary<int, sysJson>[] map_area_infos;
		public sysJson player_desc;
		/// <summary>
		/// True only when Suspend had a player with desc. Only then do the player_* fields carry
		/// data.
		/// </summary>
		public bool player_param;
		public float player_life;
		public float[] player_angers;
		public int player_energyBomb;
		public int player_weaponType;
		public int player_weaponLv;
		public int battle_reviveNum;
		public float battle_timer;
		public int battle_continue;
		public int battle_coin;
		public int battle_crystalShard;
		public int battle_crystalShardMax;
		public int battle_crystal_dummy;
		public int battle_crystal;
		public int battle_crystalFromShard;
		public appNetworkElement.DataItem[] battle_crystal_drop;
		public appNetworkElement.DataLuckBonus[] battle_luck_bonus;
		public appNetworkElement.DataDrop[] battle_drop_datas;
		public appNetworkElement.DataSendGetItem[] battle_get_items;
		public int battle_weather;
		public long[] battle_weather_tbl;
		public int quest_resumeNum;
		public long quest_id;
		public sysJson security_log;
	}

	//=========================================================================
	// 変数
	//=========================================================================
	private appTeam m_Team;
	private IDictionary m_Resource;
	private IDictionary m_Map;
	private string m_MapId = string.Empty;
	private string m_MapName = string.Empty;
	private AreaInfo[] m_Areas = new AreaInfo[0];
	private int m_CurrentAreaIndex;
	private int m_NextAreaIndex = -1;							// 移動先のエリア(移動中以外は-1)
	private bool m_WaitArrival;									// 先頭が移動先に着くのを待つか
	private float m_LeftPos;
	private float m_RightPos;
	/// <summary>
	/// Objects leave the list once they are valid or destroyed. An empty list means the area is
	/// ready.
	/// </summary>
	private List<appObject> m_Loading = new List<appObject>();	// 準備待ちのオブジェクト
	private bool m_ObjectLoaded;								// エリアの実体化を始めたか
	/// <summary>
	/// Becomes true on the first ready Update after instantiation began, and then stays true.
	/// </summary>
	private bool m_TaskLoaded;									// 最初のエリアの準備が済んだか
	private bool m_Weather;
	private List<appStage> m_Stages = new List<appStage>();
	private appStageEnvironment m_Environment = new appStageEnvironment();

	//=========================================================================
	// 静的関数
	//=========================================================================
	/// <summary>
	/// ローカルチームがエリアを読み込み(移動し)中か.
	/// </summary>
	public static bool IsLocalAreaLoad()
	{
		appTeam team = appTeamManager.localTeam;
		return team != null && team.stageSetting.IsLoad();
	}

	/// <summary>
	/// ローカルチームが最後のエリアにいるか.
	/// </summary>
	public static bool IsLocalLastArea()
	{
		appTeam team = appTeamManager.localTeam;
		return team != null && team.stageSetting.isLastArea;
	}

	/// <summary>
	/// 各チームのステージ表示を更新します. 表示するのは表示チームの指定エリアとその次(all で全て).
	/// </summary>
	public static void UpdateStageDisp( int areaIndex, bool all )
	{
		foreach( appTeam team in appTeamManager.instance.GetTeams() )
		{
			if( team == null ) continue;
			foreach( appStage stage in team.stageSetting.m_Stages )
			{
				int index = stage.GetAreaInfo().index;
				// Shows the given area and the one after it, so the next stage is visible before
				// the team walks in. Teams that are not shown display nothing.
				stage.SetDisp( team.isDisp && ( all || index == areaIndex || index == areaIndex + 1 ) );
			}
		}
	}

	/// <summary>
	/// 中断用にステージと戦闘の状態を保存します.
	/// </summary>
	public static sysJson Suspend( appStageSetting setting )
	{
		appGameParam.BattleInfo info = appCommon.instance.battleInfo;
		appTeamPlayer player = appTeamManager.localPlayer;
		sysJson json = new sysJson( sysJson.Type.OBJECT );

		// Falls back to the battle info map id when no map id was set.
		json.AddField( "map_id", string.IsNullOrEmpty( setting.m_MapId ) ? info.mapId : setting.m_MapId );
		json.AddField( "map_area_num", setting.GetCurrentAreaIndex() );
		sysJson areas = new sysJson( sysJson.Type.ARRAY );
		foreach( AreaInfo area in setting.m_Areas )
		{
			sysJson elements = new sysJson( sysJson.Type.OBJECT );
			foreach( appObjectElement element in area.elements )
			{
				// Only elements that were instantiated or have died are saved.
				if( element.hasOwner || element.isDead )
				{
					// The guid hash is saved as text, and Resume parses it back to an int.
					elements.SetField( element.GetGuidHash().ToString(), element.OnSuspend() );
				}
			}
			areas.Add( elements );
		}
		json.AddField( "map_area_infos", areas );

		if( player != null && player.desc != null )
		{
			json.AddField( "player_desc", player.desc.Encode() );
			json.AddField( "player_param", true );
			json.AddField( "player_life", player.GetLife() );
			sysJson angers = new sysJson( sysJson.Type.ARRAY );
			for( int i = 0; i < player.GetMemberCount(); i++ )
			{
				appTeamPlayer.Member member = player.GetMember( i );
				// One entry per member slot, 0 for an empty slot, so the order matches the members
				// on resume.
				angers.Add( ( member != null && member.GetElement() != null ) ? member.GetElement().GetAnger() : 0.0f );
			}
			json.AddField( "player_angers", angers );
			json.AddField( "player_energyBomb", setting.m_Team.GetEnergyBombChargeCount() );
			json.AddField( "player_weaponType", (int)player.operation.GetWeaponType() );
			json.AddField( "player_weaponLv", player.operation.GetWeaponLv() );
		}

		json.AddField( "battle_reviveNum", appTeamManager.instance.GetReviveNum() );
		json.AddField( "battle_timer", (float)info.timer );
		json.AddField( "battle_continue", info.continueNum );
		json.AddField( "battle_coin", info.coinReg );
		json.AddField( "battle_crystalShard", info.crystalShardReg );
		json.AddField( "battle_crystalShardMax", info.crystalShardMax );
		json.AddField( "battle_crystal_dummy", info.crystalDummyReg );
		json.AddField( "battle_crystal", info.crystalReg );
		json.AddField( "battle_crystalFromShard", info.crystalFromShardCntReg );

		sysJson list = new sysJson( sysJson.Type.ARRAY );
		// A null table saves an empty array, so Resume always finds the key.
		foreach( appNetworkElement.DataItem item in info.crystalDropTbl ?? new appNetworkElement.DataItem[0] ) { list.Add( item.Encode() ); }
		json.AddField( "battle_crystal_drop", list );
		list = new sysJson( sysJson.Type.ARRAY );
		foreach( appNetworkElement.DataLuckBonus item in info.luckBonusItems ?? new appNetworkElement.DataLuckBonus[0] ) { list.Add( item.Encode() ); }
		json.AddField( "battle_luck_bonus", list );
		list = new sysJson( sysJson.Type.ARRAY );
		foreach( appNetworkElement.DataDrop item in info.dropDatas ?? new appNetworkElement.DataDrop[0] ) { list.Add( item.Encode() ); }
		json.AddField( "battle_drop_datas", list );
		list = new sysJson( sysJson.Type.ARRAY );
		foreach( appNetworkElement.DataSendGetItem item in info.getItems ?? new appNetworkElement.DataSendGetItem[0] ) { list.Add( item.Encode() ); }
		json.AddField( "battle_get_items", list );

		json.AddField( "battle_weather", info.GetWeather() );
		list = new sysJson( sysJson.Type.ARRAY );
		foreach( long blockId in info.weatherActiveList ) { list.Add( blockId ); }
		json.AddField( "battle_weather_tbl", list );

		json.AddField( "quest_resume", info.resumeNum );
		json.AddField( "quest_id", info.userQuestId );
		json.AddField( "security_log", sysMonoSingleton<sysSecurityLog>.instance.m_SecurityLogData.getJsonData() );
		return json;
	}

	/// <summary>
	/// Suspend の内容を読み戻します.
	/// </summary>
	public static ResumeInfo Resume( sysJson json )
	{
		ResumeInfo info = default(ResumeInfo);
		// Null json gives isValid false, with every field at its default.
		if( json == null ) return info;

		info.isValid = true;
		info.map_id = json.GetFieldString( "map_id" );
		info.map_area_num = json.GetFieldInt( "map_area_num" );
		// Missing arrays read as empty, so the loops and ConvertAll get zero-length input.
		sysJson[] areas = ToArray( json, "map_area_infos" );
		info.map_area_infos = new Dictionary<int, sysJson>[areas.Length];
		for( int i = 0; i < areas.Length; i++ )
		{
			info.map_area_infos[i] = new Dictionary<int, sysJson>();
			foreach( KeyValuePair<string, sysJson> pair in areas[i].dict )
			{
				// Keys are the guid hashes that Suspend wrote as text.
				info.map_area_infos[i][int.Parse( pair.Key )] = pair.Value;
			}
		}

		info.player_desc = json.GetField( "player_desc" );
		info.player_param = json.GetFieldBool( "player_param" );
		info.player_life = json.GetFieldFloat( "player_life" );
		sysJson[] angers = ToArray( json, "player_angers" );
		info.player_angers = Array.ConvertAll( angers, o => o.f );
		info.player_energyBomb = json.GetFieldInt( "player_energyBomb" );
		info.player_weaponType = json.GetFieldInt( "player_weaponType" );
		// Weapon level defaults to 1 when absent. The other counts default to 0.
		info.player_weaponLv = json.GetFieldInt( "player_weaponLv", 1 );

		info.battle_reviveNum = json.GetFieldInt( "battle_reviveNum" );
		info.battle_timer = json.GetFieldFloat( "battle_timer" );
		info.battle_continue = json.GetFieldInt( "battle_continue" );
		info.battle_coin = json.GetFieldInt( "battle_coin" );
		info.battle_crystalShard = json.GetFieldInt( "battle_crystalShard" );
		info.battle_crystalShardMax = json.GetFieldInt( "battle_crystalShardMax" );
		info.battle_crystal_dummy = json.GetFieldInt( "battle_crystal_dummy" );
		info.battle_crystal = json.GetFieldInt( "battle_crystal" );
		info.battle_crystalFromShard = json.GetFieldInt( "battle_crystalFromShard" );
		info.battle_crystal_drop = Array.ConvertAll( ToArray( json, "battle_crystal_drop" ), o => { appNetworkElement.DataItem d = new appNetworkElement.DataItem(); d.Decode( o ); return d; } );
		info.battle_luck_bonus = Array.ConvertAll( ToArray( json, "battle_luck_bonus" ), o => { appNetworkElement.DataLuckBonus d = new appNetworkElement.DataLuckBonus(); d.Decode( o ); return d; } );
		info.battle_drop_datas = Array.ConvertAll( ToArray( json, "battle_drop_datas" ), o => { appNetworkElement.DataDrop d = new appNetworkElement.DataDrop(); d.Decode( o ); return d; } );
		info.battle_get_items = Array.ConvertAll( ToArray( json, "battle_get_items" ), o => { appNetworkElement.DataSendGetItem d = new appNetworkElement.DataSendGetItem(); d.Decode( o ); return d; } );
		info.battle_weather = json.GetFieldInt( "battle_weather" );
		info.battle_weather_tbl = Array.ConvertAll( ToArray( json, "battle_weather_tbl" ), o => o.l );

		info.quest_resumeNum = json.GetFieldInt( "quest_resume" );
		info.quest_id = json.GetFieldLong( "quest_id" );
		info.security_log = json.GetField( "security_log" );
		return info;
	}

	/// <summary>
	/// マップID(数値でも文字列でも).
	/// </summary>
	private static string GetMapId( IDictionary map )
	{
		// ToString lets a numeric id 12 and a string "12" both match mapId "12".
		return ( map.Contains( "id" ) && map["id"] != null ) ? map["id"].ToString() : string.Empty;
	}

	private static sysJson[] ToArray( sysJson json, string key )
	{
		sysJson field = json.GetField( key );
		return ( field != null ) ? field.ToArray() : new sysJson[0];
	}

	/// <summary>
	/// 基底パラメータ(色, 時間, 点滅)を prefix 付きのキーから読みます.
	/// </summary>
	private static void LoadBase( appStageSetting_AreaInfo_Param param, IDictionary json, string prefix )
	{
		// Color defaults to white, blink color to black and animate time to 1. The rest default to
		// zero.
		param.BaseColor		= MiniJSONUtil.GetSafeColor( json, prefix + "color", Color.white );
		param.StartTime		= MiniJSONUtil.GetSafeFloat( json, prefix + "startTime" );
		param.AnimateTime	= MiniJSONUtil.GetSafeFloat( json, prefix + "animateTime", 1.0f );
		param.Blink			= MiniJSONUtil.GetSafeBool( json, prefix + "blink" );
		param.BlinkColor	= MiniJSONUtil.GetSafeColor( json, prefix + "blinkColor", Color.black );
		param.BlinkInterval	= MiniJSONUtil.GetSafeFloat( json, prefix + "blinkInterval" );
	}

	//=========================================================================
	// プロパティ
	//=========================================================================
	/// <summary>
	/// 最後のエリアにいるか.
	/// </summary>
	public bool isLastArea { get { return m_CurrentAreaIndex >= m_Areas.Length - 1; } }

	//=========================================================================
	// 関数
	//=========================================================================
	public void Initialize( appTeam team )
	{
		// Resets the per-battle state but keeps m_Resource, so LoadMap can reuse the decoded file.
		m_Team = team;
		m_Map = null;
		m_Areas = new AreaInfo[0];
		m_CurrentAreaIndex = 0;
		m_NextAreaIndex = -1;
		m_Loading.Clear();
		m_ObjectLoaded = false;
		m_TaskLoaded = false;
		m_Weather = false;
		m_Stages.Clear();
	}

	/// <summary>
	/// 毎フレーム: 移動先エリアの準備ができて先頭が着いたら入り, 環境を更新します.
	/// </summary>
	public void Update()
	{
		if( m_Team == null ) return;

		if( IsLoaded() )
		{
			// Becomes true once area object loading has started and then finished, and stays true.
			m_TaskLoaded = m_TaskLoaded || m_ObjectLoaded;
			// After LoadNextArea the team waits until its front passes the next area's left edge.
			// After SetAreaReady it enters as soon as the objects are ready.
			if( m_NextAreaIndex >= 0 && ( !m_WaitArrival || IsArrived( m_Areas[m_NextAreaIndex] ) ) )
			{
				EnterArea( m_NextAreaIndex );
			}
		}
		if( m_Team.isLocal )
		{
			// Environment effects run only for the local team.
			m_Environment.Update();
		}
	}

	/// <summary>
	/// チームの先頭がエリアの左端を越えたか(プレイヤーがいなければ越えたとみなす).
	/// </summary>
	private bool IsArrived( AreaInfo area )
	{
		bool hasPlayer = false;
		foreach( appTeamPlayer player in m_Team.GetPlayers() )
		{
			appObjectElement front = player.GetObjectMostRight();
			if( front == null ) continue;
			// Both sides are in object-layer space, like the area positions.
			if( front.GetBaseObjectLayerPos().x >= area.GetLeftPos() ) return true;
			hasPlayer = true;
		}
		// With no player holding a front object the area counts as reached, so an empty team
		// cannot get stuck.
		return !hasPlayer;
	}

	/// <summary>
	/// デコード済みのステージファイル.
	/// </summary>
	public void SetResource( object res )
	{
		m_Resource = res as IDictionary;
	}

	/// <summary>
	/// マップを選びます. mapId が無いか見つからなければ最初のマップ.
	/// </summary>
	public void LoadMap( string mapId, bool setup )
	{
		// A file without a maps list is used as the single map.
		m_Map = m_Resource;
		IList maps = ( m_Resource != null ) ? MiniJSONUtil.GetSafeList( m_Resource, "maps" ) : null;
		if( maps != null && maps.Count > 0 )
		{
			// The first map is used when no id matches mapId.
			m_Map = MiniJSONUtil.GetSafeDictionary( maps, 0 );
			for( int i = 0; i < maps.Count; i++ )
			{
				IDictionary map = MiniJSONUtil.GetSafeDictionary( maps, i );
				if( map != null && GetMapId( map ) == mapId )
				{
					m_Map = map;
					break;
				}
			}
		}
		if( m_Map == null )
		{
			appDebugMenu.LogError( "マップデータがありません > " + mapId );
			// An empty map lets loading go on with zero areas.
			m_Map = new Dictionary<string, object>();
		}
		// An empty mapId takes the chosen map's own id.
		m_MapId = string.IsNullOrEmpty( mapId ) ? GetMapId( m_Map ) : mapId;
		m_MapName = MiniJSONUtil.GetSafeString( m_Map, "name" );

		IList areas = MiniJSONUtil.GetSafeList( m_Map, "areas" );
		m_Areas = new AreaInfo[( areas != null ) ? areas.Count : 0];
		for( int i = 0; i < m_Areas.Length; i++ )
		{
			m_Areas[i] = new AreaInfo( this, i );
			// Only the raw area data is stored here. LoadAreaMap reads it, for every area when
			// setup is true.
			m_Areas[i].resource = MiniJSONUtil.GetSafeDictionary( areas, i );
			m_Areas[i].mapId = m_MapId;
		}
		m_CurrentAreaIndex = 0;
		if( setup )
		{
			LoadAreaMapAll( true );
		}
	}

	/// <summary>
	/// エリアの設定を読みます. setup なら要素も作ります.
	/// </summary>
	public void LoadAreaMap( int areaIndex, bool setup )
	{
		AreaInfo area = GetAreaInfo( areaIndex );
		IDictionary json = ( area != null ) ? area.resource : null;
		if( json == null ) return;

		area.idNum = MiniJSONUtil.GetSafeLong( json, "id" );
		// An area without its own stage uses the map's stage.
		area.stageId = MiniJSONUtil.GetSafeString( json, "stage", MiniJSONUtil.GetSafeString( m_Map, "stage" ) );
		area.offset = MiniJSONUtil.GetSafeVector3( json, "offset" );
		area.start = MiniJSONUtil.GetSafeVector3( json, "start" );
		area.end = MiniJSONUtil.GetSafeVector3( json, "end" );
		// The base position defaults to start.x, the left edge.
		area.basePos = MiniJSONUtil.GetSafeFloat( json, "base", area.start.x );
		area.zoom = MiniJSONUtil.GetSafeFloat( json, "zoom", ZOOM_DEFAULT );
		area.fog00.Load( json, "fog00_" );
		area.ambient00.Load( json, "ambient00_" );
		area.light00.Load( json, "light00_" );
		area.light01.Load( json, "light01_" );
		area.ingameDropHate = new ParamIngameDropHate( MiniJSONUtil.GetSafeDictionary( json, "dropHate" ) );
		area.ingameDropExcite = new ParamIngameDropExcite( MiniJSONUtil.GetSafeDictionary( json, "dropExcite" ) );

		IList geos = MiniJSONUtil.GetSafeList( json, "geo" );
		area.hitGeo = new sysHitObjectGeoLine[( geos != null ) ? geos.Count : 0];
		for( int i = 0; i < area.hitGeo.Length; i++ )
		{
			area.hitGeo[i] = new sysHitObjectGeoLine();
			area.hitGeo[i].Import( MiniJSONUtil.GetSafeDictionary( geos, i ) );
		}

		if( setup )
		{
			CreateElement( areaIndex );
		}
	}

	public void LoadAreaMapAll( bool setup )
	{
		for( int i = 0; i < m_Areas.Length; i++ )
		{
			LoadAreaMap( i, setup );
		}
	}

	/// <summary>
	/// エリアの要素を作り, ガンビット・ダメージ共有を設定し, 共有ライフとクリア対象を登録します.
	/// </summary>
	public void CreateElement( int areaIndex )
	{
		AreaInfo area = GetAreaInfo( areaIndex );
		IList list = ( area != null && area.resource != null ) ? MiniJSONUtil.GetSafeList( area.resource, "elements" ) : null;
		if( list == null ) return;

		appObjectLayer layer = GetObjectLayer();
		for( int i = 0; i < list.Count; i++ )
		{
			IDictionary json = MiniJSONUtil.GetSafeDictionary( list, i );
			if( json == null ) continue;

			string guid = MiniJSONUtil.GetSafeString( json, "guid" );
			// A missing kind, or any kind other than gimmick or boss, makes a normal character.
			string kind = MiniJSONUtil.GetSafeString( json, "kind", "chara" );
			string id = MiniJSONUtil.GetSafeString( json, "id" );
			int lv = MiniJSONUtil.GetSafeInt( json, "lv", 1 );
			appObject.Side side = (appObject.Side)MiniJSONUtil.GetSafeInt( json, "side", (int)appObject.Side.ENEMY );
			Vector2 localPos = MiniJSONUtil.GetSafeVector2( json, "pos" );
			// World position is layer offset + area offset + pos. Layer x 1000, area x 200 and pos
			// x 30 give x 1230.
			Vector3 pos = layer.offset + area.offset + new Vector3( localPos.x, localPos.y, 0.0f );

			appObjectElement element = null;
			if( kind == "gimmick" )
			{
				element = appGimmickManager.instance.CreateElement( guid, layer, lv, id, pos );
			}
			else if( kind == "boss" )
			{
				element = appCharaManager.instance.CreateBossElement( guid, layer, side, lv, id, pos );
			}
			else
			{
				element = appCharaManager.instance.CreateElement( guid, layer, side, lv, id, pos );
			}
			// An element that cannot be made is logged and skipped, and the rest of the area still
			// loads.
			if( element == null )
			{
				appDebugMenu.LogError( "要素を作れません > " + kind + ":" + id );
				continue;
			}
			// Gambit data is only attached here. It is set up below, once every element of the
			// area exists.
			element.SetGambitRes( MiniJSONUtil.GetSafeDictionary( json, "gambit" ) );
			IList drop = MiniJSONUtil.GetSafeList( json, "drop" );
			if( drop != null )
			{
				element.CreateDropBase( drop );
			}
			area.AddElement( element, MiniJSONUtil.GetSafeDictionary( json, "work" ) );
		}

		// Separate passes over the whole area, in this order (gambits, then links, then damage
		// share), so each step can reach every element created above.
		area.CallElement( o => o.SetupGambit() );
		area.CallElement( o => o.SetupGambitLink() );
		area.CallElement( o => o.SetupDamageShare() );

		appGameParam.BattleInfo info = appCommon.instance.battleInfo;
		area.CallElement( o => {
			// In co-op a boss shares its life too: it takes OPTION_MULTILIFE only when its object initializes, after this load.
			if( o.IsOption( appObjectElement.OPTION_MULTILIFE ) || ( info.isMultiPlay && area.bossElements.Contains( o ) ) )
			{
				// Registered with the element's maximum life under area index and guid.
				info.AddMultiLife( area.index, o.GetGuid(), o.GetLifeMax() );
			}
		} );
		// Clear targets are registered only for the local team.
		if( m_Team.isLocal )
		{
			area.CallElement( o => {
				if( o.IsOption( appObjectElement.OPTION_STAGECLEAR ) ) info.AddClearTarget( o );
			} );
			// With no marked target the last area's bosses must be beaten.
			if( areaIndex == m_Areas.Length - 1 && info.clearTarget.Count == 0 )
			{
				area.bossElements.ForEach( o => info.AddClearTarget( o ) );
			}
		}
	}

	/// <summary>
	/// エリアの要素を実体化します(表示チームのみ).
	/// </summary>
	public void LoadAreaObject( int areaIndex )
	{
		AreaInfo area = GetAreaInfo( areaIndex );
		// Runs once per area. Later calls return at once.
		if( area == null || area.loaded ) return;

		area.loaded = true;
		// Set even for teams that are not shown, so Update still counts the area as loaded.
		m_ObjectLoaded = true;
		// Teams that are not shown only mark the area loaded. No objects are created for them.
		if( !m_Team.isDisp ) return;

		area.CallElement( o => {
			// Elements that already have an object or are dead are skipped, so a defeat restored
			// on resume is not spawned again.
			if( !o.hasOwner && o.isAlive )
			{
				appObject obj = o.Instantiate( true );
				if( obj != null ) m_Loading.Add( obj );
			}
		} );
	}

	/// <summary>
	/// エリアの移動中か.
	/// </summary>
	public bool IsLoad()
	{
		return m_NextAreaIndex >= 0;
	}

	/// <summary>
	/// 実体化したオブジェクトの準備が済んだか.
	/// </summary>
	public bool IsLoaded()
	{
		// Destroyed objects leave the list too, so a lost object does not hold up area entry.
		m_Loading.RemoveAll( o => o == null || o.isValid );
		return m_Loading.Count == 0;
	}

	/// <summary>
	/// 最初のエリアの準備が済んでいるか.
	/// </summary>
	public bool IsTaskLoaded()
	{
		return m_TaskLoaded;
	}

	/// <summary>
	/// from のエリアをクリアして次のエリアへ移ります.
	/// </summary>
	public void LoadNextArea( int fromAreaIndex )
	{
		// Ignored for any area but the current one, while already moving, or on the last area, so
		// a repeated NEXTAREA cannot skip an area.
		if( fromAreaIndex != m_CurrentAreaIndex || IsLoad() || isLastArea ) return;

		AreaInfo area = GetCurrentArea();
		if( m_Team.isLocal )
		{
			float time = m_Team.GetBattleTime();
			area.SetClearTime( time );
			appBattleEvent.instance.GameEventWaveClear( m_Team.GetIndex(), area.index, time );
			sysMonoSingleton<sysSecurityLog>.instance.EndWave( area );
			m_Team.AddCheckPointWaveClear( area.index );
			if( appCommon.instance.battleInfo.isMultiPlay )
			{
				m_Team.AddCheckPointRanking( area.index );
			}
			if( appUICheerController.instance != null )
			{
				appUICheerController.instance.StartCheer();
			}
		}
		// The next area's objects start loading now. Update enters it once they are ready and the
		// team arrives.
		m_NextAreaIndex = area.index + 1;
		m_WaitArrival = true;
		LoadAreaObject( m_NextAreaIndex );
		// While moving, the right edge is the next area's, so the team and the camera can move
		// into it.
		UpdateRightPos();
		UpdateCameraRange();
	}

	/// <summary>
	/// 移動先のエリアに入ります.
	/// </summary>
	private void EnterArea( int areaIndex )
	{
		int prev = m_CurrentAreaIndex;
		// Cleared before SetCurrentAreaIndex so UpdateRightPos takes the new current area and not
		// the next one.
		m_NextAreaIndex = -1;
		SetCurrentAreaIndex( areaIndex );

		AreaInfo area = GetCurrentArea();
		area.CallElement( o => {
			appObject obj = o.GetOwner();
			if( obj != null )
			{
				// Objects of the new area start acting and running gambits only now.
				obj.SetActionPause( false );
				obj.SetGambitPause( false );
			}
		} );
		UpdateStageDisp( areaIndex, false );

		if( m_Team.isLocal )
		{
			UpdateCameraRange();
			UpdateCameraZoom( false );
			// The environment blends from the previous area to the new one.
			m_Environment.AreaSetup( prev, areaIndex );
			appBattleEvent.instance.GameEventWaveStart( m_Team.GetIndex(), areaIndex );
			sysMonoSingleton<sysSecurityLog>.instance.StartWave( area );
			m_Team.AddCheckPointWaveStart( areaIndex, m_Areas.Length - 1 );
			if( appUICheerController.instance != null )
			{
				appUICheerController.instance.EndCheer();
			}
			// Weather is applied again because it depends on the new area's block id.
			if( m_Weather )
			{
				OnWeather();
			}
		}
		// Runs for every team. Only the local team also gets the alert.
		DirectionBoss( areaIndex, false );
	}

	/// <summary>
	/// 他チームのエリアのクリア時間.
	/// </summary>
	public void SetAreaTime( int areaIndex, float time )
	{
		AreaInfo area = GetAreaInfo( areaIndex );
		if( area != null )
		{
			area.SetClearTime( time );
		}
	}

	/// <summary>
	/// 他チームがエリアに入った.
	/// </summary>
	public void SetAreaReady( int areaIndex )
	{
		// Only moves forward to an existing area and never while already moving, so areas can be
		// skipped: current 1 and a ready area 3 moves straight to 3.
		if( areaIndex > m_CurrentAreaIndex && areaIndex < m_Areas.Length && !IsLoad() )
		{
			m_NextAreaIndex = areaIndex;
			m_WaitArrival = false;
			LoadAreaObject( areaIndex );
		}
	}

	//-------------------------------------------------------------------------
	// 取得
	//-------------------------------------------------------------------------
	public appTeam GetTeam()			{ return m_Team; }
	public string GetMapId()			{ return m_MapId; }
	public string GetMapName()			{ return m_MapName; }
	public AreaInfo[] GetAreaInfos()	{ return m_Areas; }
	public int GetAreaNum()				{ return m_Areas.Length; }
	public int GetCurrentAreaIndex()	{ return m_CurrentAreaIndex; }

	public appObjectLayer GetObjectLayer()
	{
		return m_Team.GetObjectLayer();
	}

	public AreaInfo GetAreaInfo( int areaIndex )
	{
		// An index out of range gives null.
		return ( 0 <= areaIndex && areaIndex < m_Areas.Length ) ? m_Areas[areaIndex] : null;
	}

	public AreaInfo GetCurrentArea()
	{
		return GetAreaInfo( m_CurrentAreaIndex );
	}

	public void SetCurrentAreaIndex( int areaIndex )
	{
		// The left and right edges follow the new area.
		m_CurrentAreaIndex = areaIndex;
		UpdateLeftPos();
		UpdateRightPos();
	}

	public float GetLeftPos()			{ return m_LeftPos; }
	public float GetRightPos()			{ return m_RightPos; }
	public float GetMostLeftPos()		{ return ( m_Areas.Length > 0 ) ? m_Areas[0].GetLeftPos() : 0.0f; }
	public float GetMostRightPos()		{ return ( m_Areas.Length > 0 ) ? m_Areas[m_Areas.Length - 1].GetRightPos() : 0.0f; }
	public float GetStartBasePos()		{ return ( m_Areas.Length > 0 ) ? m_Areas[0].GetBasePos() : 0.0f; }

	/// <summary>
	/// プレイヤーの開始位置(現在のエリア).
	/// </summary>
	public float GetBasePos()
	{
		AreaInfo area = GetCurrentArea();
		return ( area != null ) ? area.GetBasePos() : 0.0f;
	}

	public void UpdateLeftPos()
	{
		AreaInfo area = GetCurrentArea();
		m_LeftPos = ( area != null ) ? area.GetLeftPos() : 0.0f;
	}

	/// <summary>
	/// 右端. 移動中は移動先のエリアの右端.
	/// </summary>
	public void UpdateRightPos()
	{
		AreaInfo area = IsLoad() ? GetAreaInfo( m_NextAreaIndex ) : GetCurrentArea();
		m_RightPos = ( area != null ) ? area.GetRightPos() : 0.0f;
	}

	public appObjectElement FindElement( string guid )
	{
		foreach( AreaInfo area in m_Areas )
		{
			appObjectElement element = area.FindElement( guid );
			if( element != null ) return element;
		}
		return null;
	}

	public appObjectElement FindElement( int index )
	{
		foreach( AreaInfo area in m_Areas )
		{
			appObjectElement element = area.FindElement( index );
			if( element != null ) return element;
		}
		return null;
	}

	public appObjectElement FindElement( int areaIndex, string guid )
	{
		AreaInfo area = GetAreaInfo( areaIndex );
		return ( area != null ) ? area.FindElement( guid ) : null;
	}

	/// <summary>
	/// 全エリアのボス.
	/// </summary>
	public List<appObjectElement> GetBossElements()
	{
		List<appObjectElement> list = new List<appObjectElement>();
		foreach( AreaInfo area in m_Areas )
		{
			list.AddRange( area.bossElements );
		}
		return list;
	}

	/// <summary>
	/// 現在のエリアのボス.
	/// </summary>
	public appCharaElement GetBossElementCurrent()
	{
		AreaInfo area = GetCurrentArea();
		return ( area != null ) ? area.GetBossElement() : null;
	}

	/// <summary>
	/// 実体化した全要素のオブジェクトに callback を呼びます.
	/// </summary>
	public void CallObject( Action<appObject> callback )
	{
		foreach( AreaInfo area in m_Areas )
		{
			// Only elements that have an object are passed.
			area.CallElement( o => { if( o.GetOwner() != null ) callback( o.GetOwner() ); } );
		}
	}

	//-------------------------------------------------------------------------
	// ステージ
	//-------------------------------------------------------------------------
	/// <summary>
	/// エリア毎のステージ(床・壁)を作ります.
	/// </summary>
	public void InstantiateStage()
	{
		appObjectLayer layer = GetObjectLayer();
		foreach( AreaInfo area in m_Areas )
		{
			// Areas without a stage id get no stage object.
			if( string.IsNullOrEmpty( area.stageId ) ) continue;

			appStage stage = layer.CreateStage( m_Team.GetIndex(), area.stageId );
			if( stage != null )
			{
				stage.SetAreaInfo( area );
				stage.SetPos( area.offset );
				m_Stages.Add( stage );
			}
		}
	}

	/// <summary>
	/// 遠景を作ります.
	/// </summary>
	public void InstantiateStageFar()
	{
		string id = MiniJSONUtil.GetSafeString( m_Map, "far" );
		if( !string.IsNullOrEmpty( id ) )
		{
			Vector2 pos = MiniJSONUtil.GetSafeVector2( m_Map, "farPos" );
			appStageManager.instance.CreateFar( id, pos.x, pos.y );
		}
	}

	//-------------------------------------------------------------------------
	// カメラ・環境
	//-------------------------------------------------------------------------
	private appGameCameraFollow GetFollowCamera()
	{
		return ( appCameraOperator.instance != null ) ? appCameraOperator.instance.GetCameraInStack<appGameCameraFollow>() : null;
	}

	/// <summary>
	/// カメラの移動範囲をエリアの左右端にします.
	/// </summary>
	public void UpdateCameraRange( int areaIndex )
	{
		AreaInfo area = GetAreaInfo( areaIndex );
		appGameCameraFollow camera = GetFollowCamera();
		if( area != null && camera != null )
		{
			float x = GetObjectLayer().offset.x;
			// Adding the layer x turns layer space into world space. The right edge is the larger
			// of the area's and m_RightPos, so during a move the camera also reaches the next
			// area. Area 0 to 500, next right 900 and layer x 1000 give 1000 to 1900.
			camera.SetRange( area.GetLeftPos() + x, 0.0f, Mathf.Max( area.GetRightPos(), m_RightPos ) + x, 0.0f );
		}
	}

	public void UpdateCameraRange()
	{
		UpdateCameraRange( m_CurrentAreaIndex );
	}

	/// <summary>
	/// カメラの距離をエリアの設定にします. immediate なら補間しません.
	/// </summary>
	public void UpdateCameraZoom( int areaIndex, bool immediate )
	{
		AreaInfo area = GetAreaInfo( areaIndex );
		appGameCameraFollow camera = GetFollowCamera();
		if( area != null && camera != null )
		{
			camera.SetZoom( area.zoom );
			if( immediate )
			{
				camera.SetAutoOffsetYImmidiate( camera.GetAutoOffsetY() );
			}
		}
	}

	public void UpdateCameraZoom( bool immediate )
	{
		UpdateCameraZoom( m_CurrentAreaIndex, immediate );
	}

	/// <summary>
	/// カメラをエリアの開始位置に置きます.
	/// </summary>
	public void InitCamera( bool immediate, int areaIndex )
	{
		AreaInfo area = GetAreaInfo( areaIndex );
		appGameCameraFollow camera = GetFollowCamera();
		if( area != null && camera != null )
		{
			// x is the base position and y the area offset y, both shifted by the layer offset. z
			// is set to the area zoom instead.
			Vector3 pos = GetObjectLayer().offset + new Vector3( area.GetBasePos(), area.offset.y, 0.0f );
			pos.z = area.zoom;
			camera.SetPos( pos );
		}
	}

	/// <summary>
	/// カメラをエリアの開始位置へ向けます.
	/// </summary>
	public void DirectionCamera( int areaIndex )
	{
		AreaInfo area = GetAreaInfo( areaIndex );
		appGameCameraFollow camera = GetFollowCamera();
		if( area != null && camera != null )
		{
			camera.ChangeFollowTarget( GetObjectLayer().offset + new Vector3( area.GetBasePos(), area.offset.y, 0.0f ), false );
		}
	}

	/// <summary>
	/// 霧・環境光・ライトを areaIndex のエリアへ. immediate なら即座に, でなければ現在のエリアから補間.
	/// </summary>
	public void UpdateAreaEnv( int areaIndex, bool immediate )
	{
		AreaInfo area = GetAreaInfo( areaIndex );
		if( area == null ) return;
		if( immediate )
		{
			// Immediate rebuilds the environment from all areas, then jumps straight to this
			// area's values.
			m_Environment.Setup( m_Areas );
			m_Environment.UpdateParam( area );
		}
		else
		{
			// Blends from the current area's values to this area's.
			m_Environment.AreaSetup( m_CurrentAreaIndex, areaIndex );
		}
	}

	/// <summary>
	/// エリアのボス登場演出(ローカルチームに知らせます).
	/// </summary>
	public void DirectionBoss( int areaIndex, bool start )
	{
		AreaInfo area = GetAreaInfo( areaIndex );
		if( area != null && area.bossElements.Count > 0 && m_Team.isLocal )
		{
			m_Team.AddCheckPointBossAppearAlert();
		}
		// The boss enters with its start action, which turns its damage and attack hits on.
		if( area != null ) area.bossElements.ForEach( o => { appCharaBoss boss = o.GetOwner() as appCharaBoss; if( boss != null ) boss.RequestStartActionForce(); } );
	}

	/// <summary>
	/// 現在のエリアのボスが演出中か.
	/// </summary>
	public bool IsDirection()
	{
		AreaInfo area = GetCurrentArea();
		return area != null && area.bossElements.Exists( o => o.GetOwner() != null && o.GetOwner().IsDirection() );
	}

	/// <summary>
	/// 天候を有効にします. 天候が出るのは天候ブロックに入っているエリアだけ.
	/// </summary>
	public void OnWeather()
	{
		// Remembered so that EnterArea applies it again in each new area.
		m_Weather = true;
		appGameParam.BattleInfo info = appCommon.instance.battleInfo;
		AreaInfo area = GetCurrentArea();
		// Weather shows where it is forced, or where the area's block id is in the active list.
		bool active = area != null && ( info.weatherActiveForce || info.weatherActiveList.Contains( area.idNum ) );
		// Areas without weather get INVALID_WEATHER_ID, which clears any weather still showing.
		m_Team.weatherCtrl.SetWeather( active ? info.GetWeather() : appCommonParam.INVALID_WEATHER_ID );
	}

	public void OffWeather()
	{
		m_Weather = false;
		m_Team.weatherCtrl.SetWeather( appCommonParam.INVALID_WEATHER_ID );
	}
}
