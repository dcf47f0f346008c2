/*
 * Flies the boss toward a target point, which can be resolved from stage objects, and rotates it
 * as progress grows. OnBegin resets every setting and reads the work parameters. It then resolves
 * the target and adds an offset, keeping z at the start value. In LOOP, Update either sets a fixed
 * move vector until the next step would overshoot, or interpolates toward the target until within
 * 0.5. It then snaps to the target and plays END. Steps advance as in the other air moves: START's
 * animation end enters LOOP, and END's animation end returns to neutral.
 */
using System.Collections.Generic;
using UnityEngine;

public class appBossAction_MoveAirToTarget : appBossAction {
	protected enum STEP
	{
		START,
		LOOP,
		END
	}

	public enum MoveType
	{
		CONSTANT_VELOCITY_STRAIGHT,// 等速直線
		LINEAR_INTERPOLATION,      // 線形補間

		MAX,
	}

	public enum SpecialTargetType
	{
		NONE = -1,

		GIMMICK,// ギミック
		ENEMY,  // エネミー
		PLAYER, // プレイヤー

		MAX,
	}

	// 移動方式
	protected MoveType m_MoveType = MoveType.CONSTANT_VELOCITY_STRAIGHT;
	// 回転角度
	protected float m_RotateZ = 0.0f;
	// 回転開始時点
	protected float m_RotateStartTiming = 0.0f;
	// 反転させるかどうか
	protected bool m_IsFlip = false;

	/// <summary>
	/// Equals target plus offset. It stays zero when no stage setting or area is available.
	/// </summary>
	protected Vector3 m_TargetFinalPos = Vector3.zero;
	// 移動前の座標
	protected Vector3 m_StartPos = Vector3.zero;
	// ひとつ前の座標
	protected Vector3 m_PrePos = Vector3.zero;


	// 目標座標
	protected Vector3 m_TargetPos = Vector3.zero;
	// 開始時の回転角度
	protected float m_StartRotateZ = 0.0f;
	// 回転開始時から完了時点までに回転させたい角度
	protected float m_NeedRotateZ = 0.0f;
	// ターゲットへの移動速度（数値が高いほど、目標座標に到達にかかる時間は短くなる)
	protected float m_SpeedRate = 1.0f;

	// 特定のオブジェクトをターゲットにして移動するか
	protected SpecialTargetType m_SpecialTarget = SpecialTargetType.NONE;
	/// <summary>
	/// Matched against element RefId for the GIMMICK and ENEMY targets.
	/// </summary>
	protected string m_TargetObjectRefID = string.Empty;
	// ターゲットとのオフセット
	protected Vector3 m_TargetOffset = Vector3.zero;

	protected STEP m_Step;

	public appBossAction_MoveAirToTarget(appCharaBoss owner) : base("moveair", Type.MOVE_AIR, owner) { }
	public appBossAction_MoveAirToTarget(string name, Type actType, appCharaBoss owner) : base(name, actType, owner) { }


