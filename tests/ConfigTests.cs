/*
 * Checks the rules inside the rank, growth and spawning configs by building each one alone and
 * calling its generators directly. Ranks() returns a rank config whose empty list is filled by
 * GenerateAllLevels, and both tests start from it.
 */
using System.Collections.Generic;
using System.Linq;
using CALDEZO.Tests;
using NUnit.Framework;
using UnityEngine;

public class ConfigTests : EngineTest
{
    static RankConfig Ranks()
    {
        var config = ScriptableObject.CreateInstance<RankConfig>();
        config.ranks = new List<RankConfig.rank>();
        config.GenerateAllLevels();
        return config;
    }

    [Test]
    public void J24_ConfigRules()
    {
        var ranks = Ranks();
        Assert.That(ranks.ranks.Select(r => r.pointsToAquire).Take(3), Is.EqualTo(new[] { 50, 100, 150 }));
        // GetRank returns the first rank whose threshold is above the points. At 120 points the
        // 100 threshold is passed, so the result is the 150 rank.
        Assert.That(ranks.GetRank(120).pointsToAquire, Is.EqualTo(150), "the first rank not yet reached");

        var growth = ScriptableObject.CreateInstance<GrowingThresholds>();
        growth.SetPrivateField(new List<GrowInfo> { new GrowInfo(), new GrowInfo(), new GrowInfo() }, "boatGrowth");
        growth.SetPrivateField(10f, "firstBulletSpeed");
        growth.SetPrivateField(2f, "bulletSpeedIncrement");
        growth.generateBulletSpeeds();
        // Generating twice must give the same speeds, starting at 10 and adding 2 per entry,
        // instead of adding on top of the first run.
        growth.generateBulletSpeeds();
        Assert.That(growth.BoatGrowth.Select(g => g.bulletSpeed), Is.EqualTo(new[] { 10f, 12f, 14f }));

        RadialSpawning spawning = null;
        Engine.Build(() =>
        {
            spawning = Make<RadialSpawning>();
            var sphere = spawning.gameObject.AddComponent<SphereCollider>();
            sphere.center = new Vector3(0, 2, 0);
            sphere.radius = 10;
            spawning.SetPrivateField(sphere, "sphere");
            spawning.SetPrivateField(45, "spacing");
        });
        // With 45-degree spacing, 360 / 45 gives 8 points on a circle of radius 10 at the sphere
        // centre's height of 2. Point 0 lies on +z, and point 2, 90 degrees on, lies on +x.
        var points = spawning.RadialSpawnLocations();
        Assert.That(points, Has.Count.EqualTo(8));
        Assert.That(points[0], Is.EqualTo(new Vector3(0, 2, 10)));
        Assert.That(points[2], Is.EqualTo(new Vector3(10, 2, 0)));
    }

    [Test]
    public void RankThresholdsAndTheTopRank()
    {
        var ranks = Ranks();
        Assert.That(ranks.GetRank(50).pointsToAquire, Is.EqualTo(100), "a reached threshold moves to the next rank");
        Assert.That(ranks.GetRank(5000), Is.SameAs(ranks.ranks.Last()), "past every threshold is the top rank");

        // With 50, the gap grows by 50 each rank: 50 first, then +100 to 150, +150 to 300 and +200
        // to 500.
        ranks.GenerateNewValues(50);
        Assert.That(ranks.ranks.Select(r => r.pointsToAquire).Take(4), Is.EqualTo(new[] { 50, 150, 300, 500 }));
    }
}
