/*
 * Publishes the transforms of this object's direct children as a static waypoint array, cleared on
 * destroy.
 */
using UnityEngine;
using System.Linq;
using Unity.Linq;

public class Waypoints : MonoBehaviour
{
    public static Transform[] Points;

    void Awake()
    {
        Points = gameObject.Children().Select(go => go.transform).ToArray();
    }

    void OnDestroy()
    {
        Points = null;
    }
}
