/*
 * A summoned character. It loads its prefab from the boss prefab folder and is hidden after setup,
 * with damage hits off, attack hits on and wall checks off. Setup then requests START. START plays
 * the appearance, shows the summon and hands over to NUT. While NUT runs, UpdateAi requests an
 * ATTACK_1 operation after every 0.5 s. The NUT action turns that into ATTACK or CHARGEATTACK, and
 * both of those kill the summon when their animation ends.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Objects/Chara/Boss/appCharaSummon")]

public class appCharaSummon : appChara {
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------

    float m_AttackInterval = 0f;

    //--------------------------------------------------

    public override string ToString() {
        return "summon_" + GetId();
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
        if(isInitialized == false || isPaused == true) {
            return;
        }
        base.Update();
    }

    protected override void LateUpdateTransform() {
        // The draw position takes z from the draw depth and subtracts the shaker offset. While the
        // select animation is still playing, its scale is multiplied into the draw scale.
        Vector3 pos = m_ElementBase.GetPos();
        Vector3 scl = GetDrawScl();

        pos.z = GetDrawDepth();

        //アニメ中は
        if(m_SelectAnim.isEndAnim == false) {
            scl = Vector3.Scale(m_SelectAnim.Scale, scl);
        }

        m_Transform.localPosition = pos + m_ElementBase.GetOffset() - m_Shaker.offset;
        m_Transform.localScale = scl;
    	
        //続きからの際、左向きの場合反転
        if(IsDispDircLeft() == true) {
            m_HitBox.SetReverse(true);
        } else {
            m_HitBox.SetReverse(false);
        }
    }

    public override void InitializeParam() {
        base.InitializeParam();
    }

    public override void SetupParam() {
        base.SetupParam();
    }

    protected override void SetupAction() {
        // base.SetupAction is not called, so the action list gets only these five entries here.
        // ATTACK and CHARGEATTACK are registered under explicit types.
        if(m_Action != null) {
            m_Action.Add(new appCharaSummonAction_Nut(this));
            m_Action.Add(new appCharaSummonAction_Start(this));
            m_Action.Add(new appCharaSummonAction_Dead(this));
            m_Action.Add(appCharaAction.Type.ATTACK, new appCharaSummonAction_Attack("charge", this));
            m_Action.Add(appCharaAction.Type.CHARGEATTACK, new appCharaSummonAction_ChargeAttack("charge", this));
        }
    }
    //----------------------------------------------------

    protected override void InterruptAction() {
    }
    //----------------------------------------------------

    //操作をとる
    protected override void UpdateAi() {
        // An inactive, hidden or sleeping summon is held on STOP. The element becomes active only
        // when START ends, so no attack is requested during the appearance.
        if(m_Element.IsActive() == false || isEnableDisp == false || m_Element.IsOption(appObjectElement.OPTION_SLEEP) == true) {
            m_Element.SetOperationType(OperationType.STOP);
            return;
        }
        
        if(GetActionType() == (int)appCharaAction.Type.NUT) {
        	// The interval is reset on each request. After 0.5s in NUT it requests ATTACK_1, then
        	// waits another 0.5s while NUT is still active.
        	m_AttackInterval += sysTimerManager.DeltaTime;
            if(m_AttackInterval > 0.5f) {
                m_AttackInterval = 0f;
                m_Element.SetAttackId("default");
                m_Element.SetOperationType(OperationType.ATTACK_1);
            }
        }
    }

    //////////////////////////////////////////////////
    //・状態
    //////////////////////////////////////////////////

    //--------------------------------------------------
    //ロード
    protected override void StateLoad_Begin(sysStateMachine state) {
        //読込み開始
        appObjectData.AssetBase assetBase = m_Element.data.GetAsset();
        if(assetBase != null) {
			// The prefab path is "prefabs/boss/" plus the asset file name. With no asset data, no
			// load request is made.
			m_LoadRequest = appAsset.loader.LoadBuiltinFile(true, "prefabs/boss/" + assetBase.GetFileName(), null);
        }
    }

    protected override void StateSetup_Begin(sysStateMachine state) {
        base.StateSetup_Begin(state);
    }

    protected override void StateSetup_End(sysStateMachine state) {
        base.StateSetup_End(state);
        // The summon stays hidden with damage hits off until START's OnBegin shows it. START must
        // be requested last, after these flags are set.
        SetDisp(false);
        SetDamageHitEnable(false);
        SetAttackHitEnable(true);
        SetHitCheckWall(false);
        RequestAction(appCharaAction.Type.START);
    }
}
