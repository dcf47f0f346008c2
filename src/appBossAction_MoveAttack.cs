/*
 * Runs a boss attack in which the boss travels toward a destination while the attack plays, on top
 * of the phase flow it inherits from appBossAction_Attack. OnBegin records the start position and
 * resets every tuning field to its default. It then reads a MoveAttackParam from the work info and
 * works out the destination, the normalized move direction and a left or right operation type.
 * With player targeting, UpdateTargetPosPlayer replaces the destination with the nearest player's
 * ground position. Each Update checks the damage-cancel threshold, then during FireLoop stops the
 * move or applies speed and facing.
 */
using UnityEngine;

/// <summary>
/// 動きながら攻撃
/// </summary>
public class appBossAction_MoveAttack : appBossAction_Attack
{
    /// <summary>Y移動ありか.</summary>
    private bool m_IsEnableMoveY = false;
    /// <summary>距離を絶対位置で扱うか.</summary>
    private bool m_IsDistToAbsPos = false;
    /// <summary>プレイヤーを対象にするか.</summary>
    private bool m_IsTargetPlayer = false;
    /// <summary>壁と床とのあたりを無視するか.</summary>
    private bool m_StopCheckWallFloor = false;

    /// <summary>移動開始位置.</summary>
    private Vector3 m_MoveStartPos = Vector3.zero;
    /// <summary>移動終了位置.</summary>
    private Vector3 m_MoveDstPos = Vector3.zero;
    /// <summary>移動終了距離.</summary>
    private float m_DstMoveDist = 1.0f;
    /// <summary>移動スピード割合.</summary>
    private float m_MoveSpdRate = 1.0f;
    /// <summary>Y移動終了距離.</summary>
    private float m_DstMoveDistY = 0f;
    /// <summary>プレイヤーを対象にした場合の位置オフセット.</summary>
    private Vector3 m_OffsetTargetPlayer = Vector3.zero;
    /// <summary>プレイヤーを対象にした場合の移動時間制限.</summary>
    private float m_MoveTimeLimit = 10.0f;
    /// <summary>移動方向.</summary>
    private Vector3 m_MoveDir = Vector3.left;
    /// <summary>進入不能壁まで攻撃するか.</summary>
    protected bool m_IgnoreWallHit = false;
    /// <summary>ダメージの蓄積でキャンセルされたか.</summary>
    private bool m_DamageCanceled = false;
    /// <summary>キャンセルされるダメージ量</summary>
    private float m_CancelDamageAmount;
    /// <summary>キャンセル時のアニメーション名.</summary>
    private string m_CancelDamageAnimation = string.Empty;
    /// <summary>溜め開始時点での体力.</summary>
    private float m_ChargeStartHitpoint;
    /// <summary>回復合計量.</summary>
    private float m_CurrentRecoverSum;

    /// <summary>
    /// Passes the owner straight to appBossAction_Attack; all per-run state is set in OnBegin, not
    /// here.
    /// </summary>
    public appBossAction_MoveAttack( appChara owner ) : base( owner )
    {

    }

    /// <summary>
    /// Returns how far along its path the boss is. Both distances use Manhattan distance (|dx| +
    /// |dy|) and ignore z. Example: start (0,0) and destination (-4,3) give a full distance of 7;
    /// at (-2,1) the current distance is 3, so the rate is about 0.43. The result is not clamped,
    /// so going past the destination gives more than 1.
    /// </summary>
    public float GetMoveDistanceRate()
    {
        float rate = 0.0f;

        Vector3 currentpos = m_Owner.GetPos();
        float currentDist = Mathf.Abs( currentpos.x - m_MoveStartPos.x ) + Mathf.Abs( currentpos.y - m_MoveStartPos.y );
        float defaultDist = Mathf.Abs( m_MoveDstPos.x - m_MoveStartPos.x ) + Mathf.Abs( m_MoveDstPos.y - m_MoveStartPos.y );

        rate = currentDist / defaultDist;

        return rate;
    }

