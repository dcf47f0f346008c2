/*
 * The summon's death action, driven by its own state machine. The machine waits in "idle" until
 * OnBegin turns off body, attack and damage hits and requests "begin". "begin" unpauses the action
 * and plays the death animation. "main" waits for that animation to end. "end" destroys the
 * element and parks the machine in "wait".
 */
using UnityEngine;

public class appCharaSummonAction_Dead : appCharaAction {
    //------------------------------------------------------------------------------
    //死亡
    sysStateMachine m_State = new sysStateMachine();

    //------------------------------------------------------------------------------

    public appCharaSummonAction_Dead(appChara owner) : base("dead", appCharaAction.Type.DEAD, owner) {
    }

    //------------------------------------------------------------------------------

    public override bool Initialize(sysActionController controller) {
        if(base.Initialize(controller) == false) {
            return false;
        }

        m_State.AddState("idle", null, StateIdle, null);
        m_State.AddState("begin", null, StateBegin, null);
        m_State.AddState("main", null, StateMain, null);
        m_State.AddState("end", null, StateEnd, null);
        m_State.AddState("wait", null, StateWait, null);

        // Starting in "idle" means nothing runs until OnBegin requests "begin".
        m_State.Reset("idle");

        return true;
    }

    
    public override void Release() {
        base.Release();
    }

    //--------------------------------------------------

    public override void Update() {
        base.Update();
        // The state machine steps after the base update on each frame.
        m_State.Update();
    }

    //--------------------------------------------------
    //行動開始
    public override bool IsActionChangeTo(appCharaAction.Type actionType) {
        if(base.IsActionChangeTo(actionType) == false) {
            return false;
        }

        return true;
    }

    //行動終了
    public override bool IsActionChangeFrom(appCharaAction.Type actionType) {
        if(base.IsActionChangeFrom(actionType) == false) {
            return false;
        }
        return true;
    }

    //行動に入った関数
    public override void OnBegin() {
        base.OnBegin();
        m_Owner.SetBodyHitEnable(false);
        m_Owner.SetAttackHitEnable(false);
        m_Owner.SetDamageHitEnable(false);  //シンクロも消されても復活しない
        m_State.RequestState("begin");
    }

    //行動から出て行った関数
    public override void OnEnd() {
        base.OnEnd();
    }

    /////////////////////////////////////////////////
    //・ステートマシン
    /////////////////////////////////////////////////

    //アイドル
    protected virtual void StateIdle(sysStateMachine state) {
    }

    //開始
    protected virtual void StateBegin(sysStateMachine state) {
        m_Owner.SetActionPause(false);

        //アニメ再生
        m_Owner.PlayAnim(appCharaAnim.DEAD, 1f);

        state.RequestState("main");
    }

    //メイン
    protected virtual void StateMain(sysStateMachine state) {
        //アニメ終了待ち
        if(m_Owner.IsAnimEnd() == true) {
            state.RequestState("end");
        }
    }

    //終了
    protected virtual void StateEnd(sysStateMachine state) {
        // The element is destroyed once. The machine is then reset straight to "wait", so "end"
        // does not run again.
        m_Owner.element.Destroy();

        //待機へ
        state.Reset("wait");
    }

    //待機
    protected virtual void StateWait(sysStateMachine state) {
        // Hit stop is set to 1 on every update while this action keeps running after destruction.
        m_Owner.SetHitStop(1);
    }
}
