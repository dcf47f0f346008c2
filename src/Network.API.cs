namespace Network
{
	/// <summary>
	/// サーバーAPIの定義.
	/// </summary>
	public static class API
	{
		/// <summary>
		/// 通信で使うアイテム種別(item_type の値).
		/// </summary>
		public static class ITEM_TYPE
		{
			public const int EVOLUTION	= (int)appCommonParam.ItemType.EVOLUTION;	// 進化素材
			public const int STAGE		= (int)appCommonParam.ItemType.FRIEND_POINT + 1;	// ステージ報酬
		}
	}
}
