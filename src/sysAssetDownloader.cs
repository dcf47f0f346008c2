using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using miniJSON = MiniJSON;

/*
 创建时间：	2015/5/7 19:30
 概要说明：	アセットローダー
*/
public class sysAssetDownloader {
	// リクエスト情報.
	public class DownloadFile {
		public bool		redownload = false;
		public string	name = string.Empty;
		public int		os = 0;
		public long		version = 0;
		public string	url = string.Empty;
		public long		size = 0;
		public bool		api = false;
	}
	// キャッシュ情報.
	public class DownloadCache {
		public long		timestamp;
		public string	path = string.Empty;
		public string	name = string.Empty;
		public long		version = 0;
		public string	url = string.Empty;
		public long		size = 0;
		public bool		api = false;
		public string	md5 = string.Empty;
	}
	public class RequestInfo : sysAsset.IRequestInfo {
		public int os = 0;
		public long version = 0;
		public string ext = string.Empty;
		public string url = string.Empty;
		public long size = 0;
		public bool api = false;
		public bool remake = false;

		public sysJson json = null;
		public string text = null;

		public Dictionary<string, bool> immidiateFiles = null;

		public override string name {
			get {
				return m_Name;
			}
			set {
				m_Name = value;
			}
		}
		private string m_Name = string.Empty;

		public bool IsImmidiateFile(string name) {
			if (this.immidiateFiles != null) {
				if (!this.immidiateFiles.ContainsKey(name)) {
					return false;
				}
			}
			return true;
		}
	}

	sysAsset	m_Asset = null;					// アセットクラス.
	Dictionary<string, DownloadFile> m_DownloadFiles = new Dictionary<string, DownloadFile>();
	List<RequestInfo>	m_DownloadListRequests = new List<RequestInfo>();	// ダウンロードリスト.
	List<RequestInfo>	m_DownloadRequests = new List<RequestInfo>();		// リクエストリスト.
	sysTask	m_Task = new sysTask();									//タスク.

	const float PROGRESS_TIME_SEC = 2.0f;

	//! ダウンロードリストタイム.
	float	m_DownloadListTime = 0.0f;
	//! ダウンロードタイム.
	float	m_DownloadTime = 0.0f;
		
	//! ダウンロードキャッシュリスト.
	Dictionary<string, DownloadCache>	m_DownloadCache = null;
	int m_DownloadCacheCount = 0;
	//! ダウンロードキャッシュ変更時間.
	float	m_DownloadCacheTime = 0.0f;

	int m_DownloadSizeNum = 0;
	long m_DownloadSize = 0;

	public static string GetBuildMode() {
		if (appNetwork.HostApi.IndexOf("api.unstable") != -1) {
			return "unstable";
		} else if (appNetwork.HostApi.IndexOf("api.debug") != -1) {
			return "debug";
		} else if (appNetwork.HostApi.IndexOf("api.am") != -1) {
			return "am";
		} else if (appNetwork.HostApi.IndexOf("api.hotfix") != -1) {
			return "hotfix";
		} else if (appNetwork.HostApi.IndexOf("api.external") != -1) {
			return "external";
		} else if (appNetwork.HostApi.IndexOf("api.staging") != -1) {
			return "staging";
		}
		return "production";
	}

	public static string GetPlatformDirectory(int os) {
		if (os == 0) {
			return "common/";
		} else if (os == 1) {
			return "android/";
		} else if (os == 2) {
			return "ios/";
		} else if (os == 3) {
			return "windows/";
		}
		return string.Empty;
	}

	public bool OnSceneChange() {
		if (Cancel() == true) {
			return false;
		}
		return true;
	}

	public void Initialize(sysAsset asset) {
		m_Asset = asset;
		m_Task.Initialize();
		LoadDownloadCache();
	}

	public void Reset() {
		m_Task.Reset();
		m_DownloadListRequests.Clear();
	}
	public void Release() {
	}
	
	/////////////////////////////////////////////////////////////////
	// Update methods.
	/////////////////////////////////////////////////////////////////
	public bool Update() {
		m_Task.Update();

		// Download List.
		if (UpdateDownloadList() == true) {
			return true;
		}
		
		// Download.
		if (UpdateDownload() == true) {
			return true;
		}

		return false;
	}

