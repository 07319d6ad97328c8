/*
 * Backs an options screen where two sliders read and write the GlobalSounds music and sound
 * settings, and buttons link or unlink a Google login. Link and unlink hide their button, show a
 * loading object, start the request through GlobalAppData and schedule RefreshLogin at 3 and 11
 * seconds. RefreshLogin resyncs the buttons with CurrentlyLoggedInWith even if no result method is
 * called. In the editor, both paths skip the request and set the login method directly. The four
 * public result methods set the same three objects to a connected or disconnected look.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundOptionsHandler : MonoBehaviour
{
    [SerializeField]
    private Slider musicSlider;
    [SerializeField]
    private Slider soundSlider;

    [SerializeField]
    AudioSource worldMapMusicSource;

    [SerializeField]
    Text googleLoginStatusTF;

    [SerializeField]
    GameObject googleConnectButton;
    [SerializeField]
    GameObject googleDisconnectButton;
    [SerializeField]
    GameObject googleConnectLoading;
    [SerializeField]
    GameObject creditsPopup;

    public static SoundOptionsHandler instance;

    void Start()
    {
        instance = this;
        adjustSliders();
        RefreshLogin();
    }

    void onMusicButtonPressed()
    {

    }

    void adjustSliders()
    {
        musicSlider.value = GlobalSounds.musicSetting;
        soundSlider.value = GlobalSounds.soundSetting;
        GlobalSounds.instance.changedSoundSetting = false;
    }

    public void setMusicSetting()
    {
        GlobalSounds.instance.setMusicSetting(musicSlider.value);
        if (worldMapMusicSource != null)
        {
            // Also sets the map music source directly, so its volume follows the slider while
            // dragging; the source is optional.
            worldMapMusicSource.volume = musicSlider.value;
        }
    }

    public void setSoundSetting()
    {
        GlobalSounds.instance.setSoundSetting(soundSlider.value);
    }

    public void setGoogleStatus(string status)
    {
        googleLoginStatusTF.text = status;
    }

    public void ShowAd()
    {
        GlobalAppData.instance.ShowAd(ChartboostSDK.CBLocation.GameOver);
    }

    public void GoogleUnLinkClicked()
    {
        if (Application.isEditor)
        {
            GlobalAppData.instance.CurrentlyLoggedInWith = LoginMethod.deviceLogin;
            GlobalAppData.instance.SetLoginMethod(LoginMethod.deviceLogin);
            googleDisconnectButton.SetActive(false);
            UnGoogleUnlinked();
            return;
        }

        googleDisconnectButton.SetActive(false);
        googleConnectLoading.SetActive(true);
        GlobalAppData.instance.UnLinkFromGoogle();
        // Two delayed checks at 3 and 11 seconds; whichever first sees the changed login method
        // updates the buttons, and both hide the loading object.
        Invoke("RefreshLogin", 3f);
        Invoke("RefreshLogin", 11f);
    }

    public void GoogleLinkClicked()
    {
        if (Application.isEditor)
        {
            GlobalAppData.instance.CurrentlyLoggedInWith = LoginMethod.googleLogin;
            GlobalAppData.instance.SetLoginMethod(LoginMethod.googleLogin);
            googleConnectButton.SetActive(false);
            OnGoogleLinked();
            return;
        }

        googleConnectButton.SetActive(false);
        googleConnectLoading.SetActive(true);
        GlobalAppData.instance.SignOutAndLinkToGoogle();
        Invoke("RefreshLogin", 3f);
        Invoke("RefreshLogin", 11f);
    }

    public void UnGoogleUnlinked()
    {
        googleConnectLoading.SetActive(false);
        googleConnectButton.SetActive(true);
        googleDisconnectButton.SetActive(false);
    }

    public void OnGoogleLinked()
    {
        googleConnectLoading.SetActive(false);
        googleDisconnectButton.SetActive(true);
        googleConnectButton.SetActive(false);

    }
    public void GoogleLinkFailed()
    {
        googleConnectLoading.SetActive(false);
        googleConnectButton.SetActive(true);
        googleDisconnectButton.SetActive(false);
    }

    public void GoogleUnLinkFailed()
    {
        googleConnectLoading.SetActive(false);
        googleDisconnectButton.SetActive(true);
        googleConnectButton.SetActive(false);
    }

    void RefreshLogin()
    {
        // Skips the refresh when the button reference is missing or its object has been destroyed.
        if (googleConnectButton != null)
        {
            // Exactly one of connect and disconnect is shown, chosen by whether the current login
            // method is googleLogin.
            googleConnectButton.SetActive(GlobalAppData.instance.CurrentlyLoggedInWith != LoginMethod.googleLogin);
            googleDisconnectButton.SetActive(GlobalAppData.instance.CurrentlyLoggedInWith == LoginMethod.googleLogin);
            googleConnectLoading.SetActive(false);
        }
    }
}
