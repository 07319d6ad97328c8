/*
 * End-to-end tests of the world map for a logged-in player. Each test seeds an account on the fake
 * PlayFab server, loads scene 0 and runs frames until the world map is up. It then calls UI
 * handlers directly and checks two things: the client state (GlobalAppData and the header texts)
 * and the account's currencies, data and statistics on the server. Seeding runs inside Map before
 * any scene loads, so the game starts with those values. Every test ends with Engine.exceptions
 * empty, so an exception raised during a simulated frame fails the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 3, jobs 8-14: a logged-in player on the world map (chest, turns, drop shop, social, options, header, shop).</summary>
public class MapShopTests : GameTest
{
    /// <summary>
    /// Both are properties, so each access reads the current singleton and still works after a
    /// scene reload replaces the instances.
    /// </summary>
    static GlobalAppData Data => GlobalAppData.instance;
    static MenuHeaderHandler Header => MenuHeaderHandler.instance;
    /// <summary>
    /// Text and Obj read a named field of a target through the base class's Get, returning the Text
    /// component's string or the GameObject.
    /// </summary>
    static string Text(object target, string field) => Get<Text>(target, field).text;
    static GameObject Obj(object target, string field) => Get<GameObject>(target, field);

    /// <summary>A named device player (15 stars, seeded on the server) starts the game and reaches the world map.</summary>
    static PlayFabServer.Account Map(Action<PlayFabServer.Account> seed = null)
    {
        PlayFabServer.Account a = PlayFabServer.AddAccount("tester");
        a.AndroidDeviceId = SystemInfo.deviceUniqueIdentifier;
        a.DisplayName = "Tester";
        // Five levels with 3 stars each add up to the 15 stars that the header test expects in
        // starsTF.
        a.Data["levelProgress"] = new UserDataRecord { Value = "3,3,3,3,3" };
        // The optional seed runs after the defaults, so a test can override them or add currencies
        // and other accounts before the game starts.
        seed?.Invoke(a);
        Scenes.RegisterAll();
        Engine.LoadScene(0);
        // RunUntil gives up after the given time and names what it waited for, so a map that never
        // loads fails here instead of in a later assertion.
        RunUntil(() => Application.loadedLevelName == "WorldMap", 10, "the world map");
        // The extra 0.2 s lets the map's UI finish its first frames before tests read texts and
        // buttons.
        Engine.Run(0.2f);
        return a;
    }

    /// <summary>
    /// Single throws on zero or several live instances, so a scene with a missing or duplicated
    /// component fails the test.
    /// </summary>
    static T Find<T>() where T : Component => ((T[])UnityEngine.Object.FindObjectsOfType(typeof(T))).Single();

    /// <summary>The base-ground flight: FreeRide, then Elu flies to the level.</summary>
    static void Fly()
    {
        Header.FreeRide();
        bool flying = false;
        // `flying |= ...` latches true the first time letEluFly is seen set, so the condition
        // holds only after the flight has started and then ended. Without the latch it would pass
        // at once, before the flight begins.
        RunUntil(() => (flying |= SmoothFlexibleCamera.letEluFly) && !SmoothFlexibleCamera.letEluFly, 15, "the flight");
    }

    /// <summary>Plays nothing: enters level 1 from the map and goes back with the end screen's button.</summary>
    static void LevelAndBack()
    {
        // Levels are numbered from 1 but buttons from 0, so button 0 enters level 1.
        LevelMenu.instance.levelButtons[0].onLevelButtonClicked();
        RunUntil(() => Application.loadedLevel == 1, 3, "level 1");
        // restart(true) is the end screen's path back to the world map rather than a replay of the
        // level.
        InGameUIHandler.instance.restart(true);
        RunUntil(() => Application.loadedLevelName == "WorldMap", 3, "the map again");
        Engine.Run(0.2f);
    }

    [Fact] // Job 8: box placed and shown, picked up in its level, opened on the map, credited exactly, then the wait shows.
    public void DailyChestIsPlacedCollectedOpenedCreditedAndWaits()
    {
        PlayFabServer.Account a = Map();
        LevelMenu menu = LevelMenu.instance;
        // The chest's level is read from the client and must equal the server's boxInLevel record.
        // Both must fall inside the level range.
        int box = Data.boxInLevel;
        Assert.InRange(box, 1, Scenes.LevelCount);
        Assert.Equal(box.ToString(), a.Data["boxInLevel"].Value);
        // The icon is the instantiated clone under the level menu, and it sits exactly on the
        // button of the level that holds the box.
        Transform icon = menu.transform.Cast<Transform>().Single(t => t.name == "ChestIcon(Clone)");
        Assert.Equal(menu.levelButtons[box - 1].transform.position, icon.position);
        Assert.True(Get<Button>(menu, "focusChestButton").GetComponent<Animator>().GetBool("blinking"));

        menu.levelButtons[box - 1].onLevelButtonClicked();
        RunUntil(() => Application.loadedLevel == box, 3, "the level");
        // One step lets the level's objects start, so the chest exists before Find looks for it.
        Engine.Step();
        ChestHandler chest = Find<ChestHandler>();
        // The chest is moved onto the player instead of walking there, so the pickup happens in
        // the next 0.1 s.
        chest.transform.parent.position = PlayerController.instance.transform.position;
        Engine.Run(0.1f);
        GameManager.instance.goalReached();
        Engine.Run(1);
        InGameUIHandler.instance.restart(true);
        RunUntil(() => Application.loadedLevelName == "WorldMap", 3, "the map again");
        Engine.Step();

        ChestHandler opener = Find<ChestHandler>();
        menu = LevelMenu.instance;
        Assert.True(opener.gameObject.activeSelf);
        Assert.False(menu.gameObject.activeSelf);
        // Back on the map, the server has counted one chest and reset boxInLevel to "0". The
        // header's options button stays hidden while the box is open.
        Assert.Equal(1, a.Statistics["chest"]);
        Assert.Equal("0", a.Data["boxInLevel"].Value);
        Assert.False(Obj(Header, "optionsButton").activeSelf);
        // The totals are taken just before opening, so the later checks measure only what this box
        // credits.
        int coins0 = Data.totalBoltCoins, drops0 = Data.totalDrops;
        opener.OpenBox();
        HashSet<CollectableItemHandler> items = new HashSet<CollectableItemHandler>();
        RunUntil(() =>
        {
            // Items are gathered on every frame because the box deactivates when it closes. The
            // HashSet keeps an item seen over several frames from being counted twice.
            items.UnionWith(opener.GetComponentsInChildren<CollectableItemHandler>());
            return !opener.gameObject.activeSelf;
        }, 15, "the box to close");
        // Coin and drop items are told apart by sprite name.
        int coins = items.Count(i => i.itemHolder.sprite.name == "item1"), drops = items.Count(i => i.itemHolder.sprite.name == "item2");
        Assert.InRange(coins, 4, 12);
        Assert.InRange(drops, 2, 4);
        // Each coin item is worth 5 bolt coins. For example, 6 coin items raise the total by 30,
        // while each drop item adds 1 drop.
        Assert.Equal(coins0 + 5 * coins, Data.totalBoltCoins);
        Assert.Equal(drops0 + drops, Data.totalDrops);
        // The server currencies, the client totals and the header texts must all agree after
        // crediting.
        Assert.Equal(Data.totalBoltCoins, a.Currencies["BC"]);
        Assert.Equal(Data.totalDrops, a.Currencies["DC"]);
        Assert.Equal(Data.totalBoltCoins.ToString(), Text(Header, "boltCoinsTF"));
        Assert.Equal(Data.totalDrops.ToString(), Text(Header, "dropsTF"));
        Assert.True(menu.gameObject.activeSelf && Obj(Header, "optionsButton").activeSelf);
        Engine.Run(0.5f);
        // After 0.5 s the wait reads 0:02:ss, so the next box is under three minutes away.
        Assert.Matches(@"^0:02:\d\d$", Text(menu, "remainingChestTimeTF"));
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Rule (job 8): a coin roll under the coin ratio (5) brings no coin, yet the box's drops are credited and it closes.
    public void ChestWithTooFewCoinsForOneStillGivesItsDrops()
    {
        // Min and max are both 3, so the roll is always 3. Under the coin ratio of 5 that gives no
        // coin item.
        PlayFabServer.TitleData["chestBoltCoinsMin"] = PlayFabServer.TitleData["chestBoltCoinsMax"] = "3";
        PlayFabServer.Account a = Map();
        // Marking the box collected and reloading the map opens the chest view without playing a
        // level. The two steps let the reloaded scene start.
        Data.boxCollected = true;
        Application.LoadLevel("WorldMap");
        Engine.Step();
        Engine.Step();
        ChestHandler opener = Find<ChestHandler>();
        int coins0 = Data.totalBoltCoins, drops0 = Data.totalDrops;
        opener.OpenBox();
        RunUntil(() => !opener.gameObject.activeSelf, 15, "the box to close");
        // No coins are credited, yet the 2 to 4 drops still arrive on the client and on the
        // server.
        Assert.Equal(coins0, Data.totalBoltCoins);
        Assert.InRange(Data.totalDrops - drops0, 2, 4);
        Assert.Equal(Data.totalDrops, a.Currencies["DC"]);
    }

    [Fact] // Rule (job 8): while the respawn time (3 min) runs no box is placed and the wait shows; after it a new box comes.
    public void NoNewChestUntilTheRespawnTimeHasPassed()
    {
        // The box was collected 150 s before the start. With a 180 s respawn time, about 30 s
        // remain, which the timer shows as 0:00:1x or 0:00:2x after loading.
        PlayFabServer.Account a = Map(p => p.Data["boxCollectedAt"] = new UserDataRecord { Value = PlayFabServer.Now.AddSeconds(-150).ToString("o") });
        Func<bool> iconShown = () => LevelMenu.instance.transform.Cast<Transform>().Any(t => t.name == "ChestIcon(Clone)");
        Assert.Equal(0, Data.boxInLevel);
        Assert.False(iconShown());
        Assert.Matches(@"^0:00:[12]\d$", Text(LevelMenu.instance, "remainingChestTimeTF"));

        Engine.Run(30, 0.25f);
        // Once the remaining time has passed, the wait text is empty, but no box is placed yet.
        Assert.Equal("", Text(LevelMenu.instance, "remainingChestTimeTF"));
        // A new box appears only after the map loads again, so the test enters a level and comes
        // back before checking.
        LevelAndBack();
        Assert.InRange(Data.boxInLevel, 1, Scenes.LevelCount);
        Assert.Equal(Data.boxInLevel.ToString(), a.Data["boxInLevel"].Value);
        Assert.True(iconShown());
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 9: each purchase (drops, then coins) adds one turn that flies in; with no price left the upgrade is off.
    public void TurnsUpgradeWithDropsThenCoinsAddsFlyingTurnsUntilNoPriceLeft()
    {
        // Two upgrades already bought give 4 visible turns. The drops and coins each cover one
        // purchase at the shown prices, 30 and 1500.
        PlayFabServer.Account a = Map(p => { p.Currencies["HU"] = 2; p.Currencies["DC"] = 30; p.Currencies["BC"] = 2000; });
        HealthbarDisplayHandler bar = Get<HealthbarDisplayHandler>(Header, "healthbarDisplayHandler");
        Func<int> shown = () => bar.healthbarElements.Count(e => e.activeSelf);
        Assert.Equal(4, shown());
        Assert.Equal("30x", Text(bar, "healtbarUpgradeCostTF"));
        Assert.Equal("1500x", Text(bar, "healtbarUpgradeCoinCostTF"));
        Assert.True(Get<Button>(bar, "healtbarUpgradeCoinButton").interactable);

        // The first purchase uses drops and fills element 4, the second uses coins and fills
        // element 5.
        foreach ((Action buy, int turn) in new (Action, int)[] { (bar.HealthbarIncreaseClicked, 4), (bar.HealthbarIncreaseByCoinsClicked, 5) })
        {
            buy();
            Transform element = bar.healthbarElements[turn].transform;
            // Element n rests at x = 40·n; for example element 5 rests at (200, 0, 0). It must
            // start elsewhere and reach that point within 3 s, which proves it flies in.
            Vector3 rest = new Vector3(40 * turn, 0, 0);
            Assert.NotEqual(rest, element.localPosition);
            RunUntil(() => element.localPosition == rest, 3, "the turn to fly in");
            Assert.Equal(turn + 1, shown());
        }
        // After the second purchase no further price is left. The upgrade buttons and the bar
        // itself become non-interactable, and the get-more button hides.
        Assert.True(Obj(bar, "UpgradeHealthbarFX").activeSelf);
        Assert.Equal(0, a.Currencies["DC"]);
        Assert.Equal(4, a.Currencies["HU"]);
        Assert.Equal(0, a.Currencies["BC"]);
        Assert.False(Obj(bar, "getMoreButton").activeSelf);
        Assert.False(Get<Button>(bar, "openHealthBarUpgradeButton").interactable);
        Assert.False(bar.GetComponent<Button>().interactable);
        // The header's currency texts are checked only after 4 s, once they have caught up with
        // the new totals.
        Engine.Run(4);
        Assert.Equal(("0", "0"), (Text(Header, "dropsTF"), Text(Header, "boltCoinsTF")));
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 10: the shop shows the store's prices; an unpaid purchase credits nothing, a paid one credits its drops once.
    public void DropShopShowsStorePricesAndCreditsOnlyPaidPurchasesOnce()
    {
        // Store prices are set before the map loads, so the shop shows these localized strings
        // next to the drop amounts 50, 150 and 500.
        string[] prices = { "0,99 €", "2,99 €", "7,99 €" };
        for (int i = 0; i < 3; i++)
            UnityEngine.Purchasing.UnityPurchasing.SetPrice("android_drops_0" + (i + 1), prices[i]);
        PlayFabServer.Account a = Map();
        // The test flies and round-trips a level before reading the shop texts.
        Fly();
        LevelAndBack();
        Assert.Equal(new[] { "50", "150", "500" }, Get<Text[]>(Header, "dropCostTFs").Select(t => t.text));
        Assert.Equal(prices, Get<Text[]>(Header, "dropPackCostTFs").Select(t => t.text));

        Header.showDropShop();
        // Without payment, the purchase of pack 1 leaves drops at the starting 50 and shows no
        // overlay.
        Header.PurchaseDropPackClicked(1);
        Engine.Run(1);
        Assert.Equal(50, a.Currencies["DC"]);
        Assert.Equal(50, Data.totalDrops);
        Assert.False(Obj(Header, "dropShopPurchaseOverlay").activeSelf);

        // Once payment succeeds, pack 1 adds 150 drops, so 50 + 150 = 200. The final 200 (not 350)
        // shows the earlier attempt was not credited later and this one only once.
        UnityEngine.Purchasing.UnityPurchasing.PayForTests(true);
        Header.PurchaseDropPackClicked(1);
        Engine.Run(1);
        Assert.True(Obj(Header, "dropShopPurchaseOverlay").activeSelf);
        // While the overlay is open it shows 12 spawned drop objects. The overlay closes within
        // the next 4 s.
        Assert.Equal(12, Obj(Header, "dropShopSpawnedDropsRoot").transform.childCount);
        Engine.Run(4);
        Assert.False(Obj(Header, "dropShopPurchaseOverlay").activeSelf);
        Assert.Equal(200, a.Currencies["DC"]);
        Assert.Equal(200, Data.totalDrops);
        Assert.Equal("200", Text(Header, "dropsTF"));
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 11: server progress makes the social button blink; collecting pays, marks the step used, checks the next; leaderboard rows.
    public void AchievementsCollectFromServerProgressAndLeaderboardListsRows()
    {
        PlayFabServer.Account a = Map(p =>
        {
            // A balloon count of 120 passes the first step's threshold of 10 but not the second's
            // of 100. The other two accounts exist only to fill the leaderboard.
            p.Statistics["totalBalloonsKilled"] = 120;
            foreach ((string name, int value) in new[] { ("Alice", 500), ("Bob", 30) })
            {
                PlayFabServer.Account r = PlayFabServer.AddAccount(name);
                r.DisplayName = name;
                r.Statistics["totalBalloonsKilled"] = value;
            }
        });
        // The social button blinks on arrival because the server progress has an unclaimed step.
        Assert.True(Get<Animator>(Header, "socialButtonHighlighter").GetBool("blinking"));
        SocialPopupHandler social = Obj(Header, "canvasObject").GetComponentInChildren<SocialPopupHandler>(true);
        Assert.False(social.gameObject.activeSelf);
        // The popup starts inactive and is opened by hand. One step lets it fill its entries
        // before they are read.
        social.gameObject.SetActive(true);
        Engine.Step();
        AchievementEntryHandler kaboom = Get<AchievementEntryHandler[]>(social, "achievementHandlers")[0];
        Button[] rewards = Get<Button[]>(kaboom, "rewardButtons");
        Assert.Equal("120/10", Text(kaboom, "progressTF"));
        Assert.True(rewards[0].interactable);

        kaboom.CollectReward();
        Engine.Run(0.5f);
        // 55 is the account's starting 50 drops plus the first step's reward, credited on both
        // client and server. achievementSteps records one used step.
        Assert.Equal(55, a.Currencies["DC"]);
        Assert.Equal(55, Data.totalDrops);
        Assert.Equal("1", a.Data["achievementSteps"].Value);
        Assert.False(rewards[0].interactable);
        Assert.True(Get<Animator[]>(kaboom, "rewardButtonAnimators")[0].WasTriggered("used"));
        Assert.True(rewards[1].interactable);
        // The entry moves on to the next step, whose threshold of 100 is not reached, while the
        // next reward button becomes interactable.
        Assert.Equal("120/100", Text(kaboom, "progressTF"));

        LeaderboardEntryHandler[] rows = Obj(social, "leaderboardRoot").GetComponentsInChildren<LeaderboardEntryHandler>(true);
        // Rows are ordered by score, highest first, and only the current player's row has its
        // blink animator enabled.
        Assert.Equal(new[] { "1. Alice 500", "2. Tester 120", "3. Bob 30" },
            rows.Select(r => Text(r, "posTF") + " " + Text(r, "nameTF") + " " + Text(r, "pointsTF")));
        Assert.Equal(new[] { false, true, false }, rows.Select(r => Get<Animator>(r, "blinkAnim").enabled));
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 12: saved sliders; Google link fails without an account, then links, unlinks, and a second unlink fails; Show ad.
    public void OptionsShowSettingsFollowGoogleLinkingAndAskForAnAd()
    {
        // The preferences are saved before the map loads, so the sliders must show these values on
        // their first frame.
        PlayerPrefs.SetFloat("musicSetting", 0.3f);
        PlayerPrefs.SetFloat("soundSetting", 0.6f);
        PlayFabServer.Account a = Map();
        SoundOptionsHandler options = SoundOptionsHandler.instance;
        Assert.Equal(0.3f, Get<Slider>(options, "musicSlider").value);
        Assert.Equal(0.6f, Get<Slider>(options, "soundSlider").value);
        GameObject connect = Obj(options, "googleConnectButton"), disconnect = Obj(options, "googleDisconnectButton");
        // state folds the status text and the visibility of the connect, disconnect and loading
        // objects into one string, so each step is checked by a single comparison.
        Func<string> state = () => Text(options, "googleLoginStatusTF") + (connect.activeSelf ? " +connect" : "")
            + (disconnect.activeSelf ? " +disconnect" : "") + (Obj(options, "googleConnectLoading").activeSelf ? " +loading" : "");
        Assert.Equal(" +connect", state());

        // Before the link finishes, the status text and the loading indicator show at once. With
        // no Google account on the device the link fails and the server keeps no Google id.
        options.GoogleLinkClicked();
        Assert.Equal("Connecting to Google... +loading", state());
        Engine.Run(0.5f);
        Assert.Equal("Google connection failed +connect", state());
        Assert.Null(a.GoogleId);

        // Giving the fake platform a device account lets the next link succeed and store "g-1" on
        // the server.
        GooglePlayGames.PlayGamesPlatform.DeviceAccount = "g-1";
        options.GoogleLinkClicked();
        Engine.Run(0.5f);
        Assert.Equal("Connected with Google +disconnect", state());
        Assert.Equal("g-1", a.GoogleId);
        Assert.Equal((int)LoginMethod.googleLogin, PlayerPrefs.GetInt("loginMethod"));

        options.GoogleUnLinkClicked();
        Engine.Run(0.5f);
        Assert.Equal("Not connected +connect", state());
        Assert.Null(a.GoogleId);
        // Unlinking clears the id and switches the client back to device login.
        Assert.Equal(LoginMethod.deviceLogin, Data.CurrentlyLoggedInWith);
        // A second unlink with nothing linked fails and leaves the disconnect button shown.
        options.GoogleUnLinkClicked();
        Engine.Run(0.5f);
        Assert.Equal("Google disconnection failed +disconnect", state());

        options.ShowAd();
        // ShowAd makes exactly one interstitial request, at the "Game Over" location.
        Assert.Equal(new[] { "showInterstitial:Game Over" }, ChartboostSDK.Chartboost.Requests);
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 13: server totals shown; back key toggles quit; a spend counts down at once, lives and cost follow; Restart reloads.
    public void MenuHeaderShowsTotalsQuitsCountsDownAfterFlightAndRestarts()
    {
        PlayFabServer.Account a = Map(p => { p.Currencies["DC"] = 250; p.Currencies["BC"] = 333; p.Currencies["TL"] = 8; });
        Assert.Equal(new[] { "Tester", "333", "250", "15", "8/8" },
            new[] { "playerNameTF", "boltCoinsTF", "dropsTF", "starsTF", "lifesTF" }.Select(f => Text(Header, f)));
        GameObject quit = Obj(Header, "quitPopup");
        // Each round presses and then releases Escape over two frames. The first round opens the
        // quit popup and the second closes it.
        foreach (bool open in new[] { true, false })
        {
            Input.SetKey(KeyCode.Escape, true);
            Engine.Step();
            Input.SetKey(KeyCode.Escape, false);
            Engine.Step();
            Assert.Equal(open, quit.activeSelf);
        }

        Header.PurchaseMaxLife();
        List<string> drops = new List<string>();
        // The drops text is sampled once per frame for 30 frames to watch the countdown.
        for (int i = 0; i < 30; i++, Engine.Step())
            drops.Add(Text(Header, "dropsTF"));
        // Range(130, 21) with 250 appended, reversed, gives 250, 150, 149, … 130. The text drops
        // by the 120-drop price at once and then counts down by one per frame until it reaches
        // 130.
        Assert.Equal(Enumerable.Range(130, 21).Append(250).Reverse(), drops.Distinct().Select(int.Parse));
        Assert.Equal(130, a.Currencies["DC"]);
        // The maximum lives rise from 8 to 9, and the next purchase costs 140.
        Assert.Equal(("9/9", "140x"), (Text(Header, "lifesTF"), Text(Header, "costNewLifeTF")));
        Fly();
        SmoothFlexibleCamera flex = Camera.main.GetComponent<SmoothFlexibleCamera>();
        Assert.Same(LevelMenu.instance.levelButtons[0], LevelButtonHandler.currentActiveLevelButton);
        // After the flight, the first level button is the active one, base-ground Elu is hidden,
        // no popup or loading is pending, and the menu music plays unmuted.
        Assert.False(flex.baseGroundElu.activeSelf || Header.popupOpen || Data.loading || Header.menuSound.mute);
        Assert.True(Obj(Header, "canvasObject").activeSelf && Header.menuSound.isPlaying);

        // Changing the server value just before the restart shows that the reloaded map reads its
        // totals from the server again.
        a.Currencies["DC"] = 999;
        Header.RestartGame();
        Engine.Step();
        // Restart goes through scene 0 before returning to the world map.
        Assert.Equal(0, Application.loadedLevel);
        RunUntil(() => Application.loadedLevelName == "WorldMap", 10, "the map after Restart");
        Engine.Step();
        Assert.Equal("999", Text(Header, "dropsTF"));
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 14: shop pages with their end buttons, asset holder and "visitedShop"; home-cloud item paid with coins.
    public void ShopPagesThroughAndHomeCloudPurchasePaysTheEluCost()
    {
        PlayFabServer.Account a = Map(p => p.Currencies["BC"] = 120);
        // The shop is built by hand: three pages and an asset holder with two assets, wired into
        // the handler's fields with Set.
        ShopHandler shop = Make<ShopHandler>("Shop");
        GameObject[] pages = Enumerable.Range(0, 3).Select(i => Make<Transform>("Page" + i, shop.gameObject).gameObject).ToArray();
        PlayerAssetDisplayHandler holder = Make<PlayerAssetDisplayHandler>("AssetHolder", shop.gameObject);
        GameObject[] assets = { Make<Transform>("Hat", holder.gameObject).gameObject, Make<Transform>("Cloud", holder.gameObject).gameObject };
        Set(holder, "assets", assets);
        Set(shop, "ShopElements", pages);
        Set(shop, "ShopTexts", new[] { "Elu", "Turns", "Drops" });
        Set(shop, "AssetHolder", holder.gameObject);
        Set(shop, "playerAssetDisplayHandler", new[] { holder });
        Wire.Fill(shop, shop.transform);
        // All pages start inactive, so anything active after the first step was turned on by the
        // shop itself.
        Array.ForEach(pages, p => p.SetActive(false));
        Engine.Step();
        // The state string holds the header text, one bit per active page, < or > for an enabled
        // previous or next button (- when disabled), and "holder" when the asset holder shows.
        Func<string> state = () => Text(shop, "HeaderTF") + " " + string.Concat(pages.Select(p => p.activeSelf ? 1 : 0))
            + (Get<Button>(shop, "prevButton").interactable ? " <" : " -") + (Get<Button>(shop, "nextButton").interactable ? ">" : "-")
            + (holder.gameObject.activeSelf ? " holder" : "");
        // The first page disables previous, and only that page shows the asset holder.
        Assert.Equal("Elu 100 -> holder", state());
        shop.showAsset(1);
        // showAsset(1) shows only the second asset.
        Assert.Equal(new[] { false, true }, assets.Select(x => x.activeSelf));
        shop.showNextElement();
        Assert.Equal("Turns 010 <>", state());
        shop.showNextElement();
        Assert.Equal("Drops 001 <-", state());
        shop.showPreviousElement();
        Assert.Equal("Turns 010 <>", state());
        // The count of 4 matches the first page shown plus the three page moves.
        Assert.Equal(4, GameAnalyticsSDK.GameAnalytics.Events.Count(e => e == "design:visitedShop"));

        LevelMenu.instance.HomeCloudPurchase();
        Engine.Run(2);
        // The home cloud costs 50 coins, so 120 leaves 70 on the server and in the header, and
        // homeCloudItems becomes "1".
        Assert.Equal((70, "70"), (a.Currencies["BC"], Text(Header, "boltCoinsTF")));
        Assert.Equal("1", a.Data["homeCloudItems"].Value);
        Text eluCost = Get<Text>(LevelMenu.instance, "eluCostTF");
        // The next item costs 100 and is shown in red while the 70 coins left fall short of it.
        Assert.Equal("100x", eluCost.text);
        Assert.Equal(Color.red, eluCost.color);
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Rule (jobs 9, 14): too little currency pays nothing: the turns upgrade opens the drop shop, coins and home cloud change nothing.
    public void TooLittleCurrencyBuysNothing()
    {
        // Neither 5 drops nor 30 coins cover the turn prices of 30 drops and 1500 coins, or the
        // home cloud's 50 coins.
        PlayFabServer.Account a = Map(p => { p.Currencies["DC"] = 5; p.Currencies["BC"] = 30; });
        HealthbarDisplayHandler bar = Get<HealthbarDisplayHandler>(Header, "healthbarDisplayHandler");
        // Short of drops, the turn upgrade opens the drop shop instead of buying. The coin button
        // is already disabled.
        bar.HealthbarIncreaseClicked();
        Assert.True(Obj(LevelMenu.instance, "dropShop").activeSelf);
        Assert.False(Get<Button>(bar, "healtbarUpgradeCoinButton").interactable);
        bar.HealthbarIncreaseByCoinsClicked();
        LevelMenu.instance.HomeCloudPurchase();
        Engine.Run(0.5f);
        // With no upgrades bought, two turns show, and nothing changes on client or server. The
        // home cloud price stays at its first 50.
        Assert.Equal(2, bar.healthbarElements.Count(e => e.activeSelf));
        Assert.Equal((0, 5, 30), (Data.healthbarUpgradesBought, Data.totalDrops, Data.totalBoltCoins));
        Assert.Equal((0, 5, 30), (a.Currencies["HU"], a.Currencies["DC"], a.Currencies["BC"]));
        Assert.Equal("50x", Text(LevelMenu.instance, "eluCostTF"));
        Assert.Equal("0", a.Data["homeCloudItems"].Value);
        Assert.Empty(Engine.exceptions);
    }
}
