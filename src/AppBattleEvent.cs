/*
 * Routes battle events either over the Photon network or through local sysEventController
 * instances, depending on whether a connection exists. Awake publishes the singleton. Initialize
 * then builds one controller for the local player and one controller per clone player, and
 * registers the same set of IN-stage handlers on each. Each issuing method checks that the local
 * controller exists, fills a typed request, and chooses a path: when connected it calls
 * appPhotonManager, otherwise it calls SendEvent, which delivers to local and/or clone controllers
 * by ReceiverGroup. Update pumps those controllers, and each handler casts msg.work back to its
 * data type and calls OnEvent on it.
 */
using System.Collections.Generic;
using UnityEngine;

using ExitGames.Client.Photon;

/// <summary>
/// バトルイベント
/// </summary>
[AddComponentMenu("Scripts/Objects/Common/appBattleEvent")]
public class appBattleEvent : sysMonoBehaviour
{
    //================================================================================
    // 定数(define)
    //================================================================================

    // イベントコード
    public enum EventCode
    {
        /// <summary>
        /// NONE stays at 0, apart from the battle codes, which start at TOP.
        /// </summary>
        NONE = 0,

        /// <summary>
        /// TOP is 100, and each later member counts up by one: OBJECT_RECOVER is 101, GAMEEVENT is
        /// 129 and MAX is 130. NewEventController sizes the controller with MAX, so a new code
        /// belongs before MAX to stay below it.
        /// </summary>
        TOP = 100,
        /// <summary>
        /// OBJECT_MOVE has the same value as TOP, which is why NewEventController can register the
        /// move handler under EventCode.TOP.
        /// </summary>
        OBJECT_MOVE = TOP,			// オブジェクト移動
        /// <summary>
        /// NewEventController registers no process for this code, nor for OBJECT_GENERATE,
        /// OBJECT_ACTION_ANGER, OBJECT_ACTION_ANGERDIRC or OBJECT_SPECIAL_REQ.
        /// </summary>
        OBJECT_RECOVER,				// オブジェクト回復
        OBJECT_DAMAGE,				// オブジェクトダメージ
        OBJECT_DEAD,				// オブジェクト死亡
        OBJECT_REVIVE,				// オブジェクト生存
        OBJECT_GENERATE,			// オブジェクト生成
        OBJECT_ACTION,				// オブジェクトアクション
        OBJECT_ACTION_POSDIRC,		// オブジェクトアクション(位置と向き指定あり)
        OBJECT_ACTION_EVENT,		// オブジェクトアクション(イベント)
        OBJECT_ACTION_ANGER,		// オブジェクトアクション(怒り)
        OBJECT_ACTION_ANGERDIRC,	// オブジェクトアクション(怒り/向き指定あり)
        OBJECT_SPECIAL_REQ,			// オブジェクト特別要求
        OBJECT_CONDITION,			// オブジェクト状態
        OBJECT_MULTILIFE,			// オブジェクトマルチ時ライフ設定

        /// <summary>
        /// NewEventController registers all four ASSIST codes with a null process.
        /// </summary>
        ASSIST_HELP,				// アシストヘルプ
        ASSIST_STANDBY,				// アシスト待機
        ASSIST_DISPATCH,			// アシスト出動
        ASSIST_RETURN,				// アシスト帰還

        /// <summary>
        /// All three energy bomb codes share OnEvent_EnergyBomb. The request's evType separates
        /// them, and this class issues only ADD and FIRE.
        /// </summary>
        ENERGYBOMB_ADD,				// エネルギー爆弾を得た(追加)
        ENERGYBOMB_FIRE,			// エネルギー爆弾を発射
        ENERGYBOMB_SHAKED,			// エネルギー爆弾を振った

        /// <summary>
        /// Four issuers share CHECKPOINT: CheckPointFlag, CheckPointBossAppear,
        /// CheckPointBossEscape and CheckPointTresure. Each writes its own check value (1, 2, 3 and
        /// 6).
        /// </summary>
        CHECKPOINT,					// チェックポイント
        PLAYER_DEAD,				// プレーヤーが死亡
        PLAYER_REVIVE,              // プレーヤーをリバイブ
        /// <summary>
        /// NewEventController registers a handler for PLAYER_TIMER, but no method in this class
        /// issues it.
        /// </summary>
        PLAYER_TIMER,				// プレーヤーの制限時間更新

        CONTINUE,					// コンティニュー

        RESULT,                     // リザルト

        /// <summary>
        /// BOSS_ACTION and BOSS_DIZZY are both registered to OnEvent_BossAction.
        /// </summary>
        BOSS_ACTION,                // ボスアクション
        BOSS_DIZZY,                 // ボスをめまい状態にする。

        GAMEEVENT,                  // ゲームイベント

        MAX                         // 最大数
    };

