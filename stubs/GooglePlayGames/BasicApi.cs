// Google Play Games stand-in: the GooglePlayGames.BasicApi types that src/ names (configuration, status codes, the Multiplayer invitation and the Nearby namespace).
namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public Builder EnableSavedGames()
			{
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}

	public enum CommonStatusCodes
	{
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation
	{
	}
}

namespace GooglePlayGames.BasicApi.Nearby
{
}
