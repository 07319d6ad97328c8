/*
 * Shows the health bar segments, whose count is the start count from GlobalVariables plus the
 * upgrades bought in GlobalAppData, and sells one more segment for drops or coins. After a
 * successful purchase, Refresh recomputes the display and the next price. The header, tutorial,
 * sound and popup are then updated, and a segment flies in from the spike position. The price
 * comes from healthBarUpgradeCost, indexed by the number of upgrades bought. The coin price is
 * that price times dropToCoinRatio, and the coin button is disabled while the coin balance is too
 * low. The component also runs a growing-scale animation and switches which segment blinks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HealthbarDisplayHandler : MonoBehaviour
{
	[SerializeField]
	private RectTransform rectTransform;

	public GameObject[] healthbarElements;
    public GameObject[] upgradeFXs;
	[SerializeField]
	private float[] widthPerHealthbarCount;
	[SerializeField]
	private GameObject getMoreButton;
    [SerializeField]
    private Text healtbarUpgradeCostTF, healtbarUpgradeCoinCostTF, healthAmountTF;
    [SerializeField]
    private Button healtbarUpgradeCoinButton, openHealthBarUpgradeButton;
    [SerializeField]
    private GameObject UpgradeHealthbarPopup;
    [SerializeField]
    private Transform SpikeSpawnPos;
    [SerializeField]
    private GameObject UpgradeHealthbarFX;

    private int upgradeDropCost;
    private int upgradeCoinCost;
    private bool maxReached = false;
    private int currentBlinkingIndex;

    public bool outOfTurnsAnimActive=false;
    public float healthbarFlyingSpeed = 10;
    /// <summary>
    /// Set by a purchase and consumed by SetHealthbarCount, so the upgrade effect shows once on the
    /// newest segment.
    /// </summary>
    private bool newTurnBought = false;

    private List<GameObject> flyingTurns = new List<GameObject>();

	// Use this for initialization
	private void Start ()
	{
    

		updateHealthbarDisplay ();
        updateUpgradeCost();
    }

    private void Update()
    {
        if (outOfTurnsAnimActive)
        {
            // Grows by 2 per second, so from scale 1 it takes about half a second. The frame that
            // passes 2 still applies its scale, and then the growth stops.
            float newScale = transform.localScale.x + 2 * Time.deltaTime;
            if (newScale > 2)
            {
                outOfTurnsAnimActive = false;
            }
            transform.localScale = new Vector3(newScale, newScale, newScale);
        }
    }

    public void ResetScale()
    {
        outOfTurnsAnimActive = false;
        transform.localScale = new Vector3(1, 1, 1);
        
    }
	public void SetHealthbarCount (int count)
	{
		// The loop is capped at the array length and only activates elements, so elements beyond
		// count are left as they are.
		for (int i = 0; i < Mathf.Min(count,healthbarElements.Length); i++) {
			healthbarElements [i].SetActive (true);

            // Index count-1 is the newest segment. If count exceeds the array, that index is never
            // reached and the flag stays set.
            if (newTurnBought && i == count-1)
            {
                upgradeFXs[i].SetActive(true);
                newTurnBought = false;
            }
           
        }

        if (healthAmountTF)
        {
            healthAmountTF.text = count + "";
        }     
		// With a full bar, the Button on this same object is disabled, so this object needs a
		// Button component.
		if (count >= healthbarElements.Length) {
			maxReached = true;
            if (getMoreButton != null)
            {
                getMoreButton.SetActive(false);
            }
            GetComponent<Button>().interactable = false;
            
        } 
	}


    public void HealthbarIncreaseClicked()
    {
        // When GlobalAppData refuses the drop purchase, the drop shop opens instead.
        if (GlobalAppData.instance.BuyHealthbarUpgradeWithDrops(upgradeDropCost))
        {
            newTurnBought = true;
            Refresh();         
            MenuHeaderHandler.instance.refreshDisplay();
            TutorialMenuHandler.instance.UpgradeTurnsClicked();
            GlobalSounds.instance.upgradeButtonSound();
            MenuHeaderHandler.instance.StopCoinVibration();
            UpgradeHealthbarPopup.SetActive(false);
            SpawnFlyingTurn();
        }
        else
        {
            LevelMenu.instance.showDropShop();
            GlobalSounds.instance.playNotEnoughCurrencySound();
        }
    }

    public void HealthbarIncreaseByCoinsClicked()
    {
        // The coin purchase has no fallback: a refused purchase does nothing.
        if (GlobalAppData.instance.BuyHealthbarUpgradeWitCoins(upgradeCoinCost))
        {
            newTurnBought = true;
            Refresh(); 
            MenuHeaderHandler.instance.refreshDisplay();
            TutorialMenuHandler.instance.UpgradeTurnsClicked();

            GlobalSounds.instance.upgradeButtonSound();
            MenuHeaderHandler.instance.StopDropVibration();
            UpgradeHealthbarPopup.SetActive(false);
            SpawnFlyingTurn();
        }
    }

    private void SpawnFlyingTurn()
    {
        // The index of the newest segment, e.g. a start count of 2 with 1 upgrade bought gives
        // index 2, the third element.
        int turnIndex = GlobalVariables.instance.startHealthbarElementCount + GlobalAppData.instance.healthbarUpgradesBought - 1;
        if (turnIndex < healthbarElements.Length)
        {

            healthbarElements[turnIndex].SetActive(true);
            // The segment needs a FlyingTurn component, which calls spikeReachedHealthbar when it
            // arrives.
            healthbarElements[turnIndex].GetComponent<FlyingTurn>().setFlying(SpikeSpawnPos.position, spikeReachedHealthbar);

        }

    }

    private void spikeReachedHealthbar()
    {
        UpgradeHealthbarFX.SetActive(true);
    }

    public void Refresh()
    {
        updateHealthbarDisplay();
        updateUpgradeCost();
    }

    private void updateHealthbarDisplay()
	{
		SetHealthbarCount (GlobalVariables.instance.startHealthbarElementCount+GlobalAppData.instance.healthbarUpgradesBought);
	}

    private void updateUpgradeCost()
    {
        if (healtbarUpgradeCostTF != null)
        {
            // The cost array's length limits how many upgrades can be bought, e.g. 3 costs allow
            // three. After that the buttons are disabled.
            if (GlobalVariables.instance.healthBarUpgradeCost.Length > GlobalAppData.instance.healthbarUpgradesBought)
            {
                upgradeDropCost = GlobalVariables.instance.healthBarUpgradeCost[GlobalAppData.instance.healthbarUpgradesBought];
                healtbarUpgradeCostTF.text = upgradeDropCost + "x";

                // For example, a drop cost of 10 with a ratio of 50 gives 500 coins.
                upgradeCoinCost = upgradeDropCost * GlobalVariables.instance.dropToCoinRatio;
                healtbarUpgradeCoinCostTF.text = upgradeCoinCost + "x";

                if (upgradeCoinCost > GlobalAppData.instance.totalBoltCoins)
                {
                    healtbarUpgradeCoinButton.interactable = false;
                    healtbarUpgradeCoinCostTF.color = GlobalVariables.instance.notClickableTextColor;
                }
                else
                {
                    healtbarUpgradeCoinButton.interactable = true;
                    healtbarUpgradeCoinCostTF.color = GlobalVariables.instance.clickableTextColor;
                }
            }
            else
            {
                Debug.LogWarning("No Healthbar Cost Defined");
                getMoreButton.SetActive(false);
                openHealthBarUpgradeButton.interactable = false;

            }
        }
    }

    public void setBlinking(int index)
    {
        // The previous segment's blinking is cleared first; currentBlinkingIndex starts at 0.
        healthbarElements[currentBlinkingIndex].GetComponent<Animator>().SetBool("blinking",false);
        healthbarElements[index].GetComponent<Animator>().SetBool("blinking",true);
        currentBlinkingIndex = index;
    }
}