	/////////////////////////////////////////////////////////////////
	// Download List methods.
	/////////////////////////////////////////////////////////////////
	private bool UpdateDownloadList() {
		if (m_DownloadListRequests.Count == 0) {
			if (m_DownloadListTime > 0.0f) {
				OnDownloadingList(sysAsset.Phase.END);
				m_DownloadListTime = 0.0f;
			}
			return false;
		} else if (m_DownloadListTime == 0.0f) {
			OnDownloadingList(sysAsset.Phase.BEGIN);
		}
		
		m_DownloadListTime += Time.deltaTime;
		if (OnDownloadingList(sysAsset.Phase.MAIN) == false) {
			return true;
		}

		RequestInfo req = m_DownloadListRequests[0];
		if (req == null) {
			m_DownloadListRequests.RemoveAt(0);
			return true;
		}

		bool is_continue = false;
		do {
			is_continue = false;
			switch(req.state) {
			case sysAsset.State.CANCEL:
				m_DownloadListRequests.Remove(req);
				break;
			case sysAsset.State.DOWNLOAD:
				is_continue = UpdateDownloadList_Download(req);
				break;
			case sysAsset.State.DOWNLOADED:
				req.state = sysAsset.State.COMPLETE;
				if (req.callback != null) {
					req.callback(req, sysError.None);
				}
				m_DownloadListRequests.Remove(req);
				break;
			case sysAsset.State.ERROR:
				is_continue = Update_Error(req);
				break;
			}
		} while (is_continue == true);
		return true;
	}
	protected virtual bool UpdateDownloadList_Download(RequestInfo req) {
		switch(req.phase) {
		case sysAsset.Phase.BEGIN:
			if (req.isCancel == true) {
				req.state = sysAsset.State.CANCEL;
			} else {
				OnDownloadList_Begin(req);
				m_Task.Add (DownloadList_Task(req));
				m_Task.Add (DownloadListDecode_Task(req));
				req.phase = sysAsset.Phase.MAIN;
			}
			break;
		case sysAsset.Phase.MAIN:
			if (req.error.isError == true) {
				req.NextStateError();
				OnDownloadList_End(req);
			} else {
				OnDownloadList_Main(req);
				if (m_Task.isBusy == false) {
					req.phase = sysAsset.Phase.END;
				}
			}
			break;
		case sysAsset.Phase.END:
			req.state = sysAsset.State.DOWNLOADED;
			OnDownloadList_End(req);
			if (req.isCancel == true) {
				req.state = sysAsset.State.CANCEL;
			}
			return true;
		default:
			break;
		}
		return false;
	}

	IEnumerator DownloadList_Task(RequestInfo req) {
		if (string.IsNullOrEmpty(req.url) == true) {
			appNetElm_MasterVersion api = new appNetElm_MasterVersion(new appNetElm_MasterVersion.Request(){ os = appNetElm_MasterVersion.OS.Android});
			appNetwork.instance.RequestAdd(api);
			while (api.IsSuccess == false) {
				yield return null;
			}

			appNetElm_MasterVersion.Response res = api.GetResponse<appNetElm_MasterVersion.Response>();
			if (res == null) {
				req.error = sysError.Code.RESOURCES_INVALIDDOWNLOADLIST;
				req.error.subText = ("api master version not response");
			} else {
				req.progress = 1.0f;
				req.json = res.result;
			}
		} else {
			string url = req.url;
			float	time = 0.0f;
			float	progress = req.progress;
			WWW	www = new WWW(url);
			while (www.error == null && www.isDone == false) {
				time += Time.deltaTime;
				if (time >= sysAsset._TIMEOUT_COUNT) {
					req.error = sysError.Code.RESOURCES_TIMEOUT;
					req.error.subText = (url);
					www.Dispose();
					yield break;
				}
				
				progress = req.progress;
				req.progress = www.progress;
				if (progress < req.progress) {
					time = 0.0f;
				}
				
				yield return null;
			}
			if (www.error != null) {
				req.error = sysError.Code.RESOURCES_INVALIDDOWNLOADLIST;
				req.error.subText = (url + "\n" + www.error);
				www.Dispose();
				yield break;
			}
			
			if (www.isDone == true) {
				req.progress = 1.0f;
				req.json = new sysJson(www.text);
			}
			www.Dispose();
		}
	}

