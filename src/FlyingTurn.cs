/*
 * Flies an object back to a stored local position at constant speed, optionally enlarged at the
 * start and shrinking back to normal. The two-argument setFlying records the current local
 * position and scale as home, jumps to a world start point and scales up fivefold. Arrival within
 * half a unit snaps the object home and runs the callback. The parameterless overload returns to
 * the position captured in Start.
 */
using UnityEngine;

public class FlyingTurn : MonoBehaviour
{
    [SerializeField]
    private GameObject fx;

    private bool flying = false;
    private bool scaleDown = false;
    public float speed = 300f;
    private Vector3 originalPos;
    private Vector3 originalScale;
    private float scaleDownSpeed = 2.4f;

    private System.Action reachedSpotCallback;

    private void Start()
    {
        // If setFlying ran before Start, the home it recorded is kept rather than overwritten.
        if (!flying)
        {
            originalPos = transform.localPosition;
        }
    }

    private void Update()
    {
        if (flying)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, originalPos, speed * Time.deltaTime);
            if (Vector2.Distance(transform.localPosition, originalPos) < .5f)
            {
                transform.localPosition = originalPos;
                flying = false;
                if (reachedSpotCallback != null)
                {
                    reachedSpotCallback.Invoke();
                }
            }
        }

        if (scaleDown)
        {
            float amount = scaleDownSpeed * Time.deltaTime;
            transform.localScale -= new Vector3(amount, amount, amount);
            // Only x is compared to decide the clamp. A fivefold scale of 1 shrinks back in about
            // 1.67 seconds at 2.4 per second.
            if (transform.localScale.x < originalScale.x)
            {
                transform.localScale = originalScale;
            }
        }      
    }

    public void setFlying()
    {
        flying = true;
        if(fx != null)
        {
            fx.SetActive(true);
        }
    }

    public void setFlying(Vector3 startPos, System.Action callback)
    {
        originalPos = transform.localPosition;
        originalScale = transform.localScale;
        transform.position = startPos;
        transform.localScale *= 5f;
        flying = true;
        scaleDown = true;
        reachedSpotCallback = callback;

        if (fx != null)
        {
            fx.SetActive(true);
        }
    }
}
