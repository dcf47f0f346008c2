using UnityEngine;
using System.Collections.Generic;

/*
 * ローダー
 */
public class sysLoader
{
	//==============================================================================
	// クラス 定義
	//==============================================================================

	/*
	 * リクエスト情報クラス
	 */
    public class RequestInfo
    {
        public enum Type
        {
            NONE,
            RESOURCE,
            ASSETBUNDLE,
        }

        public  Type                type;
        public  int                 refCount;
        public  System.Type         objectType;
        public  sysResources.RequestInfo    assetBundle;
        public  Object              assetObject;
        private sysJson             __jsonObject;
        public  sysError            _error          = sysError.None;
        public  string              key             = string.Empty;
        public  string              objectName      = string.Empty;

        /*
        * コンストラクタ
        */
        public RequestInfo(string _key, sysResources.RequestInfo _assetBundle)
        {
            this.type           = Type.ASSETBUNDLE;
            // A new entry starts with one reference, held by the caller that created it.
            this.refCount       = 1;
            this.key            = _key;
            this.assetBundle    = _assetBundle;
            this.__jsonObject   = null;
        }

        public sysError error
        {
            get
            {
                // Only ASSETBUNDLE entries read their error from assetBundle, and the constructor
                // always sets that type.
                if (type == Type.ASSETBUNDLE)   { return assetBundle.error; }
                else                            { return _error; }
            }
        }

        public bool isError
        {
            get
            {
                if(type == Type.ASSETBUNDLE)    { return assetBundle.isError; }
                else                            { return error.isError; }
            }
        }

        public Object       asset
        {
            get
            {
                if(type == Type.ASSETBUNDLE)
                {
                    if (assetObject == null)
                    {
                        // Loads the named object on first access and caches it; Unload clears the
                        // cache.
                        assetObject = this.LoadObject(objectName, objectType);
                    }
                }

                return assetObject;
            }
        }

        public sysJson      json
        {
            get
            {
                if (__jsonObject == null)
                {
                    TextAsset textAsset = asset as TextAsset;
                    if(textAsset != null    ){ __jsonObject = new sysJson(textAsset.text); }
                }

                return __jsonObject;
            }
            // Any assignment only clears the cache; the assigned value is discarded.
            set
            {
                __jsonObject = null;
            }
        }

        /*
         * アンロード
         */
        public void Unload()
        {
            if (this.assetBundle != null)
            {
                this.assetBundle.Unload();
            }

            this.assetObject            = null;
            this.__jsonObject           = null;
        }

        /*
         * ロードが完了
         */
        public bool IsLoaded()
        {
            // An entry without a bundle counts as loaded.
            if(assetBundle != null && assetBundle.isBusy == true){ return false; }
            return true;
        }
        
        /*
         * アセット取得
         */
        public Object LoadObject(string objectName, System.Type type, bool cache)
        {
            if(assetBundle != null)
            {
                return assetBundle.LoadObject(objectName, type, cache);
            }

            return null;
        }
        public Object LoadObject(string objectName, System.Type type)
        {
            return LoadObject(objectName, type, false);
        }
    }

	//==============================================================================
	// 変数
	//==============================================================================
    List<RequestInfo> m_RequestInfo = new List<RequestInfo>();

	//==============================================================================
	// 関数
	//==============================================================================

	/*
	 * コンストラクタ
	 */
	public sysLoader()
	{		
	}

	/*
	 * 初期化
	 */
	public void Initialize()
	{
        // Drops entries without unloading them, unlike Release.
        m_RequestInfo.Clear();
	}

	/*
	 * 解放
	 */
	public void Release()
	{
		for(int i = 0; i < m_RequestInfo.Count; i++)
		{
            RequestInfo info = m_RequestInfo[i];
            // Unloads every entry whatever its reference count.
            info.Unload();
		}

		m_RequestInfo.Clear();
	}
	
    /*
     * ファイルロード
     */
    public RequestInfo RequestFile(int language, bool union, string key, string filePath)
    {
        // A repeated key only adds a reference and ignores the new path; the first request's file
        // is kept.
        RequestInfo info = GetRequestInfo(key);
        if (info != null)
        {
            info.refCount++;
        }
        else
        {
            sysResources.RequestInfo abinfo = sysMonoSingleton<sysResources>.instance.Load(language, union, filePath, null, false);
            // If the load returns null, nothing is recorded and null is returned.
            if (abinfo != null)
            {
                info = new RequestInfo(key, abinfo);
                m_RequestInfo.Add(info);
            }
        }

        return info;
    }
    public RequestInfo RequestCommonFile(int language,  string key,     string filePath)    { return RequestFile(language, true,  key, filePath); }
    public RequestInfo RequestCommonFile(string         key,            string filePath)    { return RequestFile(sysLanguage.NONE, true,  key, filePath); }
    public RequestInfo RequestFile(int language,        string key,     string filePath)    { return RequestFile(language, false, key, filePath); }
    public RequestInfo RequestFile(string key,                          string filePath)    { return RequestFile(sysLanguage.NONE, false, key, filePath); }

