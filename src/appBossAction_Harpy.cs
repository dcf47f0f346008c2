/// <summary>
/// ハーピー型ボスのアクション種別.
/// </summary>
public static class appBossAction_Harpy
{
	/// <summary>
	/// m_Action のキーは appBossAction.Type と共通.
	/// </summary>
	public enum Type
	{
		ATTACK = (int)appBossAction.Type.ATTACK01,		// 攻撃
	}
}
