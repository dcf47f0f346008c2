/*
 * The undead's collapse action. On begin it plays "collapse", forces the dead gambit condition and
 * resets the gambit conditions. When the animation ends it requests START, the corpse state. On
 * end it clears option state 1 and refills life to the maximum, so that the corpse waits in START
 * at full life.
 */
using System;
using UnityEngine;

public class appCharaEnemyUndeadAction_Dead : appCharaAction
{
	// コンストラクタ.
	public appCharaEnemyUndeadAction_Dead(appChara owner) : base("dead", appCharaAction.Type.DEAD, owner) { }

	// 初期化処理.
	public override bool Initialize(sysActionController controller)
	{	
		if (!base.Initialize(controller)) return false;

		return true;
	}

	// 開放処理.
	public override void Release()
	{
		base.Release();
	}

	// 更新処理.
	public override void Update()
	{
		base.Update();

		// アニメーションが終了すれば、リスポーン開始.
		if (m_Owner.IsAnimEnd())
		{
			// The request is sent on every frame after the animation ends, until the controller
			// changes the action.
			m_Owner.RequestAction(appCharaAction.Type.START);
		}
	}

	// 指定したアクションタイプに移行可能かチェック.
	public override bool IsActionChangeTo(Type actionType)
	{
		return base.IsActionChangeTo(actionType);
	}

	// 指定したアクションタイプから移行可能かチェック.
	public override bool IsActionChangeFrom(Type actionType)
	{
		return base.IsActionChangeFrom(actionType);
	}

	public override bool IsUpdatePause()
	{
		return false;
	}

	/*
	 * 
	 * アクションの開始処理.
	 */
	public override void OnBegin()
	{
		base.OnBegin();

		// アニメーションを再生.
		m_Owner.PlayAnim("collapse");

		// 死亡イベント.
		m_Owner.UpdateGambitForce(appGambitCondition.Type.OBJECT_DEAD);
		// Resetting the conditions after the forced dead event lets them fire again on the next
		// cycle.
		m_Owner.element.gambit.ConditionReset();
	}

	/*
	 * 
	 * アクションの終了処理.
	 */
	public override void OnEnd()
	{
		base.OnEnd();

		m_Owner.element.ResetOption(appObjectElement.OPTION_STATE_1);
		// The true argument forces the set, so life returns to the maximum while the character is
		// still dead.
		m_Owner.SetLife(m_Owner.GetLifeMax(), true);
	}
}
