namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Leaderboard collection, used as an argument when filtering leaderboard queries.
	/// </summary>
	public enum LeaderboardCollection
	{
		/// <summary>
		/// Public leaderboards are the common high-score charts that appear to all players.
		/// </summary>
		Public = 1,

		/// <summary>
		/// Social leaderboards are high-score charts that only show the player's social connections.
		/// </summary>
		Social = 2,
	}
}