	IEnumerator DownloadListDecode_Task(RequestInfo req) {
		if (req.json != null) {
			/* master */
			sysJson master_json = req.json.GetField("master_versions");
			if (master_json.isNull == false) {
				sysJson[] list = master_json.ToArray();
				if (list != null) {
					float elapsedTime = Time.realtimeSinceStartup;
					for (int i = 0; i < list.Length; ++i) {
						if (Time.realtimeSinceStartup > elapsedTime + (1.0f / 60.0f)) { // (1000.0f/60/1000)= (1.0f/60.0f)
							yield return null;
							elapsedTime = Time.realtimeSinceStartup;
						}

						sysJson obj = list[i];
						if (obj != null && obj.isNull == false) {
							string name = obj.GetFieldString("name");
							long version = obj.GetFieldLong("version");
							string url = obj.GetFieldString("url");
							long size = obj.GetFieldLong("size");
							bool api = string.IsNullOrEmpty(url);
							if (string.IsNullOrEmpty(name) == false) {
								if (api == true) {
									Debug.LogWarning("Api > " + name);
									url = ("/download/masters/" + Path.GetFileNameWithoutExtension(name));
								}

								if (this.IsReDownload(name, version, url, size, api) == true) {
									this.DownLoad(name, ".txt", -1, version, url, size, api, null);
								}
							}
						}
					}
				}
			} else {
				req.error = sysError.Code.RESOURCES_INVALIDDOWNLOADLIST;
				req.error.subText = (req.url + "\ndownload list faild");
			}

			sysJson stage_json = req.json.GetField("stage_versions");
			if (stage_json.isNull == false) {
				sysJson[] list = stage_json.ToArray();
				if (list != null) {
					float elapsedTime = Time.realtimeSinceStartup;
					for (int i = 0; i < list.Length; ++i) {
						if (Time.realtimeSinceStartup > elapsedTime + (1.0f / 60.0f)) { // (1000.0f/60/1000)= (1.0f/60.0f)
							yield return null;
							elapsedTime = Time.realtimeSinceStartup;
						}

						sysJson obj = list[i];
						if (obj != null && obj.isNull == false) {
							long stage_id = obj.GetFieldLong("stage_id");
							long version = obj.GetFieldLong("version");
							string url = obj.GetFieldString("url");
							long size = obj.GetFieldLong("size");
							bool api = string.IsNullOrEmpty(url);
							if (stage_id > 0) {
								string name = ("stage_" + stage_id);
								if (api == true) {
									url = "/download/stages/"+ stage_id;
								}
								if (this.IsReDownload(name, version, url, size, api) == true) {
									this.DownLoad(name, ".txt", -2, version, url, size, api, null);
								}
							}
						}
					}
				}
			} else {
				req.error = sysError.Code.RESOURCES_INVALIDDOWNLOADLIST;
				req.error.subText = (req.url + "\ndownload list faild");
			}

			/* resources */
			sysJson resource_json = req.json.GetField("resource_versions");
			if (resource_json.isNull == false) {
				sysJson[] list = resource_json.ToArray();
				if (list != null) {
					this.m_DownloadFiles.Clear();
					float elapsedTime = Time.realtimeSinceStartup;
					for (int i = 0; i < list.Length; ++i) {
						if (Time.realtimeSinceStartup > elapsedTime + (1.0f / 60.0f)) { // (1000.0f/60/1000)= (1.0f/60.0f)
							yield return null;
							elapsedTime = Time.realtimeSinceStartup;
						}

						sysJson obj = list[i];
						if (obj != null && obj.isNull == false) {
							string res_name = obj.GetFieldString("name");
							int res_os = obj.GetFieldInt("os");
							long res_version = obj.GetFieldLong("version");
							string res_url = obj.GetFieldString("url");
							long res_size = obj.GetFieldLong("size");
							bool res_api = string.IsNullOrEmpty(res_url);
							if (string.IsNullOrEmpty(res_name) == false) {
								if (res_api == true) {
									res_url = ("/download/resources/" + sysAssetDownloader.GetPlatformDirectory(res_os) + res_name);
								}
								
								DownloadFile dlfile = this.AddDownloadFile(res_name, res_os, res_version, res_url, res_size, res_api);
								if (this.IsReDownload(res_name, res_version, res_url, res_size, res_api) == true) {
									dlfile.redownload = true;
									if (req.IsImmidiateFile(res_name) == true) {
										this.DownLoad(res_name, string.Empty, res_os, res_version, res_url, res_size, res_api, null);
									}
								}
							}
						}
					}
				}
			} else {
				req.error = sysError.Code.RESOURCES_INVALIDDOWNLOADLIST;
				req.error.subText = (req.url + "\ndownload list faild");
			}
		}
		yield break;
	}

	bool IsReDownload(string name, long version, string url, long size, bool api) {
		DownloadCache dlcache = this.GetDownloadCache(name);
		if (dlcache == null) {
			sysDebugMenu.Log("re download ( download cache not found ) > " + name);
			return true;
		}

		// ダウンロードキャッシュがあるのにある場合はローカルファイルをチェックします。
		string string_path = sysAsset.GetLocalStoragePath(dlcache.path);
		if (File.Exists(string_path) == false) {
			sysDebugMenu.Log("re download ( file not found ) > " + name + "("+ string_path +")");
			return true;
		}

		// ファイル名が変わった場合は再ダウンロードする
		string hash_name = sysAsset.ConvertPathToHashPath(Path.GetFileNameWithoutExtension(name));
		if (dlcache.path != hash_name) {
			sysDebugMenu.Log("re download ( change path ["+ dlcache.version +"->"+ version +"] ) > " + name + "("+ string_path +")");
			return true;
		}
		
		// サイズが変わった場合は再ダウンロードする
		if (dlcache.size != size) {
			sysDebugMenu.Log("re download ( change size ["+ dlcache.version +"->"+ version +"] ) > " + name + "("+ string_path +")");
			return true;
		}

		// バージョンが変わった場合は再ダウンロードする
		if (dlcache.version < version) {
			sysDebugMenu.Log("re download ( update version ["+ dlcache.version +"->"+ version +"] ) > " + name + "("+ string_path +")");
			return true;
		}
		if (dlcache.api != api || dlcache.url != url) {
			sysDebugMenu.Log("re download ( change url ) > " + name + "("+ string_path +")");
			return true;
		}

		// キャッシュの変更時間が違う場合は不正アクセスなので再ダウンロードします。
		long timestamp = sysTimerManager.GetUnixMilliSec(File.GetLastWriteTime(string_path));
		if (dlcache.timestamp != timestamp) {
			sysDebugMenu.Log("re download ( local file illegal update ) > " + name + "("+ string_path +")");
			return true;
		}
		return false;
	}

