/*
 * Drives a character's run action each frame. First it checks cancel conditions (wall, no floor,
 * too far ahead of the group lead), then attack and dash input, then auto attack. Allies then get
 * a speed factor that depends on how far they are from their group slot, followed by the
 * animation, speed, facing and foot smoke. UpdateAttack and UpdateAttackAuto share m_AttackReset
 * and m_MoveTime with Update. Update must clear m_AttackReset before calling UpdateAttack, and
 * UpdateAttackAuto reads the value UpdateAttack left.
 */
using UnityEngine;

public class appCharaAction_Run : appCharaAction {
	/// <summary>
	/// Clip played while grounded; PlayAnim falls back to RUN if the owner lacks it.
	/// </summary>
	protected string m_AnimId = appCharaAnim.RUN;
	protected bool m_Effect;
	/// <summary>
	/// Seconds spent running this time; it is reset on begin and whenever an attack or cancel takes
	/// over, and it gates the dash after RUN2DASH_TIME.
	/// </summary>
	protected float m_MoveTime;
	/// <summary>
	/// The 1.5 default is overwritten in Initialize by the LRANGE_CHECK_DIST constant.
	/// </summary>
	protected float m_Range = 1.5f;
	protected bool m_Smoke;
	/// <summary>
	/// Attack-wait threshold drawn per instance in Initialize: 0.8 to 1.2 for long range, 0.35 to
	/// 0.65 otherwise.
	/// </summary>
	protected float m_TimeLimit;

	/// <summary>
	/// Set while the owner's attack wait time is below m_TimeLimit; in that state attacks are held
	/// back and the owner stands in the wait pose.
	/// </summary>
	protected bool m_AttackReset;

	public appCharaAction_Run (appChara owner)
		: base("run", appCharaAction.Type.RUN, owner)
	{
	}

	public appCharaAction_Run (string name, appCharaAction.Type actType, appChara owner)
		: base(name, actType, owner)
	{
	}

	public override bool Initialize (sysActionController controller)
	{
        if (base.Initialize(controller) == false)
            return false;


		if (m_Owner.GetRangeType() == appCommonParam.RangeType.LONG) {
			m_TimeLimit = m_Owner.Random.Range (0.8f, 1.2f);
		} else {
			m_TimeLimit = m_Owner.Random.Range (0.35f, 0.65f);
		}
		m_Range = appCommonParam.GetConstFloat (appCommonParam.Category.GAME, appCommonParam.LRANGE_CHECK_DIST);
		return true;
	}

	public override void Release ()
	{
        base.Release();
	}

	public override bool UpdateOperation ()
	{
		// Maps stop, guard, backstep and jump input to their actions; it returns true only when
		// the request is accepted, so a refused request falls through to the next check.
		appObject.OperationType operationType = m_Owner.element.GetOperationType();
		if (operationType == appObject.OperationType.STOP) {
			if (m_Owner.RequestAction (appCharaAction.Type.NUT) == true) {
				return true;
			}
		}
		
		if (operationType == appObject.OperationType.GUARD) {
			if (m_Owner.RequestAction (appCharaAction.Type.GUARD) == true) {
				return true;
			}
		}

		if (appObjectUtil.IsBackStep (operationType)) {
			if (m_Owner.RequestAction (appCharaAction.Type.BACKSTEP) == true) {
				return true;
			}
		} 
			if (operationType == appObject.OperationType.JUMP) {
				if (m_Owner.RequestAction (appCharaAction.Type.JUMP) == true) {
					return true;
				}
			}

		return false;
	}

