/*
 * Shows the player's experience total and rank icon. Start writes the current experience into the
 * text and subscribes so that later changes update it until the object is destroyed. The rank icon
 * is chosen once, from the experience at start, and is not refreshed afterwards.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UniRx;
using TMPro;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class ExperienceView : MonoBehaviour
{
    [OdinSerialize]
    public RankConfig config;
    [OdinSerialize]
    public TextMeshProUGUI experienceBarText;
    [OdinSerialize]
    public Image levelIcon;
    [OdinSerialize]
    public Slider expSlider;

    private void Start()
    {
        experienceBarText.text = Service.Progress.Experience.Value.ToString();
        Service.Progress.Experience.TakeUntilDestroy(gameObject).Subscribe((int amount) =>
        {
            experienceBarText.text = amount.ToString();
        });

        var levelInfo = config.GetRank(Service.Progress.Experience.Value);

        levelIcon.sprite = levelInfo.rankIcon;
    }

    public void ActivateLevelUpToast(int newLevel)
    {
        
    }
}
