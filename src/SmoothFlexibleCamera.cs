/*
 * Menu map camera that extends SmoothCamera with drag scrolling and a fly-in sequence. Normally,
 * mouse drags move a target transform with y clamped, and the camera damps toward it with x pinned
 * to 0. While the static letEluFly flag is set, the first frame swaps the sprite, zooms and
 * records start values. Later frames lerp baseGroundElu toward the target over eluFlyDuration with
 * the camera following it, until arrival restores state and notifies the menu header.
 * JumpToTargetPos snaps the camera at once, but waits for OnMenuHeaderSetUpComplete if the header
 * setup is not done.
 */
using UnityEngine;

public class SmoothFlexibleCamera : SmoothCamera
{

    public Transform target;
    public GameObject baseGroundElu;
    public SpriteRenderer SR;
    public Sprite flyingElu;

    public float MinZoom = 10f;
    public float MaxZoom = 20f;
    public float zoomSpeed = 1f;
    public float moveSpeed = -23f;

    float zoomAmount;

    public float xMin = -10f;
    public float xMax = 10f;
    public float yMin = -10f;
    public float yMax = 10f;

    public float eluFlyDuration = 5f;
    public float fadeOutAmount = 0.5f;
    public float fadeInSpeed = 0.1f;
    public float targetScale = 0.1f;

    float eluFlySpeed;
    public AudioSource baseGroundSong;
    public GameObject eluFlyUpFX;

    Vector2 lastPosition;

    public static bool letEluFly;
    bool shrinked;
    public Sprite originalSprite;

