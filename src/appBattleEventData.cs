/*
 * Packs a batch of battle event requests into one byte buffer for sending, and rebuilds the batch
 * from received bytes. Add queues requests and adds up their payload sizes in m_Size, which
 * Serialize uses as the starting stream capacity; Clear resets both. Serialize writes a 12-byte
 * header (player id, ticket and request count, taken from appPhotonManager), then a type byte and
 * a payload for each request. It compresses the result once it reaches 70 bytes and puts a
 * one-byte compression flag in front. Deserialize reverses this, using CREATE_TBL indexed by the
 * type byte to build each request, and SendEventAll forwards team events to appBattleEvent.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/*
 * バトルイベントデータ
 */
public class appBattleEventData {

    // 圧縮(gzip)のデフォルト設定.
    private static readonly bool DEFAULT_ENABLE_ZIP = true;
    /// <summary>
    /// Best compression wins over best speed in Serialize; when both are false the DEFAULT level is
    /// used.
    /// </summary>
    private static readonly bool DEFAULT_ENABLE_ZIP_BEST_COMP = true;
    private static readonly bool DEFAULT_ENABLE_ZIP_BEST_SPEED = false;
    /// <summary>
    /// Buffers shorter than this are sent raw. An empty batch is 12 bytes and stays raw; a header
    /// plus five BossAction entries of 13 bytes each (1 type byte + 12) is 12 + 65 = 77 bytes and
    /// gets compressed.
    /// </summary>
    private static readonly int DISABLE_ZIP_BYTE_COUNT_MAX = 70;

    /// <summary>
    /// Filled only by Deserialize from the received header; Serialize takes the id and ticket from
    /// the manager instead.
    /// </summary>
    private int m_Id;       // プレイヤーID
    private int m_Ticket;   // チケット
    private List<Request> m_Requests = new List<Request>();         // リクエストリスト
    /// <summary>
    /// Sum of count over the added requests. It leaves out the header and the per-request type
    /// bytes, so it only serves as a capacity hint, and Deserialize does not update it.
    /// </summary>
    private int m_Size;     // リクエストを含む、シリアライズ予想総サイズ

    // リクエストインスタンス生成テーブル.
    private System.Func<Request>[] CREATE_TBL = new System.Func<Request>[] {
        Request.Create,
        appBattleEventData_ObjectMove.Create,
        appBattleEventData_ObjectDamage.Create,
        appBattleEventData_ObjectDead.Create,
        appBattleEventData_ObjectRevive.Create,
        appBattleEventData_ObjectAction.Create,
        appBattleEventData_ObjectActionPosDirc.Create,
        appBattleEventData_ObjectActionEvent.Create,
        appBattleEventData_ObjectCondition.Create,
        appBattleEventData_ObjectMultiLife.Create,
        null,               // ASSIST
        appBattleEventData_EnergyBomb.Create,   // ENERGYBOMB
        appBattleEventData_CheckPoint.Create,   // CHECKPOINT
        appBattleEventData_PlayerDead.Create,   // PLAYER_DEAD
        appBattleEventData_PlayerRevive.Create,   // PLAYER_REVIVE
        appBattleEventData_PlayerTimer.Create,  // PLAYER_TIMER
        appBattleEventData_Continue.Create,     // CONTINUE
        appBattleEventData_Result.Create,       // RESULT
        appBattleEventData_BossAction.Create,   // BOSS_ACTION
        appBattleEventData_GameEvent.Create,    // GAMEEVENT
    };

    // デバック文字列取得.
    public override string ToString()
    {
        // Builds one line per request by repeated concatenation, for debug output only.
        string str = string.Empty;
        for (int i = 0; i < this.m_Requests.Count; i++) {
            str += this.m_Requests[i].ToString() + "\n";
        }
        return str;
    }

    public void Clear()
    {
        // m_Id and m_Ticket keep their last decoded values after a Clear.
        this.m_Requests.Clear();
        this.m_Size = 0;
    }

