/*
 * Computes eight spawn points evenly around a horizontal circle on the sphere collider, stepping
 * Spacing degrees each time, using the collider's center and radius as they are, without
 * converting them to world space.
 */
using System.Collections.Generic;
using UnityEngine;

public class RadialSpawning : MonoBehaviour
{
    [SerializeField] private SphereCollider sphere;
    [SerializeField] private int spacing;

    public SphereCollider Sphere
    {
        get => sphere;
    }
    public int Spacing
    {
        get => spacing;
    }

    public List<Vector3> RadialSpawnLocations()
    {
        List<Vector3> spawns = new List<Vector3>();

        for(int i = 0; i < 8; i++)
        {
            int angle = Spacing * i;
            Vector3 pos;
            // Sin drives x and Cos drives z, so angle 0 points along +z; with spacing 45, i = 2
            // gives 90 degrees and lands at center.x + radius on x, center.z on z.
            pos.x = Sphere.center.x + Sphere.radius * Mathf.Sin(angle * Mathf.Deg2Rad);
            pos.y = Sphere.center.y;
            pos.z = Sphere.center.z + Sphere.radius * Mathf.Cos(angle * Mathf.Deg2Rad);
            spawns.Add(pos);
        }

        return spawns;
    }
}
