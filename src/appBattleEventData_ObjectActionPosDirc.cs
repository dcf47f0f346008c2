/*
 * Forces an action with a position, a facing and an optional int work array. The object must be
 * alive, accept multiplayer input, and return true from RequestActionForce before the action's
 * OnAction receives this request. The layout is variable: index, actionType, pos.x and pos.y (4
 * bytes each), a 1-byte facing flag, a 1-byte work length, then 4 bytes per work element.
 */
using System;
using System.IO;
using UnityEngine;

/*
 * オブジェクトアクション.
 */
public class appBattleEventData_ObjectActionPosDirc : appBattleEventData.Request {
    public int      index;
    public int      actionType;
    public Vector2  pos;
    public bool     isDircRight;
    public int[]    work;

	//
	public override appBattleEventData.Type type { get { return appBattleEventData.Type.OBJECT_ACTION_POSDIRC; } }
	public override int code { get { return 107; } }
	public override int count { get { 
		// 18 fixed bytes plus 4 per work element. A null or empty work array gives 18; three
		// elements give 18 + 12 = 30.
		return 4 + 4 + 4 + 4 + 1 + 1 + ((work == null) ? 0 : (work.Length * 4));
	}}

    public override string ToString()
    {

        //
        string workStr = "" ;
        if( work != null ) {
            workStr = ", work=" ;
            for( int i = 0 ; i < work.Length ; ++i ) {
                if( i >  0 ) {
                    workStr += "-" ;
                }
                workStr += work[i] ;
            }
        }

        return "ObjectActionPosDirc: " + "index=" + this.index
                                 + ", actionType=" + this.actionType
                                 + ", pos=" + this.pos
                                 + ", isDircRight=" + this.isDircRight 
                                 + workStr
                                 ;
    }

    // イベント時処理.
    public override void OnEvent()
    {

        //
        if( index != appObject.INDEX_INVALID ) {

            appObject o = appObjectUtil.FindMultiAlive( index ) ;
            // The short-circuit order means RequestActionForce runs only for a found, receiving
            // object, and OnAction runs only when the force succeeded.
            if( o != null && o.IsMultiReceive() && o.RequestActionForce( this.actionType ) ) {

                // アクション取得.
                sysActionBase action = o.GetAction( actionType ) ;
                if( action != null ) {
                    action.OnAction( this );
                }
            }
        }
    }

    //!< 生成用.
    public static appBattleEventData.Request Create() { return new appBattleEventData_ObjectActionPosDirc(); }
    public override appBattleEventData.Request Clone( int playerId ) {

        appBattleEventData_ObjectActionPosDirc request = new appBattleEventData_ObjectActionPosDirc();

        request.index       = this.GetCloneIndex( playerId , index );
        request.actionType  = this.actionType;
        request.pos         = this.pos;
        request.isDircRight = this.isDircRight;
        // The array reference is shared, so the clone and the original point to the same work
        // array.
        request.work        = this.work ;

        return request;
    }

    // シリアライズ.
    public override void Serialize(MemoryStream ms)
    {
        ms.Write(System.BitConverter.GetBytes(this.index), 0, 4);
        ms.Write(System.BitConverter.GetBytes(this.actionType), 0, 4);
        ms.Write(System.BitConverter.GetBytes(this.pos.x), 0, 4);
        ms.Write(System.BitConverter.GetBytes(this.pos.y), 0, 4);
        // BitConverter.GetBytes(bool) yields a single byte, which matches the 1 in count.
        ms.Write(System.BitConverter.GetBytes(this.isDircRight), 0, 1);

        if( work == null || work.Length == 0 ) {
            // A null and an empty work array encode the same way, with a length byte of 0.
            ms.Write(System.BitConverter.GetBytes(0), 0, 1);
        } else {
            // ワークのサイズ書き込み.
            ms.Write(System.BitConverter.GetBytes(work.Length), 0, 1);

            // ワーク書き込み.
            for( int i = 0 ; i < work.Length ; ++i ) {
                ms.Write(System.BitConverter.GetBytes( work[i] ), 0, 4);
            }
        }
    }

    // デシリアライズ.
    public override int Deserialize(byte[] bytes, int n)
    {

        this.index      = System.BitConverter.ToInt32(bytes, n) ;
        this.actionType = System.BitConverter.ToInt32(bytes, n + 4) ;
        this.pos.x      = System.BitConverter.ToSingle(bytes, n + 8) ;
        this.pos.y      = System.BitConverter.ToSingle(bytes, n + 12) ;
        this.isDircRight= System.BitConverter.ToBoolean(bytes, n + 16);

        //
        int len = bytes[n+17] ;
        if( len > 0 ) {
            work = new int[len] ;
            for( int i = 0 ; i < len ; ++i ) {
                // Element i starts at offset 18 + 4i, right after the length byte.
                work[i] = System.BitConverter.ToInt32( bytes , n + 18 + i * 4 ) ;
            }
        }

        // count is computed from work after it is filled, so the consumed length matches the
        // elements just read.
        return this.count;
    }
}
