using System.Collections.Generic;
using System.Linq;
using CALDEZO.IO;
using UnityEngine;

/// <summary>
/// The server's side of a match: spawns the GameData object and the players (host, clients, then
/// bots up to the room size) and removes a player who leaves. Matchmaking adds it and calls Init.
/// </summary>
public class ServerCallbacks : MonoBehaviour
{
    private GameConfig gameConfig;
    private Match match;

    public void Init(GameConfig config)
    {
        gameConfig = config;
        match = FindObjectOfType<Match>();
        match.GetBotNameList();
    }

    public void InitializeMatch()
    {
        BoltNetwork.Instantiate(BoltPrefabs.GameData, null, Vector3.zero, Quaternion.identity);

        var spawns = FindObjectOfType<RadialSpawning>().RadialSpawnLocations();
        var skins = new SkinToken
        {
            sharkSkin = Prefs.GetString("SelectedSharkSkin"),
            boatSkin = Prefs.GetString("SelectedBoatSkin"),
            pName = Prefs.GetString("Nickname")
        };
        if (string.IsNullOrEmpty(skins.sharkSkin)) skins.sharkSkin = "Jaws";
        if (string.IsNullOrEmpty(skins.boatSkin)) skins.boatSkin = "RedFishingBoat";

        Spawn(new PlayerObject(), spawns, false, skins);
        foreach (var connection in BoltNetwork.clients)
        {
            Spawn(new PlayerObject { connection = connection }, spawns, false, connection.ConnectToken as SkinToken);
        }

        var names = string.IsNullOrEmpty(Match.nameListString)
            ? match.GetBotNamesLocal()
            : Match.nameListString.Split(',').Select(n => n.Trim()).ToList();
        var difficulty = gameConfig.gameData.Match.botDifficulty.GetDifficultySettings(Service.Progress.Experience.Value);
        for (var i = 0; PlayerObjectRegistry.players.Count < Matchmaking.MaxPlayers; i++)
        {
            var bot = Spawn(new PlayerObject(), spawns, true,
                new SkinToken { sharkSkin = "Jaws", boatSkin = "RedFishingBoat", pName = names[i % names.Count] });
            bot.character.GetComponent<PlayerBehavior>().radar.SetBotDifficulty(difficulty.pickupRatio, difficulty.pickupDisplacement);
        }
    }

    private static PlayerObject Spawn(PlayerObject player, List<Vector3> spawns, bool isBot, SkinToken skins)
    {
        player.startPos = spawns[PlayerObjectRegistry.players.Count];
        player.Spawn(player.startPos, isBot, skins);
        PlayerObjectRegistry.players.Add(player);
        return player;
    }

    public void PlayerDisconnected(BoltConnection connection)
    {
        var leaver = PlayerObjectRegistry.players.FirstOrDefault(p => p.connection == connection);
        if (leaver == null)
            return;

        BoltNetwork.Destroy(leaver.character.gameObject);
        PlayerObjectRegistry.players.Remove(leaver);
    }
}

/// <summary>The players of the running match, on the server.</summary>
public static class PlayerObjectRegistry
{
    public static List<PlayerObject> players = new List<PlayerObject>();
}