    public byte[] Serialize()
    {
        // These are local copies so that the size check below can switch enable_zip off without
        // touching the static defaults.
        bool enable_zip = DEFAULT_ENABLE_ZIP;                           // 圧縮モード.
        bool enable_zip_best_comp = DEFAULT_ENABLE_ZIP_BEST_COMP;       // 圧縮モード.
        bool enable_zip_best_speed = DEFAULT_ENABLE_ZIP_BEST_SPEED;     // 圧縮モード.

        appPhotonManager mgr = appPhotonManager.instance;
        MemoryStream ms = new MemoryStream(this.m_Size);
        // Without a manager no request body is written. The output is still a valid 12-byte header
        // with count 0, so decoding it gives id -1 and an empty list.
        if (mgr == null) {
            // 送信させたくないのでデータ長を無効値とする.
            ms.Write(System.BitConverter.GetBytes(-1), 0, 4);
            ms.Write(System.BitConverter.GetBytes(-1), 0, 4);
            ms.Write(System.BitConverter.GetBytes(0), 0, 4);
        } else {
            ms.Write(System.BitConverter.GetBytes(mgr.GetPlayerId()), 0, 4);
            ms.Write(System.BitConverter.GetBytes(mgr.GetTicket()), 0, 4);
            // The count written here must match the number of type-plus-body entries written by
            // the loop, because Deserialize loops that many times.
            ms.Write(System.BitConverter.GetBytes(this.m_Requests.Count), 0, 4);
            int n1 = 0;
            int n2 = this.m_Requests.Count;
            for (int i = n1; i < n2; i++) {
                ms.WriteByte((byte)this.m_Requests[i].type);
                // Each request's Serialize must write exactly the bytes its Deserialize reads,
                // since the reader advances by that method's return value.
                this.m_Requests[i].Serialize(ms);
            }
        }
        byte[] bytes = ms.ToArray();

        // 設定に応じて圧縮をかけるかを決定.
        if (enable_zip) {
            // When the buffer is too short, enable_zip is cleared so the flag byte below records
            // "raw".
            if (bytes.Length >= DISABLE_ZIP_BYTE_COUNT_MAX) {
                if (enable_zip_best_comp) {
                    bytes = sysZip.Compress(bytes, sysZip.CompressionLevel.BEST_COMPRESSION);
                }
                else if (enable_zip_best_speed) {
                    bytes = sysZip.Compress(bytes, sysZip.CompressionLevel.BEST_SPEED);
                }
                else {
                    bytes = sysZip.Compress(bytes, sysZip.CompressionLevel.DEFAULT);
                }
            }
            else {
                // 最大よりもサイズが小さい場合は強制的に非圧縮.
                enable_zip = false;
            }
        }

        // 1バイト目を圧縮ビットとして残してから実際のデータをつなぐ.
        ms = new MemoryStream(bytes.Length + 1);
        // A flag of 1 tells Deserialize the rest is compressed. The returned array is always one
        // byte longer than the payload.
        ms.WriteByte( (byte)(enable_zip ? 1 : 0) );
        ms.Write(bytes, 0, bytes.Length);
        bytes = ms.ToArray();

        return bytes;
    }

