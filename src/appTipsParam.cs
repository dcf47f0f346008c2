/*
 * Loads tip entries in two independent halves: LoadBuiltin reads a file shipped with the app and
 * keeps FIRST_DOWNLOAD and ADD_DOWNLOAD tips, while Load reads a downloaded pack and keeps
 * MULTI_WAIT and GAMEOVER tips. Both coroutines wait for the asset request and parse the text to
 * JSON on a worker job. They then sort the entries into static arrays, either on another
 * sysThreadManager job or inline when no manager exists. The matching Initialize method clears
 * each half and its loaded flag, and isValid is true only once both halves hold at least one
 * entry. Each Data resolves its title and message through a message table chosen by its display
 * type.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class appTipsParam
{
	private	static	bool					m_DownloadLoaded;
	private	static	bool					m_BuiltinLoaded = false;

	/// <summary>
	/// Values are read as plain integers from the "type" field, starting at 1; NUM is one past the
	/// last real type.
	/// </summary>
	public enum DispType
	{
		FIRST_DOWNLOAD	= 1,	// 初回ダウンロード画面中
		ADD_DOWNLOAD,			// 追加ダウンロード画面中
		MULTI_WAIT,				// マルチ募集画面
		GAMEOVER,				// やられた時

		NUM
	};

	private	static	Data[]					m_FirstDownloadDatas;
	private	static	Data[]					m_AddDownloadDatas;
	private	static	Data[]					m_MultiWaitDatas;
	private	static	Data[]					m_GameoverDatas;


	public	static	bool					isBuiltinLoaded			{ get { return m_BuiltinLoaded; } }
	public	static	bool					isDownloadLoaded		{ get { return m_DownloadLoaded; } }

	public	static	bool					isValid					{ get	{ return isValidBuiltin && isValidDownload; } }
	public	static	bool					isValidBuiltin			{ get	{ if( m_FirstDownloadDatas == null || m_FirstDownloadDatas.Length <= 0 ) return false; if( m_AddDownloadDatas == null || m_AddDownloadDatas.Length <= 0 ) return false; return true; } }
	public	static	bool					isValidDownload			{ get	{ if( m_MultiWaitDatas == null || m_MultiWaitDatas.Length <= 0 ) return false; if( m_GameoverDatas == null || m_GameoverDatas.Length <= 0 ) return false; return true; } }

	public	static	Data[]					firstDownload			{ get { return m_FirstDownloadDatas; } }
	public	static	Data[]					addDownload				{ get { return m_AddDownloadDatas; } }
	public	static	Data[]					multiWait				{ get { return m_MultiWaitDatas; } }
	public	static	Data[]					gameover				{ get { return m_GameoverDatas; } }

	public static void InitializeBuiltin()
	{
		m_BuiltinLoaded = false;
		m_FirstDownloadDatas = null;
		m_AddDownloadDatas = null;
		if( appPlayerPrefs.GetSafeMode() == true ) System.GC.Collect();
	}

	public static void InitializeDownload()
	{
		m_DownloadLoaded = false;
		m_MultiWaitDatas = null;
		m_GameoverDatas = null;
		if( appPlayerPrefs.GetSafeMode() == true ) System.GC.Collect();
	}

	public static IEnumerator LoadBuiltin()
	{
		sysAssetLoader.RequestInfo	req = appAsset.loader.LoadBuiltin(
			"params/tips_builtin.txt",
			null
			);
		// Yields one frame at a time until the loader finishes, so the caller must run this as a
		// coroutine.
		while( req.isBusy == true ) { yield return null; }

		MiniJSONUtil.ThreadObject	decode = new MiniJSONUtil.ThreadObject();
		string text = req.GetText();
		if( string.IsNullOrEmpty( text ) == false )
		{
			decode.text = text;
			sysThreadManager.Job	job = MiniJSONUtil.DecodeThread( decode );
			if( job != null )
			{
				while( job.isEnd == false ) { yield return null; }
			}
		}
		else
		{
			appDebugMenu.LogError( "ファイルロードに失敗 > " + req.name );
			// On a missing or empty file the coroutine logs the error and then yields forever, so
			// it never completes and m_BuiltinLoaded stays false.
			while( true ) { yield return null; }
		}

		// Without a thread manager the list is sorted inline on the calling thread; either way
		// decode.obj is cast to the list produced by the JSON parse.
		if( sysThreadManager.HasInstance() == true )
		{
			sysThreadManager.Job	job = sysThreadManager.instance.AddJob(
				"tips_decode",
				Thread_DecodeBuiltin,
				decode
				);
		
			if( job != null )
			{
				while( job.isEnd == false ) { yield return null; }

				if( string.IsNullOrEmpty( job.error ) == false )
				{
					appDebugMenu.LogError( "tips builtin param error > " + job.error );
					while( true ) { yield return null; }
				}
			}
		}
		else
		{
			string	error = DecodeBuiltIn( (IList)decode.obj );
			if( string.IsNullOrEmpty( error ) == false )
			{
				appDebugMenu.LogError( "tips builtin param error > " + error );
				while( true ) { yield return null; }
			}
		}
		// The raw text and the request are released only after the arrays are filled.
		decode.text = null;
		if( appPlayerPrefs.GetSafeMode() == true ) System.GC.Collect();
		req.Unload();

		// Set last, so isBuiltinLoaded is true only once the builtin arrays have been assigned.
		m_BuiltinLoaded = true;
		appDebugMenu.Log( "builtin tips param > loaded" );
	}

	public static IEnumerator Load()
	{
		sysAssetLoader.RequestInfo	req = appAsset.loader.LoadPack(
			"pack_tips",
			"tips.txt",
			null
			);
		// Mirrors LoadBuiltin step for step, but reads "tips.txt" from the "pack_tips" pack and
		// sorts with Decode into the multi-wait and game-over arrays.
		while( req.isBusy == true ) { yield return null; }

		MiniJSONUtil.ThreadObject	decode = new MiniJSONUtil.ThreadObject();
		string text = req.GetText();
		if( string.IsNullOrEmpty( text ) == false )
		{
			decode.text = text;
			sysThreadManager.Job	job = MiniJSONUtil.DecodeThread( decode );
			if( job != null )
			{
				while( job.isEnd == false ) { yield return null; }
			}
		}
		else
		{
			appDebugMenu.LogError( "ファイルロードに失敗 > " + req.name );
			while( true ) { yield return null; }
		}

		if( sysThreadManager.HasInstance() == true )
		{
			sysThreadManager.Job	job = sysThreadManager.instance.AddJob(
				"message_decode",
				Thread_Decode,
				decode
				);
		
			if( job != null )
			{
				while( job.isEnd == false ) { yield return null; }

				if( string.IsNullOrEmpty( job.error ) == false )
				{
					appDebugMenu.LogError( "tips param error > " + job.error );
					while( true ) { yield return null; }
				}
			}
		}
		else
		{
			string	error = Decode( (IList)decode.obj );
			if( string.IsNullOrEmpty( error ) == false )
			{
				appDebugMenu.LogError( "tips param error > " + error );
				while( true ) { yield return null; }
			}
		}
		decode.text = null;
		if( appPlayerPrefs.GetSafeMode() == true ) System.GC.Collect();
		req.Unload();

		m_DownloadLoaded = true;
		appDebugMenu.Log( "download tips param > loaded" );
	}

	public static sysJson Encode()
	{
		return null;
	}

	/*
	 *	内蔵
	 */
	private static void Thread_DecodeBuiltin( sysThreadManager.Job job )
	{
		// Runs on the worker job: the parsed list arrives through job.work, and any error string
		// is passed back through job.error for the waiting coroutine to log. A work object of
		// another type returns without setting an error.
		MiniJSONUtil.ThreadObject	transfer = job.work as MiniJSONUtil.ThreadObject;
		if( transfer == null ) return;

		job.error = DecodeBuiltIn( (IList)transfer.obj );

		if( string.IsNullOrEmpty( job.error ) == false )
		{
			return;
		}
	}

	public static string DecodeBuiltIn( IList json )
	{
		// An empty or missing list is reported as an error and leaves the existing arrays
		// untouched.
		if( json == null || json.Count <= 0 )
		{
			return "decode error!";
		}

		List<Data>	first = new List<Data>();
		List<Data>	add = new List<Data>();

		for( int i = 0; i < json.Count; ++i )
		{
			// Each Data's index is the size of the first list at that moment, even for entries
			// sent to the other list; with types FIRST, ADD, FIRST the indices are 0, 1 and 1.
			Data	data = new Data( first.Count, string.Empty );
			data.Decode( (IDictionary)json[i] );
			if( data.GetDispType() == DispType.FIRST_DOWNLOAD )
			{
				first.Add( data );
			}
			else
			if( data.GetDispType() == DispType.ADD_DOWNLOAD )
			{
				add.Add( data );
			}
		}
		// Entries of any other display type are dropped, and both arrays are replaced as a whole,
		// possibly with empty arrays.
		m_FirstDownloadDatas = first.ToArray();
		m_AddDownloadDatas = add.ToArray();
		return null;
	}

	/*
	 *	ダウンロード
	 */
	private static void Thread_Decode( sysThreadManager.Job job )
	{
		MiniJSONUtil.ThreadObject	transfer = job.work as MiniJSONUtil.ThreadObject;
		if( transfer == null ) return;

		job.error = Decode( (IList)transfer.obj );

		if( string.IsNullOrEmpty( job.error ) == false )
		{
			return;
		}
	}

	public static string Decode( IList json )
	{
		if( json == null || json.Count <= 0 )
		{
			return "decode error!";
		}

		List<Data>	multi = new List<Data>();
		List<Data>	gameover = new List<Data>();

		for( int i = 0; i < json.Count; ++i )
		{
			// Indices follow the same rule as in DecodeBuiltIn, counted from the multi-wait list.
			Data	data = new Data( multi.Count, string.Empty );
			data.Decode( (IDictionary)json[i] );
			if( data.GetDispType() == DispType.MULTI_WAIT )
			{
				multi.Add( data );
			}
			else
			if( data.GetDispType() == DispType.GAMEOVER )
			{
				gameover.Add( data );
			}
		}
		m_MultiWaitDatas = multi.ToArray();
		m_GameoverDatas = gameover.ToArray();
		return null;
	}

	public class Data : appParamData
	{
		protected	string						m_MessageId = string.Empty;
		protected	DispType					m_DispType = DispType.MULTI_WAIT;
		protected	string						m_AtlasName = string.Empty;
		protected	string						m_BannerName = string.Empty;
		protected	bool						m_Enable = true;

		public					bool			isEnable			{ get { return m_Enable; } }
		/// <summary>
		/// The first two display types count as builtin; every other value, including ones outside
		/// the enum, counts as download.
		/// </summary>
		public					bool			isBuiltin			{ get { return m_DispType == DispType.ADD_DOWNLOAD || m_DispType == DispType.FIRST_DOWNLOAD; } }
		public					bool			isDownload			{ get { return !isBuiltin; } }

		//====================================================
		public Data( int index, string key ) : base( index, key )
		{
		}

		public DispType GetDispType()
		{
			return m_DispType;
		}
		public string GetAtlasName()
		{
			return m_AtlasName;
		}
		public string GetBannerName()
		{
			return m_BannerName;
		}

		public appMessageParam.MessageSet GetMessageSet( string setName )
		{
			// Builtin tips read from the local message table and download tips from the downloaded
			// one, both under category UI and group "Tips", keyed by the setName passed in.
			if( isBuiltin == true )
			{
				return appLocalMessageParam.GetMessageSet( appLocalMessageParam.Category.UI, "Tips", setName );
			}
			else
			if( isDownload == true )
			{
				return appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Tips", setName );
			}
			return null;
		}

		public string GetTitle()
		{
			appMessageParam.MessageSet messages = GetMessageSet( m_MessageId );
			if( messages != null )
			{
				return messages.GetString( "title" );
			}
			// Without a message set, the entry's id from the base class is returned as the title.
			return GetId();
		}
		public string GetMessage()
		{
			appMessageParam.MessageSet messages = GetMessageSet( m_MessageId );
			if( messages != null )
			{
				return messages.GetString( "message" );
			}
			return string.Empty;
		}

		//====================================================
		/*
		 *	データを出力.
		 */
		public override sysJson Encode()
		{
			return base.Encode();
		}

		/*
		 *	データを入力.
		 */
		public override bool Decode( IDictionary json )
		{
			// Fields are read only when the base decode succeeds; the "type" integer is cast
			// without a range check, so an unknown value matches no list in the loaders.
			if( base.Decode( json ) == false ) return false;

			m_MessageId = MiniJSONUtil.GetSafeString( json, "msg_id" );
			m_DispType = (DispType)MiniJSONUtil.GetSafeInt( json, "type" );
			m_AtlasName = MiniJSONUtil.GetSafeString( json, "atlas" );
			m_BannerName = MiniJSONUtil.GetSafeString( json, "img" );
			m_Enable = MiniJSONUtil.GetSafeBool( json, "enabled" );

			return true;
		}
	}
}
