/*
 * Checks level pieces: character faces and poses, the curved line, post-effect materials, the
 * example wheel, flying effects, roots, walls, move stations and balloons. Each check builds its
 * objects with the Issue2Test helpers and fills serialized fields by name. It then moves time with
 * Engine.Step or Engine.Run, or calls a component's public methods directly, and inspects sprites,
 * positions, colliders and animator state. Timings are worked out from the time already spent, so
 * reordering steps inside a check changes which assertions can pass. The aliases BF, EF and Pose
 * name the face and body enums, whose numeric values index the sprite arrays.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;
using BF = BalloonFaceManager.faceState;
using EF = EluFaceManager.faceState;
using Pose = EluFaceManager.bodyStates;

public class LevelPartsTests : Issue2Test
{
    [Fact] // Job 5: a balloon idles on a main face and comes back to it after a press, a friend's death (1.5 s), a laugh and a blink.
    public void BalloonFacesReturnToTheMainFace()
    {
        BalloonFaceManager face = Make<BalloonFaceManager>("Balloon");
        Sprite[] faces = Sprites(14);
        // Maps enum states to their sprites, since Faces is indexed by the enum's numeric value.
        Sprite[] Of(params BF[] states) => states.Select(s => faces[(int)s]).ToArray();
        SpriteRenderer shown = face.FaceRenderer = Make<SpriteRenderer>("Face", face.gameObject);
        shown.sprite = faces[0];
        // blinkIntervall (5, 5) pins the blink interval to exactly 5 s, so the blink below falls
        // at a known time.
        Fields(face, "Faces", faces, "blinkIntervall", new Vector2(5, 5), "blinkDuration", 0.5f, "missingFace", -1);
        Engine.Step();
        Sprite main = shown.sprite;
        Assert.Contains(main, Of(BF.Standart, BF.Weird, BF.Stupid));
        // Holding the mouse shows Skeptic. Releasing it brings back whichever main face was picked
        // at Start.
        Input.SetMouse(Vector3.zero, true);
        Engine.Step();
        Assert.Same(faces[(int)BF.Skeptic], shown.sprite);
        Input.SetMouse(Vector3.zero, false);
        Engine.Step();
        Assert.Same(main, shown.sprite);

        face.friendDied();
        // About 0.1 s has passed when friendDied is called. After 1.4 s the reaction face still
        // shows, and after 1.6 s in all it is gone, which brackets the 1.5 s reaction.
        Engine.Run(1.4f);
        Assert.Contains(shown.sprite, Of(BF.Confused, BF.Angry, BF.Sad));
        Engine.Run(0.2f);
        Assert.Same(main, shown.sprite);
        face.laugh();
        // The laugh face appears at once, without any step.
        Assert.Contains(shown.sprite, Of(BF.Sassy, BF.Laught));
        // By the end of this run about 3.3 s (0.1 + 1.6 + 1.6) have passed since Start.
        Engine.Run(1.6f);
        Assert.Same(main, shown.sprite);
        Engine.Run(1.8f); // the first blink is due 5 s after Start
        Assert.Same(faces[(int)BF.Blink], shown.sprite);
        // The blink lasts blinkDuration, 0.5 s, and then the main face returns.
        Engine.Run(0.5f);
        Assert.Same(main, shown.sprite);
        // No script may have thrown during the whole sequence.
        Assert.Empty(Engine.exceptions);
    }

    /// <summary>
    /// Builds Elu with face and body renderers, 17 faces, 10 bodies, a flight animator and one
    /// child object per pose. blinkIntervall 100 keeps blinks out of the way, and boredAfter is 2
    /// s.
    /// </summary>
    static EluFaceManager Elu(out GameObject[] poses)
    {
        EluFaceManager elu = Make<EluFaceManager>("Elu");
        Fields(elu, "EluFaceRenderer", Make<SpriteRenderer>("Face", elu.gameObject),
            "EluBodyRenderer", Make<SpriteRenderer>("Body", elu.gameObject), "EluFaces", Sprites(17), "EluBodies", Sprites(10),
            "flightAnimator", Make<Animator>("Flight", elu.gameObject), "blinkIntervall", new Vector2(100, 100), "boredAfter", 2f);
        // Each name serves as both the serialized field name and the object name, and only EluPose
        // starts active.
        string[] names = { "EluPose", "EluAim", "FlyingElu", "OutOfHealthElu", "WaitForRBElu", "WinnerElu", "SadElu" };
        poses = names.Select(n => Go(n, parent: elu.gameObject)).ToArray();
        for (int i = 0; i < poses.Length; i++)
        {
            Set(elu, names[i], poses[i]);
            poses[i].SetActive(i == 0);
        }
        return elu;
    }

    [Fact] // Job 5: Elu gets bored boredAfter seconds after Start or the last press; a press wakes him up (Standart or Skeptic).
    public void EluGetsBoredAndWakesUpOnPress()
    {
        EluFaceManager elu = Elu(out _);
        Sprite[] faces = Get<Sprite[]>(elu, "EluFaces");
        SpriteRenderer face = Get<SpriteRenderer>(elu, "EluFaceRenderer");
        face.sprite = faces[0];
        // The press comes about 1.03 s after Start. If boredom counted from Start, Elu would
        // already be bored at 2 s.
        Engine.Run(1);
        Input.SetMouse(Vector3.zero, true);
        Engine.Step();
        Input.SetMouse(Vector3.zero, false);
        Engine.Run(1.5f);
        // About 1.5 s after the press he is not yet bored. 0.6 s more makes 2.1 s, which is past
        // boredAfter.
        Assert.NotSame(faces[(int)EF.Bored], face.sprite);
        Engine.Run(0.6f);
        Assert.Same(faces[(int)EF.Bored], face.sprite);
        Input.SetMouse(Vector3.zero, true);
        Engine.Step();
        // Waking up may show either Standart or Skeptic, so both are allowed.
        Assert.Contains(face.sprite, new[] { faces[(int)EF.Standart], faces[(int)EF.Skeptic] });
    }

    [Fact] // Job 5: setPose shows only the pose's object, fires the flight trigger once, and Idle restores the body sprite.
    public void EluPoseShowsOnlyItsObject()
    {
        EluFaceManager elu = Elu(out GameObject[] poses);
        Animator flight = Get<Animator>(elu, "flightAnimator");
        Engine.Step();
        // Lists the names of the active pose objects, so a single name means exactly one pose is
        // shown.
        string Shown() => string.Join(",", poses.Where(p => p.activeSelf).Select(p => p.name));
        elu.setPose(Pose.Win);
        Assert.Equal("WinnerElu", Shown());
        elu.setPose(Pose.Fall);
        // Fall is set twice, but the animator must record a single Fall trigger, so repeating a
        // pose does not fire it again.
        elu.setPose(Pose.Fall);
        Assert.Equal("FlyingElu", Shown());
        Assert.Equal(new[] { "Fall" }, flight.triggers);
        elu.setPose(Pose.Aim);
        Assert.Equal("EluAim", Shown());
        elu.setPose(Pose.Idle);
        Assert.Equal("EluPose", Shown());
        // Returning to Idle must put the first body sprite back on the body renderer.
        Assert.Same(Get<Sprite[]>(elu, "EluBodies")[0], Get<SpriteRenderer>(elu, "EluBodyRenderer").sprite);
    }

    [Fact] // Job 6: the curved line keeps its points, adds curve points between them, and a selected point's gizmo updates it.
    public void CurvedLineSmoothsThroughItsPointsAndFollowsAMovedPoint()
    {
        CurvedLineRenderer curve = Make<CurvedLineRenderer>("Line");
        curve.lineSegmentSize = 0.25f;
        // The points are children of the line at the origin, so their local positions (0,0), (1,1)
        // and (2,0) are also their world positions.
        CurvedLinePoint[] points = new[] { "P0", "P1", "P2" }.Select(n => Make<CurvedLinePoint>(n, curve.gameObject)).ToArray();
        points[1].transform.localPosition = new Vector3(1, 1, 0);
        points[2].transform.localPosition = new Vector3(2, 0, 0);
        Engine.Step();
        LineRenderer line = curve.GetComponent<LineRenderer>();
        Assert.Equal(11, line.positionCount); // sqrt(2) / 0.25 gives 5 segments, so 4 points between each pair
        // The given points sit at indexes 0, 5 and 10 of the line.
        for (int k = 0; k < 3; k++) Near(points[k].transform.position, line.GetPosition(5 * k));
        for (int i = 1; i < 10; i++)
        {
            Vector3 p = line.GetPosition(i);
            if (i == 5) continue;
            // Curve points keep an even x spacing of 1/5, so point i has x = i / 5 (point 3 is at
            // 0.6).
            Assert.Equal(i / 5f, p.x, 3);
            // The chords are y = x on the first span and y = 2 - x on the second.
            Assert.True(p.y > (i < 5 ? p.x : 2 - p.x), "point " + i + " lies on a curve, above the straight chord");
        }
        points[2].transform.localPosition = new Vector3(2, 2, 0);
        // The gizmo callback is private, so reflection calls it as the editor would for a selected
        // point. It must push the moved point into the line.
        typeof(CurvedLinePoint).GetMethod("OnDrawGizmosSelected", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(points[2], null);
        Near(new Vector3(2, 2, 0), line.GetPosition(10));
    }

    [Fact] // Job 7: one material per shader name, named after its last path part; an unknown shader throws; Dispose destroys and empties.
    public void PostFxMaterialsAreCachedPerShaderAndDisposed()
    {
        // Registering the shader makes it findable by name for the factory.
        Shader bloom = Shader.Register("Hidden/Post FX/Bloom");
        MaterialFactory factory = new MaterialFactory();
        Material material = factory.Get("Hidden/Post FX/Bloom");
        // A second Get for the same name returns the cached material.
        Assert.Same(material, factory.Get("Hidden/Post FX/Bloom"));
        Assert.Same(bloom, material.shader);
        // The name is "PostFX - " plus the last path part, Bloom.
        Assert.Equal("PostFX - Bloom", material.name);
        Assert.Equal(HideFlags.DontSave, material.hideFlags);
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Post FX/Missing"));
        factory.Dispose();
        // Destruction takes effect on the next step, after which the material compares equal to
        // null.
        Engine.Step();
        Assert.True(material == null, "destroyed");
        // The cache was emptied, so the same name now builds a new material.
        Assert.NotSame(material, factory.Get("Hidden/Post FX/Bloom"));
    }

    [Fact] // Job 7: the arrow keys spin the wheel by acceleration per frame; the motion amount is -spin/100 clamped to ±0.25.
    public void WheelSpinsWithArrowKeysAndClampsMotionAmount()
    {
        ExampleWheelController wheel = Make<ExampleWheelController>("Wheel");
        Rigidbody body = wheel.gameObject.AddComponent<Rigidbody>();
        wheel.acceleration = 5;
        wheel.motionVectorRenderer = Make<Renderer>("MotionVectors");
        wheel.motionVectorRenderer.material = new Material(Shader.Register("Hidden/MotionVectors"));
        // Reads _MotionAmount from the material on every call, so it sees the value after each
        // step.
        float Amount() => wheel.motionVectorRenderer.material.GetFloat("_MotionAmount");
        Input.SetKey(KeyCode.UpArrow, true);
        Engine.Step();
        // One frame of UpArrow gives a spin of -5, and -(-5)/100 = 0.05.
        Assert.Equal(0.05f, Amount(), 4);
        for (int i = 0; i < 5; i++) Engine.Step();
        // Six frames give -5 × 6 = -30. The amount would be 0.3 but is clamped to 0.25.
        Assert.Equal(-30f, body.angularVelocity.x, 3);
        Assert.Equal(0.25f, Amount(), 4);
        Input.SetKey(KeyCode.UpArrow, false);
        Input.SetKey(KeyCode.DownArrow, true);
        for (int i = 0; i < 12; i++) Engine.Step();
        // Twelve frames of DownArrow add 5 each: -30 + 60 = 30, giving -0.3, which is clamped to
        // -0.25.
        Assert.Equal(30f, body.angularVelocity.x, 3);
        Assert.Equal(-0.25f, Amount(), 4);
    }

    [Fact] // Job 8: a flying spike leaves upward at its launch speed, slows under gravity (500/s²) and is destroyed after 5 s.
    public void FlyingSpikeArcsUnderGravityAndIsDestroyedAfterFiveSeconds()
    {
        FlyingSpike spike = Make<FlyingSpike>("Spike");
        Vector3[] p = new Vector3[4];
        // Three steps of 0.02 s. The spike starts at the origin, so p[1] / 0.02 is the launch
        // velocity.
        for (int i = 1; i < 4; i++) { Engine.Step(0.02f); p[i] = spike.transform.position; }
        Vector3 v0 = p[1] / 0.02f;
        // The x speed must lie from 50 up to 300 or from -80 to -50, so the spike never flies
        // straight up.
        Assert.True(Mathf.Abs(v0.x) >= 50 && v0.x >= -80 && v0.x < 300, "x speed " + v0.x);
        Assert.InRange(v0.y, 550, 700);
        // The second step still covers |v0| × 0.02. The third covers the speed after one step of
        // gravity, 500 × 0.02 = 10 off y, so gravity shows one step late.
        Assert.Equal(v0.magnitude * 0.02f, (p[2] - p[1]).magnitude, 3);
        Assert.Equal(new Vector2(v0.x, v0.y - 10).magnitude * 0.02f, (p[3] - p[2]).magnitude, 3);
        // 0.06 s has already passed, so this run ends near 4.96 s and the next one at 5.06 s, on
        // either side of the 5 s lifetime.
        Engine.Run(4.9f);
        Assert.True(spike != null, "still flying before 5 s");
        Engine.Run(0.1f);
        Assert.True(spike == null, "destroyed after 5 s");
    }

    [Fact] // Job 8: a turn flies from its start back to its place, shrinks from 5x to its own scale, and calls back once.
    public void FlyingTurnFliesBackShrinksAndCallsBackOnce()
    {
        // The turn sits under a Healthbar parent, so its local position is its place there.
        FlyingTurn turn = Make<FlyingTurn>("Turn", Go("Healthbar"));
        GameObject fx = Go("FX", parent: turn.gameObject);
        fx.SetActive(false);
        Set(turn, "fx", fx);
        turn.speed = 30;
        turn.transform.localPosition = new Vector3(1, 2, 0);
        Engine.Step();
        int calls = 0;
        // setFlying places the turn at (10, 10, 0) at once: the fx object turns on and the scale
        // jumps to 5 before any step.
        turn.setFlying(new Vector3(10, 10, 0), () => calls++);
        Assert.True(fx.activeSelf);
        Assert.Equal(5f, turn.transform.localScale.x, 4);
        Engine.Step();
        // At speed 30 and 1/30 s per frame, the turn covers 1 unit along (-9, -8) normalized,
        // heading from the start toward (1, 2, 0).
        Near(new Vector3(10, 10, 0) + (new Vector3(-9, -8, 0)).normalized, turn.transform.localPosition);
        // Scale shrinks by 2.4 per second, which is 0.08 in this frame.
        Assert.Equal(5 - 2.4f / 30, turn.transform.localScale.x, 4);
        // The trip is about 12.04 units at 30 per second, roughly 0.4 s, so the 1 s limit leaves
        // room.
        RunUntil(() => calls == 1, 1, "the turn's arrival");
        Near(new Vector3(1, 2, 0), turn.transform.localPosition);
        Engine.Run(2);
        // Two more seconds must bring no second callback and must finish shrinking back to a scale
        // of 1.
        Assert.Equal(1, calls);
        Near(Vector3.one, turn.transform.localScale);
    }

    [Fact] // Job 8: a glow spawned at a world point flies from its screen point to the first point display in 1 s, then shows the point.
    public void FlyingGlowReachesItsDisplayThenShowsThePoint()
    {
        MainCamera(10);
        PointsHandler points = Make<PointsHandler>("Points");
        points.pointsRequired = new float[] { 2 };
        // The display sits at 440, 1800 under the points object, which is the target the glow
        // flies to.
        Image display = Make<Image>("Fill", Go("Point", 440, 1800, 0, points.gameObject));
        points.pointDisplays = new[] { display };
        points.glowSound = Source("GlowSound");
        points.flyingGlowPrefab = Engine.MakePrefab(Go("Glow")).AddComponent<FlyingGlow>();
        Engine.Step();
        points.SpawnGlow(new Vector3(2, 5, 0)); // on screen (540 + 2 * 96, 960 + 5 * 96)
        FlyingGlow glow = UnityEngine.Object.FindObjectsOfType(typeof(FlyingGlow)).Cast<FlyingGlow>().Single();
        Vector3 start = new Vector3(732, 1440, 0), target = new Vector3(440, 1800, 0);
        Near(start, glow.transform.position);
        Engine.Run(0.5f);
        // Halfway through the 1 s flight the glow must be at the midpoint (586, 1620) within 0.1,
        // so the motion is linear.
        Near((start + target) / 2, glow.transform.position, 0.1f);
        // The sound waits for arrival.
        Assert.Equal(0, points.glowSound.playCount);
        Engine.Run(0.6f);
        Assert.True(glow == null, "destroyed on arrival");
        // One glow of the 2 points required fills the first display to 0.5.
        Assert.Equal(0.5f, display.fillAmount, 4);
        Assert.Equal(1, points.glowSound.playCount);
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 9: a root waits startDelay, fills up, holds with its collider on, falls (collider off at once), holds, and repeats.
    public void RootCyclesWithColliderOnlyWhileUp()
    {
        // With rootStateTime 1.5, each hold below, up or down, lasts 1.5 s.
        Vars().rootStateTime = 1.5f;
        RootHandler root = Make<RootHandler>("Root");
        root.startDelay = 1;
        root.animator = root.gameObject.AddComponent<Animator>();
        root.boxCollider = root.gameObject.AddComponent<BoxCollider2D>();
        root.boxCollider.enabled = false;
        // Formats the animator's direction float together with the collider state, for example "1
        // off" while filling.
        void Is(string state) => Assert.Equal(state, root.animator.GetFloat("direction") + (root.boxCollider.enabled ? " on" : " off"));
        Engine.Step();
        // Start plus 0.9 s is about 0.93 s, before the 1 s startDelay. 0.2 s more passes it and
        // filling starts.
        Engine.Run(0.9f);
        Is("0 off");
        Engine.Run(0.2f);
        Is("1 off");
        // While filling, AnimationBeginning changes nothing. AnimationFinished ends the fill, sets
        // the direction to 0 and turns the collider on.
        root.AnimationBeginning();
        Is("1 off");
        root.AnimationFinished();
        Is("0 on");
        Engine.Run(1.4f);
        Is("0 on");
        // After 1.5 s up, the direction goes to -1 and the collider goes off at once.
        Engine.Run(0.2f);
        Is("-1 off");
        // While falling, the events swap roles: AnimationFinished is ignored and
        // AnimationBeginning ends the fall.
        root.AnimationFinished();
        Is("-1 off");
        root.AnimationBeginning();
        Is("0 off");
        Engine.Run(1.4f);
        Is("0 off");
        // After 1.5 s down, the cycle starts again with filling.
        Engine.Run(0.2f);
        Is("1 off");
    }

    [Fact] // Job 9: a bounced wall plays Bounce, hides after its delay, and gets its start sprite and collider back; one with no animator keeps its sprite.
    public void WallBouncesThenHidesRestored()
    {
        // plain has no animator and gets no fields set.
        WallBehavior wall = Make<WallBehavior>("Wall"), plain = Make<WallBehavior>("PlainWall");
        SpriteRenderer sprite = wall.gameObject.AddComponent<SpriteRenderer>(), plainSprite = plain.gameObject.AddComponent<SpriteRenderer>();
        Sprite whole = sprite.sprite = new Sprite(), own = plainSprite.sprite = new Sprite();
        BoxCollider2D box = wall.gameObject.AddComponent<BoxCollider2D>();
        plain.gameObject.AddComponent<BoxCollider2D>();
        Animator animator = wall.gameObject.AddComponent<Animator>();
        Fields(wall, "wallAnimator", animator, "deactivateAfterSeconds", 0.5f);
        Engine.Step();
        plain.deactivateWithDelay();
        // The sprite and collider are changed after Start, so the restore must use what was
        // recorded then.
        sprite.sprite = new Sprite();
        box.enabled = false;
        wall.deactivateWithDelay();
        // Bounce fires at the call, before any step.
        Assert.True(animator.WasTriggered("Bounce"));
        Engine.Run(0.4f);
        Assert.True(wall.gameObject.activeSelf);
        // 0.6 s is past the 0.5 s delay, so the wall is hidden with its start sprite and enabled
        // collider back.
        Engine.Run(0.2f);
        Assert.False(wall.gameObject.activeSelf);
        Assert.Same(whole, sprite.sprite);
        Assert.True(box.enabled);
        Engine.Run(0.5f);
        // By now 1.1 s have passed for plain. It is hidden and still shows its own sprite.
        Assert.Equal((false, own), (plain.gameObject.activeSelf, plainSprite.sprite));
    }

    [Fact] // Job 9: an unstable station turns its collider off; selfDestruct restores collider and pot, and hides the station.
    public void MoveStationUnstableThenSelfDestructRestores()
    {
        MoveStationHandler station = Make<MoveStationHandler>("Station");
        CircleCollider2D circle = station.gameObject.AddComponent<CircleCollider2D>();
        Animator jump = Make<Animator>("Jump", station.gameObject);
        SpriteRenderer pot = Make<SpriteRenderer>("Pot", station.gameObject);
        Sprite normal = new Sprite();
        Fields(station, "jumpAnimator", jump, "potRenderer", pot, "normalPot", normal);
        Engine.Step();
        // A different pot sprite shows that selfDestruct puts normalPot back.
        pot.sprite = new Sprite();
        station.playUnstableAnimation();
        Assert.True(jump.WasTriggered("unstable"));
        // The unstable animation turns the circle collider off at once.
        Assert.False(circle.enabled);
        station.selfDestruct();
        Assert.True(circle.enabled);
        Assert.Same(normal, pot.sprite);
        Assert.False(station.gameObject.activeSelf);
    }

    [Fact] // Job 9: a wall turned into a balloon loses a life (controller and face per life), becomes a "Balloon", and its ball collider comes on 0.1 s later.
    public void WallTurnsIntoBalloonAndLosesLives()
    {
        BalloonBehavior balloon = Make<BalloonBehavior>("WallBalloon");
        GameObject body = Go("Body", parent: balloon.gameObject);
        Animator animator = balloon.gameObject.AddComponent<Animator>();
        SpriteRenderer face = Make<SpriteRenderer>("Face", balloon.gameObject);
        BoxCollider2D wall = balloon.gameObject.AddComponent<BoxCollider2D>();
        CircleCollider2D ball = balloon.gameObject.AddComponent<CircleCollider2D>();
        ball.enabled = false;
        RuntimeAnimatorController[] controllers = { new RuntimeAnimatorController(), new RuntimeAnimatorController() };
        Sprite[] faces = Sprites(2);
        Fields(balloon, "animatorPerLife", controllers, "spritesFacesPerLife", faces, "balloonAnimator", animator,
            "balloonFaceRenderer", face, "wallCollider", wall, "ballonCollider", ball);
        // Starting at 3 lives, turning into a balloon costs one.
        balloon.lifes = 3;
        Engine.Step();
        balloon.turnWallIntoBalloon();
        Assert.False(wall.enabled);
        Assert.Equal(2, balloon.lifes);
        // With 2 lives left, index 1 of both arrays is used.
        Assert.Same(controllers[1], animator.runtimeAnimatorController);
        Assert.Same(faces[1], face.sprite);
        Assert.Equal("Balloon", body.tag);
        Assert.True(body.layer > 0 && body.layer == LayerMask.NameToLayer("Balloons"), "on the Balloons layer");
        // The ball collider is still off at 0.05 s and on by 0.11 s, bracketing the 0.1 s delay.
        Engine.Step(0.05f);
        Assert.False(ball.enabled);
        Engine.Step(0.06f);
        Assert.True(ball.enabled);
        balloon.reduceLife();
        balloon.reduceLife();
        // Two more losses reach 0 lives, which uses index 0 of both arrays.
        Assert.Equal(0, balloon.lifes);
        Assert.Same(controllers[0], animator.runtimeAnimatorController);
        Assert.Same(faces[0], face.sprite);
    }
}
