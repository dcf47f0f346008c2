/*
 * Moves the boss from its start position to a destination over a fixed duration along cubic
 * curves. OnBegin takes parameters from a pending forced-move request, which also switches the
 * animation to "run", or else from the work info. It records the start, destination, offsets,
 * duration and slopes. During LOOP, normalized time drives x with flat ends and y with configured
 * end slopes. Past the duration it snaps to the destination and plays END, whose animation end
 * returns to neutral.
 */
using UnityEngine;

public class appBossAction_MoveAirSpline : appBossAction {
	enum STEP {
		START,
		LOOP,
		END
	}

	float m_MoveTimer = 0.0f;
	float m_MoveTimerMax = 0.0f;
	float m_MoveDiffX = 0.0f;
	float m_MoveDiffY = 0.0f;
	float m_MoveStartSlope = 0.0f;
	float m_MoveEndSlope = 0.0f;
	Vector3 m_MoveOrgPos = Vector3.zero;
	Vector3 m_MoveDstPos = Vector3.zero;

	STEP step;

	public appBossAction_MoveAirSpline(appCharaBoss owner) : base("moveairspline", Type.MOVE_AIR_SPLINE, owner) { }
	public appBossAction_MoveAirSpline(string name, Type actType, appCharaBoss owner) : base(name, actType, owner) { }

	/// <summary>
	/// A cubic that returns 0 at t=0 and v1 at t=1, with slope v0r at the start and v1l at the end.
	/// </summary>
	float CalculateFunctionCurve0_1(float t, float v0r, float v1l, float v1) {
		float ct = t - 1.0f;
		return ( t * v1l + ct * v0r ) * ct * t + t * t * ( ct + ct - 1.0f ) * -v1;
	}
	/// <summary>
	/// Eases in and out with zero end slopes, as v1·(3t²−2t³). For example, t=0.25 and v1=8 give
	/// 1.25.
	/// </summary>
	float CalculateFunctionCurve0_1(float t, float v1) {
		float ct = t - 1.0f;
		return t * t * ( ct + ct - 1.0f ) * -v1;
	}


	public override void Update() {
		base.Update();

		if(step == STEP.LOOP) {
			m_MoveTimer += sysTimerManager.DeltaTime;

			if(m_MoveTimer <= m_MoveTimerMax) {
				// For example, a duration of 2 at elapsed 0.5 gives param 0.25.
				float param = m_MoveTimer / m_MoveTimerMax;
				if(1.0f < param) {
					param = 1.0f;
				}

				Vector3 next = m_MoveOrgPos + (new Vector3( CalculateFunctionCurve0_1(param, m_MoveDiffX),
				                                            CalculateFunctionCurve0_1(param, m_MoveStartSlope, m_MoveEndSlope, m_MoveDiffY),
				                                            0.0f));

				m_Owner.SetPos(next);
			} else {
				m_Owner.SetPos(m_MoveDstPos);
				PlayStepAnimation(STEP.END);
			}
		}

		// アニメーションの終了
		if(m_Owner.IsAnimEnd()) {
			switch(step) {
			case STEP.START:	PlayStepAnimation(STEP.LOOP);	break;
			case STEP.END:
				boss.RequestActionNeutral();
				boss.ForcetHitUpdate();
				break;
			}
		}
	}
	
	void PlayStepAnimation(STEP req_step) {
		step = req_step;

		string[] suffix = { "_start", "_loop", "_end"};
		
		string animName = m_AnmName + suffix[(int)step];
		if(m_Owner.HasAnim(animName)) {
			m_Owner.PlayAnim(animName, 1.0f);
		}
	}
	
	public override void OnBegin() {
		base.OnBegin();

		appBossActionWorkInfoParam.MoveAirSplineParam moveAirSplineParam = null;

		// 強制移動リクエストされていたら
		if(boss.ForceMoveFlag) {
			// The flag is cleared at once, so a forced move is used by one OnBegin only.
			boss.ForceMoveFlag = false;
			moveAirSplineParam = boss.ForceMove;
			// 歩行モーション仮置き
			m_AnmName = "run";

		} else {// 強制移動でなければ
			// ワーク情報取得
			appBossActionWorkInfo work = GetWork() as appBossActionWorkInfo;
			
			if(work != null) {
				moveAirSplineParam = work.actParam as appBossActionWorkInfoParam.MoveAirSplineParam;
			}
		}


		if(moveAirSplineParam != null && moveAirSplineParam.moveParam != null) {
			Vector3 start = m_Owner.GetPos();
			m_MoveTimer = 0.0f;
			m_MoveOrgPos = start;
			m_MoveDstPos = moveAirSplineParam.GetMoveDstPos(start, bossActGrp.appearPos);

			// The "speed" value is used as the duration in DeltaTime units, so larger values move
			// more slowly.
			m_MoveTimerMax = moveAirSplineParam.moveParam.speed;
			m_MoveDiffX = m_MoveDstPos.x - start.x;
			m_MoveDiffY = m_MoveDstPos.y - start.y;
			m_MoveStartSlope = moveAirSplineParam.moveParam.startSlope;
			m_MoveEndSlope = moveAirSplineParam.moveParam.endSlope;
		}

		// The START step runs even when no parameters were found.
		PlayStepAnimation(STEP.START);
	}
}
