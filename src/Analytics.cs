/*
 * Reports game events to two services. Round milestones build an Adjust event from a token and a
 * callback id. Every other event goes through Send as a PlayFab player event whose body holds a
 * single "value" entry, and failures are logged as warnings. The first login stores a round-trip
 * UTC timestamp in the player's PlayFab user data, and a later session reads it back to report the
 * whole number of calendar days since then.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using com.adjust.sdk;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Game events. The round milestones go to Adjust with the callback ids Match waits for; the rest
/// are PlayFab player events.
/// </summary>
public class Analytics : MonoBehaviour
{
    /// <summary>
    /// Key of the user-data entry that CommenceInitialRetentionLogs writes and
    /// InitialRetentionContinue reads back.
    /// </summary>
    public const string FirstLoginKey = "FirstLoginDate";
    private const string RoundOneToken = "YOUR_ROUND_ONE_TOKEN";
    private const string RoundTwoToken = "YOUR_ROUND_TWO_TOKEN";

    public static class Ads
    {
        public enum Location { MatchEnd }

        public static void Viewed(Location location) => Send("ad_viewed", location);
        public static void Opened(Location location) => Send("ad_opened", location);
        public static void Failed(Location location) => Send("ad_failed", location);
        public static void Clicked(Location location) => Send("ad_clicked", location);
        public static void Closed(Location location) => Send("ad_closed", location);
    }

    public static class EULA
    {
        public static void Accepted(bool accepted) => Send("eula_accepted", accepted);
    }

    public static class AccountInfo
    {
        /// <summary>
        /// These events carry no value, so their body maps "value" to null.
        /// </summary>
        public static void Created() => Send("account_created", null);
        public static void FreshInstall() => Send("fresh_install", null);
    }

    public static void LogAdjustRoundOne() => TrackRound(RoundOneToken, "RoundOneComplete");

    public static void LogAdjustRoundTwo() => TrackRound(RoundTwoToken, "RoundTwoComplete");

    /// <summary>Stores the first login's date with the player's data and logs day 0.</summary>
    public void CommenceInitialRetentionLogs()
    {
        // The "o" format keeps the UTC marker, which the RoundtripKind parse in
        // InitialRetentionContinue restores.
        var data = new Dictionary<string, string> { { FirstLoginKey, DateTime.UtcNow.ToString("o") } };
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = data }, _ => { }, LogError);
        Send("retention_day", 0);
    }

    /// <summary>Logs how many days have passed since the first login.</summary>
    public void InitialRetentionContinue(Dictionary<string, UserDataRecord> userData)
    {
        // Without a stored first login, no day count is sent.
        if (!userData.TryGetValue(FirstLoginKey, out var firstLogin))
        {
            return;
        }

        // Days are counted between calendar dates, not elapsed hours: a first login at 23:00 on
        // the 1st and a session at 01:00 on the 3rd give 2.
        var first = DateTime.Parse(firstLogin.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        Send("retention_day", (DateTime.UtcNow.Date - first.Date).Days);
    }

    private static void TrackRound(string token, string callbackId)
    {
        var adjustEvent = new AdjustEvent(token);
        adjustEvent.setCallbackId(callbackId);
        Adjust.trackEvent(adjustEvent);
    }

    private static void Send(string eventName, object value)
    {
        var request = new WriteClientPlayerEventRequest
        {
            EventName = eventName,
            Body = new Dictionary<string, object> { { "value", value } }
        };
        // A successful write is only logged locally; a failed one goes to LogError.
        PlayFabClientAPI.WritePlayerEvent(request, _ => Debug.Log($"[Analytics] {eventName} {value}"), LogError);
    }

    private static void LogError(PlayFabError error) => Debug.LogWarning(error.GenerateErrorReport());
}