	public RequestInfo DownloadList(string[] immidiateFiles, string url, sysAsset.Callback callback) {
		RequestInfo req = new RequestInfo();
		req.type = sysAsset.Type.DOWNLOADLIST;
		req.state = sysAsset.State.DOWNLOAD;
		req.name = ("download_list");
		req.version = (1);
		req.url = url;
		req.callback += callback;

		req.immidiateFiles = null;
		if (immidiateFiles != null) {
			req.immidiateFiles = new Dictionary<string, bool>();
			for (int i = 0; i < immidiateFiles.Length; ++i) {
				req.immidiateFiles.Add(immidiateFiles[i], true);
			}
		}

		m_DownloadListRequests.Add(req);
		return req;
	}
	public RequestInfo DownloadList(string[] immidiateFiles, sysAsset.Callback callback = null) {
		return this.DownloadList(immidiateFiles, null, callback);
	}
	public RequestInfo DownloadList(sysAsset.Callback callback = null) {
		return this.DownloadList(null, null, callback);
	}
	/////////////////////////////////////////////////////////////////
	// Update methods.
	/////////////////////////////////////////////////////////////////
	private bool UpdateDownload() {
		if (m_DownloadRequests.Count == 0) {
			if (m_DownloadTime > 0.0f) {
				OnDownloading(sysAsset.Phase.EXIT);
				m_DownloadTime = 0.0f;
				m_DownloadSizeNum = 0;
				m_DownloadSize = 0;
				SaveDownloadCache(true);
			}
			return false;
		} else if (m_DownloadTime == 0.0f) {
			// 初期化.
			m_DownloadSizeNum = 0;
			m_DownloadSize = 0;
			m_DownloadCacheTime = 0.0f;
			m_DownloadCacheCount = 0;
			if (OnDownloading(sysAsset.Phase.BEGIN) == false) {
				return true;
			}
		}

		m_DownloadTime += Time.deltaTime;

		// リクエストリストの取得.
		RequestInfo req = m_DownloadRequests[0];
		if (req == null) {
			m_DownloadRequests.RemoveAt(0);
			return true;
		}
		
		bool is_continue = false;
		do {
			is_continue = false;
			switch(req.state) {
			case sysAsset.State.CANCEL:
				m_DownloadRequests.Remove(req);
				if (m_DownloadRequests.Count > 0) {
					req = m_DownloadRequests[0];
					if (req != null) {
						is_continue = true;
					}
				}
				break;
			case sysAsset.State.DOWNLOAD:
				is_continue = UpdateDownload_Download(req);
				break;
			case sysAsset.State.DOWNLOADED:
				req.state = sysAsset.State.COMPLETE;
				if (req.callback != null) {
					req.callback(req, sysError.None);
				}
				m_DownloadRequests.Remove(req);
				break;
			case sysAsset.State.ERROR:
				is_continue = Update_Error(req);
				break;
			}
		} while (is_continue == true);

		if (OnDownloading(sysAsset.Phase.MAIN) == false) {
			return true;
		}

		if (m_DownloadRequests.Count == 0 &&
			m_DownloadTime > 0.0f) {
			OnDownloading(sysAsset.Phase.END);
		}
		return true;
	}

	protected virtual bool UpdateDownload_Download(RequestInfo req) {
		switch(req.phase) {
		case sysAsset.Phase.BEGIN:
			req.progress = 0.0f;

			if (req.isCancel == true) {
				req.state = sysAsset.State.CANCEL;
				return true;
			}

			OnDownload_Begin(req);
			m_Task.Add (Download_Task(req));
			req.phase = sysAsset.Phase.MAIN;
			break;
		case sysAsset.Phase.MAIN:
            if (req.error.isError == true) {
                m_DownloadCacheTime = Time.realtimeSinceStartup;
                SaveDownloadCache(false);
				req.NextStateError();
				OnDownload_End(req);
			} else {
				OnDownload_Main(req);
				if (m_Task.isBusy == false) {
					req.phase = sysAsset.Phase.END;
				}
			}
			break;
		case sysAsset.Phase.END:
			req.state = sysAsset.State.DOWNLOADED;

			float realtime = Time.realtimeSinceStartup;
			if (realtime - m_DownloadCacheTime > 60.0f) {
				if (SaveDownloadCache(false) == true) {
					m_DownloadCacheTime = realtime;
				}
			}

			OnDownload_End(req);
			if (req.isCancel == true) {
				req.state = sysAsset.State.CANCEL;
			}
			return true;
		default:
			break;
		}
		return false;
	}

