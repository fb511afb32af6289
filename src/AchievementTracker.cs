using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Checks the achievements of a category against the player's stats. One that reaches its amount is
/// marked claimed, grants its reward once and raises AchievementCompleted.
/// </summary>
public class AchievementTracker : MonoBehaviour
{
    public static event Action<AchievementId, float> AchievementCompleted;

    [SerializeField] private AchievementsConfig achievementsConfig;
    [SerializeField] private float alertDuration = 3f;

    /// <summary>Score achievements follow the total experience, which the score was just added to.</summary>
    public void UpdateScoreAchievements(int score) => UpdateCategory("SharkScore", Service.Progress.Experience.Value);

    public void UpdateAdWatchAchievements() => UpdateCategory("AdWatch", Service.Progress.AdsWatched.Value);

    public void UpdateFirstPlaceAchievements() => UpdateCategory("FinishFirst", Service.Progress.FirstPlaceWins.Value);

    public void UpdateDaysAchievements() => UpdateCategory("PlayAgain", Service.Progress.LongestConsecutiveDaysPlayedStreak.Value);

    /// <summary>After a broken streak the shown progress goes back to the current streak; claims stay.</summary>
    public void ResetDaysAchievement()
    {
        foreach (var achievement in InCategory("PlayAgain"))
        {
            var progress = Service.Progress.Achievements[achievement.Id];
            progress.amount = Service.Progress.ConsecutiveDaysPlayed.Value;
            Service.Progress.Achievements[achievement.Id] = progress;
        }
    }

    private void UpdateCategory(string category, int progress)
    {
        foreach (var achievement in InCategory(category))
        {
            if (Service.Progress.Achievements[achievement.Id].claimed)
            {
                continue;
            }

            var completed = achievement.IsCompleted(progress);
            Service.Progress.Achievements[achievement.Id] = new AchievementProgress(completed, Mathf.Min(progress, achievement.Amount));

            if (completed)
            {
                if (!Progress.InventoryIds.Contains(achievement.GetRewardId()))
                {
                    Progress.AddInventoryItem(achievement.GetRewardId());
                }
                AchievementCompleted?.Invoke(achievement.Id, alertDuration);
            }
        }
    }

    private Achievement[] InCategory(string category)
        => achievementsConfig.Achievements.Where(a => a.Id.ToString().Contains(category)).ToArray();
}
