/*
 * Base enemy character that turns gambit commands into an Ai mode, then turns that mode into an
 * operation type on its element or an action request such as a charge attack. Operation types
 * include stop, move, dash, attack and back step. OnGambitEvent calls SetAi, which stores the mode
 * and resets the m_AiProc step counter only when the mode really changes. UpdateAi then dispatches
 * each tick to one _Ai method per mode, and the wander modes keep their progress between ticks in
 * the shared m_Ai* fields, stepping through states 0, 10, 100 and 200. Update also hides non-boss
 * enemies off the default layer while a boss element is current, and CheckHitWall can replace wall
 * collision with clamping to the area bounds.
 */
using UnityEngine;
using System.Collections;

/*************************************************************/

/**
 * 敵キャラの基底.
 */
[AddComponentMenu("Scripts/Objects/Chara/appCharaEnemy")]
public class appCharaEnemy : appChara {
    /**
     * AI.
     */
    public enum Ai {
        /// <summary>
        /// NONE has no branch in UpdateAi, so no operation is set while it is active; UpdateAi
        /// itself forces NONE when the element is inactive, hidden or asleep.
        /// </summary>
        NONE = 0,		// AI無し.
        ATTACK,			// 攻撃.
        STOPATTACK,		// 攻撃停止.
        CHARGEATTACK,	// チャージ攻撃.
        APPROACH,		// 接近.
        MOVE_RIGHT, 	// 右へ移動して停止.
        MOVE_LEFT,  	// 左へ移動して停止.
        ESCAPE, 		// 右へ逃げる.
        ESCAPE_DASH,	// 右へ逃げる ダッシュ .
        LOSTESCAPE, 	// 逃げて消滅.
        NUT_STOP,		// 立ち止まる.
        NUT_MOVE_LR,	// 左右へ移動.
        NUT_MOVE_RANGE_LR,	// 開始位置から範囲内 左右へ移動.
		BACKSTEP,		// バックステップ.
    };

	/**
	 * AI.
	 */
    protected Ai m_Ai = Ai.NONE;

	/**
	 * AI制御用内部.
	 */
    protected int m_AiProc;

	/**
	 * AI制御用内部.
	 */
    protected float m_AiTime;

	/**
	 * AI制御用内部.
	 */
    protected float m_AiTimeNext;

	/**
	 * AI制御用内部.
	 */
    protected Vector3 m_AiPos = Vector3.zero;

	/**
	 * AI制御用内部.
	 */
    protected Vector3 m_AiTargetPos = Vector3.zero;

	/**
	 * AI制御用内部.
	 */
    protected bool m_AiTargetRight;

	/// <summary>
	/// True only when the local team's stage setting reports a current boss element and this enemy
	/// is not on the default layer; with no boss element it is false on every layer.
	/// </summary>
	private bool isInBossStageBackGround {
		get {
			bool _isInBossStageBackGround = false;

			if (appTeamManager.localTeam.stageSetting.GetBossElementCurrent() != null) {
				_isInBossStageBackGround = (!IsDefaultLayer());
			}
			return _isInBossStageBackGround;
		}
	}

	/**
	 * 文字取得.
	 */
    public override string ToString() {
        // For example, an id of 12 gives "enemy_12".
        return "enemy_" + GetId();
    }

	/**
	 * このインスタンスに含まれている全ての初期化
	 */
	protected override void Awake() {
        base.Awake();
    }

	/**
	 * 追加初期化.
	 */
    public override void InitializeMulti() {
	}

	/**
	 * 解放.
	 */
    public override void Release()
    {
        base.Release();
    }

	/**
	 * 更新.
	 */
    protected override void Update()
    {
        // Skips everything, including the base update, until initialization is done and while
        // paused.
        if (!isInitialized || isPaused)
        {
            return;
        }

        base.Update();

		// Only alive, non-boss enemies off the default layer are touched; since the default layer
		// is already excluded here, they are hidden while a boss element is current and shown
		// otherwise.
		if (!IsDefaultLayer() && m_Element.isAlive && !isBoss) {
			//Stack-オブジェクト配置調整.
			SetDisp(!isInBossStageBackGround);
		}
        return;
    }

