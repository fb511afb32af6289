using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

/// <summary>
/// Holds information about the growth of both the boat and shark.
/// Contains a list of GrowInfo and SharkGrowInfo that defines what the player should achieve to grow.
/// You can generate automatic speeds of the bullet given a value;
/// </summary>
[CreateAssetMenu(fileName = "GrowingThresholds", menuName = "Configs/Growing")]
public class GrowingThresholds : SerializedScriptableObject
{
    [SerializeField] private int firstBoatEvolution;
    [SerializeField] private int secondBoatEvolution;
    
    /// <summary>
    /// Order matters: each step's bullet speed comes from its position in this list.
    /// </summary>
    [SerializeField] private List<GrowInfo> boatGrowth;
    [SerializeField] private List<SharkGrowInfo> sharkGrowth;
    
    [SerializeField] private float firstBulletSpeed;
    [SerializeField] private float bulletSpeedIncrement;

    [SerializeField] private int baseBoatScore;
    [SerializeField] private int baseSharkScore;

    public int FirstBoatEvolution => firstBoatEvolution;

    public int SecondBoatEvolution => secondBoatEvolution;

    public int BaseBoatScore => baseBoatScore;

    public int BaseSharkScore => baseSharkScore;

    public List<GrowInfo> BoatGrowth => boatGrowth;

    public List<SharkGrowInfo> SharkGrowth => sharkGrowth;

    /// <summary>
    /// Generates the bullet speed of each boat growth step from the first speed and the increment.
    /// </summary>
    [Button]
    public void generateBulletSpeeds()
    {
        // Speeds grow linearly in list order, e.g. first 10 with increment 2 over three steps
        // gives 10, 12, 14.
        foreach (GrowInfo growInfo in boatGrowth)
        {
            growInfo.bulletSpeed = firstBulletSpeed;
            // The field is used as a running counter here, so it drifts past its set value during
            // the loop.
            firstBulletSpeed += bulletSpeedIncrement;
        }

        // Restores the first speed so pressing the button again gives the same speeds; an empty
        // list throws here.
        firstBulletSpeed = boatGrowth[0].bulletSpeed;
    }
}

[Serializable]
public class GrowInfo
{
    [SerializeField] private int score;
    [SerializeField] private int damage;
    [SerializeField] private float size;
    /// <summary>
    /// Public and Odin serialized so the generator can write it while the other fields stay
    /// private.
    /// </summary>
    [OdinSerialize] public float bulletSpeed;
    [SerializeField] private float maxSpeed;

    public int Score => score;

    public float Size => size;

    public int Damage => damage;

    public float MaxSpeed => maxSpeed;
}

[Serializable]
public class SharkGrowInfo
{
    [SerializeField] private int score;
    [SerializeField] private float size;
    [SerializeField] private int health;
    [SerializeField] private float maxSpeed;

    public int Score => score;

    public float Size => size;

    public int Health => health;

    public float MaxSpeed => maxSpeed;
}
