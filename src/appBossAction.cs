/*
 * Base class for every boss action state, layering a typed action enum over the integer type that
 * sysActionBase stores. When an action begins, it takes its animation name, attack parameter name
 * and attack collider name from the attached appBossActionWorkInfo, tells the owner the action
 * began, and plays the animation. Each OnUpdate first checks whether the owner is paused; a paused
 * owner is sent back to NUT and the subclass Update is skipped. When a state change completes on a
 * local, unpaused owner, SendAction passes the action type to appCharaBoss.ConnectSyncAction.
 */
using System;
using UnityEngine;

/// <summary>
/// appBossAction
/// </summary>
public class appBossAction : sysActionBase
{
	/// <summary>
	/// Members before NUM get consecutive values from zero. NUM is therefore the count of distinct
	/// actions, and each numbered run such as ATTACK01 to ATTACK20 is contiguous; the aliases after
	/// NUM only reuse existing values.
	/// </summary>
	public enum Type
	{
		// 無効値
		NONE = 0,

		// 待機
		NUT,
		// 開始
		START,

		// 通常攻撃
		ATTACK01,
		ATTACK02,
		ATTACK03,
		ATTACK04,
		ATTACK05,
		ATTACK06,
		ATTACK07,
		ATTACK08,
		ATTACK09,
		ATTACK10,
		ATTACK11,
		ATTACK12,
		ATTACK13,
		ATTACK14,
		ATTACK15,
		ATTACK16,
		ATTACK17,
		ATTACK18,
		ATTACK19,
		ATTACK20,

		// 移動攻撃
		MOVE_ATTACK01,
		MOVE_ATTACK02,
		MOVE_ATTACK03,
		MOVE_ATTACK04,
		MOVE_ATTACK05,
		MOVE_ATTACK06,
		MOVE_ATTACK07,
		MOVE_ATTACK08,
		MOVE_ATTACK09,
		MOVE_ATTACK10,

		// 通常被弾
		DAMAGE,

		// 状態異常被弾
		CONDITION_DAMAGE,

		// 死亡
		DEAD,

		// 移動
		RUN,		// 普通
		BACKSTEP,	// 回避

		// ジャンプ
		JUMP,			// 上昇
		JUMP_ATTACK01,
		JUMP_ATTACK02,
		JUMP_ATTACK03,
		JUMP_ATTACK04,
		JUMP_ATTACK05,

		// チャージ
		CHARGE_ATTACK01,
		CHARGE_ATTACK02,
		CHARGE_ATTACK03,
		CHARGE_ATTACK04,
		CHARGE_ATTACK05,

		// 亡者召喚
		CALL_UNDEAD,

		// 召喚
		SUMMON,

		// アクション中の連携待機
		SERIAL_NUT,

		// アンガー
		ANGER,

		// モーション
		MOTION,

		// 弾幕
		MOVE_AIR,

		// ステータス変化
		STATUS,

		// 空中ボス特殊攻撃
		MOVE_AIR_SPLINE,

		// 体力回復
		RECOVER,

		// ザコ召喚
		ZAKO_SUMMON,

		// アプリ内のモード切替処理
		CHANGE_MODE,

		// バフ
		BUFF,

		// バーサークのステップ開始
		BERSERK_START,

		// 空中ボスの特殊行動
		MOVE_AIR_TO_TARGET,

		// 全アクション数
		NUM,

		// 別名
		ATTACK = ATTACK01,
		/// <summary>
		/// Several aliases share one value, so a switch over this enum can hold only one case label
		/// among ATTACK, HARPY_ATTACK and ATTACK_1.
		/// </summary>
		HARPY_ATTACK = ATTACK01,
		ATTACK_1 = ATTACK01,
		ATTACK_20 = ATTACK20,
		MOVE_ATTACK_1 = MOVE_ATTACK01,
		MOVE_ATTACK_10 = MOVE_ATTACK10,
		/// <summary>
		/// These aliases count from zero: JUMP_ATTACK_0 is the first jump attack and JUMP_ATTACK_4
		/// the fifth.
		/// </summary>
		JUMP_ATTACK_0 = JUMP_ATTACK01,
		JUMP_ATTACK_4 = JUMP_ATTACK05,
		CHARGE_ATTACK_1 = CHARGE_ATTACK01,
		CHARGE_ATTACK_5 = CHARGE_ATTACK05,
		CONDITON_DAMAGE = CONDITION_DAMAGE,
		FLOATING = MOVE_AIR_SPLINE,
		START_SLOW = START,
		STN = NUT,
		STN_ANGER = NUT,
	};

	/// <summary>
	/// 定義
	/// </summary>
	public const int _MAX = (int)Type.NUM;
	/// <summary>
	/// Each START/END pair names the first and last member of a run, so a type t belongs to the run
	/// when START &lt;= t &lt;= END; the attack run covers 20 values.
	/// </summary>
	public const int _ATTACK_START = (int)Type.ATTACK01;
	public const int _ATTACK_END = (int)Type.ATTACK20;
	public const int _MOVE_ATTACK_START = (int)Type.MOVE_ATTACK01;
	public const int _MOVE_ATTACK_END = (int)Type.MOVE_ATTACK10;
	public const int _JUMP_ATTACK_START = (int)Type.JUMP_ATTACK01;
	public const int _JUMP_ATTACK_END = (int)Type.JUMP_ATTACK05;
	public const int _CHARGE_ATTACK_START = (int)Type.CHARGE_ATTACK01;
	public const int _CHARGE_ATTACK_END = (int)Type.CHARGE_ATTACK05;