    // 受信先グループ
    public enum ReceiverGroup
    {
        /// <summary>
        /// OTHERS is 0, ALL is 1 and MASTER is 2, even though OTHERS is declared last. Issuers cast
        /// this enum to appPhotonManager.ReceiverGroup, and a cast carries only the number across.
        /// Locally, ALL reaches the local controller plus every clone controller.
        /// </summary>
        ALL = 1,        // 全員(対象プレーヤーが多重でもいい場合に使用)
        /// <summary>
        /// Offline, MASTER reaches only m_EventController; clone controllers get nothing.
        /// </summary>
        MASTER = 2,     // ゲームマスター
        /// <summary>
        /// Offline, OTHERS reaches only clone controllers. Online, the issuers send OTHERS through
        /// Send_Pack rather than SendEvent.
        /// </summary>
        OTHERS = 0,     // 自分以外
    };

    //================================================================================
    // 変数(static)
    //================================================================================

    // 自分自身
    private static appBattleEvent m_Instance = null;
    /// <summary>
    /// This stays null until some instance runs Awake, so callers should check HasInstance first.
    /// </summary>
    public static appBattleEvent instance { get { return m_Instance; } }

    // 自分が存在しているかどうか.
    public static bool HasInstance()
    {
        // Reports whether Awake has run on any instance. It does not report whether Initialize has
        // built the controllers.
        return m_Instance != null;
    }

    //================================================================================
    // 変数
    //================================================================================

    // イベントコントローラ
    private sysEventController m_EventController;

    // 分身イベントコントローラ
    private Dictionary<int, sysEventController> m_EventClones;

    //================================================================================
    // 関数
    //================================================================================

    // 起動時処理.
    void Awake()
    {
        // Each Awake overwrites the static, so if several instances exist, the last one to wake is
        // the one published.
        m_Instance = this;
    }

    // 初期化.
    public bool Initialize(appTeamPlayer[] players)
    {
        // The base Initialize runs before the null check, so it has already run even when this
        // method returns false.
        Initialize();

        // A null array logs an error and returns false with no controllers built. In that state
        // every issuer becomes a no-op, because each one checks m_EventController first.
        if(players == null)
        {
            appDebugMenu.LogError("プレイヤー情報が存在しません");
            return false;
        }

        // Null entries are skipped, and so is any player that is neither local nor a clone; such a
        // player gets no controller.
        for(int i = 0; i < players.Length; i++)
        {
            appTeamPlayer player = players[i];
            if(player != null)
            {
                // Each local player replaces m_EventController, so if the array held two local
                // players, only the controller built for the second would be kept.
                if(player.isLocal)
                {
                    // 本人のイベント用コントローラ生成
                    m_EventController = NewEventController("battle");
                }
                else if(player.isClone)
                {
                    // 分身のイベント用コントローラ生成.
                    if(m_EventClones == null) m_EventClones = new Dictionary<int, sysEventController>();
                    // Clone controllers are keyed by GetId, and SendEvent later passes that key to
                    // req.Clone and appTeamManager.GetPlayer. Dictionary.Add throws if two clones
                    // share an id. The dictionary is created lazily, so it stays null when there
                    // are no clones.
                    m_EventClones.Add(player.GetId(), NewEventController("battle_" + player.GetName()));
                }
            }
        }

        return true;
    }

