/*
 * Extension methods that read and write typed values in the Photon custom property hashtables of
 * Player, Room and RoomInfo objects, each value under a fixed string key. Every getter checks that
 * the table exists and holds the key, casts the stored object to the expected type, and otherwise
 * returns a fallback such as 0, -1, an empty string or a NONE state. Setters change the object's
 * current table in place and then pass the whole table to SetCustomProperties. Troop and team
 * descriptions are stored as JSON text through sysJson. RoomInfo has getters only.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ExitGames.Client.Photon.LoadBalancing;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class appPhotonUtil
{
	////////////////////////////////////////////////////////////
	//// Player ////////////////////////////////////////////////

	// カスタムID
	public static string GetCustomId(this Player player)
	{
		// カスタムプロパティから取得
		Hashtable table = player.CustomProperties;
		// The cast throws InvalidCastException if something other than a string was stored under
		// "custom". A missing key gives an empty string, so callers cannot tell an unset id from
		// one set to empty.
		if(table != null && table.ContainsKey("custom")) {
			return (string)table["custom"];
		}
		return string.Empty;
	}

	public static void SetCustomId(this Player player, string id)
	{
		// The setter writes into the existing table and then sends it whole, so every key already
		// in it is sent again with the new one; when the table is null nothing is written and null
		// is passed on.
		Hashtable table = player.CustomProperties;
		if(table != null) {
			table["custom"] = id;
		}
		player.SetCustomProperties(table);
	}

	// ユーザID
	public static long GetUserId(this Player player)
	{
		// カスタムプロパティから取得
		Hashtable table = player.CustomProperties;
		if(table != null && table.ContainsKey("user_id")) {
			// Unboxing needs the stored object to be exactly a boxed long, which SetUserId writes;
			// a boxed int under this key would throw InvalidCastException.
			return (long)table["user_id"];
		}
		// 0 stands for no user id set.
		return 0;
	}

	public static void SetUserId(this Player player, long id)
	{
		Hashtable table = player.CustomProperties;
		if(table != null) {
			table["user_id"] = id;
		}
		player.SetCustomProperties(table);
	}

	// ステータス

	public static appTeamPlayer.State GetState(this Player player)
	{
		// カスタムプロパティから取得
		Hashtable table = player.CustomProperties;
		if(table != null && table.ContainsKey("state")) {
			// SetState stores the enum as an int, so the value is unboxed as int first and then
			// converted back to the enum.
			return (appTeamPlayer.State)(int)table["state"];
		}
		return appTeamPlayer.State.NONE;
	}

	public static void SetState(this Player player, appTeamPlayer.State state)
	{
		Hashtable table = player.CustomProperties;
		if(table != null) {
			// Storing a plain int keeps the table free of game enum types; GetState reverses this
			// cast.
			table["state"] = (int)state;
		}
		player.SetCustomProperties(table);
	}

	// HP上限

	public static float GetLifeMax(this Player player)
	{
		// カスタムプロパティから取得
		Hashtable table = player.CustomProperties;
		if(table != null && table.ContainsKey("lifeMax")) {
			// The value must be a boxed float, as SetLifeMax stores it; a double or int under
			// "lifeMax" would throw on unboxing.
			return (float)table["lifeMax"];
		}
		return 0.0f;
	}

	public static void SetLifeMax(this Player player, float life)
	{
		Hashtable table = player.CustomProperties;
		if(table != null) {
			table["lifeMax"] = life;
		}
		player.SetCustomProperties(table);
	}

	// 速度

	public static float GetSpeed(this Player player)
	{
		// カスタムプロパティから取得
		Hashtable table = player.CustomProperties;
		if(table != null && table.ContainsKey("speed")) {
			// Speed uses the same float unboxing rule; a missing key reads as 0.
			return (float)table["speed"];
		}
		return 0.0f;
	}

	public static void SetSpeed(this Player player, float speed)
	{
		Hashtable table = player.CustomProperties;
		if(table != null) {
			table["speed"] = speed;
		}
		player.SetCustomProperties(table);
	}

	// HP

	public static float GetLife(this Player player)
	{
		// カスタムプロパティから取得
		Hashtable table = player.CustomProperties;
		if(table != null && table.ContainsKey("life")) {
			// Current life and maximum life sit under separate keys, "life" and "lifeMax", and
			// each must be set on its own.
			return (float)table["life"];
		}
		return 0.0f;
	}

	public static void SetLife(this Player player, float life)
	{
		Hashtable table = player.CustomProperties;
		if(table != null) {
			table["life"] = life;
		}
		player.SetCustomProperties(table);
	}

	// 兵種

	public static void SetTroops(this Player player, string customId, appTeamPlayer.Desc playerDesc)
	{
		Hashtable table = player.CustomProperties;
		if(table != null) {
			// JSON情報を文字列として保存する
			sysJson json = playerDesc.Encode();
			// If Encode returns null, the "troops" entry keeps its old value, but the table is
			// still sent.
			if(json != null) {
				// The description is kept as JSON text, which GetTroops parses back into a Desc.
				table["troops"] = json.Print();
			}
		}
		player.SetCustomProperties(table);
	}

	public static appTeamPlayer.Desc GetTroops(this Player player)
	{
		// カスタムプロパティから取得
		Hashtable table = player.CustomProperties;
		// Callers get null when the key is missing or the parsed JSON has no entries, so the
		// result must be null-checked.
		if(table != null && table.ContainsKey("troops")) {
			// JSON文字列データからデコードする
			sysJson json = new sysJson((string)table["troops"]);
			if(json != null && json.count > 0) {
				appTeamPlayer.Desc playerDesc = new appTeamPlayer.Desc();
				// A fresh Desc is filled from the parsed JSON, so each call returns a new object
				// and not a shared one.
				playerDesc.Decode(json);
				return playerDesc;
			}
		}
		return null;
	}

	// 攻撃力

	public static float GetAtkMax(this Player player, appCommonParam.AttrType attrType)
	{
		string attrName = string.Empty;

		// Each attribute maps to its own key, for example WATER to "atkWater". This switch must
		// stay in step with the one in SetAtkMax, or values written under one key are read from
		// another.
		switch(attrType)
		{
			case appCommonParam.AttrType.FIRE:			attrName = "atkFire"; break;
			case appCommonParam.AttrType.WATER:			attrName = "atkWater"; break;
			case appCommonParam.AttrType.FOREST:		attrName = "atkForest"; break;
			case appCommonParam.AttrType.LIGHT:			attrName = "atkLight"; break;
			case appCommonParam.AttrType.DARK:			attrName = "atkDark"; break;
			// An attribute with no key returns 0 without reading the table.
			default:									return 0.0f;
		}

		// カスタムプロパティから取得
		Hashtable table = player.CustomProperties;
		if(table != null && table.ContainsKey(attrName)) {
			return (float)table[attrName];
		}
		return 0.0f;
	}

	public static void SetAtkMax(this Player player, float atk, appCommonParam.AttrType attrType)
	{
		string attrName = string.Empty;

		switch(attrType)
		{
			case appCommonParam.AttrType.FIRE:			attrName = "atkFire"; break;
			case appCommonParam.AttrType.WATER:			attrName = "atkWater"; break;
			case appCommonParam.AttrType.FOREST:		attrName = "atkForest"; break;
			case appCommonParam.AttrType.LIGHT:			attrName = "atkLight"; break;
			case appCommonParam.AttrType.DARK:			attrName = "atkDark"; break;
			// For an unmapped attribute the method returns before SetCustomProperties, so nothing
			// is sent.
			default:									return;
		}

		Hashtable table = player.CustomProperties;
		if(table != null) {
			table[attrName] = atk;
		}

		player.SetCustomProperties(table);
	}

	// リーダー

	public static float GetLeaderExHP(this Player player)
	{
		// カスタムプロパティから取得
		Hashtable table = player.CustomProperties;
		// Player leader bonuses use the keys "exHP", "exAtk" and "exSpd", not the
		// "leaderExHp"-style keys read from Room and RoomInfo.
		if(table != null && table.ContainsKey("exHP")) {
			return (float)table["exHP"];
		}
		return 0;
	}

	public static void SetLeaderExHP(this Player player, float value)
	{
		Hashtable table = player.CustomProperties;
		if(table != null) {
			table["exHP"] = value;
		}
		player.SetCustomProperties(table);
	}

	public static float GetLeaderExAtk(this Player player)
	{
		// カスタムプロパティから取得
		Hashtable table = player.CustomProperties;
		if(table != null && table.ContainsKey("exAtk")) {
			return (float)table["exAtk"];
		}
		return 0;
	}

	public static void SetLeaderExAtk(this Player player, float value)
	{
		Hashtable table = player.CustomProperties;
		if(table != null) {
			table["exAtk"] = value;
		}
		player.SetCustomProperties(table);
	}

	public static float GetLeaderExSpd(this Player player)
	{
		// カスタムプロパティから取得
		Hashtable table = player.CustomProperties;
		if(table != null && table.ContainsKey("exSpd")) {
			return (float)table["exSpd"];
		}
		return 0;
	}

	public static void SetLeaderExSpd(this Player player, float value)
	{
		Hashtable table = player.CustomProperties;
		if(table != null) {
			table["exSpd"] = value;
		}
		player.SetCustomProperties(table);
	}

	////////////////////////////////////////////////////////////
	//// Room //////////////////////////////////////////////////

	// 版数
	public static string GetVersion(this Room room)
	{
		// カスタムプロパティから取得
		Hashtable table = room.CustomProperties;
		if(table != null && table.ContainsKey("ver")) {
			return (string)table["ver"];
		}
		// The fallback here is "0.0.0", while RoomInfo.GetVersion returns an empty string, so a
		// version check sees a different default depending on which object it reads.
		return "0.0.0";
	}

	// パスコード
	public static int GetPass(this Room room)
	{
		// カスタムプロパティから取得
		Hashtable table = room.CustomProperties;
		if(table != null && table.ContainsKey("pass")) {
			return (int)table["pass"];
		}
		// -1 marks a room with no "pass" entry.
		return -1;
	}

	// マスタークライアント
	public static Player GetHost(this Room room)
	{
		// The host is found by matching the room's "owner" property against each player's "custom"
		// property. For example, with owner "abc" and players whose custom ids are "" and "abc",
		// the second player is returned. The result is null if the owner is empty or no player
		// matches.
		string ownerGuid = room.GetOwner();
		if(!string.IsNullOrEmpty(ownerGuid)) {
			List<Player> playerList = room.GetPlayerList();
			for(int i = 0; i < playerList.Count; i++) {
				// The first match in GetPlayerList order wins if two players share a custom id.
				if(ownerGuid == playerList[i].GetCustomId()) {
					return playerList[i];
				}
			}
		}
		return null;
	}

	// シード
	public static int GetSeed(this Room room)
	{
		// カスタムプロパティから取得
		Hashtable table = room.CustomProperties;
		// 0 is returned both for a missing seed and for a stored seed of 0.
		if(table != null && table.ContainsKey("seed")) {
			return (int)table["seed"];
		}
		return 0;
	}

	// オーナーID（GUID）
	public static string GetOwner(this Room room)
	{
		// カスタムプロパティから取得
		Hashtable table = room.CustomProperties;
		if(table != null && table.ContainsKey("owner")) {
			return (string)table["owner"];
		}
		return string.Empty;
	}

	// 蘇生数
	public static int GetReviveNum(this Room room)
	{
		// カスタムプロパティから取得
		Hashtable table = room.CustomProperties;
		if(table != null && table.ContainsKey("revive")) {
			return (int)table["revive"];
		}
		return 0;
	}

	public static void SetReviveNum(this Room room, int num)
	{
		Hashtable table = room.CustomProperties;
		if(table != null) {
			// The revive count is stored as a boxed int, matching the int unboxing in
			// GetReviveNum.
			table["revive"] = num;
		}

		room.SetCustomProperties(table);
	}

	// 部屋状態
	public static appTeamManager.MasterState GetState(this Room room)
	{
		// カスタムプロパティから取得
		Hashtable table = room.CustomProperties;
		// The room's "state" lives in the room table, apart from each player's "state" key, and is
		// read as an int and then converted to MasterState.
		if(table != null && table.ContainsKey("state")) {
			return (appTeamManager.MasterState)(int)table["state"];
		}
		return appTeamManager.MasterState.NONE;
	}

	public static void SetState(this Room room, appTeamManager.MasterState state)
	{
		Hashtable table = room.CustomProperties;
		if(table != null) {
			table["state"] = (int)state;
		}

		room.SetCustomProperties(table);
	}

	// マップ名
	public static string GetMapName(this Room room)
	{
		// カスタムプロパティから取得
		Hashtable table = room.CustomProperties;
		if(table != null && table.ContainsKey("map")) {
			return (string)table["map"];
		}
		return string.Empty;
	}

	// マスタークライアントのプレイヤー
	public static Player GetMasterPlayer(this Room room)
	{
		// The result comes from Photon's IsMasterClient flag and not from the "owner" property
		// used by GetHost, so the two methods are not tied to the same data.
		foreach(var obj in room.Players)
		{
			if(obj.Value.IsMasterClient) {
				return obj.Value;
			}
		}
		return null;
	}

	// ID指定でプレイヤー取得
	public static Player GetPlayer(this Room room, int id)
	{
		// This is a linear scan by actor ID that returns null when no player in the room has that
		// ID.
		foreach(var obj in room.Players)
		{
			if(obj.Value.ID == id) {
				return obj.Value;
			}
		}
		return null;
	}

	// プレイヤーリストを取得
	public static List<Player> GetPlayerList(this Room room)
	{
		// A new list is built on every call, so adding to or removing from it does not change
		// room.Players.
		List<Player> playerList = new List<Player>();
		foreach(var obj in room.Players)
		{
			playerList.Add(obj.Value);
		}
		return playerList;
	}

	// チーム
	public static void SetTeamDesc(this Room room, appTeam.Desc desc)
	{
		Hashtable table = room.CustomProperties;
		if(table != null) {
			// The team description is stored as JSON text under "team", and GetTeamDesc parses it
			// back.
			table["team"] = desc.Encode().Print();
		}
		room.SetCustomProperties(table);
	}

	public static appTeam.Desc GetTeamDesc(this Room room)
	{
		Hashtable table = room.CustomProperties;
		if(table != null && table.ContainsKey("team")) {
			// Unlike GetTroops, the JSON is passed to the Desc constructor without checking its
			// entry count.
			return new appTeam.Desc(new sysJson((string)table["team"]));
		}
		return null;
	}

	// ユーザID
	public static long GetUserId(this Room room)
	{
		// カスタムプロパティから取得
		Hashtable table = room.CustomProperties;
		// The room key is "userId", not the "user_id" key used on players, and -1 is returned when
		// it is missing.
		if(table != null && table.ContainsKey("userId")) {
			return (long)table["userId"];
		}
		return -1;
	}

	// リーダーID
	public static long GetLeaderId(this Room room)
	{
		// カスタムプロパティから取得
		Hashtable table = room.CustomProperties;
		if(table != null && table.ContainsKey("leaderId")) {
			return (long)table["leaderId"];
		}
		return -1;
	}

	// リーダーレベル
	public static int GetLeaderLevel(this Room room)
	{
		// カスタムプロパティから取得
		Hashtable table = room.CustomProperties;
		if(table != null && table.ContainsKey("leaderLevel")) {
			return (int)table["leaderLevel"];
		}
		return -1;
	}

	// リーダーHP追加
	public static float GetLeaderExHp(this Room room)
	{
		// カスタムプロパティから取得
		Hashtable table = room.CustomProperties;
		if(table != null && table.ContainsKey("leaderExHp")) {
			return (float)table["leaderExHp"];
		}
		// Room leader bonus getters fall back to -1.0f, while the RoomInfo versions fall back to
		// 0.0f.
		return -1.0f;
	}

	// リーダー攻撃力追加
	public static float GetLeaderExAt(this Room room)
	{
		// カスタムプロパティから取得
		Hashtable table = room.CustomProperties;
		if(table != null && table.ContainsKey("leaderExAt")) {
			return (float)table["leaderExAt"];
		}
		return -1.0f;
	}

	// リーダー速度追加
	public static float GetLeaderExSp(this Room room)
	{
		// カスタムプロパティから取得
		Hashtable table = room.CustomProperties;
		if(table != null && table.ContainsKey("leaderExSp")) {
			return (float)table["leaderExSp"];
		}
		return -1.0f;
	}

	// リーダー運追加
	public static int GetLeaderLuck(this Room room)
	{
		// カスタムプロパティから取得
		Hashtable table = room.CustomProperties;
		if(table != null && table.ContainsKey("leaderLuck")) {
			return (int)table["leaderLuck"];
		}
		return -1;
	}

	// quest_idのセット
	public static void SetQuestId(this Room room, long questId)
	{
		Hashtable table = room.CustomProperties;
		// The quest id is written only when "quest_id" is already in the table, so this method
		// updates an existing entry but never adds one. In either case the table is sent.
		if(table != null && table.ContainsKey("quest_id")) {
			table["quest_id"] = questId;
		}

		room.SetCustomProperties(table);
	}

	public static long GetQuestId(this Room room)
	{
		// カスタムプロパティから取得
		Hashtable table = room.CustomProperties;
		if(table != null && table.ContainsKey("quest_id")) {
			// The stored value must be a boxed long, or unboxing throws; a missing key reads as 0.
			return (long)table["quest_id"];
		}
		return 0;
	}

	////////////////////////////////////////////////////////////
	//// RoomInfo //////////////////////////////////////////////

	// 版数
	public static string GetVersion(this RoomInfo roomInfo)
	{
		// カスタムプロパティから取得
		Hashtable table = roomInfo.CustomProperties;
		// RoomInfo carries the same "ver" key as Room, but its fallback is an empty string.
		if(table != null && table.ContainsKey("ver")) {
			return (string)table["ver"];
		}
		return string.Empty;
	}

	// パスコード
	public static int GetPass(this RoomInfo roomInfo)
	{
		// カスタムプロパティから取得
		Hashtable table = roomInfo.CustomProperties;
		// The same "pass" key and -1 fallback are used as in Room.GetPass.
		if(table != null && table.ContainsKey("pass")) {
			return (int)table["pass"];
		}
		return -1;
	}

	// 部屋の作成者
	public static string GetOwnerName(this RoomInfo roomInfo)
	{
		// カスタムプロパティから取得
		Hashtable table = roomInfo.CustomProperties;
		// The creator's name is read from "name". The owner guid under "owner" is kept separately
		// and is the value GetHost compares with players' custom ids.
		if(table != null && table.ContainsKey("name")) {
			return (string)table["name"];
		}
		return string.Empty;
	}

	public static string GetOwnerGuid(this RoomInfo roomInfo)
	{
		// カスタムプロパティから取得
		Hashtable table = roomInfo.CustomProperties;
		if(table != null && table.ContainsKey("owner")) {
			return (string)table["owner"];
		}
		return string.Empty;
	}

	// クエスト
	public static string GetQuestName(this RoomInfo roomInfo)
	{
		// カスタムプロパティから取得
		Hashtable table = roomInfo.CustomProperties;
		// The quest name under "quest" is a string, separate from the numeric "quest_id" that Room
		// uses.
		if(table != null && table.ContainsKey("quest")) {
			return (string)table["quest"];
		}
		return string.Empty;
	}

	// マップ名
	public static string GetMapName(this RoomInfo roomInfo)
	{
		// カスタムプロパティから取得
		Hashtable table = roomInfo.CustomProperties;
		if(table != null && table.ContainsKey("map")) {
			return (string)table["map"];
		}
		return string.Empty;
	}

	// ユーザID
	public static long GetUserId(this RoomInfo roomInfo)
	{
		// カスタムプロパティから取得
		Hashtable table = roomInfo.CustomProperties;
		if(table != null && table.ContainsKey("userId")) {
			return (long)table["userId"];
		}
		return -1;
	}

	// リーダーID
	public static long GetLeaderId(this RoomInfo roomInfo)
	{
		// カスタムプロパティから取得
		Hashtable table = roomInfo.CustomProperties;
		if(table != null && table.ContainsKey("leaderId")) {
			return (long)table["leaderId"];
		}
		return -1;
	}

	// リーダーレベル
	public static int GetLeaderLevel(this RoomInfo roomInfo)
	{
		// カスタムプロパティから取得
		Hashtable table = roomInfo.CustomProperties;
		// Leader level is unboxed as int; -1 means no leader data.
		if(table != null && table.ContainsKey("leaderLevel")) {
			return (int)table["leaderLevel"];
		}
		return -1;
	}

	// リーダーHP追加
	public static float GetLeaderExHp(this RoomInfo roomInfo)
	{
		// カスタムプロパティから取得
		Hashtable table = roomInfo.CustomProperties;
		// A missing leader bonus reads as 0.0f here, which adds nothing if the caller sums it.
		if(table != null && table.ContainsKey("leaderExHp")) {
			return (float)table["leaderExHp"];
		}
		return 0.0f;
	}

	// リーダー攻撃力追加
	public static float GetLeaderExAt(this RoomInfo roomInfo)
	{
		// カスタムプロパティから取得
		Hashtable table = roomInfo.CustomProperties;
		if(table != null && table.ContainsKey("leaderExAt")) {
			return (float)table["leaderExAt"];
		}
		return 0.0f;
	}

	// リーダー速度追加
	public static float GetLeaderExSp(this RoomInfo roomInfo)
	{
		// カスタムプロパティから取得
		Hashtable table = roomInfo.CustomProperties;
		if(table != null && table.ContainsKey("leaderExSp")) {
			return (float)table["leaderExSp"];
		}
		return 0.0f;
	}

	// リーダー運追加
	public static int GetLeaderLuck(this RoomInfo roomInfo)
	{
		// カスタムプロパティから取得
		Hashtable table = roomInfo.CustomProperties;
		if(table != null && table.ContainsKey("leaderLuck")) {
			// Luck is stored as an int, not a float like the other leader bonuses, and falls back
			// to -1.
			return (int)table["leaderLuck"];
		}
		return -1;
	}
}
