/*
 * Gives the match scene access to its UI elements and plays timed UI effects. Awake turns the
 * inspector list of AnimationHolder pairs into a lookup from UiEvents to GameObjects, and every
 * effect method reads that lookup. Public methods start coroutines: some toggle a holder object on
 * and off, while toasts and leaderboard rows are instantiated as copies of a holder.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public enum UiEvents { scoreUp, GetReady, NewRecord, NewLevel, NewJaws, FinishLeaderBoard, KillShot, Achievement, EatenScreen, GameOverScreen, RespawnIn, LastSeconds, Count }


/// <summary>
/// Holds fields for all the UI elements in the match scene, and provides animation helpers.
/// </summary>
public class MatchUI : SerializedMonoBehaviour
{
    [SerializeField]
    LeaderBoardView leaderboardPanel;

    [SerializeField]
    TextMeshProUGUI timerText;

    [SerializeField]
    TextMeshProUGUI startTimerText;

    [SerializeField]
    TextMeshProUGUI respawnTimer;

    [SerializeField]
    GameObject toastCanvas;

    [SerializeField]
    ActionButton action;

    [SerializeField]
    GameObject blood;

    [SerializeField]
    private List<AnimationHolder> animHolders;

    public GameObject finishEntry;

    #region Properties

    public LeaderBoardView LeaderboardPanel => leaderboardPanel;

    public TextMeshProUGUI TimerText => timerText;
    
    public TextMeshProUGUI StartTimerText => startTimerText;

    public TextMeshProUGUI RespawnTimer => respawnTimer;

    public GameObject ToastCanvas => toastCanvas;

    public ActionButton ActionButton => action;

    public GameObject Blood => blood;

    public List<AnimationHolder> AnimHolders => animHolders;

    /// <summary>
    /// Stays null until Awake, so animation calls made before it would fail.
    /// </summary>
    private Dictionary<UiEvents, GameObject> animationHolders = null;

    public Dictionary<UiEvents, GameObject> AnimationHolders => animationHolders;

    #endregion



    /// <summary>
    /// Leaves the object shown when duration is 0 or less. Example: StartAnimation(GetReady, 2)
    /// shows the holder for 2 seconds, then hides it.
    /// </summary>
    private IEnumerator ActivateAnimation(UiEvents events, float duration)
    {
        animationHolders[events].SetActive(true);
        if (duration > 0)
        {
            yield return new WaitForSeconds(duration);
            animationHolders[events].SetActive(false);
        }
    }

    public void Awake()
    {
        animationHolders = new Dictionary<UiEvents, GameObject>();
        foreach (var holder in AnimHolders)
        {
            // Dictionary.Add throws on a repeated UiEvents value, so each event may appear once in
            // the list. Events left out throw when looked up.
            animationHolders.Add(holder.events, holder.animation);
        }
    }

    IEnumerator ActivateBecomeJaws(string playerName, Color playerColor)
    {
        GameObject obj = animationHolders[UiEvents.NewJaws];
        Debug.Log(playerName);
        // The first child must carry the text. Example: "bob" becomes "BOB " followed by the
        // localized suffix, tinted in the player's colour for 1.5 seconds.
        obj.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = playerName.ToUpper() + " " + ScriptLocalization.Match.Txt_HasBecomeJaws;
        obj.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = playerColor;
        obj.SetActive(true);

        yield return new WaitForSeconds(1.5f);

        obj.SetActive(false);
    }

    public void StartScoreUp(float duration, int score)
    {

        StartCoroutine(ScoreUp(duration, score));
    }

    public void StartKillShot(float duration, int score)
    {
        StartCoroutine(KillShot(duration, score));
    }

    public void BecomeJaws(string playerName, Color playerColor)
    {
        StartCoroutine(ActivateBecomeJaws(playerName, playerColor));
    }

    public void StartAnimation(UiEvents events, float duration = 0)
    {
        StartCoroutine(ActivateAnimation(events, duration));
    }

    public void AddPlayer(string name, int score, int exp, Color color, bool myPlayer)
    {
        // Each row is added under the FinishLeaderBoard holder. This class never removes rows, so
        // repeated calls keep stacking them.
        GameObject entryObj = Instantiate(finishEntry, animationHolders[UiEvents.FinishLeaderBoard].transform);
        LeaderboardEntry entry = entryObj.GetComponent<LeaderboardEntry>();
        entry.PlayerName.text = name;
        entry.PlayerName.color = color;
        entry.PlayerScore.text = score.ToString();
        entry.PlayerScore.color = color;
        entry.ExpReward.text = exp.ToString();
        entry.PlayerIndicator.SetActive(myPlayer);
    }

    #region Coroutines

    private IEnumerator ScoreUp(float duration, int score)
    {
        // A copy is spawned rather than toggling the holder, so several toasts can overlap, each
        // destroyed after its own duration.
        GameObject scoreUp = Instantiate(animationHolders[UiEvents.scoreUp], ToastCanvas.transform);
        if (scoreUp != null)
        {
            // Example: a score of 12 shows "+12".
            scoreUp.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = $"+{score}";
        }
        yield return new WaitForSeconds(duration);
        Destroy(scoreUp);
    }

    private IEnumerator KillShot(float duration, int score)
    {
        GameObject scoreUp = Instantiate(animationHolders[UiEvents.KillShot], ToastCanvas.transform);
        if (scoreUp != null)
        {
            // The localized kill-shot text follows the score with no space between them.
            scoreUp.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = $"+{score}" + ScriptLocalization.Match.Txt_KillShot;
        }
        yield return new WaitForSeconds(duration);
        Destroy(scoreUp);
    }

    #endregion
}


/// <summary>
/// Inspector pairing of an achievement model with its requirement text, exposed read-only.
/// </summary>
[System.Serializable]
public class AchievementAlertView
{
    [SerializeField]
    private GameObject achievementModel;

    [SerializeField]
    private TextMeshProUGUI achievementReqText;

    public GameObject AchievementModel => achievementModel;

    public TextMeshProUGUI AchievementReqText => achievementReqText;
}

/// <summary>
/// One inspector entry that Awake copies into the event lookup.
/// </summary>
[System.Serializable]
public class AnimationHolder
{
    public UiEvents events;
    public GameObject animation;
}
