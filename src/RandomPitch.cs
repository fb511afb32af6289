/*
 * Plays the attached clip once on start at a random pitch within the range.
 */
using UnityEngine;

public class RandomPitch : MonoBehaviour
{
    public AudioSource goAudio;
    public float minPitch;
    public float maxPitch;

    private void Start()
    {
        goAudio.pitch = Random.Range(minPitch, maxPitch);
        goAudio.Play();
    }
}
