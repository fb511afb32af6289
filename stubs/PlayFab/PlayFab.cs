// Stand-in for the PlayFab client SDK and its back end: one title's accounts, user data, inventory,
// title data, player events and push registrations, kept in memory. Every call answers on a later
// frame. PlayFabHost is the back end's own side (seed title data, read what a player stored).
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public enum PlayFabErrorCode { Unknown = 1, ServiceUnavailable = 1123, NotAuthenticated = 1074, AccountNotFound = 1001 }

    public class PlayFabError
    {
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;

        public string GenerateErrorReport() => $"{HttpCode} {HttpStatus}: {Error} - {ErrorMessage}";
    }

    public static class PlayFabClientAPI
    {
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
            => PlayFabHost.Answer(false, errorCallback, () =>
            {
                var isNew = !PlayFabHost.accounts.ContainsKey(request.CustomId);
                if (isNew && !request.CreateAccount)
                    return PlayFabHost.Fail(errorCallback, PlayFabErrorCode.AccountNotFound, 400, "User not found");
                if (isNew) PlayFabHost.accounts[request.CustomId] = new PlayFabHost.Account(request.CustomId);
                var account = PlayFabHost.player = PlayFabHost.accounts[request.CustomId];
                var asked = request.InfoRequestParameters ?? new GetPlayerCombinedInfoRequestParams();
                // Only NewlyCreated and the payload are filled in, while PlayFab's login result
                // also carries the player's id and session ticket.
                resultCallback(new LoginResult
                {
                    NewlyCreated = isNew,
                    InfoResultPayload = new GetPlayerCombinedInfoResultPayload
                    {
                        UserData = asked.GetUserData ? account.Data.ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value }) : null,
                        UserInventory = asked.GetUserInventory ? account.Inventory.Select(i => new ItemInstance { ItemId = i }).ToList() : null,
                        TitleData = asked.GetTitleData ? new Dictionary<string, string>(PlayFabHost.titleData) : null
                    }
                });
                return true;
            });

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
            => PlayFabHost.Answer(true, errorCallback, () =>
            {
                foreach (var pair in request.Data) PlayFabHost.player.Data[pair.Key] = pair.Value;
                resultCallback(new UpdateUserDataResult());
                return true;
            });

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
            => PlayFabHost.Answer(true, errorCallback, () =>
            {
                var keys = request.Keys ?? PlayFabHost.titleData.Keys.ToList();
                resultCallback(new GetTitleDataResult { Data = PlayFabHost.titleData.Where(d => keys.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value) });
                return true;
            });

        /// <summary>
        /// The title's cloud scripts: "GetTitleDataAB" answers the title data under its TitleKey;
        /// "GrantItems" adds the comma-separated ItemIds to the player's inventory.
        /// </summary>
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
            => PlayFabHost.Answer(true, errorCallback, () =>
            {
                var result = new ExecuteCloudScriptResult { FunctionName = request.FunctionName };
                // Only a string-to-string dictionary is read as parameters, so any other shape
                // arrives empty here, while PlayFab sends any serializable FunctionParameter to
                // the script as JSON.
                var parameters = request.FunctionParameter as IDictionary<string, string> ?? new Dictionary<string, string>();
                if (request.FunctionName == "GetTitleDataAB" && parameters.TryGetValue("TitleKey", out var key) && PlayFabHost.titleData.TryGetValue(key, out var value))
                    result.FunctionResult = value;
                else if (request.FunctionName == "GrantItems" && parameters.TryGetValue("ItemIds", out var ids))
                    PlayFabHost.player.Inventory.AddRange(ids.Split(',').Where(id => id.Length > 0 && !PlayFabHost.player.Inventory.Contains(id)).Distinct());
                else
                    result.Error = new ScriptExecutionError { Error = "JavascriptException", Message = $"{request.FunctionName} could not run with these parameters" };
                resultCallback(result);
                return true;
            });

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback)
            => PlayFabHost.Answer(true, errorCallback, () =>
            {
                // Only the event name is kept and the Body is dropped, while PlayFab stores the
                // body with the event.
                PlayFabHost.player.Events.Add(request.EventName);
                resultCallback(new WriteEventResponse());
                return true;
            });

        public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request,
            Action<AndroidDevicePushNotificationRegistrationResult> resultCallback, Action<PlayFabError> errorCallback)
            => PlayFabHost.Answer(true, errorCallback, () =>
            {
                PlayFabHost.player.PushRegistrations.Add("Android:" + request.DeviceToken);
                resultCallback(new AndroidDevicePushNotificationRegistrationResult());
                return true;
            });

        public static void RegisterForIOSPushNotification(RegisterForIOSPushNotificationRequest request,
            Action<RegisterForIOSPushNotificationResult> resultCallback, Action<PlayFabError> errorCallback)
            => PlayFabHost.Answer(true, errorCallback, () =>
            {
                PlayFabHost.player.PushRegistrations.Add("iOS:" + request.DeviceToken);
                resultCallback(new RegisterForIOSPushNotificationResult());
                return true;
            });
    }

    /// <summary>The back end's own side, for the example and the tests.</summary>
    public static class PlayFabHost
    {
        internal sealed class Account
        {
            public Account(string customId) => CustomId = customId;

            public string CustomId { get; }
            public Dictionary<string, string> Data { get; } = new Dictionary<string, string>();
            public List<string> Inventory { get; } = new List<string>();
            public List<string> Events { get; } = new List<string>();
            public List<string> PushRegistrations { get; } = new List<string>();
        }

        internal static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        internal static readonly Dictionary<string, string> titleData = new Dictionary<string, string>();
        internal static Account player;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Engine.Resetting += () =>
        {
            accounts.Clear();
            titleData.Clear();
            player = null;
            Reachable = true;
        };

        /// <summary>When false, every call fails as if the service could not be reached.</summary>
        public static bool Reachable { get; set; } = true;

        public static void SetTitleData(string key, string value) => titleData[key] = value;

        public static IReadOnlyDictionary<string, string> UserData(string customId) => Find(customId).Data;
        public static IReadOnlyList<string> Inventory(string customId) => Find(customId).Inventory;
        public static IReadOnlyList<string> Events(string customId) => Find(customId).Events;
        public static IReadOnlyList<string> PushRegistrations(string customId) => Find(customId).PushRegistrations;

        /// <summary>An account made on another device or earlier, with its stored data and items.</summary>
        public static void AddAccount(string customId, IDictionary<string, string> data, params string[] items)
        {
            var account = accounts[customId] = new Account(customId);
            foreach (var pair in data) account.Data[pair.Key] = pair.Value;
            account.Inventory.AddRange(items);
        }

        static Account Find(string customId) => accounts.TryGetValue(customId, out var a) ? a : new Account(customId);

        internal static void Answer(bool needsLogin, Action<PlayFabError> errorCallback, Func<bool> answer)
            => Engine.Later(0, () =>
            {
                if (!Reachable) Fail(errorCallback, PlayFabErrorCode.ServiceUnavailable, 503, "Service unavailable");
                else if (needsLogin && player == null) Fail(errorCallback, PlayFabErrorCode.NotAuthenticated, 401, "Must be logged in to call this method");
                else answer();
            });

        internal static bool Fail(Action<PlayFabError> errorCallback, PlayFabErrorCode code, int http, string message)
        {
            // HttpStatus holds the error code's name here, whereas PlayFab puts the HTTP status
            // text there, and ErrorDetails stays null.
            errorCallback?.Invoke(new PlayFabError { Error = code, HttpCode = http, HttpStatus = code.ToString(), ErrorMessage = message });
            return false;
        }
    }
}

