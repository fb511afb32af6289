/*
 * Holds a reference from this GameObject to a PickUpID.
 */
using UnityEngine;

public class PickUpReference : MonoBehaviour
{
    public PickUpID pickUpID;
}
