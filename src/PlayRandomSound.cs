/*
 * On Start, picks a clip at random from sounds and plays it through source. Integer Random.Range
 * never returns sounds.Length.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayRandomSound : MonoBehaviour
{
        public AudioClip[] sounds;
        public AudioSource source;
        private void Start()
        {
                source.clip = sounds[Random.Range(0, sounds.Length)];
                source.Play();
        }
}
