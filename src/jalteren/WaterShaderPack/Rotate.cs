/*
 * Spins the object by Speed degrees each frame around the Angle axis, so the rotation rate depends
 * on frame rate.
 */
using UnityEngine;

namespace jalteren.WaterShaderPack
{
    public class Rotate : MonoBehaviour {

        public float Speed = 0.1f;
        public Vector3 Angle = Vector3.up;

        void Update()
        {
            transform.Rotate(Angle, Speed);
        }
    }
}
