/// <summary>
/// ハーピーのアクション種別.
/// </summary>
public static class appBossHarpyAction
{
	/// <summary>
	/// m_Action のキーは appBossAction.Type と共通.
	/// </summary>
	public enum Type
	{
		MOVE_AIR_SPLINE		= (int)appBossAction.Type.MOVE_AIR_SPLINE,		// 空中移動
		CONDITION_DAMAGE	= (int)appBossAction.Type.CONDITION_DAMAGE,		// 状態異常被弾
	}
}
