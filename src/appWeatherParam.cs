/*
 * Holds weather settings keyed by integer id, each a Data carrying a weather type, projectile id,
 * launch type, interval, count and left and right ranges. Load fetches "weather_settings.txt" from
 * the settings pack and parses it to JSON on a worker job. It then runs DecodeSetting on another
 * job or inline, after which GetData serves lookups. DecodeSetting merges into the existing
 * dictionary rather than replacing it, so Clear or Initialize must run first for a fresh load.
 * GetWeatherJson builds a single entry in the same JSON shape for four fixed weather ids.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class appWeatherParam
{
	public class Data : appParamData
	{
		protected		appCommonParam.WeatherType	m_Type;
		protected		long						m_ProjectileId;
		protected		appCommonParam.WeatherLaunchType	m_LaunchType;
		protected		int							m_Interval;
		protected		int							m_Num;
		protected		float						m_LeftRange;
		protected		float						m_RightRange;

		public			appCommonParam.WeatherType	type			{ get { return m_Type; } }
		public			long						projectileId	{ get { return m_ProjectileId; } }

		public			appCommonParam.WeatherLaunchType	launchType	{ get { return m_LaunchType; } }
		public			int							interval		{ get { return m_Interval; } }
		public			int							num				{ get { return m_Num; } }
		public			float						leftRange		{ get { return m_LeftRange; } }
		public			float						rightRange		{ get { return m_RightRange; } }
		/// <summary>
		/// Filled from the "desc" field and settable from outside, unlike the read-only fields
		/// above.
		/// </summary>
		public			string						comment			{ get; set; }

		//====================================================
		public Data( int index, string key ) : base( index, key )
		{
		}

		//----------------------------------------------------
		public override string GetName()
		{
			return string.Empty;
		}

		/// <summary>
		/// GetName and GetDesc are overridden to return empty strings rather than anything from the
		/// base data.
		/// </summary>
		public override string GetDesc()
		{
			return string.Empty;
		}

		//----------------------------------------------------
		public override bool Decode( IDictionary json )
		{
			// Reads only after the base decode accepts the element; the two enum fields are cast
			// from raw integers without a range check.
			if( base.Decode( json ) == false ) return false;

			comment			= MiniJSONUtil.GetSafeString ( json, "desc" );
			m_Type			= (appCommonParam.WeatherType)MiniJSONUtil.GetSafeInt( json, "type" );
			m_ProjectileId	= MiniJSONUtil.GetSafeLong  ( json, "projectileId" );
			m_LaunchType	= (appCommonParam.WeatherLaunchType)MiniJSONUtil.GetSafeInt( json, "launchType" );

			m_Interval		= MiniJSONUtil.GetSafeInt   ( json, "interval" );
			m_Num			= MiniJSONUtil.GetSafeInt   ( json, "num" );
			m_LeftRange		= MiniJSONUtil.GetSafeFloat ( json, "leftRange" );
			m_RightRange	= MiniJSONUtil.GetSafeFloat ( json, "rightRange" );
			return true;
		}
	}

	private	static		bool							m_Loaded = false;
	/// <summary>
	/// Created with the class and only emptied afterwards, so isValid and datas can be read before
	/// any load.
	/// </summary>
	private	static		Dictionary< int, Data >			m_Datas = new Dictionary< int, Data >();

	public	static		bool							isLoaded	{ get { return m_Loaded; } }
	public	static		bool							isValid		{ get { return m_Datas.Count > 0; } }
	public	static		Dictionary< int, Data >			datas		{ get { return m_Datas; } }

	/// <summary>
	/// Clear and Initialize both reset the loaded flag and empty the dictionary, and in safe mode
	/// they force a garbage collection.
	/// </summary>
	public static void Clear()
	{
		m_Loaded = false;
		m_Datas.Clear();
		if( appPlayerPrefs.GetSafeMode() == true ) System.GC.Collect();
	}

	public static void Initialize()
	{
		m_Loaded = false;
		m_Datas.Clear();
		if( appPlayerPrefs.GetSafeMode() == true ) System.GC.Collect();
	}

	public static IEnumerator Load()
	{
		sysAssetLoader.RequestInfo		setting_req = appAsset.loader.LoadPack( "pack_settings","weather_settings.txt", null );

		while( setting_req.isBusy == true )		yield return null;

		MiniJSONUtil.ThreadObject		decode = new MiniJSONUtil.ThreadObject();
		decode.text = setting_req.GetText();
		if( string.IsNullOrEmpty( decode.text ) == false )
		{
			sysThreadManager.Job	job = MiniJSONUtil.DecodeThread( decode );

			if( job != null )
			{
				while( job.isEnd == false ) yield return null;
			}
		}
		else
		{
			// An empty or missing file is logged, and the coroutine then yields forever, so
			// m_Loaded never becomes true.
			appDebugMenu.LogError( "ファイルロードに失敗 > " + setting_req.name );
			while( true ) yield return null;
		}

		// With no thread manager the settings are decoded inline; a decode error is logged and
		// also stalls the coroutine forever.
		if( sysThreadManager.HasInstance() == true )
		{
			sysThreadManager.Job	job = sysThreadManager.instance.AddJob( "weather_settings_decode", Thread_DecodeSetting, decode );

			if( job != null )
			{
				while( job.isEnd == false ) yield return null;

				if( string.IsNullOrEmpty( job.error ) == false )
				{
					appDebugMenu.LogError( "weather settings param error > " + job.error );
					while( true ) yield return null;
				}
			}
		}
		else
		{
			string	error = DecodeSetting( (IList)decode.obj );
			if( string.IsNullOrEmpty( error ) == false )
			{
				appDebugMenu.LogError( "weather settings error > " + error );
				while( true ) yield return null;
			}
		}

		decode.text = null;
		if( appPlayerPrefs.GetSafeMode() == true ) System.GC.Collect();
		setting_req.Unload();

		// Set only after the request is unloaded, so isLoaded implies the dictionary has been
		// filled.
		m_Loaded	= true;
		appDebugMenu.Log( "weather param > loaded" );
	}

	private static sysJson GetWeatherJson( int type )

	{
		// The "id" field is always written; any type other than the four handled ids yields an
		// object holding only that id.
		sysJson base_json = new sysJson();

		base_json.AddField( "id", type );
		
		// Each branch writes the same keys that Data.Decode reads from a file entry.
		if( type == appCommonParam.WEATHER_THUNDER )
		{
			base_json.AddField( "desc", "雷" );
			base_json.AddField( "type",  (int)appCommonParam.WeatherType.Lightning );
			base_json.AddField( "projectileId", 38100400L );
			base_json.AddField( "launchType", 0 );
			base_json.AddField( "interval", 8 );
			base_json.AddField( "num",	1 );
			base_json.AddField( "leftRange",	1.5f );
			base_json.AddField( "rightRange",	1.5f );
		}
		else if( type == appCommonParam.WEATHER_MIST )
		{
			base_json.AddField( "desc", "霧" );
			base_json.AddField( "type",  (int)appCommonParam.WeatherType.Fog );
			base_json.AddField( "projectileId", 32101003L );
			base_json.AddField( "launchType", 0 );
			base_json.AddField( "interval", 10 );
			base_json.AddField( "num",	1 );
			base_json.AddField( "leftRange",	1.5f );
			base_json.AddField( "rightRange",	1.5f );
		}
		else if( type == appCommonParam.WEATHER_RAIN )
		{
			base_json.AddField( "desc", "雨" );
			base_json.AddField( "type",  (int)appCommonParam.WeatherType.Rain );
			base_json.AddField( "projectileId", 38100300L );
			base_json.AddField( "launchType", 0 );
			base_json.AddField( "interval", 13 );
			base_json.AddField( "num",	1 );
			base_json.AddField( "leftRange",	3.0f );
			base_json.AddField( "rightRange",	3.0f );
		}
		else if( type == appCommonParam.WEATHER_STORM )
		{
			base_json.AddField( "desc", "嵐" );
			base_json.AddField( "type",  (int)appCommonParam.WeatherType.Storm );
			base_json.AddField( "projectileId", 32101003L );
			base_json.AddField( "launchType", 0 );
			base_json.AddField( "interval", 10 );
			base_json.AddField( "num", 1 );
			base_json.AddField( "leftRange",	1.5f );
			base_json.AddField( "rightRange",	1.5f );
		}

		return base_json;
	}

	public static Data GetData( int id )
	{
		// The invalid-weather id short-circuits to null before the dictionary is consulted.
		if( id == appCommonParam.INVALID_WEATHER_ID )
		{
			return null;
		}

		Data	data = null;
		if( m_Datas.TryGetValue( id, out data ) == true )
		{
			return	data;
		}
		return null;
	}

	public static int GetDataNum()
	{
		if( m_Datas != null )
		{
			return m_Datas.Count;
		}
		return 0;
	}

	private static void Thread_DecodeSetting( sysThreadManager.Job job )
	{
		MiniJSONUtil.ThreadObject	transfer = job.work as MiniJSONUtil.ThreadObject;
		if( transfer == null ) return;

		// Same job contract as the tips decoders: the parsed list arrives in job.work, and any
		// error string returns via job.error.
		job.error = DecodeSetting( (IList)transfer.obj );

		if( string.IsNullOrEmpty( job.error ) == false )
		{
			return;
		}
	}

	public static string DecodeSetting( IList json )
	{
		// An empty list is an error; otherwise the method always returns null, even if every
		// element was skipped or dropped.
		if( json == null || json.Count <= 0 )
		{
			return "decode setting error!";
		}

		for( int i = 0; i < json.Count; ++i )
		{
			IDictionary	element = (IDictionary)json[i];
			// Null or empty elements are skipped without error.
			if( element == null || element.Count <= 0 )
			{
				continue;
			}

			int		key = MiniJSONUtil.GetSafeInt( element, "id" );
			string	keyString = key.ToString();

			// An id already present reuses its Data, so a second entry with the same id re-decodes
			// it in place; a new id gets an index equal to the current dictionary size and the
			// id's text as its key.
			Data	data = GetData( key );
			if( data == null )
			{
				data = new Data( m_Datas.Count, keyString );
				m_Datas.Add( key, data );
			}
			// A failed decode removes the id, which also drops a Data that was stored by an
			// earlier element or load.
			if( data.Decode( element ) == false )
			{
				m_Datas.Remove( key );
			}
		}
		return null;
	}
}
