/*
 * Checks networking pieces directly: the session poller logging each listed room, token
 * serialization through a UdpPacket, the prefab pool, the Bolt log filter, and PlayerObject
 * spawning with control. PlayerPrefab registers a Player prefab whose entity starts disabled, and
 * both the pool and spawn tests need it before instantiating.
 */
using System.Linq;
using Bolt;
using NUnit.Framework;
using UdpKit;
using UnityEngine;

public class NetworkTests : EngineTest
{
    [Test]
    public void J27_SessionPollerListsEachRoom()
    {
        Engine.AddScene("SessionPoller", () => { });
        BoltHost.AddRoom("Room1234", 3, new RoomProtocolToken { region = "eu", status = "open" });
        BoltHost.AddRoom("QuickAb12", 1);
        Engine.LoadScene("SessionPoller");
        Engine.Frames(5);

        Assert.That(BoltNetwork.isClient);
        // Each room line shows the current count out of 8, the name and the token's status, which
        // is empty when the room has no token.
        Assert.That(Engine.Log, Does.Contain("Room: 3 / 8 - Name: Room1234 - Available: open"));
        Assert.That(Engine.Log, Does.Contain("Room: 1 / 8 - Name: QuickAb12 - Available: "));

        // A room added after the first listing must appear too, so the poller keeps polling.
        BoltHost.AddRoom("Room5555", 8, new RoomProtocolToken { status = "full" });
        Engine.Frames(2);
        Assert.That(Engine.Log, Does.Contain("Room: 8 / 8 - Name: Room5555 - Available: full"), "a new room is listed again");
    }

    [Test]
    public void J28_TokensRoundTripPoolSpawnsEnabledAndBoltLogIsFiltered()
    {
        // Both tokens write into one packet in sequence. After Position is rewound to 0 they are
        // read back in the same order, since each Read consumes its fields from the current
        // position.
        var packet = new UdpPacket();
        new SkinToken { sharkSkin = "Tiger", boatSkin = "RedFishingBoat", pName = "Quint" }.Write(packet);
        new RoomProtocolToken { region = "eu", status = "open" }.Write(packet);
        packet.Position = 0;
        var skin = new SkinToken();
        skin.Read(packet);
        var room = new RoomProtocolToken();
        room.Read(packet);
        Assert.That(new[] { skin.sharkSkin, skin.boatSkin, skin.pName, room.region, room.status },
            Is.EqualTo(new[] { "Tiger", "RedFishingBoat", "Quint", "eu", "open" }));

        var prefab = PlayerPrefab();
        // The prefab's entity is disabled, yet the pooled instance comes out enabled at the
        // requested position while the prefab itself stays disabled.
        var go = new BoltPrefabPool().Instantiate(BoltPrefabs.Player, new Vector3(1, 0, 2), Quaternion.identity);
        Assert.That(go.GetComponent<BoltEntity>().enabled && go.transform.position == new Vector3(1, 0, 2));
        Assert.That(prefab.GetComponent<BoltEntity>().enabled, Is.False);

        // With only ShutupWriter attached, the startup line, the warning and the error are all
        // dropped, and just the plain Connected info line reaches the log.
        BoltLog.RemoveAll();
        BoltLog.Add(new ShutupWriter());
        BoltLog.Info("Raising BoltStartDone");
        BoltLog.Info("Connected");
        BoltLog.Warn("slow");
        BoltLog.Error("lost");
        Assert.That(Engine.Log, Is.EqualTo(new[] { "Connected" }));
    }

    [Test]
    public void SpawnGivesControlToTheHostAndTheClientButNotToBots()
    {
        PlayerPrefab();
        BoltNetwork.SetPrefabPool(new BoltPrefabPool());
        BoltLauncher.StartServer(-1);
        Engine.Frames(3);
        var token = new SkinToken { sharkSkin = "Jaws", boatSkin = "RedFishingBoat", pName = "Brody" };

        var host = new PlayerObject();
        host.Spawn(Vector3.zero, false, token);
        var bot = new PlayerObject();
        bot.Spawn(Vector3.zero, true, token);
        // A PlayerObject with a connection spawns a character controlled by that client. Without
        // one, a non-bot gets host control and a bot gets neither.
        var client = new PlayerObject { connection = BoltHost.Connect(null) };
        client.Spawn(Vector3.zero, false, token);

        Assert.That(host.character.hasControl && host.character.attachToken == token);
        Assert.That(bot.character.isControlled || bot.character.hasControl, Is.False);
        Assert.That(bot.character.name, Does.EndWith("_Bot"));
        Assert.That(client.character.isControlled && !client.character.hasControl);

        var first = host.character;
        host.Spawn(Vector3.one, false, token);
        Assert.That(host.character, Is.SameAs(first), "a second spawn reuses the entity");
    }

    static GameObject PlayerPrefab()
    {
        // The entity is disabled when the prefab is built, so the pool test can show that
        // instances are enabled while the prefab is left untouched.
        var prefab = Engine.Prefab(() =>
        {
            var go = new GameObject("Player");
            go.AddComponent<BoltEntity>().enabled = false;
            return go;
        });
        BoltHost.AddPrefab(BoltPrefabs.Player, prefab);
        return prefab;
    }
}
