// Stand-in for Google Play Games Services for Unity (GooglePlayGames...): sign-in is a local player
// at once; the saved-game "cloud" is a folder of files under Application.persistentDataPath/cloud/.
// Opening a saved game answers on the next frame, as the plugin's callbacks come back later.
using System;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork }

    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames() => this;
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1, AuthenticationError = -3, BadInputError = -4 }

    public enum ConflictResolutionStrategy { UseLongestPlaytime }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
        string Description { get; }
        TimeSpan TotalTimePlayed { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        internal TimeSpan? playedTime;
        internal string description;

        public struct Builder
        {
            SavedGameMetadataUpdate u;

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime) { u.playedTime = newPlayedTime; return this; }
            public Builder WithUpdatedDescription(string newDescription) { u.description = newDescription; return this; }
            public SavedGameMetadataUpdate Build() => u;
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISavedGameClient
    {
        static PlayGamesPlatform instance;
        bool signedIn;

        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();
        /// <summary>
        /// The flag is only stored here, and nothing in this file logs.
        /// </summary>
        public static bool DebugLogEnabled { get; set; }
        public ISavedGameClient SavedGame => this;

        /// <summary>
        /// The configuration is ignored, so saved games work here even without EnableSavedGames,
        /// unlike the plugin, which needs them enabled in the configuration.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }
        public static PlayGamesPlatform Activate() => Instance;

        public void Authenticate(Action<bool> callback)
        {
            signedIn = true;
            callback(true);
        }

        public void SignOut() { signedIn = false; }

        class Metadata : ISavedGameMetadata
        {
            public bool IsOpen { get; set; }
            public string Filename { get; set; }
            public string Description { get; set; }
            public TimeSpan TotalTimePlayed { get; set; }
        }

        // The saved-game client. Each save: <name>.sav holds the data, <name>.meta the played
        // time (ticks) and then the description. Reading and committing need an open metadata.
        static string PathOf(string name, string ext) => Path.Combine(UnityEngine.Application.persistentDataPath, "cloud", name + ext);

        SavedGameRequestStatus Check(ISavedGameMetadata m)
        {
            return !signedIn ? SavedGameRequestStatus.AuthenticationError
                : m == null || !m.IsOpen ? SavedGameRequestStatus.BadInputError : SavedGameRequestStatus.Success;
        }

        void ISavedGameClient.OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            if (!signedIn)
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            // The data source and conflict strategy are ignored, since one local copy leaves
            // nothing to resolve.
            var meta = new Metadata { IsOpen = true, Filename = filename, Description = "" };
            if (File.Exists(PathOf(filename, ".meta")))
            {
                string[] lines = File.ReadAllLines(PathOf(filename, ".meta"));
                meta.TotalTimePlayed = TimeSpan.FromTicks(long.Parse(lines[0]));
                meta.Description = string.Join("\n", lines, 1, lines.Length - 1);
            }
            UnityEngine.Engine.OnNextFrame(() => completedCallback(SavedGameRequestStatus.Success, meta));
        }

        void ISavedGameClient.ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            // Reading and committing call back before they return here, while the plugin answers
            // them later, as open does in this file.
            SavedGameRequestStatus status = Check(metadata);
            if (status != SavedGameRequestStatus.Success)
                completedCallback(status, null);
            else
                completedCallback(status, File.Exists(PathOf(metadata.Filename, ".sav")) ? File.ReadAllBytes(PathOf(metadata.Filename, ".sav")) : new byte[0]);
        }

        // Writes data and metadata; the given metadata is closed after it (open again to write again).
        void ISavedGameClient.CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            SavedGameRequestStatus status = Check(metadata);
            if (status != SavedGameRequestStatus.Success)
            {
                completedCallback(status, null);
                return;
            }
            var meta = new Metadata
            {
                Filename = metadata.Filename,
                TotalTimePlayed = update.playedTime ?? metadata.TotalTimePlayed,
                Description = update.description ?? metadata.Description
            };
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(meta.Filename, ".sav")));
            File.WriteAllBytes(PathOf(meta.Filename, ".sav"), updatedBinaryData);
            File.WriteAllText(PathOf(meta.Filename, ".meta"), meta.TotalTimePlayed.Ticks + "\n" + meta.Description);
            ((Metadata)metadata).IsOpen = false;
            completedCallback(status, meta);
        }
    }
}
