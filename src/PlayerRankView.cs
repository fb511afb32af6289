/*
 * Exposes one ranking row's rank, name and score Text fields through read-only properties so
 * callers can fill them in.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerRankView : MonoBehaviour {
    [SerializeField]
    private Text playerRank;
    [SerializeField]
    private Text playerName;
    [SerializeField]
    private Text score;

    public Text PlayerRank => playerRank;

    public Text PlayerName => playerName;

    public Text Score => score;
}
