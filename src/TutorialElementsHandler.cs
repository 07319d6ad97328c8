using UnityEngine;

/// <summary>
/// Shows the hint only after 3 seconds, while the player is idle, not touching and the game is
/// still running.
/// </summary>
public class TutorialElementsHandler : MonoBehaviour {

    public GameObject tutorialObject;

	// Use this for initialization
	void Start () {
        tutorialObject.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {
        tutorialObject.SetActive(!PlayerController.instance.isMoving && !Input.GetMouseButton(0) && !PlayerController.instance.gameEnded && Time.timeSinceLevelLoad > 3);
	}
}
