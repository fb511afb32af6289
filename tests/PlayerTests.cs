/*
 * Plays single-player matches and drives individual players to check firing, bot targeting, the
 * action meter and movement. Tests set IsShark on PlayerInfo to choose each player's form, hand
 * colliders to a radar's OnTriggerEnter directly, and advance time so shots, timeouts and movement
 * can happen. Assertions compare concrete speeds, damage, score steps and meter values.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;

public class PlayerTests : EngineTest
{
    /// <summary>
    /// Spawns a fish pickup at (30, 0, 30) with the given Id, so a bot's choice of target can be
    /// traced by Id.
    /// </summary>
    static GameObject Fish(Configs configs, string id)
    {
        var fish = Object.Instantiate(configs.Fish, new Vector3(30, 0, 30), Quaternion.identity);
        fish.GetComponent<PickUpID>().Id = id;
        return fish;
    }

    [Test]
    public void J10_BoatsFireAtTheSharkAndBotsPickTargets()
    {
        var configs = new Configs();
        configs.Game.gameData.Match.pickUpSpawnRate = 100;
        SinglePlayerMatch(60, configs);
        // Every player is reset to boat form, and only player 1 is then made a shark, so the
        // host's radar has exactly one shark to find.
        PlayerObjectRegistry.players.ForEach(p => p.character.GetComponent<PlayerBehavior>().state.PlayerInfo.IsShark = false);
        var host = Player(0);
        var shark = Player(1);
        shark.state.PlayerInfo.IsShark = true;
        // Handing the shark's radar collider to the host's radar marks that shark as the enemy to
        // fire at.
        host.radar.OnTriggerEnter(shark.radar.GetComponent<Collider>());
        Assert.That(host.radar.enemyShark, Is.SameAs(shark.gameObject));
        // 2.1 seconds at one shot per second gives two or three bullets, depending on whether a
        // shot fires at the start.
        Engine.Seconds(2.1f);
        var bullets = Object.FindObjectsOfType<Projectile>().Where(p => p.owner == host.entity).ToList();
        Assert.That(bullets, Has.Count.InRange(2, 3), "one a second at the first evolution");
        Assert.That((bullets[0].speed, bullets[0].damage), Is.EqualTo((60f, 5)), "speed and damage of boat level 0");

        // At boat level 3 the evolution reads 2 one frame after the heavy shot, and its skill
        // bullet deals 40 damage, against 5 for a level 0 bullet.
        host.state.PlayerInfo.BoatLevel = 3;
        GameObject.FindWithTag("OffScreenPointer").GetComponent<UIGuidingArrow>().SetTarget(shark.transform);
        Assert.That(host.radar.HeavyShot());
        Engine.Frames(1);
        Assert.That(host.radar.evo, Is.EqualTo(2));
        Assert.That(Object.FindObjectsOfType<Projectile>().Single(p => p.isSkillBullet).damage, Is.EqualTo(40), "the skill bullet scales with the level");

        var bot = Player(2).radar;
        // botPickup sets how many candidates a bot passes over. Feeding skips + 1 fish, f0 up to
        // f{skips}, makes the last one the target; with 3 it ignores f0 to f2 and picks f3.
        var skips = bot.botPickup;
        Assert.That(skips, Is.InRange(2, 5));
        for (var i = 0; i <= skips; i++) bot.OnTriggerEnter(Fish(configs, "f" + i).GetComponent<Collider>());
        Assert.That(bot.botTarget.GameObject.GetComponent<PickUpID>().Id, Is.EqualTo("f" + skips));
        Engine.Seconds(5.1f);
        Assert.That(bot.botTarget.GameObject, Is.Null, "forgotten after five seconds");

        var sharkBot = Player(3);
        sharkBot.state.PlayerInfo.IsShark = true;
        // A shark bot counts the host's radar collider the same way, so botPickup + 1 entries
        // select the host.
        for (int i = 0, n = sharkBot.radar.botPickup; i <= n; i++) sharkBot.radar.OnTriggerEnter(host.radar.GetComponent<Collider>());
        Assert.That(sharkBot.radar.botTarget.GameObject, Is.SameAs(host.gameObject), "a shark bot hunts players");
    }

    [Test]
    public void J11_TheActionMeterFillsFiresAndBoosts()
    {
        // The ActionButton pref has to be on before the match starts for the button to exist.
        CALDEZO.IO.Prefs.SetBool("ActionButton", true);
        SinglePlayerMatch();
        var button = Object.FindObjectOfType<ActionButton>();
        var panel = Object.FindObjectOfType<ActionSliderPanel>();
        Assert.That(button, Is.Not.Null, "shown when the setting is on");
        // Points fill toward 100: 45 shows 0.45 and keeps the action disabled, and 60 more stops
        // at 100 rather than 105 and enables it.
        button.AddBoatActionPoints(45);
        Assert.That((button.BoatAction.ActionSlider.value, button.BoatAction.Action.interactable), Is.EqualTo((0.45f, false)));
        button.AddBoatActionPoints(60);
        Assert.That((button.actionPoints, button.BoatAction.Action.interactable), Is.EqualTo((100f, true)));
        Assert.That(panel.doubleTapImg.gameObject.activeSelf, "the fill-complete ping");

        var pointer = GameObject.FindWithTag("OffScreenPointer").GetComponent<UIGuidingArrow>();
        // With no off-screen target, pressing does nothing and the meter stays full.
        pointer.SetTarget(null);
        button.BoatAction.Action.OnSubmit(null);
        Assert.That(button.actionPoints, Is.EqualTo(100), "no target: nothing fired, the meter stays");
        pointer.SetTarget(Player(1).transform);
        button.BoatAction.Action.OnSubmit(null);
        Assert.That((button.actionPoints, button.BoatAction.Action.interactable), Is.EqualTo((0f, false)), "the heavy shot resets the meter");

        // As a shark, a full meter fires the dash and resets to 0, and the panel switches to the
        // dash image.
        Player(0).state.PlayerInfo.IsShark = true;
        button.AddSharkActionPoints(100);
        button.SharkAction.Action.OnSubmit(null);
        Assert.That((button.actionPoints, button.SharkAction.Action.interactable), Is.EqualTo((0f, false)));
        Assert.That(panel.dashImg.gameObject.activeSelf && !panel.superShotImg.gameObject.activeSelf);

        // Hiding clears the main fill colour, and showing restores the background fill to
        // backgroundColor.
        panel.HideSlider();
        Assert.That(panel.mainFill.color, Is.EqualTo(Color.clear));
        panel.ShowSlider();
        Assert.That(panel.backgroundFill.color, Is.EqualTo(panel.backgroundColor));
    }

    [Test]
    public void J12_TheJoystickSteersThePlayerIntoAPickup()
    {
        var configs = SinglePlayerMatch();
        var host = Player(0);
        var isShark = host.state.PlayerInfo.IsShark;
        var start = host.transform.position;
        var collector = isShark ? host.sharkMouth : host.boatBody;
        // The pickup sits 15 units along x from the collector the player's form uses, so one
        // second of rightward drag reaches it, adding 10 score and 10 action points.
        var fish = Object.Instantiate(configs.Fish, collector.transform.position + new Vector3(15, 0, 0), Quaternion.identity);
        Program.Command("drag Joystick 100 0");
        Engine.Seconds(1);
        Assert.That((host.state.PlayerInfo.Score, Object.FindObjectOfType<MatchUI>().ActionButton.actionPoints), Is.EqualTo((10, 10f)));
        Assert.That(fish == null, "touched and removed");
        Assert.That(Text("scoreUpText"), Is.EqualTo("+10"), "the score toast");
        // start was taken before the first drag, so the distance covers one second at full tilt
        // and one centred: a boat moves 20, a shark 24.
        Program.Command("drag Joystick 0 0");
        Engine.Seconds(1);
        Assert.That(host.transform.position.x - start.x, Is.EqualTo(isShark ? 24 : 20).Within(0.5), "its form's speed at full tilt for one second");

        host.state.PlayerInfo.IsShark = true;
        host.StartBoostJaws();
        // The boost is checked along z from a fresh start point: shark speed 24 × 1.5 = 36 over
        // one second.
        start = host.transform.position;
        Program.Command("drag Joystick 0 100");
        Engine.Seconds(1);
        Assert.That(host.transform.position.z - start.z, Is.EqualTo(36).Within(0.8), "shark speed 24, boosted by half");
    }
}
