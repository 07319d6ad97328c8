// Stand-in for Unity's Social API, forwarding to the Google Play Games sign-in stand-in.
using System;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>
        /// Always PlayGamesPlatform here; Unity uses Social.Active instead.
        /// </summary>
        public static ILocalUser localUser => PlayGamesPlatform.Instance.localUser;

        public static void ReportScore(long score, string board, Action<bool> callback) =>
            PlayGamesPlatform.Instance.ReportScore(score, board, callback);

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) =>
            PlayGamesPlatform.Instance.ReportProgress(achievementID, progress, callback);
    }
}
