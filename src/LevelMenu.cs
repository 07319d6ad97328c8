/*
 * Builds the level map menu: it gathers the level buttons, shows their stars, and works out from
 * total stars and bought packs which buttons are visible. A holy door sits at the first gate the
 * player cannot pass, and that gate's pack can be bought with coins or drops. Refresh is the
 * central pass; purchases and popup closing come back through it. Door openings and button reveals
 * run as timed Invoke calls that share currentDoorLevel, focusLevel and levelsUnlockedCount, so
 * their order matters.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LevelMenu : MonoBehaviour {
	public int levelsUnlockedCount = 0;
	/// <summary>
	/// Buttons per pack. In the normal case gate k's door sits at button index (k+1)*5.
	/// </summary>
	private static int levelsUnlockedAtOnce = 5;
	[SerializeField] int[] starRequirements;
	[SerializeField] int levelPackUnlockCosts;
	private int currentLevelPackUnlockDropCost;
	private int currentLevelPackUnlockCoinCost;
	private int currentLevelUnlockPack;
	private int currentEluCost;
	private int currentDoorLevel;
	private int focusLevel;
	private int currentlyRequired;
	private float originalZoom;
	private float doorDelay = 1.5f;
	public bool doorJustOpened = false;

	public HolyDoorHandler currentHolyDoor;
	public List<LevelButtonHandler> levelButtons;
	public static LevelMenu instance;
	[SerializeField] GameObject boxOpeningScreen;
	[SerializeField] AudioSource levelSelectSound;

	[SerializeField] GameObject unlockLevelPackPopup;
	[SerializeField] Text unlockLevelPackCostTF;
	[SerializeField] Text unlockLevelPackDropCostTF;
	[SerializeField] Text unlockLevelPackStarAmountTF;
	[SerializeField] Text eluCostTF;
	[SerializeField] GameObject dropShop;
	[SerializeField] Button focusChestButton;
	[SerializeField] Text remainingChestTimeTF;
	[SerializeField] Text remainingChestTimeTF2;

	[SerializeField] SmoothFlexibleCamera smoothCamera;
	[SerializeField] Animator openHolyDoor;
	[SerializeField] AudioSource openHolyDoorAudio;
	[SerializeField] Image holyDoorImg;
	[SerializeField] Sprite holyDoorClosedSprite;
	[SerializeField] GameObject unlockLevelFX;
	[SerializeField] HolyDoorHandler holyDoorPrefab;
	[SerializeField] Button holyDoorDropBuyButton;
	[SerializeField] Button holyDoorCoinBuyButton;
	[SerializeField] AudioSource potSpawnSound;
	[SerializeField] Animator healthbarHighlighter;
	[SerializeField] GameObject chestIconPrefab;
	[SerializeField] GameObject debugMenu;

	/// <summary>
	/// The healthbar upgrade count at which the blink was dismissed; -1 means not dismissed. Being
	/// static, it keeps its value when this menu's scene loads again.
	/// </summary>
	public static int deactivatedBlinkingAt = -1;

	void Awake(){
		// The first instance becomes the singleton. Button order follows child order, and
		// InitLevelButtons numbers the buttons 1, 2, 3 in that order; children tagged Overlay are
		// skipped.
		if(instance == null) instance = this;

		foreach(Transform child in this.transform){
			if (!child.tag.Equals ("Overlay")) {
				levelButtons.Add (child.GetComponent<LevelButtonHandler> ());
			}
		}
	}
	void Start () {
		focusChestButton.interactable = false;
		// The chest timer appears only above 13 total stars, and then updates every 0.5 s.
		if (GlobalAppData.instance.totalStars > 13) {
			InvokeRepeating ("updateRemainingChestTime", 0.01f, 0.5f);
		} else {
			focusChestButton.gameObject.SetActive (false);
		}
		Initialise ();
	}

	public void Initialise(){
		InitLevelButtons ();

		if (GlobalAppData.instance.currentLifes > 0) {
			// With lives left and a box collected, the box-opening screen replaces this menu and
			// Refresh is skipped.
			if (GlobalAppData.instance.boxCollected) {
				boxOpeningScreen.SetActive (true);
				gameObject.SetActive (false);
				GlobalAppData.instance.setDailyBoxCollected ();
				Debug.Log ("GlobalAppData.instance.boxCollected");
			} else {
				Refresh ();
				GlobalAppData.instance.generateDailyBox ();
				Debug.Log ("Request generate box");
			}
		} else {
			GlobalAppData.instance.generateDailyBox ();
		}
		debugMenu.gameObject.SetActive (true);
	}

	void updateRemainingChestTime(){
		// The countdown label also acts as a button, which is enabled only while a box is held.
		if (GlobalAppData.instance.hasCollectedBox ()) {
			remainingChestTimeTF.text = GlobalAppData.instance.getRemainingChestTime (true);
			remainingChestTimeTF.GetComponent<Button> ().enabled = true;
			remainingChestTimeTF2.text = GlobalAppData.instance.getRemainingChestTime (false);
		} else {
			remainingChestTimeTF.text = string.Empty;
			remainingChestTimeTF.GetComponent<Button> ().enabled = false;
		}
	}

	void updateEluCostDisplay() {
		if(eluCostTF) {
			eluCostTF.text = GlobalAppData.instance.getCurrentEluCost () + "x";
			eluCostTF.color = GlobalAppData.instance.canPayCurrentEluCost() ? GlobalVariables.instance.uiColorGreen : Color.red;
		}
	}

	void InitLevelButtons(){
		for (int i = 0; i < levelButtons.Count; i++) {
			levelButtons [i].setLevel (i+1);
		}
		updateAllStarsDisplay ();
	}

	public void Refresh(bool checkLevelsAgain = true){
		if (checkLevelsAgain) {
			checkStarsRequirements ();
		}
		
		// focusLevel is a button index set by the purchase or popup paths; the camera glides there
		// once and the value is cleared. Otherwise the camera jumps to the last played level, with
		// its 1-based number turned into an index.
		if (focusLevel > 0) {
			levelButtons [Mathf.Max (GlobalAppData.instance.lastPlayedMission, 1) - 1].setCurrentlySelected (true);
			focusLevelButton (focusLevel, false);
			focusLevel = 0;
		} else if(GlobalAppData.instance.lastPlayedMission > 0) {
			levelButtons [GlobalAppData.instance.lastPlayedMission - 1].setCurrentlySelected (true);
			focusLevelButton (GlobalAppData.instance.lastPlayedMission - 1, true);
		} else {
			levelButtons [0].setCurrentlySelected (true);
			focusLevelButton (0, true);
		}

		unlockLevelPackCostTF.text = currentLevelPackUnlockCoinCost + "x";
		unlockLevelPackCostTF.color = currentLevelPackUnlockCoinCost > GlobalAppData.instance.totalBoltCoins ? Color.red : GlobalVariables.instance.uiColorGreen;
		unlockLevelPackDropCostTF.text = currentLevelPackUnlockDropCost + "x";
		holyDoorDropBuyButton.interactable = true;
		holyDoorCoinBuyButton.interactable = true;

		updateEluCostDisplay ();

		// The healthbar blinks when the locked pack is past the one needing the next health
		// upgrade, unless the blink was dismissed at the current upgrade count.
		if (deactivatedBlinkingAt != GlobalAppData.instance.healthbarUpgradesBought && currentLevelUnlockPack > GlobalVariables.instance.levelPackThatRequiresHealthUpgrade [GlobalAppData.instance.healthbarUpgradesBought]) {
			healthbarHighlighter.SetBool ("blinking", true);
		}
	}

	public void StopHealthbarHighlight() {
		deactivatedBlinkingAt = GlobalAppData.instance.healthbarUpgradesBought;
		healthbarHighlighter.SetBool ("blinking", false);
	}

	public void DeselectCurrentMission(){
		if(GlobalAppData.instance.lastPlayedMission - 1 >= 0)
			levelButtons [GlobalAppData.instance.lastPlayedMission-1].setCurrentlySelected (false);
		else
			levelButtons [0].setCurrentlySelected (false);
	}

	public void OnLevelSelect(){
		levelSelectSound.Play ();
	}

	public void postTestScreenshot(){
		ScreenshotHandler.MakeAndSaveScreenShot ();
	}

	void updateAllStarsDisplay(){
		// levelProgress is indexed by level number and index 0 is unused, so entry i goes to
		// button i-1.
		for (int i = 1; i < GlobalAppData.instance.levelProgress.Length; i++) {
			updateLevelStarsDisplay (i - 1, GlobalAppData.instance.levelProgress [i]);
		}
	}

	void updateLevelStarsDisplay(int level, int starsCount) {
		if (level >= levelButtons.Count) {
			Debug.LogWarning ("level: " + level + " starcount: " + starsCount + " missing");
			return;
		}
		levelButtons [level].setStars (starsCount);
	}

	public void Reset () {
		// Wipes all saved progress and quits.
		PlayerPrefs.DeleteAll ();
		Application.Quit ();
	}

	void checkStarsRequirements(){
		int i = 1;

		// Until level 3 has stars, the visible buttons end one past the highest starred of levels
		// 1 and 2. E.g. level 1 starred and level 2 not gives i = 2, so buttons 0 and 1 show and
		// the rest hide.
		if(GlobalAppData.instance.levelProgress [3] <= 0) {
			for(int j = 1; j < 3; j++)
			{
				if(GlobalAppData.instance.levelProgress [j] > 0) {
					i = j+1;
				}
				levelButtons [j].gameObject.SetActive (true);
			}
			for (int j = i; j < levelButtons.Count; j++) {
				levelButtons [j].gameObject.SetActive (false);
			}
			levelsUnlockedCount = i;
			return;
		}

		// i ends as 1 + button count and drops by one for each hidden button, so i - 1 is the
		// visible count.
		for (int j = 0; j < levelButtons.Count; j++) {
			levelButtons [j].gameObject.SetActive (true);
			i++;
		}

		currentlyRequired = 0;
		bool didJustOpenDoor = false;
		bool calledCloseDoor = false;

		// Walks the gates in order, adding up required stars, until it reaches the first gate the
		// star total can't pass.
		for (int _j = 0; _j < starRequirements.Length; _j++) {

			// In the iteration after a door opened, no requirement is added. calledCloseDoor
			// places the next door at _j*5 with the previous sum: the spot and requirement the
			// prior gate would have in the normal case.
			if (didJustOpenDoor) {
				didJustOpenDoor = false;
				calledCloseDoor = true;
			} else {

				currentlyRequired += starRequirements [_j];

				// If ELU left a map with most levels still locked
				if(GlobalAppData.instance.levelsUnlocked != 0 && _j != GlobalAppData.instance.levelUnlockBought && GlobalAppData.instance.totalStars < currentlyRequired && _j > GlobalAppData.instance.levelsUnlocked) {
					doorJustOpened = true;
					didJustOpenDoor = true;
				}

				// If the door is open but level packs are locked (button offset)
				if ((_j < GlobalAppData.instance.levelUnlockBought) || didJustOpenDoor) {

					// Levels are unlocked because the player bought them OR the door just recently opened at this gate
					if (didJustOpenDoor || (doorJustOpened && _j == GlobalAppData.instance.levelUnlockBought - 1 && GlobalAppData.instance.levelUnlockBought > GlobalAppData.instance.levelsUnlocked)) {
						// Offset 0 is for a star-opened door, because _j is already one gate past
						// it. Offset 1 is for a bought pack at gate levelUnlockBought-1. Both
						// point at that gate's door button.
						int doorLevelOffset = didJustOpenDoor ? 0 : 1;
						int _doorLevel = (_j + doorLevelOffset) * levelsUnlockedAtOnce;
						smoothCamera.setZoomAmountToMax ();

						if (didJustOpenDoor) {
							focusLevel = _doorLevel;
							focusLevelButton (_doorLevel);
							currentHolyDoor = Instantiate (holyDoorPrefab, levelButtons [_doorLevel].transform.position, Quaternion.identity, this.transform) as HolyDoorHandler;
							Invoke ("openDoor", doorDelay);
						}
						// The pack's buttons are hidden here. They are shown again at 2.9, 3.3,
						// 3.7, 4.1 and 4.5 s, each call revealing the button at
						// levelsUnlockedCount.
						for (int j = _doorLevel; j < _doorLevel + levelsUnlockedAtOnce; j++) {
							if (j < levelButtons.Count) {
								levelButtons [j].gameObject.SetActive (false);
								i--;
								Invoke ("showLevelButtonWithDelay", doorDelay + 1.4f + (j - _doorLevel) * 0.4f);
							}
						}
					}
					// Bought or just-opened gates never block, so the star check is skipped.
					continue;
				}
			}

			// If user just opened the door, wait with showing the door until camera is back
			if (GlobalAppData.instance.totalStars < currentlyRequired) {
				// Normal case: gate _j's door goes at (_j+1)*5, and every button from there on is
				// hidden. E.g. _j = 1 hides from button 10.
				int startPlusOffset = calledCloseDoor ? 0 : 1;
				currentDoorLevel = (_j + startPlusOffset) * levelsUnlockedAtOnce;
				for (int j = currentDoorLevel; j < levelButtons.Count; j++) {
					levelButtons [j].gameObject.SetActive (false);
					i--;
				}

				if (doorJustOpened) {
					// The door appears at 5 s. At 5.4 s the camera returns to map zoom and the
					// last played level.
					float totalFocusDuration = 5f;
					Invoke ("FocusPlayerPos", totalFocusDuration+0.4f);
					Invoke ("spawnDoor", totalFocusDuration);
				} else {
					Debug.Log ("spawn door now");
					spawnDoor ();
				}

				currentLevelUnlockPack = _j + startPlusOffset;
				// E.g. pack 2 with firstGateDropCost 3 and dropToCoinRatio 10 costs 5 drops or 50
				// coins.
				currentLevelPackUnlockDropCost = currentLevelUnlockPack + GlobalVariables.instance.firstGateDropCost;
				currentLevelPackUnlockCoinCost = currentLevelPackUnlockDropCost * GlobalVariables.instance.dropToCoinRatio;
				levelsUnlockedCount = i - 1;

				// Only display items required for next unlock
				unlockLevelPackStarAmountTF.text = GlobalAppData.instance.totalStars + "/" + currentlyRequired;

				// The saved gate index is what the door-opening check compares against next time.
				GlobalAppData.instance.levelsUnlocked = _j;
				return;
			}
		}
		doorJustOpened = false;
		levelsUnlockedCount = i - 1;
		Debug.Log ("levelsUnlockedCount: " + levelsUnlockedCount);
	}

	private void spawnDoor() {
		// Skipped when a door already exists or the gate lies past the last button. The label
		// shows the running star total required.
		if (currentHolyDoor == null && currentDoorLevel < levelButtons.Count) {
			currentHolyDoor = Instantiate (holyDoorPrefab, levelButtons [currentDoorLevel].transform.position, Quaternion.identity, this.transform) as HolyDoorHandler;
			currentHolyDoor.SetStarsRequiredLabel (currentlyRequired);
			Debug.Log ("spawnDoor");
		}
	}

	private void showLevelButtonWithDelay(){
		// Each delayed call reveals the button at levelsUnlockedCount with an effect and sound,
		// then advances the index.
		if (levelsUnlockedCount < levelButtons.Count) {
			levelButtons[levelsUnlockedCount].gameObject.SetActive (true);
			Instantiate(unlockLevelFX, levelButtons[levelsUnlockedCount].transform);
			levelsUnlockedCount++;
			potSpawnSound.Play ();
		}
	}

	private void HideUnlockLevelPackPopup() {
		openHolyDoor.enabled = false;
		holyDoorImg.sprite = holyDoorClosedSprite;
		unlockLevelPackPopup.SetActive (false);
		MenuHeaderHandler.instance.togglePopupOpen (false);
		deactivatedBlinkingAt = -1;
		Refresh ();
	}

	public void ToggleUnlockLevelPackPopup(bool setTo) {
		if (setTo) {
			holyDoorDropBuyButton.gameObject.SetActive (true);
			holyDoorDropBuyButton.interactable = true;
			holyDoorCoinBuyButton.interactable = true;
		}
		unlockLevelPackPopup.SetActive (setTo);
		MenuHeaderHandler.instance.togglePopupOpen (setTo);
		// While the popup is open, focusLevel points at the door so the next Refresh glides the
		// camera there; closing clears it.
		focusLevel = setTo ? currentDoorLevel : 0;
	}

	public void PurchaseLevelUnlock() {
		Debug.Log ("Trying to buy level pack: " + currentLevelUnlockPack + " for " + currentLevelPackUnlockCoinCost);
		// The pack number and coin price go to buyLevelUnlock. On success, the same unlock
		// sequence runs as for a drop purchase.
		if (GlobalAppData.instance.buyLevelUnlock (currentLevelUnlockPack, currentLevelPackUnlockCoinCost)) {
			LevelPackUnlocked ();
			MenuHeaderHandler.instance.refreshDisplay ();
		} else {
			Debug.Log ("Not enough coins");
		}
		MenuHeaderHandler.instance.StopDropVibration ();
	}

	public void PurchaseLevelUnlockWithDrop() {
		Debug.Log ("Trying to buy level pack: " + currentLevelUnlockPack + " for drops: " + currentLevelPackUnlockDropCost);
		if (GlobalAppData.instance.buyLevelUnlockWithDrops (currentLevelUnlockPack, currentLevelPackUnlockDropCost)) {
			LevelPackUnlocked ();
			MenuHeaderHandler.instance.refreshDisplay ();
		} else {
			showDropShop ();
			GlobalSounds.instance.playNotEnoughCurrencySound ();
			Debug.Log ("Not enough money");
		}
		MenuHeaderHandler.instance.StopDropVibration ();
	}

	public void LevelPackUnlocked() {
		// The camera glides to two buttons past the door now. At 1 s the popup hides and Refresh
		// runs with doorJustOpened set, so checkStarsRequirements can replay the pack reveal. The
		// door opens at 2 s.
		Invoke ("openDoor", 2f);
		focusLevel = currentDoorLevel + 2;
		focusLevelButton (focusLevel);
		doorJustOpened = true;
		Invoke ("HideUnlockLevelPackPopup", 1.0f);
		openHolyDoor.enabled = true;
		openHolyDoorAudio.Play ();
	}

	private void openDoor () {
		currentHolyDoor.OpenDoor ();
	}

	public void HomeCloudPurchase() {
		if (GlobalAppData.instance.buyHomeCloudStuff ()) {
			updateEluCostDisplay ();
			MenuHeaderHandler.instance.refreshDisplay ();
		}
	}

	public void showDropShop() {
		dropShop.SetActive (true);
		Debug.Log ("showDropShop");
	}

	public void showBoxInLevel(int level){
		// level is 1-based. The chest icon goes over that button and the chest button starts
		// blinking.
		Instantiate (chestIconPrefab, levelButtons [level-1].transform.position, Quaternion.identity, this.transform);
		focusChestButton.interactable = true;
		remainingChestTimeTF.text = string.Empty;
		remainingChestTimeTF.GetComponent<Button> ().enabled = false;
		focusChestButton.GetComponent<Animator>().SetBool ("blinking", true);
	}

	public void FocusLevelWithBox(){
		smoothCamera.SetTargetPos(levelButtons [GlobalAppData.instance.boxInLevel-1].transform.position);
		focusLevelButton (GlobalAppData.instance.boxInLevel-1);
	}

	public void FocusHolyDoor() {
		smoothCamera.JumpToTargetPos (currentHolyDoor.transform.position);
	}

	private void focusLevelButton(int index, bool jump = false) {
		Debug.Log ("focusLevelButton: " + jump);
		if (jump) {
			smoothCamera.JumpToTargetPos (levelButtons [index].transform.position);
		} else {
			smoothCamera.SetTargetPos (levelButtons [index].transform.position);
		}
	}

	public void ActivateAllChests(){
		GlobalAppData.instance.showAllBoxes = true;
		// Chests go to levels 1 through levelsUnlockedCount - 1.
		for(int i = 1; i < levelsUnlockedCount; i++){
			showBoxInLevel(i);
		}
	}

	private void FocusPlayerPos() {
		smoothCamera.setZoomAmountToMap ();
		focusLevelButton (Mathf.Max (GlobalAppData.instance.lastPlayedMission, 1) - 1);
	}
}
