/*
 * Runs server-side match rules in a single-player match with bots, checking them through the Bolt
 * events a listening peer receives and through the players' replicated state. The tests cover
 * timed pickup spawning near start positions, choosing the shark and passing the role on with a
 * kill shot, a shark eating a boat, score-driven growth, and bot movement. SentEvents records four
 * event types, and FishAt drops a copy of the configured fish prefab at a point so it can be
 * collected.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NUnit.Framework;
using UnityEngine;

public class ServerTests : EngineTest
{
    /// <summary>Keeps the server's events as a peer receives them.</summary>
    class SentEvents : Bolt.GlobalEventListener
    {
        /// <summary>
        /// All four event kinds land in one list in arrival order, so tests pick them out with
        /// OfType.
        /// </summary>
        public readonly List<Bolt.Event> Events = new List<Bolt.Event>();
        public override void OnEvent(CreatePickUpEvent evnt) => Events.Add(evnt);
        public override void OnEvent(SpawnPickupOnCollision evnt) => Events.Add(evnt);
        public override void OnEvent(ServerGrowSharkEvent evnt) => Events.Add(evnt);
        public override void OnEvent(ServerDisablePlayer evnt) => Events.Add(evnt);
    }

    static GameObject FishAt(Configs configs, Vector3 position) => Object.Instantiate(configs.Fish, position, Quaternion.identity);

    /// <summary>
    /// A window opening at 0 yields two fish within the 4.1 seconds simulated, while a window
    /// opening at 100 yields none.
    /// </summary>
    [TestCase(0, 2)]
    [TestCase(100, 0)]
    public void J31_PickupsSpawnAroundAPlayersStart(int windowStart, int spawned)
    {
        var configs = new Configs();
        var fish = configs.Fish.GetComponent<PickUpID>();
        fish.spawnWindow = new Vector2(windowStart, 600);
        // Only the inner weight is set, so every spawn should fall inside the inner zone checked
        // below.
        fish.locationWeights = new LocationWeight { inner = 1 };
        SinglePlayerMatch(60, configs);
        var events = Make<SentEvents>();
        Engine.Seconds(4.1f);

        var created = events.Events.OfType<CreatePickUpEvent>().ToList();
        Assert.That(created, Has.Count.EqualTo(spawned), "an empty SelectPickUp spawns nothing");
        Assert.That(created.Select(c => c.PickUpId), Is.All.EqualTo("Fish"));
        Assert.That(created.Select(c => c.InstanceId), Is.Unique);
        var starts = PlayerObjectRegistry.players.Select(p => p.startPos).ToList();
        // Each created pickup is measured to its nearest player start, and that distance must be
        // at most 200.
        Assert.That(created.Select(c => starts.Min(s => (c.Position - s).magnitude)), Is.All.LessThanOrEqualTo(200), "the inner zone");
    }

    [Test]
    public void J32_TheSharkIsChosenAndTheKillShotHandsItOn()
    {
        SinglePlayerMatch();
        var shark = Shark();
        var shooter = Boat();
        Assert.That(shark.shark.activeSelf && Find("NewJaws").activeSelf);
        // The name comes from the shark entity's attach token, cast to SkinToken.
        Assert.That(Text("NewJawsText"), Does.StartWith(((SkinToken)shark.entity.attachToken).pName.ToUpper()));

        // Spawns the shooter's first radar bullet right on the shark's body, credits the shooter
        // as its owner, then waits two frames for the hit to register.
        void Hit()
        {
            var bullet = Object.Instantiate(shooter.radar.Bullet[0], shark.sharkBody.transform.position, Quaternion.identity);
            bullet.GetComponent<Projectile>().owner = shooter.entity;
            Engine.Frames(2);
        }
        Hit();
        // One hit takes 5 from 100 health, and the health bar mirrors both the value and the
        // maximum.
        Assert.That((shark.state.PlayerInfo.Health, shark.healthBar.value, shark.healthBar.maxValue), Is.EqualTo((95, 95f, 100f)));
        Assert.That(shooter.state.PlayerInfo.Score, Is.Zero, "damage goes off the health, not to the score");

        // Health is set to 5 so that the next 5-point hit is lethal.
        shark.state.PlayerInfo.Health = 5;
        Hit();
        Assert.That(shooter.state.PlayerInfo.Score, Is.EqualTo(100));
        // The KillShot toast exists only when the shooter is Player(0), the peer running the test.
        Assert.That(GameObject.Find("KillShot(Clone)") != null, Is.EqualTo(shooter == Player(0)), "the toast on the shooter's peer");
        Assert.That(!shark.state.PlayerInfo.IsShark && shark.state.PlayerInfo.IsDisabled);
        Assert.That(Shark(), Is.SameAs(shooter));
        // The kill's 100 points put the new shark at step 1, which gives it 120 health and a 1.5
        // scale.
        Assert.That((shooter.state.PlayerInfo.SharkLevel, shooter.state.PlayerInfo.Health), Is.EqualTo((1, 120)), "its step by its score");
        Assert.That(shooter.shark.activeSelf && shooter.shark.transform.localScale == new Vector3(1.5f, 1.5f, 1.5f));
    }

    [TestCase(60, false)]
    [TestCase(4, true)]
    public void J33_TheSharkEatsABoatThatDropsPickupsAndRespawns(float matchTime, bool finalSeconds)
    {
        // German culture writes decimals with a comma, so the drop positions must still come out
        // right there; the finally block restores the previous culture for later tests.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            SinglePlayerMatch(matchTime);
            var events = Make<SentEvents>();
            Engine.Seconds(1);
            var shark = Shark();
            var boat = Boat();
            // Placing the shark 6 units behind the boat makes it eat the boat on the next frame.
            // It is then moved 100 back, out of reach of the boat and its drops.
            shark.transform.position = boat.transform.position - new Vector3(0, 0, 6);
            Engine.Frames(1);
            shark.transform.position -= new Vector3(0, 0, 100);

            var disabled = events.Events.OfType<ServerDisablePlayer>().Single();
            Assert.That((disabled.EntityToDisable, disabled.Eaten, disabled.FinalSeconds), Is.EqualTo((boat.entity, true, finalSeconds)));
            Assert.That((shark.state.PlayerInfo.Score, boat.state.PlayerInfo.IsDisabled), Is.EqualTo((50, true)));
            // A single SpawnPickupOnCollision event carries the ids of all drops as one
            // comma-separated string.
            var ids = events.Events.OfType<SpawnPickupOnCollision>().Single().InstanceId.Split(',');
            var drops = Object.FindObjectsOfType<PickUpID>().Where(p => ids.Contains(p.Id)).ToList();
            Assert.That(drops, Has.Count.EqualTo(3));
            // Each of the three drops must lie about 10 from the boat.
            Assert.That(drops.Select(d => (d.transform.position - boat.transform.position).magnitude), Is.All.EqualTo(10).Within(1), "read back in any culture");

            // After 3.1 more seconds the eaten boat is enabled again.
            Engine.Seconds(3.1f);
            Assert.That(boat.state.PlayerInfo.IsDisabled, Is.False);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Test]
    public void J34_ScoresGrowTheBoatAndTheShark()
    {
        var configs = SinglePlayerMatch();
        var events = Make<SentEvents>();
        var shark = Shark();
        var boat = Boat();
        // Each fish is worth 10 here. The shark goes 85 to 95 to 105 and crosses the 100 step only
        // on its second fish, so exactly one grow event is sent. The boat's 95 reaches 105 with
        // one fish.
        shark.state.PlayerInfo.Score = 85;
        boat.state.PlayerInfo.Score = 95;
        FishAt(configs, boat.boatBody.transform.position);
        FishAt(configs, shark.sharkMouth.transform.position);
        FishAt(configs, shark.sharkMouth.transform.position);
        Engine.Frames(2);

        Assert.That(boat.state.PlayerInfo.BoatLevel, Is.EqualTo(2), "the last step of 0, 50, 100 reached");
        Assert.That(shark.state.PlayerInfo.SharkLevel, Is.EqualTo(1));
        Assert.That(events.Events.OfType<ServerGrowSharkEvent>().Single().Size, Is.EqualTo(1.5f), "sent when the step changes, at 105 not 95");
        Assert.That(shark.shark.transform.localScale, Is.EqualTo(new Vector3(1.5f, 1.5f, 1.5f)));
        // Shark step 1 gives 120 health and a base speed of 26.
        Assert.That((shark.state.PlayerInfo.Health, shark.movement.baseSpeed), Is.EqualTo((120, 26f)));
    }

    [Test]
    public void J35_ABotMovesTowardItsTargetOrStays()
    {
        var configs = SinglePlayerMatch();
        // Takes the first non-shark player after player 0, which is used as the bot.
        var bot = PlayerObjectRegistry.players.Skip(1).Select(p => p.character.GetComponent<PlayerBehavior>()).First(p => !p.state.PlayerInfo.IsShark);
        var start = bot.transform.position;
        Engine.Seconds(1);
        Assert.That(bot.transform.position, Is.EqualTo(start), "no target: it stays");

        var fish = FishAt(configs, start + new Vector3(100, 0, 0));
        bot.radar.botTarget.SetPickUpTarget(fish);
        Engine.Seconds(1);
        // One second at boat speed 20 moves the bot 20 along x toward the fish 100 away, within a
        // tolerance of 0.5.
        Assert.That(bot.transform.position - start, Is.EqualTo(new Vector3(20, 0, 0)).Using<Vector3>((a, b) => (a - b).magnitude < 0.5f), "boat speed toward the target");
    }
}
