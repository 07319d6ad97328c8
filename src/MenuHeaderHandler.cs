/*
 * Drives the main menu header: it shows coins, drops, stars and lives from GlobalAppData, gates
 * buttons by star count, and runs the life-refill, drop-pack purchase and base-ground flight
 * sequences. Start fills the texts once and decides from the loading flag and the
 * "eluOnBaseGround" PlayerPrefs value whether Elu begins on the base ground. refreshDisplay is the
 * central re-sync that other handlers call after data changes. Coin and drop counters share local
 * and target fields, which Update steps down toward over several frames. The flight runs as timed
 * Invoke steps: startFlight, then finishBaseGroundAnim after 3 s, then turnOffBaseGroundAnim after
 * 2 more s.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class MenuHeaderHandler : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can reach the header from their Start onward.
    /// </summary>
    public static MenuHeaderHandler instance;

    /// <summary>
    /// While true, refreshDisplay and togglePopupOpen keep the drop shop button and social
    /// highlighter hidden.
    /// </summary>
    public bool popupOpen = false;
    /// <summary>
    /// While true, refreshDisplay leaves the health bar and buy-life button as eluOnBaseGround set
    /// them, hidden and disabled.
    /// </summary>
    public bool eluIsOnBaseground = false;
    /// <summary>
    /// Becomes true only at the end of Start, after every display and Elu-state decision there has
    /// run.
    /// </summary>
    public bool setupComplete = false;

    [SerializeField]
    Animator plusButtonBlinker;

    [SerializeField]
    Text playerNameTF;
    [SerializeField]
    Text boltCoinsTF;
    [SerializeField]
    Text dropsTF;
    [SerializeField]
    Text starsTF;
    [SerializeField]
    Text lifesTF;

    [SerializeField]
    Text boltCoins2TF;
    [SerializeField]
    Text drops2TF;
    [SerializeField]
    Animator boltCoinsAnimator;
    [SerializeField]
    Animator dropsAnimator;
    [SerializeField]
    Animator starsAnimator; //stars animator
    public AudioSource menuSound;
    [SerializeField]
    FadeInMusic backgroundFadeIn;

    [SerializeField]
    Text[] dropCostTFs;
    [SerializeField]
    Text[] dropPackCostTFs;

    [SerializeField]
    Animator dropVibrationAnimator;
    [SerializeField]
    Animator coinVibrationAnimator;

    [SerializeField]
    Text refilledLifesAmountTF;
    [SerializeField]
    Text refillDropCostTF;
    [SerializeField]
    Text refillCoinCostTF;
    [SerializeField]
    Button refillCoinButton;

    [SerializeField]
    Text costNewLifeTF;

    [SerializeField]
    Text refillLifeTimerTF;
    [SerializeField]
    Image refillLifeImgFiller;

    [SerializeField]
    GameObject optionsButton;

    [SerializeField]
    GameObject lifesEmptyPopup;
    [SerializeField]
    GameObject lockedDisplayPopup;

    [SerializeField]
    GameObject boltButtonDisplay; //bolt display

    [SerializeField]
    GameObject dropShop;
    /// <summary>
    /// Set by refillLifes so that a pending updateRemainingTimer tick, which sees lives above zero,
    /// does not call OnRefillLifesClicked and show the bolt button again while the flight plays.
    /// </summary>
    bool blockBolt = false;

    [SerializeField]
    Transform groundBase;

    [SerializeField]
    AudioSource baseGroundAudio;
    [SerializeField]
    Animator baseGroundAnimator;
    [SerializeField]
    Animator elufallDownAnimator;

    [SerializeField]
    GameObject canvasObject;
    [SerializeField]
    GameObject healthBarDisplay;
    [SerializeField]
    Button buyLifesButton;
    [SerializeField]
    GameObject buyLifeButtonHeart;
    [SerializeField]
    Button dropShopButton;
    [SerializeField]
    Button focusChestButton;
    [SerializeField]
    GameObject purchaseLifePopup;
    [SerializeField]
    GameObject quitPopup;

    [SerializeField]
    GameObject dropShopPurchaseOverlay;
    /// <summary>
    /// Kept between PurchaseDropPackClicked and OnDropPackPurchaseConfirmed, because the store
    /// confirmation arrives later with no index of its own.
    /// </summary>
    int dropPackSelected;
    [SerializeField]
    GameObject dropShopSpawnedDropsRoot;
    [SerializeField]
    CollectableItemHandler collectableItemPrefab;
    [SerializeField]
    Transform dropTarget;

    [SerializeField]
    GameObject purchaseLifeFX;

    [SerializeField]
    Animator socialButtonHighlighter;

    [SerializeField]
    HealthbarDisplayHandler healthbarDisplayHandler;
    [SerializeField]
    Transform[] DropShopTransForms;

    [SerializeField]
    GameObject noConnectionOverlay;

    #region displayVariables
    /// <summary>
    /// Value the counter should end on.
    /// </summary>
    int localBoltCoins;
    int localKeyCoins;
    int localDrops;

    /// <summary>
    /// Value currently shown. When it is above localBoltCoins, Update counts it down;
    /// setBoltCoinsDisplay raises it whenever the new value is higher.
    /// </summary>
    int targetBoltCoins;
    int targetKeyCoins;
    int targetDrops;

    /// <summary>
    /// Set when a target is above its local value; Update clears it once neither counter has steps
    /// left.
    /// </summary>
    bool countdownAnim = false;
    #endregion

    void Awake()
    {
        instance = this;
        setupComplete = false;
    }

    void Start()
    {
        // A music setting never saved counts as 1, as in GlobalSounds.
        menuSound.volume *= PlayerPrefs.GetFloat("musicSetting", 1);
        playerNameTF.text = GlobalAppData.instance.playerName;

        // Seeds the local counters before refreshDisplay. The targets are still 0, so
        // refreshDisplay shows these values at once rather than counting down.
        localBoltCoins = GlobalAppData.instance.totalBoltCoins;
        localDrops = GlobalAppData.instance.totalDrops;
        refreshDisplay();

        ProductMetadata meta = new ProductMetadata();

        // When the game is still loading, the else branch skips music, shop prices and the
        // base-ground check and always shows the bolt button.
        if (!GlobalAppData.instance.loading)
        {
            backgroundFadeIn.startFadeIn();
            menuSound.Play();

            //in-app purchases
            for (int i = 0; i < dropCostTFs.Length; i++)
            {
                // Assumes dropPackCostTFs and GlobalVariables.dropPackAmount have at least as many
                // entries as dropCostTFs.
                dropCostTFs[i].text = GlobalVariables.instance.dropPackAmount[i].ToString();

                if (GlobalAppData.instance.IsInitialized)
                {
                    // Product IDs are numbered from 1, so index 0 reads "android_drops_01" and
                    // index 1 reads "android_drops_02".
                    string productID = "android_drops_0" + (i + 1).ToString();
                    dropPackCostTFs[i].text = GlobalAppData.m_StoreController.products.WithID(productID).metadata.localizedPriceString;
                }
                else
                {
                    Debug.LogWarning("InAppPurchases are not Initialized");
                }

            }
            refilledLifesAmountTF.text = "+" + GlobalAppData.instance.totalLifes.ToString();
            // The coin refill button is usable only when the player holds at least the coin refill
            // cost. Its cost text gets the matching clickable or not-clickable colour.
            bool enableRefillCoinButton = GlobalAppData.instance.totalBoltCoins >= GlobalAppData.instance.getRefillLifeCoinsCost() ? true : false;
            refillCoinButton.interactable = enableRefillCoinButton;
            refillCoinCostTF.color = enableRefillCoinButton ? GlobalVariables.instance.clickableTextColor : GlobalVariables.instance.notClickableTextColor;

            //only start up on first menu when on baseground.
            if (GlobalAppData.instance.currentLifes > 0 && PlayerPrefs.GetInt("eluOnBaseGround") == 2)//eluOnBaseGround == 2 startlevelgame
            {
                // GetInt returns 0 for a missing key, so a value never saved does not put Elu on
                // the base ground here.
                Debug.Log("eluOnBaseGround == 2");
                boltButtonDisplay.SetActive(true);
                eluOnBaseGround();

                lockedDisplayPopup.SetActive(false);

                refillLifeTimerTF.text = string.Empty;
                Debug.Log("Show BoltButton3");
            }


            //reset ElufallDown
            if (GlobalAppData.fallDownElu)
            {
                // The flag is cleared first so the fall-down animation plays only once. The canvas
                // stays hidden for 1.3 s until reactivateCanvas.
                GlobalAppData.fallDownElu = false;
                elufallDownAnimator.enabled = true;
                canvasObject.SetActive(false);

                Invoke("reactivateCanvas", 1.3f);
            }
            elufallDownAnimator.gameObject.SetActive(true);
        }
        else
        {
            // Writing 2 makes the next menu start after loading treat Elu as being on the base
            // ground.
            menuSound.Stop();
            boltButtonDisplay.SetActive(true);
            PlayerPrefs.SetInt("eluOnBaseGround", 2);
            Debug.Log("Show BoltButton1");
        }

        setupComplete = true;

        // The camera is told only after setupComplete is true, so it can rely on the header's
        // state.
        Camera.main.GetComponent<SmoothFlexibleCamera>().OnMenuHeaderSetUpComplete();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // An open SelfCloseablePopup takes the Escape key, so the quit popup is not toggled as
            // well.
            if (SelfCloseablePopup.isOpen)
            {
                return;
            }

            if (quitPopup.activeSelf)
            {
                quitPopup.SetActive(false);
            }
            else
            {
                quitPopup.SetActive(true);
            }
        }

        if (countdownAnim)
        {
            //is counting, so dont stop animation
            bool countdownAnimBack = false;

            // Steps the shown coin value down by 100 while it is more than 100 above the real
            // value, then by 1. For example, shown 350 and real 100 go 250, 150, 149, and so on
            // down to 100.
            if (targetBoltCoins > localBoltCoins)
            {
                if (targetBoltCoins - 100 > localBoltCoins)
                {
                    targetBoltCoins -= 100;
                }
                else
                {
                    targetBoltCoins--;
                }

                countdownAnimBack = true;
                string countDownNumber = targetBoltCoins.ToString();
                boltCoinsTF.text = countDownNumber;
                boltCoins2TF.text = countDownNumber;
            }

            if (targetDrops > localDrops)
            {
                if (targetDrops - 100 > localDrops)
                {
                    targetDrops -= 100;
                }
                else
                {
                    targetDrops--;
                }

                countdownAnimBack = true;
                string countDownNumber = targetDrops.ToString();
                dropsTF.text = countDownNumber;
                drops2TF.text = countDownNumber;
            }

            // Ends the countdown only when neither counter moved this frame.
            if (!countdownAnimBack)
            {
                countdownAnim = false;
            }
        }

        // Editor-only shortcut: holding Left Ctrl and G calls the debug life setter and reloads
        // the current scene.
        if (Application.isEditor && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.G))
        {
            GlobalAppData.instance.DEBUG_SETLIFESREADYSOON();
            Application.LoadLevel(Application.loadedLevel);
        }
    }

    /// <summary>
    /// Called 1.3 s after Start hid the canvas for the fall-down animation. It also stops the
    /// animator so the scene is not driven by it afterwards.
    /// </summary>
    void reactivateCanvas()
    {
        canvasObject.SetActive(true);
        elufallDownAnimator.enabled = false;
    }

    public void CloseTheGame()
    {
        Application.Quit();
    }

    public void OnRefillLifesClicked()
    {
        // The popup's Image is switched off before the object is hidden. refreshDisplay switches
        // it back on when it shows the popup again.
        Image img = lifesEmptyPopup.GetComponent<Image>();
        img.enabled = false;

        lifesEmptyPopup.SetActive(false);
        refillLifeTimerTF.text = string.Empty;
        boltButtonDisplay.SetActive(true);
        Debug.Log("Show BoltButton2");
    }

    /// <summary>
    /// Asks the achievement handler to recompute, then makes the social button blink if at least
    /// one achievement is collectable. It stops at the first one found.
    /// </summary>
    void checkAchievementAvailable()
    {
        Debug.Log("checkAchievementAvailable");

        AchievementDataHandler.instance.checkAchievementsCollectable();

        for (int i = 0; i < AchievementDataHandler.instance.achievements.Length; i++)
        {
            if (AchievementDataHandler.instance.achievements[i].isCollectable)
            {
                socialButtonHighlighter.SetBool("blinking", true);
                return;
            }
        }
        socialButtonHighlighter.SetBool("blinking", false);
    }

    /// <summary>
    /// While lives are at zero, it re-schedules itself every 0.2 s to update the timer, refill
    /// costs and coin button. Once lives are back, it stops and closes the empty-lives popup,
    /// unless blockBolt is set.
    /// </summary>
    void updateRemainingTimer()
    {
        refillLifeTimerTF.text = getRemainingTimeStr();

        // Fill shows the elapsed share of the refill duration, computed as (duration − remaining)
        // / duration.
        refillLifeImgFiller.fillAmount = (GlobalVariables.instance.lifeRefillDurationInSeconds - GlobalAppData.instance.remainingSecondsUntilAllLifesFull) / GlobalVariables.instance.lifeRefillDurationInSeconds;

        if (GlobalAppData.instance.currentLifes > 0)
        {
            if(!blockBolt)
            {
                OnRefillLifesClicked();
            }
        }
        else
        {
            refillDropCostTF.text = GlobalAppData.instance.getRefillLifeCost() + "x";
            refillCoinCostTF.text = GlobalAppData.instance.getRefillLifeCoinsCost() + "x";
            bool enableRefillCoinButton = GlobalAppData.instance.totalBoltCoins >= GlobalAppData.instance.getRefillLifeCoinsCost() ? true : false;
            refillCoinButton.interactable = enableRefillCoinButton;
            refillCoinCostTF.color = enableRefillCoinButton ? GlobalVariables.instance.clickableTextColor : GlobalVariables.instance.notClickableTextColor;

            // refreshDisplay cancels this pending call before it may start it again, so only one
            // chain of ticks runs.
            Invoke("updateRemainingTimer", 0.2f);
        }
    }

    /// <summary>
    /// Builds "h:m:s" with no zero padding. For example, 3725 seconds gives hour 1, 125 % 3600 / 60
    /// = 2 minutes and 3725 % 60 = 5 seconds, so the text is "1:2:5".
    /// </summary>
    string getRemainingTimeStr()
    {
        int tmpInt = (int)GlobalAppData.instance.remainingSecondsUntilAllLifesFull;
        int hour = tmpInt / 3600;
        string timerStr = hour + ":"; // should be hours
        tmpInt = (int)GlobalAppData.instance.remainingSecondsUntilAllLifesFull % 3600;
        int minutes = tmpInt / 60;
        timerStr += minutes + ":";
        tmpInt = (int)GlobalAppData.instance.remainingSecondsUntilAllLifesFull % 60;
        timerStr += tmpInt + "";

        return timerStr;
    }

    /// <summary>
    /// Re-reads all values from GlobalAppData and applies the star thresholds: more than 13 stars
    /// shows the drop shop and social buttons, more than 3 the health bar, and more than 6 the
    /// buy-life button. With zero lives it also starts the refill timer and puts Elu on the base
    /// ground.
    /// </summary>
    public void refreshDisplay()
    {
        setBoltCoinsDisplay(GlobalAppData.instance.totalBoltCoins);
        setDropsDisplay(GlobalAppData.instance.totalDrops);
        setStarsDisplay(GlobalAppData.instance.totalStars);
        setLifesDisplay(GlobalAppData.instance.currentLifes, GlobalAppData.instance.totalLifes);
        healthbarDisplayHandler.Refresh();
        CancelInvoke("updateRemainingTimer");

        checkAchievementAvailable();

        // Both conditions must hold: no popup is open and more than 13 stars are earned. With
        // exactly 13 stars the buttons stay hidden.
        if (!popupOpen && GlobalAppData.instance.totalStars > 13)
        {
            dropShopButton.gameObject.SetActive(true);
            socialButtonHighlighter.gameObject.SetActive(true);
        }
        else
        {
            dropShopButton.gameObject.SetActive(false);
            socialButtonHighlighter.gameObject.SetActive(false);
        }

        playerNameTF.gameObject.SetActive(true);

        if (!eluIsOnBaseground)
        {
            if (GlobalAppData.instance.totalStars > 3)
            {
                healthBarDisplay.gameObject.SetActive(true);
            }
            else
            {
                healthBarDisplay.gameObject.SetActive(false);
            }

            if (GlobalAppData.instance.totalStars > 6)
            {
                buyLifesButton.gameObject.SetActive(true);
                buyLifeButtonHeart.gameObject.SetActive(true);
                buyLifesButton.interactable = true;
            }
            else
            {
                buyLifesButton.gameObject.SetActive(false);
                buyLifeButtonHeart.gameObject.SetActive(false);
                buyLifesButton.interactable = false;
            }
        }

        // No lives left: show the empty popup with its Image on, store 2 so the next menu start
        // puts Elu on the base ground, and hide the life controls.
        if (GlobalAppData.instance.currentLifes <= 0)
        {
            Debug.Log("no lifes");
            updateRemainingTimer();
            lifesEmptyPopup.GetComponent<Image>().enabled = true;
            lifesEmptyPopup.SetActive(true);
            PlayerPrefs.SetInt("eluOnBaseGround", 2);
            eluOnBaseGround();

        }
        else if (lifesEmptyPopup.activeInHierarchy)
        {
            // Covers lives being restored while the popup was still up, for example by the timer
            // completing.
            Debug.Log("lifesEmptyPopup was active, but elu had lifes");
            OnRefillLifesClicked();
        }
    }

    public void increaseBoltCoins()
    {
        localBoltCoins++;
        setBoltCoinsDisplay(localBoltCoins);
    }

    /// <summary>
    /// Adds one ratio-sized step to the shown count. When that puts the count above the target,
    /// setBoltCoinsDisplay shows the new value directly.
    /// </summary>
    public void increaseBoltCoinsByRatio()
    {
        localBoltCoins += GlobalVariables.instance.coinsAmountRatio;
        setBoltCoinsDisplay(localBoltCoins);
    }

    public void increaseDrops()
    {
        localDrops++;
        setDropsDisplay(localDrops);
    }

    #region displaySetting
    /// <summary>
    /// Three cases: a value above the target is shown at once and becomes the new target; a value
    /// below the target starts the Update countdown; an equal value only refreshes the text. The
    /// animator is optional here, but it is not optional in setDropsDisplay.
    /// </summary>
    public void setBoltCoinsDisplay(int setTo)
    {
        localBoltCoins = setTo;

        if (targetBoltCoins < localBoltCoins)
        {
            targetBoltCoins = localBoltCoins;

            string number = setTo.ToString();
            boltCoinsTF.text = number;
            boltCoins2TF.text = number;
            if (boltCoinsAnimator != null)
            {
                boltCoinsAnimator.SetTrigger("countUp");
            }
        }
        else if (targetBoltCoins > localBoltCoins)
        {
            // The text is left alone here, and Update lowers it frame by frame toward the new
            // value.
            countdownAnim = true;
            if (boltCoinsAnimator != null)
            {
                boltCoinsAnimator.SetTrigger("countUp");
            }
        }
        else
        {
            string number = setTo.ToString();
            boltCoinsTF.text = number;
            boltCoins2TF.text = number;
        }
    }


    /// <summary>
    /// Same three-way logic as setBoltCoinsDisplay, applied to the drop counters, with
    /// dropsAnimator required.
    /// </summary>
    public void setDropsDisplay(int setTo)
    {
        localDrops = setTo;

        if (targetDrops < localDrops)
        {
            targetDrops = localDrops;

            string number = setTo.ToString();
            dropsTF.text = number;
            drops2TF.text = number;
            dropsAnimator.SetTrigger("countUp");
        }
        else if (targetDrops > localDrops)
        {
            countdownAnim = true;
            dropsAnimator.SetTrigger("countUp");
        }
        else
        {
            string number = setTo.ToString();
            dropsTF.text = number;
            drops2TF.text = number;
        }
    }

    public void setStarsDisplay(int setTo)
    {
        starsTF.text = setTo.ToString();
        starsAnimator.SetTrigger("countUp");
    }

    public void setLifesDisplay(int currentLifes, int maxLifes)
    {
        // lifesTF is optional, but costNewLifeTF is always written, as the new-life cost followed
        // by "x".
        if (lifesTF)
        {
            lifesTF.text = currentLifes + "/" + maxLifes;
        }

        costNewLifeTF.text = GlobalAppData.instance.getNewLifeCost() + "x";
    }
    #endregion


    #region in-app purchases
    /// <summary>
    /// Stores the pack index and starts the store purchase. Outside the editor, the confirmation is
    /// expected to call OnDropPackPurchaseConfirmed later.
    /// </summary>
    public void PurchaseDropPackClicked(int index)
    {
        dropPackSelected = index;

        GlobalAppData.instance.buyDropPack(dropPackSelected);

        // The editor confirms right away and also refreshes the header, which the confirmation
        // itself does not do.
        if (Application.isEditor)
        {
            OnDropPackPurchaseConfirmed();
            refreshDisplay();
        }
    }

    /// <summary>
    /// Credits the selected pack's drops, refreshes the level menu, spawns flying drop items from
    /// that pack's shop slot and shows the purchase overlay for 4 s.
    /// </summary>
    public void OnDropPackPurchaseConfirmed()
    {
        int dropsBonus = GlobalVariables.instance.dropPackAmount[dropPackSelected];
        GlobalAppData.instance.totalDrops += dropsBonus;
        Debug.Log("totalDrops: " + GlobalAppData.instance.totalDrops);

        LevelMenu.instance.Refresh(true);

        // The item count is the square root of the bonus, truncated: 100 drops give 10 items and
        // 50 drops give 7.
        int spawnSize = (int)Mathf.Sqrt(dropsBonus);

        //SPAWNING
        CollectableItemHandler spawnedCollectableItem;

        for (int i = 0; i < spawnSize; i++)
        {
            spawnedCollectableItem = Instantiate(collectableItemPrefab, DropShopTransForms[dropPackSelected].position, Quaternion.identity, dropShopSpawnedDropsRoot.transform);
            spawnedCollectableItem.Setup(2, dropTarget, false, true);
            // Each item starts 0.1 s after the previous one, so ten items span 0.9 s.
            spawnedCollectableItem.Delay(i * 0.1f);
        }

        dropShopPurchaseOverlay.SetActive(true);
        Invoke("hideDropShopOverlay", 4.0f);
    }

    void hideDropShopOverlay()
    {
        dropShopPurchaseOverlay.SetActive(false);
    }

    /// <summary>
    /// The options button is visible only while no popup is open. The drop shop and social buttons
    /// follow the same more-than-13-stars rule as refreshDisplay.
    /// </summary>
    public void togglePopupOpen(bool setTo)
    {
        popupOpen = setTo;
        optionsButton.SetActive(!setTo);

        if (!setTo && GlobalAppData.instance.totalStars > 13)
        {
            dropShopButton.gameObject.SetActive(true);
            socialButtonHighlighter.gameObject.SetActive(true);
        }
        else
        {
            dropShopButton.gameObject.SetActive(false);
            socialButtonHighlighter.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Refills lives when refillLifesWithCoins returns true; otherwise it opens the drop shop with
    /// the not-enough-currency sound.
    /// </summary>
    public void PurchaseLifeRefillWithCoins()
    {
        if (GlobalAppData.instance.refillLifesWithCoins(GlobalAppData.instance.totalLifes))
        {
            refillLifes();
        }
        else
        {
            showDropShop();
        }
    }

    public void PurchaseLifeRefill()
    {
        if (GlobalAppData.instance.refillLifes(GlobalAppData.instance.totalLifes))
        {
            refillLifes();
        }
        else
        {
            showDropShop();
        }
    }

    //only used when elu is on baseground; otherwise buylife is called
    public void FreeRide()
    {
        startFlight();
    }

    /// <summary>
    /// Starts the base-ground take-off: it mutes the music, starts the base-ground animation,
    /// blocks popup buttons and hides the canvas. After 3 s, finishBaseGroundAnim completes the
    /// flight.
    /// </summary>
    void startFlight()
    {
        menuSound.mute = true;
        baseGroundAnimator.enabled = true;
        togglePopupOpen(true);
        eluIsOnBaseground = false;
        canvasObject.SetActive(false);

        Invoke("finishBaseGroundAnim", 3);
    }

    /// <summary>
    /// The flag is set before startFlight, so timer ticks still pending cannot reopen the bolt
    /// button during the flight.
    /// </summary>
    void refillLifes()
    {
        blockBolt = true;

        startFlight();
        lifesEmptyPopup.SetActive(false);
        setLifesDisplay(GlobalAppData.instance.currentLifes, GlobalAppData.instance.totalLifes);
    }

    void turnOffBaseGroundAnim()
    {
        baseGroundAnimator.enabled = false;
    }

    /// <summary>
    /// Lets the camera follow Elu, re-enables popup buttons and turns off the base-ground animator
    /// 2 s later. It also ends the loading state, storing 1 so later menu starts do not treat Elu
    /// as on the base ground.
    /// </summary>
    void finishBaseGroundAnim()
    {
        SmoothFlexibleCamera.letEluFly = true;
        togglePopupOpen(false);

        elufallDownAnimator.gameObject.SetActive(true);

        // Scheduled 5 s after the flight started in total: 3 s before this method runs, then 2
        // more.
        Invoke("turnOffBaseGroundAnim", 2);

        // The first flight of a start ends the loading; the tutorial skipped its setup until now.
        if (GlobalAppData.instance.loading)
        {
            TutorialMenuHandler.instance.Initialise();
        }
        GlobalAppData.instance.loading = false;
        LevelMenu.instance.Refresh(true);

        PlayerPrefs.SetInt("eluOnBaseGround", 1);//elupresetposition: Fly

        boltButtonDisplay.SetActive(false);
    }

    /// <summary>
    /// Hides the health bar and the chest focus button and makes the buy-life button
    /// non-interactive. The flag set here keeps refreshDisplay from re-enabling them.
    /// </summary>
    public void eluOnBaseGround()
    {
        healthBarDisplay.SetActive(false);
        buyLifesButton.interactable = false;
        buyLifeButtonHeart.SetActive(false);
        eluIsOnBaseground = true;

        focusChestButton.gameObject.SetActive(false);
        Camera.main.GetComponent<SmoothFlexibleCamera>().EluIsOnBaseGround();
    }

    /// <summary>
    /// Reverses what startFlight and eluOnBaseGround hid. refreshDisplay runs last so the counters
    /// and thresholds match the current data.
    /// </summary>
    public void onEluArrivedFromBaseGround()
    {
        backgroundFadeIn.startFadeIn();

        menuSound.Play();
        menuSound.mute = false;
        canvasObject.SetActive(true);
        healthBarDisplay.SetActive(true);
        TutorialMenuHandler.instance.HighlightFirstPod();

        if (GlobalAppData.instance.totalStars > 13)
        {
            focusChestButton.gameObject.SetActive(true);
        }
        else
        {
            focusChestButton.gameObject.SetActive(false);
        }

        refreshDisplay();
    }

    public void fadeOutMusic()
    {
        backgroundFadeIn.fadeOut();
    }

    /// <summary>
    /// On a successful buyLife it refreshes the header, closes the popup, plays the upgrade sound
    /// and shows the life effect; otherwise it opens the drop shop.
    /// </summary>
    public void PurchaseMaxLife()
    {
        if (GlobalAppData.instance.buyLife())
        {
            refreshDisplay();
            purchaseLifePopup.SetActive(false);
            togglePopupOpen(false);
            GlobalSounds.instance.upgradeButtonSound();

            purchaseLifeFX.SetActive(true);
        }
        else
        {
            showDropShop();
        }
    }

    /// <summary>
    /// Opening the shop also counts as an open popup and always plays the not-enough-currency
    /// sound, because it is reached from failed purchases.
    /// </summary>
    public void showDropShop()
    {
        dropShop.SetActive(true);
        togglePopupOpen(true);
        GlobalSounds.instance.playNotEnoughCurrencySound();
    }

    public void hideDropShop()
    {
        dropShop.SetActive(false);
        togglePopupOpen(false);
    }

    public void ShowNoConnectionPopup()
    {
        noConnectionOverlay.SetActive(true);
    }

    /// <summary>
    /// Requests fresh player data, then reloads scene 0 from the start.
    /// </summary>
    public void RestartGame()
    {
        GlobalAppData.instance.RedownloadPlayerData();

        Application.LoadLevel(0);
    }


    #endregion
    /// <summary>
    /// Each method fires a one-shot trigger; the controller of the vibration animator defines the
    /// start and stop states.
    /// </summary>
    public void StartDropVibration()
    {
        dropVibrationAnimator.SetTrigger("startVibration");
    }

    public void StopDropVibration()
    {
        dropVibrationAnimator.SetTrigger("stopVibration");
    }

    public void StartCoinVibration()
    {
        coinVibrationAnimator.SetTrigger("startVibration");
    }

    public void StopCoinVibration()
    {
        coinVibrationAnimator.SetTrigger("stopVibration");
    }
}