	public override void Update ()
	{
		base.Update ();
        appObject.OperationType operationType = m_Owner.element.GetOperationType();
		
		// A cancel that switched to NUT ends this frame before any movement is applied.
		if (IsCancelCheck ()) {
			m_MoveTime = 0.0f;
			return;
		}
		int posIndex = -1;
		if (m_Owner.isAlly == true) {
			posIndex = m_Owner.GetPlayer().GetGroupPosIndex(m_Owner.element);
		}

		m_AttackReset = false;
		if (UpdateAttack (operationType, posIndex)) {
			m_MoveTime = 0.0f;
			return;
		}

		float speedParam = 1.0f;
		if (m_Owner.isAlly == true) {
			if( UpdateAttackAuto (operationType, posIndex)){
				m_MoveTime = 0.0f;
				return;
			}

			// Allowed lag behind the slot is twice m_Range, never below 1. Example with m_Range
			// 1.5: orizinDist is 3. Moving right with the slot 5 ahead (dist 5) gives speed 1 + (5
			// - 3) = 3.
			float orizinDist = m_Range * 2;
			
			float groupPosX = m_Owner.GetPlayer().GetGroupPosX(m_Owner.element);
			float dist = groupPosX - m_Owner.GetPos().x;
			if (orizinDist < 1) {
				orizinDist = 1;
			}
			if (operationType == appObject.OperationType.MOVE_RIGHT || operationType == appObject.OperationType.DASH_RIGHT
				|| operationType == appObject.OperationType.ATTACK_1 ) {
				if (dist > orizinDist){
					float speed = 1 + ( Mathf.Abs(dist) - orizinDist ) * 1;
					speedParam *= speed;
				}
				else{
					// When the character is past its slot, non-dash runs slow down by 0.2 per
					// unit, floored at 0.5. Example: dist -2 gives 0.6, and dist -4 gives 0.2,
					// which is clamped to 0.5.
					if (dist < 0) {
						if (m_Type != (int)Type.DASH) {
							float speed = 1 - Mathf.Abs (dist) * 0.2f ;
							if (speed < 0.5f) {
								speed = 0.5f;
							}
							speedParam *= speed;
						}
					}
				}
			} else {
				if (dist < -orizinDist){
					float speed = 1 + ( Mathf.Abs(dist) - orizinDist ) * 1;
					speedParam *= speed;
				}
				else{
					if (dist > 0) {
						if (m_Type != (int)Type.DASH) {
							float speed = 1 - Mathf.Abs (dist) * 0.2f;
							if (speed < 0.5f) {
								speed = 0.5f;
							} else if(speed > 1.0f){
								speed = 1.0f;
							}
							speedParam *= speed;
						}
					}
				}
			}
		}
		PlayAnim();
		UpdateSpeed (speedParam);
		
		if (operationType == appObject.OperationType.MOVE_RIGHT || operationType == appObject.OperationType.DASH_RIGHT) {
			m_Owner.SetDispDircRight ();
		} else if (operationType == appObject.OperationType.MOVE_LEFT || operationType == appObject.OperationType.DASH_LEFT) {
			m_Owner.SetDispDircLeft ();
		}
		// Movement always follows the facing, so neutral input keeps the previous direction.
		m_Owner.SetMoveDirc(m_Owner.GetDispDirc());



		// Smoke is emitted once per animation loop: m_Smoke blocks repeats until the loop ends and
		// clears it for the next pass.
		if (m_Owner.isGroundMode && m_Owner.GetAnim () == m_AnimId) {
			if(m_Smoke == false){
				m_Smoke = true;
				m_Owner.CreateEffect_FootSmoke ();
			}
			if( m_Owner.IsAnimLoopEnd () ){
				m_Smoke = false;
			}
		}
		
		m_MoveTime += sysTimerManager.DeltaTime;
	}

