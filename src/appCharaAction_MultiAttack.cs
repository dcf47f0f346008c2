/*
 * Plays a networked character's ground attack as a phase machine. OnAction takes a battle event,
 * stores the move and attack points, applies any weapon level it carries, and keeps the attack id.
 * OnBegin uses that id to load the attack parameters and, in DIVIDE mode, works out how long the
 * loop clip should run. Update then steps DIVIDE through START, LOOP, END and WAIT, or ONEOF
 * through START and WAIT. WAIT hands control back to the NUT action. The jump subclasses reuse
 * this machine in ONEOF mode.
 */
using System;

/// <summary>
/// Action(Multi). 攻撃.
/// </summary>
public class appCharaAction_MultiAttack : appCharaAction
{
	/// <summary>
	/// 情報.
	/// </summary>
	protected appObject.AttackParam m_AttackParam = null;

	/// <summary>
	/// 動作モード.
	/// </summary>
	protected appCharaAction_MultiAttack.Mode m_Mode = Mode.DIVIDE;

	/// <summary>
	/// モード.
	/// </summary>
	protected enum Mode
	{
		/// <summary>
		/// Single clip: START waits for it to end, then goes to WAIT. The jump-attack subclasses
		/// set this in their PlayAttackAnm.
		/// </summary>
		ONEOF = 0,
		/// <summary>
		/// Split into "_start", "_loop" and "_end" clips. It is the initial value, and this class's
		/// PlayAttackAnm sets it whenever no combo clip is played.
		/// </summary>
		DIVIDE,
	};

	/// <summary>
	/// 攻撃ID.
	/// </summary>
	protected string m_AttackId = appObject.ATTACKID;

	/// <summary>
	/// フェーズ.
	/// </summary>
	protected appCharaAction_MultiAttack.Phase m_Phase = Phase.START;

	/// <summary>
	/// フェーズ.
	/// </summary>
	protected enum Phase
	{
		/// <summary>
		/// START waits for the opening clip, LOOP holds the loop clip until m_AttackLoop has
		/// elapsed, END waits for the end clip, and WAIT idles until m_AttackInterval before
		/// requesting NUT.
		/// </summary>
		START = 0,
		LOOP,
		END,
		WAIT,
	};

	/// <summary>
	/// 空中攻撃利用可能.
	/// </summary>
	protected bool m_EnableJumpAtk = false;
	
	/// <summary>
	/// 継続利用可能.
	/// </summary>
	protected bool m_EnableCombo = false;

	/// <summary>
	/// 攻撃スピードアップフラグ.
	/// </summary>
	protected bool m_AttackSpeedUp = false;

	/// <summary>
	/// 攻撃速度.
	/// </summary>
	protected float m_AttackSpeed = 1.0f;

	/// <summary>
	/// 攻撃時間.
	/// </summary>
	protected float m_AttackTime = 0.0f;

	/// <summary>
	/// 攻撃ループ.
	/// </summary>
	protected float m_AttackLoop = 0.0f;

	/// <summary>
	/// 攻撃間隔.
	/// </summary>
	protected float m_AttackInterval = 0.0f;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appCharaAction_MultiAttack(appChara owner) : base("attack", Type.ATTACK, owner)
	{
		m_FlagSame = true;
		
		m_EnableCombo = true;
	}

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appCharaAction_MultiAttack(string name, appCharaAction.Type actType, appChara owner) : base(name, actType, owner)
	{

	}

	/// <summary>
	/// 単発モードか.
	/// </summary>
	public bool isOneOf
	{
		get
		{
			return(m_Mode == Mode.ONEOF);
		}
	}

	public bool isDivide
	{
		get
		{
			return(m_Mode == Mode.DIVIDE);
		}
	}
	
