/*
 * Summon action for the necromancer boss that reuses the whole charge-attack behaviour and adds
 * one step on end. When the action finishes it marks the boss as past its revive, but only if the
 * owning boss is an appCharaBossNecromancer.
 */
using UnityEngine;

public class appBossAction_CallUndead : appBossAction_ChargeAttack
{
    //--------------------------------------------------------------------------
    /**
     * コンストラクタ
     * @param owner オーナー
     */
    //--------------------------------------------------------------------------
    public appBossAction_CallUndead(appChara owner) : base(owner)
    {
    }

    //--------------------------------------------------------------------------
    /**
     * 解放処理
     */
    //--------------------------------------------------------------------------
    public override void Release() {
        base.Release();
    }

    //--------------------------------------------------------------------------
    /**
     * 開始時
     */
    //--------------------------------------------------------------------------
    public override void OnBegin() {
        base.OnBegin();
    }

    //--------------------------------------------------------------------------
    /**
     * 終了処理
     */
    //--------------------------------------------------------------------------
    public override void OnEnd() {
        base.OnEnd();

        // For any other boss type the cast yields null and the revive flag is left untouched.
        appCharaBossNecromancer boss = this.boss as appCharaBossNecromancer;
        if( boss ) {
            boss.IsAfterRevive = true;
        }
    }

}
