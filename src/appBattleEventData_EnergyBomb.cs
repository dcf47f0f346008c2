/*
 * Carries energy bomb events for a team; evType chooses code 118, 119 or 120 for ADD, FIRE and
 * SHARE. Only FIRE does anything on receipt: it fires the team's bomb from posS to posE at the
 * given level. The payload is 28 bytes: evType, teamIndex, the two Vector2 values as four floats,
 * and level.
 */
using System;
using System.IO;
using UnityEngine;

/*
 * エネルギーボム.
 */
public class appBattleEventData_EnergyBomb : appBattleEventData.Request {

    public enum EventType {
        ADD = 0,
        FIRE,       // 発動.
        SHARE,
    };

    public EventType evType;    // イベント種別.
    public int teamIndex;       // 取得したチーム.
    public Vector2 posS;        // 発動開始位置.
    public Vector2 posE;        // 発動終了位置.
    public int level;

    //
    public override appBattleEventData.Type type { get { return appBattleEventData.Type.ENERGYBOMB; } }
    public override int code {
        get {
            // An evType outside the three cases returns 0, which SendEventAll filters out.
            switch (this.evType) {
            case EventType.ADD: return 118;
            case EventType.FIRE: return 119;
            case EventType.SHARE: return 120;
            }
            return 0;
        }
    }

    /// <summary>
    /// 4 (evType) + 4 (teamIndex) + 8 (posS) + 8 (posE) + 4 (level) = 28.
    /// </summary>
    public override int count { get { return 4 + 4 + 8 + 8 + 4; } }

    public override string ToString()
    {
        return "EnergyBomb: " + "eventType=" + this.evType
                               + ", teamIndex=" + this.teamIndex
                               + ", posS=" + this.posS
                               + ", posE=" + this.posE
                               + ", level=" + this.level
                               ;
    }

    // イベント時処理.
    public override void OnEvent()
    {
        switch (this.evType) {
        case EventType.ADD:
            break;
        case EventType.FIRE:
            {
                appTeam team = appTeamManager.instance.GetTeam(this.teamIndex);
                // A missing team is ignored.
                if (team != null)
                    team.FireEnergyBombMulti(this.posS, this.posE, level);
            }
            break;
        case EventType.SHARE:
            break;
        }
    }

    //!< 生成用.
    public static appBattleEventData.Request Create() { return new appBattleEventData_EnergyBomb(); }
    public override appBattleEventData.Request Clone(int playerId) {

        appBattleEventData_EnergyBomb request = new appBattleEventData_EnergyBomb();

        request.evType = this.evType;
        // Unlike requests that carry an object index, Clone copies teamIndex unchanged.
        request.teamIndex = this.teamIndex;
        request.posS = this.posS;
        request.posE = this.posE;
        request.level = this.level;

        return request;
    }

    // シリアライズ.
    public override void Serialize(MemoryStream ms)
    {

        ms.Write(System.BitConverter.GetBytes((int)(this.evType)), 0, 4);
        ms.Write(System.BitConverter.GetBytes(this.teamIndex), 0, 4);
        // Each Vector2 is written as x then y, so Deserialize reads posS at offsets 8 and 12 and
        // posE at 16 and 20.
        ms.Write(System.BitConverter.GetBytes(this.posS.x), 0, 4);
        ms.Write(System.BitConverter.GetBytes(this.posS.y), 0, 4);
        ms.Write(System.BitConverter.GetBytes(this.posE.x), 0, 4);
        ms.Write(System.BitConverter.GetBytes(this.posE.y), 0, 4);
        ms.Write(System.BitConverter.GetBytes(level), 0, 4);
    }

    // デシリアライズ.
    public override int Deserialize(byte[] bytes, int n)
    {

        this.evType = (EventType)System.BitConverter.ToInt32(bytes, n);
        this.teamIndex = System.BitConverter.ToInt32(bytes, n + 4);
        this.posS.x = System.BitConverter.ToSingle(bytes, n + 8);
        this.posS.y = System.BitConverter.ToSingle(bytes, n + 12);
        this.posE.x = System.BitConverter.ToSingle(bytes, n + 16);
        this.posE.y = System.BitConverter.ToSingle(bytes, n + 20);
        this.level = System.BitConverter.ToInt32(bytes, n + 24);

        return this.count;

    }
}
