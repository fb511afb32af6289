using UnityEngine;

/// <summary>
/// Each id's name holds its category (SharkScore, AdWatch, PlayAgain or FinishFirst), which is how
/// Progress and AchievementTracker read its progress.
/// </summary>
public enum AchievementId { None, SharkScore, AdWatch, PlayAgain, FinishFirst }

public enum RewardOption { Skin, DeviceSpecific }

/// <summary>
/// A goal with its target per level and the skin it rewards. Amount is the target at the asset's
/// level.
/// </summary>
public class Achievement : ScriptableObject
{
    [SerializeField] private AchievementId id;
    [SerializeField] private int[] amountByLevel;
    [SerializeField] private int level;
    [SerializeField] private AchievementReward reward;
    [SerializeField] private RewardOption rewardOption;
    [SerializeField] private GameObject rewardSkin;
    [SerializeField] private GameObject iosSkin;
    [SerializeField] private GameObject androidSkin;

    public AchievementId Id => id;

    public int Amount => amountByLevel[level];

    public RewardOption RewardOption => rewardOption;

    public GameObject RewardSkin => rewardSkin;

    public GameObject IosSkin => iosSkin;

    public GameObject AndroidSkin => androidSkin;

    public bool IsCompleted(int progress) => progress >= Amount;

    /// <summary>The inventory id of the reward.</summary>
    public string GetRewardId() => reward.ItemId;
}

public class AchievementReward : ScriptableObject
{
    [SerializeField] private string itemId;
    [SerializeField] private int[] amountByLevel;

    public string ItemId => itemId;
}