    /// <summary>
    /// 初期化。
    /// </summary>
    public override bool Initialize( sysActionController controller )
    {
        // Adds nothing to the base initialization; a false result from the base is passed on
        // unchanged.
        if (base.Initialize(controller) == false)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 破棄。
    /// </summary>
    public override void Release()
    {
        base.Release();
    }

    /// <summary>
    /// キャンセルされる場合の処理
    /// </summary>
    private void CheckCancelChargeAttack()
    {
        // Once cancelled, each frame waits for the cancel animation to end and then asks the boss
        // to return to neutral. A threshold of zero or less turns the damage check off entirely.
        if(m_DamageCanceled)
        {
            if(boss.IsAnimEnd())
            {
                boss.RequestActionNeutral();
            }
        }
        else if (m_CancelDamageAmount > 0)
        {
            // Damage is the life recorded at OnBegin minus the current life with any healing added
            // back, so recovery during the action does not hide damage. Example: start 1000, life
            // now 850, healed 50 gives 1000 - (850 - 50) = 200.
            var damage = m_ChargeStartHitpoint - ( boss.element.GetLife() - m_CurrentRecoverSum );

            // Reaching the threshold exactly also cancels.
            if(m_CancelDamageAmount <= damage)
            {
                boss.PlayAnim( m_CancelDamageAnimation, 1.0f );

                // 現フェーズはキャンセルアニメで終了する
                if ( HaveAnim( Phase.End ) )
                {
                    // Only the phase is changed here, with no phase animation requested, so the
                    // cancel animation started above is the one that plays.
                    ChangePhase( appBossAction_Attack.Phase.End );
                }

                // 弾を消す
                if ( boss.projectile != null )
                {
                    // Any live projectile of the boss is forced dead so its shots do not outlast
                    // the cancelled attack.
                    boss.projectile.ForceDead();
                }
                
                // The flag also blocks the FireLoop movement branch in Update and sends later
                // frames to the wait-for-animation path above.
                m_DamageCanceled = true;
            }
        }
    }

    /// <summary>
    /// Accumulates healing received during this action so the cancel check can leave it out of the
    /// damage total; OnBegin resets the sum to zero.
    /// </summary>
    public void AddCurrentRecoverSum( float recoverValue )
    {
        m_CurrentRecoverSum += recoverValue;
    }

    /// <summary>
    /// 更新処理。
    /// </summary>
    public override void Update()
    {
        // The base update runs first, then the cancel check, so a cancel found this frame already
        // blocks the movement branch below.
        base.Update();

        CheckCancelChargeAttack();

        // The operation type set in OnBegin or UpdateTargetPosPlayer encodes the horizontal
        // direction; both the arrival test and the direction choice below read it.
        appObject.OperationType operationType = m_Owner.element.GetOperationType();

        // 評価防止のため、意図しないタイミングで戻すのを止める。
        if (m_DamageCanceled == false && phase == appBossAction_Attack.Phase.FireLoop)                 // フェイズとして射撃中なら。
        {
            // 壁に衝突したら終了。
            if (m_Owner.IsWallHitResult())
            {
                // 喰らい判定行動要求を出して終了
                if (m_Owner.RequestAction(appBossAction.Type.NUT) == true)
                {
                    // Returns only when the NUT request is accepted; if it is refused, the frame
                    // goes on with the normal stop and movement logic.
                    return;
                }
            }

            // Collects every stop reason so the end handling below runs at most once per frame.
            bool isStop = false;

            // 壁、床のチェックを行う設定なら処理する。
            if (m_StopCheckWallFloor)
            {
                // 床に衝突したら終了。
                if (m_Owner.IsFloorHitResult())
                {
                    // 喰らい判定行動要求を出して終了
                    if (m_Owner.RequestAction(appBossAction.Type.NUT) == true)
                    {
                        return;
                    }
                }

                // 時間内に目標位置へ到達できなかった場合は停止する。
                if (m_PhaseElapse >= m_MoveTimeLimit)
                {
                    // With wall and floor checking on, arrival at the destination is not tested.
                    // The move ends on floor contact or once m_PhaseElapse reaches
                    // m_MoveTimeLimit, which is 10 by default.
                    isStop = true;
                }
            }
            else
            {
                // 目標に到達したら終了。
                if (m_DstMoveDist != 0)
                {
                    // An X distance of zero skips the horizontal arrival test. MOVE_LEFT stops
                    // once x is at or left of the destination, and any other type stops once x is
                    // at or right of it, so overshooting still ends the move.
                    if (operationType == appObject.OperationType.MOVE_LEFT)
                    {
                        if (m_Owner.GetPos().x <= m_MoveDstPos.x)
                        {
                            isStop = true;
                        }
                    }
                    else
                    {
                        if (m_Owner.GetPos().x >= m_MoveDstPos.x)
                        {
                            isStop = true;
                        }
                    }
                }

                if (m_IsEnableMoveY)
                {
                    // The sign of the Y distance picks the comparison, and a Y distance of zero
                    // never stops the move. Example: start y 2 with distanceY 3 gives a
                    // destination y of 5, so the move stops once y >= 5.
                    if (m_DstMoveDistY > 0)
                    {
                        if (m_Owner.GetPos().y >= m_MoveDstPos.y)
                        {
                            isStop = true;
                        }
                    }
                    else if (m_DstMoveDistY < 0)
                    {
                        if (m_Owner.GetPos().y <= m_MoveDstPos.y)
                        {
                            isStop = true;
                        }
                    }
                }
            }

            // アニメ的に終了処理を入れる。
            if (isStop)
            {
                // With an End animation the phase switches to End and plays it; without one the
                // boss returns straight to neutral. Either way the frame returns before any speed
                // or facing is applied.
                if (HaveAnim(Phase.End) == true)
                {
                    ChangePhase(Phase.End);
                    PlayAnim(phase);
                }
                else
                {
                    // 終了。
                    boss.RequestActionNeutral();
                }

                return;
            }

            // Speed is applied again every FireLoop frame because the Y-enabled path in
            // UpdateSpeed sets a displacement for this frame only.
            UpdateSpeed(m_MoveSpdRate);

            // Operation types other than the four move and dash directions keep the left default.
            Vector3 dirc = Vector3.left;

            if (operationType == appObject.OperationType.MOVE_RIGHT ||
                operationType == appObject.OperationType.DASH_RIGHT)
            {
                dirc = Vector3.right;
            }
            else if (operationType == appObject.OperationType.MOVE_LEFT ||
                     operationType == appObject.OperationType.DASH_LEFT)
            {
                dirc = Vector3.left;
            }

            m_Owner.SetMoveDirc(dirc);

            // Y軸の移動もあり。
            if (m_IsEnableMoveY)
            {
                // 移動量を傾き角度に加える。
                Vector3 angleMoveDir = m_MoveDir;

                // 横反転の場合は向きも反転しておく。
                if (boss.BattleModeDispFlipHH)
                {
                    // When the boss display is flipped, both components are negated, which turns
                    // the vector fully around rather than mirroring only x.
                    angleMoveDir.x *= -1.0f;
                    angleMoveDir.y *= -1.0f;
                }

                // 角度持ってたらあきらめて戦闘シーン戻りの回転を加算しておく。
                if (boss.BattleModeAngleOffset != 0)
                {
                    // A non-zero angle offset is reset through SetBattleModeParam(0) before the
                    // tilted facing is applied.
                    boss.SetBattleModeParam(0);
                }

                // With Y movement, the display faces along the diagonal move vector instead of
                // plain left or right.
                m_Owner.SetDispDirc(angleMoveDir);
            }
            else
            {
                // 向きを求める。
                m_Owner.SetDispDirc(dirc);
            }
        }
        else if (phase == Phase.Ready || phase == Phase.ReadyLoop || phase == Phase.Fire)            // まだ始まってない系
        {
            // プレイヤーを対象にする処理。
            if (m_IsTargetPlayer)
            {
                // In the phases before FireLoop the destination keeps following the nearest
                // player; once FireLoop starts it is no longer updated.
                UpdateTargetPosPlayer();
            }
        }
        else
        {
            // 移動方向に合わせて表示向きを決める。
            if (operationType == appObject.OperationType.MOVE_RIGHT ||
                operationType == appObject.OperationType.DASH_RIGHT)
            {
                // Remaining phases such as Start and End only turn the display toward the
                // operation type.
                m_Owner.SetDispDircRight();
            }
            else if (operationType == appObject.OperationType.MOVE_LEFT ||
                     operationType == appObject.OperationType.DASH_LEFT)
            {
                m_Owner.SetDispDircLeft();
            }

            // 撃つまでは回転が地面にあわせてあるので戻す。
            // 表示向きに移動向きを合わせる初期実装で動作していなかったので動くようにしておく。
            m_Owner.SetMoveDirc( m_Owner.GetDispDirc() );
        }
    }

    /// <summary>
    ///  速度を変更。
    /// </summary>
    public virtual void UpdateSpeed( float speed )
    {
        // The argument multiplies the owner's move speed. Horizontal-only moves set a forward
        // speed and match the animation speed to the unscaled move speed. With Y movement a
        // displacement vector is built instead. Example: move speed 4, rate 1.5, direction (-0.6,
        // 0.8) and delta 0.02 give (-0.072, 0.096).
        float moveSpd = m_Owner.GetMoveSpeed() * speed;

        // 水平移動のみ。 
        if (m_IsEnableMoveY == false)
        {
            // アニメ速度も相対座標速度につられて変化しているのでそれを適用しておく。
            m_Owner.SetAnimSpeedFromMoveSpeed(m_Owner.GetMoveSpeed());
            m_Owner.SetFowardSpeed(moveSpd);
        }
        else
        {
            // 座標を計算して適用。
            Vector3 addVct = m_MoveDir * moveSpd;
            // Multiplying by sysTimerManager.DeltaTime makes the vector this frame's step, which
            // is why Update calls this on every FireLoop frame.
            addVct *= sysTimerManager.DeltaTime;

            m_Owner.SetMoveVct(addVct);
        }
    }

    /// <summary>
    /// アクションチェンジ可能チェック。遷移先に対して。
    /// </summary>
    public override bool IsActionChangeTo(appBossAction.Type actionType)
    {
        // Adds no rule of its own; the base result decides.
        if (base.IsActionChangeTo(actionType) == false)
        {
            return false;
        }

        return true;
    }


    /// <summary>
    /// アクションチェンジ可能チェック。遷移もとに対して。
    /// </summary>
    public override bool IsActionChangeFrom(appBossAction.Type actionType)
    {
        // Adds no rule of its own; the base result decides.
        if (base.IsActionChangeFrom(actionType) == false)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 挙動に入る前の処理。
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();

        // The start position anchors the relative destination, the player search distance and
        // GetMoveDistanceRate.
        m_MoveStartPos = m_Owner.GetPos();

        m_MoveDstPos = Vector3.zero;
        m_DstMoveDist = 1.0f;
        m_MoveSpdRate = 1.0f;
        m_IsEnableMoveY = false;
        m_IsDistToAbsPos = false;
        m_IsTargetPlayer = false;
        m_OffsetTargetPlayer = Vector3.zero;
        m_StopCheckWallFloor = false;
        m_MoveTimeLimit = 10.0f;
        m_DstMoveDistY = 0.0f;
        m_MoveDir = Vector3.left;
        m_IgnoreWallHit = false;
        m_DamageCanceled = false;
        m_CancelDamageAmount = 0;
        // Life is recorded here as the baseline for the damage-cancel check, and the recovery sum
        // starts at zero alongside it.
        m_ChargeStartHitpoint = boss.element.GetLife();
        m_CurrentRecoverSum = 0;
        m_CancelDamageAnimation = string.Empty;

        appBossActionWorkInfo param = GetWork() as appBossActionWorkInfo;

        if (param != null)
        {
            appBossActionWorkInfoParam.MoveAttackParam type = param.actParam as appBossActionWorkInfoParam.MoveAttackParam;

            if (type != null)
            {
                // Team count stays 1 when there is no team manager or it reports one team or
                // fewer. Only counts of 2 and 3 select a scaled rate; any other count keeps 1.0.
                int teamNum = 1;

                if(appTeamManager.instance != null && appTeamManager.instance.GetTeamNum() > 1)
                {
                    teamNum = appTeamManager.instance.GetTeamNum();
                }

                // 構えとか。
                if (type.loopParam != null)
                {
                    m_StartLoopTime = type.loopParam.startLoopTime;
                    m_ReadyLoopTime = type.loopParam.readyLoopTime;

                    var rate = 1.0f;

                    switch(teamNum)
                    {
                        case 2:
                            rate = type.cancelDamageRateTwo;
                            break;
                        case 3:
                            rate = type.cancelDamageRateThree;
                            break;
                    }

                    // Example: cancelDamageAmount 300 with three teams and cancelDamageRateThree
                    // 1.5 gives a threshold of 450. The cancel animation name is taken only when
                    // the threshold is positive.
                    m_CancelDamageAmount = type.cancelDamageAmount * rate;
                    if (m_CancelDamageAmount > 0)
                    {
                        m_CancelDamageAnimation = type.cancelDamageAnimation;
                    }

                    // ボスのカウントダウン算出を直接上書きしておく。
                    boss.OverwriteCountdown(m_Owner.animation.GetState().length + m_StartLoopTime + m_ReadyLoopTime, float.MaxValue, Color.red);

                    // 射撃期間無限。移動で終了させるので。
                    m_FireLoopTime = float.MaxValue;
                }

                // 移動のみ
                if (type.moveParam != null)
                {
                    // A positive distanceX means leftward travel, because the destination x is the
                    // start x minus this value.
                    m_DstMoveDist = type.moveParam.distanceX;
                    m_MoveSpdRate = type.moveParam.speed;
                    m_IsEnableMoveY = type.moveParam.isEnableMoveY;

                    // ここが筐体、専務PCで動いて開発機で動かないケースの完全対策ここ。 GetIgnoreGrv()
                    if (m_IsEnableMoveY && !boss.GetIgnoreGrv())
                    {
                        Debug.LogWarning("appBossAction_MoveAttack : Y移動を設定されているが、重力無視で無いので正常に動作しません。");
                        // Y movement is switched off with a warning unless the boss ignores
                        // gravity, and then the remaining Y settings are not read.
                        m_IsEnableMoveY = false;
                    }

                    // Y軸移動を行う場合。
                    if (m_IsEnableMoveY)
                    {
                        m_IsDistToAbsPos = type.moveParam.isDistToAbsPos;
                        m_IsTargetPlayer = type.moveParam.isTargetPlayer;
                        m_DstMoveDistY = type.moveParam.distanceY;
                        // X is negated to match the leftward convention. Example: distanceX 4 and
                        // distanceY 3 give (-4, 3), which normalizes to (-0.8, 0.6).
                        m_MoveDir.x = -m_DstMoveDist;
                        m_MoveDir.y = m_DstMoveDistY;
                        m_MoveDir.Normalize();

                        // プレイヤーを対象
                        if (m_IsTargetPlayer)
                        {
                            // The offset, the wall and floor check and the time limit are read
                            // only when targeting the player.
                            m_OffsetTargetPlayer = type.moveParam.offsetTargetPlayer;
                            m_StopCheckWallFloor = type.moveParam.stopCheckWallFloor;
                            m_MoveTimeLimit = type.moveParam.moveTimeLimit;
                        }
                    }
                }

                // インバリッド化しておく
                m_Owner.element.SetOperationType(appObject.OperationType.MOVE_LEFT);

                // 反転。
                if (m_DstMoveDist < 0)
                {
                    // The type is first set to MOVE_LEFT and becomes MOVE_RIGHT only for a
                    // negative X distance; an X distance of zero stays left.
                    m_Owner.element.SetOperationType(appObject.OperationType.MOVE_RIGHT);
                }

                m_IgnoreWallHit = type.ignoreWallHit;


                // 壁とのあたり判定無効
                if (m_IgnoreWallHit && !m_StopCheckWallFloor)
                {
                    // Wall collision is switched off only when wall hits are ignored and wall and
                    // floor checking is off. OnEnd tests the same two flags to switch it back on,
                    // so they must keep their values until then.
                    m_Owner.SetHitCheckWall(false);
                }
            }
        }

        // The destination is built from the start position even when no work info or
        // MoveAttackParam was found; then the default distance of 1 gives a point one unit to the
        // left.
        m_MoveDstPos = m_MoveStartPos;
        m_MoveDstPos.x -= m_DstMoveDist;

        // Y座標の移動値も足しておく
        if (m_IsEnableMoveY)
        {
            // The Y distance is added while X is subtracted, so a positive distanceY raises y
            // while a positive distanceX lowers x.
            m_MoveDstPos.y += m_DstMoveDistY;

            // 絶対座標指定の場合は移動方向を再計算。
            if (m_IsDistToAbsPos || m_IsTargetPlayer)
            {
                // Absolute and player-targeted modes need the current stage area; if the stage
                // setting or the area is missing, the relative destination above is kept.
                var stage = appTeamManager.localTeam.stageSetting;
                if (stage != null)
                {
                    var area = stage.GetCurrentArea();

                    if (area != null)
                    {
                        // 絶対座標基準で利用。
                        if (m_IsDistToAbsPos)
                        {
                            // In absolute mode the destination is area.offset plus area.start plus
                            // both distances, here both added. The direction is then rebuilt from
                            // the start position toward it.
                            m_MoveDstPos = area.offset + area.start;
                            m_MoveDstPos.x += m_DstMoveDist;
                            m_MoveDstPos.y += m_DstMoveDistY;

                            m_MoveDir = m_MoveDstPos - m_MoveStartPos;
                            m_MoveDir.Normalize();
                        }
                        else if (m_IsTargetPlayer)
                        {
                            // プレイヤーを対象
                            UpdateTargetPosPlayer();
                        }

                        // インバリッド化しておく
                        m_Owner.element.SetOperationType(appObject.OperationType.MOVE_LEFT);

                        // 反転。
                        if (m_MoveDir.x >= 0)
                        {
                            // The operation type follows the sign of the new direction, and purely
                            // vertical motion counts as right.
                            m_Owner.element.SetOperationType(appObject.OperationType.MOVE_RIGHT);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 挙動から抜けた後の処理。
    /// </summary>
    public override void OnEnd()
    {
        // Restores MOVE_LEFT and left facing however the action ended.
        base.OnEnd();

        m_Owner.element.SetOperationType(appObject.OperationType.MOVE_LEFT);
        m_Owner.SetDispDircLeft();

        // 戻しておく。
        if (m_IgnoreWallHit && !m_StopCheckWallFloor)
        {
            m_Owner.SetHitCheckWall(true);
        }
    }

    /// <summary>
    /// プレイヤーを対象にして標的位置更新。
    /// </summary>
    protected void UpdateTargetPosPlayer()
    {
        // Picks, among the local player's members, the one whose ground position is nearest the
        // start position, not the boss's current position. Members with no object are skipped.
        if (m_IsTargetPlayer)
        {
            float minDist = float.MaxValue;
            int pcount = appTeamManager.localPlayer.GetMemberCount();

            for (int i = 0; i < pcount; i++)
            {
                var mem = appTeamManager.localPlayer.GetMember(i);

                if (mem != null)
                {
                    appObject obj = mem.GetObject();

                    if (obj != null)
                    {
                        Vector3 groundPos = obj.GetGroundDownPos();
                        float dist = Vector3.Distance(m_MoveStartPos, groundPos);

                        if (dist < minDist)
                        {
                            minDist = dist;
                            m_MoveDstPos = groundPos;
                        }
                    }
                }
            }

            // オフセット角族.
            m_MoveDstPos += m_OffsetTargetPlayer;

            // z is pinned to the start depth so the direction and the distances stay in the X/Y
            // plane.
            m_MoveDstPos.z = m_MoveStartPos.z;

            // 方方向の再計算。
            m_MoveDir = m_MoveDstPos - m_MoveStartPos;
            // Distances are stored before normalizing and are destination minus start, so here the
            // X sign is the reverse of the OnBegin distanceX convention; the arrival test only
            // uses whether it is non-zero. Example: start (10,0), player (4,2) and offset (0,1)
            // give distances (-6, 3) and a direction of about (-0.89, 0.45).
            m_DstMoveDist = m_MoveDir.x;
            m_DstMoveDistY = m_MoveDir.y;
            m_MoveDir.Normalize();

            // インバリッド化しておく
            m_Owner.element.SetOperationType(appObject.OperationType.MOVE_LEFT);

            // 反転。
            if (m_MoveDir.x >= 0)
            {
                // The type is worked out again on every call, so it flips if the nearest player
                // crosses to the other side of the start position.
                m_Owner.element.SetOperationType(appObject.OperationType.MOVE_RIGHT);
            }
        }
    }
}
