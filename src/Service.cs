using UnityEngine;

/// <summary>
/// The live service instances. They sit on one object kept across scene loads; a copy that a later
/// scene brings removes itself, so the first ones stay.
/// </summary>
public class Service : MonoBehaviour
{
    public static Progress Progress { get; private set; }
    public static Ads Ads { get; private set; }
    public static RewardedAdManager RewardedAdManager { get; private set; }
    public static AchievementTracker AchievementTracker { get; private set; }
    public static Analytics Analytics { get; private set; }
    public static Purchasing Purchasing { get; private set; }

    private void Awake()
    {
        if (Progress != null)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        Progress = GetComponent<Progress>();
        Ads = GetComponent<Ads>();
        RewardedAdManager = GetComponent<RewardedAdManager>();
        AchievementTracker = GetComponent<AchievementTracker>();
        Analytics = GetComponent<Analytics>();
        Purchasing = GetComponent<Purchasing>();
    }
}
