/*
 * Switches a social popup between an achievements view and a leaderboard view, and reports scores
 * through Unity's Social API. Start registers the static instance, opens achievements and requests
 * leaderboard data once. Leaderboard rows are then added by ShowLeaderboardElement, one prefab
 * instance per call. Achievement rows are rebuilt on each enable while the achievements view is
 * active.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialPopupHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject leaderboardDisplay;
    [SerializeField]
    private LeaderboardEntryHandler leaderboardPrefab;
    [SerializeField]
    private GameObject leaderboardRoot;

    [SerializeField]
    private GameObject achievementDisplay;
    [SerializeField]
    private AchievementEntryHandler[] achievementHandlers;

    bool hasShowenLeaderboard = false;
    bool achievementsActive = false;

    [SerializeField]
    private Animator socialButtonHighlighter;

    public static SocialPopupHandler instance;
    void Start()
    {
        instance = this;

        ShowAchievements();

        if (!hasShowenLeaderboard)
        {
            GlobalAppData.instance.GetLeaderboard();
            hasShowenLeaderboard = true;
        }
    }

    private void OnEnable()
    {
        if (achievementsActive)
        {
            updateAchievements();
        }

    }

    public void ShowAchievements()
    {
        leaderboardDisplay.SetActive(false);
        achievementDisplay.SetActive(true);

        updateAchievements();
        achievementsActive = true;
    }

    void updateAchievements()
    {
        for (int i = 0; i < achievementHandlers.Length; i++)
        {
            // Handlers and AchievementDataHandler.instance.achievements share indices, so the data
            // list needs at least as many entries as there are handlers.
            AchievementData data = AchievementDataHandler.instance.achievements[i];
            achievementHandlers[i].Initialise(i, data);
        }
    }

    public void ShowLeaderboard()
    {
        leaderboardDisplay.SetActive(true);
        achievementDisplay.SetActive(false);

        achievementsActive = false;
    }

    public void ShowLeaderboardElement(int pos, string name, int points)
    {
        LeaderboardEntryHandler temp = Instantiate(leaderboardPrefab, leaderboardRoot.transform);
        temp.Initialise(pos, name, points);
    }

    public static void PostScore(int score)
    {
        // Scores are reported only outside the editor, and the callback just logs whether the
        // report succeeded.
        if (!Application.isEditor) {
            Social.ReportScore(score, "LEADERBOARD_ID", (bool success) => {
                Debug.Log("PostScore sucess: " + success);
            });
        }
    }
}
