/*
 * Drives the achievement tracker through the progress service and checks that each achievement
 * completes once, grants its reward, ends up claimed, shows a queued on-screen alert, and keeps
 * its claim when a day streak breaks. Most tests build only the services. The alert test starts
 * the full menu so that the alert UI exists.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using UnityEngine;

public class AchievementTests : EngineTest
{
    [Test]
    public void J16_AchievementsCompleteOnceAndGrantTheirReward()
    {
        BuildServices();
        Service.Progress.InitializeGameData();
        var completed = new List<AchievementId>();
        // Completions are collected in the order they fire, and the later equality checks depend
        // on that order as well as on membership.
        AchievementTracker.AchievementCompleted += (id, duration) => completed.Add(id);

        Service.Progress.UpdateExperienceWithScore(60);
        Assert.That(completed, Is.Empty);
        // One score of 60 does not complete the shark-score achievement, but three do, and the
        // list must then hold it exactly once rather than once per later call.
        Service.Progress.UpdateExperienceWithScore(60);
        Service.Progress.UpdateExperienceWithScore(60);
        Assert.That(completed, Is.EqualTo(new[] { AchievementId.SharkScore }), "once");
        // The reward skin must be added to the inventory a single time, even though the score
        // keeps rising after completion.
        Assert.That(Progress.InventoryIds.Count(id => id == "skin_goblin"), Is.EqualTo(1));

        // Each counter is set to the amount its achievement needs, then its matching update method
        // is called, and completions must follow the order of those calls.
        Service.Progress.AdsWatched.Value = 3;
        Service.AchievementTracker.UpdateAdWatchAchievements();
        Service.Progress.FirstPlaceWins.Value = 1;
        Service.AchievementTracker.UpdateFirstPlaceAchievements();
        Service.Progress.LongestConsecutiveDaysPlayedStreak.Value = 3;
        Service.AchievementTracker.UpdateDaysAchievements();
        Assert.That(completed, Is.EqualTo(new[] { AchievementId.SharkScore, AchievementId.AdWatch, AchievementId.FinishFirst, AchievementId.PlayAgain }));
        Assert.That(Service.Progress.Achievements.Values.All(p => p.claimed));
    }

    [Test]
    public void AlertsQueueWithTheirTextAndReward()
    {
        StartMenu();
        // A score of 150 completes shark-score before the ad achievement, so two alerts queue: the
        // score alert shows now and the ad alert follows when the first one's time is up.
        Service.Progress.UpdateExperienceWithScore(150);
        Service.Progress.AdsWatched.Value = 3;
        Service.AchievementTracker.UpdateAdWatchAchievements();
        Assert.That(Find("AchievementAlert").activeSelf);
        Assert.That(Text("AchievementText"), Is.EqualTo("Earn SP in matches"));
        Assert.That(Find("AchievementModel").transform.GetChild(0).name, Is.EqualTo("RewardSkin(Clone)"));
        // 3.1 seconds passes one alert's display time, so the next queued alert replaces it, and a
        // second 3.1 seconds empties the queue and hides the alert.
        Engine.Seconds(3.1f);
        Assert.That(Text("AchievementText"), Is.EqualTo("Watch rewarded videos"), "the queued alert follows");
        Engine.Seconds(3.1f);
        Assert.That(Find("AchievementAlert").activeSelf, Is.False);
    }

    [Test]
    public void BrokenStreakShowsTheCurrentStreakAndKeepsTheClaim()
    {
        BuildServices();
        Service.Progress.InitializeGameData();
        Service.Progress.LongestConsecutiveDaysPlayedStreak.Value = 3;
        Service.AchievementTracker.UpdateDaysAchievements();
        Service.Progress.ConsecutiveDaysPlayed.Value = 1;
        // With the current streak dropped to 1, the entry keeps its claimed flag but its count
        // follows the current streak, not the longest one.
        Service.AchievementTracker.ResetDaysAchievement();
        Assert.That(Service.Progress.Achievements[AchievementId.PlayAgain], Is.EqualTo(new AchievementProgress(true, 1)));
    }

    [Test]
    public void AchievementLookupById()
    {
        var config = new Configs().Achievements;
        Assert.That(config.GetWithId(AchievementId.AdWatch).Amount, Is.EqualTo(3));
        // An id with no config entry returns null rather than throwing.
        Assert.That(config.GetWithId(AchievementId.None), Is.Null);
    }
}
