/*
 * Checks what a peer does with a player entity the network hands it, with the client joining a
 * room by code and the host playing a single-player match. Both must get skins, music, camera and
 * game-data links. The server's events about that player are then raised locally and their scene
 * effects asserted. Those events cover pickups, growth, disabling, respawn and shark selection.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;

public class ClientTests : EngineTest
{
    static PlayerBehavior JoinAndReceivePlayer()
    {
        // The room name ends in the code typed below, so the join finds this room.
        BoltHost.AddRoom("Room1234", 1);
        StartMenu();
        Program.Command("click JoinButton");
        Program.Command("type CodeField 1234");
        Program.Command("click ConnectButton");
        // Eight frames let the connection finish before any entity is made.
        Engine.Frames(8);
        BoltNetwork.Instantiate(BoltPrefabs.GameData, null, Vector3.zero, Quaternion.identity);
        // The token carries empty skin names, and the test later checks that they are replaced by
        // the default shark skin.
        var entity = BoltNetwork.Instantiate(BoltPrefabs.Player, new SkinToken { sharkSkin = "", boatSkin = "", pName = "Hooper" }, new Vector3(10, 0, 0), Quaternion.identity);
        // This peer takes control of the player, as it would of its own, before the camera, music
        // and listener checks.
        entity.TakeControl();
        Engine.Frames(3);
        return entity.GetComponent<PlayerBehavior>();
    }

    /// <summary>A client's own player, or the host's, whose ServerCallbacks adds the same view.</summary>
    [TestCase(false)]
    [TestCase(true)]
    public void J09_AReceivedPlayerGetsItsSkinsAndThePeerItsControls(bool host)
    {
        PlayerBehavior player;
        if (host)
        {
            SinglePlayerMatch();
            player = Player(0);
        }
        else player = JoinAndReceivePlayer();
        // Whether client or host, exactly one ClientCallbacks must exist, so the player view is
        // not set up twice.
        Assert.That(Object.FindObjectsOfType<ClientCallbacks>(), Has.Length.EqualTo(1));
        Assert.That(player.shark != null && player.ships != null && player.sharkMouth != null && player.boatBody != null);
        Assert.That(((SkinToken)player.entity.attachToken).sharkSkin, Is.EqualTo("Jaws"), "default skins");
        Assert.That(GameObject.FindWithTag(player.state.PlayerInfo.IsShark ? "MusicJaws" : "MusicHumans").GetComponent<AudioSource>().isPlaying);
        Assert.That(Camera.main.GetComponent<FollowCam>().target, Is.SameAs(player.transform));
        Assert.That(GameObject.FindGameObjectWithTag("GameData").GetComponent<GameDataEventListener>().myPlayer, Is.SameAs(player.entity));

        var create = CreatePickUpEvent.Create();
        create.PickUpId = "Fish";
        create.Position = new Vector3(5, 0, 5);
        create.InstanceId = "p1";
        create.Send();
        var fish = Object.FindObjectsOfType<PickUpID>().Single();
        // The pickup takes its id and position from the create event.
        Assert.That((fish.Id, fish.transform.position), Is.EqualTo(("p1", new Vector3(5, 0, 5))));

        var picked = ServerPickedUpEvent.Create();
        picked.InstanceId = "p1";
        picked.Send();
        // One frame lets the destroyed pickup go, so the null check sees it gone.
        Engine.Frames(1);
        Assert.That(fish == null);

        var drop = SpawnPickupOnCollision.Create();
        // The three locations and the three comma-separated ids pair up by position, giving
        // pickups a, b and c.
        drop.Locations = "(1,0,1),(2,0,2),(3,0,3)";
        drop.InstanceId = "a,b,c";
        drop.DestroyedPlayer = player.entity;
        drop.Send();
        Assert.That(Object.FindObjectsOfType<PickUpID>().Select(p => p.Id), Is.EquivalentTo(new[] { "a", "b", "c" }));
    }

    [Test]
    public void TheServersPlayerEventsGrowDisableAndSelectTheShark()
    {
        var player = JoinAndReceivePlayer();
        var grow = ServerGrowSharkEvent.Create();
        grow.EntityToGrow = player.entity;
        // A size of 3 scales the shark to 3 on each axis and sets the foam trail width multiplier
        // to 5, with the transform effect placed at the player.
        grow.Size = 3;
        grow.Send();
        Assert.That(player.shark.transform.localScale, Is.EqualTo(new Vector3(3, 3, 3)));
        Assert.That(player.sharkFoamTrail.widthMultiplier, Is.EqualTo(5));
        Assert.That(GameObject.Find("TransformVFX(Clone)").transform.position, Is.EqualTo(player.transform.position));

        var disable = ServerDisablePlayer.Create();
        disable.EntityToDisable = player.entity;
        disable.Eaten = true;
        disable.Send();
        Engine.Frames(1);
        Assert.That(Find("EatenScreen").activeSelf && !player.ships.activeSelf && GameObject.Find("ShipWreck(Clone)") != null);
        // The respawn countdown starts at 3, and 3.2 seconds later the boat is back with its radar
        // collider enabled again.
        Assert.That(Text("RespawnTimer"), Is.EqualTo("3"));
        Engine.Seconds(3.2f);
        Assert.That(player.ships.activeSelf && player.radar.GetComponent<Collider>().enabled);

        var select = ServerSharkSelection.Create();
        select.EntityToTransform = player.entity;
        select.Size = 2;
        select.Send();
        Assert.That(player.shark.activeSelf && !player.ships.activeSelf);
        Assert.That(GameObject.FindWithTag("MusicJaws").GetComponent<AudioSource>().isPlaying);
        Assert.That(RenderSettings.ambientSkyColor, Is.EqualTo(Color.red), "the jaws mood");
        Assert.That(GameObject.FindWithTag("OffScreenPointer").GetComponent<UIGuidingArrow>().Target, Is.SameAs(player.transform));

        // The player is disabled as a boat, then made the shark 1.5 seconds into the 3-second
        // respawn countdown. Two seconds later, past the point where the respawn would have fired,
        // only the shark may be showing, with no boat or fisherman.
        player.state.PlayerInfo.IsShark = false;
        disable = ServerDisablePlayer.Create();
        disable.EntityToDisable = player.entity;
        disable.Send();
        Engine.Seconds(1.5f);
        player.state.PlayerInfo.IsShark = true;
        select = ServerSharkSelection.Create();
        select.EntityToTransform = player.entity;
        select.Size = 2;
        select.Send();
        Engine.Seconds(2);
        Assert.That(player.shark.activeSelf && !player.ships.activeSelf && !player.fisherman.activeSelf, "chosen during the countdown: no boat on the shark");
    }
}
