/*
 * Logs in to PlayFab with the device's unique identifier as a custom ID and creates the account on
 * first use. On success it stores the PlayFab ID here and in PlayerData, records whether the
 * account is new, sets Initialized and raises the static PlayfabInitialized event. On failure it
 * sets loginResult to Error and logs. In debug builds with playfabDisabledInDebug, no login
 * happens and loginResult stays NA.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

public class PlayfabManager
{
    public delegate void InitializedEvent();
    public static event InitializedEvent PlayfabInitialized;

    public enum LoginResult
    {
        NA,
        NewAccount,
        OldAccount,
        Error,
    }

    public LoginResult loginResult;
    public string playfabId;
    public bool Initialized { get; private set; }

    public readonly string titleId = "YOUR_PLAYFAB_TITLE_ID";
    public readonly string keychainDeviceIDKey = "device_id";
    public readonly string keychainService = "driveaheadsports";

    public void Initialize() 
    {
        if (Debug.isDebugBuild && SingletonBase<GameManager>.Instance.playfabDisabledInDebug)
        {
            return;
        }
        PlayFabSettings.TitleId = titleId;
        Login(titleId);
    }

    private void Login(string titleId)
    {
        string deviceId = SystemInfo.deviceUniqueIdentifier;
        // With CreateAccount set, the same device ID maps back to the same account on later
        // logins, and NewlyCreated tells the two cases apart.
        var request = new LoginWithCustomIDRequest { TitleId = titleId, CreateAccount = true, CustomId = deviceId};

        PlayFabClientAPI.LoginWithCustomID(request, result =>
        {
            playfabId = result.PlayFabId;
            SingletonBase<GameManager>.Instance.PlayerData.playfabID = result.PlayFabId;
            Debug.Log("Got PlayFabID: " + playfabId);
            if (result.NewlyCreated)
            {
                loginResult = LoginResult.NewAccount;
                Debug.Log("(new account)");
            }
            else
            {
                loginResult = LoginResult.OldAccount;
                Debug.Log("(existing account)");
            }
            // Raised after loginResult is assigned, so handlers see this login's result.
            Initialized = true;
            // The event is null when nothing has subscribed.
            if (PlayfabInitialized != null)
                PlayfabInitialized();
        }, error => 
        {
            // Initialized stays false and the event is not raised after a failed login.
            loginResult = LoginResult.Error;
            Debug.Log("Error logging in player with custom ID:");
            Debug.Log(error.ErrorMessage);
            ErrorCallback(error);
        });
    }

    private void ErrorCallback(PlayFabError error)
    {
        Debug.Log("#Playfab error: " + error.ErrorMessage);
    }
}
