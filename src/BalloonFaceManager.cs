/*
 * Picks expression sprites for a balloon. There is a main face chosen by idle, and there are short
 * reactions that fall back to it after a delay through name-based Invoke. Blinking reschedules
 * itself at random intervals. Holding the mouse button shows the skeptic face. Faces is indexed by
 * the faceState value, so its order must follow the enum. idle and laugh reroll when their Stupid
 * or Laught pick equals missingFace.
 */
using UnityEngine;

public class BalloonFaceManager : MonoBehaviour
{
    public SpriteRenderer FaceRenderer;
    public SpriteRenderer BodyRenderer;

    [SerializeField]
    Sprite[] Faces;
    [SerializeField]
    Sprite[] Bodies;

    [SerializeField]
    Vector2 blinkIntervall;
    [SerializeField]
    float blinkDuration;
    [SerializeField]
    float boredAfter;
    [SerializeField]
    int missingFace;

    public enum faceState
    {
        Standart, //0
        Blink, //1
        Careless, //2
        Sassy, //3
        Blowed, //4
        Confused, //5
        Angry, //6
        Weird, //7
        Skeptic, //8
        Sad, //9
        Stupid, //10
        Wonder, //11
        Laught, //12
        Happy // 13
    }

    /// <summary>
    /// currentFaceState is the face shown now; currentMainFaceState is the resting face that
    /// reactions return to.
    /// </summary>
    public faceState currentFaceState;
    public faceState currentMainFaceState;

    #region setFace
    public void setFaceState(faceState newFaceState)
    {
        // This skips redundant assignments; with no FaceRenderer, the state is still recorded.
        if(newFaceState != currentFaceState)
        {
            if(FaceRenderer)
            {
                FaceRenderer.sprite = Faces[(int)newFaceState];
            }
            currentFaceState = newFaceState;
        }
    }
    public void setMainFaceState(faceState newFaceState)
    {
        if (newFaceState != currentMainFaceState)
        {
            // Shows the new main face at once but leaves currentFaceState untouched.
            FaceRenderer.sprite = Faces[(int)newFaceState];
            currentMainFaceState = newFaceState;
        }
    }
    public void showMainFaceState()
    {
        setFaceState(currentMainFaceState);
    }
    #endregion
    public void idle()
    {
        // Integer Random.Range excludes the max, so this gives 0, 1 or 2, and 2 falls to the
        // default branch.
        int state = UnityEngine.Random.Range(0, 3);
        switch (state)
        {
            default:
                setMainFaceState(faceState.Standart);
                break;
            case 0:
                setMainFaceState(faceState.Weird);
                break;
            case 1:
                if(missingFace == (int)faceState.Stupid)
                {
                    // Rerolls by recursion when Stupid is excluded, and stops once 0 or 2 is
                    // drawn.
                    idle();
                    return;
                }
                setMainFaceState(faceState.Stupid);
                break;
        }
    }
    public void friendDied()
    {
        // Unity's overloaded equality makes this true once the component is destroyed, so late
        // calls do nothing.
        if(this == null)
        {
            return;
        }
        int state = UnityEngine.Random.Range(0, 3);
        switch (state)
        {
            default:
                setFaceState(faceState.Sad);
                break;
            case 0:
                setFaceState(faceState.Confused);
                break;
            case 1:
                setFaceState(faceState.Angry);
                break;
        }
        // The reaction lasts 1.5 s, and then the main face returns.
        Invoke("showMainFaceState", 1.5f);
    }
    public void toggleSkeptic(bool on)
    {
        if(on)
        {
            setFaceState(faceState.Skeptic);
        }
        else
        {
            showMainFaceState();
        }
    }
    public void laugh()
    {
        if (this == null)
        {
            return;
        }
        int state = UnityEngine.Random.Range(0, 2);
        switch (state)
        {
            default:
                setFaceState(faceState.Happy);
                break;
            case 0:
                setFaceState(faceState.Sassy);
                break;
            case 1:
                if (missingFace == (int)faceState.Laught)
                {
                    // Rerolls when Laught is excluded; only a draw of 0, which gives Sassy, can
                    // then end it.
                    laugh();
                    return;
                }
                setFaceState(faceState.Laught);
                break;
           
        }
        Invoke("showMainFaceState", 1.5f);
    }
    void blink()
    {
        setFaceState(faceState.Blink);
        Invoke("showMainFaceState", blinkDuration);
        // Schedules the next blink itself, so the one call from Start keeps blinks coming at gaps
        // within blinkIntervall.
        Invoke("blink", UnityEngine.Random.Range(blinkIntervall.x,blinkIntervall.y));
    }

    void Start ()
    {
        idle();
        Invoke("blink", UnityEngine.Random.Range(blinkIntervall.x, blinkIntervall.y));
    }

    void Update ()
    {
        // Any left press anywhere shows Skeptic until release, which brings back the main face.
        if(Input.GetMouseButtonDown(0))
        {
            toggleSkeptic(true);
        }
        if (Input.GetMouseButtonUp(0))
        {
            showMainFaceState();
        }
    }
}
