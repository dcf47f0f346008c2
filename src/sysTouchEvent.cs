/// <summary>
/// タッチイベントの優先度.
/// </summary>
public class sysTouchEvent
{
	public enum Type
	{
		DEFAULT = 0,
	}
}
