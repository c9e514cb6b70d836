// Stands in for Google Play Games' saved games: each one is a file named after it, in the folder
// SavedGames beside the PlayerPrefs file, so a second run reads what the first wrote. Answers come
// on the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1 }
    public enum SelectUIStatus { SavedGameSelected = 1, UserClosedUI = 2, TimeoutError = 3 }
    public enum ConflictResolutionStrategy { UseLongestPlaytime }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    /// <summary>The files keep no metadata, so the update carries nothing.</summary>
    public struct SavedGameMetadataUpdate
    {
        public struct Builder
        {
            public Builder WithUpdatedDescription(string description) => this;
            public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate();
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
            Action<SelectUIStatus, ISavedGameMetadata> callback);
    }

    class SavedGameFiles : ISavedGameClient
    {
        class Metadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
        }

        readonly List<string> calls;
        public SavedGameFiles(List<string> calls) { this.calls = calls; }

        static string PathOf(ISavedGameMetadata game) => Path.Combine(Application.persistentDataPath, "SavedGames", game.Filename);

        void Answer(string call, Action answer) => Host.Post(() => { calls.Add(call); answer(); });

        /// <summary>
        /// The data source and conflict strategy are ignored and the open always answers Success,
        /// whereas the library can report failures.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback) =>
            Answer("open " + filename, () => callback(SavedGameRequestStatus.Success, new Metadata { Filename = filename }));

        /// <summary>A game never written reads as empty.</summary>
        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback) =>
            Answer("read " + metadata.Filename, () => completedCallback(SavedGameRequestStatus.Success,
                File.Exists(PathOf(metadata)) ? File.ReadAllBytes(PathOf(metadata)) : new byte[0]));

        /// <summary>
        /// The metadata update is ignored here, whereas the library applies it to the saved game's
        /// metadata.
        /// </summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback) =>
            Answer("commit " + metadata.Filename, () =>
            {
                Directory.CreateDirectory(Path.GetDirectoryName(PathOf(metadata)));
                File.WriteAllBytes(PathOf(metadata), updatedBinaryData);
                callback(SavedGameRequestStatus.Success, metadata);
            });

        /// <summary>
        /// No selection screen is shown in this stub, whereas the library shows the Play Games
        /// picker. The title, count and create/delete flags are ignored, and the answer comes from
        /// PlayGamesPlatform.offline and pickedSavedGame.
        /// </summary>
        public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
            Action<SelectUIStatus, ISavedGameMetadata> callback) =>
            Answer("picker", () =>
            {
                string picked = PlayGamesPlatform.pickedSavedGame;
                if (PlayGamesPlatform.offline) callback(SelectUIStatus.TimeoutError, null);
                else if (picked == null) callback(SelectUIStatus.UserClosedUI, null);
                else callback(SelectUIStatus.SavedGameSelected, new Metadata { Filename = picked });
            });
    }
}
