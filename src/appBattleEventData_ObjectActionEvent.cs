/*
 * Delivers an int value to one action of an object. On receipt it finds the live object, checks
 * IsMultiReceive, gets the action by actionType, and passes this whole request to that action's
 * OnEvent, which reads value itself. Unlike ObjectAction it does not force the action to start.
 * The payload is 12 bytes: index, actionType and value.
 */
using System;
using System.IO;
using UnityEngine;

/*
 * オブジェクトイベント.
 */
public class appBattleEventData_ObjectActionEvent : appBattleEventData.Request {
    public int index;       // object参照.
    public int actionType;  // アクション参照.
    public int value;

    //
    public override appBattleEventData.Type type { get { return appBattleEventData.Type.OBJECT_ACTION_EVENT; } }
    public override int code { get { return 108; } }
    public override int count { get { return 4 + 4 + 4; } }

    public override string ToString()
    {
        return "ObjectActionEvent: " + "index=" + this.index
            + ", actionType=" + this.actionType
            + " value=" + value
            ;
    }

    // イベント時処理.
    public override void OnEvent()
    {
        //
        if( index != appObject.INDEX_INVALID ) {
            appObject o = appObjectUtil.FindMultiAlive( index ) ;
            if( o != null && o.IsMultiReceive() ) {

                // アクション取得.
                sysActionBase action = o.GetAction( actionType ) ;
                if( action != null ) {
                    // The action receives the request object itself, so it can read any field, not
                    // just value.
                    action.OnEvent( this );
                }
            }
        }
    }

    //!< 生成用.
    public static appBattleEventData.Request Create() { return new appBattleEventData_ObjectActionEvent(); }
    public override appBattleEventData.Request Clone( int playerId ) {

        appBattleEventData_ObjectActionEvent request = new appBattleEventData_ObjectActionEvent();

        // Only the object index is remapped for the target player.
        request.index           = this.GetCloneIndex( playerId , index );
        request.actionType      = this.actionType;
        request.value           = this.value;

        return request;
    }

    // シリアライズ.
    public override void Serialize(MemoryStream ms)
    {
        ms.Write(System.BitConverter.GetBytes(this.index), 0, 4);
        ms.Write(System.BitConverter.GetBytes(this.actionType), 0, 4);
        ms.Write(System.BitConverter.GetBytes(this.value), 0, 4);
    }

    // デシリアライズ.
    public override int Deserialize(byte[] bytes, int n)
    {
        this.index = System.BitConverter.ToInt32(bytes, n);
        this.actionType = System.BitConverter.ToInt32(bytes, n + 4);
        // value is read as an int at offset 8, matching the third 4-byte write.
        this.value = System.BitConverter.ToInt32(bytes, n + 8);
        return this.count;
    }
}
