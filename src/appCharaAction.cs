/*
 * Base for character actions: each one binds an action Type to an owning appChara and keeps a
 * typed reference when the owner is a multiplayer character. The base callbacks OnBegin,
 * OnUpdateOperation, OnUpdate, OnChanged and OnEnd forward to the owner's hooks and to the
 * overridable UpdateOperation and Update, and fall back to NUT while the owner's action is paused.
 * Attack setup runs from GetBaseAttackId through GetAttackId, which tries a weapon-level variant,
 * to SetAttackInfo, which applies special-parameter substitution, writes the owner's attack info
 * and optionally plays the animation.
 */
using UnityEngine;

using FullInspector;

public class appCharaAction : sysActionBase
{
	public enum Type
	{
		NONE = 0,
		NUT,
		RUN,
		DASH,
		RUNRESET,
		BACKSTEP,
		ATTACK,
		CHARGEATTACK,
		CRITICAL,
		COUNTER,
		DAMAGE,
		NOCKBACK,
		BLOW,
		CONDITION_DAMAGE,
		DEAD,
		ANGER,
		START,
		GUARD,
		JUMP,
		FALL,
		UNIQUE_ATTACK,
		JUMP_ATTACK,
		REVIVE,
		WIN,
		AIR_SWAP,
		AIR_LANDING,
		JUMP_COMBO_ATTACK,
		POSRESET,
		OPEN_GATE,
		MAX,

		// 別名
		IDLE = NUT,
		JUMP_END = FALL,
		ERASE = DEAD,
		__END__ = MAX,
	};

	protected appChara m_Owner;
	protected appCharaMultiPlayer m_OwnerMulti;


	public appCharaAction(string name, Type type, appChara owner) : base((int)type, name)
	{
		m_Owner = owner;
		// Null when the owner is not an appCharaMultiPlayer; MultiPlayer_UpdateMove returns false
		// at once in that case.
		m_OwnerMulti = owner as appCharaMultiPlayer;
	}

	public Type actionType
	{
		get { return (Type)type; }
	}

	public override bool Initialize(sysActionController controller)
	{
		if (!base.Initialize(controller)) { return false; }

		return true;
	}

	public override void Release()
	{
		base.Release();
	}

