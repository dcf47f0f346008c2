/*
 * Air combo attack on the multi attack machine. It plays one clip in ONEOF mode at half animation
 * rate, takes its base attack id from ATTACKID_JUMP, and reports the JUMPCOMBO damage type. The
 * owner ignores gravity from OnBegin to OnEnd, so it hangs in the air. Unlike the jump attack, it
 * has no landing check and no forward motion.
 */
using System;

/// <summary>
/// Action(Multi). 空中攻撃.
/// </summary>
public class appCharaAction_MultiJumpComboAttack : appCharaAction_MultiAttack
{
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appCharaAction_MultiJumpComboAttack(appChara owner) : base("jmpComboAttack", Type.JUMP_COMBO_ATTACK, owner)
	{
		//! 継続.
		m_FlagSame = true;

		//! 空中攻撃.
		m_EnableJumpAtk = true;
	}

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appCharaAction_MultiJumpComboAttack(string name, appCharaAction.Type actType, appChara owner) : base(name, actType, owner)
	{
		//! 継続.
		m_FlagSame = true;

		//! 空中攻撃.
		m_EnableJumpAtk = true;
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	public override void Update()
	{
		base.Update();
	}

	protected override appObject.DamageType GetDamageType()
	{
		return(appObject.DamageType.JUMPCOMBO);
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
		// The plain anmName is used, without the split-clip suffixes. A missing clip logs an error
		// and returns false.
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
		// Sets the animation speed rate to 0.5 after the clip starts at the parameter's speed.
		m_Owner.SetAnimSpeedRate(0.5f);

		return(true);
	}
	
	/// <summary>
	/// 開始イベント.
	/// </summary>
	public override void OnBegin()
	{
		// This runs after base.OnBegin, even when that found no attack parameters and requested
		// NUT. OnEnd turns it off again.
		base.OnBegin();
		
		//! 滞空設定.
		m_Owner.SetIgnoreGrv(true);
	}

	/// <summary>
	/// 終了イベント.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();
		
		//! 滞空終了.
		m_Owner.SetIgnoreGrv(false);
	}

	/// <summary>
	/// アクションイベント.
	/// </summary>
	public override void OnAction(object obj)
	{
		base.OnAction(obj);
	}
}
