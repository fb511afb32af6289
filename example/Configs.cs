using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>The game's config assets, filled with plain values.</summary>
public class Configs
{
    public GameConfig Game = ScriptableObject.CreateInstance<GameConfig>();
    public AchievementsConfig Achievements = ScriptableObject.CreateInstance<AchievementsConfig>();

    public Configs()
    {
        Game.gameData = new GameData
        {
            MatchMaking = new MatchMakingConfig { serverSearchTime = 10, randomServerChance = 0.5f },
            Progression = new ProgressionConfig { rewardedAdSPReward = 50 },
            Match = new MatchConfig
            {
                matchTime = 60,
                pickUpSpawnRate = 2,
                respawnTimer = 3,
                boat = new BoatConfig { baseSpeed = 20, speedIncreasePerLevel = 2 },
                shark = new SharkConfig { baseHealth = 100, healthIncreasePerLevel = 20, baseSpeed = 24, speedIncreasePerLevel = 2 },
                botDifficulty = new BotDifficulty
                {
                    settings = new[]
                    {
                        new DifficultySettings { pointsNeeded = 0, pickupRatio = 4, pickupDisplacement = 2 },
                        new DifficultySettings { pointsNeeded = 500, pickupRatio = 2, pickupDisplacement = 1 }
                    }
                },
                botNameList = new List<string> { "Quint", "Hooper", "Brody", "Ellen", "Pipit", "Vaughn", "Meadows" }
            }
        };

        var skin = Engine.Prefab(() => new GameObject("RewardSkin"));
        Achievements.With("achievements", new[]
        {
            Achievement(AchievementId.SharkScore, "skin_goblin", skin, 100, 500, 1000),
            Achievement(AchievementId.AdWatch, "skin_tiger", skin, 3, 10),
            Achievement(AchievementId.PlayAgain, "skin_bull", skin, 3, 7),
            Achievement(AchievementId.FinishFirst, "skin_whale", skin, 1, 5)
        });
    }

    static Achievement Achievement(AchievementId id, string rewardId, GameObject skin, params int[] amounts)
    {
        var reward = ScriptableObject.CreateInstance<AchievementReward>().With("itemId", rewardId).With("amountByLevel", amounts.Select(a => a * 10).ToArray());
        return ScriptableObject.CreateInstance<Achievement>().With("id", id).With("amountByLevel", amounts)
            .With("reward", reward).With("rewardSkin", skin);
    }
}
