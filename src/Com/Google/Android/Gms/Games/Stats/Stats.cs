namespace Com.Google.Android.Gms.Games.Stats
{
	/// <summary>
	/// Player statistics API.
	/// </summary>
	public interface Stats
	{
		/// <summary>
		/// The statistics arrive later through the returned PendingResult. forceReload is passed
		/// through unchanged.
		/// </summary>
		Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient apiClient, bool forceReload);
	}

	/// <summary>
	/// Result of loading the player statistics.
	/// </summary>
	public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result
	{
		PlayerStats getPlayerStats();
	}
}