namespace PlayFab.ClientModels
{
    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserData, GetUserInventory, GetTitleData;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public Dictionary<string, UserDataRecord> UserData;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, string> TitleData;
    }

    public class LoginWithCustomIDRequest
    {
        public string CustomId;
        public bool CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginResult
    {
        public bool NewlyCreated;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class UserDataRecord
    {
        public string Value;
    }

    public class ItemInstance
    {
        public string ItemId;
        public Dictionary<string, string> CustomData = new Dictionary<string, string>();
    }

    public class UpdateUserDataRequest
    {
        /// <summary>
        /// Only Data exists here, while PlayFab's request also takes KeysToRemove and Permission.
        /// </summary>
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult { }

    public class GetTitleDataRequest
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult
    {
        public Dictionary<string, string> Data;
    }

    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        public object FunctionParameter;
    }

    public class ScriptExecutionError
    {
        public string Error;
        public string Message;
    }

    public class ExecuteCloudScriptResult
    {
        public string FunctionName;
        public object FunctionResult;
        public ScriptExecutionError Error;
    }

    public class WriteClientPlayerEventRequest
    {
        public string EventName;
        public Dictionary<string, object> Body;
    }

    public class WriteEventResponse { }

    public class AndroidDevicePushNotificationRegistrationRequest
    {
        public string DeviceToken;
    }

    public class AndroidDevicePushNotificationRegistrationResult { }

    public class RegisterForIOSPushNotificationRequest
    {
        public string DeviceToken;
    }

    public class RegisterForIOSPushNotificationResult { }
}
