/*
 * Follows the path from the consent scene into the menu, and the account setup the menu performs
 * at start. PlayFabHost serves title data, user data, inventories and events for the device, and
 * Prefs holds the local flags the menu writes. Each test seeds these before StartMenu or a scene
 * load and checks them afterwards. Further cases reload the menu to check for leftover handlers,
 * run without PlayFab reachable, and follow the nickname from the input field into prefs and the
 * Bolt connect token.
 */
using System.Linq;
using System.Text.Json;
using CALDEZO.IO;
using Helpshift;
using NUnit.Framework;
using PlayFab;
using UnityEngine;

public class MenuTests : EngineTest
{
    [Test]
    public void J01_ConsentGatesTheMenuOnce()
    {
        Scenes.Register(new Configs());
        Engine.LoadScene(Scenes.Consent);
        Engine.Frames(2);
        Assert.That(Find("LegalNotice").activeSelf);
        Program.Command("click AcceptButton");
        Assert.That(Prefs.HasKey("Consented"), Is.False, "Accept waits for the tick");

        Program.Command("click ConsentToggle");
        Program.Command("click AcceptButton");
        // The saved flag and the static acceptance flag are set at once, but the menu scene only
        // loads after more than 0.4 and at most 0.6 seconds.
        Assert.That(Prefs.GetBool("Consented") && GDPRAcceptance.Accepted);
        Engine.Seconds(0.4f);
        Assert.That(Engine.ActiveScene, Is.EqualTo(Scenes.Consent));
        Engine.Seconds(0.2f);
        Assert.That(Engine.ActiveScene, Is.EqualTo(Scenes.Menu));

        // On a second launch the stored consent skips the notice, and the menu still follows
        // within 0.6 seconds.
        Engine.LoadScene(Scenes.Consent);
        Assert.That(Find("LegalNotice").activeSelf, Is.False, "a later launch skips the notice");
        Engine.Seconds(0.6f);
        Assert.That(Engine.ActiveScene, Is.EqualTo(Scenes.Menu));
    }

    [Test]
    public void J02_MenuStartSignsInAndSetsUpTheAccount()
    {
        GDPRAcceptance.Accepted = true;
        // With six total matches the round-one flag is expected; the next test uses thirty and
        // expects round two instead.
        Prefs.SetInt("TotalMatches", 6);
        var configs = new Configs();
        // Round-tripping GameData through System.Text.Json with fields included yields a separate
        // object, so changing matchTime on it leaves the local configs at their own value until
        // the title data is applied.
        var remote = JsonSerializer.Deserialize<GameData>(JsonSerializer.Serialize(configs.Game.gameData, new JsonSerializerOptions { IncludeFields = true }), new JsonSerializerOptions { IncludeFields = true });
        remote.Match.matchTime = 90;
        PlayFabHost.SetTitleData("GameData", JsonSerializer.Serialize(remote, new JsonSerializerOptions { IncludeFields = true }));
        StartMenu(configs);

        Assert.That(Service.Purchasing.IsInitialized() && Account.isLoggedIn);
        // The accepted EULA is sent as exactly one event, after which the static flag is cleared.
        Assert.That(PlayFabHost.Events("device-0001").Count(e => e == "eula_accepted"), Is.EqualTo(1));
        Assert.That(GDPRAcceptance.Accepted, Is.False, "reported once");
        Assert.That(PlayFabHost.Events("device-0001"), Does.Contain("account_created").And.Contain("retention_day"));
        Assert.That(HelpshiftSdk.getInstance().User.Identifier, Is.EqualTo("device-0001"));
        Assert.That(PlayFabHost.UserData("device-0001").Keys, Does.Contain("Experience").And.Contain(Analytics.FirstLoginKey));
        Assert.That(Prefs.GetBool("HasFirstPlayFabLogin") && Prefs.HasKey("First5") && Prefs.HasKey("LastDayPlayed"));
        Assert.That(Prefs.GetBool("RoundOneComplete"), "Adjust answered the round-one event");
        Assert.That(configs.Game.gameData.Match.matchTime, Is.EqualTo(90), "title data replaced the local game data");
    }

