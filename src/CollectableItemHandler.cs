/*
 * Animates one reward icon on a UI canvas: it first bursts out in a random, mostly upward
 * direction, slowing and bending down, then after 0.4 seconds flies straight at the target set by
 * Setup while shrinking. On arrival it decrements the chest's in-flight counter, credits the menu
 * header or the static level totals, plays a sound and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectableItemHandler : MonoBehaviour {

    public Image itemHolder;
    public Sprite[] itemSprites;
    int type;

    float speed;
    Vector2 direction;

    [SerializeField] float startSpeedMin;
    [SerializeField] float startSpeedMax;
    [SerializeField] float slowDown;
    [SerializeField] RectTransform rectTransform;
    [SerializeField] Animator itemAnimator;
    [SerializeField] string[] turnAnimTriggers;
    public float scaleDownSpeed;

    bool warmUp;
    Transform target;
    /// <summary>
    /// Shared running totals for the level UI, begun from GlobalAppData's totals at each level start
    /// (InGameUIHandler.Start). A value of 0 counts as not yet loaded, so the next item reloads them.
    /// </summary>
    public static int localBoltCoins;
    public static int localKeyCoins;
    public static int localDrops;

    bool useRatio;
    public bool updateHeader;

    public void Delay(float time) {
        if(time > 0) {
            // Deactivating right after instantiation also postpones Start, and with it the burst
            // and the flight timer, until reactivate runs.
            gameObject.SetActive(false);
            Invoke("reactivate", time);
        }
    }

    void reactivate() {
        gameObject.SetActive(true);
    }

	public void Setup(int type, Transform currentTarget, bool shouldUpdateHeader = true, bool scaleDown = false) {
        updateHeader = shouldUpdateHeader;
        target = currentTarget;
        // type indexes both itemSprites and turnAnimTriggers, so both arrays must cover it; an
        // empty trigger leaves the animator alone.
        itemHolder.sprite = itemSprites[type];
        if (!string.IsNullOrEmpty(turnAnimTriggers[type])) {
            itemAnimator.SetTrigger(turnAnimTriggers[type]);
        }
        this.type = type;
    }

    void Start() {
        speed = Random.Range(startSpeedMin, startSpeedMax);
        warmUp = true;
        // y is drawn from -1 to 3, so most bursts head upward.
        direction = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 3f));
        Invoke("flyToTarget", 0.4f);

        // Only bolt coins are checked, so both totals reload whenever the coin total is 0.
        if(localBoltCoins == 0) {
            localBoltCoins = GlobalAppData.instance.totalBoltCoins;
            localDrops = GlobalAppData.instance.totalDrops;
        }
    }

    void Update() {
        if(warmUp) {
            if (speed > 0) {
                direction = direction.normalized;
                // Moves speed * 40 UI units per second along the unit direction. speed falls by
                // slowDown per second and y by 0.05 per frame, bending the path downward until
                // speed drops below zero and is clamped to 0.
                rectTransform.anchoredPosition += direction * speed * Time.deltaTime * 40;

                speed -= Time.deltaTime * slowDown;
                direction.y -= 0.05f;
            } else if(speed < 0) {
                speed = 0;
            }
        } else {
            // In ScreenSpaceCamera mode the step is speed per second; otherwise it is speed per
            // frame. Both are scaled by Screen.height / 1200, so on a 1200-pixel-high screen the
            // step equals speed.
            if(GetComponentInParent<Canvas>().renderMode == RenderMode.ScreenSpaceCamera) {
                transform.position = Vector3.MoveTowards(transform.position, target.position, Time.deltaTime * speed * Screen.height / 1200);
            } else {
                transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Screen.height / 1200);
            }
            // Shrinks width and height by scaleDownSpeed per second until the width is 60 or less.
            if (rectTransform.sizeDelta.x > 60) {
                rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x - scaleDownSpeed * Time.deltaTime, rectTransform.sizeDelta.y - scaleDownSpeed * Time.deltaTime);
            }
            
            if (Vector2.Distance(transform.position, target.position) < 1) {
                ChestHandler.collectableCollected();

                // Items set up without header updates only play the drop sound and credit nothing.
                if (!updateHeader) {
                    GlobalSounds.instance.playDropSound();
                } else {
                    switch (type) {
                        // ChestHandler passes 1 for coins and 2 for drops; types 0 and 1 both add
                        // coinsAmountRatio bolt coins.
                        case 0: //BoltCoin
                            if(MenuHeaderHandler.instance) {
                                MenuHeaderHandler.instance.increaseBoltCoinsByRatio();
                            } else {
                                localBoltCoins += GlobalVariables.instance.coinsAmountRatio;
                                InGameUIHandler.instance.setBoltCoinsDisplay(localBoltCoins, true);
                            }
                            GlobalSounds.instance.playBoltSound();
                            break;
                        case 1: //KeyCoin
                            if (MenuHeaderHandler.instance) {
                                MenuHeaderHandler.instance.increaseBoltCoinsByRatio();
                            } else {
                                localBoltCoins += GlobalVariables.instance.coinsAmountRatio;
                                InGameUIHandler.instance.setBoltCoinsDisplay(localBoltCoins, true);
                            }
                            GlobalSounds.instance.playBoltSound();
                            break;
                        case 2:   //Drop
                            if(MenuHeaderHandler.instance) {
                                MenuHeaderHandler.instance.increaseDrops();
                            } else {
                                ++localDrops;
                            }
                            GlobalSounds.instance.playDropSound();
                            break;
                        default:
                            Debug.LogError("Wrong Type");
                            break;
                    }
                }
                Debug.Log("distance: " + Vector2.Distance(transform.position, target.position) + " target: " + target.name + " speed: " + speed);
                Destroy(this.gameObject);
            }
        }
    }

    void flyToTarget() {
        warmUp = false;
        // A fresh random speed sets how fast the item closes in.
        speed = Random.Range(startSpeedMin, startSpeedMax);
    }
}