	IEnumerator Download_Task(RequestInfo req) {
		string name = Path.GetFileNameWithoutExtension(req.name);
		string url = req.url;
		float totaltime = 0.0f;
		float time = 0.0f;
		WWW www = null;

		// 上書きされるのでﾛｰﾀﾞｰのキャッシュを消しておく
		sysAssetLoader loader = m_Asset.GetLoader();
		if (loader != null) {
			loader.ClearLoadedCache(req.name);
		}

		float downloadStartTime = Time.realtimeSinceStartup;
		float downloadEndTime = downloadStartTime;

		// URL.
		if (req.api == true) {
			if (string.IsNullOrEmpty(url) == false) {
				url = appNetwork.HostApi + url;
			} else {
				url = appNetwork.HostApi + "/download/masters/" + name;
			}
			
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers["Content-Type"] = ("application/json;");
			headers["X-Session"] = appNetwork.instance.SID.ToString();
			sysDebugMenu.Log ("url > " + url);
			www = new WWW(url, null, headers);
		} else {
			sysDebugMenu.Log ("url > " + url);
			www = new WWW(url);
		}
		// www.
		float progress = req.progress;
		while (www.error == null && www.isDone == false) {
			totaltime += UnityEngine.Random.Range(0.0f, Time.deltaTime);
			time += Time.deltaTime;
			if (time >= sysAsset._TIMEOUT_COUNT) {
				req.error = sysError.Code.RESOURCES_TIMEOUT;
				req.error.subText = (url);
				www.Dispose();
				yield break;
			}

			progress = req.progress;
			float update_progress = (www.progress * 0.7f) + (Mathf.Clamp(totaltime, 0.0f, PROGRESS_TIME_SEC) / PROGRESS_TIME_SEC) * 0.3f;
			if (update_progress > req.progress) {
				req.progress = update_progress;
			}

			if (progress < req.progress) {
				time = 0.0f;
			}
			yield return null;
		}
		downloadEndTime = Time.realtimeSinceStartup;

		// IEnumerator 内 で Debug.Log() を呼び出すとコンテキスト切り替え発生を誤検知されます
		yield return null;

		if (www.error != null) {
			req.error = sysError.Code.RESOURCES_INVALIDDOWNLOAD;
			req.error.subText = (url + "\n" + www.error);
			www.Dispose();
			yield break;
		}
		if (www.isDone == true) {
			byte[] byteArray = www.bytes;

			if (string.IsNullOrEmpty(req.ext) == false) {
				// thread.
				if (sysThreadManager.HasInstance() == true) {
					sysAssetDownloader.ThreadObject work = new sysAssetDownloader.ThreadObject(m_Asset.GetZipPass(), m_Asset.GetSharedKey(), byteArray);
					sysThreadManager.Job job = sysMonoSingleton<sysThreadManager>.instance.AddJob("binary_encode", Thread_BinaryEncode, work); 
					while (job.isEnd == false) {
						totaltime += UnityEngine.Random.Range(0.0f, Time.deltaTime);
						float update_progress = 0.7f + (Mathf.Clamp(totaltime, 0.0f, PROGRESS_TIME_SEC) / PROGRESS_TIME_SEC) * 0.3f;
						if (update_progress > req.progress) {
							req.progress = update_progress;
						}
						yield return null;
					}
					byteArray = work.out_bytes;
				} else {
					// binary_encode.
					int tag = sysFileUtil.GetFileTag(byteArray);
					if (tag == sysFileUtil.ZIP_TAG) {
						sysFileUtil.ZipHeader zip_header = sysFileUtil.GetZipHeader(byteArray);
						byteArray = sysZip.Decompress(zip_header.isPass == true ? m_Asset.GetZipPass() : null, byteArray);
					} else if ((tag & 0xffff0000) == sysFileUtil.GZIP_TAG) {
						byteArray = sysZip.Decompress(byteArray);
					}
					sysFileUtil.Options options = sysFileUtil.Options.DEFAULT;
					byteArray = sysFileUtil.BinaryEncode(m_Asset.GetZipPass(), m_Asset.GetSharedKey(), byteArray, options);
				}
			}

			// output file.
			string outputFile = sysAsset.ConvertPathToHashPath(name);
			string outputPath = sysAsset.GetLocalStoragePath(outputFile);
			sysDebugMenu.Log ("output -> " + req.name + " > " + outputPath);

			string directory = Path.GetDirectoryName(outputPath);
			if (Directory.Exists(directory) == false) {
				Directory.CreateDirectory(directory);
			}
			try {
				File.WriteAllBytes(outputPath, byteArray);
			} catch (Exception e) {
				req.error = sysError.Code.RESOURCES_WRITE_EXCEPTION;
				req.error.subText = (e.ToString());
				www.Dispose();
				yield break;
			}

			yield return null;

			string md5 = sysHelper.CalcMd5(byteArray);
			long timestamp = sysTimerManager.GetUnixMilliSec(File.GetLastWriteTime(outputPath));

			// ダウンロードキャッシュを更新します。
			this.AddDownloadCache(req, timestamp, md5, outputFile);

			DownloadFile dlfile = this.GetDownloadFile(req.name);
			if (dlfile != null) {
				dlfile.redownload = false;
			}
			
			yield return null;
			
			req.progress = 1.0f;
		}
		www.Dispose();

		if (req.size > 0 && downloadEndTime > downloadStartTime) {
			float downloadTime = downloadEndTime - downloadStartTime;
			long sizeFromSec = (long)(req.size / downloadTime);
			m_DownloadSizeNum += 1;
			m_DownloadSize += sizeFromSec;
		}
	}

	public RequestInfo DownLoad(string name, string ext, int os, long version, string url, long size, bool api, sysAsset.Callback callback) {
		RequestInfo req = null;
		for (int i = 0; i < m_DownloadRequests.Count; ++i) {
			req = m_DownloadRequests[i];
			if (req.isCancel == false && req.name == name) {
				return req;
			}
		}

		req = new RequestInfo();
		req.type = sysAsset.Type.DOWNLOAD;
		req.state = sysAsset.State.DOWNLOAD;
		req.name = (name);
		req.ext = ext;
		req.os = os;
		req.version = (version);
		req.url = url;
		req.size = size;
		req.api = api;
		req.callback += callback;
		m_DownloadRequests.Add(req);

		OnDownload_Request(req);

		return req;
	}

	public RequestInfo DownLoad(DownloadFile dlfile, sysAsset.Callback callback = null) {
		RequestInfo req = null;
		for (int i = 0; i < m_DownloadRequests.Count; ++i) {
			req = m_DownloadRequests[i];
			if (req.isCancel == false && req.name == dlfile.name) {
				return req;
			}
		}

		req = new RequestInfo();
		req.type = sysAsset.Type.DOWNLOAD;
		req.state = sysAsset.State.DOWNLOAD;
		req.name = (dlfile.name);
		req.ext = string.Empty;
		req.os = dlfile.os;
		req.version = (dlfile.version);
		req.url = dlfile.url;
		req.size = dlfile.size;
		req.api = dlfile.api;
		req.callback += callback;
		m_DownloadRequests.Add(req);
		
		OnDownload_Request(req);
		
		return req;
	}

