/*
 * Declares the base request element for the game's server API. It holds the value structs that
 * parse reply JSON (mostly through sysJson) and encode request bodies, plus the behaviour every
 * API element inherits. The constructor and CreateURL build the address. SetParamDefault then adds
 * query parameters for GET, or a UTF-8 body for POST, and attaches headers from the native layer.
 * When a reply arrives, OnParseResponse decodes the common envelope with MiniJSON, records server
 * time, applies the maintenance-count mode and maps the result code, and it may chain follow-up
 * refresh requests through ApplyNotify. The static clock offset kept here feeds GetCurrentTime,
 * which several isValid checks use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class appNetworkElement : sysNetworkElement {
	/** 最新のserver_time */
	protected static long s_ServerTime;
	/** serverの時間と誤差（あればtrue/マイナスも） */
	protected static long s_DifferenceServerTime;
	/** 通信メソッド */
	public enum ConnectType {
		/** GETで通信(default) */
		GET = 0,
		/** POSTで通信 */
		POST,
	}

	/** 解析できないレスポンス */
	public static readonly string UNKNOWN_RESPONSE = "ERROR: Unknown response";
	
#region サーバーとのデータのやりとり用

	/** プロトコルの共通部分 */
	public class ResponseCommon : IResponse {
		/** 戻り値 ※appNetworkのResultStatusと一緒 */
		public int result;
		/** server時間 */
		public Int64 server_time;
		/** メンテの回数 */
		public int maintenance_count;
		/** 次のメンテの時間 */
		public Int64 next_maintenace_time;
		/** 特殊なコード */
		public int[] notifies;
		/** 人間向けのメッセージ */
		public string message;
		
		/** コンストラクタ */
		public ResponseCommon() {
			// Reset puts -1 or null in every field. Decode skips maintenance_count,
			// next_maintenace_time and notifies on a maintenance reply, so those fields keep these
			// sentinel values.
			Reset();
		}

		/** リザルトを列挙型で取得 */
		public appNetwork.ResultStatus resultStatus {
			// The raw int is cast with no range check. A code with no enum member still converts,
			// which is why OnParseResponse also compares plain numbers.
			get { return (appNetwork.ResultStatus)result; }
		}

		/** 初期化 */
		public void Reset() {
			result = -1;
			server_time = -1;
			maintenance_count = -1;
			next_maintenace_time = -1;
			notifies = null;
			message = string.Empty;
		}

		/** mini.json用 */
		public void Decode(IDictionary json) {
			// Throwing sysJsonException here lets ResponseParseCommon catch it and return null,
			// which OnParseResponse then reports as UNKNOWN_RESPONSE.
			if ( json == null ) {
				throw new sysJsonException( this.GetType() + " Decode() >>  json is None" );
			}
			// 戻り値
			result = MiniJSONUtil.GetSafeInt(json, "result");
			// server時間
			server_time = MiniJSONUtil.GetSafeLong(json, "time");
			
			// メンテナンスの場合はこの後の情報は一切ない
			if ( resultStatus != appNetwork.ResultStatus.MAINTENANCE ) {
				// メンテの回数
				maintenance_count = MiniJSONUtil.GetSafeInt(json, "maintenance_count");
				// 次のメンテの時間
				next_maintenace_time = MiniJSONUtil.GetSafeLong(json, "next_maintenance_time");
				// Every non-maintenance reply overwrites the next-maintenance time stored in
				// appPlayerPrefs. If the key is absent, the stored value is whatever the safe
				// getter yields.
				appPlayerPrefs.nextMaintenanceTime = next_maintenace_time;
				
				// 特殊なコード
				IList tempNotifies = MiniJSONUtil.GetList(json, "notifies");
				// notifies stays null for a missing or empty list. ApplyNotify checks for both
				// null and zero length before it loops.
				if ( tempNotifies != null && 0 < tempNotifies.Count ) {
					notifies = new int[tempNotifies.Count];
					for (int i = 0, imax = tempNotifies.Count; i < imax; i++) {
						notifies[i] = MiniJSONUtil.GetSafeInt(tempNotifies, i);
					}
				}
			}
			
			// 人間向けのメッセージ
			message = MiniJSONUtil.GetSafeString(json, "message");
		}

		/** sysJson用 */
		public void Decode(sysJson json) {
		}
	}

	/** response ユーザ情報 */
	public struct DataUser {
		/** ユーザーID（サーバー） */
		public Int64 id;
		/** 名前 */
		public string name;
		/** ランク */
		public int rank;
		/** 経験値 */
		public Int64 experience;
		/** ゲーム内通貨 */
		public Int64 coin;
		/** 無料ゲーム内通貨 */
		public int free_money;
		/** 有料ゲーム内通貨 */
		public int charge_money;
		/** 代表キャラID */
		public Int64 leader_user_char_id;
		/** フレンドコード */
		public Int64 friend_code;
		/** 体力回復した時間 */
		public Int64 stamina_recover_at;
		/** スタミナ回復拡張 */
		public int extend_stamina;
		/** 前回ログイン時間 */
		public Int64 login_at;
		/** ログインカウンタ */
		public int logincount;
		/** ログインコンティニュー */
		public int logincontinue;
		/** アイテム */
		public DataItem[] items;
		/** キャラ所持上限数 */
		public int max_char_slot;
		/** 助っ人ポイント */
		public int friend_point;
		/** 初回フレンド申請件数 */
		public int first_friend_count;
		/** 初回フレンド申請件数最大値 */
		public int max_first_friend_count;
		/** 初心者フラグ */
		public bool is_beginner;
		/** マルチクエストを遊んだ回数 */
		public int multi_quest_count;
		/** お助けボーナス受取済み回数 */
		public int adhoc_bonus_count;
		/** お助けボーナス受取可能回数 */
		public int rest_adhoc_bonus_count;

		/** 無料＋有料の合計値 */
		public int totalMoney {
			// Both parts are int, so the sum is int. For example, 120 free plus 30 paid gives 150.
			get { return this.free_money + this.charge_money; }
		}

		/** 初回フレンド数が最大かどうか */
		public bool isMaxFirstFriend {
			// The test is >= rather than ==, so a count above the maximum (6 of 5) also reads as
			// full. With both fields at their default of 0 it is true.
			get { return this.first_friend_count >= this.max_first_friend_count; }
		}
		
		/** お助けを受注可能回数が上限かどうか */
		public bool isMaxAdhocBonus {
			// Only exactly zero counts as the limit. A negative remaining value reads as not at
			// the limit.
			get { return this.rest_adhoc_bonus_count == 0; }
		}

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			this.id = json.GetFieldLongSafe("id");
			this.name = json.GetFieldStringSafe("name");
			this.rank = json.GetFieldIntSafe("rank");
			this.experience = json.GetFieldIntSafe("experience");
			this.coin = json.GetFieldLongSafe("coin");
			this.free_money = json.GetFieldIntSafe("free_money");
			this.charge_money = json.GetFieldIntSafe("charge_money");
			this.leader_user_char_id = json.GetFieldLongSafe("leader_user_char_id");
			this.friend_code = json.GetFieldLongSafe("friend_code");
			this.stamina_recover_at = json.GetFieldLongSafe("stamina_recover_at");
			this.extend_stamina = json.GetFieldIntSafe("extend_stamina");
			this.login_at = json.GetFieldLongSafe("login_at");
			// The JSON keys differ from the field names for both login counters: count_of_login
			// fills logincount and count_of_continuous_login fills logincontinue.
			this.logincount = json.GetFieldIntSafe("count_of_login");
			this.logincontinue = json.GetFieldIntSafe( "count_of_continuous_login" );
			sysJson field = null;
			field = json.GetFieldSafe("items");
			// items keeps its previous value (null for a fresh struct) when the key is missing or
			// the collection is empty. Otherwise the array is sized from field.count and filled in
			// the order field.dict enumerates.
			if ( field != null && 0 < field.count ) {
				items = new DataItem[field.count];
				int i = 0;
				foreach ( KeyValuePair<string, sysJson> fieldJson in field.dict ) {
					DataItem idata;
					idata = new DataItem();
					// DataItem.Parse throws sysJsonException on a null element, which aborts the
					// whole user parse partway through.
					idata.Parse(fieldJson.Value);
					items[i] = idata;
					
					// カウントアップ
					++i;
				}
			}
			this.max_char_slot = json.GetFieldIntSafe("max_char_slot");
			this.friend_point = json.GetFieldIntSafe("friend_point");
			
			this.is_beginner = json.GetFieldBoolSafe("is_beginner");
			this.first_friend_count = json.GetFieldIntSafe("first_friend_count");
			this.max_first_friend_count = json.GetFieldIntSafe("max_first_friend_count");

			this.multi_quest_count = json.GetFieldIntSafe("multi_quest_count");

			this.adhoc_bonus_count = json.GetFieldIntSafe("adhoc_bonus_count");
			this.rest_adhoc_bonus_count = json.GetFieldIntSafe("rest_adhoc_bonus_count");
		}
	}
	/** response マイキャラ情報 */
	public struct DataChara {
		/** ユーザーキャラID */
		public Int64 id;
		/** ユーザーID（サーバー） */
		public Int64 user_id;
		/** キャラクターID（キャラのパラメータ参照用） */
		public int char_id;
		/** レベル */
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt level;	// アビリティスクロールを見られるとまずいので暗号化
		/** 経験値 */
		public int experience;
		/** ラック */
		public int luck;
		/** 拡張ラック */
		public int extend_luck;
		/** ボーナスラック ※兄弟機能 */
		public int bonus_luck;
		/** 拡張HP */
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt extend_hp;
		/** 拡張アタック */
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt extend_attack;
		/** 拡張素早さ */
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt extend_speed;
		// クライアント用データ
		public appCharaParam.Data.Param param;
		public Int64 chara_num;
		/** データは常に正しいわけではないので実際に存在するか */
		public bool nodata;

		/** 拡張Hpの実数値を取得 */
		public int realExtHp {
			// Stored values are scaled by 1000, and the float product is truncated toward zero.
			// For example, 2500 gives 2.5 and then 2, while 999 gives 0. The attack and speed
			// getters below work the same way.
			get { return (int)(this.extend_hp * 0.001f); }
		}
		/** 拡張Atkの実数値を取得 */
		public int realExtAtk {
			get { return (int)(this.extend_attack * 0.001f); }
		}
		/** 拡張Spdの実数値を取得 */
		public int realExtSpd {
			get { return (int)(this.extend_speed * 0.001f); }
		}
		
		/** 幸運の合計値を取得 */
		public int totalLuck {
			// This sum includes extend_luck, and luckWithOutEx below leaves it out. For example,
			// luck 10, bonus 2 and extend 5 give 17 here and 12 there.
			get { return this.luck + this.bonus_luck + this.extend_luck; }
		}
		/** 幸運の合計値 */
		public int luckWithOutEx {
			get { return this.luck + this.bonus_luck; }
		}

		/** 有効なデータかどうか */
		public bool isValid {
			// Validity depends only on the server id, not on nodata. A struct that Parse left
			// early on an empty object keeps its default id.
			get { return appNetworkUtil.IsValidServerId(this.id); }
		}


		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			// json が無い場合はデータなしとして救済
			if ( 0 == json.count ) {
				// An empty object returns before anything is assigned. nodata keeps its previous
				// value (false for a fresh struct), and param stays unset.
				return;
			}
			// nodata starts true and is cleared only once the character's asset file is found in
			// the downloader's list below. Every early exit after this point leaves it true.
			this.nodata = true;
			
			this.id = json.GetFieldLongSafe("id");
			this.user_id = json.GetFieldLongSafe("user_id");
			this.char_id = (int)json.GetFieldLongSafe("char_id");
			this.level = json.GetFieldIntSafe("level");
			this.experience = json.GetFieldIntSafe("experience");
			this.luck = json.GetFieldIntSafe("luck");
			this.extend_luck = json.GetFieldIntSafe("extend_luck");
			this.bonus_luck = json.GetFieldIntSafe("bonus_luck");
			this.extend_hp = json.GetFieldIntSafe("extend_hp");
			this.extend_attack = json.GetFieldIntSafe("extend_attack");
			this.extend_speed = json.GetFieldIntSafe("extend_speed");
			
			// chara_num joins the collection number to the last five digits of char_id. With
			// GetNo() = 3 and char_id 1234567 it is 300000 + 34567 = 334567. With no collection
			// entry, fixNum stays 0 and the result is just 34567.
			Int64 fixNum = 0;
			var tempCol = appCollectionParam.GetData(this.char_id);
			if ( tempCol != null ) {
				fixNum = tempCol.GetNo() * 100000;
			}
			this.chara_num = fixNum + (this.char_id % 100000);

			// パラメータがないと何もできないのでエラーでＯＫ
			if ( !appCharaParam.isValid ) {
				appDebugMenu.LogError( "キャラパラメータが存在しない" );
				return;
			}
			var charaData = appCharaParam.GetData(char_id);
			if ( charaData != null ) {
				appObjectData.AssetBase charAsset = charaData.GetAsset();
				if ( charAsset != null ) {
					// The asset file name is lower-cased before the lookup, so the downloader's
					// list is searched with lower-case names.
					if ( appAsset.downloader.GetDownloadFile(charAsset.GetFileName().ToLower()) != null ) {
						this.nodata = false;
					}
				}
			}
			// When the character data or its asset file is missing, char_id is overwritten with a
			// fixed fallback id and its data is looked up again. nodata stays true, which records
			// that the server's char_id was replaced.
			if ( this.nodata ) {
				appDebugMenu.LogError( "changed char_id >> " + 11102101 + " from " + char_id );
				// キャラが見つからなかった場合ゴブリンで初期化
				char_id = 11102101;
				charaData = appCharaParam.GetData(char_id);
				if ( charaData == null ) {
					appDebugMenu.LogError( "火属性剣☆１のゴブリンが存在しない" );
				}
			}

			// この時点で最新のデータでない可能性もあるが、Character.csのInit()で設定
			// (その前にデータを取りたいだけなので)
			if ( charaData != null ) {
				// GetParam receives the decoded level. If even the fallback lookup returned null,
				// param keeps its earlier value.
				this.param = charaData.GetParam( this.level );
			}
		}
	}
	/** response 中断データ */
	public struct DataResume {
		/** クエストID */
		public uint quest_id;
		/** マップID */
		public uint map_id;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			this.quest_id = (UInt32)json.GetFieldLongSafe("quest_id");
			this.map_id = (UInt32)json.GetFieldLongSafe("map_id");
		}
	}

	/** response お知らせ */
	public struct DataEventMessage {
		/** カテゴリ */
		public enum Category {
			/** 不正 */
			Ivalid,
			/** 重要なお知らせ */
			Important,
			/** イベント */
			Event,
			/** キャンペーン */
			Campaign,
			/** アップデート */
			Update,
			/** 不具合情報 */
			Fault,
			/** メンテナンス情報 */
			Maintenance,
			/** その他 */
			Other,
		}

		/** 閉店文 */
		public string released_text;
		/** サマリー */
		public string summary;
		/** 本文 */
		public string message;
		/** カテゴリ */
		public Category type_id;
		/** 重要度（高い方が上にくる） */
		public int priority;
		/** 掲載開始時刻 */
		public Int64 start_at;
		/** 掲載終了時刻 */
		public Int64 end_at;
		/** 重要なお知らせかどうか */
		public bool important;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}

			this.released_text = json.GetFieldStringSafe("released_text");
			this.summary = json.GetFieldStringSafe("summary");
			// 内容が設定されていて、改行コードが文字で初期化されている場合は
			// 混じっているエスケープを置換
			if ( !string.IsNullOrEmpty(this.summary) ) {
				// This runs only for non-empty text. It turns each two-character backslash-n
				// sequence into a real line break, so text with no escapes is unchanged.
				this.summary = this.summary.Replace( "\\n", "\n" );
			}
			this.message = json.GetFieldStringSafe("message");
			// 内容が設定されていて、改行コードが文字で初期化されている場合は
			// 混じっているエスケープを置換
			if ( !string.IsNullOrEmpty(this.message) ) {
				this.message = this.message.Replace( "\\n", "\n" );
			}
			// The int is cast straight to Category. 0 maps to the first member, and values outside
			// the enum stay as raw numbers.
			this.type_id = (Category)json.GetFieldIntSafe("type_id");
			this.priority = json.GetFieldIntSafe("priority");
			this.start_at = json.GetFieldLongSafe("start_at");
			this.end_at = json.GetFieldLongSafe("end_at");
			this.important = json.GetFieldBoolSafe("important");
		}

		/** 有効期限 */
		public bool isValid {
			get {
				// The window is checked against server-adjusted time and includes both ends. With
				// start_at 100 and end_at 200, times 100 and 200 are valid and 201 is not.
				var nowTime = appNetworkElement.GetCurrentTime();
				return this.start_at <= nowTime && nowTime <= this.end_at;
			}
		}
	}
	/** response メール */
	public struct DataMail {
		/** 状態「0:送信 1:受信 2:削除」 */
		public enum Status {
			SENT,		// 0
			RECEIVED,	// 1
			DELETED,	// 2
		}
		/** メールID */
		public Int64 id;
		/** ユーザID（受信者） */
		public Int64 user_id;
		/** 送信者ID */
		public Int64 sender_id;
		/** タイトル */
		public string title;
		/** 本文 */
		public string message;
		/** 状態「0:送信 1:受信 2:削除」 */
		public Status status;
		/** 報酬フラグ */
		public bool has_reward;
		/** 作成日時 */
		public Int64 create_at;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			
			this.id = json.GetFieldLongSafe("id");
			this.user_id = json.GetFieldLongSafe("user_id");
			this.sender_id = json.GetFieldLongSafe("sender_id");
			this.title = json.GetFieldStringSafe("title");
			// 内容が設定されていて、改行コードが文字で初期化されている場合は
			// 混じっているエスケープを置換
			if ( !string.IsNullOrEmpty(this.title) ) {
				this.title = this.title.Replace( "\\n", "\n" );
			}
			this.message = json.GetFieldStringSafe("message");
			// 内容が設定されていて、改行コードが文字で初期化されている場合は
			// 混じっているエスケープを置換
			if ( !string.IsNullOrEmpty(this.message) ) {
				this.message = this.message.Replace( "\\n", "\n" );
			}
			this.status = (Status)json.GetFieldIntSafe("status");
			// This uses GetFieldBool, while the other fields here use the Safe getters.
			this.has_reward = json.GetFieldBool("has_reward");
			// The JSON key is created_at, while the field is named create_at.
			this.create_at = json.GetFieldLongSafe("created_at");
		}
	}

	/** response フレンドデータ */
	public struct DataFriend {
		/** ユーザーID */
		public Int64 user_id;
		/** 助っ人ポイント */
		public int buddy_point;
		/** 助っ人ポイントがロック中か */
		public bool buddy_point_locked;

		/** 次のバナー報酬 */
		public DataItem next_bonus;
		/** フレンドのユーザー情報 */
		public DataUserSummary friend_user;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			
			this.user_id = json.GetFieldLongSafe("user_id");
			this.buddy_point = json.GetFieldIntSafe("buddy_point");
			this.buddy_point_locked = json.GetFieldBoolSafe("buddy_point_locked");
			// Both nested parses receive whatever GetFieldSafe returns. A null sub-object makes
			// the nested Parse throw sysJsonException, which aborts this friend entry.
			this.next_bonus.Parse(json.GetFieldSafe("next_bonus"));
			this.friend_user.Parse(json.GetFieldSafe("friend_user"));
		}
	}

	/** response フレンドのユーザーのデータ概要 */
	public struct DataUserSummary {
		/** ユーザーID */
		public Int64 id;
		/** フレンドコード */
		public Int64 friend_code;
		/** 名前 */
		public string name;
		/** ランク */
		public int rank;
		/** 経験値 */
		public int experience;
		/** 代表キャラのデータ */
		public DataChara leader_user_char;
		/** ログインした時間 （MAX10時間前に遡ったTIME） */
		public Int64 login_at;
		/** 初心者かフラグ */
		public bool is_beginner;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			// An empty object leaves every field at its default, so isValid then depends on the
			// default id.
			if ( 0 == json.count ) {
				return;
			}
			
			this.id = json.GetFieldLongSafe("id");
			this.friend_code = json.GetFieldLongSafe("friend_code");
			this.name = json.GetFieldStringSafe("name");
			this.rank = json.GetFieldIntSafe("rank");
			this.experience = json.GetFieldIntSafe("experience");
			// The leader is parsed by DataChara.Parse, so its asset check and fallback char_id
			// replacement also apply to friends' leaders.
			this.leader_user_char.Parse(json.GetFieldSafe("leader_user_char"));
			this.login_at = json.GetFieldLongSafe("login_at");
			// is_beginner is never read from JSON here; each parse resets it to false.
			this.is_beginner = false;
		}

		/** 有効なデータかどうか */
		public bool isValid {
			get { return appNetworkUtil.IsValidServerId(this.id); }
		}
	}

	/** response 編成キャラ */
	public struct DataCharaCollection {
		/** ステート：0…COLLECTION対象ではない, 1…O状態, 2…P状態 */
		public enum Status {
			NONE,			// COLLECTION対象ではない
			OWNER,			// O状態
			HELPER,			// P状態
		}
		/** ユーザーID */
		public Int64 user_id;
		/** キャラクター＋レアリティ */
		public Int64 char_id;
		/** ステート：0…COLLECTION対象ではない, 1…O状態, 2…P状態 */
		public Status state;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			
			this.user_id = json.GetFieldLongSafe("user_id");
			this.char_id = (int)json.GetFieldLongSafe("char_id");
			this.state = (Status)json.GetFieldIntSafe("state");
		}
	}

	/** response お助け情報 */
	public struct DataCheer {
		/** クエストID */
		public Int64 quest_id;
		/** お助け情報の使用者 */
		public Int64 target_user_id;
		/** お助け情報の使用者の名前 */
		public string target_user_name;
		/** お助け情報の使用者の最初のキャラ */
		public int target_user_first_char_id;
		/** お助け情報に情報料を払ったユーザーID */
		public Int64 cheer_user_id;
		/** お助け情報に情報料を払ったユーザーの名前 */
		public string cheer_user_name;
		/** お助け情報に情報料を払ったユーザーの最初のキャラ */
		public int cheer_user_first_char_id;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			
			this.quest_id = json.GetFieldLongSafe("quest_id");
			this.target_user_id = json.GetFieldLongSafe("target_user_id");
			this.target_user_name = json.GetFieldStringSafe("target_user_name");
			this.target_user_first_char_id = (int)json.GetFieldLongSafe("target_user_first_char_id");
			this.cheer_user_id = json.GetFieldLongSafe("cheer_user_id");
			this.cheer_user_name = json.GetFieldStringSafe("cheer_user_name");
			this.cheer_user_first_char_id = (int)json.GetFieldLongSafe("cheer_user_first_char_id");
		}

		/** 使用情報を取得 */
		public DataSendCheer GetSendCheer() {
			// Only quest_id and target_user_id go into the request struct. The names and
			// first-character ids stay on the response side.
			return new DataSendCheer(this.quest_id, this.target_user_id);
		}
	}
	/** response お助けメッセージ */
	public struct DataCheerFeed {
		/** 喋らせるメッセージ */
		public string cheer_feed_msg;
		
		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			
			// This reads the node's own string value rather than a named field, so the caller must
			// pass the string element itself.
			this.cheer_feed_msg = json.str;
		}
	}


	/**
	アイテムデータ
	*/
	public struct DataItem {
		/** アイテム種別 */
		public enum Type { BUILDUP = (int)appCommonParam.ItemType.BUILDUP }
		/** ユーザーアイテムID */
		public int item_id;
		/** アイテム種別 */
		public int item_type;
		/** 個数 */
		public int cnt;
		
		/** JsonParse */
		public void Parse(sysJson json) {
			// Parse throws on null, while both Decode overloads below return silently and leave
			// the struct unchanged.
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			this.item_id = (int)json.GetFieldLongSafe("item_id");
			this.item_type = json.GetFieldIntSafe("item_type");
			this.cnt = json.GetFieldIntSafe("cnt");
		}
		
		/** sysJson用 */
		public void Decode(sysJson json) {
			if ( json == null ) {
				return;
			}
			// The non-Safe getters read the same three keys that Encode writes, so Encode output
			// decodes back into an equal item.
			this.item_id = (int)json.GetFieldLong("item_id");
			this.item_type = json.GetFieldInt("item_type");
			this.cnt = json.GetFieldInt("cnt");
		}
		
		/** IDictionary用 */
		public void Decode(IDictionary json) {
			if ( json == null ) {
				return;
			}
			// item_id is read as int through GetSafeInt here, while Encode and EncodeMiniJson
			// write it as Int64.
			this.item_id = MiniJSONUtil.GetSafeInt(json, "item_id");
			this.item_type = MiniJSONUtil.GetSafeInt(json, "item_type");
			this.cnt = MiniJSONUtil.GetSafeInt(json, "cnt");
		}
		
		/**
		絞り込みバイナリ用(IDictionary型)
		*/
		public MiniJSONUtil.Serializer EncodeMiniJson() {
			// This builds the same three keys as Encode, but as a MiniJSONUtil serializer object.
			// DataDropBox and DataLuckBonus nest this output inside their own encodings.
			MiniJSONUtil.Serializer tempItem = new MiniJSONUtil.Serializer(MiniJSONUtil.Serializer.Type.OBJECT);
			tempItem.AddField("item_id", (Int64)this.item_id);
			tempItem.AddField("item_type", this.item_type);
			tempItem.AddField("cnt", this.cnt);
			
			return tempItem;
		}
		
		/** JSON用(sysJson型) */
		public sysJson Encode() {
			sysJson temp = new sysJson(sysJson.Type.OBJECT);
			temp.AddField("item_id", (Int64)this.item_id);
			temp.AddField("item_type", this.item_type);
			temp.AddField("cnt", this.cnt);
			return temp;
		}
		
		/** 報酬データに変換 */
		public appObjectData.DropBase.Item ConvertClientData() {
			// クライアントのデータに上書きする
			return new appObjectData.DropBase.Item {
				id		= this.item_id,
				type	= (appCommonParam.ItemType)this.item_type,
				weight	= 1,
				cnt		= this.cnt,
			};
		}
	}
	
	/**
	ドロップデータ
	【応急処置】誤魔化すためにstringの"guid"にintの"guidHash"を追加
	*/
	public struct DataDrop {
		/** ステージ移動ID ※応急処置 */
		public uint block_id;
		/** ドロップアイテム一覧 */
		public DataDropBox[] boxes;
		/** GUID */
		public string guid;
		/// <summary>
		/// Encode writes only guid. Parse and Decode recompute this value from guid with
		/// string.GetHashCode, so it never travels in JSON.
		/// </summary>
		private int m_GuidHash;
		
		/** ダウンロードファイル名を作る際に使用するGUIDを取得 */
		public int guidHash {
			get { return m_GuidHash; }
		}
		
		/** ドロップ一覧を取得 */
		public appObjectData.DropBase.Box[] GetDropBoxes() {
			// With no boxes this returns null, not an empty array, so callers must check for null.
			if ( boxes == null || boxes.Length == 0 ) {
				return null;
			}
			appObjectData.DropBase.Box[] tempBoxes = new appObjectData.DropBase.Box[boxes.Length];
			for (int i = 0, imax = boxes.Length; i < imax; ++i) {
				// Each server box becomes a client box that holds exactly one item; see
				// DataDropBox.ConvertClientData.
				tempBoxes[i] = boxes[i].ConvertClientData();
			}
			return tempBoxes;
		}
		
		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			this.block_id = (UInt32)json.GetFieldLongSafe("block_id");
			this.guid = json.GetFieldStringSafe("guid");
			this.m_GuidHash = this.guid.GetHashCode();
			sysJson field = null;
			field = json.GetFieldSafe("boxes");
			if ( field != null && 0 < field.count ) {
				boxes = new DataDropBox[field.count];
				int i = 0;
				foreach ( KeyValuePair<string, sysJson> fieldJson in field.dict ) {
					DataDropBox idata;
					idata = new DataDropBox();
					idata.Parse(fieldJson.Value);
					boxes[i] = idata;
					
					// カウントアップ
					++i;
				}
			}
		}
		
		/** 絞り込みバイナリ用 */
		public MiniJSONUtil.Serializer EncodeMiniJson() {
			MiniJSONUtil.Serializer dropData = new MiniJSONUtil.Serializer(MiniJSONUtil.Serializer.Type.OBJECT);
			dropData.AddField("block_id", this.block_id);
			dropData.AddField("guid", this.guid);

			// The boxes key is left out entirely when there are no boxes. Decode then leaves boxes
			// at its prior value.
			if ( boxes != null && 0 < boxes.Length ) {
				MiniJSONUtil.Serializer array = new MiniJSONUtil.Serializer(MiniJSONUtil.Serializer.Type.ARRAY);
				for (int i = 0, imax = boxes.Length; i < imax; i++) {
					array.Add(boxes[i].EncodeMiniJson());
				}
				dropData.AddField("boxes", array);
			}
			return dropData;
		}
		
		/** JSON用(sysJson型) */
		public sysJson Encode() {
			sysJson dropData = new sysJson(sysJson.Type.OBJECT);
			dropData.AddField("block_id", this.block_id);
			dropData.AddField("guid", this.guid);

			if ( boxes != null && 0 < boxes.Length ) {
				sysJson array = new sysJson(sysJson.Type.ARRAY);
				for (int i = 0, imax = boxes.Length; i < imax; i++) {
					array.Add(boxes[i].Encode());
				}
				dropData.AddField("boxes", array);
			}
			return dropData;
		}
		
		/** ドロップデータをデコード ※応急処置 */
		public void Decode(sysJson json) {
			if ( json == null ) {
				return;
			}
			this.block_id = (UInt32)json.GetFieldLongSafe("block_id");
			// Decode reads guid and boxes with the non-Safe getters and fills boxes through
			// DataDropBox.Decode, which also restores appeared. Parse goes through
			// DataDropBox.Parse, which does not.
			this.guid = json.GetFieldString("guid");
			this.m_GuidHash = this.guid.GetHashCode();
			sysJson field = json.GetField("boxes");
			if ( field != null && 0 < field.count ) {
				boxes = new DataDropBox[field.count];
				int i = 0;
				foreach ( KeyValuePair<string, sysJson> fieldJson in field.dict ) {
					DataDropBox idata;
					idata = new DataDropBox();
					idata.Decode(fieldJson.Value);
					boxes[i] = idata;
					
					// カウントアップ
					++i;
				}
			}
		}
	}
	
	/** response ドロップボックスデータ */
	public struct DataDropBox {
		/**
		開始時種別（ボックスの種類）
		0 … 開始時宝箱
		1 … マップ上設置宝箱
		2 … 確率ドロップ宝箱
		3 … 取得箇所なし宝箱
		*/
		public int type;
		/**
		マップ上設置宝箱の場合の取得マップ番号
		取得できるエリア番号（ボックスの番号）
		*/
		public int area;
		/**
		確率ドロップ宝箱（ランクに応じて宝箱の見た目、取得物がかわる）
			1 … ブロンズ
			2 … シルバー
			3 … ゴールド
			4 … レインボー
			5 … リベンジプレミアム
		*/
		public int rank;
		/** アイテム */
		public DataItem item;
		/** 取得済みか */
		public bool appeared;
		
		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			
			this.type = json.GetFieldIntSafe("type");
			this.area = json.GetFieldIntSafe("area");
			this.rank = json.GetFieldIntSafe("rank");
			// Parse never reads appeared; only Decode restores it, and both encoders write it. So
			// the flag survives this type's own Encode/Decode round trip but starts false after a
			// server parse.
			this.item.Parse(json.GetFieldSafe("item"));
		}
		
		/** 絞り込みバイナリ用 */
		public MiniJSONUtil.Serializer EncodeMiniJson() {
			MiniJSONUtil.Serializer dropBox = new MiniJSONUtil.Serializer(MiniJSONUtil.Serializer.Type.OBJECT);
			dropBox.AddField("type", this.type);
			dropBox.AddField("area", this.area);
			dropBox.AddField("rank", this.rank);
			dropBox.AddField("appeared", this.appeared);
			dropBox.AddField("item", this.item.EncodeMiniJson());
			return dropBox;
		}
		
		/** JSON用 */
		public sysJson Encode() {
			sysJson dropBox = new sysJson(sysJson.Type.OBJECT);
			dropBox.AddField("type", this.type);
			dropBox.AddField("area", this.area);
			dropBox.AddField("rank", this.rank);
			dropBox.AddField("appeared", this.appeared);
			dropBox.AddField("item", this.item.Encode());

			return dropBox;
		}
		
		/** データを復元 */
		public void Decode(sysJson json) {
			if ( json == null ) {
				return;
			}
			this.type = json.GetFieldInt("type");
			this.area = json.GetFieldInt("area");
			this.rank = json.GetFieldInt("rank");
			this.appeared = json.GetFieldBool("appeared");
			// The nested item goes through DataItem.Parse, which throws on a missing item, even
			// though a null box only returns.
			this.item.Parse(json.GetField("item"));
		}
		
		/** 報酬情報に変換 */
		public appObjectData.DropBase.Box ConvertClientData() {
			appObjectData.DropBase.Box serverBox = new appObjectData.DropBase.Box();
			// A type of 0 becomes 1 before the cast, and every other value passes through
			// unchanged. For example, 0 gives 1 and 2 gives 2.
			serverBox.type	= (appCommonParam.TreasureBoxType)((this.type == 0) ? 1 : this.type);
			serverBox.area	= this.area;
			serverBox.rank	= this.rank;
			serverBox.prob	= 1000;	// 宝箱の中身は100%報酬

			// 開きたい宝箱は１個
			appObjectData.DropBase.Item tempItem = item.ConvertClientData();
			serverBox.items = new appObjectData.DropBase.Item[]{tempItem};

			return serverBox;
		}
	}
	
	/** response 報酬 */
	public struct DataGotBonus {
		/** 通常報酬 */
		public DataItem normal;
		
		/** 制圧ダメージ無し報酬 */
		public DataItem no_continue;
		
		/** タイムクリア報酬 */
		public DataItem speed_clear;

		/** 絆報酬 */
		public DataGotBonusKizuna[] kizuna;
		
		/** 助っ人報酬 */
		public DataItem[] crystal;

		/** 助っ人拡張報酬(異民族狩りチャート用) */
		public DataItem[] crystal_extra;

		/** 幸運報酬 */
		public DataLuckBonus[] luck_crystal;

		/** 貢献報酬 */
		public DataItem[] contribute;
		
		/** ホスト報酬 */
		public DataItem host;
		
		/** ノーマル報酬＋ステージクリア報酬 */
		public DataItem[] stage_complete;

		/** フィールドドロップ報酬 */
		public DataItem[] drop;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			sysJson field;
			// 通常報酬
			field = json.GetFieldSafe("normal");
			// Single rewards are parsed only when their object is present and non-empty. Otherwise
			// the field keeps a default DataItem whose values are all zero.
			if ( field != null && 0 < field.count ) {
				normal.Parse(field);
			}
			// 制圧ダメージ無し報酬
			field = json.GetFieldSafe("no_continue");
			if ( field != null && 0 < field.count ) {
				no_continue.Parse(field);
			}
			// タイムクリア報酬
			field = json.GetFieldSafe("speed_clear");
			if ( field != null && 0 < field.count ) {
				speed_clear.Parse(field);
			}
			// 絆報酬
			field = json.GetFieldSafe("kizuna");
			// Every list below follows the same pattern. The array stays null when the key is
			// missing or empty; otherwise it is sized from field.count and filled in field.dict
			// order. A null element throws from the element's Parse.
			if ( field != null && 0 < field.count ) {
				kizuna = new DataGotBonusKizuna[field.count];
				int i = 0;
				foreach ( KeyValuePair<string, sysJson> fieldJson in field.dict ) {
					DataGotBonusKizuna idata;
					idata = new DataGotBonusKizuna();
					idata.Parse(fieldJson.Value);
					kizuna[i] = idata;
					
					// カウントアップ
					++i;
				}
			}
			// 助っ人報酬
			field = json.GetFieldSafe("crystal");
			if ( field != null && 0 < field.count ) {
				crystal = new DataItem[field.count];
				int i = 0;
				foreach ( KeyValuePair<string, sysJson> fieldJson in field.dict ) {
					DataItem idata;
					idata = new DataItem();
					idata.Parse(fieldJson.Value);
					crystal[i] = idata;
					
					// カウントアップ
					++i;
				}
			}
			// 助っ人拡張報酬(異民族狩りチャート用)
			field = json.GetFieldSafe("crystal_extra");
			if ( field != null && 0 < field.count ) {
				crystal_extra = new DataItem[field.count];
				int i = 0;
				foreach ( KeyValuePair<string, sysJson> fieldJson in field.dict ) {
					DataItem idata;
					idata = new DataItem();
					idata.Parse(fieldJson.Value);
					crystal_extra[i] = idata;
					
					// カウントアップ
					++i;
				}
			}
			// 幸運報酬
			field = json.GetFieldSafe("luck_crystal");
			if ( field != null && 0 < field.count ) {
				luck_crystal = new DataLuckBonus[field.count];
				int i = 0;
				foreach ( KeyValuePair<string, sysJson> fieldJson in field.dict ) {
					DataLuckBonus idata;
					idata = new DataLuckBonus();
					idata.Parse(fieldJson.Value);
					luck_crystal[i] = idata;
					
					// カウントアップ
					++i;
				}
			}
			// 貢献報酬
			field = json.GetFieldSafe("contribute");
			if ( field != null && 0 < field.count ) {
				contribute = new DataItem[field.count];
				int i = 0;
				foreach ( KeyValuePair<string, sysJson> fieldJson in field.dict ) {
					DataItem idata;
					idata = new DataItem();
					idata.Parse(fieldJson.Value);
					contribute[i] = idata;
					
					// カウントアップ
					++i;
				}
			}
			// ホスト報酬
			field = json.GetFieldSafe("host");
			if ( field != null && 0 < field.count ) {
				host.Parse(field);
			}
			// ステージクリア報酬
			field = json.GetFieldSafe("stage_complete");
			if ( field != null && 0 < field.count ) {
				stage_complete = new DataItem[field.count];
				int i = 0;
				foreach ( KeyValuePair<string, sysJson> fieldJson in field.dict ) {
					DataItem idata;
					idata = new DataItem();
					idata.Parse(fieldJson.Value);
					stage_complete[i] = idata;
					
					// カウントアップ
					++i;
				}
			}
			// フィールドドロップ報酬
			field = json.GetFieldSafe("drop");
			if ( field != null && 0 < field.count ) {
				drop = new DataItem[field.count];
				int i = 0;
				foreach ( KeyValuePair<string, sysJson> fieldJson in field.dict ) {
					DataItem idata;
					idata = new DataItem();
					idata.Parse(fieldJson.Value);
					drop[i] = idata;
					
					// カウントアップ
					++i;
				}
			}
		}
	}
	/** response 報酬情報：幸運報酬 */
	public struct DataLuckBonus {
		/** ユーザーID */
		public Int64 user_id;
		/** アイテム一覧 */
		public DataItem[] items;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			this.user_id = json.GetFieldLongSafe("user_id");
			sysJson field = json.GetFieldSafe("items");
			if ( field != null && 0 < field.count ) {
				items = new DataItem[field.count];
				int i = 0;
				foreach ( KeyValuePair<string, sysJson> fieldJson in field.dict ) {
					DataItem idata;
					idata = new DataItem();
					idata.Parse(fieldJson.Value);
					items[i] = idata;
					
					// カウントアップ
					++i;
				}
			}
		}
		
		/** sysJson用 */
		public void Decode(sysJson json) {
			// Unlike Parse, this returns silently on a null or empty object. Items are still read
			// through DataItem.Parse, which throws on a null element.
			if ( json == null || 0 == json.count ) {
				return;
			}
			this.user_id = (int)json.GetFieldLong("user_id");
			sysJson field = json.GetFieldSafe("items");
			if ( field != null && 0 < field.count ) {
				items = new DataItem[field.count];
				int i = 0;
				foreach ( KeyValuePair<string, sysJson> fieldJson in field.dict ) {
					DataItem idata;
					idata = new DataItem();
					idata.Parse(fieldJson.Value);
					items[i] = idata;
					
					// カウントアップ
					++i;
				}
			}
		}
		
		/** IDictionary用 */
		public void Decode(IDictionary json) {
			if ( json == null ) {
				return;
			}
			this.user_id = (int)MiniJSONUtil.GetSafeLong(json, "user_id");
			// Each list element is cast to IDictionary. A non-object element throws
			// InvalidCastException, which the sysJsonException handlers elsewhere do not catch.
			IList tempItems = MiniJSONUtil.GetSafeList(json, "items");
			if ( tempItems != null && 0 < tempItems.Count ) {
				items = new DataItem[tempItems.Count];
				for (int i = 0; i < tempItems.Count; i++) {
					DataItem idata = new DataItem();
					idata.Decode((IDictionary)tempItems[i]);
					items[i] = idata;
				}
			}
		}
		
		/** 絞り込みバイナリ用(IDictionary型) */
		public MiniJSONUtil.Serializer EncodeMiniJson() {
			MiniJSONUtil.Serializer tempLuckBonus = new MiniJSONUtil.Serializer(MiniJSONUtil.Serializer.Type.OBJECT);
			tempLuckBonus.AddField("user_id", this.user_id);
			MiniJSONUtil.Serializer array = new MiniJSONUtil.Serializer(MiniJSONUtil.Serializer.Type.ARRAY);
			// items is always written, as an empty array when there are none. DataDrop, by
			// contrast, omits boxes in that case.
			if ( items != null && 0 < items.Length ) {
				for (int i = 0, imax = items.Length; i < imax; i++) {
					array.Add(items[i].EncodeMiniJson());
				}
			}
			tempLuckBonus.AddField("items", array);
			
			return tempLuckBonus;
		}
		
		/** JSON用(sysJson型) */
		public sysJson Encode() {
			sysJson temp = new sysJson(sysJson.Type.OBJECT);
			temp.AddField("user_id", this.user_id);
			sysJson array = new sysJson(sysJson.Type.ARRAY);
			// There is only a null check here, so an empty array still produces an empty items
			// entry.
			if ( items != null ) {
				for ( int i = 0; i < items.Length; ++i ) {
					array.Add(items[i].Encode());
				}
			}
			temp.AddField("items", array);
			return temp;
		}
	}
	/** response 報酬情報：絆報酬 */
	public struct DataGotBonusKizuna {
		/** フレンドID */
		public Int64 friend_user_id;
		/** アイテム */
		public DataItem item;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			this.friend_user_id = json.GetFieldLongSafe("friend_user_id");
			this.item.Parse(json.GetFieldSafe("item"));
		}
	}

	/** response ベストタイム */
	public struct DataBestClearTime {
		/** 単独時間(s) 複数時間(m) */
		public enum QuestType {
			Single,
			Multi,
			MAX,
		}
		/** クエストID 数値ではない */
		public Int64 quest_id;
		/** クエスト種別 */
		public QuestType type;
		/** クエストタイム */
		public float clear_time;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			this.quest_id = json.GetFieldLongSafe("quest_id");
			// The raw int becomes QuestType with no range check.
			this.type = (QuestType)json.GetFieldIntSafe("type");
			this.clear_time = json.GetFieldFloatSafe("clear_time");
		}
	}

	/** response クエスト */
	public struct DataQuest {
		/** 地図ID ※クエストIDは地図毎に採番される */
		public Int64 stage_id;
		/** クエストフラグ ※ビットフラグ（クエスト1, 2, 3まであります） */
		public Int64 clear_flags;
		/** ベストクリア時間 */
		public DataBestClearTime[] best_clear_times;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			this.stage_id = json.GetFieldLongSafe("stage_id");
			// clear_flags is read as int and widened, so only the low 32 bits can come from the
			// server.
			this.clear_flags = json.GetFieldIntSafe("clear_flags");
			// ベストクリア時間は降ってこない場合がある？ためガード用処理
			if ( json.HasField("best_clear_times") ) {
				sysJson field = json.GetFieldSafe("best_clear_times");
				if ( field != null && 0 < field.count ) {
					best_clear_times = new DataBestClearTime[field.count];
					int i = 0;
					foreach ( KeyValuePair<string, sysJson> fieldJson in field.dict ) {
						DataBestClearTime idata;
						idata = new DataBestClearTime();
						idata.Parse(fieldJson.Value);
						best_clear_times[i] = idata;
						
						// カウントアップ
						++i;
					}
				}
			}
		}

		/** クエストクリア可否 */
		public bool IsClear(int questIdx) {
			if ( 0 <= questIdx ) {
				// Bit questIdx of clear_flags marks that quest as cleared. With clear_flags 5
				// (binary 101), indexes 0 and 2 are true and index 1 is false. A negative index
				// returns false.
				return (clear_flags & (1 << questIdx)) > 0;
			}
			return false;
		}
		/** クエストクリア可否(全部) */
		public bool IsClearAll(int questNum) {
			// The loop walks the lowest questNum bits and stops at the first zero. Flags 7 (111)
			// with questNum 3 give true, while flags 5 (101) fail at bit 1. A questNum of 0 or
			// less returns false.
			if ( 0 < questNum ) {
				Int64 tempFlags = clear_flags;
				for ( int i = 0; i < questNum; i++ ) {
					if ( (tempFlags & 1L) == 0 ) {
						return false;
					}
					tempFlags >>= 1;
				}
				return true;
			}
			return false;
		}
		/** クエストクリア可否(全部 ボーナス無視) */
		public bool IsClearAllWithoutBonus(int questNum, int bonusBit) {
			// Bits set in bonusBit are skipped, and both masks shift together. With questNum 3,
			// bonusBit 4 (100) and flags 3 (011), bits 0 and 1 are set and bit 2 is skipped, so
			// the result is true. Flags 1 (001) fail at bit 1.
			if ( 0 < questNum ) {
				Int64 tempFlags = clear_flags;
				for ( int i = 0; i < questNum; i++ ) {
					if ( (bonusBit & 1) == 1 ) {
						tempFlags >>= 1;
						bonusBit >>= 1;
						continue;
					}
					if ( (tempFlags & 1L) == 0 ) {
						return false;
					}
					tempFlags >>= 1;
					bonusBit >>= 1;
				}
				return true;
			}
			return false;
		}
	}

	/** 光らせるオブジェクト結果 */
	public struct DataShineResultObject {
		/** 変更前の値 */
		public int before_value;
		/** 変更後の値 */
		public int after_value;
		/** 当たり ※ファランクスのフィールドボーナス時のみ */
		public bool hit_bonus;
		
		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}

			this.before_value = json.GetFieldIntSafe("before_value");
			this.after_value = json.GetFieldIntSafe("after_value");
			this.hit_bonus = json.GetFieldBoolSafe("hit_bonus");
		}
	}

	/** 絆ポイント */
	public struct DataKizunaPoint {
		/** フレンドID */
		public Int64 friend_user_id;
		/** 絆ポイント */
		public int point;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}

			this.friend_user_id = json.GetFieldLongSafe("friend_user_id");
			this.point = json.GetFieldIntSafe("point");
		}
	}
	/** お助け情報 */
	public struct DataAdhoc {
		/** 累計広告回数 */
		public int add_money_count;
		/** 取得したユーザーID */
		public Int64[] accept_user_ids;
		/** 現在のお助け情報受取合計数 */
		public int total_adhoc_count;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}

			this.add_money_count = json.GetFieldIntSafe("add_money_count");
			sysJson field = json.GetFieldSafe("accept_user_ids");
			if ( field != null && 0 < field.count ) {
				accept_user_ids = new Int64[field.count];
				int i = 0;
				foreach ( KeyValuePair<string, sysJson> fieldJson in field.dict ) {
					// Each element's long value is read directly through .l and stored in
					// enumeration order.
					accept_user_ids[i] = fieldJson.Value.l;

					// カウントアップ
					++i;
				}
			}
			this.total_adhoc_count = json.GetFieldIntSafe("total_adhoc_count");
		}
	}

	/** 天候情報 */
	public struct DataWeather {
		/** この世界の天候情報 */
		public int type;
		/** こ場所の永続天候情報 */
		public Int64[] block_ids;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}

			// type falls back to 0 when the key is missing.
			this.type = json.GetFieldIntSafe("type", 0);
			sysJson field = json.GetFieldSafe("block_ids");
			if ( field != null && 0 < field.count ) {
				block_ids = new Int64[field.count];
				int i = 0;
				foreach ( KeyValuePair<string, sysJson> fieldJson in field.dict ) {
					block_ids[i] = fieldJson.Value.l;
					
					// カウントアップ
					++i;
				}
			}
		}
	}

	/** クライアントが触るホスト情報 */
	public struct DataHost {
		/** ホストアドレス */
		public string hostname;
		/** TCPポート */
		public int tcp_port;
		/** UDPポート */
		public int udp_port;
		
		public DataHost(string _hostname, int _tcp_port, int _udp_port) {
			this.hostname = _hostname;
			this.tcp_port = _tcp_port;
			this.udp_port = _udp_port;
		}

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			// Missing keys fall back to built-in default host and port values instead of empty
			// ones.
			this.hostname = json.GetFieldStringSafe("hostname", "203.0.113.10");
			this.tcp_port = json.GetFieldIntSafe("tcp_port", 4530);
			this.udp_port = json.GetFieldIntSafe("udp_port", 5055);
		}
	}


	/** ガチャ */
	public struct DataGachaProduct {
		/** ショップ商品のID */
		public Int64 id;
		/** 在庫 ※nullは在庫無限 */
		public int quantity;
		/** 消費通貨 */
		public DataItem consume_item;
		/** ガチャ画面名称 */
		public string title;
		/** 説明 */
		public string message;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}

			this.id = json.GetFieldLongSafe("id");
			this.quantity = json.GetFieldIntSafe("quantity");
			// consume_item is assembled from three flat keys rather than a nested object, so
			// DataItem.Parse is not used here.
			this.consume_item.item_id = (int)json.GetFieldLongSafe("consume_item_id");
			this.consume_item.item_type = json.GetFieldIntSafe("consume_item_type");
			this.consume_item.cnt = json.GetFieldIntSafe("consume_item_cnt");

			this.title = json.GetFieldStringSafe("title");
			this.message = json.GetFieldStringSafe("message");
		}
	}
	/** ガチャ */
	public struct DataGachaLineup {
		/** ID */
		public Int64 id;
		/** 開始時刻 */
		public Int64 start_at;
		/** 終了時刻 */
		public Int64 end_at;
		/** 名称 */
		public string name;
		/** 説明 */
		public string description;
		/** ヘッダテキスト */
		public string header;
		/** フッタテキスト */
		public string footer;
		/** アセット名 */
		public string asset;
		/** バナー情報 */
		public string[] banners;
		/** ショップ情報 */
		public DataGachaProduct[] gacha_products;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			this.id = json.GetFieldLongSafe("id");
			this.start_at = json.GetFieldLongSafe("start_at");
			this.end_at = json.GetFieldLongSafe("end_at");
			this.name = json.GetFieldStringSafe("name");
			this.description = json.GetFieldStringSafe("description");
			this.header = json.GetFieldStringSafe("header");
			this.footer = json.GetFieldStringSafe("footer");
			this.asset = json.GetFieldStringSafe("asset");

			// ガード用
			if ( json.HasField("banners") ) {
				sysJson field = json.GetFieldSafe("banners");
				if ( field != null && 0 < field.count ) {
					banners = new string[field.count];
					int i = 0;
					foreach ( KeyValuePair<string, sysJson> fieldJson in field.dict ) {
						banners[i] = fieldJson.Value.str;
						
						// カウントアップ
						++i;
					}
				}
			}
			// gacha_products uses GetField and is allocated whenever the node exists. An empty
			// list therefore gives a zero-length array rather than null, and each entry is parsed
			// in place through its array element.
			sysJson field2 = json.GetField("gacha_products");
			if ( field2 != null ) {
				gacha_products = new DataGachaProduct[field2.count];
				int i = 0;
				foreach ( KeyValuePair<string, sysJson> fieldJson in field2.dict ) {
					gacha_products[i++].Parse(fieldJson.Value);
				}
			}
		}
		
		/** 有効期限 */
		public bool isValid {
			get {
				// A lineup needs a valid server id and a server-adjusted time inside start_at to
				// end_at, inclusive at both ends.
				if ( !appNetworkUtil.IsValidServerId(this.id) ) {
					return false;
				}
				var nowTime = appNetworkElement.GetCurrentTime();
				return this.start_at <= nowTime && nowTime <= this.end_at;
			}
		}
	}
	
	/** ショップ追加分 */
	public struct DataShopItem {
		/** ショップ商品のID */
		public Int64 id;
		/** 名称のテキストページID(Released/text) */
		public string desc_id;
		/** 値段 */
		public int cost;
		/** 商品が有効かどうか */
		public bool enabled;
		/** 有効期限 開始日時 */
		public Int64 start_at;
		/** 有効期限 終了日時 */
		public Int64 end_at;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			this.id = json.GetFieldLongSafe("id");
			this.desc_id = json.GetFieldStringSafe("desc_id");
			this.cost = json.GetFieldIntSafe("cost");
			this.enabled = json.GetFieldBoolSafe("enabled");
			this.start_at = json.GetFieldLongSafe("start_at");
			this.end_at = json.GetFieldLongSafe("end_at");
		}
	}


	/** バナー情報 */
	public struct DataBanner {
		/** 表示箇所 */
		public enum DispId {
			Home,
			Friend,
			Shop,
			Gacha,
			Quest,
		}
		/** 表示条件 */
		public enum DispCondition {
			None,

			EventQuest,

			FirstFriendBonusComplete,
			FirstFriendBonusInComplete,
			FreeOrbCanGet,
			FreeOrbCantGet,
			GachaMoney,
			GachaFriend,
			AdhocEnable,
			AdhocDisable,

			QuestAllClear,
			QuestRemain,
			FirstFriendMax,
			FirstFriend,
		}
		
		/** ID */
		public Int64 id;
		/** 有効フラグ */
		public bool enabled;
		/** 有効期限 開始日時 */
		public Int64 start_at;
		/** 有効期限 終了日時 */
		public Int64 end_at;
		/** 表示箇所 */
		public DispId disp_id;
		/** バナー表示条件 */
		public DispCondition disp_cond;
		/** プライオリティ ※拡張前のベース値 */
		public int base_priority;
		/** 移動先 */
		public appBannerController.MoveDest move_dest;
		/** アセット名 */
		public string asset;
		/** バナーID */
		public string banner;

		/** 対象バナー情報 */
		public string val1;
		public Int64 val2;

		/** プライオリティ 拡張分 */
		public int ev_priority;

		/** 有効期限 */
		public bool isValid {
			get {
				// Three conditions are checked in order: a valid id, the enabled flag, and then
				// the inclusive server-time window.
				if ( !appNetworkUtil.IsValidServerId(this.id) ) {
					return false;
				}
				if ( !this.enabled ) {
					return false;
				}
				var nowTime = appNetworkElement.GetCurrentTime();
				return this.start_at <= nowTime && nowTime <= this.end_at;
			}
		}

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			this.id = json.GetFieldLongSafe("id");
			this.enabled = json.GetFieldBoolSafe("enabled");
			this.start_at = json.GetFieldLongSafe("start_at");
			this.end_at = json.GetFieldLongSafe("end_at");
			this.disp_id = (DispId)json.GetFieldIntSafe("disp_id");
			this.disp_cond = (DispCondition)json.GetFieldIntSafe("disp_cond");
			this.base_priority = json.GetFieldIntSafe("priority");

			// ガード用
			if ( this.base_priority <= 0 ) {
				this.base_priority = 1;
			}

			this.move_dest = (appBannerController.MoveDest)json.GetFieldIntSafe("move_dest");

			this.asset = json.GetFieldStringSafe("asset");
			this.banner = json.GetFieldStringSafe("banner");

			// The extra priority is reset to zero on every parse. val1 is never assigned here.
			this.ev_priority = 0;

			// 一個だけ
			if ( this.disp_cond == DispCondition.EventQuest ) {
				// Only EventQuest banners put a number in val2, parsed from the banner string.
				// TryParse leaves val2 at 0 if the text is not an integer, so "1203" gives 1203
				// and "abc" gives 0.
				Int64.TryParse( banner, out val2 );
			}
		}
	}

	/** イベントステージ情報 */
	public struct DataStageEvent {
		/** ステージID */
		public Int64 stage_id;
		/** type_id */
		public appCommonParam.EventTypeId type_id;
		/** value */
		public int value;
		/** text */
		public string text;
		/** start_at */
		public Int64 start_at;
		/** end_at */
		public Int64 end_at;

		/** JsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			
			this.stage_id = json.GetFieldLongSafe("stage_id");
			this.type_id = (appCommonParam.EventTypeId)json.GetFieldIntSafe("type_id");
			this.value = json.GetFieldIntSafe("value");
			this.text = json.GetFieldStringSafe("text");
			this.start_at = json.GetFieldLongSafe("start_at");
			this.end_at = json.GetFieldLongSafe("end_at");
		}
	}

	/** ゲーム内イベント */
	public struct DataGameEvent {
		/** タイプ */
		public enum EventType {
			None,
			GreatSuccessUp,
		}
		/** type_id ※EventType */
		public EventType type_id;
		/** value */
		public int value;
		/** 開始時刻 */
		public Int64 start_at;
		/** 終了時刻 */
		public Int64 end_at;

		/** sysJson用 */
		public void Parce(sysJson json) {
			// The method is spelled Parce rather than Parse, and callers must use this spelling.
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			
			this.type_id = (EventType)json.GetFieldIntSafe("type_id");
			this.value = json.GetFieldIntSafe("value");
			this.start_at = json.GetFieldLongSafe("start_at");
			this.end_at = json.GetFieldLongSafe("end_at");
		}
	}

	/** 課金情報：初回チャージ報酬 */
	public struct DataBillingProductBeginnerBonus {
		/** 課金アイテム : GoogleID */
		public string product_id;

		/** 課金アイテム : アイテム種別 */
		public appCommonParam.ItemType item_type;
		/** 課金アイテム : あれば */
		public Int64 item_id;
		/** 課金アイテム : カウント */
		public int cnt;
		/** キャンペーン名 */
		public string campaign_name;
		/** キャンペーン説明 */
		public string campaign_description;
		/** 有効フラグ ※falseは削除指示 */
		public bool enable;

		/** sysJson用 */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			this.product_id = json.GetFieldStringSafe("product_id");
			this.item_type = (appCommonParam.ItemType)json.GetFieldIntSafe("item_type");
			this.item_id = json.GetFieldLongSafe("item_id");
			this.cnt = json.GetFieldIntSafe("cnt");
			this.campaign_name = json.GetFieldStringSafe("campaign_name");
			this.campaign_description = json.GetFieldStringSafe("campaign_description");
			// server側の仕様で追加・変更ここのみ
			this.enable = true;
		}

		/** クライアントが欲しい情報 */
		public appProductParam.InitDataBonusReward GetParamInfo() {
			// This converts the bonus for the product parameter data. The enum type becomes int
			// and item_id becomes its decimal string, so 42 becomes "42".
			return new appProductParam.InitDataBonusReward {
				BillingProductId	= this.product_id,
				ItemType			= (int)this.item_type,
				ItemId				= this.item_id.ToString(),
				ItemCnt				= this.cnt,
				CampaignName		= this.campaign_name,
				CampaignDesc		= this.campaign_description,
				Enable				= this.enable,
			};
		}
	}
	
	/** マルチクエストのマッチング結果取得情報 */
	public struct DataMachingObject {
		/** ホストのユーザー情報 */
		public DataUserSummary host_user;
		/** ユーザーキャラ情報 */
		public DataChara user_char;
		/** 強化情報取得 */
		public DataTeamLuck team_luck;
		/** クエストID */
		public int quest_id;
		
		/** ホスト名 */
		public string host_name;
		/** 部屋名 */
		public string room_id;
		
		/** jsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}

			// Nested parts are read with GetField. A null node makes the nested Parse throw
			// sysJsonException, while an empty host_user or user_char object leaves defaults.
			this.host_user.Parse(json.GetField("host_user"));
			this.user_char.Parse(json.GetField("user_char"));
			this.team_luck.Parse(json.GetField("team_luck"));
			this.quest_id = (int)json.GetFieldLongSafe("quest_id");
			this.host_name = json.GetFieldStringSafe("hostname");
			this.room_id = json.GetFieldStringSafe("room_id");
		}
	}

	/** アチーブメント結果取得情報 */
	public struct DataAchievement {
		public enum State {
			/** 達成 */
			Achieved,
			/** 受け取り */
			Received,
		}
		/** 未受け取りの状態 */
		public static class Status { public const State NOT_ACHIEVED = State.Achieved; }
		/**
		*	id：ユーザーごとに割り振られるユニーク値
		*	archivment_id ：実体のマスターと紐付く機種変時の引継ぎに使用する値 
		 */
		public Int64 id;
		public Int64 achievement_id;
		public State state;
		
		/** jsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			
			this.id = json.GetFieldLongSafe("id");
			this.achievement_id = json.GetFieldLongSafe("achievement_id");
			this.state = (State)json.GetFieldIntSafe("state");
		}
	}

	/** アチーブメント情報取得情報 */
	public struct DataAchievementProgress {
		/** タイプ */
		public appAchievementParam.Condition type;
		/** クエストID */
		public Int64 quest_id;
		/** レアリティ */
		public int rarity;
		/** 熟練度 */
		public int count;
		
		/** jsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			
			this.type = (appAchievementParam.Condition)json.GetFieldIntSafe("type");
			
			// The nested progress object is required; without it the whole entry fails with
			// sysJsonException.
			var progressJson = json.GetFieldSafe("progress");
			if ( progressJson == null ) {
				throw new sysJsonException( this.GetType().ToString() + " progress is none" );
			}
			
			// count falls back to 0 when absent and is read for every condition type.
			this.count = progressJson.GetFieldInt("count", 0);
			
			// Only QuestClear sets quest_id, and only the two unit conditions set rarity.
			// OpenCollection and any other type leave both at their defaults.
			switch ( type ) {
				case appAchievementParam.Condition.QuestClear: {
					this.quest_id = progressJson.GetFieldLongSafe("quest_id");
				}
				break;
				case appAchievementParam.Condition.AttainUnitLevelMax: {
					this.rarity = progressJson.GetFieldIntSafe("rarity");
				}
				break;
				case appAchievementParam.Condition.EvolveUnit: {
					// 進化元のrarity
					this.rarity = progressJson.GetFieldIntSafe("rarity");
				}
				break;
				case appAchievementParam.Condition.OpenCollection: {
					// 固定
				}
				break;
			}
		}
	}
	
	/** 宝箱開封時のパーティ勢揃い時のチームラック情報 */
	public struct DataTeamLuck {
		//	チーム全員の直上、ボーナス、与えられたラックの総合値,
		public int luck;
		//	兄弟ラック
		public int bonus_luck;
		//	拡張ラック
		public int extend_luck;
		
		/** jsonParse */
		public void Parse(sysJson json) {
			if ( json == null ) {
				throw new sysJsonException( this.GetType().ToString() + " json is null" );
			}
			this.luck = json.GetFieldIntSafe("luck");
			this.bonus_luck = json.GetFieldIntSafe("bonus_luck");
			this.extend_luck = json.GetFieldIntSafe("extend_luck");
		}
	}
	

	// サーバーに送信するデータ構造


	/** Request お助けした時のアイテム情報 */
	public struct DataSendGetItem {
		/** ユーザーアイテムID */
		public int item_id;
		/** アイテム種別 */
		public int item_type;
		/** 個数 */
		public int cnt;

		public DataSendGetItem(int _item_id, int _item_type, int _cnt) {
			this.item_id	= _item_id;
			this.item_type	= _item_type;
			this.cnt		= _cnt;
		}
		/// <summary>
		/// This copies only the box's item fields; the box's type, area and rank are dropped.
		/// </summary>
		public DataSendGetItem(DataDropBox dropBox) {
			DataItem item	= dropBox.item;
			this.item_id	= item.item_id;
			this.item_type	= item.item_type;
			this.cnt		= item.cnt;
		}
		/// <summary>
		/// The client item's id and enum type are cast to int.
		/// </summary>
		public DataSendGetItem(appObjectData.DropBase.Item dropItem) {
			this.item_id	= (int)dropItem.id;
			this.item_type	= (int)dropItem.type;
			this.cnt		= dropItem.cnt;
		}

		/** sysJson用 */
		public void Decode(sysJson json) {
			if ( json == null ) {
				return;
			}
			this.item_id = (int)json.GetFieldLong("item_id");
			this.item_type = json.GetFieldInt("item_type");
			this.cnt = json.GetFieldInt("cnt");
		}
		
		/** JSON用(sysJson型) */
		public sysJson Encode() {
			sysJson temp = new sysJson(sysJson.Type.OBJECT);
			temp.AddField("item_id", (Int64)this.item_id);
			temp.AddField("item_type", this.item_type);
			temp.AddField("cnt", this.cnt);
			return temp;
		}
	}


	/** Request お助け時の送信データ */
	public struct DataSendCheer {
		/** クエストID */
		public Int64 quest_id;
		/** 取得した人のＩＤ */
		public Int64 target_user_id;

		public DataSendCheer(Int64 _quest_id, Int64 _target_user_id) {
			this.quest_id		= _quest_id;
			this.target_user_id	= _target_user_id;
		}
		
		/** request */
		public sysJson Encode() {
			sysJson temp = new sysJson(sysJson.Type.OBJECT);
			temp.AddField("quest_id", this.quest_id);
			temp.AddField("target_user_id", this.target_user_id);
			return temp;
		}
	}

	/** Request 育成時の素材アイテム情報 */
	public struct DataSendBuildupItem {
		/** ユーザーアイテムID */
		public int item_id;
		/** 個数 */
		public int cnt;
		
		public DataSendBuildupItem(int _item_id, int _cnt) {
			this.item_id = _item_id;
			this.cnt = _cnt;
		}
		
		/** request */
		public sysJson Encode() {
			sysJson temp = new sysJson(sysJson.Type.OBJECT);
			temp.AddField("item_id", (Int64)this.item_id);
			temp.AddField("cnt", this.cnt);
			return temp;
		}
	}


	/** Request パーティ編成時の1キャラクターの編成状態 */
	public struct DataSendPartyChara {
		/** ユーザーID */
		public Int64 user_id;
		/** ユーザーキャラID */
		public Int64 user_char_id;
		/** キャラクターID（キャラのパラメータ参照用） */
		public Int64 char_id;
		
		// 必要な時だけ送る。
		//     不要な場合、最終手段として架空データを作ることで行う
		/** レベル */
		public int level;
		/** 経験値 */
		public int experience;
		/** ラック */
		public int luck;
		/** 拡張ラック */
		public int extend_luck;
		/** ボーナスラック ※兄弟機能 */
		public int bonus_luck;
		/** 拡張HP */
		public int extend_hp;
		/** 拡張アタック */
		public int extend_attack;
		/** 拡張素早さ */
		public int extend_speed;
		
		/** 編成に入っていないとき、または落下時や逃げられた時 */
		public DataSendPartyChara(Int64 _user_id) {
			// This builds an empty slot: user_id is set and every other id and stat is zero.
			this.user_id = _user_id;
			this.user_char_id = 0;
			this.char_id = 0;
			this.level = 0;
			this.luck = 0;
			this.experience = 0;
			this.extend_luck = 0;
			this.bonus_luck = 0;
			this.extend_hp = 0;
			this.extend_attack = 0;
			this.extend_speed = 0;
		}
		
		/** 骨格データを流し込む */
		private void SetDataChara(DataChara charaData) {
			// Stats are copied only for a character with a valid server id; otherwise the zeros
			// from the constructor stay. The ObscuredInt fields are cast to plain int.
			if ( appNetworkUtil.IsValidServerId(charaData.id) ) {
				this.char_id	= charaData.char_id;
				this.level		= (int)charaData.level;
				this.luck		= charaData.luck;
				this.experience	= charaData.experience;
				this.extend_luck	= charaData.extend_luck;
				this.bonus_luck	= charaData.bonus_luck;
				this.extend_hp		= (int)charaData.extend_hp;
				this.extend_attack	= (int)charaData.extend_attack;
				this.extend_speed	= (int)charaData.extend_speed;
			}
		}
		/** フレンド用キャラ情報登録 */
		public void SetFriendData(Int64 _user_char_id) {
			// The passed id is only a fallback. If the friend is cached in appPlayerPrefs, it is
			// replaced by that friend's leader character id and stats. user_id must already be
			// set, normally by the constructor.
			this.user_char_id = _user_char_id;
			DataFriend friendData;
			if ( appPlayerPrefs.TryGetFriendData(this.user_id, out friendData) ) {
				this.user_char_id	= friendData.friend_user.leader_user_char.id;
				this.SetDataChara(friendData.friend_user.leader_user_char);
			}
		}
		
		/** 自分のキャラ用キャラ情報登録 */
		public void SetCharaData(Int64 _user_char_id) {
			// user_id is overwritten with the current player's id, whatever the constructor
			// received.
			this.user_id		= appPlayerPrefs.playerData.id;
			this.user_char_id	= _user_char_id;
			DataChara charData;
			if ( appPlayerPrefs.TryGetCharaData(this.user_char_id, out charData) ) {
				this.SetDataChara(charData);
			}
		}

		/** JSON用(sysJson型) */
		public sysJson Encode() {
			sysJson temp = new sysJson(sysJson.Type.OBJECT);
			temp.AddField("user_id", this.user_id);
			temp.AddField("user_char_id", this.user_char_id);
			temp.AddField("char_id", this.char_id);
			temp.AddField("level", this.level);
			temp.AddField("luck", this.luck);
			temp.AddField("extend_luck", this.extend_luck);
			temp.AddField("bonus_luck", this.bonus_luck);
			temp.AddField("extend_hp", this.extend_hp);
			temp.AddField("extend_attack", this.extend_attack);
			temp.AddField("extend_speed", this.extend_speed);
			return temp;
		}
	}

	/** Request パーティ編成時の1キャラクターの編成状態 */
	public struct DataSendUserChara {
		/** ユーザーID */
		public Int64 user_id;
		/** ユーザーキャラID */
		public Int64 id;
		/** キャラクターID（キャラのパラメータ参照用） */
		public Int64 char_id;
		
		// 必要な時だけ送る。
		//     不要な場合、最終手段として架空データを作ることで行う
		/** レベル */
		public int level;
		/** 経験値 */
		public int experience;
		/** ラック */
		public int luck;
		/** 拡張ラック */
		public int extend_luck;
		/** ボーナスラック ※兄弟機能 */
		public int bonus_luck;
		/** 拡張HP */
		public int extend_hp;
		/** 拡張アタック */
		public int extend_attack;
		/** 拡張素早さ */
		public int extend_speed;
		
		/** 編成に入っていないとき、はがした時 */
		public DataSendUserChara(Int64 _user_id) {
			this.user_id = _user_id;
			this.id = 0;
			this.char_id = 0;
			this.level = 0;
			this.experience = 0;
			this.luck = 0;
			this.extend_luck = 0;
			this.bonus_luck = 0;
			this.extend_hp = 0;
			this.extend_attack = 0;
			this.extend_speed = 0;
		}
		
		/** 骨格データを流し込む */
		public void SetDataChara(DataChara charaData) {
			if ( appNetworkUtil.IsValidServerId(charaData.id) ) {
				this.char_id	= charaData.char_id;
				this.level		= (int)charaData.level;
				this.luck		= charaData.luck;
				this.experience		= charaData.experience;
				this.extend_luck	= charaData.extend_luck;
				this.bonus_luck		= charaData.bonus_luck;
				this.extend_hp		= (int)charaData.extend_hp;
				this.extend_attack	= (int)charaData.extend_attack;
				this.extend_speed	= (int)charaData.extend_speed;
			}
		}

		/** 自分という条件が付くけれど自分の設定を指示 */
		public void SetSelfUnit(Int64 _id) {
			// Unlike SetCharaData in DataSendPartyChara, this leaves user_id as constructed.
			this.id = _id;
			DataChara charData;
			if ( appPlayerPrefs.TryGetCharaData(this.id, out charData) ) {
				this.SetDataChara(charData);
			}
		}
		/** 自分という条件が付くけれど自分のフレンドの設定を指示 */
		public void SetSelfFriend(Int64 _user_id, Int64 _id) {
			this.user_id		= _user_id;
			this.id				= _id;
			DataFriend friendData;
			// This looks the friend up with TryGetBuddyData, whereas
			// DataSendPartyChara.SetFriendData uses TryGetFriendData.
			if ( appPlayerPrefs.TryGetBuddyData(this.user_id, out friendData) ) {
				this.id				= friendData.friend_user.leader_user_char.id;
				this.SetDataChara(friendData.friend_user.leader_user_char);
			}
		}

		/** 他人が持つこのキャラクター情報を構築 */
		public void SetOtherUnit(Int64 _chara_id, Int64 chara_param_id) {
			// 能力値などは知るすべもないため外部ファイルから指示
			this.id		= _chara_id;
			// Only ids are set here. Level, luck and the extend values keep whatever the struct
			// held, which is zero after the constructor.
			this.char_id = chara_param_id;
		}
		/** 他人のフレンドが持つキャラクター情報を構築 */
		public void SetOtherFriend(Int64 _user_id, Int64 _chara_id, Int64 chara_param_id) {
			// 能力値などは知るすべもないため外部ファイルから指示
			this.user_id	= _user_id;
			this.id			= _chara_id;
			this.char_id	= chara_param_id;
		}

		/** JSON用(sysJson型) */
		public sysJson Encode() {
			sysJson temp = new sysJson(sysJson.Type.OBJECT);
			temp.AddField("user_id", this.user_id);
			temp.AddField("id", this.id);
			temp.AddField("char_id", this.char_id);
			temp.AddField("level", this.level);
			temp.AddField("luck", this.luck);
			temp.AddField("extend_luck", this.extend_luck);
			temp.AddField("bonus_luck", this.bonus_luck);
			temp.AddField("extend_hp", this.extend_hp);
			temp.AddField("extend_attack", this.extend_attack);
			temp.AddField("extend_speed", this.extend_speed);
			return temp;
		}
	}

	/** Request パーティ編成時の送信データ */
	public struct DataSendParty {
		/** ユーザーID */
		public Int64 user_id;
		/** user_char_idリスト */
		public DataSendUserChara[] user_chars;
		
		public DataSendParty(Int64 _user_id) {
			this.user_id = _user_id;
			this.user_chars = null;
		}
		
		/** request */
		public sysJson Encode() {
			sysJson temp = new sysJson(sysJson.Type.OBJECT);
			temp.AddField("user_id", this.user_id);

			// user_chars is left out when null or empty, so the server then receives only user_id.
			if ( user_chars != null && 0 < user_chars.Length ) {
				sysJson array = new sysJson(sysJson.Type.ARRAY);
				if ( user_chars != null && 0 < user_chars.Length ) {
					foreach ( var v in user_chars ) {
						array.Add(v.Encode());
					}
				}
				temp.AddField("user_chars", array);
			}
			return temp;
		}
	}

	/** Request フィールドダンジョンクリア時のMVP選出データ */
	public struct DataSendFinishUser {
		/** ユーザーID */
		public Int64 user_id;
		/** 貢献度リストにおける順位 */
		public int contribute_rank;

		public DataSendFinishUser(Int64 _user_id, int _contribute_rank) {
			this.user_id			= _user_id;
			this.contribute_rank	= _contribute_rank;
		}
		
		/** request */
		public sysJson Encode() {
			sysJson temp = new sysJson(sysJson.Type.OBJECT);
			temp.AddField("user_id", this.user_id);
			temp.AddField("contribute_rank", this.contribute_rank);
			return temp;
		}
	}
#endregion

	/** 最新のserver_timeを返す */
	public static Int64 LatestServerTime {
		// This is the raw server_time from the latest parsed reply. It is updated even when the
		// clock offset was not, for example while the app was asleep.
		get { return s_ServerTime; }
	}
	
	/** 最新のserver_timeを返す */
	public static DateTime LatestServerDate {
		// The stored value is treated as Unix seconds by ConvServerTimeToDateTime.
		get { return ConvServerTimeToDateTime(s_ServerTime); }
	}

	/** serverの時間と誤差（あればtrue/マイナスも）を返す */
	public static Int64 differenceServerTime {
		// The offset is local seconds minus server seconds, so it is positive when the local clock
		// runs ahead.
		get { return s_DifferenceServerTime; }
	}


	/** コンストラクタ(GET通信) */
	public appNetworkElement(ConnectType type) {
		// The native layer is told the connect type before the URL is built. CreateURL is virtual
		// and runs inside this base constructor, so overrides of BaseUrl, ApiName or CreateURL run
		// before a subclass constructor body and cannot rely on fields it sets.
		appNativeUtil.SetNetworkConnectType((int)type);
		m_ConnectType = type;
		CreateURL();
		this.m_IsAdjustTime = true;
	}

	/** サーバーにデータを送信する際のタイプ */
	private ConnectType m_ConnectType;
	protected bool isGET {
		get { return m_ConnectType == ConnectType.GET; }
	}
	protected bool isPOST {
		get { return m_ConnectType == ConnectType.POST; }
	}

	/** 受け取ったレスポンスデータ */
	protected List<object> m_Responses = new List<object>();

	/** サーバー時間との誤差を更新するか */
	protected bool m_IsAdjustTime = true;

	/** 通知情報を処理するか */
	protected bool m_ApplyNotify = true;
	protected bool isApplyNotify {
		get { return m_ApplyNotify; }
	}

	/** 基底URL */
	protected virtual string BaseUrl {
		// The default is appNetwork.HostApi. BaseUrl and ApiName are virtual so an element can
		// target another endpoint.
		get { return appNetwork.HostApi; }
	}
	/** API名 */
	protected virtual string ApiName {
		get { return string.Empty; }
	}

	/** API名を取得 */
	public override string GetApiName() {
		return ApiName;
	}

	/** URLを作成 */
	protected virtual void CreateURL() {
		// The two parts are joined with no separator, so any slash needed between them must
		// already be part of one of them.
		m_URL = BaseUrl + ApiName;
	}

	/**
	  * デフォルトのポストデータ、ポストバイナリの差し替え
	  */
	public void SetParamDefault() {
		// This is the same as passing no parameters: GET still gets the ts query, and POST gets an
		// encoded empty object.
		this.SetParamDefault( null );
	}
	/// <summary>
	/// Only the branch for the ConnectType chosen at construction runs. GET puts parameters into
	/// the URL and POST puts them into m_PostBytes, and both then set headers.
	/// </summary>
	public void SetParamDefault(sysJson postJson) {
		// GET
		if ( this.isGET ) {
			// ts is the current tick with the user id appended as text, not added. Tick 12345 and
			// user id 67 give ?ts=1234567.
			string param = "?ts=";
			Int64 ts = sysTimerManager.GetNowTick();
			param += ts.ToString() + appPlayerPrefs.GetUserId();
			if ( postJson != null && 0 < postJson.count ) {
				// ここから Value がstringのときには "" を付けているため、無理やり外す
				foreach ( KeyValuePair<string, sysJson> data in postJson.dict ) {
					// Encode wraps string values in quotes, so the first and last characters are
					// stripped; a value encoded as "abc" with its quotes is written as abc. Other
					// values are written exactly as Encode returns them.
					if ( data.Value.isString ) {
						param += "&" + data.Key + "=";
						string value = data.Value.Encode();
						value = value.Substring(1, value.Length-2);
						param += value;
					}
					else {
						param = param + "&" + data.Key + "=" + data.Value.Encode();
					}
				}
				// ここまで
			}
			// The query is appended to the URL CreateURL built, so calling this twice on one
			// element adds it twice. The same query string is also handed to the native layer.
			m_URL += param;
			appNativeUtil.SetNetworkQueryParam(param);
		}
		// POST
		else if ( this.isPOST ) {
			// parameters設定（Json文字列をUTF-8に変換してbyte型配列に保存）
			sysJson paramJson = new sysJson();
			// Fields are copied into a fresh object. With null input the body is the encoding of
			// an empty object.
			if ( postJson != null ) {
				foreach ( KeyValuePair<string, sysJson> data in postJson.dict ) {
					paramJson.AddField( data.Key, data.Value );
				}
			}
			string paramStr = paramJson.Encode();
			if ( !string.IsNullOrEmpty(paramStr) ) {
				// m_PostBytes is set only when the encoded string is non-empty; otherwise its
				// earlier value is left in place.
				this.m_PostBytes = System.Text.Encoding.UTF8.GetBytes(paramStr);
				// paramJsonのままunityEditorで動かすと
				// KeyValuePair<string, object>.Value「cannot cast source type to dest type.」がエラーだったためエンコードして対応
			}
			// URLエンコードし直さなくては行けないのでBytesで渡しておかないといけない。
			this.SetParamBytes(this.m_PostBytes);
			appNativeUtil.SetNetworkPostData(paramStr);
		}
		// Headers are set for both methods after the parameters are in place, and FreeNetworkData
		// is called last.
		this.SetHeaders();
		appNativeUtil.FreeNetworkData();
	}
	
	/** デフォルトのポストバイナリの差し替え */
	public void SetParamBytes(byte[] postBytes) {
		return;
	}
	public void SetHeaders() {
		// The native header string has the form name:value,name:value, so "A:1,B:2" yields two
		// headers. A pair that splits into anything other than two parts, such as a value
		// containing a colon, is skipped. A repeated name makes Dictionary.Add throw, and an empty
		// string leaves m_Headers unchanged.
		string str = appNativeUtil.GetNetworkHeader(0, this.ApiName);
		if ( !string.IsNullOrEmpty(str) ) {
			this.m_Headers = new Dictionary<string, string>();
			string[] strs = str.Split(new char[]{','});
			for ( int i = 0; i < strs.Length; i++ ) {
				string[] strs2 = strs[i].Split(new char[]{':'});
				if ( strs2.Length == 2 ) {
					this.m_Headers.Add(strs2[0], strs2[1]);
				}
			}
		}
	}
	
	/** リスポンスを取得 */
	public T GetResponse<T>() {
		// This returns the first stored response assignable to T, in insertion order;
		// OnParseResponse adds ResponseCommon first. With no match it returns default(T), which is
		// null for reference types.
		if ( 0 < m_Responses.Count ) {
			foreach ( var elm in m_Responses ) {
				if ( elm is T ) {
					return (T)elm;
				}
			}
		}
		return default(T);
	}
	/**
	システムが触る時間からDateTimeに変換する
	*/
	public static DateTime ConvServerTimeToDateTime(Int64 server_time) {
		return sysTimerManager.GetTimeFromUnixSec(server_time);
	}

	/** 通信、降ってきたステータスに応じた処理をかける */
	public void ApplyNotify(ResponseCommon status) {
		// Each notify code queues one refresh request. Requests are chained through NextRequest
		// starting from this element, so codes [3, 1] give this element, then the user request,
		// then the friend list. Unknown codes only log a warning and add nothing to the chain.
		if ( status.notifies != null && 0 < status.notifies.Length ) {
			appNetworkElement lastElm = this;
			appNetworkElement tempElm = null;
			foreach ( int notify in status.notifies ) {
				switch ( notify ) {
					case 1: {
						// フレンドリスト
						tempElm = new appNetElm_FriendList();
						// ネストしている通信なので無限ループ防止のためエラー処理を無効
						tempElm.m_IsIgnoreError = true;
						// The callbacks write results straight into appPlayerPrefs, and a missing
						// response leaves the cached data untouched.
						tempElm.OnSuccess = (appNetworkElement elm) => {
							if ( elm != null ) {
								var response = elm.GetResponse<appNetElm_FriendList.Response>();
								if ( response != null ) {
									appPlayerPrefs.SetBuddyFriend(response.friend_list);
									appPlayerPrefs.receivedFriendDatas = response.receiverd_friend_request_list;
								}
							}
						};
					}
					break;
					case 2: {
						// メールリスト
						tempElm = new appNetElm_MailList();
						// ネストしている通信なので無限ループ防止のためエラー処理を無効
						tempElm.m_IsIgnoreError = true;
						tempElm.OnSuccess = (appNetworkElement elm) => {
							if ( elm != null ) {
								var response = elm.GetResponse<appNetElm_MailList.Response>();
								if ( response != null ) {
									appPlayerPrefs.mailDatas = response.user_mails;
								}
							}
						};
					}
					break;
					case 3: {
						// 自分のユーザー情報
						tempElm = new appNetElm_UserGet();
						// ネストしている通信なので無限ループ防止のためエラー処理を無効
						tempElm.m_IsIgnoreError = true;
						tempElm.OnSuccess = (appNetworkElement elm) => {
							if ( elm != null ) {
								var response = elm.GetResponse<appNetElm_UserGet.Response>();
								if ( response != null ) {
									appPlayerPrefs.playerData = response.user;
								}
							}
						};
					}
					break;
					case 4: {
						// 自分のキャラクターリスト
						tempElm = new appNetElm_CharList();
						// ネストしている通信なので無限ループ防止のためエラー処理を無効
						tempElm.m_IsIgnoreError = true;
						tempElm.OnSuccess = (appNetworkElement elm) => {
							if ( elm != null ) {
								var response = elm.GetResponse<appNetElm_CharList.Response>();
								if ( response != null ) {
									appPlayerPrefs.charaDatas = response.user_chars;
								}
							}
						};
					}
					break;
					case 5: {
						// アチーブメントリスト
						tempElm = new appNetElm_AchievementList();
						// ネストしている通信なので無限ループ防止のためエラー処理を無効
						tempElm.m_IsIgnoreError = true;
						tempElm.OnSuccess = (appNetworkElement elm) => {
							if ( elm != null ) {
								var response = elm.GetResponse<appNetElm_AchievementList.Response>();
								if ( response != null ) {
									appPlayerPrefs.SetAchievementDatas(response.user_achievements);
									appPlayerPrefs.SetAchievementProgressData(response.mission_progress);
								}
							}
						};
					}
					break;
					default: {
						appDebugMenu.LogWarning( "invalid Notify >> " + notify );
					} break;
				}
				// Clearing tempElm after linking means that when the next code is unknown, the
				// previous case's request is not linked a second time.
				if ( lastElm != null && tempElm != null ) {
					lastElm.NextRequest = tempElm;
					lastElm = tempElm;
					tempElm = null;
				}
			}
		}
	}

	/** メンテ回数無視モード */
	public enum MaintenanceCountProc {
		/// <summary>
		/// Check, Pass and PassClient all compare the count, Update stores it, and Ignore does
		/// neither. Only PassClient changes the code written when the count is over.
		/// </summary>
		Ignore,
		Check,
		Update,
		Pass,
		PassClient,
		/** デフォルトに指定のもの */
		Default = Check,
	}
	/** メンテナンス回数処理モード */
	protected MaintenanceCountProc m_MaintenanceCountProc = MaintenanceCountProc.Check;
	/** 現在のメンテナンス回数処理モードを取得 */
	public MaintenanceCountProc GetMaintenanceCountProc() {
		return m_MaintenanceCountProc;
	}
	/** メンテナンス回数処理モードの設定 */
	public void SetMaintenanceCountProc(MaintenanceCountProc procId) {
		m_MaintenanceCountProc = procId;
	}

	//----------
	//親のオーバーライドとか

	/** 再挑戦時 */
	public override void OnRetry() {
		// m_Responses is cleared after the base retry and the AtRetry callback, so GetResponse
		// cannot return a reply from the failed attempt.
		base.OnRetry();
		if ( this.AtRetry != null ) {
			this.AtRetry();
		}
		// stateがRetryに変更された場合
		m_Responses.Clear();
	}

	/// <summary>
	/// This is set when CheckNetworkCount reports the count of an OK reply as exceeded. It turns
	/// that OK result into a failure further down.
	/// </summary>
	private bool m_IsMaintenaceCountOver;	// メンテナンス回数超過

	/** 通信でメッセージが返って来て、内容を受け取った時に呼ばれる */
	public override bool OnParseResponse() {
		// Nested requests from ApplyNotify set m_IsIgnoreError and take the reduced path. That
		// path skips the result-code table, the maintenance flag and notify handling, so it never
		// chains further requests.
		if ( isIgnoreError ) {
			return OnParseResponseWithoutHandlingError();
		}
		
		// 成功返却情報
		bool isOK = false;

		string str = ResultSuccess;

		// The flag is cleared before parsing so that only a reply carrying code 10007 sets it
		// again. A parse failure leaves it false.
		appPlayerPrefs.isMaintenance = false;
		try {
			ResponseCommon status = ResponseParseCommon(str);
			// ResponseParseCommon returns null after logging bad input. The throw here reaches the
			// catch below, which reports UNKNOWN_RESPONSE.
			if ( status == null ) {
				throw new sysJsonException( this.GetType().ToString() + " OnParseResponse() >>  status is null" );
			}

			// The common status is stored first, so GetResponse<ResponseCommon> finds it.
			m_Responses.Add(status);

			// 誤差確認
			UpdateServerTime(status.server_time);
			
			// メンテナンス回数判定
			if ( (int)appNetwork.ResultStatus.OK == status.result ) {
				// The count is examined only on an OK result. Non-OK replies leave
				// m_IsMaintenaceCountOver as it was.
				switch ( m_MaintenanceCountProc )
				{
					case MaintenanceCountProc.Check:
					case MaintenanceCountProc.Pass:
					case MaintenanceCountProc.PassClient: {
						if ( appNativeUtil.CheckNetworkCount(status.maintenance_count) ) {
							m_IsMaintenaceCountOver = true;
						}
					}
					break;
					case MaintenanceCountProc.Ignore: {
						// 特に何もしない 正常は一切カウントされない
					}
					break;
					case MaintenanceCountProc.Update: {
						// カウントを受け取った回数にあわせて更新
						appNativeUtil.UpdateNetworkCount(status.maintenance_count);
					}
					break;
				}
			}

			// Every listed code other than OK leaves isOK false. The explicit cases only keep
			// those codes out of the unknown-code log, and only 10007 has a side effect.
			switch ( status.result ) {
				case (int)appNetwork.ResultStatus.OK: {
					isOK = true;
				}
				break;
				case 10001:
				case 10002:
				case 10003:
				case 10004:
				case 10005:
				case 10006:
					break;
				case 10007: {
					// メンテナンス中
					appPlayerPrefs.isMaintenance = true;	// 最新維持対応のためサーバー情報更新生死判定を残しておく
				}
				break;
				case 20000:
				case 20001:
					break;
				case 30000:
				case 30001:
				case 30002:
				case 30003:
				case 30004:
				case 30005:
				case 30006:
				case 30007:
				case 30008:
				case 30009:
					break;
				case 40000:
				case 40001:
				case 40002:
				case 40003:
				case 40004:
				case 40005:
					break;
				case 50000:
				case 50001:
					break;
				default: {
					UnityEngine.Debug.LogError( string.Format( "未知のステータスコード({0})", status.result ) );
				}
				break;
			}
			
			// メンテ回数が超過している＋通信がOK扱い
			if ( m_IsMaintenaceCountOver && isOK ) {
				switch ( m_MaintenanceCountProc )
				{
					case MaintenanceCountProc.PassClient: {
						status.result = 2000;
					} break;
					default: {
						status.result = 10008;
					} break;
				}
				isOK = false;
			}
			
			// OKの場合に通知情報を確認
			if ( isApplyNotify && status.result == (int)appNetwork.ResultStatus.OK ) {
				this.ApplyNotify(status);
			}
			
			// このままだと使わなそうなので明確に理解できるように（ログにも流るし）
			this.StatusCode = status.result;
			ResultError = string.Format("{0}({1})", status.ToString(), this.StatusCode);
		}
		catch ( sysJsonException e ) {
			// Only sysJsonException is caught; any other exception propagates to the caller.
			sysDebugMenu.LogError( "レスポンス解析エラー\n" + e.Message );
			ResultError = UNKNOWN_RESPONSE;
			return false;
		}
		return isOK;
	}
	/** エラー無視での通信 */
	protected bool OnParseResponseWithoutHandlingError() {
		// 成功返却情報
		bool isOK = false;

		string str = ResultSuccess;

		// On this path a null status returns false without touching ResultError, StatusCode or the
		// maintenance flag.
		ResponseCommon status = ResponseParseCommon(str);
		if ( status == null ) {
			sysDebugMenu.LogError( "status is null" );
			return false;
		}

		m_Responses.Add(status);

		// 誤差確認
		UpdateServerTime(status.server_time);
		
		// メンテナンス回数判定
		if ( (int)appNetwork.ResultStatus.OK == status.result ) {
			switch ( m_MaintenanceCountProc )
			{
				case MaintenanceCountProc.Check:
				case MaintenanceCountProc.Pass:
				case MaintenanceCountProc.PassClient: {
					if ( appNativeUtil.CheckNetworkCount(status.maintenance_count) ) {
						m_IsMaintenaceCountOver = true;
					}
				}
				break;
				case MaintenanceCountProc.Ignore: {
					// 特に何もしない 正常は一切カウントされない
				}
				break;
				case MaintenanceCountProc.Update: {
					// カウントを受け取った回数にあわせて更新
					appNativeUtil.UpdateNetworkCount(status.maintenance_count);
				}
				break;
			}
		}

		// Here any non-OK result is a plain failure, and no code is handled specially.
		if ( status.result == (int)appNetwork.ResultStatus.OK ) {
			isOK = true;
		}

		// メンテ回数が超過している＋通信がOK扱い
		if ( m_IsMaintenaceCountOver && isOK ) {
			switch ( m_MaintenanceCountProc )
			{
			case MaintenanceCountProc.PassClient: {
					// Unlike the full path, the rewrite goes to StatusCode, and status.result
					// keeps its OK value.
					this.StatusCode = 2000;
				} break;
				default: {
					this.StatusCode = 10008;
				} break;
			}
			isOK = false;
		}
		
		return isOK;
	}

	/** 完了時 */
	public override void OnComplete() {
		// At most one of the three callbacks runs, chosen in the order cancel, error, success. A
		// null callback is skipped.
		if ( IsCancel ) {
			if ( this.OnCancel != null ) {
				this.OnCancel(this);
			}
		}
		else if ( IsError ) {
			if ( this.OnError != null ) {
				this.OnError(this);
			}
		}
		else {
			if ( this.OnSuccess != null ) {
				this.OnSuccess(this);
			}
		}
	}
	/** 終了時 */
	public override void OnConnectEnd() {
		if ( this.OnCnctEnd != null ) {
			this.OnCnctEnd();
		}
	}
	/** エラー処理開始時 */
	public override void OnErrorBegin() {
		if ( this.OnErrBegin != null ) {
			this.OnErrBegin();
		}
	}

	/** Callback情報をリセットする */
	public override void ResetCallback() {
		// Only the three result callbacks are cleared here. OnCnctEnd, OnErrBegin and AtRetry keep
		// their handlers.
		base.ResetCallback();
		OnSuccess = null;
		OnError = null;
		OnCancel = null;
	}

	//----------
	/** ハンドル対象 */
	public System.Action<appNetworkElement> OnCancel;
	public System.Action<appNetworkElement> OnSuccess;
	public System.Action<appNetworkElement> OnError;

	/** 通信終了時のコールバック */
	public System.Action OnCnctEnd;
	/** エラー開始時のコールバック */
	public System.Action OnErrBegin;

	/** 再挑戦時のコールバック */
	public System.Action AtRetry;

	//----------
	/** warining表示時用ではなくApior用 */
	public System.Func<NGUIWindowBase> onCreateErrorWindowFunc;

	//----------
	// 本当はTimeManager側に置きたいけど、Timeの取得でTimeManagerを読んでいるので無理。相談…
	private void UpdateServerTime(Int64 server_time) {
		// server_time is always recorded. The offset is refreshed only when adjusting is enabled
		// and the app is not asleep; local 1000 and server 990 give an offset of 10.
		s_ServerTime = server_time;
		if ( m_IsAdjustTime ) {
			if ( appNetwork.instance.isSlept ) {
				// アプリがスリープ中だったら内部時間を取りに行くと誤差が出る
				// スリープを抜けた時に再取得しに行っていない場合は差を取らない
				return;
			}
			s_DifferenceServerTime = sysTimerManager.GetNowUnixSec() - s_ServerTime;
		}
	}

	/** サーバーとの誤差を考慮した時間を取得 */
	public static long GetCurrentTime() {
		// The stored offset is subtracted from the local clock, so offset 10 and local 1050 return
		// 1040. Before any reply the offset is 0, and local time is returned unchanged.
		return sysTimerManager.GetNowUnixSec() - s_DifferenceServerTime;
	}

	//----------
	/** レスポンス共通 */
	protected interface IResponse {
		/** sysJson用 */
		void Decode(sysJson json);
		/** 初期化 */
		void Reset();
	}
	/** レスポンスのパース */
	protected static T ResponseParse<T>(string text) where T: class, IResponse, new() {
		// T must be a class with a parameterless constructor that implements IResponse. A
		// sysJsonException is logged and gives null, while other exceptions propagate.
		T status = new T();
		try {
			status.Decode( new sysJson(text));
		}
		catch ( sysJsonException e ) {
			sysDebugMenu.LogError( "レスポンス解析エラー" );
			sysDebugMenu.LogError( e.Message );
			appDebugMenu.LogWarning( typeof(T).ToString() );
			appDebugMenu.LogWarning( e.StackTrace );
			return null;
		}
		return status;
	}

	/** レスポンスのパース */
	protected static ResponseCommon ResponseParseCommon(string text) {
		// The common envelope is parsed with MiniJSON rather than sysJson, and the result goes to
		// the IDictionary overload of Decode.
		ResponseCommon status = new ResponseCommon();
		try {
			// MiniJSON : IDictionary
			status.Decode( (IDictionary)MiniJSON.Json.Deserialize(text) );
		}
		catch ( sysJsonException e ) {
			sysDebugMenu.LogError( "レスポンス解析エラー" );
			sysDebugMenu.LogError( e.Message );
			appDebugMenu.LogWarning( typeof(ResponseCommon).ToString() );
			appDebugMenu.LogWarning( e.StackTrace );
			return null;
		}
		return status;
	}
}
