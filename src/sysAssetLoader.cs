/*
 * Queues and runs asset loads from downloaded storage files, pack files, StreamingAssets and
 * Resources, and tracks everything loaded by reference count. Callers create a RequestInfo through
 * Load, LoadPack or the Bg variants, then poll Update, which moves the head of the foreground or
 * background queue through LOAD_CHECK, LOAD, LOADED and ERROR states and starts one coroutine per
 * source on the sysAsset host. Results are registered in m_LoadedInfos under the file name, or
 * bundle@entry for packs. When the last reference drops and the entry is cacheable, it moves to
 * m_LoadedCache so a later request can revive it without rereading. OnSceneChange unloads entries
 * not marked dontDestroy and trims the cache.
 */
using UnityEngine;

using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

//----------------------------------------------------------------------
// sysAssetLoader
//----------------------------------------------------------------------
public class sysAssetLoader
{
	/// <summary>
	/// 50 * 1024 * 1024 = 52,428,800 bytes. OnSceneChange compares the summed info.size of cached
	/// entries with this limit. Sizes come from the download record, so entries loaded without one
	/// count as zero.
	/// </summary>
	private const long LOADEDCACHE_SIZE_MAX = 50 * 1024 * 1024;

	/// <summary>
	/// When true (the default), released entries whose cache flag is set are parked in
	/// m_LoadedCache, and lookups check that cache before loading again. When false, released
	/// entries are freed at once, and UpdateLoad_Load forces a GC at the start and end of each
	/// load.
	/// </summary>
	private bool m_SafeDisable = true;

	private sysAsset m_Asset;
	private sysAssetDownloader m_Downloader;
	private float m_LoadTime;
	/// <summary>
	/// Foreground queue. Only index 0 is advanced per Update, so requests finish in the order they
	/// were added.
	/// </summary>
	private List<RequestInfo> m_LoadRequests = new List<RequestInfo>();
	/// <summary>
	/// Background queue. _UpdateBgLoadImpl runs it only when the foreground queue is empty, and it
	/// loads data only so it can be parked in the cache.
	/// </summary>
	private List<RequestInfo> m_BgLoadRequests = new List<RequestInfo>();
	/// <summary>
	/// Live entries keyed by file name or bundle@entry; each holds the payload and the count of
	/// requests using it.
	/// </summary>
	private Dictionary<string, LoadedInfo> m_LoadedInfos = new Dictionary<string, LoadedInfo>();
	/// <summary>
	/// Unreferenced entries kept for reuse, under the same keys as m_LoadedInfos. Their timestamps
	/// drive oldest-first eviction.
	/// </summary>
	private Dictionary<string, LoadedCache> m_LoadedCache = new Dictionary<string, LoadedCache>();
	/// <summary>
	/// Objects pulled out by LoadObject and LoadObjects, keyed by the type's full name, a dash and
	/// the path. OnSceneChange clears it.
	/// </summary>
	private Dictionary<string, UnityEngine.Object> m_ObjectCache = new Dictionary<string, UnityEngine.Object>();
	
	/// <summary>
	/// Picks the coroutine that UpdateLoad_Load starts. Only STORAGE and STORAGE_PACK go through
	/// the downloader checks.
	/// </summary>
	public enum LoadSrc
	{
		DEBUG_FILE,
		STORAGE,
		STREAMING_ASSET,
        STORAGE_PACK,
		BUILTIN,
		BUILTIN_FILE,
	}
	/// <summary>
	/// One loaded resource. The AddLoadedInfo overloads fill at most one of unityObject, byteArray
	/// and assetBundle; the builtin folder case fills none.
	/// </summary>
	public class LoadedInfo
	{
		public LoadSrc loadSrc = LoadSrc.STORAGE;
		public string path = string.Empty;
		public string name = string.Empty;
		public bool dontDestroy;

		public int refCount;

		public UnityEngine.Object unityObject;
		public byte[] byteArray;
		public AssetBundle assetBundle;

		public bool cache;
		public long size;

		/// <summary>
		/// False once refCount reaches zero. Cached entries also read as invalid, so GetText,
		/// GetObject and LoadObject return null for them until they are revived.
		/// </summary>
		public bool isValid
		{
			get { return refCount > 0; }
		}
		public void RefInc() { refCount ++; }
		/// <summary>
		/// Returns true only when the count lands exactly on zero. Another call after that goes
		/// negative and returns false, so a plain Unload does not release the entry twice.
		/// </summary>
		public bool RefDec()
		{
			refCount --;
			return (refCount == 0)? true:false;
		}
		public void Release()
		{
			Release(true);
		}
		/// <summary>
		/// Clears the counts and drops the payload references. The bundle is unloaded with the
		/// given flag; true also destroys objects already taken from it.
		/// </summary>
		public void Release(bool unloadAllLoadedObjectcs)
		{
			refCount = 0;
			size = 0;

			byteArray = null;
			unityObject = null;
			if(assetBundle != null) {
				assetBundle.Unload(unloadAllLoadedObjectcs);
				assetBundle = null;
			}
		}
	}
	/// <summary>
	/// Wrapper for a parked entry. timestamp is set once, when AddLoadedCache first stores the
	/// entry, and ClearLoadedCache sorts by it.
	/// </summary>
	public class LoadedCache
	{
		public LoadedInfo info;
		public long timestamp;
	}

	/// <summary>
	/// State of one load request. For packs, reqfiles keeps the entry names as requested, while
	/// loadfiles shrinks as entries are found or read. info_packs collects one LoadedInfo per
	/// entry, and info ends up on the last one handled.
	/// </summary>
	public class RequestInfo : sysAsset.IRequestInfo
	{
		sysAssetLoader m_Loader;

		public sysAssetDownloader.DownloadCache download;

		public string[] reqfiles;
		public List<string> loadfiles;

		public LoadedInfo info;
		public List<LoadedInfo> info_packs;

		LoadSrc m_LoadSrc = LoadSrc.STORAGE;
		string m_Path = string.Empty;
		string m_Name = string.Empty;

		public bool cache;
		public bool background;

		public RequestInfo(sysAssetLoader loader) { m_Loader = loader; }

		public sysAssetLoader loader { get { return m_Loader; } }

		public LoadSrc loadSrc
		{
			get { return m_LoadSrc; }
			set { m_LoadSrc = value; }
		}
		public string path
		{
			get { return m_Path; }
			set { m_Path = value; }
		}
		public override string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}
		public UnityEngine.Object unityObject
		{
			get { return (info != null)? info.unityObject:null; }
		}
		public byte[] byteArray
		{
			get { return (info != null)? info.byteArray:null; }
		}
		public AssetBundle assetBundle
		{
			get { return (info != null)? info.assetBundle:null; }
		}

		public string GetText()
		{
			return m_Loader.GetText(info);
		}
		/// <summary>
		/// Searches the pack entries by bundle@entry. For example, name "ui" and objectName "text"
		/// looks for "ui@text". Returns an empty string when no entry matches; GetText can still
		/// return null for a matching entry with no text payload.
		/// </summary>
		public string GetPackText(string objectName)
		{
			if(info_packs != null) {
				string findPackName = name + "@" + objectName;
				for(int i = 0; i < info_packs.Count; i ++) {
					if(info_packs[i].name == findPackName)
						return m_Loader.GetText(info_packs[i]);
				}
			}
			return string.Empty;
		}
		public T GetObject<T>() where T : UnityEngine.Object
		{
			return m_Loader.GetObject<T>(info);
		}
		public T LoadObject<T>(string objectName) where T : UnityEngine.Object
		{
			return m_Loader.LoadObject<T>(info, objectName);
		}
		public T[] LoadObjects<T>() where T : UnityEngine.Object
		{
			return m_Loader.LoadObjects<T>(info);
		}

