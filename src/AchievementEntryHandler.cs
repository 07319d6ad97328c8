/*
 * Drives one row of the achievement list. Initialise stores the AchievementData reference and
 * paints each reward button as claimed, current or future. It then sets the progress bar toward
 * the next threshold. Collecting spawns flying drops, pays the reward through GlobalAppData and
 * repaints by calling Initialise again on the same object, so the repaint shows whatever that
 * object holds by then.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementEntryHandler : MonoBehaviour
{
    [SerializeField]
    Slider progressbarSlider;
    [SerializeField]
    Text progressTF;
    [SerializeField]
    Button[] rewardButtons;
    [SerializeField]
    Animator[] rewardButtonAnimators;
    [SerializeField]
    Text[] rewardAmountTFs;
    [SerializeField]
    Image achievementIcon;
    [SerializeField]
    Image achievementStepDisplay;
    [SerializeField]
    CollectableItemHandler collectableItemPrefab;
    [SerializeField]
    Transform flyingDropsTarget;

    int achievementIndexPos;
    AchievementData currentAchievementData;


    public void Initialise(int achievementIndex, AchievementData achievementData)
    {
        currentAchievementData = achievementData;
        achievementIndexPos = achievementIndex;
        achievementIcon.sprite = achievementData.achievementIcon;

        // The loop is bounded by rewardButtonAnimators, so rewardButtons, rewardAmountTFs and
        // dropRewards need at least as many entries.
        for(int a = 0; a < rewardButtonAnimators.Length; a++)
        {
            rewardAmountTFs[a].text = "+"+ achievementData.dropRewards[a]; 


            // Steps below stepsCollected have already been claimed.
            if (a < achievementData.stepsCollected)
            {
                //button looks gray and "used"
                rewardButtons[a].interactable = false;
                rewardAmountTFs[a].color = GlobalVariables.instance.notClickableTextColor;
                rewardButtonAnimators[a].SetTrigger("used");
            }
            else if(a == achievementData.stepsCollected)
            {
                //is available, but not collectable yet
                rewardButtons[a].interactable = achievementData.isCollectable;
                rewardAmountTFs[a].color = achievementData.isCollectable? GlobalVariables.instance.clickableTextColor : GlobalVariables.instance.notClickableTextColor;
                //button looks green to collect
                if (achievementData.isCollectable)
                {
                    rewardButtonAnimators[a].SetTrigger("active");
                }
                else
                {
                    rewardButtonAnimators[a].SetTrigger("progress");
                }
            }
            else
            {
                // Future steps get grey text; their buttons and animators keep whatever state they
                // had.
                rewardAmountTFs[a].color = GlobalVariables.instance.notClickableTextColor;
            }
        }

        // Refreshes isCollectable through the shared handler; the button states above were painted
        // from the value held before this call.
        AchievementDataHandler.instance.checkAchievementCollectable(achievementIndex);

        // Example: progressSteps {10, 50}, stepsCollected 1, progress 30 gives bar max 50, value
        // 30 and the text "30/50".
        if (achievementData.stepsCollected < achievementData.progressSteps.Length)
        {
            int nextstep = achievementData.progressSteps[achievementData.stepsCollected];
            progressbarSlider.maxValue = nextstep;
            progressbarSlider.value = achievementData.progress;
            progressTF.text = achievementData.progress + "/" + nextstep;
        }
        else //when achievement is done
        {
            // With every step claimed, the raw progress is shown and the bar is full.
            progressTF.text = achievementData.progress.ToString();
            progressbarSlider.maxValue = 1;
            progressbarSlider.value = 1;
        }

    }

    /// <summary>
    /// Drops spawn first, while stepsCollected still points at the step being claimed, because both
    /// the amount and the spawn button are read from it.
    /// </summary>
    public void CollectReward()
    {
        //spawning Dewdrops flying to DewdropDisplay
        spawnDrops(currentAchievementData.dropRewards[currentAchievementData.stepsCollected]);
        //giving Reward and setting collectable to false
        GlobalAppData.instance.CollectAchievementReward(achievementIndexPos);
        //Initialising again, showing collected states.
        Initialise(achievementIndexPos, currentAchievementData);
    }
    /// <summary>
    /// Spawns one item per reward unit at the current step's button, parented to flyingDropsTarget;
    /// an amount of 0 spawns nothing.
    /// </summary>
    private void spawnDrops(int amount)
    {
        for (int a = 0; a < amount; a++)
        {
            CollectableItemHandler newCrystal = Instantiate(collectableItemPrefab, rewardButtons[currentAchievementData.stepsCollected].transform.position, Quaternion.identity, flyingDropsTarget) as CollectableItemHandler;
            newCrystal.Setup(2, flyingDropsTarget, false, false);
        }
    }
}
