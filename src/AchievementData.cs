/*
 * Serializable record of one achievement's progress, step thresholds, per-step rewards and ids,
 * and collected-step count.
 */
using UnityEngine;

[System.Serializable]
public class AchievementData {
    public string achievementName;
    public Sprite achievementIcon;
    public int progress;
    public int[] progressSteps;
    public int[] dropRewards;
    public int stepsCollected;
    public string[] achievementGoogleIds;
    public bool isCollectable;
}
