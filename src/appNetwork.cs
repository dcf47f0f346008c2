/*
 * Turns failed server requests into player-facing error handling on top of sysNetwork.
 * ResultStatusInfoTable maps each known status code to a local message id and an ErrorNotice.
 * OnErrorBegin uses that to build the dialog text and pick a window, OnErrorMain handles the
 * no-window cases, and OnErrorEnd hands off to the base class. Each dialog sets the inherited
 * m_UpdateState to Error_End when its window closes. The class also keeps a lazily found or
 * created singleton, static API and download host strings shared by every instance, and the
 * session id.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// AppNetwork フレームワーク class.
/// </summary>
	[AddComponentMenu("Scripts/Network/appNetwork")]
public class appNetwork : sysNetwork
{
	/// <summary> result_statusの定義. </summary>
	public enum ResultStatus
	{
		/// <summary>
		/// OK has no entry in ResultStatusInfoTable, so if status 10000 reaches the error hooks it
		/// is handled through the request's defaultWWWError entry.
		/// </summary>
		OK = 10000,
		/// <summary>
		/// Each DefaultWWWError entry in the table uses message id error000 and differs only in its
		/// notice type. The error hooks substitute a request's defaultWWWError for any status code
		/// that has no entry of its own.
		/// </summary>
		DefaultWWWErrorOk = 1000,
		DefaultWWWErrorRetryTitle = 1001,
		DefaultWWWErrorTitle = 1002,
		DefaultWWWErrorHome = 1003,
		DefaultWWWErrorRetryHome = 1004,
		DefaultWWWErrorRetryGiveup = 1005,
		/// <summary>
		/// Only CheckIgnoreError tests for this status. It has no table entry, so unless it is
		/// suppressed it is shown through the request's defaultWWWError.
		/// </summary>
		MaintenanceCountOver = 2000,

		UNKNOWN_ERROR = 10001,
		INVALID_REQUEST_HASH = 10002,
		SESSION_EXPIRED = 10003,
		UUID_ALREADY_EXISTS = 10004,
		USER_NOT_FOUND = 10005,
		INVALID_PARAMETER = 10006,
		MAINTENANCE = 10007,
		/// <summary>
		/// For this status CheckIgnoreError decides suppression from the element's
		/// MaintenanceCountProc alone. isIgnoreError is not consulted.
		/// </summary>
		DIFFERENT_MAINTENANCE_COUNT = 10008,
		USER_BANNED = 20000,
		USER_ALREADY_RESTORED = 20001,
		USER_MIGRATING = 20002,
		FRIEND_CODE_NOT_FOUND = 30000,
		FRIEND_REFUSED_BY_LIMIT = 30001,
		FRIEND_COUNT_EXCEED = 30002,
		FRIEND_ALREADY_ACCEPTED = 30003,
		FRIEND_ALREADY_APPLIED = 30004,
		FRIEND_REQUEST_NOT_FOUND = 30005,
		FRIEND_ALREADY_RECEIVED = 30006,
		ALREADY_JOINED_INVITATION = 30007,
		FRIEND_SEARCH_LOCKED = 30008,
		FRIEND_SEARCH_REFUSED = 30009,
		MONEY_INSUFFICIENT = 40000,
		STAMINA_INSUFFICIENT = 40001,
		STAMINA_ALREADY_FULL = 40002,
		ITEM_INSUFFICIENT = 40003,
		COIN_INSUFFICIENT = 40004,
		FRIEND_POINT_INSUFFICIENT = 40005,
		QUEST_NOT_OPEN = 50000,
		QUEST_TIME_PERIOD_MISMATCHED = 50001,
		QUEST_FREE_CONTINUE_MISMATCHIHED = 50002,
		ACHIEVEMENT_ALREADY_RECEIVED = 60000,
		ACHIEVEMENT_NOT_FOUND = 60001,
		GACHA_EVENT_EXPIRED = 70000,
	}

	/// <summary>
	/// Selects which window OnErrorBegin opens and what happens after it closes. None and
	/// NoDispRetry open nothing in OnErrorBegin; OnErrorMain acts on them instead.
	/// </summary>
	public enum ErrorNotice
	{
		None, //!< 通知なし
		OK, //!< 「了解」のみ
		Title, //!< 「了解」押下で、メニュー（タイトル画面）に戻す
		UserDelCheck, //!< ユーザ削除の確認
		Home, //!< 「了解」押下で、HOMEに戻す
		RetryTitle, //!< 「リトライ」と「メニューに戻る」を選択
		RetryHome, //!< 「リトライ」と「HOMEに戻る」を選択
		RetryGiveup, //!< 「リトライ」と「あきらめる」を選択
		Quit, //!< 「了解」押下で前画面に戻る
		Maintenance, //!< メンテナンス通知処理。「了解」押下でメンテナンス前の画面（通常メニューまたはタイトル）に戻る。
		NoDispRetry, //!< 表示なしのリトライ処理
		DifferenctWeather, //!< 気象予報へ不一致。「そらへ」へ見に行く or 「了解」押下で前の画面に戻る
	}

	/// <summary>
	/// Pairs a local message id with a notice type. Both are fixed at construction and exposed
	/// read-only.
	/// </summary>
	public class ResultStatusInfo
	{
		private string m_Message_id;
		private ErrorNotice m_ErrNotice;

		public ResultStatusInfo(string msgId, ErrorNotice notice)
		{
			m_Message_id = msgId;
			m_ErrNotice = notice;
		}

		public ErrorNotice errorNotice
		{
			get
			{
				return m_ErrNotice;
			}
		}

		public string titleText
		{
			get
			{
				// When the local message table is loaded, the title is looked up there, with a
				// null or empty id replaced by error000. Otherwise the fixed text "ErrorTitle" is
				// returned.
				if (appLocalMessageParam.isValid)
				{
					return appLocalMessageParam.GetErrorTitle(string.IsNullOrEmpty(m_Message_id) ? "error000" : m_Message_id);
				}

				return "ErrorTitle";
			}
		}

		public string descText
		{
			get
			{
				// Uses the same fallback rules as titleText, but for the body text, with
				// "ErrorDesc" as the placeholder.
				if (appLocalMessageParam.isValid)
				{
					return appLocalMessageParam.GetErrorDesc(string.IsNullOrEmpty(m_Message_id) ? "error000" : m_Message_id);
				}

				return "ErrorDesc";
			}
		}
	}

	/// <summary>
	/// Stays empty until SetSessionId is called, so haveSID is false until then.
	/// </summary>
	private string m_SessionId = string.Empty;

	/// <summary>
	/// result_status情報テーブル.
	/// </summary>
	public readonly Dictionary<ResultStatus, ResultStatusInfo> ResultStatusInfoTable = new Dictionary<ResultStatus, ResultStatusInfo>() {
		{ ResultStatus.DefaultWWWErrorOk, new ResultStatusInfo("error000", ErrorNotice.OK) },
		{ ResultStatus.DefaultWWWErrorRetryTitle, new ResultStatusInfo("error000", ErrorNotice.RetryTitle) }, //!< 通信エラーだが再トライ付き
		{ ResultStatus.DefaultWWWErrorTitle, new ResultStatusInfo("error000", ErrorNotice.Title) }, //!< HTTP通信エラー
		{ ResultStatus.DefaultWWWErrorHome, new ResultStatusInfo("error000", ErrorNotice.Home) }, //!< HTTP通信エラー
		{ ResultStatus.DefaultWWWErrorRetryHome, new ResultStatusInfo("error000", ErrorNotice.RetryHome) }, //!< 通信エラーだが再トライ付き
		{ ResultStatus.DefaultWWWErrorRetryGiveup, new ResultStatusInfo("error000", ErrorNotice.RetryGiveup) }, //!< 通信エラーだが再トライ付き
		{ ResultStatus.UNKNOWN_ERROR, new ResultStatusInfo("error000", ErrorNotice.Title) }, //!< "原因不明のエラー"
		{ ResultStatus.INVALID_REQUEST_HASH, new ResultStatusInfo("error000", ErrorNotice.Title) }, //!< "原因不明のエラー"
		{ ResultStatus.SESSION_EXPIRED, new ResultStatusInfo("error000", ErrorNotice.Title) }, //!< "原因不明のエラー"
		{ ResultStatus.UUID_ALREADY_EXISTS, new ResultStatusInfo("error002", ErrorNotice.NoDispRetry) }, //!< "UUID重複エラー"
		{ ResultStatus.USER_NOT_FOUND, new ResultStatusInfo("error003", ErrorNotice.UserDelCheck) }, //!< "ユーザ情報が正しくありません。"
		{ ResultStatus.INVALID_PARAMETER, new ResultStatusInfo("error004", ErrorNotice.Title) }, //!< "リクエストパラメータが正しくありません"
		{ ResultStatus.MAINTENANCE, new ResultStatusInfo("error005", ErrorNotice.Title) }, //!< "現在サーバメンテナンス中です"
		{ ResultStatus.DIFFERENT_MAINTENANCE_COUNT, new ResultStatusInfo("exist_new_data", ErrorNotice.Title) }, //!< "前回通信時にアクセスされていたサーバと異なるサーバにアクセスされました。直前の操作が最新データとは限りませんので、初めからやり直してください。「最新データに戻る」をタッチすると、タイトル画面へ戻り、最新データで起動し直します"
		{ ResultStatus.USER_BANNED, new ResultStatusInfo("error006", ErrorNotice.Quit) }, //!< "不正行為の報告があったため、処分されました詳しくはレビュー・掲示板等以下連絡先へメールにてお問い合わせください。（実際に運営していただく際に作成。）"
		{ ResultStatus.USER_ALREADY_RESTORED, new ResultStatusInfo("error021", ErrorNotice.OK) }, //!< ["アカウントがすでに復旧されています"]
		{ ResultStatus.USER_MIGRATING, new ResultStatusInfo("error030", ErrorNotice.OK) }, //!< ["現在、他の端末でバックアップ操作中です"]
		{ ResultStatus.FRIEND_CODE_NOT_FOUND, new ResultStatusInfo("error007", ErrorNotice.OK) }, //!< no user has the friend code searched for
		{ ResultStatus.FRIEND_REFUSED_BY_LIMIT, new ResultStatusInfo("error008", ErrorNotice.OK) }, //!< ["ユーザからの申請を拒否しているため、申請を行えませんでした"]
		{ ResultStatus.FRIEND_COUNT_EXCEED, new ResultStatusInfo("error009", ErrorNotice.OK) }, //!< ["登録可能フレンド数を超過しているため、承認できませんでした"]
		{ ResultStatus.FRIEND_ALREADY_ACCEPTED, new ResultStatusInfo("error010", ErrorNotice.OK) }, //!< ["すでに対象ユーザはフレンドとして登録済みです"]
		{ ResultStatus.FRIEND_ALREADY_APPLIED, new ResultStatusInfo("error011", ErrorNotice.OK) }, //!< ["すでに対象ユーザへの申請は行われています"]
		{ ResultStatus.FRIEND_REQUEST_NOT_FOUND, new ResultStatusInfo("error012", ErrorNotice.OK) }, //!< ["フレンドリクエストが見つかりませんでした"]
		{ ResultStatus.FRIEND_ALREADY_RECEIVED, new ResultStatusInfo("error022", ErrorNotice.OK) }, //!< ["すでに対象ユーザから申請されています"]
		{ ResultStatus.ALREADY_JOINED_INVITATION, new ResultStatusInfo("error023", ErrorNotice.OK) }, //!< ["申請は生きていますが、すでにクエストに参加しているため、招待を受けることはできません"]
		{ ResultStatus.FRIEND_SEARCH_LOCKED, new ResultStatusInfo("error024", ErrorNotice.OK) }, //!< ["対象ユーザはロックされているため検索できませんでした"]
		{ ResultStatus.FRIEND_SEARCH_REFUSED, new ResultStatusInfo("error025", ErrorNotice.OK) }, //!< ["対象ユーザを検索から拒否しているため、検索できませんでした"]
		{ ResultStatus.MONEY_INSUFFICIENT, new ResultStatusInfo("error013", ErrorNotice.OK) }, //!< ["お金が足りない"]
		{ ResultStatus.STAMINA_INSUFFICIENT, new ResultStatusInfo("error014", ErrorNotice.Home) }, //!< ["スタミナが足りない"]
		{ ResultStatus.STAMINA_ALREADY_FULL, new ResultStatusInfo("error015", ErrorNotice.OK) }, //!< ["スタミナが最大値に達しているため回復操作が不可能"]
		{ ResultStatus.ITEM_INSUFFICIENT, new ResultStatusInfo("error016", ErrorNotice.OK) }, //!< ["アイテムが足りない"]
		{ ResultStatus.COIN_INSUFFICIENT, new ResultStatusInfo("error017", ErrorNotice.OK) }, //!< ["コインが足りない"]
		{ ResultStatus.FRIEND_POINT_INSUFFICIENT, new ResultStatusInfo("error020", ErrorNotice.OK) }, //!< ["フレンドポイントが足りない"]
		{ ResultStatus.QUEST_NOT_OPEN, new ResultStatusInfo("error018", ErrorNotice.Home) }, //!< ["クエストの開催時刻ではありません"]
		{ ResultStatus.QUEST_TIME_PERIOD_MISMATCHED, new ResultStatusInfo("error019", ErrorNotice.DifferenctWeather) }, //!< ["充填バトルコース実行時に天候情報が夜→朝もしくは朝→夜に変わった場合"]
		{ ResultStatus.QUEST_FREE_CONTINUE_MISMATCHIHED, new ResultStatusInfo("error029", ErrorNotice.OK) }, //!< ["実行可能バトルチケットが0で、フリーコンティニュー不可のタイミング"]
		{ ResultStatus.ACHIEVEMENT_ALREADY_RECEIVED, new ResultStatusInfo("error026", ErrorNotice.OK) }, //!< ["実績報酬はすでに受け取られています"]
		{ ResultStatus.ACHIEVEMENT_NOT_FOUND, new ResultStatusInfo("error028", ErrorNotice.OK) }, //!< ["実績が見つかりません"]
		{ ResultStatus.GACHA_EVENT_EXPIRED, new ResultStatusInfo("error027", ErrorNotice.Title) }, //!< ["ガチャイベントの有効期限切れのためガチャを引けません"]
	};

  #region Singleton

	/// <summary> URL for dev. </summary>
	public static readonly string SERVER_URL_API_DEV = "http://api.game-server.example";

	/// <summary> Refresh URL for API. </summary>
	private static string sServerHostApi = SERVER_URL_API_DEV;
	/// <summary> Refresh URL for Download. </summary>
	private static string sServerHostDl = string.Empty;

	/// <summary> Reference to this class. </summary>
	private static appNetwork m_Instance = null;

  #endregion

	/// <summary> Session ID </summary>
	public string SID
	{
		get { return m_SessionId; }
	}

	/// <summary>
	/// ホスト情報を保持済みか.
	/// </summary>
	public bool haveHost
	{
		// Both hosts must be non-empty. The download host starts empty, so this stays false until
		// ChangeHostDl receives a non-empty url, even though the API host has a default.
		get { return !string.IsNullOrEmpty(sServerHostApi) && !string.IsNullOrEmpty(sServerHostDl); }
	}

	/// <summary>
	/// セッションID情報を保持済みか.
	/// </summary>
	public bool haveSID
	{
		get { return !string.IsNullOrEmpty(m_SessionId); }
	}

	#region Singleton
  
	/// <summary> APIホスト情報. </summary>
	public static string HostApi
	{
		// The hosts are static, so they outlive DestroyInstance and are shared by whichever
		// instance exists.
		get { return sServerHostApi; }
	}

	/// <summary>
	/// APIホスト情報を変更.
	/// </summary>
	/// <param name="url">URL.</param>
	public static void ChangeHostApi(string url)
	{
		// The url is stored as given. A null or empty value makes haveHost false.
		sServerHostApi = url;
	}

	/// <summary> ダウンロードホスト情報. </summary>
	public static string HostDl
	{
		get { return sServerHostDl; }
	}

	/// <summary>
	/// ダウンロードホスト情報を変更.
	/// </summary>
	/// <param name="url">URL.</param>
	public static void ChangeHostDl(string url)
	{
		sServerHostDl = url;
	}

	/// <summary> 外部アクセス用のプロパティ. </summary>
	public static appNetwork instance
	{
		// Looks in three places in order: the cached reference, then an appNetwork already in the
		// scene, then a new object from sysMonoSingletonUtil.CreateObject. This path never calls
		// Initialize. It returns null if CreateObject returns null.
		get
		{
			// もしインスタンスが見つからないなら検索してみる
			if (m_Instance == null)
			{
				// The scene search runs only while the cache is null, that is, on first access or
				// after DestroyInstance.
				m_Instance = FindObjectOfType(typeof(appNetwork)) as appNetwork;

				if (m_Instance == null)
				{
					GameObject temporaryObj = sysMonoSingletonUtil.CreateObject(typeof(appNetwork));

					if (temporaryObj != null)
					{
						m_Instance = temporaryObj.GetComponent<appNetwork>();

						if (m_Instance == null)
						{
							Debug.LogError("Non component > Singleton/appNetwork");
							// Application.Quit does not end this call, so the getter still goes on
							// to return null.
							Application.Quit();
						}
					}
				}
			}

			return m_Instance;
		}
	}

	/// <summary> インスタンスがあるかどうか.  </summary>
	public static bool HasInstance()
	{
		// Reads only the cache and does no scene search. An appNetwork that exists in the scene
		// but has not yet been found through instance gives false.
		return m_Instance != null;
	}

  /// <summary> インスタンスを生成します. </summary>
	/// <param name="playerName">デバイス内のプレイヤー名</param>
	public static void CreateInstance(string playerName)
	{
		// もしインスタンスが見つからないなら検索してみる
		if (!m_Instance)
		{
			// The check above uses Unity's implicit bool on the object, so a destroyed component
			// also counts as missing. No scene search is done, so an appNetwork already in the
			// scene that is not yet cached gets a second object beside it.
			GameObject temporaryObj = sysMonoSingletonUtil.CreateObject(typeof(appNetwork));

			if (temporaryObj != null)
			{
				m_Instance = temporaryObj.GetComponent<appNetwork>();

				if (m_Instance == null)
				{
					Debug.LogError("Non component > Singleton/appNetwork");
					Application.Quit();
				}

				// Initialize is called on this path only; the instance getter creates objects
				// without calling it.
				m_Instance.Initialize();
			}
		}
	}

	/// <summary> インスタンスを削除 </summary>
	public static void DestroyInstance()
	{
		if (m_Instance != null)
		{
			// Release runs before the GameObject is destroyed. Clearing the cache makes the next
			// instance access search or create again.
			m_Instance.Release();
			GameObject.Destroy(m_Instance.gameObject);
			m_Instance = null;
		}
	}

	#endregion // Singleton

	/// <summary>
	/// SIDを設定.
	/// </summary>
	public void SetSessionId(string sid)
	{
		// The id is stored and also passed to appNativeUtil.SetNetworkSSID. An empty sid makes
		// haveSID false.
		m_SessionId = sid;

		// ネットワーク関連の設定完了
		appNativeUtil.SetNetworkSSID(sid);
	}

	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// 起動処理.
	/// </summary>
	protected override void OnAwake()
  {
  }

	/// <summary>
	/// リセット.
	/// </summary>
	protected override void OnReset()
	{
	}

	/// <summary>
	/// パラメータ初期化処理1.
	/// </summary>
	protected override void OnParamInitialize()
	{
	}

	/// <summary>
	/// リクエストを追加する.
	/// </summary>
	/// <param name="request">要求.</param>
	public override void RequestAdd(sysNetworkElement request)
	{
		// Goes through the two-argument overload with isCheckTime false. A null request is
		// therefore dropped and no time check is made.
		RequestAdd(request, false);
	}
	/// <summary>
	/// リクエストを追加する.
	/// </summary>
	/// <param name="request"></param>
	/// <param name="isCheckTime"></param>
	public void RequestAdd(sysNetworkElement request, bool isCheckTime)
	{
		// A null request is ignored rather than queued.
		if (request == null)
		{
			return;
		}

		// CheckAbsoluteTimeAndClientTime is called only when isCheckTime is true. If it returns
		// true, an appNetElm_AdjustTime element is queued in place of the request and holds it as
		// NextRequest. The original request itself is not queued here.
		if (isCheckTime &&
				appNetworkUtil.CheckAbsoluteTimeAndClientTime())
		{
			appNetElm_AdjustTime adjustElm = new appNetElm_AdjustTime();
			adjustElm.NextRequest = request;
			base.RequestAdd(adjustElm);

			return ;
		}

		// 足りない条件は内部で補完
		base.RequestAdd(request);
	}

	/// <summary>
	/// エラー出力判定.
	/// </summary>
	private bool CheckIgnoreError(appNetworkElement elm)
	{
		// Returns true when error output should be suppressed. The callers cast with as, so both a
		// null request and a request that is not an appNetworkElement come back false and their
		// errors are shown.
		if (elm == null)
		{
			return false;
		}

		// 出力抑止
		appNetwork.ResultStatus resultStatus = (appNetwork.ResultStatus)elm.StatusCode;

		// Marks the two maintenance-count statuses, for which only MaintenanceCountProc decides:
		// Pass for DIFFERENT_MAINTENANCE_COUNT, PassClient for MaintenanceCountOver. For example,
		// status 10008 with isIgnoreError true and a proc other than Pass returns false, and the
		// dialog is shown.
		bool checkMaintenanceCount = false;
		if (resultStatus == ResultStatus.DIFFERENT_MAINTENANCE_COUNT)
		{
			checkMaintenanceCount = true;
			if (elm.GetMaintenanceCountProc() == appNetworkElement.MaintenanceCountProc.Pass)
			{
				// 他の端末からメンテナンスが後発されている
				return true;
			}
		}
		else if (resultStatus == ResultStatus.MaintenanceCountOver)
		{
			checkMaintenanceCount = true;
			if (elm.GetMaintenanceCountProc() == appNetworkElement.MaintenanceCountProc.PassClient)
			{
				// クライアントでのメンテカウントが一定回数超えた
				return true;
			}
		}

		// For every other status, the element's isIgnoreError alone decides.
		if (elm.isIgnoreError && !checkMaintenanceCount)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// エラー開始.
	/// アプリの内部処理のタイミングでエラーが発生したとき
	/// </summary>
	/// <param name="req">要求要素.</param>
  protected override void OnErrorBegin(sysNetworkElement req)
  {
		// A suppressed error returns before any window is created, so this method never sets
		// Error_End for it.
		if (CheckIgnoreError(req as appNetworkElement))
		{
			return;
		}

		// 汎用エラー処理.
		ResultStatus resultStatus = (ResultStatus)req.StatusCode;
		string messages = "ERROR";
		// The request's ResultError is kept as the body only when no common response is parsed and
		// the status has its own table entry with no server message replacing it.
		string messagesMinor = req.ResultError;
		ErrorNotice errNotice = ErrorNotice.OK;

		ResultStatusInfo resultStatusInfo = null;

		// Known statuses take their title and notice type from the table. Unknown ones go to the
		// else branch below.
		if (ResultStatusInfoTable.ContainsKey(resultStatus))
		{
			resultStatusInfo = ResultStatusInfoTable[resultStatus];
		}

		//	リザルトからメッセージ取得
		appNetworkElement.ResponseCommon dat = null;

		appNetworkElement appreq = req as appNetworkElement;
		if (appreq != null)
		{
			// A non-null parsed response always replaces the body with the server's message, even
			// if that message is null or empty. In that case the table's descText fills it in
			// further down.
			dat = appreq.GetResponse<appNetworkElement.ResponseCommon>();
			if (dat != null)
			{
				messagesMinor = dat.message;
				errNotice = ErrorNotice.OK;
			}
		}

		// A message from the server response takes priority over the table's text. The table's
		// notice type applies either way, so a server message keeps its return to title or retry.
		if (resultStatusInfo != null)
		{
			messages = resultStatusInfo.titleText;
			errNotice = resultStatusInfo.errorNotice;
			if (string.IsNullOrEmpty(messagesMinor))
			{
				messagesMinor = resultStatusInfo.descText;
			}
		}
		else
		{
			// 定義が無いものはデフォルトのWWWエラーの形にしてしまう
			resultStatus = req.defaultWWWError;
			resultStatusInfo = ResultStatusInfoTable[req.defaultWWWError];

			messages = resultStatusInfo.titleText;
			messagesMinor = resultStatusInfo.descText;
			errNotice = resultStatusInfo.errorNotice;
		}

		if (!string.IsNullOrEmpty(messages))
		{
			// The original numeric code is appended, not the substituted one. For example, unknown
			// status 99999 with fallback DefaultWWWErrorTitle shows the error000 title followed by
			// "(99999)". An empty localized title stays empty.
			messages += "(" + req.StatusCode + ")";
		}

		// Every window opened here sets Error_End when it closes. For Title, Home and Quit, the
		// scene change or exit runs from onClosed only after that. None and NoDispRetry open
		// nothing here.
		switch (errNotice)
		{
		case ErrorNotice.OK:
			ShowErrorNoticeOk(messages, messagesMinor);
			break;
		case ErrorNotice.RetryTitle:
			ShowErrorNoticeRetryTitle(req, messages, messagesMinor);
			break;
		case ErrorNotice.RetryHome:
			ShowErrorNoticeRetryHome(req, messages, messagesMinor);
			break;
		case ErrorNotice.RetryGiveup:
			ShowErrorNoticeRetryGiveup(req, messages, messagesMinor);
			break;
		case ErrorNotice.Maintenance:
			// The return to title runs from onClosed, after the maintenance window has closed and
			// Error_End has been set.
			ShowErrorNoticeMaintenance(req, messages, messagesMinor, ()=>
				{
					OnErrorReturnTitle(req);
				});
			break;
		case ErrorNotice.Title:
			ShowErrorNoticeOk(messages, messagesMinor, ()=>
				{
					OnErrorReturnTitle(req);
				});
			break;
		case ErrorNotice.UserDelCheck:
			ShowErrorNoticeUserDelCheck(req, messages, messagesMinor);
			break;
		case ErrorNotice.Home:
			ShowErrorNoticeOk(messages, messagesMinor, ()=>
				{
					OnErrorReturnHome(req);
				});
			break;
		case ErrorNotice.Quit:
			ShowErrorNoticeOk(messages, messagesMinor, ()=>
				{
					// The app quits only after the player has closed the OK window.
					Application.Quit();
				});
			break;
		case ErrorNotice.None:
			break;
		case ErrorNotice.NoDispRetry:
			break;
		case ErrorNotice.DifferenctWeather:
			ShowErrorNoticeDiffenctWeather(req, messages, messagesMinor);
			break;
		default:
			ShowErrorNoticeOk(messages, messagesMinor);
			break;
		}
  }

	/// <summary>
	/// エラーメイン.
	/// アプリの処理としてのエラー処理を行います.
	/// </summary>
	/// <param name="req">要求要素.</param>
	protected override bool OnErrorMain(sysNetworkElement req)
  {
		// Returns true for suppressed errors and for the None notice. It returns false otherwise,
		// including after a NoDispRetry retry has been started.
		if (CheckIgnoreError(req as appNetworkElement))
		{
			return true;
		}

		//	汎用エラー処理.
		ResultStatus resultStatus = (ResultStatus)req.StatusCode;
		ResultStatusInfo resultStatusInfo = null;

		if (ResultStatusInfoTable.ContainsKey(resultStatus))
		{
			resultStatusInfo = ResultStatusInfoTable[resultStatus];
		}
		else
		{
			// 定義が無いものはデフォルトのWWWエラーの形にしてしまう
			resultStatus = req.defaultWWWError;
			// Applies the same fallback as OnErrorBegin, and the indexer likewise throws if
			// defaultWWWError has no entry.
			resultStatusInfo = ResultStatusInfoTable[req.defaultWWWError];
		}

		if (resultStatusInfo != null)
		{
			if (resultStatusInfo.errorNotice == ErrorNotice.NoDispRetry)
			{
				// NoDispRetry, which the table gives to UUID_ALREADY_EXISTS, retries the request
				// without any window.
				ShowErrorNoticeNoDispRetry(req);
			}
			else if (resultStatusInfo.errorNotice == ErrorNotice.None)
			{
				// 個別処理（出力しない）
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// エラー終了.
	/// エラー処理を終了します.
	/// </summary>
	/// <param name="req">要求要素.</param>
	protected override void OnErrorEnd(sysNetworkElement req)
	{
	  // Skips the base step on isIgnoreError alone, without the maintenance-count rules that
	  // CheckIgnoreError applies.
	  if (req.isIgnoreError)
	  {
	    return;
	  }

		base.OnErrorEnd(req);
	}

	/// <summary>
	/// エラーチェック.
	/// エラー処理を専用の場所によけたいとき用
	/// </summary>
	/// <returns>true エラー処理を実行しない.</returns>
	protected override bool OnCheckError(sysNetworkElement req)
	{
		// Always returns false, so no request's error handling is diverted.
		return false;
	}

	private static void OnErrorReturnTitle(sysNetworkElement req)
	{
		// req is not read, which is why the button handlers below can pass null.
		sysSceneManager.instance.current.PushScene("title", true);
	}

	private static void OnErrorReturnHome(sysNetworkElement req)
	{
		sysSceneManager.instance.current.PushScene("home", true);
	}

	#region Error Notice
	/// <summary>
	/// If appSystemWindow.Create returns null, nothing is shown and m_UpdateState is not moved to
	/// Error_End. The OK label falls back to "OK" when local messages are not loaded.
	/// </summary>
	private void ShowErrorNoticeOk(string title, string msg, System.Action onClosed = null)
	{
		NGUIWindowBase win = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
		if (win != null)
		{
			string okText = "OK";
			if (appLocalMessageParam.isValid)
			{
				okText = appLocalMessageParam.GetString(
					appLocalMessageParam.Category.COMMON,
					"System",
					"base",
					"ok");
			}
			appSystemWindow.SetTitleText(title);
			appSystemWindow.SetMessageText(msg, true);
			win.valueList.SetField("ok", okText);

			//	戻る処理
			win.AddEvent(NGUIWindowBase.EVENT_CLOSED, (desc) =>
			{
				// The window is destroyed and the error marked finished before onClosed runs, so
				// any scene change starts from the Error_End state.
				appSystemWindow.Destroy();
				m_UpdateState = UpdateState.Error_End;
				if (onClosed != null)
				{
					onClosed();
				}
			});

			// Hiding the Close child leaves the OK button as the only way to dismiss the window.
			win.SetChildActive("Close", false);

			//	サウンド処理
			win.AddEvent(NGUIWindowBase.EVENT_ENTER, (desc) =>
			{
				// Pressing OK only plays a sound and deactivates the window. The follow-up work
				// sits in the EVENT_CLOSED handler above.
				appSoundManager.instance.PlaySE("btnNext");
				appSystemWindow.instance.Disactivate();
			});
		}
	}

	/// <summary>
	/// Opens a two-button window. Retry re-runs the request through StateRetry, and the other
	/// button pushes the title scene.
	/// </summary>
	private void ShowErrorNoticeRetryTitle(sysNetworkElement req, string title, string msg)
	{
		NGUIWindowBase win = appSystemWindow.Create(appSystemWindow.TYPE.RETRY);
		if (win != null)
		{
			string retryText = "Retry";
			string totitleText = "ToTitle";
			if (appLocalMessageParam.isValid)
			{
				retryText = appLocalMessageParam.GetString(
					appLocalMessageParam.Category.COMMON,
					"System",
					"base",
					"retry");
				totitleText = appLocalMessageParam.GetString(
					appLocalMessageParam.Category.COMMON,
					"System",
					"base",
					"totitle");
			}
			appSystemWindow.SetTitleText(title);
			appSystemWindow.SetMessageText(msg, true);
			win.valueList.SetField("retry", retryText);
			win.valueList.SetField("totitle", totitleText);

			//	戻る処理
			win.AddEvent(NGUIWindowBase.EVENT_CLOSED, (desc) =>
			{
				appSystemWindow.Destroy();
				// Error_End is set on close whichever button was pressed, retry included.
				m_UpdateState = UpdateState.Error_End;
			});

			win.SetChildActive("Close", false);

			//	サウンド処理
			win.AddEvent(NGUIWindowBase.EVENT_RETRY, (desc) =>
			{
				appSystemWindow.instance.Disactivate();
				// When req is null, the retry button just deactivates the window and nothing is
				// retried.
				if (req != null)
				{
					appSoundManager.instance.PlaySE("btnNext");
					req.StateRetry();
				}
			});

			win.AddEvent(NGUIWindowBase.EVENT_BACK, (desc) =>
			{
				appSoundManager.instance.PlaySE("btnBack");
				// The title scene is pushed before the window is deactivated.
				OnErrorReturnTitle(null);
				appSystemWindow.instance.Disactivate();
			});
		}
	}

	private void ShowErrorNoticeRetryHome(sysNetworkElement req, string title, string msg)
	{
		NGUIWindowBase win = appSystemWindow.Create(appSystemWindow.TYPE.RETRY);
		if (win != null)
		{
			string retryText = "Retry";
			string tohomeText = "To Home";
			if (appLocalMessageParam.isValid)
			{
				retryText = appLocalMessageParam.GetString(
					appLocalMessageParam.Category.COMMON,
					"System",
					"base",
					"retry");
				tohomeText = appLocalMessageParam.GetString(
					appLocalMessageParam.Category.COMMON,
					"System",
					"base",
					"tohome");
			}
			appSystemWindow.SetTitleText(title);
			appSystemWindow.SetMessageText(msg, true);
			win.valueList.SetField("retry", retryText);
			// The home label goes into the "totitle" field, the same field the other retry windows
			// use for their second button.
			win.valueList.SetField("totitle", tohomeText);

			//	戻る処理
			win.AddEvent(NGUIWindowBase.EVENT_CLOSED, (desc) =>
			{
				appSystemWindow.Destroy();
				m_UpdateState = UpdateState.Error_End;
			});

			win.SetChildActive("Close", false);

			//	サウンド処理
			win.AddEvent(NGUIWindowBase.EVENT_RETRY, (desc) =>
			{
				appSoundManager.instance.PlaySE("btnNext");
				appSystemWindow.instance.Disactivate();
				// Unlike ShowErrorNoticeRetryTitle, req is used here without a null check.
				req.StateRetry();
			});

			win.AddEvent(NGUIWindowBase.EVENT_BACK, (desc) =>
			{
				appSoundManager.instance.PlaySE("btnBack");
				OnErrorReturnHome(null);
				appSystemWindow.instance.Disactivate();
			});
		}
	}

	/// <summary>
	/// Works like ShowErrorNoticeRetryTitle but labels the second button with the giveup text.
	/// Giving up also pushes the title scene.
	/// </summary>
	private void ShowErrorNoticeRetryGiveup(sysNetworkElement req, string title, string msg)
	{
		NGUIWindowBase win = appSystemWindow.Create(appSystemWindow.TYPE.RETRY);
		if (win != null)
		{
			string retryText = "Retry";
			string totitleText = "Give up";
			if (appLocalMessageParam.isValid)
			{
				retryText = appLocalMessageParam.GetString(
					appLocalMessageParam.Category.COMMON,
					"System",
					"base",
					"retry");
				totitleText = appLocalMessageParam.GetString(
					appLocalMessageParam.Category.COMMON,
					"System",
					"base",
					"giveup");
			}
			appSystemWindow.SetTitleText(title);
			appSystemWindow.SetMessageText(msg, true);
			win.valueList.SetField("retry", retryText);
			win.valueList.SetField("totitle", totitleText);

			//	戻る処理
			win.AddEvent(NGUIWindowBase.EVENT_CLOSED, (desc) =>
			{
				appSystemWindow.Destroy();
				m_UpdateState = UpdateState.Error_End;
			});

			win.SetChildActive("Close", false);

			//	サウンド処理
			win.AddEvent(NGUIWindowBase.EVENT_RETRY, (desc) =>
			{
				appSoundManager.instance.PlaySE("btnNext");
				appSystemWindow.instance.Disactivate();
				req.StateRetry();
			});

			win.AddEvent(NGUIWindowBase.EVENT_BACK, (desc) =>
			{
				appSoundManager.instance.PlaySE("btnBack");
				OnErrorReturnTitle(null);
				appSystemWindow.instance.Disactivate();
			});
		}
	}

	/// <summary>
	/// Opens an OK window like ShowErrorNoticeOk, but only EVENT_BACK gets a sound handler. req is
	/// not read, and onClosed runs after Error_End is set.
	/// </summary>
	private void ShowErrorNoticeMaintenance(sysNetworkElement req, string title, string msg, System.Action onClosed = null)
	{
		NGUIWindowBase win = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
		if (win != null)
		{
			string okText = "OK";
			if (appLocalMessageParam.isValid)
			{
				okText = appLocalMessageParam.GetString(
					appLocalMessageParam.Category.COMMON,
					"System",
					"base",
					"ok");
			}
			appSystemWindow.SetTitleText(title);
			appSystemWindow.SetMessageText(msg, true);
			win.valueList.SetField("ok", okText);

			//	戻る処理
			win.AddEvent(NGUIWindowBase.EVENT_CLOSED, (desc) =>
			{
				appSystemWindow.Destroy();
				m_UpdateState = UpdateState.Error_End;
				if (onClosed != null)
				{
					onClosed();
				}
			});

			win.SetChildActive("Close", false);

			//	サウンド処理
			win.AddEvent(NGUIWindowBase.EVENT_BACK, (desc) =>
			{
				appSoundManager.instance.PlaySE("btnBack");
				appSystemWindow.instance.Disactivate();
			});
		}
	}

	private void ShowErrorNoticeUserDelCheck(sysNetworkElement req, string title, string msg)
	{
		// Opens a yes/no window, and both answers end at the title scene. Yes clears the saved
		// user data first, while No leaves it in place.
		NGUIWindowBase win = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_YESNO);
		if (win != null)
		{
			string yesText = "Yes";
			string noText = "No";
			if (appLocalMessageParam.isValid)
			{
				yesText = appLocalMessageParam.GetString(
					appLocalMessageParam.Category.COMMON,
					"System",
					"base",
					"yes");
				noText = appLocalMessageParam.GetString(
					appLocalMessageParam.Category.COMMON,
					"System",
					"base",
					"no");
			}
			appSystemWindow.SetTitleText(title);
			appSystemWindow.SetMessageText(msg, true);
			win.valueList.SetField("yes", yesText);
			win.valueList.SetField("no", noText);

			//	戻る処理
			win.AddEvent(NGUIWindowBase.EVENT_CLOSED, (desc) =>
			{
				appSystemWindow.Destroy();
				m_UpdateState = UpdateState.Error_End;
			});

			win.SetChildActive("Close", false);

			//	削除してタイトルへ
			win.AddEvent(NGUIWindowBase.EVENT_YES, (desc) =>
			{
				// ユーザデータ削除
				appPlayerPrefs.DeleteSystem();
				// All four groups are deleted before any is saved, so each save writes the cleared
				// state.
				appPlayerPrefs.DeletePlayer();
				appPlayerPrefs.DeleteOption();
				appPlayerPrefs.DeleteSuspend();
				appPlayerPrefs.SaveSystem();
				appPlayerPrefs.SavePlayer();
				appPlayerPrefs.SaveOption();
				appPlayerPrefs.SaveSuspend();

				appSoundManager.instance.PlaySE("btnNext");
				OnErrorReturnTitle(null);
				appSystemWindow.instance.Disactivate();
			});

			//	削除せずタイトルへ
			win.AddEvent(NGUIWindowBase.EVENT_NO, (desc) =>
			{
				appSoundManager.instance.PlaySE("btnBack");
				OnErrorReturnTitle(null);
				appSystemWindow.instance.Disactivate();
			});
		}
	}

	private void ShowErrorNoticeNoDispRetry(sysNetworkElement req)
	{
		// Sets Error_End at once and restarts the request without showing anything.
		m_UpdateState = UpdateState.Error_End;
		req.StateRetry();
	}

	private void ShowErrorNoticeDiffenctWeather(sysNetworkElement req, string title, string msg)
	{
		//	予報 不一致は「みに行く」OR「メニューに戻る」を選択できる
		NGUIWindowBase win = null;

		// If the request supplies onCreateErrorWindowFunc and it returns a window, that window is
		// used and gets only a close handler; title and msg are ignored. Otherwise a plain OK
		// window is built as in ShowErrorNoticeOk, without onClosed.
		appNetworkElement appreq = req as appNetworkElement;
		if (appreq != null && appreq.onCreateErrorWindowFunc != null)
		{
			win = appreq.onCreateErrorWindowFunc();
			if (win != null)
			{
				win.AddEvent(NGUIWindowBase.EVENT_CLOSED, (desc) =>
				{
					// A window supplied by the request is still cleaned up through
					// appSystemWindow.Destroy when it closes.
					appSystemWindow.Destroy();
					m_UpdateState = UpdateState.Error_End;
				});
				return;
			}
		}

		win = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
		if (win != null)
		{
			string okText = "OK";
			if (appLocalMessageParam.isValid)
			{
				okText = appLocalMessageParam.GetString(
					appLocalMessageParam.Category.COMMON,
					"System",
					"base",
					"ok");
			}
			appSystemWindow.SetTitleText(title);
			appSystemWindow.SetMessageText(msg, true);
			win.valueList.SetField("ok", okText);

			//	戻る処理
			win.AddEvent(NGUIWindowBase.EVENT_CLOSED, (desc) =>
			{
				appSystemWindow.Destroy();
				m_UpdateState = UpdateState.Error_End;
			});

			win.SetChildActive("Close", false);

			//	サウンド処理
			win.AddEvent(NGUIWindowBase.EVENT_ENTER, (desc) =>
			{
				appSoundManager.instance.PlaySE("btnNext");
				appSystemWindow.instance.Disactivate();
			});
		}
	}
	#endregion
}
