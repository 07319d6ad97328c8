/*
 * Runs the level-menu tutorial by showing finger and overlay prompts. The prompts step through
 * levels one to three, the turns upgrade, the first gate and then the lives upgrade. Initialise
 * reads GlobalAppData to pick the steps that apply. The public methods then move the tutorial
 * forward, and three private flags make each method act only during its own step. overlayActive
 * goes up when a prompt is shown. Initialise shows nothing once totalStars exceeds 13.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialMenuHandler : MonoBehaviour
{
    /// <summary>
    /// Scene objects assigned in the inspector, mostly a finger and overlay pair per step. Any left
    /// unassigned makes the SetActive or GetComponent call on it throw.
    /// </summary>
    [SerializeField]
    private GameObject SelectLevelOneFinger;
    [SerializeField]
    private GameObject SelectLevelOneOverlays;
    [SerializeField]
    private GameObject SelectLevelTwoFinger;
    [SerializeField]
    private GameObject SelectLevelTwoOverlays;
    [SerializeField]
    private GameObject SelectLevelThreeFinger;
    [SerializeField]
    private GameObject SelectLevelThreeOverlays;
    [SerializeField]
    private GameObject UpgradeTurnsFinger;
    [SerializeField]
    private GameObject PayTurnsWithDropsButton;
    [SerializeField]
    private GameObject UpgradeTurnsOverlay;
    [SerializeField]
    private GameObject closeUpgradeTurn;
    [SerializeField]
    private GameObject ShopButton;
    [SerializeField]
    private GameObject UpgradeLifesFinger;
    [SerializeField]
    private GameObject UpgradeLifesOverlay;
    [SerializeField]
    private GameObject closeUpgradeLifes;
    [SerializeField]
    private GameObject upgradeLPWithDropsButton;
    [SerializeField]
    private GameObject upgradeLPWithCoinsButton;
    [SerializeField]
    private GameObject UpgradeTurnsDisplay;
    [SerializeField]
    private GameObject UpgradeLifesDisplay;
    [SerializeField]
    private Animator UpgradeTurnsAnimator;
    [SerializeField]
    private Animator UpgradeLifesAnimator;
    [SerializeField]
    private GameObject UpgradeLifesIndicator;
    [SerializeField]
    private GameObject UpgradeTurnsIndicator;
    [SerializeField]
    private GameObject Clouds;

    /// <summary>
    /// Step flags for the turns upgrade, the lives upgrade and the first gate. The click and
    /// highlight methods check them, so calls made outside their step do nothing.
    /// </summary>
    bool upgradingTurns = false;
    bool upgradingLifes = false;
    bool openingHolydoor = false;
    /// <summary>
    /// Set in Awake so other scripts can reach the handler from their Start; if several exist, the
    /// last one to wake overwrites it.
    /// </summary>
    public static TutorialMenuHandler instance;
    /// <summary>
    /// True while a prompt is up. Every show step sets it, and RemoveFirstGateHighlight clears it.
    /// </summary>
    public bool overlayActive;

    void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // While data is still loading, Initialise is not run here; MenuHeaderHandler's
        // finishBaseGroundAnim calls it when the loading ends.
        if (!GlobalAppData.instance.loading)
            Initialise();
        
    }

    /// <summary>
    /// Several blocks below can match at once, and each one turns on its own prompt. levelProgress
    /// is read by level number, 1 to 5 here, and every test compares an entry with 0.
    /// </summary>
    public void Initialise()
    {
        // With 14 or more stars nothing below runs, not even hiding the shop button; with 13 stars
        // it still runs.
        if (GlobalAppData.instance.totalStars > 13)
            return;

        // Level one has no progress yet, so point at its pod, but not while data is still loading.
        if (GlobalAppData.instance.levelProgress[1] == 0 && !GlobalAppData.instance.loading)
        {
            HighlightFirstPod();
        }
        // Level one has progress but level two has none, so point at level two.
        if (GlobalAppData.instance.levelProgress[1] > 0 && GlobalAppData.instance.levelProgress[2] == 0)
        {
            SelectLevelTwoFinger.SetActive(true);
            SelectLevelTwoOverlays.SetActive(true);
            overlayActive = true;
        }
        // Level two has progress, level three has none and the box is not collected, so point at
        // level three.
        if (GlobalAppData.instance.levelProgress[2] > 0 && GlobalAppData.instance.levelProgress[3] == 0 && !GlobalAppData.instance.boxCollected)
        {
            SelectLevelThreeFinger.SetActive(true);
            SelectLevelThreeOverlays.SetActive(true);
            overlayActive = true;
        }
        // The same progress with no health-bar upgrade bought starts the turns step. The flag is
        // set even when the box is collected, so OnBoxOpened can show the prompt later.
        if (GlobalAppData.instance.healthbarUpgradesBought == 0 && GlobalAppData.instance.levelProgress[2] > 0 && GlobalAppData.instance.levelProgress[3] == 0)
        {
            upgradingTurns = true;

            if(!GlobalAppData.instance.boxCollected)
            {
                // Hiding the close and pay-with-drops buttons leaves the upgrade as the way
                // forward; UpgradeTurnsClicked shows the close button again.
                closeUpgradeTurn.SetActive(false);
                UpgradeTurnsFinger.SetActive(true); 
                UpgradeTurnsOverlay.SetActive(true);
                PayTurnsWithDropsButton.SetActive(false);

                overlayActive = true;
            }
        }
        // Level four or five has progress and no level unlock has been bought, so highlight the
        // first gate. That call may poll until the door exists.
        if ((GlobalAppData.instance.levelProgress[4] > 0 || GlobalAppData.instance.levelProgress[5] > 0) && GlobalAppData.instance.levelUnlockBought == 0)
        {
            Debug.Log("Highlight first gate");
            HighlightFirstGate();
        } else
        {
            Debug.Log("dont Highlight first gate");
        }
        
        // Hidden on every run that passes the star check.
        ShopButton.SetActive(false);
    }

    /// <summary>
    /// Checks level one again so that a call from outside Initialise cannot show the prompt once
    /// level one has progress. Unlike Initialise, it does not check loading.
    /// </summary>
    public void HighlightFirstPod()
    {
        if (GlobalAppData.instance.levelProgress[1] == 0)
        {
            SelectLevelOneFinger.SetActive(true);
            SelectLevelOneOverlays.SetActive(true);
            overlayActive = true;
        }
    }

    public void HighlightFirstGate()
    {
        // The door may not exist yet, so retry every 0.01 s until it does. Invoke finds the method
        // by name, so renaming it breaks the retry without any compile error.
        if(LevelMenu.instance.currentHolyDoor == null)
        {
            Invoke("HighlightFirstGate", 0.01f);
            return;
        }
        // Marks the gate step so that RemoveFirstGateHighlight acts only once per highlight.
        openingHolydoor = true;
        LevelMenu.instance.currentHolyDoor.holyDoorFinger.SetActive(true);
        // The level-one overlay is reused here as the dimmer. Moving the overlay last and then the
        // door last draws the door above the overlay; swapping the two calls would bury the door
        // beneath it.
        SelectLevelOneOverlays.SetActive(true);
        SelectLevelOneOverlays.transform.SetAsLastSibling();
        LevelMenu.instance.currentHolyDoor.transform.SetAsLastSibling();
        LevelMenu.instance.FocusHolyDoor();
        overlayActive = true;

        // Both upgrade buttons are locked and the lives step is paused during the gate step;
        // RemoveFirstGateHighlight restores both.
        UpgradeTurnsDisplay.GetComponent<Button>().interactable = false;
        UpgradeTurnsIndicator.SetActive(false);
        UpgradeLifesDisplay.GetComponent<Button>().interactable = false;
        UpgradeLifesIndicator.SetActive(false);
        upgradingLifes = false;
        UpgradeLifesAnimator.SetBool("blinking", false);

    }

    public void RemoveFirstGateHighlight()
    {
        // Acts only after HighlightFirstGate, so a repeated call cannot add a second level pack.
        if (openingHolydoor)
        {
            LevelMenu.instance.currentHolyDoor.holyDoorFinger.SetActive(false);
            upgradeLPWithDropsButton.SetActive(false);
            upgradeLPWithCoinsButton.SetActive(false);
            // Unlocks the pack both in the level menu and in GlobalAppData.
            LevelMenu.instance.LevelPackUnlocked();
            GlobalAppData.instance.addLevelPack();

            SelectLevelOneOverlays.SetActive(false);
            openingHolydoor = false;
            overlayActive = false;

            // Hands over to the lives step: both upgrade buttons come back, and the lives button
            // blinks until UpgradeLifesClicked is called.
            UpgradeTurnsDisplay.GetComponent<Button>().interactable = true;
            UpgradeTurnsIndicator.SetActive(true);
            UpgradeLifesDisplay.GetComponent<Button>().interactable = true;
            UpgradeLifesIndicator.SetActive(true);
            upgradingLifes = true;
            UpgradeLifesAnimator.SetBool("blinking", true);
        }
    }

    public void UpgradeTurnsClicked()
    {
        // Ignored outside the turns step.
        if(upgradingTurns)
        {
            // Ends the turns prompt and restores its close button, then points at level three;
            // overlayActive ends up true.
            closeUpgradeTurn.SetActive(true);
            UpgradeTurnsFinger.SetActive(false);
            UpgradeTurnsOverlay.SetActive(false);
            overlayActive = false;

            UpgradeTurnsAnimator.SetBool("blinking", false);
            UpgradeTurnsDisplay.GetComponent<Button>().interactable = false;
            UpgradeTurnsIndicator.SetActive(false);

            SelectLevelThreeFinger.SetActive(true);
            SelectLevelThreeOverlays.SetActive(true);
            overlayActive = true;
        }
    }

    public void UpgradeLifesClicked()
    {
        if (upgradingLifes)
        {
            // Opening the lives upgrade locks both upgrade buttons and clears the flag, so
            // HighlightBuyLifesButton no longer restarts the blink.
            UpgradeLifesDisplay.GetComponent<Button>().interactable = false;
            UpgradeLifesIndicator.SetActive(false);
            UpgradeTurnsDisplay.GetComponent<Button>().interactable = false;
            UpgradeTurnsIndicator.SetActive(false);
            upgradingLifes = false;
            UpgradeLifesAnimator.SetBool("blinking", false);
        }
    }

    public void HighlightBuyTurnsButton()
    {
        // In the turns step the turns button blinks and only the coin counter vibrates; otherwise
        // both the coin and drop counters vibrate.
        if(upgradingTurns)
        {
            UpgradeTurnsAnimator.SetBool("blinking", upgradingTurns);
            MenuHeaderHandler.instance.StartCoinVibration();
        } else
        {
            MenuHeaderHandler.instance.StartCoinVibration();
            MenuHeaderHandler.instance.StartDropVibration();
        }
    }

    public void HighlightBuyLifesButton()
    {
        // Does nothing outside the lives step.
        if(upgradingLifes)
        {
            UpgradeLifesAnimator.SetBool("blinking", true);
        }
    }

    public void OnBoxOpened()
    {
        // Shows the same turns prompt that Initialise shows when the box has not been collected.
        if (upgradingTurns)
        {
            closeUpgradeTurn.SetActive(false);
            UpgradeTurnsFinger.SetActive(true);
            UpgradeTurnsOverlay.SetActive(true);
            PayTurnsWithDropsButton.SetActive(false);
            overlayActive = true;
        }
    }
    
}