    public void Deserialize(byte[] bytes)
    {
        // 13 is the flag byte plus the 12-byte header. Every failure path clears m_Requests, so a
        // bad buffer yields an empty list rather than a partial one; on success the decoded
        // requests are appended to whatever the list already holds.
        if (bytes == null || bytes.Length < 13) {
            sysDebugMenu.LogError("lack of size failed", false);
            this.m_Requests.Clear();
            return;
        }
      
        int n = 0;
        // Any flag value other than 1 is treated as uncompressed.
        bool enable_zip = bytes[0] == 1 ? true : false;
        if (enable_zip) {
            // 非圧縮かどうかをgzipかどうかで判定する.
            if ((bytes[1] != 31) || (bytes[2] != 139)) {
                sysDebugMenu.LogError("gzip format failed", false);
                this.m_Requests.Clear();
                return;
            }

            try {
                // The MemoryStream starts at offset 1 to skip the flag byte. The decompressed
                // buffer therefore begins at the header (n = 0), while the raw path must skip the
                // flag itself (n = 1).
                bytes = sysZip.Decompress(new MemoryStream(bytes,
                                                            1, bytes.Length-1));
            } catch (Exception) {
                sysDebugMenu.LogError("gzip format failed", false);
                this.m_Requests.Clear();
                return;
            }
            n = 0;
        } else {
            n = 1;
        }

        // The length is checked again because the decompressed size is unknown until now.
        if (bytes == null || bytes.Length < n + 12) {
            sysDebugMenu.LogError("lack of size failed", false);
            this.m_Requests.Clear();
            return;
        }

        this.m_Id = System.BitConverter.ToInt32(bytes, n);  n += 4;
        this.m_Ticket = System.BitConverter.ToInt32(bytes, n);   n += 4;
        // num comes from the sender. A zero or negative value simply runs no iterations.
        int num = System.BitConverter.ToInt32(bytes, n);            n += 4;
        for (int i = 0; i < num; i++) {
            // This check covers only the type byte; overruns inside a body surface as the
            // exceptions caught below.
            if (n >= bytes.Length) {
                sysDebugMenu.LogError("lack of size failed > id=" + this.m_Id + ", ticket=" + this.m_Ticket + ", max=" + num + ", count=" + i, false);
                this.m_Requests.Clear();
                return;
            }
            byte type = bytes[n];  n++;
            if (type >= this.CREATE_TBL.Length) {
                sysDebugMenu.LogError("out of range > id=" + this.m_Id + ", ticket=" + this.m_Ticket + ", max=" + num + ", type" + type, false);
                this.m_Requests.Clear();
                return;
            }

            // For a null slot such as ASSIST (10), no request is built and only the type byte is
            // consumed.
            Request req = this.CREATE_TBL[type] != null ? this.CREATE_TBL[type]() : null;
            if (req != null) {
                try {
                    // BitConverter reads past the end throw ArgumentException
                    // (ArgumentOutOfRangeException derives from it), and direct indexing throws
                    // IndexOutOfRangeException; both end in a cleared list.
                    n += req.Deserialize(bytes, n);
                } catch (ArgumentException) {
                    sysDebugMenu.LogError("lack of size failed > id=" + this.m_Id + ", ticket=" + this.m_Ticket + ", max=" + num + ", type" + type, false);
                    this.m_Requests.Clear();
                    return;
                } catch (IndexOutOfRangeException) {
                    sysDebugMenu.LogError("lack of size failed > id=" + this.m_Id + ", ticket=" + this.m_Ticket + ", max=" + num + ", type" + type, false);
                    this.m_Requests.Clear();
                    return;
                }
                // Each request is stamped with the batch's ticket, since the ticket is not part of
                // a request body.
                req.ticket = this.m_Ticket;
                this.m_Requests.Add(req);
            }
        }
    }

    // ゲッタ.
    public int GetId() { return this.m_Id; }
    public int GetTicket() { return this.m_Ticket; }
    public int GetSize() { return this.m_Size; }

    // リクエスト追加.
    public void Add(Request req)
    {
        this.m_Requests.Add(req);
        // Only count is added, so m_Size stays below the real serialized size, which also includes
        // the header and type bytes.
        this.m_Size += req.count;
    }

    // イベント送信.
    public void SendEventAll()
    {
        // Without an appBattleEvent instance nothing is sent, and the requests stay in the list.
        if (appBattleEvent.HasInstance() == false) {
            return;
        }

        for (int i = 0; i < this.m_Requests.Count; i++) {
            Request req = this.m_Requests[i];
            if (req == null) {
                continue;
            }
            
            // 受信用生成
            if (req.code < 100
            || req.code >= 130
            ) {
                // チームイベント以外はEventSystem上では流さない.
                continue;
            }

            appBattleEvent.instance.SendEvent(req);
        }
    }

