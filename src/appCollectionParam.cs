/*
 * Holds collection entries loaded from the params/collections asset in a static dictionary keyed
 * by chara ID. Load is a coroutine: it waits for the asset, has MiniJSONUtil parse the text, then
 * runs Decode either as a sysThreadManager job or inline, and sets the loaded flag only after that
 * succeeds. Decode rebuilds the dictionary from the parsed list, and each Data entry links itself
 * to appCharaParam, so character params need to be valid before collections decode for those links
 * and the attribute priority to be filled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 図鑑関連パラメータ.
/// </summary>
public static class appCollectionParam
{
	/// <summary>
	/// 読み込み済み.
	/// </summary>
	static bool m_Loaded = false;

	/// <summary>
	/// データ.
	/// </summary>
	static Dictionary<long, Data> m_Datas = new Dictionary<long, Data>();

	/// <summary>
	/// 読み込み済みか.
	/// </summary>
	public static bool isLoaded
	{
		get
		{
			return m_Loaded;
		}
	}

	/// <summary>
	/// データがあるかどうか.
	/// </summary>
	public static bool isValid
	{
		get
		{
			return m_Datas.Count > 0;
		}
	}

	/// <summary>
	/// データ.
	/// </summary>
	public static Dictionary<long, Data> datas
	{
		get
		{
			return m_Datas;
		}
	}

	/// <summary>
	/// クリア.
	/// </summary>
	public static void Clear()
	{	
		// Resets the loaded flag as well as the data, so isLoaded stays false until the next Load
		// finishes.
		m_Loaded = false;
		
		m_Datas.Clear();

		// セーフモード.
		if( appPlayerPrefs.GetSafeMode() ){ System.GC.Collect(); }
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public static void Initialize()
	{
		m_Loaded = false;

		m_Datas.Clear();

		// セーフモード.
		if( appPlayerPrefs.GetSafeMode() ){ System.GC.Collect(); }
	}

	/// <summary>
	/// ロード.
	/// </summary>
	public static IEnumerator Load()
	{
		sysAssetLoader.RequestInfo request = appAsset.loader.Load( "params/collections" );
		
		while( request.isBusy )
		{
			yield return null;
		}

		MiniJSONUtil.ThreadObject decode = new MiniJSONUtil.ThreadObject();

		decode.text = request.GetText();

		if( !string.IsNullOrEmpty( decode.text ) )
		{
			var job = MiniJSONUtil.DecodeThread( decode );
			
			if( job != null )
			{
				while( !job.isEnd ){ yield return null; }
			}
		}
		else
		{
			appDebugMenu.LogError( "ファイルロードに失敗 > " + request.name );
			// On a missing or empty file the coroutine yields forever, so it never finishes and
			// m_Loaded stays false.
			while( true ){ yield return null; }
		}

		// ジェネリック配列化.
		if( sysThreadManager.HasInstance() )
		{
			var job = sysThreadManager.instance.AddJob(
			"collections param decode",
			Thread_Decode,
			decode
			);
			
			if( job != null )
			{
				// 終わるまで待つ.
				while( !job.isEnd ){ yield return null; }

				if( !string.IsNullOrEmpty( job.error ) )
				{
					appDebugMenu.LogError("collections param param error > " + job.error );
					while( true ){ yield return null; }
				}
			}
		}
		else
		{
			// Without a thread manager instance the same Decode runs inline on the coroutine's
			// thread.
			string error = Decode( (IList)decode.obj );

			if( !string.IsNullOrEmpty( error ) )
			{
				appDebugMenu.LogError("collections param error > " + error );
				while( true ){ yield return null; }
			}
		}

		// Drops the raw JSON text once the entries are built, before the asset request is
		// unloaded.
		decode.text = null;
		
		// セーフモード.
		if( appPlayerPrefs.GetSafeMode() ){ System.GC.Collect(); }

		// 解放.
		request.Unload();

		m_Loaded = true;

		appDebugMenu.Log( "collection param > loaded" );
	}

	/// <summary>
	/// データ数.
	/// </summary>
	public static int GetDataNum()
	{
		if( m_Datas != null ){ return m_Datas.Count; }
		return 0;
	}

	/// <summary>
	/// データ取得.
	/// </summary>
	public static Data GetData( long id )
	{
		Data data = null;
		
		// The key here is the chara ID the entry was stored under, not the record's own id; an
		// unknown key gives null.
		if( m_Datas.TryGetValue( id, out data ) )
		{
			return data;
		}
		
		return null;
	}

	/// <summary>
	/// 全データを配列で取得.
	/// </summary>
	public static Data[] GetDatas()
	{
		// Order follows the dictionary's enumeration, not the no field.
		return m_Datas.Values.ToArray();
	}
	
	/// <summary>
	/// デコード.
	/// </summary>
	static void Thread_Decode( sysThreadManager.Job job )
	{
		MiniJSONUtil.ThreadObject decode = job.work as MiniJSONUtil.ThreadObject;
		if( decode == null ){ return; }
		
		job.error = Decode( (IList)decode.obj );
		
		if( !string.IsNullOrEmpty( job.error ) ){ return; }
	}

	/// <summary>
	/// デコード.
	/// </summary>
	public static string Decode( IList json )
	{
		// A null or empty list counts as an error and leaves existing entries untouched, since the
		// clear comes after this check.
		if( json == null || json.Count == 0 ){ return "collection decode error!"; }

		m_Datas.Clear();
		
		for( int i = 0; i < json.Count; i++ )
		{
			var node = (IDictionary)json[ i ];
			
			if( node == null || node.Count == 0 ){ continue; }

			var key = MiniJSONUtil.GetSafeLong( node, "id" );

			// The index passed to the base is the number of entries stored so far, so skipped
			// records don't use up an index; e.g. if the second record is a duplicate and skipped,
			// the third also gets index 1.
			var data = new Data( m_Datas.Count, key );
			
			if( data.Decode( node ) )
			{
				if( m_Datas.ContainsKey( data.GetCharaId() ) )
				{
					appDebugMenu.LogWarning( "同名のID値を持つ図鑑データが存在します > "+key );
				}
				else
				{
					// Entries are stored under their chara_id, and the duplicate check above tests
					// the same chara_id value.
					m_Datas.Add( data.GetCharaId(), data );
				}
			}
			else
			{
				appDebugMenu.LogWarning( "図鑑データデコードに失敗 > "+key );
				// Stops at the first record that fails to decode; entries added before it stay in
				// the dictionary.
				return "collection decode error!";
			}
		}

		return null;
	}

	/// <summary>
	/// データ.
	/// </summary>
	public class Data : appParamData
	{
		/// <summary>
		/// No.
		/// </summary>
		int m_No = 0;
		
		/// <summary>
		/// キャラID.
		/// </summary>
		long m_CharaId = 0;
		
		/// <summary>
		/// キャラベース情報.
		/// </summary>
		appCharaParam.Data m_CharaData = null;
		
		/// <summary>
		/// 属性優先度.
		/// </summary>
		int m_AttrPri = 0;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public Data( int index, long key ) : base( index, key.ToString() )
		{
		}

		#region 取得系.

		/// <summary>
		/// 図鑑番号.
		/// </summary>
		public int GetNo()
		{
			return m_No;
		}

		/// <summary>
		/// キャラID.
		/// </summary>
		public long GetCharaId()
		{
			return m_CharaId;
		}
		
		/// <summary>
		/// キャラベースデータ.
		/// </summary>
		public appCharaParam.Data GetCharaData()
		{
			return m_CharaData;
		}
		
		/// <summary>
		/// 属性優先度.
		/// </summary>
		public int GetAttrPri()
		{
			return m_AttrPri;
		}

		#endregion

		/// <summary>
		/// デコード.
		/// </summary>
		public override bool Decode( sysJson json )
		{
			if( !base.Decode( json ) )
			{
				return false;
			}

			m_No = json.GetFieldInt( "no" );

			// Same fields as the IDictionary overload, read through sysJson, and it also links the
			// character data afterwards.
			m_CharaId = json.GetFieldLong( "chara_id" );

			_SetupCharaData();
			
			return true;
		}

		/// <summary>
		/// デコード.
		/// </summary>
		public override bool Decode( IDictionary json )
		{
			if( !base.Decode( json ) )
			{
				return false;
			}

			m_No = MiniJSONUtil.GetSafeInt( json, "no" );

			m_CharaId = MiniJSONUtil.GetSafeLong( json, "chara_id" );
			
			_SetupCharaData();
			
			return true;
		}
		
		/// <summary>
		/// データを設定.
		/// </summary>
		void _SetupCharaData()
		{
			// When appCharaParam has no data yet, the link and m_AttrPri are left at null and 0.
			if( !appCharaParam.isValid ){ return; }

			m_CharaData = appCharaParam.GetData( m_CharaId );
			
			if( m_CharaData == null )
			{
				appDebugMenu.LogError( "キャラデータがありません @ collection >> "+m_CharaId );
				return;
			}
			
			// The attribute type is weighted by 100 and the collection number added, e.g. type 2
			// and no 15 give 215, so the value orders by attribute first and then by number as
			// long as no stays below 100.
			m_AttrPri = (int)m_CharaData.GetAttrType()*100+m_No;
		}
	}
}