    void Awake()
    {
        // Scales the zoom limit by screen aspect relative to 16:9; MaxZoom 20 on a 1080x2340
        // portrait screen gives 20 * 2340/1080 * 9/16 ≈ 24.4.
        MaxZoom = MaxZoom * Screen.height / Screen.width * 9f/16f;
        Camera.main.orthographicSize = MaxZoom;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // All motion pauses while a popup is open, while loading runs, or while the header reports
        // eluIsOnBaseground.
        if (MenuHeaderHandler.instance.popupOpen || GlobalAppData.instance.loading || MenuHeaderHandler.instance.eluIsOnBaseground)
        {
            return;
        }

        Vector3 targetPos = target.TransformPoint(new Vector3(SmoothCamera.smoothCameraOffsetTarget.x, SmoothCamera.smoothCameraOffsetTarget.y, -10f));

        if (letEluFly)
        {
            if (!shrinked)
            {
                originalSprite = SR.sprite;
                SR.sprite = flyingElu;
                shrinked = true;
                // Flight zoom is capped at 16, or at MaxZoom if that is smaller.
                zoomAmount = Mathf.Min(16f, MaxZoom);
                Camera.main.orthographicSize = zoomAmount;
                Color col = SR.color;
                col.a = fadeOutAmount;
                SR.color = col;
                flightStartTime = Time.timeSinceLevelLoad;
                flightStartPos = baseGroundElu.transform.position;

                // Shrinks to two thirds before the start scales are recorded, so the flight scales
                // down from that reduced size to targetScale times it.
                baseGroundElu.transform.localScale = baseGroundElu.transform.localScale / 1.5f;
                startScaleX = baseGroundElu.transform.localScale.x;
                startScaleY = baseGroundElu.transform.localScale.y;
                targetScaleX = startScaleX * targetScale;
                targetScaleY = startScaleY * targetScale;

                if (eluFlyUpFX != null)
                {
                    eluFlyUpFX.SetActive(true);
                }
            }
            else
            {
                Color col2 = SR.color;
                col2.a += Time.deltaTime * fadeInSpeed;
                SR.color = col2;
                // Vector3.Lerp and Mathf.Lerp clamp this to 0..1, so after eluFlyDuration seconds
                // the object sits on the target; with a duration of 5, 2.5 seconds in is halfway.
                float flyProgress = (Time.timeSinceLevelLoad - flightStartTime) / eluFlyDuration;
                baseGroundElu.transform.position = Vector3.Lerp(flightStartPos, target.transform.position, flyProgress);
                float scaleX = Mathf.Lerp(startScaleX, targetScaleX, (flyProgress));
                float scaleY = Mathf.Lerp(startScaleY, targetScaleY, (flyProgress));
                baseGroundElu.transform.localScale = new Vector3(scaleX, scaleY, 1);

                Vector3 targetCamPos = baseGroundElu.transform.position;
                targetCamPos.z = -10f;
                targetCamPos.x = 0f;
                transform.position = Vector3.SmoothDamp(transform.position, targetCamPos, ref velocity, smoothTime);
            }
            // Coming within 0.1 units ends the flight. The sprite and flags reset, the object is
            // hidden and parked one unit behind the target in z, and the current level button and
            // menu header are told.
            if (Vector3.Distance(baseGroundElu.transform.position, target.transform.position) < 0.1f)
            {
                SR.sprite = originalSprite;
                letEluFly = false;
                shrinked = false;
                baseGroundElu.SetActive(false);
                Vector3 tmpPos = target.transform.position;
                tmpPos.z += 1;
                baseGroundElu.transform.position = tmpPos;
                LevelButtonHandler.currentActiveLevelButton.setCurrentlySelected(true);
                MenuHeaderHandler.instance.onEluArrivedFromBaseGround();
            }
        }
        else
        {
            if (!TutorialMenuHandler.instance.overlayActive)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    lastPosition = Input.mousePosition;
                }
                if (Input.GetMouseButton(0))
                {
                    Vector2 currentPosition = Input.mousePosition;

                    Vector2 amountMoved = currentPosition - lastPosition;
                    lastPosition = currentPosition;

                    // The screen-space drag is divided by screen height, so a full-height drag
                    // moves the target by moveSpeed units; the negative default moves it against
                    // the drag direction.
                    moveTargetPos(amountMoved * moveSpeed / Screen.height);
                }
            }
            Vector3 targetCamPos = targetPos;
            targetCamPos.x = 0f;
            transform.position = Vector3.SmoothDamp(transform.position, targetCamPos, ref velocity, smoothTime);

        }
    }

    public void EluIsOnBaseGround()
    {
        zoomAmount = MaxZoom;
        Camera.main.orthographicSize = zoomAmount;
    }

    float cameraVelocity;

    public void JumpToTargetPos(Vector3 pos)
    {
        pos.z = -10f;
        target.transform.position = pos;
        Debug.Log("popup open: " + MenuHeaderHandler.instance.popupOpen);
        Debug.Log("MenuHeaderHandler.instance.setupComplete: " + MenuHeaderHandler.instance.setupComplete);
        // Any blocking state drops the jump except unfinished header setup, which sets
        // jumpRequested for OnMenuHeaderSetUpComplete to replay. The target was already moved, so
        // the replay reads the stored position.
        if (MenuHeaderHandler.instance.popupOpen || GlobalAppData.instance.loading || MenuHeaderHandler.instance.eluIsOnBaseground || letEluFly || !MenuHeaderHandler.instance.setupComplete)
        {
            if (!MenuHeaderHandler.instance.setupComplete)
            {
                jumpRequested = true;
            }
            return;
        }
        Vector3 targetPos = target.transform.position;
        targetPos.x = 0;
        transform.position = targetPos;
    }

    bool jumpRequested;
    public void OnMenuHeaderSetUpComplete()
    {
        if (jumpRequested)
        {
            cameraVelocity = 0f;
            JumpToTargetPos(target.transform.position);
        }
    }


    public void SetTargetPos(Vector3 pos)
    {
        pos.z = -10f;
        target.transform.position = pos;
    }

    float flightStartTime;
    Vector3 flightStartPos;
    float startScaleX, startScaleY, targetScaleX, targetScaleY;

    void moveTargetPos(Vector3 pos)
    {
        Vector3 newPos = target.transform.position + pos;
        // Only y is clamped; the camera ignores target x because it pins x to 0.
        newPos.y = Mathf.Clamp(newPos.y, yMin, yMax);
        target.transform.position = newPos;
    }

    public Transform baseGroundCamAnimatorRoot;
    Transform originalRoot;
    public void setZoomAmountToMax()
    {
        zoomAmount = MaxZoom;
        Camera.main.orthographicSize = zoomAmount;
    }
    public void setZoomAmountToMap()
    {
        setZoomAmountToMax();
    }
}
