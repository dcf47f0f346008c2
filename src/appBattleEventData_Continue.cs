/*
 * Marks a continue (rescue) with no payload; the message itself is the event. When received, it
 * sets the local player to GAMING, revives every player object, adds each player element's maximum
 * anger back, and raises the rescue count by one. It then resets the action group of the current
 * area's first boss if that boss's owner is an appCharaBossActGrp.
 */
using System;
using System.IO;
using UnityEngine;

/*
 * 救助データ.
 */
public class appBattleEventData_Continue : appBattleEventData.Request {

    //
    public override appBattleEventData.Type type { get { return appBattleEventData.Type.CONTINUE; } }
    public override int code { get { return 125; } }
    /// <summary>
    /// With a count of 0 and an empty Serialize, the entry on the wire is just its type byte
    /// (CONTINUE).
    /// </summary>
    public override int count { get { return 0; } }

    public override string ToString()
    {
        return "Continue: ";
    }

    // イベント時処理.
    public override void OnEvent()
    {
        //
        appTeamManager.localPlayer.SetState(appTeamPlayer.State.GAMING);

        // 蘇生.
        appTeamManager.instance.CallPlayerObject((appObject p) => { p.OnRevive(); });

        // 鬼畜度を復元.
        appTeamManager.instance.CallPlayerElement((appCharaElement p) => { p.AddAnger(p.param.GetAngerMax()); });

        // Each received event adds exactly one to the rescue count.
        appTeamManager.instance.SetRescueNum( appTeamManager.instance.GetRescueNum() + 1 );

        //
        appStageSetting stageSetting = appTeamManager.localTeam.stageSetting;
        if (stageSetting != null) {
            appStageSetting.AreaInfo area_info = stageSetting.GetCurrentArea();
            // Only the first boss element of the current area is reset; there is no reset when the
            // stage setting, the area or its boss list is missing or empty.
            if (area_info != null && area_info.bossElements != null && area_info.bossElements.Count > 0) {

                // ボスのアクショングループをリセット.
                appBossElement boss = area_info.bossElements[0] as appBossElement;
                if (boss != null) {
                    //CAUTION : charaBossというのは、アクショングループを持たない.
                    appCharaBossActGrp charaBoss = boss.GetOwner() as appCharaBossActGrp;
                    if( charaBoss != null ) {
                        charaBoss.ResetActionGroup();
                    }                        
                }
            }
        }
    }

    //!< 生成用.
    public static appBattleEventData.Request Create() { return new appBattleEventData_Continue(); }
    public override appBattleEventData.Request Clone(int playerId) {

        // There are no fields, so the clone is just a new instance.
        return new appBattleEventData_Continue();
    }

    // シリアライズ.
    public override void Serialize(MemoryStream ms){}

    // デシリアライズ.
    public override int Deserialize(byte[] bytes, int n) { return 0; }
};
