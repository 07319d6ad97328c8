/*
 * Runs one level button on the map: it stores the button's level number, fills star icons, toggles
 * the selected highlight and scale, and on click records the chosen level and loads it. It works
 * with LevelMenu and GlobalAppData through their static instances.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButtonHandler : MonoBehaviour {
	[SerializeField] Button levelBTN;
	int level;

	[SerializeField] Image [] starIcons;
	[SerializeField] Sprite fullStar;
	[SerializeField] Text starsRequiredTF;

	[SerializeField] Image currentSelectedLevelImg;
	[SerializeField] Image mainIcon;
	[SerializeField] Sprite finishedLevelSprite;

	// Audio sources
	[SerializeField] AudioSource starsIncreasedSound;

	[SerializeField] float activePotSize;
	float passivePotSize;

	int starAnimationCounter = 0;

	public static LevelButtonHandler currentActiveLevelButton;

	public void setLevel(int setTo) {
		level = setTo;
		starsRequiredTF.text = setTo.ToString ();
		// The resting scale is captured here. Before this runs it is zero, so a deselect would
		// shrink the button to nothing.
		passivePotSize = this.transform.localScale.x;
	}

	public void onLevelButtonClicked(){
		if (GlobalAppData.instance.lastPlayedMission != level) {
			setCurrentlySelected (true);
			// Must run before lastPlayedMission changes, since DeselectCurrentMission finds the
			// previously selected button through that value.
			LevelMenu.instance.DeselectCurrentMission ();
			GlobalAppData.instance.lastPlayedMission = level;
			PlayerPrefs.SetInt ("lastPlayedLevel", level);
		}

		LevelMenu.instance.OnLevelSelect ();
		MenuHeaderHandler.instance.fadeOutMusic ();
		// The scene is loaded 0.2 s later by the build index equal to the level number.
		Invoke ("loadLevel", 0.2f);
	}

	public void setStars(int starCount) {
		if (starCount == 3) {
			mainIcon.sprite = finishedLevelSprite;
		}

		// Stars from before the last match show at once, and new ones fill in 0.5 s apart. E.g. 1
		// before and 3 now fills star 0 at once, with startAnimation at 0.5 s and 1.0 s. Clearing
		// lastPlayedMatch keeps this from running again.
		if (!GlobalAppData.instance.lastPlayedMatch.Equals (default(LevelProgress)) && GlobalAppData.instance.lastPlayedMatch.level == level) {
			starAnimationCounter = GlobalAppData.instance.beforeLastPlayedMatch.starCount;
			for(int i = 0; i < starAnimationCounter; i++)
				starIcons[i].sprite = fullStar;
			for(int i = starAnimationCounter; i < starCount; i++)
				Invoke ("startAnimation", 0.5f + (i - starAnimationCounter) * 0.5f);
			GlobalAppData.instance.lastPlayedMatch = default(LevelProgress);
		} else {
			for(int i = 0; i < starCount; i++)
				starIcons[i].sprite = fullStar;
		}
	}

	public void startAnimation() {
		starIcons [starAnimationCounter].sprite = fullStar;
		starAnimationCounter ++;
		starsIncreasedSound.Play ();
	}

	public void setCurrentlySelected(bool setTo) {
		currentActiveLevelButton = this;
		if (SmoothFlexibleCamera.letEluFly) {
			currentSelectedLevelImg.gameObject.SetActive (false);
			return;
		}
		currentSelectedLevelImg.gameObject.SetActive (setTo);

		// Make button activeSize or PassiveSize
		if (setTo) {
			this.transform.localScale = new Vector3 (activePotSize, activePotSize, activePotSize);
		} else {
			this.transform.localScale = new Vector3 (passivePotSize, passivePotSize, passivePotSize);
		}
	}

	private void loadLevel() {
		Application.LoadLevel (level);
	}
}