	public RequestInfo DownloadNessesary(string name, sysAsset.Callback callback = null) {
		DownloadFile dlfile = GetDownloadFile(name);
		if (dlfile != null && dlfile.redownload == true) {
			return DownLoad(dlfile, callback);
		}
		return null;
	}

	/// <summary>
	/// エラー状態の更新処理.
	/// </summary>
	/// <returns><c>true</c>, if error was updated, <c>false</c> otherwise.</returns>
	/// <param name="req">Req.</param>
	protected virtual bool Update_Error(RequestInfo req) {
		switch(req.phase) {
		case sysAsset.Phase.BEGIN:
			if (req.isCancel == true) {
				req.state = sysAsset.State.CANCEL;
			} else {
				OnError_Begin(req);

				req.error.Print(); 
				
				req.phase = sysAsset.Phase.MAIN;
			}
			break;
		case sysAsset.Phase.MAIN:
			if (req.isCancel == true ||
			    req.isRetry == true) {
				// キャンセルなら終了する.
				req.phase = sysAsset.Phase.END;
			} else {
				OnError_Main(req);
			}
			break;
		case sysAsset.Phase.END:
			OnError_End(req);
			if (req.isCancel == true) {
				req.state = sysAsset.State.CANCEL;
			}
			if (req.isRetry == true) {
				req.NextStateRetry();
			}
			break;
		}
		return false;
	}

	/// <summary>
	/// ダウンロードキャンセル処理.
	/// </summary>
	public bool Cancel() {
		for (int i = 0; i < m_DownloadListRequests.Count; ++i) {
			m_DownloadListRequests[i].Cancel();
		}

		for (int i = 0; i < m_DownloadRequests.Count; ++i) {
			m_DownloadRequests[i].Cancel();
		}
		return m_Task.isBusy || m_DownloadListRequests.Count > 0 || m_DownloadRequests.Count > 0;
	}
	/// <summary>
	/// ダウンロードリストをすべて取得します.
	/// </summary>
	public RequestInfo[] GetRequestList() {
		return m_DownloadRequests.ToArray();
	}
	public int GetDownloadListCount() {
		return m_DownloadListRequests.Count;
	}
	public int GetDownloadCount() {
		return m_DownloadRequests.Count;
	}

	/// <summary>
	/// ダウンロードするファイルのダウンロードサイズを返します.
	/// </summary>
	public long GetDownloadSize() {
		long size = 0;
		for (int i = 0; i < m_DownloadRequests.Count; ++i) {
			size += m_DownloadRequests[i].size;
		}
		return size;
	}
	/// <summary>
	/// DLリストダウンロードタイムを返します.
	/// </summary>
	public float GetDownloadListTime() {
		return m_DownloadListTime;
	}
	/// <summary>
	/// ダウンロードタイムを返します.
	/// </summary>
	public float GetDownloadTime() {
		return m_DownloadTime;
	}
	/// <summary>
	/// 1秒あたりのダウンロードサイズを返します.
	/// </summary>
	public float GetDownloadSizeFromSec() {
		if (m_DownloadSizeNum == 0) {
			return 0.0f;
		}
		return m_DownloadSize / m_DownloadSizeNum;
	}

	public int GetDownloadFileCount() {
		return m_DownloadFiles.Count;
	}
	public DownloadFile GetDownloadFile(string name) {
		DownloadFile dl = null;
		if (m_DownloadFiles.TryGetValue(name.ToLower(), out dl) == true) {
			return dl;
		}
		return null;
	}
	public DownloadFile[] GetDownloadFiles() {
		return m_DownloadFiles.Values.ToArray();
	}
	public DownloadFile[] GetReDownloadFiles() {
		List<DownloadFile> list = new List<DownloadFile>();
		foreach (var dlfile in m_DownloadFiles) {
			if (dlfile.Value.redownload == true) {
				list.Add(dlfile.Value);
			}
		}
		return list.ToArray();
	}

	private DownloadFile AddDownloadFile(string name, int os, long version, string url, long size, bool api) {
		// すでに存在する場合は削除する.
		if (m_DownloadFiles.ContainsKey(name) == true) {
			m_DownloadFiles.Remove(name);
		}
		
		DownloadFile dlfile = new DownloadFile();
		dlfile.redownload = false;
		dlfile.name = (name);
		dlfile.os = (os);
		dlfile.version = (version);
		dlfile.url = url;
		dlfile.size = size;
		dlfile.api = api;

		m_DownloadFiles.Add (name, dlfile);

		return dlfile;
	}

