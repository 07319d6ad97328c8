/*
 * Tracks collected points and turns them into star progress for a level's HUD and win screen. Each
 * showPoint call counts one more point, spreads the running total across the pointsRequired
 * thresholds in order, and passes the per-star fill fractions to showPoints, which fills the
 * images and animates full stars. fillPoints derives starsEarned from such a fraction array.
 * SpawnGlow and showWinScreenStars read starsEarned, so it must be set before they run. Win-screen
 * stars are revealed one per delayed Invoke, and these calls share the starsShowen counter.
 */
using UnityEngine;
using UnityEngine.UI;

public class PointsHandler : MonoBehaviour
{
    /// <summary>
    /// Static handle set in Awake; each Awake overwrites it, so the last instance to wake is the
    /// one used.
    /// </summary>
    public static PointsHandler instance;

    public Image[] pointDisplays;
    public Image[] starsInWinScreen;
    public GameObject[] pointObjects;
    public GameObject[] targetPositions;
    public Animator[] flyAnimator;
    public AudioSource glowSound;

    int starsEarned;
    int starsShowen;

    int totalPoints;
    int pointsShowen;

    public float[] pointsRequired;

    public FlyingGlow flyingGlowPrefab;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {}


    public void showPoint()
    {
        pointsShowen++;

        float[] progresses = new float[pointsRequired.Length];

        // Worked example: with pointsRequired {3,5,5} and pointsShowen 6, star 0 gets 1 and leaves
        // 3, then star 1 gets 3/5 = 0.6 and the loop breaks, so star 2 stays 0.
        float pointsTemp = pointsShowen;
        for (int i = 0; i < progresses.Length; i++)
        {
            if (pointsTemp >= pointsRequired[i])
            {
                progresses[i] = 1f;
                pointsTemp -= pointsRequired[i];
            }
            else
            {
                progresses[i] = pointsTemp / pointsRequired[i];
                break;
            }
        }

        showPoints(progresses);
        glowSound.Play();
    }

    public void fillPoints(float[] progresses)
    {
        for (int i = 0; i < pointDisplays.Length; i++)
        {
            if (progresses[i] == 1)
            {
                starsEarned = i + 1;
            }
        }
    }

    public void SpawnGlow(Vector3 startPos)
    {
        Vector2 mywave = RectTransformUtility.WorldToScreenPoint(Camera.main, startPos);


        FlyingGlow temp = Instantiate<FlyingGlow>(flyingGlowPrefab, mywave,Quaternion.identity, transform);
        // Aims at the display of the next unfilled star, so starsEarned 1 targets display 1; the
        // clamp to 2 keeps three or more earned stars on display 2.
        int index = Mathf.Min(2, starsEarned);
        temp.Init(pointDisplays[index].transform);
    }

    public void showPoints(float[] progresses)
    {
        for (int i = 0; i < pointDisplays.Length; i++)
        {
            pointDisplays[i].fillAmount = progresses[i];
            if (progresses[i] == 1)
            {
                pointDisplays[i].GetComponent<Animator>().enabled = true;
                pointObjects[i].transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
            }
        }
    }

    public void showWinScreenStars()
    {
        GlobalAppData.instance.setLevelProgress(Application.loadedLevel, starsEarned);
        Invoke("showWinScreenStar", 0.2f + GlobalVariables.instance.winScreenDelay);
        Invoke("showWinScreenStar", 0.5f + GlobalVariables.instance.winScreenDelay);
        Invoke("showWinScreenStar", 0.8f + GlobalVariables.instance.winScreenDelay);
    }

    void showWinScreenStar()
    {
        starsInWinScreen[starsShowen].gameObject.SetActive(starsShowen < starsEarned);
        starsShowen++;
    }

    public void startFlying(int index)
    {
        Debug.Log(index + " / " + targetPositions.Length);
        if (index < targetPositions.Length)
        {
            pointObjects[index].transform.parent = targetPositions[index].transform;
            flyAnimator[index].enabled = true;
        }
    }

    public void hidePoints()
    {
        for (int i = 0; i < pointObjects.Length; i++)
        {
            pointObjects[i].SetActive(false);
        }
    }
}
