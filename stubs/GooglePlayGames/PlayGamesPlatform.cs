// Stand-in for the Google Play Games sign-in service: signs in to the Google account the host gives the device.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        /// <summary>Host setting: the device's Google account (its Google id), null = the device has none.</summary>
        public static string DeviceAccount;
        public static readonly List<(string leaderboardId, long score)> ReportedScores = new List<(string, long)>();
        public static readonly List<(string achievementId, double progress)> ReportedProgress = new List<(string, double)>();
        public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();

        bool activated;
        string account; // the signed-in Google account, null when signed out
        public ILocalUser localUser { get; }

        PlayGamesPlatform() { localUser = new LocalUser(this); }

        public static PlayGamesPlatform Activate() { Instance.activated = true; return Instance; }

        public static void Reset()
        {
            DeviceAccount = null;
            ReportedScores.Clear();
            ReportedProgress.Clear();
            Instance = new PlayGamesPlatform();
        }

        /// <summary>The code the PlayFab server resolves to the Google account; "" when not signed in.</summary>
        public string GetServerAuthCode() => account == null ? "" : "authcode:" + account;

        public void SignOut() { account = null; }

        public void ReportScore(long score, string board, Action<bool> callback) =>
            Report(callback, () => ReportedScores.Add((board, score)));

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) =>
            Report(callback, () => ReportedProgress.Add((achievementID, progress)));

        void Report(Action<bool> callback, Action record)
        {
            bool signedIn = account != null;
            if (signedIn) record();
            Engine.Post(() => callback?.Invoke(signedIn));
        }

        class LocalUser : ILocalUser
        {
            readonly PlayGamesPlatform platform;
            public LocalUser(PlayGamesPlatform platform) { this.platform = platform; }
            public string id => platform.account ?? "";
            public string userName => platform.account ?? "";
            public bool authenticated => platform.account != null;

            public void Authenticate(Action<bool> callback) => Engine.Post(() =>
            {
                platform.account = platform.activated ? DeviceAccount : null;
                callback?.Invoke(authenticated);
            });
        }
    }
}
