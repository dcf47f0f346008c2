/*
 * Castle boss built on the action-group base. An attack animation event first runs a near attack
 * on the "attack" hit, then the base handling, which picks near or projectile again from the
 * current action. Action-group reset and dizzy accumulation from damage are disabled by empty
 * overrides.
 */
using UnityEngine;

/// <summary>
/// 城チックーのボスクラス
/// </summary>
[AddComponentMenu("Scripts/Objects/Chara/Boss/appCharaBossCastle")]
public class appCharaBossCastle : appCharaBossActGrp
{
    #region フェイズ配下行動キック関数

    protected override void SetupAction()
    {
        base.SetupAction();
    }

    /// <summary>
    /// アクショングループのリセット処理.
    /// 待機中にリセットしてはならない
    /// </summary>
    public override void ResetActionGroup()
    {
    }
    
    /// <summary>
    /// アニメーションイベント「攻撃」
    /// </summary>
    public override void OnAnimationEvent_Attack(sysAnimationEvent.Action action)
    {
        // The base call below may add a second near or projectile attack for the same event.
        AttackNear(action, "attack");

        // Goで作成された攻撃判定処理を呼び出し
        base.OnAnimationEvent_Attack(action);
    }
    /// <summary>
    /// アニメーションイベント「エフェクト」
    /// </summary>
    public override void OnAnimationEvent_Effect(sysAnimationEvent.Action action)
	{
		base.OnAnimationEvent_Effect(action);
    }
    /// <summary>
    /// アニメーションイベント「SE」
    /// </summary>
    public override void OnAnimationEvent_Se(sysAnimationEvent.Action action)
    {
        base.OnAnimationEvent_Se(action);
    }
    
    #endregion

    //モーション毎にダメージ倍率が変わる
    //AddDamageByMotionActionで対応不可能なので
    //例外処理。
    //3/1追記　_Dizzy_Start直前に呼ばれるので、そっちで対応する
    protected override void AddDizzy(float damage, bool isWeak)
    {
    }

}