	/**
	 * アタッチ Rigidbody 同期処理.
	 */
    protected override void LateUpdateTransform()
    {
        base.LateUpdateTransform();
    }

	/**
	 * 基礎攻撃力取得.
	 */
    public override float GetAtk()
    {
        return base.GetAtk();
    }

	/**
	 * ギミック基礎攻撃力取得.
	 */
    public override float GetAtkGimmick()
    {
        return base.GetAtkGimmick();
    }

	/**
	 * ライフ設定.
	 */
    public override void SetLife(float life, bool force)
    {
        base.SetLife(life, force);
        return;
    }

	/**
	 * 壁当たり取得.
	 */
    public override sysHitObject CheckHitWall(ref Vector3 intersection, Vector3 pos, float vctX, float radius)
    {
        // With the wall-hit-disable option, real wall collision is replaced by clamping to the
        // area's x bounds shifted by the layer offset, and null is returned in every such case so
        // the caller sees no wall object.
        if (m_ElementBase.IsOption(appObjectElement.OPTION_WALLHIT_DISABLE))
        {
            appStageSetting.AreaInfo area = m_ElementBase.GetAreaInfo();
            if (area != null)
            {
                float layerPosX = GetObjectLayerOffset().x;

                // Example: area from x 0 to 10 with layer offset 2 gives l = 2 and r = 12; pos.x 3
                // with vctX -0.8 and radius 0.5 reaches 1.7, below l, so intersection.x becomes
                // 2.5.
                float l = area.GetStartPoint().x + layerPosX;
                float r = area.GetEndPoint().x + layerPosX;

                if (l > pos.x + vctX - radius)
                {
                    // Only x is written in the two clamp branches; intersection.y and z keep
                    // whatever the caller passed in.
                    intersection.x = l + radius;
                    return null;
                }

                if (r < pos.x + vctX + radius)
                {
                    intersection.x = r - radius;
                    return null;
                }
            }

            // Inside the bounds, or with no area info, the whole step is taken with nothing in the
            // way.
            intersection.x = pos.x + vctX;
            intersection.y = pos.y;
            intersection.z = pos.z;
            return null;
        }

        return base.CheckHitWall(ref intersection, pos, vctX, radius);
    }

	/**
	 * アクション登録.
	 */
    protected override void SetupAction()
    {
        base.SetupAction();

        // Charge attack and back step are added on top of the base actions, so
        // RequestAction(CHARGEATTACK) has an action to run.
        if (m_Action != null)
        {
            m_Action.Add(new appCharaAction_ChargeAttack(this));
            m_Action.Add(new appCharaAction_BackStep(this));
        }
    }

	/**
	 * 操作状態か.
	 */
    public override bool IsOperationUpdate()
    {
        // Enemies report operation updates unconditionally.
        return true;
    }

	/**
	 * 死亡したとき.
	 */
    protected override void OnDead()
    {
        base.OnDead();

        // The kill is logged before the life gauge and attack count UI are released.
        sysMonoSingleton<sysSecurityLog>.instance.AddEnemyKillNum(this);

        ReleaseUiLifeGauge();
        ReleaseUiAttackCount();
        return;
    }

	/**
	 * ダメージダウン発生時イベント.
	 */
    public override void OnDamageLifeDown(appObject.DamageMessageRegister msgReg, float damage)
    {
        base.OnDamageLifeDown(msgReg, damage);
        return;
    }

	/**
	 * ステート.最後の設定.
	 */
    protected override void StateSetup_End(sysStateMachine state)
    {
        base.StateSetup_End(state);

        // Fires the appear condition for gambits once state setup ends, which can issue commands
        // through OnGambitEvent right away.
        m_ElementBase.OnGambitEvent(appGambitCondition.Type.OBJECT_APPEAR);

        // Bosses and elements with the create-effect-disable option skip both the spawn effect and
        // SelectOn.
        if (!isBoss && !element.IsOption(appObjectElement.OPTION_DISABLE_CREATE_EFF))
        {
            CreateEffect_Ganerate();

            SelectOn(true);
        }
        return;
    }

