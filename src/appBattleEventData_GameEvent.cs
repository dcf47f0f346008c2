/*
 * A general-purpose game event in which the meaning of i1, i2 and f1 depends on evType. In all
 * three handled kinds, i1 is a team index. SET_TIME sets the battle time to f1; WAVE_START readies
 * area i2; WAVE_CLEAR sets the battle time to f1 and, when i2 is not -1, also sets area i2's time
 * to f1. Clone remaps i1 through GetCloneTeam for those kinds. The payload is 16 bytes.
 */
using System;
using System.IO;
using UnityEngine;

/*
 * ゲームイベント.(汎用)
 */
public class appBattleEventData_GameEvent : appBattleEventData.Request {

    public enum EventType {
        NONE = 0,
        SET_TIME,       // 時刻の設定.
        WAVE_START,     // ウェーブの開始.
        WAVE_CLEAR,     // ウェーブのクリア.
    }

    public EventType evType;

    public int i1;
    public int i2;
    public float f1;

    //
    public override appBattleEventData.Type type { get { return appBattleEventData.Type.GAMEEVENT; } }
    /// <summary>
    /// 129 is the top of the range SendEventAll forwards.
    /// </summary>
    public override int code { get { return 129 ; } }
    public override int count { get { return 4+4+4+4; } }

    public override string ToString()
    {
        return "GameEvent: " + "evType=" + this.evType
            + ", i1=" + this.i1
            + ", i2=" + this.i2
            + ", f1=" + this.f1;
    }

    // イベント時処理.
    public override void OnEvent()
    {
        // NONE and any unlisted value do nothing.
        switch( evType ) {
        case EventType.SET_TIME:
            OnEvent_SetTime();
            break;
        case EventType.WAVE_START:
            OnEvent_WaveStart();
            break;
        case EventType.WAVE_CLEAR:
            OnEvent_WaveClear();
            break;
        }
    }

    private void OnEvent_SetTime() {

        appTeam team = appTeamManager.instance.GetTeam(this.i1);
        if (team != null) {
            team.SetBattleTime( this.f1 );
        }
    }

    private void OnEvent_WaveStart () {

        appTeam team = appTeamManager.instance.GetTeam(this.i1);
        // An i2 of -1 means no area, so WAVE_START does nothing in that case.
        if ( team != null && this.i2 != -1 ) {
            team.SetAreaReady( this.i2 );
        }
    }

    private void OnEvent_WaveClear() {

        appTeam team = appTeamManager.instance.GetTeam(this.i1);
        if ( team != null ) {
            
            // ウェーブクリア時等
            team.SetBattleTime( this.f1 );

            // With i2 = -1 only the battle time is updated; otherwise, for example with i2 = 2 and
            // f1 = 45.5, area 2's time also becomes 45.5.
            if ( this.i2 != -1 ) {
                team.SetAreaTime( this.i2 , this.f1 );
            }
        }
    }

    //!< 生成用.
    public static appBattleEventData.Request Create() { return new appBattleEventData_GameEvent(); }
    public override appBattleEventData.Request Clone(int playerId) {
        
        appBattleEventData_GameEvent request = new appBattleEventData_GameEvent();
        
        if( 
              evType == EventType.SET_TIME 
           || evType == EventType.WAVE_START
           || evType == EventType.WAVE_CLEAR )
        {
            // チーム番号の変換が必要.
            request.evType    = this.evType;
            // Only the team index changes, and only when the target player is a clone; i2 and f1
            // keep their values.
            request.i1        = this.GetCloneTeam( playerId , i1 );
            request.i2        = this.i2;
            request.f1        = this.f1;
        } else {
            // 現状なし.
            request.evType    = this.evType ;
            // For kinds other than the three above, every field, including i1, is copied
            // unchanged.
            request.i1        = this.i1 ;
            request.i2        = this.i2 ;
            request.f1        = this.f1 ;
        }

        return request;
    }

    // シリアライズ.
    public override void Serialize(MemoryStream ms)
    {
        ms.Write(System.BitConverter.GetBytes((int)(this.evType)), 0, 4);
        ms.Write(System.BitConverter.GetBytes(this.i1), 0, 4);
        ms.Write(System.BitConverter.GetBytes(this.i2), 0, 4);
        ms.Write(System.BitConverter.GetBytes(this.f1), 0, 4);
    }

    // デシリアライズ.
    public override int Deserialize(byte[] bytes, int n)
    {

        // Fields are read in the order Serialize writes them, and the method returns count (16).
        this.evType = (EventType)System.BitConverter.ToInt32(bytes, n);
        this.i1 = System.BitConverter.ToInt32(bytes, n + 4);
        this.i2 = System.BitConverter.ToInt32(bytes, n + 8);
        this.f1 = System.BitConverter.ToSingle(bytes, n + 12);

        return this.count;
    }
};
