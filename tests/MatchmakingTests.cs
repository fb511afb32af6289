/*
 * Exercises the menu's matchmaking flows (quick play, hosting a private room, joining by code and
 * the local debug server) by clicking menu buttons while BoltHost provides rooms and clients.
 * Quick play is steered by randomServerChance: Chance writes it into a fresh Configs before the
 * menu loads. The tests use 0 to look for an existing room and 1 to host and wait for clients.
 * Assertions read Bolt's network state, the session list, the player registry and status texts,
 * and the lobby list is read through the TransformExtensions children helper.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;

public class MatchmakingTests : EngineTest
{
    /// <summary>
    /// Sets the quick-play random server chance on a new Configs, starts the menu with it and
    /// returns what StartMenu gives back.
    /// </summary>
    static Configs Chance(float randomServerChance)
    {
        var configs = new Configs();
        configs.Game.gameData.MatchMaking.randomServerChance = randomServerChance;
        return StartMenu(configs);
    }

    /// <summary>
    /// Skips the first child of ConnectedPlayers and returns each remaining child's text in child
    /// order, so an empty lobby yields an empty array.
    /// </summary>
    static string[] LobbyNames() => Find("ConnectedPlayers").transform.children().Skip(1).Select(t => t.GetComponent<TMPro.TMP_Text>().text).ToArray();

    [Test]
    public void J04_QuickPlayWithNoRoomFallsBackToSinglePlayer()
    {
        Chance(0);
        Program.Command("click QuickPlayButton");
        // Right after the click the game is a Bolt client showing the loading screen. When no room
        // is found it becomes a server with no connections, and the registry fills to MaxPlayers.
        Assert.That(BoltNetwork.isClient && Find("LoadingScreen").activeSelf);
        UntilMatch();
        Assert.That(BoltNetwork.isServer && !BoltNetwork.connections.Any());
        Assert.That(PlayerObjectRegistry.players, Has.Count.EqualTo(Matchmaking.MaxPlayers));
        Engine.Frames(2);
        Assert.That(Find("LobbyCanvas").activeSelf, Is.False, "the match UI took over");
    }

    [Test]
    public void AQuickClientJoinsTheFirstOpenQuickRoom()
    {
        // Room1234 does not carry the quick name and QuickFull already holds eight, so QuickOpen
        // is joined; its count rising from 3 to 4 shows this client took a slot.
        BoltHost.AddRoom("Room1234", 1);
        BoltHost.AddRoom("QuickFull", 8);
        BoltHost.AddRoom("QuickOpen", 3);
        Chance(0);
        Program.Command("click QuickPlayButton");
        Engine.Frames(5);
        Assert.That(BoltNetwork.SessionList.Single(s => s.Value.HostName == "QuickOpen").Value.ConnectionsCurrent, Is.EqualTo(4));
        Assert.That(BoltNetwork.isClient && BoltNetwork.connections.Count() == 1);
    }

    [TestCase(false)]
    [TestCase(true)]
    public void AQuickHostWaitsThenPlaysWithItsClientsOrAlone(bool clientJoins)
    {
        Chance(1);
        Program.Command("click QuickPlayButton");
        // After 1.5 s the host shows a countdown. Five more seconds still fall inside it, so no
        // GameData exists yet. Whether a client joined decides if the match has one connected
        // player or none.
        Engine.Seconds(1.5f);
        Assert.That(Text("ClientStatus"), Does.StartWith("Time Left: "));
        if (clientJoins) BoltHost.Connect(new SkinToken { pName = "Hooper" });
        Engine.Seconds(5);
        Assert.That(GameObject.FindGameObjectWithTag("GameData"), Is.Null, "still searching");
        UntilMatch();
        Assert.That(PlayerObjectRegistry.players.Count(p => p.connection != null), Is.EqualTo(clientJoins ? 1 : 0));
        Assert.That(BoltNetwork.connections.Any(), Is.EqualTo(clientJoins));
    }

    [Test]
    public void QuickPlayStoppedWhileSearchingStartsNoMatch()
    {
        Chance(1);
        Program.Command("click QuickPlayButton");
        Engine.Seconds(1.5f);
        // Stopping during the countdown must leave Bolt stopped and no match started, even after
        // the wait has passed.
        Find("Match").GetComponent<Matchmaking>().StopMatchmaking();
        Engine.Seconds(5);
        Assert.That(BoltNetwork.isRunning || GameObject.FindGameObjectWithTag("GameData") != null, Is.False, "no single-player after the stop");
    }

    [Test]
    public void J05_HostAPrivateRoomListPlayersAndStart()
    {
        StartMenu();
        Program.Command("click HostButton");
        Engine.Frames(3);
        // The code is four digits, and the hosted room is registered as Room plus that code, the
        // name a joiner's code is matched against.
        var code = Text("ServerCode");
        Assert.That(code, Does.Match("^[0-9]{4}$"));
        Assert.That(BoltHost.Rooms, Does.Contain("Room" + code));

        BoltHost.Connect(new SkinToken { pName = "Hooper" });
        // A client with an empty name is listed as Player 2 in the second line.
        var second = BoltHost.Connect(new SkinToken { pName = "" });
        Engine.Frames(2);
        Assert.That(LobbyNames(), Is.EqualTo(new[] { "Hooper", "Player 2" }));
        BoltHost.Disconnect(second);
        Engine.Frames(1);
        Assert.That(LobbyNames(), Is.EqualTo(new[] { "Hooper" }), "a leaver before the match leaves the list");

        Program.Command("click StartButton");
        UntilMatch();
        Assert.That(PlayerObjectRegistry.players.Count(p => p.connection != null), Is.EqualTo(1));
    }

    [Test]
    public void LeavingAHostedRoomStopsAndClearsTheList()
    {
        StartMenu();
        Program.Command("click HostButton");
        Engine.Frames(3);
        BoltHost.Connect(new SkinToken { pName = "Hooper" });
        Engine.Frames(2);
        // Exit stops Bolt and empties the lobby list built during the session.
        Program.Command("click ExitServerButton");
        Engine.Frames(2);
        Assert.That(BoltNetwork.isRunning, Is.False);
        Assert.That(LobbyNames(), Is.Empty);
    }

    [Test]
    public void J06_JoinARoomByCode()
    {
        // Two occupants leave room for this client. After connecting, the status waits for the
        // host, and the connect token carries the skins the menu sends.
        BoltHost.AddRoom("Room1234", 2);
        StartMenu();
        Program.Command("click JoinButton");
        Program.Command("type CodeField 1234");
        Program.Command("click ConnectButton");
        Engine.Frames(5);
        Assert.That(Text("ClientStatus"), Is.EqualTo("Waiting for the host to start"));
        var token = (SkinToken)BoltNetwork.connections.Single().ConnectToken;
        Assert.That((token.sharkSkin, token.boatSkin), Is.EqualTo(("Jaws", "RedFishingBoat")));
    }

    /// <summary>
    /// Each case ends on one status. A two-digit code is rejected before any search, 9999 matches
    /// no room, 5555 is full at eight, 7777 refuses, and 6666 fails so the status stays at the
    /// attempt message. For a refusal or failure the test then waits for a match to start.
    /// </summary>
    [TestCase("12", RoomAnswer.Accept, "Invalid server code")]
    [TestCase("9999", RoomAnswer.Accept, "Server not found: 9999")]
    [TestCase("5555", RoomAnswer.Accept, "Lobby full: 5555")]
    [TestCase("7777", RoomAnswer.Refuse, "Connection refused")]
    [TestCase("6666", RoomAnswer.Fail, "Attempting to connect to the server")]
    public void JoiningByCodeFails(string code, RoomAnswer answer, string status)
    {
        BoltHost.AddRoom("Room5555", 8);
        BoltHost.AddRoom("Room7777", 1, null, RoomAnswer.Refuse);
        BoltHost.AddRoom("Room6666", 1, null, RoomAnswer.Fail);
        StartMenu();
        Program.Command("click JoinButton");
        Program.Command("type CodeField " + code);
        Program.Command("click ConnectButton");
        Engine.Frames(5);
        Assert.That(Text("ClientStatus"), Is.EqualTo(status));
        if (answer != RoomAnswer.Accept) UntilMatch();
    }

    [Test]
    public void J07_LocalDebugMatch()
    {
        StartMenu();
        Find("Match").GetComponent<Matchmaking>().LocalServerMatchmaking();
        Engine.Frames(3);
        // The local server listens on port 60668.
        Assert.That(BoltHost.ListeningPort, Is.EqualTo(60668));
        BoltHost.Connect(new SkinToken { pName = "Local" });
        // 2.5 seconds after the client arrives no match exists yet; UntilMatch then waits past the
        // delay.
        Engine.Seconds(2.5f);
        Assert.That(GameObject.FindGameObjectWithTag("GameData"), Is.Null, "three seconds after the client arrives");
        UntilMatch();
    }

    [Test]
    public void ALocalClientConnectsToTheLocalPort()
    {
        // The LocalServer room answers on port 60668, which the local client must target. Eight
        // frames let it connect and begin leaving the lobby.
        BoltHost.AddRoom("LocalServer", 0, null, RoomAnswer.Accept, 60668);
        StartMenu();
        Find("Match").GetComponent<Matchmaking>().LocalClientMatchmaking();
        Engine.Frames(8);
        Assert.That(BoltNetwork.isClient && BoltNetwork.connections.Single().RemoteEndPoint.Port == 60668);
        Assert.That(Find("LobbyGeometry"), Is.Null, "the client's match is starting");
    }
}

static class TransformExtensions
{
    /// <summary>
    /// Yields children by index from 0 to childCount - 1, so a transform with no children yields
    /// nothing. The sequence is lazy: GetChild runs only as it is enumerated.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<Transform> children(this Transform t)
        => Enumerable.Range(0, t.childCount).Select(t.GetChild);
}
