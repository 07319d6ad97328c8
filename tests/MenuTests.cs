using System;
using System.Globalization;
using System.IO;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Issue2Test
{
    [Fact] // Job 11: the back key closes an open popup and brings the hidden menu header back with its popup state cleared (header and app data only awake).
    public void BackKeyClosesPopupAndBringsHeaderBack()
    {
        GlobalAppData data = Make<GlobalAppData>("AppData");
        data.enabled = false;
        data.totalStars = 20;
        MenuHeaderHandler header = Make<MenuHeaderHandler>("MenuHeader");
        header.enabled = false;
        header.popupOpen = true;
        GameObject options = Go("OptionsButton");
        Button shop = Make<Button>("DropShopButton");
        Animator social = Make<Animator>("SocialButton");
        Fields(header, "optionsButton", options, "dropShopButton", shop, "socialButtonHighlighter", social);
        foreach (GameObject go in new[] { options, shop.gameObject, social.gameObject }) go.SetActive(false);
        GameObject popup = Make<SelfCloseablePopup>("Popup").gameObject;
        Engine.Step();
        header.gameObject.SetActive(false);
        Assert.True(SelfCloseablePopup.isOpen);
        Input.SetKey(KeyCode.Escape, true);
        Engine.Step();
        Assert.False(popup.activeSelf || SelfCloseablePopup.isOpen, "popup closed");
        Assert.True(header.gameObject.activeSelf);
        Assert.False(header.popupOpen);
        Assert.True(options.activeSelf && shop.gameObject.activeSelf && social.gameObject.activeSelf);
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 11: the community link opens its address; the level menu's test screenshot is saved to a file named by date and time.
    public void LinkOpensAddressAndScreenshotIsSaved()
    {
        Make<LinkToWeb>("Discord").Discord();
        Assert.Equal(new[] { "https://discord.gg/EXAMPLE" }, Application.openedUrls);
        string dir = Path.Combine(Path.GetTempPath(), "issue2-shots-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = dir;
        DateTime before = DateTime.Now.AddSeconds(-1);
        Make<LevelMenu>("LevelMenu").postTestScreenshot();
        DateTime after = DateTime.Now;
        string file = Path.GetFileName(Assert.Single(Directory.GetFiles(dir)));
        Directory.Delete(dir, true);
        DateTime stamp = DateTime.ParseExact(file, "'Screenshot_'yyyy-MM-dd_HH-mm-ss'.png'", CultureInfo.InvariantCulture);
        Assert.InRange(stamp, before, after);
    }

    [Fact] // Job 11: a posted score reaches the signed-in player's leaderboard, except in the editor.
    public void PostScoreReportsToLeaderboardExceptInEditor()
    {
        GooglePlayGames.PlayGamesPlatform.DeviceAccount = "google-1";
        GooglePlayGames.PlayGamesPlatform.Activate();
        Social.localUser.Authenticate(ok => { });
        Engine.Step();
        SocialPopupHandler.PostScore(123);
        Application.isEditor = true;
        SocialPopupHandler.PostScore(456);
        Assert.Equal(new[] { ("LEADERBOARD_ID", 123L) }, GooglePlayGames.PlayGamesPlatform.ReportedScores);
    }

    [Fact] // Job 12: each tuning value comes from the server's title data; a missing or non-number key gives 0 and an error line.
    public void TitleDataFillsTheTuningValues()
    {
        string[] keys = PlayFabServer.TitleData.Keys.ToArray();
        GlobalVariables vars = Vars();
        foreach (string key in keys) Set(vars, key, -1);
        PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = "player", CreateAccount = true }, r => { }, e => { });
        PlayFabServer.TitleData["lifesAtStart"] = "many";
        PlayFabServer.TitleData.Remove("adAfterLosesCount");
        Engine.Step();
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try { vars.DownloadDataFromPlayfab(); Engine.Step(); }
        finally { Console.SetOut(console); }
        foreach (string key in keys)
            Assert.Equal(key == "lifesAtStart" || key == "adAfterLosesCount" ? 0 : int.Parse(PlayFabServer.TitleData[key]), Get<int>(vars, key));
        Assert.Contains("Error: error parsing: lifesAtStart from: many", log.ToString());
        Assert.Contains("Error: Failed to get data: adAfterLosesCount", log.ToString());
        Assert.Empty(Engine.exceptions);
    }
}
