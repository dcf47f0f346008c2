/*
 * The summon's charge attack. It ignores operations and runs the base charge-attack logic. Only
 * when the "ch_attack_end" animation finishes does it set life to 0 and request DEAD. The id
 * constructor argument is not used; the base always receives "chargeAttack".
 */
using UnityEngine;

public class appCharaSummonAction_ChargeAttack : appCharaAction_ChargeAttack {
    //------------------------------------------------------------------------------

    public appCharaSummonAction_ChargeAttack(string id, appChara owner) : base("chargeAttack", appCharaAction.Type.CHARGEATTACK, owner) {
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
    public override bool UpdateOperation() {
        //操作は届かない
        return false;
    }

    public override void Update() {
        // Checking the animation name keeps the earlier charge phases from ending the summon when
        // their own animations finish.
        if(m_Owner.GetAnim() == "ch_attack_end" && m_Owner.IsAnimEnd() == true) {
            //終了
            m_Owner.SetLife(0f, true);
            if(m_Owner.RequestAction(appCharaAction.Type.DEAD)) {
                return;
            }
        }
        
        base.Update();
    }

    //--------------------------------------------------
    //行動開始(どんな行動でも共通の処理)
    public override bool IsActionChangeTo(appCharaAction.Type actionType) {
        if(base.IsActionChangeTo(actionType) == false) {
            return false;
        }

        return true;
    }

    //行動終了(どんな行動でも共通の処理)
    public override bool IsActionChangeFrom(appCharaAction.Type actionType) {
        if(base.IsActionChangeFrom(actionType) == false) {
            return false;
        }

        return true;
    }

    //行動に入った関数
    public override void OnBegin() {
        base.OnBegin();
    }

    //行動から出て行った関数
    public override void OnEnd() {
        base.OnEnd();
    }
}
