/*
 * Runs the start scene against a simulated PlayFab server and player preferences, and checks
 * login, naming, the offline retry, the world map, star gates and life refills. Player seeds a
 * server account bound to this device's id and stores the last played level in PlayerPrefs.
 * StartToMap loads scene 0, waits for the world map and can wait out the base-ground flight;
 * ReloadMap loads the map again so it reads data changed since the first load. StarsOn counts
 * full-star icons on a level button and ButtonsShown counts active buttons. Tests call menu
 * handlers directly, then check the game data, the server account and the UI texts.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 3, jobs 1-7: login on the brand screen, the world map, star gates and lives.</summary>
public class LoginMapTests : GameTest
{
    /// <summary>A returning player of this device on the server, with stars per level ("3,1,...").</summary>
    static PlayFabServer.Account Player(string progress, int lastPlayed, string lifes = null)
    {
        // The account carries this device's id, so the device login at start finds it and creates
        // no new account.
        PlayFabServer.Account a = PlayFabServer.AddAccount("player");
        a.AndroidDeviceId = SystemInfo.deviceUniqueIdentifier;
        a.DisplayName = "Returning";
        a.Data["levelProgress"] = new UserDataRecord { Value = progress };
        if (lifes != null) a.Data["currentLifes"] = new UserDataRecord { Value = lifes };
        PlayerPrefs.SetInt("lastPlayedLevel", lastPlayed);
        return a;
    }

    static GlobalAppData StartToMap(bool fly = true)
    {
        // Cleared before the start. After FreeRide the wait ends once letEluFly is false again and
        // loading has finished, allowing 15 s for the flight.
        SmoothFlexibleCamera.letEluFly = false;
        Scenes.RegisterAll();
        Engine.LoadScene(0);
        RunUntil(() => Application.loadedLevelName == "WorldMap", 10, "the world map");
        Engine.Step();
        if (fly)
        {
            MenuHeaderHandler.instance.FreeRide();
            RunUntil(() => !GlobalAppData.instance.loading && !SmoothFlexibleCamera.letEluFly, 15, "the base-ground flight");
        }
        return GlobalAppData.instance;
    }

    static void ReloadMap()
    {
        Application.LoadLevel("WorldMap");
        // Two frames after the load, so the map's objects are set up before the caller reads them.
        Engine.Step();
        Engine.Step();
    }

    static int StarsOn(int button)
    {
        LevelButtonHandler b = LevelMenu.instance.levelButtons[button];
        // Counts the star icons whose sprite is the button's full-star sprite.
        return Get<Image[]>(b, "starIcons").Count(s => s.sprite == Get<Sprite>(b, "fullStar"));
    }

    static bool Shown(object owner, string field) => Get<GameObject>(owner, field).activeSelf;

    static int ButtonsShown() => LevelMenu.instance.levelButtons.Count(b => b.gameObject.activeSelf);

    [Fact] // Job 1: sign-in fails → device login → bar to 100 % → name popup → new name → map; a second start, with a Google account now, goes straight to the map on the device account.
    public void FirstStartOnDeviceNamesThePlayerAndSecondStartGoesStraightToTheMap()
    {
        // A fresh prefs file is reused after Engine.Reset, so the second start sees the first
        // start's preferences; it is deleted once the map is reached.
        string prefs = Path.Combine(Path.GetTempPath(), "loginmap-" + Guid.NewGuid() + ".json");
        PlayerPrefs.FilePath = prefs;
        Scenes.RegisterAll();
        Engine.LoadScene(0);
        BrandscreenHandler brand = BrandscreenHandler.instance;
        Text bar = Get<Text>(brand, "loadingBarTF");
        string firstBar = null;
        // Keeps the first non-empty bar text seen while waiting; ??= leaves that value in place on
        // later frames.
        RunUntil(() => { firstBar ??= bar.text == "" ? null : bar.text; return Shown(brand, "namePopup"); }, 10, "the name popup");
        PlayFabServer.Account account = PlayFabServer.LoggedIn;
        Assert.Equal(("0%", "100%", 1f), (firstBar, bar.text, Get<Slider>(brand, "loadingBarProgress").value));
        Assert.Equal((LoginMethod.deviceLogin, "device-1"), (GlobalAppData.instance.CurrentlyLoggedInWith, account.AndroidDeviceId));

        // NewName fills three word fields, and the full name is their plain concatenation.
        brand.NewName();
        string[] words = { Get<Text>(brand, "name1TF").text, Get<Text>(brand, "name2TF").text, Get<Text>(brand, "name3TF").text };
        string name = Get<Text>(brand, "fullNameTF").text;
        Assert.All(words, w => Assert.NotEmpty(w));
        Assert.Equal(string.Concat(words), name);
        brand.AcceptName();
        RunUntil(() => Application.loadedLevelName == "WorldMap", 5, "the world map");
        Assert.Equal(name, account.DisplayName);
        // Two stars on level 1 are saved here and read back by the second start.
        GlobalAppData.instance.setLevelProgress(1, 2);
        Engine.Run(0.5f);
        Assert.Empty(Engine.exceptions);

        // The reset clears the running game while the server accounts remain. A Google account is
        // now on the device, yet the second start logs into the same device account, as
        // Assert.Same shows.
        Engine.Reset();
        PlayerPrefs.FilePath = prefs;
        GooglePlayGames.PlayGamesPlatform.DeviceAccount = "g-1";
        GlobalAppData data = StartToMap(fly: false);
        File.Delete(prefs);
        Assert.Same(account, PlayFabServer.LoggedIn);
        // Total stars equal level 1's two stars.
        Assert.Equal((name, 2, 2), (Get<Text>(MenuHeaderHandler.instance, "playerNameTF").text, data.levelProgress[1], data.totalStars));
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 2: an empty name reopens the popup without a save; a taken name turns red and stays; the next name is white again.
    public void EmptyOrTakenNameReopensTheNamePopup()
    {
        Scenes.RegisterAll();
        Engine.LoadScene(0);
        BrandscreenHandler brand = BrandscreenHandler.instance;
        GameObject popup = Get<GameObject>(brand, "namePopup");
        Animator newName = Get<Animator>(brand, "newNameButtonAnimator");
        Text full = Get<Text>(brand, "fullNameTF");
        RunUntil(() => popup.activeSelf, 10, "the name popup");
        // With the popup hidden, accepting with no name brings it back within 1 s, and the text is
        // not red.
        popup.SetActive(false);
        brand.AcceptName();
        Engine.Run(1);
        Assert.True(popup.activeSelf);
        Assert.NotEqual(Color.red, full.color);

        brand.NewName();
        Assert.False(newName.GetBool("blinking"));
        // Another account takes the generated name, so accepting it fails.
        PlayFabServer.AddAccount("someone").DisplayName = GlobalAppData.instance.playerName;
        brand.AcceptName();
        // The colour before the error, compared after the next NewName.
        Color white = full.color;
        RunUntil(() => full.color == Color.red, 3, "the name error");
        Assert.True(popup.activeSelf);
        // No name was saved, and the game is still on scene 0.
        Assert.Null(PlayFabServer.LoggedIn.DisplayName);
        Assert.Equal(0, Application.loadedLevel);
        brand.NewName();
        Assert.Equal(white, full.color);
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 3: no connection at start: the popup's recheck fills and retries; back online it closes and the login finishes.
    public void NoConnectionAtStartRetriesUntilTheConnectionIsBack()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        Scenes.RegisterAll();
        Engine.LoadScene(0);
        BrandscreenHandler brand = BrandscreenHandler.instance;
        GameObject overlay = Get<GameObject>(brand, "noConnectionOverlay");
        Image fill = Get<Image>(brand, "noConnectionIconFG");
        RunUntil(() => overlay.activeSelf, 5, "the no-connection popup");
        // After 1 s the recheck circle is about half full. By 2.5 s it has started over and holds
        // less than that.
        Engine.Run(1);
        float half = fill.fillAmount;
        Engine.Run(1.5f);
        Assert.InRange(half, 0.4f, 0.6f);
        Assert.True(fill.fillAmount < half, "the recheck did not start again after 2 s");
        Assert.True(overlay.activeSelf);
        Assert.False(GlobalAppData.instance.loggedIn);

        // Back online, the overlay closes within 3 s and the login goes on to the name popup.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        RunUntil(() => !overlay.activeSelf, 3, "the popup to close");
        RunUntil(() => Shown(brand, "namePopup"), 5, "the login");
        Assert.True(GlobalAppData.instance.loggedIn);
        Assert.NotNull(PlayFabServer.LoggedIn);
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 4: the editor waits with the dummy id from PlayerPrefs; Log in shows the loading screen and reaches the map; options link/unlink.
    public void EditorStartLogsInWithTheDummyId()
    {
        Application.isEditor = true;
        PlayerPrefs.SetString("dummyId", "tester");
        PlayFabServer.AddAccount("tester").DisplayName = "Tester";
        Scenes.RegisterAll();
        Engine.LoadScene(0);
        // In the editor the start waits without logging in, and the dummy id field is filled from
        // PlayerPrefs.
        Engine.Run(5);
        BrandscreenHandler brand = BrandscreenHandler.instance;
        InputField field = Get<InputField>(brand, "dummyIdInputField");
        Assert.True(field.transform.parent.gameObject.activeSelf);
        Assert.Equal("tester", field.text);
        Assert.False(Shown(brand, "loadingScreen"));
        Assert.Null(PlayFabServer.LoggedIn);

        // The loading screen shows in the same call as the click.
        brand.LogInWithIdClicked();
        Assert.True(Shown(brand, "loadingScreen"));
        RunUntil(() => Application.loadedLevelName == "WorldMap", 5, "the world map");
        Assert.Equal(("tester", "Tester"), (PlayFabServer.LoggedIn.CustomId, GlobalAppData.instance.playerName));
        // Linking switches the current method to Google; unlinking stores the device method in
        // PlayerPrefs.
        SoundOptionsHandler.instance.GoogleLinkClicked();
        Assert.Equal(LoginMethod.googleLogin, GlobalAppData.instance.CurrentlyLoggedInWith);
        SoundOptionsHandler.instance.GoogleUnLinkClicked();
        Assert.Equal((int)LoginMethod.deviceLogin, PlayerPrefs.GetInt("loginMethod"));
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 5: stars on the buttons, the won level's new stars 0.5 s apart, its tutorial prompt, a click saves and loads after 0.2 s.
    public void WorldMapShowsStarsAnimatesNewOnesAndLoadsTheClickedLevel()
    {
        // Levels 1 and 2 have 3 and 1 stars, level 3 has none, and level 2 was played last.
        PlayFabServer.Account account = Player("3,1", 2);
        GlobalAppData data = StartToMap();
        Assert.Equal((3, 1, 0), (StarsOn(0), StarsOn(1), StarsOn(2)));
        Func<object> fingers = () => new[] { "SelectLevelOneFinger", "SelectLevelTwoFinger", "SelectLevelThreeFinger", "UpgradeTurnsFinger" }
            .Select(f => Shown(TutorialMenuHandler.instance, f)).ToArray();
        // Only the level-three finger and the upgrade finger show.
        Assert.Equal(new[] { false, false, true, true }, fingers());

        // Level 1 is set below its 3 stars and level 2 is raised to 3. After the reload level 1
        // still shows 3 and the server holds "3,3,0", so a poorer result leaves the saved one in
        // place.
        data.setLevelProgress(1, 1);
        data.setLevelProgress(2, 3);
        ReloadMap();
        // Level 2's button starts at its old star and gains one every 0.5 s: 2 at 0.6 s and 3 at
        // 1.1 s.
        int before = StarsOn(1);
        Engine.Run(0.6f);
        int half = StarsOn(1);
        Engine.Run(0.5f);
        Assert.Equal((1, 2, 3, 3), (before, half, StarsOn(1), StarsOn(0)));
        Assert.StartsWith("3,3,0", account.Data["levelProgress"].Value);
        Assert.Equal(new[] { false, false, true, true }, fingers());

        // The click saves level 3 at once but loads it only after 0.2 s: the map is still loaded
        // at 0.1 s and level 3 at 0.3 s.
        LevelMenu.instance.levelButtons[2].onLevelButtonClicked();
        Assert.Equal((3, 3), (PlayerPrefs.GetInt("lastPlayedLevel"), data.lastPlayedMission));
        Engine.Run(0.1f);
        Assert.Equal("WorldMap", Application.loadedLevelName);
        Engine.Run(0.2f);
        Assert.Equal(3, Application.loadedLevel);
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 5: dragging moves the camera target by drag × moveSpeed / screen height, clamped in y; the camera follows with x 0.
    public void DraggingTheMapMovesTheCameraTargetClampedInY()
    {
        Player("3,3,3,3,2", 2);
        StartToMap();
        SmoothFlexibleCamera cam = Camera.main.GetComponent<SmoothFlexibleCamera>();
        float y = cam.target.position.y;
        Vector3 press = new Vector3(540, 960, 0);
        Input.SetMouse(press, true);
        Engine.Step();
        Input.SetMouse(press + new Vector3(0, -96, 0), true);
        Engine.Step();
        // With 23 as moveSpeed and a 1920 px screen height, a 96 px drag downward moves the target
        // up by 96 * 23 / 1920 = 1.15 units.
        Assert.Equal(y + 96 * 23f / 1920, cam.target.position.y, 3);
        // A 9000 px drag down pins the target at yMax, and one up pins it at yMin.
        Input.SetMouse(press + new Vector3(0, -9000, 0), true);
        Engine.Step();
        Assert.Equal(cam.yMax, cam.target.position.y);
        Input.SetMouse(press + new Vector3(0, 9000, 0), true);
        Engine.Step();
        Assert.Equal(cam.yMin, cam.target.position.y);
        Input.SetMouse(press, false);
        Engine.Run(3);
        // Three seconds after the release the camera has reached the target's y at 2 decimals,
        // with x at 0.
        Assert.Equal((0f, cam.yMin), (cam.transform.position.x, (float)Math.Round(cam.transform.position.y, 2)));
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 6: too few stars → door at the first locked pack with "stars/required"; too few drops opens the shop; coins buy and reveal five buttons.
    public void StarGateOpensWhenThePackIsBought()
    {
        // Nine stars against 10 required, with 600 coins and 5 drops.
        PlayFabServer.Account account = Player("3,3,3", 3);
        account.Currencies["BC"] = 600;
        account.Currencies["DC"] = 5;
        GlobalAppData data = StartToMap();
        LevelMenu menu = LevelMenu.instance;
        HolyDoorHandler door = menu.currentHolyDoor;
        // The door takes the sixth button's place, and five buttons show.
        Assert.True(door.transform.position == menu.levelButtons[5].transform.position);
        Assert.Equal(("9/10", 5), (Get<Text>(door, "starsRequiredTF").text, ButtonsShown()));

        door.OnLevelButtonClicked();
        Assert.True(Shown(menu, "unlockLevelPackPopup"));
        // The drop purchase opens the drop shop and spends nothing, since 5 drops are too few.
        menu.PurchaseLevelUnlockWithDrop();
        Assert.True(Shown(menu, "dropShop"));
        Assert.Equal((5, 0), (data.totalDrops, data.levelUnlockBought));
        // The coin purchase takes 600 down to 50, a price of 550, on the game data, the server and
        // the header. It grants one LP, leaves drops alone and reveals five more buttons.
        menu.PurchaseLevelUnlock();
        Engine.Run(7);
        Assert.Equal((50, 50, 5, 1, "50"), (data.totalBoltCoins, account.Currencies["BC"], account.Currencies["DC"], account.Currencies["LP"],
            Get<Text>(MenuHeaderHandler.instance, "boltCoinsTF").text));
        Assert.Equal(10, ButtonsShown());
        Assert.True(menu.currentHolyDoor == null);
        Assert.False(Shown(menu, "unlockLevelPackPopup"));
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 6: the tutorial's first gate points at the door and opens the pack for free.
    public void TutorialFirstGateOpensForFree()
    {
        // Eight stars with level 4 played last; the door's finger is checked after the map is
        // reloaded.
        PlayFabServer.Account account = Player("3,3,1,1", 4);
        GlobalAppData data = StartToMap();
        ReloadMap();
        HolyDoorHandler door = LevelMenu.instance.currentHolyDoor;
        Assert.True(door.holyDoorFinger.activeSelf);
        Assert.Equal(5, ButtonsShown());

        door.OnLevelButtonClicked();
        Engine.Run(7);
        // The pack opens with LP 1 and balances of 200 coins and 50 drops.
        Assert.Equal((1, 1, 200, 50), (data.levelUnlockBought, account.Currencies["LP"], account.Currencies["BC"], account.Currencies["DC"]));
        Assert.Equal(10, ButtonsShown());
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 7: a level start costs the last life; the map's popup shows timer and prices; too few coins opens the shop, drops refill.
    public void LastLifeSpentShowsTheRefillPopupAndDropsRefill()
    {
        // One life left on the server.
        PlayFabServer.Account account = Player("3", 1, lifes: "1");
        GlobalAppData data = StartToMap();
        LevelMenu.instance.levelButtons[0].onLevelButtonClicked();
        RunUntil(() => Application.loadedLevel == 1, 3, "level 1");
        Engine.Run(0.5f);
        // Starting level 1 spent that last life, stored on the server as "0", and logged an
        // analytics start event.
        Assert.Equal((0, "0"), (data.currentLifes, account.Data["currentLifes"].Value));
        Assert.Contains("progression:Start:Level1", GameAnalyticsSDK.GameAnalytics.Events);

        InGameUIHandler.instance.restart(true);
        RunUntil(() => Application.loadedLevelName == "WorldMap", 3, "the world map");
        Engine.Step();
        MenuHeaderHandler header = MenuHeaderHandler.instance;
        Assert.True(Shown(header, "lifesEmptyPopup"));
        // The refill timer reads under 30 minutes, in hours:minutes:seconds.
        Assert.Matches(new Regex(@"^0:29:\d{1,2}$"), Get<Text>(header, "refillLifeTimerTF").text);
        // A refill costs 20 drops or 400 coins; with 200 coins the coin button is not
        // interactable.
        Assert.Equal(("20x", "400x", false), (Get<Text>(header, "refillDropCostTF").text, Get<Text>(header, "refillCoinCostTF").text,
            Get<Button>(header, "refillCoinButton").interactable));

        // Too few coins: the shop opens and neither lives nor coins change.
        header.PurchaseLifeRefillWithCoins();
        Assert.True(Shown(header, "dropShop"));
        Assert.Equal((0, 200), (data.currentLifes, data.totalBoltCoins));
        header.hideDropShop();
        header.PurchaseLifeRefill();
        Engine.Run(0.5f);
        // The drop refill restores 3 lives. 30 drops left after paying 20 means the account held
        // 50.
        Assert.Equal((3, 30, 30, "3"), (data.currentLifes, data.totalDrops, account.Currencies["DC"], account.Data["currentLifes"].Value));
        Assert.False(Shown(header, "lifesEmptyPopup"));
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 7: a refill end kept on the server runs on and fills all lives; buying a life raises the maximum, then too few drops opens the shop.
    public void RefillTimerFillsAllLivesAndBuyingALifeRaisesTheMaximum()
    {
        PlayFabServer.Account account = Player("3", 1, lifes: "0");
        // The refill end is 20 s ahead, stored in round-trip ("o") form.
        account.Data["lifeRefillEnd"] = new UserDataRecord { Value = PlayFabServer.Now.AddSeconds(20).ToString("o") };
        GlobalAppData data = StartToMap(fly: false);
        MenuHeaderHandler header = MenuHeaderHandler.instance;
        Assert.True(Shown(header, "lifesEmptyPopup"));
        // The timer shows between 10 and 19 seconds left.
        Assert.Matches(new Regex(@"^0:0:1\d$"), Get<Text>(header, "refillLifeTimerTF").text);
        Engine.Run(20.5f);
        Assert.Equal((3, "3/3", "3"), (data.currentLifes, Get<Text>(header, "lifesTF").text, account.Data["currentLifes"].Value));
        Assert.False(Shown(header, "lifesEmptyPopup"));

        header.PurchaseMaxLife();
        Engine.Run(0.5f);
        // Buying a life raises the maximum and the current lives to 4, records one lifesUp, and
        // sets the next price to 40.
        Assert.Equal((4, 4, 30, 40), (data.totalLifes, data.currentLifes, data.totalDrops, data.getNewLifeCost()));
        Assert.Equal((4, 30, 1), (account.Currencies["TL"], account.Currencies["DC"], account.Statistics["lifesUp"]));
        // 40 exceeds the 30 drops left, so the second purchase opens the shop and changes nothing.
        header.PurchaseMaxLife();
        Assert.True(Shown(header, "dropShop"));
        Assert.Equal((4, 30), (data.totalLifes, data.totalDrops));
        Assert.Empty(Engine.exceptions);
    }
}
