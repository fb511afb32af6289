/*
 * Sets the mute flag on every AudioSource that FindObjectsOfType returns at the moment of the
 * call; sources created later keep their own state.
 */
using UnityEngine;

/// <summary>Mutes the scene's audio while an ad plays.</summary>
public class AudioManager : MonoBehaviour
{
    public void MuteEverything()
    {
        foreach (var source in FindObjectsOfType<AudioSource>())
        {
            source.mute = true;
        }
    }

    public void UnmuteEverything()
    {
        foreach (var source in FindObjectsOfType<AudioSource>())
        {
            source.mute = false;
        }
    }
}
