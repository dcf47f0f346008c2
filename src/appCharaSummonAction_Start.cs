/*
 * The summon's appearance action. OnBegin shows the owner and plays "appear". Update requests NUT
 * once the animation ends. OnEnd activates the element, which allows appCharaSummon.UpdateAi to
 * stop holding the summon on STOP.
 */
using UnityEngine;

public class appCharaSummonAction_Start : appCharaAction {
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------

    public appCharaSummonAction_Start(appChara owner) : base("roar", appCharaAction.Type.START, owner) {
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

        //出現演出が終わったら待機
        if(m_Owner.IsAnimEnd() == true) {
            // The request is repeated on every update after the animation ends, until NUT takes
            // over.
            m_Owner.RequestAction(appCharaAction.Type.NUT);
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

    //--------------------------------------------------
    //継続中の時間を止める
    public override bool IsUpdatePause() {
        return false;
    }

    //行動に入った関数
    public override void OnBegin() {
        base.OnBegin();
        m_Owner.SetDisp(true);
        m_Owner.PlayAnim("appear");
    }

    //行動から出て行った関数
    public override void OnEnd() {
        base.OnEnd();
        // The element is activated only when leaving START, so the summon cannot receive attack
        // operations during its appearance.
        m_Owner.elementBase.SetActive(true);
    }
}
