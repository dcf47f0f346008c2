/*
 * The summon's waiting action. On entry it plays the NUT animation unless it is already playing.
 * Each update it reads the element's operation type, and on an attack operation it forces ATTACK
 * or CHARGEATTACK. appCharaSummon.UpdateAi supplies that operation every 0.5 s while this action
 * is running.
 */
using UnityEngine;

public class appCharaSummonAction_Nut : appCharaAction {
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------

    public appCharaSummonAction_Nut(appChara owner) : base("nut", appCharaAction.Type.NUT, owner) {
    }

    //------------------------------------------------------------------------------

    public override bool Initialize(sysActionController controller) {
        if(base.Initialize(controller) == false) {
            return false;
        }

        return true;
    }
    

    public override void Release() {
        base.Release();
    }

    //--------------------------------------------------

    public override void Update() {
        base.Update();

    	appObject.OperationType op = m_Owner.element.GetOperationType();
        if(appObjectUtil.IsAttack(op) == true) {
            RequestAttack();
        }
    }

    //攻撃開始。振り向き、攻撃モーション
    protected void RequestAttack() {
        //攻撃パラメータ取得
        appObject.AttackParam param = m_Owner.GetAttackParam(m_Owner.GetAttackId());

        if(param != null) {
            // A positive chargeTime picks the charge attack. Zero or less picks the plain attack.
            if(param.param.chargeTime > 0f) {
                //取り付く
                m_Owner.RequestActionForce(appCharaAction.Type.CHARGEATTACK);
            } else {
                m_Owner.RequestActionForce(appCharaAction.Type.ATTACK);
            }
        }
    }

    //--------------------------------------------------
    //行動開始
    public override bool IsActionChangeTo(appCharaAction.Type actionType) {
        return base.IsActionChangeTo(actionType);
    }

    //行動終了
    public override bool IsActionChangeFrom(appCharaAction.Type actionType) {
        return base.IsActionChangeFrom(actionType);
    }

    //行動に入った関数
    public override void OnBegin() {
        base.OnBegin();

        //待機モーションに
        if(m_Owner.GetAnim() != appCharaAnim.NUT) {
            m_Owner.PlayAnim(appCharaAnim.NUT, 1f);
        }
    }

    //行動から出て行った関数
    public override void OnEnd() {
        base.OnEnd();
    }
}
