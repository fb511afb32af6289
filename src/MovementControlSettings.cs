/*
 * Serializable holder of movement state: desired velocity, turn blend, several speeds, and old and
 * new movement directions. It has no logic of its own, and other code reads and writes its public
 * fields.
 */
using System;
using UnityEngine;

[Serializable]
public class MovementControlSettings
{
    //Vector related variables
    public Vector3 desiredVelocity;
    public float turnBlendPower;

    //Speed/Acc related
    public float finalSpeed;
    public float animSpeed;
    public float SpeedAcc;
    public float tailSpeed;
    public float turnSpeed;
    
    //Direction related
    public Vector3 newMovDir;
    public Vector3 oldMovDir;
    public float _speedPerc;
    public float currSpeed;
    public float baseSpeed;
}
