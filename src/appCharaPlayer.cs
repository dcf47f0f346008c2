/*
 * A player-side character built on the shared character base. Each late update, while alive and
 * not computer-controlled, it sends its position to the other participants, and it runs a cheat
 * scan at random intervals. While a guard condition is active its attack power goes up, and damage
 * it takes while guarding goes down, with team guard buffs cutting it further. When auto battle is
 * on, UpdateAi runs AutoAi. AutoAi picks one operation type, either copied from the team or worked
 * out from the nearest enemy, and stores it on the element. Team lookups through GetPlayer can
 * return null, and most paths check for that.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Objects/Chara/appCharaPlayer")]

public class appCharaPlayer : appChara {
    //------------------------------------------------------------------------------
    /// <summary>
    /// 操作モード
    /// </summary>
    public enum AutoMode {
        MANUAL,         //マニュアル
        ADVANCE,        //前進
        AI,             //AI
    }
    //------------------------------------------------------------------------------
    AutoMode m_AutoBattle = new AutoMode();

    //次のエリアへいく
    protected int m_MoveNextArea = -1;

    //座標送信
    Vector3 m_PosPrev = Vector3.zero;   //同期用の座標
    /// <summary>
    /// Real time of the last position send. It is also refreshed on every frame the character has
    /// barely moved, so the 0.25 s wait in LateUpdateImpl counts from when movement starts.
    /// </summary>
    float m_SendTime = 0f;
    //チートスキャン
    float m_CheatScanTime = 0f;

    //--------------------------------------------------

    public override string ToString() {
        return "player_" + GetId();
    }

    //--------------------------------------------------

    protected override void Awake() {
        base.Awake();
    }

    public override void InitializeMulti() {
    }

    public override void Release() {
        base.Release();
    }

    protected override void Update() {
        // Skips the whole base update before initialization and while paused.
        if(isInitialized == false || isPaused == true) {
            return;
        }
        base.Update();
    }

    protected override void LateUpdateImpl() {
        // Position sync runs only for a living character that is not computer-controlled. The
        // distance is measured from the last sent position, not from the last frame.
        if(IsAlive() && !(IsCom())) {
            Vector3 dist = m_PosPrev - m_Element.GetPos();
            float distance = dist.magnitude;

            // Example: a drift of 0.05 sends nothing and restarts the timer. A move of 0.5 sends
            // only once 0.25 s have passed since m_SendTime. A move of 1.5 sends on that same
            // frame.
            if(distance > 0.1f) {
                //遠い場合は対象座標にすぐ移動
                float sendClearTime = distance > 1f ? 0f : 0.25f;

                // A clear time of 0 always passes here, so a large jump is sent on every frame it
                // is seen.
                if(Time.realtimeSinceStartup >= m_SendTime + sendClearTime || sendClearTime == 0f) {
                    m_SendTime = Time.realtimeSinceStartup;
                    // m_PosPrev changes only when a send happens, so small moves build up until
                    // they cross the 0.1 threshold.
                    m_PosPrev = m_Element.GetPos();
                    appBattleEvent.instance.ObjectMove(
                        appBattleEvent.ReceiverGroup.OTHERS, m_ElementBase, GetBaseObjectLayerPos());
                }
            } else {
                m_SendTime = Time.realtimeSinceStartup;
            }
        }

        //チートスキャン
        if(Time.realtimeSinceStartup >= m_CheatScanTime) {
            // Each scan schedules the next one 3 to 5 seconds later.
            m_CheatScanTime = Time.realtimeSinceStartup + Random.Range(3f, 5f);
            m_Element.param.CheatScan();
        }
    }

    public override void SetupDrawDepth() {
        // Maps the team depth index 0 to 3 to the PLAYER_1 to PLAYER_4 render depths. With any
        // other index, or with no team, m_DrawDepth keeps its previous value.
        appTeamPlayer team = GetPlayer();
        if(team != null) {
            int depthIdx = team.GetDepthIndex(m_Element);
            if(depthIdx == 0) {
                m_DrawDepth = appCommonParam.GetDepth(appCommonParam.RenderDepth.PLAYER_1);
            } else 
            if(depthIdx == 1) {
                m_DrawDepth = appCommonParam.GetDepth(appCommonParam.RenderDepth.PLAYER_2);
            } else 
            if(depthIdx == 2) {
                m_DrawDepth = appCommonParam.GetDepth(appCommonParam.RenderDepth.PLAYER_3);
            } else 
            if(depthIdx == 3) {
                m_DrawDepth = appCommonParam.GetDepth(appCommonParam.RenderDepth.PLAYER_4);
            }
        }
    }

    public override float GetAtk() {
        // Guard condition values 1, 2 and 3 multiply the base attack by the matching GUARD_LV
        // power. With no GUARD_ACTION condition, or any other value, the base attack is returned
        // unchanged.
        float atk = base.GetAtk();

        //ガード時は攻撃力アップ
        appCondition.Param param = m_Condition.GetParam(appCondition.Type.GUARD_ACTION);
        if(param != null) {
            if(param.value == 1) {
                atk *= appCommonParam.GUARD_LV1_POW;
            } else 
            if(param.value == 2) {
                atk *= appCommonParam.GUARD_LV2_POW;
            } else 
            if(param.value == 3) {
                atk *= appCommonParam.GUARD_LV3_POW;
            }
        }
        return atk;
    }

    public override float GetAtkGimmick() {
        // Applies the same guard-level multipliers as GetAtk to the gimmick attack value; the two
        // must be changed together to stay consistent.
        float atk = base.GetAtkGimmick();

        //ガード時は攻撃力アップ
        appCondition.Param param = m_Condition.GetParam(appCondition.Type.GUARD_ACTION);
        if(param != null) {
            if(param.value == 1) {
                atk *= appCommonParam.GUARD_LV1_POW;
            } else 
            if(param.value == 2) {
                atk *= appCommonParam.GUARD_LV2_POW;
            } else 
            if(param.value == 3) {
                atk *= appCommonParam.GUARD_LV3_POW;
            }
        }
        return atk;
    }
    //--------------------------------------------------

    protected override void SetupAttackHit() {
        //突撃攻撃判定
        sysHitObjectAABB hit = new sysHitObjectAABB();
        if(hit != null) {
            // The box is as wide as the body diameter and as tall as the body. Its x offset is
            // radius plus half width, 2r, so with r = 0.5 the box is 1 wide at offset 1, placed in
            // front of the body.
            float width  = GetBodyRadius() * 2f;
            float height = GetBodyHeight();

            Vector3 ofs = new Vector3(GetBodyRadius() + width * 0.5f, height * 0.5f, 0f);
            Vector3 size = new Vector3(width, height, 0f);

            hit.Initialize(GetObjectLayer().hitController, "dash_attack", m_ElementBase);
            hit.SetOffset(ofs);
            hit.SetSize(size);
            hit.SetColor(Color.red);
            // The box is registered both as a dynamic hit on the hit box and in m_AttackHit.
            // AutoAi and IsAutoAttack read m_AttackHit results to decide on attacks.
            m_HitBox.AddDynaHit(hit);
            m_AttackHit.Add(hit);
        }
    }

    protected override void SetupAction() {
        // Base actions are added first, then the player-only set.
        base.SetupAction();

        if(m_Action != null) {
            m_Action.Add(new appCharaAction_RunReset(this));
            m_Action.Add(new appCharaAction_Dash(this));
            m_Action.Add(new appCharaAction_JumpComboAttack(this));
            m_Action.Add(new appCharaAction_BackStep(this));
            m_Action.Add(new appCharaAction_ChargeAttack(this));
            m_Action.Add(new appCharaAction_Counter(this));
            m_Action.Add(new appCharaAction_Anger(this));
            m_Action.Add(new appCharaAction_Guard(this));
            m_Action.Add(new appCharaAction_Start(this));
            m_Action.Add(new appCharaAction_Jump(this));
            m_Action.Add(new appCharaAction_JumpAttack(this));
            m_Action.Add(new appCharaAction_PosReset(this));
        }
    }
    //--------------------------------------------------------------

    protected override appObject.DamageRecord CreateDamageRecord(appObject.DamageType type, appProjectile proj, float time) {
        appObject.DamageRecord rec = base.CreateDamageRecord(type, proj, time);
        // Player damage records also create a matching UI damage record before being returned.
        CreateUiDamageRecord(rec);
        return rec;
    }

    //--------------------------------------------------------------

    public void SetAutoBattle(AutoMode mode) {
        m_AutoBattle = mode;
    }

    public AutoMode GetAutoBattle() {
        // The global auto mode overrides the stored mode: it always reports ADVANCE. IsAutoBattle
        // likewise reports true.
        if(appCommon.instance.IsAutoMode()) {
            return AutoMode.ADVANCE;
        }
        return m_AutoBattle;
    }

    public bool IsLeader() {
        appTeamPlayer.Member member = GetMember();
        // A character without a team member entry is never a leader.
        if(member != null) {
            return member.IsLeader();
        }
        return false;
    }

    public bool IsCom() {
        // With no team, the character is not treated as a computer character.
        appTeamPlayer team = GetPlayer();
        return team != null && team.isCom;
    }

    public bool IsAutoBattle() {
        if(appCommon.instance.IsAutoMode()) {
            return true;
        }
        return m_AutoBattle != AutoMode.MANUAL;
    }

    public bool IsMoveNextArea() {
        //エリア移動要求が入っていないか
        return m_MoveNextArea != -1;
    }
    
    public override bool IsAutoAttack() {
        // Only a character with a team can auto-attack. Short-range characters are always
        // candidates. Long-range ones qualify only in the cases below. Every candidate must still
        // pass the gambit and attack-target check at the end.
        appTeamPlayer team = GetPlayer();
        if(team != null) {
            //自分が先頭にいるか
            int index = team.GetGroupPosIndex(m_Element);
            bool autoAttack = true;
            if(GetRangeType() == appCommonParam.RangeType.LONG) {
                autoAttack = false;
                //自分の後ろに自動操作キャラがいる場合
                if(index > 0) {
                    appObject top = team.GetGroupTopObject();
                    if(top.GetForwardSpeed() < 0.01f && top.GetForwardSpeedReq() < 0.01f) {
                        //前の自分より前にいるか
                        float margin = -0.1f;
                        float frontPos = team.GetGroupPosX(m_Element);
                        float range = frontPos - GetPos().x;
                        
                        if(range < margin) {
                            autoAttack = true;
                        }
                    }
                } else {
                    //自分が先頭なら前方判定をチェック
                    sysHitController.Result res = attackHit.GetResultNear(GetPos());
                    if(res != null) {
                        Vector3 pos = appObjectUtil.GetObject(res).GetPos();
                        float len = Vector3.Distance(GetPos(), pos);
                        if(len <= attackHit.GetRect().width * 0.2f || pos.x <= GetPos().x) {
                            autoAttack = true;
                        }
                    }
                }
            }

            if(autoAttack == true) {
                // No auto attack while a gambit coroutine runs, or when nothing is targetable in
                // the facing direction.
                if(isGambitCoroutine == false && IsAttackTarget(IsDispDircRight())) {
                    return true;
                }
            }
        }
        return false;
    }

    //ダメージ時
    protected override float OnDamageValue(DamageMessage msg) {
        // The damage from the base is scaled by ratio. Outside guard, ratio stays 1.
        float power = base.OnDamageValue(msg);

        //攻撃力計算
        float ratio = 1f;
        //ガード状態時
        if(IsAction(appCharaAction.Type.GUARD) == true) {
            //ダメージカット率
            ratio = appCommonParam.GetConstFloat(
                appCommonParam.Category.GAME, appCommonParam.GUARD_DAMAGE_RATE);
                
            // The guard damage rate always applies while guarding. Team guard buffs change it
            // further only when the character has a team and HasGuardBuff is true.
            appTeamPlayer team = GetPlayer();
            if(team != null) {
                //justガード時
                bool isJustGuard = false;
                appCharaAction_Guard guard = GetAction(appCharaAction.Type.GUARD) as appCharaAction_Guard;
                if(guard != null && guard.CheckJustGuard() == true) {
                    isJustGuard = true;
                }
                //ガードバフ時
                if(HasGuardBuff() == true) {
                    if(isJustGuard == true) {
                        //リクエスト
                        int hitNum = team.RequestJustGuardBuff();
                        
                        float cut = 1f;
                        if(hitNum == 3) {
                            cut -= appCommonParam.GUARD_LV3_DMGCUT;
                        } else 
                        if(hitNum == 2) {
                            cut -= appCommonParam.GUARD_LV2_DMGCUT;
                        } else {
                            cut -= appCommonParam.GUARD_LV1_DMGCUT;
                        }
                        // The cut is clamped so a large cut cannot make the ratio negative.
                        if(cut < 0f) {
                            cut = 0f;
                        }
                        ratio *= cut;
                    } else {
                        //リクエスト
                        team.RequestGuardBuff();
                    }
                }
            }
            //ダメージカット率に能力上昇をプラス
            ratio *= appAbility.CalcActionGuard(m_Ability, msg.current);
        }
        return power * ratio;
    }

    //ダメージ時
    public override void OnDamageLifeDown(DamageMessageRegister msgReg, float damage) {
        //クリア時はダメージを受けない
        if(appCommon.instance.IsBattleClear() == true) {
            return;
        }
        base.OnDamageLifeDown(msgReg, damage);
    }

    //ダメージ解決__ダメージ受け後
    protected override void OnDamageReactionPost(DamageMessageRegister msgReg) {
        base.OnDamageReactionPost(msgReg);
        //怒りダメージ時は押し戻し強化
        if(GetActionType() == (int)appCharaAction.Type.ANGER) {
            // Hit stop is doubled while in the ANGER action, for example 0.1 becomes 0.2.
            float stop = GetHitStop();
            SetHitStop(stop * 2f);
        }

        //ダメージを受けたのでUIを光らせる
        appUIIngameCharaIcon btn = m_Element.GetMember().GetButton();
        if(btn != null) {
            btn.RequestDamageBlink();
        }

        if(IsLocalPlayer() == true && isAlly == true) {
        }
    }

    protected override void StateSetup_End(sysStateMachine state) {
        base.StateSetup_End(state);
        //プレイヤー系は最初に準備位置に置いておき待機させる
        SetDisp(false);
    }

    //--------------------------------------------------------------
    //操作
    protected override void UpdateAi() {
        //操作をとる
        if(IsAutoBattle()) {
            AutoAi();
        }
    }

    protected override void UpdateAi_OnDamage(DamageMessageRegister msgReg) {
        // Damage does not change the automatic operation choice.
        return;
    }

    //----------------------------------------

    protected virtual void ManualAi() {
        return;

    }

    protected virtual void ManualAi_OnDamage(DamageMessageRegister msgReg) {
        return;
    }

    //----------------------------------------

    protected virtual void AutoAi() {
        
        // When the team has an operation update, backstep, guard and jump are copied straight to
        // this character. They end the method before the mode-specific logic runs.
        appTeamPlayer team = GetPlayer();
        
        if(team != null && team.operation.IsOperationUpdate()) {
            appObject.OperationType operationType = team.operation.GetOperationType();

            //回避はautoBattleサインをとる
            if(operationType == appObject.OperationType.BACKSTEP) {
                m_Element.SetOperationType(appObject.OperationType.BACKSTEP);
                return;
            }

            //ガートはautoBattleサインをとる
            if(operationType == appObject.OperationType.GUARD) {
                m_Element.SetOperationType(appObject.OperationType.GUARD);
                return;
            }

            //ジャンプはautoBattleサインをとる
            if(operationType == appObject.OperationType.JUMP) {
                m_Element.SetOperationType(appObject.OperationType.JUMP);
                return;
            }
        }

        //一番前の人は停止,それ以外追従
        //指定がある場合は優先

        switch(GetAutoBattle()) {
        case AutoMode.ADVANCE:
            {
                // With no team there is no attack request, so the character advances.
                appObject.OperationType operationType = team != null ? team.operation.GetOperationType() : appObject.OperationType.STOP;
                //auto_battle攻撃操作
                if(operationType == appObject.OperationType.ATTACK_1 && 
                   IsOperationUpdate() == true) {
                    m_Element.SetOperationType(appObject.OperationType.ATTACK_1);
                } else {
                    m_Element.SetOperationType(appObject.OperationType.MOVE_RIGHT);
                }
            }
            break;

        case AutoMode.AI:
            // STOP is set first, so any path below that returns or sets nothing leaves the
            // character standing still.
            m_Element.SetOperationType(appObject.OperationType.STOP);
            {
                Vector3 pos = GetPos();
                float r = GetBodyRadius();

                //攻撃体にひっかかっている
                if(m_AttackHit.GetResultNum() > 0) {
                    sysHitController.Result[] results = m_AttackHit.GetResults();
                    bool attack = false;
                    bool right = IsDispDircRight();

                    for(int i=0; i<m_AttackHit.GetResultNum(); i++) {
                        if(results[i] != null) {
                            sysHitObject hit = results[i].obj;
                            if(hit != null) {
                                appObject target = appObjectUtil.GetOwner(hit);
                                if(target != null) {
                                    appObjectElement elem = target.elementBase;
                                    if(elem != null && elem.isAlive == true) {
                                        //敵が攻撃範囲にいるか
                                        if(pos.y <= (target.GetPos().y + target.GetBodyHeight())) { //ジャンプ攻撃無視用	判定が上過ぎたら処理を行わない
                                            if(right == true) {
                                                if((pos.x + r) <= elem.GetPos().x) {
                                                    attack = true;
                                                }
                                            } else {
                                                if((pos.x - r) >= elem.GetPos().x) {
                                                    attack = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //攻撃する
                    if(attack == true) {
                        OnOperationUpdate();
                        m_Element.SetOperationType(appObject.OperationType.ATTACK_1);
                        return;
                    }
                }

                //一番近いオブジェクトを取得
                appObject lastPos = appObjectUtil.GetObjectNear(GetObjectLayer().GetObjectList(GetReverseSide()), pos,
                    (appObject slf) => {
                        return (slf.IsAlive() && slf.IsDamageHitEnable() && (slf.elementBase.IsOption(appObjectElement.OPTION_DAMAGEHIT_DISABLE) == false) );
                    }
                );

                if(lastPos != null) {
                    //近づくか逃げるか待機するか
                    float range = lastPos.GetPos().x - pos.x;

                    //後ろ向き歩行
                    if(CheckHitWall(GetBodyRadius()) != null || Mathf.Abs(range) < 1f) {
                        Vector3 floorPos = GetGroundPos();
                        // An enemy whose top is more than 0.1 below the ground is ignored, and the
                        // character keeps walking right.
                        if((lastPos.GetPos().y + lastPos.GetBodyHeight()) < (floorPos.y - 0.1f)) {
                            m_Element.SetOperationType(appObject.OperationType.MOVE_RIGHT);
                            return;
                        }
                        // A range below the body radius means the enemy is too close or behind, so
                        // the character backsteps. The check after the inner block leads to a
                        // backstep too.
                        if(range < r) {
                            m_Element.SetOperationType(appObject.OperationType.BACKSTEP);
                        } else {
                            //高さ幅を超えていたらジャンプせず歩く
                            if(lastPos.GetPos().y > (floorPos.y + 4f)) {
                                appCharaAction.Type action = (appCharaAction.Type)GetActionType();
                                if(action == appCharaAction.Type.JUMP ||
                                   action == appCharaAction.Type.JUMP_ATTACK ||
                                   action == appCharaAction.Type.JUMP_END) {
                                   if(GetUpperSpeed() > 0.1f) {
                                        return;
                                   }
                                }
                                OnOperationUpdate();
                                m_Element.SetOperationType(appObject.OperationType.JUMP);
                                return;

                            //同じくらいの高さの場合、高さ幅を下回って空中の敵がいる場合はなるべく超えない様、下回る
                            } else if(lastPos.GetPos().y > (floorPos.y + 1.5f)) {
                                if(IsFloorHitResult() == true) {
                                    m_Element.SetOperationType(appObject.OperationType.JUMP);
                                    return;
                            }
                        }
                    }
                        // Example: r 0.5 and range 0.8 give ATTACK_1. A range exactly equal to r
                        // gives a backstep.
                        if (range > r) {
                            OnOperationUpdate();
                            m_Element.SetOperationType(appObject.OperationType.ATTACK_1);
                        } else {
                            m_Element.SetOperationType(appObject.OperationType.BACKSTEP);
                        }
                    } else {
                        // The far branch applies with no wall contact and a range of at least 1.
                        // The character walks right toward an enemy on the right and backsteps
                        // from one on the left.
                        Vector3 floorPos = GetGroundPos();
                        //高さ幅を下回っていたら歩く
                        if((lastPos.GetPos().y + lastPos.GetBodyHeight()) < (floorPos.y - 0.1f)) {
                            m_Element.SetOperationType(appObject.OperationType.MOVE_RIGHT);
                            return;
                        }
                        
                        //前向き歩行
                        if(range > 0) {
                            m_Element.SetOperationType(appObject.OperationType.MOVE_RIGHT);
                        } else if(range < 0) {
                            m_Element.SetOperationType(appObject.OperationType.BACKSTEP);
                        }
                    }
                }
            }
            break;
        }
    }

    protected virtual void AutoAi_OnDamage(DamageMessageRegister msgReg) {
        return;
    }
}
