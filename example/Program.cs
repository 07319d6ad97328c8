/*
 * Drives the game through one scripted first session and prints what each screen shows. Main
 * empties the saved prefs, resets the server and sign-in state, registers the scenes and loads
 * scene 0, then Play walks the brand screen, the world map, level 1 and the map again. Every stage
 * waits through Until, which advances game time in fixed frames until a condition holds or a time
 * budget runs out; any failed wait makes Play return false at once. Game objects' private fields
 * are read by name through Wire.Get, so renaming one in game code throws MissingFieldException,
 * which Main reports as a failure. The exit code is 0 only when Play returns true.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: a first start of the game on a device, played with scripted input on the engine
/// stand-in. Brand screen → name → world map (base-ground flight) → level 1 (one launch, the
/// rainbow, the win screen) → back on the map. Prints what the player sees at each step and
/// exits 0 only when the whole path was played.
/// </summary>
public static class Program
{
    /// <summary>
    /// One step of game time at 30 frames per second; Until counts its budgets in these steps, so a
    /// 10 s wait is about 300 frames.
    /// </summary>
    const float Frame = 1f / 30f;

    public static int Main()
    {
        // A first start: no saved PlayerPrefs, a new server, a device (not the editor) without a
        // Google account, so the game logs in with the device id.
        Engine.Reset();
        // The prefs live in a file in the temp folder; deleting it and pointing PlayerPrefs at it
        // before the first scene loads makes every value read at startup come from an empty store.
        string prefs = Path.Combine(Path.GetTempPath(), "elu-example-playerprefs.json");
        // File.Delete does not throw when the file is absent, so the first run and later runs
        // behave the same.
        File.Delete(prefs);
        PlayerPrefs.FilePath = prefs;
        PlayFab.PlayFabServer.Reset();
        GooglePlayGames.PlayGamesPlatform.Reset();
        GooglePlayGames.PlayGamesPlatform.DeviceAccount = null;
        // With isEditor false, the brand screen's editor-only dummy id panel stays unused.
        Application.isEditor = false;
        // The builders must be registered before LoadScene(0) runs the brand screen's builder.
        Scenes.RegisterAll();
        Engine.LoadScene(0);
        try
        {
            // On an exception the prefs file is left behind; the deletion at the start of the next
            // run removes it.
            bool done = Play();
            File.Delete(prefs);
            Console.WriteLine(done ? "Main path completed." : "Main path NOT completed.");
            return done ? 0 : 1;
        }
        catch (Exception e)
        {
            // Exceptions that escape Play land here, such as a MissingFieldException from Wire.
            // Exceptions the engine records in Engine.exceptions are checked at the end of Play
            // instead.
            Console.WriteLine("FAILED: " + e);
            return 1;
        }
    }

    static bool Play()
    {
        Step("Brand screen (scene " + Application.loadedLevel + ")");
        BrandscreenHandler brand = BrandscreenHandler.instance;
        Text bar = Wire.Get<Text>(brand, "loadingBarTF");
        // Remembers the last loading-bar text printed, so each new non-blank value is printed once
        // and not on every frame.
        string shown = null;
        if (!Until("the name popup", 10, () =>
            {
                if (bar.text != shown && bar.text != "")
                    Console.WriteLine("  loading bar: " + (shown = bar.text));
                // The wait ends on the frame the name popup's object becomes active, within 10 s
                // of game time.
                return Wire.Get<GameObject>(brand, "namePopup").activeSelf;
            }))
            return false;
        GlobalAppData data = GlobalAppData.instance;
        PlayFab.PlayFabServer.Account account = PlayFab.PlayFabServer.LoggedIn;
        Console.WriteLine("  logged in: " + data.loggedIn + " with " + data.CurrentlyLoggedInWith + ", server account " + account.PlayFabId
            + " for device " + account.AndroidDeviceId);
        Console.WriteLine("  name popup open, name so far: \"" + data.playerName + "\"");

        // One frame after NewName lets the three name parts and the full name reach their text
        // fields before they are read.
        brand.NewName();
        Engine.Step(Frame);
        Console.WriteLine("  New name: " + Wire.Get<Text>(brand, "name1TF").text + " + " + Wire.Get<Text>(brand, "name2TF").text
            + " + " + Wire.Get<Text>(brand, "name3TF").text + " = \"" + Wire.Get<Text>(brand, "fullNameTF").text + "\"");
        brand.AcceptName();
        // The map is detected by scene name; its build index is Scenes.WorldMapIndex, 11.
        if (!Until("the world map after Accept", 5, () => Application.loadedLevelName == "WorldMap"))
            return false;

        Step("World map (scene " + Application.loadedLevel + ", " + Application.loadedLevelName + ")");
        Console.WriteLine("  display name on the server: \"" + account.DisplayName + "\"");
        // Half a second of frames lets the map's objects run Start and their first updates before
        // the header is read.
        Engine.Run(0.5f, Frame);
        Header();
        Console.WriteLine("  Elu waits on the base ground: bolt button shown = " + Wire.Get<GameObject>(MenuHeaderHandler.instance, "boltButtonDisplay").activeSelf);
        MenuHeaderHandler.instance.FreeRide();
        SmoothFlexibleCamera flex = Camera.main.GetComponent<SmoothFlexibleCamera>();
        bool flying = false;
        // The |= runs before the second read of the flag, so the condition holds only once
        // letEluFly has been seen true and is now false again: for readings false, true, true,
        // false it first holds on the fourth check.
        if (!Until("the base-ground flight", 15, () => (flying |= SmoothFlexibleCamera.letEluFly) && !SmoothFlexibleCamera.letEluFly))
            return false;
        LevelButtonHandler level1 = LevelMenu.instance.levelButtons[0];
        // IndexOf returns -1 when the active button is not in the list, which would print level 0.
        Console.WriteLine("  base-ground flight: Elu flew to level " + (LevelMenu.instance.levelButtons.IndexOf(LevelButtonHandler.currentActiveLevelButton) + 1)
            + " at " + Round(level1.transform.position) + "; flying Elu hidden = " + !flex.baseGroundElu.activeSelf
            + ", loading = " + data.loading + ", level 1 finger shown = " + Wire.Get<GameObject>(TutorialMenuHandler.instance, "SelectLevelOneFinger").activeSelf);
        int buttonsShown = LevelMenu.instance.levelButtons.FindAll(b => b.gameObject.activeSelf).Count;
        Console.WriteLine("  level buttons shown: " + buttonsShown + " of " + LevelMenu.instance.levelButtons.Count + ", daily box in level " + data.boxInLevel);

        // The click is called directly; level n is loaded as build index n, so level 1 is scene 1.
        level1.onLevelButtonClicked();
        if (!Until("level 1 to load", 3, () => Application.loadedLevel == 1))
            return false;
        // One frame lets the level's objects run Start before the HUD texts are read.
        Engine.Step(Frame);
        Step("Level 1 (scene " + Application.loadedLevel + ")");
        InGameUIHandler hud = InGameUIHandler.instance;
        Text objective = Wire.Get<Text>(hud, "objectiveTF"), moves = Wire.Get<Text>(hud, "movesTF");
        Console.WriteLine("  objective " + objective.text + ", moves " + moves.text + ", lives " + Wire.Get<Text>(hud, "lifesTF").text
            + ", coins " + Wire.Get<Text>(hud, "boltCoinsTF").text);

        // Press on Elu, drag straight down and hold while the flower stretches, let go: Elu flies
        // straight up through the balloons.
        Vector3 press = Camera.main.WorldToScreenPoint(PlayerController.instance.transform.position);
        // The press starts at Elu's screen position with the button down for one frame.
        Input.SetMouse(press, true);
        Engine.Step(Frame);
        // The offset grows by 25 px a frame up to 250 px at i = 10 and is then held for 35 more
        // frames, about 1.2 s, while the flower stretches; the whole drag is 45 frames, 1.5 s.
        for (int i = 1; i <= 45; i++)
        {
            Input.SetMouse(press + new Vector3(0, -25 * Mathf.Min(i, 10), 0), true);
            Engine.Step(Frame);
        }
        FlowerHandler flower = Wire.Get<FlowerHandler>(PlayerController.instance, "startFlower");
        Console.WriteLine("  drag 250 px down: flower stretched " + flower.getFlowerDistance().ToString("F2") + ", ready = " + flower.flowerReady);
        // Releasing at the same 250 px offset, with the button up, launches Elu.
        Input.SetMouse(press + new Vector3(0, -250, 0), false);
        Engine.Step(Frame);
        Console.WriteLine("  released: Elu flying = " + PlayerController.instance.isMoving + ", moves " + moves.text + ", leaves left " + flower.leavesRemaining);
        if (!Until("the balloons to be collected", 5, () => GameManager.instance.remainingBalloons() == 0))
            return false;
        AudioSource music = Wire.Get<AudioSource>(GlobalSounds.instance, "backgroundMusicSource");
        Console.WriteLine("  balloons collected: objective " + objective.text + " at Elu " + Round(PlayerController.instance.transform.position)
            + "; level music " + music.clip.name + " at volume " + music.volume.ToString("F2"));
        // Wire.Get<bool> unboxes the private flag; the wait ends on the first frame Elu is on the
        // rainbow.
        if (!Until("the rainbow", 5, () => Wire.Get<bool>(PlayerController.instance, "onRainbow")))
            return false;
        Console.WriteLine("  rainbow: Elu follows the goal's path, coins laid on it: " + GameObject.FindGameObjectsWithTag("Collectable").Length);
        GameObject winScreen = Wire.Get<GameObject>(hud, "winScreen");
        // 15 s leaves room for the whole rainbow path before the win screen.
        if (!Until("the win screen", 15, () => winScreen.activeSelf))
            return false;
        // Two more seconds let the earned stars switch on in the win screen before they are
        // counted.
        Engine.Run(2f, Frame);
        int starsShown = 0;
        foreach (Image star in PointsHandler.instance.starsInWinScreen)
            starsShown += star.gameObject.activeSelf ? 1 : 0;
        // levelProgress is indexed by level number, so [1] is level 1; the server copy is read
        // from the account's levelProgress entry.
        Console.WriteLine("  win screen: " + starsShown + " stars earned, saved for level 1: " + data.levelProgress[1]
            + " (total stars " + data.totalStars + "), on the server: " + account.Data["levelProgress"].Value
            + "; lives " + data.currentLifes + "/" + data.totalLifes + ", daily chest collected: " + data.boxCollected);

        // restart(true) is expected to lead back to the world map within 3 s.
        hud.restart(true);
        if (!Until("the world map again", 3, () => Application.loadedLevelName == "WorldMap"))
            return false;
        Step("Back on the world map (scene " + Application.loadedLevel + ")");
        Engine.Step(Frame);
        Header();
        // The stars just earned appear on level 1's button one by one, 0.5 s apart.
        LevelButtonHandler button = LevelMenu.instance.levelButtons[0];
        string appearing = "";
        int starsOnMap = 0;
        // The increment runs 0.5 s of frames after each read, so stars are read at 0, 0.5, 1, 1.5
        // and 2 s; after the last read the loop still runs one more 0.5 s before it ends, and
        // starsOnMap keeps the 2 s count.
        for (int i = 0; i < 5; i++, Engine.Run(0.5f, Frame))
            appearing += (i > 0 ? " -> " : "") + (starsOnMap = StarsOn(button));
        Console.WriteLine("  level 1 on the map, every 0.5 s: " + appearing + " stars");
        Console.WriteLine("  music: level music playing = " + music.isPlaying + ", map music " + MenuHeaderHandler.instance.menuSound.clip.name
            + " at volume " + MenuHeaderHandler.instance.menuSound.volume.ToString("F2"));
        if (Engine.exceptions.Count > 0)
            Console.WriteLine("FAILED: " + Engine.exceptions.Count + " exceptions in game code, the first: " + Engine.exceptions[0].Message);
        // Success needs the map to show as many stars as were saved for level 1, at least one
        // star, and no exception recorded by the engine.
        return starsOnMap == data.levelProgress[1] && starsOnMap > 0 && Engine.exceptions.Count == 0;
    }

    /// <summary>
    /// Counts the button's star icons whose sprite is the button's fullStar sprite object; any
    /// other sprite counts as empty.
    /// </summary>
    static int StarsOn(LevelButtonHandler button)
    {
        int stars = 0;
        foreach (Image star in Wire.Get<Image[]>(button, "starIcons"))
            stars += star.sprite == Wire.Get<Sprite>(button, "fullStar") ? 1 : 0;
        return stars;
    }

    static void Step(string title)
    {
        // Prints a stage header with the game time, one decimal.
        Console.WriteLine("== " + title + " at " + Time.time.ToString("F1") + " s");
    }

    static void Header()
    {
        MenuHeaderHandler header = MenuHeaderHandler.instance;
        Console.WriteLine("  header: name \"" + Wire.Get<Text>(header, "playerNameTF").text + "\", coins " + Wire.Get<Text>(header, "boltCoinsTF").text
            + ", drops " + Wire.Get<Text>(header, "dropsTF").text + ", stars " + Wire.Get<Text>(header, "starsTF").text
            + ", lives " + Wire.Get<Text>(header, "lifesTF").text);
    }

    /// <summary>
    /// Formats x and y with one decimal; z is dropped, since the scenes place everything at z 0.
    /// </summary>
    static string Round(Vector3 v)
    {
        return "(" + v.x.ToString("F1") + ", " + v.y.ToString("F1") + ")";
    }

    /// <summary>Plays frames until the condition holds, at most the given game time.</summary>
    static bool Until(string what, float seconds, Func<bool> condition)
    {
        // The condition is checked before each frame, so one already true costs no frame. The
        // budget is a float sum of Frame, so it may allow one frame more or less than seconds ×
        // 30.
        for (float waited = 0; waited < seconds; waited += Frame)
        {
            if (condition())
                return true;
            Engine.Step(Frame);
        }
        // A last check covers the state after the final frame of the budget.
        if (condition())
            return true;
        Console.WriteLine("FAILED: no " + what + " within " + seconds + " s of game time (scene " + Application.loadedLevel + ")");
        return false;
    }
}
