// Stand-in for the PlayFab Unity SDK's client API: calls go to the in-process PlayFabServer, answers come on a later frame.
using System;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    /// <summary>
    /// Only a few codes are listed, numbered from 0 in order, so most of their integer values
    /// differ from those of the SDK's PlayFabErrorCode.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Success, Unknown, ConnectionError, InvalidParams, AccountNotFound, AccountAlreadyLinked, LinkedAccountAlreadyClaimed,
        AccountNotLinked, InvalidGoogleToken, InvalidVirtualCurrency, NameNotAvailable, InsufficientFunds, NotAuthenticated
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public int HttpCode;
        public string GenerateErrorReport() => Error + ": " + ErrorMessage;
    }

    class PlayFabException : Exception
    {
        public readonly PlayFabError Error;
        public PlayFabException(PlayFabErrorCode code, string message) : base(message) =>
            Error = new PlayFabError { Error = code, ErrorMessage = message,
                HttpCode = code == PlayFabErrorCode.ConnectionError ? 0 : code == PlayFabErrorCode.NotAuthenticated ? 401 : 400 };
    }

    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn() => PlayFabServer.S.session != null;

        /// <summary>Checks the connection now; logs in (if needed) and does the work on the server in the next frame, then answers.</summary>
        static void Call<T>(Action<T> resultCallback, Action<PlayFabError> errorCallback, bool needsLogin, Func<PlayFabServer, T> work)
        {
            bool offline = Application.internetReachability == NetworkReachability.NotReachable;
            Engine.Post(() =>
            {
                T result;
                try
                {
                    if (offline) throw PlayFabServer.Fail(PlayFabErrorCode.ConnectionError, "Cannot reach the PlayFab server");
                    // The SDK checks login as the call is made and throws a PlayFabException with
                    // this message from the calling method; here the check runs a frame later and
                    // the failure arrives through errorCallback as NotAuthenticated.
                    if (needsLogin && !IsClientLoggedIn()) throw PlayFabServer.Fail(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                    result = work(PlayFabServer.S);
                }
                catch (PlayFabException e)
                {
                    errorCallback?.Invoke(e.Error);
                    return;
                }
                resultCallback?.Invoke(result);
            });
        }

        /// <summary>
        /// Unlike the SDK, these methods take no customData or extraHeaders arguments, and the
        /// logins ignore PlayFabSettings.TitleId, which the SDK requires to be set.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, false, s => s.Login(request.CustomId, request.CreateAccount, a => a.CustomId, a => a.CustomId = request.CustomId));

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, false, s => s.Login(request.AndroidDeviceId, request.CreateAccount, a => a.AndroidDeviceId, a => a.AndroidDeviceId = request.AndroidDeviceId));

        public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, false, s =>
            {
                string googleId = PlayFabServer.GoogleIdOf(request.ServerAuthCode);
                return s.Login(googleId, request.CreateAccount, a => a.GoogleId, a => a.GoogleId = googleId);
            });

        public static void LinkGoogleAccount(LinkGoogleAccountRequest request, Action<LinkGoogleAccountResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, s => s.LinkGoogle(request.ServerAuthCode, request.ForceLink));

        public static void UnlinkGoogleAccount(UnlinkGoogleAccountRequest request, Action<UnlinkGoogleAccountResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, s => s.UnlinkGoogle());

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, s => s.AccountInfo());

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, s => s.SetDisplayName(request.DisplayName));

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, s => s.Inventory());

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, s => s.ChangeCurrency(request.VirtualCurrency, request.Amount, 1));

        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, s => s.ChangeCurrency(request.VirtualCurrency, request.Amount, -1));

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, s => s.GetData(request.Keys));

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, s => s.SetData(request.Data));

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, s => s.GetStatistics(request.StatisticNames));

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, s => s.SetStatistics(request.Statistics));

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, s => s.Leaderboard(request.StatisticName, request.StartPosition, request.MaxResultsCount));

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, s => s.GetTitleData(request.Keys));

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, s => new GetTimeResult { Time = PlayFabServer.Now });
    }
}
