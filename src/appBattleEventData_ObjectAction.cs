/*
 * Forces an action on a multiplayer object: index identifies the object and actionType the action.
 * When received, the object must be alive and IsMultiReceive must return true before
 * RequestActionForce is called. The payload is 8 bytes.
 */
using System;
using System.IO;
using UnityEngine;

/*
 * オブジェクトアクション.
 */
public class appBattleEventData_ObjectAction : appBattleEventData.Request {
    public int index;
    public int actionType;

    //
    public override appBattleEventData.Type type { get { return appBattleEventData.Type.OBJECT_ACTION; } }
    public override int code { get { return 106; } }
    public override int count { get { return 4 + 4; } }

    public override string ToString()
    {
        return "ObjectAction: " + "index=" + this.index
                                 + ", actionType=" + this.actionType;
    }

    // イベント時処理.
    public override void OnEvent()
    {
        //
        if( index != appObject.INDEX_INVALID ) {
            // An invalid index, a dead or missing object, or one that does not accept multiplayer
            // input results in no action.
            appObject o = appObjectUtil.FindMultiAlive( index ) ;
            if( o != null && o.IsMultiReceive() ) {
                o.RequestActionForce( actionType );
            }
        }
    }

    //!< 生成用.
    public static appBattleEventData.Request Create() { return new appBattleEventData_ObjectAction(); }
    public override appBattleEventData.Request Clone( int playerId ) {

        appBattleEventData_ObjectAction request = new appBattleEventData_ObjectAction();

        // The index is remapped for the target player; the action type is copied.
        request.index       = this.GetCloneIndex( playerId , index );
        request.actionType  = this.actionType;

        return request;
    }

    // シリアライズ.
    public override void Serialize(MemoryStream ms)
    {
        ms.Write(System.BitConverter.GetBytes(this.index), 0, 4);
        ms.Write(System.BitConverter.GetBytes(this.actionType), 0, 4);
    }

    // デシリアライズ.
    public override int Deserialize(byte[] bytes, int n)
    {

        // Two ints at offsets 0 and 4; the method returns count (8).
        this.index = System.BitConverter.ToInt32(bytes, n);
        this.actionType = System.BitConverter.ToInt32(bytes, n + 4);

        return this.count;
    }
}
