namespace Com.Google.Android.Gms.Common.Api
{
	/// <summary>
	/// Result of an API call.
	/// </summary>
	public interface Result
	{
		Status getStatus();
	}

	/// <summary>
	/// Callback that receives the result of an API call.
	/// </summary>
	public interface ResultCallback<R> where R : Result
	{
		/// <summary>
		/// The constraint limits R to Result, so getStatus is always available on the argument.
		/// </summary>
		void onResult(R result);
	}
}
