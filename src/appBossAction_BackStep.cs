/*
 * Moves the boss in a back step in three phases. MOVE_BEGIN holds it still while "back_start"
 * plays, then launches it rightward with back speed, brake and upward speed. MOVE_MAIN keeps
 * pushing until a target x or a wall is reached (appear-position mode) or the floor is hit.
 * MOVE_END waits for "back_end" and requests neutral. OnBegin sets facing and takes speeds from a
 * BackStepParam's jump velocity or from configured values, and may end at once if the boss already
 * stands at its appear position.
 */
using UnityEngine;
using System;

// ボス行動：後ろに下がるステップ
public class appBossAction_BackStep : appBossAction
{
    //*************************************************************
    // 内部行動データ
    //*************************************************************

    // 行動
    private enum Phase
    {
        NONE,       // なし

        MOVE_BEGIN, // 初速を上げるような動作を開始する時(始動)
        MOVE_MAIN,  // 一定の速度になり後ろに下がる
        MOVE_END,   // ブレーキをかける
    }


    //*************************************************************
    // 内部変数
    //*************************************************************

    // 行動
    private Phase m_Phase = Phase.NONE;
    /// <summary>
    /// When true the step ends at m_MoveDstPos.x or a wall; otherwise on touching the floor.
    /// </summary>
    private bool m_IsMoveToAppear;      // 再登場位置へなら true
    /// <summary>
    /// Brake passed with m_BackSpeed to SetFowardSpeed in both moving phases.
    /// </summary>
    private float BACKSTEP_BREAK;
    private float m_BackSpeed;
    private float m_UpperSpeed;
    private Vector2 m_MoveDstPos = Vector2.zero;


    //*************************************************************
    // 生成、破棄
    //*************************************************************

    public appBossAction_BackStep(appCharaBoss owner)
        : base("backstep", appBossAction.Type.BACKSTEP, owner)
    {
    }


    //*************************************************************
    // 基礎処理
    //*************************************************************

    /// <summary>
    /// 初期化
    /// </summary>
    public override bool Initialize(sysActionController controller)
    {
        if (!base.Initialize(controller)) { return false; }

        return true;
    }

    /// <summary>
    /// 開放
    /// </summary>
    public override void Release()
    {
        base.Release();
    }

    /// <summary>
    /// 更新
    /// </summary>
    public override void Update()
    {
        base.Update();

        // 行動
        switch (m_Phase)
        {
            // 少し勢いをつける動作をしてMOVE_MAINへ移行する
            case Phase.MOVE_BEGIN:
                // Reset on every update of MOVE_BEGIN, so the boss stays still while the start
                // animation plays.
                m_Owner.ResetMove(); // 初動はしない
                if (m_Owner.IsAnimEnd())
                {
                    // 移動開始
                    m_Owner.SetMoveDircRight();
                    m_Owner.SetFowardSpeed(m_BackSpeed, BACKSTEP_BREAK);
                    // Upward speed is applied once at launch; MOVE_MAIN only re-applies horizontal
                    // speed.
                    m_Owner.SetUpperSpeed(m_UpperSpeed);
                    m_Owner.PlayAnim(appCharaAnim.BACK, 1.0f);

                    m_Phase = Phase.MOVE_MAIN;
                }
                
                break;

            // 後ろに下がる移動中
            case Phase.MOVE_MAIN:
                m_Owner.SetMoveDircRight();
                m_Owner.SetFowardSpeed(m_BackSpeed, BACKSTEP_BREAK);

                // 床か壁に当たったら行動を終了し、終了アニメをする
                {
                    bool isHit = false;
                    if (m_IsMoveToAppear)
                    {
                        // Example: target x 10 and boss at 10.2 ends the move; the check expects
                        // the target to the right, matching the rightward movement.
                        isHit = m_Owner.GetPos().x >= m_MoveDstPos.x;
                        if (m_Owner.IsWallHitResult()) { isHit = true; }
                    }
                    else
                    {
                        // Ends on a floor hit, so the arc finishes on landing.
                        isHit = m_Owner.IsFloorHitResult();
                    }

                    if (isHit)
                    {
                        m_Phase = Phase.MOVE_END;
                        m_Owner.PlayAnim("back_end", 1.0f);
                    }
                }
                break;

            // 終了アニメが終わるまで待つ
            case Phase.MOVE_END:
                if (m_Owner.IsAnimEnd())
                {
                    // ニュートラル
                    boss.RequestActionNeutral();
                    // NONE makes later updates do nothing until a new begin.
                    m_Phase = Phase.NONE;
                }
                break;
        }
    }


