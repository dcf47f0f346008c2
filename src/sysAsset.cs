using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using Ionic.Zip;


// 権限設定の関係上「Application.persistentDataPath」をルートパスにして使用する（Android環境）.


[AddComponentMenu("Scripts/System/File/sysAsset")]
public class sysAsset : sysMonoSingleton<sysAsset>
{
	public static float _TIMEOUT_COUNT = 1 * 60 * 2;		// タイムアウト時間[秒].
	public static string _DOWNLOAD_VER = "0.9.0";
	public static string _DOWNLOAD_KEY = "download";

	public static string GetPlatformString(string head)
	{
	#if UNITY_EDITOR
		return head + "android";
	#elif UNITY_ANDROID
		return head + "android";
	#elif UNITY_IOS
		return head + "iphone";
	#else
		// Android上での処理（仮で入れてます.
		return head + "android";
	#endif
	}
	
	//==================================.
	// キー名変換.
	//==================================.
	public static string GetKey( string name )
	{
		return name;
	}
	
	
	//==================================.
	// ファイルパス変換.
	//==================================.
	// 保存先:Application.persistentDataPath with Android!.
	public static string GetLocalStoragePath(string filePath)
	{
		string cecurityPath = filePath;
		return string.Format("{0}/{1}", Application.persistentDataPath, cecurityPath );
	}

	public static string GetStreamingAssetPath(string filePath)
	{
		string cecurityPath = filePath;
		return string.Format("{0}/{1}", Application.streamingAssetsPath, cecurityPath );
	}

		
	//==================================.
	// セキュリティ関連メソッド.
	//==================================.
	// 名前を暗号化.
	private static string NameToCecurityName(string name)
	{
		return (name);
	}
	// 名前を復号化.
	private static string CecurityNameToName(string name)
	{
		return (name);
	}

	// ファイル名をセキュリティ名へ.
	public static string ConvertNameToCecurityName(string fileName)
	{
		return (fileName);
	}
	public static string ConvertCecurityNameToName(string cecurityName)
	{
		return (cecurityName);
	}

	// ファイルパスをセキュリティパスへ.
	public static string ConvertPathToCecurityPath(string filePath)
	{
		return (filePath);
	}
	public static string ConvertCesurityPathToPath(string cecurityPath)
	{
		return (cecurityPath);
	}

	// パスをハッシュ値へ.
	public static string ConvertPathToHashPath(string filePath)
	{
		return ((uint)filePath.GetHashCode()).ToString();
	}


	//===========================================.
	// ファイル操作がシステム上禁止かどうか.
	//===========================================.
	private static bool m_SystemLock = false;
	public static bool IsSystemLock()
	{
		return m_SystemLock;
	}
	//===========================================.
	// シーン読み込み通知.
	//===========================================.
	public override void OnSceneLoaded( int level )
	{
		m_SystemLock = false;
		// リソースのアンロードを行う.
		Resources.UnloadUnusedAssets();
		// ガベージコレクション コール.
		GC.Collect();
	}

	//===========================================.
	// シーン遷移したら.
	//===========================================.
	public bool OnSceneChange()
	{
		m_SystemLock = true;	// ロック.
		if( m_Downloader != null ){
			// ダウンロード中はロック.
			if( !m_Downloader.OnSceneChange() ){
				return false;
			}
		}
		
		if( m_Loader != null ){
			// 読み込み中はロック.
			if( !m_Loader.OnSceneChange() ){
				return false;
			}
		}
		return true;
	}


	//===========================================.
	// 初期化.
	//===========================================.
	public override void Initialize()
	{
		if (isInitialized ) {return;}
		base.Initialize();

		DontDestroyOnLoad(this);				// ロード時に破棄しない.

		m_Downloader = CreateDownloader();		// ダウンローダーの生成.
		m_Loader = CreateLoader(m_Downloader);	// ローダーの生成.
	}

	//=====================================.
	// 更新処理.
	//=====================================.
	protected override void Update()
	{
		if( m_Downloader == null || m_Loader == null ){
			return;
		}

		if( m_Downloader.Update() ){
			return;
		}

		if( m_Loader.Update() ){
			return;
		}
	}
	
