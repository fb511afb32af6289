/*
 * Swings the object around its y axis between 0 and `-rotAmount` degrees, with `speed` scaling the
 * rate; with `rotAmount` 30 the angle goes from 0 to -30 and back.
 */
using UnityEngine;

public class PingPongRotate : MonoBehaviour
{
    [SerializeField] private float rotAmount;
    [SerializeField] private float speed;

    private void Update() {
        transform.localEulerAngles = new Vector3(0, -Mathf.PingPong(Time.time * speed, rotAmount), 0);        
    }
}
