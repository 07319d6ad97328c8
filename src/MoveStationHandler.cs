/*
 * Wraps a station's animations and bounce collider. playUnstableAnimation turns the collider off,
 * and selfDestruct restores the normal sprite and collider before deactivating the object, so it
 * comes back in its default state if re-enabled.
 */
using UnityEngine;

public class MoveStationHandler : MonoBehaviour
{
    public bool unstable = false;
    public bool restoring = false;

    [SerializeField]
    Animator animator;
    [SerializeField]
    Animator jumpAnimator;

    [SerializeField]
    Sprite normalPot;
    [SerializeField]
    SpriteRenderer potRenderer;

    CircleCollider2D bounceCollider;

    void Start()
    {
        // Fetched in Start. playUnstableAnimation checks it for null, but selfDestruct uses it
        // directly.
        bounceCollider = GetComponent<CircleCollider2D>();
    }
    void Update()
    {
    }

    /// <summary>
    /// The animator is optional; without it the trigger is skipped.
    /// </summary>
    public void TriggerAnimation(string animationName)
    {
        if(animator != null)
        {
            animator.SetTrigger(animationName);
        }
    }

    /// <summary>
    /// Clears the restoring flag and puts back the normal pot sprite.
    /// </summary>
    public void deactivateRestoring()
    {
        restoring = false;
        potRenderer.sprite = normalPot;
    }

    public void selfDestruct()
    {
        potRenderer.sprite = normalPot;
        bounceCollider.enabled = true;
        gameObject.SetActive(false);
    }

    #region unstableJumpAnimation
    /// <summary>
    /// With the collider disabled, the station no longer registers bounce contacts until
    /// selfDestruct re-enables it.
    /// </summary>
    public void playUnstableAnimation()
    {
        jumpAnimator.SetTrigger("unstable");

        if (bounceCollider != null)
        {
            bounceCollider.enabled = false;
        }
    }

    public void playJumpAnimation()
    {
        jumpAnimator.SetTrigger("Jump");
    }

    public void stopJumpAnimation()
    {
        jumpAnimator.SetTrigger("Idle");
    }

    #endregion
}
