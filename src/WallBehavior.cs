/*
 * When deactivateWithDelay is called, a wall plays its Bounce trigger if it has an animator and
 * hides itself after deactivateAfterSeconds, which is 1 by default. Before hiding, the wall gets
 * back its starting sprite and its enabled child collider, so it looks and collides as before when
 * activated again.
 */
using UnityEngine;

public enum WallType
{
    none,
    standing,
    moving
}

public class WallBehavior : MonoBehaviour
{
    [SerializeField]
    private Animator wallAnimator;

    private Sprite startSprite;

    [SerializeField]
    private float deactivateAfterSeconds = 1;

    public WallType wallType;

    void Start()
    {
        // Without an animator the sprite that deactivate restores is the wall's own.
        if(wallAnimator)
            startSprite = wallAnimator.gameObject.GetComponent<SpriteRenderer>().sprite;
        else
            startSprite = GetComponentInChildren<SpriteRenderer>().sprite;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
    }

    public void deactivateWithDelay()
    {
        if (wallAnimator != null)
        {
            wallAnimator.SetTrigger("Bounce");
        }

        // Invoke finds deactivate by name, so renaming that method stops walls from hiding without
        // any compile error.
        Invoke("deactivate", deactivateAfterSeconds);
    }

    void deactivate()
    {
        GetComponentInChildren<SpriteRenderer>().sprite = startSprite;
        GetComponentInChildren<BoxCollider2D>().enabled = true;
        gameObject.SetActive(false);
        Debug.Log("deactivate");
    }
}
