using System;
using UnityEngine;

/// <summary>
/// Undead enemy that rises again from its corpse on a gambit ACTION_1, up to reviveNum times.
/// </summary>
[AddComponentMenu("Scripts/Objects/Enemy/appCharaEnemyUndead")]

// 敵キャラクタークラス.
public class appCharaEnemyUndead : appCharaEnemy
{
	/*
	 * 復帰を要求されたフラグ
	 */
	private bool m_IsRequestWakeup;
	public bool isRequestWakeup { get { return m_IsRequestWakeup; } }

	/*
	 * ギミックによる復活回数.
	 */
	private int m_ReviveCnt;

	// コンストラクタ.
	public appCharaEnemyUndead() { }
	
	/*
	 * Unityクラスのメソッド.
	 */

	protected override void Awake()
	{
		base.Awake();

		m_IsRequestWakeup = false;
		m_ReviveCnt = 0;
	}

	/*
	 * libCahracter用メソッド.
	 */

	// 初期化処理.
	public override void InitializeMulti()
	{
	}

	// 開放時の処理.
	public override void Release()
	{
		base.Release();
	}

	// フレーム毎の更新前処理.
	protected override void Update()
	{
		if (!this.isInitialized || this.isPaused) return;

		base.Update();
	}

	/*
	 * libClass用メソッド.
	 */

	// ライフの設定.
	public override void SetLife(float life, bool force)
	{
		base.SetLife(life, force);
	}

	/*
	 * appCharaMultiクラス用メソッド.
	 */

	// アクション設定.
	protected override void SetupAction()
	{
		base.SetupAction();

		if (m_Action != null)
		{
			m_Action.Add(new appCharaEnemyUndeadAction_Start(this)); // 出現.
			m_Action.Add(new appCharaEnemyUndeadAction_Dead(this));
		}
	}

	// ギミックイベントの受付.
	public override void OnGambitEvent(appGambitCommand.Type gambitType)
	{
		switch(gambitType)
		{
		//!蘇生.
		case appGambitCommand.Type.ACTION_1:
			// A wakeup is accepted only while the current action is DEAD or START; otherwise the
			// command is ignored.
			this.RequestWakeup();
			break;
		//!蘇生以外はここで処理.
		default:
			base.OnGambitEvent(gambitType);
			break;
		}
	}

	/**
	 * 
	 * 死亡開始処理.
	 */
	protected override void OnDead()
	{
		/*
		 * 復活する死体かを判定.
		 */
		int reviveNum = this.element.reviveNum;
		bool isRevive = false;
		//指定ナシなら永遠に復活させる.
		if(reviveNum < 0)
		{
			// A negative reviveNum means it revives without limit.
			isRevive = true;
		}
		//! 復活回数とは別でゲーム登場時から何回目の復活かを判定し、復活ナシの値以上になったら.
		else
		{
			// e.g. reviveNum 2: deaths with count 0 and 1 revive, the third death (count 2) does
			// not.
			isRevive = m_ReviveCnt < reviveNum;
		}

		//! 復活する場合はこのアクションには行かない.
		if(isRevive == false)
		{
			// Only on the final death is the standard dead action put in place of the undead one,
			// so the enemy stays dead.
			m_Action.Add(appCharaAction.Type.DEAD, new appCharaAction_Dead(this));
		}
		// Counted on every death, including the final one.
		++m_ReviveCnt;

		//! ゾンビはギミック条件だけは実行.
		base.OnDead();

	}

	// ダメージ：ライフ減算のみ.
	public override void OnDamageLifeDown(appObject.DamageMessageRegister msgReg, float damage)
	{
		// 基底クラスの処理.
		base.OnDamageLifeDown(msgReg, damage);
	}


	/*
	 * ギミックによる復帰要求によるアクション.
	 */
	public override void OnRevive()
	{
		// やられ判定を有効に.
		this.SetDamageHitEnable(true);

		// 攻撃判定を有効に.
		this.SetHitCheckGeo(true);

		// 地形判定を有効に.
		this.SetHitCheckFloor(true);

		// 死亡フラグのクリア.
		this.m_FlagDeadReserve = false;
		// All dead flags are cleared so the revived enemy counts as alive again.
		this.m_FlagDead = false;
		this.m_FlagForceDead = false;
		this.m_FlagWin = false;

		// ライフの設定.
		this.SetLife(this.GetLifeMax(), true);

		// 移動値を初期化.
		this.ResetMove();

		// ポジションを戻す.
		this.SetPos(m_DeadPos);
	}

	// 復帰アクションリクエスト
	public bool RequestWakeup()
	{
		// Assumes m_Action and its current action are set; a request outside DEAD and START (the
		// collapse and the corpse) returns false.
		if (m_Action.current.type == (int)appCharaAction.Type.DEAD || m_Action.current.type == (int)appCharaAction.Type.START)
		{
			this.m_IsRequestWakeup = true;
			return true;
		}
		return false;
	}

	// 復帰要求のリセット.
	public void ResetRequestWakeup()
	{
		this.m_IsRequestWakeup = false;
	}

	// 次回起動時にステートを変更.
	protected override void StateSetup_Begin(sysStateMachine state)
	{
		base.StateSetup_Begin(state);
	}

	// 次回起動時にステートを変更.
	protected override void StateSetup_End(sysStateMachine state)
	{
		base.StateSetup_End(state);

		// キャラクターの現在位置を保持しておく.
		m_DeadPos = GetPos();
		// The position taken just above is where OnRevive puts the enemy back, and START begins it
		// as a corpse.
		RequestAction(appCharaAction.Type.START);
	}
}
