/*
 * Each peer counts down on its own, starting from the configured match time, and writes the
 * remaining time to the timer text every frame. At zero it sets IsGameOver, which stops the
 * updates; ServerCallbacks also checks it to stop spawning pickups. At game over the players are
 * ranked by score, and each row gets the placement points and color of its rank. Only the row of
 * this peer's own entity records experience and a match count, and on first place also a win and
 * its achievements.
 */
using System;
using System.Linq;
using CALDEZO.IO;
using UnityEngine;

/// <summary>
/// The match clock, on the GameData object every peer gets. It starts the match UI, counts the match
/// time down, and at zero fills the finish board and records this player's result.
/// </summary>
public class GameDataEventListener : MonoBehaviour
{
    /// <summary>
    /// ServerCallbacks.RunMatch waits for this to be set before choosing the shark; if it is still
    /// null at game over, it is looked up as the controlled entity that has a PlayerBehavior.
    /// </summary>
    public BoltEntity myPlayer;

    [SerializeField] private MatchPlacementsConfig placements;
    [SerializeField] private PlayerColorConfig colors;

    private float timeLeft;
    private MatchUI ui;

    public bool IsGameOver { get; private set; }

    public float TimeLeft => timeLeft;

    public PlayerColorConfig Colors => colors;

    private void Start()
    {
        var match = FindObjectOfType<Match>();
        timeLeft = match.gameConfig.gameData.Match.matchTime;
        ui = FindObjectOfType<MatchUI>();
        match.ClientStarted();
    }

    private void Update()
    {
        if (IsGameOver)
            return;

        // Clamped at zero; rounding up means 65.3 s shows "1:06", and 0.2 s still shows "0:01"
        // until the clock reaches zero.
        timeLeft = Math.Max(0, timeLeft - Time.deltaTime);
        ui.TimerText.text = TimeSpan.FromSeconds(Math.Ceiling(timeLeft)).ToString(@"m\:ss");

        if (timeLeft <= 0)
            GameOver();
    }

    private void GameOver()
    {
        IsGameOver = true;
        if (myPlayer == null)
            myPlayer = FindObjectsOfType<BoltEntity>().FirstOrDefault(e => e.hasControl && e.GetComponent<PlayerBehavior>() != null);

        // OrderByDescending is stable, so equal scores keep the order FindObjectsOfType returned.
        var ranking = FindObjectsOfType<PlayerBehavior>().OrderByDescending(p => p.state.PlayerInfo.Score).ToList();
        for (var place = 0; place < ranking.Count; place++)
        {
            var player = ranking[place];
            // placementPoints and PlayerColors are indexed by rank, so both need an entry for
            // every player in the match.
            var points = placements.placementPoints[place];
            var isMine = player.entity == myPlayer;
            var name = (player.entity.attachToken as SkinToken)?.pName;
            // An empty name falls back to "Player N", with N the 1-based place.
            ui.AddPlayer(string.IsNullOrEmpty(name) ? "Player " + (place + 1) : name, player.state.PlayerInfo.Score, points,
                colors.PlayerColors[place], isMine);

            if (isMine)
                RecordResult(place, points);
        }

        ui.StartAnimation(UiEvents.FinishLeaderBoard);
    }

    private static void RecordResult(int place, int points)
    {
        Service.Progress.UpdateExperienceWithScore(points);
        Prefs.SetInt("TotalMatches", Prefs.GetInt("TotalMatches") + 1);

        if (place == 0)
        {
            Service.Progress.FirstPlaceWins.Value++;
            Service.Progress.SaveStats();
            Service.AchievementTracker.UpdateFirstPlaceAchievements();
        }
    }
}