		/// <summary>
		/// Drops one reference per pack entry, or one for the single info, then clears both fields
		/// so a second call releases nothing more here.
		/// </summary>
		public override void Unload(bool unloadAllLoadedsObjects)
		{
			base.Unload(unloadAllLoadedsObjects);
			if(info_packs != null) {
				for(int i = 0; i < info_packs.Count; i ++)
					m_Loader.Unload(info_packs[i], unloadAllLoadedsObjects);
				info_packs = null;
			} else
			if(info != null) {
				m_Loader.Unload(info, unloadAllLoadedsObjects);
			}
			info = null;
		}
	}

    /// <summary>
    /// Carries the input bytes, key material and output between a coroutine and a sysThreadManager
    /// job. out_bytes stays null until the worker method fills it.
    /// </summary>
    public class ThreadObject
    {
        public string pass;
        public sysCipher.SharedKey security;
        public byte[] in_bytes;
        public byte[] out_bytes;

        public ThreadObject(string _pass, sysCipher.SharedKey _security, byte[] _src)
        {
            pass = _pass;
            security = _security;
            in_bytes = _src;
            out_bytes = null;
        }
    }

	/// <summary>
	/// Compared in DecodeBinary with the payload's first eight bytes read as a long; a match sends
	/// the payload to AssetBundle.LoadFromMemoryAsync.
	/// </summary>
	private static long ASSETBUNDLE_UNITYWEB = 7090169367520439893L;
	private static long ASSETBUNDLE_UNITYRAW = 6287397236383510101L;
	private static long ASSETBUNDLE_UNITYFS = 23439910525038165L;

	/// <summary>
	/// Set after loads and cache changes. The next Update samples GC.GetTotalMemory once and clears
	/// the flag.
	/// </summary>
	public bool memCheck
	{
		get { return m_MemCheck; }
		set { m_MemCheck = value; }
	}
	private bool m_MemCheck;
	private int m_MemSize;
	/// <summary>
	/// Whole megabytes, truncated. For example, 157,286,400 bytes / 1,048,576 gives 150.
	/// </summary>
	public int memSize {
		get { return (int)(m_MemSize / 1048576f); }
	}
	private int m_MemSizePeek;
	public int memSizePeek {
		get { return (int)(m_MemSizePeek / 1048576f); }
	}
	/// <summary>
	/// Set in Initialize to a fifth of SystemInfo.systemMemorySize, which Unity reports in
	/// megabytes; for example, 4096 gives 819.
	/// </summary>
	private int m_MemSizeMax;
	public int memSizeMax {
		get { return m_MemSizeMax; }
	}

	public bool OnSceneChange()
	{
		// If any request was still queued, this only flags them as cancelled and returns false, so
		// nothing is unloaded until a later call finds both queues empty.
		if(Cancel())
			return false;

		// Entries are collected first because Unload removes them from m_LoadedInfos, and changing
		// the dictionary inside the foreach would throw.
		List<LoadedInfo> list = new List<LoadedInfo>();
		foreach(KeyValuePair<string, LoadedInfo> info in m_LoadedInfos) {
			if(info.Value.dontDestroy == false)
				list.Add(info.Value);
		}
		foreach(LoadedInfo info in list) {
			// force ignores reference counts. Cacheable entries still move to the cache while
			// m_SafeDisable is on, and objects taken from bundles are kept because unloadAll is
			// false.
			Unload(info, false, true);
		}

		ClearObjectCache();

		// Only when the parked data passes the limit does ClearLoadedCache drop the older half.
		if(GetLoadedCacheSize() > LOADEDCACHE_SIZE_MAX) ClearLoadedCache();

		return true;
	}

	public void Initialize(sysAsset asset, sysAssetDownloader downloader)
	{
		// Must run before Update or any load, because LOAD_CHECK calls m_Downloader and every load
		// coroutine runs on m_Asset.
		m_Asset = asset;
        m_Downloader = downloader;
		m_MemSizeMax = SystemInfo.systemMemorySize / 5;
	}

	public void Reset()
	{
	}
	public void Release()
	{
	}

	public bool Update()
	{
		// GC.GetTotalMemory(false) reads the managed heap without forcing a collection; the peak
		// only ever grows until a cache clear resets it.
		if(m_MemCheck) {
			m_MemCheck = false;
			m_MemSize = (int)GC.GetTotalMemory(false);
			m_MemSizePeek = (m_MemSize > m_MemSizePeek)? m_MemSize:m_MemSizePeek;
		}
		// True while work was done this call, false when both queues are idle.
		if(UpdateLoad())return true;
		return false;
	}

	private bool UpdateLoad()
	{
		bool bgLoad = true;
		// While the head background request has moved past LOAD_CHECK, foreground loading is held
		// back so the two do not interleave.
		if(m_BgLoadRequests.Count > 0)
		if(m_BgLoadRequests[0].state != sysAsset.State.LOAD_CHECK) bgLoad = false;

		// _UpdateLoadImpl returns false only when the foreground queue is empty, so background
		// requests advance only then.
		if(bgLoad && _UpdateLoadImpl(m_LoadRequests))
			return true;

		if(_UpdateBgLoadImpl(m_BgLoadRequests))
			return true;

		return false;
	}
	
	private bool _UpdateLoadImpl(List<RequestInfo> list)
	{
		// An empty queue ends a loading run. EXIT fires once and m_LoadTime goes back to zero,
		// which marks that no run is active.
		if(list.Count == 0) {
			if(m_LoadTime > 0.0f) {
				OnLoading(sysAsset.Phase.EXIT);
				m_LoadTime = 0.0f;
			}
			return false;
		}
		if(m_LoadTime == 0.0f) {
			// If the host refuses BEGIN, m_LoadTime stays zero and BEGIN is offered again on the
			// next call.
			if(OnLoading(sysAsset.Phase.BEGIN) == false) return true;
		}
		m_LoadTime += Time.deltaTime;
		
		RequestInfo req = list[0];
		// Null entries are dropped one per call.
		if(req == null) {
			list.RemoveAt(0);
			return true;
		}
		
		bool doFlow = false;
		// doFlow lets a request pass through several states in one call, for example from LOAD/END
		// straight into LOADED and its callback.
		do {
			doFlow = false;
			switch(req.state)
			{
			//----------------------------------------------
			case sysAsset.State.CANCEL:
				// A cancelled request that was marked for unloading gives up its info with
				// unloadAll true before it leaves the queue.
				if(req.isUnload) Unload(req.info, true);
				
				list.Remove(req);
				break;
			//----------------------------------------------
			case sysAsset.State.LOAD_CHECK:
				// cancelflag
				if(req.isCancel) {
					// Returning here skips the rest of the loop and the OnLoading MAIN call; the
					// CANCEL case runs on the next Update.
					doFlow = true;
					req.state = sysAsset.State.CANCEL;
					return true;
				}
				
				// downlaod check
				if(req.loadSrc == LoadSrc.STORAGE || req.loadSrc == LoadSrc.STORAGE_PACK) {
                    // A non-null result keeps the request in LOAD_CHECK, and it is checked again
                    // on every call. Once that clears, a missing download record ends the request
                    // with RESOURCES_FILENOTFOUND.
                    if(m_Downloader.DownloadNessesary(req.name) != null)
                        break;

                    req.download = m_Downloader.GetDownloadCache(req.name);
                    if(req.download == null) {
						req.NextStateError();
						req.error = sysError.Code.RESOURCES_FILENOTFOUND;
						req.error.subText = req.name;
						break;
					}
				}
				
				// LOAD starts an actual read. LOADED skips the read because everything was already
				// loaded or revived from the cache.
				sysAsset.State state = sysAsset.State.LOAD;
				// Each entry found live or cached takes a reference and leaves loadfiles. For
				// example, loadfiles {a, b} with only "name@a" loaded leaves {b}, info_packs {a}
				// and state LOAD.
				if(req.loadSrc == LoadSrc.STORAGE_PACK) {
					for(int i = 0; i < req.loadfiles.Count; i ++) {
						// Loaded entries are keyed by bundle name plus "@" plus entry name, for
						// example "ui@icon". The cache lookup two lines below uses the same
						// key.
						req.info = GetLoadedInfo(req.name + "@" + req.loadfiles[i]);
						if(req.info != null) {
							sysDebugMenu.Log("Loaded > " + req.info.name);
						} else if(m_SafeDisable) {
							LoadedCache cache = GetLoadedCache(req.name + "@" + req.loadfiles[i]);
							if(cache != null) {
								sysDebugMenu.Log("Find Cache > " + cache.info.name);
								req.info = cache.info;
								// Re-registering sets refCount to 0, so the RefInc below makes it
								// exactly 1.
								AddLoadedInfo(cache.info);
								RemoveLoadedCache(cache);
							}
						}
						if(req.info != null) {
							req.info.cache = req.cache;
							req.info.RefInc();
							
							// The decrement keeps i on the element that shifted into the removed
							// slot.
							req.loadfiles.RemoveAt(i);
							i --;
							if(req.info_packs == null)
								req.info_packs = new List<LoadedInfo>();
							req.info_packs.Add(req.info);
						}
						if(req.loadfiles.Count == 0) {
							state = sysAsset.State.LOADED;
						}
					}
				} else {
					req.info = GetLoadedInfo(req.name);
					if(req.info != null) {
						sysDebugMenu.Log("Loaded > " + req.info.name);
					} else if(m_SafeDisable) {
						LoadedCache cache = GetLoadedCache(req.name);
						if(cache != null) {
							sysDebugMenu.Log("Find Cache > " + cache.info.name);
							req.info = cache.info;
							AddLoadedInfo(cache.info);
							RemoveLoadedCache(cache);
						}
					}
					if(req.info != null) {
						req.info.cache = req.cache;
						req.info.RefInc();
					
						state = sysAsset.State.LOADED;
					}
				}
				req.state = state;
				break;
			//----------------------------------------------
			case sysAsset.State.LOAD:
				doFlow = UpdateLoad_Load(req);
				break;
			//----------------------------------------------
			case sysAsset.State.LOADED:
				// The state becomes COMPLETE before the callback, and the request is still at the
				// head of the queue while the callback runs.
				req.state = sysAsset.State.COMPLETE;
				if(req.callback != null)
					req.callback(req, sysError.None);
				
				list.Remove(req);
				
				// Marks the heap for sampling on the next Update.
				m_MemCheck = true;
				break;
			//----------------------------------------------
			case sysAsset.State.ERROR:
				doFlow = Update_Error(req);
				break;
			}
		} while(doFlow);

		// MAIN is reported on every working call. A false return skips the END notice for that
		// call.
		if(OnLoading(sysAsset.Phase.MAIN) == false) return true;

		// END fires on the call that empties the queue; EXIT follows on the next call that finds
		// it empty.
		if(list.Count == 0 && m_LoadTime > 0.0f) {
			OnLoading(sysAsset.Phase.END);
		}
		
		return true;
	}

	/// <summary>
	/// Background loading has no OnLoading or OnLoad hooks and no error phases. A failure, or data
	/// already present, just drops the request.
	/// </summary>
	private bool _UpdateBgLoadImpl(List<RequestInfo> list)
	{
		if(list.Count == 0)
			return false;
		
		RequestInfo req = list[0];
		if(req == null) {
			list.RemoveAt(0);
			return true;
		}
		
		bool doFlow = false;
		do {
			doFlow = false;
			switch(req.state)
			{
			//----------------------------------------------
			case sysAsset.State.CANCEL:
				list.Remove(req);
				break;
			//----------------------------------------------
			case sysAsset.State.LOAD_CHECK:
				// downlaod check
				if(req.loadSrc == LoadSrc.STORAGE || req.loadSrc == LoadSrc.STORAGE_PACK) {
                    // Background requests do not wait for downloads. With no download record, the
                    // request is cancelled outright.
                    req.download = m_Downloader.GetDownloadCache(req.name);
                    if(req.download == null) {
						req.Cancel();
						req.state = sysAsset.State.CANCEL;
						break;
					}
				}
				
				sysAsset.State state = sysAsset.State.LOAD;
				// Entries already live or cached leave loadfiles without taking a reference, and
				// the request is cancelled once none remain.
				if(req.loadSrc == LoadSrc.STORAGE_PACK) {
					for(int i = 0; i < req.loadfiles.Count; i ++) {
						req.info = GetLoadedInfo(req.name + "@" + req.loadfiles[i]);
						if(req.info == null) {
							LoadedCache cache = GetLoadedCache(req.name + "@" + req.loadfiles[i]);
							if(cache != null) {
								req.info = cache.info;
							}
						}
						if(req.info != null) {
							req.loadfiles.RemoveAt(i);
							i --;
						}
						if(req.loadfiles.Count == 0) {
							req.Cancel();
						}
					}
				} else {
					// Already present means nothing to preload, so the request is flagged as
					// cancelled.
					req.info = GetLoadedInfo(req.name);
					if(req.info != null || GetLoadedCache(req.name) != null) {
						req.Cancel();
					}
				}
				// Even a cancelled request is set to LOAD here. The BEGIN phase of UpdateLoad_Load
				// sees isCancel and turns it into CANCEL without starting a read.
				req.state = state;
				break;
			//----------------------------------------------
			case sysAsset.State.LOAD:
				doFlow = UpdateLoad_Load(req);
				break;
			//----------------------------------------------
			case sysAsset.State.LOADED:
				req.state = sysAsset.State.COMPLETE;
				if(req.callback != null)
					req.callback(req, sysError.None);
				
				list.Remove(req);
				// Gives back the reference the load took. With cache set, as the Bg methods pass,
				// and m_SafeDisable on, the entry is parked in m_LoadedCache for a later
				// foreground load.
				req.Unload(true);
				break;
			//----------------------------------------------
			case sysAsset.State.ERROR:
				// Background errors skip Update_Error and its hooks entirely.
				list.Remove(req);
				break;
			}
		} while(doFlow);

		return true;
	}
	
	/// <summary>
	/// Runs the LOAD state in phases. BEGIN starts the source coroutine and moves to MAIN; MAIN
	/// polls while the coroutine either sets req.error or moves the phase to END; END marks the
	/// request LOADED. Only END returns true, so the caller handles LOADED in the same call.
	/// </summary>
	protected virtual bool UpdateLoad_Load(RequestInfo req)
	{
		switch(req.phase) {
		// InProgress
		//----------------------------------------------
		case sysAsset.Phase.BEGIN:
			// Collection here runs only while caching is off.
			if(m_SafeDisable == false) System.GC.Collect();

			if(req.isCancel) {
				req.state = sysAsset.State.CANCEL;
			} else {
				if(req.background == false)
				OnLoad_Begin(req);

				req.phase = sysAsset.Phase.MAIN;
				// Both builtin sources share LoadBuiltin_Task, which picks the Resources folder
				// from loadSrc. DEBUG_FILE always fails.
				switch(req.loadSrc) {
				case LoadSrc.STREAMING_ASSET:
					m_Asset.StartCoroutine(LoadStreamAsset_Task(req));
					break;
				case LoadSrc.STORAGE:
					m_Asset.StartCoroutine(Load_Task(req));
					break;
				case LoadSrc.STORAGE_PACK:
					m_Asset.StartCoroutine(LoadPack_Task(req));
					break;
				case LoadSrc.BUILTIN:
					m_Asset.StartCoroutine(LoadBuiltin_Task(req));
					break;
				case LoadSrc.BUILTIN_FILE:
					m_Asset.StartCoroutine(LoadBuiltin_Task(req));
					break;
				case LoadSrc.DEBUG_FILE:
					m_Asset.StartCoroutine(LoadFile_Task(req));
					break;
				}
			}
			break;
		//----------------------------------------------
		case sysAsset.Phase.MAIN:
			// A background error cancels the request instead of entering the error phases.
			if(req.background) {
				if(req.error.isError) {
					req.Cancel();
					req.state = sysAsset.State.CANCEL;
				}
			} else
			if(req.error.isError) {
				// The request is switched to error handling and OnLoad_End still fires, so the
				// host sees every OnLoad_Begin matched by an end.
				req.NextStateError();
				
				OnLoad_End(req);
			} else {
                OnLoad_Main(req);
            }
            break;
		//----------------------------------------------
		case sysAsset.Phase.END:
			// A cancel flagged during the read still lets the data register. The state then turns
			// to CANCEL after OnLoad_End, and the foreground CANCEL case unloads it only if
			// isUnload is set.
			req.state = sysAsset.State.LOADED;
			if(req.background == false)
			OnLoad_End(req);
				
			if(req.isCancel) req.state = sysAsset.State.CANCEL;
			if(m_SafeDisable == false) System.GC.Collect();
			return true;
		}
		
		return false;
	}
	
	//----------------------------------------------------------------------
	// Load
	//----------------------------------------------------------------------
	private IEnumerator Load_Task(RequestInfo req)
	{
        // Reads the file named by the download record, not by req.path; req.path only supplies the
        // extension. Every failure sets req.error and leaves the phase at MAIN so UpdateLoad_Load
        // sees the error, while success moves the phase to END.
        string path = sysAsset.GetLocalStoragePath(req.download.path);
        long version = (req.download != null) ? req.download.version : 0;
        if(File.Exists(path) == false) {
            req.error = sysError.Code.RESOURCES_FILENOTFOUND;
            req.error.subText = "read error \n " + path;
            yield break;
        }
        // The extension picks the decoding: ".txt" keeps bytes, ".png" builds a texture, none goes
        // through DecodeBinary, and anything else is an error.
        string ext = Path.GetExtension(req.path);
        byte[] byteArray = null;

        sysDebugMenu.Log("storage load > name=" + req.name + ", path=" + path + ", version=" + version);

        // A negative buffer size means chunks of max(fileSize/8, 524288) bytes, one per frame. For
        // example, an 8 MB file reads in eight 1 MB steps, and a 100 KB file in one step.
        yield return m_Asset.StartCoroutine(ReadAsync(path, -1, (byte[] data) => {
            byteArray = data;
        }));
        if(byteArray == null) {
			req.error = sysError.Code.RESOURCES_INVALIDLOAD;
			req.error.subText = "read async error \n " + path;
			byteArray = null;
			yield break;
		}
			
        if(byteArray == null) {
			req.error = sysError.Code.RESOURCES_INVALIDLOAD;
			req.error.subText = "null byte error \n " + path;
			yield break;
		}

        // Text files may be stored as zip or gzip. The first is matched by the whole tag, the
        // second by its magic in the lower 16 bits of the tag. Any other content is kept as raw bytes.
        if(ext == ".txt") {
            // GetFileTag looks at the start of the buffer; the checks below choose zip, gzip or
            // raw text from it.
            int tag = sysFileUtil.GetFileTag(byteArray);
            if(tag == sysFileUtil.ZIP_TAG)
            {
                yield return m_Asset.StartCoroutine(DecodeZip(byteArray, (byte[] data) => {
                    byteArray = data;
                }));
			    if(byteArray == null) {
				    req.error = sysError.Code.RESOURCES_INVALIDLOAD;
				    req.error.subText = "null data error \n " + path;
				    yield break;
			    }
            }
            else
            if((uint)(tag & 0xffff) == (sysFileUtil.GZIP_TAG >> 16))
            {
                yield return m_Asset.StartCoroutine(DecodeGZip(byteArray, (byte[] data) => {
                    byteArray = data;
                }));
                if(byteArray == null)
                {
                    req.error = sysError.Code.RESOURCES_INVALIDLOAD;
                    req.error.subText = "null data error \n " + path;
                    yield break;
                }
            }

            // The text is kept as bytes; GetText decodes it as UTF-8 when asked.
            req.info = AddLoadedInfo(req, path, byteArray);
			req.phase = sysAsset.Phase.END;
		} else
		if(ext == ".png") {
			// The 1x1 size is a placeholder; LoadImage replaces the size and contents with the
			// decoded image.
			Texture2D texture = new Texture2D(1, 1);
			texture.LoadImage(byteArray);

			req.info = AddLoadedInfo(req, path, texture);
			req.phase = sysAsset.Phase.END;
        } else
        if(string.IsNullOrEmpty(ext)) {
            // Files without an extension must start with BINARY_TAG. DecodeBinary then decides
            // between bundle, texture and raw bytes.
            int tag = sysFileUtil.GetFileTag(byteArray);
            if(tag == sysFileUtil.BINARY_TAG) {
                Type result_type = null;
                object result = null;
                yield return m_Asset.StartCoroutine(DecodeBinary(byteArray, (Type t, object v) => {
                    result_type = t;
                    result = v;
                }));
                if(result == null) {
                    req.error = sysError.Code.RESOURCES_INVALIDLOAD;
                    req.error.subText = "null data error \n " + path;
                    byteArray = null;
                    yield break;
                }

                // Matching on the reported type picks the AddLoadedInfo overload that fills the
                // right payload field.
                if(result_type == typeof(AssetBundle)) {
                    req.info = AddLoadedInfo(req, path, result as AssetBundle);
                } else
                if(result_type == typeof(byte[])) {
                    req.info = AddLoadedInfo(req, path, result as byte[]);
                } else
                if(result_type == typeof(Texture2D)) {
                    req.info = AddLoadedInfo(req, path, result as Texture2D);
                } else {
                    req.error = sysError.Code.RESOURCES_INVALIDLOAD;
                    req.error.subText = "unnkown data error \n " + path;
                    byteArray = null;
                    yield break;
                }
            } else {
                req.error = sysError.Code.RESOURCES_INVALIDLOAD;
                req.error.subText = "not binary error \n " + path;
                byteArray = null;
                yield break;
            }
            req.phase = sysAsset.Phase.END;
        } else {
            // The error path leaves the phase at MAIN, where UpdateLoad_Load picks up the error.
            req.error = sysError.Code.RESOURCES_INVALIDLOAD;
            req.error.subText = "unknown extension decode\n " + path;
        }
	}

    /// <summary>
    /// Reads a pack file in three steps: a fixed header of PACKING_HEADERSIZE bytes, then
    /// header.num info records of PACKING_INFOSIZE bytes each, then each requested entry at the
    /// offset and length its record gives. Each entry is decoded through DecodeBinary and
    /// registered under bundle@entry. The FileStream stays open across yields and is closed before
    /// each exit.
    /// </summary>
    private IEnumerator LoadPack_Task(RequestInfo req)
    {
        string path = sysAsset.GetLocalStoragePath(req.download.path);
        long version = (req.download != null) ? req.download.version : 0;
        if (File.Exists(path) == false) {
            req.error = sysError.Code.RESOURCES_FILENOTFOUND;
            req.error.subText = "read error \n " + path;
            yield break;
        }

        byte[] byteArray = null;

        sysDebugMenu.Log("pack load > name=" + req.name + ", path=" + path + ", version=" + version);

        FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
        // ReadAsync calls back only when the requested range fits in the file, so a file shorter
        // than the header leaves byteArray null.
        yield return m_Asset.StartCoroutine(ReadAsync(fs, 0, 1024, sysFileUtil.PACKING_HEADERSIZE, (byte[] data) => {
            byteArray = data;
        }));
        if(byteArray == null) {
            fs.Close();
			req.error = sysError.Code.RESOURCES_INVALIDLOAD;
			req.error.subText = "read async error \n " + path;
			yield break;
		}
        int tag = sysFileUtil.GetFileTag(byteArray);
        if(tag == sysFileUtil.PACKING_TAG)
        {
            sysFileUtil.PackHeader header = sysFileUtil.GetPackHeader(byteArray, true);
            byteArray = null;
            // The table starts right after the header; for example, header.num 3 reads 3 *
            // PACKING_INFOSIZE bytes.
            yield return m_Asset.StartCoroutine(ReadAsync(fs, sysFileUtil.PACKING_HEADERSIZE, 1024, sysFileUtil.PACKING_INFOSIZE * header.num, (byte[] data) => {
                byteArray = data;
            }));
            if(byteArray == null) {
                fs.Close();
			    req.error = sysError.Code.RESOURCES_INVALIDLOAD;
			    req.error.subText = "read async error \n " + path;
			    yield break;
		    }

            header.list = sysFileUtil.GetPackInfoHeader(header, byteArray);

            // Names are consumed from the front. An entry that another request has loaded in the
            // meantime is reused with a new reference instead of being read again.
            while(req.loadfiles.Count > 0) {
                string packName = req.loadfiles[0];

                sysDebugMenu.Log("pack load object > " + packName);

                LoadedInfo loadedInfo = GetLoadedInfo(req.name + "@" + packName);
                if(loadedInfo != null) {
                    req.info = loadedInfo;
                    req.info.RefInc();
                
					req.loadfiles.RemoveAt(0);
                    if(req.info_packs == null)
                        req.info_packs = new List<LoadedInfo>();
                    req.info_packs.Add(req.info);
                } else {
                    sysFileUtil.PackInfo info = header.GetInfo(packName);
                    if(info == null) {
				        fs.Close();
                        req.error = sysError.Code.RESOURCES_INVALIDLOAD;
                        req.error.subText = "pack info not found error \n " + path + " > " + packName;
                        yield break;
                    }
                    // Entry data is read in 32768-byte chunks, one per frame.
                    yield return m_Asset.StartCoroutine(ReadAsync(fs, info.offset, 32768, info.length, (byte[] data) => {
                        byteArray = data;
                    }));
                    if(byteArray == null) {
				        fs.Close();
                        req.error = sysError.Code.RESOURCES_INVALIDLOAD;
                        req.error.subText = "pack read async error \n " + path + " > " + packName;
                        yield break;
                    }
                    tag = sysFileUtil.GetFileTag(byteArray);
                    // Every pack entry must be a binary-tagged file; other content ends the whole
                    // request with an error.
                    if(tag == sysFileUtil.BINARY_TAG)
                    {
                        Type result_type = null;
                        object result = null;
                        yield return m_Asset.StartCoroutine(DecodeBinary(byteArray, (Type t, object v) => {
                            result_type = t;
                            result = v;
                        }));
                        if(result == null) {
				            fs.Close();
                            req.error = sysError.Code.RESOURCES_INVALIDLOAD;
                            req.error.subText = "null data error \n " + path;
                            byteArray = null;
                            yield break;
                        }

                        if(result_type == typeof(AssetBundle)) {
                            req.info = AddLoadedInfo(req, path, req.name + "@" + packName, result as AssetBundle);
                        } else
                        if(result_type == typeof(byte[])) {
                            req.info = AddLoadedInfo(req, path, req.name + "@" + packName, result as byte[]);
                        } else
                        if(result_type == typeof(Texture2D)) {
                            req.info = AddLoadedInfo(req, path, req.name + "@" + packName, result as Texture2D);
                        } else {
				            fs.Close();
                            req.error = sysError.Code.RESOURCES_INVALIDLOAD;
                            req.error.subText = "unnkown data error \n " + path;
                            byteArray = null;
                            yield break;
                        }

                        if(req.info_packs == null)
                            req.info_packs = new List<LoadedInfo>();
                        req.info_packs.Add(req.info);
                    } else {
				        fs.Close();
                        req.error = sysError.Code.RESOURCES_INVALIDLOAD;
                        req.error.subText = "not binary error \n " + path;
                        byteArray = null;
                        yield break;
                    }

                    // A name leaves loadfiles only after its entry registers, so on error the
                    // unread names are still there.
                    req.loadfiles.RemoveAt(0);
                }
            }
        }
        else
        {
            fs.Close();
            req.error = sysError.Code.RESOURCES_INVALIDLOAD;
            req.error.subText = "not pack error \n " + path;
            byteArray = null;
            yield break;
        }

        fs.Close();
        // Reached only after every requested entry was taken from the cache or read.
        req.phase = sysAsset.Phase.END;
    }

    private IEnumerator LoadStreamAsset_Task(RequestInfo req)
	{
		// Timeout clock in Time.deltaTime units, compared with sysAsset._TIMEOUT_COUNT on every
		// frame of the WWW wait.
		float time = 0;

		// StreamingAssets use req.path; no download record is involved, so version logs as 0 and
		// the entry's size is 0.
		string path = sysAsset.GetStreamingAssetPath(req.path);
        long version = (req.download != null) ? req.download.version : 0;
        // Where StreamingAssets are packed in an archive the path is a URL (jar:file://...), which
        // only the WWW read below can open, so only a plain file path is checked here.
        if(path.Contains("://") == false && File.Exists(path) == false) {
            req.error = sysError.Code.RESOURCES_FILENOTFOUND;
            req.error.subText = "read error \n " + path;
            yield break;
        }
        string ext = Path.GetExtension(req.path);
        byte[] byteArray = null;

        sysDebugMenu.Log("streaming load > name=" + req.name + ", path=" + path + ", version=" + version);

        // Progress is copied into req.progress each frame until the request finishes, fails or
        // times out.
        WWW www = new WWW(path);
		while(www.error == null && !www.isDone) {
			time += Time.deltaTime;
			if(time >= sysAsset._TIMEOUT_COUNT) {
				req.error = sysError.Code.RESOURCES_TIMEOUT;
				req.error.subText = path;
				www.Dispose();
				yield break;
			}
            req.progress = www.progress;
			yield return null;
		}
		if(www.error != null) {
			req.error = sysError.Code.RESOURCES_INVALIDLOAD;
			req.error.subText = "read www error \n " + path + "\n" + www.error;
			www.Dispose();
			yield break;
		}
        // The loop exits with no error only when isDone is true, so the bytes are taken here
        // before Dispose.
        if(www.isDone)
        {
            byteArray = www.bytes;
        }
        www.Dispose();

        if(byteArray == null) {
			req.error = sysError.Code.RESOURCES_INVALIDLOAD;
			req.error.subText = "null byte error \n " + path;
			yield break;
		}

        // Unlike Load_Task, ".txt" data here is stored as is, with no zip or gzip check.
        if(ext == ".txt") {
            req.info = AddLoadedInfo(req, path, byteArray);
            req.phase = sysAsset.Phase.END;
		} else
		if(ext == ".png") {
			Texture2D texture = new Texture2D(1, 1);
			texture.LoadImage(byteArray);
			
			req.info = AddLoadedInfo(req, path, texture);
			req.phase = sysAsset.Phase.END;
        } else
        if(string.IsNullOrEmpty(ext)) {
            int tag = sysFileUtil.GetFileTag(byteArray);
            if(tag == sysFileUtil.BINARY_TAG) {
                Type result_type = null;
                object result = null;
                yield return m_Asset.StartCoroutine(DecodeBinary(byteArray, (Type t, object v) => {
                    result_type = t;
                    result = v;
                }));
                if(result == null) {
                    req.error = sysError.Code.RESOURCES_INVALIDLOAD;
                    req.error.subText = "null data error \n " + path;
                    byteArray = null;
                    yield break;
                }

                if(result_type == typeof(AssetBundle)) {
                    req.info = AddLoadedInfo(req, path, result as AssetBundle);
                } else
                if(result_type == typeof(byte[])) {
                    req.info = AddLoadedInfo(req, path, result as byte[]);
                } else
                if(result_type == typeof(Texture2D)) {
                    req.info = AddLoadedInfo(req, path, result as Texture2D);
                } else {
                    req.error = sysError.Code.RESOURCES_INVALIDLOAD;
                    req.error.subText = "unnkown data error \n " + path;
                    byteArray = null;
                    yield break;
                }
            } else {
                req.error = sysError.Code.RESOURCES_INVALIDLOAD;
                req.error.subText = "not binary error \n " + path;
                byteArray = null;
                yield break;
            }
            req.phase = sysAsset.Phase.END;
		} else {
			req.error = sysError.Code.RESOURCES_INVALIDLOAD;
			req.error.subText = "unknown extension decode\n " + path;
		}
	}
	
	private IEnumerator LoadBuiltin_Task(RequestInfo req)
	{
		float time = 0;
		// BUILTIN_FILE maps into "Files/" and BUILTIN into "FilesBuiltin/". For example,
		// "ui/title.png" under BUILTIN becomes "FilesBuiltin/ui/title.png".
		string path = (req.loadSrc == LoadSrc.BUILTIN_FILE)? ("Files/" + req.path):("FilesBuiltin/" + req.path);
		string ext = Path.GetExtension(req.path);
		// Resources paths take no extension, so the example becomes "FilesBuiltin/ui/title".
		string resPath = (string.IsNullOrEmpty(ext))? path:path.Replace(ext, string.Empty);
		Type loadType;
		if(ext == ".txt") {
			loadType = typeof(TextAsset);
		} else
		if(ext == ".png") {
			loadType = typeof(Texture2D);
		} else
		if(ext == ".mat") {
			loadType = typeof(Material);
		} else
		if(ext == ".ogg" || ext == ".mp3") {
			loadType = typeof(AudioClip);
		} else
		if(ext == ".prefab") {
			loadType = typeof(GameObject);
		} else {
            // An unknown or missing extension registers an empty entry whose path is the folder.
            // LoadObject later appends object names to it and falls back to Resources.Load. For
            // example, "voice" plus LoadObject<AudioClip>("a01.ogg") loads
            // "FilesBuiltin/voice/a01".
            req.info = AddLoadedInfo(req, path);
            req.phase = sysAsset.Phase.END;
			yield break;
		}
		
		UnityEngine.Object unityObject = null;

		sysDebugMenu.Log("builtin load txt > name=" + req.name + ", path=" + path);
		// Loaded as the type picked by extension, so a path holding a different asset type returns
		// no asset.
		ResourceRequest res = Resources.LoadAsync(resPath, loadType);
		while(res.isDone == false) {
			time += Time.deltaTime;
			if(time >= sysAsset._TIMEOUT_COUNT) {
				req.error = sysError.Code.RESOURCES_TIMEOUT;
				req.error.subText = path;
				res = null;
				yield break;
			}
            req.progress = res.progress;
			yield return null;
		}
		// A missing asset reports as an invalid load rather than as file-not-found.
		if(res.asset == null) {
			req.error = sysError.Code.RESOURCES_INVALIDLOAD;
			req.error.subText = "resouces load error \n" + path;
			res = null;
			yield break;
		}
		
		unityObject = res.asset;

		if(unityObject == null) {
			req.error = sysError.Code.RESOURCES_INVALIDLOAD;
			req.error.subText = "null byte error \n " + path;
			yield break;
		}
		
		req.info = AddLoadedInfo(req, path, unityObject);
		req.phase = sysAsset.Phase.END;
	}
    /// <summary>
    /// Synchronous form of LoadBuiltin_Task with the same path mapping. On failure it returns false
    /// with req.error set and req.info left null.
    /// </summary>
    private bool LoadBuiltin_Block(RequestInfo req)
    {
        string path = (req.loadSrc == LoadSrc.BUILTIN_FILE) ? ("Files/" + req.path) : ("FilesBuiltin/" + req.path);
        string ext = Path.GetExtension(req.path);
        string resPath = (string.IsNullOrEmpty(ext)) ? path : path.Replace(ext, string.Empty);
        
        Type loadType;
        if(ext == ".txt") {
            loadType = typeof(TextAsset);
        } else
		if(ext == ".png") {
			loadType = typeof(Texture2D);
		} else
		if(ext == ".mat") {
			loadType = typeof(Material);
		} else
		if(ext == ".ogg" || ext == ".mp3") {
			loadType = typeof(AudioClip);
		} else
		if(ext == ".prefab") {
			loadType = typeof(GameObject);
		} else {
            req.info = AddLoadedInfo(req, path);
            req.phase = sysAsset.Phase.END;
			return true;
        }

        UnityEngine.Object unityObject = null;

        sysDebugMenu.Log("builtin block load txt > name=" + req.name + ", path=" + path);
        // Resources.Load blocks until the asset is loaded, so BlockLoadBuiltin finishes within the
        // call.
        unityObject = Resources.Load(resPath, loadType);
		if(unityObject == null) {
			req.error = sysError.Code.RESOURCES_INVALIDLOAD;
			req.error.subText = "resouces load error \n" + path;
			return false;
		}

        if(unityObject == null) {
			req.error = sysError.Code.RESOURCES_INVALIDLOAD;
			req.error.subText = "null byte error \n " + path;
			return false;
		}
		
		req.info = AddLoadedInfo(req, path, unityObject);
		req.phase = sysAsset.Phase.END;
        return true;
	}
    private IEnumerator LoadFile_Task(RequestInfo req)
	{
		// DEBUG_FILE requests always end in this error.
		req.error = sysError.Code.RESOURCES_INVALIDLOAD;
		req.error.subText = "editor only error \n " + req.path;
		yield break;
	}

	public RequestInfo Load(bool background, bool cache, LoadSrc src, string name, sysAsset.Callback callback)
	{
        // %PLATFORM% is replaced before the name is used as a key, so loads with and without the
        // placeholder can resolve to the same entry.
        name = name.Replace("%PLATFORM%", sysAsset.GetPlatformString(string.Empty));

		RequestInfo req = new RequestInfo(this);
		req.loadSrc = src;
		req.type = sysAsset.Type.LOAD;
		req.state = sysAsset.State.LOAD_CHECK;
		req.path = name;
        // Only the file name becomes the key. The full path is kept for the readers, so "a/chara"
        // and "b/chara" share the key "chara".
        req.name = Path.GetFileName(name);
        req.callback += callback;
		req.cache = cache;
		req.background = background;

        if(background == false) {
            // exist bundle file
            if(m_Downloader.DownloadNessesary(req.name) == null) {
                // loaded or chached check
                bool isFounded = false;
				// Packs skip this shortcut; their entries are matched one by one in LOAD_CHECK.
				if(req.loadSrc != LoadSrc.STORAGE_PACK) {
                    req.info = GetLoadedInfo(req.name);
                    if(m_SafeDisable && req.info == null) {
                        LoadedCache cache2 = GetLoadedCache(req.name);
                        if(cache2 != null) {
                            appDebugMenu.Log("Find Cache > " + cache2.info.name);
                            req.info = cache2.info;
                            AddLoadedInfo(cache2.info);
                            RemoveLoadedCache(cache2);
                        }
                    }
                    if(req.info != null) {
                        req.info.cache = req.cache;
                        req.info.RefInc();

                        isFounded = true;
                    }
                }

                // Found immediately means the callback runs before Load returns, and the request
                // is never queued.
                if(isFounded) {
                    req.state = sysAsset.State.COMPLETE;
                    if(req.callback != null) req.callback(req, sysError.None);

                    m_MemCheck = true;
                    return req;
                }
            }
            // Queued requests start in LOAD_CHECK, which repeats the download and cache checks.
            m_LoadRequests.Add(req);
        } else {
            // loaded or chached check
            if(req.loadSrc != LoadSrc.STORAGE_PACK) {
                // Background requests always return null. Data already live or cached is not
                // queued at all.
                req.info = GetLoadedInfo(req.name);
                if(req.info != null || GetLoadedCache(req.name) != null) {
                    return null;
                }
            }
            m_BgLoadRequests.Add(req);
            return null;
        }

		return req;
	}
	public RequestInfo Load(bool cache, string name, sysAsset.Callback callback = null)
	{
		// The name is lowercased here but not in LoadAssetBundle, so the two can produce different
		// keys for the same file.
		return Load(false, cache, LoadSrc.STORAGE, name.ToLower(), callback);
	}
	public RequestInfo Load(string name, sysAsset.Callback callback = null)
	{
		return Load(false, name, callback);
	}
	public RequestInfo LoadAssetBundle(bool cache, string name, sysAsset.Callback callback)
	{
		return Load(false, cache, LoadSrc.STORAGE, name, callback);
	}
	public RequestInfo LoadAssetBundle(string name, sysAsset.Callback callback = null)
	{
		return LoadAssetBundle(false, name, callback);
	}

	public RequestInfo LoadStreamingAsset(bool cache, string name, sysAsset.Callback callback)
	{
		return Load(false, cache, LoadSrc.STREAMING_ASSET, name, callback);
	}
	public RequestInfo LoadStreamingAsset(string name, sysAsset.Callback callback)
	{
		return LoadStreamingAsset(false, name, callback);
	}

    public RequestInfo LoadBuiltin(bool cache, string name, sysAsset.Callback callback = null)
    {
        return Load(false, cache, LoadSrc.BUILTIN, name, callback);
    }
    public RequestInfo LoadBuiltin(string name, sysAsset.Callback callback = null)
    {
        return LoadBuiltin(false, name, callback);
    }
    public RequestInfo BlockLoadBuiltin(bool cache, string name, sysAsset.Callback callback = null)
    {
		// Runs the whole builtin load inside the call, without queues or OnLoad hooks.
		RequestInfo req = new RequestInfo(this);
        name = name.Replace("%PLATFORM%", sysAsset.GetPlatformString(string.Empty));
		req.loadSrc = LoadSrc.BUILTIN;
		req.type = sysAsset.Type.LOAD;
		req.state = sysAsset.State.LOAD_CHECK;
		req.path = name;
        req.name = Path.GetFileName(name);
        req.callback += callback;
		req.cache = cache;
        req.background = false;

        req.info = GetLoadedInfo(req.name);
        if(m_SafeDisable && req.info == null) {
            LoadedCache cache2 = GetLoadedCache(req.name);
            if(cache2 != null) {
                appDebugMenu.Log("Find Cache > " + cache2.info.name);
                req.info = cache2.info;
                AddLoadedInfo(cache2.info);
                RemoveLoadedCache(cache2);
            }
        }

        if(req.info != null) {
            req.info.cache = req.cache;
            req.info.RefInc();
        }

        // On failure the error is only logged. The callback does not run, and the returned request
        // keeps a null info and state LOAD_CHECK.
        if(req.info == null && LoadBuiltin_Block(req) == false) {
            appDebugMenu.LogError("BlockLoadBuiltin > load error " + req.name);
        }

        if(req.info != null) {
            req.state = sysAsset.State.COMPLETE;
            if(req.callback != null) req.callback(req, sysError.None);

            m_MemCheck = true;
        }

        // Returned even when loading failed; callers check info or state.
        return req;
    }
    public RequestInfo BlockLoadBuiltin(string name, sysAsset.Callback callback)
    {
        return BlockLoadBuiltin(false, name, callback);
    }
    public RequestInfo LoadBuiltinFile(bool cache, string name, sysAsset.Callback callback)
    {
        return Load(false, cache, LoadSrc.BUILTIN_FILE, name, callback);
    }
    public RequestInfo LoadBuiltinFile(string name, sysAsset.Callback callback)
    {
        return LoadBuiltinFile(false, name, callback);
    }

    public RequestInfo LoadPack(bool background, bool cache, string name, string[] packNames, sysAsset.Callback callback)
    {
        RequestInfo req = new RequestInfo(this);
        name = name.Replace("%PLATFORM%", sysAsset.GetPlatformString(string.Empty));

        // Folders are stripped in place, so the caller's array is changed and reqfiles shares it.
        for(int i = 0; i < packNames.Length; i ++) {
            packNames[i] = Path.GetFileName(packNames[i]);
        }

        req.loadSrc = LoadSrc.STORAGE_PACK;
        req.type = sysAsset.Type.LOAD;
        req.state = sysAsset.State.LOAD_CHECK;
        req.path = name;
        req.name = Path.GetFileName(name);
        req.reqfiles = packNames;
        req.loadfiles = new List<string>(packNames);
        req.callback += callback;
        req.cache = cache;
        req.background = background;

        if(background == false) {
            // The result is not used here; LOAD_CHECK repeats the call and waits on it.
            m_Downloader.DownloadNessesary(req.name);

            m_LoadRequests.Add(req);
        } else {
            m_BgLoadRequests.Add(req);
            // Background packs return null like the other Bg loads, and their entries are parked
            // in the cache when done.
            return null;
		}

        return req;
    }
    public RequestInfo LoadPack(string name, string packName, sysAsset.Callback callback)
    {
        return LoadPack(false, false, name, new string[] { packName }, callback);
    }
	public void BgLoad(string name)
	{
		// cache is true so that, after the request's Unload, the data stays in m_LoadedCache for a
		// later foreground Load.
		Load(true, true, LoadSrc.STORAGE, name.ToLower(), null);
	}

	public void BgLoadAssetBundle(string name)
	{
		Load(true, true, LoadSrc.STORAGE, name, null);
	}
    public void BgLoadBuiltin(string name)
    {
        // BUILTIN skips the download checks, so this preloads straight from Resources.
        Load(true, true, LoadSrc.BUILTIN, name, null);
    }

    public void BgLoadPack(string name, string[] packNames)
    {
        LoadPack(true, true, name, packNames, null);
    }

    //----------------------------------------------------------------------
    protected virtual bool Update_Error(RequestInfo req)
    {
		// Error handling in phases: BEGIN calls OnError_Begin and prints the error; MAIN calls
		// OnError_Main on every Update until the request is cancelled or retried; END settles it.
		// Always returns false, so the handling advances at most one phase per Update.
		switch(req.phase) {
		//----------------------------------------------
		case sysAsset.Phase.BEGIN:
			if(req.isCancel) {
				req.state = sysAsset.State.CANCEL;
			} else {
				OnError_Begin(req);
				
				req.error.Print();
				req.phase = sysAsset.Phase.MAIN;
			}
			break;
			//----------------------------------------------
		case sysAsset.Phase.MAIN:
			// Cancel or retry is set on the request outside this method, typically from the error
			// hooks or their callers.
			if(req.isCancel || req.isRetry) { req.phase = sysAsset.Phase.END; break; }
			
			OnError_Main(req);
			break;
			//----------------------------------------------
		case sysAsset.Phase.END:
			OnError_End(req);
				
			if(req.isCancel) req.state = sysAsset.State.CANCEL;
			if(req.isRetry) req.NextStateRetry();
			break;
		}
		return false;
	}

	//----------------------------------------------------------------------
	// public 
	//----------------------------------------------------------------------
	public void SetSafeDisable(bool sw)
	{
		// Turning caching off frees every parked entry and empties the object cache. Turning it
		// back on only starts caching again.
		m_SafeDisable = sw;
		if(sw == false) {
			ClearObjectCache();
			ClearLoadedCacheAll();
		}
	}

	public bool Cancel()
	{
		// Requests are only flagged here; each leaves its queue when it reaches the head and its
		// state handler sees the flag.
		for(int i = 0; i < m_LoadRequests.Count; i ++)
			m_LoadRequests[i].Cancel();

		for(int i = 0; i < m_BgLoadRequests.Count; i++)
			m_BgLoadRequests[i].Cancel();

        // True while anything is still queued, which OnSceneChange uses to postpone unloading.
        return (m_LoadRequests.Count > 0 || m_BgLoadRequests.Count > 0);
	}
	
	/// <summary>
	/// Lists only the foreground queue.
	/// </summary>
	public RequestInfo[] GetRequestList() { return m_LoadRequests.ToArray(); }
	public LoadedInfo[] GetLoadedList()
	{
		List<LoadedInfo> list = new List<LoadedInfo>();
		foreach(KeyValuePair<string, LoadedInfo> value in m_LoadedInfos) {
			list.Add(value.Value);
		}
		return list.ToArray();
	}

	public void Unload(LoadedInfo info, bool unloadAllLoadedsObjects, bool force, bool cache)
	{
		if(info == null)
			return;
		
		// force releases regardless of count; for example, refCount 3 with force true is still
		// released. Otherwise only the call that takes the count to zero releases.
		if(force || info.RefDec()) {
			// A parked entry keeps its payload but leaves m_LoadedInfos, and RemoveLoadedInfo
			// zeroes its count.
			if(m_SafeDisable) {
				if(info.cache) AddLoadedCache(info);
				else info.Release(unloadAllLoadedsObjects);
			} else {
				info.Release(unloadAllLoadedsObjects);
			}
			RemoveLoadedInfo(info);
		}
	}
	public void Unload(LoadedInfo info, bool unloadAllLoadedsObjects, bool force)
	{
		Unload(info, unloadAllLoadedsObjects, force, true);
	}
	public void Unload(LoadedInfo info, bool unloadAllLoadedsObjects = true)
	{
		Unload(info, unloadAllLoadedsObjects, false, true);
	}

    public long GetLoadedInfoSize()
	{
		if(m_LoadedInfos == null)
			return 0;
		
		long size = 0;
		foreach(KeyValuePair<string, LoadedInfo> value in m_LoadedInfos) {
			size += value.Value.size;
		}
		return size;
    }

    public LoadedInfo GetLoadedInfo(string path)
	{
		if(m_LoadedInfos == null)
			return null;

		// Folders are stripped, so callers may pass a full path. A bundle@entry key passes through
		// unchanged when the bundle name has no folder.
		string name = Path.GetFileName(path);
		LoadedInfo info = null;
        if(m_LoadedInfos.TryGetValue(name, out info))
            return info;
        return null;
	}
	public LoadedInfo GetLoadedInfo(string path, string packName)
	{
		if(m_LoadedInfos == null)
			return null;

        string name = Path.GetFileName(path);
        LoadedInfo info = null;
        // Builds the same bundle@entry key that pack loading registers.
        if(m_LoadedInfos.TryGetValue(name + "@" + Path.GetFileName(packName), out info))
            return info;
        return null;
	}

    //----------------------------------------------------------------------
    private LoadedInfo AddLoadedInfo(LoadedInfo info)
    {
        // Used when reviving a parked entry. The count is reset to 0 so the caller's RefInc brings
        // it to exactly 1.
        if(m_LoadedInfos == null)
            m_LoadedInfos = new Dictionary<string, LoadedInfo>();

        // If the name is already live, the live entry is kept and the passed info is not added,
        // though it is still returned.
        if(GetLoadedInfo(info.name) == null) {
            info.refCount = 0;
            m_LoadedInfos.Add(info.name, info);
        }
        return info;
    }
    private LoadedInfo AddLoadedInfo(RequestInfo req, string path, string name, byte[] byteArray, UnityEngine.Object unityObject, AssetBundle assetBundle)
	{
		if(m_LoadedInfos == null)
			m_LoadedInfos = new Dictionary<string, LoadedInfo>();
		// When the name is already registered, the existing entry is returned as it is and the new
		// payload is not stored.
		LoadedInfo info = GetLoadedInfo(name);
        if(info == null) {
			info = new LoadedInfo();
            info.loadSrc = req.loadSrc;
            info.path = path;
			info.name = name;
            // A new entry starts with one reference, held by the request that loaded it.
            info.refCount = 1;
			
            info.unityObject = unityObject;
            info.byteArray = byteArray;
            info.assetBundle = assetBundle;

            info.cache = req.cache;
            // Size comes from the download record; Resources and StreamingAssets loads count as
            // zero in cache size checks.
            info.size = (req.download != null) ? req.download.size : 0;
				
			m_LoadedInfos.Add(name, info);
        }
        return info;
    }
	private LoadedInfo AddLoadedInfo(RequestInfo req, string path, byte[] byteArray)
	{
        return AddLoadedInfo(req, path, req.name, byteArray, null, null);
	}
	private LoadedInfo AddLoadedInfo(RequestInfo req, string path, UnityEngine.Object unityObject)
	{
        return AddLoadedInfo(req, path, req.name, null, unityObject, null);
	}
    private LoadedInfo AddLoadedInfo(RequestInfo req, string path, AssetBundle assetBundle)
    {
        return AddLoadedInfo(req, path, req.name, null, null, assetBundle);
    }
    private LoadedInfo AddLoadedInfo(RequestInfo req, string path)
    {
        return AddLoadedInfo(req, path, req.name, null, null, null);
    }
	private LoadedInfo AddLoadedInfo(RequestInfo req, string path, string name, byte[] byteArray)
	{
		return AddLoadedInfo(req, path, name, byteArray, null, null);
	}
	private LoadedInfo AddLoadedInfo(RequestInfo req, string path, string name, UnityEngine.Object unityObject)
	{
		return AddLoadedInfo(req, path, name, null, unityObject, null);
	}
    private LoadedInfo AddLoadedInfo(RequestInfo req, string path, string name, AssetBundle assetBundle)
    {
        return AddLoadedInfo(req, path, name, null, null, assetBundle);
    }
    private LoadedInfo AddLoadedInfo(RequestInfo req, string path, string name)
    {
        return AddLoadedInfo(req, path, name, null, null, null);
    }
	
	private void RemoveLoadedInfo(LoadedInfo info)
	{
		if(info == null)
			return;
		
		// Zeroing the count makes a parked entry read as invalid until it is revived.
		info.refCount = 0;
		m_LoadedInfos.Remove(info.name);
	}

	public string GetText(LoadedInfo info)
	{
		if(info == null || info.isValid == false)
			return null;
		
		// A TextAsset is preferred. Otherwise bytes are read as UTF-8, and StreamReader also
		// honours a byte order mark.
		if(info.unityObject != null) {
			TextAsset text = info.unityObject as TextAsset;
			if(text != null) {
				return text.text;
			}
		}
		
		if(info.byteArray != null) {
			string text = string.Empty;
			StreamReader stream = new StreamReader(new MemoryStream(info.byteArray), Encoding.UTF8);
			text = stream.ReadToEnd();
			stream.Close();
			return text;
		}
		// Null for unreferenced entries and for entries holding neither text form.
		return null;
	}
	public T GetObject<T>(LoadedInfo info) where T : UnityEngine.Object
	{
		if(info == null || info.isValid == false) return null;
		
		return info.unityObject as T;
	}

	public T LoadObject<T>(LoadedInfo info, string objectName) where T : UnityEngine.Object
	{
        if(info == null || info.isValid == false) {
            return null;
        }

		// Object names are appended to the entry path. For example, a bundle at path P with
		// LoadObject<GameObject>("body") is cached under "UnityEngine.GameObject-P/body".
		string fpath = info.path + "/" + objectName;
		UnityEngine.Object obj = GetObjectCache(fpath, typeof(T));
		if(obj == null) {
            if(info.unityObject != null) {
                obj = info.unityObject as T;
            }
            // A bundle result replaces any unityObject cast above, even when the bundle lookup
            // returns null.
            if(info.assetBundle != null) {
                obj = info.assetBundle.LoadAsset<T>(objectName);
            }

			// Builtin folder entries fall back to Resources with the extension stripped, as in
			// LoadBuiltin_Task.
			if(obj == null && (info.loadSrc == LoadSrc.BUILTIN || info.loadSrc == LoadSrc.BUILTIN_FILE)) {
				string ext = Path.GetExtension(fpath);
				string resPath = (string.IsNullOrEmpty(ext))? fpath:fpath.Replace(ext, string.Empty);
				obj = Resources.Load(resPath, typeof(T));
			}
			// Misses are not cached, so a later call tries the lookup again.
			if(obj == null) return null;
			
			AddObjectCache(fpath, obj, typeof(T));
		}
		return obj as T;
	}

	public T[] LoadObjects<T>(LoadedInfo info) where T : UnityEngine.Object
	{
        if(info == null || info.isValid == false) return null;

        string fpath = info.path;
		string ext = string.Empty;
		List<T> list = new List<T>();

        // The extension is only added to cache keys. For example, a Texture2D named "icon" under
        // path P is cached as "UnityEngine.Texture2D-P/icon.png"; it matches a LoadObject key only
        // if the same extension is passed there.
        if(typeof(T) == typeof(Texture2D)) ext = ".png";
        else if(typeof(T) == typeof(TextAsset)) ext = ".txt";
        else if(typeof(T) == typeof(AudioClip)) ext = ".ogg";
        
        if(info.unityObject != null) {
			if(info.unityObject is T)
            list.Add(info.unityObject as T);
        }
        if(info.assetBundle != null)
        {
            UnityEngine.Object[] Objs = info.assetBundle.LoadAllAssets<T>();
			foreach(UnityEngine.Object obj in Objs)
                list.Add(obj as T);
        }
		
		for(int i = 0; i < list.Count; i ++) {
			// Null entries from the bundle are still returned in the array but are not cached.
			if(list[i] != null) AddObjectCache(fpath + "/" + list[i].name + ext, list[i], typeof(T));
		}
		return list.ToArray();
	}

	public bool IsBusy()
	{
		// Background requests do not count as busy.
		if(sysAsset.IsSystemLock())
			return true;
		return (m_LoadRequests.Count > 0);
	}

	//----------------------------------------------------------------------
	// LoadedCache
	//----------------------------------------------------------------------
	public LoadedCache[] GetLoadedCacheList() { return m_LoadedCache.Values.ToArray(); }
	
	public void ClearLoadedCacheAll()
	{
		// Every parked entry is released with unloadAll true, which also destroys objects taken
		// from its bundle.
		foreach(KeyValuePair<string, LoadedCache> cache in m_LoadedCache) {
			cache.Value.info.Release(true);
		}
		m_LoadedCache.Clear();
		
		System.GC.Collect();
		
		m_MemCheck = true;
		// Statistics reset so the next sample starts a new peak.
		m_MemSize = m_MemSizePeek = 0;
	}
	public void ClearLoadedCache()
	{
		// A copy is sorted because RemoveLoadedCache changes the dictionary during the loop.
		List<LoadedCache> list = new List<LoadedCache>(m_LoadedCache.Values);
		list.Sort((p1, p2) => p1.timestamp.CompareTo(p2.timestamp));
		
		// The older half is freed, by integer division: 5 entries free 2, and 1 entry frees none.
		for(int i = 0; i < list.Count/2; i ++) {
			list[i].info.Release(true);
			RemoveLoadedCache(list[i]);
		}
		System.GC.Collect();
		
		m_MemCheck = true;
		m_MemSize = m_MemSizePeek = 0;
	}
	public void ClearLoadedCache(string name)
	{
		LoadedCache cache = GetLoadedCache(name);
		if(cache != null) {
			cache.info.Release(true);
			RemoveLoadedCache(cache);
			
			m_MemCheck = true;
			m_MemSize = m_MemSizePeek = 0;
		}
	}

	public int GetLoadedCacheNum()
	{
		if(m_LoadedCache == null)
			return 0;
		return m_LoadedCache.Count;
	}
	public long GetLoadedCacheSize()
	{
		if(m_LoadedCache == null)
			return 0;

		long size = 0;
		foreach(KeyValuePair<string, LoadedCache> value in m_LoadedCache) {
			size += value.Value.info.size;
		}
		return size;
	}

	public LoadedCache GetLoadedCache(string name)
	{
		if(m_LoadedCache == null)
			return null;

		LoadedCache cache = null;
		if(m_LoadedCache.TryGetValue(name, out cache))
			return cache;

		return null;
	}

	protected void AddLoadedCache(LoadedInfo info)
	{
		// Entries marked dontDestroy are never parked.
		if(info.dontDestroy) return;

		// A duplicate name keeps the first cache record and its original timestamp.
		LoadedCache cache = GetLoadedCache(info.name);
		if(cache == null) {
			cache = new LoadedCache();
			cache.info = info;
			cache.timestamp = sysTimerManager.GetNowUnixMilliSec();
			
			m_LoadedCache.Add(info.name, cache);
		}
		m_MemCheck = true;
	}

	public void RemoveLoadedCache(LoadedCache cache)
	{
		if(cache != null) {
			// Only unlinks the record. The payload is not released, so the caller must Release it
			// or re-register it.
			m_LoadedCache.Remove(cache.info.name);
		}
	}
	public void RemoveLoadedCache(string name)
	{
		LoadedCache cache = GetLoadedCache(name);
		if(cache != null) {
			m_LoadedCache.Remove(name);
		}
	}

	//----------------------------------------------------------------------
	// Object
	//----------------------------------------------------------------------
	public void ClearObjectCache()
	{
		m_ObjectCache.Clear();
	}
	
	protected UnityEngine.Object GetObjectCache(string path, Type objType)
	{
		UnityEngine.Object obj = null;
		string fpath = objType.ToString() + "-" + path;
		m_ObjectCache.TryGetValue(fpath, out obj);
		
		// Destroyed Unity objects compare equal to null, so entries for them are pruned on lookup.
		if(obj == null)
			m_ObjectCache.Remove(fpath);
		return obj;
	}
	protected void AddObjectCache(string path, UnityEngine.Object obj, Type objType)
	{
		string fpath = objType.ToString() + "-" + path;
		// An existing key is overwritten, so the latest object wins.
		if(m_ObjectCache.ContainsKey(fpath))
			m_ObjectCache[fpath] = obj;
		else
			m_ObjectCache.Add(fpath, obj);
	}
	//----------------------------------------------------------------------
	// read
	//----------------------------------------------------------------------
    private IEnumerator ReadAsync(string path, int bufferSize, Action<byte[]> ret)
    {
        FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);

        int fileSize   = (int)fs.Length;
	    byte[] buf     = new byte[fileSize];
	    int    readSize = 0;
	    int    remain   = fileSize;
	    int    bufPos   = 0;

	    // For example, a 2 MB file uses 524288-byte chunks, which is four frames.
	    if(bufferSize < 0) bufferSize = Mathf.Max(fileSize/8, 524288);

        while(remain > 0)
	    {
		    // The loop ends when the bytes read add up to the file length; each chunk takes one
		    // frame.
		    readSize = fs.Read(buf, bufPos, Mathf.Min(bufferSize, remain));
		    bufPos  += readSize;
		    remain  -= readSize;
		    yield return null;
	    }
	    fs.Close();

        ret(buf);
    }
    private IEnumerator ReadAsync(FileStream fs, int bufferSize, Action<byte[]> ret)
    {
        int    fileSize = (int)fs.Length;
        byte[] buf = new byte[fileSize];
        int    readSize = 0;
        int    remain = fileSize;
        int    bufPos = 0;

        if(bufferSize < 0) bufferSize = Mathf.Max(fileSize / 8, 512 * 1024);

        while(remain > 0)
        {
            readSize = fs.Read(buf, bufPos, Mathf.Min(bufferSize, remain));
            bufPos += readSize;
            remain -= readSize;
            yield return null;
        }
        ret(buf);
    }
    private IEnumerator ReadAsync(FileStream fs, long seekPos, int bufSize, int fixSize, Action<byte[]> ret)
    {
        // Calls back only when the range fits. For example, seekPos 100 and fixSize 50 on a
        // 120-byte file return without calling ret, leaving the caller's variable unchanged.
        if(seekPos + fixSize > (int)fs.Length)
            yield break;

        byte[] buf = new byte[fixSize];
        int    readSize = 0;
        int    remain = fixSize;
        int    bufPos = 0;

	    // An absolute seek, so reads do not depend on where the previous read stopped.
	    fs.Seek(seekPos, SeekOrigin.Begin);
        while(remain > 0)
	    {
		    readSize = fs.Read(buf, bufPos, Mathf.Min(bufSize, remain));
		    bufPos  += readSize;
		    remain  -= readSize;
		    yield return null;
	    }
	    ret(buf);
    }
    //----------------------------------------------------------------------
    // file
    //----------------------------------------------------------------------
    public IEnumerator DecodeZip(byte[] byteArray, Action<byte[]> ret)
    {
        // With a thread manager, decompression runs as a job and is polled each frame; otherwise
        // it blocks this frame. Both paths pass the password only when the zip header asks for
        // one.
        if(sysThreadManager.HasInstance()) {
            ThreadObject work = new ThreadObject(m_Asset.GetZipPass(), null, byteArray);
            sysThreadManager.Job job = sysThreadManager.instance.AddJob("zip_decode", Thread_ZipDecode, work);
            while(job.isEnd == false) yield return null;

            byteArray = work.out_bytes;
        } else {
            sysFileUtil.ZipHeader header = sysFileUtil.GetZipHeader(byteArray);
            byteArray = sysZip.Decompress(header.isPass ? m_Asset.GetZipPass() : null, byteArray);
        }
        ret(byteArray);
    }
    public IEnumerator DecodeGZip(byte[] byteArray, Action<byte[]> ret)
    {
        // Same threaded or blocking choice as DecodeZip, with no password.
        if(sysThreadManager.HasInstance()) {
            ThreadObject work = new ThreadObject(null, null, byteArray);
            sysThreadManager.Job job = sysThreadManager.instance.AddJob("gzip_decode", Thread_GZipDecode, work);
            while(job.isEnd == false) yield return null;

            byteArray = work.out_bytes;
        } else {
            byteArray = sysZip.Decompress(byteArray);
        }
        ret(byteArray);
    }
    private IEnumerator DecodeBinary(byte[] byteArray, Action<Type, object> ret)
    {
        // read
        float time = 0;
        // The payload is decoded with the host's zip password and shared key, then classified. ret
        // is not called on decode failure, exception or timeout, and callers detect that because
        // their result stays null.
        if(sysThreadManager.HasInstance()) {
            ThreadObject work = new ThreadObject(m_Asset.GetZipPass(), m_Asset.GetSharedKey(), byteArray);
            sysThreadManager.Job job = sysThreadManager.instance.AddJob("binary_decode", Thread_BinaryDecode, work);
            while(job.isEnd == false) yield return null;

            byteArray = work.out_bytes;
        } else {
            sysFileUtil.FileHeader header = sysFileUtil.GetFileHeader(byteArray);
            byteArray = sysFileUtil.BinaryDecode(header, m_Asset.GetZipPass(), m_Asset.GetSharedKey(), byteArray);
            if(byteArray == null) {
                yield break;
            }
        }
        // The threaded path can also produce null, which ends here without a callback.
        if(byteArray == null) {
            yield break;
        }
        yield return null;

        // The first eight bytes are read as one little-endian long and compared with the three
        // bundle tags above. A payload shorter than eight bytes gets tag 0 and falls through to
        // the raw byte path.
        long tag = (byteArray.Length >= 8) ? BitConverter.ToInt64(byteArray, 0) : 0;
        
        // Any other payload, including one shorter than eight bytes, is checked for an image next.
        if(tag == ASSETBUNDLE_UNITYWEB || tag == ASSETBUNDLE_UNITYRAW || tag == ASSETBUNDLE_UNITYFS) {
            AssetBundleCreateRequest assetCreator = null;
            try {
                assetCreator = AssetBundle.LoadFromMemoryAsync(byteArray);
            }
            catch(Exception ex) {
                sysDebugMenu.LogError("CreateFromMemory failed " + ex);
                yield break;
            }
            
            // Bundle creation is polled against the same timeout as file reads; on timeout nothing
            // is returned.
            if(assetCreator != null) {
                while(assetCreator.isDone == false) {
                    time += Time.deltaTime;
                    if(time >= sysAsset._TIMEOUT_COUNT) {
                        yield break;
                    }
                    yield return null;
                }
                ret(typeof(AssetBundle), assetCreator.assetBundle);
            }
        } else {
            if(byteArray.Length >= 4 && byteArray[0] == 0x89 && byteArray[1] == 0x50 && byteArray[2] == 0x4E && byteArray[3] == 0x47) {
                // Data starting with the PNG file signature becomes a linear texture with no
                // mipmaps. LoadImage decodes it, Compress(false) uses normal-quality compression,
                // and Apply(true, true) uploads it and makes it non-readable, freeing the CPU
                // copy.
                Texture2D texture = new Texture2D(1, 1, TextureFormat.ASTC_RGB_6x6, false, true);
                texture.LoadImage(byteArray);
                texture.Compress(false);
                texture.Apply(true, true);

                ret(typeof(Texture2D), texture);
            } else {
                ret(typeof(byte[]), byteArray);
            }
        }
    }

    private void Thread_ZipDecode(sysThreadManager.Job job)
    {
        // Runs on a worker thread and touches only the work object, whose out_bytes the polling
        // coroutine reads after isEnd.
        ThreadObject work = job.work as ThreadObject;
        if(work == null) return;

        sysFileUtil.ZipHeader header = sysFileUtil.GetZipHeader(work.in_bytes);
        work.out_bytes = sysZip.Decompress(header.isPass ? work.pass : null, work.in_bytes);
    }
    private void Thread_GZipDecode(sysThreadManager.Job job)
    {
        ThreadObject work = job.work as ThreadObject;
        if(work == null) return;

        work.out_bytes = sysZip.Decompress(work.in_bytes);
    }
    private void Thread_BinaryDecode(sysThreadManager.Job job)
    {
        ThreadObject work = job.work as ThreadObject;
        if(work == null) return;

        sysFileUtil.FileHeader header = sysFileUtil.GetFileHeader(work.in_bytes);
        work.out_bytes = sysFileUtil.BinaryDecode(header, work.pass, work.security, work.in_bytes);
    }

    //----------------------------------------------------------------------
    // interface
    //----------------------------------------------------------------------
    protected virtual bool OnLoading(sysAsset.Phase phase)
	{
        if(m_Asset != null)
		    return m_Asset.OnLoading(phase);
        // With no host, loading is never blocked, and the other hooks do nothing.
        return true;
	}
    protected virtual void OnLoad_Begin(RequestInfo req)
    {
        if(m_Asset != null)
            m_Asset.OnLoad_Begin(req);
    }
    protected virtual void OnLoad_Main(RequestInfo req)
    {
        if(m_Asset != null)
            m_Asset.OnLoad_Main(req);
    }
    protected virtual void OnLoad_End(RequestInfo req)
    {
        if(m_Asset != null)
            m_Asset.OnLoad_End(req);
    }

    protected virtual void OnError_Begin(RequestInfo req)
    {
        if(m_Asset != null)
            m_Asset.OnError_Begin(req);
    }
    protected virtual void OnError_Main(RequestInfo req)
    {
        if(m_Asset != null)
            m_Asset.OnError_Main(req);
    }
    protected virtual void OnError_End(RequestInfo req)
    {
        if(m_Asset != null)
            m_Asset.OnError_End(req);
    }
}
