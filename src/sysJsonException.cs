/// <summary>
/// JSON の必須フィールドが無い、または不正なときの例外.
/// </summary>
public class sysJsonException : System.Exception
{
	public sysJsonException(string message) : base(message)
	{
	}
}
