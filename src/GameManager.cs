/*
 * Runs one level: it counts balloons and compares them with those collected, and turns points into
 * per-star fill fractions for PointsHandler. It flies collected items to a target, awarding a
 * point on arrival. It also tracks moves and lives, and shows the win or loss screen. Awake
 * publishes the singleton before other components' Start calls use it. Start reads settings from
 * GlobalVariables and GlobalAppData and reports to InGameUIHandler and PointsHandler.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    int maxBalloonCount;
    int currentBalloonCount;

    /// <summary>
    /// Points needed for each star segment in order; each segment starts filling only after the
    /// previous ones are full.
    /// </summary>
    public float[] pointsRequired;
    int totalPoints;

    public Transform floatingElementsTargetPos;
    /// <summary>
    /// These three lists are parallel, so index i in each describes the same element, and they must
    /// be added to and removed from together.
    /// </summary>
    private List<GameObject> floatingElements;
    private List<Vector2> targetPositions;
    private List<float> floatingElementSpeeds;
    Vector2 floatingElementRandomTargetOffset = new Vector2(10f, 2f);
    float floatingSpeedMax = .5f;
    float floatingSpeedAcceleration = .5f;

    private bool resultScreenShowen;
    private int objectiveFlyingToResultScreenCounter;

    public int remainingMoves = 3;
    int healthbarPartsAmount;

    public bool lost = false;

    public int dbsKilled = 0;

    public bool hasAtleastOneStar = false;

    public int remainingBalloons()
    {
        return maxBalloonCount - currentBalloonCount;
    }

    

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        healthbarPartsAmount = GlobalVariables.instance.startHealthbarElementCount + GlobalAppData.instance.healthbarUpgradesBought;
        remainingMoves = healthbarPartsAmount;
        remainingMovesChanged();
        // Counted once, so balloons spawned later are not part of the objective.
        maxBalloonCount = GameObject.FindGameObjectsWithTag("Balloon").Length;
        InGameUIHandler.instance.setObjective(0, maxBalloonCount);
        
        floatingElements = new List<GameObject>();
        targetPositions = new List<Vector2>();
        floatingElementSpeeds = new List<float>();
        GlobalSounds.instance.startGameMusik();
        GlobalAppData.instance.TrackLevelStarted();

        PointsHandler.instance.pointsRequired = pointsRequired;
    }

    private void Update()
    {
        moveFloatingElements();
    }

    #region Public Functions
    public void refillLifes()
    {
        remainingMoves = healthbarPartsAmount;
        InGameUIHandler.instance.refillLifes(healthbarPartsAmount);
        remainingMovesChanged();
    }

    /// <summary>
    /// The box flag is always reset, but when logged in and playerDied is false nothing else
    /// happens.
    /// </summary>
    public void reduceLifeAndRestart(bool playerDied)
    {
        GlobalAppData.instance.boxCollected = false;
        if (!GlobalAppData.instance.loggedIn)
        {
            Debug.Log("Wont deduct life because player is not logged in");
            restart();
        }  
        else if (playerDied)
        {
            InGameUIHandler.instance.refreshLifeDisplay();
            Handheld.Vibrate();
            // A death with zero lives left ends the level as a loss instead of restarting.
            if (GlobalAppData.instance.currentLifes == 0)
            {
                showResultScreen(false);
            }
            else
            {
                restart();
            }
        }
    }

    public void giveLifeBack()
    {
        GlobalAppData.instance.lifeGained();
    }

    public void restart()
    {
        InGameUIHandler.instance.restart(false);
    }

    public void goalReached()
    {
        showResultScreen(true);
    }

    public void ballonCollected(int combo)
    {
        //add to currentBalloonCount
        currentBalloonCount++;

        InGameUIHandler.instance.setObjective(currentBalloonCount, maxBalloonCount);

        addPoints(1);
    }

    public void moveFloatingElements()
    {
        if (floatingElements.Count > 0)
        {
            // The loop runs backwards so RemoveAt does not shift elements not yet visited.
            for (int i = floatingElements.Count - 1; i >= 0; i--)
            {
                // The stored target goes through ScreenToWorldPoint every frame, so the world
                // target follows the camera.
                Vector2 targetPosition = Camera.main.ScreenToWorldPoint(targetPositions[i]);

                // The speed is a distance per frame, with no deltaTime. It starts at 0 and rises
                // by 0.5 per second up to 0.5 per frame, so an element barely moves in its first
                // frames.
                floatingElements[i].transform.position = Vector2.MoveTowards(floatingElements[i].transform.position, targetPosition, floatingElementSpeeds[i]);

                if (floatingElementSpeeds[i] < floatingSpeedMax)
                {
                    floatingElementSpeeds[i] += floatingSpeedAcceleration * Time.deltaTime;
                    floatingElementSpeeds[i] = Mathf.Min(floatingElementSpeeds[i], floatingSpeedMax);
                }

                if (Vector2.Distance(floatingElements[i].transform.position, targetPosition) < .1f)
                {
                    floatingElementSpeeds.RemoveAt(i);
                    targetPositions.RemoveAt(i);
                    // The element is used for the glow and destroyed before its list entry is
                    // removed, since the index still refers to it.
                    PointsHandler.instance.SpawnGlow(floatingElements[i].transform.position);
                    Destroy(floatingElements[i]);
                    floatingElements.RemoveAt(i);
                    addPoints(1);
                }
            }
        }
    }

    public void addToFloatingElements(GameObject element)
    {
        floatingElements.Add(element);
        Vector2 targetPos = floatingElementsTargetPos.position;
        targetPos += new Vector2(
            UnityEngine.Random.Range(-floatingElementRandomTargetOffset.x, floatingElementRandomTargetOffset.x), 
            UnityEngine.Random.Range(-floatingElementRandomTargetOffset.y, floatingElementRandomTargetOffset.y));
        targetPositions.Add(targetPos);
        floatingElementSpeeds.Add(0f);
    }

    /// <summary>
    /// The running total fills segments in order. With pointsRequired {10, 20, 30} and 25 points,
    /// the fills are 1, 0.75 and 0: the first takes 10, the second gets 15/20, and the third keeps
    /// its default 0.
    /// </summary>
    public void addPoints(int amount)
    {
        totalPoints += amount;

        float[] values = new float[pointsRequired.Length];

        float valueToDistribute = totalPoints;
        for (int i = 0; i < values.Length; i++)
        {
            if (valueToDistribute >= pointsRequired[i])
            {
                values[i] = 1f;
                valueToDistribute -= pointsRequired[i];
            }
            else
            {
                values[i] = valueToDistribute / pointsRequired[i];
                break;
            }
        }
     
        // Once the first segment is full the flag stays set for the rest of the level.
        if(!hasAtleastOneStar && values[0] == 1)
        {
            hasAtleastOneStar = true;
        }

        PointsHandler.instance.fillPoints(values);
    }

    #endregion

    #region Game Control

    private void showResultScreen(bool victory)
    {
        Debug.Log("showResultScreen");
        destroyObjectsWithTag("Spikey");
        InGameUIHandler.instance.showEndScreen(victory);
        if (victory)
        {
            // The end screen is already shown. Statistics are sent only for a win while the
            // PlayFab client is logged in.
            if (!PlayFab.PlayFabClientAPI.IsClientLoggedIn())
            {
                Debug.Log("Is not Logged In");
                return;
            }

            // Sends one combined update when both counts are positive, otherwise only the nonzero
            // one.
            if (currentBalloonCount > 0 && dbsKilled > 0)
            {
                GlobalAppData.instance.IncreaseBothBalloonsKilled(currentBalloonCount, dbsKilled);
            }
            else if(currentBalloonCount > 0)
            {
                GlobalAppData.instance.IncreaseTotalBalloonsKilled(currentBalloonCount);
            }
            else if(dbsKilled > 0)
            {
                GlobalAppData.instance.IncreaseDBSKilled(dbsKilled);
            }
        }
        else
        {
            destroyObjectsWithTag("Collectable");
            PointsHandler.instance.hidePoints();
            // The camera is moved to fixed coordinates while keeping its depth.
            Camera.main.transform.position = new Vector3(-222, 222, Camera.main.transform.position.z);
            lost = true;
        }
    }

    private void destroyObjectsWithTag(string tag)
    {
        GameObject[] objects = GameObject.FindGameObjectsWithTag(tag);
        for (int i = 0; i < objects.Length; i++)
        {
            Destroy(objects[i]);
        }
    }

    private void letObjectivesFlyToResultScreen()
    {
        PointsHandler.instance.startFlying(objectiveFlyingToResultScreenCounter);

        objectiveFlyingToResultScreenCounter++;
    }

    public void moveWasDone()
    {
        // Moves never go below zero, and the UI receives the new remaining count.
        if (remainingMoves > 0)
        {
            remainingMoves -= 1;
            InGameUIHandler.instance.removeMove(remainingMoves);
            remainingMovesChanged();
        }
    }

    public void remainingMovesChanged()
    {
        InGameUIHandler.instance.setMoves(remainingMoves);
    }
    #endregion
}
