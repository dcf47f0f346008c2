/*
 * Manages asset files for a Unity app as a singleton component. It fetches file lists and files
 * over HTTP into persistentDataPath, records each file's md5, write time and version in an
 * encrypted PlayerPrefs cache, and loads asset bundles, encoded .bin files, .pack archives and
 * Resources assets into RequestInfo records. Callers enqueue requests through DownloadList,
 * DownLoad, Load, LoadPack or LoadBuiltin. Update then advances three queues through the WAIT,
 * DOWNLOAD, DOWNLOADED, LOAD, LOADED, COMPLETE and ERROR states; in each state a BEGIN, MAIN and
 * END phase starts a coroutine and waits for it to set END or an error. Finished requests sit in a
 * key-indexed loaded table with a reference count, and Unload moves them into a bundle cache that
 * Load can revive without reading the file again. A static lock set on scene change makes every
 * request report incomplete until OnSceneLoaded clears it.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

[AddComponentMenu("Scripts/System/File/sysResources")]

//============================================================
// リソース管理
//============================================================
public class sysResources : sysMonoSingleton<sysResources>
{
	//============================================================
	// ダウンロードリクエスト
	private List<RequestInfo>	m_DownloadListRequests = new List<RequestInfo>();

	// ダウンロードリクエスト
	private List<RequestInfo>	m_DownloadRequests = new List<RequestInfo>();

	// ロードリクエスト
	private List<RequestInfo>	m_LoadRequests = new List<RequestInfo>();

	// ダウンロードキャッシュ
	private Dictionary<string, DownloadCache>	m_DownloadCache;

	// ロード済みリソース
	private Dictionary<string, RequestInfo>	m_LoadedRequests = new Dictionary<string, RequestInfo>();

	// オブジェクトキャッシュ
	private Dictionary<string, System.Object>		m_ObjectCache = new Dictionary<string, System.Object>();

	// バンドルキャッシュ
	private bool	m_BundleCacheEnable = true;
	/// <summary>
	/// Requests released by Unload, OnSceneChange or a load that was cancelled keep their bundle,
	/// pack header and asset here, keyed by keyName, while m_BundleCacheEnable is set. Load and
	/// LoadPack take them back out through GetBundleCache. OnSceneChange empties this cache with
	/// ClearBundleCache once peak memory passes a fifth of system memory.
	/// </summary>
	private Dictionary<string, RequestInfo>	m_BundleCache = new Dictionary<string, RequestInfo>();

	//============================================================
	// コールバック
	public delegate void PhaseState( RequestInfo req );
	/// <summary>
	/// Invoked when a request finishes. It gets sysError.None after a list or file download or a
	/// load reaching LOADED, or the request's stored error when Load finds an entry that is already
	/// complete or bundle-cached.
	/// </summary>
	public delegate void LoadCallback( RequestInfo req, sysError e );
	/// <summary>
	/// Invoked per pack element with the element's file name once its bytes are in the pack table;
	/// elements flagged cancel are not announced.
	/// </summary>
	public delegate void PackLoadCallback( RequestInfo req, string id );

	//============================================================
	// リクエスト情報
	public class RequestInfo
	{
		/// <summary>
		/// Chosen at creation and read by the queues to pick a path: DOWNLOADLIST requests are
		/// parsed as lists, LOAD_PACK and LOAD_BUILTIN select their own load coroutine and object
		/// accessor, and LOAD_BUILTIN skips the download check in FileCheck.
		/// </summary>
		public enum Type
		{
			NONE,			// なし
			DOWNLOADLIST,	// ダウンロードリスト
			DOWNLOAD,		// ダウンロード
			LOAD,			// ロード
			LOAD_PACK,		// パックロード
			LOAD_BUILTIN,	// ビルトインロード
		}

		/// <summary>
		/// The usual path is WAIT, DOWNLOAD, DOWNLOADED, LOAD, LOADED, COMPLETE. FileCheck jumps
		/// from WAIT straight to LOAD when the local file is current. A coroutine failure lands in
		/// ERROR, with the failing state kept in errorState.
		/// </summary>
		public enum State
		{												// ロード状態
			WAIT		= 0,		// 待機
			CANCEL		= 1,		// キャンセル
			DOWNLOAD	= 2,		// ダウンロード
			DOWNLOADED	= 3,		// ダウンロード完了
			LOAD		= 4,		// ロード
			LOADED		= 5,		// ロード完了
			COMPLETE	= 6,		// 完了
			ERROR		= 7,		// エラー
		};

		/// <summary>
		/// Sub-step within a state. SetState resets it to BEGIN, and the UpdateRequest_* handlers
		/// set MAIN when they start their coroutine. The coroutine sets END on success so the next
		/// handler call can advance the state.
		/// </summary>
		public enum Phase
		{						// 処理状態
			NONE = -1,	// なし
			BEGIN,		// 開始
			MAIN,		// メイン
			END,		// 終了
		};

		/// <summary>
		/// One pending element to read from a pack file. refNum is the owning request's refCount at
		/// the time AddPackLoad queued it, so CancelPackLoad can flag just the elements queued by
		/// one LoadPack call.
		/// </summary>
		public class PackLoad
		{
			public int					refNum;
			public string				fileName;
			public bool					cancel;
			public PackLoadCallback		callback;

			public PackLoad( int _refNum, string _fileName, PackLoadCallback _callback )
			{
				refNum		= _refNum;
				fileName	= _fileName;
				cancel		= false;
				callback	= _callback;
			}
		}

		private Type	type;
		private State	state;
		private Phase	phase;
		/// <summary>
		/// Captured by SetStateError so SetStateRetry knows whether to resume a download or hand
		/// the request back for download again; reset to WAIT after a retry.
		/// </summary>
		public	State	errorState;	// エラー時の状態

		/// <summary>
		/// Download cache entry for keyName, attached by CheckReDownload or SetDownloadCache.
		/// Coroutine_Load and Coroutine_LoadPack read its fileName and ver, so a request must pass
		/// through one of those before it loads.
		/// </summary>
		public DownloadCache			cache;
		/// <summary>
		/// Selects the URL base in GetDownloadListUrl: true uses the bare download URL, false
		/// appends the platform folder.
		/// </summary>
		public bool						unionFile;
		/// <summary>
		/// Kept across OnSceneChange and kept out of the bundle cache. Repeat Load calls on an
		/// existing request can only raise this flag to true.
		/// </summary>
		public bool						dontDestroyOnLoad;
		/// <summary>
		/// When true, the download queue releases the file data right after the callback, and a
		/// list request does not load its entries. When false, the request goes on into the load
		/// queue.
		/// </summary>
		public bool						downloadOnly;
		public sysError					error		= sysError.None;
		public string					keyName		= string.Empty;
		public string					grpName;
		public AssetBundle				assetBundle;
		/// <summary>
		/// Raw downloaded bytes; cleared once a bundle has been created from the file.
		/// </summary>
		public byte[]					bytes;
		public string					text;
		/// <summary>
		/// Number of outstanding Load, LoadPack or LoadBuiltin callers. Unload decrements it, and
		/// the request is released or cancelled only when it reaches zero.
		/// </summary>
		public int						refCount;
		/// <summary>
		/// Multicast delegate: repeat loads of a pending request add their callbacks with +=, and
		/// UpdateLoad invokes it and then clears it when the load finishes.
		/// </summary>
		public LoadCallback				callback;

		/// <summary>
		/// Header and info table of a .pack file, read once by Coroutine_LoadPack. Each PackInfo
		/// keeps its decoded data, so later requests for the same element skip the file read.
		/// </summary>
		public sysFileUtil.PackHeader pack;
		public List<PackLoad>	packLoads;

		/// <summary>
		/// Hides object.GetType(): on a RequestInfo reference, GetType() returns this request Type
		/// enum rather than a System.Type, and the queue code relies on that.
		/// </summary>
		public Type			GetType()		{ return type; }
		public State		GetState()	{ return state; }
		public Phase		GetPhase()	{ return phase; }

		public void SetType( Type t ) { type = t; }
		/// <summary>
		/// Every state change restarts the phase at BEGIN, which lets the UpdateRequest_* handlers
		/// start their coroutine once per state.
		/// </summary>
		public void SetState( State n )
		{
			state = n;
			phase = Phase.BEGIN;
		}

		/// <summary>
		/// errorState records the state held at the moment of failure, so it has to be captured
		/// before the state becomes ERROR.
		/// </summary>
		public void SetStateError()
		{
			errorState = state;
			SetState( State.ERROR );
		}

		public void SetPhase( Phase p ) { phase = p; }

		/// <summary>
		/// Set by Unload when the last reference goes while the request is still busy. The handlers
		/// check it at BEGIN and END and then move the request to CANCEL.
		/// </summary>
		public bool isCancel { get; set; }
		/// <summary>
		/// Marks a request as released. UpdateLoad sends a LOADED request with this flag to the
		/// bundle cache instead of the loaded table.
		/// </summary>
		public bool isUnload { get; set; }
		/// <summary>
		/// Set by Retry. UpdateRequest_Error watches for it in MAIN and calls SetStateRetry at END.
		/// </summary>
		public bool isRetry { get; set; }

		/// <summary>
		/// Cancelling is one Unload, so it drops one reference. A request shared by several callers
		/// keeps running until every reference is gone.
		/// </summary>
		public void Cancel()
		{
			Unload();
		}

		public void Retry()
		{
			isRetry = true;
		}

		// リトライの処理
		public void SetStateRetry()
		{
			// A failed download restarts in DOWNLOAD state in its current queue. A failed load is
			// passed to appResources.instance.DownLoad. Any other failing state is only logged.
			if( errorState == State.DOWNLOAD )
			{
				SetState( State.DOWNLOAD );
			}
			else if( errorState == State.LOAD )
			{
				appResources.instance.DownLoad( this );
			}
			else
			{
				sysDebugMenu.LogError( "エラー発生箇所が不明" );
			}
			
			// Clearing the flag and the error here keeps the restarted state's MAIN phase from
			// seeing the old error and failing again at once.
			isRetry = false;
			error = sysError.None;
			errorState = State.WAIT;
		}

		public bool isError { get { return state == State.ERROR; } }
		public bool isBusy { get { return isComplete == false; } }
		public bool isDownloading { get { return ( state == State.DOWNLOAD || state == State.DOWNLOADED ); } }
		public bool isDownloaded { get { return state == State.DOWNLOADED; } }
		/// <summary>
		/// Reports false for every request while the system lock is held, so callers polling isBusy
		/// keep waiting through a scene change even if their request had finished.
		/// </summary>
		public bool isComplete { get { return sysResources.IsSystemLock() == false && state == State.COMPLETE; } }
		/// <summary>
		/// Matches ".bin" anywhere in the file name, not only as the extension. Coroutine_Download
		/// uses it to decide whether to keep the bundle.
		/// </summary>
		public bool isBinary { get { return ( name.IndexOf( ".bin" ) != -1 ); } }

		public string folder		 { get { return Path.GetDirectoryName( keyName ); } }
		public string	name		 { get { return Path.GetFileName( keyName ); } }
		/// <summary>
		/// Cuts keyName at its first dot anywhere, folders included. For example, "ui/menu.v1.pack"
		/// gives "ui/menu". LoadObject uses the result to build its first Resources folder.
		/// </summary>
		public string	keyNameWithoutExt
		{
			get
			{
				// 名前の最初の「.」が現れる場所で途切れた文字列
				int point = keyName.IndexOf( "." );
				return ( point != -1
						? keyName.Remove( point, ( keyName.Length - point ) )
						: keyName );
			}
		}

		/// <summary>
		/// These forward this request's key to sysResources.Unload, so they act on whatever request
		/// is registered under that key.
		/// </summary>
		public void Unload() { sysResources.instance.Unload( this.keyName, false ); }
		public void Unload( bool allObjects ) { sysResources.instance.Unload( this.keyName, allObjects ); }

		public UnityEngine.Object LoadObject( string objectName, System.Type type, bool cache ) { return sysResources.instance.LoadObject( this, objectName, type, cache ); }
		public PackObject LoadPackObject( string objectName, System.Type type, bool cache ) { return sysResources.instance.LoadPackObject( this, objectName, type, cache ); }

		public void AddPackLoad( int refNum, string[] loadList )
		{
			// An empty list only logs a warning. A null list would throw at Length, which is why
			// LoadPack checks for null before calling.
			if( loadList.Length <= 0 ) appDebugMenu.LogWarning( "リストが0個です。" );

			if( packLoads == null ) packLoads = new List<PackLoad>();
			for( int i = 0; i < loadList.Length; i++ )
			{
				// Elements queued without a callback are still read into the pack table, but no
				// caller is notified.
				packLoads.Add( new PackLoad( refNum, loadList[i], null ) );
			}
		}

		public void AddPackLoad( int refNum, string[] loadList, PackLoadCallback callback )
		{
			if( loadList.Length <= 0 ) appDebugMenu.LogWarning( "リストが0個です。" );

			if( packLoads == null ) packLoads = new List<PackLoad>();
			for( int i = 0; i < loadList.Length; i++ )
			{
				packLoads.Add( new PackLoad( refNum, loadList[i], callback ) );
			}
		}

		/// <summary>
		/// This only sets flags. Coroutine_LoadPack drops flagged elements when it reaches them,
		/// and it also suppresses the callback if the flag is set after the read has started.
		/// </summary>
		public void CancelPackLoad( int refNum )
		{
			if( packLoads != null )
			{
				for( int i = 0; i < packLoads.Count; i++ )
				{
					if( packLoads[i].refNum == refNum )
					{
						packLoads[i].cancel = true;
					}
				}
			}
		}

		/// <summary>
		/// True only when the element is listed in the pack header and Coroutine_LoadPack has
		/// already read and decoded its bytes.
		/// </summary>
		public bool HasPackData( string objectName )
		{
			if( pack != null )
			{
				sysFileUtil.PackInfo info = pack.GetInfo( objectName );
				if( info != null )
				{
					if( info.data != null )
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns null both when the element is unknown and when it is listed but not yet read;
		/// HasPackData tells the two apart.
		/// </summary>
		public byte[] GetPackData( string objectName )
		{
			if( pack != null )
			{
				sysFileUtil.PackInfo info = pack.GetInfo( objectName );
				if( info != null )
				{
					return info.data;
				}
			}
			return null;
		}

		/// <summary>
		/// Type passed to Resources.LoadAsync for builtin loads.
		/// </summary>
		public System.Type	objectType;
		public UnityEngine.Object	assetObject;	// バンドル化していないもの(オブジェクト、ビルトイン)を扱うため
	}

	//============================================================
	// ダウンロードキャッシュ
	public class DownloadCache
	{
		/// <summary>
		/// Last write time of the saved file in Unix milliseconds. A value of 0 marks an entry that
		/// IsDownloadEntry created before the download. CheckReDownload compares this value exactly
		/// with the file's current write time.
		/// </summary>
		public long		timestamp;
		public string	keyName = string.Empty;
		public string	fileName = string.Empty;
		/// <summary>
		/// Server md5 taken from the file list; SetDownloadCache replaces it with the md5 of the
		/// bytes actually received.
		/// </summary>
		public string	md5 = string.Empty;
		public int		ver = 1;
		/// <summary>
		/// Count of times IsDownloadEntry found that the local file's write time or md5 had changed
		/// outside this manager.
		/// </summary>
		public int		illegal;
	}

	//============================================================
	// パックオブジェクト保存用
	public class PackObject
	{
		/// <summary>
		/// One object resolved by LoadPackObject. Exactly one of texture, text or data is set,
		/// depending on the requested type.
		/// </summary>
		public string name;
		public byte[] data;
		public Texture2D texture;
		public string text;
		public PackObject( string _name, byte[] _data )
		{
			name = _name;
			data = _data;
		}
	}

	//============================================================
	//
	public class ThreadLoad_Object
	{
		public string	path;
		public string	md5;
		public byte[]	bytes;
		public string	error;
	}

	//============================================================
	// ロード確認
	public bool isCheckDownloadList
	{
		// True while any list is queued, and also whenever the scene-change lock is held.
		get { return IsSystemLock() || (m_DownloadListRequests.Count > 0); }
	}

	// ロード確認
	public bool isDownloading
	{
		// Covers list and file downloads plus the lock. DownloadCommonLists waits on it until
		// every list and the downloads those lists queue are done.
		get { return IsSystemLock() || (m_DownloadListRequests.Count > 0) || (m_DownloadRequests.Count > 0); }
	}

	// ロード数取得
	public int downloadingNum
	{
		get { return m_DownloadRequests.Count; }
	}

	// ロード確認
	public bool isLoading
	{
		get { return IsSystemLock() || (m_LoadRequests.Count > 0); }
	}

	// ロード数取得
	public int loadingNum
	{
		get { return m_LoadRequests.Count; }
	}

	// ダウンロードキャッシュ
	public Dictionary<string, DownloadCache> downloadCache { get { return m_DownloadCache; } }

	// ダウンロードリクエストリスト取得
	public RequestInfo[] downloadRequests { get { return m_DownloadRequests.ToArray(); } }

	// ロードリクエストリスト取得
	public RequestInfo[] loadRequests { get { return m_LoadRequests.ToArray(); } }

	// ロード済みリソースリスト
	public Dictionary<string, RequestInfo> loadedRequests { get { return m_LoadedRequests; } }

	// オブジェクトキャッシュ
	public Dictionary<string, System.Object> objectCache { get { return m_ObjectCache; } }

	// バンドルキャッシュリスト
	public Dictionary<string, RequestInfo> bundleCache { get { return m_BundleCache; } }

	// メモリ使用量
	private int	m_MemSize;
	/// <summary>
	/// m_MemSize is the managed heap size from GC.GetTotalMemory, sampled each Update.
	/// m_MemSizePeek keeps the largest sample, in bytes, since the last ClearBundleCache.
	/// </summary>
	public  int memSize { get { return m_MemSize; } }

	// メモリ最大使用量
	private int	m_MemSizePeek;
	public  int memSizePeek { get { return m_MemSizePeek; } }

	// ダウンロード一時停止
	private bool	m_DownloadPause;

	// ダウンロードカウント
	private int		m_DownloadCount;
	/// <summary>
	/// Number of entries in the most recently decoded file list; reset to 0 when each list download
	/// starts.
	/// </summary>
	public int		downloadCount { get { return m_DownloadCount; } }

	// プログロスバー
	private float	m_Progress;
	/// <summary>
	/// WWW progress of the current file download, from 0 at start to 1 when done. All downloads
	/// share it, so it reflects only the one in flight.
	/// </summary>
	public  float	progress { get { return m_Progress; } }

	// 暗号化パスワード
	public static string CIPHER_PASS							= "default";
	private static string _DOWNLOAD_PASS = "YOUR_DOWNLOAD_CACHE_PASSWORD";	// 暗号化パスワード
	/// <summary>
	/// Shared key built once when the type initializes. SaveDownloadCache and LoadDownloadCache
	/// both use it, so the stored cache can only be read back with the same pass.
	/// </summary>
	private static readonly sysCipher.SharedKey _DOWNLOAD_CKEY = sysCipher.CreateSharedKey( _DOWNLOAD_PASS );

	/// <summary>
	/// Written into the saved cache. LoadDownloadCache discards a saved cache whose ver differs
	/// from this value, so changing it makes every listed file count as new.
	/// </summary>
	private static string		_DOWNLOAD_VER = "0.0.0";	// ダウンロードバージョン
	/// <summary>
	/// PlayerPrefs key under which the encrypted download cache is stored.
	/// </summary>
	private static string		_DOWNLOAD_KEY = "download_old";
	/// <summary>
	/// The WWW, asynchronous bundle and builtin wait loops add up Time.deltaTime and give up with
	/// RESOURCES_TIMEOUT after 120 seconds of frame time.
	/// </summary>
	private static float		_TIMEOUT_COUNT = 120.0f;	// タイムアウト時間(秒)

	//============================================================
	// ロックチェック
	private static bool		m_SystemLock = false;		// システムロック
	/// <summary>
	/// Static so RequestInfo.isComplete can read it; OnSceneChange sets it and OnSceneLoaded clears
	/// it.
	/// </summary>
	public static bool IsSystemLock()
	{
		return m_SystemLock;
	}

	//============================================================
	// ダウンロードURL
	private static string m_DownloadUrl = "http://downloads.example/download/";

	// ダウンロードURL設定
	public static void SetDownloadUrl( string url )
	{
		// The value is concatenated directly with the platform folder and file names, so a base
		// without a trailing slash would run into the next path segment.
		m_DownloadUrl = url;
	}

	//============================================================
	// 現在使用する言語
	private static int		m_Language = sysLanguage.JAPANESE;
	public static void SetLanguage( SystemLanguage language )
	{
		// Converts Unity's SystemLanguage to the sysLanguage id that GetLanguagePath expects.
		m_Language = sysLanguage.GetId( language );
	}

	public static void SetLanguage( int language )
	{
		m_Language = language;
	}
	public static int GetLanguage()
	{
		return m_Language;
	}

	//============================================================
	// 言語毎のフォルダ名
	public static string GetLanguageFolder()
	{
		return sysLanguage.GetKey( m_Language );
	}

	// 言語毎のファイルパス名取得
	public static string GetLanguagePath( int language, string filePath )
	{
		// Filesフォルダからのパス

		if( language != sysLanguage.NONE )
		{
			// With language key K and "Sound/bgm.unity3d": ext is ".unity3d", the path becomes
			// "Sound/bgm", and the first segment becomes "Sound_K". The parts rejoin as
			// "Sound_K/bgm/", and removing the last slash and adding ext back gives
			// "Sound_K/bgm.unity3d". Only the first segment gets the suffix, so a bare
			// "bgm.unity3d" becomes "bgm_K.unity3d".
			string ext = Path.GetExtension( filePath );
			filePath = filePath.Replace( ext, string.Empty );
			string[] arr = filePath.Split( '/' );
			arr[0] += "_" + sysLanguage.GetKey( language );

			string path = string.Empty;
			for( int i = 0; i < arr.Length; i++ )
			{
				path += arr[i] + "/";
			}

			return path.Substring( 0, ( path.Length - 1 ) ) + ext;
		}
		return filePath;
	}

	// 言語存在チェック
	public static bool HasLanguage()
	{
		// -1 means no language has been set.
		return ( m_Language == -1 ? false : true );
	}

	//============================================================
	// DLリストのURL取得
	public static string GetDownloadListUrl( bool union )
	{
		// Common (union) files live at the base URL; all other files live under the platform
		// folder appended here. GetDownloadUrl uses the same rule.
		string url = m_DownloadUrl;
		if( union == false )
		{
			url += "Platform/android/";
		}

		return url;
	}

	// DLのURL取得
	public static string GetDownloadUrl( bool union )
	{
		return GetDownloadListUrl( union );
	}

	//============================================================
	// ローカルストレージフォルダからのパス
	public static string GetLocalStoragePath( string filePath )
	{
		// Every downloaded file and every cache fileName is relative to persistentDataPath, joined
		// with a forward slash.
		return string.Format( "{0}/{1}", Application.persistentDataPath, filePath );
	}

	// ローカルストレージフォルダ内のパスか判定
	private static bool IsLocalStoragePath( string path )
	{
		// GetFullPath normalises both paths, so ".." segments are resolved before the prefix test.
		// The root gets exactly one trailing separator, so "/data/files/" does not match a sibling
		// such as "/data/filesX/a". The comparison is ordinal and therefore case-sensitive.
		string root = Path.GetFullPath( Application.persistentDataPath ).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;
		string full = Path.GetFullPath( path );
		return full.StartsWith( root, StringComparison.Ordinal );
	}

	// バンドル読み込み用のパス
	public static string GetLocalStorageBundlePath( string name )
	{
		return ( "file://" + GetLocalStoragePath( name ) );
	}

	//============================================================
	// キーを作成する
	public static string GetKeyName( string folder, string name )
	{
		// Plain concatenation, so folder must already end with a separator.
		return ( folder + name );
	}

	//============================================================
	// 簡易セキュリティ

	// セキュリティネームに変換
	public static string ConvertNameToCipherName( string fileName )
	{
		// Only the bare file name is encoded; the directory and extension stay as they are. For
		// example, "ui/ab.unity3d" becomes "ui/FF9E9D.unity3d". Coroutine_Download requests this
		// name from the server and writes it under persistentDataPath.
		string ext = Path.GetExtension( fileName );
		string dir = Path.GetDirectoryName( fileName );
		string name = Path.GetFileNameWithoutExtension( fileName );

		return ( ( string.IsNullOrEmpty( dir ) ? string.Empty : dir + "/" )
		 + ConvertToCecurityName( name ) + ext );
	}

	/// <summary>
	/// Directories are not encoded; the name comes back as given.
	/// </summary>
	public static string ConvertToCecurityDirectoryName( string fileName )
	{
		return fileName;
	}

	// セキュリティ名に変換
	public static string ConvertToCecurityName( string name )
	{
		// Produces one key character followed by each input character XORed with it, all written
		// as two-digit hex. For "ab": xor is 0x61, xorE is 0x62 and xorE2 is 0x61. 0x61-0x62 gives
		// -1, which masks to 0xFF, and OR 0x61 leaves 0xFF. Then 0x61^0xFF gives 0x9E and
		// 0x62^0xFF gives 0x9D, so the result is "FF9E9D". An n-character name gives 2*(n+1) hex
		// digits.
		char[] chts = new char[name.Length + 1];
		char xor = name[0];

		char xorE = ( name.Length > 0 ? name[(name.Length - 1)] : 'a' );
		char xorE2 = ( name.Length > 1 ? name[(name.Length - 2)] : 'b' );
		int xorKey = ( xor - xorE );
		if( xorKey < 0 ) xorKey &= 0xff;
		xorKey |= xorE2;
		xorKey &= 0xff;
		chts[0] = (char)xorKey;

		for( int i = 0; i < name.Length; i++ )
		{
			chts[i + 1] = (char)( name[i] ^ chts[0] );
		}

		string	text = string.Empty;
		for( int i = 0; i < chts.Length; i++ )
		{
			text += string.Format( "{0:X2}", (int)chts[i] );
		}

		return text;
	}

	// オリジナルファイル名に変(拡張子の除外)
	public static string ConvertCipherNameToName( string cipherName )
	{
		// Reverses ConvertNameToCipherName on the bare name. ConvertToOrgName already falls back
		// to its input on failure, so a name that is not hex, such as "menu.unity3d", comes back
		// unchanged.
		string ext = Path.GetExtension( cipherName );
		string dir = Path.GetDirectoryName( cipherName );
		string name = Path.GetFileNameWithoutExtension( cipherName );

		try
		{
			return ( ( string.IsNullOrEmpty( dir ) ? string.Empty : dir + "/" )
			  + ConvertToOrgName( name ) + ext );
		}
		catch
		{
			return ( ( string.IsNullOrEmpty( dir ) ? string.Empty : dir + "/" )
			  + cipherName );
		}
	}

	public static string ConvertToOrgDirectoryName( string cipherName )
	{
		return cipherName;
	}

	// オリジナルファイルの名前に変換
	public static string ConvertToOrgName( string name )
	{
		try
		{
			// For "FF9E9D": the array holds 6/2-1 = 2 characters, xor is 0xFF, and 0x9E and 0x9D
			// XOR 0xFF give "ab". Any parse or index error is swallowed and the name is returned
			// as given; for example, "menu" fails at Convert.ToInt32("me", 16).
			char[] chts = new char[name.Length / 2 - 1];
			char xor = (char)Convert.ToInt32( name.Substring( 0, 2 ), 16 );
			
			int k = 0;
			for( int i = 2; i < name.Length; i += 2 )
			{
				chts[k++] = (char)Convert.ToInt32( name.Substring( i, 2 ), 16 );
			}

			for( int i = 0; i < chts.Length; i++ )
			{
				chts[i] = (char)( chts[i] ^ xor );
			}

			return new String( chts );
		}
		catch
		{
		}
		return name;

	}

	// DLリストをセキュリティネームに変換
	public static string ConvertListNameToCipherListName( string fileName )
	{
		// List names are not encoded: this and ConvertCipherListNameToListName return their input,
		// and IsFileListSecurity reports false.
		return fileName;
	}

	// DLリストをオリジナルファイル名に変(拡張子の除外)
	public static string ConvertCipherListNameToListName( string cipherName )
	{
		return cipherName;
	}

	// FileListがセキュリティされるか判定する
	public static bool IsFileListSecurity()
	{
		return false;
	}


	//============================================================
	// Monobehaviourの標準メソッド

	//------------------------------------------------------------
	public override void OnSceneLoaded(int level)
	{
		// Releases the lock set by OnSceneChange, so isComplete can report true again.
		m_SystemLock = false;
	}

	//------------------------------------------------------------
	// シーン変更時
	public bool OnSceneChange()
	{
		// The lock is set before cancelling and stays set even when this method returns false, so
		// requests keep reporting incomplete until OnSceneLoaded.
		m_SystemLock = true;

		// LoadCancel drops one reference from every queued request and removes the waiting ones.
		// If any queue is still non-empty, the method returns false here and releases nothing.
		if( LoadCancel() ) return false;	// ロード中ならキャンセルして終了

		List<string> removeList = new List<string>();

		m_DownloadListRequests.Clear();
		m_DownloadRequests.Clear();
		m_DownloadPause = false;

		// 変数を解放
		for( int i = 0; i < m_LoadRequests.Count; i++ )
		{
			m_LoadRequests[i].isUnload = true;
			m_LoadRequests[i].pack = null;
			m_LoadRequests[i].assetObject = null;
			if( m_LoadRequests[i].assetBundle != null )
			{
				m_LoadRequests[i].assetBundle.Unload( false );
				m_LoadRequests[i].assetBundle = null;
			}
		}
		m_LoadRequests.Clear();

		// Requests in error and those not flagged dontDestroyOnLoad are collected first and
		// removed afterwards, because a Dictionary cannot be changed while it is being enumerated.
		foreach( KeyValuePair<string, RequestInfo> pair in m_LoadedRequests )
		{
			// リストに加える
			if( pair.Value.isError || ( !pair.Value.dontDestroyOnLoad ) ) removeList.Add( pair.Key );
		}
				
		for( int i = 0; i < removeList.Count; i++ )
		{
			RequestInfo req;
			if( m_LoadedRequests.TryGetValue( removeList[i], out req ) )
			{
				req.isUnload = true;

				// With the bundle cache on, released requests keep their bundle so a Load in the
				// next scene can reuse it. Otherwise their data is dropped and
				// AssetBundle.Unload(false) frees the bundle while leaving objects already loaded
				// from it alive.
				if( m_BundleCacheEnable )
				{
					AddBundleCache( req );
				}
				else
				{
					req.pack = null;
					req.assetObject = null;
					if( req.assetBundle != null )
					{
						req.assetBundle.Unload( false );
						req.assetBundle = null;
					}
				}

				m_LoadedRequests.Remove( removeList[i] );
			}
		}

		// キャッシュも解放
		m_ObjectCache.Clear();

		// Lets Unity free assets that lost their last reference when the object cache and bundles
		// above were released.
		Resources.UnloadUnusedAssets();

		// systemMemorySize is in megabytes and the peak is in bytes, so the peak is converted
		// before comparing. For example, 2048 MB of RAM gives memMax 409, and a 500 MB peak
		// exceeds it and clears the bundle cache.
		int memMax = SystemInfo.systemMemorySize / 5;	// 最大メモリサイズの記録(割合はてきとー)
		int peekMB = (int)( m_MemSizePeek / 1048576.0f );	// MB単位に変換

		// バンドルのキャッシュのクリア
		if( peekMB > memMax )
		{
			ClearBundleCache();
		}

		return true;
	}

	//------------------------------------------------------------
	// リソースを全開放
	public IEnumerator ClearAll()
	{
		// ロード中ならキャンセルして終了
		while( LoadCancel() ) yield return null;

		// Unlike OnSceneChange, ClearAll waits one frame per attempt until LoadCancel finds every
		// queue empty. It then releases every loaded request, dontDestroyOnLoad ones included, and
		// empties the bundle cache. It does not set the system lock.
		m_DownloadListRequests.Clear();
		m_DownloadRequests.Clear();
		m_DownloadPause = false;

		// 変数を解放
		for( int i = 0; i < m_LoadRequests.Count; i++ )
		{
			m_LoadRequests[i].pack = null;
			m_LoadRequests[i].assetObject = null;
			if( m_LoadRequests[i].assetBundle != null )
			{
				m_LoadRequests[i].assetBundle.Unload( false );
				m_LoadRequests[i].assetBundle = null;
			}
		}
		m_LoadRequests.Clear();

		foreach( KeyValuePair<string, RequestInfo> pair in m_LoadedRequests )
		{
			RequestInfo req = pair.Value;
			req.pack = null;
			req.assetObject = null;
			if( req.assetBundle != null )
			{
				req.assetBundle.Unload( false );
				req.assetBundle = null;
			}
		}
		m_LoadedRequests.Clear();

		// キャッシュも解放
		m_ObjectCache.Clear();
		ClearBundleCache();

		Resources.UnloadUnusedAssets();
	}

	//------------------------------------------------------------
	// 初期化
	public override void Initialize()
	{
		// Runs once. DontDestroyOnLoad keeps the manager alive across scenes, and loading the
		// saved cache lets list and load requests see files recorded in earlier runs.
		if( isInitialized ) return;
		base.Initialize();

		DontDestroyOnLoad( this );

		// ダウンロードキャッシュロード
		LoadDownloadCache();
	}

	//------------------------------------------------------------
	// フレーム毎に呼び出す
	protected override void Update()
	{
		// Each frame samples memory and runs FileCheck on waiting loads, then serves one queue:
		// the list queue if it has entries, else the download queue, else the load queue. Any
		// non-empty earlier queue makes the later ones wait, so loads advance only when no list or
		// download is pending.
		base.Update();

		// メモリ使用量
		m_MemSize = (int)System.GC.GetTotalMemory( false );
		m_MemSizePeek = ( ( m_MemSize > m_MemSizePeek ) ? m_MemSize : m_MemSizePeek );

		// フェイルチェック
		FileCheck();

		if( UpdateDownloadList() ) return;
		if( UpdateDownload() ) return;
		if( UpdateLoad() ) return;
	}

	//============================================================
	// フェイルチェック

	// チェック
	public void FileCheck()
	{
		// Handles only WAIT requests in the load queue. Cancelled ones become CANCEL and are
		// removed, and i steps back so the next entry is not skipped. Builtins go straight to
		// LOAD. Others go to DownLoad when CheckReDownload finds no entry, no file or a changed
		// write time, and to LOAD otherwise. A request sent to DownLoad also stays in this queue
		// until the download queue marks it DOWNLOADED.
		for( int i = 0; i < m_LoadRequests.Count; i++ )
		{
			RequestInfo req = m_LoadRequests[i];
			if( req.GetState() == RequestInfo.State.WAIT )
			{
				if( req.isCancel )
				{
					req.SetState( RequestInfo.State.CANCEL );
					m_LoadRequests.RemoveAt( i ); i--;
				}
				else if( req.GetType() == RequestInfo.Type.LOAD_BUILTIN )
				{
					req.SetState( RequestInfo.State.LOAD );
				}
				else if( CheckReDownload( req ) )	// 再ダウンロードの判定
				{
					DownLoad( req );
				}
				else
				{
					req.SetState( RequestInfo.State.LOAD );
				}
			}
		}
	}

	//============================================================
	// ダウンロードリスト
	// リクエスト処理.  trueで処理を中断して次のフレームに持ち越し.
	private bool UpdateDownloadList()
	{
		// Only the head request is processed. The do/while runs the switch again while a handler
		// returns true, so one frame can take a request from DOWNLOAD/END through DOWNLOADED to
		// COMPLETE. Returning true whenever the queue is non-empty keeps Update from reaching the
		// later queues this frame.
		if( m_DownloadListRequests.Count == 0 ) return false;

		RequestInfo req = m_DownloadListRequests[0];
		// A null entry is dropped and costs one frame.
		if( req == null )
		{
			m_DownloadListRequests.RemoveAt( 0 );
			return true;
		}

		bool	hold;
		do
		{
			hold = false;

			switch( req.GetState() )
			{
			case RequestInfo.State.CANCEL:
				m_DownloadListRequests.Remove( req );
				break;

			case RequestInfo.State.DOWNLOAD:
				hold = UpdateRequest_DownloadList( req );
				break;

			case RequestInfo.State.DOWNLOADED:
				// List requests end at COMPLETE here and never enter the loaded table; their
				// callback receives sysError.None.
				req.SetState( RequestInfo.State.COMPLETE );
				if( req.callback != null ) req.callback( req, sysError.None );
				m_DownloadListRequests.Remove( req );
				break;
				
			// A request in ERROR stays at the head and holds back the whole queue until Retry or a
			// cancel moves it on.
			case RequestInfo.State.ERROR:
				hold = UpdateRequest_Error( req );
				break;
			}
		}
		while( hold );

		return true;
	}

	//============================================================
	// ダウンロード
	private bool UpdateDownload()
	{
		if( m_DownloadRequests.Count == 0 ) return false;

		// OnDownloading lets a derived class hold all file downloads. Like the pause flag, it
		// still reports the queue as busy, which also blocks the load queue.
		if( OnDownloading() == false ) return true;	// ダウンロードOFFなら処理しない

		if( m_DownloadPause ) return true;	// 一時停止中かのチェック

		RequestInfo req = m_DownloadRequests[0];
		if( req == null )
		{
			m_DownloadRequests.RemoveAt( 0 );
			return true;
		}

		bool	hold;
		do
		{
			hold = false;

			switch( req.GetState() )
			{
			case RequestInfo.State.CANCEL:
				m_DownloadRequests.Remove( req );
				break;

			case RequestInfo.State.DOWNLOAD:
				// Builtin requests have nothing to fetch, so they are switched to LOAD and left to
				// the load queue.
				if( req.GetType() == RequestInfo.Type.LOAD_BUILTIN )
				{
					req.SetState( RequestInfo.State.LOAD );
					m_DownloadRequests.Remove( req );
				}
				else
				{
					hold = UpdateRequest_Download( req );
				}
				break;

			case RequestInfo.State.DOWNLOADED:
				// Download-only requests drop their bytes and bundle right after the callback.
				// Requests from DownLoadAndLoad or FileCheck keep them, and UpdateLoad picks them
				// up in DOWNLOADED state. The same callback then runs again when the load
				// finishes.
				if( req.callback != null ) req.callback( req, sysError.None );
				m_DownloadRequests.Remove( req );
				if( req.downloadOnly ) Delete( req, false );	// ダウンロードのみの場合は開放する
				break;

			case RequestInfo.State.ERROR:
				hold = UpdateRequest_Error( req );
				break;
			}
		}
		while( hold );

		return true;
	}

	//============================================================
	// ロード
	private bool UpdateLoad()
	{
		if ( m_LoadRequests.Count == 0 ) return false;

		RequestInfo req = m_LoadRequests[0];
		if( req == null )
		{
			m_LoadRequests.RemoveAt( 0 );
			return true;
		}

		bool	hold;
		do
		{
			hold = false;

			switch( req.GetState() )
			{
				case RequestInfo.State.CANCEL:
					// A cancelled load releases its data here and is dropped from the queue.
					Delete( req, false );
					m_LoadRequests.Remove( req );
					break;

				case RequestInfo.State.DOWNLOADED:
					// A file fetched for this request resumes here. hold makes the LOAD handler
					// start within the same frame.
					req.SetState( RequestInfo.State.LOAD );
					hold = true;
					break;

				case RequestInfo.State.LOAD:
					hold = UpdateRequest_Load( req );
					break;

				case RequestInfo.State.LOADED:
					// Any pack elements still listed are announced to their callbacks and the list
					// is cleared, so the next LoadPack starts with an empty list.
					if( req.GetType() == RequestInfo.Type.LOAD_PACK )
					{
						if( req.packLoads != null && req.packLoads.Count > 0 )
						{
							foreach( RequestInfo.PackLoad load in req.packLoads )
							{
								if( load.callback != null )
								{
									load.callback( req, load.fileName );
								}
							}
							req.packLoads.Clear();
						}
					}

					// The request is removed from the queue before becoming COMPLETE. The pass
					// through the COMPLETE handler that hold triggers then only logs.
					m_LoadRequests.Remove( req );
					req.SetState( RequestInfo.State.COMPLETE );
					hold = true;

					// If every caller unloaded or cancelled while the load ran, the result goes to
					// the bundle cache or is deleted, and the callback is not invoked.
					if( req.isUnload || req.isCancel )
					{
						if( m_BundleCacheEnable )
						{
							AddBundleCache( req );
						}
						else
						{
							Delete( req, false );
						}
					}
					else
					{
						if( m_LoadedRequests.ContainsKey( req.keyName ) == false ) m_LoadedRequests.Add( req.keyName, req );
						if( req.callback != null )
						{
							req.callback( req, sysError.None );
							// Cleared so that callers already notified are not called again if
							// more callbacks are later added to this request.
							req.callback = null;	// 干渉しないように nullに
						}
					}
					break;

				case RequestInfo.State.COMPLETE:
					hold = UpdateRequest_Complete( req );
					break;

				case RequestInfo.State.ERROR:
					hold = UpdateRequest_Error( req );
					break;
			}
		}
		while( hold );

		return true;
	}

	//============================================================
	// 非同期処理でのバックグラウンドの更新
	protected virtual bool UpdateRequest_DownloadList( RequestInfo req )
	{
		// Shared shape of the UpdateRequest_* handlers. BEGIN calls the Begin hook, starts the
		// coroutine and sets MAIN. MAIN polls req.error each frame and otherwise calls the Main
		// hook. END, set by the coroutine, advances the state and returns true so the caller
		// re-runs its switch this frame. A cancel at BEGIN skips the coroutine, and a cancel seen
		// at END replaces the finished state.
		switch( req.GetPhase() )
		{
			case RequestInfo.Phase.BEGIN:
				if( req.isCancel )
				{
					req.SetState( RequestInfo.State.CANCEL );
				}
				else
				{
					OnDownloadList_Begin( req );
					req.SetPhase( RequestInfo.Phase.MAIN );
					StartCoroutine( Coroutine_DownloadList( req ) );
				}
				break;

			case RequestInfo.Phase.MAIN:
				// Coroutines store failures in req.error without changing state. This is where a
				// failure becomes ERROR, with the current state saved in errorState.
				if( req.error.isError )
				{
					req.SetStateError();
					OnDownloadList_End( req );
				}
				else
				{
					OnDownloadList_Main( req );
				}
				break;

			case RequestInfo.Phase.END:
				req.SetState( RequestInfo.State.DOWNLOADED );
				OnDownloadList_End( req );
				if( req.isCancel ) req.SetState( RequestInfo.State.CANCEL );
				return true;
		}
		return false;
	}

	//
	protected virtual bool UpdateRequest_Download( RequestInfo req )
	{
		switch( req.GetPhase() )
		{
			case RequestInfo.Phase.BEGIN:
				if( req.isCancel )
				{
					req.SetState( RequestInfo.State.CANCEL );
				}
				else
				{
					OnDownload_Begin( req );
					req.SetPhase( RequestInfo.Phase.MAIN );
					StartCoroutine( Coroutine_Download( req ) );
				}
				break;

			case RequestInfo.Phase.MAIN:
				if( req.error.isError )
				{
					req.SetStateError();
					OnDownload_End( req );
				}
				else
				{
					OnDownload_Main( req );
				}
				break;

			case RequestInfo.Phase.END:
				req.SetState( RequestInfo.State.DOWNLOADED );
				OnDownload_End( req );
				if( req.isCancel ) req.SetState( RequestInfo.State.CANCEL );
				return true;
		}
		return false;
	}

	//
	protected virtual bool UpdateRequest_Load( RequestInfo req )
	{
		switch( req.GetPhase() )
		{
			case RequestInfo.Phase.BEGIN:
				if( req.isCancel )
				{
					req.SetState( RequestInfo.State.CANCEL );
				}
				else
				{
					OnLoad_Begin( req );
					req.SetPhase( RequestInfo.Phase.MAIN );
					// The request Type picks the coroutine: Resources for builtins, the pack
					// reader for .pack files, and bundle or .bin loading for everything else.
					if( req.GetType() == RequestInfo.Type.LOAD_BUILTIN )
					{
						StartCoroutine( Coroutine_LoadBuiltin( req ) );
					}
					else if( req.GetType() == RequestInfo.Type.LOAD_PACK )
					{
						StartCoroutine( Coroutine_LoadPack( req ) );
					}
					else
					{
						StartCoroutine( Coroutine_Load( req ) );
					}
				}
				break;

			case RequestInfo.Phase.MAIN:
				if( req.error.isError )
				{
					req.SetStateError();
					OnLoad_End( req );
				}
				else
				{
					OnLoad_Main( req );
				}
				break;

			case RequestInfo.Phase.END:
				// Returning true lets UpdateLoad handle LOADED within the same frame.
				req.SetState( RequestInfo.State.LOADED );
				OnLoad_End( req );
				if( req.isCancel ) req.SetState( RequestInfo.State.CANCEL );
				return true;
		}
		return false;
	}

	//
	protected virtual bool UpdateRequest_Complete( RequestInfo req )
	{
		// By the time this runs, UpdateLoad has already removed the request from the queue, so
		// COMPLETE only produces this log line.
		switch( req.GetPhase() )
		{
			case RequestInfo.Phase.BEGIN:
				sysDebugMenu.Log( "load complete > " + req.keyName );
				req.SetPhase( RequestInfo.Phase.MAIN );
				break;

			case RequestInfo.Phase.MAIN:
				// ロード完了.
				break;

			case RequestInfo.Phase.END: break;
		}
		return false;
	}

	//
	protected virtual bool UpdateRequest_Error( RequestInfo req )
	{
		// BEGIN prints the error once. MAIN calls OnError_Main every frame until Retry or a cancel
		// sets a flag, and END then applies it. A request that is neither retried nor cancelled
		// keeps the head of its queue.
		switch( req.GetPhase() )
		{
			case RequestInfo.Phase.BEGIN:
				if( req.isCancel )
				{
					req.SetState( RequestInfo.State.CANCEL );
				}
				else
				{
					OnError_Begin( req );
					req.error.Print();	//エラーを吐く
					req.SetPhase( RequestInfo.Phase.MAIN );
				}
				break;

			case RequestInfo.Phase.MAIN:
				if( req.isCancel || req.isRetry )
				{
					req.SetPhase( RequestInfo.Phase.END );
				}
				else
				{
					OnError_Main( req );
				}
				break;

			case RequestInfo.Phase.END:
				OnError_End( req );
				if( req.isCancel ) req.SetState( RequestInfo.State.CANCEL );
				// If both flags are set, the cancel is applied first and SetStateRetry then
				// replaces it with the retried state.
				if( req.isRetry ) req.SetStateRetry();
				break;
		}

		return false;
	}

	//============================================================
	// ダウンロードリストする処理
	// ファイルリストの取得後　条件を元にDLを行う
	private IEnumerator Coroutine_DownloadList( RequestInfo req )
	{
		// Fetches the list JSON at the list URL plus keyName. On timeout the loop breaks without
		// either WWW branch running, so the phase stays MAIN and the handler sees
		// RESOURCES_TIMEOUT on the next frame. A WWW error becomes NETWORK_FAILED, with the URL in
		// subText.
		m_DownloadCount = 0;

		string	urlHead		= GetDownloadListUrl( req.unionFile );	// ダウンロードURL
		string	fileName	= req.keyName;							// ファイル名
		float	time		= 0f;

		using( WWW www = new WWW( urlHead + fileName ) )
		{
			// ダウンロード中
			while( www.error == null && www.isDone == false )
			{
				time += Time.deltaTime;
				if( time >= _TIMEOUT_COUNT )
				{
					req.error = sysError.Code.RESOURCES_TIMEOUT;
					break;
				}

				yield return null;
			}

			// ダウンロード失敗
			if( www.error != null )
			{
				req.error = sysError.Code.NETWORK_FAILED;
				req.error.subText = urlHead + fileName + "\n" + www.error;
			}
			else if( www.isDone )
			{
				// The body is decoded, which queues the entry downloads and loads, before END is
				// set. The list's own callback therefore runs only after every entry has been
				// queued.
				req.text = www.text;// ダウンロード情報を記録

				// デコード
				yield return StartCoroutine( Coroutine_DownloadListDecode( req ) );

				req.SetPhase( RequestInfo.Phase.END );	// ロード完了
			}
		}
	}

	//============================================================
	// ダウンロードリストをデコードする
	private IEnumerator Coroutine_DownloadListDecode( RequestInfo req )
	{
		// ファイルリストをリストに戻す.
		// LoadのJsonはWWWからのデータがUTF8なのでEncodingを指定しない
		if( string.IsNullOrEmpty( req.text ) == false )
		{
			// Expects an object with a "list" field whose entries carry name, grp, update and md5.
			// An entry is queued for download when IsDownloadEntry finds the local copy missing or
			// stale. Otherwise, for lists that are not download-only, it is queued with Load.
			sysJson json = new sysJson( req.text );
			if( json != null )
			{
				sysJson list = json.GetField( "list" );
				if( list != null && list.count > 0 )
				{
					m_DownloadCount = list.count;

					float elapsedTime = Time.realtimeSinceStartup;
					foreach( KeyValuePair<string, sysJson> pair in list.dict )
					{
						// 1フレーム待つかどうか判定
						if( Time.realtimeSinceStartup > ( elapsedTime + 0.0166666675f ) )
						{
							// Yields when more than one 60 Hz frame (about 16.7 ms) of real time
							// has passed since the last yield, which spreads a large list over
							// several frames.
							yield return null;
							elapsedTime = Time.realtimeSinceStartup;
						}

						sysJson	obj = pair.Value;
						if( obj != null && obj.isNull == false )
						{
							string name		= obj.GetFieldString( "name" );
							string grpName	= obj.GetFieldString( "grp" );
							long   update	= obj.GetFieldLong( "update" );
							string md5		= obj.GetFieldString( "md5" );

							if( string.IsNullOrEmpty( name ) == false )
							{
								// An entry is skipped only when both the entry and the request
								// name a group and the two differ. An entry or request without a
								// group matches everything.
								if( string.IsNullOrEmpty( grpName ) == false &&
									string.IsNullOrEmpty( req.grpName ) == false &&
									grpName != req.grpName ) continue;	// 指定グループと異なるものは無視する

								if( IsDownloadEntry( name, update, md5 ) )
								{
									if( req.downloadOnly )
									{
										// Entry names are passed on as listed; DownLoad and
										// DownLoadAndLoad turn them into key names with
										// ConvertCipherNameToName.
										DownLoad( req.unionFile, name, req.callback );
									}
									else
									{
										// ロードまで行う
										DownLoadAndLoad( req.unionFile, name, req.callback );
									}
								}
								else
								{
									// ロードまで行う
									if( req.downloadOnly == false ) Load( sysLanguage.NONE, req.unionFile, name, req.callback, false );
								}
							}
						}
					}
				}
			}
		}

		// Persists the cache entries that IsDownloadEntry added or refreshed while this list was
		// checked.
		SaveDownloadCache();
	}

	//============================================================
	// DownloadCommonListを複数ダウンロードする
	public IEnumerator DownloadCommonLists( int language, string[,] listName )
	{
		// ロードしているアーカイブを解放して安全に進める
		yield return StartCoroutine( ClearAll() );

		// Row i holds the list name in column 0 and its group in column 1. All lists are queued
		// first, and the coroutine ends once no list or download is left.
		for( int i = 0; i < listName.GetLength( 0 ); i++ )
		{
			DownloadCommonList( language, listName[i,0], listName[i,1], null );
		}

		while( isDownloading )
		{
			yield return null;
		}
	}

	//============================================================
	// DownloadCommonListを複数ダウンロードする
	public IEnumerator DownloadCommonLists( int language, string[] listName )
	{
		// ロードしているアーカイブを解放して安全に進める
		yield return StartCoroutine( ClearAll() );

		for( int i = 0; i < listName.Length; i++ )
		{
			DownloadCommonList( language, listName[i], null, null );
		}

		while( isDownloading )
		{
			yield return null;
		}
	}

	//============================================================
	// ダウンロードリストのダウンロードを行う
	// AndLoadがつくものはダウンロード終了後、自動でLoadも行ってくれる
	// ダウンロードだけを行いロードは自分で行いたい場合はAndLoad無しのを使う
	public RequestInfo DownloadList( int language, bool union, string listName, string grpName, LoadCallback callback )
	{
		RequestInfo req = new RequestInfo();

		// A ".list" name is requested as ".json" (for example, "common.list" becomes
		// "common.json"), and GetLanguagePath then adds the language suffix.
		listName = listName.Replace( ".list", ".json" );
		string path = GetLanguagePath( language, listName );	// visual のみパスにフォルダを含める
		req.SetType( RequestInfo.Type.DOWNLOADLIST );
		req.SetState( RequestInfo.State.DOWNLOAD );
		req.unionFile = union;
		req.dontDestroyOnLoad = false;
		// This flag is passed on to the list's entries, so they are downloaded but not loaded.
		req.downloadOnly = true;
		req.keyName = path;
		req.grpName = grpName;
		req.refCount = 1;
		// The same callback is also given to every entry request created from this list, so it
		// runs once per file as well as once for the list.
		req.callback += callback;
		m_DownloadListRequests.Add( req );
		return req;
	}

	public RequestInfo DownloadList( int language, string listName, string grpName, LoadCallback callback )
	{
		return DownloadList( language, false, listName, grpName, callback );
	}

	public RequestInfo DownloadList( string listName, string grpName, LoadCallback callback )
	{
		return DownloadList( sysLanguage.NONE, false, listName, grpName, callback );
	}

	public RequestInfo DownloadList( int language, string listName, LoadCallback callback )
	{
		return DownloadList( language, false, listName, null, callback );
	}

	public RequestInfo DownloadList( string listName, LoadCallback callback )
	{
		return DownloadList( sysLanguage.NONE, false, listName, null, callback );
	}

	public RequestInfo DownloadCommonList( int language, string listName, string grpName, LoadCallback callback )
	{
		return DownloadList( language, true, listName, grpName, callback );
	}

	public RequestInfo DownloadCommonList( string listName, string grpName, LoadCallback callback )
	{
		return DownloadList( sysLanguage.NONE, true, listName, grpName, callback );
	}

	public RequestInfo DownloadCommonList( int language, string listName, LoadCallback callback )
	{
		return DownloadList( language, true, listName, null, callback );
	}

	public RequestInfo DownloadCommonList( string listName, LoadCallback callback )
	{
		return DownloadList( sysLanguage.NONE, true, listName, null, callback );
	}

	public RequestInfo DownloadListAndLoad( bool union, string listName, LoadCallback callback )
	{
		// Unlike DownloadList, the name is used as given, with no .json rename or language suffix.
		// Entries are loaded after their download, or loaded directly when already current.
		RequestInfo req = new RequestInfo();

		req.SetType( RequestInfo.Type.DOWNLOADLIST );
		req.SetState( RequestInfo.State.DOWNLOAD );
		req.unionFile = union;
		req.dontDestroyOnLoad = false;
		req.downloadOnly = false;
		req.keyName = listName;
		req.refCount = 1;
		req.callback += callback;
		m_DownloadListRequests.Add( req );
		return req;
	}

	public RequestInfo DownloadListAndLoad( string listName, LoadCallback callback )
	{
		return DownloadListAndLoad( false, listName, callback );
	}

	public RequestInfo DownloadCommonListAndLoad( string listName, LoadCallback callback )
	{
		return DownloadListAndLoad( true, listName, callback );
	}

	//============================================================
	// ダウンロードする処理
	private IEnumerator Coroutine_Download( RequestInfo req )
	{
		// The encoded file name is what gets requested, so keyName has to survive the round trip
		// through ConvertNameToCipherName and ConvertCipherNameToName.
		string	urlHead		= GetDownloadUrl( req.unionFile );			// ダウンロードURL
		string	fileName	= ConvertNameToCipherName( req.keyName );	// ファイル名
		float	time		= 0f;

		m_Progress = 0f;
		using( WWW www = new WWW( urlHead + fileName ) )
		{
			// ダウンロード中
			while( www.error == null && www.isDone == false )
			{
				time += Time.deltaTime;
				if( time >= _TIMEOUT_COUNT )
				{
					req.error = sysError.Code.RESOURCES_TIMEOUT;
					break;
				}

				m_Progress = www.progress;
				yield return null;
			}

			// ダウンロード失敗
			if( www.error != null ) 
			{
				req.error = sysError.Code.NETWORK_FAILED;
				req.error.subText = urlHead + fileName + "\n" + www.error;
			}
			else if( www.isDone )
			{
				// ダウンロード情報を記録
				m_Progress = 1f;

				// The output path must resolve inside persistentDataPath before anything is
				// written. A name that climbs out with ".." ends the coroutine with
				// RESOURCES_INVALIDLOAD and leaves the phase at MAIN.
				string outputPath = GetLocalStoragePath( fileName );
				sysDebugMenu.Log( "output -> " + fileName + " > " + outputPath );

				// 保存先がローカルストレージ内か確認
				if( IsLocalStoragePath( outputPath ) == false )
				{
					req.error = sysError.Code.RESOURCES_INVALIDLOAD;
					req.error.subText = "invalid output path \n " + outputPath;
					yield break;
				}
				req.bytes = www.bytes;
				// Files whose name contains .bin are not opened as bundles; for all others the WWW
				// assetBundle is kept on the request. In both cases the raw bytes are also written
				// to disk below.
				if( req.isBinary == false )
				{
					req.assetBundle = www.assetBundle;
				}
				else
				{
					// バイナリはバンドルを保持しない
					req.assetBundle = null;
				}

				//================================
				// ファイルに保存
				string directory = Path.GetDirectoryName( outputPath );
				if( Directory.Exists( directory ) == false )
				{
					Directory.CreateDirectory( directory );
				}
				// Later loads read this disk copy, and the write time read right after is the
				// value CheckReDownload compares against.
				File.WriteAllBytes( outputPath, www.bytes );

				// md5の読み込み
				string md5 = sysHelper.CalcMd5( req.bytes );

				// ファイルの保存日付
				long timestamp = sysTimerManager.GetUnixMilliSec( File.GetLastWriteTime( outputPath ) );

				// キャッシュの更新
				SetDownloadCache( req, timestamp, md5 );
				// The cache is saved after each file, not once per list.
				SaveDownloadCache();

				req.SetPhase( RequestInfo.Phase.END );	// ロード完了
			}
		}
	}

	//============================================================
	// ダウンロードエントリ
	private bool IsDownloadEntry( string fileName, long update, string md5 )
	{
		// Checks run in order: no local file; no cache entry; server md5 differs from the cached
		// md5; server update time is newer than the cached timestamp; local write time differs
		// from the cached timestamp; local md5 differs from the server md5. The first hit
		// re-registers the entry with timestamp 0, raising ver if it existed, and returns true.
		// Only when all checks pass is the file current.
		string	filePath	= GetLocalStoragePath( fileName );				// ファイルパス
		string	keyName		= ConvertCipherNameToName( fileName );			// キー名

		sysDebugMenu.Log( "check file > " + filePath );
		if( File.Exists( filePath ) == false )						// ファイルの存在チェック
		{
			sysDebugMenu.Log( "download ( file not found ) > " + keyName );
			AddDownloadCache( fileName, keyName, 0, md5, false );
			return true;
		}

		DownloadCache cache = FindDownloadCache( keyName );
		if( cache == null )											// キャッシュの存在チェック
		{
			sysDebugMenu.Log( "download ( download cache not found ) > " + keyName );
			AddDownloadCache( fileName, keyName, 0, md5, false );
			return true;
		}

		// キャッシュの照合
		if( cache.md5 != md5 )
		{
			sysDebugMenu.Log( "download ( discrepancy server md5 ) > " + keyName );
			AddDownloadCache( fileName, keyName, 0, md5, false );
			return true;
		}

		if( cache.timestamp < update )
		{
			sysDebugMenu.Log( "download ( server file update ) > " + keyName );
			AddDownloadCache( fileName, keyName, 0, md5, false );
			return true;
		}

		// ファイルの保存日付
		long timestamp = sysTimerManager.GetUnixMilliSec( File.GetLastWriteTime( filePath ) );
		if( cache.timestamp != timestamp )
		{
			sysDebugMenu.Log( "download ( local file illegal update ) > " + keyName );
			// The last two checks catch a file changed outside this manager, so they also raise
			// the entry's illegal count.
			AddDownloadCache( fileName, keyName, 0, md5, true );
			return true;
		}

		// md5の読み込み
		FileStream file = File.OpenRead( filePath );
		byte[] bytes = new byte[file.Length];
		file.Read( bytes, 0, (int)file.Length );
		file.Close();
		string localMd5 = sysHelper.CalcMd5( bytes );

		sysDebugMenu.Log( "check md5 > local:" + localMd5 + " != server:" + md5 + " ?" );
		if( localMd5 != md5 )
		{
			sysDebugMenu.Log( "download ( discrepancy local md5 ) > " + keyName );
			AddDownloadCache( fileName, keyName, 0, md5, true );
			return true;
		}

		return false;
	}

	//============================================================
	// 再ダウンロードするかチェック
	private bool CheckReDownload( RequestInfo req )
	{
		// Lighter than IsDownloadEntry: no hashing, only the cache entry, the encoded file's
		// existence and an exact write-time match. It also attaches the entry to the request for
		// the load coroutines. When no entry exists, the download path supplies one through
		// SetDownloadCache.
		string	filePath	= GetLocalStoragePath( ConvertNameToCipherName( req.keyName ) );	// ファイルのパス
		string	keyName		= req.keyName;													// キー名

		DownloadCache cache = FindDownloadCache( keyName );
		if( cache == null )										// キャッシュの存在チェック
		{
			sysDebugMenu.Log( "re download ( download cache not found ) > " + keyName );
			return true;
		}

		req.cache = cache;

		if( File.Exists( filePath ) == false )					// ファイルの存在チェック
		{
			sysDebugMenu.Log( "re download ( file not found ) > " + keyName );
			return true;
		}

		// ファイルの保存日付
		long timestamp = sysTimerManager.GetUnixMilliSec( File.GetLastWriteTime( filePath ) );
		if( cache.timestamp != timestamp )
		{
			sysDebugMenu.Log( "re download ( local file illegal update ) > " + keyName );
			return true;
		}

		return false;
	}

	//============================================================
	// 検索
	public DownloadCache FindDownloadCache( string keyName )
	{
		// Null before LoadDownloadCache has run and for unknown keys; entries are keyed by the
		// decoded key name.
		if( m_DownloadCache == null ) return null;

		if( m_DownloadCache.ContainsKey( keyName ) )
		{
			return m_DownloadCache[keyName];
		}
		return null;
	}

	// 追加
	private void AddDownloadCache( string fileName, string keyName, long timestamp, string md5, bool illegal )
	{
		// A new entry starts at ver 1 and illegal 0, and the illegal argument is ignored for it.
		// An existing entry is overwritten in place, with ver raised and illegal raised only when
		// flagged. For example, a file found stale twice goes from ver 1 to 2 to 3.
		if( m_DownloadCache == null ) m_DownloadCache = new Dictionary<string, DownloadCache>();

		DownloadCache cache = null;
		if( m_DownloadCache.ContainsKey( keyName ) )
		{
			cache = m_DownloadCache[keyName];
		}

		if( cache == null )
		{
			cache = new DownloadCache();
			cache.timestamp = timestamp;
			cache.keyName = keyName;
			cache.fileName = fileName;
			cache.md5 = md5;
			cache.ver = 1;
			cache.illegal = 0;

			m_DownloadCache[keyName] = cache;
		}
		else
		{
			cache.timestamp = timestamp;
			cache.keyName = keyName;
			cache.fileName = fileName;
			cache.md5 = md5;
			cache.ver++;
			cache.illegal = ( illegal ? cache.illegal + 1 : cache.illegal );
		}
	}

	// 更新
	public void SetDownloadCache( RequestInfo req, long timestamp, string md5 )
	{
		// Called after a successful download with the real write time and the md5 of the received
		// bytes; ver keeps the value IsDownloadEntry set. Downloads that never passed through a
		// list, such as FileCheck re-downloads, get their entry created here.
		DownloadCache cache = FindDownloadCache( req.keyName );
		if( cache != null )
		{
			cache.timestamp = timestamp;
			cache.md5 = md5;
		}
		else
		{
			AddDownloadCache( ConvertNameToCipherName( req.keyName ), req.keyName, timestamp, md5, false );
		}
		// Read back so req.cache refers to the stored entry in both branches.
		req.cache = FindDownloadCache( req.keyName );
	}

	// ダウンロードキャッシュの削除
	public void RemoveDownloadCache( string keyName )
	{
		// Unknown keys and a cache that does not exist yet are ignored.
		if( m_DownloadCache == null ) return;
		if( m_DownloadCache.ContainsKey( keyName ) )
		{
			m_DownloadCache.Remove( keyName );
		}
	}

	// ダウンロードキャッシュを保存する
	public void SaveDownloadCache()
	{
		// Writes {"ver":..., "array":[{timestamp,key,file,md5,ver,illegal},...]}, encrypted with
		// _DOWNLOAD_CKEY, into PlayerPrefs and then flushes PlayerPrefs to disk. It needs
		// m_DownloadCache to exist, which LoadDownloadCache in Initialize provides.
		sysJson	json	= new sysJson( sysJson.Type.OBJECT );
		sysJson	array	= new sysJson( sysJson.Type.ARRAY );
		foreach( KeyValuePair<string, DownloadCache> pair in m_DownloadCache )
		{
			sysJson	cache = new sysJson( sysJson.Type.OBJECT );
			cache.AddField( "timestamp",	pair.Value.timestamp );
			cache.AddField( "key",			pair.Value.keyName );
			cache.AddField( "file",			pair.Value.fileName );
			cache.AddField( "md5",			pair.Value.md5 );
			cache.AddField( "ver",			pair.Value.ver );
			cache.AddField( "illegal",		pair.Value.illegal );
			array.Add( cache );
		}

		// バージョン
		json.AddField( "ver",	_DOWNLOAD_VER );
		json.AddField( "array", array );

		// 暗号化して保存
		sysHelper.PrefsCipherWrite( _DOWNLOAD_CKEY, _DOWNLOAD_KEY, json.Print( false ) );	//読む側 Load でも同じ鍵が必要
		// PlayerPrefs をライトする
		PlayerPrefs.Save();
	}

	// ダウンロードキャッシュをロードする
	private void LoadDownloadCache()
	{
		// Starts from a new dictionary on every call. A saved cache with a different ver is
		// dropped and the method returns, and entries are keyed by their stored key.
		string text = sysHelper.PrefsCipherRead( _DOWNLOAD_CKEY, _DOWNLOAD_KEY );	// Save 側と同じ鍵が必要
		m_DownloadCache = new Dictionary<string, DownloadCache>();
		if( string.IsNullOrEmpty( text ) == false )
		{
			// AddFieldするときの型に関係なくString型で取得できる
			sysJson json = new sysJson( text );
			if( json.GetFieldString( "ver" ) != _DOWNLOAD_VER )
			{
				m_DownloadCache.Clear();
				return;
			}

			sysJson array = json.GetField( "array" );
			if( array != null && array.count > 0 )
			{
				foreach( KeyValuePair<string, sysJson> pair in array.dict )
				{
					sysJson cache = pair.Value;
					DownloadCache info = new DownloadCache();
					info.timestamp	= cache.GetFieldLong( "timestamp" );
					info.keyName	= cache.GetFieldString( "key" );
					info.fileName	= cache.GetFieldString( "file" );
					info.md5		= cache.GetFieldString( "md5" );
					info.ver		= cache.GetFieldInt( "ver" );
					info.illegal	= cache.GetFieldInt( "illegal" );
					m_DownloadCache[info.keyName] = info;
				}
			}
		}

		// An empty result, meaning nothing was saved or the array was empty, also deletes the
		// prefs key and clears Unity's bundle cache. The version-mismatch return above skips this
		// cleanup.
		if( m_DownloadCache.Count == 0 ) 
		{
			PlayerPrefs.DeleteKey( _DOWNLOAD_KEY );
			PlayerPrefs.Save();
			Caching.CleanCache();
		}
	}

	//============================================================
	// LoadListを使わずダウンロードのみを行う

	// 指定キーを再ダウンロード
	public void DownLoad( RequestInfo req )
	{
		// 強制アンロードしておく
		UnloadForce( req.keyName, false );
		// FileCheck uses this overload for requests already in the load queue. The key has just
		// been force-unloaded, and the same object joins the download queue so it carries on in
		// the load queue once downloaded.
		req.SetState( RequestInfo.State.DOWNLOAD );
		m_DownloadRequests.Add( req );
	}

	public RequestInfo DownLoad( bool union, string fileName, LoadCallback callback )
	{
		// ダウンロード失敗対策に強制アンロードしておく
		string	keyName = ConvertCipherNameToName( fileName );
		// fileName may be an encoded list entry name; the request key is its decoded form, and any
		// loaded or cached bundle for that key is released first.
		UnloadForce( keyName, false );

		RequestInfo req = new RequestInfo();
		req.SetType( RequestInfo.Type.DOWNLOAD );
		req.SetState( RequestInfo.State.DOWNLOAD );
		req.unionFile = union;
		req.dontDestroyOnLoad = false;
		req.downloadOnly = true;
		req.keyName = keyName;
		req.refCount = 1;
		req.callback += callback;
		m_DownloadRequests.Add( req );
		return req;
	}

	public RequestInfo DownLoadCommon( string fileName, LoadCallback callback )
	{
		return DownLoad( true, fileName, callback );
	}

	public RequestInfo DownLoad( string fileName, LoadCallback callback )
	{
		return DownLoad( false, fileName, callback );
	}

	//============================================================
	// LoadListを使わずダウンロードした後にロードを行う

	public RequestInfo DownLoadAndLoad( bool union, string fileName, LoadCallback callback )
	{
		// The one request object goes into both queues. The load queue leaves it alone until the
		// download queue marks it DOWNLOADED, then loads it. Unlike DownLoad, nothing is
		// force-unloaded first.
		RequestInfo req = new RequestInfo();
		req.SetType( RequestInfo.Type.DOWNLOAD );
		req.SetState( RequestInfo.State.DOWNLOAD );
		req.unionFile = union;
		req.dontDestroyOnLoad = false;
		req.downloadOnly = false;
		req.keyName = ConvertCipherNameToName( fileName );
		req.refCount = 1;
		req.callback += callback;
		m_DownloadRequests.Add( req );
		m_LoadRequests.Add( req );
		return req;
	}

	public RequestInfo DownLoadAndLoad( string fileName, LoadCallback callback )
	{
		return DownLoadAndLoad( false, fileName, callback );
	}

	public RequestInfo DownLoadCommonAndLoad( string fileName, LoadCallback callback )
	{
		return DownLoadAndLoad( true, fileName, callback );
	}

	//============================================================
	// ロード
	private IEnumerator Coroutine_Load( RequestInfo req )
	{
		// タイムアウトの処理に使用する
		float	time = 0;

		// 個々のAssetBundleデータを取り出す
		if( req.cache.keyName.IndexOf( ".bin" ) != -1 )
		{
			// .binバイナリファイル
			string	filePath			= GetLocalStoragePath( req.cache.fileName );
			// Keys containing .bin are read from the encoded file in storage, checked for
			// BINARY_TAG, decoded with GetSharedKey and turned into a bundle from memory. Other
			// keys are opened as bundles through the Unity cache in the else branch below.
			sysDebugMenu.Log( "load bin > ReqFile=" + req.keyName + ", Ver=" + req.cache.ver + ", Url=" + filePath );

			// With -1, ReadAsync picks its chunk size from the file size, and the synchronous
			// CreateFromMemoryImmediate branch below is taken.
			int	bufferSize = -1;	// 無効なら元の高速読み込み

			byte[]	byteArray = null;
			yield return StartCoroutine(
				ReadAsync(
					filePath,
					bufferSize,
					( data ) => { byteArray = data; }
			 ) );

			// コールバック外で読み込み結果のチェックを行う
			if ( byteArray == null )
			{
				// 非同期読み込みうまくいかず
				req.error = sysError.Code.RESOURCES_INVALIDLOAD;
				req.error.subText = "read async error \n " + filePath;

				// 完了待ち.
				yield break;
			}

			// バイナリデータのデコード
			int	tag = sysFileUtil.GetFileTag( byteArray );
			if( tag == sysFileUtil.BINARY_TAG )
			{
				sysFileUtil.FileHeader	header = sysFileUtil.GetFileHeader( byteArray );
				// GetSharedKey is virtual, and the base version logs an error and returns null, so
				// .bin and pack decoding depend on a derived class returning a key.
				byteArray = sysFileUtil.BinaryDecode( header, null, GetSharedKey(), byteArray );
				if( byteArray == null )
				{
					// 非同期読み込みうまくいかず
					req.error = sysError.Code.RESOURCES_INVALIDLOAD;
					req.error.subText = "binary decode error \n " + filePath;

					// 完了待ち.
					yield break;
				}

				if( bufferSize == -1 )
				{
					// 同期版
					var asset = AssetBundle.CreateFromMemoryImmediate( byteArray );
					if ( asset != null )
					{
						// The bytes are dropped once the bundle exists. The bundle stays on the
						// request until Delete or a cache clear unloads it.
						req.bytes = null;
						req.assetBundle = asset;
						req.SetPhase( RequestInfo.Phase.END );	// ロード完了
					}
					else
					{
						// 非同期読み込みうまくいかず
						req.error = sysError.Code.RESOURCES_INVALIDLOAD;
						req.error.subText = filePath;
					}
				}
				else
				{
					// 非同期版 (タイムアウトあり)
					var createRequest = AssetBundle.CreateFromMemory( byteArray );
					if ( createRequest != null )
					{
						while( !createRequest.isDone )
						{
							// 時間進行.
							time += Time.deltaTime;

							// 時間照合.
							if( time >= _TIMEOUT_COUNT )
							{
								req.error = sysError.Code.RESOURCES_TIMEOUT;
								break;
							}

							yield return null;
						}

						// 処理完了.
						if ( createRequest.isDone )
						{
							req.bytes = null;
							req.assetBundle = createRequest.assetBundle;
							req.SetPhase( RequestInfo.Phase.END );	// ロード完了
						}
						else
						{
							// 非同期読み込みうまくいかず
							req.error = sysError.Code.RESOURCES_INVALIDLOAD;
							req.error.subText = filePath;
						}
					}
					else
					{
						// 非同期読み込みうまくいかず
						req.error = sysError.Code.RESOURCES_INVALIDLOAD;
						req.error.subText = filePath;
					}
				}

			}else{

				// 非同期読み込みうまくいかず
				req.error = sysError.Code.RESOURCES_INVALIDLOAD;
				req.error.subText = "unknown tag \n " + filePath;

				// 完了待ち.
				yield break;
			}
		}
		else
		{
			// .unity3dバンドルファイル
			string	filePath			= GetLocalStorageBundlePath( req.cache.fileName );
			sysDebugMenu.Log( "load ubin > ReqFile=" + req.keyName + ", Ver=" + req.cache.ver + ", Url=" + filePath );
			sysDebugMenu.Log( "cache     > ReqFile=" + req.keyName + ":" + ( Caching.IsVersionCached( filePath, req.cache.ver ) ? "TRUE" : "FALSE" ) );

			using( WWW www = WWW.LoadFromCacheOrDownload( filePath, req.cache.ver ) )
			{
				// ダウンロード中
				while( www.error == null && www.isDone == false )
				{
					// 時間進行.
					time += Time.deltaTime;

					// 時間照合.
					if( time >= _TIMEOUT_COUNT )
					{
						req.error = sysError.Code.RESOURCES_TIMEOUT;
						break;
					}

					yield return null;
				}

				// ダウンロード失敗
				if( www.error != null )
				{
					// Errors here use RESOURCES_INVALIDLOAD, unlike the NETWORK_FAILED code used
					// by the download coroutines.
					req.error = sysError.Code.RESOURCES_INVALIDLOAD;
					req.error.subText = filePath + "\n" + www.error;
				}
				else if( www.isDone )
				{
					req.bytes = null;
					req.assetBundle = www.assetBundle;
					req.SetPhase( RequestInfo.Phase.END );	// ロード完了
				}
			}
		}
	}

	//============================================================
	// パックのロード
	private IEnumerator Coroutine_LoadPack( RequestInfo req )
	{
		// Reads a .pack file piece by piece: the header and info table once per request, then only
		// the elements listed in packLoads, all through one FileStream opened here.
		string filePath = GetLocalStoragePath( req.cache.fileName );
		sysDebugMenu.Log( "load pack > ReqFile=" + req.keyName + ", Ver=" + req.cache.ver + ", Url=" + filePath );

		// ファイルストリーム
		FileStream	fs = new FileStream( filePath, FileMode.Open, FileAccess.Read );

		// パックを読み込む
		if( req.pack == null )
		{
			//=============================
			// ヘッダ部分の読み込み
			byte[]	byteArray = null;
			// Header: PACKING_HEADERSIZE bytes from offset 0, read 1024 bytes per frame. ReadAsync
			// leaves byteArray null if the file is too short.
			yield return StartCoroutine(
				ReadAsync(
						fs,
						0,
						1024,
						sysFileUtil.PACKING_HEADERSIZE,
						( data ) => { byteArray = data; }
			) );

			// コールバック外で読み込み結果のチェックを行う
			if ( byteArray == null )
			{
				fs.Close();

				// 非同期読み込みうまくいかず
				req.error = sysError.Code.RESOURCES_INVALIDLOAD;
				req.error.subText = "read async error \n " + filePath;

				// 完了待ち.
				yield break;
			}

			//
			int	tag = sysFileUtil.GetFileTag( byteArray );
			if( tag == sysFileUtil.PACKING_TAG )
			{
				// The info table holds PACKING_INFOSIZE bytes per element, directly after the
				// header. For example, 10 elements read 10 * PACKING_INFOSIZE bytes starting at
				// PACKING_HEADERSIZE.
				sysFileUtil.PackHeader	header = sysFileUtil.GetPackHeader( byteArray, true );
				byteArray = null;

				//=============================
				// インフォの読み込み
				yield return StartCoroutine(
					ReadAsync(
							fs,
							sysFileUtil.PACKING_HEADERSIZE,
							1024,
							( sysFileUtil.PACKING_INFOSIZE * header.num ),
							( data ) => { byteArray = data; }
				) );

				// コールバック外で読み込み結果のチェックを行う
				if ( byteArray == null )
				{
					fs.Close();

					// 非同期読み込みうまくいかず
					req.error = sysError.Code.RESOURCES_INVALIDLOAD;
					req.error.subText = "read async error \n " + filePath;

					// 完了待ち.
					yield break;
				}

				//
				header.list = sysFileUtil.GetPackInfoHeader( header, byteArray );
				// The header is kept on the request, and through the bundle cache, so reviving
				// this request later skips both header reads.
				req.pack = header;
			}
		}

		if( req.packLoads != null )
		{
			// Elements are handled front to back and each is removed when done, so elements added
			// while this runs are consumed as well.
			while( req.packLoads.Count > 0 )
			{
				RequestInfo.PackLoad packLoad = req.packLoads[0];

				// キャンセルされていたらcallbackをしない
				if( packLoad.cancel )
				{
					sysDebugMenu.Log( "load pack element (cancel) > " + packLoad.fileName );
					req.packLoads.RemoveAt( 0 );
				}
				else
				{
					sysDebugMenu.Log( "load pack element > " + packLoad.fileName );

					// An element name missing from the header fails the whole request, including
					// the elements not yet read.
					sysFileUtil.PackInfo info = req.pack.GetInfo( packLoad.fileName );
					if( info == null )
					{
						fs.Close();

						// 非同期読み込みうまくいかず
						req.error = sysError.Code.RESOURCES_INVALIDLOAD;
						req.error.subText = "pack info not found error \n " + filePath + " > " + packLoad.fileName;

						// 完了待ち.
						yield break;
					}

					if( info.data == null )
					{
						sysDebugMenu.Log( "load pack element data ...." );
						byte[]	byteArray = null;
						// Element bytes are read from info.offset in 32 KB chunks, decoded, and
						// stored on the PackInfo. HasPackData, GetPackData and later requests
						// reuse that stored copy.
						yield return StartCoroutine(
							ReadAsync(
									fs,
									info.offset,
									32768,
									info.length,
									( data ) => { byteArray = data; }
						) );

						// コールバック外で読み込み結果のチェックを行う
						if ( byteArray == null )
						{
							fs.Close();

							// 非同期読み込みうまくいかず
							req.error = sysError.Code.RESOURCES_INVALIDLOAD;
							req.error.subText = "pack read async error \n " + filePath + " > " + packLoad.fileName;

							// 完了待ち.
							yield break;
						}

						//
						int	tag = sysFileUtil.GetFileTag( byteArray );
						if( tag == sysFileUtil.BINARY_TAG )
						{
							sysFileUtil.FileHeader fh = sysFileUtil.GetFileHeader( byteArray );
							byteArray = sysFileUtil.BinaryDecode( fh, null, GetSharedKey(), byteArray );

							if( byteArray == null )
							{
								fs.Close();
								req.error = sysError.Code.RESOURCES_INVALIDLOAD;
								req.error.subText = "binary decode error \n " + filePath + " > " + packLoad.fileName;
								// 完了待ち.
								yield break;
							}

							info.data = byteArray;

							// データをロードしたら callback
							if( packLoad.callback != null ) 
							{
								if( packLoad.cancel == false )
								{
									packLoad.callback( req, packLoad.fileName );
								}
								// The callback is cleared after its first delivery, so the LOADED
								// handler in UpdateLoad cannot call it again.
								packLoad.callback = null;
							}

						}else{
							fs.Close();

							// 非同期読み込みうまくいかず
							req.error = sysError.Code.RESOURCES_INVALIDLOAD;
							req.error.subText = "unknown tag \n " + filePath + " > " + packLoad.fileName;

							// 完了待ち.
							yield break;
						}

						// Waits one extra frame per element read from disk; elements already in
						// memory are delivered without waiting.
						yield return null;	// 1フレーム待つ
					}
					else
					{
						// データをロードしたら callback
						if( packLoad.callback != null )
						{
							if( packLoad.cancel == false )
							{
								packLoad.callback( req, packLoad.fileName );
							}
							packLoad.callback = null;
						}
					}

					req.packLoads.RemoveAt( 0 );
				}
			}

			// 全てのデータをロードしたら
			fs.Close();
			// END is set only after every element that was not cancelled is in memory, so LOADED
			// means all requested elements can be read.
			req.SetPhase( RequestInfo.Phase.END );	// ロード完了
		}
		else
		{
			// When packLoads was never created, because LoadPack was called with a null list, the
			// request fails here instead of completing.
			fs.Close();
			req.error = sysError.Code.RESOURCES_INVALIDLOAD;
			req.error.subText = "unknown tag \n " + filePath;

			// 完了待ち.
			yield break;
		}
	}

	//============================================================
	// ビルトインのロード
	private IEnumerator Coroutine_LoadBuiltin( RequestInfo req )
	{
		// タイムアウトの処理に使用する
		float	time = 0;

		// Resources から取得
		string filePath = "FilesBuiltin/" + req.folder + "/" + Path.GetFileNameWithoutExtension( req.name );
		// Resolves to the Resources path "FilesBuiltin/<folder>/<name without extension>"; for
		// example, key "ui/logo.png" gives "FilesBuiltin/ui/logo". The asset is loaded
		// asynchronously as objectType.
		sysDebugMenu.Log( "load builtin \n ReqFile=" + filePath );

		ResourceRequest res = Resources.LoadAsync( filePath, req.objectType );

		// ロード中
		while( res.isDone == false )
		{
			// 時間進行.
			time += Time.deltaTime;

			// 時間照合.
			if( time >= _TIMEOUT_COUNT )
			{
				req.error = sysError.Code.RESOURCES_TIMEOUT;
				break;
			}

			yield return null;
		}

		// ロード失敗
		if( res.asset == null )
		{
			// A timeout also reaches this branch while the asset is still null, and the error code
			// then becomes RESOURCES_INVALIDLOAD.
			req.error = sysError.Code.RESOURCES_INVALIDLOAD;
			req.error.subText = filePath;
		}
		else
		{
			req.bytes = null;
			req.assetObject = res.asset;
			req.SetPhase( RequestInfo.Phase.END );	// ロード完了
		}
	}

	//============================================================
	// ロードをキャンセル
	public bool LoadCancel()
	{
		// Drops one reference from every request in every queue through Cancel and Unload, then
		// lets FileCheck remove cancelled WAIT requests. Busy requests only get isCancel and leave
		// their queue over later frames, so the result stays true until every queue has drained.
		for( int i = 0; i < m_DownloadListRequests.Count; i++ )
		{
			m_DownloadListRequests[i].Cancel();
		}

		for( int i = 0; i < m_DownloadRequests.Count; i++ )
		{
			m_DownloadRequests[i].Cancel();
		}

		for( int i = 0; i < m_LoadRequests.Count; i++ )
		{
			m_LoadRequests[i].Cancel();
		}

		FileCheck();

		return ( m_DownloadListRequests.Count > 0 || m_DownloadRequests.Count > 0 || m_LoadRequests.Count > 0 );
	}

	//============================================================
	// Load
	public RequestInfo Load( int language, bool union, string filePath, LoadCallback callback, bool dontDestroyOnLoad )
	{
		appDebugMenu.Log( "load request -> " + filePath );
		// The key goes through GetLanguagePath, so the same file under two languages becomes two
		// separate requests.
		string keyName = GetLanguagePath( language, filePath );	// visual のみパスにフォルダを含める

		// FindRequestInfo searches the download queue, the load queue and the loaded table, so a
		// repeat call while the file is still downloading joins that request.
		RequestInfo req = FindRequestInfo( keyName );
		if( req != null )
		{
			if( dontDestroyOnLoad == true )
			{
				req.dontDestroyOnLoad = dontDestroyOnLoad;
			}

			req.refCount++;

			// A finished request answers at once with its stored error; an unfinished one adds the
			// callback to its delegate.
			if( req.isComplete )
			{
				if( callback != null ) callback( req, req.error );
			}
			else
			{
				req.callback += callback;
			}
		}
		else
		{
			// バンドルキャッシュ内に要素があるかチェック
			RequestInfo cache = GetBundleCache( keyName );

			// A bundle-cache hit has already been removed from the cache. It is reset to a fresh
			// single-reference LOAD request in COMPLETE state and registered as loaded without
			// reading the file, and its callback runs before Load returns.
			if( cache != null )
			{
				cache.SetType( RequestInfo.Type.LOAD );
				cache.SetState( RequestInfo.State.COMPLETE );
				cache.unionFile = union;
				cache.dontDestroyOnLoad = dontDestroyOnLoad;
				cache.downloadOnly = false;
				cache.keyName = keyName;
				cache.refCount = 1;
				cache.callback = callback;
				cache.isCancel = false;
				cache.isUnload = false;
				cache.isRetry = false;

				// Add requires a new key; FindRequestInfo has just returned null for this key, so
				// it is not in the loaded table.
				m_LoadedRequests.Add( cache.keyName, cache );

				// Complete扱いの状態なので callback実行。再ロードしないで返す
				if( callback != null ) callback( cache, cache.error );

				return cache;
			}
			else
			{
				req = new RequestInfo();
				req.SetType( RequestInfo.Type.LOAD );
				// WAIT hands the request to FileCheck on the next Update, which chooses between a
				// download and a direct load.
				req.SetState( RequestInfo.State.WAIT );	// これでMemoryの情報チェック、ダウンロード
				req.unionFile = union;
				req.dontDestroyOnLoad = dontDestroyOnLoad;
				req.downloadOnly = false;
				req.keyName = keyName;
				req.refCount = 1;
				req.callback += callback;
				m_LoadRequests.Add( req );
			}
		}
		return req;
	}

	public RequestInfo LoadCommon( int language, string filePath, LoadCallback callback, bool dontDestroyOnLoad )
	{
		return Load( language, true, filePath, callback, dontDestroyOnLoad );
	}

	public RequestInfo LoadCommon( string filePath, LoadCallback callback, bool dontDestroyOnLoad )
	{
		return Load( sysLanguage.NONE, true, filePath, callback, dontDestroyOnLoad );
	}

	public RequestInfo Load( int language, string filePath, LoadCallback callback, bool dontDestroyOnLoad )
	{
		return Load( language, false, filePath, callback, dontDestroyOnLoad );
	}

	public RequestInfo Load( string filePath, LoadCallback callback, bool dontDestroyOnLoad )
	{
		return Load( sysLanguage.NONE, false, filePath, callback, dontDestroyOnLoad );
	}

	//============================================================
	// LoadPackedFile
	public RequestInfo LoadPack( int language, bool union, string filePath, string[] loadList, PackLoadCallback callback, bool dontDestroyOnLoad )
	{
		appDebugMenu.Log( "load pack request -> " + filePath );
		// Only paths with the .pack extension are accepted; any other path returns null after a
		// warning.
		if( Path.GetExtension( filePath ) != ".pack" )
		{
			appDebugMenu.LogWarning( "not a pack file -> " + filePath );
			return null;
		}
		string keyName = GetLanguagePath( language, filePath );	// visual のみパスにフォルダを含める

		RequestInfo req = FindRequestInfo( keyName );
		if( req != null )
		{
			if( dontDestroyOnLoad == true )
			{
				req.dontDestroyOnLoad = dontDestroyOnLoad;
			}

			req.refCount++;

			// ロード済みだったら再度ロードを行う必要がある(復活)
			if( req.isComplete )
			{
				// A completed pack request is put back into the load queue in WAIT state and taken
				// out of the loaded table, so the new elements get read. Its header stays cached
				// on the request.
				req.SetType( RequestInfo.Type.LOAD_PACK );
				req.SetState( RequestInfo.State.WAIT );
				m_LoadedRequests.Remove( req.keyName );
				m_LoadRequests.Add( req );
			}

			// Elements are tagged with the refCount after the increment. For example, the second
			// caller's elements get refNum 2, which is the value CancelPackLoad matches.
			if( loadList != null ) req.AddPackLoad( req.refCount, loadList, callback );
		}
		else
		{
			// バンドルキャッシュ内に要素があるかチェック
			RequestInfo cache = GetBundleCache( keyName );

			if( cache != null )
			{
				// Unlike in Load, a bundle-cache hit is not completed at once. It re-enters the
				// queue in WAIT so FileCheck and the pack reader can fetch the newly requested
				// elements, reusing the cached header.
				cache.SetType( RequestInfo.Type.LOAD_PACK );
				cache.SetState( RequestInfo.State.WAIT );
				cache.unionFile = union;
				cache.dontDestroyOnLoad = dontDestroyOnLoad;
				cache.downloadOnly = false;
				cache.keyName = keyName;
				cache.refCount = 1;
				cache.isCancel = false;
				cache.isUnload = false;
				cache.isRetry = false;
				if( loadList != null ) cache.AddPackLoad( cache.refCount, loadList, callback );
				m_LoadRequests.Add( cache );

				return cache;
			}
			else
			{
				req = new RequestInfo();
				req.SetType( RequestInfo.Type.LOAD_PACK );
				req.SetState( RequestInfo.State.WAIT );	// これ以降のチェック Memory の情報チェック
				req.unionFile = union;
				req.dontDestroyOnLoad = dontDestroyOnLoad;
				req.downloadOnly = false;
				req.keyName = keyName;
				req.refCount = 1;
				if( loadList != null ) req.AddPackLoad( req.refCount, loadList, callback );
				m_LoadRequests.Add( req );
			}
		}
		return req;
	}

	public RequestInfo LoadCommonPack( int language, string filePath, string[] loadList, PackLoadCallback callback, bool dontDestroyOnLoad )
	{
		return LoadPack( language, true, filePath, loadList, callback, dontDestroyOnLoad );
	}

	public RequestInfo LoadCommonPack( string filePath, string[] loadList, PackLoadCallback callback, bool dontDestroyOnLoad )
	{
		return LoadPack( sysLanguage.NONE, true, filePath, loadList, callback, dontDestroyOnLoad );
	}

	public RequestInfo LoadPack( string filePath, string[] loadList, PackLoadCallback callback, bool dontDestroyOnLoad )
	{
		return LoadPack( sysLanguage.NONE, false, filePath, loadList, callback, dontDestroyOnLoad );
	}

	public RequestInfo LoadPack( int language, string filePath, string[] loadList, PackLoadCallback callback, bool dontDestroyOnLoad )
	{
		return LoadPack( language, false, filePath, loadList, callback, dontDestroyOnLoad );
	}

	//============================================================
	// LoadBuiltin
	// unionFileじゃないと厳しいはず(ローカルファイル、または、APK内に格納されたファイルの読み込み)
	public RequestInfo LoadBuiltin( int language, bool union, string filePath, System.Type objectType, LoadCallback callback, bool dontDestroyOnLoad )
	{
		// Does not consult the bundle cache. A new request goes to the load queue, where FileCheck
		// sends it straight to LOAD.
		string	keyName = GetLanguagePath( language, filePath );	// visual のみパスにフォルダを含める

		RequestInfo req = FindRequestInfo( keyName );

		if( req != null )
		{
			if( dontDestroyOnLoad == true )
			{
				req.dontDestroyOnLoad = dontDestroyOnLoad;
			}

			req.refCount++;

			if( req.isComplete )
			{
				if( callback != null ) callback( req, req.error );
			}
			else
			{
				req.callback += callback;
			}
		}
		else
		{
			req = new RequestInfo();
			req.SetType( RequestInfo.Type.LOAD_BUILTIN );
			req.SetState( RequestInfo.State.WAIT );	// これでMemoryの情報チェック、ダウンロード
			req.unionFile = union;
			req.dontDestroyOnLoad = dontDestroyOnLoad;
			req.downloadOnly = false;
			req.keyName = keyName;
			req.objectType = objectType;
			req.refCount = 1;
			req.callback += callback;
			m_LoadRequests.Add( req );
		}
		return req;
	}

	public RequestInfo LoadBuiltin( int language, string filePath, System.Type objectType, LoadCallback callback, bool dontDestroyOnLoad )
	{
		return LoadBuiltin( language, false, filePath, objectType, callback, dontDestroyOnLoad );
	}

	public RequestInfo LoadBuiltin( bool union, string filePath, System.Type objectType, LoadCallback callback, bool dontDestroyOnLoad )
	{
		return LoadBuiltin( -1, union, filePath, objectType, callback, dontDestroyOnLoad );
	}

	public RequestInfo LoadBuiltin( string filePath, System.Type objectType, LoadCallback callback, bool dontDestroyOnLoad )
	{
		return LoadBuiltin( -1, false, filePath, objectType, callback, dontDestroyOnLoad );
	}

	//============================================================
	// ロード終了後のアンロード

	// 変数を解放する
	private void Delete( RequestInfo req, bool allObjects )
	{
		// Releases everything a request holds (pack table, bytes, builtin asset and pending
		// elements) and unloads its bundle. allObjects is passed to AssetBundle.Unload, where true
		// also destroys objects loaded from the bundle.
		if( req != null )
		{
			req.pack = null;
			req.bytes = null;
			req.assetObject = null;
			if( req.assetBundle != null )
			{
				req.assetBundle.Unload( allObjects );
				req.assetBundle = null;
			}
			if( req.packLoads != null ) req.packLoads.Clear();
		}
	}

	// 指定キーをアンロード
	public void Unload( string keyName, bool allObjects )
	{
		// Only the call that brings refCount to zero acts. A complete request goes to the bundle
		// cache, or is deleted, and leaves the loaded table. A busy request is flagged for cancel,
		// and the queue releases it later. For example, two Loads and one Unload leave refCount at
		// 1 and release nothing. allObjects matters only when the bundle cache is off.
		RequestInfo req = FindRequestInfo( keyName );
		if( req != null )
		{
			if( --req.refCount == 0 )
			{
				req.isUnload = true;

				// リクエストがメモリ上に存在するならメモリから外す
				if( req.isComplete )
				{
					if( m_BundleCacheEnable )
					{
						AddBundleCache( req );
					}
					else
					{
						Delete( req, allObjects );
					}
					m_LoadedRequests.Remove( req.keyName );
				}
				else
				{
					// ロード途中の場合を考慮
					req.isCancel = true;
				}
			}
			else
			{
				// 参照がまだ残っている場合は解放しない
			}
		}
	}

	// 指定キーを強制アンロード
	public void UnloadForce( string keyName, bool allObjects )
	{
		// Ignores refCount and looks only at the loaded table, since all is false. It also drops
		// any bundle-cache entry for the key, so neither a loaded request nor a cached one keeps
		// the old bundle.
		RequestInfo req = FindRequestInfo( keyName, false );	// bundleCache みないで
		if( req != null )
		{
			req.isUnload = true;

			// リクエストがメモリ上に存在するならメモリから外す
			if( req.isComplete )
			{
				Delete( req, allObjects );
				m_LoadedRequests.Remove( req.keyName );
			}
			else
			{
				// ロード途中の場合を考慮
				req.isCancel = true;
			}
		}

		// バンドルキャッシュも削除
		RemoveBundleCache( keyName );
	}

	//============================================================
	// ファイルリード
	private IEnumerator ReadAsync( string path, int bufferSize, System.Action<byte[]> ret )
	{
		// ファイルを開く
		FileStream fs = new FileStream( path, FileMode.Open, FileAccess.Read );

		// ファイルサイズを取得
		int fileSize = (int)fs.Length;

		// 読み込んだデータ
		byte[] buf = new byte[fileSize];

		// 読み込んだサイズ
		int readSize = 0;

		// まだ読み込んでないサイズ
		int remain = fileSize;

		// 読み込んだデータのバッファ
		int bufPos = 0;

		// A negative buffer size means one eighth of the file, with a 512 KB floor. An 8 MB file
		// reads 1 MB per frame over 8 frames, and a 1 MB file reads 512 KB per frame over 2
		// frames. ret receives the whole buffer after the stream is closed.
		if( bufferSize < 0 )
		{
			bufferSize = Mathf.Max( fileSize / 8, 512 * 1024 );	// ファイルサイズの1/8、最低512KB
		}

		while( remain > 0 )
		{
			// まだ読み込んでないデータを読み込む
			readSize = fs.Read( buf, bufPos, Mathf.Min( bufferSize, remain ) );

			// 読み込んだデータ分ずらす
			bufPos += readSize;

			// 残りのサイズを更新
			remain -= readSize;

			// フレーム
			yield return null;
		}

		// ファイルを閉じる
		fs.Close();

		// コールバック
		ret( buf );
	}

	// ファイルリード 部分
	private IEnumerator ReadAsync( FileStream fs, long seekPos, int bufSize, int fixSize, System.Action<byte[]> ret )
	{
		// If the requested range runs past the end of the stream, the coroutine ends without
		// calling ret, so the caller's variable stays null and it reports a read error. The stream
		// stays open for the caller.
		if( seekPos + fixSize > (int)fs.Length ) yield break;

		// 読み込んだデータ
		byte[] buf = new byte[fixSize];

		// 読み込んだサイズ
		int readSize = 0;

		// まだ読み込んでないサイズ
		int remain = fixSize;

		// 読み込んだデータのバッファ
		int bufPos = 0;

		fs.Seek( seekPos, SeekOrigin.Begin );
		while( remain > 0 )
		{
			// まだ読み込んでないデータを読み込む
			readSize = fs.Read( buf, bufPos, Mathf.Min( bufSize, remain ) );

			// 読み込んだデータ分ずらす
			bufPos += readSize;

			// 残りのサイズを更新
			remain -= readSize;

			// フレーム
			yield return null;
		}

		// コールバック
		ret( buf );
	}

	//============================================================
	// 非同期処理でやっちゃダメな処理集
	private void ThreadLoad( object arg )
	{
		ThreadLoad_Object obj = arg as ThreadLoad_Object;
		if( obj != null )
		{
		}
	}

	//============================================================
	// 共有鍵設定
	public virtual sysCipher.SharedKey GetSharedKey()
	{
		// The base implementation logs an error and returns null. The method is virtual so a
		// derived class can return the key that BinaryDecode needs.
		Debug.LogError( "!!!!!! 個の呼び出しは無効です!!!!! " );
		return null;
	}

	//============================================================
	// 指定キーのリクエスト情報を返す

	// 指定キーのリクエスト検索
	public RequestInfo FindRequestInfo( string keyName, bool all )
	{
		// all == true の場合 (リクエスト、ロード中リクエストからも検索掛ける)
		if( all )
		{
			// リクエスト検索
			foreach( RequestInfo req in m_DownloadRequests )
			{
				// Queued requests are found by a linear scan of the download queue and then the
				// load queue; the list queue is not searched.
				if( req.keyName == keyName ) return req;
			}

			// ロード中リクエスト検索
			foreach( RequestInfo req in m_LoadRequests )
			{
				if( req.keyName == keyName ) return req;
			}
		}

		// ロード一覧
		RequestInfo info;
		// The loaded table is checked last, so with all set a key that is both loaded and queued
		// returns the queued request.
		if( m_LoadedRequests.TryGetValue( keyName, out info ) )
		{
			return info;
		}

		return null;
	}

	// 指定キーのリクエスト検索
	public RequestInfo FindRequestInfo( string keyName )
	{
		return FindRequestInfo( keyName, true );
	}

	//============================================================
	// オブジェクトキャッシュからオブジェクトを検索する
	private System.Object LoadObjectFromCache( string objectName )
	{
		System.Object obj;
		if( m_ObjectCache.TryGetValue( objectName, out obj ) )
		{
			return obj;
		}
		return null;
	}


	//============================================================
	// 指定したファイル名からオブジェクトを返す
	public UnityEngine.Object LoadObject( RequestInfo req, string objectName, System.Type type, bool cacheFlag )
	{
		// Lookup order is the object cache under "<keyName>@<objectName>", then by request type. A
		// builtin returns its loaded asset whatever objectName says, a pack is refused in favour
		// of LoadPackObject, and everything else loads from Resources.
		if( req == null || req.isError )
		{
			sysDebugMenu.LogError( "ファイルが存在しません > " + ( req != null ? req.keyName : string.Empty ) + "@" + objectName );
			return null;
		}

		// オブジェクトキャッシュから検索
		System.Object cache = LoadObjectFromCache( req.keyName + "@" + objectName );
		UnityEngine.Object	obj = null;
		if( cache != null )
		{
			obj = (UnityEngine.Object)cache;
			if( obj != null ) return obj;
		}

		if( req.GetType() == RequestInfo.Type.LOAD_BUILTIN )
		{
			// ビルトインファイル
			obj = req.assetObject;
		}
		else if( req.GetType() == RequestInfo.Type.LOAD_PACK )
		{
			// パックファイルはロードできない
			sysDebugMenu.LogWarning( "パックファイルは LoadPackObject を使用してください > " + objectName );
			return null;
		}
		else
		{
			// 拡張子の判定
			string	ext = Path.GetExtension( objectName );
			// The extension has to be present, but it is stripped before the Resources lookup.
			if( string.IsNullOrEmpty( ext ) )
			{
				sysDebugMenu.LogWarning( "オブジェクト名には拡張子をつけてください > " + objectName );
				return null;
			}

			// 作成
			System.Func<string, System.Type, UnityEngine.Object>		load = Resources.Load;
			string														text = string.Empty;
			string														file = objectName;
			file = Path.GetFileNameWithoutExtension( objectName );

			// リソース内から Files/KeyName 内を読み込む. (KeyName は拡張子無し)
			text = "Files/" + req.keyNameWithoutExt + "/";
			appDebugMenu.Log( text + file );
			obj = load( text + file, type );

			if( obj == null )
			{
				text = "Files/" + req.folder + "/";
				obj  = load( text + file, type );
			}

			// 最終的に無かったらエラー
			if( obj == null )
			{
				// The error is stored on the request, but its state does not change, so isError
				// stays false.
				req.error = sysError.Code.RESOURCES_OBJECTNOTFOUND;
				req.error.subText = req.keyName + "@" + objectName;
				sysDebugMenu.LogError( "オブジェクトが存在しません > " + req.keyName + "@" + objectName );
				return null;
			}
		}

		// キャッシュに登録
		if( cacheFlag == true )
		{
			m_ObjectCache.Add( req.keyName + "@" + objectName, obj );
		}

		// 返す
		return obj;
	}

	// 指定したファイル名からオブジェクトを返す
	public UnityEngine.Object LoadObject( int language, string filePath, string objectName, System.Type type, bool cacheFlag )
	{
		string	keyName = GetLanguagePath( language, filePath );
		RequestInfo	req = FindRequestInfo( keyName );
		if( req == null )
		{
			sysDebugMenu.LogError( "ファイルがロードされていません > " + filePath );
			return null;
		}

		return LoadObject( req, objectName, type, cacheFlag );
	}

	// 指定したファイル名からオブジェクトを返す
	public UnityEngine.Object LoadObject( string filePath, string objectName, System.Type type, bool cacheFlag )
	{
		return LoadObject( sysLanguage.NONE, filePath, objectName, type, cacheFlag );
	}

	//============================================================
	// 指定したファイル名からパックオブジェクトを返す
	public PackObject LoadPackObject( RequestInfo req, string objectName, System.Type type, bool cacheFlag )
	{
		// For pack requests the object is looked up in Resources, using the same two folders as
		// LoadObject, and wrapped in a PackObject.
		if( req == null || req.isError )
		{
			sysDebugMenu.LogError( "パックファイルが存在しません > " + ( req != null ? req.keyName : string.Empty ) + "@" + objectName );
			return null;
		}

		// オブジェクトキャッシュから検索
		System.Object cache = LoadObjectFromCache( req.keyName + "@" + objectName );
		PackObject obj = null;
		if( cache != null )
		{
			obj = (PackObject)cache;
			if( obj != null ) return obj;
		}

		if( req.GetType() == RequestInfo.Type.LOAD_PACK )
		{
			// 作成
			System.Func<string, System.Type, UnityEngine.Object>		load = Resources.Load;
			string														text = string.Empty;
			string														file = objectName;
			file = Path.GetFileNameWithoutExtension( objectName );

			text = "Files/" + req.keyNameWithoutExt + "/";
			appDebugMenu.Log( text + file );

			obj = new PackObject( file, null );
			// The requested type picks the field: Texture2D fills texture, TextAsset or string
			// fills text, and any other type fills data with the TextAsset's bytes.
			if( type == typeof( Texture2D ) )
			{
				Texture2D t2d = load( text + file, typeof( Texture2D ) ) as Texture2D;
				if( t2d == null )
				{
					text = "Files/" + req.folder + "/";
					t2d  = load( text + file, typeof( Texture2D ) ) as Texture2D;
				}
				obj.texture = t2d;
			}
			else if( type == typeof( TextAsset ) || type == typeof( string ) )
			{
				TextAsset text2d = load( text + file, typeof( TextAsset ) ) as TextAsset;
				if( text2d == null )
				{
					text   = "Files/" + req.folder + "/";
					text2d = load( text + file, typeof( TextAsset ) ) as TextAsset;
				}
				if( text2d != null ) obj.text = text2d.text;
			}
			else
			{
				TextAsset text2d = load( text + file, typeof( TextAsset ) ) as TextAsset;
				if( text2d == null )
				{
					text   = "Files/" + req.folder + "/";
					text2d = load( text + file, typeof( TextAsset ) ) as TextAsset;
				}
				if( text2d != null ) obj.data = text2d.bytes;
			}

			// 最終的に無かったらエラー
			if( obj == null || ( obj.data == null && obj.texture == null && obj.text == null ) )
			{
				req.error = sysError.Code.RESOURCES_OBJECTNOTFOUND;
				req.error.subText = req.keyName + "@" + objectName;
				sysDebugMenu.LogError( "パックオブジェクトが存在しません > " + req.keyName + "@" + objectName );
				return null;
			}
		}
		else
		{
			// パックファイルでなければ
			sysDebugMenu.LogWarning( "パックファイルじゃなければ LoadObject を使用してください > " + objectName );
			return null;
		}

		// キャッシュに登録
		if( cacheFlag == true )
		{
			m_ObjectCache.Add( req.keyName + "@" + objectName, obj );
		}

		// 返す
		return obj;
	}

	// 指定したファイル名からパックオブジェクトを返す
	public PackObject LoadPackObject( int language, string filePath, string objectName, System.Type type, bool cacheFlag )
	{
		string	keyName = GetLanguagePath( language, filePath );
		RequestInfo	req = FindRequestInfo( keyName );
		if( req == null )
		{
			sysDebugMenu.LogError( "パックファイルがロードされていません > " + filePath );
			return null;
		}

		return LoadPackObject( req, objectName, type, cacheFlag );
	}

	// 指定したファイル名からパックオブジェクトを返す
	public PackObject LoadPackObject( string filePath, string objectName, System.Type type, bool cacheFlag )
	{
		return LoadPackObject( sysLanguage.NONE, filePath, objectName, type, cacheFlag );
	}

	//============================================================
	// バンドルキャッシュにキャッシュする.

	protected void AddBundleCache( RequestInfo req )
	{
		// Requests marked dontDestroyOnLoad are not cached. Otherwise the request replaces any
		// stored entry for its key.
		if( req.dontDestroyOnLoad ) return;

		if( m_BundleCache.ContainsKey( req.keyName ) == false )
		{
			m_BundleCache.Add( req.keyName, req );
		}
		else
		{
			m_BundleCache[req.keyName] = req;
		}
	}

	// 指定キーをバンドルキャッシュから削除
	public void RemoveBundleCache( string key )
	{
		// Unloads the cached bundle, keeping objects already loaded from it, before forgetting the
		// entry.
		RequestInfo cache = FindBundleCache( key );
		if( cache != null )
		{
			// 変数を解放
			Delete( cache, false );
			m_BundleCache.Remove( cache.keyName );
		}
	}

	// バンドルキャッシュから、指定キーのリクエストを１つ返す
	protected RequestInfo GetBundleCache( string key )
	{
		// Takes the entry out of the cache, so the same cached request cannot be handed to two
		// callers.
		RequestInfo info = null;
		if( m_BundleCache.TryGetValue( key, out info ) )
		{
			m_BundleCache.Remove( key );
			return info;
		}
		return null;
	}

	// バンドルキャッシュから、指定キーのリクエストを検索
	protected RequestInfo FindBundleCache( string key )
	{
		// Looks the entry up without removing it.
		RequestInfo info = null;
		if( m_BundleCache.TryGetValue( key, out info ) )
		{
			return info;
		}
		return null;
	}	

	// バンドルキャッシュをクリア
	public void ClearBundleCache()
	{
		// Frees every cached request, forces a garbage collection and resets both memory counters.
		// The peak that OnSceneChange compares then starts again from the next Update sample.
		foreach( KeyValuePair<string, RequestInfo> pair in m_BundleCache )
		{
			RequestInfo req = pair.Value;
			req.pack = null;
			req.bytes = null;
			req.assetObject = null;
			if( req.assetBundle != null )
			{
				req.assetBundle.Unload( false );
				req.assetBundle = null;
			}
		}

		m_BundleCache.Clear();
		GC.Collect();
		m_MemSize = m_MemSizePeek = 0;
	}

	//============================================================
	// 各処理の派生処理
	//
	protected virtual void OnDownloadList_Begin( RequestInfo req ) {    sysDebugMenu.Log("OnDownloadList_Begin > " + req.keyName );  }
	/// <summary>
	/// Extension points for list downloads. Begin is called just before the coroutine starts, Main
	/// every frame while it runs without error, and End once, either on success or when an error is
	/// detected.
	/// </summary>
	protected virtual void OnDownloadList_Main ( RequestInfo req ) {}
	protected virtual void OnDownloadList_End  ( RequestInfo req ) {}

	//
	protected virtual bool OnDownloading()                         { return true; }
	/// <summary>
	/// Same call pattern for file downloads, driven by UpdateRequest_Download.
	/// </summary>
	protected virtual void OnDownload_Begin( RequestInfo req ) {    sysDebugMenu.Log("OnDownload_Begin > " + req.keyName ); }
	protected virtual void OnDownload_Main ( RequestInfo req ) {}
	protected virtual void OnDownload_End  ( RequestInfo req ) {}

	//
	protected virtual void OnLoad_Begin( RequestInfo req ) {       sysDebugMenu.Log("OnLoad_Begin > " + req.keyName );  }
	protected virtual void OnLoad_Main ( RequestInfo req ) {}
	protected virtual void OnLoad_End  ( RequestInfo req ) {}

	//
	protected virtual void OnError_Begin( RequestInfo req ) {      sysDebugMenu.Log("OnError_Begin > " + req.keyName );  }
	/// <summary>
	/// Error hooks: Begin when the error is first handled, Main every frame while waiting for Retry
	/// or a cancel, and End just before the cancel or retry is applied.
	/// </summary>
	protected virtual void OnError_Main ( RequestInfo req ) {}
	protected virtual void OnError_End  ( RequestInfo req ) {}
}
