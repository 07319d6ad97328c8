/*
 * Handles the gate in the level menu. A click opens the unlock popup, clears the tutorial
 * highlight, and starts the drop vibration above 12 stars. The label shows stars collected out of
 * stars required. OpenDoor plays the opening animation and then removes the gate.
 */
using UnityEngine;
using UnityEngine.UI;

public class HolyDoorHandler : MonoBehaviour
{




    [SerializeField]
    private Text starsRequiredTF;
    [SerializeField]
    private Animator openTheGates;
    public GameObject holyDoorFinger;

    public void OnLevelButtonClicked()
    {

        LevelMenu.instance.ToggleUnlockLevelPackPopup(true);
        TutorialMenuHandler.instance.RemoveFirstGateHighlight();
        if(GlobalAppData.instance.totalStars > 12)
        {
            MenuHeaderHandler.instance.StartDropVibration();
        }
       
    }

    public void SetStarsRequiredLabel(int starsRequired)
    {
        starsRequiredTF.text = GlobalAppData.instance.totalStars + "/" + starsRequired;
    }


    public void OpenDoor()
    {
        openTheGates.enabled = true;
        // The delay lets the opening animation play before the object is removed.
        Destroy(gameObject,1.5f);
    }

	
}