	//-----------------------------------------------------------
	// Description  : アップデート
	// Argument     : なし
	// Return       : なし
	//-----------------------------------------------------------
	public override void Update()
	{
		m_PrePos = m_Owner.GetPos();

		base.Update();

		if(m_Step == STEP.LOOP)
		{
			bool completed = false;

			// 始めの位置と目的位置の距離
			Vector3 distance = m_TargetFinalPos - m_StartPos;

			switch(m_MoveType)
			{
				// 等速直線
				case MoveType.CONSTANT_VELOCITY_STRAIGHT:
				{
					Vector3 cur = boss.GetPos();

					// 速度
					Vector3 speed = distance * m_SpeedRate;
				
					// 目的位置から現在の位置の差
					Vector3 result = (m_TargetFinalPos - (cur + speed));

					// 符号を見て目的位置に近くなったかの算出を行う
					float sign_x = distance.x * result.x;
					// A positive product means the next step still falls short of the target. For
					// example, distance x 10, current 9.5 and speed 1 give result −0.5, so the
					// product is −5 and the move stops.
					float sign_y = distance.y * result.y;

					// Every axis with a distance must still be short of the target; an axis with
					// zero distance is ignored.
					if((sign_x > 0.0f || distance.x == 0.0f) && (sign_y > 0.0f || distance.y == 0.0f) && (sign_x > 0.0f || sign_y > 0.0f))
					{
						m_Owner.SetMoveVct(speed);
					}
					else
					{
						m_Owner.ResetMoveVct();
						completed = true;
					}
				}
				break;

				// 線形補間
				case MoveType.LINEAR_INTERPOLATION:
				{
					// The boss moves a fixed fraction of the remaining gap each Update. With rate
					// 0.2 and a gap of 10, the gap shrinks to 8, then 6.4. With rate 0 it never
					// moves.
					Vector3 pos = Vector3.Lerp(boss.GetPos(),m_TargetFinalPos,m_SpeedRate);
					m_Owner.SetPos(pos);

					// 二つの距離を見て、一定以下だったら完了
					Vector3 cur = boss.GetPos();
					float distanceTarget = Vector3.Distance(m_TargetFinalPos,cur);

					if(distanceTarget <= 0.5f)
					{
						completed = true;
					}
				}
				break;
			}

			if(completed)
			{		
				// Snaps exactly onto the target so leftover error doesn't remain.
				m_Owner.SetPos(m_TargetFinalPos);
				PlayStepAnimation(STEP.END);
			}

			// 回転の更新
			Vector3 movement = m_Owner.GetPos() - m_StartPos;

			// 移動完了率
			float accomplishment_rate = (movement.x + movement.y) / (distance.x + distance.y);

			if(accomplishment_rate >= m_RotateStartTiming)
			{
				// Rescales the part after the start timing to 0..1. For example, timing 0.5 and
				// rate 0.75 give 0.5, so half of the needed angle is applied.
				float acc = (accomplishment_rate - m_RotateStartTiming) / (1.0f - m_RotateStartTiming);

				float rotateZ = m_StartRotateZ + (m_NeedRotateZ * acc);

				boss.SetBattleModeParam(rotateZ);
			}
		}

		// アニメーションの終了
		if(m_Owner.IsAnimEnd())
		{
			switch(m_Step)
			{
				case STEP.START:	PlayStepAnimation(STEP.LOOP);	break;
				case STEP.END:		boss.RequestActionNeutral();	break;
			}
		}
	}

	//-----------------------------------------------------------
	// Description  : ステップのアニメーションを再生
	// Argument     : Step
	// Return       : なし
	//-----------------------------------------------------------
	protected void PlayStepAnimation(STEP req_step)
	{
		m_Step = req_step;

		string[] suffix = {"_start", "_loop", "_end"};
		
		string animName = m_AnmName + suffix[(int)m_Step];

		if(m_Owner.HasAnim(animName))
		{
			m_Owner.PlayAnim(animName, 1.0f);
		}
	}
	
