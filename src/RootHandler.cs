/*
 * Drives a looping root obstacle through four states: rising, up, lowering and down. The
 * animator's direction parameter plays the animation forward or backward, or holds it. Animation
 * events call AnimationFinished and AnimationBeginning to end the moving states, and timed Invokes
 * end the resting states. The collider is turned on when the root reaches filledUp and off when
 * lowering begins.
 */
using UnityEngine;

public class RootHandler : MonoBehaviour
{

    public float startDelay;
    float switchStateTime;

    public Animator animator;
    public BoxCollider2D boxCollider;


    RootState rootState = RootState.filledDown;
    enum RootState
    {
        fillingUp,
        filledUp,
        fillingDown,
        filledDown
    }

    // Use this for initialization
    void Start()
    {
        animator.SetFloat("direction", 0f);
        // The first rise starts after startDelay; each later resting phase lasts rootStateTime.
        Invoke("switchState", startDelay);
        switchStateTime = GlobalVariables.instance.rootStateTime;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void AnimationFinished()
    {
        // Calls in any other state are ignored, so a stray event cannot cut a resting phase short.
        if (rootState == RootState.fillingUp)
        {
            switchState();
        }
    }

    public void AnimationBeginning()
    {
        if (rootState == RootState.fillingDown){
            switchState();
        }
    }

    public void switchState()
    {
        switch (rootState)
        {
            case RootState.filledDown:
                rootState = RootState.fillingUp;
                animator.SetFloat("direction", 1f);
                break;

            case RootState.fillingUp:
                rootState = RootState.filledUp;
                animator.SetFloat("direction", 0f);
                Invoke("switchState",switchStateTime);
                boxCollider.enabled = true;
                break;

            case RootState.filledUp:
                rootState = RootState.fillingDown;
                animator.SetFloat("direction", -1f);
                boxCollider.enabled = false;
                break;

            case RootState.fillingDown:
                rootState = RootState.filledDown;
                animator.SetFloat("direction", 0f);
                Invoke("switchState", switchStateTime);
                break;

            default:
                break;
        }
    }
}
