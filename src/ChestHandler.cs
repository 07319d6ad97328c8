/*
 * Runs a reward chest: Start decides whether its parent is shown and sets the coin range, touching
 * the trigger hides it and destroys it later, and OpenBox plays the open animation and after one
 * second spawns flying collectables. A static counter shared by all chests tracks items still in
 * flight. Once it reaches zero, Update schedules closeBox, which restores the hidden UI and shows
 * the level menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestHandler : MonoBehaviour {
    [SerializeField] Transform spawnTransform;

    [SerializeField] Animator chestAnimator;
    [SerializeField] int boltCoinsMin;
    [SerializeField] int boltCoinsMax;
    [SerializeField] int dropsMin;
    [SerializeField] int dropsMax;
    [SerializeField] CollectableItemHandler collectableItemPrefab;
    [SerializeField] LevelMenu levelMenu;
    [SerializeField] AudioSource chestCollision;
    [SerializeField] AudioSource chestOpening;
    [SerializeField] AudioSource chestJumping;
    [SerializeField] AudioSource coinBurstSound;
    [SerializeField] bool inLevel;
    [SerializeField] bool justCoinSpawner;
    [SerializeField] bool tutorialBox;

    static int collectAblesRemaining;

    bool collectAblesSpawned;
    int remainingBoltCoins;
    int remainingDrops;
    [SerializeField] Transform dropTarget;
    [SerializeField] Transform keyCoinTarget;
    [SerializeField] Transform boltCoinTarget;

    [SerializeField] GameObject[] hiddenUIObjects;

    // Use this for initialization
    void Start () {
        // In-level chests stay visible only in the scene whose build index equals boxInLevel, and
        // never while boxInLevel is 0; showAllBoxes or tutorialBox skip this check.
        if(inLevel && !GlobalAppData.instance.showAllBoxes && !tutorialBox)
            this.transform.parent.gameObject.SetActive(Application.loadedLevel == GlobalAppData.instance.boxInLevel && GlobalAppData.instance.boxInLevel > 0);

        if (tutorialBox) {
            this.transform.parent.gameObject.SetActive(GlobalAppData.instance.totalStars < 4);
        }

        if(justCoinSpawner) {
            boltCoinsMin = boltCoinsMax = GlobalVariables.instance.moneyballoonBoltCoinsAmount;
        }

        // Outside a level the coin range comes from GlobalVariables, and the listed UI objects
        // stay hidden until closeBox turns them back on.
        if(!inLevel) {
            if (!justCoinSpawner) {
                boltCoinsMin = GlobalVariables.instance.chestBoltCoinsMin;
                boltCoinsMax = GlobalVariables.instance.chestBoltCoinsMax;
            }

            foreach (GameObject hiddenObj in hiddenUIObjects) {
                hiddenObj.SetActive(false);
            }
        }
    }
	
    void OnTriggerEnter2D(Collider2D other) {
        if(other.tag == "Player" || other.tag == "PlayerHead") {
            chestCollision.volume *= GlobalSounds.soundSetting;
            chestCollision.Play();
            PlayerController.instance.chestCollected = true;
            // The parent is destroyed 1.5 seconds later, leaving time in which the collision sound
            // plays; disabling the collider keeps the trigger from firing again during that delay.
            Destroy(this.transform.parent.gameObject, 1.5f);
            BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();
            if (boxCollider != null) {
                boxCollider.enabled = false;
            }

            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != null) {
                spriteRenderer.enabled = false;
            }

            turnOffChestSound();
        }
    }

    // Update is called once per frame
    void Update () {
        if(justCoinSpawner) {
            return;
        }
		// OpenBox sets the shared counter to 0, each spawned item adds 1 and each arrival
		// subtracts 1, so it returns to 0 once every item has arrived; closeBox follows half a
		// second later.
		if(collectAblesSpawned && collectAblesRemaining <=0) {
            Invoke("closeBox", 0.5f);
            collectAblesRemaining = 999; //To prevent this if to be true 2 times
        }
	}

    public void OpenBox() {
        // Clearing boxInLevel means any in-level chest's Start hides it from now on, since the
        // check there requires boxInLevel above 0.
        GlobalAppData.instance.boxInLevel = 0;

        GetComponentInChildren<Button>().interactable = false;
        chestOpening.Play();
        chestJumping.Stop();
        collectAblesRemaining = 0;
        chestAnimator.SetTrigger("open");
        Invoke("startSpawningItems", 1f);
    }

    void closeBox() {
        foreach (GameObject hiddenObj in hiddenUIObjects) {
            hiddenObj.SetActive(true);
        }
        levelMenu.gameObject.SetActive(true);
        levelMenu.Refresh(true);
        Debug.Log("closeBox");
        gameObject.SetActive(false);
        TutorialMenuHandler.instance.OnBoxOpened();
    }

    public void startSpawningItems() {
        if (coinBurstSound != null) {
            Debug.Log("coinBurstSound");
            coinBurstSound.Play();
        }

        spawnCollectableItems(boltCoinsMin, boltCoinsMax, true);
        spawnCollectableItems(dropsMin, dropsMax, false);
    }

    public void startSpawningItems(Transform newSpawn) {
        if(coinBurstSound != null) {
            Debug.Log("coinBurstSound");
            coinBurstSound.Play();
        }
        spawnTransform = newSpawn;
        startSpawningItems();
    }

    /// <summary>
    /// This is called twice: the first call makes coins and the second makes drops.
    /// </summary>
    void spawnCollectableItems(int min, int max, bool coins) {
        // Random.Range with ints excludes the upper bound, so max+1 makes max reachable. Example:
        // min 10, max 20, roll 17; with coinsAmountRatio 5 the coin call keeps 17 / 5 = 3 items,
        // each worth 5.
        int itemsSpawned =   Random.Range(min, max+1);

        if (coins) {
            remainingBoltCoins = itemsSpawned = itemsSpawned / GlobalVariables.instance.coinsAmountRatio;
        } else {
            remainingDrops = itemsSpawned;

            if (!justCoinSpawner) {
                // Runs on the second call, after remainingBoltCoins is set, so GlobalAppData
                // receives 3 * 5 = 15 coins in the example above along with the drop count.
                GlobalAppData.instance.setItems(remainingBoltCoins * GlobalVariables.instance.coinsAmountRatio, remainingDrops);
            }
        }

        for (int i = 0; i < itemsSpawned; i++) {
            // Both calls schedule from time 0, so coin and drop spawns interleave, 0.04 seconds
            // apart.
            Invoke("spawnCollectableItem", i*0.04f);
        }
    }

    void spawnCollectableItem() {
        collectAblesSpawned = true;
        CollectableItemHandler currentItem = Instantiate(collectableItemPrefab, this.transform);
        if (justCoinSpawner) {
            currentItem.transform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, spawnTransform.position);
        } else {
            currentItem.transform.position = spawnTransform.position;
        }
        collectAblesRemaining++;

        // For a normal chest the scheduled calls equal remainingBoltCoins plus remainingDrops, so
        // each call consumes one; with both left, Random.Range(1, 3) gives 1 (coin) or 2 (drop)
        // evenly. A coin spawner calls Setup only while coins remain.
        if (justCoinSpawner) {
            if (remainingBoltCoins > 0) {
                remainingBoltCoins--;
                currentItem.Setup(1, boltCoinTarget);
            }
        } else if (remainingBoltCoins > 0 && remainingDrops > 0) {
            int type = Random.Range(1, 3);
            if (type == 1) {
                remainingBoltCoins--;
                currentItem.Setup(type, boltCoinTarget);
            } else {
                remainingDrops--;
                currentItem.Setup(type, dropTarget);
            }
        } else if (remainingBoltCoins > 0) {
            remainingBoltCoins--;
            currentItem.Setup(1, boltCoinTarget);
        } else {
            remainingDrops--;
            currentItem.Setup(2, dropTarget);
        }
    }

    public static void collectableCollected() {
        collectAblesRemaining--;
    }

    public void turnOffChestSound() {
        if (chestJumping != null) {
            chestJumping.enabled = false;
        }
    }
}
