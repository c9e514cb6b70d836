// Stands in for Google Play Games: the social platform (sign-in, achievements and leaderboard UIs)
// whose SavedGame client keeps the cloud saves.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        // The saved game that the player picks in the select UI; null: the player backs out.
        public static string pickedSavedGame = "SaveBackup";
        // Offline, the select UI answers with a timeout.
        public static bool offline;
        // Whether the sign-in goes through; the host chooses it.
        public static bool signInSucceeds = true;

        public static PlayGamesPlatform Instance { get; private set; }

        /// <summary>What the platform was asked, in order ("open SaveGP", "picker", ...), for tests.</summary>
        public readonly List<string> calls = new List<string>();
        public ISavedGameClient SavedGame { get; }
        public bool authenticated { get; private set; }
        public ILocalUser localUser => this;

        PlayGamesPlatform() { SavedGame = new SavedGameFiles(calls); }

        /// <summary>Each run of the game starts signed out.</summary>
        public static PlayGamesPlatform Activate()
        {
            Instance = new PlayGamesPlatform();
            Social.Active = Instance;
            return Instance;
        }

        public void Authenticate(Action<bool> callback) => Host.Post(() => callback(authenticated = signInSucceeds));
        public void ShowAchievementsUI() => calls.Add("achievements");
        public void ShowLeaderboardUI() => calls.Add("leaderboards");
    }
}