	/// <summary>
	/// 再ダウンロードするファイルのダウンロードサイズを返します.
	/// </summary>
	public long GetReDownloadSize() {
		long size = 0;
		foreach (var dlfile in m_DownloadFiles) {
			if (dlfile.Value.redownload == true) {
				size += dlfile.Value.size;
			}
		}
		return size;
	}
	public bool HasReDownloadFile() {
		foreach (var dlfile in m_DownloadFiles) {
			if (dlfile.Value.redownload == true) {
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// キャッシュしたリストをすべて取得します.
	/// </summary>
	public DownloadCache[] GetCacheList() {
		if (m_DownloadCache == null) {
			return null;
		}
		return m_DownloadCache.Values.ToArray();
	}
	/// <summary>
	/// キャッシュを取得します.
	/// </summary>
	public DownloadCache GetDownloadCache(string name) {
		if (m_DownloadCache == null) {
			return null;
		}
		
		if (m_DownloadCache.ContainsKey(name) == true) {
			return m_DownloadCache[name];
		}

		return null;
	}

	/// <summary>
	/// キャッシュをファイル名で取得します.
	/// </summary>
	public DownloadCache GetDownloadCacheFromFileName(string name) {
		if (m_DownloadCache == null) {
			return null;
		}

		foreach (var dlcache in m_DownloadCache) {
			if (Path.GetFileName(dlcache.Value.path) == name) {
				return dlcache.Value;
			}
		}
		
		return null;
	}

	/// <summary>
	/// キャッシュを更新します.
	/// </summary>
	private void AddDownloadCache(RequestInfo req, long timestamp, string md5, string output) {
		if (m_DownloadCache == null) {
			m_DownloadCache = new Dictionary<string, DownloadCache>();
		}

		DownloadCache el = GetDownloadCache(req.name);
		if (el == null) {
			el = new DownloadCache ();
			el.timestamp = timestamp;
			el.path = output;
			el.name = req.name;
			el.version = req.version;
			el.url = req.url;
			el.size = req.size;
			el.api = req.api;
			el.md5 = md5;
			m_DownloadCache [req.name] = el;
		} else {
			el.timestamp = timestamp;
			el.path = output;
			el.name = req.name;
			el.version = req.version;
			el.url = req.url;
			el.size = req.size;
			el.api = req.api;
			el.md5 = md5;
		}
	}
	/// <summary>
	/// ダウンロードキャッシュを削除します.
	/// </summary>
	public void RemoveDownloadCache() {
		if (m_DownloadCache != null) {
			m_DownloadCache = null;
		}
		SaveDownloadCache(true);
	}

	/// <summary>
	/// ダウンロードキャッシュを削除します.
	/// </summary>
	public void RemoveDownloadCache(RequestInfo req) {
		if (m_DownloadCache == null) {
			return;
		}
		
		if (m_DownloadCache.ContainsKey(req.name) == true) {
			m_DownloadCache.Remove(req.name);
		}
		SaveDownloadCache(true);
	}
	/// <summary>
	/// ダウンロードキャッシュを削除します.
	/// </summary>
	public void RemoveDownloadCache(string name) {
		if (m_DownloadCache == null) {
			return;
		}
		
		if (m_DownloadCache.ContainsKey(name) == true) {
			m_DownloadCache.Remove(name);
		}
		SaveDownloadCache(true);
	}
	///
	///	downloadcache keyは公開URLに合わせる
	///
	public virtual string GetDownloadCacheVersion() {
		return appNetwork.SERVER_URL_API_DEV;
	}
	/// <summary>
	/// ダウンロードキャッシュの保存.
	/// </summary>
	private bool SaveDownloadCache(bool force) {
		if (force == false) {
			if (m_DownloadCache == null || m_DownloadCacheCount == m_DownloadCache.Count) {
				return false;
			}
		}

		MiniJSONUtil.Serializer json = MiniJSONUtil.CreateObjectSerializer();
		MiniJSONUtil.Serializer array_json = MiniJSONUtil.CreateArraySerializer();
		if (m_DownloadCache != null) {
			foreach (KeyValuePair<string, DownloadCache> kvp in m_DownloadCache) {
				MiniJSONUtil.Serializer obj_json = MiniJSONUtil.CreateObjectSerializer();
				obj_json.AddField("timestamp", kvp.Value.timestamp);
				obj_json.AddField("path", kvp.Value.path);
				obj_json.AddField("name", kvp.Value.name);
				obj_json.AddField("version", kvp.Value.version);
				obj_json.AddField("url", kvp.Value.url);
				obj_json.AddField("size", kvp.Value.size);
				obj_json.AddField("api", kvp.Value.api);
				obj_json.AddField("md5", kvp.Value.md5);
				array_json.Add(obj_json);
			}

			json.AddField("ver", sysAsset._DOWNLOAD_VER);
			json.AddField("host", this.GetDownloadCacheVersion());
			json.AddField("array", array_json);
			m_DownloadCacheCount = m_DownloadCache.Count;
		}
		sysSecurityPlayerPrefs.SetEncrypt(sysAsset._DOWNLOAD_KEY, json.Print(false));
		sysSecurityPlayerPrefs.Save();
		return true;
	}
	/// <summary>
	/// ダウンロードキャッシュの読み込み.
	/// </summary>
	private void LoadDownloadCache() {
		string json_text = sysSecurityPlayerPrefs.GetEncrypt(sysAsset._DOWNLOAD_KEY, string.Empty);
		if (string.IsNullOrEmpty(json_text) == false) {
			m_DownloadCache = new Dictionary<string, DownloadCache>();
			if (string.IsNullOrEmpty(json_text) == false) {
				IDictionary root_dic = (IDictionary)miniJSON.Json.Deserialize(json_text);
				if (root_dic.Contains("host") == true && MiniJSONUtil.GetSafeString(root_dic, "host") != appNetwork.SERVER_URL_API_DEV) {
					// URLが違うキャッシュを含んでいれば再度ダウンロードさせる.
					m_DownloadCache.Clear();
					return;
				}
				if (MiniJSONUtil.GetSafeString(root_dic, "ver") != sysAsset._DOWNLOAD_VER) {
					m_DownloadCache.Clear();
					return;
				}

				IList array_dic = MiniJSONUtil.GetList(root_dic, "array");
				if (array_dic != null && array_dic.Count > 0) {
					for (int i = 0; i < array_dic.Count; ++i) {
						IDictionary obj_dic = MiniJSONUtil.GetDictionary(array_dic, i);
						if (obj_dic != null) {
							DownloadCache info = new DownloadCache();
							info.timestamp = MiniJSONUtil.GetSafeLong(obj_dic, "timestamp");
							info.path = MiniJSONUtil.GetSafeString(obj_dic, "path");
							info.name = MiniJSONUtil.GetSafeString(obj_dic, "name");
							info.version = MiniJSONUtil.GetSafeLong(obj_dic, "version");
							info.url = MiniJSONUtil.GetSafeString(obj_dic, "url");
							info.size = MiniJSONUtil.GetSafeLong(obj_dic, "size");
							info.api = MiniJSONUtil.GetSafeBool(obj_dic, "api");
							info.md5 = MiniJSONUtil.GetSafeString(obj_dic, "md5");
							m_DownloadCache[info.name] = info;
						}
					}
				}
			}
		}
		if (m_DownloadCache == null || m_DownloadCache.Count == 0) {
			sysSecurityPlayerPrefs.DeleteKey(sysAsset._DOWNLOAD_KEY);
			sysSecurityPlayerPrefs.Save();
			#if !UNITY_WEBGL
			Caching.CleanCache();
			#endif
		}
	}
	
	/// <summary>
	/// 指定したファイルがリスト内にあればそのバージョンとローカルにあるバージョンを比べて.
	/// ダウンロードが必要かどうかを返します.
	/// (すでにダウンロードしたファイルはダウンロードしない.)
	/// </summary>
	public bool IsNeedToDownload(string name) {
		DownloadFile dlfile = GetDownloadFile(name);
		if (dlfile != null && dlfile.redownload == true) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// ダウンロード中ならtrueを返します.
	/// </summary>
	public bool IsBusy() {
		if (sysAsset.IsSystemLock() == true) {
            return true;
        }
        return (m_Task.isBusy || m_DownloadListRequests.Count > 0 || m_DownloadRequests.Count > 0);
	}
    #region

    ////////////////////////////////////////////////////////
    /// thread
    ////////////////////////////////////////////////////////
    public class ThreadObject {
		public string                   pass;
        public sysCipher.SharedKey		security;
        public byte[]                   in_bytes;
		public byte[]                   out_bytes;

		public ThreadObject(string _pass, sysCipher.SharedKey _security, byte[] _src) {
			pass = _pass;
			security = _security;
			in_bytes = _src;
			out_bytes = null;
        }
    }
    private void Thread_BinaryEncode(sysThreadManager.Job job) {
        ThreadObject work = job.work as ThreadObject;
        if (work == null) {
            return;
        }
		byte[] temp = work.in_bytes;
		int tag = sysFileUtil.GetFileTag(temp);
		if (tag == sysFileUtil.ZIP_TAG) {
			sysFileUtil.ZipHeader zip_header = sysFileUtil.GetZipHeader(temp);
			temp = sysZip.Decompress(zip_header.isPass == true ? work.pass : null, temp);
		} else if ((tag & 0xffff0000) == sysFileUtil.GZIP_TAG) {
			temp = sysZip.Decompress(temp);
		}

		sysFileUtil.Options options = sysFileUtil.Options.ZIP_COMPRESS; // !@ 軽量版
        work.out_bytes = sysFileUtil.BinaryEncode(work.pass, work.security, temp, options);
	}

	////////////////////////////////////////////////////////
	/// callback
	////////////////////////////////////////////////////////
	protected virtual bool OnDownloadingList(sysAsset.Phase phase) {
		if ((m_Asset) != null) {
			return m_Asset.OnDownloadingList(phase);
		}
		return true;
	}
 
	protected virtual void OnDownloadList_Begin(RequestInfo req) {
		if ((m_Asset) != null) {
			m_Asset.OnDownloadList_Begin(req);
		}
	}
	protected virtual void OnDownloadList_Main(RequestInfo req) {
		if ((m_Asset) != null) {
			m_Asset.OnDownloadList_Main(req);
		}
	}
	protected virtual void OnDownloadList_End(RequestInfo req) {
		if ((m_Asset) != null) {
			m_Asset.OnDownloadList_End(req);
		}
	}
	
	protected virtual bool OnDownloading(sysAsset.Phase phase) {
		if ((m_Asset) != null) {
			return m_Asset.OnDownloading(phase);
		}
		return true;
	}
	
	protected virtual void OnDownload_Request(RequestInfo req) {
		if ((m_Asset) != null) {
			m_Asset.OnDownload_Request(req);
		}
	}
	protected virtual void OnDownload_Begin(RequestInfo req) {
		if ((m_Asset) != null) {
			m_Asset.OnDownload_Begin(req);
		}
	}
	protected virtual void OnDownload_Main(RequestInfo req) {
		if ((m_Asset) != null) {
			m_Asset.OnDownload_Main(req);
		}
	}
	protected virtual void OnDownload_End(RequestInfo req) {
		if ((m_Asset) != null) {
			m_Asset.OnDownload_End(req);
		}
	}

	protected virtual void OnError_Begin(RequestInfo req) {
		if ((m_Asset) != null) {
			m_Asset.OnError_Begin(req);
		}
	}
	protected virtual void OnError_Main(RequestInfo req) {
		if ((m_Asset) != null) {
			m_Asset.OnError_Main(req);
		}
	}
	protected virtual void OnError_End(RequestInfo req) {
		if ((m_Asset) != null) {
			m_Asset.OnError_End(req);
		}
	}
    #endregion
}
