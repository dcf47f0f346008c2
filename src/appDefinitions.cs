/// <summary>
/// アプリ共通の定義.
/// </summary>
public static class appDefinitions
{
	/// <summary>
	/// 報酬詳細.
	/// </summary>
	public static class REWARD_DETAILS
	{
		/// <summary>
		/// 報酬のアイテム種別(appCommonParam.ItemType の値).
		/// </summary>
		public enum ITEM_TYPE
		{
			ITEM			= (int)appCommonParam.ItemType.INGAME,		// 通常アイテム
			ITEM_EVOLUTION	= (int)appCommonParam.ItemType.EVOLUTION,	// 進化素材
		}
	}
}
