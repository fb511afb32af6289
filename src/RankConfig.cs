/*
 * Holds the rank ladder as a list of ascending experience thresholds, resolves an experience value
 * to a rank, and offers inspector buttons that fill in thresholds.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "Ranks", menuName = "Configs/Ranks")]
public class RankConfig : SerializedScriptableObject
{
    [OdinSerialize]
    public List<rank> ranks;

    public rank GetRank(int experience)
    {
        // Experience at or above every threshold falls back to the last rank; an empty list throws
        // here.
        rank rankToReturn = ranks[ranks.Count - 1];

        foreach(var rank in ranks)
        {
            // Strict comparison: with thresholds 50, 100, 150, experience 100 skips the second
            // rank and returns the third.
            if (experience < rank.pointsToAquire)
            {
                rankToReturn = rank;
                break;
            }
        }     

        return rankToReturn;
    }

    [Button]
    public void GenerateAllLevels()
    {
        int defaultPointsToAquire = 50;

        // Appends twenty ranks with thresholds 50 to 1000 after any existing entries.
        for (int i = 0; i < 20; i++)
        {
            rank newRank = new rank();
            newRank.pointsToAquire = defaultPointsToAquire;
            ranks.Add(newRank);
            defaultPointsToAquire += 50;
        }
    }

    [Button]
    public void GenerateNewValues(int num)
    {
        int lastPointsToAquire = 0;

        for (int i = 0; i < ranks.Count; i++)
        {
            // Each gap grows by num: num 10 gives 10, 30, 60, 100.
            ranks[i].pointsToAquire = num * (i + 1) + lastPointsToAquire;
            lastPointsToAquire = ranks[i].pointsToAquire;
        }
    }

    public class rank
    {
        [OdinSerialize]
        public Sprite rankIcon;
        [OdinSerialize]
        public int pointsToAquire;
    }
}