	/// <summary>
	/// ユーザーの動作更新.
	/// </summary>
	public override bool UpdateOperation()
	{
		//! 要素が無ければ待機へ遷移.
		if(m_Owner.element == null && m_Owner.RequestAction(appCharaAction.Type.NUT)){
			// Returns true only when the owner has no element and the NUT request was accepted.
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	public override void Update()
	{
		base.Update();

		//! 空中状態なら待機にする.
		if(m_Owner.isAirMode){
			// A character in air mode does not carry on a ground attack and is handed to the idle
			// action straight away.
			m_Owner.RequestAction(appCharaAction.Type.NUT);
			return;
		}

		//! 攻撃情報が無ければ終了.
		if(m_AttackParam == null){
			// When OnBegin found no parameters, it has already requested NUT through
			// OnNullAttackParam; nothing here advances and movement is not updated.
			return;
		}

		//! 攻撃.
		if(isOneOf){
			switch(m_Phase){
			case Phase.START:
				// Only START is handled for ONEOF. A switch to WAIT made here falls through to the
				// WAIT check below in the same frame.
				if(Update_PhaseStartOneOf()){
					return;
				}
				break;
			}
		}else{
			switch(m_Phase){
			case Phase.START:
				if(Update_PhaseStartLoop()){
					return;
				}
				break;

			case Phase.LOOP:
				{
					// m_AttackTime was reset to 0 on entering LOOP, so this measures time spent in
					// the loop clip.
					m_AttackTime += sysTimerManager.DeltaTime;

					// With m_AttackLoop clamped to 0, the first LOOP frame goes straight to the
					// end clip.
					if(m_AttackTime >= m_AttackLoop){
						//! 攻撃ループ終了.
						m_Owner.PlayAnim(m_AttackParam.param.anmName + "_end", 1.0f);
						m_Phase = Phase.END;
					}
				}
				break;

			case Phase.END:
				{
					if(m_Owner.IsAnimEnd()){
						//! 攻撃終了.
						m_AttackTime = 0.0f;

						m_Owner.PlayAnim(appCharaAnim.NUT, 1.0f);
						m_Phase = Phase.WAIT;
					}
				}
				break;
			}
		}

		//! 待機.
		switch(m_Phase){
		// WAIT is shared by both modes. With m_AttackInterval left at 0 by OnBegin, the first WAIT
		// call already reaches the interval and requests NUT.
		case Phase.WAIT:
			{
				if(Update_PhaseWait()){
					return;
				}
			}
			break;
		}

		// Reached only when no step above returned early.
		MultiPlayer_UpdateMove(null);
	}

	/// <summary>
	/// [START]処理.
	/// </summary>
	public virtual bool Update_PhaseStartOneOf()
	{
		if(m_Owner.IsAnimEnd()){
			//! 攻撃終了.
			m_AttackTime = 0.0f;

			m_Owner.PlayAnim(appCharaAnim.NUT, 1.0f);
			m_Phase = Phase.WAIT;
		}

		// Always false, so Update goes on to the WAIT check in the same frame.
		return(false);
	}

	/// <summary>
	/// [START]ループ処理.
	/// </summary>
	public virtual bool Update_PhaseStartLoop()
	{
		if(m_Owner.IsAnimEnd()){
			//! 攻撃開始完了. ループへ.
			m_AttackTime = 0.0f;

			// For example, an anmName of "slash" plays "slash_loop".
			m_Owner.PlayAnim(m_AttackParam.param.anmName + "_loop", 1.0f);
			m_Phase = Phase.LOOP;
		}

		return(false);
	}

	/// <summary>
	/// [WAIT]処理.
	/// </summary>
	public virtual bool Update_PhaseWait()
	{
		//! 味方の操作状態チェック.
		if(m_Owner.isAlly){
			//! プレイヤー情報取得.
			appTeamPlayer player = m_Owner.GetPlayer();

			//! 操作情報があればチェック.
			if(player != null && player.operation != null){
				appCharaPlayer playerChara = m_Owner as appCharaPlayer;
				if(playerChara != null){
					//! AUTOまたは、操作更新中.
					if(playerChara.GetAutoBattle() == appCharaPlayer.AutoMode.AI || playerChara.IsOperationUpdate()){
						m_Owner.RequestAction(appCharaAction.Type.NUT);
						return(true);
					}
				}
			}
		}

		//! 不動.
		m_AttackTime += sysTimerManager.DeltaTime;
		if(m_AttackTime >= m_AttackInterval){
			m_Owner.RequestAction(appCharaAction.Type.NUT);
			return(true);
		}
		
		return(false);
	}
	
	/// <summary>
	/// The jump subclasses return JUMP and JUMPCOMBO here instead.
	/// </summary>
	protected virtual appObject.DamageType GetDamageType()
	{
		return(appObject.DamageType.NORMAL);
	}

	/// <summary>
	/// 攻撃アニメーション再生.
	/// </summary>
	protected override bool PlayAttackAnm(appObject.AttackParam attackParam, bool combo)
	{
		// Set only when a combo clip was found and played.
		bool flag = false;

		if(combo){
			//! 攻撃連続動作.
			string combo_anm = GetWorkString();
			// The combo clip name comes from GetWorkString. It is used only if it is non-empty and
			// the owner has that animation; otherwise the start clip below is played.
			if(!string.IsNullOrEmpty(combo_anm)){
				if(m_Owner.HasAnim(combo_anm)){
					flag = true;

					//! 攻撃アニメ.
					m_Owner.PlayAnim(combo_anm, 1.0f);
				}
			}
		}
		
		if(!flag){
			//! 攻撃開始アニメ.
			string anm = attackParam.param.anmName;
			// For example, "slash" becomes "slash_start". Note that m_Mode is set to DIVIDE before
			// the existence check, so it stays DIVIDE even when this returns false.
			anm += "_start";

			//! 個別モード.
			m_Mode = Mode.DIVIDE;

			//! アニメチェック.
			if(!m_Owner.HasAnim(anm)){
				appDebugMenu.LogError("攻撃モーションが存在しません > " + m_Owner.GetId() + ": anm=" + anm);
				// False is returned only in this case; the combo path and the normal start path
				// both return true.
				return(false);
			}

			//! 連携クリア.
			m_Owner.ClearAttackCombo();

			//! 攻撃アニメ.
			m_Owner.PlayAnim(anm, 2.0f);
		}

		return(true);
	}

	/// <summary>
	/// アクションイベント.
	/// </summary>
	public override void OnAction(object obj)
	{
		// A null obj gives null and skips the block. An object of another type throws here
		// instead.
		appBattleEventData_ObjectActionPosDirc eventData = (appBattleEventData_ObjectActionPosDirc)obj;
		if(eventData != null){
			m_OwnerMulti.SetMovePoint(eventData.pos);
			m_OwnerMulti.SetAttackPoint(eventData.pos);

			if(eventData.work != null && eventData.work.Length > 0){
				// The first work entry is the weapon level, applied to the player's operation for
				// the owner's weapon type.
				int weaponLv = eventData.work[0];
				
				appTeamPlayer.Operation operation = m_Owner.GetPlayerOperation();
				if(operation != null){
					operation.ResetWeaponLv(m_Owner.GetWeaponType(), weaponLv);
				}
			}
		}
		
		//! 攻撃ID.
		m_AttackId = GetAttackId();

		//! 攻撃情報.
		if(!string.IsNullOrEmpty(m_AttackId)){
			// m_AttackId is also what OnBegin passes to SetAttackInfo.
			IsAttackParam(m_AttackId);
		}
	}

	/// <summary>
	/// アニメーションイベント.
	/// </summary>
	public override void OnAnimation(sysAnimationEvent.Action action)
	{
		
	}

	/// <summary>
	/// 攻撃情報未設定時処理.
	/// </summary>
	public virtual void OnNullAttackParam()
	{
		//! 待機に遷移.
		m_Owner.RequestAction(appCharaAction.Type.NUT);
	}

	/// <summary>
	/// 開始イベント.
	/// </summary>
	public override void OnBegin()
	{
		base.OnBegin();

		m_Phase = Phase.START;

		//! 攻撃待機リセット.
		m_Owner.ResetAttackWaitTime();

		//! スピード.
		m_AttackSpeed = 1.0f;

		//! 攻撃情報.
		m_AttackParam = SetAttackInfo(appObject.DamageType.NORMAL, m_AttackId);

		//! nullの場合.
		if(m_AttackParam == null){
			// Setup stops here, so m_AttackLoop and m_AttackInterval keep their earlier values.
			OnNullAttackParam();
			return;
		}

		if(isDivide){
			//! 発生時間.
			float attackSpeed = m_Owner.GetAtkSpeed() * m_AttackParam.param.speed;
			float time = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, appCommonParam.ATTACK_SPEED);

			UnityEngine.AnimationState state;
			float startTime;
			float endTime;

			state = m_Owner.animation.GetStateFromName(m_AttackParam.param.anmName + "_start");
			// A missing clip counts as zero length.
			startTime = (state != null)? state.clip.length : 0.0f;

			state = m_Owner.animation.GetStateFromName(m_AttackParam.param.anmName + "_end");
			endTime = (state != null)? state.clip.length : 0.0f;

			// Prevents a division by zero; a speed of zero or less gives no loop.
			if(attackSpeed > 0.0f){
				m_AttackLoop = time / attackSpeed - startTime - endTime;
			}else{
				m_AttackLoop = 0.0f;
			}

			if(m_AttackLoop < 0.0f){
				m_AttackLoop = 0.0f;
			}
		}

		//! 待機時間.
		m_AttackInterval = 0.0f;

		//! 右方向.
		if(m_Owner.isAlly){
			// Allies always face right when the attack begins.
			m_Owner.SetDispDircRight();
		}

		//! 攻撃時間.
		m_AttackTime = 0.0f;
	}

	/// <summary>
	/// 終了イベント.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();
	}
}
