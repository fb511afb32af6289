/*
 * Serializable tuning data held by a GameConfig asset. GameData groups matchmaking, progression
 * and match settings, and the match settings nest boat and shark values, bot difficulty and the
 * list of bot names. These classes only carry values; the code that reads them applies them.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "NewGameConfig", menuName = "Configs/Game Config")]
public class GameConfig : SerializedScriptableObject
{
    public GameData gameData;
}

[System.Serializable]
public class GameData
{
    public MatchMakingConfig MatchMaking;
    public ProgressionConfig Progression;
    public MatchConfig Match;
}
[System.Serializable]
public class MatchMakingConfig
{
    public float serverSearchTime, randomServerChance;
}

[System.Serializable]
public class MatchConfig
{
    public float matchTime, pickUpSpawnRate, respawnTimer;
    
    public BoatConfig boat;
    
    public SharkConfig shark;

    public BotDifficulty botDifficulty;

    public List<string> botNameList;
}

[System.Serializable]
public class BoatConfig
{
    /// <summary>
    /// Each of these pairs is a base value plus a per-level increase. The fields alone don't fix
    /// how a level combines the two.
    /// </summary>
    public float baseSpeed, speedIncreasePerLevel;
}

[System.Serializable]
public class SharkConfig
{
    public int baseHealth, healthIncreasePerLevel;

    public float baseSpeed, speedIncreasePerLevel;
}

[System.Serializable]
public class ProgressionConfig
{
    public int rewardedAdSPReward;
}
