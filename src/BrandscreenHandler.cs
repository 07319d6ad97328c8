/*
 * Runs the startup screen. It initialises analytics, then shows an id login field in the editor or
 * a delayed loading popup elsewhere. It also holds a progress bar, a name-choosing popup and a
 * no-connection overlay that retries on a timer. Login, name generation and connection checks are
 * handed to GlobalAppData, and the static instance lets other code reach this screen.
 * wasAlreadyLoggedIn is static and so survives scene reloads, which skips the editor id prompt on
 * a return here.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;



public class BrandscreenHandler : MonoBehaviour
{

    [SerializeField]
    InputField dummyIdInputField;
    [SerializeField]
    GameObject loadingScreen;
    [SerializeField]
    Slider loadingBarProgress;
    [SerializeField]
    Text loadingBarTF;
    [SerializeField]
    Button googleLoginButton;
    public static BrandscreenHandler instance;

    //new Name popup
    [SerializeField]
    Text name1TF;
    [SerializeField]
    Text name2TF;
    [SerializeField]
    Text name3TF;
    [SerializeField]
    GameObject namePopup;
    [SerializeField]
    Text fullNameTF;
    [SerializeField]
    Animator newNameButtonAnimator;

    private static bool wasAlreadyLoggedIn = false;


    //no Connection
    [SerializeField]
    GameObject noConnectionOverlay;
    [SerializeField]
    Image noConnectionIconFG;
    bool connectionCheckActive = false;
    float noConnectionTimer = 1;

    Color originalNameColor;

    void Awake()
    {
        instance = this;
		// The 30 fps cap applies to the whole app, not just this scene.
		Application.targetFrameRate = 30;
    }

    void Start()
    {
        
        GameAnalytics.Initialize();
        // In the editor, before any login, only the id field is shown and the loading popup is
        // skipped.
        if (Application.isEditor && !wasAlreadyLoggedIn)
        {
            //we are in editor, so the dummyId input is shown instead of the loadScreen.
            if(PlayerPrefs.HasKey("dummyId"))
            {
                dummyIdInputField.text = PlayerPrefs.GetString("dummyId");
            }
            dummyIdInputField.transform.parent.gameObject.SetActive(true);
            return;
        }
        Invoke("showLoadingScreenPopup", 4);
    }
    void Update()
    {
        //connection check:
        if(connectionCheckActive)
        {
            // The timer runs from 0 to 1 over noConnectionPopupRecheckIntervall seconds and
            // doubles as the icon fill; it starts at 1, so the first active frame rechecks at
            // once.
            noConnectionTimer += Time.deltaTime / GlobalVariables.instance.noConnectionPopupRecheckIntervall;
            noConnectionIconFG.fillAmount = noConnectionTimer;
            if(noConnectionTimer > 1)
            {
                ReCheckConnection();
                noConnectionTimer = 0;
            }
        }
    }

    public void LogInWithIdClicked()
    {
        GlobalAppData.instance.LogInWithId(dummyIdInputField.text);
        showLoadingScreenPopup();
    }
    public void RetryLogin()
    {
        if(Application.isEditor)
        {
            LogInWithIdClicked();
        }
        else
        {
            GlobalAppData.instance.GoogleSetup();
            // Outside the editor, a retry re-runs Google setup and reloads this scene.
            Application.LoadLevel(Application.loadedLevel);
        }
        setLoadingbarProgress(0);
    }

    public void ShowReloadButton()
    {
        googleLoginButton.gameObject.SetActive(true);
    }

    public void LoadWorldMap()
    {
        wasAlreadyLoggedIn = true;
        Debug.Log("LoadWorldMap");
        Application.LoadLevel("WorldMap");
    }

    public void LoadWorldMapMaybe()
    {
        wasAlreadyLoggedIn = true;
        Debug.Log("LoadWorldMapMaybe");
        // Leaves only when the name popup exists and is hidden, so a pending name choice keeps the
        // player here.
        if (namePopup != null && (!namePopup.activeInHierarchy))
        {
            Application.LoadLevel("WorldMap");
        }
    }

    public void setLoadingbarProgress(float progress)
    {
        loadingBarProgress.value = progress;
        // progress is a 0 to 1 fraction; 0.456 shows "46%".
        loadingBarTF.text = (progress * 100).ToString("F0") + "%";
    }

    void showLoadingScreenPopup()
    {
        loadingScreen.SetActive(true);
    }

    public void OpenEnterNamePopup()
    {
        // Saves the typed id to prefill the field on the next editor start, even when no popup
        // opens.
        PlayerPrefs.SetString("dummyId", dummyIdInputField.text);
        if (string.IsNullOrEmpty(GlobalAppData.instance.playerName))
        {
            namePopup.SetActive(true);
            newNameButtonAnimator.SetBool("blinking", true);
            // Captures the name color that showName restores after an error tint.
            originalNameColor = fullNameTF.color;
        }
    }
    public void showName(string name1, string name2, string name3)
    {
        name1TF.text = name1;
        name2TF.text = name2;
        name3TF.text = name3;
        fullNameTF.text = GlobalAppData.instance.playerName;
        fullNameTF.color = originalNameColor;
    }
    public void HandleNameError()
    {
        OpenEnterNamePopup();
        // The red tint marks the rejected name until showName resets it.
        fullNameTF.color = Color.red;
    }
    public void NewName()
    {
        GlobalAppData.instance.generateName();
        // Once a name is requested, the button stops blinking.
        newNameButtonAnimator.SetBool("blinking", false);
    }
    public void AcceptName()
    {
        // An empty name reopens the popup instead of saving.
        if(string.IsNullOrEmpty(GlobalAppData.instance.playerName))
        {
            OpenEnterNamePopup();
        } else
        {
            GlobalAppData.instance.saveName();
        }
    }

    public void ShowNoConnectionPopup()
    {
        noConnectionOverlay.SetActive(true);
        connectionCheckActive = true;
    }

    public void ReCheckConnection()
    {
        GlobalAppData.instance.ConnectionCheck();
        // Zeroing here restarts the countdown whether the timer or a button triggered the check.
        noConnectionTimer = 0;
    }

    public void OnRegainedConnection()
    {
        noConnectionOverlay.SetActive(false);
        noConnectionTimer = 1;
        googleLoginButton.gameObject.SetActive(false);
        GlobalAppData.instance.GoogleSetup();
    }
}
