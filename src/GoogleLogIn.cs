/*
 * Logs into PlayFab with a fixed custom ID, then requests the player's inventory and logs one
 * currency balance; both requests share one failure handler.
 */
using UnityEngine;
using PlayFab.ClientModels;
using PlayFab;

public class GoogleLogIn : MonoBehaviour
{

    // Start is called before the first frame update
    public void Start()
    {
        
    }

    private void LogIn()
    {
        PlayFabSettings.TitleId = "YOUR_TITLE_ID";
        // CreateAccount true makes the first login with this ID create the account instead of
        // failing.
        var request = new LoginWithCustomIDRequest { CustomId = "GettingStartedGuide2", CreateAccount = true };
        PlayFabClientAPI.LoginWithCustomID(request, OnLoginSuccess, OnPlayfabFailure);
    }

    private void OnLoginSuccess(LoginResult result)
    {
        Debug.Log("Login success!");
        // Inventory is requested only after login, once the session exists.
        GetInventory();
    }
    private void OnPlayfabFailure(PlayFabError error)
    {
        Debug.LogError("Error Login:");
        Debug.LogError(error.GenerateErrorReport());
    }
    private void GetInventory()
    {
        var request = new GetUserInventoryRequest();
        PlayFabClientAPI.GetUserInventory(request, OnInventorySuccess, OnPlayfabFailure);
    }

    private void OnInventorySuccess(GetUserInventoryResult result)
    {
        // The balance is keyed by the enum member's name, and the lookup throws if the player has
        // no such key.
        Debug.Log("Drops: "+result.VirtualCurrency[Currency.DC.ToString()]);
    }
}
