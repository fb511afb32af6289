/*
 * Editor-made asset that holds the configured achievements. GetWithId scans them in order and
 * returns the first whose Id matches, or null when none does.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(
    fileName = "AchievementsConfig",
    menuName = "Config/AchievementsConfig",
    order = 0)]
public class AchievementsConfig : SerializedScriptableObject
{
    [SerializeField]
    private Achievement[] achievements;

    public Achievement[] Achievements => achievements;

    public Achievement GetWithId(AchievementId id)
    {
        foreach(var a in achievements)
        {
            if(a.Id == id)
            {
                return a;
            }
        }

        return null;
    }
}