	/**
	 * AI種別を変更.
	 */
    public void SetAi(Ai ai)
    {
        // Resetting m_AiProc only on an actual change lets a repeated command keep a running
        // wander cycle instead of restarting it at step 0.
        if (m_Ai != ai)
        {
            m_Ai = ai;
            m_AiProc = 0;
        }
    }

	/**
	 * ギミックイベント通知.
	 */
    public override void OnGambitEvent(appGambitCommand.Type gambitType)
    {
        base.OnGambitEvent(gambitType);

        switch (gambitType)
        {
            case appGambitCommand.Type.ATTACK_1:
                // ATTACK_1 becomes a charge attack when the owner defines a "defcharge" attack
                // parameter; otherwise it is a plain attack with whatever attack id is current.
                if (GetAttackParam("defcharge") != null)
                {
                    m_Element.SetAttackId("defcharge");
                    SetAi(Ai.CHARGEATTACK);
                } else
                {
                    SetAi(Ai.ATTACK);
                }
                break;

            case appGambitCommand.Type.ATTACK_2:
                SetAi(Ai.ATTACK);
                break;

            case appGambitCommand.Type.ATTACK_3:
                SetAi(Ai.ATTACK);
                break;

            case appGambitCommand.Type.STOPATTACK_1:
                SetAi(Ai.STOPATTACK);
                break;

            case appGambitCommand.Type.APPROACH:
                SetAi(Ai.APPROACH);
                break;

            case appGambitCommand.Type.MOVE_RIGHT:
                SetAi(Ai.MOVE_RIGHT);
                break;

			case appGambitCommand.Type.BACKSTEP:
				SetAi (Ai.BACKSTEP);
				break;

            case appGambitCommand.Type.MOVE_LEFT:
                SetAi(Ai.MOVE_LEFT);
                break;

            case appGambitCommand.Type.ESCAPE:
                SetAi(Ai.ESCAPE);
                break;

            case appGambitCommand.Type.ESCAPE_DASH:
                SetAi(Ai.ESCAPE_DASH);
                break;

            case appGambitCommand.Type.LOSTESCAPE:
                SetAi(Ai.LOSTESCAPE);
                break;

            case appGambitCommand.Type.NUT_STOP:
                SetAi(Ai.NUT_STOP);
                break;

            case appGambitCommand.Type.NUT_MOVE_LR:
                SetAi(Ai.NUT_MOVE_LR);
                break;

            case appGambitCommand.Type.NUT_MOVE_RANGE_LR:
                SetAi(Ai.NUT_MOVE_RANGE_LR);
                break;

            case appGambitCommand.Type.ACTION_1:
                // The ACTION_n commands set the attack id first so that the ATTACK mode fires that
                // specific attack; ACTION_6 instead selects "charge" for the charge attack mode.
                m_Element.SetAttackId("action01");
                SetAi(Ai.ATTACK);
                break;

            case appGambitCommand.Type.ACTION_2:
                m_Element.SetAttackId("action02");
                SetAi(Ai.ATTACK);
                break;

            case appGambitCommand.Type.ACTION_3:
                m_Element.SetAttackId("action03");
                SetAi(Ai.ATTACK);
                break;

            case appGambitCommand.Type.ACTION_4:
                m_Element.SetAttackId("action04");
                SetAi(Ai.ATTACK);
                break;

            case appGambitCommand.Type.ACTION_5:
                m_Element.SetAttackId("action05");
                SetAi(Ai.ATTACK);
                break;

            case appGambitCommand.Type.ACTION_6:
                m_Element.SetAttackId("charge");
                SetAi(Ai.CHARGEATTACK);
                break;
        }
    }

