// Google Play Games stand-in: PlayGamesPlatform and PlayGamesLocalUser. Sign-in itself goes through the engine's Social.localUser; Saved Games keep their data in a folder (FolderSavedGameClient).
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform s_Instance;

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = new PlayGamesPlatform();
				}
				return s_Instance;
			}
		}

		public ISavedGameClient SavedGame { get; } = new FolderSavedGameClient();

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			s_Instance = new PlayGamesPlatform();
		}

		public static void Activate()
		{
			Debug.Log("PlayGamesPlatform.Activate");
		}

		public void SignOut()
		{
			Debug.Log("PlayGamesPlatform.SignOut");
		}
	}

	public class PlayGamesLocalUser
	{
		public class PlayerStats
		{
		}
	}
}