    // イベントコントローラを生成.
    private sysEventController NewEventController(string name)
    {
        // クラスの初期化
        sysEventController evCtrl = new sysEventController("game", name);
        // Sizes the controller with MAX, which is 130. Every code registered below lies between
        // 100 and 129.
        evCtrl.Initialize((int)EventCode.MAX);

        // 各イベントに関数を設定
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.TOP, OnEvent_ObjectMove);
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.OBJECT_DAMAGE, OnEvent_ObjectDamage);
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.OBJECT_DEAD, OnEvent_ObjectDead);
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.OBJECT_REVIVE, OnEvent_ObjectRevive);
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.OBJECT_ACTION, OnEvent_ObjectAction);
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.OBJECT_ACTION_POSDIRC, OnEvent_ObjectActionPosDirc);
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.OBJECT_ACTION_EVENT, OnEvent_ObjectActionEvent);
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.OBJECT_CONDITION, OnEvent_ObjectCondition);
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.OBJECT_MULTILIFE, OnEvent_ObjectMultiLife);

        // The assist codes are registered with a null process instead of a handler method.
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.ASSIST_HELP, null);
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.ASSIST_STANDBY, null);
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.ASSIST_DISPATCH, null);
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.ASSIST_RETURN, null);

        // One handler serves ADD, FIRE and SHAKED, reading the kind from the data rather than the
        // code.
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.ENERGYBOMB_ADD, OnEvent_EnergyBomb);
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.ENERGYBOMB_FIRE, OnEvent_EnergyBomb);
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.ENERGYBOMB_SHAKED, OnEvent_EnergyBomb);

        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.CHECKPOINT, OnEvent_CheckPoint);
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.PLAYER_DEAD, OnEvent_PlayerDead);
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.PLAYER_REVIVE, OnEvent_PlayerRevive);
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.PLAYER_TIMER, OnEvent_PlayerTimer);

        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.CONTINUE, OnEvent_Continue);

        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.RESULT, OnEvent_Result);

        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.BOSS_ACTION, OnEvent_BossAction);
        // BOSS_DIZZY shares the boss action handler. BossDizzy builds the same request type with
        // evType DIZZY.
        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.BOSS_DIZZY, OnEvent_BossAction);

        evCtrl.SetProcess((int)sysEventController.Stage.IN, EventCode.GAMEEVENT, OnEvent_GameEvent);

        // Initialize stores the returned controller either as m_EventController or as a dictionary
        // entry.
        return evCtrl;
    }

    // 解放.
    public override void Release()
    {
        // The field is set to null after release, so Update and the issuers stop using the local
        // controller until Initialize runs again.
        if(m_EventController != null)
        {
            m_EventController.Release();
            m_EventController = null;
        }

        if(m_EventClones != null)
        {
            // Releases every clone controller, then clears the map. The dictionary object itself
            // is kept, so a later Initialize adds into it.
            foreach(var pair in m_EventClones)
            {
                pair.Value.Release();
            }
            m_EventClones.Clear();
        }

        // Base release runs last, after every controller owned here has been released.
        base.Release();
    }

    // 更新.
    public void Update()
    {
        // Nothing is pumped until isInitialized is true. Messages sent before then wait in their
        // controllers, if those controllers exist.
        if(!isInitialized)
        {
            return;
        }

        if(m_EventController != null)
        {
            // The local controller is pumped first, then each clone controller in dictionary
            // order.
            m_EventController.Update();
        }

        if(m_EventClones != null)
        {
            foreach(var pair in m_EventClones)
            {
                pair.Value.Update();
            }
        }
    }

    // イベントコードを送信.
    public void SendEvent(appBattleEventData.Request req)
    {
        // Delivers only to the local controller, the same as SendEvent with MASTER. The request's
        // own code selects the handler.
        if(m_EventController != null)
        {
            m_EventController.Send(req.code, req);
        }
    }
    public void SendEvent(ReceiverGroup group, appBattleEventData.Request req)
    {
        // This is the offline path the issuers use. The group decides which of the local and clone
        // controllers receive the request.
        if(group == ReceiverGroup.MASTER)
        {
            if(m_EventController != null)
            {
                m_EventController.Send(req.code, req);
            }
        }
        else if(group == ReceiverGroup.OTHERS)
        {
            if(m_EventClones != null)
            {
                foreach(var pair in m_EventClones)
                {
                    // Each clone gets its own request built by req.Clone with that clone's id. A
                    // null result skips that clone only.
                    appBattleEventData.Request clone = req.Clone(pair.Key);
                    if(clone != null)
                    {
                        pair.Value.Send(clone.code, clone);
                    }
                }
            }
        }
        else if(group == ReceiverGroup.ALL)
        {
            // ALL sends the original request to the local controller and a separate Clone to every
            // clone controller.
            if(m_EventController != null)
            {
                m_EventController.Send(req.code, req);
            }

            if(m_EventClones != null)
            {
                foreach(var pair in m_EventClones)
                {
                    appBattleEventData.Request clone = req.Clone(pair.Key);
                    if(clone != null)
                    {
                        pair.Value.Send(clone.code, clone);
                    }
                }
            }
        }
    }

    // イベントコードを送信.
    public void SendEvent(int code, Hashtable evData)
    {
        // This Hashtable variant delivers only to the local controller, with the table passed
        // unchanged.
        if(m_EventController != null)
        {
            m_EventController.Send(code, evData);
        }
    }
    /// <summary>
    /// Forwards a raw Hashtable by group. For clone receivers it rewrites the first idNum entries,
    /// which hold object indices, so they point into the clone's own object layer instead of the
    /// sender's.
    /// </summary>
    public void SendEvent(ReceiverGroup group, int code, Hashtable evDataOrg,int idNum)
    {
        if(group == ReceiverGroup.MASTER)
        {
            if(m_EventController != null)
            {
                // MASTER forwards the caller's table without copying or rewriting it.
                m_EventController.Send(code, evDataOrg);
            }
        }
        else if(group == ReceiverGroup.OTHERS)
        {
            if(m_EventClones != null)
            {
                foreach(var pair in m_EventClones)
                {
                    // A null table is forwarded as null to each clone, and no rewriting happens.
                    if(evDataOrg != null)
                    {
                        // A fresh copy is made for each clone, so a rewrite made for one clone
                        // never leaks into the next or into the caller's table.
                        Hashtable evData = new Hashtable();
                        // Copies only the keys (byte)0 through (byte)(Count-1). The table must use
                        // those consecutive byte keys; entries under any other key are dropped
                        // from the copy.
                        for(int i = 0;i < evDataOrg.Count;i++)
                        {
                            evData[(byte)i] = evDataOrg[(byte)i];
                        }

                        // Entries 0 to idNum-1 must exist and hold a boxed int, because the cast
                        // below unboxes them directly.
                        for(int i = 0;i < idNum;i++)
                        {
                            int code1 = (int)evData[(byte)i];

                            // INDEX_INVALID entries are left as they are; only real indices are
                            // remapped.
                            if(code1 != appObject.INDEX_INVALID)
                            {
                                // 送信元に合わせて置き換える

                                appObjectLayer layer = null;
                                appObject.Side side = appObject.Side.NONE;
                                appObject.Type type = appObject.Type.NONE;
                                int no = 0;
                                // Splits the index into layer, side, type and number. Only side,
                                // type and number are kept; the decoded layer is discarded.
                                appObjectUtil.GetIndex(code1,ref layer,ref side,ref type,ref no);

                                int key = pair.Key;
                                // The key is the clone player's id, stored in Initialize.
                                appTeamPlayer player1 = appTeamManager.instance.GetPlayer(key);

                                // Rebuilds the index from the clone team's object layer index and
                                // the same side, type and number. The same object slot is thereby
                                // addressed in the receiver's layer.
                                evData[(byte)i] = appObjectUtil.ConvIndex(player1.GetTeam().GetObjectLayer().index,side,type,no);
                            }
                        }

                        // The rewritten copy goes to this clone; the caller's table is untouched.
                        pair.Value.Send(code,evData);
                    }
                    else
                    {
                        pair.Value.Send(code,evDataOrg);
                    }
                }
            }
        }
        else if(group == ReceiverGroup.ALL)
        {
            if(m_EventController != null)
            {
                // Under ALL, the local controller gets the original, unrewritten table, and only
                // the clones get remapped copies.
                m_EventController.Send(code,evDataOrg);
            }

            if(m_EventClones != null)
            {
                foreach(var pair in m_EventClones)
                {
                    // A null table goes to the clone unchanged, and the loop moves on to the next
                    // clone.
                    if(evDataOrg == null)
                    {
                        pair.Value.Send(code,evDataOrg);
                        continue;
                    }

                    // This copy and remap step matches the OTHERS branch above.
                    Hashtable evData = new Hashtable();
                    for(int i = 0;i < evDataOrg.Count;i++)
                    {
                        evData[(byte)i] = evDataOrg[(byte)i];
                    }

                    for(int i = 0;i < idNum;i++)
                    {
                        int code1 = (int)evData[(byte)i];

                        if(code1 != appObject.INDEX_INVALID)
                        {
                            // 送信元に合わせて置き換える

                            appObjectLayer layer = null;
                            appObject.Side side = appObject.Side.NONE;
                            appObject.Type type = appObject.Type.NONE;
                            int no = 0;
                            appObjectUtil.GetIndex(code1,ref layer,ref side,ref type,ref no);

                            int key = pair.Key;
                            appTeamPlayer player1 = appTeamManager.instance.GetPlayer(key);

                            evData[(byte)i] = appObjectUtil.ConvIndex(player1.GetTeam().GetObjectLayer().index,side,type,no);
                        }
                    }

                    // Each clone is sent its own remapped copy.
                    pair.Value.Send(code,evData);
                }
            }
        }
    }
    public void SendEvent(ReceiverGroup group, int code, Hashtable evDataOrg)
    {
        // Treats only entry 0 as an object index. For example, a table {0: some index, 1: 5.0f}
        // has entry 0 remapped per clone and entry 1 copied as is.
        SendEvent(group,code,evDataOrg,1);
    }

    //--------------------------------------------------

    // オブジェクト移動イベント発行
    public void ObjectMove(ReceiverGroup group, appObjectElement obj, Vector2 pos)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_ObjectMove req = new appBattleEventData_ObjectMove();
            // The request is built only when m_EventController exists, so even online sends depend
            // on Initialize having found a local player. obj must be non-null.
            req.index = obj.GetIndex();
            req.pos = pos;

            // When connected, the Photon path is taken and no local controller is called. The
            // local SendEvent is used only offline.
            bool conn = appPhotonManager.IsConnected();

            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    // ObjectMove is the only issuer here that passes false as the second argument
                    // to Send_Pack and SendEvent; every other issuer passes true.
                    appPhotonManager.instance.Send_Pack(req,false);
                }
                else
                {
                    // ALL and MASTER go through appPhotonManager.SendEvent with the group cast by
                    // number.
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,false);
                }
            }
            else
            {
                // Offline delivery relies on ReceiverGroup routing: OTHERS reaches the clone
                // controllers and MASTER reaches the local one.
                SendEvent(group,req);
            }
        }
    }

    // オブジェクト移動イベント受信
    private bool OnEvent_ObjectMove(sysEventController.Message msg)
    {
        // A null or mistyped msg.work is logged and skipped. The handler returns true on both
        // paths, as every handler in this class does.
        appBattleEventData_ObjectMove data = msg.work as appBattleEventData_ObjectMove;
        if(data == null)
        {
            Debug.LogError("receive move -> failed data");
            return true;
        }

        data.OnEvent();

        return true;
    }

    //--------------------------------------------------

    // オブジェクトダメージイベント発行
    public void ObjectDamage(ReceiverGroup group, appObjectElement obj, appObjectElement sender, float value)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_ObjectDamage req = new appBattleEventData_ObjectDamage();
            // With no sender, senderIndex becomes -1. ObjectCondition instead uses INDEX_INVALID
            // for its missing sender.
            req.senderIndex = (sender != null) ? sender.GetIndex() : -1;
            req.index = obj.GetIndex();
            req.value = value;

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }
    // オブジェクトダメージイベント受信
    private bool OnEvent_ObjectDamage(sysEventController.Message msg)
    {
        appBattleEventData_ObjectDamage data = msg.work as appBattleEventData_ObjectDamage;
        if(data == null)
        {
            Debug.LogError("receive damage -> failed data");
            return true;
        }

        data.OnEvent();

        return true;
    }

    //--------------------------------------------------

    // オブジェクト死亡イベント発行
    public void ObjectDead(ReceiverGroup group, appObjectElement obj, appObject sender, appObject.DamageType attackType)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_ObjectDead req = new appBattleEventData_ObjectDead();
            // Only the target's index is carried; the sender and attackType arguments are not
            // stored in the request.
            req.index = obj.GetIndex();

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }
    // オブジェクト死亡イベント受信
    private bool OnEvent_ObjectDead(sysEventController.Message msg)
    {
        appBattleEventData_ObjectDead data = msg.work as appBattleEventData_ObjectDead;
        if(data == null)
        {
            Debug.LogError("receive dead -> failed data");
            return true;
        }

        data.OnEvent();

        return true;
    }

    //--------------------------------------------------

    // オブジェクト生存イベント発行
    public void ObjectRevive(ReceiverGroup group, appObjectElement obj)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_ObjectRevive req = new appBattleEventData_ObjectRevive();
            // Only the index is carried. What reviving means is left to the data's OnEvent.
            req.index = obj.GetIndex();

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }
    // オブジェクト生存イベント受信
    private bool OnEvent_ObjectRevive(sysEventController.Message msg)
    {
        appBattleEventData_ObjectRevive data = msg.work as appBattleEventData_ObjectRevive;
        if(data == null)
        {
            Debug.LogError("receive revive -> failed data");
            return true;
        }

        data.OnEvent();

        return true;
    }

    //--------------------------------------------------

    // オブジェクトアクションイベント発行
    public void ObjectAction(ReceiverGroup group, appObjectElement obj, int actionType)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_ObjectAction req = new appBattleEventData_ObjectAction();
            req.index = obj.GetIndex();
            // actionType is passed through as a plain int, with no checking here.
            req.actionType = actionType;

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }
    // オブジェクトアクションイベント受信
    private bool OnEvent_ObjectAction(sysEventController.Message msg)
    {
        appBattleEventData_ObjectAction data = msg.work as appBattleEventData_ObjectAction;
        if(data == null)
        {
            Debug.LogError("receive action -> failed data");
            return true;
        }

        data.OnEvent();

        return true;
    }

    //--------------------------------------------------

    // オブジェクトアクションイベント(位置と向き指定あり)
    public void ObjectActionPosDirc(ReceiverGroup group, appObjectElement obj, int actionType, Vector3 pos, bool dircRight)
    {
        // イベント発行
        if(m_EventController != null)
        {
            appBattleEventData_ObjectActionPosDirc req = new appBattleEventData_ObjectActionPosDirc();
            // Carries a position and facing along with the action. The overload below adds an int
            // array.
            req.index = obj.GetIndex();
            req.actionType = actionType;
            req.pos = pos;
            req.isDircRight = dircRight;

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }
    /// <summary>
    /// Same as the overload above, but also stores work in the request. The array reference is
    /// assigned as given, not copied here.
    /// </summary>
    public void ObjectActionPosDirc(ReceiverGroup group, appObjectElement obj, int actionType, Vector3 pos, bool dircRight,int[] work)
    {
        // イベント発行
        if(m_EventController != null)
        {
            appBattleEventData_ObjectActionPosDirc req = new appBattleEventData_ObjectActionPosDirc();
            req.index = obj.GetIndex();
            req.actionType = actionType;
            req.pos = pos;
            req.isDircRight = dircRight;
            // work may be null; this method does no check on it.
            req.work = work;

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }
    // オブジェクトアクションイベント受信(位置と向き指定あり)
    private bool OnEvent_ObjectActionPosDirc(sysEventController.Message msg)
    {
        appBattleEventData_ObjectActionPosDirc data = msg.work as appBattleEventData_ObjectActionPosDirc;
        if(data == null)
        {
            Debug.LogError("receive action pos dirc -> failed data");
            return true;
        }

        data.OnEvent();

        return true;
    }

    //--------------------------------------------------

    // オブジェクトアクションイベント発行(指定アニメ変更)
    public void ObjectActionEvent(ReceiverGroup group, appObjectElement obj, int actionType, int value)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_ObjectActionEvent req = new appBattleEventData_ObjectActionEvent();
            // value is an extra int passed with the action type; its meaning is up to the
            // receiving data's OnEvent.
            req.index = obj.GetIndex();
            req.actionType = actionType;
            req.value = value;

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }
    // オブジェクトアクションイベント受信(指定アニメ変更)
    private bool OnEvent_ObjectActionEvent(sysEventController.Message msg)
    {
        appBattleEventData_ObjectActionEvent data = msg.work as appBattleEventData_ObjectActionEvent;
        if(data == null)
        {
            Debug.LogError("receive action event -> failed data");
            return true;
        }

        data.OnEvent();

        return true;
    }

    //--------------------------------------------------

    // オブジェクト状態イベント発行
    public void ObjectCondition(ReceiverGroup group, appObjectElement obj, appObjectElement sender, appCondition.ParamInfo info)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_ObjectCondition req = new appBattleEventData_ObjectCondition();
            req.index = obj.GetIndex();

            // A missing sender becomes INDEX_INVALID, which matches the sentinel that the
            // Hashtable remap skips.
            req.sender = (sender == null) ? appObject.INDEX_INVALID : sender.GetIndex();

            // The condition mode and type enums are sent as ints; time, interval and value are
            // copied from info as they are. info must be non-null.
            req.mode = (int)info.mode;
            req.buf = (int)info.type;
            req.time = info.time;
            req.interval = info.interval;
            req.value = info.value;

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }
    // オブジェクト状態イベント受信
    private bool OnEvent_ObjectCondition(sysEventController.Message msg)
    {
        appBattleEventData_ObjectCondition data = msg.work as appBattleEventData_ObjectCondition;
        if(data == null)
        {
            Debug.LogError("receive condition -> failed data");
            return true;
        }

        data.OnEvent();

        return true;
    }

    //--------------------------------------------------

    // オブジェクトマルチライフ設定イベント発行
    public void ObjectMultiLife(ReceiverGroup group, int attacker, appObjectElement obj, float value)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_ObjectMultiLife req = new appBattleEventData_ObjectMultiLife();
            // attacker is an int supplied by the caller, stored without any lookup.
            req.attacker = attacker;
            req.index = obj.GetIndex();
            req.value = value;

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }
    // オブジェクトマルチライフ設定イベント受信
    private bool OnEvent_ObjectMultiLife(sysEventController.Message msg)
    {
        appBattleEventData_ObjectMultiLife data = msg.work as appBattleEventData_ObjectMultiLife;
        if(data == null)
        {
            Debug.LogError("multi life -> failed data");
            return true;
        }

        data.OnEvent();

        return true;
    }

    //--------------------------------------------------

    // エネルギー爆弾イベント発行
    public void EnergyBombAdd(ReceiverGroup group)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_EnergyBomb req = new appBattleEventData_EnergyBomb();
            // No offline branch exists: without a connection, this request is built and then
            // dropped.
            req.evType = appBattleEventData_EnergyBomb.EventType.ADD;

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
        }
    }

    // エネルギー爆弾イベント発行
    public void EnergyBombFire(ReceiverGroup group,int teamIdx, Vector3 basePos, Vector3 distPos, int level)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_EnergyBomb req = new appBattleEventData_EnergyBomb();
            // Stores the team, start and end positions and level. Like EnergyBombAdd, it does
            // nothing offline.
            req.evType = appBattleEventData_EnergyBomb.EventType.FIRE;
            req.teamIndex = teamIdx;
            req.posS = basePos;
            req.posE = distPos;
            req.level = level;

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
        }
    }

    // エネルギー爆弾イベント受信
    private bool OnEvent_EnergyBomb(sysEventController.Message msg)
    {
        // Shared by all three energy bomb codes; the data's evType decides what OnEvent does.
        appBattleEventData_EnergyBomb data = msg.work as appBattleEventData_EnergyBomb;
        if(data == null)
        {
            Debug.LogError("receive energybomb -> failed data");
            return true;
        }

        data.OnEvent();

        return true;
    }

    //--------------------------------------------------

    // チェックポイント到達イベント発行
    public void CheckPointFlag(ReceiverGroup group, int waveIndex, int teamIndex, float timer)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_CheckPoint req = new appBattleEventData_CheckPoint();
            // Here index holds the wave index, not an object index as in the other checkpoint
            // issuers.
            req.index = waveIndex;
            req.teamIndex = teamIndex;
            // check 1 marks a plain checkpoint flag; the boss and treasure issuers write 2, 3 and
            // 6.
            req.check = 1;
            req.time = timer;

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }
    //--------------------------------------------------

    // ボス登場演出イベント発行
    public void CheckPointBossAppear(ReceiverGroup group, appObjectElement obj,float timer)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_CheckPoint req = new appBattleEventData_CheckPoint();
            // Team comes from the object itself, so obj must belong to a team.
            req.index = obj.GetIndex();
            req.teamIndex = obj.GetTeam().GetIndex();
            // check 2 marks boss appearance.
            req.check = 2;
            req.time = timer;

            bool conn = appPhotonManager.IsConnected();

            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }

    // ボス脱出演出イベント発行
    public void CheckPointBossEscape(ReceiverGroup group, appObjectElement obj,float timer)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_CheckPoint req = new appBattleEventData_CheckPoint();
            req.index = obj.GetIndex();
            req.teamIndex = obj.GetTeam().GetIndex();
            // check 3 marks boss escape, built the same way as the appearance request.
            req.check = 3;
            req.time = timer;

            bool conn = appPhotonManager.IsConnected();

            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }

    // トレジャーチェックポイント到達イベント発行
    public void CheckPointTresure(ReceiverGroup group, appObjectElement obj,string itemId)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_CheckPoint req = new appBattleEventData_CheckPoint();
            req.index = obj.GetIndex();
            req.teamIndex = obj.GetTeam().GetIndex();
            // check 6 marks treasure. time is not set; itemId goes into item instead.
            req.check = 6;
            req.item = itemId;

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }

    // チェックポイント到達イベント受信
    private bool OnEvent_CheckPoint(sysEventController.Message msg)
    {
        // One handler serves all four checkpoint kinds, which are told apart by the check value.
        appBattleEventData_CheckPoint data = msg.work as appBattleEventData_CheckPoint;
        if(data == null)
        {
            Debug.LogError("receive checkpoint -> failed data");
            return true;
        }

        data.OnEvent();

        return true;
    }

    //--------------------------------------------------

    // プレイヤー死亡イベント発行
    public void PlayerDead(ReceiverGroup group, int id)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_PlayerDead req = new appBattleEventData_PlayerDead();

            // id is a caller-supplied player id, stored unchanged.
            req.id = id;

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }

    // プレイヤー死亡イベント受信
    private bool OnEvent_PlayerDead(sysEventController.Message msg)
    {
        appBattleEventData_PlayerDead data = msg.work as appBattleEventData_PlayerDead;
        if(data == null)
        {
            Debug.LogError("receive player dead -> failed data");
            return true;
        }

        data.OnEvent();

        return true;
    }

    //--------------------------------------------------

    // プレーヤーリバイブイベント発行
    public void PlayerRevive(ReceiverGroup group)
    {
        // - マルチプレイ下で、他人からリバイブされた場合に、死亡していた teamPlayer をリバイブする.

        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_PlayerRevive req = new appBattleEventData_PlayerRevive();

            // The request carries no fields; the event itself is the signal to revive.
            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }
    /// <summary>
    /// This overload sends only to one network player, by its ID. It does nothing offline and takes
    /// no group.
    /// </summary>
    public void PlayerRevive(ExitGames.Client.Photon.LoadBalancing.Player networkPlayer)
    {
        // - マルチプレイ下で、他人からリバイブされた場合に、死亡していた teamPlayer をリバイブする.

        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_PlayerRevive req = new appBattleEventData_PlayerRevive();

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                // The ID is passed to appPhotonManager.SendEvent in place of a group.
                appPhotonManager.instance.SendEvent(networkPlayer.ID,req,true);
            }
        }
    }

    // プレーヤーリバイブイベント受信
    private bool OnEvent_PlayerRevive(sysEventController.Message msg)
    {
        appBattleEventData_PlayerRevive data = msg.work as appBattleEventData_PlayerRevive;
        if(data == null)
        {
            Debug.LogError("receive player revive -> failed data");
            return true;
        }

        data.OnEvent();

        return true;
    }

    // プレイヤー制限時間更新受信
    private bool OnEvent_PlayerTimer(sysEventController.Message msg)
    {
        // Handles PLAYER_TIMER in the same cast-then-OnEvent way as the other handlers.
        appBattleEventData_PlayerTimer data = msg.work as appBattleEventData_PlayerTimer;
        if(data == null)
        {
            Debug.LogError("receive player timer -> failed data");
            return true;
        }

        data.OnEvent();

        return true;
    }

    // ゲームオーバーイベント受信
    private bool OnEvent_GameOver(sysEventController.Message msg)
    {
        return true;
    }

    //--------------------------------------------------

    // コンティニューイベント発行
    public void Continue(ReceiverGroup group)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_Continue req = new appBattleEventData_Continue();

            // The request carries no fields.
            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }

    // コンティニューイベント受信
    private bool OnEvent_Continue(sysEventController.Message msg)
    {
        appBattleEventData_Continue data = msg.work as appBattleEventData_Continue;
        if(data == null)
        {
            Debug.LogError("receive continue -> failed data");
            return true;
        }

        data.OnEvent();

        return true;
    }

    //--------------------------------------------------
    // ゲームイベント

    public void GameEvent(ReceiverGroup group,appBattleEventData_GameEvent.EventType eventType,int i1,int i2,float f1)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_GameEvent req = new appBattleEventData_GameEvent();

            // i1, i2 and f1 are generic slots whose meaning depends on evType; the helpers below
            // show each use.
            req.evType = eventType;
            req.i1 = i1;
            req.i2 = i2;
            req.f1 = f1;

            bool conn = appPhotonManager.IsConnected();

            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }

    // 指定テーマの残り時間を設定開始
    public void GameEventSetTime(int teamNo,float time)
    {
        // i1 is the team number, i2 is -1 and f1 is the time. Sent to OTHERS only.
        GameEvent(ReceiverGroup.OTHERS,appBattleEventData_GameEvent.EventType.SET_TIME,teamNo,-1,time);
    }

    // エリアのウェーブを中断ジングルから再開する
    public void GameEventWaveStart(int teamNo,int areaNo)
    {
        // i1 is the team, i2 is the area and f1 is 0. Sent to OTHERS only.
        GameEvent(ReceiverGroup.OTHERS,appBattleEventData_GameEvent.EventType.WAVE_START,teamNo,areaNo,0);
    }

    // エリアのウェーブ達成
    public void GameEventWaveClear(int teamNo,int areaNo,float time)
    {
        // i1 is the team, i2 is the area and f1 is the clear time.
        GameEvent(ReceiverGroup.OTHERS,appBattleEventData_GameEvent.EventType.WAVE_CLEAR,teamNo,areaNo,time);
    }

    // ゲームイベント受信
    private bool OnEvent_GameEvent(sysEventController.Message msg)
    {
        appBattleEventData_GameEvent data = msg.work as appBattleEventData_GameEvent;
        if(data == null)
        {
            Debug.LogError("receive result -> failed data");
            return true;
        }

        // The game event data dispatches on its own evType inside OnEvent.
        data.OnEvent();

        return true;
    }

    //--------------------------------------------------

    // リザルトイベント発行
    public void Result(ReceiverGroup group)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_Result req = new appBattleEventData_Result();
            // Reads the results and the last attacker from battleInfo at the moment of the call,
            // so Result should run after they are filled.
            req.playerResults = appCommon.instance.battleInfo.playerResults;
            req.lastAttacker = appCommon.instance.battleInfo.GetLastAttacker();

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }

    // リザルトイベント受信
    private bool OnEvent_Result(sysEventController.Message msg)
    {
        appBattleEventData_Result data = msg.work as appBattleEventData_Result;
        if(data == null)
        {
            Debug.LogError("receive result -> failed data");
            return true;
        }

        data.OnEvent();

        return true;
    }

    //--------------------------------------------------

    // ボスアクションイベント発行
    public void BossAction(ReceiverGroup group, appObjectElement obj)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_BossAction req = new appBattleEventData_BossAction();
            req.index = obj.GetIndex();
            // The attack type is fixed here, and value is not set. BossEvent is used for other
            // types.
            req.evType = appBattleEventData_BossAction.EventType.ATTACK;

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }

    // ボスイベント発行
    private void BossEvent(ReceiverGroup group, appObjectElement obj,appBattleEventData_BossAction.EventType et,float val)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_BossAction req = new appBattleEventData_BossAction();
            // BossEvent is shared by BossDizzy, which passes DIZZY with value 0.
            req.index = obj.GetIndex();
            req.evType = et;
            req.value = val;

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                if(group == ReceiverGroup.OTHERS)
                {
                    appPhotonManager.instance.Send_Pack(req,true);
                }
                else
                {
                    appPhotonManager.instance.SendEvent((appPhotonManager.ReceiverGroup)group,req,true);
                }
            }
            else
            {
                SendEvent(group,req);
            }
        }
    }

    // ボスめまいイベント発行
    public void BossDizzy(ReceiverGroup group, appObjectElement obj)
    {
        // The dizzy event passes 0 as its value.
        BossEvent(group,obj,appBattleEventData_BossAction.EventType.DIZZY,0);
    }

    // ボス開始イベント発行
    public void BossStart(appObjectElement obj)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_BossAction req = new appBattleEventData_BossAction();
            req.index = obj.GetIndex();
            // Sent only through Send_Pack when connected, with no group; the empty else means
            // offline does nothing.
            req.evType = appBattleEventData_BossAction.EventType.START;
            req.value = 0;

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                appPhotonManager.instance.Send_Pack(req,true);
            }
            else
            {
            }
        }
    }

    // ボスの怒り値を同期する。
    public void BossSyncAngerValue(int index,float value)
    {
        // イベント発行
        if(m_EventController != null)
        {
            // イベントの引数設定
            appBattleEventData_BossAction req = new appBattleEventData_BossAction();
            // Takes a raw index int instead of an object. It goes online only through Send_Pack,
            // and is dropped offline.
            req.index = index;
            req.evType = appBattleEventData_BossAction.EventType.SYNC_ANGERVALUE;
            req.value = value;

            bool conn = appPhotonManager.IsConnected();
            if(conn)
            {
                appPhotonManager.instance.Send_Pack(req,true);
            }
            else
            {
            }
        }
    }

    // ボスアクションイベント受信
    private bool OnEvent_BossAction(sysEventController.Message msg)
    {
        // Serves both BOSS_ACTION and BOSS_DIZZY, with evType inside the data selecting the
        // behaviour.
        appBattleEventData_BossAction data = msg.work as appBattleEventData_BossAction;
        if(data == null)
        {
            Debug.LogError("receive action -> failed data");
            return true;
        }

        data.OnEvent();

        return true;
    }
}
