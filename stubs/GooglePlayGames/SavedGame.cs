// Google Play Games stand-in: Saved Games (GooglePlayGames.BasicApi.SavedGame). Each slot is a file in Application.persistentDataPath/SavedGames, so a backup written there is read back by a restore.
using System;
using System.IO;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus
	{
		Success = 1,
		InternalError = -2,
	}

	public enum ConflictResolutionStrategy
	{
		UseLongestPlaytime,
	}

	public interface ISavedGameMetadata
	{
	}

	public struct SavedGameMetadataUpdate
	{
		public struct Builder
		{
			public Builder WithUpdatedPlayedTime(TimeSpan totalPlayedTime)
			{
				return this;
			}

			public Builder WithUpdatedDescription(string description)
			{
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate();
			}
		}
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
	}

	internal class FolderSavedGameClient : ISavedGameClient
	{
		private class Slot : ISavedGameMetadata
		{
			public string path;
		}

		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			string folder = Path.Combine(Application.persistentDataPath, "SavedGames");
			callback(SavedGameRequestStatus.Success, new Slot { path = Path.Combine(folder, filename) });
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			// A slot never written reads as empty, as an opened new slot does.
			string path = ((Slot)metadata).path;
			byte[] data;
			try
			{
				data = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
			}
			catch (Exception e)
			{
				Debug.Log("Saved Games: read failed: " + e.Message);
				completedCallback(SavedGameRequestStatus.InternalError, null);
				return;
			}
			completedCallback(SavedGameRequestStatus.Success, data);
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			string path = ((Slot)metadata).path;
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, updatedBinaryData);
			}
			catch (Exception e)
			{
				Debug.Log("Saved Games: write failed: " + e.Message);
				callback(SavedGameRequestStatus.InternalError, metadata);
				return;
			}
			callback(SavedGameRequestStatus.Success, metadata);
		}
	}
}
