/*
 * Drives whole matches through the test engine: menu clicks go through Program.Command, time
 * advances with Engine.Frames or Engine.Seconds, and BoltHost plays the remote peers that connect
 * and leave. Each test first reaches a known point with StartMenu, SinglePlayerMatch or
 * BuildServices before it inspects scene objects, the player registry, saved prefs and progress
 * values, so the order of steps inside a test matters. The cases cover match start and leavers, a
 * client losing its server, the clock ending a match, the post-match continue and reward prompts,
 * restart, prize modes and bot difficulty tiers.
 */
using System.Linq;
using CALDEZO.IO;
using NUnit.Framework;
using CALDEZO.Tests;
using UnityEngine;

public class MatchTests : EngineTest
{
    /// <summary>
    /// Returns the replicated PlayerInfo of Player(player), so a test can set or read score and
    /// form directly.
    /// </summary>
    static PlayerInfo Info(int player) => Player(player).state.PlayerInfo;

    [Test]
    public void J08_MatchStartSpawnsEveryoneAndHandlesLeavers()
    {
        StartMenu();
        Program.Command("click HostButton");
        // The frame steps between commands give each step time to take effect before the next one
        // relies on it.
        Engine.Frames(3);
        var client = BoltHost.Connect(new SkinToken { sharkSkin = "Jaws", boatSkin = "RedFishingBoat", pName = "Hooper" });
        Engine.Frames(2);
        Program.Command("click StartButton");
        // UntilMatch advances until the match has started; the two extra frames let the match UI
        // replace the lobby before the checks below.
        UntilMatch();
        Engine.Frames(2);

        Assert.That(BoltHost.Connect(new SkinToken { pName = "Late" }), Is.Null, "late joiners are refused");
        Assert.That(Object.FindObjectsOfType<ServerCallbacks>(), Has.Length.EqualTo(1));
        var players = PlayerObjectRegistry.players;
        // Eight entries in total: the host at index 0, the single client at index 1, and bots in
        // the remaining six slots, as the next two assertions check.
        Assert.That(players, Has.Count.EqualTo(8));
        Assert.That(players[0].character.hasControl && players[1].connection == client && players[1].character.isControlled);
        Assert.That(players.Skip(2).All(p => p.character.name.EndsWith("_Bot")));
        Assert.That(Find("LobbyGeometry"), Is.Null);
        Assert.That(Find("LobbyMusic").GetComponent<AudioSource>().isPlaying, Is.False);
        Assert.That(Find("MatchCanvas").activeSelf && !Find("LobbyCanvas").activeSelf);

        // The character is captured before the disconnect so that Unity's overloaded == can later
        // show it was destroyed, while the list drops from 8 to 7.
        var leaver = players[1].character;
        BoltHost.Disconnect(client);
        Engine.Frames(1);
        Assert.That(leaver == null && players.Count == 7);
    }

    [Test]
    public void AClientThatLosesTheServerGoesBackToTheMenu()
    {
        // A room named Room1234 with one occupant lets the join-by-code flow, using code 1234,
        // connect.
        BoltHost.AddRoom("Room1234", 1);
        StartMenu();
        Program.Command("click JoinButton");
        Program.Command("type CodeField 1234");
        Program.Command("click ConnectButton");
        Engine.Frames(5);
        var match = Find("Match");

        // Dropping the only connection acts as losing the server. After one frame both disconnect
        // panels show; after 3.5 seconds the captured Match object is gone and a new one exists.
        BoltHost.Disconnect(BoltNetwork.connections.Single());
        Engine.Frames(1);
        Assert.That(Find("MatchDisconnected").activeSelf && Find("LobbyDisconnected").activeSelf);
        Engine.Seconds(3.5f);
        Assert.That(match == null && Find("Match") != null, "the menu was loaded again");
    }

    /// <summary>
    /// The match lasts 10 seconds. With scores 50 and 0 the host places first and the test expects
    /// 100 experience and one first-place win; with 50 against 80 it expects 70 and no win.
    /// </summary>
    [TestCase(50, 0, 100, 1)]
    [TestCase(50, 80, 70, 0)]
    public void J13_TheClockEndsTheMatchAndRecordsThePlacement(int hostScore, int botScore, int points, int wins)
    {
        SinglePlayerMatch(10);
        // The timer reads 0:1x or 0:09, depending on whether a second has already passed since the
        // start.
        Assert.That(Text("Timer"), Does.StartWith("0:1").Or.EqualTo("0:09"));
        Info(0).Score = hostScore;
        Info(1).Score = botScore;
        Engine.Seconds(10);

        Assert.That(GameObject.FindGameObjectWithTag("GameData").GetComponent<GameDataEventListener>().IsGameOver);
        Assert.That(Text("Timer"), Is.EqualTo("0:00"));
        // There is one leaderboard row per player. Only the local player's row has its indicator
        // active, and its reward text must match the experience credited.
        var rows = Object.FindObjectsOfType<LeaderboardEntry>();
        Assert.That(rows, Has.Length.EqualTo(8));
        Assert.That(rows.Where(r => r.PlayerIndicator.activeSelf).Select(r => r.ExpReward.text), Is.EqualTo(new[] { points.ToString() }));
        Assert.That(Service.Progress.Experience.Value, Is.EqualTo(points));
        Assert.That(Prefs.GetInt("TotalMatches"), Is.EqualTo(1));
        Assert.That(Service.Progress.FirstPlaceWins.Value, Is.EqualTo(wins));
    }

