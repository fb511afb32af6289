/*
 * Holds references to three boat objects for a shipwreck, assigned in the inspector.
 */
using UnityEngine;

public class ShipWreck : MonoBehaviour {
    public GameObject baseBoat, secondBoat, thirdBoat;
}