	protected virtual bool UpdateAttack(appObject.OperationType operationType, int posIndex)
	{
		// While the wait time is below the limit, the wait timer is advanced here instead of
		// attacking.
		if (m_Owner.GetAttackWaitTime () < m_TimeLimit) {
			m_AttackReset = true;
		}
		if (m_AttackReset == true) {
			m_Owner.UpdateAttackWaitTime ();
		}
		
		// The group lead (posIndex 0) earns the dash attack after running past RUN2DASH_TIME.
		// m_Effect limits the chance effect, which is sent through the player's CallObject, to
		// once per run.
		if ((m_Effect == false) && (m_Owner.HasDashAttack () == true)) {
			if (posIndex == 0) {
				if (m_MoveTime > appCommonParam.RUN2DASH_TIME) {
					m_Owner.SetDashAttack (true);
					appTeamPlayer player = m_Owner.GetPlayer ();
					if (player != null) {
						m_Effect = true;
						player.CallObject (new System.Action<appObject>((obj) => { obj.CreateEffect_Chance("Eff_action_chance", null, obj.GetDispDirc()); } ));
					}
				}
			}
		}
		if (appObjectUtil.IsAttack (operationType)) {
			if (m_Owner.isAlly == true) {
				if (m_Owner.HasDashAttack () == true) {
					// The lead dashes on its own timer, while followers dash only when the group's
					// top object is already dashing.
					if ((posIndex == 0)) {
						if (m_MoveTime > appCommonParam.RUN2DASH_TIME) {
							if (m_Owner.RequestAction (appCharaAction.Type.DASH) == true) {
								return true;
							}
						}
					} else {
						appObject topObject = m_Owner.GetPlayer ().GetGroupTopObject ();
						if (topObject != null) {
							if (topObject.IsAction (appCharaAction.Type.DASH)) {
								if (m_Owner.RequestAction (appCharaAction.Type.DASH) == true) {
									return true;
								}
							}
						}
					}
				}

				// Long-range followers attack only when not waiting and when their x is beyond
				// their slot (dist below 0). A long-range lead that is waiting holds the wait pose
				// and returns true, so Update skips movement for that frame.
				if (m_Owner.GetRangeType () == appCommonParam.RangeType.LONG) {
					if (posIndex > 0) {
						if (m_AttackReset == false) {
							float orizinDist = 0.0f;
							float groupPosX = m_Owner.GetPlayer ().GetGroupPosX (m_Owner.element);
							float dist = groupPosX - m_Owner.GetPos ().x;
							if (dist < orizinDist) {
								if(m_Owner.RequestAttackAction ()){
									return true;
								}
							}
						}
					} else {
						if (m_AttackReset == true) {
							if (m_Owner.GetAnim () != appCharaAnim.NUT) {
								m_Owner.PlayAnim (appCharaAnim.NUT);
							}
							return true;
						} else {
							if (m_Owner.RequestAttackAction ()) {
								return true;
							}
						}
					}
				} else {
					// A waiting short-range follower holds position once it is more than 0.1 past
					// its slot, and a waiting lead holds at once. A follower behind its slot keeps
					// running.
					if (m_AttackReset == true) {
						if (posIndex > 0) {
							float groupPosX = m_Owner.GetPlayer ().GetGroupPosX (m_Owner.element);
							float dist = groupPosX - m_Owner.GetPos ().x;
							if (dist < -0.1f) {
								if (m_Owner.GetAnim () != appCharaAnim.NUT) {
									m_Owner.PlayAnim (appCharaAnim.NUT);
								}
								return true;
							}
						} else {
							if (m_Owner.GetAnim () != appCharaAnim.NUT) {
								m_Owner.PlayAnim (appCharaAnim.NUT);
							}
							return true;
						}
					}

					if (m_Owner.RequestAttackAction ()) {
						return true;
					}
				}
			} else {
				// Non-allies skip the group rules and request an attack directly.
				if (m_Owner.RequestAttackAction () == true) {
					return true;
				}
			}
		}
		
		return false;
	}
	protected virtual bool UpdateAttackAuto(appObject.OperationType operationType, int posIndex)
	{
		// Auto attack works like pressing attack: the operation type is forced to ATTACK_1 before
		// the request. Allies that are waiting hold the wait pose instead.
		if (m_Owner.IsAutoAttack ()) {
			if (m_Owner.isAlly == true) {
				if (m_AttackReset == true) {
					if (m_Owner.GetAnim () != appCharaAnim.NUT) {
						m_Owner.PlayAnim (appCharaAnim.NUT);
					}
					return true;
				}
				
				m_Owner.element.SetOperationType (appObject.OperationType.ATTACK_1);
				if (m_Owner.RequestAttackAction () == true) {
					return true;
				}
				
			} else {
				m_Owner.element.SetOperationType (appObject.OperationType.ATTACK_1);
				if (m_Owner.RequestAttackAction () == true) {
					return true;
				}				
			}
		}
		return false;
	}
	