    /**
	 * AI制御.
	 */
    protected override void UpdateAi()
    {
        // Inactive, hidden or sleeping enemies are parked with mode NONE and STOP. m_Ai is written
        // directly rather than through SetAi, so m_AiProc is left as is; a later SetAi to any
        // other mode still resets it because NONE differs.
        if (!m_Element.IsActive() ||
            !isEnableDisp ||
            m_Element.IsOption(appObjectElement.OPTION_SLEEP))
        {
            m_Ai = Ai.NONE;
            m_Element.SetOperationType(appObject.OperationType.STOP);
            return;
        }

        switch (m_Ai)
        {
            case Ai.ATTACK:
                _AiAttack();
                break;

            case Ai.STOPATTACK:
                _AiStopAttack();
                break;

            case Ai.CHARGEATTACK:
                _AiChargeAttack();
                break;

            case Ai.APPROACH:
                _AiApproach();
                break;

            case Ai.MOVE_RIGHT:
                _AiMoveRight();
                break;

			case Ai.BACKSTEP:
				_AiBackStep();
				break;

            case Ai.MOVE_LEFT:
                _AiMoveLeft();
                break;

            case Ai.ESCAPE:
                _AiEscape();
                break;

            // ESCAPE_DASH shares the escape routine, which reads m_Ai to choose dashing over
            // walking.
            case Ai.ESCAPE_DASH:
                _AiEscape();
                break;

            case Ai.LOSTESCAPE:
                _AiLostEscape();
                break;

            case Ai.NUT_STOP:
                _AiNutStop();
                break;

            case Ai.NUT_MOVE_LR:
                _AiNutMoveLR();
                break;

            case Ai.NUT_MOVE_RANGE_LR:
                // The range of 4 gives wander targets up to 2 units either side of the start
                // position.
                _AiNutMoveRangeLR(4.0f);
                break;
        }

        return;
    }

	/**
	 * AI 攻撃.
	 */
    protected virtual void _AiAttack()
    {
        // The ATTACK_1 operation is issued every tick while in this mode; the attack id set by
        // OnGambitEvent decides which attack it is.
        m_Element.SetOperationType(appObject.OperationType.ATTACK_1);
    }

	/**
	 * AI 動かずに攻撃.
	 */
    protected virtual void _AiStopAttack()
    {
        // 動かずに攻撃
        if (IsAttackTarget())
        {
            // When a target is in front but there is no hit result in the facing direction, the
            // enemy turns around before attacking.
            if (m_AttackHit.GetResult(GetPos(), IsDispDircRight()) == null)
            {
                ReverseDispDirc();
            }
        } else
        {
            // Without a target, the filter keeps only alive, damage-hittable characters of the
            // opposite side, and the enemy turns toward the one returned; at equal x it keeps its
            // facing. It attacks in place either way.
            appObject obj = appObjectUtil.GetObjectNear(GetObjectLayer().GetCharaList(GetReverseSide()), GetPos(), (appObject p) =>
            {
                return (p.IsAlive() && (p.IsDamageHitEnable()));
            });
            if (obj != null)
            {
                float valX = obj.GetPos().x - GetPos().x;
                if (valX < 0.0f)
                {
                    SetDispDircLeft();
                } else if (valX > 0.0f)
                {
                    SetDispDircRight();
                }
            }
        }

        m_Element.SetOperationType(appObject.OperationType.ATTACK_1);
    }

	/**
	 * AI チャージ攻撃.
	 */
    protected virtual void _AiChargeAttack()
    {
        // Walking enemies close the distance before charging; all others turn toward the opponent
        // and request the charge every tick.
        if (m_Element.GetMoveType() == appObject.MoveType.WALKABLE)
        {
            // 歩行系の移動.
            if (IsAttackTarget())
            {
                // 正面に相手がいる場合.
                if (m_AttackHit.GetResult(GetPos(), IsDispDircRight()) == null)
                {
                    ReverseDispDirc();
                }

                // 攻撃.
                RequestAction(appCharaAction.Type.CHARGEATTACK);
            } else
            {
                appObject obj = appObjectUtil.GetObjectNear(GetObjectLayer().GetCharaList(GetReverseSide()), GetPos(), (appObject p) =>
                {
                    return (p.IsAlive() && (p.IsDamageHitEnable()));
                });
                if (obj != null)
                {
                    float valX = obj.GetPos().x - GetPos().x;
                    // Example: opponent at x 6.2 and enemy at 5 give valX 1.2, under 1.5, so it
                    // faces right and charges; an opponent at x 8 gives MOVE_RIGHT instead. With
                    // no opponent found, no operation is set this tick.
                    if (Mathf.Abs(valX) < 1.5f)
                    {
                        // 近づいて攻撃.
                        if (valX > 0.0f)
                        {
                            SetDispDircRight();
                        } else
                        {
                            SetDispDircLeft();
                        }

                        RequestAction(appCharaAction.Type.CHARGEATTACK);
                    } else if (valX > 0.0f)
                    {
                        // 右に移動.
                        m_Element.SetOperationType(appObject.OperationType.MOVE_RIGHT);
                    } else if (valX < 0.0f)
                    {
                        // 左に移動.
                        m_Element.SetOperationType(appObject.OperationType.MOVE_LEFT);
                    }
                }
            }
        } else
        {
            //待機系の移動.
            if (IsAttackTarget())
            {
                if (m_AttackHit.GetResult(GetPos(), IsDispDircRight()) == null)
                {
                    ReverseDispDirc();
                }
            } else
            {
                appObject obj = appObjectUtil.GetObjectNear(GetObjectLayer().GetCharaList(GetReverseSide()), GetPos(), (appObject p) =>
                {
                    return (p.IsAlive() && (p.IsDamageHitEnable()));
                });
                if (obj != null)
                {
                    float valX = obj.GetPos().x - GetPos().x;
                    if (valX < 0.0f)
                    {
                        SetDispDircLeft();
                    } else if (valX > 0.0f)
                    {
                        SetDispDircRight();
                    }
                }
            }

            RequestAction(appCharaAction.Type.CHARGEATTACK);
        }
    }

