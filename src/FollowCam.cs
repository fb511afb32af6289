/*
 * Makes the camera follow a target through a rig of three generated objects. A pivot tracks the
 * target, a lower arm holds the fixed offset and tilt, and an upper arm's local z is animated to
 * zoom out. Awake builds the rig and reparents the camera under it. Start waits until
 * TargettoFollow or the inspector supplies a target, then runs a loop that each frame moves the
 * pivot lerpAmount of the way toward the target, ending once the target or pivot is gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FollowCam : MonoBehaviour {

    public Transform target;
    float zOffset = 0f;
    float zOffsetTarget = 0f;
    GameObject pivot;
    GameObject lowerArm;
    GameObject upperArm;

    [Range(0.1f, 1)]
    public float lerpAmount = 0.5f;

    /// <summary>
    /// Starts at the origin, so the first frames ease the pivot in from there.
    /// </summary>
    Vector3 lastPivotPos;
    Vector3 lastArmPos;

    public Vector3 initCamOffset = new Vector3(0, 100, -60);
    public Quaternion initCamRot = Quaternion.Euler(57,0,0);
    Animator animator;

    private void Awake()
    {
        pivot = new GameObject("CameraPivot");
        pivot.transform.position = Vector3.zero;
        lowerArm = new GameObject("CameraLowerArm");
        lowerArm.transform.SetParent(pivot.transform);
        lowerArm.transform.localPosition = initCamOffset;
        lowerArm.transform.rotation = initCamRot;
        upperArm = new GameObject("CameraUpperArm");
        upperArm.transform.SetParent(lowerArm.transform);
        upperArm.transform.localPosition = Vector3.zero;
        upperArm.transform.localRotation = Quaternion.identity;
        transform.SetParent(upperArm.transform);
        transform.localPosition = Vector3.zero;
        animator = GetComponent<Animator>();
    }

    IEnumerator Start()
    {
        yield return new WaitUntil(() => target != null);
        StartCoroutine(Followtarget());
    }

    IEnumerator Followtarget()
    {
        while (pivot != null && target != null)
        {
            Vector3 newPivotPos = new Vector3(target.position.x, target.position.y, target.position.z);
            // With lerpAmount 0.5 and a target 10 units away, the pivot moves 5 units in the first
            // frame and then 2.5 in the next.
            pivot.transform.position = Vector3.Lerp(lastPivotPos, newPivotPos, lerpAmount);
            lastPivotPos = pivot.transform.position;
            yield return null;
        }
    }
        
    public void TargettoFollow(Transform target)
    {
        this.target = target;
    }

    public void AddToOffset(float x, float y, float z)
    {
        // Each call adds to the last target, not to the current offset, so calls that overlap
        // still end at their combined total.
        zOffsetTarget += z;
        StartCoroutine(LerpOffsets(zOffsetTarget));
    }

    IEnumerator LerpOffsets(float newOffZ)
    {
        float perc = 0;
        while(perc < 1)
        {
            perc += Time.deltaTime;
            // perc grows with frame time and also drives a lerp from the already-moved offset, so
            // the zoom eases out and lands exactly on the target once perc reaches 1, after about
            // one second.
            zOffset = Mathf.Lerp(zOffset, newOffZ, perc);
            upperArm.transform.localPosition =
                CALDEZO.Vector.WithZ(upperArm.transform.localPosition, zOffset);
            yield return null;
        }  
    }

    [ContextMenu("trigCamshake")]
    public void TriggerCamShake()
    {
        Debug.Log("<color=red>Triggered CAM SHACEK<color/>");
        // Needs an Animator on the camera object with a Shake trigger.
        animator.SetTrigger("Shake");
    }

    [ContextMenu("AddOfsset")]
    public void AddSetOffset()
    {
        AddToOffset(0,0,-20);
    }
}
