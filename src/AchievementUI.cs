/*
 * Shows achievement alerts one at a time when AchievementTracker raises AchievementCompleted.
 * ShowAchievement adds each id to a list used as a queue, and it starts the display coroutine only
 * when nothing else is showing. The coroutine fills the view with translated text and a reward
 * model chosen by platform. It then shows the Achievement animation object for the given duration,
 * cleans up, and starts the next queued id.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Holds a list of animation holders that control what animation we play given an event.
/// Iterates through a queue of achievements and animates them accordingly.
/// </summary>
public class AchievementUI : MonoBehaviour
{
    [SerializeField] private List<AnimationHolder> animHolders;
    
    private Dictionary<UiEvents, GameObject> animationHolders;

    [SerializeField] private AchievementAlertView achievementView;
    [SerializeField] private AchievementsConfig achivementConfig;

    private List<AchievementId> achievementsAlerts;

    public List<AnimationHolder> AnimHolders => animHolders;

    public Dictionary<UiEvents, GameObject> AnimationHolders => animationHolders;

    public void Awake()
    {
        achievementsAlerts = new List<AchievementId>();

        animationHolders = new Dictionary<UiEvents, GameObject>();
        // Add throws if two holders share the same UiEvents value, so each event maps to exactly
        // one animation object.
        foreach (var animationHolder in AnimHolders)
        {
            animationHolders.Add(animationHolder.events, animationHolder.animation);
        }
    }

    private void Start()
    {
        // The event is accessed through the type, so it is static. Unsubscribing in OnDestroy
        // stops it from calling into a destroyed component.
        AchievementTracker.AchievementCompleted += ShowAchievement;
    }

    private void OnDestroy()
    {
        AchievementTracker.AchievementCompleted -= ShowAchievement;

    }

    [Button("Show Achievement")]
    public void ShowAchievement(AchievementId id, float duration)
    {
        Debug.Log("Added: " + id);
        achievementsAlerts.Add(id);

        // A count above one means an earlier alert is still on screen. Its coroutine will start
        // this alert when it finishes.
        if (achievementsAlerts.Count > 1)
        {
            return;
        }
        
        StartCoroutine(ActivateAchievement(id, duration));
    }

    private IEnumerator ActivateAchievement(AchievementId id, float duration)
    {
        Debug.Log("Playing: " + id);
        var achievement = achivementConfig.Achievements.FirstOrDefault(ach => ach.Id == id);
        achievementView.AchievementReqText.text =
            Services.GetTranslationByID(Services.LocalizationTab.Achievements, "Txt_" + achievement.Id);

        GameObject rewardSkin;

        if (achievement.RewardOption == RewardOption.DeviceSpecific)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                rewardSkin = achievement.IosSkin;
            }
            else
            {
                rewardSkin = achievement.AndroidSkin;
            }
        }
        else
        {
            rewardSkin = achievement.RewardSkin;
        }

        // The model is parented under the view's model anchor, and its local position is then
        // zeroed so it sits at the anchor's origin.
        GameObject go = Instantiate(rewardSkin, achievementView.AchievementModel.transform, false);
        go.transform.localPosition = new Vector3(0, 0, 0);

        animationHolders[UiEvents.Achievement].SetActive(true);
        yield return new WaitForSeconds(duration);
        animationHolders[UiEvents.Achievement].SetActive(false);

        achievementsAlerts.Remove(id);
        Destroy(go);
        
        // After the removal, index 0 holds the next waiting id. It reuses this alert's duration,
        // not the one passed when it was queued.
        if (achievementsAlerts.Count > 0)
        {
            StartCoroutine(ActivateAchievement(achievementsAlerts[0], duration));
        }
    }
}
