/*
 * Plays the effect on each PlaySound call at a newly randomized pitch.
 */
using UnityEngine;

public class RandomizePitch : MonoBehaviour
{
    public AudioSource sfx;
    public float minPitch;
    public float maxPitch;

    public void PlaySound()
    {
        sfx.pitch = Random.Range(minPitch, maxPitch);
        sfx.Play();
    }
}