    /*
     * ファイルロード + オブジェクト
     */
    public RequestInfo RequestFile(int language, bool union, string key, string filePath, string objectName, System.Type objectType)
    {
        RequestInfo info = GetRequestInfo(key);
        if (info != null)
        {
            info.refCount++;
        }
        else
        {
            sysResources.RequestInfo abinfo = sysMonoSingleton<sysResources>.instance.Load(language, union, filePath, null, true);
            if (abinfo != null)
            {
                info = new RequestInfo(key, abinfo);
                if (info != null)
                {
                    info.objectName = objectName;
                    info.objectType = objectType;
                }
                m_RequestInfo.Add(info);
            }
        }

        return info;
    }
    public RequestInfo RequestCommonFile(int language,  string key,     string filePath, string objectName, System.Type objectType)    { return RequestFile(language, true,  key, filePath, objectName, objectType); }
    public RequestInfo RequestCommonFile(string         key,            string filePath, string objectName, System.Type objectType)    { return RequestFile(sysLanguage.NONE, true,  key, filePath, objectName, objectType); }
    public RequestInfo RequestFile(int language,        string key,     string filePath, string objectName, System.Type objectType)    { return RequestFile(language, false, key, filePath, objectName, objectType); }
    public RequestInfo RequestFile(string key,                          string filePath, string objectName, System.Type objectType)    { return RequestFile(sysLanguage.NONE, false, key, filePath, objectName, objectType); }

    /*
     * アセットロード
     */
    public RequestInfo RequestObject(string key, string filePath, string objectName, System.Type objectType)
    {
        // RequestFile checks the key again; on a new key the count is raised only once.
        RequestInfo info = GetRequestInfo(key);
        if (info != null)
        {
            info.refCount++;
        }
        else
        {
            info = RequestFile(key, filePath, objectName, objectType);
        }

        return info;
    }

    /*
     * ビルトインリソースのロード
     */
    public RequestInfo RequestResource(string key, string filePath, System.Type objectType)
    {
        RequestInfo info = GetRequestInfo(key);
        if (info != null)
        {
            info.refCount++;
        }
        else
        {
            sysResources.RequestInfo abinfo = sysMonoSingleton<sysResources>.instance.LoadBuiltin(filePath, objectType, null, false);
            if (abinfo != null)
            {
                info = new RequestInfo(key, abinfo);
                m_RequestInfo.Add(info);
            }
        }

        return info;
    }

    /*
     * リクエスト情報削除
     */
    public void RemoveRequestInfo(RequestInfo info)
    {
        if(info != null)
        {
            info.refCount--;
            // Unloads only when the last reference is released; removing a key that does not exist
            // does nothing.
            if(info.refCount == 0)
            {
                info.Unload();
                m_RequestInfo.Remove(info);
            }
        }
    }
    public void RemoveRequestInfo(string key)
    {
        RemoveRequestInfo(GetRequestInfo(key));
    }

    /*
     * リクエスト情報の取得
     */
    public RequestInfo GetRequestInfo(string key)
    {
        for(int i = 0; i < m_RequestInfo.Count; i++)
        {
            // Linear search by exact key; the first match wins.
            if(m_RequestInfo[i].key == key)
            {
                return m_RequestInfo[i];
            }
        }

        return null;
    }

    /*
     * 全てのリクエスト情報のロードが終わったか
     */
    public bool IsLoaded()
    {
        for(int i = 0; i < m_RequestInfo.Count; i++)
        {
            if(m_RequestInfo[i].IsLoaded() == false)
            {
                return false;
            }
        }

        return true;
    }
    public bool IsLoaded(string key)
    {
        RequestInfo info = GetRequestInfo(key);
        if(info != null)
        {
            return info.IsLoaded();
        }

        // An unknown key counts as not loaded, so waiting on it never ends.
        return false;
    }
    public bool IsLoaded(string[] keys)
    {
        // An empty array counts as loaded.
        for(int i = 0; i < keys.Length; i++)
        {
            if (IsLoaded(keys[i]) == false){ return false; }
        }

        return true;
    }
}
