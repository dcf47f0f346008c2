/*
 * Loads the ability parameter table from the params/abilities asset and keeps it in a static array
 * indexed by ability type. Load is a coroutine: it waits for the asset, has MiniJSONUtil parse the
 * text, then runs Decode either as a sysThreadManager job through Thread_Decode or inline, and
 * sets the loaded flag last. Decode builds one Data per entry with a positive id. Each Data reads
 * its own value list and stores it as integers or floats depending on its type. GetData looks
 * entries up by type or by id string.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public static class appAbilityParam
{
	//========================================================================================================================

	public class Data : appParamData
	{
		private appAbility.Type	m_Type;
		/// <summary>
		/// Decode fills only one of m_Values and m_Excs, chosen by whether the type falls in the
		/// category-change range; the other stays null.
		/// </summary>
		private float[]			m_Values = null;
		private int[]			m_Excs = null;

		public Data( int index, string key )
		: base( index, key )
		{
		}

		/// <summary>
		/// Reports false for category-change abilities, whose list goes into m_Excs instead, and
		/// also before Decode has run.
		/// </summary>
		public bool HasValues() { return m_Values != null; }

		public float[] GetValues() { return m_Values; }

		public float GetValue1()
		{
			// Falls back to 0 when no float list was decoded or it is too short, so callers need
			// no null check; GetValue2 does the same for the second slot, e.g. values [1.5] give
			// 1.5 and 0.
			return m_Values != null && m_Values.Length > 0 ? m_Values[ 0 ] : 0f;
		}

		public float GetValue2()
		{
			return m_Values != null && m_Values.Length > 1 ? m_Values[ 1 ] : 0f;
		}

		public int[] GetExcs() { return m_Excs; }

		//セーブデータ用
		public override string ToString()
		{
			// Builds the save string as the type name followed by every value and then every
			// exclusion, with no separator between them; for example values 1 and 2 give the type
			// name followed by 12.
			string str = m_Type.ToString();
			if(m_Values != null){
				for(int i=0; i<m_Values.Length; i++){
					str += m_Values[i];
				}
			}
			if(m_Excs != null){
				for(int i=0; i<m_Excs.Length; i++){
					str += m_Excs[i];
				}
			}
			
			return str;
		}

		public appMessageParam.MessageArray GetMessageArray()
		{
			// Message text is looked up under the CHARA category using this entry's id.
			return appMessageParam.GetMessageArray( appMessageParam.Category.CHARA, GetId() );
		}

		public appMessageParam.MessageSet GetMessageSet( string setName )
		{
			return appMessageParam.GetMessageSet( appMessageParam.Category.CHARA, GetId(), setName );
		}

		public override string GetName()
		{
			appMessageParam.MessageArray msg_ary = GetMessageArray();
			// Name and description both come from the base section of that message array, and
			// become empty strings when no array exists.
			if( msg_ary != null ) return msg_ary.GetString( "base", "name" );
			return string.Empty;
		}

		public override string GetDesc()
		{
			appMessageParam.MessageArray msg_ary = GetMessageArray();
			if( msg_ary != null ) return msg_ary.GetString( "base", "desc" );
			return string.Empty;
		}

		public override bool Decode( IDictionary json )
		{
			if( base.Decode( json ) == false ) return false;

			// The type is derived from the id and must be set before the range check below, which
			// uses it to choose how to store the list.
			m_Type = appAbility.GetType( GetId() );

			IList json_values = MiniJSONUtil.GetList( json, "value" );
			// A missing or empty value list fails the whole entry, which makes the table-level
			// Decode drop it and abort.
			if( json_values == null || json_values.Count == 0 ) return false;

			// Types from CATEGORY_CHANGE_TOP through CATEGORY_CHANGE_END, both ends included,
			// store the list as integers in m_Excs; all other types store floats in m_Values.
			if( m_Type >= appAbility.Type.CATEGORY_CHANGE_TOP && m_Type <= appAbility.Type.CATEGORY_CHANGE_END )
			{
				m_Excs = new int[ json_values.Count ];
				for( int i=0; i<json_values.Count; ++i )
				{
					m_Excs[ i ] = MiniJSONUtil.GetSafeInt( json_values, i );
				}
			}
			else
			{
				m_Values = new float[ json_values.Count ];
				for( int i=0; i<json_values.Count; ++i )
				{
					m_Values[ i ] = MiniJSONUtil.GetSafeFloat( json_values, i );
				}
			}

			CalcSum();

			return true;
		}
	}

	//========================================================================================================================
	
	static Data[] m_Datas;

	static bool m_Loaded = false;
	public static bool isLoaded{ get{ return m_Loaded; } }
	
	public static bool isValid{ get{ return m_Datas != null; } }
	
	public static Data[] datas{ get{ return m_Datas; } }

	//========================================================================================================================

	public static void Clear()
	{
		m_Loaded = false;
		m_Datas  = null;
		
		if( appPlayerPrefs.GetSafeMode() ){
			GC.Collect();
		}
	}
	
	public static void Initialize()
	{
		m_Loaded = false;
		m_Datas  = null;

		if( appPlayerPrefs.GetSafeMode() ){
			GC.Collect();
		}
	}

	//Abillityに該当するステータスの情報を記録
	public static IEnumerator Load()
	{
		sysAssetLoader.RequestInfo param_req = appAsset.loader.Load( "params/abilities" );
	
		// 読み込み待ち
		while( param_req.isBusy ) yield return null;
		
		// 非同期デコードスレッドを生成
		MiniJSONUtil.ThreadObject decodeObj = new MiniJSONUtil.ThreadObject() ;
		
		// データを文字列でコピー
		decodeObj.text = param_req.GetText();
		
		// ＪＳＯＮデータから変数へパース
		if( !string.IsNullOrEmpty( decodeObj.text ) )
		{
			// デコードスレッドが投入できなかったら同期で実行
			sysThreadManager.Job decodeThreadJob = MiniJSONUtil.DecodeThread( decodeObj );
			
			if( decodeThreadJob != null )
			{
				// デコードスレッドの終了待ち
				while( !decodeThreadJob.isEnd ) yield return null;
			}
		}
		else
		{
			// When the asset text is null or empty, the error is logged and the coroutine then
			// yields forever, so m_Loaded never becomes true; the decode error branches below end
			// the same way.
			appDebugMenu.LogError( "ファイルロードに失敗 > " + param_req.name );
			while( true ) yield return null;
		}
		
		// スレッドマネージャーが有効なら使用する
		if( sysThreadManager.HasInstance() )
		{
			// 非同期デコード＆インストール
			sysThreadManager.Job decodeJob = sysThreadManager.instance.AddJob( "abirity param decode", Thread_Decode, decodeObj ) ;
			
			// 完全に生成できていなければ終了を待つ
			if( decodeJob != null )
			{
				while( !decodeJob.isEnd ) yield return null ;
				
				if( !string.IsNullOrEmpty(decodeJob.error) )
				{
					appDebugMenu.LogError( "abirity param param error > " + decodeJob.error );
					while( true ) yield return null;
				}
			}
		}
		else
		{
			// Without a thread manager, Decode runs on the coroutine itself, using the list that
			// MiniJSONUtil parsed into obj.
			string error = Decode((IList)decodeObj.obj);
			if(!string.IsNullOrEmpty(error))
			{
				appDebugMenu.LogError( "abirity param error > " + error );
				while( true ) yield return null;
			}
		}

		// 文字列はクリアしておく
		decodeObj.text = null ;
		
		if( appPlayerPrefs.GetSafeMode() ){
			GC.Collect();
		}
		
		// データを解放
		param_req.Unload( true );
		
		// Reached only when none of the error paths above has stopped the coroutine.
		m_Loaded = true;
		
		appDebugMenu.Log("ability param > loaded");
	}

	//========================================================================================================================

	public static Data GetData( appAbility.Type type )
	{
		// The enum value is used directly as the array index; slots for ids absent from the file
		// hold null.
		return m_Datas != null ? m_Datas[ (int)type ] : null;
	}

	public static Data GetData( string abirityId )
	{
		appAbility.Type type = appAbility.GetType( abirityId );
		// Ids that appAbility.GetType maps to INVALID return null without touching the table.
		return type != appAbility.Type.INVALID ? GetData( type ) : null;
	}

	public static Data[] GetDatas(){ return m_Datas; }

	//========================================================================================================================
	
	//	デコードスレッド処理
	private static void Thread_Decode( sysThreadManager.Job job )
	{
		MiniJSONUtil.ThreadObject decodeObj = job.work as MiniJSONUtil.ThreadObject ;
		
		if( decodeObj == null ) return;
		
		job.error = Decode((IList)decodeObj.obj);
		
		if(!string.IsNullOrEmpty(job.error)) return ;
	}	
	public static string Decode(IList json)
	{
		if( json == null || json.Count == 0 ) return "decode error!";
		// The table is replaced before any entry is read, so isValid becomes true even if decoding
		// then fails. Ids index it directly, so each id must be below 300.
		m_Datas = new Data[ 300 ];
		for( int i=0; i<json.Count; ++i )
		{
			IDictionary wk = (IDictionary)json[i];
			int id = MiniJSONUtil.GetSafeInt( wk, "id" );
			// Entries whose id is zero, negative or missing are skipped. A later entry with the
			// same id overwrites an earlier one.
			if( id > 0 )
			{
				appAbility.Type type = (appAbility.Type)id;
				Data dat = new Data( (int)type, id.ToString() );
				m_Datas[ (int)type ] = dat;
				if(dat.Decode( wk ) == false )
				{
					// At the first entry that fails to decode, its slot is cleared and the error
					// is returned; entries decoded before it stay in place.
					m_Datas[ (int)type ] = null;
					return "decode error!";
				}
			}
		}
		return null;
	}
}
