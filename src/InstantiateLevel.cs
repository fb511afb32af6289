using UnityEngine;

/// <summary>
/// Instantiates the level prefab on Awake with a random rotation around the Y axis.
/// </summary>
public class InstantiateLevel : MonoBehaviour
{
    public GameObject levelPrefab;
    
    private void Awake()
    {
        // Placed well below the origin and spun to a random whole-degree yaw, so each run faces
        // differently.
        Instantiate(levelPrefab, new Vector3(0, -100, 0), Quaternion.Euler(0, Random.Range(0, 360), 0));
        // Fog density is global and is set again every time this object wakes.
        RenderSettings.fogDensity = 0.005f;
    }
}
