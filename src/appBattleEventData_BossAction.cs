/*
 * Carries a boss event (object index, event kind and a float) and applies it when received. DIZZY
 * first records a check point on the local team. START collects the highest anger among every
 * team's matching boss and broadcasts it through BossSyncAngerValue. SYNC_ANGERVALUE passes the
 * received value to each team's boss. ATTACK and DIZZY then request a synchronized action on each
 * team's live boss object. The payload is 12 bytes: index, event kind as an int, and value.
 */
using System;
using System.IO;
using UnityEngine;

/*
 * ボス行動開始イベント
 */
public class appBattleEventData_BossAction : appBattleEventData.Request {

    public enum EventType {
        ATTACK = 0,     // 攻撃開始.
        DIZZY,          // ダメージ動作開始.
        START,          // アクション開始.
        SYNC_ANGERVALUE,
    }

    public int index;               // 対象データのインデックス.
    public EventType evType;
    public float value;

    //
    public override appBattleEventData.Type type { get { return appBattleEventData.Type.BOSS_ACTION; } }
    /// <summary>
    /// 127 falls inside the 100 to 129 range that SendEventAll forwards.
    /// </summary>
    public override int code { get { return 127; } }
    public override int count { get { return 4 + 4 + 4; } }

    public override string ToString()
    {
        return "BossAction: " + "eventType=" + this.evType
                                + ", index=" + this.index
                                + ", value=" + this.value;
    }

    // イベント時処理.
    public override void OnEvent()
    {
        // An invalid index skips every branch, including the check point for DIZZY.
        if (index != appObject.INDEX_INVALID) {

            appObjectLayer ol = null;
            appObject.Side side = appObject.Side.NONE;
            appObject.Type type = appObject.Type.NONE;
            int id = 0;
            // The index is split once, so each team can rebuild its own version with ConvIndex
            // inside the callbacks.
            appObjectUtil.GetIndex(index,
                ref ol, ref side, ref type, ref id);

            if( evType == EventType.DIZZY ) {
                // ひるんだ場合にここで､チェックポイントを通過させます｡
                appTeamManager.localTeam.AddCheckPointBossDizzy( index );
            }
            else if( evType == EventType.START ) {

                // 最大値を調べます.
                float maxAnger = 0.0f ;

                // The return inside the lambda only ends that team's callback, not the iteration.
                // With angers 3, 7 and 5 the result is 7; because the start value is 0, a negative
                // or missing boss leaves it at 0.
                appTeamManager.instance.CallTeam(( appTeam team ) => {

                    // teamに対応した値に変換して鬼畜度を取得します.
                    int oIndex = appObjectUtil.ConvIndex(team.GetObjectLayer().index, side, type, id);

                    appBossElement boss = team.FindElement( oIndex ) as appBossElement ;

                    if( boss != null ) {

                        // 値を取って…
                        float anger = boss.GetAnger();

                        // 最大値なら上書き.
                        if( maxAnger < anger ) {
                            maxAnger = anger ;
                            return ;
                        }
                    }
                } ) ;

                // 最大値を送信します.
                appBattleEvent.instance.BossSyncAngerValue( index , maxAnger );
                // START returns here, so it never reaches the sync-action dispatch below.
                return ;
            }
            else if( evType == EventType.SYNC_ANGERVALUE ) {

                // 鬼畜度の最大値を各チームのボスに反映.
                appTeamManager.instance.CallTeam(( appTeam team ) => {

                    // teamに対応した値に変換して鬼畜度を取得します.
                    int oIndex = appObjectUtil.ConvIndex(team.GetObjectLayer().index, side, type, id);

                    appBossElement boss = team.FindElement( oIndex ) as appBossElement ;

                    if( boss != null ) {
                        // Each team's boss is passed the broadcast value; teams without a matching
                        // appBossElement are skipped.
                        boss.SetAngerValueIfBigger( value ) ;
                    }
                } );

                return ;
            }

            // 死んでいても反映したいイベントはここで処理.
            appTeamManager.instance.CallTeam(( appTeam o) => {

                // 攻撃動作の指定がある場合.
                int oIndex = appObjectUtil.ConvIndex(o.GetObjectLayer().index, side, type, id);
                // Each team's converted index is looked up among live objects; a missing object is
                // simply skipped.
                appObject ao = appObjectUtil.FindMultiAlive(oIndex);
                if (ao != null) {
                    // 無効状態ならなにもしない(救助後)
                    appTeam team = ao.GetTeam ();
                    // The object is skipped when it has no team or its team reports IsLoad.
                    if (team == null || team.IsLoad ()) {
                        // ないとバグる.
                        return;
                    }

                    appCharaBoss charaBoss = ao as appCharaBoss;
                    if (charaBoss != null) {
                        // START and SYNC_ANGERVALUE have already returned, so only ATTACK and
                        // DIZZY arrive here, and a DIZZY event has already recorded its check
                        // point above.
                        switch (this.evType) {
                            case appBattleEventData_BossAction.EventType.ATTACK:
                                charaBoss.RequestSyncAction();
                                break;
                            case appBattleEventData_BossAction.EventType.DIZZY:
                                charaBoss.RequestSyncDizzy();
                                break;
                        }
                    }

                }
            });
        }
    }

    //!< 生成用.
    public static appBattleEventData.Request Create() { return new appBattleEventData_BossAction(); }
    public override appBattleEventData.Request Clone(int playerId) {

        appBattleEventData_BossAction request = new appBattleEventData_BossAction();

        // Only the index is remapped to the target player's team; the event kind and value are
        // copied as they are.
        request.index       = this.GetCloneIndex( playerId , index );
        request.evType      = evType;
        request.value       = value;

        return request;
    }

    // シリアライズ.
    public override void Serialize(MemoryStream ms)
    {
        ms.Write(System.BitConverter.GetBytes(this.index), 0, 4);
        ms.Write(System.BitConverter.GetBytes((int)(this.evType )), 0, 4);
        ms.Write(System.BitConverter.GetBytes(this.value), 0, 4);
    }

    // デシリアライズ.
    public override int Deserialize(byte[] bytes, int n)
    {
        // Offsets 0, 4 and 8 follow the Serialize write order; the method returns count, which is
        // 12.
        this.index = System.BitConverter.ToInt32(bytes, n);
        this.evType = (EventType)( System.BitConverter.ToInt32(bytes, n + 4) );
        this.value = System.BitConverter.ToSingle(bytes, n + 8);

        return this.count;
    }
};
