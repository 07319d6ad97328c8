// Stand-in for the PlayFab SDK's client request and result models (PlayFab.ClientModels).
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// These models keep only a few of the SDK's fields and derive from no common request or result
    /// base, so SDK members such as LoginResult.SessionTicket do not exist here.
    /// </summary>
    public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; }
    public class LoginWithAndroidDeviceIDRequest { public string AndroidDeviceId, OS, AndroidDevice; public bool? CreateAccount; }
    public class LoginWithGoogleAccountRequest { public string ServerAuthCode; public bool? CreateAccount; }
    public class LoginResult { public string PlayFabId; public bool NewlyCreated; }

    public class LinkGoogleAccountRequest { public string ServerAuthCode; public bool? ForceLink; }
    public class LinkGoogleAccountResult { }
    public class UnlinkGoogleAccountRequest { }
    public class UnlinkGoogleAccountResult { }

    public class GetAccountInfoRequest { }
    public class GetAccountInfoResult { public UserAccountInfo AccountInfo; }
    public class UserAccountInfo { public string PlayFabId; public UserTitleInfo TitleInfo; public UserGoogleInfo GoogleInfo; }
    public class UserTitleInfo { public string DisplayName; }
    public class UserGoogleInfo { public string GoogleId; }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }

    public class GetUserInventoryRequest { }
    public class GetUserInventoryResult { public Dictionary<string, int> VirtualCurrency; }
    public class AddUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    public class SubtractUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    public class ModifyUserVirtualCurrencyResult { public string VirtualCurrency; public int Balance, BalanceChange; }

    public class GetUserDataRequest { public List<string> Keys; }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    public class UserDataRecord { public string Value; public DateTime LastUpdated; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { }

    public class GetPlayerStatisticsRequest { public List<string> StatisticNames; }
    public class GetPlayerStatisticsResult { public List<StatisticValue> Statistics; }
    /// <summary>
    /// The stub server never sets Version, so it stays 0, whereas the PlayFab service reports the
    /// statistic's current version.
    /// </summary>
    public class StatisticValue { public string StatisticName; public int Value; public uint Version; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsResult { }

    public class GetLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class PlayerLeaderboardEntry { public int Position, StatValue; public string DisplayName, PlayFabId; }

    public class GetTitleDataRequest { public List<string> Keys; }
    public class GetTitleDataResult { public Dictionary<string, string> Data; }

    public class GetTimeRequest { }
    public class GetTimeResult { public DateTime Time; }
}