	/**
	 * AI 接近.
	 */
    protected virtual void _AiApproach()
    {
        // Steers toward the chosen opponent on x only; at equal x, or with no opponent, the
        // operation type is left unchanged.
        appObject obj = appObjectUtil.GetObjectNear(GetObjectLayer().GetCharaList(GetReverseSide()), GetPos(), (appObject p) =>
        {
            return (p.IsAlive() && (p.IsDamageHitEnable()));
        });
        if (obj != null)
        {
            float valX = obj.GetPos().x - GetPos().x;
            if (valX > 0.0f)
            {
                // 右に移動.
                m_Element.SetOperationType(appObject.OperationType.MOVE_RIGHT);
            } else if (valX < 0.0f)
            {
                // 左に移動.
                m_Element.SetOperationType(appObject.OperationType.MOVE_LEFT);
            }
        }
    }

	/**
	 * AI 右に移動.
	 */
    protected virtual void _AiMoveRight()
    {
        // Issued every tick until another mode is set; the mode itself never ends.
        m_Element.SetOperationType(appObject.OperationType.MOVE_RIGHT);
    }

	/**
	 * AI バックステップ.
	 */
	protected virtual void _AiBackStep(){
		m_Element.SetOperationType(appObject.OperationType.BACKSTEP);
	}

	/**
	 * AI 左に移動.
	 */
	protected virtual void _AiMoveLeft()
    {
        m_Element.SetOperationType(appObject.OperationType.MOVE_LEFT);
    }

	/**
	 * AI 逃げる.
	 */
    protected virtual void _AiEscape()
    {
        // リーダーの右へ逃げる.
        appObjectElement obj = GetTeam().GetPlayerLeader().GetObjectMostRight();
        // Steering is measured against the player leader's right-most object: an enemy right of it
        // (valX < 0) moves right and one left of it moves left, so it always moves away from that
        // object, and at equal x nothing is set.
        if (obj != null)
        {
            float valX = obj.GetPos().x - GetPos().x;
            if (valX < 0.0f)
            {
                // 右に移動.
                if (m_Ai == Ai.ESCAPE_DASH)
                {
                    m_Element.SetOperationType(appObject.OperationType.DASH_RIGHT);
                } else
                {
                    m_Element.SetOperationType(appObject.OperationType.MOVE_RIGHT);
                }
            } else if (valX > 0.0f)
            {
                // 左に移動.
                if (m_Ai == Ai.ESCAPE_DASH)
                {
                    m_Element.SetOperationType(appObject.OperationType.DASH_LEFT);
                } else
                {
                    m_Element.SetOperationType(appObject.OperationType.MOVE_LEFT);
                }
            }
        }
    }

