using UnityEngine;

using System;
using System.Text;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// プレイヤーの保存データ管理。
/// サーバとの通信で受け取ったデータなどを保存。
/// </summary>
public static class appPlayerPrefs
{
	//===============================
	//キーデータ
	public static string SYSTEM_KEY    = "SYSTEM";
	public static string PLAYER_KEY    = "PLAYER";
	public static string OPTION_KEY    = "OPTION";
	public static string SUSPEND_KEY   = "SUSPEND";
	public static string TUTORIAL_KEY  = "TUTORIAL";

	private static List<HaveState> m_CharaStateFlags = null;		//キャラクター既持ち状態フラグ
	private static List<HaveState> m_FriendStateFlags = null;		//助っ人既持ち状態フラグ
	private static List<long>      m_UnitLockData     = null;		//ユニットロック情報
	private static List<long>	   m_GoneQuestList    = null;	//プレイ済みクエスト(FQ終了判定用)
	private static List<long>	   m_NotAchievedMissionReadList = null;		//未達成ミッションで未読のものIDリスト(お知らせ表示用)
	private static List<long>	   m_AchievedMissionReadList    = null;		//達成済みミッションで未読のものIDリスト(お知らせ表示用)
	//===============================

	// 保存データ
	private static sysJson m_System   = null;
	private static sysJson m_Player   = null;
	private static sysJson m_Option   = null;
	private static sysJson m_Tutorial = null;
	private static sysJson m_Suspend  = null;

	public static sysJson systemJson {
		get { return m_System; }
	}
	public static sysJson playerJson {
		get { return m_Player; }
	}
	public static sysJson optionJson {
		get { return m_Option; }
	}
	public static sysJson tutorialJson {
		get { return m_Tutorial; }
	}
	public static sysJson suspendJson {
		get { return m_Suspend; }
	}

	// ログイン済みか
	public static bool isLogined {
		get { return appNetwork.instance.haveSID; }
	}

	public static bool isInit = false;

	// ロード
	public static void Initialize() {
		if (isInit) {
			return;
		}

		//初期化
		if (m_CharaStateFlags == null) {
			m_CharaStateFlags = new List<HaveState>();
		}
		if (m_FriendStateFlags == null) {
			m_FriendStateFlags = new List<HaveState>();
		}
		if (m_UnitLockData == null) {
			m_UnitLockData = new List<long>();
		}
		if (m_FirstGetCharas == null) {
			m_FirstGetCharas = new List<long>();
		}

		ownDeckNum = 5;
		if (ownDecks == null) {
			ownDecks = new UserDeckParam[ownDeckNum];
			for (int i=0 ; i<ownDeckNum ; i++) { ownDecks[i] = new UserDeckParam(); ownDecks[i].Clear(); }
		}
		collectionDataDict = new Dictionary<long, appNetworkElement.DataCharaCollection>();
		preBuddyPoint = new Dictionary<long, int>();
		Load();
		isInit = true;
	}

	// セーブ
	public static void Save() {
		SaveSystem();
		SavePlayer();
		SaveOption();
		SaveTutorial();
	}

	// ロード
	public static void Load() {
		LoadSystem();
		LoadPlayer();
		LoadOption();
		LoadTutorial();
		LoadSuspend();
	}

	//----------------------------------------------------------------
	// システム情報
	//----------------------------------------------------------------

	// セーブ
	public static void SaveSystem() {
		if (m_System != null) {
			sysSecurityPlayerPrefs.SetEncrypt(SYSTEM_KEY, m_System.Print());
			sysSecurityPlayerPrefs.Save();
		}
	}

	// ロード
	public static void LoadSystem() {
		// システムの保存先
		string system = sysSecurityPlayerPrefs.GetEncrypt(SYSTEM_KEY, string.Empty);
		if (!string.IsNullOrEmpty(system) && m_System == null) {
			m_System = new sysJson(system);
		}

		if (m_System == null || m_System.GetFieldString("_save_key_") != "system") {
			m_System = new sysJson(sysJson.Type.OBJECT);
			m_System.AddField("_save_key_", "system");
		}

		OnUpdateSystem();
	}

	// 削除
	public static void DeleteSystem() {
		m_System = null;

		sysSecurityPlayerPrefs.DeleteKey(SYSTEM_KEY);
		sysSecurityPlayerPrefs.Save();

		m_System = new sysJson(sysJson.Type.OBJECT);
		m_System.AddField("_save_key_", "system");

		isInit = false;
	}

	//  システム更新時に呼ばれます
	public static void OnUpdateSystem() {
	}

	// UUIDを作る
	public static string MakeUuid() {
		string uuid = sysUtilPlugin.CreateUUID();
		return uuid;
	}

	// UUIDを割り当てる
	public static void SetUuid(string value) {
		if (m_System != null) {
			m_System.SetField("uuid", value);
		}
	}

	// UUIDを返す
	public static string GetUuid() {
		return GetUuid(string.Empty);
	}

	public static string GetUuid(string defaultValue) {
		if (m_System != null) {
			return m_System.GetFieldString("uuid");
		}
		return defaultValue;
	}

	// 有効なUUIDか？
	public static bool IsValidUuid() {
		string uuid = GetUuid();

		return !string.IsNullOrEmpty(uuid);
	}

	// ローカルユーザIDを保持
	public static void SetLocalUserId(long value) {
		if (m_System != null) {
			m_System.SetField("userId", value);
		}
	}

	// ローカルユーザIDを保持
	public static long GetLocalUserId() {
		if (m_System != null && m_System.HasField("userId")) {
			return m_System.GetFieldLong("userId");
		}
		return -1;
	}

	/// <summary>
	/// 最後にログインしたユーザの契約ID(Kenjo2では「契約ユーザ/DeviceID」)を保存
	/// </summary>
	/// <param name="value"></param>
	public static void SetLastContractId(int value){
		if (m_System != null) {
			m_System.SetField ("lastContract" , value);
		}
	}

	/// <summary>
	/// 最後に起動した契約ID(UserDeviceID)を取得
	/// </summary>
	/// <returns></returns>
	public static int GetLastContractId(){
		if (m_System != null && m_System.HasField ("lastContract")) {
			return m_System.GetFieldInt ("lastContract");
		}
		return 0;
	}

	//----------------------------------------------------------------
	// プレイヤー情報
	//----------------------------------------------------------------

	// セーブ
	public static void SavePlayer() {
		m_Player = new sysJson(sysJson.Type.OBJECT);

		// 所持デッキ情報を保存(5つ)
		sysJson deckArray = new sysJson(sysJson.Type.ARRAY);
		for (int i=0 ; i<ownDeckNum ; i++) {	//配列で格納
			deckArray.Add(ownDecks[i].Encode());
		}
		m_Player.AddField("ownDeck", deckArray);
		m_Player.AddField("selectedDeckIndex", selectedDeckIndex);

		// バトルに送るデッキ構成情報
		m_Player.AddField("deck", deckData.Encode());
		// 部屋に入るためのPass
		m_Player.AddField("multiRoomPassEnable", multiRoomPassEnable);
		m_Player.AddField("multiRoomPasscode", multiRoomPasscode);

		// 課金情報を保存
		sysJson purchasesArray = new sysJson(sysJson.Type.ARRAY);
		foreach (Guid guid in purchaseInfoList.Keys) {
			if (-999 <= (int)purchaseInfoList[guid].GetStatus() && -990 > (int)purchaseInfoList[guid].GetStatus()) {
				continue;
			}
			if (PurchaseInfo.Status.RESPONSE_CHECK_WAIT <= purchaseInfoList[guid].GetStatus()) {
				continue;
			}
			purchasesArray.Add(purchaseInfoList[guid].Encode());
		}
		m_Player.AddField("purchaseInfoList", purchasesArray);

		// キャラクターフラグ
		sysJson added = new sysJson(sysJson.Type.ARRAY);
		if (added != null) {
			foreach (HaveState haveState in m_CharaStateFlags) {
				added.Add(haveState.Encode());
			}
		}
		m_Player.AddField("charaFlags", added);

		// 助っ人フラグ
		sysJson addedFriend = new sysJson(sysJson.Type.ARRAY);
		if (addedFriend != null) {
			foreach (HaveState haveState in m_FriendStateFlags) {
				addedFriend.Add(haveState.Encode());
			}
		}
		m_Player.AddField("friendFlags", addedFriend);

		// キャラクターロック情報
		sysJson lockSaveArray = new sysJson(sysJson.Type.ARRAY);
		if (m_UnitLockData != null && m_UnitLockData.Count > 0) {
			foreach (long charaId in m_UnitLockData) {
				lockSaveArray.Add(charaId);
			}
		}
		m_Player.AddField("charaLock", lockSaveArray);

		// 最初の一人に所持しているキャラID
		sysJson getArray = new sysJson(sysJson.Type.ARRAY);
		if (m_FirstGetCharas != null && m_FirstGetCharas.Count > 0) {
			foreach (long charaId in m_FirstGetCharas) {
				getArray.Add(charaId);
			}
		}
		m_Player.AddField("haveCharas", getArray);

		// 助っ人に借りているユニットID
		m_Player.AddField("friendRental", m_FriendRentalId);
		// 金銭年齢制限
		m_Player.AddField("moneyAge", (int)m_MoneyLimitAge);
		// フレンドコード
		m_Player.AddField("friendCode", m_FriendCode);
		// 紹介者フレンドコード
		m_Player.AddField("invite", m_InvitePlayerCode);

		// クリアーしたクエスト
		sysJson goneQuestArray = new sysJson(sysJson.Type.ARRAY);
		if (m_GoneQuestList != null && m_GoneQuestList.Count > 0) {
			foreach (long id in m_GoneQuestList) {
				goneQuestArray.Add(id);
			}
		}
		m_Player.AddField("goneQuest", goneQuestArray);

		// 未達成ミッションの未読IDリスト
		sysJson missionArray = new sysJson(sysJson.Type.ARRAY);
		if (m_NotAchievedMissionReadList != null && m_NotAchievedMissionReadList.Count > 0) {
			foreach (long id in m_NotAchievedMissionReadList) {
				missionArray.Add(id);
			}
		}
		m_Player.AddField("notAchievedMissionRead", missionArray);

		// 達成済みミッションのみの未読IDリスト
		missionArray = new sysJson(sysJson.Type.ARRAY);
		if (m_AchievedMissionReadList != null && m_AchievedMissionReadList.Count > 0) {
			foreach (long id in m_AchievedMissionReadList) {
				missionArray.Add(id);
			}
		}
		m_Player.AddField("achievedMissionRead", missionArray);

		// ガチャプレイ回数
		m_Player.AddField("gachaCnt", m_GachaPlayCount);

		// 初回起動
		m_Player.AddField("firstAwake", m_IsFirstAwake);

		// チュートリアルクリア後の招待フェーズ
		m_Player.AddField("invitePhase", m_InvitePhasePostTutorial);

		if (m_Player != null) {
			m_Player.AddField("_save_key_", "player");
			sysSecurityPlayerPrefs.SetEncrypt(PLAYER_KEY, m_Player.Print());
			sysSecurityPlayerPrefs.Save();
		}
	}

	//ロード(データ移行後の強制ロードも含む)
	public static void LoadPlayer() {
		// プレイヤー情報の保存先
		string player = sysSecurityPlayerPrefs.GetEncrypt(PLAYER_KEY, string.Empty);
		if (!string.IsNullOrEmpty(player)) {
			m_Player = new sysJson(player);
		}

		UpdatePlayer();
	}

