/*
 * Per-pick-up data: the spawn weight and time window read by PickUpContainerConfig, plus
 * achievement target, score and location weights.
 */
using System;
using UnityEngine;

public class PickUpID : MonoBehaviour {
    public AchievementId target;
    public string Id { get; set; }
    public string presetId;
    public int score;
    public int spawnWeight = 0;
    public Vector2 spawnWindow;
    public LocationWeight locationWeights;

    public void Start()
    {
        // Id takes presetId only when it is non-empty; otherwise it keeps whatever value was
        // assigned elsewhere.
        if (presetId.Length > 0)
        {
            Id = presetId;
        }
    }
}
[Serializable]
public class LocationWeight
{
    public int outer;
    public int middle;
    public int inner;
}
