// Stand-in for the PlayFab game server (in process): accounts, display names, user data, currencies, statistics, title data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
    public class PlayFabServer
    {
        /// <summary>One player's account; tests may read or seed its fields.</summary>
        public class Account
        {
            public string PlayFabId, CustomId, AndroidDeviceId, GoogleId, DisplayName;
            public Dictionary<string, int> Currencies;
            public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        }

        class TitleFile
        {
            public Dictionary<string, string> TitleData { get; set; }
            public Dictionary<string, int> VirtualCurrencies { get; set; }
        }

        const string AuthCodePrefix = "authcode:"; // GooglePlayGames.PlayGamesPlatform.GetServerAuthCode gives "authcode:" + Google id
        static PlayFabServer current;
        internal static PlayFabServer S => current ??= new PlayFabServer();

        /// <summary>The server clock is DateTime.UtcNow + ClockOffset (GetTime, UserDataRecord.LastUpdated).</summary>
        public static TimeSpan ClockOffset;
        public static DateTime Now => DateTime.UtcNow + ClockOffset;
        public static Dictionary<string, string> TitleData => S.titleData;
        /// <summary>The account the client is logged in to, or null.</summary>
        public static Account LoggedIn => S.session;

        readonly List<Account> accounts = new List<Account>();
        readonly Dictionary<string, string> titleData;
        readonly Dictionary<string, int> startBalances;
        internal Account session;

        PlayFabServer()
        {
            using var json = typeof(PlayFabServer).Assembly.GetManifestResourceStream("PlayFabTitle.json");
            var file = JsonSerializer.Deserialize<TitleFile>(json);
            titleData = file.TitleData;
            startBalances = file.VirtualCurrencies;
        }

        /// <summary>A new server: no accounts, title data and balances from TitleData.json, clock offset 0, client logged out.</summary>
        public static void Reset() { current = new PlayFabServer(); ClockOffset = TimeSpan.Zero; }

        public static Account Find(string customIdOrPlayFabId) =>
            S.accounts.Find(a => a.CustomId == customIdOrPlayFabId || a.PlayFabId == customIdOrPlayFabId);

        /// <summary>Creates an account with starting balances (to seed other players, e.g. for leaderboards).</summary>
        public static Account AddAccount(string customId) { var a = S.NewAccount(); a.CustomId = customId; return a; }

        Account NewAccount()
        {
            var a = new Account { PlayFabId = (0xA1B2C3D400000000UL + (ulong)accounts.Count + 1).ToString("X16"),
                Currencies = new Dictionary<string, int>(startBalances) };
            accounts.Add(a);
            return a;
        }

        internal static Exception Fail(PlayFabErrorCode code, string message) => new PlayFabException(code, message);

        static Dictionary<string, V> Pick<T, V>(Dictionary<string, T> all, List<string> keys, Func<T, V> copy) =>
            all.Where(p => keys == null || keys.Contains(p.Key)).ToDictionary(p => p.Key, p => copy(p.Value));

        internal LoginResult Login(string id, bool? create, Func<Account, string> idOf, Action<Account> setId)
        {
            if (string.IsNullOrEmpty(id)) throw Fail(PlayFabErrorCode.InvalidParams, "The login id is missing");
            var a = accounts.Find(x => idOf(x) == id);
            bool isNew = a == null;
            if (isNew)
            {
                if (create != true) throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
                setId(a = NewAccount());
            }
            session = a;
            return new LoginResult { PlayFabId = a.PlayFabId, NewlyCreated = isNew };
        }

        /// <summary>
        /// The PlayFab service exchanges a server auth code with Google, and such a code works only
        /// once; here any "authcode:" string resolves to the id after the prefix, as often as it is
        /// used, with no call to Google.
        /// </summary>
        internal static string GoogleIdOf(string serverAuthCode)
        {
            if (serverAuthCode == null || !serverAuthCode.StartsWith(AuthCodePrefix) || serverAuthCode.Length == AuthCodePrefix.Length)
                throw Fail(PlayFabErrorCode.InvalidGoogleToken, "The Google server auth code is not valid");
            return serverAuthCode.Substring(AuthCodePrefix.Length);
        }

        internal LinkGoogleAccountResult LinkGoogle(string serverAuthCode, bool? forceLink)
        {
            string googleId = GoogleIdOf(serverAuthCode);
            if (session.GoogleId != null && session.GoogleId != googleId)
                throw Fail(PlayFabErrorCode.AccountAlreadyLinked, "This player is already linked to another Google account");
            var other = accounts.Find(a => a.GoogleId == googleId && a != session);
            if (other != null)
            {
                if (forceLink != true) throw Fail(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This Google account is linked to another player");
                other.GoogleId = null;
            }
            session.GoogleId = googleId;
            return new LinkGoogleAccountResult();
        }

        internal UnlinkGoogleAccountResult UnlinkGoogle()
        {
            if (session.GoogleId == null) throw Fail(PlayFabErrorCode.AccountNotLinked, "No Google account is linked to this player");
            session.GoogleId = null;
            return new UnlinkGoogleAccountResult();
        }

        internal GetAccountInfoResult AccountInfo() => new GetAccountInfoResult { AccountInfo = new UserAccountInfo {
            PlayFabId = session.PlayFabId, TitleInfo = new UserTitleInfo { DisplayName = session.DisplayName },
            GoogleInfo = session.GoogleId == null ? null : new UserGoogleInfo { GoogleId = session.GoogleId } } };

        internal UpdateUserTitleDisplayNameResult SetDisplayName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Length < 3 || name.Length > 25)
                throw Fail(PlayFabErrorCode.InvalidParams, "A display name has 3 to 25 characters");
            if (accounts.Exists(a => a != session && string.Equals(a.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
                throw Fail(PlayFabErrorCode.NameNotAvailable, "Name not available");
            session.DisplayName = name;
            return new UpdateUserTitleDisplayNameResult { DisplayName = name };
        }

        internal GetUserInventoryResult Inventory() =>
            new GetUserInventoryResult { VirtualCurrency = new Dictionary<string, int>(session.Currencies) };

        internal ModifyUserVirtualCurrencyResult ChangeCurrency(string code, int amount, int sign)
        {
            // The service accepts client currency changes only when the title allows them; this
            // stub never checks such a setting.
            if (code == null || !session.Currencies.TryGetValue(code, out int balance))
                throw Fail(PlayFabErrorCode.InvalidVirtualCurrency, "Unknown virtual currency: " + code);
            if (amount < 0) throw Fail(PlayFabErrorCode.InvalidParams, "Amount must not be negative");
            if (balance + sign * amount < 0) throw Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds in " + code);
            session.Currencies[code] = balance + sign * amount;
            return new ModifyUserVirtualCurrencyResult { VirtualCurrency = code, Balance = balance + sign * amount, BalanceChange = sign * amount };
        }

        internal GetUserDataResult GetData(List<string> keys) => new GetUserDataResult {
            Data = Pick(session.Data, keys, r => new UserDataRecord { Value = r.Value, LastUpdated = r.LastUpdated }) };

        internal UpdateUserDataResult SetData(Dictionary<string, string> data)
        {
            if (data == null) throw Fail(PlayFabErrorCode.InvalidParams, "Data is missing");
            // Unlike the service, no limit on the number of keys or the size of values is checked.
            foreach (var p in data)
                if (p.Value == null) session.Data.Remove(p.Key);
                else session.Data[p.Key] = new UserDataRecord { Value = p.Value, LastUpdated = Now };
            return new UpdateUserDataResult();
        }

        internal GetPlayerStatisticsResult GetStatistics(List<string> names) => new GetPlayerStatisticsResult {
            Statistics = Pick(session.Statistics, names, v => v).Select(p => new StatisticValue { StatisticName = p.Key, Value = p.Value }).ToList() };

        internal UpdatePlayerStatisticsResult SetStatistics(List<StatisticUpdate> updates)
        {
            if (updates == null || updates.Exists(u => string.IsNullOrEmpty(u.StatisticName)))
                throw Fail(PlayFabErrorCode.InvalidParams, "Statistic names are missing");
            // Each update replaces the stored value outright; the service applies the statistic's
            // aggregation method (such as Max or Sum), keeps versions and by default refuses
            // statistics posted by the client, none of which this stub models.
            foreach (var u in updates) session.Statistics[u.StatisticName] = u.Value;
            return new UpdatePlayerStatisticsResult();
        }

        internal GetLeaderboardResult Leaderboard(string stat, int start, int? max)
        {
            if (string.IsNullOrEmpty(stat) || start < 0) throw Fail(PlayFabErrorCode.InvalidParams, "Bad leaderboard request");
            return new GetLeaderboardResult { Leaderboard = accounts.Where(a => a.Statistics.ContainsKey(stat))
                .OrderByDescending(a => a.Statistics[stat])
                .Select((a, i) => new PlayerLeaderboardEntry { Position = i, PlayFabId = a.PlayFabId, DisplayName = a.DisplayName, StatValue = a.Statistics[stat] })
                .Skip(start).Take(Math.Min(max ?? 10, 100)).ToList() };
        }

        internal GetTitleDataResult GetTitleData(List<string> keys) => new GetTitleDataResult { Data = Pick(titleData, keys, v => v) };
    }
}
