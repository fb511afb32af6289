using UnityEngine;

/// <summary>
/// Each settings entry applies from its pointsNeeded up to the next entry's, so the array must be
/// sorted ascending by pointsNeeded.
/// </summary>
[System.Serializable]
public class BotDifficulty
{
    public DifficultySettings[] settings;

    public DifficultySettings GetDifficultySettings(int points)
    {

        Debug.Log(points);
        // Scores below the second threshold take the first tier, and scores from the last
        // threshold up take the last; for example thresholds 0, 100, 300 with 150 points give the
        // 100 tier.
        for (int i = 0; i < settings.Length - 1; i++)
        {
            if((i == 0 || settings[i].pointsNeeded <= points) && points < settings[i+1].pointsNeeded)
            {
                Debug.Log($"{settings[i].pointsNeeded} >= {points} < {settings[i+1].pointsNeeded}");
                return settings[i];
            }
        }

        // An empty array throws here.
        return settings[settings.Length -1];
    }

}
