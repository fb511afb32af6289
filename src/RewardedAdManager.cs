using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Exposes an interface that allow developer to mark prizes for rewarded ads and to randomly
/// select one of the given variants.
/// </summary>
public class RewardedAdManager : MonoBehaviour
{
    /// <summary>
    /// Wrapper type that indicate how a prize is rewarded to player
    /// </summary>
    public enum PrizeMode
    {
        /// <summary>
        /// The original value is reward winnings multiplied for a multiplier value
        /// </summary>
        MultiplyWinnings,
        /// <summary>
        /// A list of candidate prizes with a weight property is taken and a final prize is
        /// selected randomly.
        /// </summary>
        RandomRange,
        /// <summary>
        /// A static amount of rewards is granted using the game config file.
        /// </summary>
        StaticAmount
    }

    /// <summary>
    /// Struct to track possible prizes for a rewarded ad.
    /// </summary>
    [System.Serializable]
    public struct WeightedPrize
    {
        public int amount;
        public int weight;
    }

    public PrizeMode prizeMode = PrizeMode.StaticAmount;

    public List<WeightedPrize> weightedPrizes;
    public int staticPrize;
    public int prizeMultiplier;
    public GameConfig gameConfig;

    private int finalPrize;

    public int FinalPrize
    {
        get { return finalPrize; }
    }

    /// <summary>
    /// Weights 1 and 3 give a sum of 4 and a pick from 1 to 4. A pick of 1 selects the first prize,
    /// and 2 to 4 select the second. An empty list gives a prize of 0.
    /// </summary>
    private int GetWeightedPrize()
    {
        int sum = 0;
        foreach (WeightedPrize p in weightedPrizes)
        {
            sum += p.weight;
        }
        int selected = Random.Range(1, sum + 1);
        int search = 0;
        return weightedPrizes.FirstOrDefault(c => (search += c.weight) >= selected).amount;
    }

    /// <summary>
    /// Pas to player the given rewards resulted from the execution of a rewarded ad.
    /// </summary>
    public void GrantPrize()
    {
        Service.Progress.UpdateExperienceWithScore(finalPrize);  
    }

    private void Start()
    {
        // A watched rewarded video grants the prize and counts toward the ad-watch achievements.
        Service.Ads.RewardedVideoAdWatchedSuccessfully += () =>
        {
            GrantPrize();
            Service.Progress.AdsWatched.Value++;
            Service.Progress.SaveStats();
            Service.AchievementTracker.UpdateAdWatchAchievements();
        };
    }

    /// <summary>
    /// Recomputes and caches finalPrize, which FinalPrize and GrantPrize read. A missing
    /// "LastSPGained" key counts as 0.
    /// </summary>
    public int GetPrize()
    {
        switch(prizeMode)
        {
            case PrizeMode.MultiplyWinnings:
                finalPrize = PlayerPrefs.GetInt("LastSPGained") * prizeMultiplier;
                break;
            case PrizeMode.RandomRange:
                finalPrize = GetWeightedPrize();
                break;
            // StaticAmount and any other mode read the game config.
            default:
                finalPrize = gameConfig.gameData.Progression.rewardedAdSPReward;
                break;
        }
        return finalPrize;
    }
}
