/*
 * Unit tests for Achievement. A one-time setup builds an achievement asset with a five-entry level
 * table and attaches a reward asset with its own table, both injected by field name through
 * SetPrivateField. The test then checks IsCompleted.
 */
using NUnit.Framework;
using CALDEZO.Tests;
using UnityEngine;

public class Achievements
{
    private Achievement achievement;

    [OneTimeSetUp]
    public void Setup()
    {
        var levels = new int[] { 10, 20, 50, 100, 200 };
        achievement = ScriptableObject.CreateInstance<Achievement>();
        achievement.SetPrivateField(levels, "amountByLevel");

        var rewardSO = ScriptableObject.CreateInstance<AchievementReward>();
        var rewardLevels = new int[] { 100, 200, 500, 1000, 2000 };

        rewardSO.SetPrivateField(rewardLevels, "amountByLevel");

        achievement.SetPrivateField(rewardSO, "reward");
    }

    [Test]
    public void IsCompletedWorks()
    {
        // Both 380 and 400 lie above the highest level in the table, which is 200.
        Assert.That(achievement.IsCompleted(380));
        Assert.That(achievement.IsCompleted(400));
    }

    [OneTimeTearDown]
    public void TearDown()
    {
        achievement = null;
    }
}
