/*
 * Tracks a balloon's remaining lives and swaps its animator and face sprite to the set for that
 * count; a wall piece can also be converted into a balloon.
 */
using UnityEngine;

public class BalloonBehavior : MonoBehaviour
{
    [SerializeField]
    Sprite[] spritesFacesPerLife;
    [SerializeField]
    RuntimeAnimatorController[] animatorPerLife;
    [SerializeField]
    Animator balloonAnimator;
    [SerializeField]
    SpriteRenderer balloonFaceRenderer;
    [SerializeField]
    BoxCollider2D wallCollider;
    [SerializeField]
    CircleCollider2D ballonCollider;
    public int lifes = 1;

    public void reduceLife()
    {
        lifes--;
        if(lifes > 0)
        {
            // Both arrays are indexed by lifes - 1: with 3 lives left after the hit, entry 2 is
            // used; nothing is swapped at 0.
            if (animatorPerLife.Length > lifes - 1)
            {
                balloonAnimator.runtimeAnimatorController = animatorPerLife[lifes - 1];
                balloonFaceRenderer.sprite = spritesFacesPerLife[lifes - 1];
            }
            else
            {
                Debug.LogError("missing Balloon Sprite for lifes: " + lifes);
            }


        }
    }

    public void turnWallIntoBalloon()
    {
        wallCollider.enabled = false;
        // The name passed to Invoke must match turnOnBallon; the balloon collider turns on 0.1 s
        // after the wall collider goes off.
        Invoke("turnOnBallon", .1f);
        reduceLife();
        // The layer and tag change on the first child only.
        transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Balloons");
        transform.GetChild(0).gameObject.tag = "Balloon";
    }
    void turnOnBallon()
    {
        ballonCollider.enabled = true;
    }
    void Start ()
    {

    }
	void Update ()
    {

    }
}
