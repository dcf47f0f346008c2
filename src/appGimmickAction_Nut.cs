using UnityEngine;

/// <summary>
/// アクションクラス.
/// </summary>
public class appGimmickAction_Nut : appGimmickAction
{
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appGimmickAction_Nut(appGimmick owner) :
		base("nut", Type.NUT, owner)
	{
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
	public override void Update()
	{
		base.Update();

		// This pause check currently does nothing beyond returning early.
		if (m_Owner.IsActionPause()) {
			return;
		}
	}

	/// <summary>
	/// 指定したアクションに遷移可能かどうかのチェック.
	/// </summary>
	/// <returns>指定のが遷移可能であれば true</returns>
	public override bool IsActionChangeTo(Type actionType)
	{
		return base.IsActionChangeTo(actionType);
	}
	public override bool IsActionChangeFrom(Type actionType)
	{
		return base.IsActionChangeFrom(actionType);
	}

	/// <summary>
	/// 動作開始.
	/// </summary>
	public override void OnBegin()
	{
		base.OnBegin();

		m_Owner.PlayAnim(appGimmickAnim.NUT, 1.0f);
	}

	/// <summary>
	/// 動作終了.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();
	}
}