    /*
     *
     */
    public class Request {

        /// <summary>
        /// Set by appBattleEventData.Deserialize from the batch header, not read from the request's
        /// own bytes.
        /// </summary>
        public int ticket;

        /// <summary>
        /// Must equal this class's slot in CREATE_TBL, because this value is the type byte on the
        /// wire.
        /// </summary>
        public virtual Type type { get { return Type.NONE; } }
        public virtual int code { get { return 0; } }
        /// <summary>
        /// Payload size in bytes, excluding the type byte; derived classes return it from
        /// Deserialize as the number of bytes consumed.
        /// </summary>
        public virtual int count { get { return 0; } }

        public static Request Create() { return new Request(); }
        
        // シリアライズ/デシリアライズ.
        public virtual void Serialize(MemoryStream ms) { }						// ストリーム書き込み.
        /// <summary>
        /// The base version consumes nothing and returns 0.
        /// </summary>
        public virtual int  Deserialize(byte[] bytes, int n) { return 0; }		// バイナリ配列読み込み.

        // イベント時の動作.
        public virtual void OnEvent() { }
        
        // 対象のplayerIdに応じて、indexの参照するmember番号を変更する.
        public virtual Request Clone( int playerId ) { return null; }

        // clone用の関数.PlayerIdに従って参照する側のTeamを変更する.
        public int GetCloneTeam( int playerId , int teamIndex ) {

            // The team index is replaced only when the player exists and is a clone; otherwise the
            // given teamIndex comes back unchanged.
            appTeamPlayer pl = appTeamManager.instance.GetPlayer( playerId ) ;

            if( pl != null && pl.isClone ) {
                return pl.GetTeam().GetIndex() ;
            }

            return teamIndex ;
        }

        // clone用の関数.PlayerIdに従って参照する側のIndexを変更する.
        public int GetCloneIndex( int playerId , int index ) {

            // Unlike GetCloneTeam, this remaps for any known player, clone or not, and returns
            // INDEX_INVALID for an unknown player.
            appTeamPlayer pl = appTeamManager.instance.GetPlayer( playerId ) ;

            if( pl != null ) {
                
                // 参照する対象を取得
                appObjectLayer ol = null ;
                appObject.Side side = appObject.Side.NONE ;
                appObject.Type type = appObject.Type.NONE ;
                int id = 0 ;
                // The index is split into layer, side, type and id, so it can be rebuilt below
                // with the player's own object layer while side, type and id stay the same.
                appObjectUtil.GetIndex(index, ref ol, ref side, ref type, ref id);

                // 参照するTeamの状態に合わせて変更.
                return appObjectUtil.ConvIndex(pl.GetTeam().GetObjectLayer().index, side, type, id);
            }

            return appObject.INDEX_INVALID ;
        }
    }

    /*
     *
     */
    public enum Type {
        /// <summary>
        /// Values are sent as a single byte and must stay aligned with CREATE_TBL positions.
        /// </summary>
        NONE = 0,
        OBJECT_MOVE,
        OBJECT_DAMAGE,
        OBJECT_DEAD,
        OBJECT_REVIVE,
        OBJECT_ACTION,
        OBJECT_ACTION_POSDIRC,
        OBJECT_ACTION_EVENT,
        OBJECT_CONDITION,
        OBJECT_MULTILIFE,
        ASSIST,
        ENERGYBOMB,
        CHECKPOINT,     // チェックポイント通過.
        PLAYER_DEAD,
        PLAYER_REVIVE,
        PLAYER_TIMER,
        CONTINUE,
        RESULT,
        BOSS_ACTION,    // ボスの行動.
        GAMEEVENT,      // ゲームイベント.
        OBJECT_GENERATOR_DEAD,
    };
}
