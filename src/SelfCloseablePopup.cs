/*
 * Closes the popup it sits on when Escape is pressed, restores the menu header, and keeps the
 * static isOpen flag in step with enable and disable.
 */
using UnityEngine;

public class SelfCloseablePopup : MonoBehaviour
{
    /// <summary>
    /// Shared by every popup, so disabling any one of them clears it, even if another popup is
    /// still open.
    /// </summary>
    public static bool isOpen;


    private void OnEnable()
    {
        isOpen = true;
    }
    private void OnDisable()
    {
        isOpen = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (UnityEngine.Input.GetKeyDown(KeyCode.Escape)) {
            if (this.gameObject!=null&&this.gameObject.activeInHierarchy)
            {
                this.gameObject.SetActive(false);

                if(MenuHeaderHandler.instance != null && MenuHeaderHandler.instance.gameObject!=null)
                {
                    MenuHeaderHandler.instance.gameObject.SetActive(true);
                    MenuHeaderHandler.instance.togglePopupOpen(false);
                }
            }
        }
    }
}
