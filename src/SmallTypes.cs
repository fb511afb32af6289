using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>The parts of a boat skin prefab that gameplay looks up, wired in the inspector.</summary>
public class BoatSkinReferences : MonoBehaviour
{
    public ObservableCollider boatBody;
    public GameObject baseBoat, secondBoat, thirdBoat;
    public TrailRenderer boatTrail;
}

/// <summary>Drops pickups where a wrecked player was, with the ids the server gave them.</summary>
public class PickupDropper : MonoBehaviour
{
    [SerializeField] private GameObject pickupPrefab;

    public void SpawnPickups(Vector3[] positions, string[] instanceIds)
    {
        for (var i = 0; i < positions.Length; i++)
        {
            var pickup = Instantiate(pickupPrefab, positions[i], Quaternion.identity);
            var id = pickup.GetComponent<PickUpID>() ?? pickup.GetComponentInParent<PickUpID>();
            id.Id = instanceIds[i];
        }
    }
}

/// <summary>The off-screen pointer: it tracks the shark it is given.</summary>
public class UIGuidingArrow : MonoBehaviour
{
    public Transform Target { get; private set; }

    public void SetTarget(Transform target)
    {
        Target = target;
    }
}

/// <summary>
/// The on-screen stick: dragging from where the finger went down gives a direction and a magnitude
/// (0 to 1 at the stick's radius); letting go gives zero.
/// </summary>
public class OnscreenJoyStick : MonoBehaviour
{
    public Action<Vector2, float> JoyStickMoved;

    [SerializeField] private float radius = 100f;

    private Vector2 origin;

    public void OnPointerDown(PointerEventData eventData)
    {
        origin = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        var offset = new Vector2(eventData.position.x - origin.x, eventData.position.y - origin.y);
        var length = offset.magnitude;
        var direction = length > 0 ? new Vector2(offset.x / length, offset.y / length) : Vector2.zero;
        JoyStickMoved?.Invoke(direction, Math.Min(length / radius, 1f));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        JoyStickMoved?.Invoke(Vector2.zero, 0);
    }
}

/// <summary>Marks a bonus boat that bots treat like a pickup.</summary>
public class BonusBoatBehavior : MonoBehaviour { }

/// <summary>Marks a target that boats' radars lock on to as the shark.</summary>
public class SharkTargetBehavior : MonoBehaviour { }

/// <summary>How the shark is chosen in a match.</summary>
public enum SharkScenario { Classic }
