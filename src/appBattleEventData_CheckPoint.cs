/*
 * Records a check point for a team: the object index, a check kind and a time. When received, it
 * finds the team by teamIndex and dispatches on check: 1 calls AddCheckPointClearTime, 2
 * AddCheckPointBossAppear, 3 AddCheckPointBossEscapeMulti_NotLocal, and 6 AddCheckPointTresure.
 * Any other value does nothing. Only index, teamIndex, check and time are serialized; item is
 * carried only by Clone.
 */
using System;
using System.IO;
using UnityEngine;

/*
 * チェックポイント.
 */
public class appBattleEventData_CheckPoint : appBattleEventData.Request {
    public int index;
    public int teamIndex;       // オブジェクトが属するチーム.
    public int check;
    public float time;
    public string item;

    //
    public override appBattleEventData.Type type { get { return appBattleEventData.Type.CHECKPOINT; } }
    public override int code { get { return 121; } }
    /// <summary>
    /// 16 bytes, one per 4-byte write, with item left out.
    /// </summary>
    public override int count { get { return 4 + 4 + 4 + 4; } }

    public override string ToString()
    {
        return "CheckPoint: " + "index=" + this.index
                               + ", type=" + this.check;
    }

    // イベント時処理.
    public override void OnEvent()
    {
        // An invalid index or an unknown team means nothing is recorded.
        if (index != appObject.INDEX_INVALID) {
            appTeam team = appTeamManager.instance.GetTeam(teamIndex);
            if (team != null) {

                switch( check ) {

                    case 1:
                        // クリアタイム.
                        team.AddCheckPointClearTime( index, time );
                        break;

                    case 2 :
                        // ボス出現.
                        team.AddCheckPointBossAppear( index, time );
                        break;

                    case 3 :
                        // ボス退散.
                        team.AddCheckPointBossEscapeMulti_NotLocal( index , time );
                        break;

                    case 6 :
                        // アイテム取得.
                        team.AddCheckPointTresure( index, time );
                        break;
                }
            }
        }
    }

    //!< 生成用.
    public static appBattleEventData.Request Create() { return new appBattleEventData_CheckPoint(); }
    public override appBattleEventData.Request Clone(int playerId) {

        appBattleEventData_CheckPoint request = new appBattleEventData_CheckPoint();

        // The index is remapped for the target player, but teamIndex is copied unchanged.
        request.index       = this.GetCloneIndex( playerId , index );
        request.teamIndex   = this.teamIndex;
        request.check       = this.check;
        request.time        = this.time;
        request.item        = this.item;

        return request;
    }

    // シリアライズ.
    public override void Serialize(MemoryStream ms)
    {
        ms.Write(System.BitConverter.GetBytes(this.index), 0, 4);
        ms.Write(System.BitConverter.GetBytes(this.teamIndex), 0, 4);
        ms.Write(System.BitConverter.GetBytes(this.check), 0, 4);
        ms.Write(System.BitConverter.GetBytes(this.time), 0, 4);
    }

    // デシリアライズ.
    public override int Deserialize(byte[] bytes, int n)
    {
        this.index = System.BitConverter.ToInt32(bytes, n);
        this.teamIndex = System.BitConverter.ToInt32(bytes, n + 4);
        this.check = System.BitConverter.ToInt32(bytes, n + 8);
        // time is read at offset 12; item is left unset after decoding.
        this.time = System.BitConverter.ToSingle(bytes, n + 12);
        return this.count;
    }
};
