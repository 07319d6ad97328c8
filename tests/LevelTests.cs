/*
 * Drives whole levels through the test engine: Play registers level n with an optional builder for
 * extra scene objects, waits for the device login, runs an optional setup against the loaded
 * global data, then loads the level and steps it once. Drag and Launch press on Elu's screen
 * point, drag by a pixel vector and release, so each test steers Elu by that vector and then runs
 * frames until a named condition holds or a time limit runs out. Small helpers read HUD texts,
 * Elu's poses, the aim preview and the music source through named fields of the singletons. Each
 * test ends by asserting that the engine recorded no exceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Playing a level (issue 4, "Jobs this makes work" 1-6): a level built by Scenes.Level(n) after a
/// device login, with extra walls, stations, teleporters and enemies where a job needs them.
/// </summary>
public class LevelTests : GameTest
{
    static PlayerController Elu => PlayerController.instance;
    static GlobalAppData Data => GlobalAppData.instance;
    /// <summary>
    /// These helpers read the current singleton each time they are called, so after a level restart
    /// they reach the new scene's objects.
    /// </summary>
    static string Hud(string field) => Get<Text>(InGameUIHandler.instance, field).text;
    static GameObject Pose(string field) => Get<GameObject>(Elu.eluFaceManager, field);
    static LineRenderer Preview => Get<LineRenderer>(Elu, "aimPreview");
    static AudioSource Music => Get<AudioSource>(GlobalSounds.instance, "backgroundMusicSource");

    /// <summary>
    /// Matches the exact name and takes the first hit; First throws when nothing matches, so a
    /// misspelled name fails the test at once.
    /// </summary>
    static GameObject Find(string name) =>
        ((Transform[])UnityEngine.Object.FindObjectsOfType(typeof(Transform))).First(t => t.name == name).gameObject;

    /// <summary>
    /// z is forced to 0, so a moved object stays on the level's plane.
    /// </summary>
    static void Place(string name, float x, float y) => Find(name).transform.position = new Vector3(x, y, 0);

    /// <summary>A scene object with a trigger collider: a box of w x h, or a circle of radius w when h is 0.</summary>
    static GameObject Thing(string name, string tag, float x, float y, float w, float h = 0)
    {
        // The object has no parent and sits at (x, y); the tests tag it Enemy, Wall, Destructable
        // or Untagged to pick how the level reacts to it.
        GameObject go = Scenes.Obj(name, null, x, y);
        go.tag = tag;
        if (h > 0) Scenes.Box(go, w, h); else Scenes.Circle(go, w);
        return go;
    }

    /// <summary>Logs in with the device (3 lives), then loads level n as built by the example plus extra.</summary>
    static void Play(int n, Action extra = null, Action before = null)
    {
        Scenes.RegisterAll();
        // extra runs inside the scene builder, after the example level, so the objects it adds or
        // moves exist as soon as the level loads.
        Engine.RegisterScene(n, "Level" + n, () => { Scenes.Level(n); extra?.Invoke(); });
        Scenes.Globals();
        // Waits up to 5 s for the login and the loaded player data. before then runs against that
        // data, so lives, progress or coins it sets are in place when the level reads them on
        // load.
        RunUntil(() => Data != null && Data.loggedIn && Get<bool>(Data, "dataLoaded"), 5, "the login");
        before?.Invoke();
        Engine.LoadScene(n);
        // Runs one frame of the loaded level before the test starts.
        Engine.Step();
    }

    /// <summary>Presses on Elu and drags by (dx, dy) screen pixels in one frame; dy &lt; 0 aims upward.</summary>
    static Vector3 Drag(float dx, float dy)
    {
        // The press starts on Elu's own screen point. The first step registers the press and the
        // second the moved pointer; the button stays held, so the caller decides when to release.
        // The returned point is the dragged position.
        Vector3 p = Camera.main.WorldToScreenPoint(Elu.transform.position);
        Input.SetMouse(p, true);
        Engine.Step();
        Input.SetMouse(p += new Vector3(dx, dy, 0), true);
        Engine.Step();
        return p;
    }

    static void Launch(float dx, float dy)
    {
        // Releases at the dragged point and steps once, the frame in which the launch happens.
        Input.SetMouse(Drag(dx, dy), false);
        Engine.Step();
    }

    [Fact] // Job 1: a 120 px (1.25 unit) drag down launches Elu up at 10 * 1.25 / 2.5 = 5 u/s; leaf, move and bar follow.
    public void Launch_SendsEluOffAndUsesAMove()
    {
        Play(1);
        FlowerHandler flower = Get<FlowerHandler>(Elu, "startFlower");
        HealthbarDisplayHandler bar = Get<HealthbarDisplayHandler>(InGameUIHandler.instance, "healthbar");
        AudioSource music = Music;
        Assert.Equal("2", Hud("movesTF"));

        // The button is still held here, so the aim pose, the preview and the muted music can be
        // checked before the release.
        Vector3 p = Drag(0, -120);
        Assert.True(Pose("EluAim").activeSelf);
        Assert.NotNull(music.outputAudioMixerGroup);
        Assert.True(flower.flowerReady);
        Assert.True(Preview.enabled);
        // The preview starts at Elu's resting point (0, -2) and ends 0.8 units above it.
        Assert.Equal((new Vector3(0, -2, 0), new Vector3(0, -1.2f, 0), Color.white), (Preview.GetPosition(0), Preview.GetPosition(1), Preview.endColor));
        Input.SetMouse(p, false);
        Engine.Step();
        Assert.False(Preview.enabled);
        // Height right after the release, the base for the distance flown.
        float y0 = Elu.transform.position.y;

        Assert.True(Elu.isMoving);
        Assert.True(Pose("FlyingElu").activeSelf);
        Assert.Null(music.outputAudioMixerGroup);
        Assert.False(flower.flowerReady);
        // The flower starts with 3 leaves; the launch takes the leaf at index 2, and the move
        // counter drops from 2 to 1.
        Assert.Equal(2, flower.leavesRemaining);
        Assert.False(flower.leaves[2].activeSelf);
        Assert.Equal("1", Hud("movesTF"));
        Assert.False(bar.healthbarElements[1].activeSelf);
        Assert.True(bar.healthbarElements[0].GetComponent<Animator>().GetBool("blinking"));
        Engine.Run(0.3f);
        // At 5 u/s for 0.3 s Elu covers 1.5 units; the range 1.35 to 1.55 brackets that. The drag
        // was straight down, so x stays 0.
        Assert.InRange(Elu.transform.position.y - y0, 1.35f, 1.55f);
        Assert.Equal(0f, Elu.transform.position.x, 3);
        Engine.Run(1);
        // With Elu gone, the flower ends about one unit below its start at y -2.
        Assert.InRange(flower.transform.position.y, -3f, -2.9f);
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 1: a drag shorter than minDragDistance (0.5) or aiming downward launches nothing and uses no move; Elu stays on its flower.
    public void ShortOrDownwardDrag_DoesNotLaunch()
    {
        Play(1);
        FlowerHandler flower = Get<FlowerHandler>(Elu, "startFlower");
        // Two drags: 30 px down is shorter than the minimum distance, and 240 px up aims downward.
        // Each is released and the level runs a full second.
        foreach (Vector2 drag in new[] { new Vector2(0, -30), new Vector2(0, 240) })
        {
            Vector3 p = Drag(drag.x, drag.y);
            // Only the downward aim turns the preview red; the short drag leaves it white.
            Assert.Equal(drag.y > 0 ? Color.red : Color.white, Preview.startColor);
            Input.SetMouse(p, false);
            Engine.Run(1);
            Assert.False(Elu.isMoving || Preview.enabled);
            Assert.True(Pose("EluPose").activeSelf && flower.playerIsOnThisFlower);
            Assert.Equal((new Vector3(0, -2, 0), new Vector3(0, -2, 0)), (flower.transform.position, Elu.transform.position));
        }
        // Neither try took a leaf or a move.
        Assert.Equal(3, flower.leavesRemaining);
        Assert.Equal("2", Hud("movesTF"));
        // A held aim is cut off by an Enemy circle of radius 0.2 placed 0.5 above Elu: with no
        // release, the sad pose shows and the preview hides.
        Drag(0, -120);
        Thing("Spike", "Enemy", 0, -1.5f, 0.2f);
        Engine.Step();
        Assert.True(Pose("SadElu").activeSelf);
        Assert.False(Preview.enabled);
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 2: a one-life balloon is collected: objective, a glow that fills a point, the other balloon's face reacts.
    public void OneLifeBalloon_IsCollected()
    {
        // With the second balloon moved to (3, 3), a straight launch up scores exactly one
        // balloon, as the 1/2 check below expects.
        Play(1, () => Place("Balloon1", 3, 3));
        BalloonFaceManager other = Find("Balloon1").GetComponent<BalloonFaceManager>();
        GameObject balloon = Find("Balloon0");
        Assert.Equal("0/2", Hud("objectiveTF"));
        Launch(0, -240);
        // Polls for up to 2 s until the objective text changes.
        RunUntil(() => Hud("objectiveTF") != "0/2", 2, "the balloon hit");

        Assert.Equal("1/2", Hud("objectiveTF"));
        // The hit balloon's collider is off at once, while the object itself lingers.
        Assert.False(balloon.GetComponent<CircleCollider2D>().enabled);
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(FlyingGlow)));
        Assert.Contains(other.currentFaceState, new[] { BalloonFaceManager.faceState.Sad, BalloonFaceManager.faceState.Confused, BalloonFaceManager.faceState.Angry });
        Assert.True(Elu.isMoving);
        // The glow fills the first point display to 1. The balloon is destroyed later, which makes
        // the Unity reference compare equal to null.
        RunUntil(() => PointsHandler.instance.pointDisplays[0].fillAmount == 1, 2, "the glow's point");
        RunUntil(() => balloon == null, 3, "the balloon to float off");
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 2: a two-life balloon laughs on the first hit; a wall balloon turns into a balloon and Elu bounces off it.
    public void TwoLifeBalloonLaughs_WallBalloonTurnsIntoBalloon()
    {
        BalloonBehavior wallBalloon = null;
        Play(1, () =>
        {
            Place("Balloon1", 3, 3);
            // With 2 lives, Balloon0's first hit costs one life and scores nothing.
            Find("Balloon0").GetComponent<BalloonBehavior>().lifes = 2;
            // The wall balloon is a Wall-tagged 1x1 box at y 4 with a child circle of radius 0.5
            // that starts disabled. The fields set below give the behaviour both colliders, an
            // animator, a face renderer and one controller and sprite per remaining life.
            GameObject go = Thing("WallBalloon", "Wall", 0, 4, 1, 1);
            GameObject body = Thing("Body", "Untagged", 0, 4, 0.5f);
            body.transform.SetParent(go.transform, true);
            body.GetComponent<Collider2D>().enabled = false;
            wallBalloon = go.AddComponent<BalloonBehavior>();
            wallBalloon.lifes = 2;
            Set(wallBalloon, "wallCollider", go.GetComponent<BoxCollider2D>());
            Set(wallBalloon, "ballonCollider", body.GetComponent<CircleCollider2D>());
            Set(wallBalloon, "balloonAnimator", go.AddComponent<Animator>());
            Set(wallBalloon, "balloonFaceRenderer", body.AddComponent<SpriteRenderer>());
            Set(wallBalloon, "animatorPerLife", new[] { new RuntimeAnimatorController() });
            Set(wallBalloon, "spritesFacesPerLife", new[] { new Sprite() });
        });
        BalloonBehavior first = Find("Balloon0").GetComponent<BalloonBehavior>();
        Launch(0, -240);
        // The wall balloon's box collider turning off marks its hit.
        RunUntil(() => !wallBalloon.GetComponent<BoxCollider2D>().enabled, 2, "the wall balloon hit");

        Assert.Equal(1, first.lifes);
        Assert.True(first.gameObject.activeSelf);
        Assert.Contains(first.GetComponent<BalloonFaceManager>().currentFaceState, new[] { BalloonFaceManager.faceState.Happy, BalloonFaceManager.faceState.Sassy, BalloonFaceManager.faceState.Laught });
        Assert.Equal("0/2", Hud("objectiveTF"));
        Assert.Equal(1, wallBalloon.lifes);
        // After the hit the child carries the Balloon tag.
        Assert.Equal("Balloon", wallBalloon.transform.GetChild(0).tag);
        float y = Elu.transform.position.y;
        // 0.15 s later the child circle is on and Elu is lower than before, so it bounced down off
        // the wall balloon.
        Engine.Run(0.15f);
        Assert.True(wallBalloon.transform.GetChild(0).GetComponent<CircleCollider2D>().enabled);
        Assert.True(Elu.transform.position.y < y);
        // On the way down Elu meets Balloon0 again, and this second hit scores.
        RunUntil(() => Hud("objectiveTF") == "1/2", 2, "the second hit on the two-life balloon");
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 3: launched up-right, Elu breaks through a destructible wall, bounces down off a wall, up off a station, then teleports.
    public void WallsStationsAndTeleporters_ChangeEluCourse()
    {
        GameObject breakable = null, effect = null;
        Animator jump = null;
        Play(1, () =>
        {
            // A Destructable 1x1 box at (1.5, 0) on the up-right path. The renderer and
            // WallBehavior let it be hidden after the hit.
            breakable = Thing("Breakable", "Destructable", 1.5f, 0, 1, 1);
            breakable.AddComponent<SpriteRenderer>();
            breakable.AddComponent<WallBehavior>();
            Thing("Ceiling", "Wall", 4, 3.5f, 3, 1);
            GameObject station = Thing("Station", "Untagged", 7.5f, -1, 0.5f);
            // The test waits for the station's Jump trigger on this animator.
            Set(station.AddComponent<MoveStationHandler>(), "jumpAnimator", jump = station.AddComponent<Animator>());
            // The teleporter sends Elu to (-8, 8). Its effect starts inactive, so the effect
            // turning on marks the teleport.
            TeleporterBehavior teleporter = Thing("Teleporter", "Untagged", 9.5f, 2.4f, 0.5f).AddComponent<TeleporterBehavior>();
            teleporter.target = Scenes.Obj("TeleportTarget", null, -8, 8);
            teleporter.particleEffect = effect = Scenes.Obj("TeleportFX", teleporter.transform);
            effect.SetActive(false);
        });
        // 170 px left and 170 px down: equal components aim up and to the right at 45 degrees,
        // since Elu flies against the drag.
        Launch(-170, -170);
        RunUntil(() => !breakable.GetComponent<BoxCollider2D>().enabled, 1, "the destructible wall hit");
        // Time of the hit, used to time the delayed hide.
        float hitTime = Time.time;
        Assert.True(Elu.isMoving);

        RunUntil(() => jump.WasTriggered("Jump"), 2, "the station");
        Assert.True(Elu.transform.position.x > 6 && Elu.transform.position.y < 0.5f);
        // The wall stays visible after the hit and hides about 1 s later; the 0.04 s of slack
        // covers the frame in which RunUntil notices.
        Assert.True(breakable.activeSelf);
        RunUntil(() => !breakable.activeSelf, 1, "the destructible wall to hide");
        Assert.InRange(Time.time - hitTime, 1f, 1.04f);
        RunUntil(() => effect.activeSelf, 2, "the teleporter");
        // Elu lands exactly on the target and keeps moving up and to the right from it on the next
        // frame.
        Assert.Equal(new Vector2(-8, 8), (Vector2)Elu.transform.position);
        Engine.Step();
        Assert.True(Elu.transform.position.x > -8 && Elu.transform.position.y > 8);
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 4: landing with no move left while balloons remain: outOfHealth face, Sad pose, the level restarts with a life less.
    public void OutOfMoves_LosesALifeAndRestarts()
    {
        // A server title value, read at login, lowers the starting move count, so one launch uses
        // up every move; the restarted HUD shows 1.
        PlayFab.PlayFabServer.TitleData["startHealthbarElementCount"] = "1";
        Play(1);
        PlayerController first = Elu;
        // Login gave 3 lives and starting the level took one.
        Assert.Equal(2, Data.currentLifes);
        // This drag lands Elu at (5, 4) with no move left.
        Launch(-153.6f, -184.3f);
        RunUntil(() => !Elu.isMoving, 2, "the landing");

        Assert.Equal(new Vector2(5, 4), (Vector2)Elu.transform.position);
        Assert.Contains(Elu.eluFaceManager.currentFaceState, new[] { EluFaceManager.faceState.Sick, EluFaceManager.faceState.Tierd });
        Assert.True(Pose("SadElu").activeSelf);
        Assert.True(Get<AudioSource>(GlobalSounds.instance, "liveLostSound").isPlaying);
        // A restart builds a new PlayerController, so the wait compares against the one saved
        // before it.
        RunUntil(() => Elu != first, 2, "the restart");
        Engine.Step();

        Assert.Equal(1, Data.currentLifes);
        // The HUD reads current/maximum lives: 1/3 after losing one of the remaining two.
        Assert.Equal("1/3", Hud("lifesTF"));
        Assert.Equal("1", Hud("movesTF"));
        Assert.Equal("0/2", Hud("objectiveTF"));
        Assert.Equal(1, Handheld.vibrations);
        Assert.Equal(new Vector2(0, -2), (Vector2)Elu.transform.position);
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 4: an enemy on the last life: lose screen, lose colour, and the map's Elu falls down.
    public void EnemyOnLastLife_ShowsLoseScreenAndEluFallsOnTheMap()
    {
        // before leaves one life and clears loading. Starting the level takes that life, so Elu
        // plays on 0 and meets the spike 1.7 units above its start.
        Play(1, () => Thing("Spike", "Enemy", 0, -0.3f, 0.2f), () => { Data.currentLifes = 1; Data.loading = false; });
        Assert.Equal(0, Data.currentLifes);
        Launch(0, -240);
        RunUntil(() => Pose("SadElu").activeSelf, 1, "the enemy hit");
        // Set after the hit: the total checked on the lose screen stays 200 instead of 225.
        CollectableItemHandler.localBoltCoins = 225;
        Assert.Equal("0/2", Hud("objectiveTF"));
        RunUntil(() => Get<GameObject>(InGameUIHandler.instance, "loseScreen").activeSelf, 2, "the lose screen");
        Engine.Step();

        Assert.True(Elu.gameEnded);
        Assert.True(GlobalAppData.fallDownElu);
        Assert.Equal(200, Data.totalBoltCoins);
        Assert.Equal(new Color(0.3f, 0.1f, 0.1f), Camera.main.backgroundColor);
        Assert.True(Camera.main.GetComponent<SmoothCamera>().losescreenFX.activeSelf);
        // restart(true) leaves for the world map. There the fall animation is enabled and the flag
        // is cleared.
        InGameUIHandler.instance.restart(true);
        RunUntil(() => Application.loadedLevelName == "WorldMap", 1, "the map");
        Engine.Step();
        Assert.True(Get<Animator>(MenuHeaderHandler.instance, "elufallDownAnimator").enabled);
        Assert.False(GlobalAppData.fallDownElu);
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 5: stars at 1, 2, 7 points: balloons give 4, the rainbow's 4 coins the third star, and so do the bars; life back, chest on the map.
    // A money balloon's 25 coins are kept with the win (the last try's 220 are not); the level's music plays at 0.8, the map's at 1.
    public void LastBalloon_RainbowToTheWinScreen()
    {
        GlobalSounds.musicSetting = 0;
        Play(1, () =>
        {
            // Stars need 1, then 1 + 1 = 2, then 2 + 5 = 7 points.
            Find("GameManager").GetComponent<GameManager>().pointsRequired = new float[] { 1, 1, 5 };
            GameObject money = Scenes.Obj("Money", Find("Balloon0").transform);
            money.AddComponent<Canvas>();
            ChestHandler coins = money.AddComponent<ChestHandler>();
            Set(coins, "justCoinSpawner", true);
            CollectableItemHandler slowCoin = Scenes.ItemPrefab();
            Set(slowCoin, "startSpeedMin", 2f); // the last coins reach the HUD after the win screen opens
            Set(slowCoin, "startSpeedMax", 2f);
            Set(coins, "collectableItemPrefab", slowCoin);
            Set(coins, "boltCoinTarget", Find("PointsTarget").transform);
            Set(coins, "hiddenUIObjects", new GameObject[0]);
        }, () => { Data.boxInLevel = 1; CollectableItemHandler.localBoltCoins = 220; });
        Launch(0, -240);
        RunUntil(() => Hud("objectiveTF") == "2/2", 2, "both balloons");
        Assert.True(Elu.chestCollected);
        Assert.True(Pose("WaitForRBElu").activeSelf);
        // Four coins lie along the rainbow path before Elu reaches its end.
        RunUntil(() => GameObject.FindGameObjectsWithTag("Collectable").Length == 4, 1, "the coins on the path");
        GameObject winScreen = Get<GameObject>(InGameUIHandler.instance, "winScreen");
        RunUntil(() => winScreen.activeSelf, 6, "the win screen");

        // Elu ends on the last waypoint.
        Assert.Equal(Find("Waypoint3").transform.position, Elu.transform.position);
        Assert.True(Pose("WinnerElu").activeSelf);
        // The win gives back the life spent on starting.
        Assert.Equal(3, Data.currentLifes);
        Assert.True(Data.boxCollected);
        // When the win screen opens, the slow coins are still flying, so the HUD has not reached
        // 225.
        Assert.NotEqual("225", Hud("boltCoinsTF"));
        Assert.Equal(0.8f, Music.volume);
        RunUntil(() => UnityEngine.Object.FindObjectsOfType(typeof(CollectableItemHandler)).Length == 0, 4, "the late coins");
        Engine.Run(1);
        Assert.Equal((225, "225"), (Data.totalBoltCoins, Hud("boltCoinsTF")));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Collectable"));
        Assert.All(PointsHandler.instance.starsInWinScreen, s => Assert.True(s.gameObject.activeSelf));
        Assert.All(PointsHandler.instance.pointDisplays, p => Assert.Equal(1, p.fillAmount));
        InGameUIHandler.instance.restart(true);
        RunUntil(() => Application.loadedLevelName == "WorldMap", 1, "the map");
        Engine.Step();
        Assert.True(Get<GameObject>(LevelMenu.instance, "boxOpeningScreen").activeSelf);
        Assert.False(Music.isPlaying);
        // On the map, the server balance and the header both show 225, and the menu sound plays at
        // 1.
        Assert.Equal((225, "225", 1f), (PlayFab.PlayFabServer.LoggedIn.Currencies["BC"], Get<Text>(MenuHeaderHandler.instance, "boltCoinsTF").text, MenuHeaderHandler.instance.menuSound.volume));
        Assert.Empty(Engine.exceptions);
        Assert.Equal(3, Data.levelProgress[1]);
        // The server keeps the 3 stars of level 1 at the head of its comma list.
        Assert.StartsWith("3,0", PlayFab.PlayFabServer.LoggedIn.Data["levelProgress"].Value);
    }

    [Fact] // Rule (job 5): a rainbow with one waypoint lays all its coins up to it, the last one on it.
    public void OneWaypointRainbowLaysItsCoinsUpToIt()
    {
        Vector3 end = Vector3.zero;
        // The single waypoint is 3.1 units above the goal, and the highest coin must sit on it
        // within 0.01.
        Play(1, () => Set(Find("Goal").GetComponent<GoalHandler>(), "waypoints", new[] { Scenes.Obj("Top", null, 0, (end = Find("Goal").transform.position + Vector3.up * 3.1f).y).transform }));
        Launch(0, -240);
        RunUntil(() => Hud("objectiveTF") == "2/2", 2, "both balloons");
        RunUntil(() => GameObject.FindGameObjectsWithTag("Collectable").Length == 4, 1, "the coins on the path");
        Assert.InRange(GameObject.FindGameObjectsWithTag("Collectable").Max(c => c.transform.position.y), end.y - 0.01f, end.y + 0.01f);
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 5: a replay lays no coins, and a poorer result keeps the stars saved before; playing again brings the level's song back.
    public void Replay_KeepsTheBetterResult()
    {
        // With 10 points per star, the 4 balloon points earn none, and level 1 starts with 2 saved
        // stars.
        Play(1, () => Find("GameManager").GetComponent<GameManager>().pointsRequired = new float[] { 10, 10, 10 },
            () => Data.levelProgress[1] = 2);
        Launch(0, -240);
        RunUntil(() => Hud("objectiveTF") == "2/2", 2, "both balloons");
        // The flying pose marks the start of the rainbow ride; no coins lie on it this time.
        RunUntil(() => Pose("FlyingElu").activeSelf, 3, "the rainbow");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Collectable"));
        GameObject winScreen = Get<GameObject>(InGameUIHandler.instance, "winScreen");
        RunUntil(() => winScreen.activeSelf, 6, "the win screen");
        Engine.Run(2);

        Assert.All(PointsHandler.instance.starsInWinScreen, s => Assert.False(s.gameObject.activeSelf));
        Assert.Equal(2, Data.levelProgress[1]);
        // restart(false) replays the level, and two frames later its song plays again.
        InGameUIHandler.instance.restart(false);
        Engine.Step();
        Engine.Step();
        Assert.True(Music.isPlaying && Music.clip.name == "song1");
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 6: the hint shows after 3 s while Elu is still and the button is up.
    public void IdleHint_ShowsAfterThreeSeconds()
    {
        GameObject hint = null;
        // Chained assignment: hint is the finger object that the handler shows and hides.
        Play(1, () => hint = Scenes.Obj("Hint").AddComponent<TutorialElementsHandler>().tutorialObject = Scenes.Obj("HintFinger"));
        // At 2.8 s the hint is still hidden; by 3.1 s it shows, which brackets the 3 s delay.
        Engine.Run(2.8f);
        Assert.False(hint.activeSelf);
        Engine.Run(0.3f);
        Assert.True(hint.activeSelf);
        // Holding a drag hides the hint at once.
        Drag(0, -240);
        Assert.False(hint.activeSelf);
        // Releasing where the pointer is: after two frames Elu flies, and the hint stays hidden
        // while it moves.
        Input.SetMouse(Input.mousePosition, false);
        Engine.Step();
        Engine.Step();
        Assert.True(Elu.isMoving);
        Assert.False(hint.activeSelf);
        Assert.Empty(Engine.exceptions);
    }
}
