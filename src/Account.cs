using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Signs the device in to PlayFab. The account is made on first login, and the login brings the
/// player's data, inventory and the title data.
/// </summary>
public static class Account
{
    public static bool isLoggedIn;

    public static event Action LoggedIn;

    /// <summary>Raised with null when login fails.</summary>
    public static event Action<Dictionary<string, string>> TitleDataRecieved;

    public static void LoginWithDeviceId(Action<LoginResult> onSuccess, Action<PlayFabError> onError)
    {
        var request = new LoginWithCustomIDRequest
        {
            CustomId = SystemInfo.deviceUniqueIdentifier,
            CreateAccount = true,
            InfoRequestParameters = new GetPlayerCombinedInfoRequestParams
            {
                GetUserData = true,
                GetUserInventory = true,
                GetTitleData = true
            }
        };

        PlayFabClientAPI.LoginWithCustomID(request, result =>
        {
            isLoggedIn = true;
            LoggedIn?.Invoke();
            TitleDataRecieved?.Invoke(result.InfoResultPayload.TitleData);
            onSuccess(result);
        }, error =>
        {
            TitleDataRecieved?.Invoke(null);
            onError(error);
        });
    }
}
