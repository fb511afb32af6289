/*
 * Component for one leaderboard row. It exposes the row's name, score and experience-reward texts
 * and a player-indicator object through getters, so other code can fill them in. The references
 * themselves are assigned in the inspector.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardEntry : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI playerName;
    [SerializeField] private GameObject playerIndicator;
    [SerializeField] private TextMeshProUGUI playerScore;
    [SerializeField] private TextMeshProUGUI expReward;

    public TextMeshProUGUI PlayerName
    {
        get { return playerName; }
    }

    public GameObject PlayerIndicator
    {
        get { return playerIndicator; }
    }

    public TextMeshProUGUI PlayerScore
    {
        get { return playerScore; }
    }

    public TextMeshProUGUI ExpReward
    {
        get { return expReward; }
    }
}