    //*************************************************************
    // 別の行動へ遷移するためのコール関数
    //*************************************************************

    public override bool IsActionChangeTo(appBossAction.Type actionType)
    {
        if (!base.IsActionChangeTo(actionType)) { return false; }


        return true;
    }

    public override bool IsActionChangeFrom(appBossAction.Type actionType)
    {
        if (!base.IsActionChangeFrom(actionType)) { return false; }

        // The change is refused unless the boss stands on a floor whose line lacks STOP_MOVE.
        if (!m_Owner.IsFloorHitResult()) { return false; }
        if (m_Owner.GetFloorHitResult().line.IsAttr(sysHitObject.GeoLine.Attr.STOP_MOVE)){ return false; }

        return true;
    }


    /// <summary>
    /// 行動開始
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();

        // 方向
        if (m_Owner.isAlly)
        {
            m_Owner.SetDispDircRight();
        }
        else
        {
            m_Owner.SetDispDircLeft();
        }

        // 移動値の決定
        bool valueBegin = true;
        {
            appBossActionWorkInfo actionWorkInfo = GetWork() as appBossActionWorkInfo;
            if ( actionWorkInfo != null ) {
                appBossActionWorkInfoParam.BackStepParam paramC = actionWorkInfo.actParam as appBossActionWorkInfoParam.BackStepParam;
                if ( paramC != null ) {
                    Vector3 bossAppearPos = bossActGrp.appearPos;
                    // Appear-position mode decides how MOVE_MAIN ends.
                    m_IsMoveToAppear = ( paramC.targetType == appBossActionWorkInfoParam.TargetType.APPEAR_POS );
                    m_MoveDstPos = paramC.GetDestPos(m_Owner.GetPos(),bossAppearPos);
                    // Horizontal distance to the appear position, used for the jump velocity and
                    // the skip check in any target mode.
                    float moveDistX = bossAppearPos.x - m_Owner.GetPos().x;
                    if ( paramC.jumpParam != null ) {
                        // Velocity from gravity's magnitude and that distance; x becomes the back
                        // speed, y the upward speed.
                        Vector2 jumpInitVel = paramC.GetJumpInitVel(UnityEngine.Mathf.Abs(appObject.GRAVITY),moveDistX);
                        m_BackSpeed = jumpInitVel.x;
                        m_UpperSpeed = jumpInitVel.y;
                        BACKSTEP_BREAK = appCommon.instance.valueList.GetFieldFloat("BACKSTEP_BREAK");
                    }
                    // Example: boss at x 9.4 with appear x 10 gives 0.6 < 1, so neutral is
                    // requested and no step starts.
                    if ( m_IsMoveToAppear && Mathf.Abs(moveDistX) < 1.0f ) {
                        boss.RequestActionNeutral();
                        m_Phase = Phase.NONE;
                        valueBegin = false; // もう既に移動先へ移動済みならなにもできない
                    }
                } else {
                    // Without a BackStepParam, configured speeds are used, scaled by 4 and 2.
                    m_BackSpeed = appCommon.instance.valueList.GetFieldFloat("BACKSTEP_SPEED") * 4.0f;// 出力トンチキだから直接設定する
                    m_UpperSpeed = appCommon.instance.valueList.GetFieldFloat("BACKSTEP_UPPER") * 2.0f;
                    BACKSTEP_BREAK = appCommon.instance.valueList.GetFieldFloat("BACKSTEP_BREAK");
                }
            }
        }
        if ( valueBegin ) {
            m_Phase = Phase.MOVE_BEGIN;
            m_Owner.PlayAnim("back_start");

            // ダッシュエフェクト生成
            m_Owner.CreateEffect_Dash("eff_dashA", null, Vector3.right);
        }
    }

    //*************************************************************
    /// イベント送信
    //*************************************************************

    // 行動開始時
    public override void SendAction()
    {
        // Tells the other receivers the action type, layer position and whether the boss faces
        // right (positive display x).
        appBattleEvent.instance.ObjectActionPosDirc(appBattleEvent.ReceiverGroup.OTHERS, m_Owner.elementBase, (int)actionType, m_Owner.GetBaseObjectLayerPos(), (m_Owner.GetDispDirc().x > 0.0f) ? true : false);
    }
}
