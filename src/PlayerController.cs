using UnityEngine;

/// <summary>
/// Elu in a level: aims and launches from flowers, flies straight on and reacts to what it meets.
/// Its own collider meets flowers, bounce stations, teleporters and collectables; the head's
/// collider (EluheadHandler) reports balloons, enemies and walls.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public static PlayerController instance;

    public EluFaceManager eluFaceManager;
    public bool chestCollected;
    public bool gameEnded;
    public bool isMoving;

    [SerializeField]
    private FlowerHandler startFlower;
    [SerializeField]
    private GoalHandler goal;
    [SerializeField]
    private SmoothCamera smoothCamera;
    // Shown while aiming: aimPreviewDistance long in the launch direction, red where no launch goes.
    [SerializeField]
    private LineRenderer aimPreview;
    // A flight that lands on no flower within this time ends in a death.
    [SerializeField]
    private float maxFlightTime = 4f;
    // Time the Sad pose shows before the life is taken and the level restarts.
    [SerializeField]
    private float deathDelay = 1f;

    private FlowerHandler currentFlower;
    private FlowerHandler launchFlower;
    private bool dragging;
    private Vector3 pressPoint;
    private Vector2 aimDirection;

    private Vector2 velocity;
    private float flightTime;
    private int combo;
    private bool balloonHit;
    private float lastTeleportTime = -1f;

    private bool dead;
    private bool goalFlying;
    private bool onRainbow;
    private Vector3 lastRainbowPos;
    private int rainbowStillFrames;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        if (startFlower != null)
        {
            currentFlower = startFlower;
            transform.position = startFlower.transform.position;
            startFlower.OnPlayerEntered();
        }
    }

    private void Update()
    {
        if (onRainbow)
        {
            followRainbow();
            return;
        }
        if (gameEnded || dead || isMoving || currentFlower == null)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            dragging = true;
            pressPoint = Input.mousePosition;
        }
        if (!dragging)
        {
            return;
        }

        if (Input.GetMouseButton(0))
        {
            // The drag in world units, both ends through the camera of this frame (it may still
            // be moving). The launch goes opposite the drag and is only allowed upward.
            Vector2 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 pressed = Camera.main.ScreenToWorldPoint(pressPoint);
            aimDirection = (pressed - pointer).normalized;
            currentFlower.OnPlayerIsDragging(aimDirection, aimDirection.y > 0f, Vector2.Distance(pointer, pressed));
            eluFaceManager.setPose(EluFaceManager.bodyStates.Aim);
            GlobalSounds.instance.toggleAimEffect(true);
            aimPreview.enabled = true;
            aimPreview.SetPosition(0, transform.position);
            aimPreview.SetPosition(1, transform.position + (Vector3)aimDirection * GlobalVariables.instance.aimPreviewDistance);
            aimPreview.startColor = aimPreview.endColor = aimDirection.y > 0f ? Color.white : GlobalVariables.instance.aimPreviewRed;
        }
        else
        {
            release();
        }
    }

    private void FixedUpdate()
    {
        if (!isMoving || onRainbow || goalFlying || dead)
        {
            return;
        }
        transform.position += new Vector3(velocity.x, velocity.y, 0f) * Time.fixedDeltaTime;

        flightTime += Time.fixedDeltaTime;
        if (flightTime > maxFlightTime)
        {
            die();
        }
    }

    /// <summary>
    /// Elu's own collider: collectables at any time; flowers, stations and teleporters in flight.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.enabled)
        {
            return;
        }
        if (other.tag == "Collectable")
        {
            other.enabled = false;
            GameManager.instance.addToFloatingElements(other.gameObject);
            return;
        }
        if (!isMoving || onRainbow || goalFlying || dead || gameEnded)
        {
            return;
        }

        // The flower's collider sits on the flower or on its root (a direct child).
        FlowerHandler flower = other.GetComponent<FlowerHandler>();
        if (flower == null && other.transform.parent != null)
        {
            flower = other.transform.parent.GetComponent<FlowerHandler>();
        }
        if (flower != null)
        {
            if (flower != launchFlower && flower.leavesRemaining > 0)
            {
                land(flower);
            }
            return;
        }

        MoveStationHandler station = other.GetComponent<MoveStationHandler>();
        if (station != null)
        {
            velocity = new Vector2(velocity.x, Mathf.Abs(velocity.y));
            if (station.unstable)
            {
                station.playUnstableAnimation();
            }
            else
            {
                station.playJumpAnimation();
            }
            return;
        }

        TeleporterBehavior teleporter = other.GetComponent<TeleporterBehavior>();
        // Arriving inside the target teleporter must not send Elu straight back.
        if (teleporter != null && teleporter.target != null && Time.time - lastTeleportTime > 0.2f)
        {
            lastTeleportTime = Time.time;
            Vector3 targetPos = teleporter.target.transform.position;
            transform.position = new Vector3(targetPos.x, targetPos.y, transform.position.z);
            if (teleporter.particleEffect != null)
            {
                teleporter.particleEffect.SetActive(true);
            }
        }
    }

    #region Head contacts (EluheadHandler)
    public void OnBallonHit(Collider2D other)
    {
        if (!isMoving || onRainbow || goalFlying || dead || gameEnded || !other.enabled)
        {
            return;
        }
        BalloonBehavior balloon = other.GetComponentInParent<BalloonBehavior>();
        if (balloon == null)
        {
            return;
        }
        balloonHit = true;
        balloon.reduceLife();
        if (balloon.lifes > 0)
        {
            BalloonFaceManager face = balloon.GetComponentInChildren<BalloonFaceManager>();
            if (face != null)
            {
                face.laugh();
            }
            return;
        }
        collectBalloon(balloon, other);
    }

    public void OnEnemyHit(Collider2D other)
    {
        if (goalFlying || onRainbow)
        {
            return;
        }
        die();
    }

    public void OnWallHit(Collider2D other)
    {
        if (!isMoving || onRainbow || goalFlying || dead || gameEnded || !other.enabled)
        {
            return;
        }

        if (other.tag == "Destructable")
        {
            // WallBehavior turns the collider back on when it hides the wall.
            other.enabled = false;
            WallBehavior wall = other.GetComponentInParent<WallBehavior>();
            if (wall != null)
            {
                wall.deactivateWithDelay();
            }
            return;
        }

        // A balloon in waiting turns into a balloon; Elu bounces off it like off any other wall.
        BalloonBehavior waitingBalloon = other.GetComponentInParent<BalloonBehavior>();
        if (waitingBalloon != null)
        {
            waitingBalloon.turnWallIntoBalloon();
        }
        bounceOff(other);
        if (smoothCamera != null)
        {
            smoothCamera.shakeIt();
        }
    }
    #endregion

    /// <summary>
    /// GoalHandler calls this once its coins are laid; it then carries Elu along its waypoints.
    /// </summary>
    public void rainbow()
    {
        GlobalSounds.instance.toggleRainBowSound(true);
        eluFaceManager.setPose(EluFaceManager.bodyStates.Fly);
        isMoving = true;
        onRainbow = true;
        velocity = Vector2.zero;
        lastRainbowPos = transform.position;
        rainbowStillFrames = 0;
    }

    private void release()
    {
        dragging = false;
        GlobalSounds.instance.toggleAimEffect(false);
        aimPreview.enabled = false;
        FlowerHandler flower = currentFlower;
        if (!flower.flowerReady)
        {
            eluFaceManager.setPose(EluFaceManager.bodyStates.Idle);
            return;
        }

        // The stretch must be read before OnReleasedPlayer clears it.
        float speed = GlobalVariables.instance.playerSpeed * flower.getFlowerDistance() / GlobalVariables.instance.maxDragDistance;
        velocity = aimDirection * speed;
        flower.OnReleasedPlayer();
        flower.OnPlayerLeft();
        launchFlower = flower;
        currentFlower = null;
        GameManager.instance.moveWasDone();

        combo = 0;
        balloonHit = false;
        flightTime = 0f;
        isMoving = true;
        eluFaceManager.setPose(EluFaceManager.bodyStates.Fly);
        eluFaceManager.flipFlyingElu(velocity.x < 0f);
    }

    private void land(FlowerHandler flower)
    {
        isMoving = false;
        velocity = Vector2.zero;
        currentFlower = flower;
        launchFlower = null;
        transform.position = flower.transform.position;
        flower.OnPlayerEntered();
        eluFaceManager.setPose(EluFaceManager.bodyStates.Idle);
        if (!balloonHit)
        {
            eluFaceManager.noBalloonHit();
        }

        if (GameManager.instance.remainingMoves <= 0 && GameManager.instance.remainingBalloons() > 0)
        {
            eluFaceManager.outOfHealth();
            die();
        }
    }

    private void collectBalloon(BalloonBehavior balloon, Collider2D hitCollider)
    {
        combo++;
        GameManager.instance.ballonCollected(combo);
        PointsHandler.instance.SpawnGlow(balloon.transform.position);

        // A money balloon carries a coin spawner. It is taken out of the balloon so its coins
        // keep flying after the balloon is gone.
        ChestHandler coinSpawner = balloon.GetComponentInChildren<ChestHandler>();
        if (coinSpawner != null)
        {
            Transform holder = coinSpawner.transform;
            while (holder != balloon.transform && holder.parent != balloon.transform)
            {
                holder = holder.parent;
            }
            if (holder != balloon.transform)
            {
                holder.SetParent(balloon.transform.parent);
            }
            coinSpawner.startSpawningItems(balloon.transform);
        }

        // GameManager floats the balloon off, counts a point and destroys it on arrival.
        hitCollider.enabled = false;
        GameManager.instance.addToFloatingElements(balloon.gameObject);

        BalloonFaceManager ownFace = balloon.GetComponentInChildren<BalloonFaceManager>();
        BalloonFaceManager[] faces = FindObjectsOfType(typeof(BalloonFaceManager)) as BalloonFaceManager[];
        foreach (BalloonFaceManager face in faces)
        {
            if (face != ownFace)
            {
                face.friendDied();
            }
        }

        if (GameManager.instance.remainingBalloons() <= 0 && !goalFlying)
        {
            // Elu waits where it is until the goal starts the rainbow.
            goalFlying = true;
            velocity = Vector2.zero;
            eluFaceManager.setPose(EluFaceManager.bodyStates.PrepareRainbow);
            goal.fly();
        }
    }

    /// <summary>
    /// Mirrors the velocity on the side of the wall that was hit: the axis on which Elu sits
    /// farthest out relative to the wall's half size.
    /// </summary>
    private void bounceOff(Collider2D wall)
    {
        Vector3 center = wall.transform.TransformPoint(wall.offset);
        Vector3 scale = wall.transform.lossyScale;
        Vector2 half = new Vector2(Mathf.Abs(scale.x), Mathf.Abs(scale.y)) * 0.5f;
        BoxCollider2D box = wall as BoxCollider2D;
        if (box != null)
        {
            half = new Vector2(box.size.x * half.x, box.size.y * half.y);
        }
        Vector2 offset = transform.position - center;
        if (Mathf.Abs(offset.x) * half.y > Mathf.Abs(offset.y) * half.x)
        {
            velocity.x = offset.x < 0f ? -Mathf.Abs(velocity.x) : Mathf.Abs(velocity.x);
        }
        else
        {
            velocity.y = offset.y < 0f ? -Mathf.Abs(velocity.y) : Mathf.Abs(velocity.y);
        }
        eluFaceManager.flipFlyingElu(velocity.x < 0f);
    }

    /// <summary>
    /// GoalHandler moves Elu every frame and leaves it on the last waypoint. Two frames without a
    /// move mean Elu has arrived, whichever Update runs first.
    /// </summary>
    private void followRainbow()
    {
        if (Vector3.Distance(transform.position, lastRainbowPos) < 0.0001f)
        {
            rainbowStillFrames++;
        }
        else
        {
            rainbowStillFrames = 0;
        }
        lastRainbowPos = transform.position;

        if (rainbowStillFrames >= 2)
        {
            onRainbow = false;
            isMoving = false;
            gameEnded = true;
            eluFaceManager.setPose(EluFaceManager.bodyStates.Win);
            // The coins touched on the path still fly to the points display before the end screen.
            Invoke("reachGoal", GlobalVariables.instance.endFlowerDelay);
        }
    }

    private void reachGoal()
    {
        GameManager.instance.goalReached();
    }

    private void die()
    {
        if (dead || gameEnded)
        {
            return;
        }
        dead = true;
        velocity = Vector2.zero;
        if (dragging)
        {
            dragging = false;
            GlobalSounds.instance.toggleAimEffect(false);
            aimPreview.enabled = false;
        }
        eluFaceManager.setPose(EluFaceManager.bodyStates.Sad);
        GlobalSounds.instance.playLifeLostSound();
        Invoke("loseLife", deathDelay);
    }

    private void loseLife()
    {
        GameManager.instance.reduceLifeAndRestart(true);
    }
}