    [Test]
    public void AnExistingAccountIsMergedAndLaterRoundsComeFirst()
    {
        // An existing account with 700 experience and skin_tiger is loaded into progress. With 30
        // matches only the round-two flag is set, and no account_created event is sent.
        Prefs.SetInt("TotalMatches", 30);
        PlayFabHost.AddAccount("device-0001", new System.Collections.Generic.Dictionary<string, string>
        {
            { "Experience", "700" }, { "FirstPlaceWins", "2" }, { "AdsWatched", "1" }, { "ConsecutiveDaysPlayed", "0" },
            { "LongestConsecutiveDaysPlayedStreak", "1" }, { Analytics.FirstLoginKey, System.DateTime.UtcNow.AddDays(-3).ToString("o") }
        }, "skin_tiger");
        StartMenu();
        Assert.That(Service.Progress.Experience.Value, Is.EqualTo(700));
        Assert.That(Progress.InventoryIds, Does.Contain("skin_tiger"));
        Assert.That(Prefs.GetBool("RoundTwoComplete") && !Prefs.HasKey("RoundOneComplete"));
        Assert.That(PlayFabHost.Events("device-0001"), Does.Not.Contain("account_created"));
    }

    [Test]
    public void AReloadedMenuLeavesNoHandlersOfTheOldOne()
    {
        StartMenu();
        // Loading Menu again replaces the scene. With PlayFab unreachable, one login must log the
        // missing title data exactly once, showing the old menu's handlers no longer fire.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        Engine.Frames(2);
        PlayFabHost.Reachable = false;
        LogIn();
        Assert.That(Engine.Log.Count(l => l.Contains("Title data was not recieved")), Is.EqualTo(1), "only the live menu hears the title data");
    }

    [Test]
    public void WithoutPlayFabTheMenuStillChecksTheDaysAfterThreeSeconds()
    {
        PlayFabHost.Reachable = false;
        Configs.SeedTitleData();
        Prefs.SetBool("Consented", true);
        Scenes.Register(new Configs());
        Engine.LoadScene(Scenes.Consent);
        // With consent stored and PlayFab unreachable, the day check has not run after two seconds
        // but has run by four, while the account stays logged out.
        Engine.Seconds(2);
        Assert.That(Prefs.HasKey("LastDayPlayed"), Is.False);
        Engine.Seconds(2);
        Assert.That(Prefs.HasKey("LastDayPlayed") && !Account.isLoggedIn);
        Assert.That(Engine.Log, Does.Contain("Error: Error: Title data was not recieved"));
    }

    [Test]
    public void J03_NicknameIsStoredRefreshedAndSent()
    {
        var configs = new Configs();
        // Chance 0 makes quick play look for an existing room, here QuickRoom.
        configs.Game.gameData.MatchMaking.randomServerChance = 0;
        StartMenu(configs);
        Program.Command("type NameField Quint");
        // Typing stores the name in prefs and in the static Match.nickname at once.
        Assert.That((Prefs.GetString("Nickname"), Match.nickname), Is.EqualTo(("Quint", "Quint")));

        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        // After a reload the field is filled from the stored nickname.
        Engine.Frames(2);
        Assert.That(Find("NameField").GetComponent<TMPro.TMP_InputField>().text, Is.EqualTo("Quint"));

        BoltHost.AddRoom("QuickRoom", 1);
        Find("Match").GetComponent<Matchmaking>().StartQuickMatchmaking();
        // RunUntil stops as soon as a connection exists, with 2 as its limit; the token sent to
        // the room then carries the typed name.
        Engine.RunUntil(() => BoltNetwork.connections.Any(), 2);
        var token = (SkinToken)BoltNetwork.connections.Single().ConnectToken;
        Assert.That(token.pName, Is.EqualTo("Quint"));
    }
}
