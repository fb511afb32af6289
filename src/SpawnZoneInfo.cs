using UnityEngine;

//this class hold the field to keep track of the limits of the different 
//spawn zones
[System.Serializable]
public class SpawnZoneInfo
{
    //the range from the boat's starting position that we don't want top spawn 
    //baits because it is too close to the boat
    //holds 2 floats:
    // innerLimits.x = minDist
    // innerLimits.y = maxDist
    public Vector2 innerLimits = new Vector2(0, 200);

    //the limits of the middle zone
    // middleLimits.x = minDist2
    // middleLimits.y = maxDist2
    public Vector2 middleLimits = new Vector2(200, 400);

    //the limits of the outer edge
    // outerLimits.x = minDist3
    // outerLimits.y = maxDist3
    public Vector2 outerLimits = new Vector2(400, 600);

    //the max distance from the boat where we want to spawn baits
    public float spawnLocDiameter = 600f;
}
