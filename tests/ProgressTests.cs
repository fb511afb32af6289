/*
 * Tests the Progress service outside any scene. BuildServices creates it, InitializeGameData loads
 * or creates the saved values, and single calls are then checked against Prefs, PlayFab user data
 * and inventory, and the achievement table. Cases cover a first install followed by a rerun,
 * merging local and PlayFab data, and the day-streak rules.
 */
using System;
using System.Collections.Generic;
using CALDEZO.IO;
using NUnit.Framework;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class ProgressTests : EngineTest
{
    [Test]
    public void J15_FirstInstallThenALaterRunRegrantsRewardsAndAddsSP()
    {
        BuildServices();
        var progress = Service.Progress;
        // The first run marks the first login, writes experience and sets up the four
        // achievements.
        progress.InitializeGameData();
        Assert.That(Prefs.GetBool("CompletedFirstLogin") && Prefs.HasKey("Experience"));
        Assert.That(progress.Achievements.Keys, Is.EquivalentTo(new[] { AchievementId.SharkScore, AchievementId.AdWatch, AchievementId.PlayAgain, AchievementId.FinishFirst }));

        Prefs.SetInt("Experience", 150);
        Prefs.SetString("Inventory", Progress.NoAdsItemId);
        // A second run reads experience 150 from prefs. SharkScore counts as claimed, and its
        // skin_goblin reward is appended after the existing item in the comma-separated inventory.
        progress.InitializeGameData();
        Assert.That(progress.Experience.Value, Is.EqualTo(150));
        Assert.That(progress.Achievements[AchievementId.SharkScore].claimed);
        Assert.That(Prefs.GetString("Inventory"), Is.EqualTo(Progress.NoAdsItemId + ",skin_goblin"), "the claimed reward is granted again");

        // Adding 40 gives 150 + 40 = 190, records 40 as the last gain and saves the total.
        progress.UpdateExperienceWithScore(40);
        Assert.That(progress.Experience.Value, Is.EqualTo(190));
        Assert.That(PlayerPrefs.GetInt("LastSPGained"), Is.EqualTo(40));
        Assert.That(Prefs.GetInt("Experience"), Is.EqualTo(190));
    }

    [Test]
    public void MergesKeepTheLargerStatsAndJoinBothInventories()
    {
        BuildServices();
        PlayFabHost.AddAccount("device-0001", new Dictionary<string, string>(), "skin_tiger");
        LogIn();
        var progress = Service.Progress;
        progress.InitializeGameData();
        progress.Experience.Value = 300;

        // Local experience 300 beats the remote 200, while the remote 4 first-place wins beat the
        // local value, so each stat keeps the larger.
        progress.MergePrefsAndPlayFab(new Dictionary<string, UserDataRecord>
        {
            { "Experience", new UserDataRecord { Value = "200" } },
            { "FirstPlaceWins", new UserDataRecord { Value = "4" } },
            { "AdsWatched", new UserDataRecord { Value = "0" } },
            { "ConsecutiveDaysPlayed", new UserDataRecord { Value = "1" } },
            { "LongestConsecutiveDaysPlayedStreak", new UserDataRecord { Value = "2" } }
        });
        Assert.That((progress.Experience.Value, progress.FirstPlaceWins.Value), Is.EqualTo((300, 4)));

        // The local skin_bull and the remote skin_tiger are combined in both directions, and two
        // frames let the upload finish.
        Progress.AddInventoryItem("skin_bull");
        progress.MergePlayFabInventory(new List<ItemInstance> { new ItemInstance { ItemId = "skin_tiger" } });
        Engine.Frames(2);
        Assert.That(Progress.InventoryIds, Is.EquivalentTo(new[] { "skin_bull", "skin_tiger" }));
        Assert.That(PlayFabHost.Inventory("device-0001"), Is.EquivalentTo(new[] { "skin_tiger", "skin_bull" }), "a local-only item goes to PlayFab");

        // The upload writes the current stats, including 300 experience, plus a Nickname key.
        progress.UpdatePlayfabUserData();
        Engine.Frames(2);
        Assert.That(PlayFabHost.UserData("device-0001")["Experience"], Is.EqualTo("300"));
        Assert.That(PlayFabHost.UserData("device-0001").ContainsKey("Nickname"));
    }

    /// <summary>
    /// Starting from streak 2 and longest 2: the same day leaves both values, the next day raises
    /// both to 3 and completes PlayAgain, and a three-day gap resets the streak to 0 but keeps the
    /// longest at 2. Today's date is stored in every case.
    /// </summary>
    [TestCase(-1, 2, 2, Description = "no day stored yet: today is stored")]
    [TestCase(0, 2, 2, Description = "the same day")]
    [TestCase(1, 3, 3, Description = "the next day extends the streak and the longest one")]
    [TestCase(3, 0, 2, Description = "a gap restarts the streak at zero")]
    public void ConsecutiveDays(int daysAgo, int streak, int longest)
    {
        BuildServices();
        var progress = Service.Progress;
        progress.InitializeGameData();
        progress.ConsecutiveDaysPlayed.Value = 2;
        progress.LongestConsecutiveDaysPlayedStreak.Value = 2;
        // The date is stored with DateTime.ToString and read back with DateTime.Parse, both in the
        // current culture.
        if (daysAgo >= 0) Prefs.SetString("LastDayPlayed", DateTime.Now.Date.AddDays(-daysAgo).ToString());

        progress.GetConsecutiveDays();
        Assert.That((progress.ConsecutiveDaysPlayed.Value, progress.LongestConsecutiveDaysPlayedStreak.Value), Is.EqualTo((streak, longest)));
        Assert.That(DateTime.Parse(Prefs.GetString("LastDayPlayed")), Is.EqualTo(DateTime.Now.Date));
        Assert.That(progress.Achievements[AchievementId.PlayAgain].claimed, Is.EqualTo(longest == 3));
    }
}
