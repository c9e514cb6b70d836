/*
 * Holds the player's GameSave in memory and mirrors each field to PlayerPrefs under its own key,
 * with each level's fields under keys suffixed by the level's dictionary key. Cloud loading starts
 * by opening a Play Games slot with SavedGameOpenedForLoad as the callback. A cloud copy whose
 * timestamp matches the local one, or any cloud copy when the local timestamp is empty, completes
 * loading; a failed read, empty data or mismatch copies the local save to a backup slot and shows
 * a picker whose choice is read back through the same path. isGameLoaded, isConflictHappened and
 * backupSave carry state between these asynchronous callbacks.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class SaveSystem : MonoBehaviour
{
	public const string gpSaveFilename = "SaveGP";
	public const string backupSaveFilename = "SaveBackup";
	
	private GameSave backupSave;
	private GameSave save;

	public ISavedGameMetadata saveMetadata;
	private bool isGameLoaded = false;
	private bool isConflictHappened = false;

	/// <summary>
	/// Fills the save from PlayerPrefs on first use; after that it returns whatever LoadSave or
	/// LoadingCompleted last set.
	/// </summary>
	public GameSave GetSave()
	{
		if (!isGameLoaded)
			LoadSave();
		return save;
	}

	/// <summary>
	/// Replaces the in-memory save and writes it to PlayerPrefs; forceCloud only decides whether
	/// PlayerPrefs.Save flushes to disk, while cloud upload goes through SavedGameOpenedForSave.
	/// </summary>
	public void SetSave(GameSave s, bool forceCloud = false)
	{
		save = s;
		SaveGame(forceCloud);
	}

	public void LoadSave()
	{
		Debug.LogWarning("[SAVES] LoadSave (iSauthenticated = " + Social.localUser.authenticated + ")");

		// Starts from GameSave defaults and overwrites each field only when its key exists, so a
		// first run keeps all defaults.
		GameSave gameSave = new GameSave();

		if (PlayerPrefs.HasKey("timestamp"))
			gameSave.timestamp = PlayerPrefs.GetString("timestamp");
		if (PlayerPrefs.HasKey("steps"))
			gameSave.steps = PlayerPrefs.GetInt("steps");
		if (PlayerPrefs.HasKey("stepsWithoutCrash"))
			gameSave.stepsWithoutCrash = PlayerPrefs.GetInt("stepsWithoutCrash");
		if (PlayerPrefs.HasKey("stepsWithoutCrashMax"))
			gameSave.stepsWithoutCrashMax = PlayerPrefs.GetInt("stepsWithoutCrashMax");
		if (PlayerPrefs.HasKey("jumps"))
			gameSave.jumps = PlayerPrefs.GetInt("jumps");
		if (PlayerPrefs.HasKey("language"))
			gameSave.language = PlayerPrefs.GetInt("language");
		if (PlayerPrefs.HasKey("musicEnabled"))
			gameSave.musicEnabled = PlayerPrefs.GetInt("musicEnabled") == 1;
		if (PlayerPrefs.HasKey("shotsEnabled"))
			gameSave.shotsEnabled = PlayerPrefs.GetInt("shotsEnabled") == 1;
		// Dates are stored as DateTime.ToBinary values in string form; a non-numeric stored string
		// makes Convert.ToInt64 throw.
		if (PlayerPrefs.HasKey("ratePopupRemindTime"))
			gameSave.ratePopupRemindTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("ratePopupRemindTime")));
		if (PlayerPrefs.HasKey("energyPoints"))
			gameSave.energyPoints = PlayerPrefs.GetFloat("energyPoints");
		if (PlayerPrefs.HasKey("energyLastUpdated"))
			gameSave.energyLastUpdated = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("energyLastUpdated")));
		if (PlayerPrefs.HasKey("premium"))
			gameSave.premium = PlayerPrefs.GetInt("premium") == 1;

		// Only levels already present in a fresh GameSave's levelsData are read; stored keys for
		// other level numbers are ignored.
		foreach (KeyValuePair<int, LevelData> ld in gameSave.levelsData)
		{
			if (PlayerPrefs.HasKey("locked_" + ld.Key))
				ld.Value.locked = PlayerPrefs.GetInt("locked_" + ld.Key) == 1;
			if (PlayerPrefs.HasKey("dropGot_" + ld.Key))
				ld.Value.dropGot = PlayerPrefs.GetInt("dropGot_" + ld.Key) == 1;
			if (PlayerPrefs.HasKey("clockGot_" + ld.Key))
				ld.Value.clockGot = PlayerPrefs.GetInt("clockGot_" + ld.Key) == 1;
			if (PlayerPrefs.HasKey("passed_" + ld.Key))
				ld.Value.passed = PlayerPrefs.GetInt("passed_" + ld.Key);
			if (PlayerPrefs.HasKey("time_" + ld.Key))
				ld.Value.time = PlayerPrefs.GetFloat("time_" + ld.Key);
			if (PlayerPrefs.HasKey("drops_" + ld.Key))
				ld.Value.drops = PlayerPrefs.GetInt("drops_" + ld.Key);
			if (PlayerPrefs.HasKey("starts_" + ld.Key))
				ld.Value.starts = PlayerPrefs.GetInt("starts_" + ld.Key);
		}

		// save and backupSave now refer to the same object, so edits through save also show in
		// backupSave until SetSave or LoadingCompleted replaces save.
		backupSave = gameSave;
		save = backupSave;
		isGameLoaded = true;
	}

	void SaveGame(bool forceCloud)
	{
		// This local-time string is the value later compared, by exact string equality, against
		// the cloud copy's timestamp.
		save.timestamp = DateTime.Now.ToString();
		PlayerPrefs.SetString("timestamp", save.timestamp);
		PlayerPrefs.SetInt("steps", save.steps);
		PlayerPrefs.SetInt("stepsWithoutCrash", save.stepsWithoutCrash);
		PlayerPrefs.SetInt("stepsWithoutCrashMax", save.stepsWithoutCrashMax);
		PlayerPrefs.SetInt("jumps", save.jumps);
		PlayerPrefs.SetInt("language", save.language);
		PlayerPrefs.SetInt("musicEnabled", save.musicEnabled ? 1 : 0);
		PlayerPrefs.SetInt("shotsEnabled", save.shotsEnabled ? 1 : 0);
		PlayerPrefs.SetString("ratePopupRemindTime", save.ratePopupRemindTime.ToBinary().ToString());
		PlayerPrefs.SetFloat("energyPoints", save.energyPoints);
		PlayerPrefs.SetString("energyLastUpdated", save.energyLastUpdated.ToBinary().ToString());
		PlayerPrefs.SetInt("premium", save.premium ? 1 : 0);

		foreach (KeyValuePair<int, LevelData> ld in save.levelsData)
		{
			PlayerPrefs.SetInt("locked_" + ld.Key, ld.Value.locked ? 1 : 0);
			PlayerPrefs.SetInt("dropGot_" + ld.Key, ld.Value.dropGot ? 1 : 0);
			PlayerPrefs.SetInt("clockGot_" + ld.Key, ld.Value.clockGot ? 1 : 0);
			PlayerPrefs.SetInt("passed_" + ld.Key, ld.Value.passed);
			PlayerPrefs.SetFloat("time_" + ld.Key, ld.Value.time);
			PlayerPrefs.SetInt("drops_" + ld.Key, ld.Value.drops);
			PlayerPrefs.SetInt("starts_" + ld.Key, ld.Value.starts);
		}

		if (forceCloud)
		{
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// The cast requires Play Games to be the active social platform; the plugin settles its own
	/// slot conflicts by longest playtime before the callback runs.
	/// </summary>
	public void OpenGPSave(string filename, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
	{
		((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(filename,
			DataSource.ReadCacheOrNetwork,
			ConflictResolutionStrategy.UseLongestPlaytime, 
			callback);
	}

	public void SavedGameOpenedForSave(SavedGameRequestStatus status, ISavedGameMetadata metadata)
	{
		Debug.LogWarning("[SAVES] SavedGameOpenedForSave (status = " + status + ")");
		// On failure only the status is logged; on success the current in-memory save is committed
		// to the opened slot.
		if (status == SavedGameRequestStatus.Success)
			UpdateGPSave(save, metadata, delegate (SavedGameRequestStatus saveUpdateStatus,
												   ISavedGameMetadata updatedSaveMetadata)
			{
				Debug.LogWarning("[SAVES] UpdateGPSave (status = " + saveUpdateStatus + ")");
			});
	}

	void UpdateGPSave(GameSave openedSave, ISavedGameMetadata metadata, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
	{
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

		// The slot description records the save's timestamp, and the payload is
		// GameSave.ToByteArray of the given save.
		SavedGameMetadataUpdate.Builder updateBuilder = new SavedGameMetadataUpdate.Builder();
		updateBuilder = updateBuilder.WithUpdatedDescription("Saved game at " + openedSave.timestamp);
		SavedGameMetadataUpdate updatedMetadata = updateBuilder.Build();
		savedGameClient.CommitUpdate(metadata, updatedMetadata, GameSave.ToByteArray(openedSave), callback);
	}


	public void SavedGameOpenedForLoad(SavedGameRequestStatus status, ISavedGameMetadata metadata)
	{
		Debug.LogWarning("[SAVES] SavedGameOpenedForLoad (status = " + status + ")");
		if (status == SavedGameRequestStatus.Success)
		{
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			saveMetadata = metadata;
			savedGameClient.ReadBinaryData(saveMetadata, delegate (SavedGameRequestStatus readDataStatus, byte[] data)
			{
				Debug.LogWarning("[SAVES] ReadBinaryData (status = " + readDataStatus + ")");

				GameSave cloudSave = null;
				// Before the game is loaded, the local copy is read only to compare with.
				if (backupSave == null)
				{
					LoadSave();
					isGameLoaded = false;
				}
				// Cloud data counts only after a successful, non-empty read. Example: an empty
				// local timestamp, from never saving on this device, accepts any cloud copy;
				// otherwise a single differing character rejects it.
				bool loadCloudSave = readDataStatus == SavedGameRequestStatus.Success && data != null && data.Length > 0;

				if (loadCloudSave)
				{
					cloudSave = GameSave.FromByteArray(data);
					Debug.LogWarning("[SAVES] Backup save timestamp = " + backupSave.timestamp + ", GP save timestamp = " + cloudSave.timestamp);
					if (backupSave.timestamp != string.Empty)
					{
						if (cloudSave.timestamp != backupSave.timestamp)
					    	loadCloudSave = false;
					}
				}
				
				Debug.LogWarning("[SAVES] ReadBinaryData 2 (loadCloudSave = " + loadCloudSave + ", isGameLoaded = " + isGameLoaded + ")");
				if (loadCloudSave)
				{
					// When the game is already loaded, a matching cloud copy changes nothing.
					// After a conflict, the chosen save is also written to PlayerPrefs with a
					// fresh timestamp and flushed.
					if (!isGameLoaded)
					{
						LoadingCompleted(cloudSave);
						if (isConflictHappened)
						{
							SaveGame(true);
						}
					}
				}
				else
				{
					// Any failed read, empty data or timestamp mismatch starts conflict handling,
					// even when the game is already loaded.
					ResolveConflict();
				}

			});
		}
	}

	void ResolveConflict()
	{
		Debug.LogWarning("[SAVES] ResolveConflict");
		// The local copy is written to the backup slot before the picker opens, so it is there to
		// choose.
		isConflictHappened = true;

		OpenGPSave(backupSaveFilename, BackupSavedGameOpenedForSave);
	}

	public void BackupSavedGameOpenedForSave(SavedGameRequestStatus status, ISavedGameMetadata metadata)
	{
		Debug.LogWarning("[SAVES] BackupSavedGameOpenedForSave (status = " + status + ")");
		// If opening fails, only the status is logged and no picker is shown; after a commit the
		// picker opens whatever the commit status.
		if (status == SavedGameRequestStatus.Success)
			UpdateGPSave(backupSave, metadata, delegate (SavedGameRequestStatus saveUpdateStatus,
												   ISavedGameMetadata updatedSaveMetadata)
			{
				Debug.LogWarning("[SAVES] UpdateGPSave (status = " + saveUpdateStatus + ")");
				ShowCloudSavesUI();
			});
	}

	/// <summary>
	/// Closing the picker reopens it, so the player must choose one; an error (offline, say) goes on
	/// with the local save. Up to 5 slots are listed, deletion is allowed and creation is not.
	/// </summary>
	void ShowCloudSavesUI()
	{
		Debug.LogWarning("[SAVES] ShowCloudSavesUI");
		uint maxNumToDisplay = 5;
		bool allowCreateNew = false;
		bool allowDelete = true;

		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.ShowSelectSavedGameUI("Select saved game",
			maxNumToDisplay,
			allowCreateNew,
			allowDelete,
			delegate (SelectUIStatus status, ISavedGameMetadata game) {
				Debug.LogWarning("[SAVES] ShowSelectSavedGameUI (status = " + status + ")");
				if (status == SelectUIStatus.SavedGameSelected)
				{
					// The chosen slot goes through the same load callback, so it is checked
					// against the local timestamp again.
					OpenGPSave(game.Filename, SavedGameOpenedForLoad);
				}
				else if (status == SelectUIStatus.UserClosedUI)
				{
					ShowCloudSavesUI();
				}
				else if (!isGameLoaded)
				{
					LoadingCompleted(backupSave);
				}
			});
	}

	void LoadingCompleted(GameSave loadedSave)
	{
		Debug.LogWarning("[SAVES] LoadingCompleted !!!!");
		// isGameLoaded is set before StartGame, so any GetSave reached from there returns this
		// save rather than reloading PlayerPrefs.
		save = loadedSave;
		isGameLoaded = true;
		LevelGameManager.GetInstance().StartGame();
	}
}
