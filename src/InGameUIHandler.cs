using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's header (objective, moves with the health bar, lives, bolt coins) and its end
/// screens. Other scripts reach it through the static instance.
/// </summary>
public class InGameUIHandler : MonoBehaviour
{
    public static InGameUIHandler instance;

    [SerializeField]
    Text objectiveTF;
    [SerializeField]
    Text movesTF;
    [SerializeField]
    Text lifesTF;
    [SerializeField]
    Text boltCoinsTF;
    [SerializeField]
    Animator boltCoinsAnimator;

    // One element per move; the element of the next move blinks.
    [SerializeField]
    HealthbarDisplayHandler healthbar;

    [SerializeField]
    GameObject winScreen;
    [SerializeField]
    GameObject loseScreen;

    private void Awake()
    {
        // Set in Awake: GameManager calls in from its Start.
        instance = this;
    }

    private void Start()
    {
        refreshLifeDisplay();
        setBoltCoinsDisplay(GlobalAppData.instance.totalBoltCoins, false);
        // Each try counts the coins it brings from the saved totals on.
        CollectableItemHandler.localBoltCoins = GlobalAppData.instance.totalBoltCoins;
        CollectableItemHandler.localDrops = GlobalAppData.instance.totalDrops;
    }

    public void setObjective(int current, int max)
    {
        objectiveTF.text = current + "/" + max;
    }

    public void setMoves(int moves)
    {
        movesTF.text = moves.ToString();
        if (moves > 0 && moves <= healthbar.healthbarElements.Length)
        {
            healthbar.setBlinking(moves - 1);
        }
    }

    public void removeMove(int remaining)
    {
        if (remaining < healthbar.healthbarElements.Length)
        {
            healthbar.healthbarElements[remaining].SetActive(false);
        }
        if (remaining == 0)
        {
            healthbar.outOfTurnsAnimActive = true;
        }
    }

    public void refillLifes(int count)
    {
        for (int i = 0; i < Mathf.Min(count, healthbar.healthbarElements.Length); i++)
        {
            healthbar.healthbarElements[i].SetActive(true);
        }
        healthbar.ResetScale();
    }

    public void refreshLifeDisplay()
    {
        lifesTF.text = GlobalAppData.instance.currentLifes + "/" + GlobalAppData.instance.totalLifes;
    }

    /// <summary>
    /// false reloads this level, true goes back to the world map (the end screens' button).
    /// </summary>
    public void restart(bool backToMap)
    {
        // The next scene starts its own music: the map its map song, a replay the level's song.
        GlobalSounds.instance.stopGameMusik();
        if (backToMap)
        {
            Application.LoadLevel("WorldMap");
        }
        else
        {
            Application.LoadLevel(Application.loadedLevel);
        }
    }

    public void showEndScreen(bool victory)
    {
        PlayerController.instance.gameEnded = true;
        if (victory)
        {
            winScreen.SetActive(true);
            GameManager.instance.giveLifeBack();
            // Only a win keeps the coins that the level brought (money balloons).
            GlobalAppData.instance.setItems(CollectableItemHandler.localBoltCoins - GlobalAppData.instance.totalBoltCoins, 0);
            PointsHandler.instance.showWinScreenStars();
            if (PlayerController.instance.chestCollected)
            {
                GlobalAppData.instance.boxCollected = true;
            }
        }
        else
        {
            loseScreen.SetActive(true);
            // The map's Elu falls down on the next menu start.
            GlobalAppData.fallDownElu = true;
        }
    }

    public void setBoltCoinsDisplay(int coins, bool animate)
    {
        boltCoinsTF.text = coins.ToString();
        // A money-balloon coin that reaches the HUD after the win screen opened is kept as well.
        if (winScreen.activeSelf)
            GlobalAppData.instance.setItems(coins - GlobalAppData.instance.totalBoltCoins, 0);
        if (animate)
        {
            boltCoinsAnimator.SetTrigger("countUp");
        }
    }
}
