/*
 * An idle action that asks the owner each frame to start an attack, unless the owner's actions are
 * paused or the element's operation type is STOP. On begin it plays the NUT animation only when
 * that animation is not already playing. This way, a NUT animation started by the attack's END
 * phase carries on without restarting.
 */
using System;
using UnityEngine;

public class appCharaEnemyProjectileAction_Nut : appCharaAction
{
	// コンストラクタ.
	public appCharaEnemyProjectileAction_Nut(appChara owner) : base("nut", appCharaAction.Type.NUT, owner)
	{}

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

		// While the owner's actions are paused, no attack request is made.
		if (m_Owner.IsActionPause())
		{
			return;
		}

		// 停止中はリクエストしない.
		if (m_Owner.element.GetOperationType() != appObject.OperationType.STOP)
		{
			// 攻撃アクションのリクエスト.
			if (m_Owner.RequestAttackAction())
			{
				// After a successful request this frame's work is done. Later code added below
				// would be skipped in that case.
				return;
			}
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

	/*
	 * 
	 * アクションの開始処理.
	 */
	public override void OnBegin()
	{
		base.OnBegin();

		// Checking the current animation stops NUT from restarting from its first frame when it is
		// already playing.
		if (m_Owner.GetAnim() != appCharaAnim.NUT)
		{
			// アニメーションのセット.
			m_Owner.PlayAnim(appCharaAnim.NUT, 1.0f);
		}
	}

	/*
	 * 
	 * アクションの終了処理.
	 */
	public override void OnEnd()
	{
		base.OnEnd();
	}
}
