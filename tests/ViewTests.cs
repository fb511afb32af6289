/*
 * Checks two UI views that react to data. ExperienceView shows the player's experience and the
 * matching rank icon, and it updates when the reactive Experience value changes.
 * StatWithProgressBar reads one stat from an inventory item's custom data into its texts and a
 * progress bar.
 */
using System.Collections.Generic;
using CALDEZO.PlayFabInventory;
using CALDEZO.Tests;
using NUnit.Framework;
using PlayFab.ClientModels;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ViewTests : EngineTest
{
    [Test]
    public void J25_ExperienceAndStatViewsFollowTheirValues()
    {
        BuildServices();
        Service.Progress.InitializeGameData();
        // With experience at 120, the view should pick the third generated rank, index 2, and show
        // its icon.
        Service.Progress.Experience.Value = 120;
        var ranks = ScriptableObject.CreateInstance<RankConfig>();
        ranks.ranks = new List<RankConfig.rank>();
        ranks.GenerateAllLevels();
        // Each rank gets its own Sprite so the icon check can compare by reference.
        ranks.ranks.ForEach(r => r.rankIcon = new Sprite());
        ExperienceView view = null;
        Engine.Build(() =>
        {
            view = Make<ExperienceView>();
            view.config = ranks;
            view.experienceBarText = view.gameObject.AddComponent<TextMeshProUGUI>();
            view.levelIcon = Make<Image>("RankIcon");
        });
        Engine.Frames(1);
        Assert.That(view.experienceBarText.text, Is.EqualTo("120"));
        Assert.That(view.levelIcon.sprite, Is.SameAs(ranks.ranks[2].rankIcon));
        Service.Progress.Experience.Value = 200;
        // The text changes with no frame advanced, because the view follows the reactive value
        // directly.
        Assert.That(view.experienceBarText.text, Is.EqualTo("200"));

        var boat = new ItemId { id = "RedFishingBoat" };
        StatWithProgressBar stat = null;
        Engine.Build(() =>
        {
            stat = Make<StatWithProgressBar>();
            var inventory = stat.gameObject.AddComponent<Inventory>();
            // The custom data holds the stat as Speed for the level, SpeedValue, and
            // SpeedMaxLevel, all as strings.
            inventory.items[boat] = new ItemInstance { ItemId = boat.id, CustomData = new Dictionary<string, string> { { "Speed", "3" }, { "SpeedValue", "24" }, { "SpeedMaxLevel", "5" } } };
            stat.SetPrivateField(inventory, "inventory");
            stat.statKey = "Speed";
            stat.statName = Make<Text>("Name");
            stat.statValue = Make<Text>("Value");
            stat.statLevel = Make<Text>("Level");
            stat.statMaxLevel = Make<Text>("Max");
            stat.statProgress = Make<Slider>("Bar");
        });
        stat.Init(new ReactiveProperty<ItemId>(boat));
        Assert.That(new[] { stat.statName.text, stat.statLevel.text, stat.statValue.text, stat.statMaxLevel.text }, Is.EqualTo(new[] { "Speed", "3", "24", "5" }));
        // Level 3 of a maximum of 5 gives 3 / 5 = 0.6 on the bar.
        Assert.That(stat.statProgress.value, Is.EqualTo(0.6f).Within(1e-5));
    }
}
