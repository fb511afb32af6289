/*
 * Gathers the parts of a shark skin prefab, assigned in the inspector through Odin serialization:
 * arrow base, animator, foam trail, body and mouth colliders, and bite particles.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

public class SharkSkinReferences : MonoBehaviour {

    [OdinSerialize]
    public GameObject sharkArrowBase;
    [OdinSerialize]
    public Animator animator;

    [OdinSerialize]
    public TrailRenderer foamTrail;

    [OdinSerialize]
    public ObservableCollider sharkBody;
    [OdinSerialize]
    public ObservableCollider sharkMouth;

    [OdinSerialize]
    public ParticleSystem sharkBiteVFX;
}