	public static void LoadPlayerFromJson(sysJson json) {
		m_Player = json;

		UpdatePlayer();
	}

	private static void UpdatePlayer() {
		if (m_Player != null) {
			var deckJson = m_Player.GetField("ownDeck");
			if (deckJson != null && deckJson.count > 0) {
				int index = 0;
				foreach (var pair in deckJson.dict) {
					ownDecks[index].Decode(pair.Value);
					index++;
				}
			}
			selectedDeckIndex = m_Player.GetFieldInt("selectedDeckIndex");

			deckData.Decode(m_Player.GetField("deck"));

			multiRoomPassEnable = m_Player.GetFieldBool("multiRoomPassEnable", false);
			multiRoomPasscode = m_Player.GetFieldInt("multiRoomPasscode", -1);
			// 購入情報
			purchaseInfoList.Clear();
			sysJson purchasesArray = m_Player.GetField("purchaseInfoList");
			if (purchasesArray != null && purchasesArray.count > 0) {
				foreach(var pair in purchasesArray.dict){
					Guid guid = new Guid(pair.Value.GetFieldString("guid"));
					PurchaseInfo data = new PurchaseInfo(guid);
					data.Decode(pair.Value);

					// 同じキーが存在すると、Addで例外をはくので
					if (purchaseInfoList.ContainsKey(data.guid)) {
						purchaseInfoList[data.guid] = data;
					}
					else {
						purchaseInfoList.Add(data.guid, data);
					}
				}
			}

			// 新規入手
			if (m_CharaStateFlags == null) {
				m_CharaStateFlags = new List<HaveState>();
			}
			m_CharaStateFlags.Clear();
			sysJson added = m_Player.GetField("charaFlags");
			if (added != null) {
				foreach (var pair in added.dict) {
					HaveState flag = new HaveState(pair.Value);
					m_CharaStateFlags.Add(flag);
				}
			}

			// 助っ人新規入手
			if (m_FriendStateFlags == null) {
				m_FriendStateFlags = new List<HaveState>();
			}
			m_FriendStateFlags.Clear();
			sysJson addedFriend = m_Player.GetField("friendFlags");
			if (addedFriend != null) {
				foreach (var pair in addedFriend.dict) {
					HaveState flag = new HaveState(pair.Value);
					m_FriendStateFlags.Add(flag);
				}
			}

			// キャラロック
			if (m_UnitLockData == null) {
				m_UnitLockData = new List<long>();
			}
			m_UnitLockData.Clear();
			sysJson lockArray = m_Player.GetField("charaLock");
			if (lockArray != null && lockArray.count > 0) {
				foreach (var pair in lockArray.dict) {
					m_UnitLockData.Add(pair.Value.l);
				}
				m_UnitLockData.Sort();
			}

			// 最初の一人に所持しているキャラID
			if (m_FirstGetCharas == null) {
				m_FirstGetCharas = new List<long>();
			}
			m_FirstGetCharas.Clear();
			sysJson haveArray = m_Player.GetField("haveCharas");
			if (haveArray != null && haveArray.count > 0) {
				foreach (var pair in haveArray.dict) {
					m_FirstGetCharas.Add(pair.Value.l);
				}
				m_FirstGetCharas.Sort();
			}

			// 助っ人キャラID
			if (m_Player.HasField("friendRental")) {
				m_FriendRentalId = m_Player.GetFieldLongSafe("friendRental", 0);
			}
			// 金銭年齢制限
			m_MoneyLimitAge = (MoneyLimitAge)m_Player.GetFieldInt("moneyAge", 0);
			// フレンドコード
			m_FriendCode = m_Player.GetFieldLong("friendCode", 0);
			// 紹介者フレンドコード
			m_InvitePlayerCode = m_Player.GetFieldLong("invite", 0);

			// プレイ済みクエスト
			if (m_GoneQuestList == null) {
				m_GoneQuestList = new List<long>();
			}
			m_GoneQuestList.Clear();
			sysJson goneQuestArray = m_Player.GetField("goneQuest");
			if (goneQuestArray != null && goneQuestArray.count > 0) {
				foreach (var pair in goneQuestArray.dict) {
					m_GoneQuestList.Add(pair.Value.l);
				}
			}

			// 未達成ミッションの未読IDリスト
			if (m_NotAchievedMissionReadList == null) {
				m_NotAchievedMissionReadList = new List<long>();
			}
			m_NotAchievedMissionReadList.Clear();
			sysJson missionArray = m_Player.GetField("notAchievedMissionRead");
			if (missionArray != null && missionArray.count > 0) {
				foreach (var pair in missionArray.dict) {
					m_NotAchievedMissionReadList.Add(pair.Value.l);
				}
			}

			// 達成済みミッションのみの未読IDリスト
			if (m_AchievedMissionReadList == null) {
				m_AchievedMissionReadList = new List<long>();
			}
			m_AchievedMissionReadList.Clear();
			missionArray = m_Player.GetField("achievedMissionRead");
			if (missionArray != null && missionArray.count > 0) {
				foreach (var pair in missionArray.dict) {
					m_AchievedMissionReadList.Add(pair.Value.l);
				}
			}

			// ガチャプレイ回数
			m_GachaPlayCount = m_Player.GetFieldInt("gachaCnt");

			// 初回起動
			m_IsFirstAwake = m_Player.GetFieldBool("firstAwake", true);

			// アプリ招待チュートリアルクリア後の招待フェーズ
			m_InvitePhasePostTutorial = m_Player.GetFieldInt("invitePhase", 14);
		}

		// 正常にデータが保存されていない場合は新規でデータを作成
		if (m_Player == null || m_Player.GetFieldString("_save_key_") != "player") {
			m_Player = new sysJson(sysJson.Type.OBJECT);
			m_Player.AddField("_save_key_", "player");
		}

		OnUpdatePlayer();
	}

	// 削除
	public static void DeletePlayer() {
		m_Player = null;
		deckData.Clear();
		purchaseInfoList.Clear();
		sysSecurityPlayerPrefs.DeleteKey(PLAYER_KEY);
		sysSecurityPlayerPrefs.Save();
		isInit = false;
	}

	public static void OnUpdatePlayer() {
	}

	//初回起動フラグ
	private static bool	m_IsFirstAwake		= true;
	public static bool IsFirstAwake() { return m_IsFirstAwake; }
	// 初回起動したときに呼ぶ
	public static void OffFirstAwake() {
		m_IsFirstAwake = false;
		SavePlayer();
	}
	

	// ユーザー名を取得
	public static string GetUserName() {
		return playerData.name == null ? string.Empty : playerData.name;
	}

	// ユーザーIDを取得
	public static long GetUserId() {
		return playerData.id;
	}

	// フレンドコードを設定
	public static void SetFriendCode(long friendCode) {
		m_FriendCode = friendCode;
	}

	// フレンドコードを取得
	public static long GetFriendCode() {
		if (m_FriendCode <= 0) {
			m_FriendCode = playerData.friend_code;
		}
		return m_FriendCode;
	}

	/// <summary>
	/// スタミナの現在値
	/// </summary>
	public static int GetStamina() {
		int max = GetStaminaMax();
		float recoverSec = appCommonParam.GetConstFloat(appCommonParam.Category.SYSTEM, appCommonParam.STAMINA);
		long remainSec = GetStaminaRecoverTimeSec();
		if (remainSec <= 0) {
			return max;
		}
		return max - Mathf.CeilToInt(remainSec / recoverSec);
	}

	/// <summary>
	/// ランクによるスタミナの最大値
	/// </summary>
	public static int GetStaminaMax() {
		if (appNetworkUtil.IsValidServerId(playerData.id)) {
			appPlayerParam.Rank rank = appPlayerParam.GetRank(playerData.rank);
			if (rank != null) {
				return rank.GetStmn();
			}
		}
		return 0;
	}

	/// <summary>
	/// スタミナ回復時刻までの秒数
	/// </summary>
	public static long GetStaminaRecoverTimeSec() {
		long recoverAt = playerData.stamina_recover_at;
		return appNetworkUtil.GetElapsedTime(recoverAt);
	}

	/// <summary>
	/// キャラクターデータの設定
	/// </summary>
	public static void SetCharaData(appNetworkElement.DataChara[] datas) {
		if (datas == null || datas.Length <= 0) {
			appDebugMenu.LogError("キャラデータ null か空 @ SetCharaData()");
			return;
		}

		for (int i=0, max=datas.Length ; i<max ; i++) {
			//不正なidのデータはフィルタリングする
			if(!appNetworkUtil.IsValidServerId(datas[i].id)) {
				continue;
			}
			appNetworkElement.DataChara data = datas[i];
			appCharaParam.Data param = datas[i].param.root as appCharaParam.Data;
			if(param == null) {
				continue;
			}
			//拡張の最大値によってクランプ
			data.extend_hp = (int)Mathf.Clamp((int)data.extend_hp, 0f, param.GetExtLifeMax());
			data.extend_attack = (int)Mathf.Clamp((int)data.extend_attack, 0f, param.GetExtAtkMax());
			data.extend_speed = (int)Mathf.Clamp((int)data.extend_speed, 0f, param.GetExtSpdMax());

			//リミット値によってクランプ
			appRarityParam.Rarity rarity = appRarityParam.GetRarityParam(param.GetRarity());
			if (rarity != null) {
				//通常のラックMAX
				data.luck = Mathf.Clamp(data.luck, 1, rarity.GetLuckMax());
				//リミットブレイク付与値
				data.bonus_luck = Mathf.Clamp(data.bonus_luck, 0, rarity.GetBonusLuck());
				//強化合成付与値
				data.extend_luck = Mathf.Clamp(data.extend_luck, 0, rarity.GetExtendLuckMax());
			}
			datas[i] = data;
		}

		charaDatas = datas;
		UpdateCharaFlagAll();
	}

	/// <summary>
	/// 指定したIDのキャラクターを持っているか
	/// </summary>
	public static bool HaveCharaData(long id) {
		if (charaDatas != null) {
			foreach (appNetworkElement.DataChara data in charaDatas) {
				if (data.id == id) {
					return true;
				}
			}
		}
		return false;
	}

