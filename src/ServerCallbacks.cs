/*
 * The server runs the match in stages. Init stores the config, loads bot names and adds a
 * ClientCallbacks. InitializeMatch spawns the GameData clock, the host, each client, and then bots
 * until the registry holds Matchmaking.MaxPlayers. RunMatch then picks the shark and spawns
 * pickups until the clock ends. PlayerBehavior calls AddScore, Eat and KillShot when collisions
 * happen on the server. These change the players' PlayerInfo and send Bolt events about growth,
 * disabling and dropped pickups. PlayerObjectRegistry's list holds the players, and its count
 * decides each spawn slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CALDEZO.IO;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// The server's side of a match: spawns the GameData object and the players (host, clients, then
/// bots up to the room size) and removes a player who leaves. While the clock runs it spawns pickups,
/// picks the shark, and settles scores, growth, eating, kill shots and respawns. Matchmaking adds it
/// and calls Init; it adds a ClientCallbacks for the host's own view.
/// </summary>
public class ServerCallbacks : MonoBehaviour
{
    [SerializeField] private SpawnZoneInfo spawnZones = new SpawnZoneInfo();
    [SerializeField] private float dropDistance = 10f;

    private GameConfig gameConfig;
    private Match match;
    private GameDataEventListener clock;
    /// <summary>
    /// Counter behind NewPickUpId; every spawned or dropped pickup takes the next number as its
    /// instance id.
    /// </summary>
    private int pickUpCount;

    private MatchConfig MatchConfig => gameConfig.gameData.Match;

    public void Init(GameConfig config)
    {
        gameConfig = config;
        match = FindObjectOfType<Match>();
        match.GetBotNameList();
        gameObject.AddComponent<ClientCallbacks>();
    }

    public void InitializeMatch()
    {
        clock = BoltNetwork.Instantiate(BoltPrefabs.GameData, null, Vector3.zero, Quaternion.identity).GetComponent<GameDataEventListener>();

        var spawns = FindObjectOfType<RadialSpawning>().RadialSpawnLocations();
        var skins = new SkinToken
        {
            sharkSkin = Prefs.GetString("SelectedSharkSkin"),
            boatSkin = Prefs.GetString("SelectedBoatSkin"),
            pName = Prefs.GetString("Nickname")
        };
        // Empty saved selections fall back to the default skins.
        if (string.IsNullOrEmpty(skins.sharkSkin)) skins.sharkSkin = "Jaws";
        if (string.IsNullOrEmpty(skins.boatSkin)) skins.boatSkin = "RedFishingBoat";

        Spawn(new PlayerObject(), spawns, false, skins);
        foreach (var connection in BoltNetwork.clients)
        {
            // A client's skins come from its connect token; a token that is not a SkinToken passes
            // null.
            Spawn(new PlayerObject { connection = connection }, spawns, false, connection.ConnectToken as SkinToken);
        }

        // An empty shared name string means the local bot name list is used; otherwise the names
        // are split at commas and trimmed.
        var names = string.IsNullOrEmpty(Match.nameListString)
            ? match.GetBotNamesLocal()
            : Match.nameListString.Split(',').Select(n => n.Trim()).ToList();
        var difficulty = gameConfig.gameData.Match.botDifficulty.GetDifficultySettings(Service.Progress.Experience.Value);
        // The loop stops on the registry count, not on i; i only cycles the names, so with three
        // names the fourth bot reuses the first. A registry already at MaxPlayers spawns no bots.
        for (var i = 0; PlayerObjectRegistry.players.Count < Matchmaking.MaxPlayers; i++)
        {
            var bot = Spawn(new PlayerObject(), spawns, true,
                new SkinToken { sharkSkin = "Jaws", boatSkin = "RedFishingBoat", pName = names[i % names.Count] });
            bot.character.GetComponent<PlayerBehavior>().radar.SetBotDifficulty(difficulty.pickupRatio, difficulty.pickupDisplacement);
        }

        StartCoroutine(RunMatch());
    }

    /// <summary>Once the peers have their GameData the shark is chosen; then pickups spawn until the clock ends.</summary>
    private IEnumerator RunMatch()
    {
        // The shark is chosen only after the GameData listener has found its player.
        yield return new WaitUntil(() => clock.myPlayer != null);
        // Only the Classic scenario picks a random starting shark here.
        if (match.scenario == SharkScenario.Classic)
        {
            var players = PlayerObjectRegistry.players;
            MakeShark(players[Random.Range(0, players.Count)].character.GetComponent<PlayerBehavior>());
        }

        var container = GameObject.FindGameObjectWithTag("PrefabContainer").GetComponent<PickUpContainerConfig>();
        while (true)
        {
            // The wait comes before each spawn, so the first pickup appears one spawn interval
            // after the shark choice; game over ends the coroutine.
            yield return new WaitForSeconds(MatchConfig.pickUpSpawnRate);
            if (clock.IsGameOver)
                yield break;
            SpawnPickUp(container);
        }
    }

    /// <summary>The chosen pickup goes around a random player's start, in a zone picked by its location weights.</summary>
    private void SpawnPickUp(PickUpContainerConfig container)
    {
        // SelectPickUp may return no name, and then nothing spawns on this tick.
        var name = container.SelectPickUp((int)MatchConfig.matchTime, clock.TimeLeft);
        if (string.IsNullOrEmpty(name))
            return;

        var prefab = container.PickUps[name];
        var weights = (prefab.GetComponent<PickUpID>() ?? prefab.GetComponentInParent<PickUpID>()).locationWeights;
        // A roll below inner picks the inner zone, below inner+middle the middle zone, and
        // otherwise the outer zone: with inner 5 and middle 3, a roll of 6 lands in the middle
        // zone.
        var roll = Random.Range(0, weights.inner + weights.middle + weights.outer);
        var zone = roll < weights.inner ? spawnZones.innerLimits
            : roll < weights.inner + weights.middle ? spawnZones.middleLimits : spawnZones.outerLimits;
        var players = PlayerObjectRegistry.players;
        var start = players[Random.Range(0, players.Count)].startPos;

        var create = CreatePickUpEvent.Create();
        create.PickUpId = name;
        // Placed at a random angle, and at a distance between the zone's x and y, from a random
        // player's start position.
        create.Position = start + Around(Random.Range(0f, 360f), Random.Range(zone.x, zone.y));
        create.Rotation = Quaternion.identity;
        create.InstanceId = NewPickUpId();
        create.Send();
    }

    private static Vector3 Around(float degrees, float distance)
        => new Vector3(Mathf.Sin(degrees * Mathf.Deg2Rad), 0, Mathf.Cos(degrees * Mathf.Deg2Rad)) * distance;

    /// <summary>
    /// Pre-increment, so the first id is "1".
    /// </summary>
    private string NewPickUpId() => (++pickUpCount).ToString(CultureInfo.InvariantCulture);

    private void MakeShark(PlayerBehavior player)
    {
        var info = player.state.PlayerInfo;
        info.IsShark = true;
        // The step follows the score at the moment of becoming shark, so a high scorer starts at a
        // later step with more health.
        info.SharkLevel = SharkStep(player);
        info.Health = MatchConfig.shark.baseHealth + MatchConfig.shark.healthIncreasePerLevel * info.SharkLevel;

        var selection = ServerSharkSelection.Create();
        selection.EntityToTransform = player.entity;
        selection.Size = player.growingData.SharkGrowth[info.SharkLevel].Size;
        selection.Send();
    }

    private static int SharkStep(PlayerBehavior player)
        => Math.Max(0, player.growingData.SharkGrowth.FindLastIndex(g => player.state.PlayerInfo.Score >= g.Score));

    /// <summary>Adds to a player's score and grows it: the boat's level, and the shark's step when it is the shark.</summary>
    public void AddScore(PlayerBehavior player, int score)
    {
        var info = player.state.PlayerInfo;
        info.Score += score;
        // The boat level is found the same way from the boat thresholds, whether or not the player
        // is the shark.
        info.BoatLevel = Math.Max(0, player.growingData.BoatGrowth.FindLastIndex(g => info.Score >= g.Score));
        var step = SharkStep(player);
        // Boats, and sharks whose step is unchanged, stop here.
        if (!info.IsShark || step == info.SharkLevel)
            return;

        // Adds the per-level increase for each step gained and keeps damage already taken: going
        // from step 1 to step 3 adds twice the increase.
        info.Health += MatchConfig.shark.healthIncreasePerLevel * (step - info.SharkLevel);
        info.SharkLevel = step;
        var grow = ServerGrowSharkEvent.Create();
        grow.EntityToGrow = player.entity;
        grow.Size = player.growingData.SharkGrowth[step].Size;
        grow.Send();
    }

    public void Eat(PlayerBehavior shark, PlayerBehavior boat)
    {
        // The shark scores, and may grow, before the boat is disabled.
        AddScore(shark, shark.growingData.BaseBoatScore);
        DisablePlayer(boat, true);
    }

    /// <summary>The shooter's bullet emptied the shark's health: the shark turns back into a boat and the shooter becomes the shark.</summary>
    public void KillShot(PlayerBehavior shooter, PlayerBehavior shark)
    {
        AddScore(shooter, shooter.growingData.BaseSharkScore);
        // The kill-shot toast shows only when the shooter is the host's own player, the only one
        // the server controls.
        if (shooter.entity.hasControl)
            shooter.playerCanvas.StartKillShot(1.5f, shooter.growingData.BaseSharkScore);
        // The old shark's flag is cleared before the shooter becomes shark; its SharkLevel and
        // Health are left as they are.
        shark.state.PlayerInfo.IsShark = false;
        DisablePlayer(shark, false);
        MakeShark(shooter);
    }

    /// <summary>Disables a player, drops three pickups around it and enables it again after respawnTimer.</summary>
    private void DisablePlayer(PlayerBehavior player, bool eaten)
    {
        player.state.PlayerInfo.IsDisabled = true;
        var disable = ServerDisablePlayer.Create();
        disable.EntityToDisable = player.entity;
        disable.Eaten = eaten;
        // Tells peers whether the clock will end before this player comes back.
        disable.FinalSeconds = clock.TimeLeft < MatchConfig.respawnTimer;
        disable.Send();

        // Written invariantly, as the handler reads them.
        var drops = new[] { 0f, 120f, 240f }.Select(a => player.transform.position + Around(a, dropDistance))
            .Select(p => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", p.x, p.y, p.z));
        var drop = SpawnPickupOnCollision.Create();
        drop.Locations = string.Join(",", drops);
        // Three fresh ids, in the same order as the locations.
        drop.InstanceId = string.Join(",", NewPickUpId(), NewPickUpId(), NewPickUpId());
        drop.DestroyedPlayer = player.entity;
        drop.Send();

        StartCoroutine(Respawn(player));
    }

    private IEnumerator Respawn(PlayerBehavior player)
    {
        yield return new WaitForSeconds(MatchConfig.respawnTimer);
        // Unity's null check covers a player whose object was destroyed during the wait, for
        // example after a disconnect.
        if (player != null)
            player.state.PlayerInfo.IsDisabled = false;
    }

    private static PlayerObject Spawn(PlayerObject player, List<Vector3> spawns, bool isBot, SkinToken skins)
    {
        // The slot is the registry count read before Add, so the spawn list needs at least as many
        // positions as there are players.
        player.startPos = spawns[PlayerObjectRegistry.players.Count];
        player.Spawn(player.startPos, isBot, skins);
        PlayerObjectRegistry.players.Add(player);
        return player;
    }

    public void PlayerDisconnected(BoltConnection connection)
    {
        // The host and bots are spawned with no connection, so only a client's own entry matches.
        var leaver = PlayerObjectRegistry.players.FirstOrDefault(p => p.connection == connection);
        if (leaver == null)
            return;

        // The networked character is destroyed before its entry leaves the registry.
        BoltNetwork.Destroy(leaver.character.gameObject);
        PlayerObjectRegistry.players.Remove(leaver);
    }
}

/// <summary>The players of the running match, on the server.</summary>
public static class PlayerObjectRegistry
{
    /// <summary>
    /// Spawn's slot index and the bot loop's stop condition both read this list's count.
    /// </summary>
    public static List<PlayerObject> players = new List<PlayerObject>();
}