    [TestCase(false, 1)]
    [TestCase(true, 0)]
    public void J14_ContinueGoesBackToTheMenuWithAnInterstitial(bool noAds, int interstitials)
    {
        // Owning the no-ads item is expected to suppress the interstitial, giving 0 shown instead
        // of 1.
        if (noAds) Progress.InventoryIds.Add(Progress.NoAdsItemId);
        SinglePlayerMatch(1);
        Engine.Seconds(1);
        // This object survives scene loads on its own, so its absence after Continue shows that
        // continuing removes objects tagged InfoDisplay.
        Object.DontDestroyOnLoad(new GameObject("Toast") { tag = "InfoDisplay" });
        var match = Find("Match");
        Program.Command("click ContinueButton");
        Engine.Frames(3);
        Assert.That(match == null && Find("Toast") == null);
        Assert.That(Find("RewardedAdView").activeSelf, "the completed match opens the rewarded prompt");
        Assert.That(IronSource.Agent.InterstitialsShown, Is.EqualTo(interstitials));
    }

    [Test]
    public void RestartShutsBoltDownAndLoadsTheMenu()
    {
        StartMenu();
        // A running server gives the restart something to shut down.
        BoltLauncher.StartServer(-1);
        UnityEngine.UI.Button button = null;
        // Builds a RestartMatchmaking whose private continueButton field holds a new Button,
        // keeping that button in button so the test can press it.
        Engine.Build(() => Make<RestartMatchmaking>().SetPrivateField(button = Make<UnityEngine.UI.Button>(), "continueButton"));
        Engine.Frames(1);
        var match = Find("Match");
        // Submitting shuts Bolt down within the same call, while the menu reload only completes a
        // frame later, when the old Match object is destroyed.
        button.OnSubmit(null);
        Assert.That(BoltNetwork.isRunning, Is.False);
        Engine.Frames(1);
        Assert.That(match == null);
    }

    [Test]
    public void J18_ThePromptAfterAMatchGrantsThePrizeOnce()
    {
        // Flagging a completed match before the menu loads makes the rewarded prompt appear with a
        // 50 prize.
        Match.hasCompletedMatch = true;
        StartMenu();
        Assert.That(Find("RewardedAdView").activeSelf && Text("RewardPrize") == "+ 50");
        Program.Command("click WatchAdButton");
        Engine.Frames(4);
        // Four frames after the ad is watched, 50 experience is credited and one ad is counted.
        Assert.That((Service.Progress.Experience.Value, Service.Progress.AdsWatched.Value), Is.EqualTo((50, 1)));
        Assert.That(Find("RewardedAdView").activeSelf, Is.False);
        Assert.That(Match.hasCompletedMatch, Is.False, "once per completed match");
    }

    [TestCase(RewardedAdManager.PrizeMode.MultiplyWinnings, 120)]
    [TestCase(RewardedAdManager.PrizeMode.RandomRange, 10)]
    [TestCase(RewardedAdManager.PrizeMode.StaticAmount, 50)]
    public void PrizeByMode(RewardedAdManager.PrizeMode mode, int prize)
    {
        BuildServices();
        // With 40 as the last gain and multiplier 3, MultiplyWinnings gives 40 × 3 = 120.
        // RandomRange can only draw 10, because 99 has weight 0. StaticAmount yields 50.
        PlayerPrefs.SetInt("LastSPGained", 40);
        var manager = Service.RewardedAdManager;
        manager.prizeMode = mode;
        manager.prizeMultiplier = 3;
        manager.weightedPrizes = new System.Collections.Generic.List<RewardedAdManager.WeightedPrize> { new RewardedAdManager.WeightedPrize { amount = 10, weight = 2 }, new RewardedAdManager.WeightedPrize { amount = 99, weight = 0 } };
        Assert.That(manager.GetPrize(), Is.EqualTo(prize));
    }

    /// <summary>
    /// Experience below 500, including a negative value, maps to pickup ratio 4; 500 maps to 2.
    /// </summary>
    [TestCase(0, 4)]
    [TestCase(499, 4)]
    [TestCase(500, 2)]
    [TestCase(-10, 4)]
    public void BotDifficultyTiers(int experience, int ratio)
    {
        Assert.That(new Configs().Game.gameData.Match.botDifficulty.GetDifficultySettings(experience).pickupRatio, Is.EqualTo(ratio));
    }
}
