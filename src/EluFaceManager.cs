/*
 * Drives a character's face sprite and which pose object is shown. The face has two layers: a main
 * face chosen by idle or boredom, and a current face that blinks or reactions override for a
 * while. showMainFaceState restores the main face. Start begins a self-repeating blink timer and a
 * boredom timer, and any left click restarts the boredom timer. setPose enables one pose group
 * after hiding the others.
 */
using UnityEngine;

public class EluFaceManager : MonoBehaviour {

    public enum faceState { Standart, Blink, Blame, Irritated, Sick, Dead, Tierd, Laught, Sad, Crazy, Kiss, Angry, Weird, Wonder, Skeptic, Bored, Sassy };
    public enum bodyStates { Idle, Win, Fly, OutOfLifes, PrepareRainbow, Fall, Bounce, Grow, Aim, Sad};

    [SerializeField] SpriteRenderer EluFaceRenderer;
    [SerializeField] SpriteRenderer EluBodyRenderer;
    [SerializeField] SpriteRenderer FlyingEluRenderer;
    [SerializeField] Sprite[] EluFaces;
    [SerializeField] Sprite[] EluBodies;
    [SerializeField] Animator poseAnimator;
    [SerializeField] Animator flightAnimator;

    [SerializeField] GameObject FlyingElu;
    [SerializeField] GameObject EluPose;
    [SerializeField] GameObject EluAim;
    [SerializeField] GameObject OutOfHealthElu;
    [SerializeField] GameObject WaitForRBElu;
    [SerializeField] GameObject WinnerElu;
    [SerializeField] GameObject SadElu;

    [SerializeField] Vector2 blinkIntervall;
    [SerializeField] float blinkDuration;
    [SerializeField] float boredAfter;

    public bodyStates currentBodyState = bodyStates.Idle;
    public faceState currentFaceState = faceState.Standart;
    public faceState currentMainFaceState = faceState.Standart;

    public void setFaceState(faceState newFaceState) {
        if (newFaceState != currentFaceState) {
            // The enum value indexes EluFaces, so the sprite array must follow the faceState
            // order; setting the face already shown does nothing.
            EluFaceRenderer.sprite = EluFaces[(int)newFaceState];
            currentFaceState = newFaceState;
        }
    }

    /// <summary>
    /// This shows the face at once, so currentFaceState follows the shown sprite.
    /// </summary>
    public void setMainFaceState(faceState newFaceState) {
        // Compares only against the main face: if the main face is already newFaceState, a
        // temporary face stays on screen.
        if (newFaceState != currentMainFaceState) {
            EluFaceRenderer.sprite = EluFaces[(int)newFaceState];
            currentMainFaceState = newFaceState;
            currentFaceState = newFaceState;
        }
    }

    public void showMainFaceState() {
        setFaceState(currentMainFaceState);
    }

    public void idle() {
        // Random.Range(0, 2) returns 0 or 1, a 50/50 choice between Standart and Skeptic.
        if(Random.Range(0,2) == 0) {
            setMainFaceState(faceState.Standart);
        } else {
            setMainFaceState(faceState.Skeptic);
        }
    }

    void blink() {
        setFaceState(faceState.Blink);
        // Restores the main face after blinkDuration and reschedules itself at a random interval
        // between blinkIntervall.x and blinkIntervall.y, so each blink schedules the next.
        Invoke("showMainFaceState", blinkDuration);
        Invoke("blink", Random.Range(blinkIntervall.x, blinkIntervall.y));
    }

    void getBored() {
        setMainFaceState(faceState.Bored);
    }

	// Use this for initialization
	void Start () {
        idle();
        Invoke("blink", Random.Range(blinkIntervall.x, blinkIntervall.y));
        Invoke("getBored", boredAfter);
    }

    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            wakeUp();
        }
    }

    public void wakeUp() {
        // Cancelling first keeps just one boredom timer pending, so the Bored face comes
        // boredAfter seconds after the last wake-up.
        CancelInvoke("getBored");
        idle();
        Invoke("getBored", boredAfter);
    }

    public void noBalloonHit() {
        // Random.Range(0, 4) yields 0 to 3, each picking a temporary face that the next blink
        // replaces with the main face.
        switch(Random.Range(0, 4)) {
            case 0:
                setFaceState(faceState.Sad);
                break;
            case 1:
                setFaceState(faceState.Angry);
                break;
            case 2:
                setFaceState(faceState.Wonder);
                break;
            case 3:
                setFaceState(faceState.Sassy);
                break;
            default:
                setMainFaceState(faceState.Standart);
                break;
        }
    }

    public void outOfHealth() {
        // Sick or Tierd, half the time each; also temporary until the next blink.
        switch (Random.Range(0, 2)) {
            case 0:
                setFaceState(faceState.Sick);
                break;
            case 1:
                setFaceState(faceState.Tierd);
                break;
        }
    }

    public void setPose(bodyStates setTo) {
        // Repeated calls with the current pose return here, so flight triggers such as Bounce are
        // not fired again.
        if (setTo == currentBodyState) {
            //Already in this pose
            return;
        }

        currentBodyState = setTo;
        // Every group is reset first, with the standing pose on; each case below then swaps in its
        // own group. Grow keeps the standing pose unchanged, and Idle also resets the body sprite
        // to EluBodies[0].
        EluPose.SetActive(true);
        EluAim.SetActive(false);
        FlyingElu.SetActive(false);
        OutOfHealthElu.SetActive(false);
        WaitForRBElu.SetActive(false);
        WinnerElu.SetActive(false);
        SadElu.SetActive(false);

        Debug.Log("setPose: " + setTo);
        switch (setTo) {
            case bodyStates.Aim:
                 EluPose.SetActive(false);
                 EluAim.SetActive(true); 
                break;
            case bodyStates.Bounce:
                 FlyingElu.SetActive(true);
                 EluPose.SetActive(false);
                 flightAnimator.SetTrigger("Bounce"); 
                break;
            case bodyStates.Fall:
                 FlyingElu.SetActive(true);
                 EluPose.SetActive(false);
                 flightAnimator.SetTrigger("Fall");
                break;
            case bodyStates.Fly:
                 FlyingElu.SetActive(true);
                 EluPose.SetActive(false);
                break;
            case bodyStates.Grow: 
                break;
            case bodyStates.Idle:
                EluBodyRenderer.sprite = EluBodies[0];
                break;
            case bodyStates.OutOfLifes:
                OutOfHealthElu.SetActive(true);
                EluPose.SetActive(false);
                break;
            case bodyStates.PrepareRainbow:
                 WaitForRBElu.SetActive(true);
                 EluPose.SetActive(false); 
                break;
            case bodyStates.Win:
                WinnerElu.SetActive(true);
                EluPose.SetActive(false);
                break;
            case bodyStates.Sad:
                 SadElu.SetActive(true);
                 EluPose.SetActive(false);
                break;
        }
    }

    public void hideAll() {
        // currentBodyState is left as is, so a later setPose with that same state returns early
        // and everything stays hidden.
        EluPose.SetActive(false);
        EluAim.SetActive(false);
        FlyingElu.SetActive(false);
        OutOfHealthElu.SetActive(false);
        WaitForRBElu.SetActive(false);
        WinnerElu.SetActive(false);
        SadElu.SetActive(false);
    }

    void backToFlyPose() {
    }

    public void flipFlyingElu(bool setFlip) {
        // Mirrors only the flying sprite horizontally.
        FlyingEluRenderer.flipX = setFlip;
    }
}