	public virtual void PlayAnim ()
	{
		if (m_Owner.isGroundMode) {
			if (m_Owner.HasAnim (m_AnimId) == true) {
				// The clip is restarted only when it differs from the current one, so calling this
				// every frame keeps the loop running.
				if (m_Owner.GetAnim () != m_AnimId) {
					m_Owner.PlayAnim (m_AnimId, 1.0f, true);
				}
			} else {
				if (m_Owner.GetAnim () != appCharaAnim.RUN) {
					m_Owner.PlayAnim (appCharaAnim.RUN, 1.0f, true);
				}
			}
		}
		else{
			if (m_Owner.GetAnim () != appCharaAnim.JUMP_AIR) {
				m_Owner.PlayAnim (appCharaAnim.JUMP_AIR);
			}
		}
	}
	public virtual void UpdateSpeed (float speed)
	{
		// Final speed is the base move speed times the distance factor and the owner's
		// acceleration; the animation rate follows it only on the ground.
		float moveSpeed = m_Owner.GetMoveSpeed () * speed * m_Owner.Accel ();
		if (m_Owner.isGroundMode == true) {
			m_Owner.SetAnimSpeedFromMoveSpeed (moveSpeed);
		}
		m_Owner.SetFowardSpeed (moveSpeed);

	}


	public	 override bool IsActionChangeTo (appCharaAction.Type actionType)
	{
		if (base.IsActionChangeTo (actionType) == false) {
			return false;
		}
		
		return true;
	}
	public override bool IsActionChangeFrom (appCharaAction.Type actionType)
	{
		if (base.IsActionChangeFrom (actionType) == false) {
			return false;
		}
		// Entering a run on the ground needs floor contact that is not marked STOP_MOVE.
		if (m_Owner.isGroundMode) {
			if (m_Owner.IsFloorHitResult () == false) {
				return false;
			}
			
			if (m_Owner.GetFloorHitResult().line.IsAttr (sysHitObject.GeoLine.Attr.STOP_MOVE)) {
				return false;
			}
		}

		// The wall is probed 1.25 body radii toward the input side; with neutral input, the plain
		// radius on the positive side is probed.
		float side = m_Owner.GetBodyRadius ();
		appObject.OperationType operationType = m_Owner.element.GetOperationType();
		if (operationType == appObject.OperationType.MOVE_RIGHT || operationType == appObject.OperationType.DASH_RIGHT) {
			side *= 1.25f;
		} else if (operationType == appObject.OperationType.MOVE_LEFT || operationType == appObject.OperationType.DASH_LEFT) {
			side *= -1.25f;
		}
		if (m_Owner.CheckHitWall (side) != null) {
			return false;
		}
		
		// Entry uses -0.5 while the cancel check uses 0.25, which gives a margin. Example: with
		// the lead at x 10, a long-range follower may start running only at x 9.5 or less, and it
		// is stopped once past 10.25.
		if (IsMoveForward (-0.5f) == false) {
			return false;
		}
		return true;
	}

	protected virtual bool IsCancelCheck ()
	{
		// Each cancel counts only if the NUT request is accepted; otherwise the next condition is
		// tried.
		if (m_Owner.IsWallHitResult () == true) {
			if (m_Owner.RequestAction (appCharaAction.Type.NUT)) {
				return true;
			}
		}

		if (m_Owner.isGroundMode) {
			if (m_Owner.IsFloorHitResult () == false) {
				if (m_Owner.RequestAction (appCharaAction.Type.NUT)) {
					return true;
				}
			}
		}
		if (IsMoveForward (0.25f) == false) {
			if (m_Owner.RequestAction (appCharaAction.Type.NUT)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only long-range ally followers are limited; a top position of Vector3.zero is read as no
	/// lead and allows movement.
	/// </summary>
	protected virtual bool IsMoveForward (float range)
	{
		if (m_Owner.isAlly == true) {
			int posIndex = -1;
			if (m_Owner.isAlly == true) {
				posIndex = m_Owner.GetPlayer().GetGroupPosIndex(m_Owner.element);
			}
			
			if (posIndex > 0) {
				if (m_Owner.GetRangeType () == appCommonParam.RangeType.LONG) {
					Vector3 top = m_Owner.GetPlayer().GetGroupTopPos (true);
					if (top != Vector3.zero) {
						if (m_Owner.GetPos ().x > top.x + range) {
							return false;
						}
					}
				}
			}
		}
		return true;
	}

	public override void OnBegin ()
	{
		base.OnBegin ();

		m_Effect = false;
		m_MoveTime = 0.0f;
		m_Smoke = false;

		// PlayAnim runs after the flags reset so the clip starts on entry rather than on the first
		// Update.
		PlayAnim();
		
		m_Owner.SetDashAttack (false);
		m_Owner.ResetOperationHoldTime ();
	}
	
	public override void OnEnd ()
	{
        base.OnEnd();
	}

}
