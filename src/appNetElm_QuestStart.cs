/*
 * Starts a quest through /quest/start and decodes the user, weather, planned drops and crystal
 * holdings from the reply. The request carries the quest, its time and weather settings and
 * optional parties. Decode fills each array by walking that field's dict, and arrays whose field
 * is missing or empty keep their previous contents. The constructor matches
 * appNetElm_QuestPrepare: m_IsAdjustTime off, maintenance count ignored and
 * DefaultWWWErrorRetryHome for transport errors.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// /quest/start
public class appNetElm_QuestStart : appNetworkElement
{
	#region class
	public class Request
	{
		public long user_quest_id;                          // ユーザークエストID
		public long host_user_quest_id;                     // 援助ユーザクエストID
		public uint quest_id;                  // クエストID
		public int time_period_id;             // 時間帯ID
		public int weather_pattern_id;         // 天気パターンID
		public int weather_type;               // 天気タイプ  1:天候  2:天候+風・雲 
		public bool is_host;                    // ホスト✕Player支援動作かどうか
		public DataSendParty[] parties;             // パーティ情報

		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			json.AddField( "user_quest_id",       user_quest_id );
			json.AddField( "host_user_quest_id",  host_user_quest_id );
			json.AddField( "quest_id",            quest_id      );
			json.AddField( "time_period_id",      time_period_id    );
			json.AddField( "weather_pattern_id",  weather_pattern_id);
			json.AddField( "weather_type",        weather_type      );
			json.AddField( "is_host",             is_host           );
			// With parties null or empty the key is left out entirely rather than sent as an empty
			// array.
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

			return json;
		}

	}

	public class Response : IResponse
	{
		public DataUser user;            // ユーザーパラメータ
		public long user_quest_id;       // ユーザークエストID
		public int map_id;               // マップID
		public DataWeather weather;          // 天候情報
		public DataDrop[] drops;             // ドロップ予定
		public int crystal_cnt;          // クリスタル所持数
		public int crystal_piece_cnt;    // クリスタルピース所持数
		public DataItem[] crystal_items;     // クリスタル所持リスト
		public DataLuckBonus[] luck_crystal_items;  /** 幸運報酬結果 */
		public int s_val;

		public Response()
		{
		}

		/// <summary>
		/// Only the id, the counts, drops and crystal_items are cleared here; user and weather are
		/// filled by Parse in Decode.
		/// </summary>
		public void Reset()
		{
			user_quest_id   = 0L;
			map_id          = 0;
			drops           = null;
			crystal_cnt     = 0;
			crystal_piece_cnt = 0;
			crystal_items   = null;
			s_val = 0;
		}

		public void Decode( sysJson json )
		{
			if( json != null )
			{
				user.Parse( json.GetFieldSafe("user") );
				user_quest_id   = json.GetFieldLongSafe("user_quest_id");
				// The value is read as a long and narrowed to int by the cast.
				map_id          = (int)json.GetFieldLongSafe("map_id");
				weather.Parse( json.GetFieldSafe("weather") );

				sysJson jsonDrops = json.GetFieldSafe("drops");
				// The array length comes from count, and entries go in the dict's enumeration
				// order; a missing or empty field leaves drops as it was.
				if( jsonDrops != null && jsonDrops.count > 0 )
				{
					drops = new DataDrop[ jsonDrops.count ];
					int i = 0;
					foreach( KeyValuePair<string, sysJson> pair in jsonDrops.dict )
					{
						DataDrop data = new DataDrop();
						data.Parse( pair.Value );
						drops[i] = data;
						++i;
					}
				}
				crystal_cnt     = json.GetFieldIntSafe("crystal_cnt");
				crystal_piece_cnt = json.GetFieldIntSafe("crystal_piece_cnt");

				sysJson jsonCrystalItems = json.GetFieldSafe("crystal_items");
				if( jsonCrystalItems != null && jsonCrystalItems.count > 0 )
				{
					crystal_items = new DataItem[ jsonCrystalItems.count ];
					int i = 0;
					foreach( KeyValuePair<string, sysJson> pair in jsonCrystalItems.dict )
					{
						DataItem data = new DataItem();
						data.Parse( pair.Value );
						crystal_items[i] = data;
						++i;
					}
				}
				// This block runs only when the field exists and has entries; otherwise
				// luck_crystal_items keeps its previous contents.
				if( json.HasField( "luck_crystal_items" ) )
				{
					//幸運報酬
					sysJson jsonLuckCrystalItems = json.GetFieldSafe("luck_crystal_items");
					if( jsonLuckCrystalItems != null && jsonLuckCrystalItems.count > 0 )
					{
						luck_crystal_items = new DataLuckBonus[ jsonLuckCrystalItems.count ];
						int i = 0;
						foreach( KeyValuePair<string, sysJson> pair in jsonLuckCrystalItems.dict )
						{
							DataLuckBonus data = new DataLuckBonus();
							data.Parse( pair.Value );
							luck_crystal_items[i] = data;
							++i;
						}
					}
				}
				s_val = json.GetFieldIntSafe("s_val");
			}
			else
			{
				throw new sysJsonException( GetType().ToString() + " Decode() >>  json is None" );
			}
		}
	}
	#endregion

	public appNetElm_QuestStart( Request req ) : base( ConnectType.POST )
	{
		m_IsAdjustTime = false;
		SetMaintenanceCountProc( MaintenanceCountProc.Ignore ); // 本来、開始直後ならばメンテナンスは来にくいはずだが、念のため。
		m_DefaultWWWErrorStatus = appNetwork.ResultStatus.DefaultWWWErrorRetryHome;
		SetParamDefault( req.ToJson() );
	}

	protected override string ApiName
	{
		get
		{
			return "/quest/start";
		}
	}

	public override bool OnParseResponse()
	{
		if( !base.OnParseResponse() )
		{
			return false;
		}

		Response res = ResponseParse<Response>( ResultSuccess );
		if( res == null )
		{
			ResultError = UNKNOWN_RESPONSE;
			return false;
		}
		m_Responses.Add( res );

		return true;
	}
}
