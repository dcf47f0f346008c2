/*
 * Air attack on top of the multi attack machine. It plays one clip in ONEOF mode at the
 * parameter's speed, takes its base attack id from ATTACKID_JUMP, and reports the JUMP damage
 * type. Before the shared update it forces FALL when the floor is hit. After the update it keeps a
 * forward jump moving along the display direction. Ending the action clears ignore-gravity and
 * resets gravity.
 */
using System;

/// <summary>
/// Action(Multi). 空中攻撃.
/// </summary>
public class appCharaAction_MultiJumpAttack : appCharaAction_MultiAttack
{
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appCharaAction_MultiJumpAttack(appChara owner) : base("jmpAttack", Type.JUMP_ATTACK, owner)
	{
		//! 空中攻撃.
		m_EnableJumpAtk = true;
	}

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appCharaAction_MultiJumpAttack(string name, appCharaAction.Type actType, appChara owner) : base(name, actType, owner)
	{
		//! 空中攻撃.
		m_EnableJumpAtk = true;
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override void Update()
	{
		//! 着地チェック.
		if(m_Owner.IsFloorHitResult() && m_Owner.RequestActionForce(Type.FALL)){
			// The landing check runs before base.Update, so on the frame of landing no attack
			// phase is advanced once FALL is accepted.
			return;
		}

		base.Update();

		// A forward jump keeps its horizontal travel in the facing direction at the forward jump
		// power.
		if(m_Owner.IsForwardJump()){
			m_Owner.SetMoveDirc(m_Owner.GetDispDirc());
			m_Owner.SetFowardSpeed(m_Owner.GetForwardJumpPow());
		}
	}

	protected override appObject.DamageType GetDamageType()
	{
		return(appObject.DamageType.JUMP);
	}
	
	/// <summary>
	/// 遷移要求チェック(動作中の更新に影響するため注意).
	/// </summary>
	public override bool IsActionChangeTo(appCharaAction.Type actionType)
	{
		if(!base.IsActionChangeTo(actionType)){
			return(false);
		}

		//! 攻撃アニメ再生中は着地・落下に遷移させない.
		if(actionType == Type.FALL){
			// FALL is refused while a non-NUT clip is still playing. It is allowed once that clip
			// ends or the owner is back at NUT.
			if(m_Owner.GetAnim() != appCharaAnim.NUT){
				if(!m_Owner.IsAnimEnd()){
					return(false);
				}
			}
		}

		return(true);
	}

	/// <summary>
	/// 遷移要求チェック(動作中の更新に影響するため注意).
	/// </summary>
	public override bool IsActionChangeFrom(appCharaAction.Type actionType)
	{
		if(!base.IsActionChangeFrom(actionType)){
			return(false);
		}
		
		return(true);
	}

	/// <summary>
	/// 基本攻撃ID取得.
	/// </summary>
	protected override string GetBaseAttackId()
	{
		return(appObject.ATTACKID_JUMP);
	}
	
	/// <summary>
	/// 攻撃アニメーション再生.
	/// </summary>
	protected override bool PlayAttackAnm(appObject.AttackParam attackParam, bool combo)
	{
		// The plain anmName is used, so no "_start", "_loop" or "_end" clips are needed. A missing
		// clip logs an error and returns false.
		string anm = attackParam.param.anmName;

		//! アニメチェック.
		if(!m_Owner.HasAnim(anm)){
			appDebugMenu.LogError("攻撃モーションが存在しません > " + m_Owner.GetId() + ": anm=" + anm);
			return(false);
		}
		
		//! 攻撃動作モード.
		m_Mode = Mode.ONEOF;

		//! 連携クリア.
		m_Owner.ClearAttackCombo();

		//! 攻撃アニメ.
		m_Owner.PlayAnim(anm, attackParam.param.speed);

		return(true);
	}
	
	/// <summary>
	/// 開始イベント.
	/// </summary>
	public override void OnBegin()
	{
		base.OnBegin();
	}

	/// <summary>
	/// 終了イベント.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();
		
		//! 滞空終了.
		m_Owner.SetIgnoreGrv(false);
		// Gravity is restored whether or not the action changed it.
		m_Owner.ResetGravity();
	}

	/// <summary>
	/// アクションイベント.
	/// </summary>
	public override void OnAction(object obj)
	{
		base.OnAction(obj);
	}
}