	//==================================.
	// ダウンローダーのオーバーライド可能な生成.
	//==================================.
	protected virtual sysAssetDownloader CreateDownloader()
	{
		sysAssetDownloader result = new sysAssetDownloader();
		if( result != null ){
			result.Initialize (this);
		}
		return result;
	}
	//==================================.
	// ローダーのオーバーライド可能な生成.
	//==================================.
	protected virtual sysAssetLoader CreateLoader(sysAssetDownloader downloader)
	{
		sysAssetLoader result = new sysAssetLoader();
		if( result != null ){
			result.Initialize (this, downloader);
		}
		return result;
	}
	//==================================.
	// ZIPパスワードを取得.
	//==================================.
	public virtual string GetZipPass()
	{
		Debug.LogError("!!!!!! 個の呼び出しは無効です!!!!! ");
		return null;
	}
	//==================================.
	// 共有キーを取得.
	//==================================.
	public virtual sysCipher.SharedKey GetSharedKey()
	{
		Debug.LogError("!!!!!! 個の呼び出しは無効です!!!!! ");
		return null;
	}
	
// ダウンローダー.
    protected sysAssetDownloader m_Downloader = null;
 
// ローダー.   
    protected sysAssetLoader m_Loader = null;
	
	
	//=============================================.
	// ダウンローダー情報の取得.
	//=============================================.
	public sysAssetDownloader GetDownloader(){
		return m_Downloader;
	}
	//=============================================.
	// ローダー情報の取得.
	//=============================================.
	public sysAssetLoader GetLoader(){
		return m_Loader;
	}
	
	//==================================.
	// 状態取得.
	//==================================.
	public bool IsBusy() {
		return (m_Downloader.IsBusy() || m_Loader.IsBusy());
	}
	public bool IsDownloading() {
		return (m_Downloader.IsBusy());
	}
	public bool IsLoading() {
		return (m_Loader.IsBusy());
	}
	
	//======================================.
	// インターフェース.
	//======================================.
	#region[Interface].
	//==================================.
	// ステート情報.
	//==================================.
    public enum State
    {
   	 	NONE = -1,		// 無効値.
    	WAIT = 0,		// 待機.
    	CANCEL,			// キャンセル.
    	DOWNLOAD,		// ダウンロード中.
    	DOWNLOADED,		// ダウンロード済み.
    	LOAD_CHECK,		// ロードしても良いかのチェック.
    	LOAD,			// ロード中.
    	LOADED,			// ロード済み.
    	COMPLETE,		// 完了.
    	ERROR,			// エラー.
    }

	//===============================.
	// コールバック.
	//===============================.
	public delegate void Callback( IRequestInfo req, sysError e );

	//===============================.
	// ダウンロード/ロード処理のリクエスト情報を保持する基底インターフェース.
	//===============================.
	public enum Type
	{
		NONE = -1,				// 無効値.
		DOWNLOADLIST = 0,		// ダウンロードリスト.
		DOWNLOAD,				// ダウンロード.
		LOAD,					// ロード.
		LOAD_BUILTIN,			// ビルトイン用のロード.
	}
	
	//===============================.
	// フェイズ値.
	//===============================.
	public enum Phase
	{
		NONE = -1,
		BEGIN = 0,	// 開始.
		MAIN,		// 処理中.
		END,		// 終了処理.
		EXIT,		// 終わり(この後WAITに移行するぽよ).
	}
	
	//===============================.
	// Downloader、Loaderで使用するリクエスト情報保持用のインタフェース.
	//===============================.
	public class IRequestInfo
	{
		private Type m_Type = Type.NONE;
		public Type type { get{ return m_Type; } set{ m_Type = value; } }
		public sysError error = sysError.None;
		public State errorState = State.NONE;

		public State state
		{
			get{ return m_State; }
			set{
				m_State = value;
				m_Phase = Phase.BEGIN;
			}
		}
		private State m_State = State.NONE;
		public Phase phase { get{ return m_Phase; } set{ m_Phase = value; } }
		public float progress { get{ return m_Progress; } set{ m_Progress = value; } }
		private Phase m_Phase = Phase.NONE;
		private float m_Progress = 0.0f;
		
		public virtual string name { get { return string.Empty; } set {} }
		
		public bool isRetry { get{ return m_Retry; } }
		private bool m_Retry = false;
		public bool isCancel { get{ return m_Cancel; } }
		private bool m_Cancel = false;
		public bool isUnload { get{ return m_Unload; } }
		private bool m_Unload = false;
		public bool isError { get { return m_State == State.ERROR; } }
		public bool isBusy { get { return !isComplete; } }
		public bool isComplete { get { return m_State == State.COMPLETE; } }

		public Callback callback = null;
		
		public virtual void Unload() {
			Unload (true);
		}
		public virtual void Unload(bool unloadAllLoadedsObjects) {
			Cancel();
			m_Unload = true;
		}
		
		public virtual void Cancel() {
			m_Cancel = true;
		}
		
		
		// ステータスをエラーに設定.
		public void NextStateError() {
			this.errorState = state;
			state = State.ERROR;
		}
		
