/*
 * Reports the end of a quest to /quest/finish and decodes the rewards and updated user state.
 * Request.ToJson assembles the payload, passes it to sysSecurityLog, and the constructor stores it
 * with SetParamDefault. OnParseResponse keeps decoding for one failing status code, so a Response
 * can land in m_Responses while the call still returns false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// /quest/finish
public class appNetElm_QuestFinish : appNetworkElement
{
	#region class
	public class Request
	{
		public enum FinishStatus : int
		{
			/// <summary>
			/// ToJson sends these as the integers 10, 11 and 12, so changing them changes the
			/// payload.
			/// </summary>
			CLEAR	 = 10,
			GAMEOVER	 = 11,
			RETIRE	 = 12,
		}
		public long user_quest_id;                    // ユーザークエストID
		public FinishStatus status;                   // STATUS 
		public int continue_cnt;                   // コンテニュー回数
		public int crystal_cnt;                    // クリスタル取得数
		public DataSendGetItem[] drop_items;            // ドロップしたアイテムのリスト
		public float clear_time;                    // クリア時間 v102〜追加
		public DataSendFinishUser[] finish_users;           // フレンド・援助で参加したユーザーのリスト
		public int contribute_rank;                // 今回の貢献度ランキング v102〜追加
		public DataSendParty[] parties;                 // パーティ情報
		
		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField( "user_quest_id",     user_quest_id );
			json.AddField( "status",            (int)status   );
			json.AddField( "continue_cnt",      continue_cnt  );
			json.AddField( "crystal_cnt",       crystal_cnt   );
			// drop_items is always sent as an array; null or empty input yields an empty array,
			// not a missing key.
			sysJson json_dropItems = new sysJson( sysJson.Type.ARRAY );
			if( drop_items != null && drop_items.Length > 0 )
			{
				for( int i = 0, iMax = drop_items.Length; i < iMax; ++i )
				{
					json_dropItems.Add( drop_items[i].Encode() );
				}
			}
			json.AddField( "drop_items",        json_dropItems  );
			json.AddField( "clear_time",        clear_time      );
			// Only each participant's user_id is sent, so two entries give an array of two ids.
			sysJson json_finishUsers = new sysJson( sysJson.Type.ARRAY );
			if( finish_users != null && finish_users.Length > 0 )
			{
				for( int i = 0, iMax = finish_users.Length; i < iMax; ++i )
				{
					json_finishUsers.Add( finish_users[i].user_id );
				}
			}
			json.AddField( "finish_users",        json_finishUsers  );
			json.AddField( "contribute_rank",   contribute_rank );
			// Unlike the two arrays above, parties is omitted entirely when null or empty.
			if( parties != null && parties.Length > 0 )
			{
				sysJson json_parties = new sysJson( sysJson.Type.ARRAY );
				if( parties != null && parties.Length > 0 )
				{
					foreach( DataSendParty party in parties )
					{
						json_parties.Add( party.Encode() );
					}
				}
				json.AddField( "parties", json_parties );
			}
			// This call comes after every field, including parties, has been added.
			sysMonoSingleton<sysSecurityLog>.instance.SetFinishParam( json );
			return json;
		}
	}

	public class Response : IResponse
	{
		public DataUser user;            // ユーザーパラメータ
		public DataChara[] user_chars;       // キャラクターパラメータ
		public int experience;           // 味方ユニット（進行終了した際に）獲得した合計経験値
		public DataQuest user_quest_group;   // ユーザークエスト
		public DataShineResultObject shine_result;
		public DataKizunaPoint[]             kizuna_points;

		public DataAdhoc                    adhoc_bonus_result;     /** 秘宝報酬結果 */
		public DataGotBonus                 got_bonuses; // 所持数の制限で取得を諦めた報酬
		public float                        best_clear_time;        /** ベストクリア時間（条件をみたしていないなら０） */

		public Response()
		{
		}

		/// <summary>
		/// Only these three fields are cleared; the rest keep whatever they held.
		/// </summary>
		public void Reset()
		{
			user_chars      = null;
			experience      = 0;
			kizuna_points   = null;
		}

		public void Decode( sysJson json )
		{
			if( json != null )
			{
				user.Parse( json.GetFieldSafe("user") );

				sysJson jsonUserChars = json.GetFieldSafe( "user_chars" );
				// A missing or empty user_chars leaves the field unchanged; otherwise entries
				// follow the dict's enumeration order.
				if( jsonUserChars != null && jsonUserChars.count > 0 )
				{
					user_chars = new DataChara[ jsonUserChars.count ];
					int i = 0;
					foreach( KeyValuePair<string, sysJson> pair in jsonUserChars.dict )
					{
						DataChara data = new DataChara();
						data.Parse( pair.Value );
						user_chars[i] = data;
						++i;
					}
				}

				experience = json.GetFieldIntSafe("experience");
				user_quest_group.Parse( json.GetFieldSafe("user_quest_group" ) );

				if( json.HasField( "shine_result" ) )
				{
					shine_result.Parse( json.GetFieldSafe( "shine_result" ) );
				}

				{
					//以下新規項目
					sysJson jsonKizunaPoints = json.GetFieldSafe("kizuna_points");
					if( jsonKizunaPoints != null && jsonKizunaPoints.count > 0 )
					{
						kizuna_points = new DataKizunaPoint[jsonKizunaPoints.count];
						int j = 0;
						foreach( KeyValuePair<string, sysJson> pair in jsonKizunaPoints.dict )
						{
							// The array was sized by the full count, so skipped entries leave null
							// slots at the end. For example, three entries with one empty give two
							// items followed by null.
							if( pair.Value.count == 0 )
							{
								//空のオブジェクここが現れたら落とす
							}
							else
							{
								DataKizunaPoint data = new DataKizunaPoint();
								data.Parse( pair.Value );
								kizuna_points[j] = data;
								++j;
							}
						}
					}
				}
				/** 秘宝報酬 */
				{
					sysJson jsonData = json.GetFieldSafe( "adhoc_bonus_result" );
					if( jsonData != null && jsonData.count > 0 )
					{
						adhoc_bonus_result.Parse( jsonData );
					}
				}

				// These two fields are read unconditionally, unlike the optional ones above.
				got_bonuses.Parse( json.GetFieldSafe("got_bonuses") );
				best_clear_time                   = json.GetFieldFloatSafe("best_clear_time");
			}
			else
			{
				throw new sysJsonException( GetType().ToString() + " Decode() >>  json is None" );
			}
		}
	}
	#endregion

	public appNetElm_QuestFinish( Request req ) : base( ConnectType.POST )
	{
		m_IsAdjustTime = false;
		m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorRetryGiveup;
		SetMaintenanceCountProc( MaintenanceCountProc.Pass ); // バリデーション用にメンテナンスカウントをインクリメントする
		SetParamDefault( req.ToJson() );
	}

	protected override string ApiName
	{
		get
		{
			return "/quest/finish";
		}
	}

	public override bool OnParseResponse()
	{
		bool isFinishAlreadyFinish = false; // 進行終了の二重リクエストの場合はtrue
		if( !base.OnParseResponse() )
		{
			// 進行終了は二重リクエスト時のエラーコードは無視する
			if( StatusCode == 10008 )
			{
				isFinishAlreadyFinish = true;
			}
			else
			{
				return false;
			}
		}

		Response res = ResponseParse<Response>( ResultSuccess );
		if( res == null )
		{
			ResultError = UNKNOWN_RESPONSE;
			return false;
		}
		m_Responses.Add( res );

		// 進行終了の二重リクエストに対するレスポンスなので、結果はfalseとする
		if( isFinishAlreadyFinish )
		{
			// The duplicate-request Response is already in m_Responses, so a false here does not
			// mean no data arrived.
			return false;
		}
		return true;
	}
}
