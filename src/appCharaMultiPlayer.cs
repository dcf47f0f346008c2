using System;
using UnityEngine;

/// <summary>
/// プレイヤー.
/// </summary>
[AddComponentMenu("Scripts/Objects/Chara/"+"appCharaMultiPlayer")]
public class appCharaMultiPlayer : appCharaPlayer
{
	/// <summary>
	/// 理想移動座標.
	/// </summary>
	private Vector3 m_MovePoint = Vector3.zero;

	/// <summary>
	/// 理想攻撃座標.
	/// </summary>
	private Vector3 m_AttackPoint = Vector3.zero;

	/// <summary>
	/// 切断中.
	/// </summary>
	private bool m_Disconnect = false;
	
	/// <summary>
	/// 受信反映.
	/// </summary>
	private bool m_Receive = true;
		
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appCharaMultiPlayer()
	{
        
	}

	/// <summary>
	/// 文字列化.
	/// </summary>
	public override string ToString()
	{
		return("multi_player_" + GetId());
	}

	/// <summary>
	/// 起動.
	/// </summary>
	protected override void Awake ()
	{
        base.Awake();
    }

	/// <summary>
	/// 初期化(マルチ時用).
	/// </summary>
	public override void InitializeMulti()
    {
		ResetMovePoint();
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public override void Release()
	{
        base.Release();
    }

	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update()
	{
		if(!isInitialized || isPaused){
			return;
		}

		//! 自キャラではなく、通信が切れていれば切断扱い.
		if(!IsCom()){
			appTeamPlayer player = GetPlayer();
			if(player == null || !player.IsConnected()){
				//! 切断.
				m_Disconnect = true;
			}
		}

		if(m_Disconnect){
			// The flag is set every frame while disconnected, so the character stays forced dead.
			m_FlagForceDead = true;
		}

		base.Update();
	}

	/// <summary>
	/// 被ダメ更新.
	/// </summary>
	public override void UpdateDamage()
	{
		// Damage is not processed during an action pause.
		if(IsActionPause()){
			return;
		}

		base.UpdateDamage();
	}

	/// <summary>
	/// 後更新.
	/// </summary>
	protected override void LateUpdateImpl()
	{
	}

	/// <summary>
	/// 移動点リセット.
	/// </summary>
	public void ResetMovePoint()
	{
		// Hit detection is refreshed before the points are read.
		ForcetHitUpdate();
		
		//! 座標リセット.
		m_MovePoint = m_Element.GetPos();
		m_AttackPoint = m_Element.GetPos();
	}

	/// <summary>
	/// 移動点設定.
	/// </summary>
	public void SetMovePoint(Vector3 pos, bool immidiate)
	{
		//! ステージのレイヤーオフセット.
		pos += GetObjectLayer().offset;
		
		//! 瞬間設定.
		if(immidiate){
			m_Element.SetPos(pos);
		}
		
		//! 強制ヒット更新.
		if(m_MovePoint != pos){
			ForcetHitUpdate();
		}

		//! 座標設定.
		m_MovePoint = pos;
	}

	/// <summary>
	/// 移動点設定.
	/// </summary>
	public void SetMovePoint(Vector3 pos)
	{
		//! ステージのレイヤーオフセット.
		pos += GetObjectLayer().offset;

		//! 強制ヒット更新.
		if(m_MovePoint != pos){
			ForcetHitUpdate();
		}

		//! 座標設定.
		m_MovePoint = pos;
	}

	/// <summary>
	/// 移動点取得.
	/// </summary>
	public Vector3 GetMovePoint()
	{
		return(m_MovePoint);
	}

	/// <summary>
	/// 攻撃点設定.
	/// </summary>
	public void SetAttackPoint(Vector3 pos)
	{
		//! ステージのレイヤーオフセット.
		pos += GetObjectLayer().offset;
		
		//! 座標設定.
		m_AttackPoint = pos;
	}

	/// <summary>
	/// 攻撃点取得.
	/// </summary>
	public Vector3 GetAttackPoint()
	{
		return(m_AttackPoint);
	}

	/// <summary>
	/// 当たり判定初期化.
	/// </summary>
	protected override void SetupHit()
	{
		base.SetupHit();

		//! 通常は当たり判定をしない.
		SetBodyHitEnable(false);
	}

	/// <summary>
	/// アクション情報を作成.
	/// </summary>
	protected override void SetupAction()
	{
		if(m_Action != null){
			m_Action.Add(new appCharaAction_MultiNut(this));
			m_Action.Add(new appCharaAction_MultiDash(this));
			m_Action.Add(new appCharaAction_MultiNockback(this));
			m_Action.Add(new appCharaAction_MultiBlow(this));
			m_Action.Add(new appCharaAction_MultiAttack(this));
			// CRITICAL is served by a second plain attack instance.
			m_Action.Add(appCharaAction.Type.CRITICAL, new appCharaAction_MultiAttack(this));
			m_Action.Add(new appCharaAction_MultiAnger(this));
			m_Action.Add(new appCharaAction_MultiGuard(this));
			m_Action.Add(new appCharaAction_MultiJump(this));
			m_Action.Add(new appCharaAction_MultiJumpAttack(this));
			m_Action.Add(new appCharaAction_MultiJumpComboAttack(this));
			m_Action.Add(new appCharaAction_MultiBackStep(this));
			m_Action.Add(new appCharaAction_MultiFall(this));
			m_Action.Add(new appCharaAction_MultiPosReset(this));
			m_Action.Add(new appCharaAction_Start(this));
			m_Action.Add(new appCharaAction_Dead(this));
			m_Action.Add(new appCharaAction_Revive(this));
			m_Action.Add(new appCharaAction_Win(this));
			// RUN, RUNRESET and DAMAGE map to idle, because movement and damage reactions come
			// from received data.
			m_Action.Add(appCharaAction.Type.RUN, new appCharaAction_MultiNut(this));
			m_Action.Add(appCharaAction.Type.RUNRESET, new appCharaAction_MultiNut(this));
			m_Action.Add(appCharaAction.Type.DAMAGE, new appCharaAction_MultiNut(this));
		}
	}

	/// <summary>
	/// ヒットストップ(マルチ時用).
	/// </summary>
	public virtual void SetMultiHitStop(float time)
	{
		// Zero or negative times leave any current hit stop unchanged.
		if(time > 0.0f){
			m_HitStopEnable = true;
			m_HitStopTime = time;
		}
	}

	/// <summary>
	/// ヒットストップ(0で解除).
	/// </summary>
	public override void SetHitStop(float time)
	{
		//! この流れでのヒットストップは行わない.
	}

	/// <summary>
	/// ヒットストップ(0で解除).
	/// </summary>
	public override void SetHitStop(int frame)
	{
		//! この流れでのヒットストップは行わない.
	}

	/// <summary>
	/// 受信反映有効.
	/// </summary>
	public void SetMultiReceive(bool sw)
	{
		m_Receive = sw;
	}

	/// <summary>
	/// 受信反映するか.
	/// </summary>
	public override bool IsMultiReceive()
	{
		// Reception can be switched off locally, regardless of the base class check.
		if(!m_Receive){
			return(false);
		}

		return(base.IsMultiReceive());
	}

	/// <summary>
	/// AI更新.
	/// </summary>
	protected override void UpdateAi()
	{
		//! マルチ時はAI無効.
	}

	/// <summary>
	/// AI更新(被ダメジ時).
	/// </summary>
	protected override void UpdateAi_OnDamage(appObject.DamageMessageRegister msgReg)
	{
		//! マルチ時はAI無効.
	}

	/// <summary>
	/// HP回復(強制).
	/// </summary>
	public void SendRecoverImmidiate(appObject sender, float recover)
	{		
		//! 回復イベント送信.
		OnRecoverReaction(null, recover);
	}

	/// <summary>
	/// ダメージによるライフ変動反応.
	/// </summary>
	public override void OnDamageLifeDown(appObject.DamageMessageRegister msgReg, float damage)
	{
	}

	/// <summary>
	/// 被ダメ反応後.
	/// </summary>
	protected override void OnDamageReactionPost(appObject.DamageMessageRegister msgReg)
	{
		base.OnDamageReactionPost(msgReg);
	}

	/// <summary>
	/// 復帰反応.
	/// </summary>
	public override void OnRevive()
	{
		base.OnRevive();
	}

	/// <summary>
	/// ステート終了設定.
	/// </summary>
	protected override void StateSetup_End(sysStateMachine state)
	{
		base.StateSetup_End(state);

		// The character is hidden when the end state is set up.
		SetDisp(false);
	}
}
