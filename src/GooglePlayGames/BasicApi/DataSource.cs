using System.Linq;

namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Data source flags that determine where to get data. Used as arguments to various
	/// data-fetching methods in the <see cref="GooglePlayGames.BasicApi.ISavedGameClient"/>
	/// interface.
	/// </summary>
	public enum DataSource
	{
		/// <summary>
		/// Stands for 'read from cache, or if data not available in cache, read from network'.
		/// </summary>
		ReadCacheOrNetwork,

		/// <summary>Stands for 'read from network only'.</summary>
		ReadNetworkOnly
	}
}
