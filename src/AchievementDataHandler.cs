/*
 * Holds the achievement array and advances each achievement one step at a time. Each progress
 * change re-checks whether the next uncollected step's threshold is met. Collecting pays that
 * step's reward through GlobalAppData and moves on to the next step. stepsCollected indexes
 * progressSteps, dropRewards and achievementGoogleIds in parallel, so those arrays must line up
 * entry for entry. The static instance is only assigned in Start.
 */
using UnityEngine;

public class AchievementDataHandler : MonoBehaviour {

	public AchievementData[] achievements;
    public static AchievementDataHandler instance;

    static System.Action<bool> pt;
	// Use this for initialization
	void Start () {
        instance = this;
	}
	
    public void SetAchievementProgress(int achievementIndex, int value)
    {
        achievements[achievementIndex].progress = value;
        checkAchievementCollectable(achievementIndex);
    }

    public void IncrementAchievementProgress(int achievementIndex, int value)
    {

        achievements[achievementIndex].progress += value;
        checkAchievementCollectable(achievementIndex);
    }

    public void checkAchievementsCollectable()
    {
        for (int a = 0; a < achievements.Length; a++)
        {
            checkAchievementCollectable(a);
        }
    }
    /// <summary>
    /// Once every step is collected, isCollectable is left as it was. Example: progressSteps {10,
    /// 50}, stepsCollected 1, progress 50 makes it collectable and reports step 1's id, and does so
    /// again on each call while the threshold stays met.
    /// </summary>
    public void checkAchievementCollectable(int achievementIndex)
    {
        if(achievements[achievementIndex].stepsCollected < achievements[achievementIndex].progressSteps.Length)
        {
            if (achievements[achievementIndex].progress >= achievements[achievementIndex].progressSteps[achievements[achievementIndex].stepsCollected])
            {
                achievements[achievementIndex].isCollectable = true;

                Debug.Log("achievementData.isCollectable: " + achievementIndex);
                if (!Application.isEditor)
                {
                    // The report is made only outside the editor, and the callback ignores
                    // success.
                    Social.ReportProgress(achievements[achievementIndex].achievementGoogleIds[achievements[achievementIndex].stepsCollected], 100.0f, success =>
                    {
                    });
                }
            }
            else
            {
                achievements[achievementIndex].isCollectable = false;
            }
        }
        
    }

    /// <summary>
    /// The reward and the 1-based step number go out before stepsCollected advances; the re-check
    /// then tests the next threshold, so surplus progress can make it collectable at once.
    /// </summary>
    public void CollectReward(int achievementIndex)
    {
        if(achievements[achievementIndex].isCollectable && achievements[achievementIndex].stepsCollected < achievements[achievementIndex].dropRewards.Length)
        {
            GlobalAppData.instance.GiveAchievementReward(achievements[achievementIndex].dropRewards[achievements[achievementIndex].stepsCollected], achievementIndex, achievements[achievementIndex].stepsCollected + 1);
            achievements[achievementIndex].stepsCollected += 1;
            achievements[achievementIndex].isCollectable = false;
            checkAchievementCollectable(achievementIndex);
        }
        else
        {
            Debug.Log("achievement was not collectable");
        }
        
    }
}
