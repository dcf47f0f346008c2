/*
 * Moves a boss along a straight line through the air in three steps. START plays an animation,
 * LOOP moves, and END plays an animation and then requests neutral. OnBegin gets a destination and
 * move vector from the parameters and converts the distance into a time budget. During LOOP the
 * position advances by the vector scaled by DeltaFall. LOOP ends when that budget runs out or when
 * the boss hits the floor while descending.
 */
using UnityEngine;

public class appBossAction_MoveAir : appBossAction {
	enum STEP {
		START,
		LOOP,
		END
	}
	Vector3 m_MoveVector = Vector3.zero;
	Vector2 m_MoveDstPos = Vector2.zero;
	float m_MoveTimer = 0.0f;

	STEP step;

	public appBossAction_MoveAir(appCharaBoss owner) : base("moveair", Type.MOVE_AIR, owner) { }
	public appBossAction_MoveAir(string name, Type actType, appCharaBoss owner) : base(name, actType, owner) { }

	public override void Update() {
		base.Update();

		if(step == STEP.LOOP) {
			Vector3 pos = m_Owner.GetPos();

			bool hitFlag = boss.GetFloorHitResult().isHit;
			float deltaFall = sysTimerManager.DeltaFall;
			if(hitFlag == false){
				m_Owner.SetPos(pos + (m_MoveVector * deltaFall));
			} else {
				// On a floor hit, the boss is nudged up by 0.2 instead of moving along the vector.
				m_Owner.SetPosY(pos.y + 0.2f);	// 地上に出っぱなしだと、とれないので。
			}

			// タイマー
			m_MoveTimer -= sysTimerManager.DeltaTime;

			// 下方向に移動していたら床にぶち当たったら
			if((hitFlag == true && m_MoveVector.y < 0.0f) || 
			   m_MoveTimer <= 0.0f) {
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

		// The index follows STEP order, so reordering the enum changes which suffix each step
		// plays.
		string[] suffix = { "_start", "_loop", "_end"};

		string animName = m_AnmName + suffix[(int)step];
		if(m_Owner.HasAnim(animName)) {
			m_Owner.PlayAnim(animName, 1.0f);
		}
	}
	
	public override void OnBegin() {
		base.OnBegin();

		appBossActionWorkInfo work = GetWork() as appBossActionWorkInfo;

		if(work != null) {
			appBossActionWorkInfoParam.MoveAirParam moveAirParam = work.actParam as appBossActionWorkInfoParam.MoveAirParam;

			if(moveAirParam != null && moveAirParam.moveParam != null) {
				Vector3 start = m_Owner.GetPos();

				m_MoveDstPos = moveAirParam.GetMoveDstPos(start, bossActGrp.appearPos, ref m_MoveVector);

				float vectorMag = m_MoveVector.magnitude;
				// Timer = distance × 0.033333335 ÷ vector length. For example, distance 6 and
				// length 0.2 give 1.0. A zero vector gives 0, so LOOP ends on its first frame.
				m_MoveTimer = (0.0f >= vectorMag) ? 0.0f : ((m_MoveDstPos - (Vector2)start).magnitude * 0.033333335f) / vectorMag;
			}
		}

		PlayStepAnimation(STEP.START);
	}
}
