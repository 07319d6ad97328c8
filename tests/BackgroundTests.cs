/*
 * Checks the background and layout scripts, using a helper base that builds scenes by hand. Each
 * check wires serialized fields by name through Fields or Set, advances the engine with Step or
 * Run, and compares positions, colours or sizes. Issue2Test adds object, camera, audio and sprite
 * builders to GameTest, whose constructor resets the engine and the game's static state before
 * every check. The per-frame figures below take one Engine.Step as 1/30 s.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Scene-building helpers shared by the tests of issue 2's jobs.
public abstract class Issue2Test : GameTest
{
    /// <summary>Sets serialized fields given as name, value pairs.</summary>
    protected static void Fields(object target, params object[] pairs)
    {
        // Reads pairs as name then value. An odd count fails with an index error on the last name,
        // and a name that is not a string fails the cast.
        for (int i = 0; i < pairs.Length; i += 2) Set(target, (string)pairs[i], pairs[i + 1]);
    }

    /// <summary>
    /// The parent is attached without keeping world position, so x, y and z end up as the local
    /// position under that parent.
    /// </summary>
    protected static GameObject Go(string name, float x = 0, float y = 0, float z = 0, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    protected static Camera MainCamera(float size = 10) => Scenes.MainCamera(0, size);

    /// <summary>
    /// Each source gets its own clip named after the object, so clips can be told apart.
    /// </summary>
    protected static AudioSource Source(string name, GameObject parent = null)
    {
        AudioSource s = Make<AudioSource>(name, parent);
        s.clip = new AudioClip { name = name };
        return s;
    }

    /// <summary>
    /// Builds the GlobalVariables object with gameMusic filled in, making a fresh source named
    /// Music when none is passed.
    /// </summary>
    protected static GlobalVariables Vars(AudioSource music = null)
    {
        GlobalVariables vars = Make<GlobalVariables>("Globals");
        Set(vars, "gameMusic", music ?? Source("Music"));
        return vars;
    }

    protected static Sprite[] Sprites(int count) => Scenes.Sprites("s", count);

    /// <summary>
    /// Passes only when the straight-line distance is strictly under tolerance. A failure message
    /// prints both vectors.
    /// </summary>
    protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + " but was " + actual);
}

public class BackgroundTests : Issue2Test
{
    /// <summary>
    /// Finds instantiated copies by the (Clone) suffix on their names, which separates spawned
    /// clouds from the objects made by Go.
    /// </summary>
    static Transform[] Clouds() => UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.name.EndsWith("(Clone)")).ToArray();

    [Fact] // Job 1: clouds spawn inside the offset box, drift toward the middle at moveSpeed and turn back on each reset.
    public void CloudsDriftAtMoveSpeedAndTurnBackOnReset()
    {
        BackgroundHandler bg = Make<BackgroundHandler>("Background");
        // Both reset timers are set. The first reset comes at 0.5 s, inside the 0.6 s run below,
        // and the 100 s interval keeps a second reset out of the run.
        Fields(bg, "spawnCount", 3, "moveSpeed", 2f, "spawnOffset", new Vector2(10, 6), "firstSesetCloudsAfterSeconds", 0.5f,
            "resetCloudsAfterSeconds", 100f, "windObj", Go("Wind"),
            "movingObjectPrefabs", new[] { Engine.MakePrefab(Go("CloudA")), Engine.MakePrefab(Go("CloudB")) });
        Engine.Step();
        Transform[] clouds = Clouds();
        Assert.Equal(3, clouds.Length);
        Vector3[] p1 = clouds.Select(c => c.position).ToArray();
        Engine.Step();
        // d1 is one frame of motion, measured between the first and second steps.
        Vector3[] d1 = clouds.Select((c, i) => c.position - p1[i]).ToArray();
        Engine.Run(0.6f);
        Vector3[] p2 = clouds.Select(c => c.position).ToArray();
        Engine.Step();
        for (int i = 0; i < 3; i++)
        {
            // The first step already spawned and moved each cloud once, so p1 minus one frame of
            // motion d1 recovers the spawn point.
            Vector3 spawn = p1[i] - d1[i], d2 = clouds[i].position - p2[i];
            // 9.9 and 5.94 are 0.99 of the spawnOffset of 10 by 6, so spawns must fall within that
            // share of the box around the origin.
            Assert.InRange(Mathf.Abs(spawn.x), 0, 9.9f);
            Assert.InRange(Mathf.Abs(spawn.y), 0, 5.94f);
            // Opposite signs on both axes mean the cloud heads toward the centre from whichever
            // quadrant it spawned in.
            Assert.True(spawn.x * d1[i].x < 0 && spawn.y * d1[i].y < 0, "moves toward the middle");
            // moveSpeed 2 over a 1/30 s frame gives 2/30, about 0.0667 units, checked to four
            // places both before and after the reset.
            Assert.Equal(2f / 30, d1[i].magnitude, 4);
            Assert.Equal(2f / 30, d2.magnitude, 4);
            // After the reset, the motion on both axes has flipped sign relative to d1.
            Assert.True(d2.x * d1[i].x < 0 && d2.y * d1[i].y < 0, "turned back after the reset");
        }
    }

    /// <summary>
    /// Alpha by hour: 0 from 07:00 to 20:59, then minute/10 from 21:00 to 21:10 (21:05 gives 0.5,
    /// 21:10 gives 1), and 1 otherwise, including hours 0 to 6 and from 21:11 on.
    /// </summary>
    static float SkyAlpha(DateTime t) => t.Hour > 6 && t.Hour < 21 ? 0 : t.Hour == 21 && t.Minute < 11 ? t.Minute / 10f : 1;

    [Fact] // Job 2: the night sky's alpha follows the clock (again every 30 s); trails and clouds follow the camera size.
    public void NightSkyFollowsClockAndCloudsFollowCameraSize()
    {
        BackgroundHandler2 bg = Make<BackgroundHandler2>("Background");
        SpriteRenderer sky = Make<SpriteRenderer>("NightSky");
        sky.color = new Color(0.1f, 0.2f, 0.3f, 0.55f);
        GameObject trails = Go("GodTrails", 3, 4, 5), left = Go("LeftClouds", 1, 2, 3), right = Go("RightClouds", 1, 2, 3);
        Fields(bg, "nightSky", sky, "godTrails", trails, "leftClouds", left, "rightClouds", right);
        DateTime before = DateTime.Now;
        Engine.Step();
        // The times both before and after the step are accepted, so a clock crossing a boundary
        // during the frame cannot fail the check.
        Assert.Contains(sky.color.a, new[] { SkyAlpha(before), SkyAlpha(DateTime.Now) });
        // Only alpha may change; the green value of 0.2 set above must survive.
        Assert.Equal(0.2f, sky.color.g, 5);
        // The alpha is reset by hand, so the 30 s run shows that the clock is read again rather
        // than only at start.
        sky.color = new Color(0.1f, 0.2f, 0.3f, 0.55f);
        before = DateTime.Now;
        Engine.Run(30);
        Assert.Contains(sky.color.a, new[] { SkyAlpha(before), SkyAlpha(DateTime.Now) });

        // With a camera size of 10, the trails go from y 4 to 19, the left clouds from x 1 to -20
        // and the right clouds from x 1 to 19, with the other coordinates unchanged.
        bg.CameraGotSetTo(10);
        Near(new Vector3(3, 19, 5), trails.transform.localPosition);
        Near(new Vector3(-20, 2, 3), left.transform.localPosition);
        Near(new Vector3(19, 2, 3), right.transform.localPosition);
    }

    [Fact] // Job 3: layers shift against the camera by depth, with the camera and tilt, or against a reference object.
    public void ParallaxLayersMoveAgainstCameraReferenceAndTilt()
    {
        Camera cam = MainCamera();
        GlobalVariables vars = Vars();
        vars.parallaxTiltMultiplikator = 2;
        vars.parallaxMoveMultiplikator = 0.5f;
        Parallax vertical = Make<Parallax>("Parallax"), horizontal = Make<Parallax>("ParallaxX");
        GameObject deep = Go("Deep", 0, 0, -2), flat = Go("Flat", 0, 0, 0), side = Go("Side", 0, 0, -1);
        vertical.backgrounds = new[] { deep.transform, flat.transform };
        horizontal.backgrounds = new[] { side.transform };
        horizontal.yDirection = true;
        vertical.smoothing = horizontal.smoothing = 15;
        ParallaxBackgroundEffect tilted = Make<ParallaxBackgroundEffect>("Tilted"), tiltOnly = Make<ParallaxBackgroundEffect>("TiltOnly");
        tilted.transform.position = new Vector3(0, 0, 5);
        Set(tilted, "parallaxCamera", cam.transform);
        GameObject reference = Go("Reference");
        ParallaxMovement follower = Make<ParallaxMovement>("Follower");
        follower.transform.position = new Vector3(1, 1, 0);
        follower.referenceObject = reference;
        follower.parallaxFactor = 0.5f;
        // This first step lets every script start before the camera, the reference and the tilt
        // change.
        Engine.Step();

        cam.transform.position = new Vector3(4, 2, -10);
        reference.transform.position = new Vector3(4, 0, 0);
        // The tilt comes from Input.acceleration, which the tilt-driven effects read on the next
        // step.
        Input.acceleration = new Vector3(0.5f, -0.25f, 0);
        Engine.Step();
        // The deep layer at z -2 moves only on y, and the side layer only on x although it sets
        // yDirection. The flat layer at z 0 does not move at all.
        Near(new Vector3(0, -2, -2), deep.transform.position);
        Near(Vector3.zero, flat.transform.position);
        Near(new Vector3(-2, 0, -1), side.transform.position);
        // The effect tied to the camera ends at (3, 0.5, 5). The one with no camera moves from the
        // origin to (1, -0.5, 10).
        Near(new Vector3(3, 0.5f, 5), tilted.transform.position);
        Near(new Vector3(1, -0.5f, 10), tiltOnly.transform.position);
        // The reference moved 4 on x and parallaxFactor is 0.5, so the follower shifts by -2, from
        // x 1 to -1, while y and z stay.
        Near(new Vector3(-1, 1, 0), follower.transform.position);
    }

    [Fact] // Job 4: the texture offset grows by scrollSpeed per second and its texture is set to repeat.
    public void TextureScrollsAtScrollSpeed()
    {
        Renderer water = Make<Renderer>("Water");
        Texture texture = new Texture { wrapMode = TextureWrapMode.Clamp };
        water.material = new Material(Shader.Register("Unlit/Texture")) { mainTexture = texture };
        UVAnimationHandler uv = water.gameObject.AddComponent<UVAnimationHandler>();
        // After one second of frames the offset equals scrollSpeed times 1, that is (0.5, -1), and
        // the Clamp mode set above must have become Repeat.
        Fields(uv, "renderer", water, "scrollSpeed", new Vector2(0.5f, -1));
        Engine.Run(1);
        Assert.Equal(TextureWrapMode.Repeat, texture.wrapMode);
        Assert.Equal(0.5f, water.material.mainTextureOffset.x, 3);
        Assert.Equal(-1f, water.material.mainTextureOffset.y, 3);
    }

    /// <summary>
    /// A 40-point text carrying a FontSizeAdjuster. lowerValue 0 leaves it to the 80 % rule; any
    /// other value is the size to use.
    /// </summary>
    static Text Label(int lowerValue)
    {
        Text text = Make<Text>("Label");
        text.fontSize = 40;
        FontSizeAdjuster adjuster = text.gameObject.AddComponent<FontSizeAdjuster>();
        Fields(adjuster, "text", text, "lowerValue", lowerValue);
        return text;
    }

    [Fact] // Job 4: on screens taller than 2:1 texts shrink to 80 % (or to lowerValue when set); other screens keep the size.
    public void FontSizeShrinksOnlyOnTallScreens()
    {
        Screen.height = 2400;
        // Both labels start under a height of 2400. The scaled one goes from 40 to 32, which is 80
        // % of 40.
        Text scaled = Label(0), fixedSize = Label(30);
        Engine.Step();
        // The height drops to 1920 before the third label starts, so that label keeps 40. The
        // first two must still read 32 and 30 after this second step, so their change is neither
        // undone nor applied again.
        Screen.height = 1920;
        Text normal = Label(30);
        Engine.Step();
        Assert.Equal(32, scaled.fontSize);
        Assert.Equal(30, fixedSize.fontSize);
        Assert.Equal(40, normal.fontSize);
    }
}
