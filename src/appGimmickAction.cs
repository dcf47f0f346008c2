using UnityEngine;

/// <summary>
/// アクションコントローラー差し替え用のベース.
/// </summary>
public class appGimmickAction : sysActionBase
{
	/// <summary>
	/// The numeric values are passed to sysActionBase as the action id, so the order must match
	/// appGimmick.ActionType and any int comparisons against it.
	/// </summary>
	public enum Type
	{
		NONE = 0,
		NUT,			// 待機.
		ACTION,			// アクション.
		DEAD,			// 死亡.

		MAX,
	}

	protected appGimmick				m_Owner = null;			//!< 持ち主.
	protected object					m_TargetObject = null;	//!< ターゲットオブジェクト.

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appGimmickAction(string name, Type type, appGimmick owner) :
		base((int)type, name)
	{
		m_Owner = owner;
	}

	public Type actionType {
		get { return (Type)type; }
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override bool Initialize(sysActionController controller)
	{
		if (!base.Initialize(controller)) {
			return false;
		}

		return true;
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
	public virtual void Update()
	{
	}

	/// <summary>
	/// インデックスの設定.
	/// </summary>
	public virtual int SetIndex(int startIndex)
	{
		return startIndex;
	}

	/// <summary>
	/// 指定したアクションに遷移可能かどうかのチェック.
	/// </summary>
	/// <returns>遷移可能であれば true</returns>
	public virtual bool IsActionChangeTo(Type actionType)
	{
		return base.IsActionChangeTo((int)actionType);
	}
	/// <summary>
	/// The int overloads forward to the typed overloads so that subclasses only need to override
	/// the Type versions.
	/// </summary>
	public override bool IsActionChangeTo(int actionType)
	{
		return IsActionChangeTo((Type)actionType);
	}

	/// <summary>
	/// 指定したアクションから遷移可能かどうかのチェック.
	/// </summary>
	/// <returns>遷移可能であれば true</returns>
	public virtual bool IsActionChangeFrom(Type actionType)
	{
		return base.IsActionChangeFrom((int)actionType);
	}
	public override bool IsActionChangeFrom(int actionType)
	{
		return IsActionChangeFrom((Type)actionType);
	}

	/// <summary>
	/// アクションの更新をポーズするかどうか.
	/// </summary>
	public virtual bool IsUpdatePause()
	{
		// When the owner's actions are paused, OnUpdate forces the gimmick back to NUT and skips
		// Update.
		if (m_Owner.IsActionPause()) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 動作開始.
	/// </summary>
	public override void OnBegin()
	{
		base.OnBegin();

		// The target is cached when the action starts; OnChangeTarget refreshes it if the owner
		// switches target mid-action.
		m_TargetObject = m_Owner.target.GetObject();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override void OnUpdate()
	{
		base.OnUpdate();

		if (IsUpdatePause()) {
			// This check stops NUT from requesting itself again every frame while paused.
			if (this.actionType != Type.NUT) {
				m_Owner.RequestAction(Type.NUT);
			}
			return;
		}

		Update();
	}

	/// <summary>
	/// 動作終了.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();
	}

	/// <summary>
	/// ターゲットの変更通知.
	/// </summary>
	public virtual void OnChangeTarget()
	{
		m_TargetObject = m_Owner.target.GetObject();
	}
}