	public static bool SearchCharaData(long id, Func<appNetworkElement.DataChara, bool> condition) {
		if (condition == null) {
			return HaveCharaData(id);
		}

		foreach (appNetworkElement.DataChara data in charaDatas) {
			if (data.char_id == id && condition.Invoke(data)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 指定したIDのキャラクターを持っているか
	/// 持っていたらデータも返す
	/// </summary>
	public static bool TryGetCharaData(long id, out appNetworkElement.DataChara data) {
		data = new appNetworkElement.DataChara();
		if (charaDatas != null) {
			foreach (appNetworkElement.DataChara item in charaDatas) {
				if (item.id == id) {
					data = item;
					return true;
				}
			}
		}
		return false;
	}

	public static bool TrySearchCharaData(long id, out appNetworkElement.DataChara data, Func<appNetworkElement.DataChara, bool> condition) {
		if (condition == null) {
			return TryGetCharaData(id, out data);
		}

		data = new appNetworkElement.DataChara();
		foreach (appNetworkElement.DataChara item in charaDatas) {
			if (item.char_id == id && condition.Invoke(item)) {
				data = item;
				return true;
			}
		}
		return false;
	}

	public static bool TryGetItemData(long id, out appNetworkElement.DataItem data) {
		data = new appNetworkElement.DataItem();
		appNetworkElement.DataItem[] items = playerData.items;
		if (items == null) {
			return false;
		}

		foreach (appNetworkElement.DataItem item in items) {
			if (item.item_id == id) {
				data = item;
				return true;
			}
		}
		return false;
	}

	public static bool TryGetFriendData(long id, out appNetworkElement.DataFriend data) {
		data = new appNetworkElement.DataFriend();
		if (buddyFriend != null) {
			foreach (BuddyInfo item in buddyFriend) {
				if (item.data.friend_user.id == id) {
					data = item.data;
					return true;
				}
			}
		}
		return false;
	}

	public static bool TryGetReceivedFriendData(long id, out appNetworkElement.DataFriend data) {
		data = new appNetworkElement.DataFriend();
		if (receivedFriendDatas != null) {
			foreach (appNetworkElement.DataFriend item in receivedFriendDatas) {
				if (item.friend_user.id == id) {
					data = item;
					return true;
				}
			}
		}
		return false;
	}

	public static bool TryGetBuddyData(long id, out appNetworkElement.DataFriend data) {
		data = new appNetworkElement.DataFriend();

		//フレンド一覧から探す
		if (buddyFriend != null && buddyFriend.Length > 0) {
			foreach (var friend in buddyFriend) {
				var buddy = friend.data;
				if (buddy.friend_user.id == id) {
					data = buddy;
					return true;
				}
			}
		}
		//フレンド以外一覧から探す
		if (buddyOther != null && buddyOther.Length > 0) {
			foreach (var other in buddyOther) {
				var buddy = other.data;
				if (buddy.friend_user.id == id) {
					data = buddy;
					return true;
				}
			}
		}
		return false;
	}

	public static bool TryGetBuddyData(long id, out appPlayerPrefs.BuddyInfo data) {
		data = null;

		//フレンド一覧から探す
		if (buddyFriend != null && buddyFriend.Length > 0) {
			foreach (var friend in buddyFriend) {
				var buddy = friend.data;
				if (buddy.friend_user.id == id) {
					data = friend;
					return true;
				}
			}
		}
		//フレンド以外一覧から探す
		if (buddyOther != null && buddyOther.Length > 0) {
			foreach (var other in buddyOther) {
				var buddy = other.data;
				if (buddy.friend_user.id == id) {
					data = other;
					return true;
				}
			}
		}
		return false;
	}

	///////////////////////////////////
	///////////////////////////////////

	/// <summary>
	/// イベント
	/// </summary>
	public static void SetStageEventData (appNetworkElement.DataStageEvent[] stageEvents) {
		if (stageEvents == null || stageEvents.Length <= 0) {
			appDebugMenu.LogError("イベントデータがnull か 空 @ SetStageEventData()");
			return;
		}
		if (!appEventParam.isValid) {
			appEventParam.Initialize();
		}
		appEventParam.Load(stageEvents);
	}

	/// <summary>
	/// 初心者セール対象データのセット
	/// </summary>
	public static void SetBegginerBonusData(appNetworkElement.DataBillingProductBeginnerBonus[] bonuses) {
		beginnerBonusDatas = bonuses;

		if (!appEventParam.isValid) {
			appEventParam.Initialize();
		}

		if (beginnerBonusDatas != null && beginnerBonusDatas.Length > 0) {
			foreach (appNetworkElement.DataBillingProductBeginnerBonus bonus in beginnerBonusDatas) {
				appProductParam.AddDataBonusReward(bonus.GetParamInfo());
			}
		}
	}

	/// <summary>
	/// 初心者セール対象が存在するか否か
	/// </summary>
	public static bool IsExistBegginerBonusData() {
		string platform = "android";
#if UNITY_IOS
		platform = "ios";
#else
		platform = "android";
#endif
		if (beginnerBonusDatas != null && beginnerBonusDatas.Length > 0) {
			foreach (appNetworkElement.DataBillingProductBeginnerBonus bonus in beginnerBonusDatas) {
				if (!bonus.product_id.Contains(platform)) {
					continue;
				}
				if (bonus.enable) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// 初心者セール対象情報の更新：購入完了したらデータを削除する。
	/// </summary>
	public static void UpdateBegginerBonusData(string productId) {
		if (beginnerBonusDatas != null && beginnerBonusDatas.Length > 0) {
			for (int i=0,max=beginnerBonusDatas.Length ; i<max ; i++) {
				if (beginnerBonusDatas[i].product_id == productId) {
					beginnerBonusDatas[i].enable = false;
					appProductParam.SetDisableBonusData(productId);
				}
			}
		}
	}

	/// <summary>
	/// ミッション情報セット
	/// </summary>
	public static void SetAchievementProgressData (appNetworkElement.DataAchievementProgress[] datas) {
		if (datas == null || datas.Length <= 0) {
			appDebugMenu.LogError("ミッション進捗データがnullか空");
			progressQuest.Clear();
			progressOther.Clear();
			return;
		}

		progressQuest.Clear();
		progressOther.Clear();
		for (int i=0, max=datas.Length ; i<max ; i++) {
			//ミッション種別
			appAchievementParam.Condition type = datas[i].type;
			if (type == appAchievementParam.Condition.None) {
				continue;
			}
			if (type == appAchievementParam.Condition.QuestClear) {
				if (!progressQuest.ContainsKey(datas[i].quest_id)) {
					progressQuest.Add(datas[i].quest_id, datas[i]);
				}
				else {
					appDebugMenu.LogError("重複したクエストID ミッション進捗 >> " + datas[i].quest_id);
				}
			}
			else if (type == appAchievementParam.Condition.OpenCollection) {
				progressCollect = datas[i];
			}
			else {
				progressOther.Add(datas[i]);
			}
		}
	}

	/// <summary>
	/// クエストミッション情報
	/// </summary>
	public static Dictionary<long, appNetworkElement.DataAchievementProgress> progressQuest = new Dictionary<long, appNetworkElement.DataAchievementProgress>();
	/// <summary>
	/// その他ミッション情報
	/// </summary>
	public static List<appNetworkElement.DataAchievementProgress> progressOther = new List<appNetworkElement.DataAchievementProgress>();

	/// <summary>
	/// ミッションの進捗値と目標値を取得
	/// </summary>
	public static bool GetAchievementProgressValues(appAchievementParam.Data data, out int now, out int max) {
		now = 0;
		max = 0;
		if (data == null) {
			return false;
		}

		// クエストクリア
		if (data.conditionType == appAchievementParam.Condition.QuestClear) {
			if (progressQuest == null) {
				return true;
			}
			max = data.GetConditionValueSafe(1);
			long questId = data.GetConditionValueSafe(0);
			if (progressQuest.ContainsKey(questId)) {
				now = progressQuest[questId].count;
			}
			return true;
		}
		// 図鑑
		if (data.conditionType == appAchievementParam.Condition.OpenCollection) {
			now = progressCollect.count;
			max = data.GetConditionValueSafe(0);
			return true;
		}

		switch (data.conditionType) {
		case appAchievementParam.Condition.MultiQuestClear:
			now = playerData.multi_quest_count;
			max = data.GetConditionValueSafe(0);
			return true;
		case appAchievementParam.Condition.TotalLoginCount:
			now = playerData.logincount;
			max = data.GetConditionValueSafe(0);
			return true;
		case appAchievementParam.Condition.AttainUnitLevelMax:
		case appAchievementParam.Condition.EvolveUnit:
			{
				max = data.GetConditionValueSafe(1);
				List<appNetworkElement.DataAchievementProgress> progresses = progressOther.FindAll(delegate(appNetworkElement.DataAchievementProgress o) {
					return o.type == data.conditionType;
				});
				if (progresses == null || progresses.Count <= 0) {
					return true;
				}
				// 指定レアリティ以上の進捗
				int rarity = data.GetConditionValueSafe(0);
				appNetworkElement.DataAchievementProgress progress = progresses.Find(delegate(appNetworkElement.DataAchievementProgress o) {
					return o.rarity >= rarity;
				});
				now = progress.count;
				return true;
			}
		default:
			return false;
		}
	}

	/// <summary>
	/// ガチャプレイ
	/// </summary>
	private static int m_GachaPlayCount = 0;
	public static void AddGachaCount() {
		m_GachaPlayCount++;
	}
	public static int GetGachaCount() {
		return m_GachaPlayCount;
	}

	/// <summary>
	/// ガチャ開催中ガチャラインナップ取得
	/// </summary>
	/// <returns></returns>
	public static appNetworkElement.DataGachaLineup[] GetActiveGachaLineup() {
		if (gachaLineupDatas != null && gachaLineupDatas.Length > 0) {
			long nowTime = appNetworkElement.GetCurrentTime();
			return System.Array.FindAll(gachaLineupDatas, delegate(appNetworkElement.DataGachaLineup g) {
				return g.start_at <= nowTime && nowTime < g.end_at;
			});
		}
		return null;
	}

	/// <summary>
	/// 開催中ジュエルガチャの取得
	/// </summary>
	public static appNetworkElement.DataGachaLineup[] GetActiveMoneyGachaLineup() {
		if (gachaLineupDatas != null && gachaLineupDatas.Length > 0) {
			long nowTime = appNetworkElement.GetCurrentTime();
			return System.Array.FindAll<appNetworkElement.DataGachaLineup> (gachaLineupDatas, delegate(appNetworkElement.DataGachaLineup g) {
				//ガチャラインナップidが51000000番台の時が課金ガチャ
				return (51000000 <= g.id && g.id < 52000000) && (g.start_at <= nowTime && nowTime < g.end_at);
			});
		}
		return null;
	}

	/// <summary>
	/// 開催中フレンドガチャの取得
	/// </summary>
	/// <returns></returns>
	public static appNetworkElement.DataGachaLineup[] GetActiveFriendGachaLineup() {
		if (gachaLineupDatas != null && gachaLineupDatas.Length > 0) {
			long nowTime = appNetworkElement.GetCurrentTime();
			return System.Array.FindAll<appNetworkElement.DataGachaLineup> (gachaLineupDatas, delegate(appNetworkElement.DataGachaLineup g) {
				//ガチャラインナップidが52000000番台の時がフレンドガチャ
				return (52000000 <= g.id && g.id < 53000000) && (g.start_at <= nowTime && nowTime < g.end_at);
			});
		}
		return null;
	}

	// 持っているチケットの枚数を取得(クエストID依存)
	public static int GetTicketNum(int questId) {
		appNetworkElement.DataItem[] itemDatas = playerData.items;
		if (itemDatas == null || itemDatas.Length <=0) {
			return 0;
		}
		var data = System.Array.Find(itemDatas, delegate(appNetworkElement.DataItem o) {
			if (o.item_type != appItemParam.ItemType.TICKET) {
				return false;
			}
			appItemParam.TicketData param = appItemParam.GetTicketData(o.item_id);
			if (param == null) {
				return false;
			}
			return (questId == param.GetStageId());
		});
		return data.cnt;
	}


	//----------------------------------------------------------------
	// デッキ情報
	//----------------------------------------------------------------
	public class UserDeckParam {
		public const int MEMBER_MAX = 4;
		public MemberParam[] list = new MemberParam[MEMBER_MAX];

		// デッキのメンバー
		public class MemberParam {
			public long id;
			public bool leader;

			public MemberParam() {}
			public MemberParam(long _id) {
				id = _id;
			}
			public MemberParam(long _id, bool _leader) : this(_id) {
				leader = _leader;
			}

			public bool isValid {
				get { return appNetworkUtil.IsValidServerId(id); }
			}
			public bool isLeader {
				get { return leader; }
			}

			// 所持キャラとパラメータが揃っているか
			public bool CheckValid() {
				if (!isValid) {
					return false;
				}
				appNetworkElement.DataChara chara = new appNetworkElement.DataChara();
				if (appPlayerPrefs.charaDatas != null && appPlayerPrefs.charaDatas.Length > 0) {
					if (!appPlayerPrefs.TryGetCharaData(id, out chara)) {
						return false;
					}
				}
				appCharaParam.Data param = appCharaParam.GetData(chara.char_id);
				if (param == null) {
					return false;
				}
				return param.GetParam((int)chara.level) != null;
			}
		}

		public UserDeckParam() {}

		public UserDeckParam(appTeamPlayer.Desc desc) {
			if (desc == null || desc.count == 0) {
				return;
			}
			for (int i=0, max=desc.count ; i<max ; i++) {
				appTeamPlayer.Desc.Param param = desc[i];
				if (param == null) {
					continue;
				}
				// 助っ人はデッキに含めない
				if (param.isFriend) {
					list[i] = null;
				}
				else {
					MemberParam member = new MemberParam();
					member.id = param.dataId;
					member.leader = param.leader;
					list[i] = member;
				}
			}
		}

		public UserDeckParam(sysJson json) {
			if (json != null) {
				Decode(json);
			}
		}

		public MemberParam this[int index] {
			get { return list[index]; }
		}

		public int count {
			get { return list.Length; }
		}

		public void Clear() {
			for (int i=0 ; i<list.Length ; i++) {
				list[i] = null;
			}
		}

		// インデックスの範囲チェック
		private bool CheckIndex(int index) {
			if (index < 0 || index >= list.Length) {
				Debug.LogError("インデックスがリストサイズを超えています > index=" + index);
				return false;
			}
			return true;
		}

		public void Add(int index, long dataId) {
			if (!CheckIndex(index)) {
				return;
			}
			list[index] = new MemberParam(dataId);
		}

		public void Add(int index, long dataId, bool isLeader) {
			if (!CheckIndex(index)) {
				return;
			}
			list[index] = new MemberParam(dataId, isLeader);
		}

		public void Add(int index, MemberParam param) {
			if (!CheckIndex(index)) {
				return;
			}
			list[index] = new MemberParam(param.id, param.isLeader);
		}

		public void AddBlank(int index) {
			if (!CheckIndex(index)) {
				return;
			}
			list[index] = new MemberParam();
		}

		// 後ろにずらして挿入
		public void AddArrange(int index, long dataId) {
			if (!CheckIndex(index)) {
				return;
			}
			for (int i=list.Length-2 ; i>=index ; i--) {
				list[i+1] = list[i];
			}
			list[index] = new MemberParam(dataId);
		}

		public void Remove(int index) {
			if (!CheckIndex(index)) {
				return;
			}
			list[index] = null;
		}

		// 削除して前に詰める
		public void RemoveArrange(int index) {
			if (!CheckIndex(index)) {
				return;
			}
			list[index] = null;
			for (int i=index ; i<list.Length-1 ; i++) {
				list[i] = list[i+1];
				list[i+1] = null;
			}
		}

		public MemberParam GetParam(int index) {
			if (!CheckIndex(index)) {
				return null;
			}
			return list[index];
		}

		public int GetValidMemberCount() {
			int num = 0;
			for (int i=0 ; i<count ; i++) {
				if (list[i] != null && list[i].isValid) {
					num++;
				}
			}
			return num;
		}

		public UserDeckParam Copy() {
			UserDeckParam deck = new UserDeckParam();
			for (int i=0 ; i<count ; i++) {
				MemberParam param = GetParam(i);
				if (param != null) {
					deck.Add(i, param);
				}
			}
			return deck;
		}

		// 不正なメンバーを詰め、リーダーがいなければ先頭をリーダーにする
		public void CheckAndRepairData() {
			for (int i=0 ; i<GetValidMemberCount() ; i++) {
				MemberParam param = GetParam(i);
				if (param == null || !param.CheckValid()) {
					RemoveArrange(i--);
				}
			}
			if (GetLeaderParam() == null && GetValidMemberCount() > 0) {
				SetLeader(0);
			}
		}

		public bool IsInDeck(long id) {
			for (int i=0 ; i<GetValidMemberCount() ; i++) {
				MemberParam param = GetParam(i);
				if (param != null && param.id == id) {
					return true;
				}
			}
			return false;
		}

		public void ClearLeader() {
			for (int i=0 ; i<list.Length ; i++) {
				if (list[i] != null) {
					list[i].leader = false;
				}
			}
		}

		public void SetLeader(int index) {
			if (index < 0 || index >= list.Length) {
				return;
			}
			if (list[index] == null || !list[index].isValid) {
				return;
			}
			ClearLeader();
			list[index].leader = true;
		}

		public MemberParam GetLeaderParam() {
			for (int i=0 ; i<list.Length ; i++) {
				if (list[i] != null && list[i].isValid && list[i].isLeader) {
					return list[i];
				}
			}
			return null;
		}

		public int GetLeaderIndex() {
			for (int i=0 ; i<list.Length ; i++) {
				if (list[i] != null && list[i].isValid && list[i].isLeader) {
					return i;
				}
			}
			return 0;
		}

		public void Decode(sysJson json) {
			Clear();
			if (json == null || json.count <= 0) {
				return;
			}
			int index = 0;
			foreach (var pair in json.dict) {
				if (pair.Value == null) {
					continue;
				}
				MemberParam member = new MemberParam();
				member.id = pair.Value.GetFieldLong("id", -1);
				member.leader = pair.Value.GetFieldBool("leader", false);
				list[index] = member;
				index++;
			}
		}

		public sysJson Encode() {
			sysJson json = new sysJson(sysJson.Type.ARRAY);
			for (int i=0 ; i<list.Length ; i++) {
				if (list[i] == null || !list[i].isValid) {
					continue;
				}
				sysJson member = new sysJson(sysJson.Type.OBJECT);
				member.AddField("id", list[i].id);
				member.AddField("leader", list[i].leader);
				json.Add(member);
			}
			return json;
		}
	}

	//----------------------------------------------------------------
	// クエスト情報
	//----------------------------------------------------------------

	// 通常
	public static int ownDeckNum = 5;				//セーブできる入り込み数
	public static UserDeckParam[] ownDecks;

	// ユーザ情報
	public static appNetworkElement.DataUser playerData = new appNetworkElement.DataUser();
	// キャラ情報
	public static appNetworkElement.DataChara[] charaDatas = new appNetworkElement.DataChara[0];
	// 図鑑データ : キーはキャラクターID
	public static Dictionary<long, appNetworkElement.DataCharaCollection> collectionDataDict = new Dictionary<long, appNetworkElement.DataCharaCollection>();

	// クエスト情報
	public static appDeckParam			deckData = new appDeckParam();
	public static int					selectedDeckIndex = 0;					//現在選択しているデッキのセーブデータインデックス
	public static appNetworkElement.DataResume resumeData = default(appNetworkElement.DataResume);	//休憩データ
	public static appNetworkElement.DataGotBonus gotBonus = default(appNetworkElement.DataGotBonus);	//クエスト中に獲得した報酬
	public static int					prePlayerRank = 0;		//プレイヤーが今見ているランク
	public static long                  prePlayerExp = 0;		//プレイヤーが今見てる経験値
	public static int					questExp = 0;			//今回のクエスト獲得経験値保持用
	public static Dictionary<long, int> preBuddyPoint;			//プレイヤーが今みている絆ポイント
	public static appNetworkElement.DataKizunaPoint[] buddyPoints;				//今回のクエスト獲得絆ポイント
	public static appNetworkElement.DataShineResultObject shineResult = new appNetworkElement.DataShineResultObject();

	public static bool multiRoomPassEnable = false;	//部屋に入る
	public static int multiRoomPasscode = -1;			//部屋のパス

	public static float bestClearTime     = 0.0f;				// ベストモード速度
	public static float bestClearTimePrev = 0.0f;				// ベストモードを更新したときの、直前のベスト速度

	public static appNetworkElement.DataFriend[] receivedFriendDatas;						//フレンド内に保存しているキャラが取得された時に確認用に記憶しておく

	//----------------------------------------------------------------
	//助っ人関連
	//----------------------------------------------------------------

	public static bool callFriendApi = false;
	public static bool callBuddyApi	 = false;

	public class BuddyInfo {
		private const int FRIEND_PLAYED_WITH = 3600 * 3;	//フレンドが最後にクエストした時間の間隔
		private const int FRIEND_PLAYED_AT   = 3600 * 24 * 7;	//フレンドが最後にログインした間隔

		private int m_UsedNum;
		private int m_DispNum;

		public appNetworkElement.DataFriend data;
		private long lastPlayedWith;		//最後に助っ人として一緒にプレイしたユーザの時刻
		private long lastPlayedAt;			//友達が最後にログインした時刻
		public  int  chara_rarity;			//自身に設定されているレアリティ
		public  int  user_rank;				//自身のランク
		public  long user_id;				//自身のユーザID

		public BuddyInfo(appNetworkElement.DataFriend data){
			this.data		= data;
			this.m_UsedNum	= 0;
			this.m_DispNum	= 0;
			this.user_id	= data.friend_user.id;

			lastPlayedWith	= -1;
			lastPlayedAt	= data.friend_user.login_at;
			this.user_rank	= data.friend_user.rank;

			appCharaParam.Data param = appCharaParam.GetData(data.friend_user.leader_user_char.char_id);
			if(param != null){
				this.chara_rarity = param.GetRarity();
			}
		}

		public int usedNum{
			get{ return m_UsedNum; }
		}

		public int dispNum{
			get{ return m_DispNum; }
		}

		//プレイヤーが最後に助っ人として使っていた条件判定
		public void SetCurrentToLastPlayedWith(){
			lastPlayedWith = appNetworkElement.GetCurrentTime();
		}

		//助っ人として使われてからとっくに時間が立っていた場合はお気に入りの判定なくなる
		//通常のフレンドのみに適用
		public bool CheckElapsedLastPlayedWith(long currentTime){
			if (lastPlayedWith <= 0){
				return true;
			}

			if (currentTime - lastPlayedWith > FRIEND_PLAYED_WITH) {
				return true;
			}
			return false;
		}
		//ログインしてから時間経過の判定
		//通常のフレンドのみに適用
		public bool CheckElapsedLastLoginAt(long currentTime){
			if (currentTime - lastPlayedAt > FRIEND_PLAYED_AT) {
				return true;
			}
			return false;
		}
		public bool CheckElapsedLastLoginAt(long currentTime, int checkHour){
			if (currentTime - lastPlayedAt > checkHour) {
				return true;
			}
			return false;
		}

		//選択したフレンドのカウント
		public void SetUsed(){
			m_UsedNum++;
			SetCurrentToLastPlayedWith();
		}
		//スクリーンに表示したフレンドのカウント
		public void SetDisplayed(){
			m_DispNum++;
		}

	}

	public static BuddyInfo[] buddyFriend = null;	//フレンド
	public static BuddyInfo[] buddyOther  = null;	//フレンド以外

	//-----

	//自分のフレンドID設定
	public static void SetBuddyFriend(appNetworkElement.DataFriend[] datas) {
		if (datas == null || datas.Length == 0) {
			buddyFriend = null;
			return;
		}
		List<BuddyInfo> friend = new List<BuddyInfo>();
		foreach(var item in datas){
			BuddyInfo info = GetBuddyFriend(item.friend_user.id);
			if(info != null){
				info.data = item;
				friend.Add(info);
			}
			else{
				friend.Add(new BuddyInfo(item));
			}
		}
		buddyFriend = friend.ToArray();

		if(buddyFriend != null && buddyFriend.Length > 0){
			UpdateFriendFlagAll();
		}

	}
	//自分のフレンドID取得
	private static BuddyInfo GetBuddyFriend(long friendId){
		if(!appNetworkUtil.IsValidServerId(friendId)){
			return null;
		}
		if (buddyFriend == null || buddyFriend.Length == 0){
			return null;
		}
		foreach(var item in buddyFriend){
			if(item != null){
				if(item.user_id == friendId){
					return item;
				}
			}
		}
		return null;
	}

	//その他フレンドID取得
	private static BuddyInfo GetBuddyOther(long friendId){
		if(!appNetworkUtil.IsValidServerId(friendId)){
			return null;
		}
		if (buddyOther == null || buddyOther.Length == 0){
			return null;
		}
		foreach(var item in buddyOther){
			if(item != null){
				if(item.user_id == friendId){
					return item;
				}
			}
		}
		return null;
	}

	public static void SetBuddyOther(appNetworkElement.DataFriend[] datas) {
		if (datas == null || datas.Length == 0) {
			appDebugMenu.LogError("助っ人(その他)データがnull か空 @ SetBuddyOther()");
			return;
		}
		List<BuddyInfo> infos = new List<BuddyInfo>();
		foreach(appNetworkElement.DataFriend friend in datas){
			BuddyInfo info = new BuddyInfo(friend);
			info.SetCurrentToLastPlayedWith();
			infos.Add(info);
		}
		buddyOther = infos.ToArray();
	}

	public static appNetworkElement.DataFriend[] GetFriends(){
		if (buddyFriend == null || buddyFriend.Length == 0){
			return null;
		}
		List<appNetworkElement.DataFriend> infos = new List<appNetworkElement.DataFriend>();
		foreach (var item in buddyFriend) {
			infos.Add (item.data);
		}
		return infos.ToArray();
	}

	// 指定したユーザーをフレンド助っ人として使用した
	public static void SetUsedBuddy(long friendId){
		if(!appNetworkUtil.IsValidServerId(friendId)){
			return;
		}
		var friend = appPlayerPrefs.GetBuddyFriend(friendId);
		if(friend != null){
			friend.SetUsed();
		}
		else{
			var other = appPlayerPrefs.GetBuddyOther(friendId);
			if(other != null){
				other.SetUsed();
			}
		}
	}

	//フレンド解除
	public static void RemoveFriend(long friendId){
		var friend = appPlayerPrefs.GetBuddyFriend(friendId);
		if(friend != null){
			List<BuddyInfo> infos = new List<BuddyInfo>();
			foreach(var item in buddyFriend){
				if(item.user_id != friend.user_id){
					infos.Add(item);
				}
			}
			buddyFriend = infos.ToArray();
		}
	}


	//////////////////////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// 図鑑データ管理
	/// </summary>
	//////////////////////////////////////////////////////////////////////////////////////////

	public static appNetworkElement.DataMail[] mailDatas;
	public static appNetworkElement.DataEventMessage[] eventMsgDatas;
	public static appNetworkElement.DataGachaLineup[] gachaLineupDatas;
	public static appNetworkElement.DataShopItem[] shopItemDatas;
	public static appNetworkElement.DataGameEvent[] gameEventDatas;
	private static appNetworkElement.DataBillingProductBeginnerBonus[] beginnerBonusDatas;
	public static appNetworkElement.DataCheer[] cheerRequestDatas;
	public static appNetworkElement.DataCheerFeed[] cheerFeedDatas;

	public static appNetworkElement.DataAchievementProgress	 progressCollect = default(appNetworkElement.DataAchievementProgress);
	public static appNetworkElement.DataAchievement[]		 achievement	 = null;

	/// <summary> 次の日時(今日の日時切り替え時間) </summary>
	public static long           nextDayAtTime  = 0;
	/// <summary> メンテナンス告知時間 </summary>
	public static long           nextMaintenanceTime = 0;

	/// <summary> メンテナンス警告中か </summary>
	public static bool           isMaintenance = false;

	// 日付が変わったか
	public static bool IsPassNewDay() {
		return IsPassNewDay(false);
	}

	public static bool IsPassNewDay(bool ignoreGameScene) {
		if (!appNetworkUtil.IsLogined()) {
			return false;
		}
		// ゲーム中は判定しない
		if (!ignoreGameScene && sysSceneManager.instance.current is appGameScene) {
			return false;
		}
		return appNetworkUtil.GetDifTime(nextDayAtTime) <= 0;
	}

	// メンテナンス時間が近いか
	public static bool IsNearMaintenanceTime() {
		if (!appNetworkUtil.IsLogined()) {
			return false;
		}
		long difTime = appNetworkUtil.GetDifTime(nextMaintenanceTime);
		return Mathf.Abs((float)difTime) <= appCommonParam.GetConstInt(appCommonParam.Category.SYSTEM, appCommonParam.FORBID_BUY);
	}

	//最初に獲得したキャラリスト
	private static List<long> m_FirstGetCharas = null;

	//紹介者データ
	public static appNetworkElement.DataUserSummary invitePlayerData = new appNetworkElement.DataUserSummary();

	// 紹介されたユーザーか
	public static bool IsInvited() {
		return appNetworkUtil.IsValidServerId(m_InvitePlayerCode);
	}

	//紹介者フレンドコード設定
	public static void SetInvitatePlayerFriendCode(string name) {
		if (long.TryParse(name, out m_InvitePlayerCode)) {
			SavePlayer();
		}
	}

	//紹介者フレンドコード取得
	public static long GetInvitatePlayerFriendCode() {
		return m_InvitePlayerCode;
	}

	//紹介者情報クリア
	public static void DeleteInvitatePlayerFriendCode() {
		m_InvitePlayerCode = 0;
		invitePlayerData = new appNetworkElement.DataUserSummary();
		SavePlayer();
	}

	//////////////////////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// 機能解放設定
	/// </summary>
	//////////////////////////////////////////////////////////////////////////////////////////

	//同室拡張表示のフラグ
	public static bool isAutoLock				= false;			//キャラクター自動ロック
	public static bool isCutDirection			= false;			//演出カットのがけ

	//一度だけ表示設定
	public static bool isLuckMaxDisplayed		= false;			//ラック最大ポップアップ
	public static bool isHardTutorialDisplayed	= false;			//HARDフレンド救出チュートリアル
	public static bool isHardModeDisplayed		= false;			//HARDモード開放
	public static bool isTeamLuckTutorialDisplayed = false;			//チーム全体にボーナスが付くポップアップの表示

	//ダウンロードタイプ
	public static bool isDownloadSplit			= true;				//スプリット、ヘビー
	public static bool isSelectDownloadDisplayed= false;			//spritデータダウンロード完了通知フラグ

	//画面反転
	private static bool m_ScreenReverse			= false;
	public static bool ScreenReverse{
		get{
			return m_ScreenReverse;
		}
		set{
			m_ScreenReverse = value;
			if(m_ScreenReverse){
				Screen.orientation = ScreenOrientation.LandscapeRight;
			}
			else{
				Screen.orientation = ScreenOrientation.LandscapeLeft;
			}
		}
	}

	public static UserDeckParam CurrentDeck{
		get{
			if(ownDecks != null && ownDecks.Length > 0){
				selectedDeckIndex = Mathf.Clamp(selectedDeckIndex, 0, ownDecks.Length - 1);
				return ownDecks[selectedDeckIndex];
			}
			return null;
		}
	}

	private static Dictionary<Guid, PurchaseInfo> purchaseInfoList = new Dictionary<Guid, PurchaseInfo>();

	private static long m_FriendRentalId = 0;
	private static long m_FriendCode = 0;
	private static long m_InvitePlayerCode = 0;
	private static MoneyLimitAge m_MoneyLimitAge = MoneyLimitAge.NO_SELECT;
	private static int	m_MoneyRemainAmount = 0;

	// プレイヤーが所持したキャラデータを保持しておく
	public static bool AddFirstGet (long charaParamId) {
		if (appCharaParam.GetData (charaParamId) == null) {
			return false;
		}
		if (IsFirstGet (charaParamId) == false) {
			return false;
		}
		if (m_FirstGetCharas != null) {
			m_FirstGetCharas.Add (charaParamId);
			m_FirstGetCharas.Sort();
			AddGetDataToCollection (charaParamId);
			return true;
		}
		return false;
	}
	public static bool AddFirstGetAndSave (long charaParamId) {
		if (AddFirstGet (charaParamId)) {
			SavePlayer();
			return true;
		}
		return false;
	}
	// 今までに持ったことがが無かったらtrue
	public static bool IsFirstGet (long charaParamId) {
		if (m_FirstGetCharas != null && m_FirstGetCharas.Count > 0) {
			int index = m_FirstGetCharas.BinarySearch (charaParamId);
			return (index < 0);
		}
		return true;
	}

	//キャラクター情報のフリーンドによる自動入手
	public static void CheckNewCharaToCollection(){
		if (charaDatas == null || charaDatas.Length == 0) {
			return;
		}
		for (int i=0, size=charaDatas.Length ; i<size ; i++) {
			long charId = charaDatas[i].char_id;
			if (GetCollectionStatus(charId) != appNetworkElement.DataCharaCollection.Status.OWNER) {
				AddGetDataToCollection (charId);
			}
		}
	}

	//図鑑情報を取得する
	public static void SetCollectionData (appNetworkElement.DataCharaCollection[] collectionDatas) {
		if (collectionDataDict == null) {
			appDebugMenu.LogError ("collectionDataDict is null @ collection >> ");
			return;
		}
		if (collectionDatas == null) {
			appDebugMenu.LogError ("図鑑データがない！");
			return;
		}
		collectionDataDict.Clear ();
		for (int i = 0, size = collectionDatas.Length; i < size; i++) {
			long key = collectionDatas [i].char_id;
			if (!collectionDataDict.ContainsKey (key)) {
				collectionDataDict.Add (key, collectionDatas [i]);
			}
		}

		AddEvolveCollectionData ();
	}

	//図鑑に進化先のデータを追加する
	private static void AddEvolveCollectionData () {
		if (collectionDataDict.Count == 0) {
			return;
		}

		appNetworkElement.DataCharaCollection[] collectionDatas = System.Linq.Enumerable.ToArray(collectionDataDict.Values);
		if (collectionDatas == null || collectionDatas.Length == 0) {
			return;
		}

		appCharaParam.Data dst;
		int index = 0, max = collectionDatas.Length;
		for (; index < max; index++) {
			appNetworkElement.DataCharaCollection src = collectionDatas [index];
			if (src.state != appNetworkElement.DataCharaCollection.Status.OWNER) {
				continue;
			}
			_AddEvolveCollectionData (src.char_id);

			dst = appCharaParam.GetData (src.char_id);
			if (dst != null) {
				if (dst.GetGroupId() != src.char_id) {
					_AddEvolveCollectionDataRec (dst.GetGroupId(), src.char_id);	//再帰は重くなるので終了条件を指定しておく
				}
			}
		}
	}
	private static void _AddEvolveCollectionData (long charaParamId) {
		appCharaParam.Data chara = appCharaParam.GetData (charaParamId);
		if (chara != null) {
			appCharaParam.Data.EvolveParam[] evolveData = chara.GetEvolves();
			if (evolveData != null && evolveData.Length > 0) {
				for (int i = 0; i < evolveData.Length; i++) {
					AddRentalDataToCollection (evolveData [i].CharaId);
				}
			}
			appCharaParam.Data.MutateParam[] mutateData = chara.GetMutates();
			if (mutateData != null && mutateData.Length > 0) {
				for (int i = 0; i < mutateData.Length; i++) {
					AddRentalDataToCollection (mutateData [i].CharaId);
				}
			}
		}
	}

	//再帰処理
	private static void _AddEvolveCollectionDataRec (long charaParamId, long dst) {
		if (charaParamId == dst) {
			return;
		}
		appCharaParam.Data chara = appCharaParam.GetData (charaParamId);
		if (chara != null) {
			appCharaParam.Data.EvolveParam[] evolveData = chara.GetEvolves();
			if (evolveData != null && evolveData.Length > 0) {
				for (int i = 0; i < evolveData.Length; i++) {
					long charaId = evolveData [i].CharaId;
					AddRentalDataToCollection (charaId);
					_AddEvolveCollectionDataRec (charaId, dst);
				}
			}
			appCharaParam.Data.MutateParam[] mutateData = chara.GetMutates();
			if (mutateData != null && mutateData.Length > 0) {
				for (int i = 0; i < mutateData.Length; i++) {
					long charaId = mutateData [i].CharaId;
					AddRentalDataToCollection (mutateData [i].CharaId);
					_AddEvolveCollectionDataRec (charaId, dst);
				}
			}
		}
	}

	//所有権ありのデータを設定する
	public static bool AddGetDataToCollection (long charaParamId) {
		bool isNew = false;
		if (appCharaParam.GetData(charaParamId) == null) {
			return isNew;
		}

		if (collectionDataDict.ContainsKey(charaParamId) == true) {
			appNetworkElement.DataCharaCollection data = collectionDataDict [charaParamId];
			if (data.state == appNetworkElement.DataCharaCollection.Status.HELPER) {
				isNew = true;
			}
			data.state = appNetworkElement.DataCharaCollection.Status.OWNER;
			collectionDataDict [charaParamId] = data;
		} else {
			appNetworkElement.DataCharaCollection data;
			data = new appNetworkElement.DataCharaCollection();
			data.user_id = appPlayerPrefs.playerData.id;
			data.char_id = charaParamId;
			data.state = appNetworkElement.DataCharaCollection.Status.OWNER;
			collectionDataDict.Add (charaParamId, data);
			if (collectionDataDict.Count > 0) {
				isNew = true;
			}
		}
		if (isNew == true) {
			_AddEvolveCollectionData (charaParamId);
		}
		return isNew;
	}

	//所有権なしのデータを設定する
	public static void AddRentalDataToCollection (long charaParamId) {
		if (appCharaParam.GetData(charaParamId) == null) {
			return;
		}
		if (collectionDataDict.ContainsKey(charaParamId) == false) {
			appNetworkElement.DataCharaCollection data;
			data = new appNetworkElement.DataCharaCollection();
			data.user_id = appPlayerPrefs.playerData.id;
			data.char_id = charaParamId;
			data.state = appNetworkElement.DataCharaCollection.Status.HELPER;
			collectionDataDict.Add (charaParamId, data);
		}
	}

	public static appNetworkElement.DataCharaCollection.Status GetCollectionStatus (long id) {
		if (collectionDataDict == null) {
			return appNetworkElement.DataCharaCollection.Status.NONE;
		}
		if (collectionDataDict.ContainsKey (id) == false) {
			return appNetworkElement.DataCharaCollection.Status.NONE;
		}
		return collectionDataDict [id].state;
	}

	//////////////////////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// ユニットロック設定
	/// </summary>
	//////////////////////////////////////////////////////////////////////////////////////////
	public static void AddLockUnit (long chara_id) {
		if (m_UnitLockData.Contains (chara_id) == false) {
			m_UnitLockData.Add (chara_id);
		}
	}
	public static void EraseLockUnit (long chara_id) {
		if (m_UnitLockData.Contains (chara_id) == true) {
			m_UnitLockData.Remove (chara_id);
		}
	}
	public static bool IsLockUnit (long chara_id) {
		return (m_UnitLockData.Contains (chara_id));
	}

	//////////////////////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// 助っ人ユニット判定
	/// </summary>
	//////////////////////////////////////////////////////////////////////////////////////////
	public static void SetFriendRentalId (long id) {
		m_FriendRentalId = id;
	}
	public static long GetFriendRentalId () {
		return m_FriendRentalId;
	}
	public static bool IsFriendRentalUnit (long id) {
		return ( m_FriendRentalId == id );
	}
	public static int GetFriendCount () {
		if (buddyFriend != null) {
			return buddyFriend.Length;
		}
		else {
			return 0;
		}
	}
	//////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// フレンドID : キャラNEWフラグ
	/// </summary>
	//////////////////////////////////////////////////////////////////////////////////////////
	// フラグ管理
	public class HaveState
	{
		public enum HAVE_BIT {
			HAVE_STATE_NEW = 0x01,
			HAVE_STATE_EXIST = 0x02,
		}
		public long id = 0;
		public int state = 0;
		public HaveState (long _id) {
			ClearBit ();
			this.id = _id;
			SetFlag (HAVE_BIT.HAVE_STATE_NEW);
		}
		public HaveState (HaveState src) {
			ClearBit ();
			this.id = src.id;
			this.state = src.state;
		}
		public HaveState (sysJson json) {
			Decode(json);
		}
		// sysJson配列に格納するためのencode
		public void Decode (sysJson json) {
			if(json == null) {
				return;
			}
			id = json.GetFieldLong ("id");
			state = json.GetFieldInt ("state");
		}
		public sysJson Encode () {
			sysJson json = new sysJson (sysJson.Type.OBJECT);
			json.AddField ("id", this.id);
			json.AddField ("state", this.state);
			return json;
		}

		public void SetFlag (HAVE_BIT bit) {
			this.state = (int)bit;
		}
		public void AddFlag (HAVE_BIT bit) {
			this.state |= (int)bit;
		}
		public void ResetFlag (HAVE_BIT bit) {
			this.state &= ~(int)bit;
		}
		public void ClearBit () {
			state = 0;
		}
		public bool isNew {
			get {
				return ((state & ((int)HAVE_BIT.HAVE_STATE_NEW)) != 0);
			}
		}
		public bool isExist {
			get {
				return ((state & ((int)HAVE_BIT.HAVE_STATE_EXIST)) != 0);
			}
		}

	};

	//-----

	// キャラNEWフラグを更新する
	public static void UpdateCharaFlagAll () {
		List<HaveState> cache = m_CharaStateFlags;
		m_CharaStateFlags = new List<HaveState> ();
		foreach (appNetworkElement.DataChara chara in charaDatas) {
			HaveState state = cache.Find (delegate (HaveState o) {
				return o.id == chara.id;
			});
			if (state == null) {
				m_CharaStateFlags.Add (new HaveState (chara.id));
			} else {
				m_CharaStateFlags.Add (new HaveState (state));
			}
		}
		cache.Clear ();
		cache = null;
	}

	// キャラNEWフラグを解除する
	public static void ChangeCharaFlagNewOff (long chara_id) {
		HaveState state = m_CharaStateFlags.Find (delegate (HaveState o) {
			return o.id == chara_id;
		});
		if (state != null) {
			state.SetFlag (HaveState.HAVE_BIT.HAVE_STATE_EXIST);
		}
	}

	// キャラの新規入手判定
	public static bool IsCharaFlagNew (long chara_id) {
		HaveState state = m_CharaStateFlags.Find (delegate (HaveState o) {
			return o.id == chara_id;
		});
		if (state != null) {
			return state.isNew;
		}
		return false;
	}

	// フレンドキャラNEWフラグを更新する
	public static void UpdateFriendFlagAll () {
		List<HaveState> cache = m_FriendStateFlags;
		m_FriendStateFlags = new List<HaveState> ();
		if (buddyFriend == null) {
			return;
		}
		foreach (BuddyInfo user in buddyFriend) {
			appNetworkElement.DataFriend friend = user.data;
			HaveState state = cache.Find (delegate (HaveState o) {
				return o.id == friend.friend_user.id;
			});
			if (state == null) {
				m_FriendStateFlags.Add (new HaveState (friend.friend_user.id));
			} else {
				m_FriendStateFlags.Add (new HaveState (state));
			}
		}
		cache.Clear ();
		cache = null;
	}

	// フレンドキャラNEWフラグを解除する
	public static void ChangeFriendFlagNewOff (long friend_id) {
		HaveState state = m_FriendStateFlags.Find (delegate (HaveState o) {
			return o.id == friend_id;
		});
		if (state != null) {
			state.SetFlag (HaveState.HAVE_BIT.HAVE_STATE_EXIST);
		}
	}

	//フレンドキャラクターによる新規入手判定
	public static bool IsFriendFlagNew (long friend_id) {
		HaveState state = m_FriendStateFlags.Find (delegate (HaveState o) {
			return o.id == friend_id;
		});
		if (state != null) {
			return state.isNew;
		}
		return false;
	}
	
	//-----

	public static void SetMoneyLimitAge (MoneyLimitAge age) {
		m_MoneyLimitAge = age;
	}
	public static MoneyLimitAge GetMoneyLimitAge () {
		return m_MoneyLimitAge;
	}
	public static void SetMoneyRemainAmount (int amount) {
		m_MoneyRemainAmount = amount;
	}
	public static int GetMoneyRemainAmount () {
		return m_MoneyRemainAmount;
	}
	//
	public enum MoneyLimitAge {
		NO_SELECT = 0,
		LESS_16 = 1,
		OVER_16_LESS_20 = 2,
		OVER_20 = 3,
	}
	// 購入制限なし
	public static class MoneyLimitType { public const MoneyLimitAge NONE = MoneyLimitAge.NO_SELECT; }

	public enum PlatformId {
		UNKNOWN = 0,
		IOS = 1,
		ANDROID = 2,
		AU_MARKET = 3,
		SOFTBANK = 4,
	}
	public static PlatformId GetPlatformId () {
		PlatformId platformId = PlatformId.UNKNOWN;
#if UNITY_IOS
		platformId = PlatformId.IOS;
#elif UNITY_ANDROID
		platformId = PlatformId.ANDROID;
#endif
		return platformId;
	}


	//----------------------------------------------------------------
	// 課金情報
	//----------------------------------------------------------------
    public class PurchaseInfo {
		public readonly Guid guid = Guid.Empty;				// ゲーム内で使用するID
		public DateTime issueDateTime = DateTime.MinValue;	// 購入時刻
		protected Status status;							// 進行ステータス
		public string productId;							// プロダクトID
		public int price;									// 課金金額
		public string receipt = string.Empty;				// レシート
		public string signature = string.Empty;				// シグネチャ
		public PurchaseInfo() {
			guid = Guid.NewGuid();
		}
		public PurchaseInfo(Guid defaultGuid) {
			guid = defaultGuid;
		}

		public void SetStatus(Status next) {
			status = next;
		}
		public Status GetStatus() {
			return status;
		}

		public sysJson Encode() {
			sysJson json= new sysJson(sysJson.Type.OBJECT);
			json.AddField("guid", guid.ToString());
			json.AddField("status", (int)status);
			json.AddField("issueDateTime", issueDateTime.ToBinary());
			json.AddField("productId", productId);
			json.AddField("price", price);
			string receiptJson = string.Empty;
			if (!string.IsNullOrEmpty(receipt)) {
				receiptJson = System.Convert.ToBase64String (System.Text.Encoding.UTF8.GetBytes (receipt));
			}
			json.AddField("receipt", receiptJson);
			json.AddField("signature", signature);
			return json;
		}

		public void Decode(sysJson json) {
			receipt = string.Empty;
			signature = string.Empty;
			if (json != null && json.count > 0) {
				if (json.HasField("status")) {
					status	= (Status)json.GetFieldInt("status");
				}
				if (json.HasField("issueDateTime")) {
					issueDateTime = DateTime.FromBinary(json.GetFieldLong("issueDateTime"));
				}
				if (json.HasField("productId")) {
					productId = json.GetFieldString("productId");
				}
				if (json.HasField("price")) {
					price = json.GetFieldInt("price");
				}
				if (json.HasField("receipt")) {
					string receiptJson = json.GetFieldString("receipt");
					receipt = System.Text.Encoding.UTF8.GetString (System.Convert.FromBase64String (receiptJson));
				}
				if (json.HasField("signature")) {
					signature = json.GetFieldString("signature");
				}
			}
		}

		// 進行ステータス
		public enum Status {
			ERROR_NEED_RECOVERY	= -9999,	// 要リカバリー
			ERROR = -999,		// ステータスバリエーション外
			ERROR_BUY_CANCEL,   // ストアからのキャンセル
			ERROR_BUY_ERROR,    // ストアからのエラー
            ERROR_TRANSACTION,  // トランザクション
            ERROR_INVITATION_ID, //招待ID
            ERROR_PRODUCT_ID_CHECK, //プロダクトIDの確認、古いケー済みで検出される
            ERROR_CALLBACK_TIMEOUT, //コールバックのタイムアウト
            ERROR_GAME_FATAL, //ゲーム上のエラー
            ERROR_GAME_DUPLICATE_RECEIPT, //レシートが正規であっても何度も通知されてきている場合
            ERROR_GAME_COMPLETE, //ゲームサーバで処理済み
            ERROR_MAX,
			REQUEST_BUY_STORE = 0,	// ストアにリクエスト送信前
			RESPONSE_BUY_WAIT,      // ストアからのレスポンス待ち
            REQUEST_CHECK_GAME,		// ゲームサーバに確認要求中
            RESPONSE_CHECK_WAIT,	// ゲームサーバからのレスポンス待ち
            REQUEST_FINISH_STORE,	// ストアにファイナイリ要求
            RESPONSE_FINISH_WAIT,   // ストアからのレスポンス待ち

			PURCHASE_COMPLETE	= 100,	// 購入完了
		};
    }

	// 課金情報を新規作成
	public static Guid CreatePurchaseInfo() {
		PurchaseInfo info = new PurchaseInfo();
		info.issueDateTime = DateTime.Now;
		purchaseInfoList.Add(info.guid, info);
		return info.guid;
	}

	// プロダクト情報を設定
	public static void SetPurchaseInfoProduct(Guid target, string puroductId, int price) {
		if (!purchaseInfoList.ContainsKey(target)) {
			return;
		}
		purchaseInfoList[target].productId = puroductId;
		purchaseInfoList[target].price = price;
	}

	// レシート情報を設定
	public static void SetPurchaseInfoReceipt(Guid target, string receipt, string signature) {
		if (!purchaseInfoList.ContainsKey(target)) {
			return;
		}
		if (string.IsNullOrEmpty(receipt)) {
			receipt = string.Empty;
		}
		if (string.IsNullOrEmpty(signature)) {
			signature = string.Empty;
		}
		purchaseInfoList[target].receipt = receipt;
		purchaseInfoList[target].signature = signature;
	}

	// 進行ステータスを設定
	public static void SetPurchaseInfoStatus(Guid target, PurchaseInfo.Status status) {
		if (!purchaseInfoList.ContainsKey(target)) {
			return;
		}
		purchaseInfoList[target].SetStatus(status);
	}

	// 進行ステータスを取得
	public static PurchaseInfo.Status GetPurchaseInfoStatus(Guid target) {
		if (!purchaseInfoList.ContainsKey(target)) {
			return PurchaseInfo.Status.ERROR;
		}
		return purchaseInfoList[target].GetStatus();
	}

	public static PurchaseInfo GetPurchaseInfo(Guid target) {
		if (!purchaseInfoList.ContainsKey(target)) {
			return null;
		}
		return purchaseInfoList[target];
	}

	// レシートとシグネチャから課金情報を探す
	public static PurchaseInfo GetPurchaseInfo(string receipt, string signature) {
		if (purchaseInfoList.Count <= 0) {
			return null;
		}
		PurchaseInfo info = null;
		foreach (Guid guid in purchaseInfoList.Keys) {
			if (purchaseInfoList[guid].receipt == receipt && purchaseInfoList[guid].signature == signature) {
				info = purchaseInfoList[guid];
				break;
			}
		}
		return info;
	}

	public static PurchaseInfo[] GetPurchaseInfoList() {
		PurchaseInfo[] infos = new PurchaseInfo[purchaseInfoList.Values.Count];
		purchaseInfoList.Values.CopyTo(infos, 0);
		return infos;
	}


	/// <summary>
	/// ガチャ結果を確認用に保存する
	/// </summary>
	public static GachaResult gachaGets = null;
	public class GachaResult {
		public Data[] getDatas = new Data[0];
		public appNetworkElement.DataItem[] getBonus = new appNetworkElement.DataItem[0];

		public class Data {
			public long charDataId;
			public appNetworkElement.DataItem item = new appNetworkElement.DataItem();

			public Data () {}
			public bool IsChar {
				get {
					return appNetworkUtil.IsValidServerId(charDataId);
				}
			}
			public bool IsItem {
				get {
					return appNetworkUtil.IsValidServerId(item.item_id);
				}
			}
		}


		public GachaResult (long[] chars, appNetworkElement.DataItem[] items, appNetworkElement.DataItem[] bonus) {
			List<Data> datas = new List<Data>();
			if (chars != null) {
				foreach(long id in chars) {
					Data o = new Data();
					if (o != null) {
						o.charDataId = id;
					}
					datas.Add (o);
				}
			}
			if (items != null) {
				foreach(appNetworkElement.DataItem item in items) {
					Data o = new Data();
					if (o != null) {
						o.item = item;
					}
					datas.Add (o);
				}
			}

			List<Data> dest = new List<Data>();
			while(datas.Count > 0) {
				Data d = datas[UnityEngine.Random.Range(0, datas.Count)];
				if (d != null) {
					dest.Add (d);
				}
				datas.Remove (d);
			}
			datas = dest;

			this.getDatas = datas.ToArray ();
			this.getBonus = bonus;
		}
	}


	/// <summary>
	///	プレイ済みクエストか
	/// </summary>
	/// <returns></returns>
	public static bool IsGoneQuest (long questId) {
		if (m_GoneQuestList != null) {
			return m_GoneQuestList.Contains (questId);
		}
		else {
			return false;
		}
	}
	/// <summary>
	/// プレイ済みクエスト
	/// </summary>
	/// <returns></returns>
	public static void AddGoneQuest (long questId) {
		if (m_GoneQuestList == null) {
			m_GoneQuestList = new List<long>();
		}
		if (IsGoneQuest (questId) == false) {
			m_GoneQuestList.Add (questId);
		}
	}

	/// <summary>
	/// 未達成ミッションのお知らせ- 未読判定
	/// </summary>
	public static bool IsMissionReadInNotAchieved (long id) {
		if (m_NotAchievedMissionReadList != null) {
			return m_NotAchievedMissionReadList.Contains (id);
		}
		return false;
	}

	/// <summary>
	/// 達成済みミッションのみのお知らせ- 未読判定
	/// </summary>
	public static bool IsMissionReadInAchieved (long id) {
		if (m_AchievedMissionReadList != null) {
			return m_AchievedMissionReadList.Contains (id);
		}
		return false;
	}
	/// <summary>
	/// 未達成ミッションのお知らせ- 表示済み
	/// </summary>
	public static bool AddReadMissionInNotAchieved (long id) {
		if (m_NotAchievedMissionReadList == null) {
			m_NotAchievedMissionReadList = new List<long>();
		}
		if (m_NotAchievedMissionReadList.Contains (id)) {
			return false;
		}
		m_NotAchievedMissionReadList.Add (id);
		return true;
	}
	/// <summary>
	/// 達成済みミッションのみのお知らせ- 表示済み
	/// </summary>
	public static bool AddReadMissionInAchieved (long id) {
		if (m_AchievedMissionReadList == null) {
			m_AchievedMissionReadList = new List<long>();
		}
		if (m_AchievedMissionReadList.Contains (id)) {
			return false;
		}
		m_AchievedMissionReadList.Add (id);
		return true;
	}

	/// <summary>
	/// 未達成ミッションのお知らせ- 表示済みを解除
	/// </summary>
	public static bool RemoveReadMissionInNotAchieved (long id) {
		if (m_NotAchievedMissionReadList == null) {
			return false;
		}
		if (m_NotAchievedMissionReadList.Contains (id) == false) {
			return false;
		}
		m_NotAchievedMissionReadList.Remove (id);
		return true;
	}

	private static void CheckMissionStatus (appNetworkElement.DataAchievement[] datas) {
		if (datas == null || datas.Length <= 0) {
			return;
		}
		foreach (appNetworkElement.DataAchievement data in datas) {
			//ここに入るのは達成済みミッションのみ
			//ステータスが遅いサーバからの応答の時のために再チェック
			if (IsMissionReadInNotAchieved (data.achievement_id)) {
				//既読状態から未読リストは削除
				RemoveReadMissionInNotAchieved (data.achievement_id);
			}
		}
	}
	/// <summary>
	/// 未読判定済みのミッション情報を上書き
	/// </summary>
	public static void SetAchievementDatas (appNetworkElement.DataAchievement[] datas) {
		if (datas == null || datas.Length <= 0) {
			return;
		}
		achievement = datas;
		CheckMissionStatus (achievement);
	}


	//----------------------------------------------------------------
	// オプション
	//----------------------------------------------------------------
	public static void SaveOption() {
		appCommonParam.RenderLevel renderLevel = GetRenderLevel();
		bool safeMode = GetSafeMode();

		m_Option = new sysJson(sysJson.Type.OBJECT);
		m_Option.AddField("_save_key_", "option");
		m_Option.AddField("bgm", m_Bgm);
		m_Option.AddField("se", m_Se);
		m_Option.AddField("render", (int)renderLevel);
		m_Option.AddField("safe", safeMode);

		m_Option.AddField("autoLock"					, isAutoLock);
		m_Option.AddField("cutDirc"						, isCutDirection);

		m_Option.AddField("luckMaxDisplayed"			, isLuckMaxDisplayed);
		m_Option.AddField("hardTutorialDisplayed"		, isHardTutorialDisplayed);
		m_Option.AddField("hardModeDisplayed"			, isHardModeDisplayed);
		m_Option.AddField("teamLuckTutorialDisplayed"	, isTeamLuckTutorialDisplayed);

		m_Option.AddField("downloadSplit"				, isDownloadSplit);
		m_Option.AddField("selectDownloadDisplayed"		, isSelectDownloadDisplayed);

		m_Option.AddField("screenReverse"				, m_ScreenReverse);

		if (m_Option != null) {
			sysSecurityPlayerPrefs.SetEncrypt (OPTION_KEY, m_Option.Print());
			sysSecurityPlayerPrefs.Save();
		}
	}
	public static void LoadOption() {
		string option = sysSecurityPlayerPrefs.GetEncrypt(OPTION_KEY, string.Empty);
		if (!string.IsNullOrEmpty(option)) {
			m_Option = new sysJson(option);;
		}

		UpdateOption();
	}

	public static void LoadOptionFromJson(sysJson json) {
		m_Option = json;

		UpdateOption();
	}

	public static void ResetVolume() {
		if (m_Option != null) {
			SetBgmVolume(m_Option.GetFieldFloat("bgm", 1.0f));
			SetSeVolume(m_Option.GetFieldFloat("se", 1.0f));
		}
	}

	public static void UpdateOption() {
		// 正常にデータが保存されていない場合は初期化
		if (m_Option == null || m_Option.GetFieldString("_save_key_") != "option") {
			m_Option = new sysJson(sysJson.Type.OBJECT);
			m_Option.AddField("_save_key_", "option");
			SetBgmVolume(1.0f);
			SetSeVolume(1.0f);
			SetRenderLevel(GetRenderLevelAuto());
			SetSafeMode(GetSafeModeAuto());
		}

		ResetVolume();
		isAutoLock						= m_Option.GetFieldBool("autoLock");
		isCutDirection					= m_Option.GetFieldBool("cutDirc");
		isLuckMaxDisplayed				= m_Option.GetFieldBool("luckMaxDisplayed");
		isHardTutorialDisplayed			= m_Option.GetFieldBool("hardTutorialDisplayed");
		isHardModeDisplayed				= m_Option.GetFieldBool("hardModeDisplayed");
		isTeamLuckTutorialDisplayed		= m_Option.GetFieldBool("teamLuckTutorialDisplayed");
		isDownloadSplit					= m_Option.GetFieldBool("downloadSplit", true);
		isSelectDownloadDisplayed		= m_Option.GetFieldBool("selectDownloadDisplayed");
		m_ScreenReverse					= m_Option.GetFieldBool("screenReverse");
		OnUpdateOption();
	}

	// 削除
	public static void DeleteOption() {
		m_Option = null;
		sysSecurityPlayerPrefs.DeleteKey(OPTION_KEY);
		sysSecurityPlayerPrefs.Save();

		m_Option = new sysJson(sysJson.Type.OBJECT);
		m_Option.AddField("_save_key_", "option");

		isInit = false;
	}

	public static void OnUpdateOption() {
		// 安全
		if (appAsset.HasInstance() && appAsset.loader != null) {
			appAsset.loader.SetSafeDisable(!GetSafeMode());
		}
		// 音量
		if (appSoundManager.HasInstance()) {
			appSoundManager.instance.SetMasterVolumeBGM(GetBgmVolume());
			appSoundManager.instance.SetMasterVolumeSE(GetSeVolume());
			appSoundManager.instance.SetMasterVolumeVOICE(GetSeVolume());
		}
	}

	//----------------------------------------------------------------
	// オプションのゲット/セット
	//----------------------------------------------------------------
	static float m_Bgm = 1.0f;
	public static void SetBgmVolume(float value) {
		m_Bgm = value;
		if (appSoundManager.HasInstance()) {
			appSoundManager.instance.SetMasterVolumeBGM(m_Bgm);
		}
	}
	public static float GetBgmVolume() {
		return m_Bgm;
	}

	static float m_Se = 1.0f;
	public static void SetSeVolume(float value) {
		m_Se = value;
		if (appSoundManager.HasInstance()) {
			appSoundManager.instance.SetMasterVolumeSE(m_Se);
			appSoundManager.instance.SetMasterVolumeVOICE(m_Se);
		}
	}
	public static float GetSeVolume() {
		return m_Se;
	}

	// レンダリングレベルを設定
	public static void SetRenderLevel(appCommonParam.RenderLevel value) {
		if (m_Option != null) {
			m_Option.SetField("render", (int)value);
		}
	}

	// レンダリングレベルを返す
	public static appCommonParam.RenderLevel GetRenderLevel() {
		return GetRenderLevel(GetRenderLevelAuto());
	}

	public static appCommonParam.RenderLevel GetRenderLevel(appCommonParam.RenderLevel defaultValue) {
		if (m_Option != null) {
			return (appCommonParam.RenderLevel)m_Option.GetFieldInt("render", (int)defaultValue);
		}
		return defaultValue;
	}

	// レンダリングレベルを返す(DEFAULT)
	public static appCommonParam.RenderLevel GetRenderLevelAuto() {
		return appCommonParam.RenderLevel.HIGH;
	}

	//----------------------------------------------------------------
	// 安全モード
	//----------------------------------------------------------------

	// 安全モードのスイッチ : true=ON, false=OFF
	public static void SetSafeMode(bool sw) {
		if (m_Option != null) {
			m_Option.SetField("safe", sw);
		}
		if (appAsset.HasInstance() && appAsset.loader != null) {
			appAsset.loader.SetSafeDisable(!sw);
		}
	}

	// 安全モードを返す
	public static bool GetSafeMode() {
		return GetSafeMode(GetSafeModeAuto());
	}

	public static bool GetSafeMode(bool defaultValue) {
		if (m_Option != null) {
			return m_Option.GetFieldBool("safe", defaultValue);
		}
		return defaultValue;
	}

	// 安全モードを返す(DEFAULT)
	public static bool GetSafeModeAuto() {
		return SystemInfo.systemMemorySize < 1000;
	}

	//----------------------------------------------------------------
	// チュートリアル
	//----------------------------------------------------------------

	// チュートリアルクエストID
	public static long tutorialQuestId {
		get { return 61000101; }
	}

	// チュートリアル中か
	public static bool IsTutorial() {
		if (appEventParam.isValid && !appEventParam.IsQuestClear(tutorialQuestId)) {
			return true;
		}
		return false;
	}

	// まだクエストを一度もプレイしていないか
	public static bool IsFirstDownload() {
		if (m_GoneQuestList != null) {
			return m_GoneQuestList.Count == 0;
		}
		return true;
	}

	// セーブ
	public static void SaveTutorial() {
		if (m_Tutorial != null) {
			sysSecurityPlayerPrefs.SetEncrypt(TUTORIAL_KEY, m_Tutorial.Print());
			sysSecurityPlayerPrefs.Save();
		}
	}

	// ロード
	public static void LoadTutorial() {
		// 保存先
		string tutorial = sysSecurityPlayerPrefs.GetEncrypt(TUTORIAL_KEY, string.Empty);
		if (!string.IsNullOrEmpty(tutorial)) {
			m_Tutorial = new sysJson(tutorial);
		}

		if (m_Tutorial == null || m_Tutorial.GetFieldString("_save_key_") != "tutorial") {
			m_Tutorial = new sysJson(sysJson.Type.OBJECT);
			m_Tutorial.AddField("_save_key_", "tutorial");
		}
	}

	// 削除
	public static void DeleteTutorial() {
		m_Tutorial = null;

		sysSecurityPlayerPrefs.DeleteKey(TUTORIAL_KEY);
		sysSecurityPlayerPrefs.Save();

		m_Tutorial = new sysJson(sysJson.Type.OBJECT);
		m_Tutorial.AddField("_save_key_", "tutorial");
	}

	// フラグを設定
	public static void SetTutorialFlag(string key, bool sw) {
		if (m_Tutorial != null) {
			if (m_Tutorial.HasField(key)) {
				m_Tutorial.SetField(key, sw);
			}
			else {
				m_Tutorial.AddField(key, sw);
			}
		}
	}

	// フラグを返す
	public static bool IsTutorialFlag(string key) {
		if (m_Tutorial != null) {
			return m_Tutorial.GetFieldBool(key);
		}
		return false;
	}

	/// <summary>
	/// アプリ招待チュートリアル
	/// </summary>
	private static int m_InvitePhasePostTutorial = 0;
	public static void SetInvitePhasePostTutorial(int phase) {
		m_InvitePhasePostTutorial = phase;
		SavePlayer();
	}
	public static void ResetInvitePhasePostTutorial() {
		if (GetFriendCount() == 0 && playerData.is_beginner) {
			SetInvitePhasePostTutorial(0);
		}
		isInvitePhaseReset = false;
	}
	public static bool isInvitePhaseReset = false;
	public static int GetInvitePhasePostTutorial() {
		return m_InvitePhasePostTutorial;
	}
	//----------------------------------------------------------------
	// サスペンド
	//----------------------------------------------------------------
	// セーブ
	public static void SaveSuspend() {
		if (m_Suspend != null) {
			sysSecurityPlayerPrefs.SetEncrypt(SUSPEND_KEY, m_Suspend.Print());
			sysSecurityPlayerPrefs.Save();
		}
	}

	// ロード
	public static void LoadSuspend() {
		// 保存先
		string suspend = sysSecurityPlayerPrefs.GetEncrypt(SUSPEND_KEY, string.Empty);
		if (!string.IsNullOrEmpty(suspend) && m_Suspend == null) {
			m_Suspend = new sysJson(suspend);;
		}

		if (m_Suspend == null || m_Suspend.GetFieldString("_save_key_") != "suspend") {
			m_Suspend = new sysJson(sysJson.Type.OBJECT);
			m_Suspend.AddField("_save_key_", "suspend");
		}
	}

	// 削除
	public static void DeleteSuspend() {
		m_Suspend = null;

		sysSecurityPlayerPrefs.DeleteKey(SUSPEND_KEY);
		sysSecurityPlayerPrefs.Save();

		m_Suspend = new sysJson(sysJson.Type.OBJECT);
		m_Suspend.AddField("_save_key_", "suspend");

		isInit = false;
	}

	// クエスト情報を退避させる
	public static void SetQuest(sysJson value) {
		if (m_Suspend != null) {
			m_Suspend.SetField("quest", value);
		}
	}

	// クエスト情報を返す
	public static sysJson GetQuest() {
		if (m_Suspend != null) {
			sysJson json = m_Suspend.GetField("quest");
			if (json == null || json.count == 0) {
				return null;
			}
			return json;
		}
		return null;
	}

	// クエスト情報を削除
	public static void ClearQuest() {
		if (m_Suspend != null) {
			m_Suspend.RemoveField("quest");
		}
	}

	//==============================================================//
	// Package: 課金 //
	//==============================================================//
	public enum ConstraintState {
		Normal,
		Constraint,
		Close,
		None = Normal,
		Visible = Normal,
	}

	//==============================================================//
	// Package: ユーザーデータ //
	//==============================================================//
	public static ConstraintState constraintState = ConstraintState.Normal;
	public static string beldarixToken = string.Empty;
	public static string migrateToken = string.Empty;
	public static bool isHadMigrated = false;
	public static bool isRefundAccept = false;
}