	//-----------------------------------------------------------
	// Description  : アクションの開始
	// Argument     : なし
	// Return       : なし
	//-----------------------------------------------------------
	public override void OnBegin()
	{
		base.OnBegin();

		// Resetting here keeps values from an earlier run from carrying over when parameters are
		// missing.
		m_TargetFinalPos = Vector3.zero;
		m_TargetPos = Vector3.zero;
		m_SpeedRate = 1.0f;
		m_MoveType = MoveType.CONSTANT_VELOCITY_STRAIGHT;
		m_SpecialTarget = SpecialTargetType.NONE;
		m_TargetObjectRefID = string.Empty;
		m_TargetOffset = Vector3.zero;

		m_RotateZ = 0.0f;
		m_RotateStartTiming = 0.0f;
		m_IsFlip = false;
		// The rotation starts from the boss's current angle offset.
		m_StartRotateZ = boss.BattleModeAngleOffset;
		m_NeedRotateZ = 0.0f;

		m_StartPos = boss.GetPos();

		appBossActionWorkInfo work = GetWork() as appBossActionWorkInfo;

		if(work != null)
		{
			appBossActionWorkInfoParam.MoveAirToTargetParam moveAirToTargetParam = work.actParam as appBossActionWorkInfoParam.MoveAirToTargetParam;

			if(moveAirToTargetParam != null)
			{
				m_TargetPos	= moveAirToTargetParam.TargetPos;
				m_SpeedRate = moveAirToTargetParam.SpeedRate;
				m_MoveType = moveAirToTargetParam.MoveType;
				m_SpecialTarget = moveAirToTargetParam.SpecialTarget;
				m_TargetObjectRefID = moveAirToTargetParam.TargetObjectRefID;
				m_TargetOffset = moveAirToTargetParam.TargetOffset;

				m_RotateZ = moveAirToTargetParam.RotateZ;
				m_RotateStartTiming	= moveAirToTargetParam.RotateStartTiming;
				m_IsFlip = moveAirToTargetParam.IsFlip;
				// For example, RotateZ 90 from a start of 30 needs 60.
				m_NeedRotateZ = m_RotateZ - m_StartRotateZ;

				appStageSetting stageSetting = appTeamManager.localTeam.stageSetting;

				if(stageSetting != null)
				{
					appStageSetting.AreaInfo info = stageSetting.GetCurrentArea();

					if(info != null)
					{
						if(m_SpecialTarget != SpecialTargetType.NONE)
						{
							List<appObjectElement> targetList = null;

							switch(m_SpecialTarget)
							{
								case SpecialTargetType.GIMMICK:	targetList = info.elements.FindAll(delegate(appObjectElement p) { return p.isGimmick;}); break;
								case SpecialTargetType.ENEMY:	targetList = info.elements.FindAll(delegate(appObjectElement p) { return p.isEnemy; }); break;
								case SpecialTargetType.PLAYER:	targetList = info.elements.FindAll(delegate(appObjectElement p) { return p.isAlly; }); break;
							}

							if(targetList != null)
							{
								// 現在戦闘中の配置状況のアイテム数を取得
								int count = targetList.Count;

								if(m_SpecialTarget == SpecialTargetType.PLAYER)
								{
									// PLAYER picks the ally nearest the start position and ignores
									// the reference id.
									float distanceMax = float.MaxValue;

									for(int i = 0; i < count; i++)
									{
										appObjectElement element = targetList[i];

										if(element != null)
										{
											Vector3 pos = element.GetPos();

											float distance = Vector3.Distance(m_StartPos,pos);

											// Keeps the element nearest to the start position.
											if(distance < distanceMax)
											{
												distanceMax = distance;
												m_TargetPos = pos;
											}
										}
									}
								}
								else
								{
									// The first match with an owner wins, and the owner's position
									// is used.
									for(int i = 0; i < count; i++)
									{
										appObjectElement element = targetList[i];

										if(element != null && element.RefId == m_TargetObjectRefID)
										{
											appObject obj = element.GetOwner();

											if(obj != null)
											{
												m_TargetPos = obj.GetPos();
												break;
											}
										}
									}
								}
							}
						}
						else
						{
							// Without a special target, TargetPos is treated as relative to the
							// current area.
							Vector3 areaOffset = info.offset + info.start;

							m_TargetPos = areaOffset + m_TargetPos;
						}

						m_TargetFinalPos = m_TargetPos  + m_TargetOffset;

						// z is copied from the start so the move stays in its starting plane.
						m_TargetFinalPos.z = m_StartPos.z;
						m_TargetPos.z = m_StartPos.z;
					}
				}

				// モードを戦闘用へ変更
				boss.SetBattleModeParam(m_IsFlip);
				// 奈落に落ちてしまうから
				boss.SetFall(false);
			}
		}

		PlayStepAnimation(STEP.START);
	}
}