	protected string m_AnmName = string.Empty;
	protected string m_AtkColliderName = string.Empty;
	/// <summary>
	/// ボス
	/// </summary>
	protected appChara m_Owner;

	public Type actionType { get { return (Type)this.type; } }
	public string attackColliderName { get { return this.m_AtkColliderName; } }

	/// <summary>
	/// Constructor
	/// </summary>
	public appBossAction(string name, Type type, appChara owner)
		: base((int)type, name)
	{
		this.m_Owner = owner;
	}

	public override bool Initialize(sysActionController controller)
	{
		if (base.Initialize(controller) == false) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public override void Release()
	{
		base.Release();
	}

	/// <summary>
	/// UPDATE
	/// </summary>
	public virtual void Update()
	{
		;
	}

	/// <summary>
	/// 遷移可能条件
	/// </summary>
	public virtual bool IsActionChangeTo(Type actionType)
	{
		return base.IsActionChangeTo((int)actionType);
	}

	/// <summary>
	/// [Implement] base.IsActionChangeTo
	/// </summary>
	public override bool IsActionChangeTo(int actionType)
	{
		// The controller calls this int overload, and forwarding it to the typed one lets
		// subclasses override only the Type version. It does not loop back, because the typed
		// version calls base's int overload directly.
		return this.IsActionChangeTo((Type)actionType);
	}

	/// <summary>
	/// 遷移条件
	/// </summary>
	public virtual bool IsActionChangeFrom(Type actionType)
	{
		return base.IsActionChangeFrom((int)actionType);
	}

	/// <summary>
	/// [Implement] base.IsActionChangeFrom
	/// </summary>
	public override bool IsActionChangeFrom(int actionType)
	{
		return this.IsActionChangeFrom((Type)actionType);
	}

	public virtual bool IsUpdatePause()
	{
		if (this.m_Owner.IsActionPause())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Explicit cast that throws if the owner is not an appCharaBoss; bossActGrp below has the same
	/// rule, and isBossActGrp tests for it first.
	/// </summary>
	protected appCharaBoss boss
	{
		get { return (appCharaBoss)this.m_Owner; }
	}

	protected appCharaBossActGrp bossActGrp
	{
		get { return (appCharaBossActGrp)this.m_Owner; }
	}

	protected bool isBossActGrp
	{
		get { return ((this.m_Owner is appCharaBossActGrp) == true); }
	}

	/// <summary>
	/// ステート遷移完了時
	/// </summary>
	public override void OnChanged()
	{
		base.OnChanged();

		// A remote copy, or a paused owner, never sends the change.
		if (!this.m_Owner.IsActionPause() && this.m_Owner.isLocalObject)
		{
			this.SendAction();
		}
	}

	/// <summary>
	/// Action開始
	/// </summary>
	public override void OnBegin()
	{
		base.OnBegin();

		// イベント取得
		var workInfo = this.GetWork() as appBossActionWorkInfo;
		// Without work info, the three names keep whatever an earlier begin left in them, so an
		// earlier animation may be played again.
		if (workInfo != null)
		{
			this.m_AnmName = workInfo.anmName;

			// AttackＩＤ
			this.m_Owner.elementBase.SetAttackId(workInfo.atkParamName);

			// 攻撃用コライダー
			this.m_AtkColliderName = workInfo.atkColliderName;
		}

		if (this.m_Owner != null)
		{
			this.m_Owner.OnActionBegin(this.type);
		}

		// アニメ再生
		if (!string.IsNullOrEmpty(this.m_AnmName))
		{
			this.m_Owner.PlayAnim(this.m_AnmName, 1.0f);
		}
	}

	/// <summary>
	/// [Implement] base.OnUpdate
	/// </summary>
	public override void OnUpdate()
	{
		base.OnUpdate();

		// 停止
		if (this.IsUpdatePause())
		{
			// NUT以外の場合はNUTに遷移する
			if (this.actionType != Type.NUT)
			{
				// Only non-NUT actions ask for neutral; a paused NUT stays put, and both skip
				// Update for this frame.
				this.boss.RequestActionNeutral();
			}
			return;
		}

		// Update
		this.Update();
	}

	/// <summary>
	/// Action終了
	/// </summary>
	public override void OnEnd()
	{
		if (this.m_Owner != null)
		{
			// The owner hears of the end before the base class finishes the action.
			this.m_Owner.OnActionEnd(this.type);
		}

		base.OnEnd();
	}
	
	/// <summary>
	/// Actionを送信
	/// </summary>
	public virtual void SendAction()
	{
		appCharaBoss.ConnectSyncAction(this.boss, (int)this.actionType);
	}
}
