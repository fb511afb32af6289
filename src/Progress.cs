/*
 * Tracks player stats and achievement progress and keeps them in step between local Prefs and
 * PlayFab. InitializeGameData runs first: on a first install it writes default achievements and
 * saves; otherwise it loads stats and inventory from Prefs, rebuilds achievement progress from the
 * stats and grants any claimed rewards missing from the inventory. MergePrefsAndPlayFab and
 * MergePlayFabInventory fold the server copy into the local one, and UpdatePlayfabUserData pushes
 * the stats back. The inventory list and the flags are static, so every instance shares them, and
 * the inventory is persisted as one comma-joined string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PlayFab;
using PlayFab.ClientModels;
using Sirenix.OdinInspector;
using CALDEZO;
using CALDEZO.IO;
using UniRx;
using UnityEngine;

/// <summary>
/// Per-achievement state. GetProgress and GetProgressAlt set claimed to the completion result, not
/// to a player action.
/// </summary>
[Serializable]
public struct AchievementProgress
{
    public bool claimed;
    public int amount;

    public AchievementProgress(bool claimed, int amount)
    {
        this.claimed = claimed;
        this.amount = amount;
    }
}

public class Progress : SerializedMonoBehaviour
{
    [BoxGroup("AchievementsEditor")]
    [SerializeField]
    private Dictionary<AchievementId, AchievementProgress> achievements;
    
    [SerializeField, BoxGroup("AchievementsEditor")]
    private AchievementsConfig achievementsConfig;
    
    /// <summary>
    /// Raised with the item id after each inventory item is added and saved.
    /// </summary>
    public static event Action<string> AddedNewEntry;

    public ReactiveProperty<int> Experience { get; set; } = new ReactiveProperty<int>();

    public ReactiveProperty<int> AdsWatched { get; set; } = new ReactiveProperty<int>();
    
    public ReactiveProperty<int> FirstPlaceWins { get; set; } = new ReactiveProperty<int>();
    
    public ReactiveProperty<int> ConsecutiveDaysPlayed { get; set; } = new ReactiveProperty<int>();
    
    public ReactiveProperty<int> LongestConsecutiveDaysPlayedStreak { get; set; } = new ReactiveProperty<int>();
    
    public Dictionary<AchievementId, AchievementProgress> Achievements { get => achievements; }

    public static string NoAdsItemId { get => "03454_adremoval_micro_tier03"; }

    /// <summary>
    /// Computed on each read from the shared inventory list. It turns true once that id has been
    /// added, for example through AddInventoryItem or LoadInventoryFromPrefs.
    /// </summary>
    public static bool PurchasedNoAds { get => (InventoryIds.Contains(NoAdsItemId)); }
    
    static System.Action<UpdateUserDataResult> updateUserDataResultCallback;
    static System.Action<PlayFabError> playFabErrorCallback;

    public static bool HasFirstPlayFabLogin = false;
    public static List<string> InventoryIds = new List<string>();
    /// <summary>
    /// Starts true and is cleared only by InitializeGameData, when the first-login key already
    /// exists.
    /// </summary>
    public static bool IsFirstInstall = true;
    
    /// <summary>
    /// Appends without checking for duplicates, then rewrites the whole saved inventory string and
    /// notifies subscribers. The callers in this class check Contains before calling.
    /// </summary>
    public static void AddInventoryItem(string entry)
    {
        Progress.InventoryIds.Add(entry);

        Debug.Log($"((((((((((((((((((((((((((((((( Added Item {entry} )))))))))))))))))))))))))))");

        SaveInventoryToPrefs();

        AddedNewEntry?.Invoke(entry);
    }

    public void InitializeGameData()
    {
        // A first launch is detected by the CompletedFirstLogin key being absent. The key is
        // written at once, so every later call takes the load branch.
        var justInstalled = !Prefs.HasKey("CompletedFirstLogin");
        if (justInstalled)
        {
            Prefs.SetBool("CompletedFirstLogin", true);

            // Every id except None starts unclaimed at 0. SaveStats then stores the current
            // counter values.
            achievements = WriteDefaultAchievements();

            Debug.Log(" <color=green><<<<<<<<<<<<<<<<<< THIS RAN >>>>>>>>>>>>>> </color>");
            SaveStats();
        }
        else
        {
            IsFirstInstall = false;
            LoadInventoryFromPrefs();
            Debug.Log($"Prefs EXP " + Prefs.GetInt("Experience"));
            Experience.Value = Prefs.GetInt("Experience");
            Debug.Log($"EXP " + Experience.Value);
            FirstPlaceWins.Value = Prefs.GetInt("FirstPlaceWins");
            AdsWatched.Value = Prefs.GetInt("AdsWatched");
            ConsecutiveDaysPlayed.Value = Prefs.GetInt("ConsecutiveDaysPlayed");
            LongestConsecutiveDaysPlayedStreak.Value = Prefs.GetInt("LongestConsecutiveDaysPlayedStreak");
            
            // Achievement progress is not stored; it is rebuilt from the counters just loaded. The
            // reward check comes afterwards because it needs both the rebuilt achievements and the
            // loaded inventory.
            achievements = GetAchievementsFromStats();

            CheckForMissingAchievementRewards();
        }
    }

    /// <summary>
    /// Writes only the five counters. Achievement progress is rebuilt from them on load, and the
    /// inventory is saved by SaveInventoryToPrefs.
    /// </summary>
    public void SaveStats()
    {
        Prefs.SetInt("Experience", Experience.Value);
        Prefs.SetInt("FirstPlaceWins", FirstPlaceWins.Value);
        Prefs.SetInt("AdsWatched", AdsWatched.Value);
        Prefs.SetInt("ConsecutiveDaysPlayed", ConsecutiveDaysPlayed.Value);
        Prefs.SetInt("LongestConsecutiveDaysPlayedStreak", LongestConsecutiveDaysPlayedStreak.Value);
    }

    /// <summary>
    /// The score is added to Experience, which is also the counter that SharkScore achievements
    /// read. For example, Experience 120 plus a score of 30 gives 150, which is saved before the
    /// tracker is told about the 30. The gain itself is kept as LastSPGained.
    /// </summary>
    public void UpdateExperienceWithScore(int score)
    {
        Debug.LogWarning($"GRANTING PLAYER {score} SP");
    
        Prefs.SetInt("LastSPGained", score);
        
        Experience.Value += score;
    
        SaveStats();
    
        Service.AchievementTracker.UpdateScoreAchievements(score);
    }

    /// <summary>
    /// For each configured achievement that is already claimed, adds its reward id back when the
    /// inventory lacks it. Indexing achievements by a config id throws KeyNotFoundException if that
    /// id is absent from the rebuilt dictionary.
    /// </summary>
    private void CheckForMissingAchievementRewards()
    {
        foreach (var achievement in achievementsConfig.Achievements)
        {
            string reward = achievement.GetRewardId();
            if (achievements[achievement.Id].claimed && !Progress.InventoryIds.Contains(reward))
            {
                Progress.AddInventoryItem(reward);
            }
        }
    }
    
    /// <summary>
    /// Replaces the shared list with the saved string split on commas, the reverse of
    /// SaveInventoryToPrefs. Item ids therefore cannot contain commas.
    /// </summary>
    public void LoadInventoryFromPrefs()
    {
        Progress.InventoryIds.Clear();
        Progress.InventoryIds.AddRange(Prefs.GetString("Inventory").Split(','));
    }

    /// <summary>
    /// Each counter keeps the larger of the local and server values, so progress made on either
    /// side survives; for example, local Experience 500 and server 300 stays 500. Achievements are
    /// then rebuilt from the merged counters and saved locally only; nothing is sent to PlayFab
    /// here.
    /// </summary>
    public void MergePrefsAndPlayFab(Dictionary<string, UserDataRecord> userData)
    {
        Debug.Log($"PREFS EXP = {Experience.Value}");
        
        Debug.Log(" <color=red><<<<<<<<<<<<<<<<<< THIS RAN >>>>>>>>>>>>>> </color>");
        MergeStat(userData, "Experience", Experience);
        MergeStat(userData, "FirstPlaceWins", FirstPlaceWins);
        MergeStat(userData, "AdsWatched", AdsWatched);
        MergeStat(userData, "ConsecutiveDaysPlayed", ConsecutiveDaysPlayed);
        MergeStat(userData, "LongestConsecutiveDaysPlayedStreak", LongestConsecutiveDaysPlayedStreak);

        Debug.Log($"PREFS EXP AFTER MERGE = {Experience.Value}");

        achievements = GetAchievementsFromStats();

        SaveStats();
    }

    /// <summary>
    /// userData must contain every key and hold an integer string for it, because the indexer and
    /// int.Parse throw otherwise.
    /// </summary>
    void MergeStat(Dictionary<string, UserDataRecord> userData, string playFabKey, ReactiveProperty<int> prop)
    {
        int playFabValue = int.Parse(userData[playFabKey].Value);
        prop.Value = Mathf.Max(prop.Value, playFabValue);
    }

    //Called after the inventory grab, comparing pref ids with playfab ones 
    public void MergePlayFabInventory(List<ItemInstance> inventoryItems)
    {
        // Local ids the server lacks are collected and granted through Service.Purchasing.
        // List.Remove drops only one occurrence for each server item.
        var missingItems = new List<string>(Progress.InventoryIds);
        foreach(var item in inventoryItems)
        {
            missingItems.Remove(item.ItemId);
        }

        if(missingItems.Count > 0)
        {
            Service.Purchasing.GrantItems(missingItems.ToArray());
        }

        // Server items missing locally are then added one by one, and each addition saves and
        // raises AddedNewEntry. The final save covers the case where nothing was added.
        foreach(var item in inventoryItems)
        {
            if(!Progress.InventoryIds.Contains(item.ItemId))
                Progress.AddInventoryItem(item.ItemId);
        }

        SaveInventoryToPrefs();
    }

    /// <summary>
    /// A null success callback becomes a no-op and a null error callback becomes a warning log, so
    /// PlayFab always receives both. It sends the five counters as strings, under the same keys
    /// MergeStat reads back, plus the saved Nickname.
    /// </summary>
    public void UpdatePlayfabUserData(System.Action<UpdateUserDataResult> result = null, System.Action<PlayFabError> error = null)
    {
        if(result == null) result = delegate (UpdateUserDataResult r) { };
        if(error == null) error = delegate (PlayFabError e)
            {
                Debug.LogWarning(e.GetFormattedError());
            };

        var data = new Dictionary<string, string>();

        data.Add("Experience", Experience.Value.ToString());
        data.Add("FirstPlaceWins", FirstPlaceWins.Value.ToString());
        data.Add("AdsWatched", AdsWatched.Value.ToString());
        data.Add("ConsecutiveDaysPlayed", ConsecutiveDaysPlayed.Value.ToString());
        data.Add("LongestConsecutiveDaysPlayedStreak", LongestConsecutiveDaysPlayedStreak.Value.ToString());
        data.Add("Nickname", Prefs.GetString("Nickname"));

        var request = new UpdateUserDataRequest()
        {
            Data = data
        };

        PlayFabClientAPI.UpdateUserData(
            request,
            result,
            error
        );
    }
    
    /// <summary>
    /// Compares calendar dates, with the time of day dropped by .Date, to update the daily streak.
    /// The first call only stores today's date. For example, last played day N and now day N+1
    /// gives 1, which increments the streak; now day N+3 gives 3, which resets it to 0; the same
    /// day returns early without syncing.
    /// </summary>
    public void GetConsecutiveDays()
    {
        const string kLastDayPlayedKey = "LastDayPlayed";
        var lastDayPlayed = default(System.DateTime);
        
        if(Prefs.HasKey(kLastDayPlayedKey))
        {
            // The date is stored with DateTime.ToString and read back with DateTime.Parse, both
            // using the current culture, so the saved text must parse on the same device.
            lastDayPlayed = System.DateTime.Parse(Prefs.GetString(kLastDayPlayedKey));
        }
        else
        {
            lastDayPlayed = System.DateTime.Now.Date;
            Prefs.SetString(kLastDayPlayedKey, lastDayPlayed.ToString());
            return;
        }
    
        var now = System.DateTime.Now.Date;
    
        var daysSinceLastPlay = (now - lastDayPlayed).Days;
    
        Debug.LogWarning($"Now is {now}  --- Last Day Played is {lastDayPlayed} --- Days since last play: {daysSinceLastPlay}");

        if(daysSinceLastPlay < 1)//If day hasn't passed since last play, just return 
            return;
        
        if(daysSinceLastPlay == 1)//One consecutive day -> Increment counter
        {
            ConsecutiveDaysPlayed.Value++;//Increment counter
            
            Prefs.SetInt("ConsecutiveDaysPlayed", ConsecutiveDaysPlayed.Value);
            Prefs.SetString(kLastDayPlayedKey, now.ToString());
            
            
            // The longest streak grows by one only when the current streak passes it, so it equals
            // the current streak while a new record is being set. The days achievements are
            // updated only in that case.
            if(ConsecutiveDaysPlayed.Value > LongestConsecutiveDaysPlayedStreak.Value)
            {
                LongestConsecutiveDaysPlayedStreak.Value++;

                Prefs.SetInt("LongestConsecutiveDaysPlayedStreak", LongestConsecutiveDaysPlayedStreak.Value);

                Service.AchievementTracker.UpdateDaysAchievements();
            }
        }
        else if(daysSinceLastPlay > 1)//If more than one day passed, we need to reset counters
        {
            // A reset clears the current streak only; LongestConsecutiveDaysPlayedStreak keeps its
            // value.
            Service.AchievementTracker.ResetDaysAchievement();

            ConsecutiveDaysPlayed.Value = 0;
            Prefs.SetInt("ConsecutiveDaysPlayed", 0);
            Prefs.SetString(kLastDayPlayedKey, now.ToString());
        }

        // Reached on both the increment and the reset paths, so every change of day is pushed to
        // PlayFab.
        Service.Progress.UpdatePlayfabUserData();
    }
    
    private Dictionary<AchievementId, AchievementProgress> WriteDefaultAchievements()
    {
        var achievements = new Dictionary<AchievementId, AchievementProgress>();
        
        var allIds = Enum.GetValues(typeof(AchievementId));
        
        foreach(AchievementId id in allIds)
        {
            //Ignoring default id
            if(id == AchievementId.None)
            {
                continue;
            }

            achievements.Add(id, new AchievementProgress(false, 0));
        }

        return achievements;
    }

    /// <summary>
    /// Chooses the counter for each id by a substring of its enum name, checked in order:
    /// SharkScore reads Experience, AdWatch reads AdsWatched, PlayAgain reads both streak counters,
    /// and FinishFirst reads FirstPlaceWins. A name that matches none is logged and left out of the
    /// dictionary.
    /// </summary>
    private Dictionary<AchievementId, AchievementProgress> GetAchievementsFromStats()
    {
        var achievements = new Dictionary<AchievementId, AchievementProgress>();

        var allIds = Enum.GetValues(typeof(AchievementId))
            .Cast<AchievementId>()
            .ToArray();

        for(var i = 0; i < allIds.Length; i++)
        {
            if(allIds[i] == AchievementId.None)
            {
                continue;
            }

            var idString = allIds[i].ToString();

            if(idString.Contains("SharkScore"))
            {
                achievements.Add(allIds[i], GetProgress(allIds[i], Experience.Value));
            }
            else if(idString.Contains("AdWatch"))
            {
                achievements.Add(allIds[i], GetProgress(allIds[i], AdsWatched.Value));
            }
            else if(idString.Contains("PlayAgain"))
            {
                achievements.Add(allIds[i], GetProgressAlt(allIds[i], ConsecutiveDaysPlayed.Value, LongestConsecutiveDaysPlayedStreak.Value));
            }
            else if(idString.Contains("FinishFirst"))
            {
                achievements.Add(allIds[i], GetProgress(allIds[i], FirstPlaceWins.Value));
            }
            else
            {
                Debug.LogError("Tried to read an achievement with an unknown type");
            }
        }

        return achievements;
    }

    /// <summary>
    /// Completion is judged on the longest streak, but amount shows the current streak until the
    /// achievement is completed, then its full Amount. For example, a current streak of 2 whose
    /// longest streak completes it stores Amount and claimed true. GetWithId returns null for an id
    /// missing from the config, so the next line then throws.
    /// </summary>
    private AchievementProgress GetProgressAlt(AchievementId id, int progress, int altProgress)
    {
        var achievement = achievementsConfig.GetWithId(id);

        bool completed = achievement.IsCompleted(altProgress);

        return new AchievementProgress()
        {
            amount = completed ? achievement.Amount : progress,
            claimed = completed
        };
    }

    /// <summary>
    /// amount is capped at the achievement's Amount; for example, Experience 380 against an Amount
    /// of 200 stores 200.
    /// </summary>
    private AchievementProgress GetProgress(AchievementId id, int progress)
    {
        var achievement = achievementsConfig.GetWithId(id);

        return new AchievementProgress()
        {
            amount = Mathf.Min(progress, achievement.Amount),
            claimed = achievement.IsCompleted(progress)
        };
    }

    /// <summary>
    /// Joins the ids with commas and no trailing separator, so the list a, b is saved as "a,b".
    /// </summary>
    public static void SaveInventoryToPrefs()
    {
        var sb = new StringBuilder();
        for (int i = 0; i < Progress.InventoryIds.Count; i++)
        {
            sb.Append(Progress.InventoryIds[i]);
            if (i < Progress.InventoryIds.Count - 1)
            {
                sb.Append(',');
            }
        }
        Prefs.SetString("Inventory", sb.ToString());
    }
}
