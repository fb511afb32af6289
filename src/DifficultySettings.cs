/// <summary>
/// One bot difficulty tier: from pointsNeeded of the player's experience, bots skip pickupRatio
/// candidates, give or take pickupDisplacement, before they pick a target.
/// </summary>
[System.Serializable]
public class DifficultySettings
{
    public int pointsNeeded;
    public int pickupRatio;
    public int pickupDisplacement;
}
