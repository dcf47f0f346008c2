/*
 * Manages Google Play Games sign-in and a cloud backup and restore of local save data through a
 * named-state machine that is advanced once per frame. The public methods only request a state,
 * and only when the machine is idle in "wait". Each state's Begin starts an asynchronous platform
 * or server call, and that call's callback sets m_LocalStatus and requests the next state. Backup
 * turns local prefs into JSON, encrypts it, commits it to a saved game and then sends a hash of
 * the account email to the server. Restore decrypts the saved game into the old-user fields and
 * stops in "wait" with RESTORE_WAIT until RestoreApply runs a pre-request and then a commit
 * exchange, after which local player and option data are overwritten. Error and completion
 * messages go through Popup, which shows an OK dialog before moving on to the stored next state.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class appGooglePlayGamesUtility : MonoBehaviour {

  //------------------------------------------------------------
  //------------------------------------------------------------
  protected static appGooglePlayGamesUtility m_Instance;
  /// <summary>
  /// Set true only by a successful Authenticate callback and false in Awake and sign-out. Every
  /// public operation except Signin requires it.
  /// </summary>
  protected bool m_IsSignin;
  /// <summary>
  /// When null or empty, Backup, Restore and the backup write callback go through "loademail"
  /// first. Its SHA-256 hash is sent to the server as account_hash.
  /// </summary>
  protected string m_UserEmail;
  /// <summary>
  /// JSON text built by Backup and encrypted when the saved game is committed, so Backup must fill
  /// it before the "backup" state begins.
  /// </summary>
  protected string m_WriteTemporary;
  /// <summary>
  /// Decrypted JSON read from the saved game. It is reset to null before each decrypt so that a
  /// failed decrypt does not reuse an earlier read.
  /// </summary>
  protected string m_ReadTemporary;
  /// <summary>
  /// Created once in Awake. The same key encrypts on backup and decrypts on restore, so changing
  /// the pass makes existing saved games unreadable.
  /// </summary>
  protected sysCipher m_Cipher;
  /// <summary>
  /// Captured when the saved game is read, but applied to local prefs only after the commit request
  /// succeeds.
  /// </summary>
  protected sysJson m_BackupJsonPlayer;
  protected sysJson m_BackupJsonOption;

  //------------------------------------------------------------
  //------------------------------------------------------------
  protected string m_OldUserName;
  /// <summary>
  /// -1 until a restore read stores the backed-up rank.
  /// </summary>
  protected int m_OldUserRank = -1;
  /// <summary>
  /// Taken from systemJson only when it has a "uuid" field; otherwise it keeps its previous value.
  /// </summary>
  protected string m_OldUUID;
  /// <summary>
  /// Generated in RestoreApply and regenerated whenever the pre-request fails with status 20001.
  /// </summary>
  protected string m_NewUUID;
  /// <summary>
  /// Set from local player data by Backup, where it is shown in the finish popup, or by the caller
  /// in RestoreApply, where it is sent in the pre-request.
  /// </summary>
  protected int m_FriendCode;

  //------------------------------------------------------------
  //------------------------------------------------------------
  protected static readonly string SAVED_DATA_FILE_NAME = "blackknightstrikers_backup";
  protected static readonly string PASS_FOR_CIPHER_KEY = "CIPHER_KEY_PLACEHOLDER";
  /// <summary>
  /// States are registered by name in Awake. "wait" is the idle state that IsBusy tests against.
  /// </summary>
  private sysStateMachine m_State = new sysStateMachine();
  /// <summary>
  /// Target handed between states: "loademail" and the popup's OK button forward to it. Backup,
  /// Restore, sign-in success, backup write success and Popup overwrite it.
  /// </summary>
  private string m_NextState;
  /// <summary>
  /// Stays set after the machine returns to "wait", so IsError reports the last operation's
  /// outcome.
  /// </summary>
  private LOCAL_STATUS m_LocalStatus;
  /// <summary>
  /// Filled by Popup and read by StatePopup_Begin when the dialog is built.
  /// </summary>
  private string m_PopupTitle;
  private string m_PopupText;

  //------------------------------------------------------------
  //------------------------------------------------------------
  protected enum LOCAL_STATUS {
    ERROR = -999,
    ERROR_BUNDLE_ID = -998,

    /// サインイン時のエラー.
    ERROR_SIGNIN = -997,

    /// バックアップ(GooglePlayへの保存時)のエラー.
    ERROR_BACKUP = -996,

    /// バックアップ(API通信時)のエラー.
    ERROR_BACKUP_API = -995,

    /// リストア(GooglePlayからの読み込み時)のエラー.
    ERROR_RESTORE = -994,

    /// リストア(事前通信時)のエラー.
    ERROR_PRE_REQ = -993,

    /// リストア(本通信時)のエラー.
    ERROR_COMMIT = -992,

    /// ステータス初期値.
    NONE = 0,

    /// サインイン中/失敗.
    SIGNIN,

    /// サインイン中/成功.
    SIGNIN_FINISH,

    /// バックアップ中/GooglePlayへの保存中.
    BACKUP,

    /// バックアップ中/API通信中.
    BACKUP_API,

    /// バックアップ中/バックアップ完了.
    BACKUP_FINISH,

    /// リストア中/GooglePlayからの読み込み中.
    RESTORE,

    /// リストア中/GooglePlayからの読み込み完了(入力待ち).
    RESTORE_WAIT,

    /// リストア中/API通信中(事前通信).
    RESTORE_PRE_REQ,

    /// リストア中API通信中(本通信).
    RESTORE_COMMIT,

    /// リストア完了.
    RESTORE_FINISH,

    /// <summary>
    /// Takes 12, one past RESTORE_FINISH.
    /// </summary>
    NUM,
  };

  //------------------------------------------------------------
  //------------------------------------------------------------
  public static appGooglePlayGamesUtility Instance {
    // Looks up a GameObject by its exact name and creates one if none exists, then adds the
    // component if it is missing. Unity runs Awake during AddComponent on an active object, so the
    // instance is configured before it is returned.
    get {
      if( m_Instance == null ) {
        GameObject go = GameObject.Find( "appGooglePlayGamesUtility" );
        if( go == null ) {
          go = new GameObject( "appGooglePlayGamesUtility" );
        }
        m_Instance = go.GetComponent< appGooglePlayGamesUtility >();
        if( m_Instance == null ) {
          m_Instance = go.AddComponent< appGooglePlayGamesUtility >();
        }
        // Keeps the object, and so the sign-in state, alive across scene loads.
        DontDestroyOnLoad( go );
      }
      return m_Instance;
    }
  }

  //------------------------------------------------------------
  //------------------------------------------------------------
  /// GooglePlayApi通信中か判定.
  public bool IsBusy {
    get {
      // Any state other than "wait" counts as busy, including "popup" and "loademail", so public
      // calls are ignored while a dialog is open.
      return (m_State.GetCurrentStateName() != "wait" );
    }
  }

  /// エラー中か判定.
  public bool IsError {
    get {
      return (int)m_LocalStatus < 0;
    }
  }

  /// サインイン中か判定.
  public bool IsSignin {
    get {
      return m_IsSignin;
    }
  }

  /// 引き継ぎデータのユーザ名.
  public string OldUserName {
    get {
      return m_OldUserName;
    }
  }

  /// 引き継ぎデータのユーザランク.
  public int OldUserRank {
    get {
      return m_OldUserRank;
    }
  }

  /// GooglePlayにサインインしているGmailアドレス.
  public string UserEmail {
    get {
      // The stored address is hidden unless signed in.
      if( m_IsSignin ) {
        return m_UserEmail;
      }
      return null;
    }
  }

  /// 引き継ぎデータのUUID.
  public string OldUUID {
    get {
      return m_OldUUID;
    }
  }

  /// 新しいクライアントのUUID.
  public string NewUUID {
    get {
      return m_NewUUID;
    }
  }

  /// 選択したフレンドコード.
  public int FriendCode {
    get {
      return m_FriendCode;
    }
  }

  //------------------------------------------------------------
  //------------------------------------------------------------
  void Awake() {
    // Saved games must be enabled in the configuration before Activate, or the SavedGame calls
    // used by backup and restore are unavailable.
    PlayGamesClientConfiguration config = new
      PlayGamesClientConfiguration.Builder().EnableSavedGames()
      .Build();
    GooglePlayGames.PlayGamesPlatform.InitializeInstance( config );
    GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
    // Activate installs Play Games as the Social implementation, so Social.localUser.Authenticate
    // in the sign-in state goes through it.
    GooglePlayGames.PlayGamesPlatform.Activate();

    // Each state has Begin, Main and End handlers. Most Main handlers do nothing, so transitions
    // come from async callbacks and dialog events.
    m_State.SetChangeCallback( this.StateChange );
    m_State.AddState( "wait", this.StateWait_Begin, this.StateWait_Main, this.StateWait_End );
    m_State.AddState( "signin", this.StateSignin_Begin, this.StateSignin_Main, this.StateSignin_End );
    m_State.AddState( "signout", this.StateSignout_Begin, this.StateSignout_Main, this.StateSignout_End );
    m_State.AddState( "backup", this.StateBackup_Begin, this.StateBackup_Main, this.StateBackup_End );
    m_State.AddState( "apibackup", this.StateAPIBackup_Begin, this.StateAPIBackup_Main, this.StateAPIBackup_End );
    m_State.AddState( "restore", this.StateRestore_Begin, this.StateRestore_Main, this.StateRestore_End );
    m_State.AddState( "prerequest", this.StatePreRequest_Begin, this.StatePreRequest_Main, this.StatePreRequest_End );
    m_State.AddState( "commit", this.StateCommit_Begin, this.StateCommit_Main, this.StateCommit_End );
    m_State.AddState( "popup", this.StatePopup_Begin, this.StatePopup_Main, this.StatePopup_End );
    m_State.AddState( "loademail", this.StateLoadEmail_Begin, this.StateLoadEmail_Main, this.StateLoadEmail_End );
    m_State.Reset( "wait" );

    // The key is derived from the fixed pass string, so every install decrypts with the same key.
    sysCipher.SharedKey key = sysCipher.CreateSharedKey( PASS_FOR_CIPHER_KEY );
    m_Cipher = new sysCipher( key );

    m_IsSignin = false;

  }

  //------------------------------------------------------------
  //------------------------------------------------------------
  void Update() {
    // The machine advances only here, so nothing progresses while this component is disabled.
    m_State.Update();
  }

  //------------------------------------------------------------
  //------------------------------------------------------------
  public void Signin() {
    // The bundle check runs before the busy test, so a build with another bundle identifier always
    // gets the error popup.
    if( UnityEngine.Application.bundleIdentifier != "com.beldarix.blackknightstrikers" ) {
      // This build doesn't support in GooglePlayGames API. 
      m_LocalStatus = LOCAL_STATUS.ERROR_BUNDLE_ID;
      Popup( "wait" );
      return;
    }
    // A busy or already signed-in call is silently ignored.
    if( IsBusy || m_IsSignin ) {
      // NOOP.
      return;
    }
    m_State.RequestState( "signin" );
  }

  //------------------------------------------------------------
  //------------------------------------------------------------
  public void Signout() {
    if( IsBusy || !m_IsSignin ) {
      // NOOP.
      return;
    }
    m_State.RequestState( "signout" );
  }

  //------------------------------------------------------------
  //------------------------------------------------------------
  public void Backup() {
    if( IsBusy || !m_IsSignin ) {
      // NOOP.
      return;
    }
    // Called before the pref JSON strings below are read into the payload.
    appPlayerPrefs.Save();
    // The payload holds name and rank for the restore preview, plus three raw JSON strings.
    // systemJson carries the uuid that restore reads back.
    sysJson json = new sysJson( sysJson.Type.OBJECT );
    json.AddField( "userName", appPlayerPrefs.playerData.name );
    json.AddField( "userRank", appPlayerPrefs.playerData.rank );
    json.AddField( "systemJson", appPlayerPrefs.systemJson );
    json.AddField( "playerJson", appPlayerPrefs.playerJson );
    json.AddField( "optionJson", appPlayerPrefs.optionJson );
    m_WriteTemporary = json.Print();
    // Kept so the finish popup can show the ID.
    m_FriendCode = (int)appPlayerPrefs.playerData.friend_code;

    // Stored first so "loademail" knows where to forward.
    m_NextState = "backup";
    if( string.IsNullOrEmpty( m_UserEmail ) ) {
      m_State.RequestState( "loademail" );
    } else {
      m_State.RequestState( m_NextState );
    }
  }

  //------------------------------------------------------------
  //------------------------------------------------------------
  public void Restore() {
    if( IsBusy || !m_IsSignin ) {
      // NOOP.
      return;
    }
    // Only starts the read. Applying the data waits for RestoreApply.
    m_NextState = "restore";
    if( string.IsNullOrEmpty( m_UserEmail ) ) {
      m_State.RequestState( "loademail" );
    } else {
      m_State.RequestState( m_NextState );
    }
  }

  //------------------------------------------------------------
  //------------------------------------------------------------
  public void RestoreApply( int friendCode ) {
    if( IsBusy || !m_IsSignin ) {
      // NOOP.
      return;
    }
    // Each apply starts with a fresh UUID for this client.
    m_NewUUID = appPlayerPrefs.MakeUuid();
    m_FriendCode = friendCode;
    m_State.RequestState( "prerequest" );
  }

  //------------------------------------------------------------
  //------------------------------------------------------------
  protected void Popup( string nextState ) {
    // An empty target becomes "wait". Recognised statuses fill title and text from message tables,
    // falling back to built-in Japanese strings, and then open "popup". Any other status clears
    // both and goes straight to the target.
    m_NextState = nextState;
    if( string.IsNullOrEmpty( m_NextState ) ) {
      m_NextState = "wait";
    }
    switch( m_LocalStatus ) {
    // A missing message set leaves the fields as they were, so the fallbacks below apply only when
    // they are empty.
    case LOCAL_STATUS.ERROR_BUNDLE_ID:{
      appMessageParam.MessageSet messageSet = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.UI, "Handoff", "error");
      if( messageSet != null ) {
        m_PopupTitle = messageSet.GetString("title");
        m_PopupText = messageSet.GetString("message");
      }
      if( string.IsNullOrEmpty( m_PopupTitle ) ) {
        m_PopupTitle = "エラー";
      }
      if( string.IsNullOrEmpty( m_PopupText ) ) {
        m_PopupText = "エラーが発生しました。";
      }
    }
    break;
    case LOCAL_STATUS.ERROR_SIGNIN:{
      appMessageParam.MessageSet messageSet = appLocalMessageParam.GetMessageSet( appLocalMessageParam.Category.UI, "Handoff", "signinError" );
      if( messageSet != null ) {
        m_PopupTitle = messageSet.GetString( "title" );
        m_PopupText = messageSet.GetString( "message" );
      }
      if( string.IsNullOrEmpty( m_PopupTitle ) ) {
        m_PopupTitle = "サインイン失敗";
      }
      if( string.IsNullOrEmpty( m_PopupText ) ) {
        m_PopupText = "Google+へのサインインに失敗しました。";
      }
    }
    break;
    // バックアップトピック.
    case LOCAL_STATUS.ERROR_BACKUP:{
      appMessageParam.MessageSet messageSet = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Other", "Backup" );
      if( messageSet != null ) {
        m_PopupTitle = messageSet.GetString( "errorBackupTitle" );
        m_PopupText = messageSet.GetString( "errorBackupMessage" );
      }
      if( string.IsNullOrEmpty( m_PopupTitle ) ) {
        m_PopupTitle = "バックアップ作成失敗";
      }
      if( string.IsNullOrEmpty( m_PopupText ) ) {
        m_PopupText = "バックアップ作成に失敗しました。";
      }
    }
    break;
    case LOCAL_STATUS.ERROR_RESTORE:{
      appMessageParam.MessageSet messageSet = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Other", "Backup" );
      if( messageSet != null ) {
        m_PopupTitle = messageSet.GetString( "errorRestoreTitle" );
        m_PopupText = messageSet.GetString( "errorRestoreMessage" );
      }
      if( string.IsNullOrEmpty( m_PopupTitle ) ) {
        m_PopupTitle = "バックアップ取得失敗";
      }
      if( string.IsNullOrEmpty( m_PopupText ) ) {
        m_PopupText = "バックアップ取得に失敗しました。";
      }
    }
    break;
    case LOCAL_STATUS.BACKUP_FINISH:{
        appMessageParam.MessageSet messageSet = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Other", "Backup");
        if (messageSet != null)
        {
            m_PopupTitle = messageSet.GetString("finishTitle");
            m_PopupText = messageSet.GetString("finishMessage");
            // The table text marks the ID with "<id>". For example, friend code 1234 turns "ID:
            // <id>" into "ID: 1234".
            m_PopupText = m_PopupText.Replace("<id>", m_FriendCode.ToString());
        }
        if (string.IsNullOrEmpty(m_PopupTitle))
        {
            m_PopupTitle = "バックアップ完了";
        }
        if (string.IsNullOrEmpty(m_PopupText))
        {
            // The built-in text appends the friend code on its own line after the heading
            // "あなたのID".
            m_PopupText = "プレイデータのバックアップが完了しました。\nデータを引き継ぐときは、以下の情報が必要になります。";
            m_PopupText +="\n\nあなたのID\n"+m_FriendCode.ToString();
            m_PopupText+= "\n\nGoogleにログインするパスワードや上記の内容は、\n第三者に知られないように、大切に保管してください。";
        }
    }
    break;
    // Statuses such as SIGNIN_FINISH show no dialog and move directly to the target state.
    default:
      m_PopupTitle = null;
      m_PopupText = null;
      m_State.RequestState( m_NextState );
      return;
    }
    m_State.RequestState( "popup" );
  }

  //------------------------------------------------------------
  //------------------------------------------------------------
  protected string GetSHA256HashString( string text ) {
    // Null and empty input both reach CalcSHA256 as the empty string.
    if( string.IsNullOrEmpty( text ) ) {
      text = string.Empty;
    }
    return sysHelper.CalcSHA256( text, Encoding.UTF8 );
  }


  //============================================================
  //   状態: 待機
  //============================================================
  protected void StateChange( sysStateMachine state ) {
    // NOOP.
  }

  //------------------------------------------------------------
  protected void StateWait_Begin( sysStateMachine state ) {
    // NOOP.
  }
  
  //------------------------------------------------------------
  protected void StateWait_Main( sysStateMachine state ) {
    // NOOP.
  }

  //------------------------------------------------------------
  protected void StateWait_End( sysStateMachine state ) {
    // NOOP.
  }

  //============================================================
  //   状態: サインイン
  //============================================================
  protected void StateSignin_Begin( sysStateMachine state ) {
    // The loading indicator shown here is removed by StateSignin_End when the state is left.
    if( !NGUILoading.HasInstance() ) {
      NGUILoading.Create( "loading", false );
    }
    m_LocalStatus = LOCAL_STATUS.SIGNIN;
    
    // Authentication is asynchronous. On success the result is stored, and the machine moves
    // through "loademail" with "wait" as the target.
    UnityEngine.Social.localUser.Authenticate( ( success ) => {
      if( success ) {
        m_IsSignin = true;
        m_LocalStatus = LOCAL_STATUS.SIGNIN_FINISH;
        m_NextState = "wait";
        m_State.RequestState( "loademail" );
      } else {
        // A failure goes back to "wait" through the sign-in error popup.
        m_LocalStatus = LOCAL_STATUS.ERROR_SIGNIN;
        Popup( "wait" );
      }
    } );
  }

  //------------------------------------------------------------
  protected void StateSignin_Main( sysStateMachine state ) {
    // NOOP.
  }
  
  //------------------------------------------------------------
  protected void StateSignin_End( sysStateMachine state ) {
    if( NGUILoading.HasInstance() ) {
      NGUILoading.Destroy();
    }
  }

  //============================================================
  //   状態: サインアウト
  //============================================================
  protected void StateSignout_Begin( sysStateMachine state ) {
    if( !NGUILoading.HasInstance() ) {
      NGUILoading.Create( "loading", false );
    }
    // Sign-out completes immediately, so the state requests "wait" at once and its End removes the
    // indicator.
    GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
    m_IsSignin = false;
    m_State.RequestState( "wait" );
  }
  
  //------------------------------------------------------------
  protected void StateSignout_Main( sysStateMachine state ) {
    // NOOP.
  }
  
  //------------------------------------------------------------
  protected void StateSignout_End( sysStateMachine state ) {
    if( NGUILoading.HasInstance() ) {
      NGUILoading.Destroy();
    }
  }

  //============================================================
  //   状態: バックアップ
  //============================================================
  protected void StateBackup_Begin( sysStateMachine state ) {
    if( !NGUILoading.HasInstance() ) {
      NGUILoading.Create( "loading", false );
    }
    m_LocalStatus = LOCAL_STATUS.BACKUP;

    // ↓メソッド定義.
    System.Action< GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata > writeCallback
      = ( GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game )=>{
        // Once the encrypted data is committed, the server call "apibackup" runs next, through
        // "loademail" when no address is stored.
        if( status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success ) {
          m_NextState = "apibackup";
          if( string.IsNullOrEmpty( m_UserEmail ) ) {
            m_State.RequestState( "loademail" );
          }
          else {
            m_State.RequestState( m_NextState );
          }
        } else {
          m_LocalStatus = LOCAL_STATUS.ERROR_BACKUP;
          Popup( "wait" );
        }
      };

    // Opens or creates the saved game from cache or network. A conflict keeps the copy with the
    // longest recorded playtime.
    GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution( SAVED_DATA_FILE_NAME, GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, ( arg1, arg2 ) => {
      if( arg1 == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success ) {
        // Playtime is the time elapsed since DateTime.MinValue, which grows with the clock, so the
        // most recent write always has the longest playtime and wins conflicts.
        TimeSpan totalPlaytime = DateTime.Now - DateTime.MinValue;
        GooglePlayGames.BasicApi.SavedGame.ISavedGameClient savedGame = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
        GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder builder;
        builder = new GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder();
        builder = builder.WithUpdatedPlayedTime( totalPlaytime );
        // The description uses the local time in the current culture's format.
        builder = builder.WithUpdatedDescription( "Saved game at " + DateTime.Now.ToString() );
        GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate updatedMetadata = builder.Build();
        // The JSON built by Backup is encrypted just before being written.
        byte[] data = m_Cipher.EncryptRijndaelToByte( m_WriteTemporary );
        // Replaces the saved game's content and metadata, then reports through writeCallback.
        savedGame.CommitUpdate( arg2, updatedMetadata, data, writeCallback );
      } else {
        m_LocalStatus = LOCAL_STATUS.ERROR_BACKUP;
        Popup( "wait" );
      }
    } );
  }

  //------------------------------------------------------------
  protected void StateBackup_Main( sysStateMachine state ) {
    // NOOP.
  }
  
  //------------------------------------------------------------
  protected void StateBackup_End( sysStateMachine state ) {
    if( NGUILoading.HasInstance() ) {
      NGUILoading.Destroy();
    }
  }

  //============================================================
  //   状態: バックアップ
  //============================================================
  protected void StateAPIBackup_Begin( sysStateMachine state ) {
    if( NGUILoading.HasInstance() ) {
      NGUILoading.Destroy();
    }
    // The previous state's End has already removed the indicator, and this request runs without
    // one.
    m_LocalStatus = LOCAL_STATUS.BACKUP_API;
    appNetElm_UserBackup elm = new appNetElm_UserBackup( new appNetElm_UserBackup.Request() {
      account_hash = GetSHA256HashString( m_UserEmail ),
    } );
    elm.OnError = (appNetworkElement p_elm)=>{
      // A server error returns to "wait" with no popup, so the caller has to check IsError.
      m_LocalStatus = LOCAL_STATUS.ERROR_BACKUP_API;
      m_State.RequestState( "wait" );
    };
    elm.OnSuccess = (appNetworkElement p_elm)=>{
      // Success shows the finish popup with the friend code and then returns to "wait".
      m_LocalStatus = LOCAL_STATUS.BACKUP_FINISH;
      Popup( "wait" );
    };
    // The request is queued, and its callbacks decide the next state.
    appNetwork.instance.RequestAdd( elm );
  }
  
  //------------------------------------------------------------
  protected void StateAPIBackup_Main( sysStateMachine state ) {
    // NOOP.
  }
  
  //------------------------------------------------------------
  protected void StateAPIBackup_End( sysStateMachine state ) {
    // NOOP.
  }

  //============================================================
  //   状態: リストア
  //============================================================
  protected void StateRestore_Begin( sysStateMachine state ) {
    if( !NGUILoading.HasInstance() ) {
      NGUILoading.Create( "loading", false );
    }
    m_LocalStatus = LOCAL_STATUS.RESTORE;

    // ↓メソッド定義.
    System.Action< GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus, byte[] > readBinaryCallback
      = ( GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, byte[] data )=>{
      // On a successful read, decryption failures are caught and leave m_ReadTemporary null before
      // it is parsed.
      if( status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success ) {
        m_ReadTemporary = null;
        try{
          m_ReadTemporary = m_Cipher.DecryptRijndaelToString( data );
        } catch ( Exception e ) {
          string mes = "Saved Game Write: convert exception\n" + e.Message + "\n" + e.StackTrace;
          if( !string.IsNullOrEmpty( mes ) ) {
          }
        }
        // The safe getters are used for every field of the parsed backup.
        sysJson json = new sysJson( m_ReadTemporary );
        m_OldUserName = json.GetFieldStringSafe( "userName" );
        m_OldUserRank = json.GetFieldIntSafe( "userRank" );
        sysJson jsonSystem = json.GetFieldSafe( "systemJson" );
        // The uuid is copied only when present, so OldUUID keeps its earlier value otherwise.
        if( jsonSystem.HasField( "uuid" ) ) {
          m_OldUUID = jsonSystem.GetFieldStringSafe( "uuid" );
        }
        m_BackupJsonPlayer = json.GetFieldSafe( "playerJson" );
        m_BackupJsonOption = json.GetFieldSafe( "optionJson" );
        // Returning to "wait" with RESTORE_WAIT lets the caller show OldUserName and OldUserRank
        // and then call RestoreApply.
        m_LocalStatus = LOCAL_STATUS.RESTORE_WAIT;
        m_State.RequestState( "wait" );

      } else {
        m_LocalStatus = LOCAL_STATUS.ERROR_RESTORE;
        Popup( "wait" );
      }
    };

    GooglePlayGames.BasicApi.SavedGame.ISavedGameClient saved = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
    // Uses the same name, source and conflict strategy as the backup write, so it opens the copy
    // that backup last wrote.
    saved.OpenWithAutomaticConflictResolution( SAVED_DATA_FILE_NAME, GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, ( arg1, arg2 ) => {
      if( arg1 == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success ) {
        // Reads the whole content as bytes into readBinaryCallback.
        GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.ReadBinaryData( arg2, readBinaryCallback );
      } else {
        m_LocalStatus = LOCAL_STATUS.ERROR_RESTORE;
        Popup( "wait" );
      }
    } );
  }

  //------------------------------------------------------------
  protected void StateRestore_Main( sysStateMachine state ) {
    // NOOP.
  }
  
  //------------------------------------------------------------
  protected void StateRestore_End( sysStateMachine state ) {
    if( NGUILoading.HasInstance() ) {
      NGUILoading.Destroy();
    }
  }

  //============================================================
  //   状態: 引き継ぎ事前通信
  //============================================================
  protected void StatePreRequest_Begin( sysStateMachine state ) {
    if( NGUILoading.HasInstance() ) {
      NGUILoading.Destroy();
    }
    // Sends both UUIDs, the email hash and the chosen friend code to the server.
    m_LocalStatus = LOCAL_STATUS.RESTORE_PRE_REQ;
    appNetElm_UserPreRestore elm = new appNetElm_UserPreRestore( new appNetElm_UserPreRestore.Request() {
      old_uuid = m_OldUUID,
      new_uuid = m_NewUUID,
      account_hash = GetSHA256HashString( m_UserEmail ),
      friend_code = m_FriendCode,
    } );
    elm.OnError = (appNetworkElement p_elm)=>{
      // Status 20001 triggers a new UUID and a repeat of the pre-request. Any other error stops in
      // "wait" with ERROR_PRE_REQ and no popup.
      if( p_elm.StatusCode == 20001 ) {
        m_NewUUID = appPlayerPrefs.MakeUuid();
        m_State.RequestState( "prerequest" );
      }else {
        m_LocalStatus = LOCAL_STATUS.ERROR_PRE_REQ;
        m_State.RequestState( "wait" );
      }
    };
    elm.OnSuccess = (appNetworkElement p_elm)=>{
      // Local system data is rebuilt around the new UUID before the commit, so the new UUID stays
      // stored even if the commit then fails.
      appPlayerPrefs.DeleteSystem();
      appPlayerPrefs.SetUuid( m_NewUUID );
      appPlayerPrefs.SaveSystem();
      m_State.RequestState( "commit" );
    };
    appNetwork.instance.RequestAdd( elm );
  }
  
  //------------------------------------------------------------
  protected void StatePreRequest_Main( sysStateMachine state ) {
    // NOOP.
  }
  
  //------------------------------------------------------------
  protected void StatePreRequest_End( sysStateMachine state ) {
    // NOOP.
  }

  //============================================================
  //   状態: 引き継ぎ本通信
  //============================================================
  protected void StateCommit_Begin( sysStateMachine state ) {
    if( NGUILoading.HasInstance() ) {
      NGUILoading.Destroy();
    }
    m_LocalStatus = LOCAL_STATUS.RESTORE_COMMIT;
    // The commit sends only the two UUIDs.
    appNetElm_UserRestore elm = new appNetElm_UserRestore( new appNetElm_UserRestore.Request() {
      old_uuid = m_OldUUID,
      new_uuid = m_NewUUID,
    } );
    elm.OnError = (appNetworkElement p_elm)=>{
      m_LocalStatus = LOCAL_STATUS.ERROR_COMMIT;
      m_State.RequestState( "wait" );
    };
    elm.OnSuccess = (appNetworkElement p_elm)=>{
      // Delete old local saved data.
      appPlayerPrefs.DeletePlayer();
      appPlayerPrefs.DeleteOption();
      appPlayerPrefs.DeleteSuspend();
      // Load current local saved data from backup.
      appPlayerPrefs.LoadPlayerFromJson( m_BackupJsonPlayer );
      appPlayerPrefs.LoadOptionFromJson( m_BackupJsonOption );
      // Save local saved data.
      appPlayerPrefs.SavePlayer();
      appPlayerPrefs.SaveOption();
      appPlayerPrefs.SaveSuspend();
      // The caller sees RESTORE_FINISH in "wait" and gets no popup.
      m_LocalStatus = LOCAL_STATUS.RESTORE_FINISH;
      m_State.RequestState( "wait" );
    };
    appNetwork.instance.RequestAdd( elm );
  }
  
  //------------------------------------------------------------
  protected void StateCommit_Main( sysStateMachine state ) {
    // NOOP.
  }
  
  //------------------------------------------------------------
  protected void StateCommit_End( sysStateMachine state ) {
    // NOOP.
  }

  //============================================================
  //      状態: ポップアップ
  //============================================================
  protected void StatePopup_Begin( sysStateMachine state ) {
    if( NGUILoading.HasInstance() ) {
      NGUILoading.Destroy();
    }

    // An OK-only system window. A null window leaves the machine in "popup" with nothing to press.
    NGUIWindowBase window = appSystemWindow.Create( appSystemWindow.TYPE.HAVE_OK );
    if( window != null ) {
      string okText = string.Empty;
      // The OK label comes from the common message table when it is loaded; otherwise it stays
      // empty.
      if( appLocalMessageParam.isValid ) {
        okText = appLocalMessageParam.GetString( appLocalMessageParam.Category.COMMON, "System", "base", "ok" );
      }
      appSystemWindow.SetTitleText( m_PopupTitle );
      appSystemWindow.SetMessageText( m_PopupText );
      window.valueList.SetField( "ok", okText );
      window.AddEvent( NGUIWindowBase.EVENT_CLOSED, desc => {
        appSystemWindow.Destroy();
      } );
      // The close button is hidden, so OK is the only way to leave the popup state.
      window.SetChildActive( "Close", false );
      window.AddEvent( NGUIWindowBase.EVENT_ENTER, desc => {
        appSystemWindow.instance.Disactivate();
        // The indicator is shown again only when the next state does more work.
        if( m_NextState != "wait" ) {
          NGUILoading.Create( "loading", false );
        }
        m_State.RequestState( m_NextState );
      } );
    }
  }

  //------------------------------------------------------------
  protected void StatePopup_Main( sysStateMachine state ) {
    // NOOP.
  }
  
  //------------------------------------------------------------
  protected void StatePopup_End( sysStateMachine state ) {
    // NOOP.
  }

  //============================================================
  //       共通状態: アドレス取得
  //============================================================
  protected void StateLoadEmail_Begin( sysStateMachine state ) {
    if( !NGUILoading.HasInstance() ) {
      NGUILoading.Create( "loading", false );
    }
    // Shows the indicator and forwards straight to m_NextState. Its End removes the indicator, and
    // the next state's Begin may create it again.
    m_State.RequestState( m_NextState );
  }
  
  //============================================================
  protected void StateLoadEmail_Main( sysStateMachine state ) {
    // NOOP.
  }
  
  //============================================================
  protected void StateLoadEmail_End( sysStateMachine state ) {
    if( NGUILoading.HasInstance() ) {
      NGUILoading.Destroy();
    }
  }

}
