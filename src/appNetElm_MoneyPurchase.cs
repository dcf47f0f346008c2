/*
 * Sends a store purchase receipt to /money/purchase and reads back the server's verification state
 * for it. A caller fills a Request and passes it to the constructor, where ToJson runs once and
 * its result becomes the default POST parameters. After the exchange, OnParseResponse first lets
 * the base class judge the reply. Only if that passes does it decode the body into a Response,
 * which it appends to m_Responses.
 */
using UnityEngine;
using System;
using System.Text;

// /money/purchase
public class appNetElm_MoneyPurchase : appNetworkElement
{
	#region class
	public class Request
	{
		public string receipt;                     // 課金処理のレシートデータ
		public appPlayerPrefs.PlatformId platform_id;   // プラットフォームID
		public string signature;                   // レシートに対する署名
		public appPlayerPrefs.MoneyLimitAge age;        // 年代データ

		public sysJson ToJson()
		{
			sysJson json = new sysJson();
			// The UTF-8 bytes of the receipt are encoded, so "abc" goes out as "YWJj". A null
			// receipt makes GetBytes throw before any request exists.
			string base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(receipt)); // Base64に変換して送信
			json.AddField( "receipt",     base64 );
			// Both enums go out as their integer values, so renumbering either one changes what
			// the server receives.
			json.AddField( "platform_id", (int)platform_id         );
			json.AddField( "signature",   signature                );
			json.AddField( "age",         (int)age                 );
			return json;
		}
	}

	public class Response : IResponse
	{
		// 課金処理の状態
		public enum MoneyCheckState : int
		{
			/// <summary>
			/// Decode casts the server's integer straight to this enum, so START is 0 and
			/// DUPLICATE_RECEIPT is 5. Reordering members breaks the mapping, and an integer
			/// outside 0–5 becomes an unnamed value without any error.
			/// </summary>
			START,              // 初期登録
			CHECKING,           // 認証中
			COMPLETE,           // 完了
			FATAL_ERROR,        // エラー（アプリコード：要確認）
			INTERNAL_ERROR,     // エラー（一時的）
			DUPLICATE_RECEIPT,  // エラー（二重支払い）
		}

		public MoneyCheckState state;       // 状態
		public int interval;                // 完了ステータス確認リクエスト促進間隔（秒）
		public long confirmation_id;		// 購入時のチャレンジ

		public Response()
		{
		}

		public void Reset()
		{
		}

		public void Decode( sysJson json )
		{
			if( json != null )
			{
				state           = (MoneyCheckState)json.GetFieldIntSafe( "state"          );
				interval        = json.GetFieldIntSafe(  "interval"       );
				confirmation_id = json.GetFieldLongSafe( "confirmation_id");
			}
			else
			{
				throw new sysJsonException( GetType().ToString() + " Decode() >>  json is None" );
			}
		}
	}
	#endregion

	public appNetElm_MoneyPurchase( Request req ) : base( ConnectType.POST )
	{
		SetParamDefault( req.ToJson() );
	}

	protected override string ApiName
	{
		get
		{
			return "/money/purchase";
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
			// A body that ResponseParse cannot turn into a Response is reported as
			// UNKNOWN_RESPONSE, and m_Responses stays unchanged.
			ResultError = UNKNOWN_RESPONSE;
			return false;
		}
		m_Responses.Add( res );

		return true;
	}
}
