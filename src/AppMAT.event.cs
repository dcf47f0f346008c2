using MATSDK;

/// <summary>
/// App MAT (イベントデータ作成)
/// </summary>
public partial class appMAT
{
	/// <summary>
	/// イベントタイプからイベントデータを作成します.
	/// </summary>
	protected bool GetEventData(out MATEvent eventData, CallEventType type)
	{
		eventData = null;
		// NULL and NUM bound the valid types; anything outside them would index past
		// CallEventName, so no event is made.
		if(type <= CallEventType.NULL || type >= CallEventType.NUM) return false;

		eventData = new MATEvent(CallEventName[(int)type]);
		return true;
	}

	/// <summary>
	/// 購入イベントのデータを作成します. 商品IDの無い購入は送りません.
	/// </summary>
	protected bool GetEventDataForPurchase(out MATEvent eventData, string productId, long confirmationId, int price)
	{
		eventData = null;
		if(string.IsNullOrEmpty(productId)) return false;

		eventData = new MATEvent(CallEventName[(int)CallEventType.PURCHASE]);
		return true;
	}

	/// <summary>
	/// ステージクリアイベントのデータを作成します. 計測対象外のステージでは作りません.
	/// </summary>
	protected bool GetEventDataForStageCleared(out MATEvent eventData, appStageParam.QuestData questData)
	{
		eventData = null;
		if(!CheckEventStageClear(questData)) return false;

		// The name keeps the quest comment up to its first space, e.g. a comment "1-3 Forest"
		// gives "stage_clear_1-3".
		eventData = new MATEvent("stage_clear_" + questData.comment.Substring(0, questData.comment.IndexOf(" ")));
		return true;
	}
}