	public virtual bool UpdateOperation()
	{
		return false;
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Steers a multiplayer character along x only toward its move point, in three bands: beyond
	/// 0.2 it runs at boosted speed, between 0.05 and 0.2 it creeps by a direct velocity, and
	/// within 0.05 it returns false and leaves movement alone.
	/// </summary>
	protected virtual bool MultiPlayer_UpdateMove(string animId)
	{
		if (m_OwnerMulti == null) { return false; }

		// 目的地
		Vector3 dstPos = m_OwnerMulti.GetMovePoint();
		// 現在位置
		Vector3 nowPos = m_OwnerMulti.GetPos();
		float speedRate = 1.0f;
		float dstPosX;

		dstPosX = dstPos.x;

		float disX = dstPosX - nowPos.x;

		// playerと極力近づく
		if (Mathf.Abs(disX) > 0.2f)
		{
			if (!string.IsNullOrEmpty(animId))
			{
				if (m_OwnerMulti.GetAnim() != animId)
				{
					m_OwnerMulti.PlayAnim(animId, 1.0f, true);
				}
			}

			if (disX > 0)
			{
				m_OwnerMulti.SetMoveDircRight();
			}
			else
			{
				m_OwnerMulti.SetMoveDircLeft();
			}

			// Speed grows linearly past the 0.2 band: a gap of 1.2 gives 1 + 1.0 * 0.8 = 1.8 times
			// the owner's move speed.
			float add = 1.0f + (Mathf.Abs(disX) - 0.2f) * 0.8f;
			speedRate *= add;

			float myMoveSpeed = m_Owner.GetMoveSpeed() * speedRate;

			// DASHと衝突してしまう場合のケア
			if (animId != appCharaAnim.DASH)
			{
				// Animation speed follows 80% of the boosted move speed, except for DASH, whose
				// playback rate is left as it is.
				m_OwnerMulti.SetAnimSpeedFromMoveSpeed(myMoveSpeed * 0.8f);
			}

			m_OwnerMulti.SetFowardSpeed(myMoveSpeed);

			return true;
		}
		else if (Mathf.Abs(disX) > 0.05f)
		{
			if (m_OwnerMulti.GetAnim() != animId)
			{
				m_OwnerMulti.PlayAnim(animId, 1.0f, true);
			}

			// Velocity is 10% of the remaining gap, so a 0.1 gap gives 0.01 and the character
			// eases in.
			Vector3 moveVelocity = new Vector3(disX * 0.1f, 0, 0);
			m_OwnerMulti.SetMoveVct(moveVelocity);

			return true;
		}
		else
		{
			return false;
		}
	}

	protected virtual string GetBaseAttackId()
	{
		return m_Owner.GetAttackId();
	}

	// 武器Lvを考慮したAttackIDを返す
	protected virtual string GetAttackId()
	{
		string _attackId = GetBaseAttackId();

		if (_attackId == null) { return null; }

		appTeamPlayer.Operation operation = m_Owner.GetPlayerOperation();
		if(operation != null)
		{
			// 武器Lvを見てキャラ攻撃IDを決める
			int weaponLv = operation.GetWeaponLv(m_Owner.GetWeaponType());
			if (m_Owner.condition.HasType(appCondition.Type.WEAPON_LV_MAX))
			{
				weaponLv = appTeamPlayer.Operation.WEAPON_LV_SPECIAL;
			}
			// A base id "atk" at weapon level 3 becomes "atk_lv3"; the WEAPON_LV_MAX condition
			// swaps in WEAPON_LV_SPECIAL, and the variant is used only if IsAttackParam finds data
			// for it.
			string lvAttackId = _attackId + "_lv" + weaponLv;
			if (IsAttackParam(lvAttackId))
			{
				return lvAttackId;
			}
		}

		// レベル別のは技データがない場合レベルなしで返す
		return _attackId;
	}

	public bool IsAttackParam(string attackId)
	{
		// Applies the same special-parameter substitution as SetAttackInfo, so an id counts as
		// present when its replacement has attack data.
		if (string.IsNullOrEmpty(attackId)) { return false; }

		// スペシャルパラメータでの差し替え
		appSpecialParam specialParam = m_Owner.GetSpecialParam();
		if (specialParam != null)
		{
			appSpecialParam.Attack specialAttack = specialParam.GetAttack(attackId);
			if (specialAttack != null)
			{
				attackId = specialAttack.attackId;
			}
		}

		if (m_Owner.GetAttackParam(attackId) == null) { return false; }

		return true;
	}

	/// <summary>
	/// On combo the work string names an alternative clip; without it the attack's own clip plays
	/// after combo playback is cleared. Fails only when that fallback clip is missing.
	/// </summary>
	protected virtual bool PlayAttackAnm(appObject.AttackParam attackParam, bool combo)
	{
		// コンボ時のモーション特別処理
		bool comboAnm = false;
		if (combo)
		{
			string anmName = GetWorkString();
			if (!string.IsNullOrEmpty(anmName) && m_Owner.HasAnim(anmName))
			{
				comboAnm = true;
				m_Owner.PlayAnim(anmName, attackParam.param.speed);
			}
		}

		if (!comboAnm)
		{
			if (!m_Owner.HasAnim(attackParam.param.anmName))
			{
				return false;
			}

			// アニメの再生情報をクリアする
			m_Owner.ClearAttackCombo();
			m_Owner.PlayAnim(attackParam.param.anmName, attackParam.param.speed);
		}

		return true;
	}
	
	public virtual appObject.AttackParam SetAttackInfo(appObject.DamageType damageType, string attackId, bool motionChange)
	{
		appObject.AttackParam attackParam = null;

		// 攻撃情報を初期化
		m_Owner.ClearAttackInfo();

		// Attack info is cleared before this check, so an empty id still leaves the owner without
		// attack info.
		if (string.IsNullOrEmpty(attackId)) { return null; }

		// スペシャルパラメータでの差し替え
		appSpecialParam specialParam = m_Owner.GetSpecialParam();
		appSpecialParam.Attack specialAttack = null;
		if (specialParam != null)
		{
			specialAttack = specialParam.GetAttack(attackId);
			if (specialAttack != null)
			{
				attackId = specialAttack.attackId;
			}
		}

		// AttackParamを取得する
		attackParam = m_Owner.GetAttackParam(attackId);
		if (attackParam == null) { return null; }

		// 攻撃情報を設定する
		if (specialParam != null)
		{
			// This overload is taken whenever the owner has special parameters, even if
			// specialAttack stayed null for this id.
			m_Owner.SetAttackInfo(damageType, specialAttack, attackParam, m_Owner.attackHit);
		}
		else
		{
			m_Owner.SetAttackInfo(damageType, attackParam, m_Owner.attackHit);
		}

		// アニメーションを再生する
		if (motionChange)
		{
			// With motionChange false the caller plays its own animation. A missing clip returns
			// null here, but the attack info is already set.
			if (!PlayAttackAnm(attackParam, false))
			{
				return null;
			}
		}

		return attackParam;
	}

	public virtual appObject.AttackParam SetAttackInfo(appObject.DamageType damageType, string attackId)
	{
		return SetAttackInfo(damageType, attackId, true);
	}

	public virtual bool IsActionChangeTo(Type actionType)
	{
		if (m_Owner == null) { return false; }
		return base.IsActionChangeTo((int)actionType);
	}

	/// <summary>
	/// The int override casts and calls the virtual Type version so subclasses see the enum; that
	/// version calls the sysActionBase int check, so the pair does not recurse.
	/// </summary>
	override public bool IsActionChangeTo(int actionType)
	{
		if (m_Owner == null) { return false; }
		return IsActionChangeTo((Type)actionType);
	}

	public virtual bool IsActionChangeFrom(Type actionType)
	{
		if (m_Owner == null) { return false; }
		return base.IsActionChangeFrom((int)actionType);
	}

	override public bool IsActionChangeFrom(int actionType)
	{
		if (m_Owner == null) { return false; }
		return IsActionChangeFrom((Type)actionType);
	}

	public virtual bool IsUpdatePause()
	{
		if (m_Owner != null)
		{
			// Animationが停止している
			if (m_Owner.IsActionPause()) { return true; }
		}
		return false;
	}

	public override void OnBegin()
	{
		base.OnBegin();
		if (m_Owner != null)
		{
			m_Owner.OnActionBegin(type);
		}
	}

	public override void OnChanged()
	{
		base.OnChanged();
		if (m_Owner != null)
		{
			m_Owner.ClearHitStop();
			// オンライン通知
			if (!m_Owner.IsActionPause() && m_Owner.isAlly && m_Owner.isLocalObject && !m_Owner.isKobun)
			{
				// Only local, non-paused, allied characters that are not isKobun send the new
				// action to other clients.
				SendAction();
			}
		}
	}

	public override bool OnUpdateOperation()
	{
		// The base handling takes precedence; UpdateOperation runs only when it returned false and
		// the owner is not paused.
		if (base.OnUpdateOperation()) { return true; }

		if (m_Owner == null || IsUpdatePause()) { return false; }
		return UpdateOperation();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		if (m_Owner == null || IsUpdatePause())
		{
			// Checked so that a paused character already in NUT does not request NUT again each
			// update.
			if (actionType != Type.NUT)
			{
				m_Owner.RequestAction(Type.NUT);
			}
		}
		else
		{
			Update();
		}
	}

	public override void OnEnd()
	{
		if (m_Owner != null)
		{
			m_Owner.OnActionEnd(type);
		}
	}

	#region Mult
	public virtual void SendAction()
	{
		// Sends the numeric action type to the OTHERS receiver group through the battle event
		// channel.
		appBattleEvent.instance.ObjectAction( appBattleEvent.ReceiverGroup.OTHERS, m_Owner.elementBase, (int)actionType);
	}
	#endregion
};
