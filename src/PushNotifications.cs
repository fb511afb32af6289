/*
 * Registers this device's Firebase Cloud Messaging token with PlayFab for push notifications once
 * the player has logged in. Awake records whether the app runs on iOS and subscribes
 * OnTokenReceived to FirebaseMessaging.TokenReceived on each Account.LoggedIn event. The first
 * token then goes to the iOS or the Android PlayFab registration call, and both calls report the
 * outcome only to the log. The tokenSent flag is the shared state that stops repeat registrations.
 */
using Breach;
using Firebase.Extensions;
using Firebase.Messaging;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class PushNotifications : MonoBehaviour
{
    bool isIOS = false;
    /// <summary>
    /// This is set before the request goes out, so a failed registration is not retried when a
    /// later token arrives.
    /// </summary>
    bool tokenSent = false;
    bool notificationsEnabled = false;

    void Awake()
    {
        // Any other platform, the editor included, takes the Android path in OnTokenReceived.
        isIOS = Application.platform == RuntimePlatform.IPhonePlayer;
        // If LoggedIn fires more than once, the handler is added again, but the tokenSent check
        // keeps registration to a single call.
        Account.LoggedIn += () => {
            FirebaseMessaging.TokenReceived += OnTokenReceived;
        };
    }

    /// <summary>
    /// Registers the first token it gets with PlayFab for this platform; later tokens are ignored.
    /// </summary>
    void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        if (tokenSent)
        {
            return;
        }
        tokenSent = true;

        if (isIOS)
        {
            RegisterForPlayFabIOSPush(token.Token);
        }
        else
        {
            RegisterForPlayFabAndroidPush(token.Token);
        }
    }

    void VerifyNotificationsEnabled()
    {
        if (!notificationsEnabled)
        {
            Debug.Log ("[[ Registering for remote notifications ]]");
            notificationsEnabled = true;
        }
    }

    void RegisterForPlayFabAndroidPush(string token)
    {
        AndroidDevicePushNotificationRegistrationRequest request = new AndroidDevicePushNotificationRegistrationRequest();
        request.DeviceToken = token;
        PlayFabClientAPI.AndroidDevicePushNotificationRegistration(request,
            (AndroidDevicePushNotificationRegistrationResult result) =>
            {
                Debug.Log("[[ Platform: Android | Success: Push Registration Successful ]]");
            },
            (PlayFabError error) =>
            {
                Debug.Log($"[[\n Error: {error.Error} Error Details: {error.ErrorDetails} Http Code: {error.HttpCode}\n]]");
            }
        );
    }

    void RegisterForPlayFabIOSPush(string token)
    {
        Debug.Log("[[ Registering Push Notifications with PlayFab ]]");
        RegisterForIOSPushNotificationRequest request = new RegisterForIOSPushNotificationRequest();
        request.DeviceToken = token;
        PlayFabClientAPI.RegisterForIOSPushNotification(request,
            (RegisterForIOSPushNotificationResult result) => {
                Debug.Log("[[ Platform: IOS | Success: Push Registration Successful ]]");
            },
            (PlayFabError error) => {
                Debug.Log($"[[\n Error: {error.Error} Error Details: {error.ErrorDetails} Http Code: {error.HttpCode}\n]]");
            }
        );
    }

    void HandleLocalIOSNotification() {

    }
}