	/**
	 * AI 逃げて消滅.
	 */
    protected virtual void _AiLostEscape()
    {
        // リーダーの右へ逃げる.
        appObjectElement obj = GetTeam().GetPlayerLeader().GetObjectMostRight();
        if (obj != null)
        {
            // Same steering as _AiEscape, without the dash choice.
            float valX = obj.GetPos().x - GetPos().x;
            if (valX < 0.0f)
            {
                // 右に移動.
                m_Element.SetOperationType(appObject.OperationType.MOVE_RIGHT);
            } else if (valX > 0.0f)
            {
                // 左に移動.
                m_Element.SetOperationType(appObject.OperationType.MOVE_LEFT);
            }

            // 逃げて消滅.
            if (IsWallHitResult())
            {
                // The element is destroyed once a wall hit is registered while fleeing; with no
                // leader object the enemy neither moves nor is destroyed.
                m_Element.Destroy();
            }
        }
    }

	/**
	 * AI 停止.
	 */
    protected virtual void _AiNutStop()
    {
        // Walking enemies face the opponent and stop; with no opponent the operation type is not
        // changed this tick. Non-walking ones just stop.
        if (m_Element.GetMoveType() == appObject.MoveType.WALKABLE)
        {
            // 待機状態.
            appObject obj = appObjectUtil.GetObjectNear(GetObjectLayer().GetCharaList(GetReverseSide()), GetPos(), (appObject p) =>
            {
                return (p.IsAlive() && (p.IsDamageHitEnable()));
            });
            if (obj != null)
            {
                float valX = obj.GetPos().x - GetPos().x;
                if (valX > 0.0f)
                {
                    SetDispDircRight();
                } else
                {
                    // A valX of exactly 0 faces left.
                    SetDispDircLeft();
                }
                m_Element.SetOperationType(appObject.OperationType.STOP);
            }
        } else
        {
            m_Element.SetOperationType(appObject.OperationType.STOP);
        }
    }

	/**
	 * AI 左右に移動.
	 */
    protected virtual void _AiNutMoveLR()
    {
        // Wander cycle along the floor line under the enemy: step 0 moves on to 10, 10 picks a
        // random target and delay, 100 waits while standing in the NUT action, and 200 walks until
        // the target is passed or a wall is hit, then returns to 10.
        if (m_Element.GetMoveType() == appObject.MoveType.WALKABLE)
        {
            // 待機状態.

            // 床接触判定.
            if (!IsFloorHitResult())
            {
                // Off the floor, or with no floor line, it stops without advancing m_AiProc, so
                // the cycle resumes where it was once grounded again.
                m_Element.SetOperationType(appObject.OperationType.STOP);
                return;
            }
            sysHitObject.GeoLine floorLine = GetFloorHitResultLine();
            if (floorLine == null)
            {
                m_Element.SetOperationType(appObject.OperationType.STOP);
                return;
            }

            switch (m_AiProc)
            {
                case 0:
                    m_AiProc = 10;
                    break;

                case 10:
                    // 移動.
                    m_AiTime = 0f;
                    m_AiTimeNext = Random.Range(2f, 6f);
                    // 移動先座標.決定.
                    Vector3 lenPos = floorLine.end - floorLine.start;
                    // The target lies 0.25 inside each end of the floor line on x, with y and z
                    // from the line start; for example, start x 1 and end x 5 give lenPos.x 4 and
                    // a target x between 1.25 and 4.75.
                    m_AiTargetPos = floorLine.start + new Vector3(Random.Range(0.25f, lenPos.x - 0.25f), 0f, 0f);
                    m_AiProc = 100;
                    break;

                case 100:
                    // 一定時間経過まで待つ.
                    m_Element.SetOperationType(appObject.OperationType.STOP);
                    // The timer only advances while the current action is NUT, so time spent in
                    // attacks or other actions does not count toward the 2 to 6 delay.
                    if (GetActionType() == (int)appCharaAction.Type.NUT)
                    {
                        // Nut状態中のみ計測開始.
                        m_AiTime += sysTimerManager.DeltaTime;
                        if (m_AiTime > m_AiTimeNext)
                        {
                            // Direction is fixed when the wait ends so that step 200 can detect
                            // overshoot by valX changing sign.
                            m_AiTargetRight = (m_AiTargetPos.x > GetPos().x ? true : false);
                            m_AiProc = 200;
                        }
                    }

                    break;

                case 200:
                    // 移動先へ.
                    float valX = m_AiTargetPos.x - GetPos().x;
                    // STOP is the default for this tick and is overwritten by a move only while
                    // the target is still ahead.
                    m_Element.SetOperationType(appObject.OperationType.STOP);
                    // 壁接触でリセット
                    if (IsWallHitResult())
                    {
                        // A wall hit picks a new target on the next tick instead of pushing into
                        // the wall.
                        m_AiProc = 10;
                    } else
                    {
                        if (m_AiTargetRight)
                        {
                            // 行き過ぎたらリセット
                            if (valX < 0.0f)
                            {
                                // Example: target x 4 while moving right, now at x 4.1, gives valX
                                // -0.1, so the cycle goes back to step 10.
                                m_AiProc = 10;
                            } else
                            {
                                m_Element.SetOperationType(appObject.OperationType.MOVE_RIGHT);
                            }
                        } else
                        {
                            // 行き過ぎたらリセット
                            if (valX > 0.0f)
                            {
                                m_AiProc = 10;
                            } else
                            {
                                m_Element.SetOperationType(appObject.OperationType.MOVE_LEFT);
                            }
                        }
                    }

                    break;
            }
        } else
        {
            m_Element.SetOperationType(appObject.OperationType.STOP);
        }
    }