		// リトライ要望.
		public void Retry() {
			m_Retry = true;
		}
		public void NextStateRetry() {
			this.state = this.errorState;
			m_Retry = false;
			error = sysError.None;
			errorState = State.NONE;
		}
	}
	
	//===================================================.
	// LoaderもしくはDownloaderで使用するリクエスト情報保持バッファー.
	//===================================================.
	public class RequestBuffer
	{
		public class Param {
			public int hash = 0;
			public string key = string.Empty;
			public IRequestInfo req = null;
			public int inc = 1;
			public Param(string _key, IRequestInfo _req)
			{
				this.key = _key;
				this.hash = _key.GetHashCode();
				req = _req;
				inc = 1;
			}
		}
		private List<Param> list = new List<Param>();
		
		public void Unload() {
			Unload(true);
		}
		public void Unload(bool unloadAllLoadedsObjects) {
			for (int i = 0; i < list.Count; ++i) {
				list[i].req.Unload(unloadAllLoadedsObjects);
			}
			list.Clear();
		}
		public void Clear() {
			list.Clear();
		}

		public void Add( string key, IRequestInfo req )
		{
			if( req == null ){
				return;
			}
			Param param = _GetParam(key);
			if( param == null ){
				list.Add( new Param(key, req) );
			} else {
				param.inc++;
			}
		}
		
		public void Remove( string key ) {
			Remove( key, true );
		}

		/// <summary>
		/// reqを削除する. unloadAllLoadedsObjects=falseでアンロードし、該当のリソースが使われなくなったときはunloadUnusedAssetsで破棄する.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="unloadAllLoadedsObjects"></param>
		public void Remove( string key, bool unloadAllLoadedsObjects ) {
			Param param = _GetParam(key);
			if( param != null ){
				param.inc--;
				if( param.inc < 1 ){
					param.req.Unload( unloadAllLoadedsObjects );
					list.Remove( param );
				}
			}
		}
		
		private Param _GetParam( string key )
		{
			int hashCode = key.GetHashCode();
			for( int i = 0; i < list.Count; i++ ){
				if( list[i].hash == hashCode ){
					return list[i];
				}
			}
			return null;
		}
		
		public IRequestInfo GetBase( string key )
		{
			int hashCode = key.GetHashCode();
			for( int i = 0; i < list.Count; i++ ){
				if( list[i].hash == hashCode ){
					return list[i].req;
				}
			}
			return null;
		}
		
		public sysAssetLoader.RequestInfo Get( string key )
		{
			return (GetBase(key) as sysAssetLoader.RequestInfo);
		}

		
		public sysAssetLoader.LoadedInfo GetLoadedInfo( string key )
		{
			sysAssetLoader.RequestInfo req = Get(key);
			if( req != null ){
				return req.info;
			}
			return null;
		}
		
		public bool IsLoaded() {
			for (int i = 0; i < list.Count; ++i) {
				if( list[i].req.isBusy ){
					return false;
				}
			}
			return true;
		}
		public bool IsBusy() {
			return !IsLoaded();
		}
	}

	public virtual bool OnDownloadingList( Phase phase ){return true;}
	public virtual void OnDownloadList_Begin( IRequestInfo req ){sysDebugMenu.Log("OnDownloadList_Begin > "+req.name);}
	public virtual void OnDownloadList_Main( IRequestInfo req ){}
	public virtual void OnDownloadList_End( IRequestInfo req ){sysDebugMenu.Log("OnDownloadList_End > "+req.name);}
	
	public virtual bool OnDownloading( Phase phase ){return true;}
	public virtual void OnDownload_Request( IRequestInfo req ){}
	public virtual void OnDownload_Begin( IRequestInfo req ){sysDebugMenu.Log("OnDownload_Begin > "+req.name);}
	public virtual void OnDownload_Main( IRequestInfo req ){}
	public virtual void OnDownload_End( IRequestInfo req ){sysDebugMenu.Log("OnDownload_End > "+req.name);}

	public virtual bool OnLoading( Phase phase ){return true;}
	public virtual void OnLoad_Begin( IRequestInfo req ){sysDebugMenu.Log("OnLoad_Begin > "+req.name);}
	public virtual void OnLoad_Main( IRequestInfo req ){}
	public virtual void OnLoad_End( IRequestInfo req ){sysDebugMenu.Log("OnLoad_End > "+req.name);}


	public virtual void OnError_Begin( IRequestInfo req ){sysDebugMenu.Log("OnError_Begin > "+req.name);}
	public virtual void OnError_Main( IRequestInfo req ){}
	public virtual void OnError_End( IRequestInfo req ){}
	#endregion
}
