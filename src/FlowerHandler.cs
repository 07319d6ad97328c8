/*
 * A flower the player sits on and pulls back like a slingshot, moving its root opposite the drag
 * direction and pinning the player to this object each frame. While the mouse is held,
 * OnPlayerIsDragging grows a pull value, either a timer or a distance depending on tipDrag, and
 * sets flowerReady. After release, Update eases the root back or runs one of three movement states
 * in a fixed priority. OnReleasedPlayer starts the return and sets its speed. OnPlayerLeft uses up
 * one leaf, and Restart brings the leaves back.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlowerHandler : MonoBehaviour
{
    /// <summary>
    /// Start counts the active entries to get leavesRemaining, and reduceLeaves hides them by index
    /// from the end, so the usable leaves should sit at the low indices.
    /// </summary>
    public GameObject[] leaves;
    [SerializeField]
    private GameObject root;

    public List<Collider2D> wallsAtached;
    public int leavesRemaining;

    public Vector2 activePos;
    /// <summary>
    /// World position minus local offset, which equals the parent's world position when the parent
    /// is unrotated and unscaled.
    /// </summary>
    private Vector2 passivePos;
    /// <summary>
    /// Charge time in tip mode, kept between 0 and maxDragTime by OnPlayerIsDragging and Update.
    /// </summary>
    private float dragTimer = 0;
    /// <summary>
    /// How far the root is pulled back from activePos along lastDirection in distance mode; zeroed
    /// on release.
    /// </summary>
    float flowerDistance;
    float maxDragTime;
    public bool flowerReady;
    private Vector2 lastDirection;

    private bool tipDrag = false;

    float returnSpeed;

    bool moveToOrigin;
    bool moveToPassive;
    bool moveToActive;

    public bool playerIsOnThisFlower;

    private void Start()
    {
        for (int i = 0; i < leaves.Length; i++)
        {
            if (leaves[i].active)
            {
                leavesRemaining++;
            }
        }
        activePos = transform.position;
        passivePos = transform.position - transform.localPosition;

        maxDragTime = GlobalVariables.instance.flowerAnimationTime;
        
    }

    private void Update()
    {
        // The easing branches run only while the button is up; while it is held,
        // OnPlayerIsDragging owns the root position.
        if (tipDrag)
        {
            if (dragTimer > 0f && !Input.GetMouseButton(0))
            {
                dragTimer -= Time.deltaTime;
                if (dragTimer < 0f)
                {
                    dragTimer = 0f;
                }
                // The offset scales the unit direction by the charge fraction, so a full charge
                // puts the root one unit from activePos. For example, with maxDragTime 0.5 and
                // 0.25 left, the offset is 0.5 units.
                root.transform.position = activePos - (dragTimer / maxDragTime * lastDirection.normalized);
                PlayerController.instance.gameObject.transform.position = transform.position;
            }
        }
        else
        {
            if (!Input.GetMouseButton(0))
            {
                // Priority is origin return, then passive, then active. Only when none is pending
                // does the pull decay.
                if (moveToOrigin)
                {
                    returnToOrigin();
                }
                else if (moveToPassive)
                {
                    moveToPassivePosition();
                }
                else if (moveToActive)
                {
                    moveToActivePosition();
                }
                else
                {
                    reduceFlowerDistance();
                }
            }
        }
    }

    /// <summary>
    /// Sets exactly one of the two flags. A pending moveToOrigin still takes precedence in Update,
    /// and returnToOrigin ends by setting moveToPassive anyway.
    /// </summary>
    public void setPositionState(bool setActive)
    {
        moveToActive = setActive;
        moveToPassive = !setActive;
    }

    private void reduceFlowerDistance()
    {
        if (flowerDistance > 0)
        {
            // Removes a fraction flowerSpeedMax·dt of the current distance, giving exponential
            // decay. With speed 5 and dt 0.02 it removes 10% per frame, so 2 becomes 1.8. If that
            // fraction exceeds 1 the value would go negative, which the next line clamps.
            flowerDistance -= GlobalVariables.instance.flowerSpeedMax * Time.deltaTime * flowerDistance;
            flowerDistance = Mathf.Max(flowerDistance, 0f);
            root.transform.position = activePos - (flowerDistance * lastDirection.normalized);
            PlayerController.instance.gameObject.transform.position = transform.position;
        }
    }

    private void returnToOrigin()
    {
        // returnSpeed is fixed by OnReleasedPlayer for the whole trip.
        transform.position = Vector2.MoveTowards(transform.position, activePos, returnSpeed * Time.deltaTime);
        if (Vector2.Distance(transform.position, activePos) < 0.05f)
        {
            moveToOrigin = false;
            moveToPassive = true;

            // The player's marker survives arrival only if flowerReady was set again after
            // release.
            if (!flowerReady)
            {
                playerIsOnThisFlower = false;
            }
        }

        // This is checked after arrival handling, so the frame that clears the flag no longer pins
        // the player.
        if (playerIsOnThisFlower)
        {
            PlayerController.instance.gameObject.transform.position = transform.position;
        }
    }

    private void moveToPassivePosition()
    {
        transform.position = Vector2.MoveTowards(transform.position, passivePos, GlobalVariables.instance.neutralFlowerMoveSpeed * Time.deltaTime);
        if (Vector2.Distance(transform.position, passivePos) < 0.1f)
        {
            moveToPassive = false;
        }
    }

    private void moveToActivePosition()
    {
        transform.position = Vector2.MoveTowards(transform.position, activePos, GlobalVariables.instance.neutralFlowerMoveSpeed * Time.deltaTime);
        if (Vector2.Distance(transform.position, activePos) < 0.1f)
        {
            moveToActive = false;
        }

        if (playerIsOnThisFlower)
        {
            PlayerController.instance.gameObject.transform.position = transform.position;
        }
    }

    private void reduceLeaves()
    {
        // Leaves are switched off from the highest index down. The last use hides the whole root
        // with its leaves, so Restart counts them all again, and parks the flower at passivePos.
        leavesRemaining--;

        if (leavesRemaining <= 0)
        {
            transform.position = passivePos;
            foreach (GameObject leaf in leaves)
            {
                leaf.SetActive(false);
            }

            root.gameObject.SetActive(false);
        }
        else
        {
            // After the decrement, leavesRemaining indexes the last counted leaf. With 3 leaves,
            // the first use hides index 2, the second hides index 1, and the third takes the
            // branch above.
            leaves[leavesRemaining].SetActive(false); 
        }
    }




    /// <summary>
    /// Each call advances the pull by one frame's Time.deltaTime, so it is meant to be called every
    /// frame of a drag. direction selects the pull axis, allowedDirection chooses between growing
    /// and shrinking, and dragDistance is the target pull in distance mode.
    /// </summary>
    public void OnPlayerIsDragging(Vector2 direction, bool allowedDirection, float dragDistance)
    {
        if (tipDrag)
        {
            if (allowedDirection)
            {
                // The call that pushes the timer past the cap does not set flowerReady. The next
                // call clamps the timer and sets it.
                if (dragTimer >= maxDragTime)
                {
                    dragTimer = maxDragTime;
                    flowerReady = true;
                }
                else
                {
                    dragTimer += Time.deltaTime;
                }
            }
            else
            {
                // A disallowed direction drains the charge and drops readiness while any charge
                // remains.
                if (dragTimer <= 0f)
                {
                    dragTimer = 0f;
                }
                else
                {
                    dragTimer -= Time.deltaTime;
                    flowerReady = false;
                }
            }
            lastDirection = direction;
            root.transform.position = activePos - (dragTimer / maxDragTime * direction.normalized);
            PlayerController.instance.gameObject.transform.position = transform.position;
        }
        else
        {
            if (allowedDirection)
            {
                if (flowerDistance < dragDistance)
                {
                    // The step is divided by the square root of the distance, so growth slows as
                    // the pull lengthens. With speed 2 and dt 0.02, a distance of 1 gains 0.04 and
                    // a distance of 4 gains 0.02. At distance 0 the division gives infinity, so
                    // the Min below jumps straight to the smaller of dragDistance and
                    // maxDragDistance.
                    flowerDistance += GlobalVariables.instance.flowerSpeedMax * Time.deltaTime / Mathf.Sqrt(flowerDistance);
                    flowerDistance = Mathf.Min(flowerDistance, dragDistance, GlobalVariables.instance.maxDragDistance);
                }
                else
                {
                    // When the finger's pull is shorter than the current distance, this snaps to
                    // it at once, without the maxDragDistance clamp.
                    flowerDistance = dragDistance;
                }

                // A pull counts as a launch only from minDragDistance upward.
                flowerReady = flowerDistance >= GlobalVariables.instance.minDragDistance;
                lastDirection = direction;
                root.transform.position = activePos - (flowerDistance * direction.normalized);


                PlayerController.instance.gameObject.transform.position = transform.position;
            }
            else
            {
                if (flowerDistance < dragDistance)
                {
                    flowerDistance += GlobalVariables.instance.flowerSpeedMax * Time.deltaTime / Mathf.Sqrt(flowerDistance);
                    flowerDistance = Mathf.Min(flowerDistance, dragDistance, GlobalVariables.instance.maxDragDistance);
                }
                else
                {
                    // In a disallowed direction, a longer pull shrinks linearly at flowerSpeedMax
                    // per second but never below the finger's dragDistance.
                    flowerDistance -= GlobalVariables.instance.flowerSpeedMax * Time.deltaTime;
                    flowerDistance = Mathf.Max(dragDistance, flowerDistance);
                }

                root.transform.position = activePos - (flowerDistance * direction.normalized);
                PlayerController.instance.gameObject.transform.position = transform.position;

                flowerReady = false;
                lastDirection = direction;
            }
        }
    }

    public void OnPlayerEntered()
    {
        
        playerIsOnThisFlower = true;
        Debug.Log("playerIsOnThisFlower");
    }

    public void OnPlayerLeft()
    {
        playerIsOnThisFlower = false;
        // Leaving the flower always uses up one leaf.
        reduceLeaves();
        Debug.Log("player left Flower");
    }

    public float getFlowerDistance()
    {
        return flowerDistance;
    }

    public float getFlowerDistanceY()
    {
        // direction is stored unnormalized, so this scales by its raw y component.
        return flowerDistance * lastDirection.y;
    }

    public void OnReleasedPlayer()
    {
        flowerReady = false;
        dragTimer = 0f;
        // The speed is proportional to the pull fraction: playerSpeed 20, distance 1.5 and max 3
        // give 10 units per second. It must be computed before flowerDistance is zeroed below.
        returnSpeed = GlobalVariables.instance.playerSpeed * flowerDistance / GlobalVariables.instance.maxDragDistance;
        moveToOrigin = true;
        flowerDistance = 0f;
    }

    /// <summary>
    /// Only inactive leaves are reactivated and counted, so leavesRemaining must already equal the
    /// number of active leaves for the count to come out right.
    /// </summary>
    public void Restart()
    {
        root.gameObject.SetActive(true);
        for (int i = 0; i < leaves.Length; i++)
        {
            if (!leaves[i].active)
            {
                leaves[i].SetActive(true);
                leavesRemaining++;
            }
        }
    }
}
