/*
 * Builds every scene of the game in code as loading a scene would: RegisterAll gives the engine
 * one builder per build index, and each builder creates objects, adds the game's behaviours and
 * sets their serialized fields by name through Wire. Behaviours added with Add wait in a shared
 * list until the builder's closing Fill, which gives each serialized field still null a blank
 * value, such as an empty string, array or list, a child object or component, or a blank asset.
 * Fill only touches nulls, so it must come after all explicit Sets, and where one behaviour's
 * Start reads another, the order of Add calls matters. Prefabs are filled on the spot and passed
 * to Engine.MakePrefab.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets serialized fields the way Unity's serializer does when it loads a scene, private
/// [SerializeField] ones included.
/// </summary>
public static class Wire
{
    /// <summary>
    /// DeclaredOnly makes each type in the chain yield only its own fields, private ones included,
    /// which GetField on a derived type would not return.
    /// </summary>
    const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>
    /// Searches from the runtime type up through its base types and takes the first match, so a
    /// subclass field hides a base field of the same name. Throws MissingFieldException naming the
    /// type the search began with.
    /// </summary>
    static FieldInfo Field(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Declared);
            if (f != null)
                return f;
        }
        throw new MissingFieldException(type.Name, name);
    }

    /// <summary>
    /// Returns the value so calls can nest, as in Off(Wire.Set(...).gameObject); SetValue throws
    /// when the value's type does not fit the field.
    /// </summary>
    public static T Set<T>(object target, string field, T value)
    {
        Field(target.GetType(), field).SetValue(target, value);
        return value;
    }

    public static T Get<T>(object target, string field)
    {
        // For a value-type field the boxed value is unboxed, as Program does with a bool.
        return (T)Field(target.GetType(), field).GetValue(target);
    }

    /// <summary>
    /// Gives every serialized field still null what a scene would hold there: an engine part
    /// (a child object named after the field carrying that component; a bare object for a
    /// GameObject), a blank asset (sprite, clip, mixer group, ...), an empty array or list, "".
    /// Fields of the game's own types are left to the builder.
    /// </summary>
    public static void Fill(MonoBehaviour b, Transform parts)
    {
        // Walks from the concrete type down to, but not including, MonoBehaviour, so only the
        // game's own fields are considered.
        for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(Declared))
            {
                // Skips fields already set, so explicit Sets survive; [NonSerialized] fields; and
                // private fields without [SerializeField]. Value-type fields never box to null, so
                // they are never touched.
                if (f.GetValue(b) != null || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    continue;
                // A null result means the field is left as it is.
                object value = Placeholder(f.FieldType, f.Name, parts);
                if (value != null)
                    f.SetValue(b, value);
            }
    }

    /// <summary>
    /// The order of the checks matters: strings, arrays and List&lt;T&gt; get empty values whatever
    /// their element type, before the namespace test sends every type outside the UnityEngine
    /// namespaces, such as the game's own, back as null. The prefix also matches UnityEngine.UI.
    /// </summary>
    static object Placeholder(Type type, string name, Transform parts)
    {
        if (type == typeof(string))
            return "";
        if (type.IsArray)
            return Array.CreateInstance(type.GetElementType(), 0);
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            return Activator.CreateInstance(type);
        if (type.Namespace == null || !type.Namespace.StartsWith("UnityEngine"))
            return null;
        // A GameObject field gets a new active child of parts, named after the field.
        if (type == typeof(GameObject))
            return Scenes.Obj(name, parts);
        if (typeof(Component).IsAssignableFrom(type))
        {
            // A component field gets its own child object named after the field, carrying a new
            // component of the field's type.
            Component c = Scenes.Obj(name, parts).AddComponent(type);
            // A stray collider would touch things; a source without a clip would not play.
            if (c is Collider2D)
                ((Collider2D)c).enabled = false;
            if (c is AudioSource)
                ((AudioSource)c).clip = new AudioClip { name = name };
            return c;
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            // Passing true lets Activator use a parameterless constructor that is not public; a
            // type without one throws.
            UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
        return null;
    }
}

/// <summary>
/// The scenes of the build: 0 the brand screen, 1..LevelCount the levels (level number = build
/// index), then the world map. Each builder creates what the scene holds and sets the serialized
/// fields; the engine wakes the objects once the builder returns.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Build index 0 is the brand screen, 1 to 10 the levels, 11 the world map.
    /// </summary>
    public const int LevelCount = 10;
    public const int WorldMapIndex = LevelCount + 1;
    /// <summary>
    /// ButtonSpacing is the vertical gap between level buttons on the map, BaseGroundY the height
    /// of the map's base ground, FlowerY the start flower's height in a level.
    /// </summary>
    const float ButtonSpacing = 4, BaseGroundY = -8, FlowerY = -2;

    /// <summary>
    /// Behaviours added since the last Fill, each with the transform under which its blanks go. It
    /// is shared by all builders, so each builder ends with Fill and none calls another.
    /// </summary>
    static readonly List<KeyValuePair<MonoBehaviour, Transform>> made = new List<KeyValuePair<MonoBehaviour, Transform>>();

    public static void RegisterAll()
    {
        Engine.RegisterScene(0, "Brandscreen", BrandScreen);
        for (int n = 1; n <= LevelCount; n++)
        {
            // A copy per iteration: a for loop shares one variable, so without it every lambda
            // would see the final value 11.
            int level = n;
            Engine.RegisterScene(level, "Level" + level, () => Level(level));
        }
        Engine.RegisterScene(WorldMapIndex, "WorldMap", WorldMap);
    }

    #region Building blocks
    /// <summary>
    /// SetParent keeps local values, so x and y are relative to the parent; z is always 0.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static T Part<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component
    {
        return Obj(name, parent, x, y).AddComponent<T>();
    }

    /// <summary>
    /// Parts are named name0, name1, … and placed one unit apart along x.
    /// </summary>
    static T[] Parts<T>(string name, Transform parent, int count) where T : Component
    {
        T[] parts = new T[count];
        for (int i = 0; i < count; i++)
            parts[i] = Part<T>(name + i, parent, i, 0);
        return parts;
    }

    static GameObject Off(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>A behaviour whose empty fields Fill() completes; placeholders go below parts.</summary>
    static T Add<T>(GameObject go, Transform parts = null) where T : MonoBehaviour
    {
        T b = go.AddComponent<T>();
        // Without parts, the blanks go under the behaviour's own object.
        made.Add(new KeyValuePair<MonoBehaviour, Transform>(b, parts != null ? parts : go.transform));
        return b;
    }

    static void Fill()
    {
        foreach (KeyValuePair<MonoBehaviour, Transform> m in made)
            Wire.Fill(m.Key, m.Value);
        // Clearing keeps the next builder from filling behaviours of a scene already built.
        made.Clear();
    }

    /// <summary>Popups and overlays a scene keeps closed at start: inactive children.</summary>
    static void Closed(MonoBehaviour b, Transform parent, params string[] fields)
    {
        // Each field gets an inactive child object named after the field.
        foreach (string field in fields)
            Wire.Set(b, field, Off(Obj(field, parent)));
    }

    static T Prefab<T>(T b) where T : MonoBehaviour
    {
        // Filling under the prefab's own transform keeps its blank parts inside the prefab's
        // hierarchy.
        Wire.Fill(b, b.transform);
        Engine.MakePrefab(b.gameObject);
        return b;
    }

    public static Sprite[] Sprites(string name, int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
            sprites[i] = new Sprite { name = name + i };
        return sprites;
    }

    public static Camera MainCamera(float y, float size)
    {
        GameObject go = Obj("Main Camera", null, 0, y);
        // The position overrides Obj's z of 0, putting the camera at z -10 in front of the scene.
        go.transform.position = new Vector3(0, y, -10);
        go.tag = "MainCamera";
        Camera cam = go.AddComponent<Camera>();
        // The orthographic size is half the view's height in world units: 10 on the brand screen
        // and in levels, 20 on the map.
        cam.orthographicSize = size;
        return cam;
    }

    static Transform Canvas(string name)
    {
        GameObject go = Obj(name);
        go.AddComponent<RectTransform>();
        go.AddComponent<Canvas>();
        return go.transform;
    }

    public static CircleCollider2D Circle(GameObject go, float radius)
    {
        CircleCollider2D c = go.AddComponent<CircleCollider2D>();
        c.radius = radius;
        // Every collider made here is a trigger.
        c.isTrigger = true;
        return c;
    }

    public static BoxCollider2D Box(GameObject go, float width, float height)
    {
        BoxCollider2D c = go.AddComponent<BoxCollider2D>();
        c.size = new Vector2(width, height);
        c.isTrigger = true;
        return c;
    }
    #endregion

    #region Brand screen (scene 0)
    /// <summary>
    /// Scene 0's objects that stay for the whole game (DontDestroyOnLoad): the settings, the sound
    /// hub and the player's data, on one object. Tests that build a level alone start with this.
    /// </summary>
    public static GameObject Globals()
    {
        GameObject go = Obj("Globals");
        // The looping menu music at volume 0.8, with a FadeInMusic on the same object driving it.
        AudioSource music = Part<AudioSource>("Music", go.transform);
        music.clip = new AudioClip { name = "menuSong" };
        music.loop = true;
        music.volume = 0.8f;
        FadeInMusic fade = Add<FadeInMusic>(music.gameObject);
        Wire.Set(fade, "musicSource", music);

        // GlobalSounds first: its Start loads the music setting that GlobalVariables' Start applies.
        GlobalSounds sounds = Add<GlobalSounds>(go);
        GlobalVariables vars = Add<GlobalVariables>(go);
        Wire.Set(vars, "gameMusic", music);
        // Three drop pack ids with three amounts, as many as the three pack rows built in the
        // map's drop shop.
        vars.dropPackIds = new[] { "android_drops_01", "android_drops_02", "android_drops_03" };
        vars.dropPackAmount = new[] { 50, 150, 500 };
        vars.healthBarUpgradeCost = new[] { 10, 20, 30, 40 };
        vars.levelPackThatRequiresHealthUpgrade = new[] { 1, 2, 3, 4, 5 };
        vars.aimPreviewRed = Color.red;
        vars.uiColorGreen = vars.clickableTextColor = Color.green;
        vars.notClickableTextColor = Color.gray;

        Wire.Set(sounds, "backgroundMusicSource", music);
        Wire.Set(sounds, "backgroundFadeIn", fade);
        // Three level songs; Program prints the clip name of the music source after a level
        // starts.
        Wire.Set(sounds, "levelSounds", new[] { new AudioClip { name = "song0" }, new AudioClip { name = "song1" }, new AudioClip { name = "song2" } });

        GlobalAppData data = Add<GlobalAppData>(go);
        // levelCount matches the ten level scenes registered here.
        Wire.Set(data, "levelCount", LevelCount);
        return go;
    }

    public static void BrandScreen()
    {
        MainCamera(0, 10);
        Globals();
        Transform canvas = Canvas("Canvas");
        BrandscreenHandler brand = Add<BrandscreenHandler>(Obj("Brandscreen", canvas));
        // The three overlays start as inactive children of the canvas; the parts below are created
        // inside them, so they appear when an overlay is switched on.
        Closed(brand, canvas, "loadingScreen", "namePopup", "noConnectionOverlay");
        Transform loading = Wire.Get<GameObject>(brand, "loadingScreen").transform;
        Wire.Set(brand, "loadingBarProgress", Part<Slider>("LoadingBar", loading));
        Wire.Set(brand, "loadingBarTF", Part<Text>("LoadingBarText", loading));
        Transform popup = Wire.Get<GameObject>(brand, "namePopup").transform;
        foreach (string field in new[] { "name1TF", "name2TF", "name3TF", "fullNameTF" })
            Wire.Set(brand, field, Part<Text>(field, popup));
        Wire.Set(brand, "newNameButtonAnimator", Part<Animator>("NewNameButton", popup));
        Wire.Set(brand, "noConnectionIconFG", Part<Image>("NoConnectionIcon", Wire.Get<GameObject>(brand, "noConnectionOverlay").transform));
        // The editor's dummy id prompt: its panel is shown only in the editor.
        Wire.Set(brand, "dummyIdInputField", Part<InputField>("DummyIdInput", Off(Obj("DummyIdPanel", canvas)).transform));
        // Set returns the new button, whose object is then switched off.
        Off(Wire.Set(brand, "googleLoginButton", Part<Button>("GoogleLoginButton", canvas)).gameObject);
        Fill();
    }
    #endregion

    #region World map
    public static void WorldMap()
    {
        // The achievements first: the header's Start already asks them.
        AchievementDataHandler achievements = Add<AchievementDataHandler>(Obj("AchievementData"));
        // Five achievements with three progress steps each; the social popup below gets one entry
        // per achievement.
        achievements.achievements = new[]
        {
            Achievement("totalBalloonsKilled", "kaboom", 10, 100, 1000),
            Achievement("DBSKilled", "spike", 5, 50, 500),
            Achievement("stars", "stars", 10, 30, 60),
            Achievement("lifesUp", "lifes_up", 1, 3, 5),
            Achievement("chest", "chest", 1, 10, 50),
        };

        Camera cam = MainCamera(0, 20);
        SmoothFlexibleCamera flex = Add<SmoothFlexibleCamera>(cam.gameObject);
        flex.target = Obj("CameraTarget").transform;
        // The map's waiting Elu stands at the base ground's height, outside the camera's
        // hierarchy.
        flex.SR = Part<SpriteRenderer>("BaseGroundElu", null, 0, BaseGroundY);
        flex.baseGroundElu = flex.SR.gameObject;
        flex.yMin = 0;
        // yMax is the height of the top level button: (10 - 1) × 4 = 36; yMin 0 is level 1's
        // height.
        flex.yMax = (LevelCount - 1) * ButtonSpacing;
        flex.eluFlyUpFX = Off(Obj("EluFlyUpFX", cam.transform));

        GameObject baseGround = Obj("BaseGround", null, 0, BaseGroundY);
        Animator baseGroundAnimator = baseGround.AddComponent<Animator>();
        // Both animators start disabled.
        baseGroundAnimator.enabled = false;
        Animator fallDown = Part<Animator>("EluFallDown", null, 0, BaseGroundY);
        fallDown.enabled = false;

        // One item prefab is shared by the header, the chest screen and the achievement entries.
        CollectableItemHandler item = ItemPrefab();
        Transform canvas = Canvas("Canvas");

        // The header's blanks go under the canvas.
        MenuHeaderHandler header = Add<MenuHeaderHandler>(Obj("MenuHeader"), canvas);
        FadeInMusic fade = Add<FadeInMusic>(Obj("MenuMusic"));
        // The same source is the fade's musicSource and the header's menuSound; Set returns it.
        header.menuSound = Wire.Set(fade, "musicSource", fade.gameObject.AddComponent<AudioSource>());
        header.menuSound.clip = new AudioClip { name = "worldMapSong" };
        header.menuSound.loop = true;
        Wire.Set(header, "backgroundFadeIn", fade);
        Wire.Set(header, "canvasObject", canvas.gameObject);
        Wire.Set(header, "groundBase", baseGround.transform);
        Wire.Set(header, "baseGroundAnimator", baseGroundAnimator);
        Wire.Set(header, "elufallDownAnimator", fallDown);
        Text boltCoins = Wire.Set(header, "boltCoinsTF", Part<Text>("BoltCoins", canvas, -300, 900));
        Text drops = Wire.Set(header, "dropsTF", Part<Text>("Drops", canvas, 300, 900));
        Closed(header, canvas, "dropShop", "lockedDisplayPopup", "boltButtonDisplay", "purchaseLifePopup", "quitPopup",
            "dropShopPurchaseOverlay", "purchaseLifeFX", "noConnectionOverlay");
        Off(Wire.Set(header, "lifesEmptyPopup", Part<Image>("LifesEmptyPopup", canvas).gameObject));
        GameObject dropShop = Wire.Get<GameObject>(header, "dropShop");
        // Three rows each for amounts, prices and pack positions.
        Wire.Set(header, "dropCostTFs", Parts<Text>("DropAmount", dropShop.transform, 3));
        Wire.Set(header, "dropPackCostTFs", Parts<Text>("DropPrice", dropShop.transform, 3));
        Wire.Set(header, "DropShopTransForms", Parts<Transform>("DropPack", dropShop.transform, 3));
        Wire.Set(header, "dropShopSpawnedDropsRoot", Obj("SpawnedDrops", dropShop.transform));
        Wire.Set(header, "collectableItemPrefab", item);
        Wire.Set(header, "dropTarget", drops.transform);
        Button focusChest = Wire.Set(header, "focusChestButton", Part<Button>("FocusChestButton", canvas));
        focusChest.gameObject.AddComponent<Animator>();
        Animator socialButton = Wire.Set(header, "socialButtonHighlighter", Part<Animator>("SocialButton", canvas));
        HealthbarDisplayHandler healthbar = Wire.Set(header, "healthbarDisplayHandler", Healthbar(canvas));
        Wire.Set(header, "healthBarDisplay", healthbar.gameObject);

        // The buttons are children of the LevelMenu object; the menu's blanks go under a
        // LevelMenuUI object in the canvas.
        LevelMenu menu = Add<LevelMenu>(Obj("LevelMenu"), Obj("LevelMenuUI", canvas).transform);
        for (int i = 0; i < LevelCount; i++)
            LevelButton(menu.transform, i);
        // Stars needed for each gate: the first door sits before level 6.
        Wire.Set(menu, "starRequirements", new[] { 10, 12 });
        // A single int, not an array.
        Wire.Set(menu, "levelPackUnlockCosts", 10);
        Wire.Set(menu, "smoothCamera", flex);
        Wire.Set(menu, "dropShop", dropShop);
        Wire.Set(menu, "focusChestButton", focusChest);
        // The chest timer text also gets a Button on its object.
        Wire.Set(menu, "remainingChestTimeTF", Part<Text>("RemainingChestTime", canvas)).gameObject.AddComponent<Button>();
        Wire.Set(menu, "holyDoorPrefab", HolyDoorPrefab());
        Wire.Set(menu, "unlockLevelFX", Engine.MakePrefab(Obj("UnlockLevelFX")));
        Wire.Set(menu, "chestIconPrefab", Engine.MakePrefab(Obj("ChestIcon")));
        Closed(menu, canvas, "unlockLevelPackPopup", "debugMenu");

        // The daily chest's opening screen, shown by the map after a level won with the chest.
        GameObject boxScreen = Off(Obj("BoxOpeningScreen"));
        // The screen carries its own Canvas and starts inactive.
        boxScreen.AddComponent<Canvas>();
        ChestHandler box = Add<ChestHandler>(boxScreen);
        Part<Button>("OpenButton", boxScreen.transform);
        Wire.Set(menu, "boxOpeningScreen", boxScreen);
        Wire.Set(box, "levelMenu", menu);
        Wire.Set(box, "collectableItemPrefab", item);
        Wire.Set(box, "dropsMin", 2);
        Wire.Set(box, "dropsMax", 4);
        Wire.Set(box, "dropTarget", drops.transform);
        Wire.Set(box, "boltCoinTarget", boltCoins.transform);
        Wire.Set(box, "keyCoinTarget", boltCoins.transform);
        // The options button is created once, set on the header and listed as the chest screen's
        // only hidden UI object.
        Wire.Set(box, "hiddenUIObjects", new[] { Wire.Set(header, "optionsButton", Obj("OptionsButton", canvas)) });

        TutorialMenuHandler tutorial = Add<TutorialMenuHandler>(Obj("Tutorial", canvas));
        // All ten tutorial fingers and overlays start as inactive children of the tutorial object.
        Closed(tutorial, tutorial.transform, "SelectLevelOneFinger", "SelectLevelOneOverlays", "SelectLevelTwoFinger",
            "SelectLevelTwoOverlays", "SelectLevelThreeFinger", "SelectLevelThreeOverlays", "UpgradeTurnsFinger",
            "UpgradeTurnsOverlay", "UpgradeLifesFinger", "UpgradeLifesOverlay");
        Wire.Set(tutorial, "UpgradeTurnsDisplay", Part<Button>("UpgradeTurnsDisplay", tutorial.transform).gameObject);
        Wire.Set(tutorial, "UpgradeLifesDisplay", Part<Button>("UpgradeLifesDisplay", tutorial.transform).gameObject);

        SoundOptionsHandler options = Add<SoundOptionsHandler>(Obj("Options", canvas));
        Wire.Set(options, "worldMapMusicSource", header.menuSound);
        Closed(options, options.transform, "googleConnectLoading", "creditsPopup");

        // The social popup starts inactive; its achievement entries are stacked 200 units apart
        // below it.
        SocialPopupHandler social = Add<SocialPopupHandler>(Off(Obj("Social", canvas)));
        Wire.Set(social, "socialButtonHighlighter", socialButton);
        Wire.Set(social, "leaderboardPrefab", LeaderboardPrefab());
        AchievementEntryHandler[] entries = new AchievementEntryHandler[achievements.achievements.Length];
        for (int i = 0; i < entries.Length; i++)
        {
            entries[i] = Add<AchievementEntryHandler>(Obj("Achievement" + i, social.transform, 0, -200 * i));
            Button[] buttons = Wire.Set(entries[i], "rewardButtons", Parts<Button>("Reward", entries[i].transform, 3));
            // Each reward button gets an Animator and a child Text, kept in the same order as the
            // buttons.
            Wire.Set(entries[i], "rewardButtonAnimators", Array.ConvertAll(buttons, b => b.gameObject.AddComponent<Animator>()));
            Wire.Set(entries[i], "rewardAmountTFs", Array.ConvertAll(buttons, b => Part<Text>("Amount", b.transform)));
            Wire.Set(entries[i], "collectableItemPrefab", item);
            Wire.Set(entries[i], "flyingDropsTarget", drops.transform);
        }
        Wire.Set(social, "achievementHandlers", entries);
        Fill();
    }

    static AchievementData Achievement(string name, string googleName, params int[] steps)
    {
        // Each achievement gets one id per tier, e.g. googleName "lifes_up" gives
        // ACHIEVEMENT_ID_LIFES_UP_FRESHMAN, ..._MASTER_PRO and ..._OVERLORD.
        string[] tiers = { "FRESHMAN", "MASTER_PRO", "OVERLORD" };
        return new AchievementData
        {
            achievementName = name,
            achievementIcon = new Sprite { name = name },
            progressSteps = steps,
            dropRewards = new[] { 5, 10, 20 },
            achievementGoogleIds = Array.ConvertAll(tiers, t => "ACHIEVEMENT_ID_" + googleName.ToUpperInvariant() + "_" + t),
        };
    }

    static LevelButtonHandler LevelButton(Transform menu, int index)
    {
        // Buttons alternate left and right and rise by ButtonSpacing: level 1 at (-3, 0), level 2
        // at (3, 4), level 10 at (3, 36).
        GameObject go = Obj("Level " + (index + 1), menu, index % 2 == 0 ? -3 : 3, index * ButtonSpacing);
        LevelButtonHandler button = Add<LevelButtonHandler>(go);
        Wire.Set(button, "levelBTN", go.AddComponent<Button>());
        Wire.Set(button, "starIcons", Parts<Image>("Star", go.transform, 3));
        Wire.Set(button, "activePotSize", 1.3f);
        return button;
    }

    /// <summary>The turns display: one element per move, shown from the start count on.</summary>
    static HealthbarDisplayHandler Healthbar(Transform parent)
    {
        // The bar sits at y 800 in the canvas; six inactive turn elements and six inactive upgrade
        // effects are laid out 40 units apart.
        GameObject go = Obj("Healthbar", parent, 0, 800);
        RectTransform rect = go.AddComponent<RectTransform>();
        go.AddComponent<Button>();
        HealthbarDisplayHandler bar = Add<HealthbarDisplayHandler>(go);
        Wire.Set(bar, "rectTransform", rect);
        bar.healthbarElements = new GameObject[6];
        bar.upgradeFXs = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            bar.healthbarElements[i] = Off(Obj("Turn" + i, go.transform, 40 * i, 0));
            bar.healthbarElements[i].AddComponent<Animator>();
            // Each turn element carries a FlyingTurn with an inactive fx child.
            Closed(Add<FlyingTurn>(bar.healthbarElements[i]), bar.healthbarElements[i].transform, "fx");
            bar.upgradeFXs[i] = Off(Obj("UpgradeFX" + i, go.transform, 40 * i, 0));
        }
        // Six widths, one per element, growing by 40 like the element spacing.
        Wire.Set(bar, "widthPerHealthbarCount", new float[] { 100, 140, 180, 220, 260, 300 });
        Closed(bar, go.transform, "UpgradeHealthbarPopup", "UpgradeHealthbarFX");
        return bar;
    }

    static HolyDoorHandler HolyDoorPrefab()
    {
        GameObject go = Obj("HolyDoor");
        // Prefab components are added with AddComponent, not Add, so they stay out of the shared
        // list; Prefab fills them at once.
        HolyDoorHandler door = go.AddComponent<HolyDoorHandler>();
        door.holyDoorFinger = Off(Obj("HolyDoorFinger", go.transform));
        Wire.Set(door, "openTheGates", go.AddComponent<Animator>()).enabled = false;
        return Prefab(door);
    }

    /// <summary>A coin or drop flying from a chest or a reward to the header.</summary>
    public static CollectableItemHandler ItemPrefab()
    {
        GameObject go = Obj("CollectableItem");
        CollectableItemHandler item = go.AddComponent<CollectableItemHandler>();
        Wire.Set(item, "rectTransform", go.AddComponent<RectTransform>());
        item.itemHolder = go.AddComponent<Image>();
        item.itemSprites = Sprites("item", 3);
        Wire.Set(item, "itemAnimator", go.AddComponent<Animator>());
        // Three blank trigger names.
        Wire.Set(item, "turnAnimTriggers", new[] { "", "", "" });
        Wire.Set(item, "startSpeedMin", 5f);
        Wire.Set(item, "startSpeedMax", 10f);
        Wire.Set(item, "slowDown", 20f);
        item.scaleDownSpeed = 100;
        return Prefab(item);
    }

    static LeaderboardEntryHandler LeaderboardPrefab()
    {
        GameObject go = Obj("LeaderboardEntry");
        LeaderboardEntryHandler entry = go.AddComponent<LeaderboardEntryHandler>();
        foreach (string field in new[] { "posTF", "nameTF" })
            Wire.Set(entry, field, Part<Outline>(field, go.transform).gameObject.AddComponent<Text>());
        Wire.Set(entry, "placeColors", new[] { Color.yellow, Color.gray, Color.red });
        Wire.Set(entry, "placeOutlineColors", new[] { Color.black, Color.black, Color.black });
        Wire.Set(entry, "blinkAnim", go.AddComponent<Animator>()).enabled = false;
        return Prefab(entry);
    }
    #endregion

    #region Levels
    /// <summary>
    /// Level n: Elu on a flower, the balloons in a column right above it (one launch straight up
    /// collects them all), a second flower, a wall, the goal with its rainbow waypoints above the
    /// balloons and the daily chest below them, on the launch's way.
    /// </summary>
    public static void Level(int n)
    {
        // Odd levels get 2 balloons, even ones 3. Level 1: 2 balloons at y 1 and 3, so top = -2 +
        // 3 + 2 × 1 = 3; level 2: balloons at 1, 3 and 5, top 5.
        int balloons = 2 + (n - 1) % 2;
        float top = FlowerY + 3 + 2 * (balloons - 1);

        Camera cam = MainCamera(FlowerY, 10);
        SmoothCamera follow = Add<SmoothCamera>(cam.gameObject);
        Closed(follow, cam.transform, "losescreenFX");
        follow.loseScreenCameraColor = new Color(0.3f, 0.1f, 0.1f);

        Transform ui = Canvas("UI");
        GameManager manager = Add<GameManager>(Obj("GameManager"));
        // Three point thresholds, one per point display and win-screen star.
        manager.pointsRequired = new float[] { 1, 1, 2 };
        // The points display at the top of the screen (UI positions are in pixels).
        manager.floatingElementsTargetPos = Obj("PointsTarget", ui, Screen.width / 2f, Screen.height * 0.95f).transform;

        InGameUIHandler hud = Add<InGameUIHandler>(Obj("InGameUI", ui), ui);
        Wire.Set(hud, "healthbar", Healthbar(ui));
        Closed(hud, ui, "winScreen", "loseScreen");
        Transform win = Wire.Get<GameObject>(hud, "winScreen").transform;

        PointsHandler points = Add<PointsHandler>(Obj("Points", ui), ui);
        points.pointDisplays = new Image[3];
        points.starsInWinScreen = new Image[3];
        points.pointObjects = new GameObject[3];
        points.targetPositions = new GameObject[3];
        points.flyAnimator = new Animator[3];
        for (int i = 0; i < 3; i++)
        {
            // The three point objects sit 100 px apart around the screen's centre at 95 % of its
            // height; the win screen's star slots and stars use the same offsets inside the win
            // screen.
            points.pointObjects[i] = Obj("Point" + i, ui, Screen.width / 2f + 100 * (i - 1), Screen.height * 0.95f);
            points.pointDisplays[i] = Part<Image>("Fill", points.pointObjects[i].transform);
            points.pointDisplays[i].fillAmount = 0;
            points.pointDisplays[i].gameObject.AddComponent<Animator>().enabled = false;
            (points.flyAnimator[i] = points.pointObjects[i].AddComponent<Animator>()).enabled = false;
            points.targetPositions[i] = Obj("StarSlot" + i, win, 100 * (i - 1), 0);
            points.starsInWinScreen[i] = Part<Image>("WinStar" + i, win, 100 * (i - 1), 0);
            Off(points.starsInWinScreen[i].gameObject);
        }
        points.flyingGlowPrefab = Engine.MakePrefab(Obj("FlyingGlow")).AddComponent<FlyingGlow>();

        // The start flower stands at (0, FlowerY) under Elu; the second flower at (5, 4).
        FlowerHandler start = Flower("StartFlower", 0, FlowerY);
        Flower("Flower", 5, FlowerY + 6);
        // All balloons share x 0, in a column straight above Elu.
        for (int i = 0; i < balloons; i++)
            Balloon(i, 0, FlowerY + 3 + 2 * i);

        // The wall stands at (-5, 3) with a 1 × 6 trigger box.
        GameObject wall = Obj("Wall", null, -5, FlowerY + 5);
        wall.tag = "Wall";
        Box(wall, 1, 6);
        wall.AddComponent<SpriteRenderer>();
        Wire.Set(Add<WallBehavior>(wall), "wallAnimator", wall.AddComponent<Animator>());

        GoalHandler goal = Add<GoalHandler>(Obj("Goal", null, 0, top));
        goal.keyCoinAmount = 2;
        goal.boltCoinAmount = 2;
        goal.pathID = "rainbow" + n;
        // The waypoints climb up and to the right from the goal: in level 1 (top 3) they are (0,
        // 7), (3, 11) and (6, 14).
        Wire.Set(goal, "waypoints", new[] { Obj("Waypoint1", null, 0, top + 4).transform, Obj("Waypoint2", null, 3, top + 8).transform, Obj("Waypoint3", null, 6, top + 11).transform });
        // One coin prefab serves as both key and bolt coin; the Collectable tag is what Program
        // counts on the rainbow.
        GameObject coin = Engine.MakePrefab(Obj("Coin"));
        coin.tag = "Collectable";
        Circle(coin, 0.3f);
        coin.AddComponent<SpriteRenderer>();
        Wire.Set(goal, "keyCoinPrefab", coin);
        Wire.Set(goal, "boltCoinPrefab", coin);

        // The daily chest: shown only in the level that holds today's box.
        GameObject chest = Obj("Chest", Obj("DailyChest", null, 0, FlowerY + 1.5f).transform);
        Box(chest, 1, 1);
        chest.AddComponent<SpriteRenderer>();
        Wire.Set(Add<ChestHandler>(chest), "inLevel", true);

        // Elu stands exactly on the start flower, which Flower places at (0, FlowerY).
        GameObject eluObject = Obj("Elu", null, 0, FlowerY);
        eluObject.tag = "Player";
        Circle(eluObject, 0.5f);
        PlayerController elu = Add<PlayerController>(eluObject);
        EluFaceManager face = Add<EluFaceManager>(eluObject);
        elu.eluFaceManager = face;
        Wire.Set(elu, "startFlower", start);
        Wire.Set(elu, "goal", goal);
        Wire.Set(elu, "smoothCamera", follow);
        // Set returns the line renderer, which starts disabled.
        Wire.Set(elu, "aimPreview", Part<LineRenderer>("AimPreview", eluObject.transform)).enabled = false;
        Wire.Set(face, "EluFaces", Sprites("eluFace", 17));
        Wire.Set(face, "EluBodies", Sprites("eluBody", 10));
        Wire.Set(face, "blinkIntervall", new Vector2(2, 4));
        Wire.Set(face, "blinkDuration", 0.2f);
        Wire.Set(face, "boredAfter", 10f);
        Wire.Set(face, "EluPose", Obj("EluPose", eluObject.transform));
        // All six pose objects start as inactive children of Elu.
        Closed(face, eluObject.transform, "FlyingElu", "EluAim", "OutOfHealthElu", "WaitForRBElu", "WinnerElu", "SadElu");
        // The head is a child half a unit above Elu with its own smaller trigger and tag.
        GameObject head = Obj("Head", eluObject.transform, 0, 0.5f);
        head.tag = "PlayerHead";
        Circle(head, 0.3f);
        Wire.Set(Add<EluheadHandler>(head), "playerController", elu);
        Fill();
    }

    /// <summary>A flower in its pot: it stands above the pot while in play, sinks back into it after.</summary>
    static FlowerHandler Flower(string name, float x, float y)
    {
        // The pot sits one unit below (x, y) and the flower one unit above the pot, so the flower
        // stands at (x, y); the three leaves hang half a unit below it, 0.3 apart.
        GameObject go = Obj("Flower", Obj(name, null, x, y - 1).transform, 0, 1);
        FlowerHandler flower = Add<FlowerHandler>(go);
        Circle(go, 0.5f);
        flower.leaves = new GameObject[3];
        for (int i = 0; i < 3; i++)
            flower.leaves[i] = Obj("Leaf" + i, go.transform, 0.3f * (i - 1), -0.5f);
        Wire.Set(flower, "root", Obj("Root", go.transform));
        return flower;
    }

    static void Balloon(int index, float x, float y)
    {
        GameObject go = Obj("Balloon" + index, null, x, y);
        go.tag = "Balloon";
        BalloonBehavior balloon = Add<BalloonBehavior>(go);
        // The balloon's own 0.5 trigger circle is also its collider field.
        Wire.Set(balloon, "ballonCollider", Circle(go, 0.5f));
        Wire.Set(balloon, "balloonAnimator", go.AddComponent<Animator>());
        BalloonFaceManager face = Add<BalloonFaceManager>(go);
        // The face renderer sits on a child object, the body renderer on the balloon itself.
        face.FaceRenderer = Wire.Set(balloon, "balloonFaceRenderer", Part<SpriteRenderer>("Face", go.transform));
        face.BodyRenderer = go.AddComponent<SpriteRenderer>();
        // 14 face sprites and one body sprite.
        Wire.Set(face, "Faces", Sprites("balloonFace", 14));
        Wire.Set(face, "Bodies", Sprites("balloonBody", 1));
        Wire.Set(face, "blinkIntervall", new Vector2(2, 5));
        Wire.Set(face, "blinkDuration", 0.2f);
        Wire.Set(face, "boredAfter", 10f);
        Wire.Set(face, "missingFace", -1);
    }
    #endregion
}