	/**
	 * AI 開始位置から範囲内 左右に移動.
	 */
    protected virtual void _AiNutMoveRangeLR(float range)
    {
        // Same four-step cycle as _AiNutMoveLR, but targets are taken around the position saved at
        // step 0 rather than along the floor line, and the floor check applies only in ground
        // mode.
        if (m_Element.GetMoveType() == appObject.MoveType.WALKABLE)
        {
            // 待機状態.

            if (isGroundMode && !IsFloorHitResult())
            {
                m_Element.SetOperationType(appObject.OperationType.STOP);
                return;
            }

            switch (m_AiProc)
            {
                case 0:
                    // m_AiPos is captured only at step 0, which only a mode change through SetAi
                    // re-enters, so the wander centre does not drift as the enemy moves.
                    m_AiPos = GetPos();
                    m_AiProc = 10;
                    break;

                case 10:
                    // 移動.
                    m_AiTime = 0f;
                    m_AiTimeNext = Random.Range(2f, 6f);
                    // 移動先座標.決定.
                    m_AiTargetPos = m_AiPos + new Vector3(Random.Range(-range * 0.5f, range * 0.5f), 0f, 0f);
                    m_AiProc = 100;
                    break;

                case 100:
                    // 一定時間経過まで待つ.
                    m_Element.SetOperationType(appObject.OperationType.STOP);
                    if (GetActionType() == (int)appCharaAction.Type.NUT)
                    {
                        // Nut状態中のみ計測開始.
                        m_AiTime += sysTimerManager.DeltaTime;
                        if (m_AiTime > m_AiTimeNext)
                        {
                            m_AiTargetRight = (m_AiTargetPos.x > GetPos().x ? true : false);
                            m_AiProc = 200;
                        }
                    }
                    break;

                case 200:
                    // 移動先へ.
                    float valX = m_AiTargetPos.x - GetPos().x;
                    m_Element.SetOperationType(appObject.OperationType.STOP);
                    // 壁接触でリセット
                    if (IsWallHitResult())
                    {
                        m_AiProc = 10;
                    } else
                    {
                        if (m_AiTargetRight)
                        {
                            // 行き過ぎたらリセット
                            if (valX < 0.0f)
                            {
                                m_AiProc = 10;
                            } else
                            {
                                m_Element.SetOperationType(appObject.OperationType.MOVE_RIGHT);
                            }
                        } else
                        {
                            // 行き過ぎたらリセット
                            if (valX > 0.0f)
                            {
                                m_AiProc = 10;
                            } else
                            {
                                m_Element.SetOperationType(appObject.OperationType.MOVE_LEFT);
                            }
                        }
                    }

                    break;
            }
        } else
        {
            m_Element.SetOperationType(appObject.OperationType.STOP);
        }
    }
}
