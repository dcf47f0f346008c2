/*
 * The undead's appearance and corpse action. On begin it raises the appear gambit event, plays
 * "corpse", turns off damage hits and enters RequestWait. RequestWait holds until the undead
 * owner's wakeup flag is set, then calls SetRevive once and moves on. The Animation phase waits
 * for the current animation to end and requests NUT. End does nothing. On end the action clears
 * the wakeup flag and turns damage hits back on. It refuses any change to FALL.
 */
using System;
using UnityEngine;

public class appCharaEnemyUndeadAction_Start : appCharaAction
{
	// フェーズの管理.
	private Phase m_Phase;
	private enum Phase
	{
		RequestWait = 0,
		Animation,
		End
	}

	/*
	 * 敵キャラクターとしての参照.
	 */
	private appCharaEnemyUndead m_OwnerUndead;

	// コンストラクタ.
	public appCharaEnemyUndeadAction_Start(appChara owner) : base("roar", appCharaAction.Type.START, owner) { }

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

		switch (m_Phase)
		{
		//-------------------------------------------
		case Phase.RequestWait:
			// The wait only applies when the owner is an appCharaEnemyUndead. For any other owner
			// the cast gives null, and revival begins on the first update.
			if (m_OwnerUndead != null && !m_OwnerUndead.isRequestWakeup)
			{
				break;
			}
			m_Owner.SetRevive();
			// Moving the phase forward right away makes SetRevive run once per START.
			m_Phase = Phase.Animation;
			break;
		//-------------------------------------------
		case Phase.Animation:
			if (m_Owner.IsAnimEnd())
			{
				// 待機状態へ遷移.
				m_Owner.RequestAction(appCharaAction.Type.NUT);
				m_Phase = Phase.End;
			}
			break;
		//-------------------------------------------
		case Phase.End:
			break;
		}
	}

	// 指定したアクションタイプに移行可能かチェック.
	public override bool IsActionChangeTo(appCharaAction.Type actionType)
	{
		// FALL is refused while this action runs, so a corpse is never taken into falling. Other
		// types go to the base check.
		if (actionType == appCharaAction.Type.FALL)
		{
			return false;
		}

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

		// 出現時ギミックのイベント.
		m_Owner.element.OnGambitEvent(appGambitCondition.Type.OBJECT_APPEAR);

		// 敵キャラクターへのキャスト.
		m_OwnerUndead = m_Owner as appCharaEnemyUndead;

		// フェーズの初期化.
		m_Phase = Phase.RequestWait;

		//! アニメーションを再生.
		m_Owner.PlayAnim("corpse");
		
		//! キャラのやられ判定を無効に.
		m_Owner.SetDamageHitEnable(false);
	}

	/*
	 * 
	 * アクションの終了処理.
	 */
	public override void OnEnd()
	{
		base.OnEnd();

		// 復帰リクエストのリセット.
		if (m_OwnerUndead != null)
		{
			// Clearing the flag means the next DEAD to START cycle waits for a new wakeup request.
			m_OwnerUndead.ResetRequestWakeup();
		}

		//! キャラのやられ判定を有効に.
		m_Owner.SetDamageHitEnable(true);
	}
}
