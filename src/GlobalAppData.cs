/*
 * Keeps one copy alive across scenes that holds the player's totals, level stars, lives, daily box
 * and statistics. Start sets up the store and then the login, which falls back from Google to the
 * device account. A successful login starts one chained download that fills the fields in a fixed
 * order. After that, every change is made to the local fields first and then sent to the server by
 * changeCurrency, saveUserData or addToStatistics, all of which skip the server while loggedIn is
 * false. Update runs the lives refill timer, hands stored progress to each new achievements
 * handler and starts periodic connection checks. Times that must survive a restart are derived
 * from the server clock read at login.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;
using PlayFab;
using PlayFab.ClientModels;
using GooglePlayGames;
using GameAnalyticsSDK;
using ChartboostSDK;

// Persistent holder of the player's data. Logs in, keeps the local totals in step with the
// PlayFab server, and talks to sign-in, billing, analytics and ads.
public class GlobalAppData : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// The copy that survived Awake; Start and Update return early in any other copy.
    /// </summary>
    public static GlobalAppData instance;
    /// <summary>
    /// Set only by OnInitialized once the store is ready; Awake clears both store fields, so
    /// IsInitialized is false until then.
    /// </summary>
    public static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;
    // Set when the player ran out of lives in a level; the map's header plays the fall once.
    public static bool fallDownElu;

    #region Settings
    /// <summary>
    /// levelProgress gets levelCount + 1 entries, so level numbers 1..levelCount index it directly.
    /// </summary>
    [SerializeField]
    private int levelCount = 30;
    [SerializeField]
    private float debugLifesReadyInSeconds = 5;
    /// <summary>
    /// generateName takes one random word from each of the three lists.
    /// </summary>
    [SerializeField]
    private string[] nameWords1 = { "Happy", "Sleepy", "Brave", "Tiny", "Shiny", "Wild", "Lucky", "Fluffy", "Swift", "Jolly" };
    [SerializeField]
    private string[] nameWords2 = { "Blue", "Golden", "Green", "Rainbow", "Cloud", "Sky", "Star", "Moon", "Sun", "Dew" };
    [SerializeField]
    private string[] nameWords3 = { "Elu", "Drop", "Balloon", "Flower", "Bolt", "Leaf", "Petal", "Sprout", "Breeze", "Seed" };
    #endregion

    #region Player Data
    public bool loading = true;
    /// <summary>
    /// While false, no currency, user data or statistic change reaches the server, and the change
    /// is kept only locally.
    /// </summary>
    public bool loggedIn = false;
    public LoginMethod CurrentlyLoggedInWith;
    public string playerName;

    /// <summary>
    /// Local copies of the server currencies DC, BC, HU, LP and TL, filled by readCurrencies.
    /// </summary>
    public int totalDrops;
    public int totalBoltCoins;
    public int healthbarUpgradesBought;
    public int levelUnlockBought;
    public int levelsUnlocked;
    public int totalLifes;
    public int currentLifes;
    /// <summary>
    /// One timer for all missing lives: at 0 the refill is not running, and when it runs out all
    /// lives come back at once, not one by one.
    /// </summary>
    public float remainingSecondsUntilAllLifesFull;

    // Stars per level, 0..3; index = level number, entry 0 unused.
    public int[] levelProgress;
    public int totalStars;
    /// <summary>
    /// Both are set by every setLevelProgress call, even when the stars did not improve.
    /// </summary>
    public LevelProgress lastPlayedMatch;
    public LevelProgress beforeLastPlayedMatch;
    public int lastPlayedMission;

    /// <summary>
    /// Level that holds the daily box; 0 means none is placed.
    /// </summary>
    public int boxInLevel;
    public bool boxCollected;
    public bool showAllBoxes;

    /// <summary>
    /// Server time of the last collection; the default value means never collected.
    /// </summary>
    private DateTime lastBoxCollected;
    private int homeCloudItemsBought;
    /// <summary>
    /// Collected steps per achievement, by achievement index; GiveAchievementReward grows it when
    /// needed.
    /// </summary>
    private int[] achievementSteps = new int[0];
    /// <summary>
    /// Local copy of the server statistics; addToStatistics sends totals computed from it, not
    /// increments, so the server gets whatever this dictionary holds.
    /// </summary>
    private Dictionary<string, int> statistics = new Dictionary<string, int>();
    #endregion

    // Statistic names = achievement names (AchievementData.achievementName).
    private const string balloonsStatistic = "totalBalloonsKilled";
    private const string dbsStatistic = "DBSKilled";
    private const string starsStatistic = "stars";
    private const string lifesUpStatistic = "lifesUp";
    private const string chestStatistic = "chest";
    /// <summary>
    /// Number of rows GetLeaderboard requests.
    /// </summary>
    private const int leaderboardSize = 10;

    // User data keys.
    private const string levelProgressKey = "levelProgress";
    private const string levelsUnlockedKey = "levelsUnlocked";
    private const string lifesKey = "currentLifes";
    private const string lifeRefillEndKey = "lifeRefillEnd";
    private const string boxInLevelKey = "boxInLevel";
    private const string boxCollectedKey = "boxCollectedAt";
    private const string achievementStepsKey = "achievementSteps";
    private const string homeCloudItemsKey = "homeCloudItems";
    private const string loginMethodKey = "loginMethod";

    /// <summary>
    /// Set only at the end of the download chain; applyAchievements does nothing before that.
    /// </summary>
    private bool dataLoaded = false;
    /// <summary>
    /// Kept so GoogleSetup in the editor logs in again with the same id.
    /// </summary>
    private string customId;
    /// <summary>
    /// Marks that the brand screen shows the no-connection popup, so onConnectionOk knows it has to
    /// tell the brand screen.
    /// </summary>
    private bool brandscreenNoConnectionShown = false;
    private float connectionCheckTimer = 0;
    /// <summary>
    /// Together with serverTimeReadAt, the input of serverNow.
    /// </summary>
    private DateTime serverTimeAtLogin;
    private float serverTimeReadAt;
    /// <summary>
    /// The handler last filled by applyAchievements; a new handler, as from a reloaded map scene,
    /// differs from it and is filled again.
    /// </summary>
    private AchievementDataHandler achievementsAppliedTo;

    private void Awake()
    {
        // A second copy, created when scene 0 is loaded again, destroys itself so the data survives.
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(transform.gameObject);
            // One entry per level plus the unused entry 0.
            levelProgress = new int[levelCount + 1];
            m_StoreController = null;
            m_StoreExtensionProvider = null;
            // 0 when no level has been stored yet.
            lastPlayedMission = PlayerPrefs.GetInt("lastPlayedLevel");
            // A missing key reads as 0, which is the LoginMethod value numbered 0.
            CurrentlyLoggedInWith = (LoginMethod)PlayerPrefs.GetInt(loginMethodKey);
        }
    }

    private void Start()
    {
        // A duplicate awaiting destruction must not set up a second store or login.
        if (instance != this)
            return;
        // The store is set up before the login, independently of it.
        InitializePurchasing();
        // On a device the login starts at once; the editor waits for the dummy id (LogInWithId).
        if (!Application.isEditor)
            GoogleSetup();
    }

    private void Update()
    {
        if (instance != this)
            return;

        // The refill runs while a life is missing; at 0 all lives are full.
        if (currentLifes < totalLifes)
        {
            // Only sets the timer when none runs, so calling it every frame does not restart it.
            // Example: refill duration 600, two lives missing: after 600 seconds
            // setLifes(totalLifes) restores both.
            startRefill();
            remainingSecondsUntilAllLifesFull -= Time.deltaTime;
            if (remainingSecondsUntilAllLifesFull <= 0)
            {
                setLifes(totalLifes);
                // The header shows the new count only while it exists.
                if (MenuHeaderHandler.instance != null)
                    MenuHeaderHandler.instance.setLifesDisplay(currentLifes, totalLifes);
            }
        }

        // The world map's achievements get the stored progress once they exist; the header then
        // rechecks its social button.
        if (dataLoaded && AchievementDataHandler.instance != null && AchievementDataHandler.instance != achievementsAppliedTo)
        {
            // Sets achievementsAppliedTo, so this block runs once per handler.
            applyAchievements();
            if (MenuHeaderHandler.instance != null && MenuHeaderHandler.instance.setupComplete)
                MenuHeaderHandler.instance.refreshDisplay();
        }

        // An interval of 0 or less turns the periodic check off.
        if (GlobalVariables.instance != null && GlobalVariables.instance.internetConnectionCheckIntervall > 0)
        {
            connectionCheckTimer += Time.deltaTime;
            if (connectionCheckTimer >= GlobalVariables.instance.internetConnectionCheckIntervall)
            {
                connectionCheckTimer = 0;
                ConnectionCheck();
            }
        }
    }

    #region Login
    public void GoogleSetup()
    {
        // Only an editor login that went through LogInWithId has a customId; otherwise the editor
        // uses the normal path below.
        if (Application.isEditor && customId != null)
        {
            LogInWithId(customId);
            return;
        }
        // A device player (never linked, or unlinked in the options) keeps the device account.
        if ((LoginMethod)PlayerPrefs.GetInt(loginMethodKey) == LoginMethod.deviceLogin)
        {
            loginWithDevice();
            return;
        }
        // Google sign-in is tried only when the stored method is not device login; a failed
        // sign-in falls back to the device account, so either way a login request is sent.
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate(success =>
        {
            if (success)
                loginWithGoogle();
            else
                loginWithDevice();
        });
    }

    void loginWithGoogle()
    {
        // CreateAccount makes the first login with this Google account create the server account.
        LoginWithGoogleAccountRequest request = new LoginWithGoogleAccountRequest { ServerAuthCode = PlayGamesPlatform.Instance.GetServerAuthCode(), CreateAccount = true };
        PlayFabClientAPI.LoginWithGoogleAccount(request, result => onLoggedIn(LoginMethod.googleLogin), onError);
    }

    void loginWithDevice()
    {
        // The device identifier is the account key, so another device starts another account
        // unless Google is linked.
        LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = SystemInfo.deviceUniqueIdentifier, CreateAccount = true };
        PlayFabClientAPI.LoginWithAndroidDeviceID(request, result => onLoggedIn(LoginMethod.deviceLogin), onError);
    }

    public void LogInWithId(string id)
    {
        customId = id;
        LoginWithCustomIDRequest request = new LoginWithCustomIDRequest { CustomId = id, CreateAccount = true };
        // The login method stays the one loaded from PlayerPrefs in Awake.
        PlayFabClientAPI.LoginWithCustomID(request, result => onLoggedIn(CurrentlyLoggedInWith), onError);
    }

    public void SetLoginMethod(LoginMethod method)
    {
        // Read by GoogleSetup at the next start to choose between the device and the Google path.
        PlayerPrefs.SetInt(loginMethodKey, (int)method);
    }

    /// <summary>
    /// Flags and the stored method are set before the downloads, because their server writes need
    /// loggedIn.
    /// </summary>
    void onLoggedIn(LoginMethod method)
    {
        loggedIn = true;
        CurrentlyLoggedInWith = method;
        SetLoginMethod(method);
        brandscreenNoConnectionShown = false;
        GlobalVariables.instance.DownloadDataFromPlayfab();
        downloadPlayerData();
    }

    /// <summary>
    /// Logged in: only the data is read again; otherwise the whole login starts over.
    /// </summary>
    public void RedownloadPlayerData()
    {
        loading = true;
        if (loggedIn)
        {
            GlobalVariables.instance.DownloadDataFromPlayfab();
            downloadPlayerData();
        }
        else
        {
            GoogleSetup();
        }
    }

    // Reads the server clock, currencies, user data, statistics and the name, one after the
    // other, moving the brand screen's loading bar; then opens the name popup or the map.
    void downloadPlayerData()
    {
        // Each request starts only in the success callback of the previous one; a failure goes to
        // onError and ends the chain, so the bar stays where it was and onPlayerDataLoaded is not
        // called.
        setLoadingProgress(0);
        PlayFabClientAPI.GetTime(new GetTimeRequest(), time =>
        {
            // The clock is read first because readUserData uses serverNow for the lives refill
            // end.
            serverTimeAtLogin = time.Time;
            serverTimeReadAt = Time.time;
            setLoadingProgress(0.2f);
            PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), inventory =>
            {
                // Currencies come before user data because currentLifes is clamped to totalLifes.
                readCurrencies(inventory.VirtualCurrency);
                setLoadingProgress(0.4f);
                PlayFabClientAPI.GetUserData(new GetUserDataRequest(), data =>
                {
                    readUserData(data.Data);
                    setLoadingProgress(0.6f);
                    PlayFabClientAPI.GetPlayerStatistics(new GetPlayerStatisticsRequest(), stats =>
                    {
                        // The server list replaces the local statistics completely.
                        statistics.Clear();
                        if (stats.Statistics != null)
                        {
                            foreach (StatisticValue stat in stats.Statistics)
                                statistics[stat.StatisticName] = stat.Value;
                        }
                        setLoadingProgress(0.8f);
                        PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest(), account =>
                        {
                            UserAccountInfo info = account.AccountInfo;
                            // No title display name gives null, which opens the name popup.
                            playerName = info != null && info.TitleInfo != null ? info.TitleInfo.DisplayName : null;
                            // Set before applyAchievements, which returns while it is false.
                            dataLoaded = true;
                            applyAchievements();
                            setLoadingProgress(1);
                            onPlayerDataLoaded();
                        }, onError);
                    }, onError);
                }, onError);
            }, onError);
        }, onError);
    }

    void onPlayerDataLoaded()
    {
        // Nothing happens outside the brand screen, e.g. after RedownloadPlayerData from another
        // scene.
        if (BrandscreenHandler.instance == null)
            return;
        if (string.IsNullOrEmpty(playerName))
            BrandscreenHandler.instance.OpenEnterNamePopup();
        else
            BrandscreenHandler.instance.LoadWorldMapMaybe();
    }

    void setLoadingProgress(float progress)
    {
        if (BrandscreenHandler.instance != null)
            BrandscreenHandler.instance.setLoadingbarProgress(progress);
    }

    void readCurrencies(Dictionary<string, int> currencies)
    {
        // A currency missing from the server reads as 0.
        totalDrops = currency(currencies, Currency.DC);
        totalBoltCoins = currency(currencies, Currency.BC);
        healthbarUpgradesBought = currency(currencies, Currency.HU);
        levelUnlockBought = currency(currencies, Currency.LP);
        totalLifes = currency(currencies, Currency.TL);
        // A new player starts with lifesAtStart lives.
        if (totalLifes <= 0)
        {
            totalLifes = GlobalVariables.instance.lifesAtStart;
            changeCurrency(Currency.TL, totalLifes);
        }
    }

    int currency(Dictionary<string, int> currencies, Currency code)
    {
        int value;
        // The enum name is the currency key, e.g. Currency.DC looks up "DC".
        return currencies != null && currencies.TryGetValue(code.ToString(), out value) ? value : 0;
    }

    void readUserData(Dictionary<string, UserDataRecord> data)
    {
        // Stored stars shift by one: "3,2" gives levelProgress[1] = 3 and [2] = 2, other levels 0.
        // Entries past levelCount are dropped, and a stored 5 becomes 3.
        levelProgress = new int[levelCount + 1];
        int[] stars = parseInts(userValue(data, levelProgressKey));
        for (int i = 0; i < stars.Length && i < levelCount; i++)
            levelProgress[i + 1] = Mathf.Clamp(stars[i], 0, 3);
        updateTotalStars();

        // A missing or unreadable value leaves 0.
        int.TryParse(userValue(data, levelsUnlockedKey), out levelsUnlocked);
        int.TryParse(userValue(data, boxInLevelKey), out boxInLevel);
        int.TryParse(userValue(data, homeCloudItemsKey), out homeCloudItemsBought);
        // A failed parse leaves the default time, which means the box was never collected.
        tryParseTime(userValue(data, boxCollectedKey), out lastBoxCollected);
        achievementSteps = parseInts(userValue(data, achievementStepsKey));

        // The refill end is a server time, so lives also refill while the game is closed.
        int lifes;
        // A missing value means full lives; a stored 7 with 5 total lives becomes 5.
        currentLifes = int.TryParse(userValue(data, lifesKey), out lifes) ? Mathf.Clamp(lifes, 0, totalLifes) : totalLifes;
        remainingSecondsUntilAllLifesFull = 0;
        if (currentLifes < totalLifes)
        {
            DateTime refillEnd;
            // Example: a refill end 90 seconds after the server's now gives 90; a missing end
            // starts the full duration.
            remainingSecondsUntilAllLifesFull = tryParseTime(userValue(data, lifeRefillEndKey), out refillEnd)
                ? (float)(refillEnd - serverNow()).TotalSeconds
                : GlobalVariables.instance.lifeRefillDurationInSeconds;
            // An end already passed while the game was closed restores all lives, and setLifes
            // also saves.
            if (remainingSecondsUntilAllLifesFull <= 0)
                setLifes(totalLifes);
        }
    }

    void saveUserData()
    {
        // Logged out, nothing is stored; the local fields keep their changes.
        if (!loggedIn)
            return;
        // levelsUnlocked is written by LevelMenu and goes to the server with the next save.
        Dictionary<string, string> data = new Dictionary<string, string>();
        // Join with start index 1 skips entry 0: {0, 3, 2, 0} becomes "3,2,0", which readUserData
        // reads back shifted by one.
        data[levelProgressKey] = string.Join(",", Array.ConvertAll(levelProgress, v => v.ToString()), 1, levelProgress.Length - 1);
        data[levelsUnlockedKey] = levelsUnlocked.ToString();
        data[lifesKey] = currentLifes.ToString();
        // Stored as an absolute server time, not as the remaining seconds; empty while lives are
        // full.
        data[lifeRefillEndKey] = currentLifes < totalLifes ? formatTime(serverNow().AddSeconds(remainingSecondsUntilAllLifesFull)) : string.Empty;
        data[boxInLevelKey] = boxInLevel.ToString();
        // The default time is written as empty, which tryParseTime later fails on, giving the
        // default again.
        data[boxCollectedKey] = lastBoxCollected == default(DateTime) ? string.Empty : formatTime(lastBoxCollected);
        data[achievementStepsKey] = string.Join(",", Array.ConvertAll(achievementSteps, v => v.ToString()));
        data[homeCloudItemsKey] = homeCloudItemsBought.ToString();
        // Every key is written on each save; success needs no handling.
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = data }, result => { }, onError);
    }

    static string userValue(Dictionary<string, UserDataRecord> data, string key)
    {
        UserDataRecord record;
        // null for a missing key or record, which every parser here treats as no value.
        return data != null && data.TryGetValue(key, out record) && record != null ? record.Value : null;
    }

    static int[] parseInts(string text)
    {
        // null or empty gives an empty array; an unreadable part becomes 0, so "3,x,1" gives {3,
        // 0, 1}.
        if (string.IsNullOrEmpty(text))
            return new int[0];
        return Array.ConvertAll(text.Split(','), part =>
        {
            int value;
            int.TryParse(part, out value);
            return value;
        });
    }

    static string formatTime(DateTime utc)
    {
        // The round-trip format keeps the kind of the time, which tryParseTime reads back with
        // RoundtripKind.
        return utc.ToString("o", CultureInfo.InvariantCulture);
    }

    static bool tryParseTime(string text, out DateTime utc)
    {
        return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out utc);
    }

    // The server clock read at login, moved on by the game's time since then.
    DateTime serverNow()
    {
        // Before the first GetTime answer, the device clock stands in.
        if (serverTimeAtLogin == default(DateTime))
            return DateTime.UtcNow;
        // Example: the server said 12:00:00 at Time.time 5; at Time.time 65 this returns 12:01:00.
        return serverTimeAtLogin.AddSeconds(Time.time - serverTimeReadAt);
    }
    #endregion

    #region Connection
    // A connection error shows the current screen's popup; other errors show the brand screen's
    // reload button (elsewhere they are only logged).
    void onError(PlayFabError error)
    {
        // Every error is logged before it is sorted.
        Debug.LogWarning(error.GenerateErrorReport());
        if (error.Error == PlayFabErrorCode.ConnectionError)
            showNoConnection();
        else if (BrandscreenHandler.instance != null)
            BrandscreenHandler.instance.ShowReloadButton();
    }

    void showNoConnection()
    {
        // The brand screen gets the popup first; only it sets the flag that onConnectionOk checks.
        if (BrandscreenHandler.instance != null)
        {
            brandscreenNoConnectionShown = true;
            BrandscreenHandler.instance.ShowNoConnectionPopup();
        }
        else if (MenuHeaderHandler.instance != null)
        {
            MenuHeaderHandler.instance.ShowNoConnectionPopup();
        }
    }

    // Any answer but a connection error means the server is reachable (a missing login too).
    public void ConnectionCheck()
    {
        // GetTime is used only as a probe; its result is ignored.
        PlayFabClientAPI.GetTime(new GetTimeRequest(), result => onConnectionOk(), error =>
        {
            if (error.Error == PlayFabErrorCode.ConnectionError)
                showNoConnection();
            else
                onConnectionOk();
        });
    }

    void onConnectionOk()
    {
        // Only a popup shown on the brand screen is closed from here.
        if (brandscreenNoConnectionShown && BrandscreenHandler.instance != null)
        {
            brandscreenNoConnectionShown = false;
            BrandscreenHandler.instance.OnRegainedConnection();
        }
    }
    #endregion

    #region Name
    public void generateName()
    {
        string name1 = nameWords1[UnityEngine.Random.Range(0, nameWords1.Length)];
        string name2 = nameWords2[UnityEngine.Random.Range(0, nameWords2.Length)];
        string name3 = nameWords3[UnityEngine.Random.Range(0, nameWords3.Length)];
        // Words are joined without spaces, e.g. "Happy" + "Blue" + "Elu" gives "HappyBlueElu";
        // nothing is sent until saveName.
        playerName = name1 + name2 + name3;
        if (BrandscreenHandler.instance != null)
            BrandscreenHandler.instance.showName(name1, name2, name3);
    }

    public void saveName()
    {
        UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest { DisplayName = playerName };
        PlayFabClientAPI.UpdateUserTitleDisplayName(request, result =>
        {
            // The name the server returns is kept, and the map loads only after the name is
            // stored.
            playerName = result.DisplayName;
            if (BrandscreenHandler.instance != null)
                BrandscreenHandler.instance.LoadWorldMap();
        }, error =>
        {
            // A taken or invalid name goes back to the brand screen for another try; other errors
            // take the general path.
            if (error.Error == PlayFabErrorCode.NameNotAvailable || error.Error == PlayFabErrorCode.InvalidParams)
            {
                if (BrandscreenHandler.instance != null)
                    BrandscreenHandler.instance.HandleNameError();
            }
            else
            {
                onError(error);
            }
        });
    }
    #endregion

    #region Currencies
    // Sends a change of a currency to the server; the caller has already changed the local total.
    void changeCurrency(Currency code, int amount)
    {
        // Zero or logged out sends nothing; the local change made by the caller stays.
        if (amount == 0 || !loggedIn)
            return;
        // Both requests take a positive amount, so the sign chooses the request.
        if (amount > 0)
            PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest { VirtualCurrency = code.ToString(), Amount = amount }, result => { }, onError);
        else
            PlayFabClientAPI.SubtractUserVirtualCurrency(new SubtractUserVirtualCurrencyRequest { VirtualCurrency = code.ToString(), Amount = -amount }, result => { }, onError);
    }

    // Pays cost in drops (DC) or bolt coins (BC) when the player has enough, else changes nothing.
    bool pay(Currency code, int cost)
    {
        // Every code other than DC is checked against bolt coins. Example: 50 drops and a cost of
        // 60 returns false and changes nothing.
        int have = code == Currency.DC ? totalDrops : totalBoltCoins;
        // A negative cost is refused, so pay can never add money.
        if (cost < 0 || have < cost)
            return false;
        if (code == Currency.DC)
            totalDrops -= cost;
        else
            totalBoltCoins -= cost;
        changeCurrency(code, -cost);
        return true;
    }

    public void setItems(int boltCoins, int drops)
    {
        // Negative amounts are allowed and are subtracted on the server by changeCurrency.
        totalBoltCoins += boltCoins;
        totalDrops += drops;
        changeCurrency(Currency.BC, boltCoins);
        changeCurrency(Currency.DC, drops);
    }

    public bool BuyHealthbarUpgradeWithDrops(int cost)
    {
        return buyHealthbarUpgrade(Currency.DC, cost);
    }

    public bool BuyHealthbarUpgradeWitCoins(int cost)
    {
        return buyHealthbarUpgrade(Currency.BC, cost);
    }

    bool buyHealthbarUpgrade(Currency code, int cost)
    {
        if (!pay(code, cost))
            return false;
        healthbarUpgradesBought++;
        // The upgrade count is itself a server currency, HU, raised by one.
        changeCurrency(Currency.HU, 1);
        return true;
    }

    public int getCurrentEluCost()
    {
        // Rises with each item bought: with a ratio of 10 and 2 items bought, the next costs (2 +
        // 1) * 10 = 30.
        return (homeCloudItemsBought + 1) * GlobalVariables.instance.dropToCoinRatio;
    }

    public bool canPayCurrentEluCost()
    {
        return totalBoltCoins >= getCurrentEluCost();
    }

    public bool buyHomeCloudStuff()
    {
        if (!pay(Currency.BC, getCurrentEluCost()))
            return false;
        homeCloudItemsBought++;
        // The item count is user data, not a currency, so it is stored with saveUserData.
        saveUserData();
        return true;
    }
    #endregion

    #region Progress
    public void setLevelProgress(int level, int stars)
    {
        // Entry 0 and numbers past the last level have no stars.
        if (level <= 0 || level >= levelProgress.Length)
        {
            Debug.LogWarning("no progress entry for level " + level);
            return;
        }
        int before = levelProgress[level];
        // Stars never go down: before 2 and a new result of 1 keeps 2 without saving; a result of
        // 3 stores 3.
        int after = Mathf.Max(before, Mathf.Clamp(stars, 0, 3));
        beforeLastPlayedMatch = new LevelProgress { level = level, starCount = before };
        lastPlayedMatch = new LevelProgress { level = level, starCount = after };
        if (after > before)
        {
            levelProgress[level] = after;
            updateTotalStars();
            // The difference is added so the stars statistic equals totalStars: statistic 10 and
            // totalStars 12 adds 2.
            addToStatistics(new[] { starsStatistic }, new[] { totalStars - statistic(starsStatistic) });
            saveUserData();
        }
    }

    void updateTotalStars()
    {
        totalStars = 0;
        // Starts at 1 because entry 0 is unused.
        for (int i = 1; i < levelProgress.Length; i++)
            totalStars += levelProgress[i];
    }

    public bool buyLevelUnlock(int pack, int coinCost)
    {
        return buyLevelUnlockWith(Currency.BC, pack, coinCost);
    }

    public bool buyLevelUnlockWithDrops(int pack, int dropCost)
    {
        return buyLevelUnlockWith(Currency.DC, pack, dropCost);
    }

    bool buyLevelUnlockWith(Currency code, int pack, int cost)
    {
        if (!pay(code, cost))
            return false;
        setLevelUnlockBought(pack);
        return true;
    }

    // The tutorial's first gate opens one pack for free.
    public void addLevelPack()
    {
        // One pack more than already bought.
        setLevelUnlockBought(levelUnlockBought + 1);
    }

    void setLevelUnlockBought(int pack)
    {
        // Only the difference goes to the server: from 1 to 3 adds 2, and a lower pack subtracts.
        changeCurrency(Currency.LP, pack - levelUnlockBought);
        levelUnlockBought = pack;
        saveUserData();
    }
    #endregion

    #region Lifes
    // Sends the level's start to analytics; when logged in the attempt costs a life.
    public void TrackLevelStarted()
    {
        // loadedLevel is the scene index, so scene 3 sends "Level3".
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "Level" + Application.loadedLevel);
        // Without a login or with no lives left, the start costs nothing.
        if (loggedIn && currentLifes > 0)
        {
            currentLifes--;
            startRefill();
            saveUserData();
        }
    }

    // A missing life starts the refill from the full duration, unless one is already running.
    void startRefill()
    {
        // A refill already running keeps its time left.
        if (remainingSecondsUntilAllLifesFull <= 0)
            remainingSecondsUntilAllLifesFull = GlobalVariables.instance.lifeRefillDurationInSeconds;
    }

    public void lifeGained()
    {
        if (currentLifes < totalLifes)
            setLifes(currentLifes + 1);
    }

    void setLifes(int lifes)
    {
        // Values are clamped to 0..totalLifes; full lives stop the timer, and every call saves.
        currentLifes = Mathf.Clamp(lifes, 0, totalLifes);
        if (currentLifes >= totalLifes)
            remainingSecondsUntilAllLifesFull = 0;
        saveUserData();
    }

    public int getRefillLifeCost()
    {
        // Grows with the missing lives: base 10, 5 per life and 2 missing cost 10 + 5 * 2 = 20.
        return GlobalVariables.instance.dropPriceBaseForRefill + GlobalVariables.instance.dropPricePerLifeForRefill * (totalLifes - currentLifes);
    }

    public int getRefillLifeCoinsCost()
    {
        return GlobalVariables.instance.keyCoinsPriceBaseForRefill + GlobalVariables.instance.keyCoinsPricePerLifeForRefill * (totalLifes - currentLifes);
    }

    public bool refillLifes(int lifes)
    {
        // The price follows the missing lives, while lifes is the new count, clamped by setLifes.
        return refillLifesWith(Currency.DC, getRefillLifeCost(), lifes);
    }

    public bool refillLifesWithCoins(int lifes)
    {
        return refillLifesWith(Currency.BC, getRefillLifeCoinsCost(), lifes);
    }

    bool refillLifesWith(Currency code, int cost, int lifes)
    {
        if (!pay(code, cost))
            return false;
        setLifes(lifes);
        return true;
    }

    public int getNewLifeCost()
    {
        // Example: 5 lives at start, 7 now and a base of 100 give 2 bought, so the next costs 100
        // * 3 = 300.
        int lifesBought = Mathf.Max(0, totalLifes - GlobalVariables.instance.lifesAtStart);
        return GlobalVariables.instance.priceBaseForBuyLife * (lifesBought + 1);
    }

    // One more life, raising the maximum too.
    public bool buyLife()
    {
        if (!pay(Currency.DC, getNewLifeCost()))
            return false;
        totalLifes++;
        // The new life is usable at once, not only added to the maximum.
        currentLifes++;
        changeCurrency(Currency.TL, 1);
        addToStatistics(new[] { lifesUpStatistic }, new[] { 1 });
        saveUserData();
        return true;
    }

    public void DEBUG_SETLIFESREADYSOON()
    {
        // Only a running refill is shortened.
        if (currentLifes < totalLifes)
        {
            remainingSecondsUntilAllLifesFull = debugLifesReadyInSeconds;
            saveUserData();
        }
    }
    #endregion

    #region Daily Box
    // Places a box in a random playable level when none is placed and none was collected within
    // chestRespawnAfterMinutes, and shows a placed box on the map.
    public void generateDailyBox()
    {
        if (boxInLevel <= 0 && !hasCollectedBox())
        {
            // The upper bound of Range with ints is exclusive, so the box lands in level
            // 1..playableLevels().
            boxInLevel = UnityEngine.Random.Range(1, playableLevels() + 1);
            saveUserData();
        }
        // Shown only when the map has a button for that level.
        if (boxInLevel > 0 && LevelMenu.instance != null && boxInLevel <= LevelMenu.instance.levelButtons.Count)
            LevelMenu.instance.showBoxInLevel(boxInLevel);
    }

    // The map's visible level buttons once it has counted them, else up to the level after the
    // last one played.
    int playableLevels()
    {
        int count = 1;
        // Without the map's count: stars in levels 1 and 2 give 3; the result is kept within
        // 1..levelCount.
        if (LevelMenu.instance != null && LevelMenu.instance.levelsUnlockedCount > 0)
        {
            count = LevelMenu.instance.levelsUnlockedCount;
        }
        else
        {
            for (int i = 1; i < levelProgress.Length; i++)
            {
                if (levelProgress[i] > 0)
                    count = i + 1;
            }
        }
        return Mathf.Clamp(count, 1, levelProgress.Length - 1);
    }

    public void setDailyBoxCollected()
    {
        // Server time, so the respawn wait follows the server clock once GetTime has answered.
        lastBoxCollected = serverNow();
        boxCollected = false;
        // With no box placed, generateDailyBox places the next one after the respawn time.
        boxInLevel = 0;
        addToStatistics(new[] { chestStatistic }, new[] { 1 });
        saveUserData();
    }

    public bool hasCollectedBox()
    {
        // Never collected counts as not collected; otherwise true while the respawn time is still
        // running.
        return lastBoxCollected != default(DateTime) && remainingChestTime() > TimeSpan.Zero;
    }

    TimeSpan remainingChestTime()
    {
        // Example: collected at 10:00 with 60 minutes respawn, now 10:45 leaves 15 minutes; past
        // 11:00 it is zero, never negative.
        TimeSpan left = lastBoxCollected.AddMinutes(GlobalVariables.instance.chestRespawnAfterMinutes) - serverNow();
        return left > TimeSpan.Zero ? left : TimeSpan.Zero;
    }

    // true: "h:mm:ss", false: "mm:ss".
    public string getRemainingChestTime(bool withHours)
    {
        TimeSpan left = remainingChestTime();
        if (withHours)
            return string.Format("{0}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
        return string.Format("{0:00}:{1:00}", (int)left.TotalMinutes, left.Seconds);
    }
    #endregion

    #region Achievements And Leaderboard
    public void IncreaseTotalBalloonsKilled(int amount)
    {
        addToStatistics(new[] { balloonsStatistic }, new[] { amount });
    }

    public void IncreaseDBSKilled(int amount)
    {
        addToStatistics(new[] { dbsStatistic }, new[] { amount });
    }

    public void IncreaseBothBalloonsKilled(int balloons, int dbs)
    {
        addToStatistics(new[] { balloonsStatistic, dbsStatistic }, new[] { balloons, dbs });
    }

    int statistic(string name)
    {
        int value;
        // A statistic the server never returned counts as 0.
        return statistics.TryGetValue(name, out value) ? value : 0;
    }

    // Adds to the local statistics and the achievements of the same names, and sets the new
    // values on the server in one call.
    void addToStatistics(string[] names, int[] amounts)
    {
        List<StatisticUpdate> updates = new List<StatisticUpdate>();
        for (int i = 0; i < names.Length; i++)
        {
            // The total, not the amount, is sent: local 40 plus 5 sends 45.
            int value = statistic(names[i]) + amounts[i];
            statistics[names[i]] = value;
            updates.Add(new StatisticUpdate { StatisticName = names[i], Value = value });

            AchievementDataHandler handler = AchievementDataHandler.instance;
            if (handler != null && handler.achievements != null)
            {
                for (int a = 0; a < handler.achievements.Length; a++)
                {
                    // Achievements are matched to statistics by name.
                    if (handler.achievements[a].achievementName == names[i])
                        handler.SetAchievementProgress(a, value);
                }
            }
        }
        // Logged out, only the local statistics and achievements change.
        if (loggedIn)
            PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest { Statistics = updates }, result => { }, onError);
    }

    // Gives the world map's achievements their collected steps and progress from the server.
    void applyAchievements()
    {
        AchievementDataHandler handler = AchievementDataHandler.instance;
        if (!dataLoaded || handler == null || handler.achievements == null)
            return;
        achievementsAppliedTo = handler;
        for (int i = 0; i < handler.achievements.Length; i++)
        {
            // Achievements without a stored entry start with 0 collected steps.
            handler.achievements[i].stepsCollected = i < achievementSteps.Length ? achievementSteps[i] : 0;
            handler.SetAchievementProgress(i, statistic(handler.achievements[i].achievementName));
        }
    }

    public void CollectAchievementReward(int achievementIndex)
    {
        // CollectReward calls GiveAchievementReward, which saves.
        if (AchievementDataHandler.instance != null)
            AchievementDataHandler.instance.CollectReward(achievementIndex);
    }

    public void GiveAchievementReward(int drops, int achievementIndex, int step)
    {
        totalDrops += drops;
        changeCurrency(Currency.DC, drops);
        // Example: index 4 with 2 stored entries grows the array to 5; the new entries are 0.
        if (achievementSteps.Length <= achievementIndex)
            Array.Resize(ref achievementSteps, achievementIndex + 1);
        achievementSteps[achievementIndex] = step;
        saveUserData();
    }

    public void GetLeaderboard()
    {
        // The top rows by balloons killed, starting at the first place.
        GetLeaderboardRequest request = new GetLeaderboardRequest { StatisticName = balloonsStatistic, StartPosition = 0, MaxResultsCount = leaderboardSize };
        PlayFabClientAPI.GetLeaderboard(request, result =>
        {
            if (SocialPopupHandler.instance == null || result.Leaderboard == null)
                return;
            foreach (PlayerLeaderboardEntry entry in result.Leaderboard)
                SocialPopupHandler.instance.ShowLeaderboardElement(entry.Position + 1, entry.DisplayName, entry.StatValue);
        }, onError);
    }
    #endregion

    #region Services
    public void TrackAnalytics(string eventName)
    {
        GameAnalytics.NewDesignEvent(eventName);
    }

    public void ShowAd(CBLocation location)
    {
        Chartboost.showInterstitial(location);
    }

    public void SignOutAndLinkToGoogle()
    {
        setGoogleStatus("Connecting to Google...");
        PlayGamesPlatform.Activate();
        // Any current Google session is signed out before the new authentication.
        PlayGamesPlatform.Instance.SignOut();
        Social.localUser.Authenticate(success =>
        {
            if (!success)
            {
                googleLinkFailed("Google sign-in failed");
                return;
            }
            // With ForceLink false, a Google account already linked to another player makes the
            // link fail, which goes to googleLinkFailed.
            LinkGoogleAccountRequest request = new LinkGoogleAccountRequest { ServerAuthCode = PlayGamesPlatform.Instance.GetServerAuthCode(), ForceLink = false };
            PlayFabClientAPI.LinkGoogleAccount(request, result =>
            {
                CurrentlyLoggedInWith = LoginMethod.googleLogin;
                SetLoginMethod(LoginMethod.googleLogin);
                setGoogleStatus("Connected with Google");
                if (SoundOptionsHandler.instance != null)
                    SoundOptionsHandler.instance.OnGoogleLinked();
            }, error => googleLinkFailed(error.ErrorMessage));
        });
    }

    void googleLinkFailed(string reason)
    {
        Debug.LogWarning("Google link failed: " + reason);
        setGoogleStatus("Google connection failed");
        if (SoundOptionsHandler.instance != null)
            SoundOptionsHandler.instance.GoogleLinkFailed();
    }

    public void UnLinkFromGoogle()
    {
        setGoogleStatus("Disconnecting from Google...");
        PlayFabClientAPI.UnlinkGoogleAccount(new UnlinkGoogleAccountRequest(), result =>
        {
            CurrentlyLoggedInWith = LoginMethod.deviceLogin;
            // The next start uses the device path in GoogleSetup.
            SetLoginMethod(LoginMethod.deviceLogin);
            PlayGamesPlatform.Instance.SignOut();
            setGoogleStatus("Not connected");
            if (SoundOptionsHandler.instance != null)
                SoundOptionsHandler.instance.UnGoogleUnlinked();
        }, error =>
        {
            Debug.LogWarning("Google unlink failed: " + error.ErrorMessage);
            setGoogleStatus("Google disconnection failed");
            if (SoundOptionsHandler.instance != null)
                SoundOptionsHandler.instance.GoogleUnLinkFailed();
        });
    }

    void setGoogleStatus(string status)
    {
        if (SoundOptionsHandler.instance != null)
            SoundOptionsHandler.instance.setGoogleStatus(status);
    }
    #endregion

    #region In-App Purchases
    void InitializePurchasing()
    {
        // Without pack ids the store is never set up and IsInitialized stays false.
        if (GlobalVariables.instance == null || GlobalVariables.instance.dropPackIds == null)
            return;
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string productId in GlobalVariables.instance.dropPackIds)
            builder.AddProduct(productId, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized
    {
        get { return m_StoreController != null && m_StoreExtensionProvider != null; }
    }

    public void buyDropPack(int index)
    {
        // Purchases are refused before the store is ready or for an index outside the pack list.
        if (!IsInitialized || index < 0 || index >= GlobalVariables.instance.dropPackIds.Length)
        {
            Debug.LogWarning("buyDropPack: store not initialized or no pack " + index);
            return;
        }
        Product product = m_StoreController.products.WithID(GlobalVariables.instance.dropPackIds[index]);
        if (product != null && product.availableToPurchase)
            m_StoreController.InitiatePurchase(product);
        else
            Debug.LogWarning("buyDropPack: product not available: " + index);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogWarning("OnInitializeFailed: " + error);
    }

    // Only a purchase the store reports as paid arrives here; a refused one credits nothing.
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // dropPackAmount is read at the same index as dropPackIds, so both arrays must list packs
        // in the same order.
        int index = Array.IndexOf(GlobalVariables.instance.dropPackIds, args.purchasedProduct.definition.id);
        if (index < 0 || index >= GlobalVariables.instance.dropPackAmount.Length)
        {
            Debug.LogWarning("ProcessPurchase: unknown product " + args.purchasedProduct.definition.id);
            // An unknown product is still reported as complete, with nothing credited.
            return PurchaseProcessingResult.Complete;
        }
        int drops = GlobalVariables.instance.dropPackAmount[index];
        // The server is credited here; the local total is raised either by the header or by the
        // line below, not by both.
        changeCurrency(Currency.DC, drops);
        // The header credits the local total and shows the drops flying in.
        if (MenuHeaderHandler.instance != null)
        {
            MenuHeaderHandler.instance.OnDropPackPurchaseConfirmed();
            MenuHeaderHandler.instance.refreshDisplay();
        }
        else
            totalDrops += drops;
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.LogWarning("Purchase failed: " + product.definition.id + ", " + failureReason);
    }
    #endregion
}
